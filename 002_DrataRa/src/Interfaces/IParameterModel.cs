/*
 * Parameter contract pairing a string value with a ParameterCode.
 */
using BradeRio;

namespace DrataRa.Interfaces;

public interface IParameterModel
{
    string Value { get; set; }

    ParameterCode Code { get; set; }
}

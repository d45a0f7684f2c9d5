/*
 * Wraps a list of SLL parameter models under one property.
 */
using System.Collections.Generic;

namespace DrataRa.Models.Result;

public class TrialSLLModel
{
    public List<ParameterSLLModel> ParameterSLL { get; set; }
}

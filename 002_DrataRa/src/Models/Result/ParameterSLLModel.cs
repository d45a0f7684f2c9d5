/*
 * Marks a parameter as an SLL value, adding nothing to ParameterModel.
 */
namespace DrataRa.Models.Result;

public class ParameterSLLModel : ParameterModel
{
}

/*
 * Marks a parameter as a predicted value, adding nothing to ParameterModel.
 */
namespace DrataRa.Models.Result;

public class ParameterPredictedModel : ParameterModel
{
}

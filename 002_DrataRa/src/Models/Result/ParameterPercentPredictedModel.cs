/*
 * Marks a parameter as percent predicted, adding nothing to ParameterModel.
 */
namespace DrataRa.Models.Result;

public class ParameterPercentPredictedModel : ParameterModel
{
}

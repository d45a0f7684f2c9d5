/*
 * Marks a parameter as post percent predicted, adding no members.
 */
namespace DrataRa.Models.Result;

public class ParameterPercentPredictedPostModel : ParameterModel
{
}

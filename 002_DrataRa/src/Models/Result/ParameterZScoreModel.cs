/*
 * Marks a parameter as a z-score value, adding nothing to ParameterModel.
 */
namespace DrataRa.Models.Result;

public class ParameterZScoreModel : ParameterModel
{
}

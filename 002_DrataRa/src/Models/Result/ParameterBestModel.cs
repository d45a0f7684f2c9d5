/*
 * Marks a parameter as a best value, adding nothing to ParameterModel.
 */
namespace DrataRa.Models.Result;

public class ParameterBestModel : ParameterModel
{
}

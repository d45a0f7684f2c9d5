/*
 * Marks a parameter as a post best value, adding no members.
 */
namespace DrataRa.Models.Result;

public class ParameterBestPostModel : ParameterModel
{
}

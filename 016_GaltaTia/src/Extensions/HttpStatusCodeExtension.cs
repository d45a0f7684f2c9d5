using System.Linq;
using System.Net;
using BradeRio.Utilities;

namespace GaltaTia.Extensions;

/// <summary>
/// Http Status Code extension methods
/// </summary>
public static class HttpStatusCodeExtension
{
    /// <summary>
    /// Parses a string to an HttpStatusCode. A string may look like this: 200 OK or "400 Bad Request" - this extension
    /// parses out the status code
    /// </summary>
    /// <param name="stringToParse"></param>
    /// <returns></returns>
    public static HttpStatusCode? ToHttpStatusCode(this string stringToParse)
    {
        var first3Characters = stringToParse.Take(3);
        if (first3Characters.Count() == 3 && int.TryParse(new string(first3Characters.ToArray()), out var intResult))
        {
            return EnumUtility<HttpStatusCode>.FromInt(intResult);
        }

        return null;
    }
}

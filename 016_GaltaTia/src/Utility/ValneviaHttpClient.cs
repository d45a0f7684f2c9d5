/*
 * Holds one shared HttpClient instance, created once when the type is first initialised.
 */
using System.Net.Http;
using GaltaTia.Utility.Coding;

namespace GaltaTia.Utility
{
    public class ValneviaHttpClient : HttpClient
    {
        public static ValneviaHttpClient Instance { get; } = new();
    }
}

/*
 * Fetches codeable concepts from the Coding Web API and turns each JSON object in the response
 * into a ValneviaCodeableConcept with its list of ValneviaCoding entries. A single name is read
 * with a GET to the base URL plus that name. A JSON array of names is POSTed as a UTF-8 JSON body
 * to the base URL itself. Both request paths expect a JSON array back and pass its objects to one
 * shared converter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using GaltaTia.Models.Coding;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GaltaTia.Utility.Coding
{
    /// <summary>
    /// Client handling the data retrieval from the Coding Web API
    /// </summary>
    internal class CodeableConceptClient
    {
        private const string CodingWebApiUrl = "https://localhost:44334/api/codes/";

        /// <summary>
        /// Gets all available codes from the Coding Web API
        /// </summary>
        internal static IEnumerable<ValneviaCodeableConcept> GetAllCodeableConcepts()
        {
            // The array returned for "all" is itself sent as the body of the POST lookup, and the
            // concepts are built from that second response.
            return GetCodeableConceptByName(GetCodesArray("all"));
        }

        /// <summary>
        /// Gets a ValneviaCodeableConcept by given name (for example "Netzwerk")
        /// </summary>
        /// <returns>ValneviaCodeableConcept object of the given name</returns>
        internal static ValneviaCodeableConcept GetCodeableConceptByName(string name)
        {
            var jsonArray = GetCodesArray(name);
            if (jsonArray.Count == 0) throw new ArgumentException("Wrong code given!");
            return ConvertObjectToValneviaCodableConcept(jsonArray[0].Value<JObject>());
        }

        /// <summary>
        /// This runs as an iterator, so the POST and the empty-result ArgumentException happen only
        /// when the caller starts enumerating, not when this method is called.
        /// </summary>
        internal static IEnumerable<ValneviaCodeableConcept> GetCodeableConceptByName(JArray namesArray)
        {
            var jsonArray = GetCodesArray(namesArray);
            if (jsonArray.Count == 0) throw new ArgumentException("Wrong code given, result size is empty");
            foreach (var jToken in jsonArray.Children())
            {
                var jsonObject = jToken.Value<JObject>();
                yield return ConvertObjectToValneviaCodableConcept(jsonObject);
            }
        }

        private static ValneviaCodeableConcept ConvertObjectToValneviaCodableConcept(JObject jsonObject)
        {
            var name = jsonObject.GetValue("name").Value<string>();
            var display = jsonObject.GetValue("display").Value<string>();
            var fhirCoding = new List<ValneviaCoding>();
            // Each fhirCodingList entry is cast to a JSON object, and its system and code values
            // become one ValneviaCoding, kept in list order.
            foreach (var jToken in jsonObject.GetValue("fhirCodingList").Value<JArray>().Children())
            {
                var fhirJsonObject = (JObject) jToken;
                var valneviaCoding = new ValneviaCoding(fhirJsonObject.Value<string>("system"), fhirJsonObject.Value<string>("code"));
                fhirCoding.Add(valneviaCoding);
            }

            return new ValneviaCodeableConcept(name, display, fhirCoding);
        }

        private static JArray GetCodesArray(string name)
        {
            var webClient = new WebClient();
            var uri = $"{CodingWebApiUrl}{name}";
            // If the body is not a JSON array, the as cast gives null, and the caller's Count
            // check then throws a NullReferenceException.
            return JsonConvert.DeserializeObject(webClient.DownloadString(uri)) as JArray;
        }

        private static JArray GetCodesArray(JArray namesArray)
        {
            var webClient = new WebClient();
            webClient.Headers[HttpRequestHeader.ContentType] = "application/json";
            byte[] json = Encoding.UTF8.GetBytes(namesArray.ToString());
            byte[] response = webClient.UploadData(CodingWebApiUrl, json);
            return JsonConvert.DeserializeObject(Encoding.UTF8.GetString(response)) as JArray;
        }
    }
}

/*
 * Caches codeable concepts by name in one static dictionary, which CodesStartupUtility fills on
 * first access and which grows on demand. A lookup that misses asks the Coding Web API for the
 * name and stores the answer under the concept's own Name.
 */
using System.Collections.Generic;
using System.Linq;
using GaltaTia.Models.Coding;

namespace GaltaTia.Utility.Coding
{

    /// <summary>
    /// Class to Store key-value pairs as static field which is accessible at anytime
    /// </summary>
    internal class CodeableConceptDictionary
    {
        //PK = Indexer
        private static Dictionary<string, ValneviaCodeableConcept> _dictionary;

        private static Dictionary<string, ValneviaCodeableConcept> Dictionary
        {
            get
            {
                if (_dictionary == null)
                {
                    _dictionary = CodesStartupUtility.FillDictionary();
                }
                return _dictionary;
            }
        }

        internal static ValneviaCodeableConcept GetKey(string name)
        {
            // Keys are unique, so SingleOrDefault yields at most one pair, and a miss yields the
            // default pair with a null key and null value.
            var result = Dictionary.Where(pair => pair.Key == name).SingleOrDefault();
            if (IsKeyValuePairEmpty(result))
            {
                AddKeyToDictionary(CodeableConceptClient.GetCodeableConceptByName(name));
                result = Dictionary.Where(pair => pair.Key == name).SingleOrDefault();
            }
            // Null comes back only when the fetched concept's Name differs from the requested name
            // and is not already stored, because an empty API result already threw inside the
            // client.
            return !IsKeyValuePairEmpty(result) ? result.Value : null;
        }

        internal static void AddKeyToDictionary(ValneviaCodeableConcept valneviaCodeableConcept)
        {
            if (valneviaCodeableConcept == null) return;
            Dictionary.Add(valneviaCodeableConcept.Name, valneviaCodeableConcept);
        }

        private static bool IsKeyValuePairEmpty(KeyValuePair<string, ValneviaCodeableConcept> keyValuePair)
        {
            return keyValuePair.Equals(default(KeyValuePair<string, ValneviaCodeableConcept>));
        }
    }
}

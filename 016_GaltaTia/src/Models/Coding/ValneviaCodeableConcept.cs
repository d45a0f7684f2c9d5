/*
 * A named concept paired with the codings that identify it in one or more code systems.
 */
using GaltaTia.Utility.Coding;

namespace GaltaTia.Models.Coding
{
    public class ValneviaCodeableConcept
    {
        public string Name { get; set; }
        public string Display { get; set; }

        public List<ValneviaCoding> ValneviaCodingList { get; set; } = new();

        public ValneviaCodeableConcept(string name, string display, List<ValneviaCoding> valneviaCodingList)
        {
            Name = name;
            Display = display;
            ValneviaCodingList = valneviaCodingList;
        }

        /// <summary>
        /// Builds the coding list from one Valnevia code and an optional LOINC code.
        /// </summary>
        internal ValneviaCodeableConcept(string name, string display, string valneviaCode, string loincCode)
        {
            Name = name;
            // Only an empty display falls back to the name; a null display stays null.
            Display = display == "" ? name : display;

            // With a LOINC code the list holds two entries, LOINC first. With a null or empty code
            // it holds only the Valnevia coding.
            if (loincCode != null && loincCode != "")
            {
                ValneviaCodingList.Add(new ValneviaCoding(ValneviaCodingConstants.LOINC_CODING_SYSTEM, loincCode));
            }

            ValneviaCodingList.Add(new ValneviaCoding(ValneviaCodingConstants.VALNEVIA_CODING_SYSTEM, valneviaCode));
        }
    }
}

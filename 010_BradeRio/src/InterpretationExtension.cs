
/*
 * Turns a spirometry record's interpretation into either a traffic-light position or a readable
 * string. Both methods use InterpretationPostBd unless it is NotAvailable, in which case they use
 * InterpretationPre.
 */
namespace BradeRio
{
    /// <summary>
    ///     provides methods for conversion of FVC interpretations
    /// </summary>
    public static class InterpretationExtension
    {
        /// <summary>
        ///     converts the values from <see cref="SpirometryDetails.InterpretationPre" /> or
        ///     <see cref="SpirometryDetails.InterpretationPostBd" /> into an
        ///     <see cref="InterpretationTrafficLight" /> report
        /// </summary>
        public static InterpretationTrafficLight InterpretationTrafficLightPosition(
            this SpirometryDetails spirometryDetails)
        {
            // When InterpretationPre is NotAvailable the result is NotAvailable, even if
            // InterpretationPostBd holds a value.
            if (spirometryDetails.InterpretationPre == Interpretation.NotAvailable)
            {
                return InterpretationTrafficLight.NotAvailable;
            }

            var interpretationForTrafficLight = (int)spirometryDetails.InterpretationPostBd == (int)Interpretation.NotAvailable
                ? (int)spirometryDetails.InterpretationPre
                : (int)spirometryDetails.InterpretationPostBd;

            // Each block of five codes is mirrored onto the same light scale. For example, 1 gives
            // 5, 5 gives 1, 7 gives 4 and 12 gives 4. Values at or below zero also fall here, so 0
            // gives 6.
            if (interpretationForTrafficLight <= 5)
            {
                return (InterpretationTrafficLight)(6 - interpretationForTrafficLight);
            }

            if (interpretationForTrafficLight <= 10)
            {
                return (InterpretationTrafficLight)(11 - interpretationForTrafficLight);
            }

            if (interpretationForTrafficLight <= 15)
            {
                return (InterpretationTrafficLight)(16 - interpretationForTrafficLight);
            }

            // Codes above 15 have no light position.
            return InterpretationTrafficLight.NotAvailable;
        }

        /// <summary>
        ///     returns the value of <see cref="SpirometryDetails.InterpretationPre" /> or
        ///     <see cref="SpirometryDetails.InterpretationPostBd" /> in readable <see cref="string" /> format
        /// </summary>
        public static string GetInterpretation(this SpirometryDetails spirometryDetails)
        {
            // Makes the same Pre/PostBd choice as the traffic-light method but skips its early
            // NotAvailable check on Pre.
            string interpretation = EnumTranslationExtension.ToCustomString(spirometryDetails.InterpretationPostBd == Interpretation.NotAvailable
                ? spirometryDetails.InterpretationPre
                : spirometryDetails.InterpretationPostBd);

            return interpretation;

        }
    }
}

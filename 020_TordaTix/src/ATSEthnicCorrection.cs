/*
 * Adjusts a parameter's predicted value for the patient's ethnicity in one of two ways. One way
 * adds a fixed offset chosen by ethnicity, gender and parameter code. The other multiplies the
 * value by a factor chosen by ethnicity and parameter code. Three companion methods expose the
 * pieces separately: one returns the multiplying factor itself, one divides a supplied FEV1 value
 * by a factor keyed on the raw ethnicity number, and one returns the offset the additive method
 * uses for codes 2 and 18. The class keeps no state, so the methods can be called in any order and
 * each result depends only on the arguments. Every lookup falls back to the unchanged value, a
 * factor of 1 or an offset of 0 when the ethnicity, gender or code has no entry.
 */
using System;
using BradeRio;

namespace TordaTix
{
    /// <summary>
    /// Has no fields, so one instance can serve any number of patients and parameters. All five
    /// methods are internal, so only code in the same assembly can call them.
    /// </summary>
    class ATSEthnicCorrection
    {
        /// <summary>
        /// Returns the parameter's predicted value plus an additive offset, chosen in three steps.
        /// The patient's ethnicity picks an offset table, the gender converted to an integer picks
        /// the column (0 or 1), and the parameter code picks one of three offset groups. The value
        /// is only shifted, never scaled, so the same offset applies whatever the size of the
        /// predicted value. Any ethnicity, gender or code without an entry returns the predicted
        /// value unchanged.
        /// </summary>
        internal double ethnicGroupCorrectionHispanic(ParameterSpiro LocalParameter, Patient localpatient)
        {
            // Read once so that every branch adds its offset to the same starting value. The
            // parameter object is not written to; the corrected value is only returned.
            double localPredictedValue = LocalParameter.PredictedValue;
            // Cast to int so the inner switches can match plain numbers. Only codes 1, 2, 10, 11,
            // 17, 18, 19, 21, 23, 24 and 26 receive an offset, and every other code reaches a
            // default branch.
            int codeParameter = (int)LocalParameter.Code;

            // Every ethnicity case ends in a nested switch in which every branch returns, so
            // control never passes from one ethnicity's table into the next.
            switch (localpatient.Ethnicity)
            {
                // These seventeen ethnicities share one table. It holds exactly the same offsets
                // as the PuertoRican case further down: 3.865, 3.202 and 82.841 for gender 0, and
                // 3.298, 2.695 and 81.963 for gender 1. Editing one of those two tables without
                // the other makes them diverge.
                case EthnicCode.AfricanAmerican:
                case EthnicCode.CARIBBEAN:
                case EthnicCode.Japanese:
                case EthnicCode.KOREAN:
                case EthnicCode.MENAS:
                case EthnicCode.SouthEastAsian:
                case EthnicCode.OTHER_PACIFIC_ISLANDER_ORIGIN:
                case EthnicCode.OTHER_ASIAN_ORIGIN:
                case EthnicCode.Caucasian:
                case EthnicCode.NotSpecified:
                case EthnicCode.US_MEXICAN:
                case EthnicCode.OTHER_HISPANIC:
                case EthnicCode.MULTIRACIAL:
                case EthnicCode.OTHER_EAST_INDIAN:
                case EthnicCode.INDIAN_PAKISTANI_BANGLADESHI:
                case EthnicCode.Chinese:
                case EthnicCode.Cuban:
                    // Convert.ToInt32 turns the gender into a number, so only the values 0 and 1
                    // select an offset column. Any other number reaches the default branch and
                    // gets no offset.
                    switch (Convert.ToInt32(localpatient.Gender))
                    {
                        case 0:
                            // Codes fall into three groups that share an offset: 1, 11, 17, 23, 24
                            // and 26; then 2 and 18; then 10, 19 and 21. Example: gender 0, code
                            // 17 and a predicted 4.0 give 4.0 + 3.865 = 7.865.
                            switch (codeParameter)
                            {
                                case 1: return localPredictedValue + 3.865;
                                case 17: return localPredictedValue + 3.865;
                                case 23: return localPredictedValue + 3.865;
                                case 24: return localPredictedValue + 3.865;
                                case 26: return localPredictedValue + 3.865;
                                case 11: return localPredictedValue + 3.865;

                                // The offset for codes 2 and 18 is the value
                                // ethnicGroupCorrectionELAHispanic returns for this shared group
                                // and gender 0.
                                case 2: return localPredictedValue + 3.202;
                                case 18: return localPredictedValue + 3.202;

                                // The third group's offset is far larger than the other two. For a
                                // predicted value of 100 with code 21, the result is 182.841.
                                case 10: return localPredictedValue + 82.841;
                                case 19: return localPredictedValue + 82.841;
                                case 21: return localPredictedValue + 82.841;
                                // Codes outside the three groups pass through unchanged here, such
                                // as 12, 25 or 33, even though EthnicGroupCorrection scales those
                                // codes for some ethnicities.
                                default: return localPredictedValue;
                            }
                        // Gender 1 uses smaller offsets in the first two groups than gender 0 does
                        // (3.298 and 2.695 against 3.865 and 3.202). Example: code 2 and a
                        // predicted 3.0 give 5.695.
                        case 1:
                            switch (codeParameter)
                            {
                                case 1: return localPredictedValue + 3.298;
                                case 17: return localPredictedValue + 3.298;
                                case 23: return localPredictedValue + 3.298;
                                case 24: return localPredictedValue + 3.298;
                                case 26: return localPredictedValue + 3.298;
                                case 11: return localPredictedValue + 3.298;

                                case 2: return localPredictedValue + 2.695;
                                case 18: return localPredictedValue + 2.695;

                                case 10: return localPredictedValue + 81.963;
                                case 19: return localPredictedValue + 81.963;
                                case 21: return localPredictedValue + 81.963;
                                default: return localPredictedValue;
                            }

                        // A gender value other than 0 or 1 returns the predicted value without any
                        // offset.
                        default:
                            return localPredictedValue;

                    }
                // MexicanAmerican has its own table. Its offsets for codes 2 and 18 (3.16 and
                // 2.73) are also returned by ethnicGroupCorrectionELAHispanic for this ethnicity,
                // so both places must change together.
                case EthnicCode.MexicanAmerican:
                    switch (Convert.ToInt32(localpatient.Gender))
                    {
                        case 0:
                            switch (codeParameter)
                            {
                                case 1: return localPredictedValue + 3.912;
                                case 17: return localPredictedValue + 3.912;
                                case 23: return localPredictedValue + 3.912;
                                case 24: return localPredictedValue + 3.912;
                                case 26: return localPredictedValue + 3.912;
                                case 11: return localPredictedValue + 3.912;

                                case 2: return localPredictedValue + 3.16;
                                case 18: return localPredictedValue + 3.16;

                                case 10: return localPredictedValue + 81.203;
                                case 19: return localPredictedValue + 81.203;
                                case 21: return localPredictedValue + 81.203;
                                default: return localPredictedValue;
                            }
                        case 1:
                            switch (codeParameter)
                            {
                                // Example for gender 1: code 11 and a predicted 3.0 give 3.0 +
                                // 3.36 = 6.36.
                                case 1: return localPredictedValue + 3.36;
                                case 17: return localPredictedValue + 3.36;
                                case 23: return localPredictedValue + 3.36;
                                case 24: return localPredictedValue + 3.36;
                                case 26: return localPredictedValue + 3.36;
                                case 11: return localPredictedValue + 3.36;

                                case 2: return localPredictedValue + 2.73;
                                case 18: return localPredictedValue + 2.73;

                                // Here the third-group offset for gender 1 (81.344) is larger than
                                // for gender 0 (81.203), so no fixed order between the two gender
                                // columns should be assumed.
                                case 10: return localPredictedValue + 81.344;
                                case 19: return localPredictedValue + 81.344;
                                case 21: return localPredictedValue + 81.344;
                                default: return localPredictedValue;
                            }

                        default:
                            return localPredictedValue;

                    }
                // Mexican is a separate member from MexicanAmerican and US_MEXICAN, each with its
                // own offsets or shared-table entry. Example: gender 1, code 10 and a predicted
                // 100 give 181.252.
                case EthnicCode.Mexican:
                    switch (Convert.ToInt32(localpatient.Gender))
                    {
                        case 0:
                            switch (codeParameter)
                            {
                                case 1: return localPredictedValue + 3.889;
                                case 17: return localPredictedValue + 3.889;
                                case 23: return localPredictedValue + 3.889;
                                case 24: return localPredictedValue + 3.889;
                                case 26: return localPredictedValue + 3.889;
                                case 11: return localPredictedValue + 3.889;

                                case 2: return localPredictedValue + 3.169;
                                case 18: return localPredictedValue + 3.169;

                                case 10: return localPredictedValue + 81.697;
                                case 19: return localPredictedValue + 81.697;
                                case 21: return localPredictedValue + 81.697;
                                default: return localPredictedValue;
                            }
                        case 1:
                            switch (codeParameter)
                            {
                                case 1: return localPredictedValue + 3.326;
                                case 17: return localPredictedValue + 3.326;
                                case 23: return localPredictedValue + 3.326;
                                case 24: return localPredictedValue + 3.326;
                                case 26: return localPredictedValue + 3.326;
                                case 11: return localPredictedValue + 3.326;

                                case 2: return localPredictedValue + 2.701;
                                case 18: return localPredictedValue + 2.701;

                                case 10: return localPredictedValue + 81.252;
                                case 19: return localPredictedValue + 81.252;
                                case 21: return localPredictedValue + 81.252;
                                default: return localPredictedValue;
                            }

                        default:
                            return localPredictedValue;

                    }
                // PERTO_RICAN is a different enum member from PuertoRican below and carries
                // different offsets. A patient recorded with one gets none of the other's values.
                case EthnicCode.PERTO_RICAN:
                    switch (Convert.ToInt32(localpatient.Gender))
                    {
                        case 0:
                            switch (codeParameter)
                            {
                                case 1: return localPredictedValue + 3.585;
                                case 17: return localPredictedValue + 3.585;
                                case 23: return localPredictedValue + 3.585;
                                case 24: return localPredictedValue + 3.585;
                                case 26: return localPredictedValue + 3.585;
                                case 11: return localPredictedValue + 3.585;

                                case 2: return localPredictedValue + 2.957;
                                case 18: return localPredictedValue + 2.957;

                                // Example: gender 0, code 19 and a predicted 50 give 50 + 82.637 =
                                // 132.637.
                                case 10: return localPredictedValue + 82.637;
                                case 19: return localPredictedValue + 82.637;
                                case 21: return localPredictedValue + 82.637;
                                default: return localPredictedValue;
                            }
                        case 1:
                            switch (codeParameter)
                            {
                                case 1: return localPredictedValue + 3.137;
                                case 17: return localPredictedValue + 3.137;
                                case 23: return localPredictedValue + 3.137;
                                case 24: return localPredictedValue + 3.137;
                                case 26: return localPredictedValue + 3.137;
                                case 11: return localPredictedValue + 3.137;

                                case 2: return localPredictedValue + 2.586;
                                case 18: return localPredictedValue + 2.586;

                                case 10: return localPredictedValue + 82.56;
                                case 19: return localPredictedValue + 82.56;
                                case 21: return localPredictedValue + 82.56;
                                default: return localPredictedValue;
                            }

                        default:
                            return localPredictedValue;

                    }
                // In the SouthAmerican table the third-group offset is slightly larger for gender
                // 1 (80.637) than for gender 0 (80.62).
                case EthnicCode.SouthAmerican:
                    switch (Convert.ToInt32(localpatient.Gender))
                    {
                        case 0:
                            switch (codeParameter)
                            {
                                // Example: gender 0, code 1 and a predicted 2.5 give 2.5 + 4.042 =
                                // 6.542.
                                case 1: return localPredictedValue + 4.042;
                                case 17: return localPredictedValue + 4.042;
                                case 23: return localPredictedValue + 4.042;
                                case 24: return localPredictedValue + 4.042;
                                case 26: return localPredictedValue + 4.042;
                                case 11: return localPredictedValue + 4.042;

                                case 2: return localPredictedValue + 3.245;
                                case 18: return localPredictedValue + 3.245;

                                case 10: return localPredictedValue + 80.62;
                                case 19: return localPredictedValue + 80.62;
                                case 21: return localPredictedValue + 80.62;
                                default: return localPredictedValue;
                            }
                        case 1:
                            switch (codeParameter)
                            {
                                case 1: return localPredictedValue + 3.428;
                                case 17: return localPredictedValue + 3.428;
                                case 23: return localPredictedValue + 3.428;
                                case 24: return localPredictedValue + 3.428;
                                case 26: return localPredictedValue + 3.428;
                                case 11: return localPredictedValue + 3.428;

                                case 2: return localPredictedValue + 2.763;
                                case 18: return localPredictedValue + 2.763;

                                case 10: return localPredictedValue + 80.637;
                                case 19: return localPredictedValue + 80.637;
                                case 21: return localPredictedValue + 80.637;
                                default: return localPredictedValue;
                            }

                        default:
                            return localPredictedValue;

                    }
                // CentralAmerican appears here and in ethnicGroupCorrectionELAHispanic. It has no
                // case in EthnicGroupCorrection or getEthniGroupCorrection, so on that path it
                // gets no multiplicative change.
                case EthnicCode.CentralAmerican:
                    switch (Convert.ToInt32(localpatient.Gender))
                    {
                        case 0:
                            switch (codeParameter)
                            {
                                case 1: return localPredictedValue + 3.713;
                                case 17: return localPredictedValue + 3.713;
                                case 23: return localPredictedValue + 3.713;
                                case 24: return localPredictedValue + 3.713;
                                case 26: return localPredictedValue + 3.713;
                                case 11: return localPredictedValue + 3.713;

                                case 2: return localPredictedValue + 3.006;
                                case 18: return localPredictedValue + 3.006;

                                case 10: return localPredictedValue + 81.386;
                                case 19: return localPredictedValue + 81.386;
                                case 21: return localPredictedValue + 81.386;
                                default: return localPredictedValue;
                            }
                        case 1:
                            switch (codeParameter)
                            {
                                case 1: return localPredictedValue + 3.212;
                                case 17: return localPredictedValue + 3.212;
                                case 23: return localPredictedValue + 3.212;
                                case 24: return localPredictedValue + 3.212;
                                case 26: return localPredictedValue + 3.212;
                                case 11: return localPredictedValue + 3.212;

                                case 2: return localPredictedValue + 2.6;
                                case 18: return localPredictedValue + 2.6;

                                case 10: return localPredictedValue + 81.092;
                                case 19: return localPredictedValue + 81.092;
                                case 21: return localPredictedValue + 81.092;
                                default: return localPredictedValue;
                            }

                        default:
                            return localPredictedValue;

                    }
                // CENTRAL_MEXICO has the largest gender 0 offsets for the first two groups of all
                // the tables here. Example: code 24 and a predicted 2.0 give 6.093.
                case EthnicCode.CENTRAL_MEXICO:
                    switch (Convert.ToInt32(localpatient.Gender))
                    {
                        case 0:
                            switch (codeParameter)
                            {
                                case 1: return localPredictedValue + 4.093;
                                case 17: return localPredictedValue + 4.093;
                                case 23: return localPredictedValue + 4.093;
                                case 24: return localPredictedValue + 4.093;
                                case 26: return localPredictedValue + 4.093;
                                case 11: return localPredictedValue + 4.093;

                                case 2: return localPredictedValue + 3.277;
                                case 18: return localPredictedValue + 3.277;

                                case 10: return localPredictedValue + 80.417;
                                case 19: return localPredictedValue + 80.417;
                                case 21: return localPredictedValue + 80.417;
                                default: return localPredictedValue;
                            }
                        case 1:
                            switch (codeParameter)
                            {
                                // 3.450 is the same double as 3.45; the trailing zero changes
                                // nothing.
                                case 1: return localPredictedValue + 3.450;
                                case 17: return localPredictedValue + 3.450;
                                case 23: return localPredictedValue + 3.450;
                                case 24: return localPredictedValue + 3.450;
                                case 26: return localPredictedValue + 3.450;
                                case 11: return localPredictedValue + 3.450;

                                case 2: return localPredictedValue + 2.781;
                                case 18: return localPredictedValue + 2.781;

                                case 10: return localPredictedValue + 80.68;
                                case 19: return localPredictedValue + 80.68;
                                case 21: return localPredictedValue + 80.68;
                                default: return localPredictedValue;
                            }

                        default:
                            return localPredictedValue;

                    }
                // PuertoRican repeats the shared table from the first case value for value, so it
                // behaves exactly like those seventeen ethnicities.
                case EthnicCode.PuertoRican:
                    switch (Convert.ToInt32(localpatient.Gender))
                    {
                        case 0:
                            switch (codeParameter)
                            {
                                case 1: return localPredictedValue + 3.865;
                                case 17: return localPredictedValue + 3.865;
                                case 23: return localPredictedValue + 3.865;
                                case 24: return localPredictedValue + 3.865;
                                case 26: return localPredictedValue + 3.865;
                                case 11: return localPredictedValue + 3.865;

                                case 2: return localPredictedValue + 3.202;
                                case 18: return localPredictedValue + 3.202;

                                case 10: return localPredictedValue + 82.841;
                                case 19: return localPredictedValue + 82.841;
                                case 21: return localPredictedValue + 82.841;
                                default: return localPredictedValue;
                            }
                        case 1:
                            switch (codeParameter)
                            {
                                case 1: return localPredictedValue + 3.298;
                                case 17: return localPredictedValue + 3.298;
                                case 23: return localPredictedValue + 3.298;
                                case 24: return localPredictedValue + 3.298;
                                case 26: return localPredictedValue + 3.298;
                                case 11: return localPredictedValue + 3.298;

                                case 2: return localPredictedValue + 2.695;
                                case 18: return localPredictedValue + 2.695;

                                case 10: return localPredictedValue + 81.963;
                                case 19: return localPredictedValue + 81.963;
                                case 21: return localPredictedValue + 81.963;
                                default: return localPredictedValue;
                            }

                        default:
                            return localPredictedValue;

                    }
                // Ethnicities with no case, such as Others, get no offset.
                default:
                    return localPredictedValue;


            }
        }


        /// <summary>
        /// Returns the predicted value multiplied by a factor chosen by ethnicity and parameter
        /// code; gender plays no part. Only eight ethnicities have factors below 1: Japanese 0.89,
        /// SouthEastAsian 0.87, OTHER_HISPANIC 0.85, MULTIRACIAL 0.88, and KOREAN, MENAS,
        /// OTHER_PACIFIC_ISLANDER_ORIGIN and OTHER_ASIAN_ORIGIN 0.9. Every other ethnicity returns
        /// the value unchanged. The factors and code sets match getEthniGroupCorrection case for
        /// case, so the two tables must be edited together.
        /// </summary>
        internal double EthnicGroupCorrection(ParameterSpiro localParameter, Patient localPatient)
        {
            // The parameter is only read; the scaled value is returned, not stored.
            double localPredictedValue = localParameter.PredictedValue;
            // Codes scaled below 1 are 1, 2, 11, 12, 17, 18, 23 to 28 and 33. Codes 3 to 5, 10, 13
            // to 15, 19 to 22 and 35 to 37 are listed with factor 1, and any other code hits the
            // default, so all of those keep the value as it is.
            int codeParameter = (int)localParameter.Code;

            switch (localPatient.Ethnicity)
            {
                // Ethnicities that return directly skip the code lookup. The result is the same as
                // a factor of 1 for every code.
                case EthnicCode.AfricanAmerican:
                    return localPredictedValue;

                case EthnicCode.CARIBBEAN:
                    return localPredictedValue;

                // Example: code 23 and a predicted 4.0 give 4.0 × 0.89 = 3.56, while code 19 with
                // the same value stays 4.0.
                case EthnicCode.Japanese:
                    switch (codeParameter)
                    {
                        case 1: return localPredictedValue * 0.89;
                        case 2: return localPredictedValue * 0.89;
                        // Multiplying by 1 returns the same double, so these explicit entries
                        // behave exactly like the default branch.
                        case 3: return localPredictedValue * 1;
                        case 4: return localPredictedValue * 1;
                        case 5: return localPredictedValue * 1;
                        case 10: return localPredictedValue * 1;

                        case 11: return localPredictedValue * 0.89;
                        case 12: return localPredictedValue * 0.89;
                        case 13: return localPredictedValue * 1;
                        case 14: return localPredictedValue * 1;
                        case 15: return localPredictedValue * 1;

                        case 17: return localPredictedValue * 0.89;
                        case 18: return localPredictedValue * 0.89;
                        case 19: return localPredictedValue * 1;
                        case 20: return localPredictedValue * 1;
                        case 21: return localPredictedValue * 1;
                        case 22: return localPredictedValue * 1;

                        case 23: return localPredictedValue * 0.89;
                        case 24: return localPredictedValue * 0.89;
                        case 25: return localPredictedValue * 0.89;
                        case 26: return localPredictedValue * 0.89;
                        case 27: return localPredictedValue * 0.89;
                        case 28: return localPredictedValue * 0.89;

                        case 33: return localPredictedValue * 0.89;
                        case 35: return localPredictedValue * 1;
                        case 36: return localPredictedValue * 1;
                        case 37: return localPredictedValue * 1;
                        default: return localPredictedValue;
                    }
                // KOREAN uses 0.9 on the same set of codes as Japanese. Example: code 11 and a
                // predicted 5.0 give 4.5.
                case EthnicCode.KOREAN:
                    switch (codeParameter)
                    {
                        case 1: return localPredictedValue * 0.9;
                        case 2: return localPredictedValue * 0.9;
                        case 3: return localPredictedValue * 1;
                        case 4: return localPredictedValue * 1;
                        case 5: return localPredictedValue * 1;
                        case 10: return localPredictedValue * 1;

                        case 11: return localPredictedValue * 0.9;
                        case 12: return localPredictedValue * 0.9;
                        case 13: return localPredictedValue * 1;
                        case 14: return localPredictedValue * 1;
                        case 15: return localPredictedValue * 1;

                        case 17: return localPredictedValue * 0.9;
                        case 18: return localPredictedValue * 0.9;
                        case 19: return localPredictedValue * 1;
                        case 20: return localPredictedValue * 1;
                        case 21: return localPredictedValue * 1;
                        case 22: return localPredictedValue * 1;

                        case 23: return localPredictedValue * 0.9;
                        case 24: return localPredictedValue * 0.9;
                        case 25: return localPredictedValue * 0.9;
                        case 26: return localPredictedValue * 0.9;
                        case 27: return localPredictedValue * 0.9;
                        case 28: return localPredictedValue * 0.9;

                        case 33: return localPredictedValue * 0.9;
                        case 35: return localPredictedValue * 1;
                        case 36: return localPredictedValue * 1;
                        case 37: return localPredictedValue * 1;
                        default: return localPredictedValue;
                    }
                // MENAS repeats KOREAN's 0.9 factor and code set.
                case EthnicCode.MENAS:
                    switch (codeParameter)
                    {
                        case 1: return localPredictedValue * 0.9;
                        case 2: return localPredictedValue * 0.9;
                        case 3: return localPredictedValue * 1;
                        case 4: return localPredictedValue * 1;
                        case 5: return localPredictedValue * 1;
                        case 10: return localPredictedValue * 1;

                        case 11: return localPredictedValue * 0.9;
                        case 12: return localPredictedValue * 0.9;
                        case 13: return localPredictedValue * 1;
                        case 14: return localPredictedValue * 1;
                        case 15: return localPredictedValue * 1;

                        case 17: return localPredictedValue * 0.9;
                        case 18: return localPredictedValue * 0.9;
                        case 19: return localPredictedValue * 1;
                        case 20: return localPredictedValue * 1;
                        case 21: return localPredictedValue * 1;
                        case 22: return localPredictedValue * 1;

                        case 23: return localPredictedValue * 0.9;
                        case 24: return localPredictedValue * 0.9;
                        case 25: return localPredictedValue * 0.9;
                        case 26: return localPredictedValue * 0.9;
                        case 27: return localPredictedValue * 0.9;
                        case 28: return localPredictedValue * 0.9;

                        case 33: return localPredictedValue * 0.9;
                        case 35: return localPredictedValue * 1;
                        case 36: return localPredictedValue * 1;
                        case 37: return localPredictedValue * 1;
                        default: return localPredictedValue;
                    }
                // SouthEastAsian uses 0.87. Example: code 1 and a predicted 4.0 give 3.48.
                case EthnicCode.SouthEastAsian:
                    switch (codeParameter)
                    {
                        case 1: return localPredictedValue * 0.87;
                        case 2: return localPredictedValue * 0.87;
                        case 3: return localPredictedValue * 1;
                        case 4: return localPredictedValue * 1;
                        case 5: return localPredictedValue * 1;
                        case 10: return localPredictedValue * 1;

                        case 11: return localPredictedValue * 0.87;
                        case 12: return localPredictedValue * 0.87;
                        case 13: return localPredictedValue * 1;
                        case 14: return localPredictedValue * 1;
                        case 15: return localPredictedValue * 1;

                        case 17: return localPredictedValue * 0.87;
                        case 18: return localPredictedValue * 0.87;
                        case 19: return localPredictedValue * 1;
                        case 20: return localPredictedValue * 1;
                        case 21: return localPredictedValue * 1;
                        case 22: return localPredictedValue * 1;

                        case 23: return localPredictedValue * 0.87;
                        case 24: return localPredictedValue * 0.87;
                        case 25: return localPredictedValue * 0.87;
                        case 26: return localPredictedValue * 0.87;
                        case 27: return localPredictedValue * 0.87;
                        case 28: return localPredictedValue * 0.87;

                        case 33: return localPredictedValue * 0.87;
                        case 35: return localPredictedValue * 1;
                        case 36: return localPredictedValue * 1;
                        case 37: return localPredictedValue * 1;
                        default: return localPredictedValue;
                    }
                // OTHER_PACIFIC_ISLANDER_ORIGIN and OTHER_ASIAN_ORIGIN below both repeat the 0.9
                // table.
                case EthnicCode.OTHER_PACIFIC_ISLANDER_ORIGIN:
                    switch (codeParameter)
                    {

                        case 1: return localPredictedValue * 0.9;
                        case 2: return localPredictedValue * 0.9;
                        case 3: return localPredictedValue * 1;
                        case 4: return localPredictedValue * 1;
                        case 5: return localPredictedValue * 1;
                        case 10: return localPredictedValue * 1;

                        case 11: return localPredictedValue * 0.9;
                        case 12: return localPredictedValue * 0.9;
                        case 13: return localPredictedValue * 1;
                        case 14: return localPredictedValue * 1;
                        case 15: return localPredictedValue * 1;

                        case 17: return localPredictedValue * 0.9;
                        case 18: return localPredictedValue * 0.9;
                        case 19: return localPredictedValue * 1;
                        case 20: return localPredictedValue * 1;
                        case 21: return localPredictedValue * 1;
                        case 22: return localPredictedValue * 1;

                        case 23: return localPredictedValue * 0.9;
                        case 24: return localPredictedValue * 0.9;
                        case 25: return localPredictedValue * 0.9;
                        case 26: return localPredictedValue * 0.9;
                        case 27: return localPredictedValue * 0.9;
                        case 28: return localPredictedValue * 0.9;

                        case 33: return localPredictedValue * 0.9;
                        case 35: return localPredictedValue * 1;
                        case 36: return localPredictedValue * 1;
                        case 37: return localPredictedValue * 1;
                        default: return localPredictedValue;
                    }
                case EthnicCode.OTHER_ASIAN_ORIGIN:
                    switch (codeParameter)
                    {

                        case 1: return localPredictedValue * 0.9;
                        case 2: return localPredictedValue * 0.9;
                        case 3: return localPredictedValue * 1;
                        case 4: return localPredictedValue * 1;
                        case 5: return localPredictedValue * 1;
                        case 10: return localPredictedValue * 1;

                        case 11: return localPredictedValue * 0.9;
                        case 12: return localPredictedValue * 0.9;
                        case 13: return localPredictedValue * 1;
                        case 14: return localPredictedValue * 1;
                        case 15: return localPredictedValue * 1;

                        case 17: return localPredictedValue * 0.9;
                        case 18: return localPredictedValue * 0.9;
                        case 19: return localPredictedValue * 1;
                        case 20: return localPredictedValue * 1;
                        case 21: return localPredictedValue * 1;
                        case 22: return localPredictedValue * 1;

                        case 23: return localPredictedValue * 0.9;
                        case 24: return localPredictedValue * 0.9;
                        case 25: return localPredictedValue * 0.9;
                        case 26: return localPredictedValue * 0.9;
                        case 27: return localPredictedValue * 0.9;
                        case 28: return localPredictedValue * 0.9;

                        case 33: return localPredictedValue * 0.9;
                        case 35: return localPredictedValue * 1;
                        case 36: return localPredictedValue * 1;
                        case 37: return localPredictedValue * 1;
                        default: return localPredictedValue;
                    }
                // MexicanAmerican and several of the direct returns below get no multiplicative
                // change here. ethnicGroupCorrectionHispanic is where they have distinct values.
                case EthnicCode.MexicanAmerican:
                    return localPredictedValue;

                case EthnicCode.Mexican:
                    return localPredictedValue;

                case EthnicCode.Caucasian:
                    return localPredictedValue;

                // Others has a case here but is absent from ethnicGroupCorrectionHispanic, where
                // it falls to the default. Both paths leave its value unchanged.
                case EthnicCode.Others:
                    return localPredictedValue;

                case EthnicCode.PERTO_RICAN:
                    return localPredictedValue;

                case EthnicCode.SouthAmerican:
                    return localPredictedValue;

                case EthnicCode.NotSpecified:
                    return localPredictedValue;

                case EthnicCode.US_MEXICAN:
                    return localPredictedValue;

                // OTHER_HISPANIC gets the lowest factor, 0.85. Example: code 26 and a predicted
                // 2.0 give 1.7. It is also a member of ethnicGroupCorrectionHispanic's shared
                // offset table.
                case EthnicCode.OTHER_HISPANIC:
                    switch (codeParameter)
                    {
                        case 1: return localPredictedValue * 0.85;
                        case 2: return localPredictedValue * 0.85;
                        case 3: return localPredictedValue * 1;
                        case 4: return localPredictedValue * 1;
                        case 5: return localPredictedValue * 1;
                        case 10: return localPredictedValue * 1;

                        case 11: return localPredictedValue * 0.85;
                        case 12: return localPredictedValue * 0.85;
                        case 13: return localPredictedValue * 1;
                        case 14: return localPredictedValue * 1;
                        case 15: return localPredictedValue * 1;

                        case 17: return localPredictedValue * 0.85;
                        case 18: return localPredictedValue * 0.85;
                        case 19: return localPredictedValue * 1;
                        case 20: return localPredictedValue * 1;
                        case 21: return localPredictedValue * 1;
                        case 22: return localPredictedValue * 1;

                        case 23: return localPredictedValue * 0.85;
                        case 24: return localPredictedValue * 0.85;
                        case 25: return localPredictedValue * 0.85;
                        case 26: return localPredictedValue * 0.85;
                        case 27: return localPredictedValue * 0.85;
                        case 28: return localPredictedValue * 0.85;

                        case 33: return localPredictedValue * 0.85;
                        case 35: return localPredictedValue * 1;
                        case 36: return localPredictedValue * 1;
                        case 37: return localPredictedValue * 1;
                        default: return localPredictedValue;
                    }

                // MULTIRACIAL uses 0.88. Example: code 33 and a predicted 2.5 give 2.2.
                case EthnicCode.MULTIRACIAL:
                    switch (codeParameter)
                    {
                        case 1: return localPredictedValue * 0.88;
                        case 2: return localPredictedValue * 0.88;
                        case 3: return localPredictedValue * 1;
                        case 4: return localPredictedValue * 1;
                        case 5: return localPredictedValue * 1;
                        case 10: return localPredictedValue * 1;

                        case 11: return localPredictedValue * 0.88;
                        case 12: return localPredictedValue * 0.88;
                        case 13: return localPredictedValue * 1;
                        case 14: return localPredictedValue * 1;
                        case 15: return localPredictedValue * 1;

                        case 17: return localPredictedValue * 0.88;
                        case 18: return localPredictedValue * 0.88;
                        case 19: return localPredictedValue * 1;
                        case 20: return localPredictedValue * 1;
                        case 21: return localPredictedValue * 1;
                        case 22: return localPredictedValue * 1;

                        case 23: return localPredictedValue * 0.88;
                        case 24: return localPredictedValue * 0.88;
                        case 25: return localPredictedValue * 0.88;
                        case 26: return localPredictedValue * 0.88;
                        case 27: return localPredictedValue * 0.88;
                        case 28: return localPredictedValue * 0.88;

                        case 33: return localPredictedValue * 0.88;
                        case 35: return localPredictedValue * 1;
                        case 36: return localPredictedValue * 1;
                        case 37: return localPredictedValue * 1;
                        default: return localPredictedValue;
                    }

                // Like the other direct returns, these four are equivalent to a factor of 1 for
                // all codes.
                case EthnicCode.OTHER_EAST_INDIAN:
                    return localPredictedValue;

                case EthnicCode.INDIAN_PAKISTANI_BANGLADESHI:
                    return localPredictedValue;

                case EthnicCode.Chinese:
                    return localPredictedValue;

                case EthnicCode.Cuban:
                    return localPredictedValue;

                // Ethnicities with no case fall here and are returned unchanged, including
                // CentralAmerican, CENTRAL_MEXICO and PuertoRican.
                default:
                    return localPredictedValue;
            }
        }

        /// <summary>
        /// Divides a supplied FEV1 value by a factor chosen from the ethnicity's integer value,
        /// which reverses a multiplication by the same factor. The divisors 0.89, 0.9, 0.87, 0.85
        /// and 0.88 are the same numbers EthnicGroupCorrection multiplies by. Gender and parameter
        /// code play no part. Every divisor is a nonzero literal, so there is no division by zero,
        /// and a NaN or infinite input comes back as NaN or infinity.
        /// </summary>
        internal double ethnicGroupCorrectionELA(double FEV1, Patient localpatient)
        {

            // The switch is on the raw integer of the enum, not on named members. Renumbering
            // EthnicCode would therefore change which ethnicity gets which divisor here, while the
            // methods that switch on named members would keep their mapping.
            switch ((int)localpatient.Ethnicity)
            {
                case 1: return FEV1;
                case 2: return FEV1;
                case 3: return FEV1;
                // Example: 3.56 / 0.89 gives about 4.0, undoing a 0.89 scaling of 4.0.
                // Floating-point rounding may leave a tiny difference.
                case 4: return FEV1 / 0.89;
                case 5: return FEV1 / 0.9;
                case 6: return FEV1 / 0.9;
                case 7: return FEV1 / 0.87;
                case 8: return FEV1 / 0.9;
                case 9: return FEV1 / 0.9;
                case 10: return FEV1;
                // There is no case for 11, nor for 0 or negative values. All of these reach the
                // default and are returned unchanged, the same as the listed pass-through cases.
                case 12: return FEV1;
                case 13: return FEV1;
                case 14: return FEV1;
                case 15: return FEV1;
                // A divisor below 1 makes a positive value larger: 3.4 / 0.85 gives about 4.0.
                case 16: return FEV1 / 0.85;
                case 17: return FEV1 / 0.88;
                case 18: return FEV1;
                case 19: return FEV1;
                case 20: return FEV1;
                case 21: return FEV1;
                case 22: return FEV1;
                default: return FEV1;
            }
        }

        /// <summary>
        /// Returns an offset alone, with no predicted value involved. For each ethnicity and gender
        /// it gives the number ethnicGroupCorrectionHispanic adds for codes 2 and 18, and all eight
        /// tables match that method value for value, so the two must change together. Gender values
        /// other than 0 or 1, and ethnicities without a case, return 0, meaning no offset.
        /// </summary>
        internal double ethnicGroupCorrectionELAHispanic(Patient localpatient)
        {
            switch (localpatient.Ethnicity)
            {
                case EthnicCode.AfricanAmerican:
                case EthnicCode.CARIBBEAN:
                case EthnicCode.Japanese:
                case EthnicCode.KOREAN:
                case EthnicCode.MENAS:
                case EthnicCode.SouthEastAsian:
                case EthnicCode.OTHER_PACIFIC_ISLANDER_ORIGIN:
                case EthnicCode.OTHER_ASIAN_ORIGIN:
                case EthnicCode.Caucasian:
                case EthnicCode.NotSpecified:
                case EthnicCode.US_MEXICAN:
                case EthnicCode.OTHER_HISPANIC:
                case EthnicCode.MULTIRACIAL:
                case EthnicCode.OTHER_EAST_INDIAN:
                case EthnicCode.INDIAN_PAKISTANI_BANGLADESHI:
                case EthnicCode.Chinese:
                case EthnicCode.Cuban:
                    // The same seventeen-member shared group as in ethnicGroupCorrectionHispanic.
                    // 3.2020 and 2.6950 equal that method's 3.202 and 2.695.
                    switch (Convert.ToInt32(localpatient.Gender))
                    {
                        case 0: return 3.2020;
                        case 1: return 2.6950;
                        // An unexpected gender value yields 0, so adding the result changes
                        // nothing.
                        default: return 0;
                    }
                // Example: MexicanAmerican with gender 1 returns 2.730, the same as the 2.73
                // offset for codes 2 and 18 in the additive method.
                case EthnicCode.MexicanAmerican:
                    switch (Convert.ToInt32(localpatient.Gender))
                    {
                        case 0: return 3.16;
                        case 1: return 2.730;
                        default: return 0;
                    }
                // Mexican returns 3.169 or 2.701, matching the codes 2 and 18 entries of its
                // additive table.
                case EthnicCode.Mexican:
                    switch (Convert.ToInt32(localpatient.Gender))
                    {
                        case 0: return 3.169;
                        case 1: return 2.701;
                        default: return 0;
                    }
                // PERTO_RICAN returns 2.957 or 2.586, which differ from PuertoRican's values
                // below.
                case EthnicCode.PERTO_RICAN:
                    switch (Convert.ToInt32(localpatient.Gender))
                    {
                        case 0: return 2.957;
                        case 1: return 2.586;
                        default: return 0;
                    }
                // SouthAmerican matches its additive table: 3.245 and 2.763.
                case EthnicCode.SouthAmerican:
                    switch (Convert.ToInt32(localpatient.Gender))
                    {
                        case 0: return 3.245;
                        case 1: return 2.763;
                        default: return 0;
                    }
                // CentralAmerican matches its additive table: 3.006 and 2.6.
                case EthnicCode.CentralAmerican:
                    switch (Convert.ToInt32(localpatient.Gender))
                    {
                        case 0: return 3.006;
                        case 1: return 2.600;
                        default: return 0;
                    }
                // CENTRAL_MEXICO matches its additive table: 3.277 and 2.781.
                case EthnicCode.CENTRAL_MEXICO:
                    switch (Convert.ToInt32(localpatient.Gender))
                    {
                        case 0: return 3.277;
                        case 1: return 2.781;
                        default: return 0;
                    }
                // PuertoRican returns the shared group's values, in line with its additive table
                // repeating the shared one.
                case EthnicCode.PuertoRican:
                    switch (Convert.ToInt32(localpatient.Gender))
                    {
                        case 0: return 3.2020;
                        case 1: return 2.6950;
                        default: return 0;
                    }
                // Others and any other ethnicity without a case get 0.
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Returns only the multiplier that EthnicGroupCorrection applies, taking the enum values
        /// directly instead of a ParameterSpiro and Patient. Anything not listed yields 1, the
        /// neutral factor. Example: KOREAN with a code whose integer is 24 returns 0.9, and the
        /// same code with Caucasian returns 1.
        /// </summary>
        internal double getEthniGroupCorrection(ParameterCode codeParameter, EthnicCode codeEthnic)
        {
            // Convert.ToInt32 turns the ParameterCode into its number, so the inner switches match
            // the same integers as EthnicGroupCorrection.
            int parameter = Convert.ToInt32(codeParameter);

            // MexicanAmerican, Mexican and US_MEXICAN have no case here, unlike in
            // EthnicGroupCorrection. The default returns 1, so the outcome is the same.
            switch (codeEthnic)
            {
                // A factor of 1 leaves any value it multiplies unchanged.
                case EthnicCode.AfricanAmerican:
                    return 1;

                case EthnicCode.CARIBBEAN:
                    return 1;

                // Japanese gives 0.89 for codes 1, 2, 11, 12, 17, 18, 23 to 28 and 33, and 1 for
                // everything else.
                case EthnicCode.Japanese:
                    switch (parameter)
                    {
                        case 1: return 0.89;
                        case 2: return 0.89;
                        case 3: return 1;
                        case 4: return 1;
                        case 5: return 1;
                        case 10: return 1;

                        case 11: return 0.89;
                        case 12: return 0.89;
                        case 13: return 1;
                        case 14: return 1;
                        case 15: return 1;

                        case 17: return 0.89;
                        case 18: return 0.89;
                        case 19: return 1;
                        case 20: return 1;
                        case 21: return 1;
                        case 22: return 1;

                        case 23: return 0.89;
                        case 24: return 0.89;
                        case 25: return 0.89;
                        case 26: return 0.89;
                        case 27: return 0.89;
                        case 28: return 0.89;

                        case 33: return 0.89;
                        case 35: return 1;
                        case 36: return 1;
                        case 37: return 1;
                        // Codes outside the listed set return 1, matching EthnicGroupCorrection's
                        // default of leaving the value unchanged.
                        default: return 1;
                    }
                // KOREAN, MENAS, OTHER_PACIFIC_ISLANDER_ORIGIN and OTHER_ASIAN_ORIGIN all use 0.9
                // on the same codes.
                case EthnicCode.KOREAN:
                    switch (parameter)
                    {
                        case 1: return 0.9;
                        case 2: return 0.9;
                        case 3: return 1;
                        case 4: return 1;
                        case 5: return 1;
                        case 10: return 1;

                        case 11: return 0.9;
                        case 12: return 0.9;
                        case 13: return 1;
                        case 14: return 1;
                        case 15: return 1;

                        case 17: return 0.9;
                        case 18: return 0.9;
                        case 19: return 1;
                        case 20: return 1;
                        case 21: return 1;
                        case 22: return 1;

                        case 23: return 0.9;
                        case 24: return 0.9;
                        case 25: return 0.9;
                        case 26: return 0.9;
                        case 27: return 0.9;
                        case 28: return 0.9;

                        case 33: return 0.9;
                        case 35: return 1;
                        case 36: return 1;
                        case 37: return 1;
                        default: return 1;
                    }
                case EthnicCode.MENAS:
                    switch (parameter)
                    {
                        case 1: return 0.9;
                        case 2: return 0.9;
                        case 3: return 1;
                        case 4: return 1;
                        case 5: return 1;
                        case 10: return 1;

                        case 11: return 0.9;
                        case 12: return 0.9;
                        case 13: return 1;
                        case 14: return 1;
                        case 15: return 1;

                        case 17: return 0.9;
                        case 18: return 0.9;
                        case 19: return 1;
                        case 20: return 1;
                        case 21: return 1;
                        case 22: return 1;

                        case 23: return 0.9;
                        case 24: return 0.9;
                        case 25: return 0.9;
                        case 26: return 0.9;
                        case 27: return 0.9;
                        case 28: return 0.9;

                        case 33: return 0.9;
                        case 35: return 1;
                        case 36: return 1;
                        case 37: return 1;
                        default: return 1;
                    }
                // SouthEastAsian uses 0.87. Multiplying a predicted 4.0 by it gives 3.48.
                case EthnicCode.SouthEastAsian:
                    switch (parameter)
                    {
                        case 1: return 0.87;
                        case 2: return 0.87;
                        case 3: return 1;
                        case 4: return 1;
                        case 5: return 1;
                        case 10: return 1;

                        case 11: return 0.87;
                        case 12: return 0.87;
                        case 13: return 1;
                        case 14: return 1;
                        case 15: return 1;

                        case 17: return 0.87;
                        case 18: return 0.87;
                        case 19: return 1;
                        case 20: return 1;
                        case 21: return 1;
                        case 22: return 1;

                        case 23: return 0.87;
                        case 24: return 0.87;
                        case 25: return 0.87;
                        case 26: return 0.87;
                        case 27: return 0.87;
                        case 28: return 0.87;

                        case 33: return 0.87;
                        case 35: return 1;
                        case 36: return 1;
                        case 37: return 1;
                        default: return 1;
                    }
                case EthnicCode.OTHER_PACIFIC_ISLANDER_ORIGIN:
                    switch (parameter)
                    {
                        case 1: return 0.9;
                        case 2: return 0.9;
                        case 3: return 1;
                        case 4: return 1;
                        case 5: return 1;
                        case 10: return 1;

                        case 11: return 0.9;
                        case 12: return 0.9;
                        case 13: return 1;
                        case 14: return 1;
                        case 15: return 1;

                        case 17: return 0.9;
                        case 18: return 0.9;
                        case 19: return 1;
                        case 20: return 1;
                        case 21: return 1;
                        case 22: return 1;

                        case 23: return 0.9;
                        case 24: return 0.9;
                        case 25: return 0.9;
                        case 26: return 0.9;
                        case 27: return 0.9;
                        case 28: return 0.9;

                        case 33: return 0.9;
                        case 35: return 1;
                        case 36: return 1;
                        case 37: return 1;
                        default: return 1;
                    }
                case EthnicCode.OTHER_ASIAN_ORIGIN:
                    switch (parameter)
                    {
                        case 1: return 0.9;
                        case 2: return 0.9;
                        case 3: return 1;
                        case 4: return 1;
                        case 5: return 1;
                        case 10: return 1;

                        case 11: return 0.9;
                        case 12: return 0.9;
                        case 13: return 1;
                        case 14: return 1;
                        case 15: return 1;

                        case 17: return 0.9;
                        case 18: return 0.9;
                        case 19: return 1;
                        case 20: return 1;
                        case 21: return 1;
                        case 22: return 1;

                        case 23: return 0.9;
                        case 24: return 0.9;
                        case 25: return 0.9;
                        case 26: return 0.9;
                        case 27: return 0.9;
                        case 28: return 0.9;

                        case 33: return 0.9;
                        case 35: return 1;
                        case 36: return 1;
                        case 37: return 1;
                        default: return 1;
                    }

                // Caucasian and the other direct returns below ignore the parameter code entirely.
                case EthnicCode.Caucasian:
                    return 1;

                case EthnicCode.Others:
                    return 1;

                case EthnicCode.PERTO_RICAN:
                    return 1;

                case EthnicCode.SouthAmerican:
                    return 1;


                case EthnicCode.NotSpecified:
                    return 1;

                // OTHER_HISPANIC uses 0.85, the smallest factor in this table. A predicted 4.0
                // multiplied by it gives 3.4.
                case EthnicCode.OTHER_HISPANIC:
                    switch (parameter)
                    {
                        case 1: return 0.85;
                        case 2: return 0.85;
                        case 3: return 1;
                        case 4: return 1;
                        case 5: return 1;
                        case 10: return 1;

                        case 11: return 0.85;
                        case 12: return 0.85;
                        case 13: return 1;
                        case 14: return 1;
                        case 15: return 1;

                        case 17: return 0.85;
                        case 18: return 0.85;
                        case 19: return 1;
                        case 20: return 1;
                        case 21: return 1;
                        case 22: return 1;

                        case 23: return 0.85;
                        case 24: return 0.85;
                        case 25: return 0.85;
                        case 26: return 0.85;
                        case 27: return 0.85;
                        case 28: return 0.85;

                        case 33: return 0.85;
                        case 35: return 1;
                        case 36: return 1;
                        case 37: return 1;
                        default: return 1;
                    }

                // MULTIRACIAL uses 0.88 on the reduced codes and 1 on the rest.
                case EthnicCode.MULTIRACIAL:
                    switch (parameter)
                    {
                        case 1: return 0.88;
                        case 2: return 0.88;
                        case 3: return 1;
                        case 4: return 1;
                        case 5: return 1;
                        case 10: return 1;

                        case 11: return 0.88;
                        case 12: return 0.88;
                        case 13: return 1;
                        case 14: return 1;
                        case 15: return 1;

                        case 17: return 0.88;
                        case 18: return 0.88;
                        case 19: return 1;
                        case 20: return 1;
                        case 21: return 1;
                        case 22: return 1;

                        case 23: return 0.88;
                        case 24: return 0.88;
                        case 25: return 0.88;
                        case 26: return 0.88;
                        case 27: return 0.88;
                        case 28: return 0.88;

                        case 33: return 0.88;
                        case 35: return 1;
                        case 36: return 1;
                        case 37: return 1;
                        default: return 1;
                    }

                case EthnicCode.OTHER_EAST_INDIAN:
                    return 1;

                case EthnicCode.INDIAN_PAKISTANI_BANGLADESHI:
                    return 1;

                case EthnicCode.Chinese:
                    return 1;

                case EthnicCode.Cuban:
                    return 1;

                // Any ethnicity without a case gets the neutral factor 1, including
                // CentralAmerican, CENTRAL_MEXICO, PuertoRican, MexicanAmerican, Mexican and
                // US_MEXICAN.
                default:
                    return 1;
            }
        }
    }
}

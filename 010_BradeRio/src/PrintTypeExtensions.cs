/*
 * Maps print report types to their settings: the mandatory parameters, the print options with
 * their flags, display names, and the trial type each report covers. GetPrintTypes works in the
 * other direction. It inspects a session's trials to decide which reports can be offered. Callers
 * usually take one of those types and pass it to the other methods. Several methods return null or
 * an empty string for types they do not list, so every result needs checking.
 */
using System.Linq;
using System.Collections.Generic;

namespace BradeRio
{
    public static class PrintTypeExtensions
    {
        /// <summary>
        /// Returns null rather than an empty array for oximetry types and for any type the switch
        /// does not list. Both WinSpiroPRO variants share one list, and FVC_CRONOLOGY has the same
        /// codes.
        /// </summary>
        public static ParameterCode[] GetMandatoryParametersCode(this PrintType printType)
        {
            switch (printType)
            {
                case PrintType.FVC_BRONCHO_CHALLENGE: return new [] { ParameterCode.FVC, ParameterCode.FEV1, ParameterCode.PEF, ParameterCode.FEF2575 };
                case PrintType.FVC_ATS_STANDARD: return new [] { ParameterCode.FVC, ParameterCode.FEV1, ParameterCode.FEV1FVC, ParameterCode.FET, ParameterCode.FEV1VC };
                case PrintType.FVC_NIOSH_OSHA_STAGGERED: return new [] { ParameterCode.FVC, ParameterCode.FEV1, ParameterCode.FEV1FVC, ParameterCode.FEF2575, ParameterCode.FEV6, ParameterCode.FEV1FEV6, ParameterCode.PEF, ParameterCode.FET, ParameterCode.VEXT, ParameterCode.VEXT_P, ParameterCode.FEV1VC };
                case PrintType.FVC_WINSPIROPRO_CLASSIC: 
                case PrintType.SA_FVC_WINSPIROPRO_CLASSIC: return new [] { ParameterCode.FVC, ParameterCode.FEV1, ParameterCode.FEV1FVC, ParameterCode.FEV6, ParameterCode.FEV1FEV6, ParameterCode.PEF, ParameterCode.FEF2575, ParameterCode.FET, ParameterCode.ELA, ParameterCode.FEV1VC };
                case PrintType.VC_STANDARD: return new [] { ParameterCode.EVC, ParameterCode.IVC, ParameterCode.IC, ParameterCode.ERV, ParameterCode.TV };
                case PrintType.MVV_STANDARD: return new [] { ParameterCode.MVV };
                case PrintType.OXI_GENERIC: return null;
                case PrintType.OXI_SLEEP: return null;
                case PrintType.OXI_6MWT: return null;
                case PrintType.OXI_HOLTER: return null;
                case PrintType.FVC_SVC_ATS_STANDARD: return new [] { ParameterCode.FVC, ParameterCode.FEV1, ParameterCode.FEV1FVC, ParameterCode.FET };
                case PrintType.FVC_CRONOLOGY: return new [] { ParameterCode.FVC, ParameterCode.FEV1, ParameterCode.FEV1FVC, ParameterCode.FEV6, ParameterCode.FEV1FEV6, ParameterCode.PEF, ParameterCode.FEF2575, ParameterCode.FET, ParameterCode.ELA, ParameterCode.FEV1VC };
            }
            
            // This is reached only by PrintType values that have no case above.
            return null; 
        }

        /// <summary>
        /// Builds a new dictionary on every call. Each key is an option offered for the type,
        /// paired with its bool. Most options are true; ShowOnlyBestCurve and ShowQuadrantMatrix
        /// are false on the FVC reports, while VC sets ShowOnlyBestCurve to true.
        /// </summary>
        public static Dictionary<PrintOption, bool> GetAvailableOptions(this PrintType printType)
        {
            var printOptions = new Dictionary<PrintOption, bool>();
            
            // Dictionary.Add throws on a duplicate key, so each case may add a given option only
            // once.
            switch (printType)
            {
                case PrintType.FVC_BRONCHO_CHALLENGE:
                    printOptions.Add(PrintOption.ShowPatientEthnicity, true);
                    printOptions.Add(PrintOption.ShowPatientDemographics, true);
                    printOptions.Add(PrintOption.ShowLastCalibrationDate, true);
                    break;
                case PrintType.FVC_ATS_STANDARD:
                case PrintType.FVC_WINSPIROPRO_CLASSIC:
                case PrintType.SA_FVC_WINSPIROPRO_CLASSIC:
                    printOptions.Add(PrintOption.ShowInterpretation, true);
                    printOptions.Add(PrintOption.ShowZscore, true); 
                    printOptions.Add(PrintOption.ShowPatientEthnicity, true);
                    printOptions.Add(PrintOption.ShowTestQualityGrade, true);
                    printOptions.Add(PrintOption.ShowOnlyBestCurve, false);
                    printOptions.Add(PrintOption.ShowPatientDemographics, true);
                    printOptions.Add(PrintOption.ShowLastCalibrationDate, true);
                    printOptions.Add(PrintOption.ShowQuadrantMatrix, false);
                    break;
                case PrintType.FVC_NIOSH_OSHA_STAGGERED:
                    printOptions.Add(PrintOption.ShowInterpretation, true);
                    printOptions.Add(PrintOption.ShowZscore, true); 
                    printOptions.Add(PrintOption.ShowPatientEthnicity, true);
                    printOptions.Add(PrintOption.ShowPatientDemographics, true);  
                    printOptions.Add(PrintOption.ShowOnlyBestCurve, false);
                    printOptions.Add(PrintOption.ShowLastCalibrationDate, true);
                    printOptions.Add(PrintOption.ShowQuadrantMatrix, false);
                    break;
                case PrintType.MVV_STANDARD: 
                    printOptions.Add(PrintOption.ShowPatientEthnicity, true);
                    printOptions.Add(PrintOption.ShowPatientDemographics, true); 
                    printOptions.Add(PrintOption.ShowLastCalibrationDate, true);
                    break;
                case PrintType.VC_STANDARD: 
                    printOptions.Add(PrintOption.ShowPatientEthnicity, true);
                    printOptions.Add(PrintOption.ShowPatientDemographics, true);
                    printOptions.Add(PrintOption.ShowLastCalibrationDate, true);
                    printOptions.Add(PrintOption.ShowOnlyBestCurve, true);
                    printOptions.Add(PrintOption.ShowQuadrantMatrix, false);
                    break;
                // This branch also covers the oximetry types, FVC_SVC_ATS_STANDARD and
                // FVC_CRONOLOGY. Each of these gets only the ethnicity and demographics options.
                default:
                    printOptions.Add(PrintOption.ShowPatientEthnicity, true);
                    printOptions.Add(PrintOption.ShowPatientDemographics, true); 
                    break;
            }

            return printOptions;
        }

        /// <summary>
        /// For PrintType values, C# prefers this non-generic overload over the generic
        /// resource-based ToCustomString. So these fixed English names are used, with "" for
        /// unlisted types.
        /// </summary>
        public static string ToCustomString(this PrintType printType)
        {
            switch (printType)
            {
                case PrintType.FVC_ATS_STANDARD: return "FVC ATS Standard";
                case PrintType.FVC_NIOSH_OSHA_STAGGERED: return "FVC Niosh Osha";
                case PrintType.FVC_WINSPIROPRO_CLASSIC: return "WinSpiroPRO Classic";
                case PrintType.VC_STANDARD: return "VC Standard";
                case PrintType.MVV_STANDARD: return "MVV Standard";
                case PrintType.OXI_GENERIC: return "Oxi generic";
                case PrintType.OXI_SLEEP: return "Oxi sleep";
                case PrintType.FVC_SVC_ATS_STANDARD: return "FVC SVC ATS Standard";
                case PrintType.OXI_6MWT: return "Oxi 6 minute walking test";
                case PrintType.OXI_HOLTER: return "Oxi Holter";
                case PrintType.FVC_CRONOLOGY: return "FVC Cronology";
                case PrintType.SA_FVC_WINSPIROPRO_CLASSIC: return "South African Standards Report";
                case PrintType.FVC_BRONCHO_CHALLENGE: return "FVC Broncho Challenge";
                default: return "";
            }
        }

        /// <summary>
        /// This is an iterator, so nothing is checked until enumeration. Session types other than
        /// spirometry and oximetry yield nothing, and FVC_CRONOLOGY is never produced here.
        /// </summary>
        public static IEnumerable<PrintType> GetPrintTypes(this Session session)
        {
            switch (session.SessionType)
            {
                case SessionType.Spirometry:
                    // This checks every trial, deleted ones included. The bronchial challenge
                    // check then looks only at enabled, undeleted trials, which requires the
                    // session to be a SessionSpiro.
                    if (session.Trials.Any(t => t.TrialType == TrialTypeCode.FVC))
                    {
                        if ((session as SessionSpiro).GetEnabledAndUndeletedTrials().Any(t => t.PrePostTrial == PrePostTrialCode.BRCH))
                            yield return PrintType.FVC_BRONCHO_CHALLENGE;
                        else
                        {
                            // Example: undeleted FVC and VC trials with no BRCH trial yield these
                            // four types, then FVC_SVC_ATS_STANDARD, then VC_STANDARD. A BRCH
                            // trial would instead give FVC_BRONCHO_CHALLENGE and VC_STANDARD.
                            yield return PrintType.FVC_ATS_STANDARD;
                            yield return PrintType.FVC_NIOSH_OSHA_STAGGERED;
                            yield return PrintType.FVC_WINSPIROPRO_CLASSIC;
                            yield return PrintType.SA_FVC_WINSPIROPRO_CLASSIC;

                            List<Trial> trials = session.GetUndeletedTrials();
                            if (trials.Any(t => t.TrialType == TrialTypeCode.VC) && trials.Any(t => t.TrialType == TrialTypeCode.FVC))
                                yield return PrintType.FVC_SVC_ATS_STANDARD;
                        }
                    }
                    // The VC and MVV reports are added independently of the FVC outcome.
                    if (session.Trials.Any(t => t.TrialType == TrialTypeCode.VC))
                        yield return PrintType.VC_STANDARD;
                    if (session.Trials.Any(t => t.TrialType == TrialTypeCode.MVV))
                        yield return PrintType.MVV_STANDARD;
                    break;
                case SessionType.Oximetry:
                    // Sleep is offered on its own. After it, exactly one of 6MWT, Holter or
                    // generic follows. So a sleep-only session yields OXI_SLEEP and OXI_GENERIC.
                    if (session.Trials.Any(t => t.TrialSubType == TrialSubTypeCode.OxiSleep))
                        yield return PrintType.OXI_SLEEP;
                    if (session.Trials.Any(t => t.TrialSubType == TrialSubTypeCode.Oxi6MWT))
                        yield return PrintType.OXI_6MWT;
                    else if (session.Trials.Any(t => t.TrialSubType == TrialSubTypeCode.OxiHolter))
                        yield return PrintType.OXI_HOLTER;
                    else
                        yield return PrintType.OXI_GENERIC;
                    break;
               
            }
        }

        /// <summary>
        /// Returns null for FVC_SVC_ATS_STANDARD, FVC_CRONOLOGY and SA_FVC_WINSPIROPRO_CLASSIC,
        /// because they have no case here.
        /// </summary>
        public static TrialTypeCode? GetTrialType(this PrintType printType)
        {
            switch (printType)
            {
                case PrintType.FVC_ATS_STANDARD:
                case PrintType.FVC_NIOSH_OSHA_STAGGERED:
                case PrintType.FVC_WINSPIROPRO_CLASSIC:
                case PrintType.FVC_BRONCHO_CHALLENGE: return TrialTypeCode.FVC;
                case PrintType.VC_STANDARD: return TrialTypeCode.VC;
                case PrintType.MVV_STANDARD: return TrialTypeCode.MVV;
                case PrintType.OXI_GENERIC:
                case PrintType.OXI_SLEEP:
                case PrintType.OXI_6MWT:
                case PrintType.OXI_HOLTER: return TrialTypeCode.Oximetry;
            }
            return null;
        }
    }
}

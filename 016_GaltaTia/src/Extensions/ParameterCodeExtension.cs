/*
 * Maps ParameterCode values to the coding entries kept in CodeableConceptDictionary.
 * GetCodeableConcept turns a code into a lookup key and passes it to
 * CodeableConceptDictionary.GetKey. GetSpirometryCoding returns only the key names for the
 * measured, predicted and personal-best variants of FEV1 and PEF. The measured names it returns
 * are the same keys GetCodeableConcept uses for those two codes, so the two methods must change
 * together whenever either key changes. Codes that are not listed make both methods throw
 * ArgumentException instead of returning a default, and a new enum member therefore needs an arm
 * in each method that should handle it.
 */
using BradeRio;
using GaltaTia.Models.Coding;
using GaltaTia.Utility.Coding;
using System;

namespace GaltaTia.Extensions
{
    /// <summary>
    /// Holds no state of its own. Each method reads only its argument and passes a string key to
    /// CodeableConceptDictionary, so the result depends only on that argument and on the
    /// dictionary's contents.
    /// </summary>
    public static class ParameterCodeExtension
    {

        /// <summary>
        /// Builds the dictionary key in one of two ways. Arms using nameof pass the member's own
        /// identifier, so ParameterCode.FVC looks up "FVC", and renaming that member silently
        /// changes the key. Arms with a literal pass a fixed name, so ParameterCode.ERV looks up
        /// "EXP_RESERVE_VOLUME" whatever the member is called. Only the matched arm is evaluated,
        /// so GetKey runs once per call. What GetKey returns or throws for a key it does not hold
        /// is decided by CodeableConceptDictionary.
        /// </summary>
        public static ValneviaCodeableConcept GetCodeableConcept(this ParameterCode parameterCode)
        {
            // The mapping is many-to-one in places. PEF and PEF_Lm both look up "PEF_MSR", and
            // VTOT reuses nameof(ParameterCode.VE), which gives "VE" exactly as VE does, so a
            // returned concept cannot be traced back to a single code. PIF and PIF_Lm stay
            // distinct through "PIF_L_S" and "PIF_L_M". FREE and every code without an arm,
            // including integers cast to ParameterCode, throw ArgumentException with a message
            // built from ToCustomString, so an added enum member needs an arm here before this
            // method can map it.
            return parameterCode switch
            {
                ParameterCode.FVC => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FVC)),
                ParameterCode.FEV1 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV1)),
                ParameterCode.PEF => CodeableConceptDictionary.GetKey("PEF_MSR"),
                ParameterCode.FEF75 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEF75)),
                ParameterCode.FEF2575 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEF2575)),
                ParameterCode.FET => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FET)),
                ParameterCode.PEFF => CodeableConceptDictionary.GetKey(nameof(ParameterCode.PEFF)),
                ParameterCode.FVVC => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FVVC)),
                ParameterCode.FVV1 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FVV1)),
                ParameterCode.FEV1FVC => CodeableConceptDictionary.GetKey("FEV1_FVC"),
                ParameterCode.FEV6 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV6)),
                ParameterCode.FEV3 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV3)),
                ParameterCode.FEV1FEV6 => CodeableConceptDictionary.GetKey("FEV1_FEV6"),
                ParameterCode.FEF25 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEF25)),
                ParameterCode.FEF50 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEF50)),
                ParameterCode.VE => CodeableConceptDictionary.GetKey(nameof(ParameterCode.VE)),
                ParameterCode.FIVC => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FIVC)),
                ParameterCode.FIV1 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FIV1)),
                ParameterCode.FIV1FIVC => CodeableConceptDictionary.GetKey("FIV1_FIVC"),
                ParameterCode.PIF => CodeableConceptDictionary.GetKey("PIF_L_S"),
                ParameterCode.FEV1VC => CodeableConceptDictionary.GetKey("FEV1_VC"),
                ParameterCode.FEV3FVC => CodeableConceptDictionary.GetKey("FEV3_FVC"),
                ParameterCode.EVC => CodeableConceptDictionary.GetKey("EXP_VITAL_CAPACITY"),
                ParameterCode.IVC => CodeableConceptDictionary.GetKey("INSP_VITAL_CAPACITY"),
                ParameterCode.IC => CodeableConceptDictionary.GetKey("INSP_CAPACITY"),
                ParameterCode.VC => CodeableConceptDictionary.GetKey(nameof(ParameterCode.VC)),
                ParameterCode.ERV => CodeableConceptDictionary.GetKey("EXP_RESERVE_VOLUME"),
                ParameterCode.TV => CodeableConceptDictionary.GetKey("TIDAL_VOLUME"),
                ParameterCode.VTOT => CodeableConceptDictionary.GetKey(nameof(ParameterCode.VE)),
                ParameterCode.RR => CodeableConceptDictionary.GetKey("RESP_RATE"),
                ParameterCode.TI => CodeableConceptDictionary.GetKey("INSP_TIME"),
                ParameterCode.TE => CodeableConceptDictionary.GetKey("EXP_TIME"),
                ParameterCode.TVTI => CodeableConceptDictionary.GetKey("TV_TI"),
                ParameterCode.TITTOT => CodeableConceptDictionary.GetKey("TI_TTOT"),
                ParameterCode.MVV => CodeableConceptDictionary.GetKey(nameof(ParameterCode.MVV)),
                ParameterCode.PEF_Lm => CodeableConceptDictionary.GetKey("PEF_MSR"),
                ParameterCode.PIF_Lm => CodeableConceptDictionary.GetKey("PIF_L_M"),
                ParameterCode.ELA => CodeableConceptDictionary.GetKey("LUNG_AGE_EST"),
                ParameterCode.MVVCALC => CodeableConceptDictionary.GetKey("MVV_CALCULATED"),
                ParameterCode.OXI_GENERIC_SPO2MAX => CodeableConceptDictionary.GetKey("SPO2_MAX"),
                ParameterCode.OXI_GENERIC_SPO2MIN => CodeableConceptDictionary.GetKey("SPO2_MIN"),
                ParameterCode.OXI_GENERIC_SPO2AVG => CodeableConceptDictionary.GetKey("SPO2_AVG"),
                ParameterCode.OXI_GENERIC_HRMAX => CodeableConceptDictionary.GetKey("HR_MAX"),
                ParameterCode.OXI_GENERIC_HRMIN => CodeableConceptDictionary.GetKey("HR_MIN"),
                ParameterCode.OXI_GENERIC_HRAVG => CodeableConceptDictionary.GetKey("HR_AVG"),
                ParameterCode.OXI_GENERIC_T90 => CodeableConceptDictionary.GetKey("T90"),
                ParameterCode.OXI_GENERIC_T89 => CodeableConceptDictionary.GetKey("T89"),
                ParameterCode.OXI_GENERIC_T40 => CodeableConceptDictionary.GetKey("T40"),
                ParameterCode.OXI_GENERIC_T120 => CodeableConceptDictionary.GetKey("T120"),
                ParameterCode.OXI_GENERIC_DELTAINDEX => CodeableConceptDictionary.GetKey("DELTA_INDEX"),
                ParameterCode.OXI_SLEEP_NUMDESAT => CodeableConceptDictionary.GetKey("NUM_DESAT"),
                ParameterCode.OXI_SLEEP_AVGDESATLEN => CodeableConceptDictionary.GetKey("AVG_DES_LEN"),
                ParameterCode.OXI_SLEEP_MAXDESATLEN => CodeableConceptDictionary.GetKey("MAX_DES_LEN"),
                ParameterCode.OXI_SLEEP_MINSATUR => CodeableConceptDictionary.GetKey("MIN_SATURATION"),
                ParameterCode.OXI_SLEEP_AVGDROPS => CodeableConceptDictionary.GetKey("AVG_DROPS"),
                ParameterCode.OXI_SLEEP_MAXDROP => CodeableConceptDictionary.GetKey("MAX_DROP"),
                ParameterCode.OXI_GENERIC_T88 => CodeableConceptDictionary.GetKey("T88"),
                ParameterCode.OXI_GENERIC_T87 => CodeableConceptDictionary.GetKey("T87"),
                ParameterCode.OXI_GENERIC_TACHYCARDIAEVENTS => CodeableConceptDictionary.GetKey("TACHYCARDIA_EVENTS"),
                ParameterCode.OXI_GENERIC_BRADYCARDIAEVENTS => CodeableConceptDictionary.GetKey("BRADYCARDIA_EVENTS"),
                ParameterCode.OXI_GENERIC_TACHY_TIME_SECONDS => CodeableConceptDictionary.GetKey("TACHYCARDIA_PERC_TOT_TIME"),
                ParameterCode.OXI_GENERIC_BRADY_TIME_SECONDS => CodeableConceptDictionary.GetKey("BRADYCARDIA_PERC_TOT_TIME"),
                ParameterCode.OXI_GENERIC_LOWSPO2EVENTS => CodeableConceptDictionary.GetKey("SPO2_LOW_EVENTS"),
                ParameterCode.OXI_GENERIC_BASEBPM => CodeableConceptDictionary.GetKey("BPM_BASE"),
                ParameterCode.OXI_GENERIC_T5 => CodeableConceptDictionary.GetKey("T5"),
                ParameterCode.PEFTIME => CodeableConceptDictionary.GetKey("PEF_TIME"),
                ParameterCode.FEV05 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV05)),
                ParameterCode.FEV05PERCENT => CodeableConceptDictionary.GetKey("FEV05_PERC"),
                ParameterCode.FEV075 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV075)),
                ParameterCode.FEV075PERCENT => CodeableConceptDictionary.GetKey("FEV075_PERC"),
                ParameterCode.FEV2 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV2)),
                ParameterCode.FEV2PERCENT => CodeableConceptDictionary.GetKey("FEV2_PERC"),
                ParameterCode.FEF7585 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEF7585)),
                ParameterCode.FIF25 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FIF25)),
                ParameterCode.FIF50 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FIF50)),
                ParameterCode.FIF75 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FIF75)),
                ParameterCode.R50 => CodeableConceptDictionary.GetKey("FEF50_FIF50"),
                ParameterCode.IRV => CodeableConceptDictionary.GetKey("INSP_RESERVE_VOLUME"),
                ParameterCode.FEV1PEF => CodeableConceptDictionary.GetKey("FEV1_PEF"),
                ParameterCode.FEV1FEV05 => CodeableConceptDictionary.GetKey("FEV1_FEV05"),
                ParameterCode.FEV6FVC => CodeableConceptDictionary.GetKey("FEV6_FVC"),
                ParameterCode.IT => CodeableConceptDictionary.GetKey(nameof(ParameterCode.IT)),
                ParameterCode.FVVC2 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FVVC2)),
                ParameterCode.FVV12 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FVV12)),
                ParameterCode.PEFF2 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.PEFF2)),
                ParameterCode.FVV6 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FVV6)),
                ParameterCode.FVV62 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FVV62)),
                ParameterCode.VCC2 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.VCC2)),
                ParameterCode.TPEF => CodeableConceptDictionary.GetKey(nameof(ParameterCode.TPEF)),
                ParameterCode.FEV7585 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV7585)),
                ParameterCode.EI => CodeableConceptDictionary.GetKey(nameof(ParameterCode.EI)),
                ParameterCode.RFEV => CodeableConceptDictionary.GetKey(nameof(ParameterCode.RFEV)),
                ParameterCode.PATIENT_HEIGHT => CodeableConceptDictionary.GetKey(nameof(ParameterCode.PATIENT_HEIGHT)),
                ParameterCode.PATIENT_WEIGHT => CodeableConceptDictionary.GetKey(nameof(ParameterCode.PATIENT_WEIGHT)),
                ParameterCode.PATIENT_POSITION => CodeableConceptDictionary.GetKey("BODY_POSITION"),

                ParameterCode.FREE => throw new ArgumentException($"Parameter Code {parameterCode.ToCustomString()} currently not supported"),
                _ => throw new ArgumentException($"Parameter Code {parameterCode.ToCustomString()} currently not supported"),
            };
        }

        /// <summary>
        /// Returns the three key names tied to a measured parameter: the measured value, the
        /// predicted value and the personal best. Only FEV1 and PEF have them. Any other code
        /// throws ArgumentException, and that includes PEF_Lm even though it shares PEF's measured
        /// key "PEF_MSR" in GetCodeableConcept. The measured names match the keys
        /// GetCodeableConcept uses for the same codes; for example, FEV1 yields "FEV1" in both
        /// methods, so changing one without the other would make the two disagree.
        /// </summary>
        public static SpirometryCodingReference GetSpirometryCoding(this ParameterCode parameterCode)
        {
            // Each call builds a new SpirometryCodingReference. The names follow one pattern: the
            // base name followed by _PRD or _PSB. PEF drops its _MSR suffix first, so PEF_MSR
            // pairs with PEF_PRD and PEF_PSB, while FEV1 has no suffix and pairs with FEV1_PRD and
            // FEV1_PSB.
            return parameterCode switch
            {
                ParameterCode.FEV1 => new SpirometryCodingReference(
                    measuredName: "FEV1",
                    predictedName: "FEV1_PRD",
                    personalBestName: "FEV1_PSB"
                ),
                ParameterCode.PEF => new SpirometryCodingReference(
                    measuredName: "PEF_MSR",
                    predictedName: "PEF_PRD",
                    personalBestName: "PEF_PSB"
                ),
                _ => throw new ArgumentException($"Parameter Code {parameterCode.ToCustomString()} doesn't have a spirometry coding")
            };
        }
    }
}

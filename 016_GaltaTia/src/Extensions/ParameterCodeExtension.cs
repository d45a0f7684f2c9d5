using BradeRio;
using GaltaTia.Models.Coding;
using GaltaTia.Utility.Coding;
using System;

namespace GaltaTia.Extensions
{
    public static class ParameterCodeExtension
    {

        public static ValneviaCodeableConcept GetCodeableConcept(this ParameterCode parameterCode)
        {
            return parameterCode switch
            {
                ParameterCode.FVC => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FVC)),
                ParameterCode.FEV1 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV1)),
                ParameterCode.PEF => CodeableConceptDictionary.GetKey(nameof(ParameterCode.PEF_MSR)),
                ParameterCode.FEF75 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEF75)),
                ParameterCode.FEF2575 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEF2575)),
                ParameterCode.FET => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FET)),
                ParameterCode.PEFF => CodeableConceptDictionary.GetKey(nameof(ParameterCode.PEFF)),
                ParameterCode.FVVC => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FVVC)),
                ParameterCode.FVV1 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FVV1)),
                ParameterCode.FEV1_FVC => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV1_FVC)),
                ParameterCode.FEV6 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV6)),
                ParameterCode.FEV3 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV3)),
                ParameterCode.FEV1_FEV6 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV1_FEV6)),
                ParameterCode.FEF25 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEF25)),
                ParameterCode.FEF50 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEF50)),
                ParameterCode.VE => CodeableConceptDictionary.GetKey(nameof(ParameterCode.VE)),
                ParameterCode.FIVC => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FIVC)),
                ParameterCode.FIV1 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FIV1)),
                ParameterCode.FIV1_FIVC => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FIV1_FIVC)),
                ParameterCode.PIF_L_S => CodeableConceptDictionary.GetKey(nameof(ParameterCode.PIF_L_S)),
                ParameterCode.FEV1_VC => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV1_VC)),
                ParameterCode.FEV3_FVC => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV3_FVC)),
                ParameterCode.EXP_VITAL_CAPACITY => CodeableConceptDictionary.GetKey(nameof(ParameterCode.EXP_VITAL_CAPACITY)),
                ParameterCode.INSP_VITAL_CAPACITY => CodeableConceptDictionary.GetKey(nameof(ParameterCode.INSP_VITAL_CAPACITY)),
                ParameterCode.INSP_CAPACITY => CodeableConceptDictionary.GetKey(nameof(ParameterCode.INSP_CAPACITY)),
                ParameterCode.VC => CodeableConceptDictionary.GetKey(nameof(ParameterCode.VC)),
                ParameterCode.EXP_RESERVE_VOLUME => CodeableConceptDictionary.GetKey(nameof(ParameterCode.EXP_RESERVE_VOLUME)),
                ParameterCode.TIDAL_VOLUME => CodeableConceptDictionary.GetKey(nameof(ParameterCode.TIDAL_VOLUME)),
                ParameterCode.MINUTE_VENTILATION => CodeableConceptDictionary.GetKey(nameof(ParameterCode.VE)),
                ParameterCode.RESP_RATE => CodeableConceptDictionary.GetKey(nameof(ParameterCode.RESP_RATE)),
                ParameterCode.INSP_TIME => CodeableConceptDictionary.GetKey(nameof(ParameterCode.INSP_TIME)),
                ParameterCode.EXP_TIME => CodeableConceptDictionary.GetKey(nameof(ParameterCode.TACHYCARDIA_EVENTS)),
                ParameterCode.TV_TI => CodeableConceptDictionary.GetKey(nameof(ParameterCode.TV_TI)),
                ParameterCode.TI_TTOT => CodeableConceptDictionary.GetKey(nameof(ParameterCode.TI_TTOT)),
                ParameterCode.MVV => CodeableConceptDictionary.GetKey(nameof(ParameterCode.MVV)),
                ParameterCode.PEF_MSR => CodeableConceptDictionary.GetKey(nameof(ParameterCode.PEF_MSR)),
                ParameterCode.PIF_L_M => CodeableConceptDictionary.GetKey(nameof(ParameterCode.PIF_L_M)),
                ParameterCode.LUNG_AGE_EST => CodeableConceptDictionary.GetKey(nameof(ParameterCode.LUNG_AGE_EST)),
                ParameterCode.MVV_CALCULATED => CodeableConceptDictionary.GetKey(nameof(ParameterCode.MVV_CALCULATED)),
                ParameterCode.SPO2_MAX => CodeableConceptDictionary.GetKey(nameof(ParameterCode.SPO2_MAX)),
                ParameterCode.SPO2_MIN => CodeableConceptDictionary.GetKey(nameof(ParameterCode.SPO2_MIN)),
                ParameterCode.SPO2_AVG => CodeableConceptDictionary.GetKey(nameof(ParameterCode.SPO2_AVG)),
                ParameterCode.HR_MAX => CodeableConceptDictionary.GetKey(nameof(ParameterCode.HR_MAX)),
                ParameterCode.HR_MIN => CodeableConceptDictionary.GetKey(nameof(ParameterCode.HR_MIN)),
                ParameterCode.HR_AVG => CodeableConceptDictionary.GetKey(nameof(ParameterCode.HR_AVG)),
                ParameterCode.T90 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.T90)),
                ParameterCode.T89 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.T89)),
                ParameterCode.T40 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.T40)),
                ParameterCode.T120 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.T120)),
                ParameterCode.DELTA_INDEX => CodeableConceptDictionary.GetKey(nameof(ParameterCode.DELTA_INDEX)),
                ParameterCode.NUM_DESAT => CodeableConceptDictionary.GetKey(nameof(ParameterCode.NUM_DESAT)),
                ParameterCode.AVG_DES_LEN => CodeableConceptDictionary.GetKey(nameof(ParameterCode.AVG_DES_LEN)),
                ParameterCode.MAX_DES_LEN => CodeableConceptDictionary.GetKey(nameof(ParameterCode.MAX_DES_LEN)),
                ParameterCode.MIN_SAT => CodeableConceptDictionary.GetKey("MIN_SATURATION"),
                ParameterCode.AVG_DROPS => CodeableConceptDictionary.GetKey(nameof(ParameterCode.AVG_DROPS)),
                ParameterCode.MAX_DROP => CodeableConceptDictionary.GetKey(nameof(ParameterCode.MAX_DROP)),
                ParameterCode.T88 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.T88)),
                ParameterCode.T87 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.T87)),
                ParameterCode.TACHYCARDIA_EVENTS => CodeableConceptDictionary.GetKey(nameof(ParameterCode.TACHYCARDIA_EVENTS)),
                ParameterCode.BRADYCARDIA_EVENTS => CodeableConceptDictionary.GetKey(nameof(ParameterCode.BRADYCARDIA_EVENTS)),
                ParameterCode.TACHYCARDIA_PERC_TOT_TIME => CodeableConceptDictionary.GetKey(nameof(ParameterCode.TACHYCARDIA_PERC_TOT_TIME)),
                ParameterCode.BRADYCARDIA_PERC_TOT_TIME => CodeableConceptDictionary.GetKey(nameof(ParameterCode.BRADYCARDIA_PERC_TOT_TIME)),
                ParameterCode.SPO2_LOW_EVENTS => CodeableConceptDictionary.GetKey(nameof(ParameterCode.SPO2_LOW_EVENTS)),
                ParameterCode.BPM_BASE => CodeableConceptDictionary.GetKey(nameof(ParameterCode.BPM_BASE)),
                ParameterCode.T5 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.T5)),
                ParameterCode.PEF_TIME => CodeableConceptDictionary.GetKey(nameof(ParameterCode.PEF_TIME)),
                ParameterCode.FEV05 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV05)),
                ParameterCode.FEV05_PERC => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV05_PERC)),
                ParameterCode.FEV075 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV075)),
                ParameterCode.FEV075_PERC => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV075_PERC)),
                ParameterCode.FEV2 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV2)),
                ParameterCode.FEV2_PERC => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV2_PERC)),
                ParameterCode.FEF7585 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEF7585)),
                ParameterCode.FIF25 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FIF25)),
                ParameterCode.FIF50 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FIF50)),
                ParameterCode.FIF75 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FIF75)),
                ParameterCode.FEF50_FIF50 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEF50_FIF50)),
                ParameterCode.INSP_RESERVE_VOLUME => CodeableConceptDictionary.GetKey(nameof(ParameterCode.INSP_RESERVE_VOLUME)),
                ParameterCode.FEV1_PEF => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV1_PEF)),
                ParameterCode.FEV1_FEV05 => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV1_FEV05)),
                ParameterCode.FEV6_FVC => CodeableConceptDictionary.GetKey(nameof(ParameterCode.FEV6_FVC)),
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
                ParameterCode.BODY_POSITION => CodeableConceptDictionary.GetKey(nameof(ParameterCode.BODY_POSITION)),

                ParameterCode.NONESPECIFIED => throw new ArgumentException($"Parameter Code {parameterCode.ToCustomString()} currently not supported"),
                _ => throw new ArgumentException($"Parameter Code {parameterCode.ToCustomString()} currently not supported"),
            };
        }

        public static SpirometryCodingReference GetSpirometryCoding(this ParameterCode parameterCode)
        {
            return parameterCode switch
            {
                ParameterCode.FEV1 => new SpirometryCodingReference(
                    expectedKey: "FEV1",
                    predictedKey: "FEV1_PRD",
                    percentPredictedKey: "FEV1_PSB"
                ),
                ParameterCode.PEF => new SpirometryCodingReference(
                    expectedKey: "PEF_MSR",
                    predictedKey: "PEF_PRD",
                    percentPredictedKey: "PEF_PSB"
                ),
                _ => throw new ArgumentException($"Parameter Code {parameterCode.ToCustomString()} doesn't have a spirometry coding")
            };
        }
    }
}

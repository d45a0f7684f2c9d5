/*
 * Shared string codes for the coding systems and concepts used by the coding models. The two
 * system constants feed ValneviaCodeableConcept, whose internal constructor adds a LOINC coding
 * when a LOINC code is given and a Valnevia coding every time. All other constants are concept
 * code values. Because these are public const fields, C# copies each value into every assembly
 * that uses it at build time. A changed value therefore takes effect there only after that
 * assembly is rebuilt.
 */
namespace GaltaTia.Utility.Coding
{
    public class ValneviaCodingConstants
    {
        /// <summary>
        /// Paired with every coding that ValneviaCodeableConcept's internal constructor adds,
        /// always as the last entry in the list.
        /// </summary>
        public const string VALNEVIA_CODING_SYSTEM = "http://www.coding-system.example";
        /// <summary>
        /// Paired with the optional first coding, added only when the LOINC code is neither null
        /// nor empty.
        /// </summary>
        public const string LOINC_CODING_SYSTEM = "http://loinc.org";

        /// <summary>
        /// Names and values often differ, so compare against the constant, never against a string
        /// rebuilt from its name. Every concept value uses only upper-case letters, digits and
        /// underscores.
        /// </summary>
        public const string ActionPlan = "ACTION_PLAN";
        public const string ActionPlanGreenZone = "ACTION_PLAN_GREEN_ZONE";
        public const string ActionPlanRedZone = "ACTION_PLAN_RED_ZONE";
        public const string ActionPlanYellowZone = "ACTION_PLAN_YELLOW_ZONE";
        public const string AsthmaSymptom = "ASTHMA_SYMPTOM";

        /// <summary>
        /// Blocks are split by blank lines and mostly follow the first letter of the name, with
        /// exceptions such as SpO2_Base here and PatientHeight under H, so find a constant by
        /// searching.
        /// </summary>
        public const string AVG_DES_LEN = "AVG_DES_LEN";
        public const string AVG_DROPS = "AVG_DROPS";
        /// <summary>
        /// Awakenings drops the SYMPTOM_ prefix that its value carries, and ChestTightness,
        /// Confusion, DryCough, ShortnessOfBreath and Wheezing do the same.
        /// </summary>
        public const string Awakenings = "SYMPTOM_AWAKENINGS";
        public const string SpO2_Base = "SPO2_BASE";
        public const string BarometricPressure = "BAROMETRIC_PRESSURE";
        public const string BPM_Base = "BPM_BASE";
        public const string Brady_percTotTime = "BRADYCARDIA_PERC_TOT_TIME";
        public const string BradycardiaEvents = "BRADYCARDIA_EVENTS";

        /// <summary>
        /// CEI also appears as a value prefix further down, in SpiroThrVar, SpO2Ref, SpO2Thr and
        /// the WeightFactor constants.
        /// </summary>
        public const string CEI = "CEI";
        public const string CEIValue = "CEI_VALUE";
        public const string ChestTightness = "SYMPTOM_CHEST_TIGHTNESS";
        public const string Confusion = "SYMPTOM_CONFUSION";
        /// <summary>
        /// One of four ACTION_PLAN_ values kept outside the A block; the others are ExtraMedicines,
        /// PremedicationMedicines and QuickReliefMedicines.
        /// </summary>
        public const string ControlMedicines = "ACTION_PLAN_CONTROL_MEDICINES";

        /// <summary>
        /// Device constants share the DEVICE_ prefix in their values, and more of them sit under P
        /// and S.
        /// </summary>
        public const string DeltaIndex = "DELTA_INDEX";
        public const string DeviceFirmwareVersion = "DEVICE_FIRMWARE_VERSION";
        public const string DeviceManufacturer = "DEVICE_MANUFACTURER";
        public const string DeviceName = "DEVICE_NAME";
        public const string DeviceSerialNumber = "DEVICE_SERIAL_NUMBER";
        public const string DryCough = "SYMPTOM_DRY_COUGH";

        public const string EI = "EI";
        public const string EstimatedLungAge = "LUNG_AGE_EST";
        public const string ExpiratoryReserveVolume = "EXP_RESERVE_VOLUME";
        public const string ExpiratoryVitalCapacity = "EXP_VITAL_CAPACITY";
        /// <summary>
        /// EVol is one of the names that match their value only loosely.
        /// </summary>
        public const string EVol = "EXTR_VOLUME";
        public const string ExtraMedicines = "ACTION_PLAN_EXTRA_MEDICINES";

        /// <summary>
        /// In the F block each name equals its value, except FlowExpiratoryTime and FlowPoints,
        /// whose values begin FLOW_.
        /// </summary>
        public const string FEF25 = "FEF25";
        public const string FEF2575 = "FEF2575";
        public const string FEF50 = "FEF50";
        public const string FEF75 = "FEF75";
        public const string FEF7585 = "FEF7585";
        public const string FET = "FET";
        public const string FlowExpiratoryTime = "FLOW_EXP_TIME";
        public const string FEV05 = "FEV05";
        public const string FEV05_PERC = "FEV05_PERC";
        public const string FEV075 = "FEV075";
        public const string FEV075_PERC = "FEV075_PERC";
        public const string FEV1 = "FEV1";
        public const string FEV1_FEV05 = "FEV1_FEV05";
        public const string FEV1_FEV6 = "FEV1_FEV6";
        public const string FEV1_FVC = "FEV1_FVC";
        public const string FEV1_PEF = "FEV1_PEF";
        public const string FEV1_VC = "FEV1_VC";
        public const string FEV2 = "FEV2";
        public const string FEV2_PERC = "FEV2_PERC";
        public const string FEV3 = "FEV3";
        public const string FEV3_FVC = "FEV3_FVC";
        public const string FEV6 = "FEV6";
        public const string FEV6_FVC = "FEV6_FVC";
        public const string FIF25 = "FIF25";
        public const string FIF50 = "FIF50";
        public const string FIF75 = "FIF75";
        public const string FIV1 = "FIV1";
        public const string FIV1_FIVC = "FIV1_FIVC";
        public const string FIVC = "FIVC";
        public const string FlowPoints = "FLOW_POINTS";
        public const string FVC = "FVC";
        public const string FVV1 = "FVV1";
        public const string FVV12 = "FVV12";
        public const string FVV6 = "FVV6";
        public const string FVV62 = "FVV62";
        public const string FVVC = "FVVC";
        public const string FVVC2 = "FVVC2";

        /// <summary>
        /// PatientHeight sits with the H codes, while PatientWeight sits under W.
        /// </summary>
        public const string PatientHeight = "PATIENT_HEIGHT";
        public const string HR_Avg = "HR_AVG";
        public const string HR_Max = "HR_MAX";
        public const string HR_Min = "HR_MIN";
        public const string HRMeasuredValues = "HR_MEASURED_VALUES";

        public const string IC = "INSP_CAPACITY";
        public const string IRV = "INSP_RESERVE_VOLUME";
        /// <summary>
        /// This name starts with FEV1 but its value is IT, so it cannot be derived from the name.
        /// </summary>
        public const string FEV1_VC_PERC = "IT";
        public const string IVC = "INSP_VITAL_CAPACITY";

        /// <summary>
        /// Names start with Low while values start with SPO2_LOW.
        /// </summary>
        public const string LowSpO2_percTotTime = "SPO2_LOW_PERC_TOT_TIME";
        public const string LowSpO2Events = "SPO2_LOW_EVENTS";

        public const string MAX_DES_LEN = "MAX_DES_LEN";
        public const string MAX_DROP = "MAX_DROP";
        public const string MeasuredValue = "MEASURED_VALUE";
        /// <summary>
        /// MIN_SATUR and MVV_CAL are shortened names for longer values.
        /// </summary>
        public const string MIN_SATUR = "MIN_SATURATION";
        public const string MVV = "MVV";
        public const string MVV_CAL = "MVV_CALCULATED";

        public const string NUM_DESAT = "NUM_DESAT";

        /// <summary>
        /// ODI maps to a value that does not spell out its name.
        /// </summary>
        public const string ODI = "DESATURATION_INDEX";

        /// <summary>
        /// The P block mixes patient info, device and PEF codes; PIF_L_M and PIF_L_S differ only in
        /// the final letter.
        /// </summary>
        public const string PatientMedicalInfo = "PATIENT_MEDICAL_INFO";
        public const string PatientPersonalInfo = "PATIENT_PERSONAL_INFO";
        public const string PeakFlowMeterAndPulseOximeterDevice = "DEVICE_PEAK_FLOW_AND_PULSE_OXIMETER";
        public const string PeakFlowMeterDevice = "DEVICE_PEAK_FLOW_METER";
        public const string PEF_MSR = "PEF_MSR";
        public const string PEFF = "PEFF";
        public const string PEFF2 = "PEFF2";
        public const string PEF_TIME = "PEF_TIME";
        public const string PersonalBestValue = "PERSONAL_BEST_VALUE";
        public const string PIF_L_M = "PIF_L_M";
        public const string PIF_L_S = "PIF_L_S";

        /// <summary>
        /// Values ending in _PRD. PRED_FEF2575 puts the marker first in its name but last in its
        /// value.
        /// </summary>
        public const string FEV1_PRD = "FEV1_PRD";
        public const string FEV1_FVC_PRD = "FEV1_FVC_PRD";
        public const string PEF_TIME_PRD = "PEF_TIME_PRD";
        public const string PRED_FEF2575 = "FEF2575_PRD";
        public const string FEV6_PRD = "FEV6_PRD";
        public const string FVC_PRD = "FVC_PRD";
        public const string PEF_PRD = "PEF_PRD";
        /// <summary>
        /// PredictedRangeValue and PredictedValue sit in this block without the _PRD ending.
        /// </summary>
        public const string PredictedRangeValue = "PREDICTED_RANGE_VALUE";
        public const string PredictedValue = "PREDICTED_VALUE";
        public const string PremedicationMedicines = "ACTION_PLAN_PREMED_MEDICINE";

        /// <summary>
        /// Values ending in _PSB. FEV7585 and PulseOximeterDevice sit in this block without that
        /// ending.
        /// </summary>
        public const string FEF2575_PSB = "FEF2575_PSB";
        public const string FEV1_PSB = "FEV1_PSB";
        public const string FEV6_PSB = "FEV6_PSB";
        public const string FEV7585 = "FEV7585";
        public const string FVC_PSB = "FVC_PSB";
        public const string PEF_PSB = "PEF_PSB";
        public const string PEF_TIME_PSB = "PEF_TIME_PSB";
        public const string PulseOximeterDevice = "DEVICE_PULSE_OXIMETER";

        /// <summary>
        /// QC_ names go with values beginning QUALITY_CODE_, and QuickReliefMedicines belongs to
        /// the ACTION_PLAN_ set.
        /// </summary>
        public const string QC_AbruptEnd = "QUALITY_CODE_ABRUPT_END";
        public const string QC_AvoidCoughing = "QUALITY_CODE_AVOID_COUGHING";
        public const string QC_BlowOutFaster = "QUALITY_CODE_BLOW_OUT_FASTER";
        public const string QC_BlowOutLonger = "QUALITY_CODE_BLOW_OUT_LONGER";
        public const string QC_DoNotHesitate = "QUALITY_CODE_DO_NOT_HESITATE";
        public const string QC_DoNotStartTooEarly = "QUALITY_CODE_DO_NOT_START_TOO_EARLY";
        public const string QC_GoodBlow = "QUALITY_CODE_GOOD_BLOW";
        public const string QuickReliefMedicines = "ACTION_PLAN_QUICK_RELIEF_MEDICINES";

        public const string RFEV = "RFEV";
        /// <summary>
        /// R50 joins two F codes in its value, and RR uses a longer word pair.
        /// </summary>
        public const string R50 = "FEF50_FIF50";
        public const string RR = "RESP_RATE";

        /// <summary>
        /// The S block mixes SYMPTOM_, DEVICE_, CEI_ and SPO2_ values, so a name's first letters do
        /// not show its value's prefix.
        /// </summary>
        public const string ShortnessOfBreath = "SYMPTOM_SHORTNESS_BREATH";
        public const string SmartOne = "DEVICE_SMART_ONE";
        public const string SmartOneOxi = "DEVICE_SMART_ONE_OXI";
        public const string SpirobankSmart = "DEVICE_SPIROBANK_SMART";
        public const string SpirobankSmartOxi = "DEVICE_SPIROBANK_SMART_OXI";
        public const string SpirometerAndPulseOximeterDevice = "DEVICE_SPIROMETER_AND_PULSE_OXIMETER";
        public const string SpirometerDevice = "DEVICE_SPIROMETER";
        public const string SpiroThrVar = "CEI_SPIRO_THR_VAR";
        public const string SpO2Avg = "SPO2_AVG";
        public const string SpO2Max = "SPO2_MAX";
        public const string SpO2MeasuredValues = "SPO2_MEASURED_VALUES";
        public const string SpO2Min = "SPO2_MIN";
        public const string SpO2Ref = "CEI_SPO2_REF_VALUE";
        public const string SpO2Thr = "CEI_SPO2_LOW_THR";

        /// <summary>
        /// T codes followed by digits are identical to their names.
        /// </summary>
        public const string T120 = "T120";
        public const string T40 = "T40";
        public const string T5 = "T5";
        public const string T87 = "T87";
        public const string T88 = "T88";
        public const string T89 = "T89";
        public const string T90 = "T90";
        public const string Tachy_percTotTime = "TACHYCARDIA_PERC_TOT_TIME";
        public const string TachycardiaEvents = "TACHYCARDIA_EVENTS";
        /// <summary>
        /// tE and tI begin with a lower-case letter only in the name, and the TestType names map to
        /// TEST_TYPE_ values.
        /// </summary>
        public const string tE = "EXP_TIME";
        public const string TestTypeFvc = "TEST_TYPE_FVC";
        public const string TestTypeMvv = "TEST_TYPE_MVV";
        public const string TestTypeVc = "TEST_TYPE_VC";
        public const string TestTypeHR = "TEST_TYPE_HR";
        public const string TestTypePeakFlow = "TEST_TYPE_PEAK_FLOW";
        public const string TestTypePulseOximetry = "TEST_TYPE_PULSE_OXIMETRY";
        public const string TestTypeSpo2 = "TEST_TYPE_SPO2";
        public const string tI = "INSP_TIME";
        public const string tI_ttot = "TI_TTOT";
        public const string TIThr = "TI_THR";
        public const string TPEF = "TPEF";
        public const string TriggeringFactor = "TRIGGERING_FACTOR";
        public const string TV = "TIDAL_VOLUME";
        public const string TV_tI = "TV_TI";

        /// <summary>
        /// VolumeStep is the only name in the V block that differs from its value.
        /// </summary>
        public const string VC = "VC";
        public const string VCC2 = "VCC2";
        public const string VE = "VE";
        public const string VolumeStep = "VOLUME_STEP";

        public const string PatientWeight = "PATIENT_WEIGHT";
        /// <summary>
        /// Unlike the height and weight values, this value has no PATIENT_ prefix.
        /// </summary>
        public const string PatientBodyPosition = "BODY_POSITION";

        /// <summary>
        /// The WeightFactor names map to CEI_WF_ values.
        /// </summary>
        public const string WeightFactorAwakening = "CEI_WF_AWAKENINGS";
        public const string WeightFactorBreath = "CEI_WF_SHORTNESS_BREATH";
        public const string WeightFactorChest = "CEI_WF_CHEST_TIGHTNESS";
        public const string WeightFactorConfusion = "CEI_WF_CONFUSION";
        public const string WeightFactorCough = "CEI_WF_COUGH";
        /// <summary>
        /// The plain and the four numbered WeightFactorHR constants carry COUGH_HR in their values,
        /// which their names leave out.
        /// </summary>
        public const string WeightFactorHR = "CEI_WF_COUGH_HR";
        public const string WeightFactorHR_1 = "CEI_WF_COUGH_HR_1";
        public const string WeightFactorHR_2 = "CEI_WF_COUGH_HR_2";
        public const string WeightFactorHR_3 = "CEI_WF_COUGH_HR_3";
        public const string WeightFactorHR_4 = "CEI_WF_COUGH_HR_4";
        public const string WeightFactorSpiro = "CEI_WF_SPIRO";
        public const string WeightFactorSpO2 = "CEI_WF_SPO2";
        public const string WeightFactorWheezing = "CEI_WF_WHEEZING";
        public const string Wheezing = "SYMPTOM_WHEEZING";
    }
}

namespace RenteVel
{
    /// <summary>Report texts (strongly typed resource class over strings.resx).</summary>
    public class strings
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        public static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ??= new global::System.Resources.ResourceManager("RenteVel.strings", typeof(strings).Assembly);

        public static global::System.Globalization.CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        public static string AcceptableTrials => ResourceManager.GetString("AcceptableTrials", resourceCulture);

        public static string Actual => ResourceManager.GetString("Actual", resourceCulture);

        public static string Age => ResourceManager.GetString("Age", resourceCulture);

        public static string AvgFlowEx => ResourceManager.GetString("AvgFlowEx", resourceCulture);

        public static string AvgFlowIn => ResourceManager.GetString("AvgFlowIn", resourceCulture);

        public static string BMI => ResourceManager.GetString("BMI", resourceCulture);

        public static string BTPS => ResourceManager.GetString("BTPS", resourceCulture);

        public static string BarometricPressure => ResourceManager.GetString("BarometricPressure", resourceCulture);

        public static string BestValues => ResourceManager.GetString("BestValues", resourceCulture);

        public static string BloodPressure => ResourceManager.GetString("BloodPressure", resourceCulture);

        public static string BorderlineBronchialResp => ResourceManager.GetString("BorderlineBronchialResp", resourceCulture);

        public static string Bradycardia => ResourceManager.GetString("Bradycardia", resourceCulture);

        public static string BroncTrialTitle => ResourceManager.GetString("BroncTrialTitle", resourceCulture);

        public static string BronchialChallengeReport => ResourceManager.GetString("BronchialChallengeReport", resourceCulture);

        public static string BronchoDilator => ResourceManager.GetString("BronchoDilator", resourceCulture);

        public static string CalibrationHeader => ResourceManager.GetString("CalibrationHeader", resourceCulture);

        public static string Company => ResourceManager.GetString("Company", resourceCulture);

        public static string ConclusionMedicalReport => ResourceManager.GetString("ConclusionMedicalReport", resourceCulture);

        public static string Date => ResourceManager.GetString("Date", resourceCulture);

        public static string DateHour => ResourceManager.GetString("DateHour", resourceCulture);

        public static string DateOfBirth => ResourceManager.GetString("DateOfBirth", resourceCulture);

        public static string Distance => ResourceManager.GetString("Distance", resourceCulture);

        public static string Dosage => ResourceManager.GetString("Dosage", resourceCulture);

        public static string Dyspnea => ResourceManager.GetString("Dyspnea", resourceCulture);

        public static string End => ResourceManager.GetString("End", resourceCulture);

        public static string Error => ResourceManager.GetString("Error", resourceCulture);

        public static string EthnicGroup => ResourceManager.GetString("EthnicGroup", resourceCulture);

        public static string ExpFactorError => ResourceManager.GetString("ExpFactorError", resourceCulture);

        public static string FEF => ResourceManager.GetString("FEF", resourceCulture);

        public static string FEF2575 => ResourceManager.GetString("FEF2575", resourceCulture);

        public static string FEV1 => ResourceManager.GetString("FEV1", resourceCulture);

        public static string FVC => ResourceManager.GetString("FVC", resourceCulture);

        public static string FastFlows => ResourceManager.GetString("FastFlows", resourceCulture);

        public static string Fatigue => ResourceManager.GetString("Fatigue", resourceCulture);

        public static string Female => ResourceManager.GetString("Female", resourceCulture);

        public static string Fev1ResponseCurve => ResourceManager.GetString("Fev1ResponseCurve", resourceCulture);

        public static string Gender => ResourceManager.GetString("Gender", resourceCulture);

        public static string GuideLineInstructions => ResourceManager.GetString("GuideLineInstructions", resourceCulture);

        public static string Height => ResourceManager.GetString("Height", resourceCulture);

        public static string InspFactorError => ResourceManager.GetString("InspFactorError", resourceCulture);

        public static string InstrumentUsed => ResourceManager.GetString("InstrumentUsed", resourceCulture);

        public static string Interpretation => ResourceManager.GetString("Interpretation", resourceCulture);

        public static string LLN => ResourceManager.GetString("LLN", resourceCulture);

        public static string Male => ResourceManager.GetString("Male", resourceCulture);

        public static string Max => ResourceManager.GetString("Max", resourceCulture);

        public static string MediumFlows => ResourceManager.GetString("MediumFlows", resourceCulture);

        public static string MildBronchialResp => ResourceManager.GetString("MildBronchialResp", resourceCulture);

        public static string Min => ResourceManager.GetString("Min", resourceCulture);

        public static string ModerateBronchialResp => ResourceManager.GetString("ModerateBronchialResp", resourceCulture);

        public static string ModifiedPatientSession => ResourceManager.GetString("ModifiedPatientSession", resourceCulture);

        public static string Name => ResourceManager.GetString("Name", resourceCulture);

        public static string NormalBronchialResp => ResourceManager.GetString("NormalBronchialResp", resourceCulture);

        public static string Oximetry => ResourceManager.GetString("Oximetry", resourceCulture);

        public static string OximetryResults => ResourceManager.GetString("OximetryResults", resourceCulture);

        public static string PC20Interpretation => ResourceManager.GetString("PC20Interpretation", resourceCulture);

        public static string PEF => ResourceManager.GetString("PEF", resourceCulture);

        public static string POST => ResourceManager.GetString("POST", resourceCulture);

        public static string POST1 => ResourceManager.GetString("POST1", resourceCulture);

        public static string POST2 => ResourceManager.GetString("POST2", resourceCulture);

        public static string POST3 => ResourceManager.GetString("POST3", resourceCulture);

        public static string PRE => ResourceManager.GetString("PRE", resourceCulture);

        public static string PRE1 => ResourceManager.GetString("PRE1", resourceCulture);

        public static string PRE2 => ResourceManager.GetString("PRE2", resourceCulture);

        public static string PRE3 => ResourceManager.GetString("PRE3", resourceCulture);

        public static string PackYear => ResourceManager.GetString("PackYear", resourceCulture);

        public static string PageOfPages => ResourceManager.GetString("PageOfPages", resourceCulture);

        public static string Parameters => ResourceManager.GetString("Parameters", resourceCulture);

        public static string Patient => ResourceManager.GetString("Patient", resourceCulture);

        public static string PatientData => ResourceManager.GetString("PatientData", resourceCulture);

        public static string PatientID => ResourceManager.GetString("PatientID", resourceCulture);

        public static string PercChg => ResourceManager.GetString("PercChg", resourceCulture);

        public static string PercPred => ResourceManager.GetString("PercPred", resourceCulture);

        public static string PercentDelta => ResourceManager.GetString("PercentDelta", resourceCulture);

        public static string Phase => ResourceManager.GetString("Phase", resourceCulture);

        public static string Position => ResourceManager.GetString("Position", resourceCulture);

        public static string PostTrialTitle => ResourceManager.GetString("PostTrialTitle", resourceCulture);

        public static string PreTrialTitle => ResourceManager.GetString("PreTrialTitle", resourceCulture);

        public static string Pred => ResourceManager.GetString("Pred", resourceCulture);

        public static string Predicted => ResourceManager.GetString("Predicted", resourceCulture);

        public static string PredictedMin => ResourceManager.GetString("PredictedMin", resourceCulture);

        public static string Pressure => ResourceManager.GetString("Pressure", resourceCulture);

        public static string PrintedBy => ResourceManager.GetString("PrintedBy", resourceCulture);

        public static string PulmonaryFunctionTestResults => ResourceManager.GetString("PulmonaryFunctionTestResults", resourceCulture);

        public static string PulseRateAnalysis => ResourceManager.GetString("PulseRateAnalysis", resourceCulture);

        public static string PulseRateAverage => ResourceManager.GetString("PulseRateAverage", resourceCulture);

        public static string QuadrantMatrixReportSectionTitle => ResourceManager.GetString("QuadrantMatrixReportSectionTitle", resourceCulture);

        public static string QualityControlGrade => ResourceManager.GetString("QualityControlGrade", resourceCulture);

        public static string RecordingInterval => ResourceManager.GetString("RecordingInterval", resourceCulture);

        public static string Signature => ResourceManager.GetString("Signature", resourceCulture);

        public static string SixMWT => ResourceManager.GetString("SixMWT", resourceCulture);

        public static string SlowFlows => ResourceManager.GetString("SlowFlows", resourceCulture);

        public static string Smoke => ResourceManager.GetString("Smoke", resourceCulture);

        public static string SpO2Analysis => ResourceManager.GetString("SpO2Analysis", resourceCulture);

        public static string SpO2Average => ResourceManager.GetString("SpO2Average", resourceCulture);

        public static string SpO2Base => ResourceManager.GetString("SpO2Base", resourceCulture);

        public static string Start => ResourceManager.GetString("Start", resourceCulture);

        public static string Steps => ResourceManager.GetString("Steps", resourceCulture);

        public static string StudyNumber => ResourceManager.GetString("StudyNumber", resourceCulture);

        public static string Surname => ResourceManager.GetString("Surname", resourceCulture);

        public static string SyringeVolume => ResourceManager.GetString("SyringeVolume", resourceCulture);

        public static string Tachycardia => ResourceManager.GetString("Tachycardia", resourceCulture);

        public static string Temperature => ResourceManager.GetString("Temperature", resourceCulture);

        public static string TotalValidTimeAnalyzed => ResourceManager.GetString("TotalValidTimeAnalyzed", resourceCulture);

        public static string TrialDate => ResourceManager.GetString("TrialDate", resourceCulture);

        public static string TurbineType => ResourceManager.GetString("TurbineType", resourceCulture);

        public static string Variability => ResourceManager.GetString("Variability", resourceCulture);

        public static string VariationIndexPulseRate => ResourceManager.GetString("VariationIndexPulseRate", resourceCulture);

        public static string Weight => ResourceManager.GetString("Weight", resourceCulture);

        public static string Worklist => ResourceManager.GetString("Worklist", resourceCulture);

        public static string Years => ResourceManager.GetString("Years", resourceCulture);

        public static string ZScore => ResourceManager.GetString("ZScore", resourceCulture);

        public static string ZscorePost => ResourceManager.GetString("ZscorePost", resourceCulture);

        public static string hhmmss => ResourceManager.GetString("hhmmss", resourceCulture);
    }
}

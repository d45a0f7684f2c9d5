/*
 * Holds the interpretation settings that VeldaTiaService passes to each spirometry session's
 * interpretation; every value except AtsStandard is fixed at construction.
 */
using BradeRio;

namespace VeldaTia
{
    public class VeldaTiaConfiguration
    {
        /// <summary>
        /// This is the only setting with a public setter. It is not a constructor argument, so
        /// every instance, including those from GenerateDefault, starts with ATS_2015.
        /// </summary>
        public AtsStandard AtsStandard { get; set; } = AtsStandard.ATS_2015;

        public VeldaTiaConfiguration(PredictedValuesProvider primaryPredictedProvider, 
        PredictedValuesProvider? secondaryPredictedProvider, 
        QualityControlGradeVersion qualityControlGradeVersion, 
        AutomaticInterpretationVersion automaticInterpretationVersion, 
        BestSelectionCriteria bestSelectionCriteria,
        bool overrideSessionPredictedProviders,
        bool shouldTakeHeightFromPatientDetails = true)
        {
            PrimaryPredictedProvider = primaryPredictedProvider;
            SecondaryPredictedProvider = secondaryPredictedProvider;
            QualityControlGradeVersion = qualityControlGradeVersion;
            AutomaticInterpretationVersion = automaticInterpretationVersion;
            BestSelectionCriteria = bestSelectionCriteria;
            OverrideSessionPredictedProviders = overrideSessionPredictedProviders;
            ShouldTakeHeightFromPatientDetails = shouldTakeHeightFromPatientDetails;
        }

        public PredictedValuesProvider PrimaryPredictedProvider { get; }
        /// <summary>
        /// Nullable, so a configuration can have no secondary provider; GenerateDefault passes
        /// null.
        /// </summary>
        public PredictedValuesProvider? SecondaryPredictedProvider { get; }
        public QualityControlGradeVersion QualityControlGradeVersion { get; }
        public AutomaticInterpretationVersion AutomaticInterpretationVersion { get; }
        public BestSelectionCriteria BestSelectionCriteria { get; }
        public bool OverrideSessionPredictedProviders { get; }
        public bool ShouldTakeHeightFromPatientDetails { get;}

        /// <summary>
        /// The default uses the given primary provider (ERS_ECCS if none is given), no secondary
        /// provider, the ATS_ERS_2005 grading and interpretation versions, acceptable-first best
        /// selection, overriding of session providers, and height from patient details.
        /// </summary>
        public static VeldaTiaConfiguration GenerateDefault(PredictedValuesProvider primaryPredicted = PredictedValuesProvider.ERS_ECCS) =>
            new VeldaTiaConfiguration(
                primaryPredicted, 
                null, 
                QualityControlGradeVersion.ATS_ERS_2005, 
                AutomaticInterpretationVersion.ATS_ERS_2005, 
                BestSelectionCriteria.AcceptableFirst, 
                overrideSessionPredictedProviders: true,
                true);
    }
}

/*
 * Tracks how much breathing effort has built up during a manoeuvre, against predicted target
 * areas, for an incentive display. Each flow-volume point given to OnFlowVolumeReceived grows
 * either the expiratory or the inspiratory running area, scaled by DifficultyLevel, and
 * ResetProperties zeroes both between runs. The predicted areas are computed lazily from the
 * predicted values and cached until DifficultyLevel is set again.
 */
using AlvaRo;
using BradeRio;
using System;
using System.Collections.Generic;
using System.Linq;
using TordaTix.Extensions;

namespace MidaVik
{
    public class IncentiveConfiguration
    {
        private byte _difficultyLevel;
        private double? _predictedExpArea;
        private double? _predictedInspArea;

        /// <summary>Predicted values of the patient, from the primary (and secondary) provider, as the incentive targets.</summary>
        public IncentiveConfiguration(Patient patient, PredictedValuesProvider primaryPredictedProvider, PredictedValuesProvider? secondaryPredictedProvider, byte difficultyLevel)
        {
            Patient = patient;
            PrimaryPredictedProvider = primaryPredictedProvider;
            SecondaryPredictedProvider = secondaryPredictedProvider ?? PredictedValuesProvider.UNKNOWN;
            DifficultyLevel = difficultyLevel;

            var codes = new[] { ParameterCode.PEF, ParameterCode.FEV1, ParameterCode.FVC, ParameterCode.FEV1FVC, ParameterCode.FEF25, ParameterCode.FEF50, ParameterCode.FEF75, ParameterCode.PIF, ParameterCode.FIVC, ParameterCode.FIV1FIVC };
            var session = new SessionSpiro(patient, DateTime.Now);
            session.SpirometryDetails.BestAndPredictedValues = codes.Select(c => new ParameterSpiro(c)).ToList();
            session.SpirometryDetails.BestPostValues = new List<ParameterSpiro>();
            session.CalculateSessionPredicted(primaryPredictedProvider, secondaryPredictedProvider, false);
            double Predicted(ParameterCode code) => session.SpirometryDetails.BestAndPredictedValues.First(p => p.Code == code).PredictedValue;

            PredictedPef = Predicted(ParameterCode.PEF);
            PredictedFev1 = Predicted(ParameterCode.FEV1);
            PredictedFvc = Predicted(ParameterCode.FVC);
            PredictedFev1Perc = Predicted(ParameterCode.FEV1FVC);
            PredictedFef25 = Predicted(ParameterCode.FEF25);
            PredictedFef50 = Predicted(ParameterCode.FEF50);
            PredictedFef75 = Predicted(ParameterCode.FEF75);
            PredictedPif = Predicted(ParameterCode.PIF);
            PredictedFivc = Predicted(ParameterCode.FIVC);
            PredictedFivcPerc = Predicted(ParameterCode.FIV1FIVC);
        }

        /// <summary>User input for increasing/decreasing the expected threshold (the minimum flow that must be reached)</summary>
        /// <value>From 10 to 200</value>
        public byte DifficultyLevel
        {
            internal get => _difficultyLevel;
            set
            {
                // Out-of-range values are clamped rather than rejected, so 5 becomes 10 and 250
                // becomes 200.
                if (value < 10)
                    value = 10;
                if (value > 200)
                    value = 200;
                _difficultyLevel = value;
                _predictedExpArea = null;
                _predictedInspArea = null;
            }
        }

        internal Patient Patient { get; }
        internal PredictedValuesProvider PrimaryPredictedProvider { get; }
        internal PredictedValuesProvider SecondaryPredictedProvider { get; }
        internal double PredictedPef { get; }
        internal double PredictedFev1 { get; }
        internal double PredictedFvc { get; }
        internal double PredictedFev1Perc { get; }
        internal double PredictedFef25 { get; }
        internal double PredictedFef50 { get; }
        internal double PredictedFef75 { get; }
        internal double PredictedPif { get; }
        internal double PredictedFivc { get; }
        internal double PredictedFivcPerc { get; }

        internal double PredictedExpiratoryArea
        {
            get
            {
                if (_predictedExpArea == null)
                {
                    var areaType1 = PredictedPef * PredictedFvc / 2;
                    var areaType2 = PredictedFvc / 4 * (PredictedPef / 2 + PredictedFef25 + PredictedFef50 + PredictedFef75);
                    var areaType4 = PredictedFev1 * PredictedPef * (1 - PredictedFev1Perc / 200);

                    // Keeps the largest of three estimates. For example, PEF 8, FVC 4, FEF25 7,
                    // FEF50 5, FEF75 2, FEV1 3.2 and FEV1Perc 80 give 16, 18 and 15.36, so 18 is
                    // cached.
                    _predictedExpArea = new[] { areaType1, areaType2, areaType4 }.Max();
                }

                return _predictedExpArea.Value;
            }
        }

        internal double PredictedInspiratoryArea
        {
            get
            {
                // Same cached pattern as the expiratory area, built from FIVC, PIF and FIVC
                // percent.
                if (_predictedInspArea == null)
                    _predictedInspArea = PredictedFivc * PredictedPif * (1 - PredictedFivcPerc / 200);

                return _predictedInspArea.Value;
            }
        }

        internal double CurrentExpiratoryArea { get; set; }
        internal double CurrentInspiratoryArea { get; set; }
        private double LastFlowReceived { get; set; }
        private double LastVolumeReceived { get; set; }

        internal void OnFlowVolumeReceived(FV_CurvePointArgs args)
        {
            double flow = args.Flow;
            double volume = args.Volume;
            // Each point adds the absolute flow times the volume change since the previous point,
            // times 100 divided by difficulty. For example, flow -2, volume 1.0 to 1.5 and
            // difficulty 50 add 2.
            double estimatedArea = Math.Abs(flow) * Math.Abs(volume - LastVolumeReceived) * (100d / DifficultyLevel);

            // Positive flow counts as expiratory, and zero or negative flow as inspiratory. Each
            // change of direction restarts the other area from zero.
            if (flow > 0)
            {
                CurrentInspiratoryArea = 0;
                CurrentExpiratoryArea += estimatedArea;
            }
            else
            {
                CurrentExpiratoryArea = 0;
                CurrentInspiratoryArea += estimatedArea;
            }

            LastFlowReceived = flow;
            LastVolumeReceived = volume;
        }

        internal void ResetProperties()
        {
            CurrentExpiratoryArea = 0;
            CurrentInspiratoryArea = 0;
            LastFlowReceived = 0;
            LastVolumeReceived = 0;
        }
    }
}

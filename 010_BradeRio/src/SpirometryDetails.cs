/*
 * Holds the summary results of a spirometry session: repeatability flags, interpretations, quality
 * grades, predicted-value providers and calibration readings. It also holds two parameter lists,
 * the best pre values with predictions and the best post values. Each list is stored as a byte
 * blob and exposed as a List<ParameterSpiro> that is decoded on first read. Reading the blob
 * re-encodes the list whenever that list is loaded and non-empty, so once present the list wins
 * over the bytes. The Add and Get methods go through the list properties, so they decode stored
 * values before merging into or querying them.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BradeRio
{
    /// <summary>
    /// SpirometryDetails class for VALNEVIA Spiro
    /// </summary>
    [Serializable]
    public class SpirometryDetails : BaseModel
    {
        /// <summary>
        /// Each blob and list pair is kept in step only by the getters: the blob is decoded into
        /// the list on first list read, and the list is encoded back on each blob read.
        /// </summary>
        private byte[] _bestAndPredictedValuesCompressed;
        private List<ParameterSpiro> _bestAndPredictedValues;
        private byte[] _bestPostValuesCompressed;
        private List<ParameterSpiro> _bestPostValues;

        /// <summary>
        /// Although nullable, each repeatability flag starts as false rather than null.
        /// </summary>
        public bool? FvcPreRepeatability { get; set; } = false;

        public bool? Fev1PreRepeatability { get; set; } = false;

        public bool? VcPreRepeatability { get; set; } = false;

        public bool? PefPreRepeatability { get; set; } = false;

        public bool? FvcPostRepeatability { get; set; } = false;

        public bool? Fev1PostRepeatability { get; set; } = false;

        public bool? VcPostRepeatability { get; set; } = false;

        public bool? PefPostRepeatability { get; set; } = false;

        /// <summary>
        /// Both interpretations stay NotAvailable until something assigns them.
        /// </summary>
        public Interpretation InterpretationPre { get; set; } = Interpretation.NotAvailable;

        public Interpretation InterpretationPostBd { get; set; } = Interpretation.NotAvailable;

        #region foreign keys
        public int? SessionId { get; set; }
        public virtual SessionSpiro Session { get; set; }
        #endregion

        #region Coding BestAndPredictedValues

        public byte[] BestAndPredictedValuesCompressed
        {
            get
            {
                // A null or empty list leaves the stored bytes untouched, so an entity whose list
                // was never read keeps its original blob.
                if (_bestAndPredictedValues != null && _bestAndPredictedValues.Count > 0)
                {
                    // Each entry is upcast to Parameter for the shared parameter codec.
                    _bestAndPredictedValuesCompressed = Utils.CompressParameters(_bestAndPredictedValues.ConvertAll(p => (Parameter)p));
                }
                return _bestAndPredictedValuesCompressed;
            }
            set
            {
                // Assigning bytes does not clear a list already decoded or set, so that list still
                // overrides these bytes on the next read.
                _bestAndPredictedValuesCompressed = value;
            }
        }

        public virtual List<ParameterSpiro> BestAndPredictedValues
        {
            get
            {
                // Decoding runs once, with the FVC trial type. Later reads return the same cached
                // instance, so callers that add to it change what the blob getter encodes.
                if (_bestAndPredictedValues == null)
                {
                    // The explicit downcast throws if the decoder returns any entry that is not a
                    // ParameterSpiro.
                    _bestAndPredictedValues = Utils.DecompressParameters(_bestAndPredictedValuesCompressed, TrialTypeCode.FVC).ConvertAll(p => (ParameterSpiro)p);
                }
                return _bestAndPredictedValues;
            }
            set
            {
                _bestAndPredictedValues = value;
            }
        }
        #endregion

        #region Coding BestPostValues

        public byte[] BestPostValuesCompressed
        {
            get
            {
                // Same encode-on-read rule as the pre values, applied to the post values.
                if (_bestPostValues != null && _bestPostValues.Count > 0)
                {
                    _bestPostValuesCompressed = Utils.CompressParameters(_bestPostValues.ConvertAll(p => (Parameter)p));
                }
                return _bestPostValuesCompressed;
            }
            set
            {
                _bestPostValuesCompressed = value;
            }
        }

        public virtual List<ParameterSpiro> BestPostValues
        {
            get
            {
                // Same one-time FVC decode and downcast as BestAndPredictedValues.
                if (_bestPostValues == null)
                {
                    _bestPostValues = Utils.DecompressParameters(_bestPostValuesCompressed, TrialTypeCode.FVC).ConvertAll(p => (ParameterSpiro)p);
                }
                return _bestPostValues;
            }
            set
            {
                _bestPostValues = value;
            }
        }

        #endregion

        #region Variability
        public double VariabilityFev1 { get; set; }
        public double VariabilityFvc { get; set; }
        public double VariabilityFev1Perc { get; set; }
        public double VariabilityFvcPerc { get; set; }
        public QualityControlGradeVersion QualityControlGradeVersion { get; set; }
        public QualityControlGradeCode ATS2005QualityControlGradePRE { get; set; }
        public QualityControlGradeCode ATS2005QualityControlGradePOST { get; set; }
        public QualityControlGradeCode FvcQualityControlGrade { get; set; }
        public QualityControlGradeCode Fev1QualityControlGrade { get; set; }
        public QualityControlGradeCode FvcQualityControlGradePOST { get; set; }
        public QualityControlGradeCode Fev1QualityControlGradePOST { get; set; }
        

        public PredictedValuesProvider PrimaryPredictedProvider { get; set; }
        public PredictedValuesProvider? SecondaryPredictedProvider { get; set; }
        public PredictedValuesProvider? DevicePredictedProvider { get; set; }

        public BronchoDilatationResult BronchoDilatationAnalysis { get; set; }
        public SessionLocationType SessionLocationType { get; set; }
        public FVCPhysiopatologicalCondition PhysiopatologicalCondition { get; set; }

        public int CalibrationTemperature { get; set; }
        public int CalibrationPressure { get; set; }
        public int CalibrationHumidity { get; set; }

        #endregion

        /// <summary>
        /// Upserts by parameter code. If an entry with the code exists, only its MeasuredValue is
        /// overwritten and the argument's other fields are dropped; otherwise the argument itself
        /// is appended. For example, adding the same code twice leaves one entry holding the second
        /// measured value.
        /// </summary>
        public void AddBestAndPredictedValue(ParameterSpiro spiroParameter)
        {
            // Reading through the property decodes stored values first, so the merge is against
            // persisted data. SingleOrDefault throws if the list already holds two entries with
            // this code.
            var parameter = BestAndPredictedValues.SingleOrDefault(p => p.Code == spiroParameter.Code);
            if (parameter != null)
            {
                parameter.MeasuredValue = spiroParameter.MeasuredValue;
            }
            else
            {
                BestAndPredictedValues.Add(spiroParameter);
            }
        }

        /// <summary>
        /// Post-value counterpart of AddBestAndPredictedValue, with the same upsert and
        /// duplicate-code rules.
        /// </summary>
        public void AddBestPostValue(ParameterSpiro spiroParameter)
        {
            var parameter = BestPostValues.SingleOrDefault(p => p.Code == spiroParameter.Code);
            if (parameter != null)
            {
                parameter.MeasuredValue = spiroParameter.MeasuredValue;
            }
            else
            {
                BestPostValues.Add(spiroParameter);
            }
        }

        /// <summary>
        /// Decodes the pre values if needed, then passes the code and optional unit through to
        /// ParametersUtility.
        /// </summary>
        public double GetBestAndPredictedValue(ParameterCode code, MeasureUnitCode? measureUnit = null)
        {
            return ParametersUtility.GetParamaterMeasuredValue(BestAndPredictedValues, code, measureUnit);
        }

        /// <summary>
        /// Same lookup as GetBestAndPredictedValue, run against the post values.
        /// </summary>
        public double GetBestPostValue(ParameterCode code, MeasureUnitCode? measureUnit = null)
        {
            return ParametersUtility.GetParamaterMeasuredValue(BestPostValues, code, measureUnit);
        }
    }
}

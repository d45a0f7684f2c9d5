/*
 * Extends a trial with spirometry data: pre/post and broncho-challenge details, acceptability
 * states, turbine data, quality messages and instructions, heart-rate curve points, and a BTPS
 * factor derived from the trial temperature. Quality messages and instructions are each stored as
 * a byte array whose first byte is a 0 marker, followed by one byte per enum value. The array
 * properties decode these bytes lazily and their setters rebuild them, while assigning the bytes
 * clears the decoded cache. Heart-rate points follow the base class pattern: the bytes are decoded
 * on first read, and reading the bytes re-encodes a non-empty list.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeRio
{
    /// <summary>
    /// TrialSpiro class for VALNEVIA Spiro
    /// </summary>
    [Serializable]
    public class TrialSpiro : Trial
    {
        public TrialSpiro() { }

        /// <summary>
        /// Bytes and decoded cache for the quality messages; each setter either clears or rebuilds
        /// the other side.
        /// </summary>
        private byte[] _qualityMessageCompressed;
        private QualityMessage[] _qualityMessages;

        private byte[] _qualityInstructionCompressed;
        private QualityInstruction[] _qualityInstructions;

        /// <summary>
        /// Heart-rate points and their bytes; unlike the quality arrays, setting one side does not
        /// reset the other.
        /// </summary>
        private List<HrCurvePointSpiro> _hrCurvePoints;
        private byte[] _hrCurvePointsCompressed;

        #region Navigation properties

        /// <summary>
        /// Null when the session is missing or is not a SessionSpiro.
        /// </summary>
        public SessionSpiro SessionSpiro => Session as SessionSpiro;

        public int? PostStepId { get; set; }
        public virtual PostStep PostStep { get; set; }

        #endregion

        public byte[] QualityMessageCompressed
        {
            get => _qualityMessageCompressed;
            set
            {
                _qualityMessageCompressed = value;
                // Clearing the cache makes the next QualityMessages read decode the new bytes.
                _qualityMessages = null;
            }
        }
        /// <summary>
        /// the quality messages of the trial, one a line (shown over its acceptability mark)
        /// </summary>
        public string AcceptabilityTooltip => string.Join(Environment.NewLine, QualityMessages ?? Array.Empty<QualityMessage>());

        public QualityMessage[] QualityMessages
        {
            get
            {
                // Decoding needs at least two bytes, the marker plus one message. Null, empty or
                // marker-only arrays leave the cache null, so the property then returns null
                // rather than an empty array.
                if (_qualityMessages == null && _qualityMessageCompressed?.Length > 1)
                {
                    // A first byte other than 0 yields an empty array. With 0, each remaining byte
                    // becomes one message; for example, bytes [0, 3, 5] give the messages with
                    // values 3 and 5.
                    _qualityMessages = _qualityMessageCompressed[0] == 0
                        ? _qualityMessageCompressed.Cast<QualityMessage>().Skip(1).ToArray()
                        : [];
                }
                return _qualityMessages;
            }
            set
            {
                // Null clears both sides, so the stored bytes become null as well.
                if (value == null)
                {
                    _qualityMessages = null;
                    _qualityMessageCompressed = null;
                    return;
                }
                // Each message is written as one byte after the 0 marker. An empty array produces
                // just [0], which reads back as null once the bytes are reloaded.
                var list = value.Cast<byte>().ToList();
                _qualityMessageCompressed = new byte[list.Count + 1];
                _qualityMessageCompressed[0] = 0;
                for (var i = 0; i < list.Count; i++)
                {
                    _qualityMessageCompressed[i + 1] = list[i];
                }
                // The caller's array itself is cached, so later edits to it change what the getter
                // returns but not the stored bytes.
                _qualityMessages = value;
            }
        }

        public byte[] QualityInstructionCompressed
        {
            get => _qualityInstructionCompressed;
            set
            {
                // Clearing the cache makes the next QualityInstructions read decode the new bytes.
                _qualityInstructionCompressed = value;
                _qualityInstructions = null;
            }
        }
        /// <summary>
        /// Uses the same marker-plus-one-byte-per-value format and the same null, empty and caching
        /// rules as QualityMessages.
        /// </summary>
        public QualityInstruction[] QualityInstructions
        {
            get
            {
                if (_qualityInstructions == null && QualityInstructionCompressed?.Length > 1)
                {
                    // A nonzero marker yields an empty array; otherwise each byte after the marker
                    // becomes one instruction.
                    _qualityInstructions = QualityInstructionCompressed[0] == 0
                        ? QualityInstructionCompressed.Cast<QualityInstruction>().Skip(1).ToArray()
                        : [];
                }
                return _qualityInstructions;
            }
            set
            {
                if (value == null)
                {
                    _qualityInstructions = null;
                    _qualityInstructionCompressed = null;
                    return;
                }
                // Rebuilds the bytes as a 0 marker followed by one byte per instruction, then
                // caches the caller's array.
                var list = value.Cast<byte>().ToList();
                _qualityInstructionCompressed = new byte[list.Count + 1];
                _qualityInstructionCompressed[0] = 0;
                for (var i = 0; i < list.Count; i++)
                {
                    _qualityInstructionCompressed[i + 1] = list[i];
                }
                _qualityInstructions = value;
            }
        }

        #region Properties

        /// <summary>
        ///     Indicates if trial is PRE or POST BD
        /// </summary>
        public PrePostTrialCode PrePostTrial { get; set; }


        /// <summary>
        /// Type of post
        /// </summary>
        public PostTrialCode TypeOfPost { get; set; }


        /// <summary>
        /// Is the trial acceptable?
        /// </summary>
        public bool IsAcceptable { get; set; }


        /// <summary>
        ///     The order the trial was marked as best trial (if any)
        /// </summary>
        public int BestOrder { get; set; }


        /// <summary>
        /// Is the trial disabled?
        /// </summary>
        public bool Disabled { get; set; }


        /// <summary>
        /// Factorial of body temperature and ambiental pressure and humidity
        /// </summary>
        public double Btps => GetBTPS(TempCelsius);


        /// <summary>
        /// Index of quality
        /// </summary>
        public int QualityIndex { get; set; }

        /// <summary>
        /// Date of last calibration check
        /// </summary>
        public DateTime? LastCalibrationCheck { get; set; }




        /// <summary>
        /// Trial acceptability status
        /// </summary>
        public AcceptabilityStatus? TrialAcceptability { get; set; }


        /// <summary>
        /// FVC acceptability status
        /// </summary>
        public AcceptabilityStatus? FvcAcceptability { get; set; }


        /// <summary>
        /// FEV1 acceptability status
        /// </summary>
        public AcceptabilityStatus? Fev1Acceptability { get; set; }


        /// <summary>
        /// FEV0.75 acceptability status
        /// </summary>
        public AcceptabilityStatus? Fev075Acceptability { get; set; }

        #endregion

        #region Broncho Challenge Fields

        /// <summary>
        /// Broncho Agent used
        /// </summary>
        public virtual BcAgent BcAgent { get; set; }


        /// <summary>
        /// Amount of Broncho Agent used
        /// </summary>
        public float? BcAgentDosage { get; set; }


        /// <summary>
        /// Concentration of Broncho Agent used
        /// </summary>
        public float? BcAgentConcentration { get; set; }


        /// <summary>
        /// Unit of Dosage
        /// </summary>
        public virtual MeasureUnit DosageMeasureUnit { get; set; }


        /// <summary>
        /// Unit of Volume
        /// </summary>
        public virtual MeasureUnit ConcentrationMeasureUnit { get; set; }

        #endregion

        #region Foreign keys


        public virtual TrialTurbine TurbineRfid { get; set; }
        #endregion

        #region HrCurvePoints
        public List<HrCurvePointSpiro> HrCurvePoints
        {
            get
            {
                // Decodes only when bytes exist, so with neither bytes nor a set list the property
                // returns null, not an empty list.
                if (_hrCurvePoints == null && _hrCurvePointsCompressed != null)
                {
                    _hrCurvePoints = CurvePointsUtility.DecompressHrCurvePoints(_hrCurvePointsCompressed);
                }
                return _hrCurvePoints;
            }
            set
            {
                _hrCurvePoints = value;
            }
        }

        public byte[] HrCurvePointsCompressed
        {
            get
            {
                // Re-encodes on every read while the list has points; a null or empty list keeps
                // the last stored bytes.
                if (_hrCurvePoints != null && _hrCurvePoints.Any())
                {
                    _hrCurvePointsCompressed =
                        CurvePointsUtility.CompressHrCurvePoints(_hrCurvePoints);
                }
                return _hrCurvePointsCompressed;
            }
            set
            {
                // Assigning bytes leaves any decoded or set list in place, and that list overrides
                // these bytes on the next read.
                _hrCurvePointsCompressed = value;
            }
        }

        /// <summary>
        /// Maps a whole-degree Celsius temperature, taken from TempCelsius by the Btps property, to
        /// a fixed factor. Each value from 11 to 39 has its own entry, anything at or below 10
        /// gives 1.16, and anything at or above 40 gives 1.018. For example, 20 gives 1.115, 37
        /// gives 1.033 and -5 gives 1.16.
        /// </summary>
        private double GetBTPS(int temperature)
        {
            // The exact cases are matched first, so the range guards only catch temperatures
            // outside 11 to 39. Within the table, the factor falls as the temperature rises.
            return temperature switch
            {
                11 => 1.155,
                12 => 1.151,
                13 => 1.147,
                14 => 1.142,
                15 => 1.138,
                16 => 1.133,
                17 => 1.129,
                18 => 1.124,
                19 => 1.12,
                20 => 1.115,
                21 => 1.111,
                22 => 1.106,
                23 => 1.101,
                24 => 1.097,
                25 => 1.092,
                26 => 1.087,
                27 => 1.082,
                28 => 1.078,
                29 => 1.073,
                30 => 1.068,
                31 => 1.063,
                32 => 1.058,
                33 => 1.053,
                34 => 1.048,
                35 => 1.043,
                36 => 1.038,
                37 => 1.033,
                38 => 1.028,
                39 => 1.023,
                _ when temperature <= 10 => 1.16,
                _ when temperature >= 40 => 1.018,
                _ => 1.092,
            };
        }
        #endregion
    }
}

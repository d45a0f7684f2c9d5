#nullable disable
using System;

namespace BradeRio
{
    /// <summary>
    /// TrialTurbine class for VALNEVIA Spiro
    /// </summary>
    [Serializable]
    public class TrialTurbine : BaseModel
    {
        #region Properties

        /// <summary>
        /// Serial RFID of the turbine
        /// </summary>
        public string SerialRFID { get; set; } = string.Empty;

        #endregion

        #region Constructors

        public TrialTurbine() { }

        /// <summary>
        /// Constructor of TrialTurbine class
        /// </summary>
        /// <param name="serialRfid">Serial RFID of the turbine</param>
        /// <param name="expirationError">Expiration flow error</param>
        /// <param name="inspirationError">Inspiration flow error</param>
        /// <param name="delta">Delta Flow</param>
        /// <param name="flow">Flow</param>
        public TrialTurbine(string serialRfid, float expirationError, float inspirationError, int delta, int flow)
        {
            SerialRFID = serialRfid;
            ExpirationError = expirationError;
            InspirationError = inspirationError;
            Delta = delta;
            Flow = flow;
            Trial = null;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Expiration flow error
        /// </summary>
        public float ExpirationError { get; set; }

        /// <summary>
        ///     Inspiration flow error
        /// </summary>
        public float InspirationError { get; set; }

        /// <summary>
        /// Delta Flow
        /// </summary>
        public int Delta { get; set; }

        /// <summary>
        ///     Flow
        /// </summary>
        public int Flow { get; set; }
        #endregion

        #region foreign keys

        public virtual TrialSpiro Trial { get; set; }
        public int TrialId { get; set; }
        #endregion
    }
}

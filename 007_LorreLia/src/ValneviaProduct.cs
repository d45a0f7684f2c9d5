/*
 * Holds the outcome of a code check: the product the code was recognized as, the request it came
 * from, its serial and license numbers, the unlock code, and any error. The constructor sets every
 * value, and the setters are private. After construction, the only change possible from outside is
 * SetError, which records an error, clears the unlock code and returns the same instance so calls
 * can be chained.
 */
namespace LorreLia
{
    //
    //esito della verifica di un codice: il prodotto riconosciuto, i suoi numeri e l'eventuale errore
    //
    public class ValneviaProduct
    {
        /// <summary>
        /// Only notRecognized has an explicit value (0). The rest are numbered 1 to 17 in declared
        /// order, so inserting or reordering members changes the numbers of the ones after them.
        /// </summary>
        public enum ValneviaProductCode
        {
            notRecognized = 0,
            winspiroProPin22,
            winspiroExpressPin22,
            winspiroProPin8,
            winspiroExpressPin8,
            winspiroLightPin8,
            winspiroProProgramID,
            winspiroLightProgramID,
            winspiroNetProgramID,
            winspiroNetPin22,
            SpirolabDeviceID,
            SpirodocDeviceID,
            ValneviaSpiroProgramID,
            ValneviaSpiroProProgramID,
            ValneviaSpiroProgramID_registration_iOS,
            ValneviaSpiroProgramID_registration_Android,
            ValneviaSpiroProProgramID_registration_windows,
            ValneviaSpiroProProgramID_registration_macOS
        }

        /// <summary>
        /// Every argument is stored as given, with no checks, so null strings stay null.
        /// </summary>
        public ValneviaProduct(ValneviaProductCode productCode, string request, string serialNumber, int licenseNumber,
            string unlockCode, int errorNumber, string errorMessage)
        {
            this.productCode = productCode;
            this.request = request;
            this.serialNumber = serialNumber;
            this.licenseNumber = licenseNumber;
            this.unlockCode = unlockCode;
            this.errorNumber = errorNumber;
            this.errorMessage = errorMessage;
        }

        public ValneviaProductCode productCode { get; private set; }
        public string request { get; private set; }
        public string serialNumber { get; private set; }
        public int licenseNumber { get; private set; }
        public string unlockCode { get; private set; }
        public int errorNumber { get; private set; }
        public string errorMessage { get; private set; }

        //
        //un errore annulla il codice di sblocco
        //
        public ValneviaProduct SetError(int errorNumber, string errorMessage)
        {
            // This modifies the existing instance instead of creating a new one. Any holder of the
            // reference sees the error and the emptied unlock code.
            this.errorNumber = errorNumber;
            this.errorMessage = errorMessage;
            unlockCode = "";
            return this;
        }
    }
}

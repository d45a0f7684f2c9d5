using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BradeRio;

namespace SymeTro
{
    /// <summary>
    /// This class provides the parser with some generic methods
    /// </summary>
    public static class ParserUtils
    {
        /// <summary>
        /// Spirodoc amplificazione Volume
        /// </summary>

        public const double AMPLI_VOLUME_SPIRODOC_FAMILY = 253D;

        /// <summary>
        /// Spirolab amplificazione Volume
        /// </summary>
        public const double AMPLI_VOLUME_SPIROLAB_FAMILY = 100D;

        /// <summary>
        /// Breaking firmware version ddue to PTH sensor (e.g. new caibration procedure)
        /// </summary>
        public const string SPIROLAB_FRANKY_CALIBRATION_INFO_BREAKING_FIRMWARE_VERSION = "6.6";

        /// <summary>
        /// Metodo di utilita' per calcolare il protocollo
        /// </summary>
        /// <param name="sda">sda</param>
        /// <returns>ritorna il byte del tipo di protocollo</returns>
        internal static byte GetDeviceProtocol(byte[] sda)
        {
            // Se e' un protocollo di Spirofree o Spirofree AV
            if (sda[0] == 13 || sda[0] == 15)
            {
                // Se e' protocollo VALNEVIA 46, allora e' Spirofree USB/Bluetooth
                if (sda[2] == 46)
                    return 0;
            }

            // Altrimenti ritorna il valore pari alla stringa del protocollo
            return sda[0];
        }

        internal static byte GetBleDeviceProtocol(byte[] sda)
        {
            if (sda[0] == 2)
                return 255;
            return sda[0];
        }

        /// <summary>
        /// Metodo che verifica che l'ultima versione del protocollo BLE
        /// ricevuta e' uguale o maggiore di reference version
        /// </summary>
        /// <param name="currentBleProtocolVersion"></param>
        /// <param name="referenceBlePV"></param>
        /// <returns></returns>
        internal static bool IsInCurrentBleProtocol(byte currentBleProtocolVersion, BradeRio.BleProtocolVersion referenceBlePV)
        {
            BleProtocolVersion v = (BleProtocolVersion)currentBleProtocolVersion;
            return ((v >= referenceBlePV) && (v < BleProtocolVersion.SpecialSpirobankIIProtocolVersion));
        }

        /// <summary>
        /// Calcola se il bit nella posizione indicata e' a 1 o no
        /// </summary>
        /// <param name="value"></param>
        /// <param name="bitPosition"></param>
        /// <returns></returns>
        internal static bool IsBitSetTo1(int value, int bitPosition)
        {
            double bitValue = Math.Pow(2.0, bitPosition);
            return ((int)bitValue == (value & (int)bitValue));
        }

        /// <summary>
        /// Metodo di utilita' per ottenere una stringa da un array di byte
        /// </summary>
        /// <param name="buffer">buffer di byte</param>
        /// <param name="start">indice da cui partire</param>
        /// <param name="stop">indice finale</param>
        /// <returns>ritorna la stringa di caratteri</returns>
        internal static string GetStringFromByteArray(byte[] buffer, int start, int stop)
        {
            if (buffer == null)
                return string.Empty;
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = start; i <= stop; i++)
            {
                if (buffer[i] > 31)
                {
                    string chr = Char.ConvertFromUtf32(buffer[i]);
                    stringBuilder.Append(chr); 
                }
                else
                {
                    string chr = Char.ConvertFromUtf32(0x30);
                    stringBuilder.Append(chr);
                }
            }
            return (stringBuilder.ToString());
        }

        /// <summary>
        /// Metodo per verificare se il dispositivo ha o meno le capabilty per Presione, Temperatura e Umidità
        /// </summary>
        /// <param name="device"></param>
        /// <param name="firmwareVersion"></param>
        /// <returns></returns>
        public static bool HasPressureTemperatureHumidityCapabilities(DeviceType device, string firmwareVersion)
        {
            bool isValidByDevice = (DeviceType.BTHV == device || DeviceType.SL == device);
            bool isValidByFirmwareVersion = CompareFirmwareVersions(firmwareVersion, SPIROLAB_FRANKY_CALIBRATION_INFO_BREAKING_FIRMWARE_VERSION) > 0;
            return isValidByDevice && isValidByFirmwareVersion;
        }

        private static int CompareFirmwareVersions(string fwVersionToCompare, string fwVersionToCompareTo)
        {
            if (string.IsNullOrWhiteSpace(fwVersionToCompare) ||
                string.IsNullOrWhiteSpace(fwVersionToCompareTo))
            {
                throw new ArgumentException("Not all arguments are parsable to a double");
            }

            double fwToCompareV;
            double fwToCompareToV;

            if (!double.TryParse(fwVersionToCompare, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fwToCompareV))
            {
                // Se non riesco a parserlo come un dato come una singola variabile (e.g. come un double) provo a vedere se ha
                // la forma digit1.digit2 dove digit2 e' un digit (a single char) di versione di patch che non va considerato

                string[] separatedComponents = fwVersionToCompare.Split('.');
                double parsedDigit1;
                if (!double.TryParse(separatedComponents[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsedDigit1))
                {
                    throw new ArgumentException("Not all arguments are parsable to a double");
                }
                // se dopo splittando ho piu' di un componente vuol dire che e' nel formato digit1.digit2
                // in questo caso converto a double e lo aggiungo al digit1 come frazione di centesimi tolto
                // l'ordine di grandezza.
                if (separatedComponents.Length > 1)
                {
                    double parsedDigit2;
                    if (double.TryParse(separatedComponents[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsedDigit2))
                    {
                        fwToCompareV = parsedDigit1 + (parsedDigit2 / (Math.Pow(10, separatedComponents[1].Length)));
                    }
                    else
                    {
                        fwToCompareV = parsedDigit1 + 0.99;
                    }
                }

            }
            if (!double.TryParse(fwVersionToCompareTo, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fwToCompareToV))
            {
                
                string[] separatedComponents = fwVersionToCompareTo.Split('.');
                double parsedDigit1;
                if (!double.TryParse(separatedComponents[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsedDigit1))
                {
                    throw new ArgumentException("Not all arguments are parsable to a double");
                }

                if (separatedComponents.Length > 1)
                {
                    double parsedDigit2;
                    if (double.TryParse(separatedComponents[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsedDigit2))
                    {
                        fwToCompareToV = parsedDigit1 + (parsedDigit2 / (Math.Pow(10, separatedComponents[1].Length)));
                    }
                    else
                    {
                        fwToCompareV = parsedDigit1 + 0.99;
                    }
                }

            }
            if ((fwToCompareToV == 0) ||
                (fwToCompareV == 0))
            {
                throw new ArgumentException("Not all arguments are parsable to a double");
            }

            if (fwToCompareV < fwToCompareToV) return -1;
            if (fwToCompareV == fwToCompareToV) return 0;
            return 1;
        }

        internal static TrialSubTypeCode GetOximetryTrialSubType(int FLTEST)
        {
            // FULL TEST
            if (IsBitSetTo1(FLTEST, 12))
                return TrialSubTypeCode.FULLTEST;

            // REST TEST
            if (IsBitSetTo1(FLTEST, 10))
                return TrialSubTypeCode.REST;

            // Desaturation evaluation
            if (IsBitSetTo1(FLTEST, 8))
                return TrialSubTypeCode.DESAT;

            // Hypoventilation Evaluation
            if (IsBitSetTo1(FLTEST, 9))
                return TrialSubTypeCode.HYPO;

            // Apnea Evaluation
            if (IsBitSetTo1(FLTEST, 11))
                return TrialSubTypeCode.APNEA;

            // Se non e' specificato il tipo di test rilevo il REST test
            // Questo per vedere se capita nella pratica
            return TrialSubTypeCode.REST;
        }

        /// <summary>
        /// Metodo di utility che tronca un valore di tipo Int per dimensioanarlo su un array di byte di dimensioni richieste, usato solo per dimensioni minori
        /// </summary>
        /// <param name="value"></param>
        /// <param name="arraySize"></param>
        /// <returns></returns>
        public static byte[] GetBytesForSize(this int value, int arraySize)
        {
            byte[] bytes = BitConverter.GetBytes(value);

            if (BitConverter.IsLittleEndian)
            {
                Array.Resize(ref bytes, arraySize);
                Array.Reverse(bytes);
            }
            else
            {
                Array.Reverse(bytes);
                Array.Resize(ref bytes, arraySize);
                Array.Reverse(bytes);
            }

            return bytes;
        }

        /// <summary>
        /// Metodo di utility che genera l'intero del valore passato in input
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static int GetIntFromBytes(byte[] bytes)
        {
            int result = 0;
            foreach (byte b in bytes)
                result = (result << 8) | b;
            if (bytes.Length == 2)
                return (short)result;
            return result;
        }

        /// <summary>
        /// Genera un byte array dall'array che contiene gli step, in via preliminare risolve dei conflitti con la scelta  
        /// in caso di parita' di prevalenza di una sequence rispetto ad un'altra
        /// </summary>
        /// <param name="realTimeBuffer"></param>
        /// <param name="stepValue"></param>
        /// <returns></returns>
        public static byte[] CleanedRealTimeBuffer(byte[] realTimeBuffer, ref byte[] stepValue)
        {
            // SEQ code
            byte SEQ_CODE = 0x30;
            byte NEW_SEQ_CODE = 0x40;
            // VALUE code
            byte VALUE_CODE = 0x10;
            byte NEW_VALUE_CODE = 0x20;

            if (realTimeBuffer == null)
                return null;

            // points
            List<byte> points = new List<byte>();

            List<byte> stepPoints = new List<byte>();
            for (int i = 0; i < realTimeBuffer.Length; i = i + 3)
            {
                if (i + 2 >= realTimeBuffer.Length)
                    break; // ERROR
                if (realTimeBuffer[i] == SEQ_CODE || realTimeBuffer[i] == NEW_SEQ_CODE)
                {
                    stepPoints.Add(realTimeBuffer[i + 1]);
                    stepPoints.Add(realTimeBuffer[i + 2]);
                }
                else if (realTimeBuffer[i] == VALUE_CODE || realTimeBuffer[i] == NEW_VALUE_CODE)
                {
                    points.Add(realTimeBuffer[i + 1]);
                    points.Add(realTimeBuffer[i + 2]);
                }
            }

            if (points.Any())
            {
                if (stepPoints.Any())
                    stepValue = stepPoints.ToArray();
                return points.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Metodo di Utilita' per creare la chiave primaria univoca del paziente,
        /// utilizzata per la gestione new user old user
        /// </summary>
        /// <param name="codIdProtocolItem"></param>
        /// <param name="deviceInfo"></param>
        /// <returns></returns>
        internal static string GetPatientCodIdFromDevice(ProtocolItem codIdProtocolItem, DeviceInfo deviceInfo)
        {
            if (codIdProtocolItem.Value == 0)
                return null;
            return string.Format("{0}_{1}", deviceInfo.SerialNumber, codIdProtocolItem.Value.ToString());
        }

        /* 
         * Parte di codice che riguarda il protocollo compresso delle curve
         */

        /// <summary>
        /// Genera da un array di byte di punti per tutte le curve quelo adatto a generare la curve FVC, aggiungendovi tutte le informazioni di ottimizzazione
        /// </summary>
        /// <param name="compressedCurvesProtocolVersion"></param>
        /// <param name="expPoints"></param>
        /// <param name="insPoint"></param>
        /// <param name="vtPoints"></param>
        /// <param name="stepV_L"></param>
        /// <param name="ampliFlussoL"></param>
        /// <param name="ampliVolumeL"></param>
        /// <param name="elongato"></param>
        /// <returns></returns>
        public static byte[] GetFvcCompressedCurvePoints(byte compressedCurvesProtocolVersion, byte[] expPoints, byte[] insPoint, byte[] vtPoints, double stepV_L, double ampliFlussoL, double ampliVolumeL, bool elongato = false)
        {
            double mulFactor;
            if (elongato)
                mulFactor = 20000.0; // 20000.0 -> 2.0 sec step
            else
                mulFactor = 10000.0; // 10000.0 -> 1.0 sec step

            byte[] ampliFlusso = ParserUtils.GetBytesForSize((int)(ampliFlussoL * mulFactor), 2);
            byte[] stepVol = ParserUtils.GetBytesForSize((int)(stepV_L * mulFactor), 2);
            byte[] ampliVol = ParserUtils.GetBytesForSize((int)(ampliVolumeL), 2);

            List<byte> allPoints = new List<byte>();
            // e.g. { 3, 1, 1, 20, 0, 10, 0, 0, 1, 0, 0, 1, 39, 19, 125, 0, 142, 0, 14, 0, 30, 37, 193, 60, 25, 57, 25, 7 }

            allPoints.Add(compressedCurvesProtocolVersion); // Byte[0] = Ver
            allPoints.Add(0x00); // [1] = Curve_type 0=FVC  (here we're in FVC)
            allPoints.Add(ampliFlusso[0]); // [2]  } Flusso (hi) Scalatura 10.00, FVC=10.20
            allPoints.Add(ampliFlusso[1]); // [3]  } Flusso (lo) Scalatura 10.00, FVC=10.20 
            allPoints.Add(ampliVol[0]); // [4] } Volume (hi) Scalatura 100.00 , FVC=100.00
            allPoints.Add(ampliVol[1]); // [5] } Volume (lo) Scalatura 100.00 , FVC=100.00
            allPoints.Add(stepVol[0]); // [6] } Step Vol. 0.001L (hi)
            allPoints.Add(stepVol[1]); // [7] } Step Vol. 0.001L (lo)
            allPoints.Add(0x00); // [8] Tipo di codifica
            allPoints.Add(100); // [9] Commento (x Tipo di CODIFICA: 100=tipo1D; 101=tipo2D)
            if (elongato)
                allPoints.Add(0x01); // [10] = '0'=DEFAULT (1 sec); '1'=LUNGO (2 sec)
            else
                allPoints.Add(0x00); // [10] = '0'=DEFAULT (1 sec); '1'=LUNGO (2 sec)
            allPoints.Add(0x00); // [11] Reserved
            allPoints.Add(0x00); // [12] Reserved
            allPoints.Add(0x00); // [13] Reserved

            int lenExp = expPoints != null ? expPoints.Length : 0;
            int lenIns = insPoint != null ? insPoint.Length : 0;
            int lenVt = vtPoints != null ? vtPoints.Length : 0;

            allPoints.AddRange(ParserUtils.GetBytesForSize(lenExp, 2));

            //ARRAY_POINT_OFFSET
            int ARRAY_POINT_OFFSET = 30; // Dimensione del buffer di partenza, dimensione misurata di tutti i codici di parte dell'header
            allPoints.AddRange(ParserUtils.GetBytesForSize(ARRAY_POINT_OFFSET, 2));

            allPoints.AddRange(ParserUtils.GetBytesForSize(lenIns, 2));

            int pointerIns = ARRAY_POINT_OFFSET + lenExp;
            allPoints.AddRange(ParserUtils.GetBytesForSize(pointerIns, 2));

            allPoints.AddRange(ParserUtils.GetBytesForSize(lenVt, 2));

            int pointerVt = pointerIns + lenIns;
            allPoints.AddRange(ParserUtils.GetBytesForSize(pointerVt, 2));

            // Reserved
            allPoints.Add(0x00);
            allPoints.Add(0x00);
            allPoints.Add(0x00);
            allPoints.Add(0x00);
            /*
             * end Header
             */

            // Bytes des courbes en question 15 + 15 + 15 (dipende fortunatamente dalla FVC)
            if (expPoints != null)
                allPoints.AddRange(expPoints);
            if (insPoint != null)
                allPoints.AddRange(insPoint);
            if (vtPoints != null)
                allPoints.AddRange(vtPoints);
            /*
             * End data points
             */
            return allPoints.ToArray();
        }

        /// <summary>
        /// Genera da un array di byte di punti aggiungendovi tutte le informazioni di ottimizzazione relativi alla VC Real Time (senza step kind, applicazione di odd point errata)
        /// </summary>
        /// <param name="compressedCurvesProtocolVersion"></param>
        /// <param name="realTimeCurvePoints"></param>
        /// <param name="ampliVolumeL"></param>
        /// <param name="elongato"></param>
        /// <returns></returns>
        public static byte[] GetVcCompressedCurvePoints(byte compressedCurvesProtocolVersion, byte[] realTimeCurvePoints, double ampliVolumeL, bool elongato = false)
        {
            try
            {
                // Secondo Protocol Compresso 2.0
                List<byte> allPoints = new List<byte>()
                {
                compressedCurvesProtocolVersion, // Byte[0] = Ver (compression protocol version)
                0x01, // [1] = Curve_type 1=VC (here we're in VC)
                };
                // se e' pari e' dispari si scelgono pari e di conseguenza si prende i valori pari ('Value' fra codici come [10], [12]...) 
                byte[] stepVol = new byte[2];
                byte[] realTimePoints = CleanedRealTimeBuffer(realTimeCurvePoints, ref stepVol);
                int lenRealTime = realTimePoints != null ? realTimePoints.Length : 0;

                allPoints.Add(stepVol[0]); // [2] } Volume (hi)
                allPoints.Add(stepVol[1]); // [3] } Volume (lo)

                allPoints.Add(0x00); // [4] } Step Vol. 0.001L (hi)
                allPoints.Add(0x01); // [5] } Step Vol. 0.001L (lo)
                allPoints.Add(0x00); // [6] Tipo di codifica
                allPoints.Add(0x00); // [7] Reserved

                allPoints.AddRange(ParserUtils.GetBytesForSize(lenRealTime, 2)); // [8-9] numero di punti

                int len1 = 15; // Dimensione del buffer di partenza, dimensione misurata di tutti i codici di parte dell'header (non FVC, ALLORA 15!)
                allPoints.AddRange(ParserUtils.GetBytesForSize(len1, 2));

                /*
                 * end Header
                 */
                /*
                 * Start reserved
                 */
                allPoints.Add(0x00);
                allPoints.Add(0x00);
                allPoints.Add(0x00);
                /*
                * End reserved
                */

                // Bytes des courbes en question (real time)
                if (realTimePoints != null)
                    allPoints.AddRange(realTimePoints);
                /*
                 * End data points
                 */
                return allPoints.ToArray();
            }
            catch (Exception e)
            {
                Utils.writeLog("GetVcCompressedCurvePoints " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Genera da un array di byte di punti aggiungendovi tutte le informazioni di ottimizzazione relativi alla VC da Archivio (senza step, applicazione di even step corretta)
        /// </summary>
        /// <param name="compressedCurvesProtocolVersion"></param>
        /// <param name="archiveCurvePoints"></param>
        /// <param name="vcTimeStep"></param>
        /// <returns></returns>
        public static byte[] GetVcArchiveCompressedCurvePoints(byte compressedCurvesProtocolVersion, byte[] archiveCurvePoints, short vcTimeStep)
        {
            try
            {
                // Secondo Protocol Compresso 2.0
                List<byte> allPoints = new List<byte>()
                {
                    compressedCurvesProtocolVersion, // Byte[0] = Ver (compression protocol version)
                    0x01, // [1] = Curve_type 1=VC (here we're in VC)
                };

                int lenArchiveCurves = archiveCurvePoints == null ? 0 : archiveCurvePoints.Length;

                allPoints.AddRange(ParserUtils.GetBytesForSize(vcTimeStep, 2)); //solo il cambio dello step

                allPoints.Add(0x00); // [4] } Step Vol. 0.001L (hi)
                allPoints.Add(0x01); // [5] } Step Vol. 0.001L (lo)
                allPoints.Add(0x01); // [6] = '0'=DEFAULT (1 sec); '1'=LUNGO (2 sec)
                allPoints.Add(0x00); // [7] Reserved

                allPoints.AddRange(ParserUtils.GetBytesForSize(lenArchiveCurves, 2)); // [8-9] numero di punti

                int len1 = 15; // Dimensione del buffer di partenza, dimensione misurata di tutti i codici di parte dell'header (non FVC, ALLORA 15!)
                allPoints.AddRange(ParserUtils.GetBytesForSize(len1, 2));

                /*
                 * end Header
                 */
                /*
                 * Start reserved
                 */
                allPoints.Add(0x00);
                allPoints.Add(0x00);
                allPoints.Add(0x00);
                /*
                * End reserved
                */

                // Bytes des courbes en question (archivio)
                allPoints.AddRange(archiveCurvePoints);
                /*
                 * End data points
                 */
                return allPoints.ToArray();
            }
            catch (Exception e)
            {
                Utils.writeLog("GetVcCompressedCurvePoints " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Genera da un array di byte di punti aggiungendovi tutte le informazioni di ottimizzazione relativi alla MVV Real Time (senza step kind, applicazione di odd point errata)
        /// </summary>
        /// <param name="compressedCurvesProtocolVersion"></param>
        /// <param name="realTimeCurvePoints"></param>
        /// <param name="ampliVolumeL"></param>
        /// <param name="elongato"></param>
        /// <returns></returns>
        public static byte[] GetMvvCompressedCurvePoints(byte compressedCurvesProtocolVersion, byte[] realTimeCurvePoints, double ampliVolumeL, bool elongato = false)
        {
            try
            {
                // Secondo Protocol Compresso 2.0
                List<byte> allPoints = new List<byte>()
                {
                compressedCurvesProtocolVersion, // Byte[0] = Ver (compression protocol version)
                0x02, // [1] = Curve_type 2=MVV (here we're in MVV)
                };
                // se e' pari e' dispari si scelgono pari e di conseguenza si prende i valori pari ('Value' fra codici come [10], [12]...) 
                byte[] stepVol = new byte[2];
                byte[] realTimePoints = CleanedRealTimeBuffer(realTimeCurvePoints, ref stepVol);

                int lenRealTime = realTimePoints != null ? realTimePoints.Length : 0;

                allPoints.Add(stepVol[0]); // [2] } Volume (hi)
                allPoints.Add(stepVol[1]); // [3] } Volume (lo)

                allPoints.Add(0x00); // [4] } Step Vol. 0.001L (hi)
                allPoints.Add(0x01); // [5] } Step Vol. 0.001L (lo)
                allPoints.Add(0x00); // [6] Tipo di codifica
                allPoints.Add(0x00); // [7] Reserved

                allPoints.AddRange(ParserUtils.GetBytesForSize(lenRealTime, 2)); // [8-9] numero di punti

                int len1 = 15; // Dimensione del buffer di partenza, dimensione misurata di tutti i codici di parte dell'header (non FVC, ALLORA 15!)
                allPoints.AddRange(ParserUtils.GetBytesForSize(len1, 2));

                /*
                 * end Header
                 */
                /*
                 * Start reserved
                 */
                allPoints.Add(0x00);
                allPoints.Add(0x00);
                allPoints.Add(0x00);
                /*
                * End reserved
                */

                // Bytes des courbes en question (real time)
                if (realTimePoints != null)
                    allPoints.AddRange(realTimePoints);
                /*
                 * End data points
                 */
                return allPoints.ToArray();
            }
            catch (Exception e)
            {
                Utils.writeLog("GetMvvCompressedCurvePoints " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Genera da un array di byte di punti aggiungendovi tutte le informazioni di ottimizzazione relativi alla FVC Real Time (Dipolo normalizzato) per Archivi
        /// </summary>
        /// <param name="compressedCurvesProtocolVersion"></param>
        /// <param name="curveType"></param>
        /// <param name="realTimeCurvePoints"></param>
        /// <param name="ampliFlusso"></param>
        /// <param name="stepVol"></param>
        /// <returns></returns>
        public static byte[] GetFvcExtendedCurvePoints(byte compressedCurvesProtocolVersion, byte curveType, byte[] realTimeCurvePoints, byte[] ampliFlusso, byte[]stepVol)
        {  
            List<byte> allPoints = new List<byte>()
                {
                compressedCurvesProtocolVersion, // Byte[0] = Ver (compression protocol version)
                curveType, // [1] = Curve_type 0=FVC (here we're in FVC)      
                ampliFlusso[0], // [2] } Flusso (hi) Scalatura 10.00, FVC=10.20
                ampliFlusso[1], // [3] } Flusso (lo) Scalatura 10.00, FVC=10.20 
                stepVol[0], // [4] } Volume (hi) Scalatura 100.00 , FVC=100.00
                stepVol[1], // [5] } Volume (lo) Scalatura 100.00 , FVC=100.00
                0x00, // [6] } Step Vol. 0.001L (hi)
                0x00, // [7] } Step Vol. 0.001L (lo)
                0x00, // [8] Tipo di codifica
                0x00, // [9] Commento (x Tipo di CODIFICA: 100=tipo1D; 101=tipo2D)
                };
            allPoints.AddRange(realTimeCurvePoints);
            return allPoints.ToArray();
        }

        /// <summary>
        /// Determina il tipo di Structure Type in base alla versione del protocollo e all'author type contenuto in Pr53
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="author"></param>
        /// <returns></returns>
        internal static PredictedValuesProvider GetPredictedProviderFromDevice(DeviceType devType,
                                                                                int author)
        {
            switch (devType)
            {
                case DeviceType.Master:
                    switch (author)
                    {
                        case 1:
                            return PredictedValuesProvider.PredictedQANTMBH;
                        case 2:
                            return PredictedValuesProvider.PredictedECSC2005;
                        case 3:
                            return PredictedValuesProvider.PredictedNH061;
                        case 4:
                            return PredictedValuesProvider.PredictedQuanjer1983ECCS61;
                        case 5:
                            return PredictedValuesProvider.PredictedNH062;
                        case 6:
                            return PredictedValuesProvider.PredictedESP68;
                        case 7:
                            return PredictedValuesProvider.PredictedEnglish1991;
                        case 8:
                            return PredictedValuesProvider.PredictedNH061ER4;
                        case 9:
                            return PredictedValuesProvider.PredictedOliviera2019ERS2019;

                        default:
                            return PredictedValuesProvider.UNKNOWN;
                    }
                case DeviceType.SP:
                case DeviceType.SB:
                case DeviceType.EasyOne:
                    switch (author)
                    {
                        case 100:
                            return PredictedValuesProvider.PredictedECSC2005;
                        case 101:
                            return PredictedValuesProvider.PredictedQANTMBH;
                        case 102:
                            return PredictedValuesProvider.PredictedNH061;
                        case 103:
                            return PredictedValuesProvider.PredictedQuanjer1983ECCS61;
                        case 104:
                            return PredictedValuesProvider.PredictedNH062;
                        case 105:
                            return PredictedValuesProvider.PredictedOST2ERS2001;
                        case 106:
                            return PredictedValuesProvider.PredictedOlder22ERS2001;
                        case 107:    // SL and Master default for EasyOne
                            return PredictedValuesProvider.PredictedArcoER5;
                        case 108:    // SL and Master default for EasyOne
                            return PredictedValuesProvider.PredictedNH061ER4;
                        case 109:
                            return PredictedValuesProvider.PredictedEnglish1991;
                        case 110:
                            return PredictedValuesProvider.PredictedESP68;
                        case 111:
                            return PredictedValuesProvider.PredictedOST2ERS2001BR;
                        case 112:
                            return PredictedValuesProvider.PredictedOliviera2019ERS2019;
                        case 113:
                            return PredictedValuesProvider.PredictedQuanjer2012ERS2019;

                        default:
                            return PredictedValuesProvider.UNKNOWN;
                    }
                default:
                    return PredictedValuesProvider.UNKNOWN;
            }
        }
        #region Last Calibrated Date

        /// <summary>
        /// Metodo che setta la data di ultima calibrazione di un trial
        /// </summary>
        /// <param name="trial"></param>
        /// <param name="currProtocol"></param>
        internal static void SetLastCalibrationCheck(BradeRio.Trial trial, Protocol currProtocol)
        {
            try
            {
                int AAMMGG = currProtocol.AAMMGG.Value;
                int year = 2000 + AAMMGG / 512;
                int month = (AAMMGG & 480) / 0x20;
                int day = AAMMGG & 0x1F;
                int OOMM = currProtocol.OOMM.Value;
                int hour = (OOMM & 0xFF00) / 256;
                int minute = OOMM & 0xFF;
                DateTime calibratedOn = new DateTime(year, month, day, hour, minute, 0);
                if (trial.DateAndTime > (calibratedOn))
                {
                    ((TrialSpiro)trial).LastCalibrationCheck = calibratedOn;
                }
            }
            catch { }
        }

        #endregion
        #region Parser Utils

        /// <summary>
        /// Create a new ProtocolItem with the Offset and Length specified.
        /// </summary>
        /// <param name="offset">The offset at which the codeitem begins in the structure</param>
        /// <param name="length">The length of the code item</param>
        /// <returns>ProtocolItem.</returns>
        internal static ProtocolItem CreateProtocolItem(ref int offset, int length)
        {
            ProtocolItem item = new ProtocolItem(offset, length);
            offset += length;
            return item;
        }

        /// <summary>
        /// Metodo per verificare nella lista di parametri dell'header pr69
        /// dei nuovi tipi (con codice tag a 2 bytes dimensione 1 byte) di autorun
        /// si non c'e' invalidate_ok o invalidate_ko ritorna true altrimenti false
        /// (cioe' si non possobili test nell autorun)
        /// </summary>
        /// <param name="parametersList"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        internal static bool ParametersCheck(List<byte> parametersList, ParameterCode param)
        {
            int index = 1;

            while (index < parametersList.Count)
            {
                if (parametersList[index] == (byte)param)
                    return false;
                int length = parametersList[index + 2];
                index += (3 + length);
            }
            return true;
        }

        /// <summary>
        /// Metodo per ricavare da una lista di parametri compressi (in Pr69) il valore
        /// di un parametro specifico (ParameterCode) di codice noto (guardare le opzioni di ParameterCode)
        /// </summary>
        /// <param name="compressedParameters"></param>
        /// <param name="parameterCode"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static bool GetParameterValue(List<byte> compressedParameters, ParameterCode parameterCode, out double value)
        {
            int index = 1;

            while (index < compressedParameters.Count)
            {
                byte length = compressedParameters[index + 2];
                if (compressedParameters[index] == (byte)parameterCode)
                {
                    byte[] dataBuffer = new byte[length];
                    Array.Copy(compressedParameters.ToArray(), index + 3, dataBuffer, 0, length);
                    value = Parameter.GetValueFromRaw(parameterCode, ParserUtils.GetIntFromBytes(dataBuffer));
                    return true;
                }
                index += (3 + length);
            }

            value = 0;
            return false;
        }

        public static DateTime CreateSafeDateTime(int year, int month, int day, int hour, int minute, int second)
        {
            if (year == 0 || month == 0 || day == 0)
            {
                // default date
                return DateTime.Now;
            }

            if (second > 59)
            {
                var delta = second / 60;
                second = second % 60;
                minute += delta;
            }
            if (minute > 59)
            {
                var delta = minute / 60;
                minute = minute % 60;
                hour += delta;
            }
            if (hour > 23)
            {
                var delta = hour / 24;
                hour = hour % 24;
                day += delta;
            }
            while (month > 12)
            {
                month -= 12;
                year++;
            }
            if (month < 1)
            {
                month = 1;
            }
            while (day > DateTime.DaysInMonth(year, month))
            {
                day -= DateTime.DaysInMonth(year, month);
                month++;
                if (month > 12)
                {
                    month = 1;
                    year++;
                }
            }
            if (day < 1)
            {
                day = 1;
            }
            return new DateTime(year, month, day, hour, minute, second);
        }
        #endregion
    }
}

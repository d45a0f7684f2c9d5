/*
 * Builds device metadata, runtime status and patient working-list bytes from raw device buffers,
 * and routes test, calibration and archive parsing to a device-family parser chosen from the
 * device type. A constructor resolves the `DeviceInfo` and calls `GetCurrParser` once, which picks
 * an `IDeviceFamily` implementation or null. Every parse call delegates to that object, and a null
 * parser ends in `DeviceProtocolNotFoundException`. For archive parsing, the family parser's three
 * events are re-raised from this object with itself as sender, and the patient set through
 * `setPatient` is handed over just before parsing starts. The static methods decode fixed byte
 * offsets of a device information buffer. The family is the high nibble of the type value, and
 * that family selects which status layout is read. The last two methods write and read patient
 * records of fixed size.
 */
using BradeRio;
using BradeRio.Utilities;
using SymeTro.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SymeTro
{
    /// <summary>
    /// Subclasses supply only `CommunicationType`. All other behaviour here, including the static
    /// decoders, is shared.
    /// </summary>
    public abstract class ParserBase
    {
        /// <summary>
        /// Read from inside the base constructors through `GetCurrParser`, before any derived
        /// constructor body has run. An override must therefore return a value that does not depend
        /// on state the derived constructor sets.
        /// </summary>
        protected abstract CommunicationType CommunicationType
        {
            get;
        }
        /// <summary>
        /// Evento di avanzamento con il progress report.
        /// </summary>
        public event EventHandler<ArchiveSessionParsedArgs> OnArchiveSessionParsed;
        /// <summary>
        /// Evento notificato al termine del parsing dell'archivio con il report finale di esito dell'elaborazione.
        /// </summary>
        public event EventHandler<ArchiveParsingCompleteArgs> OnArchiveParsingComplete;
        /// <summary>
        /// Event notified during Archive parsing with archive parsing progress related to global and single session
        /// </summary>
        public event EventHandler<ArchiveParsingProgressArgs> OnArchiveParsingProgress;
        #region Private Properties
        /// <summary>
        /// Fixed at construction and returned unchanged by `GetDevice`. It also decides, once,
        /// which family parser `CurrDevParser` holds.
        /// </summary>
        protected DeviceInfo _currentDeviceInfo
        {
            get;
        }
        /// <summary>
        /// Null when the device type matches no case in `GetCurrParser`. The parse methods throw in
        /// that state, and `StopArchiveParsing` does nothing.
        /// </summary>
        private IDeviceFamily CurrDevParser
        {
            get;
        }
        /// <summary>
        /// Starts as null in every constructor. It is only copied to the family parser when
        /// `ParseArchive` runs.
        /// </summary>
        private Patient _currentPatient
        {
            get;
            set;
        }
        #endregion

        #region Public Constructors
        /// <summary>
        /// Uses the supplied device info as is. Only its `TypeId` matters for choosing the family
        /// parser here.
        /// </summary>
        public ParserBase(DeviceInfo deviceInfo)
        {
            _currentDeviceInfo = deviceInfo;
            CurrDevParser = GetCurrParser(_currentDeviceInfo);
            _currentPatient = null;
        }

        /// <summary>
        /// Decodes the raw information buffer first, so the chosen parser reflects the type
        /// resolved from the buffer bytes and the PID.
        /// </summary>
        public ParserBase(byte[] deviceRawInfo, ushort devicePID)
        {
            _currentDeviceInfo = GetDeviceInfo(deviceRawInfo, devicePID);
            CurrDevParser = GetCurrParser(_currentDeviceInfo);
            _currentPatient = null;
        }

        /// <summary>
        /// Builds a minimal `DeviceInfo` with only `Endianness` and `TypeId` set. Serial, firmware
        /// and calibration fields keep their defaults.
        /// </summary>
        public ParserBase(DeviceType currDevType)
        {
            _currentDeviceInfo = new DeviceInfo { Endianness = Endianness.Module4312, TypeId = currDevType};
            CurrDevParser = GetCurrParser(_currentDeviceInfo);
            _currentPatient = null;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Collega la sessione in esame al paziente specificato.
        /// </summary>
        /// <param name="patientToLink"></param>
        public void setPatient(Patient patientToLink)
        {
            // Setting this after `ParseArchive` has started has no effect on that run, because the
            // patient is copied to the family parser only at the start of each `ParseArchive`
            // call.
            _currentPatient = patientToLink;
        }

        /// <summary>
        /// Torna le informazioni del dispositivo corrente.
        /// </summary>
        public DeviceInfo GetDevice()
        {
            return _currentDeviceInfo;
        }

        /// <summary>
        /// Parse a single real-time oximetry test
        /// </summary>
        /// <param name="realTimeTestResult">An array of bytes with the headers of the test result computed in real-time</param>
        /// <returns>A single Oximetry test</returns>
        public BradeRio.TrialOxi ParseOximetryTest(byte[] realTimeTestResult, byte[] realTimeCurvePoints)
        {
            // The new instance is only a placeholder. It is either replaced by the family parser's
            // result or discarded when the exception is thrown.
            TrialOxi retVal = new TrialOxi();
            if (CurrDevParser != null)
            {
                retVal = CurrDevParser.ParseOximetryTest(realTimeTestResult, realTimeCurvePoints);
            }
            else throw new DeviceProtocolNotFoundException();
            return retVal;
        }

        /// <summary>
        /// Parse a single real-time spirometry test
        /// </summary>
        /// <param name="realTimeTestResult">An array of bytes with the headers of the test result computed in real-time</param>
        /// <returns>A single Spirometry test</returns>
        public BradeRio.TrialSpiro ParseRealTimeSpirometry(byte[] realTimeTestResult, byte[] realTimeCurvePoints, TestType testType)
        {
            // The family parser alone decides how the header and curve bytes are combined for the
            // given `testType`.
            if (CurrDevParser != null)
                return CurrDevParser.ParseSpirometryTest(realTimeTestResult, realTimeCurvePoints, testType);
            else throw new DeviceProtocolNotFoundException();
        }

        /// <summary>
        /// Parse a single calibration session
        /// </summary>
        /// <param name="realTimeTestResults">An array of bytes with the headers of the test result computed in real-time</param>
        /// <returns>A single calibration session</returns>
        public BradeRio.Calibration ParseCalibration(byte[] realTimeTestResults, byte[] realTimeCurvePoints, Dictionary<CalibrationRange, double[]> rangeTresholds,
            float formerExpirationDeviceCorrection_perc, float formerInspirationDeviceCorrection_perc,
            float expirationCorrection_percent, float inspirationCorrection_percent,
            int syringeVolume_cL)
        {
            if (CurrDevParser != null)
            {
                // The family parser decodes only the byte data and thresholds. The correction
                // percentages and syringe volume are copied onto its result afterwards, which
                // overrides any value it set for those properties.
                var retVal = CurrDevParser.ParseCalibration(realTimeTestResults, realTimeCurvePoints, rangeTresholds);
                retVal.FormerDeviceExpirationError = formerExpirationDeviceCorrection_perc;
                retVal.FormerDeviceInspirationError = formerInspirationDeviceCorrection_perc;
                retVal.ExpirationError = expirationCorrection_percent;
                retVal.InspirationError = inspirationCorrection_percent;
                // Integer division by 100, so for example 300 gives 3.
                retVal.SyringeVolume = syringeVolume_cL / 100;
                return retVal;
            }
            else throw new DeviceProtocolNotFoundException();
        }
      
        /// <summary>
        /// Elabora sessioni e calibrazioni raccolti da un archivio.
        /// </summary>
        /// <param name="ArchiveBuffer"></param>
        public void ParseArchive(byte[] ArchiveBuffer)
        {
            if (CurrDevParser != null)
            {
                // Removing each handler before adding it keeps exactly one subscription per event.
                // Without the removal, repeated `ParseArchive` calls on the same object would
                // raise each forwarded event once more per call.
                CurrDevParser.OnArchiveSessionParsed -= currDevParser_OnArchiveSessionParsed;
                CurrDevParser.OnArchiveParsingComplete -= currDevParser_OnArchiveParsingComplete;
                CurrDevParser.OnArchiveParsingProgress -= currDevParser_OnArchiveParsingProgress;
                CurrDevParser.OnArchiveSessionParsed += currDevParser_OnArchiveSessionParsed;
                CurrDevParser.OnArchiveParsingComplete += currDevParser_OnArchiveParsingComplete;
                CurrDevParser.OnArchiveParsingProgress += currDevParser_OnArchiveParsingProgress;
                // Passes the patient to the family parser before parsing starts, so archive
                // sessions can be linked to that patient.
                CurrDevParser.PatientToLink = _currentPatient;
                CurrDevParser.ParseArchive(ArchiveBuffer);
            }
            else
            {
                // Subscribers of `OnArchiveParsingComplete` are told of the failure through the
                // event, with a null result, zero and the exception, before the exception reaches
                // the caller.
                var ex = new DeviceProtocolNotFoundException(exeptionStrings.DeviceNotSupported);
                currDevParser_OnArchiveParsingComplete(this, new ArchiveParsingCompleteArgs(null, 0, ex));
                throw ex;
            }
        }

        public void StopArchiveParsing()
        {
            // Safe to call even when no family parser was found, thanks to the null-conditional
            // call.
            CurrDevParser?.StopArchiveParsing();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Re-raises the family parser's progress with this object as sender, so subscribers never
        /// see the inner parser.
        /// </summary>
        private void currDevParser_OnArchiveParsingProgress(object sender, ArchiveParsingProgressArgs e)
        {
            OnArchiveParsingProgress?.Invoke(this, e);
        }

        /// <summary>
        /// Sceglie la giusta famiglia di strumenti in base all'indicazione di quello corrente.
        /// </summary>
        /// <param name="currDevice"></param>
        private IDeviceFamily GetCurrParser(DeviceInfo currDevice)
        {
            // Each group of device types maps to one family parser class, and all of them receive
            // this object's `CommunicationType`. A type listed in no case gets no parser.
            switch (currDevice.TypeId)
            {
                case DeviceType.Spirobank:
                case DeviceType.SpirobankBt:
                case DeviceType.SpirodocBt:
                case DeviceType.SpirobankDesktop:
                case DeviceType.SpirodocWlPulse:
                case DeviceType.SpirodocUsb:
                case DeviceType.SpirodocWlMasterPulse:
                    return new ValneviaSpirodocFamily(currDevice, CommunicationType);

                case DeviceType.SpirolabPlusUSB:
                case DeviceType.SpirolabPlusOxi:
                case DeviceType.SpirolabPlusCard:
                case DeviceType.SpirolabPlusUSBCard:
                case DeviceType.Spirobank2:
                    return new ValneviaSpirolabFamily(currDevice, CommunicationType);

                case DeviceType.Spirolab3Usb:
                case DeviceType.Spirolab3Wl:
                case DeviceType.Spirolab3Card:
                case DeviceType.Spirolab3Bt3009:
                case DeviceType.Spirolab3Bt:
                case DeviceType.Spirolab3Wl3009:
                case DeviceType.Spirolab3Oxi:
                case DeviceType.Spirolab3Pro:
                    return new ValneviaAts2019DeviceFamily(currDevice, CommunicationType);

                case DeviceType.Spirolab3Bt3011:
                case DeviceType.Spirolab3Wl3011:
                case DeviceType.Spirolab3Bt3013:
                case DeviceType.Spirolab3Wl3013:
                    return new ValneviaSpirolabATS19(currDevice, CommunicationType);

                case DeviceType.MicroUSBModuleProtocol:
                case DeviceType.SpirodocMaster:
                case DeviceType.Spirodoc:
                case DeviceType.SpirodocMate:
                case DeviceType.Spidrolab:
                case DeviceType.Spider:
                case DeviceType.Spiroscout:
                case DeviceType.SpirodocBtPulse:
                case DeviceType.SpirodocUsbPulse:
                case DeviceType.SpirodocBtMasterPulse:
                    return new VALNEVIASpirolabPlus(currDevice, CommunicationType);

                case DeviceType.SpirolabUK:
                case DeviceType.Spirolab3UK:
                    return new ValneviaSpirolabUKDevice(currDevice, CommunicationType);

                default:
                    // Types such as `USB` or `NoDevice` land here. The resulting null parser makes
                    // the parse methods throw.
                    return null;

            }
        }

        /// <summary>
        /// Metodo privato usato per propagare all'esterno l'evento di parsing scatenato durante l'elaborazione dell'archivio con il progress delle sessioni.
        /// </summary>
        private void currDevParser_OnArchiveSessionParsed(object sender, ArchiveSessionParsedArgs e)
        {
            // Replaces the sender with this object so subscribers see the wrapper rather than the
            // family parser.
            OnArchiveSessionParsed?.Invoke(this, e);
        }

        /// <summary>
        /// Metodo privato usato per propagare all'esterno l'evento di parsing scatenato durante l'elaborazione dell'archivio.
        /// </summary>
        private void currDevParser_OnArchiveParsingComplete(object sender, ArchiveParsingCompleteArgs e)
        {
            // Also called directly from `ParseArchive` when no parser exists, so this event fires
            // on failure too.
            OnArchiveParsingComplete?.Invoke(this, e);
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Torna le informazioni relative al dispositivo disponibili dai dati provenienti dal RAC OpType2 senza MAC.
        /// </summary>
        /// <param name="deviceRawInfo"></param>
        public static DeviceInfo GetDeviceInfo(byte[] deviceRawInfo)
        {
            // With PID 0, `GetDeviceType` never takes the PID-specific branches, so buffers whose
            // type value is 1 resolve only from their protocol code.
            return GetDeviceInfo(deviceRawInfo, 0);
        }



        /// <summary>
        /// Torna le informazioni relative al dispositivo disponibili dai dati provenienti dal RAC OpType2 senza MAC.
        /// </summary>
        /// <param name="deviceRawInfo"></param>
        /// <param name="devicePID"></param>
        public static DeviceInfo GetDeviceInfo(byte[] deviceRawInfo, ushort devicePID)
        {
            // All fields not set by the branches below keep the defaults of a new `DeviceInfo`.
            DeviceInfo retDevice = new DeviceInfo();

            // These locals are shared with the local function `SetLastCalibrationDate`, which
            // reads `hhmm` and `yymmdd` as the branches leave them.
            int hhmm, yymmdd, yy, mm, dd, h, m;
            void SetLastCalibrationDate()
            {
                // A zero time or date word means no calibration is recorded, so
                // `LastCalibrationCheck` stays unset.
                if (hhmm > 0 && yymmdd > 0)
                {
                    // The date word packs the year offset in the bits above bit 8, the month in
                    // bits 5 to 8 and the day in the low 5 bits. For example, 5223 gives year 2000
                    // + 10, month (5223 & 480) / 32 = 3 and day 5223 & 31 = 7.
                    yy = 2000 + (yymmdd / 512);
                    mm = (yymmdd & 480) / 32;
                    dd = yymmdd & 31;
                    // The time word carries the hour in the high byte and the minute in the low
                    // byte. For example, 3614 gives hour 14 and minute 30.
                    h = (hhmm & 65280) / 256;
                    m = (hhmm & 255);
                    try {
                        // Out-of-range parts, such as month 0 or 13 or day 0, make the `DateTime`
                        // constructor throw. The exception is swallowed and the calibration date
                        // stays unset.
                        retDevice.LastCalibrationCheck = new DateTime(yy, mm, dd, h, m, 0);
                    } catch (Exception) {
                    }
                }
            }
            byte byte6 = 0;
            // Only the micro-device protocol value is decoded. `Ats2004` and any other protocol
            // value leave just `Protocol`, `Pid`, `BluetoothAddress` and `HasBluetooth`, which is
            // false, set.
            retDevice.Protocol = ParserUtils.GetDeviceProtocol(deviceRawInfo);
           
            switch (retDevice.Protocol)
            {
                case (byte)DeviceProtocol.ValneviaMicroDevice:
                    // The type is resolved from bytes 4 and 5, with bytes 17 and 18 and the PID
                    // refining ambiguous values, before any layout is chosen.
                    retDevice.TypeId = GetDeviceType(deviceRawInfo, devicePID);
                    switch (retDevice.TypeId)
                    {
                        case DeviceType.MicroUSBModuleProtocol:
                        case DeviceType.SpirodocMaster:
                        case DeviceType.Spirodoc:
                        case DeviceType.SpirodocMate:
                        case DeviceType.Spidrolab:
                        case DeviceType.Spider:
                        case DeviceType.Spiroscout:
                        case DeviceType.SpirodocBtPulse:
                        case DeviceType.SpirodocUsbPulse:
                        case DeviceType.SpirodocBtMasterPulse:
                        case DeviceType.Spirobank:
                        case DeviceType.SpirobankBt:
                        case DeviceType.SpirodocBt:
                        case DeviceType.SpirobankDesktop:
                        case DeviceType.SpirodocWlPulse:
                        case DeviceType.SpirodocUsb:
                        case DeviceType.USB:
                        case DeviceType.SpirodocWlMasterPulse:
                        case DeviceType.Spirobank2:
                        case DeviceType.Spirolab3Usb:
                        case DeviceType.Spirolab3Bt3011:
                        case DeviceType.Spirolab3UK:
                        case DeviceType.Spirolab3Wl:
                        case DeviceType.Spirolab3Card:
                        case DeviceType.Spirolab3Bt3009:
                        case DeviceType.Spirolab3Wl3011:
                        case DeviceType.Spirolab3Bt3013:
                        case DeviceType.Spirolab3Bt:
                        case DeviceType.Spirolab3Wl3009:
                        case DeviceType.Spirolab3Wl3013:
                        case DeviceType.Spirolab3Oxi:
                        case DeviceType.Spirolab3Pro:
                            // A high nibble of 0xF0 or 0 in the type value marks the newer family.
                            // The family is then the nibble itself and the standard is `Ats2020`.
                            // For example, a type byte of 0xF3 gives family 0xF0.
                            if (((byte)retDevice.TypeId & 0xF0) == 0xF0 || ((byte)retDevice.TypeId & 0xF0) == 0)
                            {
                                retDevice.Family = (DeviceFamily)((byte)retDevice.TypeId & 0xF0);
                                retDevice.AtsStandardSupported = AtsStandard.Ats2020;
                            }
                            else
                            {
                                // Every other listed type is treated as `Ats1987`, except
                                // `Spirobank2`, which gets the `Ats2016new` family.
                                retDevice.Family = retDevice.TypeId == DeviceType.Spirobank2 ? DeviceFamily.Ats2016new : DeviceFamily.Ats1987;
                                retDevice.AtsStandardSupported = AtsStandard.Ats1987;
                            }
                            // Firmware is taken from bytes 1 to 3 and the serial number from 11
                            // bytes starting at offset 6, as `ParserUtils` converts them.
                            retDevice.FirmwareVersion = ParserUtils.GetStringFromByteArray(deviceRawInfo, 1, 3);
                            retDevice.SerialNumber = ParserUtils.GetStringFromByteArray(deviceRawInfo, 6, 11);
                            // These three types place their fields one byte later, from byte 17
                            // on, unless the buffer is exactly 53 bytes long, in which case
                            // reading starts at byte 16.
                            if (retDevice.TypeId == DeviceType.SpirodocUsb || retDevice.TypeId == DeviceType.Spirolab3Bt || retDevice.TypeId == DeviceType.Spirolab3Oxi)
                            {
                                retDevice.HwVersion = deviceRawInfo[15];
                                int index = 17;
                                if (deviceRawInfo.Length == 53)
                                    index = 16;
                                // `index++` inside each expression reads consecutive bytes left to
                                // right. `CodProt`, `hhmm` and `yymmdd` are each two big-endian
                                // bytes following the endianness byte.
                                retDevice.Endianness = (Endianness)deviceRawInfo[index++];
                                retDevice.CodProt = deviceRawInfo[index++] * 256 + deviceRawInfo[index++];
                                hhmm = deviceRawInfo[index++] * 256 + deviceRawInfo[index++];
                                yymmdd = deviceRawInfo[index++] * 256 + deviceRawInfo[index++];
                            }
                            else
                            {
                                // The common layout has the hardware version at byte 14, the
                                // endianness at byte 16 and the big-endian protocol code at bytes
                                // 17 and 18.
                                retDevice.HwVersion = deviceRawInfo[14];
                                retDevice.Endianness = (Endianness)deviceRawInfo[16];
                                retDevice.CodProt = (int)deviceRawInfo[17] * 256 + (int)deviceRawInfo[18];
                                // This group stores the calibration time and date at bytes 51 to
                                // 54, so the buffer must hold at least 55 bytes or the indexer
                                // throws.
                                if (retDevice.TypeId == DeviceType.MicroUSBModuleProtocol ||
                                    retDevice.TypeId == DeviceType.SpirodocMaster ||
                                    retDevice.TypeId == DeviceType.SpirodocMate ||
                                    retDevice.TypeId == DeviceType.SpirodocUsbPulse ||
                                    retDevice.TypeId == DeviceType.Spirodoc ||
                                    retDevice.TypeId == DeviceType.SpirodocBtPulse ||
                                    retDevice.TypeId == DeviceType.Spidrolab ||
                                    retDevice.TypeId == DeviceType.Spider ||
                                    retDevice.TypeId == DeviceType.Spiroscout)
                                {
                                    hhmm = deviceRawInfo[51] * 256 + deviceRawInfo[52];
                                    yymmdd = deviceRawInfo[53] * 256 + deviceRawInfo[54];
                                }
                                else
                                {
                                    hhmm = deviceRawInfo[19] * 256 + deviceRawInfo[20];
                                    yymmdd = deviceRawInfo[21] * 256 + deviceRawInfo[22];
                                }
                            }
                            // Called once for either layout, after both words have been assigned.
                            SetLastCalibrationDate();
                            // For these types, byte 23 feeds the Bluetooth flag. The other listed
                            // types leave it at 0, so `HasBluetooth` ends up false for them.
                            if (retDevice.TypeId == DeviceType.SpirobankBt ||
                            retDevice.TypeId == DeviceType.Spirobank2 ||
                            retDevice.TypeId == DeviceType.MicroUSBModuleProtocol ||
                            retDevice.TypeId == DeviceType.SpirodocMaster ||
                            retDevice.TypeId == DeviceType.SpirodocMate ||
                            retDevice.TypeId == DeviceType.SpirodocUsbPulse ||
                            retDevice.TypeId == DeviceType.Spirodoc ||
                            retDevice.TypeId == DeviceType.Spirobank
                            )
                            {
                                byte6 = deviceRawInfo[23];
                            }
                            // These types also carry the graphic version, big-endian, at bytes 27
                            // and 28, so the buffer must reach index 28.
                            if (retDevice.TypeId == DeviceType.Spirolab3Bt3011 ||
                                retDevice.TypeId == DeviceType.Spirolab3Wl3013 ||
                                retDevice.TypeId == DeviceType.Spirolab3Wl3011 ||
                                retDevice.TypeId == DeviceType.Spirolab3Bt3013 ||
                                retDevice.TypeId == DeviceType.Spirolab3UK)
                            {
                                byte6 = deviceRawInfo[23];
                                retDevice.GraphicVersion = deviceRawInfo[27] * 256 + deviceRawInfo[28];
                            }
                            break;
                        case DeviceType.SpirolabPlusUSB:
                        case DeviceType.SpirolabPlusOxi:
                        case DeviceType.SpirolabUK:
                        case DeviceType.SpirolabPlusCard:
                        case DeviceType.SpirolabPlusUSBCard:
                            // This group is always `Ats2016new` with the `Ats1987` standard. Its
                            // date word is at bytes 19 and 20, and the time word follows at bytes
                            // 21 and 22, the reverse of the order used above.
                            retDevice.Family = DeviceFamily.Ats2016new;
                            retDevice.AtsStandardSupported = AtsStandard.Ats1987;
                            retDevice.FirmwareVersion = ParserUtils.GetStringFromByteArray(deviceRawInfo, 1, 3);
                            retDevice.SerialNumber = ParserUtils.GetStringFromByteArray(deviceRawInfo, 6, 11);
                            retDevice.HwVersion = deviceRawInfo[14];
                            retDevice.Endianness = (Endianness)deviceRawInfo[16];
                            retDevice.CodProt = deviceRawInfo[17] * 256 + deviceRawInfo[18];
                            yymmdd = deviceRawInfo[19] * 256 + deviceRawInfo[20];
                            hhmm = deviceRawInfo[21] * 256 + deviceRawInfo[22];
                            SetLastCalibrationDate();
                            byte6 = deviceRawInfo[23];
                            retDevice.GraphicVersion = deviceRawInfo[27] * 256 + deviceRawInfo[28];
                            break;
                        // An unrecognised type is recorded as `NoDevice`, keeping only the
                        // firmware and serial number.
                        default:
                            retDevice.FirmwareVersion = ParserUtils.GetStringFromByteArray(deviceRawInfo, 1, 3);
                            retDevice.TypeId = DeviceType.NoDevice;
                            // If byte 5 is outside the ASCII range '0' (48) to 'z' (122), the
                            // serial number starts at byte 6 with 11 bytes. Otherwise it starts at
                            // byte 5 with 10 bytes.
                            if (deviceRawInfo[5] < 48 || deviceRawInfo[5] > 122)
                                retDevice.SerialNumber = ParserUtils.GetStringFromByteArray(deviceRawInfo, 6, 11);
                            else
                                retDevice.SerialNumber = ParserUtils.GetStringFromByteArray(deviceRawInfo, 5, 10);
                            break;
                    }
                    break;
                case (byte)DeviceProtocol.Ats2004:
                    break;
            }
            // Bit index 0, as passed to `ParserUtils.IsBitSetTo1`, of the byte read above. This is
            // false whenever no branch assigned `byte6`.
            retDevice.HasBluetooth = ParserUtils.IsBitSetTo1(byte6, 0);
            retDevice.Pid = devicePID;
            retDevice.BluetoothAddress = "";
            return retDevice;
        }

        /// <summary>
        /// Interpreta le informazioni contenute in deviceRawInfo e torna lo stato del dispositivo, scegliendo il formato in base alla famiglia di strumenti.
        /// </summary>
        public static DeviceStatus GetDeviceStatus(byte[] deviceRawInfo, ushort devicePid)
        {
            // The type is resolved and reduced to its high-nibble family. Only the `ST_1costo`
            // family uses the RFID layout, and all other families use the layout without RFID.
            return (GetDeviceFamily(GetDeviceType(deviceRawInfo, devicePid)) != DeviceFamily.ST_1costo) ?
                GetDeviceStatusWithoutRfid(deviceRawInfo, devicePid) :
                GetDeviceStatusWithRfid(deviceRawInfo, devicePid);
        }

        /// <summary>
        /// Interpreta le informazioni contenute in deviceRawInfo per un device con il modulo RFID, usato per ottenere lo stato quando si attende un cambio tessera
        /// </summary>
        private static DeviceStatus GetDeviceStatusWithRfid(byte[] deviceRawInfo, ushort devicePid)
        {
            // Every value starts as false or null, so an input that matches no branch still yields
            // a complete `DeviceStatus` with those defaults.
            bool deviceEnabled = false;
            byte? percFreeMem = null;
            bool spO2Enabled = false;
            bool oxiCardPresent = false;
            bool realTimeTestsEnabled = false;
            bool isOximeterPresent = false;
            bool isSpirometerPresent = false;
            bool originalFirmware = false;
            bool isPinProtected = false;
            byte? pinAttemptsLeft = null;
            byte? batteryLevelPerc = null;
            char? letterForId = null;
            ushort? expCalFactor = null;
            ushort? inspCalFactor = null;
            List<DeviceCapability> capabilities = null;
            byte batteryLevelByte = 0;
            byte deviceAndOximeterOptionsByte = 0;

            // Fields are read only when the protocol is `Ats2004`. Any other protocol returns the
            // defaults.
            if (ParserUtils.GetDeviceProtocol(deviceRawInfo) == (byte)DeviceProtocol.Ats2004)
            {
                DeviceType deviceType = GetDeviceType(deviceRawInfo, devicePid);
                // The numeric type value must lie between 1 and 10 inclusive. Otherwise the buffer
                // is not read further and the defaults apply.
                if ((int)deviceType >= 1 && (int)deviceType <= 10)
                {
                    deviceAndOximeterOptionsByte = deviceRawInfo[13];
                    batteryLevelByte = deviceRawInfo[23];
                    originalFirmware = deviceRawInfo[24] == 0x01;
                    percFreeMem = deviceRawInfo[25];
                    batteryLevelPerc = deviceRawInfo[26];
                    isPinProtected = Convert.ToBoolean(deviceRawInfo[69]);
                    pinAttemptsLeft = deviceRawInfo[70];
                    letterForId = Convert.ToChar(deviceRawInfo[71]);

                    // Four big-endian 16-bit capability words are read at bytes 72 to 79. The loop
                    // index picks which bits of each word map to which capability. For example,
                    // with i = 2 the word comes from bytes 76 and 77.
                    capabilities = new List<DeviceCapability>();
                    for (int i = 0; i < 4; i++)
                    {
                        ushort valRfId = (ushort)((deviceRawInfo[72 + i * 2] << 8) + deviceRawInfo[72 + i * 2 + 1]);
                        switch (i)
                        {
                            case 0:
                                // Capabilities are appended in a fixed order: word 0 first, then
                                // words 1 to 3, and within each word in the order the checks
                                // appear.
                                if (BitUtility.IsBitSet(valRfId, (byte)2)) capabilities.Add(DeviceCapability.Oximeter);
                                if (BitUtility.IsBitSet(valRfId, 3)) capabilities.Add(DeviceCapability.Graphics);
                                if (BitUtility.IsBitSet(valRfId, 4)) capabilities.Add(DeviceCapability.RealTimePlot);
                                break;
                            case 1:
                                if (BitUtility.IsBitSet(valRfId, (byte)2)) capabilities.Add(DeviceCapability.O3);
                                if (BitUtility.IsBitSet(valRfId, 3)) capabilities.Add(DeviceCapability.Co);
                                break;
                            case 2:
                                if (BitUtility.IsBitSet(valRfId, (byte)0)) capabilities.Add(DeviceCapability.Lungage);
                                if (BitUtility.IsBitSet(valRfId, 5)) capabilities.Add(DeviceCapability.ForcedBtpsCorrection);
                                if (BitUtility.IsBitSet(valRfId, 6)) capabilities.Add(DeviceCapability.ManualBtpsCorrection);
                                break;
                            case 3:
                                // A single bit adds two capabilities, `Tlco` and `Kco`, together.
                                if (BitUtility.IsBitSet(valRfId, 2))
                                {
                                    capabilities.AddRange(new[] { DeviceCapability.Tlco, DeviceCapability.Kco });
                                }
                                if (BitUtility.IsBitSet(valRfId, 3)) capabilities.Add(DeviceCapability.Nitrogen);
                                break;
                        }
                    }

                    // Both calibration factors are big-endian: expiration at bytes 88 and 89,
                    // inspiration at bytes 90 and 91.
                    expCalFactor = (ushort)((deviceRawInfo[88] << 8) + deviceRawInfo[89]);
                    inspCalFactor = (ushort)((deviceRawInfo[90] << 8) + deviceRawInfo[91]);
                }
            }

            // The options byte stays 0 when nothing was read, so all four flags derived from it
            // are then false.
            deviceEnabled = Convert.ToBoolean((deviceAndOximeterOptionsByte & 1));
            spO2Enabled = Convert.ToBoolean((deviceAndOximeterOptionsByte & 4));
            oxiCardPresent = Convert.ToBoolean((deviceAndOximeterOptionsByte & 8));
            // This flag goes through `ParserUtils.IsBitSetTo1` with index 4, whereas the three
            // lines above use masks 1, 4 and 8.
            realTimeTestsEnabled = ParserUtils.IsBitSetTo1(deviceAndOximeterOptionsByte, 4);
            // Bits 1 and 2 of byte 23 report whether an oximeter and a spirometer are present.
            // Both are false when the byte was not read.
            isOximeterPresent = ParserUtils.IsBitSetTo1(batteryLevelByte, 1);
            isSpirometerPresent = ParserUtils.IsBitSetTo1(batteryLevelByte, 2);
            var deviceStatus = new DeviceStatus
            {
                IsDeviceEnabled = deviceEnabled,
                SpO2Enabled = spO2Enabled,
                OxiCardOnBoard = oxiCardPresent,
                RealTimeTestsEnabled = realTimeTestsEnabled,
                IsOximeterPresent = isOximeterPresent,
                IsSpirometerPresent = isSpirometerPresent,
                IsFirmwareOriginal = originalFirmware,
                PercentageOfFreeMemory = percFreeMem,
                IsPinProtected = isPinProtected,
                PinAttemptsLeft = pinAttemptsLeft,
                BatteryLevel = batteryLevelPerc,
                LetterForId = letterForId,
                ExpirationCalibrationFactor = expCalFactor,
                InspirationCalibrationFactor = inspCalFactor,
                Capabilities = capabilities
            };
            return deviceStatus;
        }

        private static DeviceType GetDeviceType(byte[] deviceRawInfo, ushort devicePid)
        {
            // The type value is big-endian across bytes 4 and 5. Bytes 17 and 18 give a protocol
            // code, so the buffer must hold at least 19 bytes.
            int deviceTypeValue = deviceRawInfo[4] * 256 + deviceRawInfo[5];
            DeviceType deviceType = (DeviceType)deviceTypeValue;
            int deviceProtValue = deviceRawInfo[17] * 256 + deviceRawInfo[18];
            // Type value 1 is refined. PID 0xA0 wins outright. Otherwise protocol code 1 or 11
            // selects the type, and any other code keeps (DeviceType)1.
            if (deviceTypeValue == 1)
            { // Il solo MIP può non essere sufficiente
                if (devicePid == 0xA0)
                {
                    deviceType = DeviceType.MicroUSBModuleProtocol;
                }
                else
                {
                    if (deviceProtValue == 1)
                    {
                        deviceType = DeviceType.SpirodocMaster;
                    }
                    if (deviceProtValue == 11)
                    {
                        deviceType = DeviceType.SpirodocBtMasterPulse;
                    }
                }
            }
            // Type value 3 is refined by PID and protocol code. Each `if` is independent, so the
            // last match wins. For example, PID 0xB0 with code 13 ends at `SpirodocUsbPulse`.
            if (deviceTypeValue == 3)
            { // Il solo MIP può non essere sufficiente
                if (devicePid == 0xB0)
                {
                    if (deviceProtValue == 1 || deviceProtValue == 2)
                    {
                        deviceType = DeviceType.Spirodoc;
                    }
                    if (deviceProtValue == 3)
                    {
                        deviceType = DeviceType.SpirodocMate;
                    }
                    if (deviceProtValue == 11)
                    {
                        deviceType = DeviceType.SpirodocBtPulse;
                    }
                    // Codes 11 and 12 resolve to the same type.
                    if (deviceProtValue == 12)
                    {
                        deviceType = DeviceType.SpirodocBtPulse;
                    }
                    if (deviceProtValue == 13)
                    {
                        deviceType = DeviceType.SpirodocUsbPulse;
                    }
                }
                // PID 0xC2 decides the type without looking at the protocol code.
                if (devicePid == 0xC2)
                {
                    deviceType = DeviceType.Spidrolab;
                }
                // With PID 0xC3, codes 1 or 2 select one type and 11 or 12 another. Any other code
                // keeps (DeviceType)3.
                if (devicePid == 0xC3)
                { // Spider
                    if (deviceProtValue == 1 || deviceProtValue == 2)
                    {
                        deviceType = DeviceType.Spider;
                    }
                    else if (deviceProtValue == 11 || deviceProtValue == 12)
                    {
                        deviceType = DeviceType.Spiroscout;
                    }
                }
            }
            // Type values other than 1 and 3 are returned unchanged as a direct cast of the two
            // bytes.
            return deviceType;
        }

        /// <summary>
        /// The PID is cast directly to `DeviceType`, so the result is the high nibble of the PID's
        /// low byte.
        /// </summary>
        public static DeviceFamily TryToGetDeviceFamily(ushort pid)
        {
            return GetDeviceFamily((DeviceType)pid);
        }
        private static DeviceFamily GetDeviceFamily(DeviceType typeId)
        {
            // The cast to byte keeps only the low 8 bits of the type value, and the mask keeps its
            // high nibble. For example, 0x01F2 gives 0xF0, and any value below 16 gives family 0.
            return (DeviceFamily)((byte)typeId & 0xF0);
        }

        /// <summary>
        /// Interpreta le informazioni contenute in deviceRawInfo per un device senza il modulo RFID, usato per ottenere lo stato a runtime nelle normali operazioni
        /// </summary>
        private static DeviceStatus GetDeviceStatusWithoutRfid(byte[] deviceRawInfo, ushort devicePid)
        {
            // Same defaults as the RFID variant. Protocols or types outside the branches below
            // produce an all-default status.
            bool deviceEnabled = false;
            byte? percFreeMem = null;
            bool spO2Enabled = false;
            bool oxiCardPresent = false;
            bool realTimeTestsEnabled = false;
            bool isOximeterPresent = false;
            bool isSpirometerPresent = false;
            bool originalFirmware = false;
            bool isPinProtected = false;
            byte? pinAttemptsLeft = null;
            byte? batteryLevelPerc = null;
            char? letterForId = null;
            ushort? expCalFactor = null;
            ushort? inspCalFactor = null;
            List<DeviceCapability> capabilities = null;
            byte deviceAndOximeterOptionsByte = 0;
            byte insAndSpir = 0;
            // Only the micro-device protocol is decoded. `Ats2004` and other values fall through
            // to the defaults.
            var deviceProtocol = ParserUtils.GetDeviceProtocol(deviceRawInfo);
            switch (deviceProtocol)
            {
                case (byte)DeviceProtocol.ValneviaMicroDevice:
                    DeviceType deviceType = GetDeviceType(deviceRawInfo, devicePid);
                    switch (deviceType)
                    {
                        case DeviceType.Spirobank:
                        case DeviceType.SpirobankBt:
                        case DeviceType.SpirodocBt:
                        case DeviceType.SpirobankDesktop:
                        case DeviceType.SpirodocWlPulse:
                        case DeviceType.SpirodocUsb:
                        case DeviceType.USB:
                        case DeviceType.SpirodocWlMasterPulse:
                        case DeviceType.Spirobank2:
                        case DeviceType.Spirolab3Usb:
                        case DeviceType.Spirolab3Bt3011:
                        case DeviceType.Spirolab3UK:
                        case DeviceType.Spirolab3Wl:
                        case DeviceType.Spirolab3Card:
                        case DeviceType.Spirolab3Bt3009:
                        case DeviceType.Spirolab3Wl3011:
                        case DeviceType.Spirolab3Bt3013:
                        case DeviceType.Spirolab3Bt:
                        case DeviceType.Spirolab3Wl3009:
                        case DeviceType.Spirolab3Wl3013:
                        case DeviceType.Spirolab3Oxi:
                        case DeviceType.Spirolab3Pro:
                            // The firmware string is kept only for the pressure, temperature and
                            // humidity capability check further down.
                            string fwVersion = ParserUtils.GetStringFromByteArray(deviceRawInfo, 1, 3);
                            deviceAndOximeterOptionsByte = deviceRawInfo[13];
                            // Only these types report the instrument byte at 23 and the
                            // original-firmware flag at byte 24. The others leave them false.
                            if (deviceType == DeviceType.SpirobankBt || deviceType == DeviceType.Spirobank2 || deviceType == DeviceType.Spirobank ||
                                deviceType == DeviceType.Spirolab3Bt3011 || deviceType == DeviceType.Spirolab3Wl3013 ||
                                deviceType == DeviceType.Spirolab3Wl3011 || deviceType == DeviceType.Spirolab3Bt3013)
                            {
                                insAndSpir = deviceRawInfo[23];
                                originalFirmware = deviceRawInfo[24] == 0x01;
                            }
                            // PIN data for this type sits at bytes 25 and 26. If the type also had
                            // high nibble 0xF0, the block below would overwrite them from bytes 30
                            // and 31.
                            if (deviceType == DeviceType.Spirobank)
                            {
                                isPinProtected = Convert.ToBoolean(deviceRawInfo[25]);
                                pinAttemptsLeft = deviceRawInfo[26];
                            }

                            //DIVIDER TESTEROSSA
                            if (((byte)deviceType & 0xF0) == 0xF0)
                            {

                                // For types whose high nibble is 0xF0, bytes 25 and 26 are free
                                // memory and battery, and the PIN data moves to bytes 30 to 32.
                                percFreeMem = deviceRawInfo[25];
                                batteryLevelPerc = deviceRawInfo[26];

                                isPinProtected = Convert.ToBoolean(deviceRawInfo[30]);
                                pinAttemptsLeft = deviceRawInfo[31];
                                letterForId = Convert.ToChar(deviceRawInfo[32]);

                                capabilities = new List<DeviceCapability>();
                                for (int i = 0; i < 4; i++)
                                {
                                    // The same four capability words as in the RFID layout, here
                                    // at bytes 33 to 40. The bit meanings per word are identical.
                                    ushort valRfId = (ushort)((deviceRawInfo[33 + i * 2] << 8) + deviceRawInfo[33 + i * 2 + 1]);
                                    switch (i)
                                    {

                                        case 0:
                                            if (BitUtility.IsBitSet(valRfId, (byte)2)) capabilities.Add(DeviceCapability.Oximeter);
                                            if (BitUtility.IsBitSet(valRfId, 3)) capabilities.Add(DeviceCapability.Graphics);
                                            if (BitUtility.IsBitSet(valRfId, 4)) capabilities.Add(DeviceCapability.RealTimePlot);
                                            break;
                                        case 1:
                                            if (BitUtility.IsBitSet(valRfId, (byte)2)) capabilities.Add(DeviceCapability.O3);
                                            if (BitUtility.IsBitSet(valRfId, 3)) capabilities.Add(DeviceCapability.Co);
                                            break;
                                        case 2:
                                            if (BitUtility.IsBitSet(valRfId, (byte)0)) capabilities.Add(DeviceCapability.Lungage);
                                            if (BitUtility.IsBitSet(valRfId, 5)) capabilities.Add(DeviceCapability.ForcedBtpsCorrection);
                                            if (BitUtility.IsBitSet(valRfId, 6)) capabilities.Add(DeviceCapability.ManualBtpsCorrection);
                                            break;

                                        case 3:
                                            if (BitUtility.IsBitSet(valRfId, 2))
                                            {
                                                capabilities.AddRange(new[] { DeviceCapability.Tlco, DeviceCapability.Kco });
                                            }
                                            if (BitUtility.IsBitSet(valRfId, 3)) capabilities.Add(DeviceCapability.Nitrogen);
                                            break;
                                    }
                                }

                                // Added after the four words, so it is always last in the list
                                // when present. Whether it applies depends on both the type and
                                // the firmware string.
                                if (ParserUtils.HasPressureTemperatureHumidityCapabilities(deviceType, fwVersion))
                                    capabilities.Add(DeviceCapability.PressureTemperatureHumidity);

                                //Valori Testerossa - Calibration Factor ats2020
                                expCalFactor = (ushort)((deviceRawInfo[49] << 8) + deviceRawInfo[50]);
                                // Both factors are big-endian, at bytes 49 and 50 and at 51 and
                                // 52, so the buffer must hold at least 53 bytes on this path.
                                inspCalFactor = (ushort)((deviceRawInfo[51] << 8) + deviceRawInfo[52]);
                            }
                            break;
                        case DeviceType.SpirolabPlusUSB:
                        case DeviceType.SpirolabPlusOxi:
                        case DeviceType.SpirolabUK:
                        case DeviceType.SpirolabPlusCard:
                        case DeviceType.SpirolabPlusUSBCard:
                            // This group has a layout of its own: free memory at byte 26, battery
                            // at byte 29 and PIN data at bytes 31 and 32. Capabilities, ID letter
                            // and calibration factors stay null.
                            deviceAndOximeterOptionsByte = deviceRawInfo[13];
                            insAndSpir = deviceRawInfo[23];
                            originalFirmware = deviceRawInfo[24] == 0x01;
                            percFreeMem = deviceRawInfo[26];
                            batteryLevelPerc = deviceRawInfo[29];
                            isPinProtected = Convert.ToBoolean(deviceRawInfo[31]);
                            pinAttemptsLeft = deviceRawInfo[32];
                            break;
                        // Any other resolved type reads nothing, so the flags below come out
                        // false.
                        default:
                            break;
                    }
                    break;
                case (byte)DeviceProtocol.Ats2004:
                    break;
            }
            // These flags decode exactly as in the RFID variant, from whichever options and
            // instrument bytes were read.
            deviceEnabled = Convert.ToBoolean((deviceAndOximeterOptionsByte & 1));
            spO2Enabled = Convert.ToBoolean((deviceAndOximeterOptionsByte & 4));
            oxiCardPresent = Convert.ToBoolean((deviceAndOximeterOptionsByte & 8));
            realTimeTestsEnabled = ParserUtils.IsBitSetTo1(deviceAndOximeterOptionsByte, 4);
            isOximeterPresent = ParserUtils.IsBitSetTo1(insAndSpir, 1);
            isSpirometerPresent = ParserUtils.IsBitSetTo1(insAndSpir, 2);
            var deviceStatus = new DeviceStatus
            {
                IsDeviceEnabled = deviceEnabled,
                SpO2Enabled = spO2Enabled,
                OxiCardOnBoard = oxiCardPresent,
                RealTimeTestsEnabled = realTimeTestsEnabled,
                IsOximeterPresent = isOximeterPresent,
                IsSpirometerPresent = isSpirometerPresent,
                IsFirmwareOriginal = originalFirmware,
                PercentageOfFreeMemory = percFreeMem,
                IsPinProtected = isPinProtected,
                PinAttemptsLeft = pinAttemptsLeft,
                BatteryLevel = batteryLevelPerc,
                LetterForId = letterForId,
                ExpirationCalibrationFactor = expCalFactor,
                InspirationCalibrationFactor = inspCalFactor,
                Capabilities = capabilities
            };
            return deviceStatus;
        }
        
        /// <summary>
        /// Converte l'elenco dei pazienti selezionati in un'area di n righe da 102 byte, una per paziente nell'ordine di selezione.
        /// </summary>
        /// <param name="configuration"></param>
        public static byte[] ConvertPatientsToWorkingListArea(WorkingListUploadingConfiguration configuration)
        {
            // Each patient takes 102 bytes: code 32, first name 28, last name 28, day 1, month 1,
            // year 2, height 2, weight 2, gender 1, ethnicity 1, predicted-values provider 1,
            // padding 3. No patients yields an empty array.
            var area = new byte[configuration.Patients.Count * 102]; int currentIndex = 0;
            void AddUnicodeArea(string str, int bytesToWrite)
            {
                // Composing to form C merges base letters and combining marks where possible, so
                // fewer characters are cut by truncation. A null string throws at this call.
                str = str.Normalize(NormalizationForm.FormC);
                var encoded = new List<byte>(); // We need something dynamic since we have surrogate pairs
                // The field holds two bytes per character, so at most `bytesToWrite / 2`
                // characters are kept. For example, a 20-character first name is cut to 14.
                if (str.Length > bytesToWrite / 2) str = str.Substring(0, bytesToWrite / 2); // Truncate
                for (int j = 0; j < str.Length; j++)
                {
                    // A surrogate pair becomes two zero bytes, and `j` skips its second half, so
                    // each non-BMP character takes one 2-byte slot.
                    if (char.GetUnicodeCategory(str[j]) == UnicodeCategory.Surrogate)
                    {
                        encoded.AddRange(new byte[2]);
                        j += 1;
                    }
                    else encoded.AddRange(ParserUtils.GetBytesForSize(str[j], 2));
                }
                // The area is freshly allocated, so a field shorter than its slot leaves zero
                // bytes after the text.
                Array.Copy(encoded.Take(bytesToWrite).ToArray(), 0, area, currentIndex, encoded.Count);
                // The index advances by the full slot size whatever the text length, which keeps
                // every field at a fixed offset.
                currentIndex += bytesToWrite;
            }
            void AddIntArea(int value)
            {
                // Day and month are single bytes, while year, height and weight go through this
                // 2-byte helper, in the order `ParserUtils.GetBytesForSize` produces them.
                var bytes = ParserUtils.GetBytesForSize(value, 2);
                Array.Copy(bytes, 0, area, currentIndex, bytes.Length); currentIndex += 2;
            }
            foreach (Patient pat in configuration.Patients)
            {
                AddUnicodeArea(pat.Code, 32); AddUnicodeArea(pat.FirstName, 28); AddUnicodeArea(pat.LastName, 28);
                area[currentIndex++] = (byte)pat.DateOfBirth.Day; area[currentIndex++] = (byte)pat.DateOfBirth.Month;
                // Height and weight are stored in tenths, with the fraction beyond one decimal
                // dropped by the int cast. For example, 172.56 becomes 1725.
                AddIntArea(pat.DateOfBirth.Year); AddIntArea((int)(pat.Height * 10)); AddIntArea((int)(pat.Weight * 10));
                // Gender is written as the ASCII letter 'M' for male and 'F' for any other value,
                // and ethnicity as the enum's numeric value cast to a byte.
                area[currentIndex++] = (byte)(pat.Gender == GenderCode.Male ? 'M' : 'F'); area[currentIndex++] = (byte)pat.Ethnicity;
                area[currentIndex++] = (byte)configuration.PredictedValuesProvider;
                // The provider byte comes from the configuration, so every patient carries the
                // same value. The three padding bytes stay zero.
                currentIndex += 3;
            }

            return area;
        }

        /// <summary>
        /// Tries to recover patients from the working list area. Fields which cannot be recovered will be set to default values
        /// </summary>
        /// <param name="area">The archive chunk with the working list area</param>
        /// <returns>A list of completely or partially recovered patients</returns>
        public static List<Patient> ConvertWorkingListAreaToPatients(byte[] area)
        {
            // Records are read as 86 bytes each, and trailing bytes short of a whole record are
            // ignored. For example, 200 bytes give 2 records.
            int numPatients = area.Length / 86;
            int currentIndex = 0;
            // Reads one 36-byte name slot as 2-byte characters with the first byte as the high
            // byte. On a little-endian machine the pair is swapped before `BitConverter.ToChar`,
            // so the result does not depend on the host byte order.
            string GetStringFromBytes()
            {
                var retVal = new StringBuilder();
                bool isLittleEndian = System.BitConverter.IsLittleEndian;
                for (int j = 0; j < 36; j += 2)
                {
                    // Reading stops at the first 0x0000 character, yet the index below still moves
                    // a full 36 bytes.
                    if (area[currentIndex + j] == 0 && area[currentIndex + j + 1] == 0)
                        break; // Stop at the first groups of 2 zero bytes, should be enough to terminate the string
                    var bytes = isLittleEndian ? new byte[] { area[currentIndex + j + 1], area[currentIndex + j] } :
                        new byte[] { area[currentIndex + j], area[currentIndex + j + 1] };
                    retVal.Append(System.BitConverter.ToChar(bytes, 0));
                }
                // Advancing by the full slot keeps the next field aligned even when the name ended
                // early.
                currentIndex += 36; // Must be accounted
                return retVal.ToString();
            }

            var retVal = new List<Patient>();
            for (int i = 0; i < numPatients; i++)
            {
                // The first record that is entirely zero ends the list, so later records are never
                // read even if they hold data.
                if (!area.Skip(currentIndex).Take(86).Any(b => b != 0)) break;
                // Object initializers run in written order, so the first name is read before the
                // last name from consecutive slots.
                var currPatient = new Patient { FirstName = GetStringFromBytes(), LastName = GetStringFromBytes() };
                // Record layout after the names: day at byte 72, month at 73, year at 74 and 75,
                // height at 76 and 77, weight at 78 and 79, gender at 80 and ethnicity at 81.
                byte day = area[currentIndex++], month = area[currentIndex++];
                int year = ParserUtils.GetIntFromBytes(area.Skip(currentIndex).Take(2).ToArray()); currentIndex += 2;
                // An invalid combination, such as month 0 or day 31 in a 30-day month, leaves
                // `default(DateTime)` instead of failing the whole record.
                try { currPatient.DateOfBirth = new DateTime(year, month, day); }
                catch { currPatient.DateOfBirth = default(DateTime); }
                // Height and weight are stored in tenths, so a stored 1725 gives 172.5.
                currPatient.Height = ParserUtils.GetIntFromBytes(area.Skip(currentIndex).Take(2).ToArray()) / 10.0;
                currentIndex += 2;
                currPatient.Weight = ParserUtils.GetIntFromBytes(area.Skip(currentIndex).Take(2).ToArray()) / 10.0;
                currentIndex += 2;
                // Only the letter 'M' means male. Any other byte, including 0, becomes female.
                currPatient.Gender = area[currentIndex] == 'M' ? GenderCode.Male : GenderCode.Female;
                // The pre-increment moves to byte 81 for ethnicity. The following `+= 5` then
                // lands on byte 86, the start of the next record.
                currPatient.Ethnicity = (EthnicCode)area[++currentIndex];
                currentIndex += 5;
                retVal.Add(currPatient);
            }

            // The list may hold fewer entries than `numPatients` when a zero record cut the loop
            // short.
            return retVal;
        }


        #endregion

    }
}

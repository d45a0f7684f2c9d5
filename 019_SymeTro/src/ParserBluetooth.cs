/*
 * Turns Bluetooth Low Energy payloads from spirometers and oximeters into device descriptions,
 * status flags, test trials and calibrations. GetDeviceInfo and GetDeviceStatus are static and
 * read a raw info block. They first correct its type byte from the advertised device name through
 * GetDeviceTypeFromSerialNumberIdentifier, so both accept the same corrected types. An instance
 * picks a family parser once, in its constructor, through getCurrParser. The Parse methods pass
 * bytes to that parser and throw DeviceProtocolNotFoundException when there is none. ParseArchive
 * subscribes to the family parser's archive events so they are raised again from this object.
 */
using System;
using System.Collections.Generic;
using BradeRio;

namespace SymeTro
{
    /// <summary>
    /// Parser for devices reached over Bluetooth Low Energy, built on the shared ParserBase.
    /// </summary>
    public class ParserBluetooth : ParserBase
    {
        /// <summary>
        /// Device description chosen in the constructor; getCurrParser uses its TypeId to pick the
        /// family parser.
        /// </summary>
        public BradeRio.DeviceInfo CurrentDevice { get; }

        #region KFSBluetooth
        /// <summary>
        /// Reports Bluetooth Low Energy as the transport for this parser.
        /// </summary>
        protected override CommunicationType CommunicationType
        {
            get { return CommunicationType.BluetoothLowEnergy; }
        }
        private string _connectedDeviceName;
        /// <summary>
        /// Family parser that does the byte-level work. It is null when the device type is not one
        /// that getCurrParser knows, and every instance Parse method then throws.
        /// </summary>
        private IDeviceFamily _currDevParser;
        public event EventHandler<ArchiveSessionParsedArgs> OnArchiveSessionParsed;
        public event EventHandler<ArchiveParsingCompleteArgs> OnArchiveParsingComplete;
        private DeviceInfo _currentDeviceInfo { get; }
        private Patient _currentPatient { get; set; }
        public event EventHandler<ArchiveParsingCompleteArgs> OnArchiveEmpty;

        /// <summary>
        /// Builds a minimal device description from the type alone, with endianness marked Unknown,
        /// then picks the family parser for that type.
        /// </summary>
        public ParserBluetooth(DeviceType currDevType) : base(currDevType)
        {
            this.CurrentDevice = new DeviceInfo();
            this.CurrentDevice.Endianness = Endianness.Unknown;
            this.CurrentDevice.TypeId = currDevType;
            this._currDevParser = getCurrParser(this.CurrentDevice);
        }

        /// <summary>
        /// Uses the caller's device description as it is and picks the family parser from its
        /// TypeId.
        /// </summary>
        public ParserBluetooth(BradeRio.DeviceInfo deviceInfo) : base(deviceInfo)
        {
            this.CurrentDevice = deviceInfo;
            this._currDevParser = getCurrParser(deviceInfo);
        }

        /// <summary>
        /// Reads a raw info block whose layout depends on its length: 13, 32 or 36 bytes. Any other
        /// length leaves only Pid and the Bluetooth address set. Byte 0 is never read.
        /// </summary>
        private DeviceInfo getDeviceBluetooth(byte[] deviceRawInfo, string btAddress)
        {
            DeviceInfo currDevice = new DeviceInfo();
            int length = deviceRawInfo.Length;
            currDevice.Pid = 0;
            currDevice.BluetoothAddress = btAddress;
            switch (length)
            {
                case 13:
                    // Each byte is written as a decimal number and the results are joined. For
                    // example, bytes 2, 0, 14 give "2014".
                    currDevice.FirmwareVersion = Convert.ToString(deviceRawInfo[1]) + Convert.ToString(deviceRawInfo[2]) + Convert.ToString(deviceRawInfo[3]);
                    currDevice.TypeId = (DeviceType)deviceRawInfo[4]; // device type
                    currDevice.SerialNumber = Convert.ToString(deviceRawInfo[5]) + Convert.ToString(deviceRawInfo[6]) + Convert.ToString(deviceRawInfo[7]) + Convert.ToString(deviceRawInfo[8]) + Convert.ToString(deviceRawInfo[9].ToString() + Convert.ToString(deviceRawInfo[10]));
                    currDevice.Endianness = Endianness.BigEndian;
                    break;
                case 32:
                    currDevice.FirmwareVersion = Convert.ToString(deviceRawInfo[1]) + Convert.ToString(deviceRawInfo[2]) + Convert.ToString(deviceRawInfo[3]);
                    // Two-byte type, high byte first. For example, bytes 0x01 and 0x02 give
                    // 1*256+2 = 258.
                    currDevice.TypeId = (DeviceType)(deviceRawInfo[4] * 256 + deviceRawInfo[5]); // device type
                    currDevice.SerialNumber = Convert.ToString(deviceRawInfo[6]) + Convert.ToString(deviceRawInfo[7]) + Convert.ToString(deviceRawInfo[8]) + Convert.ToString(deviceRawInfo[9]) + Convert.ToString(deviceRawInfo[10].ToString() + Convert.ToString(deviceRawInfo[11]));
                    currDevice.HwVersion = deviceRawInfo[14];
                    currDevice.Endianness = (Endianness)deviceRawInfo[15];
                    currDevice.CodProt = deviceRawInfo[16] * 256 + deviceRawInfo[17];
                    break;
                case 36:
                    currDevice.FirmwareVersion = Convert.ToString(deviceRawInfo[1]) + Convert.ToString(deviceRawInfo[2]) + Convert.ToString(deviceRawInfo[3]);
                    currDevice.TypeId = (DeviceType)(deviceRawInfo[4] * 256 + deviceRawInfo[5]); // device type
                    currDevice.SerialNumber = Convert.ToString(deviceRawInfo[6]) + Convert.ToString(deviceRawInfo[7]) + Convert.ToString(deviceRawInfo[8]) + Convert.ToString(deviceRawInfo[9]) + Convert.ToString(deviceRawInfo[10].ToString() + Convert.ToString(deviceRawInfo[11]));
                    currDevice.HwVersion = deviceRawInfo[14];
                    currDevice.Endianness = (Endianness)deviceRawInfo[15];
                    currDevice.CodProt = deviceRawInfo[16] * 256 + deviceRawInfo[17];
                    // The 36-byte layout has everything in the 32-byte layout plus a two-byte
                    // graphic version in bytes 26 and 27.
                    currDevice.GraphicVersion = deviceRawInfo[26] * 256 + deviceRawInfo[27];
                    break;
            }
            return currDevice;
        }

        /// <summary>
        /// Hands the result bytes and curve bytes to the family parser and returns its trial. The
        /// TrialSpiro created first is replaced by that result.
        /// </summary>
        public TrialSpiro ParseRealTimeSpirometry(byte[] realTimeTestResult, byte[] realTimeCurvePoints, TestType testType)
        {
            TrialSpiro newTrial = new  BradeRio.TrialSpiro();

            if (_currDevParser != null)
            {
               newTrial = this._currDevParser.ParseSpirometryTest(realTimeTestResult, realTimeCurvePoints, testType);
            }
            else
            {
                throw new DeviceProtocolNotFoundException();
            }

            return newTrial;
        }

        /// <summary>
        /// The family parser computes the calibration from the raw bytes and range thresholds. The
        /// correction percentages passed in are then copied onto the result unchanged.
        /// </summary>
        public Calibration ParseCalibration(byte[] realTimeTestResults, byte[] realTimeCurvePoints, Dictionary<CalibrationRange, double[]> rangeTresholds, float formerExpirationDeviceCorrection_perc, float formerInspirationDeviceCorrection_perc, float expirationCorrection_percent, float inspirationCorrection_percent, int syringeVolume_cL)
        {

            if (_currDevParser != null)
            {
                Calibration result = _currDevParser.ParseCalibration(realTimeTestResults, realTimeCurvePoints, rangeTresholds);

                result.FormerDeviceExpirationError = formerExpirationDeviceCorrection_perc;
                result.FormerDeviceInspirationError = formerInspirationDeviceCorrection_perc;
                result.ExpirationError = expirationCorrection_percent;
                result.InspirationError = inspirationCorrection_percent;
                // Centilitres to litres with integer division, so 300 gives 3 and 350 also gives
                // 3.
                result.SyringeVolume = syringeVolume_cL / 100;

                return result;

            }
            else
            {
                throw new DeviceProtocolNotFoundException();
            }
        }

        /// <summary>
        /// Builds a device description from a BLE info block. The type comes from byte 1 and is
        /// corrected by the device name, using byte 24 as the protocol code. Types outside the two
        /// switch groups give null, including QRK_OX and SECU_TEST, which the name mapping can
        /// produce.
        /// </summary>
        public static DeviceInfo GetDeviceInfo(byte[] deviceRawInfo , string bluetoothAddress, string deviceName)
        {
            DeviceInfo newDevice = new DeviceInfo();
            int deviceInfoLength = deviceRawInfo.Length;
            int year = 0,
            day = 0,
            month = 0,
            hour = 0,
            minute = 0,
            second = 0;
            newDevice.Protocol = ParserUtils.GetBleDeviceProtocol(deviceRawInfo);
            newDevice.TypeId = GetDeviceTypeFromSerialNumberIdentifier((DeviceType)deviceRawInfo[1], deviceRawInfo[24], deviceName);

            switch (newDevice.TypeId)
            {
                case DeviceType.QRK:
                case DeviceType.SPIROLAB:
                case DeviceType.ATPD:
                case DeviceType.ATS:
                case DeviceType.SAFETYCHECK:
                case DeviceType.KFS_SPIROLAB:
                case DeviceType.KFS_SPIROBANK:
                case DeviceType.KFS_SPIROBANKGP:
                    // The five older types are marked VALNEVIA and the three KFS types KFS; both
                    // groups share the same standard, endianness and protocol-code byte.
                    if (newDevice.TypeId == DeviceType.QRK || newDevice.TypeId == DeviceType.SAFETYCHECK || newDevice.TypeId == DeviceType.SPIROLAB || newDevice.TypeId == DeviceType.ATS || newDevice.TypeId == DeviceType.ATPD)
                    {
                        newDevice.Family = DeviceFamily.VALNEVIA;
                        newDevice.AtsStandardSupported = AtsStandard.StandardEur;
                        newDevice.Endianness = Endianness.BigEndian;
                        newDevice.CodProt = deviceRawInfo[24];
                    }
                    else
                    {
                        newDevice.Family = DeviceFamily.KFS;
                        newDevice.AtsStandardSupported = AtsStandard.StandardEur;
                        newDevice.Endianness = Endianness.BigEndian;
                        newDevice.CodProt = deviceRawInfo[24];
                    }
                    newDevice.SerialNumber = ParserUtils.GetStringFromByteArray(deviceRawInfo, 5, 10);
                    newDevice.HwVersion = deviceRawInfo[11];
                    // For KFS_SPIROLAB, bytes 2 to 4 are stored as the Bluetooth module version
                    // rather than the firmware version.
                    if (newDevice.TypeId == DeviceType.KFS_SPIROLAB)
                    {
                        newDevice.BluetoothModuleVersion = ParserUtils.GetStringFromByteArray(deviceRawInfo, 2, 4);
                    }
                    else
                    {
                        newDevice.FirmwareVersion = ParserUtils.GetStringFromByteArray(deviceRawInfo, 2, 4);
                    }
                    hour = deviceRawInfo[13];
                    minute = deviceRawInfo[14];
                    second = deviceRawInfo[15];
                    day = deviceRawInfo[16];
                    month = deviceRawInfo[17];
                    // The year is two bytes, high byte first. For example, 0x07 and 0xE8 give
                    // 7*256+232 = 2024.
                    year = deviceRawInfo[18] * 256 + deviceRawInfo[19];
                    // DateTime throws on impossible values, such as month 0 from a device that
                    // never stored a check. The exception is swallowed, so LastCalibrationCheck
                    // stays unset instead of failing the whole read.
                    try
                    {
                        newDevice.LastCalibrationCheck = new DateTime(year, month, day, hour, minute, second);
                    }
                    catch (Exception)
                    {

                    }
                    break;
                case DeviceType.OXIMETER:
                    newDevice.Family = DeviceFamily.OXI;
                    newDevice.AtsStandardSupported = AtsStandard.StandardUsa;
                    newDevice.HwVersion = deviceRawInfo[11];
                    newDevice.Endianness = Endianness.BigEndian;
                    // Oximeters carry no protocol code here, so CodProt is fixed at 0 and byte 24
                    // is used only to correct the type.
                    newDevice.CodProt = 0;
                    newDevice.FirmwareVersion = ParserUtils.GetStringFromByteArray(deviceRawInfo, 2, 4);
                    newDevice.SerialNumber = ParserUtils.GetStringFromByteArray(deviceRawInfo, 5, 10);
                    hour = deviceRawInfo[13];
                    minute = deviceRawInfo[14];
                    second = deviceRawInfo[15];
                    day = deviceRawInfo[16];
                    month = deviceRawInfo[17];
                    year = deviceRawInfo[18] * 256 + deviceRawInfo[19];
                    try
                    {
                        newDevice.LastCalibrationCheck = new DateTime(year, month, day, hour, minute, second);
                    }
                    catch (Exception)
                    {

                    }
                    break;
                default:
                    return null;
            }

            // Reached only by the accepted types, which all came over Bluetooth.
            newDevice.HasBluetooth = true;
            newDevice.BluetoothAddress = bluetoothAddress;

            return newDevice;
        }

        /// <summary>
        /// Replaces the type byte when the device name starts with a known prefix; unmatched names
        /// return the type unchanged. deviceName must not be null, since StartsWith is called on
        /// it.
        /// </summary>
        private static DeviceType GetDeviceTypeFromSerialNumberIdentifier(DeviceType deviceType, int codProt, string deviceName)
    {
            if (deviceName.StartsWith("LB-014-0A."))
            {
                // Under this prefix, protocol codes 11 and 12 mean ATS and every other code means
                // ATPD.
                if (codProt == 11 || codProt == 12)
                {
                    deviceType = DeviceType.ATS;
                }
                else
                {
                    deviceType = DeviceType.ATPD;
                }
            }
            else if (deviceName.StartsWith("LB-014-0B."))
            {
                deviceType = DeviceType.SPIROLAB;
            }
            else if (deviceName.StartsWith("BK-014-0A."))
            {
                // Under this prefix the protocol code picks the variant, and unknown codes fall
                // back to QRK.
                switch (codProt)
                {
                    case 1:
                    case 2:
                        deviceType = DeviceType.QRK;
                        break;
                    case 3:
                        deviceType = DeviceType.QRK_OX;
                        break;
                    case 11:
                    case 12:
                        deviceType = DeviceType.SAFETYCHECK;
                        break;
                    case 13:
                        deviceType = DeviceType.SECU_TEST;
                        break;
                    default:
                        deviceType = DeviceType.QRK;
                        break;
                }
            }
            else if (deviceName.StartsWith("BK-016-0U."))
            {
                deviceType = DeviceType.KFS_SPIROBANKGP;
            }
            return deviceType;
        }

        /// <summary>
        /// Passes the oximetry bytes to the family parser and returns its trial; it throws when
        /// there is no family parser.
        /// </summary>
        public TrialOxi ParseOximetryTest(byte[] realTimeTestResult, byte[] realTimeCurvePoints)
        {
            TrialOxi newTrial = new TrialOxi();

            if (_currDevParser != null)
            {
                newTrial = this._currDevParser.ParseOximetryTest(realTimeTestResult, realTimeCurvePoints);
            }
            else
            {
                throw new DeviceProtocolNotFoundException();
            }

            return newTrial;
        }

        /// <summary>
        /// Reads status flags from byte 22 and the battery level from byte 23, for the same
        /// name-corrected types that getCurrParser supports. Other types give null. Fields this
        /// block does not carry keep their initial values, such as false for PIN protection and
        /// null for free memory.
        /// </summary>
        public static DeviceStatus GetDeviceStatus(byte[] deviceRawInfo, string deviceName)
        {
            bool isEnabled = false;
            bool realTimeTestsEnabled = false;
            bool oxiCardOnBoard = false;
            bool spo2Enabled = false;
            bool isOximeterPresent = false;
            bool isSpirometerPresent = false;
            bool isFirmwareOriginal = false;
            byte? percentageOfFreeMemory = null;
            bool isPinProtected = false;
            byte? pinAttemptsLeft = null;
            byte? batteryLevel = null;
            char? letterForId = null;
            ushort? expirationCalibrationFactor = null;
            ushort? inspirationCalibrationFactor = null;

            List<DeviceCapability> capabilities = null;
            byte currentProtocol = ParserUtils.GetBleDeviceProtocol(deviceRawInfo);
            DeviceType deviceType = (DeviceType)deviceRawInfo[1];
            string firmwareRevision = ParserUtils.GetStringFromByteArray(deviceRawInfo, 2, 4);
            byte codProt = deviceRawInfo[24];
            deviceType = GetDeviceTypeFromSerialNumberIdentifier(deviceType, codProt, deviceName);

            switch (deviceType)
            {
                case DeviceType.QRK:
                case DeviceType.SPIROLAB:
                case DeviceType.ATPD:
                case DeviceType.ATS:
                case DeviceType.SAFETYCHECK:
                case DeviceType.OXIMETER:
                case DeviceType.KFS_SPIROLAB:
                case DeviceType.KFS_SPIROBANK:
                case DeviceType.KFS_SPIROBANKGP:
                    // The masks are 1, 4, 8 and 16. For example, byte 22 = 0x1D sets all four
                    // flags, and 0x11 sets only enabled and real-time.
                    isEnabled = GetBitFromInt(deviceRawInfo[22], 1);
                    spo2Enabled = GetBitFromInt(deviceRawInfo[22], 4);
                    oxiCardOnBoard = GetBitFromInt(deviceRawInfo[22], 8);
                    realTimeTestsEnabled = GetBitFromInt(deviceRawInfo[22], 16);
                    pinAttemptsLeft = null;
                    batteryLevel = deviceRawInfo[23];
                    // FVC is always listed. Real-time support adds Spirometer and Synchrone, plus
                    // Calibration when the BLE protocol is version 13 or later. Oximeter needs
                    // both the card and SpO2 bits.
                    capabilities = new List<DeviceCapability>();
                    capabilities.Add(DeviceCapability.FVC);
                    if (realTimeTestsEnabled == true)
                    {
                        isSpirometerPresent = true;
                        capabilities.Add(DeviceCapability.Spirometer);
                        capabilities.Add(DeviceCapability.Synchrone);
                        if (ParserUtils.IsInCurrentBleProtocol(currentProtocol, BleProtocolVersion.ProtocolVersion_13))
                        {
                            capabilities.Add(DeviceCapability.Calibration);
                        }
                    }
                    // The non-short-circuit & gives the same result here as && because both sides
                    // are plain bools.
                    if (oxiCardOnBoard & spo2Enabled)
                    {
                        isOximeterPresent = true;
                        capabilities.Add(DeviceCapability.Oximeter);
                    }
                    break;
                default:
                    return null;
            }

            return new DeviceStatus()
            {
                IsDeviceEnabled = isEnabled,
                SpO2Enabled = spo2Enabled,
                OxiCardOnBoard = oxiCardOnBoard,
                RealTimeTestsEnabled = realTimeTestsEnabled,
                IsOximeterPresent = isOximeterPresent,
                IsSpirometerPresent = isSpirometerPresent,
                IsFirmwareOriginal = isFirmwareOriginal,
                PercentageOfFreeMemory = percentageOfFreeMemory,
                IsPinProtected = isPinProtected,
                PinAttemptsLeft = pinAttemptsLeft,
                BatteryLevel = batteryLevel,
                LetterForId = letterForId,
                ExpirationCalibrationFactor = expirationCalibrationFactor,
                InspirationCalibrationFactor = inspirationCalibrationFactor,
                Capabilities = capabilities
            };
        }

        /// <summary>
        /// True only when every bit of the mask is set in status. For example, status 0x1D with
        /// mask 8 gives true, and with mask 2 gives false.
        /// </summary>
        public static bool GetBitFromInt(int status, byte byteValue)
        {
            return (status & byteValue) == byteValue;
        }

        /// <summary>
        /// Only connects events, and throws when there is no family parser. Each handler is removed
        /// before it is added again, so repeated calls keep a single subscription and each event is
        /// raised once.
        /// </summary>
        public void ParseArchive(DeviceInfo currDevice, byte[] ArchiveBuffer)
        {
            if (_currDevParser != null)
            {
                //bubble up events
                _currDevParser.OnArchiveSessionParsed -= new EventHandler<ArchiveSessionParsedArgs>(this.currDevParser_OnArchiveSessionParsed);
                _currDevParser.OnArchiveParsingComplete -= new EventHandler<ArchiveParsingCompleteArgs>(this.currDevParser_OnArchiveParsingComplete);
                _currDevParser.OnArchiveSessionParsed += new EventHandler<ArchiveSessionParsedArgs>(this.currDevParser_OnArchiveSessionParsed);
                _currDevParser.OnArchiveParsingComplete += new EventHandler<ArchiveParsingCompleteArgs>(this.currDevParser_OnArchiveParsingComplete);
            }
            else
            {
                throw new DeviceProtocolNotFoundException();
            }

        }

        /// <summary>
        /// Every supported spirometer and oximeter type shares one family parser over BLE; null
        /// means unsupported, and callers turn that into DeviceProtocolNotFoundException.
        /// </summary>
        private IDeviceFamily getCurrParser(DeviceInfo currDevice)
        {
            
            switch (currDevice.TypeId)
            {
                case DeviceType.QRK:
                case DeviceType.SPIROLAB:
                case DeviceType.ATPD:
                case DeviceType.ATS:
                case DeviceType.SAFETYCHECK:
                case DeviceType.OXIMETER:
                case DeviceType.KFS_SPIROLAB:
                case DeviceType.KFS_SPIROBANK:
                case DeviceType.KFS_SPIROBANKGP:

                    return new ValneviaSpirodocFamily(currDevice, CommunicationType.BluetoothLowEnergy);
                default:
                    return null;
            }

        }

        /// <summary>
        /// Raises the event again with this parser as sender, so subscribers do not see the family
        /// parser.
        /// </summary>
        private void currDevParser_OnArchiveSessionParsed(object sender, ArchiveSessionParsedArgs e)
        {
            OnArchiveSessionParsed?.Invoke(this, e);
        }

        private void currDevParser_OnArchiveParsingComplete(object sender, ArchiveParsingCompleteArgs e)
        {
            OnArchiveParsingComplete?.Invoke(this, e);
        }
        #endregion

        
        
    }
}

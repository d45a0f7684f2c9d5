/*
 * Base for device families that turn raw real-time buffers into spirometry and calibration
 * results. GetProtocol builds a Protocol from the device's protocol number and keeps or strips a
 * header, depending on the link type and protocol version. It then hands the buffer to
 * link-specific readers that subclasses implement; classic Bluetooth falls back to the USB
 * readers, and the BLE readers do nothing by default. ParseSpirometryTest and ParseCalibration
 * read values from the filled Protocol and scale curve points through ParserUtils. ThisDevice must
 * be set before any parse call, because GetProtocol and both parse methods read it.
 */
using BradeRio;

namespace SymeTro
{
    public abstract class ValneviaDeviceFamily : IDeviceFamily
    {
        public abstract CommunicationType CommunicationType { get;  }
        protected DeviceInfo ThisDevice { get; set; }
        public Patient PatientToLink { get; set; }
        /// <summary>
        /// Reset at the start of ParseArchive and set by StopArchiveParsing; it is only a flag, and
        /// nothing here interrupts work on its own.
        /// </summary>
        protected bool _stopped;

        public abstract event EventHandler<ArchiveSessionParsedArgs>? OnArchiveSessionParsed;
        public abstract event EventHandler<ArchiveParsingCompleteArgs>? OnArchiveParsingComplete;
        public abstract event EventHandler<ArchiveParsingProgressArgs>? OnArchiveParsingProgress;

        /// <summary>
        /// The base implementation only clears _stopped, so an earlier stop request does not carry
        /// into a new parse; overrides get that reset only by calling it.
        /// </summary>
        public virtual void ParseArchive(byte[] archiveBuffer)
        {
            _stopped = false;
        }

        public virtual TrialSpiro ParseSpirometryTest(byte[] realTimeTestResult, byte[] realTimeCurvePoints, TestType testType)
        {
            // Only USB, classic Bluetooth and BLE assign a protocol; the BLE call also passes the
            // curve-point buffer on to the BLE reader.
            Protocol currProtocol = null;
            if (CommunicationType == CommunicationType.USB ||
                CommunicationType == CommunicationType.ClassicBluetooth)
            {
                currProtocol = GetProtocol(realTimeTestResult, testType);
            }

            if (CommunicationType == CommunicationType.BluetoothLowEnergy)
            {
                currProtocol = GetProtocol(realTimeTestResult, testType, realTimeCurvePoints);
            }

            byte version = currProtocol.Version;
            int structureVersion = currProtocol.StructureVersion;

            // The trial is stamped with the current time, not a time read from the device;
            // testType is cast straight to TrialTypeCode, so the two enums must share numeric
            // values.
            var testSpiro = new TrialSpiro()
            {
                DateAndTime = DateTime.Now,
                Device = ThisDevice,
                TrialType = (TrialTypeCode)testType,
            };

            // Temperature and QUALITY are optional; when they are absent, TempCelsius and
            // QualityIndex keep their defaults.
            if (currProtocol.temperature != null) testSpiro.TempCelsius = currProtocol.temperature.Value;
            // Test types other than FVC, VC and MVV get no parameters or curve points, but still
            // get the quality index below.
            switch (testSpiro.TrialType)
            {
                case TrialTypeCode.FVC:
                    testSpiro.ParametersCompressed = currProtocol.PAR_FVC.BinaryStream;

                    double elongationFactor;
                    // Bit 6 of FLTEST selects the scale: 20000 when set, 10000 when clear. For
                    // example, a step_FV_base_A of 5000 gives a volume step of 0.5 normally and
                    // 0.25 when the bit is set; flow amplitude is scaled the same way.
                    var isElongato = IsElongato(currProtocol, out elongationFactor);

                    var vol = currProtocol.step_FV_base_A.Value / elongationFactor;
                    var flow = currProtocol.ampli_FLUSSO_A.Value / elongationFactor;

                    // The initial value is always overwritten below. Family byte 192, MINISPIR_S,
                    // SPIROBANK_II_NEW and SPIROBANK_II_BLE use the Spirodoc divisor. So does
                    // family byte 240, except the listed SPIROLAB 19 and KOREA types. Every other
                    // device uses the Spirolab divisor.
                    double divisorBase = ParserUtils.AMPLI_VOLUME_SPIRODOC_FAMILY;
                    if ((byte)(ThisDevice.Family) == 192 || ThisDevice.TypeId == DeviceType.MINISPIR_S || ThisDevice.TypeId == DeviceType.SPIROBANK_II_NEW || ThisDevice.TypeId == DeviceType.SPIROBANK_II_BLE ||
                        ((byte)(ThisDevice.Family) == 240 && ThisDevice.TypeId != DeviceType.SPIROLAB_NEW_19 && ThisDevice.TypeId != DeviceType.SPIROLAB_LITE_19 && ThisDevice.TypeId != DeviceType.SPIROLAB_SUPER_19 && ThisDevice.TypeId != DeviceType.SPIROLAB_UK_19 && ThisDevice.TypeId != DeviceType.SPIROLAB_KOREA))
                        divisorBase = ParserUtils.AMPLI_VOLUME_SPIRODOC_FAMILY;
                    else
                        divisorBase = ParserUtils.AMPLI_VOLUME_SPIROLAB_FAMILY;

                    //Tronco di base ->> v==100
                    if (ThisDevice.Family == DeviceFamily.TroncoDiBase)
                        divisorBase = ParserUtils.AMPLI_VOLUME_SPIROLAB_FAMILY;

                    // Curve points are built only when both the expiratory and inspiratory curves
                    // were read; otherwise CurvePointsCompressed stays unset while the parameters
                    // are still stored.
                    if (currProtocol.CURVE_FVC_EX != null && currProtocol.CURVE_FVC_IN != null)
                    {
                        testSpiro.CurvePointsCompressed = ParserUtils.GetFvcCompressedCurvePoints(
                                                                version,
                                                                currProtocol.CURVE_FVC_EX.BinaryStream,
                                                                currProtocol.CURVE_FVC_IN.BinaryStream,
                                                                currProtocol.CURVE_VT.BinaryStream,
                                                                vol,
                                                                flow,
                                                                divisorBase,
                                                                isElongato);
                    }
                    break;

                case TrialTypeCode.VC:
                    testSpiro.ParametersCompressed = currProtocol.PAR_VC.BinaryStream;
                    // VC and MVV curves come straight from the raw curve buffer with a scale of 1
                    // and no elongation, unlike FVC, which uses the curves decoded into the
                    // protocol.
                    testSpiro.CurvePointsCompressed = ParserUtils.GetVcCompressedCurvePoints(version, realTimeCurvePoints, 1, false);
                    break;

                case TrialTypeCode.MVV:
                    testSpiro.ParametersCompressed = currProtocol.PAR_MVV.BinaryStream;
                    testSpiro.CurvePointsCompressed = ParserUtils.GetMvvCompressedCurvePoints(version, realTimeCurvePoints, 1, false);
                    break;
            }

            if (currProtocol.QUALITY != null) testSpiro.QualityIndex = currProtocol.QUALITY.Value;
            return testSpiro;
        }

        public virtual Calibration ParseCalibration(byte[] realTimeTestResult, byte[] realTimeCurvePoints, Dictionary<CalibrationRange, double[]> rangeTresholds)
        {
            // The calibration test type is always used and no curve buffer is passed, so a BLE
            // reader gets null for the curve points.
            Protocol currProtocol = GetProtocol(realTimeTestResult, TestType.Calibration);

            // A fixed scale of 100 is encoded as two bytes. CleanedRealTimeBuffer fills
            // byteDivisor through ref, and both values go to the curve decoder.
            int elongationFactor = 100;
            byte[] byteDivisor = new byte[2];
            byte[] buffer = ParserUtils.CleanedRealTimeBuffer(realTimeCurvePoints, ref byteDivisor);

            var calibration = new Calibration
            {
                DateAndTime = DateTime.Now,
                Device = ThisDevice,
                TempCelsius = currProtocol.temperature.Value,
                CurvePointsCompressed = ParserUtils.GetFvcExtendedCurvePoints(1, 240, buffer, ParserUtils.GetBytesForSize(elongationFactor, 2), byteDivisor)
            };

            // The decoded points are read back so flow averages can be computed for each range.
            List<CurvePointSpiro> curvePoints = calibration.CurvePoints.Cast<CurvePointSpiro>().ToList();

            double divisor = ParserUtils.GetIntFromBytes(byteDivisor) / 10000d;
            // For each range, flows whose magnitude lies in [low, high) are split by sign.
            // Negative flows give the inspiratory peak as an absolute average, and positive flows
            // give the expiratory one. For example, with [0.5, 2) and flows -1.0, -1.5, 0.8, 3.0,
            // the 3.0 is dropped, PIF is 1.25 and PEF is 0.8. DefaultIfEmpty makes a side with no
            // flows average to 0, and ranges other than Slow, Medium and Fast are ignored.
            foreach (KeyValuePair<CalibrationRange, double[]> treshold in rangeTresholds)
            {
                var valueRangeCurvePoints = curvePoints.Select(cp => cp.Flow_Ls).Where(flow => Math.Abs(flow) >= treshold.Value[0] && Math.Abs(flow) < treshold.Value[1]);

                switch(treshold.Key)
                {
                    case CalibrationRange.Slow:
                        calibration.SlowPif_Ls = Math.Abs(valueRangeCurvePoints.Where(flow => flow < 0).DefaultIfEmpty().Average());
                        calibration.SlowPef_Ls = valueRangeCurvePoints.Where(flow => flow > 0).DefaultIfEmpty().Average();
                        break;
                    case CalibrationRange.Medium:
                        calibration.MediumPif_Ls = Math.Abs(valueRangeCurvePoints.Where(flow => flow < 0).DefaultIfEmpty().Average());
                        calibration.MediumPef_Ls = valueRangeCurvePoints.Where(flow => flow > 0).DefaultIfEmpty().Average();
                        break;
                    case CalibrationRange.Fast:
                        calibration.FastPif_Ls = Math.Abs(valueRangeCurvePoints.Where(flow => flow < 0).DefaultIfEmpty().Average());
                        calibration.FastPef_Ls = valueRangeCurvePoints.Where(flow => flow > 0).DefaultIfEmpty().Average();
                        break;
                }
            }
            return calibration;
        }

        /// <summary>
        /// Only raises the flag; it has an effect only where parsing code checks _stopped.
        /// </summary>
        public void StopArchiveParsing()
        {
            _stopped = true;
        }

        public abstract TrialOxi ParseOximetryTest(byte[] realTimeTestResult, byte[] realTimeCurvePoints);

        protected Protocol GetProtocol(byte[] realTimeTestResult, TestType testType, byte[] curvePoint = null)
        {
            Protocol currProtocol = new Protocol(ThisDevice.Protocol);
            List<byte> data = new List<byte>();

            // Over BLE the buffer is used as is, and the structure version comes from the device's
            // protocol number instead of a header.
            if (CommunicationType == CommunicationType.BluetoothLowEnergy)
            {
                data.AddRange(realTimeTestResult);
                currProtocol.StructureVersion = ThisDevice.Protocol;
            }
            else
            {
                // Version 0 keeps the whole buffer and fixes structure id 2, length -1, and
                // structure version 2 for SPIROBANK_II_NEW and SPIROBANK_II_BLE or 1 otherwise.
                // Version 1 reads an 8-byte header: id at byte 1, version at byte 2, and length
                // from bytes 4 to 7 in device endianness. It then drops that header. Any other
                // version leaves the data empty.
                switch (currProtocol.Version)
                {
                    case 0:
                        data.AddRange(realTimeTestResult);
                        currProtocol.StructureID = 2;
                        if (ThisDevice.TypeId == DeviceType.SPIROBANK_II_NEW || ThisDevice.TypeId == DeviceType.SPIROBANK_II_BLE)
                            currProtocol.StructureVersion = 2;
                        else
                            currProtocol.StructureVersion = 1;
                        currProtocol.StructureLength = -1;
                        break;
                    case 1:
                        // Needs at least 8 bytes; a shorter buffer gives a negative array length
                        // and throws.
                        byte[] tmpRealTimeTestResult = new byte[realTimeTestResult.Length - 8];
                        currProtocol.StructureID = realTimeTestResult[1];
                        currProtocol.StructureVersion = realTimeTestResult[2];
                        currProtocol.StructureLength = currProtocol.GetIntValue(realTimeTestResult[4], realTimeTestResult[5], realTimeTestResult[6], realTimeTestResult[7], ThisDevice.Endianness);
                        Array.Copy(realTimeTestResult, 8, tmpRealTimeTestResult, 0, tmpRealTimeTestResult.Length);
                        data.AddRange(tmpRealTimeTestResult);
                        break;
                }
            }

            byte[] realTimeTestBuffer = data.ToArray();

            // Each link runs its structure reader before its values reader on the same Protocol.
            // The BLE readers receive the original test buffer and the curve points rather than
            // realTimeTestBuffer.
            switch (CommunicationType)

            {
                case CommunicationType.USB:
                    GetUsbAreaLastStructure(currProtocol, realTimeTestBuffer, ThisDevice.Endianness);
                    GetUsbAreaLastValues(realTimeTestBuffer, currProtocol, ThisDevice.Endianness);
                    break;
                case CommunicationType.ClassicBluetooth:
                    GetClassicBtAreaLastStructure(currProtocol, realTimeTestBuffer, ThisDevice.Endianness);
                    GetClassicBtLastValues(realTimeTestBuffer, currProtocol, ThisDevice.Endianness);
                    break;
                case CommunicationType.BluetoothLowEnergy:
                    GetBleAreaLastStructure(currProtocol, testType);
                    GetBleAreaLastValues(realTimeTestResult, curvePoint, currProtocol, ThisDevice.Endianness, testType);

                    break;
            }
            return currProtocol;
        }

        protected bool IsElongato(Protocol protocol, out double elongationFactor)
        {
            if (ParserUtils.IsBitSetTo1(protocol.FLTEST.Value, 6))
            {
                elongationFactor = 20000;
                return true;
            }
            elongationFactor = 10000;
            return false;
        }

        internal abstract void GetUsbAreaLastStructure(Protocol currProtocol, byte[] archive, Endianness currEndianess);
        internal abstract void GetUsbAreaLastValues(byte[] buffer, Protocol currProtocol, Endianness currEndianess);

        /// <summary>
        /// Classic Bluetooth reuses the USB layout unless a subclass overrides these methods.
        /// </summary>
        internal virtual void GetClassicBtAreaLastStructure(Protocol currProtocol, byte[] archive, Endianness currEndianess) => GetUsbAreaLastStructure(currProtocol, archive, currEndianess);
        internal virtual void GetClassicBtLastValues(byte[] buffer, Protocol currProtocol, Endianness currEndianess) => GetUsbAreaLastValues(buffer, currProtocol, currEndianess);

        /// <summary>
        /// The BLE readers are empty here, so a family that does not override them returns a
        /// Protocol holding only the fields GetProtocol set.
        /// </summary>
        internal virtual void GetBleAreaLastStructure(Protocol currProtocol, TestType testType) { }
        internal virtual void GetBleAreaLastValues(byte[] bufferInfo, byte[] bufferPoints, Protocol currProtocol, Endianness currEndianess, TestType testType) { }

        /// <summary>
        /// True only for positions 1, 2, 3, 5, 6, 10, 11, 17 and 22; for example, 4 gives false.
        /// </summary>
        protected bool CheckMinispirLightPostFvcParameters(int PositionInArray)
        {
            return PositionInArray == 1 || PositionInArray == 2 || PositionInArray == 3 || PositionInArray == 5 || PositionInArray == 6 ||
                    PositionInArray == 10 || PositionInArray == 11 || PositionInArray == 17 || PositionInArray == 22;
        }

        protected bool CheckMinispirLightPostSvcParameters(int PositionInArray)
        {
            // True for any position up to 2, including negative ones, and for 4; so 3 gives false.
            return PositionInArray <= 2 || PositionInArray == 4;
        }
    }
}

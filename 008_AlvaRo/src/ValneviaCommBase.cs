/*
 * Implements the device command protocol over an abstract byte link. Subclasses supply only Send,
 * Receive, device-information reading and the device count. Every public operation goes through
 * private framing helpers that turn a command into a request and read back a length-prefixed
 * block. Archive download, spirometry, oximetry and calibration each start a Task.Run worker and
 * report only through events. Those workers share several fields with the caller's thread: the
 * cancellation source, the stop-without-results flag, the cached device information and product
 * id, and the BTPS factor. A Stop call therefore has to set the flag before it sends its command,
 * so that the worker sees it when the device ends the stream.
 */
using BradeRio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AlvaRo
{
    /// <summary>
    /// The device command protocol shared by the USB, classic Bluetooth and BLE links. A request is one
    /// <see cref="ValneviaCommand"/> byte, optionally followed by a payload. Answers are data blocks (2-byte
    /// big-endian length, then the bytes), the archive (4-byte big-endian length, then the bytes) or, during a
    /// real-time test, 3-byte packets [channel, value high, value low] (flow and volume in cL/s and cL, signed).
    /// The link classes only move bytes: <see cref="Send"/>, <see cref="Receive"/> and <see cref="ReadDeviceInfo"/>.
    /// </summary>
    public abstract class ValneviaCommBase : IValneviaComm
    {
        /// <summary>
        /// This time-out applies to each individual Receive. In the streaming loops, a gap longer
        /// than 5 s between two packets ends the operation as a device time-out.
        /// </summary>
        private const int ReadTimeoutMs = 5000;
        /// <summary>
        /// The archive is read in pieces no larger than this, so cancellation and progress are
        /// checked between pieces. For example, 1300 bytes are read as 512, 512 and 276.
        /// </summary>
        private const int ArchiveChunk = 512;

        /// <summary>
        /// One source is shared by the archive download, the tests and calibration. Each start
        /// replaces it, so a Cancel reaches only the operation that started last.
        /// </summary>
        private CancellationTokenSource _testCancellation;
        /// <summary>
        /// These cached values are filled by ReadDeviceInfo and copied into every completion event.
        /// ResetCalibrationInfo clears them.
        /// </summary>
        private byte[] _rawInfo;
        private ushort _pid;

        /// <summary>
        /// This value is handed to every CalibrationError built here. The getter is protected, so
        /// only subclasses can read it.
        /// </summary>
        public Endianness Endianness { protected get; set; } = Endianness.BigEndian;

        /// <summary>Pause between two reads of the real-time stream.</summary>
        public int RealTimefvcReadingInterval_ms { get; set; } = 0;

        /// <summary>
        /// Events raised inside the Task.Run workers arrive on a pool thread. OnError can also be
        /// raised synchronously on the caller's thread when a start command fails to send.
        /// </summary>
        public event EventHandler<ProgressArchiveArgs> OnArchiveProgress;
        public event EventHandler<CompleteArchiveArgs> OnArchiveComplete;
        public event EventHandler<TestCompleteArgs> OnTestComplete;
        public event EventHandler<FV_CurvePointArgs> OnFvcCurvePoint;
        public event EventHandler<VT_CurvePointArgs> OnVtCurvePoint;
        public event EventHandler<VT_CurvePointArgs> OnVcCurvePoint;
        public event EventHandler<VT_CurvePointArgs> OnMvvCurvePoint;
        public event EventHandler OnStartVentilatoryProfile;
        public event EventHandler<SpirometryTimerArgs> OnTimerChanged;
        public event EventHandler<PlateauOrFet15IndicatorArgs> OnPlateauOrFet15Reached;
        public event EventHandler<RfidTurbineInfoEventArgs> OnRfidTurbineInfoReceived;
        public event EventHandler<CalibrationBtpsEventArgs> OnCalibrationBtps;
        public event EventHandler<CalibrationResultsArgs> OnCalibrationResults;
        public event EventHandler<CalibrationVolumePacketArgs> OnCalibrationVolumePacketReceived;
        public event EventHandler<CalibrationFlowsReceivedArgs> OnUpdateNumberOfFlowsReceivedForRange;
        public event EventHandler<CalibrationRealTimeCompleteArgs> OnCalibrationRealTimeAcquisitionComplete;
        public event EventHandler<TestEndMode> OnCalibrationAborted;
        public event EventHandler<CalibrationChangePhaseArgs> OnCalibrationChangePhase;
        public event EventHandler<CalibrationOnReachedRangeVolumeArgs> OnCalibrationReachedRangeVolume;
        public event EventHandler<OximetryCurvePointArgs> OnOximetryCurvePoint;
        public event EventHandler<HeartRateCurvePointArgs> OnHeartRateCurvePoint;
        public event EventHandler OnFingerNotInserted;
        public event EventHandler OnCableDisconnected;
        public event EventHandler<ErrorsArgs> OnError;

        #region link

        /// <summary>Sends a command byte and its payload.</summary>
        protected abstract bool Send(byte command, byte[] payload = null);

        /// <summary>Reads exactly count bytes into buffer, false on time-out or link error.</summary>
        protected abstract bool Receive(byte[] buffer, int count, int timeoutMs);

        /// <summary>Reads the device information area (SDA) and the product id: a cod_GET_DEVICE_INFO block, no product id.</summary>
        protected virtual bool ReadDeviceInfo(out byte[] rawInfo, out ushort pid)
        {
            // The base framing has no product id, so it reports 0. A link that knows the id can
            // override this method.
            pid = 0;
            // This is null when the send fails or the block can't be read, which makes the method
            // return false.
            rawInfo = Request(ValneviaCommand.cod_GET_DEVICE_INFO);
            return rawInfo != null;
        }

        public abstract int GetNumberOfConnectedDevices();

        #endregion

        #region frames

        /// <summary>
        /// Calls with a ValneviaCommand resolve to this overload, which forwards the raw byte to
        /// the link's abstract Send.
        /// </summary>
        private bool Send(ValneviaCommand command, byte[] payload = null) => Send((byte)command, payload);

        private byte[] ReadBytes(int count)
        {
            var buffer = new byte[count];
            // A count of 0 returns an empty array without touching the link. A zero-length answer
            // therefore comes back as empty, not null, and callers can tell it apart from a
            // failure.
            return count == 0 || Receive(buffer, count, ReadTimeoutMs) ? buffer : null;
        }

        /// <summary>A data block: 2-byte big-endian length, then the bytes; null when the link fails.</summary>
        private byte[] ReadBlock()
        {
            var length = ReadBytes(2);
            // The length is read high byte first. For example, [0x01, 0x2C] gives 300 bytes to
            // read. The largest possible block is 65535 bytes.
            return length == null ? null : ReadBytes(length[0] * 256 + length[1]);
        }

        /// <summary>
        /// The block is read only when the send succeeded, so a failed send never waits for the
        /// time-out.
        /// </summary>
        private byte[] Request(ValneviaCommand command, byte[] payload = null) => Send(command, payload) ? ReadBlock() : null;

        private bool RequestAck(ValneviaCommand command, byte[] payload = null)
        {
            var answer = Request(command, payload);
            // An acknowledgement counts only when the first byte of the answer equals cod_RXAPRO.
            // A missing or empty answer, or any other first byte, gives false.
            return answer != null && answer.Length > 0 && answer[0] == (byte)ValneviaCommand.cod_RXAPRO;
        }

        /// <summary>
        /// The two bytes are reinterpreted as a two's-complement 16-bit value. For example, [0xFF,
        /// 0x38] gives 0xFF38, which is -200, and after the /100 scaling used by callers that is
        /// -2.00.
        /// </summary>
        private static short Signed(byte high, byte low) => (short)(high << 8 | low);

        #endregion

        #region device information

        public ushort GetDevicePID()
        {
            // The cache is filled only while _rawInfo is null. A failed read leaves it null, so
            // the next call tries again. With the base ReadDeviceInfo the id stays 0.
            if (_rawInfo == null) ReadDeviceInfo(out _rawInfo, out _pid);
            return _pid;
        }

        public DeviceRawInfoWithPid GetDeviceRawInfoWithPid()
        {
            // Unlike GetDevicePID, this method always reads again and overwrites the cache.
            if (!ReadDeviceInfo(out _rawInfo, out _pid)) return null;
            // The third value is the first byte of the information area, or 0 when the area is
            // empty.
            return new DeviceRawInfoWithPid(_rawInfo, _pid, _rawInfo != null && _rawInfo.Length > 0 ? _rawInfo[0] : (byte)0);
        }

        public int GetDeviceInfo(ref byte[] StartUpSequence, ref ushort DevicePID)
        {
            // On failure StartUpSequence keeps its previous contents, only the product id is
            // zeroed, and the method returns 0. It returns 1 on success.
            if (!ReadDeviceInfo(out _rawInfo, out _pid))
            {
                DevicePID = 0;
                return 0;
            }
            StartUpSequence = _rawInfo;
            DevicePID = _pid;
            return 1;
        }

        /// <summary>Reads the device information area only.</summary>
        public int GetDeviceInfo(ref byte[] rawInfo)
        {
            // The product id is read but then discarded.
            ushort pid = 0;
            return GetDeviceInfo(ref rawInfo, ref pid);
        }

        public bool IsDeviceReady()
        {
            var state = Request(ValneviaCommand.Cod_DEVICE_STATE);
            // The device counts as ready only when the first byte of the state block equals
            // UsbDeviceStatus.Ready. No answer or an empty block gives false.
            return state != null && state.Length > 0 && state[0] == (byte)UsbDeviceStatus.Ready;
        }

        public int GetDeviceConfiguration(ref byte[] deviceConfig)
        {
            var config = Request(ValneviaCommand.cod_TX_EP0);
            // On failure deviceConfig is left unchanged. A return of 0 can mean either a failure
            // or an empty configuration block.
            if (config == null) return 0;
            deviceConfig = config;
            return config.Length;
        }

        /// <summary>
        /// The same command that reads the configuration writes it when it carries a payload.
        /// Success requires the acknowledgement.
        /// </summary>
        public int SetDeviceConfiguration(byte[] deviceConfig) => RequestAck(ValneviaCommand.cod_TX_EP0, deviceConfig) ? 1 : 0;

        /// <summary>Sends the PIN; the answer is [result (0 = unlocked), attempts left].</summary>
        public bool UnlockDevice(byte[] pin, out byte attemptsLeft)
        {
            attemptsLeft = 0;
            var answer = Request(ValneviaCommand.Cod_TX_PIN, pin);
            // With no answer, or fewer than 2 bytes, the method returns false and attemptsLeft
            // stays 0.
            if (answer == null || answer.Length < 2) return false;
            // The count is reported even on a wrong PIN. For example, [1, 2] returns false with 2
            // attempts left, and [0, 3] unlocks with 3 left.
            attemptsLeft = answer[1];
            return answer[0] == 0;
        }

        #endregion

        #region archive

        /// <summary>cod_ARC2 answers the 4-byte archive length without sending the archive.</summary>
        public bool DeviceHaveArchive()
        {
            if (!Send(ValneviaCommand.cod_ARC2)) return false;
            var length = ReadBytes(4);
            // Any non-zero byte in the 4-byte length means an archive exists. Only the length is
            // read; the archive itself is not.
            return length != null && length.Any(b => b != 0);
        }

        public void GetDeviceArchive()
        {
            // The token is captured before Task.Run, so if a later start replaces the source, this
            // download keeps its own token.
            _testCancellation = new CancellationTokenSource();
            var token = _testCancellation.Token;
            // The method returns at once. The archive, or the failure, arrives only through
            // OnArchiveComplete.
            Task.Run(() =>
            {
                try
                {
                    // This refreshes the device information that the completion event carries. Its
                    // result is not checked, and on failure the event carries whatever it
                    // assigned.
                    ReadDeviceInfo(out _rawInfo, out _pid);
                    var archive = DownloadArchive(token);
                    // An error is attached only when the download failed without cancellation. A
                    // cancelled download yields a null archive with a null error.
                    OnArchiveComplete?.Invoke(this, new CompleteArchiveArgs(archive, _rawInfo, _pid,
                        archive == null && !token.IsCancellationRequested ? new DeviceComunicationException() : null));
                }
                catch (Exception e)
                {
                    // An empty archive arrives here as DeviceArchiveEmptyException, thrown by
                    // DownloadArchive. Exceptions thrown by progress handlers also arrive here.
                    OnArchiveComplete?.Invoke(this, new CompleteArchiveArgs(null, _rawInfo, _pid, e));
                }
            });
        }

        /// <summary>cod_ARC, then the 4-byte length and the archive in chunks; progress 0..100.</summary>
        protected byte[] DownloadArchive(CancellationToken token)
        {
            if (!Send(ValneviaCommand.cod_ARC)) return null;
            var header = ReadBytes(4);
            if (header == null) return null;
            // The 32-bit length is read high byte first. For example, [0, 0, 0x05, 0x00] gives
            // 1280.
            int length = header[0] << 24 | header[1] << 16 | header[2] << 8 | header[3];
            if (length == 0) throw new DeviceArchiveEmptyException();
            var archive = new byte[length];
            for (int done = 0; done < length;)
            {
                // Cancellation is checked before each chunk. A cancelled download discards what it
                // has read so far and returns null.
                if (token.IsCancellationRequested) return null;
                int count = Math.Min(ArchiveChunk, length - done);
                var chunk = ReadBytes(count);
                if (chunk == null) return null;
                Array.Copy(chunk, 0, archive, done, count);
                done += count;
                // The percentage is computed in long so that done * 100 cannot overflow for large
                // archives. For 1280 bytes the progress reported is 40, 80 and 100.
                OnArchiveProgress?.Invoke(this, new ProgressArchiveArgs((int)(done * 100L / length)));
            }
            return archive;
        }

        public void StopGettingArchive()
        {
            // This cancels whichever operation created the current source last, and then tells the
            // device to cancel.
            _testCancellation?.Cancel();
            Send(ValneviaCommand.cod_CAN);
        }

        #endregion

        #region real-time tests

        /// <summary>
        /// The STM32 flag is ignored here. The turbine type is sent as the single payload byte.
        /// </summary>
        public void StartFVCTest(TurbineType turbine, bool isAnStm32Device) => StartSpirometry(ValneviaCommand.cod_FVC, TestType.FVC, turbine);
        public void StartVCTest(TurbineType turbine, bool isAnStm32Device) => StartSpirometry(ValneviaCommand.cod_VC, TestType.VC, turbine);
        public void StartMVVTest(TurbineType turbine, bool isAnStm32Device) => StartSpirometry(ValneviaCommand.cod_MVV, TestType.MVV, turbine);

        public void StopFvcTest(bool isAnStm32Device, bool withoutResults = false) => StopTest(withoutResults);
        public void StopVcTest(bool isAnStm32Device, bool withoutResults = false) => StopTest(withoutResults);
        public void StopMvvTest(bool isAnStm32Device, bool withoutResults = false) => StopTest(withoutResults);
        public void StopOximetryTest(bool isAnStm32Device, bool withoutResults = false) => StopTest(withoutResults);

        /// <summary>
        /// The Stop methods set this flag and each start clears it. The worker reads it when the
        /// end packet arrives to decide whether to read a results block.
        /// </summary>
        private bool _stopWithoutResults;

        private void StopTest(bool withoutResults)
        {
            // The flag must be set before the command is sent, so the worker already sees it when
            // the device answers. No token is cancelled here, so the stream ends only on a device
            // packet or a time-out.
            _stopWithoutResults = withoutResults;
            Send(withoutResults ? ValneviaCommand.cod_ESC : ValneviaCommand.cod_CAN);
        }

        private void StartSpirometry(ValneviaCommand command, TestType testType, TurbineType turbine)
        {
            _stopWithoutResults = false;
            // If the start command fails to send, OnError is raised on the caller's thread and no
            // worker is started.
            if (!Send(command, new[] { (byte)turbine }))
            {
                OnError?.Invoke(this, new ErrorsArgs(new DeviceComunicationException()));
                return;
            }
            _testCancellation = new CancellationTokenSource();
            var token = _testCancellation.Token;
            Task.Run(() => RunSpirometryStream(testType, token));
        }

        /// <summary>
        /// Reads the real-time stream until cod_LAST (results follow as a block) or cod_CAN (test aborted):
        /// cod_FLU then cod_VOL make one flow/volume point (FVC) or volume/time point (VC, MVV: cL from a zero of 5000, 10 ms steps);
        /// cod_PLATEAU / cod_FET15 mark the end criteria; cod_TEMP starts the timer.
        /// </summary>
        protected void RunSpirometryStream(TestType testType, CancellationToken token)
        {
            // Only cod_STEPV, cod_STEPt and cod_VOL packets are kept here, as raw 3-byte records.
            // cod_FLU packets are not kept.
            var curve = new List<byte>();
            var packet = new byte[3];
            // This holds the latest cod_FLU value so that the next cod_VOL packet can be paired
            // with it into one flow/volume point.
            float flow = 0;
            // This counts cod_VOL packets and sets the time axis in 0.01 s steps. The first point
            // is at 0 s and the 101st is at 1.00 s.
            int sample = 0;
            try
            {
                while (!token.IsCancellationRequested)
                {
                    if (!Receive(packet, 3, ReadTimeoutMs))
                    {
                        // On a time-out, the test ends with the curve collected so far and no
                        // results.
                        OnTestComplete?.Invoke(this, new TestCompleteArgs(null, curve.ToArray(), testType, TestEndMode.DeviceTimeout, _rawInfo, _pid, new DeviceComunicationTimeOutException()));
                        return;
                    }
                    short value = Signed(packet[1], packet[2]);
                    // Channels that are not listed are ignored and fall through to the optional
                    // pause.
                    switch ((ValneviaCommand)packet[0])
                    {
                        case ValneviaCommand.cod_TEMP:
                            OnTimerChanged?.Invoke(this, new SpirometryTimerArgs(TimerAction.Start));
                            if (testType == TestType.VC) OnStartVentilatoryProfile?.Invoke(this, EventArgs.Empty);
                            break;
                        case ValneviaCommand.cod_FLU:
                            // The raw value is in cL/s and is divided by 100. For example, 350
                            // becomes 3.50.
                            flow = value / 100f;
                            break;
                        case ValneviaCommand.cod_STEPV:
                        case ValneviaCommand.cod_STEPt:
                            curve.AddRange(packet);
                            break;
                        case ValneviaCommand.cod_VOL:
                            curve.AddRange(packet);
                            float volume = value / 100f;
                            double time = sample++ * 0.01;
                            if (testType == TestType.FVC)
                            {
                                OnFvcCurvePoint?.Invoke(this, new FV_CurvePointArgs(flow, volume));
                                OnVtCurvePoint?.Invoke(this, new VT_CurvePointArgs(time, volume));
                            }
                            else if (testType == TestType.VC)
                                OnVcCurvePoint?.Invoke(this, new VT_CurvePointArgs(time, (value - 5000) / 100f));
                            else
                                OnMvvCurvePoint?.Invoke(this, new VT_CurvePointArgs(time, (value - 5000) / 100f));
                            break;
                        case ValneviaCommand.cod_PLATEAU:
                            OnPlateauOrFet15Reached?.Invoke(this, new PlateauOrFet15IndicatorArgs(PlateauOrFet15Indicator.PLATEAU));
                            break;
                        case ValneviaCommand.cod_FET15:
                            OnPlateauOrFet15Reached?.Invoke(this, new PlateauOrFet15IndicatorArgs(PlateauOrFet15Indicator.FET15));
                            break;
                        case ValneviaCommand.COD_RX_TAG:
                            // A zero in the second byte means a reusable turbine. The third byte
                            // is passed through unchanged.
                            OnRfidTurbineInfoReceived?.Invoke(this, new RfidTurbineInfoEventArgs(packet[1] == 0 ? TurbineType.Reusable : TurbineType.Disposable, packet[2]));
                            break;
                        case ValneviaCommand.cod_LAST:
                            // After an ESC stop, no results block is read, and the test is
                            // reported as aborted without an error.
                            var results = _stopWithoutResults ? null : ReadBlock();
                            OnTimerChanged?.Invoke(this, new SpirometryTimerArgs(TimerAction.Reset));
                            // An error is attached only when results were expected but the block
                            // could not be read.
                            OnTestComplete?.Invoke(this, new TestCompleteArgs(results, curve.ToArray(), testType,
                                _stopWithoutResults ? TestEndMode.AbortedByUser : TestEndMode.SavedByUser, _rawInfo, _pid,
                                results == null && !_stopWithoutResults ? new DeviceComunicationException() : null));
                            return;
                        case ValneviaCommand.cod_CAN:
                            OnTestComplete?.Invoke(this, new TestCompleteArgs(null, curve.ToArray(), testType, TestEndMode.AbortedByUser, _rawInfo, _pid, null));
                            return;
                    }
                    // The pause runs after every packet, including ignored ones, so it slows the
                    // whole stream.
                    if (RealTimefvcReadingInterval_ms > 0) Thread.Sleep(RealTimefvcReadingInterval_ms);
                }
            }
            catch (Exception e)
            {
                // An exception, including one thrown by an event handler, ends the worker through
                // OnError, and no OnTestComplete is raised.
                OnError?.Invoke(this, new ErrorsArgs(e));
            }
        }

        /// <summary>
        /// Oximetry stream: Cod_SpO2_VAL and Cod_HR_VAL carry the value (low byte) and the signal (high byte);
        /// Cod_OSS_INSERT_FINGER and Cod_OSS_SENSOR_UNPLUGGED report the probe; Cod_LAST_OXY ends with the results block.
        /// </summary>
        public void StartOximetryTest(bool withPletismographicCurve, bool isAnStm32Device)
        {
            _stopWithoutResults = false;
            // The payload byte is 1 when the plethysmographic curve is requested and 0 otherwise.
            if (!Send(ValneviaCommand.cod_OSS, new[] { (byte)(withPletismographicCurve ? 1 : 0) }))
            {
                OnError?.Invoke(this, new ErrorsArgs(new DeviceComunicationException()));
                return;
            }
            _testCancellation = new CancellationTokenSource();
            var token = _testCancellation.Token;
            Task.Run(() =>
            {
                var curve = new List<byte>();
                var packet = new byte[3];
                try
                {
                    // The loop ends on cancellation or on the first failed read. Channels that are
                    // not listed are skipped.
                    while (!token.IsCancellationRequested && Receive(packet, 3, ReadTimeoutMs))
                    {
                        switch ((ValneviaCommand)packet[0])
                        {
                            case ValneviaCommand.Cod_SpO2_VAL:
                                curve.AddRange(packet);
                                // The arguments are the local time, the value from the low byte
                                // and the signal from the high byte.
                                OnOximetryCurvePoint?.Invoke(this, new OximetryCurvePointArgs(DateTime.Now, packet[2], packet[1]));
                                break;
                            case ValneviaCommand.Cod_HR_VAL:
                                curve.AddRange(packet);
                                OnHeartRateCurvePoint?.Invoke(this, new HeartRateCurvePointArgs(DateTime.Now, packet[2], packet[1]));
                                break;
                            case ValneviaCommand.Cod_OSS_INSERT_FINGER:
                                OnFingerNotInserted?.Invoke(this, EventArgs.Empty);
                                break;
                            case ValneviaCommand.Cod_OSS_SENSOR_UNPLUGGED:
                                OnCableDisconnected?.Invoke(this, EventArgs.Empty);
                                break;
                            case ValneviaCommand.Cod_LAST_OXY:
                                // In this path no error is attached. The results are null both
                                // after an ESC stop and when the block could not be read.
                                var results = _stopWithoutResults ? null : ReadBlock();
                                OnTestComplete?.Invoke(this, new TestCompleteArgs(results, curve.ToArray(), TestType.Oximetry,
                                    _stopWithoutResults ? TestEndMode.AbortedByUser : TestEndMode.SavedByUser, _rawInfo, _pid, null));
                                return;
                        }
                    }
                    // A cancelled token ends the worker silently. Any other exit from the loop
                    // means a read failed, and it is reported as a device time-out.
                    if (!token.IsCancellationRequested)
                        OnTestComplete?.Invoke(this, new TestCompleteArgs(null, curve.ToArray(), TestType.Oximetry, TestEndMode.DeviceTimeout, _rawInfo, _pid, new DeviceComunicationTimeOutException()));
                }
                catch (Exception e)
                {
                    OnError?.Invoke(this, new ErrorsArgs(e));
                }
            });
        }

        /// <summary>Cod_VT_10MS then Cod_FT_10MS: two blocks of 10 ms points.</summary>
        public Task<CompleteHrBytesEventArgs> GetHrPoints(bool isAnStm32Device)
        {
            return Task.Run(() =>
            {
                var vt = Request(ValneviaCommand.Cod_VT_10MS);
                // The second request is made only when the first one succeeded. If either fails,
                // the result carries an exception instead of points.
                var ft = vt == null ? null : Request(ValneviaCommand.Cod_FT_10MS);
                return ft == null
                    ? new CompleteHrBytesEventArgs(new DeviceComunicationException())
                    : new CompleteHrBytesEventArgs(vt.ToList(), ft.ToList());
            });
        }

        #endregion

        #region calibration

        /// <summary>
        /// This starts at 1 and is replaced by each cod_BTPS packet during calibration.
        /// ResetCalibrationInfo restores it to 1.
        /// </summary>
        private double _btps = 1;

        public double GetBtps() => _btps;

        /// <summary>
        /// Syringe calibration: the strokes the device reports (cod_EXP_VOL / cod_INS_VOL, volume in cL, after the
        /// cod_FLU flows of the stroke) are sorted into the flow ranges by their peak flow. A range is done when it
        /// holds maxNumOfManeuvers strokes each way; then the next range is asked for, and after the last one the
        /// weighted volume errors give the results. The acquisition ends with cod_CALIBR and the results block.
        /// </summary>
        public void StartCalibration(TurbineType turbine, int syringeVolumeL,
            Dictionary<CalibrationRange, double[]> rangeTresholdsLs,
            int volumeChgPercentTreshold, int maxNumOfManeuvers, float calibrationCheckErrorTreshold,
            float calibrationCorrectionErrorTreshold, bool isAnStm32Device, bool isCalibrationCheck = false, bool isCalibration2 = false, float slowFlowWeight = 1, float mediumFlowWeight = 1, float fastFlowWeight = 1)
        {
            _stopWithoutResults = false;
            // The stored device errors are read over the same link before the stream starts. If
            // that read fails, a zero error is used as the base.
            if (!GetCurrentCalibrationErrors(out var former, isAnStm32Device))
                former = new CalibrationError(0, 0, Endianness);
            var info = new CalibrationInfo
            {
                SyringeVolumeCl = syringeVolumeL * 100,
                RangeTresholds_L = rangeTresholdsLs,
                MaxNumOfManeuvers = maxNumOfManeuvers,
                VolumeChgTreshold = volumeChgPercentTreshold,
                CheckErrorTreshold = calibrationCheckErrorTreshold,
                CorrectionErrorTreshold = calibrationCorrectionErrorTreshold,
                Endianness = Endianness,
                IsCalibration2 = isCalibration2,
                FormerDeviceError = former
            };
            // The ranges are ordered by key, so the expiratory and inspiratory tables share
            // indexes. RegisterCalibrationStroke relies on that shared order.
            foreach (var range in rangeTresholdsLs.OrderBy(r => r.Key))
            {
                // Both bounds are scaled by 100 and rounded. For example, 0.45 becomes 45.
                int low = (int)Math.Round(range.Value[0] * 100), high = (int)Math.Round(range.Value[1] * 100);
                // Any key other than Slow or Medium gets the fast weight.
                float weight = range.Key == CalibrationRange.Slow ? slowFlowWeight : range.Key == CalibrationRange.Medium ? mediumFlowWeight : fastFlowWeight;
                info.CalibrationExpTable.Add(new ExpCalibrationManeuver(range.Key, low, high) { Weight = weight });
                info.CalibrationInsTable.Add(new InspCalibrationManeuver(range.Key, low, high) { Weight = weight });
            }

            // If the start command fails to send, no phase change is announced and no worker runs.
            if (!Send(ValneviaCommand.cod_RX_CALIBR, new[] { (byte)turbine }))
            {
                OnError?.Invoke(this, new ErrorsArgs(new DeviceComunicationException()));
                return;
            }
            if (info.CalibrationExpTable.Count > 0)
                OnCalibrationChangePhase?.Invoke(this, new CalibrationChangePhaseArgs { ComputedRange = info.CalibrationExpTable[0].Range, IsCalibrationStarting = true });

            _testCancellation = new CancellationTokenSource();
            var token = _testCancellation.Token;
            Task.Run(() =>
            {
                var curve = new List<byte>();
                var packet = new byte[3];
                // peakFlow is the largest absolute flow seen since the last stroke. It is reset
                // after each stroke, so each stroke is sorted by its own peak.
                float flow = 0, peakFlow = 0;
                try
                {
                    while (!token.IsCancellationRequested && Receive(packet, 3, ReadTimeoutMs))
                    {
                        short value = Signed(packet[1], packet[2]);
                        switch ((ValneviaCommand)packet[0])
                        {
                            case ValneviaCommand.cod_BTPS:
                                // The raw value is in thousandths. For example, 1025 becomes
                                // 1.025.
                                _btps = value / 1000d;
                                OnCalibrationBtps?.Invoke(this, new CalibrationBtpsEventArgs(_btps));
                                break;
                            case ValneviaCommand.cod_FLU:
                                curve.AddRange(packet);
                                flow = value / 100f;
                                peakFlow = Math.Max(peakFlow, Math.Abs(flow));
                                break;
                            case ValneviaCommand.cod_STEPV:
                            case ValneviaCommand.cod_STEPt:
                                curve.AddRange(packet);
                                break;
                            case ValneviaCommand.cod_VOL:
                                // Here the volume only drives the live curve. Unlike in
                                // spirometry, it is not stored in the raw curve.
                                OnFvcCurvePoint?.Invoke(this, new FV_CurvePointArgs(flow, value / 100f));
                                break;
                            case ValneviaCommand.cod_EXP_VOL:
                            case ValneviaCommand.cod_INS_VOL:
                                // The absolute value is used because inspiratory volumes can
                                // arrive negative.
                                var direction = packet[0] == (byte)ValneviaCommand.cod_EXP_VOL ? FlowDirection.Expiring : FlowDirection.Inspiring;
                                RegisterCalibrationStroke(info, direction, Math.Abs(value), peakFlow, isCalibrationCheck);
                                peakFlow = 0;
                                break;
                            case ValneviaCommand.cod_CALIBR:
                                // The results block is read even after an ESC stop. The flag only
                                // chooses the end mode that is reported.
                                var results = ReadBlock();
                                OnCalibrationRealTimeAcquisitionComplete?.Invoke(this, new CalibrationRealTimeCompleteArgs(results, curve.ToArray(),
                                    _stopWithoutResults ? TestEndMode.AbortedByUser : TestEndMode.SavedByUser, rangeTresholdsLs, info.SyringeVolumeCl, isCalibrationCheck));
                                return;
                            case ValneviaCommand.cod_CAN:
                                OnCalibrationAborted?.Invoke(this, TestEndMode.AbortedByUser);
                                return;
                        }
                    }
                    // A read failure without cancellation is reported as a device time-out.
                    if (!token.IsCancellationRequested)
                        OnCalibrationAborted?.Invoke(this, TestEndMode.DeviceTimeout);
                }
                catch (Exception e)
                {
                    OnError?.Invoke(this, new ErrorsArgs(e));
                }
            });
        }

        /// <summary>
        /// Each stroke goes through these steps in order: a tolerance check, then counting into its
        /// range, a running mean and its error, and then, once the range is full in both
        /// directions, either the next phase or the final results.
        /// </summary>
        private void RegisterCalibrationStroke(CalibrationInfo info, FlowDirection direction, int volumeCl, float peakFlowLs, bool isCalibrationCheck)
        {
            var table = direction == FlowDirection.Expiring ? info.CalibrationExpTable : info.CalibrationInsTable;
            // With no ranges configured, strokes are ignored.
            if (table.Count == 0) return;
            int index = CalibrationUtility.GetCalibrationRange(peakFlowLs, table);
            var maneuver = table[index];

            // a stroke farther from the syringe volume than the allowed change is not counted
            bool outOfThreshold = Math.Abs(volumeCl - info.SyringeVolumeCl) * 100 > info.VolumeChgTreshold * info.SyringeVolumeCl;
            OnCalibrationVolumePacketReceived?.Invoke(this, new CalibrationVolumePacketArgs(volumeCl, direction, outOfThreshold));
            if (outOfThreshold)
            {
                OnCalibrationReachedRangeVolume?.Invoke(this, new CalibrationOnReachedRangeVolumeArgs
                {
                    FlowDirection = direction, Volume = volumeCl / 100f, Range = maneuver.Range,
                    Error = CalibrationReachedVolumeError.NotEnoughReachedVolumeToChangePhase
                });
                return;
            }
            // Strokes beyond the maximum for a full range are dropped silently, after the
            // volume-packet event has been raised.
            if (maneuver.TotalFlowPointsNumber >= info.MaxNumOfManeuvers) return;

            int n = ++maneuver.TotalFlowPointsNumber;
            maneuver.LastFlowPointsNumber = volumeCl;
            // ReachedVolume is the running mean in litres. For example, strokes of 305 and then
            // 295 cL give 3.05 and then 3.00.
            maneuver.ReachedVolume = ((maneuver.ReachedVolume ?? 0) * (n - 1) + volumeCl / 100f) / n;
            // This is the error in percent of the syringe volume. For example, a mean of 3.05 L
            // against 300 cL gives (305 - 300) * 100 / 300, about 1.67.
            maneuver.Error = (maneuver.ReachedVolume.Value * 100 - info.SyringeVolumeCl) * 100f / info.SyringeVolumeCl;
            OnUpdateNumberOfFlowsReceivedForRange?.Invoke(this, new CalibrationFlowsReceivedArgs(n, index, info.MaxNumOfManeuvers, direction));
            // Only the stroke that fills the range goes on past this point.
            if (n < info.MaxNumOfManeuvers) return;

            OnCalibrationReachedRangeVolume?.Invoke(this, new CalibrationOnReachedRangeVolumeArgs
            {
                FlowDirection = direction, Volume = maneuver.ReachedVolume.Value, Range = maneuver.Range
            });
            var exp = info.CalibrationExpTable[index];
            var ins = info.CalibrationInsTable[index];
            // The next phase starts only when this range is full in both directions.
            if (exp.TotalFlowPointsNumber < info.MaxNumOfManeuvers || ins.TotalFlowPointsNumber < info.MaxNumOfManeuvers) return;

            // The next phase is the first expiratory range that is not full, or else the first
            // inspiratory range that is not full. The shared indexes let the range be taken from
            // the expiratory table.
            int next = info.CalibrationExpTable.FindIndex(m => m.TotalFlowPointsNumber < info.MaxNumOfManeuvers);
            if (next < 0) next = info.CalibrationInsTable.FindIndex(m => m.TotalFlowPointsNumber < info.MaxNumOfManeuvers);
            if (next >= 0)
            {
                OnCalibrationChangePhase?.Invoke(this, new CalibrationChangePhaseArgs
                {
                    ComputedRange = info.CalibrationExpTable[next].Range,
                    ExhalationVolume = exp.ReachedVolume ?? 0,
                    InspirationVolume = ins.ReachedVolume ?? 0
                });
                return;
            }
            // With every range full, the results are raised from the worker. Acquisition still
            // continues until cod_CALIBR arrives.
            OnCalibrationResults?.Invoke(this, GetCalibrationResults(info, isCalibrationCheck));
        }

        /// <summary>
        /// Errors are the weighted means of the range errors (%); the new device error adds them to the former one.
        /// Within the check threshold: pass; else a check fails (within the correction threshold: fail within range)
        /// and a calibration corrects up to the correction threshold.
        /// </summary>
        private static CalibrationResultsArgs GetCalibrationResults(CalibrationInfo info, bool isCalibrationCheck)
        {
            static float WeightedError(List<CalibrationManeuver> table)
            {
                float weights = table.Sum(m => m.Weight);
                // This is the mean weighted by range, and it gives 0 when the total weight is
                // zero. For example, errors 1, 2 and -1 with weights 1, 1 and 2 give 0.25.
                return weights == 0 ? 0 : table.Sum(m => m.Error * m.Weight) / weights;
            }
            float expError = WeightedError(info.CalibrationExpTable), inspError = WeightedError(info.CalibrationInsTable);
            var former = info.FormerDeviceError;
            // The new device error is the former stored error plus the error just measured, for
            // each direction.
            var resulting = new CalibrationError(former.GetErrorPercentage(FlowDirection.Expiring) + expError,
                former.GetErrorPercentage(FlowDirection.Inspiring) + inspError, info.Endianness, former.CalibrationEnvironmentInfo);
            // The outcome is judged on the measured errors alone. With a check threshold of 3 and
            // a correction threshold of 6, a worst error of 2 passes, 4 gives Fail_Within_Range
            // for a check or Corrected for a calibration, and 7 fails.
            float worst = Math.Max(Math.Abs(expError), Math.Abs(inspError));
            CalibrationOutcome outcome;
            if (worst <= info.CheckErrorTreshold) outcome = CalibrationOutcome.Pass;
            else if (isCalibrationCheck) outcome = worst <= info.CorrectionErrorTreshold ? CalibrationOutcome.Fail_Within_Range : CalibrationOutcome.Fail;
            else outcome = worst <= info.CorrectionErrorTreshold ? CalibrationOutcome.Corrected : CalibrationOutcome.Fail;

            return new CalibrationResultsArgs(resulting, former,
                info.CalibrationExpTable.ToDictionary(m => m.Range, m => (double)(m.ReachedVolume ?? 0)),
                info.CalibrationInsTable.ToDictionary(m => m.Range, m => (double)(m.ReachedVolume ?? 0)))
            {
                Outcome = outcome,
                IsCalibrationCheck = isCalibrationCheck
            };
        }

        public void StopCalibration(bool withoutResults, bool resetDeviceCorrections, bool isAnStm32Device)
        {
            // The flag is set before anything is sent. When requested, the zero corrections are
            // written before ESC or CAN, and the result of that write is not checked.
            _stopWithoutResults = withoutResults;
            if (resetDeviceCorrections)
                SendCalibrationCorrectionsToDevice(new CalibrationError(0f, 0f, Endianness), isAnStm32Device);
            Send(withoutResults ? ValneviaCommand.cod_ESC : ValneviaCommand.cod_CAN);
        }

        /// <summary>cod_CALIBR_M answers [0, exp error (2 bytes), 0, insp error (2 bytes)].</summary>
        public bool GetCurrentCalibrationErrors(out CalibrationError calibrationError, bool isAnStm32Device)
        {
            calibrationError = null;
            var answer = Request(ValneviaCommand.cod_CALIBR_M);
            if (answer == null || answer.Length < 6) return false;
            // The answer is split into two 3-byte halves, expiratory first. An answer shorter than
            // 6 bytes returns false with a null error.
            calibrationError = new CalibrationError(answer.Take(3).ToArray(), answer.Skip(3).Take(3).ToArray(), Endianness);
            return true;
        }

        public bool SendCalibrationCorrectionsToDevice(CalibrationError correction, bool isAnStm32Device)
        {
            // The payload is the expiratory buffer followed by the inspiratory buffer. Success
            // requires the acknowledgement.
            return RequestAck(ValneviaCommand.cod_TX_CALIBR, correction.ExpErrorBuffer.Concat(correction.InspErrorBuffer).ToArray());
        }

        /// <summary>Date packed as (yy &lt;&lt; 9 | mm &lt;&lt; 5 | dd) and time as (hh &lt;&lt; 8 | mm), then the turbine.</summary>
        public int SendCalibrationDateTime(TurbineType turbine, bool isAnStm32Device)
        {
            var now = DateTime.Now;
            // The day takes 5 bits and the month 4, and the year counted from 2000 fills the bits
            // above them. The 16 bits are sent high byte first, and local time is used.
            int date = (now.Year - 2000) << 9 | now.Month << 5 | now.Day;
            return RequestAck(ValneviaCommand.cod_TX_CALIBR_DATETIME,
                new[] { (byte)(date >> 8), (byte)date, (byte)now.Hour, (byte)now.Minute, (byte)turbine }) ? 1 : 0;
        }

        public Task ResetDeviceToOriginalCorrectionsAsync(bool isAnStm32Device)
        {
            // The acknowledgement result is discarded, so the task only signals that the write
            // finished.
            return Task.Run(() => SendCalibrationCorrectionsToDevice(new CalibrationError(0f, 0f, Endianness), isAnStm32Device));
        }

        public void ResetCalibrationInfo()
        {
            // This also clears the cached device information, so GetDevicePID reads it again on
            // its next call.
            _btps = 1;
            _rawInfo = null;
            _pid = 0;
        }

        #endregion

        #region turbine tag, work list, logs

        public RfidTurbineInfo GetRfidData()
        {
            var tag = Request(ValneviaCommand.COD_RX_TAG);
            // No answer produces an error record marked not ready. A tag shorter than 30 bytes is
            // turned into an error record by the parser.
            if (tag == null) return new RfidTurbineInfo { IsDeviceReady = false, IsReadingTagError = true, ErrorMessage = "No answer" };
            return RfidTag.Parse(tag);
        }

        public bool WriteRfidData(byte[] data) => RequestAck(ValneviaCommand.COD_TX_TAG, data);

        /// <summary>
        /// Returns null when the request fails, and an empty array for an empty list.
        /// </summary>
        public byte[] DownloadWorkList() => Request(ValneviaCommand.COD_RX_WORKING);

        public bool UploadWorkList(byte[] bytes) => RequestAck(ValneviaCommand.COD_TX_WORKING, bytes);

        public int GetHardwareLogsLength()
        {
            var answer = Request(ValneviaCommand.COD_LENGTH_FW_LOGS);
            // The number of log packets is read high byte first. An answer shorter than 2 bytes
            // gives 0.
            return answer == null || answer.Length < 2 ? 0 : answer[0] * 256 + answer[1];
        }

        public string[] GetAllHardwareLogs()
        {
            var logs = new List<string>();
            int count = GetHardwareLogsLength();
            for (int i = 0; i < count; i++)
            {
                // Each packet takes two exchanges: selecting the index, sent as two bytes high
                // first, and then reading it. No answer is read for the selection command itself.
                var packet = Send(ValneviaCommand.COD_REQUEST_FW_PACKET, new[] { (byte)(i >> 8), (byte)i }) ? Request(ValneviaCommand.COD_READ_FW_PACKET) : null;
                // The first failure stops the loop, and the logs read so far are returned.
                if (packet == null) break;
                // Each packet is decoded as ASCII, with trailing NUL bytes removed.
                logs.Add(System.Text.Encoding.ASCII.GetString(packet).TrimEnd('\0'));
            }
            return logs.ToArray();
        }

        public bool ClearHardwareLogs() => RequestAck(ValneviaCommand.COD_CLEAR_FW_LOGS);

        #endregion
    }
}

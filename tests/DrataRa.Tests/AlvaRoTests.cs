/*
 * Checks firmware-header decoding, RFID turbine serial and tag parsing, two-byte buffer splitting,
 * and ValneviaCommUSB's real-time test, archive and calibration flows against a scripted USB link.
 * StandInUsb hands out the bytes queued by Feed in order and records every command byte sent, so
 * each test queues the device's answers in the exact order the communication code reads them
 * before starting the operation. Asynchronous operations report through events: a test sets a
 * ManualResetEventSlim in the completion handler, waits on it with a timeout, then asserts on the
 * captured arguments.
 */
using AlvaRo;
using AlvaRo.Utilities;
using BradeRio;
using CyreMex;
using SymeTro;
using Xunit;

namespace DrataRa.Tests;

public class AlvaRoTests
{
    // Firmware .tsk header: lines ended by FF FF, each byte stored rotated right by (running index + 1) % 8,
    // the header closed by eight 0xCC.
    private static byte[] EncodeHeader(params byte[][] lines)
    {
        var result = new List<byte>();
        int index = 0;
        foreach (var line in lines)
        {
            foreach (var b in line)
            {
                // The shift depends on the running index, not on the position within the line. The
                // first byte has k = 1, so 'm' (0x6D) becomes (0x36 | 0x3680) & 0xFF = 0xB6. Every
                // eighth byte has k = 0 and is stored unchanged.
                int k = (index + 1) % 8;
                index++;
                result.Add((byte)(((b >> k) | (b << (8 - k))) & 0xFF));
            }
            // Separators are written without rotation but still advance the index by two, so the
            // next line's rotation counts them. For example, "mirapro-4" uses indices 0–8 and its
            // separator 9–10, so Line1's first byte gets k = (11 + 1) % 8 = 4.
            result.Add(0xFF); result.Add(0xFF);
            index += 2;
        }
        // The header ends only at this run of eight 0xCC. The three body bytes after it mean the
        // header does not reach the end of the array.
        result.AddRange(Enumerable.Repeat((byte)0xCC, 8));
        result.AddRange(new byte[] { 0x10, 0x20, 0x30 });   // firmware body
        return result.ToArray();
    }

    private static byte[] Ascii(string s) => System.Text.Encoding.ASCII.GetBytes(s);

    /// <summary>
    /// Builds a 41-byte second line with fields at fixed offsets and two-byte numbers stored high
    /// byte first, e.g. 0x01, 0x2C = 300 and 0x00, 0xC8 = 200. The turbine type is the ASCII digit
    /// '3', which the parser must turn into the number 3.
    /// </summary>
    private static byte[] Line1()
    {
        var l = new byte[41];
        Ascii("R:520  V.7").CopyTo(l, 0);
        l[14] = 0x01; l[15] = 0x2C;          // CodProt 300
        l[19] = 0x8B;                        // Pid 139
        l[24] = 0x00; l[25] = 0x40;          // InstrumentType 64
        l[30] = (byte)'3';                   // turbine type
        l[35] = 0x00; l[36] = 0xC8; l[37] = 0x2C; l[38] = 0x00; l[39] = 0xF8; l[40] = 0x2C;  // types 200, 248
        return l;
    }

    [Fact]
    public void FirmwareHeader_IsReadAndChecked()
    {
        // The third line's languages follow "LANGS:" and the fourth line's graphics follow "G:".
        // Both are expected back split and stripped of their prefixes.
        var file = EncodeHeader(Ascii("mirapro-4"), Line1(), Ascii("LANGS:IT,EN,FR"), Ascii("G:HD1"));

        var result = FirmwareHeaderUtility.Parse(file, out var header);

        Assert.Equal(FirmwareHeaderParseResult.Success, result);
        Assert.Equal("mirapro-4", header.Name);
        Assert.Equal(520, header.ReleaseHardware);
        Assert.Equal("V.7", header.ReleaseSoftware);
        Assert.Equal(300, header.CodProt);
        Assert.Equal(139, header.Pid);
        Assert.Equal("8B", header.PidHex);
        Assert.Equal(64, header.InstrumentType);
        Assert.Equal(3, header.TurbineType);
        Assert.Equal(new[] { 200, 248 }, header.CompatibleTypes);
        Assert.Equal(new[] { "IT", "EN", "FR" }, header.SupportedLanguages);
        Assert.Equal("HD1", header.Graphics);
    }

    [Fact]
    public void FirmwareHeader_WithoutModelLine_HasNoGraphics()
    {
        // Without a "G:" line the parse still succeeds; only Graphics is left null.
        var file = EncodeHeader(Ascii("mirapro-4"), Line1(), Ascii("LANGS:IT"));
        Assert.Equal(FirmwareHeaderParseResult.Success, FirmwareHeaderUtility.Parse(file, out var header));
        Assert.Null(header.Graphics);
    }

    [Fact]
    public void FirmwareFile_WithoutHeaderMark_IsNotFound()
    {
        // Two 0xCC bytes do not make the eight-byte mark. That case is "not found" rather than a
        // parse error, and header is null.
        Assert.Equal(FirmwareHeaderParseResult.Header_Not_Found, FirmwareHeaderUtility.Parse(new byte[] { 1, 2, 3, 0xCC, 0xCC }, out var header));
        Assert.Null(header);
    }

    [Fact]
    public void FirmwareHeader_Truncated_IsAParseError()
    {
        // The mark is present, but the second line is far shorter than Line1's 41 bytes. That is
        // reported as a parse error, not as "not found", and the header is still null.
        var file = EncodeHeader(Ascii("mirapro-4"), Ascii("R:52"));
        Assert.Equal(FirmwareHeaderParseResult.Error_While_Parsing, FirmwareHeaderUtility.Parse(file, out var header));
        Assert.Null(header);
    }

    [Fact]
    public void RfidTurbineSerial_GivesLotYearAndMonth()
    {
        // The lot is the text before '-' and the serial is the text after it. The asserts read
        // year 24 and month 3 from the two digit pairs that follow the three letters of the lot.
        var info = new RfidTurbineInfo { SerialNumber = "RFT2403-000123" };
        Assert.Equal("RFT2403", info.GetProductionLot());
        Assert.Equal("000123", info.GetSerialNumberWithoutLot());
        Assert.Equal((short)24, info.GetProductionYear());
        Assert.Equal((short)3, info.GetProductionMonth());
    }

    [Theory]
    [InlineData("RF")]
    [InlineData("RFTAB12-1-2")]
    public void RfidTurbineSerial_Malformed_GivesNoDate(string serial)
    {
        // "RF" is too short to hold a lot, and "RFTAB12-1-2" has letters where the year digits sit
        // and two dashes. Both must give null year and null serial rather than throwing.
        var info = new RfidTurbineInfo { SerialNumber = serial };
        Assert.Null(info.GetProductionYear());
        Assert.Null(info.GetSerialNumberWithoutLot());
    }

    [Theory]
    [InlineData(new byte[] { 1, 2, 0xFF, 0xFF, 3 }, 2)]
    [InlineData(new byte[] { 1, 0xFF, 2 }, 1)]
    [InlineData(new byte[] { 0xFF, 0xFF }, 1)]
    public void BufferSplit_CutsOnSeparator(byte[] buffer, int pieces)
    {
        // A lone 0xFF does not split, so { 1, 0xFF, 2 } stays one piece. A buffer that is only the
        // separator counts as one piece, not two empty ones or none.
        Assert.Equal(pieces, buffer.Split(0xFF, 0xFF).Count());
    }

    // USB link stand-in: answers come from a byte queue filled by the test, commands are recorded.
    internal sealed class StandInUsb : ValneviaWdmUsb
    {
        /// <summary>
        /// Both queues are locked because the communication code may read and send from a thread
        /// other than the test's.
        /// </summary>
        public readonly Queue<byte> Answers = new();
        public readonly List<byte> Commands = new();
        public override bool FindMyDevice() => true;
        /// <summary>
        /// This fixed PID is what the archive test expects back as DevicePid.
        /// </summary>
        public override ushort GetActualPid() => 0xB0;
        public override int GetConnectedUsbDeviceNumber() => 1;
        public override bool SendCommand(byte cmd) { lock (Commands) Commands.Add(cmd); return true; }
        public override bool WriteData(ref byte[] dataBuffer, uint bytesToWrite) => true;
        public override bool ReadData(ref byte[] dataBuffer, uint numBytes)
        {
            lock (Answers)
            {
                // A request for more bytes than are queued fails without consuming anything. A
                // test that feeds nothing therefore sees every read fail.
                if (Answers.Count < numBytes) return false;
                for (int i = 0; i < numBytes; i++) dataBuffer[i] = Answers.Dequeue();
                return true;
            }
        }
        public void Feed(params byte[] bytes) { lock (Answers) foreach (var b in bytes) Answers.Enqueue(b); }
    }

    [Fact]
    public void RealTimeFvcStream_GivesFlowVolumePointsAndACompleteTrial()
    {
        var usb = new StandInUsb();
        var comm = new ValneviaCommUSB(usb);
        var points = new List<(float flow, float volume)>();
        var indicators = new List<PlateauOrFet15Indicator>();
        TestCompleteArgs complete = null;
        using var done = new ManualResetEventSlim();
        comm.OnFvcCurvePoint += (s, e) => points.Add((e.Flow, e.Volume));
        comm.OnPlateauOrFet15Reached += (s, e) => indicators.Add(e.Indicator);
        comm.OnTestComplete += (s, e) => { complete = e; done.Set(); };

        var results = new byte[126];                   // Spirodoc real-time results, low byte first
        SymeTroTests.Word(results, 0, 21);             // temperature
        SymeTroTests.Word(results, 6, 8);              // FLTEST: FVC
        SymeTroTests.Word(results, 10, 2);             // QUALITY
        // stream packets [channel, high, low]: 0x50 timer, 0x10 flow cL/s, 0x20 volume cL, 0x19 plateau, 0xA2 end
        usb.Feed(0x50, 0, 0, 0x10, 0x01, 0xF4, 0x20, 0x00, 0x64, 0x10, 0xFF, 0x38, 0x20, 0x00, 0xC8, 0x19, 0, 0, 0xA2, 0, 0);
        // After the 0xA2 end packet the device sends a length (0, 126) and then the results block.
        // The flow packets 0x01F4 = 500 cL/s and 0xFF38 = -200 cL/s (signed) and the volume
        // packets 100 and 200 cL come before them in the queue.
        usb.Feed(0, (byte)results.Length);
        usb.Feed(results);

        comm.StartFVCTest(TurbineType.Reusable, false);
        Assert.True(done.Wait(10000));

        // The first command sent must be the start of the FVC test.
        Assert.Equal(0x08, usb.Commands[0]);           // cod_FVC
        // Each flow packet pairs with the next volume packet and both are converted from
        // centilitres: 500 cL/s and 100 cL give (5, 1), and -200 and 200 give (-2, 2).
        Assert.Equal(new[] { (5f, 1f), (-2f, 2f) }, points);
        Assert.Equal(new[] { PlateauOrFet15Indicator.PLATEAU }, indicators);
        Assert.Equal(TestEndMode.SavedByUser, complete.CompletionType);
        // The curve keeps only the volume packets as raw three-byte triples. Timer, flow, plateau
        // and end packets are left out.
        Assert.Equal(new byte[] { 0x20, 0x00, 0x64, 0x20, 0x00, 0xC8 }, complete.RealTimeCurve);
        // The temperature word at offset 0 (21) and the quality word at offset 10 (2) come back
        // through the trial parser.
        var trial = new ParserUSB(SymeTroTests.Spirobank()).ParseRealTimeSpirometry(complete.Results, complete.RealTimeCurve, TestType.FVC);
        Assert.Equal(TrialTypeCode.FVC, trial.TrialType);
        Assert.Equal(21, trial.TempCelsius);
        Assert.Equal(2, trial.QualityIndex);
    }

    [Fact]
    public void RealTimeStream_Silent_EndsWithDeviceTimeout()
    {
        var comm = new ValneviaCommUSB(new StandInUsb());
        TestCompleteArgs complete = null;
        using var done = new ManualResetEventSlim();
        comm.OnTestComplete += (s, e) => { complete = e; done.Set(); };

        // Nothing is fed, so every read fails. The longer 15-second wait leaves room for the
        // communication code's own timeout before it reports DeviceTimeout.
        comm.StartVCTest(TurbineType.Disposable, false);

        Assert.True(done.Wait(15000));
        Assert.Equal(TestEndMode.DeviceTimeout, complete.CompletionType);
        Assert.IsType<DeviceComunicationTimeOutException>(complete.Exception);
    }

    [Fact]
    public void RfidTag_IsParsedFromTheDeviceAnswer()
    {
        var usb = new StandInUsb();
        var tag = new byte[30];
        tag[0] = 0x03; tag[1] = 1; tag[3] = 12;                               // inserted, mouthpiece, disposable, 12 tests
        System.Text.Encoding.ASCII.GetBytes("RFT2403").CopyTo(tag, 4);
        System.Text.Encoding.ASCII.GetBytes("000123").CopyTo(tag, 12);
        // Errors are signed hundredths of a percent, high byte first: 0x0096 = 150 gives +1.50 and
        // 0xFF38 = -200 gives -2.00.
        tag[18] = 0x00; tag[19] = 0x96;                                       // +1.50 %
        tag[20] = 0xFF; tag[21] = 0x38;                                       // -2.00 %
        // The date is packed as year << 9 | month << 5 | day: 24 << 9 = 12288, plus 96, plus 15,
        // gives 12399 = 0x306F. It is stored as 0x30, 0x6F and read back with the year as 2024.
        int date = 24 << 9 | 3 << 5 | 15; tag[22] = (byte)(date >> 8); tag[23] = (byte)date;
        // Hour and minute, which give 09:45.
        tag[24] = 9; tag[25] = 45;
        // A two-byte length of 30 comes before the tag bytes.
        usb.Feed(0, 30);
        usb.Feed(tag);

        var info = new ValneviaCommUSB(usb).GetRfidData();

        Assert.Equal(0xCF, usb.Commands[0]);                                  // COD_RX_TAG
        Assert.True(info.IsRfidTurbineInserted);
        Assert.True(info.HasMouthPiece);
        Assert.False(info.IsReadingTagError);
        Assert.Equal(TurbineType.Disposable, info.TurbineType);
        Assert.Equal(12, info.TestNumber);
        // The lot at offset 4 and the number at offset 12 are joined with '-'.
        Assert.Equal("RFT2403-000123", info.SerialNumber);
        Assert.Equal((short)24, info.GetProductionYear());
        Assert.Equal(1.5f, info.ExpirationError);
        Assert.Equal(-2f, info.InspirationError);
        Assert.Equal(new DateTime(2024, 3, 15, 9, 45, 0), info.CalibrationDate);
    }

    [Fact]
    public void RfidTag_TooShort_IsAReadError()
    {
        var usb = new StandInUsb();
        // A four-byte answer is too short for the 30-byte layout. It must be flagged as a read
        // error and kept unchanged in Raw.
        usb.Feed(0, 4, 1, 2, 3, 4);

        var info = new ValneviaCommUSB(usb).GetRfidData();

        Assert.True(info.IsReadingTagError);
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, info.Raw);
    }

    [Fact]
    public void ArchiveDownload_GivesTheBytesWithProgress()
    {
        var usb = new StandInUsb();
        var archive = Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray();
        // A four-byte length, high byte first: 0x03E8 = 1000.
        usb.Feed(0, 0, 0x03, 0xE8);                    // 1000 bytes
        usb.Feed(archive);
        var comm = new ValneviaCommUSB(usb);
        var progress = new List<int>();
        CompleteArchiveArgs complete = null;
        using var done = new ManualResetEventSlim();
        comm.OnArchiveProgress += (s, e) => progress.Add(e.Value);
        comm.OnArchiveComplete += (s, e) => { complete = e; done.Set(); };

        comm.GetDeviceArchive();

        Assert.True(done.Wait(10000));
        Assert.Null(complete.Exception);
        Assert.Equal(archive, complete.Archive);
        Assert.Equal(0xB0, complete.DevicePid);
        // The first 512-byte chunk gives 512 / 1000 = 51.2, reported as 51. The remaining 488
        // bytes bring it to 100.
        Assert.Equal(new[] { 51, 100 }, progress);     // chunks of 512 bytes
    }

    [Fact]
    public void ArchiveDownload_EmptyArchive_IsReported()
    {
        var usb = new StandInUsb();
        // A zero length ends with DeviceArchiveEmptyException and a null archive instead of an
        // empty array.
        usb.Feed(0, 0, 0, 0);
        var comm = new ValneviaCommUSB(usb);
        CompleteArchiveArgs complete = null;
        using var done = new ManualResetEventSlim();
        comm.OnArchiveComplete += (s, e) => { complete = e; done.Set(); };

        comm.GetDeviceArchive();

        Assert.True(done.Wait(10000));
        Assert.Null(complete.Archive);
        Assert.IsType<DeviceArchiveEmptyException>(complete.Exception);
    }

    [Fact]
    public void Calibration_SortsStrokesIntoRanges_AndGivesTheCorrection()
    {
        var usb = new StandInUsb();
        // A length of 6 comes before the two stored device errors.
        usb.Feed(0, 6, 0, 0, 0, 0, 0, 0);              // former device errors: 0 %, 0 %
        // Each stroke is a flow packet (0x10, flow in cL/s, high byte first) followed by an end
        // code and the reached volume in cL.
        byte[] Stroke(short flowCl, byte code, short volumeCl) =>
            new byte[] { 0x10, (byte)(flowCl >> 8), (byte)flowCl, code, (byte)(volumeCl >> 8), (byte)volumeCl };
        const byte exp = 0xA1, ins = 0xA3;
        // 0x041A = 1050, read back as 1.050.
        usb.Feed(0x87, 0x04, 0x1A);                    // BTPS 1.050
        usb.Feed(Stroke(50, exp, 250));                // 2.50 L: more than 10 % off, not counted
        usb.Feed(Stroke(50, exp, 306)); usb.Feed(Stroke(-60, ins, 297));     // slow: +2 %, -1 %
        usb.Feed(Stroke(200, exp, 303)); usb.Feed(Stroke(-200, ins, 300));   // medium: +1 %, 0 %
        usb.Feed(Stroke(600, exp, 300)); usb.Feed(Stroke(-600, ins, 294));   // fast: 0 %, -2 %
        // 0x86 ends the acquisition. A four-byte length of 2 and the two result bytes follow it.
        usb.Feed(0x86, 0, 0, 0, 2, 0xAB, 0xCD);        // end of acquisition and its results block

        var comm = new ValneviaCommUSB(usb);
        var phases = new List<CalibrationRange>();
        var rejected = new List<CalibrationReachedVolumeError?>();
        CalibrationResultsArgs results = null;
        CalibrationRealTimeCompleteArgs acquisition = null;
        using var done = new ManualResetEventSlim();
        comm.OnCalibrationChangePhase += (s, e) => phases.Add(e.ComputedRange);
        comm.OnCalibrationReachedRangeVolume += (s, e) => { if (e.Error != null) rejected.Add(e.Error); };
        comm.OnCalibrationResults += (s, e) => results = e;
        comm.OnCalibrationRealTimeAcquisitionComplete += (s, e) => { acquisition = e; done.Set(); };
        var ranges = new Dictionary<CalibrationRange, double[]>
        {
            [CalibrationRange.Slow] = new[] { 0.0, 1.0 }, [CalibrationRange.Medium] = new[] { 1.0, 3.0 }, [CalibrationRange.Fast] = new[] { 3.0, 12.0 }
        };

        // 3 is the syringe in litres (300 cL is asserted). The ranges are in L/s, so flow 50 cL/s
        // = 0.5 L/s is Slow, 200 is Medium and 600 is Fast. The Theory below shows how 3f and 6f
        // act as outcome thresholds.
        comm.StartCalibration(TurbineType.Reusable, 3, ranges, 10, 1, 3f, 6f, false);

        Assert.True(done.Wait(10000));
        Assert.Equal(1.05, comm.GetBtps(), 3);
        // Phases must change in range order, once each.
        Assert.Equal(new[] { CalibrationRange.Slow, CalibrationRange.Medium, CalibrationRange.Fast }, phases);
        // The 2.50 L stroke is reported once with this error and left out of the means.
        Assert.Equal(new CalibrationReachedVolumeError?[] { CalibrationReachedVolumeError.NotEnoughReachedVolumeToChangePhase }, rejected);
        // weighted mean errors: expiration (2 + 1 + 0) / 3 = 1 %, inspiration (-1 + 0 - 2) / 3 = -1 %
        Assert.Equal(1f, results.ResultingCorrection.GetErrorPercentage(FlowDirection.Expiring), 2);
        Assert.Equal(-1f, results.ResultingCorrection.GetErrorPercentage(FlowDirection.Inspiring), 2);
        Assert.Equal(CalibrationOutcome.Pass, results.Outcome);
        // 306 cL is reported as 3.06 L.
        Assert.Equal(3.06, results.ExpirationVolumes[CalibrationRange.Slow], 3);
        Assert.Equal(2.94, results.InspirationVolumes[CalibrationRange.Fast], 3);
        Assert.Equal(new byte[] { 0xAB, 0xCD }, acquisition.Results);
        Assert.Equal(300, acquisition.SyringeVolume_cL);
    }

    [Theory]
    [InlineData(false, 4f, CalibrationOutcome.Corrected)]
    [InlineData(false, 7f, CalibrationOutcome.Fail)]
    [InlineData(true, 4f, CalibrationOutcome.Fail_Within_Range)]
    public void Calibration_OutcomeFollowsTheThresholds(bool isCheck, float errorPercent, CalibrationOutcome expected)
    {
        var usb = new StandInUsb();
        usb.Feed(0, 6, 0, 0, 0, 0, 0, 0);
        // With 4 % this is round(300 × 1.04) = 312 cL, and with 7 % it is 321 cL.
        short volume = (short)Math.Round(300 * (1 + errorPercent / 100));
        // One expiring stroke (+50 cL/s) and one inspiring stroke (0xFFCE = -50 cL/s) carry the
        // same volume, so both directions show the same error. The single Slow range spanning 0–12
        // L/s takes both.
        usb.Feed(0x10, 0, 50, 0xA1, (byte)(volume >> 8), (byte)volume, 0x10, 0xFF, 0xCE, 0xA3, (byte)(volume >> 8), (byte)volume);
        var comm = new ValneviaCommUSB(usb);
        CalibrationResultsArgs results = null;
        using var done = new ManualResetEventSlim();
        comm.OnCalibrationResults += (s, e) => { results = e; done.Set(); };

        comm.StartCalibration(TurbineType.Reusable, 3, new Dictionary<CalibrationRange, double[]> { [CalibrationRange.Slow] = new[] { 0.0, 12.0 } },
            10, 1, 3f, 6f, false, isCalibrationCheck: isCheck);

        Assert.True(done.Wait(10000));
        // 4 % lies between 3 and 6 and is Corrected, but a calibration check at 4 % is
        // Fail_Within_Range. 7 % is above 6 and fails.
        Assert.Equal(expected, results.Outcome);
    }

    [Fact]
    public void DeviceInfo_NotRead_IsNoDevice()
    {
        byte[] rawInfo = null;
        ushort pid = 0;

        // the device-info control request fails: no device, not a device in boot mode with a product id and no info
        Assert.Equal(0, new ValneviaCommUSB(new StandInUsb()).GetDeviceInfo(ref rawInfo, ref pid));
        // The product id must stay 0 when the info is not read.
        Assert.Equal(0, pid);
    }
}

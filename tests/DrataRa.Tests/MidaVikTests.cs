/*
 * Tests reading spirometer archives from legacy .valnevia and .mirx files, and driving a device
 * over USB through a scripted link: archive download, real-time VC and FVC, calibration and a
 * capability check. File tests build a virtual device from bytes made by the SymeTroTests helpers.
 * USB tests swap the shared ValneviaCommUSB for one over AlvaRoTests.StandInUsb, queue the
 * device's replies with Feed and check the commands sent through Commands. Results arrive through
 * device events, so each test waits on a ManualResetEventSlim set in the handler and fails through
 * Assert.True if the wait times out.
 */
using System.Reflection;
using AlvaRo;
using BradeRio;
using MidaVik;
using VeldaTia;
using Xunit;

namespace DrataRa.Tests;

public class MidaVikTests
{
    // Runs Send callbacks on the calling thread with itself as the current context, as a UI dispatcher does.
    private sealed class InlineContext : SynchronizationContext
    {
        /// <summary>
        /// Current is set to this instance for the callback and restored in finally, so code run
        /// through Send sees the same context a dispatcher thread would.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try { d(state); } finally { SetSynchronizationContext(previous); }
        }
    }

    // Legacy .valnevia file: three header bytes, then the raw archive; the device comes from the file name.
    private static ValneviaVirtualDevice DeviceFromLegacyFile(byte[] archive) =>
        new MirfileManager().GetVirtualDeviceFromValneviaFile(new byte[] { 0, 0, 0 }.Concat(archive).ToArray(),
            "4096_A23-0001_5.1", FileType.Legacy_Valnevia_file);

    private static (GetArchiveCompleteArgs result, List<int> progress) GetArchive(ValneviaVirtualDevice device, VeldaTiaConfiguration configuration)
    {
        GetArchiveCompleteArgs result = null;
        var progress = new List<int>();
        using var done = new ManualResetEventSlim();
        // Progress may be raised from another thread, so additions to the list are locked.
        device.OnGetArchiveProgress += (s, e) => { lock (progress) progress.Add(e.Value); };
        device.OnGetArchiveComplete += (s, e) => { result = e; done.Set(); };
        var previous = SynchronizationContext.Current;
        // InlineContext is current only while GetArchive is called and is put back before the
        // wait, as a UI thread would start the download and go on.
        SynchronizationContext.SetSynchronizationContext(new InlineContext());
        try { device.GetArchive(configuration); } finally { SynchronizationContext.SetSynchronizationContext(previous); }
        Assert.True(done.Wait(10000));
        return (result, progress);
    }

    [Fact]
    public void ArchiveFile_WithoutInterpretation_GivesSessionsAndTrials()
    {
        // device type 4096 is below SPIROBANKGP, so its words are high byte first
        var device = DeviceFromLegacyFile(SymeTroTests.BuildArchive("BIANCHI", highByteFirst: true));
        Assert.Equal(DeviceType.Spirobank, device.DeviceInfoFromfile.TypeId);

        var (result, progress) = GetArchive(device, null);

        Assert.Null(result.Exception);
        Assert.Equal(1, result.NumOfRecords);
        var session = Assert.Single(result.Archive.Sessions);
        Assert.Equal("BIANCHI", session.Patient.LastName);
        var trial = Assert.Single(session.Trials);
        Assert.Equal(TrialTypeCode.FVC, trial.TrialType);
        Assert.Equal(new DateTime(2024, 3, 15, 10, 30, 5), trial.DateAndTime);
        Assert.Equal(100, progress.Last());     // parsing has the whole bar without interpretation
    }

    [Fact]
    public void ArchiveFile_WithInterpretation_CompletesAfterInterpretation()
    {
        var device = DeviceFromLegacyFile(SymeTroTests.BuildArchive(highByteFirst: true));
        var configuration = new VeldaTiaConfiguration(PredictedValuesProvider.GLI, null, QualityControlGradeVersion.ATS_ERS_2005,
            AutomaticInterpretationVersion.ATS_ERS_2005, default, overrideSessionPredictedProviders: true);

        var (result, progress) = GetArchive(device, configuration);

        Assert.Null(result.Exception);
        var session = Assert.Single(result.Archive.Sessions);
        Assert.Single(session.Trials);
        // parsing fills 15 of the bar; interpretation of the one session reports 0, then the bar goes on from 15
        Assert.Equal(15, progress.Max());
    }

    [Fact]
    public void EmptyArchiveFile_CompletesWithNoRecords_EvenWithInterpretation()
    {
        // A 16-byte archive with the header word written high byte first and the FF FF FF FF end
        // marker at offset 10, the offset where SpirodocArchive puts its first record, so it holds
        // no records.
        var archive = new byte[16];
        SymeTroTests.Word(archive, 0, 13, highFirst: true);
        archive[10] = archive[11] = archive[12] = archive[13] = 0xFF;
        var configuration = new VeldaTiaConfiguration(PredictedValuesProvider.GLI, null, QualityControlGradeVersion.ATS_ERS_2005,
            AutomaticInterpretationVersion.ATS_ERS_2005, default, overrideSessionPredictedProviders: true);

        var (result, _) = GetArchive(DeviceFromLegacyFile(archive), configuration);

        Assert.Empty(result.Archive.Sessions);
        Assert.Equal(0, result.NumOfRecords);
    }

    [Theory]
    [InlineData(".valnevia", FileType.Legacy_Valnevia_file)]
    [InlineData(".mirx", FileType.new_ValneviaX_file)]
    [InlineData(".MIRX", FileType.Unknown)]
    public void FileType_ComesFromTheExactExtension(string extension, FileType expected)
    {
        // ".MIRX" maps to Unknown, so the extension match is case-sensitive.
        Assert.Equal(expected, new MirfileManager().GetFileType(extension));
    }

    [Fact]
    public void MalformedFiles_AreRejected()
    {
        var manager = new MirfileManager();
        // An Unknown file type returns null and doesn't throw. A legacy file named without the
        // underscore-separated form used by DeviceFromLegacyFile throws, and so do ten zero bytes
        // given as a .mirx.
        Assert.Null(manager.GetVirtualDeviceFromValneviaFile(new byte[20], "x", FileType.Unknown));
        Assert.Throws<SymeTro.BadValneviaFileNameException>(() =>
            manager.GetVirtualDeviceFromValneviaFile(new byte[20], "spirobank", FileType.Legacy_Valnevia_file));
        Assert.Throws<SymeTro.DeviceUnknownException>(() =>
            manager.GetVirtualDeviceFromValneviaFile(new byte[10], "a.mirx", FileType.new_ValneviaX_file));
    }

    // The program's USB device (ValneviaDevice on the shared ValneviaCommUSB) over a scripted link.
    private static ValneviaDevice UsbDevice(AlvaRoTests.StandInUsb usb)
    {
        // Reflection replaces the private static _instance with a ValneviaCommUSB over the
        // scripted link, so the device built next talks to usb. Each call installs a new one, so
        // no queued replies carry over between tests.
        typeof(ValneviaCommUSB).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, new ValneviaCommUSB(usb));
        return new ValneviaDevice(CommunicationType.USB) { Info = SymeTroTests.Spirobank(), Status = new DeviceStatus() };
    }

    // Spirodoc archive, words low byte first: main records of 262 bytes (no curve points) from offset 10, chained by
    // NEXTREC (words from the first record), each with its patient, test flags and parameter words; then FF FF FF FF.
    private static byte[] SpirodocArchive(params (string lastName, int testFlags, int parametersAt, int[] values)[] records)
    {
        const int first = 10, length = 262;
        // The header, one 262-byte record per entry and the 4-byte end marker: for two records, 10
        // + 524 + 4 = 538 bytes.
        var a = new byte[first + records.Length * length + 4];
        SymeTroTests.Word(a, 0, first + 3);
        for (int r = 0; r < records.Length; r++)
        {
            int at = first + r * length;
            // Record r gets (r+1)*131: 131 for the first record. For the last record it points at
            // the end marker, for example 262 words (524 bytes) after the first record when there
            // are two.
            SymeTroTests.Word(a, at, (r + 1) * length / 2);
            System.Text.Encoding.ASCII.GetBytes(records[r].lastName).CopyTo(a, at + 68);
            SymeTroTests.Word(a, at + 120, 1);                       // unit format: values as written
            SymeTroTests.Word(a, at + 148, records[r].testFlags);
            // Values are consecutive words from parametersAt within the record, so 450, 380 and
            // 812 of the first record land at 156, 158 and 160.
            for (int i = 0; i < records[r].values.Length; i++) SymeTroTests.Word(a, at + records[r].parametersAt + 2 * i, records[r].values[i]);
        }
        a[^4] = a[^3] = a[^2] = a[^1] = 0xFF;
        return a;
    }

    private static GetArchiveCompleteArgs DownloadArchive(ValneviaDevice device)
    {
        GetArchiveCompleteArgs result = null;
        using var done = new ManualResetEventSlim();
        device.OnGetArchiveComplete += (s, e) => { result = e; done.Set(); };
        var previous = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(new InlineContext());      // started from the UI thread
        try { device.GetArchive(); } finally { SynchronizationContext.SetSynchronizationContext(previous); }
        Assert.True(done.Wait(20000));
        return result;
    }

    [Fact]
    public void UsbArchive_OfTwoPatients_GivesTheirTrialsAndValues()
    {
        var usb = new AlvaRoTests.StandInUsb();
        // FVC record: FVC 4.50 L, FEV1 3.80 L, PEF 8.12 L/s first in its parameter area; VC record: VC 3.90 L first in its own
        var archive = SpirodocArchive(("ROSSI", 8, 156, new[] { 450, 380, 812 }), ("BIANCHI", 2, 226, new[] { 390 }));
        // The first reply is four bytes ending in the archive length, high byte first: 538 =
        // 0x021A gives 0x02, 0x1A. The archive follows.
        usb.Feed(0, 0, (byte)(archive.Length >> 8), (byte)archive.Length);
        usb.Feed(archive);

        var result = DownloadArchive(UsbDevice(usb));

        Assert.Null(result.Exception);
        Assert.Equal(0xC0, usb.Commands[0]);                 // cod_ARC
        // Sessions are picked by last name, so their order doesn't matter. The written 450, 380
        // and 812 come back as 4.5, 3.8 and 8.12.
        var fvc = Assert.Single(result.Archive.Sessions.Single(s => s.Patient.LastName == "ROSSI").Trials);
        Assert.Equal(TrialTypeCode.FVC, fvc.TrialType);
        Assert.Equal(4.5, fvc.GetParamaterMeasuredValue(ParameterCode.FVC), 3);
        Assert.Equal(3.8, fvc.GetParamaterMeasuredValue(ParameterCode.FEV1), 3);
        Assert.Equal(8.12, fvc.GetParamaterMeasuredValue(ParameterCode.PEF), 3);
        // the record's other positions name codes that one byte can't hold: none stands in as an oximetry parameter
        Assert.DoesNotContain(fvc.Parameters, p => p.Code.ToString().StartsWith("OXI_"));
        var vc = Assert.Single(result.Archive.Sessions.Single(s => s.Patient.LastName == "BIANCHI").Trials);
        Assert.Equal(TrialTypeCode.VC, vc.TrialType);
        Assert.Equal(3.9, vc.GetParamaterMeasuredValue(ParameterCode.VC), 3);
    }

    [Fact]
    public void UsbArchive_Empty_ReachesTheCallerAsAnError()
    {
        var usb = new AlvaRoTests.StandInUsb();
        // A zero length is the whole reply. The empty archive reaches the caller as the completion
        // event's Exception with no Archive, not as a throw from GetArchive.
        usb.Feed(0, 0, 0, 0);

        var result = DownloadArchive(UsbDevice(usb));

        Assert.Null(result.Archive);
        Assert.IsType<AlvaRo.DeviceArchiveEmptyException>(result.Exception);
    }

    [Fact]
    public void RealTimeVc_OverUsb_GivesTheVolumeTimeCurve()
    {
        var usb = new AlvaRoTests.StandInUsb();
        // The results block is all zeros except the word at 84, which holds 390 and comes back as
        // VC 3.9 L.
        var results = new byte[120];                          // Spirodoc real-time results, low byte first
        SymeTroTests.Word(results, 84, 390);                  // first VC parameter: VC 3.90 L
        // stream packets [channel, high, low]: 0x40 time step 10 ms, 0x20 volume (cL from 5000), 0xA2 end, then the results
        usb.Feed(0x40, 0x00, 0x0A, 0x20, 0x13, 0xEC, 0x20, 0x14, 0x82, 0xA2, 0, 0, 0, (byte)results.Length);
        usb.Feed(results);
        var device = UsbDevice(usb);
        TrialSpiro trial = null;
        using var done = new ManualResetEventSlim();
        device.OnVcComplete += (s, t) => { trial = t; done.Set(); };

        device.StartTest(TestType.VC, TurbineType.Reusable);

        Assert.True(done.Wait(10000));
        Assert.Equal(0x02, usb.Commands[0]);                  // cod_VC
        Assert.Equal(3.9, trial.GetParamaterMeasuredValue(ParameterCode.VC), 3);
        // compressed VC curve: protocol version, 1 (VC), the time step, ..., then the volume words after a 15-byte header
        Assert.Equal(new byte[] { 1, 0x00, 0x0A }, trial.CurvePointsCompressed.Skip(1).Take(3).ToArray());
        // The curve holds the raw words 5100 and 5250 as sent, not the volumes above zero.
        Assert.Equal(new byte[] { 0x13, 0xEC, 0x14, 0x82 }, trial.CurvePointsCompressed.Skip(15).ToArray());
    }

    [Fact]
    public void RealTimeFvc_SilentDevice_ReachesTheCallerAsAnError()
    {
        // Nothing is fed, so the device never answers and the time-out reaches the test through
        // OnError within 15 s.
        var device = UsbDevice(new AlvaRoTests.StandInUsb());
        ErrorsArgs error = null;
        using var done = new ManualResetEventSlim();
        device.OnError += (s, e) => { error = e; done.Set(); };

        device.StartTest(TestType.FVC, TurbineType.Reusable);

        Assert.True(done.Wait(15000));
        Assert.IsType<DeviceComunicationTimeOutException>(error.Exception);
    }

    [Fact]
    public void UsbArchive_StartedWithoutAContext_IsParsed()
    {
        var usb = new AlvaRoTests.StandInUsb();
        var archive = SymeTroTests.BuildArchive();
        usb.Feed(0, 0, (byte)(archive.Length >> 8), (byte)archive.Length);
        usb.Feed(archive);
        var device = UsbDevice(usb);
        GetArchiveCompleteArgs result = null;
        using var done = new ManualResetEventSlim();
        device.OnGetArchiveComplete += (s, e) => { result = e; done.Set(); };
        var previous = SynchronizationContext.Current;
        // No context is current and the configuration is null. The archive from BuildArchive with
        // its default arguments must still be parsed, and OnGetArchiveComplete must still be
        // raised.
        SynchronizationContext.SetSynchronizationContext(null);
        try { device.GetArchive(null); } finally { SynchronizationContext.SetSynchronizationContext(previous); }

        Assert.True(done.Wait(20000));
        Assert.Equal("ROSSI", Assert.Single(result.Archive.Sessions).Patient.LastName);
    }

    [Fact]
    public void RealTimeVc_OverUsb_LivePointsAreTheVolumesSent()
    {
        var usb = new AlvaRoTests.StandInUsb();
        // volumes in cL from a zero of 5000: 1.00 L, 2.50 L; then the end and a results block
        usb.Feed(0x40, 0x00, 0x0A, 0x20, 0x13, 0xEC, 0x20, 0x14, 0x82, 0xA2, 0, 0, 0, 120);
        usb.Feed(new byte[120]);
        var device = UsbDevice(usb);
        var volumes = new List<double>();
        using var done = new ManualResetEventSlim();
        device.OnVcVolumeTime += (s, e) => volumes.Add(e.Volume);
        device.OnVcComplete += (s, t) => done.Set();

        device.StartTest(TestType.VC, TurbineType.Reusable);

        Assert.True(done.Wait(10000));
        // Each OnVcVolumeTime volume is in litres above the zero: (5100 - 5000) / 100 = 1.00 and
        // (5250 - 5000) / 100 = 2.50.
        Assert.Equal(new[] { 1.0, 2.5 }, volumes.Select(v => Math.Round(v, 2)));
    }

    [Fact]
    public void Calibration_OverUsb_CompletesWithTheRangeFlowAverages()
    {
        var usb = new AlvaRoTests.StandInUsb();
        usb.Feed(0, 6, 0, 0, 50, 0, 0, 0);                    // former device errors: expiratory -0.50 %, inspiratory 0 %
        usb.Feed(0x30, 0x00, 0x0A);                           // volume step
        // per range two strokes each way: flow (cL/s), volume, then the stroke volume (cL; 0xA1 out, 0xA3 in):
        // range errors out +1 / +2 / 0 %, in -1 / -2 / 0 %
        short[] flows = { 200, -190, 210, -200, 600, -580, 620, -600, 1000, -980, 1020, -1000 };
        short[] volumes = { 302, 298, 304, 296, 306, 294, 306, 294, 300, 300, 300, 300 };
        for (int i = 0; i < flows.Length; i++)
            usb.Feed(0x10, (byte)(flows[i] >> 8), (byte)flows[i], 0x20, 0x01, 0x2C, flows[i] > 0 ? (byte)0xA1 : (byte)0xA3,
                (byte)(volumes[i] >> 8), (byte)volumes[i]);
        usb.Feed(0x86, 0, 0, 0, 120);                         // end of acquisition and its results block
        usb.Feed(new byte[120]);
        var device = UsbDevice(usb);
        Calibration calibration = null;
        using var done = new ManualResetEventSlim();
        device.OnCalibrationComplete += (s, e) => { calibration = e.Calibration; done.Set(); };

        device.StartCalibration(new CalibrationConfiguration(TurbineType.Reusable, 3, 15, 2));

        Assert.True(done.Wait(10000));
        Assert.Equal(CalibrationOutcome.Pass, calibration.Outcome);
        // 3.06 L is the 306 cL outward stroke volume of the medium range.
        Assert.Equal(3.06, calibration.MediumFvc_L, 3);
        Assert.Equal(new[] { -0.5, 0, 0.5, -1 }, new[] { calibration.FormerDeviceExpirationError, calibration.FormerDeviceInspirationError,
            calibration.ExpirationError, calibration.InspirationError }.Select(f => Math.Round(f, 2)));
        // Each peak is the mean of its range's two flows in that direction, converted from cL/s to
        // L/s. Slow out is (200 + 210) / 2 = 205, giving 2.05; slow in, 190 and 200, gives 1.95.
        // Fast gives 10.1 and 9.9.
        Assert.Equal(new[] { 2.05, 1.95, 6.1, 5.9, 10.1, 9.9 }, new[] { calibration.SlowPef_Ls, calibration.SlowPif_Ls,
            calibration.MediumPef_Ls, calibration.MediumPif_Ls, calibration.FastPef_Ls, calibration.FastPif_Ls }.Select(f => Math.Round(f, 2)));
    }

    [Fact]
    public void Calibration_OverUsb_CancelledByTheDevice_IsAborted()
    {
        var usb = new AlvaRoTests.StandInUsb();
        // Former errors are all zero, then one flow of 0x00C8 = 200 cL/s, then the cancel code.
        // The device's cancel reaches the caller as AbortedByUser on OnCalibrationAborted.
        usb.Feed(0, 6, 0, 0, 0, 0, 0, 0, 0x10, 0x00, 0xC8, 0x1C, 0, 0);      // a flow, then cod_CAN
        var device = UsbDevice(usb);
        TestEndMode? aborted = null;
        using var done = new ManualResetEventSlim();
        device.OnCalibrationAborted += (s, e) => { aborted = e; done.Set(); };

        device.StartCalibration(new CalibrationConfiguration(TurbineType.Reusable, 3));

        Assert.True(done.Wait(10000));
        Assert.Equal(TestEndMode.AbortedByUser, aborted);
    }

    [Fact]
    public void Capability_OnADeviceWithoutInfo_IsNotRestrictedByType()
    {
        var device = UsbDevice(new AlvaRoTests.StandInUsb());
        // With Info null there is no device type to check, and SendArchive is reported as
        // supported.
        device.Info = null;

        Assert.True(device.IsCapabilitySupported(DeviceCapability.SendArchive));
    }

    [Fact]
    public void RealTimeVc_OnADisposableTurbineOnlyDevice_StreamsItsVolumes()
    {
        var usb = new AlvaRoTests.StandInUsb();
        // Only the time step and two volumes are fed, with no end packet or results. So the test
        // waits for the second live volume, not for OnVcComplete, on a minispirlight device
        // started with a Disposable turbine.
        usb.Feed(0x40, 0x00, 0x0A, 0x20, 0x13, 0xEC, 0x20, 0x14, 0x82);
        var device = UsbDevice(usb);
        device.Info.TypeId = DeviceType.minispirlight;
        var volumes = new List<double>();
        using var done = new ManualResetEventSlim();
        device.OnVcVolumeTime += (s, e) => { volumes.Add(e.Volume); if (volumes.Count == 2) done.Set(); };

        device.StartTest(TestType.VC, TurbineType.Disposable);

        Assert.True(done.Wait(10000));
        Assert.Equal(new[] { 1.0, 2.5 }, volumes.Select(v => Math.Round(v, 2)));
    }
}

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
        device.OnGetArchiveProgress += (s, e) => { lock (progress) progress.Add(e.Value); };
        device.OnGetArchiveComplete += (s, e) => { result = e; done.Set(); };
        var previous = SynchronizationContext.Current;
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
        Assert.Equal(expected, new MirfileManager().GetFileType(extension));
    }

    [Fact]
    public void MalformedFiles_AreRejected()
    {
        var manager = new MirfileManager();
        Assert.Null(manager.GetVirtualDeviceFromValneviaFile(new byte[20], "x", FileType.Unknown));
        Assert.Throws<SymeTro.BadValneviaFileNameException>(() =>
            manager.GetVirtualDeviceFromValneviaFile(new byte[20], "spirobank", FileType.Legacy_Valnevia_file));
        Assert.Throws<SymeTro.DeviceUnknownException>(() =>
            manager.GetVirtualDeviceFromValneviaFile(new byte[10], "a.mirx", FileType.new_ValneviaX_file));
    }
}

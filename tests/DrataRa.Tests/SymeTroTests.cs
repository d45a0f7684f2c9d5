using BradeRio;
using SymeTro;
using Xunit;

namespace DrataRa.Tests;

public class SymeTroTests
{
    // Spirodoc family, protocol 0: words as the device's "BigEndian" (low byte first), archive header of 10 bytes,
    // records chained by NEXTREC.
    internal static DeviceInfo Spirobank() => new DeviceInfo
    {
        Protocol = 0, TypeId = DeviceType.Spirobank, Endianness = Endianness.BigEndian, SerialNumber = "A23-0001"
    };

    internal static void Word(byte[] b, int at, int value, bool highFirst = false)
    {
        b[at + (highFirst ? 1 : 0)] = (byte)value;
        b[at + (highFirst ? 0 : 1)] = (byte)(value >> 8);
    }

    // One main FVC record at offset 10 (262 bytes + curves), then the FF FF FF FF end mark.
    // highByteFirst: the device's "LittleEndian" words.
    internal static byte[] BuildArchive(string lastName = "ROSSI", bool highByteFirst = false)
    {
        const int rec = 10, recLen = 262 + 6;
        var a = new byte[rec + recLen + 4];
        void W(int at, int value) => Word(a, at, value, highByteFirst);
        W(0, rec + 3);                 // PUNTA_ARCHIVIO: first record = value - 3
        W(6, 100);                     // step_FV_base_A
        W(8, 200);                     // ampli_FLUSSO_A
        W(rec, recLen / 2);            // NEXTREC: words to the next record
        W(rec + 10, 22);               // temperature
        W(rec + 12, 15); W(rec + 14, 3); W(rec + 16, 2024);  // visit 15/03/2024
        W(rec + 18, 10); W(rec + 20, 30); W(rec + 22, 5);    // 10:30:05
        W(rec + 28, 77);               // gender M
        W(rec + 32, 1); W(rec + 34, 2); W(rec + 36, 1960);   // born 01/02/1960
        W(rec + 38, 175); W(rec + 40, 80);
        W(rec + 44, 42);               // cod_ID
        System.Text.Encoding.ASCII.GetBytes(lastName).CopyTo(a, rec + 68);
        System.Text.Encoding.ASCII.GetBytes("MARIO").CopyTo(a, rec + 88);
        W(rec + 120, 1);               // unit format: values as written
        W(rec + 148, 8);               // FLTEST: FVC
        W(rec + 152, 3);               // QUALITY
        W(rec + 156, 0x1234);          // first FVC parameter
        W(rec + 254, 1); W(rec + 258, 1); W(rec + 260, 1);   // NUMVT, NUMEXP, NUMINS
        a[rec + 262] = 0x11; a[rec + 263] = 0x22; a[rec + 264] = 0x33; a[rec + 265] = 0x44; a[rec + 266] = 0x55; a[rec + 267] = 0x66;
        a[^4] = a[^3] = a[^2] = a[^1] = 0xFF;
        return a;
    }

    internal static ArchiveParsingCompleteArgs Parse(ParserBase parser, byte[] archive)
    {
        ArchiveParsingCompleteArgs result = null;
        using var done = new ManualResetEventSlim();
        parser.OnArchiveParsingComplete += (s, e) => { result = e; done.Set(); };
        var previous = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        try { parser.ParseArchive(archive); } finally { SynchronizationContext.SetSynchronizationContext(previous); }
        Assert.True(done.Wait(10000));
        return result;
    }

    [Fact]
    public void ArchiveFile_IsReadBackIntoSessionsAndTrials()
    {
        var file = ValneviaFiles.createValneviaXfileFromArchive(BuildArchive(), new byte[30]);
        var raw = ParserFile.GetRawArchiveFromValneviaXFile(file);

        var e = Parse(new ParserFile(Spirobank()), raw);

        var session = Assert.Single(e.Archive.Sessions);
        Assert.Equal("ROSSI", session.Patient.LastName);
        Assert.Equal(GenderCode.Male, session.Patient.Gender);
        Assert.Equal(new DateTime(1960, 2, 1), session.Patient.DateOfBirth);
        Assert.Equal("A23-0001_42", session.Patient.CodIdFromDevice);
        var trial = Assert.IsType<TrialSpiro>(Assert.Single(session.Trials));
        Assert.Equal(TrialTypeCode.FVC, trial.TrialType);
        Assert.Equal(new DateTime(2024, 3, 15, 10, 30, 5), trial.DateAndTime);
        Assert.Equal(3, trial.QualityIndex);
        // compressed parameters: version 1, then code, 0, length, value high byte first
        Assert.Equal(new byte[] { 1, (byte)ParameterCode.FVC, 0, 2, 0x12, 0x34 }, trial.ParametersCompressed.Take(6).ToArray());
        // compressed curve: 30-byte header, then exp, ins and volume-time points (2 bytes each)
        Assert.Equal(new byte[] { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66 }, trial.CurvePointsCompressed.Skip(30).ToArray());
    }

    [Fact]
    public void RealTimeFvc_IsParsedIntoATrial()
    {
        var b = new byte[120 + 6];
        Word(b, 0, 23);                      // temperature
        Word(b, 2, 500);                     // step_FV_base_A
        Word(b, 4, 2000);                    // ampli_FLUSSO_A
        Word(b, 6, 8);                       // FLTEST: FVC
        Word(b, 10, 4);                      // QUALITY
        Word(b, 14, 0x0456);                 // first FVC parameter
        Word(b, 112, 1); Word(b, 116, 1); Word(b, 118, 1);
        b[120] = 1; b[121] = 2; b[122] = 3; b[123] = 4; b[124] = 5; b[125] = 6;

        var trial = new ParserUSB(Spirobank()).ParseRealTimeSpirometry(b, Array.Empty<byte>(), TestType.FVC);

        Assert.Equal(TrialTypeCode.FVC, trial.TrialType);
        Assert.Equal(23, trial.TempCelsius);
        Assert.Equal(4, trial.QualityIndex);
        Assert.Equal(new byte[] { 1, (byte)ParameterCode.FVC, 0, 2, 0x04, 0x56 }, trial.ParametersCompressed.Take(6).ToArray());
        // header: flow scale 2000/10000 L/s x 10000 = 2000, volume divisor 100 (not a Spirodoc-coded family), step 500
        Assert.Equal(new byte[] { 0, 0, 0x07, 0xD0, 0, 100, 0x01, 0xF4 }, trial.CurvePointsCompressed.Take(8).ToArray());
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, trial.CurvePointsCompressed.Skip(30).ToArray());
    }

    [Fact]
    public void ValneviaXFile_TooShort_IsRejected()
    {
        Assert.Null(ParserFile.GetRawArchiveFromValneviaXFile(new byte[10]));
        Assert.Throws<DeviceUnknownException>(() => ParserFile.GetDeviceInfo(new byte[10]));
    }

    [Fact]
    public void UnknownDevice_ParseArchive_Throws()
    {
        var parser = new ParserFile(new DeviceInfo { TypeId = DeviceType.UNKNOWN });
        Assert.Throws<DeviceProtocolNotFoundException>(() => parser.ParseArchive(new byte[16]));
    }

    [Fact]
    public void ArchiveOverClassicBluetooth_IsParsed()
    {
        var e = Parse(new ParserStandardBt(Spirobank()), BuildArchive());

        Assert.Equal("ROSSI", Assert.Single(e.Archive.Sessions).Patient.LastName);
    }

    [Fact]
    public void RealTimeVc_WithAPartTripletAtTheEnd_KeepsItsCurve()
    {
        var curve = new byte[] { 0x30, 0x00, 0x0A, 0x10, 0x01, 0x2C, 0x10, 0x01 };

        var trial = new ParserUSB(Spirobank()).ParseRealTimeSpirometry(new byte[126], curve, TestType.VC);

        Assert.Equal(new byte[] { 0x01, 0x2C }, trial.CurvePointsCompressed.Skip(15).ToArray());
    }

    [Fact]
    public void Calibration_WithNoInspirationInARange_IsParsed()
    {
        var curve = new byte[] { 0x30, 0x00, 0x0A, 0x10, 0x00, 0xC8, 0x10, 0x00, 0xD2 };   // 2.00 and 2.10 L/s out only
        var ranges = new Dictionary<CalibrationRange, double[]> { [CalibrationRange.Slow] = new[] { 1.0, 4.0 } };

        var calibration = new ParserUSB(Spirobank()).ParseCalibration(new byte[120], curve, ranges, 0, 0, 0, 0, 300);

        Assert.Equal(2.05, calibration.SlowPef_Ls, 2);
        Assert.Equal(0, calibration.SlowPif_Ls);
    }

    [Fact]
    public void BleFvc_VcFev1_CarriesIntoTheHighByte()
    {
        var results = new byte[12 + 60];
        Word(results, 4, 1000);              // ampli_FLUSSO_A
        Word(results, 12, 0x00F0);           // FVC
        Word(results, 14, 0x0020);           // FEV1
        var device = new DeviceInfo { TypeId = DeviceType.QRK, Endianness = Endianness.BigEndian };

        var trial = new ParserBluetooth(device).ParseRealTimeSpirometry(results, Array.Empty<byte>(), TestType.FVC);

        Assert.Equal(new byte[] { (byte)ParameterCode.VCFV1, 0, 2, 0x01, 0x10 }, trial.ParametersCompressed.TakeLast(5).ToArray());
    }

    [Fact]
    public void BleDeviceInfo_CalibrationYearIsTwoBytes()
    {
        var raw = new byte[25];
        raw[0] = 1; raw[24] = 1;                                                 // codProt 1: a QRK by its name
        raw[13] = 10; raw[14] = 30; raw[15] = 5; raw[16] = 15; raw[17] = 3; raw[18] = 0x07; raw[19] = 0xE8;   // 15/03/2024 10:30:05

        var info = ParserBluetooth.GetDeviceInfo(raw, "00:11", "BK-014-0A.0001");

        Assert.Equal(new DateTime(2024, 3, 15, 10, 30, 5), info.LastCalibrationCheck);
    }
}

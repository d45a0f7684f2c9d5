/*
 * Checks the shared data helpers: reading stored spirometry and oximetry curves back into points,
 * converting measure units, filtering and round-tripping parameters, counting pack-years, matching
 * devices, and computing PC20 and PD20 from a bronchial challenge session. Most tests build their
 * input inline and compare against values worked out by hand. The oximetry-curve and parameter
 * tests store data through the trial or utility and read it back, so the writer and the reader
 * must agree on the layout.
 */
using BradeRio;
using BradeRio.Extension;
using Xunit;

namespace DrataRa.Tests;

public class BradeRioTests
{
    /// <summary>
    /// Decoded timestamps are expected as offsets from this base time, which is passed to
    /// DecompressCurvePoints.
    /// </summary>
    private static readonly DateTime T0 = new DateTime(2026, 1, 5, 8, 0, 0);

    [Fact]
    public void RawSpirometryCurveIsReadAsFlowVolumeAndMilliseconds()
    {
        // header 0xFF, then flow/volume in hundredths and milliseconds, big-endian on 2 bytes each
        byte[] stored = { 0xFF, 0x00, 0x00, 0x96, 0x00, 0x19, 0x00, 0x64, 0xFF, 0xD8, 0x00, 0x64, 0x01, 0x5E };

        var points = CurvePointsUtility.DecompressCurvePoints(stored, T0).Cast<CurvePointSpiro>().ToList();

        Assert.Equal(2, points.Count);
        Assert.Equal(1.5, points[0].Flow_Ls, 6);
        Assert.Equal(0.25, points[0].Volume_L, 6);
        Assert.Equal(T0.AddMilliseconds(100), points[0].TimeStamp);
        Assert.Equal(-0.4, points[1].Flow_Ls, 6);
        Assert.Equal(1.0, points[1].Volume_L, 6);
        Assert.Equal(T0.AddMilliseconds(350), points[1].TimeStamp);
    }

    [Theory]
    [InlineData(CurveCompressionType.VC, 0, 0x14, 0x1E, 1.5)]   // volume type 0: (5150 - 5000) / 100
    [InlineData(CurveCompressionType.MVV, 1, 0x00, 0x96, -1.5)] // volume type 1: -(150) / 100
    public void VolumeTimeCurveStepsByTheStoredTimeIncrement(CurveCompressionType type, byte volumeType, byte hi, byte lo, double volume)
    {
        // Only the compression type, the volume type and the last two bytes differ between the
        // cases.
        byte[] stored = { 0x01, (byte)type, 0x00, 0x32, 0, 0, volumeType, 0, 0, 0, 0x00, 0x0C, hi, lo };

        var points = CurvePointsUtility.DecompressCurvePoints(stored, T0).Cast<CurvePointSpiro>().ToList();

        Assert.Equal(2, points.Count);
        // The first point is expected at zero volume at T0, and the second one stored time
        // increment later, 50 ms.
        Assert.Equal(0, points[0].Volume_L);
        Assert.Equal(T0, points[0].TimeStamp);
        Assert.Equal(volume, points[1].Volume_L, 6);
        Assert.Equal(T0.AddMilliseconds(50), points[1].TimeStamp);
    }

    [Fact]
    public void MissingOrTooShortCurveGivesNoPoints()
    {
        Assert.Empty(CurvePointsUtility.DecompressCurvePoints(null, T0));
        // Nine bytes after a raw header are expected to give no points at all rather than a
        // partial point.
        Assert.Empty(CurvePointsUtility.DecompressCurvePoints(new byte[] { 0xFF, 0, 0, 1, 0, 1, 0, 1, 0 }, T0));
    }

    [Fact]
    public void OximetryCurveStoredByTheTrialIsReadBack()
    {
        // Only the first point sets VMU. It is read back to three decimals, and the others are
        // expected back as 0.
        double vmu = 2 * 10.573;
        var trial = new TrialOxi
        {
            TrialType = TrialTypeCode.Oximetry,
            DateAndTime = T0,
            CurvePoints = new List<CurvePoint>
            {
                new CurvePointOxi(T0, 97, 72) { SignalLevel = 5, VMU = vmu },
                new CurvePointOxi(T0.AddSeconds(2), 95, 80) { SignalLevel = 6 },
                new CurvePointOxi(T0.AddSeconds(4), 93, 188) { SignalLevel = 7, Position = PositionCode.Left }
            }
        };

        // CurvePointsCompressed is produced by the trial from its CurvePoints, so this reads back
        // what the trial stored.
        var points = CurvePointsUtility.DecompressCurvePoints(trial.CurvePointsCompressed, T0).Cast<CurvePointOxi>().ToList();

        Assert.Equal(new byte[] { 97, 95, 93 }, points.Select(p => p.SpO2));
        Assert.Equal(new short[] { 72, 80, 188 }, points.Select(p => p.HeartRate));
        Assert.Equal(new byte[] { 5, 6, 7 }, points.Select(p => p.SignalLevel));
        Assert.Equal(new[] { T0, T0.AddSeconds(2), T0.AddSeconds(4) }, points.Select(p => p.TimeStamp));
        Assert.Equal(vmu, points[0].VMU, 3);
        Assert.Equal(0, points[1].VMU);
        Assert.Equal(PositionCode.Left, points[2].Position);
    }

    [Theory]
    [InlineData(MeasureUnitCode.L, 1.5, MeasureUnitCode.mL, 1500)]
    [InlineData(MeasureUnitCode.cLsec, 250, MeasureUnitCode.Lmin, 150)]
    [InlineData(MeasureUnitCode.Lmin, 120, MeasureUnitCode.Lsec, 2)]
    [InlineData(MeasureUnitCode.kg, 2, MeasureUnitCode.lb, 4.4092452437)]
    [InlineData(MeasureUnitCode.inch, 10, MeasureUnitCode.cm, 25.4)]
    [InlineData(MeasureUnitCode.msec, 1500, MeasureUnitCode.sec, 1.5)]
    [InlineData(MeasureUnitCode.L, 2, MeasureUnitCode.kg, 2)] // no conversion between unrelated units
    public void MeasureUnitsAreConverted(MeasureUnitCode from, double value, MeasureUnitCode to, double expected)
    {
        // Worked: 250 cL/s is 2.5 L/s, which is 150 L/min. Between unrelated units such as L and
        // kg, the value comes back unchanged.
        Assert.Equal(expected, MeasureUnitConverter.ConvertMeasureUnit(from, value, to), 6);
    }

    [Fact]
    public void InternalParametersAreFilteredOut()
    {
        var parameters = new List<Parameter>
        {
            new(ParameterCode.FVC, 4.25), new(ParameterCode.PEFF, 1.0), new(ParameterCode.FEV1, 3.43), new(ParameterCode.FVVC, 2.0)
        };

        // PEFF and FVVC are dropped, and the remaining codes keep their input order.
        Assert.Equal(new[] { ParameterCode.FVC, ParameterCode.FEV1 }, ParameterUtility.FilterParameters(parameters).Select(p => p.Code));
        var publicCodes = ParameterUtility.GetPublicParameters().ToList();
        Assert.Contains(ParameterCode.FEV1, publicCodes);
        Assert.DoesNotContain(ParameterCode.FREE, publicCodes);
        Assert.DoesNotContain(ParameterCode.T0_EXP, publicCodes);
        // 3.0 against 4.0 is a 25 % drop, returned as -25.
        Assert.Equal(-25, ParametersUtility.GetPercentageOfFall(4.0, 3.0), 6);
    }

    [Fact]
    public void PackYearsArePacksADayTimesYearsSmoked()
    {
        // 0.75 packs a day for 3 years = 2.25
        Assert.Equal(2, PatientUtility.GetSmokePackPerYears(15, DateTime.Now.AddDays(-365.25 * 3)));
    }

    [Fact]
    public void SameDeviceNeedsTypeSerialAndFirmware()
    {
        var first = new DeviceInfo { TypeId = DeviceType.SPIROBANK_II_PLUS, SerialNumber = "A100", FirmwareVersion = "1.2" };
        var updated = new DeviceInfo { TypeId = DeviceType.SPIROBANK_II_PLUS, SerialNumber = "A100", FirmwareVersion = "1.3" };
        var other = new DeviceInfo { TypeId = DeviceType.MINISPIR_PLUS, SerialNumber = "A100", FirmwareVersion = "1.2" };
        var devices = new[] { first, updated, other };

        // Same type and serial but a different firmware does not match, so the firmware 1.3 entry
        // is the one returned.
        Assert.Same(updated, DeviceInfoUtility.FindSameDevice(devices, new DeviceInfo { TypeId = DeviceType.SPIROBANK_II_PLUS, SerialNumber = "A100", FirmwareVersion = "1.3" }));
        Assert.Same(other, DeviceInfoUtility.FindSameDevice(devices, DeviceType.MINISPIR_PLUS, "A100", "1.2"));
        // A device type absent from the list gives null.
        Assert.Null(DeviceInfoUtility.FindSameDevice(devices, DeviceType.MINISPIR_PLUS_USA, "A100", "1.2"));
    }

    [Fact]
    public void SpirometryParametersKeepPredictedLlnAndZScoreThroughCompression()
    {
        var parameters = new List<Parameter>
        {
            new ParameterSpiro(ParameterCode.FVC, 4.25) { PredictedValue = 4.5, LlnValue = 3.6, zScoreValue = -0.45 },
            new ParameterSpiro(ParameterCode.FEV1, 3.43),
            new ParameterSpiro(ParameterCode.VEXT, 40000.0) // mL, past 2^15: stored on 4 bytes
        };

        // The trial type is passed back in on reading, and the order of the codes is expected to
        // survive.
        var read = Utils.DecompressParameters(Utils.CompressParameters(parameters), TrialTypeCode.FVC).Cast<ParameterSpiro>().ToList();

        Assert.Equal(new[] { ParameterCode.FVC, ParameterCode.FEV1, ParameterCode.VEXT }, read.Select(p => p.Code));
        Assert.Equal(4.25, read[0].MeasuredValue, 6);
        Assert.Equal(4.5, read[0].PredictedValue, 6);
        Assert.Equal(3.6, read[0].LlnValue, 6);
        Assert.Equal(-0.45, read[0].zScoreValue, 6);
        // Worked: 4.25 / 4.5 * 100 = 94.444.
        Assert.Equal(94.444, read[0].MeasuredValuePercPred, 3); // 4.25 / 4.5
        Assert.Equal(3.43, read[1].MeasuredValue, 6);
        Assert.Equal(0, read[1].MeasuredValuePercPred); // no predicted value
        Assert.Equal(40000, read[2].MeasuredValue, 6);
        Assert.Empty(Utils.DecompressParameters(Utils.CompressParameters(new List<Parameter>()), TrialTypeCode.FVC));
    }

    [Fact]
    public void Pc20AndPd20InterpolateFromADoseThatRaisedFev1()
    {
        // PRE and diluent FEV1 2.80 L; 1 mg/mL (0.2 mg) raises it to 2.94 L (a fall of -5 %), 2 mg/mL (0.4 mg) lowers it to 2.10 L (25 %)
        var session = new SessionSpiro(new Patient { LastName = "Rossi" }, T0);
        // Each tuple holds minute, phase, FEV1, dose and concentration. The PRE trial and the
        // first BRCH trial carry no agent and give the 2.80 L reference.
        foreach (var (minute, prePost, fev1, dose, concentration) in new[]
                 { (0, PrePostTrialCode.Pre, 2.8, 0f, 0f), (10, PrePostTrialCode.BRCH, 2.8, 0f, 0f), (15, PrePostTrialCode.BRCH, 2.94, 0.2f, 1f), (20, PrePostTrialCode.BRCH, 2.1, 0.4f, 2f) })
            session.AddTrial(new TrialSpiro
            {
                TrialType = TrialTypeCode.FVC, PrePostTrial = prePost, BestOrder = 1, IsAcceptable = true, DateAndTime = T0.AddMinutes(minute),
                BcAgentDosage = dose, BcAgentConcentration = concentration, Parameters = new List<Parameter> { new ParameterSpiro(ParameterCode.FEV1, fev1) }
            });

        // 20 % lies 25/30 of the way from the -5 % to the 25 % fall on the log dose scale
        Assert.Equal(Math.Pow(2, 25.0 / 30), session.GetPc20Value()!.Value, 3);
        // Worked: 2^(25/30) is about 1.782 mg/mL, and scaling the 0.2 mg dose by the same factor
        // gives about 0.356 mg.
        Assert.Equal(0.2 * Math.Pow(2, 25.0 / 30), session.GetPd20Value()!.Value, 3);
        // The 5 % rise from 2.80 to 2.94 L comes back as +5 from this method.
        Assert.Equal(5, SessionExtensions.GetFev1FallSignedValue(2.8, 2.8, 2.94), 6);
    }

    [Fact]
    public void VentilationKeepsItsLitresPerMinuteWhenTheTrialIsStoredAndRead()
    {
        var measured = new TrialSpiro { TrialType = TrialTypeCode.VC, Parameters = new List<Parameter> { new ParameterSpiro(ParameterCode.VE, 12.0) } };

        // Only the compressed form is copied, so the new trial must rebuild its parameters from
        // it.
        var read = new TrialSpiro { TrialType = TrialTypeCode.VC, ParametersCompressed = measured.ParametersCompressed };

        // 12 L/min is expected back as 12, so storing and reading must keep the unit of VE
        // unchanged.
        Assert.Equal(12, read.GetParamaterMeasuredValue(ParameterCode.VE), 6);
    }
}

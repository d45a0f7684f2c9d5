/*
 * Turns a recorded oximetry trial into summary measurements. GenericOximetryAnalisys copies the
 * trial's curve points into parallel arrays of SpO2, pulse rate, VMU, artefact flags and step
 * increments. It then runs the SpO2, pulse-rate, VMU and step routines, and each writes its
 * results into this object's properties. Finally it sets the trial's analysis time and duration
 * and attaches the property values to the trial as parameters. The properties are shared state
 * between the routines and the parameter step, so the routines must run first, and values from an
 * earlier call on the same instance stay wherever a routine does not overwrite them.
 */
using System;
using System.Linq;
using BradeRio;
namespace BelvaDex
{
    /// <summary>
    /// Keeps the results of the last analysis in settable properties shared by all routines; the
    /// SpO2, pulse-rate and VMU routines treat a point as valid only when its value is above zero
    /// and its artefact flag is zero.
    /// </summary>
    public class GenericOximetry
    {
        /// <summary>
        /// Seconds of analysis; it is set from desaturation-test points only for awake trials, and
        /// OximetryAnalisys resets it to zero when no SpO2 point is valid.
        /// </summary>
        public virtual int AnalysisTime { get; set; }
        public virtual double BaselineSpo2 { get; set; }
        public virtual double MeanSpo2 { get; set; }
        public virtual byte MinSpo2 { get; set; }
        public virtual byte MaxSpo2 { get; set; }
        public virtual double DeltaIndex { get; set; }
        public virtual int LowSpo2Events { get; set; }
        public virtual int LowSpo2Time { get; set; }
        /// <summary>
        /// Seconds below 90, 89, 88 and 87 percent, each computed as (valid points below the
        /// threshold minus one) times the time step; for example, 10 points below 90 at a 2 s step
        /// give T90 = 18.
        /// </summary>
        public virtual int T90 { get; set; }
        public virtual int T89 { get; set; }
        public virtual int T88 { get; set; }
        public virtual int T87 { get; set; }
        /// <summary>
        /// Seconds at or below 95 percent of the mean SpO2, using the same count-minus-one rule as
        /// T90.
        /// </summary>
        public virtual int T5 { get; set; }
        public virtual int AnalysisTimepulseRate { get; set; }
        public virtual double BaselinePulseRate { get; set; }
        public virtual double MeanPulseRate { get; set; }
        public virtual short MinPulseRate { get; set; }
        public virtual short MaxPulseRate { get; set; }
        /// <summary>
        /// Written only by PulseRateAnalisysOLD, as (count of points minus one) times the step,
        /// which is a time in seconds.
        /// </summary>
        public virtual double T40PercentOfTime { get; set; }
        public virtual double T120PercentOfTime { get; set; }
        /// <summary>
        /// Seconds below 40 and above 120 beats from PulseRateAnalisys, using the count-minus-one
        /// rule.
        /// </summary>
        public virtual int T40 { get; set; }
        public virtual int T120 { get; set; }
        public virtual int TachycardiaEvents { get; set; }
        public virtual int TachycardiaTime_sec { get; set; }
        public virtual int BradycardiaEvents { get; set; }
        public virtual int BradycardiaTime_sec { get; set; }
        public virtual double VmuIndex { get; set; }
        public virtual int Steps { get; set; }
        public TrialOxi GenericOximetryAnalisys(TrialOxi oximetryTrial)
        {
            #region Subfunctions
            // Adds a parameter only when the trial has none with this code; an existing parameter
            // keeps its old value, so a mean SpO2 or mean pulse rate already on the trial takes
            // precedence over the computed one.
            void UpdateOrSetParameter(ParameterCode code, double value) 
            {
                var parameter = oximetryTrial.Parameters.FirstOrDefault(p => p.Code == code);
                if (parameter == null)
                {
                    var newParameter = new ParameterOxi(code, value);
                    oximetryTrial.AddParameter(newParameter);
                }
            }
            #endregion

            // All arrays are indexed alike, so entry i of each one describes the same curve point;
            // the routines rely on this to pair a sample with its artefact flag.
            byte[] oximetryCurve = new byte[oximetryTrial.CurvePoints.Count];
            short[] pulseRateCurve = new short[oximetryTrial.CurvePoints.Count];
            byte[] artefacts = new byte[oximetryCurve.Length];

            double[] VmuCurve = new double[oximetryTrial.CurvePoints.Count];
            byte[] steps = new byte[oximetryTrial.CurvePoints.Count];

            byte timeStep = oximetryTrial.TimeStep_sec;
            int count = 0;
            int AnalisisTimeCount = 0;
            foreach (CurvePointOxi curvePoint in oximetryTrial.CurvePoints)
            {
                oximetryCurve[count] = curvePoint.SpO2;
                pulseRateCurve[count] = curvePoint.HeartRate;
                VmuCurve[count] = curvePoint.VMU;
                artefacts[count] = curvePoint.ArtefactPoint;
                steps[count] = curvePoint.WalkStepIncrement;
                // Only points in the desaturation-test phase count toward the awake analysis time.
                if (curvePoint.Phase == Phase.DesaturationTest)
                {
                    AnalisisTimeCount++;
                }
                count++;
            }
            // These calls fill the properties read below, so they must stay ahead of the parameter
            // block; their int return values are not read here.
            OximetryAnalisys(oximetryCurve, artefacts, timeStep);
            PulseRateAnalisys(pulseRateCurve, artefacts, timeStep);
            // VMU validity is judged by the SpO2 curve, so a point with zero SpO2 is also left out
            // of the VMU mean.
            VmuIndex = GetVmuIndex(VmuCurve, oximetryCurve, artefacts);
            Steps = GetSteps(steps, artefacts);


            // For other subtypes AnalysisTime keeps whatever the property already held; for
            // example, 301 desaturation-test points at a 1 s step give (301 - 1) × 1 = 300 s.
            if (oximetryTrial.TrialSubType == TrialSubTypeCode.OxiAwake)
            {
                AnalysisTime = (AnalisisTimeCount - 1) * timeStep;
            }
            oximetryTrial.AnalysisTime = TimeSpan.FromSeconds(AnalysisTime);
            // Duration spans the first to the last point: 600 points at a 2 s step give 1198 s.
            oximetryTrial.Duration = TimeSpan.FromSeconds((oximetryCurve.Length - 1) * timeStep);

            // Each value is converted to double for the parameter; the two means go through
            // UpdateOrSetParameter, so existing ones are kept.
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.Measured_BaselineSpo2, (double)BaselineSpo2));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.Measured_DeltaIndex, (double)DeltaIndex));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.Measured_LowSpo2Events, (double)LowSpo2Events));
            UpdateOrSetParameter(ParameterCode.Measured_MeanSpo2, MeanSpo2);
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.Measured_MaxSpo2, (double)MaxSpo2));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.Measured_MinSpo2, (double)MinSpo2));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.Measured_T5, (double)T5));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.Measured_T87, (double)T87));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.Measured_T88, (double)T88));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.Measured_T89, (double)T89));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.Measured_T90, (double)T90));

            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.Measured_BaselinePulseRate, (double)BaselinePulseRate));
            // The bradycardia and tachycardia time parameters receive the seconds computed by
            // PulseRateAnalisys.
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.Measured_BradycardiaTimePercentOfAnalysisTime, (double)BradycardiaTime_sec));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.Measured_BradycardiaEvents, (double)BradycardiaEvents));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.Measured_TachycardiaTimePercentOfAnalysisTime, (double)TachycardiaTime_sec));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.Measured_TachycardiaEvents, (double)TachycardiaEvents));
            UpdateOrSetParameter(ParameterCode.Measured_MeanPulseRate, (double)MeanPulseRate);
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.Measured_MaxPulseRate, (double)MaxPulseRate));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.Measured_MinPulseRate, (double)MinPulseRate));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.Measured_T120, (double)T120));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.Measured_T40, (double)T40));

            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.Measured_VmuIndex, VmuIndex));

            return oximetryTrial;
        }
        /// <summary>
        /// One pass over valid samples builds the minimum, maximum, mean, baseline, delta index,
        /// low-SpO2 events and threshold times, and a second pass computes T5 against the finished
        /// mean. Results go to properties, and the return value is always 0. An invalid sample
        /// resets the running delta-index and low-SpO2 counters, so a 12-second comparison or a low
        /// run only covers consecutive valid samples.
        /// </summary>
        public int OximetryAnalisys(byte[] OxiPointsBuffer, byte[] ArtefactsBuffer, byte Step)
        {
            // First Analysis Second may be 1 or 1001
            int AnalysisCount = 1;
            double MeanSpO2Acumulator = 0;
            // let us take the first 3 minutes as baseline
            double AcumulatorTemp = 0;
            double AcumulatorForPIMean = 0;
            // Starting at 255 lets the first valid sample become the minimum; if it is still 255
            // afterwards, 0 is reported.
            byte MinSpo2Temp = byte.MaxValue;
            byte MaxSpo2Temp = 0;
            double PulseAcumulator = 0;
            int CountForDeltaIndex = 0;
            int CountFor90 = 0;
            int CountFor89 = 0;
            int CountFor88 = 0;
            int CountFor87 = 0;
            int CountFor5 = 0;
            int CountFor12 = 0;
            int CountFor20 = 0;

            int LowSpo2Dur = 0;
            int LowSpo2Ev = 0;
            int AnalisisCount = 0;
            int BaseLineCount = 0;
            int T5Event = 0;
            for (int i = 0; i <= OxiPointsBuffer.Length - 1; i++)
            {
                if ((OxiPointsBuffer[i] > 0) & (ArtefactsBuffer[i] == 0))
                {
                    AnalisisCount++;
                    // Every 12/Step consecutive valid samples, the current value is compared with
                    // the one 12 seconds earlier and the absolute difference is accumulated. At a
                    // 1 s step this fires on the 13th, 25th, 37th and later valid samples of a
                    // run. The product must equal exactly 12, so a step such as 5 never triggers
                    // and DeltaIndex stays 0.
                    if (((CountForDeltaIndex * Step) == 12))
                    {
                        CountForDeltaIndex = 0;
                        PulseAcumulator = PulseAcumulator + Math.Abs((OxiPointsBuffer[i - (12 / Step)] - OxiPointsBuffer[i]));
                        CountFor12 = CountFor12 + 1;
                    }

                    CountForDeltaIndex = CountForDeltaIndex + 1;
                    if ((OxiPointsBuffer[i] < MinSpo2Temp))
                    {
                        MinSpo2Temp = OxiPointsBuffer[i];
                    }
                    if ((OxiPointsBuffer[i] > MaxSpo2Temp))
                    {
                        MaxSpo2Temp = OxiPointsBuffer[i];
                    }

                    AcumulatorTemp = AcumulatorTemp + OxiPointsBuffer[i];

                    // The baseline is fixed once, when BaseLineCount first reaches 1, as the mean
                    // of the valid samples covering 180 seconds; at a 1 s step that is the first
                    // 180 valid samples. With fewer samples, BaselineSpo2 is not assigned in this
                    // call.
                    if (((AnalisisCount * Step) >= 180))
                    {
                        BaseLineCount = BaseLineCount + 1;
                        if ((BaseLineCount == 1))
                        {
                            AcumulatorForPIMean = AcumulatorTemp;
                            BaselineSpo2 = AcumulatorForPIMean / AnalisisCount;
                        }
                    }

                    // A low-SpO2 pair needs the current and previous samples both below 89, and
                    // LowSpo2Dur counts such pairs. Once pairs × Step reaches 20, each further
                    // pair adds to T5Event, and the first of these (CountFor20 == 1) counts one
                    // event. At a 1 s step, 25 consecutive samples below 89 give 24 pairs, T5Event
                    // = 5 and one event.
                    if (i > 0)
                    {
                        // Time under the 88%
                        if ((OxiPointsBuffer[i] < 89) & (OxiPointsBuffer[i - 1] < 89))
                        {
                            LowSpo2Dur = LowSpo2Dur + 1;
                            if ((LowSpo2Dur * Step) >= 20)
                            {
                                CountFor20 = CountFor20 + 1;
                                T5Event = T5Event + 1;
                            }
                            if ((((Step * LowSpo2Dur) >= 20) & (CountFor20 == 1)))
                            {
                                LowSpo2Ev = LowSpo2Ev + 1;
                            }
                        }
                        else
                        {
                            CountFor20 = 0;
                            LowSpo2Dur = 0;
                        }
                    }
                    // The threshold counts include every valid sample, not only samples inside low
                    // runs.
                    if (OxiPointsBuffer[i] < 90)
                    {
                        CountFor90 = CountFor90 + 1;
                    }
                    if (OxiPointsBuffer[i] < 89)
                    {
                        CountFor89 = CountFor89 + 1;
                    }
                    if (OxiPointsBuffer[i] < 88)
                    {
                        CountFor88 = CountFor88 + 1;
                    }
                    if (OxiPointsBuffer[i] < 87)
                    {
                        CountFor87 = CountFor87 + 1;
                    }
                    AnalysisCount = AnalysisCount + 1;
                }
                else
                {
                    CountForDeltaIndex = 0;
                    CountFor20 = 0;
                    LowSpo2Dur = 0;
                }
            }
            // With no valid samples this is 0/0, which is NaN in double arithmetic; every
            // comparison with NaN is false, so the T5 pass then counts nothing.
            MeanSpO2Acumulator = AcumulatorTemp / AnalisisCount;
            // T5 counts valid samples at or below 95 percent of the mean: with a mean of 96 the
            // limit is 91.2, so 91 counts and 92 does not.
            for (int i = 0; i <= OxiPointsBuffer.Length - 1; i++)
            {
                if ((OxiPointsBuffer[i] > 0) & (ArtefactsBuffer[i] == 0) & (OxiPointsBuffer[i] <= MeanSpO2Acumulator * 95.0 / 100.0))
                {
                    CountFor5 = CountFor5 + 1;
                }
            }
            if (AnalisisCount > 0)
            {
                MeanSpo2 = AcumulatorTemp / AnalisisCount;
                MinSpo2 = MinSpo2Temp;
                if ((MinSpo2Temp == byte.MaxValue))
                {
                    MinSpo2 = 0;
                }
                MaxSpo2 = MaxSpo2Temp;

                // Mean absolute 12-second change, or zero when no comparison was made.
                DeltaIndex = CountFor12 > 0 ? PulseAcumulator / CountFor12 : 0;

                LowSpo2Events = LowSpo2Ev;
                // Each event contributes a fixed 20 s for its first qualifying pair plus Step for
                // each extra pair; in the 25-sample example this is (5 - 1) × 1 + 1 × 20 = 24 s,
                // matching the 24 pairs.
                LowSpo2Time = ((((T5Event - LowSpo2Ev) * Step)) + (LowSpo2Ev * 20));

                // A threshold with no sample below it leaves its property unassigned, so a value
                // from an earlier call on this instance remains.
                if ((CountFor90 > 0))
                {
                    T90 = ((CountFor90 - 1) * Step);
                }
                if ((CountFor89 > 0))
                {
                    T89 = ((CountFor89 - 1) * Step);
                }
                if ((CountFor88 > 0))
                {
                    T88 = ((CountFor88 - 1) * Step);
                }
                if ((CountFor87 > 0))
                {
                    T87 = ((CountFor87 - 1) * Step);
                }
                if ((CountFor5 > 0))
                {
                    T5 = ((CountFor5 - 1) * Step);
                }
            }
            else
            {
                // Without valid samples every SpO2 result is zeroed, including AnalysisTime;
                // BaselineSpo2 is not touched.
                AnalysisTime = 0;
                MeanSpo2 = 0;
                MinSpo2 = 0;
                MaxSpo2 = 0;
                DeltaIndex = 0;
                LowSpo2Events = 0;
                LowSpo2Time = 0;
                T90 = 0;
                T89 = 0;
                T88 = 0;
                T87 = 0;
                T5 = 0;
            }
            return 0;
        }

        /// <summary>
        /// Sums the low four bits of each step byte, so 0x2A contributes 10.
        /// </summary>
        private int GetSteps(byte[] steps, byte[] Artefacts)
        {
            int totalSteps = 0;
            for (int i = 0; i < steps.Length; i++)
            {
                totalSteps += (steps[i] & 0x0F);
            }
            return (totalSteps);
        }

        /// <summary>
        /// Averages VMU over samples with SpO2 above zero and no artefact. The mean is reported,
        /// rounded to a whole number, only when mean / 10.573 is at least 2, which means a mean of
        /// at least 21.146; below that the index is 0. Null or empty VMU input and any exception
        /// yield 0.0.
        /// </summary>
        private double GetVmuIndex(double[] VmuPoints, byte[] OxiPoints, byte[] Artefacts)
        {
            int averageTemp = 0;
            double vmu = 0;
            try
            {
                if (VmuPoints == null) return 0.0;
                if (VmuPoints.Length == 0) return 0.0;

                for (int i = 0; i < VmuPoints.Length; i++)
                {
                    if ((Artefacts[i] == 0) & (OxiPoints[i] > 0))
                    {
                        averageTemp++;
                        double temp = VmuPoints[i];
                        vmu = vmu + temp;
                    }
                }
                if (averageTemp > 0)
                {
                    vmu /= averageTemp;
                    if ((vmu / 10.573) >= 2.0)
                    {
                        vmu = Math.Round(vmu, 0);
                    }
                    else
                    {
                        vmu = 0;
                    }
                }
                return vmu;
            }
            catch (Exception)
            {
                return 0.0;
            }
        }

        /// <summary>
        /// Follows the same validity rule and structure as OximetryAnalisys, applied to pulse rate:
        /// bradycardia is below 40, tachycardia is above 120, runs are counted in consecutive
        /// pairs, and the event threshold is 20 seconds. It writes T40PercentOfTime and
        /// T120PercentOfTime rather than T40 and T120.
        /// </summary>
        public int PulseRateAnalisysOLD(short[] PulsePointsBuffer, byte[] ArtefactsBuffer, byte Step)
        {
            // Basically the same as Oxim Curve Analisis
            int AnalysisCount = 1;
            double AcumulatorTemp = 0;
            double AcumulatorForPIMean;
            int BaseLineCount = 0;
            // The minimum starts at 100, so the reported minimum is never above 100 even when
            // every sample is higher.
            short MinPulseRateTemp = 100;
            short MaxPulseRateTemp = 0;
            int CountFor40 = 0;
            int CountFor120 = 0;
            int LowPREv = 0;
            int LowPRDur = 0;
            int LowPRTime = 0;
            int HighPREv = 0;
            int HighPRDur = 0;
            int HighPRTime = 0;
            int T40Event = 0;
            int T120Event = 0;
            int AnalisisCount = 0;
            for (int i = 0; i <= PulsePointsBuffer.Length - 1; i++)
            {
                if ((PulsePointsBuffer[i] > 0) & (ArtefactsBuffer[i] == 0))
                {
                    AnalisisCount = AnalisisCount + 1;
                    AcumulatorTemp = AcumulatorTemp + PulsePointsBuffer[i];
                    if ((AnalisisCount * Step) >= 180)
                    {
                        BaseLineCount = BaseLineCount + 1;
                        if ((BaseLineCount == 1))
                        {
                            // First Analysis
                            AcumulatorForPIMean = AcumulatorTemp;
                            BaselinePulseRate = AcumulatorForPIMean / AnalisisCount;
                        }
                    }
                    if ((PulsePointsBuffer[i] < MinPulseRateTemp))
                    {
                        MinPulseRateTemp = PulsePointsBuffer[i];
                    }
                    if ((PulsePointsBuffer[i] > MaxPulseRateTemp))
                    {
                        MaxPulseRateTemp = PulsePointsBuffer[i];
                    }
                    // Time under the bradicardia (<40)
                    if (PulsePointsBuffer[i] < 40)
                    {
                        CountFor40 = CountFor40 + 1;
                    }
                    // Time under the tachicardia (>120)
                    if (PulsePointsBuffer[i] > 120)
                    {
                        CountFor120 = CountFor120 + 1;
                    }
                    if (i > 0)
                    {
                        if ((PulsePointsBuffer[i] < 40) & (PulsePointsBuffer[i - 1] < 40))
                        {
                            LowPRDur = LowPRDur + 1;
                            if ((LowPRDur * Step) >= 20)
                            {
                                T40Event = T40Event + 1;
                                LowPRTime = LowPRTime + 1;
                            }
                            if ((((LowPRDur * Step) >= 20) & (T40Event == 1)))
                            {
                                LowPREv = LowPREv + 1;
                            }
                        }
                        else
                        {
                            T40Event = 0;
                            LowPRDur = 0;
                        }
                        if ((PulsePointsBuffer[i] > 120) & (PulsePointsBuffer[i - 1] > 120))
                        {
                            HighPRDur = HighPRDur + 1;
                            if ((HighPRDur * Step) >= 20)
                            {
                                T120Event = T120Event + 1;
                                HighPRTime = HighPRTime + 1;
                            }
                            if ((((HighPRDur * Step) >= 20) & (T120Event == 1)))
                            {
                                HighPREv = HighPREv + 1;
                            }
                        }
                        else
                        {
                            T120Event = 0;
                            HighPRDur = 0;
                        }
                    }
                    AnalysisCount = AnalysisCount + 1;
                }
                else
                {
                    T40Event = 0;
                    LowPRDur = 0;
                    T120Event = 0;
                    HighPRDur = 0;
                }
            }
            // This routine applies the count-minus-one rule to the analysis time, unlike
            // PulseRateAnalisys.
            AnalysisTimepulseRate = (AnalisisCount - 1) * Step;
            MeanPulseRate = AcumulatorTemp / AnalisisCount;
            MinPulseRate = MinPulseRateTemp;
            MaxPulseRate = MaxPulseRateTemp;
            if ((CountFor40 > 0))
            {
                T40PercentOfTime = (CountFor40 - 1) * Step;
            }
            if ((CountFor120 > 0))
            {
                T120PercentOfTime = (CountFor120 - 1) * Step;
            }

            BradycardiaEvents = LowPREv;
            if ((LowPRTime > 0))
            {
                // For a single 25-sample run below 40 at a 1 s step, LowPRTime is 5 and LowPREv is
                // 1, giving (5 - 1) × 1 + 1 × 20 = 24 s.
                BradycardiaTime_sec = (((LowPRTime - 1) * Step) + (LowPREv * 20));
            }

            TachycardiaEvents = HighPREv;
            if ((HighPRTime > 0))
            {
                TachycardiaTime_sec = ((((HighPRTime - 1) * Step)) + (HighPREv * 20));
            }
            return 0;
        }

        /// <summary>
        /// A bradycardia or tachycardia run is a stretch of consecutive valid samples below 40 or
        /// above 120. It becomes an event when it reaches 20/Step_s samples. Its full length is
        /// added to the time total when the run ends at a normal sample, an invalid sample or the
        /// end of the buffer. The method returns 0, or -1 on any exception; an empty buffer returns
        /// 0 with no property changed.
        /// </summary>
        public int PulseRateAnalisys(short[] PulsePointsBuffer, byte[] ArtefactsBuffer, byte Step_s)
        {
            try
            {
                if (PulsePointsBuffer.Length == 0)
                    return (0);

                // minPR stays 0 until the first valid sample, since valid samples are above zero;
                // after that it tracks the minimum.
                short minPR = 0;
                short maxPR = 0;
                int analysisTime = 0;
                int meanPR = 0;
                int MeanOfBaselineTimeAcumulator = 0;
                int MeanOfBaselineAcumulator = 0;
                int centSecondCounterApnea = 0;
                bool startSecondCounterApnea = false;
                int secondStakAuxiliarBradycardiaTime = 0;
                int centSecondCounterApneaAcountdor = 0;
                bool startSecondCounterTachicardia = false;
                int secondStakAuxiliarTachicardiaTime = 0;
                // Hay 3 minutos de estabilizacion del sensor... pintanto desde marca de agua.

                int T40timeAcumulator = 0, T120timeAcumulator = 0;

                for (int i = 0; i < PulsePointsBuffer.Length; i++)
                {
                    if ((PulsePointsBuffer[i] > 0) & ArtefactsBuffer[i] == 0)
                    {
                        analysisTime++;
                        meanPR = meanPR + PulsePointsBuffer[i];
                        if (minPR == 0x0)
                            minPR = PulsePointsBuffer[i];

                        if (PulsePointsBuffer[i] < minPR) minPR = PulsePointsBuffer[i];
                        if (PulsePointsBuffer[i] > maxPR) maxPR = PulsePointsBuffer[i];

                        // The baseline is frozen at the first valid sample where (count - 1) ×
                        // Step_s reaches 180, which at a 1 s step is the mean of the first 181
                        // valid samples. Until then the time accumulator stays 0, which later
                        // means no baseline.
                        if (MeanOfBaselineTimeAcumulator == 0 && ((analysisTime - 1) * Step_s >= 180))
                        {
                            MeanOfBaselineTimeAcumulator = analysisTime;
                            MeanOfBaselineAcumulator = meanPR;
                        }

                        if (PulsePointsBuffer[i] < 40)
                        {
                            T40timeAcumulator++;
                            centSecondCounterApnea++;
                            // Integer division applies: at a 1 s step an event is counted on the
                            // 20th sample of a run, and at a 3 s step on the 6th (20 / 3 = 6). A
                            // step above 20 gives 0, which the incremented counter never equals,
                            // and a zero step throws when this line is reached, ending in the -1
                            // return.
                            if (centSecondCounterApnea == (20 / Step_s))
                            {
                                // The event counts are incremented on the properties themselves
                                // and are not reset first, so they add to any value left from an
                                // earlier call on this instance.
                                BradycardiaEvents++;
                                startSecondCounterApnea = true;
                            }
                        }
                        else
                        {
                            if (startSecondCounterApnea)
                            {
                                // Only runs that reached event length contribute, and the whole
                                // run is added, including the samples before the event point.
                                secondStakAuxiliarBradycardiaTime += centSecondCounterApnea;
                            }
                            startSecondCounterApnea = false;
                            centSecondCounterApnea = 0;
                        }

                        if (PulsePointsBuffer[i] > 120)
                        {
                            T120timeAcumulator++;
                            centSecondCounterApneaAcountdor++;
                            if (centSecondCounterApneaAcountdor == (20 / Step_s))
                            {
                                TachycardiaEvents++;
                                startSecondCounterTachicardia = true;
                            }
                        }
                        else
                        {
                            if (startSecondCounterTachicardia)
                            {
                                secondStakAuxiliarTachicardiaTime += centSecondCounterApneaAcountdor;
                            }
                            startSecondCounterTachicardia = false;
                            centSecondCounterApneaAcountdor = 0;
                        }
                    }
                    else
                    {
                        if (startSecondCounterApnea)
                        {
                            secondStakAuxiliarBradycardiaTime += centSecondCounterApnea;
                        }
                        startSecondCounterApnea = false;
                        centSecondCounterApnea = 0;

                        if (startSecondCounterTachicardia)
                        {
                            secondStakAuxiliarTachicardiaTime += centSecondCounterApneaAcountdor; ;
                        }
                        startSecondCounterTachicardia = false;
                        centSecondCounterApneaAcountdor = 0;
                    }
                }


                // Here the analysis time is count × Step_s, without the minus one used elsewhere.
                AnalysisTimepulseRate = analysisTime * Step_s;

                // Closes a run that is still open at the end of the buffer.
                if (startSecondCounterApnea)
                {
                    secondStakAuxiliarBradycardiaTime += centSecondCounterApnea;
                }
                if (startSecondCounterTachicardia)
                {
                    secondStakAuxiliarTachicardiaTime += centSecondCounterApneaAcountdor;
                }

                if (TachycardiaEvents > 0)
                {
                    // Time is (total samples in qualifying runs - 1) × Step_s: one 25-sample run
                    // at 1 s gives 24 s, and two such runs give 49 s because the minus one is
                    // applied once.
                    TachycardiaTime_sec = ((secondStakAuxiliarTachicardiaTime - 1) * Step_s);
                }
                else
                {
                    TachycardiaTime_sec = 0;
                }

                if (BradycardiaEvents > 0)
                {
                    BradycardiaTime_sec = ((secondStakAuxiliarBradycardiaTime - 1) * Step_s);
                }
                else
                {
                    BradycardiaTime_sec = 0;
                }

                // With no valid samples, the mean, minimum, maximum, baseline, T40 and T120 keep
                // their earlier values.
                if (analysisTime > 0)
                {
                    MeanPulseRate = (double)meanPR / (double)analysisTime;
                    MinPulseRate = minPR;
                    MaxPulseRate = maxPR;

                    if (MeanOfBaselineTimeAcumulator == 0)
                    {
                        BaselinePulseRate = 0;
                    }
                    else
                    {
                        BaselinePulseRate = (double)MeanOfBaselineAcumulator / (double)MeanOfBaselineTimeAcumulator;
                    }

                    // T40 needs at least two valid samples; 8 samples below 40 at a 2 s step give
                    // 14 s.
                    if (T40timeAcumulator > 0 && analysisTime > 1)
                    {
                        T40 = ((T40timeAcumulator - 1) * Step_s);
                    }
                    else
                    {
                        T40 = 0;
                    }
                    if (T120timeAcumulator > 0 && analysisTime > 1)
                    {
                        T120 = ((T120timeAcumulator - 1) * Step_s);
                    }
                    else
                    {
                        T120 = 0;
                    }
                }
                return (0);
            }
            catch (Exception)
            {
                return (-1);
            }
        }
    }

}

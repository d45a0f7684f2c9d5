/*
 * Computes summary statistics for an oximetry trial covering SpO2, pulse rate, movement (VMU) and
 * step counts, and attaches them to the trial as parameters. GenericOximetryAnalysis flags curve
 * points inside artifact intervals and copies each point's fields into parallel arrays with a
 * shared index. It then runs the SpO2, pulse-rate, VMU and step routines, which write into this
 * object's properties, and reads those properties back into the trial. Points with a zero value or
 * an artifact flag are left out of the SpO2, pulse and VMU figures. The event counters add to
 * whatever the properties already hold, so a fresh instance per trial gives counts for that trial
 * alone.
 */
using System;
using BradeRio;
using System.Linq;

namespace ObreVan
{
    /// <summary>
    /// Durations held here are in seconds and are mostly derived as a point count times the
    /// sampling step.
    /// </summary>
    public class GenericOximetry
    {
        /// <summary>
        /// Set only for OxiSpot trials, or to zero when no valid SpO2 point exists; otherwise it
        /// keeps its prior value.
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
        /// Each holds (points below the threshold − 1) × step, counted over valid points only.
        /// </summary>
        public virtual int T90 { get; set; }
        public virtual int T89 { get; set; }
        public virtual int T88 { get; set; }
        public virtual int T87 { get; set; }
        /// <summary>
        /// Time at or below 95% of the mean SpO2, derived the same way as T90.
        /// </summary>
        public virtual int T5 { get; set; }
        /// <summary>
        /// Valid pulse points × step; unlike the other times it has no −1.
        /// </summary>
        public virtual int AnalysisTimepulseRate { get; set; }
        public virtual double BaselinePulseRate { get; set; }
        public virtual double MeanPulseRate { get; set; }
        public virtual short MinPulseRate { get; set; }
        public virtual short MaxPulseRate { get; set; }
        public virtual double T40PercentOfTime { get; set; }
        public virtual double T120PercentOfTime { get; set; }
        public virtual int T40 { get; set; }
        public virtual int T120 { get; set; }
        public virtual int TachycardiaEvents { get; set; }
        public virtual int TachycardiaTimeSec { get; set; }
        public virtual int BradycardiaEvents { get; set; }
        public virtual int BradycardiaTimeSec { get; set; }
        public virtual double VmuIndex { get; set; }
        /// <summary>
        /// Sum of the low four bits of every point's step byte, with artifacts included.
        /// </summary>
        public virtual int Steps { get; set; }

        public TrialOxi GenericOximetryAnalysis(TrialOxi oximetryTrial)

        {

            // All five arrays share one index per curve point, in curve order, so each routine can
            // line a value up with its artifact flag.
            byte[] oxiPointsBuffer = new byte[oximetryTrial.CurvePoints.Count];
            Int16[] pulseRates = new Int16[oximetryTrial.CurvePoints.Count];
            byte[] artefactsBuffer = new byte[oxiPointsBuffer.Length];
            double[] vmuPoints = new double[oximetryTrial.CurvePoints.Count];
            byte[] steps = new byte[oximetryTrial.CurvePoints.Count];
            // Seconds between consecutive points; every time value below is a point count
            // multiplied by this.
            byte step = oximetryTrial.TimeStep_sec;

            var i = 0;
            var pointsCount = 0;

            // Must run before the copy loop, because the loop reads ArtefactPoint.
            MarkArtifactsPoints(oximetryTrial);
            foreach (var cp in oximetryTrial.CurvePoints.Cast<CurvePointOxi>())

            {
                oxiPointsBuffer[i] = cp.SpO2;
                pulseRates[i] = cp.HeartRate;
                vmuPoints[i] = cp.VMU;
                artefactsBuffer[i] = cp.ArtefactPoint;
                steps[i] = cp.WalkStepIncrement;

                // Counts baseline-phase points, whatever their validity; the count is used only
                // for OxiSpot trials.
                if (cp.PhaseType == PhaseType.Baseline) pointsCount++;
                i++;
            }

            // Oximetry analysis
            OximetryAnalysis(oxiPointsBuffer, artefactsBuffer, step);
            // Pulse rate anilyse
            PulseRateAnalysis(pulseRates, artefactsBuffer, step);
            //VMU index
            VmuIndex = GetVmuIndex(vmuPoints, oxiPointsBuffer, artefactsBuffer);
            // Steps
            Steps = GetSteps(steps);
            if (oximetryTrial.TrialSubType == TrialSubTypeCode.OxiSpot)
            {
                // For example, 31 baseline points at a 2 s step give (31 − 1) × 2 = 60 s.
                AnalysisTime = (pointsCount - 1) * step;
            }

            oximetryTrial.AnalysisTime = TimeSpan.FromSeconds(AnalysisTime);
            // Spans first to last point, e.g. 100 points at 1 s give 99 s.
            oximetryTrial.Duration = TimeSpan.FromSeconds((oxiPointsBuffer.Length - 1) * step);

            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_GENERIC_BASE, BaselineSpo2));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_GENERIC_DELTAINDEX, DeltaIndex));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_GENERIC_LOWSPO2EVENTS, (double)LowSpo2Events));

            // Adds the parameter only when the trial has none with that code; an existing value is
            // kept, not replaced.
            void UpdateOrSetParameter(ParameterCode code, double value)
            {
                var res = oximetryTrial.Parameters.FirstOrDefault(ad => ad.Code == code);
                if (res == null)
                {
                    oximetryTrial.AddParameter(new ParameterOxi(code, value));
                }
            }
            // The averages go through the local function, so an average the trial already carries
            // survives; all other parameters are added unconditionally.
            UpdateOrSetParameter(ParameterCode.OXI_GENERIC_SPO2AVG, MeanSpo2);

            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_GENERIC_SPO2MAX, (double)MaxSpo2));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_GENERIC_SPO2MIN, (double)MinSpo2));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_GENERIC_T5, (double)T5));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_GENERIC_T87, (double)T87));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_GENERIC_T88, (double)T88));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_GENERIC_T89, (double)T89));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_GENERIC_T90, (double)T90));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_GENERIC_BASEBPM, BaselinePulseRate));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_GENERIC_BRADY_TIME_SECONDS, (double)BradycardiaTimeSec));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_GENERIC_BRADYCARDIAEVENTS, (double)BradycardiaEvents));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_GENERIC_TACHY_TIME_SECONDS, (double)TachycardiaTimeSec));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_GENERIC_TACHYCARDIAEVENTS, (double)TachycardiaEvents));

            UpdateOrSetParameter(ParameterCode.OXI_GENERIC_HRAVG, MeanPulseRate);

            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_GENERIC_HRMAX, (double)MaxPulseRate));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_GENERIC_HRMIN, (double)MinPulseRate));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_GENERIC_T120, (double)T120));
            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_GENERIC_T40, (double)T40));

            oximetryTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_GENERIC_VMU, VmuIndex));

            return oximetryTrial;

        }

        /// <summary>
        /// Sets ArtefactPoint to 1 on every point whose timestamp lies within an artifact's
        /// inclusive start and end; flags already set are never cleared, and a null artifact list
        /// leaves the points untouched.
        /// </summary>
        private void MarkArtifactsPoints(TrialOxi oximetryTrial)
        {
            var artifacts = oximetryTrial.Artifacts;

            if (artifacts == null) return;

            foreach (var artifact in artifacts)
            {
                var targets = oximetryTrial.CurvePoints
                                         .Cast<CurvePointOxi>()
                                         .Where(p => p.TimeStamp >= artifact.StartTime && p.TimeStamp <= artifact.EndTime)
                                         .ToList();
                foreach (var t in targets)
                {
                    t.ArtefactPoint = 1;
                }
            }
        }

        /// <summary>
        /// One pass gathers min, max, mean, delta index, baseline and low-SpO2 events; a second
        /// pass counts points against 95% of the mean.
        /// </summary>
        private void OximetryAnalysis(byte[] oxiPointsBuffer, byte[] artefactsBuffer, int step)
        {
            double sum = 0, spO2BaseLineSum;
            byte spO2Min = 100, spO2Max = 0;
            double deltaSpO2Sum = 0;
            int deltaCounter = 0;
            int dCount = 0, t90Count = 0, t89Count = 0, t88Count = 0, t87Count = 0, t5Count = 0;
            int t5Points = 0;
            int countEvent = 0, countTime = 0, countPoints = 0, baselineCount = 0;

            int limitlevel = 0;

            int countTime90 = 0;

            for (int k = 0; k < oxiPointsBuffer.Length; k++)
            {
                // A point is valid only when its SpO2 is above zero and it is not flagged as an
                // artifact; any other point resets the running windows.
                if (oxiPointsBuffer[k] > 0 && artefactsBuffer[k] == 0)
                {
                    countPoints++;

                    // Every 12 s of consecutive valid points, the current value is compared with
                    // the one 12/step points earlier. With step 4 the first comparison is at the
                    // fourth valid point, k against k − 3, and then every third point. Steps that
                    // don't divide 12 never match, which leaves DeltaIndex at 0.
                    if (dCount * step == 12)
                    {
                        dCount = 0;
                        deltaSpO2Sum += Math.Abs(oxiPointsBuffer[k - 12 / step] - oxiPointsBuffer[k]);
                        deltaCounter++;
                    }
                    dCount++;
                    if (oxiPointsBuffer[k] < spO2Min)
                        spO2Min = oxiPointsBuffer[k];
                    if (oxiPointsBuffer[k] > spO2Max)
                        spO2Max = oxiPointsBuffer[k];

                    sum += oxiPointsBuffer[k];

                    // The baseline is the mean of the valid points up to the first one where count
                    // × step reaches 180, e.g. the 90th point at step 2. A shorter recording
                    // leaves BaselineSpo2 unchanged.
                    if (countPoints * step >= 180)
                    {
                        baselineCount++;
                        if (baselineCount == 1)
                        {
                            spO2BaseLineSum = sum;
                            BaselineSpo2 = spO2BaseLineSum / countPoints;
                        }
                    }

                    if (k > 0)
                    {
                        // countTime90 grows while a point and its predecessor are both below 89.
                        // Once it covers 20 s, countEvent grows on every further point, and
                        // countTime grows once per run, when limitlevel first becomes 1.
                        if ((oxiPointsBuffer[k] < 89) && (oxiPointsBuffer[k - 1] < 89))
                        {
                            countTime90++;

                            if (countTime90 * step >= 20)
                            {
                                limitlevel++;
                                countEvent++;
                            }
                            if (countTime90 * step >= 20 && limitlevel == 1)
                            {
                                countTime++;
                            }
                        }
                        else { limitlevel = 0; countTime90 = 0; }
                    }

                    if (oxiPointsBuffer[k] < 90) t90Count++;
                    if (oxiPointsBuffer[k] < 89) t89Count++;
                    if (oxiPointsBuffer[k] < 88) t88Count++;
                    if (oxiPointsBuffer[k] < 87) t87Count++;
                }
                else
                {
                    dCount = 0;
                    limitlevel = 0;
                    countTime90 = 0;
                }
            }

            // The variable is reused here to hold the overall mean, which sets the 95% threshold;
            // mean 96 gives 91.2, so readings of 91 or less count.
            spO2BaseLineSum = sum / countPoints;
            for (int k = 0; k < oxiPointsBuffer.Length; k++)
            {
                if (oxiPointsBuffer[k] > 0 && artefactsBuffer[k] == 0)
                {
                    if (oxiPointsBuffer[k] <= spO2BaseLineSum * 95 / 100)
                        t5Points++;
                }
            }
            // With no valid points, SpO2 results and AnalysisTime are zeroed, while BaselineSpo2
            // keeps its prior value.
            if (countPoints > 0)
            {
                MeanSpo2 = (sum / countPoints);
                MinSpo2 = spO2Min;
                MaxSpo2 = spO2Max;
                DeltaIndex = deltaCounter > 0 ? deltaSpO2Sum / deltaCounter : 0;
                LowSpo2Events = countTime;
                // Each run contributes 20 s plus one step for each point past the threshold. At
                // step 1, a run of 24 qualifying pairs passes the threshold at pair 20, giving 5
                // event points and 1 run: (5 − 1) × 1 + 20 = 24 s.
                LowSpo2Time = (countEvent - countTime) * step + countTime * 20;

                // A zero count leaves the matching property unchanged rather than setting it to 0.
                if (t90Count > 0)
                    T90 = (t90Count - 1) * step;
                if (t89Count > 0)
                    T89 = (t89Count - 1) * step;
                if (t88Count > 0)
                    T88 = (t88Count - 1) * step;
                if (t87Count > 0)
                    T87 = (t87Count - 1) * step;
                if (t5Points > 0)
                    T5 = (t5Points - 1) * step;
            }
            else
            {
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
        }

        /// <summary>
        /// Only the low four bits of each byte count, so 0x23 contributes 3.
        /// </summary>
        private int GetSteps(byte[] steps)
        {
            int sum = 0;

            for (int i = 0; i < steps.Length; i++)
            {
                sum = sum + (steps[i] & 15);
            }
            return sum;
        }

        /// <summary>
        /// Averages VMU over points that are unflagged and have SpO2 above zero. Any exception,
        /// such as a shorter artifact or SpO2 array, yields 0.
        /// </summary>
        private double GetVmuIndex(double[] vmuPoints, byte[] oxiPoints, byte[] artefacts)
        {
            try
            {
                if (vmuPoints == null) return 0;
                if (vmuPoints.Length == 0) return 0;
                int count = 0;
                double sumVmu = 0;
                for (int c = 0; c < vmuPoints.Length; c++)
                {
                    if (artefacts[c] == 0)
                    {
                        if (oxiPoints[c] > 0)
                        {
                            count++;
                            double temp = vmuPoints[c];
                            sumVmu += temp;
                        }

                    }
                }
                if (count > 0)
                {
                    sumVmu = sumVmu / count;
                    // A mean under twice Utils.ACCELERATION_CONSTANT_DEFAULT gives 0; otherwise it
                    // is rounded to a whole number.
                    if ((sumVmu / Utils.ACCELERATION_CONSTANT_DEFAULT) >= 2) sumVmu = Math.Round(sumVmu, 0);
                    else sumVmu = 0;
                }

                return sumVmu;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// The empty catch ends the analysis silently on any exception, leaving the properties as
        /// far as they had been set.
        /// </summary>
        private void PulseRateAnalysis(Int16[] pulsePointsBuffer, byte[] artefactsBuffer, byte stepS)
        {
            try
            {
                if (pulsePointsBuffer.Length == 0) return;
                Int16 prMin = 0, prMax = 0;
                int count = 0, sum = 0, baseLineIndex = 0, baseLineSum = 0, bradPoints = 0, tachPoints = 0;

                bool bradFlag = false, tachFlag = false;
                int bradEventPoints = 0, bradCount = 0;
                int baseL = 0, tachEventPoints = 0, tachCount = 0;

                for (int i = 0; i < pulsePointsBuffer.Length; i++)
                {
                    if (pulsePointsBuffer[i] > 0 && artefactsBuffer[i] == 0)
                    {
                        count++;
                        sum += pulsePointsBuffer[i];
                        // prMin starts at 0, so the first valid reading seeds it.
                        if (prMin == 0) prMin = pulsePointsBuffer[i];
                        if (pulsePointsBuffer[i] < prMin) prMin = pulsePointsBuffer[i];
                        if (pulsePointsBuffer[i] > prMax) prMax = pulsePointsBuffer[i];

                        // Unlike the SpO2 baseline, this uses (count − 1) × step, so at step 2 it
                        // closes on the 91st valid point and averages that many readings.
                        if (baseLineIndex == 0 && stepS * (count - 1) >= 180)
                        {
                            baseLineIndex = count;
                            baseLineSum = sum;
                        }

                        // A run of valid readings below 40 becomes a bradycardia event when it
                        // reaches 20/stepS points, using integer division, so step 3 needs 6
                        // points. A step above 20 makes that 0, and no event can occur.
                        if (pulsePointsBuffer[i] < 40)
                        {
                            bradPoints++;
                            bradCount++;
                            if (bradCount == (20 / stepS))
                            {
                                BradycardiaEvents = BradycardiaEvents + 1;
                                bradFlag = true;
                            }
                        }
                        else
                        {
                            // When a run that became an event ends, its full length in points goes
                            // into the event total; shorter runs add nothing.
                            if (bradFlag == true) bradEventPoints = bradEventPoints + bradCount;
                            bradFlag = false;
                            bradCount = 0;
                        }
                        if (pulsePointsBuffer[i] > 120)
                        {
                            tachPoints++;
                            tachCount++;
                            if (tachCount == (20 / stepS))
                            {
                                TachycardiaEvents++;
                                tachFlag = true;
                            }
                        }
                        else
                        {
                            if (tachFlag == true) tachEventPoints = tachEventPoints + tachCount;
                            tachFlag = false;
                            tachCount = 0;
                        }
                    }
                    else
                    {
                        // An invalid point ends any open run, exactly like a normal reading.
                        if (bradFlag == true) bradEventPoints = bradEventPoints + bradCount;
                        bradFlag = false;
                        bradCount = 0;
                        if (tachFlag == true) tachEventPoints = tachEventPoints + tachCount;
                        tachFlag = false;
                        tachCount = 0;
                    }
                }
                AnalysisTimepulseRate = (count) * stepS;
                // Closes runs still open at the last point.
                if (bradFlag == true) bradEventPoints = bradEventPoints + bradCount;
                if (tachFlag == true) tachEventPoints = tachEventPoints + tachCount;
                if (TachycardiaEvents > 0)
                {
                    // For example, tachycardia runs of 10 and 15 points at step 2 give (25 − 1) ×
                    // 2 = 48 s.
                    TachycardiaTimeSec = (tachEventPoints - 1) * stepS;
                }
                else
                    TachycardiaTimeSec = 0;
                if (BradycardiaEvents > 0)
                    BradycardiaTimeSec = (bradEventPoints - 1) * stepS;
                else
                    BradycardiaTimeSec = 0;

                if (count > 0)
                {
                    MeanPulseRate = (double)sum / count;
                    MinPulseRate = prMin;
                    MaxPulseRate = prMax;
                    // Stays 0 when the recording never reaches the 180 s baseline mark.
                    if (baseLineIndex == 0)
                        BaselinePulseRate = 0;
                    else
                        BaselinePulseRate = (double)baseLineSum / baseLineIndex;
                    // T40 and T120 count every reading past the limit, including those in runs too
                    // short to be events.
                    if (bradPoints > 0 && count > 1)
                    {
                        T40 = (bradPoints - 1) * stepS;

                    }
                    else
                    {
                        T40 = 0;
                    }
                    if (tachPoints > 0 && count > 1)
                    {
                        T120 = (tachPoints - 1) * stepS;
                    }
                    else
                    {
                        T120 = 0;
                    }
                }
            }
            catch
            {
            }
        }
    }
}

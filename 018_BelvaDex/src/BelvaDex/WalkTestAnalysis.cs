/*
 * Computes summary values for a pulse-oximetry walk test and returns them as parameters on a new
 * TrialOxi. Get_6WT_Params first clones the curve points and zeroes SpO2 and heart rate on
 * artefact points. It counts steps, splits the recording into thirds if no walk points exist, and
 * finds each phase's index range. It then runs the same per-sample pass over the baseline, walk
 * and post-walk ranges: mean, min/max, low-SpO2 counts and runs, delta index, and heart-rate runs
 * below 40 or above 120. Run counters live in shared fields, and initializeVars resets them
 * between phases. A predicted-distance method must be called before Get_6WT_Params, because
 * GetO2Gap reads Distance and PredDistance.
 */
using BradeRio;
using System;
using System.Collections.Generic;

namespace BelvaDex {
    /// <summary>
    /// Every intermediate value and result is an instance field. Most per-phase totals start at
    /// their default zero and are only added to, so a second Get_6WT_Params call on the same
    /// instance would add to the first call's totals.
    /// </summary>
    public class WalkTestAnalysis {
        /// <summary>
        /// BaselineTime and WalkTime are the index span of a phase times Step_sec, so a one-sample
        /// phase gives 0. PostWalkTime is the time until SpO2 recovers, or -1 when no recovery
        /// point was found.
        /// </summary>
        private long BaselineTime;
        private long PostWalkTime;
        private long WalkTime;
        /// <summary>
        /// Each phase mean counts only samples with a value above zero. Each min/max pair starts at
        /// 0, which SetMinMax reads as "not yet set".
        /// </summary>
        private double BaselineSpO2;
        private double BaselineSpO2Min;
        private double BaselineSpO2Max;
        private double BaselinePulseR;
        private double BaselinePulseRMin;
        private double BaselinePulseRMax;
        private double WalkSpO2;
        private double WalkSpO2Min;
        private double WalkSpO2Max;
        private double WalkPulseR;
        private double WalkPulseRMin;
        private double WalkPulseRMax;
        private double PostWalkSpO2;
        private double PostWalkSpO2Min;
        private double PostWalkSpO2Max;
        private double PostWalkPulseR;
        private double PostWalkPulseRMin;
        private double PostWalkPulseRMax;
        /// <summary>
        /// These first count walk samples at least 2 (T2) or 4 (T4) points below the baseline mean.
        /// Later the counts become (count - 1) * Step_sec, and each percentage is taken against the
        /// valid walk samples.
        /// </summary>
        private long T2_time_sec;
        private long T4_time_sec;
        private double T2_pcnt;
        private double T4_pcnt;
        /// <summary>
        /// This is the area between the baseline mean and the walk SpO2 curve, from Get_6MWT_AUC.
        /// Samples above the baseline reduce it.
        /// </summary>
        private double Baseline_AUC;

        /// <summary>
        /// These are inclusive index ranges into the cloned point list. SetEventIndex sets -1 for a
        /// phase that has no points, and BuildEventsIndex can overwrite all of them with a split
        /// into thirds.
        /// </summary>
        public int Baseline_ini_index;
        public int Baseline_end_index;
        public int Walk_ini_index;
        public int Walk_end_index;
        public int Postwalk_ini_index;
        public int Postwalk_end_index;
        /// <summary>
        /// This is the first post-walk index whose SpO2 reaches the recovery value, and it is reset
        /// to 0 when no recovery is found.
        /// </summary>
        public int Postwalk_Recovery_index;
        /// <summary>
        /// This holds the last such index. Its default 0 is the test for "no recovery found".
        /// </summary>
        private int Recovery_Point_index;
        /// <summary>
        /// O2Gap, AUC_GAP, MT, BaseSpO2Gap, RT and PPD are written only by GetO2Gap.
        /// </summary>
        private double O2Gap;
        private double AUC_GAP;
        private double MT;
        private double BaseSpO2Gap;
        private double RT;
        /// <summary>
        /// Distance is set only by the WalkTestPredictedDistance methods. The predicted values use
        /// the same coefficients in both methods; only the feet variant passes them through
        /// MeasureUnitConverter.
        /// </summary>
        private double Distance;
        private double PredDistance;
        private double PredDistance_LLN;
        private double PPD;
        /// <summary>
        /// WalkSpO2Array holds the raw walk SpO2 bytes. WalkSpO2_XY_Array holds the non-zero Y
        /// values first, followed by one more accumulated X value than there are Y values.
        /// </summary>
        private byte[] WalkSpO2Array;
        private long[] WalkSpO2_XY_Array;

        /// <summary>
        /// This is run state shared by successive SetLowSpo2Events and SetDelta calls within one
        /// phase. initializeVars clears it before the next phase.
        /// </summary>
        private int T90FallEvents;
        private int NumberPeriodEvents;
        private int NumberT90TotalTimeFallEvents;
        private int DeltaIntervalCounter;
        private int N_intervals;

        /// <summary>
        /// ItemLow counts runs of low SpO2 lasting at least 20 step-seconds. The T counters first
        /// hold sample counts below each threshold, and SetEventsT later turns them into times.
        /// </summary>
        private int BaselineItemLow;
        private int BaselineT90;
        private int BaselineT89;
        private int BaselineT88;
        private int BaselineT87;
        private int BaselineT5;
        private int WalkItemLow;
        private int WalkT90;
        private int WalkT89;
        private int WalkT88;
        private int WalkT87;
        private int WalkT5;
        private int PostWalkItemLow;
        private int PostWalkT90;
        private int PostWalkT89;
        private int PostWalkT88;
        private int PostWalkT87;
        private int PostWalkT5;

        /// <summary>
        /// The sum of absolute SpO2 changes over 12-second intervals, divided by N_intervals at the
        /// end of each phase.
        /// </summary>
        private double BaselineDeltaIndex;
        private double WalkDeltaIndex;
        private double PostWalkDeltaIndex;

        /// <summary>
        /// Run state for heart-rate runs below 40 or above 120. It is shared by SetT40andT120Events
        /// and SetBradycardiaTachycardiaEvents, and cleared by initializeVars.
        /// </summary>
        private int BradyCounter;
        private bool BRADYEventFound;
        private int BRADYTotalPoints;
        private int TachyCounter;
        private bool TACHYEventFound;
        private int TACHYTotalPoints;

        private int BaselineBradycardiaEvents;
        private int BaselineTachycardiaEvents;
        private int BaselineBradycardiaTime;
        private int BaselineTachycardiaTime;
        private int WalkBradycardiaEvents;
        private int WalkTachycardiaEvents;
        private int WalkBradycardiaTime;
        private int WalkTachycardiaTime;
        private int PostWalkBradycardiaEvents;
        private int PostWalkTachycardiaEvents;
        private int PostWalkBradycardiaTime;
        private int PostWalkTachycardiaTime;
        private int BaselineT40;
        private int BaselineT120;
        private int WalkT40;
        private int WalkT120;
        private int PostWalkT40;
        private int PostWalkT120;
        /// <summary>
        /// WalkingSteps counts only non-artefact walk points. TotalSteps counts every non-artefact
        /// point.
        /// </summary>
        private int WalkingSteps;
        private int TotalSteps;

        /// <summary>
        /// Builds a fresh TrialOxi that carries every computed field as a parameter, in a fixed
        /// order. The argument is read only for the walk start and end points.
        /// </summary>
        private TrialOxi AddParameters(TrialOxi TrialOxi) {
            TrialOxi WT_TrialOxi = new TrialOxi();
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.BaselineSpO2, BaselineSpO2));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.BaselineSpO2Max, BaselineSpO2Max));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.BaselineSpO2Min, BaselineSpO2Min));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.BaselinePulseRMax, BaselinePulseRMax));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.BaselinePulseRMin, BaselinePulseRMin));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.BaselinePulseR, BaselinePulseR));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.BaselineT87, BaselineT87));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.BaselineT88, BaselineT88));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.BaselineT89, BaselineT89));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.BaselineT90, BaselineT90));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.BaselineT40, BaselineT40));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.BaselineT120, BaselineT120));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.BaselineDeltaIndex, BaselineDeltaIndex));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.BaselineBradycardiaEvents, BaselineBradycardiaEvents));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.BaselineTachycardiaEvents, BaselineTachycardiaEvents));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.BaselineBradycardiaTime, BaselineBradycardiaTime));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.BaselineTachycardiaTime, BaselineTachycardiaTime));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.BaselineT5, BaselineT5));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkSpO2, WalkSpO2));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkSpO2Max, WalkSpO2Max));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkSpO2Min, WalkSpO2Min));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkPulseRMax, WalkPulseRMax));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkPulseRMin, WalkPulseRMin));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkPulseR, WalkPulseR));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkT87, WalkT87));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkT88, WalkT88));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkT89, WalkT89));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkT90, WalkT90));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkT40, WalkT40));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkT120, WalkT120));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkDeltaIndex, WalkDeltaIndex));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkBradycardiaEvents, WalkBradycardiaEvents));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkTachycardiaEvents, WalkTachycardiaEvents));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkBradycardiaTime, WalkBradycardiaTime));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkTachycardiaTime, WalkTachycardiaTime));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkT5, WalkT5));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PostWalkSpO2, PostWalkSpO2));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PostWalkSpO2Max, PostWalkSpO2Max));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PostWalkSpO2Min, PostWalkSpO2Min));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PostWalkPulseRMax, PostWalkPulseRMax));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PostWalkPulseRMin, PostWalkPulseRMin));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PostWalkPulseR, PostWalkPulseR));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PostWalkT87, PostWalkT87));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PostWalkT88, PostWalkT88));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PostWalkT89, PostWalkT89));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PostWalkT90, PostWalkT90));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PostWalkT40, PostWalkT40));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PostWalkT120, PostWalkT120));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PostWalkDeltaIndex, PostWalkDeltaIndex));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PostWalkBradycardiaEvents, PostWalkBradycardiaEvents));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PostWalkTachycardiaEvents, PostWalkTachycardiaEvents));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PostWalkBradycardiaTime, PostWalkBradycardiaTime));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PostWalkTachycardiaTime, PostWalkTachycardiaTime));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PostWalkT5, PostWalkT5));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.BaselineTime, BaselineTime));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkTime, WalkTime));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PostWalkTime, PostWalkTime));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.T2Pct, T2_pcnt));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.T2, T2_time_sec));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.T4Pct, T4_pcnt));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.T4, T4_time_sec));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PredictedDistence, PredDistance));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PredictedDistence_LLN, PredDistance_LLN));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.BaselineAUC, Baseline_AUC));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.O2Gap, O2Gap));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.BaselineItemLow, BaselineItemLow));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkItemLow, WalkItemLow));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.PostWalkItemLow, PostWalkItemLow));
            // These points come from the caller's list, not the zeroed clones, so an artefact
            // point at a walk boundary reports its recorded SpO2 and heart rate. Without a walk
            // range, the four values are added as 0.
            if (Walk_ini_index != -1 && Walk_end_index != -1) {
                CurvePointOxi InitialCP = TrialOxi.CurvePoints[Walk_ini_index] as CurvePointOxi;
                CurvePointOxi EndCP = TrialOxi.CurvePoints[Walk_end_index] as CurvePointOxi;
                WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkInitialDesaturation, InitialCP.SpO2));
                WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkEndSaturation, EndCP.SpO2));
                WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkInitialHR, InitialCP.HeartRate));
                WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkEndHR, EndCP.HeartRate));
            } else {
                WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkInitialDesaturation, 0));
                WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkEndSaturation, 0));
                WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkInitialHR, 0));
                WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkEndHR, 0));
            }
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.WalkingSteps, WalkingSteps));
            WT_TrialOxi.AddParameter(new ParameterOxi(ParameterCode.TotalSteps, TotalSteps));
            return WT_TrialOxi;
        }

        /// <summary>
        /// Step_sec is the spacing between samples and must not be 0, because 12 / Step_sec and 20
        /// / Step values are computed from it. Height and Weight are used only for the BMI
        /// adjustment in GetO2Gap.
        /// </summary>
        public TrialOxi Get_6WT_Params(TrialOxi TrialOxi, byte Step_sec, double Height, double Weight) {
            List<CurvePointOxi> CurvePointsOxi = new List<CurvePointOxi>();
            long Spo2;
            long curHR;
            double Spo2Sum = 0;
            double HRSum = 0;
            double N_SpO2 = 0;
            double N_HR = 0;
            bool NoHasWalk = true;

            int iter = 0;
            // The points are cloned so that zeroing artefact samples below leaves the caller's
            // points unchanged. iter tracks the index of the clone just added.
            foreach (CurvePointOxi CP in CloneCurvePointOxi(TrialOxi.CurvePoints)) {
                CurvePointsOxi.Add(CP);
                // Zeroing both signals on artefact points makes every later "> 0" test skip them.
                // Artefact points also add no steps.
                if (CP.ArtefactPoint == 1) {
                    CurvePointsOxi[iter].SpO2 = 0;
                    CurvePointsOxi[iter].HeartRate = 0;
                } else {
                    if (CP.Phase == Phase.Walk) {
                        // The mask keeps the low four bits, so each point adds 0 to 15 steps; for
                        // example, 0x23 adds 3.
                        WalkingSteps += CP.WalkStepIncrement & 0x0f;
                        NoHasWalk = false;
                    }
                    TotalSteps += CP.WalkStepIncrement & 0x0f;
                }
                iter++;
            }

            // When no non-artefact walk point exists, every point is relabelled by position. This
            // changes the caller's TrialOxi.CurvePoints as well as the clones.
            if (NoHasWalk) {
                double third = TrialOxi.TotalPoints / 3 ;
                int TI = 0;
                foreach (CurvePointOxi CP in TrialOxi.CurvePoints) {
                    // An index equal to third goes to the earlier phase, because the comparisons
                    // use <= and >.
                    if (TI <= third) {
                        CP.Phase = Phase.Baseline;
                        CurvePointsOxi[TI].Phase = Phase.Baseline;
                    }
                    if (TI > third && TI <= third*2) {
                        CP.Phase = Phase.Walk;
                        CurvePointsOxi[TI].Phase = Phase.Walk;
                    }
                    if (TI > third*2) {
                        CP.Phase = Phase.PostWalk;
                        CurvePointsOxi[TI].Phase = Phase.PostWalk;
                    }
                    TI++;
                }
                iter = 0;
            }
            // SetEventIndex returns false only for an empty list. A missing baseline also forces
            // the split into thirds, which replaces the walk and post-walk ranges found from the
            // phases.
            if (!SetEventIndex(CurvePointsOxi)) {
                BuildEventsIndex(CurvePointsOxi);
            }
            if (Baseline_ini_index == -1) {
                BuildEventsIndex(CurvePointsOxi);
            }

            // Zero values, which come from artefacts, are left out of the sums and of min/max, but
            // they still take part in the run, delta and heart-rate checks below.
            for (int i = Baseline_ini_index; i <= Baseline_end_index; i++) {
                Spo2 = CurvePointsOxi[i].SpO2;
                curHR = CurvePointsOxi[i].HeartRate;
                if (Spo2 > 0) {
                    Spo2Sum += Spo2;
                    N_SpO2++;
                }

                if (curHR > 0) {
                    HRSum += curHR;
                    N_HR++;
                }

                SetMinMax(Spo2, ref BaselineSpO2Min, ref BaselineSpO2Max);
                SetMinMax(curHR, ref BaselinePulseRMin, ref BaselinePulseRMax);

                // Passing 0 as the previous value on the first sample of a phase stops a low-SpO2
                // run from continuing across a phase boundary.
                if (i == Baseline_ini_index) {
                    SetLowSpo2Events(0, Spo2, ref BaselineItemLow, ref BaselineT87, ref BaselineT88, ref BaselineT89, ref BaselineT90, Step_sec);
                } else {
                    SetLowSpo2Events(CurvePointsOxi[i - 1].SpO2, Spo2, ref BaselineItemLow, ref BaselineT87, ref BaselineT88, ref BaselineT89, ref BaselineT90, Step_sec);
                }

                // 12 / Step_sec is integer division. Step_sec 1 looks 12 samples back, 2 looks 6
                // back, and 5 looks 2 back. Before that many samples exist in the phase, the
                // comparison value is 0.
                if (i - (12/Step_sec) >= Baseline_ini_index) {
                    SetDelta(Spo2, CurvePointsOxi[i - (12 / Step_sec)].SpO2, ref BaselineDeltaIndex, Step_sec);
                } else {
                    SetDelta(Spo2, 0, ref BaselineDeltaIndex, Step_sec);
                }

                SetT40andT120Events(curHR, ref BaselineT40, ref BaselineT120, ref BaselineBradycardiaEvents, ref BaselineTachycardiaEvents, Step_sec);
            }

            // These turn sample counts into times: for example, 5 samples at Step_sec 2 give (5 -
            // 1) * 2 = 8.
            SetEventsT(ref BaselineT87, Step_sec);
            SetEventsT(ref BaselineT88, Step_sec);
            SetEventsT(ref BaselineT89, Step_sec);
            SetEventsT(ref BaselineT90, Step_sec);
            // Dividing only when the sum is positive also guarantees N_intervals is at least 1.
            if (BaselineDeltaIndex > 0) {
                BaselineDeltaIndex = BaselineDeltaIndex / N_intervals;
            }

            // This must run before initializeVars, because it closes any open run and reads the
            // run totals that initializeVars clears.
            SetBradycardiaTachycardiaEvents(BaselineTachycardiaEvents, BaselineBradycardiaEvents, ref BaselineTachycardiaTime, ref BaselineBradycardiaTime, ref BaselineT40, ref BaselineT120, Step_sec);
            initializeVars();

            if (N_SpO2 > 0) {
                BaselineSpO2 = Spo2Sum / N_SpO2;
            }
            // Only the baseline mean is rounded, for example 95.46 becomes (int)(954.6 + 0.5) / 10
            // = 95.5. T2, T4, the AUC and the recovery value all use this rounded mean.
            BaselineSpO2 = RoundCustom(BaselineSpO2, 1);

            if (N_HR > 0) {
                BaselinePulseR = HRSum / N_HR;
            }

            for (int i = Baseline_ini_index; i <= Baseline_end_index; i++) {
                // T5 counts samples at or below 95% of the phase mean; a mean of 96 gives a
                // threshold of 91.2. The count then becomes (count - 1) * Step_sec.
                if (CurvePointsOxi[i].SpO2 > 0 && CurvePointsOxi[i].SpO2 <= BaselineSpO2 * 95 / 100) {
                    BaselineT5++;
                }
            }

            if (BaselineT5 > 0) {
                BaselineT5 = (BaselineT5 - 1) * Step_sec;
            }

            BaselineTime = (Baseline_end_index - Baseline_ini_index) * Step_sec;

            // The accumulators are cleared so each phase's mean uses only its own samples.
            N_SpO2 = 0;
            Spo2Sum = 0;
            N_HR = 0;
            HRSum = 0;

            if (Walk_ini_index != -1) {
                for (int i = Walk_ini_index; i <= Walk_end_index; i++) {
                    Spo2 = CurvePointsOxi[i].SpO2;
                    curHR = CurvePointsOxi[i].HeartRate;
                    if (Spo2 > 0) {
                        N_SpO2++;

                        Spo2Sum += Spo2;
                        // For example, with a baseline of 96.3, a sample of 94 differs by -2.3, so
                        // it counts toward T2 but not T4.
                        if ((Spo2 - BaselineSpO2) <= -2)
                            T2_time_sec++;
                        if ((Spo2 - BaselineSpO2) <= -4)
                            T4_time_sec++;
                    }
                    if (curHR > 0) {
                        N_HR++;
                        HRSum += curHR;
                    }

                    SetMinMax(Spo2, ref WalkSpO2Min, ref WalkSpO2Max);
                    SetMinMax(curHR, ref WalkPulseRMin, ref WalkPulseRMax);

                    if (i == Walk_ini_index) {
                        SetLowSpo2Events(0, Spo2, ref WalkItemLow, ref WalkT87, ref WalkT88, ref WalkT89, ref WalkT90, Step_sec);
                    } else {
                        SetLowSpo2Events(CurvePointsOxi[i - 1].SpO2, Spo2, ref WalkItemLow, ref WalkT87, ref WalkT88, ref WalkT89, ref WalkT90, Step_sec);
                    }

                    if (i - (12 / Step_sec) >= Walk_ini_index) {
                        SetDelta(Spo2, CurvePointsOxi[i - (12 / Step_sec)].SpO2, ref WalkDeltaIndex, Step_sec);
                    } else {
                        SetDelta(Spo2, 0, ref WalkDeltaIndex, Step_sec);
                    }

                    SetT40andT120Events(curHR, ref WalkT40, ref WalkT120, ref WalkBradycardiaEvents, ref WalkTachycardiaEvents, Step_sec);
                }

                if (N_SpO2 > 0) {
                    WalkSpO2 = Spo2Sum / N_SpO2;
                }
                if (N_HR > 0) {
                    WalkPulseR = HRSum / N_HR;
                }

                SetEventsT(ref WalkT87, Step_sec);
                SetEventsT(ref WalkT88, Step_sec);
                SetEventsT(ref WalkT89, Step_sec);
                SetEventsT(ref WalkT90, Step_sec);

                if (WalkDeltaIndex > 0) {
                    WalkDeltaIndex = WalkDeltaIndex / N_intervals;
                }
                SetBradycardiaTachycardiaEvents(WalkTachycardiaEvents, WalkBradycardiaEvents, ref WalkTachycardiaTime, ref WalkBradycardiaTime, ref WalkT40, ref WalkT120, Step_sec);
                initializeVars();

                for (int i = Walk_ini_index; i <= Walk_end_index; i++) {
                    if (CurvePointsOxi[i].SpO2 > 0 && CurvePointsOxi[i].SpO2 <= WalkSpO2 * 95 / 100) {
                        WalkT5++;
                    }
                }
                if (WalkT5 > 0) {
                    WalkT5 = (WalkT5 - 1) * Step_sec;
                }

                // The array starts one sample before the walk, so it includes the last pre-walk
                // value when there is one. When first is clamped to 0, the final slot stays 0, and
                // Build_XY_Arr drops it.
                WalkSpO2Array = SubArrayOxiPoint(CurvePointsOxi, (Walk_ini_index - 1), Walk_end_index);
                WalkSpO2_XY_Array = Build_XY_Arr(WalkSpO2Array, Step_sec);
                // The walk area is measured against the rounded baseline mean.
                Baseline_AUC = Get_6MWT_AUC(WalkSpO2_XY_Array, BaselineSpO2);

                // For example, 31 samples below the threshold out of 121 valid samples give (30 /
                // 120) * 100 = 25%, and at Step_sec 2 a time of 60.
                if (T2_time_sec > 0) {
                    if (N_SpO2 > 0) {
                        T2_pcnt = ((T2_time_sec - 1) / (N_SpO2 - 1)) * 100;
                    }
                    T2_time_sec = (T2_time_sec - 1) * Step_sec;
                }
                if (T4_time_sec > 0) {
                    if (N_SpO2 > 0) {
                        T4_pcnt = ((T4_time_sec - 1) / (N_SpO2 - 1)) * 100;
                    }
                    T4_time_sec = (T4_time_sec - 1) * Step_sec;
                }

                // This is clamped at 0 so that an empty walk range, where the end index is below
                // the start index, gives no negative time.
                WalkTime = (Walk_end_index - Walk_ini_index) * Step_sec;
                if (WalkTime < 0) {
                    WalkTime = 0;
                }
            }

            N_SpO2 = 0;
            Spo2Sum = 0;
            N_HR = 0;
            HRSum = 0;

            // TestRecovery marks that a recovery sample was seen. BaselineSpO2_p stores the number
            // of valid post-walk samples counted up to and including the first such sample.
            bool TestRecovery = false;
            double BaselineSpO2_p = -1;

            if (Postwalk_ini_index != -1) {
                // The recovery value is 99% of the baseline mean, rounded to one decimal; a
                // baseline of 96.0 gives 95.0.
                double RecoveryValue = BaselineSpO2 * 0.990;
                RecoveryValue = Math.Round(RecoveryValue, 1);
                for (int i = Postwalk_ini_index; i <= Postwalk_end_index; i++) {
                    Spo2 = CurvePointsOxi[i].SpO2;
                    curHR = CurvePointsOxi[i].HeartRate;

                    if (Spo2 > 0) {
                        N_SpO2++;
                        Spo2Sum += Spo2;
                        // Each qualifying sample updates Recovery_Point_index, but
                        // Postwalk_Recovery_index and BaselineSpO2_p are set only on the first
                        // one.
                        if (Spo2 >= RecoveryValue) {
                            Recovery_Point_index = i;
                            if (!TestRecovery) {
                                Postwalk_Recovery_index = i;
                                BaselineSpO2_p = N_SpO2;
                            }
                            TestRecovery = true;
                        }
                    }
                    if (curHR > 0) {
                        N_HR++;
                        HRSum += curHR;
                    }

                    SetMinMax(Spo2, ref PostWalkSpO2Min, ref PostWalkSpO2Max);
                    SetMinMax(curHR, ref PostWalkPulseRMin, ref PostWalkPulseRMax);

                    if (i == Postwalk_ini_index) {
                        SetLowSpo2Events(0, (double)Spo2, ref PostWalkItemLow, ref PostWalkT87, ref PostWalkT88, ref PostWalkT89, ref PostWalkT90, Step_sec);
                    } else {
                        SetLowSpo2Events(CurvePointsOxi[i - 1].SpO2, (double)Spo2, ref PostWalkItemLow, ref PostWalkT87, ref PostWalkT88, ref PostWalkT89, ref PostWalkT90, Step_sec);
                    }

                    if (i - (12 / Step_sec) >= Postwalk_ini_index) {
                        SetDelta(Spo2, CurvePointsOxi[i - (12 / Step_sec)].SpO2, ref PostWalkDeltaIndex, Step_sec);
                    } else {
                        SetDelta(Spo2, 0, ref PostWalkDeltaIndex, Step_sec);
                    }

                    SetT40andT120Events(curHR, ref PostWalkT40, ref PostWalkT120, ref PostWalkBradycardiaEvents, ref PostWalkTachycardiaEvents, Step_sec);
                }

                if (N_SpO2 > 0) {
                    PostWalkSpO2 = Spo2Sum / N_SpO2;
                }
                if (N_HR > 0) {
                    PostWalkPulseR = HRSum / N_HR;
                }

                SetEventsT(ref PostWalkT87, Step_sec);
                SetEventsT(ref PostWalkT88, Step_sec);
                SetEventsT(ref PostWalkT89, Step_sec);
                SetEventsT(ref PostWalkT90, Step_sec);

                if (PostWalkDeltaIndex > 0) {
                    PostWalkDeltaIndex = PostWalkDeltaIndex / N_intervals;
                }
                SetBradycardiaTachycardiaEvents(PostWalkTachycardiaEvents, PostWalkBradycardiaEvents, ref PostWalkTachycardiaTime, ref PostWalkBradycardiaTime, ref PostWalkT40, ref PostWalkT120, Step_sec);
                initializeVars();

                for (int i = Postwalk_ini_index; i <= Postwalk_end_index; i++) {
                    if (CurvePointsOxi[i].SpO2 > 0 && CurvePointsOxi[i].SpO2 <= PostWalkSpO2 * 95 / 100) {
                        PostWalkT5++;
                    }
                }
                if (PostWalkT5 > 0) {
                    PostWalkT5 = (PostWalkT5 - 1) * Step_sec;
                }

                // The time counts valid samples, so artefact gaps do not add time. For example,
                // recovery at the 31st valid sample with Step_sec 2 gives (31 - 1) * 2 = 60.
                if (N_SpO2 == 0) {
                    PostWalkTime = 0;
                } else {
                    if (TestRecovery) {
                        PostWalkTime = (long)((BaselineSpO2_p - 1) * Step_sec);
                    } else {
                        PostWalkTime = (long)((N_SpO2 - 1) * Step_sec);
                    }
                }
                // A Recovery_Point_index of 0 after the loop is treated as "no recovery", which
                // overrides the time computed above with -1.
                if (Recovery_Point_index == 0) {
                    PostWalkTime = -1;
                    Postwalk_Recovery_index = 0;
                }

                // O2Gap is computed only when a post-walk phase exists; otherwise it stays 0.
                O2Gap = GetO2Gap(Height, Weight);
            }
            return AddParameters(TrialOxi);
        }

        /// <summary>
        /// This scans the list once and keeps the first and last index of each phase. It does not
        /// check that a phase is contiguous, so interleaved phases produce ranges that overlap. It
        /// returns true for any non-empty list.
        /// </summary>
        private bool SetEventIndex(List<CurvePointOxi> curvePointsOxis) {
            int i = 0;
            Baseline_ini_index = -1;
            Baseline_end_index = -1;
            Walk_ini_index = -1;
            Walk_end_index = -1;
            Postwalk_ini_index = -1;
            Postwalk_end_index = -1;
            if (curvePointsOxis.Count > 0) {
                for (i = 0; i < curvePointsOxis.Count; i++) {
                    if (curvePointsOxis[i].Phase == Phase.Baseline) {
                        if (Baseline_ini_index == -1) {
                            Baseline_ini_index = i;
                        }
                        Baseline_end_index = i;
                    } else if (curvePointsOxis[i].Phase == Phase.Walk) {
                        if (Walk_ini_index == -1) {
                            Walk_ini_index = i;
                        }
                        Walk_end_index = i;
                    } else if (curvePointsOxis[i].Phase == Phase.PostWalk) {
                        if (Postwalk_ini_index == -1) {
                            Postwalk_ini_index = i;
                        }
                        Postwalk_end_index = i;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// This fixes the ranges by count: 10 points give baseline 0-2, walk 3-5 and post-walk 6-9.
        /// An empty list gives end indices below the start indices, so the loops do not run.
        /// </summary>
        private void BuildEventsIndex(List<CurvePointOxi> curvePointsOxis) {
            Baseline_ini_index = 0;
            Baseline_end_index = (curvePointsOxis.Count / 3) - 1;
            Walk_ini_index = Baseline_end_index + 1;
            Walk_end_index = (curvePointsOxis.Count * 2 / 3) - 1;
            Postwalk_ini_index = Walk_end_index + 1;
            Postwalk_end_index = curvePointsOxis.Count - 1;
        }

        /// <summary>
        /// The length is computed before first is clamped, so a first of -1 leaves one trailing
        /// zero element.
        /// </summary>
        private byte[] SubArrayOxiPoint(List<CurvePointOxi> curvePointsOxis, int first, int last) {
            int SubArrLen = 0;
            if (last - first > 0) {
                SubArrLen = last - first + 1;
            }

            byte[] SubArr = new byte[SubArrLen];
            int i = 0;
            int j = 0;
            if (first < 0)
                first = 0;

            for (i = first; i <= last; i++) {
                SubArr[j] = curvePointsOxis[i].SpO2;
                j++;
            }
            return SubArr;
        }

        /// <summary>
        /// The positive Y values come first. The loop runs for i = 0, 2, ... up to 2n, giving n + 1
        /// X values of XVal, 2*XVal, and so on. For example, Y = [95, 93, 94] with XVal 2 gives
        /// [95, 93, 94, 2, 4, 6, 8].
        /// </summary>
        private long[] Build_XY_Arr(byte[] YVal, byte XVal) {
            int ArrLen = YVal.Length;
            long i = 0;
            long Npoints;
            long N_SP02 = 0;
            List<long> Arr = new List<long>();
            long XValAcc = 0;
            for (i = 0; i < ArrLen; i++) {
                if (YVal[i] > 0) {
                    Arr.Add(YVal[i]);
                    N_SP02++;
                }
            }
            N_SP02 = Arr.Count;
            Npoints = (Arr.Count) + 1 + N_SP02;
            for (i = 0; i <= Npoints; i = i + 2) {
                XValAcc = XValAcc + XVal;
                Arr.Add(XValAcc);
            }
            return Arr.ToArray();
        }

        /// <summary>
        /// Length / 2 equals n for a buffer built by Build_XY_Arr, so the loop visits i = 0 to n -
        /// 2 and pairs Y[i] with X = (i + 1) * step. Example with baseline 96, step 2 and Y = [95,
        /// 93, 94, 96]: the result is 2 * (96 - 94) + 2 * (96 - 93.5) = 9.
        /// </summary>
        private double Get_6MWT_AUC(long[] WalkPhaseBuff, double baseline) {
            long i = 0;
            double XLastInd = -1, YLastInd = -1;
            double XI = 0, YI = 0;
            double DeltaX = 0, DeltaY = 0;
            double AUC = 0;
            long N_AUC_X = 0;
            if (WalkPhaseBuff == null)
                return AUC;
            for (i = 0; i < (WalkPhaseBuff.Length / 2) - 1; i++) {
                XI = WalkPhaseBuff[i + (WalkPhaseBuff.Length / 2)];
                YI = WalkPhaseBuff[i];
                if (YI >= 0) {
                    if (XLastInd >= 0 && YLastInd >= 0) {
                        DeltaX = XI - XLastInd;
                        DeltaY = baseline - ((YI + YLastInd) / 2);
                        AUC = AUC + (DeltaX * DeltaY);
                        N_AUC_X++;
                    }
                    XLastInd = XI;
                    YLastInd = YI;
                }
            }
            return AUC;
        }

        /// <summary>
        /// Returns 0 early only when an XY array exists and is empty or Distance is 0. MT is whole
        /// minutes from long division, so 359 seconds gives 5. A walk under one minute scores 6,
        /// and any negative result is clamped to 0.
        /// </summary>
        private double GetO2Gap(double Height, double Weight) {
            double O2Gap = 0;
            if (WalkSpO2_XY_Array != null) {
                if (WalkSpO2_XY_Array.Length == 0 || Distance == 0) {
                    return O2Gap;
                }
            }

            MT = WalkTime / 60;
            AUC_GAP = Get_6MWT_AUC(WalkSpO2_XY_Array, 100);
            AUC_GAP = Truncate(AUC_GAP / 60, 0);
            BaseSpO2Gap = 100 - BaselineSpO2;
            RT = PostWalkTime;
            PPD = Truncate((Distance / PredDistance) * 100, 0);
            if (MT >= 1) {
                // Example: AUC_GAP 60, MT 6, baseline 97, RT 100 and PPD 64 give ((10 + 3/7)^2 +
                // 10) / 8 = 14.84. Subtracting 9.31, dividing by 8.94 and multiplying by 1.2 gives
                // about 0.74, so no BMI adjustment is made.
                O2Gap = (AUC_GAP / MT) + (BaseSpO2Gap / 7);
                O2Gap = Math.Pow(O2Gap, 2) + Math.Sqrt(RT);
                O2Gap = O2Gap / Math.Sqrt(PPD);
                O2Gap = O2Gap - 9.31;
                O2Gap = O2Gap / 8.94;
                O2Gap = O2Gap * 1.2;
                if (O2Gap >= 1) {
                    // This is Weight * 10000 / Height^2, rounded to one decimal. A value of 29 or
                    // more adds 1.5, and 20 or less adds 1. The check runs only when the score is
                    // already at least 1.
                    double TempBmi = Math.Round(((Weight * 10000) / (Height * Height)), 1);
                    if (TempBmi >= 29) {
                        O2Gap = O2Gap + 1.5;
                    }
                    if (TempBmi <= 20) {
                        O2Gap = O2Gap + 1;
                    }
                }
            } else {
                O2Gap = 6;
            }
            if (O2Gap < 0) {
                O2Gap = 0;
            }
            return O2Gap;
        }

        /// <summary>
        /// The int cast drops the fraction toward zero, so Truncate(-2.7, 0) is -2 and
        /// Truncate(573.75, 0) is 573.
        /// </summary>
        private double Truncate(double Val, byte Decimals) {
            return (int)(Val * Math.Pow(10, Decimals)) / Math.Pow(10, Decimals);
        }

        /// <summary>
        /// This truncates to one extra decimal and then rounds. For example, 170.46 becomes 170.4
        /// and rounds to 170, while 170.56 becomes 170.5 and rounds to 171.
        /// </summary>
        private double TruncateAndRound(double Val, byte RoundDecimanls) {
            if (Val == 0) {
                return 0;
            }

            return RoundCustom(Truncate(Val, (byte)(RoundDecimanls + 1)), RoundDecimanls);
        }

        /// <summary>
        /// Age comes from Patient.Age, cast to int. The result is passed through
        /// MeasureUnitConverter with the Feet and Meters codes and rounded to a whole number.
        /// </summary>
        public void WalkTestPredictedDistance_feets(Patient Patient, int Distance) {
            this.Distance = Distance;
            GenderCode Gender = Patient.Gender;
            double Height = Patient.Height;
            double Weight = Patient.Weight;
            int Age = (int)Patient.Age;
            Height = TruncateAndRound(Height, 0);
            Weight = TruncateAndRound(Weight, 0);
            if (Gender == GenderCode.Male) {
                // Example for a male with height 175, age 60 and weight 80: (132475 - 30120 -
                // 14080 - 30900) / 100 = 573.75, which truncates to 573, giving an LLN of 420.
                PredDistance = Truncate((757 * Height - 502 * Age - 176 * Weight - 30900) / 100, 0);
                PredDistance_LLN = PredDistance - 153;
            } else {
                PredDistance = Truncate((211 * Height - 229 * Weight - 578 * Age + 66700) / 100, 0);
                PredDistance_LLN = PredDistance - 139;
            }
            PredDistance = Math.Round(MeasureUnitConverter.ConvertMeasureUnit(MeasureUnitCode.Feet, PredDistance, MeasureUnitCode.Meters));
            PredDistance_LLN = Math.Round(MeasureUnitConverter.ConvertMeasureUnit(MeasureUnitCode.Feet, PredDistance_LLN, MeasureUnitCode.Meters));
        }

        /// <summary>
        /// This uses the same coefficients as the feet variant, but takes age from CalculateAge at
        /// the session date and does no unit conversion.
        /// </summary>
        public void WalkTestPredictedDistance_meters(Patient Patient, DateTime sessionDate, int Distance) {
            this.Distance = Distance;
            GenderCode Gender = Patient.Gender;
            double Height = Patient.Height;
            double Weight = Patient.Weight;
            int Age = (int)Patient.CalculateAge(sessionDate);
            Height = TruncateAndRound(Height, 0);
            Weight = TruncateAndRound(Weight, 0);
            if (Gender == GenderCode.Male) {
                PredDistance = Truncate((757 * Height - 502 * Age - 176 * Weight - 30900) / 100, 0);
                PredDistance_LLN = PredDistance - 153;
            } else {
                PredDistance = Truncate((211 * Height - 229 * Weight - 578 * Age + 66700) / 100, 0);
                PredDistance_LLN = PredDistance - 139;
            }
        }

        /// <summary>
        /// Non-positive values are ignored, so artefact zeros never become the minimum. A minimum
        /// of 0 is treated as unset and is replaced by the first valid value.
        /// </summary>
        private void SetMinMax(double value, ref double min, ref double max) {
            if (value <= 0) {
                return;
            }
            if (min == 0) {
                min = value;
            }
            if (max < value) {
                max = value;
            }
            if (min > value) {
                min = value;
            }
        }

        /// <summary>
        /// A run grows only while both this sample and the previous one are below 89. For example,
        /// at Step 2, the run reaches 20 on the 10th qualifying pair, and ItemsLow increases once
        /// for that run. Any valid pair not both below 89 resets the run. A zero sample leaves the
        /// run untouched.
        /// </summary>
        private void SetLowSpo2Events(double Spo2Prec, double Spo2Current, ref int ItemsLow, ref int T87, ref int T88, ref int T89, ref int T90, byte Step) {
            if (Spo2Prec > 0 && Spo2Current > 0) {
                if (Spo2Current < 89 && Spo2Prec < 89) {
                    T90FallEvents++;

                    if ((T90FallEvents * Step) >= 20) {
                        NumberPeriodEvents++;
                        NumberT90TotalTimeFallEvents++;
                    }

                    if ((T90FallEvents * Step) >= 20 && NumberPeriodEvents == 1) {
                        ItemsLow += 1;
                    }

                } else {
                    NumberPeriodEvents = 0;
                    T90FallEvents = 0;
                }
            }

            if (Spo2Current <= 0) {
                return;
            }

            // The thresholds are strict, so a sample of 88 counts toward T90 and T89 but not T88
            // or T87.
            if (Spo2Current < 90) {
                T90 += 1;
            }

            if (Spo2Current < 89) {
                T89 += 1;
            }

            if (Spo2Current < 88) {
                T88 += 1;
            }

            if (Spo2Current < 87) {
                T87 += 1;
            }
        }

        /// <summary>
        /// Only a counter value times Step that lands exactly on 12 closes an interval. At Step 1
        /// this happens on the 13th call and every 12th call after; at Step 2, on the 7th and every
        /// 6th. A Step such as 5 never adds anything.
        /// </summary>
        private void SetDelta(double Spo2, double Spo2Step, ref double delta_index_Sum, byte Step) {

            if (DeltaIntervalCounter * Step == 12) {
                DeltaIntervalCounter = 0;
                delta_index_Sum = delta_index_Sum + Math.Abs(Spo2Step - Spo2);
                N_intervals++;
            }
            DeltaIntervalCounter++;
        }

        /// <summary>
        /// 20 / Step is integer division, so at Step 3 an event is counted when the run reaches 6
        /// samples (18 seconds). Any Step above 20 gives 0, which is never matched. A zero heart
        /// rate ends both runs.
        /// </summary>
        private void SetT40andT120Events(double HeartRateCurr, ref int T40, ref int T120, ref int BradycardiaEvents, ref int TachycardiaEvents, byte Step) {

            if (HeartRateCurr > 0) {
                if (HeartRateCurr < 40) {
                    T40 = T40 + 1;
                    BradyCounter++;

                    if (BradyCounter == 20 / Step) {
                        BradycardiaEvents = BradycardiaEvents + 1;
                        BRADYEventFound = true;
                    }
                } else {

                    if (BRADYEventFound) {
                        BRADYTotalPoints += BradyCounter;
                    }
                    BRADYEventFound = false;
                    BradyCounter = 0;
                }

                if (HeartRateCurr > 120) {
                    T120 = T120 + 1;
                    TachyCounter++;
                    if (TachyCounter == 20 / Step) {
                        TachycardiaEvents = TachycardiaEvents + 1;
                        TACHYEventFound = true;
                    }
                } else {
                    if (TACHYEventFound) {
                        TACHYTotalPoints += TachyCounter;
                    }
                    TACHYEventFound = false;
                    TachyCounter = 0;
                }
            } else {
                if (BRADYEventFound) {
                    BRADYTotalPoints += BradyCounter;
                }
                BRADYEventFound = false;
                BradyCounter = 0;

                if (TACHYEventFound) {
                    TACHYTotalPoints += TachyCounter;
                }
                TACHYEventFound = false;
                TachyCounter = 0;
            }
        }

        /// <summary>
        /// Open runs are closed here at the end of a phase. Totals are converted as (points - 1) *
        /// Step, and a zero count stays 0. The event counts arrive by value and are only read.
        /// </summary>
        private void SetBradycardiaTachycardiaEvents(int TachycardiaEvents, int BradycardiaEvents, ref int TachycardiaTime, ref int BradycardiaTime, ref int T40, ref int T120, byte Step) {
            if (BRADYEventFound) {
                BRADYTotalPoints += BradyCounter;
            }

            if (TACHYEventFound) {
                TACHYTotalPoints += TachyCounter;
            }

            if (TachycardiaEvents > 0) {
                TachycardiaTime = (TACHYTotalPoints - 1) * Step;
            } else {
                TachycardiaTime = 0;
            }

            if (BradycardiaEvents > 0) {
                BradycardiaTime = (BRADYTotalPoints - 1) * Step;
            } else {
                BradycardiaTime = 0;
            }

            if (T40 > 0) {
                T40 = (T40 - 1) * Step;
            } else {
                T40 = 0;
            }

            if (T120 > 0) {
                T120 = (T120 - 1) * Step;
            } else {
                T120 = 0;
            }
        }

        /// <summary>
        /// A single qualifying sample gives 0 seconds, because time is measured from the first
        /// qualifying sample to the last.
        /// </summary>
        private void SetEventsT(ref int T, byte Step) {
            if (T > 0) {
                T = (T - 1) * Step;
            }
        }

        /// <summary>
        /// Clears the run and interval state shared across calls within a phase, so the next phase
        /// starts with no open runs.
        /// </summary>
        private void initializeVars() {
            T90FallEvents = 0;
            NumberPeriodEvents = 0;
            NumberT90TotalTimeFallEvents = 0;
            DeltaIntervalCounter = 0;
            N_intervals = 0;
            BradyCounter = 0;
            BRADYEventFound = false;
            BRADYTotalPoints = 0;
            TachyCounter = 0;
            TACHYEventFound = false;
            TACHYTotalPoints = 0;
        }

        /// <summary>
        /// Any gender other than Female uses the 413 coefficient. For example, a female with height
        /// 170 taking 500 steps gives 170 * 500 * 415 / 100000 = 352.75.
        /// </summary>
        public static double CalculateDistanceFromSteps(Patient patient, int steps) {
            double Distance = 0;

            if (patient.Gender == GenderCode.Female) {
                Distance = patient.Height * steps * 415 / 100000;
            } else {
                Distance = patient.Height * steps * 413 / 100000;
            }

            return Distance;
        }

        /// <summary>
        /// Adding 0.5 and then truncating rounds half-up for positive numbers. For negative numbers
        /// the truncation moves toward zero, so -1.26 becomes -1.2.
        /// </summary>
        static double RoundCustom(double numberToRound, int decimalPlaces) {
            double multiplier = Math.Pow(10, decimalPlaces);
            return (int)(numberToRound * multiplier + 0.5) / multiplier;
        }

        /// <summary>
        /// The foreach casts every element to CurvePointOxi, so any other CurvePoint type throws
        /// InvalidCastException. Each clone is a new object, so changing it leaves the source point
        /// unchanged.
        /// </summary>
        private static List<CurvePointOxi> CloneCurvePointOxi(List<CurvePoint> curvePoints) {
            List<CurvePointOxi> curvePointOxiClones = new List<CurvePointOxi>();

            foreach (CurvePointOxi cp in curvePoints) {
                CurvePointOxi Clone = new CurvePointOxi(cp.TimeStamp, cp.SpO2, cp.HeartRate);
                Clone.ArtefactPoint = cp.ArtefactPoint;
                Clone.DesaturationPoint = cp.DesaturationPoint;
                Clone.SignalLevel = cp.SignalLevel;
                Clone.Oxygen = cp.Oxygen;
                Clone.VMU = cp.VMU;
                Clone.WalkStepIncrement = cp.WalkStepIncrement;
                Clone.Phase = cp.Phase;
                Clone.Position = cp.Position;
                curvePointOxiClones.Add(Clone);
            }
            return curvePointOxiClones;

        }
    }
}

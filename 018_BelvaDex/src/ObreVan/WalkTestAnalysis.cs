/*
 * Derives per-phase oximetry statistics for a walk test from a trial's curve points and returns
 * them as a new TrialOxi of coded parameters. Get6MwtParams copies the points and zeroes artefact
 * samples. It locates baseline, walk and recovery index ranges from the trial's phase table, or
 * splits the recording into thirds. It then runs one loop per phase that feeds each sample to
 * shared helpers for extremes, low-SpO2 runs, 12-second deltas and heart-rate runs. Those helpers
 * keep run state in fields, so InitializeFields must run between phases. The predicted-distance
 * methods set _distance and _predDistance, so they must be called before Get6MwtParams for the O2
 * gap to use them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeRio;

namespace ObreVan;

public class WalkTestAnalysis
{
    #region Variables

    /// <summary>
    /// Phase durations in seconds, computed as (last index − first index) × stepSec; _postWalkTime
    /// instead measures time to SpO2 recovery and is -1 when no recovery point is seen.
    /// </summary>
    private long _baselineTime;
    private long _postWalkTime;
    private long _walkTime;

    /// <summary>
    /// Per-phase means and extremes over samples above zero; a min of 0 means no valid sample yet,
    /// which SetMinMax relies on.
    /// </summary>
    private double _baselineSpO2;
    private double _baselineSpO2Min;
    private double _baselineSpO2Max;
    private double _baselinePulseR;
    private double _baselinePulseRMin;
    private double _baselinePulseRMax;

    private double _walkSpO2;
    private double _walkSpO2Min;
    private double _walkSpO2Max;
    private double _walkPulseR;
    private double _walkPulseRMin;
    private double _walkPulseRMax;

    private double _postWalkSpO2;
    private double _postWalkSpO2Min;
    private double _postWalkSpO2Max;
    private double _postWalkPulseR;
    private double _postWalkPulseRMin;
    private double _postWalkPulseRMax;

    /// <summary>
    /// Hold counts of walk samples at least 2 and 4 points below the baseline mean until the walk
    /// loop ends, where they become seconds and percentages.
    /// </summary>
    private long _t2TimeSec;
    private long _t4TimeSec;
    private double _t2Pcnt;
    private double _t4Pcnt;
    /// <summary>
    /// Area between the rounded baseline mean and the walk SpO2 curve, in SpO2-seconds; positive
    /// when walk values sit below baseline.
    /// </summary>
    private double _baselineAuc;

    /// <summary>
    /// Walk bounds use -1 for not found; _recoveryPointIndex is the last recovery sample at or
    /// above the recovery threshold and stays 0 when none is.
    /// </summary>
    private int _walkPhaseInitIndex;
    private int _walkPhaseEndIndex;
    private int _recoveryPointIndex;

    /// <summary>
    /// Intermediate terms of GetO2Gap, plus the walked and predicted distances set by the
    /// WalkTestPredictedDistance methods.
    /// </summary>
    private double _o2Gap;
    private double _aucGap;
    private double _mt;
    private double _baseSpO2Gap;
    private double _rt;
    private double _distance;
    private double _predDistance;
    private double _predDistanceLln;
    private double _ppd;

    /// <summary>
    /// Walk SpO2 bytes and the packed y-then-x array built from them for the AUC; GetO2Gap reuses
    /// the packed array.
    /// </summary>
    private byte[] _walkSpO2Array;
    private long[] _walkSpO2XyArray;

    /// <summary>
    /// Run state for SetLowSpo2Events: consecutive below-89 sample pairs, and how many samples the
    /// current run has been past the 20-second mark.
    /// </summary>
    private int _t90FallEvents;

    private int _numberPeriodEvents;

    /// <summary>
    /// Calls to SetDelta since the last 12-second interval was taken.
    /// </summary>
    private int _deltaIntervalCounter;

    private int _nIntervals; //Number of deltas to calculate the mean

    /// <summary>
    /// Counts of samples below 87, 88, 89 and 90 and below the 95%-of-mean mark, turned into
    /// seconds after each phase loop; the ItemLow fields count runs of at least 20 seconds below
    /// 89.
    /// </summary>
    private int _baselineItemLow;
    private int _baselineT90;
    private int _baselineT89;
    private int _baselineT88;
    private int _baselineT87;
    private int _baselineT5;

    private int _walkItemLow;
    private int _walkT90;
    private int _walkT89;
    private int _walkT88;
    private int _walkT87;
    private int _walkT5;

    private int _postWalkItemLow;
    private int _postWalkT90;
    private int _postWalkT89;
    private int _postWalkT88;
    private int _postWalkT87;
    private int _postWalkT5;

    /// <summary>
    /// Mean absolute SpO2 change over 12-second intervals, one per phase.
    /// </summary>
    private double _baselineDeltaIndex;
    private double _walkDeltaIndex;
    private double _postWalkDeltaIndex;

    //VFC
    private int _bradyCounter;
    /// <summary>
    /// Heart-rate run state shared by SetT40AndT120Events and SetBradycardiaTachycardiaEvents;
    /// cleared by InitializeFields after every phase.
    /// </summary>
    private bool _bradyEventFound;
    private int _bradyTotalPoints;
    private int _tachyCounter;
    private bool _tachyEventFound;
    private int _tachyTotalPoints;

    /// <summary>
    /// Per-phase counts of heart-rate runs below 40 or above 120 bpm lasting at least 20 seconds,
    /// and the total duration of those runs in seconds.
    /// </summary>
    private int _baselineBradycardiaEvents;
    private int _baselineTachycardiaEvents;
    private int _baselineBradycardiaTime;
    private int _baselineTachycardiaTime;

    private int _walkBradycardiaEvents;
    private int _walkTachycardiaEvents;
    private int _walkBradycardiaTime;
    private int _walkTachycardiaTime;

    private int _postWalkBradycardiaEvents;
    private int _postWalkTachycardiaEvents;
    private int _postWalkBradycardiaTime;
    private int _postWalkTachycardiaTime;

    /// <summary>
    /// Samples with heart rate below 40 or above 120 bpm, converted to seconds by
    /// SetBradycardiaTachycardiaEvents.
    /// </summary>
    private int _baselineT40;
    private int _baselineT120;

    private int _walkT40;
    private int _walkT120;

    private int _postWalkT40;
    private int _postWalkT120;

    /// <summary>
    /// Low 4 bits of WalkStepIncrement summed over non-artefact points, during the walk only and
    /// over the whole recording.
    /// </summary>
    private int _walkingSteps;
    private int _totalSteps;

    /// <summary>
    /// Inclusive sample-index bounds into the curve point list; -1 until a phase is located.
    /// </summary>
    public int BaselinePhaseInitIndex { get; private set; }
    public int BaselinePhaseEndIndex { get; private set; }
    public int RecoveryPhaseInitIndex { get; private set; }
    public int RecoveryPhaseEndIndex { get; private set; }

    /// <summary>
    /// First recovery sample reaching 99% of the baseline SpO2; 0 when none does.
    /// </summary>
    public int PostWalkRecoveryIndex { get; private set; }

    #endregion

    #region Private methods

    /// <summary>
    /// Builds a fresh TrialOxi holding one ParameterOxi per result field; the input trialOxi is
    /// used only to read the walk start and end samples.
    /// </summary>
    private TrialOxi AddParameters(TrialOxi trialOxi)
    {
        var trialOxiResult = new TrialOxi();

        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_BASELINE_SPO2AVG, _baselineSpO2));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_BASELINE_SPO2MAX, _baselineSpO2Max));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_BASELINE_SPO2MIN, _baselineSpO2Min));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_BASELINE_HRMAX, _baselinePulseRMax));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_BASELINE_HRMIN, _baselinePulseRMin));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_BASELINE_HRAVG, _baselinePulseR));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_BASELINE_T87, (double)_baselineT87));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_BASELINE_T88, (double)_baselineT88));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_BASELINE_T89, (double)_baselineT89));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_BASELINE_T90, (double)_baselineT90));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_BASELINE_T40, (double)_baselineT40));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_BASELINE_T120, (double)_baselineT120));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_BASELINE_DELTAINDEX, _baselineDeltaIndex));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_BASELINE_BRADYCARDIAEVENTS, (double)_baselineBradycardiaEvents));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_BASELINE_TACHYCARDIAEVENTS, (double)_baselineTachycardiaEvents));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_BASELINE_BRADY_TIME_SECONDS, (double)_baselineBradycardiaTime));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_BASELINE_TACHY_TIME_SECONDS, (double)_baselineTachycardiaTime));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_BASELINE_T5, (double)_baselineT5));

        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_WALK_SPO2AVG, _walkSpO2));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_WALK_SPO2MAX, _walkSpO2Max));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_WALK_SPO2MIN, _walkSpO2Min));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_WALK_HRMAX, _walkPulseRMax));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_WALK_HRMIN, _walkPulseRMin));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_WALK_HRAVG, _walkPulseR));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_WALK_T87, (double)_walkT87));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_WALK_T88, (double)_walkT88));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_WALK_T89, (double)_walkT89));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_WALK_T90, (double)_walkT90));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_WALK_T40, (double)_walkT40));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_WALK_T120, (double)_walkT120));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_WALK_DELTAINDEX, _walkDeltaIndex));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_WALK_BRADYCARDIAEVENTS, (double)_walkBradycardiaEvents));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_WALK_TACHYCARDIAEVENTS, (double)_walkTachycardiaEvents));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_WALK_BRADY_TIME_SECONDS, (double)_walkBradycardiaTime));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_WALK_TACHY_TIME_SECONDS, (double)_walkTachycardiaTime));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_WALK_T5, (double)_walkT5));


        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_POSTWALK_SPO2AVG, _postWalkSpO2));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_POSTWALK_SPO2MAX, _postWalkSpO2Max));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_POSTWALK_SPO2MIN, _postWalkSpO2Min));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_POSTWALK_HRMAX, _postWalkPulseRMax));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_POSTWALK_HRMIN, _postWalkPulseRMin));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_POSTWALK_HRAVG, _postWalkPulseR));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_POSTWALK_T87, (double)_postWalkT87));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_POSTWALK_T88, (double)_postWalkT88));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_POSTWALK_T89, (double)_postWalkT89));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_POSTWALK_T90, (double)_postWalkT90));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_POSTWALK_T40, (double)_postWalkT40));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_POSTWALK_T120, (double)_postWalkT120));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_POSTWALK_DELTAINDEX, _postWalkDeltaIndex));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_POSTWALK_BRADYCARDIAEVENTS, (double)_postWalkBradycardiaEvents));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_POSTWALK_TACHYCARDIAEVENTS, (double)_postWalkTachycardiaEvents));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_POSTWALK_BRADY_TIME_SECONDS, (double)_postWalkBradycardiaTime));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_POSTWALK_TACHY_TIME_SECONDS, (double)_postWalkTachycardiaTime));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_POSTWALK_T5, (double)_postWalkT5));

        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_BASELINE_TIME, _baselineTime));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_WALK_TIME, _walkTime));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_POSTWALK_TIME, _postWalkTime));

        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_T2_PERCENT, _t2Pcnt));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_T2_TIMESEC, _t2TimeSec));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_T4_PERCENT, _t4Pcnt));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_T4_TIMESEC, _t4TimeSec));

        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_DISTANCE_PREDICTED, _predDistance));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_DISTANCE_PREDICTED_LLN, _predDistanceLln));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_AUC, _baselineAuc));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_6WT_O2GAP, _o2Gap));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_BASELINE_LOWSPO2EVENTS, (double)_baselineItemLow));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_WALK_LOWSPO2EVENTS, (double)_walkItemLow));
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_POSTWALK_LOWSPO2EVENTS, (double)_postWalkItemLow));

        // Walk start and end values come from the caller's original points, not the
        // artefact-zeroed copy, so an artefact sample still reports its recorded SpO2 and heart
        // rate.
        if (_walkPhaseInitIndex != -1 && _walkPhaseEndIndex != -1)
        {
            var curvePointOxiFirstWalk = trialOxi.CurvePoints[_walkPhaseInitIndex] as CurvePointOxi;
            var curvePointOxiFirstWalkEnd = trialOxi.CurvePoints[_walkPhaseEndIndex] as CurvePointOxi;

            trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_WALK_SPO2_START, (double)curvePointOxiFirstWalk!.SpO2));
            trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_WALK_SPO2_END, (double)curvePointOxiFirstWalkEnd!.SpO2));

            trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_WALK_BPM_START, (double)curvePointOxiFirstWalk!.HeartRate));
            trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_WALK_BPM_END, (double)curvePointOxiFirstWalkEnd!.HeartRate));
        }
        else
        {
            // Without a located walk the four start/end parameters are still added, as 0, so the
            // parameter set keeps the same codes.
            trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_WALK_SPO2_START, 0));
            trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_WALK_SPO2_END, 0));

            trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_WALK_BPM_START, 0));
            trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_WALK_BPM_END, 0));
        }

        //Walking Steps
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_WALK_STEPS, (double)_walkingSteps));

        //Total steps
        trialOxiResult.AddParameter(new ParameterOxi(ParameterCode.OXI_GENERIC_STEPS, (double)_totalSteps));

        return trialOxiResult;
    }

    #endregion
    #region Public methods

    /// <summary>
    /// Runs the whole analysis. stepSec is the number of seconds between samples and must be
    /// non-zero, since it divides 12 and 20. height and weight feed only the BMI adjustment of the
    /// O2 gap.
    /// </summary>
    public TrialOxi Get6MwtParams(TrialOxi trialOxi, byte stepSec, double height, double weight)
    {
        var curvePointList = new List<CurvePointOxi>();

        double spO2Sum = 0;
        double pulseRSum = 0;
        double spO2Count = 0;
        double pulseRCount = 0;

        // Works on copies so zeroing artefacts never alters the caller's points; artefact samples
        // stay in the list, so indices still match trialOxi.CurvePoints.
        foreach (var curvePoint in CloneCurvePointOxi(trialOxi.CurvePoints))
        {
            if (curvePoint.ArtefactPoint == 1)
            {
                curvePoint.SpO2 = 0;
                curvePoint.HeartRate = 0;
            }
            else
            {
                // The 0xF mask keeps the low 4 bits, so each point adds 0 to 15 steps.
                if (curvePoint.PhaseType == PhaseType.Walk)
                    _walkingSteps += (curvePoint.WalkStepIncrement & 0xF);

                _totalSteps += (curvePoint.WalkStepIncrement & 0xF);
            }

            curvePointList.Add(curvePoint);
        }

        // With no points, only the field defaults are reported.
        if (curvePointList.Count == 0)
            return AddParameters(trialOxi);

        // Phase bounds come from the phase table; when it has no baseline, the fallback below
        // splits the recording into equal thirds.
        SetThreePhasesIndexValuesFromListByTables(trialOxi);

        #region Baseline Phase
        if (BaselinePhaseInitIndex == -1)
            SetThreeDefaultPhases(curvePointList);

        // Zero values are skipped for the mean and extremes but still pass through the run and
        // delta helpers, which handle zeros themselves.
        for (int i = BaselinePhaseInitIndex; i <= BaselinePhaseEndIndex; i++)
        {
            long spo2Curr = curvePointList[i].SpO2;
            long heartRateCurr = curvePointList[i].HeartRate;

            if (spo2Curr > 0)
            {
                spO2Sum += spo2Curr;
                spO2Count++;
            }
            if (heartRateCurr > 0)
            {
                pulseRSum += heartRateCurr;
                pulseRCount++;
            }

            SetMinMax(spo2Curr, ref _baselineSpO2Min, ref _baselineSpO2Max);
            SetMinMax(heartRateCurr, ref _baselinePulseRMin, ref _baselinePulseRMax);

            // The first sample gets 0 as its predecessor, so a below-89 run cannot start before
            // the second sample of the phase.
            if (i == BaselinePhaseInitIndex)
            {
                SetLowSpo2Events(0, spo2Curr, 
                    ref _baselineItemLow, 
                    ref _baselineT87, 
                    ref _baselineT88, 
                    ref _baselineT89, 
                    ref _baselineT90, stepSec);
            }
            else
            {
                SetLowSpo2Events(curvePointList[i - 1].SpO2, spo2Curr, 
                    ref _baselineItemLow, 
                    ref _baselineT87, 
                    ref _baselineT88, 
                    ref _baselineT89, 
                    ref _baselineT90, stepSec);
            }

            // 12 / stepSec samples span 12 seconds, for example 6 at stepSec 2. Before that point
            // the 0 passed here is never used, because SetDelta's counter has not yet reached 12
            // seconds.
            if ((i - (12 / stepSec)) >= BaselinePhaseInitIndex)
                SetDelta(
                    curvePointList[i].SpO2,
                    curvePointList[i - (12 / stepSec)].SpO2,
                    ref _baselineDeltaIndex, stepSec);
            else
                SetDelta(curvePointList[i].SpO2, 0, 
                    ref _baselineDeltaIndex, stepSec);

            SetT40AndT120Events(
                heartRateCurr,
                ref _baselineT40,
                ref _baselineT120,
                ref _baselineBradycardiaEvents,
                ref _baselineTachycardiaEvents, stepSec);
        }

        // Converts sample counts to seconds as (count − 1) × stepSec; for example, 5 samples at 2
        // s span 8 s.
        SetEventsT(ref _baselineT87, stepSec);
        SetEventsT(ref _baselineT88, stepSec);
        SetEventsT(ref _baselineT89, stepSec);
        SetEventsT(ref _baselineT90, stepSec);

        // The sum is positive only after at least one interval was taken, so _nIntervals is
        // non-zero here.
        if (_baselineDeltaIndex > 0)
            _baselineDeltaIndex /= _nIntervals;

        SetBradycardiaTachycardiaEvents(
            _baselineTachycardiaEvents,
            _baselineBradycardiaEvents,
            out _baselineTachycardiaTime,
            out _baselineBradycardiaTime,
            ref _baselineT40,
            ref _baselineT120, stepSec);

        // Must follow the event and delta finalisation above: it clears the shared run state
        // before the next phase uses it.
        InitializeFields();

        if (spO2Count > 0)
            _baselineSpO2 = spO2Sum / spO2Count;
        
        // Rounded to one decimal, half-up: 95.46 becomes 95.5. The T5, t2/t4, AUC, O2 gap and
        // recovery thresholds all use this rounded value.
        _baselineSpO2 = RoundCustom(_baselineSpO2, 1);

        if (pulseRCount > 0)
            _baselinePulseR = pulseRSum / pulseRCount;

        // T5 counts samples at or below 95% of the phase mean; a mean of 96.0 gives a cutoff of
        // 91.2.
        for (int i = BaselinePhaseInitIndex; i <= BaselinePhaseEndIndex; i++)
        {
            if (curvePointList[i].SpO2 > 0 && curvePointList[i].SpO2 <= _baselineSpO2 * 95d / 100d)
                _baselineT5 += 1;
        }

        if (_baselineT5 > 0)
            _baselineT5 = (_baselineT5 - 1) * stepSec;

        // 30 samples from index 0 at stepSec 2 give (29 − 0) × 2 = 58 seconds.
        _baselineTime = (BaselinePhaseEndIndex - BaselinePhaseInitIndex) * stepSec;
        #endregion
        #region Walk Phase
        spO2Count = 0;
        spO2Sum = 0;
        pulseRCount = 0;
        pulseRSum = 0;

        // Walk statistics are skipped when no walk start was located; their fields keep their zero
        // defaults.
        if (_walkPhaseInitIndex != -1)
        {
            for (int i = _walkPhaseInitIndex; i <= _walkPhaseEndIndex; i++)
            {
                long spo2Curr = curvePointList[i].SpO2;
                long heartRateCurr = curvePointList[i].HeartRate;

                if (spo2Curr > 0)
                {
                    spO2Count++;
                    spO2Sum += spo2Curr;

                    // Counts samples at least 2 (or 4) points below the rounded baseline mean; 94
                    // against 96.0 counts for t2 but not t4.
                    if ((double)spo2Curr - _baselineSpO2 <= -2)
                        _t2TimeSec += 1;

                    if ((double)spo2Curr - _baselineSpO2 <= -4)
                        _t4TimeSec += 1;
                }
                if (heartRateCurr > 0)
                {
                    pulseRCount += 1;
                    pulseRSum += heartRateCurr;
                }

                SetMinMax(spo2Curr, ref _walkSpO2Min, ref _walkSpO2Max);
                SetMinMax(heartRateCurr, ref _walkPulseRMin, ref _walkPulseRMax);

                if (i == _walkPhaseInitIndex)
                {
                    SetLowSpo2Events(0, spo2Curr, 
                        ref _walkItemLow, 
                        ref _walkT87, 
                        ref _walkT88, 
                        ref _walkT89, 
                        ref _walkT90, stepSec);
                }
                else
                {
                    SetLowSpo2Events(curvePointList[i - 1].SpO2, spo2Curr, 
                                ref _walkItemLow, 
                                ref _walkT87, 
                                ref _walkT88, 
                                ref _walkT89, 
                                ref _walkT90, stepSec);
                }

                if ((i - (12 / stepSec)) >= _walkPhaseInitIndex)
                    SetDelta(
                        curvePointList[i].SpO2,
                        curvePointList[i - (12 / stepSec)].SpO2,
                        ref _walkDeltaIndex, stepSec);
                else
                    SetDelta(curvePointList[i].SpO2, 0, 
                                  ref _walkDeltaIndex, stepSec);

                SetT40AndT120Events(
                    heartRateCurr,
                    ref _walkT40,
                    ref _walkT120,
                    ref _walkBradycardiaEvents,
                    ref _walkTachycardiaEvents, stepSec);
            }

            if (spO2Count > 0)
                _walkSpO2 = spO2Sum / spO2Count;

            if (pulseRCount > 0)
                _walkPulseR = pulseRSum / pulseRCount;

            SetEventsT(ref _walkT87, stepSec);
            SetEventsT(ref _walkT88, stepSec);
            SetEventsT(ref _walkT89, stepSec);
            SetEventsT(ref _walkT90, stepSec);

            if (_walkDeltaIndex > 0)
                _walkDeltaIndex /= _nIntervals;

            SetBradycardiaTachycardiaEvents(
                _walkTachycardiaEvents,
                _walkBradycardiaEvents,
                out _walkTachycardiaTime,
                out _walkBradycardiaTime,
                ref _walkT40,
                ref _walkT120, stepSec);

            InitializeFields();

            for (int i = _walkPhaseInitIndex; i <= _walkPhaseEndIndex; i++)
            {
                // Uses the walk's own unrounded mean, unlike the baseline T5 above.
                if (curvePointList[i].SpO2 > 0 && curvePointList[i].SpO2 <= _walkSpO2 * 95d / 100d)
                    _walkT5 += 1;
            }

            if (_walkT5 > 0)
                _walkT5 = (_walkT5 - 1) * stepSec;

            #region AUC
            // Starts one sample before the walk so the curve includes the last pre-walk value. A
            // start index of -1 is clamped to 0 inside SubArrayOxiPoint.
            _walkSpO2Array = SubArrayOxiPoint(curvePointList, _walkPhaseInitIndex - 1, _walkPhaseEndIndex);

            _walkSpO2XyArray = Build_XY_Arr(_walkSpO2Array, stepSec);

            _baselineAuc = Get_6MWT_AUC(_walkSpO2XyArray, _baselineSpO2);
            #endregion

            // The percentage uses intervals, not samples: 11 qualifying samples out of 20 valid
            // ones give 10 / 19 × 100 ≈ 52.6%, and a time of 10 × stepSec.
            if (_t2TimeSec > 0)
            {
                if (spO2Count > 0)
                    _t2Pcnt = ((_t2TimeSec - 1) / (spO2Count - 1)) * 100;

                _t2TimeSec = (_t2TimeSec - 1) * stepSec;
            }

            if (_t4TimeSec > 0)
            {
                if (spO2Count > 0)
                    _t4Pcnt = ((_t4TimeSec - 1) / (spO2Count - 1)) * 100;

                _t4TimeSec = (_t4TimeSec - 1) * stepSec;
            }

            // Clamped to 0 when the end index lies before the start.
            _walkTime = (_walkPhaseEndIndex - _walkPhaseInitIndex) * stepSec;

            if (_walkTime < 0)
                _walkTime = 0;
        }
        #endregion
        #region Recovery Phase

        spO2Count = 0;
        spO2Sum = 0;
        pulseRCount = 0;
        pulseRSum = 0;

        var recoveryPointFound = false;
        double firstRecoveryPointCount = -1;
        // The recovery threshold is 99% of baseline, rounded to one decimal: a baseline of 96.0
        // gives 95.04, stored as 95.0.
        double recoverySpO2Threshold = _baselineSpO2 * .990;
        recoverySpO2Threshold = Math.Round(recoverySpO2Threshold * 10) / 10;//Convert to decimal 1

        if (RecoveryPhaseInitIndex != -1)
        {
            for (int i = RecoveryPhaseInitIndex; i <= RecoveryPhaseEndIndex; i++)
            {
                long spo2Curr = curvePointList[i].SpO2;
                long heartRateCurr = curvePointList[i].HeartRate;

                if (spo2Curr > 0)
                {
                    spO2Count++;
                    spO2Sum += spo2Curr;

                    // PostWalkRecoveryIndex and firstRecoveryPointCount keep the first qualifying
                    // sample; _recoveryPointIndex keeps moving to the last one.
                    if (spo2Curr >= recoverySpO2Threshold)
                    {
                        _recoveryPointIndex = i;

                        if (!recoveryPointFound)
                        {
                            PostWalkRecoveryIndex = i;
                            // This is the count of valid samples up to and including this one, so
                            // artefact samples before recovery add no time.
                            firstRecoveryPointCount = spO2Count;
                        }

                        recoveryPointFound = true;
                    }
                }

                if (heartRateCurr > 0)
                {
                    pulseRCount++;
                    pulseRSum += heartRateCurr;
                }
                SetMinMax(spo2Curr, ref _postWalkSpO2Min, ref _postWalkSpO2Max);
                SetMinMax(heartRateCurr, ref _postWalkPulseRMin, ref _postWalkPulseRMax);

                if (i == RecoveryPhaseInitIndex)
                {
                    SetLowSpo2Events(0, spo2Curr, 
                                   ref _postWalkItemLow, 
                                   ref _postWalkT87, 
                                   ref _postWalkT88, 
                                   ref _postWalkT89, 
                                   ref _postWalkT90, stepSec);
                }
                else
                {
                    SetLowSpo2Events(curvePointList[i - 1].SpO2, spo2Curr, 
                                   ref _postWalkItemLow, 
                                   ref _postWalkT87, 
                                   ref _postWalkT88, 
                                   ref _postWalkT89, 
                                   ref _postWalkT90, stepSec);
                }

                if ((i - (12 / stepSec)) >= RecoveryPhaseInitIndex)
                    SetDelta(
                        curvePointList[i].SpO2,
                        curvePointList[i - (12 / stepSec)].SpO2,
                    ref _postWalkDeltaIndex, stepSec);
                else
                    SetDelta(curvePointList[i].SpO2, 0, 
                              ref _postWalkDeltaIndex, stepSec);

                SetT40AndT120Events(
                    heartRateCurr,
                    ref _postWalkT40,
                    ref _postWalkT120,
                    ref _postWalkBradycardiaEvents,
                    ref _postWalkTachycardiaEvents, stepSec);
            }

            // Only valid samples enter the mean; with none, _postWalkSpO2 stays 0 and the T5 loop
            // below counts nothing.
            if (spO2Count > 0)
                _postWalkSpO2 = spO2Sum / spO2Count;

            if (pulseRCount > 0)
                _postWalkPulseR = pulseRSum / pulseRCount;

            SetEventsT(ref _postWalkT87, stepSec);
            SetEventsT(ref _postWalkT88, stepSec);
            SetEventsT(ref _postWalkT89, stepSec);
            SetEventsT(ref _postWalkT90, stepSec);

            if (_postWalkDeltaIndex > 0)
                _postWalkDeltaIndex /= _nIntervals;

            SetBradycardiaTachycardiaEvents(
                _postWalkTachycardiaEvents,
                _postWalkBradycardiaEvents,
                out _postWalkTachycardiaTime,
                out _postWalkBradycardiaTime,
                ref _postWalkT40,
                ref _postWalkT120, stepSec);

            InitializeFields();

            for (int i = RecoveryPhaseInitIndex; i <= RecoveryPhaseEndIndex; i++)
            {
                if (curvePointList[i].SpO2 > 0 && curvePointList[i].SpO2 <= _postWalkSpO2 * 95d / 100d)
                    _postWalkT5 += 1;
            }

            if (_postWalkT5 > 0)
                _postWalkT5 = (_postWalkT5 - 1) * stepSec;

            // Recovery time spans the valid samples from phase start to first recovery; recovery
            // found at the 16th valid sample with stepSec 2 gives 30 seconds.
            if (spO2Count == 0)
                _postWalkTime = 0;
            else if (recoveryPointFound)
                _postWalkTime = (long)((firstRecoveryPointCount - 1) * stepSec);
            else
                _postWalkTime = (long)((spO2Count - 1) * stepSec);

            // _recoveryPointIndex stays 0 when no sample met the threshold, and this check then
            // replaces the time set above with -1.
            if (_recoveryPointIndex == 0)
            {
                _postWalkTime = -1;
                PostWalkRecoveryIndex = 0;
            }

            // Computed only when a recovery phase exists, since the score reads _postWalkTime.
            _o2Gap = GetO2Gap(height, weight);
        }
        #endregion

        return AddParameters(trialOxi);
    }

    /// <summary>
    /// Finds phase bounds from each point's own PhaseType: the first and last point of each type
    /// become the inclusive bounds, and types absent from the list leave -1.
    /// </summary>
    private void SetThreePhasesIndexValuesFromList(List<CurvePointOxi> curvePointOxiList)
    {
        BaselinePhaseInitIndex = -1;
        BaselinePhaseEndIndex = -1;
        RecoveryPhaseInitIndex = -1;
        RecoveryPhaseEndIndex = -1;
        _walkPhaseInitIndex = -1;
        _walkPhaseEndIndex = -1;

        for (int i = 0; i < curvePointOxiList.Count; i++)
        {
            if (curvePointOxiList[i].PhaseType == PhaseType.Baseline)
            {
                if (BaselinePhaseInitIndex == -1)
                {
                    BaselinePhaseInitIndex = i;
                }

                BaselinePhaseEndIndex = i;
            }

            if (curvePointOxiList[i].PhaseType == PhaseType.Walk)
            {
                if (_walkPhaseInitIndex == -1)
                {
                    _walkPhaseInitIndex = i;
                }

                _walkPhaseEndIndex = i;
            }

            if (curvePointOxiList[i].PhaseType == PhaseType.Recovery)
            {
                if (RecoveryPhaseInitIndex == -1)
                {
                    RecoveryPhaseInitIndex = i;
                }

                RecoveryPhaseEndIndex = i;
            }
        }
    }

    /// <summary>
    /// Maps phase timestamps to sample indices in trialOxi.CurvePoints. Only the baseline and
    /// recovery phases are looked up; the walk range is whatever lies between them.
    /// </summary>
    private void SetThreePhasesIndexValuesFromListByTables(TrialOxi trialOxi)
    {
        BaselinePhaseInitIndex = -1;
        BaselinePhaseEndIndex = -1;
        RecoveryPhaseInitIndex = -1;
        RecoveryPhaseEndIndex = -1;
        _walkPhaseInitIndex = -1;
        _walkPhaseEndIndex = -1;

        var baselinePhase = trialOxi.Phases.FirstOrDefault(x => x.OxiPhase.PhaseType == PhaseType.Baseline);
        var recoveryPhase = trialOxi.Phases.FirstOrDefault(x => x.OxiPhase.PhaseType == PhaseType.Recovery);

        var baselinePhaseStartTimestamp = baselinePhase?.StartTime;
        var baselinePhaseEndTimestamp = baselinePhase?.EndTime;
        var recoveryPhaseStartTimestamp = recoveryPhase?.StartTime;
        var recoveryPhaseEndTimestamp = recoveryPhase?.EndTime;

        // The comparisons below walk the points in list order, so the found bounds follow
        // timestamp order only when the points are sorted by time.
        var oxiCurvePoints = trialOxi.CurvePoints.Cast<CurvePointOxi>().ToList();

        for (var index = 0; index < oxiCurvePoints.Count; index++)
        {
            // Keeps moving while timestamps stay at or before the baseline start, so it ends on
            // the last sample not after that start.
            if (baselinePhaseStartTimestamp != null && oxiCurvePoints[index].TimeStamp <= baselinePhaseStartTimestamp)
            {
                BaselinePhaseInitIndex = index;
            }

            // The first sample at or past the baseline end starts the walk, and the sample before
            // it closes the baseline; the -1 guard keeps only the first match.
            if (baselinePhaseEndTimestamp != null && oxiCurvePoints[index].TimeStamp >= baselinePhaseEndTimestamp && BaselinePhaseEndIndex == -1)
            {
                BaselinePhaseEndIndex = index - 1;
                _walkPhaseInitIndex = index;
            }

            // The last sample at or before the recovery start opens recovery, and the walk ends
            // just before it.
            if (recoveryPhaseStartTimestamp != null && oxiCurvePoints[index].TimeStamp <= recoveryPhaseStartTimestamp)
            {
                RecoveryPhaseInitIndex = index;
                _walkPhaseEndIndex = index - 1;
            }

            // If the first sample is already at or past the recovery end, this yields -1, and the
            // fallback below then sets the last index.
            if (recoveryPhaseEndTimestamp != null && oxiCurvePoints[index].TimeStamp >= recoveryPhaseEndTimestamp && RecoveryPhaseEndIndex == -1)
            {
                RecoveryPhaseEndIndex = index - 1;
            }
        }

        // A recovery end later than every sample extends recovery to the last point.
        if (RecoveryPhaseEndIndex == -1 && recoveryPhaseEndTimestamp != null)
        {
            RecoveryPhaseEndIndex = oxiCurvePoints.Count - 1;
        }

        if (RecoveryPhaseEndIndex >= oxiCurvePoints.Count)
        {
            RecoveryPhaseEndIndex = oxiCurvePoints.Count - 1;
        }
    }

    /// <summary>
    /// Copies SpO2 values from first to last inclusive. The length is taken before first is
    /// clamped, so when first is -1 the final slot stays 0, which Build_XY_Arr later drops.
    /// </summary>
    private byte[] SubArrayOxiPoint(List<CurvePointOxi> curveOxiPoints, int first, int last)
    {
        int length = 0;
        if (last - first > 0)
        {
            length = (last - first) + 1;
        }

        byte[] target = new byte[length];

        if (first < 0)
            first = 0;

        int j = 0;
        for (int i = first; i <= last; i++)
        {
            target[j] = curveOxiPoints[i].SpO2;
            j++;
        }

        return target;
    }

    /// <summary>
    /// Packs the non-zero SpO2 values followed by their x positions in seconds: yVal [94, 0, 92,
    /// 90] with xVal 2 gives [94, 92, 90, 2, 4, 6, 8]. The x loop runs len + 1 times, so the array
    /// holds 2 × len + 1 entries and Get_6MWT_AUC finds the x block at Length / 2.
    /// </summary>
    private long[] Build_XY_Arr(byte[] yVal, byte xVal)
    {
        int arrYSize = yVal.Length;

        long len = 0;

        List<long> auxBuffArray = new List<long>();
        long x = 0;
        len = 0;

        for (long i = 0; i < arrYSize; i++)
        {
            if (yVal[i] > 0)
            {
                auxBuffArray.Add(yVal[i]);
                len++;
            }
        }

        len = auxBuffArray.Count;
        long tmp_len = (len + 1) + len;

        for (long j = 0; j <= tmp_len; j += 2)
        {
            x += xVal;
            auxBuffArray.Add(x);
        }

        return auxBuffArray.ToArray();
    }

    /// <summary>
    /// Trapezoidal area between a flat baseline and the packed curve: each step adds (x − previous
    /// x) × (baseline − mean of the two y values).
    /// </summary>
    private double Get_6MWT_AUC(long[] walkPhaseBuff, double baseline)
    {
        long index;
        double previousX = -1;
        double previousY = -1;
        double result = 0;

        if (walkPhaseBuff == null)
            return result;

        // Visits indices 0 to len − 2 of the y block. With [94, 92, 90, 2, 4, 6, 8] and a baseline
        // of 96, only the 94→92 segment is added: 2 × (96 − 93) = 6.
        for (index = 0; index < walkPhaseBuff.Length / 2 - 1; index++)
        {
            double x = walkPhaseBuff[index + walkPhaseBuff.Length / 2];
            double y = walkPhaseBuff[index];

            // Values here are never negative, so every visited point updates the previous pair;
            // the first point only seeds it.
            if (y >= 0)
            {
                if (previousX >= 0 && previousY >= 0)
                {
                    double alpha = x - previousX;
                    double betha = baseline - (y + previousY) / 2;

                    result += (alpha * betha);
                }

                previousX = x;
                previousY = y;
            }
        }

        return result;
    }

    /// <summary>
    /// Combines the walk AUC against 100%, the baseline deficit, recovery seconds and percent of
    /// predicted distance into one score, with a BMI adjustment once the score reaches 1.
    /// </summary>
    private double GetO2Gap(double height, double weight)
    {
        double result = 0f;

        if (_walkSpO2XyArray != null)
        {
            // Returns 0 when there is no walked distance or the walk curve had no valid samples.
            if ((_walkSpO2XyArray.Length == 0 || _distance == 0))
                return result;
        }

        // Walk minutes to three decimals: 360 s gives 6.
        _mt = Math.Round((_walkTime / 60d), 3);
        _aucGap = Get_6MWT_AUC(_walkSpO2XyArray, 100);
        // The AUC against 100% is converted to SpO2-minutes and cut to a whole number.
        _aucGap = Truncate((_aucGap / 60f), 0);
        _baseSpO2Gap = 100 - _baselineSpO2;
        _rt = _postWalkTime;
        _ppd = Truncate((_distance / _predDistance) * 100, 0);

        // Worked case: aucGap 60, mt 6, baseline 96, rt 100, ppd 81 gives ((10 + 4/7)² + 10) / 9 ≈
        // 13.53, then (13.53 − 9.31) / 8.94 × 1.2 ≈ 0.57, below 1 so no BMI change. Walks shorter
        // than one minute score 6 instead.
        if (_mt >= 1)
        {
            result = (_aucGap / _mt) + (_baseSpO2Gap / 7f);
            result = Math.Pow(result, 2) + Math.Sqrt(_rt);
            result /= Math.Sqrt(_ppd);
            result -= 9.31;
            result /= 8.94;
            result *= 1.2;

            if (result >= 1)
            {
                // BMI from weight and height scaled by 10000, which matches kilograms and
                // centimetres; 90 and 170 give 31.1, which adds 1.5.
                var bmi = Math.Round((weight * 10000) / (height * height), 1);

                if (bmi >= 29)
                    result += 1.5;

                if (bmi <= 20)
                    result += 1;
            }
        }
        else
            result = 6;

        if (result < 0)
            result = 0;

        return result;
    }

    /// <summary>
    /// Scales by 10^decimals, rounds to 9 places to absorb floating error, and drops the fraction
    /// through an int cast toward zero. It then scales back and applies Math.Round to a whole
    /// number, so 591.35 gives 591, −2.7 gives −2, and 12.345 with 1 decimal gives 12.3 and then
    /// 12.
    /// </summary>
    private double Truncate(double val, byte decimals)
    {
        return Math.Round((int)Math.Round(val * Math.Pow(10, decimals), 9) / Math.Pow(10, decimals));
    }

    /// <summary>
    /// With roundDecimals 0, 170.76 passes through Truncate with 1 decimal to 171, and RoundCustom
    /// leaves it at 171; zero returns at once.
    /// </summary>
    private double TruncateAndRound(double val, byte roundDecimals)
    {
        if (val == 0)
            return 0;

        return RoundCustom(Truncate(val, (byte)(roundDecimals + 1)), roundDecimals);
    }
    /// <summary>
    /// Stores the walked distance, then the predicted distance and its lower limit from sex,
    /// height, weight and the patient's stored Age. Both results then go through
    /// MeasureUnitConverter with the ft and m codes and are rounded to whole numbers.
    /// </summary>
    public void WalkTestPredictedDistanceFeet(Patient patient, int distance)
    {
        _distance = distance;

        var gender = patient.Gender;
        var height = patient.Height;
        var weight = patient.Weight;
        var age = (int)patient.Age;

        height = TruncateAndRound(height, 0);
        weight = TruncateAndRound(weight, 0);

        // Male example: height 175, weight 70, age 60 gives (132475 − 30120 − 12320 − 30900) / 100
        // = 591.35, truncated to 591, with a lower limit of 438.
        if (gender == GenderCode.Male)
        {
            _predDistance = Truncate((757 * height - 502 * age - 176 * weight - 30900) / 100f, 0);
            _predDistanceLln = _predDistance - 153;
        }
        else
        {
            // Every gender other than Male takes this branch: height 160, weight 60, age 60 gives
            // (33760 − 13740 − 34680 + 66700) / 100 = 520.4, truncated to 520, with a lower limit
            // of 381.
            _predDistance = Truncate((211 * height - 229 * weight - 578 * age + 66700) / 100f, 0);
            _predDistanceLln = _predDistance - 139;
        }

        _predDistance = Math.Round(MeasureUnitConverter.ConvertMeasureUnit(MeasureUnitCode.ft, _predDistance, MeasureUnitCode.m), 0);
        _predDistanceLln = Math.Round(MeasureUnitConverter.ConvertMeasureUnit(MeasureUnitCode.ft, _predDistanceLln, MeasureUnitCode.m), 0);
    }

    /// <summary>
    /// Same formulas as the feet variant, with age computed at the session date and no unit
    /// conversion.
    /// </summary>
    public void WalkTestPredictedDistanceMeters(Patient patient, DateTime sessionDate, int distance)
    {
        _distance = distance;

        var gender = patient.Gender;
        var height = patient.Height;
        var weight = patient.Weight;
        var age = (int)patient.CalculateAge(sessionDate);

        height = TruncateAndRound(height, 0);
        weight = TruncateAndRound(weight, 0);

        if (gender == GenderCode.Male)
        {
            _predDistance = Truncate((757 * height - 502 * age - 176 * weight - 30900) / 100f, 0);
            _predDistanceLln = _predDistance - 153;
        }
        else
        {
            _predDistance = Truncate((211 * height - 229 * weight - 578 * age + 66700) / 100f, 0);
            _predDistanceLln = _predDistance - 139;
        }
    }

    #endregion
    #region Private Functions

    /// <summary>
    /// Ignores values of 0 or less, so artefact zeros never become extremes; a min of 0 is read as
    /// unset and takes the first valid value.
    /// </summary>
    private void SetMinMax(double value, ref double min, ref double max)
    {
        if (value <= 0)
            return;

        if (min == 0)
        {
            min = value;
        }

        if (max < value)
        {
            max = value;
        }

        if (min > value)
        {
            min = value;
        }
    }

    /// <summary>
    /// Counts each sample once per threshold it falls below, and counts sustained desaturation
    /// runs, where a run grows only while both this sample and the previous one are below 89.
    /// </summary>
    private void SetLowSpo2Events(double spo2Prec, double spo2Current, ref int itemsLow, ref int t87, ref int t88, ref int t89, ref int t90, byte step)
    {
        // A zero on either side neither extends nor breaks the run, so artefact samples leave the
        // run counters unchanged.
        if (spo2Prec > 0 && spo2Current > 0)
        {
            if (spo2Current < 89 && spo2Prec < 89)
            {
                _t90FallEvents += 1;

                // At stepSec 4 the fifth consecutive pair reaches 20 seconds; _numberPeriodEvents
                // equals 1 only on that crossing, so each such run adds one to itemsLow.
                if (_t90FallEvents * step >= 20)
                {
                    _numberPeriodEvents += 1;
                }

                if ((_t90FallEvents * step >= 20) && _numberPeriodEvents == 1)
                {
                    itemsLow += 1;
                }
            }
            else
            {
                _numberPeriodEvents = 0;
                _t90FallEvents = 0;
            }
        }

        if (spo2Current <= 0)
            return;

        // The thresholds nest, so a sample of 86 increments all four counters.
        if (spo2Current < 90)
            t90 += 1;

        if (spo2Current < 89)
            t89 += 1;

        if (spo2Current < 88)
            t88 += 1;

        if (spo2Current < 87)
            t87 += 1;
    }

    /// <summary>
    /// The 7th call and every sixth call after it (at stepSec 2) add the absolute change against
    /// the sample 12 seconds back and count one interval. When stepSec does not divide 12, the
    /// product never equals 12 and no interval is taken.
    /// </summary>
    private void SetDelta(double spo2, double spo2Step, ref double deltaIndexSum, byte step)
    {
        if ((_deltaIntervalCounter * step) == 12)
        {
            _deltaIntervalCounter = 0;
            deltaIndexSum += Math.Abs((spo2Step - spo2));
            _nIntervals++;
        }

        _deltaIntervalCounter += 1;
    }

    /// <summary>
    /// Counts samples below 40 and above 120 bpm and tracks runs of them: a run becomes an event
    /// when it reaches 20 / stepSec samples (10 at stepSec 2). The run's full length is added to
    /// the total once it ends.
    /// </summary>
    private void SetT40AndT120Events(double heartRateCurr, ref int t40, ref int t120, ref int bradycardiaEvents, ref int tachycardiaEvents, byte step)
    {
        if (heartRateCurr > 0)
        {
            if (heartRateCurr < 40)
            {
                t40 += 1;
                _bradyCounter += 1;

                // The equality test fires once per run, so a long run still counts as a single
                // event.
                if (_bradyCounter == (20 / step))
                {
                    bradycardiaEvents += 1;
                    _bradyEventFound = true;
                }
            }
            else
            {
                // When the run ends, its whole length, including the first 20 seconds, goes into
                // the total.
                if (_bradyEventFound)
                    _bradyTotalPoints += _bradyCounter;

                _bradyEventFound = false;
                _bradyCounter = 0;
            }

            if (heartRateCurr > 120)
            {
                t120 += 1;
                _tachyCounter += 1;

                if (_tachyCounter == (20/step))
                {
                    tachycardiaEvents += 1;
                    _tachyEventFound = true;
                }
            }
            else
            {
                if (_tachyEventFound)
                    _tachyTotalPoints += _tachyCounter;

                _tachyEventFound = false;
                _tachyCounter = 0;
            }
        }
        else
        {
            // A missing heart rate ends both runs.
            if (_bradyEventFound)
                _bradyTotalPoints += _bradyCounter;

            _bradyEventFound = false;
            _bradyCounter = 0;

            if (_tachyEventFound)
                _tachyTotalPoints += _tachyCounter;

            _tachyEventFound = false;
            _tachyCounter = 0;
        }
    }

    /// <summary>
    /// Closes runs still open at the phase end, then turns sample counts into seconds as (n − 1) ×
    /// step; a 12-sample total at stepSec 2 gives 22 seconds.
    /// </summary>
    private void SetBradycardiaTachycardiaEvents(int tachycardiaEvents, int bradycardiaEvents, out int tachycardiaTime, out int bradycardiaTime, ref int t40, ref int t120, byte step)
    {
        if (_bradyEventFound)
            _bradyTotalPoints += _bradyCounter;

        if (_tachyEventFound)
            _tachyTotalPoints += _tachyCounter;

        // With no event, time is 0 even if shorter runs were seen.
        if (tachycardiaEvents > 0)
            tachycardiaTime = (_tachyTotalPoints - 1) * step;
        else
            tachycardiaTime = 0;

        if (bradycardiaEvents > 0)
            bradycardiaTime = (_bradyTotalPoints - 1) * step;
        else
            bradycardiaTime = 0;

        if (t40 > 0)
            t40 = (t40 - 1) * step;
        else
            t40 = 0;

        if (t120 > 0)
            t120 = (t120 - 1) * step;
        else
            t120 = 0;
    }

    /// <summary>
    /// A count of zero stays zero rather than becoming −step.
    /// </summary>
    private void SetEventsT(ref int T, byte step)
    {
        if (T > 0)
            T = (T - 1) * step;
    }

    /// <summary>
    /// Clears the run counters and interval state shared by the helpers; per-phase result fields
    /// are left untouched.
    /// </summary>
    private void InitializeFields()
    {
        _t90FallEvents = 0;
        _numberPeriodEvents = 0;
        _deltaIntervalCounter = 0;
        _nIntervals = 0;
        _bradyCounter = 0;
        _bradyEventFound = false;
        _bradyTotalPoints = 0;
        _tachyCounter = 0;
        _tachyEventFound = false;
        _tachyTotalPoints = 0;
    }

    /// <summary>
    /// Height × steps × 415 / 100000 for Female and 413 otherwise; height 170 with 1000 steps gives
    /// 702.1 for a non-female patient.
    /// </summary>
    public static double CalculateDistanceFromSteps(Patient patient, int steps)
    {
        double distance;

        if (patient.Gender == GenderCode.Female)
            distance = (patient.Height * steps * 415) / 100000d;
        else
            distance = (patient.Height * steps * 413) / 100000d;

        return distance;
    }

    /// <summary>
    /// Half-up for positive inputs: 95.46 at one place becomes (int)955.1 / 10 = 95.5; the int cast
    /// truncates toward zero.
    /// </summary>
    private static double RoundCustom(double numberToRound, int decimalPlaces)
    {
        var factor = Math.Pow(10, decimalPlaces);
        return ((int)(numberToRound * factor + 0.5)) / factor;
    }

    /// <summary>
    /// Cast throws InvalidCastException if any point is not a CurvePointOxi; the listed properties
    /// are copied onto new instances.
    /// </summary>
    private static List<CurvePointOxi> CloneCurvePointOxi(List<CurvePoint> curvePoints)
    {
        var allCurvePointOxiCopy = new List<CurvePointOxi>();

        foreach (var curvePointOxi in curvePoints.Cast<CurvePointOxi>())
        {
            var cpo = new CurvePointOxi(curvePointOxi.TimeStamp, curvePointOxi.SpO2, curvePointOxi.HeartRate)
            {
                ArtefactPoint = curvePointOxi.ArtefactPoint,
                DesaturationPoint = curvePointOxi.DesaturationPoint,
                SignalLevel = curvePointOxi.SignalLevel,
                Oxygen = curvePointOxi.Oxygen,
                VMU = curvePointOxi.VMU,
                WalkStepIncrement = curvePointOxi.WalkStepIncrement,
                PhaseType = curvePointOxi.PhaseType,
                Position = curvePointOxi.Position
            };
            allCurvePointOxiCopy.Add(cpo);
        }
        return allCurvePointOxiCopy;
    }

    /// <summary>
    /// Equal thirds by integer division: 10 points give a baseline of 0–2, a walk of 3–5 and a
    /// recovery of 6–9.
    /// </summary>
    private void SetThreeDefaultPhases(List<CurvePointOxi> curveOxiPoints)
    {
        BaselinePhaseInitIndex = 0;
        BaselinePhaseEndIndex = curveOxiPoints.Count / 3 - 1;
        _walkPhaseInitIndex = BaselinePhaseEndIndex + 1;
        _walkPhaseEndIndex = (curveOxiPoints.Count * 2) / 3 - 1;
        RecoveryPhaseInitIndex = _walkPhaseEndIndex + 1;
        RecoveryPhaseEndIndex = curveOxiPoints.Count - 1;
    }

    #endregion
}

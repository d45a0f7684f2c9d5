/*
 * Holds one set of oximetry exam results as ready-to-show text for a view to bind to. Every value
 * is a string field with a public property whose setter passes the field by reference, the new
 * value and the property's name to the inherited ChangeProperty. No member here parses, rounds or
 * checks a value, so callers must supply text that is already formatted. The fields share no state
 * and can be set in any order. A few read-only header properties build column captions from
 * localized resource strings each time they are read.
 */
using DrataRa.Properties;

namespace DrataRa.ViewModels.OximetryExam.Results;

/// <summary>
/// ChangeProperty comes from DesertViewModel and every setter below goes through it, so changing
/// that method's signature or behaviour changes all of this class's properties at once.
/// </summary>
public class OximetryParameterViewModel : DesertViewModel
{
    /// <summary>
    /// Every backing field starts as string.Empty, so a result that is never assigned reads as an
    /// empty string rather than null unless a caller sets null itself.
    /// </summary>
    private string _baselineSpO2Value = string.Empty;
    private string _avgSpO2Value = string.Empty;
    private string _minSpO2Value = string.Empty;
    private string _maxSpO2Value = string.Empty;
    private string _spO2DeltaIndex = string.Empty;
    private string _spO2_89Events = string.Empty;
    private string _spO2T90Perc = string.Empty;
    private string _spO2T90Time = string.Empty;
    private string _spO2T89Perc = string.Empty;
    private string _spO2T89Time = string.Empty;
    private string _spO2T88Perc = string.Empty;
    private string _spO2T88Time = string.Empty;
    private string _spO2T5Perc = string.Empty;
    private string _spO2T5Time = string.Empty;
    private string _stepsString = string.Empty;
    private string _vmuString = string.Empty;

    /// <summary>
    /// The pulse-rate block has the same layout as the SpO2 block: baseline, average, minimum and
    /// maximum, then threshold Perc/Time pairs and event counts with durations. All of these are
    /// plain text as well.
    /// </summary>
    private string _baselineBpmValue = string.Empty;
    private string _avgBpmValue = string.Empty;
    private string _minBpmValue = string.Empty;
    private string _maxBpmValue = string.Empty;
    private string _bpmT40Perc = string.Empty;
    private string _bpmT40Time = string.Empty;
    private string _bradycardiaEvents = string.Empty;
    private string _bradycardiaDuration = string.Empty;
    private string _tachycardiaEvents = string.Empty;
    private string _tachycardiaDuration = string.Empty;

    private string _bpmT120Perc = string.Empty;
    private string _bpmT120Time = string.Empty;

    /// <summary>
    /// Phase durations are stored as text, so whoever fills these fields decides the time format;
    /// nothing here converts between formats.
    /// </summary>
    private string _baselineTime = string.Empty;
    private string _walkTime = string.Empty;
    private string _postWalkTime = string.Empty;

    private string _oxygen = string.Empty;
    private string _t2 = string.Empty;
    private string _t4 = string.Empty;

    private string _spO2Start = string.Empty;
    private string _spO2End = string.Empty;

    private string _bpmStart = string.Empty;
    private string _bpmEnd = string.Empty;

    private string _bloodPressStart = string.Empty;
    private string _bloodPressEnd = string.Empty;
    private string _distance = string.Empty;

    /// <summary>
    /// Each distance value is paired with a Perc field, but the class never derives one from the
    /// other. A caller that updates TheoricDistance must also set TheoricDistancePerc, or the two
    /// will disagree on screen.
    /// </summary>
    private string _theoricDistance = string.Empty;
    private string _theoricDistancePerc = string.Empty;

    private string _theoricDistanceMin = string.Empty;
    private string _theoricDistanceMinPerc = string.Empty;

    private string _auc = string.Empty;
    private string _o2Gap = string.Empty;

    /// <summary>
    /// CHG is stored separately and is not computed from the start and end values here, so all
    /// three dyspnea fields (and the three fatigue fields below) must be assigned together to stay
    /// consistent.
    /// </summary>
    private string _dyspneaStart = string.Empty;
    private string _dyspneaEnd = string.Empty;
    private string _dyspneaCHG = string.Empty;

    private string _fatigueStart = string.Empty;
    private string _fatigueEnd = string.Empty;
    private string _fatigueCHG = string.Empty;
    /// <summary>
    /// This field is spelled Calculated, while the property that exposes it is spelled
    /// DistanceCalcolated.
    /// </summary>
    private string _distanceCalculated = string.Empty;

    /// <summary>
    /// Every property follows the same pattern: the getter returns the field, and the setter
    /// delegates to ChangeProperty with nameof, so renaming a property keeps the reported name in
    /// step. A new result should copy this pattern rather than assign a field directly, or
    /// ChangeProperty never sees the change.
    /// </summary>
    public string BaselineSpO2Value
    {
        get => _baselineSpO2Value;
        set => ChangeProperty(ref _baselineSpO2Value, value, nameof(BaselineSpO2Value));
    }
    public string AvgSpO2Value
    {
        get => _avgSpO2Value;
        set => ChangeProperty(ref _avgSpO2Value, value, nameof(AvgSpO2Value));
    }
    public string MinSpO2Value
    {
        get => _minSpO2Value;
        set => ChangeProperty(ref _minSpO2Value, value, nameof(MinSpO2Value));
    }
    public string MaxSpO2Value
    {
        get => _maxSpO2Value;
        set => ChangeProperty(ref _maxSpO2Value, value, nameof(MaxSpO2Value));
    }
    public string SpO2DeltaIndex
    {
        get => _spO2DeltaIndex;
        set => ChangeProperty(ref _spO2DeltaIndex, value, nameof(SpO2DeltaIndex));
    }
    public string SpO2_89Events
    {
        get => _spO2_89Events;
        set => ChangeProperty(ref _spO2_89Events, value, nameof(SpO2_89Events));
    }
    public string SpO2T90Perc
    {
        get => _spO2T90Perc;
        set => ChangeProperty(ref _spO2T90Perc, value, nameof(SpO2T90Perc));
    }
    public string SpO2T90Time
    {
        get => _spO2T90Time;
        set => ChangeProperty(ref _spO2T90Time, value, nameof(SpO2T90Time));
    }
    public string SpO2T89Perc
    {
        get => _spO2T89Perc;
        set => ChangeProperty(ref _spO2T89Perc, value, nameof(SpO2T89Perc));
    }
    public string SpO2T89Time
    {
        get => _spO2T89Time;
        set => ChangeProperty(ref _spO2T89Time, value, nameof(SpO2T89Time));
    }
    public string SpO2T88Perc
    {
        get => _spO2T88Perc;
        set => ChangeProperty(ref _spO2T88Perc, value, nameof(SpO2T88Perc));
    }
    public string SpO2T88Time
    {
        get => _spO2T88Time;
        set => ChangeProperty(ref _spO2T88Time, value, nameof(SpO2T88Time));
    }
    public string SpO2T5Perc
    {
        get => _spO2T5Perc;
        set => ChangeProperty(ref _spO2T5Perc, value, nameof(SpO2T5Perc));
    }
    public string SpO2T5Time
    {
        get => _spO2T5Time;
        set => ChangeProperty(ref _spO2T5Time, value, nameof(SpO2T5Time));
    }
    /// <summary>
    /// StepsString and VmuString sit in the SpO2 block but have no link to the SpO2 values; they
    /// are set on their own like every other field.
    /// </summary>
    public string StepsString
    {
        get => _stepsString;
        set => ChangeProperty(ref _stepsString, value, nameof(StepsString));
    }
    public string VmuString
    {
        get => _vmuString;
        set => ChangeProperty(ref _vmuString, value, nameof(VmuString));
    }

    public string BaselineBpmValue
    {
        get => _baselineBpmValue;
        set => ChangeProperty(ref _baselineBpmValue, value, nameof(BaselineBpmValue));
    }
    public string AvgBpmValue
    {
        get => _avgBpmValue;
        set => ChangeProperty(ref _avgBpmValue, value, nameof(AvgBpmValue));
    }
    public string MinBpmValue
    {
        get => _minBpmValue;
        set => ChangeProperty(ref _minBpmValue, value, nameof(MinBpmValue));
    }
    public string MaxBpmValue
    {
        get => _maxBpmValue;
        set => ChangeProperty(ref _maxBpmValue, value, nameof(MaxBpmValue));
    }
    public string BpmT40Perc
    {
        get => _bpmT40Perc;
        set => ChangeProperty(ref _bpmT40Perc, value, nameof(BpmT40Perc));
    }
    public string BpmT40Time
    {
        get => _bpmT40Time;
        set => ChangeProperty(ref _bpmT40Time, value, nameof(BpmT40Time));
    }
    public string BradycardiaEvents
    {
        get => _bradycardiaEvents;
        set => ChangeProperty(ref _bradycardiaEvents, value, nameof(BradycardiaEvents));
    }
    public string BradycardiaDuration
    {
        get => _bradycardiaDuration;
        set => ChangeProperty(ref _bradycardiaDuration, value, nameof(BradycardiaDuration));
    }
    public string TachycardiaEvents
    {
        get => _tachycardiaEvents;
        set => ChangeProperty(ref _tachycardiaEvents, value, nameof(TachycardiaEvents));
    }
    public string TachycardiaDuration
    {
        get => _tachycardiaDuration;
        set => ChangeProperty(ref _tachycardiaDuration, value, nameof(TachycardiaDuration));
    }
    public string BpmT120Perc
    {
        get => _bpmT120Perc;
        set => ChangeProperty(ref _bpmT120Perc, value, nameof(BpmT120Perc));
    }
    public string BpmT120Time
    {
        get => _bpmT120Time;
        set => ChangeProperty(ref _bpmT120Time, value, nameof(BpmT120Time));
    }

    public string BaselineTime
    {
        get => _baselineTime;
        set => ChangeProperty(ref _baselineTime, value, nameof(BaselineTime));
    }
    public string WalkTime
    {
        get => _walkTime;
        set => ChangeProperty(ref _walkTime, value, nameof(WalkTime));
    }
    public string PostWalkTime
    {
        get => _postWalkTime;
        set => ChangeProperty(ref _postWalkTime, value, nameof(PostWalkTime));
    }

    public string Oxygen
    {
        get => _oxygen;
        set => ChangeProperty(ref _oxygen, value, nameof(Oxygen));
    }
    public string T2
    {
        get => _t2;
        set => ChangeProperty(ref _t2, value, nameof(T2));
    }
    public string T4
    {
        get => _t4;
        set => ChangeProperty(ref _t4, value, nameof(T4));
    }

    /// <summary>
    /// The start/end pairs for SpO2, pulse and blood pressure are independent fields, and nothing
    /// ties a start to its end, so each must be assigned separately.
    /// </summary>
    public string SpO2Start
    {
        get => _spO2Start;
        set => ChangeProperty(ref _spO2Start, value, nameof(SpO2Start));
    }
    public string SpO2End
    {
        get => _spO2End;
        set => ChangeProperty(ref _spO2End, value, nameof(SpO2End));
    }

    public string BpmStart
    {
        get => _bpmStart;
        set => ChangeProperty(ref _bpmStart, value, nameof(BpmStart));
    }
    public string BpmEnd
    {
        get => _bpmEnd;
        set => ChangeProperty(ref _bpmEnd, value, nameof(BpmEnd));
    }

    public string BloodPressStart
    {
        get => _bloodPressStart;
        set => ChangeProperty(ref _bloodPressStart, value, nameof(BloodPressStart));
    }
    public string BloodPressEnd
    {
        get => _bloodPressEnd;
        set => ChangeProperty(ref _bloodPressEnd, value, nameof(BloodPressEnd));
    }
    public string Distance
    {
        get => _distance;
        set => ChangeProperty(ref _distance, value, nameof(Distance));
    }

    public string TheoricDistance
    {
        get => _theoricDistance;
        set => ChangeProperty(ref _theoricDistance, value, nameof(TheoricDistance));
    }
    public string TheoricDistancePerc
    {
        get => _theoricDistancePerc;
        set => ChangeProperty(ref _theoricDistancePerc, value, nameof(TheoricDistancePerc));
    }

    public string TheoricDistanceMin
    {
        get => _theoricDistanceMin;
        set => ChangeProperty(ref _theoricDistanceMin, value, nameof(TheoricDistanceMin));
    }
    public string TheoricDistanceMinPerc
    {
        get => _theoricDistanceMinPerc;
        set => ChangeProperty(ref _theoricDistanceMinPerc, value, nameof(TheoricDistanceMinPerc));
    }

    /// <summary>
    /// AUC and O2Gap are stored exactly as given; this class computes neither of them from the SpO2
    /// or distance fields.
    /// </summary>
    public string AUC
    {
        get => _auc;
        set => ChangeProperty(ref _auc, value, nameof(AUC));
    }
    public string O2Gap
    {
        get => _o2Gap;
        set => ChangeProperty(ref _o2Gap, value, nameof(O2Gap));
    }

    public string DyspneaStart
    {
        get => _dyspneaStart;
        set => ChangeProperty(ref _dyspneaStart, value, nameof(DyspneaStart));
    }
    public string DyspneaEnd
    {
        get => _dyspneaEnd;
        set => ChangeProperty(ref _dyspneaEnd, value, nameof(DyspneaEnd));
    }
    public string DyspneaCHG
    {
        get => _dyspneaCHG;
        set => ChangeProperty(ref _dyspneaCHG, value, nameof(DyspneaCHG));
    }

    public string FatigueStart
    {
        get => _fatigueStart;
        set => ChangeProperty(ref _fatigueStart, value, nameof(FatigueStart));
    }
    public string FatigueEnd
    {
        get => _fatigueEnd;
        set => ChangeProperty(ref _fatigueEnd, value, nameof(FatigueEnd));
    }
    public string FatigueCHG
    {
        get => _fatigueCHG;
        set => ChangeProperty(ref _fatigueCHG, value, nameof(FatigueCHG));
    }

    /// <summary>
    /// nameof here yields the text DistanceCalcolated, so a view must bind to that spelling, not to
    /// the field's spelling.
    /// </summary>
    public string DistanceCalcolated
    {
        get => _distanceCalculated;
        set => ChangeProperty(ref _distanceCalculated, value, nameof(DistanceCalcolated));
    }

    /// <summary>
    /// The header getters have no backing field and no ChangeProperty call, and they rebuild their
    /// text on every read. If the resource culture changes, a view only shows the new text when it
    /// reads the property again. For example, if AppResources1.Mean returns "Mean", this yields
    /// "Mean SpO2".
    /// </summary>
    public string MeanSpO2Header => AppResources1.Mean + " SpO2";
    /// <summary>
    /// Only the leading words come from resources; the " SpO2 &lt; 89%" suffix is fixed. If
    /// EventsWith returns "Events with", the result is "Events with SpO2 &lt; 89%".
    /// </summary>
    public string EventsWithSpO2Header => AppResources1.EventsWith + " SpO2 < 89%";

    /// <summary>
    /// The word Baseline is a literal, and only the pulse-rate label is localized. If PulseRate
    /// returns "Pulse rate", this gives "Baseline Pulse rate".
    /// </summary>
    public string BaselinePulseRateHeader => $"Baseline {AppResources1.PulseRate}";
    /// <summary>
    /// This joins two resource strings with a single space, so both words follow the current
    /// resource culture.
    /// </summary>
    public string MeanPulseRateHeader => $"{AppResources1.Mean} {AppResources1.PulseRate}";
    /// <summary>
    /// Like Baseline above, the words Min and Max stay as literal text whatever the resource
    /// culture; only the PulseRate part changes.
    /// </summary>
    public string MinPulseRateHeader => $"Min {AppResources1.PulseRate}";
    public string MaxPulseRateHeader => $"Max {AppResources1.PulseRate}";
}

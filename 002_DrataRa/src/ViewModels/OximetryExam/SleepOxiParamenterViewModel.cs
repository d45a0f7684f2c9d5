/*
 * Holds eleven string properties for sleep oximetry result values, each backed by its own field.
 * Every field starts as an empty string, and every setter goes through the base ChangeProperty.
 * The class does no calculation, so values arrive as already formatted text.
 */
namespace DrataRa.ViewModels.OximetryExam;

public class SleepOxiParamenterViewModel : DesertViewModel
{
    public SleepOxiParamenterViewModel() : base()
    {
    }

    /// <summary>
    /// Starting from an empty string rather than null means a view bound before any result is set
    /// shows blank text.
    /// </summary>
    private string _numDesatValue = string.Empty;
    public string NumDesatValue
    {
        get => _numDesatValue;
        set => ChangeProperty(ref _numDesatValue, value);
    }

    private string _odiValue = string.Empty;
    public string ODIValue
    {
        get => _odiValue;
        set => ChangeProperty(ref _odiValue, value);
    }

    /// <summary>
    /// The supine and not-supine values have separate fields; setting one never updates the other
    /// or ODIValue.
    /// </summary>
    private string _supinePosODIValue = string.Empty;
    public string SupinePosODIValue
    {
        get => _supinePosODIValue;
        set => ChangeProperty(ref _supinePosODIValue, value);
    }

    private string _notSupinePosODIValue = string.Empty;
    public string NotSupinePosODIValue
    {
        get => _notSupinePosODIValue;
        set => ChangeProperty(ref _notSupinePosODIValue, value);
    }

    /// <summary>
    /// Averages are stored as text, so any rounding or units must be applied before assignment.
    /// </summary>
    private string _durationAVGValue = string.Empty;
    public string DurationAVGValue
    {
        get => _durationAVGValue;
        set => ChangeProperty(ref _durationAVGValue, value);
    }

    private string _peakDesatValue = string.Empty;
    public string PeakDesatValue
    {
        get => _peakDesatValue;
        set => ChangeProperty(ref _peakDesatValue, value);
    }

    private string _desatAVGValue = string.Empty;
    public string DesatAVGValue
    {
        get => _desatAVGValue;
        set => ChangeProperty(ref _desatAVGValue, value);
    }

    private string _numPulseVarValue = string.Empty;
    public string NumPulseVarValue
    {
        get => _numPulseVarValue;
        set => ChangeProperty(ref _numPulseVarValue, value);
    }

    private string _indexPulseVarValue = string.Empty;
    public string IndexPulseVarValue
    {
        get => _indexPulseVarValue;
        set => ChangeProperty(ref _indexPulseVarValue, value);
    }

    /// <summary>
    /// NOD89Value and NOD90Value are independent; neither setter touches the other field.
    /// </summary>
    private string _nod89Value = string.Empty;
    public string NOD89Value
    {
        get => _nod89Value;
        set => ChangeProperty(ref _nod89Value, value);
    }

    private string _nod90Value = string.Empty;
    public string NOD90Value
    {
        get => _nod90Value;
        set => ChangeProperty(ref _nod90Value, value);
    }
}

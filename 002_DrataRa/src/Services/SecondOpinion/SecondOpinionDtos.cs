// What the second-opinion server is sent (a patient, a spirometry session with its tests) and what it answers.
using SyviVia.Enums;

namespace DrataRa.Services.SecondOpinion;

/// <summary>
/// Lower-case names are kept because SecondOpinionService serializes with default Newtonsoft
/// settings, so each property name is the JSON key exactly.
/// </summary>
public class PatientDto
{
    public string id { get; set; }
    /// <summary>
    /// A number, not a date type; MapperUtility fills it.
    /// </summary>
    public long birthDate { get; set; }
    public int gender { get; set; }
    public int ethnicGroup { get; set; }
}

public class SessionDto
{
    /// <summary>
    /// Also sent as a number rather than as a date string.
    /// </summary>
    public long dateTime { get; set; }
    public string comment { get; set; }
    public double BTPS { get; set; }
    public string predictedAuthor { get; set; }
    public Predictedvalues predictedValues { get; set; }
    public BestValues bestValues { get; set; }
    public Variability variability { get; set; }
    public Zscore zScore { get; set; }
    public QualityGrade qualityGrade { get; set; }
    public Repeatability repeatability { get; set; }
    public InterpretationDto interpretation { get; set; }
    /// <summary>
    /// An int, like gender and ethnicGroup, so enum-like values travel as numbers.
    /// </summary>
    public int bronchoDilatationAnalysis { get; set; }
}

/// <summary>
/// Every value is a non-nullable double, so a parameter left unset is sent as 0 and not omitted.
/// </summary>
public class ParametersObject
{
    public double FVC { get; set; }
    public double FEV1 { get; set; }
    public double FEV1FVC { get; set; }
    public double PEF { get; set; }
    public double ELA { get; set; }
    public double FEF2575 { get; set; }
    public double FET { get; set; }
    public double FIVC { get; set; }
    public double FEV1VC { get; set; }
    public double FEV6 { get; set; }
    public double FEV1FEV6 { get; set; }
    public double FEV3 { get; set; }
    public double FEV3FVC { get; set; }
    public double FEF25 { get; set; }
    public double FEF50 { get; set; }
    public double FEF75 { get; set; }
    public double PIF { get; set; }
    public double FIV1 { get; set; }
    public double FIV1FIVC { get; set; }
    public double VC { get; set; }
    public double EVC { get; set; }
    public double IVC { get; set; }
    public double IC { get; set; }
    public double ERV { get; set; }
    public double MVV { get; set; }
}

/// <summary>
/// Adds nothing to the base class: predicted values, z-scores and test values share one JSON shape
/// and differ only by the property that holds them.
/// </summary>
public class Predictedvalues : ParametersObject
{
}

public class Zscore : ParametersObject
{
}

public class ValuesDto : ParametersObject
{
}

/// <summary>
/// PRE and POST are null when they are not set, and they are then serialized as null.
/// </summary>
public class BestValues
{
    public ParametersObject PRE { get; set; }
    public ParametersObject POST { get; set; }
}

public class Variability
{
    public double FVC { get; set; }
    public double FEV1 { get; set; }
}

public class InterpretationDto
{
    public int PRE { get; set; }
    public int POST { get; set; }
}

/// <summary>
/// Nullable, so a parameter whose repeatability is unknown is sent as null rather than false.
/// </summary>
public class RepetabilityValues
{
    public bool? FVC { get; set; }
    public bool? FEV1 { get; set; }
    public bool? VC { get; set; }
    public bool? PEF { get; set; }
}

public class Repeatability
{
    public RepetabilityValues PRE { get; set; }
    public RepetabilityValues POST { get; set; }
}

/// <summary>
/// Its only constructor takes both grades, so code that builds one must give PRE and POST together.
/// </summary>
public class Ats19Qcg
{
    public Ats19Qcg(int pre, int post)
    {
        PRE = pre;
        POST = post;
    }

    public int PRE { get; set; }
    public int POST { get; set; }
}

public class QualityGrade
{
    /// <summary>
    /// PRE and POST stay null with this constructor; the second one sets them.
    /// </summary>
    public QualityGrade(int version)
    {
        this.version = version;
    }

    public QualityGrade(int version, int pre, int post) : this(version)
    {
        PRE = pre;
        POST = post;
    }

    public int version { get; set; }
    public int? PRE { get; set; }
    public int? POST { get; set; }
    public Ats19Qcg FVC { get; set; }
    public Ats19Qcg FEV1 { get; set; }
}

/// <summary>
/// One point of a curve; x and y are the only values sent.
/// </summary>
public class PointDto
{
    public PointDto(double x, double y)
    {
        this.x = x;
        this.y = y;
    }

    public double x { get; set; }
    public double y { get; set; }
}

/// <summary>
/// One test of the session; SendSessionById builds one from each enabled, undeleted trial.
/// </summary>
public class TestDto
{
    public long time { get; set; }
    public ValuesDto values { get; set; }
    public string type { get; set; }
    public PointDto[] flowVolumeCurve { get; set; }
    public PointDto[] volumeTimeCurve { get; set; }
    public QualityreportDto qualityReport { get; set; }
    public string bronchodilator { get; set; }
}

public class QualityreportDto
{
    public AcceptabilityDto acceptability { get; set; }
    public IndicationDto indications { get; set; }
}

public class AcceptabilityDto
{
    public int? FEV1 { get; set; }
    public int? FVC { get; set; }
    /// <summary>
    /// Nullable like the other grades, so a grade that was not computed is sent as null.
    /// </summary>
    public int? FEV075 { get; set; }
    public int? trial { get; set; }
}

public class IndicationDto
{
    public int[] warning { get; set; }
    public int[] instructions { get; set; }
}

/// <summary>The server's answer to a session sent for a second opinion.</summary>
public class SecondOpinionSendSessionResponse
{
    /// <summary>
    /// Pd_id is what SendSessionById returns as the request id.
    /// </summary>
    public string Status { get; set; }
    public string Pd_id { get; set; }
}

/// <summary>The state of one second-opinion request on the server.</summary>
public class SecondOpinionSessionStatus
{
    public string Id { get; set; }
    /// <summary>
    /// Newtonsoft reads this enum from either a number or a member name in the answer.
    /// </summary>
    public SecondOpinionRequestStatus Status { get; set; }
    public string Diagnostic { get; set; }
}

/*
 * Defines the JSON bodies for two ArtiQ01 calls, mapped to snake_case keys through Newtonsoft
 * attributes. A quality control grade request wraps a session id and a list of trials, each with
 * flow, time and volume samples plus named parameters. Its response returns FVC and FEV1 grades, a
 * PDF and an error list. An interpretation request sends one flat record of patient details and
 * pre and post measurements, and its response returns a PDF, a report and the same kind of error
 * list.
 */
using Newtonsoft.Json;

namespace IxvaNia.Models.V5;

/// <summary>
/// Errors come back as a list of strings under "data" inside the "errors" object. The list starts
/// empty, so callers can read it without a null check when the key is absent.
/// </summary>
public class ArtiQ01Errors
{
    [JsonProperty("data")]
    public List<string> Data { get; set; } = [];
}

public class ArtiqParameter
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("value")]
    public double Value { get; set; }
}

public class ArtiqTrial
{
    /// <summary>
    /// All three sample lists start empty, so a new trial that is never filled serializes them as
    /// empty arrays rather than null.
    /// </summary>
    [JsonProperty("flow")]
    public List<double> Flow { get; set; } = [];

    [JsonProperty("time")]
    public List<double> Time { get; set; } = [];

    [JsonProperty("volume")]
    public List<double> Volume { get; set; } = [];

    [JsonProperty("parameters")]
    public List<ArtiqParameter> Parameters { get; set; } = [];
}

public class ArtiQ01QCGMetadata
{
    [JsonProperty("session_id")]
    public string SessionId { get; set; }
}

public class ArtiQ01QCGData
{
    [JsonProperty("metadata")]
    public ArtiQ01QCGMetadata Metadata { get; set; } = new();

    [JsonProperty("trials")]
    public List<ArtiqTrial> Trials { get; set; } = [];
}

/// <summary>
/// Quality control grade request of the pre or post trials of a session
/// </summary>
public abstract class ArtiQ01QCGBaseRequest
{
    [JsonProperty("data")]
    public ArtiQ01QCGData Data { get; set; } = new();
}

/// <summary>
/// The pre and post requests add nothing to the base class and serialize to the same JSON. Only the
/// type the caller picks distinguishes them.
/// </summary>
public class ArtiQ01QCGPreRequest : ArtiQ01QCGBaseRequest
{
}

public class ArtiQ01QCGPostRequest : ArtiQ01QCGBaseRequest
{
}

public class ArtiQ01QCGSessionResult
{
    [JsonProperty("fvc_grade")]
    public string? FvcGrade { get; set; }

    [JsonProperty("fev1_grade")]
    public string? Fev1Grade { get; set; }
}

public class ArtiQ01QCGResponse
{
    /// <summary>
    /// SessionResult and Errors start as empty objects, so reading a grade or an error list from a
    /// reply that omits those keys gives null strings or an empty list instead of a null reference.
    /// </summary>
    [JsonProperty("session_result")]
    public ArtiQ01QCGSessionResult SessionResult { get; set; } = new();

    /// <summary>
    /// Report in base 64
    /// </summary>
    [JsonProperty("pdf")]
    public string? Pdf { get; set; }

    [JsonProperty("errors")]
    public ArtiQ01Errors Errors { get; set; } = new();

    /// <summary>
    /// Has no JSON key, so Newtonsoft only fills it from a key spelled exactly as the property;
    /// otherwise it stays false unless code sets it.
    /// </summary>
    public bool NeedRefreshToken { get; set; } = false;
}

public class ArtiQ01InterpretationData
{
    [JsonProperty("pid")] public string Pid { get; set; }
    [JsonProperty("date")] public string Date { get; set; }
    [JsonProperty("age")] public double Age { get; set; }
    [JsonProperty("race")] public string Race { get; set; }
    [JsonProperty("height")] public double Height { get; set; }
    [JsonProperty("weight")] public double Weight { get; set; }
    [JsonProperty("gender")] public string Gender { get; set; }
    [JsonProperty("pack_years")] public double PackYears { get; set; }
    [JsonProperty("smoker")] public string Smoker { get; set; }
    /// <summary>
    /// The measurement fields are typed object, so each one serializes as whatever runtime value it
    /// holds, such as a number, a string or null.
    /// </summary>
    [JsonProperty("pre_fvc")] public object PreFvc { get; set; }
    [JsonProperty("pre_fev1")] public object PreFev1 { get; set; }
    [JsonProperty("pre_fev1_fvc")] public object PreFev1Fvc { get; set; }
    [JsonProperty("pre_pef")] public object PrePef { get; set; }
    [JsonProperty("pre_fef25")] public object PreFef25 { get; set; }
    [JsonProperty("pre_fef50")] public object PreFef50 { get; set; }
    [JsonProperty("pre_fef75")] public object PreFef75 { get; set; }
    [JsonProperty("pre_fef2575")] public object PreFef2575 { get; set; }
    [JsonProperty("pre_fif50")] public object PreFif50 { get; set; }
    [JsonProperty("pre_fet100")] public object PreFet100 { get; set; }
    [JsonProperty("pre_position")] public string PrePosition { get; set; }
    [JsonProperty("pre_fvc_grade")] public string PreFvcGrade { get; set; }
    [JsonProperty("pre_fev1_grade")] public string PreFev1Grade { get; set; }
    [JsonProperty("post_position")] public string PostPosition { get; set; }
    [JsonProperty("post_med")] public string PostMed { get; set; }
    [JsonProperty("post_fvc")] public object PostFvc { get; set; }
    [JsonProperty("post_fev1")] public object PostFev1 { get; set; }
    [JsonProperty("post_fev1_fvc")] public object PostFev1Fvc { get; set; }
    [JsonProperty("post_pef")] public object PostPef { get; set; }
    [JsonProperty("post_fef25")] public object PostFef25 { get; set; }
    [JsonProperty("post_fef50")] public object PostFef50 { get; set; }
    [JsonProperty("post_fef75")] public object PostFef75 { get; set; }
    [JsonProperty("post_fef2575")] public object PostFef2575 { get; set; }
    [JsonProperty("post_fif50")] public object PostFif50 { get; set; }
    [JsonProperty("post_fet100")] public object PostFet100 { get; set; }
    [JsonProperty("post_fvc_grade")] public string PostFvcGrade { get; set; }
    [JsonProperty("post_fev1_grade")] public string PostFev1Grade { get; set; }
}

public class ArtiQ01InterpretationRequest
{
    /// <summary>
    /// Data is created with the request, so fields can be assigned directly after construction.
    /// </summary>
    [JsonProperty("data")]
    public ArtiQ01InterpretationData Data { get; set; } = new();
}

public class ArtiQ01InterpretationResponse
{
    /// <summary>
    /// Report in base 64
    /// </summary>
    [JsonProperty("pdf")]
    public string? Pdf { get; set; }

    [JsonProperty("report")]
    public string? Report { get; set; }

    [JsonProperty("errors")]
    public ArtiQ01Errors Errors { get; set; } = new();

    public bool NeedRefreshToken { get; set; } = false;
}

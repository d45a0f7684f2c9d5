using Newtonsoft.Json;

namespace IxvaNia.V3;

public class SurveySendElement
{
    public SurveySendElement(int questionId, string text)
    {
        QuestionId = questionId;
        Text = text;
    }

    /// <summary>
    /// Question choice id if MualtichoiceMyltipleoptions - For multiple choice questions this is the ID of the chosen choice
    /// </summary>
    [JsonProperty("id")]
    public int Id { get; set; }

    /// <summary>
    /// Question id from GET request
    /// </summary>
    [JsonProperty("question_id")]
    public int QuestionId { get; set; }

    /// <summary>
    /// User answer
    /// </summary>
    [JsonProperty("text")]
    public string Text { get; set; }
}

public class InstantSurveySendRequestV3
{
    public InstantSurveySendRequestV3() { }

    public InstantSurveySendRequestV3(string version, string programId, string email, List<SurveySendElement> answers)
    {
        Version = version;
        ProgramId = programId;
        Email = email;
        Answers = answers;
    }
    
    /// <summary>
    /// Software version of the library storelimitlateral client
    /// </summary>
    [JsonProperty("version")]
    public string Version { set; get; }

    /// <summary>
    /// Unique program identifier associated to the program storelimitlateral client library
    /// </summary>
    [JsonProperty("program_id")]
    public string ProgramId { set; get; }

    /// <summary>
    /// Email is the user with the current activation - same as GET
    /// </summary>
    [JsonProperty("email")]
    public string Email { set; get; }

    /// <summary>
    /// List of Answers
    /// </summary>
    [JsonProperty("answers")]
    public List<SurveySendElement> Answers { set; get; }
}

public class InstantSurveySendResponseV3
{
    public bool Accepted { get; set; }
    public string? Error { get; set; }

    /// <summary>
    /// Stores if the client need to be log in again
    /// </summary>
    public bool NeedRefreshToken { set; get; } = false;
}

using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Net.Http.Headers;

namespace IxvaNia.V3.NET;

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
    public int Id { get; set; }

    /// <summary>
    /// Question id from GET request
    /// </summary>
    public int QuestionId { get; set; }

    /// <summary>
    /// User answer
    /// </summary>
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
    public string Version { set; get; }

    /// <summary>
    /// Unique program identifier associated to the program storelimitlateral client library
    /// </summary>
    public string ProgramId { set; get; }

    /// <summary>
    /// Email is the user with the current activation - same as GET
    /// </summary>
    public string Email { set; get; }

    /// <summary>
    /// List of Answers
    /// </summary>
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

using System.Runtime.Serialization.Formatters;

namespace IxvaNia.V3.NET;

public class InstantSurveyGetRequestV3
{
    public InstantSurveyGetRequestV3(string version, string programId, string email, string language, int lastSurveyId, string country)
    {
        Version = version;
        ProgramId = programId;
        Email = email;
        Language = language;
        LastSurveyId = lastSurveyId;
        Country = country;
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
    /// Activation code of the logged user
    /// </summary>
    public string Email { set; get; }

    /// <summary>
    /// Client language see :language list appendix for language specification
    /// </summary>
    public string Language { set; get; }

    /// <summary>
    /// Parameter not used and reserved of the library storelimitlateral client
    /// </summary>
    public int LastSurveyId { set; get; }

    /// <summary>
    /// Country of the logged in user based on the CountryRegistry information
    /// </summary>
    public string Country { set; get; }
}

public class SurveyGetQuestion
{
    public SurveyGetQuestion() { }
    public SurveyGetQuestion(int id, SurveyType surveyType, string question)
    {
        Id = id;
        SurveyType = surveyType;
        Question = question;
    }

    /// <summary>
    /// Question unique identifier
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Type of the request instant or period, period is not user implemented parameter and is reserved for the library storelimitlateral client
    /// </summary>
    public SurveyType SurveyType { get; set; }

    /// <summary>
    /// Actual question, the system localized the request based on the language passed in the get request
    /// </summary>
    public string Question { get; set; }

    /// <summary>
    /// True if answering the question is mandatory
    /// </summary>
    public bool IsMandatory { get; set; } = false;

    /// <summary>
    /// Question text tag collection, not usable
    /// </summary>
    public string? Tag { get; set; } = null;

    /// <summary>
    /// Choice le list or empty if it is not a multiple choice answer
    /// </summary>
    public List<SurveyGetChoice>? Choices { get; set; } = null;
}

public class SurveyGetChoice
{
    public SurveyGetChoice() { }
    public SurveyGetChoice(int id, string text, string tag)
    {
        Id = id;
        Text = text;
        Tag = tag;
    }

    /// <summary>
    /// Unique choice id among all the choice of all the available questions
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Choice answer depending on the language passed in the get request
    /// </summary>
    public string? Text { get; set; }

    /// <summary>
    /// Answer tag Not used in practice they are reserved for SPIRO choice, not used in storelimitlateral
    /// </summary>
    public string? Tag { get; set; } = null;
}

public class InstantSurveyGetResponseV3
{
    public InstantSurveyGetResponseV3() { }
    public InstantSurveyGetResponseV3(int surveyId, bool isAvailable, List<SurveyGetQuestion> elements)
    {
        SurveyId = surveyId;
        IsAvailable = isAvailable;
        Questions = elements;
    }

    /// <summary>
    /// Not used in practice will be retrieved again in the send phase and is reserved for the library storelimitlateral client
    /// </summary>
    public int SurveyId { get; set; }

    /// <summary>
    /// False if the server has no question for that user, language and country
    /// </summary>
    public bool IsAvailable { get; set; }

    /// <summary>
    /// List of question to be asked or null if IsAvailable == false
    /// </summary>
    public List<SurveyGetQuestion>? Questions { get; set; }

    /// <summary>
    /// Error message or null if the call was successfull and IsAvailable == true
    /// </summary>
    public string? Error { get; set; }

    /// <summary>
    /// Stores if the client need to be log in again
    /// </summary>
    public bool NeedRefreshToken { set; get; } = false;
}

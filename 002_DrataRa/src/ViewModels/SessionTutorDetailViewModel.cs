/*
 * Presents the tutor detail for one FVC condition. The title, texts and image name are all derived
 * from the condition through its extension methods, and the gotcha command closes the popup. The
 * isPost argument is not stored.
 */
using BradeRio;
using ValneviaUtilities.ViewModels;
using DrataRa.Enums;
using DrataRa.Services;

namespace DrataRa.ViewModels;

public class SessionTutorDetailViewModel : BaseViewModel
{
    public SessionTutorDetailViewModel(FVCPhysiopatologicalCondition condition, bool isPost)
    {
        Title = condition.ToCustomString();
        Condition = condition;
    }

    public FVCPhysiopatologicalCondition Condition { get; set; }

    public string Title { get; init; }

    public string Interpretation => Condition.GetInterpretation();

    /// <summary>
    /// The image name is the prefix plus the condition's numeric enum value; a condition with value
    /// 3 gives "Tutor_Session_3".
    /// </summary>
    public string ImageSource => "Tutor_Session_" + (int)Condition;

    public string OperatorNote => Condition.GetOperatorNote();

    public string CyanText => Condition.GetCyanKey();

    public string GreenText => Condition.GetGreenKey();

    public string BlueText => Condition.GetBlueKey();

    public SimpleCommand GotchaCommand => new SimpleCommand(() =>
    {
        PopupUtility.ClosePopup(false);
    });
}

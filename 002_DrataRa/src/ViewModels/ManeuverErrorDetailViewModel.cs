/*
 * Detail page data for one FVC manoeuvre error. Every text property is computed from Error on each
 * read, so Error must be set before binding. ImageSource joins a fixed prefix with the error's
 * numeric value, so value 3 gives Tutor_Trial_3.
 */
using BradeRio;
using DrataRa.Enums;

namespace DrataRa.ViewModels
{
    public class ManeuverErrorDetailViewModel : DesertViewModel
    {
        public BradeRio.FvcManeuverError Error { get; set; }
        #region Bindable properties
        public string Title => Error.ToCustomString();

        public string ImageSource => "Tutor_Trial_" + ((int)Error).ToString();

        public string NotesOnPerformedTest => Error.GetNotesOnPerformedTest();

        public string OperatorAdvice => Error.GetOperatorAdvice();

        public string SubjectAdvice => Error.GetSubjectAdvice();

        #endregion

        #region Commands
        public SimpleCommand GoBackCommand { get; set; }
        #endregion
    }
}

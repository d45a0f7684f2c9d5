/*
 * List entry for one manoeuvre error, whose title is the error's custom string, recomputed on each
 * read.
 */
using BradeRio;

namespace DrataRa.ViewModels
{
    public class ManeuverErrorListItemViewModel : ListElementViewModel
    {
        public FvcManeuverError Error { get; set; }
        public string ErrorTitle => Error.ToCustomString();
    }
}

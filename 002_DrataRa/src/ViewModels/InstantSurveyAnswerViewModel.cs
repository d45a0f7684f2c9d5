/*
 * Wraps one survey choice for a selectable list: it keeps the choice's text and its id as a string
 * code, and raises an event with that code when the answer becomes selected.
 */
using IxvaNia.V3;
using System;

namespace DrataRa.ViewModels
{
    internal class InstantSurveyAnswerViewModel : DesertViewModel
    {
        private bool selected;
        public event Action<string> OnSelected;
        public string Text { get; set; }
        public string Code { get; set; }

        public bool Selected
        {
            get => selected;
            set
            {
                // Setting the same value does nothing. OnSelected fires only on a change to true
                // with a non-null Code, so deselecting is silent.
                if (value == selected) return;
                ChangeProperty(ref selected, value);
                if (Code != null && selected)
                {
                    OnSelected?.Invoke(Code);
                }
            }
        }

        public InstantSurveyAnswerViewModel(SurveyGetChoice surveyGetAnswer)
        {
            // A null choice leaves Text and Code null, so selecting it never raises OnSelected;
            // the later Selected = false changes nothing, since the field already starts false.
            if (surveyGetAnswer != null)
            {
                Text = surveyGetAnswer.Text;
                Code = surveyGetAnswer.Id.ToString();
            }

            Selected = false;
        }
    }
}

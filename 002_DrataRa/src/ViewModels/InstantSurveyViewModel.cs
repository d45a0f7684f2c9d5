/*
 * Holds one question page of an instant survey for InstantSurveyManagerViewModel, which listens to
 * its events. ShowQuestion loads a question and its saved answer, builds the choices or the open
 * text, and raises the event that tells the view which form to show. The user's edits raise
 * OnSomethingHasChanged, and GetAnswer turns the page back into the stored string. ShowQuestion
 * must run before GetAnswer, since the remembered survey type decides which form the answer takes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using IxvaNia.V3;

namespace DrataRa.ViewModels
{
    /// <summary>
    /// One page of an instant survey: shows the current question (open text or choices) and tells
    /// InstantSurveyManagerViewModel when the user moves, cancels, sends or changes the answer.
    /// </summary>
    internal class InstantSurveyViewModel : DesertViewModel
    {
        private string _question;
        private string _openAnswer;
        /// <summary>
        /// Set by ShowQuestion; GetAnswer reads it to choose between the choices and the open text.
        /// </summary>
        private SurveyType _surveyType;
        private ObservableCollection<InstantSurveyAnswerViewModel> _answers = new();
        private bool _sendButtonIsEnabled;
        private bool _previousButtonIsEnabled;
        private bool _nextButtonIsEnabled;
        private bool _isLoading;

        public event Action OnNext;
        public event Action OnPrevious;
        public event Action OnCancel;
        public event Action OnSend;
        public event Action OnSomethingHasChanged;
        public event Action OnSingleChoiceView;
        public event Action OnMultiChoiceView;
        public event Action OnOpenAnswerView;
        public event Action OnRatingView;

        /// <summary>
        /// The commands only raise events; moving, cancelling and sending are left to the
        /// subscriber.
        /// </summary>
        public SimpleCommand NextCommand => new(() => OnNext?.Invoke());
        public SimpleCommand PreviousCommand => new(() => OnPrevious?.Invoke());
        public SimpleCommand CancelCommand => new(() => OnCancel?.Invoke());
        public SimpleCommand SendCommand => new(() => OnSend?.Invoke());

        public string Question
        {
            get => _question;
            set => ChangeProperty(ref _question, value);
        }

        public string OpenAnswer
        {
            get => _openAnswer;
            set
            {
                // OnSomethingHasChanged fires after every set through this property, whatever the
                // value.
                ChangeProperty(ref _openAnswer, value);
                OnSomethingHasChanged?.Invoke();
            }
        }

        public ObservableCollection<InstantSurveyAnswerViewModel> Answers
        {
            get => _answers;
            set => ChangeProperty(ref _answers, value);
        }

        public bool SendButtonIsEnabled
        {
            get => _sendButtonIsEnabled;
            set => ChangeProperty(ref _sendButtonIsEnabled, value);
        }

        public bool PreviousButtonIsEnabled
        {
            get => _previousButtonIsEnabled;
            set => ChangeProperty(ref _previousButtonIsEnabled, value);
        }

        public bool NextButtonIsEnabled
        {
            get => _nextButtonIsEnabled;
            set => ChangeProperty(ref _nextButtonIsEnabled, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => ChangeProperty(ref _isLoading, value);
        }

        /// <summary>Shows a question with the answer already given to it (choice ids separated by commas, or the open text).</summary>
        public void ShowQuestion(SurveyGetQuestion question, string answer)
        {
            _surveyType = question.SurveyType;
            Question = question.Question;
            // An answer of "3,7" gives the entries "3" and "7"; null or "" gives none, and
            // RemoveEmptyEntries drops the empty piece of ",7".
            var given = (answer ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries);

            if (_surveyType == SurveyType.MULTIPLE_CHOICE)
            {
                var answers = new ObservableCollection<InstantSurveyAnswerViewModel>();
                // A null choice list gives an empty page.
                foreach (var choice in question.Choices ?? new())
                {
                    // Selected is set before the handlers are attached, so restoring a saved
                    // answer raises no change event.
                    var answerViewModel = new InstantSurveyAnswerViewModel(choice) { Selected = given.Contains(choice.Id.ToString()) };
                    answerViewModel.OnSelected += _ => OnSomethingHasChanged?.Invoke();
                    answerViewModel.PropertyChanged += (_, e) =>
                    {
                        // OnSelected tells only of a selection; a cleared choice changes the answer too
                        if (e.PropertyName == nameof(InstantSurveyAnswerViewModel.Selected) && !answerViewModel.Selected)
                            OnSomethingHasChanged?.Invoke();
                    };
                    answers.Add(answerViewModel);
                }
                // The whole collection is replaced, so the choices of the previous question do not
                // carry over.
                Answers = answers;
                OnMultiChoiceView?.Invoke();
            }
            else
            {
                // Writing the field instead of the property shows the saved text without raising
                // OnSomethingHasChanged. Every type other than MULTIPLE_CHOICE takes this
                // open-text path.
                _openAnswer = answer;
                NotifyPropertyChanged(nameof(OpenAnswer));
                OnOpenAnswerView?.Invoke();
            }
        }

        /// <summary>The answer to the current question: the ids of the selected choices separated by commas, or the open text.</summary>
        public string GetAnswer()
        {
            // Choices with no Code are left out. Open text is trimmed, so "  yes " gives "yes" and
            // null gives an empty string.
            return _surveyType == SurveyType.MULTIPLE_CHOICE
                ? string.Join(",", Answers.Where(a => a.Selected && a.Code != null).Select(a => a.Code))
                : OpenAnswer?.Trim() ?? string.Empty;
        }
    }
}

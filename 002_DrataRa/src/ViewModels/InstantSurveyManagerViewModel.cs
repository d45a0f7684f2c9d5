/*
 * Runs a survey as a popup, one question at a time. It creates one blank answer per question, then
 * wires the popup view model's next, previous, cancel, change and send events to its own handlers,
 * which share the current question index and the answers list. Each move copies the view's answer
 * into the matching entry and refuses to leave an empty mandatory question. Sending needs every
 * mandatory question answered, splits multiple-choice answers into one entry per choice, posts the
 * list and closes the popup before reporting the outcome.
 */
using System.Collections.Generic;
using System.Linq;
using IxvaNia.V3;
using DrataRa.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.Services;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Views;

namespace DrataRa.ViewModels;

internal class InstantSurveyManagerViewModel : DesertViewModel
{
    private readonly InstantSurveyGetResponseV3 _survey;
    private int _actualSurveyIndex;
    private InstantSurveyViewModel vm;
    private List<SurveySendElement> answers;

    public InstantSurveyManagerViewModel(InstantSurveyGetResponseV3 survey)
    {
        _survey = survey;
        Load();
    }

    private void Load()
    {
        // A null survey, a null question list or an empty one shows nothing and leaves vm null.
        if (_survey is not { Questions: not null } || !_survey.Questions.Any())
        {
            return;
        }

        // Answers must exist before SetActualQuestion looks the first one up by question id.
        CreateAnswers();

        var surveyView = new InstantSurveyUserControl();

        vm = surveyView.DataContext as InstantSurveyViewModel;
        vm.OnNext += GoNextQuestion;
        vm.OnPrevious += GoPreviousQuestion;
        vm.OnCancel += CancelSurvey;
        vm.OnSomethingHasChanged += DetectedChanging;
        vm.OnSend += CloseAndSendSurvey;

        surveyView.DataContext = vm;

        // The first question is filled in before the popup is shown.
        _actualSurveyIndex = 0;
        SetActualQuestion();
        PopupUtility.ShowNewPopup(surveyView, PopupType.GENERAL_POPUP);
    }

    private void DetectedChanging()
    {
        if (vm != null)
        {
            // Runs on each edit in the view, so Send can turn on as soon as the last mandatory
            // answer is typed, without moving to another question.
            var actualQuestion = _survey.Questions[_actualSurveyIndex];
            var answer = answers.FirstOrDefault(a => a.QuestionId == actualQuestion.Id);
            if (answer != null)
            {
                answer.Text = vm.GetAnswer();
            }
            vm.SendButtonIsEnabled = SurveyIsComplete();
        }
    }

    private void CreateAnswers()
    {
        answers = new List<SurveySendElement>();
        // An empty string marks a question as unanswered, the same as null in SurveyIsComplete.
        _survey.Questions.ForEach(e => { answers.Add(new SurveySendElement(e.Id, string.Empty)); });
    }

    private void GoNextQuestion()
    {
        if (!SaveActualAnswer())
        {
            return;
        }

        // The index stays in range because SetActualQuestion turns Next off on the last question.
        _actualSurveyIndex++;

        SetActualQuestion();
    }

    private void GoPreviousQuestion()
    {
        // Going back from the first question does nothing, which keeps the index from dropping
        // below zero.
        if (_actualSurveyIndex == 0)
        {
            return;
        }

        // Going back also saves, so an empty mandatory question blocks backward moves too.
        if (!SaveActualAnswer())
        {
            return;
        }

        _actualSurveyIndex--;

        SetActualQuestion();
    }

    private void SetActualQuestion()
    {
        var actualQuestion = _survey.Questions[_actualSurveyIndex];
        var userAnswers = answers.FirstOrDefault(a => a.QuestionId == actualQuestion.Id);

        vm?.ShowQuestion(actualQuestion, userAnswers?.Text);
        if (vm != null)
        {
            vm.PreviousButtonIsEnabled = _actualSurveyIndex > 0;
            vm.NextButtonIsEnabled = _actualSurveyIndex < _survey.Questions.Count - 1;
            // Send is refreshed here only on the last question, and on other questions only
            // through DetectedChanging.
            if (_actualSurveyIndex == _survey.Questions.Count - 1)
            {
                vm.SendButtonIsEnabled = SurveyIsComplete();
            }
        }
    }

    private bool SurveyIsComplete()
    {
        // Optional questions never block sending, and with no mandatory questions All returns
        // true, so the survey counts as complete at once.
        var mandatoryQuestions = _survey.Questions.Where(q => q.IsMandatory).ToList();
        var allMandatoryQuestionsAreAnswered = mandatoryQuestions.All(question =>
            answers.Any(a => a.QuestionId == question.Id && !string.IsNullOrEmpty(a.Text)));

        return allMandatoryQuestionsAreAnswered;
    }

    private bool SaveActualAnswer()
    {
        var actualQuestion = _survey.Questions[_actualSurveyIndex];

        var answer = answers.FirstOrDefault(a => a.QuestionId == actualQuestion.Id);
        if (answer != null && vm != null)
        {
            answer.Text = vm.GetAnswer();
        }

        if (actualQuestion.IsMandatory)
        {
            // A missing entry gives null here, which counts as empty and blocks the move.
            if (string.IsNullOrEmpty(answer?.Text))
            {
                ValneviaMessageBox.Instance.ShowWarningMessage(AppResources3.TheAnswerIsRequired);
                return false;
            }
        }

        return true;
    }

    private void CancelSurvey()
    {
        if (ValneviaMessageBox.Instance.AskForConfirmationDialog(AppResources3.AreYouSureToCloseSurvey))
        {
            PopupUtility.ClosePopup(false);
        }
    }

    private async void CloseAndSendSurvey()
    {
        if (!SurveyIsComplete())
        {
            ValneviaMessageBox.Instance.ShowWarningMessage(AppResources3.BeforeSendSurveyAnswerAllQuestions);
            return;
        }

        if (vm != null)
        {
            vm.IsLoading = true;
        }

        // This rewrites the answers list in place after the check and before sending: for question
        // 5, the text "a,b" becomes two entries, (5, "a") and (5, "b").
        CheckQuestionForMultipleAnswers();

        IOutcomeService _outcomeService = DrataRaDependencyInjector.Instance.Resolve<IOutcomeService>();

        var response = await DrataRaWebApiService.Instance.SendInstantSurvey(answers);

        // The popup closes whether or not the request reported an error.
        PopupUtility.ClosePopup(false);

        if (string.IsNullOrEmpty(response.Error))
        {
            _outcomeService.ShowSuccess(AppResources3.InstantSurvey, AppResources3.DataCorrectlySent);
        }
        else
        {
            _outcomeService.ShowFailure(AppResources3.InstantSurvey,
                AppResources2.WebServerInternalError + ": " + response.Error);
        }
    }

    private void CheckQuestionForMultipleAnswers()
    {
        _survey.Questions.Where(q => q.SurveyType == SurveyType.MULTIPLE_CHOICE).ToList().ForEach(question =>
        {
            var answer = answers.FirstOrDefault(a => a.QuestionId == question.Id);
            if (answer != null)
            {
                answers.Remove(answer);
                // An empty text splits into one empty item, so the question still sends one entry.
                answer.Text.Split(",").ToList().ForEach(item =>
                {
                    var _answer = new SurveySendElement(answer.QuestionId, item);
                    answers.Add(_answer);
                });
            }
        });
    }
}

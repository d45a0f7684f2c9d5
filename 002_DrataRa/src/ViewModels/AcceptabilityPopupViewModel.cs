/*
 * Builds the content of a trial acceptability popup. InitializeValues turns a trial's
 * acceptability statuses and quality messages into a headline text and colour, optional FVC and
 * FEV1 rows, and a list of message items. An ATS 2015, unknown or missing standard shows only the
 * trial-level status and plain messages. ATS 2019 adds per-parameter rows for FVC trials and pairs
 * each message with an instruction. Pressing Escape, received as a key-down event, closes the
 * popup through the same command the close button uses, which calls the popup service.
 */
using BradeRio;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DrataRa.Enums;
using DrataRa.Interfaces.Views;
using DrataRa.Properties;

namespace DrataRa.ViewModels
{
    public class AcceptabilityPopupViewModel : DesertViewModel
    {
        #region Private members
        /// <summary>
        /// Used only by ClosePopupCommand to dismiss the popup.
        /// </summary>
        private readonly IPopupService _popupService;
        private SimpleCommand _closePopupCommand;
        /// <summary>
        /// Filled by InitializeValues, and each call appends to what is already there without
        /// clearing it.
        /// </summary>
        public ObservableCollection<AcceptabilityPopupListItemViewModel> ListItems { get; } = new ObservableCollection<AcceptabilityPopupListItemViewModel>();
        #endregion

        #region constructors
        /// <summary>
        /// Subscribes only to KEY_DOWN, which is why OnEventChanged can treat its parameter as key
        /// event data.
        /// </summary>
        public AcceptabilityPopupViewModel(IPopupService popupService) : base(DesertEvent.KEY_DOWN)
        {
            _popupService = popupService;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Both arrays are enumerated without null checks, so callers pass empty arrays when there
        /// are no messages. A standard that matches neither branch leaves every property unset and
        /// adds no items.
        /// </summary>
        public void InitializeValues(AtsStandard? atsStandard, AcceptabilityStatus? trialAcceptability, AcceptabilityStatus? fvcAcceptability, AcceptabilityStatus? fev1Acceptability, QualityMessage[] qualityMessages, QualityInstruction[] qualityInstructions, TrialTypeCode trialTypeCode)
        {
            // Null and Unknown fall back to the 2015 rules: one trial-level status, FVC and FEV1
            // rows hidden, and qualityInstructions ignored.
            if (atsStandard == null || atsStandard == AtsStandard.Unknown || atsStandard == AtsStandard.ATS_2015)
            {
                (var trialText, var trialColor) = GetAts2015TrialAcceptability(trialAcceptability);
                TrialAcceptabilityText = trialText;
                TrialAcceptabilityColor = trialColor;
                IsFvcAcceptabilityVisible = false;
                IsFev1AcceptabilityVisible = false;
                foreach (var qualityMessage in qualityMessages)
                {
                    // Built with the one-argument constructor, so the instruction is null and
                    // IsInstructionVisible is false.
                    var listItem = new AcceptabilityPopupListItemViewModel(qualityMessage.ToCustomString());
                    ListItems.Add(listItem);
                }
            }
            else if (atsStandard == AtsStandard.ATS_2019)
            {
                // Only FVC trials get the combined 2019 headline from the FVC and FEV1 statuses.
                // Other trial types keep the 2015 rule based on trialAcceptability.
                var isFvcTrial = trialTypeCode == TrialTypeCode.FVC;
                (var trialText, var trialColor) = isFvcTrial
                    ? GetAts2019TrialAcceptability(fvcAcceptability, fev1Acceptability)
                    : GetAts2015TrialAcceptability(trialAcceptability);
                TrialAcceptabilityText = trialText;
                TrialAcceptabilityColor = trialColor;
                IsFvcAcceptabilityVisible = isFvcTrial;
                IsFev1AcceptabilityVisible = isFvcTrial;
                (var fvcParameterText, var fvcParameterColor) = GetParameterAcceptability(fvcAcceptability);
                FvcAcceptabilityText = fvcParameterText;
                FvcAcceptabilityColor = fvcParameterColor;
                (var fev1ParameterText, var fev1ParameterColor) = GetParameterAcceptability(fev1Acceptability);
                Fev1AcceptabilityText = fev1ParameterText;
                Fev1AcceptabilityColor = fev1ParameterColor;
                // Messages and instructions are paired by index up to the longer array. For
                // example, 3 messages and 1 instruction give 3 items, with only the first showing
                // an instruction; 1 message and 2 instructions give a second item with empty text.
                var numberOfElements = Math.Max(qualityMessages.Length, qualityInstructions.Length);
                for (var i = 0; i < numberOfElements; ++i)
                {
                    var qualityMessageText = i < qualityMessages.Length ? qualityMessages[i].ToCustomString() : null;
                    var qualityMessageInstruction = i < qualityInstructions.Length ? qualityInstructions[i].ToCustomString() : null;
                    if (qualityMessageText == null)
                    {
                        qualityMessageText = string.Empty;
                    }
                    var listItem = new AcceptabilityPopupListItemViewModel(qualityMessageText, qualityMessageInstruction ?? string.Empty);
                    ListItems.Add(listItem);
                }
            }
        }
        #endregion

        #region Public members
        public string TrialAcceptabilityText { get; private set; }

        public AcceptabilityPopupColor TrialAcceptabilityColor { get; private set; }

        public bool IsFvcAcceptabilityVisible { get; private set; }

        public string FvcAcceptabilityText { get; private set; }

        public AcceptabilityPopupColor FvcAcceptabilityColor { get; private set; }

        public bool IsFev1AcceptabilityVisible { get; private set; }
        public string Fev1AcceptabilityText { get; private set; }

        public AcceptabilityPopupColor Fev1AcceptabilityColor { get; private set; }
        #endregion

        #region commands

        /// <summary>
        /// Created on first access and then reused, so the button binding and the Escape key run
        /// the same instance.
        /// </summary>
        public SimpleCommand ClosePopupCommand
        {
            get
            {
                return _closePopupCommand ?? (_closePopupCommand = new SimpleCommand(() =>
                {
                    _popupService.ClosePopup(false);
                }));
            }
        }

        #endregion

        #region Override methods

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);
            // The cast expects KEY_DOWN to carry KeyEventArgs. Any key other than Escape is
            // ignored.
            if (appEvent == DesertEvent.KEY_DOWN && (((KeyEventArgs)parameter).Key == Key.Escape))
            {
                ClosePopupCommand.Execute(null);
                return;
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Null and NotApplicable read as unknown. Any status other than Acceptable, including a
        /// usable but not acceptable one, is shown as not acceptable in red.
        /// </summary>
        private (string, AcceptabilityPopupColor) GetAts2015TrialAcceptability(AcceptabilityStatus? trialAcceptability)
        {
            if (!trialAcceptability.HasValue)
                return (AppResources3.TrialAcceptabilityUnknown, AcceptabilityPopupColor.RED);
            switch (trialAcceptability.Value)
            {
                case AcceptabilityStatus.NotApplicable:
                    return (AppResources3.TrialAcceptabilityUnknown, AcceptabilityPopupColor.RED);
                case AcceptabilityStatus.Acceptable:
                    return (AppResources3.TrialAcceptabilityAcceptable, AcceptabilityPopupColor.GREEN);
                default:
                    return (AppResources3.TrialAcceptabilityNotAcceptable, AcceptabilityPopupColor.RED);
            }
        }

        /// <summary>
        /// Checks run in order. A missing or NotApplicable value on either side gives unknown, and
        /// both Acceptable gives acceptable. Either side NotAcceptable or NotAcceptableAndNotUsable
        /// gives not acceptable. Anything left, such as FVC Acceptable with FEV1
        /// NotAcceptableAndUsable, gives usable in orange.
        /// </summary>
        private (string, AcceptabilityPopupColor) GetAts2019TrialAcceptability(AcceptabilityStatus? fvcAcceptability, AcceptabilityStatus? fev1Acceptability)
        {
            if (fvcAcceptability == AcceptabilityStatus.NotApplicable || fev1Acceptability == AcceptabilityStatus.NotApplicable
                || fvcAcceptability == null || fev1Acceptability == null)
                return (AppResources3.TrialAcceptabilityUnknown, AcceptabilityPopupColor.RED);
            if (fvcAcceptability == AcceptabilityStatus.Acceptable && fev1Acceptability == AcceptabilityStatus.Acceptable)
                return (AppResources3.TrialAcceptabilityAcceptable, AcceptabilityPopupColor.GREEN);
            if (fvcAcceptability == AcceptabilityStatus.NotAcceptableAndNotUsable || fvcAcceptability == AcceptabilityStatus.NotAcceptable
                || fev1Acceptability == AcceptabilityStatus.NotAcceptableAndNotUsable || fev1Acceptability == AcceptabilityStatus.NotAcceptable)
                return (AppResources3.TrialAcceptabilityNotAcceptable, AcceptabilityPopupColor.RED);
            else
                return (AppResources3.TrialAcceptabilityUsable, AcceptabilityPopupColor.ORANGE);
        }

        /// <summary>
        /// Maps one parameter status to a text and colour. NotApplicable, null and any status not
        /// listed fall through to unknown in red.
        /// </summary>
        private (string, AcceptabilityPopupColor) GetParameterAcceptability(AcceptabilityStatus? acceptabilityStatus)
        {
            if (acceptabilityStatus.HasValue)
            {
                switch (acceptabilityStatus.Value)
                {
                    case AcceptabilityStatus.Acceptable:
                        return (AppResources3.ParameterAcceptabilityAcceptable, AcceptabilityPopupColor.GREEN);
                    case AcceptabilityStatus.NotAcceptableAndNotUsable:
                    case AcceptabilityStatus.NotAcceptable:
                        return (AppResources3.ParameterAcceptabilityNotAcceptable, AcceptabilityPopupColor.RED);
                    case AcceptabilityStatus.NotAcceptableAndUsable:
                        return (AppResources3.ParameterAcceptabilityUsable, AcceptabilityPopupColor.ORANGE);
                }
            }
            return (AppResources3.ParameterAcceptabilityUnknown, AcceptabilityPopupColor.RED);
        }


        #endregion
    }
}

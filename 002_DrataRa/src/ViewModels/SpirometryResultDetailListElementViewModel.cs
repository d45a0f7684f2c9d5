/*
 * Represents one row of a spirometry result list. It shows a session's formatted date and trial
 * type together with a PRE, POST or bronchial-challenge label and the matching colours. The
 * constructor maps the trial type to a display name and the pre/post code to the two flags, and it
 * rejects codes it does not know with ArgumentException. The label and the brushes are computed
 * from the flags, with bronchial challenge taking precedence over POST.
 */
using BradeRio;
using System;
using System.Windows.Media;
using DrataRa.Extensions;
using DrataRa.Views;

namespace DrataRa.ViewModels
{
    public class SpirometryResultDetailListElementViewModel : DesertViewModel<SessionSpiro>
    {
        /// <summary>
        /// Gets the session's date and time formatted for trials.
        /// </summary>
        public string Date { get; }
        /// <summary>
        /// Gets the string of the <see cref="TrialTypeCode"/>.
        /// </summary>
        public string TrialType { get; }

        private bool _isPost;
        public bool IsPost
        {
            get => _isPost;
            set
            {
                // Stores the value without a change notice for IsPost itself. It only notifies the
                // computed label and brushes that depend on it.
                _isPost = value;
                NotifyPropertyChanged(nameof(CompleteTrialType));
                NotifyPropertyChanged(nameof(BackgroundBrush));
                NotifyPropertyChanged(nameof(ForegroundBrush));
            }
        }
        private bool _isBronchoChall;
        public bool IsBronchoChall
        {
            get => _isBronchoChall;
            set
            {
                _isBronchoChall = value;
                NotifyPropertyChanged(nameof(CompleteTrialType));
                NotifyPropertyChanged(nameof(BackgroundBrush));
                NotifyPropertyChanged(nameof(ForegroundBrush));
            }
        }

        /// <summary>
        /// Bronchial challenge wins over POST. For example, an FVC row with both flags true shows
        /// the FVC name plus " BC", and a row with neither flag shows " PRE".
        /// </summary>
        public string CompleteTrialType => $"{TrialType} {(IsBronchoChall ? "BC" : IsPost ? "POST" : "PRE")}";


        public Brush BackgroundBrush
        {
            get
            {
                // Uses the same precedence as CompleteTrialType: challenge, then POST, then PRE.
                if (IsBronchoChall) return ResourcesUtility.DarkGreenAcceptabilityBrush10;
                else if (IsPost) return ResourcesUtility.SecondaryBrush10;
                else return ResourcesUtility.PrimaryBrush10;
            }
        }

        public Brush ForegroundBrush
        {
            get
            {
                if (IsBronchoChall) return ResourcesUtility.DarkGreenAcceptabilityBrush;
                else if (IsPost) return ResourcesUtility.SecondaryBrush;
                else return ResourcesUtility.PrimaryBrush;
            }
        }

        public SpirometryResultDetailListElementViewModel(SessionSpiro session, TrialTypeCode trialType, PrePostTrialCode prePostTrialCode) : base(session)
        {
            DateTime date = session.DateAndTime;
            Date = date.ToTrialFormat();
            // Only FVC, VC and MVV are accepted. VC is shown with the SVC parameter name, and any
            // other trial type throws ArgumentException.
            TrialType = trialType switch
            {
                TrialTypeCode.FVC => ParameterEnumExtension.ToCustomString(ParameterCode.FVC),
                TrialTypeCode.VC => BradeRio.Properties.resParameters.SVC,
                TrialTypeCode.MVV => ParameterEnumExtension.ToCustomString(ParameterCode.MVV),
                _ => throw new ArgumentException("Only spirometry trial types are allowed!"),
            };

            switch (prePostTrialCode)
            {
                case PrePostTrialCode.Post:
                    IsPost = true;
                    IsBronchoChall = false;
                    break;
                case PrePostTrialCode.Pre:
                    IsPost = false;
                    IsBronchoChall = false;
                    break;
                // A bronchial-challenge row has IsPost cleared. An unlisted code throws, so every
                // constructed row has at most one flag set.
                case PrePostTrialCode.BRCH:
                    IsBronchoChall = true;
                    IsPost = false;
                    break;
                default:
                    throw new ArgumentException("Error with PrePostTrialCode");
            }
        }
    }
}

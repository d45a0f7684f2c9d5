/*
 * Edits the side details of one spirometry session in a pop-up: technician, doctor, barometric
 * pressure and patient position. It also shows read-only calibration and repeatability hints. The
 * constructor copies values from the session into bindable properties and then clears _isModified.
 * After that, any setter call marks the form as edited. PerformClosing writes the edited values
 * back to the session and saves them through the spirometry unit of work only when something
 * changed, and it always closes the pop-up. The hint brushes and the POST visibility are computed
 * on each read, so they are notified once, explicitly, at the end of construction.
 */
using BradeRio;
using BradeRio.Properties;
using System;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media;
using DrataRa.Helpers;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.UnitsOfWork;
using DrataRa.Views;

namespace DrataRa.ViewModels
{
    public class OtherInfoPopupViewModel : DesertViewModel<SessionSpiro>
    {
        #region Properties

        /// <summary>
        /// Set by every editable setter, even when the new value equals the old one. PerformClosing
        /// uses it to decide whether to save.
        /// </summary>
        private bool _isModified;

        public XmlLanguage CurrentXmlLanguage => CultureConfiguration.GetXmlLanguageFromCurrentLanguage();

        /// <summary>
        /// No calibration date selects the highlighted brush. A date selects white.
        /// </summary>
        public Brush CalibrationHintBackgroundBrush => GetReadonlyTextBoxBackground(!LastCalibrationCheck.HasValue);
        public Brush RepeatabilityPreHintBackgroundBrush => GetReadonlyTextBoxBackground(string.IsNullOrEmpty(RepeatabilityPre));
        public Brush RepeatabilityPostHintBackgroundBrush => GetReadonlyTextBoxBackground(string.IsNullOrEmpty(RepeatabilityPost));
        public string RepeatabilityPreHint => AppResources1.Repeatability + " PRE";
        public string RepeatabilityPostHint => AppResources1.Repeatability + " POST";
        /// <summary>
        /// True when any undeleted trial of the session is a POST trial. It is recomputed on every
        /// read.
        /// </summary>
        public bool IsRepeatabilityPostVisible => Model.GetUndeletedTrials().Cast<TrialSpiro>().Any(t => t.PrePostTrial == PrePostTrialCode.Post);

        public string Technician
        {
            get => _technician;
            set
            {
                ChangeProperty(ref _technician, value, nameof(Technician));
                _isModified = true;
            }
        }
        private string _technician;

        public string Doctor
        {
            get => _doctor;
            set
            {
                ChangeProperty(ref _doctor, value, nameof(Doctor));
                _isModified = true;
            }
        }
        private string _doctor;

        public string BarometricPressureMmhg
        {
            get => _barometricPressureMmhg;
            set
            {
                ChangeProperty(ref _barometricPressureMmhg, value, nameof(BarometricPressureMmhg));
                _isModified = true;
            }
        }
        private string _barometricPressureMmhg;

        public DateTime? LastCalibrationCheck { get; private set; }

        public string RepeatabilityPre { get; private set; }

        public string RepeatabilityPost { get; private set; }

        public bool IsStandingChecked
        {
            get => _isStandingIsChecked;
            set
            {
                ChangeProperty(ref _isStandingIsChecked, value, nameof(IsStandingChecked));
                _isModified = true;
            }
        }
        private bool _isStandingIsChecked;

        public bool IsSittingChecked
        {
            get => _isSittingChecked;
            set
            {
                ChangeProperty(ref _isSittingChecked, value, nameof(IsSittingChecked));
                _isModified = true;
            }
        }
        private bool _isSittingChecked;

        public bool IsNotSpecifiedChecked
        {
            get => _isNotSpecifiedChecked;
            set
            {
                ChangeProperty(ref _isNotSpecifiedChecked, value, nameof(IsNotSpecifiedChecked));
                _isModified = true;
            }
        }
        private bool _isNotSpecifiedChecked;

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OtherInfoPopupViewModel"/> class.
        /// </summary>
        /// <param name="session">The session to be edited.</param>
        public OtherInfoPopupViewModel(SessionSpiro session) : base(session)
        {
            // Empty or null names become string.Empty for display. PerformClosing turns empty
            // strings back into null on the model.
            Technician = string.IsNullOrEmpty(session.Technician) ? string.Empty : session.Technician;
            Doctor = string.IsNullOrEmpty(session.Doctor) ? string.Empty : session.Doctor;
            BarometricPressureMmhg = session.BarometricPressureMmhg.ToString();
            // Reads the calibration date from the last trial in the session's trial list. Last()
            // throws if there are no trials, and a last trial that is not a TrialSpiro gives null.
            LastCalibrationCheck = (session.Trials.Last() as TrialSpiro)?.LastCalibrationCheck;
            RepeatabilityPre = GetRepeatabilityString(session.SpirometryDetails, false);
            RepeatabilityPost = GetRepeatabilityString(session.SpirometryDetails, true);
            var position = session.PatientDetails.Position;
            IsStandingChecked = position == PatientPosition.Standing;
            IsSittingChecked = position == PatientPosition.Sitting;
            IsNotSpecifiedChecked = position == PatientPosition.Not_Specified;
            // These properties are computed and raise no notification of their own, so the view is
            // told about them once the backing values are set.
            NotifyPropertyChanged(nameof(CalibrationHintBackgroundBrush));
            NotifyPropertyChanged(nameof(RepeatabilityPreHintBackgroundBrush));
            NotifyPropertyChanged(nameof(RepeatabilityPostHintBackgroundBrush));
            NotifyPropertyChanged(nameof(IsRepeatabilityPostVisible));
            // The setters above set _isModified while the form was being filled, so it is reset
            // here. Only later edits by the user count.
            _isModified = false;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Saves the edited values to the session when they were modified and closes the pop-up.
        /// </summary>
        public void PerformClosing()
        {
            if (_isModified)
            {
                // Text that does not parse as a double leaves the session's existing pressure
                // untouched. For example, "abc" is ignored, while "760" stores 760.
                bool isPressureParsed = double.TryParse(BarometricPressureMmhg, out double barometric_pressure_mmhg);
                Model.Technician = string.IsNullOrEmpty(Technician) ? null : Technician;
                Model.Doctor = string.IsNullOrEmpty(Doctor) ? null : Doctor;
                if (isPressureParsed)
                {
                    Model.BarometricPressureMmhg = barometric_pressure_mmhg;
                }
                // The checks run in order, so if more than one box were set, the last true one
                // wins. If none is set, the stored position stays as it was.
                if (IsStandingChecked)
                {
                    Model.PatientDetails.Position = PatientPosition.Standing;
                }
                if (IsSittingChecked)
                {
                    Model.PatientDetails.Position = PatientPosition.Sitting;
                }
                if (IsNotSpecifiedChecked)
                {
                    Model.PatientDetails.Position = PatientPosition.Not_Specified;
                }
                // Saving happens only on the modified path. An unchanged form just closes.
                SpirometryUnitOfWorkInstanceManager.Instance.SaveEntity(Model);
            }
            PopupUtility.ClosePopup();
        }

        /// <summary>
        /// The parameter is true when the hinted value is missing. True gives FirstSystemBrush, and
        /// false gives WhiteBrush.
        /// </summary>
        private Brush GetReadonlyTextBoxBackground(bool isModified)
        {
            return isModified ? ResourcesUtility.FirstSystemBrush : ResourcesUtility.WhiteBrush;
        }

        /// <summary>
        /// Joins the names of parameters whose PRE or POST repeatability flag is exactly true;
        /// false and null are both skipped. Say the FVC and PEF flags are true and the others are
        /// not. The string builds up as FVC name + ", " + PEF name + ", ". The last two characters
        /// are then cut, leaving the two names separated by ", ". With no true flags the result is
        /// a single space, never null or empty.
        /// </summary>
        private string GetRepeatabilityString(SpirometryDetails spirometryDetails, bool isPost)
        {
            static string GetParameterRepeatabilityString(bool? repeatability, string parameterName) => repeatability != true ? "" : parameterName + ", ";
            string str = string.Empty;
            if (isPost)
            {
                str += GetParameterRepeatabilityString(spirometryDetails.FvcPostRepeatability, resParameters.FVC);
                str += GetParameterRepeatabilityString(spirometryDetails.Fev1PostRepeatability, resParameters.FEV1);
                str += GetParameterRepeatabilityString(spirometryDetails.VcPostRepeatability, resParameters.VC);
                str += GetParameterRepeatabilityString(spirometryDetails.PefPostRepeatability, resParameters.PEF);
            }
            else
            {
                str += GetParameterRepeatabilityString(spirometryDetails.FvcPreRepeatability, resParameters.FVC);
                str += GetParameterRepeatabilityString(spirometryDetails.Fev1PreRepeatability, resParameters.FEV1);
                str += GetParameterRepeatabilityString(spirometryDetails.VcPreRepeatability, resParameters.VC);
                str += GetParameterRepeatabilityString(spirometryDetails.PefPreRepeatability, resParameters.PEF);
            }

            str = string.IsNullOrEmpty(str) ? " " : str.Remove(str.Length - 2);

            return str;
        }

        #endregion Methods
    }
}

/*
 * Popup for customizing the parameter table of a session, choosing the table view model by trial
 * type.
 */
using BradeRio;
using System;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for ParameterCustomizationPopup.xaml
    /// </summary>
    public partial class ParameterCustomizationPopup : DesertUserControl
    {
        /// <summary>
        /// ParameterCustomizationPopup popup c-tor.
        /// </summary>
        public ParameterCustomizationPopup(TrialTypeCode trialTypeCode, Session session)
        {
            InitializeComponent();

            // FVC gets the FVC table view model and VC the SVC one; any other trial type throws
            // ArgumentException after InitializeComponent has already run, so no popup is built
            // for it.
            switch (trialTypeCode)
            {
                case TrialTypeCode.FVC:
                    DataContext = new FvcCustomizeTableViewModel(trialTypeCode, session);
                    break;
                case TrialTypeCode.VC:
                    DataContext = new SvcCustomizeTableViewModel(trialTypeCode, session);
                    break;
                default:
                    throw new ArgumentException("Only FVC and VC session types are allowed");
            }
        }
    }
}

/*
 * Selects the Oxi6MWTSleep table for printing and hides the customisable parameters list; all
 * other behaviour comes from PrintCustomizerViewModel.
 */
using DocumentFormat.OpenXml.Wordprocessing;
using BradeRio;
using System.Windows.Controls;
using System.Windows;
using DrataRa.Enums;
using DrataRa.SqliteExtensions;
using System.Printing;


namespace DrataRa.ViewModels
{
    public class PrintOxi6MWTSleepCustomizerViewModel : PrintCustomizerViewModel
    {
        public PrintOxi6MWTSleepCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
        {
        }

        /// <summary>
        /// Same value for every instance, independent of the trialType argument.
        /// </summary>
        public override ParameterTableEnum ParameterTableEnum { get { return ParameterTableEnum.Oxi6MWTSleep; } }

        /// <summary>
        /// Constant false, so the list stays hidden for every session.
        /// </summary>
        public override bool IsCustomizableParametersListVisible { get { return false; } }
    }
}

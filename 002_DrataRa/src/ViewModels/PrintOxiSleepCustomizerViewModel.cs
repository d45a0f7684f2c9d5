/*
 * Pins the printed table to OxiSleep and keeps the customisable parameters list hidden, passing
 * the constructor arguments straight to PrintCustomizerViewModel.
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
    public class PrintOxiSleepCustomizerViewModel : PrintCustomizerViewModel
    {
        public PrintOxiSleepCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
        {
        }

        public override ParameterTableEnum ParameterTableEnum { get { return ParameterTableEnum.OxiSleep; } }

        /// <summary>
        /// Constant false, so neither the trial type nor the session passed in can make the list
        /// appear.
        /// </summary>
        public override bool IsCustomizableParametersListVisible { get { return false; } }
    }
}

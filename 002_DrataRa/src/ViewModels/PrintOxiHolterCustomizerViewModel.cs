/*
 * Reports the OxiHolter table and returns false for list visibility; both overrides ignore the
 * constructor input.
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
    public class PrintOxiHolterCustomizerViewModel : PrintCustomizerViewModel
    {
        /// <summary>
        /// Does no work of its own: trialType and session go to the base constructor as given.
        /// </summary>
        public PrintOxiHolterCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
        {
        }

        public override ParameterTableEnum ParameterTableEnum { get { return ParameterTableEnum.OxiHolter; } }

        public override bool IsCustomizableParametersListVisible { get { return false; } }
    }
}

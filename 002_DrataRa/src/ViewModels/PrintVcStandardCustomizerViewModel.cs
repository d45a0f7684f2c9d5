/*
 * Fixes the report table to VcByDailyMeanLocal and inherits everything else unchanged from
 * PrintCustomizerViewModel.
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
    public class PrintVcStandardCustomizerViewModel : PrintCustomizerViewModel
    {
        public PrintVcStandardCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
        {
        }

        /// <summary>
        /// Ignores the trial type and session given to the constructor; the visibility of the
        /// customisable list stays as the base class decides.
        /// </summary>
        public override ParameterTableEnum ParameterTableEnum { get { return ParameterTableEnum.VcByDailyMeanLocal; } }
    }
}

/*
 * Chooses the FvcSvcByInDayMax table for the printed report and otherwise inherits everything from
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
    public class PrintFvcSvcCustomizerViewModel : PrintCustomizerViewModel
    {
        public PrintFvcSvcCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
        {
        }

        /// <summary>
        /// Fixed regardless of the constructor input; list visibility is left to the base class.
        /// </summary>
        public override ParameterTableEnum ParameterTableEnum { get { return ParameterTableEnum.FvcSvcByInDayMax; } }
    }
}

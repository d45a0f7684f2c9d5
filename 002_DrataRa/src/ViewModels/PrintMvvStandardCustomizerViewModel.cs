/*
 * Sets the printed table to MvvByMaxLocal; construction and all other behaviour are inherited from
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
    public class PrintMvvStandardCustomizerViewModel : PrintCustomizerViewModel
    {
        public PrintMvvStandardCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
        {
        }

        /// <summary>
        /// Does not vary with trialType or session, and the customisable list keeps the base class
        /// visibility.
        /// </summary>
        public override ParameterTableEnum ParameterTableEnum { get { return ParameterTableEnum.MvvByMaxLocal; } }
    }
}

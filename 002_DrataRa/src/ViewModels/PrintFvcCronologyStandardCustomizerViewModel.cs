/*
 * Picks the FvcCronologyByMaxFeedLocal table for the printed report and leaves construction and
 * all other behaviour to PrintCustomizerViewModel.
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
    public class PrintFvcCronologyStandardCustomizerViewModel : PrintCustomizerViewModel
    {
        public PrintFvcCronologyStandardCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
        {
        }

        /// <summary>
        /// Constant for every instance; this class does not override list visibility, so the base
        /// class value applies.
        /// </summary>
        public override ParameterTableEnum ParameterTableEnum { get { return ParameterTableEnum.FvcCronologyByMaxFeedLocal; } }
    }
}

/*
 * Selects the BronchialProvocationInLast24Hours table for printing and hides the customisable
 * parameters list; the constructor forwards its arguments unchanged.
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
    public class PrintFvcBronchoChallengeCustomizerViewModel : PrintCustomizerViewModel
    {
        public PrintFvcBronchoChallengeCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
        {
        }

        /// <summary>
        /// Fixed value, whatever trial type or session was passed to the constructor.
        /// </summary>
        public override ParameterTableEnum ParameterTableEnum { get { return ParameterTableEnum.BronchialProvocationInLast24Hours; } }

        /// <summary>
        /// Always false, so the list never shows on this screen.
        /// </summary>
        public override bool IsCustomizableParametersListVisible { get { return false; } }
    }
}

/*
 * Fixes the report table to OxiGeneric and forces the customisable parameters list hidden; the
 * constructor only forwards its arguments to the base class.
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
    public class PrintOxiGenericCustomizerViewModel : PrintCustomizerViewModel
    {
        public PrintOxiGenericCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
        {
        }

        public override ParameterTableEnum ParameterTableEnum { get { return ParameterTableEnum.OxiGeneric; } }

        /// <summary>
        /// Always false, whatever trial type or session was passed in.
        /// </summary>
        public override bool IsCustomizableParametersListVisible { get { return false; } }
    }
}

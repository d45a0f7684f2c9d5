/*
 * Orders the wizard's steps, each tagged with a Description attribute. None is -1, so FileFormat
 * is 0 and Final is 3.
 */
using System.ComponentModel;

namespace DrataRa.ViewModels
{
    public enum WizardStep
    {
        [Description("")]
        None = -1,
        [Description("TC_WIZ(Format)")]
        FileFormat,
        [Description("TC_WIZ (Patients & Trials)")]
        PatientsAndTrials,
        [Description("TC_WIZ (Parameters)")]
        Parameters,
        [Description("TC_WIZ2 (Export)")]
        Final
    }
}

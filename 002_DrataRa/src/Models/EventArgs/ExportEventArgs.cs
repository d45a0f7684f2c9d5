/*
 * Event data carrying export progress as a settable integer value.
 */
using System;

namespace DrataRa.Models.EventArgs;

public class ExportEventArgs : System.EventArgs
{
    public int ProgressValue { get; set; }

    public ExportEventArgs(int progressValue)
    {
        ProgressValue = progressValue;
    }
}

/*
 * A firmware list entry with a public title and subtitle, plus internal file name, bytes and local
 * flag.
 */
using DrataRa.ViewModels;

namespace DrataRa.Models.Device;

public class FirmwareData : ListElementViewModel
{
    public string Title { get; set; }

    public string Subtitle { get; set; }

    internal string FileName { get; set; }

    internal byte[] File { get; set; }

    internal bool IsLocal { get; set; }
}

using System.Collections.Generic;
using System.Linq;
using BradeRio;
using DrataRa.ViewModels;

namespace DrataRa.Models.Device;

/// <summary>A session read from a device archive, listed for the user to choose what to save (ArchiveSessionProfile fills it).</summary>
public class ArchiveSession : ListElementViewModel
{
    public DateTime DateAndTime { get; set; }

    public SessionType SessionType { get; set; }

    public List<Trial> Trials { get; set; } = new();

    public Patient Patient { get; set; }

    /// <summary>The session and all its trials are already in the database.</summary>
    public bool IsSaved => Id > 0 && Trials.All(t => t.Id > 0);
}

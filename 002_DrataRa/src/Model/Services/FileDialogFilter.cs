// A file-type filter of the open and save dialogs: its description and the extensions (without the dot) it lets through.
namespace DrataRa.Model.Services;

public class FileDialogFilter
{
    public FileDialogFilter(string description, params string[] fileExtensions)
    {
        Description = description;
        FileExtensions = fileExtensions;
    }

    public string Description { get; }
    public string[] FileExtensions { get; }
}

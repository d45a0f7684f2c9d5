// The file a user picked in an open or save dialog, with its bytes read on demand.
using System.IO;
namespace DrataRa.Model.Services;

public class FileDialogResult
{
    public FileDialogResult(string fullPath, string directory, string fileName, string extension)
    {
        FullPath = fullPath;
        Directory = directory;
        FileName = fileName;
        Extension = extension;
    }

    public string FullPath { get; set; }
    public string Directory { get; }
    public string FileName { get; }
    public string Extension { get; }

    public byte[] GetFileContent() => File.ReadAllBytes(FullPath);

    public Task<byte[]> GetFileContentAsync() => File.ReadAllBytesAsync(FullPath);
}

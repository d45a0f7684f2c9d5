/*
 * Provides file operations for HL7 work: reading lines, saving result text or a PDF stream, and
 * deleting a file.
 */
using System.IO;

namespace DrataRa.Services
{
    public interface IHL7FileService
    {
        string[] ReadHL7File(string filePath);
        void SaveResultsToFileSystem(string filePath, string resultsFileContent);
        void SavePdfToFileSystem(string filePath, Stream pdfContent);
        void DeleteFile(string filePath);
    }
}

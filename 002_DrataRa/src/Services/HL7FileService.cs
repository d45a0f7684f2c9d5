/*
 * Handles file-system access for HL7 exchange. It reads a patient file as lines, writes a results
 * text, copies a PDF stream to disk and deletes files while ignoring any error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DrataRa.Exceptions;
using DrataRa.Properties;

namespace DrataRa.Services
{
    public class HL7FileService : IHL7FileService
    {
        public string[] ReadHL7File(string filePath) 
        {
            if (!File.Exists(filePath))
            {
                // The message is formatted with the fixed name "Patient.HL7" and the path that was
                // looked up.
                throw new PatientNotFoundException(String.Format(AppResources2.HL7PatientNotFoundInFolderError, "Patient.HL7", filePath));
            }

            return File.ReadAllLines(filePath);
        }

        public void SaveResultsToFileSystem(string filePath, string resultsFileContent)
        {
            // WriteAllText creates the file or overwrites an existing one.
            File.WriteAllText(filePath, resultsFileContent);
        }

        public void SavePdfToFileSystem(string filePath, Stream pdfContent)
        {
            using (FileStream localFile = File.Create(filePath))
            {
                // Rewinding lets the whole PDF be written even if the caller has already read the
                // stream. The stream must therefore support seeking.
                pdfContent.Seek(0, SeekOrigin.Begin);
                pdfContent.CopyTo(localFile);
            }
        }

        public void DeleteFile(string filePath)
        {
            try
            {
                File.Delete(filePath);
            }
            catch { } // Does nothing; doesn't matter if it fails
        }
    }
}

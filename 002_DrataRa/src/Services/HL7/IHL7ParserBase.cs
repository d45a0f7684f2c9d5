/*
 * Parses patients from HL7 text, given either as message blocks or as lines.
 */
using BradeRio;
using System.Collections.Generic;

namespace DrataRa.Services.HL7
{
    public interface IHL7ParserBase
    {
        List<Patient> ParsePatients(string[] patientsBlocks);
        List<Patient> ParsePatientsFromHl7String(string[] hl7Lines);
    }
}

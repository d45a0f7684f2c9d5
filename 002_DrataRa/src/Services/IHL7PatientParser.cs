/*
 * Adds parsing of one patient from HL7 lines; the list parser repeats the base declaration.
 */
using BradeRio;
using System.Collections.Generic;
using DrataRa.Services.HL7;

namespace DrataRa.Services
{
    public interface IHL7PatientParser : IHL7ParserBase
    {
        Patient ParsePatientFromHl7String(string[] lines);
        List<Patient> ParsePatientsFromHl7String(string[] hl7Lines);
    }
}

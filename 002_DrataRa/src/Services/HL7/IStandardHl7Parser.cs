/*
 * Adds single-message parsing and redeclares block parsing from the base parser.
 */
using BradeRio;
using System.Collections.Generic;

namespace DrataRa.Services.HL7;

public interface IStandardHl7Parser : IHL7ParserBase
{
    Patient ParsePatient(string hl7Message);
    List<Patient> ParsePatients(string[] patientsBlocks);
}

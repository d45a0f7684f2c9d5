/*
 * Converts HL7 text into Patient objects using only PID segments. ParsePatientsFromHl7String
 * groups the lines into blocks, each starting at a PID line, and parses each block. A non-platinum
 * install parses only the first block. ParsePatients takes blocks as whole strings, splits them
 * into lines and parses every one of them. ParsePatientFromHl7String checks fixed field positions
 * and throws HL7ParsingException, tagged with an HL7ExceptionType, at the first invalid field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BradeRio;
using DrataRa.Exceptions;
using DrataRa.Services.HL7;

namespace DrataRa.Services
{
    public class HL7PatientParser : IHL7PatientParser, IHL7ParserBase
    {
        public List<Patient> ParsePatientsFromHl7String(string[] hl7Lines)
        {
            var patients = new List<Patient>();
            var patientsBlocks = new List<List<string>>();
            List<string> currentPatientBlock = null;

            // Lines before the first PID are dropped, because currentPatientBlock is still null.
            // Example: "MSH|..", "PID|a", "OBX|..", "PID|b" gives the blocks [PID|a, OBX|..] and
            // [PID|b].
            foreach (var line in hl7Lines)
            {
                if (line.StartsWith("PID|"))
                {
                    currentPatientBlock = new List<string>();
                    patientsBlocks.Add(currentPatientBlock);
                }

                if (currentPatientBlock != null)
                {
                    currentPatientBlock.Add(line);
                }
            }

            for (int i = 0; i < patientsBlocks.Count; i++)
            {
                // Without platinum, only block 0 is parsed and any further patients are silently
                // left out of the result.
                if (i > 0 && !VersionUtility.IsPlatinumVersion)
                {
                    break;
                }

                var patientBlock = patientsBlocks[i];
                patients.Add(ParsePatientFromHl7String(patientBlock.ToArray()));
            }

            return patients;
        }

        /// <summary>
        /// Every PID line writes into the same Patient, so when a block has several PID lines the
        /// last one's values win. Non-PID lines are ignored.
        /// </summary>
        public Patient ParsePatientFromHl7String(string[] lines)
        {
            var currentPatient = new Patient();
            var hasPatientLine = false;

            foreach (var line in lines)
            {
                if (string.IsNullOrEmpty(line))
                {
                    continue;
                }

                // StringSplitOptions.None keeps empty fields, so fields[n] stays at HL7 position
                // n, with the segment name at index 0.
                var fields = line.Split(new string[] { "|" }, StringSplitOptions.None);

                if (fields.Length == 0)
                {
                    continue;
                }

                var command = fields[0];

                if (command != "PID")
                {
                    continue;
                }

                // The highest index read below is 23, which is why at least 24 fields are
                // required.
                if (fields.Length < 24)
                {
                    throw new HL7ParsingException("HL7 patient file invalid: \"PID\" line must contain at least 24 elements separated by the pipe \"|\"", HL7ExceptionType.INVALID_PID_LINE_STRUCTURE);
                }

                hasPatientLine = true;

                // The field must be "^^^^" followed by at least one character. For example,
                // "^^^^A12" yields "A12".
                if (string.IsNullOrEmpty(fields[3]) || !fields[3].StartsWith("^^^^", StringComparison.Ordinal) || fields[3] == "^^^^")
                {
                    throw new HL7ParsingException("Patient ID field isn't properly formatted. Must start with ^^^^ and contain at least one character", HL7ExceptionType.INVALID_PATIENT_ID);
                }

                // InteroperabilityId and Code both receive the same identifier.
                currentPatient.InteroperabilityId = fields[3][4..];
                currentPatient.Code = fields[3][4..];
                // Exactly one ^ is allowed. "Doe^John" gives LastName "Doe" and FirstName "John",
                // while "Doe^John^Q" is rejected.
                var patientNameSurname = fields[5].Split("^", StringSplitOptions.None);

                if (patientNameSurname.Length != 2)
                {
                    throw new HL7ParsingException("Patient name and surname field isn't properly formatted. Must be separated by a single ^ character", HL7ExceptionType.INVALID_NAME_AND_SURNAME);
                }

                currentPatient.LastName = patientNameSurname[0];
                currentPatient.FirstName = patientNameSurname[1];

                // Expects YYYYMMDD. For example, "19800315" splits into year 1980, month 3 and day
                // 15.
                string birthDate = fields[7];

                if (birthDate.Length != 8)
                {
                    throw new HL7ParsingException("Patient birth date must be an 8-long string in the format YYYYMMDD.", HL7ExceptionType.INVALID_BIRTH_DATE);
                }

                if (!int.TryParse(birthDate.AsSpan(0, 4), out int year))
                {
                    throw new HL7ParsingException("Patient birth date's year isn't a proper integer number.", HL7ExceptionType.INVALID_BIRTH_DATE);
                }
                
                if (!int.TryParse(birthDate.AsSpan(4, 2), out int month))
                {
                    throw new HL7ParsingException("Patient birth date's month isn't a proper integer number.", HL7ExceptionType.INVALID_BIRTH_DATE);
                }
                
                if (!int.TryParse(birthDate.AsSpan(6, 2), out int day))
                {
                    throw new HL7ParsingException("Patient birth date's day isn't a proper integer number.", HL7ExceptionType.INVALID_BIRTH_DATE);
                }
                
                // The DateTime constructor rejects impossible dates such as month 13 or 30
                // February. That error is rethrown here as INVALID_BIRTH_DATE.
                try
                {
                    currentPatient.DateOfBirth = new DateTime(year, month, day);
                }
                catch (ArgumentOutOfRangeException)
                {
                    throw new HL7ParsingException("Patient birth date's day isn't a proper date representation.", HL7ExceptionType.INVALID_BIRTH_DATE);
                }

                // Only the exact uppercase strings "M" and "F" are accepted.
                currentPatient.Gender =
                    fields[8] == "M" ? GenderCode.Male :
                    fields[8] == "F" ? GenderCode.Female :
                    throw new HL7ParsingException("Patient's gender not recognized. Must be one between M or F.", HL7ExceptionType.INVALID_GENDER_CODE);

                currentPatient.Weight = ParseHeightOrWeightDouble(fields[19], nameof(Patient.Weight).ToLowerInvariant());

                // Field 22 must be an integer that EnumUtility<EthnicCode>.TryParse accepts as an
                // EthnicCode.
                if (!int.TryParse(fields[22], out int ethnicity))
                {
                    throw new HL7ParsingException("Patient ethnicity isn't a proper integer number.", HL7ExceptionType.INVALID_ETHNIC_CODE);
                }

                if (!BradeRio.Utilities.EnumUtility<EthnicCode>.TryParse(ethnicity, out var ethnicCodeValue))
                {
                    throw new HL7ParsingException("Patient ethnicity has an incorrect EthnicCode value.", HL7ExceptionType.INVALID_ETHNIC_CODE);
                }

                currentPatient.Ethnicity = ethnicCodeValue;

                currentPatient.Height = ParseHeightOrWeightDouble(fields[23], nameof(Patient.Height).ToLowerInvariant());
            }

            if (!hasPatientLine)
            {
                throw new HL7ParsingException("HL7 patient file invalid: does not contain a \"PID\" line", HL7ExceptionType.MISSING_PID_LINE);
            }

            return currentPatient;
        }

        /// <summary>
        /// Tries the invariant culture first, so "72.5" parses on any machine. It then falls back
        /// to the current culture, which lets "72,5" parse as 72.5 where the comma is the decimal
        /// separator.
        /// </summary>
        private double ParseHeightOrWeightDouble(string number, string fieldName)
        {
            var invariantCulture = CultureInfo.InvariantCulture;
            bool success = double.TryParse(number, NumberStyles.Float, invariantCulture, out double doubleValue);

            if (success)
            {
                return doubleValue;
            }

            success = double.TryParse(number, out doubleValue);

            if (success)
            {
                return doubleValue;
            }

            throw new HL7ParsingException($"Patient's {fieldName} is not a proper double number", HL7ExceptionType.INVALID_HEIGHT_OR_WEIGHT);
        }

        /// <summary>
        /// Each element is one patient's full text. RemoveEmptyEntries drops blank lines, and no
        /// platinum limit applies here.
        /// </summary>
        public List<Patient> ParsePatients(string[] patientsBlocks)
        {
            var patients = new List<Patient>();

            foreach (var patientsBlock in patientsBlocks)
            {
                var splittedByLines = patientsBlock.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                patients.Add(ParsePatientFromHl7String(splittedByLines));
            }

            return patients;
        }
    }
}

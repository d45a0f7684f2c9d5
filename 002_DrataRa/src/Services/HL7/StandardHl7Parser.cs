/*
 * Turns HL7 v2 text into Patient objects. Each block is split into line segments. PID, OBX and NTE
 * segments go to helpers that read pipe-separated fields by index and write into one shared
 * Patient, and other segments are ignored. ParsePatientsFromHl7String first cuts a joined message
 * into blocks that begin at PID segments. An exception in any segment makes that block's result
 * null, and the list methods drop those nulls.
 */
using BradeRio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using DrataRa.Shared;

namespace DrataRa.Services.HL7
{
    public class StandardHl7Parser : IStandardHl7Parser, IHL7ParserBase
    {
        /// <summary>
        /// A later segment of the same kind overwrites values set by an earlier one, so the last
        /// PID in the block wins.
        /// </summary>
        public Patient? ParsePatient(string hl7Message)
        {
            var patient = new Patient();

            // Basic manual parse — split into segments by line
            var lines = hl7Message.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var line in lines)
            {
                try
                {
                    if (line.StartsWith("PID"))
                    {
                        ParsePidSegment(line, patient);
                    }
                    else if (line.StartsWith("OBX"))
                    {
                        ParseObxSegment(line, patient);
                    }
                    else if (line.StartsWith("NTE"))
                    {
                        ParseNteSegment(line, patient);
                    }
                }
                catch (Exception)
                {
                    // One failing segment discards everything already parsed for this block.
                    return null;
                }
            }

            return patient;
        }

        /// <summary>
        /// Failed blocks are dropped, so the result can be shorter than the input and its indexes
        /// need not line up.
        /// </summary>
        public List<Patient> ParsePatients(string[] patientsBlocks)
        {
            return patientsBlocks
                .Select(ParsePatient)
                .OfType<Patient>()
                .ToList();
        }

        public List<Patient> ParsePatientsFromHl7String(string[] hl7Lines)
        {
            // Split HL7 text into per-patient blocks (PID segment starts each block)
            var blocks = string.Join(Environment.NewLine, hl7Lines)
                .Split(new[] { "\nPID", "\r\nPID" }, StringSplitOptions.RemoveEmptyEntries)
                .Skip(1)                          // first split is header (MSH), skip it
                .Select(block => "PID" + block)   // re-add PID prefix
                .ToArray();

            return blocks
                .Select(ParsePatient)
                .OfType<Patient>()
                .ToList();
        }

        // PID|SetID|ExternalID|...|LastName^FirstName||DOB|Gender|
        // Field indexes after split by '|':
        // [0]=PID [1]=SetID [2]=ExternalID [3]=? [4]=? [5]=LastName^FirstName [6]=? [7]=DOB [8]=Gender
        private static void ParsePidSegment(string pidLine, Patient patient)
        {
            // For "PID|1|X9|||Last^First|||M" this gives id X9, last name Last, first name First
            // and Male; any gender value other than exactly "M" becomes Female.
            var fields = pidLine.Split('|');

            // External ID — third field (index 2)
            if (fields.Length > 2)
                patient.InteroperabilityId = fields[2];

            // Last name^First name — sixth field (index 5)
            if (fields.Length > 5)
            {
                // A name without ^ sets only LastName and leaves FirstName as it was.
                var name = fields[5].Split('^');

                if (name.Length >= 1) patient.LastName = name[0];
                if (name.Length >= 2) patient.FirstName = name[1];
            }

            // DOB — eighth field (index 7) → "YYYYMMDD"
            if (fields.Length > 7 &&
                !string.IsNullOrEmpty(fields[7]) &&
                DateTime.TryParseExact(fields[7], "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out var dob))
            {
                // An empty or non-yyyyMMdd value leaves DateOfBirth unchanged.
                patient.DateOfBirth = dob;
            }

            // Gender — ninth field (index 8)
            if (fields.Length > 8)
                patient.Gender = fields[8] == "M" ? GenderCode.Male : GenderCode.Female;
        }

        // OBX|SetID|ValueType|ObservationIdentifier|...|Value
        // [0]=OBX [1]=SetID [2]=ValueType [3]=Identifier [4]=? [5]=Value
        private static void ParseObxSegment(string obxLine, Patient patient)
        {
            // For "OBX|1|NM|29463-7^Weight||72.5", fields[3] holds the identifier and fields[5]
            // the value, giving Weight 72.5.
            var fields = obxLine.Split('|');

            if (fields.Length <= 3) return;

            var identifier = fields[3];

            // Codes match anywhere in the identifier and names match case-insensitively; branches
            // run in order, so an identifier naming both height and weight counts as height.
            if (identifier.Contains("8302-2") ||
                identifier.ToUpper().Contains("HEIGHT"))
            {
                // Invariant culture keeps '.' as the decimal separator on any machine; text that
                // does not parse leaves the value unchanged.
                if (fields.Length > 5 &&
                    double.TryParse(fields[5], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var height))
                    patient.Height = height;
            }
            else if (identifier.Contains("29463-7") ||
                     identifier.ToUpper().Contains("WEIGHT"))
            {
                if (fields.Length > 5 &&
                    double.TryParse(fields[5], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var weight))
                    patient.Weight = weight;
            }
            else if (identifier.Contains("SPIRO_ETHNICITY"))
            {
                // Value is a coded element: "0^Eurasia^2.16..."
                var valueParts = fields.Length > 5 ? fields[5].Split('^') : Array.Empty<string>();

                // A bare code with no ^ component is ignored; the number is cast to EthnicCode
                // as-is.
                if (valueParts.Length > 1 &&
                    int.TryParse(valueParts[0], out var ethnicCode))
                    patient.Ethnicity = (EthnicCode)ethnicCode;
            }
            else if (identifier.Contains("72166-2"))
            {
                // Smoking status coded element: "449868002^Current smoker"
                var valueParts = fields.Length > 5 ? fields[5].Split('^') : Array.Empty<string>();

                // Needs at least two components; 8517006 maps to Former_Smoker and any code other
                // than 449868002, such as "123^Other", maps to Non_Smoker.
                if (valueParts.Length > 1)
                    patient.SmokingStatus = valueParts[0] switch
                    {
                        "449868002" => SmokingStatus.Smoker,
                        "8517006" => SmokingStatus.Former_Smoker,
                        _ => SmokingStatus.Non_Smoker
                    };
            }
        }

        private static void ParseNteSegment(string nteLine, Patient patient)
        {
            var fields = nteLine.Split('|');

            // fields[3] holds the note text, as in "NTE|1||text"; an empty note keeps any earlier
            // one.
            if (fields.Length > 3 && !string.IsNullOrEmpty(fields[3]))
                patient.AdditionalNotes = fields[3];
        }
    }
}

/*
 * Turns GDT text, which has one field per line, into an XProtocolPatient. ConvertToPatient reads
 * the content line by line and hands each nonempty line to GetPatientInfoFromSingleLine, which
 * fills a PatientData struct passed by ref. It then replaces missing strings with empty ones,
 * converts the date and numeric fields with the two helpers, and builds a Patient and
 * ImportProcedureNotes. The content is fixed at construction, so each call parses the same text
 * again.
 */
using ZalvaZa.Models;
using BradeRio;
using System;
using System.IO;
using System.Globalization;

namespace ZalvaZa.Services
{
    public class GDTImporter
    {
        /// <summary>
        /// Raw GDT text, set once by the constructor and read by every ConvertToPatient call.
        /// </summary>
        private readonly string _fileContent;

        public GDTImporter(string gdtFileContent)
        {
            _fileContent = gdtFileContent;
        }

        public XProtocolPatient ConvertToPatient()
        {
            StringReader sr = new StringReader(_fileContent);
            PatientData patientData = new PatientData();
            string line;
            // The null that ReadLine returns at end of input is skipped by the empty check and
            // then ends the loop. A field that appears on several lines is overwritten each time,
            // so its last occurrence wins.
            do
            {
                line = sr.ReadLine();
                if (!string.IsNullOrEmpty(line))
                {
                    GetPatientInfoFromSingleLine(line, ref patientData);
                }
            } while (line != null);

            sr.Close();

            // Null means no line carried that field; empty strings keep the matching Patient
            // properties non-null.
            patientData.PatNum ??= string.Empty;
            patientData.PatientLastName ??= string.Empty;
            patientData.PatientFirstName ??= string.Empty;
            patientData.PatientSex ??= string.Empty;

            // The birth date is passed even when null, because the helper puts today's date in its
            // place.
            DateTime patientDateOfBirth = ConvertStringDataToDateTime(patientData.PatientBirthDate);

            double patientHeight = (patientData.PatientHeight == null) ? 0 : ConvertStringDataToDouble(patientData.PatientHeight);
            double patientWeight = (patientData.PatientWeight == null) ? 0 : ConvertStringDataToDouble(patientData.PatientWeight);

            // Gender is Male only for the sex code "1"; any other value, including an empty one,
            // maps to Female.
            Patient patient = new Patient
            {
                InteroperabilityId = patientData.PatNum,
                LastName = patientData.PatientLastName,
                FirstName = patientData.PatientFirstName,
                DateOfBirth = patientDateOfBirth,
                Gender = patientData.PatientSex == "1" ? GenderCode.Male : GenderCode.Female,
                Height = patientHeight,
                Weight = patientWeight
            };

            // Ethnicity and Smoker were range-checked during parsing, so only values 1 to 24 and 1
            // to 2 reach these casts; when a field is absent, the Patient keeps its default.
            if (patientData.Ethnicity != null)
            {
                patient.Ethnicity = (EthnicCode)(patientData.Ethnicity.Value);
            }
            if (patientData.Smoker != null)
            {
                patient.SmokingStatus = (SmokingStatus)(patientData.Smoker.Value);
            }

            // SpecificProvider is Norav only when the Provider value equals the fixed constant
            // exactly, and None otherwise.
            var procedureNotes = new ImportProcedureNotes
            {
                SmokerFieldPresentInPatientRepresentation = patientData.Smoker != null,
                SpecificProvider = patientData.SpecificProvider == "1c6D8e+0EgfeDOEC/I3MdQ"
                    ? ProtocolSpecificProvider.Norav : ProtocolSpecificProvider.None
            };
            return new XProtocolPatient(patient, null, procedureNotes);
        }

        /// <summary>
        /// Each line is a three-character length, a four-character field id, then the data. For
        /// example, "0143101Smith" gives length "014", field "3101" and data "Smith", which is
        /// stored as the last name. Field ids not listed below are ignored.
        /// </summary>
        private void GetPatientInfoFromSingleLine(string sLine, ref PatientData patientData)
        {
            string recordLength = sLine.Substring(0, 3);
            string sField = sLine.Substring(3, 4);
            string sData = sLine.Substring(7);

            switch (sField)
            {
                case "8000":
                    patientData.DefinitionType = sData;
                    break;
                case "8100":
                    patientData.Device = sData;
                    break;
                case "9218":
                    patientData.GdtVer = sData;
                    break;
                case "3000":
                    patientData.PatNum = sData;
                    break;
                case "3101":
                    patientData.PatientLastName = sData;
                    break;
                case "3102":
                    patientData.PatientFirstName = sData;
                    break;
                case "3103":
                    patientData.PatientBirthDate = sData;
                    break;
                case "3110":
                    patientData.PatientSex = sData;
                    break;
                case "3622":
                    patientData.PatientHeight = sData;
                    break;
                case "3623":
                    patientData.PatientWeight = sData;
                    break;
                case "6200":
                    patientData.TestDate = sData;
                    break;
                case "6227":
                    // Field 6227 carries a Key=Value pair, and the length prefix selects which key
                    // is expected: "031" for EthnicOrigin and "025" for Smoker or Provider. Lines
                    // with other lengths are ignored.
                    switch (recordLength)
                    {
                        case "031":
                            {
                                string[] keyValue = sData.Split("=");
                                if (keyValue[0] == "EthnicOrigin" && int.TryParse(keyValue[1], out int ethnicity))
                                {
                                    // A value outside 1 to 24 leaves Ethnicity null, so the
                                    // Patient keeps its default.
                                    if (ethnicity > 0 && ethnicity <= 24)
                                    {
                                        patientData.Ethnicity = ethnicity;
                                    }
                                }
                                break;
                            }
                        case "025":
                            {
                                string[] keyValue = sData.Split("=");
                                if (keyValue.Length >= 2)
                                {
                                    if (keyValue[0] == "Smoker" && int.TryParse(keyValue[1], out int smoker))
                                    {
                                        if (smoker >= 1 && smoker <= 2)
                                        {
                                            patientData.Smoker = smoker;
                                        }
                                    }

                                    // Only the text between the first and second '=' is kept as
                                    // the provider.
                                    if (keyValue[0] == "Provider")
                                    {
                                        patientData.SpecificProvider = keyValue[1];
                                    }
                                }

                                break;
                            }
                    }

                    break;
            }
        }

        /// <summary>
        /// Expects ddMMyyyy. An empty or unparsable value is replaced by today's date, so the span
        /// parses below always see a valid eight-digit date. For example, "05031980" gives day 5,
        /// month 3 and year 1980.
        /// </summary>
        private DateTime ConvertStringDataToDateTime(string date)
        {
            if (string.IsNullOrWhiteSpace(date) || !DateTime.TryParseExact(date, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
            {
                date = DateTime.Now.ToString("ddMMyyyy");
            }

            if (!int.TryParse(date.AsSpan(0, 2), out int day))
            {
                day = 0;
            }

            if (!int.TryParse(date.AsSpan(2, 2), out int month))
            {
                month = 0;
            }

            if (!int.TryParse(date.AsSpan(4, 4), out int year))
            {
                year = 0;
            }

            return new DateTime(year, month, day);
        }

        /// <summary>
        /// Commas become dots before parsing, so "1,75" and "1.75" both yield 1.75; text that still
        /// fails to parse gives 0.
        /// </summary>
        private double ConvertStringDataToDouble(string value)
        {
            NumberFormatInfo numberFormat = new NumberFormatInfo { NumberDecimalSeparator = ".", NumberGroupSeparator = "," };
            value = value.Replace(',', '.');
            double number;
            if (!double.TryParse(value, NumberStyles.Any, numberFormat, out number))
            {
                number = 0d;
            }
            return number;
        }

        /// <summary>
        /// Holds the raw field text collected across lines, with the nullable ints recording
        /// whether a valid 6227 value was seen. Because this is a struct,
        /// GetPatientInfoFromSingleLine takes it by ref so that it updates the caller's copy.
        /// </summary>
        private struct PatientData
        {
            internal string DefinitionType;
            internal string Device;
            internal string GdtVer;
            internal string PatNum;
            internal string PatientLastName;
            internal string PatientFirstName;
            internal string PatientBirthDate;
            internal string PatientSex;
            internal string PatientHeight;
            internal string PatientWeight;
            internal string TestDate;
            internal int? Ethnicity;
            internal int? Smoker;
            internal string SpecificProvider;
        }
    }
}

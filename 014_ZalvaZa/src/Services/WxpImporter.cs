/*
 * Turns the text of an INI-style file into an XProtocolPatient. ConvertToPatient skips lines until
 * an [Identification] header, then passes each later non-empty trimmed line to
 * GetInfoPatientFromLine, which stores known key=value pairs in _dataPat. Name, id and birth date
 * are always converted. The XProtocolMode given to the constructor decides whether physical data
 * or the session date and time are also converted. Parse state lives in the fields, so
 * GetInfoPatientFromLine's results are only read after the whole source has been scanned.
 */
using BradeRio;
using ZalvaZa.Enums;
using System;
using System.Globalization;
using System.IO;
using BradeRio.Models;
using ZalvaZa.Models;

namespace ZalvaZa.Services;

public class WxpImporter
{
    /// <summary>
    /// Raw string values collected while parsing; they are converted only after the whole source
    /// has been read.
    /// </summary>
    private PatientIdentification _dataPat;
    private readonly string _fileSource;
    /// <summary>
    /// Set when a Smoke key is seen, so an absent field can be told apart from Smoke=0, since both
    /// map to Non_Smoker.
    /// </summary>
    private bool _smokerFieldPresent;
    private readonly XProtocolMode _xProtocolMode;

    public WxpImporter(string srvFileSource, XProtocolMode xProtocolMode)
    {
        _fileSource = srvFileSource;
        _xProtocolMode = xProtocolMode;
    }

    public XProtocolPatient ConvertToPatient()
    {
        var objReader = new StringReader(_fileSource);

        string line;
        var identificationHeaderReached = false;
        // Once the header is found, every later non-empty line is parsed, including lines of any
        // following section.
        while ((line = objReader.ReadLine()) != null)
        {
            // Trim removes only the line's outer whitespace, so the header match tolerates
            // indentation, but spaces around '=' still leave a key unrecognized.
            line = line.Trim();
            if (!string.IsNullOrEmpty(line))
            {
                if (!identificationHeaderReached)
                {
                    if (line.Equals("[Identification]", StringComparison.OrdinalIgnoreCase))
                        identificationHeaderReached = true;
                }
                else
                {
                    GetInfoPatientFromLine(line);
                }
            }
        }

        objReader.Close();

        var pat = new Patient
        {
            InteroperabilityId = _dataPat.Id,
            LastName = _dataPat.LastName,
            FirstName = _dataPat.FirstName
        };
        // BirthDate is read by position as a two-digit day, two-digit month and four-digit year
        // with any separators: 07/11/1985 gives 7 November 1985. A shorter or non-numeric value
        // throws.
        var day = int.Parse(_dataPat.BirthDate.Substring(0, 2));
        var month = int.Parse(_dataPat.BirthDate.Substring(3, 2));
        var year = int.Parse(_dataPat.BirthDate.Substring(6, 4));
        pat.DateOfBirth = new DateTime(year, month, day);

        var importProcedureNotes = new ImportProcedureNotes
        {
            SmokerFieldPresentInPatientRepresentation = _smokerFieldPresent,
            InteroperabilityProvider = _dataPat.InteroperabilityProvider,
            MainId = GetMainIdEnum(_dataPat.MainId),
            IdOperator = _dataPat.IdOperator,
            IdStudy = _dataPat.IdStudy

            // Data for performing tests
        };

        // PERFORM_TESTS returns no session date. READ_SESSION does not assign gender, smoking,
        // ethnicity, height or weight. Any other mode throws.
        switch (_xProtocolMode)
        {
            case XProtocolMode.PERFORM_TESTS:
                // Only 0 means male; any other value, a missing one included, gives Female.
                pat.Gender = _dataPat.Gender == "0" ? GenderCode.Male : GenderCode.Female;
                pat.SmokingStatus = GetSmokingStatus(_dataPat.Smoke);
                pat.Ethnicity = GetEthnicity(_dataPat.EthnicGroup);
                if (!string.IsNullOrEmpty(_dataPat.Height))
                {
                    // A decimal comma becomes a point before invariant parsing, so 172,5 and 172.5
                    // both give 172.5; an empty value leaves Height unassigned.
                    _dataPat.Height = _dataPat.Height.Replace(",", ".");
                    pat.Height = double.Parse(_dataPat.Height, CultureInfo.InvariantCulture);
                }

                if (!string.IsNullOrEmpty(_dataPat.Weight))
                {
                    _dataPat.Weight = _dataPat.Weight.Replace(",", ".");
                    pat.Weight = double.Parse(_dataPat.Weight, CultureInfo.InvariantCulture);
                }

                return new XProtocolPatient(pat, null, importProcedureNotes);

            case XProtocolMode.READ_SESSION:
                const string dateFormat = "dd/MM/yyyy";
                const string timeFormat = "g";
                // The date must match dd/MM/yyyy exactly, and the time uses the invariant general
                // TimeSpan format, such as 14:30:00. The two are added together, and a malformed
                // value throws.
                var date = DateTime.ParseExact(_dataPat.SessionDate, dateFormat, CultureInfo.InvariantCulture) +
                           TimeSpan.ParseExact(_dataPat.SessionTime, timeFormat, CultureInfo.InvariantCulture);
                return new XProtocolPatient(pat, date, importProcedureNotes);

            default:
                throw new IOException("Patient not found: missing header line [Identification] in file");
        }
    }

    #region Private methods

    private void GetInfoPatientFromLine(string sLine)
    {
        // A line must contain exactly one '='; values containing '=' and lines without one are
        // ignored. Keys match case-sensitively, and a repeated key overwrites the earlier value.
        var words = sLine.Split('=');
        if (words.Length == 2)
        {
            var sParamName = words[0];
            var sParamValue = words[1];
            switch (sParamName)
            {
                case "ID":
                    _dataPat.Id = sParamValue;
                    break;
                case "LastName":
                    _dataPat.LastName = sParamValue;
                    break;
                case "FirstName":
                    _dataPat.FirstName = sParamValue;
                    break;
                case "BirthDate":
                    _dataPat.BirthDate = sParamValue;
                    break;
                case "Gender":
                    _dataPat.Gender = sParamValue;
                    break;
                case "EthnicGroup":
                    _dataPat.EthnicGroup = sParamValue;
                    break;
                case "Height":
                    _dataPat.Height = sParamValue;
                    break;
                case "Weight":
                    _dataPat.Weight = sParamValue;
                    break;
                case "SessionDate":
                    _dataPat.SessionDate = sParamValue;
                    break;
                case "SessionTime":
                    _dataPat.SessionTime = sParamValue;
                    break;
                case "Smoke":
                    _dataPat.Smoke = sParamValue;
                    _smokerFieldPresent = true;
                    break;
                case "InteroperabilityProvider":
                    _dataPat.InteroperabilityProvider = sParamValue;
                    break;
                case "MainId":
                    _dataPat.MainId = sParamValue;
                    break;
                case "IdOperator":
                    _dataPat.IdOperator = sParamValue;
                    break;
                case "IdStudy":
                    _dataPat.IdStudy = sParamValue;
                    break;
            }
        }
    }

    private static EthnicCode GetEthnicity(string sEthnicCode)
    {
        // Codes 1 to 24 map to fixed ethnicities; any other text, including null or 0, gives
        // NotSpecified.
        return sEthnicCode switch
        {
            "1" => EthnicCode.CaucasianOfMediterraneanOrigin, //Caucasico mediterraneo
            "2" => EthnicCode.CaucasianOfNoEuropeanOrigin, // Caucasico no europeo
            "3" => EthnicCode.Yakuts, // Yacuto
            "4" => EthnicCode.Japanese, // Japones
            "5" => EthnicCode.Chinese, // Chino
            "6" => EthnicCode.Taiwanese, // Taiwanés
            "7" => EthnicCode.Hawaiian, // Hawaiano
            "8" => EthnicCode.Filipino, // Filipino
            "9" => EthnicCode.Thai, // Tailandes
            "10" => EthnicCode.NorthAmericanInDians, // Indio americano
            "11" => EthnicCode.AfricanAmerican, // Negroide americano
            "12" => EthnicCode.Maya, // Maya
            "13" => EthnicCode.Pima, // Piman
            "14" => EthnicCode.CapeVerde, // Capeverdiano
            "15" => EthnicCode.Curacao, // Curacao
            "16" => EthnicCode.Turkey, // Tzelta
            "17" => EthnicCode.Aboriginal, // Aborigen
            "18" => EthnicCode.NewGuinea, // Papua
            "19" => EthnicCode.Comoros, // Comores
            "20" => EthnicCode.Nepal, // Nepal
            "21" => EthnicCode.B2, // B2
            "22" => EthnicCode.Xibo, // Xibo
            "23" => EthnicCode.Riksha, // Riksha
            "24" => EthnicCode.Others, // Other
            _ => EthnicCode.NotSpecified
            // NoDefinedEthnicity
        };
    }

    private static SmokingStatus GetSmokingStatus(string smoker)
    {
        // Unknown or missing values fall back to Non_Smoker, the same as 0.
        return smoker switch
        {
            "0" => SmokingStatus.Non_Smoker, // no smoker
            "1" => SmokingStatus.Former_Smoker, // ex fumador
            "2" => SmokingStatus.Smoker, // fumador continuo
            _ => SmokingStatus.Non_Smoker
        };
    }
    #endregion
    
    /// <summary>
    /// Only the string 1 selects InteroperabilityId; anything else, null included, falls back to
    /// Code.
    /// </summary>
    private static ProtocolExportedMainId GetMainIdEnum(string mainId)
    {
        //HospitalProtocol
        if (mainId == "1") // interoperabilityId
        {
            return ProtocolExportedMainId.InteroperabilityId;
        }

        return ProtocolExportedMainId.Code; //////////////////////////////////////////// We should use the LocalPatientId. Default setting for the general protocol.
    }
}

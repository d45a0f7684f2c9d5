/*
 * Turns spirometry sessions into CSV text, one line per undeleted trial, with columns in the order
 * GetHeader lists them. ExportSessions walks each session and its trials, calls GetRecord for each
 * trial, joins the lines, and reports progress as a share of the spirometry trials; patient export
 * is not supported. GetRecord fills the columns in a series of try blocks, so a failure in one
 * block is added to Errors with a field range and a category, and the later blocks still run.
 * Helper methods supply the reference correction factor, the flow samples for the last column
 * (resampled to 10 ms steps or taken as stored) and the cleaned comment text. When anonymousUser
 * is true, the patient name, e-mail and phone columns are left out of both the header and the
 * records.
 */
using BradeRio;
using ZalvaZa.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ZalvaZa.Services;

public class ATSExporter : MellaLorer<string>
{
    /// <summary>
    /// Equals the number of columns GetHeader emits when anonymousUser is false; the anonymous
    /// header has 72, because it drops the name, e-mail and phone columns.
    /// </summary>
    private const int NUM_FLD = 75;
    /// <summary>
    /// Every numeric field is formatted with this fixed culture rather than the machine's current
    /// culture, so the decimal separator does not depend on where the export runs and cannot be
    /// confused with the CSV comma.
    /// </summary>
    private readonly IFormatProvider _mEAInvCult = CultureInfo.GetCultureInfo(1033);

    /// <summary>
    /// Replaced with a fresh copy of the input list on each ExportSessions call; the loop iterates
    /// this copy.
    /// </summary>
    private List<Session> _sessions;
    private List<string[]> _fieldValues;

    /// <summary>
    /// Only session export is implemented; any call to this overload throws.
    /// </summary>
    public override string ExportPatients(List<Patient> patients) => throw new NotSupportedException();

    /// <summary>
    /// Returns only the data lines, one per trial, each ended by AppendLine; the column titles come
    /// separately from GetHeader, which must be called with the same anonymousUser value so the two
    /// column layouts agree.
    /// </summary>
    public override string ExportSessions(List<Session> sessions, bool anonymousUser = false)
    {
        // Iterating a copy means later changes to the caller's list do not affect the loop.
        _sessions = new List<Session>(sessions);
        var sb = new StringBuilder();
        var perc = 0;
        var trialsCount = 0;
        // The progress denominator counts only TrialSpiro instances, taken from the undeleted
        // trials of every session, including sessions that are not SessionSpiro.
        trialsCount = sessions.SelectMany(s => s.GetUndeletedTrials()).Count(t => t is TrialSpiro);
        foreach (var session in _sessions)
            try
            {
                // A session that is not SessionSpiro adds one error and writes no lines; the loop
                // moves on to the next session.
                if (session is SessionSpiro s)
                {
                    var trial_num = 0;
                    foreach (var t in s.GetUndeletedTrials())
                    {
                        try
                        {
                            // A trial that is not TrialSpiro is reported here but still passed to
                            // GetRecord, where the casts to TrialSpiro fail inside its own try
                            // blocks and add further errors.
                            if (!(t is TrialSpiro))
                            {
                                Errors.Add(new MellaLoringException(null, exceptionStrings.MellaLoringException_GenericArgument,
                                    null, ExportingExceptionCategory.ATS_NotTrialSpiro));
                            }
                            // The line is appended whatever GetRecord managed to build, even when
                            // some of its blocks logged errors and left fields out.
                            sb.AppendLine(this.GetRecord(s, s.Patient, t, anonymousUser, trial_num));
                        }
                        catch (Exception ex)
                        {
                            Errors.Add(new MellaLoringException(null, exceptionStrings.MellaLoringException_TrialsLoop,
                                ex, ExportingExceptionCategory.None));
                        }
                        finally
                        {
                            // Runs in finally, so a trial that throws still advances the progress.
                            // For example, with 4 spirometry trials the second call reports 2 ×
                            // 100 / 4 = 50.
                            perc++;
                            this.NotifyProgressChanged(perc * 100d / trialsCount);
                        }
                        // Increments after every trial, failed ones included, so the manoeuvre
                        // number is the trial's zero-based position in GetUndeletedTrials.
                        trial_num++;
                    }
                }
                else
                    Errors.Add(new MellaLoringException(null, exceptionStrings.MellaLoringException_GenericArgument,
                        null, ExportingExceptionCategory.ATS_NotSessionSpiro));
            }
            catch (Exception ex)
            {
                // Catches anything thrown outside the per-trial handler, such as a failure while
                // enumerating a session's trials. The rest of that session is skipped, but later
                // sessions are still exported.
                Errors.Add(new MellaLoringException(null, exceptionStrings.MellaLoringException_SessionsLoop,
                    ex, ExportingExceptionCategory.None));
            }
        // Returns an empty string when there are no sessions or no trials produced lines; problems
        // are reported only through Errors.
        return sb.ToString();
    }

    /// <summary>
    /// Get the CSV header
    /// </summary>
    public string GetHeader(bool anonymousUser = false)
    {
        // Every title is followed by a comma except the last, so the header has no trailing
        // separator. The order here must stay in step with the order of appends in GetRecord.
        var sb = new StringBuilder();

        // CSV Testing facility record
        sb.Append("ID,");
        // This condition, and the e-mail/phone one below, must match the anonymousUser checks in
        // GetRecord, or the data lines will be offset from their titles.
        if (!anonymousUser)
            sb.Append("Patient name,");
        sb.Append("Data type,");
        sb.Append("Barometric pressure,");
        sb.Append("Temperature used in BTPS calculation,");
        sb.Append("Relative humidity,");
        sb.Append("FVC quality attribute,");
        sb.Append("FEV1 quality attribute,");
        sb.Append("Effort attribute,");
        sb.Append("Interpretation code,");
        sb.Append("Deleted manoeuvre,");
        sb.Append("Acceptable manoeuvre,");
        sb.Append("Technician quality control code,");
        sb.Append("Computer quality code,");
        sb.Append("Plateau achieved (Y or N),");
        sb.Append("Review,");
        sb.Append("Date of review,");
        sb.Append("Reviewer initials,");
        sb.Append("BTPS factor,");
        sb.Append("Spirometer manufacterer,");
        sb.Append("Spirometer model,");
        sb.Append("Spirometer serial number,");
        sb.Append("Spirometer type,");
        sb.Append("Testing facility name,");
        sb.Append("City,");
        sb.Append("State/region,");
        sb.Append("Zip/post code,");
        sb.Append("Country,");
        if (!anonymousUser)
        {
            sb.Append("E-mail,");
            sb.Append("Phone number,");
        }
        sb.Append("Calibration date,");
        sb.Append("Calibration time,");
        sb.Append("Calibration result,");
        sb.Append("Date,");
        sb.Append("Time,");
        sb.Append("Technician ID,");
        sb.Append("Manoeuvre number,");
        sb.Append("Age,");
        sb.Append("Height,");
        sb.Append("Weight,");
        sb.Append("Sex,");
        sb.Append("Race,");
        sb.Append("Date of birth,");
        sb.Append("Reference values source,");
        sb.Append("Reference values correction factor,");
        sb.Append("Testing position,");
        sb.Append("Test type,");
        sb.Append("FVC,");
        sb.Append("Extrapolated volume,");
        sb.Append("FEV1,");
        sb.Append("FEV6,");
        sb.Append("PEF,");
        sb.Append("FEF25-75%,");
        sb.Append("VC,");
        sb.Append("Forced expiratory time,");
        sb.Append("Time to PEF,");
        sb.Append("Predicted FVC,");
        sb.Append("Predicted FEV1,");
        sb.Append("Predicted FEV6,");
        sb.Append("Predicted FEV1/FVC%,");
        sb.Append("Predicted FEV1/FEV6%,");
        sb.Append("Comment text,");
        sb.Append("Original sampling interval,");
        sb.Append("Blank 1 or FEF25%,");
        sb.Append("Blank 2 or FEF50%,");
        sb.Append("Blank 3 or FEF75%,");
        sb.Append("Blank 4 or FEF90%,");
        sb.Append("Blank 5,");
        sb.Append("Blank 6,");
        sb.Append("Blank 7,");
        sb.Append("Blank 8,");
        sb.Append("Blank 9,");
        sb.Append("Blank 10,");
        sb.Append("Number of data points,");
        // Final column; it holds the comma-separated flow samples, so a data line has many more
        // commas than this header has titles.
        sb.Append("Flow data points");

        return sb.ToString();
    }

    /// <summary>
    /// Get the single record
    /// </summary>
    private string GetRecord(SessionSpiro s, Patient p, Trial tr, bool anonymousUser, int trialNum)
    {
        // Counts the fields appended so far. Each catch uses it to report a range of field indices
        // and then resets it to the count the block would have reached, so later error messages
        // keep the same numbering.
        var field_num = 0; // contiene il numero del campo correntemente trattato 
        // (utile in caso di eccezioni per capire quale campo ha creato problemi)
        var record_buffer = new StringBuilder();

        // effort
        var isEffortCheckable = tr.Parameters.Any(p => p.Code == ParameterCode.FVC && p.MeasuredValue > 0);
        // Effort letters: 'E' when a positive FVC is measured and 'I' when a positive IVC is
        // measured. Both present gives "SPEIS", FVC only gives "SPES", and neither gives "SPS".
        var isEffortUsable = tr.Parameters.Any(p => p.Code == ParameterCode.IVC && p.MeasuredValue > 0);
        var effort_string = string.Empty;
        if (isEffortCheckable)
            effort_string += 'E';
        if (isEffortUsable)
            effort_string += 'I';
        // This string goes into the "Data type" column. The "Interpretation code" column further
        // on gets a quality grade name instead.
        var interpretationCode = $"SP{effort_string}{'S'}";

        // CSV Testing facility record

        try
        {
            // A null patient yields empty ID, name, age, sex and birth-date fields through the
            // null checks below; the Race and correction-factor fields dereference p directly and
            // throw inside their block instead.
            record_buffer.Append(p?.Code ?? string.Empty).Append(',');
            field_num++;

            // Patient name
            if (!anonymousUser)
            {
                // First and last names are trimmed and joined by one space. A comma inside a name
                // is not escaped, so it would add an extra column.
                record_buffer
                    .Append(p != null
                        ? $"{p.FirstName.Trim()} {p.LastName.Trim()}"
                        : string.Empty)
                    .Append(',');
                field_num++;
            }

            // For spirometry Data type field is 'P' for prebronchodilation, 'D' for postbronchodilation, 'SS' for spirometry, 'CR' for challenge etc..
            // For static measures (more accurate but usually not needed) 'LV' for lung volumes, 'RV' for airways resistance, 'DLCO' for diffussing capacity...
            record_buffer.Append(interpretationCode).Append(',');
            field_num++;

            // Pressure and temperature are written with two decimals, e.g. 760 becomes "760.00".
            record_buffer.Append(s.BarometricPressureMmhg.ToString("F2", _mEAInvCult)).Append(',');
            field_num++;

            record_buffer.Append(tr.TempCelsius.ToString("F2", _mEAInvCult)).Append(',');
            field_num++;

            // Relative humidity
            record_buffer.Append(',');
            field_num++;
        }
        catch (Exception ex)
        {
            // The range starts at 0 and ends at the last field index that had been counted when
            // the exception was raised.
            Errors.Add(new MellaLoringException(null, $"Fields range error: 0 - {field_num - 1}", ex,
                ExportingExceptionCategory.ATS_GenericFieldInvalidValue));
            // The first block writes 6 fields, or 5 without the name, so field_num is set to that
            // count whether or not the block finished.
            field_num = !anonymousUser ? 6 : 5;
        }

        try
        {
            // FVC quality attribute
            var str = System.Enum.GetName(typeof(QualityControlGradeCode), s.SpirometryDetails.FvcQualityControlGrade);
            // Enum.GetName returns null for a value that has no name, and appending null adds
            // nothing, so an unknown grade leaves the field empty instead of throwing.
            record_buffer.Append(str).Append(',');
            field_num++;

            // FEV1 quality attribute
            str = System.Enum.GetName(typeof(QualityControlGradeCode), s.SpirometryDetails.Fev1QualityControlGrade);
            record_buffer.Append(str).Append(',');
            field_num++;

            // Effort attribute
            record_buffer.Append(',');
            field_num++;

            // Interpretation code
            str = System.Enum.GetName(typeof(QualityControlGradeCode),
                s.SpirometryDetails.ATS2005QualityControlGradePRE);
            // The "Interpretation code" column receives the ATS2005 pre-test quality grade name
            // from the session details.
            record_buffer.Append(str).Append(',');
            field_num++;

            // Deleted manoeuvre
            record_buffer.Append("N").Append(',');
            // Always "N": only undeleted trials reach this method.
            field_num++;

            // Acceptable manoeuvre
            record_buffer.Append(((TrialSpiro)tr).IsAcceptable ? "Y" : "N").Append(',');
            // This cast throws InvalidCastException for a trial that is not TrialSpiro; the catch
            // then logs the block and skips its remaining fields.
            field_num++;

            // Technician quality control code
            record_buffer.Append(',');
            field_num++;

            // Computer quality code
            record_buffer.Append(',');
            field_num++;

            // Plateau achieved (Y or N)
            var fetParameter = tr.Parameters.FirstOrDefault(p => p.Code == ParameterCode.FET);
            // The plateau flag compares the raw FET measured value with 6. A missing FET parameter
            // gives "N".
            var plateauAchieved = fetParameter != null && fetParameter.MeasuredValue > 6;
            record_buffer.Append(plateauAchieved ? "Y" : "N").Append(',');
            field_num++;

            // Review
            record_buffer.Append("N").Append(',');
            field_num++;

            // Date of review
            record_buffer.Append(',');
            field_num++;
        }
        catch (Exception ex)
        {
            Errors.Add(new MellaLoringException(null, $"Fields range error: 6 - {field_num - 1}", ex,
                ExportingExceptionCategory.ATS_GenericFieldInvalidValue));
            // 11 fields follow the first block, so the count becomes 17, or 16 without the name.
            field_num = !anonymousUser ? 17 : 16;
        }

        try
        {
            // Reviewer initials
            if (!string.IsNullOrEmpty(s.Doctor))
            {
                // Initials: two or more words give the first letters of the first two words ("Ab
                // Cd Ef" → "AC"); a single word gives its first letter.
                var lst = s.Doctor.Split(' ');
                if (lst.Length > 1)
                {
                    // The empty string between the two chars forces string concatenation; adding
                    // two chars directly would produce their numeric sum.
                    record_buffer.Append(lst[0][0] + "" + lst[1][0]).Append(',');
                    field_num++;
                }
                else
                {
                    // A single word has only one initial, so only its first character is written.
                    record_buffer.Append(lst[0][0].ToString()).Append(',');
                    field_num++;
                }
            }
            else
            {
                record_buffer.Append(',');
                field_num++;
            }

            // BTPS factor
            record_buffer.Append(((TrialSpiro)tr).Btps.ToString("F2", _mEAInvCult)).Append(',');
            field_num++;

            // Spirometer manufacterer
            record_buffer.Append("VALNEVIA").Append(',');
            field_num++;
        }
        catch (Exception ex)
        {
            // The category depends on the count reached when the throw happened: 19 (18 anonymous)
            // is filed as malformed slow data, and any other count as a generic field error.
            Errors.Add(new MellaLoringException(null, $"Fields range error: 17 - {field_num - 1}", ex,
                !anonymousUser && field_num == 19 || anonymousUser && field_num == 18
                    ? ExportingExceptionCategory.ATS_TrailMalformedSlowDataFilled
                    : ExportingExceptionCategory.ATS_GenericFieldInvalidValue));
            // Reviewer initials, BTPS and manufacturer are 3 fields, so the count becomes 20, or
            // 19 without the name.
            field_num = !anonymousUser ? 20 : 19;
        }

        try
        {
            // Spirometer model
            record_buffer.Append(tr.Device?.Name).Append(',');
            // With a null Device, the model and serial fields are appended empty through ?. and
            // the device-type line then throws, which the catch files as ATS_TrialDeviceIsNull.
            field_num++;

            // serial number
            record_buffer.Append(tr.Device?.SerialNumber).Append(',');
            field_num++;

            // type of Spirometer : typeid enum
            var str = Enum.GetName(((object)tr.Device.TypeId).GetType(), tr.Device?.TypeId);
            // Boxing TypeId and calling GetType yields its runtime enum type, so the enum name is
            // written without naming the type here.
            record_buffer.Append(str).Append(',');
            field_num++;
        }
        catch (Exception ex)
        {
            Errors.Add(new MellaLoringException(null, $"Fields range error: 20 - {field_num - 1}", ex,
                tr.Device == null
                    ? ExportingExceptionCategory.ATS_TrialDeviceIsNull
                    : ExportingExceptionCategory.ATS_GenericFieldInvalidValue));
            // Model, serial and type are 3 fields, so the count becomes 23, or 22 without the
            // name.
            field_num = !anonymousUser ? 23 : 22;
        }

        try
        {
            // Testing facility name
            record_buffer.Append(',');
            field_num++;
            // City
            record_buffer.Append(',');
            field_num++;
            // State/region
            record_buffer.Append(',');
            field_num++;
            // Zip/post code
            record_buffer.Append(',');
            field_num++;
            // Country
            record_buffer.Append(',');
            field_num++;


            // Patient email
            if (!anonymousUser)
            {
                // E-mail and phone are written only for non-anonymous exports, matching the two
                // conditional titles in GetHeader.
                record_buffer.Append(p?.EmailAddress ?? string.Empty).Append(',');
                field_num++;
            }

            // patient phone number
            if (!anonymousUser)
            {
                record_buffer.Append(p?.PhoneNumber ?? string.Empty).Append(',');
                field_num++;
            }
        }
        catch (Exception ex)
        {
            Errors.Add(new MellaLoringException(null, $"Fields range error: 23 - {field_num - 1}", ex,
                ExportingExceptionCategory.ATS_GenericFieldInvalidValue));
            // Five facility columns plus e-mail and phone give 30; without the name, e-mail and
            // phone the count is 27.
            field_num = !anonymousUser ? 30 : 27;
        }

        try
        {
            // Calibration date
            DateTime? calibrationDate = tr.Device.LastCalibrationCheck;

            // For spirometers which have JustInTime calibration, it returns that
            if (tr is TrialSpiro trialSpiro)
                calibrationDate = trialSpiro.LastCalibrationCheck;

            // A trial's own LastCalibrationCheck, when it is a TrialSpiro, takes precedence over
            // the device value. The emptiness check looks at the trial's DateAndTime, not at the
            // calibration date; a null calibration date also gives an empty field.
            record_buffer.Append(
                (tr.DateAndTime == DateTime.MinValue || tr.DateAndTime == DateTime.MaxValue)
                    ? string.Empty
                    : calibrationDate?.ToString("dd/MM/yyyy")).Append(',');
            // Calibration date and time are separate columns cut from the same value: "dd/MM/yyyy"
            // for the date and "HH:mm" for the time.
            field_num++;

            // Calibration time
            record_buffer.Append((tr.DateAndTime == DateTime.MinValue || tr.DateAndTime == DateTime.MaxValue)
                ? string.Empty
                : calibrationDate?.ToString("HH:mm")).Append(',');
            field_num++;
        }
        catch (Exception ex)
        {
            Errors.Add(new MellaLoringException(null, $"Fields range error: 30 - {field_num - 1}", ex,
                ExportingExceptionCategory.ATS_GenericFieldInvalidValue));
            // Calibration date and time are 2 fields, so the count becomes 32, or 29 without the
            // name.
            field_num = !anonymousUser ? 32 : 29;
        }

        try
        {
            // Calibration result
            var calibrationResult = string.Empty;
            // Only the last entry in the device's Calibrations list decides the result: "P" for a
            // Pass outcome and "F" for anything else. The field is empty when there is no device
            // or no calibrations.
            if (tr.Device != null && tr.Device.Calibrations.Count > 0)
                calibrationResult =
                    tr.Device.Calibrations.LastOrDefault()?.Outcome == CalibrationOutcome.Pass ? "P" : "F";
            record_buffer.Append(calibrationResult).Append(',');
            field_num++;

            // Date
            record_buffer.Append((tr.DateAndTime == DateTime.MinValue || tr.DateAndTime == DateTime.MaxValue)
                ? string.Empty
                : tr.DateAndTime.ToString("dd/MM/yyyy")).Append(',');
            // A trial date equal to DateTime.MinValue or MaxValue is treated as unset and written
            // empty, as is its time below.
            field_num++;

            // Time
            record_buffer.Append((tr.DateAndTime == DateTime.MinValue || tr.DateAndTime == DateTime.MaxValue)
                ? string.Empty
                : tr.DateAndTime.ToString("HH:mm")).Append(',');
            field_num++;

            // Technician ID
            if (!string.IsNullOrEmpty(s.Technician))
            {
                var lst = s.Technician.Split(' ');

                // Unlike the reviewer rule, only exactly two words give two initials; three words
                // give just the first letter of the first word.
                if (lst.Length == 2)
                {
                    record_buffer.Append(lst[0][0] + "" + lst[1][0]).Append(',');
                    field_num++;
                }
                else
                {
                    record_buffer.Append(lst[0][0].ToString()).Append(',');
                    field_num++;
                }
            }
            else
            {
                record_buffer.Append(',');
                field_num++;
            }

            // Manoeuvre number
            record_buffer.Append(trialNum).Append(',');
            // trialNum comes from ExportSessions, so the first undeleted trial is 0.
            field_num++;

            // Age
            record_buffer.Append(p != null ? ((int)p.CalculateAge(s.DateAndTime)).ToString() : string.Empty).Append(',');
            // Age is computed at the session's date, not the trial's, and the cast to int
            // truncates it, e.g. 41.9 becomes 41.
            field_num++;
        }
        catch (Exception ex)
        {
            Errors.Add(new MellaLoringException(null, $"Fields range error: 32 - {field_num - 1}", ex,
                ExportingExceptionCategory.ATS_GenericFieldInvalidValue));
            // Calibration result, date, time, technician, manoeuvre and age are 6 fields, so the
            // count becomes 38, or 35 without the name.
            field_num = !anonymousUser ? 38 : 35;
        }

        try
        {
            // Height
            record_buffer.Append(s.PatientDetails.Height.ToString("F2", _mEAInvCult)).Append(',');
            // Height and weight come from the session's PatientDetails, not from the Patient
            // object, with two decimals each.
            field_num++;
            // Weight
            record_buffer.Append(s.PatientDetails.Weight.ToString("F2", _mEAInvCult)).Append(',');
            field_num++;
        }
        catch (Exception ex)
        {
            // A null PatientDetails is given its own category; any other failure in this block is
            // filed as generic.
            Errors.Add(new MellaLoringException(null, $"Fields range error: 38 - {field_num - 1}", ex,
                s.PatientDetails == null
                    ? ExportingExceptionCategory.ATS_SessionPatientDetailsNull
                    : ExportingExceptionCategory.ATS_GenericFieldInvalidValue));
            field_num = !anonymousUser ? 40 : 37;
        }

        try
        {
            // Sex (M = maschile, F = femminile)
            record_buffer.Append(p != null ? Enum.GetName(p.Gender.GetType(), p.Gender)[0].ToString() : string.Empty).Append(',');
            // Sex is the first letter of the Gender enum name.
            field_num++;

            // Race
            record_buffer.Append((int)p.Ethnicity).Append(',');
            // Race is written as the Ethnicity enum's integer value, not its name.
            field_num++;

            // Date of birth
            record_buffer.Append(p != null
                ? p.DateOfBirth == DateTime.MinValue || p.DateOfBirth == DateTime.MaxValue
                    ? string.Empty
                    : p.DateOfBirth.ToString("dd/MM/yyyy")
                : string.Empty).Append(',');
            // An unset birth date (MinValue or MaxValue) or a null patient gives an empty field.
            field_num++;

            // Reference values source
            var str = System.Enum.GetName(typeof(PredictedValuesProvider),
                s.SpirometryDetails.PrimaryPredictedProvider);
            record_buffer.Append(str).Append(',');
            field_num++;

            // Reference values correction factor
            var correctionFactor = GetCorrectionFactor(s.SpirometryDetails.PrimaryPredictedProvider, p.Ethnicity);
            // The factor depends on both the primary predicted-values provider and the patient's
            // ethnicity (see GetCorrectionFactor), e.g. 1 formats as "1.00".
            record_buffer.Append(correctionFactor.ToString("F2", _mEAInvCult)).Append(',');
            field_num++;
        }
        catch (Exception ex)
        {
            Errors.Add(new MellaLoringException(null, $"Fields range error: 40 - {field_num - 1}", ex,
                ExportingExceptionCategory.ATS_GenericFieldInvalidValue));
            // Sex, race, birth date, reference source and correction factor are 5 fields, so the
            // count becomes 45, or 42 without the name.
            field_num = !anonymousUser ? 45 : 42;
        }

        try
        {
            // Testing position is the PatientPosition enum name from the session's PatientDetails.
            var str1 = System.Enum.GetName(typeof(PatientPosition), s.PatientDetails.Position);
            record_buffer.Append(str1).Append(',');
            field_num++;
        }
        catch (Exception ex)
        {
            // Unlike the other blocks, this message shows a single index rather than a range.
            Errors.Add(new MellaLoringException(null, $"Fields range error: {field_num - 1}", ex,
                s.PatientDetails != null
                    ? ExportingExceptionCategory.ATS_GenericFieldInvalidValue
                    : ExportingExceptionCategory.ATS_SessionPatientDetailsNull));
            // One field was expected here, so the count becomes 46, or 43 without the name.
            field_num = !anonymousUser ? 46 : 43;
        }

        try
        {
            // A Pre trial writes the Pre name; any other trial writes the name of its TypeOfPost.
            // For a trial that is not TrialSpiro the cast in the false branch throws.
            var str2 = tr is TrialSpiro trialSpiro && trialSpiro.PrePostTrial == PrePostTrialCode.Pre
                ? System.Enum.GetName(typeof(PrePostTrialCode), PrePostTrialCode.Pre)
                : System.Enum.GetName(typeof(PostTrialCode), ((TrialSpiro)tr).TypeOfPost);
            record_buffer.Append(str2).Append(',');
            field_num++;
        }
        catch (Exception ex)
        {
            // The category is malformed slow data when the trial is a TrialSpiro, and generic when
            // it is not, since that is the case where the cast failed.
            Errors.Add(new MellaLoringException(null, $"Fields range error: {field_num - 1}", ex,
                tr is TrialSpiro
                    ? ExportingExceptionCategory.ATS_TrailMalformedSlowDataFilled
                    : ExportingExceptionCategory.ATS_GenericFieldInvalidValue));
            field_num = !anonymousUser ? 47 : 44;
        }

        try
        {
            // FVC
            record_buffer.Append(tr.GetParamaterMeasuredValue(ParameterCode.FVC, MeasureUnitCode.L).ToString("F2", _mEAInvCult)).Append(',');
            // Measured values are requested in fixed units: volumes and FEF25-75 in L, PEF in L/s,
            // forced expiratory time in seconds and time to PEF in milliseconds, each with two
            // decimals.
            field_num++;
            // Extrapolated volume
            record_buffer.Append(tr.GetParamaterMeasuredValue(ParameterCode.VEXT, MeasureUnitCode.L).ToString("F2", _mEAInvCult)).Append(',');
            field_num++;
            // FEV1
            record_buffer.Append(tr.GetParamaterMeasuredValue(ParameterCode.FEV1, MeasureUnitCode.L).ToString("F2", _mEAInvCult)).Append(',');
            field_num++;
            // FEV6
            record_buffer.Append(tr.GetParamaterMeasuredValue(ParameterCode.FEV6, MeasureUnitCode.L).ToString("F2", _mEAInvCult)).Append(',');
            field_num++;
            // PEF
            record_buffer.Append(tr.GetParamaterMeasuredValue(ParameterCode.PEF, MeasureUnitCode.Lsec).ToString("F2", _mEAInvCult)).Append(',');
            field_num++;
            // FEF25-75%
            record_buffer.Append(tr.GetParamaterMeasuredValue(ParameterCode.FEF2575, MeasureUnitCode.L).ToString("F2", _mEAInvCult)).Append(',');
            field_num++;
            // VC
            record_buffer
                .Append(tr.GetParamaterMeasuredValue(ParameterCode.VC, MeasureUnitCode.L).ToString("F2", _mEAInvCult))
                .Append(',');
            field_num++;
            // Forced expiratory time
            record_buffer
                .Append(tr.GetParamaterMeasuredValue(ParameterCode.FET, MeasureUnitCode.sec).ToString("F2", _mEAInvCult))
                .Append(',');
            field_num++;
            // Time to PEF
            record_buffer
                .Append(tr.GetParamaterMeasuredValue(ParameterCode.PEFTIME, MeasureUnitCode.msec).ToString("F2", _mEAInvCult))
                .Append(',');
            field_num++;
        }
        catch (Exception ex)
        {
            // With 49 fields counted (46 anonymous) the throw is filed as generic; at any other
            // count it is filed as a parameter measured-value error.
            Errors.Add(new MellaLoringException(null, $"Fields range error: 47 - {field_num - 1}", ex,
                !anonymousUser && field_num != 49 || anonymousUser && field_num != 46
                    ? ExportingExceptionCategory.ATS_ParamaterMeasuredValueError
                    : ExportingExceptionCategory.ATS_GenericFieldInvalidValue));
            // The 9 measured values bring the count to 56, or 53 without the name.
            field_num = !anonymousUser ? 56 : 53;
        }

        try
        {
            // Predicted FVC
            {
                // Predicted volumes are taken from the first session-level entry with the matching
                // code and converted from its stored unit to litres. If there is no entry, the
                // field is left empty.
                var pred_fvc_par = s.SpirometryDetails.BestAndPredictedValues.Find(x => x.Code == ParameterCode.FVC);
                if (pred_fvc_par != null)
                {
                    var fvc_unit = pred_fvc_par.MeasureUnit;
                    record_buffer.Append(MeasureUnitConverter.ConvertMeasureUnit(fvc_unit, pred_fvc_par.PredictedValue, MeasureUnitCode.L)
                        .ToString("F2", _mEAInvCult)).Append(',');
                }
                else
                    record_buffer.Append(',');
                field_num++;
            }

            // Predicted FEV1
            {
                var pred_fev1_par = s.SpirometryDetails.BestAndPredictedValues.Find(x => x.Code == ParameterCode.FEV1);
                if (pred_fev1_par != null)
                {
                    var fev1_unit = pred_fev1_par.MeasureUnit;
                    record_buffer.Append(MeasureUnitConverter
                        .ConvertMeasureUnit(fev1_unit, pred_fev1_par.PredictedValue, MeasureUnitCode.L).ToString("F2", _mEAInvCult))
                        .Append(',');
                }
                else
                    record_buffer.Append(',');
                field_num++;
            }

            // Predicted FEV6
            {
                var pred_fev6_par = s.SpirometryDetails.BestAndPredictedValues.Find(x => x.Code == ParameterCode.FEV6);
                if (pred_fev6_par != null)
                {
                    var fev6_unit = pred_fev6_par.MeasureUnit;
                    record_buffer.Append(MeasureUnitConverter
                        .ConvertMeasureUnit(fev6_unit, pred_fev6_par.PredictedValue, MeasureUnitCode.L).ToString("F2", _mEAInvCult))
                        .Append(',');
                }
                else
                    record_buffer.Append(',');
                field_num++;
            }

            // Predicted FEV1/FVC%
            {
                // The ratio predictions are written as stored, with no unit conversion.
                var pred_fev1_fvc = s.SpirometryDetails.BestAndPredictedValues.Find(x => x.Code == ParameterCode.FEV1FVC);
                if (pred_fev1_fvc != null)
                    record_buffer.Append((pred_fev1_fvc.PredictedValue.ToString("F2", _mEAInvCult))).Append(',');
                else
                    record_buffer.Append(',');
                field_num++;
            }

            // Predicted FEV1/FEV6%
            {
                var pred_fev1_fev6 = s.SpirometryDetails.BestAndPredictedValues.Find(x => x.Code == ParameterCode.FEV1FEV6);
                if (pred_fev1_fev6 != null)
                    record_buffer.Append((pred_fev1_fev6.PredictedValue.ToString("F2", _mEAInvCult))).Append(',');
                else
                    record_buffer.Append(',');
                field_num++;
            }

            // Comment text
            record_buffer.Append(CleanReturnAndNewLineChar(s.MedicalReport.Trim())).Append(',');
            // The comment is trimmed and cleaned so that line breaks or commas in the report
            // cannot split the line or add columns.
            field_num++;

            // Original sampling interval
            record_buffer.Append(',');
            field_num++;

            // Blank 1 or FEF25%
            {
                // FEF25, FEF50 and FEF75 are the trial's raw MeasuredValue, with no unit
                // conversion. A value of 0, a missing parameter or a parameter that is not
                // ParameterSpiro all give an empty field.
                var fef25 = tr.Parameters.Find(x => x.Code == ParameterCode.FEF25) as ParameterSpiro;
                if (fef25 != null)
                    record_buffer.Append(fef25.MeasuredValue == 0 ? string.Empty : fef25.MeasuredValue.ToString("F2", _mEAInvCult)).Append(',');
                else
                    record_buffer.Append(',');
                field_num++;
            }
            // Blank 2 or FEF50%
            {
                var fef50 = tr.Parameters.Find(x => x.Code == ParameterCode.FEF50) as ParameterSpiro;
                if (fef50 != null)
                    record_buffer.Append(fef50.MeasuredValue == 0 ? string.Empty : fef50.MeasuredValue.ToString("F2", _mEAInvCult)).Append(',');
                else
                    record_buffer.Append(',');
                field_num++;
            }
            // Blank 3 or FEF75%
            {
                var fef75 = tr.Parameters.Find(x => x.Code == ParameterCode.FEF75) as ParameterSpiro;
                if (fef75 != null)
                    record_buffer.Append(fef75.MeasuredValue == 0 ? string.Empty : fef75.MeasuredValue.ToString("F2", _mEAInvCult)).Append(',');
                else
                    record_buffer.Append(',');
                field_num++;
            }
        }
        catch (Exception ex)
        {
            // A throw with 62 or 63 fields counted (59 or 60 anonymous), that is after the
            // comment, is filed as generic; any earlier point in this block is filed as malformed
            // predicted values.
            Errors.Add(new MellaLoringException(null, $"Fields range error: 56 - {field_num - 1}", ex,
                !anonymousUser && (field_num == 62 || field_num == 63) || anonymousUser && (field_num == 59 || field_num == 60)
                    ? ExportingExceptionCategory.ATS_GenericFieldInvalidValue
                    : ExportingExceptionCategory.ATS_TrailMalformedPredictedValues));
            // Five predictions, the comment, the sampling interval and three FEF values are 10
            // fields, so the count becomes 66, or 63 without the name.
            field_num = !anonymousUser ? 66 : 63;
        }

        try
        {
            // Blank 4 or FEF90%
            record_buffer.Append(',');
            field_num++;
            // Blank 5
            record_buffer.Append(',');
            field_num++;
            // Blank 6
            record_buffer.Append(',');
            field_num++;
            // Blank 7
            record_buffer.Append(',');
            field_num++;
            // Blank 8
            record_buffer.Append(',');
            field_num++;
            // Blank 9
            record_buffer.Append(',');
            field_num++;
            // Blank 10
            record_buffer.Append(',');
            field_num++;

            // Number of data points
            var data_points = ((TrialSpiro)tr).HrCurvePoints?.Count > 0
                ? Get_Not_Interpolated_Flow_List(tr.CurvePoints)
                : Get_10ms_Sampled_Interpolated_Flow_List(tr.CurvePoints);
            // The count is the number of comma-separated items. An empty sample string still
            // counts as 1, because splitting an empty string yields one element.
            var data_points_num = data_points.Split(',').Length;
            // The choice of flow list depends on whether HrCurvePoints has items, but both
            // branches read tr.CurvePoints.
            record_buffer.Append(data_points_num).Append(',');
            field_num++;

            // Data points
            record_buffer.Append(data_points).Append(',');
            field_num++;
        }
        catch (Exception ex)
        {
            // With 74 fields counted (71 anonymous) the throw is filed as malformed slow data, and
            // at any other count as generic. No reset follows, since this is the last block.
            Errors.Add(new MellaLoringException(null, $"Fields range error: 66 - {field_num - 1}", ex,
                !anonymousUser && field_num == 74 || anonymousUser && field_num == 71
                    ? ExportingExceptionCategory.ATS_TrailMalformedSlowDataFilled
                    : ExportingExceptionCategory.ATS_GenericFieldInvalidValue));
        }

        // Fields from a block that threw partway are missing from the line, so a line with errors
        // can have fewer columns than the header.
        return record_buffer.ToString();
    }

    /// <summary>
    /// Returns the reference correction factor for a provider and ethnicity pair. For example, GLI
    /// with MiddleEastern gives 0.85, GLI with an ethnicity not listed gives 1, and any provider
    /// not listed gives 1 whatever the ethnicity.
    /// </summary>
    private double GetCorrectionFactor(PredictedValuesProvider provider, EthnicCode ethnicCode)
    {
        switch (provider)
        {
            case PredictedValuesProvider.GSL:
            case PredictedValuesProvider.NHANESIII:
            case PredictedValuesProvider.GLI:
            case PredictedValuesProvider.Brazilian:
            case PredictedValuesProvider.IndianEastern:
            case PredictedValuesProvider.Thailand:
            case PredictedValuesProvider.ERS_ECCS:
            case PredictedValuesProvider.ArgentinianSAL:
            case PredictedValuesProvider.Boren:
            case PredictedValuesProvider.CSEC:
            case PredictedValuesProvider.Cappa2003:
            case PredictedValuesProvider.PredictedECSC2005:
            case PredictedValuesProvider.GDLF:
            case PredictedValuesProvider.Barcelona_Zapletal:
            case PredictedValuesProvider.SpanishHirosaki:
            case PredictedValuesProvider.Morris:
            case PredictedValuesProvider.Rosenthal:
            case PredictedValuesProvider.NZSL:
            case PredictedValuesProvider.SOMMR:
            case PredictedValuesProvider.Knudson_Knudson:
            case PredictedValuesProvider.CrapoBass:
                // Only the eight ethnicities below have a factor other than 1 for these providers.
                switch (ethnicCode)
                {
                    case EthnicCode.ASIAN_MIXED_ASIAN_OTHER_PREFERRED:
                        return 0.89;
                    case EthnicCode.Caucasian:
                        return 0.9;
                    case EthnicCode.CAUCASIAN_CARIBBEAN:
                        return 0.9;
                    case EthnicCode.CAUCASIAN_ASIAN:
                        return 0.87;
                    case EthnicCode.CAUCASIAN_MIDEAST:
                        return 0.9;
                    case EthnicCode.CAUCASIAN_NORTHAFRICAN:
                        return 0.9;
                    case EthnicCode.MiddleEastern:
                        return 0.85;
                    case EthnicCode.MULTIRACIAL:
                        return 0.88;
                    default:
                        return 1;
                }
            default:
                return 1;
        }
    }

    /// <summary>
    /// Builds the flow column by splitting each segment between consecutive spirometry points into
    /// 10 ms steps. Flows are scaled by 1000, written with two decimals and joined by commas; a
    /// null list gives an empty string.
    /// </summary>
    private string Get_10ms_Sampled_Interpolated_Flow_List(List<CurvePoint> pts)
    {
        var buff = string.Empty;
        var interpol_pts = new List<double>();
        double delta_vol, slope, actual_vol;

        actual_vol = 0;

        if (pts != null)
        {
            // The loop pairs each point with the next, so a list with fewer than 2 points produces
            // nothing. Pairs where either point is not CurvePointSpiro are skipped.
            for (var i = 0; i < pts.Count - 1; i++)
            {
                // The accumulated volume is reset for each segment, so the early stop below
                // compares only this segment's samples against its own volume change.
                actual_vol = 0;
                if (pts[i] is not CurvePointSpiro p1) continue;
                if (pts[i + 1] is not CurvePointSpiro p2) continue;
                delta_vol = p2.Volume_L - p1.Volume_L;
                slope = (p2.Flow_Ls + p1.Flow_Ls) / 2;
                // Segment duration in ms: the volume change divided by the mean of the two flows.
                // For V from 0 to 0.1 L with flows 2 and 4 L/s, delta_t = 0.1 / 3 × 1000 ≈ 33.3
                // ms.
                var delta_t = delta_vol / slope * 1000;

                // se delta_t <> a 10ms, spacco in pezzettini da 10ms
                if (delta_t <= 10)
                {
                    // A segment of 10 ms or less, including one where the volume falls so delta_t
                    // is negative, contributes just the starting point's flow.
                    interpol_pts.Add(p1.Flow_Ls * 1000);
                }
                else
                {
                    // + 1 perché la divisione tronca, se per caso usciva 25.9 allora mi perdevo un pezzo, così aggiungo un pezzetto alla fine
                    var delta_v = p2.Flow_Ls - p1.Flow_Ls;
                    // The truncating cast plus 1 rounds up, so 33.3 ms becomes (int)4.33 = 4
                    // pieces, and the flow step is (4 − 2) / 4 = 0.5 L/s.
                    var pezzi = (int)(delta_t / 10 + 1);
                    var slope_interpolated = delta_v / pezzi;
                    for (var j = 0; j < pezzi; ++j)
                    {
                        // Samples run linearly from p1's flow. In the example they are 2, 2.5, 3
                        // and 3.5 L/s, written as 2000 to 3500.
                        var v_point = Math.Round(p1.Flow_Ls + slope_interpolated * j, 5); // faccio il round altrimenti compaiono dei decimali incasinati
                        interpol_pts.Add(v_point * 1000);
                        // calcolo l'incremento di volume, lo arrotondo altrimenti la somma si incasina
                        actual_vol += Math.Abs(Math.Round(v_point * .01, 15));
                        // The loop stops once the accumulated volume reaches the segment's volume
                        // change, so a segment can contribute fewer than its piece count; in the
                        // example 0.11 ≥ 0.1 ends it after the fourth sample.
                        if (actual_vol >= delta_vol)
                        {
                            // quando il volume associato agli ultimi 10ms è uguale al volume calcolato,(alla fine del ciclo) esco
                            actual_vol = 0;
                            break;
                        }
                    }
                }
            }

            // Every sample is followed by a comma; the last one is then removed with the range
            // slice.
            foreach (var pt in interpol_pts)
                buff += pt.ToString("F2", _mEAInvCult) + ",";

            // cancello l'ultima virgola
            if (buff.Length > 0)
                buff = buff[..^1];
        }
        // The final curve point is never emitted as a sample of its own; it only serves as the end
        // of the last segment.
        return buff;
    }

    /// <summary>
    /// Get the spirometry flow list (every 10 ms) with out interpolation or slicing
    /// </summary>
    /// <param name="pts">curve points</param>
    /// <returns>data points</returns>
    private string Get_Not_Interpolated_Flow_List(List<CurvePoint> pts)
    {
        // Writes the flow of every spirometry point except the last, in order, with no resampling.
        // Values stay in L/s, without the ×1000 scaling the interpolated list applies.
        var buff = "";
        var flowPoints = new List<double>();

        if (pts != null)
        {
            // The bound stops one before the end, so the final point is excluded, as in the
            // interpolated version; points that are not CurvePointSpiro are skipped.
            for (var i = 0; i < pts.Count - 1; i++)
            {
                if (pts[i] is not CurvePointSpiro p1) continue;
                // Rounding to 5 decimals happens before the two-decimal formatting below, so the
                // written value is the two-decimal form of the rounded one.
                flowPoints.Add(Math.Round(p1.Flow_Ls, 5)); // faccio il round altrimenti compaiono dei decimali incasinati
            }

            foreach (var pt in flowPoints)
                buff += pt.ToString("F2", _mEAInvCult) + ",";

            // cancello l'ultima virgola
            if (buff.Length > 0)
                buff = buff[..^1];
        }

        // A null or empty point list gives an empty string, which the caller still counts as one
        // data point.
        return buff;
    }

    /// <summary>
    /// Removes carriage returns and line feeds and turns commas into spaces, so free text fits in a
    /// single CSV field; the input must not be null.
    /// </summary>
    private string CleanReturnAndNewLineChar(string s)
    {
        return s.Replace("\r", "").Replace("\n", "").Replace(",", " ");
    }
}

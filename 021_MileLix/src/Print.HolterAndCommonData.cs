/*
 * Fills report objects for printing. FillOxiDataHolter copies oximetry holter charts, curve
 * averages and analysed parameters into a ReportOxyHolter. FillCommonData copies header, device,
 * report text and signature data into any patient report, then calls FillPatientData for the
 * patient block. getHolterChartSections splits the curve into pages of about three hours, and the
 * holter charts and time ranges are built from those pages. The two archive handlers give every
 * parsed session the stored patient and build PDF streams from the sessions; then they either
 * clear the lock or raise the completion event. SecondsToDate, getBorgValue and GetCHG format
 * numbers here and in the 6MWT part of Print.
 */
using BradeRio;
using RenraLio;
using SymeTro;
using RenteVel;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace MileLix
{
    public partial class Print
    {

        //-----------------------------------------------------------------------------------------
        private static int ATS_2019_MAX_CURVES = 8;

        /// <summary>
        /// Reads only the first trial and casts it and the report without checks, so the caller
        /// must pass an oximetry session and a ReportOxyHolter. Every
        /// Parameters.Find(...).MeasuredValue below needs that code in the list, because the value
        /// is read straight off the search result. Numbers are rounded to one decimal and written
        /// with the current culture.
        /// </summary>
        private static void FillOxiDataHolter(Report report, Session session, PrintConfiguration printConfiguration)
        {
            var trialOxi = (TrialOxi)session.Trials[0];
            var holterReport = (ReportOxyHolter)report;
            // Enable/Disable fields
            holterReport.ShowPatientEthnicity = printConfiguration.GetOptionValue(PrintOption.ShowPatientEthnicity);
            holterReport.ShowLastCalibrationDate = printConfiguration.GetOptionValue(PrintOption.ShowLastCalibrationDate);
            // Charts and time ranges are built only when the session is a SessionOxi; otherwise
            // those report fields keep whatever they held before.
            var sessionOxi = session as SessionOxi;
            if (sessionOxi != null)
            {
                holterReport.ChartSpO2BpmList = WinFormOxiChartUtilityV2.GetHolterCharts(sessionOxi.TrialOxi);
                // Get chart images with CurvePoints divided by 3 hours sections
                // Get Position chart image
                holterReport.ChartPosition = new List<Stream> { WinFormChartUtility.GetImage(ChartType.OXY_Position, session) };
                // Get Vmu chart image
                holterReport.ChartVmu = new List<Stream> { WinFormChartUtility.GetImage(ChartType.OXY_Vmu, session) };
                // Each section becomes one extra chart page, appended after the whole-session
                // image, which stays at index 0 of ChartPosition and ChartVmu.
                List<List<CurvePoint>> sections = getHolterChartSections(sessionOxi);
                // Get Position chart image
                holterReport.ChartPosition.AddRange(WinFormChartUtility.GetHolterChartsImages(sections, ChartType.OXY_Position));
                // Get Vmu chart image
                holterReport.ChartVmu.AddRange(WinFormChartUtility.GetHolterChartsImages(sections, ChartType.OXY_Vmu));

                // Get timer Strings
                List<KeyValuePair<string, string>> timersList = new List<KeyValuePair<string, string>> {new KeyValuePair<string, string>("","")};
                // TimersList starts with an empty pair, so entry i lines up with chart image i:
                // index 0 is the whole session, and each later entry is a section's first and last
                // time, e.g. 22:00:00 to 01:00:05. First and Last need every section to hold at
                // least one point.
                foreach (List<CurvePoint> curvePoints in sections)
                {
                    timersList.Add(new KeyValuePair<string, string>(curvePoints.First().TimeStamp.ToString("HH:mm:ss"), curvePoints.Last().TimeStamp.ToString("HH:mm:ss")));
                }
                holterReport.TimersList = timersList;
            }

            // Average values
            holterReport.TimeAnalized = trialOxi.Duration.ToString();
            // The first point with SpO2 above zero (and on the next line, heart rate above zero)
            // anchors a baseline window from that point to three minutes after it, both ends
            // included. Zero readings count as no signal and are left out of every average here.
            var firstValidSpo2Point = trialOxi.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).FirstOrDefault(cp => cp.SpO2 > 0);
            var firstValidBpmPoint = trialOxi.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).FirstOrDefault(cp => cp.HeartRate > 0);
            // Handle case in which there are no valid points 
            if (firstValidSpo2Point != null)
            {
                // SpO2 mean from all (firstValidSpo2Point != null)
                holterReport.Spo2mean = Math.Round(trialOxi.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).FindAll(cp => cp.SpO2 > 0).Average(cp => cp.SpO2), 1).ToString();
                // SpO2 basal from 3 minutes from started measurement (firstValidSpo2Point != null)
                holterReport.Spo2base = Math.Round(trialOxi.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).Where(cp => cp.SpO2 > 0 && cp.TimeStamp >= firstValidSpo2Point.TimeStamp
                        && cp.TimeStamp <= firstValidSpo2Point.TimeStamp.AddMinutes(3)).Average(cp => cp.SpO2), 1).ToString();
            }
            else 
            {
                // With no SpO2 reading above zero in the whole curve, both SpO2 figures print as
                // dashes instead of an average.
                holterReport.Spo2mean = "--";
                holterReport.Spo2base = "--";
            }
            // Handle case in which there are no valid points 
            if (firstValidBpmPoint != null)
            {
                // Bpm basal from 3 minutes from started measurement (firstValidBpmPoint != null)
                holterReport.BpmBase = Math.Round(trialOxi.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).Where(cp => cp.HeartRate > 0 && cp.TimeStamp >= firstValidBpmPoint.TimeStamp
                        && cp.TimeStamp <= firstValidBpmPoint.TimeStamp.AddMinutes(3)).Average(cp => cp.HeartRate), 1).ToString();
                // Bpm mean from all (firstValidBpmPoint != null)
                holterReport.BpmMean = Math.Round(trialOxi.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).FindAll(cp => cp.HeartRate > 0).Average(cp => cp.HeartRate), 1).ToString();
            }
            else
            {
                // Heart rate follows the same rule: no reading above zero gives dashes for both
                // figures.
                holterReport.BpmBase = "--";
                holterReport.BpmMean = "--";
            }
            // Bpm T-40
            holterReport.BpmT40 = Math.Round(trialOxi.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T40).MeasuredValue, 1).ToString();
            // Bpm T-120
            holterReport.BpmT120 = Math.Round(trialOxi.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T120).MeasuredValue, 1).ToString();
            // Get new parameters 
            TrialOxi trialOximetry = new BelvaDex.SleepOximetry().SleepOximetryAnalisys(trialOxi);
            // The sleep oximetry and heart-rate analyses each return a trial whose Parameters
            // supply the desaturation and pulse-rate variation figures further down; the generic
            // figures keep coming from trialOxi. The T-90, T-89 and T-88 percentages divide the
            // measured seconds by the trial duration, e.g. 1800 s in a 7200 s trial gives 25.0.
            TrialOxi trialhr = new BelvaDex.SleepHr().SleepHrAnalisys(trialOxi);
            // SpO2 min
            holterReport.Spo2Min = Math.Round(trialOxi.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_SPO2MIN).MeasuredValue, 1).ToString();
            // SpO2 max
            holterReport.Spo2Max = Math.Round(trialOxi.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_SPO2MAX).MeasuredValue, 1).ToString();
            // SpO2 T-90 TIME
            holterReport.Spo2T90Time = SecondsToDate((int)trialOxi.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T90).MeasuredValue);
            // SpO2 T-90 PERCENT
            holterReport.Spo2T90perc = Math.Round((trialOxi.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T90).MeasuredValue * 100 / trialOxi.Duration.TotalSeconds), 1).ToString();
            // SpO2 T-89 TIME
            holterReport.Spo2T89Time = SecondsToDate((int)trialOxi.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T89).MeasuredValue);
            // SpO2 T-89 PERCENT
            holterReport.Spo2T89perc = Math.Round((trialOxi.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T89).MeasuredValue * 100 / trialOxi.Duration.TotalSeconds), 1).ToString();
            // SpO2 T-88 TIME
            holterReport.Spo2T88Time = SecondsToDate((int)trialOxi.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T88).MeasuredValue);
            // SpO2 T-88 PERCENT
            holterReport.Spo2T88perc = Math.Round((trialOxi.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T88).MeasuredValue * 100 / trialOxi.Duration.TotalSeconds), 1).ToString();
            //SpO2 T-2/4 PERCENT
            holterReport.Spo2T2Perc = "0";
            holterReport.Spo2T4Perc = "0";
            // bpm base
            holterReport.BpmBase = Math.Round(trialOxi.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_BASEBPM).MeasuredValue, 1).ToString();
            // bpm AVG
            holterReport.BpmMean = Math.Round(trialOxi.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_HRAVG).MeasuredValue, 1).ToString();
            // bpm Min
            holterReport.BpmMin = Math.Round(trialOxi.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_HRMIN).MeasuredValue, 1).ToString();
            // bpm Max
            holterReport.BpmMax = Math.Round(trialOxi.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_HRMAX).MeasuredValue, 1).ToString();
            // bpm T-40
            holterReport.BpmT40 = Math.Round(trialOxi.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T40).MeasuredValue * 100 / trialOxi.Duration.TotalSeconds, 1).ToString();
            // bpm T-120
            holterReport.BpmT120 = Math.Round(trialOxi.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T120).MeasuredValue * 100 / trialOxi.Duration.TotalSeconds, 1).ToString();
            // bpm Bradycardia%
            holterReport.BradycardiaPerc = Math.Round(trialOxi.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_BRADY_TIME_SECONDS).MeasuredValue, 1).ToString();
            // bpm TachyCardia%
            holterReport.TachycardiaPerc = Math.Round(trialOxi.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_TACHY_TIME_SECONDS).MeasuredValue, 1).ToString();
            //New Report Sections
            // Total desaturations
            holterReport.TotalDesaturationEvents = 
                Math.Round(trialOximetry.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_NUMDESAT).MeasuredValue,
                1).ToString();
            // Spo2 mean duration
            holterReport.Spo2meanDesaturationDuration = 
                Math.Round(trialOximetry.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_AVGDESATLEN).MeasuredValue, 
                1).ToString();
            // Desaturation peak
            holterReport.DesaturationPeak = 
                Math.Round(trialOximetry.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_MAXDROP).MeasuredValue,
                1).ToString();
            // Mean desaturation 
            Parameter p = trialOximetry.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_AVGDROPS);
            // Unlike its neighbours, the mean desaturation goes through GetParameterValueString,
            // so a missing parameter prints dashes instead of being dereferenced.
            holterReport.MeanDesaturation = GetParameterValueString(p);
            // Max duration desaturation
            holterReport.MaxDurationDesaturation = 
                Math.Round(trialOximetry.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_MAXDESATLEN).MeasuredValue, 
                1).ToString();
            // SpO2 Time <89
            holterReport.Spo2nod89 = 
                SecondsToDate((int)(trialOximetry.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_NOD89DURATION).MeasuredValue));
            // SpO2 Time <90
            holterReport.Spo2nod90 = 
                SecondsToDate((int)(trialOximetry.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_NOD85DURATION).MeasuredValue));
            //  SpO2 Time <95
            holterReport.Spo2nod4 = 
                SecondsToDate((int)(trialOximetry.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_NOD4DURATION).MeasuredValue));
            // Global desaturation index
            holterReport.DeltaIndex = 
                Math.Round(trialOxi.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_DELTAINDEX).MeasuredValue, 
                1).ToString();
            //  Variation index HR
            holterReport.VariationIndexPulseRate = 
                Math.Round(trialhr.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_HR_INDEX).MeasuredValue, 
                1).ToString();
            // Total HR Variations
            holterReport.TotalPulseRateVariations = 
                Math.Round(trialhr.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_HR_VAR_NUM).MeasuredValue, 
                1).ToString();

            // Local Method //
            string GetParameterValueString(Parameter parameter)
            {
                // A null parameter rounds as 0; a present one is rounded to one decimal, e.g. 3.46
                // gives 3.5.
                string valueStr = Math.Round(parameter?.MeasuredValue ?? 0, 1).ToString();
                // NaN and any value that rounds to 0 both print as dashes.
                return valueStr == "NaN" || valueStr == "0" ? "--" : valueStr;
            }
        }

        /// <summary>
        /// Starts a new section at the first point lying more than three hours after the current
        /// section's first point. E.g. hourly points at 0 h to 7 h give cuts {0, 4}, so the
        /// sections hold points 0-3 and 3-7. Each section after the first starts one point early
        /// and repeats the previous section's last point. An empty curve yields one empty section.
        /// </summary>
        private static List<List<CurvePoint>> getHolterChartSections(SessionOxi sessionOxi)
        {
            // The test uses strict greater-than, so a point exactly three hours after the section
            // start stays in that section.
            double numHours = 3;
            List<CurvePoint> curvePoints = sessionOxi.TrialOxi.CurvePoints;
            List<List<CurvePoint>> list = new List<List<CurvePoint>>();
            int firstPoint = 0;
            // Index 0 is always a cut, so the first section starts at the first point.
            List<int> cutPoints = new List<int> { 0 };
            for (int i = 0; i < curvePoints.Count; i++)
            {
                // If more than x hours are between points then it's time to separate pages
                if ((curvePoints[i].TimeStamp - curvePoints[firstPoint].TimeStamp).TotalHours > numHours)
                {
                    cutPoints.Add(i);
                    firstPoint = i;
                }
            }
            // Cut CurvePoints into sections (will be pages)
            for (int i = 0; i < cutPoints.Count; i++)
            {
                // Stepping back one index makes neighbouring sections share a point; for the first
                // cut the -1 is clamped to 0.
                int firstIndex = cutPoints[i] - 1;
                if (firstIndex < 0) firstIndex = 0;
                // The last section runs to the end of the curve.
                int lastIndex = i < cutPoints.Count - 1 ? cutPoints[i + 1] : curvePoints.Count;
                List<CurvePoint> r = curvePoints.GetRange(firstIndex, lastIndex - firstIndex);
                list.Add(r);
            }
            return list;
        }
        /// <summary>
        /// Stored Borg values are tenths, e.g. 35 prints as about 3.5 (float arithmetic, current
        /// culture).
        /// </summary>
        private static string getBorgValue(int borgValue)
        {
            return (borgValue * 0.1f).ToString();
        }

        /// <summary>
        /// Copies header, logo and software fields from the configuration, adds date, device and
        /// calibration data unless the print type is PDF_SIGNATURE, then report text and
        /// signatures, and ends with FillPatientData. Unless the print type is PDF_SIGNATURE, the
        /// session must hold at least one trial.
        /// </summary>
        private static void FillCommonData(ReportPatient report, Session session, PrintConfiguration printConfiguration)
        {
            // Enable/Disable fields
            report.CompanyInfo = printConfiguration.CompanyInfo;
            report.CompanyLogo = printConfiguration.CompanyLogo;
            report.LogoStretch = printConfiguration.LogoStretch;
            report.SubHeader1 = printConfiguration.HeaderText1;
            report.SubHeader2 = printConfiguration.HeaderText2;
            report.SubHeader3 = printConfiguration.HeaderText3;
            report.ManufacturerLogo = printConfiguration.ManufacturerLogo;
            report.ReportPrintType = printConfiguration.PrintType;
            // True only for the four oximetry print types listed.
            report.IsOxyReport = printConfiguration.PrintType == PrintType.OXI_GENERIC || printConfiguration.PrintType == PrintType.OXI_SLEEP
                || printConfiguration.PrintType == PrintType.OXI_6MWT || printConfiguration.PrintType == PrintType.OXI_HOLTER ? true : false;
            if (printConfiguration.PrintType != PrintType.PDF_SIGNATURE)
            {
                // Date, time and instrument come from the first trial only.
                Trial trial = session.Trials[0];
                // Date and instrument used
                report.DateTime = trial.DateAndTime.ToShortDateString() + " " + trial.DateAndTime.ToShortTimeString();
                if (trial.Device != null)
                {
                    report.InstrumentUsed = trial.Device?.Name + " s/n " + trial.Device?.SerialNumber;
                }
                // The calibration line and the ethnic correction apply only to these spirometry
                // print types, and only when the session is a SessionSpiro.
                if (printConfiguration.PrintType == PrintType.FVC_ATS_STANDARD ||
                    printConfiguration.PrintType == PrintType.FVC_NIOSH_OSHA_STAGGERED ||
                    printConfiguration.PrintType == PrintType.FVC_WINSPIROPRO_CLASSIC ||
                    printConfiguration.PrintType == PrintType.FVC_BRONCHO_CHALLENGE ||
                    printConfiguration.PrintType == PrintType.FVC_SVC_ATS_STANDARD ||
                    printConfiguration.PrintType == PrintType.FVC_CRONOLOGY ||
                    printConfiguration.PrintType == PrintType.SA_FVC_WINSPIROPRO_CLASSIC)
                {
                    if (session is SessionSpiro)
                    {
                        // Takes the most recent undeleted trial by date and skips null entries.
                        TrialSpiro lastTrial = ((SessionSpiro)session).GetUndeletedTrials().OrderByDescending(x => x.DateAndTime).Cast<TrialSpiro>().FirstOrDefault(x => x != null);
                        string last_calibration = "N/A";
                        // A calibration check on or before a fixed cutoff date, including a
                        // default DateTime, leaves the text as N/A.
                        if (lastTrial != null && lastTrial.LastCalibrationCheck > new DateTime(2013, 9, 1))
                        {
                            last_calibration = lastTrial.LastCalibrationCheck.ToString();
                            // Drops the last three characters of the date-time text; with a format
                            // ending in :ss, this removes the seconds.
                            last_calibration = last_calibration.Remove(last_calibration.Length - 3);
                        }
                        // Reads the report's own ShowLastCalibrationDate, so that flag must be set
                        // before this method runs; the text is only appended when the flag is on.
                        if (report.ShowLastCalibrationDate)
                        {
                            report.InstrumentUsed += Environment.NewLine + strings3.LastCalibrationApplied + ": " + last_calibration;
                        }
                        report.CorrectionValue = TordaTix.Utilities.EthnicityUtilities.GetEthnicGroupCorrection(session.Patient.Ethnicity);
                    }
                }
            }
            // Technician
            report.TestConditions = session.TestConditions == null ? "" : session.TestConditions;
            string medicalReport = session.MedicalReport ?? string.Empty;
            // A session recalculated after a patient data change gets a notice line ahead of the
            // medical report.
            report.MedicalReport = session.Status == SessionStatus.RECALC_FOR_PATIENT_DATA_CHANGE ? strings.ModifiedPatientSession + Environment.NewLine + medicalReport :
                medicalReport;
            // The additional report goes on a new line, or becomes the whole text when the report
            // is still empty.
            if (!string.IsNullOrEmpty(printConfiguration.AdditionalReport))
            {
                report.MedicalReport += string.IsNullOrEmpty(report.MedicalReport) ? printConfiguration.AdditionalReport :
                    (Environment.NewLine + printConfiguration.AdditionalReport);
            }
            // A signature stream is created only when image bytes exist and are not empty;
            // otherwise it is null.
            report.DoctorSignatureStream = session.DoctorSignature?.SignatureImageBytes != null && session.DoctorSignature?.SignatureImageBytes.Count() != 0 ?
                new MemoryStream(session.DoctorSignature.SignatureImageBytes) : null;
            report.TechnicianSignatureStream = session.TechnicianSignature?.SignatureImageBytes != null && session.TechnicianSignature?.SignatureImageBytes.Count() != 0 ?
                new MemoryStream(session.TechnicianSignature.SignatureImageBytes) : null;
            report.Signature = session.Doctor;
            report.Technician = session.Technician;
            report.TechnicianComment = session.TechnicianComment;
            report.SoftwareName = printConfiguration.SoftwareName;
            report.SoftwareVersion = printConfiguration.SoftwareVersion;
            // Patient fields are filled last; the print options decide whether ethnicity and
            // demographics show, and the metric setting picks the units.
            FillPatientData(report, session, printConfiguration.GetOptionValue(PrintOption.ShowPatientEthnicity),
                printConfiguration.GetOptionValue(PrintOption.ShowPatientDemographics), printConfiguration.IsUnitOfMeasureMetric);
        }
        /// <summary>
        /// session.Patient and session.PatientDetails are read without null checks, so both must be
        /// set.
        /// </summary>
        private static void FillPatientData(ReportPatient report, Session session, bool ShowPatientEthnicity, bool ShowPatientDemographics, bool IsUnitOfMeasureMetric)
        {
            Patient patient = session.Patient;
            PatientDetails patientDetails = session.PatientDetails;
            // Age
            report.PatientAge = ((int)patient.CalculateAge(session.DateAndTime)).ToString();
            // BMI
            report.PatientBMI = patientDetails.Bmi.ToString();
            // Date of birth
            report.PatientDateOfBirth = patient.DateOfBirth.ToShortDateString();
            // Ethnic group
            report.PatientEthnicGroup = ShowPatientEthnicity ? patient.Ethnicity.ToCustomString() : "- - -";
            // Gender
            report.PatientGender = patient.Gender == GenderCode.Male ? strings.Male :
                strings.Female;
            // Groups
            report.PatientGroup = string.Join(", ", patientDetails.GroupList);
            // Work Lists
            if (patient.Worklists?.Count > 0) { report.PatientWorkLists = String.Join(", ", patient.Worklists.Where(w => w.Worklist != null).Select(w => w.Worklist.Name)); }
            // Height
            string heightStr;
            // Metric prints centimetres. Otherwise the height prints as feet and inches: e.g. 175
            // cm is about 68.9 in, rounded to 69, which gives 5 feet and 9 inches, printed "5 / 9
            // ft/in".
            if (IsUnitOfMeasureMetric)
            {
                heightStr = patientDetails.Height.ToString() + " cm";
            }
            else
            {
                var heightInches = (int)Math.Round(MeasureUnitConverter.ConvertMeasureUnit(MeasureUnitCode.cm, patientDetails.Height, MeasureUnitCode.inch));
                var heightFeet = (int)(heightInches / 12.0);
                heightInches -= heightFeet * 12;
                heightStr = heightFeet.ToString() + " / " + heightInches.ToString() + " ft/in";
            }
            report.PatientHeight = heightStr;
            // Any StudyID, even an empty one, puts dashes in place of code and names, and so does
            // turning demographics off. The StudyID itself is printed only when it has text.
            if (patient.StudyID != null || !ShowPatientDemographics)
            {
                report.PatientCode = "- - -";
                report.PatientName = "- - -";
                report.PatientLastName = "- - -";
                if (!String.IsNullOrEmpty(patient.StudyID))
                {
                    report.StudyID = patient.StudyID;
                }
            }
            else
            {
                report.PatientCode = patient.Code == null ? "" : patient.Code;
                report.PatientName = patient.FirstName;
                report.PatientLastName = patient.LastName;
            }
            // Missing pack years print as 0. The format pads to two integer digits and keeps up to
            // two decimals, e.g. 5 gives "05" and 12.5 gives "12.5".
            report.PatientPackYear = patientDetails.PacketYears.GetValueOrDefault().ToString("00.##");
            report.Company = patient.Company;
            // Smoking state
            report.PatientSmoke = patientDetails.SmokingStatus.ToCustomString();
            // Weight
            report.PatientWeight = IsUnitOfMeasureMetric ? patientDetails.Weight.ToString() + " kg" :
                Math.Round(MeasureUnitConverter.ConvertMeasureUnit(MeasureUnitCode.kg, patientDetails.Weight, MeasureUnitCode.lb), 1).ToString() + " lbs";

        }

        /// <summary>
        /// With no archive or no sessions, this only clears lockTaken. Otherwise every session
        /// takes the stored patient, the PDF streams are built and the stopwatch stops; streams is
        /// assigned before lockTaken turns false.
        /// </summary>
        private void OnArchiveParsingComplete(object sender, ArchiveParsingCompleteArgs e)
        {
            if (e.Archive == null || e.Archive.Sessions.Count == 0)
            {
                this.lockTaken = false;
                return;
            }
            // Set patient's data fixed by user
            foreach (Session session in e.Archive.Sessions)
            {
                // Replaces the patient held in the archive with _patient, so the reports use the
                // patient data set by the user.
                session.Patient = _patient;
            }
            // Generate Stream to save the PDF
            this.streams = MileLix.Print.CreatePdfReportsFromSessions(e.Archive.Sessions, _conclusion, _pdfHeader, _doctorName);
            this.sw.Stop();
            this.lockTaken = false;
        }

        /// <summary>
        /// Batch variant: instead of the lock, it reports through OnCreatePdfFromArchiveComplete,
        /// passing null streams for a missing or empty archive. The event is invoked directly, so a
        /// subscriber must be attached before parsing completes.
        /// </summary>
        private void OnArchiveParsingCompleteBatch(object sender, ArchiveParsingCompleteArgs e)
        {
            if (e.Archive == null || e.Archive.Sessions.Count == 0)
            {
                OnCreatePdfFromArchiveComplete.Invoke(sender, new CreatePdfFromArchiveCompleteArgs(null));
                return;
            }
            //create a lot of pdf from a LOT OF SESSIONS

            foreach (Session session in e.Archive.Sessions)
            {
                session.Patient = _patient;
            }
            CreatePdfFromArchiveCompleteArgs args = new(MileLix.Print.CreatePdfReportsFromSessions(e.Archive.Sessions, _conclusion, _pdfHeader, _doctorName));

            // The stopwatch stops before the event fires.
            this.sw.Stop();
            OnCreatePdfFromArchiveComplete.Invoke(sender, args);
        }
        /// <summary>
        /// Formats seconds as hh:mm:ss, e.g. 3725 gives 62 minutes and 1 hour, then 2 minutes and 5
        /// seconds, so "01:02:05". Hours are not capped at 24: 360000 seconds prints "100:00:00".
        /// </summary>
        private static string SecondsToDate(int seconds)
        {
            int h = 0;
            int m = 0;
            int s = 0;

            m = seconds / 60;
            h = m / 60;
            m = m - (h * 60);

            // Seconds left over after whole minutes, by integer division.
            s = seconds - (seconds / 60 * 60);

            string hs = "00";
            string ms = "00";
            string ss = "00";

            // Each part below ten gets a leading zero; a zero part keeps its "00" default.
            if (h != 0)
            {
                if (h >= 10)
                    hs = h.ToString();
                else
                    hs = "0" + h.ToString();
            }

            if (m != 0)
            {
                if (m >= 10)
                    ms = m.ToString();
                else
                    ms = "0" + m.ToString();
            }

            if (s != 0)
            {
                if (s >= 10)
                    ss = s.ToString();
                else
                    ss = "0" + s.ToString();
            }

            return hs + ":" + ms + ":" + ss;
        }

        /// <summary>
        /// Change between two Borg values stored in tenths, e.g. start 20 and end 45 give about
        /// 2.5; a drop gives a negative value.
        /// </summary>
        private static string GetCHG(int start, int end)
        {
            float c_start = start * 0.1f;
            float c_end = end * 0.1f;
            return (c_end - c_start).ToString();
        }

        /// <summary>
        /// Asks ParserUtils whether this device type and firmware report pressure, temperature and
        /// humidity.
        /// </summary>
        private static bool NeedToManageAdditionalCalibrationInfo(DeviceInfo deviceInfo)
        {
            return ParserUtils.HasPressureTemperatureHumidityCapabilities(deviceInfo.TypeId, deviceInfo.FirmwareVersion);
        }

    }
}

/*
 * Turns spirometry and oximetry sessions into tab-separated text blocks and returns them as a list
 * with one WXPDataFiles per session. ExportSessions walks the sessions and stores each session's
 * date and time in the sesDate and sesTime fields before it calls any string builder. Every
 * builder reads those fields for its SESSIONDATE and SESSIONTIME header rows. A spirometry session
 * fills up to three per-trial blocks, an optional post-bronchodilator block and a summary table,
 * while an oximetry session fills one block built from fixed parameter codes. The GetParameter
 * overloads and the unit mapper are lookup helpers shared by the builders, and every row ends with
 * CR LF.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BradeRio;

namespace ZalvaZa.Services
{
    /// <summary>
    /// The exporter keeps per-session state in instance fields, so calls on one instance
    /// interleaved from different threads could mix one session's date and time into another
    /// session's text.
    /// </summary>
    public class WXPExporter : MellaLorer<List<WXPDataFiles>>
    {
        #region private properties
        /// <summary>
        /// Session date in dd/MM/yyyy form; in a custom format string the slash is the date
        /// separator, so it is replaced by the current culture's separator.
        /// </summary>
        private string sesDate;
        /// <summary>
        /// Time on a 24-hour clock with literal dots, so 14:05:09 becomes 14.05.09.
        /// </summary>
        private string sesTime;
        /// <summary>
        /// Column and row separators for every builder except GetSpiroResultsWxpString, which
        /// declares its own locals with the same values.
        /// </summary>
        private string tab = '\t'.ToString();
        private string crlf = "\r\n";
        #endregion
        #region PUBLIC METHODS
        /// <summary>
        /// Flattens the sessions of all patients, in patient order, into one list, so the result
        /// has one entry per session rather than per patient, and anonymousUser keeps its default
        /// of false.
        /// </summary>
        public override List<WXPDataFiles> ExportPatients(List<Patient> patients)
            => ExportSessions(patients.SelectMany(p => p.Sessions).ToList());

        public override List<WXPDataFiles> ExportSessions(List<Session> sessions, bool anonymousUser = false)
        {
            List<WXPDataFiles> returnValue = new List<WXPDataFiles>();
            // Every session adds exactly one WXPDataFiles, in input order; a session that is
            // neither spiro nor oxi still adds one, with all its fields left at their defaults.
            foreach (Session session in sessions)
            {
                WXPDataFiles wxpFile = new WXPDataFiles();
                // These fields must be set before the builders below run, because each builder
                // writes them into its header rows.
                this.sesDate = session.DateAndTime.ToString("dd/MM/yyyy");
                this.sesTime = session.DateAndTime.ToString("HH.mm.ss");
                // gestione spiro
                if (session is SessionSpiro)
                {
                    SessionSpiro spiro = session as SessionSpiro;

                    // The overall best trial is fetched once and passed to every per-trial block,
                    // so the SESSIONBEST rows in all three blocks come from this same trial; it is
                    // also the baseline for the post-bronchodilator change.
                    BradeRio.TrialSpiro trialPreSelected = spiro.GetBestTrial();
                    int i = 0;
                    // At most three trials, best first; the counter sends the first to Results,
                    // the second to Results2ndBest and the third to Results3rdBest, and with fewer
                    // trials the later fields stay unset.
                    foreach (var trial in spiro.GetTrialsOrderedByBest().Take(3))
                    {
                        // extract result
                        string results = GetTrialPreWxpString(spiro, trial, trialPreSelected);
                        i++;
                        switch (i)
                        {
                            case 1:
                                wxpFile.Results = results;
                                break;
                            case 2:
                                wxpFile.Results2ndBest = results;
                                break;
                            case 3:
                                wxpFile.Results3rdBest = results;
                                break;
                        }
                    }
                    // Only the single best post FVC trial is exported; when there is none,
                    // ResultsPostBd stays unset.
                    List<TrialSpiro> bestPostTrials = spiro.GetTrialsOrderedByBest(BradeRio.TrialTypeCode.FVC, BradeRio.PrePostTrialCode.Post).Take(1).ToList();
                    if (bestPostTrials.Count == 1)
                    {
                        wxpFile.ResultsPostBd = GetTrialPostWxpString(bestPostTrials[0], trialPreSelected);
                    }
                    wxpFile.SpiroResults = GetSpiroResultsWxpString(spiro);
                }//gestione Oximetria
                else if (session is SessionOxi)
                {
                    wxpFile.ResultsOxi = GetTrialOxiWxpString((SessionOxi)session);
                }
                returnValue.Add(wxpFile);
            }
            return returnValue;
        }
        /// <summary>
        /// Builds one per-trial block: the header, then one row per trial parameter sorted by code
        /// (name, unit, measured, predicted, percent predicted), then SESSIONBEST rows taken from
        /// tsBest for FVC, FEV1, PEF and FEV1/FVC, then the interpretation, the ATS 2005 grade, the
        /// ATS 2019 grades, the technician comment and a REPRODUCIBILITY line with no value.
        /// </summary>
        private string GetTrialPreWxpString(SessionSpiro s, TrialSpiro ts, TrialSpiro tsBest)
        {
            // intestazione
            string txt = "";
            txt += "SESSIONDATE" + tab + this.sesDate + crlf;
            txt += "SESSIONTIME" + tab + this.sesTime + crlf;
            string parName = "";
            string par_um = "";
            string par_att = "";
            string par_pre = "";
            string par_per = "";
            foreach (ParameterSpiro p in ts.Parameters.OrderBy(x => x.Code).ToList())
            {
                // Overwrites the parameter's PredictedValue with the session-level predicted value
                // for the same code, so the trial's parameter object itself is changed; a code
                // missing from BestAndPredictedValues gives 0, not NaN.
                p.PredictedValue = GetPredictedValueFromSpirometryDetails(s.SpirometryDetails, p.Code);
                parName = p.Name;
                par_um = FromValneviaToWxp_MeasureUnit(p.MeasureUnit);
                // A NaN is written as the fixed text 0,0 (the percent column as 0); any other
                // value is rounded to two decimals and formatted with the current culture, so
                // 3.456 prints as 3.46 or 3,46 depending on the culture.
                par_att = double.IsNaN(p.MeasuredValue) ? "0,0" : Math.Round(p.MeasuredValue, 2).ToString();
                par_pre = double.IsNaN(p.PredictedValue) ? "0,0" : Math.Round(p.PredictedValue, 2).ToString();
                par_per = double.IsNaN(p.MeasuredValuePercPred) ? "0" : Math.Round(p.MeasuredValuePercPred, 2).ToString();
                txt += parName + tab + par_um + tab + par_att + tab + par_pre + tab + par_per + crlf;
            }
            // stampa i risultati dei parametri best del test scelto
            ParameterSpiro par;
            // Each best row is written only if tsBest has that parameter; a missing code drops the
            // row entirely rather than writing zeros.
            par = this.GetParameter(BradeRio.ParameterCode.FVC, tsBest);
            if (par != null)
            {
                par.PredictedValue = GetPredictedValueFromSpirometryDetails(s.SpirometryDetails, par.Code);
                par_um = FromValneviaToWxp_MeasureUnit(par.MeasureUnit);
                par_att = double.IsNaN(par.MeasuredValue) ? "0,0" : Math.Round(par.MeasuredValue, 2).ToString();
                par_pre = double.IsNaN(par.PredictedValue) ? "0,0" : Math.Round(par.PredictedValue, 2).ToString();
                par_per = double.IsNaN(par.MeasuredValuePercPred) ? "0" : Math.Round(par.MeasuredValuePercPred, 2).ToString();
                txt += "SESSIONBESTFVC" + tab + par_um + tab + par_att + tab + par_pre + tab + par_per + crlf;
            }
            par = this.GetParameter(BradeRio.ParameterCode.FEV1, tsBest);
            if (par != null)
            {
                par.PredictedValue = GetPredictedValueFromSpirometryDetails(s.SpirometryDetails, par.Code);
                par_um = FromValneviaToWxp_MeasureUnit(par.MeasureUnit);
                par_att = double.IsNaN(par.MeasuredValue) ? "0,0" : Math.Round(par.MeasuredValue, 2).ToString();
                par_pre = double.IsNaN(par.PredictedValue) ? "0,0" : Math.Round(par.PredictedValue, 2).ToString();
                par_per = double.IsNaN(par.MeasuredValuePercPred) ? "0" : Math.Round(par.MeasuredValuePercPred, 2).ToString();
                txt += "SESSIONBESTFEV1" + tab + par_um + tab + par_att + tab + par_pre + tab + par_per + crlf;
            }
            par = this.GetParameter(BradeRio.ParameterCode.PEF, tsBest);
            if (par != null)
            {
                par.PredictedValue = GetPredictedValueFromSpirometryDetails(s.SpirometryDetails, par.Code);
                par_um = FromValneviaToWxp_MeasureUnit(par.MeasureUnit);
                par_att = double.IsNaN(par.MeasuredValue) ? "0,0" : Math.Round(par.MeasuredValue, 2).ToString();
                par_pre = double.IsNaN(par.PredictedValue) ? "0,0" : Math.Round(par.PredictedValue, 2).ToString();
                par_per = double.IsNaN(par.MeasuredValuePercPred) ? "0" : Math.Round(par.MeasuredValuePercPred, 2).ToString();
                txt += "SESSIONBESTFPEF" + tab + par_um + tab + par_att + tab + par_pre + tab + par_per + crlf;
            }
            par = this.GetParameter(BradeRio.ParameterCode.FEV1FVC, tsBest);
            if (par != null)
            {
                par.PredictedValue = GetPredictedValueFromSpirometryDetails(s.SpirometryDetails, par.Code);
                par_um = FromValneviaToWxp_MeasureUnit(par.MeasureUnit);
                par_att = double.IsNaN(par.MeasuredValue) ? "0,0" : Math.Round(par.MeasuredValue, 2).ToString();
                par_pre = double.IsNaN(par.PredictedValue) ? "0,0" : Math.Round(par.PredictedValue, 2).ToString();
                par_per = double.IsNaN(par.MeasuredValuePercPred) ? "0" : Math.Round(par.MeasuredValuePercPred, 2).ToString();
                txt += "SESSIONBESTFFEV1/FVC" + tab + par_um + tab + par_att + tab + par_pre + tab + par_per + crlf;
            }
            string interpretazione = s.SpirometryDetails.GetInterpretation();
            txt += "INTERPRETATION " + tab + interpretazione + crlf;

            // Enum.GetName returns null for a value that QualityControlGradeCode does not define,
            // and a null concatenates as an empty field.
            string score = Enum.GetName(typeof(QualityControlGradeCode), s.SpirometryDetails.ATS2005QualityControlGradePRE);
            txt += "QUALITYGRADE" + tab + score + crlf;

            // Defaults to the name of UNKNOWN; only sessions graded under the ATS 2019 version get
            // the text in the form FVC grade, FEV1 grade.
            string scoreNew = Enum.GetName(typeof(QualityControlGradeCode), QualityControlGradeCode.UNKNOWN);
            if (s.SpirometryDetails.QualityControlGradeVersion == BradeRio.QualityControlGradeVersion.ATS_2019)
            {
                scoreNew = "FVC " + Enum.GetName(typeof(QualityControlGradeCode), s.SpirometryDetails.FvcQualityControlGrade);
                scoreNew += ", FEV1 " + Enum.GetName(typeof(QualityControlGradeCode), s.SpirometryDetails.Fev1QualityControlGrade);
            }

            txt += "QUALITYGRADEATS2019" + tab + scoreNew + crlf;

            string comment = s.TechnicianComment;
            txt += "QUALITYREPORT" + tab + comment + crlf;

            txt += "REPRODUCIBILITY" + crlf;
            return txt;
        }

        /// <summary>
        /// The first entry with a matching code wins; with no match, the null-conditional and
        /// null-coalescing operators yield 0.
        /// </summary>
        private double GetPredictedValueFromSpirometryDetails(SpirometryDetails spirometryDetails, ParameterCode code)
        {
            return spirometryDetails.BestAndPredictedValues.FirstOrDefault(p => p.Code == code)?.PredictedValue ?? 0;
        }

        /// <summary>
        /// Writes the header and, only for a post-bronchodilator trial, one row per parameter in
        /// the trial's own order, with the percent change against the same code in tsBest; any
        /// other post type returns just the two header rows.
        /// </summary>
        private string GetTrialPostWxpString(TrialSpiro ts, TrialSpiro tsBest)
        {
            // intestazione
            string txt = "";
            txt += "SESSIONDATE" + tab + this.sesDate + crlf;
            txt += "SESSIONTIME" + tab + this.sesTime + crlf;
            if (ts.TypeOfPost == PostTrialCode.PostBronchodilator)
            {
                foreach (ParameterSpiro p in ts.Parameters)
                {
                    string parName = p.Name;
                    string par_um = FromValneviaToWxp_MeasureUnit(p.MeasureUnit);
                    string par_att = double.IsNaN(p.MeasuredValue) ? "0,0" : Math.Round(p.MeasuredValue, 2).ToString();
                    string par_per = double.IsNaN(p.MeasuredValuePercPred) ? "0" : Math.Round(p.MeasuredValuePercPred, 2).ToString();
                    // The matching pre parameter is taken from tsBest and used without a null
                    // check, so every code in the post trial is expected to be present in tsBest
                    // too.
                    ParameterSpiro pt = this.GetParameter(p.Code, tsBest);
                    // The change is (post - pre) / pre * 100, rounded to one decimal: pre 3.00 and
                    // post 3.30 give 10; a pre value of 0 or NaN writes 0 instead of dividing.
                    string par_chg = (pt.MeasuredValue == 0 || double.IsNaN(pt.MeasuredValue)) ? "0" : Math.Round(((p.MeasuredValue - pt.MeasuredValue) / pt.MeasuredValue * 100), 1).ToString();
                    txt += parName + tab + par_um + tab + par_att + tab + par_per + tab + par_chg + crlf;
                }
            }
            return txt;
        }
        /// <summary>
        /// Builds the session summary table: header rows, a column-title row, the session Id, one
        /// row per session best parameter with its limits, prediction, z-score and post values,
        /// then the prediction equations, interpretation, quality grades and the details of one
        /// chosen trial.
        /// </summary>
        private string GetSpiroResultsWxpString(SessionSpiro s)
        {
            string columnSeparator = '\t'.ToString();// tabulatore
            string riga = "\r\n";
            string parName = "";
            string par_um = "";
            string par_lln = "";
            string par_uln = "";
            string par_pre = "";
            string par_att = "";
            string par_per = "";
            string par_zsc = "";
            string par_pos = "0";
            string par_ppos = "0";
            string par_chg = "0";
            // intestazione
            string txt = "";
            txt += "SESSIONDATE" + columnSeparator + this.sesDate + riga;
            txt += "SESSIONTIME" + columnSeparator + this.sesTime + riga;
            txt += "PARAM" + columnSeparator + "UM" + columnSeparator + "LLN" + columnSeparator + "ULN" + columnSeparator + "PRED";
            txt += columnSeparator + "BEST" + columnSeparator + "% PRED" + columnSeparator + "Zscore" + columnSeparator + "POST" + columnSeparator + "% PRED" + columnSeparator + "% CHG" + riga;

            txt += "ID" + columnSeparator + s.Id + riga;
            // risultati predetti
            List<ParameterSpiro> bestAndPredictedValues = s.SpirometryDetails.BestAndPredictedValues;
            List<ParameterSpiro> bestPostValues = s.SpirometryDetails.BestPostValues;
            // Rows follow the order of BestAndPredictedValues; unlike the per-trial blocks, values
            // here are rounded with no NaN replacement, so a NaN prints as the culture's NaN
            // symbol.
            foreach (ParameterSpiro p in bestAndPredictedValues)
            {
                parName = p.Name;
                par_um = FromValneviaToWxp_MeasureUnit(p.MeasureUnit);
                par_lln = Math.Round(p.LlnValue, 2).ToString();
                par_uln = Math.Round(p.UlnValue, 2).ToString();
                par_pre = Math.Round(p.PredictedValue, 2).ToString();
                par_att = Math.Round(p.MeasuredValue, 2).ToString();
                par_per = Math.Round(p.MeasuredValuePercPred, 2).ToString();
                par_zsc = Math.Round(p.zScoreValue, 2).ToString();

                // The post columns come from the same code in BestPostValues; the else branch
                // resets them to 0 so that a row with no post value never reuses the previous
                // row's numbers.
                ParameterSpiro pb = this.GetParameter(p.Code, bestPostValues);
                if (pb != null)
                {
                    par_pos = Math.Round(pb.MeasuredValue, 2).ToString();
                    par_ppos = Math.Round(pb.MeasuredValuePercPred, 2).ToString();
                    // This is the same percent change as in the post block, but the baseline is
                    // the session best value: best 2.50 and post 2.75 give 10.
                    par_chg = (p.MeasuredValue == 0 || double.IsNaN(p.MeasuredValue)) ? "0" : Math.Round(((pb.MeasuredValue - p.MeasuredValue) / p.MeasuredValue * 100), 1).ToString();
                }
                else
                {
                    par_pos = "0";
                    par_ppos = "0";
                    par_chg = "0";
                }

                txt += parName + columnSeparator + par_um + columnSeparator + par_lln + columnSeparator + par_uln + columnSeparator + par_pre + columnSeparator + par_att +
                     columnSeparator + par_per + columnSeparator + par_zsc + columnSeparator + par_pos + columnSeparator + par_ppos + columnSeparator + par_chg + riga;
            }
            txt += "PREDICTION EQUATIONS" + columnSeparator + s.SpirometryDetails.PrimaryPredictedProvider.ToCustomString() + riga;
            string interpretazione = s.SpirometryDetails.GetInterpretation();
            txt += "INTERPRETATION" + columnSeparator + interpretazione + riga;
            // get the grade score
            string gradePre = "UNKNOWN";
            // For grading versions other than ATS 2019, the POST grade is preferred and the PRE
            // grade is used only when POST is UNKNOWN; for ATS 2019 this row stays UNKNOWN.
            if (s.SpirometryDetails.QualityControlGradeVersion != BradeRio.QualityControlGradeVersion.ATS_2019)
            {
                if (s.SpirometryDetails.ATS2005QualityControlGradePOST == QualityControlGradeCode.UNKNOWN)
                {
                    gradePre = s.SpirometryDetails.ATS2005QualityControlGradePRE.ToCustomString();
                }
                else
                {
                    gradePre = s.SpirometryDetails.ATS2005QualityControlGradePOST.ToCustomString();
                }
            }
            txt += "QUALITY GRADE" + columnSeparator + gradePre + riga;

            string gradeNew = "UNKNOWN";
            // For ATS 2019, the FEV1 POST grade decides the source of both grades: if it is
            // UNKNOWN, both FVC and FEV1 come from the pre grades, otherwise both come from the
            // POST grades.
            if (s.SpirometryDetails.QualityControlGradeVersion == BradeRio.QualityControlGradeVersion.ATS_2019)
            {
                if (s.SpirometryDetails.Fev1QualityControlGradePOST == QualityControlGradeCode.UNKNOWN)
                {
                    gradeNew = "FVC " + Enum.GetName(typeof(QualityControlGradeCode), s.SpirometryDetails.FvcQualityControlGrade);
                    gradeNew += ", FEV1 " + Enum.GetName(typeof(QualityControlGradeCode), s.SpirometryDetails.Fev1QualityControlGrade);
                }
                else
                {
                    gradeNew = "FVC " + Enum.GetName(typeof(QualityControlGradeCode), s.SpirometryDetails.FvcQualityControlGradePOST);
                    gradeNew += ", FEV1 " + Enum.GetName(typeof(QualityControlGradeCode), s.SpirometryDetails.Fev1QualityControlGradePOST);
                }
            }
            txt += "QUALITYGRADEATS2019" + columnSeparator + gradeNew + riga;

            // retrieve comments
            TrialSpiro ts = s.GetBestTrial(TrialTypeCode.FVC, PrePostTrialCode.Post);
            // Prefers the best post FVC trial and falls back to the overall best; when there is no
            // trial at all, the text ends after the ATS 2019 row, with no quality report, BTPS,
            // temperature or device rows.
            if (ts == null)
                ts = s.GetBestTrial();
            if (ts == null)
                return txt;
            string comment = "";
            foreach (QualityMessage qm in ts.QualityMessages)
            {
                // Each message is followed by ". ", so the joined text ends in a trailing space,
                // and a trial with no messages gives an empty field.
                comment += qm.ToCustomString() + ". ";
            }
            txt += "QUALITYREPORT" + columnSeparator + comment + riga;
            txt += "REPRODUCIBILITY" + riga;
            txt += "BTPS" + columnSeparator + ts.Btps.ToString() + riga;
            txt += "TEMPERATURE" + columnSeparator + ts.TempCelsius + "°C" + columnSeparator + ts.TempFahrenheit + "°F" + riga;
            // The null-conditional access writes an empty field when the trial has no device.
            txt += "DEVICE" + columnSeparator + ts.Device?.Name + riga;
            txt += "SERIAL" + columnSeparator + ts.Device?.SerialNumber + riga;
            return txt;
        }
        /// <summary>
        /// Builds one block of oximetry rows per trial, but txt is cleared at the start of each
        /// pass, so only the last trial's block is returned, and a session with no trials returns
        /// an empty string.
        /// </summary>
        private string GetTrialOxiWxpString(SessionOxi s)
        {
            string par_att;
            string hr_time;
            string txt = "";
            ParameterOxi par;
            foreach (TrialOxi t in s.Trials)
            {
                txt = "";

                // intestazione
                txt += "SESSIONDATE" + tab + this.sesDate + crlf;
                txt += "SESSIONTIME" + tab + this.sesTime + crlf;

                // Measure duration in hh:mm:ss
                hr_time = t.Duration.Hours.ToString("00") + ":" + t.Duration.Minutes.ToString("00") + ":" + t.Duration.Seconds.ToString("00");
                // The duration is written from its Hours, Minutes and Seconds components, each
                // padded to two digits; the Days component is not included, so 25 hours prints as
                // 01:00:00.
                txt += "RECTIME" + tab + "hhmmss" + tab + hr_time + crlf;

                // Each code looked up below is expected in the trial, since the result is read
                // without a null check; SpO2 and heart-rate values are rounded to one decimal.
                par = this.GetParameter(BradeRio.ParameterCode.OXI_GENERIC_SPO2MIN, t);
                txt += "SPO2-MIN" + tab + "%" + tab + Math.Round(par.MeasuredValue, 1).ToString() + crlf;

                par = this.GetParameter(BradeRio.ParameterCode.OXI_GENERIC_SPO2AVG, t);
                txt += "SPO2-AVG" + tab + "%" + tab + Math.Round(par.MeasuredValue, 1).ToString() + crlf;

                par = this.GetParameter(BradeRio.ParameterCode.OXI_GENERIC_SPO2MAX, t);
                txt += "SPO2-MAX" + tab + "%" + tab + Math.Round(par.MeasuredValue, 1).ToString() + crlf;

                par = this.GetParameter(BradeRio.ParameterCode.OXI_GENERIC_HRMIN, t);
                txt += "BPM-MIN" + tab + "BPM" + tab + Math.Round(par.MeasuredValue, 1).ToString() + crlf;

                par = this.GetParameter(BradeRio.ParameterCode.OXI_GENERIC_HRAVG, t);
                txt += "BPM-AVG" + tab + "BPM" + tab + Math.Round(par.MeasuredValue, 1).ToString() + crlf;

                par = this.GetParameter(BradeRio.ParameterCode.OXI_GENERIC_HRMAX, t);
                txt += "BPM-MAX" + tab + "BPM" + tab + Math.Round(par.MeasuredValue, 1).ToString() + crlf;

                par = this.GetParameter(BradeRio.ParameterCode.OXI_GENERIC_T90, t);
                // The T values are read as seconds: 125.7 becomes 1,257,000,000 ticks and prints
                // as 00:02:05, because the cast drops any fraction of a tick and the Seconds
                // component drops the fraction of a second.
                TimeSpan ts = new TimeSpan((long)(par.MeasuredValue * TimeSpan.TicksPerSecond));
                hr_time = ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
                txt += "T90-TIME" + tab + "hhmmss" + tab + hr_time + crlf;

                par = this.GetParameter(BradeRio.ParameterCode.OXI_GENERIC_T89, t);
                ts = new TimeSpan((long)(par.MeasuredValue * TimeSpan.TicksPerSecond));
                hr_time = ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
                txt += "T89-TIME" + tab + "hhmmss" + tab + hr_time + crlf;

                par = this.GetParameter(BradeRio.ParameterCode.OXI_GENERIC_T40, t);
                ts = new TimeSpan((long)(par.MeasuredValue * TimeSpan.TicksPerSecond));
                hr_time = ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
                txt += "T40-TIME" + tab + "hhmmss" + tab + hr_time + crlf;

                par = this.GetParameter(BradeRio.ParameterCode.OXI_GENERIC_T120, t);
                ts = new TimeSpan((long)(par.MeasuredValue * TimeSpan.TicksPerSecond));
                hr_time = ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
                txt += "T120-TIME" + tab + "hhmmss" + tab + hr_time + crlf;

                par = this.GetParameter(BradeRio.ParameterCode.OXI_GENERIC_DELTAINDEX, t);
                // Math.Round with no mode rounds halves to even, so 2.5 prints as 2 and 3.5 as 4;
                // this last row has no line break after it.
                par_att = Math.Round(par.MeasuredValue).ToString();
                txt += "DeltaIndex" + tab + "Index" + tab + par_att;
            }
            return txt;
        }
        #endregion
        #region PRIVATE METHODS
        /// <summary>
        /// A linear scan that returns the first parameter with the code, or null when none matches.
        /// </summary>
        private ParameterSpiro GetParameter(ParameterCode cod, TrialSpiro ts)
        {
            foreach (ParameterSpiro p in ts.Parameters)
            {
                if (p.Code == cod)
                {
                    return p;
                }
            }
            return null;
        }
        /// <summary>
        /// Same first-match scan over an oximetry trial's parameters, returning null when the code
        /// is absent.
        /// </summary>
        private ParameterOxi GetParameter(ParameterCode cod, TrialOxi tox)
        {
            foreach (ParameterOxi p in tox.Parameters)
            {
                if (p.Code == cod)
                {
                    return p;
                }
            }
            return null;
        }
        /// <summary>
        /// Same first-match scan over a plain list, used for the session-level BestPostValues.
        /// </summary>
        private ParameterSpiro GetParameter(ParameterCode cod, List<ParameterSpiro> lstPar)
        {
            foreach (ParameterSpiro p in lstPar)
            {
                if (p.Code == cod)
                {
                    return p;
                }
            }
            return null;
        }
        /// <summary>
        /// Maps unit codes to the short labels written in the unit column; any other defined code
        /// falls back to its enum member name, and an undefined value gives null, which prints as
        /// an empty field.
        /// </summary>
        private string FromValneviaToWxp_MeasureUnit(MeasureUnitCode muc)
        {
            switch (muc)
            {
                case MeasureUnitCode.L: return "L";
                case MeasureUnitCode.Percent: return "%";
                case MeasureUnitCode.Lsec: return "L/s";
                case MeasureUnitCode.sec: return "s";
                case MeasureUnitCode.Lmin: return "L/m";
                case MeasureUnitCode.Years: return "Years";
                case MeasureUnitCode.mL: return "mL";
                default: return Enum.GetName(typeof(MeasureUnitCode), muc);
            }
        }
        #endregion
    }
}

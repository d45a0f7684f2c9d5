/*
 * Converts raw HL7 text into SessionData records, each holding one message's rows, those rows
 * split into '|' fields, and a parsed Session. Execute cuts the text at every MSH, splits each
 * message into rows, and passes the field table to SessionFromArray, which chooses spirometry or
 * oximetry parsing from field 4 of row 7 (zero-based). Both branches read fixed row and field
 * positions, fill the patient through LoadHeader, and build trials and parameters. A missing row,
 * a short row or an unparsable number makes parsing throw.
 */
using BradeRio;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MellaLor
{
    public class HL7ToValnevia
    {
        public HL7ToValnevia() { }

        /// <summary>
        /// sPath is treated as the HL7 text itself and is never opened as a file; a null value
        /// throws on Replace.
        /// </summary>
        public List<SessionData> Execute(string sPath)
        {
            List<SessionData> lSessions = new List<SessionData>();
            char[] sep = new char[] { '|' };

            // Replace removes the two-character sequence backslash-n, not real line breaks. The
            // split on MSH matches every occurrence, including any inside field content.
            List<string> l_sp = sPath.Replace("\\n", "").Split(new string[] { "MSH" }, StringSplitOptions.None).ToList();
            // The piece before the first MSH is discarded whatever it holds, so text with no MSH
            // yields an empty list.
            l_sp.RemoveAt(0); //First record empty
            foreach (string strSession in l_sp)
            {
                // Rows are split only on '\n', so CRLF text leaves a trailing '\r' in the last
                // field of each row, and a final newline adds an empty last row.
                string[] l_rows = ("MSH" + strSession).Split(new string[] { "\n" }, StringSplitOptions.None);
                SessionData lSessionData = new SessionData();
                foreach (string strRow in l_rows)
                {
                    lSessionData._rows.Add(strRow);
                    // _rows and _fld stay index-aligned: _fld[n] is _rows[n] split on '|', with
                    // the segment name at index 0.
                    lSessionData._fld.Add(strRow.Split(sep));
                }
                lSessionData._s = SessionFromArray(lSessionData._fld);
                lSessions.Add(lSessionData);
            }
            return lSessions;
        }

        public Session SessionFromArray(List<string[]> fld)
        {
            // If field 4 of row 7 matches neither branch, this empty SessionSpiro is returned with
            // no header loaded.
            Session s = new SessionSpiro();

            // Row 7 supplies the session type and is also the first row the spirometry scan tests
            // as an OBR.
            int i = 7;
            TrialSpiro lTrial;
           
            switch (fld[7][4])
            {
                case "Spirometry":
                case "SpirometryVC":
                    {
                        s = new SessionSpiro();
                        LoadHeader(s, fld);
                        ((SessionSpiro)s).SpirometryDetails = new SpirometryDetails();
                        ((SessionSpiro)s).SpirometryDetails.BestAndPredictedValues = new List<ParameterSpiro>();

                        //Append Trials
                        while (i < fld.Count - 1)
                        {
                            // Only OBR rows start work. The outer index moves one row at a time,
                            // so the OBX rows behind an OBR are visited again but ignored, and the
                            // last row is never tested because the loop stops at Count - 1.
                            if (fld[i][0] == "OBR")
                            {
                                int j = i + 1;
                                switch (fld[i][4])
                                {
                                    case "Spirometry" or "SpirometryVC":
                                        {
                                            while (j < fld.Count)
                                            {
                                                // Each block ends at the first row that is not OBX;
                                                // in an OBX row, field 3 is the item name and field
                                                // 5 its value.
                                                if (fld[j][0] != "OBX") break;
                                                if (fld[j][3] == "Interpretation")
                                                {
                                                    ((SessionSpiro)s).SpirometryDetails.InterpretationPre = GetInterpretationValFromString(fld[j][5]);
                                                }
                                                else if (fld[j][3] == "Conclusion")
                                                {
                                                    s.TechnicianComment = fld[j][5];
                                                }
                                                else
                                                { //MEASURED SPIROMETRY PARAMETERS
                                                    ParameterSpiro lParameter = new ParameterSpiro();
                                                    // Enum.Parse is case-sensitive here and throws
                                                    // ArgumentException for a name that is not a
                                                    // ParameterCode member; the invariant culture makes
                                                    // double.Parse expect '.' as the decimal separator.
                                                    lParameter.Code = (ParameterCode)Enum.Parse(ParameterCode.FVC.GetType(), fld[j][3]);
                                                    lParameter.MeasuredValue = double.Parse(fld[j][5], System.Globalization.CultureInfo.InvariantCulture);
                                                    ((SessionSpiro)s).SpirometryDetails.BestAndPredictedValues.Add(lParameter);
                                                }
                                                j++;
                                            }
                                            break;
                                        }

                                    // Predicted values merge by code into the list filled so far:
                                    // if FVC was added with a measured value, an FVC row here sets
                                    // its PredictedValue, while a code not yet present is added
                                    // with only a predicted value. RefValEquation rows are
                                    // skipped.
                                    case "SpirometryPredicted":
                                        {
                                            int k = i + 1;
                                            while (k < fld.Count)
                                            {
                                                if (fld[k][0] != "OBX") break;
                                                if (fld[k][3] != "RefValEquation")
                                                {
                                                    ParameterCode lCode = (ParameterCode)Enum.Parse(ParameterCode.FVC.GetType(), fld[k][3]);
                                                    bool lFound = false;
                                                    foreach (ParameterSpiro lParam in ((SessionSpiro)s).SpirometryDetails.BestAndPredictedValues)
                                                    {
                                                        if (lCode == lParam.Code)
                                                        {
                                                            lParam.PredictedValue = double.Parse(fld[k][5], System.Globalization.CultureInfo.InvariantCulture);
                                                            lFound = true;
                                                            break;
                                                        }
                                                    }
                                                    if (!lFound)
                                                    {
                                                        ParameterSpiro lParameter = new ParameterSpiro();
                                                        lParameter.Code = lCode;
                                                        lParameter.PredictedValue = double.Parse(fld[k][5], System.Globalization.CultureInfo.InvariantCulture);
                                                        ((SessionSpiro)s).SpirometryDetails.BestAndPredictedValues.Add(lParameter);
                                                    }
                                                }
                                                k++;
                                            }
                                            break;
                                        }
                                    default:
                                        {
                                            lTrial = new TrialSpiro();
                                            lTrial.Parameters = new List<Parameter>();
                                            // A name containing POST, matched case-sensitively,
                                            // marks a post trial; every other name gives a pre
                                            // trial.
                                            lTrial.TrialType = GetTrialTypeCode_FromString(fld[i][4]);

                                            if (fld[i][4].Contains("POST"))
                                                lTrial.PrePostTrial = PrePostTrialCode.PostTrial;
                                            else
                                                lTrial.PrePostTrial = PrePostTrialCode.PreTrial;

                                            for (int l = i + 1; l < fld.Count; l++)
                                            {
                                                if (fld[l][0] != "OBX") break;
                                                // QualityCode is parsed with the current culture.
                                                // Flow-volume X and Y rows are passed over and not
                                                // stored.
                                                if (fld[l][3] == "QualityCode")
                                                    lTrial.QualityIndex = int.Parse(fld[l][5]);
                                                else if ((fld[l][3] == "FlowVolumeXvalues") || (fld[l][3] == "FlowVolumeYvalues")) { }
                                                else
                                                {
                                                    //MEASURED SPIROMETRY PARAMETERS
                                                    ParameterSpiro lParameter = new ParameterSpiro();

                                                    lParameter.Code = (ParameterCode)Enum.Parse(ParameterCode.FVC.GetType(), fld[l][3]);
                                                    lParameter.MeasuredValue = double.Parse(fld[l][5], System.Globalization.CultureInfo.InvariantCulture);
                                                    lTrial.Parameters.Add(lParameter);
                                                }
                                            }

                                            s.Trials.Add(lTrial);
                                            break;
                                        }
                                }
                            }

                            
                            i++; //Increment main for loop
                            
                        }
                        
                        break;
                        
                    }
                case "Pulse oximetry":
                    {
                        // The oximetry branch reads rows up to index 18, so the message needs at
                        // least 19 rows in this fixed layout.
                        s = new SessionOxi();

                        LoadHeader(s, fld);

                        s.MedicalReport = fld[8][5];
                        TrialOxi lOxiTrial = new TrialOxi();

                        // The first eight characters are taken as year, month and day, so the
                        // trial's time of day is midnight; an invalid month or day throws.
                        string lYear = fld[9][5].Substring(0, 4);
                        string lMonth = fld[9][5].Substring(4, 2);
                        string lDay = fld[9][5].Substring(6, 2);

                        lOxiTrial.DateAndTime = new DateTime(int.Parse(lYear), int.Parse(lMonth), int.Parse(lDay));

                        lOxiTrial.Parameters = new List<Parameter>();

                        ParameterOxi lParam = new ParameterOxi();
                        lParam.Code = ParameterCode.minS_O2;
                        // Rows 11 to 13 supply minS_O2, meanS_O2 and meanHR in that order; row 10
                        // is not read.
                        lParam.MeasuredValue = double.Parse(fld[11 + 0][5], System.Globalization.CultureInfo.InvariantCulture);
                        lOxiTrial.AddParameter(lParam);

                        lParam = new ParameterOxi();
                        lParam.Code = ParameterCode.meanS_O2;
                        lParam.MeasuredValue = double.Parse(fld[11 + 1][5], System.Globalization.CultureInfo.InvariantCulture);
                        lOxiTrial.AddParameter(lParam);

                        lParam = new ParameterOxi();
                        lParam.Code = ParameterCode.meanHR;
                        lParam.MeasuredValue = double.Parse(fld[11 + 2][5], System.Globalization.CultureInfo.InvariantCulture);
                        lOxiTrial.AddParameter(lParam);


                        char[] lSep = new char[] { '~' };
                        // Rows 14 and 18 hold '~'-separated series paired by position. The SpO2
                        // count drives the loop, so a shorter heart-rate list throws
                        // IndexOutOfRangeException and extra heart-rate values are ignored; each
                        // SpO2 value must fit a byte, 0 to 255.
                        string[] lstrSpo2 = fld[14][5].Split(lSep);
                        string[] lstrHr = fld[18][5].Split(lSep);

                        for (int j = 0; j < lstrSpo2.Length; j++)
                        {
                            CurvePoint lCurve = new CurvePointOxi(); //Curve Data
                            ((CurvePointOxi)lCurve).SpO2 = byte.Parse(lstrSpo2[j]);
                            ((CurvePointOxi)lCurve).HeartRate = short.Parse(lstrHr[j]);
                            lOxiTrial.CurvePoints.Add(lCurve);
                        }

                        lParam = new ParameterOxi();
                        lParam.Code = ParameterCode.DSI;
                        lParam.MeasuredValue = double.Parse(fld[15][5], System.Globalization.CultureInfo.InvariantCulture);
                        lOxiTrial.AddParameter(lParam);

                        lParam = new ParameterOxi();
                        lParam.Code = ParameterCode.PGI;
                        lParam.MeasuredValue = double.Parse(fld[16][5], System.Globalization.CultureInfo.InvariantCulture);
                        lOxiTrial.AddParameter(lParam);

                        lParam = new ParameterOxi();
                        lParam.Code = ParameterCode.MinMaxDifferenceSpO2;
                        lParam.MeasuredValue = double.Parse(fld[17][5], System.Globalization.CultureInfo.InvariantCulture);
                        lOxiTrial.AddParameter(lParam);

                        s.Trials.Add(lOxiTrial);
                        break;
                    }
            }

            return s;
        }

        /// <summary>
        /// Fills the patient from fixed positions: row 1 for code, name, birth date and gender,
        /// rows 5 and 6 for height and weight, row 3 for ethnicity.
        /// </summary>
        private void LoadHeader(Session s, List<string[]> fld)
        {
            s.Patient = new Patient();
            s.PatientDetails = new PatientDetails();

            // Substring(4) drops the first four characters of the code field and throws if the
            // field is shorter.
            s.Patient.Code = fld[1][3].Substring(4);
            char[] separadorPatientName = new char[] { '^' };
            // A name without '^' throws when index 1 is read.
            string[] lPatientFullName = fld[1][5].Split(separadorPatientName);
            s.Patient.FirstName = lPatientFullName[0];
            s.Patient.LastName = lPatientFullName[1];

            //Load Birthday
            string tempDay = fld[1][7];
            // _d takes the first four digits, _m the next two and _y the two after, and the
            // DateTime constructor receives them in that order as year, month and day, so the
            // field is read as yyyyMMdd.
            int _d = int.Parse(tempDay.Substring(0, 4));
            int _m = int.Parse(tempDay.Substring(4, 2));
            int _y = int.Parse(tempDay.Substring(6, 2));

            s.Patient.DateOfBirth = new DateTime(_d, _m, _y);
            s.PatientDetails.Height = double.Parse(fld[5][5], System.Globalization.CultureInfo.InvariantCulture);
            s.PatientDetails.Weight = double.Parse(fld[6][5], System.Globalization.CultureInfo.InvariantCulture);
            // Any gender value other than F, including an empty one, yields Male.
            GenderCode lGender = GenderCode.Male;
            if (fld[1][8] == "M") lGender = GenderCode.Male;
            if (fld[1][8] == "F") lGender = GenderCode.Female;
            s.Patient.Gender = lGender;
            // Only the first character is parsed, so the code must be a single digit: a field
            // starting with 3 becomes (EthnicCode)3, and the cast succeeds even when no member has
            // that value. An empty field throws.
            s.Patient.Ethnicity = (EthnicCode)int.Parse(fld[3][5][0].ToString());
        }


        /// <summary>
        /// Builds a name by upper-casing the first letter of each space-separated word and joining
        /// the words, e.g. "mild obstruction" becomes "MildObstruction"; the rest of each word
        /// keeps its case. If that does not parse as an Interpretation, NotAvailable is tried, then
        /// the enum's default value is used.
        /// </summary>
        public Interpretation GetInterpretationValFromString(string sFrase)
        {
            char[] l_sp = new char[] { ' ' };
            string[] fSp = sFrase.Split(l_sp, StringSplitOptions.RemoveEmptyEntries);

            string lOK = "";
            string s1 = "";
            foreach (var s in fSp)
            {
                s1 = s[0].ToString().ToUpper() + s.Substring(1);
                lOK += s1;
            }
            Interpretation outInterpretation;
            if (!Enum.TryParse(lOK, out outInterpretation))
            {
                if (!Enum.TryParse("NotAvailable", out outInterpretation))
                    outInterpretation = default(Interpretation);
            }
            return outInterpretation;
        }

        /// <summary>
        /// Only the exact names MVV, Oximetry and VC give another code; every other name yields
        /// AnyCoughInTimeRange. An empty name throws ArgumentOutOfRangeException, since the range
        /// end becomes -1.
        /// </summary>
        private TrialTypeCode GetTrialTypeCode_FromString(string sCode)
        {
            TrialTypeCode lRes = TrialTypeCode.AnyCoughInTimeRange;
            if (sCode == "FVC") lRes = TrialTypeCode.AnyCoughInTimeRange;
            if (sCode[..(sCode.Length - 1)] == "FVC") lRes = TrialTypeCode.AnyCoughInTimeRange;
            if (sCode[..(sCode.Length - 1)] == "SpirometryFVC") lRes = TrialTypeCode.AnyCoughInTimeRange;

            if (sCode == "MVV") lRes = TrialTypeCode.SustainCoughWithin60Secs;
            if (sCode == "Oximetry") lRes = TrialTypeCode.OxyTrial;
            if (sCode == "VC") lRes = TrialTypeCode.FillInStartAndReleaseLungs;

            return lRes;
        }
    }

    /// <summary>
    /// Per-message result of Execute: the raw rows, the same rows split on '|', and the session
    /// built from them.
    /// </summary>
    public class SessionData
    {
        public Session _s;
        public List<string> _rows = new List<string>();
        public List<string[]> _fld = new List<string[]>();
    }
}

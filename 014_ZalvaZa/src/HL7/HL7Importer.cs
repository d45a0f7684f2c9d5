/*
 * Parses a text holding pipe-delimited HL7 messages into Patient objects, each carrying the
 * spirometry or pulse-oximetry sessions found in its messages. ConvertToPatients cuts the source
 * at each "MSH" into one payload per message, splits each payload into segments and fields, and
 * reads the patient header, including smoking data from a dedicated OBR block, from fixed segment
 * positions. That smoking block is then removed from the segment list, so the session parser,
 * which reads fixed positions from segment 7 on and walks OBR/OBX runs, sees only test data. A
 * patient met again is reused, so sessions from several messages collect under one Patient. Many
 * values are read by fixed index and parsed strictly, so a message with another layout raises an
 * exception that ends the whole conversion.
 */
using BradeRio;
using ZalvaZa.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ZalvaZa.HL7
{
    /// <summary>
    /// Converter over a string source: every public result comes from ConvertToPatients, and
    /// ConvertToSessions only flattens its output.
    /// </summary>
    public class HL7Importer : ZalvaZaer<string>
    {

        /// <summary>
        /// Hands the raw HL7 text to the base class, which exposes it as the Source property read
        /// by ConvertToPatients.
        /// </summary>
        public HL7Importer(string hl7FileSource) : base(hl7FileSource) { }

        /// <summary>
        /// Field separator for splitting one segment line into fields; after the split, index 0 is
        /// the segment name, so index k is field k of that segment.
        /// </summary>
        internal static readonly char[] PIPE = new char[] { '|' };
        /// <summary>
        /// Split argument that cuts the whole source into messages; it can read MSH before the
        /// declaration below because MSH is a compile-time constant.
        /// </summary>
        internal static readonly string[] MSH_ARRAY = new string[] { HL7Importer.MSH };

        /// <summary>
        /// Header segment name that starts every message; it is also put back in front of each
        /// payload after splitting, since the split drops it.
        /// </summary>
        internal const string MSH = "MSH";

        /// <summary>
        /// Builds the patient list message by message: header first, then the smoking block is
        /// removed, then the patient is merged with any earlier match, then the session is
        /// attached. The out count is the number of MSH payloads, including those that produce no
        /// session.
        /// </summary>
        public override IEnumerable<Patient> ConvertToPatients(out int patientCountFromSource)
        {
           

            List<Patient> patientList = new List<Patient>();

            // The literal two-character sequence backslash-n is removed, not real newlines, which
            // are still needed to split segments below. Every occurrence of "MSH" starts a new
            // payload, and empty pieces, such as the one before the first MSH, are dropped.
            IEnumerable<string> payLoads =

                Source.Replace("\\n", "")
                      .Split(MSH_ARRAY, StringSplitOptions.RemoveEmptyEntries)
                      .Select(s => HL7Importer.MSH + s);

            //count RAW
            patientCountFromSource = payLoads.Count();

            // The query is deferred, so the Count above and this loop each run the Select over the
            // same split array.
            foreach (string payLoad in payLoads)
            {
                // One entry per segment line, each an array of fields, e.g. "OBX|1|NM|FEV1||3.2"
                // gives fld[j][3] = "FEV1" and fld[j][5] = "3.2"; blank lines are dropped, so
                // segment indexes count only non-empty lines.
                List<string[]> splittedPayLoad =
                    

                       payLoad.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries)
                              .Select(s => s.Split(HL7Importer.PIPE))
                              .ToList();

                // Must run before RemoveSmokingBlock, because the header reader takes smoking data
                // from the same block that is removed next.
                Patient currentPatient = LoadPatientHeader(splittedPayLoad);

                // Remove smoking blocks before processing trials
                RemoveSmokingBlock(splittedPayLoad);
                

                // Matches with Patient's == operator; SingleOrDefault throws if two list entries
                // match, so the list is kept free of matching duplicates by adding only on no
                // match.
                Patient existingPatient = patientList.SingleOrDefault(p => p == currentPatient);
                if (existingPatient == null)
                {

                    // First message for this patient: the freshly parsed header becomes the stored
                    // patient.
                    patientList.Add(currentPatient);
                }
                else
                    currentPatient = existingPatient;

                // A payload with 7 or fewer segments yields no session, but its patient is still
                // kept in the list.
                if (TryGetSessionFromFields(splittedPayLoad, out Session session))
                {

                    // Sessions from later messages go onto the first stored Patient, and the back
                    // reference points to that same object.
                    currentPatient.Sessions.Add(session);
                    session.Patient = currentPatient;
                    // Store patient data directly in the session (matching JSON import pattern)
                    session.PatientDetails = new PatientDetails(currentPatient);
                }
            }
            return patientList;
        }

        /// <summary>
        /// Returns every session of every parsed patient; the out value is still the MSH payload
        /// count from ConvertToPatients, not a count of sessions.
        /// </summary>
        public override IEnumerable<Session> ConvertToSessions(out int sessionCountFromSource)
        {
            // The out parameter must be assigned on every path; the call below overwrites it.
            sessionCountFromSource = 0;
            // ConvertToPatients runs here in full because it returns a built list; only the
            // flattening is deferred.
            return ConvertToPatients(out sessionCountFromSource).SelectMany((Patient s) => s.Sessions);
        }

        /// <summary>
        /// Removes only the first smoking block: its OBR segment plus the run of OBX segments right
        /// after it. Without this, the spirometry loop would treat that OBR as a trial and try to
        /// parse its observations as spirometry parameters.
        /// </summary>
        private void RemoveSmokingBlock(List<string[]> fld)
        {
            for (int i = 0; i < fld.Count; i++)
            {
                // Scanning starts at segment 0, while GetSmokingInfo starts at 7, so both find the
                // same block only when it lies at index 7 or later.
                if (fld[i][0] == "OBR")
                {
                    // OBR field 4 holds the report type; a segment with fewer than five fields
                    // throws here.
                    string reportType = fld[i][4];
                    if (reportType.Contains("Social History") || reportType.Contains("SMOKING") || reportType.Contains("29762-2"))
                    {
                        int blockStart = i;
                        int j = i + 1;
                        // Stops at the first non-OBX segment or at the end of the list, so j ends
                        // one past the block.
                        while (j < fld.Count && fld[j][0] == "OBX")
                        {
                            j++;
                        }
                        // Counts the OBR itself plus its OBX lines, e.g. OBR at 20 followed by OBX
                        // at 21 to 24 gives j = 25 and removes 5 entries.
                        int removeCount = j - blockStart;
                        fld.RemoveRange(blockStart, removeCount);
                        return; // exit after removing the block
                    }
                }
            }
        }
        /// <summary>
        /// Picks the session kind from field 4 of segment 7 and fills it either by walking OBR/OBX
        /// runs (spirometry) or by reading fixed segment positions (oximetry). It returns true
        /// whenever segment 7 exists, even when the code matches no case and the empty session
        /// created at the top is kept.
        /// </summary>
        private bool TryGetSessionFromFields(List<string[]> fld, out Session session)
        {
            // Fallback value so the out parameter is set on every path, including an unmatched
            // trial code.
            session = new SessionSpiro();

            // Segment 7 is the first test OBR in the layout this parser expects; index 7 must
            // exist before it is read.
            if (fld.Count > 7)
            {
                // Code read from field 4 of the first test OBR; the switch below compares it
                // exactly, case and spacing included.
                string sTrialCode = fld[7][4];

                switch (sTrialCode)
                {
                    case "Spirometry":
                    case "SpirometryVC":
                    case "SpirometryMVV":
                        // Field 7 of segment 7 gives the session date through ConvertToDateTime.
                        session = new SessionSpiro() { DateAndTime = ConvertToDateTime(fld[7][7]) };

                        SpirometryDetails spiroDetails = new SpirometryDetails();
                        ((SessionSpiro)session).SpirometryDetails = spiroDetails;

                        // Walks every OBR from segment 7 on; the inner loops read the OBX run
                        // after each OBR without moving i, and those OBX lines are then passed
                        // over here because their name is not OBR.
                        for (int i = 7; i < fld.Count - 1; i++)
                        {
                            if (fld[i][0] == "OBR")
                            {
                                // we support Spirometry, SpirometryVC and SpirometryMVV as well as SpirometryPredicted and SpirometryBestPostValues
                                string sTest = fld[i][4];
                                // Each OBR kind fills a different part of SpirometryDetails; any
                                // name not listed is treated as a single trial.
                                switch (sTest)
                                {
                                    case "Spirometry":
                                    case "SpirometryVC":
                                    case "SpirometryMVV":
                                        // we are inside a SpirometryTest, we should collect pre-test data
                                        for (int j = i + 1; j < fld.Count; j++)
                                        {
                                            // An OBX run ends at the next non-OBX segment, which
                                            // is usually the next OBR.
                                            if (fld[j][0] != "OBX") break;

                                            string testItemEntry = fld[j][3];
                                            // OBX field 3 names the observation and field 5 holds
                                            // its value.
                                            switch (testItemEntry)
                                            {
                                                case "Conclusion":
                                                    // The conclusion text becomes the session's medical
                                                    // report; a later Conclusion line replaces an
                                                    // earlier one.
                                                    session.MedicalReport = fld[j][5];
                                                    break;

                                                case "Interpretation":
                                                    ((SessionSpiro)session).SpirometryDetails.InterpretationPre = GetInterpretationValFromString(fld[j][5]);
                                                    break;

                                                // Any other observation must be an exact
                                                // ParameterCode name and an invariant-culture
                                                // number; otherwise Enum.Parse or double.Parse
                                                // throws and the conversion stops.
                                                default:
                                                    ParameterSpiro param = new ParameterSpiro();

                                                    param.Code = (ParameterCode)Enum.Parse(typeof(ParameterCode), fld[j][3]);
                                                    param.MeasuredValue = double.Parse(fld[j][5], CultureInfo.InvariantCulture);
                                                    ((SessionSpiro)session).SpirometryDetails.BestAndPredictedValues.Add(param);
                                                    break;
                                            }
                                        }
                                        break;

                                    // Predicted values are merged into the entries already
                                    // collected from the measured run, matched by parameter code.
                                    case "SpirometryPredicted":
                                        // we are inside a SpirometryPredicted, we should collect predicted data
                                        for (int j = i + 1; j < fld.Count; j++)
                                        {
                                            if (fld[j][0] != "OBX") break;
                                            // The reference-equation line sets the
                                            // predicted-values provider instead of adding a
                                            // parameter.
                                            if (fld[j][3] == "RefValEquation") //RefValEquation
                                            {
                                                // The value is split on '^' and only its first part
                                                // is tried as a provider name.
                                                string[] refeqArray = fld[j][5].Split('^');
                                                spiroDetails.PrimaryPredictedProvider = PredictedValuesProvider.ERS_ECCS; //default conventional value in absence of correct string

                                                // A value with no '^' keeps the default even when it
                                                // is a valid provider name; e.g. "X^Y" tries "X",
                                                // and the default is used if "X" is not a member.
                                                if (refeqArray.Length > 1)
                                                {
                                                    spiroDetails.PrimaryPredictedProvider = Enum.TryParse<PredictedValuesProvider>(refeqArray[0], out PredictedValuesProvider PrimProvider) ? PrimProvider : PredictedValuesProvider.ERS_ECCS;
                                                }
                                            }
                                            else
                                            {
                                                // Unlike the BestPostValues run below, an unknown
                                                // code here throws instead of being skipped.
                                                ParameterCode paramCode = (ParameterCode)Enum.Parse(typeof(ParameterCode), fld[j][3]);
                                                bool bFound = false;
                                                // Only the first entry with the same code gets the
                                                // predicted value.
                                                foreach (ParameterSpiro p in ((SessionSpiro)session).SpirometryDetails.BestAndPredictedValues)
                                                {
                                                    if (paramCode == p.Code)
                                                    {
                                                        p.PredictedValue = double.Parse(fld[j][5], CultureInfo.InvariantCulture);
                                                        bFound = true;
                                                        break;
                                                    }
                                                }
                                                // A code with no measured entry yet gets a
                                                // predicted-only entry, so a predicted block placed
                                                // before the measured block gives separate entries
                                                // for the same code.
                                                if (!bFound)
                                                {
                                                    ParameterSpiro param = new ParameterSpiro();
                                                    param.Code = paramCode;
                                                    param.PredictedValue = double.Parse(fld[j][5], CultureInfo.InvariantCulture);
                                                    ((SessionSpiro)session).SpirometryDetails.BestAndPredictedValues.Add(param);
                                                }
                                            }
                                        }
                                        break;


                                    case "SpirometryBestPostValues":

                                        // Built afresh for each block, so a second BestPostValues
                                        // block replaces the list set by the first one.
                                        List<ParameterSpiro> bestPostValues = new List<ParameterSpiro>();
                                        for (int j = i + 1; j < fld.Count; j++)
                                        {
                                            if (fld[j][0] != "OBX") break;

                                            // Unknown codes are skipped here, but a known code
                                            // with a non-numeric value still throws from
                                            // double.Parse.
                                            if (Enum.TryParse<ParameterCode>(fld[j][3], out ParameterCode paramCode))
                                            {
                                                bestPostValues.Add(new ParameterSpiro()
                                                {
                                                    Code = paramCode,
                                                    MeasuredValue = double.Parse(fld[j][5], CultureInfo.InvariantCulture)
                                                });
                                            }
                                        }
                                        ((SessionSpiro)session).SpirometryDetails.BestPostValues = bestPostValues;
                                        break;

                                    // Any other OBR name is one manoeuvre; its name gives both the
                                    // trial type and the pre/post flag.
                                    default:

                                        // we are inside a SpirometryTest, we should collect test data

                                        TrialSpiro trialSpiro = new TrialSpiro();
                                        trialSpiro.Parameters = new List<Parameter>();
                                        // Prefix match, e.g. "FVC_POST" gives FVC, and a name
                                        // matching no prefix also gives FVC.
                                        trialSpiro.TrialType = GetTrialTypeCode_FromString(fld[i][4]);
                                        // OBR field 7 is the trial start time, later used as the
                                        // base time for the compressed curve.
                                        trialSpiro.DateAndTime = ConvertToDateTime(fld[i][7]);

                                        // Case-sensitive substring test, so a name containing
                                        // "post" in lower case is counted as Pre.
                                        if (fld[i][4].Contains("POST"))
                                        {
                                            trialSpiro.PrePostTrial = PrePostTrialCode.Post;
                                        }
                                        else
                                        {
                                            trialSpiro.PrePostTrial = PrePostTrialCode.Pre;
                                        }

                                        // temporary storage for curve arrays to create CurvePointSpiro
                                        double[]? tmpVolume = null;
                                        double[]? tmpFlow = null;
                                        DateTime[]? tmpTs = null;

                                        // A repeated curve or quality line overwrites the earlier
                                        // one.
                                        for (int j = i + 1; j < fld.Count; j++)
                                        {
                                            if (fld[j][0] != "OBX") break;

                                            if (fld[j][3] == "QualityCode")
                                            {
                                                // Plain int.Parse: a non-integer quality code
                                                // throws.
                                                trialSpiro.QualityIndex = int.Parse(fld[j][5]);
                                            }
                                            else if (fld[j][3] == "FlowVolumeXvalues")
                                            {
                                                // X values of flow-volume curve are the volume points
                                                try
                                                {
                                                    // Values are separated by '~' and empty pieces are
                                                    // dropped, e.g. "0.1~0.25~" gives two points.
                                                    tmpVolume = fld[j][5].Split("~", StringSplitOptions.RemoveEmptyEntries)
                                                                          .Select(volumeValue => double.Parse(volumeValue, CultureInfo.InvariantCulture))
                                                                          .ToArray();
                                                }
                                                catch (Exception ex)
                                                {
                                                    // Wrapping keeps the parse error as inner exception
                                                    // and ends the whole conversion.
                                                    throw new InvalidOperationException("Couldn't parse volume points from HL7 file source", ex);
                                                }
                                            }
                                            else if (fld[j][3] == "FlowVolumeYvalues")
                                            {
                                                // Y values of flow-volume curve are the flow points
                                                try
                                                {
                                                    // Parsed like the volume list; the flow array is
                                                    // paired with it by index below.
                                                    tmpFlow = fld[j][5].Split("~", StringSplitOptions.RemoveEmptyEntries)
                                                                          .Select(flowValue => double.Parse(flowValue, CultureInfo.InvariantCulture))
                                                                          .ToArray();
                                                }
                                                catch (Exception ex)
                                                {
                                                    throw new InvalidOperationException("Couldn't parse volume points from HL7 file source", ex);
                                                }
                                            }
                                            else if (fld[j][3] == "TimeStamps")
                                            {
                                                try
                                                {
                                                    // RoundtripKind keeps a UTC or offset marker in each
                                                    // timestamp instead of turning it into local time.
                                                    tmpTs = fld[j][5].Split("~", StringSplitOptions.RemoveEmptyEntries)
                                                                     .Select(t => DateTime.Parse(t, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind))
                                                                     .ToArray();
                                                }
                                                catch (Exception ex)
                                                {
                                                    throw new InvalidOperationException("Couldn't parse curve timestamps from HL7 file source", ex);
                                                }
                                            }
                                            else
                                            {
                                                // Any other observation is a trial parameter.
                                                ParameterSpiro param = new ParameterSpiro();

                                                // Unknown codes are skipped silently rather than
                                                // failing the trial.
                                                if (!Enum.TryParse<ParameterCode>(fld[j][3], out ParameterCode paramCode))
                                                    continue;

                                                param.Code = paramCode;
                                                param.MeasuredValue = double.Parse(fld[j][5], CultureInfo.InvariantCulture);

                                                trialSpiro.Parameters.Add(param);
                                            }

                                        }

                                        // If we collected a curve with timestamps, validate lengths and create CurvePointSpiro entries
                                        if (tmpFlow != null && tmpVolume != null && tmpTs != null)
                                        {
                                            // The three arrays are paired point by point, so equal
                                            // lengths are required; e.g. 120 volumes with 119
                                            // flows throws.
                                            if (tmpFlow.Length != tmpVolume.Length || tmpVolume.Length != tmpTs.Length)
                                                throw new InvalidOperationException("Flow, volume and timestamp arrays must have the same length");

                                            List<CurvePointSpiro> curvePoints = new List<CurvePointSpiro>();
                                            // Point k takes volume k, flow k and timestamp k.
                                            for (int k = 0; k < tmpFlow.Length; k++)
                                            {
                                                double vol = tmpVolume[k];
                                                double fl = tmpFlow[k];
                                                DateTime atime = tmpTs[k];
                                                curvePoints.Add(new CurvePointSpiro(fl, vol, atime));
                                            }

                                            // assign the compressed curve into the trial using the importer utility
                                            trialSpiro.CurvePointsCompressed = Utilities.ImportCurvePointsUtility.CompressCurvePointSpiro(curvePoints, trialSpiro.DateAndTime);
                                        }

                                        // Every trial OBR adds a trial, even one with no curve or
                                        // parameters.
                                        session.Trials.Add(trialSpiro);
                                        break;
                                }
                            }


                        }
                        // Ends the spirometry case once every OBR after segment 7 has been
                        // handled.
                        break;

                    // Oximetry is read entirely by fixed position: segments 8 to 18 must be
                    // present in this order, field 5 of each holding one value.
                    case "Pulse oximetry":
                        // Duration is six digits read as two hours, two minutes and two seconds,
                        // e.g. "013000" gives 1 h 30 min 0 s; fewer than six characters throws.
                        string sDuration = fld[9][5];
                        // TimeSpan accepts minutes or seconds above 59 and carries them over, e.g.
                        // "000090" gives 1 min 30 s.
                        TimeSpan duration = new TimeSpan(int.Parse(sDuration.Substring(0, 2)), int.Parse(sDuration.Substring(2, 2)), int.Parse(sDuration.Substring(4, 2)));

                        TrialOxi oximetryTrial = new TrialOxi()
                        {
                            DateAndTime = ConvertToDateTime(fld[7][7]),
                            Parameters = new List<Parameter>(),
                            TrialType = GetTrialTypeCode_FromString(fld[7][4]),
                            TrialSubType = TrialSubTypeCode.OxiMonitor,
                            TimeStep_sec = Byte.Parse(fld[10][5]),
                            Duration = duration
                        };

                        // Replaces the fallback session; its date comes from the trial, and
                        // segment 8 holds the report text.
                        session = new SessionOxi()
                        {
                            DateAndTime = oximetryTrial.DateAndTime,
                            MedicalReport = fld[8][5]
                        };

                        ParameterOxi paramOxi = new ParameterOxi()
                        {
                            Code = ParameterCode.OXI_GENERIC_SPO2MIN,
                            MeasuredValue = double.Parse(fld[11][5], CultureInfo.InvariantCulture)
                        };

                        // The summary values go in a fixed order: SpO2 minimum, maximum and
                        // average, then the curve, then heart rate minimum, maximum and average.
                        oximetryTrial.AddParameter(paramOxi);

                        paramOxi = new ParameterOxi()
                        {
                            Code = ParameterCode.OXI_GENERIC_SPO2MAX,
                            MeasuredValue = double.Parse(fld[12][5], CultureInfo.InvariantCulture)
                        };

                        oximetryTrial.AddParameter(paramOxi);

                        paramOxi = new ParameterOxi()
                        {
                            Code = ParameterCode.OXI_GENERIC_SPO2AVG,
                            MeasuredValue = double.Parse(fld[13][5], CultureInfo.InvariantCulture)
                        };

                        oximetryTrial.AddParameter(paramOxi);

                        // Segment 14 holds the SpO2 samples and segment 18 the heart-rate samples,
                        // both '~'-separated.
                        char[] curveSeparator = new char[] { '~' };
                        string[] spo2Values = fld[14][5].Split(curveSeparator, StringSplitOptions.RemoveEmptyEntries);
                        string[] heartRateValues = fld[18][5].Split(curveSeparator, StringSplitOptions.RemoveEmptyEntries);

                        // The first sample is stamped at the trial start, and each later one a
                        // fixed step after it.
                        DateTime timeStamp = oximetryTrial.DateAndTime;

                        // Only as many points as the shorter series has are read; extra samples in
                        // the longer series are ignored.
                        for (int i = 0; i < Math.Min(spo2Values.Length, heartRateValues.Length); i++)
                        {
                            CurvePoint cp = new CurvePointOxi(timeStamp);
                            bool ok1 = Byte.TryParse(spo2Values[i], out byte SpO2);
                            bool ok2 = Byte.TryParse(heartRateValues[i], out byte HR);
                            // A sample pair that does not fit in a byte (0 to 255) is dropped, but
                            // its time slot is still used.
                            if (ok1 && ok2)
                            {
                                ((CurvePointOxi)cp).SpO2 = SpO2;
                                ((CurvePointOxi)cp).HeartRate = (Int16)HR;
                                oximetryTrial.CurvePoints.Add(cp);
                            }

                            // The time advances even for dropped samples, so the gaps stay in
                            // place, e.g. start 10:00:00 with step 2 puts sample 2 at 10:00:04
                            // whether or not sample 1 was kept.
                            timeStamp = timeStamp.AddSeconds(oximetryTrial.TimeStep_sec);
                        }

                        paramOxi = new ParameterOxi()
                        {
                            Code = ParameterCode.OXI_GENERIC_HRMIN,
                            MeasuredValue = double.Parse(fld[15][5], CultureInfo.InvariantCulture)
                        };

                        oximetryTrial.AddParameter(paramOxi);

                        paramOxi = new ParameterOxi()
                        {
                            Code = ParameterCode.OXI_GENERIC_HRMAX,
                            MeasuredValue = double.Parse(fld[16][5], CultureInfo.InvariantCulture)
                        };

                        oximetryTrial.AddParameter(paramOxi);

                        paramOxi = new ParameterOxi()
                        {
                            Code = ParameterCode.OXI_GENERIC_HRAVG,
                            MeasuredValue = double.Parse(fld[17][5], CultureInfo.InvariantCulture)
                        };

                        oximetryTrial.AddParameter(paramOxi);

                        // The oximetry session always holds exactly this one trial.
                        session.Trials.Add(oximetryTrial);
                        break;
                }

                // Reached for every segment 7 code, including one that matched no case.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the patient from fixed positions: segment 1 for identity, segment 3 for ethnicity,
        /// and segments 5 and 6 for height and weight. It also reads smoking data, so it must run
        /// while the smoking block is still in the list.
        /// </summary>
        private Patient LoadPatientHeader(List<string[]> fld)
        {
            // The first four characters of field 3 are dropped; a value shorter than four
            // characters throws.
            Patient patient = new Patient() { Code = fld[1][3].Substring(4) };

            char[] splitter = new char[] { '^' };

            // Field 5 holds "last^first", e.g. "A^B" gives last name A and first name B; a value
            // without '^' throws when index 1 is read.
            string[] completeName = fld[1][5].Split(splitter);
            patient.LastName = completeName[0];
            patient.FirstName = completeName[1];

            // Field 7 must start with yyyyMMdd.
            patient.DateOfBirth = ConvertToDateTime(fld[1][7]);
            patient.Height = double.Parse(fld[5][5], CultureInfo.InvariantCulture);
            patient.Weight = double.Parse(fld[6][5], CultureInfo.InvariantCulture);

            GenderCode gender = GenderCode.Male;

            // Any value other than "M" or "F", empty included, keeps the Male default.
            if (fld[1][8] == "M")
                gender = GenderCode.Male;
            if (fld[1][8] == "F")
                gender = GenderCode.Female;

            patient.Gender = gender;

            // HwrC ethnicity
            string sHwrC = fld[3][5];
            // Only the first character of the value is used, as a digit cast to EthnicCode, e.g.
            // "2..." gives 2; an empty value gives Caucasian, and a non-digit first character
            // throws.
            if (sHwrC == null || sHwrC.Count() == 0)
                patient.Ethnicity = EthnicCode.Caucasian; //defaults to white
            else
                patient.Ethnicity = (EthnicCode)int.Parse(fld[3][5][0].ToString());

            // Smoking data is parsed from the separate OBR block
            GetSmokingInfo(fld, patient);

            // The smoking fields are set only when a smoking block was found at segment 7 or
            // later.
            return patient;
        }

        /// <summary>
        /// Maps an OBR test name to a trial type by prefix, with FVC as the default for anything
        /// unmatched. Only the oximetry names need an exact match.
        /// </summary>
        private TrialTypeCode GetTrialTypeCode_FromString(string sCode)
        {
            // Default kept when nothing matches, e.g. "Spirometry" or an empty name.
            TrialTypeCode code = TrialTypeCode.FVC;

            if (sCode.StartsWith("FVC"))
                code = TrialTypeCode.FVC;
            else if (sCode.StartsWith("SpirometryFVC"))
                code = TrialTypeCode.FVC;
            else if (sCode.StartsWith("MVV"))
                code = TrialTypeCode.MVV;
            else if (sCode.StartsWith("SpirometryMVV"))
                code = TrialTypeCode.MVV;
            else if (sCode.StartsWith("VC"))
                code = TrialTypeCode.VC;
            else if (sCode.StartsWith("SpirometryVC"))
                code = TrialTypeCode.VC;
            else if (sCode == "Oximetry")
                code = TrialTypeCode.Oximetry;
            else if (sCode == "Pulse oximetry")
                code = TrialTypeCode.Oximetry;

            // Prefixes are case-sensitive, so "fvc" also gets the default.
            return code;
        }

        /// <summary>
        /// Joins space-separated words into one capitalised name, e.g. "restrictive pattern"
        /// becomes "RestrictivePattern", then looks it up in Interpretation. It falls back to
        /// NotAvailable if that member exists, and otherwise to NormalSpirometry.
        /// </summary>
        private Interpretation GetInterpretationValFromString(string sFrase)
        {

            // convert linear into camelcase, eg. normal (spirometria) or restrictive (diffusione)
            char[] splitter = new char[] { ' ' };
            // Empty pieces are dropped, so double spaces cannot make subString[0] fail.
            string[] substrings = sFrase.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
            string interpretationStr = "";
            foreach (string subString in substrings)
            {
                char firstChar = subString[0];
                // Only the first letter is upper-cased and the rest is kept as written, so
                // "NORMAL" stays "NORMAL".
                interpretationStr += string.Concat(firstChar.ToString().ToUpper().AsSpan(), subString.AsSpan(1));
            }

            // Case-sensitive lookup; a purely numeric text is also accepted and gives that numeric
            // value.
            if (!Enum.TryParse<Interpretation>(interpretationStr, out Interpretation interpretation))
            {
                if (!Enum.TryParse<Interpretation>($"NotAvailable", out interpretation))
                {
                    interpretation = Interpretation.NormalSpirometry; //default
                }
            }

            return interpretation;
        }

        /// <summary>
        /// Parses only the first smoking block at segment 7 or later; with none found, the
        /// patient's smoking fields are left untouched.
        /// </summary>
        private void GetSmokingInfo(List<string[]> fld, Patient patient)
        {
            // Find the smoking observation block (starts after OBR with "Social History")
            for (int i = 7; i < fld.Count; i++)
            {
                // Uses the same match rule as RemoveSmokingBlock, so the block read here is the
                // one removed afterwards when both find it.
                if (fld[i][0] == "OBR")
                {
                    // Check if this is the smoking section (typically contains LOINC 29762-2 or "Social History")
                    string reportType = fld[i][4];
                    if (reportType.Contains("Social History") || reportType.Contains("SMOKING") || reportType.Contains("29762-2"))
                    {
                        // The OBX run starts right after the OBR.
                        ParseSmokingObxSegments(fld, i + 1, patient);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Resets every smoking field, then fills those fields whose OBX lines appear in the run
        /// right after the smoking OBR. A bad line is logged and skipped, so the other lines are
        /// still read.
        /// </summary>
        private void ParseSmokingObxSegments(List<string[]> fld, int startIndex, Patient patient)
        {
            // Initialize patient smoking fields to empty/default values
            patient.SmokerYears = 0;
            patient.SmokerMonths = 0;
            patient.PacketYears = null;
            patient.CigarettesPerDay = 0;
            patient.SmokingEndDate = null;
            patient.SmokingBeginDate = null;
            patient.SmokeType = SmokeType.Cigarette;
            // With no status line, the patient counts as a non-smoker.
            patient.SmokingStatus = SmokingStatus.Non_Smoker;

            // Parse smoking OBX segments
            for (int i = startIndex; i < fld.Count; i++)
            {
                // Stop at the first segment that is not an OBX
                if (fld[i][0] != "OBX")
                {
                    // The block ends at the first non-OBX segment.
                    break;
                }

                // OBX field 3 contains the observation identifier (LOINC or custom)
                string observationId = fld[i][3];
                // OBX field 5 contains the observation value
                string observationValue = fld[i].Length > 5 ? fld[i][5] : string.Empty;

                // Lines with no value keep the defaults set above.
                if (string.IsNullOrEmpty(observationValue))
                    continue;

                // Each line is parsed inside its own try block, so an error such as a malformed
                // date loses only that one field.
                try
                {
                    // Parse smoking status (LOINC: 72166-2 or SNOMED code)
                    // Format: "266919005^Never Smoked (finding)^SNOMEDCT_US" or just descriptive text
                    if (observationId.Contains("72166-2") || observationId == "SmokingStatus")
                    {
                        // Matched by LOINC code or by the plain name; the text or code is mapped
                        // in ParseSmokingStatus.
                        patient.SmokingStatus = ParseSmokingStatus(observationValue);
                    }
                    // Parse smoke type
                    else if (observationId.StartsWith("SmokeType"))
                    {
                        // Format: "0^Manufactured" or just the number
                        var parts = observationValue.Split('^');
                        // Only the leading number counts, e.g. "0^Manufactured" gives 0, and only
                        // if SmokeType defines that value.
                        if (int.TryParse(parts[0], out int smokeTypeValue) && Enum.IsDefined(typeof(SmokeType), smokeTypeValue))
                        {
                            patient.SmokeType = (SmokeType)smokeTypeValue;
                        }
                    }
                    // Parse cigarettes per day
                    else if (observationId.Contains("8663-7") && observationId.Contains("per day"))
                    {
                        if (int.TryParse(observationValue, out int cigsPerDay))
                        {
                            patient.CigarettesPerDay = cigsPerDay;
                        }
                    }
                    // Parse pack years
                    else if (observationId.Contains("Pack years") || (observationId.Contains("8663-7") && !observationId.Contains("per day")))
                    {
                        // NumberStyles.Any with the invariant culture accepts a decimal point, a
                        // thousands separator and signs, e.g. "12.5" gives 12.5.
                        if (double.TryParse(observationValue, NumberStyles.Any, CultureInfo.InvariantCulture, out double packYears))
                        {
                            patient.PacketYears = packYears;
                        }
                    }
                    // Parse smoker years
                    else if (observationId.StartsWith("SmokerYears"))
                    {
                        if (int.TryParse(observationValue, out int smokerYears))
                        {
                            patient.SmokerYears = smokerYears;
                        }
                    }
                    // Parse smoker months
                    else if (observationId.StartsWith("SmokerMonths"))
                    {
                        if (int.TryParse(observationValue, out int smokerMonths))
                        {
                            patient.SmokerMonths = smokerMonths;
                        }
                    }
                    // Parse smoking begin date
                    else if (observationId.Contains("start date") || observationId.Contains("SmokingBeginDate"))
                    {
                        // Uses the same yyyyMMdd[HHmmss] format as other HL7 dates; a short or
                        // invalid value throws and is caught below.
                        patient.SmokingBeginDate = ConvertToDateTime(observationValue);
                    }
                    // Parse smoking end date
                    else if (observationId.Contains("stop date") || observationId.Contains("SmokingEndDate"))
                    {
                        patient.SmokingEndDate = ConvertToDateTime(observationValue);
                    }
                }
                catch (Exception ex)
                {
                    // Written to the console only; the patient keeps the default for this field.
                    Console.WriteLine($"Error parsing smoking data : " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Maps a status value to a SmokingStatus by SNOMED code or by key words, testing
        /// never-smoker first, then former, then current. The order matters because "non-smoker"
        /// and "ex-smoker" both contain "smoker".
        /// </summary>
        private SmokingStatus ParseSmokingStatus(string value)
        {
            if (string.IsNullOrEmpty(value))
                return SmokingStatus.Non_Smoker;

            // Key words are matched in lower case, while the numeric codes are matched on the raw
            // value.
            string normalized = value.ToLowerInvariant();

            // Checked first so that "Non-smoker" is not caught by the plain "smoker" test.
            if (value.Contains("266919005") || normalized.Contains("never smoker") || normalized.Contains("non smoker") || normalized.Contains("non-smoker"))
                return SmokingStatus.Non_Smoker;
            // Checked before current smoker, e.g. "Ex-smoker" gives Former_Smoker.
            if (value.Contains("8517006") || normalized.Contains("ex-smoker") || normalized.Contains("former"))
                return SmokingStatus.Former_Smoker;
            if (value.Contains("449868002") || normalized.Contains("smokes tobacco") || normalized.Contains("smoker"))
                return SmokingStatus.Smoker;

            // Unrecognised text counts as non-smoker.
            return SmokingStatus.Non_Smoker;
        }

        /// <summary>
        /// Reads an HL7 date of the form yyyyMMdd with an optional HHmmss; the time is used only
        /// when the value has 14 or more characters, and any zone suffix after that is ignored. The
        /// result has unspecified kind.
        /// </summary>
        private static DateTime ConvertToDateTime(string hl7DateString)
        {
            // Fewer than 8 characters throws from Substring, and non-digits throw from int.Parse.
            string sYear = hl7DateString.Substring(0, 4);
            string sMonth = hl7DateString.Substring(4, 2);
            string sDay = hl7DateString.Substring(6, 2);
            string sHour = "0";
            string sMinute = "0";
            string sSecond = "0";
            // A value of 12 characters (date plus hours and minutes only) keeps midnight, because
            // seconds are missing.
            if (hl7DateString.Length >= 14)
            {
                sHour = hl7DateString.Substring(8, 2);
                sMinute = hl7DateString.Substring(10, 2);
                sSecond = hl7DateString.Substring(12, 2);
            }
            // An impossible date, such as month 13, throws from the DateTime constructor.
            return new DateTime(int.Parse(sYear), int.Parse(sMonth), int.Parse(sDay), int.Parse(sHour), int.Parse(sMinute), int.Parse(sSecond));
        }
    }
}

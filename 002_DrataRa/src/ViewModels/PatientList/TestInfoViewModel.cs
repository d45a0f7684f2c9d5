/*
 * Holds the session data behind one patient-list row and turns it into display text. SessionLabel
 * and SessionType read the attached Session. For spirometry, the type text combines FVC, SVC and
 * MVV segments built from the undeleted trials; for other sessions, it comes from the first
 * trial's subtype. The counts and dates are plain values filled in by the row view model.
 */
using BradeRio;
using System;
using System.Collections.Generic;
using System.Linq;
using DrataRa.Extensions;

namespace DrataRa.ViewModels.PatientList
{
    public class TestInfoViewModel
    {
        public int SessionId { get; set; }

        public Session Session { get; set; }

        public bool IsSpiroSession => Session != null && Session.SessionType == BradeRio.SessionType.Spirometry;

        public bool IsOxiSession => Session != null && Session.SessionType == BradeRio.SessionType.Oximetry;

        public DateTime DateOfLastSession { get; set; }

        public string SessionLabel
        {
            get
            {
                if (IsSpiroSession)
                    return "SPIRO";

                if (IsOxiSession)
                    return "OXI";

                // A session that is neither spirometry nor oximetry has no label, and null is
                // returned.
                return null;
            }
        }

        /// <summary>
        /// When there is no session, the date is an empty string.
        /// </summary>
        public string SessionDate => Session != null ? Session.DateAndTime.ToTrialFormat() : "";

        public string SessionType
        {
            get
            {
                if (IsSpiroSession)
                    return GetSpiroSessionTypes();

                // For a non-spirometry session, the text comes from its first trial's subtype, so
                // the session must have at least one trial.
                if (Session != null)
                    return GetTrialSubTypeCodeText(Session.Trials[0].TrialSubType);

                return "";
            }
        }

        public int SpirometrySessionCount { get; set; }
        
        public int OximetrySessionCount { get; set; }

        public DateTime DateOfLastOxi { get; set; }

        public string OxiTrialType { get; set; }

        public DateTime DateOfLastSpiro { get; set; }

        public string LastSpiroTrialType { get; set; }

        public string PrePostTrialType { get; set; }

        private string GetTrialSubTypeCodeText(TrialSubTypeCode trialSubTypeCode)
        {
            string text = null;

            switch (trialSubTypeCode)
            {
                case TrialSubTypeCode.DiagnosticSpirometry:
                    return "DIAGNOSTIC";
                case TrialSubTypeCode.OxiSpot:
                    return "SPOT";
                case TrialSubTypeCode.OxiMonitor:
                    return "MONITOR";
                case TrialSubTypeCode.OxiSleep:
                    return "SLEEP";
                case TrialSubTypeCode.Oxi6MWT:
                    return "6MWT";
                case TrialSubTypeCode.OxiExercise:
                    return "EXERCISE";
                case TrialSubTypeCode.OxiHolter:
                    return "HOLTER";
                case TrialSubTypeCode.HomeCareSpirometry:
                    return "HOMECARE";
            }

            // Any subtype not listed in the switch yields null.
            return text;
        }

        private string GetSpiroSessionTypes()
        {
            // The cast throws if an undeleted trial in a spirometry session is not a TrialSpiro.
            var trials = Session.GetUndeletedTrials().Cast<TrialSpiro>().ToList();

            string forcedCont = CheckSpiroTypePresence(TrialTypeCode.FVC, ref trials, ParameterCode.FVC.ToCustomString());
            string svc = CheckSpiroTypePresence(TrialTypeCode.VC, ref trials, BradeRio.Properties.resParameters.SVC);
            string bronchodilatation = CheckSpiroTypePresence(TrialTypeCode.MVV, ref trials, ParameterCode.MVV.ToCustomString());

            // The segments always appear in FVC, SVC, MVV order, and a missing type adds nothing.
            // For example, FVC trials marked pre and post plus a single SVC pre trial give the FVC
            // label with POST followed by the SVC label with PRE.
            return forcedCont + svc + bronchodilatation;
        }

        private static string CheckSpiroTypePresence(TrialTypeCode code, ref List<TrialSpiro> trials, string resultTrialType)
        {
            var resultStr = "";
            // A post trial takes precedence: if both pre and post exist for a type, only POST is
            // shown. Each segment ends with trailing spaces that separate it from the next.
            if (trials.Any((t) => t.TrialType == code && t.PrePostTrial == PrePostTrialCode.Post))
            {
                resultStr = $"{resultTrialType} POST        ";
            }
            else if (trials.Any((t) => t.TrialType == code && t.PrePostTrial == PrePostTrialCode.Pre))
            {
                resultStr = $"{resultTrialType} PRE           ";
            }

            return resultStr;
        }
    }
}

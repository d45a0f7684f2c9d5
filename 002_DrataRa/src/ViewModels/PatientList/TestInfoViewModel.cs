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

                return null;
            }
        }

        public string SessionDate => Session != null ? Session.DateAndTime.ToTrialFormat() : "";

        public string SessionType
        {
            get
            {
                if (IsSpiroSession)
                    return GetSpiroSessionTypes();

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
                case TrialSubTypeCode.DIAGNOSTIC:
                    return "DIAGNOSTIC";
                case TrialSubTypeCode.SPOT_MEASURE:
                    return "SPOT";
                case TrialSubTypeCode.MONITOR:
                    return "MONITOR";
                case TrialSubTypeCode.SLEEP:
                    return "SLEEP";
                case TrialSubTypeCode.WALKING:
                    return "6MWT";
                case TrialSubTypeCode.EXERCISE:
                    return "EXERCISE";
                case TrialSubTypeCode.HOLTER:
                    return "HOLTER";
                case TrialSubTypeCode.HOME_CARE:
                    return "HOMECARE";
            }

            return text;
        }

        private string GetSpiroSessionTypes()
        {
            var trials = Session.GetUndeletedTrials().Cast<TrialSpiro>().ToList();

            string forcedCont = CheckSpiroTypePresence(TrialTypeCode.FC, ref trials, ParameterCode.FC.ToCustomString());
            string svc = CheckSpiroTypePresence(TrialTypeCode.SVC, ref trials, BradeRio.Properties.resParameters.SVC);
            string bronchodilatation = CheckSpiroTypePresence(TrialTypeCode.BD, ref trials, ParameterCode.BD.ToCustomString());

            return forcedCont + svc + bronchodilatation;
        }

        private static string CheckSpiroTypePresence(TrialTypeCode code, ref List<TrialSpiro> trials, string resultTrialType)
        {
            var resultStr = "";
            if (trials.Any((t) => t.TrialType == code && t.PrePostTrial == PrePostTrialCode.POST))
            {
                resultStr = $"{resultTrialType} POST        ";
            }
            else if (trials.Any((t) => t.TrialType == code && t.PrePostTrial == PrePostTrialCode.PRE))
            {
                resultStr = $"{resultTrialType} PRE           ";
            }

            return resultStr;
        }
    }
}

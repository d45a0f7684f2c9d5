/*
 * Oximetry session whose only derived member exposes its first trial as an oximetry trial.
 */
using System;

namespace BradeRio;

[Serializable]
public class SessionOxi : Session
{
    public SessionOxi()
    {
    }

    public SessionOxi(Patient p, DateTime date) : base(p, date)
    {
    }

    public TrialOxi TrialOxi
    {
        get
        {
            // No trials gives null; otherwise the cast throws if the first trial is another type.
            if (Trials.Count <= 0)
                return null;
            return (TrialOxi)Trials[0];
        }
    }
}

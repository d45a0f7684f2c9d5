/*
 * Runs the generic oximetry analysis on every oximetry-type trial of the session, in list order,
 * and returns the same session instance so calls can be chained.
 */
using BradeRio;
using ObreVan;

namespace VeldaTia.Oximetry
{
    public static class SessionOxiExtension
    {
        public static SessionOxi CalculateSessionInterpretation(this SessionOxi session)
        {
            var oximetryTrials = session.Trials.FindAll(t => t.TrialType == TrialTypeCode.Oximetry);

            foreach (TrialOxi trial in oximetryTrials)
            {
                new GenericOximetry().GenericOximetryAnalysis(trial);
            }

            return session;
        }
    }
}

/*
 * Judges one spirometry trial from the bits of its quality index: each failed check marks it
 * unacceptable and adds that check's message, and a trial with no failure gets GoodBlow. The
 * messages replace QualityMessages before SetAcceptabilityFromIsAcceptable runs.
 */
using BradeRio;
using System.Collections.Generic;

namespace VeldaTia.Spirometry.Extensions
{
    internal static partial class AcceptabilityExtension
    {
        // ATS/ERS 2005 acceptability of trials flagged by the device's 2015 quality index: end of test by FET (6 s, 3 s under 10 years) or plateau
        private static TrialSpiro GetAcceptabilityWithFet(TrialSpiro trialSpiro, SessionSpiro session)
        {
            int qualityIndex = trialSpiro.QualityIndex;
            trialSpiro.IsAcceptable = true;
            double age = session.Patient.CalculateAge(session.DateAndTime);
            List<QualityMessage> messages = new List<QualityMessage>();
            // A cleared mm_VEXT or mm_PEFT bit fails the trial, with one message for both.
            if (((qualityIndex & mm_VEXT) == 0) | ((qualityIndex & mm_PEFT) == 0))
            {
                trialSpiro.IsAcceptable = false;
                messages.Add(QualityMessage.RepeatTestAndStartFaster);
            }
            if ((qualityIndex & mm_DROP50) == 0)
            {
                trialSpiro.IsAcceptable = false;
                messages.Add(QualityMessage.RepeatAvoidingCoughing);
            }
            // The age cut is 10 years: a patient aged 9.5 is checked against mm_FET3.
            int fetFlag = age >= 10 ? mm_FET : mm_FET3;
            // This check fails only when both the chosen FET bit and the plateau bit are cleared.
            if (((qualityIndex & fetFlag) == 0) & ((qualityIndex & mm_PLATEAU) == 0))
            {
                trialSpiro.IsAcceptable = false;
                messages.Add(QualityMessage.ExhaleForALongerTime);
            }
            if (messages.Count == 0)
            {
                messages.Add(QualityMessage.GoodBlow);
            }
            trialSpiro.QualityMessages = messages.ToArray();
            SetAcceptabilityFromIsAcceptable(trialSpiro);
            return trialSpiro;
        }
    }
}

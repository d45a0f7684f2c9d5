using System;
using System.Linq;
using System.Threading.Tasks;
using BradeRio;
using TordaTix.Extensions;
using VeldaTia.Spirometry.Extensions;

namespace VeldaTia.Spirometry
{
    public static class SessionSpiroExtension
    {
        /// <summary>
        /// Calculates the Session interpretation parameters. This method shoud be called before anyone tries to access the results parameters.
        /// Even if the session has already been calculated before, this method should be called every time the session is modified in some way
        /// in order to keep the correctness of the interpretation.
        /// </summary>
        /// <param name="session">Session to execute the calculation</param>
        /// <param name="shouldCalculatePredicted">Should the engine calculate predicted values</param>
        /// <param name="interpretationConfiguration">Configuration properties to be used during the VALNEVIA execution</param>
        /// <param name="forcedBestTrialId">Optional parameter. ID of a trial that should be marked as forced for the calculation of Best and Predicted</param>
        /// <param name="resetBestOrder">Optional parameter. Should the Forced flag be here. This parameter will be used only if forcedBestTrialId has no value.</param>
        [Obsolete($"Usage of trial ID is deprecated, use the version with {nameof(ForcedBestTrialConfiguration)} instead.")]
        public static SessionSpiro CalculateSessionInterpretation(this SessionSpiro session, bool shouldCalculatePredicted, VeldaTiaConfiguration interpretationConfiguration,int? forcedBestTrialId = null,bool resetBestOrder=false)
        {
            if (forcedBestTrialId is not null && !session.Trials.Any(t => t.Id == forcedBestTrialId.Value))
            {
                throw new ArgumentException("Passed trial ID does not belong to any of the session trials.", nameof(forcedBestTrialId));
            }

            var forcedTrial = forcedBestTrialId is not null ? new ForcedBestTrialConfiguration((TrialSpiro)session.Trials.Single(t => t.Id == forcedBestTrialId.Value)) : new ForcedBestTrialConfiguration(resetBestOrder);
            return CalculateSessionInterpretation(session, shouldCalculatePredicted, interpretationConfiguration, forcedTrial);
        }

        /// <summary>
        /// Calculates the Session interpretation parameters. This method shoud be called before anyone tries to access the results parameters.
        /// Even if the session has already been calculated before, this method should be called every time the session is modified in some way
        /// in order to keep the correctness of the interpretation.
        /// </summary>
        /// <param name="session">Session to execute the calculation</param>
        /// <param name="shouldCalculatePredicted">Should the engine calculate predicted values</param>
        /// <param name="interpretationConfiguration">Configuration properties to be used during the VALNEVIA execution</param>
        /// <param name="forcedBestTrialConfiguration">Configuration for the trial forced to be Best</param>
        /// <returns>Session with the calculation displayed</returns>
        public static SessionSpiro CalculateSessionInterpretation(this SessionSpiro session, bool shouldCalculatePredicted, VeldaTiaConfiguration interpretationConfiguration,ForcedBestTrialConfiguration forcedBestTrialConfiguration)
        {
            session.CalculateAcceptability();
            session.CalculateBestTrials(interpretationConfiguration, forcedBestTrialConfiguration);
            session.SetVariabilityPRE(interpretationConfiguration.QualityControlGradeVersion);
            session.SetQualityControlGradePRE(interpretationConfiguration.QualityControlGradeVersion);
            if (session.IsPost())
            {
                session.SetQualityControlGradePOST(interpretationConfiguration.QualityControlGradeVersion);
            }
            if (shouldCalculatePredicted)
            {
                if (interpretationConfiguration.OverrideSessionPredictedProviders)
                {
                    session.CalculateSessionPredicted(interpretationConfiguration.PrimaryPredictedProvider, interpretationConfiguration.SecondaryPredictedProvider, interpretationConfiguration.ShouldTakeHeightFromPatientDetails);
                }
                else
                {
                    session.CalculateSessionPredicted(interpretationConfiguration.ShouldTakeHeightFromPatientDetails);
                }
            }
            if (session.GetEnabledAndUndeletedTrials().Any(t => t.TrialType == TrialTypeCode.FVC))
            {
                if (session.IsPost())
                {
                    session.GetPostInterpretation(interpretationConfiguration.AtsStandard);
                }
                else
                {
                    session.GetPreInterpretation(interpretationConfiguration.AtsStandard);
                }
            }
            session.SetRepeatability(interpretationConfiguration.QualityControlGradeVersion);
            session.PhysiopatologicalCondition = session.GetSpirometryPhysiopatologicalCondition(interpretationConfiguration.AtsStandard);
            return session;
        }
        
        /// <summary>
        /// Calculates the Session interpretation parameters. This method shoud be called before anyone tries to access the results parameters.
        /// Even if the session has already been calculated before, this method should be called every time the session is modified in some way
        /// in order to keep the correctness of the interpretation.
        /// </summary>
        /// <param name="session">Session to execute the calculation</param>
        /// <param name="shouldCalculatePredicted">Should the engine calculate predicted values</param>
        /// <param name="interpretationConfiguration">Configuration properties to be used during the VALNEVIA execution</param>
        /// <param name="forcedBestTrialId">Optional parameter. ID of a trial that should be marked as forced for the calculation of Best and Predicted</param>
        /// <param name="resetBestOrder">Optional parameter. Should the Forced flag be here. This parameter will be used only if forcedBestTrialId has no value.</param>
        /// <returns>Task containing session with the calculation displayed</returns>
        public static Task<SessionSpiro> CalculateSessionInterpretationAsync(this SessionSpiro session, bool shouldCalculatePredicted, VeldaTiaConfiguration interpretationConfiguration, int? forcedBestTrialId = null, bool resetBestOrder = false)
        {
            return Task.Run(() => session.CalculateSessionInterpretation(shouldCalculatePredicted, interpretationConfiguration, forcedBestTrialId, resetBestOrder));
        }
    }
}

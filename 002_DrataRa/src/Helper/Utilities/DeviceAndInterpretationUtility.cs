/*
 * Builds the interpretation settings used for spirometry sessions and device downloads, and checks
 * whether a device's PIN still allows access. GetProviders reads the primary and secondary
 * predicted-value tables from settings. GetInterpretationConfiguration combines them with grading
 * rules derived from an ATS standard. CalculateSessionInterpretation, StartGetArchive and
 * StartGetValneviaXFile all rely on that configuration.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SyviVia.Enums;
using BradeRio;
using MidaVik;
using VeldaTia;
using VeldaTia.Spirometry;
using ValneviaUtilities;
using DrataRa.Helpers.Services;
using DrataRa.Services.UnitsOfWork;
using DrataRa.ViewModels;
using DrataRa.Views;

namespace DrataRa.Helper.Utilities;

internal static class DeviceAndInterpretationUtility
{
    /// <summary>
    /// Gets the predicted values providers according to the current settings.
    /// </summary>
    /// <returns>The current settings PredictedValuesTablesToUse and SecondPredictedValuesTableToUse.
    /// If SecondPredictedValuesTableToUse is "UNKNOWN" (0), the provider returned will be null.
    /// </returns>
    internal static (PredictedValuesProvider, PredictedValuesProvider?) GetProviders()
    {
        // An UNKNOWN primary value is returned unchanged; only the secondary table is turned into
        // null.
        var predictedValuesTableToUse =
            SettingService.GetSingle<PredictedValuesProvider>(SettingKey.Primary_Predicted_Provider);
        PredictedValuesProvider? secondPredictedValuesTableToUse =
            SettingService.GetSingle<PredictedValuesProvider>(SettingKey.Secondary_Predicted_Provider);
        if (secondPredictedValuesTableToUse == PredictedValuesProvider.UNKNOWN)
        {
            secondPredictedValuesTableToUse = null;
        }

        return (predictedValuesTableToUse, secondPredictedValuesTableToUse);
    }

    /// <inheritdoc cref="SessionSpiroExtension.CalculateSessionInterpretation"/>
    internal static Session CalculateSessionInterpretation(Session session, bool overrideSessionPredicted)
    {
        // Spirometry sessions are reinterpreted, oximetry sessions are returned as they are after
        // their trial parameters are touched, and any other session type throws.
        if (session is SessionSpiro sessionSpiro)
        {
            // This is null when there is no undeleted spirometry trial or the trial has no device,
            // and SettingService then decides which standard applies.
            var atsStandardSupported = session.GetUndeletedTrials<TrialSpiro>().FirstOrDefault()?.Device?.AtsStandardSupported;
            var spiroConfiguration =
                GetInterpretationConfiguration(overrideSessionPredicted,
                    SettingService.GetAtsStandardToUse(atsStandardSupported));
            var value = sessionSpiro.CalculateSessionInterpretation(true, spiroConfiguration,
                new ForcedBestTrialConfiguration(false));
            // These values are read and discarded only for whatever their property getters do;
            // removing the reads would skip that work.
            _ = value.SpirometryDetails.BestAndPredictedValuesCompressed;
            _ = value.SpirometryDetails.BestPostValuesCompressed;
            foreach (Trial trial in value.Trials)
            {
                _ = trial.ParametersCompressed;
            }

            return value;
        }

        if (session is SessionOxi sessionOxi)
        {
            // Only trials of type Oximetry are touched; other trials in the session are left
            // alone.
            var trials = sessionOxi.Trials.FindAll(t => t.TrialType == TrialTypeCode.Oximetry);
            foreach (Trial trial in trials)
            {
                _ = ((TrialOxi)trial).ParametersCompressed;
            }

            return sessionOxi;
        }

        throw new Exception();
    }

    internal static VeldaTiaConfiguration GetInterpretationConfiguration(bool overrideSessionPredicted,
        AtsStandard atsStandard, bool shouldTakeHeightFromPatientDetails = true)
    {
        // ATS_2021 and ATS_2019 map to their own grade versions, and every other standard falls
        // back to ATS_ERS_2005.
        QualityControlGradeVersion qualityControlGradesVersionToUse =
            atsStandard switch
            {
                AtsStandard.ATS_2021 => QualityControlGradeVersion.ATS_2021,
                AtsStandard.ATS_2019 => QualityControlGradeVersion.ATS_2019,
                _ => QualityControlGradeVersion.ATS_ERS_2005
            };
        // For example, ATS_2019 selects the best trial from acceptable trials first, while
        // ATS_ERS_2005 considers all trials.
        BestSelectionCriteria bestSelectionCriteriaToUse =
            atsStandard
                is AtsStandard.ATS_2021
                or AtsStandard.ATS_2019
                    ? BestSelectionCriteria.AcceptableFirst
                    : BestSelectionCriteria.AllTrials;
        AutomaticInterpretationVersion automaticInterpretationVersionToUse =
            SettingService.GetSingle<AutomaticInterpretationVersion>(SettingKey.Automatic_Interpretation_Version);
        // The predicted tables always come from current settings, not from the session, and
        // overrideSessionPredicted tells the interpreter whether to replace the session's own
        // values.
        var (predictedValuesTableToUse, secondPredictedValuesTableToUse) = GetProviders();

        VeldaTiaConfiguration configuration = new(predictedValuesTableToUse, secondPredictedValuesTableToUse,
            qualityControlGradesVersionToUse, automaticInterpretationVersionToUse, bestSelectionCriteriaToUse,
            overrideSessionPredicted, shouldTakeHeightFromPatientDetails)
        {
            AtsStandard = atsStandard
        };

        return configuration;
    }

    internal static void StartGetArchive(ValneviaVirtualDevice valneviaVirtualDevice, bool shouldDoArchiveInterpretation)
    {
        // With interpretation switched off, a null configuration is passed, and the standard comes
        // from the device info read from file.
        valneviaVirtualDevice.GetArchive(shouldDoArchiveInterpretation
            ? GetInterpretationConfiguration(true, valneviaVirtualDevice.DeviceInfoFromfile.AtsStandardSupported)
            : null);
    }

    internal static void StartGetValneviaXFile(ValneviaDevice valneviaDevice)
    {
        // The device's file is always interpreted with predicted values taken from the session
        // (override false).
        valneviaDevice.GetValneviaXFile(GetInterpretationConfiguration(false, valneviaDevice.Info.AtsStandardSupported));
    }

    internal static async Task<bool> CheckDevicePin(ValneviaDevice valneviaDevice)
    {
        if (valneviaDevice.Status.IsPinProtected)
        {
            // A null attempt count gives false in this comparison, so the check passes; only a
            // known count of zero or less blocks access.
            if ((int?)valneviaDevice.Status.PinAttemptsLeft < 1)
            {
                return false;
            }

            using IDeviceInfoUnitOfWork deviceUnitOfWork =
                DrataRaDependencyInjector.Instance.Resolve<IDeviceInfoUnitOfWork>();
            // The unit of work is disposed at the end of this block.
            await deviceUnitOfWork.GetLastUsedPin(valneviaDevice.Info.SerialNumber);
        }

        return true;
    }
}

/*
 * Extension methods that turn a patient and one or more parameter codes into predicted values
 * through PredictedValuesProvider. Each method first asks the primary provider's
 * GetCorrectProvider for the provider to use, passing the patient, an optional reference date and
 * an optional secondary provider. It then calls GetPredicted on that result and substitutes 0 when
 * no provider comes back. The shorter batch GetPredictedValues overloads only fill their missing
 * arguments with null and funnel into the longest one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeRio;

namespace TordaTix.Extensions;

public static class ParameterExtension
{
    /// <summary>
    /// Unlike the batch method, this does not check that fev1MeasuredValue is present when the
    /// parameter is ELA; the value goes to GetPredicted as given.
    /// </summary>
    public static double GetPredictedValue(this ParameterSpiro parameter, Patient patient,
        PredictedValuesProvider primaryPredictedProvider,
        DateTime? predictedReferenceDate = null, PredictedValuesProvider? secondaryPredictedProvider = null,
        double? fev1MeasuredValue = null)
    {
        var provider = primaryPredictedProvider.GetCorrectProvider(patient,
            predictedReferenceDate,
            secondaryPredictedProvider);

        return provider?.GetPredicted(parameter, fev1MeasuredValue) ?? 0;
    }

    public static double GetPredictedValue(this ParameterCode parameterCode, Patient patient,
        PredictedValuesProvider primaryPredictedProvider,
        DateTime? predictedReferenceDate = null, PredictedValuesProvider? secondaryPredictedProvider = null,
        double? fev1MeasuredValue = null)
    {
        return new ParameterSpiro(parameterCode).GetPredictedValue(patient, primaryPredictedProvider,
            predictedReferenceDate, secondaryPredictedProvider, fev1MeasuredValue);
    }

    public static Dictionary<ParameterCode, double> GetPredictedValues(this Patient patient,
        PredictedValuesProvider primaryPredictedProvider,
        params ParameterCode[] parameters)
    {
        return patient.GetPredictedValues(primaryPredictedProvider, null, parameters);
    }

    public static Dictionary<ParameterCode, double> GetPredictedValues(this Patient patient,
        PredictedValuesProvider primaryPredictedProvider, double? fev1MeasuredValue,
        params ParameterCode[] parameters)
    {
        return patient.GetPredictedValues(primaryPredictedProvider, fev1MeasuredValue, null, parameters);
    }

    public static Dictionary<ParameterCode, double> GetPredictedValues(this Patient patient,
        PredictedValuesProvider primaryPredictedProvider,
        double? fev1MeasuredValue, DateTime? predictedReferenceDate, params ParameterCode[] parameters)
    {
        return patient.GetPredictedValues(primaryPredictedProvider, fev1MeasuredValue, predictedReferenceDate, null,
            parameters);
    }

    public static Dictionary<ParameterCode, double> GetPredictedValues(this Patient patient,
        PredictedValuesProvider primaryPredictedProvider,
        double? fev1MeasuredValue, DateTime? predictedReferenceDate,
        PredictedValuesProvider? secondaryPredictedProvider, params ParameterCode[] parameters)
    {
        // Checked before any provider is resolved, so a request that contains ELA but has no FEV1
        // value throws ArgumentException and does no other work. When a value is present, Contains
        // is not evaluated.
        if (!fev1MeasuredValue.HasValue && parameters.Contains(ParameterCode.ELA))
        {
            throw new ArgumentException("FEV1 measured value can't be null when trying to calculate predicted ELA");
        }

        var output = new Dictionary<ParameterCode, double>();

        var provider =
            primaryPredictedProvider.GetCorrectProvider(patient, predictedReferenceDate, secondaryPredictedProvider);

        // The provider is resolved once above and reused for every code. A code listed twice makes
        // Dictionary.Add throw ArgumentException, and an empty list returns an empty dictionary.
        foreach (var param in parameters)
        {
            var parameter = new ParameterSpiro(param);
            output.Add(param, provider?.GetPredicted(parameter, fev1MeasuredValue) ?? 0);
        }

        return output;
    }
}

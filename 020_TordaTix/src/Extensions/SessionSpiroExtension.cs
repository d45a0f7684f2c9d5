/*
 * Fills in predicted values, ELA measurements and z-scores for a spirometry session in place, and
 * returns the same session. CalculateSessionPredicted builds a patient from session data and
 * resolves the calculator. It stores the enum values actually used, runs the calculator over the
 * pre and post best-value lists, and then recomputes ELA per trial. CalculateZScoreBest is
 * separate: it substitutes each measured value into a stored text formula and evaluates it with
 * NCalc.
 */
using BradeRio;
using NCalc;

namespace TordaTix.Extensions;

public static class SessionSpiroExtension
{
    /// <summary>
    /// Height and weight come from PatientDetails when the flag is set, otherwise from Patient. A
    /// zero value from either source falls back to Patient.
    /// </summary>
    public static SessionSpiro CalculateSessionPredicted(this SessionSpiro session, PredictedValuesProvider primaryPredictedProvider, PredictedValuesProvider? secondaryPredictedProvider, bool shouldTakeHeightFromPatientDetails)
    {
        double height = shouldTakeHeightFromPatientDetails ? session.PatientDetails.Height : session.Patient.Height;
        double weight = shouldTakeHeightFromPatientDetails ? session.PatientDetails.Weight : session.Patient.Weight;

        // A zero height or weight in PatientDetails is treated as missing. If Patient also holds
        // 0, the value stays 0.
        if (height == 0)
        {
            height = session.Patient.Height;
        }

        if (weight == 0)
        {
            weight = session.Patient.Weight;
        }

        // A new Patient is built so that the chosen height and weight are used without changing
        // the session's own patient object.
        Patient patient = new(session.Patient.DateOfBirth, session.Patient.Gender, height, weight, session.Patient.Ethnicity);

        BasePredicted? provider = primaryPredictedProvider
            .GetCorrectProvider(
                patient: patient,
                predictedReferenceDate: session.DateAndTime,
                secondaryProvider: secondaryPredictedProvider);

        // The stored provider is replaced by the variant actually built, so a GLI request for an
        // African-descent patient is saved as GLI_AfricanDescendent.
        var finalPrimaryProvider = provider.GetPredictedEnumElementFromProvider(primaryPredictedProvider);
        PredictedValuesProvider? finalSecondaryPredictedProvider = secondaryPredictedProvider != null
            ? provider?.SecondaryPredictedProvider.GetPredictedEnumElementFromProvider(secondaryPredictedProvider.Value)
            : null;

        session.SpirometryDetails.PrimaryPredictedProvider = finalPrimaryProvider;
        session.SpirometryDetails.SecondaryPredictedProvider = finalSecondaryPredictedProvider;

        // Each list is evaluated with the FEV1 measured in that same list; FEV1 is 0 if the list
        // has no FEV1 entry.
        double fev1MeasuredValue = GetFev1MeasuredValue(session.SpirometryDetails.BestAndPredictedValues);
        foreach (ParameterSpiro param in session.SpirometryDetails.BestAndPredictedValues)
        {
            provider?.GetPredicted(param, fev1MeasuredValue);
        }

        fev1MeasuredValue = GetFev1MeasuredValue(session.SpirometryDetails.BestPostValues);
        foreach (ParameterSpiro param in session.SpirometryDetails.BestPostValues)
        {
            provider?.GetPredicted(param, fev1MeasuredValue);
        }

        // At this point fev1MeasuredValue still holds the post-test FEV1. So the pre-list FEV1
        // entry is evaluated a second time, with the post value. Moving or removing this loop
        // changes the final pre FEV1 predicted values.
        foreach (ParameterSpiro param in session.SpirometryDetails.BestAndPredictedValues)
        {
            if (param.Code == ParameterCode.FEV1)
            {
                provider?.GetPredicted(param, fev1MeasuredValue);
            }
        }

        ManageTrialsMeasuredELA(session, provider);

        return session;
    }

    /// <summary>
    /// For the pre phase and the post phase in turn, this copies the ELA from one trial into the
    /// best-values ELA entry. The trial used is the FVC trial with the lowest BestOrder among those
    /// that have an ELA parameter and an FEV1 above 0. If no trial qualifies, the best-values ELA
    /// is set to 0.
    /// </summary>
    private static void ManageTrialsMeasuredELA(SessionSpiro session, BasePredicted provider)
    {
        foreach (PrePostTrialCode preOrPostCode in Enum.GetValues(typeof(PrePostTrialCode)))
        {
            ParameterSpiro? elaParameterInBestValues =
                preOrPostCode == PrePostTrialCode.Pre ?
                session.SpirometryDetails.BestAndPredictedValues.FirstOrDefault(p => p.Code == ParameterCode.ELA) :
                session.SpirometryDetails.BestPostValues.FirstOrDefault(p => p.Code == ParameterCode.ELA);

            if (elaParameterInBestValues is not null)
            {
                double bestEla = 0;
                // The starting order acts as a ceiling, so a trial with BestOrder of 10000 or more
                // is never chosen. On equal BestOrder the earlier trial is kept, because the test
                // is strict.
                int currentBestOrder = 10000;
                session.Trials.Cast<TrialSpiro>()
                             .Where(t => t.TrialType == TrialTypeCode.FVC && t.PrePostTrial == preOrPostCode)
                             .ToList()
                             .ForEach(t =>
                             {
                                 // Every matching trial's ELA is reset to 0 first, so trials
                                 // without a positive FEV1 end up with 0 rather than a stale
                                 // value.
                                 if (t.Parameters.FirstOrDefault(p => p.Code == ParameterCode.ELA) is ParameterSpiro paramELA)
                                 {
                                     double fev1 = GetFev1MeasuredValue(t.Parameters.Cast<ParameterSpiro>().ToList());
                                     paramELA.MeasuredValue = 0;
                                     if (fev1 > 0)
                                     {
                                         provider?.ELA(paramELA, fev1);
                                         // A NaN result from the calculator is stored as 0, and
                                         // that 0 can still become the best value.
                                         paramELA.MeasuredValue = double.IsNaN(paramELA.MeasuredValue) ? 0 : paramELA.MeasuredValue;
                                         if (t.BestOrder < currentBestOrder)
                                         {
                                             bestEla = paramELA.MeasuredValue;
                                             currentBestOrder = t.BestOrder;
                                         }
                                     }
                                 }

                             });

                elaParameterInBestValues.MeasuredValue = bestEla;
            }
        }
    }

    /// <summary>
    /// Walks the pre best values by index and replaces each parameter's z-score when it has a
    /// formula and a measured value whose text is not "0". Any exception ends the whole loop
    /// silently. Z-scores set before the failure are kept, and later parameters are left unchanged.
    /// </summary>
    public static SessionSpiro CalculateZScoreBest(this SessionSpiro session)
    {
        int cont = 0;
        string formula = "";

        try
        {
            foreach (ParameterSpiro i in session.SpirometryDetails.BestAndPredictedValues)
            {
                // The measured value is formatted with the current culture, which may use a comma
                // as the decimal separator.
                string md = session.SpirometryDetails.BestAndPredictedValues[cont].MeasuredValue.ToString();
                formula = session.SpirometryDetails.BestAndPredictedValues[cont].zScoreFormula;

                // The zero check compares text, so a value of exactly 0 formats as "0" and is
                // skipped.
                if (formula != null && formula != "" && md != "0")
                {
                    // NCalc expects a dot as the decimal separator. For example, 3,25 becomes
                    // 3.25, and the formula (MD-3.1)/0.4 becomes (3.25-3.1)/0.4, which evaluates
                    // to 0.375.
                    md = md.Replace(",", ".");
                    formula = formula.Replace("MD", md);   // substitui a variável pelo seu valor

                    var exp = new Expression(formula);
                    var result = exp.Evaluate();
                    double novoValor = Convert.ToDouble(result);

                    session.SpirometryDetails.BestAndPredictedValues[cont].zScoreValue = novoValor;
                }

                cont++;
            }
        }
        catch (Exception) { }

        return session;
    }

    /// <summary>
    /// Recalculates using the providers already stored on the session. After a first run, these are
    /// the resolved variants rather than the family values.
    /// </summary>
    public static SessionSpiro CalculateSessionPredicted(this SessionSpiro session, bool shouldTakeHeightFromPatientDetails)
        => CalculateSessionPredicted(session, session.SpirometryDetails.PrimaryPredictedProvider, session.SpirometryDetails.SecondaryPredictedProvider, shouldTakeHeightFromPatientDetails);

    /// <summary>
    /// Uses the first FEV1 entry in the list, or 0 when there is none.
    /// </summary>
    private static double GetFev1MeasuredValue(List<ParameterSpiro> parameters)
    {
        ParameterSpiro? fev1 = parameters.Find(p => p.Code == ParameterCode.FEV1);
        return fev1 is null ? 0 : fev1.MeasuredValue;
    }
}

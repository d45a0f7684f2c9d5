/*
 * Adds a set of spline values to the shared predicted-value calculation. Each call recomputes five
 * spline values for the given parameter and stores them in properties before handing off to the
 * base calculation. The constructor always passes true as the fourth argument to the base
 * constructor.
 */
using BradeRio;

namespace TordaTix.Base;

internal abstract class BaseGLIPredicted : BasePredicted
{
    internal BaseGLIPredicted(Patient patient, DateTime? predictedReferenceDate, BasePredicted? secondaryPredictedProvider)
        : base(patient, predictedReferenceDate, secondaryPredictedProvider, true)
    {
    }

    internal double MSPLINE { get; set; }
    internal double SSPLINE { get; set; }
    internal double LSPLINE { get; set; }
    internal double NEUTRALMSPLINE { get; set; }
    internal double NEUTRALSSPLINE { get; set; }

    /// <summary>
    /// The five properties are overwritten on every call, so they hold only the values for the most
    /// recent parameter. Because the parameter is passed by ref to each calculation, a change made
    /// by one step is seen by the next step and by the base call.
    /// </summary>
    internal override double GetPredicted(ParameterSpiro parameter, double? fev1MeasuredValue = null)
    {
        MSPLINE = Calculate.CalculateMspline(ref parameter);
        SSPLINE = Calculate.CalculateSspline(ref parameter);
        LSPLINE = Calculate.CalculateLspline(ref parameter);
        NEUTRALMSPLINE = Calculate.CalculateNeutralMspline(ref parameter);
        NEUTRALSSPLINE = Calculate.CalculateNeutralSspline(ref parameter);

        return base.GetPredicted(parameter, fev1MeasuredValue);
    }
}

/*
 * Wraps a list of predicted parameter models under one property.
 */
using System.Collections.Generic;

namespace DrataRa.Models.Result;

public class TrialPredictedModel
{
    public List<ParameterPredictedModel> ParameterPredicted { get; set; }
}

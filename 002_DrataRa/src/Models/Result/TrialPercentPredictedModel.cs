/*
 * Wraps a list of percent-predicted parameter models under one property.
 */
using System.Collections.Generic;

namespace DrataRa.Models.Result;

public class TrialPercentPredictedModel
{
    public List<ParameterPercentPredictedModel> ParameterPercentPredicted { get; set; }
}

/*
 * Wraps a list of post percent-predicted parameter models under one property.
 */
using System.Collections.Generic;

namespace DrataRa.Models.Result;

public class TrialPercentPredictedPostModel
{
    public List<ParameterPercentPredictedPostModel> ParameterPercentPredictedPost { get; set; }
}

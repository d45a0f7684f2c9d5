/*
 * Wraps a list of post best-value parameter models under one property.
 */
using System.Collections.Generic;

namespace DrataRa.Models.Result;

public class TrialBestPostModel
{
    public List<ParameterBestPostModel> ParameterBest { get; set; }
}

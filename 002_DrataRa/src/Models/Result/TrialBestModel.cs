/*
 * Wraps a list of best-value parameter models under one property.
 */
using System.Collections.Generic;

namespace DrataRa.Models.Result;

public class TrialBestModel
{
    public List<ParameterBestModel> ParameterBest { get; set; }
}

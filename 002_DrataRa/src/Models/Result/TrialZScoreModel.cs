/*
 * Wraps a list of z-score parameter models under one property.
 */
using System.Collections.Generic;

namespace DrataRa.Models.Result;

public class TrialZScoreModel
{
    public List<ParameterZScoreModel> ParameterZScore { get; set; }
}

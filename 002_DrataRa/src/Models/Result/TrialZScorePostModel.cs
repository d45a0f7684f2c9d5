/*
 * Wraps z-score parameter models, the same element type TrialZScoreModel uses.
 */
using System.Collections.Generic;

namespace DrataRa.Models.Result;

public class TrialZScorePostModel
{
    public List<ParameterZScoreModel> ParameterZScore { get; set; }
}

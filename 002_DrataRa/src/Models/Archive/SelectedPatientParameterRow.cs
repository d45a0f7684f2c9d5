/*
 * Holds one read-only row of patient parameter text for an archive view: predicted, pre-test,
 * percent-predicted and z-score values, plus post-test, post percent-predicted and change values
 * when a post measurement exists.
 */
namespace DrataRa.Models.Archive;

public class SelectedPatientParameterRow
{
    /// <summary>
    /// Pre-only row: the post columns stay null and IsPost is false.
    /// </summary>
    public SelectedPatientParameterRow(string name, string predValue, string preValue, string prePercPredValue,
        string zScoreValue)
    {
        Name = name;
        PredValue = predValue;
        PreValue = preValue;
        PrePercPredValue = prePercPredValue;
        ZScoreValue = zScoreValue;
        IsPost = false;
    }

    /// <summary>
    /// Chains to the pre-only constructor first, then fills the post columns and sets IsPost to
    /// true, so IsPost tells which constructor built the row.
    /// </summary>
    public SelectedPatientParameterRow(string name, string predValue, string preValue, string prePercPredValue,
        string zScoreValue, string postValue, string postPercPredValue, string chgValue)
        : this(name, predValue, preValue, prePercPredValue, zScoreValue)
    {
        PostValue = postValue;
        PostPercPredValue = postPercPredValue;
        ChgValue = chgValue;
        IsPost = true;
    }

    public string Name { get; }

    public string PredValue { get; }

    public string PreValue { get; }

    public string PrePercPredValue { get; }

    public string ZScoreValue { get; }

    public string PostValue { get; }

    public string PostPercPredValue { get; }

    public string ChgValue { get; }

    public bool IsPost { get; }
}

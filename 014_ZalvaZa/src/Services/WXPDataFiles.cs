/*
 * Holds six text fields for results data. Each field starts as an empty string, never null, so
 * reading one needs no null check.
 */
#nullable disable

namespace ZalvaZa.Services;

public class WXPDataFiles
{
    public string Results  { get; set; } = string.Empty;
    public string Results2ndBest { get; set; } = string.Empty;
    public string Results3rdBest { get; set; } = string.Empty;
    public string ResultsPostBd { get; set; } = string.Empty;
    public string SpiroResults { get; set; } = string.Empty;
    public string ResultsOxi { get; set; } = string.Empty;
}

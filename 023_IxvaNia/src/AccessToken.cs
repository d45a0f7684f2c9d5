/*
 * Carries tokens, a validity flag and an error message from a token request.
 */
namespace IxvaNia;

public class AccessToken
{
    public string? access_token { get; set; }
    public string? refresh_token { get; set; }
    public string access_message { get; set; } = string.Empty;

    public bool is_valid { get; set; }
}

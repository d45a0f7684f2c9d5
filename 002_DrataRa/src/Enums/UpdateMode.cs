/*
 * Update policy choices; All_Updates is first and is the default.
 */
namespace DrataRa.Enums;

public enum UpdateMode
{
    All_Updates,
    Critical_Only,
    None
}

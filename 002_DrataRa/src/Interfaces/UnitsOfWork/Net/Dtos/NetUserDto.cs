using System;

namespace DrataRa.Interfaces.UnitsOfWork.Net.Dtos;

public class NetUserDto
{
    /// <summary>
    /// Username (email)
    /// </summary>
    public string UserName { get; set; } = string.Empty;
    /// <summary>
    /// Is administrator
    /// </summary>
    public bool IsAdmin { get; set; } 
    /// <summary>
    /// Hint
    /// </summary>
    public string Hint { get; set; } 
    /// <summary>
    /// Last login
    /// </summary>
    public DateTime? LastLoginDate { get; set; } 
    /// <summary>
    /// When was created
    /// </summary>
    public DateTime CreationDate { get; set; }
}

public class PcUsedDto
{
    /// <summary>
    /// PC Name that could be set in init script
    /// </summary>
    public string PcName { get; set; } = string.Empty;
    /// <summary>
    /// PID
    /// </summary>
    public string Pid { get; set; } = string.Empty;
    /// <summary>
    /// Last logged in date
    /// </summary>
    public DateTime? LastLoginDate { get; set; } 
    /// <summary>
    /// In black list 
    /// </summary>
    public bool IsInBlackList { get; set; } 
}

namespace GaltaTia.Extensions;

/// <summary>
/// Extension methods for devices
/// </summary>
public static class DeviceExtension
{
}

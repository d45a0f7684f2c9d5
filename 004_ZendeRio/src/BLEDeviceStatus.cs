/*
 * Holds boolean flags for a BLE device's features, operating mode and last-command outcome.
 */
namespace ZendeRio
{
	public class BLEDeviceStatus
	{
		public bool IsDeviceEnabled { get; set; }
		public bool IsSpo2Enabled { get; set; }
		public bool IsSpo2CardInstalled { get; set; }
		public bool IsRealTimeTestEnabled { get; set; }
		public bool IsDoctorMode { get; set; }
		public bool LastCommandSuccesfully { get; set; }
		public bool IsReady { get; set; }

		/// <summary>
		/// Computed rather than stored, so any state that is not doctor mode counts as personal
		/// mode.
		/// </summary>
		public bool IsPersonalMode { get { return !IsDoctorMode; } }
	}
}

/*
 * Decides whether the connected device supports a requested capability and, when it does not, can
 * show the user a warning that explains why. For real-time oximetry requests, the warning says
 * whether the oximetry card is missing or turned off, rather than giving the general message.
 */
using BradeRio;
using MidaVik;
using DrataRa.Enums;
using DrataRa.ViewModels;
using DrataRa.Views;

namespace DrataRa.Helper.Utilities;

internal static class DeviceCapabilityUtility
{
    internal static byte CardiolineProtCode = 22;

    internal static bool CheckCapability(DeviceCapability capability, bool showErrorMessage = true)
    {
        var device = MainUserControlViewModel.Instance.ConnectedDevice;
        // With no device connected, the result is false and no message is shown, even when
        // showErrorMessage is true.
        if (device == null)
        {
            return false;
        }

        if (!device.IsCapabilitySupported(capability))
        {
            if (showErrorMessage)
            {
                var userMessage = UserMessage.DeviceCapabilityNotSupported;
                // Both oximetry capabilities share this check; any other capability keeps the
                // general message.
                if (capability is DeviceCapability.RealTimeOximetryTest or DeviceCapability.RealTimeOximetryTestWithPlethysmographic)
                {
                    DeviceStatus status = device.Status;
                    if (!status.OxiCardOnBoard)
                    {
                        userMessage = UserMessage.OxiCardNotSupportedInCurrentDevice;
                    }
                    else if (status.OxiCardOnBoard && !status.SpO2Enabled)
                    {
                        userMessage = UserMessage.OxiCardDisabledInCurrentDevice;
                    }
                }

                ValneviaMessageBox.Instance.ShowWarningMessage(userMessage);
            }

            return false;
        }

        return true;
    }
}

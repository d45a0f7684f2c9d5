/*
 * Extension methods that answer yes/no or name questions about a device from its type id, product
 * id (Pid), status flags and family. Each method is a standalone lookup with no shared state, so
 * they can be called in any order. The capability check is the only one with layered logic: a
 * UNKNOWN-type rejection, a recursive gate on None, then either the device-reported capability
 * list or a per-type fallback table. The nullable RFID overload only unwraps and defers to the
 * non-nullable one. The image-name lookup switches between Pid tables in boot mode and TypeId
 * tables otherwise.
 */
using BradeRio;

namespace MidaVik;

public static class ValneviaDeviceExtensions
{
    /// <summary>
    /// Devuelve si el dispositivo dado soporta un modo o capacidad determinados.
    /// </summary>
    /// <param name="capability">La capacidad a testear.</param>
    /// <returns>true si la soporta. false en caso contrario.</returns>
    public static bool IsCapabilitySupported(this ValneviaDevice valneviaDevice, DeviceCapability capability) {
        // Starts as true so that any capability no rule below rejects counts as supported,
        // including capabilities that no fallback case names.
        var isSupported = true;

        var deviceInfo = valneviaDevice.Info;
        var deviceStatus = valneviaDevice.Status;

        // With Info null the null-conditional yields null, this test is false, no block below
        // runs, and the method returns the initial true.
        if (deviceInfo?.TypeId == DeviceType.UNKNOWN)
            return false;

        // The inner call passes None, so it skips this line and cannot recurse again; with None it
        // reaches only the UNKNOWN test and the None fallback case, both of which leave the result
        // true.
        if (capability != DeviceCapability.None && !valneviaDevice.IsCapabilitySupported(DeviceCapability.None))
            return false;

        if (deviceInfo is not null) {
            // Entonces, podemos preguntar si el dispositivo tiene la capacidad:
            if (deviceStatus.Capabilities is not null && capability != DeviceCapability.None) {
                // Membership in the reported list gives the base answer, which the two overrides
                // below can only turn to false.
                isSupported = deviceStatus.Capabilities.Contains(capability);

                // Forces windowing off for this type even when the device lists it.
                if (deviceInfo.TypeId == DeviceType.minispirlight_MBC && capability == DeviceCapability.SpiroWindowing)
                    isSupported = false;

                // El pulsioxímetro podría requerir comprobaciones especiales:
                if (capability == DeviceCapability.Spo2 || capability == DeviceCapability.Spo2Stream) {
                    // The &= means SpO2 needs all three conditions: listed, enabled and the oxi
                    // card on board. For example, listed and enabled but with no card gives false.
                    isSupported &= (deviceStatus.SpO2Enabled && deviceStatus.OxiCardOnBoard);
                }
            }
            else {
                // Fallback by type when no list is reported: every case can only clear the default
                // true. BluetoothPairing, None and capabilities without a case keep true.
                switch (capability) {
                    case DeviceCapability.BluetoothPairing:
                        break;

                    case DeviceCapability.None:
                        break;

                    case DeviceCapability.RequestFwVersion:
                        // The dp_commands type is refused for this request, as it is for
                        // RequestFwVersion2 and ExtendedFwVersion below.
                        if (deviceInfo.TypeId == DeviceType.spirolab_wifi_dp_commands) {
                            isSupported = false;
                        }

                        break;

                    case DeviceCapability.RequestFwVersion2:
                        if (deviceInfo.TypeId == DeviceType.spirolab_wifi_dp_commands) {
                            isSupported = false;
                        }

                        break;

                    case DeviceCapability.SpiroWindowing:
                        // The is-or pattern binds tighter than ||, so three types are always
                        // refused, while minispir_wifi_new is refused only when CodProt is 2. For
                        // example, minispir_wifi_new with CodProt 1 stays true.
                        if (deviceInfo.TypeId is DeviceType.spirolab_wifi_dp_commands or DeviceType.spirotel_v3_usb or
                            DeviceType.minispirlight_oxi ||
                            (DeviceType.minispir_wifi_new == deviceInfo.TypeId && deviceInfo.CodProt == 2)) {
                            isSupported = false;
                        }

                        break;

                    case DeviceCapability.Spo2 or DeviceCapability.Spo2Stream:
                        // Plain assignment rather than &=, because there is no list here; only the
                        // two status flags decide.
                        isSupported = deviceStatus.SpO2Enabled && deviceStatus.OxiCardOnBoard;

                        break;

                    case DeviceCapability.IntermediateData or DeviceCapability.IntermediateData2:
                        // These four minispir types are refused intermediate data; every other
                        // type keeps true.
                        if (deviceInfo.TypeId is DeviceType.minispir_sensormex or DeviceType.minispir_dp
                            or DeviceType.minispirlight or DeviceType.minispirlight_oxi) {
                            isSupported = false;
                        }

                        break;

                    case DeviceCapability.WirelessAdjustment or DeviceCapability.WirelessEnabled:
                        // Unlike the other cases, this is an allow-list: spirodoc is the only type
                        // that keeps true.
                        if (deviceInfo.TypeId != DeviceType.spirodoc) {
                            isSupported = false;
                        }

                        break;

                    case DeviceCapability.ExtendedFwVersion:
                        if (deviceInfo.TypeId == DeviceType.spirolab_wifi_dp_commands)
                            isSupported = false;

                        break;
                }
            }
        }

        return isSupported;
    }

    /// <summary>
    /// Indicates whether the device type is an rfid capacble device.
    /// </summary>
    public static bool IsRfidDevice(this DeviceType? deviceType) {
        // A null type is never RFID capable; otherwise the answer comes from the non-nullable
        // overload.
        if (!deviceType.HasValue)
            return false;

        return deviceType.Value.IsRfidDevice();
    }

    /// <summary>
    /// Indicates whether the device type is an rfid capacble device.
    /// </summary>
    public static bool IsRfidDevice(this DeviceType deviceType) {
        // Ten types return true; any other value, including UNKNOWN, falls to default.
        switch (deviceType) {
            case DeviceType.minispir_esi:
            case DeviceType.minispir_plus:
            case DeviceType.spirobank_plus_in2:
            case DeviceType.spirobank_lite:
            case DeviceType.spirolab_plus_esi:
            case DeviceType.spirolab_plus:
            case DeviceType.SpirolabPlusWithIndirectBluetooth:
            case DeviceType.spirobank_plus_V3:
            case DeviceType.spirobank_lite_v3:
            case DeviceType.spirodoc_plus_v3:
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// Indicates whether the Device is a ESI device.
    /// </summary>
    public static bool IsEsiDevice(this DeviceInfo deviceInfo) {
        // A null DeviceInfo gives a null Pid, which matches no case and yields false. Pid 194
        // counts here, and in boot mode the image lookup also names 194 spirolab-plus-esi.
        var pid = deviceInfo?.Pid;
        switch (pid) {
            case 160:
            case 176:
            case 194:
                return true;

            default:
                return false;
        }
    }
   
    /// <summary>
    /// Indicates whether the device can provide logs , spk files.
    /// </summary>
    public static bool CanProvideHardwareLogs(this DeviceType deviceType) {
        // Seven types: the RFID list from IsRfidDevice minus minispir_esi, minispir_plus and
        // spirodoc_plus_v3.
        switch (deviceType) {
            case DeviceType.spirobank_plus_in2:
            case DeviceType.spirobank_lite:
            case DeviceType.spirolab_plus_esi:
            case DeviceType.spirolab_plus:
            case DeviceType.SpirolabPlusWithIndirectBluetooth:
            case DeviceType.spirobank_plus_V3:
            case DeviceType.spirobank_lite_v3:
                return true;

            default:
                return false;
        }
    }
    /// <summary>
    /// Indicates whether the device specific type is constricted to disposable turbines.
    /// </summary>
    public static bool OnlySupportsDisposableTurbine(this ValneviaDevice valneviaDevice) {
        // Callers must pass a device whose Info is set, since Info is read here without a null
        // check. True for exactly four types.
        return 
            valneviaDevice.Info.TypeId == DeviceType.minispirlight || 
            valneviaDevice.Info.TypeId == DeviceType.minispirlight_oxi ||
            valneviaDevice.Info.TypeId == DeviceType.minispir_usb_MBC ||
            valneviaDevice.Info.TypeId == DeviceType.minispirlight_MBC;
    }

    /// <summary>
    /// Get the device image name or device family.
    /// <br>
    /// When Device or It's info is not null and device it's on Boot mode then return based on device Pid
    /// minispir                    -> 100,101,102,110,116,117,118,126
    /// minispir-esi                -> 160
    /// minispir-plus               -> 161
    /// spirodoc                    -> 21,106,122,138
    /// spirobank-II-smart-advanced -> 105,121,137
    /// spirobank-II-smart          -> 108,124,140,141
    /// spirolab                    -> 107,111,123,127,193, 196
    /// spirobank-II-plus           -> 176
    /// spirolab-plus-esi           -> 194
    /// spirolab-plus               -> 195
    /// 
    /// when device it's not on boot mode
    /// 
    /// device-unknown              -> 0
    /// spirodoc                    -> 192, 202, 240
    /// minispir                    -> 194, 201, 213, 245
    /// minispirlight               -> 195, 196, 243, 244
    /// minispir-esi                -> 1
    /// minispir-plus               -> 2, 10
    /// spirolab                    -> 208, 209, 210, 211, 212, 241, 242, 246, 247, 250
    /// spirobank-II-smart-advanced -> 197, 249
    /// spirobank-II-smart          -> 200, 248, 251 
    /// spirobank-II-plus           -> 3, 8
    /// spirobank-II-lite           -> 4, 9
    /// spirobank-II-smart-basic    -> 255
    /// spirotel                    -> 193, 198
    /// spirolab-plus-esi           -> 5
    /// spirolab-plus               -> 6, 7
    /// 
    /// </br>
    /// </summary>
    /// <param name="device"></param>
    public static string GetDeviceImageName(this ValneviaDevice device) {
        // An empty string means no image; it is also the result for any unmatched Pid or TypeId
        // below.
        if(device is null || device.Info is null)
            return string.Empty;

        // In boot mode the name comes from the Pid alone and TypeId is ignored. An unlisted Pid
        // returns an empty string rather than falling through to the TypeId switch.
        if (device.IsInBoot) {
            switch (device.Info.Pid) {
                case 100:
                case 101:
                case 102:
                case 110:
                case 116:
                case 117:
                case 118:
                case 126:
                    return "minispir";

                case 160:
                    return "minispir-esi";

                case 161:
                    return "minispir-plus";

                case 21:
                case 106:
                case 122:
                case 138:
                    return "spirodoc";

                case 105:
                case 121:
                case 137:
                    return "spirobank-II-smart-advanced";

                case 108:
                case 124:
                case 140:
                case 141:
                    return "spirobank-II-smart";

                case 107:
                case 111:
                case 123:
                case 127:
                case 193:
                case 196:
                    return "spirolab";

                case 176:
                    return "spirobank-II-plus";

                case 194:
                    return "spirolab-plus-esi";

                case 195:
                    return "spirolab-plus";

                default:
                    return string.Empty;
            }
        }

        // Outside boot mode the TypeId decides, and many types share one name. For example,
        // minispir_usb_MBC maps to minispirlight and spirodoc_plus_v3 to minispir-plus. UNKNOWN
        // yields device-unknown, which differs from the empty string returned for unmapped types.
        return device.Info.TypeId switch {
            DeviceType.UNKNOWN => "device-unknown",
            DeviceType.spirodoc => "spirodoc",
            DeviceType.spirotel => "spirotel",
            DeviceType.minispir_sensormex => "minispir",
            DeviceType.minispirlight or DeviceType.minispirlight_oxi => "minispirlight",
            DeviceType.minispir_wifi_new => "spirobank-II-smart-advanced",
            DeviceType.spirotel_wifi => "spirotel",
            DeviceType.spirobank_smart_WIFI => "spirobank-II-smart",
            DeviceType.minispir_usb_without_upgrade => "minispir",
            DeviceType.spirodoc_plus => "spirodoc",
            DeviceType.spirolab_wifi or
            DeviceType.spirolab_wifi_new => "spirolab",
            DeviceType.spirotel_v3_usb or
            DeviceType.spiroless => "spirolab",
            DeviceType.spirolab_wifi_manetometer_up_down => "spirolab",
            DeviceType.spirolab_wifi_dp_commands => "spirolab",
            DeviceType.minispir_dp => "minispir",
            DeviceType.minispir_patient => "spirodoc",
            DeviceType.SpirolabWithIndirectBluetooth => "spirolab",
            DeviceType.spirolab_BTLE => "spirolab",
            DeviceType.minispir_MBC => "minispir",
            DeviceType.minispir_usb_MBC => "minispirlight",
            DeviceType.minispirlight_MBC => "minispirlight",
            DeviceType.minispir_plus_V3_WIFI => "spirobank-II-smart-advanced",
            DeviceType.spirolab_MBC => "spirolab",
            DeviceType.spirolab_wifi_MBC => "spirolab",
            DeviceType.spirobank_smart_BTLE => "spirobank-II-smart",
            DeviceType.spirobank_smart_MBC => "spirobank-II-smart",
            DeviceType.spirobank_smart_basic => "spirobank-II-smart-basic",
            DeviceType.minispir_esi => "minispir-esi",
            DeviceType.minispir_plus => "minispir-plus",
            DeviceType.spirodoc_plus_v3 => "minispir-plus",
            DeviceType.spirobank_plus_in2 => "spirobank-II-plus",
            DeviceType.spirobank_plus_V3 => "spirobank-II-plus",
            DeviceType.spirobank_lite => "spirobank-II-lite",
            DeviceType.spirobank_lite_v3 => "spirobank-II-lite",
            DeviceType.spirolab_plus_esi => "spirolab-plus-esi",
            DeviceType.spirolab_plus => "spirolab-plus",
            DeviceType.SpirolabPlusWithIndirectBluetooth => "spirolab-plus",
            _ => string.Empty,
        };
    }

    /// <summary>
    /// Indicates whether the device belongs to the Spirobank family and its specific type may manage the tag.
    /// </summary>
    /// <param name="device"></param>
    /// <returns></returns>
    public static bool IsAllowedToManageTheTag(this ValneviaDevice device)
    {
        // A null device or Info makes Family null, which fails the pattern, so the result is
        // false. A SPIROBANK device qualifies unless its type is one of the four excluded here;
        // for example, a SPIROBANK spirobank_plus_in2 returns true, while spirobank_plus_V3
        // returns false.
        if (device?.Info?.Family is DeviceFamily.SPIROBANK
            && device.Info.TypeId is not (DeviceType.SpirolabPlusWithIndirectBluetooth or DeviceType.spirobank_plus_V3 or DeviceType.spirobank_lite_v3 or DeviceType.spirodoc_plus_v3))
            return true;

        // Reached for any non-SPIROBANK family, a missing device or info, or one of the excluded
        // types.
        return false;
    }

}

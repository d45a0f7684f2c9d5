/*
 * Serializable descriptor of a connected device. Assigning TypeId also fills Name from a fixed
 * lookup and Family from the upper four bits of the type code, so TypeId should be set before
 * anything else reads those two. Identity rests only on TypeId, SerialNumber and FirmwareVersion:
 * Equals and GetHashCode use exactly these three, and every other property is ignored when
 * comparing. The Calibrations list starts empty rather than null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using BradeRio.Models.Base;

namespace BradeRio
{
    [Serializable]
    public class DeviceInfo : BaseInteroperableModel
    {
        #region public properties

        /// <summary>
        /// Backing field for TypeId. The derived Name and Family are refreshed only through the
        /// TypeId setter, and both have public setters of their own, so a later direct write to
        /// either can make it disagree with this value.
        /// </summary>
        private DeviceType _typeId;
        public DeviceType TypeId
        {
            get { return _typeId; }
            set
            {
                _typeId = value;
                // Name is recomputed on every TypeId assignment, which overwrites any Name set
                // earlier.
                Name = this.GetDeviceName(_typeId);
                try
                {
                    // Masking with 0xF0 keeps only the high nibble of the type code as the family.
                    // For example, a type code of 0x23 gives family 0x20, so every type in the
                    // range 0x20 to 0x2F belongs to the same family.
                    Family = (DeviceFamily)(((byte)_typeId) & (byte)0xF0);
                }
                catch
                {
                }
            }
        }

        public Byte Protocol { get; set; }

        public DeviceFamily Family { get; set; }

        public String Name { get; set; }

        public UInt16 Pid { get; set; }

        public String SerialNumber { get; set; }

        public String FirmwareVersion { get; set; }

        public Endianness Endianness { get; set; }

        public Int32 CodProt { get; set; }

        public byte HwVersion { get; set; }

        public Int32 GraphicVersion { get; set; }

        public String MacAddress { get; set; }

        public Boolean HasBluetooth { get; set; }

        public String BluetoothAddress { get; set; }

        public string BluetoothModuleVersion { get; set; }

        public DateTime? LastCalibrationCheck { get; set; }

        public String LastPinEntered { get; set; }

        public AtsStandard AtsStandardSupported { get; set; }

        /// <summary>
        /// Starts as an empty list so calibrations can be added right after construction, but the
        /// public setter can still replace it with null.
        /// </summary>
        public virtual List<Calibration> Calibrations { get; set; } = new List<Calibration>();
        #endregion

        #region constructor

        public DeviceInfo()
        {
        }

        #endregion

        /// <summary>
        /// Maps each known device type to a display name. Several types share a name: MINISPIR_PLUS
        /// and MINISPIR_PLUS_USA both give "Minispir Plus", and MINISPIR_VALNEVIA, MINISPIR_II,
        /// MINISPIR_S and MINISPIR_19 all give "Minispir". Because of this, Name cannot be used to
        /// recover the type.
        /// </summary>
        private string GetDeviceName(DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.SPIROBANK_2_VALNEVIA:
                    return "Spirobank II";
                case DeviceType.SPIROBANK_2_SMITHS:
                    return "Spirobank II Smiths";
                case DeviceType.MINISPIR_VALNEVIA:
                    return "Minispir";
                case DeviceType.MINISPIR_PLUS:
                    return "Minispir Plus";
                case DeviceType.MINISPIR_PLUS_USA:
                    return "Minispir Plus";
                case DeviceType.SPIROLAB_PLUS_ESI:
                    return "Spirolab ESI";
                case DeviceType.SPIROLAB_PLUS:
                    return "Spirolab Plus";
                case DeviceType.SPIROLAB_PLUS_USA:
                    return "Spirolab Plus";
                case DeviceType.MINISPIR_PLUS_ESI:
                    return "Minispir Plus ESI";
                case DeviceType.SPIROS_2_DRARAVO:
                    return "Spiros II Linde";
                case DeviceType.MINISPIR_DRARAVO:
                    return "Minispir Linde";
                case DeviceType.MINISPIR_SMITHS:
                    return "Minispir Smiths";
                case DeviceType.SPIROBANKG_USB_VALNEVIA:
                    return "Spirobank G Usb";
                case DeviceType.SPIROBANKG_USB_SMITHS:
                    return "Spirobank G Usb Smiths";
                case DeviceType.EASYSPIRO_EMS:
                    return "Easyspiro Ems";
                case DeviceType.OXI_VALNEVIA:
                    return "Miroxi";
                case DeviceType.OXI_SMITHS:
                    return "Miroxi Smiths";
                case DeviceType.OXI_DRARAVO:
                    return "Miroxi Linde";
                case DeviceType.SPIRODOC:
                    return "Spirodoc";
                case DeviceType.SPIROTEL_II:
                    return "Spirotel";
                case DeviceType.MINISPIR_II:
                    return "Minispir";
                case DeviceType.MINISPIR_LT:
                    return "Minispir LT";
                case DeviceType.MINISPIR_LT_POST:
                    return "Minispir LT Post";
                case DeviceType.SPIROBANK_II_NEW:
                    return "Spirobank II";
                case DeviceType.SPIROTEL_II_E_HEALT_MINI_LAB:
                    return "Ehealt Minilab";
                case DeviceType.SPIROBANK_II_BLE:
                    return "Spirobank II Smart";
                case DeviceType.SPIROBANK_II_BLE_BRAZIL_19:
                    return "Spirobank II Smart Brazil";
                case DeviceType.EASYSPIRO_II:
                    return "Easyspiro Ems";
                case DeviceType.SPIRODOC_PH:
                    return "Spirodoc PH";
                case DeviceType.SPIROLAB_IV:
                    return "Spirolab";
                case DeviceType.PG_SPIRO:
                    return "PG Spiro";
                // Both UK variants fall through to the same name.
                case DeviceType.SPIROLAB_UK:
                case DeviceType.SPIROLAB_UK_19:
                    return "Spirolab UK";
                case DeviceType.MINISPIR_S:
                    return "Minispir";
                case DeviceType.SPIRODOC_HD_19:
                    return "Spirodoc";
                case DeviceType.SPIROLAB_NEW_19:
                    return "Spirolab";
                case DeviceType.SPIROLAB_KOREA:
                    return "Spirolab";
                case DeviceType.MINISPIR_19:
                    return "Minispir";
                case DeviceType.MINISPIR_LT_19:
                    return "Minispir LT";
                case DeviceType.MINISPIR_LTP_19:
                    return "Minispir LT Post";
                case DeviceType.SPIROBANK_II_19:
                    return "Spirobank II";
                case DeviceType.SPIROLAB_LITE_19:
                    return "Spirolab Lite";
                case DeviceType.SPIROLAB_SUPER_19:
                    return "Spirolab Super";
                case DeviceType.SPIROBANK_II_BLE_19:
                    return "Spirobank II Smart";
                case DeviceType.SPIROBANK_II_UK_19:
                    return "Spirobank";
                case DeviceType.SPIROBANK_II_PLUS:
                    return "Spirobank II Plus";
                case DeviceType.SPIROBANK_II_LITE:
                    return "Spirobank II Lite";
                case DeviceType.SPIROBANK_II_LITE_USA:
                    return "Spirobank II Lite";
                case DeviceType.SPIROBANK_II_PLUS_USA:
                    return "Spirobank II Plus";
                // Any type without a case uses the enum's own text: the member name for a defined
                // value, or its number as text for an undefined one.
                default:
                    return deviceType.ToString();
            }
        }

        /// <summary>
        /// Equality based on TypeId and SerialNumber and FirmwareVersion
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (this == null) return false;

            // The cast gives null when obj is null or is not a DeviceInfo, and both cases go to
            // the base comparison below.
            var p = obj as DeviceInfo;
            if (p != null)
            {
                // String == compares by value, so two null serial numbers or two null firmware
                // versions count as equal. Pid, Name, calibrations and all other fields play no
                // part in the result.
                return this.TypeId == p.TypeId &&
                       this.SerialNumber == p.SerialNumber &&
                       this.FirmwareVersion == p.FirmwareVersion;
            }
            
            // When the argument is null or of another type, the result is left entirely to the
            // base class's Equals.
            return base.Equals(obj);
        }

        /// <summary>
        /// HashCode based on TypeId and SerialNumber and FirmwareVersion
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash mixes the same three fields as Equals, so equal instances always hash
            // alike. EqualityComparer<string>.Default accepts null strings here. The constant seed
            // product would overflow Int32 at compile time, which is why it is wrapped in
            // unchecked. If TypeId, SerialNumber or FirmwareVersion changes while the object is
            // stored in a hashed collection, it can no longer be found there.
            return ((unchecked(-1159914382 * -1521134295) + this.TypeId.GetHashCode()) * -1521134295 +
                    EqualityComparer<string>.Default.GetHashCode(this.SerialNumber))* -1521134295 +
                    EqualityComparer<string>.Default.GetHashCode(this.FirmwareVersion);
        }
    }
}

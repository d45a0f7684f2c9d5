/*
 * Builds parsers for data loaded from files and extracts raw archives and device descriptions from
 * two formats. The newer X format is read through ValneviaFiles, and its info block goes through
 * the shared ParserBase device decoding. Legacy files carry a 3-byte header before the archive and
 * keep the device details in the file name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeRio;

namespace SymeTro
{
    public class ParserFile : ParserBase
    {
        public ParserFile(DeviceInfo deviceInfo) : base(deviceInfo)
        {
            
        }
        public ParserFile(byte[] deviceRawInfo, ushort devicePid) : base(deviceRawInfo, devicePid)
        {

        }
        public ParserFile(DeviceType currDevType) : base(currDevType)
        {
            
        }

        protected override CommunicationType CommunicationType
        {
            get { return CommunicationType.FromFile; }
        }

        public static byte[] GetRawArchiveFromValneviaXFile(byte[] fileContent)
        {
            return ValneviaFiles.GetDeviceRawArchiveFromValneviaXfile(fileContent);
        }

        /// <summary>
        /// Drops the first 3 bytes, so a 100-byte file gives a 97-byte archive. Input shorter than
        /// 3 bytes gives a negative size, and the array allocation throws.
        /// </summary>
        public static byte[] GetRawArchiveFromLegacyValneviaFile(byte[] fileContent)
        {
            int archiveSize = fileContent.Length - 3;
            byte[] rawArchive = new byte[archiveSize];
            Array.Copy(fileContent, 3, rawArchive, 0, archiveSize);
            return rawArchive;
        }

        /// <summary>
        /// Throws DeviceUnknownException when no info block can be found in the file; otherwise the
        /// block and the file's PID are decoded by ParserBase.
        /// </summary>
        public static DeviceInfo GetDeviceInfo(byte[] newValneviaXfileContent)
        {
            byte[] deviceRawInfo = ValneviaFiles.GetDeviceRawInfoFromValneviaXfile(newValneviaXfileContent);
            if(deviceRawInfo == null)
            {
                throw new DeviceUnknownException(exeptionStrings.DeviceNotRecognized);
            }
            else
            {
                ushort devicePid = ValneviaFiles.GetDevicePidFromValneviaXFile(newValneviaXfileContent);
                return ParserBase.GetDeviceInfo(deviceRawInfo, devicePid);
            }
        }

        /// <summary>
        /// Stores device info from legacy file name : deviceType_serialNumber_firmwareVersion_curveInterval_dataInterval_sampleResolution
        /// </summary>
        public static DeviceInfo GetDeviceInfo(string legacyValneviaFileName)
        {
            DeviceInfo newDevice = new DeviceInfo();
            // Only the first three fields are read: type, serial number and firmware. A missing
            // field or a type that is not a 16-bit number throws inside the try and is rethrown as
            // BadValneviaFileNameException.
            List<string> deviceInfoStrings = legacyValneviaFileName.Split('_').ToList();
            if (deviceInfoStrings.Count > 0)
            {
                try
                {
                    int deviceType = Convert.ToInt16(deviceInfoStrings[0]);
                    newDevice.Protocol = 0; // RFU
                    newDevice.TypeId = (DeviceType)deviceType;
                    newDevice.SerialNumber = deviceInfoStrings[1];
                    newDevice.FirmwareVersion = deviceInfoStrings[2];
                    newDevice.Pid = 0;
                    newDevice.BluetoothAddress = string.Empty;
                    // Compares enum values by number, so SPIROBANKGP and every type numbered above
                    // it are little-endian; lower types keep the default endianness.
                    if (newDevice.TypeId >= DeviceType.SPIROBANKGP)
                    {
                        newDevice.Endianness = Endianness.LittleEndian;
                    }
                }
                catch
                {
                    throw new BadValneviaFileNameException(exeptionStrings.BadValneviaFileName);
                }

            }
            else
            {
                throw new BadValneviaFileNameException(exeptionStrings.BadValneviaFileName);
            }

            return newDevice;
        }

    }
}

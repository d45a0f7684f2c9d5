/*
 * Builds and reads a file that wraps a device's raw info block and raw archive behind a fixed
 * header. The writer lays out the version, the current date and time, and the offsets of both
 * blocks, then appends the two blocks. The readers take the offsets back from bytes 12 to 17, high
 * byte first. They also read the PID and protocol code, which only headers of version 2 or later
 * carry.
 */
using BradeRio;

namespace SymeTro
{
    public class ValneviaFiles
    {

        public static byte[] createValneviaXfileFromArchive(byte[] archive, byte[] deviceRawInfo, int version = 0, UInt16 devicePid = 0)
        {
            byte headerLength;


            List<byte> data = new();
            DateTime now = System.DateTime.Now;

            // A version 2 header is 25 bytes, adding the PID and protocol code after the 22 base
            // bytes; byte 1 stores the header length minus one.
            if (version == 2)
                headerLength = 25;
            else
                headerLength = 22;

            //Header
            data.Add((byte)version);
            data.Add((byte)(headerLength - 1));
            data.Add(0);
            // deviceRawInfo must hold at least 6 bytes, and at least 19 for version 2, which also
            // reads indexes 17 and 18.
            data.Add(deviceRawInfo[4]);//family
            data.Add(deviceRawInfo[5]);//typeId
            data.Add((byte)now.Day);
            data.Add((byte)now.Month);
            data.AddRange(ParserUtils.GetBytesForSize(now.Year, 2));
            data.Add((byte)now.Hour);
            data.Add((byte)now.Minute);
            data.Add((byte)now.Second);
            // Offsets are absolute within the file, and end addresses are inclusive. For example,
            // a 22-byte header, a 100-byte info block and a 1000-byte archive give info at 22 to
            // 121 and the archive at 122 to 1121.
            data.AddRange(ParserUtils.GetBytesForSize(headerLength, 2));
            data.AddRange(ParserUtils.GetBytesForSize(headerLength + deviceRawInfo.Length - 1, 2));//deviceRawInfoEndAddress
            data.AddRange(ParserUtils.GetBytesForSize(headerLength + deviceRawInfo.Length, 2));//deviceRawArchiveStartAddress
            data.AddRange(ParserUtils.GetBytesForSize(headerLength + deviceRawInfo.Length + archive.Length - 1, 4));//deviceRawArchiveEndAddress
            if (version == 2)
            {
                // Only the low byte of devicePid is kept.
                data.Add((byte)devicePid);//devicePID
                data.Add(deviceRawInfo[17]);//codProt MSB
                data.Add(deviceRawInfo[18]);//codProt LSB
            }
            //Device protocol
            data.AddRange(deviceRawInfo);

            //Archive protocol
            data.AddRange(archive);

            return data.ToArray();
        }

        internal static byte[] GetDeviceRawInfoFromValneviaXfile(byte[] fileContent)
        {
            Int64 taskStart = 0;
            Int64 taskStop = 0;
            int length = 0;
            if (fileContent == null || fileContent.Length < 16)
                return null;
            // The length includes the end byte, so a start of 22 and an end of 121 give 100 bytes.
            // Null is returned when the range is empty or runs past the file.
            taskStart = fileContent[12] * 256 + (fileContent[13]);
            taskStop = fileContent[14] * 256 + (fileContent[15]);
            length = 1 + (int)(taskStop - taskStart);

            if (length <= 0 || taskStart + length > fileContent.Length)
                return null;

            byte[] partialArray = new byte[length];
            Array.Copy(fileContent, taskStart, partialArray, 0, length);
            return partialArray;
        }

        internal static byte[] GetDeviceRawArchiveFromValneviaXfile(byte[] fileContent)
        {
            if (fileContent == null || fileContent.Length < 18)
                return null;
            byte version = fileContent[0];
            Int64 taskStart = 0;
            if (version == 0)
            {
                taskStart = fileContent[16] * 256 + (fileContent[17]);
            }
            else
            {
                taskStart = fileContent[16] * 256 + (fileContent[17]);
            }


            // The archive runs from its start offset to the end of the file; the stored end
            // address is not read. A start equal to the file length gives an empty array.
            if (taskStart > fileContent.Length)
                return null;

            int length = fileContent.Length - (int)taskStart;
            byte[] partialArray = new byte[length];
            Array.Copy(fileContent, taskStart, partialArray, 0, length);
            return partialArray;
        }

        internal static UInt16 GetDevicePidFromValneviaXFile(byte[] fileContent)
        {
            int version = fileContent[0];

            if (version >= 2 && fileContent.Length > 22)
                return fileContent[22];

            return 0;
        }


        internal static UInt16 GetCodProtFromValneviaXFile(byte[] fileContent)
        {
            int version = fileContent[0];

            if (version >= 2 && fileContent.Length > 24)
                return (UInt16)(fileContent[23] * 256 + fileContent[24]);

            return 0;
        }
    }
}

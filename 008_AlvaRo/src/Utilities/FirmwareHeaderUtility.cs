/*
 * Reads a firmware description from the start of a file. The bytes before an eight-byte 0xCC
 * marker form the header, which is split into lines at 0xFF 0xFF pairs, bit-rotated byte by byte
 * and then read at fixed offsets into a FirmwareHeader. Parse reports a missing marker and any
 * exception as separate results, and the out value stays null unless it returns Success.
 */
namespace AlvaRo.Utilities
{
    using System;
    using System.Linq;

    public static class FirmwareHeaderUtility
    {
        private static readonly byte[] terminatorBuffer = { 0xFF, 0xFF };

        public static FirmwareHeaderParseResult Parse(byte[] file, out FirmwareHeader firmwareHeader)
        {
            firmwareHeader = null;
            try
            {
                var headerBuffer = file.TakeUntil(new byte[]
                { 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC });
                // A result as long as the whole file means the marker was never met.
                if (headerBuffer.Length == file.Length)
                {
                    return FirmwareHeaderParseResult.Header_Not_Found;
                }

                var headerLines = headerBuffer.Split(terminatorBuffer).ToList();

                int index = 0;
                foreach (var line in headerLines)
                {
                    for (int i = 0; i < line.Length; i++)
                    {
                        // Each byte is rotated left by (offset+1) mod 8 bits, where offset is its
                        // position in the header. For example, the first byte turns 1 bit, so 0x81
                        // becomes 0x42, and every eighth byte stays unchanged.
                        var shiftBy = (index + 1) % 8;
                        index++;
                        uint mask = 0xFF;
                        var shiftedItem = (uint)((line[i] << shiftBy) | (line[i] >> (8 - shiftBy))) & mask;
                        line[i] = (byte)shiftedItem;
                    }

                    // Counts the two separator bytes between lines, so offsets stay aligned with
                    // the header.
                    index += terminatorBuffer.Length;
                }

                // mirapro-4
                var firmwareVersion = ParseStringFromHeader(headerLines[0], 0, headerLines[0].Length);

                // 5201
                var firmwareNumber = ParseIntegerFromHeader(headerLines[1], 2, 3);

                // V.7
                var firmwareReleaseString = ParseStringFromHeader(headerLines[1], 7, 3);

                // 44
                var firmwareSize = (headerLines[1][14] * 256) + headerLines[1][15];

                // 139
                var firmwareChecksum = headerLines[1][19];

                // 64
                var theoricalCRC = (headerLines[1][24] * 256) + headerLines[1][25];

                // 98
                var turbineOffsetCheck = Convert.ToByte(((char)headerLines[1][30]).ToString());

                // From offset 35 the second line holds comma-separated entries, each read as a
                // big-endian value from its first two bytes. An entry shorter than two bytes
                // throws and ends as Error_While_Parsing.
                var turbineOffsets = headerLines[1].Skip(35)
                    .ToArray()
                    .Split(new byte[] { 0x2C })
                    .Select(buff => (buff[0] * 256 + buff[1]))
                    .ToArray();

                var ids = headerLines[2].Skip(6)
                    .ToArray()
                    .Split(new byte[] { 0x2C })
                    .Select(buffer => ParseStringFromHeader(buffer, 0, buffer.Length))
                    .ToArray();

                // The fourth line is optional, and without it the model stays null.
                var model = (string)null;
                if (headerLines.Count > 3)
                {
                    model = ParseStringFromHeader(headerLines[3], 2, 3);
                }

                firmwareHeader = new FirmwareHeader(headerBuffer,
                    firmwareVersion,
                    firmwareNumber,
                    firmwareReleaseString,
                    firmwareSize,
                    firmwareChecksum,
                    theoricalCRC,
                    turbineOffsetCheck,
                    turbineOffsets,
                    ids,
                    model);

                return FirmwareHeaderParseResult.Success;
            }
            catch (Exception)
            {
                // Any failure, such as a short line, a non-numeric field or a bad entry list, is
                // returned here instead of thrown.
                return FirmwareHeaderParseResult.Error_While_Parsing;
            }
        }

        /// <summary>
        /// Skip and Take stop at the buffer end, so short lines give shorter strings.
        /// </summary>
        private static string ParseStringFromHeader(byte[] headerBuffer, int charsToSkip, int charsToTake)
        {
            return new string(
                      headerBuffer.Skip(charsToSkip)
                          .Take(charsToTake)
                          .Select(b => (char)b)
                          .ToArray());
        }

        private static int ParseIntegerFromHeader(byte[] headerBuffer, int charsToSkip, int charsToTake)
        {
            return int.Parse(ParseStringFromHeader(headerBuffer, charsToSkip, charsToTake));
        }
    }
}

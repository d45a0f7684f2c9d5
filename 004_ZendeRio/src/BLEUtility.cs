/*
 * Static helpers for reading BLE data: testing flag bits in a status value and copying a slice out
 * of a byte buffer.
 */
using System.Collections.Generic;

namespace ZendeRio
{
    static class BLEUtility
    {
        public static bool GetBooleanFromInt(int status, byte byteValue)
        {
            // True only when every bit of byteValue is set in status; e.g. status 6 with mask 2
            // gives true, and a zero mask always gives true.
            return (status & byteValue) == byteValue;
        }

        public static byte[] GetBytesFromArray(byte[] buffer, int index, int length)
        {
            var bytes = new List<byte>();
            // Reading past the buffer end throws; length zero returns an empty array.
            for (int i = index; i < index + length; i++)
            {
                bytes.Add(buffer[i]);
            }
            return bytes.ToArray();
        }
    }
}

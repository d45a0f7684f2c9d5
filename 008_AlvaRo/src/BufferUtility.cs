/*
 * Static byte helpers that share no state. GetBufferLen reads a 1 to 4 byte big-endian count, and
 * GetBytesForSize writes an int back as a big-endian array of a chosen width, so the two
 * round-trip for small non-negative values. ValidatePassword derives six hex digits from the last
 * six characters of a serial number and compares them with the user's entry.
 * GetStringFromByteArray turns a byte range into printable text.
 */
namespace AlvaRo
{
    using System;
    using System.Text;


    /// <summary>
    /// General buffer utility methods
    /// </summary>
    internal static class BufferUtility
    {
        /// <summary>
        /// Return the lenght of the buffer
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        internal static int GetBufferLen(byte[] buffer)
        {
            // Bytes are read most significant first, e.g. {0x01, 0x02} gives 1*256+2 = 258. Empty
            // arrays and arrays longer than four bytes throw.
            switch (buffer.Length)
            {
                case 1:
                    return buffer[0];
                case 2:
                    return buffer[0] * 256 + buffer[1];
                case 3:
                    return buffer[0] * 256 * 256 + buffer[1] * 256 + buffer[2];
                case 4:
                    return buffer[0] * 256 * 256 * 256 + buffer[1] * 256 * 256 + buffer[2] * 256 + buffer[3];
                default:
                    throw new InvalidOperationException("GetBufferLen_Error");
            }
        }

        /// <summary>
        /// Return a byte array of the specified dimension
        /// </summary>
        /// <param name="value"></param>
        /// <param name="arraySize"></param>
        /// <returns></returns>
        internal static byte[] GetBytesForSize(int value, int arraySize)
        {
            // On either byte order the result is big-endian and keeps the low arraySize bytes,
            // zero-padded in front when arraySize exceeds 4. For example, 258 with size 2 gives
            // {0x01, 0x02}, and with size 6 gives {0,0,0,0,0x01,0x02}.
            var bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                Array.Resize(ref bytes, arraySize);
                Array.Reverse(bytes);
            }
            else
            {
                Array.Reverse(bytes);
                Array.Resize(ref bytes, arraySize);
                Array.Reverse(bytes);
            }

            return bytes;
        }

        /// <summary>
        /// Verify if the password typed by the user is valid
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        internal static bool ValidatePassword(string serialNumber, string password)
        {
            //rotate right
            static int ROR(int dato)
            {
                // Rotates an 8-bit value right by one, moving the low bit to bit 7, e.g. 3 becomes
                // 1 | 128 = 129.
                int bit_u_a_zero = 0;
                if (dato % 2 == 1)
                {
                    bit_u_a_zero = 128;
                }

                var result = (dato >> 1) | bit_u_a_zero;
                return result;
            }

            //leggo la seriale
            if (serialNumber == null)
            {
                // With no serial, today's date as yyyyMMdd is used, so the six characters checked
                // are yyMMdd.
                var currentDate = DateTime.Now;
                serialNumber = $"{currentDate.Year}{currentDate.Month:D2}{currentDate.Day:D2}";
            }

            if (serialNumber.Length < 6 || password.Length != 6)
            {
                return false;
            }

            var encoding = Encoding.ASCII;
            byte[] AsciiBytes;
            AsciiBytes = encoding.GetBytes(serialNumber.Substring(serialNumber.Length - 6));

            // Adding 255 and truncating to a byte subtracts 1 modulo 256. So first_step is ROR(b3
            // & b1) & b2, second_step is first_step*3 - 1, and third_step is (second_step & b4)*b5
            // - 2, each kept in 0..255.
            var first_step = (ROR(AsciiBytes[3] & AsciiBytes[1]) & AsciiBytes[2]) + 1;
            first_step = (byte)(first_step + 255);
            var second_step = first_step * 3;
            second_step = (byte)(second_step + 255);
            var third_step = (second_step & AsciiBytes[4]) * AsciiBytes[5];
            third_step = (byte)(third_step + 255 + 255);

            var calculatedpassword = $"{first_step:X2}{second_step:X2}{third_step:X2}";

            return calculatedpassword.Equals(password, StringComparison.InvariantCultureIgnoreCase);
        }

        internal static string GetStringFromByteArray(byte[] Buffer, int start, int stop)
        {
            if (Buffer == null)
            {
                return string.Empty;
            }

            var stringFromByteArray = new StringBuilder();
            // stop is inclusive. Bytes 0 to 31 become '0', e.g. {0x41,0x00,0x42} from 0 to 2 gives
            // "A0B".
            for (var i = start; i <= stop; i++)
            {
                var ch = Buffer[i] > 31 ? Buffer[i] : (byte)'0';
                stringFromByteArray.Append(char.ConvertFromUtf32(ch));
            }

            return stringFromByteArray.ToString();
        }
    }
}

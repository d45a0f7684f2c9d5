using BradeRio;
using System;
using System.Text;

namespace AlvaRo
{
    /// <summary>
    /// The turbine RFID tag as the device sends it (30 bytes, big-endian words):
    /// [0] flags (bit0 turbine inserted, bit1 mouthpiece, bit7 tag read error), [1] turbine type (0 reusable),
    /// [2..3] tests done, [4..11] production lot, [12..17] serial number (ASCII), [18..19] expiration and
    /// [20..21] inspiration correction (signed, hundredths of %), [22..23] calibration date (yy &lt;&lt; 9 | mm &lt;&lt; 5 | dd),
    /// [24..25] calibration time (hh &lt;&lt; 8 | mm), [26..27] flow, [28..29] delta flow.
    /// </summary>
    internal static class RfidTag
    {
        internal const int Length = 30;

        internal static RfidTurbineInfo Parse(byte[] tag)
        {
            if (tag == null || tag.Length < Length)
                return new RfidTurbineInfo { IsReadingTagError = true, ErrorMessage = "Tag too short", Raw = tag };

            int Word(int at) => tag[at] << 8 | tag[at + 1];
            string Text(int at, int count) => Encoding.ASCII.GetString(tag, at, count).TrimEnd('\0', ' ');

            var info = new RfidTurbineInfo
            {
                Raw = tag,
                IsRfidTurbineInserted = (tag[0] & 0x01) != 0,
                HasMouthPiece = (tag[0] & 0x02) != 0,
                IsReadingTagError = (tag[0] & 0x80) != 0,
                TurbineType = tag[1] == 0 ? TurbineType.Reusable : TurbineType.Disposable,
                TestNumber = (short)Word(2),
                SerialNumber = Text(4, 8) + "-" + Text(12, 6),
                ExpirationError = (short)Word(18) / 100f,
                InspirationError = (short)Word(20) / 100f,
                Flow = Word(26),
                Delta = Word(28)
            };
            int date = Word(22), time = Word(24);
            try
            {
                info.CalibrationDate = new DateTime(2000 + (date >> 9), (date >> 5) & 0x0F, date & 0x1F, time >> 8, time & 0xFF, 0);
            }
            catch (ArgumentOutOfRangeException)
            {
                info.IsReadingTagError = true;
                info.ErrorMessage = "Invalid calibration date";
            }
            return info;
        }
    }
}

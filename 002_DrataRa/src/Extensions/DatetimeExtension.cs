using System;
using System.Globalization;
using System.IO;

namespace DrataRa.Extensions
{
    public static class DateTimeExtension
    {
        /// <summary>
        /// Convert current DateTime into string corresponding to a Trial content format [Date Time].
        /// e.g. For French culture: string = 31/01/2016 08:29
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static string ToTrialFormat(this DateTime dateTime)
        {
            CultureInfo info = CultureInfo.CurrentCulture;
            return dateTime.ToString(info.DateTimeFormat.ShortDatePattern) + " " + dateTime.ToString(info.DateTimeFormat.ShortTimePattern);
        }

        public static string ToSafeFileNameFormat(this DateTime dateTime)
        {
            CultureInfo info = CultureInfo.CurrentCulture;
            var fileName = dateTime.ToString(info.DateTimeFormat.ShortDatePattern, info) + "-" + dateTime.ToString(info.DateTimeFormat.ShortTimePattern, info);

            //In case of having invalid file name, we replace with invalid character by - character.
            foreach (var invalidChar in Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(invalidChar, '-');
            }
            return fileName;
        }
    }
}

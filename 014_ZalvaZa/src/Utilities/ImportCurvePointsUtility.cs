using System;
using System.Collections.Generic;
using System.Linq;
using BradeRio;

namespace ZalvaZa.Utilities
{
    /// <summary>
    /// It manages and provides usefool functions to import a winspiro db legacy values into a new winspiro
    /// db entry
    /// </summary>
    public static class ImportCurvePointsUtility
    {
        /// <summary>
        /// This function get a List of CurvePointSpiro, and return a CurvePoint array of byte
        /// </summary>
        /// <param name="curvePoints">Generic List of CurvePointSpirit</param>
        /// <param name="trialDateTime">A date Time variable passed in to the function</param>
        /// <returns>Byte array value of curve point spiro data</returns>
        public static byte[] CompressCurvePointSpiro(List<CurvePointSpiro> curvePoints, DateTime trialDateTime)
        {
            return CompressCurvePointSpiroInternal(trialDateTime, curvePoints).ToArray();
        }

        /// <summary>
        /// Produces the compressed byte stream: a header byte, an endianness byte, then flow, volume
        /// and elapsed milliseconds of every point as two big-endian bytes each
        /// </summary>
        /// <param name="trialDateTime">The trial start time used as reference for the time stamps</param>
        /// <param name="curvePoints">Generic List of CurvePointSpiro</param>
        /// <returns>The sequence of bytes</returns>
        private static IEnumerable<byte> CompressCurvePointSpiroInternal(DateTime trialDateTime, List<CurvePointSpiro> curvePoints)
        {
            yield return 255;
            yield return (byte)(BitConverter.IsLittleEndian ? 0 : 1);

            foreach (var curvePoint in curvePoints)
            {
                var flow = (int)Math.Round(curvePoint.Flow_Ls * 100);
                foreach (var flowByte in GetBytesForSize(flow, 2))
                    yield return flowByte;

                var volume = (int)Math.Round(curvePoint.Volume_L * 100);
                foreach (var volumeByte in GetBytesForSize(volume, 2))
                    yield return volumeByte;

                var elapsedMilliseconds = (int)Math.Round((curvePoint.TimeStamp - trialDateTime).TotalSeconds * 1000);
                foreach (var timeByte in GetBytesForSize(elapsedMilliseconds, 2))
                    yield return timeByte;
            }
        }

        /// <summary>
        /// Returns the lowest bytes of an integer value in big-endian order
        /// </summary>
        /// <param name="value">The integer value</param>
        /// <param name="arraySize">Number of bytes to keep</param>
        /// <returns>Byte array of the requested size</returns>
        private static byte[] GetBytesForSize(int value, int arraySize)
        {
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
    }
}

/*
 * Patient helpers plus a compact byte format for parameters. CompressParameters writes a leading 1
 * and then records of code, value type, value length and a big-endian value from GetBytesForSize.
 * DecompressParameters walks the same records and decodes each value with GetIntFromBytes. For
 * non-oximetry trials it regroups the records by code into spirometry parameters. Both sides pick
 * lengths by the 32768 threshold, so writer and reader must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeRio
{
    public static class Utils
    {
        public const double ACCELERATION_CONSTANT_DEFAULT = 10.573; 
        /// <summary>
        /// Static, so one generator serves every patient-code call.
        /// </summary>
        private static Random Random { get; } = new Random();

        internal static double GetPatientBmi(double patientHeight, double patientWeight)
        {
            // Height is divided by 100, so it is taken in centimetres; height 170 and weight 70
            // give 70 / 1.7² = 24.22.
            return Math.Round(patientWeight / Math.Pow((patientHeight / 100), 2),2);
        }

        private static byte GetRawValueLen(int raw)
        {
            // Below 2^16/2 = 32768 gets 2 bytes, anything else 4. Two-byte slots read back as
            // signed Int16, so 32767 is the largest value that round-trips there.
            return raw < (Math.Pow(2, 16) / 2) ? (byte)2 : (byte)4;
        }

        /// <summary>
        /// Returns value big-endian in arraySize bytes, keeping the low-order bytes and
        /// zero-padding the front when arraySize exceeds 4. The first two steps give 300 with size
        /// 2 as 01 2C, and −1 with size 2 as FF FF; the big-endian branch reverses first so the
        /// same resize still keeps the low bytes.
        /// </summary>
        internal static byte[] GetBytesForSize(int value, int arraySize)
        {
            byte[] result = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                Array.Resize<byte>(ref result, arraySize);
                Array.Reverse(result);
            }
            else
            {
                Array.Reverse(result);
                Array.Resize<byte>(ref result, arraySize);
                Array.Reverse(result);

            }
            return result;
        }

        /// <summary>
        /// Decodes big-endian: 1 byte is unsigned (0–255), and 2 bytes are a signed Int16 (FF FE
        /// gives −2). 3 or 4 bytes are right-aligned into an Int32 with zero high bytes, so 3 bytes
        /// never give a negative. An empty array, or one longer than 4, leaves the buffer zeroed
        /// and returns 0.
        /// </summary>
        internal static int GetIntFromBytes(byte[] bytes)
        {
            if (bytes.Length == 1)
                return bytes[0];
            byte[] result;
            if (bytes.Length == 2)
            {
                result = new byte[2];
                Array.Copy(bytes, result, 2);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(result);
                return BitConverter.ToInt16(result, 0);
            }
            result = new byte[4];
            if (bytes.Length <= 4)
            {
                int resultArrayCounter = 4; //Set to 4 so we can parse correctly also a 3 bytes Array to a 4 bytes array that will be transformed to int32
                for (int i = bytes.Length - 1; i >= 0; i--)
                {
                    resultArrayCounter--;
                    result[resultArrayCounter] = bytes[i];
                }
            }

            if (BitConverter.IsLittleEndian)
                Array.Reverse(result);
            return BitConverter.ToInt32(result, 0);
        }

        /// <summary>
        /// The range from startIndex of len bytes must lie within byteArray, or Array.Copy throws.
        /// </summary>
        internal static int GetIntFromBytes(byte[] byteArray, int startIndex, int len)
        {
            byte[] parTemp = new byte[len];
            Array.Copy(byteArray, startIndex, parTemp, 0, len);
            return GetIntFromBytes(parTemp);
        }

        /// <summary>
        /// Returns an empty list for null, for fewer than 4 bytes or for a first byte other than 1,
        /// so the {0} that CompressParameters writes decodes to empty. A record that runs past the
        /// array end makes the indexing or Array.Copy throw.
        /// </summary>
        public static List<Parameter> DecompressParameters(byte[] parametersCompressed, TrialTypeCode trialType)
        {
            List<Parameter> parameters = new List<Parameter>();
            if (parametersCompressed == null || parametersCompressed.Length < 4)
                return parameters;
            if (parametersCompressed[0] == 1)
            {
                ParameterCode code;
                ParameterValueType valueType;
                int valueLen = 0;
                byte[] valueBytes;

                // Oximetry turns every record into its own ParameterOxi built from the decoded
                // integer.
                if (trialType == TrialTypeCode.Oximetry)
                {
                    int i = 1;
                    do
                    {
                        code = (ParameterCode)parametersCompressed[i];
                        valueType = (ParameterValueType)parametersCompressed[i + 1];
                        valueLen = parametersCompressed[i + 2];
                        valueBytes = new byte[valueLen];
                        Array.Copy(parametersCompressed, i + 3, valueBytes, 0, valueLen);
                        parameters.Add(new ParameterOxi(code, GetIntFromBytes(valueBytes)));
                        i += 3 + valueLen;
                    } while (i < parametersCompressed.Length);
                }
                else
                {
                    // All records are decoded first so that the predicted, LLN and z-score records
                    // can be matched to their code's measured record afterwards.
                    int i = 1;
                    ParameterSpiro parameter;
                    List<ParameterRaw> tempParameters = new List<ParameterRaw>();
                    do
                    {
                        code = (ParameterCode)parametersCompressed[i];
                        valueType = (ParameterValueType)parametersCompressed[i + 1];
                        valueLen = parametersCompressed[i + 2];
                        valueBytes = new byte[valueLen];
                        Array.Copy(parametersCompressed, i + 3, valueBytes, 0, valueLen);
                        tempParameters.Add(new ParameterRaw(code, valueType, GetIntFromBytes(valueBytes)));
                        i += 3 + valueLen;
                    } while (i < parametersCompressed.Length);

                    // Only measured-value records produce output, and other records with no
                    // measured partner are dropped. When a code repeats, Find takes the first
                    // match.
                    foreach (var param in tempParameters.FindAll(e => e.ParameterValueType == ParameterValueType.MeasuredValue))
                    {
                        ParameterRaw parPredictedValue = tempParameters.Find(raw => raw.ParameterValueType == ParameterValueType.PredictedValue && raw.ParameterCode == param.ParameterCode);
                        ParameterRaw parLlnValue = tempParameters.Find(raw => raw.ParameterValueType == ParameterValueType.LlnValue && raw.ParameterCode == param.ParameterCode);
                        ParameterRaw parZScore = tempParameters.Find(raw => raw.ParameterValueType == ParameterValueType.ZscoreValue && raw.ParameterCode == param.ParameterCode);
                        parameter = new ParameterSpiro(param.ParameterCode, param.Value);
                        // Predicted and LLN raws are converted by Parameter.GetValueFromRaw, while
                        // the z-score raw is divided by 100, so −153 becomes −1.53.
                        if (parPredictedValue != null)
                            parameter.PredictedValue = Parameter.GetValueFromRaw(param.ParameterCode, parPredictedValue.Value);
                        if (parLlnValue != null)
                            parameter.LlnValue = Parameter.GetValueFromRaw(param.ParameterCode, parLlnValue.Value);
                        if (parZScore != null)
                            parameter.zScoreValue = parZScore.Value / 100.0;
                        parameters.Add(parameter);
                    }
                }
                return parameters;
            }
            return parameters;
        }

        /// <summary>
        /// Without a device id, the code is MSP plus the product of two randoms below 100000,
        /// zero-padded to 10 digits; the largest is 99999² = 9,999,800,001. With an id, the first
        /// try is the id itself and retries append an underscore and a random number. Recursion
        /// repeats until the code is absent from existingCodes, and a null list skips the check.
        /// </summary>
        public static string GenerateRandomPatientCode(IEnumerable<string> existingCodes, string patientIdFromDevice = null, int retries = 0)
        {
            string patientGeneratedCode;

            if (patientIdFromDevice == null)
                patientGeneratedCode = "MSP" + ((long)Utils.Random.Next(0, 100000) * (long)Utils.Random.Next(0, 100000)).ToString().PadLeft(10, '0');

            else
                patientGeneratedCode = patientIdFromDevice + (retries == 0 ? string.Empty : "_" + Utils.Random.Next());

            if (existingCodes != null && existingCodes.Contains(patientGeneratedCode))
            {
                retries++;
                return GenerateRandomPatientCode(existingCodes, patientIdFromDevice, retries);
            }
            return patientGeneratedCode;
        }

        /// <summary>
        /// Null gives null and an empty list gives the single byte 0. Each parameter writes a
        /// measured record, and a ParameterSpiro adds predicted, LLN and z-score records under the
        /// same code.
        /// </summary>
        public static byte[] CompressParameters(List<Parameter> parameters)
        {
            if (parameters == null)
                return null;
            if (parameters.Count == 0)
                return new byte[1] { 0 };
            List<byte> byteList = new List<byte>();
            byteList.Add(1);
            byte valueLen = 0;
            foreach (var param in parameters)
            {
                // Mirrors GetRawValueLen: a measured raw value below 32768 takes 2 bytes,
                // otherwise 4.
                if (Parameter.GetRawFromValue(param.Code, param.MeasuredValue) < (Math.Pow(2, 16) / 2)) //Value have been translated to raw. So we can use it for compare
                    valueLen = 2;
                else
                    valueLen = 4;
                //Measured Value byteList
                byteList.Add((byte)param.Code);
                // Code and value type are written as one byte each, matching the single bytes the
                // decoder reads.
                byteList.Add((byte)ParameterValueType.MeasuredValue);
                byteList.Add(valueLen);
                byteList.AddRange(Utils.GetBytesForSize(Parameter.GetRawFromValue(param.Code, param.MeasuredValue), valueLen));
                if (param is ParameterSpiro)
                {
                    //Prev Value byteList
                    byteList.Add((byte)param.Code);
                    byteList.Add((byte)ParameterValueType.PredictedValue);
                    // Predicted and LLN values take their own length, independent of the measured
                    // slot.
                    byteList.Add(GetRawValueLen(Parameter.GetRawFromValue(param.Code, ((ParameterSpiro)param).PredictedValue)));
                    byteList.AddRange(Utils.GetBytesForSize(Parameter.GetRawFromValue(param.Code, ((ParameterSpiro)param).PredictedValue), GetRawValueLen(Parameter.GetRawFromValue(param.Code, ((ParameterSpiro)param).PredictedValue))));
                    //LLN Value byteList
                    byteList.Add((byte)param.Code);
                    byteList.Add((byte)ParameterValueType.LlnValue);
                    byteList.Add(GetRawValueLen(Parameter.GetRawFromValue(param.Code, ((ParameterSpiro)param).LlnValue)));
                    byteList.AddRange(Utils.GetBytesForSize(Parameter.GetRawFromValue(param.Code, ((ParameterSpiro)param).LlnValue), GetRawValueLen(Parameter.GetRawFromValue(param.Code, ((ParameterSpiro)param).LlnValue))));
                    //ZScore
                    byteList.Add((byte)param.Code);
                    byteList.Add((byte)ParameterValueType.ZscoreValue);
                    byteList.Add(valueLen);
                    // The z-score is rounded to 2 places and stored ×100 in the measured slot
                    // length, so 1.234 becomes 123, or 00 7B in 2 bytes.
                    byteList.AddRange(Utils.GetBytesForSize(((int)(Math.Round(((ParameterSpiro)param).zScoreValue, 2) * 100)), valueLen));
                }
            }
            return byteList.ToArray();
        }  
        
        
    }
    /// <summary>
    /// One decoded record before grouping; Value is the raw integer that is not yet converted by
    /// Parameter.GetValueFromRaw.
    /// </summary>
    class ParameterRaw
    {
        public ParameterRaw(ParameterCode parameterCode, ParameterValueType parameterValueType, int value)
        {
            ParameterCode = parameterCode;
            ParameterValueType = parameterValueType;
            Value = value;
        }

        public ParameterCode ParameterCode { get; set; }
        public ParameterValueType ParameterValueType { get; set; }
        public int Value { get; set; }
    }
}

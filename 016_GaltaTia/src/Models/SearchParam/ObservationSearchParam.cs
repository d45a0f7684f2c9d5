/*
 * Search key for observation queries; its enum value goes to SearchParam as the integer key.
 */
using System;

namespace GaltaTia.Models.SearchParam
{
	public class ObservationSearchParam : SearchParam
	{
		public ParameterType ObservationParameterType { get; }
		public enum ParameterType
		{
			PATIENT_ID,
			/// <summary>
			/// PATIENT_ID is 0 and takes a string. 21 and 22 are above MaxStringEnumValue, so they
			/// need the DateTime constructor, and using the string one throws FormatException.
			/// </summary>
			DATE_START = 21,
			DATE_END = 22
		}
		public ObservationSearchParam(ParameterType parameterType, string parameterValue) : base((int)parameterType, parameterValue)
		{
			ObservationParameterType = parameterType;
		}
		public ObservationSearchParam(ParameterType parameterType, DateTime parameterValue) : base((int)parameterType, parameterValue)
		{
			ObservationParameterType = parameterType;
		}
	}
}

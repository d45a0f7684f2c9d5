/*
 * Each constructor only forwards its arguments to the matching Parameter constructor.
 */
using System;

namespace BradeRio
{
	[Serializable]
	public class ParameterOxi : Parameter
	{
		public ParameterOxi()
		{
		}

		public ParameterOxi(ParameterCode code, double valueInStandardUM) : base(code, valueInStandardUM)
		{
		}

		/// <summary>
		/// An int such as 98 binds here; pass 98.0 to get the standard-unit overload.
		/// </summary>
		public ParameterOxi(ParameterCode code, int rawValue) : base(code, rawValue)
		{
		}
	}
}

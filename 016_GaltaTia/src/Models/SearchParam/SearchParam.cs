/*
 * Base for typed search keys. Each holds an integer key and either a string or a date, and the
 * key's size decides which.
 */
using System;

namespace GaltaTia.Models.SearchParam
{
	public abstract class SearchParam
	{
		/// <summary>
		/// Keys up to this value carry strings and keys above it carry dates, so key 21 must come
		/// with a date.
		/// </summary>
		internal const int MaxStringEnumValue = 20;

		internal int ParameterKey { get; private set;}
		internal string ParameterStringValue { get; private set;}
		internal DateTime ParameterDateTimeValue { get; private set; }

		internal SearchParam(int parameterKey, string parameterValue)
		{
			// A string value with a date key is refused at construction rather than stored unused.
			if (parameterKey > MaxStringEnumValue)
			{
				throw new FormatException("Can't use a date parameter type with a string value!");
			}

			ParameterKey = parameterKey;
			ParameterStringValue = parameterValue;
		}
		internal SearchParam(int parameterKey, DateTime parameterValue)
		{
			// Mirror check: a date value with a key under 20 is refused.
			if (parameterKey < MaxStringEnumValue)
			{
				throw new FormatException("Can't use a string parameter type with a date value!");
			}

			ParameterKey = parameterKey;
			ParameterDateTimeValue = parameterValue;
		}

		/// <summary>
		/// Get the searchParam value in string format
		/// </summary>
		/// <returns>String representation of the searchParam</returns>
		public string GetStringValue()
		{
			// Dates are formatted with ToShortDateString, so the text follows the current culture;
			// string keys return the stored string, which may be null.
			if(ParameterKey > MaxStringEnumValue)
			{
				return ParameterDateTimeValue.ToShortDateString();
			}
			return ParameterStringValue;
		}
	}
}

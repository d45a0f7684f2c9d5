using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace BradeRio.Utilities;

/// <summary>
///     Generic utilities for Enum type.
///     Usage: EnumUtility<{EnumType}>.{Method}
/// </summary>
/// <example>
///     SomeEnum enumVal = SomeEnum.{value};
///     int intVal = Convert.ToInt32(enumVal);
///     string stringVal = enumVal.ToString();
///     SomeEnum? enumValFromInt = EnumUtility<SomeEnum>.FromInt(intVal);
///     SomeEnum? enumValFromString = EnumUtility<SomeEnum>.FromString(stringVal);
/// </example>
/// <typeparam name="T">Enum type.</typeparam>
public class EnumUtility<T> where T : struct, Enum
{
    /// <summary>
    ///     The enums dictionary
    /// </summary>
    private static readonly ConcurrentDictionary<Type, IEnumerable<T>> _enumsDictionary = new();

    /// <summary>
    ///     Gets the as enumerable.
    /// </summary>
    /// <returns>Enum as enumerable.</returns>
    public static IEnumerable<T> GetEnumerable()
    {
        if (_enumsDictionary.TryGetValue(typeof(T), out var enumVals))
        {
            return enumVals;
        }

        enumVals = Enum.GetValues(typeof(T)).Cast<T>();
        _enumsDictionary[typeof(T)] = enumVals;

        return enumVals;
    }

    /// <summary>
    ///     Creates the enum type from int value.
    /// </summary>
    /// <param name="enumInt">The enum int.</param>
    /// <returns>T?. The enum type.</returns>
    public static T? FromInt(int enumInt)
    {
        foreach (var enumVal in GetEnumerable())
        {
            if (Convert.ToInt32(enumVal) == enumInt)
            {
                return enumVal;
            }
        }

        return null;
    }

    /// <summary>
    ///     Creates the enum type from string.
    /// </summary>
    /// <param name="enumString">The enum string.</param>
    /// <returns>The enum type.</returns>
    public static T? FromString(string enumString)
    {
        if (string.IsNullOrEmpty(enumString))
        {
            return null;
        }

        foreach (var enumVal in GetEnumerable())
        {
            if (enumVal.ToString() == enumString)
            {
                return enumVal;
            }
        }

        return null;
    }

    /// <summary>
    ///     Tries to parse an enum type from an int value.
    /// </summary>
    /// <param name="enumInt">The enum int.</param>
    /// <param name="result">The enum result.</param>
    /// <returns>True if conversion was possible.</returns>
    public static bool TryParse(int enumInt, out T result)
    {
        var resultFromInt = FromInt(enumInt);
        result = resultFromInt.GetValueOrDefault();
        return resultFromInt.HasValue;
    }

    /// <summary>
    ///     Tries to parse an enum type from an string value.
    /// </summary>
    /// <param name="enumString">The enum string.</param>
    /// <param name="result">The enum result.</param>
    /// <returns>True if conversion was possible.</returns>
    public static bool TryParse(string enumString, out T result)
    {
        var resultFromString = FromString(enumString);
        result = resultFromString.GetValueOrDefault();
        return resultFromString.HasValue;
    }
}

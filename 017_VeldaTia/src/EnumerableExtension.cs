/*
 * Adds a ForEach extension that runs the action on each item of a sequence, in enumeration order.
 */
using System;
using System.Collections.Generic;

namespace VeldaTia
{
    internal static class EnumerableExtension
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }
    }
}

/*
 * Puts an item into a list, replacing the first element the selector matches or appending it when
 * nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeRio.Extension
{
    public static class ListExtensions
    {
        public static void AddOrReplace<T>(this List<T> list, Func<T, bool> oldItemSelector, T newItem)
        {
            // The selector runs over the list again inside Replace, so it must match the same way
            // on both passes.
            if (list.Any(oldItemSelector))
            {
                list.Replace(oldItemSelector, newItem);
            }
            else
            {
                list.Add(newItem);
            }
        }

        private static void Replace<T>(this List<T> list, Func<T, bool> oldItemSelector, T newItem)
        {
            // Only the first match is replaced; later matches stay in the list.
            var oldItem = list.First(oldItemSelector);

            var index = list.IndexOf(oldItem);

            list[index] = newItem;
        }
    }
}

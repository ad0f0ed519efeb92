using System;
using System.Collections.Generic;
using System.Linq;

namespace VisualRadioPlugin.Utils.Helpers
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (var item in enumerable) action.Invoke(item);
        }

        /// <summary>
        /// Определяет, содержится ли какой-либо элемент первой коллекции во второй
        /// </summary>
        public static bool AnyContains<T>(this IEnumerable<T> enumerable1, ICollection<T> enumerable2)
        {
            return enumerable1.Any(enumerable2.Contains);
        }
        
        /// <summary>
        /// Возвращает true если в коллекции нет элементов
        /// </summary>
        public static bool IsEmpty<T>(this IEnumerable<T> enumerable)
        {
            return !enumerable.Any();
        }
    }
}

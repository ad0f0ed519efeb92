using System;
using System.Collections.Generic;
using System.Linq;

namespace VisualRadioPlugin.Utils.Helpers
{
    public static class CollectionExtensions
    {
        private static readonly Random _random = new Random();

        /// <summary>
        /// Если коллекция пустая, возвращает default, иначе один рандомный элемент коллекции
        /// </summary>
        public static T GetRandomOrDefault<T>(this IReadOnlyCollection<T> collection, Random random = null)
        {
            random = random ?? _random;
            return collection.Any() ? collection.ElementAt(random.Next(collection.Count)) : default;
        }
    }
}

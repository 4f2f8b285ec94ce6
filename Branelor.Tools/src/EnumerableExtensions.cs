using System.Collections.Generic;

namespace Branelor.Tools
{
    /// <summary>
    /// Enumerates a sequence together with each item's position.
    /// </summary>
    public static class EnumerableExtensions
    {
        public static IEnumerable<(int Index, T Value)> WithIndex<T>(this IEnumerable<T> source)
        {
            int index = 0;
            foreach (var item in source)
            {
                yield return (index, item);
                index++;
            }
        }
    }
}

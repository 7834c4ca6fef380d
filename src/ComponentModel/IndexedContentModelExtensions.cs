/*
 * Writes each element's zero-based position into its Index while copying the sequence into an
 * array.
 */
using System.Collections.Generic;
using System.Linq;

namespace WelneLio.ComponentModel
{
    public static class IndexedContentModelExtensions
    {
        public static T[] ToIndexedArray<T>(this IEnumerable<T> source) where T : IIndexedContentModel
            => source.Select((x, i) => { x.Index = i; return x; }).ToArray();
    }
}

using System.Collections.Generic;

namespace DaltaFen.Foundation.Common.Utils
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// A new dictionary with the entries of both; on a duplicate key the value of <paramref name="other"/> wins.
        /// </summary>
        public static IDictionary<string, string> Merge(this IDictionary<string, string> dictionary, IDictionary<string, string> other)
        {
            var result = new Dictionary<string, string>(dictionary);
            foreach (var pair in other)
                result[pair.Key] = pair.Value;
            return result;
        }
    }
}

using System.Collections.Generic;
using System.Linq;

namespace Brarorix.Injectro.Core
{
    /// <summary>
    /// A map holding several values per key, in the order they were added.
    /// </summary>
    public class MultiMap<TKey, TValue>
    {
        private readonly Dictionary<TKey, List<TValue>> map = new Dictionary<TKey, List<TValue>>();

        /// <summary>
        /// Number of keys.
        /// </summary>
        public int Count { get { return map.Count; } }

        public ICollection<TKey> Keys { get { return map.Keys; } }

        /// <summary>
        /// Every value of every key.
        /// </summary>
        public ICollection<TValue> Values { get { return map.Values.SelectMany(values => values).ToList(); } }

        public void Add(TKey key, TValue value)
        {
            List<TValue> values;
            if (!map.TryGetValue(key, out values))
            {
                values = new List<TValue>();
                map.Add(key, values);
            }
            values.Add(value);
        }

        public bool ContainsKey(TKey key)
        {
            return map.ContainsKey(key);
        }

        /// <summary>
        /// Gives the first value added under the key.
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value)
        {
            List<TValue> values;
            if (map.TryGetValue(key, out values) && values.Count > 0)
            {
                value = values[0];
                return true;
            }
            value = default(TValue);
            return false;
        }

        public int ValuesCount(TKey key)
        {
            List<TValue> values;
            return map.TryGetValue(key, out values) ? values.Count : 0;
        }

        public ICollection<TValue> ValuesByKey(TKey key)
        {
            List<TValue> values;
            return map.TryGetValue(key, out values) ? new List<TValue>(values) : new List<TValue>();
        }

        /// <summary>
        /// The values of the key, each cast to T.
        /// </summary>
        public ICollection<T> ValuesByKey<T>(TKey key)
        {
            return ValuesByKey(key).Select(value => (T)(object)value).ToList();
        }
    }
}

/*
 * Sorted map whose put drops null values and throws on a repeated key.
 */
using System.Collections.Generic;

namespace DazzleUI2.Demo.tencent.model
{
    class TMap<TKey, TValue> : SortedDictionary<object, object>
    {
        public void put(object key, object value)
        {
            if (value != null)
                this.Add(key, value);
        }
    }
}

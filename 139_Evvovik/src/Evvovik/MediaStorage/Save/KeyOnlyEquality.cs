/*
 * Makes key-value pairs with equal string keys count as equal, whatever their values, so set
 * operations keep one pair per key.
 */
using System.Collections.Generic;

namespace Evvovik.MediaStorage.Save
{
    internal class KeyOnlyEquality<TValue> : IEqualityComparer<KeyValuePair<string, TValue>>
    {
        public bool Equals(KeyValuePair<string, TValue> left, KeyValuePair<string, TValue> right)
        {
            // String == compares ordinally and case-sensitively, so "Key" and "key" stay distinct.
            return left.Key == right.Key;
        }

        public int GetHashCode(KeyValuePair<string, TValue> obj)
        {
            return obj.Key.GetHashCode();
        }
    }
}

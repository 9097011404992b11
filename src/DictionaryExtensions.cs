/*
 * Returns the dictionary's value for the key, or the given default when the key is absent.
 */
using System.Collections.Generic;

public static class DictionaryExtensions {
	public static TValue GetValueEx<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue defaultValue) {
        return dict.ContainsKey(key) ? dict[key] : defaultValue;
    }
}

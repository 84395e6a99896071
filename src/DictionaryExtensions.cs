// A new dictionary holding the same entries in a random order.
using System.Collections.Generic;

public static class DictionaryExtensions
{
	public static Dictionary<K, V> Shuffled<K, V>(this Dictionary<K, V> dictionary)
	{
		Dictionary<K, V> result = new Dictionary<K, V>(dictionary.Count, dictionary.Comparer);
		foreach (K key in new List<K>(dictionary.Keys).Shuffled())
		{
			result.Add(key, dictionary[key]);
		}
		return result;
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using Elrezo;

/// <summary>
/// Collection helpers; the ones ending in Opt give an Option instead of throwing or null.
/// </summary>
public static class EnumerableExtension
{
	static readonly Random random = new Random();

	public static bool Empty<T>(this IEnumerable<T> source)
	{
		return !source.Any();
	}

	public static Option<T> FirstOpt<T>(this IEnumerable<T> source)
	{
		foreach (var v in source)
		{
			return Option<T>.Some(v);
		}
		return Option<T>.None();
	}

	public static Option<T> FirstOpt<T>(this IEnumerable<T> source, Func<T, bool> predicate)
	{
		return source.Where(predicate).FirstOpt();
	}

	public static T Last<T>(this IList<T> source)
	{
		return source[source.Count - 1];
	}

	/// <summary>
	/// Picks one element at random; an empty list throws.
	/// </summary>
	public static T Random<T>(this IList<T> source)
	{
		if (source.Count == 0)
		{
			throw new InvalidOperationException("No element to pick from an empty list");
		}
		lock (random)
		{
			return source[random.Next(source.Count)];
		}
	}

	/// <summary>
	/// The first element with the largest key; an empty sequence throws.
	/// </summary>
	public static T MaxBy<T, K>(this IEnumerable<T> source, Func<T, K> keySelector)
	{
		return By(source, keySelector, 1);
	}

	/// <summary>
	/// The first element with the smallest key; an empty sequence throws.
	/// </summary>
	public static T MinBy<T, K>(this IEnumerable<T> source, Func<T, K> keySelector)
	{
		return By(source, keySelector, -1);
	}

	static T By<T, K>(IEnumerable<T> source, Func<T, K> keySelector, int sign)
	{
		var comparer = Comparer<K>.Default;
		using (var e = source.GetEnumerator())
		{
			if (!e.MoveNext())
			{
				throw new InvalidOperationException("Sequence contains no elements");
			}
			T best = e.Current;
			K bestKey = keySelector(best);
			while (e.MoveNext())
			{
				K key = keySelector(e.Current);
				if (comparer.Compare(key, bestKey) * sign > 0)
				{
					best = e.Current;
					bestKey = key;
				}
			}
			return best;
		}
	}

	/// <summary>
	/// Adds the value unless the set already holds it; gives whether it was added.
	/// </summary>
	public static bool SafeAdd<T>(this HashSet<T> set, T value)
	{
		return set.Add(value);
	}

	public static Option<V> GetValueOpt<K, V>(this IDictionary<K, V> dict, K key)
	{
		V v;
		return dict.TryGetValue(key, out v) ? Option<V>.Some(v) : Option<V>.None();
	}

	public static V GetValueOrDefault<K, V>(this Dictionary<K, V> dict, K key, V defaultValue = default(V))
	{
		V v;
		return dict.TryGetValue(key, out v) ? v : defaultValue;
	}

	public static V GetValueOrDefault<K, V>(this IDictionary<K, V> dict, K key, V defaultValue = default(V))
	{
		V v;
		return dict.TryGetValue(key, out v) ? v : defaultValue;
	}
}

namespace Elrezo.Extensions
{
	// The namespace that callers import; its extension methods are declared in the global
	// namespace above.
}

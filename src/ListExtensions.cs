/*
 * List helpers that treat index 0 as the front: PeekFront/PushFront/PopFront work there, and
 * Peek/Push/Pop at the back. Peeks and pops of an empty list give the default value. AddUnique
 * and RemoveUnique report whether the list changed. Shuffled gives a shuffled copy, and Clone a
 * list of the same type whose ICloneable items are cloned.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public static class ListExtensions
{
	public static T PeekFront<T>(this List<T> list)
	{
		return list.Count > 0 ? list[0] : default(T);
	}

	public static T Peek<T>(this List<T> list)
	{
		return list.Count > 0 ? list[list.Count - 1] : default(T);
	}

	public static void Push<T>(this List<T> list, T item)
	{
		list.Add(item);
	}

	public static void PushFront<T>(this List<T> list, T item)
	{
		list.Insert(0, item);
	}

	public static T Pop<T>(this List<T> list)
	{
		T item = list.Peek();
		if (list.Count > 0)
		{
			list.RemoveAt(list.Count - 1);
		}
		return item;
	}

	public static T PopFront<T>(this List<T> list)
	{
		T item = list.PeekFront();
		if (list.Count > 0)
		{
			list.RemoveAt(0);
		}
		return item;
	}

	public static bool AddUnique<T>(this List<T> list, T item)
	{
		if (list.Contains(item))
		{
			return false;
		}
		list.Add(item);
		return true;
	}

	public static bool RemoveUnique<T>(this List<T> list, T item)
	{
		return list.Remove(item);
	}

	public static List<T> Shuffled<T>(this List<T> list)
	{
		List<T> result = new List<T>(list);
		for (int i = result.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T swap = result[i];
			result[i] = result[j];
			result[j] = swap;
		}
		return result;
	}

	public static IList Clone(IList list)
	{
		IList result = (IList)Activator.CreateInstance(list.GetType());
		foreach (object item in list)
		{
			ICloneable cloneable = item as ICloneable;
			result.Add(cloneable != null ? cloneable.Clone() : item);
		}
		return result;
	}
}

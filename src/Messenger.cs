/*
 * Static message tables, one per set of type arguments, keyed by the message enum value. Adding a
 * handler that is already listening does nothing; a message goes to the handlers listening when it
 * is posted, so they may add and remove listeners while it is delivered.
 */
using System.Collections.Generic;

/// <summary>
/// Handlers take no argument. Each closed generic type has its own static table, so
/// Messenger&lt;X&gt; and Messenger&lt;X, A&gt; never share listeners.
/// </summary>
public static class Messenger<TMsg>
{
	/// <summary>
	/// A message key gets its list on first addListener; removing the last handler leaves an empty
	/// list in place.
	/// </summary>
	static Dictionary<TMsg, List<OnMessageDelegate<TMsg>>> table = new Dictionary<TMsg, List<OnMessageDelegate<TMsg>>>();

	public static void addListener(TMsg msg, OnMessageDelegate<TMsg> handler)
	{
		List<OnMessageDelegate<TMsg>> list;
		if (!table.TryGetValue(msg, out list))
			table[msg] = list = new List<OnMessageDelegate<TMsg>>();
		// Contains uses delegate equality, so the same method on the same target counts as already
		// listening.
		if (!list.Contains(handler))
			list.Add(handler);
	}

	public static void removeListener(TMsg msg, OnMessageDelegate<TMsg> handler)
	{
		List<OnMessageDelegate<TMsg>> list;
		// Removing from a message never listened to, or a handler not in the list, does nothing.
		if (table.TryGetValue(msg, out list))
			list.Remove(handler);
	}

	public static void postMessage(TMsg msg)
	{
		List<OnMessageDelegate<TMsg>> list;
		// A message with no list is dropped; an exception thrown by a handler stops the handlers
		// after it.
		if (table.TryGetValue(msg, out list))
			foreach (OnMessageDelegate<TMsg> handler in list.ToArray())
				handler();
	}
}

/// <summary>
/// The same table scheme, with one argument passed unchanged to every handler.
/// </summary>
public static class Messenger<TMsg, A>
{
	static Dictionary<TMsg, List<OnMessageDelegate<TMsg, A>>> table = new Dictionary<TMsg, List<OnMessageDelegate<TMsg, A>>>();

	public static void addListener(TMsg msg, OnMessageDelegate<TMsg, A> handler)
	{
		List<OnMessageDelegate<TMsg, A>> list;
		if (!table.TryGetValue(msg, out list))
			table[msg] = list = new List<OnMessageDelegate<TMsg, A>>();
		if (!list.Contains(handler))
			list.Add(handler);
	}

	public static void removeListener(TMsg msg, OnMessageDelegate<TMsg, A> handler)
	{
		List<OnMessageDelegate<TMsg, A>> list;
		if (table.TryGetValue(msg, out list))
			list.Remove(handler);
	}

	public static void postMessage(TMsg msg, A a)
	{
		List<OnMessageDelegate<TMsg, A>> list;
		if (table.TryGetValue(msg, out list))
			foreach (OnMessageDelegate<TMsg, A> handler in list.ToArray())
				handler(a);
	}
}

/// <summary>
/// The same table scheme, with two arguments.
/// </summary>
public static class Messenger<TMsg, A, B>
{
	static Dictionary<TMsg, List<OnMessageDelegate<TMsg, A, B>>> table = new Dictionary<TMsg, List<OnMessageDelegate<TMsg, A, B>>>();

	public static void addListener(TMsg msg, OnMessageDelegate<TMsg, A, B> handler)
	{
		List<OnMessageDelegate<TMsg, A, B>> list;
		if (!table.TryGetValue(msg, out list))
			table[msg] = list = new List<OnMessageDelegate<TMsg, A, B>>();
		if (!list.Contains(handler))
			list.Add(handler);
	}

	public static void removeListener(TMsg msg, OnMessageDelegate<TMsg, A, B> handler)
	{
		List<OnMessageDelegate<TMsg, A, B>> list;
		if (table.TryGetValue(msg, out list))
			list.Remove(handler);
	}

	public static void postMessage(TMsg msg, A a, B b)
	{
		List<OnMessageDelegate<TMsg, A, B>> list;
		if (table.TryGetValue(msg, out list))
			foreach (OnMessageDelegate<TMsg, A, B> handler in list.ToArray())
				handler(a, b);
	}
}

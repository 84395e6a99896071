// Shared set-up for the tests: a fresh engine, empty message tables and no saved data before each test, and the
// helpers that step the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public abstract class GameTest
{
	static List<Type> messengers;

	protected GameTest ()
	{
		Engine.Reset ();
		Application.platform = RuntimePlatform.WindowsPlayer;
		foreach (Type messenger in Messengers ())
			((IDictionary)messenger.GetField ("table", BindingFlags.Static | BindingFlags.NonPublic).GetValue (null)).Clear ();
	}

	// Every Messenger<...> instantiation the game's code calls, found from the call tokens in its method bodies.
	static IEnumerable<Type> Messengers ()
	{
		if (messengers != null) return messengers;
		var found = new HashSet<Type> ();
		Module module = typeof (AppManager).Module;
		foreach (Type type in module.GetTypes ())
		{
			foreach (MethodBase method in type.GetMethods (BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Cast<MethodBase> ().Concat (type.GetConstructors (BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
			{
				byte[] il = method.GetMethodBody ()?.GetILAsByteArray ();
				if (il == null) continue;
				for (int i = 0; i + 4 < il.Length; i++)
				{
					if (il[i] != 0x28 || il[i + 4] != 0x0A) continue;
					try
					{
						MethodBase called = module.ResolveMethod (BitConverter.ToInt32 (il, i + 1), type.IsGenericType ? type.GetGenericArguments () : null, method.IsGenericMethod ? method.GetGenericArguments () : null);
						Type owner = called.DeclaringType;
						if (owner.IsGenericType && owner.Name.StartsWith ("Messenger`")) found.Add (owner);
					}
					catch (Exception) { }
				}
			}
		}
		return messengers = found.ToList ();
	}

	protected static void Frames (int count) { Engine.Step (count); }
	protected static void Seconds (float seconds) { Engine.RunFor (seconds); }
}

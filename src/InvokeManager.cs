/*
 * Runs callbacks after a delay, optionally repeating, timed by scene time or by real time. The
 * static Add and Remove calls go to one shared component, which is found or created on first use
 * and kept across scene loads. Its Update checks every pending InvokeVO each frame, runs the ones
 * that are due, and then either reschedules or drops them. Removal matches entries by callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InvokeManager : MonoBehaviour
{
	// Singleton
	static InvokeManager _instance = null;
	
	List<InvokeVO> invokes = new List<InvokeVO>();
	
	/// <summary>
	/// Looks for an InvokeManager already in the scene before making one, so a component placed by
	/// hand is reused rather than duplicated.
	/// </summary>
	static InvokeManager Instance
	{
		get
		{
			if (!_instance)
			{			
				_instance = FindObjectOfType(typeof(InvokeManager)) as InvokeManager;
				if (!_instance)
				{
					GameObject invokeManager = new GameObject("InvokeManager");
					_instance = invokeManager.AddComponent<InvokeManager>();
					DontDestroyOnLoad(invokeManager);
				}
			}
			
			return _instance;
		}
	}
	
	// Service invokes every frame
	// Because we CANNOT modify the size of the array we are currently working through,
	// We must create an intermediate invokes array (that is duplicated from the orginal).
	// Then use this intermediate array to cycle through current invokes
	// Doing so allows us to remove a given element from invokes while iterating over the array!
	
	void Update()
	{
		float timeToCheck = 0f;
		foreach (InvokeVO invo in invokes.ToArray())
		{			
			timeToCheck = invo.useRealTime ? Time.realtimeSinceStartup : Time.time;
			// Each entry is checked against the clock it was scheduled with, so a paused Time.time
			// does not stop real-time entries. A rescheduled run is timed from now rather than
			// from the old trigger, so a late frame pushes every later run back.
			if (timeToCheck >= invo.triggerTime)
			{				
				// Execute callback
				if (invo.callback != null)
				{
					invo.callback();
				}
				
				// Destroy the invoke if its repeat count is zero
				if (invo.repeatCount == 0)
				{
					// De-reference to callback and remove from array
					invo.callback = null;
					invokes.Remove(invo);
				}
				else
				{
					// Decrement invokes repeat count
					if (invo.repeatCount > 0)
					{
						// repeatCount is the number of runs left after this one. A count of 0
						// gives one run and 2 gives three runs in all. A negative count is never
						// decremented, so that callback repeats until it is removed.
						invo.repeatCount--;
					}
					
					// Add delay to triggerTime to reset the invoke to occur after a given time... again!
					invo.triggerTime = invo.useRealTime ? Time.realtimeSinceStartup + invo.delay : Time.time + invo.delay;
				}
			}
		}
	}
	
	void OnDestroy()
	{
		// Clean up de-references to invoke callbacks
		foreach (InvokeVO invo in invokes.ToArray())
		{
			invo.callback = null;
		}
		invokes = null;
	}
	
	// Methods to configure which invokes are current valid
	void AddInvoke(Action callback, float delay, int repeats, bool useRealTime)
	{
		InvokeVO invo = new InvokeVO();
		invo.callback = callback;
		invo.delay = delay;
		invo.useRealTime = useRealTime;
		// With a delay of 0 the entry becomes due on the next Update. If it is added during
		// Update, it is not in that frame's array copy.
		invo.triggerTime = useRealTime ? Time.realtimeSinceStartup + invo.delay : Time.time + invo.delay;
		invo.repeatCount = repeats;
		
		invokes.Add(invo);
	}

	void RemoveInvoke(Action callback)
	{
		for (int i = 0; i < invokes.Count; i++)
		{
			InvokeVO invo = invokes[i];
			// Desire to match the reference to the callback
			if (invo.callback == callback)
			{
				// De-reference to callback and remove from array
				invo.callback = null;
				invokes.Remove(invo);
				// Step back after a removal so the element that slid into slot i is still checked.
				// Every entry whose callback equals the given one is removed, not just the first.
				i--;
			}
		}
	}
	
	// Public interface to add an invoke to the Invoke Manager
	public static void Add(Action callback, float delay)
	{
		// Runs once, on scene time. The overload with repeats runs repeats + 1 times, or forever
		// if repeats is negative.
		InvokeManager.Instance.AddInvoke(callback, delay, 0, false);
	}
	public static void Add(Action callback, float delay, int repeats)
	{
		InvokeManager.Instance.AddInvoke(callback, delay, repeats, false);
	}
	public static void Add(Action callback, float delay, bool useRealTime)
	{
		InvokeManager.Instance.AddInvoke(callback, delay, 0, useRealTime);
	}
	
	// Public interface to remove a given invoke from the Invoke Manager
	public static void Remove(Action callback)
	{
		// Guard against calling InvokeManager's Instance as that will create an instance of InvokeManager if Remove is called prior to the invokeManager being instantiated.
		if (_instance)
		{
			_instance.RemoveInvoke(callback);
		}
	}
}

/// <summary>
/// A mutable record for one scheduled callback; Update changes its triggerTime and repeatCount in
/// place.
/// </summary>
public class InvokeVO
{
	public Action callback;
	public float delay;
	public float triggerTime;
	public int repeatCount;
	public bool useRealTime;
}

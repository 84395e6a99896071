/*
 * Base of the overlays. OverlayMessage.RequestOpen and RequestClose post Open and Close of the
 * named overlay; Open shows the overlay of that name when it is closed and Close hides it when it
 * is open, handing OnShowStart or OnHideStart on to the objects below it. Several overlays can be
 * open at once. An overlay knows its name by its class.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every OverlayName value has an entry in owners; OnOpen and OnClose index it directly, so a name
/// without an entry would throw when that overlay is requested.
/// </summary>
public class AbstractOverlay : MonoBehaviour
{
	static Dictionary<OverlayName, string> owners = new Dictionary<OverlayName, string>
	{
		{ OverlayName.Award, "AwardOverlay" },
		{ OverlayName.DoYouWantToRestartScreen, "DoYouWantToRestart" },
		{ OverlayName.EndlessModeScore, "EndlessModeScoreOverlay" },
		{ OverlayName.Fade, "FadeOverlay" },
		{ OverlayName.FirstTimeEndlessMode, "FirstTimeSurvivalOverlay" },
		{ OverlayName.HelpMenu, "HowToPlayMenuOverlay" },
		{ OverlayName.OptionsMenu, "OptionsMenuOverlay" },
		{ OverlayName.Pause, "PauseOverlay" },
		{ OverlayName.SplashScreen, "SplashScreenOverlay" },
		{ OverlayName.StoryMenu, "StoryMenuOverlay" },
		{ OverlayName.TitleMenu, "TitleMenuOverlay" },
	};

	/// <summary>
	/// Set by Show and cleared by CloseThisOverlay; it keeps OnOpen from showing an open overlay
	/// again and CloseThisOverlay from hiding a closed one.
	/// </summary>
	bool isOpen;

	/// <summary>
	/// Cameras stay off until Show. Every overlay adds the same static handlers, but addListener
	/// skips a delegate already listening, so each message reaches a handler once.
	/// </summary>
	public virtual void Awake()
	{
		SetCamerasEnabled(false);
		Messenger<OverlayMessage, OverlayName>.addListener(OverlayMessage.RequestOpen, OnRequestOpen);
		Messenger<OverlayMessage, OverlayName>.addListener(OverlayMessage.RequestClose, OnRequestClose);
		Messenger<OverlayMessage, OverlayName>.addListener(OverlayMessage.Open, OnOpen);
		Messenger<OverlayMessage, OverlayName>.addListener(OverlayMessage.Close, OnClose);
	}

	public virtual void Start()
	{
	}

	/// <summary>
	/// Only reposts as Open; the overlay instances are looked up when Open is delivered.
	/// </summary>
	static void OnRequestOpen(OverlayName name)
	{
		Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.Open, name);
	}

	static void OnRequestClose(OverlayName name)
	{
		Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.Close, name);
	}

	static void OnOpen(OverlayName name)
	{
		// Each closed instance whose class name matches the owner is shown with animation.
		foreach (AbstractOverlay overlay in FindObjectsOfType(typeof(AbstractOverlay)))
			if (overlay.GetType().Name == owners[name] && !overlay.isOpen)
				overlay.Show(true);
	}

	static void OnClose(OverlayName name)
	{
		// CloseThisOverlay itself ignores instances that are already closed.
		foreach (AbstractOverlay overlay in FindObjectsOfType(typeof(AbstractOverlay)))
			if (overlay.GetType().Name == owners[name])
				overlay.CloseThisOverlay();
	}

	public void Show(bool animate)
	{
		isOpen = true;
		// Children get OnShowStart before this overlay's own OnShowStart runs.
		HandOn("OnShowStart", animate);
		OnShowStart(animate);
	}

	public void CloseThisOverlay()
	{
		if (!isOpen)
			return;
		isOpen = false;
		HandOn("OnHideStart", true);
		OnHideStart(true);
	}

	void HandOn(string message, bool animate)
	{
		foreach (Transform child in transform)
			child.gameObject.BroadcastMessage(message, animate, SendMessageOptions.DontRequireReceiver);
	}

	protected virtual void OnShowStart(bool animate)
	{
		SetCamerasEnabled(true);
		// With an animation component, OnShowComplete waits for the clip's length; without one, or
		// when animate is false, it runs at once.
		if (animate && animation)
		{
			animation.Play();
			Invoke("OnShowComplete", animation.clip.length);
		}
		else
			OnShowComplete();
	}

	protected virtual void OnShowComplete()
	{
	}

	/// <summary>
	/// No hide animation here: OnHideComplete runs at once and turns the cameras off.
	/// </summary>
	protected virtual void OnHideStart(bool animate)
	{
		OnHideComplete();
	}

	protected virtual void OnHideComplete()
	{
		SetCamerasEnabled(false);
	}

	protected void SetCamerasEnabled(bool enable)
	{
		// GetComponentsInChildren also covers cameras on this object itself, but only active ones.
		foreach (Camera cam in GetComponentsInChildren<Camera>())
			cam.enabled = enable;
	}
}

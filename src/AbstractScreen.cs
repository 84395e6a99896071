/*
 * Base of the screens. A ScreenMessage.Request hides the screen shown (its OnHideStart, with the
 * same call handed on to the objects below it), waits for its OnHideComplete, then shows the screen
 * of the requested name and posts ScreenMessage.Enter. A screen knows its name by its class.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbstractScreen : MonoBehaviour
{
	static Dictionary<ScreenName, string> owners = new Dictionary<ScreenName, string>
	{
		{ ScreenName.CutScene, "CutSceneScreen" },
		{ ScreenName.FirstTimeSurvivalWorld, "FirstTimeSurvivalModeScreen" },
		{ ScreenName.GamePlay, "GamePlayScreen" },
		{ ScreenName.MenuWorld, "MenuWorldScreen" },
		{ ScreenName.ScoreWorld, "EndlessModeScoreScreen" },
	};

	static AbstractScreen shown;
	static AbstractScreen hiding;
	static ScreenName next;

	public virtual void Awake()
	{
		SetCamerasEnabled(false);
		Messenger<ScreenMessage, ScreenName>.addListener(ScreenMessage.Request, OnRequest);
	}

	static void OnRequest(ScreenName name)
	{
		next = name;
		if (hiding)
			return;
		if (shown)
		{
			hiding = shown;
			shown = null;
			hiding.HandOn("OnHideStart");
			hiding.OnHideStart(true);
		}
		else
			ShowNext();
	}

	static void ShowNext()
	{
		foreach (AbstractScreen screen in FindObjectsOfType(typeof(AbstractScreen)))
		{
			if (screen.GetType().Name == owners[next])
			{
				shown = screen;
				screen.HandOn("OnShowStart");
				screen.OnShowStart(true);
			}
		}
		Messenger<ScreenMessage, ScreenName>.postMessage(ScreenMessage.Enter, next);
	}

	void HandOn(string message)
	{
		foreach (Transform child in transform)
			child.gameObject.BroadcastMessage(message, true, SendMessageOptions.DontRequireReceiver);
	}

	protected virtual void OnShowStart(bool animate)
	{
		SetCamerasEnabled(true);
		OnShowComplete();
	}

	protected virtual void OnShowComplete()
	{
	}

	protected virtual void OnHideStart(bool animate)
	{
		OnHideComplete();
	}

	protected virtual void OnHideComplete()
	{
		SetCamerasEnabled(false);
		if (this == hiding)
		{
			hiding = null;
			ShowNext();
		}
	}

	protected void SetCamerasEnabled(bool enable)
	{
		foreach (Camera cam in GetComponentsInChildren<Camera>())
			cam.enabled = enable;
	}
}

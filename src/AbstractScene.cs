/*
 * Base of the component that heads each scene. It loads the scene a SceneMessage.Request names,
 * unless that scene is the one loaded, and calls OnSceneShowComplete once every object of the
 * scene has started; there it asks for the SplashScreen overlay, which only the MainGame scene holds.
 */
using UnityEngine;

public class AbstractScene : MonoBehaviour
{
	public virtual void Awake()
	{
		Messenger<SceneMessage, SceneName>.addListener(SceneMessage.Request, OnSceneRequest);
	}

	public virtual void Start()
	{
		Invoke("OnSceneShowComplete", 0f);
	}

	protected virtual void OnSceneShowComplete()
	{
		Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.SplashScreen);
	}

	static void OnSceneRequest(SceneName name)
	{
		if (Application.loadedLevelName != name.ToString())
			Application.LoadLevel(name.ToString());
	}
}

/*
 * In the editor, switches on wake to the quality level named "Simple" and logs it; in a build it
 * only logs the current level and disables itself.
 */
using UnityEngine;

public class TextureQuality : MonoBehaviour
{
	void Awake ()
	{
		if (Application.isEditor) {
			QualitySettings.SetQualityLevel(System.Array.IndexOf(QualitySettings.names, "Simple"));
			Debug.Log ("Texture quality in editor set to: " + QualitySettings.GetQualityLevel().ToString());
		} else {
			Debug.Log ("Texture quality set to: " + QualitySettings.GetQualityLevel().ToString());
			enabled = false;
		}
	}
}

/*
 * Stretches the vignette texture across the whole screen, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Vignette : MonoBehaviour
{
	public Texture2D vignetteTexture;


	void OnGUI ()
	{
		GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height ), vignetteTexture );
	}
}

/*
 * Rescales a sprite on each GUILayoutEvents.Changed message, writing the tk2dSprite scale when
 * that component exists and the transform scale otherwise; both axes come from the scale captured
 * in Awake, and an axis whose scaleX or scaleY flag is off keeps its captured scale. The listener
 * added in Awake is removed in OnDestroy.
 */
using UnityEngine;

public class GUISpriteScale : MonoBehaviour {

	public bool scaleX = true;
	public bool scaleY = true;

	private Vector3 defaultScale;
	private tk2dSprite sprite;

	void Awake() {
		sprite = GetComponent<tk2dSprite>();
		defaultScale = ( sprite == null ) ? transform.localScale : sprite.scale;

		Messenger<GUILayoutEvents>.addListener( GUILayoutEvents.Changed, OnScreenChanged );
	}

	private void OnScreenChanged() {

		// Example: a default y of 0.5 and aspectRatio 1.5 give (0.75, 0.5, 1), doubled to (1.5, 1,
		// 2).
		float x = defaultScale.y * GUILayoutManager.Instance.aspectRatio;
		float y = defaultScale.y;

		Vector3 localScale = new Vector3( scaleX ? x * 2 : defaultScale.x, scaleY ? y * 2 : defaultScale.y, 2f );

		if ( sprite == null ) {
			transform.localScale = localScale;
		}else {
			sprite.scale = localScale;
		}
	}

	private void OnDestroy() {
		Messenger<GUILayoutEvents>.removeListener( GUILayoutEvents.Changed, OnScreenChanged );
	}
}

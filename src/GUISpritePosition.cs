/*
 * Keeps a sprite pinned to a chosen screen edge when the layout changes. Awake converts the
 * starting local position to pixels and stores its distance from a fixed edge value. Each
 * GUILayoutEvents.Changed message then rebuilds the position from the current screen size and
 * heightRatio, so the gap to the edge grows and shrinks with screen height. Center and Middle axes
 * are left as they are, and the listener added in Awake is removed in OnDestroy.
 */
using UnityEngine;

public class GUISpritePosition : MonoBehaviour {

	public AlignHorizontal horizontalAlignment;
	public AlignVertical verticalAlignment;

	private Vector3 defaultPosition;
	private float xOffset;
	private float yOffset;

	void Awake () {
		Messenger<GUILayoutEvents>.addListener( GUILayoutEvents.Changed, OnScreenChanged );

		defaultPosition = transform.localPosition.ToPixels( GUILayoutManager.Instance.pixelRatio );

		// Example: a default y of -300 pixels with Bottom gives yOffset 384 + (-300) = 84; with
		// Top, a y of 300 gives 384 - 300 = 84.
		switch( verticalAlignment ) {
			case AlignVertical.Bottom :
				yOffset = 384f + defaultPosition.y;
				break;
			case AlignVertical.Top :
				yOffset = 384f - defaultPosition.y;
				break;
		}

		switch( horizontalAlignment ) {
			case AlignHorizontal.Left :
				xOffset = 512f + defaultPosition.x;
				break;
			case AlignHorizontal.Right :
				xOffset = 512f - defaultPosition.x;
				break;
		}
	}

	private void OnScreenChanged() {
		if ( horizontalAlignment != AlignHorizontal.Center ) {
			UpdateHorizontalAlignment();
		}

		if ( verticalAlignment != AlignVertical.Middle ) {
			UpdateVerticalAlignment();
		}
	}

	private void UpdateHorizontalAlignment() {
		float xpos = transform.localPosition.x;

		switch( horizontalAlignment ) {
			case AlignHorizontal.Left :
				// Left mirrors Right: the edge offset is scaled by heightRatio, subtracted from
				// half the screen width, negated and converted back with pixelRatio.
				xpos = -( GUILayoutManager.Instance.screenWidth / 2 - xOffset * GUILayoutManager.Instance.heightRatio ).FromPixels( GUILayoutManager.Instance.pixelRatio );
				break;
			case AlignHorizontal.Center :
				xpos = 0;
				break;
			case AlignHorizontal.Right :
				xpos = ( GUILayoutManager.Instance.screenWidth / 2 - xOffset * GUILayoutManager.Instance.heightRatio ).FromPixels( GUILayoutManager.Instance.pixelRatio );
				break;
		}

		transform.localPosition = new Vector3( xpos, transform.localPosition.y, transform.localPosition.z );
	}

	private void UpdateVerticalAlignment() {
		float ypos = transform.localPosition.y;

		switch( verticalAlignment ) {
			case AlignVertical.Bottom :
				// Example: screenHeight 1000 and heightRatio 1.3 give -(500 - 84 * 1.3) = -390.8
				// pixels before conversion.
				ypos = -( GUILayoutManager.Instance.screenHeight / 2 - yOffset * GUILayoutManager.Instance.heightRatio ).FromPixels(GUILayoutManager.Instance.pixelRatio);
				break;
			case AlignVertical.Middle :
				ypos = 0;
				break;
			case AlignVertical.Top :
				ypos = ( GUILayoutManager.Instance.screenHeight / 2 - yOffset * GUILayoutManager.Instance.heightRatio ).FromPixels(GUILayoutManager.Instance.pixelRatio);
				break;
		}

		transform.localPosition = new Vector3( transform.localPosition.x, ypos, transform.localPosition.z );
	}

    private void OnDestroy()
    {
        Messenger<GUILayoutEvents>.removeListener(GUILayoutEvents.Changed, OnScreenChanged);
    }
}

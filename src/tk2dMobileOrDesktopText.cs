/*
 * Fills the attached tk2dTextMesh once at start with the mobile or desktop string chosen by
 * Config.IsMobile, wrapped by LineBreaks at charactersPerLine, then commits it so the mesh shows
 * it.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dTextMesh))]
public class tk2dMobileOrDesktopText : MonoBehaviour {
	public int charactersPerLine = 60;
	public string MobileText;
	public string DesktopText;

	private tk2dTextMesh text;

	private void Start() {
		text = GetComponent<tk2dTextMesh>();

		if ( Config.IsMobile() ) {
			text.text = MobileText.LineBreaks( charactersPerLine );
		} else {
			text.text = DesktopText.LineBreaks( charactersPerLine );
		}
		text.Commit();
	}

}

/*
 * Enables or disables a renderer and, optionally, every renderer beneath its game object.
 * GetComponentsInChildren also returns the root's own renderer and skips inactive objects, and the
 * root is set last either way.
 */
using UnityEngine;

public static class RendererExtensions
{

	public static void Show( this Renderer rendRoot, bool includeChildren ) {
		if( includeChildren ) {
			Renderer[] rends = rendRoot.gameObject.GetComponentsInChildren<Renderer> ();
			foreach( Renderer rend in rends ) {
				rend.enabled = true;
			}
		}

		rendRoot.enabled = true;
	}

	public static void Hide( this Renderer rendRoot, bool includeChildren ) {
		if( includeChildren ) {
			Renderer[] rends = rendRoot.gameObject.GetComponentsInChildren<Renderer> ();
			foreach( Renderer rend in rends ) {
				rend.enabled = false;
			}
		}

		rendRoot.enabled = false;
	}

}

/*
 * Adds nothing to AbstractOverlay; all of its behaviour is inherited.
 */
using UnityEngine;

public class LoadingOverlay : AbstractOverlay {
	
}

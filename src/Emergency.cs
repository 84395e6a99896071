/*
 * When the component is reset in the editor, turns off light probes, shadow casting and shadow
 * receiving on every Renderer found, assets included.
 */
using UnityEngine;

public class Emergency : MonoBehaviour 
{
	private void Reset()
	{
		Renderer[] renderers = GameObject.FindObjectsOfTypeIncludingAssets(typeof(Renderer)) as Renderer[];
		
		foreach(Renderer renderer in renderers)
		{
			renderer.useLightProbes = false;
			renderer.castShadows = false;
			renderer.receiveShadows = false;
		}
	}
}

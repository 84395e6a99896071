/*
 * Each button press clones the main camera as a layer above it that clears only depth.
 */
using UnityEngine;

public class AddDepthClearCamera : MonoBehaviour
{
	private Camera mainCam;
	private int numCams = 1;


	void Start()
	{
		mainCam = Camera.main;
	}


	void OnGUI()
	{
		if(GUILayout.Button("Add Camera. " + numCams)) 
		{
			GameObject cam = Instantiate(mainCam.gameObject) as GameObject;
			cam.camera.clearFlags = CameraClearFlags.Depth;
			// Clones stack upward: with the main camera at depth 0 they get 1, then 2, then 3.
			cam.camera.depth = mainCam.depth + numCams;
			cam.camera.cullingMask = 0;
			++numCams;
		}
	}
}

/*
 * Shows an on-screen frame-rate readout that the F key toggles. On Android it also uses the
 * average rate to step the screen resolution. Update times each frame in real time, keeps the last
 * 30 deltas, and writes the instant rate in a colour eased between red and green. A repeating
 * one-second call averages the deltas into averageFPS and the display string av. A second
 * repeating check, scheduled only on Android, lowers resolution when the average is under
 * dangerFPS and raises it above greatFPS. The samples are cleared after each change, and toggling
 * the readout off removes both repeating calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class FPSDisplay : MonoBehaviour
{
    public float dangerFPS = 25;
    public float goodFPS = 60;
    public float greatFPS = 120;

    public bool DefaultToOn;
    
    tk2dTextMesh text;

    float averageFPS;
    string av;

    float lastTime;
    List<float> sampleDeltas;

    public bool AdaptResolutionForMobile;
    Resolution[] supportedResolutions;
    Camera viewerCamera;
    Color col;
    
	void Start()
	{
		// Capacity 30 matches the trim limit in Update.
		sampleDeltas = new List<float>(30);
		text = GetComponent<tk2dTextMesh>();
		lastTime = Time.realtimeSinceStartup;
        viewerCamera = GetComponentInChildren<Camera>();
        // The text renderer and its child camera are always switched together.
        renderer.enabled = viewerCamera.enabled = DefaultToOn;        

        if (renderer.enabled)
            InvokeManager.Add(AverageReadOutUpdate, 1f, true);
        
        if (Application.platform == RuntimePlatform.Android)
        {
            supportedResolutions = Screen.resolutions;
            Debug.Log ("Res Available: ");
            foreach (Resolution resAv in supportedResolutions)
            {
                Debug.Log (string.Format("Width: {0}, Height: {1}, Hz: {2}", resAv.width, resAv.height, resAv.refreshRate));
            }
            // Scheduled only while the readout is visible, as the F toggle does, since only then is the average kept.
            if (renderer.enabled)
                InvokeManager.Add (CheckShouldAdaptFrameRate, 1f, true);
        }
	}
	
	void CheckShouldAdaptFrameRate()
    {

        Debug.Log ("Try change res");
        if (averageFPS < dangerFPS)
            TryLowerResolution();
        else if (averageFPS > greatFPS)
            TryHigherResolution();

        InvokeManager.Remove (CheckShouldAdaptFrameRate);
        InvokeManager.Add (CheckShouldAdaptFrameRate, 1f, true);
    }

    void TryLowerResolution()
    {
        Debug.Log ("Trying to lower resolution");
        // Matches the current resolution by width, height and refresh rate; resIndex stays -1 when
        // it is not listed.
        Resolution currentRes = Screen.currentResolution;
        // find current res in resolutions
        int i = 0;
        int count = supportedResolutions.Length;
        int resIndex = -1;
        for (; i < count; i++)
        {
            if (currentRes.width == supportedResolutions[i].width
                    && currentRes.height == supportedResolutions[i].height
                    && currentRes.refreshRate == supportedResolutions[i].refreshRate) 
            {
                // found it        
                resIndex = i;
                break;
            }
        }
        // A change needs an entry before the current one; at index 0, or when the current
        // resolution is not found, nothing changes.
        if (resIndex > 0) // we have 1 step back
        {
            resIndex = Mathf.Clamp (resIndex -1, 0, count-1);
            Resolution lowRes = supportedResolutions[resIndex];
            if (currentRes.width != lowRes.width
                    || currentRes.height != lowRes.height || currentRes.refreshRate != lowRes.refreshRate)
            {
                Debug.Log (string.Format("Resolution decreased: Width: {0}, Height: {1}, Hz: {2}", lowRes.width, lowRes.height, lowRes.refreshRate));
                Screen.SetResolution (lowRes.width, lowRes.height, true, lowRes.refreshRate);
                // Clearing the samples lets the next average reflect only the new resolution.
                sampleDeltas.Clear ();
            }
        }
    }

    void TryHigherResolution()
    {
        Debug.Log ("Trying to increase resolution");
        Resolution currentRes = Screen.currentResolution;
        // find current res in resolutions
        int i = 0;
        int count = supportedResolutions.Length;
        int resIndex = -1;
        for (; i < count; i++)
        {
            if (currentRes.width == supportedResolutions[i].width
                && currentRes.height == supportedResolutions[i].height
                && currentRes.refreshRate == supportedResolutions[i].refreshRate)
            {
                // found it        
                resIndex = i;
                Debug.Log ("Found current res");
                break;
            }
        }
        if (resIndex >= 0) // current res was found
        {
            // At the last entry the clamp returns the same index, so the modes match and nothing is
            // set.
            resIndex = Mathf.Clamp (resIndex + 1, 0, count - 1);
            Resolution highRes = supportedResolutions[resIndex];
            if (currentRes.width != highRes.width
                    || currentRes.height != highRes.height || currentRes.refreshRate != highRes.refreshRate)
            {
                Debug.Log (string.Format("Resolution increased: Width: {0}, Height: {1}, Hz: {2}", highRes.width, highRes.height, highRes.refreshRate));
                Screen.SetResolution (highRes.width, highRes.height, true, highRes.refreshRate);
                sampleDeltas.Clear ();
            }
        }
    }
	
	void Update()
	{
        if (Input.GetKeyDown(KeyCode.F))
        {
            renderer.enabled = viewerCamera.enabled = !renderer.enabled;
            if (renderer.enabled)
            {
                lastTime = Time.realtimeSinceStartup;
                InvokeManager.Add(AverageReadOutUpdate, 1f, true);
                if (Application.platform == RuntimePlatform.Android)
                    InvokeManager.Add (CheckShouldAdaptFrameRate, 1f, true);
            }
            else
            {
                InvokeManager.Remove (AverageReadOutUpdate);
                InvokeManager.Remove (CheckShouldAdaptFrameRate);
            }
        }
        
        if (!renderer.enabled)
            return;

        // Real time since startup is used, so the readout does not depend on Time.timeScale.
        float thisTime = Time.realtimeSinceStartup;
        float deltaTime = thisTime - lastTime;
		lastTime = thisTime;
                    
        sampleDeltas.Push (deltaTime);

        while (sampleDeltas.Count > 30) sampleDeltas.PopFront ();

        if (renderer.enabled)
        {
            float fps = 1f/ deltaTime;
            // The colour is red at dangerFPS and green at goodFPS. With 25 and 60, a frame at 42.5
            // fps gives t 0.5, halfway.
            Color idealCol = Color.Lerp (Color.red, Color.green, Mathf.Clamp01 ((fps - dangerFPS) / (goodFPS - dangerFPS)));

            // col only changes once the target drifts more than deltaTime away in RGBA distance,
            // and then it lands deltaTime short of the target.
            col = Vector4.MoveTowards (idealCol, col, deltaTime);
            text.color = col;
            // av is a string, so only the width of 4 applies to it, not F3.
            text.text = string.Format("FPS: {0,4:F3}\nAVRG: {1,4:F3}", fps, av);
            text.Commit ();
        }
	}
	
	void AverageReadOutUpdate ()
	{
		float avTime = 0;
		
		int i = 0;
		int count = sampleDeltas.Count;
			
		for(; i < count; i++)
		{
			avTime += sampleDeltas[i];
		}

		// For example, 30 deltas summing to 0.5 s average 1/60 s, giving 60 fps; with no samples
		// it reports 1.
		if(count > 0)
        	averageFPS = 1.0f / (avTime / count);
		else
			averageFPS = 1;
		// Truncates, so 59.9 shows as 59.
		av = ((int)averageFPS).ToString();

        InvokeManager.Remove(AverageReadOutUpdate);
        InvokeManager.Add(AverageReadOutUpdate, 1f, true);
	}	
}

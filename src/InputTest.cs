/*
 * Debug screen that compares how many left clicks OnGUI sees with how many Update sees while
 * frames are slowed on purpose. Update sleeps the main thread for the slider's delay and counts
 * frames and clicks. Once a second it copies the counts into the displayed per-second values and
 * resets them. OnGUI counts its own clicks and draws a button that toggles the ArcSystemTest
 * component on the _TestRelic object. It also draws the readouts, including every OnGUI click time
 * in the current window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading;

public class InputTest : MonoBehaviour {
    /// <summary>
    /// Upper end of the delay slider, in milliseconds.
    /// </summary>
    const int MaxDelay = 2000;
    float _delay, _fps, _fpsTime;
    int _fpsFrames;
    int _clicksInGUI, _clicksInUpdate;
    float _guiClicksToSec, _clickInUpdateInSec;
    List<float> onGuiTimes = new List<float>();

    void OnGUI()
    {
        Event e = Event.current;
        // OnGUI can receive several MouseDown events in one slow frame, while GetMouseButtonDown
        // in Update reports at most one per frame; this difference is what the screen measures.
        if (e.type == EventType.MouseDown && e.button == 0)
        {
            _clicksInGUI++;
            onGuiTimes.Push(Time.realtimeSinceStartup);
        }

        // GameObject.Find runs on every access, in each GUI pass.
        if (GUI.Button(new Rect(Screen.width/3,Screen.height/20,Screen.width/3,Screen.height/10), "Toggle ArcSystemTest: " + GameObject.Find("_TestRelic").GetComponent<ArcSystemTest>().enabled.ToString()))
        {
            if(GameObject.Find("_TestRelic").GetComponent<ArcSystemTest>().enabled)
            {
                Debug.Log("Disabling ArcSystemTest");
                GameObject.Find("_TestRelic").GetComponent<ArcSystemTest>().enabled = false;
            } else
            {
                Debug.Log("Enabling ArcSystemTest");
                GameObject.Find("_TestRelic").GetComponent<ArcSystemTest>().enabled = true;
            }
        }
        

        int w = Screen.width, h = Screen.height;

        GUILayout.BeginArea(new Rect(w / 4, h / 3, w / 2, h));

        GUILayout.Label("FPS: " + _fps.ToString("f1"));

        GUILayout.BeginHorizontal();
        GUILayout.Label("Info: Click as fast as possible and see how many clicks can get through to" +
                 "screen before being delayed until the following frame.");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Delay: " + String.Format("{0:0.#}",_delay));
        GUILayout.Label("Frame delay: [0," + MaxDelay + "] milliseconds");
        GUILayout.EndHorizontal();

        _delay = GUILayout.HorizontalSlider(_delay, 0, MaxDelay);

        GUILayout.Label("OnGUI clicks last frame: " + String.Format("{0:0.#}",_clicksInGUI));
        GUILayout.Label("Update clicks last frame: " + String.Format("{0:0.#}",_clicksInUpdate));
        GUILayout.Label("OnGUI clicks/sec: " + String.Format("{0:0.#}",_guiClicksToSec));
        GUILayout.Label("Update clicks/sec: " + String.Format("{0:0.#}",_clickInUpdateInSec));


        //debug click times OnGUI
        foreach(float f in onGuiTimes)
            GUILayout.Label("OnGUI click time: " + f.ToString());

        GUILayout.EndArea();
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _clicksInUpdate++;
        }
        // The counts are totals over about one second, so they are shown directly as per-second
        // rates. FPS is frames over the measured time; for example, 45 frames in 1.02 s gives
        // about 44.1.
        ++_fpsFrames; _fpsTime += Time.deltaTime;
        if (_fpsTime >= 1)
        {
            _fps = _fpsFrames / _fpsTime;
            _guiClicksToSec = _clicksInGUI;
            _clickInUpdateInSec = _clicksInUpdate;
            _fpsFrames = 0; _fpsTime = 0;
            _clicksInGUI = 0; _clicksInUpdate = 0;
            onGuiTimes.Clear();
        }
        // Delays under 1 ms do nothing. Others round up, so 12.3 sleeps 13 ms and stalls the whole
        // frame.
        if (_delay >= 1) Thread.Sleep(Mathf.CeilToInt(_delay));
    }
}

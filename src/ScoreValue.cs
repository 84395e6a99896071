/*
 * Posts Score as a score increase whenever OnDied is called.
 */
using UnityEngine;

public class ScoreValue : MonoBehaviour {
    public int Score = 1;

    internal void OnDied()
    {
        Messenger<ScoreEvents, int>.postMessage(ScoreEvents.OnScoreIncremented, Score);
    }
}

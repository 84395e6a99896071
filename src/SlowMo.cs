/*
 * A lazily created singleton that scales game time for a real-time span and then restores it
 * through InvokeManager.
 */
using UnityEngine;

public class SlowMo : MonoBehaviour
{
    private static SlowMo _slo;
    public static SlowMo slo
    {
        get
        {
            if (_slo == null)
            {
                GameObject g = new GameObject("SlowMo");
                _slo = g.AddComponent<SlowMo>();
            }
            return _slo;
        }
    }
    public static void Slow(float fraction, float realTimeDuration, bool slowMoOverride)
    {
        // Non-positive durations are ignored.
        if (realTimeDuration <= 0)
            return;

        // Without the override, an active slowdown can only be replaced by a request for full
        // speed.
        if (slowMoOverride)
        {
            slo.slow(fraction, realTimeDuration);
        }
        else if (Time.timeScale == 1.0f || fraction == 1.0f)
        {
           slo.slow(fraction, realTimeDuration);
        }
    }

    private void slow(float fraction, float realTimeDuration)
    {
        // Cancelling the pending reset first means the latest call's duration wins.
        InvokeManager.Remove(ResetTimeScale);
        Time.timeScale = fraction;
        // Physics steps shrink with the time scale. At fraction 0.5 the step is the larger of
        // 0.008 and half the normal step.
        Time.fixedDeltaTime = Mathf.Max(0.016f*fraction, 1f/Config.PHYSICS_FRAME_RATE*fraction);
        InvokeManager.Add(ResetTimeScale, realTimeDuration, true);
    }

    void ResetTimeScale()
    {
        InvokeManager.Remove(ResetTimeScale);
        // While paused, the scale is left alone, though the pending reset is still removed.
        if (!MainGameScene.paused)
        {
            Time.timeScale = 1;
            Time.fixedDeltaTime = 1f/Config.PHYSICS_FRAME_RATE;
        }
    }

    internal static void StopSlow()
    {
        slo.ResetTimeScale();
    }
}

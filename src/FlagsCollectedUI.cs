/*
 * Counts up, on a tk2d text mesh, how many flags were picked up in the current arena. Awake
 * subscribes to flag pickups, which bump a tally, and to the arena intro, which zeroes the tally;
 * it then shows the tally straight away. The intro-completed hook queues OnScoreChanged after
 * showDelay, which copies the tally as the target and restarts the CountTo coroutine to ease the
 * number up from zero.
 */
using UnityEngine;
using System.Collections;

public class FlagsCollectedUI : MonoBehaviour {

    private tk2dTextMesh text;
	private int currentValue;
	private int targetValue; 
    private float endCountUpTime;
    private int _flagPickupTally;

    private float countUpTime = 0.5f;
	public float showDelay = 1f;

    private void Awake()
    {
        text = GetComponent<tk2dTextMesh>();

        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnBeginArenaIntro, OnBeginArenaIntro);
        Messenger<ScoreEvents>.addListener(ScoreEvents.OnFlagPickup, OnFlagPickup);

        // The tally is still 0 here, so this starts a count from 0 to 0 that ends by writing "0"
        // to the mesh.
        OnScoreChanged();
    }

    #region Events
    private void OnFlagPickup()
    {
        // The tally grows by one per pickup message and has no upper bound.
        _flagPickupTally++;
    }

    private void OnBeginArenaIntro()
    {
        // Resetting at each arena intro makes the tally cover only the current arena.
        _flagPickupTally = 0;
    }

    //This should be a delay from the animations saying the score is entirely on the table
    private void OnShowStart(bool animate)
    {
        currentValue = 0;        
        text.text = string.Format("{0:N0}", currentValue);
        text.Commit();
    }

    private void OnGUIElementsCompletedIntro()
    {
        // Resetting currentValue makes the next count start from zero rather than from the value
        // the last count left.
        currentValue = 0;
        InvokeManager.Add(OnScoreChanged, showDelay);
    }

    #endregion

    void OnScoreChanged()
    {
        // For example, three pickups since the arena intro give a target of 3.
        targetValue = _flagPickupTally;

        StopCoroutine("CountTo");
        StartCoroutine("CountTo");
    }

    IEnumerator CountTo()
    {
        int startScore = currentValue;
        endCountUpTime = countUpTime + Time.time;

        while (endCountUpTime > Time.time)
        {
            float afterTimePercent = Mathf.Clamp01((endCountUpTime - Time.time) / countUpTime);
            afterTimePercent = 1 - (afterTimePercent * afterTimePercent);
            int scoreNow = (int)Mathf.Lerp(startScore, targetValue, afterTimePercent);            

            if (currentValue != scoreNow)
            {
                SoundEffects.Instance.PlayFX(SoundEffects.Instance.PlayerAddedToChain[0],
                    1,
                    Mathf.Lerp(.5f, 2, afterTimePercent));
            }

            text.text = string.Format("{0:N0}", scoreNow);          
            text.Commit();
            currentValue = scoreNow;
            yield return null;
        }

        yield return null;
        currentValue= targetValue;
		text.text = string.Format("{0:N0}", currentValue);                
        text.Commit();
    }
}

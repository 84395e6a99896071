/*
 * Counts a best-combo readout up from zero on a tk2d text mesh at the end of an arena. Start
 * subscribes to combo increases, which raise a running maximum, and to the arena intro, which
 * clears that maximum. The intro-completed hook queues CountUp after showDelay. CountUp snapshots
 * the maximum as the target and restarts the CountTo coroutine. CountTo eases the shown number
 * toward the target over countUpTime and plays a rising-pitch tick each time the number changes.
 */
using UnityEngine;
using System.Collections;

public class BestComboUI : MonoBehaviour {

    private tk2dTextMesh text;
	private int currentValue;
	private int targetValue; 
    private float endCountUpTime;

    private int _bestCombo;

    private float countUpTime = 0.5f;
	public float showDelay = 1.5f;

    private void Start()
    {
        text = GetComponent<tk2dTextMesh>();

        Messenger<ScoreEvents, int, float>.addListener(ScoreEvents.OnComboUp, GameplayComboIncrease);
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnBeginArenaIntro, OnBeginArenaIntro);
    }
    #region Events
    private void OnBeginArenaIntro()
    {
        _bestCombo = 0;
    }
    //This should be a delay from the animations saying the score is entirely on the table
    private void OnShowStart(bool animate)
    {
        currentValue = 0;
        text.text = "x" + currentValue.ToString();
        text.Commit();
    }

    private void OnGUIElementsCompletedIntro()
    {
        currentValue = 0;
        InvokeManager.Add(CountUp, showDelay);
    }

    //This should be a delay from the animations saying the score is entirely on the table
    private void OnHideStart(bool animate)
    {
    }

    private void GameplayComboIncrease(int comboValue, float coolDownDelay)
    {
        // Keeps the largest combo seen since the last arena intro; for example, combos 3, 7 and 5
        // leave 7.
        _bestCombo = Mathf.Max(comboValue, _bestCombo);
    }

    #endregion
    void CountUp()
    {
        // The target is read when CountUp runs after showDelay, so combos reached during that
        // delay are included.
        targetValue = _bestCombo;

        // Stopping first keeps only one count running; the string form is needed because Unity
        // stops by name only the coroutines that were started by name.
        StopCoroutine("CountTo");
        StartCoroutine("CountTo");
    }

    IEnumerator CountTo()
    {
        int startScore = currentValue;
        endCountUpTime = countUpTime + Time.time;

        while (endCountUpTime > Time.time)
        {
            // This is the fraction of the count still remaining, 1 at the start and 0 at the end;
            // squaring it and subtracting from 1 gives an ease-out. With countUpTime 0.5 and 0.25
            // s elapsed, 0.5 remains, progress is 0.75, and a count to 20 shows 15.
            float afterTimePercent = Mathf.Clamp01((endCountUpTime - Time.time) / countUpTime);
            afterTimePercent = 1 - (afterTimePercent * afterTimePercent);
            int scoreNow = (int)Mathf.Lerp(startScore, targetValue, afterTimePercent);
            text.text = "x" + scoreNow.ToString();
            text.Commit();

            if (currentValue != scoreNow)
            {
                // The pitch rises from 0.5 to 2 as progress goes from 0 to 1.
                SoundEffects.Instance.PlayFX(SoundEffects.Instance.PlayerAddedToChain[0], 1, Mathf.Lerp(.5f, 2, afterTimePercent));
            }

            currentValue = scoreNow;
            yield return null;
        }

        // The int cast truncates, so the loop can stop short of the target; after one more frame
        // this snaps the display to targetValue.
        yield return null;
        currentValue = targetValue;
        text.text = "x" + currentValue.ToString();
        text.Commit();
    }


}

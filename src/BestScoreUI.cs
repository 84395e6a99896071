/*
 * Shows the best survival score on a counting tk2d text mesh and pops a personal-best badge when
 * the player's score beats it. Awake caches the badge's original scale and hides the badge by
 * zeroing its scale. The intro-completed hook either counts from zero to the stored best or, on a
 * new best, counts from the old best to the player's score and saves that score. CountUp then runs
 * the CountTo coroutine after showDelay. When the count ends, the coroutine grows the badge back,
 * and the hide hook shrinks it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BestScoreUI : MonoBehaviour {

    public Transform PersonalBest;
    private Vector3 _personalBestOriginalScale;
    private tk2dTextMesh text;
	private int currentValue;
	private int targetValue; 
    private float endCountUpTime;
    private bool _isPersonalBest;

    private float countUpTime = 1.5f;
	public float showDelay = 1.25f;

    private void Awake()
    {
        text = GetComponent<tk2dTextMesh>();
        // The original scale is kept so CountTo can restore the badge to exactly that size.
        _personalBestOriginalScale = PersonalBest.gameObject.transform.localScale;
        PersonalBest.gameObject.transform.localScale = Vector3.zero;
    }

    #region Events
    //This should be a delay from the animations saying the score is entirely on the table
    private void OnShowStart(bool animate)
    {
        currentValue = 0;
        text.text = string.Format("{0:N0}", currentValue);        
        text.Commit();
    }

    private void OnGUIElementsCompletedIntro()
    {
        int bestScore = ProgressModel.Instance.GetBestSurvivalScore();
        int playerScore = Player.player.score.GetScore();
        // Only a strictly higher score counts, so a tie takes the else branch. For example, with a
        // best of 1200 and a score of 1500, the display counts from 1200 to 1500 and the stored
        // best becomes 1500.
        _isPersonalBest = bestScore < playerScore;
        if (_isPersonalBest)
        {
            currentValue = bestScore;
            targetValue = playerScore;
            Debug.Log("Setting best personalScore");
            // The new best is recorded here at once, before the count is shown, not when the count
            // ends.
            ProgressModel.Instance.SetBestSurvivalScore(Mathf.Max(bestScore, playerScore));
        }
        else
        {
            currentValue = 0;
            targetValue = bestScore;
        }
        // N0 formats with culture group separators and no decimals, so 1500 shows as "1,500" under
        // English cultures.
        text.text = string.Format("{0:N0}", currentValue);               
        text.Commit();
        InvokeManager.Add(CountUp, showDelay);
    }

    //This should be a delay from the animations saying the score is entirely on the table
    private void OnHideStart(bool animate)
    {
        if (_isPersonalBest)
        {
            PersonalBest.gameObject.ScaleTo(Vector3.zero, .25f, 0, EaseType.easeInBack);
        }

        // Clearing the flag here means a count that finishes after the hide will not bring the
        // badge back.
        _isPersonalBest = false;
    }

    #endregion

    /// <summary>
    /// Unlike the combo readout, this does not set the target; it was already chosen in the
    /// intro-completed hook.
    /// </summary>
    void CountUp()
    {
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
            text.text = string.Format("{0:N0}", scoreNow);
            text.Commit();

            if (currentValue != scoreNow)
            {
                SoundEffects.Instance.PlayFX(SoundEffects.Instance.PlayerAddedToChain[0],
                    1,
                    Mathf.Lerp(.5f, 2, afterTimePercent));
            }

            currentValue = scoreNow;
            yield return null;
        }

        yield return null;
        currentValue = targetValue;
        text.text = string.Format("{0:N0}", currentValue);
        text.Commit();


        // The badge appears half a second after the final value is written, and only on a new
        // best.
        yield return new WaitForSeconds(.5f);

        if (_isPersonalBest)
        {
            PersonalBest.gameObject.ScaleTo(_personalBestOriginalScale, .25f, 0, EaseType.easeOutBack);
        }
    }
}

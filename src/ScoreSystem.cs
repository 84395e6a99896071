/*
 * Keeps the level score, records best award scores, drops flag pickups at growing score thresholds
 * in endless mode, and fills a meter that unlocks the current wave's ability. Messenger events
 * drive all of it. OnEndArenaIntro sets the starting score, thresholds and meter and subscribes
 * OnReset. OnScoreIncremented and OnClearSightIncrement add points and meter progress.
 * OnWinByClearOut turns the level's gain into an award score, and OnReset unsubscribes itself and
 * cancels pending flags.
 */
using System;
using UnityEngine;

public class ScoreSystem : MonoBehaviour {
    public FlagPickup FlagPickupPrefab;
    
    int score;
    
    int scoreAtStartOfLevel;
    
    public int GiveFlagEvery = 10000;
    
    int awardScore;
    /// <summary>
    /// Gap and score for the next flag in endless mode; both are reset from GiveFlagEvery at each
    /// level intro.
    /// </summary>
    int _nextFlagInc = 10000;
    int _nextFlagGiveScore = 10000;

    int clearSight;
    int clearSightMax;
    
    public LayerMask worldCollisionLayer;

    void Start()
    {
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro);
        Messenger<HighLevelEvents, BaseUnit>.addListener(HighLevelEvents.OnWinArenaByClearOut, OnWinByClearOut);
        Messenger<ScoreEvents, int>.addListener(ScoreEvents.OnScoreIncremented, OnScoreIncremented);
        Messenger<ScoreEvents, ClearSightIncrement>.addListener(ScoreEvents.OnClearSightIncrement, OnClearSightIncrement);
    }
    void OnReset()
    {
        // OnEndArenaIntro subscribes this handler each level, so removing it here keeps it from
        // being registered more than once.
        Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnClearGameplayElements, OnReset);
        InvokeManager.Remove(ThrowOutFlag);
       
        clearSight = 0;
    }
    void OnWinByClearOut(BaseUnit unit)
    {
        // Only points gained during this level count, since score can start from earlier levels'
        // totals.
        awardScore = score - scoreAtStartOfLevel;

        int oldBestScore = ProgressModel.Instance.GetBestAwardScoreForLevel(ArenaController.Instance.CurrentLevel);
        if (awardScore > oldBestScore)
        {   		
            ProgressModel.Instance.SetBestAwardScoreForLevel(ArenaController.Instance.CurrentLevel, awardScore);

            // The braces bind to the inner level check, and the mobile check guards that whole if.
            if(!Config.IsMobile())
                if (ArenaController.Instance.CurrentLevel > ArenaController.ArenaNumber.TutorialLevel && ArenaController.Instance.CurrentLevel < ArenaController.ArenaNumber.EndlessModeLevel)
            {
                int deltaScore = awardScore - oldBestScore;
                // Only a level with an earlier best is resubmitted. The new best's excess over the
                // old one is added to the first cumulative total: an old 500 and a new 800 add
                // 300. The call reads five entries, so the array must hold at least five.
                if (oldBestScore > 0)
                {

                    int[] newCumlativeScore = ProgressModel.Instance.GetTotalScoresSubmitted();
                    newCumlativeScore[0] += deltaScore;

                    SuperMeIntergration.SubmitScores(newCumlativeScore[0], newCumlativeScore[1], newCumlativeScore[2], newCumlativeScore[3], newCumlativeScore[4]);

                    ProgressModel.Instance.SetArenaScoresSubmitted(ArenaController.Instance.CurrentLevel, newCumlativeScore);
                }
                Debug.Log("New Best Score for story level " + ArenaController.Instance.CurrentLevel);
            }       
        }
        Debug.Log("Award score calculated to be: " + awardScore);
    }

    void OnEndArenaIntro()
    {
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements, OnReset);
        // Story levels carry over earlier levels' scores, while endless mode starts from zero.
        if (ArenaController.Instance.CurrentLevel != ArenaController.ArenaNumber.EndlessModeLevel)
            score = ProgressModel.Instance.GetScoresFromPreviousLevels(ArenaController.Instance.CurrentLevel);

        if (ArenaController.Instance.CurrentLevel == ArenaController.ArenaNumber.EndlessModeLevel)
            score = 0;

        awardScore = 0;
        scoreAtStartOfLevel = score;
        _nextFlagInc = GiveFlagEvery;
        _nextFlagGiveScore = _nextFlagInc;
        
        // At least 1, so GetCurrentClearSightFraction never divides by zero.
        clearSightMax = Mathf.Max(1,MobDirector.GetCurrentWave().UnlockAbilityAt);

        // The meter starts full when the wave's ability is already owned, and empty otherwise.
        if (MobDirector.GetCurrentWave().GetUnlock() != StylesUnlocks.None && MobDirector.GetCurrentWave().GetUnlock() != StylesUnlocks.MAX_STYLES 
            && Player.player.abilityUnlocks.HasAbility(MobDirector.GetCurrentWave().GetUnlock()))
            clearSight = clearSightMax;
        else 
            clearSight = 0;
        
        
        // Runs every OnScoreIncremented listener, this handler included, with a zero increase.
        // Here that adds nothing and cannot trigger an unlock, since an empty meter stays below
        // its maximum of at least 1.
        Messenger<ScoreEvents, int>.postMessage(ScoreEvents.OnScoreIncremented, 0);
    }

    void OnScoreIncremented(int scoreIncrease)
    {
        int oldScore = score;
        if (ArenaController.Instance.CurrentLevel == ArenaController.ArenaNumber.EndlessModeLevel)
        {
            // Endless mode multiplies by chain plus one, so 100 points at chain 2 add 300.
            score += scoreIncrease*(Player.player.GetCurrentChain()+1);
            if (oldScore < _nextFlagGiveScore && score >= _nextFlagGiveScore)
            {
                // The outer check ensures at least one pass. With GiveFlagEvery 10000, crossing
                // 10000 queues one flag and moves the next threshold to 26666 (gap 10000 + 6666).
                // The gap then doubles to 33332, so the next crossing sets the threshold to 66664.
                // Crossing several thresholds at once queues one flag each.
                while (_nextFlagGiveScore <= score)
                {
                    _nextFlagInc += (int)(GiveFlagEvery / 1.5f);
                    _nextFlagGiveScore += _nextFlagInc;
                    _nextFlagInc += _nextFlagInc;
                    InvokeManager.Add(ThrowOutFlag, 1.0f);
                }
            }

        }
        else
        {
            score += scoreIncrease;
        }

        // Waves with no real unlock skip the meter entirely.
        if (MobDirector.GetCurrentWave().GetUnlock() == StylesUnlocks.None ||
            MobDirector.GetCurrentWave().GetUnlock() == StylesUnlocks.MAX_STYLES)
            return;
        
        if (!Player.player.abilityUnlocks.HasAbility(MobDirector.GetCurrentWave().GetUnlock()) && (clearSight < clearSightMax))
        {
            clearSight+=scoreIncrease;
            // Clamping to the maximum makes the condition above fail afterwards, so the unlock
            // cannot be posted again until clearSight is lowered.
            if (clearSight >= clearSightMax)
            {
                clearSight = clearSightMax;
                Debug.Log("Clear Sight Level Up Source");
                Messenger<HighLevelEvents, StylesUnlocks>.postMessage(HighLevelEvents.OnUnlockAbility, MobDirector.GetCurrentWave().GetUnlock());
            }
        }
        
    }
    
    void OnClearSightIncrement(ClearSightIncrement clearInc)
    {
        if (!Player.player.abilityUnlocks.HasAbility(MobDirector.GetCurrentWave().GetUnlock()) && (clearSight < clearSightMax))
        {
            // Progress in the wave's own unlock style is multiplied by chain plus one, while other
            // styles add their raw amount.
            if (clearInc.styleOfClearSight == MobDirector.GetCurrentWave().GetUnlock())
                clearSight += clearInc.AmountEarned*(Player.player.GetCurrentChain()+1);
            else
                clearSight += clearInc.AmountEarned;
            

            if (clearSight >= clearSightMax)
            {
                clearSight = clearSightMax;
                Debug.Log("Clear Sight Level Up Source");
                Messenger<HighLevelEvents, StylesUnlocks>.postMessage(HighLevelEvents.OnUnlockAbility, MobDirector.GetCurrentWave().GetUnlock());
            }
        }
        
    }

    internal float GetCurrentClearSightFraction()
    {
        // Ranges from 0 to 1, because clearSight is set to 0 or clearSightMax at intro and clamped
        // to the maximum when it fills.
        return (float)clearSight/((float)clearSightMax);
    }

    internal int GetScore()
    {
        return score;
    }

    public int GetAwardScore()
    {
        return awardScore;
    }

    void ThrowOutFlag()
    {
        if (FlagPickupPrefab != null)
        {
            // Casts a sphere of radius 0.5 up to 10 units from one unit above the player. A hit on
            // worldCollisionLayer pulls the drop point back to the hit distance.
            Vector3 dir = UnityEngine.Random.onUnitSphere.FlatY().normalized;
            Vector3 start = Player.player.Model.transform.position + Vector3.up;
            Vector3 end = start + dir * 10;
            RaycastHit hit;
            if (Physics.SphereCast(start, 0.5f, dir, out hit, 10, worldCollisionLayer))
                end = start + dir * hit.distance;
            ObjectPoolManager.createPooled(FlagPickupPrefab.gameObject, end, Quaternion.identity);
        }
    }
}

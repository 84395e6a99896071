/*
 * Tracks three things for each ability style in dictionaries driven by messenger events: whether
 * it is unlocked, active, or cooling down. Unlocks start from inspector cheat flags in Awake. They
 * are reloaded from saved progress at each arena intro and written back to progress on an ability
 * unlock and on clearing an arena. A special goes from available to active when it starts, to
 * cooldown when its active phase ends, and back to available on refresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AbilityUnlocks : MonoBehaviour {
    /// <summary>
    /// These inspector flags seed the initial unlock state only until LoadUnlocks replaces the
    /// dictionary at the first arena intro.
    /// </summary>
    public bool cheatHornOfResiliance = false;
    public bool cheatFearLineSwipe = false;
    public bool cheatIceApeEscape = false;
    public bool cheatHalloo = false;
    public bool cheatVerminsRevenge = false;
    public Dictionary<StylesUnlocks,bool> unlocked;
    public Dictionary<StylesUnlocks,bool> activated;
    public Dictionary<StylesUnlocks,bool> cooldown;

    void Awake() {
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnBeginArenaIntro, OnBeginArenaIntro);
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro);
        Messenger<HighLevelEvents, BaseUnit>.addListener(HighLevelEvents.OnWinArenaByClearOut, OnWinArenaByClearOut);
        Messenger<HighLevelEvents, StylesUnlocks>.addListener(HighLevelEvents.OnUnlockAbility, OnClearSightLevelUp);
        Messenger<CombatEvents, StylesUnlocks>.addListener(CombatEvents.OnSpecialStarted, OnSpecialStarted);
        Messenger<CombatEvents, StylesUnlocks>.addListener(CombatEvents.OnSpecialFinishedActive, OnSpecialFinishedActive);
        Messenger<CombatEvents, StylesUnlocks>.addListener(CombatEvents.OnSpecialEarnedRefresh, OnSpecialFinishedCoolDown);
        // Unlike later reloads, this map also holds MAX_STYLES, always locked, and NONE, always
        // unlocked.
        unlocked = new Dictionary<StylesUnlocks, bool>((int)StylesUnlocks.MAX_STYLES + 1);
        unlocked.Add(StylesUnlocks.NONE, true);
        unlocked.Add(StylesUnlocks.HornOfResiliance, 
            cheatHornOfResiliance);
        unlocked.Add(StylesUnlocks.FearLineSwipe,
            cheatFearLineSwipe);
        unlocked.Add(StylesUnlocks.IceApeEscape,
            cheatIceApeEscape);
        unlocked.Add(StylesUnlocks.Halloo,
            cheatHalloo);
        unlocked.Add(StylesUnlocks.VerminsRevenge,
            cheatVerminsRevenge);
        unlocked.Add(StylesUnlocks.MAX_STYLES, false);



        

        activated = new Dictionary<StylesUnlocks, bool>((int)StylesUnlocks.MAX_STYLES - 1);
        cooldown = new Dictionary<StylesUnlocks, bool>((int)StylesUnlocks.MAX_STYLES - 1);
        // Every enum value, MAX_STYLES included, gets a false entry, so lookups on these two maps
        // never miss.
        foreach( StylesUnlocks style in System.Enum.GetValues( typeof(StylesUnlocks) ) ){
            activated.Add(style,false);
            cooldown.Add(style, false);
        }

    }

    void OnBeginArenaIntro() {
        LoadUnlocks();
    }

    void LoadUnlocks () {
        Dictionary<StylesUnlocks,bool> tempUnlocked = new Dictionary<StylesUnlocks, bool>((int)StylesUnlocks.MAX_STYLES + 1);

        // Only values below MAX_STYLES get keys, so after a reload HasAbility must only be given
        // styles below MAX_STYLES. Endless mode unlocks every style in that range.
        for(int type = 0; type < (int)StylesUnlocks.MAX_STYLES; type ++){
            StylesUnlocks unlock = (StylesUnlocks)type;
            tempUnlocked.Add(unlock,  ProgressModel.Instance.GetPowerUnlockStatus(unlock) || ArenaController.Instance.CurrentLevel == ArenaController.ArenaNumber.EndlessModeLevel);
        }

        unlocked = tempUnlocked;
    }

    /// <summary>
    /// Locks every style below MAX_STYLES in memory only; progress is not written here.
    /// </summary>
    public void ClearUnlocks() {
        Dictionary<StylesUnlocks,bool> tempUnlocked = new Dictionary<StylesUnlocks, bool>((int)StylesUnlocks.MAX_STYLES + 1);
        
        for(int type = 0; type < (int)StylesUnlocks.MAX_STYLES; type ++){
            StylesUnlocks unlock = (StylesUnlocks)type;
            tempUnlocked.Add(unlock,  false);
        }
        
        unlocked = tempUnlocked;
    }

    void OnEndArenaIntro() {
        //Clear out defaults for all abilities.
        for(int type = 0; type < (int)StylesUnlocks.MAX_STYLES; type ++){
            activated[(StylesUnlocks)type] = false;
            cooldown[(StylesUnlocks)type] = false;
        }
    }

    void OnWinArenaByClearOut(BaseUnit finalEnemy) {
        //Store purchased abilities to disk
        for(int type = 0; type < (int)StylesUnlocks.MAX_STYLES; type ++){
            StylesUnlocks unlockType = (StylesUnlocks)type;
            // Saves each style's in-memory unlock state to progress, including unlocks granted by
            // cheat flags.
            ProgressModel.Instance.SetPowerUnlockStatus(unlockType,HasAbility(unlockType));
        }
    }

    void OnClearSightLevelUp(StylesUnlocks unlockStyle) {

        //Clear out active status
        activated[unlockStyle] = false;
        // Unlocking also clears active and cooldown, so a newly unlocked ability is available at
        // once.
        unlocked[unlockStyle] = true;
        cooldown[unlockStyle] = false;

        //Store purchased abilities to disk
        for(int type = 0; type < (int)StylesUnlocks.MAX_STYLES; type ++){
            StylesUnlocks unlockType = (StylesUnlocks)type;
            ProgressModel.Instance.SetPowerUnlockStatus(unlockType,HasAbility(unlockType));
        }

    }




    public bool HasAbility(StylesUnlocks style){
        return unlocked[style];
    }


    public bool IsAbilityActive(StylesUnlocks style){
        return activated[style];
    }


    public bool IsAbilityCoolingOff(StylesUnlocks style){
        return cooldown[style];
    }

    public bool IsAbilityAvailable(StylesUnlocks style){
        return unlocked[style] && !activated[style] && !cooldown[style];
    }

    void OnSpecialStarted(StylesUnlocks style){
        activated[style] = true;
        cooldown[style] = false;

    }

    void OnSpecialFinishedActive(StylesUnlocks style){

        activated[style] = false;
        cooldown[style] = true;

    }

    void OnSpecialFinishedCoolDown(StylesUnlocks style){

        activated[style] = false;
        cooldown[style] = false;
    }


    public void CheatUnlockAll() {
        StartCoroutine("DelayedUnlockEach");
    }

    IEnumerator DelayedUnlockEach()
    {
        // Starts at 1, skipping the first enum value. Each unlock is posted as OnUnlockAbility, so
        // it is handled like a normal unlock, saving included. The one-second wait follows only
        // styles that were actually unlocked.
        for (int i = 1; i < (int)StylesUnlocks.MAX_STYLES; i++)
        {

            if (!Player.player.abilityUnlocks.HasAbility((StylesUnlocks)i))
            {
                Messenger<HighLevelEvents, StylesUnlocks>.postMessage(HighLevelEvents.OnUnlockAbility, (StylesUnlocks)i);
                yield return new WaitForSeconds(1.0f);
            }
        }
        yield return null;
    }



}

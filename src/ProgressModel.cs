/*
 * Persists player progress in Unity PlayerPrefs: story level, completion and survival flags, power
 * unlocks, enemy introductions, per-level best scores, dash privileges and accumulated play time.
 * Awake publishes the singleton, seeds any missing keys with defaults and marks the NONE power
 * unlocked, so later reads find a value even on a fresh install. Getters read keys directly, and
 * most setters call Save at once. Completing single player resets story progress through
 * ResetStoryMode, then marks the story complete and survival unlocked.
 */
using System;
using UnityEngine;

public class ProgressModel : MonoBehaviour {

    private const string SURVIVAL_UNLOCKED = "SURVIVAL_UNLOCKED";
    private const string SURVIVAL_PLAYED_EVER = "SURVIVAL_PLAYED_EVER";
    private const string STORY_COMPLETED = "STORY_COMPLETED";

    private const string STORY_LEVEL = "STORY_LEVEL";
    private const string TOTAL_SCORES = "TOTAL_SCORES";
    private const string BEST_SURVIVAL_SCORE = "BEST_SURVIVAL_SCORE";
    /// <summary>
    /// Prefix joined to a StylesUnlocks name to form one key per power.
    /// </summary>
    private const string POWER = "POWER-";
    private const string MOB_INTRO = "MOB-INTRO-";
    private const string COLLECTED_CLEARSIGHT = "COLLECTED_CLEARSIGHT";
    private const string DASH_PRIVILEGES = "DASH_PRIVILEGES";
    private const string PLAYER_ALIVE_TIME = "PLAYER_ALIVE_TIME";
    private const string STORY_CUMULATIVE_TIME = "STORY_CUMULATIVE_TIME";

    /// <summary>
    /// Prefixed to the upper-cased arena enum name to form each level's best-score key.
    /// </summary>
    private const string HIGH_SCORE_LEVEL = "HIGH_SCORE_LEVEL_";

    void Awake()
    {
        Instance = this;
        InitPlayerPrefs();

        // Runs after InitPlayerPrefs, so the NONE entry is forced to 1 on every launch while the
        // other powers keep their stored state.
        SetPowerUnlockStatus(StylesUnlocks.NONE, true);

        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnCompletedSinglePlayer, OnCompletedSinglePlayer);

    }
    public bool IsFirstPlayTutorial() {
        // GetInt returns 0 for a missing key, though InitPlayerPrefs has already seeded this one.
        return PlayerPrefs.GetInt(STORY_LEVEL) == 0;
    }

    public bool IsFirstPlaySurvivalMode() {
        return PlayerPrefs.GetInt(SURVIVAL_PLAYED_EVER) == 0;
    }

    public void ClearAll(){
        PlayerPrefs.DeleteAll();
    }
    
    public void ResetStoryMode(){
        // Clears every power flag, including NONE, which is turned back on just below.
        foreach (StylesUnlocks unlock in Enum.GetValues(typeof(StylesUnlocks)))
        {
            SetPowerUnlockStatus(unlock, false);
        }
        SetPowerUnlockStatus(StylesUnlocks.NONE, true);
        // Stores the tutorial as the story level and also moves the live arena there, so
        // ArenaController.Instance must exist when this runs.
        SetStoryLevel(ArenaController.ArenaNumber.TutorialLevel);
        ArenaController.Instance.GotoLevel(ArenaController.ArenaNumber.TutorialLevel);
        PlayerPrefs.SetInt(STORY_COMPLETED, 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Adds the real time elapsed since the given start stamp to the stored total; for example,
    /// stored 100, start 40 and now 55 gives 115. The argument must be a Time.realtimeSinceStartup
    /// reading.
    /// </summary>
    public void IncrementPlayerAliveTime(float _startAliveTimeTracker) {
        float prevSessionAliveTime = PlayerPrefs.GetFloat(PLAYER_ALIVE_TIME);
        PlayerPrefs.SetFloat(PLAYER_ALIVE_TIME, prevSessionAliveTime + (Time.realtimeSinceStartup - _startAliveTimeTracker));
    }

    public float GetTotalPlayerAliveTime() {
        return PlayerPrefs.GetFloat(PLAYER_ALIVE_TIME);
    }

    public void ResetPlayerAlivetime() {
        PlayerPrefs.SetFloat(PLAYER_ALIVE_TIME, 0f);
    }


    public void IncrementStoryTime(float _startStoryTimeTracker) {
        // Play time in endless mode is not counted toward story time.
        if (ArenaController.Instance.CurrentLevel != ArenaController.ArenaNumber.EndlessModeLevel) {
            float prevSessionAliveTime = PlayerPrefs.GetFloat(STORY_CUMULATIVE_TIME);
            PlayerPrefs.SetFloat(STORY_CUMULATIVE_TIME, prevSessionAliveTime + (Time.realtimeSinceStartup - _startStoryTimeTracker));
        }
    }

    public float GetTotalStoryTime() {
        return PlayerPrefs.GetFloat(STORY_CUMULATIVE_TIME);
    }

    public void ResetStoryTime() {
        PlayerPrefs.SetFloat(STORY_CUMULATIVE_TIME, 0f);
    }



    public ArenaController.ArenaNumber GetStoryLevel(){
         return (ArenaController.ArenaNumber)PlayerPrefs.GetInt(STORY_LEVEL);
    }
    
    public void SetStoryLevel(ArenaController.ArenaNumber level){
        // Endless mode is never stored as the story level, so playing survival leaves story
        // progress where it was.
        if (level != ArenaController.ArenaNumber.EndlessModeLevel){
            PlayerPrefs.SetInt(STORY_LEVEL, (int)level);   
        	PlayerPrefs.Save();
        }
    }

    public bool GetArenaScoresSubmitted(ArenaController.ArenaNumber arena){
        // The flag key is the bare arena enum name with no prefix; SetArenaScoresSubmitted sets it
        // to 1.
        return PlayerPrefs.HasKey(arena.ToString()) && PlayerPrefs.GetInt(arena.ToString()) == 1;
    }

    public int[] GetTotalScoresSubmitted(){
        // Stored as five comma-separated integers; when there is no key yet, five zeros are used.
        // Indexes 0 to 4 are read, so the stored string must hold at least five fields.
        string[] data = PlayerPrefs.HasKey(TOTAL_SCORES) ? PlayerPrefs.GetString(TOTAL_SCORES).Split(new[]{','}):new string[]{"0","0","0","0","0"};
        int[] result = new int[5];
        for(int i = 0; i < 5; i++){
            result[i] = Convert.ToInt32(data[i]);
        }
        return result;
    }
            
    public int GetBestAwardScoreForLevel(ArenaController.ArenaNumber currentLevel) {
        string keyName = HIGH_SCORE_LEVEL + currentLevel.ToString().ToUpper();

        if (PlayerPrefs.HasKey(keyName)) {
            return PlayerPrefs.GetInt(keyName);
        } else {
            return 0;
        }
    }
    public int GetScoresFromPreviousLevels(ArenaController.ArenaNumber currentLevel) {
        int result = 0;
        // Sums the stored best scores of every arena whose enum value is below currentLevel; for a
        // level with value 3, this adds levels 0, 1 and 2.
        foreach (ArenaController.ArenaNumber level in Enum.GetValues(typeof(ArenaController.ArenaNumber))){
            if ((int)level < (int)currentLevel) {
                string keyName = HIGH_SCORE_LEVEL + level.ToString().ToUpper();

                if (PlayerPrefs.HasKey(keyName)) {
                    result += PlayerPrefs.GetInt(keyName);
                }
            }
        }
        return result;
    }

    public void SetBestAwardScoreForLevel(ArenaController.ArenaNumber currentLevel, int score) {
        string keyName = HIGH_SCORE_LEVEL + currentLevel.ToString().ToUpper();

        // Writes only when the key already exists, which InitPlayerPrefs ensures for every arena;
        // the new score replaces the old one without any comparison.
        if (PlayerPrefs.HasKey(keyName)) {
            PlayerPrefs.SetInt(keyName, score);
        }
    }

    public void SetArenaScoresSubmitted(ArenaController.ArenaNumber arena, int[] data){
        PlayerPrefs.SetInt(arena.ToString(), 1);
        // data needs at least five entries; they are joined in the format GetTotalScoresSubmitted
        // parses.
        PlayerPrefs.SetString(TOTAL_SCORES, data[0] + "," + data[1] + "," + data[2] + "," + data[3] + "," + data[4]);
    }
    
    public bool GetPowerUnlockStatus(StylesUnlocks power){
        return PlayerPrefs.GetInt(POWER + power.ToString()) == 1;
    }   
    
    public void SetEnemyTypeIntroduced(MobDirector.EnemyType enemyType, bool status){
        PlayerPrefs.SetInt(MOB_INTRO + enemyType.ToString(), status ? 1 : 0);        
        PlayerPrefs.Save();
    }

    public void SetCollectedClearSight(bool status){
        PlayerPrefs.SetInt(COLLECTED_CLEARSIGHT, status ? 1 : 0);
        PlayerPrefs.Save();
    }

    public int GetNumDashPrivileges() {
        return PlayerPrefs.GetInt(DASH_PRIVILEGES);
    }

    //There will be many times that an dent may be called... maybe? so have it increment lets us make less errors with if null checks and setting it to 1 or increasing 1. it'll be increasing it each time called
    public void IncrementNumDashPrivileges() {
        PlayerPrefs.SetInt(DASH_PRIVILEGES, PlayerPrefs.GetInt(DASH_PRIVILEGES) + 1);
        PlayerPrefs.Save();
    }

    public bool GetCollectedClearSight(){
        return PlayerPrefs.GetInt(COLLECTED_CLEARSIGHT) == 1;
    }

    public bool GetEnemyTypeIntroduced(MobDirector.EnemyType enemyType){
        return PlayerPrefs.GetInt(MOB_INTRO + enemyType.ToString()) == 1;
    }   
    
    public void SetPowerUnlockStatus(StylesUnlocks power, bool status){
        PlayerPrefs.SetInt(POWER + power.ToString(),  status ? 1 : 0);        
        PlayerPrefs.Save();
    }
    
    public static ProgressModel Instance {
        get; 
        private set;
    }

    void OnCompletedSinglePlayer() {
        // Order matters: ResetStoryMode sets STORY_COMPLETED to 0, so SetStoryComplete must run
        // after it to leave the flag at 1.
        Instance.ResetStoryMode();
        SetStoryComplete();
    }

    public void SetStoryComplete() {
        PlayerPrefs.SetInt(STORY_COMPLETED, 1);
        PlayerPrefs.SetInt(SURVIVAL_UNLOCKED, 1);
        PlayerPrefs.Save();
    }

    public bool GetStoryComplete() {
        return PlayerPrefs.GetInt(STORY_COMPLETED) == 1;
    }

    public bool GetSurvivalUnlocked() {
        return PlayerPrefs.GetInt(SURVIVAL_UNLOCKED) == 1;
    }

    public void SetBestSurvivalScore(int bestScore) {
        PlayerPrefs.SetInt(BEST_SURVIVAL_SCORE, bestScore);
    }

    public int GetBestSurvivalScore() {
        return PlayerPrefs.GetInt(BEST_SURVIVAL_SCORE);
    }
    
    private void InitPlayerPrefs(){        
                
        // Each key is written only if it is missing, so existing progress survives every launch;
        // the single Save at the end persists all the defaults.
        if (!PlayerPrefs.HasKey(STORY_LEVEL)){
            PlayerPrefs.SetInt(STORY_LEVEL, 0);   
        }
        
        if (!PlayerPrefs.HasKey(STORY_COMPLETED)) {
            PlayerPrefs.SetInt(STORY_COMPLETED, 0);
        }

        if (!PlayerPrefs.HasKey(SURVIVAL_PLAYED_EVER)) {
            PlayerPrefs.SetInt(SURVIVAL_PLAYED_EVER, 0);
        }

        if (!PlayerPrefs.HasKey(SURVIVAL_UNLOCKED)) {
            PlayerPrefs.SetInt(SURVIVAL_UNLOCKED, 0);
        }

        foreach (StylesUnlocks unlock in Enum.GetValues(typeof(StylesUnlocks)))
        {
            string keyName = POWER + unlock.ToString();
            if (!PlayerPrefs.HasKey(keyName)){
                PlayerPrefs.SetInt(keyName, 0);
            }
        }
        
        foreach (MobDirector.EnemyType enemyType in Enum.GetValues(typeof(MobDirector.EnemyType)))
        {
            string keyName = MOB_INTRO + enemyType.ToString();
            if (!PlayerPrefs.HasKey(keyName)){
                PlayerPrefs.SetInt(keyName, 0);
            }
        }

        //Track if player has clearsight
        if (!PlayerPrefs.HasKey(COLLECTED_CLEARSIGHT)) {
            PlayerPrefs.SetInt(COLLECTED_CLEARSIGHT, 0);
        }

        if (!PlayerPrefs.HasKey(STORY_LEVEL)) {
            PlayerPrefs.SetInt(STORY_LEVEL, 0);   
        }

        if (!PlayerPrefs.HasKey(DASH_PRIVILEGES)) {
            PlayerPrefs.SetInt(DASH_PRIVILEGES, 0);
        }

        if (!PlayerPrefs.HasKey(PLAYER_ALIVE_TIME)) {
            PlayerPrefs.SetFloat(PLAYER_ALIVE_TIME, 0f);
        }

        if (!PlayerPrefs.HasKey(STORY_CUMULATIVE_TIME)) {
            PlayerPrefs.SetFloat(STORY_CUMULATIVE_TIME, 0f);
        }

        // Seeds a zero best score for every arena, which lets SetBestAwardScoreForLevel find its
        // key.
        foreach (ArenaController.ArenaNumber level in Enum.GetValues(typeof(ArenaController.ArenaNumber))) {
            string keyName = HIGH_SCORE_LEVEL + level.ToString().ToUpper();

            if (!PlayerPrefs.HasKey(keyName)) {
                PlayerPrefs.SetInt(keyName, 0);
            }
        }

        PlayerPrefs.Save();
    }

    internal void SetSurvivalModePlayedOnce() {
        PlayerPrefs.SetInt(SURVIVAL_PLAYED_EVER, 1);
    }
}

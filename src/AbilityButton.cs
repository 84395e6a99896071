/*
 * Drives one HUD button for the special ability tied to styleAssociated: it slides on and off
 * screen, fires the ability on touch, left click or hotKey, and shows recharge progress on an
 * AbilityBar. Buttons coordinate through Messenger events. A successful press posts
 * OnSpecialStarted, which makes this button spawn its prefab and run CoolDownActive while other
 * subscribed buttons with owned styles lock; OnSpecialFinishedActive releases them. Recharge has
 * two sources that share the bar: a timed tween at ReArmBaseRate that schedules
 * OnAbilityRefreshed, and clear sight increments that bump the bar once a particle reaches it.
 * OnShowStart must run before any events are heard, and OnReset unsubscribes them all.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AbilityButton : Button
{
    public StylesUnlocks  styleAssociated   = StylesUnlocks.NULL;
    public KeyCode        hotKey;
 
    public  tk2dTextMesh    KeyCodeText;

    /// <summary>
    /// Current charge in points. Activation needs it to equal _scoreToReArm exactly, which holds
    /// because each path that fills it assigns _scoreToReArm rather than adding up to it.
    /// </summary>
    private float rearmScore      = 0;
    /// <summary>
    /// Seconds the ability stays active. Awake overwrites it with the prefab's
    /// BaseMove.MoveDuration unless that prefab has a VerminAttackMove.
    /// </summary>
    public  float AbilityDuration = 0;

    public float       ScoreToReArm   = 500; //How many points of clear sight are needed
    public float       ReArmBaseRate  = 10;  //How many points per seconds of clear sight earned
    /// <summary>
    /// Working threshold, reset from ScoreToReArm on Awake, on reset and at each arena intro. In
    /// endless mode it doubles on each use, so 500 becomes 1000 and then 2000.
    /// </summary>
    private float      _scoreToReArm  = 500; 
 

    /// <summary>
    /// True while the button cannot fire, both before the style is owned and while another ability
    /// is active.
    /// </summary>
    private bool       _isLocked      = true;

    public GameObject          prefabToSpawnOnPlayer = null;

    public tk2dSprite          transparentButton     = null;
    public tk2dSprite          EmptyHole             = null; 
    private tk2dSprite         mainButtonSprite      = null; 

    private Camera             worldCamera           = null;  //For getting world to screen to world point for particles
    public  Camera             hudCamera             = null;  //For getting world to screen to world point for particles

    public GameObject          particles             = null;  //The particles when clear sight charges the bar
    public Transform           particleTarget        = null;   

    public AudioClip           ActivateSound         = null;
    public AudioClip           FullyRechargedSound   = null;
    public AudioClip           FinishedActivatingSound = null;
    public AudioClip           NotReadyYetSound      = null;

    private ClearsightBar      _clearSightBar        = null; //A reference to the clearsight
    internal AbilityUnlocks    abilities             { 
                                                            get
                                                            {
                                                                // Fetched from the player on first read and then
                                                                // cached, so Player.player must exist by the first
                                                                // call.
                                                                _abilities = _abilities ?? Player.player.GetComponent<AbilityUnlocks>();
                                                                return _abilities;
                                                            }
                                                     }
    private AbilityUnlocks     _abilities            = null; 
    private AbilityBar         _bar                  = null;
 
    /// <summary>
    /// Seconds a clear sight particle takes to reach the bar, which is also the delay before its
    /// points are added. Awake adds a per-style offset.
    /// </summary>
    private float              clearSightMoveDuration= .25f;  
 
    private Vector3            _localPositionAtStart = Vector3.zero;
    /// <summary>
    /// One unit below the start position, where the button waits while hidden.
    /// </summary>
    private Vector3            _hidePosition         = Vector3.zero;

    /// <summary>
    /// Gate checked by TryToActivatePower. SlideOutButtonAnim clears it, and the arena intro or the
    /// ability intro sets it again.
    /// </summary>
    private bool               _isInputAllowed       = false;
    /// <summary>
    /// True from activation until this style's finish event arrives.
    /// </summary>
    private bool               _isActive             = false;


    /// <summary>
    /// Needs a GamePlayCamera and a ClearsightBar in the scene and an AbilityBar on this object.
    /// The button starts with an empty bar and a hidden key label.
    /// </summary>
    protected override void Awake()
    {
        _scoreToReArm = ScoreToReArm;
        mainButtonSprite = GetComponent<tk2dSprite>();
        _clearSightBar = FindObjectOfType(typeof(ClearsightBar)) as ClearsightBar; 
        GamePlayCamera gameplayCam = FindObjectOfType(typeof(GamePlayCamera)) as GamePlayCamera;
        worldCamera = gameplayCam.GetComponent<Camera>();
        _bar  = GetComponent<AbilityBar>();
        _bar.SetPositionByFraction(0);
        _bar.SetTargetPositionByFraction(0);
        _isInputAllowed = false;

        _localPositionAtStart = transform.localPosition;
        _hidePosition         = _localPositionAtStart + Vector3.down;

        KeyCodeText.renderer.enabled = false;
        if(prefabToSpawnOnPlayer != null && prefabToSpawnOnPlayer.GetComponent<VerminAttackMove>() == null )
        {
            if(prefabToSpawnOnPlayer.GetComponent<BaseMove>() != null)  
            {
                AbilityDuration = prefabToSpawnOnPlayer.GetComponent<BaseMove>().MoveDuration;
            }
        }
        // Later styles fly slower. For an enum value of 3 the result is .25 + (3/6)*.5 = .5
        // seconds.
        clearSightMoveDuration += ((int)styleAssociated/6f) * .5f;
        base.Awake(); 
    }

    /// <summary>
    /// On mobile the label stays hidden whatever is asked. Elsewhere the color is always applied,
    /// and the text is rebuilt only when the label is being shown.
    /// </summary>
    private void SetKeyText(bool enabled, Color color)
    {
        if(Config.IsMobile())
        {   
            KeyCodeText.renderer.enabled = false;
        }
        else
        {
            KeyCodeText.color = color;
 
            if(enabled)
            {
                // Number keys lose their enum prefix, so Alpha1 shows as 1.
                KeyCodeText.text  = hotKey.ToString().Replace("Alpha", string.Empty);
                KeyCodeText.Commit();
            }
            KeyCodeText.renderer.enabled = enabled;
        }
    }

    /// <summary>
    /// Subscribes every handler and parks the button off screen. It must be called again after
    /// OnReset, because OnReset removes these listeners.
    /// </summary>
    internal void OnShowStart(bool animate)
    {
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnPauseQuitGame, OnPauseQuitGame);
 
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro);
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements, OnReset);

        Messenger<ScoreEvents, ClearSightIncrement>.addListener(ScoreEvents.OnClearSightIncrement, OnClearSightIncrement);

        Messenger<HighLevelEvents, StylesUnlocks>.addListener(HighLevelEvents.OnUnlockAbility, OnUnlockAbility);
        Messenger<HighLevelEvents, StylesUnlocks>.addListener(HighLevelEvents.OnAbilityIntroComplete, OnAbilityIntroComplete);
        Messenger<CombatEvents, StylesUnlocks>.addListener(CombatEvents.OnSpecialStarted, OnSpecialStarted);
        Messenger<CombatEvents, StylesUnlocks>.addListener(CombatEvents.OnSpecialFinishedActive, OnSpecialFinished);
        Messenger<CombatEvents, StylesUnlocks>.addListener(CombatEvents.OnSpecialEarnedRefresh,  OnSpecialEarnedRefresh);
 
        HideOffScreen();
    }

    /// <summary>
    /// Handler for OnClearGameplayElements. It restores the threshold and cancels pending
    /// coroutines and the scheduled refresh and slide callbacks so none fire later. It then slides
    /// out, clears the clear sight bar for the wave's unlock, and drops every listener, including
    /// its own.
    /// </summary>
    private void OnReset()
    {   
        _scoreToReArm = ScoreToReArm;

        StopAllCoroutines();
        InvokeManager.Remove(OnAbilityRefreshed); 
        
        InvokeManager.Remove(DelayedSlideIn);
        InvokeManager.Remove(DelayedSlideOut);  
        _isActive = false;

        SlideOutButtonAnim();
        // Only the button for the current wave's unlock handles the clear sight bar. It hides the
        // bar if the ability is already owned, and otherwise slides the bar out along with this
        // button.
        if(styleAssociated == MobDirector.GetCurrentWave().GetUnlock())
        {
            if( Player.player.abilityUnlocks.HasAbility( styleAssociated ))
            {
                _clearSightBar.HideClearsight(); 
            }
            else
            {
                _clearSightBar.SlideOutClearSight(this);
            }
        }

        Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnPauseQuitGame, OnPauseQuitGame);
        Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnClearGameplayElements, OnReset);

        Messenger<ScoreEvents, ClearSightIncrement>.removeListener(ScoreEvents.OnClearSightIncrement, OnClearSightIncrement);

        Messenger<HighLevelEvents, StylesUnlocks>.removeListener(HighLevelEvents.OnUnlockAbility, OnUnlockAbility);
        Messenger<HighLevelEvents, StylesUnlocks>.removeListener(HighLevelEvents.OnAbilityIntroComplete, OnAbilityIntroComplete);
        Messenger<CombatEvents, StylesUnlocks>.removeListener(CombatEvents.OnSpecialStarted, OnSpecialStarted);
        Messenger<CombatEvents, StylesUnlocks>.removeListener(CombatEvents.OnSpecialFinishedActive, OnSpecialFinished);
        Messenger<CombatEvents, StylesUnlocks>.removeListener(CombatEvents.OnSpecialEarnedRefresh,  OnSpecialEarnedRefresh);
        Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro);
    }

    /// <summary>
    /// While time is stopped, only the base button handles the press. Otherwise a touch or the left
    /// mouse button first tries to fire the power.
    /// </summary>
    internal override void OnInputDown(InputVO e)
    {       
        if(Time.timeScale == 0)
        {
            base.OnInputDown(e);
            return; 
        }

        if(e.IsTouch() || (e.IsMouse() && e.inputID == InputVO.InputID.Mouse0))
        {
            TryToActivatePower();
        }
        base.OnInputDown(e);
    }

    /// <summary>
    /// Each KeyDown GUI event that matches hotKey makes one activation attempt.
    /// </summary>
    private void OnGUI() //Ugh input.GetKeyDown constantly returns true for 5 frames.
    {
        Event eventOnFrames = Event.current;
        if(eventOnFrames.isKey && 
            eventOnFrames.type == EventType.KeyDown &&
            eventOnFrames.keyCode == hotKey)
        {
            TryToActivatePower();
        }
    }

    /// <summary>
    /// Fires only when input is allowed, the game is unpaused, the player is alive, neither this
    /// button nor its style is active, the style is owned, the charge is full and the button is
    /// unlocked. Success only posts OnSpecialStarted, and the listeners do the work. Any failure
    /// plays NotReadyYetSound when one is set, plus a squash if the button is visible and the
    /// player is alive.
    /// </summary>
    private void TryToActivatePower()
    {
        if(!_isInputAllowed || MainGameScene.paused)
        {
            return;
        }     

        if( !Player.player.IsDead()  && //You aren't dead yet
            !_isActive && //It is not active
            !IsSyleActive() && //No other power is active
            IsStyleUnlocked() && //I am unlocked
            rearmScore == _scoreToReArm && //The rearm score is maxed
            !_isLocked)
        {
            Messenger<CombatEvents, StylesUnlocks>.postMessage(CombatEvents.OnSpecialStarted, styleAssociated);
            gameObject.ScaleFrom(Vector3.one * .8f, .25f, 0);   
        }
        else
        {
            if(mainButtonSprite.renderer.enabled && !Player.player.IsDead())
            {
                gameObject.ScaleFrom(Vector3.one * .8f, .25f, 0);  
            }
            if(NotReadyYetSound != null)
            {
                SoundEffects.Instance.PlayFX(NotReadyYetSound);   
            }
        }
    }
 
    /// <summary>
    /// Sets the button up for a new arena. The tutorial hides it. An owned style arrives fully
    /// charged and usable. An unowned style slides in as an empty outline only when it is the
    /// current wave's unlock, and it stays locked in either case.
    /// </summary>
    private void OnEndArenaIntro()
    {
        _scoreToReArm = ScoreToReArm;         
        StopAllCoroutines();
        if(ArenaController.Instance.CurrentLevel == ArenaController.ArenaNumber.TutorialLevel)
        {            
            HideOffScreen(); 
        }
        else
        {
            if(IsStyleUnlocked())
            { 
                 
                BecomeUnlockedAndAlreadyCharged();
    
                _isInputAllowed = true;
                _isLocked = false;

                SlideInButtonAnim();
            }
            else //If you don't have the ability set, you need to keep track of the score to re-arm
            { 
                if(styleAssociated == MobDirector.GetCurrentWave().GetUnlock())
                {
                    SlideInButtonAnim();
                    EmptyHole.renderer.enabled = false; 
                    mainButtonSprite.renderer.enabled = false;  
                    transparentButton.renderer.enabled = true;  
                    _bar.MaskObject.renderer.enabled = false;
                }
                else
                {
                    HideOffScreen();
                }
                _isLocked = true; 
            } 

            // For the wave's unlock, the clear sight bar is shown to charge toward the ability if
            // it is not yet owned, and hidden otherwise.
            if( styleAssociated == MobDirector.GetCurrentWave().GetUnlock())
            {                             
                if(!Player.player.abilityUnlocks.HasAbility( styleAssociated ))
                {
                    _clearSightBar.ShowForAbility(this);
                }
                else
                {
                    _clearSightBar.HideClearsight(); 
                }
            }
        }                  
    }

    /// <summary>
    /// Slides out and clears the clear sight bar as OnReset does, but keeps listeners, coroutines
    /// and scheduled callbacks.
    /// </summary>
    private void OnPauseQuitGame()
    {
        SlideOutButtonAnim();
        if(styleAssociated == MobDirector.GetCurrentWave().GetUnlock())
        {
            if( Player.player.abilityUnlocks.HasAbility( styleAssociated ))
            {
                _clearSightBar.HideClearsight(); 
            }
            else
            {
                _clearSightBar.SlideOutClearSight(this);
            }
        }
    }
 
    /// <summary>
    /// Called first by CoolDownActive. It empties the charge, shows the button as spent with a grey
    /// key, and drains the bar from full over AbilityDuration.
    /// </summary>
    private void OnAbilityBecomeActive()
    {
        if(ArenaController.Instance.CurrentLevel == ArenaController.ArenaNumber.EndlessModeLevel)
        {
            _scoreToReArm += _scoreToReArm;  //Harder to re-arm each time the button is used in endless mode
        }        
        transform.localPosition = _localPositionAtStart;
        transform.rotation      = Quaternion.identity;

        rearmScore = 0;

        if(ActivateSound != null)
        {
            SoundEffects.Instance.PlayFX(ActivateSound);  
        }         
        
        transform.localScale = Vector3.one;
        gameObject.PunchScale(Vector3.one * 1.5f, .25f, 0);

        _isActive = true;
 
        EmptyHole.renderer.enabled = true;
        transparentButton.renderer.enabled = true;
        mainButtonSprite.color = mainButtonSprite.color.Transparency(1);
        SetKeyText( true, Color.gray); 

        _bar.SetPositionByFraction(1);
        _bar.TweenTo( 0, AbilityDuration);
    }

    /// <summary>
    /// Places the bar at rearmScore/_scoreToReArm and restarts timed recharge from there. From 0,
    /// with 500 points at 10 per second, a full refill takes 50 s.
    /// </summary>
    private void OnAbilityFinishedActive()
    {
        if(FinishedActivatingSound != null)
        {
            SoundEffects.Instance.PlayFX(FinishedActivatingSound);  
        }
        _isActive = false;

        mainButtonSprite.renderer.enabled = true;
        mainButtonSprite.color = mainButtonSprite.color.Transparency(1f);
        transparentButton.renderer.enabled = true;
        EmptyHole.renderer.enabled  = false;
        _bar.MaskObject.renderer.enabled = true;

        _bar.SetPositionByFraction(rearmScore/_scoreToReArm);      
        _bar.SetTargetPositionByFraction(rearmScore/_scoreToReArm); 

        StartRechargingFromCurrentValue();
    }

    /// <summary>
    /// Marks the charge full. Visuals are restored only while unlocked, so a locked button stays
    /// dim but is already full when the other power ends. It removes itself from InvokeManager
    /// whether the timer or OnSpecialEarnedRefresh called it.
    /// </summary>
    private void OnAbilityRefreshed()
    {        
        rearmScore = _scoreToReArm;
        if(!_isLocked)
        {
            _isActive = false;
            EmptyHole.renderer.enabled = false; 
            
            mainButtonSprite.renderer.enabled = true;
            mainButtonSprite.color = mainButtonSprite.color.Transparency(1f);
            collider.enabled = true;
            transparentButton.renderer.enabled = true;
            
            SetKeyText(true , Color.white);

            transform.localPosition = _localPositionAtStart;
            transform.rotation      = Quaternion.identity;
            transform.localScale    = Vector3.one;

            gameObject.PunchScale(Vector3.one.FlatZ() * .5f, .75f, 0);
            _bar.SetPositionByFraction(1);
            _bar.SetTargetPositionByFraction(1); 
        }
        InvokeManager.Remove(OnAbilityRefreshed);
    }

    /// <summary>
    /// State used while another ability is active. Clicks are disabled and the empty hole and
    /// transparent button show at .8 scale. The charge and any scheduled refresh are left as they
    /// are.
    /// </summary>
    private void BecomeLocked()
    {
        _isLocked = true;
        collider.enabled = false;
        mainButtonSprite.renderer.enabled = false;
        transparentButton.renderer.enabled = true;
        EmptyHole.renderer.enabled = true;
        _bar.MaskObject.renderer.enabled = true;
        mainButtonSprite.color = transparentButton.color;

        transform.localScale = Vector3.one * .8f;
        transform.localPosition = _localPositionAtStart;
        transform.rotation      = Quaternion.identity;
        SetKeyText( true, Color.gray);
    }

    /// <summary>
    /// Full, clickable state with a white key. It is used at arena start, after the ability intro,
    /// and when another power ends while this one is full.
    /// </summary>
    private void BecomeUnlockedAndAlreadyCharged()
    {
        _isLocked = false;        
        rearmScore = _scoreToReArm;
        collider.enabled = true;
        mainButtonSprite.renderer.enabled = true;
        transparentButton.renderer.enabled = false;
        mainButtonSprite.color = transparentButton.color.Transparency(1);
        transform.localScale = Vector3.one;
        transform.localPosition = _localPositionAtStart;
        transform.rotation      = Quaternion.identity;
        EmptyHole.renderer.enabled = false;
        _bar.MaskObject.renderer.enabled = true;

        _bar.SetPositionByFraction(1);
        _bar.SetTargetPositionByFraction(1);

        SetKeyText( true, Color.white);
    }

    /// <summary>
    /// Clickable but still recharging. It resumes the timed tween from the bar's present fraction
    /// and shows a grey key.
    /// </summary>
    private void BecomeUnlockedContinueCharging()
    {
        _isLocked = false;
        collider.enabled = true;
        mainButtonSprite.renderer.enabled = true;
        transparentButton.renderer.enabled = true;
        mainButtonSprite.color = transparentButton.color.Transparency(1);
        EmptyHole.renderer.enabled = false;
        _bar.MaskObject.renderer.enabled = true;

        StartRechargingFromCurrentValue();

        transform.localScale = Vector3.one;
        transform.localPosition = _localPositionAtStart;
        transform.rotation      = Quaternion.identity;
        SetKeyText( true, Color.gray); 
    }

    /// <summary>
    /// Snaps below the start position, disables clicks and sprites, and empties the bar.
    /// </summary>
    public void HideOffScreen()
    {
        transform.localPosition = _hidePosition;
        collider.enabled = false;
        mainButtonSprite.renderer.enabled = false;
        transparentButton.renderer.enabled = false;
        
        EmptyHole.renderer.enabled = false;
        EmptyHole.color = Color.white.Transparency(.5f);
        _bar.MaskObject.renderer.enabled = true;

        _bar.SetPositionByFraction(0);
        _bar.SetTargetPositionByFraction(0);
        SetKeyText( true, Color.gray);
    }

    /// <summary>
    /// Starts from hidden and slides in after a delay that staggers buttons by style. Enum value 1
    /// waits 0 s and value 4 waits .5 s.
    /// </summary>
    private void SlideInButtonAnim()
    {
        transform.localPosition = _hidePosition;
        float delay             = ((int)styleAssociated - 1) / 6f  ; /*Layer 0,1,2,3,4,5,6 - StylesUnlocks NULL - Favoites Ascending*/
        InvokeManager.Add(DelayedSlideIn, delay); 
    }

    /// <summary>
    /// The tween ignores time scale, so it plays while the game is paused. The bar fills from 0 to
    /// 1 over 1.5 s alongside it.
    /// </summary>
    private void DelayedSlideIn()
    {
        iTween.MoveTo(gameObject, iTween.Hash(
                    "time", .5f, 
                    "delay", 0f,
                    "isLocal", true,
                    "position", _localPositionAtStart,
                    "easeType", iTween.EaseType.easeOutBack,
                    "ignoretimescale", true)); 
        _bar.SetPositionByFraction(0);
        _bar.TweenTo(1, 1.5f);

    }

    /// <summary>
    /// Blocks input at once, then slides out after the same per-style stagger as the slide in.
    /// </summary>
    private void SlideOutButtonAnim()
    {
        _isInputAllowed = false;

        float delay = ((int)styleAssociated - 1) / 6f ;                                   /*Layer 0,1,2,3,4,5,6 - StylesUnlocks NULL - Favoites Ascending*/
        InvokeManager.Add(DelayedSlideOut, delay); 
    }

    private void DelayedSlideOut()
    {
        iTween.MoveTo(gameObject, iTween.Hash(
                    "time", .5f, 
                    "delay", 0f,
                    "isLocal", true,
                    "position", _hidePosition,
                    "easeType", iTween.EaseType.easeInBack)); 
    }

    private void OnUnlockAbility(StylesUnlocks style)
    {
        if(style == styleAssociated)
        {             
            gameObject.ShakePosition(Vector3.one * .0675f, .25f, 0);
        }

    }
 
    /// <summary>
    /// When this style's intro ends, it allows input, marks the charge full and shows the empty
    /// hole. It then stops the object's tweens so a slide cannot fight the snap in ButtonPunch.
    /// </summary>
    private void OnAbilityIntroComplete(StylesUnlocks style)
    {
        if(style == styleAssociated)
        {      
            _isInputAllowed = true;
            rearmScore = _scoreToReArm;
 
            _isActive = false;
            mainButtonSprite.renderer.enabled   = false;  
            transparentButton.renderer.enabled  = true;
            EmptyHole.renderer.enabled          = true;
            EmptyHole.color = Color.white.Transparency(.5f);
             
            iTween.Stop(gameObject);
            // Started by name, so StopAllCoroutines in OnReset or OnEndArenaIntro cancels it.
            StartCoroutine("ButtonPunch", .25f); 
        }
    }
    
    /// <summary>
    /// Waits for the end of the frame plus the delay, then snaps to the start pose and makes the
    /// button fully charged. It also hides the clear sight bar and plays the docked sound with a
    /// scale punch.
    /// </summary>
    private IEnumerator ButtonPunch(float delay)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(delay);

        transform.localPosition = _localPositionAtStart;
        transform.rotation = Quaternion.identity;
        collider.enabled = true;

        mainButtonSprite.renderer.enabled = true; 
        transparentButton.renderer.enabled = false; 
         
        EmptyHole.renderer.enabled = false; 
        EmptyHole.color = Color.white.Transparency(.5f);
        
        gameObject.SetActiveRecursively( true );
        BecomeUnlockedAndAlreadyCharged();

        _bar.SetPositionByFraction(1);
        _bar.SetTargetPositionByFraction(1);
        SetKeyText( true, Color.white);
        _clearSightBar.HideClearsight(); 

        transform.localScale = Vector3.one;
        gameObject.PunchScale(Vector3.one * 1, 1, 0);
        SoundEffects.Instance.PlayFX(SoundEffects.Instance.clearsightDocked);
    }

    /// <summary>
    /// Each subscribed button hears every start. The owner spawns its prefab at the player's
    /// position, passed through FlatY, and runs the cooldown. Other buttons lock if their style is
    /// owned.
    /// </summary>
    private void OnSpecialStarted(StylesUnlocks style)
    {
        if(style == styleAssociated)
        {
            if(prefabToSpawnOnPlayer != null)
            {                
                ObjectPoolManager.createPooled(prefabToSpawnOnPlayer.gameObject, Player.player.transform.position.FlatY(), Player.player.transform.rotation);  
            }
            StartCoroutine("CoolDownActive");
        }
        else
        {
            OnOtherPowerActivated();
        }
    }

    private void OnOtherPowerActivated()
    {
        if(IsStyleUnlocked())
        {
            BecomeLocked();
        }
    }

    /// <summary>
    /// Unowned styles are left untouched. Owned ones come back full, or resume recharging if their
    /// charge is below the threshold.
    /// </summary>
    private void OnOtherPowerFinishedActivation()
    {
        if(IsStyleUnlocked())
        {
            if(rearmScore >= _scoreToReArm)
            {
                BecomeUnlockedAndAlreadyCharged();
            }
            else
            {
                BecomeUnlockedContinueCharging();
            }
        }
    }

    private void OnSpecialFinished(StylesUnlocks style)
    {
        if(styleAssociated == style)
        {
            OnAbilityFinishedActive();
        }
        else
        {
            OnOtherPowerFinishedActivation();
        }
    }

    /// <summary>
    /// Only the matching unlocked button refreshes. A locked one ignores this event and keeps the
    /// charge that BumpUpBarCharge set.
    /// </summary>
    private void OnSpecialEarnedRefresh(StylesUnlocks style)
    {
        if(styleAssociated == style && !_isLocked)
        {
            if(FullyRechargedSound)
            {  
                // Pitch rises with the enum value: value 3 gives .5 + 1.25 * .5 = 1.125.
                float pitch = Mathf.Lerp(.5f, 1.75f, (int)style/6f); //Number of unlocks / number of enums
                So.und.playSound(FullyRechargedSound, AudioRolloffMode.Linear, 1,pitch);
            }
            OnAbilityRefreshed();
        }
    }

    /// <summary>
    /// Sets the bar each frame to the remaining fraction, so 1 s into a 4 s ability gives .75. It
    /// then posts the finish event that unlocks the other buttons. With AbilityDuration 0 the loop
    /// is skipped and it finishes at once.
    /// </summary>
    private IEnumerator CoolDownActive()
    { 
        OnAbilityBecomeActive();
        float startTime = Time.time; 
        float endTime   = Time.time + AbilityDuration;
        while (Time.time < endTime)
        {
            float fraction = (endTime - Time.time) / (endTime - startTime); 
            _bar.SetPositionByFraction(fraction);
            yield return null;
        }
        Messenger<CombatEvents, StylesUnlocks>.postMessage(CombatEvents.OnSpecialFinishedActive, styleAssociated);
        yield return null;
    }

    internal bool IsStyleUnlocked()
    {
        return abilities.HasAbility(styleAssociated);
    }

    internal bool IsSyleActive() 
    {
        return abilities.IsAbilityActive(styleAssociated);
    }

    /// <summary>
    /// Unowned styles earn nothing. Clear sight of this button's own style is multiplied by the
    /// player's chain plus one, so 20 points on a chain of 2 add 60. Other styles add the amount
    /// unchanged.
    /// </summary>
    private void OnClearSightIncrement(ClearSightIncrement clearSightInc)
    {
        if(!IsStyleUnlocked())
        {
            return;
        }         
        if(styleAssociated == clearSightInc.styleOfClearSight )
        {
            AddToRecharge(clearSightInc, Player.player.GetCurrentChain() + 1);
        }
        else
        { 
            AddToRecharge(clearSightInc, 1);
        }         
    }

    /// <summary>
    /// The particle and the delayed charge are both skipped once rearmScore has reached the
    /// threshold.
    /// </summary>
    private void AddToRecharge(ClearSightIncrement clearSightInc, float modifier)
    {
        if(rearmScore < _scoreToReArm)
        {
            DoClearSightParticleAnimation(clearSightInc );
            StartCoroutine("BumpUpBarCharge", clearSightInc.AmountEarned * modifier);            
        }
 
    }

    /// <summary>
    /// Runs after the particle lands. Timed recharge only moves the bar, so rearmScore is re-read
    /// from it first: bar .5 of 500 gives 250, plus 100 makes 350, which puts the bar at .7.
    /// Reaching the threshold clamps the score and posts OnSpecialEarnedRefresh unless the ability
    /// is active. An unlocked, idle button then restarts its timer from the new fraction.
    /// </summary>
    private IEnumerator BumpUpBarCharge(float bumpUpScore)
    {
        yield return new WaitForSeconds(clearSightMoveDuration);
        rearmScore = GetCurrentRearmValueDueToBar(); 
        rearmScore += bumpUpScore; 

        if(rearmScore >= _scoreToReArm)
        {            
            rearmScore = _scoreToReArm;
            
            if(!_isActive)
            {  
                Messenger<CombatEvents, StylesUnlocks>.postMessage(CombatEvents.OnSpecialEarnedRefresh, styleAssociated);  
            }
        }

        if(!_isActive)
        {
          _bar.SetPositionByFraction(rearmScore/_scoreToReArm);         
        }

        if(!_isLocked && !_isActive)
        {
            StartRechargingFromCurrentValue();
        }
    }

    /// <summary>
    /// Time left is the full refill time times the unfilled part: with 500 points at 10 per second
    /// and the bar at .4, 50 * .6 = 30 s. A rate of 0 cancels the pending refresh and stops timed
    /// recharge. The old schedule is removed before the new one is added, so only one refresh is
    /// pending.
    /// </summary>
    private void StartRechargingFromCurrentValue()
    {
        if(ReArmBaseRate == 0)
        {
            InvokeManager.Remove(OnAbilityRefreshed);
            return;
        }

        float currentFrac =_bar.GetCurrentFrac(); 
        float targetTime  = (_scoreToReArm / ReArmBaseRate) * (1 - currentFrac);
        _bar.SetPositionByFraction(currentFrac);
        // A full bar gives 0 s, so there is no tween, but the refresh is still scheduled with no
        // delay.
        if(targetTime != 0)
        {
            _bar.TweenTo(1, targetTime); 
        }
        InvokeManager.Remove(OnAbilityRefreshed);
        InvokeManager.Add(OnAbilityRefreshed, targetTime);
    } 
    
    /// <summary>
    /// Maps the earn position and direction from the gameplay camera into HUD world space through
    /// screen coordinates. It then flies a trail particle through those two points to
    /// particleTarget, with each point passed through FlatZ and moved one unit along forward. Clear
    /// sight of this button's own style gets a trail twice as wide.
    /// </summary>
    private void DoClearSightParticleAnimation(ClearSightIncrement clearSightInc)
    {
        Vector3 clearSightStartingPos = hudCamera.ScreenToWorldPoint(worldCamera.WorldToScreenPoint(clearSightInc.earnedAtPosition)).FlatZ();
        Vector3 clearSightStartingDir = hudCamera.ScreenToWorldPoint(worldCamera.WorldToScreenPoint(clearSightInc.earnedAtDirection)).FlatZ();

        Vector3[] path = new Vector3[] {    clearSightStartingPos + Vector3.forward,
                                            clearSightStartingDir + Vector3.forward,
                                            particleTarget.position.FlatZ() + Vector3.forward,
                                        };

        GameObject particle = Instantiate(particles.gameObject, clearSightStartingPos + Vector3.forward, Quaternion.identity) as GameObject;        
        particle.GetComponent<TrailRenderer>().startWidth   = clearSightInc.styleOfClearSight == styleAssociated ?  2 * particles.GetComponent<TrailRenderer>().startWidth : particles.GetComponent<TrailRenderer>().startWidth ;  
        particle.gameObject.layer                           = LayerMask.NameToLayer("UI"); 
        particle.gameObject.MoveTo( path, clearSightMoveDuration, 0, EaseType.easeOutCubic);

        transform.localPosition = _localPositionAtStart;
        transform.rotation      = Quaternion.identity;
        transform.localScale    = Vector3.one;
        // The punch is delayed to .8 of the flight, for example .4 s for a .5 s flight, so it
        // lands as the particle arrives.
        gameObject.PunchScale(Vector3.one.FlatZ() * .5f, .75f, clearSightMoveDuration*.8f); 

        // The particle lives for the flight plus the trail's lifetime, so the trail can fade
        // before it is destroyed.
        Destroy(particle.gameObject, clearSightMoveDuration + particles.GetComponent<TrailRenderer>().time); 
    }

    /// <summary>
    /// Turns the bar position into points, so .3 of 500 gives 150.
    /// </summary>
    private float GetCurrentRearmValueDueToBar()
    {
        float barFrac = _bar.GetCurrentFrac();
        return barFrac * _scoreToReArm;
    }

}

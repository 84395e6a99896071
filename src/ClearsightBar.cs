/*
 * Manages the clearsight charge bar built on TweenBar. Score changes tween the bar toward the
 * player's current clearsight fraction. Each clearsight pickup spawns a particle that flies from
 * the pickup's screen spot to the bar, followed by a scale punch. Unlock and ability-intro events
 * swap or hide the empty and full sprite animations, and arena intros reset the bar. The bar
 * slides into view or out of view at the x of an ability button, after a delay set by that
 * button's style. Every slide uses _positionAtStart and _hidePosition, one unit lower, as its two
 * resting heights.
 */
using UnityEngine;
using System.Collections;

public class ClearsightBar : TweenBar
{
    public float clearSightMoveDuration = 2f;
    private Camera worldCamera;
    public Camera hudCamera;
    public GameObject particles;
    public Transform particleTarget;
    public tk2dAnimatedSprite emptyAnim;
    public tk2dAnimatedSprite fullAnim;

    Vector3 _positionAtStart;
    Vector3 _hidePosition;
	
    Vector3 currentAbilityPosition;

	void Awake()
	{        
        Messenger<ScoreEvents, int>.addListener(ScoreEvents.OnScoreIncremented, OnScoreIncremented );
        Messenger<ScoreEvents, ClearSightIncrement>.addListener(ScoreEvents.OnClearSightIncrement, OnClearSightIncrement);
        Messenger<HighLevelEvents, StylesUnlocks>.addListener(HighLevelEvents.OnUnlockAbility, OnClearSightLevelUp);
        Messenger<HighLevelEvents, StylesUnlocks>.addListener(HighLevelEvents.OnAbilityIntroComplete, OnAbilityIntroComplete); 
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnBeginArenaIntro, OnBeginArenaIntro);

		_positionAtStart = transform.position;
		// The hidden spot is one world unit below where the bar was placed in the scene.
		_hidePosition = _positionAtStart + Vector3.down;
		
		// Starts hidden; the arena intro or ShowForAbility bring it back.
		HideClearsight();
	}
	
	protected override void Start () 
	{
        GamePlayCamera cam = FindObjectOfType(typeof(GamePlayCamera)) as GamePlayCamera;
        // Looked up at Start because pickups report world positions that must be projected through
        // this camera.
        worldCamera = cam.GetComponent<Camera>();
		base.Start();
	}
	
	void OnClearSightIncrement(ClearSightIncrement clearSightInc)
	{
        // No particle in endless mode, or once the current wave's unlock is already owned.
        if (ArenaController.Instance.CurrentLevel == ArenaController.ArenaNumber.EndlessModeLevel || Player.player.abilityUnlocks.HasAbility(MobDirector.GetCurrentWave().GetUnlock()))
            return;

        if (!enabled)
            return;

        // Maps a world point into the HUD camera's world space via screen coordinates, so the
        // particle appears over the spot where it was earned.
        Vector3 startPosition = hudCamera.ScreenToWorldPoint(worldCamera.WorldToScreenPoint(clearSightInc.earnedAtPosition)).FlatZ();
        Vector3 startDirection = hudCamera.ScreenToWorldPoint(worldCamera.WorldToScreenPoint(clearSightInc.earnedAtDirection)).FlatZ();
        

        // Three waypoints: pickup spot, direction point, then particleTarget, each moved one unit
        // forward.
        Vector3[] path = new Vector3[3];
        path[0] = startPosition + Vector3.forward;
        path[1] = startDirection + Vector3.forward;
        path[2] = particleTarget.position.FlatZ() + Vector3.forward;


        GameObject tempParticle = Instantiate(particles.gameObject, startPosition + Vector3.forward, Quaternion.identity) as GameObject;        
        tempParticle.gameObject.layer = LayerMask.NameToLayer("UI");
        tempParticle.gameObject.MoveTo(path, clearSightMoveDuration, 0, EaseType.easeOutCubic);
        // Restarting means rapid pickups give a single punch, timed from the latest one.
        StopCoroutine("PunchClearSightAfter");
        StartCoroutine("PunchClearSightAfter");
	}

    IEnumerator PunchClearSightAfter()
    {
        // With the default 2 s flight this waits 1.5 s, while the particle is still near the end
        // of its path.
        yield return new WaitForSeconds(clearSightMoveDuration * 0.75f);

        transform.localScale = Vector3.one;
        iTween.Stop(gameObject);
        yield return new WaitForEndOfFrame();
        gameObject.PunchScale(Vector3.one.FlatZ() * 0.75f, 0, clearSightMoveDuration * 0.8f);
    }
	
	void OnScoreIncremented(int scoreIncrease)
	{
        TweenBarToValue(Player.player.score.GetCurrentClearSightFraction());
	}	

	void OnClearSightLevelUp(StylesUnlocks currentLevel)
	{
        emptyAnim.Stop();
        // An unlock swaps the empty animation for the full one, then hides the bar at once.
        emptyAnim.renderer.enabled = false;
        fullAnim.Play();
        fullAnim.renderer.enabled = true;

        iTween.Stop(gameObject);
        HideClearsight();
	}

    IEnumerator LevelUpAnim()
    {
        yield return new WaitForEndOfFrame();        
        StartCoroutine("LevelUpAnim");
        gameObject.ShakePosition(Vector3.one.FlatZ() * 0.05f, 0.25f, 0);
        gameObject.PunchScale(Vector3.one.FlatZ() * 1.5f, 0.5f);
        barValue = 1;
        UpdateBarValue();
    }
	
	internal void OnAbilityIntroComplete(StylesUnlocks style)
	{             
		iTween.Stop(gameObject);
        emptyAnim.Stop();
        emptyAnim.renderer.enabled = false;
        fullAnim.Stop();
        fullAnim.renderer.enabled = false;

		barValue = 0;
		UpdateBarValue();

		HideClearsight();
	}

	void OnBeginArenaIntro()
	{
		// Endless mode keeps the bar empty with both animations off. Other arenas reactivate the
		// whole hierarchy and play the empty animation.
		if(ArenaController.Instance.CurrentLevel == ArenaController.ArenaNumber.EndlessModeLevel)
		{
			barValue = 0;
			UpdateBarValue();
            emptyAnim.Stop();
            emptyAnim.renderer.enabled = false;
            fullAnim.Stop();
            fullAnim.renderer.enabled = false;
		}
		else
		{
			gameObject.SetActiveRecursively(true);
			emptyAnim.renderer.enabled = true;
            emptyAnim.Play();
            fullAnim.Stop();
            fullAnim.renderer.enabled = false;
			barValue = 0;
			UpdateBarValue();
		}
	}

    internal void ShowForAbility(AbilityButton button)
    {

        currentAbilityPosition = button.transform.position;
        // Stagger by style: value 1 slides at once, 2 after 1/6 s, and 4 after 0.5 s; the integer
        // subtraction happens before the float division.
        float startDelay = ((int)button.styleAssociated - 1) / 6.0f;
        InvokeManager.Add(DelayedSlideIn, startDelay);
    }

    /// <summary>
    /// Snaps to the hidden height at the button's x, then eases up to the starting height at that x
    /// over 0.5 s.
    /// </summary>
    void DelayedSlideIn()
    {
        // Only update X position
        transform.position = _hidePosition.FlatX() + currentAbilityPosition.x * Vector3.right; 

        // use this to calculate ending point
        Vector3 visiblePos = _positionAtStart.FlatX() + currentAbilityPosition.x * Vector3.right; 
        iTween.MoveTo(gameObject, iTween.Hash(
            "time", 0.5f,
            "delay", 0f,
            "isLocal", false,
            "position", visiblePos,
            "easeType", iTween.EaseType.easeOutBack
            ));
    }

	/// <summary>
	/// Instant hide with no tween: empties the bar, stops both sprites and jumps to _hidePosition,
	/// including its original x.
	/// </summary>
	internal void HideClearsight()
	{
        barValue = 0;
        UpdateBarValue();
        emptyAnim.Stop();
        emptyAnim.renderer.enabled = false;
        fullAnim.Stop();
        fullAnim.renderer.enabled = false;
		transform.position = _hidePosition;
	}
	internal void OnHideStart(bool animate)
	{
		// The animated hide only moves the bar; its value and sprites stay as they are.
		if(animate)
		{
			iTween.MoveTo(gameObject, iTween.Hash(
				"time", 0.5f,
				"delay", 0f,
				"isLocal", false,
				"position", _hidePosition,
				"easeType", iTween.EaseType.easeInQuad
				));
		}
		else
		{
			HideClearsight();
		}
	}

    public void SlideOutClearSight(AbilityButton button)
    {
        currentAbilityPosition = button.transform.position;
        float startDelay = ((int)button.styleAssociated - 1) / 6.0f;
        InvokeManager.Add(DelayedSlideOut, startDelay);
    }


    /// <summary>
    /// Mirror of DelayedSlideIn. It keeps the current height, shifts x to the button, then eases
    /// down to the hidden height.
    /// </summary>
    void DelayedSlideOut()
    {
        // Only update X position
        transform.position = transform.position.FlatX() + currentAbilityPosition.x * Vector3.right;

        // use this to calculate ending point
        Vector3 visiblePos = _hidePosition.FlatX() + currentAbilityPosition.x * Vector3.right;
        iTween.MoveTo(gameObject, iTween.Hash(
            "time", 0.5f,
            "delay", 0f,
            "isLocal", false,
            "position", visiblePos,
            "easeType", iTween.EaseType.easeInBack
            ));
    }


	
}

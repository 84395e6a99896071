/*
 * Drives the gameplay camera. While the component is enabled, FixedUpdate eases the camera toward
 * a follow position and look rotation around the player every physics step. The private state
 * field decides whether that follow runs at normal speed, at half speed, or not at all. Messenger
 * events switch that state and the enabled flag across the arena intro and outro, and they start
 * coroutines that take over the camera for short shots: new enemy types, player hits, killing
 * blows, pickups and specials. Each of those shots sets Idle and later hands control back by
 * setting Gameplay. A hidden helper object is shaken on hits, and LateUpdate copies its position
 * into the local position of the two extra cameras, so shakes never fight the follow.
 */
using UnityEngine;
using System.Collections;

public class GamePlayCamera : MonoBehaviour {
    public Transform TargetGameplayPos;
    private Vector3 cameraOffsetAtStart;
	private Vector3 cameraOffsetAtStartSmallScreen;
	private ArenaController arenaController;
    /// <summary>
    /// Cached instance. Awake sets it, and the cam getter falls back to FindObjectOfType only while
    /// it is null.
    /// </summary>
    private static GamePlayCamera _cam;
    /// <summary>
    /// Defaults to Idle, the enum's first member, until OnEndArenaIntro sets Gameplay.
    /// </summary>
    CameraState state;
    public Camera charactersCamera;
    public Camera betweenBackdropAndCharactersCamera;
    /// <summary>
    /// Created in Awake and destroyed in OnDestroy. Its world position is the current shake offset
    /// that LateUpdate reads, and it sits at the origin when no shake is running.
    /// </summary>
    private GameObject fakeShakeHandle;

    public static GamePlayCamera cam
    {
        get
        {
            _cam = _cam ?? FindObjectOfType(typeof(GamePlayCamera)) as GamePlayCamera;
            return _cam;
        }
    }

    void Awake()
    {
        _cam = this;
        // Disabling here stops FixedUpdate and LateUpdate until OnEndArenaIntro. Unity also delays
        // Start until the first enable, so the start offset is read from TargetGameplayPos at that
        // moment.
        this.enabled = false;

        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnBeginArenaIntro, OnBeginArenaIntro);
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro);
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnBeginArenaOutro, OnBeginArenaOutro);
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnEndArenaOutro, OnEndArenaOutro);
        Messenger<HighLevelEvents, StylesUnlocks>.addListener(HighLevelEvents.OnUnlockAbility, OnUnlockAbility);

        Messenger<CombatEvents, BaseUnit, int>.addListener(CombatEvents.OnEnemyHitPlayer, OnEnemyHitPlayer);
        Messenger<HighLevelEvents, BaseUnit>.addListener(HighLevelEvents.OnPlayerDied, OnPlayerDied);
        Messenger<CombatEvents, BaseUnit>.addListener(CombatEvents.OnPlayerHitEnemy, OnPlayerHitEnemy);
        // Queued moves are routed to OnVerbTargetPlaced here. DisplayEnemyIntro adds a second,
        // temporary listener (OnVerbQueued) on the same event.
        Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbQueued, OnVerbTargetPlaced);
        Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbCompleted, OnVerbCompleted);

        Messenger<CombatEvents, BaseUnit>.addListener(CombatEvents.OnStartFinalKillingBlow, OnStartFinalKillingBlow);
        Messenger<CombatEvents, StylesUnlocks>.addListener(CombatEvents.OnSpecialStarted, OnSpecialStarted);
        Messenger<CombatEvents, StylesUnlocks>.addListener(CombatEvents.OnSpecialFinishedActive, OnSpecialFinishedActive);

        Messenger<ScoreEvents, ClearSightPickup>.addListener(ScoreEvents.OnPickupSpawned, OnPickupSpawned);
		
		fakeShakeHandle= new GameObject();
        fakeShakeHandle.transform.position = Vector3.zero;
        fakeShakeHandle.transform.rotation = Quaternion.identity;
        // HideAndDontSave keeps the helper out of the hierarchy and out of saved scenes, so it
        // needs the explicit Destroy in OnDestroy.
        fakeShakeHandle.hideFlags = HideFlags.HideAndDontSave;

    }

    void OnDestroy()
    {
        Destroy(fakeShakeHandle);
    }

    void Start()
    {
        // The horizontal length of this offset sets the base follow distance, and its y sets the
        // camera height used in FixedUpdate.
        cameraOffsetAtStart = TargetGameplayPos.localPosition;
		cameraOffsetAtStartSmallScreen = cameraOffsetAtStart * .75f;
        arenaController = ArenaController.Instance;

    }

    void OnBeginArenaIntro()
    {
        state = CameraState.Idle;
		Config.SetWorldVisibleOnCamera(ArenaController.Instance.CurrentLevel, this.camera);
		this.enabled = false;
    }

    void OnEndArenaIntro()
    {
        // The spawn listener exists only between intro end and outro begin, so enemy intro shots
        // happen only during play.
        Messenger<EnemyEvents, BaseUnit>.addListener(EnemyEvents.OnEnemySpawned, OnEnemySpawned);

        state = CameraState.Gameplay;
		this.enabled = true;
    }

    void OnBeginArenaOutro()
    {
        transform.ResetToParent();

        Messenger<EnemyEvents, BaseUnit>.removeListener(EnemyEvents.OnEnemySpawned, OnEnemySpawned);

        state = CameraState.Idle;
		this.enabled = false;
    }

    void OnEndArenaOutro()
    {
        state = CameraState.Idle;
		this.enabled = false;
    }


    void FixedUpdate()
    {
        Vector3 cameraPosition = transform.position - Player.player.gameObject.transform.position;
        cameraPosition = cameraPosition.normalized * Mathf.Pow(cameraPosition.magnitude, 1.25f);
		// Follow distance grows as the combo diminishing-returns value drops. A return of 1 adds
		// nothing, and a return of 0.5 adds 5 units to the start offset's horizontal length.
		float flatCameraYOffset = cameraOffsetAtStart.FlatY().magnitude + (1 - Player.player.GetComboDiminishingReturns()) * 10;
        Vector3 desiredCamPosition = (Player.player.gameObject.transform.position.FlatY()) + flatCameraYOffset * cameraPosition.FlatY().normalized + Vector3.up * cameraOffsetAtStart.y;
        // When the player is moving, the look point is pushed 2 units along the player's forward
        // so the camera leads the motion.
        Quaternion desiredCamRotation = Quaternion.LookRotation(Player.player.Model.transform.position.FlatY() + (Player.player.IsMoving() ? Player.player.transform.forward.FlatY() * 2 : Vector3.zero) - transform.position, Vector3.up);

        // Measures how far the desired position lies ahead of or behind the camera's facing, and
        // uses that to pick the easing times. A desired spot 10 units ahead gives 10, then 1, then
        // 1 after the remap, so positionTime is 4 and rotationTime is 1.5. The same distance
        // behind gives positionTime 1 and rotationTime 0.25. A sideways offset gives 0.5, so the
        // times are 2.5 and 0.875.
        float speedForAngle = Vector3.Dot(transform.forward.FlatY().normalized, (desiredCamPosition - transform.position).FlatY());
		speedForAngle = Mathf.Clamp(speedForAngle / 10, -1f, 1f);
        speedForAngle = (speedForAngle + 1) * .5f;
        speedForAngle = Mathf.SmoothStep(0, 1, speedForAngle);
        float positionTime = Mathf.Lerp(1f, 4f, speedForAngle);
        float rotationTime = Mathf.Lerp(.25f, 1.5f, speedForAngle);
        // Rotation eases four times slower while the player dodges.
        rotationTime *= Player.player.IsDodging() ? 4f : 1f;
        switch (state)
        {
            case CameraState.Gameplay:
                if (TargetGameplayPos != null)
                {
                    gameObject.MoveUpdate(desiredCamPosition, positionTime);
                    gameObject.RotateUpdate(desiredCamRotation.eulerAngles, rotationTime);
                }
                break;
            // The slow-move state doubles both easing times. It is entered while an attack is
            // queued.
            case CameraState.GameplaySlowMove:
                if (TargetGameplayPos != null)
                {
                    gameObject.MoveUpdate(desiredCamPosition, positionTime * 2);
                    gameObject.RotateUpdate(desiredCamRotation.eulerAngles, rotationTime * 2);
                }
                break;
            // In Idle, a coroutine's tween owns the camera, so the follow is skipped.
            case CameraState.Idle:
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Restores the current level's world on this camera after the hit blink that OnEnemyHitPlayer
    /// starts.
    /// </summary>
    void ComeTo()
    {
       
       Config.SetWorldVisibleOnCamera(arenaController.CurrentLevel, this.camera);
    }

    void OnEnemyHitPlayer(BaseUnit enemy, int health)
    {
		
        // A hit that brings health to 0 also starts the PlayerHitCam shot.
        if (health == 0)
        {
            OnStartEnemyHitPlayer(enemy);
        }
        fakeShakeHandle.ShakePosition((Vector3.one).FlatZ(), .25f);
        // Hides every world on this camera for a moment. ComeTo runs 0.26 s later, just after the
        // 0.25 s shake, to bring the current level back.
        Config.SetAllWorldsInvisibleOnCamera(this.camera);
        InvokeManager.Add(ComeTo, .26f);
    }

    void OnPlayerDied(BaseUnit killer)
    {
        
    }

    void OnPlayerHitEnemy(BaseUnit enemy)
    {
        // Stops any tween running on the characters camera before the new shake starts.
        iTween.Stop(charactersCamera.gameObject);
        this.camera.backgroundColor = Color.white;
        // A short vertical shake of 0.12 units for 0.0625 s.
        fakeShakeHandle.ShakePosition(Vector3.up * .12f, .25f / 4f);
    }

    /// <summary>
    /// Runs after FixedUpdate and the tweens have placed the camera, and applies the shake offset
    /// locally to both extra cameras.
    /// </summary>
    void LateUpdate()
    {
        Transform charCam = charactersCamera.transform;
        Transform betweenCam = betweenBackdropAndCharactersCamera.transform;
        Vector3 shakePosition = fakeShakeHandle.transform.position;
        charCam.localPosition = shakePosition;
        betweenCam.localPosition = shakePosition;
    }

    void OnVerbTargetPlaced(BaseMove movement)
    {
        // Queueing an attack during normal play slows the follow. A knock-back queued while slowed
        // restores normal speed at once.
        if (state == CameraState.Gameplay && movement as AttackToken != null)
        {
            state = CameraState.GameplaySlowMove;
        }

        if (state == CameraState.GameplaySlowMove && movement is KnockBackMove)
        {
            state = CameraState.Gameplay;
        }
    }

    void OnVerbCompleted(BaseMove movement)
    {
        // Leaves slow-move only when a recovery, dash or knock-back completes. Other completions
        // keep the slow follow.
        if (state == CameraState.GameplaySlowMove)
        {
            if (movement as AttackRecoveryTarget != null ||
                movement as DashTarget != null ||
                movement as KnockBackMove != null)
                state = CameraState.Gameplay;
        }
    }

    void OnEnemySpawned(BaseUnit noveuaBaddy)
    {
		// No enemy intros in endless mode. The coroutine is started by name so that OnVerbQueued
		// can stop it with StopCoroutine("DisplayEnemyIntro").
		if(ArenaController.Instance.CurrentLevel != ArenaController.ArenaNumber.EndlessModeLevel)
		{
        StartCoroutine("DisplayEnemyIntro", noveuaBaddy);
		}
    }
    
    IEnumerator DisplayEnemyIntro(BaseUnit noveuaBaddy)
    {
        MobDirector.EnemyType enemyType = noveuaBaddy.FlockUnit.enemyType;
		
        if (!ProgressModel.Instance.GetEnemyTypeIntroduced(enemyType))
        {
            // The type is marked as introduced before any wait. A later spawn of the same type
            // never repeats the intro, even when this one is skipped because the enemy is dead or
            // is a FearLine.
            ProgressModel.Instance.SetEnemyTypeIntroduced(noveuaBaddy.FlockUnit.enemyType, true);

            string enemyName = string.Empty;

            string clearSightQuickTip = string.Empty;
            enemyName = TextModel.Instance.GetEnemyName(enemyType);
            clearSightQuickTip = TextModel.Instance.GetQuickTipForEnemy(enemyType).LineBreaks(50);
            // sometimes we'll clear all the guys immediately... super hack
            if (!noveuaBaddy.IsDead() && enemyType != MobDirector.EnemyType.FearLine)
            {
                yield return new WaitForSeconds(.5f);
                // Idle halts the follow so that the tween below can frame the enemy.
                state = CameraState.Idle;
				
				SlowMo.Slow(.05f, 2.5f, true);

                Vector3 camOrigin = noveuaBaddy.Model.transform.position.FlatY();

                // Places the camera about 8 units out along the enemy model's forward, jittered
                // sideways by a random quarter-weight direction and raised 5 units.
                Vector3 targetPosition = (camOrigin + (noveuaBaddy.Model.transform.forward.FlatY().normalized + Random.onUnitSphere.FlatY().normalized * .25f) * 8).FlatY() + Vector3.up * 5f;
                // The up vector is tilted at random, so each intro shot has a slightly different
                // roll.
                Quaternion targetRotation = Quaternion.LookRotation(camOrigin + Vector3.up * 1.25f - targetPosition, Random.onUnitSphere * .5f + Vector3.up * 1.5f);
                gameObject.MoveTo(targetPosition, .75f);
                gameObject.RotateTo(targetRotation.eulerAngles, .75f);
                GamePlayUI.PopupText(enemyName);

                yield return new WaitForSeconds(.01f);

                // Only the Dummy type shows its quick tip text.
                if (enemyType == MobDirector.EnemyType.Dummy)
                {
                    GamePlayUI.PopupTextSmall(clearSightQuickTip);
                }

                GamePlayUI.LockoutPopupsFor(1f);

                // While this temporary listener is attached, queueing an attack cuts the intro
                // short through OnVerbQueued. After 0.01 + 0.65 s the follow resumes, and 0.5 s
                // later the listener is removed.
                Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbQueued, OnVerbQueued);
				
                yield return new WaitForSeconds(.65f);
				state = CameraState.Gameplay;
				yield return new WaitForSeconds(.5f);
                Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbQueued, OnVerbQueued);
			}
        }
		else
		{
			// A type that was already introduced gets a peek shot only when it is the sole active
			// enemy.
			if(MobDirector.allActiveEnemies.Count == 1)
			{
				StartCoroutine(PeekAtPosition(noveuaBaddy.Model.transform.position.FlatY()));
			}
		}
        yield return null;
    }

    /// <summary>
    /// An attack queued during an enemy intro ends the slow motion, stops the intro coroutine and
    /// removes this listener, so it fires at most once per intro.
    /// </summary>
    void OnVerbQueued(BaseMove queuedMove)
    {
        if (queuedMove as AttackToken != null)
        {
            state = CameraState.Gameplay;
			SlowMo.StopSlow();
            StopCoroutine("DisplayEnemyIntro");
            Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbQueued, OnVerbQueued);
        }
    }


    void OnStartEnemyHitPlayer(BaseUnit finalBaddy)
    {
        // Started by name, like the other camera shots.
        StartCoroutine("PlayerHitCam", finalBaddy);
    }

    void OnStartFinalKillingBlow(BaseUnit finalBaddy)
    {
        StartCoroutine("KillingBlowCam", finalBaddy);
    }

    IEnumerator PlayerHitCam(BaseUnit finalBaddy)
    {
        yield return null; 

        // IceApe units get no hit shot, and the camera keeps following.
        if (finalBaddy as IceApe == null)
        {
            state = CameraState.Idle;
			
            Vector3 attackVector = finalBaddy.transform.forward;
            // Lerp with t = 1 returns the second point, so the shot centres on the enemy model.
            Vector3 camOrigin = Vector3.Lerp(Player.player.Model.transform.position, finalBaddy.Model.transform.position, 1);
            Vector3 snapZoomPos = transform.position - camOrigin;
            // Backs off from the enemy against its facing by half the current camera distance,
            // then rises 3 units. A camera 12 units away ends up 6 units behind the enemy's
            // forward.
            Vector3 targetPosition = (camOrigin - attackVector.normalized * snapZoomPos.magnitude * .5f).FlatY() + Vector3.up * 3f;
            Quaternion targetRotation = Quaternion.LookRotation(camOrigin + Vector3.up * .25f - targetPosition, Random.onUnitSphere * .5f + Vector3.up * 1.5f);
            gameObject.MoveTo(targetPosition, .75f);
            gameObject.RotateTo(targetRotation.eulerAngles, .75f);
			// Control returns after 0.5 s, while the 0.75 s tweens may still be running.
			yield return new WaitForSeconds(.5f);
            state = CameraState.Gameplay;

        }
    }
	
    IEnumerator KillingBlowCam(BaseUnit finalBaddy)
    {
        yield return new WaitForSeconds(.125f);
        if (finalBaddy as IceApe == null)
        {
            state = CameraState.Idle;
			
            Vector3 camOrigin = Vector3.Lerp(Player.player.Model.transform.position, finalBaddy.Model.transform.position, 1);
            Vector3 snapZoomPos = transform.position - camOrigin;
            // normalized times magnitude rebuilds snapZoomPos, so this starts from the camera's
            // current position and mostly just turns the view onto the enemy.
            Vector3 targetPosition = (camOrigin + snapZoomPos.normalized * snapZoomPos.magnitude).FlatY() + Vector3.up * 3f;
            Quaternion targetRotation = Quaternion.LookRotation(camOrigin + Vector3.up * .25f - targetPosition, Random.onUnitSphere * .5f + Vector3.up * 1.5f);
            gameObject.MoveTo(targetPosition, .75f);
            gameObject.RotateTo(targetRotation.eulerAngles, .75f);
			yield return new WaitForSeconds(.9f);
            state = CameraState.Gameplay;
        }
    }

    void OnPickupSpawned(ClearSightPickup pickup)
    {
        // The first-time ClearSight popup runs only if none was collected before, popups are not
        // locked out, and the level is not endless mode.
        if (!ProgressModel.Instance.GetCollectedClearSight() && !GamePlayUI.instance.IsPopupLockedOut() && ArenaController.Instance.CurrentLevel != ArenaController.ArenaNumber.EndlessModeLevel)
        { 
            Debug.Log("starting camera popup for clear sight");
            StartCoroutine("ClearSightFirstTimePopups");
        }

		// Flag pickups always get a peek shot, independent of the popup check above.
		if(pickup is FlagPickup)
		{
			StartCoroutine("PeekAtPosition", pickup.transform.position.FlatY());
		}
    }
	
	IEnumerator PeekAtPosition(Vector3 peekTarget)
	{
		state = CameraState.Idle;
		SlowMo.Slow(.25f, 1.3f, true);
		Vector3 deltaFromPlayer = peekTarget.FlatY() - Player.player.transform.position.FlatY();
		// Crossing the player-to-target direction with up gives a horizontal side direction. The
		// sign of its dot with the camera's offset flips it to the side the camera is already on,
		// so the swing stays on that side.
		Vector3 crossDir = Vector3.Cross(deltaFromPlayer, Vector3.up);
		Vector3 deltaToCameraFromPlayer = (transform.position - Player.player.transform.position).FlatY();
		float dotOfCross = Vector3.Dot(deltaToCameraFromPlayer, crossDir);
		crossDir *= Mathf.Sign(dotOfCross);		
		// Puts the camera 8.5 units along the sum of the two unit directions, past the target and
		// away from the player, on the camera's side.
		Vector3 otherSideOfPlayer = peekTarget.FlatY() + (deltaFromPlayer.normalized + crossDir.normalized)* 8.5f;
		// Height is 45% of the camera's current height, for example 4.5 when the camera is at 10.
		Vector3 targetPosition = otherSideOfPlayer + transform.position.y * .45f * Vector3.up;
		// Looks at a point a quarter of the way from the target toward the player, so both stay in
		// frame.
		Vector3 targetLookPosition = Vector3.Lerp(peekTarget.FlatY(), Player.player.transform.position.FlatY(), .25f);
		Quaternion targetRotation = Quaternion.LookRotation(targetLookPosition - targetPosition, Random.onUnitSphere * .5f + Vector3.up * 1.5f);
		gameObject.MoveTo(targetPosition, 1.45f, 0f, EaseType.easeInOutCubic);
		gameObject.RotateTo(targetRotation.eulerAngles, 1.5f, 0f, EaseType.easeInOutCubic);
		yield return new WaitForSeconds(.9f);
       state = CameraState.Gameplay;
	}


    IEnumerator ClearSightFirstTimePopups()
    {
        // Set before any wait, so this popup sequence runs once per saved progress.
        ProgressModel.Instance.SetCollectedClearSight(true);

        yield return new WaitForSeconds(1.5f);
        GamePlayUI.PopupText("ClearSight!");
        state = CameraState.Idle;

        Vector3 camOrigin = Player.player.Model.transform.position;
        Vector3 snapZoomPos = transform.position - camOrigin;
        // As in KillingBlowCam, this is the camera's current position with a 3-unit lift, aimed at
        // the player model.
        Vector3 targetPosition = (camOrigin + snapZoomPos.normalized * snapZoomPos.magnitude).FlatY() + Vector3.up * 3f;
        Quaternion targetRotation = Quaternion.LookRotation(camOrigin + Vector3.up * .25f - targetPosition, Random.onUnitSphere * .5f + Vector3.up * 1.5f);

        SlowMo.Slow(.1f, 3f, true);
        gameObject.MoveTo(targetPosition, .75f);
        gameObject.RotateTo(targetRotation.eulerAngles, .75f);

        yield return new WaitForSeconds(.1f);
        GamePlayUI.PopupTextSmall("Collect for" + System.Environment.NewLine + "ClearSight Powers");

        yield return new WaitForSeconds(1.5f);

        yield return new WaitForSeconds(.1f);
        // The follow resumes 3.3 s of waits after the start: 1.5, then 0.1, then 1.5, then 0.1.
        state = CameraState.Gameplay;
    }

    void OnUnlockAbility(StylesUnlocks style)
    {
    }

    void OnSpecialStarted(StylesUnlocks style)
    {
        // Snaps the camera at once, with no tween, to the same direction from the player at a
        // style-dependent multiple of its distance. At 10 units, IceApeEscape gives 6 and
        // VerminsRevenge gives 19. The default multiplier is 1.5.
        Vector3 camOrigin = Player.player.Model.transform.position;
        Vector3 cameraOffset = transform.position - camOrigin;
        float distanceMul = 1.5f;

        switch (style)
        {
            case StylesUnlocks.None:
                break;
            case StylesUnlocks.FearLineSwipe:
                distanceMul = .8f;
                break;
            case StylesUnlocks.PlatformVanish:
                break;
            case StylesUnlocks.HornOfResiliance:
            case StylesUnlocks.IceApeEscape:
                distanceMul = .6f;
                break;
            case StylesUnlocks.Halloo:
                distanceMul = 1.5f;
                break;
            case StylesUnlocks.RangedKick:
                break;
            case StylesUnlocks.VerminsRevenge:
                distanceMul = 1.9f;
                break;
            default:
                break;
        }
        

        transform.position = camOrigin + cameraOffset.normalized * cameraOffset.magnitude * distanceMul;
        transform.rotation = Quaternion.LookRotation(camOrigin - transform.position, Vector3.up);

		// Started by name, like the other coroutines.
		StartCoroutine("DelayedShowHintText", style);
    }
	
	IEnumerator DelayedShowHintText(StylesUnlocks style)
	{
		// hack... another delay because of the game menu text not wanting to go away
		yield return new WaitForSeconds(.125f);
		// Only these two styles show hint text. VerminsRevenge picks tap or click wording by
		// platform.
		if (style == StylesUnlocks.HornOfResiliance)
		{
		    GamePlayUI.PopupTextSmall("DASH is DEVASTATING!");
		}
		
		if (style == StylesUnlocks.VerminsRevenge)
		{
		    if (Config.IsMobile())
		    GamePlayUI.PopupTextSmall("TAP anywhere to ATTACK");
		    else
		        GamePlayUI.PopupTextSmall("CLICK anywhere to ATTACK");
		}
	}
	
    void OnSpecialFinishedActive(StylesUnlocks style)
    {
        //do nothing
    }

    /// <summary>
    /// FixedUpdate moves the camera only in Gameplay and GameplaySlowMove, so Idle and SpecialMove
    /// leave it where the last tween or snap put it.
    /// </summary>
    private enum CameraState
    {
        Idle,
        Gameplay,
        GameplaySlowMove,
        SpecialMove
    }
}

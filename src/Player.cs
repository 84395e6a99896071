/*
 * Runs the player pawn: it queues and runs combat moves, counts combos, plays the arena drop-in
 * intro and switches the rhino and monkey special-state models. Awake caches components and
 * registers every Messenger listener. From then on, the queue handlers (OnVerbQueued,
 * OnVerbCompleted, OnVerbInterrupted) keep movementStack ordered, and each move at its front is
 * begun with BeginMove. The query methods (IsAttacking, CanDash, CanBeHurt and the rest) all read
 * that same stack, either its front or counts of move types in it. IncrementCombo, DropCombo and
 * ReduceComboTrail share comboCounter and _comboTrail, with InvokeManager holding one pending
 * combo drop.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : Pawn
{
    enum TransitionType
    {
        DropFromSky,
        LostLastFightInSinglePlayer,
        Clearsight
    }

    /// <summary>
    /// Cached decoy found lazily by the Monkey property.
    /// </summary>
    internal static DecoyMonkey _monkey;                   // reference
    /// <summary>
    /// Model scale captured in Awake; OnReset restores it after combos change it.
    /// </summary>
    internal Vector3 originalModelScale;    // store it
    private Vector3 originalShadowScale;
    // stuff for transitions:
    internal Vector3        initialPosition;
    internal Quaternion     initialRotation;
    internal SphereCollider sphereCol;
    internal ScoreSystem    score;
    internal AbilityUnlocks abilityUnlocks;
    private DropShadowSolid shadow;
    private bool            bounceyAnim;
    /// <summary>
    /// Set on death, cleared on Start and on each arena intro.
    /// </summary>
    internal bool           diedThisLevel;

    public Renderer   RhinoStateModel;
    public Renderer MonkeyStateModel;

    public ParticleSystem MoveSmokeEffect;
    public ParticleSystem SmokePuff;
    public ParticleSystem LandPuff;

    public AudioClip OnPlayerDropIn;

    // copy back the transition type in preparation for next level.
    private TransitionType transType;

    /// <summary>
    /// Model local position taken in Awake before base.Awake; LateUpdate bobs the model relative to
    /// it.
    /// </summary>
    internal Vector3 InitialModelPosition;
    private TrailRenderer[] trails;
    /// <summary>
    /// Lazily finds and caches the scene's Player; Unity's overloaded == also treats a destroyed
    /// cached object as null, so it is searched for again.
    /// </summary>
    internal static Player player
    {
        get
        {
            if (_player == null)
            {
                _player = FindObjectOfType(typeof(Player)) as Player;
            }

            return _player;
        }
    }

    public static DecoyMonkey Monkey
    {
        get
        {
            if (_monkey == null)
            {
                _monkey = FindObjectOfType(typeof(DecoyMonkey)) as DecoyMonkey;
            }

            return _monkey;
        }
    }

    /// <summary>
    /// Reads player first so _player is filled before _player.transform is used below.
    /// </summary>
    internal static Transform MonkeyOrPlayer
    {
        get
        {
            if (player.IsMonkey())
            {
                return Player.Monkey.transform;
            }
            return _player.transform;
        }
    }

    private static Player _player = null;
    public int comboCounter;
    private AIAttackManager attackMan;
    private BaseUnit lastAttacker;
    
    [SerializeField]
    [HideInInspector]
    public List<BaseMove> movementStack = new List<BaseMove>();
    /// <summary>
    /// Curve keyed by combo count; it sets the combo drop timeout and the combo trail width and
    /// length.
    /// </summary>
    public AnimationCurve comboDiminsihingReturnsCurve;
    public TrailRenderer ComboMovementTrailPrefab;
    private TrailRenderer _comboTrail;
    public ProximityDetector clearSightPickupDetector;

    protected override void Awake()
    {
        InitialModelPosition = Model.transform.localPosition;
        base.Awake();
       
        // Keeps any Frozen already cached, otherwise looks it up once.
        frozen = frozen ?? GetComponent<Frozen>();
        shadow = GetComponentInChildren<DropShadowSolid>();
       
        score = this.GetComponent<ScoreSystem>();
        sphereCol = this.GetComponent<SphereCollider>();
        abilityUnlocks = this.GetComponent<AbilityUnlocks>();

        originalModelScale = Model.transform.localScale;

        Messenger<HighLevelEvents, StylesUnlocks>.addListener(HighLevelEvents.OnUnlockAbility, OnClearSightLevelUp);
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnBeginArenaIntro, OnBeginArenaIntro);
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnBeginArenaOutro, OnBeginArenaOutro);
        Messenger<HighLevelEvents, BaseUnit>.addListener(HighLevelEvents.OnWinArenaByClearOut, OnWinArenaByClearOut);
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnPauseQuitGame, OnPauseQuitGame);

        Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbQueued, OnVerbQueued);
        Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbCompleted, OnVerbCompleted);
        Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbInterrupted, OnVerbInterrupted);

        Messenger<CombatEvents, StylesUnlocks>.addListener(CombatEvents.OnSpecialStarted, OnSpecialStarted);
        Messenger<CombatEvents, StylesUnlocks>.addListener(CombatEvents.OnSpecialFinishedActive, OnSpecialFinishedActive);
        Messenger<CombatEvents, StylesUnlocks>.addListener(CombatEvents.OnSpecialEarnedRefresh, OnSpecialFinishedCoolDown);

        Messenger<ScoreEvents, int, float>.addListener(ScoreEvents.OnComboUp, OnComboUp);

        Messenger<EnemyEvents>.addListener(EnemyEvents.OnEnemyWipeOut, OnEnemyWipeOut);
    }

    protected override void Start()
    {
        base.Start();
        
        EnableDust(false);
        Model.renderer.enabled = false;
        // Shadow scale is captured before the shadow is deactivated so OnReset can restore it.
        originalShadowScale = shadow.transform.localScale;
        shadow.gameObject.SetActiveRecursively(false);
        
        this.initialPosition    = this.transform.position;
        this.initialRotation    = this.transform.rotation;
        diedThisLevel           = false;
        comboCounter            = 0;
        enemiesInAttackRange.Clear();
        this.rigidbody.mass     = 1f;
        HidePlayerModel();
        HideRhinoStateModel();
        EnableDust(false);
    }

    private void OnBeginArenaOutro()
    {
        if (this.IsDead())
            return;
        HidePlayerModel();
    }

    /// <summary>
    /// Returns every queued move to the pool, then clears the list after the loop, since the list
    /// can't be changed while it is being enumerated.
    /// </summary>
    protected override void OnReset()
    {
        EnableDust(false);
        comboCounter = 0;
        // clear out the movement list
        foreach (var unit in movementStack)
        {
            ObjectPoolManager.destroyPooled(unit.gameObject);
        }
        // restore default scale value (in case of combos)
        Model.transform.localScale   = originalModelScale;
        shadow.transform.localScale  = originalShadowScale;
        movementStack.Clear();
        rigidbody.mass               = 1f;
        base.OnReset();
    }

    private void OnBeginArenaIntro()
    {
        Debug.Log("Player Begin Intro. Current Object STate:" + this.gameObject.active);
        Model.renderer.enabled = false;
        shadow.gameObject.SetActiveRecursively(false);
        diedThisLevel          = false;
        comboCounter           = 0;
        enemiesInAttackRange.Clear();
        rigidbody.mass         = 1f;
        EnableDust(false);
        health.Init();

        // The shadow was turned off above as part of the reset and is turned back on for the
        // drop-in.
        this.shadow.gameObject.SetActiveRecursively(true);
        this.OnRemoveDecoy();

        // Stops any running copy by name so a repeated intro event doesn't run two drop-ins; this
        // stop by name works because the coroutine is started by name.
        StopCoroutine("IntroAnim");
        StartCoroutine("IntroAnim");
    }

    /// <summary>
    /// Places the player 50 units above the start point. After the 4 s delay it tweens down over
    /// 1.5 s with a bounce and a random spin. The model appears at 4 s, and the sound and land puff
    /// fire at 4.58656 s.
    /// </summary>
    private IEnumerator IntroAnim()
    {
        // Wait for complete initialization of this and all other units
        yield return new WaitForEndOfFrame();

        float dropinDelay = 4f;

        // Nuke her out into the sky
        this.transform.position = this.initialPosition + Vector3.up * 50f;
        this.transform.rotation = this.initialRotation;

        this.gameObject.MoveTo(initialPosition, 1.5f, dropinDelay, iTween.EaseType.easeOutBounce);

        this.Model.gameObject.RotateBy(Random.onUnitSphere, 1.5f, dropinDelay, iTween.EaseType.easeOutBounce);
        HidePlayerModel();

        InvokeManager.Add(this.ShowPlayerModel, dropinDelay);
        InvokeManager.Add(this.PlayDropInSound, 0.58656f + dropinDelay);
    }

    /// <summary>
    /// Both show and hide set bounceyAnim, so once either has run, LateUpdate bobs the model
    /// whenever the queue is empty.
    /// </summary>
    private void ShowPlayerModel()
    {
        this.bounceyAnim = true;
        this.Model.renderer.Show(false);
        this.shadow.gameObject.SetActiveRecursively(true);
        // Trail renderers are looked up once and reused by both show and hide.
        if (trails == null)
        {
            // turn on trails
            trails = this.Model.GetComponentsInChildren<TrailRenderer>();
        }
        for (int i = 0; i < this.trails.Length; i++)
        {
            TrailRenderer trail = this.trails[i];
            trail.enabled = true;
        }
    }

    private void HidePlayerModel()
    {
        this.bounceyAnim = true;

        this.Model.renderer.Hide(false);
        this.shadow.gameObject.SetActiveRecursively(false);

        // turn off trails
        if (trails == null)
        {
            trails = this.Model.GetComponentsInChildren<TrailRenderer>();
        }
        for (int i = 0; i < this.trails.Length; i++)
        {
            TrailRenderer trail = this.trails[i];
            trail.enabled = false;
        }

        // Parks the hidden model 50 units up in world space; LateUpdate still overwrites its local
        // position while the player is alive and idle.
        this.Model.transform.position = Vector3.up * 50f;
    }

    private void PlayDropInSound()
    {
        DoLandPuff();
        if (OnPlayerDropIn != null)
        {
            SoundEffects.Instance.PlayFX(this.OnPlayerDropIn, 1);
        }
    }

    private void OnHideStart(bool animate)
    {
        switch (this.transType)
        {
            case TransitionType.DropFromSky:
            case TransitionType.LostLastFightInSinglePlayer:
            case TransitionType.Clearsight:
                break;
        }
    }
   
    private void DoLandPuff()
    {
        ParticleSystem smoke = ObjectPoolManager.createPooled(this.LandPuff.gameObject, this.Model.transform.position, this.SmokePuff.transform.rotation).GetComponent<ParticleSystem>();
        smoke.PlayAndRemovePooledEffect(true);
    }

    private void Puff()
    {
        ParticleSystem smoke = ObjectPoolManager.createPooled(this.SmokePuff.gameObject, this.Model.transform.position, this.SmokePuff.transform.rotation).GetComponent<ParticleSystem>();
        smoke.PlayAndRemovePooledEffect(true);
    }

    private void OnClearSightLevelUp(StylesUnlocks unlocked)
    {
    }

    private void OnWinArenaByClearOut(BaseUnit unit)
    {
        this.OnRemoveRhino();
        this.OnRemoveDecoy();
        transType = TransitionType.DropFromSky;
    }

    private void OnPauseQuitGame()
    {
        transType = TransitionType.DropFromSky;
    }

    /// <summary>
    /// HornOfResiliance turns the rhino model on and IceApeEscape deploys the monkey decoy; other
    /// styles do nothing here.
    /// </summary>
    private void OnSpecialStarted(StylesUnlocks style)
    {
        switch (style)
        {
            case StylesUnlocks.HornOfResiliance:
                this.OnStartRhino();
                break;
            case StylesUnlocks.IceApeEscape:
                this.OnDeployDecoy();
                break;
        }
    }

    private void OnSpecialFinishedActive(StylesUnlocks style)
    {
        switch (style)
        {
            case StylesUnlocks.HornOfResiliance:
                this.OnRemoveRhino();
                break;
            case StylesUnlocks.IceApeEscape:
                break;
        }
    }

    private void OnSpecialFinishedCoolDown(StylesUnlocks style)
    {
        switch (style)
        {
            case StylesUnlocks.HornOfResiliance:
                break;
        }
    }

    /// <summary>
    /// Also cancels its own pending call, so calling it directly doesn't leave a second hide
    /// queued.
    /// </summary>
    private void HideRhinoStateModel()
    {
        InvokeManager.Remove(this.HideRhinoStateModel);
        this.RhinoStateModel.enabled = false;
    }

    /// <summary>
    /// Inserts a newly queued move by precedence, interrupts moves it displaces and begins it if it
    /// lands at the front. A move already in the queue is not inserted again.
    /// </summary>
    private void OnVerbQueued(BaseMove targ)
    {
        // removalStack is a reused scratch list, so it is emptied before each scan.
        this.removalStack.Clear();
        if (!movementStack.Contains(targ))
        {
            int insertIndex = -1; // before the current verb, but after ones with priority greater than this but less than current

            // default insert at the head of the non-priority part of the stack (after all priority movements)
            if (movementStack.Count > 0)
            {
                // Scans from back to front. Each move the new one can supersede pulls the insert
                // point forward to its own slot, and is marked for removal if it says so. The
                // first move that can't be superseded puts the insert point just after it and ends
                // the scan. Example: [A,B,C], with targ superseding C and B but not A, gives index
                // 2, then 1, then 1, so the queue becomes [A,targ,B,C].
                for (int i = movementStack.Count - 1; i >= 0; --i)
                {
                    if (movementStack[i] != null)
                    {
                        if (targ.CanSupercede(movementStack[i]))
                        {
                            insertIndex = i;
                            if (movementStack[i].IsRemovedWhenSupercededBy(targ))
                            {
                                this.removalStack.Add(movementStack[i]);
                            }
                        }
                        else
                        {
                            // break ties with search order insert after the movement that failed to be superceded
                            insertIndex = i + 1;
                            break;
                        }
                    }
                }
            }

            if (removalStack.Count > 0)
            {
                for (int i = 0; i < removalStack.Count; ++i)
                {
                    BaseMove targetToBeRemoved = removalStack[i];
                    // Displaced moves leave through the OnVerbInterrupted event, which this class
                    // also handles.
                    Messenger<CombatEvents, BaseMove>.postMessage(CombatEvents.OnVerbInterrupted, targetToBeRemoved);
                }
                removalStack.Clear();
            }

            // -1 remains only when the queue was empty or held only null entries.
            if (insertIndex >= 0)
            {
                movementStack.Insert(insertIndex, targ);
            }
            else
            {
                movementStack.Push(targ);
            }

            // Only a move that lands at the front starts now; others wait for OnVerbCompleted to
            // reach them.
            if (movementStack.PeekFront() == targ)
            {
                targ.BeginMove(this);
                Messenger<CombatEvents, BaseMove>.postMessage(CombatEvents.OnVerbStarted, targ);
            }
        }

        // An empty queue means the player is idle, so pickups in range are collected.
        if (movementStack.PeekFront() == null)
        {
            EnablePickupVolume(true);
        }
    }

    /// <summary>
    /// Drops the finished move, lets it inject a follow-up move at the front, then begins whatever
    /// is now at the front.
    /// </summary>
    private void OnVerbCompleted(BaseMove completedVerb)
    {
        movementStack.RemoveUnique(completedVerb);

        BaseMove nextMove = completedVerb.InjectQueueWithMovesOnCompletion(this);
        if (nextMove != null)
        {
            // The follow-up is a pooled copy spawned at the finished move's position, rotation and
            // scale.
            BaseMove move = ObjectPoolManager.createPooled(nextMove.gameObject, completedVerb.transform.position, completedVerb.transform.rotation).GetComponent<BaseMove>();
            move.transform.localScale = completedVerb.transform.localScale;

            movementStack.PushFront(move);
            move.OnInjectedBy(completedVerb);
        }

        // removes the verb from destruction.
        completedVerb.OnRemovedFromQueue(false);

        if (movementStack.PeekFront() != null)
        {
            movementStack.PeekFront().BeginMove(this);
            Messenger<CombatEvents, BaseMove>.postMessage(CombatEvents.OnVerbStarted, movementStack.PeekFront());
        }
        else
        {
            EnablePickupVolume(true);
        }
    }

    /// <summary>
    /// Removes the move only if it is still queued, so a repeated interrupt for the same move is
    /// ignored.
    /// </summary>
    private void OnVerbInterrupted(BaseMove targ)
    {
        if (movementStack.Contains(targ))
        {
            movementStack.RemoveUnique(targ);
            targ.OnRemovedFromQueue(true);
        }

        if (movementStack.PeekFront() == null)
        {
            EnablePickupVolume(true);
        }
    }

    /// <summary>
    /// True only when no AttackToken is queued anywhere and the front move is an AttackTarget.
    /// </summary>
    public bool CanPunchSlowdown()
    {
        int verbs = movementStack.Where(n => n as AttackToken != null).ToArray().Length;
        bool canPunchSlow = (verbs == 0 && movementStack.PeekFront() != null && movementStack.PeekFront() as AttackTarget != null);
        return canPunchSlow;
    }

    /// <summary>
    /// True when more than one AttackToken is queued or no enemies are active.
    /// </summary>
    public bool ForceRecovery()
    {
        int verbs = movementStack.Where(n => n as AttackToken != null).ToArray().Length;
        return (verbs > 1 || MobDirector.allActiveEnemies.Count == 0);
    }

    /// <summary>
    /// Reads the target from the front move when it is an AttackTarget, or else an AttackToken;
    /// otherwise null.
    /// </summary>
    public BaseUnit GetCurrentAttackTarget()
    {
        if (this.IsAttacking())
        {
            AttackTarget targ = movementStack.PeekFront() as AttackTarget;
            return targ.target;
        }
        else if (this.IsClosingIn())
        {
            AttackToken targ = movementStack.PeekFront() as AttackToken;
            return targ.target;
        }

        return null;

    }

    public int GetNumAttackTokens()
    {
        int verbs = movementStack.Where(n => n as AttackToken != null).ToArray().Length;
        return verbs;
    }

    /// <summary>
    /// Queued attack tokens plus hits already counted in the combo, e.g. 2 tokens and a combo of 3
    /// gives 5.
    /// </summary>
    public int GetQueueLength()
    {
        int verbs = this.GetNumAttackTokens();

        verbs += this.comboCounter;
        return verbs;
    }

    public bool IsEnemyInRange(BaseUnit enemy)
    {
        attackMan = attackMan ?? GetComponent<AIAttackManager>();
        return attackMan.ContainsEnemy(enemy);
    }

    public bool IsRecoveringAttack()
    {
        return (movementStack.PeekFront() != null && movementStack.PeekFront() as AttackRecoveryTarget != null);
    }

    public bool IsClosingIn()
    {
        return (movementStack.PeekFront() != null && movementStack.PeekFront() as AttackToken != null);
    }

    public bool IsAttacking()
    {
        return (movementStack.PeekFront() != null && movementStack.PeekFront() as AttackTarget != null);
    }

    public bool IsInvincible()
    {
        if (movementStack.PeekFront() != null)
            return movementStack.PeekFront().IsInvincible();
        return false;
    }

    /// <summary>
    /// Dodging needs the front move to be a DashTarget that currently reports invincibility.
    /// </summary>
    public bool IsDodging()
    {
        if (movementStack.PeekFront() != null && movementStack.PeekFront() as DashTarget != null)
            return movementStack.PeekFront().IsInvincible();
        return false;
    }

    /// <summary>
    /// True when a KnockBackMove is anywhere in the queue, not only at the front.
    /// </summary>
    public bool IsKnockedBack()
    {
        int len = movementStack.Where(n => n as KnockBackMove != null).ToArray().Length;
        return (len > 0);
    }

    public bool IsVerminBurrowing()
    {
        int len = movementStack.Where(n => n as VerminAttackMove != null).ToArray().Length;
        return (len > 0);       
    }

    /// <summary>
    /// Any one of these blocks damage: health refusing it, dodging, knockback, an invincible front
    /// move or the monkey decoy being active.
    /// </summary>
    public bool CanBeHurt()
    {
        return this.health.CanBeHurt() && !IsDodging() && !this.IsKnockedBack() && !IsInvincible() && !IsMonkey();
    }

    public bool CanBeAttacked()
    {
        return this.health.CanBeHurt() && !this.IsKnockedBack();
    }

    public bool CanDash()
    {
        int dashies = movementStack.Where(n => n as DashTarget != null).ToArray().Length;
        // Allows a new dash while fewer than two dashes are queued and none is currently dodging.
        return this.health.CanBeHurt() && !IsDodging() && dashies < 2;
    }

    /// <summary>
    /// Counts queued tokens and attack targets together. With the default limit of 6, counts 0 to 5
    /// allow another chain; the == 0 clause only matters when the limit is 0 or less.
    /// </summary>
    public bool CanChain()
    {
        int numChains = movementStack.Where(n => ((n as AttackToken != null) || (n as AttackTarget != null))).ToArray().Length;
        if (numChains < this.maxSimultaneousChainAttacks || numChains == 0)
        {
            return true;
        }
        return false;
    }

    public bool IsLastHitInChain()
    {
        int numChains = movementStack.Where(n => ((n as AttackToken != null) || (n as AttackTarget != null))).ToArray().Length;
        // if you are the only attack item in the combo, then you are the last!
        if (numChains <= 1)
        {
            return true;
        }
        return false;
    }

    internal int GetCurrentChain()
    {
        return this.comboCounter;
    }

    /// <summary>
    /// The combo is dropped 0.125 s later, and the match-ending OnPlayerDied message is posted 1 s
    /// later with the recorded attacker. The rhino state is removed straight away.
    /// </summary>
    internal override void OnDied(DamagePayload damage)
    {        
        InvokeManager.Add(this.DropCombo, 0.125f);
        this.diedThisLevel = true;
        // Stored because DelayedPlayerKO runs later and needs the killer.
        lastAttacker = damage.GetComponent<BaseUnit>();

        this.OnRemoveRhino();
        InvokeManager.Add(this.DelayedPlayerKO, 1f, true);

        Messenger<CombatEvents, BaseUnit, int>.postMessage(CombatEvents.OnEnemyHitPlayer, damage.GetComponent<BaseUnit>(), health.GetHealth());

        base.OnDied(damage);
    }

    private void DelayedPlayerKO()
    {
        // Force end the match
        Messenger<HighLevelEvents, BaseUnit>.postMessage(HighLevelEvents.OnPlayerDied, lastAttacker);
    }

    internal override void OnHurt(DamagePayload damage)
    {
        // Calls SlowMo.Slow with the payload's slow-motion duration, then schedules the same 0.125
        // s combo drop as a death.
        SlowMo.Slow(0.05f, damage.GetSlowMoDuration(), false);
        InvokeManager.Add(this.DropCombo, 0.125f);

        Messenger<CombatEvents, BaseUnit, int>.postMessage(CombatEvents.OnEnemyHitPlayer, damage.GetComponent<BaseUnit>(), health.GetHealth());

        base.OnHurt(damage);
    }

    /// <summary>
    /// The trigger hit may be a child collider, so the BaseUnit is read from the root object.
    /// </summary>
    private void OnEnemyCloseEnter(GameObject enemy)
    {
        BaseUnit interaction = enemy.transform.root.gameObject.GetComponent<BaseUnit>();

        // Damage is applied only on first entry; a unit already in range isn't damaged again until
        // it has exited.
        if (interaction != null && !enemiesInAttackRange.Contains(interaction) && interaction.IsHurtful())
        {
            interaction.DoDamageToPlayer();            
        }

        enemiesInAttackRange.AddUnique(interaction);
    }

    private void OnEnemyCloseExit(GameObject enemy)
    {
        BaseUnit interaction = enemy.transform.root.gameObject.GetComponent<BaseUnit>();

        enemiesInAttackRange.RemoveUnique(interaction);
    }

    internal bool IsEnemyInAttackRange(BaseUnit enemy)
    {
        return enemiesInAttackRange.Contains(enemy);
    }

    internal void EnableDust(bool enable)
    {
        MoveSmokeEffect.SetEmission(enable, true);
    }

    /// <summary>
    /// When any knockback is queued, returns the front move's position; otherwise Vector3.zero.
    /// </summary>
    public Vector3 GetKnockBackEndPos()
    {
        if (this.IsKnockedBack())
        {
            return this.movementStack.PeekFront().transform.position;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Enemies whose root has entered the close trigger and not yet left.
    /// </summary>
    private List<BaseUnit> enemiesInAttackRange = new List<BaseUnit>();

    public float GetComboDiminishingReturns()
    {
        return this.comboDiminsihingReturnsCurve.Evaluate(comboCounter);
    }

    private void OnComboUp(int combonum, float durationToDropAfter)
    {
    }

    /// <summary>
    /// Replaces any pending combo drop with one 1 s from now.
    /// </summary>
    private void OnEnemyWipeOut()
    {
        // Drop combo at the end of the KO ding
        InvokeManager.Remove(this.DropCombo);
        InvokeManager.Add(this.DropCombo, 1f);
    }
   
    /// <summary>
    /// Sums MoveDuration over queued tokens, attack targets and recoveries; IncrementCombo uses the
    /// total so a combo can't time out while queued attacks are still playing.
    /// </summary>
    private float GetTotalAttackDurations()
    {
        List<BaseMove> tokens = new List<BaseMove>(movementStack.Where(n => n is AttackToken).ToArray());
        List<BaseMove> attacks = new List<BaseMove>(movementStack.Where(n => n as AttackTarget != null).ToArray());
        List<BaseMove> recoveries = new List<BaseMove>(movementStack.Where(n => n as AttackRecoveryTarget != null).ToArray());

        float dur = 0f;
        int count = tokens.Count;
        for (int i = 0; i < count; ++i)
        {
            dur += tokens[i].MoveDuration;
        }

        count = attacks.Count;
        for (int i = 0; i < count; ++i)
        {
            dur += attacks[i].MoveDuration;
        }

        count = recoveries.Count;
        for (int i = 0; i < count; ++i)
        {
            dur += recoveries[i].MoveDuration;
        }

        return dur;
    }

    /// <summary>
    /// Detaches the combo trail and forgets it, so the next hit creates a fresh one, then resets
    /// the counter.
    /// </summary>
    private void DropCombo()
    {
        if (this._comboTrail != null)
        {
            StopCoroutine("ReduceComboTrail");

            _comboTrail.transform.parent = null; // stops it from fading
            _comboTrail = null;
        }

        // OnComboDropped is posted only when there was a combo to lose.
        if (comboCounter > 0)
        {
            Messenger<ScoreEvents>.postMessage(ScoreEvents.OnComboDropped);
        }
        comboCounter = 0;
    }

    /// <summary>
    /// Adds a hit to the combo, pushes the combo drop back and widens the trail.
    /// </summary>
    public void IncrementCombo(BaseUnit unitAttacked)
    {
        if (this.ComboMovementTrailPrefab != null && this._comboTrail == null)
        {
            _comboTrail = ((GameObject)Instantiate(this.ComboMovementTrailPrefab.gameObject, this.Model.transform.position, this.Model.transform.rotation)).GetComponent<TrailRenderer>();
            _comboTrail.transform.parent = this.Model.transform;
        }
        comboCounter++;
        // The timeout is the larger of 6 s times the curve value at the new count and the queued
        // attack time. Example: a curve value of 0.5 with 4 s of attacks queued gives max(3, 4) =
        // 4 s.
        float dropAfterDuration = Mathf.Max(6f * this.comboDiminsihingReturnsCurve.Evaluate(this.comboCounter), this.GetTotalAttackDurations());

        // Only one drop is ever pending; each hit replaces it.
        InvokeManager.Remove(this.DropCombo);
        InvokeManager.Add(this.DropCombo, dropAfterDuration);

        if (comboCounter > 0)
        {
            Messenger<ScoreEvents, int, float>.postMessage(ScoreEvents.OnComboUp, comboCounter, dropAfterDuration);
        }

        // Update the trail fx width (widen)
        if (_comboTrail != null)
        {
            StopCoroutine("ReduceComboTrail");
            // The inverse curve value drives the trail size. Example: a curve value of 0.5 gives
            // 0.5, which sets a start width of 1.5 and a trail time of 0.875.
            float narcissism = 1f - this.comboDiminsihingReturnsCurve.Evaluate(comboCounter);
            _comboTrail.startWidth = Mathf.Lerp(0.25f, 2.75f, narcissism);
            _comboTrail.endWidth = 0f;
            _comboTrail.time = Mathf.Lerp(0.25f, 1.5f, narcissism);

            // Restarted by name so only one shrink runs at a time; it is stopped above before the
            // width is reset.
            StartCoroutine("ReduceComboTrail", dropAfterDuration);
        }
    }

    /// <summary>
    /// Shrinks the trail time to zero over 90% of the drop timeout, so the trail has faded by the
    /// time the combo drops.
    /// </summary>
    private IEnumerator ReduceComboTrail(float dropAfterDuration)
    {
        float dimReturns = 1f - this.comboDiminsihingReturnsCurve.Evaluate(comboCounter);
        float startTrailLength = Mathf.Lerp(0.25f, 1f, dimReturns);
        float endTime = Time.time + dropAfterDuration * 0.9f;
        while (endTime > Time.time)
        {
            // DropCombo can clear the trail mid-shrink, which ends the loop.
            if (_comboTrail == null)
                break;

            // Because endTime is 0.9 of the timeout ahead, this fraction starts at 0.9 and falls
            // to 0. For example, a start length of 0.625 gives a trail time of about 0.56 on the
            // first frame.
            float comboTimeOutFraction = Mathf.Clamp01((endTime - Time.time) / dropAfterDuration);
            _comboTrail.time = Mathf.Lerp(0, startTrailLength, comboTimeOutFraction);
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Collects every ClearSight pickup in range; it runs whenever the move queue goes idle.
    /// </summary>
    public void EnablePickupVolume(bool canPickUpClearSight)
    {
        this.GetComponent<ClearSightAwards>().PickupAllInRange();
    }

    /// <summary>
    /// Lazily resolved in Awake and IsFrozen; DoFreeze and ForceUnfreeze use it without a lookup.
    /// </summary>
    Frozen frozen;
    private bool isMonkey;

    public bool IsFrozen()
    {
        frozen = frozen ?? GetComponent<Frozen>();
        return frozen.IsFrozen();
    }

    public void DoFreeze(float freezeDuration)
    {
        frozen.OnFreezeEffect(freezeDuration);
    }

    /// <summary>
    /// Idle-only model animation; any queued move or death leaves the model pose to other code.
    /// </summary>
    private void LateUpdate()
    {
        // Model Overrides
        if (this.IsDead() || this.movementStack.Count > 0)
        {
            return;
        }


        if (bounceyAnim)
        {
            // At 10 radians per second one bob cycle takes about 0.63 s. A swing of 30 degrees is
            // clamped to 25 on the yaw and 15 on the roll, and the height rises up to 0.75 above
            // the initial position.
            float sinVal = Time.time * 10;
            Model.transform.localRotation = Quaternion.Euler(0, Mathf.Clamp(Mathf.Sin(sinVal) * 30, -25, 25), Mathf.Clamp(Mathf.Sin(sinVal) * 30, -15, 15));
            Model.transform.localPosition = InitialModelPosition + Vector3.up * Mathf.Abs(Mathf.Sin(sinVal)) * 0.75f;
        }

        // rotate if a nearby guy is nearby(ish)
        if (MobDirector.allActiveEnemies.Peek() != null)
        {
            Vector3 targetPos = MobDirector.allActiveEnemies.Peek().Model.transform.position;
            Vector3 dirToTarget = (targetPos - Model.transform.position).FlatY();
            if (dirToTarget.magnitude > 2f)
            {
                iTween.RotateUpdate(this.gameObject, Quaternion.LookRotation(dirToTarget, Vector3.up).eulerAngles, 2f);
            }
        }
    }

    private bool IsMonkey()
    {
        return this.isMonkey;
    }

    internal bool IsMoving()
    {
        return this.movementStack.PeekFront() is MovementTarget;
    }

    private void OnDeployDecoy()
    {
        MonkeyStateModel.gameObject.SetActiveRecursively(true);
        isMonkey = true;
        this.Model.renderer.enabled = false;
    }

    internal void OnRemoveDecoy()
    {
        MonkeyStateModel.gameObject.SetActiveRecursively(false);
        this.Model.renderer.enabled = true;
        isMonkey = false;
    }

    /// <summary>
    /// Cancels a pending hide first, so a rhino removed and restarted quickly isn't hidden by the
    /// earlier removal.
    /// </summary>
    private void OnStartRhino()
    {
        InvokeManager.Remove(this.HideRhinoStateModel);
        // Already showing means no puff or grow tween; the model grows from 0.25 toward 1.75.
        if (!this.RhinoStateModel.enabled)
        {
            this.Puff();
            this.RhinoStateModel.enabled = true;
            this.RhinoStateModel.transform.localScale = Vector3.one * 1.75f;
            this.RhinoStateModel.gameObject.ScaleFrom(Vector3.one * 0.25f, 0.25f, 0f, iTween.EaseType.easeInCubic);
        }
    }

    /// <summary>
    /// Shrinks the rhino from 2 to 0.25 over 0.25 s, then disables it at 0.26 s, just after the
    /// tween ends.
    /// </summary>
    private void OnRemoveRhino()
    {
        if (this.RhinoStateModel.enabled)
        {
            this.Puff();
            this.RhinoStateModel.transform.localScale = Vector3.one * 2f;
            this.RhinoStateModel.gameObject.ScaleTo(Vector3.one * 0.25f, 0.25f, 0f, iTween.EaseType.easeInCubic);
            InvokeManager.Add(this.HideRhinoStateModel, 0.26f);
        }
    }

    /// <summary>
    /// Dead players never collect and idle players always do. While a move runs, flag pickups are
    /// always allowed and other pickups depend on the front move.
    /// </summary>
    public bool CanPickUpCoins(ClearSightPickup pickup)
    {
        if (IsDead())
        {
            return false;
        }

        if (!IsDead() && this.movementStack.PeekFront() == null)
        {
            return true;
        }
            
        return (pickup is FlagPickup || movementStack.PeekFront().CanPickUpClearSight());
    }

    public void OnPickupCoin(ClearSightPickup pickup)
    {
        telegraphAttackFlash.FlashFor(0.25f);
    }

    internal void ForceUnfreeze()
    {
        frozen.ForceUnfreeze();
    }

    void OnCollisionEnter(Collision collision)
    {
        Debug.Log("Player collided with " + collision.gameObject.name);
    }

    void OnCollisionExit(Collision collision)
    {
        Debug.Log("Player uncollided with " + collision.gameObject.name);
    }

    public int maxSimultaneousChainAttacks = 6;
    /// <summary>
    /// Scratch list that OnVerbQueued refills on each call.
    /// </summary>
    private List<BaseMove> removalStack = new List<BaseMove>();
}

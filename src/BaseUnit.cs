/*
 * Runs one pooled enemy on top of Pawn: spawning and despawning, joining a flock, a timed attack,
 * knockback when hurt, freezing and a scripted death. Player input on the unit pushes attack
 * markers onto a stack, and their scale is refreshed one frame later. The flags _isAttacking,
 * _isHurtful, _isInKnockBack, isFrozen and the _numTargetsOnMe counter decide whether CanAttack
 * passes and whether the flock's forming-up movement may resume. Delayed steps (joining a flock,
 * unfreezing, ending an attack, the death pop, marker scaling) are timed through InvokeManager,
 * and other systems are told about state changes through Messenger events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(ScoreValue))]
public class BaseUnit : Pawn
{
    /// <summary>
    /// Starts at 0.7 but OnDied sets it to 0.45 before any death timing uses it.
    /// </summary>
    private float DeathDuration = 0.7f;
    /// <summary>
    /// Evaluated at the player's current chain count and multiplied into AttackDuration, so the
    /// combo length can stretch or shorten every attack.
    /// </summary>
    public AnimationCurve AttackDurationVsComboModifier;
    public float AttackDuration = 2f;
    /// <summary>
    /// Degrees per second that RotateTowards may turn the unit toward the player in FixedUpdate
    /// during a flock attack; zero or less turns this tracking off.
    /// </summary>
    public float LockOnAttackRotationSpeed = 30f;
    public float RotateToFaceSpeed = 6f;
    public AttackToken AttackMarker;
    public ParticleSystem SpawnEffectPrefab;
    private Animation _anim;
    protected string AttackName;
    private EnemyButton _button;
    private ClearSightSpawner _clearSightReward;
    protected DamagePayload Damage;
    internal FlockUnit FlockUnit;
    private bool _isAttacking;
    private bool _isHurtful;
    private bool _isInKnockBack;
    private Vector3 _knockBackEndPos;
    /// <summary>
    /// Model's local position captured in Awake; spawn, despawn and attack interruption restore it
    /// because tweens and animation move the model away from the root.
    /// </summary>
    private Vector3 _modelOffsetAtStart;
    private Player _player;
    public ParticleSystem RecoveryEffect;
    private ParticleSystem _recoveryInstance;
    /// <summary>
    /// Markers placed on this unit by input, newest at index 0; the index sets each marker's scale
    /// in UpdateStackAnims.
    /// </summary>
    private readonly List<AttackToken> mStackOfAttacksOnMe = new List<AttackToken>();
    private TelegraphAttackShell _telegraph;
    public GameObject DizzyChicksPrefab;
    private GameObject _dizzyChicks;
    public AudioClip SpawnSound;
    public AudioClip WarmupAttackSound;
    public AudioClip StartAttackSound;
    public AudioClip HurtSound;
    public AudioClip DeathSound;
    public AudioClip DeathPuffSound;
    private float _radius;
    /// <summary>
    /// Layer mask limited to the WorldClip layer, used by LateUpdate's raycast.
    /// </summary>
    private int _worldMask;
    /// <summary>
    /// Changed only by OnTargetted and OnUnTargetted; OnInputDown compares it against current
    /// health to cap how many markers can be placed.
    /// </summary>
    private int _numTargetsOnMe;
    private bool isFrozen;

    /// <summary>
    /// Caches the sibling components the rest of the class uses without null checks, so the prefab
    /// must carry them all. AttackName is taken from the Animation's default clip, and base.Awake
    /// runs last, after these fields are set.
    /// </summary>
    protected override void Awake()
    {
        _player = Player.player;
        _button = GetComponentInChildren<EnemyButton>();
        _modelOffsetAtStart = Model.transform.localPosition;
        _anim = GetComponent<Animation>();
        FlockUnit = GetComponent<FlockUnit>();
        Damage = GetComponent<DamagePayload>();
        _telegraph = GetComponent<TelegraphAttackShell>();
        _clearSightReward = GetComponent<ClearSightSpawner>();
        _radius = GetComponent<SphereCollider>().radius;
        AttackName = _anim.clip.name;
        _worldMask = LayerMaskHelper.OnlyIncluding(LayerMask.NameToLayer("WorldClip"));
        base.Awake();
    }

    internal float GetRadius()
    {
        return _radius;
    }

    /// <summary>
    /// Whether the attack starts is decided only by CanAttack; SignalToAttack then waits for normal
    /// time before attacking.
    /// </summary>
    public void OnEnterPlayerAttackRange()
    {
        if (CanAttack())
        {
            SignalToAttack();
        }
    }

    public void OnExitPlayerAttackRange()
    {
        if (IsDead()) return;
    }

    protected override void Start()
    {
        base.Start();
        _anim.Play();
        _anim.Stop();
    }

    /// <summary>
    /// Registered on OnCombatComplete in OnEnable. It ends any attack, detaches from the button and
    /// flock, and cancels pending rejoin and unfreeze timers before scheduling removal.
    /// </summary>
    protected override void OnReset()
    {
        if (IsAttacking())
        {
            InterruptAttack();
        }
        if (_button != null)
        {
            _button.OnBaseUnitDestroyed(this);
        }
        if (FlockUnit.IsInAFlock())
        {
            FlockUnit.LeaveAFlock();
        }
        InvokeManager.Remove(DelayedJoinAFlock);
        InvokeManager.Remove(Unfreeze);
        // A random delay from 0 to 1 second keeps all enemies from vanishing on the same frame
        // when combat completes.
        InvokeManager.Add(DelayedDestroy, Random.Range(0, 1.0f));
        EndRecoveryEffect();
        base.OnReset();
    }

    /// <summary>
    /// Plays the spawn puff only for a unit that is still alive and active, then stops its
    /// coroutines and returns it to the pool.
    /// </summary>
    private void DelayedDestroy()
    {
        if (!IsDead() && gameObject.active)
        {
            DoSpawnInEffect();
        }

        StopAllCoroutines();
        ObjectPoolManager.destroyPooled(gameObject);
    }

    private void FixedUpdate()
    {
        // Outside knockback this copies the model position every physics step, so
        // GetEndKnockbackPos returns the current spot unless a knockback is running.
        if (!_isInKnockBack) _knockBackEndPos = Model.transform.position;
        // Only for flocks that do not attack along the flock direction: the unit keeps turning
        // toward the player while its attack plays. At 30 degrees per second and a 0.02 s step it
        // turns at most 0.6 degrees per step.
        if (IsAttacking() && FlockUnit.IsInAFlock() && !FlockUnit.MyFlock.AttackInDirectionOfFlock() && LockOnAttackRotationSpeed > 0)
        {
            Vector3 ppos = Player.player.transform.position;
            Quaternion look = Quaternion.LookRotation((ppos - transform.position).FlatY(), Vector3.up);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, look, Time.fixedDeltaTime * LockOnAttackRotationSpeed);
        }
    }

    /// <summary>
    /// While attacking, the animation can carry the model away from the root. A ray at one unit of
    /// height from the root toward the model checks for WorldClip geometry, and on a hit the model
    /// is placed back along that direction from the hit point.
    /// </summary>
    private void LateUpdate()
    {
        if (IsAttacking())
        {
            Vector3 modelPos = Model.transform.position.FlatY() + Vector3.up;
            Vector3 myPos = transform.position.FlatY() + Vector3.up;
            Vector3 dirTowardPlayerModel = modelPos - myPos;
            float distToPlayerModel = dirTowardPlayerModel.magnitude;

            RaycastHit hit;
            var ray = new Ray(myPos, dirTowardPlayerModel);
            if (Physics.Raycast(ray, out hit, distToPlayerModel, _worldMask))
            {
                float outY = Model.transform.position.y;
                Model.transform.position = hit.point - (dirTowardPlayerModel * _radius) + Vector3.up * outY;
            }
        }
    }

    /// <summary>
    /// Reinitialises a unit taken from the pool: clears leftover tweens, model pose, marker stack
    /// and target count, then plays spawn feedback and registers with the button.
    /// </summary>
    protected override void OnEnable()
    {
        iTween.Stop(gameObject, true);
        Model.transform.localRotation = Quaternion.identity;
        Model.transform.localPosition = _modelOffsetAtStart;

        // With no other active enemies the unit faces away from the player (its position minus the
        // player's), with up to 0.5 units of random jitter so the heading varies.
        if (MobDirector.allActiveEnemies.Count == 0)
        {
            transform.rotation = Quaternion.LookRotation((transform.position + Random.onUnitSphere * 0.5f - Player.player.transform.position).FlatY().normalized, Vector3.up);
        }
        DoSpawnInEffect();

        if (SpawnSound != null)
        {
            SoundEffects.Instance.PlayFX(SpawnSound, 1.0f, Random.Range(0.8f, 1.2f));
        }
        mStackOfAttacksOnMe.Clear();
        _numTargetsOnMe = 0;
        _button.OnBaseUnitCreated(this);

        // Calls one of the listener methods directly so the unit picks up the current burrowing
        // state. That call also sets which of the two special events this unit is registered for.
        if (Player.player.IsVerminBurrowing())
        {
            VerminListener(StylesUnlocks.VerminsRevenge);
        }
        else
        {
            VerminUnListener(StylesUnlocks.VerminsRevenge);
        }
        InvokeManager.Remove(DelayedJoinAFlock);
        // Joining the flock waits 0.75 s, the same length as the bounce-in drop started in
        // OnSpawn; any earlier pending join is removed first so only one remains.
        InvokeManager.Add(DelayedJoinAFlock, 0.75f);

        isFrozen = false;
        _isAttacking = false;
        _isInKnockBack = false;
        isFrozen = false;
        rigidbody.isKinematic = false;
        StopDizzyChicks();
        InvokeManager.Remove(Unfreeze);
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnCombatComplete, OnReset);
        base.OnEnable();
        Messenger<EnemyEvents, BaseUnit>.postMessage(EnemyEvents.OnEnemySpawned, this);
    }

    /// <summary>
    /// The model starts 3 units above and tipped over, then bounces back to its rest pose; the base
    /// pose is reset first so the tween ends at the captured offset.
    /// </summary>
    protected override void OnSpawn()
    {
        Model.transform.localRotation = Quaternion.identity;
        Model.transform.localPosition = _modelOffsetAtStart;
        Model.MoveFrom(Model.transform.position + Vector3.up * 3f, 0.75f, 0f, EaseType.easeOutBounce);
        Model.RotateFrom(Quaternion.LookRotation(-transform.up, transform.right).eulerAngles, 0.5f, 0f, EaseType.easeOutBounce);
        base.OnSpawn();
    }

    /// <summary>
    /// VerminListener and VerminUnListener swap registrations: the first pauses forming up and lets
    /// the button take input from behind, then waits for the special to finish; the second undoes
    /// that and waits for the next start.
    /// </summary>
    private void VerminListener(StylesUnlocks style)
    {
        if (style == StylesUnlocks.VerminsRevenge)
        {
            FlockUnit.PauseFormingUpMovement();
            _button.allowInputBehind = true;
            Messenger<CombatEvents, StylesUnlocks>.removeListener(CombatEvents.OnSpecialStarted, VerminListener);
            Messenger<CombatEvents, StylesUnlocks>.addListener(CombatEvents.OnSpecialFinishedActive, VerminUnListener);
        }
    }

    private void VerminUnListener(StylesUnlocks style)
    {
        if (style == StylesUnlocks.VerminsRevenge)
        {
            FlockUnit.PlayFormingUpMovement();
            _button.allowInputBehind = false;
            Messenger<CombatEvents, StylesUnlocks>.addListener(CombatEvents.OnSpecialStarted, VerminListener);
            Messenger<CombatEvents, StylesUnlocks>.removeListener(CombatEvents.OnSpecialFinishedActive, VerminUnListener);
        }
    }

    /// <summary>
    /// Scheduled from OnEnable; the component is fetched again if the cached reference is null, and
    /// a unit that died during the delay does not join.
    /// </summary>
    private void DelayedJoinAFlock()
    {
        FlockUnit = FlockUnit ?? GetComponent<FlockUnit>();
        if (!IsDead())
        {
            FlockUnit.JoinAFlock();
        }
    }

    /// <summary>
    /// No new effect is created while five or more instances of this prefab are already active in
    /// the pool, which limits piles of puffs when many enemies spawn or die together.
    /// </summary>
    internal void DoSpawnInEffect()
    {
        if (SpawnEffectPrefab != null && ObjectPoolManager.getNumActivePooledObjectsByPrefab(SpawnEffectPrefab.gameObject) < 5)
        {
            ParticleSystem pEffect = ObjectPoolManager.createPooled(SpawnEffectPrefab.gameObject, Model.transform.position, transform.rotation * SpawnEffectPrefab.transform.rotation).GetComponent<ParticleSystem>();
            pEffect.PlayAndRemovePooledEffect();
        }
    }

    /// <summary>
    /// Removes every Messenger listener the class can add, including those from PleaseDodge, so a
    /// pooled object leaves no handler registered while inactive.
    /// </summary>
    protected override void OnUnSpawn()
    {
        Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnCombatComplete, OnReset);
        Messenger<CombatEvents, StylesUnlocks>.removeListener(CombatEvents.OnSpecialStarted, VerminListener);
        Messenger<CombatEvents, StylesUnlocks>.removeListener(CombatEvents.OnSpecialFinishedActive, VerminUnListener);
        Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbStarted, OnVerbStarted);
        Messenger<CombatEvents, StylesUnlocks>.removeListener(CombatEvents.OnSpecialStarted, CancelWithSpecial);

        if (_button != null)
        {
            _button.OnBaseUnitDestroyed(this);
        }
        if (mStackOfAttacksOnMe.Count > 1)
        {
            for (int i = 0; i < mStackOfAttacksOnMe.Count; ++i)
            {
                AttackToken attackOnMeMarker = mStackOfAttacksOnMe[i];
                Debug.Log("Still have attacks assigned to us. Not sure why. " + attackOnMeMarker.name);
            }
        }
        InvokeManager.Remove(DelayedJoinAFlock);
        StopAllCoroutines();
        iTween.Stop(gameObject, true);
        Messenger<EnemyEvents, BaseUnit>.postMessage(EnemyEvents.OnEnemyDeSpawned, this);
        Model.transform.localPosition = _modelOffsetAtStart;
        Model.transform.localRotation = Quaternion.identity;
        base.OnUnSpawn();
    }

    /// <summary>
    /// Death sequence: stops attack, coroutines and timers, clears every marker, and tosses the
    /// model up and away from the player. The pooled object is returned after DeathDuration and the
    /// puff plays 0.1 s before that.
    /// </summary>
    internal override void OnDied(DamagePayload damage)
    {
        DeathDuration = 0.45f;

        EndRecoveryEffect();

        if (DeathSound != null)
        {
            SoundEffects.Instance.PlayFX(DeathSound, 1.0f, Random.Range(0.8f, 1.2f));
        }
        _button.OnOwnerDied(this);
        InvokeManager.Remove(DelayedJoinAFlock);
        StopAllCoroutines();
        if (_isAttacking)
        {
            InterruptAttack();
        }
        // Walks backward because OnClearedAttackMarker removes the marker from this same list.
        for (int i = mStackOfAttacksOnMe.Count - 1; i >= 0; --i)
        {
            AttackToken attackOnMeMarker = mStackOfAttacksOnMe[i];
            OnClearedAttackMarker(attackOnMeMarker);
        }
        // Target is 5 units along up plus the horizontal away-from-player direction; SweepTest
        // shortens it when the rigidbody would hit something first.
        Vector3 dirBackAway = (Model.transform.position - _player.transform.position).FlatY().normalized;
        Vector3 target = Model.transform.position + (Vector3.up + dirBackAway) * 5f;

        RaycastHit hit;
        if (rigidbody.SweepTest(rigidbody.position, target, out hit))
        {
            target = rigidbody.CalcSweepEndPos(rigidbody.position, target, hit);
        }
        _clearSightReward.OnEnemyDied(target, DeathDuration);
        if (FlockUnit.IsInAFlock())
        {
            FlockUnit.LeaveAFlock();
        }

        hurtFlash.FlashFor(0.25f);
        // With DeathDuration 0.45 the model travels for 0.35 s, then a 0.2 s rise starts at 0.35
        // s, while the spin covers the whole 0.45 s.
        Model.MoveTo(target, DeathDuration - 0.1f, 0f, EaseType.easeOutCubic);
        Model.MoveBy(Vector3.up, 0.2f, DeathDuration - 0.1f, EaseType.easeInCubic);
        Model.RotateBy(Random.insideUnitSphere * 8f, DeathDuration, 0f, EaseType.easeOutCubic);

        GetComponent<ScoreValue>().OnDied();
        InvokeManager.Remove(Unfreeze);
        // The pending timer is removed first so Unfreeze runs now; it restores the rigidbody and
        // drops the dizzy effect.
        Unfreeze();
        StopDizzyChicks();
        Messenger<EnemyEvents, BaseUnit>.postMessage(EnemyEvents.OnEnemyDied, this);
        ObjectPoolManager.destroyPooled(gameObject, DeathDuration);
        InvokeManager.Add(DeathPop, DeathDuration - 0.1f);
    }

    private void DeathPop()
    {
        if (DeathPuffSound != null)
        {
            SoundEffects.Instance.PlayFX(DeathPuffSound, 1.0f, Random.Range(0.8f, 1.2f));
        }
        DoSpawnInEffect();
    }

    /// <summary>
    /// Flashing, sound and the slot check happen on every hit; the knockback branch runs only when
    /// the payload has a positive knockback duration.
    /// </summary>
    internal override void OnHurt(DamagePayload damage)
    {
        EndRecoveryEffect();
        hurtFlash.FlashFor(damage.knockBackDuration);
        if (HurtSound != null)
        {
            SoundEffects.Instance.PlayFX(HurtSound, 1.0f, Random.Range(0.8f, 1.2f));
        }
        if (damage.knockBackDuration > 0f)
        {
            InvokeManager.Remove(DelayedJoinAFlock);
            if (FlockUnit.IsInAFlock())
            {
                FlockUnit.PauseFormingUpMovement();
            }
            Unfreeze();
            if (_isAttacking)
            {
                InterruptAttack();
            }
            Vector3 knockBackDirection = damage.GetKnockBackVector(transform);
            // The knockback end point is the root position pushed knockBackDistance along the
            // payload's knockback vector; FixedUpdate stops overwriting it while _isInKnockBack is
            // set.
            _knockBackEndPos = transform.position + knockBackDirection * damage.knockBackDistance;
            Vector3[] curvyPath = new[] { transform.position, _knockBackEndPos };
            gameObject.rigidbody.MoveToClipped(curvyPath, damage.knockBackDuration, 0f, EaseType.easeOutCubic);
            Model.gameObject.RotateBy(-Vector3.right, damage.knockBackDuration, 0f, EaseType.easeOutCubic);
            // Started by name so OnDied's StopAllCoroutines also ends it.
            StartCoroutine("HurtAnim", damage);
        }
        OnLeftSlot();
    }

    /// <summary>
    /// Sets _isInKnockBack for knockBackDuration, spins the model, then resets the pose, puts a
    /// living unit back in its flock with forming up running, clears the flag and notifies health.
    /// </summary>
    protected virtual IEnumerator HurtAnim(DamagePayload damage)
    {
        EndRecoveryEffect();
        _isInKnockBack = true;
        if (damage.Damage > 0)
        {
            // Damaging hits get a punch around the right axis plus a random plus-or-minus turn
            // about up, scaled by duration; zero-damage hits only roll the model a little.
            Model.PunchRotation((transform.right * 90f) + (Mathf.Sign(Random.Range(-1f, 1f)) * transform.up) * 90f * damage.knockBackDuration, damage.knockBackDuration);
        }
        else
        {
            Model.RotateBy(transform.right * 2f * damage.knockBackDuration, damage.knockBackDuration, 0f, EaseType.easeOutCubic);
        }
        yield return new WaitForSeconds(damage.knockBackDuration);
        Model.transform.localRotation = Quaternion.identity;
        if (!IsDead())
        {
            if (!FlockUnit.IsInAFlock())
            {
                FlockUnit.JoinAFlock();
            }
            FlockUnit.PlayFormingUpMovement();
        }
        _isInKnockBack = false;
        health.OnFinishedKnockBack();
    }

    public bool IsAttacking()
    {
        return _isAttacking;
    }

    public bool IsHurtful()
    {
        return _isHurtful;
    }

    /// <summary>
    /// Checks run cheapest first. The last check needs the model within the middle 80% of the
    /// gameplay camera's viewport, so a viewport x of 0.05 or 0.95 fails.
    /// </summary>
    public virtual bool CanAttack()
    {
        if (!gameObject.active) return false;
        if (!Model.renderer.isVisible) return false;
        if (_player.IsRecoveringAttack()) return false;
        if (IsDead()) return false;
        if (IsAttacking()) return false;
        if (IsInKnockBack()) return false;
        if (!FlockUnit.IsInAFlock()) return false;
        if (FlockUnit.OnlyAttackWhenInFormation() && !FlockUnit.IsInRangeOfFlock()) return false;
        if (isFrozen) return false;
        Vector3 viewPos = GamePlayCamera.cam.camera.WorldToViewportPoint(Model.transform.position);
        if (viewPos.x < 0.1f || viewPos.x > 0.9f || viewPos.y < 0.1f || viewPos.y > 0.9f)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Restarting the coroutine keeps at most one pending attack per unit.
    /// </summary>
    internal virtual void SignalToAttack()
    {
        if (!_isAttacking)
        {
            StopCoroutine("AttackAfterSlowMo");
            StartCoroutine("AttackAfterSlowMo");
        }
    }

    /// <summary>
    /// Polls once per frame until timeScale is exactly 1, so an attack never begins during slow
    /// motion.
    /// </summary>
    private IEnumerator AttackAfterSlowMo()
    {
        while (Time.timeScale != 1.0f)
        {
            yield return new WaitForEndOfFrame();
        }
        OnBeginAttacking();
        yield return null;
    }

    /// <summary>
    /// Outside endless mode the weight is 1. In endless mode it falls from 1 to 0.25 as wave
    /// difficulty rises: at fraction 0.5 the weight is 0.625, so AttackDuration 2 with a curve
    /// value of 1 gives 1.25 s.
    /// </summary>
    protected float GetDifficultyBlendedAttackDuration()
    {
        float weight = 1f;
        if (ArenaController.Instance.CurrentLevel == ArenaController.ArenaNumber.EndlessModeLevel)
        {
            weight = Mathf.Lerp(1f, 0.25f, MobDirector.GetCurrentWave().GetDifficultyFraction());
        }
        return weight * (AttackDuration * AttackDurationVsComboModifier.Evaluate(Player.player.GetCurrentChain()));
    }

    private void PlayAttackAnimation(string attackID)
    {
        _anim[attackID].time = 0f;
        // Speed is clip length divided by attack duration, so the clip finishes exactly as the
        // attack ends: a 1.5 s clip over 1.25 s plays at 1.2.
        _anim[attackID].speed = _anim[attackID].length / GetDifficultyBlendedAttackDuration();
        _anim.clip = _anim[attackID].clip;
        _anim.Play();
    }

    /// <summary>
    /// Starts the attack: kinematic body, optional slow motion if the player is mid-attack with
    /// this unit in range, telegraph and button cues, then facing and a timer that calls
    /// InterruptAttack after the attack duration.
    /// </summary>
    internal virtual void OnBeginAttacking()
    {
        EndRecoveryEffect();
        if (WarmupAttackSound != null)
        {
            SoundEffects.Instance.PlayFX(WarmupAttackSound, 1.0f, Random.Range(0.8f, 1.2f));
        }

        rigidbody.isKinematic = true;
        if (Player.player.IsAttacking() && Player.player.IsEnemyInRange(this) && Time.timeScale == 1f)
        {
            SlowMo.Slow(0.25f, Player.player.GetComboDiminishingReturns(), false);
        }
        float attackDur = GetDifficultyBlendedAttackDuration();
        _button.OnStartThrowAttack();
        _telegraph.OnStartThrowAttack(attackDur);
        _isAttacking = true;
        PlayAttackAnimation(AttackName);
        // With a flock that attacks in its own direction and more than one mate, the unit faces
        // the player from the mates' average position, so the flock strikes along a common
        // heading.
        if (FlockUnit.MyFlock != null && FlockUnit.MyFlock.AttackInDirectionOfFlock() && FlockUnit.GetFlockMates().Length > 1)
        {
            BaseUnit[] flockMates = FlockUnit.GetFlockMates();
            int numISee = flockMates.Length;
            Vector3 flockCenter = Vector3.zero;

            for (int i = 0; i < numISee; ++i)
            {
                flockCenter += flockMates[i].transform.position;
            }
            flockCenter /= numISee;
            transform.rotation = Quaternion.LookRotation((Player.MonkeyOrPlayer.position - flockCenter).FlatY(), Vector3.up);
        }
        else if (Player.player.IsFrozen() || !(this is IceApe))
        {
            Vector3 playerPos = Player.MonkeyOrPlayer.position;
            transform.rotation = Quaternion.LookRotation((playerPos - transform.position).FlatY(), Vector3.up);
        }
        FlockUnit.PauseFormingUpMovement();
        // InterruptAttack also serves as the normal end of each attack when this timer fires.
        InvokeManager.Add(InterruptAttack, attackDur); //should make us leave slots anyway if we screw up
    }

    /// <summary>
    /// Each phase posts its matching EnemyEvents message; telegraph phases flash for the attack
    /// duration, and only BeginActiveAttack sets the hurtful flag and can damage the player.
    /// </summary>
    private void BeginTelegraph()
    {
        Messenger<EnemyEvents, BaseUnit>.postMessage(EnemyEvents.OnEnemyBeginTelegraph, this);
        float attackDur = GetDifficultyBlendedAttackDuration();
        hurtFlash.FlashFor(attackDur);
    }

    private void EndTelegraph()
    {
        Messenger<EnemyEvents, BaseUnit>.postMessage(EnemyEvents.OnEnemyEndTelegraph, this);
        float attackDur = GetDifficultyBlendedAttackDuration();
        hurtFlash.FlashFor(attackDur);
        _telegraph.OnEndTelegraph();
    }

    private void BeginActiveAttack()
    {
        Messenger<EnemyEvents, BaseUnit>.postMessage(EnemyEvents.OnEnemyBeginActiveAttack, this);
        _isHurtful = true;
        hurtFlash.StopFlashing();
        float attackDur = GetDifficultyBlendedAttackDuration();
        telegraphAttackFlash.SolidFlashFor(attackDur);
        GameObject attackFX = Damage.DoAttackStartEffect();
        if (attackFX != null)
        {
            attackFX.transform.position = Model.transform.position;
        }
        // Damage is applied once, at the start of the active window, and only if the player then
        // has this unit in attack range.
        if (_player.IsEnemyInAttackRange(this))
        {
            DoDamageToPlayer();
        }
        if (StartAttackSound != null)
        {
            SoundEffects.Instance.PlayFX(StartAttackSound, 1.0f, Random.Range(0.8f, 1.2f));
        }
    }

    private void EndActiveAttack()
    {
        Messenger<EnemyEvents, BaseUnit>.postMessage(EnemyEvents.OnEnemyEndActiveAttack, this);
        telegraphAttackFlash.StopFlashing();
        _isHurtful = false;
        StartRecoveryEffect();
    }

    /// <summary>
    /// A looping recovery effect keeps playing until EndRecoveryEffect removes it; a non-looping
    /// one removes itself when done.
    /// </summary>
    protected void StartRecoveryEffect()
    {
        _clearSightReward.OnBeginRecovery();
        if (RecoveryEffect != null)
        {
            _recoveryInstance = ObjectPoolManager.createPooled(RecoveryEffect.gameObject, Model.transform.position, Quaternion.identity).GetComponent<ParticleSystem>();
            if (_recoveryInstance.loop)
            {
                _recoveryInstance.Play(true);
            }
            else
            {
                _recoveryInstance.PlayAndRemovePooledEffect();
            }
        }
    }

    /// <summary>
    /// Called at many entry points (hurt, death, reset, a new attack), so it must tolerate an
    /// instance that was never created or is already inactive.
    /// </summary>
    protected void EndRecoveryEffect()
    {
        _clearSightReward.OnEndRecovery();
        if (_recoveryInstance != null)
        {
            if (_recoveryInstance.gameObject.active)
            {
                _recoveryInstance.RemovePooledEffectImmediately();
            }
            _recoveryInstance = null;
        }
    }

    /// <summary>
    /// Ends an attack at any phase. It does nothing when not attacking, so the timer set in
    /// OnBeginAttacking and early calls from hurt, death, freeze or input cannot run it twice.
    /// </summary>
    internal void InterruptAttack()
    {
        if (_isAttacking)
        {
            Messenger<EnemyEvents, BaseUnit>.postMessage(EnemyEvents.OnEnemyEndRecovery, this);
            InvokeManager.Remove(InterruptAttack);
            Debug.DrawLine(transform.position, transform.TransformPoint(Model.transform.localPosition).FlatY(), Color.gray, 5f);
            // The root moves to where the animation left the model so that resetting the model to
            // its offset keeps the unit where it was visibly standing.
            transform.position = Model.transform.position.FlatY();
            // Rewinding to time 0 and sampling applies the first frame before stopping, so the
            // model does not stay in a mid-attack pose.
            _anim[_anim.clip.name].time = 0f;
            _anim.Sample();
            _anim.Stop();
            _anim.Stop(_anim.clip.name);
            Model.transform.localPosition = _modelOffsetAtStart;
            Model.transform.localRotation = Quaternion.identity;
            _telegraph.OnEndTelegraph();
            EndActiveAttack();
            EndRecoveryEffect();
            hurtFlash.StopFlashing();//Should be done by endRecovery
            telegraphAttackFlash.StopFlashing();//Should be done by endRecovery
            _button.OnStopThrowAttack();
            if (FlockUnit.IsInAFlock() && !FlockUnit.IsUpdatingMovement())
            {
                FlockUnit.PlayFormingUpMovement();
            }
            Messenger<EnemyEvents, BaseUnit>.postMessage(EnemyEvents.OnEnemyEndRecovery, this);
            InvokeManager.Remove(InterruptAttack);
            rigidbody.isKinematic = false;
            _isAttacking = false;
        }
    }

    /// <summary>
    /// Signals every other member of the flock to attack together with this one, then pauses this
    /// unit's forming-up movement.
    /// </summary>
    internal virtual void OnAttacked()
    {
        if (FlockUnit.IsInAFlock())
        {
            FlockUnit.MyFlock.SignalAllFlockMembersToAttackExcept(this);
        }
        FlockUnit.PauseFormingUpMovement();
    }

    /// <summary>
    /// Outside endless mode, while fewer than 3 dash privileges are recorded, a hit is replaced by
    /// the dodge prompt. Each prompt raises the count whether or not the player dashes, so after
    /// three prompts hits land directly.
    /// </summary>
    internal virtual void DoDamageToPlayer()
    {
        if (_player.CanBeHurt())
        {
            if (ArenaController.Instance.CurrentLevel != ArenaController.ArenaNumber.EndlessModeLevel && ProgressModel.Instance.GetNumDashPrivileges() < 3)
            {
                StartCoroutine("PleaseDodge");
            }
            else
            {
                _player.health.Hurt(Damage);
            }
        }
    }

    /// <summary>
    /// Under a 0.05 slowdown the 0.15 s of scaled time that WaitForSeconds counts is the 3 second
    /// leniance window. If no listener stops this coroutine in that time, the player takes the
    /// damage.
    /// </summary>
    private IEnumerator PleaseDodge()
    {
        const float slowDownFraction = 0.05f;
        const float lenianceWindow = 3f;
        float gameTimeLenianceWindow = lenianceWindow * slowDownFraction;
        if (!GamePlayUI.instance.IsPopupLockedOut())
        {
            Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbStarted, OnVerbStarted);
            Messenger<CombatEvents, StylesUnlocks>.addListener(CombatEvents.OnSpecialStarted, CancelWithSpecial);
            GamePlayCamera.cam.StartCoroutine("PeekAtPosition", Model.transform.position);
            SlowMo.StopSlow();
            GamePlayUI.PopupText("DASH!!!");
            SlowMo.Slow(slowDownFraction, lenianceWindow, true);//NOTE: Player might trigger a DASH with this
            // While this wait runs, OnVerbStarted or CancelWithSpecial may stop the coroutine or
            // remove the listeners, which decides whether damage follows.
            yield return new WaitForSeconds(gameTimeLenianceWindow);
            Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbStarted, OnVerbStarted);
            Messenger<CombatEvents, StylesUnlocks>.removeListener(CombatEvents.OnSpecialStarted, CancelWithSpecial);
            
            if (_player.CanBeHurt())
            {
                _player.health.Hurt(Damage);
            }

            yield return new WaitForSeconds(.6f);
            GamePlayUI.PopupTextSmall("NEXT TIME, DASH!");
            ProgressModel.Instance.IncrementNumDashPrivileges();
        }
    }

    /// <summary>
    /// A dash cancels the pending damage and counts as a privilege. An attack move only ends the
    /// slow motion and listening; the coroutine keeps running, so the damage still lands after the
    /// window.
    /// </summary>
    private void OnVerbStarted(BaseMove newPlayerMove)
    {
        if (newPlayerMove as DashTarget != null)
        {
            SlowMo.StopSlow();
            StopCoroutine("PleaseDodge");
            Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbStarted, OnVerbStarted);
            Messenger<CombatEvents, StylesUnlocks>.removeListener(CombatEvents.OnSpecialStarted, CancelWithSpecial);
            ProgressModel.Instance.IncrementNumDashPrivileges();
            GamePlayUI.PopupTextSmall("DODGED with DASH!");
        }
        else if (newPlayerMove as AttackToken != null)
        {
            SlowMo.StopSlow();
            Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbStarted, OnVerbStarted);
            Messenger<CombatEvents, StylesUnlocks>.removeListener(CombatEvents.OnSpecialStarted, CancelWithSpecial);
        }
    }

    /// <summary>
    /// A special stops the prompt and its damage without raising the dash privilege count.
    /// </summary>
    private void CancelWithSpecial(StylesUnlocks style)
    {
        SlowMo.StopSlow();
        StopCoroutine("PleaseDodge");
        Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbStarted, OnVerbStarted);
        Messenger<CombatEvents, StylesUnlocks>.removeListener(CombatEvents.OnSpecialStarted, CancelWithSpecial);
    }

    public Vector3 GetEndKnockbackPos()
    {
        return _knockBackEndPos;
    }

    public bool IsInKnockBack()
    {
        return _isInKnockBack;
    }

    public void OnTargetted()
    {
        _numTargetsOnMe++;
    }

    /// <summary>
    /// Only when the last target is released does the unit resume forming up, if it is flocked,
    /// idle, not attacking and not knocked back, and tell the button it lost its targets.
    /// </summary>
    public void OnUnTargetted()
    {
        _numTargetsOnMe--;
        if (_numTargetsOnMe == 0)
        {
            if (FlockUnit.IsInAFlock() && !FlockUnit.IsUpdatingMovement() && !_isAttacking && !_isInKnockBack)
            {
                FlockUnit.PlayFormingUpMovement();
            }
            _button.OnRemoveTarget(this);
        }
    }

    /// <summary>
    /// Places a new marker unless paused, dead or already at its cap. For the Tigger type only the
    /// first marker is allowed; otherwise the count must stay below current health.
    /// </summary>
    public virtual void OnInputDown(InputVO e)
    {
        if (MainGameScene.paused) return;
        if (Player.player.IsDead()) return;
        if (e.IsMouse() && e.inputID == InputVO.InputID.Mouse1) return;//Ignore right clicks for now
        if (this as Tigger != null && _numTargetsOnMe > 0) return;//Only allow one ability per turn
        if (!Player.player.IsDead() && !IsDead() && _numTargetsOnMe < health.GetHealth() && _player.CanChain() && !_player.IsVerminBurrowing())
        {
            AttackToken attackMark = ObjectPoolManager.createPooled(AttackMarker.gameObject,
                           Model.transform.position.FlatY(), Quaternion.LookRotation(transform.forward, Vector3.up)).GetComponent<AttackToken>();
            attackMark.SetTarget(this);
            // Newest marker goes to the front, so every older marker shifts to a larger index and
            // grows in UpdateStackAnims.
            mStackOfAttacksOnMe.PushFront(attackMark);

            // Running tweens on all markers are stopped and the rescale is scheduled one frame
            // later; removing the pending call first keeps several inputs in one frame to a single
            // rescale.
            InvokeManager.Remove(UpdateStackAnims);
            for (int i = 0; i < mStackOfAttacksOnMe.Count; ++i)
            {
                iTween.Stop(mStackOfAttacksOnMe[i].gameObject);
            }
            InvokeManager.Add(UpdateStackAnims, Time.deltaTime);
            // Input during the hurtful window cancels the attack at once.
            if (_isAttacking && _isHurtful)
            {
                InterruptAttack();
            }
            hurtFlash.FlashFor(Time.deltaTime * 5f);
        }
    }

    /// <summary>
    /// Each marker's scale grows with its index by a factor of 1.5 raised to index plus 2: index 0
    /// gets 2.25 and index 1 gets 3.375, passed through FlatY with one unit added on up.
    /// </summary>
    private void UpdateStackAnims()
    {
        const float mult = 1.5f;
        for (int i = 0; i < mStackOfAttacksOnMe.Count; ++i)
        {
            Vector3 scaleVec = (Vector3.one * mult * Mathf.Pow(mult, i + 1)).FlatY();
            scaleVec += Vector3.up;
            mStackOfAttacksOnMe[i].gameObject.transform.localScale = scaleVec;
        }
    }

    /// <summary>
    /// Removes a marker and rescales the rest one frame later; when none remain and the unit is
    /// alive, flocked, idle, not attacking and not knocked back, forming up resumes.
    /// </summary>
    internal void OnClearedAttackMarker(AttackToken attacked)
    {
        InvokeManager.Remove(UpdateStackAnims);
        for (int i = 0; i < mStackOfAttacksOnMe.Count; ++i)
        {
            iTween.Stop(mStackOfAttacksOnMe[i].gameObject);
        }
        mStackOfAttacksOnMe.Remove(attacked);
        InvokeManager.Add(UpdateStackAnims, Time.deltaTime);
        if (mStackOfAttacksOnMe.Count == 0 && !IsDead() && FlockUnit.IsInAFlock() && !FlockUnit.IsUpdatingMovement() && !_isAttacking && !_isInKnockBack)
        {
            FlockUnit.PlayFormingUpMovement();
        }
    }

    /// <summary>
    /// Editor marker above the model: green while moving and in flock range, yellow while moving
    /// out of range, grey while flocked but not moving.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (FlockUnit != null && FlockUnit.IsInAFlock())
        {
            if (FlockUnit.IsUpdatingMovement())
            {
                if (FlockUnit.IsInRangeOfFlock())
                {
                    Gizmos.color = Color.green;
                }
                else
                {
                    Gizmos.color = Color.yellow;
                }
            }
            else
            {
                Gizmos.color = Color.grey;
            }
            Gizmos.DrawSphere(Model.transform.position + Vector3.up * 1.5f, 0.25f);
        }
    }

    public MobDirector.EnemyType GetEnemyType()
    {
        return FlockUnit.enemyType;
    }

    /// <summary>
    /// A unit in a flock reports reaching formation only when the flock finds it within range of
    /// its slot.
    /// </summary>
    internal virtual void OnReachedSlot()
    {
        if (FlockUnit.MyFlock == null)//If we have somehow left our flock, we are in so much trouble. Get our clear sight cancelled
        {
            _clearSightReward.OnEnemyReachedFormation();
        }
        else if (FlockUnit.MyFlock.IsInRangeOfFlockSlot(FlockUnit))
        {
            _clearSightReward.OnEnemyReachedFormation();
        }
    }

    /// <summary>
    /// Called on every hit from OnHurt; a flocked unit reports leaving formation only when the
    /// flock finds it out of range of its slot.
    /// </summary>
    internal virtual void OnLeftSlot()
    {
        if (FlockUnit.MyFlock == null)//If we have somehow left our flock, we are in so much trouble. Get our clear sight cancelled
        {
            _clearSightReward.OnEnemyLeftFormation();
        }
        else if (FlockUnit.MyFlock != null && !FlockUnit.MyFlock.IsInRangeOfFlockSlot(FlockUnit))
        {
            _clearSightReward.OnEnemyLeftFormation();
        }
    }

    /// <summary>
    /// Only the first call while unfrozen stops the unit, takes it out of its flock and shows the
    /// dizzy effect. Every call restarts the timer, so freezing for 3 s and then for 2 s one second
    /// later unfreezes 2 s after the second call.
    /// </summary>
    internal void DoFreeze(float freezeDuration)
    {
        if (!isFrozen)
        {
            if (_isAttacking)
            {
                InterruptAttack();
            }
            _clearSightReward.OnBeginRecovery();
            isFrozen = true;
            if (FlockUnit.IsInAFlock())
            {
                FlockUnit.LeaveAFlock();
            }
            FlockUnit.PauseFormingUpMovement();
            rigidbody.isKinematic = true;
            StartDizzyChicks();
            Model.RotateBy(Vector3.right * 0.23f, 0.25f, 0f, EaseType.easeOutBounce);
        }

        InvokeManager.Remove(Unfreeze);
        InvokeManager.Add(Unfreeze, freezeDuration);
    }

    /// <summary>
    /// Parented to the model so it follows its motion; at most one instance exists at a time.
    /// </summary>
    protected void StartDizzyChicks()
    {
        if (DizzyChicksPrefab != null && _dizzyChicks == null)
        {
            _dizzyChicks = ObjectPoolManager.createPooled(DizzyChicksPrefab, Model.transform.position, Model.transform.rotation);
            _dizzyChicks.transform.parent = Model.transform;
            _dizzyChicks.transform.ResetToParent();
            _dizzyChicks.animation.Play();
        }
    }

    /// <summary>
    /// Also ends the clear-sight recovery that DoFreeze began; nothing happens when no effect is
    /// showing.
    /// </summary>
    protected void StopDizzyChicks()
    {
        if (_dizzyChicks != null)
        {
            _clearSightReward.OnEndRecovery();
            _dizzyChicks.transform.parent = null;
            ObjectPoolManager.destroyPooled(_dizzyChicks);
            _dizzyChicks.animation.Stop();
            _dizzyChicks.animation.Rewind();
            _dizzyChicks = null;
        }
    }

    public bool IsTargetted()
    {
        return _numTargetsOnMe > 0;
    }

    /// <summary>
    /// Without a FlockUnit the unit never ignores periodic attacks.
    /// </summary>
    public bool IgnorePeriodicAttacks()
    {
        if (FlockUnit != null)
        {
            return FlockUnit.IgnorePeriodocAttacks();
        }
        return false;
    }

    /// <summary>
    /// Does nothing unless frozen. A dead unit only regains its non-kinematic body and loses the
    /// dizzy effect, while a living one also rejoins a flock and has its model pose and tweens
    /// reset.
    /// </summary>
    protected virtual void Unfreeze()
    {
        if (isFrozen)
        {
            isFrozen = false;
            rigidbody.isKinematic = false;
            if (!IsDead())
            {
                _clearSightReward.OnEndRecovery();
                FlockUnit.JoinAFlock();
                FlockUnit.PlayFormingUpMovement();
                Model.transform.localRotation = Quaternion.identity;
                iTween.Stop(Model.gameObject);
            }
            StopDizzyChicks();
            InvokeManager.Remove(Unfreeze);
        }
    }
}

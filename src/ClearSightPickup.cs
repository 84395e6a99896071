/*
 * A collectible reward that drops to the floor, spins, and drifts toward the player until it is
 * touched or its timer runs out. OnEnable re-arms it each time it is enabled: it aims the model at
 * the player, restarts the drop animation and schedules TimeOut, while FixedUpdate pulls it toward
 * the player inside AttractRadius. A touch posts score and a clear-sight increment. Touch and
 * timeout then play the same fly-up-and-shrink exit and hand the object back to the pool.
 * HasBeenPickedUp gates the whole class: once it is set, attraction stops and later touch or
 * timeout calls do nothing.
 */
using UnityEngine;

public class ClearSightPickup : MonoBehaviour
{
    public int ScoreUp=100;
    public float TimeOutTime = 6;
    public float AmountOfSpins = 6;
    public StylesUnlocks GiveBonusClearSightToPower;
    public ParticleSystem subEmitterLooping;
    public ParticleSystem subEmitterOntouchPrefab;
    public float AttractRadius = 6;
    public float AttractGravity = 10;
    public GameObject Model;
    protected bool HasBeenPickedUp;
    /// <summary>
    /// Captured once in Awake and restored on every enable, because both exit paths shrink the
    /// model to 0.0025 and a reused pooled object would otherwise start tiny.
    /// </summary>
    private Vector3 modelStartscale;
    public Transform target;
    public AudioClip SpawnSound;


    #region MONO_BEHAVIOUR_FUNCTIONS
    private void Awake()
    {
        iTween.Init(gameObject);
        iTween.Init(Model);
        modelStartscale = Model.transform.localScale;
    }
    void OnEnable()
    {
        target = Player.player.transform;
        // Turns the model to face the player's model across the horizontal plane; FlatY keeps the
        // look direction level so the model does not tilt up or down.
        Model.transform.rotation = Quaternion.LookRotation((Player.player.Model.transform.position - transform.position).FlatY(), Vector3.up);
        StartCoroutine("DropToFloorAnim");
        HasBeenPickedUp = false;
        subEmitterLooping.Play(true);
        // Removing first means a pooled object that is enabled again never carries two pending
        // timeouts.
        InvokeManager.Remove(TimeOut);
        InvokeManager.Add(TimeOut, TimeOutTime);
        if (SpawnSound != null)
        {
            SoundEffects.Instance.PlayFX(SpawnSound);
        }
        Model.transform.localScale = modelStartscale;
        Messenger<ScoreEvents, ClearSightPickup>.postMessage(ScoreEvents.OnPickupSpawned, this);
    }

    /// <summary>
    /// Waits for the end of the frame and for any pause (timeScale 0) to end before tweening, so
    /// the drop does not start while the game is frozen.
    /// </summary>
    System.Collections.IEnumerator DropToFloorAnim()
    {
        yield return new WaitForEndOfFrame();
        while (Time.timeScale == 0)
        {
            yield return null;
        }
        gameObject.MoveTo(transform.position.FlatY(), 0.5f, 0f, EaseType.easeOutBounce);
        // The spin runs for the whole TimeOutTime and eases out, so it slows as the timeout nears.
        Model.RotateBy(Vector3.up * AmountOfSpins, TimeOutTime, 0f, EaseType.easeOutCubic);
    }

    void OnSpawn()
    {
        Messenger<HighLevelEvents, BaseUnit>.addListener(HighLevelEvents.OnWinArenaByClearOut, OnWinByClearOut);
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements, OnReset);
    }

    void OnUnSpawn()
    {
        Messenger<HighLevelEvents, BaseUnit>.removeListener(HighLevelEvents.OnWinArenaByClearOut, OnWinByClearOut);
        Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnClearGameplayElements, OnReset);
    }

    internal virtual void OnPlayerTouched()
    {
        if (!HasBeenPickedUp)
        {
            InvokeManager.Remove(TimeOut);
            HasBeenPickedUp = true;
            // Mathf.Lerp clamps its factor, so pitch stays between 0.5 and 1.5; a
            // diminishing-returns value of 0 gives 1.5 and a value of 1 gives 0.5.
            SoundEffects.Instance.PlayFX(SoundEffects.Instance.clearsightCollected, 1, Mathf.Lerp(0.5f, 1.5f, 1 - Player.player.GetComboDiminishingReturns()));
            // Score grows with the current chain: ScoreUp 100 with a chain of 2 posts 300.
            Messenger<ScoreEvents, int>.postMessage(ScoreEvents.OnScoreIncremented, ScoreUp * (Player.player.GetCurrentChain() + 1));
            // The increment travels from the model to a point 5 units further from the player, on
            // a level line.
            ClearSightIncrement data = new ClearSightIncrement(Model.transform.position, Model.transform.position + (Model.transform.position - Player.player.Model.transform.position).FlatY().normalized * 5, ScoreUp, GiveBonusClearSightToPower);
            Messenger<ScoreEvents, ClearSightIncrement>.postMessage(ScoreEvents.OnClearSightIncrement, data);
            subEmitterLooping.Stop(true);
            // New touch bursts are created only while fewer than two are already active, which
            // caps how many can pile up.
            if (ObjectPoolManager.getNumActivePooledObjectsByPrefab(subEmitterOntouchPrefab.gameObject) < 2)
            {
                ParticleSystem ontouchEmitter = ObjectPoolManager.createPooled(subEmitterOntouchPrefab.gameObject, Player.player.Model.transform.position, subEmitterOntouchPrefab.transform.rotation).GetComponent<ParticleSystem>();
                ontouchEmitter.PlayAndRemovePooledEffect(true);
            }
            // The return to the pool waits for the longer of the two particle durations, so the
            // effects can finish first.
            ObjectPoolManager.destroyPooled(gameObject, Mathf.Max(subEmitterLooping.duration, subEmitterOntouchPrefab.duration));
            Model.RotateBy(Vector3.up, -0.25f, 0f, EaseType.easeOutCubic);
            Model.ScaleTo(Vector3.one * 0.0025f, 0.25f, 0f, EaseType.easeInBounce);
            gameObject.MoveTo(transform.position.FlatY() + Vector3.up * 8, 0.25f, 0f, EaseType.easeOutCubic);
            Messenger<HighLevelEvents, BaseUnit>.removeListener(HighLevelEvents.OnWinArenaByClearOut, OnWinByClearOut);
            Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnClearGameplayElements, OnReset);
        }
    }

    /// <summary>
    /// Defers removal by 1.5 seconds; TimeOut cancels this deferred removal if it fires first.
    /// </summary>
    protected virtual void OnReset()
    {
        InvokeManager.Add(DelayedRemove, 1.5f);
        Messenger<HighLevelEvents, BaseUnit>.removeListener(HighLevelEvents.OnWinArenaByClearOut, OnWinByClearOut);
        Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnClearGameplayElements, OnReset);
    }
    void DelayedRemove()
    {
        subEmitterLooping.Stop(true);
        HasBeenPickedUp = true;
        ObjectPoolManager.destroyPooled(gameObject);
    }
    void OnWinByClearOut(BaseUnit lastBaddy)
    {
        // Setting the flag freezes the pickup in place and makes later touch and timeout calls do
        // nothing.
        HasBeenPickedUp = true;
    }

    protected void TimeOut()
    {
        if (!HasBeenPickedUp)
        {
            InvokeManager.Remove(DelayedRemove);
            subEmitterLooping.Stop(true);
            HasBeenPickedUp = true;
            ObjectPoolManager.destroyPooled(gameObject, Mathf.Max(subEmitterLooping.duration, subEmitterOntouchPrefab.duration));
            Model.RotateBy(Vector3.up, -0.25f, 0f, EaseType.easeOutCubic);
            Model.ScaleTo(Vector3.one * 0.0025f, 0.25f, 0f, EaseType.easeInBounce);
            gameObject.MoveTo(transform.position.FlatY() + Vector3.up * 8, 0.25f, 0f, EaseType.easeOutCubic);
            Messenger<HighLevelEvents, BaseUnit>.removeListener(HighLevelEvents.OnWinArenaByClearOut, OnWinByClearOut);
            Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnClearGameplayElements, OnReset);
        }
    }

    protected virtual void FixedUpdate()
    {
        if (!HasBeenPickedUp)
        {
            Vector3 displacement = (target.position - transform.position).FlatY();

            // Compares squared lengths, so no square root is needed just to test the radius.
            if (AttractRadius * AttractRadius > displacement.sqrMagnitude)
            {
                // Pull strength is 0 at the edge of the radius and 1 at the centre. Example:
                // radius 6, distance 3 gives 0.5, squared to 0.25, times gravity 10 times a fixed
                // step of 0.02, which is 0.05 units per step.
                float lerpScaler = 1 - Mathf.Clamp01(displacement.magnitude / AttractRadius);

                float attraction = Mathf.Pow(lerpScaler, 2) * AttractGravity * (MainGameScene.paused ? 0 : Time.fixedDeltaTime);
                // Capped at the remaining distance so the pickup cannot overshoot the player.
                attraction = Mathf.Min(attraction, displacement.magnitude);

                // While the player dodges within the inner half of the radius, the pickup is
                // pushed away at twice the pull.
                if (Player.player.IsDodging() && lerpScaler > 0.5f)
                {
                    // Pausing makes attraction 0, so the pickup holds still.
                    attraction *= -2;
                }

                Vector3 targetPosition = rigidbody.position + displacement.normalized * attraction;
                rigidbody.MoveToClipped(targetPosition);
            }
        }
    }
    #endregion
    /// <summary>
    /// Removes this object from ProximityDetector whenever it is disabled, including on return to
    /// the pool.
    /// </summary>
    void OnDisable()
    {
        ProximityDetector.MassRemove(gameObject);
    }
}

/*
 * Base behaviour for pooled characters. Awake caches Health and every child collider, and the
 * empty virtual hooks give subclasses entry points for spawn, reset, hurt and death. OnSpawn and
 * OnUnSpawn add and remove the same three gameplay-event handlers, so each spawn needs a matching
 * unspawn to avoid duplicate subscriptions.
 */
using UnityEngine;

public class Pawn : MonoBehaviour 
{
	public GameObject Model;
	internal Health health;	
	public FlashModel hurtFlash;
	public FlashModel telegraphAttackFlash;
	private Collider[] colliders;

	protected virtual void Awake () 
	{
		iTween.Init(gameObject);
		health = GetComponent<Health>();
		colliders = gameObject.GetComponentsInChildren<Collider>();
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnSpawn()
	{
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements,OnReset);
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnPauseGameplay, OnPauseGameplay);
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnUnpauseGameplay, OnUnpauseGameplay);
	}

	protected virtual void OnUnSpawn()
	{
		Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnClearGameplayElements,OnReset);
		Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnPauseGameplay, OnPauseGameplay);
		Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnUnpauseGameplay, OnUnpauseGameplay);
	}

	protected virtual void Start () 
	{
	}

	protected void OnPauseGameplay()
	{
		
	}

	protected void OnUnpauseGameplay()
	{
		
	}

	protected virtual void OnReset()
	{
	}

	internal virtual void OnDied(DamagePayload damage)
	{

	}

	internal virtual void OnHurt(DamagePayload damage)
	{
	}

	internal virtual void OnDisable ()
	{
		// Uses the colliders cached in Awake; the null check skips any that have been destroyed
		// since.
		for (int i = 0; i < colliders.Length; i++)
		{
			Collider col = colliders[i];
			if (col != null)
			{
				ProximityDetector.MassRemove(col.gameObject);
			}
		}
	}

	public bool IsDead()
	{
		// Only a health of exactly 0 counts as dead.
		return health.GetHealth() == 0;
	}
}

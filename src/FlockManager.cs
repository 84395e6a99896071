/*
 * Keeps one flock prefab per enemy type and, at runtime, a list of live flocks per type.
 * getFlockFor hands a unit an existing flock with room or pools a new one, registering
 * UpdateAllFlockPositions for every-tick updates. UpdateFlockTypePositions spreads all flocks of a
 * type evenly around the player, starting from the first flock's bearing. Player move, freeze and
 * reset events trigger repositions or clear the lists. Flocks call RemoveFlock when they empty,
 * and the every-tick update is dropped once none remain.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FlockManager : MonoBehaviour 
{
	private static FlockManager _singleton;

	public List<Flock> flockPrefabs;
	private Dictionary<MobDirector.EnemyType, Flock> flockPrefabsByType;

    public Dictionary<MobDirector.EnemyType, List<Flock>> flocks;

    public static FlockManager singleton
    {
        get
        {
            // Lazy lookup for access before Start has run.
            if (_singleton == null)
            {
                _singleton = FindObjectOfType(typeof(FlockManager)) as FlockManager;
            }

            return _singleton;
        }
    }

    // Use this for initialization
    void Start () 
	{
		_singleton = this;	
		this.flockPrefabsByType = new Dictionary<MobDirector.EnemyType, Flock>();
		this.flocks = new Dictionary<MobDirector.EnemyType, List<Flock>>();
		this.flockPrefabsByType.Add(MobDirector.EnemyType.StrongHorn, this.flockPrefabs.Where(n=>n.GetType() == typeof(StrongHornFlock)).First());
		this.flockPrefabsByType.Add(MobDirector.EnemyType.FearLine, this.flockPrefabs.Where(n=>n.GetType() == typeof(FearLineFlock)).First());
		this.flockPrefabsByType.Add(MobDirector.EnemyType.Vermin, this.flockPrefabs.Where(n=>n.GetType() == typeof(VerminFlock)).First());
		this.flockPrefabsByType.Add(MobDirector.EnemyType.IceApe, this.flockPrefabs.Where(n=>n.GetType() == typeof(IceApeFlock)).First());
		this.flockPrefabsByType.Add(MobDirector.EnemyType.Howler, this.flockPrefabs.Where(n=>n.GetType() == typeof(HowlerFlock)).First());
		this.flockPrefabsByType.Add(MobDirector.EnemyType.Dummy, this.flockPrefabs.Where(n=>n.GetType() == typeof(DummyFlock)).First());
		this.flockPrefabsByType.Add(MobDirector.EnemyType.Tigger, this.flockPrefabs.Where(n=>n.GetType() == typeof(TiggerFlock)).First());

        // Each flock also listens for the clear event and resets itself; this handler only drops
        // the lists.
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements, this.OnReset);
		Messenger<CombatEvents,BaseMove>.addListener(CombatEvents.OnVerbStarted, this.OnVerbStarted);
        Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbCompleted, this.OnVerbCompleted);
		Messenger<EnemyEvents>.addListener(EnemyEvents.OnFreezePlayer, OnFreezePlayer);
		Messenger<EnemyEvents>.addListener(EnemyEvents.OnUnFreezePlayer, OnUnFreezePlayer);

	}


	private void OnFreezePlayer()
	{
		// Freezing and unfreezing the player both reposition the IceApe flocks.
		UpdateFlockTypePositions(MobDirector.EnemyType.IceApe);
	}

	private void OnUnFreezePlayer()
	{
		UpdateFlockTypePositions(MobDirector.EnemyType.IceApe);
	}

	private void OnReset()
	{
		this.flocks.Clear();
		InvokeManager.Remove(this.UpdateAllFlockPositions);
	}

	private void OnDisable()
	{

	}

    internal Flock CreateNewFlock(MobDirector.EnemyType type)
    {
		// Throws for an enemy type that Start did not map.
		var newFlock = ObjectPoolManager.createPooled(this.flockPrefabsByType[type].gameObject).GetComponent<Flock>();

		// Re-registered each time, so the every-tick update restarts after it was dropped for lack
		// of flocks.
		InvokeManager.Remove(this.UpdateAllFlockPositions);
		InvokeManager.Add(this.UpdateAllFlockPositions, 0f, -1);
	
        return newFlock;
    }

    private void OnVerbStarted(BaseMove move)
    {
        if (this.flocks != null)
        {
			foreach(var key in this.flocks.Keys)
			{
				// Only the front flock's rule is checked, since every flock of a type is pooled
				// from the same prefab.
				if(this.flocks[key].PeekFront() != null && this.flocks[key].PeekFront().CanBeNudgedByMoveBegin(move))
				{
					this.UpdateFlockTypePositions(key);
				}
			}
            
        }
    }

    private void OnVerbCompleted(BaseMove move)
    {
        if(this.flocks != null)
        {
			foreach(var key in this.flocks.Keys)
			{
				if(this.flocks[key].PeekFront() != null && this.flocks[key].PeekFront().CanBeNudgedByMoveEnd(move))
				{
					this.UpdateFlockTypePositions(key);

				}
			}
        }
    }

    internal void UpdateAllFlockPositions()
    {
		if(this.flocks != null && this.flocks.Keys != null)
        foreach(var key in this.flocks.Keys)
        {
            // Only constant-update types move here; the others move on player events or their own
            // timer.
            if (this.flocks[key].PeekFront() != null && this.flocks[key].PeekFront().ConstantUpdate)
            {
                this.UpdateFlockTypePositions(key);
            }
        }
    }

    public static void UpdatePosForType(MobDirector.EnemyType enemyType)
    {
        // Uses the field directly, so it needs Start or the singleton getter to have run first.
        _singleton.UpdateFlockTypePositions(enemyType);
    }

    private void UpdateFlockTypePositions(MobDirector.EnemyType enemyType)
    {
		if(flocks.ContainsKey(enemyType))
        {
            var allFlocks = flocks[enemyType];

            if(allFlocks.Count > 0 && allFlocks[0] != null)
            {
                var offsetAngleFromPlayer = 0f;

                // Within 0.1 units the bearing stays 0, since LookRotation needs a direction.
                if((Player.MonkeyOrPlayer.position - allFlocks[0].transform.position).FlatY().magnitude > .1f)
                    offsetAngleFromPlayer = Quaternion.LookRotation((Player.MonkeyOrPlayer.position - allFlocks[0].transform.position).FlatY(), Vector3.up).eulerAngles.y;

                for(int i=0; i<allFlocks.Count; i++)
                {
                    // Three flocks with a bearing of 30 degrees get angles of 30, 150 and 270,
                    // before any spin over time.
                    allFlocks[i].UpdateFlockPosition(offsetAngleFromPlayer, i, allFlocks.Count);
                }
            }
        }
    }

    public static Flock GetFlockFor(FlockUnit bird)
    {
        return singleton.getFlockFor(bird);
    }
    
    public static void RemoveFlock(MobDirector.EnemyType enemyType, Flock flockToRemove)
    {
        if (singleton != null)
		singleton.removeFlock(enemyType, flockToRemove);
    }

	private void removeFlock(MobDirector.EnemyType flockerType, Flock flockToRemove)
    {
        if(!this.flocks.ContainsKey(flockerType)) return;
        var flocksOfType = this.flocks[flockerType];
        if(flocksOfType.Contains(flockToRemove))
        {
            flocksOfType.Remove(flockToRemove);
        }

        if(flocksOfType.Count == 0)
        {
            this.flocks.Remove(flockerType);
        }

        if (this.flocks.Count == 0)
        {
            InvokeManager.Remove(this.UpdateAllFlockPositions);
        }
    }
	
	public Flock getFlockFor(FlockUnit bird)
	{
        // Created lazily in case this runs before Start.
        this.flocks = this.flocks != null ? this.flocks : new Dictionary<MobDirector.EnemyType, List<Flock>>();

        if(!this.flocks.ContainsKey(bird.enemyType))
        {
            var newFlock = this.CreateNewFlock(bird.enemyType);
            var flockList = new List<Flock>();
            flockList.Add(newFlock);
            
            this.flocks.Add(bird.enemyType, flockList);
            this.UpdateFlockTypePositions(bird.enemyType);
            return newFlock;
        }

        // Returns a flock but does not assign a slot; the caller still has to join it.
        var flockWithSlots = this.FlocksWithSlots(bird.enemyType);
        if(flockWithSlots.Length == 0)
        {
            var newFlock = this.CreateNewFlock(bird.enemyType);

            this.flocks[bird.enemyType].Add(newFlock);
            this.UpdateFlockTypePositions(bird.enemyType);
            return newFlock;
        }
        else
        {
            // Ascending by free slots, so the fullest flock with room wins; flocks with 1 and 3
            // free slots give the one with 1.
            System.Array.Sort(flockWithSlots, this.SortByEmptiness);
            return flockWithSlots[0];
        }
	}

    int SortByEmptiness(Flock a, Flock b)
    {
        return a.FreeSlots().Length - b.FreeSlots().Length;
    }

    

    public static bool OnlyAllowAttackWhileInFormation(FlockUnit unit)
    {
        if(singleton != null)
        {
            // Reads the prefab's setting, not a live flock's.
            return singleton.flockPrefabsByType[unit.enemyType].OnlyAllowAttackWhileInFormation;
        }
        return false;
    }

    public static bool IgnorePeriodocAttacks(FlockUnit unit)
    {
        if (singleton != null)
        {
            return singleton.flockPrefabsByType[unit.enemyType].IgnorePeriodicAttacks();
        }
        return false;
    }

    private Flock[] FlocksWithSlots(MobDirector.EnemyType enemyType)
    {
        // Throws KeyNotFoundException for a type with no entry; getFlockFor checks for the key
        // before calling this.
        return flocks[enemyType].Where(n => n.FreeSlots().Length > 0).ToArray();
    }
}

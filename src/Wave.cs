/*
 * Drives one level's enemy spawning. On a matching start signal it builds a queue of shots and
 * fires them one at a time through InvokeManager, waiting TimeToSpawnAt scaled by
 * MaxDelayAfterLastWaveHoldUp before each. A shot that MobDirector cannot fit moves to an overflow
 * list, which is retried on enemy despawns. A HoldUpNextWave shot pauses scheduling until the
 * enemy wipe-out event. In endless mode the shots come from other Wave components used as
 * magazines and are rescaled by the player's score.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class Wave : MonoBehaviour
{
	[System.Serializable]
	public class EnemyShot : System.ICloneable
	{
		/// <summary>
		/// A fraction of MaxDelayAfterLastWaveHoldUp to wait after the previous shot fires; 0.1
		/// with the default 30 gives 3 seconds.
		/// </summary>
		public float TimeToSpawnAt;
		public SpawnBox SpawnTarget;
		public GameObject prefabToSpawn;
		public bool HoldUpNextWave;
		public int numberToSpawn = 1;
		public float timeBetweenSpawns = .25f;

		public GameObject GetNextSpawnPrefab()
		{
			return prefabToSpawn;
		}

		/// <summary>
		/// Builds a new shot with the same six field values; SpawnTarget and prefabToSpawn still
		/// reference the same objects.
		/// </summary>
		public object Clone()
		{
			return new EnemyShot
			{
				TimeToSpawnAt = this.TimeToSpawnAt,
				SpawnTarget = this.SpawnTarget,
				prefabToSpawn = this.prefabToSpawn,
				numberToSpawn = this.numberToSpawn,
				timeBetweenSpawns= this.timeBetweenSpawns,
				HoldUpNextWave = this.HoldUpNextWave
			};
		}
	}

	#region leveleditor
	public ArenaController.ArenaNumber Level = ArenaController.ArenaNumber.TutorialLevel;
	public float MaxDelayAfterLastWaveHoldUp = 30;
	public float currentWaveTime = 0;
	public StylesUnlocks styleToUnlock; //Set this to the style that will be unlocked when the player clears this wave
	public int UnlockAbilityAt = 100;
	public List<EnemyShot> shotStack = new List<EnemyShot>(); //These will be spawned in order
	#endregion

	private int _numHeldupsPassed;	
	private List<EnemyShot> orderedShots = new List<EnemyShot>();
	/// <summary>
	/// Shots that MobDirector could not fit when they came due, retried on enemy despawns.
	/// </summary>
	private List<EnemyShot> overflowShots = new List<EnemyShot>();
	private List<Wave> _arsenal; //Different magazines of waves to pick from for endless mode
	private Dictionary<Wave,int> _numberOfShotUses; //Dictionary per magazine to keep track of how often it's been used. Limiting repetition makes it feel more endless-y
	public float MinTimeAfterHoldup = 1;
	private bool isEndlessMode;
	private bool playing = false;
	private bool started = false;
	/// <summary>
	/// True from the start of a hold-up shot until the next wipe-out; it stops the wave clock and
	/// the scheduling chain.
	/// </summary>
	private bool heldUp;
	private int _wavesLeft;
	private int numConcurrentWaves;
	public float MaxScoreDifficulty = 10000; //This is the number of score that will max out the difficulty to its hardest specification
	private EnemyShot currentShot; //the shot we're running right now, for checking mini wave complete
	internal StylesUnlocks GetUnlock()
	{
		return styleToUnlock;
	}

	private void Awake()
	{
		if (Level == ArenaController.ArenaNumber.EndlessModeLevel)
		{
			DoEndlessModeSetup();
		}
	}

	void Start () 
	{
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements, OnReset);
		// Every Wave listens, but StartWave acts only for the one whose Level matches the
		// signalled number.
		Messenger<EnemyEvents,int>.addListener(EnemyEvents.SignalStartWave, StartWave);
	}

	private void DoEndlessModeSetup()
	{
		isEndlessMode = true;		
		_arsenal = new List<Wave>();
		_numberOfShotUses = new Dictionary<Wave, int>();
		// Only waves whose Level comes after EndlessModeLevel in enum order become magazines.
		// Shuffling before LINQ's stable OrderBy leaves magazines of equal score in random order.
		List<Wave> waves = MobDirector.singleton.gameObject.GetComponentsInChildren<Wave>().ToList().Shuffled();
		for (int i = 0; i < waves.Count; i++)
		{
			Wave wave = waves[i];
			if (wave != this)
			{
				if (wave.Level > ArenaController.ArenaNumber.EndlessModeLevel)
				{
					_arsenal.Add(wave);
					_numberOfShotUses.Add(wave, 0);
				}
			}
		}

		if (_arsenal.Count > 0)
			_arsenal = _arsenal.OrderBy(n => n.GetTotalBaseWaveScore()).ToList();

	}

	private Wave GetPseudoRandomMagazine()
	{
		// Unused magazines (use count 0) sort first, then those with cheap or rarely used shots.
		// With five magazines, difficulty 0 rolls within 0..1, nearly always index 0; full
		// difficulty rolls within 0..4.
		List<Wave> availableWaves = _arsenal.Where(n=>n.shotStack.Count > 0)
			.OrderBy(n => _numberOfShotUses[n]*n.GetTotalBaseWaveScore())
			.ToList();
		if (availableWaves != null && availableWaves.Count > 0)
		{
			float randomRange = Random.Range(0,Mathf.Lerp(.25f,1,GetDifficultyFraction())*(availableWaves.Count-1));
			Wave wave = availableWaves[(int)randomRange];
			if (_numberOfShotUses.ContainsKey(wave))
				_numberOfShotUses[wave]++;
			return wave;

		}
		else
		{
			Debug.Log("No Endles Mode Magazine Waves set up. Using Endless Mode Waves Instead");
			// Without magazines, the level falls back to its own shotStack and stops acting as
			// endless.
			isEndlessMode = false;
			return this;
		}
	}

	private int SortWaves(EnemyShot x, EnemyShot y)
	{
		if (x.TimeToSpawnAt-y.TimeToSpawnAt > 0)
		   return 1;
		return -1;
	}

	private void OnEnemyWipeOut()
	{
		// Runs once per cleared hold-up: the clock restarts and this handler unsubscribes until
		// the next hold-up shot adds it again.
		currentWaveTime = 0;
		heldUp = false;
		_numHeldupsPassed++;
		Messenger<EnemyEvents>.removeListener(EnemyEvents.OnEnemyWipeOut,OnEnemyWipeOut);
		
		if (orderedShots.PeekFront()!=null)
		{
			
			if (Level != ArenaController.ArenaNumber.TutorialLevel)
			{
				if (Level != ArenaController.ArenaNumber.EndlessModeLevel)
				{
					// Each remaining hold-up shot ends one wave, so their count is the number of
					// waves left, shown two seconds later.
					_wavesLeft = orderedShots.Where(n => n.HoldUpNextWave == true).Count();
					InvokeManager.Add(PopupWavesLeft, 2f, true);
				}
				GamePlayUI.PopupText("Wave Clear!!!");
				GamePlayUI.LockoutPopupsFor(.15f);
			}
			// currentWaveTime is already 0 here. With TimeToSpawnAt 0.1, the default 30 and
			// MinTimeAfterHoldup 1, the next shot fires after 0.1*30-0+1 = 4 seconds.
			InvokeManager.Add(TryFireWave, orderedShots.PeekFront().TimeToSpawnAt*MaxDelayAfterLastWaveHoldUp-currentWaveTime+MinTimeAfterHoldup);
		}
	}

	private void PopupWavesLeft()
	{
		// Shows FINAL WAVE for 1 and a count for any other value up to 3; nothing is shown above
		// 3.
		if (_wavesLeft==1)
			GamePlayUI.PopupTextSmall("FINAL WAVE!");
		else if (_wavesLeft <=3)
		{
			GamePlayUI.PopupTextSmall(_wavesLeft + " Waves Left!");									
		}
		
	}
	
	public void StartWave(int currentLevel)
	{		
		// These cancellations run on every start signal, before the level check, so any signal
		// also stops this wave's pending shot and wipe-out handler.
		Messenger<EnemyEvents>.removeListener(EnemyEvents.OnEnemyWipeOut,OnEnemyWipeOut);	
		InvokeManager.Remove(TryFireWave);
		if (currentLevel == (int)Level)
		{
			_numHeldupsPassed = 0;
			currentWaveTime = 0;
			playing = true;
			started = true;
			numConcurrentWaves = 0;
			overflowShots.Clear();
			orderedShots = ListExtensions.Clone(shotStack) as List<EnemyShot>;
			if (isEndlessMode)
			{
				orderedShots = ListExtensions.Clone(GetPseudoRandomMagazine().shotStack) as List<EnemyShot>;
				AdaptForDynamicDifficulty(ref orderedShots);
			}
			if (orderedShots !=null && orderedShots.PeekFront()!=null)
			{
				InvokeManager.Add(TryFireWave, orderedShots.PeekFront().TimeToSpawnAt*MaxDelayAfterLastWaveHoldUp);
			}
		}
	}

	/// <summary>
	/// This adapts the given waves based on the score of the player vs the max score that we want the player to have to be considered at max difficulty
	/// </summary>
	private void AdaptForDynamicDifficulty(ref List<EnemyShot> orderedShots)
	{		
		float fraction = GetDifficultyFraction();
		for (int i = 0; i < orderedShots.Count; i++)
		{
			EnemyShot shot = orderedShots[i];
			// At fraction 0.5, TimeToSpawnAt 1 becomes 0.75, timeBetweenSpawns 0.25 becomes
			// Lerp(0.375, 0.125, 0.5) = 0.25, and numberToSpawn 2 becomes ceil(2*2.5) = 5, clamped
			// to 1..MaxEnemies.
			shot.TimeToSpawnAt = Mathf.Lerp(shot.TimeToSpawnAt, shot.TimeToSpawnAt * .5f, fraction);
			shot.SpawnTarget = GetFurthestSpawnBox();
			shot.timeBetweenSpawns = Mathf.Lerp(shot.timeBetweenSpawns * 1.5f, shot.timeBetweenSpawns * .5f, fraction);
			shot.numberToSpawn = Mathf.Clamp(Mathf.CeilToInt(shot.numberToSpawn * (1+fraction*3)),1,MobDirector.singleton.MaxEnemies);
		}
	}

	public float GetDifficultyFraction()
	{
		// Score as a share of MaxScoreDifficulty, clamped to 0..1; a score of 2500 against the
		// default 10000 gives 0.25.
		return Mathf.Clamp01(Player.player.score.GetScore() / MaxScoreDifficulty);
	}

	private SpawnBox GetFurthestSpawnBox()
	{
		return MobDirector.FurthestSpawnBoxFrom(Player.MonkeyOrPlayer);
	}

	private void TryFireWave()
	{
		if (orderedShots != null && orderedShots.PeekFront() != null)
		{
			// Either way the front shot leaves the queue, into a coroutine or onto the front of
			// overflow.
			if (MobDirector.CanSpawnWave(orderedShots.PeekFront()))
			{				
				StartCoroutine("ShootWave", orderedShots.PopFront());
			}
			else
			{
				overflowShots.PushFront(orderedShots.PopFront());
				Messenger<EnemyEvents, BaseUnit>.addListener(EnemyEvents.OnEnemyDeSpawned, OnEnemyDespawned);
			}

			// When endless mode drains the queue, it refills with one magazine, plus up to three
			// more while GenerativeHoldUp returns false. It then marks the last shot as a hold-up.
			if (isEndlessMode && orderedShots.Count == 0)
			{
				orderedShots.AddRange(ListExtensions.Clone(GetPseudoRandomMagazine().shotStack) as List<EnemyShot>);
				for (int i = 0; !GenerativeHoldUp() && i < 3; i++)
				{
					orderedShots.AddRange(ListExtensions.Clone(GetPseudoRandomMagazine().shotStack) as List<EnemyShot>);
				}
				Messenger<EnemyEvents>.addListener(EnemyEvents.OnEnemyWipeOut, OnEnemyWipeOut);
				orderedShots.Last().HoldUpNextWave = true;
				AdaptForDynamicDifficulty(ref orderedShots);
			}
			// StartCoroutine runs ShootWave up to its first yield at once, so a hold-up shot fired
			// above has already set heldUp and the chain stops here; OnEnemyWipeOut restarts it.
			if (!heldUp){
				if (orderedShots.PeekFront() != null)
				{
					// The delay is measured from this call, so TimeToSpawnAt is a gap after the
					// previous shot, not an absolute time.
					InvokeManager.Add(TryFireWave, Mathf.Max(0f,orderedShots.PeekFront().TimeToSpawnAt * MaxDelayAfterLastWaveHoldUp));
				}
			}
		}
	}

	private void Update () 
	{
		if (playing && !heldUp)
		{
			currentWaveTime+=Time.deltaTime;
		}
	}

	private IEnumerator ShootWave(EnemyShot shot)
	{
		currentShot = shot;
		numConcurrentWaves++;
		MobDirector.ReserveSlotsForWave(shot);
		if (shot.HoldUpNextWave)
		{
			heldUp = true;
			Messenger<EnemyEvents>.addListener(EnemyEvents.OnEnemyWipeOut, OnEnemyWipeOut);
		}

		
		while (shot.numberToSpawn > 0)
		{
			// Decided before this spawn: a FearLine prefab adds a Tigger spawn only while none is
			// active.
			bool spawnAtigger = shot.prefabToSpawn.GetComponent<FearLine>() != null && MobDirector.GetNumberOfActive(MobDirector.EnemyType.Tigger) == 0;
			// numberToSpawn drops only when CreateMob returns an object, so a failed spawn is
			// retried after the same delay.
			if (shot.SpawnTarget.CreateMob(shot.GetNextSpawnPrefab())!=null)
				shot.numberToSpawn--;
			if (spawnAtigger)
			{
				TryTiggerSpawn(shot);
			}
			if (shot.timeBetweenSpawns == 0)
			{
				yield return null;
			}
			else
			{
				yield return new WaitForSeconds(shot.timeBetweenSpawns);
			}
		}
		currentShot = null;
		numConcurrentWaves--;
		
		yield return null;
	}

	private void TryTiggerSpawn(EnemyShot shot)
	{
		shot.SpawnTarget.CreateMob(MobDirector.GetSpawnPrefabForEnemyType(MobDirector.EnemyType.Tigger));
	}

	private void SpawnTigger(){
		GetFurthestSpawnBox().CreateMob(MobDirector.GetSpawnPrefabForEnemyType(MobDirector.EnemyType.Tigger));
	}

	private bool GenerativeHoldUp()
	{
		if (isEndlessMode)
		{
			float fraction = GetDifficultyFraction();			
			// Below a fraction of about 0.71 the square is under 0.5, so this always returns true;
			// only higher difficulty lets TryFireWave chain extra magazines.
			if (Random.Range(0, Mathf.Pow(fraction,2)) < .5f)
			{
				return true;
			}
		}
		return false;
	}


	private void OnEnemyDespawned(BaseUnit enemy)
	{
		if (overflowShots.Count > 0)
		{
			// On the endless level, pending overflow shots are dropped rather than retried, so the
			// listener is removed at once.
			if (Level == ArenaController.ArenaNumber.EndlessModeLevel)
			{
				overflowShots.Clear();
			}
			// Walks backwards so that removing the current entry does not shift entries not yet
			// visited.
			for (int i = overflowShots.Count - 1; i >= 0; i--)
			{
				if (MobDirector.CanSpawnWave(overflowShots[i]))
				{				
					StartCoroutine("ShootWave", overflowShots[i]);
					overflowShots.Remove(overflowShots[i]);
					Debug.Log("Cleared an overflow wave when "+ enemy.name + " unspawned");
				}
			}

			if (overflowShots.Count == 0)
			{
				Debug.Log("Cleared overflow waves: stopped listening for enemy deaths");
				Messenger<EnemyEvents,BaseUnit>.removeListener(EnemyEvents.OnEnemyDeSpawned, OnEnemyDespawned);
			}
		}
	}

	private void OnReset()
	{
		if (started)
		{
			Messenger<EnemyEvents,BaseUnit>.removeListener(EnemyEvents.OnEnemyDeSpawned, OnEnemyDespawned);
			// Stopped ShootWave coroutines skip their own decrement, so numConcurrentWaves is
			// zeroed by hand below.
			StopAllCoroutines();
			InvokeManager.Remove(TryFireWave);
			orderedShots.Clear();
			overflowShots.Clear();		
			playing = false;
			started = false;
			heldUp = false;
			currentWaveTime = 0;
			numConcurrentWaves = 0;
		}
	}

	internal bool IsFinished()
	{
		// Never true in endless mode. Otherwise every queue must be empty, no shot still spawning
		// and no Tigger active.
		return !isEndlessMode && numConcurrentWaves == 0
		 && orderedShots.Count == 0
		  && overflowShots.Count == 0
		   && started && MobDirector.GetNumberOfActive(MobDirector.EnemyType.Tigger) == 0;
	}

	public int GetTotalBaseWaveScore()
	{
		int score = 0;
		for (int i = 0; i < shotStack.Count; i++)
		{
			// A shot of 4 enemies with Score 50 adds 200; a shot without a prefab or ScoreValue
			// adds nothing.
			if (shotStack[i].prefabToSpawn != null && shotStack[i].prefabToSpawn.GetComponent<ScoreValue>() != null)
				score += shotStack[i].prefabToSpawn.GetComponent<ScoreValue>().Score * shotStack[i].numberToSpawn;
		}
		return score;
	}

	public bool HasTypeLeftToSpawnBeforeNextHoldUp(MobDirector.EnemyType enemyType)
	{
		// Scans the current shot, then overflow, then the queue. It returns true at the first shot
		// of this type with mobs left and false at the first hold-up before that. Every prefab
		// reached needs a FlockUnit, since its enemyType is read unchecked.
		if (currentShot != null && currentShot.prefabToSpawn != null)
		{
			if (currentShot.prefabToSpawn.GetComponent<FlockUnit>().enemyType == enemyType)
			{
				if (currentShot.numberToSpawn > 0)
				{
					Debug.Log("found mobs left to spawn in the current wave");
					return true;
				}
				else
				{
					if (currentShot.HoldUpNextWave)
					{
						return false;
					}
				}
			}
		} else {
			Debug.Log("Currentshot not found. This means it finished. Or does it?");
		}
		if (overflowShots!= null && overflowShots.Count > 0)
		{
			for (int i = 0; i < overflowShots.Count; i++)
			{
				EnemyShot shot = overflowShots[i];
				if (enemyType == shot.prefabToSpawn.GetComponent<FlockUnit>().enemyType )
				{
					if (shot.numberToSpawn > 0)
					{
						Debug.Log("Found mobs left to spawn in overflow before the holdup was found");
						
						return true;
					}
				}
				if (shot.HoldUpNextWave)
				{
					Debug.Log("Found a holdup in overflow without finding anyone left to spawn");
					return false;
				}
			}
		}
		else
		{
			Debug.Log("There's no overflow shots. looking in ordered shots.");
		}
		// While held up with none of this type active, later queued shots belong to the next wave
		// and are not counted.
		if (heldUp && MobDirector.GetNumberOfActive(enemyType)==0)
		{
			Debug.Log("Held up and there's no active enemies");
			return false;
		}
		Debug.Log("Number of " + enemyType + " : " + MobDirector.GetNumberOfActive(enemyType));
		for (int i = 0; i < orderedShots.Count; i++)
		{
			EnemyShot shot = orderedShots[i];
			if (enemyType == shot.prefabToSpawn.GetComponent<FlockUnit>().enemyType )
			{
				if (shot.numberToSpawn > 0)
				{
					Debug.Log("Found mobs left to spawn before the holdup was found");
					return true;
				}
			}
			if (shot.HoldUpNextWave)
			{
				Debug.Log("Found a holdup without finding anyone left to spawn");
				return false;
			}
		}
		

		Debug.Log("No holdups found");
		return false;
	}

	public bool IsMiniWaveComplete()
	{
		// Complete once the running shot has spawned all its mobs and no Tigger is active, or when
		// there is no running shot.
		if (currentShot!=null)
			return currentShot.numberToSpawn <= 0 && MobDirector.GetNumberOfActive(MobDirector.EnemyType.Tigger) == 0;
		return currentShot == null;
	}



}

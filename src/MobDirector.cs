/*
 * Keeps the lists and counts of live enemies, caps them at MaxEnemies, and tells spawners whether
 * a wave or a single mob may spawn. Enemy spawn and death messages keep the static lists and the
 * reserved-slot count in step: a wave reserves slots first, and each spawn releases one. When the
 * last live enemy dies, a check one frame later asks the current wave whether it is finished and
 * posts the arena win. The class also maps each enemy type to its prefab and picks the spawn box
 * furthest from a given transform.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

public class MobDirector : MonoBehaviour {	
	public enum EnemyType {
		StrongHorn=0,  
		FearLine=1,
		Vermin=2,
		IceApe=3,
		Howler=4,
		Dummy=5,
		Tigger=6
	}
	/// <summary>
	/// Filled once in Start with the first prefab whose runtime type exactly matches each enum
	/// value; subclasses don't match.
	/// </summary>
	Dictionary<EnemyType, BaseUnit> enemyTypes = new Dictionary<EnemyType, BaseUnit>();
	
	public static List<BaseUnit> allActiveEnemies = new List<BaseUnit>();
	/// <summary>
	/// A type's entry is added on its first spawn and removed when its last enemy dies, so a
	/// missing key means zero active.
	/// </summary>
	public static Dictionary<EnemyType, List<BaseUnit>> activeEnemiesByType = new Dictionary<EnemyType, List<BaseUnit>>();
	
	/// <summary>
	/// Slots promised to waves whose enemies have not spawned yet; counted against MaxEnemies in
	/// SlotsLeft.
	/// </summary>
	private static int ReservedSlots = 0;
	public int MaxEnemies = 30;
	/// <summary>
	/// With MaxEnemies 30, 5 reserved and 20 active, 5 slots are left. The result is not clamped,
	/// so it can fall below zero.
	/// </summary>
	public static int SlotsLeft { get { return singleton.MaxEnemies - ReservedSlots - allActiveEnemies.Count; }}
		
	internal Player player;
	Wave[] waves;
	internal ArenaController arenaController;
	
	private static MobDirector _singleton;
	public static MobDirector singleton {
		get {
			// Falls back to a scene search, then to instantiating the prefab from MainGameScene,
			// so callers that arrive before Start still get an instance.
			if (_singleton == null){
				_singleton = FindObjectOfType(typeof(MobDirector)) as MobDirector;
				if (_singleton == null){
					GameObject prefab = MainGameScene.instance.mobDirectorPrefab.gameObject;
					GameObject go = Instantiate(prefab) as GameObject;
					 _singleton = go.GetComponent<MobDirector>();
				}
			}
			return _singleton;
		}
	}
	List<SpawnBox> _allSpawnBoxs;
	Vector3 _searchPosition;
	
	/// <summary>
	/// Ascending by Level, so waves[i] lines up with the arena level used as an index in
	/// GetCurrentWave.
	/// </summary>
	int SortByLevelID(Wave a, Wave b){
		return a.Level - b.Level;
	}
	void Start() {
		_singleton = this;
		waves = FindObjectsOfType(typeof(Wave)) as Wave[];
		_allSpawnBoxs = new List<SpawnBox>(FindObjectsOfType(typeof(SpawnBox)) as SpawnBox[]);
		System.Array.Sort(waves, SortByLevelID);
		// Waves begin when the arena intro ends, not when Start runs.
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnEndArenaIntro, StartWave);		
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements, OnReset);	
		
		Messenger<HighLevelEvents, StylesUnlocks>.addListener(HighLevelEvents.OnUnlockAbility, OnClearSightLevelUp);	
		
		Messenger<EnemyEvents, BaseUnit>.addListener(EnemyEvents.OnEnemySpawned, OnEnemySpawned);
		
		Messenger<EnemyEvents, BaseUnit>.addListener(EnemyEvents.OnEnemyDied, OnEnemyDied);
		
		Messenger<EnemyEvents, BaseUnit>.addListener(EnemyEvents.OnEnemyDeSpawned, OnEnemyDeSpawned);
		
		Messenger<EnemyEvents>.addListener(EnemyEvents.OnExitBastardMode, OnExitBastardMode);		
		
		Messenger<EnemyEvents>.addListener(EnemyEvents.OnEnterBastardMode, OnEnterBastardMode);		
		
		arenaController = FindObjectOfType(typeof(ArenaController)) as ArenaController;
		player = FindObjectOfType(typeof(Player)) as Player;
		
		var baseEnemyPrefabs = MainGameScene.instance.prefabEnemies;
		
		// First throws if no prefab of that exact type is in the list, so every enum value needs a
		// matching prefab.
		enemyTypes.Add(EnemyType.FearLine, baseEnemyPrefabs.Where(n => n.GetType() == typeof(FearLine)).First());
		enemyTypes.Add(EnemyType.Howler, baseEnemyPrefabs.Where(n => n.GetType() == typeof(Howler)).First());
		enemyTypes.Add(EnemyType.IceApe, baseEnemyPrefabs.Where(n => n.GetType() == typeof(IceApe)).First());
		enemyTypes.Add(EnemyType.StrongHorn, baseEnemyPrefabs.Where(n => n.GetType() == typeof(StrongHorn)).First());
		enemyTypes.Add(EnemyType.Vermin, baseEnemyPrefabs.Where(n => n.GetType() == typeof(Vermin)).First());
		enemyTypes.Add(EnemyType.Dummy, baseEnemyPrefabs.Where(n => n.GetType() == typeof(Dummy)).First());
		enemyTypes.Add(EnemyType.Tigger, baseEnemyPrefabs.Where(n => n.GetType() == typeof(Tigger)).First());
	}
	/// <summary>
	/// Clears the shared static lists and reservations and returns to bastard mode, the same state
	/// a fresh instance starts in.
	/// </summary>
	void OnReset()	{
		bastardMode = true;
		activeEnemiesByType.Clear();
		allActiveEnemies.Clear();
		ReservedSlots = 0;
	}
	
	private bool bastardMode = true;
	public static bool IsBastardMode(){
		return singleton.bastardMode;
	}
	void OnExitBastardMode(){
		bastardMode = false;
	}
	void OnEnterBastardMode(){
		bastardMode = true;
	}
	
	void OnClearSightLevelUp(StylesUnlocks clearSightLevel) {
		
	}
	
	void OnEnemySpawned( BaseUnit enemy) {
		
		// The type comes from the FlockUnit component, not from the BaseUnit's class.
		EnemyType type = enemy.GetComponent<FlockUnit> ().enemyType;
		if (!activeEnemiesByType.ContainsKey(type)){
			activeEnemiesByType.Add(type, new List<BaseUnit>());			
		}
		activeEnemiesByType[type].AddUnique(enemy);		
		allActiveEnemies.AddUnique(enemy);
		// Each spawn consumes one reserved slot; the clamp at zero covers spawns that had no
		// reservation.
		ReservedSlots = Mathf.Max(0, ReservedSlots - 1);
		
		// Exact equality, so the message fires once, when the count reaches the cap.
		if (allActiveEnemies.Count == MaxEnemies) {
			Messenger<EnemyEvents>.postMessage(EnemyEvents.OnEnemyUnitsMaxedOut);
		}
	}
	
	void OnEnemyDeSpawned(BaseUnit e){
	}
	
	void OnEnemyDied(BaseUnit enemy) {
		
		// Checked before the removals below, while the dying enemy is still in the list.
		if (allActiveEnemies.Count == 1 && allActiveEnemies.Contains(enemy)) {
			// This "last" enemy is removed this frame.
			Messenger<EnemyEvents>.postMessage(EnemyEvents.OnEnemyWipeOut);
			StartCoroutine("DelayedEndGameCheck",enemy);
		}
		
		EnemyType type = enemy.GetComponent<FlockUnit> ().enemyType;
		if (activeEnemiesByType.ContainsKey(type)){
			activeEnemiesByType[type].RemoveUnique(enemy);
			if (activeEnemiesByType[type].Count == 0){
				activeEnemiesByType.Remove(type);
			}
		}
		allActiveEnemies.RemoveUnique(enemy);
	}
	// I needed to add a 1 frame delay so enemies that were working at 0 health
	// hadn't made it to disable stage yet. Only if enemies == 1 so shouldn't be too heavy
	IEnumerator DelayedEndGameCheck(BaseUnit enemy) {
		yield return null;
		// Runs a frame after the last death; a finished wave means the arena is won.
		if (GetCurrentWave().IsFinished()) {
			Debug.Log("Finished arena");
			Messenger<HighLevelEvents, BaseUnit>.postMessage(HighLevelEvents.OnWinArenaByClearOut, enemy);
		}
	}
	
	public static int GetNumberOfActive(EnemyType enemyType) {
		return singleton.getNumberOfActive (enemyType);
	}
	
	int getNumberOfActive(EnemyType enemyType) {
		if (!activeEnemiesByType.ContainsKey(enemyType)){
			return 0;
		}
		return activeEnemiesByType[enemyType].Count;
	}
	
	public static Wave GetCurrentWave() {
		// Relies on waves being sorted by Level in Start, with one wave per arena level, because
		// the enum value is used as the array index.
		return singleton.waves[(int)singleton.arenaController.CurrentLevel];
	}
	
	void OnEnemyWipeOut() {
	}
	
	void OnEnemyUnitsMaxedOut() {
	}
	
	public static bool CanSpawnWave(Wave.EnemyShot enemyShot) {
		if (singleton.MaxEnemies < enemyShot.numberToSpawn) {
			Debug.Log("Warning: enemies in wave exceed number of enemies allowed, EVER. This wave will halt all others.");
		}
		// SlotsLeft never exceeds MaxEnemies, so a shot larger than MaxEnemies always gets false
		// here.
		return SlotsLeft >= enemyShot.numberToSpawn;
	}
	
	public static bool CanSpawnNewMob() {
		// Ignores reserved slots, so mobs of a wave that already reserved space can still be
		// created.
		return allActiveEnemies.Count < singleton.MaxEnemies;
	}
	
	public static void ReserveSlotsForWave(Wave.EnemyShot shot) {
		// Adds without checking SlotsLeft; each later spawn message gives one slot back.
		ReservedSlots += shot.numberToSpawn;
	}
	public static GameObject GetSpawnPrefabForEnemyType(EnemyType enemyType) {
		return singleton.enemyTypes[enemyType].gameObject;
	}
	
	void StartWave() {
			// The tutorial level posts no wave start.
			if (ArenaController.Instance.CurrentLevel != ArenaController.ArenaNumber.TutorialLevel)
				Messenger<EnemyEvents,int>.postMessage(EnemyEvents.SignalStartWave, (int)ArenaController.Instance.CurrentLevel);
	}
	
	internal static SpawnBox FurthestSpawnBoxFrom(Transform searchtransform) {
		return singleton.GetFurthestSpawnBox(searchtransform);
	}
	SpawnBox GetFurthestSpawnBox(Transform searchtransform) {
		_searchPosition = searchtransform.position.FlatY();
		// Sorts the shared list in place on every call; the comparator reads the _searchPosition
		// set just above.
		_allSpawnBoxs.Sort(SortSpawnBoxByDistance);
		// Returns null when the scene has no SpawnBox.
		return _allSpawnBoxs.FirstOrDefault();
	}
	int SortSpawnBoxByDistance(SpawnBox a, SpawnBox b){
		float sqrDistancea = (a.collider.bounds.center.FlatY() - _searchPosition).sqrMagnitude;
		float sqrDistanceb = (b.collider.bounds.center.FlatY() - _searchPosition).sqrMagnitude;
		if (Mathf.Abs(sqrDistancea - sqrDistanceb) < float.Epsilon){
			return 0;
		}
		// The order is inverted, so the nearer box sorts later. With squared distances 4 for a and
		// 9 for b, this returns 1, the box at 9 comes first, and it is returned as the furthest.
		return sqrDistancea < sqrDistanceb ? 1 : -1;
	}
}

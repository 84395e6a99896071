using UnityEngine;

public class SpawnBox : MonoBehaviour {
	void Start () {
	}
	
	internal GameObject CreateMob(GameObject prefab) {
		if(MobDirector.CanSpawnNewMob()){			
			var pt = new Vector3(Random.Range(-.5f, .5f), 0, Random.Range(-.5f, .5f));
			var pw = transform.TransformPoint(pt);
			var rot = Quaternion.Euler(0, Random.Range(0, 360), 0);
			// You shouldn't really need to adjust for height here.
			// You should set your terrain height locally to zero
			var go = ObjectPoolManager.createPooled(prefab, pw.FlatY(), rot);
			return go;
		}
		return null;
	}
}

/*
 * Hands out GameObjects from one ObjectPool per prefab and takes them back. Each object handed out
 * is mapped to its pool until it is returned, so returning it twice, or returning an object the
 * manager did not hand out, does nothing. What it hands out gets OnSpawn. The one manager is
 * created on first use and kept across scene loads; returned objects are parked under it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolManager : MonoBehaviour
{
	public static ObjectPoolManager instance
	{
		get
		{
			if (!_instance)
			{
				GameObject manager = new GameObject("ObjectPoolManager");
				_instance = manager.AddComponent<ObjectPoolManager>();
				DontDestroyOnLoad(manager);
			}
			return _instance;
		}
	}
	private static ObjectPoolManager _instance;

	private Dictionary<GameObject, ObjectPool> pools = new Dictionary<GameObject, ObjectPool>();
	private Dictionary<GameObject, ObjectPool> handedOut = new Dictionary<GameObject, ObjectPool>();

	public static GameObject createPooled(GameObject prefab)
	{
		return createPooled(prefab, prefab.transform.position, prefab.transform.rotation);
	}

	public static GameObject createPooled(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		ObjectPool pool;
		if (!instance.pools.TryGetValue(prefab, out pool))
		{
			pool = new ObjectPool();
			pool.prefab = prefab;
			instance.pools[prefab] = pool;
		}
		GameObject obj = pool.instantiate(position, rotation);
		instance.handedOut[obj] = pool;
		obj.SendMessage("OnSpawn", SendMessageOptions.DontRequireReceiver);
		return obj;
	}

	public static void destroyPooled(GameObject obj)
	{
		ObjectPool pool;
		if (instance.handedOut.TryGetValue(obj, out pool))
		{
			instance.handedOut.Remove(obj);
			pool.recycle(obj);
		}
	}

	public static void destroyPooled(GameObject obj, float delay)
	{
		instance.StartCoroutine(instance.DestroyPooledAfter(obj, delay));
	}

	IEnumerator DestroyPooledAfter(GameObject obj, float delay)
	{
		yield return new WaitForSeconds(delay);
		destroyPooled(obj);
	}

	public static int getNumActivePooledObjectsByPrefab(GameObject prefab)
	{
		ObjectPool pool;
		return instance.pools.TryGetValue(prefab, out pool) ? pool.NumActive : 0;
	}
}

/*
 * Reuses GameObjects made from prefab instead of creating new ones each time. instantiate takes a
 * parked object from the queue, or makes a new one when the queue is empty. recycle sends
 * OnUnSpawn, deactivates the object, parks it under ObjectPoolManager.instance and queues it.
 * NumActive counts objects handed out and not yet recycled.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool {
	public GameObject prefab;
	public Queue<GameObject> pool;
	private int counter = 0;
	private int numActive = 0;

	public ObjectPool() {
		this.pool = new Queue<GameObject>();
	}

	public int NumActive {
		get {
			return numActive;
		}
	}
	public int Count {
		get {
			return pool.Count;
		}
	}
	public GameObject instantiate( Vector3 position, Quaternion rotation ) {

		GameObject go;

		if ( pool.Count == 0 ) {
			go = Object.Instantiate( prefab, position, rotation ) as GameObject;
			// Only new instances get the counter suffix, so each created object has a distinct
			// name, such as a prefab clone ending in 0, then 1.
			go.name = go.name + counter;
			counter++;
		} else {
			go = pool.Dequeue();

			// Detached from the manager that recycle parented it to, before it is placed and
			// reactivated.
			go.transform.parent = null;
			go.transform.position = position;
			go.transform.rotation = rotation;
			go.SetActiveRecursively( true );
		}

		numActive++;
		return go;
	}

	public void recycle( GameObject obj ) {

		obj.SendMessage( "OnUnSpawn", SendMessageOptions.DontRequireReceiver );

		obj.SetActiveRecursively( false );
		obj.transform.parent = ObjectPoolManager.instance.gameObject.transform;

		pool.Enqueue( obj );
		numActive--;
	}
}

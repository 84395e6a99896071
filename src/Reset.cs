/*
 * Remembers the world position and rotation at Start and restores them on each MessageType.OnReset
 * message, putting any rigidbody to sleep so it rests at that pose.
 */
using UnityEngine;

public class Reset : MonoBehaviour {
	Vector3 startPos = Vector3.zero;
	Quaternion startRot = Quaternion.identity;

	void Start() {
		Messenger<MessageType>.addListener( MessageType.OnReset, OnReset );

		startPos = transform.position;
		startRot = transform.rotation;
	}

	void OnReset() {
		transform.position = startPos;
		transform.rotation = startRot;
		if ( rigidbody != null )
			rigidbody.Sleep();
	}

	void OnDestroy() {
		Messenger<MessageType>.removeListener( MessageType.OnReset, OnReset );
	}

}

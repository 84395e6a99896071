// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour (UnityEngine): shortcuts, enabled,
// coroutines, Invoke and the messages the frame loop sends by name.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner?.transform; } }
		public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }

		public Renderer renderer { get { return owner.renderer; } }
		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Collider collider { get { return owner.collider; } }
		public Camera camera { get { return owner.camera; } }
		public Animation animation { get { return owner.animation; } }
		public AudioSource audio { get { return owner.audio; } }
		public ParticleSystem particleSystem { get { return owner.particleSystem; } }

		public T GetComponent<T> () { return owner.GetComponent<T> (); }
		public Component GetComponent (Type type) { return owner.GetComponent (type); }
		public T[] GetComponents<T> () { return owner.GetComponents<T> (); }
		public T GetComponentInChildren<T> () { return owner.GetComponentInChildren<T> (); }
		public T[] GetComponentsInChildren<T> () { return owner.GetComponentsInChildren<T> (); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) { return owner.GetComponentsInChildren<T> (includeInactive); }

		public void SendMessage (string methodName) { owner.SendMessage (methodName); }
		public void SendMessage (string methodName, object value) { owner.SendMessage (methodName, value); }
		public void SendMessage (string methodName, SendMessageOptions options) { owner.SendMessage (methodName, options); }
		public void SendMessage (string methodName, object value, SendMessageOptions options) { owner.SendMessage (methodName, value, options); }
		public void SendMessageUpwards (string methodName, object value, SendMessageOptions options) { owner.SendMessageUpwards (methodName, value, options); }
		public void BroadcastMessage (string methodName) { owner.BroadcastMessage (methodName); }
		public void BroadcastMessage (string methodName, object value) { owner.BroadcastMessage (methodName, value); }
		public void BroadcastMessage (string methodName, SendMessageOptions options) { owner.BroadcastMessage (methodName, options); }
		public void BroadcastMessage (string methodName, object value, SendMessageOptions options) { owner.BroadcastMessage (methodName, value, options); }

		internal virtual void EngineTick () { }
		internal virtual void OnEngineCloned (Component source, Func<Object, Object> remap) { }
	}

	public class Behaviour : Component
	{
		bool enabledFlag = true;
		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (this is MonoBehaviour mb && owner != null && owner.live && owner.activeFlag && mb.awoken)
					Engine.Call (mb, value ? "OnEnable" : "OnDisable", null, false);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		public bool useGUILayout { get; set; } = true;

		public Coroutine StartCoroutine (IEnumerator routine) { return Engine.StartCoroutine (this, routine, null); }
		public Coroutine StartCoroutine (string methodName) { return StartCoroutine (methodName, null); }
		public Coroutine StartCoroutine (string methodName, object value)
		{
			var method = Engine.FindMethod (GetType (), methodName, value != null);
			if (method == null) { Debug.LogError ("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = (IEnumerator)method.Invoke (this, method.GetParameters ().Length == 1 ? new[] { value } : null);
			return Engine.StartCoroutine (this, routine, methodName);
		}
		public void StopCoroutine (string methodName) { Engine.StopCoroutines (this, methodName); }
		public void StopAllCoroutines () { Engine.StopCoroutines (this, null); }

		public void Invoke (string methodName, float time) { Engine.AddInvoke (this, methodName, time, -1f); }
		public void InvokeRepeating (string methodName, float time, float repeatRate) { Engine.AddInvoke (this, methodName, time, repeatRate); }
		public void CancelInvoke () { Engine.CancelInvoke (this, null); }
		public void CancelInvoke (string methodName) { Engine.CancelInvoke (this, methodName); }
		public bool IsInvoking (string methodName) { return Engine.IsInvoking (this, methodName); }

		public static void print (object message) { Debug.Log (message); }
	}
}

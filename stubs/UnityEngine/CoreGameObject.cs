// Stand-in for the Unity engine's GameObject (UnityEngine): components, Unity 3 active flags, layer, messages by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		internal bool activeFlag = true;
		internal bool isAsset;
		internal bool keepOnLoad;
		Transform ownTransform;

		public GameObject () : this ("New Game Object") { }
		public GameObject (string name) : this (name, false) { }
		internal GameObject (string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			Engine.allObjects.Add (this);
			ownTransform = new Transform ();
			Attach (ownTransform);
		}

		internal void Attach (Component c)
		{
			c.owner = this;
			components.Add (c);
		}

		internal bool live { get { return !destroyed && !isAsset; } }

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return ownTransform; } }
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag in this stub, whereas Unity throws when the tag is not
		/// defined in the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool active
		{
			get { return activeFlag; }
			set
			{
				if (activeFlag == value) return;
				activeFlag = value;
				if (!live) return;
				if (value) Engine.Activate (this);
				else Engine.Deactivate (this);
			}
		}
		public bool activeSelf { get { return activeFlag; } }

		public void SetActiveRecursively (bool state)
		{
			active = state;
			foreach (Transform child in transform.children.ToArray ()) child.gameObject.SetActiveRecursively (state);
		}

		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof (T)); }
		public Component AddComponent (Type type)
		{
			// Only the first type named by each RequireComponent is added in this stub; Unity also
			// adds the second and third types the attribute can name.
			foreach (RequireComponent required in type.GetCustomAttributes (typeof (RequireComponent), true))
				if (GetComponent (required.m_Type0) == null && !required.m_Type0.IsAssignableFrom (type)) AddComponent (required.m_Type0);
			var c = (Component)Activator.CreateInstance (type, true);
			Attach (c);
			if (live && activeFlag) Engine.AwakenComponent (c);
			return c;
		}

		public T GetComponent<T> () { return (T)(object)GetComponent (typeof (T)); }
		public Component GetComponent (Type type)
		{
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType (c)) return c;
			return null;
		}
		public T[] GetComponents<T> () { return components.Where (c => !c.destroyed).OfType<T> ().ToArray (); }

		public T GetComponentInChildren<T> () { return GetComponentsInChildren<T> ().FirstOrDefault (); }
		public T[] GetComponentsInChildren<T> () { return GetComponentsInChildren<T> (false); }
		public T[] GetComponentsInChildren<T> (bool includeInactive)
		{
			var found = new List<T> ();
			Collect (found, includeInactive);
			return found.ToArray ();
		}
		void Collect<T> (List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeFlag) return;
			found.AddRange (components.Where (c => !c.destroyed).OfType<T> ());
			foreach (Transform child in transform.children) child.gameObject.Collect (found, includeInactive);
		}

		public Renderer renderer { get { return GetComponent<Renderer> (); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody> (); } }
		public Collider collider { get { return GetComponent<Collider> (); } }
		public Camera camera { get { return GetComponent<Camera> (); } }
		public Animation animation { get { return GetComponent<Animation> (); } }
		public AudioSource audio { get { return GetComponent<AudioSource> (); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem> (); } }

		public void SendMessage (string methodName) { SendMessage (methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage (string methodName, object value) { SendMessage (methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage (string methodName, SendMessageOptions options) { SendMessage (methodName, null, options); }
		public void SendMessage (string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver (methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError ("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards (string methodName) { SendMessageUpwards (methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards (string methodName, object value) { SendMessageUpwards (methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards (string methodName, SendMessageOptions options) { SendMessageUpwards (methodName, null, options); }
		public void SendMessageUpwards (string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = transform; t != null; t = t.parent) received |= t.gameObject.Deliver (methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError ("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage (string methodName) { BroadcastMessage (methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage (string methodName, object value) { BroadcastMessage (methodName, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage (string methodName, SendMessageOptions options) { BroadcastMessage (methodName, null, options); }
		public void BroadcastMessage (string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in new[] { this }.Concat (GetComponentsInChildren<Transform> ().Select (t => t.gameObject)).Distinct ().ToArray ())
				received |= go.Deliver (methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError ("BroadcastMessage " + methodName + " has no receiver!");
		}

		internal bool Deliver (string methodName, object value)
		{
			if (destroyed || !activeFlag) return false;
			bool received = false;
			foreach (Component c in components.ToArray ())
			{
				if (c.destroyed || !(c is MonoBehaviour mb)) continue;
				received |= Engine.Call (mb, methodName, value, true);
			}
			return received;
		}

		/// <summary>
		/// This stub compares whole names only, so a name such as "Parent/Child" finds nothing; in
		/// Unity, a name containing '/' is followed down the hierarchy like a path.
		/// </summary>
		public static GameObject Find (string name)
		{
			foreach (GameObject go in Engine.SceneObjects) if (go.activeFlag && go.name == name) return go;
			return null;
		}
	}
}

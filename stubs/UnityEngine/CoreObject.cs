// Stand-in for the Unity engine's Object (UnityEngine): names, destroyed-as-null equality, Instantiate, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		static int nextId = 1;
		internal int id = nextId++;
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID () { return id; }
		public override string ToString () { return name + " (" + GetType ().Name + ")"; }

		static bool IsNull (Object o) { return (object)o == null || o.destroyed; }
		public static bool operator == (Object a, Object b)
		{
			if (IsNull (a) || IsNull (b)) return IsNull (a) && IsNull (b);
			return ReferenceEquals (a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public static implicit operator bool (Object o) { return !IsNull (o); }

		public static Object Instantiate (Object original) { return Clone (original, null, null); }
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) { return Clone (original, position, rotation); }

		public static void Destroy (Object obj) { Destroy (obj, 0f); }
		public static void Destroy (Object obj, float t) { if (obj) Engine.QueueDestroy (obj, Time.time + t); }
		public static void DestroyImmediate (Object obj) { if (obj) Engine.DestroyNow (obj); }

		public static void DontDestroyOnLoad (Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object FindObjectOfType (Type type) { return FindObjectsOfType (type).FirstOrDefault (); }

		public static Object[] FindObjectsOfType (Type type)
		{
			var found = new List<Object> ();
			foreach (GameObject go in Engine.SceneObjects)
			{
				if (!go.active) continue;
				if (type.IsInstanceOfType (go)) found.Add (go);
				foreach (Component c in go.components) if (!c.destroyed && type.IsInstanceOfType (c)) found.Add (c);
			}
			Array result = Array.CreateInstance (type.IsSubclassOf (typeof (Object)) || type == typeof (Object) ? type : typeof (Object), found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue (found[i], i);
			return (Object[])result;
		}

		/// <summary>
		/// This stub collects only components found on GameObjects, so GameObjects themselves and
		/// other assets such as textures or materials never appear; Unity returns loaded objects of
		/// the asked type whatever kind they are.
		/// </summary>
		public static Object[] FindObjectsOfTypeIncludingAssets (Type type)
		{
			var found = new List<Object> ();
			foreach (GameObject go in Engine.allObjects)
			{
				if (go.destroyed) continue;
				foreach (Component c in go.components) if (!c.destroyed && type.IsInstanceOfType (c)) found.Add (c);
			}
			return found.ToArray ();
		}

		internal virtual Object CloneAsset () { Object o = (Object)MemberwiseClone (); o.id = nextId++; return o; }

		// Clones a GameObject tree (or the tree of a component), copying the fields of its components and pointing
		// references inside the tree at the clones.
		static Object Clone (Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException ("The Object you want to instantiate is null.");
			GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceRoot == null)
			{
				Object copy = original.CloneAsset ();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object> ();
			GameObject root = CloneTree (sourceRoot, map);
			root.name = sourceRoot.name + "(Clone)";
			root.transform.parent = null;
			root.transform.localPosition = position ?? sourceRoot.transform.position;
			root.transform.localRotation = rotation ?? sourceRoot.transform.rotation;
			root.transform.localScale = sourceRoot.transform.localScale;
			Func<Object, Object> remap = o => o != null && map.TryGetValue (o, out Object c) ? c : o;
			foreach (var pair in map)
			{
				if (pair.Key is Component source && !(source is Transform))
				{
					var clone = (Component)pair.Value;
					FieldCopier.Copy (source, clone, remap);
					clone.OnEngineCloned (source, remap);
				}
			}
			Engine.Awaken (root);
			return map[original];
		}

		static GameObject CloneTree (GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject (source.name, false);
			go.layer = source.layer;
			go.tag = source.tag;
			go.activeFlag = source.activeFlag;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var clone = (Component)Activator.CreateInstance (c.GetType (), true);
				go.Attach (clone);
				map[c] = clone;
			}
			foreach (Transform child in source.transform.children.ToArray ())
			{
				GameObject childClone = CloneTree (child.gameObject, map);
				childClone.transform.SetParentLocal (go.transform);
			}
			return go;
		}
	}

	static class FieldCopier
	{
		static readonly Assembly engineAssembly = typeof (Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]> ();

		static FieldInfo[] FieldsOf (Type type)
		{
			if (cache.TryGetValue (type, out FieldInfo[] fields)) return fields;
			var list = new List<FieldInfo> ();
			for (Type t = type; t != null && t != typeof (Component) && t != typeof (Object) && t != typeof (object); t = t.BaseType)
			{
				bool builtIn = t.Assembly == engineAssembly;
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && !builtIn) continue;
					if (f.IsNotSerialized) continue;
					if (!builtIn && !f.IsPublic && f.GetCustomAttribute<SerializeField> () == null) continue;
					if (!builtIn && !Serializable (f.FieldType)) continue;
					list.Add (f);
				}
			}
			return cache[type] = list.ToArray ();
		}

		static bool Serializable (Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof (string) || typeof (Object).IsAssignableFrom (t)) return true;
			// Arrays and Lists count as serializable here at any depth, so a field such as int[][]
			// or List<int[]> is copied into clones, while Unity's serializer leaves nested
			// collections out.
			if (t.IsArray) return Serializable (t.GetElementType ());
			if (t.IsGenericType && t.GetGenericTypeDefinition () == typeof (List<>)) return Serializable (t.GetGenericArguments ()[0]);
			if (typeof (Delegate).IsAssignableFrom (t)) return false;
			if (t.Assembly == engineAssembly && t.IsValueType) return true;
			return t.IsSerializable && !t.IsGenericType && !typeof (IEnumerable).IsAssignableFrom (t);
		}

		public static void Copy (object source, object target, Func<Object, Object> remap)
		{
			foreach (FieldInfo f in FieldsOf (source.GetType ()))
				f.SetValue (target, CopyValue (f.GetValue (source), remap, source.GetType ().Assembly != engineAssembly));
		}

		static object CopyValue (object value, Func<Object, Object> remap, bool deep)
		{
			if (value == null) return null;
			if (value is Object o) return remap (o);
			Type t = value.GetType ();
			if (t.IsPrimitive || t.IsEnum || value is string) return value;
			if (!deep) return value;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance (t.GetElementType (), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue (CopyValue (array.GetValue (i), remap, deep), i);
				return copy;
			}
			if (value is IList list && t.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance (t);
				foreach (object item in list) copy.Add (CopyValue (item, remap, deep));
				return copy;
			}
			if (t.Assembly == engineAssembly || !t.IsSerializable) return value;
			object clone = Activator.CreateInstance (t, true);
			foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsNotSerialized) f.SetValue (clone, CopyValue (f.GetValue (value), remap, deep));
			return clone;
		}
	}
}

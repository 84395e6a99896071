// Stand-in for the Unity engine's rendering types (UnityEngine): Renderer, MeshRenderer, TrailRenderer, Material, Texture, Texture2D, Mesh, MeshFilter, Skybox. Nothing is drawn.
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
		}
	}

	public class Mesh : Object
	{
		public Bounds bounds;

		public Mesh()
		{
		}

		internal Mesh(Mesh source)
		{
			name = source.name;
			bounds = source.bounds;
		}
	}

	public class MeshFilter : Component
	{
		Mesh shared, own;

		public Mesh sharedMesh
		{
			get { return shared; }
			set { shared = value; }
		}

		public Mesh mesh
		{
			get
			{
				if (own == null || !ReferenceEquals(own, shared))
					shared = own = shared != null ? new Mesh(shared) { name = shared.name + " Instance" } : new Mesh();
				return own;
			}
			set { shared = own = value; }
		}

		internal override void OnEngineCloned(Component source, Func<Object, Object> remap)
		{
			own = null;
		}
	}

	public class Renderer : Component
	{
		Material shared, own;
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		public bool useLightProbes;

		public Material sharedMaterial
		{
			get { return shared; }
			set { shared = value; }
		}

		public Material material
		{
			get
			{
				if (own == null || !ReferenceEquals(own, shared))
					shared = own = shared != null ? new Material(shared) { name = shared.name + " (Instance)" } : new Material();
				return own;
			}
			set { shared = value; }
		}

		public Bounds bounds
		{
			// Unlike Unity, where this is the world box around the rendered mesh, this box is
			// centred on the transform and sized by its lossy scale.
			get { return new Bounds(transform.position, transform.lossyScale); }
		}

		public bool isVisible
		{
			// Unlike Unity, where this is true only while some camera renders the object, this
			// ignores cameras and checks only the enabled flag and the active object.
			get { return enabled && gameObject.active; }
		}

		internal override void OnEngineCloned(Component source, Func<Object, Object> remap)
		{
			own = null;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
		public float startWidth = 1f;
		public float endWidth = 1f;
	}

	public class Skybox : Behaviour
	{
	}
}

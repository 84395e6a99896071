// Stand-in for the Unity engine's LayerMask (UnityEngine): a layer bit mask; layer names get indices on first use.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }
		};
		static int s_NextLayer = 8;

		int m_Mask;

		public int value { get => m_Mask; set => m_Mask = value; }

		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (s_Layers)
			{
				if (s_Layers.TryGetValue(layerName, out int layer)) return layer;
				if (s_NextLayer > 31) return -1;
				s_Layers[layerName] = s_NextLayer;
				return s_NextLayer++;
			}
		}
	}
}

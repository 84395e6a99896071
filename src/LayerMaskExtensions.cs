// Copies of a layer mask with the named layers' bits set or cleared.
using UnityEngine;

public static class LayerMaskExtensions
{
	public static LayerMask AddToMask(this LayerMask mask, params string[] layerNames)
	{
		int value = mask;
		for (int i = 0; i < layerNames.Length; i++)
		{
			value |= 1 << LayerMask.NameToLayer(layerNames[i]);
		}
		return value;
	}

	public static LayerMask RemoveFromMask(this LayerMask mask, params string[] layerNames)
	{
		int value = mask;
		for (int i = 0; i < layerNames.Length; i++)
		{
			value &= ~(1 << LayerMask.NameToLayer(layerNames[i]));
		}
		return value;
	}
}

/*
 * Builds physics layer bit masks from layer indices; e.g. layers 8 and 9 give 768, and
 * EverythingBut inverts that so every other layer is set.
 */
using UnityEngine;

public class LayerMaskHelper
{
	public static int OnlyIncluding( params int[] layers )
	{
		return MakeMask( layers );
	}

	
	public static int EverythingBut( params int[] layers )
	{
		return ~MakeMask( layers );
	}

	
	static int MakeMask( params int[] layers )
	{
		var mask = 0;
		for( var i = 0; i < layers.Length; i++ )
		{
			var layer = layers[i];
			mask |= 1 << ( layer & 31 );
		}
		
		return mask;
	}


}

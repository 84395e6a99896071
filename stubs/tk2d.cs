// Stand-in for 2D Toolkit (tk2d): sprite, sliced sprite, animated sprite and text mesh components holding the state the game sets; nothing is drawn.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public int spriteId;
	// Sprite names of the collection by id, in place of a sprite collection asset.
	public string[] spriteNames = new string[0];

	public int GetSpriteIdByName(string name)
	{
		return spriteNames == null ? -1 : System.Array.IndexOf(spriteNames, name);
	}

	public Bounds GetBounds()
	{
		return new Bounds(transform.position, scale);
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
}

public class tk2dAnimatedSprite : tk2dSprite
{
	public bool isPlaying;

	public void Play()
	{
		isPlaying = true;
	}

	public void Stop()
	{
		isPlaying = false;
	}
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;

	public void Commit()
	{
	}
}

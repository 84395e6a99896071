/*
 * Plays the object's animation from the start and returns the object to the pool once the clip's
 * length has passed; calls made while it plays are ignored.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animation))]
public class RemoveTokenFX : MonoBehaviour
{

	public void DoPlayAnimAndDestroySelf()
	{
		if(!animation.isPlaying)
		{
			StartCoroutine("PlayTokenAnim");
		}
		
	}
	
	IEnumerator PlayTokenAnim()
	{
		animation.Rewind();
		// Waits for the end of the frame after rewinding, then plays.
		yield return new WaitForEndOfFrame();
		animation.Play();
		ObjectPoolManager.destroyPooled(gameObject,animation.clip.length);	
	}
}

/*
 * A pooled icon that follows a target transform without being parented to it, spinning and
 * blinking each frame, popping in when enabled and shrinking away before returning to the pool.
 * Every removal ends in DestroyAfter, whether it is timed after Disappear, immediate, or set off
 * by the clear-gameplay event.
 */
using UnityEngine;
using System.Collections;

public class ClearSightAvaillabilityIcon : MonoBehaviour {

	Transform fakeParent;
	Vector3 _startScale;
	public Renderer coin;
	public Renderer outline;
	private void Awake()
	{
		_startScale = transform.localScale;
	}
	
	private void OnEnable()
	{
		iTween.Stop(gameObject);
		transform.localScale = _startScale;
		StartCoroutine("ScaleIn");
	}

	private void OnSpawn()
	{
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements, OnReset);
	}

	private void OnUnSpawn()
	{
		Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnClearGameplayElements, OnReset);
	}

	private IEnumerator ScaleIn()
	{
		// Waits one frame so the scale reset in OnEnable applies before ScaleFrom starts.
		yield return null;
		gameObject.ScaleFrom(Vector3.one + Vector3.up*4, .125f,0,EaseType.easeOutCubic);
	}

	public void SetTargetTransform(Transform transform)
	{
		fakeParent = transform;
	}
	
	private void LateUpdate () 
	{
		if (fakeParent !=null)
		{
			this.transform.position = fakeParent.transform.position;
			this.transform.rotation = Quaternion.Euler(0,Time.time*540,0);
		}
		// Both renderers take the inverse of the coin's current state, so they blink together: on
		// one frame, off the next.
		coin.enabled = outline.enabled = !coin.enabled;
	}


	public void Disappear()
	{
		this.transform.localScale = _startScale;
		gameObject.ScaleTo(Vector3.one *.05f, .25f,0,EaseType.easeOutCubic);
		// Fires just after the 0.25 s shrink. ImmediateRemove cancels this call before destroying.
		InvokeManager.Add(DestroyAfter,.26f);
	}

	private void OnReset()
	{
		ImmediateRemove();
	}
	
	public void ImmediateRemove()
	{
		InvokeManager.Remove(DestroyAfter);
		DestroyAfter();
	}

	private void DestroyAfter()
	{
		fakeParent = null;
		ObjectPoolManager.destroyPooled(this.gameObject);
	}
}

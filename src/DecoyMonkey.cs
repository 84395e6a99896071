/*
 * A pooled decoy. On enable it resets its scale, loops its animation, spins and slides forward.
 * After DecoyDuration it fades out, notifies the player and returns to the pool 1.7 seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class DecoyMonkey : MonoBehaviour {

    public float DecoyDuration = 10.0f;
    private Animation anim;

    private float loopDuration = 1.5f;
    void Awake () {
        anim = GetComponent<Animation>();
    }

	// Use this for initialization
	void Start () {
	
	}

    void OnSpawn() {
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements, OnReset);
    }

    void OnUnSpawn() {
        Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnClearGameplayElements, OnReset);
    }

    void OnEnable() {

        // A pooled instance may still carry the flattened scale from its last fade-out.
        transform.localScale = Vector3.one;

        StartCoroutine(PlayAnim());

        InvokeManager.Add(FadeOut, DecoyDuration);

        iTween.Init(gameObject);
        gameObject.RotateBy(Vector3.up * 2.0f, 0.9f, 0.0f, EaseType.easeInOutCubic);
        gameObject.MoveBy(transform.forward * 4.0f, 0.9f, 0.0f, EaseType.easeInOutCubic);
        
        // Starts after the 0.9 second opening tween, so the spin lasts the whole decoy duration.
        gameObject.RotateBy(Vector3.up * 2.0f, DecoyDuration-0.9f, 0.9f, EaseType.linear);
    }

    IEnumerator PlayAnim(){
        yield return new WaitForEndOfFrame();
        anim.Stop();
        anim[anim.clip.name].time = 0.0f;
        // Sets the speed so one loop takes loopDuration: a 3 second clip plays at speed 2 and
        // loops every 1.5 seconds.
        anim[anim.clip.name].speed = anim[anim.clip.name].length / Mathf.Abs(loopDuration);
        anim.Play();
    }	
	// Update is called once per frame
	void Update () {
	    
	}

    void OnSpecialFinishedActive(StylesUnlocks unlockedStyle){
        //We already stole talent tree abilities, so personal abilities that clash should deactivate the decoy monkey
        if (unlockedStyle == StylesUnlocks.IceApeEscape) {
            FadeOut();
        }
    }

    void FadeOut(){
        // Removing the timer prevents a second fade when IceApeEscape ends the decoy early.
        InvokeManager.Remove(FadeOut);
        Player.player.OnRemoveDecoy();
        InvokeManager.Add(ClearOut, 1.7f);
        
        anim[anim.clip.name].speed *=0.5f;
        gameObject.ScaleTo((Vector3.one).FlatY() + Vector3.up*0.2f, 1.6f, 0, EaseType.easeInOutQuart);
    }

    void OnReset() {
        ClearOut();
    }

    void ClearOut() {
        // Both timers are removed so a reset during fade-out does not return the object to the
        // pool twice.
        InvokeManager.Remove(FadeOut);
        InvokeManager.Remove(ClearOut);
        ObjectPoolManager.destroyPooled(this.gameObject);
    }
}

/*
 * Restarts the Animation each time the object is enabled and rewinds it on disable. When
 * DestroyPooledAfterPlayBack is set, each enable schedules PoolAfter after the clip's length, and
 * PoolAfter returns the object through ObjectPoolManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class PlayAnimOnEnable : MonoBehaviour
{
    Animation anim;
    public bool DestroyPooledAfterPlayBack;

    void Awake()
    {
        anim = GetComponent<Animation>();
    }

    void OnEnable()
    {
        if (DestroyPooledAfterPlayBack)
            InvokeManager.Add(PoolAfter, anim.clip.length);
        StartCoroutine(PlayAnim());
        anim.Play();
    }

    IEnumerator PlayAnim()
    {
        // The clip plays at once on enable, then restarts from the beginning at the end of that
        // frame.
        yield return new WaitForEndOfFrame();

        anim.Stop();
        anim.Rewind();
        anim.Play();
    }

    void OnDisable()
    {
        InvokeManager.Remove(PoolAfter);
        anim.Stop();
        anim.Rewind();
    }
    private void PoolAfter()
    {
        ObjectPoolManager.destroyPooled(gameObject);
    }
}

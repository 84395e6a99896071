/*
 * Keeps a list of animation events (clip, time and name) for an object with an Animation, and also
 * runs in edit mode. ResetData and AddAnimationEventData build the list. The two lookups filter it
 * by the state's clip, its current time and the name HoldUp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Animation))]
[ExecuteInEditMode]
public class AnimationEventsData : MonoBehaviour
{
    [Serializable]
    public class AnimationEventData
    {
        [SerializeField]
        public AnimationClip ownerAnim;
        [SerializeField]
        public float timeSignature;
        [SerializeField]
        public string eventName;
    }

    public List<AnimationEventData> animEvents;

    public void ResetData()
    {
        // Creates the list if it is null, then empties it. AddAnimationEventData needs the list to
        // exist.
        animEvents = animEvents ?? new List<AnimationEventData>();
        animEvents.Clear();
    }

    public void AddAnimationEventData(AnimationClip ownerAnim, float timeSignature, string eventName)
    {
        var animEventData = new AnimationEventData();
        animEventData.ownerAnim = ownerAnim;
        animEventData.timeSignature = timeSignature;
        animEventData.eventName = eventName;

        animEvents.Add(animEventData);
    }

    public float GetNextHoldUpTimeForAnim(AnimationState clip)
    {
        // Returns the first matching HoldUp in list order, which may not be the nearest. With
        // HoldUps at 3.0 then 2.5 and time 2.0, it returns 3.0. With no match it returns 0.
        var matchingEventData = (from animEvent in animEvents
                                 where animEvent.ownerAnim == clip.clip && animEvent.timeSignature >= clip.time && animEvent.eventName == "HoldUp"
                                 select animEvent).FirstOrDefault();
        if (matchingEventData == null)
        {
            return 0.0f;
        }

        Debug.Log("Clip time: + " + clip.time + " Next animEvent " + matchingEventData.timeSignature);
        return matchingEventData.timeSignature;
    }

    public float GetPrevHoldUpTimeForAnim(AnimationState clip)
    {
        // With HoldUps added at 1.0 then 1.5 and time 2.0, it returns 1.0 rather than 1.5.
        var matchingEventData = (from animEvent in animEvents
                                 where animEvent.ownerAnim == clip.clip && animEvent.timeSignature < clip.time && animEvent.eventName == "HoldUp"
                                 select animEvent).FirstOrDefault();
        if (matchingEventData == null)
        {
            return 0.0f;
        }

        Debug.Log("Clip time: + " + clip.time + " Prev animEvent " + matchingEventData.timeSignature);
        return matchingEventData.timeSignature;
    }
}

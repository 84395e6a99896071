/*
 * Plays a fatal knock-back: the player is launched in an arc, skids back, and ends lying face up
 * instead of getting up. BeginMove does not call base.BeginMove. It sets MoveDuration itself,
 * schedules CompletedMove, and chains the in-air, skid and final-pose tweens through their delays,
 * using the phase fractions and heights inherited from KnockBackMove. Positions come from
 * transform.position, and no wall sweep is done.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DeathMove : KnockBackMove
{

    public override void BeginMove(Player player)
    {
        // For example, knockBackDuration 1.2 and mass 2 give 0.6 s, which splits into 0.24, 0.18
        // and 0.18 s with the default fractions.
        MoveDuration = damageFrom.knockBackDuration / player.rigidbody.mass;
        
        
        // Removing first keeps just one pending completion call.
        InvokeManager.Remove(CompletedMove);
        InvokeManager.Add(CompletedMove, MoveDuration);

        float inAirDuration = inAirFraction * MoveDuration;
        float skidDuration = skidFraction * MoveDuration;
        float getUpDuration = getUpFraction * MoveDuration;

        Vector3 bulletForward = damageFrom.transform.forward;

        float distance = damageFrom.knockBackDistance / player.rigidbody.mass;
        Vector3 hitPosition = (player.transform.position + bulletForward* distance).FlatY();

        // Skid distance is the knock-back distance plus its skidBackDistanceFraction share,
        // divided by mass; 3 with 0.8 and mass 1 gives 5.4.
        float skidBackDistance = (skidBackDistanceFraction * damageFrom.knockBackDistance + damageFrom.knockBackDistance) / player.rigidbody.mass;
        // The arc's apex sits 60% of the way to the landing point, raised by knockBackHeight.
        Vector3 inAirPosition = Vector3.Lerp(player.transform.position, hitPosition,0.6f)+Vector3.up * knockBackHeight;
        Vector3 getUpPosition = (player.transform.position+bulletForward*skidBackDistance).FlatY();
        // Turns to face back toward where the hit came from, taking half the move or 0.35 s,
        // whichever is shorter.
        player.gameObject.RotateTo(Quaternion.LookRotation(-bulletForward, Vector3.up).eulerAngles, Mathf.Min(MoveDuration*0.5f,0.35f), 0, iTween.EaseType.linear);
        Vector3[] onlyInAirPath = {
                                                      player.transform.position.FlatY(),
                                                      inAirPosition, hitPosition
                                                  }; player.rigidbody.MoveToClipped(onlyInAirPath, inAirDuration, 0, iTween.EaseType.linear);
        player.Model.gameObject.RotateBy(Vector3.up + Vector3.right * 3.25f, inAirDuration, 0, iTween.EaseType.easeOutCubic);
        // The skid begins when the air phase ends, because its delay is inAirDuration.
        player.rigidbody.MoveToClipped(getUpPosition, skidDuration, inAirDuration, iTween.EaseType.linear);
        player.Model.gameObject.RotateBy(transform.right * -3.25f, skidDuration, inAirDuration, iTween.EaseType.easeOutCubic);
        player.Model.transform.localPosition = _originalModelLocalPos + Vector3.up * -0.25f;

        // Looking along world up with bulletForward as the up axis leaves the model lying on its
        // back.
        player.Model.gameObject.RotateTo(Quaternion.LookRotation(Vector3.up, bulletForward).eulerAngles, getUpDuration, skidDuration + inAirDuration, iTween.EaseType.easeInCubic);

        // Leaves this object at the final resting point.
        transform.position = getUpPosition;
    }
}

/*
 * Places a Howler flock next to the player. The flock is set at an angle spread by sibling index,
 * pushed against the player's velocity, and moved there with SweepReposition while facing the
 * player.
 */
using UnityEngine;

public class HowlerFlock : Flock
{
    
    void Start()
    {
    }

    void Update()
    {
    }

    internal override void UpdateFlockPosition(float masterAngle, int siblingNumber, int numSiblings)
    {
        Vector3 playerMotion = Player.player.rigidbody.velocity;
        if (playerMotion.magnitude < 0.1f)
        {
            // When the player is nearly still, the base placement runs first, and the sweep below
            // still runs after it.
            base.UpdateFlockPosition(masterAngle, siblingNumber, numSiblings);
        }

        // Spreads siblings evenly; sibling 1 of 4 gives 0.25, which is a 90 degree offset.
        float offsetPercentage = siblingNumber / (float)numSiblings;
        if (siblingNumber == numSiblings)
            Debug.Log("Nope");
        if (masterRotateFlockSpeed != 0)
        {
            // When the flock rotates over time, masterAngle is dropped and the angle comes from
            // time and offset alone.
            masterAngle = 0;
        }

        Vector3 dir = Quaternion.Euler(0f, masterRotateFlockSpeed * Time.time + (offsetPercentage * 360f) + masterAngle, 0f) * Vector3.forward;
        dir *= -BaseDistanceFromPlayer;
        dir -= playerMotion;
        // Because dir is normalized, the target ends up one unit from the player's flat position;
        // the distance and velocity only set its direction.
        dir.Normalize();

        var desiredPositionOfFlock = dir + Player.MonkeyOrPlayer.position.FlatY();
        Quaternion desiredRot = Quaternion.LookRotation((Player.MonkeyOrPlayer.position - desiredPositionOfFlock).FlatY(), Vector3.up);

        SweepReposition(desiredPositionOfFlock, desiredRot);
    }
}

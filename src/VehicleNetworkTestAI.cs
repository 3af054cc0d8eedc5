using UnityEngine;

/// <summary>
/// Drives the player's car while the network test has it disconnected.
/// </summary>
public class VehicleNetworkTestAI : VehicleAI
{
    public enum State { FollowSpline }

    [Header("Network Test AI Settings")]
    public State ntTestState;
    /// <summary>
    /// How far along the spline the car aims.
    /// </summary>
    public float lookAhead = 15f;

    /// <summary>
    /// Follows the spline from the car's nearest point, looping, then drives.
    /// </summary>
    protected override void Update()
    {
        if (start && ntTestState == State.FollowSpline)
            destination = GetSplinePointAhead(agent.radius + lookAhead, 1);

        base.Update();
    }
}

using UnityEngine;

/// <summary>
/// A thief driver: waits on the spline until found, then flees along it away from the target.
/// </summary>
public class VehicleThiefAI : VehicleAI
{
    public enum State { FindPolice, Escaping }

    public delegate void OnCollisionEvent(float relativeSpeed, bool collisionEnter);
    /// <summary>
    /// Raised on collision enter (true) and on every frame of contact (false) with the relative
    /// speed.
    /// </summary>
    public OnCollisionEvent onCollision;

    /// <summary>
    /// Speed in m/s while escaping.
    /// </summary>
    [Header("Thief AI Settings")]
    public float escapeSpeed = 24f;
    /// <summary>
    /// How far along the spline the thief aims while escaping.
    /// </summary>
    public float lookAhead = 20f;

    /// <summary>
    /// Gets the state.
    /// </summary>
    public State thiefState { get; protected set; }

    /// <summary>
    /// Gets the vehicle's height, from its navigation agent.
    /// </summary>
    public float height
    {
        get
        {
            return agent.height;
        }
    }

    /// <summary>
    /// Sets the state.
    /// </summary>
    public virtual void SetThiefState(State state)
    {
        thiefState = state;
    }

    /// <summary>
    /// Waits where it is while finding police; flees along the spline while escaping.
    /// </summary>
    protected override void Update()
    {
        if (start)
        {
            if (thiefState == State.Escaping)
                destination = GetEscapePoint();
            else
                destination = transform.position;
        }

        base.Update();
    }

    /// <summary>
    /// Gets the point lookAhead metres along the spline, forward or backward, whichever lies
    /// farther from the target.
    /// </summary>
    protected virtual Vector3 GetEscapePoint()
    {
        Vector3 forward = GetSplinePointAhead(agent.radius + lookAhead, 1);
        Vector3 backward = GetSplinePointAhead(agent.radius + lookAhead, -1);

        if ((forward - target.position).sqrMagnitude >= (backward - target.position).sqrMagnitude)
            return forward;

        return backward;
    }

    protected override float GetCruiseSpeed()
    {
        return escapeSpeed;
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        if (onCollision != null)
            onCollision(collision.relativeVelocity.magnitude, true);
    }

    protected virtual void OnCollisionStay(Collision collision)
    {
        if (onCollision != null)
            onCollision(collision.relativeVelocity.magnitude, false);
    }
}

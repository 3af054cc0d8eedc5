using FluffyUnderware.Curvy;
using UnityEngine;

/// <summary>
/// A police driver: patrols the control points of its circuit in order and chases the target.
/// </summary>
public class VehiclePoliceAI : VehicleAI
{
    public enum State { Patrol, Chase }

    [Header("Police AI Settings")]
    public CurvySpline patrolCircuit;
    public State policeState;
    /// <summary>
    /// Speed in m/s while chasing.
    /// </summary>
    public float chaseSpeed = 22f;
    /// <summary>
    /// The target is seen up to this distance.
    /// </summary>
    public float viewDistance = 60f;
    /// <summary>
    /// Height above the car the sight line starts from.
    /// </summary>
    public float eyeHeight = 1.5f;
    /// <summary>
    /// A control point counts as reached within this distance, and the next one is taken.
    /// </summary>
    public float controlPointReachedDistance = 6f;

    /// <summary>
    /// Index in patrolCircuit.ControlPoints of the point heading for; -1 picks the nearest.
    /// </summary>
    protected int patrolIndex = -1;

    /// <summary>
    /// Sets the destination from the state, then drives.
    /// </summary>
    protected override void Update()
    {
        if (start)
        {
            if (policeState == State.Chase)
                destination = target.position;
            else
                Patrol();
        }

        base.Update();
    }

    /// <summary>
    /// Heads for the current control point of the circuit, moving to the following one (looping)
    /// when it is reached.
    /// </summary>
    protected virtual void Patrol()
    {
        if (patrolIndex < 0)
            patrolIndex = GetNearestControlPointIndex();
        else if (FlatDistance(patrolCircuit.ControlPoints[patrolIndex].transform.position) <= controlPointReachedDistance)
            patrolIndex = (patrolIndex + 1) % patrolCircuit.ControlPointCount;

        destination = patrolCircuit.ControlPoints[patrolIndex].transform.position;
    }

    /// <summary>
    /// Gets the index of the circuit's control point nearest to the car.
    /// </summary>
    protected virtual int GetNearestControlPointIndex()
    {
        int nearest = 0;
        for (int i = 1; i < patrolCircuit.ControlPointCount; i++)
        {
            if (FlatDistance(patrolCircuit.ControlPoints[i].transform.position) < FlatDistance(patrolCircuit.ControlPoints[nearest].transform.position))
                nearest = i;
        }

        return nearest;
    }

    protected override float GetCruiseSpeed()
    {
        return policeState == State.Chase ? chaseSpeed : cruiseSpeed;
    }

    /// <summary>
    /// Starts chasing the target.
    /// </summary>
    public virtual void StartChase()
    {
        policeState = State.Chase;
    }

    /// <summary>
    /// Goes back to patrol, from the control point nearest to where the chase ended.
    /// </summary>
    public virtual void EndChase()
    {
        policeState = State.Patrol;
        patrolIndex = -1;
    }

    /// <summary>
    /// Whether the target is within viewDistance and no building blocks the line from the car,
    /// raised by eyeHeight, to the target.
    /// </summary>
    public virtual bool CanSeeTarget()
    {
        Vector3 origin = transform.position + Vector3.up * eyeHeight;
        Vector3 toTarget = target.position - origin;

        if (toTarget.magnitude > viewDistance) return false;

        Ray ray = new Ray();
        ray.origin = origin;
        ray.direction = toTarget.normalized;
        RaycastHit hit;

        return !Physics.Raycast(ray, out hit, toTarget.magnitude, LayerMask.GetMask("Building"));
    }
}

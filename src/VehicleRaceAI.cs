/*
 * Steers a vehicle along a Curvy spline track. Each Update projects the vehicle onto the spline
 * and computes a look-ahead point, and spline control-point events advance the current segment.
 * Its destination is set two control points ahead.
 */
using FluffyUnderware.Curvy;
using UnityEngine;

public class VehicleRaceAI : VehicleAI
{
    [Header("Race AI Settings")]
    public CurvySpline trackPath;
    protected CurvySplineSegment currSegment;
    protected CurvySplineSegment nextSegment;
    protected CurvySplineSegment targetSegment;

    protected Vector3 local, nearest, nextPosition;
    protected float tf;
    protected int direction = 1;

    protected override void OnEnable()
    {
        trackPath.OnMoveControlPointReached.AddListener(OnMoveControlPointReached);
    }

    protected override void Update()
    {
        // Until the spline is initialized the whole frame is skipped, base.Update included.
        if (!trackPath.IsInitialized) return;
        if (!start) start = true;

        local = trackPath.ToLocalPosition(transform.position);
        tf = trackPath.GetNearestPointTF(local, out nearest);
        // Seeded once from the nearest point, before tf moves on; afterwards only control-point
        // events change it.
        if (currSegment == null) SetCurrentSegment(trackPath.TFToSegment(tf));
        // tf and direction move by ref from the nearest point; radius 2 gives 17 units ahead,
        // wrapping past the end with Loop.
        nextPosition = trackPath.MoveByLengthFast(ref tf, ref direction, agent.radius + 15f, CurvyClamping.Loop);
        nextPosition = trackPath.ToWorldPosition(nextPosition);

        base.Update();
    }

    protected virtual void OnMoveControlPointReached(CurvySplineMoveEventArgs args)
    {
        // Repeat reports of the same control point leave the destination unchanged.
        if (args.ControlPoint == currSegment) return;

        SetCurrentSegment(args.ControlPoint);
    }

    protected virtual void SetCurrentSegment(CurvySplineSegment segment)
    {
        currSegment = segment;
        nextSegment = currSegment.GetNextControlPoint(true, true);
        // With current C0, next is C1 and target C2, so the destination stays two points ahead.
        targetSegment = nextSegment.GetNextControlPoint(true, true);
        destination = targetSegment.transform.position;
    }
}

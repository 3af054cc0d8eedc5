using FluffyUnderware.Curvy;

using UnityEngine;

/// <summary>
/// Contains common logic such as curvy spline
/// </summary>
public static class CurvySplineHelper
{
    public static CurvySplineSegment RandomControlPoint(this CurvySpline spline)
    {               
        // Random.Range with ints excludes the upper bound, so the index stays in [0,
        // ControlPointCount). An empty spline throws.
        return spline.ControlPoints[Random.Range(0, spline.ControlPointCount)];
    }

    public static float AngleTo(this CurvySpline spline, CurvySplineSegment controlPoint, float tf, int direction)
    {        
        float result = 0;
        if (spline && controlPoint)
        {
            /* Get the tangent vector of the current position from the spline.
             * When we are near the end of the spline and the spline is not closed,
             * the tangent vector will point in the direction of the spline. Which
             * is a fine direction for that moment. But when the end is reached,
             * the direction will be wrong(it will be constant as the spline direction).
             * At this point, we simple look backwards at the spline and inverse
             * the vector so we point to the oposite direction from the spline end. */
            Vector3 splineTangent = spline.GetTangentFast(tf);

            // The tangent is taken at the very start of the control point's segment.
            Vector3 waypointTangent = controlPoint.Spline.GetTangentFast(controlPoint.LocalFToTF(0));

            // On an open spline, moving back past the first point or forward past the last one
            // flips the tangent, so the angle is measured toward the outward direction.
            bool isConditionInverse = 
                (!controlPoint.Spline.Closed) && 
                (
                    ( controlPoint.IsFirstVisibleControlPoint && direction == -1) ||
                    ( controlPoint.IsLastVisibleControlPoint && direction == 1));

            if (isConditionInverse)
            {
                waypointTangent *= -1;
            }
                

            // The result is unsigned, from 0 to 180 degrees. It is 0 when the spline or control
            // point is missing.
            result = Vector3.Angle(splineTangent, waypointTangent);
        }

        return result;
    }
}

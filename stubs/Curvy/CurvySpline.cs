// Stand-in for Curvy Splines' CurvySpline (FluffyUnderware.Curvy): a polyline through its control
// points (the CurvySplineSegment children, in child order), closed back to the first when Closed.
// TF runs 0..1 over the segments, each segment an equal share; positions and tangents are in the
// spline's local space.
using System.Collections.Generic;
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public class CurvySpline : CurvySplineBase
    {
        public CurvySplineMoveEvent OnMoveControlPointReached = new CurvySplineMoveEvent();

        public bool Closed { get; set; }

        protected List<CurvySplineSegment> m_controlPoints;

        /// <summary>Gathered from the children on first use (or Refresh).</summary>
        public List<CurvySplineSegment> ControlPoints
        {
            get
            {
                if (m_controlPoints == null) Refresh();
                return m_controlPoints;
            }
        }

        public int ControlPointCount
        {
            get { return ControlPoints.Count; }
        }

        /// <summary>Number of segments.</summary>
        public int Count
        {
            get { return ControlPointCount < 2 ? 0 : (Closed ? ControlPointCount : ControlPointCount - 1); }
        }

        public override bool IsInitialized
        {
            get { return Count > 0; }
        }

        public float Length
        {
            get
            {
                float length = 0f;
                for (int i = 0; i < Count; i++) length += SegmentLength(i);
                return length;
            }
        }

        /// <summary>Gathers the control points again from the children.</summary>
        public void Refresh()
        {
            m_controlPoints = new List<CurvySplineSegment>(GetComponentsInChildren<CurvySplineSegment>());
        }

        public Vector3 Interpolate(float tf)
        {
            int segment;
            float f = TFToSegment(tf, out segment);
            return Vector3.Lerp(Point(segment), Point(segment + 1), f);
        }

        public Vector3 GetTangentFast(float tf)
        {
            int segment;
            TFToSegment(tf, out segment);
            return (Point(segment + 1) - Point(segment)).normalized;
        }

        /// <summary>The control point starting the segment at tf.</summary>
        public CurvySplineSegment TFToSegment(float tf)
        {
            int segment;
            TFToSegment(tf, out segment);
            return ControlPoints[segment];
        }

        /// <summary>TF of the point of the spline nearest to a local position; nearest gets that point.</summary>
        public float GetNearestPointTF(Vector3 localPosition, out Vector3 nearest)
        {
            float bestTF = 0f, bestDistance = float.MaxValue;
            nearest = Point(0);
            for (int i = 0; i < Count; i++)
            {
                Vector3 a = Point(i), ab = Point(i + 1) - a;
                float f = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(localPosition - a, ab) / ab.sqrMagnitude) : 0f;
                Vector3 p = a + ab * f;
                float distance = (localPosition - p).sqrMagnitude;
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    bestTF = (i + f) / Count;
                    nearest = p;
                }
            }
            return bestTF;
        }

        /// <summary>
        /// Moves tf by a length along the polyline in direction (1 or -1), raising
        /// OnMoveControlPointReached for each control point reached; at an end the clamping stops,
        /// wraps to the other end, or turns back (direction flips). Returns the local position.
        /// </summary>
        public Vector3 MoveByLengthFast(ref float tf, ref int direction, float distance, CurvyClamping clamping)
        {
            int segment;
            float f = TFToSegment(tf, out segment);
            float remaining = distance, total = Length;
            while (total > 0f)
            {
                float length = SegmentLength(segment);
                float toEnd = (direction > 0 ? 1f - f : f) * length;
                if (toEnd >= remaining)
                {
                    f += direction * (length > 0f ? remaining / length : 0f);
                    break;
                }
                remaining -= toEnd;

                int reached = direction > 0 ? segment + 1 : segment;
                OnMoveControlPointReached.Invoke(new CurvySplineMoveEventArgs(this, ControlPoints[reached % ControlPointCount], (float)reached / Count, direction));

                segment += direction;
                f = direction > 0 ? 0f : 1f;
                if (segment >= 0 && segment < Count) continue;

                if (clamping == CurvyClamping.Loop)
                {
                    segment = direction > 0 ? 0 : Count - 1;
                    continue;
                }
                segment = Mathf.Clamp(segment, 0, Count - 1);
                f = direction > 0 ? 1f : 0f;
                if (clamping == CurvyClamping.Clamp) break;
                direction = -direction;
            }
            tf = (segment + f) / Count;
            return Interpolate(tf);
        }

        /// <summary>Segment index holding tf (clamped to 0..1); returns the position 0..1 within it.</summary>
        protected float TFToSegment(float tf, out int segment)
        {
            float x = Mathf.Clamp01(tf) * Count;
            segment = Mathf.Min((int)x, Count - 1);
            return x - segment;
        }

        /// <summary>Local position of control point i (wrapping).</summary>
        protected Vector3 Point(int i)
        {
            return transform.InverseTransformPoint(ControlPoints[i % ControlPointCount].transform.position);
        }

        protected float SegmentLength(int segment)
        {
            return (Point(segment + 1) - Point(segment)).magnitude;
        }
    }
}

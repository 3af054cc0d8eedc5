// Stand-in for Curvy Splines' CurvySplineSegment (FluffyUnderware.Curvy): a control point, a child
// of the spline's GameObject; with the next control point it bounds one straight segment.
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public class CurvySplineSegment : MonoBehaviour
    {
        public CurvySpline Spline
        {
            get { return GetComponentInParent<CurvySpline>(); }
        }

        /// <summary>Index of this control point in its spline.</summary>
        protected int ControlPointIndex
        {
            get { return Spline.ControlPoints.IndexOf(this); }
        }

        public bool IsFirstVisibleControlPoint
        {
            get { return ControlPointIndex == 0; }
        }

        public bool IsLastVisibleControlPoint
        {
            get { return ControlPointIndex == Spline.ControlPointCount - 1; }
        }

        /// <summary>Spline TF of a position (0..1) on the segment this control point starts.</summary>
        public float LocalFToTF(float localF)
        {
            return (ControlPointIndex + localF) / Spline.Count;
        }

        /// <summary>
        /// The next control point, wrapping to the first when the spline is Closed, null past the last
        /// of an open spline. There are no follow-up splines, so both flags change nothing.
        /// </summary>
        public CurvySplineSegment GetNextControlPoint(bool segmentsOnly, bool useFollowUp)
        {
            var controlPoints = Spline.ControlPoints;
            int next = ControlPointIndex + 1;
            if (next < controlPoints.Count) return controlPoints[next];
            return Spline.Closed ? controlPoints[0] : null;
        }
    }
}

// Stand-in for Curvy Splines' CurvySplineMoveEvent and CurvySplineMoveEventArgs
// (FluffyUnderware.Curvy): the event a spline raises for each control point a move passes.
using System;
using UnityEngine.Events;

namespace FluffyUnderware.Curvy
{
    [Serializable]
    public class CurvySplineMoveEvent : UnityEvent<CurvySplineMoveEventArgs>
    {
    }

    public class CurvySplineMoveEventArgs : EventArgs
    {
        public CurvySpline Spline;
        public CurvySplineSegment ControlPoint;
        /// <summary>TF of the control point on the spline.</summary>
        public float TF;
        /// <summary>1 forward, -1 backward.</summary>
        public int Direction;

        public CurvySplineMoveEventArgs(CurvySpline spline, CurvySplineSegment controlPoint, float tf, int direction)
        {
            Spline = spline;
            ControlPoint = controlPoint;
            TF = tf;
            Direction = direction;
        }
    }
}

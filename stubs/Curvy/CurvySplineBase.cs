// Stand-in for Curvy Splines' CurvySplineBase (FluffyUnderware.Curvy): the spline base class, only
// the "ready to be queried" flag.
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public abstract class CurvySplineBase : MonoBehaviour
    {
        public abstract bool IsInitialized { get; }
    }
}

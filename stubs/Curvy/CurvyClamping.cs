// Stand-in for Curvy Splines' CurvyClamping (FluffyUnderware.Curvy): what a move past the end of a
// spline does (stop there, wrap to the other end, or turn back).
namespace FluffyUnderware.Curvy
{
    public enum CurvyClamping
    {
        Clamp,
        Loop,
        PingPong
    }
}

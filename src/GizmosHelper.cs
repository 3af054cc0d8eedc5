using UnityEngine;

/// <summary>
/// Contains common logic such as gizmos
/// </summary>
public class GizmosHelper
{
    public GizmosHelper()
    {

    }

    private static void GetGizmosColor()
    {
    }

    /// <summary>
    /// A quaternion that rotates a point to a direction
    /// </summary>
    /// <param name="direction">A direction vector</param>
    /// <returns>A quaternion that rotates "direction"</returns>
    private static Quaternion RotateTo(Vector3 direction)
    {
        // Maps +Z onto the given direction.
        return Quaternion.FromToRotation(Vector3.forward, direction);
    }

    public static void DrawArrow(Vector3 start, Vector3 direction, float length, float capSize)
    {
        Vector3 end = start + (direction * length);
        Gizmos.DrawLine(start, end);
        // The cap is drawn half a direction vector back from the tip. The direction is not
        // normalized, so a longer vector moves the cap further back.
        DrawArrowCap(end - direction * 0.5f, direction, capSize);
    }

    public static void DrawArrowCap(Vector3 position, Vector3 direction, float capSize)
    {
    }

    public static void DrawCircle(Vector3 center, Vector3 normal, float radius)
    {
    }

    public static void DrawCircle(Vector3 center, float radius)
    {
        // With no normal given, the circle lies flat in the XZ plane.
        DrawCircle(center, Vector3.up, radius);
    }

    public static void DrawLabel(Vector3 position, string text)
    {
    }

    public static void DrawLine(Vector3 start, Vector3 end)
    {
        Gizmos.DrawLine(start, end);
    }

    public static void DrawCircleWithCenterLine(Vector3 center, float radius, float lineHeight)
    {
        DrawCircle(center, Vector3.up, radius);        
        // The line goes straight up from the center in world space, whatever the circle's normal.
        DrawLine(center, center + Vector3.up * lineHeight);
    }

    public static void DrawArc(Vector3 center, Vector3 normal, Vector3 from, float angle, float radius, bool wire)
    {
    }

    /// <summary>
    /// Defaults to an arc in the XZ plane around world up.
    /// </summary>
    public static void DrawArc(Vector3 center, Vector3 from, float angle, float radius, bool wire = true)
    {
        DrawArc(center, Vector3.up, from, angle, radius, wire);
    }
}

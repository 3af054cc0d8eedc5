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

    /// <summary>
    /// A head of four lines from its tip, capSize / 2 ahead of position, back to the corners of its
    /// base, capSize wide, capSize / 2 behind position.
    /// </summary>
    public static void DrawArrowCap(Vector3 position, Vector3 direction, float capSize)
    {
        Quaternion rotation = RotateTo(direction);
        Vector3 tip = position + rotation * Vector3.forward * (capSize * 0.5f);
        foreach (Vector3 side in new Vector3[] { Vector3.left, Vector3.right, Vector3.up, Vector3.down })
        {
            Gizmos.DrawLine(tip, position + rotation * (side - Vector3.forward) * (capSize * 0.5f));
        }
    }

    public static void DrawCircle(Vector3 center, Vector3 normal, float radius)
    {
        // A whole arc, from a direction at right angles to the normal.
        DrawArc(center, normal, RotateTo(normal) * Vector3.right, 360f, radius, true);
    }

    public static void DrawCircle(Vector3 center, float radius)
    {
        // With no normal given, the circle lies flat in the XZ plane.
        DrawCircle(center, Vector3.up, radius);
    }

    public static void DrawLabel(Vector3 position, string text)
    {
#if UNITY_EDITOR
        UnityEditor.Handles.Label(position, text);
#endif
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

    /// <summary>
    /// Short segments around the normal, from "from" over angle degrees. Gizmos cannot fill, so a
    /// solid arc (wire false) also gets lines from the center to the arc's points.
    /// </summary>
    public static void DrawArc(Vector3 center, Vector3 normal, Vector3 from, float angle, float radius, bool wire)
    {
        const int segments = 36;
        Vector3 spoke = from.normalized * radius;
        Vector3 last = center + spoke;
        for (int i = 0; i <= segments; i++)
        {
            Vector3 point = center + Quaternion.AngleAxis(angle * i / segments, normal) * spoke;
            if (i > 0)
                Gizmos.DrawLine(last, point);
            if (!wire)
                Gizmos.DrawLine(center, point);
            last = point;
        }
    }

    /// <summary>
    /// Defaults to an arc in the XZ plane around world up.
    /// </summary>
    public static void DrawArc(Vector3 center, Vector3 from, float angle, float radius, bool wire = true)
    {
        DrawArc(center, Vector3.up, from, angle, radius, wire);
    }
}

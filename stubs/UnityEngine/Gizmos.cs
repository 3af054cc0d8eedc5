// Stand-in for UnityEngine's Gizmos (Unity engine), plain: nothing is drawn; each line is recorded in
// Gizmos.lines (stand-in extra) so a test can read it.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Gizmos
    {
        /// <summary>Stand-in extra: one drawn line.</summary>
        public struct Line
        {
            public Vector3 from;
            public Vector3 to;
            public Color color;
        }

        /// <summary>Stand-in extra: every line drawn so far (the host or a test clears it).</summary>
        public static readonly List<Line> lines = new List<Line>();

        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
            lines.Add(new Line { from = from, to = to, color = color });
        }
    }
}

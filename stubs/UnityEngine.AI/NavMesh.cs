// Stand-in for UnityEngine.AI's NavMesh, NavMeshHit and NavMeshPath (Unity AI), plain: the whole world
// is walkable, so a sampled position is the point itself.
namespace UnityEngine.AI
{
    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>Always finds the source position itself.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, hit = true, mask = areaMask };
            return true;
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }

        public Vector3 normal { get; set; }

        public float distance { get; set; }

        public int mask { get; set; }

        public bool hit { get; set; }
    }

    public class NavMeshPath
    {
        private Vector3[] m_Corners = new Vector3[0];

        /// <summary>A copy of the path's corners, start first.</summary>
        public Vector3[] corners
        {
            get { return (Vector3[])m_Corners.Clone(); }
            internal set { m_Corners = value; }
        }

        public void ClearCorners()
        {
            m_Corners = new Vector3[0];
        }
    }
}

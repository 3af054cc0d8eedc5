// Stand-in for UnityEngine's GeometryUtility (Unity engine), plain: a camera's frustum planes and the
// box-against-planes test.
namespace UnityEngine
{
    public static class GeometryUtility
    {
        /// <summary>Left, right, bottom, top, near, far; normals point into the frustum (as Unity).</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Vector3 position = camera.transform.position;
            Quaternion rotation = camera.transform.rotation;
            Vector3 forward = rotation * Vector3.forward;
            float tanV = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float tanH = tanV * camera.aspect;
            return new Plane[]
            {
                new Plane(rotation * new Vector3(1f, 0f, tanH), position),
                new Plane(rotation * new Vector3(-1f, 0f, tanH), position),
                new Plane(rotation * new Vector3(0f, 1f, tanV), position),
                new Plane(rotation * new Vector3(0f, -1f, tanV), position),
                new Plane(forward, position + forward * camera.nearClipPlane),
                new Plane(-forward, position + forward * camera.farClipPlane),
            };
        }

        /// <summary>True when the box is inside or crosses every plane (on its normal side).</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal;
                float reach = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
                if (plane.GetDistanceToPoint(c) + reach < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}

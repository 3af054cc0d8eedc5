// Stand-in for UnityEngine's Camera (Unity engine), plain: a perspective pinhole camera looking along
// its transform's +Z, projecting onto the Screen (pixels, (0, 0) at the bottom left). It renders nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView = 60f;

        public float nearClipPlane = 0.3f;

        public float farClipPlane = 1000f;

        private float fixedAspect;

        /// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled && camera.gameObject.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>Width / height; the screen's unless set.</summary>
        public float aspect
        {
            get { return fixedAspect > 0f ? fixedAspect : (float)Screen.width / Screen.height; }
            set { fixedAspect = value; }
        }

        private float tanHalfFov
        {
            get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
        }

        /// <summary>z of the result is the distance in front of the camera, in world units.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = local.z * tanHalfFov;
            return new Vector3((local.x / (h * aspect) * 0.5f + 0.5f) * Screen.width, (local.y / h * 0.5f + 0.5f) * Screen.height, local.z);
        }

        /// <summary>A ray from the near plane through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float h = nearClipPlane * tanHalfFov;
            Vector3 local = new Vector3((position.x / Screen.width * 2f - 1f) * h * aspect, (position.y / Screen.height * 2f - 1f) * h, nearClipPlane);
            return new Ray(transform.position + transform.rotation * local, transform.rotation * local);
        }
    }
}

// Stand-in for UnityEngine.Camera: a perspective projection from the transform and the screen size for
// the point conversions; the other values are held.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        public int cullingMask = -1;

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        float Aspect => Screen.height > 0 ? Screen.width / (float)Screen.height : 1f;
        float TanHalf => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // A viewport point (0..1, z = distance along the view) in world space.
        Vector3 ViewportToWorld(Vector3 p) =>
            transform.position + transform.rotation * new Vector3((p.x * 2 - 1) * TanHalf * Aspect * p.z, (p.y * 2 - 1) * TanHalf * p.z, p.z);

        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorld(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z));

        public Ray ViewportPointToRay(Vector3 p)
        {
            Vector3 near = ViewportToWorld(new Vector3(p.x, p.y, nearClipPlane));
            return new Ray(near, near - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(new Vector3(p.x / Screen.width, p.y / Screen.height, 0));
    }
}

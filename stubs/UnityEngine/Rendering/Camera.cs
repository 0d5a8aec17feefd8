// Stand-in for UnityEngine.Camera and Light: a perspective (or orthographic) projection from the
// transform and the screen size for the point conversions; the other values are held.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
        public bool orthographic;
        public int cullingMask = -1;
        public RenderTexture targetTexture;
        float m_Aspect = -1;

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect { get => m_Aspect > 0 ? m_Aspect : pixelHeight > 0 ? pixelWidth / (float)pixelHeight : 1f; set => m_Aspect = value; }

        // Half sizes of the view at distance 1 (perspective) or in world units (orthographic).
        Vector2 Half => orthographic ? new Vector2(orthographicSize * aspect, orthographicSize)
            : new Vector2(Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * aspect, Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad));

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            Vector2 h = Half;
            float nx = p.x * 2 - 1, ny = p.y * 2 - 1;
            Vector3 local = orthographic ? new Vector3(nx * h.x, ny * h.y, p.z) : new Vector3(nx * h.x * p.z, ny * h.y * p.z, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Vector2 h = Half;
            float d = orthographic || Mathf.Abs(l.z) < 1e-6f ? 1 : l.z;
            return new Vector3((l.x / d / h.x + 1) * 0.5f, (l.y / d / h.y + 1) * 0.5f, l.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z);
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));

        public Ray ViewportPointToRay(Vector3 p)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.forward : (near - transform.position).normalized;
            return new Ray(near, dir);
        }
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
    }

    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f, range = 10f, spotAngle = 30f, shadowStrength = 1f, bounceIntensity = 1f;
        public LightShadows shadows;
        public int cullingMask = -1;
    }
}

// Stand-in for Unity's UnityEngine.Camera, Screen, SleepTimeout and GeometryUtility: real perspective/orthographic maths from the camera's transform; the screen is 1280x720 unless the host changes it.
using System.Linq;

namespace UnityEngine
{

    public static class SleepTimeout
    {
        public const int NeverSleep = -1, SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        static int s_Sleep = SleepTimeout.SystemSetting;
        /// <summary>
        /// Each set is logged here, which Unity does not do; the value has no other effect.
        /// </summary>
        public static int sleepTimeout { get { return s_Sleep; } set { s_Sleep = value; Debug.Log("Screen.sleepTimeout = " + value); } }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
        public bool orthographic;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture;
        /// <summary>The viewport rectangle in normalized coordinates.</summary>
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        float m_Aspect = -1f;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); } }
        /// <summary>
        /// Always null here; in Unity it is the camera being rendered during its render callbacks.
        /// </summary>
        public static Camera current { get { return null; } }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }
        /// <summary>
        /// Setting zero or less returns the aspect to following pixelRect, as there is no
        /// ResetAspect here as in Unity.
        /// </summary>
        public float aspect { get { return m_Aspect > 0f ? m_Aspect : pixelRect.width / pixelRect.height; } set { m_Aspect = value; } }

        /// <summary>Half the view's height at depth z in front of the camera.</summary>
        float HalfHeight(float z) { return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(l.z);
            return new Vector3(0.5f + l.x / (2f * h * aspect), 0.5f + l.y / (2f * h), l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            return transform.position + transform.rotation * new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        /// <summary>A ray from the near plane through the viewport point (x, y; z ignored).</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            var origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }

    public static class GeometryUtility
    {
        /// <summary>The six planes of the camera's view (left, right, bottom, top, near, far), normals pointing inwards.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            var t = camera.transform;
            Vector3 c = t.position, f = t.forward, r = t.right, u = t.up;
            var planes = new Plane[6];
            if (camera.orthographic)
            {
                float hv = camera.orthographicSize, hh = hv * camera.aspect;
                planes[0] = new Plane(r, c - r * hh); planes[1] = new Plane(-r, c + r * hh);
                planes[2] = new Plane(u, c - u * hv); planes[3] = new Plane(-u, c + u * hv);
            }
            else
            {
                float tv = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad), th = tv * camera.aspect;
                planes[0] = new Plane(Vector3.Cross(u, f - r * th), c);
                planes[1] = new Plane(Vector3.Cross(f + r * th, u), c);
                planes[2] = new Plane(Vector3.Cross(f - u * tv, r), c);
                planes[3] = new Plane(Vector3.Cross(r, f + u * tv), c);
            }
            planes[4] = new Plane(f, c + f * camera.nearClipPlane);
            planes[5] = new Plane(-f, c + f * camera.farClipPlane);
            return planes;
        }

    }
}

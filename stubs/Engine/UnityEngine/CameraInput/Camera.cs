// Stand-in for the Unity engine's Camera (outside code): the view settings it keeps, and real perspective and
// orthographic projection between world, viewport and screen space. Like Unity's, the camera looks along its
// transform's +Z; screen origin is bottom-left; the z of a screen or viewport point is the distance along the view
// direction. Scale of the transform is ignored, as Unity's view matrix does.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float m_FieldOfView = 60f;
        bool m_Orthographic;
        float m_OrthographicSize = 5f;
        float m_NearClipPlane = 0.3f;
        float m_Aspect;
        bool m_AspectSet;
        Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

        // Nothing renders here, so no camera is ever the one rendering (Unity answers null outside rendering).
        internal static Camera s_Current;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.LiveGameObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy)
                    {
                        continue;
                    }
                    foreach (Camera cam in go.GetComponents<Camera>())
                    {
                        if (cam.enabled)
                        {
                            return cam;
                        }
                    }
                }
                return null;
            }
        }

        public static Camera current
        {
            get { return s_Current; }
        }

        public float fieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value; }
        }

        public bool orthographic
        {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        public float nearClipPlane
        {
            get { return m_NearClipPlane; }
            set { m_NearClipPlane = value; }
        }

        public int cullingMask { get; set; } = -1;

        public TransparencySortMode transparencySortMode { get; set; }

        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;

        // Width over height of the pixel rect, unless set.
        public float aspect
        {
            get
            {
                if (m_AspectSet)
                {
                    return m_Aspect;
                }
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set
            {
                m_Aspect = value;
                m_AspectSet = true;
            }
        }

        // Normalized viewport rect on the screen.
        public Rect rect
        {
            get { return m_Rect; }
            set { m_Rect = value; }
        }

        public Rect pixelRect
        {
            get
            {
                float w = Screen.width, h = Screen.height;
                return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h);
            }
            set
            {
                float w = Screen.width, h = Screen.height;
                m_Rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }

        // ---- projection ----

        // Half the view height at the given distance along the view direction.
        float HalfHeightAt(float distance)
        {
            return m_Orthographic ? m_OrthographicSize : distance * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float halfH = HalfHeightAt(local.z);
            float halfW = halfH * aspect;
            return new Vector3(0.5f + local.x / (2f * halfW), 0.5f + local.y / (2f * halfH), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfH = HalfHeightAt(position.z);
            float halfW = halfH * aspect;
            var local = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, position.z);
            Transform t = transform;
            return t.position + t.rotation * local;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        // The ray starts on the near clip plane; a perspective ray points away from the camera's position through
        // the point, an orthographic one along the view direction.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            Transform t = transform;
            Vector3 direction = m_Orthographic ? t.rotation * Vector3.forward : origin - t.position;
            return new Ray(origin, direction);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }
    }
}

// Stand-in for Unity's engine (UnityEngine.Camera, GUILayer): camera settings, the projection from field of
// view (or orthographic size), aspect and clip planes, world to viewport mapping, and render calls that draw
// nothing. EngineHost sends OnPreRender / OnRenderImage to an enabled camera's scripts each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal static readonly List<Camera> s_cameras = new List<Camera>();

        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_FarClipPlane = 1000f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_Depth;
        [SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField] RenderTexture m_TargetTexture;
        DepthTextureMode m_depthTextureMode;
        bool m_customProjection;
        Matrix4x4 m_projection;
        internal RenderTexture m_frameSource;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in s_cameras)
                    if (!c.m_destroyed && c.m_Enabled && c.gameObject.tag == "MainCamera" && c.gameObject.activeInHierarchy) return c;
                return null;
            }
        }

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }
        public DepthTextureMode depthTextureMode { get { return m_depthTextureMode; } set { m_depthTextureMode = value; } }

        public int pixelWidth { get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; } }
        public int pixelHeight { get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; } }
        internal float aspect { get { return pixelHeight == 0 ? 1f : pixelWidth / (float)pixelHeight; } }

        /// <summary>A matrix set here stays until ResetProjectionMatrix; otherwise it follows the camera's settings.</summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_customProjection) return m_projection;
                if (m_Orthographic)
                    return Matrix4x4.Ortho(-m_OrthographicSize * aspect, m_OrthographicSize * aspect, -m_OrthographicSize, m_OrthographicSize, m_NearClipPlane, m_FarClipPlane);
                return Matrix4x4.Perspective(m_FieldOfView, aspect, m_NearClipPlane, m_FarClipPlane);
            }
            set { m_projection = value; m_customProjection = true; }
        }

        public void ResetProjectionMatrix() { m_customProjection = false; }

        /// <summary>Viewport coordinates (0..1 across the view) of a world point; z is its distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 view = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            // Unity's camera space looks down -z.
            Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, -view.z, 1f);
            float w = clip.w == 0f ? 1e-7f : clip.w;
            return new Vector3(clip.x / w * 0.5f + 0.5f, clip.y / w * 0.5f + 0.5f, view.z);
        }

        /// <summary>Takes the other camera's settings and its position and rotation.</summary>
        public void CopyFrom(Camera other)
        {
            m_FieldOfView = other.m_FieldOfView;
            m_NearClipPlane = other.m_NearClipPlane;
            m_FarClipPlane = other.m_FarClipPlane;
            m_Orthographic = other.m_Orthographic;
            m_OrthographicSize = other.m_OrthographicSize;
            m_Depth = other.m_Depth;
            m_ClearFlags = other.m_ClearFlags;
            m_CullingMask = other.m_CullingMask;
            m_BackgroundColor = other.m_BackgroundColor;
            m_TargetTexture = other.m_TargetTexture;
            m_depthTextureMode = other.m_depthTextureMode;
            m_customProjection = other.m_customProjection;
            m_projection = other.m_projection;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        /// <summary>Renders the view with a replacement shader: the stand-in has no renderer, so nothing is drawn.</summary>
        public void RenderWithShader(Shader shader, string replacementTag) {}
    }

    /// <summary>The legacy GUI layer of a camera; nothing in the game draws with it.</summary>
    public class GUILayer : Behaviour {}
}

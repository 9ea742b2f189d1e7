// Stand-in for UnityEngine.Camera (Unity engine): keeps its settings; the screen/world conversions use the real projection
// maths (perspective or orthographic, screen size from Screen) so UI positioning code gets sensible numbers. Renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float orthographicSize = 5f;
        public bool orthographic;
        public float depth;
        public int cullingMask = -1;
        public int eventMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture;
        public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
        public DepthTextureMode depthTextureMode;
        public bool useOcclusionCulling = true;
        public bool hdr;
        public float[] layerCullDistances = new float[32];
        public bool layerCullSpherical;
        float m_Aspect = -1f;

        public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
        public float aspect { get { return m_Aspect > 0f ? m_Aspect : pixelWidth / (float)(pixelHeight > 0 ? pixelHeight : 1); } set { m_Aspect = value; } }
        public void ResetAspect() { m_Aspect = -1f; }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
            set
            {
                float w = Screen.width, h = Screen.height;
                rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }
        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        /// <summary>
        /// Always zero in this stub, whereas Unity reports the camera's velocity from its movement.
        /// </summary>
        public Vector3 velocity { get { return Vector3.zero; } }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in HeadlessEngine.AllLiveGameObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        public static Camera current { get { return null; } }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> r = new List<Camera>();
                foreach (GameObject go in HeadlessEngine.AllLiveGameObjects())
                {
                    if (!go.activeInHierarchy) continue;
                    foreach (Camera c in go.GetComponents<Camera>()) if (c.enabled) r.Add(c);
                }
                r.Sort((a, b) => a.depth.CompareTo(b.depth));
                return r.ToArray();
            }
        }

        public static int allCamerasCount { get { return allCameras.Length; } }

        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                // camera looks down -z in view space
                Matrix4x4 flip = Matrix4x4.Scale(new Vector3(1f, 1f, -1f));
                return flip * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
            }
        }
        public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (orthographic)
                {
                    float h = orthographicSize, w = h * aspect;
                    return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
                }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            // The assigned matrix is discarded, so the getter always rebuilds it from the fields;
            // Unity keeps using an assigned projection until ResetProjectionMatrix.
            set { }
        }
        public void ResetProjectionMatrix() { }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(v.x, v.y, v.z, 1f);
            float w = clip.w != 0f ? clip.w : 1f;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float d = position.z;
            float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f;
            Vector3 view;
            if (orthographic)
            {
                float h = orthographicSize, w = h * aspect;
                view = new Vector3(nx * w, ny * h, -d);
            }
            else
            {
                float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                view = new Vector3(nx * t * aspect * d, ny * t * d, -d);
            }
            return cameraToWorldMatrix.MultiplyPoint3x4(view);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 a = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 b = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
            return new Ray(a, b - a);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        /// <summary>
        /// Draws nothing in this stub, and RenderToCubemap reports failure, whereas Unity renders
        /// the view.
        /// </summary>
        public void Render() { }
        public void RenderWithShader(Shader shader, string replacementTag) { }
        public void SetReplacementShader(Shader shader, string replacementTag) { }
        public void ResetReplacementShader() { }
        public bool RenderToCubemap(RenderTexture cubemap) { return false; }
        /// <summary>
        /// Copies only the settings listed below plus position and rotation, whereas Unity's
        /// CopyFrom copies all camera settings, such as targetTexture, renderingPath and
        /// layerCullDistances, and matches the transform.
        /// </summary>
        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane;
            orthographicSize = other.orthographicSize; orthographic = other.orthographic; depth = other.depth;
            cullingMask = other.cullingMask; clearFlags = other.clearFlags; backgroundColor = other.backgroundColor; rect = other.rect;
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
        }
    }
}

// Stand-in for UnityEngine.Camera (Unity engine), written for this project: a real projection, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal static readonly List<Camera> all = new List<Camera>();

        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        public RenderTexture targetTexture;

        public Camera() { all.Add(this); }

        // The first enabled camera of an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                all.RemoveAll(c => c.destroyed);
                foreach (var c in all)
                    if (c.go != null && c.go.IsLive && c.isActiveAndEnabled && c.go.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        /// <summary>
        /// Draws nothing and leaves targetTexture untouched, while Unity's Render draws the
        /// camera's view into its target.
        /// </summary>
        public void Render() { }

        float TanHalfFov => (float)System.Math.Tan(fieldOfView * 0.5 * System.Math.PI / 180.0);

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float nx = 2f * pos.x / pixelWidth - 1f, ny = 2f * pos.y / pixelHeight - 1f, th = TanHalfFov;
            var t = transform;
            var dir = t.rotation * new Vector3(nx * th * aspect, ny * th, 1f);
            return new Ray(t.position + dir * nearClipPlane, dir);
        }

        // z is the depth in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var t = transform;
            var l = Quaternion.Inverse(t.rotation) * (p - t.position);
            float th = TanHalfFov;
            return new Vector3((l.x / (l.z * th * aspect) + 1f) * 0.5f * pixelWidth, (l.y / (l.z * th) + 1f) * 0.5f * pixelHeight, l.z);
        }
    }
}

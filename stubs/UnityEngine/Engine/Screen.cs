// Stand-in for UnityEngine.Screen, Camera and Cursor: a 1024 x 768 screen seen by orthographic cameras; no drawing.
using System.Linq;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        public static bool fullScreen { get; set; }

        public static Resolution[] resolutions
        {
            get { return new[] { new Resolution { width = 1024, height = 768 } }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Takes effect at once, unlike Unity, which switches at the end of the frame.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        /// <summary>
        /// Ignores its arguments, where Unity would change the cursor image.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }

    public sealed class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        public static Camera main
        {
            get
            {
                return EngineLoop.Roots().SelectMany(GameObject.Descendants)
                    .Where(go => go.tag == "MainCamera" && go.activeInHierarchy)
                    .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        public int pixelWidth
        {
            get { return (int)(Screen.width * rect.width); }
        }

        public int pixelHeight
        {
            get { return (int)(Screen.height * rect.height); }
        }

        private float _aspect = -1f;

        public float aspect
        {
            get { return _aspect > 0f ? _aspect : (Screen.width * rect.width) / (Screen.height * rect.height); }
            set { _aspect = value; }
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3((position.x / Screen.width - rect.x) / rect.width, (position.y / Screen.height - rect.y) / rect.height, position.z);
        }

        /// <summary>
        /// Always uses orthographic math, whatever orthographic holds, and ignores the camera's
        /// rotation, unlike Unity, which projects by perspective when orthographic is false.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float x = (position.x / Screen.width - rect.x - rect.width / 2f) / rect.width * 2f * orthographicSize * aspect;
            float y = (position.y / Screen.height - rect.y - rect.height / 2f) / rect.height * 2f * orthographicSize;
            return new Vector3(p.x + x, p.y + y, p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float x = ((position.x - p.x) / (2f * orthographicSize * aspect) * rect.width + rect.x + rect.width / 2f) * Screen.width;
            float y = ((position.y - p.y) / (2f * orthographicSize) * rect.height + rect.y + rect.height / 2f) * Screen.height;
            return new Vector3(x, y, position.z - p.z);
        }
    }
}

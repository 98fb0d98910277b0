// Stand-in for the Unity engine: a camera as a plain orthographic mapping between the screen
// (Screen.width by Screen.height pixels) and the world around the camera's position.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField] private bool _orthographic = true;
        [SerializeField] private float _orthographicSize = 5f;

        public bool orthographic
        {
            get { return _orthographic; }
            set { _orthographic = value; }
        }

        /// <summary>Half the height of the view in world units.</summary>
        public float orthographicSize
        {
            get { return _orthographicSize; }
            set { _orthographicSize = value; }
        }

        public float aspect
        {
            get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
        }

        public int pixelWidth
        {
            get { return Screen.width; }
        }

        public int pixelHeight
        {
            get { return Screen.height; }
        }

        /// <summary>The camera draws on the whole screen.</summary>
        public Rect pixelRect
        {
            get { return new Rect(0f, 0f, Screen.width, Screen.height); }
        }

        /// <summary>
        /// The first active, enabled camera tagged "MainCamera" or named "Main Camera"; else the
        /// first active, enabled camera; else the first active one.
        /// </summary>
        public static Camera main
        {
            get
            {
                Object[] cameras = FindObjectsOfType(typeof(Camera));
                foreach (Camera c in cameras)
                {
                    if (c.enabled && (c.CompareTag("MainCamera") || c.name == "Main Camera")) return c;
                }
                foreach (Camera c in cameras)
                {
                    if (c.enabled) return c;
                }
                return cameras.Length > 0 ? (Camera)cameras[0] : null;
            }
        }

        private float UnitsPerPixel
        {
            get { return Screen.height > 0 ? 2f * _orthographicSize / Screen.height : 0f; }
        }

        /// <summary>A screen point in pixels to the world; z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            float scale = UnitsPerPixel;
            return new Vector3(eye.x + (position.x - Screen.width * 0.5f) * scale, eye.y + (position.y - Screen.height * 0.5f) * scale, eye.z + position.z);
        }

        /// <summary>A world point to screen pixels; z is its distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            float scale = UnitsPerPixel;
            if (scale == 0f) return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, position.z - eye.z);
            return new Vector3(Screen.width * 0.5f + (position.x - eye.x) / scale, Screen.height * 0.5f + (position.y - eye.y) / scale, position.z - eye.z);
        }
    }
}

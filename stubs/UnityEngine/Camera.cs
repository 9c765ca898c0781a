// Stand-in for Unity's Camera (UnityEngine): an orthographic camera over a fixed 800 x 600 screen.
// Camera.main is the first enabled camera on an active object tagged MainCamera.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public const int pixelWidth = 800;
        public const int pixelHeight = 600;
        public float orthographicSize = 5f;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        private float PixelsPerUnit => pixelHeight / (2f * orthographicSize);

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3(eye.x + (position.x - pixelWidth / 2f) / PixelsPerUnit, eye.y + (position.y - pixelHeight / 2f) / PixelsPerUnit, eye.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3((position.x - eye.x) * PixelsPerUnit + pixelWidth / 2f, (position.y - eye.y) * PixelsPerUnit + pixelHeight / 2f, position.z - eye.z);
        }
    }
}

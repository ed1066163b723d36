// Stand-in for UnityEngine's Camera (Unity 4 API): orthographic, one world unit a pixel, its position the screen's bottom-left.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public Color backgroundColor { get; set; } = Color.black;
        public float pixelWidth { get { return Screen.width; } }
        public float pixelHeight { get { return Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return transform.position + position; }
        public Vector3 WorldToScreenPoint(Vector3 position) { return position - transform.position; }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 s = WorldToScreenPoint(position);
            return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
        }

        /// <summary>
        /// Ignores the camera's rotation and projection and always points along world forward,
        /// whereas Unity's ray follows the camera's view.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Ray(new Vector3(p.x + position.x, p.y + position.y, p.z), Vector3.forward);
        }
    }
}

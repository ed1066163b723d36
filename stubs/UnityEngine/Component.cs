// Stand-in for UnityEngine's Component and Behaviour (Unity 4 API), incl. the Unity 4 shortcut properties.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }

        public Renderer renderer { get { return owner.renderer; } }
        public Collider collider { get { return owner.collider; } }
        public AudioSource audio { get { return owner.audio; } }
        public Animation animation { get { return owner.animation; } }
        public Camera camera { get { return owner.camera; } }
        public GUIText guiText { get { return owner.guiText; } }
        public GUITexture guiTexture { get { return owner.guiTexture; } }

        public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }

        public void SendMessage(string methodName) { owner.SendMessage(methodName); }
        public void SendMessage(string methodName, SendMessageOptions options) { Engine.SendMessage(owner, methodName, null, false, options); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting this only stores the flag, whereas Unity also sends OnEnable or OnDisable to the
        /// script when the value changes.
        /// </summary>
        public bool enabled { get; set; } = true;
    }
}

// Stand-in for UnityEngine (Unity engine API): Component.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner.transform; } }

        internal override string GetName() { return owner != null ? owner.name : base.GetName(); }

        internal override void SetName(string value)
        {
            if (owner != null) owner.name = value; else base.SetName(value);
        }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            owner.SendMessage(methodName, value, options);
        }
    }
}

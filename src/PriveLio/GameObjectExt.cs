namespace PriveLio
{
    using UnityEngine;

    public static class GameObjectExt
    {
        /// <summary>
        /// A new object named after T carrying a T.
        /// </summary>
        public static T CreateTemporaryGameObjectWithComponent<T>() where T : Component
        {
            GameObject go = new GameObject(typeof(T).Name);
            return go.AddComponent<T>();
        }
    }
}

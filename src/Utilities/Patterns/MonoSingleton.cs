using UnityEngine;

namespace Utilities.Patterns
{
    /// <summary>
    /// A scene object that is the one instance of its type. Instance is set in Awake; read before that, it
    /// is looked up in the scene.
    /// </summary>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }

                return instance;
            }
        }

        protected virtual void Awake()
        {
            instance = (T)this;
        }
    }
}

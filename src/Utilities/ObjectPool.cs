using System.Collections.Generic;
using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// Reuses instances of prefabs: Push keeps an instance, inactive, for the next PullOrCreate of its prefab.
    /// </summary>
    public static class ObjectPool
    {
        private static readonly Dictionary<Object, Stack<Component>> pooled = new Dictionary<Object, Stack<Component>>();
        private static readonly Dictionary<Object, Object> prefabOf = new Dictionary<Object, Object>();

        public static T PullOrCreate<T>(T prefab) where T : Component
        {
            if (pooled.TryGetValue(prefab, out var stack))
            {
                while (stack.Count > 0)
                {
                    var instance = (T)stack.Pop();
                    if (instance != null)
                    {
                        instance.gameObject.SetActive(true);
                        return instance;
                    }
                }
            }

            var created = Object.Instantiate(prefab);
            prefabOf[created] = prefab;
            return created;
        }

        /// <summary>
        /// An instance that did not come from the pool is destroyed instead.
        /// </summary>
        public static void Push<T>(T instance) where T : Component
        {
            if (!prefabOf.TryGetValue(instance, out var prefab))
            {
                Object.Destroy(instance.gameObject);
                return;
            }

            instance.gameObject.SetActive(false);
            if (!pooled.TryGetValue(prefab, out var stack))
            {
                pooled[prefab] = stack = new Stack<Component>();
            }

            stack.Push(instance);
        }
    }
}

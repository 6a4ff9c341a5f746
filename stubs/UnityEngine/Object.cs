// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject, Transform, RectTransform). Host runs the loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; } = "";

        // A destroyed object compares equal to null, as the engine's objects do.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, true);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, false);
        public static void Destroy(Object obj) => Host.DestroyLater(obj);
        public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);
        public static T FindObjectOfType<T>() where T : Object => Host.All<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool inScene;
        private bool active = true;
        public int layer;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            transform = (Transform)AddComponent(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            Host.Register(this);
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(type);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Host.ActivationChanged(this, value);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(require.type) is null) AddComponent(require.type);
            return AddWithoutRequirements(type);
        }

        internal Component AddWithoutRequirements(Type type)
        {
            var component = Host.Construct(type, this);
            components.Add(component);
            Host.Added(component);
            return component;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            transform.Subtree().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();

        /// <summary>
        /// Walks up from this object and returns the first match without checking whether the
        /// objects are active; Unity's overload without includeInactive passes over inactive
        /// GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t is not null; t = t.parent)
                if (t.gameObject.GetComponent<T>() is { } found) return found;
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; }
        protected Component() => gameObject = Host.constructing;
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field: setting it calls no OnEnable or OnDisable, whereas Unity's
        /// enabled property does when the object is active.
        /// </summary>
        public bool enabled = true;
        internal bool awoken, started;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            Host.AddAsset(asset);
            return asset;
        }
        // The editor would save the asset; there is no asset database here.
        public void SetDirty() { }
    }

    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }

        public virtual Vector3 position
        {
            get => parent is null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent is null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent is null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 lossyScale => parent is null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        /// <summary>
        /// Applies lossyScale, then rotation, then position. Unity uses the full parent matrices,
        /// so the two differ for a rotated child under a non-uniformly scaled parent.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = Quaternion.Inverse(rotation) * (point - position);
            var scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            if (wasActive != gameObject.activeInHierarchy) Host.ActivationChanged(gameObject, !wasActive);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        internal IEnumerable<Transform> Subtree() => new[] { this }.Concat(children.ToList().SelectMany(c => c.Subtree()));
    }

    /// <summary>
    /// A rect inside its parent rect (the canvas is the screen divided by its scale): the anchors pick
    /// a part of the parent, the offsets move its edges, anchoredPosition moves the whole rect.
    /// position is the rect's centre in screen pixels.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; } = Vector2.one;
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        /// <summary>
        /// This value is stored apart from the offsets and added to both corners. In Unity,
        /// anchoredPosition and offsetMin/offsetMax are views of the same rect, so setting one
        /// changes the others.
        /// </summary>
        public Vector2 anchoredPosition { get; set; }

        private (Vector2 min, Vector2 max) Corners
        {
            get
            {
                Vector2 parentMin = Vector2.zero, parentMax;
                if (parent is RectTransform rectParent) (parentMin, parentMax) = rectParent.Corners;
                else parentMax = new Vector2(Screen.width / localScale.x, Screen.height / localScale.y);
                var size = parentMax - parentMin;
                return (parentMin + Vector2.Scale(anchorMin, size) + offsetMin + anchoredPosition,
                    parentMin + Vector2.Scale(anchorMax, size) + offsetMax + anchoredPosition);
            }
        }

        /// <summary>
        /// The pivot here is always the centre, so x and y are minus half the size. Unity offsets
        /// them by the pivot, which defaults to the centre.
        /// </summary>
        public Rect rect
        {
            get
            {
                var (min, max) = Corners;
                return new Rect(-(max - min) / 2, max - min);
            }
        }

        public override Vector3 position
        {
            get
            {
                var (min, max) = Corners;
                var root = this;
                while (root.parent is RectTransform up) root = up;
                return Vector2.Scale((min + max) / 2, root.localScale);
            }
            // Assigning position does nothing here and the rect stays where its anchors and
            // offsets put it; Unity moves a RectTransform to the given position.
            set { }
        }
    }

    /// <summary>Copies objects the way the engine instantiates them: a GameObject's whole tree with its
    /// components, serialized fields copied, references into the original tree pointed at the clones.</summary>
    internal static class Cloner
    {
        public static T Clone<T>(T original, Transform parent, bool keepWorld) where T : Object
        {
            if (original is not Component && original is not GameObject)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                var single = new Dictionary<object, object> { [original] = copy };
                CopyFields(original, copy, single);
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }

            var root = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<object, object>();
            GameObject clone;
            Host.cloning++;
            try
            {
                clone = CloneTree(root, map);
                foreach (var pair in map.Where(p => p.Key is Component).ToList())
                    CopyFields(pair.Key, pair.Value, map);
                clone.name = root.name + "(Clone)";
                clone.transform.SetParent(parent, false);
                if (keepWorld)
                {
                    clone.transform.position = root.transform.position;
                    clone.transform.rotation = root.transform.rotation;
                }
            }
            finally
            {
                Host.cloning--;
            }
            Host.Instantiated(clone);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
                { layer = source.layer, tag = source.tag };
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Where(x => x is not Transform))
                map[component] = copy.AddWithoutRequirements(component.GetType());
            foreach (var child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != null && type != typeof(object); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(field.FieldType) &&
                        (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                        yield return field;
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var field in SerializedFields(from.GetType()))
                field.SetValue(to, CopyValue(field.GetValue(from), map));
            if (from is Transform t && to is Transform u)
            {
                u.localPosition = t.localPosition;
                u.localRotation = t.localRotation;
                u.localScale = t.localScale;
            }
            if (from is RectTransform r && to is RectTransform s)
                (s.anchorMin, s.anchorMax, s.offsetMin, s.offsetMax, s.anchoredPosition) = (r.anchorMin, r.anchorMax, r.offsetMin, r.offsetMax, r.anchoredPosition);
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string: return value;
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(CopyValue(item, map));
                    return copy;
            }
            var type = value.GetType();
            if (type.IsValueType || !type.IsSerializable || type.Namespace?.StartsWith("System") == true) return value;
            var nested = Activator.CreateInstance(type, true);
            CopyFields(value, nested, map);
            return nested;
        }
    }
}

// Stand-in for UnityEngine (Unity engine): Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform and RectTransform, with Unity's null rules, life cycle calls and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        string objectName;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        internal virtual bool IsDestroyed => destroyed;

        public int GetInstanceID() => id;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.IsDestroyed;
            bool bNull = b is null || b.IsDestroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !(o is null) && !o.IsDestroyed;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsDestroyed;
        public override int GetHashCode() => id;
        /// <summary>
        /// Returns just the name; Unity appends the type in parentheses, as in Cube
        /// (UnityEngine.GameObject).
        /// </summary>
        public override string ToString() => name;

        public static void Destroy(Object obj, float t = 0)
        {
            if (obj) Engine.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the root of the hierarchy even when given a child; Unity only works on root
            // objects and warns for others.
            if (go) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original, Transform parent = null) where T : Object => (T)Instantiate((Object)original, parent);

        public static Object Instantiate(Object original, Transform parent = null)
        {
            if (original is GameObject go) return Cloner.Clone(go, parent);
            if (original is Component c) return Cloner.Clone(c.gameObject, parent).GetComponent(c.GetType());
            if (original is Material m) return new Material(m);
            // Any other kind of Object, and null, comes back as the same instance; Unity clones
            // every Object type and throws an ArgumentException for null.
            return original;
        }

        public static T[] FindObjectsOfType<T>() where T : class
        {
            // T may be any class or interface here; Unity's generic version requires T to derive
            // from Object.
            return Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isAsset;
        internal bool dontDestroyOnLoad;
        public readonly Transform transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            isAsset = Engine.buildingAsset;
            // Every object gets a RectTransform, whereas Unity gives plain GameObjects a Transform
            // and only UI objects a RectTransform.
            transform = new RectTransform();
            transform.owner = this;
            components.Add(transform);
            if (!isAsset) Engine.roots.Add(transform);
        }

        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && !destroyed && !isAsset && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (!isAsset && !Engine.loading) Engine.ActivationChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            Cloner.FillEmptyCollections(c);
            c.owner = this;
            components.Add(c);
            if (!isAsset && !Engine.loading && activeInHierarchy) Engine.Awaken(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);

        // Finds an active object by name, or by the end of its "a/b/c" path.
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = path.Length - 1; i >= 0 && match; i--, t = t?.parent)
                {
                    match = t != null && t.name == path[i];
                }
                if (match) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        internal override bool IsDestroyed => destroyed || owner is null || owner.destroyed;

        public override string name
        {
            get => owner.name;
            set => owner.name = value;
        }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField]
        bool m_Enabled = true;
        internal bool awoken, started, onEnableCalled;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (!owner.isAsset && awoken && owner.activeInHierarchy) Engine.SetEnabledState(this, value);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && owner.activeInHierarchy;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int resumeFrame;
        internal float resumeTime;
        internal Coroutine waitingFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            coroutines.Add(c);
            Engine.Step(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.done = true;
            coroutines.Remove(routine);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines) c.done = true;
            coroutines.Clear();
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent => parentTransform;

        public Transform root => parentTransform is null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 lossyScale => parentTransform is null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        /// <summary>
        /// Applies scale per axis before rotation, so under a rotated ancestor with non-uniform
        /// scale it drops the skew that Unity's matrix-based transform keeps.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (ReferenceEquals(newParent, parentTransform)) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentTransform is not null) parentTransform.children.Remove(this);
            else Engine.roots.Remove(this);
            parentTransform = newParent;
            if (newParent is not null) newParent.children.Add(this);
            else if (!gameObject.isAsset) Engine.roots.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent is null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(ps.x == 0 ? scale.x : scale.x / ps.x, ps.y == 0 ? scale.y : scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
            }
            if (wasActive != gameObject.activeInHierarchy && !Engine.loading) Engine.ActivationChanged(gameObject, wasActive);
        }

        public int GetSiblingIndex() => parentTransform is null ? Engine.roots.IndexOf(this) : parentTransform.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            List<Transform> list = parentTransform is null ? Engine.roots : parentTransform.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        // Finds a child, active or not, by name or by a "a/b/c" path below this transform.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public new T GetComponentInChildren<T>()
        {
            if (!gameObject.activeInHierarchy) return default;
            T found = gameObject.GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in children)
            {
                found = child.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        public new T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) return;
            found.AddRange(gameObject.components.OfType<T>());
            foreach (Transform child in children) child.Collect(found, includeInactive);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector3 anchoredPosition3D
        {
            // Mirrors localPosition directly; Unity measures anchoredPosition3D from the anchors'
            // reference point, so the values generally differ, and sizeDelta here is a bare field
            // with no rect behind it.
            get => localPosition;
            set => localPosition = value;
        }
    }
}

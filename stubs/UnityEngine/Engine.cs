// Stand-in for the Unity engine's player loop (not a Unity API): the host calls Frame once a frame.
// It keeps the scene objects, runs Awake, OnEnable, Start, Update, coroutines, tweens, LateUpdate,
// layout, deferred Destroy and scene loads in Unity's order, and copies objects for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static bool loading;
        static readonly List<(Object target, float time)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int pendingScene = -1;

        // While set, new GameObjects are assets (prefabs): outside every scene, with no life cycle.
        public static bool buildingAsset;

        internal static IEnumerable<GameObject> SceneObjects()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (Transform root in roots.ToList()) AddTree(root, all);
            return all;
        }

        static void AddTree(Transform t, List<GameObject> all)
        {
            all.Add(t.gameObject);
            foreach (Transform child in t.children) AddTree(child, all);
        }

        // The scripts of the active objects.
        static List<MonoBehaviour> ActiveBehaviours()
        {
            return SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>().ToList()).ToList();
        }

        internal static void Call(Behaviour b, string name)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = method;
            }
            if (method == null) return;
            try
            {
                // A Start or other message declared as an IEnumerator returns its enumerator here
                // unused, so its body never runs; Unity starts such a Start as a coroutine.
                method.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Awaken(Component c)
        {
            if (!(c is Behaviour b) || b.awoken) return;
            b.awoken = true;
            Call(b, "Awake");
            if (b.enabled && b.gameObject.activeInHierarchy && !b.onEnableCalled) SetEnabledState(b, true);
        }

        internal static void SetEnabledState(Behaviour b, bool value)
        {
            if (value && !b.awoken)
            {
                Awaken(b);
                return;
            }
            if (b.onEnableCalled == value) return;
            b.onEnableCalled = value;
            Call(b, value ? "OnEnable" : "OnDisable");
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            List<GameObject> tree = new List<GameObject>();
            AddTree(go.transform, tree);
            foreach (GameObject g in tree)
            {
                if (now && !g.activeInHierarchy) continue;
                foreach (Behaviour b in g.components.OfType<Behaviour>().ToList())
                {
                    if (now)
                    {
                        if (!b.awoken) Awaken(b);
                        else if (b.enabled) SetEnabledState(b, true);
                    }
                    else
                    {
                        (b as MonoBehaviour)?.StopAllCoroutines();
                        if (b.awoken) SetEnabledState(b, false);
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            destroyQueue.Add((obj, Time.time + t));
        }

        static void DestroyNow(Object obj)
        {
            if (obj.IsDestroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) go.SetActive(false);
                List<GameObject> tree = new List<GameObject>();
                AddTree(go.transform, tree);
                foreach (GameObject g in tree)
                {
                    foreach (Behaviour b in g.components.OfType<Behaviour>().Where(b => b.awoken).ToList()) Call(b, "OnDestroy");
                }
                if (go.transform.parent is null) roots.Remove(go.transform);
                else go.transform.parent.children.Remove(go.transform);
                foreach (GameObject g in tree) g.destroyed = true;
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.awoken)
                {
                    (b as MonoBehaviour)?.StopAllCoroutines();
                    if (c.gameObject.activeInHierarchy) SetEnabledState(b, false);
                    Call(b, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        // Runs a coroutine until it waits for something.
        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.waitingFor != null)
                {
                    if (!c.waitingFor.done) return;
                    c.waitingFor = null;
                }
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.owner.StopCoroutine(c);
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.owner.StopCoroutine(c);
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (yielded is Coroutine other)
                {
                    c.waitingFor = other;
                    continue;
                }
                // Any other yielded value just waits for the next frame's coroutine pass after
                // Update; Unity gives yield instructions such as WaitForEndOfFrame and
                // WaitForFixedUpdate their own points in the frame.
                c.resumeFrame = Time.frameCount + 1;
                c.resumeTime = yielded is WaitForSeconds w ? Time.time + w.seconds : 0;
                return;
            }
        }

        // One frame of the player loop, with dt seconds of unscaled time; the host's input, if
        // any, is handled before the scripts' Update, as Unity's EventSystem does.
        public static void Frame(float dt, Action input = null)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            // Unity caps deltaTime at Time.maximumDeltaTime, a third of a second by default; no
            // cap applies here, so a long frame hands all of its time to scripts and tweens.
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            List<MonoBehaviour> active = ActiveBehaviours();
            List<MonoBehaviour> starting;
            while ((starting = active.Where(b => b.awoken && !b.started && b.isActiveAndEnabled).ToList()).Count > 0)
            {
                foreach (MonoBehaviour b in starting)
                {
                    b.started = true;
                    if (b.isActiveAndEnabled) Call(b, "Start");
                }
                active = ActiveBehaviours();
            }
            try
            {
                input?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            // This loop sends no FixedUpdate, which Unity runs at its fixed time step before
            // Update.
            foreach (MonoBehaviour b in active) if (b.started && b.isActiveAndEnabled) Call(b, "Update");

            DG.Tweening.DOTween.Update(Time.deltaTime);

            List<Coroutine> running = active.Where(m => m.gameObject.activeInHierarchy).SelectMany(m => m.coroutines.ToList()).ToList();
            foreach (Coroutine c in running)
            {
                if (c.done || c.waitingFor != null && !c.waitingFor.done) continue;
                if (Time.frameCount >= c.resumeFrame && Time.time >= c.resumeTime) Step(c);
            }

            foreach (MonoBehaviour b in active) if (b.started && b.isActiveAndEnabled) Call(b, "LateUpdate");
            foreach (UI.VerticalLayoutGroup layout in Object.FindObjectsOfType<UI.VerticalLayoutGroup>()) layout.Layout();

            foreach (var entry in destroyQueue.Where(e => e.time <= Time.time).ToList())
            {
                destroyQueue.Remove(entry);
                DestroyNow(entry.target);
            }

            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                LoadScene(index);
            }
            Input.EndFrame();
        }

        static void LoadScene(int index)
        {
            foreach (Transform root in roots.ToList())
            {
                if (!root.gameObject.dontDestroyOnLoad) DestroyNow(root.gameObject);
            }
            SceneManager.activeScene = index;
            loading = true;
            try
            {
                SceneManager.builders[index]();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToList()) Awaken(c);
            }
            SceneManager.RaiseSceneLoaded(index);
        }

        // Destroys every object and clears the loop's state, as a fresh start of the player does.
        public static void Reset()
        {
            foreach (Transform root in roots.ToList()) DestroyNow(root.gameObject);
            destroyQueue.Clear();
            DG.Tweening.DOTween.KillAll();
            pendingScene = -1;
            SceneManager.activeScene = -1;
            SceneManager.ClearSceneLoaded();
            Time.time = 0;
            Time.timeScale = 1;
            Time.frameCount = 0;
            Input.Reset();
            PlayerPrefs.Unload();
        }
    }

    // Copies a hierarchy for Instantiate: a new instance of each component, whose serialised fields
    // are copied, with references into the copied hierarchy pointing at the copies.
    static class Cloner
    {
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool wasLoading = Engine.loading;
            bool wasAsset = Engine.buildingAsset;
            Engine.loading = true;
            Engine.buildingAsset = false;
            GameObject copy;
            try
            {
                copy = CopyTree(original, map);
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
                }
                copy.name = original.name + "(Clone)";
                if (parent != null)
                {
                    copy.transform.SetParent(parent, false);
                }
                else
                {
                    copy.transform.position = original.transform.position;
                    copy.transform.rotation = original.transform.rotation;
                }
            }
            finally
            {
                Engine.loading = wasLoading;
                Engine.buildingAsset = wasAsset;
            }
            if (!Engine.loading && copy.activeInHierarchy)
            {
                foreach (GameObject go in copy.GetComponentsInChildren<Transform>().Select(t => t.gameObject).ToList())
                {
                    foreach (Component c in go.components.ToList()) Engine.Awaken(c);
                }
            }
            return copy;
        }

        static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name);
            copy.activeSelfValue = original.activeSelfValue;
            Transform from = original.transform, to = copy.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            ((RectTransform)to).sizeDelta = ((RectTransform)from).sizeDelta;
            map[original] = copy;
            map[from] = to;
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType());
                n.owner = copy;
                copy.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in from.children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(to, false);
            }
            return copy;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Attributes.HasFlag(FieldAttributes.NotSerialized) || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    if (Serializable(f.FieldType)) yield return f;
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            // Only UnityEngine structs count here; Unity also serialises structs of other
            // namespaces that carry the Serializable attribute, so fields of such structs are not
            // copied by Instantiate in this stub.
            if (t.IsValueType) return t.Namespace == "UnityEngine";
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // Serialised arrays and lists are never null in Unity.
        internal static void FillEmptyCollections(object target)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                if (f.FieldType.IsArray) f.SetValue(target, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType) f.SetValue(target, Activator.CreateInstance(f.FieldType));
            }
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object copy) ? copy : o;
                case string _:
                    return value;
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    IList newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            if (value.GetType().IsValueType) return value;
            object instance = RuntimeHelpers.GetUninitializedObject(value.GetType());
            CopyFields(value, instance, map);
            return instance;
        }
    }
}

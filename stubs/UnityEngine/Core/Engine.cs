// Stand-in for Unity's player loop (Unity engine; Unity can't run here). It keeps every live object, calls
// the messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy) in Unity's order, runs
// coroutines, Invoke and Destroy, and copies hierarchies for Instantiate. The start program (start/) and
// the tests call Frame() to run the game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal struct PendingInvoke
        {
            public string method;
            public float time;
            public float repeat;
        }

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        /// <summary>Behaviours awaiting Start, in the order they became active and enabled (Unity queues the call then and
        /// drops it when the behaviour is disabled before it ran).</summary>
        private static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly HashSet<MonoBehaviour> invokers = new HashSet<MonoBehaviour>();
        private static readonly List<(Object obj, float time)> toDestroy = new List<(Object, float)>();
        private static readonly List<Component> deferred = new List<Component>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static int deferDepth;

        /// <summary>Game seconds that one frame lasts (before Time.timeScale).</summary>
        public static float FrameStep = 1f / 30f;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Runs one frame: scene loads, Start, FixedUpdate, physics, Update, Invoke, coroutines, LateUpdate, end of
        /// frame, Destroy.</summary>
        public static void Frame()
        {
            Time.Advance(FrameStep);
            SceneManager.ProcessPending();
            foreach (MonoBehaviour mb in toStart.ToArray())
                if (mb.awoken && !mb.started && mb.isActiveAndEnabled && !mb.go.isAsset)
                {
                    toStart.Remove(mb);
                    mb.started = true;
                    if (CallMessage(mb, "Start") is IEnumerator routine)
                        StartCoroutine(mb, routine, null);
                }
            // FixedUpdate and the physics step run exactly once per frame here, whereas Unity runs
            // them zero or more times per frame so that they keep pace with Time.fixedDeltaTime.
            RunMessage("FixedUpdate");
            Physics.Step();
            RunMessage("Update");
            RunInvokes();
            RunCoroutines(false);
            RunMessage("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
            Input.EndFrame();
        }

        /// <summary>Runs frames until the given game time has passed (scaled by Time.timeScale when it is above 0).</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.CeilToInt(seconds / FrameStep));
            for (int i = 0; i < frames && !QuitRequested; i++)
                Frame();
        }

        /// <summary>Holds Awake/OnEnable back until the matching EndDefer, as Unity does while a scene or a prefab copy loads.</summary>
        public static void BeginDefer() => deferDepth++;

        public static void EndDefer()
        {
            if (--deferDepth > 0)
                return;
            for (int i = 0; i < deferred.Count; i++)
                if (deferred[i] is MonoBehaviour mb && !mb.isDestroyed && !mb.go.isAsset && mb.go.activeInHierarchy)
                    Wake(mb);
            deferred.Clear();
        }

        /// <summary>Creates a prefab: an object outside every scene that is never woken, updated or found, only copied.</summary>
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.MoveToScene(null, true);
            return go;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            go.sceneData = SceneManager.TargetScene;
        }

        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.isDestroyed && !g.isAsset && g.sceneData != null).ToArray();

        internal static IEnumerable<Object> SceneObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.GetComponents(type))
                    yield return c;
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb))
                return;
            behaviours.Add(mb);
            if (c.go.isAsset)
                return;
            if (deferDepth > 0)
                deferred.Add(c);
            else if (c.go.activeInHierarchy)
                Wake(mb);
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (mb.awoken)
                return;
            mb.awoken = true;
            CallMessage(mb, "Awake");
            if (!mb.isDestroyed && mb.enabled && mb.go.activeInHierarchy)
                CallOnEnable(mb);
        }

        private static void CallOnEnable(MonoBehaviour mb)
        {
            if (mb.onEnableCalled)
                return;
            mb.onEnableCalled = true;
            if (!mb.started)
                toStart.Add(mb);
            CallMessage(mb, "OnEnable");
        }

        private static void CallOnDisable(MonoBehaviour mb)
        {
            if (!mb.onEnableCalled)
                return;
            mb.onEnableCalled = false;
            toStart.Remove(mb);
            CallMessage(mb, "OnDisable");
        }

        /// <summary>Behaviours of the object and of its children that are active by their own flags.</summary>
        private static List<MonoBehaviour> Hierarchy(GameObject go, bool onlySelfActive)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            Collect(go, list, onlySelfActive);
            return list;
        }

        private static void Collect(GameObject go, List<MonoBehaviour> list, bool onlySelfActive)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.isDestroyed)
                    list.Add(mb);
            foreach (Transform child in go.transform.Children())
                if (!onlySelfActive || child.gameObject.activeSelf)
                    Collect(child.gameObject, list, onlySelfActive);
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (go.isAsset)
                return;
            foreach (MonoBehaviour mb in Hierarchy(go, true))
            {
                if (mb.isDestroyed)
                    continue;
                if (nowActive)
                {
                    if (!mb.go.activeInHierarchy)
                        continue;
                    if (deferDepth > 0 && !mb.awoken)
                        deferred.Add(mb);
                    else if (!mb.awoken)
                        Wake(mb);
                    else if (mb.enabled)
                        CallOnEnable(mb);
                }
                else
                {
                    CallOnDisable(mb);
                    mb.StopAllCoroutines();
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.awoken || mb.go == null || mb.go.isAsset || !mb.go.activeInHierarchy)
                return;
            if (mb.enabled)
                CallOnEnable(mb);
            else
                CallOnDisable(mb);
        }

        private static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null)
                    break;
            }
            messages[(type, name)] = found;
            return found;
        }

        /// <summary>Calls a message method by name, as Unity does; an exception is logged and the game goes on.</summary>
        internal static object CallMessage(MonoBehaviour mb, string name)
        {
            MethodInfo method = FindMessage(mb.GetType(), name);
            if (method == null)
                return null;
            try
            {
                return method.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }

        /// <summary>Calls the message on the behaviours active and enabled when the pass begins: one switched on during the
        /// pass gets it from the next pass on, as in Unity.</summary>
        private static void RunMessage(string name)
        {
            foreach (MonoBehaviour mb in behaviours.Where(b => b.isActiveAndEnabled).ToArray())
                if (mb.started && mb.isActiveAndEnabled && !mb.go.isAsset)
                    CallMessage(mb, name);
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            mb.invokes.Add(new PendingInvoke { method = method, time = Time.time + time, repeat = repeat });
            invokers.Add(mb);
        }

        private static void RunInvokes()
        {
            foreach (MonoBehaviour mb in invokers.ToArray())
            {
                if (mb.isDestroyed || mb.invokes.Count == 0)
                {
                    invokers.Remove(mb);
                    continue;
                }
                for (int i = 0; i < mb.invokes.Count; i++)
                {
                    PendingInvoke inv = mb.invokes[i];
                    if (inv.time > Time.time)
                        continue;
                    if (inv.repeat > 0f)
                    {
                        inv.time += inv.repeat;
                        mb.invokes[i] = inv;
                    }
                    else
                        mb.invokes.RemoveAt(i--);
                    CallMessage(mb, inv.method);
                    if (mb.isDestroyed)
                        break;
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null)
                return null;
            if (mb.go == null || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(mb, routine, methodName);
            mb.coroutines.Add(c);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void CoroutineEnded(Coroutine c)
        {
            c.Owner.coroutines.Remove(c);
            coroutines.Remove(c);
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.Done)
                    continue;
                if (c.Owner.isDestroyed)
                    c.Stop();
                else if (c.WaitsForEndOfFrame == endOfFrame && c.Ready())
                    c.Step();
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            toDestroy.Add((obj, Time.time + t));
        }

        private static void RunDestroys()
        {
            foreach ((Object obj, float time) entry in toDestroy.ToArray())
                if (entry.time <= Time.time)
                {
                    toDestroy.Remove(entry);
                    DestroyNow(entry.obj);
                }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed)
                return;
            if (obj is GameObject go)
            {
                List<MonoBehaviour> list = Hierarchy(go, false);
                if (go.activeInHierarchy)
                    foreach (MonoBehaviour mb in list)
                        CallOnDisable(mb);
                foreach (MonoBehaviour mb in list)
                    EndBehaviour(mb);
                go.transform.parent?.children.Remove(go.transform);
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted.");
                    return;
                }
                if (c is MonoBehaviour mb)
                {
                    CallOnDisable(mb);
                    EndBehaviour(mb);
                }
                c.go.components.Remove(c);
                c.isDestroyed = true;
            }
            else
                obj.isDestroyed = true;
        }

        private static void EndBehaviour(MonoBehaviour mb)
        {
            if (mb.isDestroyed)
                return;
            mb.StopAllCoroutines();
            mb.invokes.Clear();
            if (mb.awoken)
                CallMessage(mb, "OnDestroy");
            mb.isDestroyed = true;
            behaviours.Remove(mb);
            toStart.Remove(mb);
        }

        private static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.Children())
                MarkDestroyed(child.gameObject);
            foreach (Component c in go.components)
                c.isDestroyed = true;
            go.isDestroyed = true;
            objects.Remove(go);
        }

        /// <summary>Destroys every object of a scene (used when a scene unloads).</summary>
        internal static void DestroyScene(SceneData scene)
        {
            foreach (GameObject go in objects.Where(g => g.sceneData == scene && g.transform.parent == null).ToArray())
                DestroyNow(go);
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position = null, Quaternion? rotation = null)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)CopyObject(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            BeginDefer();
            try
            {
                GameObject root = CreateCopy(source, map);
                root.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                    if (pair.Key is Component from && !(from is Transform))
                        CopyFields(from, pair.Value, from.GetType(), map, 0);
                if (parent != null)
                    root.transform.SetParent(parent, worldSpace);
                if (position.HasValue)
                    root.transform.SetPositionAndRotation(position.Value, rotation.Value);
                // Only OnAfterDeserialize is called, and only on the copies, while Unity also
                // calls OnBeforeSerialize on the original's receivers before copying.
                foreach (Object o in map.Values)
                    (o as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                return map[original];
            }
            finally
            {
                EndDefer();
            }
        }

        private static GameObject CreateCopy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            map[source] = copy;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.isStatic = source.isStatic;
            Transform from = source.transform, to = copy.transform;
            map[from] = to;
            foreach (FieldInfo f in AllFields(from.GetType(), typeof(Component)))
                if (f.Name != "children" && f.Name != "parentTransform")
                    f.SetValue(to, f.GetValue(from));
            foreach (Component c in source.components.Skip(1))
            {
                if (c.isDestroyed)
                    continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.go = copy;
                if (c is Behaviour b)
                    ((Behaviour)cc).enabled = b.enabled;
                copy.components.Add(cc);
                map[c] = cc;
                ComponentAdded(cc);
            }
            foreach (Transform child in from.Children())
            {
                GameObject childCopy = CreateCopy(child.gameObject, map);
                childCopy.transform.SetParent(to, false);
            }
            if (!source.activeSelf)
                copy.SetActive(false);
            return copy;
        }

        private static IEnumerable<FieldInfo> AllFields(Type type, Type stopAt)
        {
            for (Type t = type; t != null && t != stopAt && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        /// <summary>Unity serializes public and [SerializeField] fields that are not readonly or [NonSerialized].</summary>
        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
                return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) && !f.IsDefined(typeof(SerializeReference), false))
                return false;
            Type t = f.FieldType;
            if (f.IsDefined(typeof(SerializeReference), false))
                return true;
            return !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && !(t.IsGenericType && t.GetGenericTypeDefinition() != typeof(List<>));
        }

        private static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in AllFields(type, typeof(MonoBehaviour)))
            {
                if (f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(Behaviour) || f.DeclaringType == typeof(Object))
                    continue;
                if (IsSerialized(f))
                    f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null field of a [Serializable] class stays null in the copy, while Unity's
            // serializer gives the clone a new instance, except for fields marked
            // SerializeReference.
            if (value == null)
                return null;
            if (value is Object uo)
                return map.TryGetValue(uo, out Object mapped) ? mapped : value;
            Type t = value.GetType();
            // A struct is copied as a whole, so Object references inside it are not redirected to
            // the new copies, unlike Unity, which remaps references in a serializable struct.
            if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType || depth > 10)
                return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                    copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object copy = Activator.CreateInstance(t, true);
                CopyFields(value, copy, t, map, depth + 1);
                return copy;
            }
            // A value of a class without [Serializable] is shared by reference with the original
            // here, whereas Unity does not serialize such a field, so a Unity clone keeps the
            // value its constructor gives.
            return value;
        }

        private static object CopyObject(Object original)
        {
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            // Every instance field is copied here, public or private and serialized or not, while
            // Unity's Instantiate copies only the serialized fields of such an object.
            foreach (FieldInfo f in AllFields(original.GetType(), typeof(Object)))
                f.SetValue(copy, CopyValue(f.GetValue(original), new Dictionary<Object, Object>(), 0));
            return copy;
        }
    }
}

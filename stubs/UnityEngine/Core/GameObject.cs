// Stand-in for UnityEngine.GameObject (Unity engine; Unity can't run here): components, hierarchy, tags,
// layers, active state with Unity's Awake/OnEnable/OnDisable order, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;
        /// <summary>The scene that holds this object; null for prefabs and other assets.</summary>
        internal SceneData sceneData;
        /// <summary>True for prefabs: they are never woken, updated or found.</summary>
        internal bool isAsset;

        /// <summary>
        /// In this stub tag is a plain field, so any string can be stored, while Unity's tag is a
        /// property whose setter throws for a tag that is not defined in the Tag Manager.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public bool isStatic;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Transform t = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            t.go = this;
            this.components.Add(t);
            Engine.Register(this);
            foreach (Type type in components)
                if (!typeof(Transform).IsAssignableFrom(type))
                    AddComponent(type);
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.active)
                        return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (value == active || isDestroyed)
                return;
            bool before = activeInHierarchy;
            active = value;
            if (before != activeInHierarchy)
                Engine.ActivationChanged(this, !before);
        }

        /// <summary>
        /// This stub only compares strings and gives false for a tag that is not defined, while
        /// Unity reports an error for such a tag.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// No DisallowMultipleComponent check is made here, so a second copy is always added, while
        /// Unity refuses such a duplicate and returns null.
        /// </summary>
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
                return transform as RectTransform ?? ReplaceTransform();
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (needed != null && !typeof(Transform).IsAssignableFrom(needed) && GetComponent(needed) == null && !needed.IsAbstract)
                        AddComponent(needed);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        /// <summary>Adding a RectTransform replaces the plain Transform, keeping its place in the hierarchy, as Unity does.</summary>
        private RectTransform ReplaceTransform()
        {
            Transform old = transform;
            RectTransform rt = new RectTransform { go = this };
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            components[0] = rt;
            Transform parent = old.parent;
            if (parent != null)
            {
                int index = old.GetSiblingIndex();
                parent.children[index] = rt;
                rt.SetParentRaw(parent);
            }
            foreach (Transform child in old.Children())
            {
                rt.children.Add(child);
                child.SetParentRaw(rt);
            }
            old.isDestroyed = true;
            return rt;
        }

        internal void MoveToScene(SceneData data, bool asset)
        {
            sceneData = data;
            isAsset = asset;
            foreach (Transform child in transform)
                child.gameObject.MoveToScene(data, asset);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.isDestroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();

        public Component[] GetComponents(Type type) => components.Where(c => !c.isDestroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => CollectInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        private IEnumerable<Component> CollectInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                yield break;
            foreach (Component c in GetComponents(type))
                yield return c;
            foreach (Transform child in transform.Children())
                if (includeInactive || child.gameObject.activeSelf)
                    foreach (Component c in child.gameObject.CollectInChildren(type, includeInactive))
                        yield return c;
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);

        public T[] GetComponentsInParent<T>(bool includeInactive) => CollectInParent(typeof(T), includeInactive).Cast<T>().ToArray();

        private IEnumerable<Component> CollectInParent(Type type, bool includeInactive)
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    foreach (Component c in t.gameObject.GetComponents(type))
                        yield return c;
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] path = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in Engine.LiveObjects().Where(g => g.transform.parent == null && g.name == path[0] && g.activeInHierarchy))
                {
                    Transform found = path.Length > 1 ? root.transform.Find(path[1]) : root.transform;
                    if (found != null && found.gameObject.activeInHierarchy)
                        return found.gameObject;
                }
                return null;
            }
            return Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }
}

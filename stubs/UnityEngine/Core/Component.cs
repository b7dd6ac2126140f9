// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine; Unity can't run here):
// enabled state with OnEnable/OnDisable, coroutines and Invoke run by the frame loop (Engine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;

        public Transform transform => go?.transform;

        public override string name
        {
            get => go != null ? go.name : base.name;
            set
            {
                if (go != null)
                    go.name = value;
                else
                    base.name = value;
            }
        }

        public string tag
        {
            get => go.tag;
            set => go.tag = value;
        }

        /// <summary>
        /// Any string is simply compared here, while Unity logs an error when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public bool CompareTag(string tag) => go.tag == tag;

        public T GetComponent<T>() => go.GetComponent<T>();

        public Component GetComponent(Type type) => go.GetComponent(type);

        public T[] GetComponents<T>() => go.GetComponents<T>();

        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        public T GetComponentInParent<T>(bool includeInactive) => go.GetComponentInParent<T>(includeInactive);

        public T[] GetComponentsInParent<T>() => go.GetComponentsInParent<T>();

        public T[] GetComponentsInParent<T>(bool includeInactive) => go.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        private bool enabledFlag = true;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value)
                    return;
                enabledFlag = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => enabledFlag && go != null && go.activeInHierarchy && !isDestroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Life-cycle state kept by the frame loop.</summary>
        internal bool awoken, started, onEnableCalled;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<Engine.PendingInvoke> invokes = new List<Engine.PendingInvoke>();

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
                c.Stop();
        }

        /// <summary>
        /// A method name that does not exist is skipped without a word when its time comes, because
        /// CallMessage finds nothing, whereas Unity logs an error.
        /// </summary>
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
    }
}

using UnityEngine;

namespace LordaDex
{
    /// <summary>
    /// To implement a singleton the simple way: 
	/// - public class MyClass : Singleton<MyClass>
	/// and that's it !
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T m_Instance = null;

        void Awake()
        {
            // First instance wins and becomes the shared one.
            if (m_Instance == null)
            {
                m_Instance = this as T;

                // DontDestroyOnLoad applies only to root objects, so only a parentless instance is
                // kept.
                if (transform.parent == null) // need to protect in case the parent is destroyed when changing scene
                {
                    DontDestroyOnLoad(gameObject);
                }
            }
            else
            {
                if (this != m_Instance)
                {
                    // Duplicates are destroyed at once and never get OnSingletonAwake.
                    DestroyImmediate(gameObject);
                }
                return;
            }
            OnSingletonAwake();
        }

        void OnDestroy()
        {
            // Clearing lets a later instance register.
            if (m_Instance == this)
            {
                m_Instance = null;
            }
        }

        protected virtual void OnSingletonAwake()
        {

        }
    }
}

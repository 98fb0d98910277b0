using System;
using UnityEngine;

namespace IXBERO.Core
{
    /// <summary>
    /// A MonoBehaviour with one live instance per T. The first instance to Awake becomes Instance;
    /// a later one is rejected (_isValidNewInstance is false) and destroyed, and the first stays.
    /// Reading Instance while none is live takes the one in the scene that has not awoken yet, or
    /// else creates a GameObject holding a new T, so components whose fields all have defaults
    /// (such as CIGGameConstants) need not be placed in a scene. IsAvailable and
    /// InstanceIfAvailable never create one.
    /// </summary>
    public abstract class SingletonMonobehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        /// <summary>
        /// Set once the application quits, so that teardown code reading Instance does not create
        /// new objects.
        /// </summary>
        private static bool _applicationIsQuitting;

        protected bool _isValidNewInstance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        _instance = CreateInstance();
                    }
                }
                return _instance;
            }
        }

        public static bool IsAvailable
        {
            get { return _instance != null; }
        }

        public static T InstanceIfAvailable
        {
            get { return IsAvailable ? _instance : null; }
        }

        /// <summary>
        /// Instance as the derived type U, or null when the instance is not a U.
        /// </summary>
        public static U InstanceAs<U>() where U : T
        {
            return Instance as U;
        }

        private static T CreateInstance()
        {
            Type type = typeof(T);
            if (_applicationIsQuitting)
            {
                Debug.LogWarning(string.Format("{0}.Instance was read while the application is quitting; none is created.", type.Name));
                return null;
            }
            if (type.IsAbstract)
            {
                Debug.LogError(string.Format("{0}.Instance was read, but there is none and an abstract type cannot be created.", type.Name));
                return null;
            }

            GameObject instanceObject = new GameObject(type.Name);
            if (type.IsDefined(typeof(PersistentManagerAttribute), false))
            {
                DontDestroyOnLoad(instanceObject);
            }
            return instanceObject.AddComponent<T>();
        }

        protected virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = this as T;
            }

            _isValidNewInstance = _instance == this;
            if (_isValidNewInstance)
            {
                _applicationIsQuitting = false;
            }
            else
            {
                Debug.LogWarning(string.Format("A second {0} on '{1}' was rejected; the one on '{2}' stays.", typeof(T).Name, name, _instance.name));
                Destroy(this);
            }
        }

        protected virtual void OnDestroy()
        {
            if (ReferenceEquals(_instance, this))
            {
                _instance = null;
            }
        }

        protected virtual void OnApplicationQuit()
        {
            _applicationIsQuitting = true;
        }
    }
}

/*
 * Base for managers reached through a static instance, one per derived type. Awake registers the
 * newest component, destroys the GameObject of any earlier one, and then calls
 * InitializeSingleton. OnDestroy clears the field only if it still points at this object.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace Call911.General
{
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        [XmlIgnore]
        public static T instance;

        public static T getInstance()
        {
            if (instance == null)
            {
                // Logs when accessed before any Awake has run, but still returns null.
                Debug.LogError("UNINITIALIZED ACESSS");
            }
            return instance;
        }

        protected Singleton<T> InstanceCheck(Singleton<T> instanceCheck)
        {
            if (instanceCheck != null && instanceCheck != this)
            {
                // The earlier instance loses its whole GameObject, not just the component. Its
                // OnDestroy clears instance, and the assignment in Awake then replaces it.
                DestroyImmediate(instanceCheck.gameObject);
            }
            return this;
        }

        protected virtual void Awake()
        {
            instance = InstanceCheck(instance) as T;
            this.InitializeSingleton();
        }

        protected virtual void InitializeSingleton()
        {
        }

        protected void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}

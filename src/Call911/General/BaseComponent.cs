/*
 * Gives a component lazy, cached access to a component of type T on its own GameObject, calling
 * GetComponent again while the cache is null.
 */
using UnityEngine;

namespace Call911.General
{
    public abstract class BaseComponent<T> : MonoBehaviour where T : MonoBehaviour
    {
        private T baseObject;

        public T BaseObject
        {
            get { return this.baseObject != null ? this.baseObject : this.baseObject = this.gameObject.GetComponent<T>(); }
        }
    }
}

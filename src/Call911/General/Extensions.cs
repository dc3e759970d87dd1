/*
 * Adds helpers for Unity objects: a null check that also catches destroyed objects, cached
 * component lookup, running an action over matching components, and a division that returns 0
 * instead of dividing by a non-positive number.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Call911.General
{
	public static class Extensions
	{
		public static bool IsNull<T>(this T obj) where T : class
		{
			// For a UnityEngine.Object, Equals(null) is true once the object is destroyed, so this
			// catches objects that are gone but are not C# null.
			return obj == null || obj.Equals(null);
		}

		public static T GetReference<T>(this GameObject go, ref T reference)
		{
			return reference != null ? reference : reference = go.GetComponent<T>();
		}

		public static void PerformActionOnChildren<T>(this GameObject parent, Action<T> action, bool includeDisabled = false) where T : class
		{
			// GetComponentsInChildren includes the parent's own components as well as those of its
			// descendants.
			var cmps = parent.GetComponentsInChildren(typeof (T), includeDisabled).Cast<T>().Where(obj => obj != null);
			foreach (T cmp in cmps)
				action(cmp);
		}

		public static void PerformActionOnComponents<T>(this GameObject go, Action<T> action) where T : class
		{
			var cmps = go.GetComponents(typeof(T)).Cast<T>().Where(obj => obj != null);
			foreach (T cmp in cmps)
				action(cmp);
		}

		public static void PerformActionOnChildren<T>(this Component parent, Action<T> action, bool includeDisabled = false) where T : class
		{
			var cmps = parent.GetComponentsInChildren(typeof(T), includeDisabled).Cast<T>().Where(obj => obj != null);
			foreach (T cmp in cmps)
				action(cmp);
		}

		public static void PerformActionOnChildren(this Component parent, Action<GameObject> action, bool includeDisabled = false)
		{
            // Visits only direct children, not deeper descendants.
            foreach (Transform item in parent.transform)
            {
                action(item.gameObject);
            }
		}

		public static void PerformActionOnComponents<T>(this Component component, Action<T> action) where T : class
		{
			// Exceptions from the lookup or from any action are logged and not passed to the
			// caller. A throwing action stops the remaining ones.
			try
			{
				var cmps = component.GetComponents(typeof (T)).Cast<T>().Where(obj => obj != null);
				foreach (T cmp in cmps)
					action(cmp);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		public static float SafeDiv(this float a, float b)
		{
			// Any divisor of 0 or below yields 0, so 6f.SafeDiv(-2) is 0, not -3.
			return b > 0 ? a / b : 0;
		}
    }
}

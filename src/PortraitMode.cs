/*
 * Groups the behaviours that should run only in portrait mode. ScreenOrientationComponent enables
 * them all in portrait and disables them in landscape, and a null array is skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class PortraitMode {

	public enum ID {
		NONE,
		MANAGEMENT
	}

	public PortraitComponent[] behaviours;

	/// <summary>
	/// Returns the first component whose id matches, or null when none does.
	/// </summary>
	public MonoBehaviour GetBehaviour(PortraitMode.ID id) {
		foreach (PortraitComponent item in behaviours) {
			if (item.id == id) {
				return item.component;
			}
		}
		return null;
	}

	public void SetEnabled() {
		if (behaviours != null) {
			foreach (PortraitComponent item in behaviours) {
				item.component.enabled = true;
			}
		}
	}

	public void SetDisabled() {
		if (behaviours != null) {
			foreach (PortraitComponent item in behaviours) {
				item.component.enabled = false;
			}		
		}
	}
}

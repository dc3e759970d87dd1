/*
 * Serializable pairing of a UI button with a scale level.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ScaleUserControl
{
	public Button button;
	public ScaleHelper.SCALE scaleMode;
}

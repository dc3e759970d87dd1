/*
 * Tags a MonoBehaviour with a PortraitMode ID so it can be found.
 */
using UnityEngine;
using System;

[Serializable]
public class PortraitComponent {

	public PortraitMode.ID id;

	public MonoBehaviour component;
}

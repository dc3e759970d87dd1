/*
 * Three UI scale levels, each with a display label and a multiplier: Small 1.0, Medium 1.4 and Big
 * 1.8. Both tables cover every SCALE value.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScaleHelper
{
	[SerializeField]
	public enum SCALE { SMALL = 0, MEDIUM, BIG };

	public static Dictionary<SCALE, string> scaleText = new Dictionary<SCALE, string>()
	{
		{ SCALE.SMALL, "Small" },
		{ SCALE.MEDIUM, "Medium" },
		{ SCALE.BIG, "Big" }
	};

	public static Dictionary<SCALE, float> scaleValue = new Dictionary<SCALE, float>()
	{
		{ SCALE.SMALL, 1.0f},
		{ SCALE.MEDIUM, 1.4f},
		{ SCALE.BIG, 1.8f}
	};
}

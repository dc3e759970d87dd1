/*
 * Serializable settings for one page: its panel, title and width rules.
 */
using System;
using UnityEngine;

[Serializable]
public class PageDescription
{
	public GameObject pagePanel;
	public string pageTitleText;
	public bool isAutoWidth;
	public float horizontalMargin;
	public float width;
}

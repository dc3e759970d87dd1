/*
 * Singleton holding only a public isRunning flag, false at start.
 */
using Call911.General;
using UnityEngine;

public class DemoMapDownloader : Singleton<DemoMapDownloader>
{
	public bool isRunning = false;
}

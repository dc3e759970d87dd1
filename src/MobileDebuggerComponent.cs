using System.Collections.Generic;
using UnityEngine;
using Call911.General;

public class MobileDebuggerComponent : Singleton<MobileDebuggerComponent>
{
	public GameObject[] debugger;

	void Start()
	{
		// Applies the persisted setting on start.
		switchDebugger(Preferences.showDebugger);
	}

	public void switchDebugger(bool showDebugger)
	{
		if(debugger != null)
		{
			foreach (GameObject debug in debugger)
			{
				// Skips empty or destroyed entries, which compare as false.
				if(debug)
					debug.SetActive(showDebugger);
			}

			// PlayerPrefs is written only when the value actually changes.
			if(Preferences.showDebugger != showDebugger)
			{
				Preferences.showDebugger = showDebugger;
				PlayerPrefs.SetInt("showDebugger", Preferences.showDebugger ? 1 : 0);
			}
		}
	}

	static Dictionary<string, int> debuggerCodes;
	/// <summary>
	/// Exact, case-sensitive match; null is treated as empty. Returns true only for a recognised
	/// code, otherwise nothing changes.
	/// </summary>
	public bool checkDebuggerCode(string code)
	{
		// Turn nullable into not nullable
		string codeOrEmpty = code ?? "";
		
		// If the dictionary of strings has not been initialized OR if the
		// dictionary does not contain the key in question, set to default (-1), else use assigned integer
		int selected = !(debuggerCodes ?? (debuggerCodes = new Dictionary<string, int>(2){{"showdebugger",0},{"hidedebugger",1}})).TryGetValue(codeOrEmpty, out selected) ? -1 : selected;
		
		switch (selected) // Essentially a lookup table
		{
			case 0: // showdebugger
				switchDebugger(true);
				return true;
			case 1: // hidedebugger
				switchDebugger(false);
				return true;
		}
		return false;
	}
}

/*
 * Builds an error-report email body. It holds an area for the user's description, then the
 * supplied log between separators, then the game version, screen orientation, device model and OS.
 */
using Call911.General;
using UnityEngine;

public class MailTemplates
{
	public static string errorLogMessage(string errorLog)
	{
		return "Please Enter your message here (describe how did you get the issue) \n\n\n\n________\n\nPlease Do Not Modify This\n\n=======\n\nLOGGER RESULT:\n\n"
												 + errorLog
												 + "\n=======\n\nGame version: " + PreferencesEdit.instance.gameVersion
		+ "\n\nScreen mode: " + GameOrientation.current
		+ "\n\nModel: " + SystemInfo.deviceModel
		+ "\n\nOS: " + SystemInfo.operatingSystem
		+ "\n\n________";
	}
}

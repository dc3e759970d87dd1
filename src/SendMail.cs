/*
 * Builds a mailto link and opens it, either at once or after the user confirms a popup. The
 * address, subject and body wait in static fields for the popup's OK callback, so a second call
 * before confirming replaces them.
 */
using UnityEngine;
using Call911.General;

public class SendMail
{
	private static string message;
	private static string topic;
	private static string emailAddress;
	
	public static void EmailUs(string popupMessage, string emailAddress, string topic, string message)
	{
		SendMail.emailAddress = emailAddress; 
		SendMail.topic = topic;
		SendMail.message = message;

		PopUpManager.instance.displayPopUp(popupMessage, onSendMessageOK, onSendMessageCancle);
	}

	public static void EmailUs(string emailAddress, string topic, string message)
	{
		SendMail.emailAddress = emailAddress; 
		SendMail.topic = topic;
		SendMail.message = message;

		send();
	}

	private static void onSendMessageOK()
	{
		send();
	}

	private static void onSendMessageCancle()
	{
	}

	private static void send()
	{
		string subject = MyEscapeURL(topic);
		string body = MyEscapeURL(message);
		Application.OpenURL("mailto:" + emailAddress + "?subject=" + subject + "&body=" + body);
	}

	private static string MyEscapeURL(string url)
	{
		// EscapeURL turns spaces into '+', which a mailto link does not read as a space, so they
		// become %20.
		return WWW.EscapeURL(url).Replace("+","%20");
	}
}

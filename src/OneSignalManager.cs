/*
 * Starts the OneSignal SDK in Start with the appId set on the component, registers the received
 * and opened handlers, and displays notifications that arrive while the app is in focus.
 */
using UnityEngine;
using System;

public class OneSignalManager : MonoBehaviour
{

	public String appId;

	private void Start()
	{
		OneSignal.StartInit(appId, null)
			.HandleNotificationReceived(HandleNotificationReceived)
			.HandleNotificationOpened(HandleNotificationOpened)
			.InFocusDisplaying(OneSignal.OSInFocusDisplayOption.Notification)
			.EndInit();
	}

	private static void HandleNotificationReceived(OSNotification notification)
	{
		
	}

	public static void HandleNotificationOpened(OSNotificationOpenedResult result)
	{
		
	}


}

/*
 * Sets up UTNotifications once in a persistent object. On Awake it cancels any pending
 * notifications and subscribes handlers. When notifications are received, it re-enables music,
 * sound effects and the audio manager two seconds later. When the app pauses, it schedules two
 * local notifications, using texts 40100 and 40101 and delays from ANIMAL_GameProperties. When the
 * app resumes, it cancels all notifications again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UTNotifications;

public class ANIMAL_UTNotifications : MonoBehaviour
{
	#region Fields
	static ANIMAL_UTNotifications _instance;
	
	static UTNotifications.Manager.OnNotificationClickedHandler nn;
	#endregion

	#region Methods
	public static ANIMAL_UTNotifications GetInstance()
	{
		return _instance;
	}
	#endregion

	IEnumerator _enableMusic()
	{
		yield return new WaitForSeconds(2f);
		Util_AudioManager.EnableMusic ();
		Util_AudioManager.EnableSfx ();
		Util_AudioManager.Enable=true;
	}

	
	void Awake()
	{
		_instance = null;
		// The object survives scene loads, so pause handling and the received-notification handler
		// keep working in every scene. Each Awake points _instance at the newest object.
		DontDestroyOnLoad(gameObject);
		_instance = this;
		
		UTNotifications.Manager.Instance.Initialize(true, 0, false);
		
		UTNotifications.Manager.Instance.CancelAllNotifications();

		UTNotifications.Manager.Instance.OnNotificationClicked += delegate(UTNotifications.ReceivedNotification notification)
		{
		};
		
		UTNotifications.Manager.Instance.OnNotificationsReceived += delegate(IList<UTNotifications.ReceivedNotification> receivedNotifications)
		{
			// The coroutine runs on this persistent object, so the two-second wait is not cut
			// short by a scene change.
			StartCoroutine(_enableMusic());
		};
	}
	
	void Start()
	{
		
	}
	
	void Update()
	{
		
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus == true)
		{
			Debug.Log("***** OnApplicationPause TRUE");

			string pausa3 = Util_Texts.getText (40100);
			// A returned text containing "No text n." is treated as missing and replaced with a
			// built-in line, so the notification never shows the placeholder.
			if(pausa3.Contains("No text n."))
			{
				if (Application.systemLanguage == SystemLanguage.Italian)
					pausa3 = "I tuoi potenti animali sono pronti per combattere!"; //fix se per caso non trova messaggio testo
				else
					pausa3 = "I tuoi potenti animali sono pronti per combattere!"; //fix se per caso non trova messaggio testo
			}
			// Each scheduled notification gets its own id, 1 here and 2 below.
			UTNotifications.Manager.Instance.ScheduleNotification(ANIMAL_GameProperties.Instance._NOTIFYTIME_MESSAGE_1, "Animal Actions", pausa3, 1, null);

			pausa3 = Util_Texts.getText (40101);
			if(pausa3.Contains("No text n."))
			{
				if (Application.systemLanguage == SystemLanguage.Italian)
					pausa3 = "Dei ribelli si aggirano nel mondo di Gaia! Fermali!"; //fix se per caso non trova messaggio testo
				else
					pausa3 = "Dei ribelli si aggirano nel mondo di Gaia! Fermali!"; //fix se per caso non trova messaggio testo
			}
			UTNotifications.Manager.Instance.ScheduleNotification(ANIMAL_GameProperties.Instance._NOTIFYTIME_MESSAGE_2, "Animal Actions", pausa3, 2, null);
		}
		else
		{
			Debug.Log("***** OnApplicationPause FALSE");
			// Resuming cancels everything, including the two notifications scheduled on pause, so
			// they do not fire while the game is in use.
			UTNotifications.Manager.Instance.CancelAllNotifications();
		}
	}

}

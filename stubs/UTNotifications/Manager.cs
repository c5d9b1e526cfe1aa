// Stand-in for UTNotifications' Manager (written fresh from the plug-in's documented behaviour): no push service or device notification area is rebuilt. Initialize hands out a registration id made on this machine; the host (a test or the player stand-in) simulates a received or clicked push.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
	public sealed class Manager : MonoBehaviour
	{
		public delegate void OnSendRegistrationIdHandler(string providerName, string registrationId);
		public delegate void OnNotificationsReceivedHandler(IList<ReceivedNotification> receivedNotifications);
		public delegate void OnNotificationClickedHandler(ReceivedNotification notification);

		public event OnSendRegistrationIdHandler OnSendRegistrationId;
		public event OnNotificationsReceivedHandler OnNotificationsReceived;
		public event OnNotificationClickedHandler OnNotificationClicked;

		// The provider an Android build registers with.
		const string ProviderName = "GooglePlay";
		// One id for the whole run of the program, made here (no push service gives one).
		static readonly string s_RegistrationId = "desktop-" + Guid.NewGuid().ToString("N");

		static Manager s_Instance;
		bool m_Initialized;
		bool m_WillHandleReceived;
		bool m_Enabled = true;

		// The one manager, made on first use on an object kept across scenes.
		public static Manager Instance
		{
			get
			{
				if (s_Instance == null)
				{
					var go = new GameObject("UTNotificationsManager");
					DontDestroyOnLoad(go);
					s_Instance = go.AddComponent<Manager>();
				}
				return s_Instance;
			}
		}

		// Starts the plug-in; the registration id comes through OnSendRegistrationId on the next frame.
		// willHandleReceivedNotifications: received pushes are passed to OnNotificationsReceived.
		// startId and incrementalId number local notifications, which the game does not schedule.
		public bool Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId)
		{
			m_Initialized = true;
			m_WillHandleReceived = willHandleReceivedNotifications;
			Engine.Post(() => { if (this) OnSendRegistrationId?.Invoke(ProviderName, s_RegistrationId); });
			return true;
		}

		// Turns notifications on or off; while off, simulated pushes are dropped.
		public void SetNotificationsEnabled(bool enabled) { m_Enabled = enabled; }

		public bool NotificationsEnabled() { return m_Enabled; }

		// For the host: a push arrives (raised on the main thread at the next frame).
		public void SimulateReceived(params ReceivedNotification[] notifications)
		{
			var list = new List<ReceivedNotification>(notifications);
			Engine.Post(() =>
			{
				if (!this || !m_Initialized || !m_Enabled || !m_WillHandleReceived) { Debug.Log("[UTNotifications stand-in] push dropped (not initialised, disabled or not handled)"); return; }
				OnNotificationsReceived?.Invoke(list);
			});
		}

		// For the host: the user taps a notification (raised on the main thread at the next frame).
		public void SimulateClicked(ReceivedNotification notification)
		{
			Engine.Post(() =>
			{
				if (!this || !m_Initialized || !m_Enabled) { Debug.Log("[UTNotifications stand-in] click dropped (not initialised or disabled)"); return; }
				OnNotificationClicked?.Invoke(notification);
			});
		}
	}
}

using UnityEngine;

/// <summary>
/// Remote notifications. Loaded from Resources/CoreManagers/PushManager. The push service is a
/// stand-in: blocking only flips the flag and logs it.
/// </summary>
public class PushManager : MonoBehaviour
{
	protected bool remoteNotificationsBlocked = false;

	public bool RemoteNotificationsBlocked
	{
		get { return remoteNotificationsBlocked; }
	}

	public void BlockRemoteNotifications()
	{
		if (remoteNotificationsBlocked)
		{
			return;
		}
		remoteNotificationsBlocked = true;
		Debug.Log("Push: remote notifications blocked");
	}

	public void UnBlockRemoteNotifications()
	{
		if (!remoteNotificationsBlocked)
		{
			return;
		}
		remoteNotificationsBlocked = false;
		Debug.Log("Push: remote notifications allowed");
	}
}

/*
 * Holds audio, full-screen and notification settings as JSON-serialized fields on a data node
 * named AudioSettings. Each property setter stores its value and passes it on to the audio
 * manager, the screen or the push manager. ApplySettings makes this object the static Instance and
 * replays every stored value through those setters, so Instance stays null until it is called.
 * Compare and Clone cover all six fields.
 */
using Newtonsoft.Json;
using UnityEngine;

public class SettingsModel : DataNode
{
	protected static SettingsModel instance = null;
	/// <summary>
	/// The last segment of this path matches the node name passed to the base constructor.
	/// </summary>
	public const string path = "Settings.AudioSettings";
	[JsonProperty] protected bool fullScreen;
	[JsonProperty] protected bool musicEnabled = true;
	[JsonProperty] protected float musicVolume = 1;
	[JsonProperty] protected bool soundEnabled = true;
	[JsonProperty] protected float soundVolume = 1;
	[JsonProperty] protected bool notificationEnabled = true;

	#region Constructors
	public SettingsModel() : base("AudioSettings")
	{
	}
	#endregion

	#region Properties

	public static SettingsModel Instance
	{
		get
		{
			return instance;
		}
	}

	public bool MusicEnabled
	{
		get
		{
			return musicEnabled;
		}

		set
		{
			musicEnabled = value;
			InstancesManager.AudioManager.MusicEnabled = musicEnabled;
		}
	}

	public float MusicVolume
	{
		get
		{
			return musicVolume;
		}

		set
		{
			musicVolume = value;
			InstancesManager.AudioManager.MusicVolume = musicVolume;
		}
	}

	public bool SoundEnabled
	{
		get
		{
			return soundEnabled;
		}

		set
		{
			soundEnabled = value;
			InstancesManager.AudioManager.SoundEnabled = soundEnabled;
		}
	}

	public float SoundVolume
	{
		get
		{
			return soundVolume;
		}

		set
		{
			soundVolume = value;
			InstancesManager.AudioManager.SoundVolume = soundVolume;
		}
	}

	public bool FullScreen
	{
		get
		{
			return fullScreen;
		}

		set
		{
			fullScreen = value;
			// Only PC and web builds change the screen mode; elsewhere the value is just stored.
			if(Platformer.IsPC || Platformer.IsWeb)
				Screen.fullScreen = fullScreen;
		}
	}

	public bool NotificationEnabled
	{
		get { return notificationEnabled; }
		set
		{
			notificationEnabled = value;
			if (notificationEnabled)
				InstancesManager.PushManager.UnBlockRemoteNotifications();
			else
				InstancesManager.PushManager.BlockRemoteNotifications();
		}
	}
	#endregion

	public override bool Compare(DataNode obj)
	{
		// Names are checked first, so two settings with equal values but different names do not
		// match.
		if (!base.Compare(obj))
		{
			return false;
		}

		var modelToCompare = obj as SettingsModel;
		if (modelToCompare == null)
		{
			return false;
		}

		return	fullScreen == modelToCompare.fullScreen &&
				musicEnabled == modelToCompare.musicEnabled &&
				musicVolume == modelToCompare.musicVolume &&
				soundEnabled == modelToCompare.soundEnabled &&
				soundVolume == modelToCompare.soundVolume &&
				notificationEnabled == modelToCompare.notificationEnabled;
	}

	public override object Clone()
	{
		var result = new SettingsModel()
		{
			musicEnabled = musicEnabled,
			musicVolume = musicVolume,
			soundEnabled = soundEnabled,
			soundVolume = soundVolume,
			notificationEnabled = notificationEnabled,
			fullScreen = fullScreen
		};

		// InitClone copies only name and parent, so the clone starts with no child nodes or
		// dynamic data.
		return InitClone(result);
	}

	public void ApplySettings()
	{
		instance      = this;
		// Assigning each field to its own property runs the setter, which pushes the saved value
		// to its manager.
		MusicEnabled  = musicEnabled;
		MusicVolume   = musicVolume;
		SoundEnabled  = soundEnabled;
		SoundVolume   = soundVolume;
		NotificationEnabled = notificationEnabled;
		FullScreen = fullScreen;
	}
}

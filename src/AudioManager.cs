using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sound effects in named groups and background music in playlists chosen by level. Loaded from
/// Resources/CoreManagers/AudioManager. There is no audio output here: playing a sound records its
/// clip (LastPlayed), and music is the current track with its fade-dependent volume.
/// </summary>
public class AudioManager : MonoBehaviour, ICoreManager
{
	[Serializable]
	public class Sound
	{
		public string name = string.Empty;
		/// <summary>Resources path of the clip.</summary>
		public string clip = string.Empty;
	}

	[Serializable]
	public class SoundGroup
	{
		public string name = string.Empty;
		public List<Sound> sounds = new List<Sound>();
	}

	/// <summary>
	/// Music for the listed level ids; a playlist without levels serves every level not listed
	/// elsewhere.
	/// </summary>
	[Serializable]
	public class Playlist
	{
		public string name = string.Empty;
		public List<int> levels = new List<int>();
		public List<string> tracks = new List<string>();
	}

	public List<SoundGroup> soundGroups = new List<SoundGroup>();
	public List<Playlist> playlists = new List<Playlist>();

	protected bool soundEnabled = true;
	protected bool musicEnabled = true;
	protected float soundVolume = 1f;
	protected float musicVolume = 1f;

	/// <summary>Fade factor of the music, 0..1.</summary>
	protected float musicFade = 1f;

	protected Dictionary<string, Dictionary<string, Sound>> groups = new Dictionary<string, Dictionary<string, Sound>>();

	/// <summary>Clips loaded for sound effects; released by CleanUp.</summary>
	protected Dictionary<string, AudioClip> loadedClips = new Dictionary<string, AudioClip>();

	protected Playlist currentPlaylist = null;
	protected Playlist nextPlaylist = null;
	protected Playlist startedPlaylist = null;
	protected int trackIndex = -1;
	protected Coroutine fadeRoutine = null;

	public string LastPlayed { get; private set; }
	public int PlayedSoundsCount { get; private set; }
	public string CurrentTrack { get; private set; }

	public bool SoundEnabled
	{
		get { return soundEnabled; }
		set { soundEnabled = value; }
	}

	/// <summary>
	/// Turning music off stops the track; turning it on starts the current playlist again.
	/// </summary>
	public bool MusicEnabled
	{
		get { return musicEnabled; }
		set
		{
			if (musicEnabled == value)
			{
				return;
			}
			musicEnabled = value;
			if (!musicEnabled)
			{
				CurrentTrack = null;
			}
			else if (currentPlaylist != null)
			{
				StartPlaylist(currentPlaylist, false, 0f);
			}
		}
	}

	public float SoundVolume
	{
		get { return soundVolume; }
		set { soundVolume = Mathf.Clamp(value, 0f, 1f); }
	}

	public float MusicVolume
	{
		get { return musicVolume; }
		set { musicVolume = Mathf.Clamp(value, 0f, 1f); }
	}

	/// <summary>
	/// The volume the music plays at now: the setting times the fade, 0 when nothing plays.
	/// </summary>
	public float CurrentMusicVolume
	{
		get { return CurrentTrack != null ? musicVolume * musicFade : 0f; }
	}

	public bool Init()
	{
		groups.Clear();
		for (int i = 0; i < soundGroups.Count; i++)
		{
			SoundGroup group = soundGroups[i];
			if (!groups.ContainsKey(group.name))
			{
				groups.Add(group.name, new Dictionary<string, Sound>());
			}
			for (int j = 0; j < group.sounds.Count; j++)
			{
				groups[group.name][group.sounds[j].name] = group.sounds[j];
			}
		}
		return true;
	}

	/// <summary>
	/// Plays nothing while sound is off or muted, or when the group has no such sound.
	/// </summary>
	public void PlaySoundInGroup(string group, string name)
	{
		if (!soundEnabled || soundVolume <= 0f)
		{
			return;
		}
		Dictionary<string, Sound> sounds;
		Sound sound;
		if (!groups.TryGetValue(group, out sounds) || !sounds.TryGetValue(name, out sound))
		{
			Debug.LogWarning("AudioManager: no sound " + name + " in group " + group);
			return;
		}
		if (!loadedClips.ContainsKey(sound.clip))
		{
			loadedClips.Add(sound.clip, Resources.Load(sound.clip, typeof(AudioClip)) as AudioClip);
		}
		LastPlayed = sound.clip;
		PlayedSoundsCount++;
	}

	/// <summary>
	/// Called when a level starts loading: music that the next level does not share fades out (or
	/// stops) and waits for SwitchPlaylistToCurrentLevel.
	/// </summary>
	public void PreparePlaylistForNextLevel(int levelID, bool useFading, float fadingTime)
	{
		// The level the player opened at start gets no switch call (LevelsManager.SyncCurLevel):
		// with no music begun yet, its playlist starts at once.
		if (currentPlaylist == null)
		{
			SwitchPlaylistToCurrentLevel(levelID, useFading, fadingTime);
			return;
		}
		nextPlaylist = GetPlaylist(levelID);
		if (nextPlaylist == currentPlaylist)
		{
			return;
		}
		if (useFading && fadingTime > 0f && CurrentTrack != null)
		{
			Fade(0f, fadingTime, StopMusic);
		}
		else
		{
			StopMusic();
		}
	}

	/// <summary>
	/// Called once the level is loaded: starts its playlist unless it already plays.
	/// </summary>
	public void SwitchPlaylistToCurrentLevel(int levelID, bool useFading, float fadingTime)
	{
		Playlist playlist = GetPlaylist(levelID);
		nextPlaylist = null;
		if (playlist == currentPlaylist && CurrentTrack != null)
		{
			return;
		}
		currentPlaylist = playlist;
		if (playlist != null)
		{
			StartPlaylist(playlist, useFading, fadingTime);
		}
		else
		{
			StopMusic();
		}
	}

	/// <summary>
	/// Releases the sound clips loaded so far; the music goes on.
	/// </summary>
	public void CleanUp()
	{
		loadedClips.Clear();
	}

	protected Playlist GetPlaylist(int levelID)
	{
		Playlist fallback = null;
		for (int i = 0; i < playlists.Count; i++)
		{
			if (playlists[i].levels.Contains(levelID))
			{
				return playlists[i];
			}
			if (fallback == null && playlists[i].levels.Count == 0)
			{
				fallback = playlists[i];
			}
		}
		return fallback;
	}

	/// <summary>
	/// Each start moves on to the playlist's next track.
	/// </summary>
	protected void StartPlaylist(Playlist playlist, bool useFading, float fadingTime)
	{
		if (!musicEnabled || playlist.tracks.Count == 0)
		{
			CurrentTrack = null;
			return;
		}
		if (playlist != startedPlaylist)
		{
			startedPlaylist = playlist;
			trackIndex = -1;
		}
		trackIndex = (trackIndex + 1) % playlist.tracks.Count;
		CurrentTrack = playlist.tracks[trackIndex];
		if (useFading && fadingTime > 0f)
		{
			musicFade = 0f;
			Fade(1f, fadingTime, null);
		}
		else
		{
			StopFade();
			musicFade = 1f;
		}
	}

	protected void StopMusic()
	{
		StopFade();
		CurrentTrack = null;
		musicFade = 1f;
	}

	protected void Fade(float to, float time, Action onComplete)
	{
		StopFade();
		fadeRoutine = StartCoroutine(FadeCoroutine(musicFade, to, time, onComplete));
	}

	protected void StopFade()
	{
		if (fadeRoutine != null)
		{
			StopCoroutine(fadeRoutine);
			fadeRoutine = null;
		}
	}

	private IEnumerator FadeCoroutine(float from, float to, float time, Action onComplete)
	{
		float start = Time.realtimeSinceStartup;
		float elapsed = 0f;
		while (elapsed < time)
		{
			musicFade = from + (to - from) * (elapsed / time);
			yield return null;
			elapsed = Time.realtimeSinceStartup - start;
		}
		musicFade = to;
		fadeRoutine = null;
		if (onComplete != null)
		{
			onComplete();
		}
	}
}

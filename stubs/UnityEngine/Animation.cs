// Stand-in for UnityEngine.Animation (Unity engine, legacy animation): plays named clips over time and sends their events.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Clips come from the prefab: "clips": [ { "name", "length", "events": [ { "time", "function" } ] } ].
	/// Curves are not played: a playing clip sends each event to its object with SendMessage once
	/// Time.time reaches the event's time, and ends at its length. Deactivating the object stops it.
	/// </summary>
	public sealed class Animation : Behaviour
	{
		[SerializeField] List<AnimationClip> clips = new List<AnimationClip>();

		AnimationClip playing;
		AnimationEvent[] events;
		int nextEvent;
		float startTime;
		/// <summary>Changes on every Play and Stop, so an event that starts or stops a clip ends the old run.</summary>
		int run;

		public bool isPlaying
		{
			get { return playing != null; }
		}

		public bool IsPlaying(string name)
		{
			return playing != null && playing.name == name;
		}

		public AnimationClip GetClip(string name)
		{
			return clips.FirstOrDefault(c => c != null && c.name == name);
		}

		public int GetClipCount()
		{
			return clips.Count;
		}

		/// <summary>Adds the clip under newName, replacing a clip of that name.</summary>
		public void AddClip(AnimationClip clip, string newName)
		{
			clips = clips.Where(c => c != null && c.name != newName).ToList();
			var copy = new AnimationClip { name = newName, length = clip.length, events = clip.events };
			clips.Add(copy);
		}

		/// <summary>Starts the clip, stopping the one playing; a clip already playing goes on. False when there is no such clip or the object is inactive.</summary>
		public bool Play(string animation)
		{
			AnimationClip clip = GetClip(animation);
			if (clip == null || !isActiveAndEnabled)
				return false;
			if (playing == clip)
				return true;
			run++;
			playing = clip;
			events = (clip.events ?? new AnimationEvent[0]).Where(e => e != null).OrderBy(e => e.time).ToArray();
			nextEvent = 0;
			startTime = Time.time;
			return true;
		}

		public void Stop()
		{
			run++;
			playing = null;
			events = null;
		}

		public void Stop(string name)
		{
			if (IsPlaying(name))
				Stop();
		}

		void OnDisable()
		{
			Stop();
		}

		void Update()
		{
			if (playing == null)
				return;
			float time = Time.time - startTime;
			int current = run;
			while (nextEvent < events.Length && events[nextEvent].time <= time)
			{
				Send(events[nextEvent++]);
				if (current != run || !this)
					return;
			}
			if (time >= playing.length)
			{
				playing = null;
				events = null;
			}
		}

		void Send(AnimationEvent e)
		{
			if (string.IsNullOrEmpty(e.functionName))
				return;
			if (e.stringParameter != null)
				gameObject.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver);
			else if (e.intParameter != 0)
				gameObject.SendMessage(e.functionName, e.intParameter, SendMessageOptions.DontRequireReceiver);
			else if (e.floatParameter != 0f)
				gameObject.SendMessage(e.functionName, e.floatParameter, SendMessageOptions.DontRequireReceiver);
			else
				gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
		}
	}
}

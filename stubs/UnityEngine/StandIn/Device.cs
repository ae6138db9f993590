// Stand-in for the phone running the Unity player: typed commands become touches, keys, clicks and screen size
// changes fed to the game between frames (the commands are listed in Usage).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine.StandIn
{
	public static class Device
	{
		public const string Usage = "commands: tap X Y | drag X1 Y1 X2 Y2 | pinch X Y FROM TO | click NAME | type NAME TEXT"
			+ " | back | rotate | wait SECONDS | pause | resume | quit | screen [FILTER]";

		// Frames a drag or pinch takes to move, and the time run after a command so its effect lands.
		private const int MoveFrames = 10;
		private const float SettleSeconds = 0.1f;

		// Input of one frame: the fingers on the screen and the keys held.
		private class FrameInput
		{
			public Touch[] fingers = new Touch[0];
			public KeyCode[] keys = new KeyCode[0];
		}

		private static readonly Queue<FrameInput> pending = new Queue<FrameInput>();
		private static readonly Stopwatch clock = Stopwatch.StartNew();
		private static double lastFrameTime;
		private static bool hooked;
		// How the phone is held once it has been turned (null: as the screen is).
		private static bool? devicePortrait;

		// Runs one command line and returns its text output (empty for most commands).
		public static string Execute(string commandLine)
		{
			string line = (commandLine ?? "").Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				return "";
			}
			string command = FirstWord(line, out string rest).ToLowerInvariant();
			float[] n = Numbers(rest);
			try
			{
				switch (command)
				{
					case "tap":
						if (n == null || n.Length != 2) break;
						return Play(Tap(new Vector2(n[0], n[1])));
					case "drag":
						if (n == null || n.Length != 4) break;
						return Play(Drag(new Vector2(n[0], n[1]), new Vector2(n[2], n[3])));
					case "pinch":
						if (n == null || n.Length != 4) break;
						return Play(Pinch(new Vector2(n[0], n[1]), n[2], n[3]));
					case "click":
						if (rest.Length == 0) break;
						return Click(Unquote(rest));
					case "type":
						if (rest.Length == 0) break;
						string name = FirstWord(rest, out string text);
						return TypeText(name, text);
					case "back":
						return Play(new List<FrameInput> { new FrameInput { keys = new[] { KeyCode.Escape } } });
					case "rotate":
						devicePortrait = !(devicePortrait ?? Screen.height > Screen.width);
						FollowDevice();
						return Settle();
					case "wait":
						if (n == null || n.Length != 1 || n[0] < 0f) break;
						Player.RunFor(n[0]);
						return "";
					case "pause":
					case "resume":
						Player.Pause(command == "pause");
						return Settle();
					case "quit":
						Player.Quit();
						return "";
					case "screen":
						return ScreenPrinter.Print(rest.Length > 0 ? rest : null) ?? "";
				}
			}
			catch (Exception e)
			{
				// Like the player, a script's exception is logged and the game goes on.
				Debug.LogError(e.ToString());
				return "error: " + e.Message;
			}
			return Usage;
		}

		// Reads command lines from input on a background thread and runs them between frames, which run
		// continuously; ends when the player quits, or quits the player at the end of the input.
		public static void Run(TextReader input, TextWriter output)
		{
			BlockingCollection<string> lines = new BlockingCollection<string>();
			Thread reader = new Thread(() =>
			{
				try
				{
					string line;
					while ((line = input.ReadLine()) != null)
					{
						lines.Add(line);
					}
				}
				catch (Exception e)
				{
					Debug.LogError("Input closed: " + e.Message);
				}
				finally
				{
					lines.CompleteAdding();
				}
			});
			reader.IsBackground = true;
			reader.Start();
			while (!Player.QuitRequested)
			{
				if (lines.TryTake(out string line))
				{
					string result = Execute(line);
					if (result.Length > 0)
					{
						output.WriteLine(result.TrimEnd('\r', '\n'));
					}
					output.Flush();
				}
				else if (lines.IsCompleted)
				{
					Player.Quit();
				}
				else
				{
					Player.RunFor(0.02f);
				}
			}
			output.Flush();
		}

		// Feeds the next planned frame (or no input) to Input at the start of every frame.
		private static void Hook()
		{
			if (!hooked)
			{
				hooked = true;
				lastFrameTime = clock.Elapsed.TotalSeconds;
				Player.BeforeFrame += FeedFrame;
			}
		}

		private static void FeedFrame()
		{
			FrameInput next = pending.Count > 0 ? pending.Dequeue() : new FrameInput();
			double now = clock.Elapsed.TotalSeconds;
			float deltaTime = (float)(now - lastFrameTime);
			lastFrameTime = now;
			for (int i = 0; i < next.fingers.Length; i++)
			{
				next.fingers[i].deltaTime = deltaTime;
			}
			Input.SetFrame(next.fingers, next.keys);
			FollowDevice();
		}

		// Like a phone, the screen turns to the way the device is held only when the game allows that
		// orientation (Screen.autorotateTo*); a locked screen follows once it is unlocked.
		private static void FollowDevice()
		{
			bool portrait = Screen.height > Screen.width;
			if (devicePortrait == null || devicePortrait == portrait)
			{
				return;
			}
			bool allowed = portrait
				? Screen.autorotateToLandscapeLeft || Screen.autorotateToLandscapeRight
				: Screen.autorotateToPortrait || Screen.autorotateToPortraitUpsideDown;
			if (allowed)
			{
				Screen.SetResolution(Screen.height, Screen.width, true);
			}
		}

		// Runs frames until every planned frame has been fed, then lets the effect land.
		private static string Play(List<FrameInput> frames)
		{
			Hook();
			foreach (FrameInput frame in frames)
			{
				pending.Enqueue(frame);
			}
			for (int guard = frames.Count + 10; pending.Count > 0 && guard > 0 && !Player.QuitRequested; guard--)
			{
				Player.Frame();
			}
			// Input that found no frame to land in (the player stopped) is dropped.
			pending.Clear();
			return Settle();
		}

		private static string Settle()
		{
			Hook();
			if (!Player.QuitRequested)
			{
				Player.RunFor(SettleSeconds);
			}
			return "";
		}

		private static Touch Finger(int id, Vector2 position, Vector2 previous, TouchPhase phase)
		{
			return new Touch { fingerId = id, position = position, deltaPosition = position - previous, phase = phase, tapCount = 1 };
		}

		private static FrameInput Fingers(params Touch[] touches)
		{
			return new FrameInput { fingers = touches };
		}

		// Down, held for a frame, up at the same place.
		private static List<FrameInput> Tap(Vector2 p)
		{
			return new List<FrameInput>
			{
				Fingers(Finger(0, p, p, TouchPhase.Began)),
				Fingers(Finger(0, p, p, TouchPhase.Stationary)),
				Fingers(Finger(0, p, p, TouchPhase.Ended))
			};
		}

		// One finger down at from, moving in even steps to to, then lifted.
		private static List<FrameInput> Drag(Vector2 from, Vector2 to)
		{
			List<FrameInput> frames = new List<FrameInput> { Fingers(Finger(0, from, from, TouchPhase.Began)) };
			Vector2 last = from;
			for (int i = 1; i <= MoveFrames; i++)
			{
				Vector2 p = Vector2.Lerp(from, to, (float)i / MoveFrames);
				frames.Add(Fingers(Finger(0, p, last, TouchPhase.Moved)));
				last = p;
			}
			frames.Add(Fingers(Finger(0, to, to, TouchPhase.Ended)));
			return frames;
		}

		// Two fingers level with the centre, from apart by fromDistance pixels to toDistance.
		private static List<FrameInput> Pinch(Vector2 centre, float fromDistance, float toDistance)
		{
			Vector2 half = new Vector2(fromDistance / 2f, 0f);
			List<FrameInput> frames = new List<FrameInput>
			{
				Fingers(Finger(0, centre - half, centre - half, TouchPhase.Began), Finger(1, centre + half, centre + half, TouchPhase.Began)),
				Fingers(Finger(0, centre - half, centre - half, TouchPhase.Stationary), Finger(1, centre + half, centre + half, TouchPhase.Stationary))
			};
			for (int i = 1; i <= MoveFrames; i++)
			{
				Vector2 next = new Vector2(Mathf.Lerp(fromDistance, toDistance, (float)i / MoveFrames) / 2f, 0f);
				frames.Add(Fingers(Finger(0, centre - next, centre - half, TouchPhase.Moved), Finger(1, centre + next, centre + half, TouchPhase.Moved)));
				half = next;
			}
			frames.Add(Fingers(Finger(0, centre - half, centre - half, TouchPhase.Ended), Finger(1, centre + half, centre + half, TouchPhase.Ended)));
			return frames;
		}

		// NGUI's click: the OnClick message to the named object's components.
		private static string Click(string name)
		{
			GameObject target = FindActive(name);
			if (target == null)
			{
				return "no " + name;
			}
			target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			return Settle();
		}

		// Types text into the named NGUI input and submits it.
		private static string TypeText(string name, string text)
		{
			GameObject target = FindActive(name);
			if (target == null)
			{
				return "no " + name;
			}
			UIInput field = target.GetComponent<UIInput>();
			if (field == null)
			{
				return "no UIInput on " + name;
			}
			field.value = text;
			field.Submit();
			return Settle();
		}

		// The active object of that name; of several, the one under the highest UIPanel depth, then the
		// last in hierarchy order.
		private static GameObject FindActive(string name)
		{
			GameObject best = null;
			int bestDepth = 0;
			List<int> bestOrder = null;
			List<Transform> roots = new List<Transform>();
			foreach (Transform t in Object.FindObjectsOfType<Transform>())
			{
				if (!roots.Contains(t.root))
				{
					roots.Add(t.root);
				}
				if (t.gameObject.name != name || !t.gameObject.activeInHierarchy)
				{
					continue;
				}
				UIPanel panel = t.GetComponentInParent<UIPanel>();
				int depth = panel != null ? panel.depth : int.MinValue;
				List<int> order = HierarchyOrder(t, roots);
				if (best == null || depth > bestDepth || (depth == bestDepth && Compare(order, bestOrder) > 0))
				{
					best = t.gameObject;
					bestDepth = depth;
					bestOrder = order;
				}
			}
			return best;
		}

		// Sibling indices from the root down (the root's own index among the roots seen).
		private static List<int> HierarchyOrder(Transform t, List<Transform> roots)
		{
			List<int> order = new List<int>();
			for (; t.parent != null; t = t.parent)
			{
				order.Insert(0, t.GetSiblingIndex());
			}
			order.Insert(0, roots.IndexOf(t));
			return order;
		}

		private static int Compare(List<int> a, List<int> b)
		{
			for (int i = 0; i < Math.Min(a.Count, b.Count); i++)
			{
				if (a[i] != b[i])
				{
					return a[i].CompareTo(b[i]);
				}
			}
			return a.Count.CompareTo(b.Count);
		}

		private static string FirstWord(string text, out string rest)
		{
			text = text.Trim();
			if (text.StartsWith("\""))
			{
				int close = text.IndexOf('"', 1);
				if (close > 0)
				{
					rest = text.Substring(close + 1).Trim();
					return text.Substring(1, close - 1);
				}
			}
			int space = text.IndexOfAny(new[] { ' ', '\t' });
			rest = space < 0 ? "" : text.Substring(space + 1).Trim();
			return space < 0 ? text : text.Substring(0, space);
		}

		private static string Unquote(string text)
		{
			return text.Length > 1 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;
		}

		// The numbers of the argument text, or null when any is not a number.
		private static float[] Numbers(string text)
		{
			string[] words = text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			float[] values = new float[words.Length];
			for (int i = 0; i < words.Length; i++)
			{
				if (!float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
				{
					return null;
				}
			}
			return values;
		}
	}
}

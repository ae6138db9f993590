// Stand-in for UnityEngine.Input (Unity engine): touches, keys and the mouse of the current frame, set by the
// stand-in device (UnityEngine.StandIn.Device) before each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Input
	{
		private static Touch[] currentTouches = new Touch[0];
		private static HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		private static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		private static bool mouseHeld, mouseDown, mouseUp;

		// With this on (Unity's default), the first finger also drives mouse button 0 and the mouse position.
		public static bool simulateMouseWithTouches { get; set; } = true;

		public static int touchCount { get { return currentTouches.Length; } }

		public static Touch[] touches { get { return (Touch[])currentTouches.Clone(); } }

		public static Vector3 mousePosition { get; private set; }

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= currentTouches.Length)
			{
				throw new ArgumentException("Index out of bounds.");
			}
			return currentTouches[index];
		}

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

		// Sets the input of the frame about to run: the fingers on the screen and the keys held down.
		// Key and mouse presses are the changes from what was held in the previous frame.
		internal static void SetFrame(Touch[] fingers, ICollection<KeyCode> held)
		{
			currentTouches = fingers ?? new Touch[0];
			HashSet<KeyCode> now = new HashSet<KeyCode>(held ?? new KeyCode[0]);
			keysDown = new HashSet<KeyCode>(now);
			keysDown.ExceptWith(keysHeld);
			keysHeld = now;

			bool pressed = false;
			if (simulateMouseWithTouches && currentTouches.Length > 0)
			{
				Touch first = currentTouches[0];
				mousePosition = first.position;
				pressed = first.phase != TouchPhase.Ended && first.phase != TouchPhase.Canceled;
			}
			mouseDown = pressed && !mouseHeld;
			mouseUp = !pressed && mouseHeld;
			mouseHeld = pressed;
		}
	}
}

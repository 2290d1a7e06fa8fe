// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode (Unity engine): reports no input unless Engine.Touch/
// Drag/Release/PressKey inject one; each injected event takes effect at the start of a frame (a key for that frame only).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { Escape }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Queue<KeyValuePair<Vector2, bool?>> events = new Queue<KeyValuePair<Vector2, bool?>>();
		static bool touching;
		static Touch touch;
		static Queue<KeyCode> keys = new Queue<KeyCode>();
		static KeyCode? keyDown;

		internal static void Clear() { events.Clear(); touching = false; touch = new Touch(); keys.Clear(); keyDown = null; }
		internal static void QueueKey(KeyCode key) { keys.Enqueue(key); }
		// down: true a touch begins, false it ends, null the touch moves there
		internal static void Queue(Vector2 pos, bool? down) { events.Enqueue(new KeyValuePair<Vector2, bool?>(pos, down)); }

		internal static void Advance()
		{
			keyDown = keys.Count > 0 ? keys.Dequeue() : (KeyCode?)null;
			if (touching && (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved)) touch.phase = TouchPhase.Stationary;
			else if (touching && touch.phase == TouchPhase.Ended) touching = false;
			if (events.Count == 0) return;
			KeyValuePair<Vector2, bool?> e = events.Dequeue();
			if (e.Value == null) { if (touching) touch = new Touch { position = e.Key, phase = TouchPhase.Moved }; }
			else if (e.Value.Value) { touching = true; touch = new Touch { position = e.Key, phase = TouchPhase.Began }; }
			else if (touching) touch.phase = TouchPhase.Ended;
		}

		public static bool GetKeyDown(KeyCode key) { return keyDown == key; }
		public static int touchCount { get { return touching ? 1 : 0; } }
		/// <summary>
		/// The index is ignored here, unlike Unity, which throws for an index not below touchCount.
		/// </summary>
		public static Touch GetTouch(int index) { return touch; }
		public static bool GetMouseButton(int button) { return button == 0 && touching && touch.phase != TouchPhase.Ended; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && touching && touch.phase == TouchPhase.Began; }
		public static Vector3 mousePosition { get { return touch.position; } }
	}
}

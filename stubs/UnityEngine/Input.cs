// Stand-in for the Unity engine: input. The host says, frame by frame, which keys are held and
// where the mouse is; Input answers the game's questions from that.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Return = 13, Escape = 27, Asterisk = 42, A = 97, C = 99, D = 100, P = 112, S = 115,
		KeypadMultiply = 268, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275,
		LeftArrow = 276, F3 = 284, RightShift = 303, LeftShift = 304, Menu = 319,
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static HashSet<string> held = new HashSet<string>();
		static HashSet<string> heldBefore = new HashSet<string>();
		static bool mouseDown;

		public static Vector3 mousePosition { get; private set; }

		/// <summary>No touch screen here: the pointer is the mouse.</summary>
		public static Touch[] touches => new Touch[0];

		/// <summary>Called by the host before each frame: the keys held (KeyCode names, or the
		/// names GetKey(string) asks for, such as "1") and the mouse.</summary>
		public static void SetFrame(IEnumerable<string> keys, bool mouseButton, Vector3 mouse)
		{
			heldBefore = held;
			held = new HashSet<string>(keys);
			mouseDown = mouseButton;
			mousePosition = mouse;
		}

		public static bool GetKey(KeyCode key) => held.Contains(key.ToString());

		public static bool GetKey(string name) => held.Contains(name);

		public static bool GetKeyDown(KeyCode key) => held.Contains(key.ToString()) && !heldBefore.Contains(key.ToString());

		public static bool GetMouseButton(int button) => button == 0 && mouseDown;
	}
}

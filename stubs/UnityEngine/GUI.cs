// Stand-in for the Unity engine: the immediate-mode GUI. It draws nothing and takes no clicks.
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;
		public bool stretchHeight, stretchWidth;

		public GUIStyle() { }

		/// <summary>
		/// Unlike Unity's copy, this one shares the other style's normal state object.
		/// </summary>
		public GUIStyle(GUIStyle other)
		{
			normal = other.normal;
			fontSize = other.fontSize;
			stretchHeight = other.stretchHeight;
			stretchWidth = other.stretchWidth;
		}

		public float lineHeight => fontSize;

		/// <summary>
		/// Any name gives a blank style here, whereas Unity looks the name up in the current skin.
		/// </summary>
		public static implicit operator GUIStyle(string name) => new GUIStyle();
	}

	public sealed class GUILayoutOption { }

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) => new GUILayoutOption();
		public static GUILayoutOption Height(float height) => new GUILayoutOption();
		public static void BeginArea(Rect screenRect, GUIStyle style) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
		public static void EndScrollView() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void FlexibleSpace() { }
		public static void Space(float pixels) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => false;
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) => value;
	}
}

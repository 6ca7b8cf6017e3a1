// Stand-in for the Unity engine: objects, components, the application, time and the screen.
// The host (host/) plays the Unity player's part: it makes the scene's objects and calls their
// event methods each frame.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Object
	{
		public static void Destroy(Object obj) { }

		public static Object Instantiate(Object original) => original?.Clone();

		protected virtual Object Clone() => (Object)MemberwiseClone();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;
	}

	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour { }

	public class Transform
	{
		public Vector3 position;
		public Quaternion rotation;
	}

	public class GameObject : Object
	{
		public Transform transform { get; } = new Transform();

		public GameObject(string name) { }

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			return c;
		}
	}

	/// <summary>The first camera made becomes Camera.main, as the scene's MainCamera.</summary>
	public class Camera : Behaviour
	{
		public static Camera main { get; private set; }

		public float farClipPlane = 1000f;
		public float nearClipPlane = 0.3f;
		public float fieldOfView = 60f;
		public Rect pixelRect;

		public Camera()
		{
			main ??= this;
			pixelRect = new Rect(0, 0, Screen.width, Screen.height);
		}

		public int pixelHeight => (int)pixelRect.height;
	}

	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16 }

	public enum SystemLanguage { Japanese = 22 }

	public static class Application
	{
		/// <summary>Where the game's Assets folder lies: UNITY_DATA_PATH, else ./Assets.</summary>
		public static string dataPath => Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Path.GetFullPath("Assets").Replace('\\', '/');

		public static string persistentDataPath => Path.GetFullPath(".").Replace('\\', '/');

		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

		public static SystemLanguage systemLanguage => SystemLanguage.Japanese;

		public static int targetFrameRate = -1;

		/// <summary>Set by Quit; the host ends its loop when it sees it.</summary>
		public static bool isQuitting;

		/// <summary>Addresses asked for by OpenURL; nothing is opened here.</summary>
		public static readonly List<string> openedUrls = new List<string>();

		public static void Quit() => isQuitting = true;

		public static void OpenURL(string url) => openedUrls.Add(url);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);

		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
	}

	public static class Time
	{
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

		public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

		public static float timeSinceLevelLoad => realtimeSinceStartup;
	}

	public struct Resolution
	{
		public int width, height;
	}

	public static class Screen
	{
		/// <summary>The player's window size; the host may change it before the scene starts.</summary>
		public static int width = 960, height = 640;

		public static Resolution currentResolution => new Resolution { width = width, height = height };
	}

	/// <summary>The device: nothing here vibrates.</summary>
	public static class Handheld
	{
		public static void Vibrate() { }
	}
}

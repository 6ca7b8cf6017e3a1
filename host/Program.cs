// The Unity player's part, and no more: it makes what the scene holds (a camera with the game's
// components), calls Awake and Start once, then each frame Update, OnPreRender, OnRenderObject and
// OnGUI, and feeds input read from standard input, one line a step:
//   Return            a key (KeyCode name, or a name such as "1") held for one frame
//   DownArrow 3       held for 3 frames
//   wait 40           40 frames with nothing pressed
//   click 480 320     the mouse button held for one frame at screen pixel (480, 320), origin bottom-left
//   pause / resume    OnApplicationPause(true / false)
// It ends at the end of input or when the game calls Application.Quit, with OnApplicationQuit as the
// player closes. An exception in an event method is logged and the frames go on, as in Unity; the
// exit code is then 1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Player
{
	static readonly List<MonoBehaviour> scene = new List<MonoBehaviour>();
	static int errors;

	public static int Main() => Run(Console.In);

	public static int Run(TextReader input)
	{
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		scene.Add(camera.AddComponent<talveliaCanvas>());
		scene.Add(camera.AddComponent<KeyPad.KeyPad>());
		Send("Awake");
		Send("Start");
		string line;
		while (!Application.isQuitting && (line = input.ReadLine()) != null) {
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) {
				continue;
			}
			switch (words[0]) {
			case "wait":
				Frames(int.Parse(words[1]), new string[0], false, default);
				break;
			case "click":
				Frames(1, new string[0], true, new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0));
				break;
			case "pause":
			case "resume":
				Send("OnApplicationPause", words[0] == "pause");
				break;
			default:
				Frames(words.Length > 1 ? int.Parse(words[1]) : 1, new[] { words[0] }, false, default);
				break;
			}
		}
		Send("OnApplicationQuit");
		return errors == 0 ? 0 : 1;
	}

	static void Frames(int count, string[] keys, bool mouse, Vector3 at)
	{
		for (int i = 0; i < count && !Application.isQuitting; i++) {
			Input.SetFrame(keys, mouse, at);
			Send("Update");
			Send("OnPreRender");
			Send("OnRenderObject");
			Send("OnGUI");
		}
	}

	/// <summary>Calls the event method on each component that has it, as Unity does.</summary>
	static void Send(string message, params object[] args)
	{
		foreach (MonoBehaviour b in scene) {
			MethodInfo m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try {
				m?.Invoke(b, args);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException);
				errors++;
			}
		}
	}
}

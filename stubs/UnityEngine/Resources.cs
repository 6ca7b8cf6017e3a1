// Stand-in for the Unity engine: Resources reads the game's assets from Assets/Resources.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>
		/// Reads Assets/Resources/path.ext (under Application.dataPath) and makes the asset its kind
		/// implies: .bytes a TextAsset, .png a Texture2D, .wav/.ogg an AudioClip, .ttf a Font,
		/// .shader a Shader. A missing file gives null.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance = null)
		{
			string basePath = Path.Combine(Application.dataPath, "Resources", path);
			foreach (string ext in new[] { ".bytes", ".png", ".wav", ".ogg", ".ttf", ".shader" }) {
				string file = basePath + ext;
				if (!File.Exists(file)) {
					continue;
				}
				Object asset = ext switch {
					".bytes" => new TextAsset(File.ReadAllBytes(file)),
					".png" => LoadTexture(File.ReadAllBytes(file)),
					".ttf" => new Font(),
					".shader" => new Shader(),
					_ => AudioClip.FromFile(file),
				};
				if (systemTypeInstance == null || systemTypeInstance.IsInstanceOfType(asset)) {
					return asset;
				}
			}
			return null;
		}

		static Texture2D LoadTexture(byte[] data)
		{
			Texture2D tex = new Texture2D(2, 2);
			tex.LoadImage(data);
			return tex;
		}

		public static void UnloadUnusedAssets() { }
	}
}

// Stand-in for the Unity engine: PlayerPrefs, kept in a file (PlayerPrefs.txt in the working
// folder) so that they last between runs.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Loads key=value lines into memory on first use; unlike Unity, which also saves on quit,
	/// changes reach the file only through Save.
	/// </summary>
	public static class PlayerPrefs
	{
		const string File = "PlayerPrefs.txt";
		static Dictionary<string, int> values;

		static Dictionary<string, int> Values
		{
			get
			{
				if (values == null) {
					values = new Dictionary<string, int>();
					if (System.IO.File.Exists(File)) {
						foreach (string line in System.IO.File.ReadAllLines(File)) {
							int eq = line.LastIndexOf('=');
							if (eq > 0 && int.TryParse(line.Substring(eq + 1), out int v)) {
								values[line.Substring(0, eq)] = v;
							}
						}
					}
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;

		public static void SetInt(string key, int value) => Values[key] = value;

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (var kv in Values) {
				lines.Add(kv.Key + "=" + kv.Value);
			}
			System.IO.File.WriteAllLines(File, lines);
		}
	}
}

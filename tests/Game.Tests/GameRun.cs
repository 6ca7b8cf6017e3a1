using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

// The game keeps its state in statics and the working folder holds its saves, so these tests run
// one at a time, each game in a fresh copy of the assemblies.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the program from its start: the host, the game and the Unity stand-in loaded afresh,
/// in a working folder of the test's own, reading the repository's Assets.
/// </summary>
sealed class GameRun : AssemblyLoadContext
{
	public readonly string Folder;
	/// <summary>gamPha as each input line was read: where the game stood at every step.</summary>
	public readonly System.Collections.Generic.List<int> Phases = new System.Collections.Generic.List<int>();
	/// <summary>What Probe gave as each input line was read, where a test sets one.</summary>
	public readonly System.Collections.Generic.List<object> Probed = new System.Collections.Generic.List<object>();
	public Func<object> Probe;

	public GameRun(string folder = null) : base(isCollectible: true)
	{
		Folder = folder ?? Directory.CreateTempSubdirectory("game-test-").FullName;
		Directory.CreateDirectory(Path.Combine(Folder, "Assets", "Resources"));
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(RepoRoot, "Assets"));
	}

	static string RepoRoot
	{
		get
		{
			string dir = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "Game.sln"))) {
				dir = Path.GetDirectoryName(dir);
			}
			return dir;
		}
	}

	protected override Assembly Load(AssemblyName name)
	{
		string file = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
		return name.Name is "host" or "Game" or "UnityEngine" ? LoadFromAssemblyPath(file) : null;
	}

	/// <summary>Feeds the host these input lines, from the program's start; gives its exit code.</summary>
	public int Play(params string[] lines)
	{
		string before = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory(Folder);
		try {
			MethodInfo run = LoadFromAssemblyName(new AssemblyName("host")).GetType("Player").GetMethod("Run");
			return (int)run.Invoke(null, new object[] { new Steps(this, lines) });
		} finally {
			Directory.SetCurrentDirectory(before);
		}
	}

	/// <summary>Hands the host one line a step, noting the game's phase before each.</summary>
	sealed class Steps : TextReader
	{
		readonly GameRun run;
		readonly string[] lines;
		int next;

		public Steps(GameRun run, string[] lines) { this.run = run; this.lines = lines; }

		public override string ReadLine()
		{
			run.Phases.Add(Convert.ToInt32(run.Static("talveliaCanvas", "gamPha")));
			run.Probed.Add(run.Probe?.Invoke());
			return next < lines.Length ? lines[next++] : null;
		}
	}

	public Type Type(string name, string assembly = "Game") => LoadFromAssemblyName(new AssemblyName(assembly)).GetType(name, true);

	/// <summary>Element i of an array of talveliaCanvas, as an int.</summary>
	public int At(string array, int i) => Convert.ToInt32(((Array)Static("talveliaCanvas", array)).GetValue(i));

	/// <summary>
	/// Reads a field or calls a method of this run's copy of a class: a static one, or one of the game's
	/// instance (the host's newest component of that class).
	/// </summary>
	public object Static(string type, string member, params object[] args)
	{
		const BindingFlags all = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		Type t = Type(type, type.StartsWith("UnityEngine.") ? "UnityEngine" : "Game");
		object game = null;
		foreach (object b in (System.Collections.IList)Type("Player", "host").GetField("scene", all).GetValue(null)) {
			game = t.IsInstanceOfType(b) ? b : game;
		}
		FieldInfo f = t.GetField(member, all);
		return f != null ? f.GetValue(game) : t.GetMethod(member, all).Invoke(game, args);
	}
}

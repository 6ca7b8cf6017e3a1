using System;
using System.IO;
using System.Linq;
using Xunit;

public class TitleStoryTests
{
	const int Title = 7, Options = 19, Field = 13, Credits = 51, ClearText = 48, ClearSave = 44, SaveList = 25, SaveAsk = 26, Saved = 27;

	/// <summary>From a fresh start to the title: the notice, the logos.</summary>
	static readonly string[] ToTitle = { "wait 200", "Return", "wait 200" };

	/// <summary>From the first field's start to field 2, where the hero stands at step (5,7).</summary>
	static readonly string[] ToField2 = { "UpArrow 16", "wait 10", "RightArrow 32", "wait 80" };

	/// <summary>What AudioSource i plays: the number of its clip in _ms (-1 none), and whether it
	/// is playing.</summary>
	static (int, bool) Source(GameRun run, int i)
	{
		object source = ((Array)run.Static("talveliaCanvas", "_aPre")).GetValue(i);
		if (source == null) {
			return (-1, false);
		}
		object clip = source.GetType().GetField("clip").GetValue(source);
		return (Array.IndexOf((Array)run.Static("talveliaCanvas", "_ms"), clip), (bool)source.GetType().GetProperty("isPlaying").GetValue(source));
	}

	static float Volume(GameRun run)
	{
		object source = ((Array)run.Static("talveliaCanvas", "_aPre")).GetValue(0);
		return source == null ? 0f : (float)source.GetType().GetField("volume").GetValue(source);
	}

	/// <summary>How many of the 38 image slots hold an image.</summary>
	static int Images(GameRun run)
	{
		int count = 0;
		foreach (object image in (Array)run.Static("talveliaCanvas", "all_pat")) {
			count += image != null ? 1 : 0;
		}
		return count;
	}

	[Fact]
	public void OptionsChangedOnTheTitleAreKeptInTheSaveAndBackOnTheNextStart()
	{
		GameRun first = new GameRun();
		Assert.Equal(0, first.Play([.. ToTitle,
			"DownArrow", "wait 3", "DownArrow", "wait 3", "Return", "wait 10",	// Options
			"RightArrow", "wait 3",							// volume 70 -> 75
			"DownArrow", "wait 3", "RightArrow", "wait 3",				// vibration off
			"A", "wait 10"]));
		Assert.Contains(Options, first.Phases);
		Assert.Equal(Title, first.Phases[^1]);
		Assert.Equal(0.75f, Volume(first));

		GameRun second = new GameRun(first.Folder);
		second.Probe = () => (Source(second, 0), Volume(second));
		Assert.Equal(0, second.Play("wait 200"));
		Assert.Equal(Title, second.Phases[^1]);
		Assert.Equal(75, second.At("sys_save", 1));
		Assert.Equal(0, second.At("sys_save", 4));
		Assert.Equal(((0, true), 0.75f), second.Probed[^1]);
	}

	[Fact]
	public void EscapeOpensTheQuitDialogWhoseNoGoesBackAndYesEndsTheProgram()
	{
		GameRun run = new GameRun();
		run.Probe = () => run.Static("talveliaCanvas", "bAppEndDlg");
		string[] lines = [.. ToTitle,
			"Escape", "wait 3", "DownArrow", "wait 3", "Return", "wait 3",		// No
			"Escape", "wait 3", "UpArrow", "wait 3", "Return", "wait 3", "wait 3"];	// Yes
		Assert.Equal(0, run.Play(lines));
		int at = ToTitle.Length;
		Assert.Equal(true, run.Probed[at + 1]);
		Assert.Equal(false, run.Probed[at + 6]);
		Assert.Equal(Title, run.Phases[at + 6]);
		Assert.Equal(true, run.Probed[at + 7]);
		Assert.Equal(true, run.Static("UnityEngine.Application", "isQuitting"));
		Assert.True(run.Phases.Count < lines.Length, "the host ended before its input did");
	}

	[Fact]
	public void PauseStopsTheMusicAndFreesTheImagesResumeReloadsThemAndTheMusicComesBack()
	{
		GameRun run = new GameRun();
		run.Probe = () => (Source(run, 0), Images(run), (int)run.Static("talveliaCanvas", "errNum"), Source(run, 1).Item1);
		string[] pauseResume = { "pause", "wait 5", "resume", "wait 30" };
		Assert.Equal(0, run.Play([.. ToTitle, .. pauseResume, .. FieldTests.ToField.Skip(ToTitle.Length),
			.. pauseResume, .. ToField2, .. pauseResume]));
		int title = ToTitle.Length, field = title + pauseResume.Length + FieldTests.ToField.Length - ToTitle.Length;
		int field2 = field + pauseResume.Length + ToField2.Length;
		foreach ((int at, int music) in new[] { (title, 0), (field, 3), (field2, 4) }) {
			((int, bool) before, int images, _, int sound) = (((int, bool), int, int, int))run.Probed[at];
			Assert.Equal((music, true), before);
			Assert.True(images > 0);
			Assert.Equal(((music, false), 0, 0, sound), run.Probed[at + 1]);
			Assert.Equal(((music, true), images, 0, sound), run.Probed[at + 4]);
		}
		Assert.Equal(17, ((((int, bool), int, int, int))run.Probed[title + 6]).Item4);	// the confirm sound of New game
		Assert.Equal(Field, run.Phases[^1]);
		Assert.Equal(2, run.At("scr_hensu", 260));
	}

	[Fact]
	public void TheFirstTalkOnField2AsksForAReviewAndWriteSavesThenOpensTheStorePage()
	{
		GameRun run = new GameRun();
		run.Probe = () => run.Static("talveliaCanvas", "dialogFlg");
		Assert.Equal(0, run.Play([.. FieldTests.ToField, .. ToField2,
			"DownArrow 12", "wait 10", "RightArrow 36", "wait 10",	// to (11,10), facing the person at (12,10)
			"Return", "wait 30", "Return", "wait 10",			// the talk, its message closed
			"Return", "wait 10",						// write
			"Return", "wait 10", "UpArrow", "wait 3", "Return", "wait 10",	// slot 1, yes
			"Return", "wait 10"]));						// saved
		int at = FieldTests.ToField.Length + ToField2.Length + 8;
		Assert.Equal(0, run.Probed[at - 2]);
		Assert.Equal(5, run.Probed[at]);
		Assert.Equal(SaveList, run.Phases[at + 2]);
		Assert.Equal(Saved, run.Phases[at + 8]);
		Assert.Equal(Field, run.Phases[^1]);
		Assert.Equal(new[] { "market://details?id=com.example.game" }, (System.Collections.Generic.List<string>)run.Static("UnityEngine.Application", "openedUrls"));
		Assert.Equal(0, run.Static("talveliaCanvas", "errNum"));
	}

	[Fact]
	public void TheLastTalkRunsTheCreditsThenTheClearSaveAndTheTitleShowsItsMark()
	{
		GameRun run = new GameRun();
		Assert.Equal(0, run.Play([.. FieldTests.ToField, .. ToField2,
			"DownArrow 8", "wait 10", "RightArrow 80", "wait 10", "DownArrow 4", "wait 10",
			"LeftArrow 8", "wait 10",				// at (17,10), facing the person at (16,10)
			"Return", "wait 30", "Return", "wait 10",		// the last talk, its message closed
			"wait 1150",						// the credits
			"Return", "wait 10",					// the clear-data text
			"Return", "wait 10",					// "saving clear data"
			"Return", "wait 10", "UpArrow", "wait 3", "Return", "wait 10",	// slot 1, yes
			"Return", "wait 10",					// saved
			"A", "wait 10", "UpArrow", "wait 3", "Return", "wait 20"]));	// back to the title
		int at = FieldTests.ToField.Length + ToField2.Length + 12;
		Assert.Equal(Credits, run.Phases[at]);
		Assert.Equal(ClearText, run.Phases[at + 1]);
		Assert.Equal(ClearSave, run.Phases[at + 3]);
		Assert.Equal(SaveList, run.Phases[at + 5]);
		Assert.Equal(SaveAsk, run.Phases[at + 7]);
		Assert.Equal(Saved, run.Phases[at + 11]);
		Assert.Equal(Title, run.Phases[^1]);
		Assert.Equal(0, run.Static("talveliaCanvas", "errNum"));
		// The slot holds the copy CLRSAV made, with its start values (field 15), not the live game
		// (field 2), and its summary carries the clear mark that the title reads back.
		byte[] vars = File.ReadAllBytes(Path.Combine(run.Folder, "Assets", "Resources", "Save", "spd0_99.spd"));
		Assert.Equal(15, BitConverter.ToInt16(vars, 260 * 2));
		Assert.Equal(2, run.At("scr_hensu", 260));
		short[] slot = (short[])((Array)run.Static("talveliaCanvas", "sav_tmp_dat")).GetValue(0);
		Assert.Equal(2, slot[0] & 6);

		// Loaded on the next start, the clear save goes on where CLRSAV put it.
		GameRun next = new GameRun(run.Folder);
		Assert.Equal(0, next.Play("wait 200", "Return", "wait 10", "Return", "wait 10", "UpArrow", "wait 5", "Return", "wait 60"));
		Assert.Equal(Field, next.Phases[^1]);
		Assert.Equal((15, 1620, 1620), (next.At("scr_hensu", 260), next.At("gchr_x", 0), next.At("gchr_y", 0)));
		Assert.Equal(0, next.Static("talveliaCanvas", "errNum"));
	}
}

using System;
using Xunit;

public class EventTests
{
	static string[] Then(params string[] lines) => [.. FieldTests.ToField, .. lines];

	/// <summary>The first line of the message shown as each input line is read.</summary>
	static GameRun Messages()
	{
		GameRun run = new GameRun();
		run.Probe = () => ((string[])run.Static("talveliaCanvas", "scr_msg"))[0];
		return run;
	}

	[Fact]
	public void RoyTalksOverTwoPagesAsksAQuestionWhoseAnswerSetsAFlagAndThenSaysSomethingElse()
	{
		GameRun run = Messages();
		Assert.Equal(0, run.Play(Then(
			"UpArrow 16", "wait 10", "Return", "wait 40",	// page one
			"Return", "wait 10",				// page two
			"Return", "wait 10",				// the choices
			"Return", "wait 20",				// the first: "not yet"
			"Return", "wait 10",
			"Return", "wait 40",				// a second talk
			"Return", "wait 10", "9", "wait 5")));
		int at = FieldTests.ToField.Length;
		Assert.Contains("やあ、旅のひと。", (string)run.Probed[at + 4]);
		Assert.Equal("北の塔には、もう行ったかい？", run.Probed[at + 6]);
		Assert.Contains("いつか行ってみるといい", (string)run.Probed[at + 10]);
		Assert.Equal(1, run.At("scr_flg", 110));
		Assert.Contains("北のはずれ", (string)run.Probed[at + 14]);
		// The history (key 9) keeps what was shown, the speaker's name first.
		string[] kept = (string[])run.Static("talveliaCanvas", "scr_keep_msg");
		Assert.Equal("ロイ", kept[0]);
		Assert.Contains("北の塔は、町の北のはずれにあるよ。", kept);
	}

	[Fact]
	public void TheLookoutsMapEventRunsOnceWhenTheHeroStepsOnIt()
	{
		GameRun run = Messages();
		Assert.Equal(0, run.Play(Then(
			"LeftArrow 20", "wait 10", "UpArrow 60", "wait 20",	// up to the lookout, where it stops
			"Return", "wait 10", "DownArrow 5", "wait 10", "UpArrow 20", "wait 20")));
		int at = FieldTests.ToField.Length;
		Assert.Equal("ここは見晴らし台。", run.Probed[at + 4]);
		Assert.Equal(1, run.At("scr_flg", 230));
		Assert.Equal(20, run.At("gchr_y", 0));		// back over it to the wall: nothing stops the hero
		Assert.Equal("", run.Probed[^1]);
	}

	[Fact]
	public void TheGatekeepersItemCheckTakesTheOldKeyTheOldManGave()
	{
		GameRun run = Messages();
		Assert.Equal(0, run.Play(Then(
			"LeftArrow 24", "wait 10", "UpArrow 28", "wait 10", "Return", "wait 20", "Return", "wait 10",
			"RightArrow 8", "wait 10", "UpArrow 2", "wait 5", "Return", "wait 20", "Return", "wait 20",
			"LeftArrow", "wait 5", "Return", "wait 20")));		// the valuables tab, the key
		Assert.Equal(0, run.At("scr_hensu", 97));
		Assert.Equal(0, run.At("scr_flg", 500));			// item 190 taken
		Assert.Equal(1, run.At("scr_flg", 112));
		Assert.Contains("ありがとう", (string)run.Probed[^1]);
	}

	[Fact]
	public void TheNameGiverRenamesTheHeroAndCallsHimByTheNewName()
	{
		GameRun run = Messages();
		Assert.Equal(0, run.Play(Then(
			"LeftArrow 8", "wait 10", "UpArrow 28", "wait 10", "Return", "wait 20", "Return", "wait 20",
			"A", "wait 6", "A", "wait 6", "A", "wait 6", "A", "wait 6",	// the old name away
			"click 180 440", "wait 6", "click 244 440", "wait 6",		// the first two letters
			"click 608 112", "wait 6", "UpArrow", "wait 6", "Return", "wait 20")));	// done, yes
		Assert.Equal("%N07よろしく、あい！", run.Probed[^1]);
		Assert.Equal(new[] { 0, 1, -1 }, new[] { run.At("scr_flg", 871), run.At("scr_flg", 872), run.At("scr_flg", 873) });
	}
}

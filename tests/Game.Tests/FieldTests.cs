using Xunit;

public class FieldTests
{
	const int Field = 13;

	/// <summary>From a fresh start to the first field: the notice, the logos, New game, the
	/// difficulty and its confirmation, then A skips the prologue.</summary>
	internal static readonly string[] ToField = {
		"wait 200", "Return", "wait 200", "Return", "wait 30", "Return", "wait 30", "Return", "wait 5", "A", "wait 30",
	};

	static string[] Then(params string[] lines) => [.. ToField, .. lines];

	/// <summary>The hero's place and field as each line is read.</summary>
	static GameRun Hero()
	{
		GameRun run = new GameRun();
		run.Probe = () => (run.At("gchr_x", 0), run.At("gchr_y", 0), run.At("scr_hensu", 260));
		return run;
	}

	[Fact]
	public void ANewGameReachesTheFirstFieldWithTheHeroAtItsStart()
	{
		GameRun run = Hero();
		Assert.Equal(0, run.Play(Then("wait 10")));
		Assert.Contains(43, run.Phases);
		Assert.Equal(Field, run.Phases[^1]);
		Assert.Equal(0, run.Static("talveliaCanvas", "errNum"));
		Assert.Equal((280, 240, 1), run.Probed[^1]);
	}

	[Fact]
	public void TheHeroWalksStopsAtTheWallAndWarpsWithinTheMapAndToTheSecondField()
	{
		GameRun run = Hero();
		Assert.Equal(0, run.Play(Then(
			"RightArrow 8", "wait 10", "LeftArrow 8", "wait 10",	// two steps right and back
			"DownArrow 20", "wait 10",				// two steps down to the wall, then no more
			"RightArrow 24", "wait 10", "UpArrow 4", "wait 30",	// onto the map's warp
			"RightArrow 8", "wait 10", "DownArrow 24", "wait 80",	// onto the script's warp to field 2
			"wait 1")));
		int at = ToField.Length;
		Assert.Equal((320, 240, 1), run.Probed[at + 2]);
		Assert.Equal((280, 240, 1), run.Probed[at + 4]);
		Assert.Equal((280, 280, 1), run.Probed[at + 6]);
		Assert.Equal((360, 60, 1), run.Probed[at + 10]);
		Assert.Equal((100, 140, 2), run.Probed[at + 14]);
		Assert.Equal(0, run.Static("talveliaCanvas", "errNum"));
	}
}

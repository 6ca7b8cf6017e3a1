using System;
using System.IO;
using System.Linq;
using Xunit;

public class BattleTests
{
	const int Field = 13, Battle = 34, GameOver = 39;

	static string[] Repeat(int n, params string[] lines) => Enumerable.Repeat(lines, n).SelectMany(l => l).ToArray();

	/// <summary>From the first field, one step at a time, to the encounter area (x 1..5) and up and
	/// down in it until the encounter, whose countdown from a new game ends on its 16th step there;
	/// then the battle's opening, up to the party's first command.</summary>
	static readonly string[] ToRandomBattle = [
		.. FieldTests.ToField, .. Repeat(10, "LeftArrow 4", "wait 10"),
		.. Repeat(8, "UpArrow 4", "wait 20", "DownArrow 4", "wait 20"), "wait 60",
	];

	/// <summary>From the first field to the person on the bottom row at step x (8, 10 or 12),
	/// facing it, and talking: the event battle opens, up to the party's first command.</summary>
	static string[] ToEventBattle(int x) => [
		.. FieldTests.ToField, "DownArrow 4", "wait 10", .. Repeat((280 - x * 20) / 20, "LeftArrow 4", "wait 10"),
		"DownArrow 1", "wait 5", "Return", "wait 40",
	];

	/// <summary>Column c (monster_dat_tbl column c + 5) of monster m in Data/set_191.</summary>
	static int Monster(int m, int c)
	{
		byte[] data = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "Assets", "Resources", "Data", "set_191.bytes"));
		return BitConverter.ToInt16(data, 4 + (m * BitConverter.ToInt16(data, 2) + c) * 2);
	}

	static int Int(GameRun run, string name) => Convert.ToInt32(run.Static("talveliaCanvas", name));

	static int Sint(GameRun run, int i) => (run.At("scr_hensu", i) & 0xffff) + run.At("scr_hensu", i + 1) * 65536;

	static string Message(GameRun run) => ((Array)run.Static("talveliaCanvas", "a_msg")).GetValue(0).ToString();

	[Fact]
	public void ARandomEncounterIsWonWithAttacksItsRewardsAddedAndAutoSavedAndTheHeroIsBackOnTheField()
	{
		GameRun run = new GameRun();
		run.Probe = () => run.At("btl_chr_hp", 0);
		Assert.Equal(0, run.Play([.. ToRandomBattle, .. Repeat(12, "Return", "wait 10"), "wait 30"]));
		int start = run.Phases.IndexOf(Battle);
		Assert.Equal(ToRandomBattle.Length - 1, start);	// the battle opened on the walk's last step
		Assert.Equal(Field, run.Phases[^1]);
		Assert.Equal(0, Int(run, "errNum"));
		Assert.Equal((80, 240, 1), (run.At("gchr_x", 0), run.At("gchr_y", 0), run.At("scr_hensu", 260)));

		// Experience is the monster's column 13, gold 80 % of its column 14; short of ply_next_lv[0],
		// the experience comes off the count to the next level and the level stays.
		int monster = run.At("mon_grp_tbl", 0), exp = Monster(monster, 8), gold = Monster(monster, 9) * 80 / 100;
		Assert.True(exp > 0 && gold > 0);
		Assert.Equal(exp, Sint(run, 623));
		Assert.Equal(gold, Sint(run, 242));
		Assert.Equal(run.At("ply_next_lv", 0) - exp, Sint(run, 615));
		Assert.Equal(0, run.At("scr_hensu", 282));

		// The auto-save after a random battle: the variables' slot (6) holds the gold.
		string slot = Path.Combine(run.Folder, "Assets", "Resources", "Save", "spd0_" + run.Static("talveliaCanvas", "spdPosGet", 6) + ".spd");
		Assert.Equal(gold, BitConverter.ToInt32(File.ReadAllBytes(slot), 242 * 2));
	}

	[Fact]
	public void AnEventBattleLostWithG2GoesOnWithItsScriptAndScrFlg38Zero()
	{
		GameRun run = new GameRun();
		run.Probe = () => Int(run, "dam_ani_time");
		// The party falls on the monsters' first turns; the defeat closes by itself.
		Assert.Equal(0, run.Play([.. ToEventBattle(10), "wait 200"]));
		Assert.All(run.Probed, t => Assert.True((int)t >= 0));	// a hit on the party ends its animation at 0
		Assert.Contains(Battle, run.Phases);
		Assert.DoesNotContain(GameOver, run.Phases);
		Assert.Equal(Field, run.Phases[^1]);
		Assert.Equal(0, Int(run, "errNum"));
		Assert.Equal(60, run.At("scr_hensu", 484));
		Assert.Equal(0, run.At("scr_flg", 38));
		Assert.Equal("まだまだだな。", Message(run));	// the script's message after a loss
		Assert.Equal(1, run.At("scr_hensu", 287));	// the member knocked out stands again at 1 HP
	}

	[Fact]
	public void TheGameOverRetryStartsTheSameBattleAgainFromItsStart()
	{
		GameRun run = new GameRun();
		run.Probe = () => (run.At("btl_chr_hp", 0), run.At("btl_chr_hp", 1));
		string[] lost = [.. ToEventBattle(8), "wait 200"];
		Assert.Equal(0, run.Play([.. lost, "wait 10", "Return", "wait 5", "UpArrow", "wait 5", "Return", "wait 10"]));
		int first = run.Phases.IndexOf(Battle), over = run.Phases.IndexOf(GameOver);
		Assert.True(first > 0 && over > first, string.Join(",", run.Phases));
		Assert.Equal(lost.Length, over);
		Assert.Equal(Battle, run.Phases[^1]);	// by phase 49, within the retry's frame
		Assert.Equal(1, Int(run, "btl_retry_flg"));
		Assert.Equal(208, run.At("mon_grp_tbl", 0));	// group 62, the same monster
		Assert.Equal(run.Probed[first], run.Probed[^1]);	// both sides' HP as the battle began
		Assert.Equal(0, Int(run, "errNum"));
	}

	[Fact]
	public void EscapeIsRefusedInAnEventBattle()
	{
		GameRun run = new GameRun();
		run.Probe = () => (Int(run, "btl_pha"), Int(run, "selBtl"));
		Assert.Equal(0, run.Play([.. ToEventBattle(12), "DownArrow", "wait 3", "LeftArrow", "wait 3", "Return", "wait 30"]));
		Assert.False((bool)run.Static("talveliaCanvas", "btl_esc_flg"));
		Assert.Equal((2, 5), run.Probed[^1]);	// the escape command chosen, still the party's turn
		Assert.Equal(Battle, run.Phases[^1]);
	}

	[Fact]
	public void ALevelUpComesAtTheExperienceItsTableGives()
	{
		GameRun run = new GameRun();
		run.Probe = () => run.At("scr_hensu", 282);
		// Three weak monsters, each felled by an attack, then the result screen.
		Assert.Equal(0, run.Play([.. ToEventBattle(12), .. Repeat(21, "Return", "wait 15"), "wait 30"]));
		Assert.Equal(Field, run.Phases[^1]);
		Assert.Equal(1, run.At("scr_flg", 38));
		Assert.Equal("まいった！", Message(run));	// the script's message after a win
		int exp = Sint(run, 623), next0 = run.At("ply_next_lv", 0), next1 = run.At("ply_next_lv", 1);
		Assert.True(exp >= next0 && exp < next0 + next1, exp.ToString());
		Assert.Equal(0, run.Probed[FieldTests.ToField.Length]);
		Assert.Equal(1, run.At("scr_hensu", 282));
		// The count to the next level goes on from ply_next_lv[1]; the new level's stats come
		// from the level table and fill HP.
		Assert.Equal(next0 + next1 - exp, Sint(run, 615));
		Assert.Equal(83, run.At("scr_hensu", 291));
		Assert.Equal(83, run.At("scr_hensu", 287));
		Assert.Equal(0, Int(run, "errNum"));
	}
}

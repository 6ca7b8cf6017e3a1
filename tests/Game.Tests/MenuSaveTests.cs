using System;
using System.Collections.Generic;
using Xunit;

/// <summary>
/// The field menu, save, load and continue, and the treasure box and the shops of
/// field 1: the box at step (18,6) holds the ring 137, which the hero may not wear and
/// sells for 50 gold; the item shop at (18,4) and the equipment shop at (19,4).
/// </summary>
public class MenuSaveTests
{
	const int Field = 13;
	const int Herb = 0, Sword = 50, Armour = 110, Ring = 137;

	/// <summary>Input lines, and where the state of the game is probed among them.</summary>
	sealed class Lines
	{
		readonly List<string> all = new List<string>(FieldTests.ToField);

		/// <summary>The index in Probed of the state once the lines so far have run.</summary>
		public int Here => all.Count;

		public Lines Add(params string[] lines)
		{
			all.AddRange(lines);
			return this;
		}

		/// <summary>n steps of 20 units, one at a time.</summary>
		public Lines Steps(string key, int n)
		{
			for (int i = 0; i < n; i++) {
				Add(key + " 4", "wait 5");
			}
			return this;
		}

		public string[] ToArray() => all.ToArray();
	}

	/// <summary>From the start (14,12) to (18,7) below the box, and opens it.</summary>
	static Lines OpenBox(Lines l) => l.Steps("RightArrow", 4).Steps("UpArrow", 5).Add("Return", "wait 30", "Return", "wait 20");

	/// <summary>From below the box to (17,4), facing the item shop, and opens it.</summary>
	static Lines ItemShop(Lines l) => l.Steps("LeftArrow", 1).Steps("UpArrow", 3).Add("RightArrow 2", "wait 5", "Return", "wait 40");

	/// <summary>From the item shop to (19,5), facing the equipment shop, and opens it.</summary>
	static Lines EquipmentShop(Lines l) => l.Steps("DownArrow", 1).Steps("RightArrow", 2).Add("UpArrow 2", "wait 5", "Return", "wait 40");

	/// <summary>In a shop's list: the row under the cursor, one of it (Right), yes, confirmed,
	/// and the result closed.</summary>
	static Lines Trade(Lines l) => l.Add("Return", "wait 5", "RightArrow", "wait 5", "UpArrow", "wait 5", "Return", "wait 5",
		"UpArrow", "wait 5", "Return", "wait 5", "Return", "wait 5");

	/// <summary>S switches a shop between buying and selling.</summary>
	static Lines Switch(Lines l) => l.Add("S", "wait 10");

	static Lines LeaveShop(Lines l) => l.Add("A", "wait 30");

	/// <summary>The box opened and the ring sold at the item shop: 50 gold, the shop open on its
	/// buying list.</summary>
	static Lines RingSold() => Switch(Trade(Switch(ItemShop(OpenBox(new Lines())))));

	/// <summary>From the item shop at (17,4) to the warp at (20,9), onto field 2 at (5,7).</summary>
	static Lines ToField2(Lines l) => l.Steps("DownArrow", 5).Steps("RightArrow", 2).Add("RightArrow 4", "wait 80");

	/// <summary>The menu's Equipment for the hero: the slot that many rows down, its list, the
	/// first item; then A back to the grid, to the member, and the menu closed.</summary>
	static Lines Equip(Lines l, int slot)
	{
		l.Add("A", "wait 10", "RightArrow", "wait 5", "RightArrow", "wait 5", "Return", "wait 5", "Return", "wait 5");
		for (int i = 0; i < slot; i++) {
			l.Add("DownArrow", "wait 5");
		}
		return l.Add("Return", "wait 5", "Return", "wait 5", "A", "wait 5", "A", "wait 5", "A", "wait 10");
	}

	static GameRun Run(Func<GameRun, object> probe)
	{
		GameRun run = new GameRun();
		run.Probe = () => probe(run);
		return run;
	}

	static (int, int, int, int) Place(GameRun run) =>
		(run.At("scr_hensu", 260), run.At("gchr_x", 0), run.At("gchr_y", 0), Gold(run));

	static int Gold(GameRun run) => run.At("scr_hensu", 242) & 0xffff | run.At("scr_hensu", 243) << 16;

	static int Count(GameRun run, int item) => run.At("scr_flg", 560 + item);

	static void Ends(GameRun run, string[] lines)
	{
		Assert.Equal(0, run.Play(lines));
		Assert.Equal(Field, run.Phases[^1]);
		Assert.Equal(0, run.Static("talveliaCanvas", "errNum"));
	}

	[Fact]
	public void AHerbUsedInTheMenuHealsTheHeroAndIsUsedUp()
	{
		// The leather armour raises the hero's maximum HP by a tenth and leaves the HP where it was.
		Lines l = Trade(RingSold());						// a herb, 10 gold
		LeaveShop(Trade(EquipmentShop(LeaveShop(l)).Add("RightArrow", "wait 5")));	// the armour, 40
		Equip(l, 1);
		int before = l.Here;
		l.Add("A", "wait 10", "Return", "wait 5", "Return", "wait 5", "Return", "wait 5", "Return", "wait 20");
		int after = l.Here;
		l.Add("Return", "wait 5", "A", "wait 5", "A", "wait 5");
		GameRun run = Run(r => (r.At("scr_hensu", 287), r.At("scr_hensu", 291) + r.At("scr_hensu", 335) + r.At("scr_hensu", 274),
			Count(r, Herb), r.At("scr_hensu", 327)));
		Ends(run, l.ToArray());
		var (hp, max, herbs, armour) = ((int, int, int, int))run.Probed[before];
		Assert.Equal((Armour, 1), (armour, herbs));
		Assert.True(hp < max, hp + " of " + max);
		Assert.Equal((max, max, 0, Armour), run.Probed[after]);
		Assert.Equal(0, Gold(run));
	}

	[Fact]
	public void ASortQuestionInTheItemListIsClosedByA()
	{
		Lines l = LeaveShop(Trade(RingSold()));				// a herb
		l.Add("A", "wait 10", "Return", "wait 5", "Return", "wait 5", "S", "wait 5", "S", "wait 5");
		int asked = l.Here;
		l.Add("A", "wait 5");
		int closed = l.Here;
		l.Add("A", "wait 5", "A", "wait 5", "A", "wait 10");
		GameRun run = Run(r => Convert.ToInt32(r.Static("talveliaCanvas", "mnuFlg")) & 256);
		Ends(run, l.ToArray());
		Assert.Equal(256, run.Probed[asked]);
		Assert.Equal(0, run.Probed[closed]);
	}

	[Fact]
	public void EquippingTheSwordRaisesTheHerosAttack()
	{
		Lines l = Trade(EquipmentShop(LeaveShop(RingSold())));
		LeaveShop(l);
		int bought = l.Here;
		Equip(l, 0);
		GameRun run = Run(r => (r.At("scr_hensu", 323), Count(r, Sword), (int)r.Static("talveliaCanvas", "chr_full_para_get", 0, 0)));
		Ends(run, l.ToArray());
		var (weapon, swords, attack) = ((int, int, int))run.Probed[bought];
		Assert.Equal((-1, 1), (weapon, swords));
		Assert.Equal((Sword, 0, attack + 8), run.Probed[^1]);
	}

	[Fact]
	public void TheHeroMayNotWearTheRingItsMaskLeavesOut()
	{
		Lines l = OpenBox(new Lines());
		Equip(l, 2);
		GameRun run = Run(r => (r.At("scr_hensu", 331), r.At("scr_hensu", 485), Count(r, Ring)));
		Ends(run, l.ToArray());
		Assert.Equal((-1, -1, 1), run.Probed[^1]);
	}

	[Fact]
	public void ASaveOnTheSecondFieldIsLoadedBackFromAFreshStart()
	{
		Lines l = ToField2(LeaveShop(RingSold()));
		int arrived = l.Here;
		l.Add("S", "wait 10", "Return", "wait 10", "UpArrow", "wait 5", "Return", "wait 30", "Return", "wait 10", "A", "wait 20");
		GameRun run = Run(r => Place(r));
		Ends(run, l.ToArray());
		Assert.Contains(27, run.Phases);
		Assert.Equal((2, 100, 140, 50), run.Probed[arrived]);

		// The title's cursor starts on Load; the list on the slot saved, whose question starts on No.
		GameRun load = new GameRun(run.Folder);
		load.Probe = () => Place(load);
		Assert.Equal(0, load.Play("wait 200", "Return", "wait 10", "Return", "wait 10", "UpArrow", "wait 5", "Return", "wait 60"));
		Assert.Contains(21, load.Phases);
		Assert.Contains(22, load.Phases);
		Assert.Equal(Field, load.Phases[^1]);
		Assert.Equal((2, 100, 140, 50), load.Probed[^1]);
		Assert.Equal(0, load.Static("talveliaCanvas", "errNum"));
	}

	[Fact]
	public void ContinueLoadsTheAutoSaveMadeAfterAStep()
	{
		Lines l = ToField2(LeaveShop(RingSold())).Steps("RightArrow", 1).Add("wait 20");
		GameRun run = Run(r => Place(r));
		Ends(run, l.ToArray());
		Assert.Equal((2, 120, 140, 50), run.Probed[^1]);

		// With no manual save the cursor starts on New game; Continue is the fifth item.
		GameRun cont = new GameRun(run.Folder);
		cont.Probe = () => Place(cont);
		Assert.Equal(0, cont.Play("wait 200", "DownArrow", "wait 5", "DownArrow", "wait 5", "DownArrow", "wait 5",
			"DownArrow", "wait 5", "Return", "wait 60"));
		Assert.Equal(Field, cont.Phases[^1]);
		Assert.Equal((2, 120, 140, 50), cont.Probed[^1]);
		Assert.Equal(0, cont.Static("talveliaCanvas", "errNum"));
	}

	[Fact]
	public void ThePaidItemsEntryShowsItsMessageAndStaysClosed()
	{
		Lines l = new Lines().Add("A", "wait 10", "RightArrow", "wait 5", "RightArrow", "wait 5", "RightArrow", "wait 5", "Return", "wait 5");
		int shown = l.Here;
		l.Add("Return", "wait 5");
		GameRun run = Run(r => (Convert.ToInt32(r.Static("talveliaCanvas", "dialogFlg")), (string)r.Static("talveliaCanvas", "diaStr"),
			Convert.ToInt32(r.Static("talveliaCanvas", "mnuFlg"))));
		Ends(run, l.ToArray());
		Assert.Equal((1, "課金ｱｲﾃﾑは現在購入出来ません", 32), run.Probed[shown]);
		Assert.Equal(0, (((int, string, int))run.Probed[^1]).Item1);
		Assert.Equal(1, Convert.ToInt32(run.Static("talveliaCanvas", "crack_flg")));
		Assert.Equal(0, Convert.ToInt32(run.Static("talveliaCanvas", "kakin_jump_flg")));
	}

	[Fact]
	public void TheBoxGivesItsRingOnceAndIsEmptyWhenTheHeroComesBack()
	{
		Lines l = new Lines().Steps("RightArrow", 4).Steps("UpArrow", 5);
		int closed = l.Here;
		l.Add("Return", "wait 30", "Return", "wait 20");
		int opened = l.Here;
		l.Add("Return", "wait 30", "Return", "wait 20");	// the opened box takes no more events
		int again = l.Here;
		// To field 2 and back: the box is built anew, closed, and its handler reads its bit.
		l.Steps("RightArrow", 2).Add("DownArrow 4", "wait 5", "DownArrow 4", "wait 80", "LeftArrow 8", "wait 10", "UpArrow 24", "wait 80");
		l.Steps("RightArrow", 4).Steps("UpArrow", 6).Add("Return", "wait 30", "Return", "wait 20");
		GameRun run = Run(r => (Count(r, Ring), r.At("scr_hensu", 508) | r.At("scr_hensu", 509)));
		Ends(run, l.ToArray());
		Assert.Equal((0, 0), run.Probed[closed]);
		var (rings, bits) = ((int, int))run.Probed[opened];
		Assert.Equal(1, rings);
		Assert.NotEqual(0, bits);
		Assert.Equal((1, bits), run.Probed[again]);
		Assert.Equal((1, bits), run.Probed[^1]);
		string[] said = (string[])run.Static("talveliaCanvas", "scr_keep_msg");
		Assert.Equal(new[] { "宝箱をあけた。", "星の指輪を手に入れた！", "宝箱はからっぽだ。" }, said[..3]);
	}

	[Fact]
	public void MiosHealingSkillUsedInTheMenuHealsTheHeroAndCostsItsSp()
	{
		Lines l = new Lines().Add("LeftArrow 20", "wait 10", "UpArrow 28", "wait 10", "RightArrow 4", "wait 10",
			"UpArrow 2", "wait 5", "Return", "wait 20", "Return", "wait 20");	// Mio joins
		l.Add("LeftArrow 4", "wait 10", "DownArrow 32", "wait 10", "RightArrow 4", "wait 10", "DownArrow 1", "wait 5",
			"Return", "wait 440", "Return", "wait 10");				// a battle lost: HP 1
		int hurt = l.Here;
		l.Add("A", "wait 10", "RightArrow", "wait 5", "Return", "wait 5", "DownArrow", "wait 5", "Return", "wait 5",
			"Return", "wait 5", "Return", "wait 5", "Return", "wait 10");		// Skills, Mio, her skill on the hero
		GameRun run = Run(r => (r.At("scr_hensu", 287), r.At("scr_hensu", 298)));
		Assert.Equal(0, run.Play(l.ToArray()));
		var (hp, sp) = ((int, int))run.Probed[hurt];
		Assert.Equal(1, hp);
		Assert.Equal(3, run.At("scr_hensu", 263));
		var (healed, left) = ((int, int))run.Probed[^1];
		Assert.Equal(run.At("scr_hensu", 291), healed);
		Assert.True(left < sp, left + " of " + sp);
	}

	[Fact]
	public void TheShopRefusesTooLittleGoldBuysForGoldAndSellsForHalfThePrice()
	{
		Lines l = ItemShop(OpenBox(new Lines()));
		l.Add("Return", "wait 5", "RightArrow", "wait 5");		// one herb, with no gold
		int refused = l.Here;
		l.Add("A", "wait 5");
		Switch(Trade(Switch(l)));					// the ring sold
		int sold = l.Here;
		Trade(l);							// a herb bought
		int bought = l.Here;
		LeaveShop(l);
		GameRun run = Run(r => (Gold(r), Count(r, Herb), Count(r, Ring), r.At("shop_buy_num_list", 0)));
		Ends(run, l.ToArray());
		Assert.Equal((0, 0, 1, 0), run.Probed[refused]);
		Assert.Equal((50, 0, 0, 0), run.Probed[sold]);
		Assert.Equal((40, 1, 0, 0), run.Probed[bought]);
	}
}

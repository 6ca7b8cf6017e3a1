/*
 * Handles menu input for one call of menu_ctrl and turns touch and pad presses into changes to
 * menu state, party data and soft-key labels. The first set bit among 0x80, 0x100000, 0x2000,
 * 0x80000, 0x100 and 0x10 of mnuFlg picks the mode. Those modes are item target, map jump, skill
 * target, equipment prompt, list prompt and open submenu. With none of them set, the top-level
 * icon grid or the character picker runs. Each mode reads Touch/TouchYesNo results and the
 * joyTrg/joyCnt bits, updates shared cursors such as selUse, itemIdx, show_chr and selOdr, and
 * writes per-character values in scr_hensu. The method ends by merging mnuFlg into cptDrw, except
 * on the early return that closes the menu.
 */
using System;
using Java;
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour
{
	/// <summary>
	/// Only one mode runs per call because the branches form a single if/else-if chain ordered by
	/// mnuFlg bit. Modes are entered and left only by setting or clearing those bits, so a mode
	/// switch takes effect on the next call.
	/// </summary>
	public void menu_ctrl()
	{
		// Default soft-key labels are set first and the mode branches below may overwrite them.
		// This is skipped while a skill list is open or bit 0x100000 is set.
		if (show_skill_flg == 0 && (mnuFlg & 1048576) == 0)
		{
			if (selMnu != 3)
			{
				sftKeyChg = 3;
			}
			// In the item (0) or skill (1) submenu, outside both target modes (mask 0x2080), the
			// second key shows label 14. It is blanked when the list is empty, and in the item
			// menu also when the tab row still has focus or a tab other than 0 is active.
			if ((selMnu == 0 || selMnu == 1) && (mnuFlg & 0x10) != 0 && (mnuFlg & 0x2080) == 0)
			{
				if (item_chg_flg == 0)
				{
					sftKeyChg2 = 14;
					if (have_item_list_max == 0)
					{
						sftKeyChg2 = 0;
					}
					if (selMnu == 0 && (show_item_sel == 0 || selGrp != 0))
					{
						sftKeyChg2 = 0;
					}
				}
				else if (selOdr == 2)
				{
					sftKeyChg = 0;
				}
			}
		}
		if ((mnuFlg & 0x80) != 0)
		{
			touch_sel = -1;
			// Touch yields the tapped party slot or -1, and the result is used directly as a value
			// for selUse. decided marks a confirming tap so that it follows the same path as the
			// pad confirm bits.
			touch_sel = Touch(player_num_get(), 1, SCREEN_OFS_X + 147, 163, 658, 100, 0, 104, 0, 0);
			bool decided = false;
			if (touch_sel != -1)
			{
				// A tap on another slot only moves the cursor, and a tap on the current slot
				// confirms. In modes 2 and 6 the item has no single target, so any tap confirms
				// and selUse is forced to 0.
				if (selUse != touch_sel && item_use_mode != 6 && item_use_mode != 2)
				{
					snd_req_sub(16, 1);
					selUse = (sbyte)touch_sel;
				}
				else
				{
					if (item_use_mode == 6 || item_use_mode == 2)
					{
						selUse = 0;
					}
					snd_req_sub(17, 1);
					decided = true;
				}
			}
			else if ((joyTrg & 0x100020) != 0)
			{
				if (item_use_mode == 6 || item_use_mode == 2)
				{
					selUse = 0;
				}
				snd_req_sub(17, 1);
				decided = true;
			}
			else if ((joyTrg & 0x20004) != 0 && item_use_mode != 6 && item_use_mode != 2)
			{
				snd_req_sub(16, 1);
				if (selUse > 0)
				{
					selUse--;
				}
				else
				{
					selUse = (sbyte)(player_num_get() - 1);
				}
			}
			else if ((joyTrg & 0x80100) != 0 && item_use_mode != 6 && item_use_mode != 2)
			{
				snd_req_sub(16, 1);
				if (selUse < player_num_get() - 1)
				{
					selUse++;
				}
				else
				{
					selUse = 0;
				}
			}
			// use_item_time is armed at 8 when the held count reaches 0. While it counts down,
			// input is ignored. At 0, the mask -8321 (~0x2080) leaves both target modes, the
			// pending use is cleared, and the item list loses focus if it became empty.
			if (use_item_time != 0)
			{
				if (use_item_time > 0)
				{
					use_item_time--;
					if (use_item_time == 0)
					{
						mnuFlg &= -8321;
						use_item_num = -1;
						use_item_chr = -1;
						item_use_mode = 0;
						efe_all_reset(0, 0);
						if (have_item_list_max <= 0)
						{
							show_item_sel = 0;
						}
					}
				}
			}
			else if ((joyTrg & 6291456) != 0 || decided)
			{
				int redrawSkip = 0;
				int useAllFlg = 0;
				int useCount = 1;
				if ((joyTrg & 4194304) != 0 || decided)
				{
					// Bit 0x400000 repeats the use up to the whole stock, read from scr_flg[560 +
					// item id], which is the same counter the list checks before allowing use. A
					// plain confirm uses one unit.
					if ((joyTrg & 4194304) != 0)
					{
						useAllFlg = 1;
						useCount = scr_flg[560 + (int)have_item_list[itemIdx]];
					}
					// useResult decides whether anything is consumed, and usedCount is how many
					// units the removal loop takes away. statGain sums stat increases for the
					// message.
					int useResult = 1;
					int forceUse = 0;
					int usedCount = 0;
					int statGain = 0;
					// Column 0 of item_dat_tbl is a bit set. Bit 0x10 lets the item be used here,
					// and bits 0x20 and 0x40 gate consumption further down.
					short itemAttr = item_dat_tbl[(int)have_item_list[itemIdx]][0];
					if (item_use_mode != 4)
					{
						if ((itemAttr & 0x10) != 0)
						{
							snd_req_sub(17, 1);
							int itemType = item_dat_tbl[(int)have_item_list[itemIdx]][2];
							// scr_hensu[262 + slot] holds the character number in each party slot,
							// and that number offsets each per-character array. For example, 287 +
							// chrNo is the value copied to gchr_hp and tested above 0 as alive.
							int chrNo = (int)scr_hensu[262 + selUse];
							if (itemType == 1)
							{
								for (int i = 0; i < useCount; i++)
								{
									int prevCount = usedCount;
									bool alive = false;
									int healTargets;
									// Heal kind 11 covers four slots, selUse through selUse + 3.
									// Because mode 2 forces selUse to 0, these are slots 0 to 3.
									// Every other heal kind touches only the selected slot.
									if (get_item_heal(have_item_list[itemIdx], 0) == 11)
									{
										healTargets = 4;
									}
									else
									{
										healTargets = 1;
									}
									for (int j = 0; j < healTargets; j++)
									{
										chrNo = (int)scr_hensu[(int)(262 + selUse + j % 4)];
										if (scr_hensu[287 + chrNo] > 0)
										{
											alive = true;
											useResult = 2;
											// The cap is the base at 291 plus the bonuses at 335
											// and 274. With base 120 and bonuses 10 and 5 the cap
											// is 135, so a current 130 healed by 30 becomes 160
											// and is clamped to 135.
											int maxVal = (int)(scr_hensu[291 + chrNo] + scr_hensu[335 + chrNo] + scr_hensu[274 + chrNo]);
											short healVal = get_item_heal(have_item_list[itemIdx], 1);
											if (scr_hensu[287 + chrNo] < maxVal && healVal > 0)
											{
												scr_hensu[287 + chrNo] = (short)(scr_hensu[287 + chrNo] + healVal);
												if (scr_hensu[287 + chrNo] > maxVal)
												{
													scr_hensu[287 + chrNo] = (short)maxVal;
												}
												gchr_hp[0] = (short)scr_hensu[287 + chrNo];
											}
											else
											{
												// useResult starts at 2 for each living target and
												// loses 1 for each of the two pools (287 and 295)
												// that cannot rise. At 0 the target counts as
												// unchanged.
												useResult--;
											}
											maxVal = (int)(scr_hensu[299 + chrNo] + scr_hensu[339 + chrNo] + scr_hensu[278 + chrNo]);
											healVal = get_item_heal(have_item_list[itemIdx], 2);
											if (scr_hensu[295 + chrNo] < maxVal && healVal > 0)
											{
												scr_hensu[295 + chrNo] = (short)(scr_hensu[295 + chrNo] + healVal);
												if (scr_hensu[295 + chrNo] > maxVal)
												{
													scr_hensu[295 + chrNo] = (short)maxVal;
												}
											}
											else
											{
												useResult--;
											}
											if (useResult != 0)
											{
												useResult = 1;
												// The sound and redraw fire only on the first unit
												// that has an effect, so a use-all of ten units
												// plays one sound.
												if (usedCount == 0)
												{
													cptDrw |= 2;
													snd_req_sub(19, 1);
												}
												usedCount++;
											}
										}
									}
									// A party-wide unit counts once however many members it
									// healed. Healing 3 members raises usedCount by 3, and it is
									// pulled back to prevCount + 1.
									if (get_item_heal(have_item_list[itemIdx], 0) == 11 && usedCount > prevCount)
									{
										usedCount = prevCount + 1;
									}
									// A pass that changed nothing ends the loop. With no living
									// target it shows 使用できません!, and if nothing was used in any
									// pass it shows すでに最大値です!. Otherwise it stops quietly and
									// keeps the units already applied.
									if (usedCount == prevCount)
									{
										if (!alive)
										{
											useResult = 0;
											dialog("使用できません!");
											break;
										}
										if (usedCount == 0)
										{
											useResult = 0;
											dialogFlg = 3;
											dialog("すでに最大値です!");
											break;
										}
										break;
									}
								}
								// Units applied in earlier passes must still be removed, even
								// after a later pass set useResult to 0.
								if (usedCount != 0)
								{
									useResult = 1;
								}
							}
							else if (itemType == 16)
							{
								if ((scr_hensu[441 + chrNo] & 0x200) != 0)
								{
									scr_hensu[441 + chrNo] &= -513;
									cptDrw |= 2;
									snd_req_sub(19, 1);
									dialogFlg = 2;
									dialog("毒が回復しました");
									usedCount++;
								}
								else
								{
									useResult = 0;
									dialogFlg = 3;
									dialog("使用できません!");
								}
							}
							else if (itemType == 17)
							{
								if ((scr_hensu[441 + chrNo] & 0x400) != 0)
								{
									scr_hensu[441 + chrNo] &= -1025;
									cptDrw |= 2;
									snd_req_sub(19, 1);
									dialogFlg = 2;
									dialog("麻痺が回復しました");
									usedCount++;
								}
								else
								{
									useResult = 0;
									dialogFlg = 3;
									dialog("使用できません!");
								}
							}
							else if (itemType == 15)
							{
								// Type 15 acts when any bit of 0x2600 is set. The mask 16384 then
								// keeps only bit 0x4000, the one type 53 toggles, so every other
								// status bit in the word is cleared as well.
								if ((scr_hensu[441 + chrNo] & 0x2600) != 0)
								{
									scr_hensu[441 + chrNo] &= 16384;
									cptDrw |= 2;
									snd_req_sub(19, 1);
									dialogFlg = 2;
									dialog("状態異常が回復しました");
									usedCount++;
								}
								else
								{
									useResult = 0;
									dialogFlg = 3;
									dialog("使用できません!");
								}
							}
							else if (itemType == 53)
							{
								if (scr_hensu[287 + chrNo] > 0)
								{
									if ((scr_hensu[441 + chrNo] & 0x4000) == 0)
									{
										scr_hensu[441 + chrNo] |= 16384;
										scr_hensu[632 + chrNo] = 160;
										cptDrw |= 2;
										snd_req_sub(19, 1);
										dialogFlg = 2;
										dialog("浮遊状態になりました");
										usedCount++;
									}
									else if (fly_down_chk(btl_narabi_idx_get(chrNo)) != 0)
									{
										scr_hensu[441 + chrNo] &= -16385;
										scr_hensu[632 + chrNo] = 0;
										cptDrw |= 2;
										snd_req_sub(19, 1);
										dialogFlg = 2;
										dialog("地上に降りました");
										usedCount++;
									}
									else
									{
										useResult = 0;
										dialogFlg = 3;
										dialog("効果がありませんでした!");
									}
								}
								else
								{
									useResult = 0;
									dialogFlg = 3;
									dialog("使用できません!");
								}
							}
							else if (itemType == 32)
							{
								scr_hensu[273] = 0;
								scr_hensu[593] = (short)(140 + srnd() % 21);
								snd_req_sub(19, 1);
								scr_hensu[3] = 35;
								scr_hensu[0] = 1;
								map_rewrite_flg = 1;
								mnuFlg = 0;
								scr_hensu[7] = 0;
								sftKeyChg = 0;
								sftKeyChg2 = 0;
								not_flip_cnt = 2;
								usedCount++;
							}
							else if (itemType >= 26 && itemType < 32)
							{
								for (int i = 0; i < useCount; i++)
								{
									if (scr_hensu[287 + chrNo] > 0)
									{
										int gainVal = (int)(srnd() % 3 + 1);
										if (itemType == 26)
										{
											gainVal = (int)(srnd() % 4 + 10);
										}
										if (itemType == 27)
										{
											gainVal = (int)(srnd() % 4 + 5);
										}
										int maxStat = 999;
										if (itemType == 26)
										{
											maxStat = 9999;
										}
										else if (itemType == 27)
										{
											maxStat = 9999;
										}
										int nowStat = get_stat(chrNo, 0 + itemType - 26, 0);
										if (nowStat < maxStat)
										{
											if (nowStat + gainVal > maxStat)
											{
												gainVal = maxStat - nowStat;
											}
											stat_add_set(chrNo, itemType - 26, gainVal, 1);
											statGain += gainVal;
											usedCount++;
										}
										else
										{
											// Reaching the cap or a dead target ends the repeat.
											// An error dialog appears only if no unit was applied,
											// so a partial use-all still reports what it gained.
											if (usedCount == 0)
											{
												useResult = 0;
												dialogFlg = 3;
												dialog("すでに最大値です!");
											}
											break;
										}
									}
									else
									{
										if (usedCount == 0)
										{
											useResult = 0;
											dialogFlg = 3;
											dialog("使用できません!");
										}
										break;
									}
								}
								// The message joins name, が, total and 増加しました. Three STR uses of 2
								// each give STRが6増加しました.
								if (usedCount != 0)
								{
									string[] statNames = new string[]
									{
										"MAXHP",
										"MAXSP",
										"STR",
										"VIT",
										"INT",
										"SPD"
									};
									cptDrw |= 2;
									snd_req_sub(19, 1);
									dialogFlg = 2;
									object[] message = new object[]
									{
										statNames[itemType - 26],
										"が",
										statGain,
										"増加しました"
									};
									dialog(string.Concat(message));
								}
							}
							else if (itemType == 35)
							{
								scr_hensu[3] = 31;
								scr_hensu[0] = 1;
								map_rewrite_flg = 1;
								mnuFlg = 0;
								scr_hensu[7] = 0;
								sftKeyChg = 0;
								sftKeyChg2 = 0;
								not_flip_cnt = 2;
								GC.Collect();
								if (map_escape_tbl[(int)scr_hensu[229]][0] < 0)
								{
									if (scr_hensu[233] == 0)
									{
										scr_hensu[233] = 2;
									}
									useResult = 0;
								}
								item_use_mode = 0;
								if (scr_hensu[233] == 0)
								{
									ply_atr_now_eve = -1;
									usedCount++;
								}
								else
								{
									useResult = 0;
								}
							}
							else if (itemType == 36)
							{
								int openedCount = 0;
								int boxMax = map_item_max_get((int)scr_hensu[229]);
								if (boxMax == 0)
								{
									scr_hensu[272] = 10;
								}
								else
								{
									// The open mask is two shorts joined into 32 bits, with the
									// high word at the odd index. Low 0x0005 and high 0x0001 give
									// 0x00010005, meaning boxes 0, 2 and 16 are open. Only boxes
									// whose tbox_map_idx_tbl entry is this map are counted.
									int openBits = ((int)(scr_hensu[506 + (int)scr_hensu[260] * 2 + 1] << 16 & -65536) | (int)scr_hensu[506 + (int)scr_hensu[260] * 2] & 65535);
									for (int k = 0; k < 32; k++)
									{
										if ((int)tbox_map_idx_tbl[k] == (int)scr_hensu[229] && (openBits & 1 << k) != 0)
										{
											openedCount++;
										}
									}
									if (boxMax - openedCount > 0)
									{
										code_put_work[0] = (short)(boxMax - openedCount);
										scr_hensu[272] = 30;
									}
									else
									{
										scr_hensu[272] = 20;
									}
								}
								dialogFlg = 3;
								int boxState = 0;
								if ((int)scr_hensu[272] == 40)
								{
									useResult = 0;
									dialog("ここでは使えません!");
								}
								else
								{
									// Code 20 maps to state 3 and code 30 to state 4. Code 10
									// leaves state 0 and the "no box here" text. All three states
									// consume one unit.
									if ((int)scr_hensu[272] == 20)
									{
										boxState = 3;
									}
									else if ((int)scr_hensu[272] == 30)
									{
										boxState = 4;
									}
									if (boxState == 0)
									{
										dialog("ここには､宝箱はありません‥");
									}
									else if (boxState == 3)
									{
										dialog("ここの宝箱は全て収集済みです!");
									}
									else if (boxState == 4)
									{
										// The count line is built in diaSubStr, for example
										// 2個あります!, and the dialog call supplies the first half of
										// the message.
										object[] countText = new object[]
										{
											string.Empty,
											(int)code_put_work[0],
											"個あります!"
										};
										diaSubStr = string.Concat(countText);
										dialog("ここには､開けていない宝箱が");
									}
									usedCount++;
								}
							}
							else if (itemType == 37)
							{
								// Type 37 only sets scr_hensu[594] to 150 and consumes one unit.
								scr_hensu[594] = 150;
								dialogFlg = 2;
								dialog("宝箱の位置が分かるようになった!");
								usedCount++;
							}
						}
						else
						{
							useResult = 0;
							dialog("使えません");
						}
					}
					else if (selUse != 0)
					{
						useResult = 0;
					}
					// One removal step runs per counted unit, unless the attribute has 0x20
					// without 0x40, in which case 捨てられません is shown instead. Once the held count
					// reads 0, the countdown that closes target mode is armed.
					if (useResult != 0 || forceUse > 0)
					{
						if ((itemAttr & 32) == 0 || (itemAttr & 64) != 0)
						{
							for (int i = 0; i < usedCount; i++)
							{
								item_chk(have_item_list[itemIdx], 0);
								if (get_have_item_num(have_item_list[itemIdx], 0) == 0)
								{
									use_item_time = 8;
								}
								item_reset(6, 1);
							}
						}
						else
						{
							dialog("捨てられません");
						}
					}
				}
				else
				{
					// Cancel leaves item target mode (mask -129 clears 0x80) and clears every
					// pending-use field so that the list can start a new use.
					snd_req_sub(17, 1);
					use_item_num = -1;
					use_item_chr = -1;
					use_item_time = 0;
					item_use_mode = 0;
					mnuFlg &= -129;
					efe_all_reset(0, 0);
				}
				if (redrawSkip == 0)
				{
					cptDrw |= 2;
				}
			}
		}
		else if ((mnuFlg & 0x100000) != 0)
		{
			if (efe_draw_flg == 0)
			{
				if (map_jump_flg == 1)
				{
					// A tap on the other choice moves selAsk, and a tap on the current one
					// confirms. selAsk 0 is the choice that starts the jump.
					touch_sel = TouchYesNo(0);
					if (touch_sel != -1)
					{
						if (touch_sel != (int)selAsk)
						{
							snd_req_sub(16, 1);
							selAsk = (sbyte)touch_sel;
						}
						else
						{
							snd_req_sub(17, 1);
							if (selAsk == 0)
							{
								map_jump_flg++;
								sftKeyChg = 0;
								sftKeyChg2 = 0;
								efe_set(14, 10, 0, 0, 0);
								// From the item menu the cost goes through item_chk for item 359.
								// From anywhere else Update_Counter(599, 1) is called instead.
								// Both target-mode bits are then cleared.
								if ((mnuFlg & 16) != 0 && selMnu == 0)
								{
									item_chk(359, 0);
								}
								else
								{
									Update_Counter(599, 1);
								}
								mnuFlg &= -8321;
								item_use_mode = 0;
							}
							else
							{
								map_jump_flg--;
							}
							KeyPad.KeyPad.SetTouchUpWait();
						}
					}
					if ((joyTrg & 0x100020) != 0)
					{
						snd_req_sub(17, 1);
						if (selAsk == 0)
						{
							map_jump_flg++;
							sftKeyChg = 0;
							sftKeyChg2 = 0;
							efe_set(14, 10, 0, 0, 0);
							if ((mnuFlg & 16) != 0 && selMnu == 0)
							{
								item_chk(359, 0);
							}
							else
							{
								Update_Counter(599, 1);
							}
							mnuFlg &= -8321;
							item_use_mode = 0;
						}
						else
						{
							map_jump_flg--;
							// After a "no", the 0x100020 bits are removed from joyTrg (mask
							// -1048609), so the press is not acted on again later.
							joyTrg &= -1048609;
						}
					}
					else if ((joyTrg & 0x20004) != 0 || (joyTrg & 0x80100) != 0)
					{
						snd_req_sub(16, 1);
						selAsk = (sbyte)((selAsk + 1) % 2);
					}
				}
				// Bits 0x200000 or 0x800000 step map_jump_flg back one level, which closes the
				// prompt from level 1.
				if ((joyTrg & 0x200000) != 0 || (joyTrg & 0x800000) != 0)
				{
					if (map_jump_flg > 0)
					{
						snd_req_sub(17, 1);
						map_jump_flg--;
						KeyPad.KeyPad.SetTouchUpWait();
					}
				}
			}
			else
			{
				disp_efe_ctrl();
				if ((efe_draw_flg & 128) != 0)
				{
					// The warp target comes from the jump tables, indexed by the chosen item id.
					// Coordinates are tiles times 20: a row (12, 7, 2) gives worpPosX 240,
					// worpPosY 140 and facing 2. The map number is id + 1 and worpMap is (id + 1)
					// << 2, so id 3 gives 16.
					map_jump_flg = 0;
					image_delete(1);
					image_delete(36);
					GC.Collect();
					sleep(-1);
					if ((int)scr_hensu[83] == 2)
					{
						scr_hensu[83] = 0;
					}
					sync_time = 55;
					gamPha = 11;
					worpPosX = (short)(map_jump_pos_tbl[(int)have_item_list[itemIdx]][0] * 20);
					worpPosY = (short)(map_jump_pos_tbl[(int)have_item_list[itemIdx]][1] * 20);
					worpMuki = (byte)map_jump_pos_tbl[(int)have_item_list[itemIdx]][2];
					worpMap = (short)((int)(have_item_list[itemIdx] + 1) << 2);
					scr_hensu[260] = (short)(have_item_list[itemIdx] + 1);
					scr_hensu[229] = (short)(have_item_list[itemIdx] + 1);
					worpFlg = 2;
					scr_hensu[6] = 6;
					map_rewrite_flg = 1;
					map_reload_flg = 1;
					efe_set(13, 10, 0, 0, 0);
					map_effect_mode = 2;
					// When either airship flag is active, the airship is moved to the matching
					// air_ship_jump_pos_tbl entry. The same ×20 scaling applies, and it is copied
					// to both gchr slots and to scr_hensu[93]/[94].
					if (scr_flg[58] != 0 || scr_flg[37] == 1)
					{
						air_ship_addy = 0;
						air_ship_ofy = 0;
						scr_flg[40] = 3;
						scr_flg[58] = 1;
						scr_hensu[93] = (gchr_x[1] = (gchr_x[0] = (short)(air_ship_jump_pos_tbl[(int)have_item_list[itemIdx]][0] * 20)));
						scr_hensu[94] = (gchr_y[1] = (gchr_y[0] = (short)(air_ship_jump_pos_tbl[(int)have_item_list[itemIdx]][1] * 20)));
					}
					scr_flg[37] = 0;
					scr_flg[65] = 0;
				}
				else
				{
					reset_clip();
					efe_draw();
				}
			}
		}
		else if ((mnuFlg & 0x2000) != 0)
		{
			// This is the same close-on-countdown behaviour as item mode, armed when the caster
			// cannot afford another cast.
			if (use_item_time != 0)
			{
				if (use_item_time > 0)
				{
					use_item_time--;
					if (use_item_time == 0)
					{
						mnuFlg &= -8321;
						use_item_chr = -1;
						item_use_mode = 0;
						efe_all_reset(0, 0);
					}
				}
			}
			else
			{
				touch_sel = -1;
				touch_sel = Touch(player_num_get(), 1, SCREEN_OFS_X + 147, 163, 658, 100, 0, 104, 0, 0);
				// The confirm sound plays for any tap or press here, including a tap that only
				// moves the cursor.
				if (touch_sel != -1 || (joyTrg & 0x300020) != 0)
				{
					snd_req_sub(17, 1);
					// A cast happens on the pad confirm bits, a tap on the current slot, or any
					// tap in modes 6 and 2, where no member choice exists.
					if ((joyTrg & 0x100020) != 0 || (touch_sel != -1 && (selUse == touch_sel || item_use_mode == 6 || item_use_mode == 2)))
					{
						int spCost = 0;
						int skillNo = (int)have_item_list[itemIdx];
						int skillType = skill_data_tbl[skillNo][2];
						int skillEffect = skill_data_tbl[skillNo][8];
						// The SP cost is looked up with the caster's battle order index. The heal
						// amount comes from heel_hp_damage_get using the sum of the caster's
						// values at 315, 355 and 437.
						spCost = ace_shouhi_sp_get(btl_narabi_idx_get((int)use_item_chr), (int)skill_data_tbl[skillNo][0], skillNo);
						int healVal = heel_hp_damage_get(scr_hensu[315 + (int)use_item_chr] + scr_hensu[355 + (int)use_item_chr] + scr_hensu[437 + (int)use_item_chr], skillNo);
						if (IApplication.DebugMode())
						{
							object[] logText = new object[]
							{
								"chr=",
								use_item_chr,
								" addhp=",
								healVal
							};
							Log.debug(string.Concat(logText));
						}
						int startIdx;
						int endIdx;
						// Targets depend on the skill. Type 9 with column 3 at 0 hits only the
						// selected slot, type 9 otherwise hits slots 0 to player_max − 1, and
						// every other type hits slot 0 alone.
						if (skillType == 9)
						{
							if (skill_data_tbl[skillNo][3] == 0)
							{
								startIdx = (int)selUse;
								endIdx = startIdx + 1;
							}
							else
							{
								startIdx = 0;
								endIdx = (int)player_max;
							}
						}
						else
						{
							startIdx = 0;
							endIdx = 1;
						}
						int hitCount = 0;
						int chrNo = 0;
						for (int j = startIdx; j < endIdx; j++)
						{
							chrNo = (int)scr_hensu[(int)(262 + j)];
							// Effects 16 and 132 repeat the status logic of item types 15 and 53.
							// Any other effect heals living targets up to base plus bonuses,
							// capped at 9999, so a computed cap of 10200 becomes 9999.
							if (skillEffect == 16)
							{
								if ((scr_hensu[441 + chrNo] & 0x2600) != 0)
								{
									scr_hensu[441 + chrNo] &= 16384;
									hitCount++;
								}
							}
							else if (skillEffect == 132)
							{
								if ((scr_hensu[441 + chrNo] & 0x4000) == 0)
								{
									scr_hensu[441 + chrNo] |= 16384;
									scr_hensu[632 + chrNo] = 160;
									hitCount++;
								}
								else if (fly_down_chk(btl_narabi_idx_get(chrNo)) != 0)
								{
									scr_hensu[441 + chrNo] &= -16385;
									scr_hensu[632 + chrNo] = 0;
									hitCount++;
								}
							}
							else if (scr_hensu[287 + chrNo] > 0)
							{
								int maxHp = (int)(scr_hensu[291 + chrNo] + scr_hensu[335 + chrNo] + scr_hensu[274 + chrNo]);
								if (maxHp > 9999)
								{
									maxHp = 9999;
								}
								if (scr_hensu[287 + chrNo] < maxHp)
								{
									scr_hensu[287 + chrNo] += (short)healVal;
									if (scr_hensu[287 + chrNo] > maxHp)
									{
										scr_hensu[287 + chrNo] = (short)maxHp;
									}
									hitCount++;
								}
							}
						}
						cptDrw |= 2;
						// SP is deducted once per cast, however many targets changed. With cost 8,
						// SP 20 becomes 12 and casting may continue. SP 15 becomes 7, which is
						// below the cost, so the countdown starts and the mode closes.
						if (hitCount != 0)
						{
							snd_req_sub(19, 1);
							Update_Counter(599, 1);
							if (skillEffect == 16)
							{
								dialog("状態異常が回復しました");
							}
							else if (skillEffect == 132)
							{
								dialog("浮遊状態が変化しました");
							}
							scr_hensu[295 + scr_hensu[(int)show_chr + 262]] -= (short)spCost;
							if (scr_hensu[295 + scr_hensu[(int)show_chr + 262]] < (short)spCost)
							{
								use_item_time = 8;
							}
						}
						else if (skillEffect == 132 || skillEffect == 16)
						{
							dialog("使用できません!");
						}
						else
						{
							dialog("すでに最大値です!");
						}
					}
					else if ((int)selUse != touch_sel && touch_sel >= 0 && touch_sel < player_num_get())
					{
						snd_req_sub(16, 1);
						selUse = (sbyte)touch_sel;
					}
					// Back leaves skill target mode (mask -8193) and returns to the character
					// picker rather than the skill list.
					if ((joyTrg & 0x200000) != 0 || (joyTrg & 0x800000) != 0)
					{
						mnuFlg &= -8193;
						show_chr_sel = 1;
						item_use_mode = 0;
						efe_all_reset(0, 0);
					}
					cptDrw |= 2;
				}
				else if ((joyTrg & 0xA0104) != 0 && item_use_mode != 6 && item_use_mode != 2)
				{
					selUse = sel_ctrl();
				}
			}
		}
		else if ((mnuFlg & 0x80000) != 0)
		{
			touch_sel = -1;
			if (selAsk == 2)
			{
				touch_sel = TouchScreen();
			}
			else
			{
				touch_sel = TouchYesNo(0);
			}
			if (touch_sel != -1 || (joyTrg & 0x300020) != 0)
			{
				snd_req_sub(17, 1);
				if ((touch_sel != -1 && (selOdr == touch_sel || selAsk == 2)) || (joyTrg & 0x100020) != 0)
				{
					if (selAsk == 1)
					{
						int chrNo;
						// For the whole party, each member's list is built and saikyou_soubi_set
						// is run on it. The list is then rebuilt for the shown character so that
						// the display matches that character again.
						if (selOdr != 0)
						{
							int j = 0;
							while (j < player_num_get())
							{
								chrNo = (int)scr_hensu[262 + j];
								soubi_list_set_sub(chrNo, (int)selEqu);
								saikyou_soubi_set(chrNo);
								j++;
							}
							soubi_list_set((int)scr_hensu[(int)show_chr + 262], (int)selEqu);
						}
						else
						{
							chrNo = (int)scr_hensu[(int)show_chr + 262];
							soubi_list_set(chrNo, (int)selEqu);
							saikyou_soubi_set(chrNo);
							soubi_list_set(chrNo, (int)selEqu);
						}
						selAsk = 2;
					}
					else if (selAsk == 2)
					{
						sel_ctrl_init(0, (int)selEqu, 4);
						snd_req_sub(17, 1);
						// Mask -524289 clears 0x80000. The equipment cursor is restored to selEqu
						// over 4 slots and the list position is reset.
						mnuFlg &= -524289;
						selAsk = 0;
						selOdr = 0;
						sftKeyChg2 = 21;
						itemIdx = 0;
						itemIdxSta = 0;
						item_use_mode = 0;
					}
					cptDrw |= 2;
				}
				else if ((joyTrg & 0x200000) != 0 || (joyTrg & 0x800000) != 0)
				{
					// Cancel restores the second soft-key label text 最強 along with the slot
					// cursor.
					mnuFlg &= -524289;
					sftKeyChg2 = 21;
					setSoftLabel(SOFT_KEY_2, "最強");
					sel_ctrl_init(0, (int)selEqu, 4);
					cptDrw |= 2;
				}
				else
				{
					snd_req_sub(16, 1);
					selOdr = (sbyte)touch_sel;
				}
			}
			else if (selAsk == 0)
			{
				selUse = sel_ctrl();
			}
			else if ((joyTrg & 0xA0104) != 0 && selAsk == 1)
			{
				snd_req_sub(16, 1);
				// The pad toggles selOdr between 0 and 1 with & 1, for example 1 + 1 = 2 & 1 = 0.
				selOdr = (sbyte)(selOdr + 1 & 1);
			}
		}
		else if ((mnuFlg & 256) != 0)
		{
			if (selOdr == 2)
			{
				if (TouchScreen() != -1 || (joyTrg & 0x100020) != 0)
				{
					snd_req_sub(17, 1);
					mnuFlg &= -257;
					sftKeyChg = 3;
					sftKeyChg2 = 15;
					selOdr = 0;
					item_chg_flg = 0;
					item_chg_sel = -1;
					sftKeyChg2 = 14;
				}
			}
			else
			{
				touch_sel = -1;
				touch_sel = TouchYesNo(0);
				if (touch_sel != -1 || (joyTrg & 0x100020) != 0)
				{
					if ((touch_sel != -1 && selOdr == touch_sel) || (joyTrg & 0x100020) != 0)
					{
						snd_req_sub(17, 1);
						if (selOdr == 0)
						{
							// The list length and cursor are zeroed before the rebuild so that
							// nothing indexes past the new list.
							have_item_list_max = 0;
							itemIdxSta = 0;
							itemIdx = 0;
							if (selMnu == 0)
							{
								have_item_list_init();
								item_list_make(0);
							}
							else
							{
								int chrNo = (int)scr_hensu[(int)show_chr + 262];
								have_skill_list_init(chrNo);
								use_skill_list_set(chrNo, 2);
							}
							sftKeyChg = 0;
							selOdr = 2;
						}
						else
						{
							mnuFlg &= -257;
							sftKeyChg2 = 15;
						}
					}
					else
					{
						snd_req_sub(16, 1);
						selOdr = (sbyte)touch_sel;
					}
				}
				else if ((joyTrg & 0x200000) != 0 || (joyTrg & 0x800000) != 0)
				{
					snd_req_sub(17, 1);
					mnuFlg &= -257;
					sftKeyChg2 = 15;
				}
				else if ((joyTrg & 0xA0104) != 0)
				{
					selOdr = sel_ctrl();
				}
			}
		}
		else if ((mnuFlg & 16) != 0)
		{
			cptDrw |= 2;
			// Back unwinds only the innermost open layer, in this order: flag 0x40, skill list,
			// omakase level, equipment list, swap mode, sub menu, item list, quest list. Only when
			// none is open does it close the submenu itself.
			if (((joyTrg & 0x200000) != 0 || (joyTrg & 0x800000) != 0) && selMnu != 3)
			{
				if (omakase_menu_flg == 0 || (int)omakase_menu_flg < 3)
				{
					snd_req_sub(17, 1);
				}
				if ((mnuFlg & 64) != 0)
				{
					mnuFlg &= -65;
					if (gamPha == 34)
					{
						battle_flg = true;
					}
				}
				else if (show_skill_flg > 0)
				{
					if (selOdr != 0)
					{
						selOdr = 0;
					}
					else
					{
						itemIdx = 0;
						itemIdxSta = 0;
						show_skill_flg--;
					}
				}
				else if (omakase_menu_flg != 0)
				{
					if ((int)omakase_menu_flg < 3)
					{
						omakase_menu_flg--;
						if (omakase_menu_flg == 0 && show_equ_sel == 0)
						{
							sftKeyChg2 = 26;
						}
					}
				}
				else if (show_equ_sel != 0)
				{
					// In the equipment menu, depth 2 (the selOdr picker) drops two levels straight
					// back to slot selection.
					if (selMnu == 2 && show_equ_sel == 2)
					{
						show_equ_sel--;
					}
					show_equ_sel--;
					if (show_equ_sel == 0)
					{
						itemIdx = 0;
						itemIdxSta = 0;
						if (selMnu == 2)
						{
							sftKeyChg2 = 21;
						}
						else
						{
							sftKeyChg2 = 14;
						}
					}
				}
				else if (item_chg_flg > 0)
				{
					// Swap mode has levels 2 (one entry picked) and 1 (choosing). Back from 2
					// forgets the pick, and back from 1 leaves swap mode.
					item_chg_flg--;
					if (item_chg_flg == 1)
					{
						item_chg_sel = -1;
						sftKeyChg2 = 15;
					}
					else if (item_chg_flg == 0)
					{
						sftKeyChg2 = 14;
					}
				}
				else if (sub_menu_flg != 0)
				{
					if (selCurPos < 0)
					{
						sub_menu_flg = 0;
						sftKeyChg2 = 29;
					}
					else
					{
						selPos = selCurPos;
						selCurPos = -1;
					}
				}
				else if (show_item_sel != 0)
				{
					show_item_sel = 0;
					itemIdx = (itemIdxSta = 0);
					sftKeyChg2 = 0;
				}
				else if (show_quest_sel != 0)
				{
					show_quest_sel = 0;
					sftKeyChg2 = 0;
				}
				else if (show_skill_flg == 0 && selCurPos < 0)
				{
					// Mask -17 clears 0x10. Menu 5 frees the portrait images it loaded on entry.
					// Menus 0, 6 and 9 restore selMnu from selSys, which was saved when menu 9 was
					// opened directly.
					mnuFlg &= -17;
					map_rewrite_flg = 1;
					sftKeyChg2 = 0;
					if (selMnu == 5)
					{
						image_delete(19);
						image_delete(20);
						image_ptn[1] = (byte)(30 + (int)scr_hensu[262]);
						sel_ctrl_sub_init(2, (int)selMnu, 8, 4, 1);
						sftKeyChg = 3;
						sftKeyChg2 = 44;
					}
					else if (selMnu != 7)
					{
						if (selMnu == 0 || selMnu == 6 || selMnu == 9)
						{
							selMnu = selSys;
							sel_ctrl_sub_init(2, (int)selMnu, 8, 4, 1);
							sftKeyChg = 3;
							sftKeyChg2 = 44;
							if (selMnu == 0)
							{
								item_list_make(-1);
								// Every item left in the list gets its bit, id + 1, set in the bit
								// field starting at scr_hensu[692]. The equipment menu sets the
								// same bit for an item that is taken off.
								for (int j = 0; j < have_item_list_max; j++)
								{
									if (sint_bit_get(scr_hensu, 692, 20, have_item_list[j] + 1) == 0)
									{
										sint_bit_set(ref scr_hensu, 692, 20, have_item_list[j] + 1, 1);
									}
								}
							}
						}
						else if (selMnu == 2 || selMnu == 1 || selMnu == 4)
						{
							show_chr_sel = 1;
							sel_ctrl_init(0, (int)show_chr, (int)player_max);
						}
					}
				}
				else if (selCurPos >= 0)
				{
					// A pending formation pick is dropped, and the cursor returns to the picked
					// slot and its stored sub-position.
					selPos = selCurPos;
					selSubPos = scr_hensu[479 + scr_hensu[262 + (int)selPos]];
					selCurPos = -1;
				}
			}
			else
			{
				if (selMnu == 0)
				{
					if ((mnuFlg & 128) == 0)
					{
						if (show_item_sel == 0)
						{
							// The three item tabs map to item_list_make groups 0, 1 and 4, so tab
							// 2 builds group 4.
							int[] grpTbl = new int[]
							{
								0,
								1,
								4
							};
							touch_sel = Touch(3, 3, (SCREEN_WIDTH - 854) / 2 + 172, 80, 115, 115, 200, 0, 0, 0);
							if (touch_sel != -1)
							{
								// A tap on the active tab opens its list if it has entries, and a
								// tap on another tab switches tabs and rebuilds the list. Tab
								// switching is blocked while bit 0x100000 is set.
								if (touch_sel == (int)selGrp)
								{
									if (have_item_list_max > 0)
									{
										snd_req_sub(17, 1);
										show_item_sel = 1;
										if (selGrp == 0)
										{
											sftKeyChg2 = 14;
										}
										sftKeyChg2 = 0;
									}
								}
								else if ((mnuFlg & 1048576) == 0)
								{
									selGrp = (sbyte)touch_sel;
									item_list_make(grpTbl[(int)selGrp]);
									itemIdx = 0;
									itemIdxSta = 0;
									snd_req_sub(16, 1);
								}
							}
							else if ((joyTrg & 0x100020) != 0)
							{
								if (have_item_list_max > 0)
								{
									snd_req_sub(17, 1);
									show_item_sel = 1;
									if (selGrp == 0)
									{
										sftKeyChg2 = 14;
									}
									sftKeyChg2 = 0;
								}
							}
							else if ((joyCnt & 327760) != 0 && (mnuFlg & 1048576) == 0)
							{
								// One bit group steps the tab back and the other steps it forward,
								// wrapping within 0 to 2.
								if ((joyCnt & 65552) != 0)
								{
									selGrp--;
									if (selGrp < 0)
									{
										selGrp = 2;
									}
								}
								else
								{
									selGrp++;
									if ((int)selGrp >= 3)
									{
										selGrp = 0;
									}
								}
								item_list_make(grpTbl[(int)selGrp]);
								itemIdx = 0;
								itemIdxSta = 0;
								snd_req_sub(16, 1);
							}
						}
						else if (item_chg_flg == 0)
						{
							// Bit 0x400000 enters swap mode only on tab 0 with a nonempty list.
							// Otherwise the scroll handler runs.
							if ((joyTrg & 0x400000) != 0)
							{
								if ((mnuFlg & 1048576) == 0 && selGrp == 0 && have_item_list_max > 0 && selGrp == 0)
								{
									snd_req_sub(17, 1);
									item_chg_flg = 1;
									item_chg_sel = -1;
									sftKeyChg2 = 15;
								}
							}
							else
							{
								sbar_key_chk(ref itemIdxSta, 2, 8, (int)have_item_list_max, true, 81);
							}
							bool confirm = false;
							touch_sel = -1;
							// The first tap moves itemIdx and a second tap on the same entry
							// confirms, the same as the pad confirm bits.
							touch_sel = Touch(8, 2, SCREEN_OFS_X + 106, 212, 368, 60, 380, 81, (int)itemIdxSta, (int)have_item_list_max);
							if (touch_sel != -1)
							{
								if ((int)itemIdx == touch_sel)
								{
									confirm = true;
								}
								else
								{
									itemIdx = (sbyte)touch_sel;
								}
							}
							else if ((joyTrg & 0x100020) != 0)
							{
								confirm = true;
							}
							else
							{
								item_csr_ctrl(8, (int)have_item_list_max, 2);
							}
							// Use requires an item id below 50, the usable bit 0x10, and a nonzero
							// held counter. The counter index is 560 + id for ids below 190, so id
							// 30 reads scr_flg[590].
							if (confirm && have_item_list_max > 0 && (int)have_item_list[itemIdx] < 50)
							{
								int flagBase;
								int flagIdx;
								if ((int)have_item_list[itemIdx] < 190)
								{
									flagBase = 560;
									flagIdx = (int)have_item_list[itemIdx];
								}
								else
								{
									flagBase = 500;
									flagIdx = (int)(have_item_list[itemIdx] - 190);
								}
								if (scr_flg[flagBase + flagIdx] != 0 && (item_dat_tbl[(int)have_item_list[itemIdx]][0] & 16) != 0)
								{
									snd_req_sub(17, 1);
									sftKeyChg2 = 0;
									// Some item kinds need no member choice: types 32, 35, 36, 37
									// and 60, and heal kind 11. They open mode 2 with a one-entry
									// selector. Type 38 opens the world map instead, and every
									// other item opens mode 1 over player_max slots.
									if ((int)item_dat_tbl[(int)have_item_list[itemIdx]][2] == 32 || (int)item_dat_tbl[(int)have_item_list[itemIdx]][2] == 35 || (int)item_dat_tbl[(int)have_item_list[itemIdx]][2] == 36 || (int)item_dat_tbl[(int)have_item_list[itemIdx]][2] == 37 || get_item_heal(have_item_list[itemIdx], 0) == 11 || (int)item_dat_tbl[(int)have_item_list[itemIdx]][2] == 32 || (int)item_dat_tbl[(int)have_item_list[itemIdx]][2] == 60)
									{
										item_use_mode = 2;
										sel_ctrl_init(0, (int)selUse, 1);
										mnuFlg |= 128;
										sftKeyChg2 = 25;
									}
									else if ((int)item_dat_tbl[(int)have_item_list[itemIdx]][2] == 38)
									{
										if (btl_tereport_chk(0) != 0)
										{
											// The list position is saved before the world map
											// opens, so that it can be put back when the map
											// closes.
											itemIdxKeep = (int)itemIdx;
											itemIdxStaKeep = (int)itemIdxSta;
											sftKeyChg2 = 0;
											world_map_show_init();
											mnuFlg |= 1048576;
										}
										else
										{
											sftKeyChg = 0;
											sftKeyChg2 = 0;
											dialog("使用出来ませんでした｡");
										}
									}
									else
									{
										item_use_mode = 1;
										sel_ctrl_init(0, (int)selUse, (int)player_max);
										mnuFlg |= 128;
										sftKeyChg2 = 25;
									}
									use_item_num = (short)have_item_list[itemIdx];
									last_cur_col = cur_col;
								}
							}
						}
						else
						{
							// At level 1, bit 0x400000 opens the list prompt (0x100) with selOdr 1
							// preselected.
							if (item_chg_flg == 1 && (joyTrg & 0x400000) != 0)
							{
								snd_req_sub(17, 1);
								sftKeyChg2 = 0;
								mnuFlg |= 256;
								selOdr = 1;
								sel_ctrl_init(0, (int)selOdr, 2);
							}
							touch_sel = -1;
							touch_sel = Touch(8, 2, SCREEN_OFS_X + 106, 212, 368, 60, 380, 81, (int)itemIdxSta, (int)have_item_list_max);
							// The first pick stores item_chg_sel and goes to level 2. The second
							// exchanges the two entries in the list stored from 753 and returns to
							// level 1. Picking 3 then 7 swaps entries 3 and 7.
							if (touch_sel != -1)
							{
								itemIdx = (sbyte)touch_sel;
								snd_req_sub(17, 1);
								item_chg_flg++;
								if (item_chg_flg == 2)
								{
									item_chg_sel = (short)itemIdx;
									sftKeyChg2 = 0;
								}
								else
								{
									have_item_list_chg(753, (int)item_chg_sel, (int)itemIdx);
									item_chg_flg = 1;
									item_chg_sel = -1;
									sftKeyChg2 = 15;
								}
							}
							else if ((joyTrg & 0x100020) != 0)
							{
								snd_req_sub(17, 1);
								item_chg_flg++;
								if (item_chg_flg == 2)
								{
									item_chg_sel = (short)itemIdx;
									sftKeyChg2 = 0;
								}
								else
								{
									have_item_list_chg(753, (int)item_chg_sel, (int)itemIdx);
									item_chg_flg = 1;
									item_chg_sel = -1;
									sftKeyChg2 = 15;
								}
							}
							else
							{
								item_csr_ctrl(8, (int)have_item_list_max, 2);
								sbar_key_chk(ref itemIdxSta, 2, 8, (int)have_item_list_max, true, 81);
							}
						}
					}
				}
				else if (selMnu == 4)
				{
					if (scr_hensu[239] != 1)
					{
						if (show_skill_flg == 0)
						{
							// The portraits are centred by shifting 68 pixels per empty slot out
							// of four. Two members give a shift of (4 − 2) × 68 = 136.
							int offsetX = (4 - player_num_get()) * 68;
							touch_sel = -1;
							touch_sel = Touch(player_num_get(), player_num_get(), SCREEN_OFS_X + 215 + offsetX, 85, 108, 108, 136, 0, 0, 0);
							if (touch_sel != -1)
							{
								if ((int)show_chr != touch_sel)
								{
									snd_req_sub(16, 1);
									show_chr = (sbyte)touch_sel;
									selPos = 0;
								}
							}
							else if (item_chg_flg == 0 && (joyCnt & 327760) != 0 && player_num_get() > 1)
							{
								snd_req_sub(16, 1);
								if ((joyCnt & 65552) != 0)
								{
									show_chr--;
									if (show_chr < 0)
									{
										show_chr = (sbyte)(player_num_get() - 1);
									}
								}
								else
								{
									show_chr += 1;
									if ((int)show_chr >= player_num_get())
									{
										show_chr = 0;
									}
								}
								selPos = 0;
							}
							// The pad confirm bits or a tap in the button area open the shown
							// character's skill list, and the list counters are reset first.
							if ((joyTrg & 0x100020) != 0 || KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 297, 547, 368, 60, -1))
							{
								snd_req_sub(17, 1);
								show_skill_flg = 1;
								itemIdx = 0;
								itemIdxSta = 0;
								selGrp = 0;
								selOdr = 0;
								have_item_list_max = 0;
								use_skill_list_set((int)scr_hensu[262 + (int)show_chr], 0);
							}
						}
						else if ((int)show_skill_flg >= 1)
						{
							// The list accepts touch only when it has entries. A tap here only
							// moves itemIdx.
							if (have_item_list_max > 0)
							{
								sbar_key_chk(ref itemIdxSta, 2, 8, (int)have_item_list_max, true, 80);
								touch_sel = -1;
								touch_sel = Touch(8, 2, SCREEN_OFS_X + 106, 212, 368, 60, 380, 80, (int)itemIdxSta, (int)have_item_list_max);
								if (touch_sel != -1)
								{
									snd_req_sub(16, 1);
									itemIdx = (sbyte)touch_sel;
								}
							}
							item_csr_ctrl(8, (int)have_item_list_max, 2);
						}
					}
				}
				else if (selMnu == 1)
				{
					if (item_chg_flg == 0)
					{
						// Bit 0x400000 enters swap mode for the skill list when it is not empty.
						if ((joyTrg & 0x400000) != 0 && have_item_list_max > 0)
						{
							snd_req_sub(17, 1);
							item_chg_flg = 1;
							item_chg_sel = -1;
							sftKeyChg2 = 15;
						}
						if (have_item_list_max > 0)
						{
							touch_sel = -1;
							touch_sel = Touch(8, 2, SCREEN_OFS_X + 106, 212, 368, 60, 380, 81, (int)itemIdxSta, (int)have_item_list_max);
							if (touch_sel != -1 || (joyTrg & 0x100020) != 0)
							{
								if (touch_sel != -1 && (int)itemIdx != touch_sel)
								{
									snd_req_sub(16, 1);
									itemIdx = (sbyte)touch_sel;
								}
								else if (skill_use_chk((int)scr_hensu[262 + (int)show_chr], (int)have_item_list[itemIdx], (int)scr_hensu[295 + scr_hensu[262 + (int)show_chr]], 0) == 0)
								{
									snd_req_sub(17, 1);
									if ((int)skill_data_tbl[(int)have_item_list[itemIdx]][2] == 9)
									{
										if ((int)skill_data_tbl[(int)have_item_list[itemIdx]][3] == 0)
										{
											item_use_mode = 5;
										}
										else
										{
											item_use_mode = 6;
										}
									}
									else
									{
										item_use_mode = 6;
									}
									use_item_num = (short)have_item_list[itemIdx];
									use_item_chr = scr_hensu[262 + (int)show_chr];
									// Setting 0x2000 hands control to skill target mode on the
									// next call, with the caster stored in use_item_chr.
									mnuFlg |= 8192;
									sftKeyChg2 = 0;
									show_chr_sel = 0;
									sel_ctrl_init(0, (int)selUse, (int)player_max);
									not_flip_cnt = 1;
									KeyPad.KeyPad.SetTouchUpWait();
								}
							}
							else
							{
								item_csr_ctrl(8, (int)have_item_list_max, 2);
							}
							sbar_key_chk(ref itemIdxSta, 2, 8, (int)have_item_list_max, true, 81);
						}
					}
					else
					{
						if (item_chg_flg == 1 && (joyTrg & 0x400000) != 0)
						{
							snd_req_sub(17, 1);
							sftKeyChg2 = 0;
							mnuFlg |= 256;
							selOdr = 1;
							sel_ctrl_init(0, (int)selOdr, 2);
						}
						touch_sel = -1;
						touch_sel = Touch(8, 2, SCREEN_OFS_X + 106, 212, 368, 60, 380, 81, (int)itemIdxSta, (int)have_item_list_max);
						if (touch_sel != -1 || (joyTrg & 0x100020) != 0)
						{
							if (touch_sel != -1)
							{
								itemIdx = (sbyte)touch_sel;
							}
							snd_req_sub(17, 1);
							item_chg_flg++;
							if (item_chg_flg == 2)
							{
								item_chg_sel = (short)itemIdx;
								sftKeyChg2 = 0;
							}
							else
							{
								// Each character's skill list is stored at 977 + chrNo × 100, so
								// character 2 swaps inside the block starting at 1177.
								have_item_list_chg(977 + scr_hensu[262 + (int)show_chr] * 100, (int)item_chg_sel, (int)itemIdx);
								item_chg_flg = 1;
								item_chg_sel = -1;
								sftKeyChg2 = 15;
							}
						}
						else
						{
							item_csr_ctrl(8, (int)have_item_list_max, 2);
						}
						sbar_key_chk(ref itemIdxSta, 2, 8, (int)have_item_list_max, true, 81);
					}
				}
				else if (selMnu == 3)
				{
					kakin_chk_ctrl();
				}
				else if (selMnu == 2)
				{
					if (show_equ_sel == 0)
					{
						if ((mnuFlg & 524288) == 0)
						{
							int offsetX = (4 - player_num_get()) * 68;
							touch_sel = -1;
							touch_sel = Touch(player_num_get(), player_num_get(), SCREEN_OFS_X + 215 + offsetX, 85, 108, 108, 136, 0, 0, 0);
							// Switching character rebuilds the slot list for the new character and
							// puts the slot cursor back to 0.
							if (touch_sel != -1 && (int)show_chr != touch_sel)
							{
								snd_req_sub(16, 1);
								show_chr = (sbyte)touch_sel;
								soubi_list_set((int)scr_hensu[262 + (int)show_chr], (int)selEqu);
								selEqu = 0;
							}
							touch_sel = -1;
							touch_sel = Touch(4, 1, SCREEN_OFS_X + 460, 212, 368, 60, 0, 81, 0, 0);
							if (touch_sel != -1 || (joyTrg & 0x100020) != 0)
							{
								// touch_sel is -1 here only on the pad confirm bits. Confirm, or a
								// tap on the current slot, opens that slot's item list if it has
								// entries.
								if ((touch_sel != -1 && (int)selEqu == touch_sel) || touch_sel == -1)
								{
									soubi_list_set((int)scr_hensu[262 + (int)show_chr], (int)selEqu);
									if (have_item_list_max > 0)
									{
										snd_req_sub(17, 1);
										show_equ_sel = 1;
										itemIdx = 0;
										itemIdxSta = 0;
										sftKeyChg2 = 0;
									}
									else
									{
										dialogFlg = 3;
										dialog("アイテムを持っていません");
									}
								}
								else
								{
									snd_req_sub(16, 1);
									selEqu = (sbyte)touch_sel;
								}
							}
							else if ((joyTrg & 0x400000) != 0)
							{
								snd_req_sub(17, 1);
								selAsk = 1;
								selOdr = 1;
								sftKeyChg2 = 0;
								mnuFlg |= 524288;
							}
							else if ((joyCnt & 131076) != 0 || (joyCnt & 524544) != 0)
							{
								selEqu = sel_ctrl();
								soubi_list_set((int)scr_hensu[262 + (int)show_chr], (int)selEqu);
								sftKeyChg2 = 21;
							}
							else if (player_num_get() > 1)
							{
								if ((joyCnt & 65552) != 0)
								{
									snd_req_sub(16, 1);
									if (show_chr > 0)
									{
										show_chr--;
									}
									else
									{
										show_chr = (sbyte)(player_num_get() - 1);
									}
								}
								else if ((joyCnt & 262208) != 0)
								{
									snd_req_sub(16, 1);
									if ((int)show_chr < player_num_get() - 1)
									{
										show_chr += 1;
									}
									else
									{
										show_chr = 0;
									}
								}
							}
						}
					}
					else if (show_equ_sel == 1)
					{
						sbar_key_chk(ref itemIdxSta, 1, 4, (int)have_item_list_max, true, 81);
						touch_sel = -1;
						touch_sel = Touch(4, 1, SCREEN_OFS_X + 420, 211, 418, 60, 0, 81, (int)itemIdxSta, (int)have_item_list_max);
						if (touch_sel != -1 || (joyTrg & 0x100020) != 0)
						{
							if (touch_sel == -1 || (touch_sel != -1 && (int)itemIdx == touch_sel))
							{
								if ((int)have_item_list[itemIdx] == 9999 || (int)selEqu < 2 || (int)item_dat_tbl[(int)have_item_list[itemIdx]][2] != 0 || ace_soubi_chk((int)show_chr, (int)have_item_list[itemIdx]) == 0)
								{
									// The id equipped before is read from scr_hensu at the slot
									// offset plus chrNo, where -1 means empty. If there is one,
									// its bit is set in the scr_hensu[692] bit field before
									// item_soubi replaces it.
									int prevEquip = (int)scr_hensu[(int)soubi_idx_tbl[(int)selEqu] + (int)scr_hensu[(int)show_chr + 262]];
									if (prevEquip != -1)
									{
										sint_bit_set(ref scr_hensu, 692, 20, prevEquip + 1, 1);
									}
									snd_req_sub(17, 1);
									item_soubi((int)selEqu, (int)have_item_list[itemIdx], (int)scr_hensu[(int)show_chr + 262], -1);
									show_equ_sel = 0;
									soubi_list_set((int)scr_hensu[262 + (int)show_chr], (int)selEqu);
									itemIdx = 0;
									itemIdxSta = 0;
									sftKeyChg2 = 21;
								}
							}
							else
							{
								snd_req_sub(16, 1);
								itemIdx = (sbyte)touch_sel;
							}
						}
						else
						{
							item_csr_ctrl(4, (int)have_item_list_max, 1);
							sftKeyChg2 = 0;
						}
					}
					else if ((joyCnt & 131076) != 0)
					{
						selOdr = (sbyte)((selOdr - 1 + 9) % 9);
						snd_req_sub(16, 1);
					}
					else if ((joyCnt & 524544) != 0)
					{
						selOdr = (sbyte)((selOdr + 1 + 9) % 9);
						snd_req_sub(16, 1);
					}
					else if ((joyTrg & 0x100020) != 0)
					{
						snd_req_sub(17, 1);
						scr_hensu[713 + scr_hensu[262 + (int)show_chr]] = (short)selOdr;
						show_equ_sel = 0;
					}
				}
				else if (selMnu == 5)
				{
					// Each party slot has two cells: touch_sel / 2 is the slot and touch_sel % 2
					// is the sub-position stored at 479 + chrNo. A tap of 5 means slot 2, sub 1.
					touch_sel = Touch((int)(player_max * 2), 2, SCREEN_OFS_X + 524, 140, 95, 95, 142, 118, 0, 0);
					if (touch_sel != -1)
					{
						if (selCurPos < 0)
						{
							// The first pick counts only when the tapped cell is the sub-position
							// the character already holds.
							if (scr_hensu[479 + scr_hensu[262 + touch_sel / 2]] == touch_sel % 2)
							{
								snd_req_sub(17, 1);
								selPos = (selCurPos = (sbyte)(touch_sel / 2));
								selSubPos = (selCurSubPos = scr_hensu[479 + scr_hensu[262 + (int)selCurPos]]);
							}
						}
						else
						{
							// The picked character takes the tapped sub-position. If the other
							// character already held it, that one gets the picked character's old
							// value, and then the two slots swap. Example: A in slot 0 at sub 0, B
							// in slot 2 at sub 1; picking A then tapping cell 5 leaves B in slot 0
							// at sub 0 and A in slot 2 at sub 1.
							snd_req_sub(17, 1);
							selPos = (sbyte)(touch_sel / 2);
							selSubPos = (sbyte)(touch_sel % 2);
							scr_hensu[479 + scr_hensu[262 + (int)selCurPos]] = (short)selSubPos;
							if ((int)selPos != (int)selCurPos && (int)selSubPos == scr_hensu[479 + scr_hensu[262 + (int)selPos]])
							{
								scr_hensu[479 + scr_hensu[262 + (int)selPos]] = (short)selCurSubPos;
							}
							int swapChr = (int)scr_hensu[262 + (int)selCurPos];
							scr_hensu[262 + (int)selCurPos] = scr_hensu[262 + (int)selPos];
							scr_hensu[262 + (int)selPos] = (short)swapChr;
							selCurPos = -1;
						}
					}
					else if ((joyCnt & 131076) != 0)
					{
						selPos--;
						if (selPos < 0)
						{
							selPos += (sbyte)player_max;
						}
						// Without a pending pick, the sub cursor follows the character under the
						// cursor. During a pick it keeps the chosen target sub-position.
						if (selCurPos < 0)
						{
							selSubPos = scr_hensu[479 + scr_hensu[262 + (int)selPos]];
						}
						if (player_max > 1)
						{
							snd_req_sub(16, 1);
						}
					}
					else if ((joyCnt & 524544) != 0)
					{
						selPos += 1;
						if (selPos >= (sbyte)player_max)
						{
							selPos = 0;
						}
						if (selCurPos < 0)
						{
							selSubPos = scr_hensu[479 + scr_hensu[262 + (int)selPos]];
						}
						if (player_max > 1)
						{
							snd_req_sub(16, 1);
						}
					}
					else if ((joyCnt & 327760) != 0)
					{
						// The sub-position is changed by pad only while a pick is pending, and it
						// wraps between 0 and 1.
						if (selCurPos >= 0)
						{
							if ((joyCnt & 262208) != 0)
							{
								selSubPos += 1;
								if (selSubPos >= 2)
								{
									selSubPos = 0;
								}
							}
							else if ((joyCnt & 65552) != 0)
							{
								selSubPos--;
								if (selSubPos < 0)
								{
									selSubPos = 1;
								}
							}
							snd_req_sub(16, 1);
						}
					}
					else if ((joyTrg & 0x100020) != 0)
					{
						// The pad pick and place follow the same rules as the touch path.
						snd_req_sub(17, 1);
						if (selCurPos < 0)
						{
							selCurPos = selPos;
							selCurSubPos = scr_hensu[479 + scr_hensu[262 + (int)selCurPos]];
						}
						else
						{
							scr_hensu[479 + scr_hensu[262 + (int)selCurPos]] = (short)selSubPos;
							if ((int)selPos != (int)selCurPos && (int)selSubPos == scr_hensu[479 + scr_hensu[262 + (int)selPos]])
							{
								scr_hensu[479 + scr_hensu[262 + (int)selPos]] = (short)selCurSubPos;
							}
							int swapChr = (int)scr_hensu[262 + (int)selCurPos];
							scr_hensu[262 + (int)selCurPos] = scr_hensu[262 + (int)selPos];
							scr_hensu[262 + (int)selPos] = (short)swapChr;
							selCurPos = -1;
						}
					}
				}
				else if (selMnu == 6)
				{
					if (show_quest_sel == 0)
					{
						touch_sel = -1;
						touch_sel = Touch(2, 2, SCREEN_OFS_X + 320, 85, 108, 108, 202, 0, 0, 0);
						if (touch_sel != -1)
						{
							if ((int)selGrp == touch_sel)
							{
								if (have_item_list_max > 0)
								{
									snd_req_sub(17, 1);
									show_quest_sel = 1;
								}
							}
							else
							{
								snd_req_sub(17, 1);
								selGrp = (sbyte)touch_sel;
								if (selGrp == 1)
								{
									// Switching quest tabs reloads the list and stores counts in
									// scr_hensu[286] and [581]. It also puts the cursor on
									// get_top_quest_no.
									show_quest = 1;
									set_quest_list(1);
									scr_hensu[286] = get_quest_num(0, 1);
									scr_hensu[581] = get_quest_num(1, 1);
								}
								else
								{
									show_quest = 0;
									set_quest_list(0);
									scr_hensu[286] = get_quest_num(0, 0);
									scr_hensu[581] = get_quest_num(1, 0);
								}
								// The scroll start is chosen so that the cursor is visible in the
								// two-column view, then rounded down to even. With 20 quests and
								// top 17, 17 ≥ 15 gives start 15, which rounds to 14. Top 8 gives
								// 8, and top 3 leaves 0.
								itemIdxSta = 0;
								itemIdx = (sbyte)get_top_quest_no();
								if (itemIdx < 0)
								{
									itemIdx = 0;
								}
								else if (have_item_list_max > 6)
								{
									if ((int)itemIdx >= (int)(have_item_list_max - 5))
									{
										itemIdxSta = (sbyte)(have_item_list_max - 5);
									}
									else if (itemIdx >= 5)
									{
										itemIdxSta = (sbyte)itemIdx;
									}
								}
								itemIdxSta -= (int)itemIdxSta % 2;
								if (itemIdxSta < 0)
								{
									itemIdxSta = 0;
								}
							}
						}
						else if ((joyTrg & 0x100020) != 0)
						{
							if (have_item_list_max > 0)
							{
								snd_req_sub(17, 1);
								show_quest_sel = 1;
							}
						}
						else if ((joyCnt & 327760) != 0)
						{
							// This plays the confirm sound (17) even though it only switches tabs.
							snd_req_sub(17, 1);
							if ((joyCnt & 65552) != 0)
							{
								selGrp = (sbyte)(((int)selGrp - 1 + 2) % 2);
							}
							else
							{
								selGrp = (sbyte)(((int)selGrp + 1) % 2);
							}
							if (selGrp == 1)
							{
								show_quest = 1;
								set_quest_list(1);
								scr_hensu[286] = get_quest_num(0, 1);
								scr_hensu[581] = get_quest_num(1, 1);
							}
							else
							{
								show_quest = 0;
								set_quest_list(0);
								scr_hensu[286] = get_quest_num(0, 0);
								scr_hensu[581] = get_quest_num(1, 0);
							}
							itemIdxSta = 0;
							itemIdx = (sbyte)get_top_quest_no();
							if (itemIdx < 0)
							{
								itemIdx = 0;
							}
							else if (have_item_list_max > 6)
							{
								if ((int)itemIdx >= (int)(have_item_list_max - 5))
								{
									itemIdxSta = (sbyte)(have_item_list_max - 5);
								}
								else if (itemIdx >= 5)
								{
									itemIdxSta = (sbyte)itemIdx;
								}
							}
							itemIdxSta -= (int)itemIdxSta % 2;
							if (itemIdxSta < 0)
							{
								itemIdxSta = 0;
							}
						}
					}
					else
					{
						touch_sel = -1;
						touch_sel = Touch(6, 2, SCREEN_OFS_X + 106, 212, 368, 60, 380, 81, (int)itemIdxSta, (int)have_item_list_max);
						if (touch_sel != -1)
						{
							itemIdx = (sbyte)touch_sel;
						}
						else
						{
							item_csr_ctrl(6, (int)have_item_list_max, 2);
							sbar_key_chk(ref itemIdxSta, 2, 6, (int)have_item_list_max, true, 81);
						}
					}
				}
			}
		}
		else if ((joyTrg & 0x400000) != 0 && show_chr_sel == 0 && menu_act_time == 0)
		{
			cptDrw &= -9;
			mnuFlg |= 16;
			selSys = selMnu;
			snd_req_sub(17, 1);
			selMnu = 9;
			sftKeyChg = 3;
			sftKeyChg2 = 0;
		}
		else if ((joyTrg & 0x200000) != 0 || (joyTrg & 0x800000) != 0)
		{
			snd_req_sub(17, 1);
			// Back first leaves the character picker. Otherwise it closes the menu, clears bit
			// 0x200000 from joyTrg (mask -2097153), and sets soft keys by gamPha. The early return
			// skips the final cptDrw merge.
			if (show_chr_sel != 0)
			{
				show_chr_sel = 0;
				sel_ctrl_sub_init(2, (int)selMnu, 8, 4, 1);
				sftKeyChg2 = 44;
			}
			else
			{
				map_rewrite_flg = 1;
				mnuFlg = 0;
				scr_hensu[7] = 0;
				joyTrg &= -2097153;
				sftKeyChg = 2;
				if (gamPha == 13)
				{
					sftKeyChg2 = 0;
					if (scr_flg[15] == 0 && scr_hensu[230] == 0 && btl_jump == 0)
					{
						sftKeyChg2 = 20;
					}
					image_delete(19);
					image_delete(20);
					GC.Collect();
					sleep(-1);
				}
				else if (gamPha == 34)
				{
					sftKeyChg2 = 0;
					sftKeyChg2 = 6;
				}
				not_flip_cnt = 2;
				return;
			}
		}
		else if (show_chr_sel == 0 && menu_act_time == 0)
		{
			touch_sel = -1;
			touch_sel = Touch(8, 4, (SCREEN_WIDTH - 854) / 2 + 115, 118, 135, 135, 160, 160, 0, 0);
			if (touch_sel != -1 || (joyTrg & 0x100020) != 0)
			{
				// A tap on the highlighted icon, or the pad confirm bits, opens that menu after
				// shared cursors and pending-use fields are reset. A tap on another icon only
				// highlights it.
				if ((touch_sel != -1 && touch_sel == (int)selMnu) || touch_sel == -1)
				{
					snd_req_sub(17, 1);
					cptDrw &= -9;
					mnuFlg |= 16;
					itemIdxSta = 0;
					itemIdx = 0;
					show_stat_sel = 0;
					show_chr = 0;
					selGrp = 0;
					selSys = 0;
					selCurPos = -1;
					selCurSubPos = -1;
					item_use_mode = 0;
					use_item_time = 0;
					use_item_num = -1;
					use_item_chr = -1;
					selEqu = 0;
					selUse = 0;
					selSubMnu = 0;
					sftKeyChg2 = 0;
					if (selMnu == 5)
					{
						sub_menu_flg = 0;
						player_max = (byte)player_num_get();
						selCurPos = -1;
						selPos = 0;
						sel_ctrl_sub_init(2, 0, (int)player_max, 1, 0);
						selSubPos = scr_hensu[479 + scr_hensu[262 + (int)selPos]];
						// The portrait images are loaded only when neither the texture slot nor
						// the pattern slot holds them. Back from this menu deletes them.
						if (_tex_tbl[19] == null && all_pat[19] == null)
						{
							image_ptn_set2("set", 19, bt_cha00_ptn, 475, 201, 255);
						}
						if (_tex_tbl[20] == null && all_pat[20] == null)
						{
							image_ptn_set2("set", 20, bt_cha01_ptn, 514, 202, 255);
						}
					}
					else if (selMnu == 1)
					{
						// Menus 1, 2 and 4 first pass through the character picker. They clear
						// 0x10, and the picker sets it again on confirm.
						sftKeyChg2 = 0;
						show_chr_sel = 1;
						mnuFlg &= -17;
						sel_ctrl_init(0, (int)show_chr, (int)player_max);
					}
					else if (selMnu == 6)
					{
						selSys = selMnu;
						sftKeyChg = 3;
						sftKeyChg2 = 0;
						show_quest = 0;
						set_quest_list(0);
						itemIdxSta = 0;
						itemIdx = (sbyte)get_top_quest_no();
						if (itemIdx < 0)
						{
							itemIdx = 0;
						}
						else if (have_item_list_max > 6)
						{
							if ((int)itemIdx >= (int)(have_item_list_max - 5))
							{
								itemIdxSta = (sbyte)(have_item_list_max - 5);
							}
							else if (itemIdx >= 5)
							{
								itemIdxSta = (sbyte)itemIdx;
							}
						}
						itemIdxSta -= (int)itemIdxSta % 2;
					}
					else if (selMnu == 2)
					{
						sftKeyChg2 = 0;
						show_chr_sel = 1;
						mnuFlg &= -17;
						sel_ctrl_init(0, (int)show_chr, (int)player_max);
					}
					else if (selMnu == 4)
					{
						sftKeyChg2 = 0;
						show_chr_sel = 1;
						mnuFlg &= -17;
						sel_ctrl_init(0, (int)show_chr, (int)player_max);
					}
					else if (selMnu == 0)
					{
						have_item_list_max = 0;
						selGrp = 0;
						selSys = 0;
						itemIdx = 0;
						itemIdxSta = 0;
						item_chg_sel = -1;
						player_max = (byte)player_num_get();
						item_list_make(0);
						sftKeyChg2 = 0;
						if (have_item_list_max == 0)
						{
							sftKeyChg2 = 0;
						}
					}
					else if (selMnu == 3)
					{
						// Menu 3 opens only when bTrial is false and both scr_hensu[230] and
						// crack_flg are 0. IApplication.PriritecTeikoku selects a 3-entry or a
						// 4-entry cursor.
						if (bTrial)
						{
							mnuFlg &= -17;
						}
						else if ((int)scr_hensu[230] != 0 || crack_flg != 0)
						{
							mnuFlg &= -17;
							dialog("課金ｱｲﾃﾑは現在購入出来ません");
						}
						else
						{
							selSys = 0;
							itemIdx = 0;
							itemIdxSta = 0;
							sftKeyChg = 4;
							sftKeyChg2 = 0;
							player_max = (byte)player_num_get();
							if (IApplication.PriritecTeikoku())
							{
								sel_ctrl_init(0, 0, 3);
							}
							else
							{
								sel_ctrl_init(0, 0, 4);
							}
						}
					}
					else if (selMnu == 7)
					{
						selSys = 0;
						selGrp = 0;
						sftKeyChg2 = 9;
						sel_ctrl_sub_init(1, (int)selSys, 4, 1, 1);
						mnuFlg &= -17;
						// Menu 7 hands over to another game phase. The current phase and BGM are
						// saved in bk_gamPha and bk_bgm, and sys_menu_chg_pha picks the phase by
						// scr_flg[15] and scr_hensu[230].
						bk_gamPha = gamPha;
						bk_bgm = bgm_no;
						selOpt = 0;
						help_idx = byte.MaxValue;
						help_sub_idx = (help_idx_sta = 0);
						not_flip_cnt = 1;
						if (scr_flg[15] == 0 && scr_hensu[230] == 0)
						{
							gamPha = sys_menu_chg_pha[0];
						}
						else
						{
							gamPha = sys_menu_chg_pha[1];
							selSys = 1;
						}
						KeyPad.KeyPad.SetTouchUpWait();
					}
					else if (selMnu == 6)
					{
						sftKeyChg2 = 0;
						show_quest = 0;
					}
					else if (selMnu == 9)
					{
						sftKeyChg2 = 0;
					}
					else if ((joyTrg & 0x100020) != 0)
					{
						if (selAsk == 0)
						{
							scr_hensu[6] = 1;
						}
						else
						{
							snd_req_sub(17, 1);
							mnuFlg &= -65;
							if (gamPha == 34)
							{
								battle_flg = true;
							}
						}
					}
					else if ((joyCnt & 0xA0104) != 0)
					{
						snd_req_sub(16, 1);
						selAsk = (sbyte)((selAsk + 1) & 1);
					}
				}
				else
				{
					snd_req_sub(16, 1);
					selMnu = (sbyte)touch_sel;
				}
			}
			else if ((joyCnt & 983040) != 0)
			{
				selMnu = sel_ctrl();
			}
		}
		else if (show_chr_sel != 0)
		{
			touch_sel = -1;
			touch_sel = Touch(player_num_get(), 1, (SCREEN_WIDTH - 640) / 2, 470, 640, 40, 0, 40, 0, 0);
			if (touch_sel != -1 || (joyTrg & 0x100020) != 0)
			{
				// Confirming a character opens the submenu again with 0x10. Menu 2 resets the
				// equipment state for slot 0. Other menus except 4 need the value at 287 above 0
				// and no 0x1400 status bits, or they show a dialog and stay in the picker.
				if ((touch_sel != -1 && touch_sel == (int)show_chr) || touch_sel == -1)
				{
					snd_req_sub(17, 1);
					mnuFlg |= 16;
					if (selMnu != 4)
					{
						if (selMnu == 2)
						{
							show_equ_sel = 0;
							selEqu = 0;
							selAsk = 0;
							sel_ctrl_init(0, (int)selEqu, 4);
							int chrNo = (int)scr_hensu[262 + (int)show_chr];
							soubi_list_set(chrNo, 0);
							sftKeyChg2 = 21;
						}
						else if (scr_hensu[287 + scr_hensu[262 + (int)show_chr]] > 0 && (scr_hensu[441 + scr_hensu[262 + (int)show_chr]] & 5120) == 0)
						{
							int chrNo = (int)scr_hensu[(int)show_chr + 262];
							selPos = 0;
							selGrp = 0;
							itemIdx = 0;
							itemIdxSta = 0;
							have_item_list_max = 0;
							use_skill_list_set(chrNo, 2);
						}
						else
						{
							mnuFlg &= -17;
							dialog("使用できる状態ではありません!");
						}
					}
				}
				else
				{
					snd_req_sub(16, 1);
					show_chr = (sbyte)touch_sel;
				}
			}
			else if ((joyCnt & 983380) != 0)
			{
				show_chr = (sbyte)sel_ctrl();
			}
		}
		// In gamPha 10 with mnuFlg exactly 32, cptDrw also gets bit 1. Every mnuFlg bit is then
		// merged in, so the draw code sees the current mode.
		if (gamPha == 10 && mnuFlg == 32)
		{
			cptDrw |= 1;
		}
		cptDrw |= mnuFlg;
	}
}

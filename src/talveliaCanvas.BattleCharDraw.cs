/*
 * Draws every battle character for one frame and then advances the battle animation timers and
 * phase. A first pass walks 12 screen areas in a fixed order, or in the order of the table from
 * btl_chr_pri_chg when it returns one. It works out each character's position and pattern and
 * draws it at once, but a character with a nonzero move offset is recorded in mov_chr_x, mov_chr_y
 * and mov_chr_ptn instead. A second pass draws those recorded characters on top, then enemy HP
 * bars and counters. The rest advances phase 4 and 33 effects, the damage animation, btlaniTime
 * and atk_btl_wait, and the queue check.
 */
using Java;
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour
{
	private void btl_char_disp()
	{
		int chrIdx = 0;
		int tmp = 0;
		int posX = 0;
		int posY = 0;
		int emyPosY = 0;
		int work = 0;
		int shakeFrame = 0;
		int ptn = 0;
		int kageOfs = 0;
		int area = 0;
		int basePtn = 0;
		int chrType = 0;
		int chrHeight = 0;
		int floatFrame = 0;
		int stepX = 0;
		int stepY = 0;
		int jumpOfs = 0;
		short floatOfs = 0;
		byte damShake = 0;
		bool queMoved = false;
		// Pattern -1 in mov_chr_ptn means nothing is queued for the second pass, which only draws
		// entries other than -1. The arrays must be cleared every frame so that last frame's
		// movers are not drawn again.
		for (chrIdx = 0; chrIdx < talveliaCanvas.btl_chr_max; chrIdx++)
		{
			this.mov_chr_x[chrIdx] = 0;
			this.mov_chr_y[chrIdx] = 0;
			this.mov_chr_ptn[chrIdx] = -1;
		}
		// shakeFrame alternates 0 and 1 for the damage jitter. floatFrame runs 0 to 7, so
		// fuyuu_pos_ofs needs at least 8 entries, and floatOfs is the same for every character
		// this frame.
		shakeFrame = talveliaCanvas.sysTim % 2;
		floatFrame = talveliaCanvas.sysTim % 8;
		jumpOfs = 0;
		floatOfs = this.fuyuu_pos_ofs[floatFrame];
		// Effects are drawn here with draw_req_effect(3, -1) before the characters, and again with
		// 500 after them. The flush and the counter reset keep the two batches apart.
		if (!talveliaCanvas.btl_result_flg)
		{
			if (talveliaCanvas.btl_scr_ofs_x == 0)
			{
				// que_tbl_move_chk(0) runs only while the scroll offset is zero, and then only if
				// the status draw flag is set or the phase is not 2.
				if (talveliaCanvas.ply_stat_draw_flg != 0 || talveliaCanvas.btl_pha != 2)
				{
					this.que_tbl_move_chk(0);
				}
			}
			talveliaCanvas.draw_3d_flg = false;
			this.draw_req_effect(3, -1);
			talveliaCanvas.i3d_flush();
			talveliaCanvas.draw_counter = 0;
			talveliaCanvas.reset_clip();
		}
		if (talveliaCanvas.btl_end_flg)
		{
			// sys_win_tim cycles 0 to 15 while the battle-end flag stays set.
			talveliaCanvas.sys_win_tim++;
			if (talveliaCanvas.sys_win_tim >= 16)
			{
				talveliaCanvas.sys_win_tim = 0;
			}
		}
		this.gb_3d_init(1);
		int priIdx = 0;
		// When priTbl is not null, its entries replace the area search below: each area step uses
		// the next entry, and once the table runs out the remaining steps are skipped. At most 12
		// characters are drawn this way.
		int[] priTbl = this.btl_chr_pri_chg();
		for (area = 0; area < 12; area++)
		{
			chrIdx = 0;
			// Party members claim an area first. If one is found, that index is used even for
			// areas 6 to 11.
			while (chrIdx < talveliaCanvas.btl_ply_max)
			{
				if (this.btl_chr_area[chrIdx] == area)
				{
					break;
				}
				chrIdx++;
			}
			if (chrIdx == talveliaCanvas.btl_ply_max)
			{
				// Areas 0 to 5 with no party member draw nothing. From area 6 on, the enemies are
				// searched.
				if (area < 6)
				{
					continue;
				}
				chrIdx = talveliaCanvas.btl_ply_max;
				while (chrIdx < talveliaCanvas.btl_chr_max)
				{
					// Maps the loop order onto enemy areas so that the two rows of three are
					// interleaved. Area 6 gives 6, 7 gives 9, 8 gives 7, 9 gives 10, 10 gives 8
					// and 11 gives 11. If no enemy matches, chrIdx ends at btl_chr_max and nothing
					// is drawn.
					if (this.btl_chr_area[chrIdx] == 6 + ((area - 6) & 1) * 3 + (area - 6 >> 1))
					{
						break;
					}
					chrIdx++;
				}
			}
			if (priTbl != null)
			{
				if (priIdx >= priTbl.Length)
				{
					continue;
				}
				chrIdx = priTbl[priIdx++];
			}
			if (chrIdx != talveliaCanvas.btl_chr_max)
			{
				if (chrIdx < talveliaCanvas.btl_ply_max)
				{
					// A party member is skipped when either flag bit 0x100000 or 0x80000 is set or
					// its effect draws it instead. The second pass tests the same two bits through
					// the mask 1572864.
					if ((this.btl_chr_flg[chrIdx] & 1048576) == 0 && (this.btl_chr_flg[chrIdx] & 524288) == 0 && !this.efe_chr_draw_flg[chrIdx])
					{
						if (talveliaCanvas.chr_def_flg == 0)
						{
							int vector = (int)this.btl_chr_vector[chrIdx];
							ptn = -1;
							basePtn = (int)this.btl_chr_ptn[chrIdx];
							chrType = (int)talveliaCanvas.scr_hensu[262 + chrIdx];
							chrHeight = (int)this.btl_chr_height[chrIdx];
							// The positions are rebuilt from the saved values each frame, so the
							// offsets applied below never pile up over frames.
							this.btl_chr_down_x[chrIdx] = this.btl_chr_down_sav_x[chrIdx];
							this.btl_chr_down_y[chrIdx] = this.btl_chr_down_sav_y[chrIdx];
							this.btl_chr_cen_x[chrIdx] = this.btl_chr_cen_sav_x[chrIdx];
							this.btl_chr_cen_y[chrIdx] = this.btl_chr_cen_sav_y[chrIdx];
							if (this.btl_chr_hp[chrIdx] != 0)
							{
								if ((this.btl_chr_flg[chrIdx] & 65536) != 0)
								{
									// Turns the step counter btl_chr_ayaturi_ptim (0 to 10) into a
									// ramp. Steps 0 to 5 stay as they are, 6 is held at 5, and 7
									// to 10 become 3, 2, 1 and 0, so the character goes out and
									// comes back.
									int ayaturiTime = (int)this.btl_chr_ayaturi_ptim[chrIdx];
									if (ayaturiTime > 5)
									{
										if (ayaturiTime == 6)
										{
											ayaturiTime = 5;
										}
										else
										{
											ayaturiTime = 10 - ayaturiTime;
										}
									}
									// Moves toward a point 50 to the right and 40 below the linked
									// character, scaled by ayaturiTime/5. At 5 the character sits
									// on that point. With a distance of 100 and a ramp value of 2,
									// the offset is 40.
									int ayaturiOfsX = ((int)this.btl_chr_down_x[(int)this.btl_chr_ayaturi_eidx[chrIdx]] + 50 - this.pos_x_get(chrIdx, (int)this.btl_chr_down_sav_x[chrIdx])) * ayaturiTime / 5;
									int ayaturiOfsY = ((int)this.btl_chr_cen_y[(int)this.btl_chr_ayaturi_eidx[chrIdx]] + 40 - (int)this.btl_chr_down_sav_y[chrIdx]) * ayaturiTime / 5;
									this.btl_chr_down_x[chrIdx] = (short)((int)this.btl_chr_down_sav_x[chrIdx] + ayaturiOfsX);
									this.btl_chr_down_y[chrIdx] = (short)((int)this.btl_chr_down_sav_y[chrIdx] + ayaturiOfsY);
									this.btl_chr_cen_x[chrIdx] = this.btl_chr_down_x[chrIdx];
									// The centre is placed half the character's height above its
									// feet.
									this.btl_chr_cen_y[chrIdx] = (short)((int)this.btl_chr_down_y[chrIdx] - ((int)this.btl_chr_height[chrIdx] >> 1));
									// The counter stops at 5 and only moves on once something else
									// changes it. It also does not advance in phase 4. On reaching
									// 10 the flag is cleared and jskill_chk runs.
									if (this.btl_chr_ayaturi_ptim[chrIdx] != 5)
									{
										if (talveliaCanvas.btl_pha != 4)
										{
											this.btl_chr_ayaturi_ptim[chrIdx] += 1;
										}
										if (this.btl_chr_ayaturi_ptim[chrIdx] == 10)
										{
											this.btl_chr_flg[chrIdx] &= -65537;
											this.jskill_chk(chrIdx);
										}
									}
									if (ayaturiTime == 5)
									{
										vector = 1;
									}
								}
								if ((this.btl_chr_flg[chrIdx] & 4194304) != 0)
								{
									// Flips the facing every 2 frames: sysTim 0 and 1 give 1, and
									// 2 and 3 give 0.
									if (talveliaCanvas.sysTim / 2 % 2 == 0)
									{
										vector = 1;
									}
									else
									{
										vector = 0;
									}
								}
							}
							posX = this.pos_x_get(chrIdx, (int)this.btl_chr_down_x[chrIdx]) + (int)talveliaCanvas.btl_scr_ofs_x + (int)talveliaCanvas.btl_scr_ofs_x2;
							posY = (int)this.btl_chr_down_y[chrIdx];
							// Flag bit 2 clears the move offset so that the attack branch below
							// can compute a new one.
							if ((this.btl_chr_flg[chrIdx] & 2) != 0)
							{
								this.btl_chr_move_x[chrIdx] = 0;
								this.btl_chr_move_y[chrIdx] = 0;
							}
							if (this.btl_chr_move_x[chrIdx] != 0 || this.btl_chr_move_y[chrIdx] != 0)
							{
								posX += (int)this.btl_chr_move_x[chrIdx];
								posY += (int)this.btl_chr_move_y[chrIdx];
							}
							kageOfs = 0;
							// For a floating character the sprite moves by floatOfs and the shadow
							// by 5 minus floatOfs, so the shadow moves the opposite way.
							if ((this.btl_chr_flg2[chrIdx] & 4) != 0)
							{
								posY += (int)floatOfs;
								kageOfs = (int)(floatOfs * -1 + 5);
							}
							damShake = 0;
							// Damage jitter moves the sprite 1 down and 1 sideways, alternating
							// each frame. Enemies use the opposite phase at the enemy branch.
							if (talveliaCanvas.draw_dam_num_chk && this.dam_draw_now_chk(chrIdx) != 0)
							{
								damShake = 1;
								posY++;
								if (shakeFrame == 1)
								{
									posX--;
								}
								else
								{
									posX++;
								}
							}
							if (this.btl_chr_hp[chrIdx] != 0)
							{
								// The pattern is picked by this chain in priority order: an
								// explicit pattern override, base+5, the attack animation, base+10
								// while shaking from damage, base+1, base+6, the end-of-battle
								// pattern base+7, base+5, base+9 when weak, and otherwise the idle
								// table.
								ptn = basePtn;
								if (this.btl_chr_ptn_chg[chrIdx] != -1)
								{
									ptn = (int)this.btl_chr_ptn_chg[chrIdx];
									// Reaching base+3 as the acting character raises
									// atk_hit_draw_flg.
									if ((int)this.btl_act_que_tbl[0] == chrIdx && ptn - basePtn == 3)
									{
										talveliaCanvas.atk_hit_draw_flg = true;
									}
								}
								else if ((this.btl_chr_flg[chrIdx] & 4) != 0 && (int)this.btl_act_que_tbl[0] == chrIdx && (int)talveliaCanvas.btl_effect == 15 && (this.btl_chr_flg[chrIdx] & 2) == 0 && !talveliaCanvas.ev_atk_flg)
								{
									ptn = basePtn + 5;
								}
								else if ((this.btl_chr_flg[chrIdx] & 2) != 0)
								{
									// Both animation times are capped at 4 before attack_ptn_get
									// reads them.
									if (talveliaCanvas.startbtlaniTime > 4)
									{
										byte aniTime = 4;
										talveliaCanvas.btlaniTime = (sbyte)aniTime;
										talveliaCanvas.startbtlaniTime = (sbyte)aniTime;
									}
									ptn = this.attack_ptn_get(chrIdx, (int)talveliaCanvas.startbtlaniTime, (int)talveliaCanvas.btlaniTime);
									if ((int)this.btl_act_que_tbl[0] == chrIdx && ptn - basePtn == 3)
									{
										talveliaCanvas.atk_hit_draw_flg = true;
									}
									// Runs the approach toward the target for command 1 when auto
									// attack is off. It is left out for character types 1 and 2
									// and when the actor's weapon passes wep_tate or wep_yoko.
									if (!talveliaCanvas.atk_auto_flg && (int)talveliaCanvas.btl_com_dat == 1 && (int)talveliaCanvas.scr_hensu[262 + chrIdx] != 1 && (int)talveliaCanvas.scr_hensu[262 + chrIdx] != 2 && !this.wep_tate((int)this.btl_act_que_tbl[0]) && !this.wep_yoko((int)this.btl_act_que_tbl[0]))
									{
										if ((talveliaCanvas.other_flg & 8) != 0)
										{
											if ((int)this.btl_act_que_tbl[0] >= talveliaCanvas.btl_ply_max)
											{
												// While atk_btl_wait counts down, the character
												// covers (5 - wait)/5 of the distance: a wait of 4
												// gives one fifth and 1 gives four fifths. The hop
												// height comes from fuyuu_pos_ofs entries 0 to 3,
												// times 6.
												if ((int)talveliaCanvas.startbtlaniTime - (int)talveliaCanvas.btlaniTime == 0 && (talveliaCanvas.other_flg & 32) == 0 && talveliaCanvas.atk_btl_wait != 0)
												{
													posX += ((int)this.btl_chr_cen_x[(int)this.btl_act_que_tbl[0]] - this.pos_x_get(chrIdx, (int)this.btl_chr_cen_x[chrIdx]) + (int)this.btl_chr_height[(int)this.btl_act_que_tbl[0]] * this.emy_draw_rate_get((int)this.btl_act_que_tbl[0]) / 200 + 16) / 5 * (int)(5 - talveliaCanvas.atk_btl_wait);
													jumpOfs = this.fuyuu_pos_ofs[4 - (int)talveliaCanvas.atk_btl_wait] * 6;
													posY += ((int)this.btl_chr_cen_y[(int)talveliaCanvas.Attack_Target] - (int)this.btl_chr_cen_y[chrIdx]) / 5 * (int)(5 - talveliaCanvas.atk_btl_wait) + jumpOfs;
												}
												else
												{
													// Once the wait is over, the character sits at the
													// target's centre, offset by 16 plus the target's
													// height times the draw rate over 200, which is half
													// the scaled height.
													posX += (int)this.btl_chr_cen_x[(int)this.btl_act_que_tbl[0]] - this.pos_x_get(chrIdx, (int)this.btl_chr_cen_x[chrIdx]) + (int)this.btl_chr_height[(int)this.btl_act_que_tbl[0]] * this.emy_draw_rate_get((int)this.btl_act_que_tbl[0]) / 200 + 16;
													posY += (int)this.btl_chr_cen_y[(int)this.btl_act_que_tbl[0]] - (int)this.btl_chr_cen_y[chrIdx];
												}
											}
										}
										else if ((int)talveliaCanvas.Attack_Target >= talveliaCanvas.btl_ply_max)
										{
											// Same approach as above, but aimed at Attack_Target,
											// and only when that target is an enemy.
											if ((int)talveliaCanvas.startbtlaniTime - (int)talveliaCanvas.btlaniTime <= 0 && (talveliaCanvas.other_flg & 32) == 0 && talveliaCanvas.atk_btl_wait != 0)
											{
												posX += ((int)this.btl_chr_cen_x[(int)talveliaCanvas.Attack_Target] - this.pos_x_get(chrIdx, (int)this.btl_chr_cen_x[chrIdx]) + (int)this.btl_chr_height[(int)talveliaCanvas.Attack_Target] * this.emy_draw_rate_get((int)talveliaCanvas.Attack_Target) / 200 + 16) / 5 * (int)(5 - talveliaCanvas.atk_btl_wait);
												jumpOfs = this.fuyuu_pos_ofs[4 - (int)talveliaCanvas.atk_btl_wait] * 6;
												posY += ((int)this.btl_chr_cen_y[(int)talveliaCanvas.Attack_Target] - (int)this.btl_chr_cen_y[chrIdx]) / 5 * (int)(5 - talveliaCanvas.atk_btl_wait) + jumpOfs;
											}
											else
											{
												posX += (int)this.btl_chr_cen_x[(int)talveliaCanvas.Attack_Target] - this.pos_x_get(chrIdx, (int)this.btl_chr_cen_x[chrIdx]) + (int)this.btl_chr_height[(int)talveliaCanvas.Attack_Target] * this.emy_draw_rate_get((int)talveliaCanvas.Attack_Target) / 200 + 16;
												posY += (int)this.btl_chr_cen_y[(int)talveliaCanvas.Attack_Target] - (int)this.btl_chr_cen_y[chrIdx];
											}
										}
										// The result is saved as a move offset so that next frame
										// it is added back at the move-offset step and the nonzero
										// offset sends this character to the second pass.
										this.btl_chr_move_x[chrIdx] = (short)(posX - this.pos_x_get(chrIdx, (int)this.btl_chr_cen_x[chrIdx]) + (int)talveliaCanvas.btl_scr_ofs_x + (int)talveliaCanvas.btl_scr_ofs_x2);
										this.btl_chr_move_y[chrIdx] = (short)(posY - (int)this.btl_chr_cen_y[chrIdx]);
									}
								}
								else if (damShake != 0)
								{
									ptn = basePtn + 10;
								}
								else if ((this.btl_chr_flg[chrIdx] & 134219777) != 0)
								{
									ptn = basePtn + 1;
								}
								else if ((this.btl_chr_flg[chrIdx] & 268435456) != 0)
								{
									ptn = basePtn + 6;
								}
								else if ((int)this.btl_act_que_tbl[0] < talveliaCanvas.btl_ply_max && (this.btl_chr_flg[(int)this.btl_act_que_tbl[0]] & 8) != 0)
								{
									// While the acting party member has flag bit 8, this character
									// slides right 48 px for each step of btlaniTime below 8.
									posX += 48 * (int)(8 - talveliaCanvas.btlaniTime);
								}
								else if (talveliaCanvas.btl_end_flg)
								{
									// btl_img_chg_timer counts up to 10 and then stops.
									ptn = basePtn + 7;
									if (talveliaCanvas.btl_img_chg_timer < 10)
									{
										talveliaCanvas.btl_img_chg_timer++;
									}
								}
								else if ((this.btl_chr_flg[chrIdx] & 536870912) != 0)
								{
									posX += 5;
								}
								else if ((this.btl_chr_flg[chrIdx] & 4) != 0 && ((int)this.btl_act_que_tbl[0] != chrIdx || !talveliaCanvas.act_chr_flg))
								{
									ptn = basePtn + 5;
								}
								else if ((this.btl_chr_stat[chrIdx] & 11776) != 0 || (int)(this.btl_chr_hp_max[chrIdx] / 5) > (int)this.btl_chr_hp[chrIdx])
								{
									ptn = basePtn + 9;
								}
								else
								{
									// Entry 0 of the idle table is its cycle length, and each
									// later entry is shown for 2 frames. With a length of 8 and
									// sysTim 13, 13 % 8 = 5, 5 >> 1 = 2, so entry 3 is used.
									ptn = basePtn + (int)this.idling_ptn_tbl[chrType][(talveliaCanvas.sysTim % (int)this.idling_ptn_tbl[chrType][0] >> 1) + 1];
								}
								// Status bit 32768 swaps the sprite for pattern chrType. It is
								// centred by half its width from all_ptn (4 values per pattern:
								// width at +2, height at +3, low 16 bits) and stood on its full
								// height.
								if ((this.btl_chr_stat[chrIdx] & 32768) != 0 && !talveliaCanvas.btl_end_flg)
								{
									ptn = 0 + chrType;
									posX -= ((int)talveliaCanvas.all_ptn[ptn * 4 + 2] & 65535) / 2;
								}
								else if (vector == 0)
								{
									// Any other pattern is anchored by its ptn_senter_point pair
									// at (ptn - 475) * 2. A mirrored sprite measures its anchor
									// from the right edge (width minus anchor x).
									posX -= (int)this.ptn_senter_point[ptn - 475 << 1];
								}
								else
								{
									posX -= ((int)talveliaCanvas.all_ptn[ptn * 4 + 2] & 65535) - (int)this.ptn_senter_point[ptn - 475 << 1];
								}
								if ((this.btl_chr_stat[chrIdx] & 32768) != 0)
								{
									posY -= ((int)talveliaCanvas.all_ptn[ptn * 4 + 3] & 65535);
								}
								else
								{
									posY -= (int)this.ptn_senter_point[(ptn - 475 << 1) + 1];
								}
								// Moving characters are only recorded here. The second pass draws
								// them over the others.
								if (this.btl_chr_move_x[chrIdx] != 0 || this.btl_chr_move_y[chrIdx] != 0)
								{
									this.mov_chr_x[chrIdx] = (short)posX;
									this.mov_chr_y[chrIdx] = (short)posY;
									this.mov_chr_ptn[chrIdx] = (short)ptn;
								}
								else if (posX < SCREEN_WIDTH)
								{
									// The acting character in phase 2 or a targeted one in phase 6
									// is lit specially. The flush and gb_3d_init after the draw
									// must pair with this so the light ends with this character.
									if (((int)talveliaCanvas.btl_pha == 2 && (int)this.btl_act_que_tbl[0] == chrIdx) || ((int)talveliaCanvas.btl_pha == 6 && this.target_set_chk(chrIdx) == 1))
									{
										this.nor_3d_init(1);
										this.act_cha_light();
									}
									int kageJump = 0;
									if ((int)talveliaCanvas.btl_com_dat == 1 && (int)this.btl_act_que_tbl[0] == chrIdx)
									{
										kageJump = jumpOfs;
									}
									this.chr_kage_draw(vector, ptn, SCREEN_OFS_X + posX, posY, kageOfs, kageJump);
									// trans_mode 4 draws the sprite mirrored. The battle-end flag
									// forces it back to 0, and it is reset after the weapon is
									// drawn.
									if (vector != 0)
									{
										talveliaCanvas.trans_mode = 4;
									}
									if (talveliaCanvas.btl_end_flg)
									{
										talveliaCanvas.trans_mode = 0;
									}
									talveliaCanvas.draw_ptn_img_scale(ptn, SCREEN_OFS_X + posX, posY, (int)talveliaCanvas.all_idx[ptn], 100, 0);
									// Flag bit 512 in btl_chr_flg2 adds an overlay draw in mode 2
									// on even frames, so it flickers.
									if ((this.btl_chr_flg2[chrIdx] & 512) != 0 && talveliaCanvas.sysTim % 2 == 0)
									{
										talveliaCanvas.draw_ptn_img_scale(ptn, SCREEN_OFS_X + posX, posY, (int)talveliaCanvas.all_idx[ptn], 100, 2);
									}
									this.draw_wep(ptn, SCREEN_OFS_X + posX, posY, 0);
									talveliaCanvas.trans_mode = 0;
									if (((int)talveliaCanvas.btl_pha == 2 && (int)this.btl_act_que_tbl[0] == chrIdx) || ((int)talveliaCanvas.btl_pha == 6 && this.target_set_chk(chrIdx) == 1))
									{
										talveliaCanvas.i3d_flush();
										this.gb_3d_init(1);
									}
									this.nor_3d_init(0);
									if (!talveliaCanvas.chr_move_flg && (((int)talveliaCanvas.btl_pha == 2 && (int)talveliaCanvas.btl_effect != 15) || (int)talveliaCanvas.btl_pha == 6 || (int)talveliaCanvas.btl_pha == 7))
									{
										this.reflect_draw(chrIdx);
									}
								}
							}
							else
							{
								// A character with zero HP uses pattern base+8, with an unmirrored
								// shadow and no weapon.
								ptn = (int)this.btl_chr_ptn[chrIdx] + 8;
								posX -= (int)this.ptn_senter_point[(ptn - 475) * 2];
								posY -= (int)this.ptn_senter_point[(ptn - 475) * 2 + 1];
								this.chr_kage_draw(0, ptn, SCREEN_OFS_X + posX, posY, kageOfs, 0);
								if (this.btl_chr_vector[chrIdx] != 0)
								{
									talveliaCanvas.trans_mode = 4;
								}
								talveliaCanvas.draw_ptn_img_scale(ptn, SCREEN_OFS_X + posX, posY, (int)talveliaCanvas.all_idx[ptn], 100, 0);
								talveliaCanvas.trans_mode = 0;
							}
							tmp = 0;
							// A counter is shown above the head as 9 minus counter 15, but only
							// while the scroll has settled, the move offset is at most 20 and the
							// phase is not 32 or 4. In phase 6 the current skill must also not
							// match the two excluded data values.
							if ((this.btl_chr_flg[chrIdx] & 67108864) != 0 && (int)talveliaCanvas.btl_pha != 32 && (int)talveliaCanvas.btl_pha != 4 && talveliaCanvas.btl_scr_ofs_x == talveliaCanvas.btl_scr_ofs_x_sub && ((int)talveliaCanvas.btl_pha != 6 || ((int)this.skill_data_tbl[(int)talveliaCanvas.skillIdxSta][3] != 1 && (int)this.skill_data_tbl[(int)talveliaCanvas.skillIdxSta][11] != -2)) && (int)this.btl_chr_move_y[chrIdx] <= 20)
							{
								posX = this.pos_x_get(chrIdx, (int)this.btl_chr_down_x[chrIdx]) + (int)talveliaCanvas.btl_scr_ofs_x + (int)talveliaCanvas.btl_scr_ofs_x2;
								posY = (int)this.btl_chr_down_y[chrIdx] - chrHeight;
								this.draw_kazu_img((int)(9 - talveliaCanvas.btl_chr_stat_counter[chrIdx][15]), 1, SCREEN_OFS_X + posX - 3, posY - 5 - tmp, 0, 1);
							}
						}
					}
				}
				else
				{
					posX = (int)this.btl_chr_down_x[chrIdx];
					posY = (int)this.btl_chr_down_y[chrIdx];
					// Turns an enemy's foot point into its top-left corner using the draw rate as
					// a percent. A width of 60 at rate 150 moves it 45 left, and the height offset
					// is scaled the same way.
					posX = posX - (int)(this.btl_chr_width[chrIdx] >> 1) * this.emy_draw_rate_get(chrIdx) / 100 + (int)this.btl_chr_move_x[chrIdx] + (int)talveliaCanvas.btl_scr_ofs_x + (int)talveliaCanvas.btl_scr_ofs_x2;
					posY = posY - (int)this.btl_chr_height[chrIdx] * this.emy_draw_rate_get(chrIdx) / 100 + (int)this.btl_chr_move_y[chrIdx];
					this.btl_sub_emy_ctrl(chrIdx);
					if ((int)this.btl_chr_hp[chrIdx] > 0)
					{
						// The queue entry at btl_chr_max - btl_chr_death - 1 is the last live one.
						// While the text flag bit 2 is set, that enemy slides 30 px left for each
						// step of btlaniTime.
						if ((talveliaCanvas.btl_moji_flg & 2) != 0 && (int)this.btl_act_que_tbl[(int)(talveliaCanvas.btl_chr_max - talveliaCanvas.btl_chr_death) - 1] == chrIdx)
						{
							posX -= (int)talveliaCanvas.btlaniTime * 30;
						}
						else if ((talveliaCanvas.other_flg & 1024) != 0)
						{
							if ((int)this.btl_act_que_tbl[(int)(talveliaCanvas.btl_chr_max - talveliaCanvas.btl_chr_death) - 1] == chrIdx)
							{
								// stepX is one fifth of the distance to the target plus the scroll
								// offsets. The offset stepX * (5 - elapsed) starts at the target
								// and reaches home after 5 elapsed frames.
								stepX = ((int)this.btl_chr_down_x[chrIdx] - (int)this.btl_chr_down_x[(int)talveliaCanvas.Attack_Target]) * -1 / 5 + (int)talveliaCanvas.btl_scr_ofs_x + (int)talveliaCanvas.btl_scr_ofs_x2;
								stepY = ((int)this.btl_chr_down_y[chrIdx] - (int)this.btl_chr_down_y[(int)talveliaCanvas.Attack_Target]) * -1 / 5;
								posX += stepX * 5 - stepX * (int)(talveliaCanvas.startbtlaniTime - talveliaCanvas.btlaniTime);
								posY += stepY * 5 - stepY * (int)(talveliaCanvas.startbtlaniTime - talveliaCanvas.btlaniTime);
							}
						}
						// Damage jitter is skipped for monsters whose data entry 19 has bit 64.
						if (talveliaCanvas.draw_dam_num_chk && this.dam_draw_now_chk(chrIdx) != 0 && (this.monster_dat_tbl[chrIdx - talveliaCanvas.btl_ply_max][19] & 64) == 0)
						{
							posY++;
							if (shakeFrame == 0)
							{
								posX--;
							}
							else
							{
								posX++;
							}
						}
						if ((int)talveliaCanvas.btl_pha == 7 && this.target_set_chk(chrIdx) == 1)
						{
							this.nor_3d_init(1);
							this.act_cha_light();
						}
						ptn = (int)this.btl_chr_ptn[chrIdx];
						if ((this.btl_chr_stat[chrIdx] & 32768) != 0)
						{
							ptn = 0;
						}
						// Flag bit 8 pushes the enemy left by 50 px for each step of btlaniTime
						// below 5. The recorded position below applies the same shift.
						if ((this.btl_chr_flg[chrIdx] & 8) == 0)
						{
							if (this.btl_chr_move_x[chrIdx] != 0 || this.btl_chr_move_y[chrIdx] != 0)
							{
								this.mov_chr_x[chrIdx] = (short)posX;
								this.mov_chr_y[chrIdx] = (short)posY;
								this.mov_chr_ptn[chrIdx] = (short)ptn;
							}
							else
							{
								emyPosY = posY;
								// Floating applies only when ude_chk returns 0 and entry 19 lacks
								// bit 64.
								if ((this.btl_chr_flg2[chrIdx] & 4) != 0 && this.ude_chk(chrIdx - talveliaCanvas.btl_ply_max) == 0 && (this.monster_dat_tbl[chrIdx - talveliaCanvas.btl_ply_max][19] & 64) == 0)
								{
									emyPosY += (int)floatOfs;
								}
								this.btl_sub_emy_draw(chrIdx, SCREEN_OFS_X + posX, emyPosY);
							}
						}
						else
						{
							this.btl_sub_emy_draw(chrIdx, SCREEN_OFS_X + posX - 50 * (int)(5 - talveliaCanvas.btlaniTime), posY);
						}
						if ((int)talveliaCanvas.btl_pha == 7 && this.target_set_chk(chrIdx) == 1)
						{
							talveliaCanvas.i3d_flush();
							this.gb_3d_init(1);
						}
						this.nor_3d_init(0);
						if (!talveliaCanvas.chr_move_flg && (((int)talveliaCanvas.btl_pha == 2 && (int)talveliaCanvas.btl_effect != 15) || (int)talveliaCanvas.btl_pha == 6 || (int)talveliaCanvas.btl_pha == 7))
						{
							this.reflect_draw(chrIdx);
						}
					}
					else if ((this.btl_chr_flg[chrIdx] & 32) != 0)
					{
						bool deleteDraw = true;
						this.btl_sub_emy_draw(chrIdx, SCREEN_OFS_X + posX, posY);
						if (this.zako_chk(chrIdx - talveliaCanvas.btl_ply_max))
						{
							deleteDraw = false;
						}
						if ((int)this.btl_emy_no[chrIdx - talveliaCanvas.btl_ply_max] == 26 || (int)this.btl_emy_no[chrIdx - talveliaCanvas.btl_ply_max] == 27)
						{
							deleteDraw = false;
						}
						// btldeathTime is replaced by double_atk_death_time for this draw and put
						// back from tmp at the end, when that timer was not negative.
						tmp = (int)talveliaCanvas.btldeathTime;
						if (talveliaCanvas.double_atk_death_time >= 0)
						{
							talveliaCanvas.btldeathTime = (sbyte)talveliaCanvas.double_atk_death_time;
						}
						work = this.emy_draw_rate_get(chrIdx);
						if (deleteDraw)
						{
							talveliaCanvas.light_reset_flg = 0;
							if (!talveliaCanvas.kibako_open_flg || (this.monster_dat_tbl[chrIdx - (talveliaCanvas.btl_ply_max - talveliaCanvas.keep_mon_num)][19] & 256) == 0)
							{
								talveliaCanvas.light_reset_flg = 1;
								if ((int)talveliaCanvas.btldeathTime <= 0)
								{
									talveliaCanvas.light_reset_dat = 0;
								}
								else
								{
									// The light fades as the death timer falls: 5 gives 1500, 4
									// gives 1200 and 1 gives 300. Zero or less gives 0.
									talveliaCanvas.light_reset_dat = 1500 - (5 - (int)talveliaCanvas.btldeathTime) * 300;
								}
								this.gb_3d_light((int)talveliaCanvas.light_reset_dat);
								talveliaCanvas.tex_draw_mode = 1;
							}
							if ((this.btl_chr_flg2[chrIdx] & 33554432) == 0 && (this.btl_chr_flg[chrIdx] & 1048576) == 0)
							{
								// emy_wep_set is called with 0 before draw_chr_delete and with 1
								// after it, so weapon parts are drawn on both sides of the body.
								this.emy_wep_set(chrIdx, (int)this.btl_emy_no[chrIdx - talveliaCanvas.btl_ply_max], SCREEN_OFS_X + posX + (int)talveliaCanvas.btl_emy_pos_ofs[chrIdx - talveliaCanvas.btl_ply_max][0], posY + (int)talveliaCanvas.btl_emy_pos_ofs[chrIdx - talveliaCanvas.btl_ply_max][1], 0, 1, 0);
								if (this.btl_chr_vector[chrIdx] != 0)
								{
									talveliaCanvas.trans_mode = 4;
								}
								this.draw_chr_delete(this.btl_chr_ptn[chrIdx], SCREEN_OFS_X + posX + (int)talveliaCanvas.btl_emy_pos_ofs[chrIdx - talveliaCanvas.btl_ply_max][0], posY + (int)talveliaCanvas.btl_emy_pos_ofs[chrIdx - talveliaCanvas.btl_ply_max][1], this.btl_chr_img_idx[chrIdx], work, (int)this.btl_chr_top_y[chrIdx], (int)this.btl_chr_down_y[chrIdx] - (int)this.btl_chr_top_y[chrIdx]);
								talveliaCanvas.trans_mode = 0;
								if (talveliaCanvas.light_reset_flg != 0)
								{
									this.gb_3d_light((int)talveliaCanvas.light_reset_dat);
								}
								this.emy_wep_set(chrIdx, (int)this.btl_emy_no[chrIdx - talveliaCanvas.btl_ply_max], SCREEN_OFS_X + posX + (int)talveliaCanvas.btl_emy_pos_ofs[chrIdx - talveliaCanvas.btl_ply_max][0], posY + (int)talveliaCanvas.btl_emy_pos_ofs[chrIdx - talveliaCanvas.btl_ply_max][1], 1, 1, 0);
							}
							talveliaCanvas.light_reset_flg = 0;
						}
						// When the death timer runs out, the death flag bit 32 is cleared. If
						// ude_chk is nonzero, bit 0x100000 is cleared too.
						if ((int)talveliaCanvas.btldeathTime <= 0)
						{
							if (this.ude_chk(chrIdx - talveliaCanvas.btl_ply_max) != 0)
							{
								this.btl_chr_flg[chrIdx] &= -1048577;
							}
							this.btl_chr_flg[chrIdx] &= -33;
							talveliaCanvas.btldeathTime = 0;
						}
						if (talveliaCanvas.double_atk_death_time >= 0)
						{
							talveliaCanvas.double_atk_death_time--;
							// In auto battle the timer drops 4 per frame in total, and going below
							// zero ends the death draw right away.
							if (talveliaCanvas.btl_auto_flg)
							{
								talveliaCanvas.double_atk_death_time -= 3;
								if (talveliaCanvas.double_atk_death_time < 0)
								{
									this.btl_chr_flg[chrIdx] &= -33;
								}
							}
							talveliaCanvas.btldeathTime = (sbyte)tmp;
						}
						talveliaCanvas.i3d_flush();
						this.gb_3d_init(1);
						talveliaCanvas.tex_draw_mode = 0;
					}
					// The enemy's position is always recorded, moving or not, because the HP bars
					// and counters drawn after both passes read it from these arrays.
					this.mov_chr_x[chrIdx] = (short)posX;
					this.mov_chr_y[chrIdx] = (short)posY;
					if ((this.btl_chr_flg[chrIdx] & 8) != 0)
					{
						this.mov_chr_x[chrIdx] = (short)(posX - 50 * (int)(5 - talveliaCanvas.btlaniTime));
					}
				}
				// Sets phase 26 when the acting character has a bit from the mask 16809984, lacks
				// 0x100000, and other_flg bit 4096 is set.
				if ((this.btl_chr_flg[chrIdx] & 1048576) == 0 && (this.btl_chr_flg[chrIdx] & 16809984) != 0 && (talveliaCanvas.other_flg & 4096) != 0 && (int)this.btl_act_que_tbl[0] == chrIdx)
				{
					talveliaCanvas.btl_pha = 26;
				}
				// Reflection is drawn while the timer is nonzero. The timers count down once per
				// frame after both passes.
				if (this.btl_ref_draw_time[chrIdx] != 0)
				{
					this.reflect_draw(chrIdx);
				}
			}
		}
		// The second pass uses the same area order but not the priority table, and draws only the
		// characters recorded with a pattern in the first pass.
		for (area = 0; area < 12; area++)
		{
			chrIdx = 0;
			while (chrIdx < talveliaCanvas.btl_ply_max)
			{
				if (this.btl_chr_area[chrIdx] == area)
				{
					break;
				}
				chrIdx++;
			}
			if (chrIdx == talveliaCanvas.btl_ply_max)
			{
				if (area < 6)
				{
					continue;
				}
				chrIdx = talveliaCanvas.btl_ply_max;
				while (chrIdx < talveliaCanvas.btl_chr_max)
				{
					if (this.btl_chr_area[chrIdx] == 6 + ((area - 6) & 1) * 3 + (area - 6 >> 1))
					{
						break;
					}
					chrIdx++;
				}
			}
			if (chrIdx != talveliaCanvas.btl_chr_max)
			{
				if (this.mov_chr_ptn[chrIdx] != -1)
				{
					if ((this.btl_chr_flg[chrIdx] & 1572864) == 0)
					{
						if (chrIdx < talveliaCanvas.btl_ply_max)
						{
							kageOfs = 0;
							if ((this.btl_chr_flg2[chrIdx] & 4) != 0)
							{
								kageOfs = (int)(floatOfs * -1);
							}
							// A shadow is drawn only when no effect slot is kept in
							// eishou_efe_buf_keep or that slot's effect number is -1.
							if (this.eishou_efe_buf_keep[chrIdx] == -1 || this.efe_buff_data_efe_no[(int)this.eishou_efe_buf_keep[chrIdx]] == -1)
							{
								talveliaCanvas.reset_clip();
								setColor(0);
								// This test holds only for pattern 0. That pattern gets a plain 28
								// by 10 rounded shadow placed from its size, raised by jumpOfs for
								// the acting character under command 1.
								if ((int)this.mov_chr_ptn[chrIdx] >= 0 && (int)this.mov_chr_ptn[chrIdx] <= 0)
								{
									int shadowX = (((int)talveliaCanvas.all_ptn[(int)this.mov_chr_ptn[chrIdx] * 4 + 2] & 65535) - 14) / 2;
									int shadowY = ((int)talveliaCanvas.all_ptn[(int)this.mov_chr_ptn[chrIdx] * 4 + 3] & 65535) - 3;
									setColor(96u);
									if ((int)talveliaCanvas.btl_com_dat == 1 && (int)this.btl_act_que_tbl[0] == chrIdx)
									{
										fillRoundRect(SCREEN_OFS_X + (int)this.mov_chr_x[chrIdx] + shadowX, (int)this.mov_chr_y[chrIdx] - jumpOfs + shadowY + kageOfs, 28, 10, 28, 10);
									}
									else
									{
										fillRoundRect(SCREEN_OFS_X + (int)this.mov_chr_x[chrIdx] + shadowX, (int)this.mov_chr_y[chrIdx] + shadowY + kageOfs, 28, 10, 28, 10);
									}
									setColor(0);
								}
								else
								{
									int kageJump2 = 0;
									if ((int)talveliaCanvas.btl_com_dat == 1 && (int)this.btl_act_que_tbl[0] == chrIdx)
									{
										kageJump2 = jumpOfs;
									}
									this.chr_kage_draw((int)this.btl_chr_vector[chrIdx], (int)this.mov_chr_ptn[chrIdx], SCREEN_OFS_X + (int)this.mov_chr_x[chrIdx], (int)this.mov_chr_y[chrIdx], kageOfs, kageJump2);
								}
							}
							if (this.btl_chr_vector[chrIdx] != 0)
							{
								talveliaCanvas.trans_mode = 4;
							}
							// Flag bit 134217728 turns off mirroring.
							if ((this.btl_chr_flg[chrIdx] & 134217728) != 0)
							{
								talveliaCanvas.trans_mode = 0;
							}
							// Draws an afterimage trail for the acting character under command 1
							// with flg2 bit 2048. Slot 0 holds last frame's position and slot 1
							// the one before. Each is drawn in mode 1, then slot 0 moves into slot
							// 1 and is marked empty with -1.
							if ((int)talveliaCanvas.btl_com_dat == 1 && (int)this.btl_act_que_tbl[0] == chrIdx && (this.btl_chr_flg2[chrIdx] & 2048) != 0)
							{
								if ((int)talveliaCanvas.atk_btl_dat_keep[1][0] != -1)
								{
									talveliaCanvas.draw_ptn_img_scale((int)talveliaCanvas.atk_btl_dat_keep[1][0], SCREEN_OFS_X + (int)talveliaCanvas.atk_btl_dat_keep[1][1], (int)talveliaCanvas.atk_btl_dat_keep[1][2], (int)talveliaCanvas.all_idx[(int)this.mov_chr_ptn[chrIdx]], 100, 1);
									talveliaCanvas.atk_btl_dat_keep[1][0] = -1;
								}
								if ((int)talveliaCanvas.atk_btl_dat_keep[0][0] != -1)
								{
									talveliaCanvas.draw_ptn_img_scale((int)talveliaCanvas.atk_btl_dat_keep[0][0], SCREEN_OFS_X + (int)talveliaCanvas.atk_btl_dat_keep[0][1], (int)talveliaCanvas.atk_btl_dat_keep[0][2], (int)talveliaCanvas.all_idx[(int)this.mov_chr_ptn[chrIdx]], 100, 1);
									talveliaCanvas.atk_btl_dat_keep[1][0] = talveliaCanvas.atk_btl_dat_keep[0][0];
									talveliaCanvas.atk_btl_dat_keep[1][1] = talveliaCanvas.atk_btl_dat_keep[0][1];
									talveliaCanvas.atk_btl_dat_keep[1][2] = talveliaCanvas.atk_btl_dat_keep[0][2];
									talveliaCanvas.atk_btl_dat_keep[0][0] = -1;
								}
							}
							// While the scroll is not settled, the sprite goes through
							// drawTex3D_old with mirroring as 0 or 1 and no weapon.
							if (talveliaCanvas.btl_scr_ofs_x != talveliaCanvas.btl_scr_ofs_x_sub)
							{
								talveliaCanvas.drawTex3D_old((int)this.mov_chr_ptn[chrIdx], SCREEN_OFS_X + (int)this.mov_chr_x[chrIdx], (int)this.mov_chr_y[chrIdx], 0, 0, 100, 0, talveliaCanvas.trans_mode / 4);
							}
							else
							{
								talveliaCanvas.draw_ptn_img_scale((int)this.mov_chr_ptn[chrIdx], SCREEN_OFS_X + (int)this.mov_chr_x[chrIdx], (int)this.mov_chr_y[chrIdx], (int)talveliaCanvas.all_idx[(int)this.mov_chr_ptn[chrIdx]], 100, 0);
								this.draw_wep((int)this.mov_chr_ptn[chrIdx], SCREEN_OFS_X + (int)this.mov_chr_x[chrIdx], (int)this.mov_chr_y[chrIdx], 0);
							}
							// While atk_btl_wait is nonzero, this frame's pattern and position
							// fill slot 0 for next frame's trail.
							if (talveliaCanvas.atk_btl_wait != 0)
							{
								talveliaCanvas.atk_btl_dat_keep[0][0] = this.mov_chr_ptn[chrIdx];
								talveliaCanvas.atk_btl_dat_keep[0][1] = this.mov_chr_x[chrIdx];
								talveliaCanvas.atk_btl_dat_keep[0][2] = this.mov_chr_y[chrIdx];
							}
							talveliaCanvas.trans_mode = 0;
						}
						else if (!this.dam_tenmetu_flg[chrIdx - talveliaCanvas.btl_ply_max])
						{
							this.btl_sub_emy_draw(chrIdx, SCREEN_OFS_X + (int)this.mov_chr_x[chrIdx], (int)this.mov_chr_y[chrIdx]);
						}
						else
						{
							// dam_tenmetu_flg skips one draw and clears itself, which makes the
							// enemy blink.
							this.dam_tenmetu_flg[chrIdx - talveliaCanvas.btl_ply_max] = false;
						}
						// Clearing the pattern keeps this character from being drawn twice in this
						// pass.
						this.mov_chr_ptn[chrIdx] = -1;
						if (this.btl_ref_draw_time[chrIdx] != 0)
						{
							this.reflect_draw(chrIdx);
						}
					}
				}
			}
		}
		for (chrIdx = 0; chrIdx < talveliaCanvas.btl_chr_max; chrIdx++)
		{
			// The reflection timers only reach zero: each frame takes off 1 until 0.
			if (this.btl_ref_draw_time[chrIdx] > 0)
			{
				this.btl_ref_draw_time[chrIdx] -= 1;
			}
		}
		if (talveliaCanvas.btlemyTime != 0)
		{
			talveliaCanvas.btlemyTime -= 1;
		}
		talveliaCanvas.i3d_flush();
		this.tag_sel_draw();
		// HP bars and counters are drawn only once the scroll offset equals btl_scr_ofs_x_sub.
		if (talveliaCanvas.btl_scr_ofs_x == talveliaCanvas.btl_scr_ofs_x_sub)
		{
			chrIdx = talveliaCanvas.btl_ply_max;
			while (chrIdx < talveliaCanvas.btl_chr_max)
			{
				if (this.btl_chr_hp[chrIdx] > 0 || (this.btl_chr_flg[chrIdx] & 32) != 0)
				{
					if (!talveliaCanvas.chr_move_flg)
					{
						// In phases 2, 6 and 7, a bar is drawn for an enemy whose bar flag is set,
						// or when the actor lacks flag bit 4 and the phase is none of the excluded
						// ones. The actor must also be a party member, unless the bar flag is set.
						if (((int)talveliaCanvas.btl_pha == 2 || (int)talveliaCanvas.btl_pha == 6 || (int)talveliaCanvas.btl_pha == 7) && (this.dam_bar_write_flg[chrIdx - talveliaCanvas.btl_ply_max] || ((this.btl_chr_flg[(int)this.btl_act_que_tbl[0]] & 4) == 0 && (int)talveliaCanvas.btl_pha != 5 && (int)talveliaCanvas.btl_pha != 32 && (int)talveliaCanvas.btl_pha != 4 && (int)talveliaCanvas.btl_pha != 12 && (int)talveliaCanvas.btl_pha != 33 && (int)talveliaCanvas.btl_pha != 27) || (int)talveliaCanvas.btl_pha == 6 || (int)talveliaCanvas.btl_pha == 7) && ((int)this.btl_act_que_tbl[0] < talveliaCanvas.btl_ply_max || this.dam_bar_write_flg[chrIdx - talveliaCanvas.btl_ply_max]))
						{
							posY = (int)this.mov_chr_y[chrIdx];
							this.emy_hp_bar_draw(chrIdx, SCREEN_OFS_X + (int)this.mov_chr_x[chrIdx], posY);
						}
					}
					if ((this.btl_chr_flg[chrIdx] & 1048576) == 0 && (this.btl_chr_flg[chrIdx] & 67108864) != 0)
					{
						posY = (int)this.mov_chr_y[chrIdx] - 3;
						// Enemies shorter than 30 get their counter 5 px higher, and it is never
						// drawn above y 25.
						if ((int)this.btl_chr_height[chrIdx] < 30)
						{
							posY -= 5;
						}
						if (posY < 25)
						{
							posY = 25;
						}
						this.draw_kazu_img((int)(9 - talveliaCanvas.btl_chr_stat_counter[chrIdx][15]), 1, SCREEN_OFS_X + (int)this.mov_chr_x[chrIdx] - 3 + (int)this.btl_chr_width[chrIdx] / 2 * this.emy_draw_rate_get(chrIdx) / 100, posY, 0, 1);
					}
				}
				chrIdx++;
			}
		}
		if (!talveliaCanvas.btl_result_flg)
		{
			talveliaCanvas.draw_3d_flg = false;
			if ((int)talveliaCanvas.btl_com_dat == 2 || (int)talveliaCanvas.btl_com_dat == 9)
			{
				// Commands 2 and 9 with skill 37 run the queue check before the late effect draw.
				// queMoved stops the second call at the end of the frame.
				if ((int)talveliaCanvas.skillIdxSta == 37)
				{
					this.que_tbl_move_chk(1);
					queMoved = true;
				}
			}
			this.draw_req_effect(3, 500);
			talveliaCanvas.i3d_flush();
			talveliaCanvas.draw_counter = 0;
		}
		if ((int)talveliaCanvas.btl_pha == 4)
		{
			switch ((int)talveliaCanvas.btl_effect)
			{
			case 24:
				// Effect 24 counts btlaniTime down and moves to phase 5 when it reaches zero.
				if (talveliaCanvas.btlaniTime != 0)
				{
					talveliaCanvas.btlaniTime--;
				}
				if (talveliaCanvas.btlaniTime <= 0)
				{
					talveliaCanvas.btl_pha = 5;
				}
				break;
			case 13:
			case 14:
			case 20:
				work = 0;
				// atk_kouka_wait stays 0 while the animation has 2 or more frames left.
				if (talveliaCanvas.btlaniTime >= 2)
				{
					this.atk_kouka_wait = 0;
				}
				chrIdx = 0;
				while (chrIdx < talveliaCanvas.tag_set_idx_max)
				{
					// Each filled target slot sets Attack_Target and draws its effect, and work
					// counts those slots. With no targets, phase 32 is forced so the phase cannot
					// stall.
					if ((int)this.btl_tag_set_tbl[chrIdx] != -1)
					{
						talveliaCanvas.Attack_Target = this.btl_tag_set_tbl[chrIdx];
						tmp = (int)talveliaCanvas.Attack_Target;
						this.btl_efe_draw(tmp, work);
						work++;
					}
					chrIdx++;
				}
				if (work == 0)
				{
					if (IApplication.DebugMode())
					{
						Log.debug("ATTACK_ANIMATION 無限ループ回避処理実行");
					}
					talveliaCanvas.btl_pha = 32;
				}
				talveliaCanvas.atk_hit_draw_flg = false;
				break;
			case 21:
				// Effect 21 keeps flag bit 8 on the actor while the animation runs, which makes it
				// draw sliding out. At zero the actor is removed from the battle.
				if ((int)talveliaCanvas.btlaniTime != 0)
				{
					this.btl_chr_flg[(int)this.btl_act_que_tbl[0]] |= 8;
				}
				else
				{
					this.area_data_del((int)this.btl_act_que_tbl[0]);
					talveliaCanvas.btl_mst_max -= 1;
					talveliaCanvas.btl_chr_death++;
					this.btl_chr_hp[(int)this.btl_act_que_tbl[0]] = 0;
					this.btl_chr_flg[(int)this.btl_act_que_tbl[0]] = 0;
					// The actor's HP and flags are cleared outright, and only the bits kept by
					// these masks survive in btl_chr_flg2 and btl_chr_stat.
					this.btl_chr_flg2[(int)this.btl_act_que_tbl[0]] &= -2126511102;
					this.btl_chr_stat[(int)this.btl_act_que_tbl[0]] &= -32768;
					// Position 0 counts toward forward_cnt and any other position toward back_cnt.
					if ((int)this.btl_chr_pos[(int)this.btl_act_que_tbl[0]] == 0)
					{
						talveliaCanvas.forward_cnt -= 1;
					}
					else
					{
						talveliaCanvas.back_cnt -= 1;
					}
					this.btl_emy_pos_chg_chk();
					chrIdx = 0;
					// Shifts the action queue left by one to remove its head. The bound already
					// counts the death added above.
					while (chrIdx < (int)(talveliaCanvas.btl_chr_max - talveliaCanvas.btl_chr_death))
					{
						this.btl_act_que_tbl[chrIdx] = this.btl_act_que_tbl[chrIdx + 1];
						chrIdx++;
					}
					// When the only monsters left are the takara_num ones, phase 5 starts with
					// other_flg bit 16. Otherwise phase 1 starts again with every enemy bar flag
					// cleared.
					if ((int)talveliaCanvas.btl_mst_max - (int)talveliaCanvas.takara_num == 0)
					{
						talveliaCanvas.btl_pha = 5;
						talveliaCanvas.other_flg |= 16;
					}
					else
					{
						talveliaCanvas.btl_pha = 1;
						talveliaCanvas.act_chr_flg = false;
						chrIdx = talveliaCanvas.btl_ply_max;
						while (chrIdx < talveliaCanvas.btl_chr_max)
						{
							this.dam_bar_write_flg[chrIdx - talveliaCanvas.btl_ply_max] = false;
							chrIdx++;
						}
					}
				}
				break;
			default:
				// The end-of-skill effects are polled only when text flag bits 0 and 1 are both
				// clear. kageOfs and area are reused here as the sound choice and the count of
				// targets.
				if ((talveliaCanvas.btl_moji_flg & 3) == 0)
				{
					talveliaCanvas.hatudo_idx = this.btl_act_que_tbl[0];
					kageOfs = 0;
					area = 0;
					chrIdx = 0;
					while (chrIdx < talveliaCanvas.tag_set_idx_max)
					{
						if ((int)this.btl_tag_set_tbl[chrIdx] != -1)
						{
							talveliaCanvas.Attack_Target = this.btl_tag_set_tbl[chrIdx];
							work = this.skill_effect_draw_end((int)talveliaCanvas.Attack_Target);
							// A result of 2 is kept once seen. Otherwise the last nonzero result
							// wins, and it later picks sound 13 for 1 or 14 for 2.
							if (work != 0 && kageOfs != 2)
							{
								kageOfs = work;
							}
							area++;
						}
						chrIdx++;
					}
					// With no targets and all effects finished, phase 32 is forced so the phase
					// does not wait forever.
					if (area == 0 && this.efe_end_chk())
					{
						talveliaCanvas.btl_pha = 32;
						if (IApplication.DebugMode())
						{
							Log.debug("skill_effect_draw_end 無限ループ回避処理実行");
						}
					}
				}
				if (kageOfs == 1)
				{
					this.snd_req_sub(13, 1);
				}
				else if (kageOfs == 2)
				{
					this.snd_req_sub(14, 1);
				}
				break;
			}
		}
		else if ((int)talveliaCanvas.btl_pha == 33)
		{
			work = 0;
			chrIdx = 0;
			while (chrIdx < talveliaCanvas.tag_set_idx_max)
			{
				if ((int)this.btl_tag_set_tbl[chrIdx] != -1)
				{
					// Phase 33 draws a status change on each target that ace_shade_chk passes.
					// With none drawn, it falls through to phase 32.
					if (this.ace_shade_chk((int)this.btl_tag_set_tbl[chrIdx]) == 0)
					{
						this.stat_chg_draw((int)this.btl_tag_set_tbl[chrIdx]);
						work++;
					}
				}
				chrIdx++;
			}
			// btlaniTime counts down here only while btl_move_wait is zero or less.
			if (talveliaCanvas.btl_move_wait <= 0)
			{
				talveliaCanvas.btlaniTime--;
			}
			if (work == 0)
			{
				if (IApplication.DebugMode())
				{
					Log.debug("ATTACK_ANIMATION 無限ループ回避処理実行");
				}
				talveliaCanvas.btl_pha = 32;
			}
		}
		else if (!talveliaCanvas.chr_move_flg && (((int)talveliaCanvas.btl_pha == 2 && (int)talveliaCanvas.btl_effect != 15) || (int)talveliaCanvas.btl_pha == 6 || (int)talveliaCanvas.btl_pha == 7))
		{
			this.btl_stat_ptn_draw(0);
		}
		if (talveliaCanvas.dam_ani_time != 0)
		{
			this.gb_3d_init(1);
			chrIdx = 0;
			while (chrIdx < talveliaCanvas.btl_chr_max)
			{
				if ((int)this.btl_chr_hp[chrIdx] > 0)
				{
					// Searches the damage requests after stan_chk_dam_idx for one aimed at this
					// character with a nonzero value in column 2 or in req_dam_tbl_num. If the
					// loop reaches dam_req_idx_max, nothing was found.
					for (tmp = talveliaCanvas.stan_chk_dam_idx + 1; tmp < talveliaCanvas.dam_req_idx_max; tmp++)
					{
						if (chrIdx == (int)talveliaCanvas.req_dam_tbl[tmp][0] && (talveliaCanvas.req_dam_tbl[tmp][2] != 0 || (int)this.req_dam_tbl_num[tmp] != 0))
						{
							break;
						}
					}
					if (tmp != talveliaCanvas.dam_req_idx_max)
					{
						work = chrIdx;
						// A reflected hit is credited to the current actor. Damage to a party
						// member ends the damage animation at once: 1 here, 0 after the count
						// below.
						if (this.reflect_chk(work) != 0)
						{
							work = (int)this.btl_act_que_tbl[0];
						}
						// The hit sound plays once, when dam_ani_time is 3, or 4 in auto battle.
						// It is left out for command 1 and when ace_shade_chk is nonzero.
						if ((int)talveliaCanvas.btl_com_dat != 1 && this.ace_shade_chk(work) == 0 && (talveliaCanvas.dam_ani_time == 3 || (talveliaCanvas.btl_auto_flg && talveliaCanvas.dam_ani_time == 4)))
						{
							this.snd_req_sub(13, 1);
						}
						if (work < talveliaCanvas.btl_ply_max)
						{
							talveliaCanvas.dam_ani_time = 1;
						}
					}
				}
				chrIdx++;
			}
			talveliaCanvas.i3d_flush();
			// dam_ani_time drops by 1 per frame, and auto battle ends it at once.
			talveliaCanvas.dam_ani_time -= 1;
			if (talveliaCanvas.btl_auto_flg)
			{
				talveliaCanvas.dam_ani_time = 0;
			}
		}
		if ((int)talveliaCanvas.btl_pha == 4 || (int)talveliaCanvas.btl_pha == 30)
		{
			// The timers advance unless an enemy is acting with effect 24 and btlemyTime is still
			// running. Auto battle always advances them.
			if (talveliaCanvas.btlemyTime == 0 || (int)this.btl_act_que_tbl[0] < talveliaCanvas.btl_ply_max || (int)talveliaCanvas.btl_effect != 24 || talveliaCanvas.btl_auto_flg)
			{
				// atk_btl_wait counts down first. btlaniTime only counts once the wait is zero and
				// btl_move_wait is not positive.
				if (talveliaCanvas.atk_btl_wait != 0)
				{
					talveliaCanvas.atk_btl_wait--;
				}
				if (talveliaCanvas.atk_btl_wait == 0)
				{
					if (talveliaCanvas.btlaniTime > 0 && talveliaCanvas.btl_move_wait <= 0)
					{
						talveliaCanvas.btlaniTime--;
						// During kaiwa_flg, auto battle doubles the speed. Input matching joyTrg
						// mask 1048608 after at least 10 elapsed frames skips to zero, and a
						// negative value is clamped to zero.
						if (talveliaCanvas.kaiwa_flg)
						{
							if (talveliaCanvas.btl_auto_flg)
							{
								talveliaCanvas.btlaniTime--;
							}
							if (((int)(talveliaCanvas.startbtlaniTime - talveliaCanvas.btlaniTime) >= 10 && (talveliaCanvas.joyTrg & 1048608) != 0) || (int)talveliaCanvas.btlaniTime < 0)
							{
								talveliaCanvas.btlaniTime = 0;
							}
						}
					}
					// btlaniTime2 counts down and stops at -1.
					if (talveliaCanvas.btlaniTime2 > -1)
					{
						talveliaCanvas.btlaniTime2--;
					}
				}
			}
		}
		// The queue check runs exactly once per frame, here unless the skill 37 path already ran
		// it.
		if (!queMoved)
		{
			this.que_tbl_move_chk(1);
		}
		// pt_mov_idx cycles 0 to 15.
		talveliaCanvas.pt_mov_idx++;
		if (talveliaCanvas.pt_mov_idx >= 16)
		{
			talveliaCanvas.pt_mov_idx = 0;
		}
	}
}

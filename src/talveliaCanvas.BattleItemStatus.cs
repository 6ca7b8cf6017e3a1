/*
 * Battle-side routines that share the partial class's per-character arrays, where player slots
 * come first (0 to btl_ply_max - 1) and enemy slots follow up to btl_chr_max, along with the
 * scr_hensu/scr_flg save arrays and the current skill index skillIdxSta. Item use consumes stock,
 * picks a command kind and targets, and queues effect animations; stat changes clip the buff
 * value, set the icon flag pairs and arm a timed counter through stat_counter_set, which
 * stat_counter_reset later ticks and randomly expires. Drawing code reads those same flags to
 * place status icons, reflect markers and a fading top-of-screen message queue, while equipment
 * and target checks return counts or 0/1 flags for other battle logic.
 */
using System;

public partial class talveliaCanvas : UnityEngine.MonoBehaviour {

	/// <summary>
	/// Mode 0 treats the item as a skill (command kind, skill targets), any other mode as a direct
	/// item; both set the actor's wait flag, may queue effects and log the item name.
	/// </summary>
	private void btl_item_use_dat_set(int i_idx, int mode, int tag) {
		int[] star_pos = new int[2];
		int i, j;
		int num, num_end, ef;
		{

			btl_com_dat = 3;
			btl_effect = 14;
			btl_pha = 4;
			// srnd() % 100 < 33 matches 33 of the 100 values, so an actor with armor 359 equipped
			// keeps the item roughly one use in three; the empty branch skips consumption.
			if (chr_amr_chk(btl_act_que_tbl[0], 359) != 0 && srnd() % 100 < 33) {
			} else {
				// The stock count of an item lives in scr_flg at 560 plus the item number.
				scr_flg[560 + have_item_list[i_idx]]--;
				// The list is rebuilt only when the count reaches zero and the item number is
				// below 50; higher-numbered items stay listed at zero.
				if (scr_flg[560 + have_item_list[i_idx]] == 0 && have_item_list[i_idx] < 50) {
					have_item_list_reset();
				}
			}
			btl_chr_flg[btl_act_que_tbl[0]] |= 268435456;
			if (mode == 0) {
				moji_time = 9 * 2 + 2;
				skillIdxSta = item_effect_no_tbl[have_item_list[i_idx]][3];
				// Skill type 3 or 1 in column 2 selects command 9, anything else command 2;
				// zen_tag_chk treats both as skill commands.
				if (skill_data_tbl[skillIdxSta][2] == 3 || skill_data_tbl[skillIdxSta][2] == 1) {
					btl_com_dat = 9;
				} else {
					btl_com_dat = 2;
				}
				btl_target_reset();
				skl_target_set(tag);
				tag_req_wait_set(tag);
				// Effects are queued only when sys_save[9] is 1; targets, waits and the log entry
				// are set either way.
				if (sys_save[9] == 1) {
					i = 0;
					while (i < tag_set_idx_max) {

						{
							if (btl_tag_set_tbl[i] != -1) {
								star_pos[0] = 0;
								star_pos[1] = 0;
								// A negative effect number means the absolute value is requested
								// and the loop stops after the first filled target slot, e.g. -12
								// plays effect 12 once.
								ef = item_effect_no_tbl[have_item_list[i_idx]][0];
								if (ef < 0) {
									ef *= -1;
								}
								pos_mov_efe_chk(ef, btl_tag_set_tbl[i] + 1, star_pos);
								// Characters are passed as index + 1, with a delay of 4 plus the
								// per-target wait set by tag_req_wait_set; a -1 result leaves
								// battle_efe_idx at its earlier value.
								j = effect_request(ef, star_pos[0], star_pos[1], btl_tag_set_tbl[i] + 1, 4 + btl_req_wait_time[btl_tag_set_tbl[i]]);
								if (j != -1) {
									battle_efe_idx = (short) j;
								}
								if (item_effect_no_tbl[have_item_list[i_idx]][0] < 0) {
									break;
								}
							}
						}
					i++;}
				}
			} else {
				moji_time = 4;
				btl_damage_point = -1;
				// btl_damage_point becomes 1 only when bit 1 of column 1 is set and heal kind 1 or
				// 2 is positive, otherwise it stays -1.
				if ((item_effect_no_tbl[have_item_list[i_idx]][1] & 1) != 0) {
					if (get_item_heal(have_item_list[i_idx], 1) > 0 || get_item_heal(have_item_list[i_idx], 2) > 0) {
						btl_damage_point = 1;
					}
				}
				tag_req_wait_set(tag);
				if (sys_save[9] == 1) {
					// A player target covers slots 0 to btl_ply_max - 1, an enemy target covers
					// btl_ply_max to btl_chr_max - 1.
					num = 0;
					num_end = btl_ply_max;
					if (tag >= btl_ply_max) {
						num = btl_ply_max;
						num_end = btl_chr_max;
					}
					// Column 1 bits in this mask, or heal kind 11, play the effect on every living
					// member of the target's side; otherwise one effect plays on tag alone.
					if ((item_effect_no_tbl[have_item_list[i_idx]][1] & 1075380224) != 0 || get_item_heal(have_item_list[i_idx], 0) == 11) {
						i = num;
						while (i < num_end) {

							{
								if (btl_chr_hp[i] > 0) {
									star_pos[0] = 0;
									star_pos[1] = 0;
									ef = item_effect_no_tbl[have_item_list[i_idx]][0];
									if (ef < 0) {
										ef *= -1;
									}
									pos_mov_efe_chk(ef, i + 1, star_pos);
									battle_efe_idx = (short) effect_request(ef, star_pos[0], star_pos[1], i + 1, 4 + btl_req_wait_time[i]);
								}
								// This test sits outside the HP check, so a negative effect number
								// ends the loop after the side's first slot whether or not that
								// character was alive.
								if (item_effect_no_tbl[have_item_list[i_idx]][0] < 0) {
									break;
								}
							}
						i++;}
					} else {
						// Column 0 is passed as stored here, without taking its absolute value,
						// and with no position offset or extra wait.
						battle_efe_idx = (short) effect_request(item_effect_no_tbl[have_item_list[i_idx]][0], 0, 0, tag + 1, 4);
					}
				}
			}
		}
		btl_msg_log_set((new System.Text.StringBuilder()).Append(item_nam_tbl[have_item_list[i_idx]]).ToString(), "", -1);
	}

	/// <summary>
	/// For party slot idx, role ms scans its block of 20 skills (ms 2 scans 40..59) and learns each
	/// whose column 6 level is at most the role's level value plus one and whose bit (i + 1) in the
	/// 15-entry bitfield at 361 + ms * 15 is still clear.
	/// </summary>
	private void magic_master_chk2(int idx) {
		int[] yakusyoku_idx_tbl = new int[] { 0, 20, 40, 60, 80 };
		int i;
		int ms = scr_hensu[262 + idx];
		// ms must be 0..3, since ms + 1 indexes the five-entry table.
		i = yakusyoku_idx_tbl[ms];
		while (i < yakusyoku_idx_tbl[ms + 1]) {

			{
				if (    skill_data_tbl[i][6] <= scr_hensu[282 + ms] + 1 && sint_bit_get(scr_hensu, 361 + ms * 15, 15, i + 1) == 0) {
					sint_bit_set(ref scr_hensu, 361 + ms * 15, 15, i + 1, 1);
					int skill_num = now_get_skill_max(idx);
					// Only the first 30 new skills are recorded for display, but the learned bit
					// and the skill list are updated regardless.
					if (skill_num < 30) {
						btl_get_skill[idx][skill_num] = (short)(i + 1);
					}

					have_skill_list_add(ms, i);
				}
			}
		i++;}
	}


	/// <summary>
	/// Entries store skill index + 1, so 0 marks an empty slot in each of the four 30-entry rows.
	/// </summary>
	private void get_skill_tbl_clear() {
		int i;
		int j;
		for (i = 0; i < 4; i++) {
			get_skill_tbl_idx[i] = 0;
			for (j = 0; j < 30; j++) {
				btl_get_skill[i][j] = 0;
			}
		}
	}




	/// <summary>
	/// Draws num minus signs from x leftward, spaced 10 px for img_no 0 or 14 px for img_no 1; col
	/// picks one of three patterns, so img_no 1 with num 3 draws at x, x - 14 and x - 28.
	/// </summary>
	private void minus_draw(int x, int y, int num, int col, int img_no) {
		int i;
		int[] tont_sita_x = new int[] { 9, 10 };
		int[] minus_width = new int[] { 10, 14 };
		int[] minus_img = new int[] { 14, 29, 59 };
		int base_x = tont_sita_x[img_no];
		for (i = 0; i < num; i++) {
			draw_ptn(minus_img[col], x - minus_width[img_no] * i, y);
		}
	}

	/// <summary>
	/// Subtracts num from the role's remaining experience (a value held in two scr_hensu entries
	/// via sint_*) and returns how many levels it earned in this call; a zero value at 287 + role
	/// skips everything and returns 0.
	/// </summary>
	private int exp_dat_set(int i, int num) {
		int lv_up_num = 0;
		int point_num = 0;
		int arraypoint;
		arraypoint = scr_hensu[262 + i];
		if (scr_hensu[287 + arraypoint] > 0) {
			sint_add(ref scr_hensu, 615 + arraypoint * 2, 0 - num);
			// Each pass adds the next level's requirement back, so remaining 30 and num 100 gives
			// -70, and if the next level needs 50 the value becomes -20, still owed, so another
			// level is added.
			while (sint_get(scr_hensu, 615 + arraypoint * 2) <= 0) {

				{
					// Level plus pending level-ups in lvup_cnt[3][i], which carries over between
					// calls, is capped at 98; reaching it zeroes the remainder and stops.
					if (scr_hensu[282 + arraypoint] + lvup_cnt[3][i] >= 98) {
						sint_set(ref scr_hensu, 615 + arraypoint * 2, 0);
						break;
					}
					sint_add(ref scr_hensu, 615 + arraypoint * 2, ply_next_lv[scr_hensu[282 + arraypoint] + lvup_cnt[3][i] + 1]);
					lvup_cnt[3][i]++;
					lv_up_num++;
					point_num += 5;
				}
			}
		}
		return lv_up_num;
	}


	/// <summary>
	/// Returns 0 for every input; none of the arguments is read.
	/// </summary>
	private int lv_up_cap_chk(int chr, int lv, int mode) {
		int ret = 0;
		return ret;
	}




	/// <summary>
	/// Mode 0 counts how many of the four stat pairs (agility 1|16, strength 2|32, defence 4|64,
	/// mind 8|128) have any bit set, each pair counting once; other modes count set bits among the
	/// four counter icons, so the result is 0..4.
	/// </summary>
	private int st_icon_draw_num_get(int idx, int mode) {
		int ret = 0;
		int i;
		short[] max_icon_tbl = new short[] { 512, 1024, 8192, 16384 };
		if (mode == 0) {
			if ((btl_chr_stat[idx] & (1 | 16)) != 0) {
				ret++;
			}
			if ((btl_chr_stat[idx] & (2 | 32)) != 0) {
				ret++;
			}
			if ((btl_chr_stat[idx] & (4 | 64)) != 0) {
				ret++;
			}
			if ((btl_chr_stat[idx] & (8 | 128)) != 0) {
				ret++;
			}
		} else {
			for (i = 0; i < max_icon_tbl.Length; i++) {
				if ((btl_chr_stat[idx] & max_icon_tbl[i]) != 0) {
					ret++;
				}
			}
		}
		return ret;
	}


	/// <summary>
	/// Draws |num / 20| arrows stacked 4 px apart and centred on y, pattern 209 drifting with tim
	/// for positive num and 210 the other way otherwise; num 45 gives 2 arrows at offsets -2 and
	/// +2, num -19 gives none.
	/// </summary>
	private void draw_stat_cur(int num, int tim, int x, int y) {
		int i, img, addy;
		int h = Math.Abs(num / 20);
		if (num > 0) {
			y--;
			addy = 1;
			img = 209;
		} else {
			y++;
			addy = -1;
			img = 210;
		}
		for (i = 0; i < h; i++) {
			draw_ptn(img, x, y + tim * addy + i * 4 - (h - 1) * 2);
		}
	}

	/// <summary>
	/// Mode 2 draws icons for living players and mode 0 for living enemies; ph flips every two
	/// sysTim ticks to bob the arrows.
	/// </summary>
	private void btl_stat_ptn_draw(int mode) {
		int[] max_icon_tbl = new int[] { 512, 1024, 8192, 16384 };
		int[] cnt_icon_tbl = new int[] { 141, 140, 142, 139 };
		byte[] tim_icon_tbl = new byte[] { 0, 1, 2, 1 };
		int i, j, x, y, is_num, cnum, cnt, c, ph, pp;
		// y_ofs is declared outside the loop, so an adjustment made for one enemy carries to every
		// character drawn after it.
		int y_ofs = 0;
		is_num = 0;
		ph = (sysTim & 2) >> 1;
		pp = tim_icon_tbl[(sysTim & 7) >> 1];
		i = 0;
		while (i < btl_chr_max) {


			{
				if (btl_chr_hp[i] > 0) {
					if (i >= btl_ply_max) {
						if (btl_emy_no[i - btl_ply_max] == 26 || btl_emy_no[i - btl_ply_max] == 27) {
							y_ofs -= 40;
						}
						if (btl_emy_no[i - btl_ply_max] == 12 || btl_emy_no[i - btl_ply_max] == 25) {
							y_ofs += 191;
						}
					}
					if (i < btl_ply_max && mode == 2 || i >= btl_ply_max && mode == 0) {
						j = st_icon_draw_num_get(i, 0);
						cnt = st_icon_draw_num_get(i, 1);
						if (cnt > 0) {
							// cw is half the row width at 16 px per icon, so enemy rows are
							// centred on btl_chr_down_x; 3 icons start 23 px left of it.
							int cw = cnt * 16 / 2;
							is_num = 0;
							for (c = 0; c < max_icon_tbl.Length; c++) {
								if ((btl_chr_stat[i] & max_icon_tbl[c]) != 0) {
									if (i < btl_ply_max) {
										x = 646;
										y = 485 + 42 * i;
									} else {
										x = btl_chr_down_x[i] - (cw - 1);
										y = mov_chr_y[i];
										int abase_y = 4;
										if ((btl_chr_flg2[i] & 4) != 0) {
											y -= 10;
										}
										y -= abase_y;
										// Enemy icon rows are clamped so the final y is never
										// above 26.
										if (y < 21) {
											y = 21;
										}
										y += 5;
									}
									draw_ptn(cnt_icon_tbl[c], SCREEN_OFS_X + x + is_num * 16, y + y_ofs);
									is_num++;
								}
							}
						}
						if (j > 0) {
							int wi = 24;
							// For enemies the row ends near btl_chr_down_x: with j = 2, wt = 47
							// and icons start at down_x - 46 and down_x - 22.
							int wt = j * wi - 1;
							if (i < btl_ply_max) {
								x = 646 + 68;
								y = 485 + 42 * i;
							} else {
								x = btl_chr_down_x[i] - (wt - 1);
								// Sits above the enemy's drawn top, using its height scaled by the
								// emy_draw_rate_get percentage plus 18 px.
								y = btl_chr_down_y[i] - btl_chr_height[i] * emy_draw_rate_get(i) / 100 + 8 + 10;
							}
							cnum = 0;
							// Icons are drawn in strength, defence, mind, agility order, each
							// followed by arrows from that stat's buff value centred 12 px into
							// the 24 px cell.
							if ((btl_chr_stat[i] & (2 | 32)) != 0) {
								draw_ptn(205, SCREEN_OFS_X + x + cnum * wi, y + y_ofs);
								draw_stat_cur(btl_chr_add_str[i], ph, SCREEN_OFS_X + x + 12 + cnum * wi, y + 3 + y_ofs);
								cnum++;
							}
							if ((btl_chr_stat[i] & (4 | 64)) != 0) {
								draw_ptn(206, SCREEN_OFS_X + x + cnum * wi, y + y_ofs);
								draw_stat_cur(btl_chr_add_def[i], ph, SCREEN_OFS_X + x + 12 + cnum * wi, y + 3 + y_ofs);
								cnum++;
							}
							if ((btl_chr_stat[i] & (8 | 128)) != 0) {
								draw_ptn(207, SCREEN_OFS_X + x + cnum * wi, y + y_ofs);
								draw_stat_cur(btl_chr_add_mnd[i], ph, SCREEN_OFS_X + x + 12 + cnum * wi, y + 3 + y_ofs);
								cnum++;
							}
							if ((btl_chr_stat[i] & (1 | 16)) != 0) {
								draw_ptn(208, SCREEN_OFS_X + x + cnum * wi, y + y_ofs);
								draw_stat_cur(btl_chr_add_agl[i], ph, SCREEN_OFS_X + x + 12 + cnum * wi, y + 3 + y_ofs);
								cnum++;
							}
						}
					}
				}
			}
		i++;}
	}





	/// <summary>
	/// Draws pattern 425 when flag 8388608 is set and 424 when flag 16384 is set, at 70% scale
	/// beside character r; a second marker moves 8 px further out via ii, and the y bobs 1 px with
	/// sysTim.
	/// </summary>
	private void reflect_draw(int r) {
		int backrow_forrow, ii = 0, imgno, img_x, img_y;
		int add_x = 0;
		int add_y;
		int rate = 70;
		if (r < btl_ply_max) {
			img_x = pos_x_get(r, btl_chr_cen_x[r]);
			img_y = btl_chr_cen_y[r];
			// Players flagged with 134217728 are drawn at their moved position, so the marker
			// follows them.
			if ((btl_chr_flg[r] & 134217728) != 0) {
				img_x += btl_chr_move_x[r];
				img_y += btl_chr_move_y[r];
			}
		} else {
			img_x = btl_chr_cen_x[r];
			img_y = btl_chr_cen_y[r];
			if ((btl_chr_flg2[r] & 4) != 0) {
				img_y -= 10;
			}
			if (btl_emy_no[r - btl_ply_max] == 12 || btl_emy_no[r - btl_ply_max] == 25) {
				img_x -= 63;
				img_y += 22;
			}
		}
		{

			for (backrow_forrow = 0; backrow_forrow < 2; backrow_forrow++) {
				if (backrow_forrow == 0 && (btl_chr_flg[r] & 8388608) != 0
					|| backrow_forrow == 1 && (btl_chr_flg[r] & 16384) != 0) {
					// The low 16 bits of all_ptn entries 2 and 3 are scaled by rate like a width
					// and height; an entry 3 of 40 gives add_y = -40 * 70 / 100 / 2 = -14.
					imgno = 425 - backrow_forrow;
					if (r < btl_ply_max) {
						add_y = - (all_ptn[imgno * 4 + 3] & 65535) * rate / 100 / 2;
						// Flag 65536 puts the marker on the player's right with trans_mode 4,
						// otherwise it goes on the left; enemies always use the right with their
						// scaled width.
						if ((btl_chr_flg[r] & 65536) != 0) {
							add_x = btl_chr_width[r] / 2 - 7;
							trans_mode = 4;
							add_x += 8 * ii;
						} else {
							add_x = - (btl_chr_width[r]) / 2 - (all_ptn[imgno * 4 + 2] & 65535) * rate / 100 + 7;
							add_x -= 8 * ii;
						}
					} else {
						add_x = btl_chr_width[r] * emy_draw_rate_get(r) / 100 / 2 - 7;
						add_y = - (all_ptn[imgno * 4 + 3] & 65535) * rate / 100 / 2;
						trans_mode = 4;
						add_x += 8 * ii;
					}
					draw_ptn_sub(imgno, SCREEN_OFS_X + img_x + add_x, img_y + add_y + ((sysTim & 2) >> 1), 0, rate);
					// trans_mode is reset after each draw so the mode does not apply to later
					// drawing.
					trans_mode = 0;
					ii++;
				}
			}
		}
	}

	/// <summary>
	/// Returns 1 if idx may be a target of the current command; the skill column tests apply only
	/// under commands 2 or 9.
	/// </summary>
	private int zen_tag_chk(int idx) {
		int ret = 0;
		bool kyuujoh_atk_flg = false;
		if (btl_com_dat == 2 || btl_com_dat == 9) {
			kyuujoh_atk_flg = true;
		}
		// Column 3 equal to 15 restricts player targets to roles 1 and 3.
		if (kyuujoh_atk_flg && skill_data_tbl[skillIdxSta][3] == (15) && idx < btl_ply_max) {
			if (scr_hensu[262 + idx] != 1 && scr_hensu[262 + idx] != 3) {
				return ret;
			}
		}
		if ((btl_chr_flg[idx] & 131072) == 0) {
			// Dead characters qualify only when skill column 8 is 19 or 91; flag 131072 excludes a
			// character outright.
			if (btl_chr_hp[idx] > 0 || kyuujoh_atk_flg && (skill_data_tbl[skillIdxSta][8] == (19) || skill_data_tbl[skillIdxSta][8] == (91))) {
				// Column 11 equal to -6 excludes the acting character itself.
				if (!kyuujoh_atk_flg || (kyuujoh_atk_flg && skill_data_tbl[skillIdxSta][11] != (-6) || idx != btl_act_que_tbl[0])) {
					// Flag 524288 excludes a character only from skills of type 10 or 9.
					if ((btl_chr_flg[idx] & 524288) == 0 || !kyuujoh_atk_flg || kyuujoh_atk_flg && skill_data_tbl[skillIdxSta][2] != (10) && skill_data_tbl[skillIdxSta][2] != (9)) {
						// For skill indices 0..79, a positive column 14 also excludes the actor.
						if (kyuujoh_atk_flg && skillIdxSta >= 0 && skillIdxSta < 80) {
							if (skill_data_tbl[skillIdxSta][14] > 0) {
								if (idx != btl_act_que_tbl[0]) {
									ret = 1;
								}
							} else {
								ret = 1;
							}
						} else {
							ret = 1;
						}
					}
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Ticks counter cnt_flg unless its max is STATUS_KCHECK_NOCHECK; once the counter reaches the
	/// start value, rate is the percent chance to keep the state, and a roll of 1..100 above it
	/// clears the state and returns 1.
	/// </summary>
	private int stat_counter_reset(int idx, int cnt_flg, int stat_flg, int mode) {
		int rate, dice;
		int ret = 0;
		rate = - 1;
		if (btl_stat_chk_max_cnt[idx][cnt_flg] != STATUS_KCHECK_NOCHECK) {
			btl_chr_stat_counter[idx][cnt_flg]++;
		}
		if (btl_chr_stat_counter[idx][cnt_flg] >= btl_stat_chk_start_cnt[idx][cnt_flg]) {
			// With start 2 and max 4, dice = 33, giving a rate of 67 at count 2, 34 at 3 and 1 at
			// 4; a rate of 95 or more becomes 100, so the state cannot expire that tick.
			dice = 100 / (btl_stat_chk_max_cnt[idx][cnt_flg] - btl_stat_chk_start_cnt[idx][cnt_flg] + 1);
			rate = 100 - (btl_chr_stat_counter[idx][cnt_flg] + 1 - btl_stat_chk_start_cnt[idx][cnt_flg]) * dice;
			if (rate >= 95) {
				rate = 100;
			}
		}
		if (rate != -1 && srnd() % 100 + 1 > rate) {
			// Mode 0 clears through btl_statu_reset, mode 1 clears bits in btl_chr_flg, and any
			// other mode clears bits in btl_chr_flg2.
			if (mode == 0) {
				btl_statu_reset(idx, stat_flg);
			} else if (mode == 1) {
				btl_chr_flg[idx] &= ~stat_flg;
			} else {
				btl_chr_flg2[idx] &= ~stat_flg;
			}
			stat_counter_set(idx, cnt_flg, 0, 0);
			ret = 1;
		}
		return ret;
	}

	/// <summary>
	/// Returns 1 when a living character still has a pending damage request after stan_chk_dam_idx
	/// with entry 3 not -1, entry 4 zero and a negative amount.
	/// </summary>
	private int dam_draw_now_chk(int idx) {
		int ii;
		int ret = 0;
		if (btl_chr_hp[idx] <= 0) {
			return 0;     
		}
		{

			for (ii = stan_chk_dam_idx + 1; ii < dam_req_idx_max; ii++) {
				if (req_dam_tbl[ii][0] == idx && req_dam_tbl[ii][3] != -1 && req_dam_tbl[ii][4] == 0 && req_dam_tbl_num[ii] < 0) {
					ret = 1;
					break;
				}
			}
		}
		return ret;
	}

	private void stat_counter_set(int idx, int cnt_idx, int chk_start_time, int chk_end_time) {
		// For enemy counters 1..5, nonzero times become 2, or 3 during btl_esc_flg for enemies
		// flagged 4194304; zero times stay zero.
		if (idx >= btl_ply_max && cnt_idx != 0 && cnt_idx <= 5) {
			if (!btl_esc_flg) {
				if (chk_start_time != 0) {
					chk_start_time = 2;
				}
				if (chk_end_time != 0) {
					chk_end_time = 2;
				}
			} else if ((btl_chr_flg2[idx] & 4194304) != 0) {
				if (chk_start_time != 0) {
					chk_start_time = 3;
				}
				if (chk_end_time != 0) {
					chk_end_time = 3;
				}
			}
		}
		btl_chr_stat_counter[idx][cnt_idx] = 0;
		// Times are stored as bytes, so only their low 8 bits are kept.
		btl_stat_chk_start_cnt[idx][cnt_idx] = (byte) chk_start_time;
		btl_stat_chk_max_cnt[idx][cnt_idx] = (byte) chk_end_time;
	}

	/// <summary>
	/// Modes 0..3 raise agility, strength, defence or mind up to max; modes 4..7 lower them down to
	/// max; mode indexes the eight log labels, so it must be 0..7.
	/// </summary>
	private void para_chg_dat_set(int idx, int chg_num, int wait, int mode,
						  int s_tim, int e_tim, int d_flg, int max, int miss_flg) {
		attack_hit_flg = false;
		if (btl_chr_def[idx] != -1) {
			string[] mks = new string[] { "AglAdd", "StrAdd", "DefAdd", "MndAdd", "AglSub", "StrSub", "DefSub", "MndSub" };
			Java.Log.debug("" + mks[mode] + ":" + chg_num + " max:" + max + " s_tim:" + s_tim + " e_tim:" + e_tim);
			int mst808 = mode;

			{
				switch (mst808) {
					case 0:

						{
							// Clips the change to the cap: current 3, change 4, max 5 gives change
							// 2 and a total of 5; if already at the cap the change is not positive
							// and nothing is applied.
							if (btl_chr_add_agl[idx] + (long) chg_num > max) {
								chg_num -= (int) (btl_chr_add_agl[idx] + (long) chg_num - max);
							}
							if (chg_num > 0) {
								btl_chr_add_agl[idx] += (short) chg_num;
								// A total that lands on exactly 8 is reset to 0.
								if (btl_chr_add_agl[idx] == 8) {
									btl_chr_add_agl[idx] = 0;
								}
								attack_hit_flg = true;
								if (btl_chr_add_agl[idx] > 0) {
									btl_stat_flg_set(idx, 1, 0);
									btl_stat_flg_set(idx, 16, 1);
								}
								else if (btl_chr_add_agl[idx] < 0) {
									btl_stat_flg_set(idx, 1, 1);
									btl_stat_flg_set(idx, 16, 0);
								} else {
									btl_stat_flg_set(idx, 1, 1);
									btl_stat_flg_set(idx, 16, 1);
								}
								stat_counter_set(idx, 9, s_tim, e_tim);
							}
					} break;
					case 1:

						{
							if (btl_chr_add_str[idx] + (long) chg_num > max) {
								chg_num -= (int) (btl_chr_add_str[idx] + (long) chg_num - max);
							}
							if (chg_num > 0) {
								btl_chr_add_str[idx] += (short) chg_num;
								if (btl_chr_add_str[idx] == 8) {
									btl_chr_add_str[idx] = 0;
								}
								attack_hit_flg = true;
								if (btl_chr_add_str[idx] > 0) {
									btl_stat_flg_set(idx, 2, 0);
									btl_stat_flg_set(idx, 32, 1);
								}
								else if (btl_chr_add_str[idx] < 0) {
									btl_stat_flg_set(idx, 2, 1);
									btl_stat_flg_set(idx, 32, 0);
								} else {
									btl_stat_flg_set(idx, 2, 1);
									btl_stat_flg_set(idx, 32, 1);
								}
								// Each stat arms its own counter index: strength 7, defence 8,
								// agility 9, mind 10.
								stat_counter_set(idx, 7, s_tim, e_tim);
							}
					} break;
					case 2:

						{
							if (btl_chr_add_def[idx] + (long) chg_num > max) {
								chg_num -= (int) (btl_chr_add_def[idx] + (long) chg_num - max);
							}
							if (chg_num > 0) {
								btl_chr_add_def[idx] += (short) chg_num;
								if (btl_chr_add_def[idx] == 8) {
									btl_chr_add_def[idx] = 0;
								}
								attack_hit_flg = true;
								if (btl_chr_add_def[idx] > 0) {
									btl_stat_flg_set(idx, 4, 0);
									btl_stat_flg_set(idx, 64, 1);
								}
								else if (btl_chr_add_def[idx] < 0) {
									btl_stat_flg_set(idx, 4, 1);
									btl_stat_flg_set(idx, 64, 0);
								} else {
									btl_stat_flg_set(idx, 4, 1);
									btl_stat_flg_set(idx, 64, 1);
								}
								stat_counter_set(idx, 8, s_tim, e_tim);
							}
					} break;
					case 3:

						{
							if (btl_chr_add_mnd[idx] + (long) chg_num > max) {
								chg_num -= (int) (btl_chr_add_mnd[idx] + (long) chg_num - max);
							}
							if (chg_num > 0) {
								btl_chr_add_mnd[idx] += (short) chg_num;
								if (btl_chr_add_mnd[idx] == 8) {
									btl_chr_add_mnd[idx] = 0;
								}
								attack_hit_flg = true;
								if (btl_chr_add_mnd[idx] > 0) {
									btl_stat_flg_set(idx, 8, 0);
									btl_stat_flg_set(idx, 128, 1);
								}
								else if (btl_chr_add_mnd[idx] < 0) {
									btl_stat_flg_set(idx, 8, 1);
									btl_stat_flg_set(idx, 128, 0);
								} else {
									btl_stat_flg_set(idx, 8, 1);
									btl_stat_flg_set(idx, 128, 1);
								}
								stat_counter_set(idx, 10, s_tim, e_tim);
							}
							// Magic defence copies mind even when no change was applied.
							btl_chr_add_mdef[idx] = btl_chr_add_mnd[idx];
					} break;
					case 4:

						{
							if (btl_chr_add_agl[idx] + (long) chg_num < max) {
								// Lowering mirrors the cap: current -1, change -4, max -3 gives
								// change -2 and a total of -3.
								chg_num -= (int) (btl_chr_add_agl[idx] + (long) chg_num - max);
							}
							if (chg_num < 0) {
								btl_chr_add_agl[idx] += (short) chg_num;
								if (btl_chr_add_agl[idx] == 8) {
									btl_chr_add_agl[idx] = 0;
								}
								attack_hit_flg = true;
								if (btl_chr_add_agl[idx] > 0) {
									btl_stat_flg_set(idx, 1, 0);
									btl_stat_flg_set(idx, 16, 1);
								}
								else if (btl_chr_add_agl[idx] < 0) {
									btl_stat_flg_set(idx, 1, 1);
									btl_stat_flg_set(idx, 16, 0);
								} else {
									btl_stat_flg_set(idx, 1, 1);
									btl_stat_flg_set(idx, 16, 1);
								}
								stat_counter_set(idx, 9, s_tim, e_tim);
							}
					} break;
					case 5:

						{
							if (btl_chr_add_str[idx] + (long) chg_num < max) {
								chg_num -= (int) (btl_chr_add_str[idx] + (long) chg_num - max);
							}
							if (chg_num < 0) {
								btl_chr_add_str[idx] += (short) chg_num;
								if (btl_chr_add_str[idx] == 8) {
									btl_chr_add_str[idx] = 0;
								}
								attack_hit_flg = true;
								if (btl_chr_add_str[idx] > 0) {
									btl_stat_flg_set(idx, 2, 0);
									btl_stat_flg_set(idx, 32, 1);
								}
								else if (btl_chr_add_str[idx] < 0) {
									btl_stat_flg_set(idx, 2, 1);
									btl_stat_flg_set(idx, 32, 0);
								} else {
									btl_stat_flg_set(idx, 2, 1);
									btl_stat_flg_set(idx, 32, 1);
								}
								stat_counter_set(idx, 7, s_tim, e_tim);
							}
					} break;
					case 6:

						{
							if (btl_chr_add_def[idx] + (long) chg_num < max) {
								chg_num -= (int) (btl_chr_add_def[idx] + (long) chg_num - max);
							}
							if (chg_num < 0) {
								btl_chr_add_def[idx] += (short) chg_num;
								if (btl_chr_add_def[idx] == 8) {
									btl_chr_add_def[idx] = 0;
								}
								attack_hit_flg = true;
								if (btl_chr_add_def[idx] > 0) {
									btl_stat_flg_set(idx, 4, 0);
									btl_stat_flg_set(idx, 64, 1);
								}
								else if (btl_chr_add_def[idx] < 0) {
									btl_stat_flg_set(idx, 4, 1);
									btl_stat_flg_set(idx, 64, 0);
								} else {
									btl_stat_flg_set(idx, 4, 1);
									btl_stat_flg_set(idx, 64, 1);
								}
								stat_counter_set(idx, 8, s_tim, e_tim);
							}
					} break;
					case 7:

						{
							if (btl_chr_add_mnd[idx] + (long) chg_num < max) {
								chg_num -= (int) (btl_chr_add_mnd[idx] + (long) chg_num - max);
							}
							if (chg_num < 0) {
								btl_chr_add_mnd[idx] += (short) chg_num;
								if (btl_chr_add_mnd[idx] == 8) {
									btl_chr_add_mnd[idx] = 0;
								}
								attack_hit_flg = true;
								if (btl_chr_add_mnd[idx] > 0) {
									btl_stat_flg_set(idx, 8, 0);
									btl_stat_flg_set(idx, 128, 1);
								}
								else if (btl_chr_add_mnd[idx] < 0) {
									btl_stat_flg_set(idx, 8, 1);
									btl_stat_flg_set(idx, 128, 0);
								} else {
									btl_stat_flg_set(idx, 8, 1);
									btl_stat_flg_set(idx, 128, 1);
								}
								stat_counter_set(idx, 10, s_tim, e_tim);
							}
							btl_chr_add_mdef[idx] = btl_chr_add_mnd[idx];
					} break;
				}
			}
			// No change shows request kind 4 only when miss_flg is set; a change shows kind 3 and
			// keeps enemy icons visible for 50 ticks.
			if (!attack_hit_flg) {
				if (miss_flg != 0) {
					dam_draw_req(idx, 0, 0, (4), wait);
				}
			} else {
				dam_draw_req(idx, 0, d_flg, (3), wait);
				if (idx >= btl_ply_max) {
					stat_icon_draw_time[idx - btl_ply_max] = 25 * 2;
				}
			}
		} else if (miss_flg != 0) {
			dam_draw_req(idx, 0, 0, (4), wait);
		}
	}

	/// <summary>
	/// Returns 1 if idx appears among the first tag_set_idx_max target slots.
	/// </summary>
	private int target_set_chk(int idx) {
		int i;
		int yes = 0;
		i = 0;
		while (i < tag_set_idx_max) {

			{
				if (btl_tag_set_tbl[i] == idx) {
					yes = 1;
					break;
				}
			}
		i++;}
		return yes;
	}

	/// <summary>
	/// In selBtl 1 or STATUS_KCHECK_NOCHECK, rebuilds the actor's list for modes 0 then 1 and
	/// returns the first match, recording the mode in skl_mode; otherwise searches the current
	/// list, returning -1 when absent.
	/// </summary>
	private int have_item_list_idx_get(int item_idx, int mode) {
		int i;
		int ret = - 1;
		if (selBtl == 1 || selBtl == STATUS_KCHECK_NOCHECK) {
			for (i = 0; i < 2; i++) {
				use_skill_list_set(scr_hensu[262 + btl_act_que_tbl[0]], i);
				int j = 0;
				while (j < have_item_list_max) {

					{
						if (have_item_list[j] == item_idx) {
							ret = j;
							skl_mode = i;
							return ret;
						}
					}
				j++;}
			}
		} else {
			int j = 0;
			while (j < have_item_list_max) {

				{
					if (have_item_list[j] == item_idx) {
						ret = j;
						break;
					}
				}
			j++;}
		}
		return ret;
	}







	/// <summary>
	/// Sums per-member counts, so the result is how many party members have the weapon.
	/// </summary>
	private int all_wep_soubi_chk(int item_no) {
		int i;
		int ret = 0;
		i = 0;
		while (i < player_num_get()) {

			{
				ret += chr_wep_chk(i, item_no);
			}
		i++;}
		return ret;
	}

	private int chr_wep_chk(int idx, int wep_no) {
		int ret = 0;
		// During battle only player slots are checked; enemy slots return 0.
		if (!battle_flg || idx < btl_ply_max) {
			if (scr_hensu[323 + scr_hensu[262 + idx]] == wep_no) {
				ret++;
			} else if (wep_no == 359 && ace_soubi_chk(idx, 359) != 0) {
				ret++;
			}
		}
		return ret;
	}

	private int all_amr_soubi_chk(int item_no) {
		int i;
		int ret = 0;
		i = 0;
		while (i < player_num_get()) {

			{
				ret += chr_amr_chk(i, item_no);
			}
		i++;}
		return ret;
	}

	private int chr_amr_chk(int idx, int amr_no) {
		int ret = 0;
		if (!battle_flg || idx < btl_ply_max) {
			if (scr_hensu[327 + scr_hensu[262 + idx]] == amr_no) {
				ret++;
			}
		}
		return ret;
	}

	private int all_ace_soubi_chk(int item_no) {
		int i;
		int ret = 0;
		i = 0;
		while (i < player_num_get()) {

			{
				ret += ace_soubi_chk(i, item_no);
			}
		i++;}
		return ret;
	}

	private int ace_soubi_chk(int idx, int item_no) {
		int ret = 0;
		if (!battle_flg || idx < btl_ply_max) {
			if (scr_hensu[331 + scr_hensu[262 + idx]] == item_no) {
				ret++;
			}
			// Two accessory slots are checked, so one character can return 2.
			if (scr_hensu[485 + scr_hensu[262 + idx]] == item_no) {
				ret++;
			}
		}
		return ret;
	}

	private int btl_mon_chk(int idx, int chr_no) {
		int ret = 0;
		if (idx >= btl_ply_max && btl_emy_no[idx - btl_ply_max] == chr_no) {
			ret = 1;
		}
		return ret;
	}

	/// <summary>
	/// Picks an attack pattern by role (0..3) and elapsed time st_time - now_time, which must be
	/// 0..4; role 3 at 3 returns 527.
	/// </summary>
	private int attack_ptn_get(int ply_idx, int st_time, int now_time) {
		short[][] ptn = new short[][] {
			new short[]{477,477,478,479,479},
			new short[]{490,490,491,492,492},
			new short[]{503,503,504,505,505},
			new short[]{516,517,518,527,528}
		};
		int k = scr_hensu[262 + ply_idx];
		int i = ptn[k][st_time - now_time];
		return i;
	}

	private int pos_x_get(int idx, int x) {
		// Players in position 1 are drawn 44 px to the right.
		if (idx < btl_ply_max && btl_chr_pos[idx] == 1) {
			x += 44;
		}
		return x;
	}

	/// <summary>
	/// Each of 30 slots with column 0 not 9999 first counts down its delay in column 5, then draws
	/// for the frames left in column 6 out of the total in column 7.
	/// </summary>
	private void top_msg_draw() {
		reset_clip();
		for (int ii = 0; ii < 30; ii++) {
			if (top_msg_tbl[ii][0] != 9999) {
				if (top_msg_tbl[ii][5] > 0) {
					top_msg_tbl[ii][5]--;
				} else {
					if (top_msg_tbl[ii][6] > 0) {
						int abmode = 4;
						setHutiColor(0);
						if ((top_msg_tbl[ii][4] & 2) != 0) {
							abmode = 0;
						}
						if ((top_msg_tbl[ii][4] & 1) == 1) {
							abmode |= 1;
							setHutiColor(0);
						}
						int r, gc, bc;
						int cc = 5727085;
						// The first and last frames use 33% brightness and the second and
						// second-to-last 66%, so a 10-frame message fades 33, 66, full, ..., 66,
						// 33.
						if (top_msg_tbl[ii][7] - top_msg_tbl[ii][6] == 0 || top_msg_tbl[ii][6] == 1) {
							// Channels are scaled separately, e.g. red 255 at 33% becomes 84.
							r = (top_msg_col_tbl[(int)top_msg_tbl[ii][3]] >> 16 & 255) * 33 / 100;
							gc = (top_msg_col_tbl[(int)top_msg_tbl[ii][3]] >> 8 & 255) * 33 / 100;
							bc = (top_msg_col_tbl[(int)top_msg_tbl[ii][3]] & 255) * 33 / 100;
							setColor(r << 16 | gc << 8 | bc);
							r = (cc >> 16 & 255) * 33 / 100;
							gc = (cc >> 8 & 255) * 33 / 100;
							bc = (cc & 255) * 33 / 100;
							cc = r << 16 | gc << 8 | bc;
						}
						else if (top_msg_tbl[ii][7] - top_msg_tbl[ii][6] == 1 || top_msg_tbl[ii][6] == 2) {
							r = (top_msg_col_tbl[(int)top_msg_tbl[ii][3]] >> 16 & 255) * 66 / 100;
							gc = (top_msg_col_tbl[(int)top_msg_tbl[ii][3]] >> 8 & 255) * 66 / 100;
							bc = (top_msg_col_tbl[(int)top_msg_tbl[ii][3]] & 255) * 66 / 100;
							setColor(r << 16 | gc << 8 | bc);
							r = (cc >> 16 & 255) * 66 / 100;
							gc = (cc >> 8 & 255) * 66 / 100;
							bc = (cc & 255) * 66 / 100;
							cc = r << 16 | gc << 8 | bc;
						} else {
							setColor((int)top_msg_col_tbl[(int)top_msg_tbl[ii][3]]);
						}
						// With scr_flg[89] set, a 50 px full-width band is drawn under the text,
						// dimmed like the text.
						if (scr_flg[89] == 1) {
							alpha_mode = 2;
							fillRectHalf(0, top_msg_tbl[ii][1] * 250 / 100 - 10, 0, SCREEN_WIDTH, 50, cc);
							i3d_flush();
							alpha_mode = 0;
						}
						drawString_sub((get_pname_chg(top_msg[(int)top_msg_tbl[ii][2]])), SCREEN_OFS_X + top_msg_tbl[ii][0] * 4, top_msg_tbl[ii][1] * 250 / 100, abmode);
						top_msg_tbl[ii][6]--;
					}
					// Checked in the same frame as the last draw: the text goes into the message
					// history, the slot is freed with 9999 and the count drops.
					if (top_msg_tbl[ii][6] == 0) {
						keep_scr_name = "";
						now_scr_msg[0] = "";
						now_scr_msg[1] = (get_pname_chg(top_msg[(int)top_msg_tbl[ii][2]]));
						msg_rireki_set();
						top_msg_tbl[ii][0] = 9999;
						top_msg[(int)top_msg_tbl[ii][2]] = "";
						top_msg_tbl_cnt--;
					}
				}
			}
		}
	}
}

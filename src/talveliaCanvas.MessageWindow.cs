/*
 * Draws the script message window: the speaker's name, up to four lines of text revealed a
 * character at a time, choice boxes for normal and shop menus, and the wait cursor. It also
 * handles script writes to flags and variables, and parses the parameter lists of character-move
 * commands. Drawing text also fills now_scr_msg, with slot 0 for the name and slots from 1 for
 * each line drawn. scr_msg_put_cnt counts tenths of a revealed character, and scr_msg_cnt holds
 * each line's length.
 */
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour {

	public void scr_name_draw() {
		int i2;
		int i3;
		int i4 = 0;
		if (name_win_cod != 99) {
			// Draws the name when no effect is active, when mov_next_flg is set, or when the low
			// seven bits of efe_draw_flg are not 1, 2 or 3.
			if (((efe_draw_flg == 0) || mov_next_flg) || (((efe_draw_flg & 127) != 2) && ((efe_draw_flg & 127) != 3) && ((efe_draw_flg & 127) != 1))) {
				if (effect_req_cnt <= tefe_lock_cnt) {
					// The upper window puts the name at (100,148); the lower window puts it at
					// (34,451) and also draws pattern 313 behind it.
					if (scr_msg_disp_up_flg != 0) {
						i2 = 100;
						i3 = 148;
					}
					else {
						i2 = 34;
						i3 = 451;
						draw_ptn_sub(313, 12, 451, 0, 100);
					}
					i4 |= 4;
					setHutiColor(2504271);
					// Indices 10 and above share colour slot 10.
					if (name_win_idx < 10) {
						setColor(chr_name_col[name_win_idx]);
					}
					else {
						setColor(chr_name_col[10]);
					}
					name_str_set(0);
					drawString_sub(get_chr_name(name_win_idx), i2, i3, i4);
					megami_chk();
					// The name goes in slot 0 of now_scr_msg, but is blanked when it equals
					// keep_scr_name.
					now_scr_msg[0] = get_chr_name(name_win_idx);
					if (now_scr_msg[0] == keep_scr_name) {
						now_scr_msg[0] = string.Empty;
					}
				}
			}
		}
	}

	public void scr_msg_draw() {
		int i2;
		int i3;
		int i4;
		int i5;
		int i6;
		// i3 and i5 are the text origin, i4 and i6 the wait-cursor position, and i9 the line
		// pitch.
		if (scr_msg_disp_up_flg != 0) {
			i3 = SCREEN_OFS_X + 174;
			i5 = 18;
			i4 = SCREEN_OFS_X + 788;
			i6 = 106;
		}
		else {
			i3 = SCREEN_OFS_X + 78 + 96;
			i5 = 496;
			i4 = SCREEN_OFS_X + 922;
			i6 = 600;
		}
		int i8 = 0;
		int i9 = 42;
		if (scr_msg_disp_up_flg != 0) {
			i9 = 36;
		}
		if ((scr_msg_up_flg != 0) && (uin_cnt_max == 0)) {
			i5 -= 6;
		}
		if ((scr_msg_shop_msg_flg == 0) && (scr_msg_wait == 2)) {
			if (uin_cnt_max == 1) {
				i5 += 10;
			}
			else if ((uin_cnt_max == 2) && (scr_msg_line == 2)) {
				i5 -= 42;
			}
			else if (uin_cnt_max == 2) {
				i5 -= 10;
			}
			else if (uin_cnt_max == 3) {
				i5 -= 42;
			}
		}
		// This spreads choice rows apart, e.g. uin_cnt_max 3 adds 42/2=21, so the pitch becomes 63
		// in the lower window or 57 in the upper one; the guard keeps the divisor above zero.
		if ((uin_cnt_max > 1) && (scr_msg_shop_msg_flg == 0)) {
			i9 += 42 / ((int) (uin_cnt_max - 1));
		}
		bool z = false;
		sel_enter = false;
		if ((scr_msg_wait == 2) && (uin_posi[(int) sel_idx][2] != 0)) {
			if (scr_msg_shop_msg_flg != 0) {
				// The shop menu has three fixed boxes 90 px apart, and the selected one is redrawn
				// with style 4.
				for (int i10 = 0; i10 < 3; i10++) {
					window_draw(SCREEN_OFS_X + 297, 100 + (i10 * 90), 368, 60, 2);
				}
				window_draw(SCREEN_OFS_X + 297, 100 + (sel_idx * 90), 368, 60, 4);
				touch_sel = -1;
				touch_sel = Touch(3, 1, SCREEN_OFS_X + 297, 100, 368, 60, 0, 90, 0, 0);
				if ((touch_sel != -1) || ((joyTrg & 1048608) != 0)) {
					// A tap on the highlighted box, or the pad trigger with no tap, confirms the
					// choice; a tap on another box only moves the selection and plays sound 16.
					if (((touch_sel != -1) && (touch_sel == sel_idx)) || (touch_sel == -1)) {
						sel_enter = true;
					}
					else {
						snd_req_sub(16, 1);
						sel_idx = (short) touch_sel;
					}
				}
			}
			else {
				for (i2 = 0; i2 < uin_cnt_max; i2++) {
					window_draw(SCREEN_OFS_X + 80, (uin_posi[0][1] - 2) + (i2 * i9), 800, 40, 2);
				}
				window_draw(SCREEN_OFS_X + 80, uin_posi[(int) sel_idx][1] - 2, 800, 40, 4);
				touch_sel = -1;
				touch_sel = Touch((int) uin_cnt_max, 1, SCREEN_OFS_X + 80, uin_posi[0][1] - 2, 800, 40, 0, i9, 0, 0);
				if ((touch_sel != -1) || ((joyTrg & 1048608) != 0)) {
					if (((touch_sel != -1) && (touch_sel == sel_idx)) || (touch_sel == -1)) {
						sel_enter = true;
					}
					else {
						snd_req_sub(16, 1);
						sel_idx = (short) touch_sel;
					}
				}
			}
			// Marks that the choice boxes were drawn, so the choice text below is drawn visibly.
			z = true;
		}
		int i11 = scr_msg_put_cnt / 10;
		int i12 = 0;
		scr_keep_msg_idx2 = 1;
		for (int i13 = 0; (i13 < 4) && (i13 <= scr_msg_line); i13++) {
			if ((i13 == 0) || (i11 > i12)) {
				i2 = i11 - i12;
				if (i2 > scr_msg_cnt[i13]) {
					i2 = scr_msg_cnt[i13];
				}
				now_scr_msg[scr_keep_msg_idx2] = string.Empty;
				if ((i13 == 0) && (scr_msg_shop_msg_flg != 0)) {
					if (scr_hensu[244] != 1) {
						now_scr_msg[scr_keep_msg_idx2] = "ゴ用命 クダサイ";
						code_drawString("ゴ用命 クダサイ", 0, 65535, i3, i5, 0, 65535);
					}
					else {
						now_scr_msg[scr_keep_msg_idx2] = "ご注文は?";
						code_drawString("ご注文は?", 0, 65535, i3, i5, 0, 65535);
					}
					i3 = SCREEN_OFS_X + 297;
					i5 = 114;
					i8 = 0;
					i9 = 90;
				}
				cur_msg_len = (short) font.stringWidth(a_msg[i13].ToString());
				if ((uin_cnt_max > 0) || (scr_msg_shop_msg_flg != 0)) {
					if (z) {
						if (((scr_msg_line == 2) && (i13 > 0)) && (uin_cnt_max == 2)) {
							code_drawString(scr_msg[i13], 0, 65535, i3 + (i13 * i8), ((i5 + 42) + ((i13 - 1) * i9)), 0, i2);
						}
						else {
							code_drawString(scr_msg[i13], 0, 65535, i3 + (i13 * i8), i5 + (i13 * i9), 0, i2);
						}
					}
					else {
						// Choices that are not yet shown still go through code_drawString, but
						// under a 1×1 clip, so nothing visible appears.
						setClip(0, 0, 1, 1);
						if (((scr_msg_line == 2) && (i13 > 0)) && (uin_cnt_max == 2)) {
							code_drawString(scr_msg[i13], 0, 65535, i3 + (i13 * i8), ((i5 + 42) + ((i13 - 1) * i9)), 0, i2);
						}
						else {
							code_drawString(scr_msg[i13], 0, 65535, i3 + (i13 * i8), i5 + (i13 * i9), 0, i2);
						}
						reset_clip();
					}
				}
				else {
					code_drawString(scr_msg[i13], 0, 65535, i3 + (i13 * i8), i5 + (i13 * i9), 0, i2);
				}
				i12 += scr_msg_cnt[i13];
				i11 = scr_msg_put_cnt / 10;
				scr_keep_msg_idx2 = (byte) (scr_keep_msg_idx2 + 1);
			}
		}
		scr_bold_flg = false;
		// The wait cursor appears only while waiting for a key, with scr_hensu[7] zero, all text
		// revealed and no pending move. It also needs no effect, or an effect with bit 128 set
		// that either has a non-empty message or is in key-wait state 2.
		if (((((scr_msg_wait == 1) && (scr_hensu[7] == 0)) && (scr_msg_put_cnt == scr_msg_cnt_max)) && !mov_next_flg) && (((efe_draw_flg == 0) || (((msg_null_flg == 0) && ((efe_draw_flg & 128) != 0)) || (((efe_draw_flg & 128) != 0) && (efe_draw_key_wait == 2)))))) {
			for (int i14 = 3; i14 >= 0; i14--) {
				if (bupNum[i14] != 0) {
					break;
				}
			}
			// Adding curTim to the cursor's y makes its position change with the timer.
			draw_ptn(133, i4, i6 + curTim);
		}
		mes_chr_make_chk();
	}

	/// <summary>
	/// Resets the per-message counters, then runs every line through code_drawString at
	/// scr_msg_x/scr_msg_y with fontHeight spacing, passing 65534 instead of a revealed length.
	/// </summary>
	public void scr_msg_code_set() {
		mes_fuki_cnt = 0;
		int i3 = 0;
		top_msg_set_cnt = i3;
		tefe_set_cnt = i3;
		item_clr_cnt = i3;
		item_set_cnt = i3;
		mes_hen_cnt = i3;
		mes_flg_cnt = i3;
		for (int i4 = 0; (i4 < 4) && (i4 <= scr_msg_line); i4++) {
			cur_msg_len = (short) font.stringWidth(a_msg[i4].ToString());
			code_drawString(scr_msg[i4], 0, 65535, scr_msg_x, scr_msg_y + (i4 * fontHeight), 0, 65534);
		}
	}
	/// <summary>
	/// Only flags 53 to 499 are written, each truncated to sbyte; out-of-range indices are dropped
	/// with a debug-only warning. Setting flag 65 to 1 also clears flag 31.
	/// </summary>
	private void scr_flg_set(int idx, int data) {
		if ((idx < 53) || (idx > 499)) {
			if (Java.IApplication.DebugMode()) {
				Java.Log.debug("-----------------------------------------------------------------------------");
				Java.Log.debug("警告：スクリプトにより範囲外のフラグが指定されました｡　map=" + scr_hensu[260] + " flg=" + idx);
				Java.Log.debug("　　　この文章が出た時はプログラマに相談してください｡");
				Java.Log.debug("-----------------------------------------------------------------------------");
			}
		}
		else {
			scr_flg[idx] = (sbyte) data;
			switch (idx) {
			case 65:
				if (data == 1) {
					scr_flg[31] = 0;
				}
				break;
			}
		}
	}
	/// <summary>
	/// Only the listed index ranges are writable, and non-master builds allow extra ones. Side
	/// effects run before the store, except for index 44, whose evt_img_set call sees the new
	/// value.
	/// </summary>
	private void scr_hensu_set(int idx, int data) {
		if (((idx >= 18) && (idx <= 237)) || ((idx >= 721) && (idx <= 739)) || (idx == 719) || (!Java.IApplication.master && (((idx >= 740) && (idx <= 747)) || (idx == 468) || (idx == 469) || (idx == 471) || (idx == 472) || (idx == 595) || (idx == 597) || (idx == 599) || (idx == 601) || (idx == 603)))) {
			if (idx == 46) {
				sys_save[15] = (byte) data;
				data_idx_save(sys_save, 1, 0, 35);
			}
			if (idx == 719) {
				if (sspt_num >= 100) {
					// This is a 16-bit counter split into sys_save[14] (low) and sys_save[16]
					// (high). For example, 0xFF and 0x01 give 511, and an increment stores 0x00
					// and 0x02.
					int i2 = (sys_save[14] & 255) + ((sys_save[16] & 255) << 8);
					if (sspt_num == 100) {
						i2++;
					}
					else {
						i2 = 9999;
					}
					sys_save[14] = (byte) (i2 & 255);
					sys_save[16] = (byte) ((i2 >> 8) & 255);
					data_idx_save(sys_save, 1, 0, 35);
				}
				else {
					byte_bit_set(ref sys_save, 17, 3, 1 + sspt_num, 1);
					data_idx_save(sys_save, 1, 0, 35);
				}
				sint_add(ref kakin_hensu, 0, data);
				data_idx_save_short(kakin_hensu, 13, 0, 2);
				if (Java.IApplication.DebugMode()) {
					Java.Log.debug("討伐用=" + ((sys_save[14] & 255) + ((sys_save[16] & 255) << 8)));
					Java.Log.debug("sys_save[SysEvFlg03]=" + (sys_save[17] & 255));
					Java.Log.debug("sys_save[SysEvFlg04]=" + (sys_save[18] & 255));
					Java.Log.debug("sys_save[SysEvFlg05]=" + (sys_save[19] & 255));
					Java.Log.debug("ポイント=" + sint_get(kakin_hensu, 0));
				}
			}
			scr_hensu[idx] = (short) data;
			if (idx == 44) {
				evt_img_set();
			}
		}
		else {
			if (Java.IApplication.DebugMode()) {
				Java.Log.debug("-----------------------------------------------------------------------------");
				Java.Log.debug((((("警告：スクリプトにより範囲外の変数が指定されました｡　map=" + scr_hensu[260]) + " hensu=" + idx) + " data=" + data)));
				Java.Log.debug("　　　この文章が出た時はプログラマに相談してください｡");
				Java.Log.debug("-----------------------------------------------------------------------------");
			}
		}
	}

	/// <summary>
	/// Parses "(n,n,...)" at str_num_idx in cp_str into the move table chosen by cod. The syntax
	/// checks run only in debug mode. pmax is a local copy, so raising it does not reach the
	/// caller. Values past pmax are read but discarded, and str_num_idx is left after the character
	/// that follows ')'.
	/// </summary>
	private void scr_eve_move_para_set(string menustr, char[] cp_str, char cod, int pcnt, int idxcnt, int pmax) {
		int i2;
		int i3;
		if (Java.IApplication.DebugMode()) {
			if (cp_str[str_num_idx] != '(') {
				i3 = str_num_get(menustr, str_num_idx, ",)");
				Java.Log.debug("□□ キャラ移動演出時のパラメータ設定で ( がない □□");
				return;
			}
			if (pcnt >= 16) {
				Java.Log.debug("□□ キャラ移動演出時の MovePosMax オーバー □□");
				return;
			}
			if (idxcnt >= 1) {
				Java.Log.debug("□□ キャラ移動演出時の PARA_IDX_MAX オーバー □□");
				return;
			}
		}
		i2 = 0;
		switch ((int) cod) {
		// For cod 86 slot 0 holds the code itself, so the numbers start at slot 1. Only slot 1 can
		// receive a number, because writes are limited to slots below 2.
		case 86:
			wk_move_cmd_para[pcnt][idxcnt][i2] = (short) cod;
			i2++;
			pmax++;
			break;
		}
		str_num_idx++;
		str_end_cod = '\0';
		// The loop ends only when str_num_get sets str_end_cod to ')', since nothing else in the
		// loop changes it.
		while (str_end_cod != ')') {
			i3 = str_num_get(menustr, str_num_idx, ",)");
			if (i2 < pmax) {
				switch ((int) cod) {
				case 69:
					wk_move_efe_para[pcnt][i2] = (byte) i3;
					break;
				case 68:
				case 70:
				case 85:
					wk_move_fset_para[pcnt][idxcnt][i2] = (short) i3;
					break;
				case 72:
					wk_move_hset_para[pcnt][idxcnt][i2] = (short) i3;
					break;
				case 86:
					if (i2 < 2) {
						wk_move_cmd_para[pcnt][idxcnt][i2] = (short) i3;
					}
					break;
				}
			}
			i2++;
		}
		str_end_cod = (char) cp_str[str_num_idx];
		str_num_idx++;
		// Codes 68 and 85 write a closing value of 0 or 1 just after the last parameter.
		switch ((int) cod) {
		case 68:
			wk_move_fset_para[pcnt][idxcnt][i2] = 0;
			break;
		case 85:
			wk_move_fset_para[pcnt][idxcnt][i2] = 1;
			break;
		}
		if (Java.IApplication.DebugMode()) {
			if ((str_end_cod != ',') && (str_end_cod != ')')) {
				Java.Log.debug("□□ キャラ移動演出時のパラメータ設定終了 ) の次の文字が ,) でない □□");
			}
			if (i2 != pmax) {
				Java.Log.debug("□□ キャラ移動演出時の設定でパラメータ数が合わない □□");
			}
		}
	}
}

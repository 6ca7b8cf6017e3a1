/*
 * Runs the field game's per-frame step, plus the warp and character lookup helpers it relies on.
 * run_scr handles events, effects, menus, shops and the player, then moves each active character
 * and keeps its footprint in the hit-attribute map. chr_idx_search finds the character that a
 * position overlaps or is near. For movement modes it first asks worp_hit_chk whether the position
 * lies inside a warp area. worp_hit_idx carries the matched entry to worp_hit_para_set, which
 * copies it into the shared slot worp_chr_idx, so that call must follow a hit.
 */
using UnityEngine;
using Java;
using System.Runtime.CompilerServices;


//======================================================================
// 	acity変換処理（ゲーム処理）
//======================================================================
public partial class talveliaCanvas : MonoBehaviour
{
	//======================================================================
	//		ワープ関連
	//======================================================================
	static int worp_hit_chk( int num, short x, short y, int mode )
	{
		// Warps apply only to type 1 characters, or to character 0 while scr_flg[37] is 0; any
		// other caller sets the warp slot's flag to 17 and gets -1.
		if ((num != 0 && gchr_char_type[num] != 1) || (num == 0 && scr_flg[37] != 0))
		{
			gchr_flg[worp_chr_idx] = (byte)17;	/* ワープの削除 */
			return (-1);
		}

		for (int idx = 0; idx < worp_chr_cnt; idx++)
		{
			if (worp_flg[idx] != 0)
			{
				// A hit needs the caller's whole attribute box at x,y to lie inside the warp box;
				// mode 1 also accepts a worp_hani_chk match.
				if ((x >= worp_x[idx] && x + gchr_atr_size_x[num] <= worp_x[idx] + worp_atr_size_x[idx]
					&& y >= worp_y[idx] && y + gchr_atr_size_y[num] <= worp_y[idx] + worp_atr_size_y[idx])
					 || (mode == 1 && (worp_hani_chk(x, y, idx) == true)))
				{
					// Type 1 callers get the entry index; character 0 otherwise gets worp_chr_idx,
					// with the entry left in worp_hit_idx.
					if (gchr_char_type[num] == 1)
						return idx;		/* ワープキャラ移動中 */
					worp_hit_idx = idx;
					return (worp_chr_idx);
				}
			}
		}
		return (-1);
	}
	static void worp_hit_para_set()
	{
		// Position, direction and size are copied so the warp slot sits exactly on the matched
		// warp box.
		int idx = worp_hit_idx;
		gchr_flg[worp_chr_idx] = 1;
		gchr_make_x[worp_chr_idx] =
		gchr_old_x[worp_chr_idx] =
		gchr_object_x[worp_chr_idx] =
		gchr_x[worp_chr_idx] = worp_x[idx];
		gchr_make_y[worp_chr_idx] =
		gchr_old_y[worp_chr_idx] =
		gchr_object_y[worp_chr_idx] =
		gchr_y[worp_chr_idx] = worp_y[idx];
		gchr_muki[worp_chr_idx] = worp_muki[idx];
		gchr_atr_size_x[worp_chr_idx] = worp_atr_size_x[idx];
		gchr_atr_size_y[worp_chr_idx] = worp_atr_size_y[idx];

		worp_snd_flg = 1;

		/* 魔法陣のパラメータセット */
		makParCnt = worp_para_cnt[idx];
		int int_w;
		for (int_w = 0; int_w < makParCnt; int_w++)
			makParDat[int_w] = worp_para[idx][int_w];

		/* 移動先のマップ名をセット */
		if (worp_map_name[idx] > 0)
		{
			// Stored minus one, so 0 in worp_map_name means no destination: a value of 5 gives
			// scr_hensu[229] = 4.
			scr_hensu[229] = (short)(worp_map_name[idx] - 1);
			if (IApplication.DebugMode() == true)
				Java.Log.debug("name=" + scr_hensu[229]);
		}

		/* 移動したらBITをONにする */
		if (worp_bit_num[idx] > 0 && scr_flg[64] != 0)
		{
			scr_hensu[237] = worp_bit_num[idx];
			// The flag is set only while still off, so repeated warps through the same entry leave
			// it unchanged.
			if (sint_bit_get(scr_hensu, 582, 3, worp_bit_num[idx]) == 0)
			{
				if (IApplication.DebugMode() == true)
					Java.Log.debug("" + worp_bit_num[idx] + "番目ON");
				sint_bit_set(ref scr_hensu, 582, 3, worp_bit_num[idx], 1);
			}
			else
			{	/* 丁度合致（同時ワープ）しなければ、どこでもワープだけしか機能しない */
				if (IApplication.DebugMode() == true)
					Java.Log.debug("" + worp_bit_num[idx] + "番目が既にON");
			}
		}
		if (IApplication.DebugMode() == true)
			Java.Log.debug("ワープキャラヒット番号 = " + idx + ":muki=" + gchr_muki[worp_chr_idx]);
	}
	static void worp_chr_clr()
	{
		// Only slots 1 to 109 are marked; bit 16 is within mask 48, which makes run_scr skip the
		// slot's hit-attribute update.
		if (worp_chr_idx > 0 && worp_chr_idx < 110)
			gchr_flg[worp_chr_idx] |= 16;
	}
	//==============================================================
	//		会話ルーチン関連
	//==============================================================
	/*=====================================================================
	chr_idx_search
		引数
		my = 比較元のキャラ番号(map_chip ) No.
		x,y = 比較する場所
		mode = (0=All 1=脇会話 2=範囲
	//=====================================================================*/
	static int chr_idx_search(int my, short x, short y, int mode)
	{
		int int_w, int_s, int_e, int_flg, int_d;
		bool hit_flg;
		// -1 means no warp hit; only modes 0 and 4 run the warp check.
		int_flg = -1;
		/* ワープ用の処理 */
		if ((mode == 0) || (mode == 4))
		{
			int_flg = worp_hit_chk(my, x, y, 0);
			// 256 tells the caller that a type 1 character stands on a warp.
			if ((int_flg >= 0) && (gchr_char_type[my] == 1))
				return (256);
		}
		/* キャラを調べる順番を決める */
		switch (mode) {
		// Modes 0 and 4 scan from the last character down to 0, other modes from 0 up, so overlaps
		// resolve to the highest or lowest index.
		case 0:
		case 4:
			int_s = eveChrCnt - 1;
			int_e = -1;
			int_w = -1;
			break;
		default:
			int_s = 0;
			int_e = eveChrCnt;
			int_w = 1;
			break;
		}
		/* キャラ検索ルーチン */
		do {
			hit_flg = false;
			if ((mode <= 1) || (mode == 3) || (mode == 4))
			{
				/* キャラが重なっているかを判定する(移動用) */
				/* attribute移動のみ考慮 */

				if (int_flg >= 0 && int_s == int_flg)
				{
					if (mode != 4 && int_flg != ply_atr_now_eve)
						worp_hit_para_set();
					return int_flg;
				}
				// The caller's box at x,y must fit inside the other character's box at its object
				// position.
				if ((x >= gchr_object_x[int_s]) &&
					(x + gchr_atr_size_x[my] <= gchr_object_x[int_s] + gchr_atr_size_x[int_s]) &&
					(y >= gchr_object_y[int_s]) &&
					(y + gchr_atr_size_y[my] <= gchr_object_y[int_s] + gchr_atr_size_y[int_s]))
					hit_flg = true;
			} else {
				/* キャラの中心距離によって判定する(会話、離れ) */
				int_d = sub_dis_get(x + 10, y + 10, gchr_x[int_s] + 10, gchr_y[int_s] + 10);
				// Both positions are offset by 10 to compare centres; a sub_dis_get result under
				// 20 counts as a hit.
				if (int_d < 20)
					hit_flg = true;
			}
			// 座標判定を通り会話用キャラの場合
			if ((int_s != my) && (gchr_chk_life(int_s) == true) && ((gchr_flg[int_s] & 32) == 0))
			{
				if (hit_flg)
					return (int_s);
			}
			int_s = int_s + int_w;
		} while(int_s != int_e);
		return -1;
	}
	/*	会話時の移動	*/
	static short muki_pos_get(int cod, short pos, byte muki, int size)
	{
		// Only the code equal to muki's low bit moves: muki 0 and 3 add size, 1 and 2 subtract it
		// (muki 2, pos 40, size 20, cod 0 gives 20).
		if ((muki & (byte)1) == (byte)cod)
		{
			if (((muki + (byte)1) & (byte)2) == (byte)0)
				pos = (short)(pos + (short)size);
			else
				pos = (short)(pos - (short)size);
		}
		return (pos);
	}
	//==============================================================
	//		メニュー表示
	//==============================================================

	public void run_scr()
	{
		if (IApplication.DebugMode() == true)
		{
			if ((talveliaCanvas.joyTrg & 1) != 0)
			{
				// Debug only: toggles wlkTrw between 0 and 1 and logs the player's position
				// divided by 20.
				wlkTrw = (wlkTrw + 1) & 1;
				char_view_change(0);
				Java.Log.debug("plyPos(" + gchr_x[0]/20 + "," + gchr_y[0]/20 + ")");
			}
			if ((talveliaCanvas.joyTrg & 10) != 0)
			{
				scr_hensu[6] = (short)STATUS_KCHECK_NOCHECK;
			}
		}
		/* イベント処理 */
		scr_go(0);

		if (talveliaCanvas.next_msg_se_cansel_wait > 0)
			talveliaCanvas.next_msg_se_cansel_wait--;

		// Frame rate 13 is requested when unlocked with no menu or message wait, or during battle.
		if (Scr_lock_chk() == false && talveliaCanvas.mnuFlg == 0 && talveliaCanvas.scr_msg_wait == 0 && talveliaCanvas.battle_flg == false)
			new_frame_rate = 13;

		if (talveliaCanvas.battle_flg == true)
			new_frame_rate = 13;

		if (eveChrCnt == 0)
			return;

		/* エンカウント等の待ち時間 */
		if (efe_wait_pha != 0)
		{
			// Phase 2 is advanced to 3 once; the frame then returns so nothing else moves during
			// the wait.
			if (efe_wait_pha == 2)
				efe_wait_set(3);						//通常のエフェクト時間
			
			disp_efe_ctrl();
			talveliaCanvas.map_rewrite_flg = 1;
			return;
		}

		/* 地面黒点滅処理 */
		if (scr_msg_idx == -1 && scr_msg_wait == 0)
			jidou_yuka_mov_chk();


		/* npc_eve_req=別NPCのクリックにてイベントが起こされていた場合
			プレイヤーを移動した後イベント起動 */
		if (npc_eve_req != -1 && scr_hensu[ 0 ] == 0 && player_walk_end_flg != 7 && gchr_x[ 0 ] == gchr_object_x[ 0 ] && gchr_y[ 0 ] == gchr_object_y[ 0 ])
		{
			// The queued NPC event starts only after the player reaches its object position; the
			// request is cleared so it fires once.
			scr_hensu[ 3 ] = 0;
			scr_hensu[ 10 ] = 200;
			scr_hensu[ 11 ] = (short)npc_eve_req;
			scr_hensu[ 0 ] = 4;
			scr_flg[ 36 ] = 1;
			npc_eve_req = -1;
		}

		/* ぼうえいのふきだしを表示 */
		fukidasi_ctrl( 100 );

		/* メニューを開く */
		if (Scr_lock_chk() == false)
		{
			/* 世界地図 */
				if (scr_hensu[83] == 1)
				{
					// State 2 keeps the world map from reopening; bit 0x100000 sends this same
					// frame into menu_ctrl.
					scr_flg[59] = 0;
					scr_hensu[83] = 2;
					world_map_show_init();
					mnuFlg |= 0x100000;
				}
			if (mnuFlg != 0)
			{
				/* メニュー時のメイドリィのアニメ 及び　画面スクロール*/
				if (mnuFlg == 32) {
					talveliaCanvas.map_rewrite_flg = 1;
				}
				/* メニュー処理 */
				menu_ctrl();
				return;
			}
			/* マップエフェクトON */
			if (scr_msg_wait == 0 && talveliaCanvas.efe_draw_flg != 0 && (talveliaCanvas.efe_draw_flg & 0x80) == 0)
			{
				// The effect runs each frame until it sets bit 0x80; then mode 1 switches gamPha
				// to 32 and both flags are reset.
				disp_efe_ctrl();
				talveliaCanvas.map_rewrite_flg = 1;
				cptDrw &= -9;
				if ((talveliaCanvas.efe_draw_flg & 0x80) != 0) {
					switch (map_effect_mode)
					{
					case 1:
						talveliaCanvas.gamPha = 32;
						break;
					case 2:
						break;
					}
					map_effect_mode = 0;
					efe_draw_flg = 0;
				}
				return;
			}
			if (scr_hensu[269] != 0)
			{
				// Shop selection replaces normal play while scr_hensu[269] is nonzero.
				if (shop_sel_flg < 10)
					sftKeyChg = 3;
				select_shop_item(scr_hensu[269]);
				return;
			}
			if (_tex_tbl[19] != null || all_pat[19] != null)
			 	image_delete(19);
			if (_tex_tbl[20] != null || all_pat[20] != null)
				image_delete(20);
			player_main();
		}
		if (mnuFlg != 0)
			return;

		int int_w;
		int int_t;
		int mov_ret_flag = 0;
		talveliaCanvas.map_rewrite_flg = 1;
		bool scr_lock_flag = Scr_lock_chk();
		view_scrl_ctrl();
		for (int_w = 0; int_w < eveChrCnt; int_w++)
		{
			if (gchr_flg[int_w] != 0)
			{
				// メッセージが終わるまでの間主人公を動かさない
				int_t = 0;
				// Character 0 skips gchr_think while unlocked and move_play_chk is false, so it
				// only continues a pending move.
				if (int_w != 0 || scr_lock_flag == true || move_play_chk(int_w) )
				{
					// A nonzero gchr_think result stops the automatic move below for this frame.
					int_t = 1;
					// キャラの状態で分岐する処理。
					if (move_char_chk(int_w) || (scr_msg_idx == -1 && scr_msg_wait == 0))
					{
						/* キャラの思考ルーチン */
						int_t = gchr_think( (byte)int_w, mov_ret_flag );
						if (int_w == 0)
							talveliaCanvas.map_rewrite_flg = 1;
					}
				}
				/* 動く状態ならそのまま動かす */
				if (int_t == 0 && chr_mov_code_get(int_w) == true){
					/* キャラを動かす */
					gchr_move((byte)int_w, (sbyte)chr_mov_cod, chr_mov_dis, 2, chr_mov_spd, 1);
					if (int_w == 0 && scr_hensu[3] == 39)
						fairy_move_chk(chr_mov_spd, chr_mov_dis);
				}
				// Flag bits 16 or 32 leave the hit-attribute map untouched for this character.
				if ((gchr_flg[int_w] & 48) == 0)
				{
					/* 当たり判定に使うマップチップキャラを消去 */
					if (gchr_char_type[int_w] != 2 && gchr_char_type[int_w] != 11 && gchr_char_type[int_w] != 12 && gchr_char_type[int_w] != 15)
					{
						// The old footprint is erased before the new one is drawn so the map holds
						// only the current box; types 2, 11, 12 and 15 never occupy it.
						set_hit_atr(gchr_old_x[int_w], gchr_old_y[int_w],
									gchr_atr_size_x[int_w], gchr_atr_size_y[int_w], false);
					}

					if (mov_ret_flag == 0)
						/* キャラパターンカウント増加 */
						gchr_cnt_ctrl((byte)int_w);

					/* 当たり判定に使うマップチップを描く */
					if (gchr_char_type[int_w] != 2 && gchr_char_type[int_w] != 11 && gchr_char_type[int_w] != 12 && gchr_char_type[int_w] != 15 && (gchr_flg[int_w] & 48) == 0 && (scr_flg[15] != 0 || ((gchr_flg[int_w] & 8) == 0 || gchr_hp[int_w] > 0)))
					{
						// Drawing is skipped only when bit 8 is set, hp is 0 or less and
						// scr_flg[15] is 0.
						set_hit_atr(gchr_object_x[int_w], gchr_object_y[int_w],
									gchr_atr_size_x[int_w], gchr_atr_size_y[int_w], true);
					}
				}

				/* 戻すマップチップキャラの座標をセット */
				gchr_old_x[int_w] = gchr_object_x[int_w];
				// Saving the drawn position lets next frame's erase remove exactly this footprint.
				gchr_old_y[int_w] = gchr_object_y[int_w];
			}
		}
		fairy_ctrl();
	}
}

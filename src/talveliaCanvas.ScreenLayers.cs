/*
 * Draws one frame of layered UI over the game screen and reports what it drew. cock_wrt takes a
 * bit mask flg and draws the layer for each set bit. A few layers are driven only by shared state
 * such as scr_flg, bup_bg_flg and scr_msg_win_put_flg. It returns num, the mask of layers it
 * handled. The layers are tested in a fixed order, so later ones paint over earlier ones: battle
 * status strip, screen dim and minimap, portraits, skip banner, message window and text, main
 * menu, sub-menu pages, target selection, dialogs, name plate, battle results, battle command
 * lists, shop, then name entry and other menus. Some branches edit flg as they go so that a later
 * test skips or adds a layer. Nearly all data comes from talveliaCanvas state, with scr_hensu and
 * scr_flg as the shared game-variable arrays.
 */
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour
{
	/// <summary>
	/// Builds num by ORing in a bit for each layer branch it runs, and returns it. Bits of flg with
	/// no branch are never echoed. Some handled bits, such as 0x200, are drawn but not echoed. flg
	/// is a by-value parameter, so clearing or adding bits only changes the tests further down this
	/// same call.
	/// </summary>
	public int cock_wrt(int flg)
	{
		int num = 0;
		// Bit 1 is only acknowledged in the result; nothing is drawn for it.
		if ((flg & 1) != 0)
		{
			num |= 1;
		}
		if ((flg & 2) != 0)
		{
			// In game phase 34, the bottom strip (y 696, height 264) is cleared with colour 0,
			// framed, and given the party status panel. This is skipped while btl_result_flg is
			// set or btl_jump is 1.
			if (gamPha == 34)
			{
				if (!btl_result_flg && btl_jump != 1)
				{
					setColor(0);
					fillRect(0, 696, SCREEN_WIDTH, 264);
					window_draw(0, 696, SCREEN_WIDTH, 264, 1);
					// The first queued actor is highlighted only when its index is a player slot
					// (below btl_ply_max) and the battle is in phase 2 without effect 15, or in
					// phases 6 to 9. Otherwise party_stat_draw gets -1 in that argument.
					if (btl_act_que_tbl[0] < btl_ply_max && (btl_pha == 2 && btl_effect != 15 || btl_pha == 6 || btl_pha == 7 || btl_pha == 8 || btl_pha == 9))
					{
						party_stat_draw(3, -1, btl_act_que_tbl[0]);
					}
					else
					{
						party_stat_draw(3, -1, -1);
					}
				}
			}
			reset_clip();
			// When a sub-menu page (0x10) is also requested, bit 8 is removed so the message
			// window further down is not drawn. Bit 8 is still reported in num.
			if ((flg & 0x10) != 0)
			{
				flg &= -9;
				num |= 8;
			}
			num |= 2;
		}
		// The message layer 0x400 runs in three steps: codes are prepared here, text is drawn
		// after the window, and the name plate is drawn near the end, so each step lands above the
		// layers before it.
		if ((flg & 0x400) != 0)
		{
			scr_msg_code_set();
			// Masking with 0x7F ignores the top bit of efe_draw_flg. If the remaining value is 1,
			// 2, 3, 13, 14, 15 or 16 and mov_next_flg is false, the message window bit 8 is
			// dropped for this frame.
			if ((efe_draw_flg & 0x7F) == 2 || (efe_draw_flg & 0x7F) == 3 || (efe_draw_flg & 0x7F) == 1 || (efe_draw_flg & 0x7F) == 14 || (efe_draw_flg & 0x7F) == 13 || (efe_draw_flg & 0x7F) == 16 || (efe_draw_flg & 0x7F) == 15)
			{
				if (!mov_next_flg)
				{
					flg &= -9;
				}
			}
			num |= 0x400;
		}
		// Only in phases 13 and 40 with no menu open. The whole screen is half-filled with the
		// value from sint_get(scr_hensu, 231), using alpha_mode scr_flg[56] - 1 (for example 3
		// gives mode 2). alpha_mode goes back to 0 right after, so later fills are not affected.
		// The minimap follows the flush only when scr_flg[57] is 0, the script is not locked and
		// no message wait is pending.
		if (scr_flg[56] != 0 && (gamPha == 13 || gamPha == 40) && mnuFlg == 0)
		{
			alpha_mode = (byte)(0 + (scr_flg[56] - 1));
			fillRectHalf(0, 0, 0, SCREEN_WIDTH, SCREEN_HEIGHT, sint_get(scr_hensu, 231));
			alpha_mode = 0;
			i3d_flush();
			if (scr_flg[57] == 0 && !Scr_lock_chk() && scr_msg_wait == 0)
			{
				mini_map_draw();
			}
		}
		// Same phase and menu conditions. scr_flg[59] of 2 covers the screen with colour 0, and 4
		// with colour 0xFFFFFF. Other values draw nothing here.
		if ((scr_flg[59] == 2 || scr_flg[59] == 4) && (gamPha == 13 || gamPha == 40) && mnuFlg == 0)
		{
			if (scr_flg[59] == 2)
			{
				setColor(0);
			}
			else
			{
				setColor(16777215);
			}
			fillRect(0, 0, SCREEN_WIDTH, SCREEN_HEIGHT);
		}
		// The portrait layer runs for bit 0x200 or whenever bup_bg_flg is set. With bup_bg_flg a
		// backdrop goes down first. Image 3 is drawn once, centred with (SCREEN_WIDTH - 1136) / 2,
		// for btl_bg_no 40. For any other background it is tiled four times at x 0, 320, 640 and
		// 960.
		if ((flg & 0x200) != 0 || bup_bg_flg)
		{
			bool[] slot_drawn = new bool[4];
			if (bup_bg_flg)
			{
				setColor(0);
				fillRect(0, 0, SCREEN_WIDTH, SCREEN_HEIGHT);
				if (btl_bg_no == 40)
				{
					_drawImageNum(3, (SCREEN_WIDTH - 1136) / 2, 0, 1f, flipX: false);
				}
				else
				{
					for (int i = 0; i < 4; i++)
					{
						_drawImageNum(3, i * 320, 0, 1f, flipX: false);
					}
				}
				if (btl_evt_flg)
				{
					btl_bill_bg_draw();
				}
			}
			for (int i = 0; i < 4; i++)
			{
				slot_drawn[i] = false;
			}
			// Draw order runs from tallest to shortest. Each pass picks the occupied,
			// not-yet-drawn slot with the greatest pattern height, so shorter portraits land on
			// top. Because the test is a strict >, ties go to the lower slot index. A slot whose
			// height is not above 0 is never picked, and the break ends the passes. Example:
			// heights 400, 520, 400 with slot 3 empty give the order 1, 0, 2, then break.
			for (int i = 0; i < 4; i++)
			{
				int tallest_h = 0;
				int tallest_slot = -1;
				for (int j = 0; j < 4; j++)
				{
					if (bupNum[j] != 0)
					{
						// Each slot owns ten consecutive patterns starting at 618 + slot * 10. The
						// body is at +0, face parts start at +1, mouth parts at +5 and the extra
						// overlay is at +9. all_ptn stores four ints per pattern. The low 16 bits
						// of entry 2 are read as the width, and entry 3 as the height.
						int slot_ptn = 618 + j * 10;
						int ptn_h = all_ptn[slot_ptn * 4 + 3];
						if (!slot_drawn[j] && ptn_h > tallest_h)
						{
							tallest_h = ptn_h;
							tallest_slot = j;
						}
					}
				}
				if (tallest_slot == -1)
				{
					break;
				}
				int slot = tallest_slot;
				slot_drawn[slot] = true;
				// When messages are shown in the upper position, every portrait is pushed down by
				// SCREEN_HEIGHT - 453.
				int msg_up_shift_y = 0;
				if (bupNum[slot] != 0)
				{
					if (scr_msg_disp_up_flg != 0)
					{
						msg_up_shift_y = SCREEN_HEIGHT - 453;
					}
					int body_ptn = 618 + slot * 10;
					int body_w = all_ptn[body_ptn * 4 + 2] & 0xFFFF;
					// bupNum is 1-based: 0 marks an empty slot, so every per-character table here
					// is indexed with bupNum - 1.
					int face_cx = face_cx_tbl[bupNum[slot] - 1];
					// bupPosY is treated as the bottom edge. The top is bottom - height + shift +
					// 1, then raised by the character's get_bup_ofs value.
					int body_y = bupPosY[slot] - all_ptn[body_ptn * 4 + 3] + msg_up_shift_y + 1;
					body_y -= get_bup_ofs(bupNum[slot] - 1);
					int body_x;
					// bupH chooses placement. 0 puts the face centre face_cx at bupPosX. 1 mirrors
					// it by measuring face_cx from the right edge and sets trans_mode 4. Any other
					// value uses a fixed spot from face_ofs_tbl. Example with bupPosX 500, face_cx
					// 120 and width 400: mode 0 gives x 380, mode 1 gives 500 - 280 = 220.
					if (bupH[slot] == 0)
					{
						body_x = bupPosX[slot] - face_cx;
					}
					else if (bupH[slot] == 1)
					{
						body_x = bupPosX[slot] - (body_w - face_cx);
						trans_mode = 4;
					}
					else
					{
						body_x = 32 - face_ofs_tbl[bupNum[slot] - 1][0];
						body_y = 16 - face_ofs_tbl[bupNum[slot] - 1][1];
					}
					// Mode 2 puts the portrait inside a window strip near the top of the screen.
					// It and its overlays are drawn through draw_ptn_clip with fixed clip
					// arguments instead of bup_draw_ptn.
					if (bupH[slot] == 2)
					{
						window_draw(0, 5, SCREEN_WIDTH, 130, 1024);
						draw_ptn_clip(body_ptn, body_x, body_y, 30, 7, 117, 134);
					}
					else
					{
						bup_draw_ptn(body_ptn, body_x, body_y);
					}
					if (face_type[slot] > 0)
					{
						// The face overlay is body_ptn + face_type, since face_type is 1-based
						// with 0 meaning none. Its offset comes from face_pos_tbl columns 0 and 1.
						int part_ptn = body_ptn + 1 + face_type[slot] - 1;
						int part_x;
						if (bupH[slot] == 0 || bupH[slot] == 2)
						{
							part_x = body_x + face_pos_tbl[bupNum[slot] - 1][0];
						}
						else
						{
							// When mirrored, x is measured back from the body's right edge, minus
							// the part's own width. Example: body_x 220, width 400, offset 150,
							// part width 60 gives 410.
							part_x = body_x + body_w - face_pos_tbl[bupNum[slot] - 1][0] - (all_ptn[part_ptn * 4 + 2] & 0xFFFF);
						}
						if (bupH[slot] == 2)
						{
							draw_ptn_clip(part_ptn, part_x, body_y + face_pos_tbl[bupNum[slot] - 1][1], 30, 7, 117, 134);
						}
						else
						{
							bup_draw_ptn(part_ptn, part_x, body_y + face_pos_tbl[bupNum[slot] - 1][1]);
						}
					}
					if (mouse_type[slot] > 0)
					{
						// The mouth overlay is body_ptn + 4 + mouse_type, placed with face_pos_tbl
						// columns 2 and 3. It uses the same mirroring rule as the face.
						int part_ptn = body_ptn + 5 + mouse_type[slot] - 1;
						int part_x;
						if (bupH[slot] == 0 || bupH[slot] == 2)
						{
							part_x = body_x + face_pos_tbl[bupNum[slot] - 1][2];
						}
						else
						{
							part_x = body_x + body_w - face_pos_tbl[bupNum[slot] - 1][2] - (all_ptn[part_ptn * 4 + 2] & 0xFFFF);
						}
						if (bupH[slot] == 2)
						{
							draw_ptn_clip(part_ptn, part_x, body_y + face_pos_tbl[bupNum[slot] - 1][3], 30, 7, 117, 134);
						}
						else
						{
							bup_draw_ptn(part_ptn, part_x, body_y + face_pos_tbl[bupNum[slot] - 1][3]);
						}
					}
					// The +9 overlay is drawn only for character 1 (bupNum 1) while scr_flg[101]
					// is 1. It is placed from face_wa_tbl row 0, and in mode 2 its clip width
					// argument is 120 instead of 117.
					if (scr_flg[101] == 1 && bupNum[slot] - 1 == 0)
					{
						int part_ptn = body_ptn + 9;
						int part_x;
						if (bupH[slot] == 0 || bupH[slot] == 2)
						{
							part_x = body_x + face_wa_tbl[bupNum[slot] - 1][0];
						}
						else
						{
							part_x = body_x + body_w - face_wa_tbl[bupNum[slot] - 1][0] - (all_ptn[part_ptn * 4 + 2] & 0xFFFF);
						}
						if (bupH[slot] == 2)
						{
							draw_ptn_clip(part_ptn, part_x, body_y + face_wa_tbl[bupNum[slot] - 1][1], 30, 7, 120, 134);
						}
						else
						{
							bup_draw_ptn(part_ptn, part_x, body_y + face_wa_tbl[bupNum[slot] - 1][1]);
						}
					}
					// trans_mode is reset after each slot so that mirroring set for one portrait
					// does not carry into the next slot or later layers.
					trans_mode = 0;
				}
			}
			reset_clip();
		}
		// The skip banner is shown only while scr_flg[76] is set, scr_flg[77] is 0, the phase is
		// 13, scr_msg_wait is not 2 and scr_hensu[247] is not 4, 6 or 9. It sits bottom-left when
		// messages are up, otherwise top-left. Here msg_skip_flg is only ever set, never cleared.
		if (scr_flg[76] != 0 && scr_flg[77] == 0 && gamPha == 13 && scr_msg_wait != 2 && scr_hensu[247] != 4 && scr_hensu[247] != 6 && scr_hensu[247] != 9)
		{
			msg_skip_flg = true;
			if (scr_msg_disp_up_flg != 0)
			{
				window_draw(0, SCREEN_HEIGHT - 20, 64, 20, 1);
				setColor(16777215);
				drawString("ｽｷｯﾌﾟ中", 12, SCREEN_HEIGHT - 15);
			}
			else
			{
				window_draw(0, 0, 64, 20, 1);
				setColor(16777215);
				drawString("ｽｷｯﾌﾟ中", 12, 5);
			}
		}
		else
		{
			// If any banner condition fails, the skip request scr_flg[76] is dropped, so skipping
			// has to be requested again.
			scr_flg[76] = 0;
		}
		// The message window is drawn if bit 8 survived the earlier clears, or if
		// scr_msg_win_put_flg forces it. The upper style is assembled from patterns 277 and 278, a
		// filled triangle and pattern 314. The lower style is one window from y 440 to the bottom,
		// and it is left out when scr_hensu[247] is 5.
		if ((flg & 8) != 0 || scr_msg_win_put_flg != 0)
		{
			if (scr_msg_disp_up_flg != 0)
			{
				draw_ptn_sub(278, 80, 141, 0, 50, 63);
				draw_ptn_sub(277, 80, 184, 0, 50, 100);
				draw_ptn_sub(277, 146, 136, 0, 40, 100);
				fillTrianglePoly(28, 140, 80, 190, 80, 140, 0, 65535, 0);
				draw_ptn(314, 23, 0);
			}
			else if (scr_hensu[247] != 5)
			{
				window_draw(0, 440, SCREEN_WIDTH, SCREEN_HEIGHT - 440, 512);
			}
			// yad_plate_flg 1 adds a money plate just above the lower window. The amount is read
			// with sint_get(scr_hensu, 242), the same value the shop uses for money.
			if (yad_plate_flg == 1)
			{
				window_draw(SCREEN_WIDTH - 340, SCREEN_HEIGHT - 204 - 40, 340, 48, 2);
				setColor(16777215);
				drawString("所持金", SCREEN_WIDTH - 340 + 18, SCREEN_HEIGHT - 204 - 40 + 6);
				draw_ptn(154, SCREEN_WIDTH - 46, SCREEN_HEIGHT - 204 - 40 + 10);
				draw_kazu_img(sint_get(scr_hensu, 242), 1, SCREEN_WIDTH - 46 - 24, SCREEN_HEIGHT - 204 - 40 + 10, 4, 1);
			}
			num |= 8;
		}
		// The text goes down after the window so it sits on it. ORing cptDrw into flg makes any
		// layer bits it carries pass the tests later in this same call.
		if ((flg & 0x400) != 0)
		{
			reset_clip();
			scr_msg_draw();
			flg |= cptDrw;
			num |= 0x400;
		}
		// 0x82010 covers bits 0x80000, 0x2000 and 0x10, so the main menu only draws when none of
		// those screens is requested. mnuFlg bit 0x100000 hides the drawing but still lets 0x20 be
		// reported.
		if ((flg & 0x20) != 0 && (flg & 0x82010) == 0)
		{
			if ((mnuFlg & 0x100000) == 0)
			{
				menu_main_draw();
			}
			if ((flg & 0x10) == 0)
			{
				num |= 0x20;
			}
		}
		// The page drawn is chosen by selMnu: 4 status, 0 items, 3 kakin_menu_draw, 1 skills, 2
		// equipment, 5 formation, 6 quest list, 9 records. Any other value draws no page but is
		// still reported as 0x10.
		if ((flg & 0x10) != 0)
		{
			if (selMnu == 4)
			{
				// scr_hensu[262 + party position] gives the character number. Per-character values
				// sit in small arrays at fixed bases (282, 287, 291, 303 and so on) indexed by
				// base + chr_no.
				int chr_no = scr_hensu[262 + show_chr];
				cock_bg(588);
				menu_top("ステータス", 1);
				// show_skill_flg 0 shows the stat sheet. Otherwise the skill view
				// chr_skill_draw(4) is drawn unless mnuFlg bit 0x8000 is set.
				if (show_skill_flg == 0)
				{
					draw_ptn(658 + chr_no * 3, SCREEN_OFS_X + 87, 125);
					chr_select_icon(chr_no);
					if (scr_flg[101] == 1 && chr_no == 0)
					{
						draw_ptn(670, SCREEN_OFS_X + 5 + 9 + face_wa_tbl[1][0], 32 + face_wa_tbl[1][1]);
					}
					ac_bar(SCREEN_OFS_X + 103, 525, 752);
					window_draw(SCREEN_OFS_X + 297, 547, 368, 60, 4);
					set_act_col();
					drawString_sub("スキル一覧", SCREEN_CTR_X, 559, 5);
					setColor(16777215);
					window_draw(SCREEN_OFS_X + 150, 420, 300, 60, 1024);
					// The current font size is saved and restored around the large name so the
					// rest of the page keeps the size it had.
					float gameFontSize = Java.Graphics.GetGameFontSize();
					Java.Graphics.SetGameFontSize(40f);
					drawString_sub(ply_name_tbl[chr_no], SCREEN_OFS_X + 294, 426, 1);
					Java.Graphics.SetGameFontSize(gameFontSize);
					window_draw(SCREEN_OFS_X + 485, 317, 351, 197, 2048);
					// There is one row per equipment slot. soubi_idx_tbl[i] is the scr_hensu base
					// for slot i, and a negative stored id means the slot is empty and shows a
					// dash line. Separator bars go only between rows, hence i > 0.
					int[] array = new int[4] { 318, 324, 326, 326 };
					for (int i = 0; i < 4; i++)
					{
						draw_ptn_sub(array[i], SCREEN_OFS_X + 507, 334 + i * 42 + 4, 0, 30);
						if (i > 0)
						{
							ac_bar(SCREEN_OFS_X + 485 + 16, 328 + i * 42, 320);
						}
						reset_clip();
						setColor(16777215);
						if (scr_hensu[soubi_idx_tbl[i] + chr_no] >= 0)
						{
							drawString(item_nam_tbl[scr_hensu[soubi_idx_tbl[i] + chr_no]], SCREEN_OFS_X + 507 + 32, 334 + i * 42);
						}
						else
						{
							drawString("----------------", SCREEN_OFS_X + 507 + 32, 334 + i * 42);
						}
					}
					// The gauges compare a current value against a maximum made of three parts:
					// 287 against 291 + 335 + 274, and 295 against 299 + 339 + 278.
					stat_gage_draw(scr_hensu[287 + chr_no], scr_hensu[291 + chr_no] + scr_hensu[335 + chr_no] + scr_hensu[274 + chr_no], 0, SCREEN_OFS_X + 260, 288, 150, 18);
					stat_gage_draw(scr_hensu[295 + chr_no], scr_hensu[299 + chr_no] + scr_hensu[339 + chr_no] + scr_hensu[278 + chr_no], 1, SCREEN_OFS_X + 419, 288, 150, 18);
					draw_ptn(143, SCREEN_OFS_X + 277, 216);
					// The stored level is zero-based, so it is shown as stored value + 1.
					draw_kazu_img(scr_hensu[282 + chr_no] + 1, 1, SCREEN_OFS_X + 339, 216, 4, 1);
					// num_col colours the first current/max pair. It is 3 when the current value
					// is 0 or less, and 1 when the current value is below a tenth of the maximum
					// (integer division). Example: maximum 250 gives 25, so a current value of 20
					// gets colour 1. The second pair keeps colour 3 but otherwise falls back to 0.
					int num_col = 0;
					if (scr_hensu[287 + chr_no] <= 0)
					{
						num_col = 3;
					}
					else if ((scr_hensu[291 + chr_no] + scr_hensu[335 + chr_no] + scr_hensu[274 + chr_no]) / 10 > scr_hensu[287 + chr_no])
					{
						num_col = 1;
					}
					draw_ptn(144, SCREEN_OFS_X + 259, 266);
					draw_kazu_img(scr_hensu[287 + chr_no], 1, SCREEN_OFS_X + 390 - 3 - 60, 266, num_col, 1);
					draw_ptn(10, SCREEN_OFS_X + 390 - 48, 266);
					draw_kazu_img(scr_hensu[291 + chr_no] + scr_hensu[335 + chr_no] + scr_hensu[274 + chr_no], 1, SCREEN_OFS_X + 390 + 5, 266, num_col, 1);
					if (num_col != 3)
					{
						num_col = 0;
					}
					draw_ptn(145, SCREEN_OFS_X + 420, 266);
					draw_kazu_img(scr_hensu[295 + chr_no], 1, SCREEN_OFS_X + 548 - 3 - 60, 266, num_col, 1);
					draw_ptn(10, SCREEN_OFS_X + 548 - 48, 266);
					draw_kazu_img(scr_hensu[299 + chr_no] + scr_hensu[339 + chr_no] + scr_hensu[278 + chr_no], 1, SCREEN_OFS_X + 548 + 5, 266, num_col, 1);
					draw_ptn(152, SCREEN_OFS_X + 377, 207);
					draw_kazu(sint_get(scr_hensu, 623 + (chr_no << 1)), 1, SCREEN_OFS_X + 539, 206);
					draw_ptn(153, SCREEN_OFS_X + 377, 240);
					// For stored levels 98 and above the value at 615 is replaced by minus_draw.
					if (scr_hensu[282 + chr_no] < 98)
					{
						draw_kazu(sint_get(scr_hensu, 615 + (chr_no << 1)), 1, SCREEN_OFS_X + 539, 239);
					}
					else
					{
						minus_draw(SCREEN_OFS_X + 539, 239, 7, 0, 1);
					}
					window_draw(SCREEN_OFS_X + 578, 205, 238, 100, 1024);
					draw_ptn(146, SCREEN_OFS_X + 591, 215);
					// The first box value is three parts clamped to 9999. When the weapon id at
					// 323 is 50 or more, wep_atk_chg_chk is added after the clamp, so this figure
					// can pass 9999.
					int stat_val = scr_hensu[303 + chr_no] + scr_hensu[343 + chr_no] + scr_hensu[425 + chr_no];
					if (stat_val > 9999)
					{
						stat_val = 9999;
					}
					if (scr_hensu[323 + chr_no] >= 50)
					{
						stat_val += wep_atk_chg_chk(chr_no, scr_hensu[323 + chr_no]);
					}
					draw_kazu(stat_val, 1, SCREEN_OFS_X + 679, 215);
					draw_ptn(147, SCREEN_OFS_X + 591, 243);
					// The armour bonus from amr_def_tbl is indexed from id 110 and is added before
					// the 9999 clamp, unlike the weapon bonus above.
					stat_val = scr_hensu[311 + chr_no] + scr_hensu[347 + chr_no] + scr_hensu[429 + chr_no];
					if (scr_hensu[327 + chr_no] >= 110)
					{
						stat_val += amr_def_tbl[scr_hensu[327 + chr_no] - 110];
					}
					if (stat_val > 9999)
					{
						stat_val = 9999;
					}
					draw_kazu(stat_val, 1, SCREEN_OFS_X + 679, 243);
					draw_ptn(150, SCREEN_OFS_X + 591, 271);
					// The right-hand column clamps its sums to 999. The 403 and 410 sums reuse the
					// same parts as the first two box values, but without equipment bonuses.
					int sub_stat = scr_hensu[315 + chr_no] + scr_hensu[355 + chr_no] + scr_hensu[437 + chr_no];
					if (sub_stat > 999)
					{
						sub_stat = 999;
					}
					draw_kazu(sub_stat, 1, SCREEN_OFS_X + 679, 271);
					draw_ptn(148, SCREEN_OFS_X + 591 + 114, 215);
					sub_stat = scr_hensu[303 + chr_no] + scr_hensu[343 + chr_no] + scr_hensu[425 + chr_no];
					if (sub_stat > 999)
					{
						sub_stat = 999;
					}
					draw_kazu(sub_stat, 1, SCREEN_OFS_X + 679 + 114, 215);
					draw_ptn(149, SCREEN_OFS_X + 591 + 114, 243);
					sub_stat = scr_hensu[311 + chr_no] + scr_hensu[347 + chr_no] + scr_hensu[429 + chr_no];
					if (sub_stat > 999)
					{
						sub_stat = 999;
					}
					draw_kazu(sub_stat, 1, SCREEN_OFS_X + 679 + 114, 243);
					draw_ptn(151, SCREEN_OFS_X + 591 + 114, 271);
					sub_stat = scr_hensu[319 + chr_no] + scr_hensu[351 + chr_no] + scr_hensu[433 + chr_no];
					if (sub_stat > 999)
					{
						sub_stat = 999;
					}
					draw_kazu(sub_stat, 1, SCREEN_OFS_X + 679 + 114, 271);
				}
				else if ((mnuFlg & 0x8000) == 0)
				{
					chr_skill_draw(4);
				}
			}
			else if (selMnu == 0)
			{
				// mnuFlg bits 0x100000 and 0x80 both suppress the item page.
				if ((mnuFlg & 0x100080) == 0)
				{
					// The three item tabs; tab_icons holds the icon id for each tab.
					string[] tab_names = new string[3] { "消耗品", "装備品", "貴重品" };
					// Tab order is consumables, equipment, valuables, matching selGrp 0 to 2.
					int[] tab_icons = new int[3] { 0, 2, 17 };
					cock_bg(588);
					menu_top("アイテム", 0);
					reset_clip();
					// This is the scroll window shared by the grid lists below. While a scroll
					// step animates (sbar_list_ofs_cnt % 3 > 0), one extra row of two cells is
					// drawn. For sbar_vec > 0 the list starts one row earlier, and for sbar_vec <
					// 0 everything is lifted one 81-pixel row. While idle, a drag offset
					// sbar_list_ofs_y moves the rows, and a downward drag also adds the row above.
					int list_idx = itemIdxSta;
					int cell_cnt = 8;
					int y = 0;
					if (sbar_list_ofs_cnt % 3 > 0)
					{
						cell_cnt = 10;
						if (sbar_vec > 0 && list_idx >= 2)
						{
							list_idx -= 2;
						}
						if (sbar_vec < 0)
						{
							y = -81;
						}
					}
					else if (sbar_list_ofs_y != 0)
					{
						y = sbar_list_ofs_y;
						cell_cnt = 10;
						if (sbar_list_ofs_y > 0 && list_idx >= 2)
						{
							list_idx -= 2;
							y -= 81;
						}
					}
					for (int i = 0; i < cell_cnt; i++, list_idx++)
					{
						int cell_x = SCREEN_OFS_X + 106 + i % 2 * 380;
						// Two columns 380 apart and rows 81 apart, plus the animation term, which
						// truncates toward zero. Example: count 1 and sbar_vec 1 gives 81 * 1 * 1
						// * -1 / 3 = -27, so row 0 sits at y 185.
						int cell_y = 212 + i / 2 * 81 + 81 * sbar_list_ofs_cnt * sbar_vec * -1 / 3 + y;
						window_draw(cell_x, cell_y, 368, 60, 2);
						// Cells past the end of the list still get an empty frame so the grid
						// keeps its shape.
						if (list_idx >= have_item_list_max)
						{
							continue;
						}
						int txt_style = 0;
						if (item_chg_flg != 0 && item_chg_sel == list_idx)
						{
							window_draw(cell_x, cell_y, 368, 60, 8);
						}
						setColor(16777215);
						if (list_idx == itemIdx && show_item_sel != 0 && (mnuFlg & 0x100) == 0)
						{
							window_draw(cell_x, cell_y, 368, 60, 4);
							set_act_col();
							txt_style |= 4;
						}
						// In the consumables tab, entries without bit 0x10 in item_dat_tbl column
						// 0 are greyed (0x808080), and any highlight style is dropped.
						if ((item_dat_tbl[have_item_list[list_idx]][0] & 0x10) == 0 && selGrp == 0)
						{
							txt_style = 0;
							setColor(8421504);
						}
						reset_clip();
						float gameFontSize = Java.Graphics.GetGameFontSize();
						Java.Graphics.SetGameFontSize(26f);
						drawString_sub(item_nam_tbl[have_item_list[list_idx]], cell_x + 32 + 4, cell_y + 12 + 2, txt_style);
						Java.Graphics.SetGameFontSize(gameFontSize);
						draw_ptn_sub(item_icon_ptn_get(have_item_list[list_idx]), cell_x + 8, cell_y + 12 + 6, 0, 30);
						// In the equipment tab two counts are shown around pattern 111. Elsewhere
						// the count comes from scr_flg: ids below 190 use 560 + id, and ids from
						// 190 use 500 + id - 190. Example: id 195 reads scr_flg[505].
						if (selGrp == 1)
						{
							draw_kazu_img(get_have_item_num(have_item_list[list_idx], 0), 1, cell_x + 320 + 10, cell_y + 12 + 4, 4, 1);
							draw_ptn(111, cell_x + 320 + 10 - 38, cell_y + 12 + 6);
							draw_kazu_img(get_have_item_num(have_item_list[list_idx], 1), 1, cell_x + 320 + 10 - 57, cell_y + 12 + 4, 4, 1);
						}
						else if (have_item_list[list_idx] < 190)
						{
							draw_kazu_img(scr_flg[560 + have_item_list[list_idx]], 1, cell_x + 320 + 10, cell_y + 12 + 4, 4, 1);
						}
						else
						{
							draw_kazu_img(scr_flg[500 + have_item_list[list_idx] - 190], 1, cell_x + 320 + 10, cell_y + 12 + 4, 4, 1);
						}
						if (sint_bit_get(scr_hensu, 692, 20, have_item_list[list_idx] + 1) == 0)
						{
							draw_ptn(211, cell_x + 8, cell_y + 8);
						}
						reset_clip();
					}
					draw_ptn_sub(315, SCREEN_OFS_X + 50, 15, 0, 100, 170);
					ac_bar(SCREEN_OFS_X + 103, 200, 740);
					draw_ptn_sub(315, SCREEN_OFS_X + 50, 480, 0, 100, 125);
					// desc_item is set only when the highlighted entry's count is nonzero. It
					// shows the list item, or use_item_num while mnuFlg bit 0x80 is set. With an
					// empty list it falls back to use_item_num if that is 0 or more. The range
					// check against item_nam_tbl.Length guards the description lookup.
					int desc_item = -1;
					if (have_item_list_max > 0)
					{
						if (have_item_list[itemIdx] < 190 && scr_flg[560 + have_item_list[itemIdx]] != 0 || have_item_list[itemIdx] >= 190 && scr_flg[500 + have_item_list[itemIdx] - 190] != 0)
						{
							if ((mnuFlg & 0x80) == 0)
							{
								desc_item = have_item_list[itemIdx];
							}
							else
							{
								desc_item = use_item_num;
							}
						}
					}
					else if (use_item_num >= 0)
					{
						desc_item = use_item_num;
					}
					setColor(16777215);
					if (desc_item >= 0 && desc_item < item_nam_tbl.Length && show_item_sel != 0)
					{
						// item_setumei_tbl holds two lines per item at id * 2 and id * 2 + 1. The
						// second line goes through get_pname_chg before drawing.
						drawStringCenter(item_setumei_tbl[desc_item << 1], SCREEN_CTR_X, 538);
						drawStringCenter(get_pname_chg(item_setumei_tbl[(desc_item << 1) + 1]), SCREEN_CTR_X, 580);
						// Bit 1 of column 0 selects the weapon figure wep_str_tbl[id - 50], and
						// bit 2 the armour figure amr_def_tbl[id - 110]. These tables start at
						// those ids.
						if ((item_dat_tbl[desc_item][0] & 1) != 0)
						{
							draw_ptn(146, SCREEN_OFS_X + 768, 586);
							draw_kazu(wep_str_tbl[desc_item - 50], 1, SCREEN_OFS_X + 863, 586);
							draw_ptn(13, SCREEN_OFS_X + 863 - 48, 586);
						}
						else if ((item_dat_tbl[desc_item][0] & 2) != 0)
						{
							draw_ptn(147, SCREEN_OFS_X + 768, 586);
							draw_kazu(amr_def_tbl[desc_item - 110], 1, SCREEN_OFS_X + 863, 586);
							draw_ptn(13, SCREEN_OFS_X + 863 - 48, 586);
						}
						reset_clip();
					}
					// Tabs are hidden while swapping. The current tab gets frame 4 when focus is
					// on the tabs (show_item_sel 0) and frame 8 when focus is in the list. Other
					// tabs get frame 2.
					if (item_chg_flg == 0)
					{
						for (int i = 0; i < 3; i++)
						{
							int txt_style = 1;
							if (i == selGrp)
							{
								reset_clip();
								if (show_item_sel == 0)
								{
									icon_draw(tab_icons[i], (SCREEN_WIDTH - 854) / 2 + 172 + i * 200, 80, 4, 85);
									set_act_col();
									txt_style |= 4;
								}
								else
								{
									icon_draw(tab_icons[i], (SCREEN_WIDTH - 854) / 2 + 172 + i * 200, 80, 8, 85);
									setColor(16777215);
								}
							}
							else
							{
								icon_draw(tab_icons[i], (SCREEN_WIDTH - 854) / 2 + 172 + i * 200, 80, 2, 85);
								setColor(16777215);
							}
						}
					}
					// Swap mode shows a prompt whose suffix depends on whether item_chg_flg is 1.
					// mnuFlg bit 0x100 hides it while the sort dialog is up.
					if (item_chg_flg != 0 && (mnuFlg & 0x100) == 0)
					{
						string text = "先";
						if (item_chg_flg == 1)
						{
							text = "元";
						}
						setColor(16777215);
						drawString_sub("入れ替え" + text + "を選んでください", SCREEN_OFS_X + 142, 95, 0);
						ac_bar(SCREEN_OFS_X + 103, 140, 752);
						drawString_sub("AUTO\u3000自動で整頓", SCREEN_OFS_X + 480, 154, 1);
					}
					ac_bar(SCREEN_OFS_X + 103, 520, 740);
					// Scroll bar for an 8-cell page in 2 columns, starting at itemIdxSta.
					draw_item_bar_sub(itemIdxSta, 8, have_item_list_max, 2);
				}
			}
			else if (selMnu == 3)
			{
				kakin_menu_draw();
			}
			else if (selMnu == 1)
			{
				// mnuFlg bits 0x100000 and 0x2000 suppress the skill page.
				if ((mnuFlg & 0x102000) == 0)
				{
					cock_bg(588);
					menu_top("スキル", 1);
					chr_skill_draw(0);
				}
			}
			else if (selMnu == 2)
			{
				// Equipment page. show_equ_sel 0 means focus is on the four slot rows, and nonzero
				// means focus is on the candidate list for slot selEqu.
				if ((mnuFlg & 0x8000) == 0)
				{
					int chr_no = scr_hensu[262 + show_chr];
					cock_bg(588);
					menu_top("装\u3000備", 1);
					if (show_equ_sel == 0)
					{
						for (int i = 0; i < 4; i++)
						{
							window_draw(SCREEN_OFS_X + 460, 212 + i * 81, 368, 60, 2);
						}
					}
					setColor(16777215);
					draw_ptn(658 + chr_no * 3, SCREEN_OFS_X + 87, 125);
					if (scr_flg[101] == 1 && chr_no == 0)
					{
						draw_ptn(670, SCREEN_OFS_X + 5 + 9 + face_wa_tbl[1][0], 32 + face_wa_tbl[1][1]);
					}
					ac_bar((SCREEN_WIDTH - 740) / 2, 520, 740);
					if ((mnuFlg & 0x80000) == 0 && show_equ_sel == 0)
					{
						window_draw(SCREEN_OFS_X + 460, 212 + 81 * selEqu, 368, 60, 4);
					}
					if (show_equ_sel == 0)
					{
						for (int i = 0; i < 4; i++)
						{
							int xs = SCREEN_CTR_X;
							int row_y = 212 + i * 81;
							reset_clip();
							setColor(16777215);
							int txt_style = 0;
							// Only the focused slot gets a description. It appears only when the
							// equipped id is 50 or more, and an empty slot shows a fixed line
							// instead.
							if (i == selEqu && show_equ_sel == 0)
							{
								if (scr_hensu[soubi_idx_tbl[selEqu] + chr_no] >= 0)
								{
									if (scr_hensu[soubi_idx_tbl[i] + chr_no] >= 50)
									{
										setColor(16777215);
										drawStringCenter(item_setumei_tbl[scr_hensu[soubi_idx_tbl[selEqu] + chr_no] << 1], SCREEN_CTR_X, 526);
										drawStringCenter(get_pname_chg(item_setumei_tbl[(scr_hensu[soubi_idx_tbl[selEqu] + chr_no] << 1) + 1]), SCREEN_CTR_X, 562);
										if ((item_dat_tbl[scr_hensu[soubi_idx_tbl[selEqu] + chr_no]][0] & 1) != 0)
										{
											draw_ptn(146, SCREEN_OFS_X + 768, 596);
											draw_kazu(wep_str_tbl[scr_hensu[soubi_idx_tbl[selEqu] + chr_no] - 50], 1, SCREEN_OFS_X + 863, 596);
											draw_ptn(13, SCREEN_OFS_X + 863 - 48, 596);
										}
										else if ((item_dat_tbl[scr_hensu[soubi_idx_tbl[selEqu] + chr_no]][0] & 2) != 0)
										{
											draw_ptn(147, SCREEN_OFS_X + 768, 596);
											draw_kazu(amr_def_tbl[scr_hensu[soubi_idx_tbl[selEqu] + chr_no] - 110], 1, SCREEN_OFS_X + 863, 596);
											draw_ptn(13, SCREEN_OFS_X + 863 - 48, 596);
										}
									}
								}
								else
								{
									drawStringCenter("何も装備されていません", SCREEN_CTR_X, 528);
								}
								reset_clip();
								if ((mnuFlg & 0x80000) == 0)
								{
									set_act_col();
								}
							}
							if (scr_hensu[soubi_idx_tbl[i] + chr_no] >= 0)
							{
								drawString_sub(item_nam_tbl[scr_hensu[soubi_idx_tbl[i] + chr_no]], xs + 56, row_y + 14, txt_style);
							}
							else
							{
								drawString_sub("未装備", xs + 56, row_y + 14, txt_style);
							}
						}
						draw_ptn_sub(318, SCREEN_OFS_X + 499, 227, 0, 30);
						draw_ptn_sub(324, SCREEN_OFS_X + 499, 308, 0, 30);
						draw_ptn_sub(326, SCREEN_OFS_X + 499, 389, 0, 30);
						draw_ptn_sub(326, SCREEN_OFS_X + 499, 470, 0, 30);
						setColor(16777215);
						float gameFontSize = Java.Graphics.GetGameFontSize();
						Java.Graphics.SetGameFontSize(22f);
						drawStringCenter("MAX:所持している最強の物と装備を入れ替える", SCREEN_CTR_X, 596);
						Java.Graphics.SetGameFontSize(gameFontSize);
					}
					window_draw(SCREEN_OFS_X + 170, 329, 238, 184, 1024);
					draw_ptn(146, SCREEN_OFS_X + 189, 339);
					draw_ptn(147, SCREEN_OFS_X + 189, 367);
					draw_ptn(148, SCREEN_OFS_X + 189, 395);
					draw_ptn(150, SCREEN_OFS_X + 189, 423);
					draw_ptn(149, SCREEN_OFS_X + 189, 451);
					draw_ptn(151, SCREEN_OFS_X + 189, 479);
					// The equipment totals include a fourth part (449 for attack, 453 for defence)
					// that the status page leaves out. Here the weapon bonus is added before the
					// 9999 clamp.
					int cur_atk = scr_hensu[303 + chr_no] + scr_hensu[343 + chr_no] + scr_hensu[425 + chr_no] + scr_hensu[449 + chr_no];
					if (scr_hensu[323 + chr_no] >= 50)
					{
						cur_atk += wep_atk_chg_chk(chr_no, scr_hensu[323 + chr_no]);
					}
					if (cur_atk > 9999)
					{
						cur_atk = 9999;
					}
					draw_kazu(cur_atk, 1, SCREEN_OFS_X + 277, 339);
					int cur_def = scr_hensu[311 + chr_no] + scr_hensu[347 + chr_no] + scr_hensu[429 + chr_no] + scr_hensu[453 + chr_no];
					if (scr_hensu[327 + chr_no] >= 110)
					{
						cur_def += amr_def_tbl[scr_hensu[327 + chr_no] - 110];
					}
					if (cur_def > 9999)
					{
						cur_def = 9999;
					}
					draw_kazu(cur_def, 1, SCREEN_OFS_X + 277, 367);
					int num11 = scr_hensu[303 + chr_no] + scr_hensu[343 + chr_no] + scr_hensu[425 + chr_no];
					draw_kazu(num11, 1, SCREEN_OFS_X + 277, 395);
					int num29 = scr_hensu[315 + chr_no] + scr_hensu[355 + chr_no] + scr_hensu[437 + chr_no];
					draw_kazu(num29, 1, SCREEN_OFS_X + 277, 423);
					int num10 = scr_hensu[311 + chr_no] + scr_hensu[347 + chr_no] + scr_hensu[429 + chr_no];
					draw_kazu(num10, 1, SCREEN_OFS_X + 277, 451);
					int num30 = scr_hensu[319 + chr_no] + scr_hensu[351 + chr_no] + scr_hensu[433 + chr_no];
					draw_kazu(num30, 1, SCREEN_OFS_X + 277, 479);
					// Preview works by really equipping the highlighted candidate through
					// item_soubi(..., -2), reading the new totals, and then putting the old item
					// back. The slot's previous id and the values at 287 and 295 are saved first.
					// All stat reads must stay between the two item_soubi calls, or the
					// differences would be taken against the wrong equipment.
					if (show_equ_sel != 0)
					{
						int rh = scr_hensu[soubi_idx_tbl[selEqu] + chr_no];
						short saved_hp = scr_hensu[287 + chr_no];
						short rt = scr_hensu[295 + chr_no];
						item_soubi(selEqu, have_item_list[itemIdx], scr_hensu[262 + show_chr], -2);
						int new_val = scr_hensu[303 + chr_no] + scr_hensu[343 + chr_no] + scr_hensu[425 + chr_no] + scr_hensu[449 + chr_no];
						if (scr_hensu[323 + chr_no] >= 50)
						{
							new_val += wep_atk_chg_chk(chr_no, scr_hensu[323 + chr_no]);
						}
						if (new_val > 9999)
						{
							new_val = 9999;
						}
						int diff_col = 0;
						if (new_val < cur_atk)
						{
							diff_col = 1;
						}
						else if (new_val > cur_atk)
						{
							diff_col = 2;
						}
						// The difference is drawn with colour 1 when lower and 2 when higher.
						// Example: 120 before and 135 after shows 15 in colour 2.
						kakko_num_draw(new_val - cur_atk, SCREEN_OFS_X + 381, 339, 4, diff_col);
						new_val = scr_hensu[311 + chr_no] + scr_hensu[347 + chr_no] + scr_hensu[429 + chr_no] + scr_hensu[453 + chr_no];
						if (scr_hensu[327 + chr_no] >= 110)
						{
							new_val += amr_def_tbl[scr_hensu[327 + chr_no] - 110];
						}
						if (new_val > 9999)
						{
							new_val = 9999;
						}
						diff_col = 0;
						if (new_val < cur_def)
						{
							diff_col = 1;
						}
						else if (new_val > cur_def)
						{
							diff_col = 2;
						}
						kakko_num_draw(new_val - cur_def, SCREEN_OFS_X + 381, 367, 4, diff_col);
						new_val = scr_hensu[303 + chr_no] + scr_hensu[343 + chr_no] + scr_hensu[425 + chr_no];
						diff_col = 0;
						if (new_val < num11)
						{
							diff_col = 1;
						}
						else if (new_val > num11)
						{
							diff_col = 2;
						}
						kakko_num_draw(new_val - num11, SCREEN_OFS_X + 381, 395, 4, diff_col);
						new_val = scr_hensu[315 + chr_no] + scr_hensu[355 + chr_no] + scr_hensu[437 + chr_no];
						diff_col = 0;
						if (new_val < num29)
						{
							diff_col = 1;
						}
						else if (new_val > num29)
						{
							diff_col = 2;
						}
						kakko_num_draw(new_val - num29, SCREEN_OFS_X + 381, 423, 4, diff_col);
						new_val = scr_hensu[311 + chr_no] + scr_hensu[347 + chr_no] + scr_hensu[429 + chr_no];
						diff_col = 0;
						if (new_val < num10)
						{
							diff_col = 1;
						}
						else if (new_val > num10)
						{
							diff_col = 2;
						}
						kakko_num_draw(new_val - num10, SCREEN_OFS_X + 381, 451, 4, diff_col);
						new_val = scr_hensu[319 + chr_no] + scr_hensu[351 + chr_no] + scr_hensu[433 + chr_no];
						diff_col = 0;
						if (new_val < num30)
						{
							diff_col = 1;
						}
						else if (new_val > num30)
						{
							diff_col = 2;
						}
						kakko_num_draw(new_val - num30, SCREEN_OFS_X + 381, 479, 4, diff_col);
						// An empty slot is restored by equipping 9999, the same id the candidate
						// list uses for its unequip entry. soubi_list_set then rebuilds the list
						// for the slot.
						if (rh >= 0)
						{
							item_soubi(selEqu, rh, scr_hensu[262 + show_chr], -2);
						}
						else
						{
							item_soubi(selEqu, 9999, scr_hensu[262 + show_chr], -2);
						}
						soubi_list_set(scr_hensu[262 + show_chr], selEqu);
						// The saved values are written back last so they replace whatever the
						// equip round trip left. They are then clamped to the maxima recomputed
						// after the restore.
						scr_hensu[287 + chr_no] = saved_hp;
						scr_hensu[295 + chr_no] = rt;
						if (scr_hensu[287 + chr_no] > scr_hensu[291 + chr_no] + scr_hensu[335 + chr_no] + scr_hensu[274 + chr_no])
						{
							scr_hensu[287 + chr_no] = (short)(scr_hensu[291 + chr_no] + scr_hensu[335 + chr_no] + scr_hensu[274 + chr_no]);
						}
						if (scr_hensu[295 + chr_no] > scr_hensu[299 + chr_no] + scr_hensu[339 + chr_no] + scr_hensu[278 + chr_no])
						{
							scr_hensu[295 + chr_no] = (short)(scr_hensu[299 + chr_no] + scr_hensu[339 + chr_no] + scr_hensu[278 + chr_no]);
						}
					}
					// cur_power is the current item's figure for the weapon slot (0) or the armour
					// slot (1), and stays 0 for other slots or ids below 50.
					int list_idx = itemIdxSta;
					int cur_power = 0;
					if (scr_hensu[soubi_idx_tbl[selEqu] + chr_no] >= 50)
					{
						if (selEqu == 0)
						{
							cur_power = wep_atk_chg_chk(chr_no, scr_hensu[soubi_idx_tbl[selEqu] + chr_no]);
						}
						else if (selEqu == 1)
						{
							cur_power = amr_def_tbl[scr_hensu[soubi_idx_tbl[selEqu] + chr_no] - 110];
						}
					}
					if (show_equ_sel != 0)
					{
						// The candidate list is a single column of 4 cells, 5 while scrolling, so
						// its scroll steps move by one entry instead of two.
						int cell_cnt = 4;
						int y = 0;
						if (sbar_list_ofs_cnt % 3 > 0)
						{
							cell_cnt = 5;
							if (sbar_vec > 0 && list_idx >= 1)
							{
								list_idx--;
							}
							if (sbar_vec < 0)
							{
								y = -81;
							}
						}
						else if (sbar_list_ofs_y != 0)
						{
							y = sbar_list_ofs_y;
							cell_cnt = 5;
							if (sbar_list_ofs_y > 0 && list_idx >= 1)
							{
								list_idx--;
								y -= 81;
							}
						}
						for (int i = 0; i < cell_cnt; i++, list_idx++)
						{
							int cell_x = SCREEN_OFS_X + 420;
							int cell_y = 211 + i * 81 + 81 * sbar_list_ofs_cnt * sbar_vec * -1 / 3 + y;
							window_draw(cell_x, cell_y, 418, 60, 2);
							if (list_idx >= have_item_list_max)
							{
								continue;
							}
							reset_clip();
							setColor(16777215);
							int txt_style = 0;
							if (list_idx == itemIdx && show_equ_sel != 0)
							{
								if ((mnuFlg & 0x80000) == 0)
								{
									if (show_equ_sel == 1)
									{
										window_draw(cell_x, cell_y, 418, 60, 4);
									}
								}
								else
								{
									window_draw(cell_x, cell_y, 418, 60, 8);
								}
								set_act_col();
								txt_style |= 4;
							}
							// Entry 9999 is the unequip choice. It shows only a label, with no
							// icon or counts.
							if (have_item_list[list_idx] == 9999)
							{
								reset_clip();
								float gameFontSize = Java.Graphics.GetGameFontSize();
								Java.Graphics.SetGameFontSize(26f);
								drawString_sub("装備解除", cell_x + 14, cell_y + 15, txt_style);
								Java.Graphics.SetGameFontSize(gameFontSize);
								continue;
							}
							int[] array = new int[4] { 318, 324, 326, 326 };
							draw_ptn_sub(array[selEqu], cell_x + 14, cell_y + 15 + 2, 0, 30);
							reset_clip();
							float saved_font_size = Java.Graphics.GetGameFontSize();
							Java.Graphics.SetGameFontSize(26f);
							drawString_sub(item_nam_tbl[have_item_list[list_idx]], cell_x + 46, cell_y + 15, txt_style);
							Java.Graphics.SetGameFontSize(saved_font_size);
							draw_kazu_img(get_have_item_num(have_item_list[list_idx], 0), 1, cell_x + 391 - 20, cell_y + 16, 4, 1);
							draw_ptn(111, cell_x + 391 - 20 - 38, cell_y + 16);
							draw_kazu_img(get_have_item_num(have_item_list[list_idx], 1), 1, cell_x + 391 - 20 - 57, cell_y + 16, 4, 1);
							// Slots 2 and 3 get no power comparison.
							if (selEqu >= 2)
							{
								continue;
							}
							int cand_power = 0;
							if (selEqu == 0)
							{
								cand_power = wep_atk_chg_chk(chr_no, have_item_list[list_idx]);
							}
							if (selEqu == 1)
							{
								cand_power = amr_def_tbl[have_item_list[list_idx] - 110];
							}
							int diff_col = 0;
							if (cand_power > cur_power)
							{
								diff_col = 2;
							}
							else if (cand_power < cur_power)
							{
								diff_col = 1;
							}
						}
						draw_ptn_sub(315, SCREEN_OFS_X + 50, 15, 0, 100, 170);
						ac_bar(SCREEN_OFS_X + 103, 200, 740);
						draw_ptn_sub(315, SCREEN_OFS_X + 50, 480, 0, 100, 125);
						ac_bar((SCREEN_WIDTH - 740) / 2, 520, 740);
						setColor(16777215);
						// The description follows the highlighted candidate. The unequip entry
						// shows a fixed line, and ids below 50 show text without a figure.
						if (have_item_list[itemIdx] != 9999)
						{
							drawStringCenter(item_setumei_tbl[have_item_list[itemIdx] << 1], SCREEN_CTR_X, 526);
							drawStringCenter(get_pname_chg(item_setumei_tbl[(have_item_list[itemIdx] << 1) + 1]), SCREEN_CTR_X, 562);
							if (have_item_list[itemIdx] >= 50)
							{
								if (selEqu == 0)
								{
									draw_ptn(146, SCREEN_OFS_X + 768, 596);
									draw_kazu(wep_str_tbl[have_item_list[itemIdx] - 50], 1, SCREEN_OFS_X + 863, 596);
									draw_ptn(13, SCREEN_OFS_X + 863 - 48, 596);
								}
								else if (selEqu == 1)
								{
									draw_ptn(147, SCREEN_OFS_X + 768, 596);
									draw_kazu(amr_def_tbl[have_item_list[itemIdx] - 110], 1, SCREEN_OFS_X + 863, 596);
									draw_ptn(13, SCREEN_OFS_X + 863 - 48, 596);
								}
							}
						}
						else
						{
							drawStringCenter("装備を外します", SCREEN_CTR_X, 528);
						}
						reset_clip();
						draw_item_bar_sub(itemIdxSta, 4, have_item_list_max, 1);
					}
					chr_select_icon(chr_no);
				}
			}
			else if (selMnu == 5)
			{
				// Formation page: a grid of player_max rows and two columns. Frame 8 marks the
				// character already picked (selCurPos 0 or more) and frame 4 marks the cursor.
				// Each character is drawn in the column stored at scr_hensu[479 + chr_no].
				cock_bg(588);
				menu_top("隊\u3000列", 1);
				setColor(65535);
				drawString("●FRONT", SCREEN_OFS_X + 176, 212);
				setColor(16777215);
				drawString("\u3000与えるﾀﾞﾒｰｼﾞ↑", SCREEN_OFS_X + 208, 254);
				drawString("\u3000受けるﾀﾞﾒｰｼﾞ↑", SCREEN_OFS_X + 208, 296);
				setColor(65535);
				drawString("●BACK", SCREEN_OFS_X + 176, 338);
				setColor(16777215);
				drawString("\u3000与えるﾀﾞﾒｰｼﾞ↓", SCREEN_OFS_X + 208, 380);
				drawString("\u3000受けるﾀﾞﾒｰｼﾞ↓", SCREEN_OFS_X + 208, 422);
				drawStringCenter("遠距離武器･ｽｷﾙは", SCREEN_OFS_X + 330, 486);
				drawStringCenter("影響なし", SCREEN_OFS_X + 330, 528);
				setColor(16777215);
				if (selCurPos < 0)
				{
					drawString_sub("移動するキャラを選んで下さい", SCREEN_CTR_X, 80, 1);
				}
				else
				{
					drawString_sub("移動先を選んで下さい", SCREEN_CTR_X, 80, 1);
				}
				ac_bar(SCREEN_OFS_X + 162, 120, 627);
				for (int i = 0; i < player_max; i++)
				{
					for (int j = 0; j < 2; j++)
					{
						icon_draw(-1, SCREEN_OFS_X + 524 + j * 142, 140 + i * 118, 2, 70);
					}
				}
				if (selCurPos >= 0)
				{
					icon_draw(-1, SCREEN_OFS_X + 524 + selCurSubPos * 142, 140 + selCurPos * 118, 8, 70);
				}
				icon_draw(-1, SCREEN_OFS_X + 524 + selSubPos * 142, 140 + selPos * 118, 4, 70);
				for (int i = 0; i < player_max; i++)
				{
					int chr_no = scr_hensu[262 + i];
					int spr_x = scr_hensu[479 + chr_no];
					int spr_y = i;
					spr_x = SCREEN_OFS_X + 572 + spr_x * 142;
					spr_y = 218 + spr_y * 118;
					int ptn_no = btl_ptn_start[chr_no];
					if (i == selPos)
					{
						// The row under the cursor animates. Since % binds tighter than >>, the
						// frame is entry (sysTim % n >> 1) + 1, with n =
						// idling_ptn_tbl[chr_no][0], and each entry lasts two ticks. Example: n 8
						// and sysTim 13 gives 5 >> 1 = 2, so entry 3.
						ptn_no = btl_ptn_start[chr_no] + idling_ptn_tbl[chr_no][(sysTim % idling_ptn_tbl[chr_no][0] >> 1) + 1];
						nor_3d_init(1);
						act_cha_light();
					}
					// ptn_senter_point stores an x,y anchor pair per pattern, counted from pattern
					// 475. (ptn_no - 475) << 1 is its x index. Example: pattern 480 uses indices
					// 10 and 11.
					draw_ptn_sub(ptn_no, spr_x - ptn_senter_point[ptn_no - 475 << 1], spr_y - ptn_senter_point[(ptn_no - 475 << 1) + 1], 0, 100);
					// Flushing and resetting the 3D modes after every sprite keeps the highlight
					// lighting of the cursor row off the other characters.
					i3d_flush();
					gb_3d_init(1);
					nor_3d_init(0);
				}
				reset_clip();
				setColor(65535);
				setHutiColor(4027283);
				draw_ptn(256, SCREEN_OFS_X + 532, 594);
				draw_ptn(255, SCREEN_OFS_X + 682, 594);
			}
			else if (selMnu == 6)
			{
				// Quest list with two tabs of 46 entries each. quest_narabi_tbl[position +
				// show_quest * 46] gives the quest number, and scr_flg[400 + quest] holds its
				// state. State 0 hides the name and shows a not-taken line. States 1 and 2 and
				// other values get different status labels and colours.
				int[] quest_tab_icons = new int[2] { 15, 16 };
				cock_bg(588);
				menu_top("リスト", 0);
				// The size read here is restored after every temporary 24 or 48 point change in
				// this page.
				float gameFontSize = Java.Graphics.GetGameFontSize();
				int cell_cnt = 6;
				int y = 0;
				int list_idx = itemIdxSta;
				if (sbar_list_ofs_cnt % 3 > 0)
				{
					cell_cnt = 8;
					if (sbar_vec > 0 && list_idx >= 2)
					{
						list_idx -= 2;
					}
					if (sbar_vec < 0)
					{
						y = -81;
					}
				}
				else if (sbar_list_ofs_y != 0)
				{
					y = sbar_list_ofs_y;
					cell_cnt = 8;
					if (sbar_list_ofs_y > 0 && list_idx >= 2)
					{
						list_idx -= 2;
						y -= 81;
					}
				}
				int quest_no = 0;
				for (int i = 0; i < cell_cnt; i++, list_idx++)
				{
					int cell_x = SCREEN_OFS_X + 106 + i % 2 * 380;
					int cell_y = 217 + i / 2 * 81 + 81 * sbar_list_ofs_cnt * sbar_vec * -1 / 3 + y;
					window_draw(cell_x, cell_y, 368, 60, 2);
					if (list_idx >= have_item_list_max)
					{
						continue;
					}
					int txt_style = 0;
					setColor(16777215);
					if (list_idx == itemIdx && show_quest_sel != 0)
					{
						window_draw(cell_x, cell_y, 368, 60, 4);
						set_act_col();
						txt_style |= 4;
					}
					if (show_quest == 0)
					{
						draw_ptn(265, cell_x + 12, cell_y + 15);
					}
					else
					{
						draw_ptn(266, cell_x + 12, cell_y + 15);
					}
					draw_kazu_img(list_idx + 1, 2, cell_x + 86, cell_y + 15, 4, 1);
					quest_no = quest_narabi_tbl[list_idx + show_quest * 46];
					if (scr_flg[400 + quest_no] == 0)
					{
						Java.Graphics.SetGameFontSize(24f);
						drawString_sub("？？？？？？？？？？", cell_x + 111, cell_y + 18, txt_style);
						if (list_idx == itemIdx && show_quest_sel != 0)
						{
							setColor(16777215);
							drawString("まだ受注していないクエストです｡", SCREEN_OFS_X + 154, 474);
						}
						Java.Graphics.SetGameFontSize(gameFontSize);
					}
					else
					{
						Java.Graphics.SetGameFontSize(24f);
						drawString_sub(get_pname_chg(quest_name_tbl[quest_no]), cell_x + 111, cell_y + 18, txt_style);
						Java.Graphics.SetGameFontSize(gameFontSize);
						if (list_idx == itemIdx && show_quest_sel != 0)
						{
							Java.Graphics.SetGameFontSize(24f);
							for (int j = 0; j < 5; j++)
							{
								setColor(16777215);
								drawString(get_pname_chg(quest_setumei_tbl[quest_no][j]), SCREEN_OFS_X + 154, 474 + j * 28);
							}
							Java.Graphics.SetGameFontSize(48f);
							if (scr_flg[400 + quest_no] == 1)
							{
								setColor(8126286);
								drawString("進行中", SCREEN_OFS_X + 682, 560);
							}
							else if (scr_flg[400 + quest_no] == 2)
							{
								setColor(16777215);
								drawString("解決済", SCREEN_OFS_X + 682, 560);
							}
							else
							{
								setColor(65535);
								drawString("再受可", SCREEN_OFS_X + 682, 560);
							}
							Java.Graphics.SetGameFontSize(gameFontSize);
						}
						quest_no++;
					}
				}
				draw_ptn_sub(315, SCREEN_OFS_X + 50, 15, 0, 100, 170);
				ac_bar(SCREEN_OFS_X + 103, 200, 752);
				draw_ptn_sub(315, SCREEN_OFS_X + 50, 390, 0, 100, 201);
				ac_bar(SCREEN_OFS_X + 103, 460, 752);
				// The description is drawn again from itemIdx after the loop, so it appears even
				// when the highlighted cell is outside the drawn cells. With itemIdx -1 the check
				// uses the quest_no left by the loop.
				if (itemIdx != -1)
				{
					quest_no = quest_narabi_tbl[itemIdx + show_quest * 46];
				}
				if (scr_flg[400 + quest_no] == 0)
				{
					Java.Graphics.SetGameFontSize(24f);
					if (itemIdx != -1 && show_quest_sel != 0)
					{
						setColor(16777215);
						drawString("まだ受注していないクエストです｡", SCREEN_OFS_X + 154, 474);
					}
					Java.Graphics.SetGameFontSize(gameFontSize);
				}
				else if (scr_flg[400 + quest_no] != 0 && itemIdx != -1 && show_quest_sel != 0)
				{
					Java.Graphics.SetGameFontSize(24f);
					for (int i = 0; i < 5; i++)
					{
						setColor(16777215);
						drawString(get_pname_chg(quest_setumei_tbl[quest_no][i]), SCREEN_OFS_X + 154, 474 + i * 28);
					}
					Java.Graphics.SetGameFontSize(48f);
					if (scr_flg[400 + quest_no] == 1)
					{
						setColor(8126286);
						drawString("進行中", SCREEN_OFS_X + 682, 560);
					}
					else if (scr_flg[400 + quest_no] == 2)
					{
						setColor(16777215);
						drawString("解決済", SCREEN_OFS_X + 682, 560);
					}
					else
					{
						setColor(65535);
						drawString("再受可", SCREEN_OFS_X + 682, 560);
					}
					Java.Graphics.SetGameFontSize(gameFontSize);
				}
				for (int i = 0; i < 2; i++)
				{
					int txt_style = 1;
					if (i == selGrp)
					{
						reset_clip();
						if (show_quest_sel == 0)
						{
							icon_draw(quest_tab_icons[i], SCREEN_OFS_X + 320 + i * 202, 85, 4, 80);
							set_act_col();
							txt_style |= 4;
						}
						else
						{
							icon_draw(quest_tab_icons[i], SCREEN_OFS_X + 320 + i * 202, 85, 8, 80);
							setColor(16777215);
						}
					}
					else
					{
						icon_draw(quest_tab_icons[i], SCREEN_OFS_X + 320 + i * 202, 85, 2, 80);
						setColor(16777215);
					}
				}
				megami_chk();
				if (have_item_list_max == 0)
				{
					setColor(16777215);
					drawStringCenter("受注しているクエストがありません", SCREEN_CTR_X, 474);
				}
				// Scroll bar for a 6-cell page in 2 columns. The empty-list line appears when
				// have_item_list_max is 0.
				draw_item_bar_sub(itemIdxSta, 6, have_item_list_max, 2);
			}
			else if (selMnu == 9)
			{
				// The records page pairs each label with a value. sint_get reads from positions
				// 595, 597, 599, 601, 472 and 468, while 631 and 471 are read directly as single
				// entries.
				cock_bg(588);
				menu_top("成\u3000績", 0);
				setColor(16777215);
				drawString_sub("今までの成績一覧", SCREEN_OFS_X + 480, 125, 1);
				ac_bar(SCREEN_OFS_X + 166, 162, 626);
				setColor(16777215);
				float gameFontSize = Java.Graphics.GetGameFontSize();
				Java.Graphics.SetGameFontSize(28f);
				drawStringRight("移動歩数", SCREEN_OFS_X + 214 + 256, 204);
				drawString("歩", SCREEN_OFS_X + 714, 204);
				drawStringRight("討伐体数", SCREEN_OFS_X + 214 + 256, 248);
				drawString("体", SCREEN_OFS_X + 714, 248);
				drawStringRight("スキル使用回数", SCREEN_OFS_X + 214 + 256, 292);
				drawString("回", SCREEN_OFS_X + 714, 292);
				drawStringRight("最大継続ＨＩＴ数", SCREEN_OFS_X + 214 + 256, 336);
				drawString("回", SCREEN_OFS_X + 714, 336);
				drawStringRight("最大オーバーキル回数", SCREEN_OFS_X + 214 + 256, 380);
				drawString("回", SCREEN_OFS_X + 714, 380);
				drawStringRight("最大与ダメージ値", SCREEN_OFS_X + 214 + 256, 424);
				drawStringRight("最大被ダメージ値", SCREEN_OFS_X + 214 + 256, 468);
				drawStringRight("消費金額", SCREEN_OFS_X + 214 + 256, 512);
				draw_ptn(154, SCREEN_OFS_X + 714, 512);
				Java.Graphics.SetGameFontSize(gameFontSize);
				draw_kazu_img(sint_get(scr_hensu, 595), 1, SCREEN_OFS_X + 690, 206, 4, 1);
				draw_kazu_img(sint_get(scr_hensu, 597), 1, SCREEN_OFS_X + 690, 250, 4, 1);
				draw_kazu_img(sint_get(scr_hensu, 599), 1, SCREEN_OFS_X + 690, 294, 4, 1);
				draw_kazu_img(scr_hensu[631], 1, SCREEN_OFS_X + 690, 338, 4, 1);
				draw_kazu_img(scr_hensu[471], 1, SCREEN_OFS_X + 690, 382, 4, 1);
				draw_kazu_img(sint_get(scr_hensu, 601), 1, SCREEN_OFS_X + 690, 426, 4, 1);
				draw_kazu_img(sint_get(scr_hensu, 472), 1, SCREEN_OFS_X + 690, 470, 4, 1);
				draw_kazu_img(sint_get(scr_hensu, 468), 1, SCREEN_OFS_X + 690, 514, 4, 1);
			}
			// After any page, bit 0x20 is removed from flg and the page is reported as 0x10.
			num |= 0x10;
			flg &= -33;
		}
		if ((flg & 0x40) != 0)
		{
			num |= 0x40;
		}
		// Target selection covers both skills (0x2000) and items (0x80). When item_use_mode is 6
		// or 2, party_stat_draw gets STATUS_KCHECK_NOCHECK in place of the selUse row.
		if ((flg & 0x2080) != 0)
		{
			cock_bg(588);
			ac_bar(SCREEN_OFS_X + 103, 154, 752);
			int act_row;
			if (item_use_mode == 6 || item_use_mode == 2)
			{
				act_row = STATUS_KCHECK_NOCHECK;
			}
			else
			{
				act_row = selUse;
			}
			party_stat_draw(2, act_row, -1);
			reset_clip();
			setColor(16777215);
			drawString("誰に？", SCREEN_OFS_X + 148, 82);
			if ((flg & 0x2000) != 0)
			{
				setColor(16777215);
				// The skill header shows its name, its cost skill_data_tbl[id][0] and the first
				// description line.
				drawString_sub(skill_name_tbl[have_item_list[itemIdx]], SCREEN_OFS_X + 482, 82, 0);
				draw_ptn(145, SCREEN_OFS_X + 793 - 20 - 22, 85);
				draw_kazu_img(skill_data_tbl[have_item_list[itemIdx]][0], 1, SCREEN_OFS_X + 793 + 36, 84, 4, 1);
				reset_clip();
				drawString_sub(skill_setumei_tbl[have_item_list[itemIdx] << 1], SCREEN_OFS_X + 484, 119, 1);
			}
			else
			{
				setColor(16777215);
				drawString_sub("MAX:使用可能な限度まで使う", SCREEN_OFS_X + 480, 580, 1);
				// The item shown is use_item_num while mnuFlg bit 0x80 is set, otherwise the
				// highlighted list entry. Its count uses the same scr_flg split at id 190 as the
				// item page.
				int item_no = (((mnuFlg & 0x80) != 0) ? use_item_num : have_item_list[itemIdx]);
				setColor(16777215);
				drawString_sub(item_nam_tbl[item_no], SCREEN_OFS_X + 482, 82, 0);
				drawString_sub(item_setumei_tbl[item_no << 1], SCREEN_OFS_X + 484, 119, 1);
				if (item_no < 190)
				{
					draw_kazu_img(scr_flg[560 + item_no], 1, SCREEN_OFS_X + 793, 84, 4, 1);
				}
				else
				{
					draw_kazu_img(scr_flg[500 + item_no - 190], 1, SCREEN_OFS_X + 793, 84, 4, 1);
				}
			}
			num |= 0x2080;
		}
		if ((flg & 0x100000) != 0)
		{
			world_map_show();
			num |= 0x100000;
		}
		// Dialogs for the best-equipment action. selAsk 1 asks whether it applies to the shown
		// character or the whole party, and selAsk 2 reports the result, worded by selOdr.
		if ((flg & 0x80000) != 0)
		{
			if (selAsk == 1)
			{
				draw_yes_no_dlg_sub("誰の装備を最強にしますか?", string.Empty, 0, selOdr, ply_name_tbl[scr_hensu[262 + show_chr]], "全\u3000員");
			}
			else if (selAsk == 2)
			{
				if (selOdr == 1)
				{
					draw_dlg("全員の装備を最強にしました");
				}
				else
				{
					draw_dlg("装備を最強にしました");
				}
			}
			num |= 0x80000;
		}
		if ((flg & 0x100) != 0)
		{
			// For the sort dialog, selOdr 2 is the finished state; any other value draws the
			// yes/no question with selOdr as the cursor.
			if (selOdr == 2)
			{
				draw_dlg("整頓しました");
			}
			else
			{
				draw_yes_no_dlg("自動で整頓しますか?", selOdr);
			}
			num |= 0x100;
		}
		// The third message step puts the speaker name above every layer drawn so far.
		if ((flg & 0x400) != 0)
		{
			reset_clip();
			scr_name_draw();
			num |= 0x400;
		}
		// Battle results. This runs every frame and advances its own counters, so the animations
		// progress one step per call.
		if ((flg & 0x800) != 0)
		{
			float gameFontSize = Java.Graphics.GetGameFontSize();
			cock_bg(588);
			window_draw(SCREEN_OFS_X + 148, 3, 198, 48, 2);
			window_draw(SCREEN_OFS_X + 353, 3, 458, 48, 2);
			reset_clip();
			setColor(16777215);
			setHutiColor(0);
			drawString_sub("戦闘結果", SCREEN_OFS_X + 246, 9, 1);
			drawString("獲得", SCREEN_OFS_X + 148, 88);
			drawString("獲得金額", SCREEN_OFS_X + 482, 88);
			draw_ptn(152, SCREEN_OFS_X + 222, 95);
			draw_kazu_img(btl_get_exp, 1, SCREEN_OFS_X + 427, 90, 4, 1);
			draw_kazu_img(btl_get_gold, 1, SCREEN_OFS_X + 740, 90, 4, 1);
			draw_ptn(154, SCREEN_OFS_X + 767, 90);
			draw_ptn(238, SCREEN_OFS_X + 222, 130);
			kakko_num_draw(btl_get_exp_bonus, SCREEN_OFS_X + 446, 130, 7, 0);
			draw_ptn(238, SCREEN_OFS_X + 535, 130);
			kakko_num_draw(btl_get_gold_bonus, SCREEN_OFS_X + 758, 130, 7, 0);
			ac_bar(SCREEN_OFS_X + 103, 160, 752);
			// player_max is refreshed from player_num_get on each call before the per-character
			// rows are laid out.
			player_max = (byte)player_num_get();
			for (int i = 0; i < player_max; i++)
			{
				window_draw(SCREEN_OFS_X + 147, 174 + i * 104, 658, 91, 2048);
			}
			party_stat_draw(4, -1, -1);
			reset_clip();
			draw_ptn(239, SCREEN_OFS_X + 561, 13);
			draw_kazu_img(skl_combo_draw_num_max, 1, SCREEN_OFS_X + 750, 13, 4, 1);
			reset_clip();
			// The battle values btl_chr_hp and btl_chr_sp are copied back into scr_hensu 287 and
			// 295 every frame, so the result rows and the skill check below see the values from
			// the end of battle.
			for (int i = 0; i < btl_ply_max; i++)
			{
				int chr_no = scr_hensu[262 + i];
				scr_hensu[287 + chr_no] = (short)btl_chr_hp[i];
				scr_hensu[295 + chr_no] = (short)btl_chr_sp[i];
			}
			for (int i = 0; i < player_max; i++)
			{
				int chr_no = scr_hensu[262 + i];
				if ((result_phase & 1) != 0)
				{
					// Once a level-up has been applied, lvup_ani2 keeps a still banner with the
					// new level shown (stored level + 1).
					if (lvup_ani2[3][i] == 1)
					{
						window_draw(SCREEN_OFS_X + 160, 190 + i * 104, 630, 56, 64);
						setHutiColor(16711680);
						setColor(16773632);
						Java.Graphics.SetGameFontSize(36f);
						drawString_sub("LVが" + (scr_hensu[282 + chr_no] + 1) + "にUP", SCREEN_OFS_X + 476, 200 + i * 104, 5);
						Java.Graphics.SetGameFontSize(gameFontSize);
					}
					// lvup_cnt holds the pending level-ups. The banner slides in with offset 800 *
					// (4 - f) / 4, so f 0, 2 and 4 give 800, 400 and 0, and it shows stored level
					// + 2, the level being reached. Frames 0 to 4 are drawn. When the counter
					// passes 4 the stored level rises, lvup_dat_set runs and the next pending
					// level starts, so each level takes five frames.
					if (lvup_cnt[3][i] > 0)
					{
						int slide_frame = lvup_ani[3][i];
						if (slide_frame > 4)
						{
							slide_frame = 4;
						}
						window_draw(SCREEN_OFS_X + 160 + 800 * (4 - slide_frame) / 4, 190 + i * 104, 630, 56, 64);
						setHutiColor(16711680);
						setColor(16773632);
						Java.Graphics.SetGameFontSize(36f);
						drawString_sub("LVが" + (scr_hensu[282 + chr_no] + 2) + "にUP", SCREEN_OFS_X + 476 + 800 * (4 - slide_frame) / 4, 200 + i * 104, 5);
						Java.Graphics.SetGameFontSize(gameFontSize);
						lvup_ani[3][i]++;
						if (lvup_ani[3][i] > 4)
						{
							lvup_cnt[3][i]--;
							lvup_ani[3][i] = 0;
							scr_hensu[282 + chr_no]++;
							lvup_dat_set(chr_no, 1);
							lvup_ani2[3][i] = 1;
						}
					}
				}
				reset_clip();
			}
			if ((result_phase & 4) != 0)
			{
				for (int i = 0; i < player_max; i++)
				{
					int chr_no = scr_hensu[262 + i];
					// Characters with 0 or less at 287, or whose get_skill_tbl_idx has reached
					// now_get_skill_max, are skipped.
					if (scr_hensu[287 + chr_no] <= 0 || get_skill_tbl_idx[i] >= now_get_skill_max(i))
					{
						continue;
					}
					// btl_get_skill holds 1-based skill ids with -1 for none, hence the - 1 when
					// indexing skill_name_tbl. While the next skill slides in, the previous one
					// stays as a still banner once lvup_ani2[1] is set.
					if (btl_get_skill[i][get_skill_tbl_idx[i]] != -1)
					{
						int slide_frame = lvup_ani[0][i];
						if (slide_frame > 4)
						{
							slide_frame = 4;
						}
						if (lvup_ani2[1][i] == 1 && get_skill_tbl_idx[i] > 0)
						{
							window_draw(SCREEN_OFS_X + 160, 190 + i * 104, 630, 56, 64);
							setHutiColor(16711680);
							setColor(16773632);
							Java.Graphics.SetGameFontSize(36f);
							drawString_sub(skill_name_tbl[btl_get_skill[i][get_skill_tbl_idx[i] - 1] - 1] + "を習得！", SCREEN_OFS_X + 476, 200 + i * 104, 5);
							Java.Graphics.SetGameFontSize(gameFontSize);
						}
						window_draw(SCREEN_OFS_X + 160 + 800 * (4 - slide_frame) / 4, 190 + i * 104, 630, 56, 64);
						setHutiColor(16711680);
						setColor(16773632);
						Java.Graphics.SetGameFontSize(36f);
						drawString_sub(skill_name_tbl[btl_get_skill[i][get_skill_tbl_idx[i]] - 1] + "を習得！", SCREEN_OFS_X + 476 + 800 * (4 - slide_frame) / 4, 200 + i * 104, 5);
						Java.Graphics.SetGameFontSize(gameFontSize);
					}
					// The slide counter stops at 5. Reaching exactly 5 the first time sets
					// btl_chr_flg bit 0x400 and lvup_ani2[1] once, and clears lvup_ani[1].
					lvup_ani[0][i]++;
					if (lvup_ani[0][i] >= 5)
					{
						if (lvup_ani[0][i] == 5)
						{
							lvup_ani[1][i] = 0;
							btl_chr_flg[i] |= 0x400;
							lvup_ani2[1][i] = 1;
						}
						lvup_ani[0][i] = 5;
					}
				}
			}
			if ((result_phase & 2) != 0)
			{
				// The advice box appears once efe_end_chk reports done and btlaniTime is nonzero.
				// btlaniTime counts up each frame and stays at 4, and the prompt arrow, bobbing by
				// curTim, only shows at 4.
				if (reccomend_mes_no != -1)
				{
					if (efe_end_chk() && btlaniTime != 0)
					{
						window_draw(SCREEN_OFS_X + 140, 432, 680, 172, 2048);
						setColor(16777215);
						for (int j = 0; j < reccomendMes[reccomend_mes_no].Length; j++)
						{
							drawStringCenter(reccomendMes[reccomend_mes_no][j], SCREEN_OFS_X + 140 + 340, 460 + 32 * j);
						}
					}
					if (get_item_cnt == 0)
					{
						if (btlaniTime == 4)
						{
							draw_ptn(133, SCREEN_OFS_X + 783, 556 + curTim);
						}
						btlaniTime++;
						if (btlaniTime > 4)
						{
							btlaniTime = 4;
						}
					}
				}
				if (get_item_cnt > 0 && efe_end_chk())
				{
					if (btlaniTime != 0)
					{
						window_draw(SCREEN_OFS_X + 146, 160, 664, 250, 64);
						setColor(16777215);
						Java.Graphics.SetGameFontSize(36f);
						drawString_sub("獲得アイテム", SCREEN_WIDTH / 2, 169, 1);
						Java.Graphics.SetGameFontSize(gameFontSize);
						ac_bar(SCREEN_OFS_X + 277, 213, 404);
					}
					if (btlaniTime == 4)
					{
						int shown_cnt = 0;
						reset_clip();
						setFont(fonts);
						setColor(16777215);
						// Duplicate drops are merged. Each entry counts how many times its id
						// appears and is drawn only at its first position, found by scanning back
						// for an earlier equal id. shown_cnt packs the rows together. Example: {5,
						// 7, 5} draws id 5 ×2, then id 7 ×1, and skips the third entry.
						for (int i = 0; i < get_item_cnt; i++)
						{
							bool flag = false;
							int drop_cnt = 0;
							for (int k = 0; k < get_item_cnt; k++)
							{
								if (getItem[i] == getItem[k])
								{
									drop_cnt++;
								}
							}
							if (drop_cnt == 1)
							{
								flag = true;
							}
							else
							{
								int prev_idx = -1;
								if (i != 0)
								{
									prev_idx = i - 1;
									while (prev_idx >= 0 && getItem[i] != getItem[prev_idx])
									{
										prev_idx--;
									}
								}
								if (prev_idx == -1)
								{
									flag = true;
								}
							}
							if (flag)
							{
								reset_clip();
								setColor(16777215);
								setHutiColor(0);
								draw_ptn_sub(item_icon_ptn_get(getItem[i]), SCREEN_OFS_X + 308, 228 + 48 * shown_cnt, 0, 30);
								drawString_sub(item_nam_tbl[getItem[i]], SCREEN_OFS_X + 339, 223 + 48 * shown_cnt, 4);
								draw_kazu_img(drop_cnt, 1, SCREEN_OFS_X + 623, 228 + 48 * shown_cnt, 4, 1);
								shown_cnt++;
							}
						}
						draw_ptn(133, SCREEN_OFS_X + 783, 381 + curTim);
					}
					btlaniTime++;
					if (btlaniTime > 4)
					{
						btlaniTime = 4;
					}
				}
			}
			// Without bit 2 the prompt arrow sits at the upper right instead.
			if ((result_phase & 2) == 0)
			{
				draw_ptn(133, SCREEN_OFS_X + 832, 136 + curTim);
			}
			// Queued effects 0 and 3 are drawn and flushed with 3D drawing off. draw_counter is
			// zeroed, and bit 0x4000 is removed from the local flg.
			draw_3d_flg = false;
			draw_req_effect(0, 500);
			draw_req_effect(3, 500);
			i3d_flush();
			draw_counter = 0;
			flg &= -16385;
			num |= 0x800;
		}
		if ((flg & 4) != 0)
		{
			// Battle command list for the first queued actor. item_show_mode 1 lists items,
			// anything else lists skills. Both use the same scroll window rules as the item page,
			// with 6 cells and 8 while scrolling.
			int act_chr = scr_hensu[262 + btl_act_que_tbl[0]];
			window_draw(SCREEN_OFS_X + 48, 58, 862, 576, 1);
			party_stat_draw(3, -1, btl_act_que_tbl[0]);
			if (item_show_mode == 1)
			{
				int cell_cnt = 6;
				int y = 0;
				int list_idx = itemIdxSta;
				if (sbar_list_ofs_cnt % 3 > 0)
				{
					cell_cnt = 8;
					if (sbar_vec > 0 && list_idx >= 2)
					{
						list_idx -= 2;
					}
					if (sbar_vec < 0)
					{
						y = -81;
					}
				}
				else if (sbar_list_ofs_y != 0)
				{
					y = sbar_list_ofs_y;
					cell_cnt = 8;
					if (sbar_list_ofs_y > 0 && list_idx >= 2)
					{
						list_idx -= 2;
						y -= 81;
					}
				}
				for (int i = 0; i < cell_cnt; i++, list_idx++)
				{
					int cell_x = SCREEN_OFS_X + 106 + i % 2 * 380;
					int cell_y = 144 + i / 2 * 81 + 81 * sbar_list_ofs_cnt * sbar_vec * -1 / 3 + y;
					window_draw(cell_x, cell_y, 368, 60, 2);
					if (list_idx >= have_item_list_max)
					{
						continue;
					}
					int txt_style = 0;
					setColor(16777215);
					if (list_idx == itemIdx)
					{
						window_draw(cell_x, cell_y, 368, 60, 4);
						set_act_col();
						txt_style |= 4;
					}
					float gameFontSize = Java.Graphics.GetGameFontSize();
					Java.Graphics.SetGameFontSize(26f);
					drawString_sub(item_nam_tbl[have_item_list[list_idx]], cell_x + 46, cell_y + 12, txt_style);
					Java.Graphics.SetGameFontSize(gameFontSize);
					// In battle every item cell uses the fixed icon pattern 177 instead of
					// item_icon_ptn_get.
					draw_ptn_sub(177, cell_x + 14 + 12, cell_y + 16, 0, 30);
					if (have_item_list[list_idx] < 190)
					{
						draw_kazu_img(scr_flg[560 + have_item_list[list_idx]], 1, cell_x + 330, cell_y + 16, 4, 1);
					}
					else
					{
						draw_kazu_img(scr_flg[500 + have_item_list[list_idx] - 190], 1, cell_x + 330, cell_y + 16, 4, 1);
					}
					reset_clip();
				}
				draw_item_bar_sub(itemIdxSta, 6, have_item_list_max, 2);
				draw_ptn_sub(315, SCREEN_OFS_X + 50, 40, 0, 100, 85);
				ac_bar(SCREEN_OFS_X + 103, 129, 752);
				draw_ptn_sub(315, SCREEN_OFS_X + 50, 335, 0, 100, 110);
				ac_bar(SCREEN_OFS_X + 103, 374, 752);
				setColor(16777215);
				drawStringCenter("使用するアイテムを選択", SCREEN_WIDTH / 2, 82);
				if (have_item_list_max > 0)
				{
					if (have_item_list[itemIdx] >= 0)
					{
						for (int i = 0; i < 2; i++)
						{
							drawStringCenter(item_setumei_tbl[(have_item_list[itemIdx] << 1) + i], SCREEN_CTR_X, 384 + i * 42);
						}
					}
				}
				else
				{
					drawStringCenter("使用可能アイテムがありません", SCREEN_WIDTH / 2, 385);
				}
			}
			else
			{
				int cell_cnt = 6;
				int y = 0;
				int list_idx = itemIdxSta;
				if (sbar_list_ofs_cnt % 3 > 0)
				{
					cell_cnt = 8;
					if (sbar_vec > 0 && list_idx >= 2)
					{
						list_idx -= 2;
					}
					if (sbar_vec < 0)
					{
						y = -81;
					}
				}
				else if (sbar_list_ofs_y != 0)
				{
					y = sbar_list_ofs_y;
					cell_cnt = 8;
					if (sbar_list_ofs_y > 0 && list_idx >= 2)
					{
						list_idx -= 2;
						y -= 81;
					}
				}
				for (int i = 0; i < cell_cnt; i++, list_idx++)
				{
					int cell_x = SCREEN_OFS_X + 106 + i % 2 * 380;
					int cell_y = 144 + i / 2 * 81 + 81 * sbar_list_ofs_cnt * sbar_vec * -1 / 3 + y;
					window_draw(cell_x, cell_y, 368, 60, 2);
					if (list_idx >= have_item_list_max)
					{
						continue;
					}
					reset_clip();
					int txt_style = 0;
					setColor(16777215);
					// A skill cell is highlighted only when selGrp is nonzero. It is greyed when
					// skill_use_chk with the actor's current btl_chr_sp_write value returns
					// nonzero, and the cost shown comes from ace_shouhi_sp_get.
					if (list_idx == itemIdx && selGrp != 0)
					{
						window_draw(cell_x, cell_y, 368, 60, 4);
						set_act_col();
						txt_style |= 4;
					}
					if (skill_use_chk(act_chr, have_item_list[list_idx], btl_chr_sp_write[btl_act_que_tbl[0]], 1) != 0)
					{
						txt_style = 0;
						setColor(8421504);
					}
					float gameFontSize = Java.Graphics.GetGameFontSize();
					Java.Graphics.SetGameFontSize(26f);
					drawString_sub(skill_name_tbl[have_item_list[list_idx]], cell_x + 46 - 26, cell_y + 12, txt_style);
					Java.Graphics.SetGameFontSize(gameFontSize);
					draw_ptn(145, cell_x + 290 - 30, cell_y + 18);
					draw_kazu_img(ace_shouhi_sp_get(btl_act_que_tbl[0], skill_data_tbl[have_item_list[list_idx]][0], have_item_list[list_idx]), 1, cell_x + 330, cell_y + 16, 4, 1);
				}
				draw_ptn_sub(315, SCREEN_OFS_X + 50, 40, 0, 100, 85);
				ac_bar(SCREEN_OFS_X + 103, 129, 752);
				draw_ptn_sub(315, SCREEN_OFS_X + 50, 335, 0, 100, 110);
				ac_bar(SCREEN_OFS_X + 103, 374, 752);
				setColor(16777215);
				drawStringCenter("使用するスキルを選択", SCREEN_WIDTH / 2, 82);
				reset_clip();
				setColor(16777215);
				if (have_item_list_max > 0)
				{
					if (have_item_list[itemIdx] >= 0)
					{
						for (int i = 0; i < 2; i++)
						{
							drawStringCenter(skill_setumei_tbl[(have_item_list[itemIdx] << 1) + i], SCREEN_CTR_X, 384 + i * 42);
						}
					}
				}
				else
				{
					drawStringCenter("使用可能スキルがありません", SCREEN_WIDTH / 2, 385);
				}
				draw_item_bar_sub(itemIdxSta, 6, have_item_list_max, 2);
			}
			// win_ani_wait counts up each frame while win_ret_ani_flg is set, otherwise it counts
			// back down and stops at 0.
			if (win_ret_ani_flg)
			{
				win_ani_wait++;
			}
			else if (win_ani_wait > 0)
			{
				win_ani_wait--;
			}
			num |= 4;
		}
		if ((flg & 0x1000) != 0)
		{
			// shop_mode indexes these tables: 0 buy, 1 sell, 2 exchange. Entries 3 to 5 are empty
			// strings.
			string[] shop_titles = new string[6] { "購\u3000入", "売\u3000却", "交\u3000換", "", "", "" };
			string[] shop_prompts = new string[6] { "購入する商品を選んでください", "売却する商品を選んでください", "交換する商品を選んでください", "", "", "" };
			cock_bg(588);
			window_draw(SCREEN_OFS_X + 148 - 22, 3, 138, 48, 2);
			reset_clip();
			setColor(16777215);
			drawStringCenter(shop_titles[shop_mode], SCREEN_OFS_X + 246 - 52, 8);
			int cell_cnt = 8;
			int y = 0;
			int list_idx = menu_idx_start;
			if (sbar_list_ofs_cnt % 3 > 0)
			{
				cell_cnt = 10;
				if (sbar_vec > 0 && list_idx >= 2)
				{
					list_idx -= 2;
				}
				if (sbar_vec < 0)
				{
					y = -81;
				}
			}
			else if (sbar_list_ofs_y != 0)
			{
				y = sbar_list_ofs_y;
				cell_cnt = 10;
				if (sbar_list_ofs_y > 0 && list_idx >= 2)
				{
					list_idx -= 2;
					y -= 81;
				}
			}
			for (int i = 0; i < cell_cnt; i++, list_idx++)
			{
				// With no entries the loop ends at once, so not even empty frames are drawn.
				if (mnuMax == 0)
				{
					break;
				}
				int cell_x = SCREEN_OFS_X + 106 + i % 2 * 380;
				int cell_y = 144 + i / 2 * 81 + 81 * sbar_list_ofs_cnt * sbar_vec * -1 / 3 + y;
				window_draw(cell_x, cell_y, 368, 60, 2);
				if (list_idx >= mnuMax)
				{
					continue;
				}
				setColor(16777215);
				int txt_style = 0;
				// The cursor cell gets frame 4 and the highlight style while browsing
				// (shop_sel_flg 0), and frame 8 with plain text while a dialog is open.
				if (list_idx == menu_csr)
				{
					if (shop_sel_flg == 0)
					{
						window_draw(cell_x, cell_y, 368, 60, 4);
						set_act_col();
						txt_style = 4;
					}
					else
					{
						window_draw(cell_x, cell_y, 368, 60, 8);
						setColor(16777215);
					}
				}
				// A cell is greyed when its price is negative. In buy mode it is also greyed when
				// money (sint_cmp on 242) cannot cover shop_all_price plus this price. In exchange
				// mode the same test uses the coin count scr_hensu[224]. In both of those modes it
				// is greyed too when owned plus queued reaches STATUS_KCHECK_NOCHECK.
				if (shop_price_list[list_idx] < 0 || (shop_mode == 0 && (sint_cmp(scr_hensu, 242, shop_all_price + shop_price_list[list_idx]) < 0 || get_have_item_num(shop_item_list[list_idx], 0) + shop_buy_num_list[list_idx] >= STATUS_KCHECK_NOCHECK)) || (shop_mode == 2 && (scr_hensu[224] < shop_all_price + shop_price_list[list_idx] || get_have_item_num(shop_item_list[list_idx], 0) + shop_buy_num_list[list_idx] >= STATUS_KCHECK_NOCHECK)))
				{
					setColor(8421504);
					txt_style = 0;
				}
				// Prices in buy and sell modes get the money icon, and exchange prices get a text
				// unit. A negative price is drawn as a dash with minus_draw.
				if (shop_price_list[list_idx] >= 0)
				{
					draw_kazu(shop_price_list[list_idx], 1, cell_x + 272 + 46, cell_y + 32 - 14);
					if (shop_mode == 0 || shop_mode == 1)
					{
						draw_ptn_sub(154, cell_x + 288 + 46, cell_y + 35 - 14, 0, 60);
					}
					else
					{
						setColor(16777215);
						Java.Graphics.SetGameFontSize(20f);
						drawString("枚", cell_x + 288 + 4 + 46, cell_y + 32 - 14);
						Java.Graphics.SetGameFontSize(32f);
					}
				}
				else
				{
					minus_draw(cell_x + 272, cell_y + 32, 5, 0, 1);
				}
				Java.Graphics.SetGameFontSize(20f);
				// Ids below 50 or from 190 show a single owned count. Ids 50 to 189 show two
				// counts, get_have_item_num with argument 1 and with argument 0.
				if (shop_item_list[list_idx] < 50 || shop_item_list[list_idx] >= 190)
				{
					draw_kazu(get_have_item_num(shop_item_list[list_idx], 0), 1, cell_x + 104, cell_y + 32);
					setColor(16777215);
					drawString("所持数", cell_x + 24, cell_y + 32);
				}
				else
				{
					draw_kazu(get_have_item_num(shop_item_list[list_idx], 1), 1, cell_x + 104, cell_y + 32);
					draw_kazu(get_have_item_num(shop_item_list[list_idx], 0), 1, cell_x + 198, cell_y + 32);
					setColor(16777215);
					drawString("残\u3000数", cell_x + 24, cell_y + 32);
					drawString("所持数", cell_x + 122, cell_y + 32);
				}
				reset_clip();
				Java.Graphics.SetGameFontSize(26f);
				// This block sets font sizes directly and leaves 32 in place instead of restoring
				// a saved size.
				drawString_sub(menu_one_page_data[list_idx], cell_x + 14, cell_y + 4, txt_style);
				Java.Graphics.SetGameFontSize(32f);
			}
			draw_ptn_sub(315, SCREEN_OFS_X + 50, 52, 0, 100, 40);
			draw_ptn_sub(315, SCREEN_OFS_X + 45, 38, 0, 102, 86);
			ac_bar(SCREEN_OFS_X + 103, 131, 752);
			draw_ptn_sub(315, SCREEN_OFS_X + 50, 425, 0, 100, 80);
			draw_ptn_sub(315, SCREEN_OFS_X + 45, 400, 0, 102, 190);
			ac_bar(SCREEN_OFS_X + 103, 454, 752);
			setColor(16777215);
			drawStringCenter(shop_prompts[shop_mode], SCREEN_CTR_X, 80);
			draw_item_bar_sub(menu_idx_start, 8, mnuMax, 2);
			setColor(16777215);
			Java.Graphics.SetGameFontSize(32f);
			if (mnuMax > 0)
			{
				Java.Graphics.SetGameFontSize(24f);
				drawStringCenter(item_setumei_tbl[shop_item_list[menu_csr] << 1], SCREEN_CTR_X, 459);
				drawStringCenter(get_pname_chg(item_setumei_tbl[(shop_item_list[menu_csr] << 1) + 1]), SCREEN_CTR_X, 487);
				Java.Graphics.SetGameFontSize(32f);
				// Same weapon/armour figure rule as the item page: bit 1 reads wep_str_tbl[id -
				// 50], bit 2 reads amr_def_tbl[id - 110].
				if ((item_dat_tbl[shop_item_list[menu_csr]][0] & 1) != 0)
				{
					draw_ptn(146, SCREEN_OFS_X + 732, 478);
					draw_kazu(wep_str_tbl[shop_item_list[menu_csr] - 50], 1, SCREEN_OFS_X + 828, 478);
					draw_ptn(13, SCREEN_OFS_X + 828 - 48, 478);
				}
				else if ((item_dat_tbl[shop_item_list[menu_csr]][0] & 2) != 0)
				{
					draw_ptn(147, SCREEN_OFS_X + 732, 478);
					draw_kazu(amr_def_tbl[shop_item_list[menu_csr] - 110], 1, SCREEN_OFS_X + 828, 478);
					draw_ptn(13, SCREEN_OFS_X + 828 - 48, 478);
				}
			}
			else
			{
				drawStringCenter("売却できる物がありません", SCREEN_WIDTH / 2, 262);
			}
			window_draw(SCREEN_OFS_X + 353 - 88, 3, 564, 48, 2);
			if (shop_mode == 0 || shop_mode == 1)
			{
				drawString("所持金", SCREEN_OFS_X + 377 - 100, 8);
				draw_ptn(154, SCREEN_OFS_X + 757, 13);
				draw_kazu_img(sint_get(scr_hensu, 242), 1, SCREEN_OFS_X + 731 + 6, 13, 4, 1);
			}
			else
			{
				drawString("COIN", SCREEN_OFS_X + 377, 11);
				draw_kazu_img(scr_hensu[224], 1, SCREEN_OFS_X + 731 - 230 + 6, 13, 4, 1);
			}
			window_draw(SCREEN_OFS_X + 177, 518, 620, 100, 1024);
			// Party sprites sit under the shop list. For items with any of bits 0xF in column 0,
			// characters whose bit (1 << chr_no) is set in column 3 play their idle animation, and
			// each position gets its nudge from nudge_x_tbl. Other items shift every sprite by
			// -10.
			for (int i = 0; i < player_max; i++)
			{
				int nudge_x = 0;
				int[] nudge_x_tbl = new int[4] { 6, 0, 5, 4 };
				int chr_no = scr_hensu[262 + i];
				int chr_ptn = btl_ptn_start[chr_no];
				if ((item_dat_tbl[shop_item_list[menu_csr]][0] & 0xF) != 0)
				{
					if ((item_dat_tbl[shop_item_list[menu_csr]][3] & (1 << chr_no)) != 0)
					{
						chr_ptn = btl_ptn_start[chr_no] + idling_ptn_tbl[chr_no][(sysTim % idling_ptn_tbl[chr_no][0] >> 1) + 1];
					}
					nudge_x = nudge_x_tbl[i];
				}
				else
				{
					nudge_x = -10;
				}
				draw_ptn(chr_ptn, SCREEN_OFS_X + 177 + 100 + 12 + i * 152 + nudge_x - ptn_senter_point[chr_ptn - 475 << 1], 607 - ptn_senter_point[(chr_ptn - 475 << 1) + 1]);
			}
			// The parameter panel appears only for ids below 190 that have any of bits 0xF.
			// equ_kind becomes 1, 2 or 3 from bits 2, 4 and 8, and a later bit overrides an
			// earlier one.
			if (mnuMax > 0 && shop_item_list[menu_csr] < 190 && (item_dat_tbl[shop_item_list[menu_csr]][0] & 0xF) != 0)
			{
				// The static curTim is zeroed while a dialog is open and restored afterwards, so
				// soubi_para_draw sees 0 only during those draws.
				int curTim = talveliaCanvas.curTim;
				if (shop_sel_flg != 0)
				{
					talveliaCanvas.curTim = 0;
				}
				for (int i = 0; i < player_max; i++)
				{
					int equ_kind = 0;
					if ((item_dat_tbl[shop_item_list[menu_csr]][0] & 2) != 0)
					{
						equ_kind = 1;
					}
					if ((item_dat_tbl[shop_item_list[menu_csr]][0] & 4) != 0)
					{
						equ_kind = 2;
					}
					if ((item_dat_tbl[shop_item_list[menu_csr]][0] & 8) != 0)
					{
						equ_kind = 3;
					}
					soubi_para_draw(scr_hensu[262 + i], shop_item_list[menu_csr], SCREEN_OFS_X + 177 + i * 152, 518, equ_kind);
				}
				talveliaCanvas.curTim = curTim;
				setColor(16777215);
			}
			// shop_sel_flg ranges: 1 to 9 is the quantity dialog (1 buy, 2 sell, 4 exchange), 10
			// to 19 is the confirm dialog (11, 12, 14), and 20 up is the done message (20, 21,
			// 22). Other values inside a range draw nothing.
			if (shop_sel_flg != 0)
			{
				if (shop_sel_flg < 10)
				{
					if (shop_sel_flg == 1)
					{
						draw_shop_set_num_dlg("購入数を入力してください", shop_item_list[menu_csr], shop_buy_num_list[menu_csr], shop_price_list[menu_csr], "買う", "買わない");
					}
					else if (shop_sel_flg == 2)
					{
						draw_shop_set_num_dlg("売却数を入力してください", shop_item_list[menu_csr], shop_buy_num_list[menu_csr], shop_price_list[menu_csr], "売る", "売らない");
					}
					else if (shop_sel_flg == 4)
					{
						draw_shop_set_num_dlg("交換数を入力してください", shop_item_list[menu_csr], shop_buy_num_list[menu_csr], shop_price_list[menu_csr], "交換する", "交換しない");
					}
				}
				else if (shop_sel_flg < 20)
				{
					if (shop_sel_flg == 11)
					{
						// The yes/no dialogs take selMnu as their cursor value.
						draw_yes_no_dlg("以上を購入しますか？", selMnu);
					}
					else if (shop_sel_flg == 12)
					{
						draw_yes_no_dlg("以上を売却しますか？", selMnu);
					}
					else if (shop_sel_flg == 14)
					{
						draw_yes_no_dlg("以上を交換しますか？", selMnu);
					}
				}
				else
				{
					reset_clip();
					if (shop_sel_flg == 20)
					{
						draw_dlg("購入しました");
					}
					else if (shop_sel_flg == 21)
					{
						draw_dlg("売却しました");
					}
					else if (shop_sel_flg == 22)
					{
						draw_dlg("交換しました");
					}
				}
			}
			num |= 0x1000;
		}
		// Name entry has two variants, chosen by bits 0x10000 (variant 0) and 0x2000000 (variant
		// 1).
		if ((flg & 0x10000) != 0)
		{
			name_input_draw(0);
			num |= 0x10000;
		}
		if ((flg & 0x2000000) != 0)
		{
			name_input_draw(1);
			num |= 0x2000000;
		}
		// Bit 0x20000 is only echoed; nothing is drawn for it.
		if ((flg & 0x20000) != 0)
		{
			num |= 0x20000;
		}
		if ((flg & 0x800000) != 0)
		{
			doujyou_menu_draw();
			num |= 0x800000;
		}
		if ((flg & 0x40000) != 0)
		{
			tougijyou_menu_draw();
			num |= 0x40000;
		}
		// num holds only the bits that the branches above ORed in during this call.
		return num;
	}
}

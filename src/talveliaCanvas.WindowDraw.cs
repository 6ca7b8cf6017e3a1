/*
 * Draws the game's interface frames from stretched texture patterns: framed windows, icons, the
 * character and system selection rows, the title bar with play time, modal yes/no and message
 * dialogs, and a shop quantity dialog. window_draw is the core. Its mode bitmask picks one frame
 * style, and stretch factors are computed as percentages of each piece's base size from the
 * requested width and height. The icon, bar and dialog methods all build on it. Animated pieces
 * are driven by the shared sysTim counter, mostly as a three-step cycle of (sysTim / 2) % 3.
 * Within each method, later draw calls land on top of earlier ones, so the order of calls sets the
 * layering.
 */
using KeyPad;
using UnityEngine;
using Java;

public partial class talveliaCanvas : UnityEngine.MonoBehaviour
{

	/// <summary>
	/// flg is a bitmask whose bits 1, 16, 2, 32 and 64 each enable an independent block, tested in
	/// that order, so several can run in one call.
	/// </summary>
	private void char_font_set(int flg)
	{
		// Slot 8 is loaded only while empty, so later calls reuse it whatever flg holds.
		if (_tex_tbl[8] == null)
		{
			image_ptn_set2("set1", 8, bup_all_ptn, 658, 20, 255);
		}

		if (0 != (flg & 1))
		{
			image_ptn_set2("set", 10, sys00_ptn, 0, 196, 255);
			image_ptn_set2("set", 9, sys01_ptn, 271, 197, 255);
			image_ptn_set2("set", 35, sys02_ptn, 316, 189, 255);
			// The map put and cell sizes and map_cel_line_x are reset here, before
			// mov_yuka_chk_init and map_png_set are called.
			map_put_size_x = MAP_PUT_SIZE_X;
			map_put_size_y = MAP_PUT_SIZE_Y;
			map_cel_size = MAP_CEL_SIZE;
			map_cel_line_x = 25;
			mov_yuka_chk_init();
			map_png_set((map_png_tbl[1][0]));
			cut_cen_data_flg = true;
			cut_cen_idx = 102;
			cut_cen_data_flg = false;
		}
		if (0 != (flg & 16))
		{
			image_ptn_set2("set", 34, mon_buki_ptn, 534, 194, 255);
			image_ptn_set2("set", 19, bt_cha00_ptn, 475, 201, 255);
			image_ptn_set2("set", 20, bt_cha01_ptn, 514, 202, 255);
			cut_cen_idx = 0;
			cut_cen_data_flg = true;
			image_ptn_set2("set", 31, mahou00_ptn, 424, 181, 255);
			cut_cen_data_flg = false;
			cut_cen_idx = 0;
			// The loop copies Length / 2 x,y pairs from ptn_senter_point into efe_tex_center from
			// cut_cen_idx, which is 0 here; with Length 6, indices 0 to 5 are copied, and an odd
			// trailing element would be skipped.
			for (int i = 0; i < (ptn_senter_point.Length / 2); i++)
			{
				efe_tex_center[cut_cen_idx + i * 2] = ptn_senter_point[i * 2];
				efe_tex_center[cut_cen_idx + i * 2 + 1] = ptn_senter_point[i * 2 + 1];
			}
		}
		if (0 != (flg & 2))
		{
			// Index 0 of image_ptn is left untouched because the loop starts at 1. Each entry is
			// narrowed to short, and entry 1 is then forced to 30 after the copy.
			int chr_cnt = chr_ptn_idx_tbl.Length;
			for (int i = 1; i < chr_cnt; i++)
			{
				image_ptn[i] = (short)chr_ptn_idx_tbl[i];
			}
			image_ptn[1] = 30;
		}
		// Bits 32 and 64 both load slot 13 with no pattern table. If both are set, the bit 64 call
		// runs last.
		if (0 != (flg & 32))
		{
			image_ptn_set2("set", 13, (short[])null, -1, 174, 255);
		}
		if (0 != (flg & 64))
		{
			image_ptn_set2("set", 13, (short[])null, -1, 172, 255);
		}
	}

	public static void set_act_col()
	{
		// The outline colour row cycles through four entries of cur_col_idx_tbl[0] as sysTim
		// advances, while the fill stays white.
		int no = cur_col_idx_tbl[0x00][(sysTim % 4)];
		setColor(0xffffff);
		setHutiColor(cur_col_tbl[no][2]);
	}

	public static void set_sel_col()
	{
		int no = 0x03;
		setColor(0xffffff);
		setHutiColor(cur_col_tbl[no][2]);
	}

	public static void ac_bar(int x, int y, int w)
	{
		// size is w as a percentage of 660, truncated: w = 480 gives 48000 / 660 = 72.
		int size = w * 100 / 660;
		draw_ptn_sub(277, x, y, 0, size, 100);
		i3d_flush();
	}

	/// <summary>
	/// Bit 64 is tested first and excludes all others. Otherwise only the first set bit among 1,
	/// 512, 2, 4, 8, 0x400, 0x800 and 0x1000 is drawn, and a mode with none of them draws nothing.
	/// </summary>
	public static void window_draw(int x, int y, int wh, int ht, int mode)
	{
		reset_clip();
		if (0 != (mode & 64))
		{
			ac_bar(x, y, wh);
			// The second bar sits 3 pixels above the bottom edge; the half-fill covers rows y + 4
			// through y + ht - 2.
			ac_bar(x, y + ht - 3, wh);
			fillRectHalf(x, y + 4, 0, wh, ht - 5, 4952);
			fillRectHalf(x, y + 4, 0, wh, ht - 5, 4952);
			fillRectHalf(x, y + 4, 0, wh, ht - 5, 4952);
			i3d_flush();
		}
		else
		{
			if (false != IApplication.DebugMode())
			{

			}
			// This style ignores wh, since its column offsets assume a fixed 862-pixel width.
			if (0 != (mode & 1))
			{
				int i;
				// Pattern 271 is tiled in 196-pixel rows, with the remainder clipped. For ht = 576
				// that gives two full rows (392 pixels), and then 184 clipped rows at y + 392.
				for (i = 0; i < ht / 196; i++)
				{
					draw_ptn_sub(271, x, y + i * 196, 1, 100);
				}
				if (0 != ht % 196)
				{
					draw_ptn_clip(271, x, y + (ht / 196 * 196), x, y + (ht / 196 * 196), 858, ht % 196, 1);
				}

				// vsize is ht as a percentage of 588. For ht = 576 it is 97, so 413 * 97 / 100 =
				// 400 and the side pieces start at y + (576 - 400) / 2 = y + 88.
				int vsize = ht * 100 / 588;
				draw_ptn_sub(283, x - 8, y, 0, 100);
				draw_ptn_sub(287, x - 8 + 80, y, 0, 897, 100);
				draw_ptn_sub(285, x + 862 - 80 + 8 - 1, y, 0, 100);
				// Corners are 80 pixels high, so the side edges stretch over ht - 144 rows; ht =
				// 576 gives 432 * 100 / 80 = 540.
				draw_ptn_sub(289, x - 8, y + 80, 0, 100, (ht - 144) * 100 / 80);
				draw_ptn_sub(290, x + 862 - 80 + 8 - 1, y + 80, 0, 100, (ht - 144) * 100 / 80);
				draw_ptn_sub(284, x - 8, y + ht - 80, 0, 100);
				draw_ptn_sub(288, x - 8 + 80, y + ht - 80, 0, 897, 100);
				draw_ptn_sub(286, x + 862 - 80 + 8 - 1, y + ht - 80, 0, 100);
				draw_ptn_sub(291, x - 8, y + (ht - 413 * vsize / 100) / 2, 0, 100, vsize);
				draw_ptn_sub(292, x + 862 - 47 + 8 - 1, y + (ht - 413 * vsize / 100) / 2, 0, 100, vsize);
			}
			else if (0 != (mode & 512))
			{
				// This style fits wh × ht exactly: a fill inset 8 pixels, 80-pixel corners, and
				// edges stretched by (wh - 160) * 100 / 80. For wh = 480 that is 400.
				draw_ptn_sub(271, x + 8, y + 8, 0, (wh - 16) * 100 / 854, (ht - 16) * 100 / 196);
				draw_ptn_sub(283, x, y, 0, 100);
				draw_ptn_sub(287, x + 80, y, 0, (wh - 160) * 100 / 80, 100);
				draw_ptn_sub(285, x + wh - 80, y, 0, 100);
				draw_ptn_sub(289, x, y + 80, 0, 100, (ht - 160) * 100 / 80);
				draw_ptn_sub(290, x + wh - 80, y + 80, 0, 100, (ht - 160) * 100 / 80);
				draw_ptn_sub(284, x, y + ht - 80, 0, 100);
				draw_ptn_sub(288, x + 80, y + ht - 80, 0, (wh - 160) * 100 / 80, 100);
				draw_ptn_sub(286, x + wh - 80, y + ht - 80, 0, 100);
			}
			else if (0 != (mode & 0x0002))
			{
				// The button is built from three pieces: a left cap at x - 4, a middle piece 27
				// pixels further on scaled from 266 wide, and a right cap at the middle's scaled
				// end. For wh = 198 and ht = 48: wsize = 155 * 100 / 266 = 58, hsize = 81, and the
				// right cap sits at x + 23 + 154.
				int wsize = (wh - 27 - 24 + 8) * 100 / 266;
				int hsize = (ht + 4) * 100 / 64;
				draw_ptn_sub(293, x - 4, y - 2, 0, 100, hsize);
				draw_ptn_sub(294, x - 4 + 27, y - 2, 0, wsize, hsize);
				draw_ptn_sub(295, x - 4 + 27 + wsize * 266 / 100, y - 2, 0, 100, hsize);
			}
			else if (0 != (mode & 0x0004))
			{
				int wsize = (wh - 27 - 24 + 8) * 100 / 266;
				int hsize = (ht + 4) * 100 / 64;
				// Every two ticks the triple advances through patterns 296–298, 299–301 and
				// 302–304.
				draw_ptn_sub(296 + ((sysTim / 2) % 3) * 3, x - 4, y - 2, 0, 100, hsize);
				draw_ptn_sub(297 + ((sysTim / 2) % 3) * 3, x - 4 + 27, y - 2, 0, wsize, hsize);
				draw_ptn_sub(298 + ((sysTim / 2) % 3) * 3, x - 4 + 27 + wsize * 266 / 100, y - 2, 0, 100, hsize);
			}
			else if (0 != (mode & 0x0008))
			{
				int wsize = (wh - 27 - 24 + 8) * 100 / 266;
				int hsize = (ht + 4) * 100 / 64;
				draw_ptn_sub(305, x - 4, y - 2, 0, 100, hsize);
				draw_ptn_sub(306, x - 4 + 27, y - 2, 0, wsize, hsize);
				draw_ptn_sub(307, x - 4 + 27 + wsize * 266 / 100, y - 2, 0, 100, hsize);
			}
			else if (0 != (mode & 0x0400))
			{
				// The fill's vertical scale gets one extra percent; ht = 150 gives 145 * 100 / 76
				// + 1 = 191.
				draw_ptn_sub(278, x + 5, y, 0, wh * 100 / 660, (ht - 5) * 100 / 76 + 1);
				draw_ptn_sub(277, x + 5, y, 0, wh * 100 / 660, 100);
				draw_ptn_sub(277, x + 5, y + ht - 5, 0, wh * 100 / 660, 100);
			}
			else if (0 != (mode & 0x0800))
			{
				draw_ptn_sub(279, x, y, 0, wh * 100 / 688, ht * 100 / 178);
			}
			else if (0 != (mode & 0x1000))
			{
				// Same geometry as bit 2, drawn with a half-transparent dark grey tint (0.1 per
				// channel, alpha 0.5).
				Color half = Color.white;
				half.r = 0.1f;
				half.g = 0.1f;
				half.b = 0.1f;
				half.a = 0.5f;
				int wsize = (wh - 27 - 24 + 8) * 100 / 266;
				int hsize = (ht + 4) * 100 / 64;
				draw_ptn_sub(293, x - 4, y - 2, 0, 100, hsize, half);
				draw_ptn_sub(294, x - 4 + 27, y - 2, 0, wsize, hsize, half);
				draw_ptn_sub(295, x - 4 + 27 + wsize * 266 / 100, y - 2, 0, 100, hsize, half);
			}
		}
		reset_clip();
	}

	/// <summary>
	/// The background is picked by the first set bit among 2, 4, 8 and 0x1000. Symbol and label are
	/// then added unless idx is -1. Offsets scale with scale as a percentage, so at 85: offx = 10,
	/// offy = 11, offy2 = 1.
	/// </summary>
	public static void icon_draw(int idx, int x, int y, int mode, int scale = 100)
	{
		Color half = Color.white;
		half.r = 0.1f;
		half.g = 0.1f;
		half.b = 0.1f;
		half.a = 0.5f;
		int offx = 12 * scale / 100;
		int offy = 14 * scale / 100;
		int offy2 = 2 * scale / 100;
		if (0 != (mode & 0x0002))
		{
			draw_ptn_sub(275, x + offx, y + offy, 0, scale);
			draw_ptn_sub(272, x, y, 0, scale);
		}
		else if (0 != (mode & 0x0004))
		{
			// This reuses window_draw's bit-4 middle pieces, scaled to a 114 × 138 area; at scale
			// 100 the factors are 42 and 215.
			draw_ptn_sub(297 + ((sysTim / 2) % 3) * 3, x + offx, y + offy2, 0, 114 * scale / 266, 138 * scale / 64);
			draw_ptn_sub(273, x, y, 0, scale);
		}
		else if (0 != (mode & 0x0008))
		{
			draw_ptn_sub(306, x + offx, y + offy2, 0, 114 * scale / 266, 138 * scale / 64);
			draw_ptn_sub(273, x, y, 0, scale);
		}
		else if (0 != (mode & 0x1000))
		{
			draw_ptn_sub(275, x + offx, y + offy, 0, scale, scale, half);
			draw_ptn_sub(272, x, y, 0, scale);
		}
		if (-1 != idx)
		{
			// Indices below 0x14 (20) get their own symbol, 316 + idx; larger ones share pattern
			// 318.
			if (idx < 0x14)
			{
				if (0 != (mode & 0x1000))
				{
					draw_ptn_sub(316 + idx, x + 21 * scale / 100, y + 17 * scale / 100, 0, scale, scale, half);
				}
				else
				{
					draw_ptn_sub(316 + idx, x + 21 * scale / 100, y + 17 * scale / 100, 0, scale);
				}
			}
			else
			{
				draw_ptn_sub(318, x + 21 * scale / 100, y + 17 * scale / 100, 0, scale);
			}

			int desc = -1;
			// && binds tighter than ||. The alternate label set is used when bit 4 is set and
			// (sysTim / 2) is odd, making it blink, or whenever bit 8 is set.
			if (0 != (mode & 0x0004) && ((sysTim / 2) % 2 == 1) || 0 != (mode & 0x0008))
			{
				if (idx < 0x14)
				{
					desc = 386 + idx;
				}
				else
				{
					desc = 407;
				}
			}
			else
			{
				if (idx < 0x14)
				{
					desc = 352 + idx;
				}
				else
				{
					desc = 406;
				}
			}
			if (0 != (mode & 0x1000))
			{
				// The label is centred on x + 71 using half the pattern width before scaling. For
				// a width of 60 at scale 85: (71 - 30) * 85 / 100 = 34.
				draw_ptn_sub(desc, x + (71 - get_ptn_width(desc) / 2) * scale / 100, y + 97 * scale / 100, 0, scale, scale, half);
			}
			else
			{
				draw_ptn_sub(desc, x + (71 - get_ptn_width(desc) / 2) * scale / 100, y + 97 * scale / 100, 0, scale);
			}
		}
	}

	/// <summary>
	/// Unlike icon_draw, the frame is drawn after the portrait, so it sits on top of it.
	/// </summary>
	public static void chr_icon_draw(int idx, int x, int y, int mode, int scale = 100)
	{
		int offx = 12 * scale / 100;
		int offy = 14 * scale / 100;
		int offy2 = 2 * scale / 100;
		if (0 != (mode & 0x0002))
		{
			draw_ptn_sub(275, x + offx, y + offy, 0, scale);
		}
		else if (0 != (mode & 0x0004))
		{
			draw_ptn_sub(297 + ((sysTim / 2) % 3) * 3, x + offx, y + offy2, 0, 114 * scale / 266, 138 * scale / 64);
		}
		else if (0 != (mode & 0x0008))
		{
			draw_ptn_sub(306, x + offx, y + offy2, 0, 114 * scale / 266, 138 * scale / 64);
		}
		{
			// This block is unconditional, so the portrait 671 + idx is drawn for every mode at
			// 120% of scale; at scale 80 that is 96.
			draw_ptn_sub(671 + idx, x + offx, y + offy, 0, 120 * scale / 100);
		}
		if (0 != (mode & 0x0002))
		{
			draw_ptn_sub(272, x, y, 0, scale);
		}
		else if (0 != (mode & 0x0004))
		{
			draw_ptn_sub(273, x, y, 0, scale);
		}
		else if (0 != (mode & 0x0008))
		{
			draw_ptn_sub(273, x, y, 0, scale);
		}
	}

	public static void chr_select_icon(int chr)
	{
		int i;

		int[] select_chr = new int[4];
		int num_sum = 0;
		int num = 0;
		// Slots scr_hensu[262..265] hold character numbers; negative values mark empty slots,
		// which are stored as -1 and skipped.
		for (i = 0; i < 4; i++)
		{
			if (scr_hensu[262 + i] >= 0)
			{
				select_chr[i] = scr_hensu[262 + i];
				num_sum++;
			}
			else
			{
				select_chr[i] = -1;
				continue;
			}
		}
		// Each missing slot shifts the row right by 0x44 (68), half the 136-pixel spacing, which
		// keeps the row centred. With three filled slots, icons start at SCREEN_OFS_X + 283.
		int x_ofs = (4 - num_sum) * 0x44;
		for (i = 0; i < 4; i++)
		{
			if (-1 != select_chr[i])
			{
				if (select_chr[i] == chr)
				{
					chr_icon_draw(select_chr[i], SCREEN_OFS_X + 215 + x_ofs + num * 136, 85, 8, 80);

				}
				else
				{
					chr_icon_draw(select_chr[i], SCREEN_OFS_X + 215 + x_ofs + num * 136, 85, 2, 80);
				}
				// num counts only drawn icons, so empty slots leave no gap; the matching chr gets
				// mode 8, the others mode 2.
				num++;
			}
		}
	}

	public static void name_window_draw(int x, int y, int wh)
	{
		setColor(33525);
		fillRect(x + 2, y + 2, wh, 16);
		setColor(4215475);
		drawLine(x + 3, y + 18, x + 3 + wh - 2, y + 18);
		// Narrow bars skip the second fill and border, which are shifted one pixel right.
		if (wh >= 112)
		{
			setColor(268671);
			fillRect(x + 3, y + 2, wh, 15);
			setColor(4215475);
			drawRect(x + 3, y + 2, wh - 1, 15);
		}
		draw_ptn(132, x + wh + 2, y + 1);
		reset_clip();
	}

	public void cock_disp()
	{
		int prev;
		prev = cptDrw;
		cptDrw = 0;
		// cptDrw keeps only those bits of its previous value that cock_wrt(prev) does not return,
		// so every returned bit is cleared.
		cptDrw |= prev & ~cock_wrt(prev);

		if (0 != scr_flg[59])
		{
			reset_clip();
			setColor(0);
			// Value 1 fills black and 3 fills white over the full screen; 5 and 6 do the same over
			// the top 170 rows. Any other nonzero value only resets the clip and sets black.
			if (scr_flg[59] == 1 || scr_flg[59] == 5)
			{
				if (scr_flg[59] == 5)
				{
					fillRect(0, 0, SCREEN_WIDTH, 170);
				}
				else
				{
					fillRect(0, 0, SCREEN_WIDTH, SCREEN_HEIGHT);
				}
			}
			else if (scr_flg[59] == 3 || scr_flg[59] == 6)
			{
				setColor(0xffffff);
				if (scr_flg[59] == 6)
				{
					fillRect(0, 0, SCREEN_WIDTH, 170);
				}
				else
				{
					fillRect(0, 0, SCREEN_WIDTH, SCREEN_HEIGHT);
				}
			}
		}
		// Effects are drawn only when some flag bit is set and bit 0x80 is clear.
		if (0 != efe_draw_flg && (efe_draw_flg & 0x80) == 0)
		{
			reset_clip();
			efe_draw();
		}
		map_name_ctrl();
		if (top_msg_tbl_cnt > 0)
		{
			top_msg_draw();
		}
	}


	private void cock_bg(int ht = 588)
	{

		// With the default ht, the window is 576 high; style 1 ignores the 872 width.
		window_draw(SCREEN_OFS_X + 48, 58, 872, ht - 12, 1);
	}

	private void menu_top(string label, int mode)
	{
		window_draw(SCREEN_OFS_X + 148, 3, 198, 48, 2);
		reset_clip();
		setColor(0xffffff);
		drawStringCenter(label, SCREEN_OFS_X + 246, 9);

		if (mode == 0)
		{
			window_draw(SCREEN_OFS_X + 353 - 7, 3, 198, 48, 2);
			if (title_jump == 0)
			{
				int hour;
				int min;
				// The game time is treated as milliseconds and split into parts: 3723000 becomes
				// 3723 s, that is 1 h, 2 min and 3 s.
				long sec = now_get_game_time();
				sec /= 1000;
				hour = (int)(sec / 3600);
				sec %= 3600;
				min = (int)(sec / 60);
				sec %= 60;
				draw_kazu_img((int)sec, 2, SCREEN_OFS_X + 498 + 15, 13, 4, 1);
				draw_kazu_img(min, 2, SCREEN_OFS_X + 498 + 15 - 57, 13, 4, 1);
				draw_kazu_img(hour, 1, SCREEN_OFS_X + 498 + 15 - (57 * 2), 13, 4, 1);
				// The separators blink, showing for four ticks and hiding for four as bit 2 of
				// sysTim toggles.
				if (((sysTim & 0x0004) >> 2) == 0)
				{
					draw_ptn(110, SCREEN_OFS_X + 498 + 15 - 38, 13);
					draw_ptn(110, SCREEN_OFS_X + 498 + 15 - 57 - 38, 13);
				}
			}

			window_draw(SCREEN_OFS_X + 537 + 7, 3, 270, 48, 2);
			// The counter is hidden while title_jump is set or in phase 19.
			if (title_jump == 0 && 19 != gamPha)
			{
				draw_kazu_img(sint_get(scr_hensu, 242), 1, SCREEN_OFS_X + 731 + 7, 13, 4, 1);
				draw_ptn(154, SCREEN_OFS_X + 731 + 26 + 7, 13);
			}
			if (19 == gamPha)
			{
				setColor(0xffffff);
			}
		}

		if (mode == 2)
		{
			setColor(0xffffff);
			setHutiColor(0);
			drawStringCenter("ファナティックアースポイント", SCREEN_CTR_X, 78);
			draw_kazu_img(sint_get(kakin_hensu, 0), 1, SCREEN_OFS_X + 528, 121, 4, 1);
			draw_ptn(155, SCREEN_OFS_X + 528 + 26, 121);

		}

	}

	private void sys_top()
	{
		int i;
		int[] sysinf_no = { 11, 12, 13, 14 };
		for (i = 0; i < 4; i++)
		{
			int y_ofs = 8;
			bool mov_flg = false;
			bool rnd_flg = false;
			bool fix_flg = false;

			// While kakin_jump_flg is set, the first icon is treated as selected regardless of
			// selSys.
			int selTmp = selSys;
			if (kakin_jump_flg != 0)
			{
				selTmp = 0;
			}

			if (i == selTmp)
			{
				// When neither jump flag is set and genCnt is nonzero, both flags stay false, so
				// the selected icon is drawn plain with mode 2.
				if (title_jump == 0 && kakin_jump_flg == 0 && 0 != genCnt)
				{

				}
				else if (0 != selGrp && (0 != sys_save[0x0c] && !isXperiaPlay || isXperiaPlay && 1 == xperiaPlayMode) || title_jump != 0 || kakin_jump_flg != 0)
				{
					fix_flg = true;
				}
				else
				{
					rnd_flg = true;
				}
			}
			else
			{
				// Unselected icons get an extra 0x1000 dimmed overlay on top of mode 2 under the
				// same condition that fixes the selected icon.
				if (0 != selGrp && (0 != sys_save[0x0c] && !isXperiaPlay || isXperiaPlay && 1 == xperiaPlayMode) || title_jump != 0 || kakin_jump_flg != 0)
				{
					mov_flg = true;
				}
			}


			if (true == fix_flg)
			{
				icon_draw(sysinf_no[i], SCREEN_OFS_X + 53 + 142 + i * 150, 72 + y_ofs, 8, 85);
			}
			else if (true == rnd_flg)
			{
				icon_draw(sysinf_no[i], SCREEN_OFS_X + 53 + 142 + i * 150, 72 + y_ofs, 4, 85);
			}
			else
			{
				icon_draw(sysinf_no[i], SCREEN_OFS_X + 53 + 142 + i * 150, 72 + y_ofs, 2, 85);
			}


			if (true == mov_flg)
			{
				icon_draw(sysinf_no[i], SCREEN_OFS_X + 53 + 142 + i * 150, 72 + y_ofs, 0x1000, 85);
			}
		}
		reset_clip();
	}


	private void draw_dlg(string str)
	{
		// An empty sub_str gives one line; mode 0 dims the screen.
		draw_dlg_sub(str, string.Empty, 0);
	}

	/// <summary>
	/// A non-empty sub_str adds a 32-pixel second line and grows the window by the same amount. Mode 0
	/// also dims the whole screen first.
	/// </summary>
	private void draw_dlg_sub(string str, string sub_str, int mode)
	{
		int height = 0;
		reset_clip();
		if (sub_str != string.Empty)
		{
			height = 32;
		}

		if (0 == mode)
		{
			fillRectHalf(0, 0, 0, SCREEN_WIDTH, SCREEN_HEIGHT, 4952);
			i3d_flush();
		}
		window_draw(SCREEN_OFS_X + 240, 256, 480, 150 + height, 1024);
		setColor(0xffffff);
		drawStringCenter(str, SCREEN_CTR_X, 316);
		if (sub_str != string.Empty)
		{
			drawStringCenter(sub_str, SCREEN_CTR_X, 316 + height);
		}
		if (0 == mode)
		{
			// The prompt arrow bobs by curTim in mode 0, and otherwise by diaTim % 3, that is 0 to
			// 2 pixels.
			draw_ptn(133, SCREEN_OFS_X + 240 + 400, 316 + 40 + curTim + height);
		}
		else
		{
			draw_ptn(133, SCREEN_OFS_X + 240 + 400, 316 + 40 + diaTim % 3 + height);
		}
		reset_clip();
	}


	private void draw_yes_no_dlg(string str, int sel)
	{
		// The two buttons take their labels from ask_str[0] and ask_str[1].
		draw_yes_no_dlg_sub(str, string.Empty, 0, sel, ask_str[0], ask_str[1]);
	}

	private void draw_yes_no_dlg_sub(string str, string sub_str, int mode, int sel, string strY, string strN)
	{
		int i;
		int height = 0;
		reset_clip();
		if (sub_str != string.Empty)
		{
			// A second line pushes everything down 56 pixels, placing sub_str at y 260 and the
			// buttons at 316 and 396.
			height = 32 + 24;
		}


		if (0 == mode)
		{
			fillRectHalf(0, 0, 0, SCREEN_WIDTH, SCREEN_HEIGHT, 4952);
			i3d_flush();
		}

		window_draw(SCREEN_OFS_X + 160, 200, 640, 240 + height, 1024);
		setColor(0xffffff);
		drawStringCenter(str, SCREEN_CTR_X, 200 + 16);
		if (sub_str != string.Empty)
		{
			drawStringCenter(sub_str, SCREEN_CTR_X, 200 + 4 + height);
		}

		for (i = 0; i < 2; i++)
		{
			window_draw(SCREEN_CTR_X - 120, 260 + (i * 80) + height, 240, 64, 2);
			setColor(0xffffff);
			int label_mode = 1;
			// The selected button is redrawn in the animated bit-4 style over the plain one, with
			// the cycling outline colour and label_mode bit 4.
			if (i == sel)
			{
				window_draw(SCREEN_CTR_X - 120, 260 + (i * 80) + height, 240, 64, 4);
				set_act_col();
				label_mode |= 0x04;
			}
			if (0 == i)
			{
				drawString_sub(strY, SCREEN_WIDTH / 2, 260 + (i * 80) + 12 + height, label_mode);
			}
			else
			{
				drawString_sub(strN, SCREEN_WIDTH / 2, 260 + (i * 80) + 12 + height, label_mode);
			}
		}
		reset_clip();
	}


  private void draw_shop_set_num_dlg(string str, int item_no, int num, int price, string strY, string strN)
  {
    // The current font size is saved so it can be restored after each enlarged line.
    float size = Java.Graphics.GetGameFontSize();
    setColor(16777215);
    reset_clip();
    fillRectHalf(0, 0, 0, SCREEN_WIDTH, SCREEN_HEIGHT, 4952);
    i3d_flush();
    window_draw(SCREEN_OFS_X + 147, 163, 664, 367, 1024);
    drawStringCenter(str, SCREEN_OFS_X + 480, 175);
    Java.Graphics.SetGameFontSize(36f);
    drawStringCenter(item_nam_tbl[item_no], SCREEN_OFS_X + 480, 205);
    Java.Graphics.SetGameFontSize(size);
    draw_kazu_img(num, 1, SCREEN_OFS_X + 468, 263, 4, 1);
    drawString("個", SCREEN_OFS_X + 468 + 25, 262);
    window_draw(SCREEN_OFS_X + 178, 248, 98, 60, 2);
    // Each step button is highlighted while CheckTouchArea reports a touch inside its rectangle.
    // The four are labelled with pattern 259 plus 10 and 1, then pattern 258 plus 1 and 10.
    if (KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 178, 248, 98, 60, -1, false))
    {
      window_draw(SCREEN_OFS_X + 178, 248, 98, 60, 4);
    }
    draw_ptn(259, SCREEN_OFS_X + 237 - 38, 263);
    draw_kazu_img(10, 1, SCREEN_OFS_X + 237, 263, 4, 1);
    window_draw(SCREEN_OFS_X + 178 + 135, 248, 98, 60, 2);
    if (KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 178 + 135, 248, 98, 60, -1, false))
    {
      window_draw(SCREEN_OFS_X + 178 + 135, 248, 98, 60, 4);
    }
    draw_ptn(259, SCREEN_OFS_X + 237 + 135 - 9 - 19, 263);
    draw_kazu_img(1, 1, SCREEN_OFS_X + 237 + 135 - 9, 263, 4, 1);
    window_draw(SCREEN_OFS_X + 551, 248, 98, 60, 2);
    if (KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 551, 248, 98, 60, -1, false))
    {
      window_draw(SCREEN_OFS_X + 551, 248, 98, 60, 4);
    }
    draw_ptn(258, SCREEN_OFS_X + 600 - 19, 263);
    draw_kazu_img(1, 1, SCREEN_OFS_X + 600, 263, 4, 1);
    window_draw(SCREEN_OFS_X + 551 + 135, 248, 98, 60, 2);
    if (KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 551 + 135, 248, 98, 60, -1, false))
    {
      window_draw(SCREEN_OFS_X + 551 + 135, 248, 98, 60, 4);
    }
    draw_ptn(258, SCREEN_OFS_X + 600 + 9 + 135 - 38, 263);
    draw_kazu_img(10, 1, SCREEN_OFS_X + 600 + 135, 263, 4, 1);

    Java.Graphics.SetGameFontSize(36f);
    drawString("合　計", SCREEN_OFS_X + 288, 315);
    Java.Graphics.SetGameFontSize(size);
    // The total shown is price * num. Shop modes 0 and 1 show pattern 154 after it, and other
    // modes show a text unit instead.
    draw_kazu_img(price * num, 1, SCREEN_OFS_X + 610, 318, 4, 1);
    if (shop_mode == 0 || shop_mode == 1)
    {
      draw_ptn(154, SCREEN_OFS_X + 638, 318);
    }
    else
    {
      setColor(16777215);
      Java.Graphics.SetGameFontSize(26f);
      drawString("枚", SCREEN_OFS_X + 638, 320);
      Java.Graphics.SetGameFontSize(32f);
    }

    window_draw(SCREEN_OFS_X + 294, 360, 372, 60, 2);
    // A button is highlighted either by a touch or by selAsk matching it (0 for the first, 1 for
    // the second).
    if (KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 294, 360, 372, 60, -1, false) || selAsk == 0)
    {
      window_draw(SCREEN_OFS_X + 294, 360, 372, 60, 4);
    }
    drawStringCenter(strY, SCREEN_CTR_X, 375);

    window_draw(SCREEN_OFS_X + 294, 451, 372, 60, 2);
    if (KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 294, 451, 372, 60, -1, false) || selAsk == 1)
    {
      window_draw(SCREEN_OFS_X + 294, 451, 372, 60, 4);
    }
    drawStringCenter(strN, SCREEN_CTR_X, 466);
  }

}

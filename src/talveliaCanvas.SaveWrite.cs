/*
 * Writes save slots, runs a skill-select debug screen, wraps calls into the native Binding plugin,
 * keeps the kakin_hensu point counter, and reloads or frees image resources for the canvas.
 * set_save_data saves either the live scr_ arrays or the mem_ snapshot into records chosen by
 * menu_sel, then writes the shared system and point data. Most Binding calls are bracketed by
 * priritec_plugin_reset and priritec_plugin_end; the news window splits that pair between
 * news_window_ctrl and news_window_release.
 */
using Java;
using System;
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour
{
	private void set_save_data()
	{
		long now_tm = now_get_game_time();
		// These three values go into keep_msg_game before a nonzero kakin_jump_flg overwrites them
		// in scr_hensu.
		keep_msg_game[0] = scr_hensu[246];
		keep_msg_game[1] = scr_hensu[247];
		keep_msg_game[2] = scr_hensu[7];
		if (kakin_jump_flg != 0)
		{
			scr_hensu[7] = 1;
			scr_hensu[246] = 0;
			scr_hensu[247] = 0;
		}
		int i;
		Calendar c = Calendar.getInstance();
		// When clr_save_flg is zero, the live scr_ arrays are stamped, copied into mem_ and saved.
		// Otherwise the stamps go into the existing mem_ arrays, and only the listed entries are
		// taken from scr_hensu.
		if (clr_save_flg == 0)
		{
			scr_hensu[5] = (short)(c.get(39) & 4095);
			scr_hensu[8] = (short)(c.get(2) + (c.get(27) + 1) * 256);
			scr_hensu[9] = (short)(c.get(26) + c.get(11) * 256);
			startGameTime = Environment.TickCount;
			// The 64-bit time is split into four 16-bit pieces, low piece first. Each cast keeps
			// the bits, so a piece above 32767 is stored as a negative short.
			scr_hensu[250] = (short)(now_tm & 65535L);
			scr_hensu[251] = (short)(now_tm >> 16 & 65535L);
			scr_hensu[252] = (short)(now_tm >> 32 & 65535L);
			scr_hensu[253] = (short)(now_tm >> 48 & 65535L);
			// The time is then treated as milliseconds and split into hours, minutes and seconds.
			// For example, 3,723,000 gives 3723 seconds, which is 1 hour, 2 minutes and 3 seconds.
			now_tm /= 1000L;
			scr_hensu[254] = (short)(now_tm / 3600L);
			now_tm %= 3600L;
			scr_hensu[255] = (short)(now_tm / 60L);
			scr_hensu[256] = (short)(now_tm % 60L);
			for (i = 0; i < 901; i++)
			{
				mem_flg[i] = (byte)scr_flg[i];
			}
			for (i = 0; i < 1377; i++)
			{
				mem_hensu[i] = scr_hensu[i];
			}
			q_save(scr_hensu[500], scr_hensu[501], scr_hensu[609]);
			System.GC.Collect();
			sleep(-1);
			// Slot data goes to record 7 + menu_sel for the 901 flags and to record 2 + menu_sel
			// for the 1377 variables, matching the counts in the copy loops above.
			data_idx_save(scr_flg, 7 + menu_sel, 0, 901);
			data_idx_save_short(scr_hensu, 2 + menu_sel, 0, 1377);
			save_data_info_save(menu_sel, scr_hensu, scr_flg);
		}
		else
		{
			mem_hensu[5] = (short)(c.get(39) & 4095);
			mem_hensu[8] = (short)(c.get(2) + (c.get(27) + 1) * 256);
			mem_hensu[9] = (short)(c.get(26) + c.get(11) * 256);
			startGameTime = Environment.TickCount;
			mem_hensu[250] = (short)(now_tm & 65535L);
			mem_hensu[251] = (short)(now_tm >> 16 & 65535L);
			mem_hensu[252] = (short)(now_tm >> 32 & 65535L);
			mem_hensu[253] = (short)(now_tm >> 48 & 65535L);
			now_tm /= 1000L;
			mem_hensu[254] = (short)(now_tm / 3600L);
			now_tm %= 3600L;
			mem_hensu[255] = (short)(now_tm / 60L);
			mem_hensu[256] = (short)(now_tm % 60L);
			// In this branch two snapshot flags are cleared. Selected entries, several of them
			// through sint_set, are then carried from the live scr_hensu into the snapshot before
			// it is saved.
			mem_flg[76] = 0;
			mem_flg[77] = 0;
			sint_set(ref mem_hensu, 595, sint_get(scr_hensu, 595));
			sint_set(ref mem_hensu, 599, sint_get(scr_hensu, 599));
			sint_set(ref mem_hensu, 468, sint_get(scr_hensu, 468));
			sint_set(ref mem_hensu, 597, sint_get(scr_hensu, 597));
			mem_hensu[631] = scr_hensu[631];
			mem_hensu[471] = scr_hensu[471];
			sint_set(ref mem_hensu, 601, sint_get(scr_hensu, 601));
			sint_set(ref mem_hensu, 472, sint_get(scr_hensu, 472));
			mem_hensu[740] = scr_hensu[740];
			mem_hensu[741] = scr_hensu[741];
			mem_hensu[742] = scr_hensu[742];
			mem_hensu[743] = scr_hensu[743];
			mem_hensu[744] = scr_hensu[744];
			mem_hensu[745] = scr_hensu[745];
			mem_hensu[746] = scr_hensu[746];
			mem_hensu[747] = scr_hensu[747];
			sav_work_clr();
			System.GC.Collect();
			sleep(-1);
			data_idx_save(mem_flg, 7 + menu_sel, 0, 901);
			data_idx_save_short(mem_hensu, 2 + menu_sel, 0, 1377);
			// The info record is built from mem_hensu but from the live scr_flg.
			save_data_info_save(menu_sel, mem_hensu, scr_flg);
		}
		// Shared data is written after either branch: the chosen slot is stored in sys_save, 35
		// bytes go to record 1, and kakin_hensu goes to record 13.
		sys_save[3] = (byte)menu_sel;
		data_idx_save(sys_save, 1, 0, 35);
		data_idx_save_short(kakin_hensu, 13, 0, 2);
		chkSpdIdWrt();
	}
	private void db_ene_skill_proc()
	{
		// The debug-selected skill becomes skillIdxSta only when the first queued actor index is
		// at or past btl_ply_max.
		if (btl_act_que_tbl[0] >= btl_ply_max)
		{
			skillIdxSta = db_skl_num;
		}
	}

	private void db_btl_proc()
	{
		int old_skl_num = db_skl_num;
		// Touch areas are turned on only around the two checks below, and only when sys_save[12]
		// is set and the flag that xplay_ctrl sets is false.
		if (sys_save[12] != 0 && !isXperiaPlay)
		{
			KeyPad.KeyPad.EnableTouchArea();
		}
		// Joystick bit 16 or a touch on the left box lowers the index, stopping at 0. Bit 64 or
		// the right box raises it, stopping at the last skill_data_tbl index. Each touch box
		// matches a window drawn below.
		if ((joyCnt & 16) != 0 || KeyPad.KeyPad.CheckTouchArea(SCREEN_CTR_X - 240, 104, 64, 48, -1, false))
		{
			if (db_skl_num > 0)
			{
				db_skl_num -= 1;
			}
		}
		if ((joyCnt & 64) != 0 || KeyPad.KeyPad.CheckTouchArea(SCREEN_CTR_X - 240 + 80 + 16, 104, 64, 48, -1, false))
		{
			if (db_skl_num < skill_data_tbl.Length - 1)
			{
				db_skl_num += 1;
			}
		}
		if (sys_save[12] != 0 && !isXperiaPlay)
		{
			KeyPad.KeyPad.DisableTouchArea();
		}
		// In phase 34, a changed skill resets actor 0's status and refills its HP.
		if (gamPha == 34 && db_skl_num != old_skl_num)
		{
			int i = 0;
			btl_statu_reset(i, 9728);
			btl_chr_hp[i] = btl_chr_hp_max[i];
		}
		setColor(16777215);
		setHutiColor(0);
		drawString_sub("db_skl_num=" + db_skl_num, SCREEN_CTR_X - 240, 32, 4);
		drawString_sub("[" + skill_name_tbl[(int)db_skl_num] + "]", SCREEN_CTR_X - 240, 64, 4);
		window_draw(SCREEN_CTR_X - 240, 104, 64, 48, 2);
		drawString("-1", SCREEN_CTR_X - 240 + 16, 112);
		window_draw(SCREEN_CTR_X - 240 + 80 + 16, 104, 64, 48, 2);
		drawString("+1", SCREEN_CTR_X - 240 + 80 + 16 + 16, 112);
	}

	private int crack_chk()
	{
		int inRet = 0;
		// The plugin is reset before the call and ended after it, and the call's return value is
		// passed through.
		Binding.priritec_plugin_reset();
		inRet = Binding.crack_chk();
		Binding.priritec_plugin_end();
		return inRet;
	}

	private int xplay_chk()
	{
		int inRet = Binding.xplay_chk();
		return inRet;
	}

	private int xplay_key_chk()
	{
		int inRet = Binding.xplay_key_chk();
		return inRet;
	}

	private void xplay_ctrl_init()
	{
		this.xplay_flg = xplay_chk();
		this.xplay_chk_cnt = 0;
	}

	private void xplay_ctrl()
	{
		// The key check runs only if xplay_flg was nonzero at init. The countdown gives one poll
		// and then XplayChkCnt skipped calls, so a value of 30 polls once every 31 calls.
		if (this.xplay_flg != 0)
		{
			if (this.xplay_chk_cnt == 0)
			{
				int key_ret = xplay_key_chk();
				if (key_ret != 0)
				{
					isXperiaPlay = true;
				}
				else
				{
					isXperiaPlay = false;
				}
				this.xplay_chk_cnt = this.XplayChkCnt;
			}
			else
			{
				this.xplay_chk_cnt -= 1;
			}
		}
	}

	private int jump_web_page2(string url, string err_url)
	{
		// BGM is paused and its wait counter zeroed before control passes to the plugin's web page
		// call.
		bgm_pause(1, 5);
		pause_bgm_wait_cnt = 0;
		Binding.priritec_plugin_reset();
		int inRet = Binding.jump_web_page2(url, err_url);
		Binding.priritec_plugin_end();
		return inRet;
	}

	private void otoiawase_req()
	{
		bgm_pause(1, 5);
		pause_bgm_wait_cnt = 0;
		Binding.priritec_plugin_reset();
		Binding.otoiawase_req(GameAppID);
		Binding.priritec_plugin_end();
	}

	private void news_window_init()
	{
		news_flg = 0;
	}

	private void news_window_ctrl()
	{
		// news_flg makes the request happen only once, and the plugin stays open until
		// news_window_release ends it and clears the flag. The window sits 4 pixels right of
		// view_x and 96 pixels below the camera's pixel height.
		if (news_flg == 0)
		{
			int px = view_x + 4;
			int py = (int)(Camera.main.pixelHeight - 96f);
			news_flg = 1;
			Binding.priritec_plugin_reset();
			Binding.news_req(px, py);
		}
	}

	private void news_window_release()
	{
		if (news_flg != 0)
		{
			Binding.news_release();
			Binding.priritec_plugin_end();
			news_flg = 0;
		}
	}

	private void kakin_point_set(int setPoint)
	{
		// Zero and negative amounts are ignored.
		if (setPoint > 0)
		{
			kakin_point_add(setPoint);
		}
	}

	private void kakin_point_add(int addPoint)
	{
		int nowPoint = sint_get(kakin_hensu, 0);
		nowPoint += addPoint;
		// The total is capped at 99999999 and saved to record 13 right away.
		if (nowPoint > 99999999)
		{
			nowPoint = 99999999;
		}
		sint_set(ref kakin_hensu, 0, nowPoint);
		data_idx_save_short(kakin_hensu, 13, 0, 2);
	}

	private void font_reset()
	{
		char_font_set(1);
		if (scr_hensu[260] == 0)
		{
		}
		else
		{
			char_font_set(64);
		}
		// Each matching phase or menu state reloads its own image slots, and several of these
		// checks can match in one call.
		if (gamPha == 0 && gamMod >= 2)
		{
			image_ptn_set2("set", 2, null, -1, 169, 255);
		}
		if (gamPha == 1999 || gamPha == 1998)
		{
			image_ptn_set2("set", 2, null, -1, 193, 255);
		}
		if (gamPha == 3 || gamPha == 4)
		{
			image_ptn_set2("set", 1, null, -1, 170 + logo_idx, 255);
		}
		if (gamPha == 5 || gamPha == 6 || gamPha == 7 || title_jump != 0)
		{
			image_ptn_set2("set", 3, null, -1, 195, 255);
		}
		if (scr_hensu[269] != 0 || ((mnuFlg & 16) != 0 && selMnu == 5))
		{
			image_ptn_set2("set", 19, bt_cha00_ptn, 475, 201, 255);
			image_ptn_set2("set", 20, bt_cha01_ptn, 514, 202, 255);
		}
		if (gamPha == 14 || gamPha == 18)
		{
			image_ptn_set2("set", 2, help00_ptn, 747, 192, 255);
		}
		if ((mnuFlg & 1048576) != 0)
		{
			image_ptn_set2("set", 36, null, -1, 188, 255);
			if (scr_hensu[44] == 0)
			{
				image_ptn_set2("set", 1, null, -1, 183, 255);
			}
			else
			{
				image_ptn_set2("set", 1, null, -1, 203, 255);
			}
		}
		if (bup_bg_flg)
		{
			btl_bg_set(btl_bg_no, 1);
		}
		int i;
		if (gamPha <= 7)
		{
			short[][] tmp = new short[][] { bup_01_ptn, bup_02_ptn, bup_03_ptn, bup_04_ptn };
			for (i = 0; i < 4; i++)
			{
				image_ptn_set2("set1", 4 + i, tmp[i], 618 + i * 10, 1 + i, 255);
			}
		}
		else
		{
			for (i = 0; i < 4; i++)
			{
				// bupImg values 1 to 10 select pattern entries 0 to 9 and images 0 to 9; a value
				// of 0 or above 10 leaves that slot unset.
				if (bupImg[i] > 0 && bupImg[i] <= 10)
				{
					short[][] stmp = new short[][]
					{
						bup_00_ptn,
						bup_01_ptn, 
						bup_02_ptn, 
						bup_03_ptn,
						bup_04_ptn, 
						bup_05_ptn,
						bup_06_ptn, 
						bup_07_ptn,
						bup_08_ptn,
						bup_09_ptn
					};
					image_ptn_set2("set1", 4 + i, stmp[bupImg[i] - 1], 618 + i*10, 0 + (bupImg[i] - 1), 255); 
				}
			}
		}
		if (scr_hensu[260] != 0)
		{
			map_png_set(map_png_tbl[(int)scr_hensu[260]][(int)scr_hensu[261]]);
			short[] pal = new short[]{ 0, 0, mini_map_cut_tbl[scr_hensu[260] - 1][0], mini_map_cut_tbl[scr_hensu[260] - 1][1] };
			image_ptn_set2("set", 32, pal, 783, mini_map_png_tbl[scr_hensu[260] - 1], 255);
			map_chr_img_set(scr_hensu[260]);
		}
		if (battle_flg || (btl_result_flg && gamPha == 34))
		{
			btl_bg_set(btl_back_img_no, 0);
			char_font_set(16);
			int img_flip;
			int img_rgb;
			int pal_flg;
			int img0;
			int[] rgb_s = new int[3];
			short[] pal = new short[4];
			for (i = 0; i < 9; i++)
			{
				if (mst_img_tbl[i] >= 0)
				{
					img_flip = 255;
					img_rgb = mst_img_tbl[i];
					pal_flg = mst_pal_flg[i];
					// mst_img_tbl packs the image in the low byte and img_flip in the next byte.
					// For example, 0x0203 gives img_flip 2 and image id 243, and a zero second
					// byte keeps img_flip at 255.
					if ((img_rgb >> 8 & 255) != 0 && img_rgb >= 0)
					{
						img_flip = img_rgb >> 8 & 255;
					}
					img0 = img_rgb < 0 ? -1 : img_rgb & 255;
					if (pal_flg == 0)
					{
						image_ptn_set2("set", 21 + i, pal, 411 + i * 1, 240 + img0, img_flip);
					}
					else
					{
						bool pal_sum = false;
						rgb_s[0] = 0;
						rgb_s[1] = 0;
						rgb_s[2] = 0;
						// pal_flg 1 sets the first tint value to 150 and 2 sets the third. Any
						// other nonzero value passes zero tint with pal_sum set to true.
						if (pal_flg == 1)
						{
							rgb_s[0] = 150;
						}
						else if (pal_flg == 2)
						{
							rgb_s[2] = 150;
						}
						else
						{
							pal_sum = true;
						}
						image_ptn_setRGB_sub("set", 21 + i, pal, 411 + i * 1, 240 + img0, rgb_s[0], rgb_s[1], rgb_s[2], pal_sum);
					}
				}
			}
		}
	}

	private void all_font_release()
	{
		int i;
		for (i = 0; i < 256; i++)
		{
			if (map_pat[i] != null)
			{
				map_pat[i].dispose();
				map_pat[i] = null;
				Resources.UnloadUnusedAssets();
			}
		}
		for (i = 0; i < 38; i++)
		{
			// Type 2 slots own a texture, which is destroyed directly; other types go through
			// pat_clear. Every slot's type is then reset to 0.
			if (img_type_tbl[i] != 2)
			{
				pat_clear(i);
			}
			else
			{
				if (_tex_tbl[i] != null)
				{
					UnityEngine.Object.Destroy(_tex_tbl[i].m_texture);
					_tex_tbl[i].m_texture = null;
				}
				_tex_tbl[i] = null;
			}
			Resources.UnloadUnusedAssets();
			img_type_tbl[i] = 0;
		}
		System.GC.Collect();
	}

	public void chkSpdIdWrt()
	{
		int i;
		int[] readSpdIdWrt = new int[16];
		// A zero load result skips the check. Otherwise the stored ids are rewritten only if some
		// entry differs from spdIdWrt.
		if (data_idx_load_int(ref readSpdIdWrt, 0) != 0)
		{
			for (i = 0; i < spdIdWrt.Length; i++)
			{
				if (readSpdIdWrt[i] != spdIdWrt[i])
				{
					break;
				}
			}
			if (i != spdIdWrt.Length)
			{
				data_idx_save_int(spdIdWrt, 0, 0, 16);
			}
		}
	}
}

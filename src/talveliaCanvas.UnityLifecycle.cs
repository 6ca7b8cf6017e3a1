/*
 * Runs the Unity lifecycle for the game canvas. Start picks the screen layout, allocates the
 * jagged tables, and starts the subsystems before calling TalveliaCanvas(null). Update runs the
 * game's paint passes each frame, but only while render_pause_flg allows. OnApplicationPause and
 * OnApplicationQuit shut that loop down, and a resume brings it back and shifts the game clock
 * past the time spent suspended. The file also holds soft-key label and icon state, save and data
 * path lookup, and a table-driven CRC-32 used on PNG buffers.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Thread = System.Threading.Thread;
using G = Java.Graphics;
using Java;
using IApplication = Java.IApplication;

public partial class talveliaCanvas : MonoBehaviour
{
	private void Start()
	{
		// The wide layout gives SCREEN_WIDTH 1136, SCREEN_OFS_X 88, SCREEN_CTR_X 568 and
		// SCREEN_WIDTH_OLD 284. The narrow layout gives 960, 0, 480 and 240. OnApplicationPause
		// repeats this block on resume, so both copies must change together.
		if (ViewPort.isWideScreen())
		{
			SCREEN_WIDTH = 1136;
			SCREEN_OFS_X = (short)((SCREEN_WIDTH - 960) / 2);
			SCREEN_CTR_X = (short)(SCREEN_WIDTH / 2);
			MAP_PUT_SIZE_X = 42;
			SCREEN_WIDTH_OLD = (short)(SCREEN_WIDTH / 4);
			MAP_OFS_X = -20;
		}
		else
		{
			SCREEN_WIDTH = 960;
			SCREEN_OFS_X = (short)((SCREEN_WIDTH - 960) / 2);
			SCREEN_CTR_X = (short)(SCREEN_WIDTH / 2);
			MAP_PUT_SIZE_X = 36;
			SCREEN_WIDTH_OLD = 240;
			MAP_OFS_X = -24;
		}
		// The three x positions are the centre, 160 from the left, and 160 from the right edge
		// (976 wide, 800 narrow). They depend on SCREEN_WIDTH, so they must be set after the
		// branch above.
		bup_x_tbl[0] = SCREEN_CTR_X;
		bup_x_tbl[1] = 160;
		bup_x_tbl[2] = (short)(SCREEN_WIDTH - 160);
		// The jagged tables are allocated here, before TalveliaCanvas(null) runs, so their rows exist
		// when it runs.
		ArrayDataInit();
		GameAppID = "YOUR_GAME_APP_ID";
		IApplication.iApplicationInit();
		G.CameraInit();
		// The CRC table must exist before anything calls getPngPaletteCRC, so it is built ahead of
		// TalveliaCanvas(null).
		initPngPaletteCRC();
		TalveliaCanvas(null);
		crack_flg = crack_chk();
		xplay_ctrl_init();
		kakin_req_flg = KakinReqPhaNull;
		kakin_ans_flg = 0;
		kakin_cancel_flg = 0;
		isXperiaPlay = false;
		xperiaPlayMode = 1;
		reccomend_mes_no = -1;
		reccomend_mes_wait_cnt = 0;
		pause_bgm_wait_cnt = 0;
		texResetFlg = false;
		debPauseFlg = false;
	}

	/// <summary>
	/// Saves PlayerPrefs first, then runs the same teardown as a pause. On platforms outside the
	/// listed editors and the Linux player, it ends by killing its own process.
	/// </summary>
	private void OnApplicationQuit()
	{
		PlayerPrefs.Save();
		OnApplicationPause(true);
		KeyPad.KeyPad.OnApplicationPauseSub(true);
		Thread.Sleep(10);
		if (!(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.LinuxEditor || Application.platform == RuntimePlatform.LinuxPlayer || Application.platform == RuntimePlatform.OSXEditor))
		{
			System.Diagnostics.Process.GetCurrentProcess().Kill();
		}
	}

	/// <summary>
	/// On pause, render_pause_flg -1 makes Update skip all game work. update_wait then gives the
	/// current render up to about 100 ms to finish before the music pauses and the fonts are
	/// released. On resume, render_pause_flg 20 makes Update skip 20 frames, and texResetFlg makes
	/// the first skipped frame rebuild the fonts.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			render_pause_flg = -1;
			update_wait();
			Thread.Sleep(10);
			bgm_pause(1, 5);
			all_font_release();
		}
		else
		{
			bgm_pause(0, 4);
			render_pause_flg = 20;
			// Resume re-reads the screen layout. Every field set here must match the values in
			// Start.
			if (ViewPort.isWideScreen())
			{
				SCREEN_WIDTH = 1136;
				SCREEN_OFS_X = (short)((SCREEN_WIDTH - 960) / 2);
				SCREEN_CTR_X = (short)(SCREEN_WIDTH / 2);
				MAP_PUT_SIZE_X = 42;
				SCREEN_WIDTH_OLD = (short)(SCREEN_WIDTH / 4);
				MAP_OFS_X = -20;
			}
			else
			{
				SCREEN_WIDTH = 960;
				SCREEN_OFS_X = (short)((SCREEN_WIDTH - 960) / 2);
				SCREEN_CTR_X = (short)(SCREEN_WIDTH / 2);
				MAP_PUT_SIZE_X = 36;
				SCREEN_WIDTH_OLD = 240;
				MAP_OFS_X = -24;
			}
			isXperiaPlay = false;
			xperiaPlayMode = 1;
			texResetFlg = true;
		}
		GC.Collect();
		GC.WaitForPendingFinalizers();
		Thread.Sleep(20);
		if (pause)
		{
			G.Pause(1);
		}
		else
		{
			G.Pause(0);
		}
		// pauseFlg alternates on each call, whatever the pause argument is. One call stamps
		// pauseTime. The next adds the elapsed TickCount milliseconds to startGameTime. Example:
		// stamped at 10000 and resumed at 13000, startGameTime grows by 3000, so time spent
		// suspended does not count as play time.
		if (pauseFlg)
		{
			bgm_flg = 0;
			pause_flg = 1;
			pauseFlg = false;
			pauseTime = Environment.TickCount;
		}
		else
		{
			pauseFlg = true;
			suspendTime = Environment.TickCount - pauseTime;
			startGameTime += suspendTime;
			suspendTime = 0L;
			pauseTime = 0L;
		}
		GC.Collect();
		GC.WaitForPendingFinalizers();
		Thread.Sleep(10);
	}

	/// <summary>
	/// Clears render_flg, which is the signal update_wait polls for.
	/// </summary>
	private void OnPreRender()
	{
		render_flg = 0;
	}

	private void OnRenderObject()
	{
		G.OpenGLViewStart();
		G.OpenGLViewEnd();
	}

	/// <summary>
	/// Polls in 1 ms sleeps, at most 100 times. It returns early once render_flg is anything but 1,
	/// and otherwise gives up silently after about 100 ms.
	/// </summary>
	private void update_wait()
	{
		int waitCount = 0;
		while (render_flg == 1 && waitCount < 100)
		{
			waitCount++;
			Thread.Sleep(1);
		}
	}

	private void Awake()
	{
	}

	/// <summary>
	/// targetFrameRate takes the value saved at the end of the previous Update, which is 12 from
	/// the second frame on.
	/// </summary>
	private void Update()
	{
		new_frame_rate = 12;
		Application.targetFrameRate = old_frame_rate;
		// Value -1 holds rendering for as long as the application is paused. A positive value
		// counts frames down to 0 before game passes resume.
		if (render_pause_flg == -1)
		{
			KeyPad.KeyPad.SetKeypadDisp(0);
			return;
		}
		if (render_pause_flg > 0)
		{
			KeyPad.KeyPad.SetKeypadDisp(0);
			if (texResetFlg)
			{
				font_reset();
				texResetFlg = false;
			}
			render_pause_flg--;
			return;
		}
		int joyWaitSet = 0;
		// Each pass runs one paint_exec. A pass that ends with sys_not_flip_cnt_flg still nonzero
		// and not_flip_cnt at 0 sets not_flip_cnt to 1, which forces another pass in the same
		// Unity frame. The loop ends only when not_flip_cnt is 0 after a pass.
		do
		{
			IApplication.sys_not_flip_cnt_flg = 1;
			if (not_flip_cnt > 0)
			{
				not_flip_cnt--;
			}
			// While pause_bgm_flg is set and the game is not paused, the counter climbs from 0.
			// The flag is cleared on the seventh such pass, when the counter has passed 5.
			if (pause_bgm_flg != 0 && pause_flg == 0)
			{
				if (pause_bgm_wait_cnt > 5)
				{
					pause_bgm_wait_cnt = 0;
					pause_bgm_flg = 0;
				}
				else
				{
					pause_bgm_wait_cnt++;
				}
			}
			req_bgm_ctrl();
			paint_exec(0);
			bgm_pause_ctrl();
			G.Update();
			if (IApplication.sys_not_flip_cnt_flg != 0 && not_flip_cnt == 0)
			{
				not_flip_cnt = 1;
			}
			// joy_wait is raised at most once per Update, on the first pass that leaves
			// not_flip_cnt at 1.
			if (joyWaitSet == 0 && not_flip_cnt == 1)
			{
				joy_wait = 1;
				joyWaitSet = 1;
			}
		}
		while (not_flip_cnt > 0);
		old_frame_rate = new_frame_rate;
	}

	/// <summary>
	/// Any mode other than SOFT_KEY_1 updates the second key. Setting the index a key already holds
	/// returns without a change. An index of -1 hides that key in dispSoftIcon.
	/// </summary>
	private void setSoftIcon(int mode, int idx)
	{
		if (mode == SOFT_KEY_1 && idx == Key1Icon)
		{
			return;
		}
		if (mode == SOFT_KEY_2 && idx == Key2Icon)
		{
			return;
		}
		if (mode == SOFT_KEY_1)
		{
			Key1Icon = idx;
		}
		else
		{
			Key2Icon = idx;
		}
	}

	/// <summary>
	/// Draws each soft key whose icon is not -1, as a frame, an icon and an optional text label.
	/// The first key sits at the left edge. The second sits 136 pixels in from SCREEN_WIDTH.
	/// </summary>
	private void dispSoftIcon()
	{
		int labelPtn = -1;
		if (Key1Icon != -1)
		{
			draw_ptn_sub(276, 1, 1, 0, 100);
			// Icons 0..15 use patterns 336..351, icon 16 uses pattern 410, and larger values draw
			// no icon.
			if (Key1Icon < 16)
			{
				draw_ptn_sub(336 + Key1Icon, 34, 25, 0, 100);
			}
			else if (Key1Icon == 16)
			{
				draw_ptn_sub(410, 32, 25, 0, 100);
			}
			if (Key1Icon <= 13)
			{
				labelPtn = 372 + Key1Icon;
			}
			else if (Key1Icon == 16)
			{
				labelPtn = 409;
			}
			else
			{
				labelPtn = -1;
			}
			if (labelPtn != -1)
			{
				// Centres the label near x 68. Example: a label 40 pixels wide is drawn at x 48.
				draw_ptn_sub(labelPtn, -1 + (71 - get_ptn_width(labelPtn) / 2) - 2, 80, 0, 100);
			}
		}
		if (Key2Icon != -1)
		{
			draw_ptn_sub(276, SCREEN_WIDTH - 135 - 1, 1, 0, 100);
			// The second key draws 336 + Key2Icon with no range check, unlike the first key.
			draw_ptn_sub(336 + Key2Icon, SCREEN_WIDTH - 135 - 3 + 36 - 2, 25, 0, 100);
			if (Key2Icon <= 13)
			{
				labelPtn = 372 + Key2Icon;
			}
			else if (Key2Icon == 14)
			{
				labelPtn = 375;
			}
			else if (Key2Icon == 15)
			{
				labelPtn = 408;
			}
			else
			{
				labelPtn = -1;
			}
			if (labelPtn != -1)
			{
				// Reduces to SCREEN_WIDTH - 69 - width/2. Example: at width 960, a label 40 pixels
				// wide is drawn at x 871.
				draw_ptn_sub(labelPtn, SCREEN_WIDTH - 135 - 1 - 2 + (71 - get_ptn_width(labelPtn) / 2) - 2, 80, 0, 100);
			}
		}
	}

	/// <summary>
	/// A null message is treated as empty. The == tests compare string contents, so sending the
	/// same text again returns early. The final block maps the two labels onto KeyPad system
	/// buttons: button 0 follows whichever key shows sftKeyTbl[3] or [4], and button 1 follows
	/// sftKeyTbl[2].
	/// </summary>
	private void setSoftLabel(int mode, string msg)
	{
		if (msg == null)
		{
			msg = string.Empty;
		}
		if (mode == SOFT_KEY_1 && msg == Key1Str)
		{
			return;
		}
		if (mode == SOFT_KEY_2 && msg == Key2Str)
		{
			return;
		}
		// Key2Str is cleared on every call that gets this far. After a SOFT_KEY_1 call it stays
		// null, so only a SOFT_KEY_2 call sends the second label below.
		if (Key2Str != null)
		{
			Key2Str = null;
		}
		if (mode == SOFT_KEY_1)
		{
			if (Key1Str != null)
			{
				Key1Str = null;
			}
			KeyPad.KeyPad.setSoftLabel(KeyPad.KeyPad.Label.SOFT_KEY_1, msg);
			Key1Str = msg;
		}
		else
		{
			Key2Str = msg;
		}
		if (Key2Str != null)
		{
			KeyPad.KeyPad.setSoftLabel(KeyPad.KeyPad.Label.SOFT_KEY_2, Key2Str);
		}
		if (Key1Str == sftKeyTbl[3] || Key1Str == sftKeyTbl[4])
		{
			KeyPad.KeyPad.setSystemKeyMode(0, KeyPad.KeyPad.SystemButtonMode.SOFTKEY_LEFT);
		}
		else if (Key2Str == sftKeyTbl[3] || Key2Str == sftKeyTbl[4])
		{
			KeyPad.KeyPad.setSystemKeyMode(0, KeyPad.KeyPad.SystemButtonMode.SOFTKEY_RIGHT);
		}
		else
		{
			KeyPad.KeyPad.setSystemKeyMode(0, KeyPad.KeyPad.SystemButtonMode.NONE);
		}
		// Button 1 is set to the left key only when Key1Str equals sftKeyTbl[2]. It is set to the
		// right key only when Key1Str is null and Key2Str matches.
		if (Key1Str != null)
		{
			if (Key1Str == sftKeyTbl[2])
			{
				KeyPad.KeyPad.setSystemKeyMode(1, KeyPad.KeyPad.SystemButtonMode.SOFTKEY_LEFT);
			}
		}
		else if (Key2Str != null && Key2Str == sftKeyTbl[2])
		{
			KeyPad.KeyPad.setSystemKeyMode(1, KeyPad.KeyPad.SystemButtonMode.SOFTKEY_RIGHT);
		}
		if (Key1Str != null && Key2Str != null && Key1Str != sftKeyTbl[2] && Key2Str != sftKeyTbl[2])
		{
			KeyPad.KeyPad.setSystemKeyMode(1, KeyPad.KeyPad.SystemButtonMode.NONE);
		}
		Log.debug("key1 = " + Key1Str + " key2 = " + Key2Str);
	}

	/// <summary>
	/// Allocates the rows of the jagged tables, zero-filled, at fixed sizes. Code that indexes them
	/// relies on these bounds, for example map_data as 250 by 250 and map_atr_data as 125 by 500.
	/// Outer arrays such as chr_ptn_tbl, btl_kage_data_tbl and face_ofs_tbl are not created here,
	/// so they must already exist.
	/// </summary>
	private void ArrayDataInit()
	{
		map_data = new byte[250][];
		for (int i = 0; i < map_data.Length; i++)
		{
			map_data[i] = new byte[250];
		}
		map_atr_data = new short[125][];
		for (int j = 0; j < map_atr_data.Length; j++)
		{
			map_atr_data[j] = new short[500];
		}
		map_emy_data = new sbyte[250][];
		for (int k = 0; k < map_emy_data.Length; k++)
		{
			map_emy_data[k] = new sbyte[250];
		}
		map_ex_data = new sbyte[250][];
		for (int l = 0; l < map_ex_data.Length; l++)
		{
			map_ex_data[l] = new sbyte[250];
		}
		scr_stop = new short[50][];
		for (int m = 0; m < scr_stop.Length; m++)
		{
			scr_stop[m] = new short[4];
		}
		atrWlk = new sbyte[1][];
		for (int n = 0; n < atrWlk.Length; n++)
		{
			atrWlk[n] = new sbyte[2];
		}
		map_worp = new byte[100][];
		for (int i = 0; i < map_worp.Length; i++)
		{
			map_worp[i] = new byte[10];
		}
		sav_tmp_dat = new short[5][];
		for (int i = 0; i < sav_tmp_dat.Length; i++)
		{
			sav_tmp_dat[i] = new short[82];
		}
		sav_tmp_dat_name = new string[5][];
		for (int i = 0; i < sav_tmp_dat_name.Length; i++)
		{
			sav_tmp_dat_name[i] = new string[4];
		}
		map_item_max_keep_tbl = new byte[4][];
		for (int i = 0; i < map_item_max_keep_tbl.Length; i++)
		{
			map_item_max_keep_tbl[i] = new byte[2];
		}
		// The outer length is the value of the constant STATUS_KCHECK_NOCHECK, with five strings
		// per row.
		quest_setumei_tbl = new string[STATUS_KCHECK_NOCHECK][];
		for (int i = 0; i < quest_setumei_tbl.Length; i++)
		{
			quest_setumei_tbl[i] = new string[5];
		}
		map_mon_put_dat = new short[6][];
		for (int i = 0; i < map_mon_put_dat.Length; i++)
		{
			map_mon_put_dat[i] = new short[2];
		}
		map_mon_pat_tbl = new short[3][];
		for (int i = 0; i < map_mon_pat_tbl.Length; i++)
		{
			map_mon_pat_tbl[i] = new short[6];
		}
		_tex_size = new short[38][];
		for (int i = 0; i < _tex_size.Length; i++)
		{
			_tex_size[i] = new short[2];
		}
		btl_emy_pos_ofs = new short[6][];
		for (int i = 0; i < btl_emy_pos_ofs.Length; i++)
		{
			btl_emy_pos_ofs[i] = new short[2];
		}
		one_draw_efe_idx = new short[10][];
		for (int i = 0; i < one_draw_efe_idx.Length; i++)
		{
			one_draw_efe_idx[i] = new short[2];
		}
		btl_get_skill = new short[4][];
		for (int i = 0; i < btl_get_skill.Length; i++)
		{
			btl_get_skill[i] = new short[30];
		}
		ran_move_tag_pos = new short[7][];
		for (int i = 0; i < ran_move_tag_pos.Length; i++)
		{
			ran_move_tag_pos[i] = new short[2];
		}
		atk_btl_dat_keep = new short[2][];
		for (int i = 0; i < atk_btl_dat_keep.Length; i++)
		{
			atk_btl_dat_keep[i] = new short[3];
		}
		lvup_cnt = new byte[4][];
		for (int i = 0; i < lvup_cnt.Length; i++)
		{
			lvup_cnt[i] = new byte[4];
		}
		lvup_ani = new byte[4][];
		for (int i = 0; i < lvup_ani.Length; i++)
		{
			lvup_ani[i] = new byte[4];
		}
		lvup_ani2 = new byte[4][];
		for (int i = 0; i < lvup_ani2.Length; i++)
		{
			lvup_ani2[i] = new byte[4];
		}
		btl_mon_ev_cnt = new byte[6][];
		for (int i = 0; i < btl_mon_ev_cnt.Length; i++)
		{
			btl_mon_ev_cnt[i] = new byte[26];
		}
		// Three levels of allocation: 336 entries, each with 6 rows of 3 values.
		btl_dam_moji = new sbyte[336][][];
		for (int i = 0; i < btl_dam_moji.Length; i++)
		{
			btl_dam_moji[i] = new sbyte[6][];
			for (int j = 0; j < btl_dam_moji[i].Length; j++)
			{
				btl_dam_moji[i][j] = new sbyte[3];
			}
		}
		btl_chr_move_req_pos = new short[10][];
		for (int i = 0; i < btl_chr_move_req_pos.Length; i++)
		{
			btl_chr_move_req_pos[i] = new short[2];
		}
		btl_chr_move_req_mode = new sbyte[10][];
		for (int i = 0; i < btl_chr_move_req_mode.Length; i++)
		{
			btl_chr_move_req_mode[i] = new sbyte[4];
		}
		btl_chr_req_mov_dat = new sbyte[10][];
		for (int i = 0; i < btl_chr_req_mov_dat.Length; i++)
		{
			btl_chr_req_mov_dat[i] = new sbyte[3];
		}
		btl_chr_stat_counter = new byte[10][];
		for (int i = 0; i < btl_chr_stat_counter.Length; i++)
		{
			btl_chr_stat_counter[i] = new byte[28];
		}
		btl_stat_chk_start_cnt = new byte[10][];
		for (int i = 0; i < btl_stat_chk_start_cnt.Length; i++)
		{
			btl_stat_chk_start_cnt[i] = new byte[28];
		}
		btl_stat_chk_max_cnt = new byte[10][];
		for (int i = 0; i < btl_stat_chk_max_cnt.Length; i++)
		{
			btl_stat_chk_max_cnt[i] = new byte[28];
		}
		req_dam_tbl = new short[336][];
		for (int i = 0; i < req_dam_tbl.Length; i++)
		{
			req_dam_tbl[i] = new short[10];
		}
		btl_emy_skill = new short[6][];
		for (int i = 0; i < btl_emy_skill.Length; i++)
		{
			btl_emy_skill[i] = new short[5];
		}
		move_pos_x = new short[12][];
		for (int i = 0; i < move_pos_x.Length; i++)
		{
			move_pos_x[i] = new short[16];
		}
		move_pos_y = new short[12][];
		for (int i = 0; i < move_pos_y.Length; i++)
		{
			move_pos_y[i] = new short[16];
		}
		move_spd = new short[12][];
		for (int i = 0; i < move_spd.Length; i++)
		{
			move_spd[i] = new short[16];
		}
		move_wait = new short[12][];
		for (int i = 0; i < move_wait.Length; i++)
		{
			move_wait[i] = new short[16];
		}
		move_muki = new byte[12][];
		for (int i = 0; i < move_muki.Length; i++)
		{
			move_muki[i] = new byte[16];
		}
		move_jmp = new byte[12][];
		for (int i = 0; i < move_jmp.Length; i++)
		{
			move_jmp[i] = new byte[16];
		}
		move_pyon_cnt = new byte[12][];
		for (int i = 0; i < move_pyon_cnt.Length; i++)
		{
			move_pyon_cnt[i] = new byte[16];
		}
		move_flg_set = new int[12][];
		for (int i = 0; i < move_flg_set.Length; i++)
		{
			move_flg_set[i] = new int[16];
		}
		move_flg_clr = new int[12][];
		for (int i = 0; i < move_flg_clr.Length; i++)
		{
			move_flg_clr[i] = new int[16];
		}
		move_pyon_rot = new byte[12][];
		for (int i = 0; i < move_pyon_rot.Length; i++)
		{
			move_pyon_rot[i] = new byte[16];
		}
		move_ang = new byte[12][];
		for (int i = 0; i < move_ang.Length; i++)
		{
			move_ang[i] = new byte[16];
		}
		move_ang_cnt = new byte[12][];
		for (int i = 0; i < move_ang_cnt.Length; i++)
		{
			move_ang_cnt[i] = new byte[16];
		}
		move_pru_cnt = new byte[12][];
		for (int i = 0; i < move_pru_cnt.Length; i++)
		{
			move_pru_cnt[i] = new byte[16];
		}
		move_efe_para = new byte[12][][];
		for (int i = 0; i < move_efe_para.Length; i++)
		{
			move_efe_para[i] = new byte[16][];
			for (int j = 0; j < move_efe_para[i].Length; j++)
			{
				move_efe_para[i][j] = new byte[5];
			}
		}
		wk_move_efe_para = new byte[16][];
		for (int i = 0; i < wk_move_efe_para.Length; i++)
		{
			wk_move_efe_para[i] = new byte[5];
		}
		move_snd_para = new byte[12][][];
		for (int i = 0; i < move_snd_para.Length; i++)
		{
			move_snd_para[i] = new byte[16][];
			for (int j = 0; j < 16; j++)
			{
				move_snd_para[i][j] = new byte[2];
			}
		}
		wk_move_snd_para = new byte[16][];
		for (int i = 0; i < wk_move_snd_para.Length; i++)
		{
			wk_move_snd_para[i] = new byte[2];
		}
		// These three tables get 12 by 16 slots of one inner row each, but the row itself stays
		// null. Only the wk_ work copies allocate their two-value rows.
		move_fset_para = new short[12][][][];
		for (int i = 0; i < move_fset_para.Length; i++)
		{
			move_fset_para[i] = new short[16][][];
			for (int j = 0; j < 16; j++)
			{
				move_fset_para[i][j] = new short[1][];
			}
		}
		wk_move_fset_para = new short[16][][];
		for (int i = 0; i < wk_move_fset_para.Length; i++)
		{
			wk_move_fset_para[i] = new short[1][];
			for (int j = 0; j < 1; j++)
			{
				wk_move_fset_para[i][j] = new short[2];
			}
		}
		move_hset_para = new short[12][][][];
		for (int i = 0; i < move_hset_para.Length; i++)
		{
			move_hset_para[i] = new short[16][][];
			for (int j = 0; j < 16; j++)
			{
				move_hset_para[i][j] = new short[1][];
			}
		}
		wk_move_hset_para = new short[16][][];
		for (int i = 0; i < wk_move_hset_para.Length; i++)
		{
			wk_move_hset_para[i] = new short[1][];
			for (int j = 0; j < 1; j++)
			{
				wk_move_hset_para[i][j] = new short[2];
			}
		}
		move_cmd_para = new short[12][][][];
		for (int i = 0; i < move_cmd_para.Length; i++)
		{
			move_cmd_para[i] = new short[16][][];
			for (int j = 0; j < 16; j++)
			{
				move_cmd_para[i][j] = new short[1][];
			}
		}
		wk_move_cmd_para = new short[16][][];
		for (int i = 0; i < wk_move_cmd_para.Length; i++)
		{
			wk_move_cmd_para[i] = new short[1][];
			for (int j = 0; j < 1; j++)
			{
				wk_move_cmd_para[i][j] = new short[2];
			}
		}
		wk_move_cmd_para = new short[16][][];
		for (int i = 0; i < wk_move_cmd_para.Length; i++)
		{
			wk_move_cmd_para[i] = new short[1][];
			for (int j = 0; j < 1; j++)
			{
				wk_move_cmd_para[i][j] = new short[2];
			}
		}
		worp_para = new int[100][];
		for (int i = 0; i < worp_para.Length; i++)
		{
			worp_para[i] = new int[4];
		}
		uin_posi = new short[4][];
		for (int i = 0; i < uin_posi.Length; i++)
		{
			uin_posi[i] = new short[4];
		}
		top_msg_tbl = new short[30][];
		for (int i = 0; i < top_msg_tbl.Length; i++)
		{
			top_msg_tbl[i] = new short[8];
		}
		eat_keep_data = new int[4][];
		for (int i = 0; i < eat_keep_data.Length; i++)
		{
			eat_keep_data[i] = new int[2];
		}
		// Each ply_ table gets a single outer slot whose row is still null, to be filled later.
		ply_efe_data = new short[1][][];
		ply_img_data = new short[1][][];
		ply_mov_data = new short[1][][];
		ply_rol_data = new short[1][][];
		ply_en_data = new short[1][][];
		ply_si_data = new short[1][][];
		ply_km_data = new short[1][][];
		ply_li_data = new short[1][][];
		ply_lip_data = new short[1][][];
		line_cnt_keep = new short[1][][];
		ply_img_no = new byte[1][];
		ply_cut_no = new byte[1][];
		ply_efe_size = new byte[1][];
		ply_img_size = new byte[1][];
		ply_mov_size = new byte[1][];
		ply_rol_size = new byte[1][];
		ply_en_size = new byte[1][];
		ply_si_size = new byte[1][];
		ply_km_size = new byte[1][];
		ply_li_size = new byte[1][];
		ply_lip_size = new byte[1][];
		efe_ani_cnt = new short[150][];
		for (int i = 0; i < efe_ani_cnt.Length; i++)
		{
			efe_ani_cnt[i] = new short[41];
		}
		efe_ani_idx = new short[150][];
		for (int i = 0; i < efe_ani_idx.Length; i++)
		{
			efe_ani_idx[i] = new short[41];
		}
		img_req_data = new short[100][];
		for (int i = 0; i < img_req_data.Length; i++)
		{
			img_req_data[i] = new short[8];
		}
		si_req_data = new short[64][];
		for (int i = 0; i < si_req_data.Length; i++)
		{
			si_req_data[i] = new short[12];
		}
		li_req_data = new short[100][];
		for (int i = 0; i < li_req_data.Length; i++)
		{
			li_req_data[i] = new short[5];
		}
		li_chk_buff = new short[90][];
		for (int i = 0; i < li_chk_buff.Length; i++)
		{
			li_chk_buff[i] = new short[100];
		}
		li_other_data = new short[90][];
		for (int i = 0; i < li_other_data.Length; i++)
		{
			li_other_data[i] = new short[6];
		}
		km_req_data = new short[10][];
		for (int i = 0; i < km_req_data.Length; i++)
		{
			km_req_data[i] = new short[13];
		}
		en_req_data = new short[30][];
		for (int i = 0; i < en_req_data.Length; i++)
		{
			en_req_data[i] = new short[11];
		}
		req_chk_buff = new short[100][];
		for (int i = 0; i < req_chk_buff.Length; i++)
		{
			req_chk_buff[i] = new short[2];
		}
		monster_dat_tbl = new short[6][];
		for (int i = 0; i < monster_dat_tbl.Length; i++)
		{
			monster_dat_tbl[i] = new short[20];
		}
		steal_end_chk = new bool[6][];
		for (int i = 0; i < steal_end_chk.Length; i++)
		{
			steal_end_chk[i] = new bool[2];
		}
		btl_mon_ev_chk = new bool[6][];
		for (int i = 0; i < btl_mon_ev_chk.Length; i++)
		{
			btl_mon_ev_chk[i] = new bool[26];
		}
		bd_ofx = new short[10][];
		for (int i = 0; i < bd_ofx.Length; i++)
		{
			bd_ofx[i] = new short[4];
		}
		bd_ofy = new short[10][];
		for (int i = 0; i < bd_ofy.Length; i++)
		{
			bd_ofy[i] = new short[4];
		}
		bd_ofr = new short[10][];
		for (int i = 0; i < bd_ofr.Length; i++)
		{
			bd_ofr[i] = new short[4];
		}
		bd_mvx = new short[10][];
		for (int i = 0; i < bd_mvx.Length; i++)
		{
			bd_mvx[i] = new short[4];
		}
		bd_mvy = new short[10][];
		for (int i = 0; i < bd_mvy.Length; i++)
		{
			bd_mvy[i] = new short[4];
		}
		bd_mvr = new short[10][];
		for (int i = 0; i < bd_mvr.Length; i++)
		{
			bd_mvr[i] = new short[4];
		}
		bd_flg = new short[10][];
		for (int i = 0; i < bd_flg.Length; i++)
		{
			bd_flg[i] = new short[4];
		}
		// Frame codes of the character sheet: rows 0..38 walk (steps 1, 0, 1, 2 of each facing's
		// three cells), rows 39..47 stand (the middle cell of the party rows 30..38).
		int[] walk = { 1, 0, 1, 2 };
		for (int r = 0; r < chr_ptn_tbl.Length; r++)
		{
			chr_ptn_tbl[r] = new int[16];
			for (int muki = 0; muki < 4; muki++)
			{
				for (int k = 0; k < 4; k++)
				{
					// Example: row 2, facing 1, step 0 gives 2*16 + 3 + 1 = 36. Row 40, facing 0
					// gives 31*16 + 1 = 497, which is the middle cell of row 31.
					chr_ptn_tbl[r][muki * 4 + k] = (r < 39) ? r * 16 + muki * 3 + walk[k] : (r - 9) * 16 + muki * 3 + 1;
				}
			}
		}
		for (int i = 0; i < btl_kage_data_tbl.Length; i++)
		{
			btl_kage_data_tbl[i] = new int[] { 0, 0, 40 };
		}
		for (int i = 0; i < item_effect_no_tbl.Length; i++)
		{
			item_effect_no_tbl[i] = new int[] { 0, 1, 0, 0 };
		}
		// face_pos_tbl and face_wa_tbl are indexed with face_ofs_tbl's length, so they must be at
		// least that long.
		for (int i = 0; i < face_ofs_tbl.Length; i++)
		{
			face_ofs_tbl[i] = new short[2];
			face_pos_tbl[i] = new short[4];
			face_wa_tbl[i] = new short[2];
		}
		// The monster book and the quests in number order; every effect request slot free (-1).
		for (int i = 0; i < mon_zukan_narabi_tbl.Length; i++)
		{
			mon_zukan_narabi_tbl[i] = (short)i;
		}
		for (int i = 0; i < quest_narabi_tbl.Length; i++)
		{
			quest_narabi_tbl[i] = (short)i;
		}
		for (int i = 0; i < efe_buff_data_efe_no.Length; i++)
		{
			efe_buff_data_efe_no[i] = -1;
		}
		// Experience from level i to the next: 20 from the first, growing with the square.
		for (int i = 0; i < ply_next_lv.Length; i++)
		{
			// Example: i 0 gives 20, i 1 gives 80, i 2 gives 180.
			ply_next_lv[i] = (i + 1) * (i + 1) * 20;
		}
		// The party's battle patterns (bt_cha00 475..513 in set_201, bt_cha01 514..533 in set_202),
		// whose sizes are the members' sizes in battle: frames of 64x96, 8 a row.
		short[][] chaPtn = { bt_cha00_ptn, bt_cha01_ptn };
		for (int n = 0; n < chaPtn.Length; n++)
		{
			// Each entry is four shorts: x, y, width and height. Example: frame 9 sits at x 64, y
			// 96.
			for (int i = 0; i < chaPtn[n].Length / 4; i++)
			{
				chaPtn[n][i * 4] = (short)(i % 8 * 64);
				chaPtn[n][i * 4 + 1] = (short)(i / 8 * 96);
				chaPtn[n][i * 4 + 2] = 64;
				chaPtn[n][i * 4 + 3] = 96;
			}
		}
	}

	/// <summary>
	/// Drops the last five characters of Application.dataPath and then its final path segment, and
	/// uses a Documents folder beside it if one exists. Otherwise it falls back to
	/// Assets/Resources/Save, which is created on demand when Assets/Resources exists relative to
	/// the working directory. Next comes persistentDataPath. If none of these exist, it returns an
	/// empty string. The trimmed path must still contain a '/', or Substring throws.
	/// </summary>
	public static string getSaveDataPath()
	{
		string text = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
		text = text.Substring(0, text.LastIndexOf('/'));
		if (Directory.Exists(text + "/Documents/"))
		{
			return text + "/Documents/";
		}
		if (Directory.Exists("Assets/Resources/"))
		{
			if (!Directory.Exists("Assets/Resources/Save/"))
			{
				Directory.CreateDirectory("Assets/Resources/Save/");
			}
			return "Assets/Resources/Save/";
		}
		if (Directory.Exists(Application.persistentDataPath))
		{
			return Application.persistentDataPath + "/";
		}
		return string.Empty;
	}

	/// <summary>
	/// Paths are relative, under a Data/ folder, and each requested path is logged.
	/// </summary>
	public static string getResDataPath(string fileName)
	{
		string text = "Data/" + fileName;
		Log.debug(text);
		return text;
	}

	public static string getDataPath()
	{
		return "Data/";
	}

	/// <summary>
	/// Returns the index of the first byte of the first match of the four-byte sequence, or -1 if
	/// there is none, including for an empty buffer. The bounds test comes after the first byte
	/// compare but before the next three reads, so a partial match at the end never reads past the
	/// buffer.
	/// </summary>
	private int getPngPaletteSignature(byte[] buf)
	{
		int result = -1;
		int length = buf.Length;
		for (int i = 0; i < length; i++)
		{
			if (buf[i] == 80 && i + 3 < length && buf[i + 1] == 76 && buf[i + 2] == 84 && buf[i + 3] == 69)
			{
				result = i;
				break;
			}
		}
		return result;
	}

	private void initPngPaletteCRC()
	{
		// Builds the standard reflected CRC-32 lookup table. Entry n is n shifted right eight
		// times, XORed with the polynomial 0xEDB88320 whenever the low bit is 1.
		crc_table = new uint[256u];
		for (uint n = 0u; n < 256; n++)
		{
			uint crc = n;
			for (uint k = 0u; k < 8; k++)
			{
				if ((crc & 1u) != 0u)
				{
					crc = (crc >> 1) ^ 0xEDB88320u;
				}
				else
				{
					crc >>= 1;
				}
			}
			crc_table[n] = crc;
		}
	}

	/// <summary>
	/// Runs the table-driven CRC-32 over chunk_size bytes starting at chunk_start, with the usual
	/// all-ones start value and final inversion. A chunk_size of 0 returns 0. initPngPaletteCRC
	/// must run first, or crc_table is null.
	/// </summary>
	private uint getPngPaletteCRC(byte[] buf, int chunk_start, int chunk_size)
	{
		uint crc = uint.MaxValue;
		for (int i = chunk_start; i < chunk_start + chunk_size; i++)
		{
			crc = crc_table[(crc ^ (uint)buf[i]) & 0xFF] ^ (crc >> 8);
		}
		crc ^= uint.MaxValue;
		return crc;
	}
}

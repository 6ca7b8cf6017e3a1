/*
 * Runs one frame of the turn-based battle screen as a state machine keyed by btl_pha, so it
 * expects to be called once per frame. Waits are spread across calls through fields such as
 * btlaniTime, moji_time and efe_chk_cnt. Before the switch it handles debug shortcuts, the
 * in-battle menu, the auto-battle toggle and backing out of selection phases. A turn flows from
 * setup (0, 1) through monster event checks (29, 30) and start-of-turn effects (26), then command
 * and target choice (2, 6, 7, 8, 9), the action and its wrap-up (32, 5), and finally a reorder of
 * btl_act_que_tbl, whose entry 0 is treated throughout as the acting character. Victory, escape
 * and defeat pass through phases 12, 27, 16 to 19 and 28, which return to the map by setting
 * gamPha.
 */
using UnityEngine;
using Java;
using KeyPad;

public partial class talveliaCanvas : MonoBehaviour
{
	//=========================================================
	// 戦闘画面メイン処理
	//=========================================================
	void btl_main()
	{
		// Locals are scratch space for this call only; anything that must survive to the next
		// frame is kept in fields. cpu_cnt becomes 1 only when auto battle is switched on during
		// this call, and the selection phases copy that into btl_auto_chg_flg.
		int tokke_cnt = 0;
		int i = 0, j = 0, k = 0, chr_idx = 0, cpu_cnt = 0, idx = 4, num = 0;
		int ran_skill_skip_cnt = 0;
		int wkcnt = 0, wkcnt2 = 0, wkcnt3 = 0, wkcnt4 = 0;
		int rand = 0, rand2 = 0;
		int loop_flg = 0;
		int type = 0;
		int tally_idx = 0;
		bool not_skip_flg = false;
		bool ev_flg = false;
		bool decide_flg = false;
		bool skl_flg = false;
		bool next_flg = false;

		// btl_rnd gets a fresh srnd()%100 roll on every call, before any phase logic runs.
		btl_rnd = srnd() % 100;

		// In debug mode, either input bit 3 or bit 1 writes STATUS_KCHECK_NOCHECK into
		// scr_hensu[6].
		if( IApplication.DebugMode() && (joyTrg&((1<<3)|(1<<1))) != 0 )
		{
			scr_hensu[6] = STATUS_KCHECK_NOCHECK;
		}

		if( IApplication.DebugMode() )
		{
			// The touch area is enabled only around the two debug button checks and disabled again
			// below under the same sys_save[12] condition, so the two calls stay paired.
			if( sys_save[12] != 0 && isXperiaPlay == false )
			{
				KeyPad.KeyPad.EnableTouchArea();
			}
			// Debug button 0, or input bit 7, kills every living enemy at once. It is ignored
			// during phases 5 and 26 or when no enemy is alive. Each kill zeroes the animation
			// timers and forces phase 5, so the turn wrap-up runs next.
			if( KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X+debug_btn_pos_tbl[0][0],debug_btn_pos_tbl[0][1],
											  debug_btn_pos_tbl[0][2],debug_btn_pos_tbl[0][3],-1) ||
				(joyTrg&(1<<7))!=0 )
			{
				if( living_chr_get(1) > 0 && btl_pha != 5 && btl_pha != 26 )
				{
					for( i = btl_ply_max ; i < btl_chr_max ; i++ )
					{
						if( btl_chr_hp[i] > 0 )
						{
							btl_death_set(i,0);
							int tmp;
							btlaniTime = (sbyte)(tmp = 0);
							dam_ani_time = tmp;
							double_atk_death_time = -1;
							moji_time = 0;
							startbtlaniTime = 0;
							btlemyTime = 0;
							btl_pha = 5;
							btl_msg_log_clear();
						}
					}
				}
			}
			// Debug button 2 applies the same forced death to every living party member instead.
			if( KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X+debug_btn_pos_tbl[2][0],debug_btn_pos_tbl[2][1],
											  debug_btn_pos_tbl[2][2],debug_btn_pos_tbl[2][3],-1) )
			{
				if( living_chr_get(1) > 0 && btl_pha != 5 && btl_pha != 26 )
				{
					for( i = 0 ; i < btl_ply_max ; i++ )
					{
						if( btl_chr_hp[i] > 0 )
						{
							btl_death_set(i,0);
							int tmp;
							btlaniTime = (sbyte)(tmp = 0);
							dam_ani_time = tmp;
							double_atk_death_time = -1;
							moji_time = 0;
							startbtlaniTime = 0;
							btlemyTime = 0;
							btl_pha = 5;
							btl_msg_log_clear();
						}
					}
				}
			}
			if( sys_save[12] != 0 && isXperiaPlay == false )
			{
				KeyPad.KeyPad.DisableTouchArea();
			}
		}
		// With scr_hensu[585] at 0 the system menu can be reached. While mnuFlg is non-zero the
		// battle update is skipped entirely and menu_ctrl runs instead; value 32, the one set just
		// below, also requests a map redraw.
		if( scr_hensu[585] == 0 )
		{
			if( mnuFlg != 0 )
			{
				if( mnuFlg == 32 )
					{ map_rewrite_flg = 1; }
				menu_ctrl();
				return;
			}
			else if( btl_pha == 2 && (joyTrg&(1<<21)) != 0 && btl_menu_flg && !btl_auto_flg && narabi_win_flg == false )
			{
				// Input bit 21 opens the menu only during command selection (phase 2), while the
				// command menu is up, auto battle is off and narabi_win_flg is clear. gamPha and
				// bgm_no are saved in bk_gamPha and bk_bgm, and the cursor fields are reset so the
				// menu starts from its first entries.
				snd_req_sub( 17, 1 );
				sftKeyChg  = 3;
				sftKeyChg2 = 0;
				scr_hensu[7] = 1;
				selMnu = 7;
				cur_col = 0;
				show_stat_sel = 0;
				show_chr = 0;
				show_skill_flg = 0;
				show_chr_sel = 0;
				item_chg_flg = 0;
				mnuFlg = 32;
				itemIdxSta = 0;
				itemIdx = 0;
				show_chr = 0;
				selCurPos = -1;
				selPos = 0;
				item_use_mode = 0;
				bk_gamPha = gamPha;
				bk_bgm = bgm_no;
				selOpt = 0;
				help_idx = 255;
				help_sub_idx = help_idx_sta = 0;
				not_flip_cnt = 1;
				btl_jump = 1;
				selSys = 1;
				selGrp = 0;
				sftKeyChg2 = 9;
				sel_ctrl_sub_init(1, selSys, 4, 1,
								  1);
				gamPha = sys_menu_chg_pha[1];
				btl_msg_log_clear();
				sync_time = 90;
			}
			// Returning here keeps the battle from advancing on the frame the menu opens.
			if( mnuFlg != 0 ) { return; }
		}
		// Input bit 22 toggles auto battle while a battle is running, not ending and not locked by
		// auto_kinshi_flg, which ACT_END sets during chained stun skills. Switching it on sets
		// cpu_cnt to 1 for this call only.
		if( battle_flg && !battle_end_flg &&
			!auto_kinshi_flg && (joyTrg&(1<<22)) != 0 )
		{
			btl_auto_flg = !btl_auto_flg;
			sftKeyChg2 = 6;
			btl_auto_flg_chg_chk_flg = true;
			if( btl_auto_flg == true )
			{
				sftKeyChg  = 0;
				sftKeyChg2 = 16;
				cpu_cnt = 1;
			}
			ply_stat_draw_flg = 2;
		}
		// A selection phase (6, 7, 8 or 9) set btl_auto_chg_flg on an earlier call when auto was
		// just switched on. Here it drops the actor's decided bits 2 and 28 and returns to command
		// selection, so the automatic choice in phase 2 takes over. The command cursor is reset
		// only for a party member.
		if( btl_auto_chg_flg == true )
		{
			btl_auto_chg_flg = false;
			btl_chr_flg[(int)btl_act_que_tbl[0]] &= ~(1<<2|1<<28);//戦闘中フラグ設定/解除
			btl_pha = 2;
			btl_moji_flg &= ~((1<<22)|(1<<9));
			if( btl_act_que_tbl[0] < btl_ply_max )
			{
				sel_ctrl_init( 0, selBtl, 5 );
			}
		}
		// Input bit 9 is the semi-auto key. When no semi-auto run is active, it backs a party
		// member out of target, area, item or skill selection (phases 6, 7, 8, 9 and 22) to
		// command selection, clearing the decided bits and the return stack index ret_btl_pha_idx.
		if ((joyTrg & (1 << 9)) != 0)
		{
			if( semi_auto_flg == false && btl_act_que_tbl[0] < btl_ply_max )
			{
				if( (btl_pha == 7) ||
					(btl_pha == 6) ||
					(btl_pha == 22) ||
					(btl_pha == 8) ||
					(btl_pha == 9) )
				{
					btl_chr_flg[(int)btl_act_que_tbl[0]] &= ~(1<<2|1<<28);//戦闘中フラグ設定/解除
					btl_pha = 2;
					btl_moji_flg &= ~((1<<22)|(1<<9));
					skillIdxSta = 0;
					ret_btl_pha_idx = 0;
					ply_stat_draw_flg = 1;
				}
			}
		}
		// During phase 1, btl_act_save keeps its previous value.
		if( btl_pha != 1 ) { btl_act_save = btl_act_que_tbl[0]; }
		switch(btl_pha)
		{
		// Battle start sets up the command cursor. In battles with btl_esc_flg set it rolls each
		// of the six btl_mst_skl_tbl_no counters to 0..2, then falls through to phase 1 on the
		// same call.
		case 0:
			btl_pha = 1;
			sel_ctrl_sub_init(2, selBtl, 6, 3,
							  1);
			btlaniTime = 0;
			btl_moji_flg = 0;
			if( btl_esc_flg )
			{
				for( i = 0 ; i < 6 ; i++ )
				{
					btl_mst_skl_tbl_no[i] = (byte)( srnd()%3 );
				}
			}
			non_death_flg = false;
			ply_stat_draw_flg = 1;
			goto case 1;

		// Waits until act_chr_flg is set, nothing is hidden, no message is showing, no move is
		// running and the screen offset has settled, plus five more calls counted by
		// btl_img_chg_timer. efe_chk_cnt counts calls spent here; past 200 the blocking state is
		// cleared by force so the wait ends.
		case 1://初期化
			efe_chk_cnt++;
			if( efe_chk_cnt > 200 )
			{
				moji_time = 0;
				btl_msg_log_clear();
				kakure_end_flg = false;
				chr_move_flg   = false;
				btl_scr_ofs_x = btl_scr_ofs_x_sub;
			}
			if( act_chr_flg && !kakure_end_flg && moji_time == 0 &&
				chr_move_flg == false )
			{
				if( btl_img_chg_timer < 5 )
				{
					btl_img_chg_timer++;
				}
				else if( btl_scr_ofs_x == btl_scr_ofs_x_sub )
				{
					// Once ready, per-turn data is reset and the item 359 checks run for the
					// actor. Armour 359 gives a 15% chance of raging_flg, which makes phase 2
					// choose a normal attack automatically. Weapon 359 clears btl_act_kago_idx.
					// sp_hendou_hp_chk_init is followed later by sp_hendou_hp_chk_exec in phases
					// 26 and 5.
					efe_chk_cnt = 0;
					btl_pha = 29;
					btl_data_ini();
					if( chr_amr_chk(btl_act_que_tbl[0],359) != 0 && srnd() % 100 < 15 )
					{
						raging_flg = true;
					}
					if( chr_wep_chk( btl_act_que_tbl[0], 359 ) != 0 )
					{
						btl_act_kago_idx = -1;
					}
					sp_hendou_hp_chk_init();
					goto case 29;
				}
			}
			break;

		// MON_EV scans each enemy's btl_mon_thk_tbl row for a triggered event. A row holds 6-value
		// entries starting at index 1: [0] condition type, [1] its parameter, [2] action code (101
		// and up are events run in phase 30), [3] and [4] extra parameters, and [5] a use limit.
		// Entry j starts at 1 + j*6, so entry 2 starts at index 13.
		case 29://MON_EV
			startbtlaniTime = 0;
			btl_effect = 0;
			for( i = 0 ; i < btl_emy_max ; i++ )
			{
				for( j = 0 ; ; j++ )
				{
					loop_flg = 0;
					// Dead enemies, and enemies whose action is already decided (bit 2), set
					// chr_idx to -1, which moves the outer loop on to the next enemy.
					if( btl_chr_hp[btl_ply_max+i] <= 0 ||
						(btl_chr_flg[btl_ply_max+i] & (1<<2)) != 0 )
					{
						chr_idx = -1;
						break;
					}
					//ループ回避-->
					if( 1 + (j * 6) >= btl_mon_thk_tbl[ btl_mst_thk[i] ].Length )
					{
						if( IApplication.DebugMode() )
						{
							Log.debug("BTL_PHA_EVENT_CHK 無限ループ回避処理実行");
						}
						// A row with no terminator entry ends here as if the enemy had no event.
						chr_idx = -1;
						break;
					}
					//ループ回避<--
					chr_idx = btl_mon_thk_tbl[ btl_mst_thk[i] ][1 + (j * 6)+0];
					num     = btl_mon_thk_tbl[ btl_mst_thk[i] ][1 + (j * 6)+1];
					if( btl_mon_ev_chk[i][j] == false )
					{
						switch(chr_idx)
						{
						// HP threshold in percent. With 5000 max HP and num 30 it matches at 1500
						// HP or less, on anyone's turn.
						case 1:
							if( btl_chr_hp[btl_ply_max+i] <=
								btl_chr_hp_max[btl_ply_max+i]*num/100 )
								{ loop_flg = 1; }
							break;

						// Matches whenever this enemy's btl_chr_turn is a multiple of num (for num
						// 3: 3, 6, 9, ...), but only while this enemy is the one acting.
						case 2:
							if( (btl_chr_turn[btl_ply_max+i]%num) == 0 &&
								i+btl_ply_max == btl_act_que_tbl[0] )
								{ loop_flg = 1; }
							break;

						// Matches on exactly turn num of this enemy, on its own action.
						case 11:
							if( btl_chr_turn[btl_ply_max+i]==num &&
								i+btl_ply_max == btl_act_que_tbl[0] )
								{ loop_flg = 1; }
							break;

						// Same HP percentage test as type 1, but only on this enemy's own action.
						case 9:
							if( btl_chr_hp[btl_ply_max+i] <=
								btl_chr_hp_max[btl_ply_max+i]*num/100 &&
								i+btl_ply_max == btl_act_que_tbl[0] )
								{ loop_flg = 1; }
							break;

						// Matches when any btl_chr_death_turn entry (one per enemy slot) reaches
						// num, on this enemy's own action.
						case 12: //n番目に倒された数が達しているか
							for (k = 0; k < (btl_chr_max - btl_ply_max); k++)
							{
								if (btl_chr_death_turn[k] >= num &&
									i + btl_ply_max == btl_act_que_tbl[0])
								{ loop_flg = 1; }
							}
							break;

						// Counts living party members with flag bit 13 and matches when the count
						// reaches num, on this enemy's action.
						case 13:
							if( i+btl_ply_max == btl_act_que_tbl[0] )
							{
								wkcnt = 0;
								for( wkcnt2 = 0 ; wkcnt2 < btl_ply_max ; wkcnt2++ )
								{
									if( btl_chr_hp[wkcnt2] > 0 && (btl_chr_flg[wkcnt2]&(1<<13)) != 0 )
									{
										wkcnt++;
									}
								}
								if( wkcnt >= num )
								{
									loop_flg = 1;
								}
							}
							break;

						// Matches when living_chr_get(1) is num or fewer, on this enemy's action.
						case 4:
							if( living_chr_get(1) <= num &&
								i+btl_ply_max == btl_act_que_tbl[0] )
								{ loop_flg = 1; }
							break;

						// Counts party slots that are down and whose member id
						// (scr_hensu[262+slot]) is not num. A match needs exactly btl_ply_max-1
						// such slots: in a party of 3, with member num alive and the other two
						// down, the count is 2. Type 10 also requires this enemy to be acting;
						// type 7 does not.
						case 7: 
						case 10:
							wkcnt2 = 0;
							type = chr_idx;
							for( wkcnt = 0 ; wkcnt < btl_ply_max ; wkcnt++ )
							{
								if( scr_hensu[262+wkcnt] != num &&
									btl_chr_hp[wkcnt] <= 0 )
								{
									wkcnt2++;
								}
							}
							if( wkcnt2 == btl_ply_max-1 )
							{
								if( type == 10 )
								{
									if( (i + (int)btl_ply_max) == btl_act_que_tbl[0] )
										{ loop_flg = 1; }
								}
								else
								{
									loop_flg = 1;
								}
							}
							break;

						// Matches when member id num sits in any party slot, alive or not.
						case 8:
							for( wkcnt = 0 ; wkcnt < btl_ply_max ; wkcnt++ )
							{
								if( scr_hensu[262+wkcnt] == num )
								{
									loop_flg = 1;
									break;
								}
							}
							break;
						}
					}
					// A matched entry stops the search only when its action code is an event (101
					// or more). A matched normal-action entry is passed over and left to the enemy
					// action choice in phase 2.
					if( loop_flg != 0 && btl_mon_thk_tbl[ btl_mst_thk[i] ][1 + (j * 6)+2] >= 101 )
						{ break; }
					//ループ回避-->
					if( btl_mon_thk_tbl[ btl_mst_thk[i] ][1 + ((j+1) * 6)+0] == -1 )
					{
						// An entry whose condition is -1 ends the row. chr_idx becomes -1, so the
						// outer loop continues with the next enemy.
						chr_idx = btl_mon_thk_tbl[ btl_mst_thk[i] ][1 + ((j+1) * 6)+0];
						break;
					}
					//ループ回避<--
				}
				// Leaving the inner loop with chr_idx not -1 means enemy i, entry j, holds the
				// event to run.
				if( chr_idx != -1 ) { break; }
			}
			// No enemy has an event on this call. The turn proceeds to ACT_START, or straight to
			// PHA_END when every party member is already down.
			if( i == btl_emy_max )
			{
				btl_pha = 26;
				if (btl_ply_death == btl_ply_max)
					{ btl_pha = 5; }
				break;
			}
			// keep_ev_no is the entry's start index, 1 + j*6, so keep_ev_no/6 recovers j by
			// integer division: entry 3 starts at 19, and 19/6 is 3. Phase 30 indexes
			// btl_mon_ev_chk and btl_mon_ev_cnt this way.
			keep_ev_no = (byte)(1 + ((j) * 6));
			keep_ev_chr = (byte)i;
			goto case 30;

		// MON_EV2 runs the event chosen in phase 29 from keep_ev_chr and keep_ev_no. Speech events
		// may take several calls to finish. Afterwards control returns to phase 29 to look for
		// more events.
		case 30://MON_EV2
			btl_pha = 30;
			num = btl_mon_thk_tbl[ btl_mst_thk[keep_ev_chr] ][keep_ev_no+2];
			switch(num)
			{
			// 113 makes the next ACT_START skip the actor's turn with a recoil message, which also
			// consumes non_mov_flg.
			case 113:
				non_mov_flg = true;
				break;

			// 114 gives the current actor two actions per turn for the number of turns in
			// parameter [3]. PHA_END counts btl_chr_act_two_cnt down and clears bit 18 when it
			// reaches zero.
			case 114:
				btl_chr_flg2[(int)btl_act_que_tbl[0]] |= (1<<18); //二回行動セット
				btl_chr_act_two_cnt[(int)btl_act_que_tbl[0]] =
					btl_mon_thk_tbl[ btl_mst_thk[keep_ev_chr] ][keep_ev_no + 3];
				break;

			// 112 clears non_death_flg; phase 0 also clears it at battle start.
			case 112:
				non_death_flg = false;
				break;

			// 106 asks chr_move_req to move each party member, using parameters [3] and [4].
			case 106:
				for( j = 0 ; j < btl_ply_max ; j++ )
				{
					chr_move_req(j,
								 btl_mon_thk_tbl[ btl_mst_thk[keep_ev_chr] ][keep_ev_no + 3],
								 0,
								 j+1,
								 btl_mon_thk_tbl[ btl_mst_thk[keep_ev_chr] ][keep_ev_no+4],
								 0,
								 2);
				}
				break;

			// 104 fills ev_req_dam_tbl from row [3] of the local bthm table plus parameter [4],
			// then splits the amount into slot 335 with damage_bunkai_set. When that call returns
			// 4 or more, req_dam_tbl[335][3] is lengthened by the count minus 2 and copied to [6].
			case 104:
				int[][] bthm = {
					new int[] {187,113,79481},
				};
				ev_req_dam_tbl[0] = 0;
				ev_req_dam_tbl[1] = (short)bthm[ btl_mon_thk_tbl[ btl_mst_thk[keep_ev_chr] ][keep_ev_no + 3] ][0];
				ev_req_dam_tbl[2] = (short)bthm[ btl_mon_thk_tbl[ btl_mst_thk[keep_ev_chr] ][keep_ev_no + 3] ][1];
				ev_req_dam_tbl_num = bthm[ btl_mon_thk_tbl[ btl_mst_thk[keep_ev_chr] ][keep_ev_no + 3] ][2];
				ev_req_dam_tbl[3]=7;
				ev_req_dam_tbl[4] = btl_mon_thk_tbl[ btl_mst_thk[keep_ev_chr] ][keep_ev_no + 4];
				wkcnt=damage_bunkai_set(335,ev_req_dam_tbl_num);
				if( wkcnt >= 4 )
				{
					req_dam_tbl[335][3] += (short)(wkcnt - 2);
					req_dam_tbl[335][6]=req_dam_tbl[335][3];
				}
				break;

			// Speech events. A parameter [3] of 2 or more names a party position (the value minus
			// 2); if the member there is down, the line is skipped. Otherwise the line at index
			// [4] shows for 40 calls, or for 15 in btl_esc_flg battles. A non-zero startbtlaniTime
			// marks the speech as started, so later calls only wait.
			case 102:
			case 109:
			case 111:
				if( startbtlaniTime == 0 )
				{
					rand = 1;
					if( btl_mon_thk_tbl[ btl_mst_thk[keep_ev_chr] ][keep_ev_no + 3] >= 2 &&
						btl_chr_hp[btl_narabi_idx_get(
						btl_mon_thk_tbl[ btl_mst_thk[keep_ev_chr] ][keep_ev_no + 3]-2)] <= 0 )
					{
						rand = 0;
					}
					if( rand != 0 )
					{
						int tmp;
						btlaniTime = (sbyte)(tmp = 40);
						moji_time = tmp;
						startbtlaniTime = btlaniTime;
						speak_tbl_idx =
							(short)btl_mon_thk_tbl[ btl_mst_thk[keep_ev_chr] ][keep_ev_no + 4];
						Attack_Target   = -1;
						btl_moji_flg |= (1<<10);
						kaiwa_flg = true;
						if( btl_esc_flg )
						{
							btl_msg_set( speak_tbl_idx, 15 );
							btlaniTime = (sbyte)(tmp = 15);
							moji_time = tmp;
						}
						else
						{
							btl_msg_set( speak_tbl_idx, 40 );
						}
						// An enemy with flg2 bit 1 at or below half HP also switches to AI table
						// 30 as it speaks, with its skill set changed through
						// monster_skill_tbl_set.
						if( (btl_chr_flg2[keep_ev_chr+btl_ply_max]&(1<<1)) != 0 &&
							btl_chr_hp[keep_ev_chr+btl_ply_max] <=
							btl_chr_hp_max[keep_ev_chr+btl_ply_max]/2 )
						{
							btl_mst_thk[(int)keep_ev_chr] = 30;
							monster_skill_tbl_set((int)keep_ev_chr, 29,5);
						}
					}
				}
				break;

			// 110 plays a run of lines from fast_msg_tbl_idx_get(1) up to fast_msg_tbl_idx_get(2),
			// starting the next line each time btlaniTime is back at 0. Once the index passes the
			// end, no new line starts and the block below finishes the event.
			case 110:
				if( startbtlaniTime == 0 )//PHA_MON_EV最初の台詞
				{
					int tmp;
					btlaniTime = (sbyte)(tmp = 40);
					moji_time = tmp;
					startbtlaniTime = btlaniTime;
					speak_tbl_idx = (short)fast_msg_tbl_idx_get( 1 );
					Attack_Target   = -1;
					btl_moji_flg |= (1<<10);
					kaiwa_flg = true;
					btl_msg_set( speak_tbl_idx, 40 );
				}
				else if( btlaniTime == 0 )
				{
					++speak_tbl_idx;
					if( speak_tbl_idx <= fast_msg_tbl_idx_get( 2 ) )
					{
						int tmp;
						btlaniTime = (sbyte)(tmp = 40);
						moji_time = tmp;
						startbtlaniTime = btlaniTime;
						btl_moji_flg |= (1<<10);
						kaiwa_flg = true;
						btl_msg_set( speak_tbl_idx, 40 );
					}
				}
				break;

			// 107 makes the current actor use skill [4] + 128 this turn against a random party
			// member. Self-side kinds 9 and 10 retarget to the actor itself, or to the first down
			// enemy for revive effect 19. Scope 1 also targets the actor.
			case 107://スキル設定
				btl_chr_skill[(int)btl_act_que_tbl[0]] =
				  (short)(btl_mon_thk_tbl[ btl_mst_thk[keep_ev_chr] ][keep_ev_no + 4]+128);
				btl_chr_skill_tag[(int)btl_act_que_tbl[0]] =
												  (byte)target_reset( srnd()%btl_ply_max, 0 );
				if( skill_data_tbl[btl_chr_skill[(int)btl_act_que_tbl[0]]][2] == 10 ||
					skill_data_tbl[btl_chr_skill[(int)btl_act_que_tbl[0]]][2] == 9 )
				{
					btl_chr_skill_tag[(int)btl_act_que_tbl[0]] =
							(byte)btl_act_que_tbl[0];
					if( skill_data_tbl[btl_chr_skill[(int)btl_act_que_tbl[0]]][8] == 19 )
					{
						for( i = btl_ply_max ; i < btl_chr_max ; i++ )
						{
							if( btl_chr_hp[i] <= 0 )
							{
								btl_chr_skill_tag[(int)btl_act_que_tbl[0]] =
										(byte)i;
								break;
							}
						}
					}
				}
				if( skill_data_tbl[btl_chr_skill[(int)btl_act_que_tbl[0]]][3] == 1 )
				{
					btl_chr_skill_tag[(int)btl_act_que_tbl[0]] =(byte)btl_act_que_tbl[0];
				}
				loop_flg = 1;
				// Effects 238 and 239 restrict the target by member id: 238 needs a member whose
				// id is non-zero, 239 needs the member with id 0. The loops keep the last matching
				// living member. If none fits, loop_flg stays 0, the skill is not committed, and
				// the generic marking below still handles the event.
				if( skill_data_tbl[btl_chr_skill[(int)btl_act_que_tbl[0]]][8] == 238 ||
					skill_data_tbl[btl_chr_skill[(int)btl_act_que_tbl[0]]][9] == 238 )
				{
					if( scr_hensu[262+btl_chr_skill_tag[(int)btl_act_que_tbl[0]]] == 0 )
					{
						for( wkcnt = 0 ; wkcnt < btl_ply_max ; wkcnt++ )
						{
							if( scr_hensu[262+wkcnt] != 0 &&
								btl_chr_hp[wkcnt]      >  0 )
								{ btl_chr_skill_tag[(int)btl_act_que_tbl[0]] = (byte)wkcnt; }
						}
						if( scr_hensu[262+btl_chr_skill_tag[(int)btl_act_que_tbl[0]]] == 0 )
							{ loop_flg = 0; }
					}
				}
				if( skill_data_tbl[btl_chr_skill[(int)btl_act_que_tbl[0]]][8] == 239 ||
					skill_data_tbl[btl_chr_skill[(int)btl_act_que_tbl[0]]][9] == 239 )
				{
					if( scr_hensu[262+btl_chr_skill_tag[(int)btl_act_que_tbl[0]]] !=0 )
					{
						for( wkcnt = 0 ; wkcnt < btl_ply_max ; wkcnt++ )
						{
							if( scr_hensu[262+wkcnt] == 0 &&
								btl_chr_hp[wkcnt]      >  0 )
								{ btl_chr_skill_tag[(int)btl_act_que_tbl[0]] = (byte)wkcnt; }
						}
						if( scr_hensu[262+btl_chr_skill_tag[(int)btl_act_que_tbl[0]]] != 0 )
							{ loop_flg = 0; }
					}
				}
				// Committing sets the actor's decided bit 2, so ACT_START and phase 2 run the
				// skill. The event is marked fired and counted, and ev_flg keeps the generic
				// marking below from running a second time. The combo counters reset when the
				// acting side differs from the previous actor's.
				if( loop_flg != 0 )
				{
					btl_chr_flg[(int)btl_act_que_tbl[0]] |= (1<<2);//戦闘中フラグ設定/解除
					btlaniTime = 0;
					btl_pha = 26;
					btl_mon_ev_chk[keep_ev_chr][keep_ev_no/6] = true;
					btl_mon_ev_cnt[keep_ev_chr][keep_ev_no/6] ++;
					ev_flg = true;
					if( (btl_act_que_tbl[0] >= btl_ply_max && act_chr_idx <  btl_ply_max) ||
						(btl_act_que_tbl[0] <  btl_ply_max && act_chr_idx >= btl_ply_max) )
					{
						int tmp;
						skl_combo_num = (short)(tmp = 0);
						skl_combo_draw_num = (short)tmp;
						skl_combo_draw_num_sub = (short)tmp;
					}
					act_chr_idx = btl_act_que_tbl[0];
				}
				break;

			// 103 sets btl_ranaway_flg, which turns this enemy's next action in phase 2 into
			// flight.
			case 103://逃げる
				btl_ranaway_flg = true;
				btlaniTime = 0;
				break;
			}
			// btlaniTime is an sbyte counter; a negative value is clamped to 0 so the test below
			// can finish the event.
			if( btlaniTime < 0 )
			{
				btlaniTime = 0;
			}
			// When no timer is running, the event ends and phase 29 looks for the next one. Speech
			// events are marked fired for every enemy sharing the speaker's btl_emy_no, so
			// identical enemies do not repeat the line. Other events are marked only for their
			// owner.
			if( btlaniTime == 0 && !ev_flg )
			{
				btl_pha = 29;
				switch(num)
				{
				case 102:
				case 109:
				case 110:
				case 111:
					kaiwa_flg = false;
					btl_msg_log_clear();
					for( wkcnt = 0 ; wkcnt < btl_emy_max ; wkcnt++ )
					{
						if( btl_emy_no[keep_ev_chr] == btl_emy_no[wkcnt] )
						{
							btl_mon_ev_chk[wkcnt][keep_ev_no/6] = true;
							btl_mon_ev_cnt[wkcnt][keep_ev_no/6] ++;
						}
					}
					break;

				default:
					btl_mon_ev_chk[keep_ev_chr][keep_ev_no/6] = true;
					btl_mon_ev_cnt[keep_ev_chr][keep_ev_no/6] ++;
					break;
				}
			}
			break;

		// ACT_START applies start-of-turn effects to the actor, then moves on to command selection
		// in the same call, unless the turn is lost or a damage display must finish first. The
		// first block runs when the actor lacks bit 19, and also with status 10 or non_mov_flg.
		// The else branch handles an actor with bit 19 set.
		case 26://ACT_START
			not_skip_flg = false;
			cptDrw |= 16384;
			btl_com_dat = 8;
			if( (btl_chr_flg[btl_act_que_tbl[0]]&(1<<19)) == 0 ||
				(btl_chr_stat[btl_act_que_tbl[0]]&(1<<10)) != 0 ||
				non_mov_flg )
			{
				tally_idx = tougijyou_num_get(scr_hensu[18],scr_hensu[19]);
				type = 0;
				// type 1 means no action was decided in advance (bit 2 clear), for example by
				// event 107 or a stun chain. Only then do the one-shot turn-start effects below
				// apply.
				if( (btl_chr_flg[btl_act_que_tbl[0]]&(1<<2)) == 0 ) { type = 1; }
				if( type != 0 )
				{
					// Accessory 182 makes the actor collapse at the start of its turn while HP is
					// above one fifth of max (above 600 of 3000). Accessory 176 does the same at a
					// 20% chance. death_set_flg is acted on in ACT_END after the effect plays.
					// Both checks are skipped while other_flg bit 12 or bit 6 is set.
					if( ace_soubi_chk( btl_act_que_tbl[0], 182 ) != 0 &&
						(other_flg&((1<<12)|(1<<6))) == 0 &&
						btl_chr_hp[btl_act_que_tbl[0]] > btl_chr_hp_max[btl_act_que_tbl[0]]/5 )
					{
						item_kouka_msg_set(182,1);
						battle_efe_idx = (short)efe_req(0,198,0,0,btl_act_que_tbl[0]+1,0,0);
						btl_pha = 32;
						death_set_flg = true;
						break;
					}
					if( ace_soubi_chk( btl_act_que_tbl[0], 176 ) != 0 &&
						(other_flg&((1<<12)|(1<<6))) == 0 && srnd()%100 < 20 )
					{
						item_kouka_msg_set(176,1);
						battle_efe_idx = (short)efe_req(0,198,0,0,btl_act_que_tbl[0]+1,0,0);
						btl_pha = 32;
						death_set_flg = true;
						break;
					}
					// In arena battles (scr_flg[94] set) with arena number 8, a living actor with
					// status bit 13, 10 or 9 faints on its turn.
					if( scr_flg[94] != 0 &&
						tougijyou_num_get(scr_hensu[18],scr_hensu[19]) == 8 &&
						btl_chr_hp[btl_act_que_tbl[0]] > 0 &&
						(btl_chr_stat[btl_act_que_tbl[0]]&((1<<13)|(1<<10)|(1<<9))) != 0 )
					{
						battle_efe_idx = (short)efe_req(0,198,0,0,btl_act_que_tbl[0]+1,0,0);
						btl_pha = 32;
						death_set_flg = true;
						btl_msg_log_set2("状態異常者は気絶する‥", 12);
						break;
					}
					// When stat_counter_reset returns non-zero for flag 26, a party member dies,
					// or anyone dies in a btl_esc_flg battle. Any other enemy only gets a damage
					// display of btl_chr_bdam.
					if( !death_set_flg &&
						(btl_chr_flg[btl_act_que_tbl[0]] & (1 << 26)) != 0 &&
						(other_flg & ((1 << 12) | (1 << 6))) == 0 &&
						stat_counter_reset( btl_act_que_tbl[0], 15,
											(1 << 26), 1 ) != 0 )
					{
						if( btl_esc_flg ||
							btl_act_que_tbl[0] < btl_ply_max )
						{
							battle_efe_idx = (short)efe_req(0,198,0,0,btl_act_que_tbl[0]+1,0,0);
							btl_pha = 32;
							death_set_flg = true;
						}
						else
						{
							dam_draw_req( btl_act_que_tbl[0],
										  btl_chr_bdam[btl_act_que_tbl[0]],0,4,0);
						}
						break;
					}
				}
				// Damage-over-time block, run as a two-pass handshake on other_flg bit 12. The
				// first pass queues the damage displays, sets bit 12 and breaks. Later calls wait
				// here until efe_end_chk passes and the numbers are done, then clear the bit, call
				// btl_act_end(1) and re-enter ACT_START. The block is skipped while bit 6 is busy.
				if ((btl_chr_flg[btl_act_que_tbl[0]] &
					((1 << 24) | (1 << 15))) != 0 ||
					btl_act_kago_idx == 13 ||
					(btl_chr_stat[btl_act_que_tbl[0]] & (1 << 11)) != 0 ||
					chr_wep_chk(btl_act_que_tbl[0], 359) != 0 ||
					ace_soubi_chk(btl_act_que_tbl[0], 359) != 0 ||
					ace_soubi_chk(btl_act_que_tbl[0], 359) != 0 )
				{
					if( (other_flg&(1<<6)) == 0 )//エフェクト表示中フラグ
					{
						if( (other_flg&(1<<12)) != 0 )
						{
							if( efe_end_chk() == false || draw_dam_num_chk != false )
								{ break; }
							other_flg &= ~(1<<12);//呪い解除
							btl_act_end(1);
							btl_pha = 26;
							if( btl_act_kago_idx == 13 ) { btl_act_kago_idx = -1; }
						}
						else
						{
							loop_flg = 0;
							// Event state 13 takes half of max HP and half of max SP, each capped
							// at 9999, and clears statuses 13, 10 and 9. loop_flg 10 offsets the
							// later display slots and also signals that something was queued.
							if( btl_act_kago_idx == 13 )
							{
								other_flg |= (1<<12);//呪い設定
								btl_damage_point = btl_chr_hp_max[btl_act_que_tbl[0]]>>1;
									if( btl_damage_point > 9999 )
									{ btl_damage_point = 9999; }
								dam_draw_req( btl_act_que_tbl[0],
											  btl_damage_point,0,4,3);
								btl_damage_point = btl_chr_sp_max[btl_act_que_tbl[0]]>>1;
									if( btl_damage_point > 9999 )
									{ btl_damage_point = 9999; }
								dam_draw_req( btl_act_que_tbl[0],
											  btl_damage_point,1,4,8);
								btl_statu_reset( btl_act_que_tbl[0], (1<<13|1<<10|1<<9));
								loop_flg = 10;
							}
							if( type != 0 )
							{
								// Flag 15 takes a tenth of max HP when stat_counter_reset returns
								// 0. For party members the amount is then scaled by accessories:
								// each 146 adds 100%, each 148 adds 50%. So 3000 max HP gives 300,
								// or 150 with one 148 and no 146. Enemies are capped at 1000. The
								// display delay grows by 5 for each queued effect.
								if( (btl_chr_flg[btl_act_que_tbl[0]]&((1<<15)) ) != 0 &&
									stat_counter_reset( btl_act_que_tbl[0], 11, 
																(1<<15), 1 ) == 0  )
								{
									other_flg |= (1<<12);//呪い設定
									btl_damage_point = btl_chr_hp_max[btl_act_que_tbl[0]]/10;
									if( btl_act_que_tbl[0] < btl_ply_max )
									{
										rand = 0;
										if( ace_soubi_chk( btl_act_que_tbl[0], 146 ) != 0 )
										{ rand += 100 * ace_soubi_chk( btl_act_que_tbl[0], 146 ); }

										if( ace_soubi_chk( btl_act_que_tbl[0], 148 ) != 0 )
										{ rand +=  50 * ace_soubi_chk( btl_act_que_tbl[0], 148 ); }
										btl_damage_point = btl_damage_point*rand/100;
									}
									else if( btl_damage_point > 1000 )
									{
										btl_damage_point = 1000;
									}
									dam_draw_req( btl_act_que_tbl[0],
												  btl_damage_point,0,4,3+loop_flg);
									loop_flg += 5;
								}
								// Flag 24 does the same to SP, scaled by accessories 147 and 148.
								if( (btl_chr_flg[btl_act_que_tbl[0]]&(1<<24)) != 0 &&
									stat_counter_reset( btl_act_que_tbl[0], 12,
																(1<<24), 1 ) == 0  )
								{
									other_flg |= (1<<12);//呪い設定
									btl_damage_point = btl_chr_sp_max[btl_act_que_tbl[0]]/10;
									if( btl_act_que_tbl[0] < btl_ply_max )
									{
										rand = 0;
										if( ace_soubi_chk( btl_act_que_tbl[0], 147 ) != 0 )
										{ rand += 100 * ace_soubi_chk( btl_act_que_tbl[0], 147 ); }

										if( ace_soubi_chk( btl_act_que_tbl[0], 148 ) != 0 )
										{ rand +=  50 * ace_soubi_chk( btl_act_que_tbl[0], 148 ); }
										btl_damage_point = btl_damage_point*rand/100;
									}
									else if( btl_damage_point > 1000 )
									{
										btl_damage_point = 1000;
									}
									dam_draw_req( btl_act_que_tbl[0],
												  btl_damage_point,1,4,3+loop_flg);
									loop_flg += 5;
								}
							}
							// Anything queued ends this call; the handshake above resumes on the
							// next one.
							if( loop_flg != 0 ) { break; }
						}
					}
				}
				// Status 9, or event state 17 and up, uses the same two-pass handshake on
				// other_flg bit 6. On the resume pass, an actor left at 0 HP goes to PHA_END with
				// other_flg bit 4 set, which later skips the action-time charge.
				if( (btl_chr_stat[btl_act_que_tbl[0]]&(1<<9)) != 0 || btl_act_kago_idx >= 17  )
				{
					//能仮面or狂乱
					if( (other_flg&(1<<6)) != 0 )//エフェクト表示中フラグ
					{
						if( efe_end_chk() == false || draw_dam_num_chk != false )
							{ break; }
						other_flg &= ~(1<<6);//能仮面フラグ解除
						loop_flg = btl_act_que_tbl[0];
						btl_act_end(1);
						if( btl_act_kago_idx >= 17 ) { btl_act_kago_idx = -1; }
						if( btl_chr_hp[loop_flg] > 0 )
						{
							btl_pha = 26;
						}
						else//HP0
						{
							btl_pha = 5;
							other_flg |= (1<<4);
							break;
						}
					}
					else
					{
						loop_flg    = 0;
						wkcnt = 0;
						// State 17 or 18 hits every living character in a range: 18 covers
						// everyone, otherwise a party actor covers the enemies and an enemy actor
						// covers the party. Each takes half of max HP, or a tenth for enemies
						// outside btl_esc_flg battles, capped at 99999. The amount is passed
						// negated to dam_draw_req, with dam_limit_flg set around the call.
						if( btl_act_kago_idx >= 17 )
						{
							wkcnt = 5;
							loop_flg = 1;
							wkcnt2 = 0;
							i = btl_ply_max;
							if( btl_act_kago_idx == 18 )
							{
								wkcnt2 = 0;
								i = btl_chr_max;
								if( attack_hit_flg && !btl_auto_flg &&
									sys_save[9] == 1 )
								{
									effect_request(250,
											SCREEN_WIDTH/2,SCREEN_HEIGHT/2,0,0);
									battle_efe_idx = (short)effect_request(251,
											120,120,0,0);
								}
							}
							else if( btl_act_que_tbl[0] < btl_ply_max )
							{
								wkcnt2 = btl_ply_max;
								i = btl_chr_max;
								if( attack_hit_flg && !btl_auto_flg &&
									sys_save[9] == 1 )
								{
									battle_efe_idx = (short)effect_request(250,
											SCREEN_WIDTH/2,SCREEN_HEIGHT/2,0,0);
								}
							}
							else
							{
								if( attack_hit_flg && !btl_auto_flg &&
									sys_save[9] == 1 )
								{
									battle_efe_idx = (short)effect_request(251,
											SCREEN_WIDTH/2,SCREEN_HEIGHT/2,0,0);
								}
							}
							for( ; wkcnt2 < i ; wkcnt2++ )
							{
								if( btl_chr_hp[wkcnt2] > 0 )
								{
									dam_limit_flg = true;
									if( btl_esc_flg || wkcnt2 < btl_ply_max )
									{
										btl_damage_point = (int)btl_chr_hp_max[wkcnt2]>>1;
										if( btl_damage_point > 99999 )
											{ btl_damage_point = 99999; }
									}
									else
									{
										btl_damage_point =
										 	btl_chr_hp_max[wkcnt2]/10;
										if( btl_damage_point > 99999 )
											{ btl_damage_point = 99999; }
									}
									dam_draw_req( wkcnt2,
												  btl_damage_point * -1,8,7,5);
									dam_limit_flg = false;
								}
							}
							other_flg |= (1<<6);//能仮面
						}
						// Status 9 changes the actor's HP each turn by a random 8-10% of max for
						// party members, or 6-8% for enemies, capped at 1000 and at least 1. It
						// never takes the actor to 0: with 5000 max HP and i of 9 the amount is
						// 450, and with 300 HP left it becomes 299.
						if( type != 0 &&
							stat_counter_reset( btl_act_que_tbl[0], 0, (1<<9), 0 ) == 0 )
						{
							if( (btl_chr_stat[btl_act_que_tbl[0]]&(1<<9)) != 0 )
							{
								if( btl_act_que_tbl[0] < btl_ply_max )
								{
									i = srnd()%3+8;
									wkcnt2 = 1000;
								}
								else
								{
									i = srnd()%3+6;
									wkcnt2 = 1000;
								}
								btl_damage_point =
									btl_chr_hp_max[btl_act_que_tbl[0]]*i/100;
								if( btl_damage_point > wkcnt2 )
									{ btl_damage_point = wkcnt2; }
								else if(btl_damage_point <= 0)
									{ btl_damage_point = 1; }
								if( btl_damage_point >= btl_chr_hp[btl_act_que_tbl[0]] )
									{ btl_damage_point = btl_chr_hp[btl_act_que_tbl[0]]-1;}
								wkcnt += 5;
								loop_flg = 1;
								if(btl_damage_point > 0)
									{dam_draw_req( btl_act_que_tbl[0],
										btl_damage_point * -1,8,7,3+wkcnt ); }
							}
							other_flg |= (1<<6);//能仮面
						}
						if( loop_flg != 0 ) { break; }
					}
				}
				// Armour 130 re-applies four stat changes at the start of each of its wearer's
				// fresh turns.
				if( type != 0 && chr_amr_chk(btl_act_que_tbl[0],130) != 0 )
				{
					kyoutuu_stat_set( btl_act_que_tbl[0], 1, 20, 100, 0, 1 );	  //力アップ
					kyoutuu_stat_set( btl_act_que_tbl[0], 2, 20, 100, 4, 1 );	  //速度アップ
					kyoutuu_stat_set( btl_act_que_tbl[0], 7, -20, 100, 8, 1 );	  //精神ダウン
					kyoutuu_stat_set( btl_act_que_tbl[0], 4, -20, 100, 12, 1 );	  //防御ダウン
				}
				// Accessory 169 pins HP at 1 at the start of each fresh turn.
				if (type != 0 && ace_soubi_chk(btl_act_que_tbl[0], 169) != 0 &&
					btl_chr_hp[btl_act_que_tbl[0]] > 1)
					{ btl_chr_hp[btl_act_que_tbl[0]] = 1; btl_chr_hp_write[btl_act_que_tbl[0]] = 1; }
				// Accessory 185, and arena 17 for party members, each halve current HP and SP
				// once. With both, 801 HP becomes 400 and then 200. Values already at 1 are left
				// alone.
				loop_flg = 0;
				if (type != 0 && ace_soubi_chk(btl_act_que_tbl[0], 185) != 0) { loop_flg++; }
				if (type != 0 &&
					btl_act_que_tbl[0] < btl_ply_max &&
					scr_flg[94] != 0 &&
					tally_idx == 17 )
					{ loop_flg++; }
				for (wkcnt2 = 0; wkcnt2 < loop_flg; wkcnt2++)
				{
					if (btl_chr_hp[btl_act_que_tbl[0]] > 1)
					{
						btl_chr_hp[btl_act_que_tbl[0]] >>= 1;
						if (btl_chr_hp[btl_act_que_tbl[0]] < 1)
							{ btl_chr_hp[btl_act_que_tbl[0]] = 1; }
						btl_chr_hp_write[btl_act_que_tbl[0]] =
														btl_chr_hp[btl_act_que_tbl[0]];
					}
					if (btl_chr_sp[btl_act_que_tbl[0]] > 1)
					{
						btl_chr_sp[btl_act_que_tbl[0]] >>= 1;
						btl_chr_sp_write[btl_act_que_tbl[0]] =
															 btl_chr_sp[btl_act_que_tbl[0]];
					}
				}
				sp_hendou_hp_chk_exec();
			}
			// Status counters tick when the actor has neither bit 2 nor bit 19 set. They also tick
			// for a decided actor under status 10, in event state 12, or with non_mov_flg set.
			if ((btl_chr_flg[btl_act_que_tbl[0]] & (1 << 2 | 1 << 19)) == 0 ||
				((btl_chr_flg[btl_act_que_tbl[0]] & (1 << 2)) != 0 &&
					(btl_chr_stat[btl_act_que_tbl[0]] & ( 1 << 10 )) != 0 ||
				 	btl_act_kago_idx == 12 || non_mov_flg != false ))
			{
				// Each call passes a counter slot and the status bits to stat_counter_reset. The
				// last argument selects the array just tested: 0 for btl_chr_stat, 1 for
				// btl_chr_flg, 2 for btl_chr_flg2.
				if ((btl_chr_stat[btl_act_que_tbl[0]]&(1<<12)) != 0)
				{
					stat_counter_reset(btl_act_que_tbl[0], 5,
										(1<<12), 0 );
				}
				if ((btl_chr_flg[btl_act_que_tbl[0]]&((1<<13))) != 0 )
				{
					stat_counter_reset(btl_act_que_tbl[0], 6,
										(1<<13), 1 );
				}
				if ((btl_chr_flg[btl_act_que_tbl[0]]&((1<<23))) != 0 )
				{
					stat_counter_reset(btl_act_que_tbl[0], 24,
										(1<<23), 1 );
				}
				if ((btl_chr_flg[btl_act_que_tbl[0]]&((1<<14))) != 0 )
				{
					stat_counter_reset(btl_act_que_tbl[0], 25,
										(1<<14), 1 );
				}
				if ((btl_chr_flg2[btl_act_que_tbl[0]]&(1<<5)) != 0)
				{
					stat_counter_reset(btl_act_que_tbl[0], 17,
										(1<<5), 2 );		//挑発
					// When the counter clears an enemy's flg2 bit 5, its btl_mst_zoku value is
					// restored from btl_mst_zoku_keep.
					if (btl_act_que_tbl[0] >= btl_ply_max)
					{
						if ((btl_chr_flg2[btl_act_que_tbl[0]]&(1<<5)) == 0)
						{
							btl_mst_zoku[btl_act_que_tbl[0] - btl_ply_max] =
								 btl_mst_zoku_keep[btl_act_que_tbl[0] - btl_ply_max];
						}
					}
				}
				if ((btl_chr_flg[btl_act_que_tbl[0]]&((1<<30))) != 0)
				{
					stat_counter_reset(btl_act_que_tbl[0], 21,
										(1<<30), 1 );		//狂化
				}
				if ((btl_chr_flg2[btl_act_que_tbl[0]]&((1<<13))) != 0)
				{
					stat_counter_reset(btl_act_que_tbl[0], 19,
										(1<<13), 2 );		//毒
				}
				if ((btl_chr_flg2[btl_act_que_tbl[0]]&((1<<14))) != 0)
				{
					stat_counter_reset(btl_act_que_tbl[0], 16,
										(1<<14), 2 );		//スリップダメージ
				}
				if ((btl_chr_flg2[btl_act_que_tbl[0]]&((1<<15)|(1<<7))) != 0)
				{
					stat_counter_reset(btl_act_que_tbl[0], 18,
										(1<<15)+(1<<7), 2 );		//スリップ回復
				}
				if ((btl_chr_flg2[btl_act_que_tbl[0]]&((1<<31))) != 0)
				{
					stat_counter_reset(btl_act_que_tbl[0], 14,
										(1<<31), 2 );		//HP回復スリップ
				}
				if ((btl_chr_flg[btl_act_que_tbl[0]]&((1<<21))) != 0)
				{
					stat_counter_reset(btl_act_que_tbl[0], 23,
										(1<<21), 1 );		//反射
				}
				if ((btl_chr_stat[btl_act_que_tbl[0]]&((1<<1)+(1<<5))) != 0)
				{
					stat_counter_reset(btl_act_que_tbl[0], 7,
										(1<<1)+(1<<5), 0 );		//力アップ
				}
				if ((btl_chr_stat[btl_act_que_tbl[0]]&((1<<2)+(1<<6))) != 0)
				{
					stat_counter_reset(btl_act_que_tbl[0], 8,
										(1<<2)+(1<<6), 0 );		//速度アップ
				}
				if ((btl_chr_stat[btl_act_que_tbl[0]]&((1<<0)+(1<<4))) != 0)
				{
					stat_counter_reset(btl_act_que_tbl[0], 9,
										(1<<0)+(1<<4), 0 );		//攻撃ダウン
				}
				if ((btl_chr_stat[btl_act_que_tbl[0]]&((1<<3)+(1<<7))) != 0)
				{
					stat_counter_reset(btl_act_que_tbl[0], 10,
										(1<<3)+(1<<7), 0 );		//防御ダウン
				}
				// When status 13's counter call returns 0, the actor loses the turn at a 20%
				// chance, and btl_moji_flg bit 12 selects the message below. Every lost turn goes
				// to PHA_END with a 6-call message and mahi_sleep_flg set.
				if ((btl_chr_stat[btl_act_que_tbl[0]]&((1<<13)) ) != 0 &&
					stat_counter_reset(btl_act_que_tbl[0], 4,
									   (1<<13), 0 ) == 0 &&
					srnd()%100 < 20 )
				{
					//眠り
					btl_moji_flg |= (1<<12);
					btl_moji_flg &=~((1<<20)+(1<<5)+(1<<4));
					btl_pha = 5;
					btlaniTime = (sbyte)(wkcnt = 6);
					moji_time = wkcnt;
					not_skip_flg = true;
					mahi_sleep_flg = true;
				}
				if ((btl_chr_flg[btl_act_que_tbl[0]]&((1<<22))) != 0 )
				{
					stat_counter_reset(btl_act_que_tbl[0], 26,
										(1<<22), 1 );
				}
				// When the flag 16 counter call returns non-zero, bit 16 is set again and
				// btl_chr_ayaturi_ptim restarts at 6. The check further down blocks the actor
				// while that value is 5 or less.
				if ((btl_chr_flg[btl_act_que_tbl[0]]&((1<<16))) != 0 &&
					 stat_counter_reset(btl_act_que_tbl[0], 27,
										(1<<16), 1 ) != 0 )
				{
					btl_chr_flg[btl_act_que_tbl[0]] |= (1<<16);
					btl_chr_ayaturi_ptim[btl_act_que_tbl[0]] = 6;
				}
				// Status 11 gives a 10% chance to lose the turn. Once the status is gone,
				// btl_chr_add_agl2 returns to 0.
				if ((btl_chr_stat[btl_act_que_tbl[0]]&(1<<11)) != 0)
				{
					//やる気なし
					if( stat_counter_reset(btl_act_que_tbl[0], 2,
											(1<<11), 0 ) == 0 &&
						srnd()%100 < 10 )
					{
						btl_moji_flg |= (1<<5);
						btl_moji_flg &=~((1<<20)+(1<<12)+(1<<4));
						btl_pha = 5;
						btlaniTime = (sbyte)(wkcnt = 6);
						moji_time = wkcnt;
						not_skip_flg = true;
						mahi_sleep_flg = true;
					}
					if ((btl_chr_stat[btl_act_que_tbl[0]]&((1<<11))) == 0)
					{
						btl_chr_add_agl2[(int)btl_act_que_tbl[0]] = 0;
					}
				}
				// Status 10 gives a 50% chance to lose the turn, but not for an actor already
				// decided.
				if ((btl_chr_stat[btl_act_que_tbl[0]]&((1<<10)) ) != 0 &&
					stat_counter_reset(btl_act_que_tbl[0], 1,
										(1<<10), 0 ) == 0 &&
					srnd()%100 < 50 &&
					(btl_chr_flg[btl_act_que_tbl[0]] & (1 << 2)) == 0 )
				{
					btl_moji_flg |= (1<<4);
					btl_moji_flg &=~((1<<20)+(1<<12)+(1<<5));
					btl_pha = 5;
					btlaniTime = (sbyte)(wkcnt = 6);
					moji_time = wkcnt;
					not_skip_flg = true;
					mahi_sleep_flg = true;
				}
				// Further ways to lose the turn, tried in this order and only if none above fired:
				// a pending btl_chr_vector (set for living party members after an escape) is
				// consumed; armour 133 at 33%; control flags 22 or 16; non_mov_flg from event 113,
				// consumed here; and enemies with btl_emy_no 999 to 1003 whose agility is 0.
				if( mahi_sleep_flg == false )
				{
					if( btl_chr_vector[btl_act_que_tbl[0]] != 0 )
					{
						btl_chr_vector[btl_act_que_tbl[0]] = 0;
						btl_pha = 5;
						not_skip_flg = true;
						mahi_sleep_flg = true;
					}
					else if (chr_amr_chk(btl_act_que_tbl[0], 133) != 0 &&
						srnd() % 100 < 33)
					{
						btl_msg_log_set("小悪魔ドレスが体の自由を奪う‥", "", 12);
						btl_pha = 5;
						btlaniTime = (sbyte)(wkcnt = 12);
						moji_time = wkcnt;
						not_skip_flg = true;
						mahi_sleep_flg = true;
					}
					else if ((btl_chr_flg[btl_act_que_tbl[0]] &
							  ((1 << 22))) != 0 ||
							 ((btl_chr_flg[btl_act_que_tbl[0]] & ((1 << 16))) != 0 &&
							  btl_chr_ayaturi_ptim[btl_act_que_tbl[0]] <= 5))
					{
						btl_msg_log_set(
							ply_name_tbl[scr_hensu[262 + btl_act_que_tbl[0]]] +
							"は操られているため動けない‥",
							"", 12);
						btl_pha = 5;
						btlaniTime = (sbyte)(wkcnt = 12);
						moji_time = wkcnt;
						not_skip_flg = true;
						mahi_sleep_flg = true;
					}
					else if (non_mov_flg != false)
					{
						non_mov_flg = false;
						btl_msg_log_set(emy_name_get(btl_act_que_tbl[0]),
										"は反動で動けない‥", 12);
						btl_pha = 5;
						btlaniTime = (sbyte)(wkcnt = 12);
						moji_time = wkcnt;
						not_skip_flg = true;
						mahi_sleep_flg = true;
					}
					else if (btl_act_que_tbl[0] >= btl_ply_max &&
						btl_chr_agl[btl_act_que_tbl[0]] == 0 &&
						btl_emy_no[btl_act_que_tbl[0] - btl_ply_max] >= 999 &&
						btl_emy_no[btl_act_que_tbl[0] - btl_ply_max] < 1004)
					{
						btl_msg_log_set(emy_name_get(btl_act_que_tbl[0]),
										"は静かに佇んでいる‥", 12);
						btl_pha = 5;
						btlaniTime = (sbyte)(wkcnt = 12);
						moji_time = wkcnt;
						not_skip_flg = true;
						mahi_sleep_flg = true;
					}
				}
				// The combo count resets whenever the acting side differs from the previous
				// actor's; act_chr_idx remembers that previous actor.
				if( mahi_sleep_flg == false )
				{
					if( (btl_act_que_tbl[0] >= btl_ply_max && act_chr_idx <  btl_ply_max) ||
						(btl_act_que_tbl[0] <  btl_ply_max && act_chr_idx >= btl_ply_max) )
					{
						int tmp;
						skl_combo_num = (short)(tmp = 0);
						skl_combo_draw_num = (short)tmp;
						skl_combo_draw_num_sub = (short)tmp;
					}
					act_chr_idx = btl_act_que_tbl[0];
				}
				ply_stat_draw_flg = 1;
				// btl_moji_flg bits 4, 5 and 12, set by the lost-turn checks above, pick the
				// message set. Each set has three lines chosen by srnd()%3, with separate sets for
				// party and enemies.
				if ((btl_moji_flg & (1 << 4)) != 0)
				{
					if (btl_act_que_tbl[0] < btl_ply_max)
					{
						btl_msg_log_set(ply_name_tbl[scr_hensu[262 + btl_act_que_tbl[0]]],
										"は動けない！", 12);
					}
					else
					{
						btl_msg_log_set(emy_name_get(btl_act_que_tbl[0]), "は動けない！", 12);
					}
				}
				else if ((btl_moji_flg & (1 << 5)) != 0)
				{
					if (btl_act_que_tbl[0] < btl_ply_max)
					{
						string[] msg = {
							"ため息しか出ない‥", "動くのも面倒になった‥", "｢帰りたい‥｣と言っている" };
						btl_msg_log_set(ply_name_tbl[scr_hensu[262 + btl_act_que_tbl[0]]] +
										"は",
										msg[srnd() % 3],
										12);
					}
					else
					{
						string[] msg = {
							"やる気が出ない‥", "諦めたようだ‥", "逃げようとしている‥" };
						btl_msg_log_set(emy_name_get(btl_act_que_tbl[0]) + "は", msg[srnd() % 3],
										12);
					}
				}
				else if ((btl_moji_flg & (1 << 12)) != 0)
				{
					if (btl_act_que_tbl[0] < btl_ply_max)
					{
						string[] msg = {
							"ヒザから崩れ落ちた", "ニタニタ笑っている", "立ったまま寝ている" };
						btl_msg_log_set(ply_name_tbl[scr_hensu[262 + btl_act_que_tbl[0]]] + "は",
										msg[srnd() % 3],
										12);
					}
					else
					{
						string[] msg = { "プルプルしている", "グルグル回っている", "こちらを見ている" };
						btl_msg_log_set(emy_name_get(btl_act_que_tbl[0]) + "は", msg[srnd() % 3],
										12);
					}
				}
				// A lost turn clears the actor's turn flags with the same mask used in phase 2,
				// which clears the decided bit 2. It also drops a party member's chant effect and
				// leaves phase 5 set to end the turn.
				if( not_skip_flg != false )
				{
					btl_chr_flg[btl_act_que_tbl[0]] &= 0x07FBF000;	//戦闘中フラグ設定/解除
					if( btl_act_que_tbl[0] < btl_ply_max )
					{
						efe_kill( eishou_efe_buf_keep[btl_act_que_tbl[0]] );
						eishou_efe_buf_keep[btl_act_que_tbl[0]] = -1;
					}
					break;
				}
			}
			else//HP0
			{
				if( (btl_act_que_tbl[0] >= btl_ply_max && act_chr_idx <  btl_ply_max) ||
					(btl_act_que_tbl[0] <  btl_ply_max && act_chr_idx >= btl_ply_max) )
				{
					int tmp;
					skl_combo_num = (short)(tmp = 0);
					skl_combo_draw_num = (short)tmp;
					skl_combo_draw_num_sub = (short)tmp;
				}
				act_chr_idx = btl_act_que_tbl[0];
			}
			// On the normal path the six stat icon timers are cleared and phase 2 starts with
			// btlaniTime at 5, the value that the decided branch of phase 2 checks before setting
			// up a pre-chosen skill.
			for( i = 0 ; i < 6 ; i++ )
			{
				stat_icon_draw_time[i] = 0;
			}
			btl_pha = 2;
			btlaniTime = (sbyte)(wkcnt = 5);
			moji_time = wkcnt;
			goto case 2;

		// Command selection. A decided actor (bit 2) runs its chosen skill. Otherwise a party
		// member picks a command, and an enemy picks through its AI table.
		case 2://コマンド選択
			cptDrw |= 16384;
			if( btl_act_que_tbl[0] >= btl_ply_max )
			{
				btlemyTime = 4;
				if( btl_auto_flg )
				{
					btlemyTime = 2;
				}
			}
			keep_Target = -1;
			back_shake = false;
			if( (btl_chr_flg[btl_act_que_tbl[0]]&(1<<2)) != 0 )//決定
			{
				srnd();
				// Setup runs only on the call where btlaniTime equals 5, as left by ACT_START;
				// later calls only count down. btl_com_dat becomes 9 for skill kinds 1 and 3, and
				// 2 otherwise.
				if( btlaniTime == 5 )
				{
					Attack_Target = btl_chr_skill_tag[btl_act_que_tbl[0]];
					btl_effect    = 15;
					skillIdxSta   = btl_chr_skill[btl_act_que_tbl[0]];
					if( skill_data_tbl[skillIdxSta][2] == 3 ||
						skill_data_tbl[skillIdxSta][2] == 1 )
					{
						btl_com_dat = 9;
					}
					else
					{
						btl_com_dat = 2;
					}
					// Effect 209 swaps in another skill index chosen by srnd(), then picks a fresh
					// target through fast_tag_set and selUse according to that skill's kind.
					if( skill_data_tbl[skillIdxSta][8] == 209 )//スキル選択
					{
						skillIdxSta   = srnd()%ran_skill_skip_cnt;
						area_check   = 0;
						if( skill_data_tbl[skillIdxSta][2] == 9 ||
							skill_data_tbl[skillIdxSta][2] == 10 )
						{
							if( skill_data_tbl[skillIdxSta][8] == 19 &&
								living_chr_get(0) != btl_ply_max )
							{
								fast_tag_set(0);
								Attack_Target = (short)selUse;
							}
							else
							{
								Attack_Target = btl_act_que_tbl[0];
							}
						}
						else
						{
							fast_tag_set(1);
							Attack_Target = (short)(selUse + btl_ply_max);
						}
						btl_target_reset();
					}
					// Failed pre-checks all end the same way: no hit, skl_hatudou_miss_flg set, a
					// zero damage display on the actor, usually a message, and phase 32 to close
					// the turn. Scopes 3, 4 and 5 aimed at the party need at least one living
					// front-row member (btl_chr_pos 0).
					if( Attack_Target < btl_ply_max )//敵のみ、味方を巻き込む
					{
						if( skill_data_tbl[skillIdxSta][3] == 3 ||
							skill_data_tbl[skillIdxSta][3] == 4 ||
							skill_data_tbl[skillIdxSta][3] == 5 )
						{
							wkcnt = 0;
							for( i = 0 ; i < btl_ply_max ; i++ )
							{
								if( btl_chr_pos[i] == 0 && btl_chr_hp[i] > 0 )
								{ wkcnt ++; }
							}
							if( wkcnt == 0 )
							{
								attack_hit_flg = false;
								skl_hatudou_miss_flg = true;
								btl_pha = 32;
								dam_draw_req( btl_act_que_tbl[0],0,0,4,0);
								btl_msg_log_set("前列にターゲットが居なかった‥","" ,12);
								break;
							}
						}//敵味方対象スキル
					}
					// Scope 10 needs a living back-row (pos 1) or size-4 target on the target's
					// side, counting from back_cnt. For an enemy-side target, the enemies are
					// counted only when back_cnt is 0.
					if( skill_data_tbl[skillIdxSta][3] == 10 )//PARTY_SKILL
					{
						wkcnt = back_cnt;
						if( Attack_Target < btl_ply_max )//敵
						{
							for( i = 0 ; i < btl_ply_max ; i++ )
							{
								if( btl_chr_pos[i] == 1 || btl_chr_size[i] == 4 )
								{
									if( btl_chr_hp[i] > 0 )
									{ wkcnt ++; }
								}
							}
						}
						else
						{
							if( back_cnt == 0 )
							{
								for( i = btl_ply_max ; i < btl_chr_max ; i++ )
								{
									if( btl_chr_pos[i] == 1 || btl_chr_size[i] == 4 )
									{
										if( btl_chr_hp[i] > 0 )
										{ wkcnt ++; }
									}
								}
							}
						}
						if( wkcnt == 0 )
						{
							attack_hit_flg = false;
							skl_hatudou_miss_flg = true;
							btl_pha = 32;
							dam_draw_req( btl_act_que_tbl[0],0,0,4,0);
							btl_msg_log_set("後列にターゲットが居なかった‥","" ,12);
							break;
						}
					}//PARTY_SKILL
					// Random-hit skills 0..79 (power [14] above 0) cannot be aimed at the user's
					// own side when the user is the only one alive there.
					if (skillIdxSta >= 0 && skillIdxSta <= 79 &&
						skill_data_tbl[skillIdxSta][14] > 0 ) //現在POWER依存
					{
						if ((Attack_Target < btl_ply_max && btl_act_que_tbl[0] < btl_ply_max &&
								living_chr_get(0) <= 1) ||
							(Attack_Target >= btl_ply_max && btl_act_que_tbl[0] >= btl_ply_max &&
								living_chr_get(1) <= 1))
						{
							attack_hit_flg = false;
							skl_hatudou_miss_flg = true;
							btl_pha = 32;
							dam_draw_req(btl_act_que_tbl[0], 0, 0, 4, 0);
							btl_msg_log_set("自分のみをターゲットに出来ません", "", 12);
							break;
						}
					}
					// Effect 50, used by an enemy, needs at least [11] living, non-paralysed
					// enemies with the same btl_emy_no, the user included.
					if( skill_data_tbl[skillIdxSta][8] == 50 &&
						btl_act_que_tbl[0] >= btl_ply_max )
					{
						wkcnt = 0;
						for( i = 0 ; i < btl_chr_max-btl_ply_max ; i++ )
						{
							if( btl_emy_no[btl_act_que_tbl[0]-btl_ply_max] == btl_emy_no[i] &&
								btl_chr_hp[i+btl_ply_max] > 0 &&
								(btl_chr_stat[i+btl_ply_max]&(1<<10)) == 0 )
							{
								wkcnt++;
							}
						}
						if( wkcnt < skill_data_tbl[skillIdxSta][11] )
						{
							attack_hit_flg = false;
							skl_hatudou_miss_flg = true;
							btl_pha = 32;
							dam_draw_req( btl_act_que_tbl[0],0,0,4,0);
							btl_msg_log_set("しかし人数が足らない!" ,"", 12);
							break;
						}
					}
					// Scope 15 needs a living party member with member id 3 who is not under flag
					// 16.
					if( skill_data_tbl[skillIdxSta][3] == 15 )//カルラ判定
					{
						wkcnt = 0;
						for( i = 0 ; i < btl_ply_max ; i++ )
						{
							loop_flg = scr_hensu[262+i];
							if( loop_flg == 3 &&
								btl_chr_hp[i] > 0 &&
								(btl_chr_flg[i]&(1<<16)) == 0 )
							{
								wkcnt ++;
							}
						}
						if( wkcnt == 0 )
						{
							attack_hit_flg = false;
							skl_hatudou_miss_flg = true;
							btl_pha = 32;
							dam_draw_req( btl_act_que_tbl[0],0,0,4,0);
							btl_msg_log_set("カルラが居なかった!" ,"" ,12);
							break;
						}
					}

					// Status 12 or 15, or flg2 bit 8, makes a decided skill fail without a
					// message.
					if( (btl_chr_stat[btl_act_que_tbl[0]]&(1<<12|1<<15)) != 0 ||
						(btl_chr_flg2[btl_act_que_tbl[0]]&(1<<8)) != 0 )//魅力ﾁｪｯｸ
					{
						attack_hit_flg = false;
						skl_hatudou_miss_flg = true;
						btl_pha = 32;
						dam_draw_req( btl_act_que_tbl[0],0,0,4,0);
						break;
					}
					// The SP cost is [0]; for party members ace_shouhi_sp_get_sub adjusts it. A
					// result of -1 means all current SP. A result of -2 means all but 1 SP and
					// also drops HP to 1. On the repeat turn (repeat_flg) no SP is checked or
					// spent.
					wkcnt = skill_data_tbl[(int)btl_chr_skill[btl_act_que_tbl[0]]][0];//NEED_SP
					if( btl_act_que_tbl[0] < btl_ply_max )
					{
						wkcnt = ace_shouhi_sp_get_sub( btl_act_que_tbl[0], wkcnt,
									btl_chr_skill[btl_act_que_tbl[0]], 1 );
					}
					if( wkcnt == -1 )
					{
						wkcnt = btl_chr_sp_write[btl_act_que_tbl[0]];
					}
					else if( wkcnt == -2 )
					{
						wkcnt = btl_chr_sp_write[btl_act_que_tbl[0]]-1;
						btl_chr_hp[btl_act_que_tbl[0]]       = 1;
						btl_chr_hp_write[btl_act_que_tbl[0]] = 1;
					}
					if( repeat_flg == false )
					{
						if( btl_chr_sp_write[btl_act_que_tbl[0]] < wkcnt )
						{
							btl_msg_log_clear();
							attack_hit_flg = false;
							skl_hatudou_miss_flg = true;
							btl_pha = 32;
							dam_draw_req( btl_act_que_tbl[0],0,0,4,0);
							btl_msg_log_set("しかしSPが足らなかった!" ,"", 12);
							break;
						}
						// btl_keep_sp holds the SP from before payment, which the SP-based hit
						// counts below use. A party member's remaining SP is also written to
						// scr_hensu[295 + member id].
						btl_keep_sp     = btl_chr_sp_write[btl_act_que_tbl[0]];
						shouhi_sp       = wkcnt;
						btl_chr_sp_write[btl_act_que_tbl[0]] -= wkcnt;
						btl_chr_sp[btl_act_que_tbl[0]] = btl_chr_sp_write[btl_act_que_tbl[0]];
						if( btl_act_que_tbl[0] < btl_ply_max )
						{
							wkcnt = scr_hensu[ 262+btl_act_que_tbl[0] ];
							scr_hensu[ 295+wkcnt ] =
								(short)btl_chr_sp[btl_act_que_tbl[0]];
						}
					}
					if( skill_data_tbl[skillIdxSta][8] != 215 )
					{
						wkcnt = scr_hensu[ 262+btl_act_que_tbl[0] ];
						btl_msg_log_set( skill_name_tbl[skillIdxSta], "" ,-1);
					}
					if( btl_com_dat == 2 )
					{
						btl_skl_msg_flg = true;
					}
					if( btl_act_que_tbl[0] < btl_ply_max && !ev_atk_flg && !btl_auto_flg &&
						sys_save[9] == 1 )
					{
						if( btl_chr_skill[btl_act_que_tbl[0]] < 0 )
						{
							battle_efe_idx = (short)efe_req( 0, 7, 0,0,
										btl_act_que_tbl[0]+1, 0,0 );
						}
						else if( btl_chr_skill[btl_act_que_tbl[0]] < 80 )
						{
							battle_efe_idx = (short)efe_req( 0, 7, 0,0,
										btl_act_que_tbl[0]+1, 0,0);
						}
					}
					if( btl_auto_flg || sys_save[9] == 0 )
					{
						btlaniTime = 0;
					}
					snd_req_sub( 19, 1 );
				}
				// Outside a stun chain, the skill waits while btlaniTime counts down by one per
				// call, with btl_moji_flg bit 7 marking the wait. The rest runs on the call where
				// it reaches 0.
				if( !bcombo_ply_flg )
				{
					if( btlaniTime != 0 )
					{
						btl_moji_flg |= (1<<7);
						btlaniTime--;
					}
					if( btlaniTime != 0 ) { break; }
				}
				if( btl_act_que_tbl[0] < btl_ply_max )
				{
					efe_kill( eishou_efe_buf_keep[btl_act_que_tbl[0]] );
					eishou_efe_buf_keep[btl_act_que_tbl[0]] = -1;
				}
				if( (btl_chr_stat[btl_act_que_tbl[0]]&(1<<13)) != 0 )
				{
					selBtl = 1;
					Attack_Target = (short)konran_skl_tag_chk(btl_act_que_tbl[0],
						Attack_Target, skillIdxSta );
				}
				if( skill_data_tbl[skillIdxSta][3] == 1 )//自分を対象としたスキル
				{
					Attack_Target = btl_act_que_tbl[0];
				}
				// Except for effects 14..19, a down target is replaced with a living one on the
				// same side. Scopes 8 and 9 look in the same row; scope 6 looks in the same column
				// for enemies, where areas 7 and 10 both give (area-6)%3 = 1. The loops do not
				// break, so the last match wins.
				if( skill_data_tbl[skillIdxSta][8] < 14 ||
					skill_data_tbl[skillIdxSta][8] > 19 )
				{
					if( btl_chr_hp[Attack_Target] <= 0 )
					{
						wkcnt  = 0;
						wkcnt2 = btl_ply_max;
						if( Attack_Target >= btl_ply_max )
						{
							wkcnt  = btl_ply_max;
							wkcnt2 = btl_chr_max;
						}
						if( skill_data_tbl[skillIdxSta][3] == 8 ||
							skill_data_tbl[skillIdxSta][3] == 9 )
						{
							for( i = wkcnt ; i < wkcnt2 ; i++ )
							{
								if( btl_chr_pos[Attack_Target] == btl_chr_pos[i] &&
									btl_chr_hp[i] > 0 )
								{
									Attack_Target = (short)i;
								}
							}
						}
						else if( skill_data_tbl[skillIdxSta][3] == 6 &&
								Attack_Target >= btl_ply_max)
						{
							for( i = wkcnt ; i < wkcnt2 ; i++ )
							{
								if( (btl_chr_area[Attack_Target]-6)%3 ==
									(btl_chr_area[i]-6)%3 &&
									btl_chr_hp[i] > 0 )
								{
									Attack_Target = (short)i;
								}
							}
						}
					}
					// For an enemy user, selUse mirrors the target index within its own side, as
					// the party cursor does.
					Attack_Target = target_reset( Attack_Target , 0 );
					if( btl_act_que_tbl[0] >= btl_ply_max )
					{
						selUse = Attack_Target;
						if( Attack_Target >= btl_ply_max )
						{
							selUse = Attack_Target-btl_ply_max;
						}
					}
				}
				btlaniTime   = 0;
				btl_moji_flg = 0;
				if( skill_data_tbl[skillIdxSta][8] != 215 )//VITAL設定スキル
				{
					moji_time = 0;
				}
				// Phase 4 (NOR_ATK) follows. idx takes the skill's effect number [10]; -1 means no
				// effect is drawn.
				btl_pha = 4;//NOR_ATK
				if( btl_act_que_tbl[0] < btl_ply_max && !repeat_flg )//行動情報報告
				{
					Update_Counter( 599, 1 );
				}
				idx = skill_data_tbl[skillIdxSta][10];
				// Effect 48 skips the attack and goes to the escape check in phase 12, which
				// treats this effect as a sure escape. other_flg bit 2 asks PHA_END to add the
				// skill's extra wait.
				if( skill_data_tbl[skillIdxSta][8] == 48 )
				{
					btl_pha = 12;//ED_CHK
					if( btl_act_que_tbl[0] < btl_ply_max )
					{
						scr_hensu[ 295+(scr_hensu[262+btl_act_que_tbl[0]]) ] =
							(short)btl_chr_sp[btl_act_que_tbl[0]];
					}
					other_flg |= (1<<2);//エフェクトチェック
					break;
				}
				// [9] 55 dashes the user to the target. With effect 41 and [11] -1, it also has a
				// 25% chance in btl_esc_flg battles to knock the target half a screen away and set
				// jyogai_flg, provided the target's accumulated damage is still below its HP.
				if( skill_data_tbl[skillIdxSta][9] == 55 )//初速度高攻撃技
				{
					if( !btl_auto_flg && sys_save[9] == 1 )
					{
						btl_move_wait = 4;
						chr_move_req( btl_act_que_tbl[0],0,0,
									  Attack_Target+1,1,0,0);
						flash_req_flg = true;
					}
					if( skill_data_tbl[skillIdxSta][8] == 41 &&
						skill_data_tbl[skillIdxSta][11] == -1 &&
						srnd()%100 < 25 &&
						btl_esc_flg &&
						dam_keep_tbl[(int)Attack_Target] <btl_chr_hp[(int)Attack_Target] )
					{
						jyogai_flg = true;
						if( Attack_Target < btl_ply_max )
						{
							chr_move_req(Attack_Target,
								SCREEN_WIDTH/2,0,Attack_Target+1,3,0,2);
						}
						else
						{
							chr_move_req(Attack_Target,
								SCREEN_WIDTH/2*-1,0,Attack_Target+1,3,0,2);
						}
					}
				}
				// skl_target_set fills btl_tag_set_tbl. The first living entry becomes the
				// reference target; revive effect 19 accepts any entry. If there are no entries,
				// the turn ends with a message.
				skl_target_set( (int)Attack_Target );//スキル対象設定
				Attack_Target   = -1;
				for( i = 0 ; i < tag_set_idx_max ; i++ )
				{
					if( (btl_tag_set_tbl[i]) != -1 )
					{
						if( (skill_data_tbl[skillIdxSta][8] == 19) ||
							btl_chr_hp[btl_tag_set_tbl[i]] > 0 )
						{
							Attack_Target = btl_tag_set_tbl[i];
							break;
						}
					}
				}
				if( Attack_Target == -1 )
				{
					attack_hit_flg = false;
					btl_pha = 32;
					dam_draw_req( btl_act_que_tbl[0],0,0,4,0);
					btl_msg_log_set("対象が見つかりませんでした‥" ,"" ,12);
					break;
				}
				// Skills without random hits make the target wait for its hit through
				// tag_req_wait_set.
				if( skill_data_tbl[skillIdxSta][14] == 0 )//POWERのあるスキルはﾀｰｹﾞｯﾄﾜｲﾄしない
				{
					tag_req_wait_set( Attack_Target );
				}
				// One effect is requested per distinct target: the inner loop looks back through
				// earlier entries, and wkcnt stays -1 only at a target's first occurrence. A
				// negative idx is made positive and registered with one_draw_efe_no_set. Effect
				// 358 uses effect 30 on party targets, and 48 is drawn at each slot whose member
				// id is 3. battle_efe_idx keeps the last successful request.
				if( !btl_auto_flg && sys_save[9] == 1 && idx != -1 )
				{
					battle_efe_idx = -1;
					rand = 0;
					for( i = 0 ; i < tag_set_idx_max ; i++ )
					{
						if( btl_tag_set_tbl[i] != -1 )
						{
							wkcnt = -1;
							if( i > 0 )
							{
								for( wkcnt = i-1 ; wkcnt >= 0 ; wkcnt-- )
								{
									if( btl_tag_set_tbl[i] == btl_tag_set_tbl[wkcnt] )
									{
										break;
									}
								}
							}
							if( wkcnt < 0 )
							{
								int[] id = new int[] { 0,0 };
								if( one_draw_efe_chk( idx, 0 ) == 0 )
								{
									if( idx < 0 )
									{
										idx = -idx;
										one_draw_efe_no_set(idx,0);
									}
									pos_mov_efe_chk(idx,Attack_Target+1,id);
									if( idx == 358)
									{
										if( btl_tag_set_tbl[i] >= btl_ply_max )
										{
											rand = effect_request(idx,
																id[0],
																id[1],
																btl_tag_set_tbl[i]+1,
																4+btl_req_wait_time[btl_tag_set_tbl[i]]);
										}
										else
										{
											rand = effect_request(30,
																id[0],
																id[1],
																btl_tag_set_tbl[i]+1,
																4+btl_req_wait_time[btl_tag_set_tbl[i]]);
										}
									}
									else if( abs(idx) == 48)
									{
										for( wkcnt2 = 0 ; wkcnt2 < btl_ply_max ; wkcnt2++ )
										{
											wkcnt3 = scr_hensu[262+wkcnt2];
											if( wkcnt3 == 3 )
											{
												rand = effect_request(idx,
																		pos_x_get( wkcnt2,
																		btl_chr_down_x[wkcnt2])-5,
																		btl_chr_down_y[wkcnt2],
																		0,
																		4+btl_req_wait_time[btl_tag_set_tbl[i]]);
											}
										}
									}
									else
									{
										rand = effect_request(idx,
															 id[0],
															 id[1],
															 btl_tag_set_tbl[i]+1,
															 4+btl_req_wait_time[btl_tag_set_tbl[i]]);
									}
									if( rand != -1 )
									{
										battle_efe_idx = (short)rand;
									}
								}
							}
						}
					}
				}
				if( !btl_auto_flg && sys_save[9] == 1 && skillIdxSta >= 0 )//自動でない時
				{
					chr_non_draw_req(skillIdxSta,btl_act_que_tbl[0]);
				}
				dam_sound_reset();
				rand = 0;
				// Random-hit skills. [14] gives the hit count: values below 100 are used directly.
				// 10000-10020 derive it from the user's current HP, its SP before payment, or
				// btl_keep_ecnt, and other values of 100 and up are ranges. A count of 0 becomes
				// 1. dam_keep_tbl accumulates damage per target across hits and carries over
				// within a stun chain.
				if( skill_data_tbl[skillIdxSta][14] > 0 ) //現在POWER依存
				{
					int tag_cnt = 1;
					int tag_num = 0;
					int[] lv = { -1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 };
					int[] my = { -1,-1,-1,-1,-1,-1,-1,-1,-1,-1 };
					if( !bcombo_ply_flg )
					{
						for( i = 0 ; i < 10 ; i++ )
						{
							dam_keep_tbl[i] = 0;
						}
					}
					// Worked examples with 1237 HP: 10000 gives 7; 10001 gives 7 times 1.5 rounded
					// up, 11; 10002 gives 3; 10003 gives 1; 10004 gives 7 + 2 = 9; 10005 gives
					// (7+3+2)/2 = 6. With 456 SP, 10012 gives (6+5+4)/3 = 5.
					num = skill_data_tbl[skillIdxSta][14];
					if( num == 10000 )//現在HPの下１桁
						{ num = btl_chr_hp[btl_act_que_tbl[0]]%10; }
					else if( num == 10001 )//現在HPの下１桁
					{
						num = btl_chr_hp[btl_act_que_tbl[0]]%10;
						if( (num*3)%2 == 0 )
							{ num = num*3/2; }
						else
							{ num = num*3/2+1; }
					}
					else if( num == 10002 )//現在HPの下２桁
						{ num = btl_chr_hp[btl_act_que_tbl[0]]%100/10; }
					else if( num == 10003 )//現在HPの下２桁
						{ num = btl_chr_hp[btl_act_que_tbl[0]]%100/10/2; }
					else if( num == 10004 )//現在HPの下３桁
						{ num = btl_chr_hp[btl_act_que_tbl[0]]%10
							  + btl_chr_hp[btl_act_que_tbl[0]]%1000/100; }
					else if( num == 10005 )//現在HPの下３桁
						{ num =((btl_chr_hp[btl_act_que_tbl[0]]%10
							  + btl_chr_hp[btl_act_que_tbl[0]]%100/10
							  + btl_chr_hp[btl_act_que_tbl[0]]%1000/100)/2); }
					else if( num == 10010 )//現在SPの下１桁
						{ num = btl_keep_sp%10; }
					else if( num == 10011 )//現在SPの下２桁
						{ num = btl_keep_sp%100/10; }
					else if( num == 10012 )//現在SPの下３桁
						{ num = (btl_keep_sp%10
							  + btl_keep_sp%100/10
							  + btl_keep_sp%1000/100)/3; }
					else if( num == 10020 )//現在KNOWLEDGE値
						{ num = btl_keep_ecnt; }
					else if( num >= 100 )//ﾗﾝﾀﾞﾑ
					{
						// A range stores the minimum in the low two digits and the maximum above
						// them. 503 gives 3 + srnd()%3, which is 3 to 5 hits for a non-negative
						// roll.
						wkcnt  = num%100;
						wkcnt2 = num/100;
						num = wkcnt + (srnd()%(wkcnt2 - wkcnt + 1));
					}
					if( num == 0 ) { num = 1; }
					// Effect 163 hits once per living member of the target side, minus one when
					// the user is on that side.
					if( skill_data_tbl[skillIdxSta][8] == 163 )//イリュージョン新スキル
					{
						if( Attack_Target >= btl_ply_max )
						{
							num = living_chr_get(1);
							if( btl_act_que_tbl[0] >= btl_ply_max )
								{ num --; }
						}
						else
						{
							num = living_chr_get(0);
							if( btl_act_que_tbl[0] < btl_ply_max )
								{ num --; }
						}
					}
					rand = num;
					loop_flg = 0;
					dam_draw_position = 0;
					// dam_draw_position staggers where the numbers appear. It starts at 5 for a
					// two-hit skill and cycles through 0..6 with each hit.
					if( rand == 2 ) { dam_draw_position = 5; }
					// Up to 10 targets are copied into my before btl_target_reset clears the
					// shared table; dam_req_idx ends on the last one copied.
					for( i = 0 ; i < tag_set_idx_max ; i++ )
					{
						if( (btl_tag_set_tbl[i]) != -1 )
						{
							my[tag_num] = btl_tag_set_tbl[i];
							dam_req_idx = (sbyte)my[tag_num];
							tag_num ++;
							if( my.Length <= tag_num ) { break; }
						}
					}
					btl_target_reset();

					for( i = 0 ; i < rand ; i++ )
					{
						wkcnt2 = skill_draw_dam_wait_get( skillIdxSta, i, rand ) + 4;
						if( btl_auto_flg || sys_save[9] == 0 )
						{
							wkcnt2 = 0;
						}
						// Scopes 12, 14, 9 and 5 hit one randomly chosen living copied target per
						// hit; other scopes hit every copied target on every hit. If all copied
						// targets are down, the hit falls on the first slot of the target's side
						// (0 or btl_ply_max).
						if( skill_data_tbl[skillIdxSta][3] != 12 &&
							skill_data_tbl[skillIdxSta][3] != 14 &&
							skill_data_tbl[skillIdxSta][3] != 9 &&
							skill_data_tbl[skillIdxSta][3] != 5 )
						{
							tag_cnt = 0;
							for( k = 0 ; k < tag_num ; k++ )
							{
								lv[k] = my[k];
								tag_cnt++;
							}
						}
						else
						{
							for( k = 0 ; k < tag_num ; k ++ )//RAN_TAG_SET 処理
							{
								if( btl_chr_hp[my[k]] > 0 )
									{ break; }
							}
							if( k == tag_num )
							{
								//ループ回避処理-->
								wkcnt  = btl_ply_max;
								if( Attack_Target < btl_ply_max )
								{
									wkcnt = 0;
								}
								if( IApplication.DebugMode() )
									{ Log.debug("RAN_TAG_SET 無限ループ回避処理実行:"+wkcnt); }
								//ループ回避処理<--
							}
							else
							{
								//生存者がいれば、生存者中でランダムに１回ターゲットを選ぶ
								for( ; ; )
								{
									wkcnt = srnd()%tag_num;
									wkcnt = my[wkcnt];
									if( btl_chr_hp[wkcnt] > 0 )
										{ break; }
								}
							}
							lv[0] = wkcnt;
							tag_cnt = 1;
						}
						for( k = 0 ; k < tag_cnt ; k++ )
						{
							wkcnt = lv[k];
							// For each target, one not yet registered goes through
							// btl_target_set_sub. If reflect_chk fires, the hit goes back to the
							// user with a 3-call reflect display.
							if( target_set_chk( wkcnt ) == 0 )
							{
								wkcnt = btl_target_set_sub(wkcnt, false);//TAG_SET
							}
							attack_hit_flg = true;
							other_flg &= ~(1 << 8);
							renkei_atk_clr_flg[wkcnt] = false;
							nor_atk_flg_reset();
							if (reflect_chk(wkcnt) != 0)
							{
								btl_ref_draw_time[wkcnt] = 3;
								wkcnt = btl_act_que_tbl[0];
							}
							// Skills use damage mode 1. Other commands use mode 0 and, for a
							// non-zero skill kind, are scaled by [7] percent in 64-bit arithmetic,
							// so 4000 at 150 becomes 6000 without the product overflowing an int.
							if (btl_com_dat == 2)
							{
								btl_damage_point =
									btl_damage_get(btl_act_que_tbl[0], wkcnt, 1);
							}
							else
							{
								btl_damage_point =
									btl_damage_get(btl_act_que_tbl[0], wkcnt, 0);
								if( btl_damage_point > 1 &&
									skill_data_tbl[skillIdxSta][2] != 0 )
								{
									btl_damage_point =
									   (int)(((long)btl_damage_point * skill_data_tbl[skillIdxSta][7])/100L);
								}
							}
							// Multi-hit modifiers: 219 multiplies the second hit by 6. 213 loses
							// 5% per earlier hit, so hit 4 deals 16/20. 248 keeps two thirds per
							// earlier hit (100, 66, 44). 218 gains 5% per hit. After 213 and 248
							// the damage stays at least 1.
							if( btl_damage_point > 1 )
							{
								if (skill_data_tbl[skillIdxSta][8] == 219 ||
									skill_data_tbl[skillIdxSta][9] == 219)
								{
									if( i == 1 )
									{
										btl_damage_point *= 6;
									}
								}
								if( skill_data_tbl[skillIdxSta][8] == 213 ||
									skill_data_tbl[skillIdxSta][8] == 248 )
								{
									if( skill_data_tbl[skillIdxSta][8] == 213 )
									{
										btl_damage_point = (btl_damage_point*(20-i))/20;
									}
									else
									{
										for( tokke_cnt = 0 ; tokke_cnt < i ; tokke_cnt++ )
										{
											btl_damage_point = btl_damage_point*2/3;
										}
									}
									if( btl_damage_point < 1 )
									{ btl_damage_point = 1; }
								}
								if( skill_data_tbl[skillIdxSta][8] == 218 )//ボム新スキル
								{
									btl_damage_point = (btl_damage_point*(20+i))/20;
								}
							}
							// ran_dam_flg records that some hit dealt more than 1. Afterwards, a
							// shade accessory, effect 144 (75% chance) or effect 220 ([11] percent
							// chance) can reduce the hit to zero.
							if( btl_damage_point > 1 )
							{
								ran_dam_flg = true;
							}
							if( ace_shade_chk( wkcnt ) != 0 )//ソウルシェード
							{
								btl_damage_point = 0;
							}
							if( skill_data_tbl[skillIdxSta][8] == 144 )
							{
								attack_hit_flg = true;
								if( srnd()%100 < 75 )
								{
									btl_damage_point = 0;
								}
							}
							if( skill_data_tbl[skillIdxSta][8] == 220 ||
								skill_data_tbl[skillIdxSta][9] == 220 )
							{
								if( srnd()%100 < skill_data_tbl[skillIdxSta][11] )
								{
									btl_damage_point = 0;
								}
							}
							// dam_draw_req_sub returns the value actually shown. Its negation is
							// added to dam_keep_tbl for targets without accessory 359 or
							// non-death. Each hit after that total reaches current HP adds to
							// over_kill_num.
							btl_damage_point = dam_draw_req_sub( wkcnt,
													btl_damage_point,wkcnt2,0);
							if( ace_soubi_chk( wkcnt, 359 ) == 0 &&
								non_death_chk( wkcnt ) == 0 )
							{
								dam_keep_tbl[wkcnt] += btl_damage_point*-1;
								if (btl_chr_hp[wkcnt] <= dam_keep_tbl[wkcnt])
								{
									over_kill_num[wkcnt]++;
								}
							}
							if( btl_damage_point != 0 )
							{
								skl_combo_num_add( btl_act_que_tbl[0] );
							}
							skl_ran_efe_req( skillIdxSta, wkcnt2, wkcnt );
						}
						dam_draw_position ++;
						if (dam_draw_position >= 7) { dam_draw_position = 0;}
						// [9] 57 also moves the user between hits with its own effect. The first
						// move uses a 4-call delay and later ones use 0.
						if (skill_data_tbl[skillIdxSta][9] == 57 &&
							!btl_auto_flg && sys_save[9] == 1)
						{
							if (btl_act_que_tbl[0] < btl_ply_max)
							{
								ran_move_mode = 1;
								ran_move_tag_tbl_idx = 0;
								battle_efe_idx = (short)effect_request(idx, 0, 0, wkcnt + 1, wkcnt2 + 2);
								wkcnt2 = 4;
								if (loop_flg != 0) { wkcnt2 = 0; }
								rnd_mov_pos_set(loop_flg, wkcnt, wkcnt2);
							}
							else
							{
								battle_efe_idx = (short)effect_request(idx, 0, 0, wkcnt + 1, wkcnt2 + 2);
								wkcnt2 = 4;
								if (loop_flg != 0) { wkcnt2 = 0; }
							}
							loop_flg ++;
						}
					}
					dam_draw_position = 0;//ランダム技用flg初期化
				}
				if( skillIdxSta >= 0 && skillIdxSta <= 79 &&
					!btl_auto_flg && sys_save[9] == 1 )//自動でない時
				{
					dam_sound_req( skillIdxSta,rand,0);
				}
				// Effect 166 rolls rand_inori_no from 1 to 22 as (0..87)/4 + 1, and rerolls once
				// if the first result is 15.
				if( skill_data_tbl[skillIdxSta][8] == 166 )//祈り
				{
					rand_inori_no = (byte)(srnd()%88/4+1);
					if( rand_inori_no == 15 ) { rand_inori_no = (byte)(srnd()%88/4+1); }
					if( IApplication.DebugMode() ) { Log.debug("rand_inori_no="+rand_inori_no); }
				}
				// other_flg bit 2 tells PHA_END to add the skill's extra wait, [5]-10, to the
				// user's queue time. It is not set for enemies with monster_dat_tbl [19] bit 9,
				// nor for skills used with accessory 359 other than effect 209.
				wait_ofs = 0;
				if( btl_act_que_tbl[0] < btl_ply_max ||
					(monster_dat_tbl[btl_act_que_tbl[0]-btl_ply_max][19]&(1<<9)) == 0 )
				{
					if( ace_soubi_chk( btl_act_que_tbl[0], 359 ) == 0 ||
						btl_com_dat != 2 ||
						skill_data_tbl[(int)btl_chr_skill[btl_act_que_tbl[0]]][8] == 209 )
					{
						other_flg |= (1<<2);
					}
				}
			}
			else if( btl_act_que_tbl[0] < btl_ply_max )
			{
				// A party member without a decided action. Auto battle, flg2 bits 8 or 11, or
				// raging_flg choose a normal attack directly; otherwise the command menu takes
				// input.
				if( !btl_auto_flg && !narabi_win_flg &&
					 !raging_flg && (btl_chr_flg2[btl_act_que_tbl[0]]&(1<<8|1<<11))==0 )
				{
					sftKeyChg  = 2;
					sftKeyChg2 = 6;
				}
				btl_menu_flg = true;
				btl_chr_flg[btl_act_que_tbl[0]] &= 0x07FBF000;	 //戦闘中フラグ設定/解除
				// After a chained attack (btl_moji_flg bit 24), its message holds the menu back
				// until btlaniTime runs out or any key clears it.
				if( (btl_moji_flg & (1<<24)) != 0 )//連撃からのキャンセル
				{
					if( btlaniTime > 0 )
					{
						btlaniTime--;
					}
					if( joyTrg != 0 )
					{
						btlaniTime = 0;
						joyTrg = 0;
						moji_time = 1;
						btl_msg_log_clear();
					}
					if( btlaniTime > 0 ) { break; }//連撃からのキャンセル
				}
				// accele_wait counts down calls during which no command is taken.
				if( accele_wait == 0 )
				{
					if( btl_auto_flg || (btl_chr_flg2[btl_act_que_tbl[0]] &
						(1 << 8 | 1 << 11)) != 0 || raging_flg )
					{
						btl_attack_dat_set();
						btl_target_reset();
						// Automatic attack: with weapon 76, tag_rnd_chg_chk(25) picks a random
						// target; otherwise the front target from fast_tag_set is used. A raging
						// turn shows item 359's message and then ends raging.
						fast_tag_set(1);
						if (chr_wep_chk(btl_act_que_tbl[0], 76) != 0)//反転
						{
							Attack_Target = (short)tag_rnd_chg_chk(25);
						}
						else
						{
							Attack_Target = target_reset((int)selUse + btl_ply_max,
							0 );
						}
						Attack_Target =
							(short)nor_atk_tag_set((int)btl_act_que_tbl[0],
							(int)Attack_Target);
						if( raging_flg != false )
						{
							item_kouka_msg_set(359,1);
							raging_flg = false;
						}
					}
					else
					{
						// A touch selects a command with the first tap (sound 16) and runs it on a
						// second tap of the same item. Confirm keys and stun chains run the
						// current selection directly.
						touch_sel = -1;
						touch_sel = Touch( 6,3,
								 SCREEN_OFS_X+242,92,135,135,168,157,0,0 );
						if( touch_sel != -1 || (joyTrg & ((1 << 20)|(1 << 5))) != 0 ||
							bcombo_ply_flg != false )
						{
							if( (touch_sel != -1 && selBtlBk == touch_sel) ||
								touch_sel == -1 || bcombo_ply_flg != false )
							{
								tally_idx =
								  tougijyou_num_get(scr_hensu[18],scr_hensu[19]);
								// wkcnt holds the acting slot's member id, which indexes
								// per-member saved settings and skill lists.
								wkcnt = scr_hensu[262+btl_act_que_tbl[0]];
								//被操り敵選択解除
								if( (btl_chr_stat[btl_act_que_tbl[0]]&
									((1<<15))) != 0 &&
									(joyTrg & ((1<<1|1<<0))) != 0 )
									{ break; }
								if( bcombo_ply_flg != false )
								{
									selBtlBk = 1;
								}
								//カーソル変更->
								if( bcombo_ply_flg == false &&
									(joyTrg & (
									(1<<6|1<<5|1<<4|1<<3|1<<2|1<<1))) != 0 )
								{
									// Keys on bits 1 to 6 choose commands 0 to 5 immediately.
									selBtlBk = 0;
									if( (joyTrg & (1<<1)) != 0 )
										{ selBtlBk = 0; }
									else if( (joyTrg & (1<<2)) != 0 )
										{ selBtlBk = 1; }
									else if( (joyTrg & (1<<3)) != 0 )
										{ selBtlBk = 2; }
									else if( (joyTrg & (1<<4)) != 0 )
										{ selBtlBk = 3; }
									else if( (joyTrg & (1<<5)) != 0 )
										{ selBtlBk = 4; }
									else if( (joyTrg & (1<<6)) != 0 )
										{ selBtlBk = 5; }
									selNum = selBtlBk;
								}
								selBtl = selBtlBk;
								//カーソル変更<-
								if( ( joyTrg & (1<<9)) != 0 )//半自動
								{
									// Semi-auto reuses the member's remembered command at
									// scr_hensu[457 + member id], which semi_auto_dat_set records.
									// In a stun chain it is used only when that command is 1.
									if( bcombo_ply_flg == false ||
										scr_hensu[457+scr_hensu[262+btl_act_que_tbl[0]]] == 1 )
									{
										selBtl = scr_hensu[457+scr_hensu[262+btl_act_que_tbl[0]]];
										if( selBtl == 0 || selBtl == STATUS_KCHECK_NOCHECK || selBtl == 1 || selBtl == 2 )
										{
											selBtlBk = selBtl;
										}
										semi_auto_flg = true;
									}
								}
								// Refused commands restore the cursor, cancel semi-auto and stay
								// in phase 2. This covers skills under status 15 or 12 or arena
								// rule 13, STATUS_KCHECK_NOCHECK with no usable skill or with
								// armour 359, items under arena rule 10, and escape in battles
								// without btl_esc_flg.
								if( selBtlBk == 1 || selBtlBk == STATUS_KCHECK_NOCHECK )//スキル
								{
									if( (btl_chr_stat[btl_act_que_tbl[0]]&(1<<15|1<<12)) != 0 ||
										(scr_flg[94] != 0 && tally_idx == 13) )  //強制スキル不可
									{
										semi_auto_flg = false;
										sel_ctrl_sub_init(2, selBtlBk, 6, 3,
														  1);
										break;
									}
									if( (get_use_skill_cnt(5,wkcnt) == 0 &&
									   ace_soubi_chk(btl_narabi_idx_get(wkcnt), 359) == 0) ||
									   chr_amr_chk(btl_act_que_tbl[0],359) != 0 )
									{
										if( selBtlBk == STATUS_KCHECK_NOCHECK )
										{
											semi_auto_flg = false;
											sel_ctrl_sub_init(2, selBtlBk, 6, 3,
															  1);
											break;
										}
									}
								}
								else
								{
									if( selBtlBk == 2 &&
										scr_flg[94] != 0 &&
										tally_idx == 10 )//強制アイテム不可
									{
										semi_auto_flg = false;
										sel_ctrl_sub_init(2, selBtlBk, 6, 3, 1);
										break;
									}
									if (btl_esc_flg == false && selBtlBk == 5)//逃走
									{
										semi_auto_flg = false;
										sel_ctrl_sub_init(2, selBtlBk, 6, 3,
										1);
										break;
									}
								}
								narabi_win_flg = false;
								type = 1;
								btlaniTime = 0;
								snd_req_sub( 17, 1 );
								btl_chr_flg[btl_act_que_tbl[0]] &= 0x07FBF000;//戦闘中フラグ設定/解除
								tokke_cnt = 0;
								// type stays 1 unless semi-auto jumps straight into target
								// selection, in which case the generic phase change after the
								// switch is skipped. tokke_cnt 1 marks commands that bring up the
								// cancel key.
								switch( selBtl )
								{
								case 0://こうげき
									btl_com_dat = 1;
									area_check = 0;
									tokke_cnt = 1;
									if (btl_auto_flg == false)
									{
										btl_msg_log_clear();
										fast_tag_set( 1 );
									}
									if (chr_wep_chk(btl_act_que_tbl[0], 75) != 0)//反転
										{skillIdxSta = 82;}
									break;

								case 99://スキル
								case 1:
								// The item and skill lists share have_item_list. The item list
								// keeps inventory entries (count in scr_hensu[752], ids from
								// scr_hensu[753] on) with an id of 50 or less and data bit 7 set.
								case 2://アイテム
									tokke_cnt = 1;
									itemIdx    = 0;
									itemIdxSta = 0;
									selSubMnu  = 0;
									win_ret_ani_flg = false;
									win_ani_wait    = 1;
									selGrp = 1;
									have_item_list_max = 0;
									if (selBtl == 2)//アイテム
									{
										btl_msg_log_clear();
										item_show_mode = 1;
										for (i = 0; i < scr_hensu[752]; i++)
										{
											if (scr_hensu[753 + i] <= 50 &&
												(item_dat_tbl[scr_hensu[753 + i]][0] & (1 << 7)) != 0)
											{
												have_item_list[have_item_list_max++] = scr_hensu[753 + i];
											}
										}
										// Semi-auto item: the remembered item scr_hensu[461 +
										// member id] is looked up in the list. If found, two
										// return phases are pushed, this one and list phase 8, so
										// cancelling targeting returns to the list. Targeting
										// starts on the party side, or on the enemy side for item
										// kind 24.
										if ((joyTrg & ((1 << 9))) != 0) //半自動
										{
											i = have_item_list_idx_get(
													scr_hensu[461 + (scr_hensu[262 + btl_act_que_tbl[0]])],
													selBtl);
											if (i != -1)
											{
												itemIdx    = i;
												itemIdxSta = item_idx_start_get(selBtl);
												selUse     = 0;
												ret_btl_pha[ret_btl_pha_idx++] = btl_pha;
												ret_btl_pha[ret_btl_pha_idx++] = 8;
												btl_pha                        = 6;//TAG_PHA
												btl_com_dat                    = 3;
												tag_set_flg                    = false;
												if (item_dat_tbl[have_item_list[itemIdx]][2] == 24)
												{
													area_check = 0;
													btl_pha    = 7; //AREA_PHA
													skillIdxSta    =
														item_effect_no_tbl[have_item_list[itemIdx]][3];
													fast_tag_set(1);
												}
												else
												{
													fast_tag_set(0);
												}
												type = 0;
												sftKeyChg = 3;
											}
											else
											{
												semi_auto_flg = false;
											}
										}
									}
									else if (selBtl == 1 || selBtl == STATUS_KCHECK_NOCHECK)//スキル
									{
										btl_msg_log_clear();
										item_show_mode = 3;
										skl_mode = 0;
										// use_zoku_max counts one skill group, or two when
										// scr_hensu[485 + member id] is set.
										use_skill_list_set(wkcnt, skl_mode);
										selSubMnu = 0;
										use_zoku_max = 1;
										if (scr_hensu[485 + wkcnt] != -1)
										{
											use_zoku_max++;
										}
										// Semi-auto skill works the same way, with return phase 9,
										// once skill_use_chk returns 0 for the current SP.
										// Self-side kinds 9 and 10 start targeting on the party;
										// other kinds start on the enemies.
										if ((joyTrg & ((1 << 9))) != 0) //半自動
										{
											use_skill_list_set(wkcnt, 2);
											i = have_item_list_idx_get(
												scr_hensu[461 + (scr_hensu[262 + btl_act_que_tbl[0]])],
												selBtl);
											if (i != -1)
											{
												itemIdx    = i;
												itemIdxSta = item_idx_start_get(selBtl);
												skillIdxSta    = have_item_list[itemIdx];
												if (skill_data_tbl[skillIdxSta][2] == 3 ||
													skill_data_tbl[skillIdxSta][2] == 1)
												{
													btl_com_dat = 9;
												}
												else
												{
													btl_com_dat = 2;
												}
												if (skill_use_chk(wkcnt, skillIdxSta, btl_chr_sp_write[btl_act_que_tbl[0]], 1) == 0)
												{
													sftKeyChg = 3;
													if (selBtl != 1 && selBtl != STATUS_KCHECK_NOCHECK)
													{
														sftKeyChg2 = 6;
													}
													selUse = 0;
													ret_btl_pha[ret_btl_pha_idx++] = btl_pha;
													ret_btl_pha[ret_btl_pha_idx++] = 9;
													btl_chr_flg[btl_act_que_tbl[0]] |= (1 << 2);
													btl_chr_skill[btl_act_que_tbl[0]] =
														(short) skillIdxSta;
													i = skillIdxSta;
													if (skill_data_tbl[i][2] == 9 ||
														skill_data_tbl[i][2] == 10)
													{
														btl_pha = 6; //TAG_PHA
														tag_set_flg = false;
														fast_tag_set(0);
														stan_skl_dat_set(0, cpu_cnt == 1);
													}
													else
													{
														btl_pha = 7; //AREA_PHA
														tag_set_flg = false;
														area_check = 0;
														fast_tag_set(1);
														stan_skl_dat_set(1, cpu_cnt == 1);
													}
													auto_kinshi_flg = false;
													type            = 0;
												}
												else
												{
													semi_auto_flg = false;
												}
											}
											else
											{
												semi_auto_flg = false;
											}
										}
									}
									not_flip_cnt = 1;
									break;

								// Command 3 sets flag bit 0 on the actor and records the choice
								// for semi-auto.
								case 3://攻撃
									btl_chr_flg[btl_act_que_tbl[0]] |= (1 << 0);
									semi_auto_dat_set(btl_act_que_tbl[0], selBtl, 0);
									break;

								// Command 4 swaps the actor between rows 0 and 1. The x difference
								// goes into btl_chr_move_x, so chr_move_req animates the move from
								// the old position.
								case 4://へんけい
									wkcnt = (int) pos_x_get((int) btl_act_que_tbl[0], 0);
									if (btl_chr_pos[btl_act_que_tbl[0]] == 1)
									{
										btl_chr_pos[btl_act_que_tbl[0]] = 0;
									}
									else
									{
										btl_chr_pos[btl_act_que_tbl[0]] = 1;
									}
									btl_chr_move_x[btl_act_que_tbl[0]] =
										(short) (wkcnt -
										 pos_x_get((int) btl_act_que_tbl[0], (int) 0));
									chr_move_req((int) btl_act_que_tbl[0], 0, 0,
										(int) (btl_act_que_tbl[0] + 1), 3, 0, 0);
									break;

								case 5://にげる
									btl_com_dat = 6;//ESCAPE
									semi_auto_dat_set(btl_act_que_tbl[0], selBtl, 0);
									break;
								}
								// Commands 3 and 4 push no return phase. tokke_ary maps selBtl to
								// the next phase: 0 to 7 (enemy area), 1 to 9 (skill list), 2 to 8
								// (item list), 3 to 5 (turn end), 4 to 2 (command again), and 5 to
								// 12 (escape check).
								if (type != 0)
								{
									byte[] tokke_ary = {7, 9, 8, 5, 2, 12};
									if (selBtl != 4 && selBtl != 3)
									{
										ret_btl_pha[ret_btl_pha_idx++] = btl_pha;
									}
									btl_pha  = tokke_ary[selBtl];
									sftKeyChg = 0;
									if (tokke_cnt != 0 && !bcombo_ply_flg)
									{
										sftKeyChg = 3;
									}
								}
							}
							else
							{
								// A tap on a different command only moves the cursor there.
								snd_req_sub(16, 1);
								selBtlBk = touch_sel;
							}
						}
						else if((joyCnt & (1<<19|1<<18|1<<17|1<<16)) != 0)//カーソル移動
						{
							// Held direction bits 16-19 move the cursor through sel_ctrl.
							selBtlBk = sel_ctrl();
						}
					}
				}
				else
				{
					accele_wait--;
				}
			}
			else//ENEMY action
			{
				// Enemy turn. The default is phase 4 with a normal attack. btl_mst_tag_thk selects
				// the targeting rule, but at a 5% chance a living slot 0 is targeted instead. In a
				// stun chain the stored target is reused.
				wkcnt2 = 0;
				wkcnt = 0;    //TAG_SET
				tokke_cnt = 0;
				btlaniTime = 0;
				not_skip_flg = false;
				btl_pha = 4;//ENEMY_TAG
				btl_chr_flg[btl_act_que_tbl[0]] &= 0x07FBF000;//戦闘中フラグ設定/解除
				sftKeyChg = 0;//ボタン
				if( !bcombo_ply_flg )
				{
					rand = btl_mst_tag_thk[btl_act_que_tbl[0]-btl_ply_max];
					if( btl_chr_hp[0] > 0 && srnd()%100 < 5 )
						{ rand = 7; }
					switch(rand)
					{
					case 7:
						Attack_Target = 0;
						break;

					// Rules 1 and 2 scan the living party members. Rule 1 picks the lowest HP
					// percentage (300/1000 at 30% beats 500/800 at 62%); rule 2 picks the lowest
					// btl_chr_def. Ties keep the earlier slot.
					case 1:
					case 2:
						wkcnt2 = 0;
						for (wkcnt2 = 0; wkcnt2 < btl_ply_max; wkcnt2++)
						{
							if (btl_chr_hp[(int) wkcnt2] > 0)
								break;
						}
						for (i = wkcnt2 + 1; i < btl_ply_max; i++)
						{
							if (btl_chr_hp[(int) i] > 0)
							{
								if (btl_mst_tag_thk[btl_act_que_tbl[0] - btl_ply_max] == 2)
								{
									if (btl_chr_def[wkcnt2] > btl_chr_def[i])
										wkcnt2 = (int) i;
								}
								else
								{
									if (((btl_chr_hp[(int) wkcnt2]*100) /
										btl_chr_hp_max[wkcnt2]) >
										(btl_chr_hp[(int) i]*100/btl_chr_hp_max[i]))
										wkcnt2 = (int) i;
								}
							}
						}
						Attack_Target = (short) wkcnt2;
						break;

					// Rule 4 targets the first party member in the action queue.
					case 4://参戦順アイドル
						for (wkcnt2 = 0; wkcnt2 < btl_chr_max - btl_chr_death; wkcnt2++)
						{
							if (btl_act_que_tbl[wkcnt2] < btl_ply_max)
								break;
						}
						Attack_Target = btl_act_que_tbl[wkcnt2];
						break;

					// Rule 6 walks the front-row members (pos 0), taking each one with a 50%
					// chance and repeating until one is taken. If nobody is in the front row,
					// target_reset(0,0) chooses instead.
					case 6:
						wkcnt = -1;
						tokke_cnt = 0;
						for (;;)
						{
							for (wkcnt2 = 0; wkcnt2 < btl_ply_max; wkcnt2++)
							{
								if (btl_chr_pos[wkcnt2] == 0)
								{
									tokke_cnt++;
									if (srnd() % 100 < 50)
									{
										wkcnt = (int) wkcnt2;
										break;
									}
								}
							}
							if (wkcnt != -1 || tokke_cnt == 0)
								break;
						}
						if (tokke_cnt == 0)
							wkcnt = target_reset(0, 0);
						Attack_Target = (short) wkcnt;
						break;

					// Rule 3 targets the first party member in the queue whose decided bit (value
					// 4) is set; if there is none, it targets a random slot.
					case 3:
						for (wkcnt2 = 0; wkcnt2 < (btl_chr_max - btl_chr_death); wkcnt2++)
						{
							if (btl_act_que_tbl[wkcnt2] < btl_ply_max &&
							(btl_chr_flg[btl_act_que_tbl[wkcnt2]] & 4) != 0) //行動終了済みのみ対象とする
								break;
						}
						if (wkcnt2 < (btl_chr_max - btl_chr_death))
						{
							Attack_Target = btl_act_que_tbl[wkcnt2];
						}
						else
						{
							Attack_Target = (byte) (srnd() % btl_ply_max);
						}
						break;

					// Values of 9 and up target the member whose id equals the value minus 9, if
					// that member is present. Anything else targets a random slot.
					default:
						if (btl_mst_tag_thk[btl_act_que_tbl[0] - btl_ply_max] >= 9)
						{
							for (wkcnt2 = 0; wkcnt2 < btl_ply_max; wkcnt2++)
							{
								if (scr_hensu[262 + wkcnt2] ==
								 btl_mst_tag_thk[btl_act_que_tbl[0] - btl_ply_max] - 9)
									break;
							}
							if (wkcnt2 < btl_ply_max)
							{
								Attack_Target = (short) wkcnt2;
								break;
							}
						}
						Attack_Target = (byte) (srnd() % btl_ply_max);
						break;
					}
				}
				else
				{
					Attack_Target = btl_chr_skill_tag[btl_act_que_tbl[0]];
				}
				// A target holding weapon 108 may redirect the attack through tag_out_chg_chk.
				// target_reset then settles the final target, which is stored in btl_chr_skill_tag
				// for a stun chain to reuse.
				if (chr_wep_chk(Attack_Target, 108) != 0)//浪漫
				{
					Attack_Target = (short) tag_out_chg_chk(Attack_Target);
				}

				Attack_Target = target_reset(Attack_Target, 0);
				btl_chr_skill_tag[btl_act_que_tbl[0]] = (byte) Attack_Target;

				//MON_ACT_TBL_SET
				wkcnt2 = 0;
				// Picks the enemy's action row: the first btl_mon_thk_tbl entry that has uses left
				// ([5] of 0 means unlimited) and whose condition holds. Condition 0 always holds.
				// Condition 5 counts living, non-paralysed enemies of the same kind. Condition 11
				// holds only half the time in btl_esc_flg battles. Condition 12 also retargets the
				// attack to the downed enemy slot.
				for (wkcnt = 0; ; wkcnt++)
				{
					//ループ回避-->
					if (1 + (wkcnt*6) >= btl_mon_thk_tbl[ btl_mst_thk[btl_act_que_tbl[0]-btl_ply_max] ].Length )
					{
						if( IApplication.DebugMode() )
						{
							Log.debug("MON行動SET 無限ループ回避処理実行");
						}
						wkcnt = 0;
						break;
					}
					//ループ回避<--
					not_skip_flg = false;
					if (btl_mon_thk_tbl[btl_mst_thk[btl_act_que_tbl[0] - btl_ply_max]][1 + 6*wkcnt + 5] == 0 ||
						btl_mon_thk_tbl[ btl_mst_thk[btl_act_que_tbl[0]-btl_ply_max] ][1 + (wkcnt*6)+5] >
						btl_mon_ev_cnt[btl_act_que_tbl[0]-btl_ply_max][wkcnt])
					{
						rand =
							btl_mon_thk_tbl[ btl_mst_thk[btl_act_que_tbl[0]-btl_ply_max] ][1 + (wkcnt*6)];//CHR_THK
						rand2 =
							btl_mon_thk_tbl[ btl_mst_thk[btl_act_que_tbl[0]-btl_ply_max] ][1 + (wkcnt*6)+1];//NUM_THK
						switch(rand)
						{
						case 0:
							not_skip_flg = true;
							break;

						case 1:
							if( btl_chr_hp[btl_act_que_tbl[0]] <=
								btl_chr_hp_max[btl_act_que_tbl[0]]*rand2/100 )
							{ not_skip_flg = true; }
							break;

						case 2:
							if (btl_chr_turn[btl_act_que_tbl[0]]%rand2 == 0)
							{ not_skip_flg = true; }
							break;

						case 11:
							if (btl_chr_turn[btl_act_que_tbl[0]]==rand2)
							{
								if (btl_esc_flg == false || srnd()%100 < 50)
								{
									not_skip_flg = true;
								}
							}
							break;

						case 12: //n番目に倒された数が達しているか
							for (i = 0; i < (btl_chr_max - btl_ply_max); i++)
							{
								if (btl_chr_death_turn[i] >= rand2)
								{not_skip_flg = true; Attack_Target = (short) (i + btl_ply_max); }
							}
							break;

						case 4:
							if (living_chr_get(1) <= rand2)
							{not_skip_flg = true;}
							break;

						case 5:
							wkcnt3 = 0;
							for (wkcnt4 = 0; wkcnt4 < btl_chr_max - btl_ply_max; wkcnt4++)
							{
								if (btl_emy_no[btl_act_que_tbl[0] - btl_ply_max] ==
									btl_emy_no[wkcnt4] && btl_chr_hp[ wkcnt4+btl_ply_max ] > 0 &&
									(btl_chr_stat[wkcnt4+btl_ply_max]&( 1 << 10 )) == 0 )
									wkcnt3++;
							}
							if (wkcnt3 >= rand2)
								{not_skip_flg = true;}
							break;
						}
					}
					// Entries with [3] of 1 apply only while the enemy has a negative stat
					// modifier or status 13, 10 or 9.
					if (not_skip_flg && btl_mon_thk_tbl[btl_mst_thk[btl_act_que_tbl[0] -
						btl_ply_max]][1 + 6*wkcnt + 3] ==1 &&
						btl_chr_add_agl[btl_act_que_tbl[0]] >= 0 &&
						btl_chr_add_str[btl_act_que_tbl[0]] >= 0 &&
						btl_chr_add_def[btl_act_que_tbl[0]] >= 0 &&
						btl_chr_add_mnd[btl_act_que_tbl[0]] >= 0 &&
						(btl_chr_stat[btl_act_que_tbl[0]]&( (1<<13)|(1<<10)|(1<<9) )) == 0)
					{
						not_skip_flg = false;
					}
					// Event entries (action 101 and up) are never chosen here, and a limited entry
					// counts its use. If the guard stops the scan, entry 0 is used.
					if( not_skip_flg && btl_mon_thk_tbl[ btl_mst_thk[btl_act_que_tbl[0]-btl_ply_max] ][1+(wkcnt*6)+2] < 101 )
					{
						if( btl_mon_thk_tbl[ btl_mst_thk[btl_act_que_tbl[0]-btl_ply_max] ][1 + (wkcnt*6)+5] != 0 )
						{
							btl_mon_ev_cnt[btl_act_que_tbl[0]-btl_ply_max][wkcnt]++;
						}
						break;
					}
				}
				// The chosen entry's [2] selects a btl_mon_act_tbl row of (chance, action) pairs,
				// tried in order. A row of {30, 0, 100, 2} gives action 0 at 30% and action 2
				// otherwise. If no pair is taken, the first pair's action is used.
				wkcnt = 1 + ((wkcnt)*6);
				wkcnt2 = btl_mon_thk_tbl[ btl_mst_thk[btl_act_que_tbl[0]-btl_ply_max] ][wkcnt+2];
				tokke_cnt = 0;
				while(true)
				{
					wkcnt = btl_mon_act_tbl[wkcnt2][tokke_cnt];
					if( srnd()%100 < wkcnt ) { break; }
					tokke_cnt += 2;
					if( tokke_cnt >= btl_mon_act_tbl[wkcnt2].Length )
					{
						if( IApplication.DebugMode() )
						{
							Log.debug("mon_act_tbl_set 無限ループ回避処理実行");
						}
						tokke_cnt = 0;
						break;
					}
				}
				// A strong action prepared on the previous turn (skill_fore_use_flg) forces row 5,
				// pair 0. The skill then comes from list slot 4 below.
				if( skill_fore_use_flg[btl_act_que_tbl[0]-btl_ply_max] != 0 )//強力
				{
					wkcnt2 = 5;
					tokke_cnt = 0;
				}
				// Action 0 is a plain attack (btl_effect 20). Action 1 is flight (21), except in a
				// stun chain. Anything else tries a skill (15), falling back to an attack under
				// status 12 or 15. btl_ranaway_flg from event 103 forces flight.
				switch(btl_mon_act_tbl[wkcnt2][tokke_cnt+1])
				{
				case 0:
					btl_effect = 20;//武器カウンターアップ
					break;

				case 1:
					btl_effect = 21;//逃げる
					if( bcombo_ply_flg )
					{
						btl_effect = 20;//武器カウンターアップ
					}
					break;

				default:
					btl_effect = 15;//行動OK
					if( (btl_chr_stat[btl_act_que_tbl[0]]&( (1<<12)|(1<<15) )) != 0 )
					{
						btl_effect = 20;
					}
					break;
				}
				if( btl_ranaway_flg )
				{
					btl_effect = 21;//逃げる
				}
				loop_flg = 0;
				if( btl_effect == 15 )//行動OK
				{
					// Skill use needs a non-zero monster_dat_tbl [18]. have_item_list is refilled
					// with the enemy's skills from its five slots, skipping -120 and kinds 11 and
					// above.
					if( monster_dat_tbl[btl_act_que_tbl[0]-btl_ply_max][18] != 0 )
					{
						have_item_list_max = 0;
						wkcnt = 5;
						for( wkcnt4 = 0 ; wkcnt4 < wkcnt ; wkcnt4++ )
						{
							wkcnt3 = btl_emy_skill[btl_act_que_tbl[0]-btl_ply_max][wkcnt4];//SKILL_SET
							if( wkcnt3 != -120 && skill_data_tbl[wkcnt3][2] < 11 )
							{
								have_item_list[have_item_list_max++] = (short)wkcnt3;
							}
						}
						if( skill_fore_use_flg[btl_act_que_tbl[0]-btl_ply_max] != 0)
						{
							skillIdxSta = have_item_list[4];
							skill_fore_use_flg[btl_act_que_tbl[0]-btl_ply_max] = 0;
						}
						else
						{
							// Without a forced action, a roll of 1..10 picks list slot 1 on 1-2,
							// slot 2 on 3-4, slot 3 on 5 and slot 4 on 6. When the list is too
							// short, the roll falls to later rules or to slot 0. With five skills
							// that is 20%, 20%, 10%, 10%, and 40% for slot 0.
							wkcnt4 = srnd()%10+1;
							skillIdxSta = 0;
							if( wkcnt4 <= 2 && have_item_list_max >= 2 )
							{
								skillIdxSta = 1;
							}
							else if( wkcnt4 <= 4 && have_item_list_max >= 3 )
							{
								skillIdxSta = 2;
							}
							else if( wkcnt4 <= 5 && have_item_list_max >= 4 )
							{
								skillIdxSta = 3;
							}
							else if( wkcnt4 <= 6 && have_item_list_max >= 5 )
							{
								skillIdxSta = 4;
							}
							skillIdxSta = have_item_list[skillIdxSta];
							// Actions 3 and up override that pick. Action 10 uses slot 3 and flags
							// a forced strong action for next turn. Actions 8 and 9 step through
							// the list with btl_mst_skl_tbl_no, 9 wrapping one slot earlier.
							// Actions 3 to 7 use slot action minus 3.
							if( btl_mon_act_tbl[wkcnt2][tokke_cnt+1] >= 3 )//移動
							{
								if( btl_mon_act_tbl[wkcnt2][tokke_cnt+1] == 10 )//強力
								{
									skillIdxSta = have_item_list[3];
									skill_fore_use_flg[btl_act_que_tbl[0]-btl_ply_max] = 1;
								}
								else if( btl_mon_act_tbl[wkcnt2][tokke_cnt+1] >= 8 )//ループｽﾃｰﾀｽ
								{
									skillIdxSta = have_item_list[btl_mst_skl_tbl_no[btl_act_que_tbl[0]-btl_ply_max]];
									btl_mst_skl_tbl_no[btl_act_que_tbl[0]-btl_ply_max]++;
									if( btl_mst_skl_tbl_no[btl_act_que_tbl[0]-btl_ply_max] >= wkcnt ||
										(btl_mon_act_tbl[wkcnt2][tokke_cnt+1] == 9 &&
										 btl_mst_skl_tbl_no[btl_act_que_tbl[0]-btl_ply_max] >= wkcnt - 1) )
									{
										btl_mst_skl_tbl_no[btl_act_que_tbl[0]-btl_ply_max] = 0;
									}
								}
								else
								{
									skillIdxSta = have_item_list[btl_mon_act_tbl[wkcnt2][tokke_cnt+1]-3];
								}
							}
						}
						if(IApplication.DebugMode())
						{
							if( debEneSklFlg != 0 )
							{//デバッグ：敵スキル強制選択
								db_ene_skill_proc();
							}
						}
						// Without enough SP the enemy attacks instead. Self-side kinds 9 and 10
						// choose an ally: kind 9 the first wounded living ally (none means
						// attack), scope 1 or [11] -2 the user, [11] -6 another living ally,
						// effect 46 the user, 44 the user only while btl_mst_max is below 4, and
						// revive 19 the first down ally. Anything else gets a random enemy slot
						// via target_reset.
						btl_chr_skill[btl_act_que_tbl[0]] = (short)skillIdxSta;
						if( btl_chr_sp_write[btl_act_que_tbl[0]] >=
							skill_data_tbl[skillIdxSta][0] )
						{
							if( skill_data_tbl[skillIdxSta][2] == 9 ||
								skill_data_tbl[skillIdxSta][2] == 10 )
							{
								if( skill_data_tbl[skillIdxSta][2] == 9 )
								{
									for( wkcnt4 = btl_ply_max ; wkcnt4 < btl_chr_max ; wkcnt4++ )
									{
										if( btl_chr_hp[wkcnt4] > 0 &&
											btl_chr_hp[wkcnt4] < btl_chr_hp_max[wkcnt4] )
										{
											Attack_Target = (short)wkcnt4;
											break;
										}
									}
									if( wkcnt4 == btl_chr_max )
									{
										loop_flg = 1;
										btl_effect = 20;
									}
								}
								else if( skill_data_tbl[skillIdxSta][3] == 1 ||
									skill_data_tbl[skillIdxSta][11] == -2 )
								{
									Attack_Target = btl_act_que_tbl[0];
								}
								else if( skill_data_tbl[skillIdxSta][11] == -6 )//味方全員対象
								{
									wkcnt4 = btl_chr_max;
									if( living_chr_get(1) > 0 )
									{
										for( wkcnt4 = btl_ply_max ; wkcnt4 < btl_chr_max ; wkcnt4++ )
										{
											if( btl_chr_hp[wkcnt4] > 0 &&
												wkcnt4 != btl_act_que_tbl[0] )
											{
												Attack_Target = (short)wkcnt4;
												break;
											}
										}
									}
									if( wkcnt4 == btl_chr_max )
									{ btl_effect = 20; }
								}//味方全員対象
								else if( skill_data_tbl[skillIdxSta][8] == 46 )
								{
									Attack_Target = btl_act_que_tbl[0];
								}
								else if( skill_data_tbl[skillIdxSta][8] == 44 )
								{
									if( btl_mst_max < 4 )
										 { Attack_Target = btl_act_que_tbl[0]; }
									else
										 { loop_flg = 2; btl_effect = 20; }
								}
								else if( skill_data_tbl[skillIdxSta][8] == 19 )//ｷｶﾞｴ
								{
									if( btl_chr_hp[Attack_Target] > 0 )
									{
										for( wkcnt4 = btl_ply_max ; wkcnt4 < btl_chr_max ; wkcnt4++ )
										{
											if( btl_chr_hp[wkcnt4] <= 0 )
											{
												Attack_Target = (short)wkcnt4;
												break;
											}
										}
										if( wkcnt4 == btl_chr_max )
										{
											if( (btl_chr_flg2[btl_act_que_tbl[0]] & 2) != 0 )
											{
												wkcnt4 = srnd()%2;
												Attack_Target =
													   target_reset((int)wkcnt4+btl_ply_max, 1);
											}
											else
											{
												loop_flg = 3;
												btl_effect = 20;
											}
										}
									}
								}//ｷｶﾞｴ
								else
								{
									wkcnt4 = srnd()%btl_emy_max;
									Attack_Target = target_reset(
										(int) wkcnt4 + btl_ply_max, 1);
								}
							}
							// Effects 0 to 3 (other than 65) fall back to an attack when the
							// target already has status bit [8].
							if( skill_data_tbl[skillIdxSta][8] != 65 &&//リセットスキル
								skill_data_tbl[skillIdxSta][8] >= 0 && skill_data_tbl[skillIdxSta][8] <= 3 &&
								(btl_chr_stat[Attack_Target] & (1 << skill_data_tbl[skillIdxSta][8])) != 0)
							{
								btl_effect = 20;
								loop_flg = 1;
							}
							// Effects 238 and 239 retarget by member id as in event 107; when no
							// member fits, the enemy attacks.
							if( skill_data_tbl[skillIdxSta][8] == 238 ||
								skill_data_tbl[skillIdxSta][9] == 238 )//敵限定スキル
							{
								if( scr_hensu[262+Attack_Target] == 0 )
								{
									for( wkcnt4 = 0 ; wkcnt4 < btl_ply_max ; wkcnt4++ )
									{
										if( scr_hensu[262+wkcnt4] != 0 &&
											btl_chr_hp[wkcnt4] > 0 )
										{
											Attack_Target = (short)wkcnt4;
										}
									}
									if( scr_hensu[262+Attack_Target] == 0 )
									{ btl_effect = 20; }
								}
							}
							if( skill_data_tbl[skillIdxSta][8] == 239 ||
								skill_data_tbl[skillIdxSta][9] == 239 )//味方限定スキル
							{
								if( scr_hensu[262+Attack_Target] != 0 )
								{
									for( wkcnt4 = 0 ; wkcnt4 < btl_ply_max ; wkcnt4++ )
									{
										if( scr_hensu[262+wkcnt4] == 0 &&
											btl_chr_hp[wkcnt4] > 0 )
											{ Attack_Target = (short)wkcnt4; }
									}
									if( scr_hensu[262+Attack_Target] != 0 )
									{ btl_effect = 20; }
								}
							}
							tokke_cnt = (int)Attack_Target;
							// If the target has flag 16, skill scopes other than 0 (or effect 264)
							// move btl_chr_skill_tag to another living party member without flag
							// 16. If there is none, the enemy attacks.
							if( (btl_chr_flg[tokke_cnt]&(1<<16)) != 0 &&
								btl_chr_hp[tokke_cnt] > 0 )
							{
								if( skill_data_tbl[skillIdxSta][3] != 0 ||
									skill_data_tbl[skillIdxSta][8] == 264 )
								{
									bool flg = false;
									for( wkcnt4 = 0 ; wkcnt4 < btl_ply_max ; wkcnt4++ )
									{
										if( (btl_chr_flg[wkcnt4]&(1<<16)) == 0 &&
											btl_chr_hp[wkcnt4] > 0 &&
											tokke_cnt != wkcnt4 )
										{
											btl_chr_skill_tag[btl_act_que_tbl[0]] =
												(byte)wkcnt4;
											flg = true;
											break;
										}
									}
									if( !flg )
									{
										btl_effect = 20;
									}
								}
							}
							if( (btl_chr_flg2[btl_act_que_tbl[0]]&(1<<8)) != 0 )
								{ btl_effect = 20; }
							if( btl_effect != 20 )
							{
								// Effect 40 walks the party cyclically from the current target
								// looking for a member with status bits 0..3, and aims at the
								// first one found.
								if( skill_data_tbl[skillIdxSta][8] == 40 )//グリグリメガネスキル
								{
									wkcnt = Attack_Target;
									for( i = 0 ; i < btl_ply_max ; i++ )
									{
										if( (btl_chr_stat[wkcnt]&(1<<0|1<<1|1<<2|1<<3)) != 0 )
										{
											Attack_Target = (short)wkcnt;
											break;
										}
										wkcnt ++;
										if( wkcnt == Attack_Target ) { break; }
										if( wkcnt == btl_ply_max ) { wkcnt = 0; }
									}
								}
								// A usable skill does not fire yet. The enemy marks itself
								// decided, shows the preparation message for 12 calls and
								// registers its targets. The decided branch of phase 2 runs the
								// skill when this enemy is next at the head of the queue.
								btl_chr_skill_tag[btl_act_que_tbl[0]] = (byte)Attack_Target;
								btl_effect = 24;//発動準備
								btl_moji_flg |= (1<<11);//メッセージ状態
								btlaniTime = 12;
								moji_time = 11;
								btl_chr_flg[btl_act_que_tbl[0]] |= (1<<2);//戦闘中フラグ設定
								have_item_list_max = 0;
								btl_target_reset();
								skl_target_set( Attack_Target );
								btl_msg_log_set("",
									"発動準備開始‥",10);
							}
						}
						else
						{
							btl_effect = 20;//武器攻撃
						}
					}
					else
					{
						btl_effect = 20;//武器攻撃
					}
				}//行動OK
				else if( btl_effect == 21 )//逃げる
				{
					// Flight shows its message and leaves phase 4 set to finish the turn.
					btlaniTime = 5;
					Attack_Target   = 0;
					btlemyTime = 0;
					btl_msg_log_set(emy_name_get(btl_act_que_tbl[0])
								   ,"は逃げ出した",10);
					break;
				}
				// Attack: the hit result and the critical result (read from other_flg bit 8) are
				// stored per target in nor_atk_hit_flg and nor_atk_cri_flg, with an effect drawn
				// on a hit when animations are on. A confused attacker may be retargeted first.
				if( btl_effect == 20 )//武器攻撃
				{
					skillIdxSta = 0;
					btl_pha = 4;//ENEMY_TAG
					btl_chr_flg[btl_act_que_tbl[0]] &= ~(1<<2);//戦闘中フラグ設定/解除
					if( Attack_Target >= btl_ply_max && loop_flg != 0 )
					{
						Attack_Target = target_reset( 0 , 1 );
					}
					if( (btl_chr_stat[btl_act_que_tbl[0]]&(1<<13)) != 0 )
					{
						Attack_Target =
						   (short)konran_skl_tag_chk(btl_act_que_tbl[0],
													   Attack_Target,0);
					}
					btlaniTime = 3;
					if (btl_auto_flg)
					{
						btlaniTime = 0;
					}
					btl_com_dat = 1;//AUTO
					Attack_Target = (short)btl_target_set( Attack_Target );//ターゲット設定
					atk_hit_chk(btl_act_que_tbl[0], Attack_Target, 0);
					nor_atk_hit_flg[Attack_Target] = attack_hit_flg;
					nor_atk_cri_flg[Attack_Target] = false;
					if( (other_flg&(1<<8)) != 0 )//CRITICAL
					  { nor_atk_cri_flg[Attack_Target] = true; }
					if( attack_hit_flg && !btl_auto_flg && sys_save[9] == 1 )
					{
						battle_efe_idx = (short)effect_request( 8, 0, 0,
							(int)Attack_Target+1,1 );
					}
				}
			}
			break;

		// TAG_PHA chooses a party member as target. While btl_moji_flg bit 13 shows a refusal
		// message, the next key only dismisses it.
		case 6://TAG_PHA
			decide_flg = false;
			cptDrw |= 16384;
			btl_auto_chg_flg = (cpu_cnt == 1);
			if( (btl_moji_flg & (1<<13)) == 0 )
			{
				skl_flg = false;
				// skl_flg marks a skill command (btl_com_dat 2 or 9) and turns on the scope-based
				// rules below.
				if( btl_com_dat == 2 || btl_com_dat == 9 )
				{
					skl_flg = true;
				}
				// Cancel pops ret_btl_pha. When the stack is back at its bottom, the command menu
				// cursor is restored.
				if( (joyTrg & (1<<21)) != 0 || (joyTrg & (1<<23)) != 0 )//キャンセル
				{
					snd_req_sub( 17, 1 );
					ret_btl_pha_idx--;
					btl_pha = ret_btl_pha[ret_btl_pha_idx];
					skillIdxSta = 0;
					sftKeyChg2 = 6;
					if( ret_btl_pha_idx == 0 )
					{
						sftKeyChg = 2;
						sel_ctrl_sub_init(2, selBtl, 6, 3, 1);
					}
					moji_time = 0;
					btl_chr_flg[btl_act_que_tbl[0]] &= ~(1<<2|1<<28);
					btl_tag_set_tbl[0] = -1;
					semi_auto_flg = false;
				}
				else if( skl_flg && skillIdxSta < 100 &&
						 (skill_data_tbl[skillIdxSta][11] == -2 || skill_data_tbl[skillIdxSta][3] == 1) )
				{
					// Self-only skills (scope 1 or [11] -2) decide without input. A confirm key
					// takes effect only while tag_set_flg is set.
					decide_flg = true;
				}
				else if( ((joyTrg & ((1<<20)|(1<<5))) != 0 ||
						  (semi_auto_flg && (joyTrg & (1<<9)) != 0)) && tag_set_flg )
				{
					decide_flg = true;
				}
				else if( (joyCnt & ((1<<19)|(1<<17)|(1<<8)|(1<<2))) != 0 )//カーソル移動
				{
					// The cursor walks the party slots in the pressed direction, wrapping around
					// and skipping slots with bit 19. Revive items (kind 22) and revive effect 19
					// look for a down member; other commands look for a living one, and scopes 3,
					// 4 and 5 accept only the front row. After 100 steps with no match, the old
					// selection is kept.
					wkcnt = 1;
					wkcnt2 = selUse;
					if( (joyCnt & ((1<<17)|(1<<2))) != 0 )
					{
						wkcnt = -1;
					}
					if( (skl_flg && skill_data_tbl[skillIdxSta][3] == 8) || skill_data_tbl[skillIdxSta][3] == 9 )
					{
						selUse = emy_pos_sel_get(2, wkcnt);
						selUse += wkcnt * -1;
					}
					i = selUse;
					loop_flg = 0;
					while( true )
					{
						if( skl_flg && skillIdxSta < 100 &&
							(skill_data_tbl[skillIdxSta][3] == 1 || skill_data_tbl[skillIdxSta][11] == -2) )
						{
							selUse = btl_act_que_tbl[0];
							break;
						}
						selUse += wkcnt;
						if( selUse < 0 ) { selUse += btl_ply_max; }
						else if( selUse >= btl_ply_max ) { selUse = 0; }
						if( (btl_com_dat == 3 && item_dat_tbl[have_item_list[itemIdx]][2] == 22) ||
							(btl_com_dat == 2 && skillIdxSta < 100 && skill_data_tbl[skillIdxSta][8] == 19) )
						{
							if( btl_chr_hp[selUse] <= 0 && (btl_chr_flg[selUse] & (1<<19)) == 0 )
							{
								break;
							}
							if( i == selUse )
							{
								selUse += wkcnt;
								if( selUse < 0 ) { selUse += btl_ply_max; }
								else if( selUse >= btl_ply_max ) { selUse = 0; }
								if( (btl_chr_flg[selUse] & (1<<19)) == 0 )
								{
									break;
								}
								i = selUse;
							}
						}
						else if( (btl_chr_flg[selUse] & (1<<19)) == 0 && btl_chr_hp[selUse] > 0 )
						{
							if( btl_com_dat == 2 || btl_com_dat == 9 ||
								(btl_com_dat == 3 && item_dat_tbl[have_item_list[itemIdx]][2] == 24) )
							{
								if( (skill_data_tbl[skillIdxSta][3] != 3 &&
									 skill_data_tbl[skillIdxSta][3] != 5 &&
									 skill_data_tbl[skillIdxSta][3] != 4) ||
									btl_chr_pos[selUse] == 0 )
								{
									break;
								}
							}
							else
							{
								break;
							}
						}
						if( loop_flg > 100 )//ループ回避
						{
							selUse = wkcnt2;
							break;
						}
						loop_flg++;
					}
					if( wkcnt2 != selUse )
					{
						if( (btl_com_dat != 2 && btl_com_dat != 9) || skill_data_tbl[skillIdxSta][3] < 11 )
						{
							snd_req_sub( 16, 1 );
						}
					}
				}
				else if( (joyCnt & ((1<<16)|(1<<4))) != 0 )
				{
					// Directions 16 and 4 move to enemy targeting when tag_emy_chr_chg_chk allows
					// it.
					if( tag_emy_chr_chg_chk() != 0 )
					{
						btl_pha = 7;//AREA_PHA
						tag_set_flg = false;
						area_check = 0;
						selUse = 0;
						fast_tag_set(1);
						snd_req_sub( 16, 1 );
					}
				}
				else//タッチ
				{
					// Touch boxes are the character's size plus 20 pixels on each side for the
					// party and 10 for enemies, with 10 pixels vertically. Touching the current
					// target confirms it; touching an allowed enemy switches to AREA_PHA.
					for( i = 0 ; i < btl_chr_max ; i++ )
					{
						wkcnt  = SCREEN_OFS_X + pos_x_get(i, btl_chr_down_x[i]);
						wkcnt2 = btl_chr_cen_y[i];
						wkcnt3 = btl_chr_width[i];
						wkcnt4 = btl_chr_height[i];
						if( (i < btl_ply_max &&
							 KeyPad.KeyPad.CheckTouchArea(wkcnt - wkcnt3/2 - 20, wkcnt2 - wkcnt4/2 - 10,
														  wkcnt3 + 40, wkcnt4 + 20, -1)) ||
							(i >= btl_ply_max && btl_chr_hp[i] > 0 &&
							 KeyPad.KeyPad.CheckTouchArea(wkcnt - wkcnt3/2 - 10, wkcnt2 - wkcnt4/2 - 10,
														  wkcnt3 + 20, wkcnt4 + 20, -1)) )
						{
							if( i < btl_ply_max )
							{
								if( selUse == i )
								{
									decide_flg = true;
									break;
								}
								if( skl_flg && skillIdxSta < 100 &&
									(skill_data_tbl[skillIdxSta][3] == 1 || skill_data_tbl[skillIdxSta][11] == -2) )
								{
									selUse = btl_act_que_tbl[0];
								}
								else if( (btl_com_dat == 3 && item_dat_tbl[have_item_list[itemIdx]][2] == 22) ||
										 (btl_com_dat == 2 && skillIdxSta < 100 && skill_data_tbl[skillIdxSta][8] == 19) )
								{
									if( (btl_chr_flg[i] & (1<<19)) == 0 )
									{
										selUse = i;
										snd_req_sub( 16, 1 );
										break;
									}
								}
								else if( btl_chr_hp[i] > 0 && (btl_chr_flg[i] & (1<<19)) == 0 )
								{
									if( btl_com_dat == 2 || btl_com_dat == 9 ||
										(btl_com_dat == 3 && item_dat_tbl[have_item_list[itemIdx]][2] == 24) )
									{
										if( (skill_data_tbl[skillIdxSta][3] != 3 &&
											 skill_data_tbl[skillIdxSta][3] != 5 &&
											 skill_data_tbl[skillIdxSta][3] != 4) ||
											btl_chr_pos[selUse] == 0 )
										{
											selUse = i;
											snd_req_sub( 16, 1 );
											break;
										}
									}
									else
									{
										selUse = i;
										snd_req_sub( 16, 1 );
										break;
									}
								}
								if( i != selUse )
								{
									if( (btl_com_dat != 2 && btl_com_dat != 9) || skill_data_tbl[skillIdxSta][3] < 11 )
									{
										snd_req_sub( 16, 1 );
									}
									else
									{
										snd_req_sub( 17, 1 );
									}
								}
							}
							else if( tag_emy_chr_chg_chk() != 0 )
							{
								if( btl_chr_hp[i] > 0 )
								{
									if( btl_com_dat == 2 || btl_com_dat == 9 ||
										(btl_com_dat == 3 && item_dat_tbl[have_item_list[itemIdx]][2] == 24) )
									{
										if( btl_chr_size[i] == 4 ||
											(skill_data_tbl[skillIdxSta][3] != 3 &&
											 skill_data_tbl[skillIdxSta][3] != 5 &&
											 skill_data_tbl[skillIdxSta][3] != 4 && btl_chr_pos[i] == 1) ||
											(skill_data_tbl[skillIdxSta][3] != 10 && btl_chr_pos[i] == 0) )
										{
											selUse = i - btl_ply_max;
											btl_pha = 7;
											area_check = 0;
											snd_req_sub( 16, 1 );
											break;
										}
									}
									else if( btl_atk_chk(i) != 0 )
									{
										selUse = i - btl_ply_max;
										btl_pha = 7;
										area_check = 0;
										snd_req_sub( 16, 1 );
										break;
									}
								}
								if( selUse != i - btl_ply_max )
								{
									if( (btl_com_dat != 2 && btl_com_dat != 9) || skill_data_tbl[skillIdxSta][3] < 11 )
									{
										snd_req_sub( 16, 1 );
										break;
									}
								}
							}
						}
					}
				}
				// On confirm, self-targeting is refused for effect 38 and for the 41/55/-1 dash,
				// and random-hit skills are refused when the user is alone. Both show a message
				// for 10 calls and stay in this phase.
				if( decide_flg )//決定
				{
					btl_auto_chg_flg = false;
					cpu_cnt = 0;
					semi_auto_flg = false;
					if( !skl_flg ||
						(skill_data_tbl[skillIdxSta][11] != -2 && skill_data_tbl[skillIdxSta][3] != 1) )
					{
						snd_req_sub( 17, 1 );
						sftKeyChg = 0;
					}
					if( skl_flg && selUse == btl_act_que_tbl[0] && skillIdxSta < 100 &&
						(skill_data_tbl[skillIdxSta][8] == 38 ||
						 (skill_data_tbl[skillIdxSta][8] == 41 && skill_data_tbl[skillIdxSta][9] == 55 &&
						  skill_data_tbl[skillIdxSta][11] == -1)) )
					{
						int tmp;
						btlaniTime = (sbyte)(tmp = 10);
						moji_time = tmp;
						btl_moji_flg |= (1<<13);
						btl_msg_log_clear();
						joyTrg = 0;
						btl_msg_log_set("", "自分に使用することは出来ない", 10);
						break;
					}
					// An attack on an ally (command 0) goes through nor_atk_tag_set. Items are
					// applied with btl_item_use_dat_set, mode 0 for kind 24 and mode 1 otherwise.
					// Skills store their target and set phase 5. Each choice is recorded with
					// semi_auto_dat_set.
					if( selBtl == 0 )
					{
						btl_attack_dat_set();
						Attack_Target = (short)selUse;
						Attack_Target = (short)nor_atk_tag_set(btl_act_que_tbl[0], Attack_Target);
						semi_auto_dat_set(btl_act_que_tbl[0], selBtl, 0);
						nakama_kougeki_flg = true;
					}
					else
					{
						wkcnt = 0;
						if( skl_flg && skillIdxSta >= 0 && skillIdxSta < 80 &&
							skill_data_tbl[skillIdxSta][14] > 0 && living_chr_get(0) <= 1 )
						{
							int tmp;
							btlaniTime = (sbyte)(tmp = 10);
							moji_time = tmp;
							btl_moji_flg |= (1<<13);
							btl_msg_log_clear();
							joyTrg = 0;
							btl_msg_log_set("", "自分のみをターゲットに出来ません", 10);
							wkcnt = 1;
						}
						if( wkcnt == 0 )
						{
							btl_damage_point = 0;
							sftKeyChg = 0;
							if( selBtl == 2 )
							{
								Attack_Target = (short)selUse;
								if( (btl_chr_stat[btl_act_que_tbl[0]] & (1<<13)) != 0 )
								{
									Attack_Target = (short)konran_skl_tag_chk(btl_act_que_tbl[0], Attack_Target, 0);
									btl_target_reset();
									skl_target_set(Attack_Target);
								}
								snd_req_sub( 19, 1 );
								if( item_dat_tbl[have_item_list[itemIdx]][2] == 24 )
								{
									btl_item_use_dat_set(itemIdx, 0, Attack_Target);
								}
								else
								{
									btl_item_use_dat_set(itemIdx, 1, Attack_Target);
								}
								semi_auto_dat_set(btl_act_que_tbl[0], selBtl, have_item_list[itemIdx]);
							}
							else if( selBtl == 1 || selBtl == STATUS_KCHECK_NOCHECK )
							{
								btl_chr_skill_tag[btl_act_que_tbl[0]] = (byte)selUse;
								btl_pha = 5;
								sftKeyChg2 = 6;
								semi_auto_dat_set(btl_act_que_tbl[0], selBtl, skillIdxSta);
							}
							nakama_kougeki_flg = true;
						}
					}
				}
			}
			else if( joyTrg != 0 )
			{
				// Any key closes the refusal message.
				btlaniTime = 0;
				joyTrg = 0;
				moji_time = 1;
				btl_msg_log_clear();
				not_flip_cnt = 1;
			}
			break;

		// AREA_PHA chooses an enemy. area_check is an area number offset by 6 against
		// btl_chr_area. The cursor searches for the enemy in the next area in the pressed
		// direction, wrapping, and stops on one the command can hit: living, and for skills and
		// kind-24 items also in a reachable row. Both loops give up after about 100 steps.
		case 7://AREA_PHA
			decide_flg = false;
			cptDrw |= 16384;
			btl_auto_chg_flg = (cpu_cnt == 1);
			if( (joyTrg & (1<<21)) != 0 || (joyTrg & (1<<23)) != 0 )//キャンセル
			{
				snd_req_sub( 17, 1 );
				ret_btl_pha_idx--;
				btl_pha = ret_btl_pha[ret_btl_pha_idx];
				sftKeyChg2 = 6;
				if( ret_btl_pha_idx == 0 )
				{
					sftKeyChg = 2;
					sel_ctrl_sub_init(2, selBtl, 6, 3, 1);
				}
				skillIdxSta = 0;
				btl_chr_flg[btl_act_que_tbl[0]] &= ~((1<<2)|(1<<1));
				btl_tag_set_tbl[0] = -1;
				semi_auto_flg = false;
			}
			else if( chr_wep_chk(btl_act_que_tbl[0], 76) != 0 && btl_com_dat == 1 )
			{
				// Weapon 76 confirms an attack at once.
				decide_flg = true;
			}
			else if( ((joyTrg & ((1<<20)|(1<<5))) != 0 ||
					  (semi_auto_flg && (joyTrg & (1<<9)) != 0)) && tag_set_flg )
			{
				decide_flg = true;
			}
			else if( (joyCnt & ((1<<19)|(1<<17)|(1<<8)|(1<<2))) != 0 )//カーソル移動
			{
				// Weapon 75 makes an attack follow skill targeting rules, using skill 82 as set in
				// phase 2.
				skl_flg = false;
				if( btl_com_dat == 2 || btl_com_dat == 9 ||
					(chr_wep_chk(btl_act_que_tbl[0], 75) != 0 && btl_com_dat == 1) )
				{
					skl_flg = true;
				}
				wkcnt = 1;
				if( (joyCnt & ((1<<17)|(1<<2))) != 0 )
				{
					wkcnt = -1;
				}
				if( skl_flg &&
					(skill_data_tbl[skillIdxSta][3] == 8 || skill_data_tbl[skillIdxSta][3] == 9) )
				{
					area_check = (sbyte)emy_pos_sel_get(1, wkcnt);
					wkcnt = 1;
				}
				else if( skl_flg && skill_data_tbl[skillIdxSta][3] == 6 )
				{
					area_check = (sbyte)emy_pos_sel_get(0, wkcnt);
					wkcnt *= -1;
				}
				wkcnt2 = selUse;
				wkcnt3 = area_check;
				loop_flg = wkcnt4 = 0;
				while( true )
				{
					selUse = 0;
					area_check += (sbyte)wkcnt;
					if( area_check < 0 ) { area_check = 13; }
					else if( area_check + 6 > 13 ) { area_check = 0; }
					while( area_check + 6 != btl_chr_area[selUse + btl_ply_max] )
					{
						selUse++;
						if( selUse >= btl_emy_max )
						{
							selUse = 0;
							area_check += (sbyte)wkcnt;
							if( area_check < 0 ) { area_check = 13; }
							else if( area_check > 13 ) { area_check = 0; }
						}
						if( loop_flg >= 100 )//ループ回避
						{
							selUse = wkcnt2;
							break;
						}
						loop_flg++;
					}
					if( btl_chr_hp[selUse + btl_ply_max] > 0 )
					{
						if( btl_com_dat == 2 || btl_com_dat == 9 ||
							(btl_com_dat == 3 && item_dat_tbl[have_item_list[itemIdx]][2] == 24) )
						{
							if( btl_chr_size[selUse + btl_ply_max] == 4 ||
								(skill_data_tbl[skillIdxSta][3] != 3 &&
								 skill_data_tbl[skillIdxSta][3] != 5 &&
								 skill_data_tbl[skillIdxSta][3] != 4 && btl_chr_pos[selUse + btl_ply_max] == 1) ||
								(skill_data_tbl[skillIdxSta][3] != 10 && btl_chr_pos[selUse + btl_ply_max] == 0) )
							{
								break;
							}
						}
						else if( btl_atk_chk(selUse + btl_ply_max) != 0 )
						{
							break;
						}
					}
					if( wkcnt4 > 100 ) { break; }//ループ回避
					wkcnt4++;
				}
				if( wkcnt3 != area_check )
				{
					if( (btl_com_dat != 2 && btl_com_dat != 9) || skill_data_tbl[skillIdxSta][3] < 11 )
					{
						snd_req_sub( 16, 1 );
					}
				}
			}
			else if( (joyCnt & ((1<<18)|(1<<6))) != 0 )
			{
				// Directions 18 and 6 move to party targeting when allowed.
				if( tag_emy_chr_chg_chk() != 0 )
				{
					btl_pha = 6;//TAG_PHA
					tag_set_flg = false;
					area_check = 0;
					selUse = 0;
					fast_tag_set(0);
					snd_req_sub( 16, 1 );
				}
			}
			else//タッチ
			{
				for( i = 0 ; i < btl_chr_max ; i++ )
				{
					wkcnt  = SCREEN_OFS_X + pos_x_get(i, btl_chr_down_x[i]);
					wkcnt2 = btl_chr_cen_y[i];
					wkcnt3 = btl_chr_width[i];
					wkcnt4 = btl_chr_height[i];
					if( (i < btl_ply_max &&
						 KeyPad.KeyPad.CheckTouchArea(wkcnt - wkcnt3/2 - 20, wkcnt2 - wkcnt4/2 - 10,
													  wkcnt3 + 40, wkcnt4 + 20, -1)) ||
						(i >= btl_ply_max && btl_chr_hp[i] > 0 &&
						 KeyPad.KeyPad.CheckTouchArea(wkcnt - wkcnt3/2 - 10, wkcnt2 - wkcnt4/2 - 10,
													  wkcnt3 + 20, wkcnt4 + 20, -1)) )
					{
						if( i < btl_ply_max )
						{
							if( tag_emy_chr_chg_chk() != 0 )
							{
								if( (btl_com_dat == 3 && item_dat_tbl[have_item_list[itemIdx]][2] == 22) ||
									(btl_com_dat == 2 && skillIdxSta < 100 && skill_data_tbl[skillIdxSta][8] == 19) )
								{
									if( (btl_chr_flg[i] & (1<<19)) == 0 )
									{
										selUse = i;
										btl_pha = 6;
										area_check = 0;
										snd_req_sub( 16, 1 );
										break;
									}
								}
								else if( btl_chr_hp[i] > 0 && (btl_chr_flg[i] & (1<<19)) == 0 )
								{
									if( btl_com_dat == 2 || btl_com_dat == 9 ||
										(btl_com_dat == 3 && item_dat_tbl[have_item_list[itemIdx]][2] == 24) )
									{
										if( (skill_data_tbl[skillIdxSta][3] != 3 &&
											 skill_data_tbl[skillIdxSta][3] != 5 &&
											 skill_data_tbl[skillIdxSta][3] != 4) ||
											btl_chr_pos[selUse] == 0 )
										{
											selUse = i;
											btl_pha = 6;
											area_check = 0;
											snd_req_sub( 16, 1 );
											break;
										}
									}
									else
									{
										selUse = i;
										btl_pha = 6;
										area_check = 0;
										snd_req_sub( 16, 1 );
										break;
									}
								}
							}
						}
						else
						{
							if( selUse == i - btl_ply_max )
							{
								decide_flg = true;
								break;
							}
							if( btl_chr_hp[i] > 0 )
							{
								if( btl_com_dat == 2 || btl_com_dat == 9 ||
									(btl_com_dat == 3 && item_dat_tbl[have_item_list[itemIdx]][2] == 24) )
								{
									if( btl_chr_size[i] == 4 ||
										(skill_data_tbl[skillIdxSta][3] != 3 &&
										 skill_data_tbl[skillIdxSta][3] != 5 &&
										 skill_data_tbl[skillIdxSta][3] != 4 && btl_chr_pos[i] == 1) ||
										(skill_data_tbl[skillIdxSta][3] != 10 && btl_chr_pos[i] == 0) )
									{
										selUse = i - btl_ply_max;
										snd_req_sub( 16, 1 );
										break;
									}
								}
								else if( btl_atk_chk(i) != 0 )
								{
									selUse = i - btl_ply_max;
									snd_req_sub( 16, 1 );
									break;
								}
							}
							if( selUse != i - btl_ply_max )
							{
								if( (btl_com_dat != 2 && btl_com_dat != 9) || skill_data_tbl[skillIdxSta][3] < 11 )
								{
									snd_req_sub( 16, 1 );
									break;
								}
							}
						}
					}
				}
			}
			// Confirm sets phase 5 with the choice recorded, as in TAG_PHA, but selUse is counted
			// from the first enemy.
			if( decide_flg )//決定
			{
				btl_auto_chg_flg = false;
				cpu_cnt = 0;
				semi_auto_flg = false;
				sftKeyChg = 0;
				btl_pha = 5;
				if( selBtl == 0 )
				{
					btl_attack_dat_set();
					Attack_Target = (short)(selUse + btl_ply_max);
					if( chr_wep_chk(btl_act_que_tbl[0], 76) != 0 )//反転
					{
						Attack_Target = (short)tag_rnd_chg_chk(25);
					}
					else
					{
						snd_req_sub( 17, 1 );
					}
					Attack_Target = (short)nor_atk_tag_set(btl_act_que_tbl[0], Attack_Target);
					semi_auto_dat_set(btl_act_que_tbl[0], selBtl, 0);
				}
				else if( selBtl == 1 || selBtl == STATUS_KCHECK_NOCHECK )
				{
					snd_req_sub( 17, 1 );
					btl_chr_skill_tag[btl_act_que_tbl[0]] = (byte)(selUse + btl_ply_max);
					sftKeyChg2 = 6;
					semi_auto_dat_set(btl_act_que_tbl[0], selBtl, skillIdxSta);
				}
				else if( selBtl == 2 )
				{
					snd_req_sub( 17, 1 );
					Attack_Target = (short)(selUse + btl_ply_max);
					if( (btl_chr_stat[btl_act_que_tbl[0]] & (1<<13)) != 0 )
					{
						Attack_Target = (short)konran_skl_tag_chk(btl_act_que_tbl[0], Attack_Target, 0);
						btl_target_reset();
						skl_target_set(Attack_Target);
					}
					snd_req_sub( 19, 1 );
					if( item_dat_tbl[have_item_list[itemIdx]][2] == 24 )
					{
						btl_item_use_dat_set(itemIdx, 0, Attack_Target);
					}
					else
					{
						btl_item_use_dat_set(itemIdx, 1, Attack_Target);
					}
					semi_auto_dat_set(btl_act_que_tbl[0], selBtl, have_item_list[itemIdx]);
				}
			}
			break;

		// Item (8) and skill (9) list screens. Closing plays an animation: once win_ret_ani_flg is
		// set and win_ani_wait reaches 2 or more, the return phase is popped.
		case 8://アイテム選択
		case 9://スキル選択
			cptDrw |= (1<<2);
			btl_auto_chg_flg = (cpu_cnt == 1);
			if( bcombo_ply_flg )
			{
				if( selGrp == 0 || item_show_mode != 2 )
				{
					sftKeyChg = 35;
				}
				else
				{
					sftKeyChg = 3;
				}
				sftKeyChg2 = 0;
			}
			if( win_ret_ani_flg && win_ani_wait >= 2 )
			{
				ret_btl_pha_idx--;
				btl_pha = ret_btl_pha[ret_btl_pha_idx];
				if( ret_btl_pha_idx == 0 )
				{
					sftKeyChg = 2;
					sftKeyChg2 = 6;
					sel_ctrl_sub_init(2, selBtlBk, 6, 3, 1);
				}
				skillIdxSta = 0;
				btl_chr_flg[btl_act_que_tbl[0]] &= ~(1<<2|1<<28);
				item_show_mode = 0;
				cptDrw &= ~(1<<2);
				win_ret_ani_flg = false;
			}
			// Cancel first leaves the inner list group; otherwise it starts closing the list. In a
			// stun chain it falls back to a normal attack on the stored target instead.
			if( (joyTrg & (1<<21)) != 0 || (joyTrg & (1<<23)) != 0 )//キャンセル
			{
				snd_req_sub( 17, 1 );
				if( selGrp != 0 && item_show_mode == 2 )
				{
					selGrp = 0;
					itemIdx = itemIdxSta = 0;
				}
				else if( !bcombo_ply_flg )
				{
					win_ret_ani_flg = true;
					win_ani_wait += 2;
				}
				else
				{
					btl_attack_dat_set();
					btl_target_reset();
					Attack_Target = btl_chr_skill_tag[btl_act_que_tbl[0]];
					area_check = (sbyte)(btl_chr_area[Attack_Target] - 4);
					Attack_Target = (short)nor_atk_tag_set(btl_act_que_tbl[0], Attack_Target);
					sftKeyChg = 0;
					sftKeyChg2 = 6;
					ply_stat_draw_flg = 1;
				}
			}
			else if( win_ani_wait == 0 )
			{
				touch_sel = -1;
				touch_sel = Touch( 6,2,
						 SCREEN_OFS_X+106,144,368,60,380,81,itemIdxSta,have_item_list_max );
				// The first tap moves the cursor and a second tap on the same row confirms. With
				// selGrp 0, confirm enters the list if it is not empty. An item with data bit 7
				// goes to target selection with 8 pushed for cancel. A skill pushes 9, and the
				// push is undone when skill_use_chk rejects it.
				if( touch_sel != -1 || (joyTrg & ((1<<20)|(1<<5))) != 0 )
				{
					if( (touch_sel != -1 && itemIdx == touch_sel) || touch_sel == -1 )
					{
						KeyPad.KeyPad.SetTouchUpWait();
						if( selGrp == 0 )
						{
							if( have_item_list_max > 0 )
							{
								snd_req_sub( 17, 1 );
								selGrp = 1;
							}
						}
						else
						{
							ply_stat_draw_flg = 1;
							btl_auto_chg_flg = false;
							cpu_cnt = 0;
							if( have_item_list_max > 0 )
							{
								if( btl_pha == 8 )
								{
									wkcnt = -1;
									if( (item_dat_tbl[have_item_list[itemIdx]][0] & (1<<7)) != 0 )
									{
										wkcnt = btl_pha;
										btl_pha = 6;//TAG_PHA
										btl_com_dat = 3;
										tag_set_flg = false;
										not_flip_cnt = 2;
										if( item_dat_tbl[have_item_list[itemIdx]][2] == 24 )
										{
											area_check = 0;
											btl_pha = 7;//AREA_PHA
											skillIdxSta = item_effect_no_tbl[have_item_list[itemIdx]][3];
											fast_tag_set(1);
										}
										else
										{
											fast_tag_set(0);
										}
									}
									if( wkcnt >= 0 )
									{
										snd_req_sub( 17, 1 );
										ret_btl_pha[ret_btl_pha_idx++] = wkcnt;
									}
								}
								else if( btl_pha == 9 )
								{
									selUse = 0;
									skillIdxSta = have_item_list[itemIdx];
									if( skill_data_tbl[skillIdxSta][2] == 3 ||
										skill_data_tbl[skillIdxSta][2] == 1 )
									{
										btl_com_dat = 9;
									}
									else
									{
										btl_com_dat = 2;
									}
									ret_btl_pha[ret_btl_pha_idx++] = btl_pha;
									wkcnt = scr_hensu[262+btl_act_que_tbl[0]];
									if( skill_use_chk(wkcnt, skillIdxSta, btl_chr_sp_write[btl_act_que_tbl[0]], 1) == 0 )
									{
										snd_req_sub( 17, 1 );
										btl_chr_flg[btl_act_que_tbl[0]] |= (1<<2);
										btl_chr_skill[btl_act_que_tbl[0]] = (short)skillIdxSta;
										not_flip_cnt = 2;
										auto_kinshi_flg = false;
										tag_set_flg = false;
										if( skill_data_tbl[skillIdxSta][2] == 9 ||
											skill_data_tbl[skillIdxSta][2] == 10 )
										{
											btl_pha = 6;//TAG_PHA
											fast_tag_set(0);
											stan_skl_dat_set(0, cpu_cnt == 1);
										}
										else
										{
											btl_pha = 7;//AREA_PHA
											area_check = 0;
											fast_tag_set(1);
											stan_skl_dat_set(1, cpu_cnt == 1);
										}
									}
									else
									{
										ret_btl_pha_idx--;
										btl_pha = ret_btl_pha[ret_btl_pha_idx];
									}
								}
							}
						}
					}
					else
					{
						snd_req_sub( 16, 1 );
						itemIdx = touch_sel;
					}
				}
				else if( selGrp != 0 )
				{
					// Otherwise the list cursor and scroll bar follow the keys.
					item_csr_ctrl(6, have_item_list_max, 2);
					sbar_key_chk(ref itemIdxSta, 2, 6, have_item_list_max, true, 81);
				}
			}
			break;

		// Escape check. Each enemy's effective agility, agl + agl2 + agl*(add + add2)/100, halved
		// under status 13, 11 or 10, goes into an average, and the limit is average*1.5 + 10.
		// Escape succeeds when the actor's agility beats srnd()%limit + 1. An average of 40 gives
		// a limit of 70, so agility 50 wins on rolls 0..48, 49 chances in 70. Effect 48 and a
		// first turn with sensei_flg always succeed.
		case 12://ED_CHK 逃走判定
			if( (btl_chr_flg[btl_act_que_tbl[0]] & ((1<<4)|(1<<3))) == 0 )
			{
				wkcnt = 0;
				for( i = btl_ply_max ; i < btl_chr_max ; i++ )
				{
					wkcnt2 = btl_chr_agl[i] + btl_chr_agl2[i] +
							 btl_chr_agl[i] * (btl_chr_add_agl[i] + btl_chr_add_agl2[i]) / 100;
					if( (btl_chr_stat[i] & ((1<<13)|(1<<11)|(1<<10))) != 0 )
					{
						wkcnt2 >>= 1;
					}
					wkcnt += wkcnt2;
				}
				wkcnt /= btl_emy_max;
				wkcnt = wkcnt + wkcnt / 2 + 10;
				rand2 = btl_chr_agl[btl_act_que_tbl[0]] + btl_chr_agl2[btl_act_que_tbl[0]] +
						btl_chr_agl[btl_act_que_tbl[0]] *
						(btl_chr_add_agl[btl_act_que_tbl[0]] + btl_chr_add_agl2[btl_act_que_tbl[0]]) / 100;
				if( rand2 > srnd() % wkcnt + 1 ||
					skill_data_tbl[skillIdxSta][8] == 48 ||
					(sensei_flg && btl_chr_turn[btl_act_que_tbl[0]] == 1) )
				{
					// Success counts only in btl_esc_flg battles. Rewards are cleared, turn flags
					// are reduced to bit 19 plus the flg2 mask, living party members get
					// btl_chr_vector, and flag bit 3 marks the escape for phase 17. Otherwise flag
					// bit 4 marks a failed attempt.
					if( btl_esc_flg )
					{
						btl_mst_max = 0;
						btl_get_exp = 0;
						btl_get_gold = 0;
						get_item_cnt = 0;
						int tmp = 0;
						btl_get_jyukuren_point    = (short)tmp;
						btl_get_skill_point_bonus = (short)tmp;
						btl_get_gold_bonus        = tmp;
						btl_get_exp_bonus         = tmp;
						for( i = 0 ; i < btl_chr_max ; i++ )
						{
							btl_chr_flg[btl_act_que_tbl[i]] &= (1<<19);
							btl_chr_flg2[btl_act_que_tbl[i]] &= unchecked((int)0x81400404);
							if( i < btl_ply_max )
							{
								if( btl_chr_hp[i] > 0 )
								{
									btl_chr_vector[i] = 1;
								}
							}
						}
						btl_chr_flg[btl_act_que_tbl[0]] |= (1<<3);
						if( btl_ply_max != 1 )
						{
							btl_msg_log_set(ply_name_tbl[scr_hensu[262 + btl_act_que_tbl[0]]], "たちは逃げ出した", 10);
						}
						else
						{
							btl_msg_log_set(ply_name_tbl[scr_hensu[262 + btl_act_que_tbl[0]]], "は逃げ出した", 10);
						}
						efe_all_reset(0, 0);
						sftKeyChg = 0;
						sftKeyChg2 = 0;
						battle_flg = false;
					}
					else
					{
						btlaniTime = 0;
						btl_chr_flg[btl_act_que_tbl[0]] |= (1<<4);
						btl_msg_log_set("", "まわりこまれた！", 10);
					}
				}
				else
				{
					btlaniTime = 0;
					btl_chr_flg[btl_act_que_tbl[0]] |= (1<<4);
					btl_msg_log_set("", "まわりこまれた！", 10);
				}
				// The first pass sets a wait of 8 calls after success, or of the message time
				// minus one after failure. Later passes count it down, then go to phase 16, or to
				// PHA_END after a failure with bits 4 and 2 cleared.
				if( (btl_chr_flg[btl_act_que_tbl[0]] & (1<<3)) != 0 )
				{
					btlaniTime = 8;
				}
				else
				{
					btlaniTime = (sbyte)(moji_time - 1);
				}
				moji_time = btlaniTime;
			}
			else
			{
				btlaniTime--;
				if( btlaniTime <= 0 )
				{
					btlaniTime = 0;
					btl_pha = 16;
					if( (btl_chr_flg[btl_act_que_tbl[0]] & (1<<4)) != 0 )
					{
						btl_pha = 5;
						btl_chr_flg[btl_act_que_tbl[0]] &= ~(1<<4);
						btl_chr_flg[btl_act_que_tbl[0]] &= ~(1<<2);
					}
				}
			}
			break;

		// NOR_ATK only requests the redraw here.
		case 4://NOR_ATK
			cptDrw |= 16384;
			break;

		// ACT_END waits for effects, then for damage numbers, moves and messages. Two 100-call
		// guards, efe_chk_cnt and mov_chk_cnt, drop a stuck effect. Afterwards it applies
		// after-action effects and either starts a stun chain or ends the action.
		case 32://ACT_END
			next_flg = false;
			if (efe_end_chk() || efe_chk_cnt > 100)
			{
				if (efe_chk_cnt > 100 && battle_efe_idx >= 0)//エフェクト回避
				{
					efe_buff_data_efe_no[battle_efe_idx] = -1;
					battle_efe_idx = -1;
					if( IApplication.DebugMode() )
					{
						Log.debug("ACT_END efe無限ループ回避処理実行");
					}
				}
				if( !draw_dam_num_chk && !chr_move_flg &&
					ran_move_tag_tbl_idx == -1 && moji_time == 0 ||
					mov_chk_cnt > 100 )
				{
					int tmp_skl_no = skillIdxSta;
					btl_msg_log_clear();
					// Skipped when other_flg bit 4 shows the actor fell during ACT_START. Effect
					// 164 leaves the user at a tenth of its HP, at least 1 (1234 becomes 123), and
					// effect 39 with [13] 1 leaves 1 HP; party values are copied to scr_hensu[287
					// + member id]. Flg2 bit 21 kills everyone who holds it.
					if( (other_flg&(1<<4)) == 0 )
					{
						if( skl_hatudou_miss_flg != false )
						{
							if( btl_act_que_tbl[0] < btl_ply_max )
							{
								efe_kill( eishou_efe_buf_keep[btl_act_que_tbl[0]] );
								eishou_efe_buf_keep[btl_act_que_tbl[0]] = -1;
							}
							skl_hatudou_miss_flg = false;
						}
						if( death_set_flg )
						{
							btl_death_set( btl_act_que_tbl[0],0);
							death_set_flg = false;
						}
						else if( skill_data_tbl[skillIdxSta][8] == 164 )
						{
							btl_chr_hp[btl_act_que_tbl[0]] =
								btl_chr_hp[btl_act_que_tbl[0]]/10;
							if( btl_chr_hp[btl_act_que_tbl[0]] <= 0 )
								 { btl_chr_hp[btl_act_que_tbl[0]] = 1; }
							btl_chr_hp_write[btl_act_que_tbl[0]] =
								btl_chr_hp[btl_act_que_tbl[0]];
							if( btl_act_que_tbl[0] < btl_ply_max )
							{
								scr_hensu[ 287+scr_hensu[262+btl_act_que_tbl[0]] ] =
									(short)btl_chr_hp[btl_act_que_tbl[0]];
							}
						}
						else if( skill_data_tbl[skillIdxSta][8] == 39 &&
								 skill_data_tbl[skillIdxSta][13] == 1 )
						{
							btl_chr_hp[btl_act_que_tbl[0]] = 1;
							btl_chr_hp_write[btl_act_que_tbl[0]] = 1;
							if( btl_act_que_tbl[0] < btl_ply_max )
							{
								scr_hensu[ 287+scr_hensu[262+btl_act_que_tbl[0]] ] = 1;
							}
						}
						for( i = 0 ; i < btl_chr_max ; i++ )
						{
							if((btl_chr_flg2[i]&((1<<21)))!=0)
							{
								btl_death_set(i, 0);
							}
						}
						if ((btl_chr_flg2[btl_act_que_tbl[0]] & ((1 << 9))) != 0)
						{
							stat_counter_reset(btl_act_que_tbl[0], 22,
							   (1 << 9), 2); //猛毒
						}
					}
					for( i = 0 ; i < btl_chr_max ; i++ )
					{
						efe_kill( edri_efe_buf_keep[i] );
						edri_efe_buf_keep[i] = -1;
					}
					// A living user whose skill triggers skl_stan_chk_sub starts or continues a
					// stun chain. The first skill is kept in keep_skl_no, party users lose auto
					// and the auto toggle, and phase 5 sends the user straight back to phase 2.
					// When the chain ends, keep_skl_no is restored so PHA_END charges that skill's
					// wait.
					if( btl_chr_hp_write[btl_act_que_tbl[0]] > 0
						&& skl_stan_chk_sub() != 0 )
					{
						if( !bcombo_ply_flg )
						{
							keep_skl_no = skillIdxSta;
						}
						if( btl_act_que_tbl[0] < btl_ply_max )
						{
							btl_auto_flg = false;
							sftKeyChg2 = 0;
							auto_kinshi_flg = true;
						}
						bcombo_ply_flg = true;
						stan_skl_type = (byte)btl_com_dat;
						if( skillIdxSta >= 0 )
						{
							stan_skl_type = 9;
						}
					}
					else
					{
						if( bcombo_ply_flg && (other_flg & (1 << 4)) == 0 )
						{
							skillIdxSta = keep_skl_no;
							other_flg |= (1<<2);//エフェクトチェック
						}
						bcombo_ply_flg    = false;
						auto_kinshi_flg = false;
					}
					if( !bcombo_ply_flg )
					{
						for (i = 0; i < btl_chr_max; i++)
						{
							if ((btl_chr_flg2[i] & ((1 << 21))) != 0)
							{
								btl_death_set(i, 0);
							}
						}
					}
					// btl_act_end(0) closes the action, then the combo counters are copied for
					// display.
					btl_act_end(0);
					if( IApplication.DebugMode() && mov_chk_cnt > 100 )
					{
						Log.debug("PHA_END efe無限ループ回避処理実行");
					}
					efe_chk_cnt = 0;
					mov_chk_cnt = 0;
					skl_combo_draw_num_sub = skl_combo_draw_num = skl_combo_num;
					if( bcombo_ply_flg != false )
					{
						next_flg = true;
					}
					// Effect 197 lowers stat 4 by 40 after use.
					if( btl_com_dat != 1 &&
						skill_data_tbl[tmp_skl_no][8] == 197 )//HPX20DOWN新スキル
					{
						kyoutuu_stat_set( btl_act_que_tbl[0], 4, -40, 0, 0, 0 );
					}
				}
				else
				{
					mov_chk_cnt ++;
				}
			}
			else
			{
				efe_chk_cnt++;
			}
			if( next_flg == false ) { break; }
			goto case 5;

		// PHA_END waits for any leftover displays and handles revivals. It then checks for victory
		// or defeat; otherwise it charges the actor's queue time and reorders the queue.
		case 5://PHA_END
			btl_effect = -1;
			chr_idx = btl_ply_max;
			btl_target_reset();
			// Stolen-item messages show one at a time from the end of steal_msg, with a one-call
			// gap between them through steal_msg_flg. A confirm key shortens the current one.
			if (steal_msg_idx != 0)
			{
				if (moji_time < 10 && (joyTrg & ((1 << 20)|(1 << 5))) != 0)
				{
					moji_time = 0;
				}
				if (moji_time == 0)
				{
					if (steal_msg_flg)
					{
						btl_msg_log_clear();
						btl_msg_log_set2(steal_msg[steal_msg_idx - 1], 15);
						steal_msg_idx--;
						steal_msg_flg = false;
					}
					else { steal_msg_flg = true; }
				}
				break;
			}
			// Also waits while a stun effect is still registered or the message log still has time
			// left.
			if ((stan_efe_idx != -1 &&
				 efe_buff_data_efe_no[stan_efe_idx] != -1) ||
				bmsg_log_time[0] > 0 )
			{
				break;
			}
			stan_efe_idx = -1;
			// A stun chain returns to command selection for the same actor without changing the
			// queue.
			if( bcombo_ply_flg )             //追撃
			{
				btl_data_ini();
				btl_pha = 2;
				break;
			}
			// A treasure chest adds its loot once, then waits for its message; after that,
			// characters with flag 17 are removed.
			if (kibako_set_flg == false && kibako_open_flg)
			{
				get_takara_set(kibako_idx, 1);
				kibako_set_flg = true;
			}
			else if ( kibako_set_flg )
			{
				if (moji_time < 7 && (joyTrg & ((1 << 20)|(1 << 5))) != 0)
				{ moji_time = 0; }
				if (moji_time == 0)
				{
					for( i = 0 ; i < btl_chr_max ; i++ )
					{
						if( (btl_chr_flg[i]&(1<<17)) != 0 )
						   { btl_death_set(i,0); }
					}
					btl_msg_log_clear();
					kibako_set_flg = false;//初期化
					kibako_open_flg = false;
					takara_num = 0;
				}
				if (moji_time != 0) { break; }
			}
			// While any enemy is still in its death animation (flag 5) this waits, counting
			// btldeathTime down by 1 per call, or by 4 under auto, and stops waiting at -50.
			for( chr_idx = btl_ply_max ; chr_idx < btl_chr_max ; chr_idx++ )
			{
				if( (btl_chr_flg[chr_idx]&(1<<5)) != 0 ) { break; }//死亡anime中
			}
			if (chr_idx != btl_chr_max)
			{
				btldeathTime --;
				if( btl_auto_flg ) { btldeathTime -= 3; }
				if (btldeathTime > -50)
					{ break;}
				else
				{
					if( IApplication.DebugMode() )
					{
					   Log.debug("death_time 無限ループ回避処理実行");
					}
				}
			}
			// Characters without flg2 bits 6 or 0 have their displayed HP synced. A party member
			// just downed with revive orbs left gets the revival effect and flg2 bit 6, and one
			// orb is used. Accessory 181 with second-orb charges also marks an immediate turn; 177
			// shows its message while orbs are below its count.
			for( chr_idx = 0 ; chr_idx < btl_chr_max ; chr_idx++ )
			{
				if ((btl_chr_flg2[chr_idx]&((1<<6)|(1<<0)))==0)
				{
					btl_chr_hp_write[chr_idx] = btl_chr_hp[chr_idx];
					if (btl_chr_hp[chr_idx] <= 0 &&
						(btl_chr_flg[chr_idx]&(1<<19)) == 0 &&
						chr_idx < btl_ply_max &&
						rerays_orb_cnt[chr_idx] != 0 )
					{
						battle_efe_idx = (short)efe_req(0,84,0,0,chr_idx+1,0,0);
						btl_chr_flg2[chr_idx] |= (1<<6);//身代わり状態
						rerays_orb_cnt[chr_idx] --;
						efe_chk_cnt = 0;
						if (rerays_orb2_cnt[chr_idx] > 0 &&
							ace_soubi_chk(chr_idx, 181) != 0)
						{
							item_kouka_msg_set(181,1);
							rerays_orb2_cnt[chr_idx]--;
							rerays_orb2_flg[chr_idx] = 1;
						}
						else if( rerays_orb_cnt[chr_idx] < ace_soubi_chk(chr_idx,177) )
						{
							item_kouka_msg_set(177,1);
						}
					}
				}
			}
			// Effects and messages must finish first. Past 100 calls, the stuck effect and message
			// are dropped.
			if (!efe_end_chk() || moji_time != 0)
			{
				if (efe_chk_cnt > 100)
				{
					if (battle_efe_idx >= 0)//エフェクト回避
					{
						efe_buff_data_efe_no[battle_efe_idx] = -1;
						battle_efe_idx = -1;
					}
					moji_time = 0;
					if( IApplication.DebugMode() )
					{
						Log.debug("PHA_END efe無限ループ回避処理実行");
					}
				}
				else
				{
					efe_chk_cnt++;
				}
				break;
			}
			// Revivals at 50. Flg2 bit 0 revives and resets enemy 0 to AI table 52, clearing its
			// turn count and all 26 event slots. Bit 6 revives an orb user, whose queue time goes
			// to 0 if the second orb was used.
			for( chr_idx = 0 ; chr_idx < btl_chr_max ; chr_idx++ )
			{
				if( btl_chr_hp[chr_idx] <= 0 && (btl_chr_flg[chr_idx]&(1<<19)) == 0 )
				{
					if ((btl_chr_flg2[chr_idx] & (1 << 0)) != 0)
					{
						revival_set(chr_idx, 50);
						monster_skill_tbl_set(0, 26, 5);
						btl_mst_thk[0] = 52;
						btl_chr_turn[btl_ply_max] = 0;
						for (wkcnt = 0; wkcnt < 26; wkcnt++)
						{
							btl_mon_ev_cnt[0][wkcnt] = 0;
							btl_mon_ev_chk[0][wkcnt] = false;
						}
					}
					else if((btl_chr_flg2[chr_idx]&((1<<6)))!=0)//身代わり状態
					{
						revival_set(chr_idx,50);
						if( rerays_orb2_flg[chr_idx] == 1 )
						{
							btl_act_que_time_cnt[chr_idx] = 0;
							rerays_orb2_flg[chr_idx] = 0;
						}
					}
				}
			}
			ply_stat_draw_flg = 1;
			// A paralysis or message wait (btl_moji_flg bits 20 and 4) counts btlaniTime down
			// before going on.
			if( (btl_moji_flg&((1<<20)|(1<<4))) != 0 )
			{
				btlaniTime --;
				break;
			}
			sp_hendou_hp_chk_exec();
			// All party members are down: rewards are cleared and phase 28 shows the result. It is
			// a game over with the defeat music unless scr_hensu[246] is set and scr_hensu[247] is
			// 2, in which case scr_flg[38] is cleared instead.
			if (btl_ply_death == btl_ply_max)
			{
				bcombo_ply_flg = false;
				auto_kinshi_flg = false;
				btl_get_exp = 0;
				btl_get_gold = 0;
				get_item_cnt = 0;
				int tmp = 0;
				btl_get_jyukuren_point       = (short)tmp;
				btl_get_skill_point_bonus = (short)tmp;
				btl_get_gold_bonus      = tmp;
				btl_get_exp_bonus       = tmp;
				other_flg                 = 0;
				btl_end_flg    = false;
				btl_pha = 28;//BATTLE_END
				if (scr_hensu[246] == 0 || scr_hensu[247] != 2)//負けたらゲームオーバー
				{
					btl_moji_flg   = 0;
					btl_moji_flg |= (1<<6);
					moji_time      = 150;//メッセージ時間
					btl_auto_flg   = false;
					if (btl_ply_death == btl_ply_max)
					{
						zenmetu_flg = true;
					}//全滅であることを示すflg
					bgm_req(7);//負け音楽
				}
				if (scr_hensu[246] != 0 && scr_hensu[247]==2)//乱入戦闘で負けたらそのまま
				{
					scr_flg[38] = 0;
				}
				btlaniTime     = 0;
				sftKeyChg      = 0;
				sftKeyChg2     = 0;
				battle_end_flg = true;
				battle_flg     = false;
				// Move offsets and lingering effects are cleared for every character.
				for( chr_idx = 0 ; chr_idx < btl_chr_max ; chr_idx++ )//ずれキャンセル
				{
					btl_chr_move_x[chr_idx] = 0;
					btl_chr_move_y[chr_idx] = 0;
					if( chr_idx < btl_ply_max )
					{
						efe_kill( eishou_efe_buf_keep[chr_idx] );
						eishou_efe_buf_keep[chr_idx] = -1;
					}
					efe_kill( edri_efe_buf_keep[chr_idx] );
					edri_efe_buf_keep[chr_idx] = -1;
				}
				if( zenmetu_flg )//全滅戦闘の場合
				{
					btl_msg_log_set(
						"全滅した‥",""     ,150);
				}
				else if( c00_death_flg != false )
				{
					btl_msg_log_set(ply_name_tbl[0]+"が倒れた",""     ,150);
				}
				else
				{
					btl_msg_log_set(
						"敗北した‥",""     ,150);
				}
				break;
			}
			else if( (int)(btl_mst_max-takara_num) == 0 )
			{
				// No enemies are left apart from treasure: victory. The result wait is 1 call, or
				// 50 when btl_short_cut_num is below 10. Party flags keep only bit 19 and flg2 bit
				// 2, and the BGM stops for the victory sound except when scr_hensu[484] is 76, 75
				// or 107.
				bcombo_ply_flg = false;
				auto_kinshi_flg = false;
				int tmp = 1;
				btlaniTime = (sbyte)tmp;
				moji_time = tmp;
				if( btl_short_cut_num < 10 )
				{
					int tmp2 = 50;
					btlaniTime = (sbyte)tmp2;
					moji_time  = (int)btlaniTime;
				}
				btl_auto_flg       = false;
				btl_end_flg        = true;
				other_flg          = 0;
				for( chr_idx = 0 ; chr_idx < btl_ply_max ; chr_idx++ )
				{
					btl_chr_flg[chr_idx]    &= (1<<19);
					btl_chr_flg2[chr_idx]   &= (1<<2);
					btl_chr_move_x[chr_idx] = 0;
					btl_chr_move_y[chr_idx] = 0;
					efe_kill( eishou_efe_buf_keep[chr_idx] );
					eishou_efe_buf_keep[chr_idx] = -1;
					efe_kill( edri_efe_buf_keep[chr_idx] );
					edri_efe_buf_keep[chr_idx] = -1;
				}
				if (scr_hensu[246] != 0 && scr_hensu[247] == 2)
				{
					scr_flg[38] = 1;
				}
				if (scr_hensu[484] != 76 && scr_hensu[484] != 75 && scr_hensu[484] != 107)
				{
					bgm_stop();
					snd_req_sub(9, 0);
				}//ラスボス戦以外の時はBGMを止めて勝利SEを流す
				sftKeyChg      = 0;
				sftKeyChg2     = 0;
				battle_end_flg = true;
				battle_flg     = false;
				goto case 27;
			}
			else
			{
				// Next turn. tokke_cnt becomes the time charged to the actor, in units of
				// btl_act_stn_time*20/10. wkcnt 1 marks a pending second action.
				wkcnt = 0;
				moji_time   = 0;
				btl_menu_flg = false;
				btl_pha      = 1;
				btl_act_kago_idx = -1;
				tokke_cnt      = 1;
				// A decided skill charges [4]-10 units. There is no charge for enemies with
				// monster_dat_tbl [19] bit 7, in a stun chain, or, at 33%, with weapon 359 and a
				// negative skill number. The member's registered skill, scr_hensu[323 + id] - 50,
				// costs 5 units less, not below 0. With btl_act_stn_time 5 and [4] of 14, this
				// adds 4*100/10 = 40.
				if ((btl_chr_flg[btl_act_que_tbl[0]] & (1 << 2)) != 0 &&
					!mahi_sleep_flg && (other_flg & (1 << 4)) == 0)
				{//スキル発動の場合はそのまま行動順に入る
					if( bcombo_ply_flg )
					{
						tokke_cnt = 0;
					}
					else
					{
						tokke_cnt = skill_data_tbl[skillIdxSta][4]-10;//NEED_COMBO
					}
					if (tokke_cnt != 0)
					{
						if (btl_act_que_tbl[0] >= btl_ply_max &&
							(monster_dat_tbl[btl_act_que_tbl[0]-btl_ply_max][19]&(1<<7))!=0)
						{
							tokke_cnt = 0;//攻撃に行動順消費なし
						}
						else if (chr_wep_chk(btl_act_que_tbl[0], 359) != 0 && btl_chr_skill[btl_act_que_tbl[0]] < 0)
						{
							if (srnd() % 100 < 33)
								{ tokke_cnt = 0; item_kouka_msg_set(359, 1); }
							else
							{
								btl_act_que_time_cnt[btl_act_que_tbl[0]] +=
									tokke_cnt*(btl_act_stn_time*20)/10;
							}
						}
						else
						{
							if (btl_act_que_tbl[0] < btl_ply_max &&
								skillIdxSta >= 0 &&
								scr_hensu[323 + scr_hensu[262 + btl_act_que_tbl[0]]] !=
								-1 &&
								skillIdxSta ==
								scr_hensu[323 + scr_hensu[262 + btl_act_que_tbl[0]]] - 50)
							{
								tokke_cnt -= 5;
								if (tokke_cnt < 0)
									tokke_cnt = 0;
							}
							btl_act_que_time_cnt[btl_act_que_tbl[0]] +=
							tokke_cnt*(btl_act_stn_time*20)/10;
						}
					}
				}
				else
				{
					// A two-action actor (flg2 bit 26 or 18) on its first action only clears move
					// offsets and per-action flags. It is not charged and stays at the head to act
					// again; the second action, or a single action, takes the full path below.
					if( (btl_chr_flg2[btl_act_que_tbl[0]] & ((1<<26)|(1<<18))) != 0 ||
						action_two_flg )                      //二回行動
					{
						if( (other_flg&(1<<4)) == 0 )
						{
							wkcnt = 1;
						}
					}
					if ((btl_chr_flg2[btl_act_que_tbl[0]] & ((1 << 26) | (1 << 18))) != 0 &&
						!action_two_flg &&
						(other_flg & (1 << 4)) == 0 && (btl_chr_stat[btl_act_que_tbl[0]] & ((1<<11))) == 0 )
					{
						for (i = 0;
							 i < (btl_chr_max - btl_chr_death); i++)
						{
							if( (btl_chr_flg2[btl_act_que_tbl[i]]&((1<<23))) == 0 )//移動慣性なし
							{
								btl_chr_move_x[btl_act_que_tbl[i]] = 0;            //移動値キャンセル
								btl_chr_move_y[btl_act_que_tbl[i]] = 0;            //移動値キャンセル
							}
							btl_chr_flg2[btl_act_que_tbl[i]] &= ~((1<<23));
							btl_chr_flg[btl_act_que_tbl[i]] &= ~((1<<27)|(1<<18));
							btl_chr_flg2[btl_act_que_tbl[i]] &= ~((1 << 20));
							if (i >= btl_ply_max)
							{
								dam_bar_write_flg[i - btl_ply_max] = false;
							}
						}
						other_flg &= ~((1<<2));//エフェクトチェック
					}
					else
					{
						// [9] 140 starts an event attack; ev_atk_flg then skips the time charge
						// and the reordering.
						if (skill_data_tbl[skillIdxSta][9] == 140)
						{
							ev_atk_flg = true;
						}
						if( repeat_flg == true )//キャラ2ターン目 モード解除
						{
							repeat_flg = false;
							repeat_end_flg = false;
						}
						for (i = 0;
							 i < btl_chr_max - btl_chr_death; i++)
						{
							if (btl_chr_hp[btl_act_que_tbl[i]] > 0 &&
								(btl_chr_flg2[btl_act_que_tbl[i]] &
								 ((1 << 23))) == 0)
							{
								btl_chr_move_x[btl_act_que_tbl[i]] = 0;
								btl_chr_move_y[btl_act_que_tbl[i]] = 0;
							}
							btl_chr_flg2[btl_act_que_tbl[i]] &= ~((1 << 23));
							btl_chr_flg[btl_act_que_tbl[i]] &=
								~((1 << 27) | (1 << 18));
							btl_chr_flg2[btl_act_que_tbl[i]] &= ~((1 << 20));
						}
						for (i = btl_ply_max; i < btl_chr_max; i++)
						{
							dam_bar_write_flg[i - btl_ply_max] = false;
						}
						// Full charge: the base btl_act_stn_time*20 is added (100 for a value of
						// 5), unless the actor fell or this is an event attack. Flg2 bit 28 rolls
						// a new btl_act_kago_idx from 0..18, cancelled while kago_del_time is
						// positive. With other_flg bit 2 the skill's [5]-10 units are added too (0
						// with weapon 359), or effect 221 halves the total instead.
						tokke_cnt = btl_act_stn_time*20;
						if ((other_flg & ((1 << 4))) == 0 && !ev_atk_flg)
						{
							btl_chr_flg[btl_act_que_tbl[0]] &= ~(1 << 2);
							btl_act_que_time_cnt[btl_act_que_tbl[0]] += tokke_cnt;
							if ((btl_chr_flg2[btl_act_que_tbl[0]] &
								 ((1 << 28))) != 0)
							{
								btl_act_kago_idx = (sbyte) (srnd() % 19);
								keep_btl_act_kago_idx = btl_act_kago_idx;
								keep_kago_time = 10;
								if (btl_act_kago_idx != -1 && kago_del_time != 0)
								{
									int tmp = -1;
									btl_act_kago_idx = (sbyte) tmp;
									keep_btl_act_kago_idx = (sbyte) tmp;
									keep_kago_time = 0;
									kago_del_time --;
								}
							}
						}
						if ((other_flg & ((1 << 2))) != 0) //エフェクトチェック有り
						{
							if ((other_flg & ((1 << 4))) == 0 && !ev_atk_flg)
							{
								skillIdxSta = btl_chr_skill[btl_act_que_tbl[0]];
								wkcnt2      = skill_data_tbl[skillIdxSta][5]-10;
								if (chr_wep_chk(btl_act_que_tbl[0], 359) != 0)
									 { wkcnt2 = 0; }
								if (skill_data_tbl[skillIdxSta][8] == 221 ||
									skill_data_tbl[skillIdxSta][9] == 221)
									 { btl_act_que_time_cnt[btl_act_que_tbl[0]] /= 2; }
								else
								{ btl_act_que_time_cnt[btl_act_que_tbl[0]] +=
									 wkcnt2*(btl_act_stn_time*20)/10; }
							}
							other_flg &= ~((1<<2));//エフェクトチェック
						}
					}
				}
				idx = btl_act_que_tbl[0];
				// Status 11 cancels a pending second action and shows a message.
				if ((other_flg & ((1 << 4))) == 0 && tokke_cnt != 0 && !ev_atk_flg)
				{
					if ((btl_chr_stat[btl_act_que_tbl[0]] & ((1 << 11))) != 0 &&
						wkcnt != 0 && !ev_atk_flg && !action_two_flg)       //やる気なし
					{
						action_two_flg = true;
						btl_chr_flg2[btl_act_que_tbl[0]] &= ~((1<<26));
						if (btl_act_que_tbl[0] < btl_ply_max)
						{
							btl_msg_log_set(ply_name_tbl[scr_hensu[262+btl_act_que_tbl[0]]],
								 "はやる気がない",12);
						}
						else
						{
							btl_msg_log_set(emy_name_get(btl_act_que_tbl[0]),
							 "はなまけている", 12);
						}
					}
					// Reordering moves the actor behind the last character, searching from the
					// back, whose time count is lower. With queue A, B, C, D and counts 150, 80,
					// 120, 200, C is found first and the queue becomes B, C, A, D. If nobody has a
					// lower count, the actor stays at the head.
					if ((btl_chr_flg2[btl_act_que_tbl[0]] &
						 ((1 << 26) | (1 << 18))) == 0 ||
						action_two_flg ||
						((btl_chr_flg[btl_act_que_tbl[0]] & (1 << 2)) != 0 &&
						 !mahi_sleep_flg && (other_flg & (1 << 4)) == 0))
					{
						i = btl_chr_max - btl_chr_death - 1;
						tokke_cnt = btl_act_que_tbl[0];
						for (; i > 0; i--)//行動順入れ替え
						{
							if (btl_act_que_time_cnt[tokke_cnt] >
								btl_act_que_time_cnt[btl_act_que_tbl[i]])
							{
								for (j = 0; j < i; j++)
									btl_act_que_tbl[j] = btl_act_que_tbl[j + 1];
								btl_act_que_tbl[i] = (short) tokke_cnt;
								btlaniTime = 0;
								break;
							}
						}
					}
				}
				// action_two_flg flips with each action of a two-action actor. btl_chr_act_two_cnt
				// from event 114 counts down once per completed pair and clears flag 18 when it
				// reaches 0.
				if ((btl_chr_flg[idx] & (1 << 2)) == 0 &&
					(other_flg & ((1 << 4))) == 0)
				{
					if (wkcnt != 0 && !ev_atk_flg)
					{
						action_two_flg = !action_two_flg;
						if ((btl_chr_flg2[idx]&((1<<26))) == 0 ||
							action_two_flg)
							{ btl_chr_flg2[idx] &= ~((1 << 26)); }
					}
					if (btl_chr_act_two_cnt[idx] > 0 && !action_two_flg)
					{
						btl_chr_act_two_cnt[idx]--;
						if (btl_chr_act_two_cnt[idx] == 0)
						{
							btl_chr_flg2[idx] &= ~((1 << 18));//二回行動キャンセル
						}
					}
				}
				other_flg &= ~((1<<4));
				act_chr_flg    = false;
				btl_emy_pos_chg_chk();
				// Fired events are re-armed when their use limit [5] is above the use count, or
				// when the limit is 100, so they can fire again.
				for( i = 0 ; i < btl_emy_max ; i++ )
				{
					for( j = 0 ; j < 26 ; j++ )
					{
						if( btl_mon_ev_chk[i][j] )
						{
							if( btl_mon_thk_tbl[ btl_mst_thk[i] ][1+(j*6)+5] >
								btl_mon_ev_cnt[i][j] ||
								btl_mon_thk_tbl[ btl_mst_thk[i] ][1+(j*6)+5] == 100 )
								{ btl_mon_ev_chk[i][j] = false; }
						}
					}
				}
				ply_stat_draw_flg = 1;
				bcombo_ply_flg    = false;
				auto_kinshi_flg   = false;
				// An event attack ends after effects 203, 40 or 66.
				if( ev_atk_flg )
				{
					if (skill_data_tbl[skillIdxSta][8] == 203 ||
						skill_data_tbl[skillIdxSta][8] == 40  ||
						skill_data_tbl[skillIdxSta][8] == 66)
							{ ev_atk_flg = false; }
				}
				break;
			}

		// Victory screen. btlaniTime counts down from the value set in PHA_END. Meanwhile the
		// actor may comment on its HP (at least 80%, or below 20%), indexed by member id;
		// otherwise a victory line appears. A confirm cuts the wait to 1 once it is below 40.
		case 27://PHA_USE_END
			btl_pha     = 27;
			btlaniTime--;
			if( btl_end_flg )
			{
				if( btlaniTime != 0 )
				{
					btl_moji_flg  = 0;
					btl_moji_flg |= (1<<8);
					btl_msg_log_clear();
					int act_char = (int)btl_act_que_tbl[0];
					if( act_char < btl_ply_max )
					{
						rand = scr_hensu[262+act_char];
						rand2 = rand;
						if( btl_chr_hp[(int)btl_act_que_tbl[0]] >= btl_chr_hp_max[act_char]*80/100 )
						{
							string[] hensu = {":ま､こんなもんだな",":余裕ってやつよね!",":観念するんだ",":対象排除､確認",":こんなところかな",":･･････"};
							btl_msg_log_set( ply_name_tbl[rand], hensu[rand2], 1 );
						}
						else if( btl_chr_hp[(int)btl_act_que_tbl[0]] < btl_chr_hp_max[act_char]/5 )
						{
							string[] hensu = {":ふぃ～､危ねぇな････",":手加減しなさいよっ!",":油断は禁物だな････",":出力低下････",":出力低下････",":こうするしか･･"};
							btl_msg_log_set( ply_name_tbl[rand], hensu[rand2], 1 );
						}
					}
					if( bmsg_log_max == 0 )
					{
						btl_msg_log_set(
							   "","戦いに勝利しました！",1);
					}
					if( (TouchScreen() != -1 || (joyTrg&((1<<20)|(1<<5))) != 0)  )
					{
						if( btlaniTime < 40 )
						{
							snd_req_sub( 17, 1 );
							int tmp = 1;
							btlaniTime = (sbyte)tmp;
							moji_time = tmp;
						}
					}
					break;
				}
				btlaniTime = 0;
			}
			goto case 16;

		// Ending: end_efe_time 16 runs the closing effect for normal results. With
		// btl_short_cut_num 10 or more, the experience effect flag is set instead and the results
		// are computed in the same call.
		case 16://MAP_DRAW_SET
			battle_flg = false;
			if( btl_short_cut_num < 10 )
			{
				end_efe_time = 16;
			}
			else
			{
				efe_draw_flg |= (1<<7);//EFE_WIN_EXP;
			}
			btl_pha = 17;
			goto case 17;

		// After the effect, an escape, battles with scr_hensu[484] of 107, 76 or 75, and arena
		// battles go straight back to the map (gamPha 47) without results. All others go to phase
		// 18.
		case 17://改ページ
			if( end_efe_time == 0 )
			{
				if( (btl_chr_flg[(int)btl_act_que_tbl[0]]&(1<<3)) != 0 ||
					scr_hensu[484] == 107 ||
					scr_hensu[484] ==  76 ||
					scr_hensu[484] ==  75 ||
					scr_flg[94] != 0 )
				{
					efe_draw_flg = 0;
					scr_flg[59]  = 0;//戦闘終了
					gamPha = 47;
					sync_time = 0;
					result_start_flg = true;
					btl_pha = 0;
					btl_chr_flg[btl_act_que_tbl[0]] &= ~(1<<3);
				}
				else
				{
					btl_pha = 18;
					scr_flg[59]  = 0;//戦闘終了
					result_start_flg = true;
					efe_draw_flg = 0;
					not_flip_cnt = 2;
				}
			}
			else
			{
				ply_stat_draw_flg = 1;
			}
			if( btl_short_cut_num < 10 ) { break; }//ショートカット
			goto case 18;

		// Rewards: gaining exp adds skill points by enemy count (7, 14 or 21). Rates apply first,
		// then bonuses: the maximum combo adds (combo/5) percent, so 25 gives 5%; the exp and gold
		// flags add 50% and 100%; accessories 183 and 184 add 100% per piece. Totals are capped at
		// 999999, and skill points at 999.
		case 18://練度処理
			sftKeyChg  = 0;
			sftKeyChg2 = 0;
			btl_pha = 19;//PHA_RES
			if( btl_get_exp != 0 )
			{
				if(btl_emy_max == 2)
				{
					btl_get_skill_point += 7;
				}
				else if ( btl_emy_max == 3)
				{
					btl_get_skill_point += 14;
				}
				else if ( btl_emy_max >= 4)
				{
					btl_get_skill_point += 21;
				}
			}
			btl_get_exp *= get_exp_late;//経験値に倍率をかける
			btl_get_gold *= get_gold_late;//ｺﾞｰﾙﾄﾞに倍率をかける
			btl_get_exp_bonus   += btl_get_exp*(skl_combo_draw_num_max/5)/100;
			btl_get_gold_bonus  += btl_get_gold*(skl_combo_draw_num_max/5)/100;
			if (btl_exp_up_flg)
			{
				btl_get_exp_bonus += btl_get_exp>>1;
			}
			if (btl_skl_exp_up_flg)
			{
				btl_get_exp_bonus += btl_get_exp;
			}
			rand = all_ace_soubi_chk(183);
			btl_get_exp_bonus += btl_get_exp*rand;
			if (btl_gold_up_flg)
			{
				btl_get_gold_bonus += btl_get_gold>>1;
			}
			if (btl_skl_gold_up_flg)
			{
				btl_get_gold_bonus += btl_get_gold;
			}
			rand = all_ace_soubi_chk(184);
			btl_get_gold_bonus += btl_get_gold*rand;
			btl_get_exp *= (debExpFlg+1);//デバッグ用
			btl_get_gold *=  (debGldNum+1);
			btl_get_skill_point *= (short)(debSklExpFlg+1);
			if( btl_get_exp > 999999 )
				{ btl_get_exp = 999999; }
			if( btl_get_gold > 999999 )
				{ btl_get_gold = 999999; }
			if( btl_get_skill_point > 999 )//リミッター
				{ btl_get_skill_point = 999; }
			keep_get_sp = btl_get_skill_point;
			// loop_exp_point is the per-call tick for the result count. idx is how many of 20,
			// 200, 2000 and 20000 the exp reaches, so 150 exp gives idx 1 and a tick of 6, and
			// 5000 gives idx 3 and 8*2*3+6 = 54.
			for( idx = 0, num = 10 ; idx < 4 ; idx++ )
			{
				if( btl_get_exp/(num*2) == 0 ) { break; }
				num *= 10;
			}
			loop_exp_point = (short)(8*(idx-1)*idx+6);
			// Members with HP above 0 get exp plus bonus in the two-short value at scr_hensu[623 +
			// id*2], capped at 9999999; the value at 615 + id*2 is kept non-negative. flg2 is
			// cleared for every slot.
			for( idx = 0 ; idx < player_max ; idx++ )
			{
				i = scr_hensu[262+idx];
				btl_chr_flg2[idx] = 0;
				if( scr_hensu[287+i] > 0 )
				{
					sint_add( ref scr_hensu, 623+i*2, btl_get_exp+btl_get_exp_bonus );
					if( sint_get( scr_hensu, 623+i*2 ) > 9999999 ) { sint_set( ref scr_hensu, 623+i*2 , 9999999 ); }
					if( sint_get( scr_hensu, 615+i*2 ) < 0 )       { sint_set( ref scr_hensu, 615+i*2 , 0 ); }
				}
			}
			// Dropped items are added while the held count is below STATUS_KCHECK_NOCHECK,
			// followed by gold and bonus gold.
			for( idx = 0 ; idx < get_item_cnt ; idx++ )
			{
				if( getItem[idx] >= 0 && get_have_item_num(getItem[idx],0) < STATUS_KCHECK_NOCHECK )
				{
					item_chk( getItem[idx], 1 );
				}
			}
			hen_gold_add( btl_get_gold );//加算
			hen_gold_add( btl_get_gold_bonus );//加算
			genCnt = 0;
			result_phase = 1;
			btl_result_flg = true;
			btlaniTime2 = 0;
			goto case 19;

		// Result screen. Bit 5 (32) of result_phase is the final wait. Otherwise exp counts down
		// by loop_exp_point and skill points by 1 per call, bonus first, after a 5-call wait and a
		// confirm; another confirm drains the current part at once. Each call's drop goes to
		// exp_dat_set for every member.
		case 19://勝利画面
			sftKeyChg  = 0;
			sftKeyChg2 = 0;
			cptDrw |= 2048;
			player_max = (byte)player_num_get();
			if( (result_phase&(1<<5)) != 0 )//回復
			{
				if( efe_end_chk() )
				{
					if( btlaniTime2 == 0 )
					{
						result_phase = 0;//リザルト終了
						gamPha = 47;//map draw set
						sync_time = 0;
						efe_all_reset(0,0);
					}
					else
					{
						btlaniTime2 --;
					}
				}
			}
			else
			{
				int exp  = btl_get_exp;
				int exp2 = btl_get_exp_bonus;
				int skil2 = btl_get_skill_point_bonus;
				int oth  = 0;
				if( btl_get_exp > 0 || btl_get_skill_point > 0 )
				{
					if( result_wait >= 5 )
					{
						if( result_wait == 6 )
						{
							if( btl_get_exp_bonus > 0 )
							{
								btl_get_exp_bonus -= loop_exp_point;
								if( btl_get_exp_bonus < 0 ) { btl_get_exp_bonus = 0; }
							}
							else
							{
								btl_get_exp -= loop_exp_point;
								if( btl_get_exp < 0 ) { btl_get_exp = 0; }
							}
							if( btl_get_skill_point_bonus > 0 )
							{
								btl_get_skill_point_bonus --;
								if( btl_get_skill_point_bonus < 0 )
									{ btl_get_skill_point_bonus = 0; }
							}
							else
							{
								btl_get_skill_point -= 1;
								if( btl_get_skill_point < 0 ) { btl_get_skill_point = 0; }
							}
							if( TouchScreen() != -1 || (joyTrg&((1<<20)|(1<<5))) != 0 )
							{
								snd_req_sub(17, 1);
								if( exp2 > 0 || skil2 > 0 )
								{
									btl_get_exp_bonus =
									btl_get_skill_point_bonus = 0;
								}
								else
								{
									btl_get_exp = btl_get_skill_point = 0;
								}
								joyTrg &= ~((1<<20)|(1<<5));
							}
						}
						else if( TouchScreen() != -1 || (joyTrg&((1<<20)|(1<<5))) != 0 )
						{
							snd_req_sub(17, 1);
							result_wait = 6;
						}
					}
					else
					{
						result_wait ++;
					}
				}
				if( exp2 != btl_get_exp_bonus )
				{
					wkcnt = exp2-btl_get_exp_bonus;
					for( idx = 0 ; idx < player_max ; idx++ )
					{
						exp_dat_set(idx,wkcnt);
					}
				}
				else if( exp != btl_get_exp )
				{
					wkcnt = exp-btl_get_exp;
					for( idx = 0 ; idx < player_max ; idx++ )
					{
						exp_dat_set(idx,wkcnt);
					}
				}
				// Next comes skill learning. With nothing left to count and no level-up animation
				// running, a confirm runs magic_master_chk2 for living members. The screen then
				// shows new party skills (phase 4) or moves on to items or reccomend_mes_no (phase
				// 2), which is rolled 0..9 on every tenth try.
				if( (result_phase&(1<<1)) != 0 )
				{
					if( btlaniTime == 4 )
					{
						oth = 1;
					}
				}
				else if( (result_phase&(1<<2)) == 0 )
				{
					if( btl_get_exp == 0 && btl_get_skill_point == 0 &&
						party_lvup_ani_end_chk(-1) == 0 )
					{
						if( (joyTrg&((1<<20)|(1<<5))) != 0 || TouchScreen() != -1 )
						{
							snd_req_sub(17, 1);
							result_skill_flg = true;
						}
					}
					if( result_skill_flg )
					{
						for( idx = 0 ; idx < player_max ; idx++ )
						{
							if( scr_hensu[287+scr_hensu[262+idx]] > 0 )
							{
								magic_master_chk2( idx );
							}
						}
						if( party_skill_get_chk(0) != 0 )
						{
							result_phase = 4;
						}
						else
						{
							reccomend_mes_no = -1;
							reccomend_mes_wait_cnt ++;
							if( reccomend_mes_wait_cnt >= 10 )
							{
								reccomend_mes_no =
								srnd()%100/10;
								reccomend_mes_wait_cnt = 0;
							}
							oth = 1;
							if( get_item_cnt != 0 || reccomend_mes_no != -1 )
							{
								btlaniTime = 0;
								oth = 0;
								result_phase = 2;
								get_item_wait = 3;
								bskill_bonus();
							}
						}
					}
				}
				else if( TouchScreen() != -1 || (joyTrg&((1<<20)|(1<<5))) != 0 )
				{
					// In the phase with bit 2, a confirm advances each member showing animation 5
					// to its next skill, up to now_get_skill_max, and moves on once nothing is
					// left to show.
					snd_req_sub(17, 1);
					wkcnt = 0;
					if( party_skill_get_chk(0) != 0 )
					{
						wkcnt = 1;
						if( party_lvup_ani_end_chk(5) != 0 )
						{
							for( idx = 0 ; idx < player_max ; idx++ )
							{
								if( lvup_ani[0][idx] == 5 )
								{
									get_skill_tbl_idx[idx] ++;
									if( get_skill_tbl_idx[idx] > now_get_skill_max(idx))
									{
										get_skill_tbl_idx[idx] = (byte)now_get_skill_max(idx);
									}
									lvup_ani[0][idx] = 0;
								}
							}
						}
					}
					if( wkcnt == 0 || party_skill_get_chk(1) == player_max )
					{
						reccomend_mes_no = -1;
						reccomend_mes_wait_cnt ++;
						if( reccomend_mes_wait_cnt >= 10 )
						{
							reccomend_mes_no =
								srnd()%100/10;
							reccomend_mes_wait_cnt = 0;
						}
						not_flip_cnt = 2;
						if( get_item_cnt != 0 || reccomend_mes_no != -1 )
						{
							not_flip_cnt = 0;
							btlaniTime = 0;
							result_phase = 2;
							get_item_wait = 3;
							bskill_bonus();
						}
						else
						{
							not_flip_cnt = 0;
							btlaniTime2 = 3;
							result_phase = 32;
							bskill_bonus();
						}
					}
				}
				// oth marks the last step: bskill_bonus runs on each call, and a confirm ends the
				// result once get_item_wait reaches 0 and effects have finished.
				if( oth != 0 )
				{
					bskill_bonus();
					if( TouchScreen() != -1 || (joyTrg&((1<<20)|(1<<5))) != 0 )
					{
						if( get_item_wait == 0 && efe_end_chk() )
						{
							snd_req_sub(17, 1);
							not_flip_cnt = 2;
							result_phase = 32;
						}
					}
					if( get_item_wait != 0 ) { get_item_wait --; }
				}
			}
			break;

		// Defeat screen: after more than 5 calls a confirm, or after 120 calls on its own, starts
		// the 16-call closing effect. When it reaches 1, gamPha becomes 38, or 47 for battles with
		// scr_hensu[246] set and scr_hensu[247] of 2.
		case 28://戦闘終了
			if( end_efe_time != 0 )
			{
				if( end_efe_time <= 1 )
				{
					if( (scr_hensu[246] == 0 || scr_hensu[247] == 0) && !btl_esc_flg )
					{
						gamPha = 38;
					}
					else if( scr_hensu[246] != 0 && scr_hensu[247]==2 )
					{
						gamPha = 47;
						sync_time = 0;
					}
					else
					{
						gamPha = 38;
					}
					scr_flg[59] = 0;//戦闘終了
				}
				ply_stat_draw_flg = 1;
			}
			else if ((btlaniTime > 5 && (TouchScreen() != -1 || (joyTrg & ((1 << 20)|(1 << 5))) != 0)) || btlaniTime > 120)
			{
				snd_req_sub(17, 1);
				end_efe_time = 16;
			}
			btlaniTime ++;
			break;

		default:
			break;
		}
	}
}

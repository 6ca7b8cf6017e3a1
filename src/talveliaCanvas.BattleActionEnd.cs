/*
 * Settles the end of a battle action and sets up the targets for the next one. btl_act_end applies
 * every pending entry in req_dam_tbl to HP or SP, handles death, and may pass one struck character
 * to btl_tuigeki_chk. btl_tuigeki_chk either starts a counterattack, setting btl_pha to 4, or, if
 * the target fell, rolls for a follow-up attack. btl_target_set_sub writes into btl_tag_set_tbl
 * only slots still at -1, so targets pile up until btl_target_reset clears them; skl_target_set
 * decides which characters to feed it. All these methods share per-character arrays where players
 * sit below btl_ply_max and enemies run from btl_ply_max to btl_chr_max.
 */
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour
{
	/// <summary>
	/// btl_pha is set to 5 first; a counter begun in btl_tuigeki_chk moves it to 4, and the cleanup
	/// block below then stays skipped. A mode of 1 also skips that block, but the status redraw
	/// flag is still set.
	/// </summary>
	private void btl_act_end( int mode )
	{
		int idx = -1;
		byte tuige_flg = 0;
		btl_pha = 5;
		// While bcombo_ply_flg is true, the pending damage stays in the table untouched.
		if( bcombo_ply_flg == false )
		{
			// Every one of the 336 slots is scanned, not just up to dam_req_idx_max. Per slot, [0]
			// is the target index (-1 when empty), [2] is the kind, and req_dam_tbl_num holds the
			// signed amount, where negative means damage.
			for( int i = 0; i < 336; i++ )
			{
				if( req_dam_tbl[i][0] != -1 )
				{
					if( btl_chr_hp[req_dam_tbl[i][0]] > 0 && (btl_chr_flg[req_dam_tbl[i][0]]&0x20000) == 0 && req_dam_tbl[i][2] != 20 ) //気絶はダメージによるHP変化しない
					{
						// Kinds 1 and 10 change SP instead of HP.
						if( req_dam_tbl[i][2] != 1 && req_dam_tbl[i][2] != 10 )
						{
							// The amount is added and then clamped to 0..max, e.g. HP 30 with
							// amount -45 gives -15 and then 0, while HP 30 of 50 with amount +30
							// gives 60 and then 50.
							btl_chr_hp[req_dam_tbl[i][0]] += req_dam_tbl_num[i];
							if( btl_chr_hp[req_dam_tbl[i][0]] > btl_chr_hp_max[req_dam_tbl[i][0]] ) btl_chr_hp[req_dam_tbl[i][0]] = btl_chr_hp_max[req_dam_tbl[i][0]];
							if( btl_chr_hp[req_dam_tbl[i][0]] < 0 ) btl_chr_hp[req_dam_tbl[i][0]] = 0;
							
							if( req_dam_tbl_num[i] < 0 && req_dam_tbl[i][2] != 8 ) // 気絶回復以外でダメージを受けた
							{
								// Bit 0x40000 protects against losing the attack state for exactly
								// one damaging hit, since it is cleared right after either way.
								if( (btl_chr_flg[req_dam_tbl[i][0]]&0x40000) == 0 ) // 攻撃中断されていなければ攻撃解除
								{
									btl_statu_reset( req_dam_tbl[i][0], 0x2000 );
									btl_chr_vector[req_dam_tbl[i][0]] = 0;
								}
								btl_chr_flg[req_dam_tbl[i][0]] &= ~0x40000;
								// Enemy rows in monster_dat_tbl and btl_emy_no are indexed by
								// character index minus (btl_ply_max - keep_mon_num), e.g.
								// character 5 with btl_ply_max 4 and keep_mon_num 0 uses row 1.
								if(req_dam_tbl[i][0] >= btl_ply_max && (monster_dat_tbl[req_dam_tbl[i][0]-(btl_ply_max-keep_mon_num)][19]&0x100) != 0 && btl_emy_no[req_dam_tbl[i][0]-(btl_ply_max-keep_mon_num)] >= 999 ) // お宝解放
								{
									// Word 0 of this character's four-word pattern entry becomes
									// word 2 shifted left by one.
									all_ptn[btl_chr_ptn[req_dam_tbl[i][0]]*4] = (short)(all_ptn[btl_chr_ptn[req_dam_tbl[i][0]]*4+2]<<1);
									btl_chr_agl[req_dam_tbl[i][0]] = takara_spd;
									takara_num = 0;
								}
							}
						}
						else
						{
							// SP uses the same add-then-clamp as HP.
							btl_chr_sp[req_dam_tbl[i][0]] += req_dam_tbl_num[i];
							if( btl_chr_sp[req_dam_tbl[i][0]] > btl_chr_sp_max[req_dam_tbl[i][0]] ) btl_chr_sp[req_dam_tbl[i][0]] = btl_chr_sp_max[req_dam_tbl[i][0]];
							if( btl_chr_sp[req_dam_tbl[i][0]] < 0 ) btl_chr_sp[req_dam_tbl[i][0]] = 0;
						}
						// HP was above zero on entry and an SP-only change leaves it alone, so
						// this fires only after HP damage.
						if( btl_chr_hp[req_dam_tbl[i][0]] <= 0 )
						{
							if( req_dam_tbl[i][2] == 8 ) // 起き上がりなら絶対に起きる
							{
								btl_chr_hp[req_dam_tbl[i][0]] = 1;
								btl_chr_hp_write[req_dam_tbl[i][0]] = 1;
							}
							else if( ace_soubi_chk( req_dam_tbl[i][0], 359 ) != 0 || non_death_chk( req_dam_tbl[i][0] ) != 0 ) // 不死の加護
							{
								// Accessory 359 or a non-zero non_death_chk leaves the character
								// at 1 HP instead of calling btl_death_set.
								btl_chr_hp[req_dam_tbl[i][0]] = 1;
								btl_chr_hp_write[req_dam_tbl[i][0]] = 1;
							}
							else
							{
								btl_death_set(req_dam_tbl[i][0], 0);
							}
						}
						if( req_dam_tbl[i][0] < btl_ply_max )
						{
							// For players, the battle HP and SP are copied into scr_hensu at 287
							// and 295, offset by the per-slot value stored at
							// scr_hensu[262+index].
							scr_hensu[287+scr_hensu[262+req_dam_tbl[i][0]]] = (short)btl_chr_hp[req_dam_tbl[i][0]];// 戦闘後味方のHP
							scr_hensu[295+scr_hensu[262+req_dam_tbl[i][0]]] = (short)btl_chr_sp[req_dam_tbl[i][0]];// 戦闘後味方のSP
						}
					}
					else if(req_dam_tbl[i][2] == 20) // 受けたダメージに気絶が含まれていたら
					{
						// Kind 20 only lowers or raises SP, floored at 0 with no upper clamp, and
						// never touches HP.
						btl_chr_sp[req_dam_tbl[i][0]] += req_dam_tbl_num[i];
						if( btl_chr_sp[req_dam_tbl[i][0]] < 0 ) btl_chr_sp[req_dam_tbl[i][0]] = 0;
						if( req_dam_tbl[i][0] < btl_ply_max )
						{
							scr_hensu[295+scr_hensu[262+req_dam_tbl[i][0]]] = (short)btl_chr_sp[req_dam_tbl[i][0]];
						}
					}
					// Kinds 2 and 6, or a pending nor_atk_heel_flg, make the target a counter
					// candidate.
					if( req_dam_tbl[i][2] == 2 || nor_atk_heel_flg == true || req_dam_tbl[i][2] == 6 )
					{
						// Outside command 9, the target must be on the other side from the actor
						// in btl_act_que_tbl[0], unless atk_tuigeki_flg is set.
						if( btl_com_dat != 9 && ( (btl_act_que_tbl[0] < btl_ply_max && req_dam_tbl[i][0] >= btl_ply_max) ||	( btl_act_que_tbl[0] >= btl_ply_max && req_dam_tbl[i][0] < btl_ply_max ) || atk_tuigeki_flg == true ) )
						{
							// tuige_flg keeps only the first qualifying target, so at most one
							// counter check runs per action.
							if( tuige_flg == 0 )
							{
								idx = req_dam_tbl[i][0];
								other_flg &= ~32;
								tuige_flg = 1;
							}
						}
						nor_atk_heel_flg = false;
					}
					// Emptying the slot here means a later pass never applies the same entry
					// twice.
					req_dam_tbl[i][0] = -1;
					req_dam_tbl[i][1] = 0;
					req_dam_tbl_num[i] = 0;
					req_dam_tbl[i][2] = 0;
				}
			}
			stan_chk_dam_idx = -1;  // 気絶ダメージ攻撃記録初期化
			dam_req_idx_max = 0;    // 受けたダメージの数を初期化

			// The check runs only after the whole table is applied, so it sees the final HP.
			if( idx != -1 )	btl_tuigeki_chk( idx ); // 反撃を受ける
		}
		if( mode != 1 && btl_pha == 5 )
		{
			// Bit 4 of the actor is kept when other_flg bit 16 is set.
			if( (other_flg&16) == 0 ) btl_chr_flg[btl_act_que_tbl[0]] &= ~4;
			for( int i = 0; i < btl_chr_max; i++ )
			{
				if((btl_chr_flg[i]&2) != 0 )
				{
					// When sys_save[9] is 1 the return to place is animated through chr_move_req;
					// otherwise the offsets are zeroed at once.
					if( sys_save[9] == 1 )
					{
						if( btl_chr_move_x[i] != 0 || btl_chr_move_y[i] != 0 )
						{
							btl_chr_move_y[i] -= (short)(btl_chr_down_y[i]-btl_chr_cen_y[i]);
							chr_move_req( i, 0, 0, i+1, 4, 1, 0 );
						}
					}
					else
					{
						btl_chr_move_x[i] = 0;
						btl_chr_move_y[i] = 0;
					}
					btl_chr_flg2[i] |= 0x00800000; // 元の位置に戻っている
				}
				btl_chr_flg[i] &= ~(2|0x10000000); // 攻撃中、防御中
				btl_chr_flg2[i] &= ~0x00080000; // 他の位置があるのを受け取った！のフラグ落とす
			}
			other_flg &= ~0x0100;
			// Resets the normal-attack state through nor_atk_flg_reset once per action.
			nor_atk_flg_reset();

			dam_req_idx_max = 0; // ダメージを受けたキャラを０人に戻す
		}
		ply_stat_draw_flg = 1; // プレイヤーステータス再描画
	}

	/// <summary>
	/// Clears the bits through btl_stat_flg_set mode 1, then zeroes the counters and stat bonuses
	/// tied to any matching bit. Each paired mask such as 0x11 matches either of its bits, so flg
	/// 0x2000 resets only counter 4.
	/// </summary>
	private void btl_statu_reset( int idx, int flg ) // BTL_STAT_FLG_SET の解除用
	{
		btl_stat_flg_set( idx, flg, 1 );
		if((flg&0x200) != 0) stat_counter_set( idx, 0, 0, 0 );
		if((flg&0x400) != 0) stat_counter_set( idx, 1, 0, 0 );
		if((flg&0x1000) != 0) stat_counter_set( idx, 5, 0, 0 );
		if((flg&0x2000) != 0) stat_counter_set( idx, 4, 0, 0 );
		if((flg&0x11) != 0) btl_chr_add_agl[idx] = 0;
		if((flg&0x22) != 0) btl_chr_add_str[idx] = 0;
		if((flg&0x44) != 0) btl_chr_add_def[idx] = 0;
		if((flg&0x88) != 0) { btl_chr_add_mnd[idx] = 0; btl_chr_add_mdef[idx] = 0; }
	}
	
	/// <summary>
	/// Has two outcomes. A living target that qualifies counters the actor and returns. A dead or
	/// 0x20000-flagged target may let the actor make a follow-up attack.
	/// </summary>
	private void btl_tuigeki_chk( int idx )
	{
		int target;
		int i;
		
		if( btl_chr_hp[idx] > 0 ) // まだ生きていたら
		{
			// The accessory term sets a threshold of 40 per unit of the ace_soubi_chk result: 0
			// gives 0 and 1 gives 40.
			if( (btl_chr_flg[idx]&0x800) != 0 || (btl_chr_stat[idx]&0x100) != 0 || btl_rnd < 40*ace_soubi_chk( idx, 162 ) ) // 防御中の場合若しくは踏ん張る場合
			{
				// other_flg bit 8 is set below when a counter starts, so a counter cannot start
				// another until bit 8 is cleared again.
				if( (btl_chr_flg[idx]&0x100000) == 0 && (other_flg&8) == 0 )
				{
					if( (btl_chr_stat[idx]&(0x400|0x800)) == 0 )
					{
						// Characters still marked with bit 2 are sent back to place before the
						// counter takes over.
						for( i = 0; i < btl_chr_max; i++ )
						{
							if( (btl_chr_flg[i]&2) != 0 )
							{
								if( sys_save[9] == 1 )
								{
									if( btl_chr_move_x[i] != 0 || btl_chr_move_y[i] != 0 )
									{
										btl_chr_move_y[i] -= (short)(btl_chr_down_y[i]-btl_chr_cen_y[i]);
										chr_move_req( i, 0, 0, i+1, 4, 2, 0 );
										btl_chr_flg2[i] |= 0x00800000; // 元の位置に戻っている
									}
								}
								else
								{
									btl_chr_move_x[i] = 0;
									btl_chr_move_y[i] = 0;
								}
								btl_chr_flg[i] &= ~2;
							}
						}
						skl_combo_num = skl_combo_draw_num = skl_combo_draw_num_sub = 0;
						// Phase 4 makes btl_act_end skip its end-of-action cleanup.
						btl_pha = 4;
						other_flg |= 0x8;
						// Attack_Target is saved here so a later follow-up can aim at it.
						keep_Target = Attack_Target;
						btl_com_dat = 1;
						moji_time = 6;
						
						// The roles are reversed: the struck character attacks the original actor,
						// and the hit and critical results are stored under the actor's index.
						atk_hit_chk( idx, btl_act_que_tbl[0], 1 );
						nor_atk_hit_flg[btl_act_que_tbl[0]] = attack_hit_flg;
						nor_atk_cri_flg[btl_act_que_tbl[0]] = false;
						if( (other_flg&0x0100) != 0 ) nor_atk_cri_flg[btl_act_que_tbl[0]] = true;
						
						keep_atk_wait = keep_snd_wait = 0;
						btlaniTime = startbtlaniTime = 5;
						if( btl_auto_flg ) btlaniTime = 4;

						// A player counter marks the counterer with bit 2 and draws its effect
						// only when sys_save[9] is 1; the enemy branch skips that setting check.
						if( idx < btl_ply_max )
						{
							btl_chr_flg[idx] |= 2;

							btl_effect = 0x0d; atk_hit_draw_flg = true;
							skl_combo_num = skl_combo_draw_num = skl_combo_draw_num_sub = 0;
							if( attack_hit_flg == true && btl_auto_flg == false && btl_auto_flg_chg_chk_flg == false && sys_save[9] == 1 ) battle_efe_idx = (short)btl_nor_atk_efe_set( idx, btl_act_que_tbl[0]+1 );
							btl_msg_log_set( ply_name_tbl[scr_hensu[262+idx]], "のカウンター！", 10 );
						}
						else
						{
							btl_effect = 0x14;
							btl_chr_flg[btl_act_que_tbl[0]] &= ~2; // これやらないと相手が死ぬまで永遠に殴り続ける
							
							btlemyTime = 4;
							if( btl_auto_flg ) btlemyTime = 2;
							if( attack_hit_flg == true && btl_auto_flg == false && btl_auto_flg_chg_chk_flg == false ) battle_efe_idx = (short)btl_nor_atk_efe_set( idx, btl_act_que_tbl[0]+1 );
							btl_msg_log_set( emy_name_get( idx ), "のカウンター!", 10 );
						}
						// Returning here skips the follow-up check below.
						return;
					}
				}
			}
		}
		
		if( btl_chr_hp[idx] <= 0 || (btl_chr_flg[idx]&0x20000) != 0 ) // 死亡したら
		{
			// Both other_flg bits 0x10 and 0x20 must be clear, and the roll must beat the rate,
			// e.g. a rate of 25 passes for rolls 0 to 24.
			if( (other_flg&0x30) == 0 && srnd()%100 < datk_rand_get( btl_act_que_tbl[0] ) ) // 追撃発動
			{
				if( ace_soubi_chk( btl_act_que_tbl[0], 165 ) != 0 ) item_kouka_msg_set( 165, 1 );

				target = living_chr_get( 1 ); // 生きている敵の数を取る
				// With no living enemy left, no follow-up is set up.
				if( target != 0 )
				{
						// 追撃を入れるため初期化（座標）
					for( i = 0; i < btl_chr_max; i++ )
					{
						if( (btl_chr_flg[i]&2) != 0 )
						{
							// Characters not yet back in place lose their offsets before the new
							// attack data is built.
							if( (btl_chr_flg2[i]&0x00800000) == 0 )
							{
								btl_chr_move_x[i] = 0;
								btl_chr_move_y[i] = 0;
							}
							btl_chr_flg2[i] &= ~0x00800000; // 元の位置に戻ったフラグを落とす
						}
						dam_keep_tbl[i] = 0;
						over_kill_num[i] = 0;
						renkei_atk_chr_idx[i] = 0; // 連携攻撃記録初期化
						btl_chr_flg2[i] &= ~0x00080000; // 他の位置があるのを受け取った！
					}
					keep_atk_wait = keep_snd_wait = 0;
					btl_attack_dat_set();
					// Bit 0x20 blocks a second follow-up, and clearing bit 8 lets a new counter
					// start.
					other_flg |= 0x20;
					other_flg &= ~8;
					atk_tuigeki_flg = false;
						
					// A target saved by an earlier counter takes priority and is then consumed.
					if( keep_Target != -1 ) idx = keep_Target;
					atk_btl_wait = 0;
					damage_wait = 0;
					keep_Target = -1;
					target = idx;
					
					// If the chosen target is down, fast_tag_set picks a new one on the same side;
					// selUse counts within the side, so enemies add btl_ply_max.
					if( btl_chr_hp[idx] <= 0 || (btl_chr_flg[idx]&0x20000) != 0 ) // 死亡してたら改めて死んでないキャラを探す
					{
						if( idx < btl_ply_max )
						{
							fast_tag_set( 0 );
							Attack_Target = (short)selUse;
						}
						else
						{
							fast_tag_set( 1 );
							Attack_Target = (short)(selUse+btl_ply_max);
						}
					}

					btl_chr_flg[btl_act_que_tbl[0]] |= 2; // 向きを戻す
					// The final target is passed through nor_atk_tag_set for the actor.
					Attack_Target = (short)nor_atk_tag_set( (short)btl_act_que_tbl[0], Attack_Target );
				}
			}
		}
	}

	/// <summary>
	/// Calls btl_target_set_sub with kabau set to true.
	/// </summary>
	private short btl_target_set( int idx )
	{
		return btl_target_set_sub( idx, true );
	}

	/// <summary>
	/// Returns the final target after any redirection, or -1 when the target is left open. The
	/// redirected index, not the requested one, is what gets stored.
	/// </summary>
	private short btl_target_set_sub( int idx, bool kabau )
	{
		int i, n;

		// Phases 6, 7 and 22 skip every redirection in this method.
		if(btl_pha != 7 && btl_pha != 6 && btl_pha != 22) { // 全体攻撃範囲攻撃アビリティ・物理 / 全体攻撃範囲攻撃アビリティ・魔法 / 全体攻撃範囲攻撃アビリティ・魔法（壁ダメージあり）をここで絞ると取られたフラグを処理する前に元に戻されて効果なしになるため除外
			// Returns before claiming a slot.
			if( (btl_com_dat == 9 || btl_com_dat == 2) && btl_act_que_tbl[0] >= btl_ply_max && (btl_chr_flg[idx]&65536) != 0 && btl_chr_hp[idx] > 0 && skill_data_tbl[skillIdxSta][3] != 0 ) return -1; // 対象が任意になっていたら設定しない

			if( (btl_com_dat == 9 || btl_com_dat == 2) && skill_data_tbl[skillIdxSta][8] == 166 ) { // 相手の任意選択アビリティ「スキルを乱す」ならばここで取られたフラグを崩すとフラグなしで効果が発動するため先に進める
			}
			else {
				// A player aiming at an enemy is sent to any player flagged 65536 whose
				// btl_chr_ayaturi_eidx equals that enemy; when several match, the last one wins.
				if(idx >= btl_ply_max && btl_act_que_tbl[0] < btl_ply_max) { // 敵を選ぼうとすると、
					for( i = 0; i < btl_ply_max; i++ ) {
						if((btl_chr_flg[i]&65536) != 0 && btl_chr_ayaturi_eidx[i] == idx) {// スキルを乱される
							idx = i;
						}
					}
				}
			}
		}

		// If all 336 slots are in use nothing is recorded, but idx is still returned.
		for( i = 0; i < 336; i++ ) // 空いている設定枠を探す
		{
			if( btl_tag_set_tbl[i] == -1 )
			{
				if( btl_pha != 7 && btl_pha != 6 && btl_pha != 22 ) // 大回転攻撃・物理/魔法,　奈落斬は入れ替え対象ではないので除外
				{
					// Protection applies only to players other than the actor, and only under
					// commands 9, 2 and 1.
					if( idx < btl_ply_max && idx != btl_act_que_tbl[0] )
					{
						if( btl_com_dat == 9 || btl_com_dat == 2 || btl_com_dat == 1 ) // 術を使おうとしている・魔法を使おうとしている・闘技を使おうとしている
						{
							n = idx;
							n = (short)btl_chr_kabau_get( n );
							if( n != -1 && idx != n )
							{
								kabau_set( idx, (short)n );
								idx = n;
							}
						}
					}
					// A reflected target turns back on the actor, and each reflection adds 5 to
					// reflect_cnt.
					if( idx != btl_act_que_tbl[0] && reflect_chk( (short)idx ) != 0 )
					{
						btl_ref_draw_time[idx] = 3; // 反射エフェクト描画
						idx = btl_act_que_tbl[0];
						reflect_cnt += 5;
					}
				}
				btl_tag_set_tbl[i] = (short)idx;
				// tag_set_idx_max stays one past the highest slot in use.
				if( tag_set_idx_max < i+1 ) tag_set_idx_max = (short)(i+1);
				// top_tag_idx keeps the target with the smallest (area-6)%3, e.g. area 9 (0) beats
				// area 7 (1). Ties keep the earlier target.
				if(top_tag_idx == -1 || (btl_chr_area[idx]-6)%3 < (btl_chr_area[top_tag_idx]-6)%3 ) top_tag_idx = (sbyte)idx;
				break;
			}
		}

		return (short)idx;
	}

	/// <summary>
	/// Empties all target slots, so the next btl_target_set calls start from slot 0.
	/// </summary>
	private void btl_target_reset()
	{
		reflect_cnt = 0;
		reflect_cnt_keep = 0;

		for( int i = 0; i < 336; i++ ) btl_tag_set_tbl[i] = -1;
		tag_set_idx_max = 0;
		top_tag_idx = -1;
	}

	/// <summary>
	/// Turns one chosen index into the full target list for the current command. min and max limit
	/// each scan to the side of idx.
	/// </summary>
	private void skl_target_set( int idx )
	{
		int i;
		int min = 0;
		int max = btl_ply_max;
		bool assist_flg = false;
		bool item_flg = false;
		bool item_heal_flg = false;

		// Commands 2 and 9 and items of type 24 use the skill range in
		// skill_data_tbl[skillIdxSta][3]. Other items count as heal items when get_item_heal
		// returns 11, or else as plain items.
		if( btl_com_dat == 2 || btl_com_dat == 9 || (btl_com_dat == 3 && item_dat_tbl[have_item_list[itemIdx]][2] == 24) ) assist_flg = true;
		if( btl_com_dat == 3 && item_dat_tbl[have_item_list[itemIdx]][2] != 24 )
		{
			if( get_item_heal( have_item_list[itemIdx], 0 ) == 11 ) item_heal_flg = true;
			else item_flg = true;
		}

		if( idx >= btl_ply_max ) // 対象が敵（プレイヤーが補助系を使う場合に有効）
		{
			min = btl_ply_max;
			max = btl_chr_max;
		}

		if( btl_com_dat == 1 && btl_act_que_tbl[0] < btl_ply_max )
		{
			if( chr_wep_chk( btl_act_que_tbl[0], 359 ) != 0 || chr_wep_chk( btl_act_que_tbl[0], 77 ) != 0 || chr_wep_chk( btl_act_que_tbl[0], 91 ) != 0 ) // 全体攻撃装備・全体攻撃・壁割装備
			{
				for( i = min; i < max; i++ ) { if( zen_tag_chk( (short)i ) != 0 ) btl_target_set( (short)i ); }
			}
			else if( chr_wep_chk( btl_act_que_tbl[0], 359 ) != 0 || chr_wep_chk( btl_act_que_tbl[0], 75 ) != 0 ) // 全体攻撃装備・列攻撃
			{
				for( i = min; i < max; i++ )
				{
					// A row takes every character at the same btl_chr_pos as idx, and size-4
					// characters count as being in every row.
					if( btl_chr_pos[idx] == btl_chr_pos[i] || btl_chr_size[i] == 4 ) { if( zen_tag_chk( (short)i ) != 0 ) btl_target_set( (short)i ); }
				}
			}
			else
			{
				if( idx >= btl_ply_max && ( chr_wep_chk( btl_act_que_tbl[0], 71 ) != 0 || chr_wep_chk( btl_act_que_tbl[0], 107 ) != 0 ) ) // クロワドグローリー・貫通
				{
					for( i = min; i < max; i++ )
					{
						// The lane is (area-6)%3. Area 7 gives lane 1, which takes lane 1 plus
						// size-3 characters in lane 2; lane 2 has no next lane.
						int lnAct = (btl_chr_area[idx]-6)%3;
						if( lnAct == (btl_chr_area[i]-6)%3 || ( lnAct != 2 && lnAct+1 == (btl_chr_area[i]-6)%3 && btl_chr_size[i] == 3 ) )
						{
							if( btl_chr_hp[i] > 0 ) btl_target_set( (short)i );
						}
					}
				}
				else
				{
					btl_target_set( (short)idx ); // 対象
				}
			}
		}
		else if( item_flg || ( assist_flg && ( skill_data_tbl[skillIdxSta][3] == 0 || skill_data_tbl[skillIdxSta][3] == 1 || skill_data_tbl[skillIdxSta][3] == 4 ) ) )
		{
			// Ranges 0, 1 and 4, and plain items, hit only idx.
			btl_target_set( (short)idx );
		}
		else
		{
			if( assist_flg && ( skill_data_tbl[skillIdxSta][3] == 13 || skill_data_tbl[skillIdxSta][3] == 14 ) ) // 全体選択・常に全体選択（敵も味方も）
			{
				// Covers both sides, limited only by zen_tag_chk.
				for( i = 0; i < btl_chr_max; i++ ) { if( zen_tag_chk( (short)i ) != 0 ) btl_target_set( (short)i ); }
			}
			else if( item_heal_flg || ( assist_flg && skill_data_tbl[skillIdxSta][3] >= 11 ) ) // 使用者戦闘不能可能選択の場合
			{
				// Revive skills (column 2 at 9 or more) are kept to the side of idx.
				if( assist_flg && skill_data_tbl[skillIdxSta][2] >= 9 ) // 蘇生系
				{
					if( idx < btl_ply_max ) // プレイヤーが使った場合敵を対象にしない※修正系
					{
						min = 0;
						max = btl_ply_max;
					}
					else
					{
						min = btl_ply_max;
						max = btl_chr_max;
					}
				}
				for( i = min; i < max; i++ ) { if( zen_tag_chk( (short)i ) != 0 ) btl_target_set( (short)i ); }
			}
			else if( assist_flg && ( skill_data_tbl[skillIdxSta][3] == 8 || skill_data_tbl[skillIdxSta][3] == 9 ) ) // 列選択
			{
				for( i = min; i < max; i++ )
				{
					if( btl_chr_pos[idx] == btl_chr_pos[i] || btl_chr_size[i] == 4 ) { if( zen_tag_chk( (short)i ) != 0 ) btl_target_set( (short)i ); }
				}
			}
			else if( assist_flg && skill_data_tbl[skillIdxSta][3] == 6 ) // 平列選択
			{
				// A player idx takes only that player; an enemy idx takes its lane, as in the
				// weapon case above.
				if( idx < btl_ply_max ) btl_target_set( (short)idx );
				else if( skill_data_tbl[skillIdxSta][3] == 6 ) //クロワブラックアウトも平列
				{
					for( i = min; i < max; i++ )
					{
						int lnAct = (btl_chr_area[idx]-6)%3;
						if( lnAct == (btl_chr_area[i]-6)%3 || ( lnAct != 2 && lnAct+1 == (btl_chr_area[i]-6)%3 && btl_chr_size[i] == 3 ) )
						{
							if( btl_chr_hp[i] > 0 ) btl_target_set( (short)i ); 
						}
					}
				}
			}
			else if( assist_flg && ( skill_data_tbl[skillIdxSta][3] == 3 || skill_data_tbl[skillIdxSta][3] == 5 ) ) // 前列選択・前選択
			{
				for( i = min; i < max; i++ )
				{
					// Position 0 is the front row and position 1 the back. The back-row scan
					// checks HP instead of zen_tag_chk.
					if( btl_chr_pos[i] == 0 || btl_chr_size[i] == 4 ) { if( zen_tag_chk( (short)i ) != 0 ) btl_target_set( (short)i ); }
				}
			}
			else if( assist_flg && skill_data_tbl[skillIdxSta][3] == 10 ) // 後列選択
			{
				for( i = min; i < max; i++ )
				{
					if( btl_chr_pos[i] == 1 || btl_chr_size[i] == 4 ) { if( btl_chr_hp[i] > 0 ) btl_target_set( (short)i ); }
				}
			}
		}
	}

	/// <summary>
	/// Mode 0 sets the bits and mode 1 clears them. Setting bits on an enemy also sets its icon
	/// timer, indexed from 0 for the first enemy, to 50.
	/// </summary>
	private void btl_stat_flg_set( int idx, int flg, int mode )
	{
		if( mode == 0 )
		{
			btl_chr_stat[idx] |= (short)flg;
			if( idx >= btl_ply_max )
			{
				stat_icon_draw_time[idx-btl_ply_max] = 50;
			}
		}
		else
		{
			btl_chr_stat[idx] &= (short)~flg;
		}
	}
	
	/// <summary>
	/// Counts entries up to the first zero among 30, and returns 30 when none is zero.
	/// </summary>
	private int now_get_skill_max( int idx )
	{
		int i;
		for( i = 0 ; i < 30; i++ ) if( btl_get_skill[idx][i] == 0 ) break;
		return i;
	}
	
	/// <summary>
	/// Modes 0 and 2 scan players and mode 1 scans enemies. A character counts as alive with HP
	/// above 0 and neither bit 0x20000 nor 0x80000 set.
	/// </summary>
	private int living_chr_get( int mode ) // 0:生きている味方、1:生きている敵、2:生きている味方(気絶していない人数)、
	{
		int i = 0;
		int max = btl_ply_max;
		int count = 0;
		
		if( mode == 1 )
		{
			i = btl_ply_max;
			max = btl_chr_max;
		}
		
		for( ; i < max; i++ )
		{
			if( btl_chr_hp[i] > 0 && (btl_chr_flg[i]&(0x000a0000)) == 0 ) // 生存している
			{
				if( mode != 2 || (btl_chr_stat[i]&1024) == 0 ) // 気絶して動けない
				{
					count++;
				}
			}
		}

		return count;
	}

	/// <summary>
	/// Wide counters use the sint_ helpers and small ones a single short; each is clamped at its
	/// cap. Any other idx only triggers set_hen_seiseki.
	/// </summary>
	private void Update_Counter( int idx, int data )
	{
		int profCounter = 0;
		const int coDgMax = 9999999;
		const int coGldMax = 999999;
		const int coBtlMax = 99999;

		switch(idx) {
			case 595:// 総ダメージ
				// Adds first, then clamps, so a value that goes past the cap is cut back to it.
				sint_add(ref scr_hensu, 595, data);
				profCounter = sint_get(scr_hensu, 595);
				if(profCounter >= coDgMax) {
					sint_set(ref scr_hensu, 595, coDgMax);
				}
				break;
			case 597:// 総獲得ゴールド
				sint_add(ref scr_hensu, 597, data);
				profCounter = sint_get(scr_hensu, 597);
				if(profCounter >= coGldMax) {
					sint_set(ref scr_hensu, 597, coGldMax);
				}
				break;
			case 599:// 総消費ゴールド
				sint_add(ref scr_hensu, 599, data);
				profCounter = sint_get(scr_hensu, 599);
				if(profCounter >= 99999) {
					sint_set(ref scr_hensu, 599, 99999);
				}
				break;
			case 465:// 討伐数
				sint_add(ref scr_hensu, 465, data);
				profCounter = sint_get(scr_hensu, 465);
				if(profCounter >= coBtlMax) {
					sint_set(ref scr_hensu, 465, coBtlMax);
				}
				break;
			case 467:// 戦闘回数
				scr_hensu[467] += (short)data;
				profCounter = scr_hensu[467];
				if(profCounter >= 9999) {
					scr_hensu[467] = 9999;
				}
				break;
			case 474:// 逃走数
				scr_hensu[474] += (short)data;
				if(scr_hensu[474] >= 9999) {
					scr_hensu[474] = 9999;
				}
				break;

			case 471:
				// Records a new maximum only when data is larger than the stored value.
				if(data > scr_hensu[471]) {
					scr_hensu[471] = (short)data;
					if(scr_hensu[471] >= 9999) {
						scr_hensu[471] = 9999;
					}
				}
				break;
			case 601: //最大ヒットダメージ
				if(data > 999999) data = 999999;
				profCounter = sint_get(scr_hensu, 601);
				if(data > profCounter) {
					sint_set(ref scr_hensu, 601, data);
				}
				break;
			case 472://最大の所持ゴールド
				if(data > coGldMax) data = coGldMax;
				if(data > sint_get(scr_hensu, 472)) {
					sint_set(ref scr_hensu, 472, data);
				}
				break;
			case 603:
				// 獲得済職業レベルマスター数
				int profTotal = 0;
				int chkPoint = 0;
				for(int lp1 = 0;lp1 < 19;lp1++) {
					// Each of the 19 pairs builds a 32-bit word from an odd index (high half) and
					// an even index (low half), with 0xFFFF masks that drop sign extension. Its
					// set bits are counted, e.g. low 0x0005 and high 0 add 2.
					chkPoint = (int)((scr_hensu[506 + (lp1*2) + 1] << 16) & 0xFFFF0000) | (scr_hensu[506 + (lp1*2)] & 0xFFFF);
					for(int lp2 = 0;lp2 < 32;lp2++) {
						if((chkPoint & (1 << lp2)) != 0) {
							profTotal++;
						}
					}
					profCounter += get_map_item_num(lp1, 4);
				}
				scr_hensu[603] = (short)profTotal;

				break;
			case 495:// 最高討伐ペース
				sint_add(ref scr_hensu, 495, data);
				profCounter = sint_get(scr_hensu, 495);
				if(profCounter >= coBtlMax) {
					sint_set(ref scr_hensu, 495, coBtlMax);
				}
				break;
			case 631:// 最高連続逃走数
				if(data > scr_hensu[631]) { 
					scr_hensu[631] = (short)data;
					if(scr_hensu[631] >= 9999) {
						scr_hensu[631] = 9999;
					}
				}
				break;
		} // end of switch

		set_hen_seiseki( idx );  // 戦績画面を再表示する（再描画は次の描画サイクル）
	}

	/// <summary>
	/// Sets the flag and marks a hit. When table slot 0 is empty, it also zeroes btlaniTime and
	/// sets phase 5.
	/// </summary>
	private void btl_chr_flg_set( int idx, int flg )//ダメージ処理用
	{
		btl_chr_flg[idx] |= flg;
		attack_hit_flg = true;
		if( req_dam_tbl[0][0] == -1 )
		{
			btlaniTime = 0;
			btl_pha = 5;
		}
	}

	private void btl_chr_flg_set2( int idx, int flg ) //アニメ用
	{
		btl_chr_flg2[idx] |= flg;
		attack_hit_flg = true;
		if( req_dam_tbl[0][0] == -1 )
		{
			btlaniTime = 0;
			btl_pha = 5;
		}
	}

	/// <summary>
	/// Returns the index of the first eligible protector, or -1. kar is either 0 or 100, depending
	/// on whether the protector's target bits and mode fit.
	/// </summary>
	private int btl_chr_kabau_get( int idx ) // 起動条件を満たしていたら身代わり相手番号が返ってくる
	{
		int i;
		int ret = -1;

		if( btl_act_que_tbl[0] < btl_ply_max && ( btl_chr_flg[btl_act_que_tbl[0]] & 0x2000 ) == 0 ) // 行動するのが味方で0x2000状態じゃない場合は身代わり稼働なし
		{
			return ret;
		}

		for( i = 0 ; i < btl_ply_max ; i++ )
		{
			if( (btl_chr_flg[i]&0x00200000) != 0 && ( btl_chr_flg[i]&0x08000000 ) == 0) // 身代わりフラグが立っていて＆既に入ったやつじゃない
			{
				int kar = 0;
				if( ( kabau_chr_bit[i] & ( 1 << scr_hensu[262+idx] ) )!= 0 ) // 庇う対象に含まれている場合
				{
					// Mode bit 1 covers command 1, and bit 2 covers commands 9 and 2.
					if( ( kabau_mode[i] & 1 ) != 0 && btl_com_dat == 1 ||( kabau_mode[i] & 2 ) != 0 && ( btl_com_dat == 9 || btl_com_dat == 2 ) ) // 庇う場合は物理か(術/闘技)に限定
					{
						if( (btl_chr_flg[i] & ( 0x00010000|0x00400000 ) ) == 0 && btl_chr_vector[i] == 0 )
						{
							kar = 100;
						}
					}
				}

				if( srnd()%100 < kar && (btl_chr_stat[i] & 0xa400 ) == 0 && (btl_chr_flg[i] & 0x00080024 ) == 0 && btl_chr_hp[idx] > 0 && (btl_chr_flg2[idx] & 0x00100000) == 0 && btl_chr_hp[i] > 0 ) // かばわれる人と身代わり人が生きていて、かばわれる人が他にかばわれていない
				{
					ret = i;
					break;
				}
			}
		}
		return ret;
	}

	//target_idx=>かばわれる人,k_idx=>かばう人
	private void kabau_set( int target_idx, int k_idx )
	{
		// The protector's move offset takes it to 25 less in x than the protected character's down
		// position, at the same y.
		int target = pos_x_get( target_idx, btl_chr_down_x[target_idx] ) - 25;
		int targety = btl_chr_down_y[target_idx];//かばわれるキャラの下位置
		int kabaux = pos_x_get( k_idx, btl_chr_down_x[k_idx] );
		int kabauy = btl_chr_down_y[k_idx];
		btl_chr_move_x[k_idx] = (short)(target-kabaux);
		btl_chr_move_y[k_idx] = (short)(targety-kabauy);
		btl_chr_flg[k_idx] |= 0x08000000; // 身代わりに入った！
		btl_chr_flg2[target_idx] |= 0x00100000; // かばわれた状態にする
		btl_chr_kabau_idx[k_idx] = (byte)target_idx; // 守るキャラ番号を覚えておく
	}

	private void btl_emy_pos_chg_chk() // 敵列交替を行う判定
	{
		// Runs only when back_cnt is non-zero and forward_cnt is zero, and swaps the rows of every
		// enemy.
		if( back_cnt != 0 && forward_cnt == 0 )
		{
			for( int i = btl_ply_max ; i < btl_chr_max ; i++ )
			{
				area_data_del( i );
				// Area 10 becomes 7 with position 0, and area 7 becomes 10 with position 1.
				if( btl_chr_area[i] >= 9 )
				{
					btl_chr_pos[i] = 0;
					btl_chr_area[i] -= 3;
				}
				else
				{
					btl_chr_pos[i] = 1;
					btl_chr_area[i] += 3;
				}
				// The area record is removed before the change and registered again after it.
				area_emy_idx_set( btl_chr_area[i], i, btl_chr_size[i] );
				// Area 7 gives p 15 as its row in btl_chr_cen_pos_tbl.
				int p = btl_chr_area[i];
				if( btl_chr_size[i] == 1 )
				{
					p = p-6+14;
				}
				else if( btl_chr_size[i] == 2 )
				{
					p = p-6+14;
				}
				else if( btl_chr_size[i] == 3 )
				{
					p = p-6+14;
				}
				else if( btl_chr_size[i] == 4 )
				{
					p = p-6+14;
				}
				else if( btl_chr_size[i] == 5 )
				{
					p = p-6+14;
				}
				int save_pos_x = btl_chr_cen_x[i];
				int save_pos_y = btl_chr_cen_y[i];

				btl_chr_down_x[i] = btl_chr_cen_pos_tbl[p][0];
				// The foot y is the center y plus half the height, scaled by the percent from
				// emy_draw_rate_get.
				btl_chr_down_y[i] = (short)(btl_chr_cen_pos_tbl[p][1]+(btl_chr_height[i]>>1)*emy_draw_rate_get( i )/100);
				btl_chr_cen_x[i] = btl_chr_cen_pos_tbl[p][0];
				btl_chr_cen_y[i] = btl_chr_cen_pos_tbl[p][1];
				btl_chr_down_sav_x[i] = btl_chr_down_x[i];
				btl_chr_down_sav_y[i] = btl_chr_down_y[i];
				btl_chr_cen_sav_x[i] = btl_chr_cen_x[i];
				btl_chr_cen_sav_y[i] = btl_chr_cen_y[i];
				// The offset is old minus new, so the move animation starts from the old spot.
				btl_chr_move_x[i] = (short)(save_pos_x-btl_chr_cen_x[i]);
				btl_chr_move_y[i] = (short)(save_pos_y-btl_chr_cen_y[i]);
				chr_move_req( i, 0, 0, i+1, 5, 0, 0 );
				stat_icon_draw_time[i-btl_ply_max] = 0;
			}
			// Clearing back_cnt stops the swap from running again until back_cnt is set once more.
			forward_cnt = back_cnt;
			back_cnt = 0;
		}
	}
}

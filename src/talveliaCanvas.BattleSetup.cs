/*
 * Battle setup and per-frame battle drawing for the canvas, plus the scripted movement table and
 * world-map entry setup. btl_init zeroes every battle array and resets the counters btl_chr_max,
 * btl_ply_max and btl_emy_max. btl_chr_make then appends one combatant per call to the parallel
 * btl_chr_* arrays, claiming a monster image slot through btl_chr_img_set. btl_chr_pos_set then
 * sorts enemies into front and back rows from those counters, so the three only give consistent
 * results when called in that order. btl_chr_img_init empties the nine image slots that
 * btl_chr_img_set fills. MoveChr is a 12-entry table shared by the move_* methods and
 * view_scrl_ctrl, which drives the camera from entry 201 or 200.
 */
using UnityEngine;
using System;
using Java;

public partial class talveliaCanvas : MonoBehaviour
{
    //ワールドマップで使用する武器を描く
    private void draw_wep(int ptn, int x, int y, int roll)
    {
    }

    //レベルアップ時の武器画像を描く
    private static void draw_wep_chk(int ptn)
    {
        // Outside debug mode this returns at once, so nothing below runs in release builds.
        if (IApplication.DebugMode() == false)
            return;

        if (ptn >= 475 && ptn < 529)
        {
            // Patterns 475 to 528 are split into groups of 13: for ptn 490, (490-475)/13 = 1 and
            // (490-475)%13 = 2, so muki 2 selects case 2.
            int w_num = (ptn - 475) / 13;
            int muki = (ptn - 475) % 13;
            int num = 0;

            switch (muki)
            {
                case 1:
                        break;

                case 2:
                        break;

                case 3:
                        break;

            }
        }
    }

    //戦闘パレットを描く
    private void btl_cock_draw()
    {
        int i, x, y, ptn;
        int[] kou = { 20, 1, 0, 8, 5, 9 };

        // Each guard skips drawing: bit 0x800 of cptDrw set, a non-zero selBtl outside phase 2, a
        // combo playing, an enemy at the head of the action queue (index at or above btl_ply_max),
        // or flag bit 4 on the acting character.
        if ((cptDrw & 0x800) != 0)
            return;
        if (btl_pha != 2)
        {
            if (selBtl != 0)
                return;
        }
        if (bcombo_ply_flg)
            return;
        if (btl_act_que_tbl[0] >= btl_ply_max)
            return;
        if ((btl_chr_flg[btl_act_que_tbl[0]] & 4) != 0)
            return;

        // The head of btl_act_que_tbl is the acting player slot; scr_hensu[262 + slot] maps that
        // slot to the character id used for ply_name_tbl.
        i = btl_act_que_tbl[0];
        ptn = scr_hensu[262 + i];
        int max = 6;		// 命令最大数

        // Only phase 2 draws anything, so a call outside phase 2 that passes the guards returns
        // without output.
        if (btl_pha == 2)
        {
            int kumi_no = tougijyou_num_get(scr_hensu[18], scr_hensu[19]);

            for (i = 0; i < max; i++)
            {
                // Six icons laid out three per row: slot 4 lands at SCREEN_OFS_X + 242 + 168*1 =
                // +410 across and 92 + 157*1 = 249 down.
                x = SCREEN_OFS_X + 242 + 168 * (i % 3);
                y = 92 + 157 * (i / 3);
                icon_draw(kou[i], x, y, 2, 100);
                // The selected slot gets a second icon pass in mode 4 after reset_clip, drawn over
                // the normal one.
                if (i == selBtlBk)
                {
                    reset_clip();
                    icon_draw(kou[i], x, y, 4, 100);
                }

                // By && precedence the first test is slot 1 when the actor has any of status bits
                // 0x9000. Slot 5 is covered while btl_esc_flg is false, and slots 1 and 2 while
                // scr_flg[94] is set and the arena pairing is 13 or 10. Any match redraws the icon
                // with mode 0x1000.
                if (i == 1 && ((btl_chr_stat[btl_act_que_tbl[0]] & 0x9000) != 0) ||
                    (btl_esc_flg == false && i == 5) ||
                    ((i == 1 && scr_flg[94] != 0 && kumi_no == 13) || (i == 2 && scr_flg[94] != 0 && kumi_no == 10)))
                {
                    icon_draw(kou[i], x, y, 0x1000, 100);
                }
            }

            //コマンド名表示ウィンドウ
            window_draw(0, 412, SCREEN_WIDTH, 48, 64);
            // The label turns grey for slot 1 under status bits 0x9000 or slot 5 with btl_esc_flg
            // false; the scr_flg[94] cases above do not change the label colour.
            if ((selBtlBk == 1 && ((btl_chr_stat[btl_act_que_tbl[0]] & 0x9000) != 0)) ||
                (btl_esc_flg == false && selBtlBk == 5))
                setColor(0x808080);	//灰色
            else
                setColor(0xffffff);
            // The label is the acting character's name joined to the game_btl_str entry for the
            // highlighted command, centred at y 420.
            drawStringCenter(ply_name_tbl[ptn] + ":行動⇒" + game_btl_str[selBtlBk],
                SCREEN_CTR_X, 420);
        }
    }

    //戦闘時の文字列を表示
    private void btl_moji_disp()
    {
        int i = 0;
        int j = 0;

        // Once the result screen has started, neither the message log nor the timed message
        // advances.
        if (result_start_flg == false)
        {
            btl_msg_log_draw();
            btl_msg_log_ctrl();

            if (moji_time != 0)
            {
                setFont(font);
                if ((btl_moji_flg & 0x0200) != 0)		//スキル使用時の名前表示
                {
                    skill_target_name_draw();
                }

                // moji_time counts down one per call; when it reaches zero the message flags in
                // btl_moji_flg are cleared too, which ends the skill-name display above.
                moji_time--;
                if (moji_time <= 0)
                {
                    moji_time = 0;
                    btl_moji_flg = 0;
                }

                // In auto battle outside a conversation the countdown is cut to 4 after the
                // decrement: a message at 30 becomes 29, then 4, so it stays up for at most four
                // more calls.
                if (btl_auto_flg && kaiwa_flg == false && moji_time > 4)
                {
                    moji_time = 4;
                }
            }
        }

    }

    //戦闘変数の初期化
    private void btl_init()
    {
        int i, j;

        // Ten combatant slots, players first and enemies after, match the arrays btl_chr_make
        // fills; every slot is marked empty with pattern -1.
        for (i = 0; i < 10; i++)
        {
            btl_chr_ptn[i] = -1;
            btl_chr_hp_max[i] = 0;
            btl_chr_hp[i] = 0;
            btl_chr_hp_write[i] = 0;
            btl_chr_sp[i] = 0;
            btl_chr_sp_max[i] = 0;
            btl_chr_sp_write[i] = 0;
            btl_chr_str[i] = 0;
            btl_chr_str2[i] = 0;
            btl_chr_atk2[i] = 0;
            btl_chr_def[i] = 0;
            btl_chr_def2[i] = 0;
            btl_chr_agl[i] = 0;
            btl_chr_agl2[i] = 0;
            btl_chr_mnd[i] = 0;
            btl_chr_str_keep[i] = 0;
            btl_chr_def_keep[i] = 0;
            btl_chr_mnd_keep[i] = 0;
            btl_chr_mdef_keep[i] = 0;
            btl_chr_agl_keep[i] = 0;
            btl_chr_stat[i] = 0;
            btl_chr_size[i] = 0;
            btl_chr_area[i] = 0;
            btl_chr_pos[i] = 0;
            btl_chr_move_x[i] = 0;
            btl_chr_move_y[i] = 0;
            btl_chr_keep_move_x[i] = 0;
            btl_chr_keep_move_y[i] = 0;
            btl_chr_move_req_pos[i][0] = 0;
            btl_chr_move_req_pos[i][1] = 0;
            btl_chr_move_req_mode[i][0] = -1;
            btl_chr_move_req_mode[i][1] = 0;
            btl_chr_move_req_mode[i][2] = 0;
            btl_chr_move_req_mode[i][3] = 0;
            btl_chr_req_mov_dat[i][0] = -1;
            btl_chr_req_mov_dat[i][1] = 0;
            btl_chr_req_mov_dat[i][2] = 0;
            btl_chr_ptn_chg[i] = -1;
            btl_act_que_time_cnt[i] = 0;
            btl_act_que_tbl[i] = 0;
            btl_chr_turn[i] = 0;
            btl_ref_draw_time[i] = 0;
            btl_chr_vector[i] = 0;
            over_kill_num[i] = 0;
            renkei_atk_chr_idx[i] = 0;
            btl_chr_ptn_chg_req[i] = -1;
            edri_efe_buf_keep[i] = -1;

            // btl_chr_clear runs for every slot here, and btl_chr_make calls it again when the
            // slot is filled.
            btl_chr_clear(i);
            btl_chr_flg2[i] = 0;

            nor_atk_hit_flg[i] = false;
            nor_atk_cri_flg[i] = false;
            renkei_atk_hit_flg[i] = false;
            renkei_atk_clr_flg[i] = false;

            btl_chr_amov_time[i] = 0;
            btl_chr_act_two_cnt[i] = 0;
        }

        // keep_chr_narabi snapshots the four party slot-to-character entries scr_hensu[262..265],
        // truncated to bytes.
        for (i = 0; i < 4; i++)
        {
            keep_chr_narabi[i] = (byte)scr_hensu[262 + i];
            kabau_chr_bit[i] = 0;
            kabau_mode[i] = 0;
            eishou_efe_buf_keep[i] = -1;

            //レーゼインズ
            rerays_orb_cnt[i] = 0;
            rerays_orb2_cnt[i] = 0;
            rerays_orb2_flg[i] = 0;
        }

        for (i = 0; i < 4; i++)
        {
            for (j = 0; j < 4; j++)
            {
                lvup_cnt[j][i] = 0;
                lvup_ani[j][i] = 0;
                lvup_ani2[j][i] = 0;
            }
        }

        result_skill_flg = false;

        // Six enemy rows: skill entries start at -120 and weapon and area indices at -1, while
        // names are set to empty strings.
        for (i = 0; i < 6; i++)
        {
            btl_emy_skill[i][0] = -120;
            btl_emy_skill[i][1] = -120;
            btl_emy_skill[i][2] = -120;
            btl_emy_skill[i][3] = -120;
            btl_emy_skill[i][4] = -120;
            btl_mst_skl_tbl_no[i] = 0;
            btl_chr_death_turn[i] = 0;
            skill_fore_use_flg[i] = 0;
            dam_bar_write_flg[i] = false;
            dam_tenmetu_flg[i] = false;
            steal_end_chk[i][0] = false;
            steal_end_chk[i][1] = false;
            btl_mon_name[i] = string.Empty;
            btl_emy_pos_ofs[i][0] = 0;
            btl_emy_pos_ofs[i][1] = 0;
            stat_icon_draw_time[i] = 0;
            btl_emy_lv[i] = 0;
            btl_ewep_no[i] = -1;
            area_emy_idx_tbl[i] = -1;
        }

        for (i = 0; i < 26; i++)
        {
            for (j = 0; j < 6; j++)
            {
                btl_mon_ev_cnt[j][i] = 0;
                btl_mon_ev_chk[j][i] = false;
            }
        }

        for (i = 0; i < 8; i++)
        {
            btl_act_kago_tbl[i] = -1;
        }
        btl_act_kago_idx = keep_btl_act_kago_idx = -1;
        keep_kago_time = 0;
        kago_wait = 0;

        get_skill_tbl_clear();


        request_data_reset();


        // Column 19 of this table is read by btl_chr_make to choose a recoloured palette, so it
        // must be written after this reset and before enemies are made, or every enemy gets
        // palette 0.
        for (j = 0; j < 20; j++)
        {
            for (i = 0; i < 6; i++)
            {
                monster_dat_tbl[i][j] = 0;
            }
        }

        // Both 336-entry tables hold damage requests; -1 in the target and type columns marks an
        // unused entry.
        for (i = 0; i < 336; i++)		//ダメージ依頼で使用
        {
            btl_tag_set_tbl[i] = -1;
        }

        for (i = 0; i < 336; i++)
        {
            req_dam_tbl[i][0] = -1;
            req_dam_tbl_num[i] = 0;
            req_dam_tbl[i][2] = 0;
            req_dam_tbl[i][3] = -1;
            req_dam_tbl[i][6] = -1;
            req_dam_tbl[i][4] = 0;
            req_dam_tbl[i][5] = 0;
            req_dam_tbl[i][7] = 0;

            for (j = 0; j < 6; j++)
            {
                btl_dam_moji[i][j][0] = -1;
                btl_dam_moji[i][j][1] = -1;
                btl_dam_moji[i][j][2] = 0;
            }
        }

        ev_req_dam_tbl[0] = -1;
        ev_req_dam_tbl[1] = 0;
        ev_req_dam_tbl[2] = 0;
        ev_req_dam_tbl[3] = -1;
        ev_req_dam_tbl[4] = 0;
        ev_req_dam_tbl_num = 0;

        ran_move_tag_tbl_idx = -1;
        ran_move_mode = 0;

        for (i = 0; i < 7; i++)
        {
            ran_move_tag_pos[i][0] = -1;
            ran_move_tag_pos[i][1] = -1;
            ran_move_wait[i] = 0;
        }

        btl_msg_log_clear();
        dam_sound_reset();
        efe_all_reset(0, 0);
        req_sound[0] = -1;
        req_sound[1] = 0;
        kyuusyuu_para_tbl[0] = 0;
        kyuusyuu_para_tbl[1] = 0;
        kyuusyuu_para_tbl[2] = 0;
        kyuusyuu_para_tbl[3] = 0;
        atk_btl_dat_keep[0][0] = -1;
        atk_btl_dat_keep[1][0] = -1;
        // Zeroing these counters makes the next btl_chr_make call write slot 0, since the slot
        // number is taken from btl_chr_max.
        btl_ply_max = 0;
        btl_emy_max = 0;
        btl_chr_max = 0;
        btl_mst_max = 0;
        btl_chr_death = 0;
        btl_ply_death = 0;
        btlemyTime = 0;
        btlaniTime = 0;
        btldeathTime = 0;
        btl_moji_flg = 0;
        btl_act_stn_time = 1;
        btl_damage_point = 0;
        // forward_cnt and back_cnt are accumulated by btl_chr_pos_set without being reset there,
        // so they depend on this zeroing.
        forward_cnt = 0;
        back_cnt = 0;
        other_flg = 0;
        Attack_Target = 0;
        get_item_cnt = 0;
        efe_draw_flg = 0;
        battle_efe_idx = -1;
        moji_time = 0;
        dam_ani_time = 0;
        loop_exp_point = 0;
        rare_percentage_up = 0;
        alpha_mode = 0;
        btl_move_wait = 0;
        dam_draw_position = 0;
        reflect_cnt = 0;
        reflect_cnt_keep = 0;
        btl_get_exp = 0;
        btl_get_gold = 0;
        btl_get_skill_point = 0;
        btl_get_jyukuren_point = 0;
        btl_get_skill_point_bonus = 0;
        btl_get_gold_bonus = 0;
        btl_get_exp_bonus = 0;
        keep_get_sp = 0;
        skl_combo_num = 0;
        skl_combo_draw_num = 0;
        skl_combo_draw_num_sub = 0;
        double_atk_death_time = -1;
        result_wait = 0;
        get_item_wait = 0;
        use_zoku_max = 0;
        btl_scr_ofs_x = 0;
        btl_scr_ofs_x2 = 0;
        btl_scr_ofs_spd = 0;

        // The zero written above is replaced here, so the battle scroll starts at -80 with speed
        // 15.
        btl_scr_ofs_x = -80;
        btl_scr_ofs_spd = 15;

        btl_scr_ofs_x_sub = 0;
        stan_efe_idx = -1;
        skl_combo_draw_num_max = 0;
        result_phase = 0;
        ret_btl_pha_idx = 0;
        get_gold_late = 1;
        get_exp_late = 1;
        snd_set_idx_max = 0;
        tag_set_idx_max = 0;
        dam_req_idx_max = 0;
        btl_com_dat = 0;
        ply_stat_draw_flg = 1;		//キャラステータス描画中...
        btl_keep_sp = 0;
        end_efe_time = 0;
        keep_act_chr_idx = 0;
        kago_del_time = 0;
        kago_katayori_flg = 0;
        kago_katayori_time = 0;
        pt_mov_idx = 0;
        coating_type = coating_skl_idx = -1;
        accele_wait = 0;
        act_wait = 0;

        win_ret_ani_flg = false;

        btl_exp_up_flg = btl_gold_up_flg = false;
        btl_skl_exp_up_flg = btl_skl_gold_up_flg = false;

        kakure_end_flg = false;
        btl_menu_flg = false;
        btl_esc_flg = false;
        btl_end_flg = false;
        back_draw = false;
        ncall_flg = false;
        back_shake = false;
        attack_hit_flg = false;
        draw_dam_num_chk = false;
        // battle_flg is the one flag in this block set to true; all the others begin the battle
        // false or zero.
        battle_flg = true;
        btl_auto_flg = false;
        battle_end_flg = false;
        chr_move_flg = false;
        flash_req_flg = false;
        btl_ranaway_flg = false;
        btl_auto_flg_chg_chk_flg = false;
        kaiwa_flg = false;
        btl_img_chg_timer = 0;
        sensei_flg = fuiuchi_flg = false;
        kakuri_chk_flg = false;
        act_chr_flg = false;
        zako_boss_flg = false;
        btl_result_flg = false;
        res_bonus_end_flg = false;
        btl_skl_msg_flg = false;
        bcombo_ply_flg = false;
        auto_kinshi_flg = false;
        hoshoku_flg = false;
        repeat_flg = false;
        repeat_end_flg = false;
        zenmetu_flg = false;
        c00_death_flg = false;
        btl_hinsi_kabau_flg = false;
        action_two_flg = false;
        red_msg_flg = false;
        chr_def_flg = 0;
    }

    //戦闘参加キャラを作る
    private void btl_chr_make(int chr_flg, int hpmax, int hp, int spmax, int sp, int str, int str2, int def,
        int vit, int mnd, int mdef, int agl, int img, int ptn, int stat, int size, int area)
    {
        int i, tmp;
        // Each call fills the next free slot and raises btl_chr_max at the end. Players counted in
        // btl_ply_max must therefore be added before enemies for the enemy row chr_no -
        // btl_ply_max to start at 0: with three players, the first enemy is slot 3, row 0.
        int chr_no = btl_chr_max;

        if (chr_flg == 0)
        {
            btl_ply_max++;
        }
        else
        {
            btl_emy_max++;
        }
        // Stats are raised to at least 1 and capped at 32000 so they fit the short casts below.
        // def is raised only when exactly zero.
        if (agl <= 0) agl = 1;
        if (str <= 0) str = 1;
        if (def == 0) def = 1;
        if (vit <= 0) vit = 1;
        if (mnd <= 0) mnd = 1;
        if (mdef <= 0) mdef = 1;

        if (agl > 32000) agl = 32000;
        if (str > 32000) str = 32000;
        if (def > 32000) def = 32000;
        if (vit > 32000) vit = 32000;
        if (mnd > 32000) mnd = 32000;
        if (mdef > 32000) mdef = 32000;

        btl_chr_ptn[chr_no] = ptn;
        btl_chr_hp_max[chr_no] = hpmax;
        btl_chr_hp[chr_no] = hp;
        btl_chr_hp_write[chr_no] = hp;
        btl_chr_sp_max[chr_no] = spmax;
        btl_chr_sp[chr_no] = sp;
        btl_chr_sp_write[chr_no] = sp;
        btl_chr_str[chr_no] = (short)str;
        btl_chr_str2[chr_no] = (short)str2;
        btl_chr_def[chr_no] = (short)def;
        btl_chr_vit[chr_no] = (short)vit;
        btl_chr_mnd[chr_no] = (short)mnd;
        btl_chr_mdef[chr_no] = (short)mdef;
        btl_chr_agl[chr_no] = (short)agl;
        // The _keep arrays hold the clamped starting values alongside the live stats.
        btl_chr_str_keep[chr_no] = btl_chr_str[chr_no];
        btl_chr_def_keep[chr_no] = btl_chr_def[chr_no];
        btl_chr_mnd_keep[chr_no] = btl_chr_mnd[chr_no];
        btl_chr_mdef_keep[chr_no] = btl_chr_mdef[chr_no];
        btl_chr_agl_keep[chr_no] = btl_chr_agl[chr_no];
        btl_chr_size[chr_no] = (short)size;
        btl_chr_area[chr_no] = (short)area;

        gp_clear(chr_no);
        bd_1gp_hp[chr_no] = hpmax;
        btl_chr_clear(chr_no);
        btl_chr_stat[chr_no] = (short)stat;

        if (chr_flg == 0)	//プレイヤー
        {
            // For a paralysed or weakened player, the counter slot set up by stat_counter_set is
            // then loaded with a per-character value from scr_hensu (base 421 or 445 plus the
            // character id), cut to a byte.
            if ((btl_chr_stat[chr_no] & 0x200) != 0)   //麻痺
            {
                stat_counter_set(chr_no, 0, 2, 4);	//麻痺判定
                btl_chr_stat_counter[chr_no][0] = (byte)scr_hensu[421 + scr_hensu[262 + chr_no]];
            }
            if ((btl_chr_stat[chr_no] & 0x400) != 0) //衰弱
            {
                stat_counter_set(chr_no, 1, 2, 4);	//衰弱判定
                btl_chr_stat_counter[chr_no][1] = (byte)scr_hensu[445 + scr_hensu[262 + chr_no]];
            }

            //コーティングフラグを残す
            if ((btl_chr_stat[chr_no] & 0x4000) != 0)
            {
                // Status bit 0x4000 is carried into bit 4 of btl_chr_flg2.
                btl_chr_flg2[chr_no] |= 4;
            }
        }

        // Only the low 8 bits of img pick the monster bitmap; a negative img stores -1 here and is
        // kept as the image index below.
        btl_chr_img_no[chr_no] = (short)((img < 0) ? -1 : (img & 0xff));	//モンスターのBMP画像

        if (img < 0)
        {
            btl_chr_img_idx[chr_no] = (short)img;
        }
        else
        {
            if (ncall_flg == false)
            {
                // With btl_esc_flg set, flg2 bit 0x400000 picks variant 1 and bit 0x1000000
                // variant 2. Otherwise bits 2, 4 and 8 of column 19 in this enemy's
                // monster_dat_tbl row pick palettes 1 to 3, checked in that order.
                if (btl_esc_flg && (btl_chr_flg2[chr_no] & 0x00400000) != 0)
                {
                    btl_chr_img_idx[chr_no] = btl_chr_img_set(img, 1, chr_no);	//模様替え画像用セット
                }
                else if (btl_esc_flg && (btl_chr_flg2[chr_no] & 0x01000000) != 0)
                {
                    btl_chr_img_idx[chr_no] = btl_chr_img_set(img, 2, chr_no);	//模様替え画像用セット
                }
                else
                {
                    int pal_flg = 0;
                    if ((monster_dat_tbl[chr_no - btl_ply_max][19] & 2) != 0)
                        pal_flg = 1;	//鏡
                    else if ((monster_dat_tbl[chr_no - btl_ply_max][19] & 4) != 0)
                        pal_flg = 2;	//邪眼
                    else if ((monster_dat_tbl[chr_no - btl_ply_max][19] & 8) != 0)
                        pal_flg = 3;	//妖精の涙

                    btl_chr_img_idx[chr_no] = btl_chr_img_set(img, pal_flg, chr_no);
                }
            }
            else	//召喚中
            {
                // While ncall_flg is set, the new combatant reuses the image index of the
                // character at the head of the action queue and loads no image.
                btl_chr_img_idx[chr_no] = btl_chr_img_idx[btl_act_que_tbl[0]];
            }

            // btl_chr_img_set returns 21 + slot, so this maps image 23 (slot 2) to pattern 413,
            // the record that btl_chr_img_set fills.
            btl_chr_ptn[chr_no] = 411 + (btl_chr_img_idx[chr_no] - 21);
        }

        // A loaded image takes its size from the texture table; otherwise width and height come
        // from entries 2 and 3 of the pattern's four-entry record in all_ptn.
        if (btl_chr_img_idx[chr_no] >= 0)
        {
            btl_chr_width[chr_no] = _tex_size[all_idx[btl_chr_ptn[chr_no]]][0];
            btl_chr_height[chr_no] = _tex_size[all_idx[btl_chr_ptn[chr_no]]][1];
        }
        else
        {
            btl_chr_width[chr_no] = (short)(all_ptn[btl_chr_ptn[chr_no] * 4 + 2] & 0xffff);
            btl_chr_height[chr_no] = (short)(all_ptn[btl_chr_ptn[chr_no] * 4 + 3] & 0xffff);
        }

        // tmp keeps the original area for the position lookup; the stored area becomes 6 for both
        // 12 (12-6) and 13 or above.
        tmp = area;
        if (area >= 13)
        {
            btl_chr_area[chr_no] = 6;
        }
        else if (area >= 12)
        {
            btl_chr_area[chr_no] -= 6;
        }

        // Enemies of sizes 1 to 4, and size 5 outside area 13, move 8 rows on in
        // btl_chr_cen_pos_tbl; size 6 moves 15. Area 10 at size 2 reads row 18, while size 0 keeps
        // its area row.
        if (chr_flg != 0)
        {
            if (btl_chr_size[chr_no] == 1)
            {
                tmp -= 6;
                tmp += 14;
            }
            else if (btl_chr_size[chr_no] == 2)
            {
                tmp -= 6;
                tmp += 14;
            }
            else if (btl_chr_size[chr_no] == 3)
            {
                tmp -= 6;
                tmp += 14;
            }
            else if (btl_chr_size[chr_no] == 4)
            {
                tmp -= 6;
                tmp += 14;
            }
            else if (btl_chr_size[chr_no] == 5)
            {
                if (area != 13)
                {
                    tmp -= 6;
                    tmp += 14;
                }
            }
            else if (btl_chr_size[chr_no] == 6)
            {
                tmp -= 6;
                tmp += 21;
            }
        }

        if (chr_flg == 0)	//プレイヤー
        {
            // A one-member party always stands at row 1 of the position table, whatever its area.
            if (chr_flg == 0 && player_max == 1)
                tmp = 1;

            btl_chr_down_x[chr_no] = btl_chr_cen_pos_tbl[tmp][0];
            btl_chr_down_y[chr_no] = btl_chr_cen_pos_tbl[tmp][1];
            btl_chr_cen_x[chr_no] = btl_chr_cen_pos_tbl[tmp][0];
            // For players the table y is the foot line, and the centre is half the sprite height
            // above it: a 96-pixel sprite at y 300 is centred at 252.
            btl_chr_cen_y[chr_no] = (short)(btl_chr_cen_pos_tbl[tmp][1] - (btl_chr_height[chr_no] >> 1));
        }
        else			//エネミー
        {
            btl_chr_down_x[chr_no] = btl_chr_cen_pos_tbl[tmp][0];
            // For enemies the table y is the centre, and the half height is scaled by a percentage
            // before dividing. At height 120 and rate 80, 60*80/100 = 48 gives a foot 48 below and
            // a top 48 above.
            btl_chr_down_y[chr_no] = (short)(btl_chr_cen_pos_tbl[tmp][1] + (btl_chr_height[chr_no] >> 1) * emy_draw_rate_get(chr_no) / 100);
            btl_chr_top_y[chr_no] = (short)(btl_chr_cen_pos_tbl[tmp][1] - (btl_chr_height[chr_no] >> 1) * emy_draw_rate_get(chr_no) / 100);

            //優先する項目が設定されているか?
            int yOfs = get_mon_pt_top_get(chr_no);
            // A non-zero offset limits the top to at most down_y + yOfs, so a sprite whose top
            // would sit below that line is raised to it.
            if (yOfs != 0)
            {
                //標準よりも下か?
                if (btl_chr_top_y[chr_no] > btl_chr_down_y[chr_no] + yOfs)
                {
                    //位置をずらす
                    btl_chr_top_y[chr_no] = (short)(btl_chr_down_y[chr_no] + yOfs);
                }
            }

            btl_chr_cen_x[chr_no] = btl_chr_cen_pos_tbl[tmp][0];
            btl_chr_cen_y[chr_no] = btl_chr_cen_pos_tbl[tmp][1];

            //脱げ癖のある装備を付けていたらモンスター側の描画位置をずらす
            if((btl_chr_flg2[chr_no] & 0x00400000) != 0 && btl_esc_flg)
            {
                if(btl_chr_area[chr_no] >= 9 && btl_chr_size[chr_no] != 4)
                {
                    btl_chr_down_x[chr_no] -= (short)((btl_chr_width[chr_no] >> 3) + 3);
                    btl_chr_cen_x[chr_no] -= (short)((btl_chr_width[chr_no] >> 3) + 3);
                }
                //小さいモンスター
                else
                {
                    btl_chr_down_x[chr_no] += 10;
                    btl_chr_cen_x[chr_no] += 10;
                }
            }
        }

        // The _sav copies keep the starting foot and centre positions beside the live ones.
        btl_chr_down_sav_x[chr_no] = btl_chr_down_x[chr_no];
        btl_chr_down_sav_y[chr_no] = btl_chr_down_y[chr_no];
        btl_chr_cen_sav_x[chr_no] = btl_chr_cen_x[chr_no];
        btl_chr_cen_sav_y[chr_no] = btl_chr_cen_y[chr_no];
        btl_chr_max++;
    }

    //バトル: 座標をセットする
    private void btl_chr_pos_set()
    {
        int i;

        /* 後列かどうか計算する */
        for (i = 0; i < btl_emy_max; i++)
        {
            // Enemies in areas 9 to 12 count as back row, and so does an empty slot with a
            // negative pattern; every other enemy counts as front.
            if (btl_chr_ptn[i + btl_ply_max] >= 0)
            {
                if ((btl_chr_area[i + btl_ply_max] >= 9) && (btl_chr_area[i + btl_ply_max] < 13))
                {
                    back_cnt++;
                }
                else
                {
                    forward_cnt++;
                }
            }
            else
            {
                back_cnt++;
            }
        }

        // Players default to row 1; a per-character value of 0 or 1 at scr_hensu[479 + character
        // id] overrides it, and any other value leaves 1.
        for (i = 0; i < btl_ply_max; i++)
        {
            btl_chr_pos[i] = 1;
            if (scr_hensu[479 + scr_hensu[262 + i]] == 0)           //塔突破の戦闘における配置位置指定
            {
                btl_chr_pos[i] = 0;
            }
            else if (scr_hensu[479 + scr_hensu[262 + i]] == 1)
            {
                btl_chr_pos[i] = 1;
            }
        }
        for (i = 0; i < btl_emy_max; i++)
        {
            if (btl_chr_ptn[i + btl_ply_max] >= 0)
            {
                btl_chr_pos[i + btl_ply_max] = 1;
                // An enemy outside areas 9 to 12 goes to row 0. A back-area enemy also goes to row
                // 0 when no enemy is in front, so a lone back line is moved forward.
                if (btl_chr_area[i + btl_ply_max] < 9 || btl_chr_area[i + btl_ply_max] >= 13)
                {
                    btl_chr_pos[i + btl_ply_max] = 0;
                }
                else if (forward_cnt == 0)
                {
                    btl_chr_pos[i + btl_ply_max] = 0;
                }
            }
        }
    }

    //戦闘の画像を初期化する
    private void btl_chr_img_init()
    {
        // Images 21 to 29 are the nine monster slots btl_chr_img_set loads; clearing mst_img_tbl
        // to -1 lets its free-slot search see all nine as empty.
        image_delete(19);
        image_delete(20);
        image_delete(31);
        image_delete(33);
        image_delete(34);
        image_delete(36);


        for (int i = 0; i < 9; i++)
        {
            image_delete(21 + i);
        }

        for (int i = 0; i < 9; i++)
        {
            mst_img_tbl[i] = -1;
            mst_pal_flg[i] = 0;
        }
        System.GC.Collect();		//不要なメモリを削除する

        sleep(-1);
    }


    private short btl_chr_img_set(int img_no, int pal_flg, int idx)
    {
        // idx ... キャラクター番号
        // pal_flg ... 付け替える色の効果の番号
        //	  0 なし
        // 	  1 鏡
        //	  2 邪眼
        //  　3 妖精の涙

        int i, chr_no = 0, k;
        int col_cnt, img_max;
        int[] rgb = new int[3];  // 色の値

        short result = -1;
        short[] dummy = new short[4];

        // img_no ... モンスター番号 + おまけ
        chr_no = img_no & 0xff;  // モンスター番号

        // Non-monster numbers skip slot allocation and always get image 19.
        if (img_no < 0)  // モンスターでないならば
        {
            result = 19;
            return result;
        }

        img_max = 9;
        // Only plain palette requests can share a slot. For pal_flg 0 a slot holding the same
        // img_no is reused, and the +9 term is then always 0, so the result is 21 + slot.
        for (i = 0; i < img_max; i++)  // 重複を調べる
        {
            if ((mst_img_tbl[i] == img_no) && (pal_flg == 0))  // 重複していますか?
                break;
        }

        if (i < 9)  // 重複しているならば
        {
            result = ((short)(0x15 + i + 9 * ((pal_flg == 0) ? 0 : 1)));  // モンスター画像の番号
            return result;
        }

        // 空きを数える
        for (i = 0; i < 9; i++)
        {
            if (mst_img_tbl[i] < 0)  // 空いているならば
                break;
        }

        if (i == 9)  // 空きがないならば
        {
            return result;  // 失敗
        }

        // ここからモンスター画像を加工して表示準備する
        col_cnt = 255;  // アルファブレンドの比率
        // Bits 8 to 15 of img_no, when non-zero, replace the default alpha of 255: 0x8005 draws
        // monster 5 at alpha 128.
        if ((((img_no >> 8) & 0xff) != 0) && (img_no >= 0))  // おまけに値があるならば
        {
            col_cnt = (((img_no >> 8) & 0xff));  // 透明度を付ける
        }

        mst_img_tbl[i] = (short)img_no;  //モンスター画像の番号 (付け替えない)
        mst_pal_flg[i] = (short)pal_flg;  // 付け替える色の番号

        chr_no = ((img_no < 0) ? -1 : ((img_no) & 0xff));  // モンスター番号

        if (pal_flg == 0)  // 通常
        {
            image_ptn_set2("set", 21 + i, dummy, 411 + i, (240 + chr_no), col_cnt);
        }
        else  // その他
        {
            bool rgb_are_zero = false;

            rgb[0] = 0;
            rgb[1] = 0;
            rgb[2] = 0;
            // Palette 1 passes red 150, palette 2 blue 150, and palette 3 passes zeros with the
            // rgb_are_zero flag set.
            if (pal_flg == 1)                  // 鏡
            {
                rgb[0] = 150;
            }
            else if (pal_flg == 2)             // 邪眼
            {
                rgb[2] = 150;
            }
            else                               //妖精の涙
            {
                rgb_are_zero = true;
            }

            // 付け替え画像を作った
            image_ptn_setRGB_sub("set", 21 + i, dummy, 411 + i, (240 + chr_no),
                                 rgb[0], rgb[1], rgb[2], rgb_are_zero);

            // OR-ing 0x600 into the stored number keeps a recoloured slot from matching a later
            // plain request for the same monster.
            mst_img_tbl[i] = (short)(img_no | 0x600);  // 付け替えた?
        }

        // Pattern record 411 + slot gets offsets 0,0 and the loaded image's width and height,
        // which btl_chr_make reads through the else branch of its size lookup.
        all_ptn[(411 + i) * 4] = 0;
        all_ptn[(411 + i) * 4 + 1] = 0;
        all_ptn[(411 + i) * 4 + 2] =
            (short)get_image_size(21 + i, 0);
        all_ptn[(411 + i) * 4 + 3] =
            (short)get_image_size(21 + i, 1);

        result = ((short)(0x15 + i));  //モンスター画像の番号

        return result;  // 成功
    }

    // キャラクター移動系の命令
    private static bool move_play_chk(int num)
    {
        // This only returns true during script wait state 3 or while mov_next_flg is set.
        if ((scr_msg_wait == 3) || mov_next_flg)
        {
            // By precedence this is true when no movement is active, or when num is 0 and
            // character 0 holds a MoveChr entry.
            if ((0 == move_act_flg) || (move_chr_chk(0) >= 0) && (num == 0))
            {
                return true;
            }
        }

        return false;
    }

    public bool move_char_chk(int num)
    {
        if ((scr_msg_wait == 3) || mov_next_flg)
        {
            // Unlike move_play_chk, this is true while any movement is active or while num itself
            // is in the table.
            if ((0 != move_act_flg) || (move_chr_chk(num) >= 0))
            {
                return true;
            }
        }

        return false;
    }

    private static void move_chr_init()
    {
        // All 12 entries are freed with -1, the same marker move_chr_make_idx_get looks for.
        for (int i = 0; i < 12; i++)
        {
            MoveChr[i] = -1;
            move_pos_idx[i] = 0;
            move_pos_cnt[i] = 0;
            move_lop_flg[i] = 0;
            move_wait_time[i] = 0;
        }

        move_act_flg = move_chr_cnt = 0;
        move_lop_chr = -1;
        move_aft_eve = -1;
        npc_eve_req = -1;
    }

    private static int move_chr_make_idx_get(int num)
    {
        // A character already in the table keeps its entry, so repeated requests return the same
        // index without raising move_chr_cnt.
        int i = move_chr_chk(num);

        if (i == -1)				//MoveChrの中にnumは居ないなら
        {
            // Numbers below 110 must have bit 1 of gchr_flg set to be moved; numbers of 110 and
            // up, such as the camera entries 200 and 201, skip this check.
            if (num < 110 && (gchr_flg[num] & 1) == 0)
            {
                //主人公以外は画面にいないと動かしてはダメ
                if (IApplication.DebugMode())
                    Log.debug("★★★ 居ないキャラを移動させようとしている(キャラ番号=" + num + ") ★★★");
                return -1;
            }

            for (i = 0; i < 12; i++)
            {
                if (MoveChr[i] == -1)	//番号-1だったら空いている
                {
                    MoveChr[i] = num;
                    move_chr_cnt++;
                    return i;
                }
            }
        }
        // When the search above finds no free entry, i ends at 12 and the result is -1.
        return (i < 12) ? i : -1;
    }

    private static int move_chr_chk(int num)
    {
        for (int i = 0; i < 12; i++)
        {
            if (MoveChr[i] == num)
                return i;
        }

        return -1;
    }

    private static void move_chr_kill(int num)
    {
        // move_chr_cnt is rebuilt from scratch during the scan, counting entries still in use
        // after num's entries are freed.
        move_chr_cnt = 0;

        for (int i = 0; i < 12; i++)
        {
            if (MoveChr[i] == num)
            {
                MoveChr[i] = -1;
                if (num < 110)
                {
                    if (num == 0)
                    {
                        if (worpWalk != 0)
                            worpWalk = 0;
                    }
                    // A pending after-move event for this character is handed to npc_eve_req when
                    // its movement ends.
                    if (move_aft_eve == num)
                    {
                        npc_eve_req = move_aft_eve;
                        move_aft_eve = -1;
                    }

                    // The speed saved in move_chr_spd_mem for this entry is put back on the
                    // character.
                    gchr_spd[num] = move_chr_spd_mem[i];

                    //入り口から移動して遷移してきたキャラクタ
                    //最初から指定位置にいる等では、この値が本来は0以外なので
                    //ここの値をコピーしても何の効果もないのだが、
                    //そのままにしておく。確実に移動して来た云々のみにしたいが
                    //それとは別の予期しない不具合が起こらないか保証できない

                    gchr_move_muki[num] = gchr_muki[num];
                }
                move_pos_idx[i] = move_pos_cnt[i] = 0;
            }
            else if (MoveChr[i] != -1)
                move_chr_cnt++;
        }
        // When no entries remain, the movement state is cleared as well.
        if (move_chr_cnt == 0)
        {
            move_act_flg = 0;
            move_lop_chr = -1;
        }
    }

    private static void view_scrl_ctrl()
    {
        if (scr_msg_wait != 3 && !mov_next_flg)
            return;

        // Entry 201 is used for the camera when present, otherwise entry 200; with neither,
        // nothing moves.
        int num = 201;

        int i = move_chr_chk(num);
        if (i == -1)
        {
            num--;
            i = move_chr_chk(num);
        }
        if (i != -1)
        {
            if ((view_x != view_object_x) || (view_y != view_object_y))
            {
                int tx, ty;
                // Each axis moves toward its target by at most view_spd per call: from 100 toward
                // 130 at speed 8 the view goes to 108, keeping the sign of the difference.
                short single = (short)(view_object_x - view_x), sing2 = (short)(view_object_y - view_y);
                tx = single;
                ty = sing2;
                if (tx < 0) tx *= -1;
                if (ty < 0) ty *= -1;
                if (tx > view_spd) tx = view_spd;
                if (ty > view_spd) ty = view_spd;
                if (single < 0) tx *= -1;
                if (sing2 < 0) ty *= -1;
                view_x += tx;
                view_y += ty;
            }
            else
            {
                // Once the camera has arrived, any waypoint wait counts down before the next point
                // is taken.
                if (move_wait_time[i] > 0)
                    move_wait_time[i]--;
                else
                {
                    if (move_pos_idx[i] < move_pos_cnt[i])
                    {
                        int tx, ty;
                        tx = move_pos_x[i][move_pos_idx[i]];
                        ty = move_pos_y[i][move_pos_idx[i]];
                        // Only entry 201 passes its points through scroll_base_x_get and
                        // scroll_base_y_get with 20; entry 200 uses the raw coordinates.
                        if (num == 201)
                        {
                            tx = scroll_base_x_get(tx, 20);
                            ty = scroll_base_y_get(ty, 20);
                        }
                        view_object_x = tx;
                        view_object_y = ty;
                        // A non-zero jump flag snaps the view to the new target in this same call
                        // instead of stepping.
                        if ((move_jmp[i][move_pos_idx[i]]) != 0)
                        {
                            view_x = tx;
                            view_y = ty;
                        }
                        view_spd = move_spd[i][move_pos_idx[i]];
                        move_wait_time[i] = move_wait[i][move_pos_idx[i]];
                        move_pos_idx[i]++;
                        // Ending here needs the view already on the new target, which happens
                        // after a jump or a target equal to the current view. Otherwise a later
                        // call takes the branch below once the camera arrives.
                        if ((0 == move_lop_flg[i]) && (0 == move_wait_time[i]) && (move_pos_idx[i] >= move_pos_cnt[i])    //指定された待ち時間もない。さらに、座標が最後まで来てしまったら
                            && (view_x == view_object_x) && (view_y == view_object_y))	//移動終了
                        {
                            move_chr_kill(num);
                        }
                    }
                    else
                    {
                        // With the loop flag set the route restarts from its first point; without
                        // it the entry is removed.
                        if ((move_lop_flg[i]) != 0)
                        {
                            move_pos_idx[i] = 0;
                        }
                        else
                        {
                            move_chr_kill(num);
                        }
                    }
                }
            }
        }
    }

    private void world_map_show_init()
    {
        //-------------------------
        //item_bar用の初期化
        //-------------------------
        itemIdx = -1;
        itemIdxNext = -1;

        //--------------------------
        //話しかけ用の初期化
        //--------------------------
        wm_scr_time = 0;
        // The world-map companion field at scr_hensu[582] is written from scr_hensu[260], and
        // scr_hensu[229] is reset to that same value.
        sint_bit_set(ref scr_hensu, 582, 3, scr_hensu[260], 1);		//ワールドマップの他キャラセット
        scr_hensu[229] = scr_hensu[260];	//画面のずれを初期化

        //ボタンの画像初期化
        image_ptn_set2("set", 36, null, -1, 188, 255);

        //scr_hensu[44]==0なら右下の京の表示
        if (scr_hensu[44] == 0)
            image_ptn_set2("set", 1, null, -1, 183, 255); //ビスコの京のBMP
        else
            image_ptn_set2("set", 1, null, -1, 203, 255); //初期値が決まっていないのでここで決定

        // These reset the soft-key state, a 5-count wait and scr_flg[87] each time the world map
        // is entered.
        sftKeyChg = 0;
        rereki_wait = 5;
        scr_flg[87] = 0;
    }
}

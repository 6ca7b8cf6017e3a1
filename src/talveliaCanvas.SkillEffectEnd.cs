/*
 * Resolves what the current skill, row skillIdxSta of skill_data_tbl, does to one battle target
 * once its visual effect has finished, and tells the caller how long to wait before going on. A
 * frame is given up early while any living character is still moving automatically or another
 * blocking state holds, and nothing is applied until efe_end_chk reports the effect done. The
 * target is then checked for death, blocking bits and equipment, and routed by the value in column
 * 2 of the skill row. Values up to 8 run hostile status and damage effects; 9 and 10 run healing
 * and support. Columns 8 and 9 each name an effect code handled in turn, and columns 3, 7 and 11
 * to 14 carry their parameters. Results leave through dam_draw_req, dam_draw_req_sub, shared
 * per-character arrays, btl_pha, attack_hit_flg and, for player-side slots, the script variables
 * in scr_hensu.
 */
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour
{
    /// <summary>
    /// Returns 0 when the frame must be retried or the action ends early: the blocking checks at
    /// the top, or the jyogai_set hand-off for codes 41 and 256. Returns 1 straight after effect
    /// code 115. Otherwise it returns skl_eff_wait, which is 0, 1 or 2. It stays 0 when efe_end_chk
    /// has not yet passed. Throughout, the acting character is read from btl_act_que_tbl[0] and the
    /// target is idx. Indexes below btl_ply_max are the player side, the rest the enemy side.
    /// </summary>
    private int skill_effect_draw_end(int idx)
    {
        // i is reused as a loop counter and as scratch for rates, amounts and hit markers inside
        // many branches. It holds no value across branches.
        int i = 0;
        int tmp = 0;
        // Base delay offset added to the last argument of nearly every draw request. It stays 0
        // unless the reflection stagger below assigns it.
        int hp_tmp = 0;
        // Running delay between queued effects. Stat changes add 4 to it, and a miss draw sets it
        // to 4, so a later draw request in the same action starts after earlier ones. It is also
        // handed to kyoutuu_stat_set and other5_proc.
        int eff_wait = 0;
        // Becomes the return value. A value of 2 survives the per-column normalisation inside the
        // hostile loop. A value of 0 there is raised to 1, so a hostile pass through the column
        // loop returns at least 1.
        int skl_eff_wait = 0;
        int old_idx = 0;
        int j;
        int col;
        bool miss_flg = false;

        // Only characters with HP above 0 can hold the frame here. A dead character's leftover
        // btl_chr_amov_time does not block resolution.
        for (i = 0; i < btl_chr_max; i++)
        {
            if (btl_chr_amov_time[i] > 0 && btl_chr_hp[i] > 0)
            {
                return 0;
            }
        }
        // Three more ways to return 0 without applying anything. The first is a nonzero btlemyTime
        // while the head of the action queue is an enemy-side index. The second is an enemy-side
        // target with no HP when column 8 is not 19, the revival code. The third is column 9
        // holding 55 while chr_move_flg is set.
        if ((btlemyTime != 0 && btl_act_que_tbl[0] >= btl_ply_max)
            || (btl_chr_hp[idx] <= 0 && idx >= btl_ply_max && skill_data_tbl[skillIdxSta][8] != 19)//Idx先の奴が死んだケース
            || (skill_data_tbl[skillIdxSta][9] == 55 && chr_move_flg))
        {
            return 0;
        }
        // When efe_end_chk fails, the whole block is skipped and skl_eff_wait, still 0, is
        // returned, so the caller calls again on a later frame.
        if (efe_end_chk())
        {
            // A target with no HP only gets the downed draw and phase 32. Column 8 values 19 and
            // 91 are exempt and go on to the effect branches with the dead target.
            if (btl_chr_hp[idx] <= 0
                && skill_data_tbl[skillIdxSta][8] != 19
                && skill_data_tbl[skillIdxSta][8] != 91)
            {
                dam_draw_req(idx, 0, 0, 4, 0);//やられた演出
                btl_pha = 32;
            }
            else if ((btl_chr_flg[idx] & 524288) == 0
                && ((btl_chr_flg2[idx] & 4) == 0 || skill_data_tbl[skillIdxSta][8] != 139)
                && ((btl_chr_flg2[idx] & 4) != 0 || skill_data_tbl[skillIdxSta][8] != 125))
            {
                //影走状態じゃない
                if (ace_shade_chk(idx) == 0)
                {
                    int[] damage_keep = new int[10];//ダメージ数値待避用

                    // The copy of hp_write for indexes 0 to 9 is taken before any effect runs.
                    // Effect 255 later caps its shared damage by the target's value from this
                    // copy, so damage requested during this call does not change the cap.
                    for (i = 0; i < 10; i++)
                    {
                        damage_keep[i] = btl_chr_hp_write[i];
                    }

                    hp_tmp = 0;

                    // When the actor is its own target and reflections are counted, each pass
                    // takes reflect_cnt_keep as its base delay and advances it by 5. Example:
                    // reflect_cnt 10 with keep starting at 0 gives delays 0, 5 and 10 on three
                    // passes. Keep then becomes 15 and the branch stops firing.
                    if (idx == btl_act_que_tbl[0] && reflect_cnt != 0 && reflect_cnt >= reflect_cnt_keep)
                    {
                        hp_tmp = reflect_cnt_keep;
                        reflect_cnt_keep += 5;
                    }

                    if (skill_data_tbl[skillIdxSta][8] == 40
                        || skill_data_tbl[skillIdxSta][8] == 157
                        || skill_data_tbl[skillIdxSta][8] == 134
                        || skill_data_tbl[skillIdxSta][8] == 158
                        || ace_shade_chk(idx) == 0)
                    {
                        // Bit 16384 of btl_chr_flg makes the target block the skill. That bit is
                        // set by code 262 and by prayer results 17 to 19 further down. The reflect
                        // draw timer becomes 3, a zero draw is queued 7 past the base delay, and
                        // the hit flag clears. Codes 264, 265 and 166 ignore this bit.
                        if ((btl_chr_flg[idx] & 16384) != 0
                            && skill_data_tbl[skillIdxSta][8] != 264
                            && skill_data_tbl[skillIdxSta][8] != 265
                            && skill_data_tbl[skillIdxSta][8] != 166)
                        {
                            btl_ref_draw_time[idx] = 3;
                            dam_draw_req(idx, 0, 0, 4, 7 + hp_tmp);
                            attack_hit_flg = false;
                            skl_eff_wait = 0;
                            btl_pha = 32;
                        }
                        else if (ace_soubi_chk(idx, 157) != 0 && (srnd() % 100) < 33
                            && skill_data_tbl[skillIdxSta][8] != 264
                            && skill_data_tbl[skillIdxSta][8] != 265
                            && skill_data_tbl[skillIdxSta][8] != 166)
                        {
                            btl_ref_draw_time[idx] = 3;
                            dam_draw_req(idx, 0, 0, 4, 7 + hp_tmp);
                            attack_hit_flg = false;
                            skl_eff_wait = 0;
                            btl_pha = 32;
                            item_kouka_msg_set(157, 1);
                        }
                        else if (skill_data_tbl[skillIdxSta][2] <= 8)
                        {
                            // idx is saved here and written back after the effect columns. The
                            // support path repeats the pattern with its own save and restore.
                            old_idx = idx;
                            miss_flg = false;
                            skl_eff_wait = 0;
                            // These timers are read outside this method. The later steps overwrite
                            // btlaniTime: 8 after damage, 6 for code 22, and 0 for effects that
                            // end the animation early such as instant death or revival.
                            dam_ani_time = 4;
                            btlaniTime = 7;
                            startbtlaniTime = 7;
                            btl_chr_flg[btl_act_que_tbl[0]] &= ~4;
                            // Damaging skills start their effect draws 2 later than pure status
                            // skills, so both the effect and the damage draws get room.
                            if (skill_data_tbl[skillIdxSta][2] <= 7)
                            {
                                eff_wait = 2;
                            }
                            // Effect columns run only when the target's defence slot is not -1 and
                            // bit 1073741824 of btl_chr_flg is clear. Otherwise the matching else
                            // draws a single miss and sets eff_wait to 4.
                            if (btl_chr_def[idx] != -1 && (btl_chr_flg[idx] & 1073741824) == 0)
                            {
                                // other5_proc receives the current delays and returns an extra
                                // delay. Only a positive result lengthens eff_wait; zero or
                                // negative leaves it unchanged.
                                int other_wait = other5_proc(idx, eff_wait, hp_tmp);
                                if (other_wait > 0)
                                {
                                    eff_wait += other_wait;
                                    attack_hit_flg = true;
                                }
                                // Columns 8 and 9 are processed in that order with the same
                                // target. Each pass resets the hit flag and sets phase 32. The
                                // chosen code then sets attack_hit_flg, miss_flg or both, and the
                                // check after the chain decides whether to draw a miss for that
                                // column.
                                for (j = 0; j < 2; j++)
                                {
                                    col = 8 + j;
                                    attack_hit_flg = false;
                                    btl_pha = 32;
                                    // Codes 9 and 10 pass the column 11 rate to kyoutuu_stat_set.
                                    // miss_flg is raised first, so if the call leaves
                                    // attack_hit_flg false the column is drawn as a miss. Codes 42
                                    // and 223 read the same flag after each call.
                                    if (skill_data_tbl[skillIdxSta][col] == 9)
                                    {
                                        miss_flg = true;
                                        kyoutuu_stat_set(idx, 9, 0, skill_data_tbl[skillIdxSta][11], eff_wait, 0);
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 10)
                                    {
                                        miss_flg = true;
                                        kyoutuu_stat_set(idx, 10, 0, skill_data_tbl[skillIdxSta][11], eff_wait, 0);
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 12)
                                    {
                                        // Status 12 is applied through btl_status_set only to
                                        // player-side targets, or to anyone while btl_esc_flg is
                                        // set. stat_counter_set for index 5 runs only when
                                        // attack_hit_flg is true after that call.
                                        miss_flg = true;
                                        if (btl_esc_flg || idx < btl_ply_max)
                                        {
                                            btl_status_set(idx, skill_data_tbl[skillIdxSta][col], skill_data_tbl[skillIdxSta][11]);
                                        }
                                        if (attack_hit_flg)
                                        {
                                            stat_counter_set(idx, 5, 5, 8);
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 13)
                                    {
                                        miss_flg = true;
                                        i = skill_data_tbl[skillIdxSta][11];
                                        // The rate normally comes from column 11. When column 13
                                        // holds STATUS_KCHECK_NOCHECK, column 12 is used instead.
                                        if (skill_data_tbl[skillIdxSta][13] == STATUS_KCHECK_NOCHECK)
                                        {
                                            i = skill_data_tbl[skillIdxSta][12];
                                        }
                                        kyoutuu_stat_set(idx, 13, 0, i, eff_wait, 0);
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 42)
                                    {
                                        // Statuses 10, 12 and 13 are tried in turn with one rate.
                                        // i records whether any attempt hit, because each call can
                                        // leave attack_hit_flg false again. Example: 10 fails, 12
                                        // hits, 13 fails, so i is 1 and the column ends as a hit
                                        // with no miss draw.
                                        miss_flg = true;
                                        i = 0;
                                        kyoutuu_stat_set(idx, 10, 0, skill_data_tbl[skillIdxSta][11], eff_wait, 0);
                                        if (attack_hit_flg)
                                        {
                                            i = 1;
                                        }
                                        kyoutuu_stat_set(idx, 12, 0, skill_data_tbl[skillIdxSta][11], eff_wait, 0);
                                        if (attack_hit_flg)
                                        {
                                            i = 1;
                                        }
                                        kyoutuu_stat_set(idx, 13, 0, skill_data_tbl[skillIdxSta][11], eff_wait, 0);
                                        if (attack_hit_flg)
                                        {
                                            i = 1;
                                        }
                                        if (i != 0)
                                        {
                                            attack_hit_flg = true;
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 223)
                                    {
                                        // The same pattern as code 42 with statuses 9 and 10: if
                                        // either attempt hits, the column counts as a hit.
                                        miss_flg = true;
                                        i = 0;
                                        kyoutuu_stat_set(idx, 9, 0, skill_data_tbl[skillIdxSta][11], eff_wait, 0);
                                        if (attack_hit_flg)
                                        {
                                            i = 1;
                                        }
                                        kyoutuu_stat_set(idx, 10, 0, skill_data_tbl[skillIdxSta][11], eff_wait, 0);
                                        if (attack_hit_flg)
                                        {
                                            i = 1;
                                        }
                                        if (i != 0)
                                        {
                                            attack_hit_flg = true;
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 172)
                                    {
                                        miss_flg = true;
                                        kyoutuu_stat_set(idx, 172, 0, skill_data_tbl[skillIdxSta][11], eff_wait, 0);
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 166)
                                    {
                                        // The prayer result rand_inori_no applies only if it is
                                        // listed for the target's side. The first table is checked
                                        // for player-side indexes, the second for enemy-side ones,
                                        // and 3, 7, 14, 15, 16, 19, 21 and 22 are in both.
                                        // Example: result 2 is absent from the first table, so a
                                        // player-side target gets nothing and dam_ani_time is
                                        // zeroed. An enemy-side target reaches case 2.
                                        bool inori_hit = false;
                                        int[] ply_inori_tbl = new int[] { 1, 4, 5, 8, 10, 12, 17, 20, 3, 7, 14, 15, 16, 19, 21, 22 };
                                        int[] emy_inori_tbl = new int[] { 2, 6, 9, 11, 13, 18, 3, 7, 14, 15, 16, 19, 21, 22 };
                                        for (int k = 0; k < ply_inori_tbl.Length; k++)
                                        {
                                            if (rand_inori_no == ply_inori_tbl[k] && idx < btl_ply_max)
                                            {
                                                inori_hit = true;
                                            }
                                        }
                                        for (int k = 0; k < emy_inori_tbl.Length; k++)
                                        {
                                            if (rand_inori_no == emy_inori_tbl[k] && idx >= btl_ply_max)
                                            {
                                                inori_hit = true;
                                            }
                                        }
                                        // A target carrying the 16384 blocking bit cancels a
                                        // matching prayer. It gets the reflect draw timer and a
                                        // zero draw instead of the result.
                                        if (inori_hit && (btl_chr_flg[idx] & 16384) != 0)
                                        {
                                            btl_ref_draw_time[idx] = 3;
                                            dam_draw_req(idx, 0, 0, 4, hp_tmp + eff_wait);
                                            inori_hit = false;
                                        }
                                        // attack_hit_flg is set whatever the outcome. This code
                                        // never raises miss_flg, so no miss draw follows for it.
                                        attack_hit_flg = true;
                                        if (inori_hit)
                                        {
                                            switch (rand_inori_no)
                                            {
                                                // The result number picks fixed draw requests. 1 to
                                                // 3 request 9999 with type argument 0. 4 requests
                                                // 999 with type 1. 5 to 7 request both, the second 3
                                                // later. The type argument's meaning lies inside
                                                // dam_draw_req.
                                                case 1:
                                                case 2:
                                                case 3:
                                                    dam_ani_time = 0;
                                                    dam_draw_req(idx, 9999, 0, 4, hp_tmp);
                                                    skl_eff_wait = 2;
                                                    break;
                                                case 4:
                                                    dam_ani_time = 0;
                                                    dam_draw_req(idx, 999, 1, 4, hp_tmp);
                                                    skl_eff_wait = 2;
                                                    break;
                                                case 5:
                                                case 6:
                                                case 7:
                                                    dam_ani_time = 0;
                                                    dam_draw_req(idx, 9999, 0, 4, hp_tmp);
                                                    dam_draw_req(idx, 999, 1, 4, hp_tmp + 3);
                                                    skl_eff_wait = 2;
                                                    break;
                                                case 8:
                                                case 9:
                                                    // Results 8 and 9 pass 40 to para_all_up_set with
                                                    // the base delay.
                                                    para_all_up_set(idx, 40, hp_tmp);
                                                    dam_ani_time = 0;
                                                    skl_eff_wait = 2;
                                                    break;
                                                // Results 10 and 11 call all_stat_set on the target
                                                // and log a message. They leave skl_eff_wait at its
                                                // current value.
                                                case 10:
                                                case 11:
                                                    all_stat_set(idx, 0);
                                                    btl_msg_log_set("状態異常が付与された", string.Empty, 17);
                                                    break;
                                                // Results 12 to 14 hit only player-side targets, or
                                                // anyone while btl_esc_flg is set. Those targets get
                                                // flag 67108864 and counter 15, which is then
                                                // overwritten with 9 - (3 + i) for i = srnd() % 3.
                                                // Example: i = 2 gives 4, so the counter is 6, 5 or
                                                // 4. Other targets get a zero draw.
                                                case 12:
                                                case 13:
                                                case 14:
                                                    skl_eff_wait = 0;
                                                    if (btl_esc_flg || idx < btl_ply_max)
                                                    {
                                                        i = srnd() % 3;
                                                        btl_chr_flg_set(idx, 67108864);
                                                        stat_counter_set(idx, 15, 9, 9);
                                                        btl_chr_stat_counter[idx][15] = (byte)(9 - (3 + i));
                                                        skl_eff_wait = 1;
                                                    }
                                                    else
                                                    {
                                                        dam_draw_req(idx, 0, 0, 4, hp_tmp + eff_wait);
                                                    }
                                                    break;
                                                // Result 15 requests a fixed amount through
                                                // dam_draw_req_sub and adds the negated result to
                                                // dam_keep_tbl, the per-target total that the
                                                // HP-lowering results compare against.
                                                case 15:
                                                    btl_damage_point = dam_draw_req_sub(idx, 8710, hp_tmp, 0);
                                                    skl_eff_wait = 1;
                                                    dam_keep_tbl[idx] += btl_damage_point * -1;
                                                    break;
                                                // Result 16 halves HP for player-side targets with
                                                // more than 1 HP, or any such target while
                                                // btl_esc_flg is set. dam_limit_flg is raised only
                                                // around the type 24 request. Example: hp_write 51
                                                // requests 51 >> 1 = 25. The request is 0 when
                                                // hp_write is 1 or less, or when hp - 1 does not
                                                // exceed dam_keep_tbl.
                                                case 16:
                                                    attack_hit_flg = true;
                                                    if ((btl_esc_flg || idx < btl_ply_max) && btl_chr_hp[idx] > 1)
                                                    {
                                                        dam_limit_flg = true;
                                                        if (btl_chr_hp_write[idx] > 1 && btl_chr_hp[idx] - 1 > dam_keep_tbl[idx])
                                                        {
                                                            btl_damage_point = dam_draw_req_sub(idx, btl_chr_hp_write[idx] >> 1, hp_tmp + eff_wait, 24);
                                                        }
                                                        else
                                                        {
                                                            btl_damage_point = dam_draw_req_sub(idx, 0, hp_tmp + eff_wait, 24);
                                                        }
                                                        dam_limit_flg = false;
                                                        btl_msg_log_set("HPが半減してしまった‥", string.Empty, 17);
                                                        dam_keep_tbl[idx] += btl_damage_point * -1;
                                                    }
                                                    else
                                                    {
                                                        dam_draw_req(idx, 0, 0, 4, hp_tmp + eff_wait);
                                                    }
                                                    break;
                                                // Results 17 to 19 call ref_ere_del, then set the
                                                // same 16384 blocking bit tested earlier, with
                                                // counter 25 at 2 and 2.
                                                case 17:
                                                case 18:
                                                case 19:
                                                    ref_ere_del(idx);
                                                    attack_hit_flg = true;
                                                    btl_chr_flg_set(idx, 16384);
                                                    stat_counter_set(idx, 25, 2, 2);
                                                    skl_eff_wait = 2;
                                                    btl_msg_log_set("スキル遮断効果付与", string.Empty, 17);
                                                    break;
                                                // Results 20 and 21 clear bit 4 of btl_chr_flg and
                                                // set bit 256 of btl_chr_flg2 on player-side
                                                // targets, or on anyone while btl_esc_flg is set.
                                                // The two log texts differ only by result number.
                                                // Enemy-side targets otherwise get a zero draw.
                                                case 20:
                                                case 21:
                                                    attack_hit_flg = true;
                                                    if (btl_esc_flg || idx < btl_ply_max)
                                                    {
                                                        btl_chr_flg[idx] &= ~4;
                                                        btl_chr_flg2[idx] |= 256;
                                                        skl_eff_wait = 0;
                                                        if (rand_inori_no == 20)
                                                        {
                                                            btl_msg_log_set("キャラが理性を失ってしまった‥", string.Empty, 17);
                                                        }
                                                        else
                                                        {
                                                            btl_msg_log_set("対象は理性を失ってしまった‥", string.Empty, 17);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        dam_draw_req(idx, 0, 0, 4, hp_tmp + eff_wait);
                                                    }
                                                    break;
                                                // Result 22 works like result 16 but requests
                                                // hp_write - 1, so HP ends at 1. Example: 50
                                                // requests 49. skl_eff_wait becomes 1 on both paths.
                                                case 22:
                                                    if (btl_esc_flg || idx < btl_ply_max)
                                                    {
                                                        dam_limit_flg = true;
                                                        if (btl_chr_hp_write[idx] > 1 && btl_chr_hp[idx] - 1 > dam_keep_tbl[idx])
                                                        {
                                                            btl_damage_point = dam_draw_req_sub(idx, btl_chr_hp_write[idx] - 1, hp_tmp + eff_wait, 24);
                                                        }
                                                        else
                                                        {
                                                            btl_damage_point = dam_draw_req_sub(idx, 0, hp_tmp + eff_wait, 24);
                                                        }
                                                        dam_limit_flg = false;
                                                        btl_msg_log_set("HPが1になった‥", string.Empty, 17);
                                                        dam_keep_tbl[idx] += btl_damage_point * -1;
                                                    }
                                                    else
                                                    {
                                                        dam_draw_req(idx, 0, 0, 4, hp_tmp + eff_wait);
                                                    }
                                                    skl_eff_wait = 1;
                                                    break;
                                                default:
                                                    btl_msg_log_set("なにもおこらなかった‥", string.Empty, 17);
                                                    dam_ani_time = 0;
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            dam_ani_time = 0;
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 100)
                                    {
                                        // Code 100 calls all_stat_set and always counts as a hit.
                                        all_stat_set(idx, 0);
                                        attack_hit_flg = true;
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 98)
                                    {
                                        // The success chance is 80 percent. Against an enemy-side
                                        // target without btl_esc_flg, it is 0 when column 12 is -1
                                        // and 3 otherwise. Targets already carrying flag 67108864
                                        // always miss.
                                        int rate = 80;
                                        if (!btl_esc_flg && idx >= btl_ply_max)
                                        {
                                            if (skill_data_tbl[skillIdxSta][12] == -1)
                                            {
                                                rate = 0;
                                            }
                                            else
                                            {
                                                rate = 3;
                                            }
                                        }
                                        attack_hit_flg = true;
                                        if (srnd() % 100 < rate && (btl_chr_flg[idx] & 67108864) == 0)
                                        {
                                            int turn = skill_data_tbl[skillIdxSta][11];
                                            btl_chr_flg_set(idx, 67108864);
                                            stat_counter_set(idx, 15, 9, 9);
                                            // With turn taken from column 11, the counter becomes
                                            // 9 - (turn + srnd() % turn). Example: turn 3 gives 9
                                            // - 3 to 9 - 5, so 6, 5 or 4. Column 12, negated, goes
                                            // to btl_chr_bdam as a short.
                                            btl_chr_stat_counter[idx][15] = (byte)(9 - (turn + srnd() % turn));
                                            btl_chr_bdam[idx] = (short)(skill_data_tbl[skillIdxSta][12] * -1);
                                        }
                                        else
                                        {
                                            miss_flg = true;
                                            attack_hit_flg = false;
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 143)
                                    {
                                        // Code 143 succeeds 80 percent of the time on player-side
                                        // targets or while btl_esc_flg is set, and 5 percent
                                        // otherwise.
                                        int rate;
                                        if (idx < btl_ply_max || btl_esc_flg)
                                        {
                                            rate = 80;
                                        }
                                        else
                                        {
                                            rate = 5;
                                        }
                                        if (srnd() % 100 < rate)
                                        {
                                            attack_hit_flg = true;
                                            // (v + 1) & 1 flips btl_chr_vector between 0 and 1: 0
                                            // becomes 1 and 1 becomes 0. Bit 262144 is then set.
                                            btl_chr_vector[idx] = (byte)((btl_chr_vector[idx] + 1) & 1);
                                            btl_chr_flg[idx] |= 262144;
                                        }
                                        else
                                        {
                                            miss_flg = true;
                                            attack_hit_flg = false;
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 251)
                                    {
                                        // Code 251 does anything only when the actor's current HP
                                        // is even. Odd HP is a plain miss.
                                        if (btl_chr_hp[btl_act_que_tbl[0]] % 2 == 0)
                                        {
                                            int[] stat_tbl = new int[] { 9, 10, 13 };
                                            int stat_num = 3;
                                            int stat_rate = 100;
                                            miss_flg = true;
                                            // Each slot swaps with a random position, so statuses
                                            // 9, 10 and 13 are tried in a random order.
                                            for (i = 0; i < stat_num; i++)
                                            {
                                                int swap = stat_tbl[i];
                                                int swap_idx = srnd() % stat_num;
                                                stat_tbl[i] = stat_tbl[swap_idx];
                                                stat_tbl[swap_idx] = swap;
                                            }
                                            // Enemy-side targets without btl_esc_flg get a 10
                                            // percent rate instead of 100.
                                            if (!btl_esc_flg && idx >= btl_ply_max)
                                            {
                                                stat_rate = 10;
                                            }
                                            // Only statuses whose bit 1 << code is clear in
                                            // btl_chr_stat are tried, and the loop stops at the
                                            // first hit. Example: with status 9 already set, only
                                            // 10 and 13 can land. If none lands, miss_flg stays
                                            // set and a miss is drawn.
                                            for (i = 0; i < stat_num; i++)
                                            {
                                                if ((btl_chr_stat[idx] & (1 << stat_tbl[i])) == 0)
                                                {
                                                    kyoutuu_stat_set(idx, stat_tbl[i], 0, stat_rate, eff_wait, 0);
                                                    if (attack_hit_flg)
                                                    {
                                                        miss_flg = false;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            miss_flg = true;
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 4)
                                    {
                                        // Codes 4 to 7 pass the negated column 11 value as an
                                        // amount with last argument 1. Each adds 4 to eff_wait, so
                                        // a second lowering in column 9 is drawn later.
                                        i = skill_data_tbl[skillIdxSta][11];
                                        kyoutuu_stat_set(idx, 4, i * -1, 0, eff_wait, 1);
                                        eff_wait += 4;
                                        attack_hit_flg = true;
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 5)
                                    {
                                        // When codes 5 or 6 sit in column 9 the amount comes from
                                        // column 12, so one skill can lower two stats by different
                                        // amounts.
                                        tmp = skill_data_tbl[skillIdxSta][11] * -1;
                                        if (col == 9)
                                        {
                                            tmp = skill_data_tbl[skillIdxSta][12] * -1;
                                        }
                                        kyoutuu_stat_set(idx, 5, tmp, 0, eff_wait, 1);
                                        eff_wait += 4;
                                        attack_hit_flg = true;
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 6)
                                    {
                                        tmp = skill_data_tbl[skillIdxSta][11] * -1;
                                        if (col == 9)
                                        {
                                            tmp = skill_data_tbl[skillIdxSta][12] * -1;
                                        }
                                        kyoutuu_stat_set(idx, 6, tmp, 0, eff_wait, 1);
                                        eff_wait += 4;
                                        attack_hit_flg = true;
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 7)
                                    {
                                        kyoutuu_stat_set(idx, 7, skill_data_tbl[skillIdxSta][11] * -1, 0, eff_wait, 1);
                                        eff_wait += 4;
                                        attack_hit_flg = true;
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 81)
                                    {
                                        // Column 11 is a percent of the full gauge
                                        // btl_act_stn_time * 20, halved against enemy-side targets
                                        // without btl_esc_flg. Example: stn 10 and 50 percent add
                                        // 100 to the counter, capped at 200. An enemy gets 25
                                        // percent, so 50 is added.
                                        tmp = skill_data_tbl[skillIdxSta][11];
                                        if (!btl_esc_flg && idx >= btl_ply_max)
                                        {
                                            tmp /= 2;
                                        }
                                        attack_hit_flg = true;
                                        // The product is formed before dividing by 100, so small
                                        // percents still add whole units.
                                        btl_act_que_time_cnt[idx] += btl_act_stn_time * 20 * tmp / 100;
                                        if (btl_act_que_time_cnt[idx] > btl_act_stn_time * 20)
                                        {
                                            btl_act_que_time_cnt[idx] = btl_act_stn_time * 20;
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 77)
                                    {
                                        // Code 77 adds half of the full gauge, or a quarter of
                                        // that half (>> 2) for enemy-side targets without
                                        // btl_esc_flg, but only while the counter is below full.
                                        // Example: stn 10 gives a full gauge of 200 and an add of
                                        // 100, or 25 for an enemy, clamped to 200.
                                        attack_hit_flg = true;
                                        i = btl_act_stn_time * 20 / 2;
                                        tmp = btl_act_stn_time * 20;
                                        if (btl_act_que_time_cnt[idx] < tmp)
                                        {
                                            if (idx >= btl_ply_max && !btl_esc_flg)
                                            {
                                                i >>= 2;
                                            }
                                            btl_act_que_time_cnt[idx] += i;
                                            if (btl_act_que_time_cnt[idx] >= tmp)
                                            {
                                                btl_act_que_time_cnt[idx] = tmp;
                                            }
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 115)
                                    {
                                        // Code 115 acts on player-side targets, or on anyone while
                                        // btl_esc_flg is set. Column 11 must be 0 or the target
                                        // must carry flg2 bit 4. SP goes to 1 and HP to 1 using
                                        // the same capped request as prayer result 22.
                                        miss_flg = true;
                                        if (btl_esc_flg || idx < btl_ply_max)
                                        {
                                            if (skill_data_tbl[skillIdxSta][11] == 0 || (btl_chr_flg2[idx] & 4) != 0)
                                            {
                                                attack_hit_flg = true;
                                                btl_chr_sp[idx] = btl_chr_sp_write[idx] = 1;
                                                if (idx < btl_ply_max)
                                                {
                                                    // For player-side indexes, scr_hensu[262 + idx]
                                                    // holds a slot number. SP is mirrored to slot + 295,
                                                    // HP to slot + 287 and the bit-4 marker to slot +
                                                    // 632, the same layout used elsewhere in this
                                                    // method.
                                                    scr_hensu[295 + scr_hensu[262 + idx]] = (short)btl_chr_sp[idx];
                                                }
                                                dam_limit_flg = true;
                                                if (btl_chr_hp_write[idx] > 1 && btl_chr_hp[idx] - 1 > dam_keep_tbl[idx])
                                                {
                                                    btl_damage_point = dam_draw_req_sub(idx, btl_chr_hp_write[idx] - 1, hp_tmp + eff_wait, 24);
                                                }
                                                else
                                                {
                                                    btl_damage_point = dam_draw_req_sub(idx, 0, hp_tmp + eff_wait, 24);
                                                }
                                                dam_limit_flg = false;
                                                dam_keep_tbl[idx] += btl_damage_point * -1;
                                                btl_damage_point = 0;
                                                // The early return of 1 skips column 9, the damage
                                                // step, Attack_Target and st_ijyou_death for this
                                                // call.
                                                return 1;
                                            }
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 79)
                                    {
                                        // Code 79 passes column 11 and a fixed 100 to
                                        // para_all_down_set. It sets neither hit nor miss flag, so
                                        // no miss draw follows.
                                        para_all_down_set(idx, skill_data_tbl[skillIdxSta][11], 100, hp_tmp, 0);
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 40)
                                    {
                                        // Code 40 first sets phase 33, which the final miss block
                                        // keeps. If column 7 is 0 and the target is alive, it
                                        // strips stat bits 2, 1, 4 and 8, zeroing the matching
                                        // add_* value and counters 7, 9, 8 and 10.
                                        btl_pha = 33;
                                        if (skill_data_tbl[skillIdxSta][7] == 0 && btl_chr_hp[idx] > 0)
                                        {
                                            if ((btl_chr_stat[idx] & 2) != 0)
                                            {
                                                btl_chr_add_str[idx] = 0;
                                                btl_stat_flg_set(idx, 2, 1);
                                                stat_counter_set(idx, 7, 0, 0);
                                            }
                                            if ((btl_chr_stat[idx] & 1) != 0)
                                            {
                                                btl_chr_add_agl[idx] = 0;
                                                btl_stat_flg_set(idx, 1, 1);
                                                stat_counter_set(idx, 9, 0, 0);
                                            }
                                            if ((btl_chr_stat[idx] & 4) != 0)
                                            {
                                                btl_chr_add_def[idx] = 0;
                                                btl_stat_flg_set(idx, 4, 1);
                                                stat_counter_set(idx, 8, 0, 0);
                                            }
                                            if ((btl_chr_stat[idx] & 8) != 0)
                                            {
                                                btl_chr_add_mnd[idx] = 0;
                                                btl_stat_flg_set(idx, 8, 1);
                                                stat_counter_set(idx, 10, 0, 0);
                                            }
                                            // Only player-side targets, or anyone while
                                            // btl_esc_flg is set, lose HP and SP. SP above 1 drops
                                            // to 1, and HP and hp_write are both forced to 1 and
                                            // mirrored to the script slots for player-side
                                            // indexes.
                                            if (btl_esc_flg || idx < btl_ply_max)
                                            {
                                                if (btl_chr_sp[idx] > 1)
                                                {
                                                    btl_chr_sp[idx] = 1;
                                                    if (idx < btl_ply_max)
                                                    {
                                                        scr_hensu[295 + scr_hensu[262 + idx]] = (short)btl_chr_sp[idx];
                                                    }
                                                }
                                                btl_chr_hp[idx] = 1;
                                                btl_chr_hp_write[idx] = 1;
                                                if (idx < btl_ply_max)
                                                {
                                                    scr_hensu[287 + scr_hensu[262 + idx]] = (short)btl_chr_hp[idx];
                                                }
                                            }
                                            attack_hit_flg = true;
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 41)
                                    {
                                        // A player-side target, or any target when both jyogai_flg
                                        // and btl_esc_flg are set, is handed to jyogai_set with an
                                        // immediate return of 0 while jyogai_flg is set. Otherwise
                                        // a player-side target is a miss. An enemy-side target is
                                        // a miss only when column 11 is -1.
                                        if (idx < btl_ply_max || (jyogai_flg && btl_esc_flg))
                                        {
                                            if (jyogai_flg)
                                            {
                                                jyogai_set(idx);
                                                return 0;
                                            }
                                            miss_flg = true;
                                        }
                                        else if (skill_data_tbl[skillIdxSta][11] == -1)
                                        {
                                            miss_flg = true;
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 256)
                                    {
                                        // Code 256 follows the same gating as 41, but a
                                        // player-side target is moved to position 0. One already
                                        // at 0 counts as a miss.
                                        if (idx < btl_ply_max || (jyogai_flg && btl_esc_flg))
                                        {
                                            if (jyogai_flg)
                                            {
                                                jyogai_set(idx);
                                                return 0;
                                            }
                                            if (btl_chr_pos[idx] == 0)
                                            {
                                                miss_flg = true;
                                            }
                                            else
                                            {
                                                btl_chr_pos[idx] = 0;
                                            }
                                        }
                                        else if (skill_data_tbl[skillIdxSta][11] == -1)
                                        {
                                            miss_flg = true;
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 66)
                                    {
                                        // Code 66 gives player-side targets a random position of 0
                                        // or 1 and always counts as a hit.
                                        attack_hit_flg = true;
                                        if (idx < btl_ply_max)
                                        {
                                            btl_chr_pos[idx] = (short)(srnd() % 2);
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 198)
                                    {
                                        // Code 198 has a 50 percent chance to set SP to 1 and
                                        // otherwise halves it with >> 1. Example: 7 becomes 3.
                                        // btl_chr_sp_write is synced, and player-side slots are
                                        // mirrored.
                                        if (srnd() % 100 < 50)
                                        {
                                            btl_chr_sp[idx] = 1;
                                        }
                                        else
                                        {
                                            btl_chr_sp[idx] = btl_chr_sp[idx] >> 1;
                                        }
                                        btl_chr_sp_write[idx] = btl_chr_sp[idx];
                                        if (idx < btl_ply_max)
                                        {
                                            scr_hensu[295 + scr_hensu[262 + idx]] = (short)btl_chr_sp[idx];
                                        }
                                        btl_msg_log_set("SPが減少した‥", string.Empty, 12);
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 20
                                        || (skill_data_tbl[skillIdxSta][col] == 204 && (btl_chr_flg2[idx] & 4) != 0)
                                        || (skill_data_tbl[skillIdxSta][col] == 250 && (btl_chr_stat[idx] & 9728) != 0))
                                    {
                                        // Code 20 always qualifies. Code 204 qualifies only with
                                        // flg2 bit 4 on the target, and 250 only when btl_chr_stat
                                        // shares a bit with 9728. The kill chance is column 11
                                        // percent and is rolled only for player-side targets or
                                        // while btl_esc_flg is set.
                                        miss_flg = true;
                                        tmp = skill_data_tbl[skillIdxSta][11];
                                        if (btl_esc_flg || idx < btl_ply_max)
                                        {
                                            if (srnd() % 100 < tmp)
                                            {
                                                skl_eff_wait = 1;
                                                attack_hit_flg = true;
                                                btlaniTime = 0;
                                                dam_ani_time = 0;
                                                btl_death_set(idx, 0);
                                                btl_pha = 5;
                                                btl_msg_log_clear();
                                                btl_msg_log_set("即死効果発動", string.Empty, 12);
                                                // On a kill, break leaves the column loop, so column
                                                // 9 and this column's miss check are skipped. Phase
                                                // 5 and a cleared log replace them.
                                                break;
                                            }
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 26)
                                    {
                                        // Code 26 here queues four stat changes by column 7 for
                                        // stats 0 to 3, spaced 3 apart. Example: with eff_wait 2
                                        // and hp_tmp 0 they start at 2, 5, 8 and 11. skl_eff_wait
                                        // becomes 2.
                                        i = skill_data_tbl[skillIdxSta][7];
                                        para_chg_dat_set(idx, i, eff_wait + hp_tmp, 0, 4, 6, 11, 40, 1);
                                        para_chg_dat_set(idx, i, eff_wait + hp_tmp + 3, 1, 4, 6, 12, 40, 1);
                                        para_chg_dat_set(idx, i, eff_wait + hp_tmp + 6, 2, 4, 6, 13, 40, 1);
                                        para_chg_dat_set(idx, i, eff_wait + hp_tmp + 9, 3, 4, 6, 14, 40, 1);
                                        attack_hit_flg = true;
                                        skl_eff_wait = 2;
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 194)
                                    {
                                        // Code 194 acts on player-side targets, or on anyone while
                                        // btl_esc_flg is set. Column 3 value 0 selects by a 50
                                        // percent roll; value 11 selects only the target whose
                                        // index equals btl_rnd % btl_ply_max, e.g. btl_rnd 7 with
                                        // 4 players picks index 3. Selected targets drop to 1 HP;
                                        // the rest with SP above 1 drop to 1 SP.
                                        miss_flg = true;
                                        if (btl_esc_flg || idx < btl_ply_max)
                                        {
                                            attack_hit_flg = true;
                                            if ((skill_data_tbl[skillIdxSta][3] == 0 && srnd() % 100 < 50)
                                                || (skill_data_tbl[skillIdxSta][3] == 11 && btl_rnd % btl_ply_max == idx))
                                            {
                                                dam_limit_flg = true;
                                                if (btl_chr_hp_write[idx] > 1 && btl_chr_hp[idx] - 1 > dam_keep_tbl[idx])
                                                {
                                                    btl_damage_point = dam_draw_req_sub(idx, btl_chr_hp_write[idx] - 1, hp_tmp + eff_wait, 24);
                                                }
                                                else
                                                {
                                                    btl_damage_point = dam_draw_req_sub(idx, 0, hp_tmp + eff_wait, 24);
                                                }
                                                dam_limit_flg = false;
                                                dam_keep_tbl[idx] += btl_damage_point * -1;
                                            }
                                            else if (btl_chr_sp[idx] > 1)
                                            {
                                                btl_chr_sp[idx] = 1;
                                                btl_chr_sp_write[idx] = 1;
                                                if (idx < btl_ply_max)
                                                {
                                                    scr_hensu[295 + scr_hensu[262 + idx]] = (short)btl_chr_sp[idx];
                                                }
                                            }
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 257)
                                    {
                                        // Code 257 hits player-side targets only, requesting a
                                        // type 1 amount of minus column 7 percent of current SP.
                                        // Example: SP 60 at 50 percent requests -30.
                                        if (idx < btl_ply_max)
                                        {
                                            miss_flg = true;
                                            attack_hit_flg = true;
                                            i = skill_data_tbl[skillIdxSta][7];
                                            dam_draw_req(idx, -btl_chr_sp[idx] * i / 100, 1, 7, hp_tmp + eff_wait);
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 264)
                                    {
                                        // Code 264 is skipped while bit 65536 is already set.
                                        // Otherwise it records the actor in btl_chr_ayaturi_eidx
                                        // with timer 1 and counter 27. It then clears bits 16384,
                                        // 8388608, 2097152 and 4 on the target and strips the same
                                        // four stat-up bits as code 40.
                                        if ((btl_chr_flg[idx] & 65536) == 0)
                                        {
                                            stat_counter_set(idx, 27, 3, 3);
                                            btl_chr_flg[idx] |= 65536;
                                            btl_chr_ayaturi_ptim[idx] = 1;
                                            btl_chr_ayaturi_eidx[idx] = (byte)btl_act_que_tbl[0];
                                            btl_chr_flg[idx] &= ~16384;
                                            btl_chr_flg[idx] &= ~8388608;
                                            btl_chr_flg[idx] &= ~2097152;
                                            btl_chr_flg[idx] &= ~4;
                                            if ((btl_chr_stat[idx] & 2) != 0)
                                            {
                                                btl_chr_add_str[idx] = 0;
                                                btl_stat_flg_set(idx, 2, 1);
                                                stat_counter_set(idx, 7, 0, 0);
                                            }
                                            if ((btl_chr_stat[idx] & 1) != 0)
                                            {
                                                btl_chr_add_agl[idx] = 0;
                                                btl_stat_flg_set(idx, 1, 1);
                                                stat_counter_set(idx, 9, 0, 0);
                                            }
                                            if ((btl_chr_stat[idx] & 4) != 0)
                                            {
                                                btl_chr_add_def[idx] = 0;
                                                btl_stat_flg_set(idx, 4, 1);
                                                stat_counter_set(idx, 8, 0, 0);
                                            }
                                            if ((btl_chr_stat[idx] & 8) != 0)
                                            {
                                                btl_chr_add_mnd[idx] = 0;
                                                btl_stat_flg_set(idx, 8, 1);
                                                stat_counter_set(idx, 10, 0, 0);
                                            }
                                            attack_hit_flg = true;
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 265)
                                    {
                                        // Code 265 sets counter 26 to column 11 for both values,
                                        // sets bit 4194304 and clears bits 2097152 and 4 on the
                                        // target.
                                        tmp = skill_data_tbl[skillIdxSta][11];
                                        stat_counter_set(idx, 26, tmp, tmp);
                                        btl_chr_flg[idx] |= 4194304;
                                        attack_hit_flg = true;
                                        btl_chr_flg[idx] &= ~2097152;
                                        btl_chr_flg[idx] &= ~4;
                                    }

                                    // A miss is drawn for this column only when the code raised
                                    // miss_flg and did not hit. Column values -1 (empty) and 73,
                                    // resolved by skill_steal_set after the loop, never draw one.
                                    // Example: code 9 whose roll fails draws a zero at hp_tmp +
                                    // eff_wait, then eff_wait becomes 4.
                                    if (miss_flg && !attack_hit_flg
                                        && skill_data_tbl[skillIdxSta][col] != -1
                                        && skill_data_tbl[skillIdxSta][col] != 73)
                                    {
                                        btl_pha = 32;
                                        dam_draw_req(idx, 0, 0, 4, hp_tmp + eff_wait);
                                        eff_wait = 4;
                                    }
                                    miss_flg = false;
                                    // Only 2 survives here. Any other value, including 0 set by
                                    // the prayer results, is raised to 1 before the next column.
                                    if (skl_eff_wait != 2)
                                    {
                                        skl_eff_wait = 1;
                                    }
                                }
                            }
                            else
                            {
                                // Reached when the defence slot is -1 or bit 1073741824 is set. A
                                // single miss covers both columns unless column 8 is empty or is
                                // 73.
                                if (skill_data_tbl[skillIdxSta][8] != -1 && skill_data_tbl[skillIdxSta][8] != 73)
                                {
                                    dam_draw_req(idx, 0, 0, 4, hp_tmp + eff_wait);
                                }
                                btl_pha = 32;
                                eff_wait = 4;
                            }
                            // Code 73 in column 8 triggers skill_steal_set whether the columns hit
                            // or not.
                            if (skill_data_tbl[skillIdxSta][8] == 73)
                            {
                                skill_steal_set(idx);
                            }
                            // Code 242 in either column kills the actor itself through
                            // btl_death_set, but only when hatudo_idx names the actor.
                            if ((skill_data_tbl[skillIdxSta][8] == 242 || skill_data_tbl[skillIdxSta][9] == 242)
                                && hatudo_idx == btl_act_que_tbl[0])
                            {
                                btl_death_set(btl_act_que_tbl[0], 0);
                            }
                            idx = old_idx;
                            btl_damage_point = 0;
                            // The damage step runs for column 2 values up to 7 and starts by
                            // forcing attack_hit_flg true. Column 14 at 0 selects the damage
                            // calculation below; nonzero column 14 skips it.
                            if (skill_data_tbl[skillIdxSta][2] <= 7)
                            {
                                attack_hit_flg = true;
                                if (skill_data_tbl[skillIdxSta][14] == 0)
                                {
                                    // Column 2 value 3, or code 56 in column 8, scales a type 0
                                    // base by the percent in i, except for codes 37 and 135. Other
                                    // skills take a type 1 base directly. A base of 1 or less is
                                    // left unscaled.
                                    if ((skill_data_tbl[skillIdxSta][2] == 3 || skill_data_tbl[skillIdxSta][8] == 56)
                                        && skill_data_tbl[skillIdxSta][8] != 37
                                        && skill_data_tbl[skillIdxSta][8] != 135)
                                    {
                                        btl_damage_point = btl_damage_get(btl_act_que_tbl[0], idx, 0);
                                        if (btl_damage_point > 1)
                                        {
                                            i = skill_data_tbl[skillIdxSta][7];
                                            // Code 111 replaces the percent with column 13 when
                                            // srnd() % 100 falls below column 11.
                                            if (skill_data_tbl[skillIdxSta][8] == 111)
                                            {
                                                if (srnd() % 100 < skill_data_tbl[skillIdxSta][11])
                                                {
                                                    i = skill_data_tbl[skillIdxSta][13];
                                                }
                                            }
                                            else if (skill_data_tbl[skillIdxSta][8] == 190)
                                            {
                                                // Code 190 picks a percent between column 7 and
                                                // column 11 inclusive. Example: 100 and 150 give 100
                                                // + srnd() % 51, so 100 to 150.
                                                i += srnd() % (skill_data_tbl[skillIdxSta][11] - i + 1);
                                            }
                                            else if (skill_data_tbl[skillIdxSta][8] == 192)
                                            {
                                                // Code 192 picks a multiplier from the last decimal
                                                // digit of the actor's hp_write. Digits 0 to 3 give
                                                // x4, 4 to 7 give x8, and 8 or 9 give x10.5.
                                                // Example: i = 100 and hp 1237 gives digit 7, so i
                                                // becomes 800.
                                                tmp = btl_chr_hp_write[btl_act_que_tbl[0]] % 10;
                                                if (tmp <= 3)
                                                {
                                                    i = i * 400 / 100;
                                                }
                                                else if (tmp <= 7)
                                                {
                                                    i = i * 800 / 100;
                                                }
                                                else
                                                {
                                                    i = i * 1050 / 100;
                                                }
                                            }
                                            else if (skill_data_tbl[skillIdxSta][8] == 174)
                                            {
                                                // Code 174 scales the percent by btl_keep_sp over
                                                // the actor's SP maximum. Example: 100 with 30 of 60
                                                // gives 50.
                                                i = i * btl_keep_sp / btl_chr_sp_max[btl_act_que_tbl[0]];
                                            }
                                            // The multiplication is done in long, so a large base
                                            // times a large percent cannot wrap. 3,000,000 x 1050
                                            // exceeds int range, and the quotient fits again after
                                            // / 100. damage_counter_stop then receives the scaled
                                            // value.
                                            long dam_long = btl_damage_point;
                                            btl_damage_point = (int)(dam_long * i / 100L);
                                            btl_damage_point = damage_counter_stop(btl_damage_point, 0);
                                        }
                                    }
                                    else
                                    {
                                        btl_damage_point = btl_damage_get(btl_act_que_tbl[0], idx, 1);
                                    }
                                    // A hit flag cleared by the effect columns zeroes the damage.
                                    // A result of at least 1 makes the call return 1 or more.
                                    if (!attack_hit_flg)
                                    {
                                        btl_damage_point = 0;
                                    }
                                    if (btl_damage_point >= 1)
                                    {
                                        skl_eff_wait = 1;
                                    }
                                    btlaniTime = 8;
                                    // Code 22 with column 11 at 1 drains. The damage is requested
                                    // on the target as a negative type 1 amount, and the returned
                                    // value, negated, goes to the actor 5 + damage_wait later with
                                    // a sound. damage_wait grows by 3 so the next request is
                                    // staggered.
                                    if (skill_data_tbl[skillIdxSta][8] == 22)
                                    {
                                        if (skill_data_tbl[skillIdxSta][11] == 1)
                                        {
                                            attack_hit_flg = true;
                                            btl_damage_point = dam_draw_req(idx, btl_damage_point * -1, 1, 7, hp_tmp);
                                            btl_damage_point = dam_draw_req(btl_act_que_tbl[0], btl_damage_point * -1, 1, 7, 5 + damage_wait);
                                            if (btl_damage_point != 0)
                                            {
                                                snd_req_set(14, 5 + damage_wait);
                                            }
                                            damage_wait += 3;
                                        }
                                        else if (skill_data_tbl[skillIdxSta][11] == 3 || skill_data_tbl[skillIdxSta][11] == 0)
                                        {
                                            // Column 11 at 3 or 0 applies the damage to the
                                            // target, then feeds the result back to the actor.
                                            // Value 3 sends a quarter on type 1 at +13 and the
                                            // whole amount on type 0. Value 0 sends column 12
                                            // percent.
                                            attack_hit_flg = true;
                                            if (idx != btl_act_que_tbl[0] || skill_data_tbl[skillIdxSta][11] == 0 || skill_data_tbl[skillIdxSta][11] == 3)
                                            {
                                                btl_damage_point = dam_draw_req_sub(idx, btl_damage_point, hp_tmp, 0);
                                                if (skill_data_tbl[skillIdxSta][11] == 3)
                                                {
                                                    dam_draw_req(btl_act_que_tbl[0], btl_damage_point / 4 * -1, 1, 7, 13 + damage_wait);
                                                    btl_damage_point = dam_draw_req(btl_act_que_tbl[0], btl_damage_point * -1, 0, 7, 5 + damage_wait);
                                                }
                                                else
                                                {
                                                    // Example: 200 damage with column 12 at 50 requests
                                                    // -100 on the actor.
                                                    btl_damage_point = dam_draw_req(btl_act_que_tbl[0], btl_damage_point * -1 * skill_data_tbl[skillIdxSta][12] / 100, 0, 7, 5 + damage_wait);
                                                }
                                                if (btl_damage_point != 0)
                                                {
                                                    snd_req_set(14, 5 + damage_wait);
                                                }
                                                damage_wait += 3;
                                            }
                                        }
                                        else if (skill_data_tbl[skillIdxSta][11] == 2)
                                        {
                                            // Column 11 at 2 draws nothing here and only marks a
                                            // hit for player-side targets.
                                            if (idx < btl_ply_max)
                                            {
                                                attack_hit_flg = true;
                                            }
                                        }
                                        else
                                        {
                                            btl_damage_point = dam_draw_req_sub(idx, btl_damage_point, hp_tmp, 0);
                                        }
                                        // Unless the target has equipment 359 or non_death_chk
                                        // returns nonzero, the negated damage is added to
                                        // dam_keep_tbl. When current HP is at or below that total,
                                        // over_kill_num counts one more for the target.
                                        if (ace_soubi_chk(idx, 359) == 0 && non_death_chk(idx) == 0)
                                        {
                                            dam_keep_tbl[idx] += btl_damage_point * -1;
                                            if (btl_chr_hp[idx] <= dam_keep_tbl[idx])
                                            {
                                                over_kill_num[idx] += 1;
                                            }
                                        }
                                        // Any nonzero damage result adds to the actor's combo
                                        // count.
                                        if (btl_damage_point != 0)
                                        {
                                            skl_combo_num_add(btl_act_que_tbl[0]);
                                        }
                                    }
                                    else
                                    {
                                        // half_dam_hit_flg requests the damage with type 24
                                        // instead of 0 and is cleared after one use.
                                        if (half_dam_hit_flg)
                                        {
                                            btl_damage_point = dam_draw_req_sub(idx, btl_damage_point, hp_tmp, 24);
                                        }
                                        else
                                        {
                                            btl_damage_point = dam_draw_req_sub(idx, btl_damage_point, hp_tmp, 0);
                                        }
                                        half_dam_hit_flg = false;
                                        if (ace_soubi_chk(idx, 359) == 0 && non_death_chk(idx) == 0)
                                        {
                                            dam_keep_tbl[idx] += btl_damage_point * -1;
                                            if (btl_chr_hp[idx] <= dam_keep_tbl[idx])
                                            {
                                                over_kill_num[idx] += 1;
                                            }
                                        }
                                        if (btl_damage_point != 0)
                                        {
                                            skl_combo_num_add(btl_act_que_tbl[0]);
                                        }
                                    }
                                    if (skill_data_tbl[skillIdxSta][8] != -1 && skill_data_tbl[skillIdxSta][8] == 22)
                                    {
                                        btl_pha = 33;
                                        btlaniTime = 6;
                                        startbtlaniTime = 6;
                                    }
                                }
                                // ran_dam_flg raises the return value to at least 1 even when no
                                // damage was drawn.
                                if (ran_dam_flg)
                                {
                                    skl_eff_wait = 1;
                                }
                                // Follow-up effects keyed on columns 8 and 9 run only when the
                                // target's defence slot is not -1.
                                if (btl_chr_def[idx] != -1)
                                {
                                    // Code 132 toggles flg2 bit 4 on the target. A marked target
                                    // with column 13 at 98, or an unmarked one with
                                    // STATUS_KCHECK_NOCHECK, gets a zero draw. Otherwise an
                                    // unmarked target, or column 13 at 98, gets the bit, stat bit
                                    // 16384 and script value 160. A marked target then loses both
                                    // only if fly_down_chk is nonzero.
                                    if (skill_data_tbl[skillIdxSta][8] == 132)
                                    {
                                        if (((btl_chr_flg2[idx] & 4) != 0 && skill_data_tbl[skillIdxSta][13] == 98)
                                            || ((btl_chr_flg2[idx] & 4) == 0 && skill_data_tbl[skillIdxSta][13] == STATUS_KCHECK_NOCHECK))
                                        {
                                            dam_draw_req(idx, 0, 0, 4, 7 + hp_tmp);
                                        }
                                        else if (((btl_chr_flg2[idx] & 4) == 0 && skill_data_tbl[skillIdxSta][13] != STATUS_KCHECK_NOCHECK)
                                            || skill_data_tbl[skillIdxSta][13] == 98)
                                        {
                                            btl_chr_flg2[idx] |= 4;
                                            btl_chr_stat[idx] |= 16384;
                                            if (idx < btl_ply_max)
                                            {
                                                scr_hensu[632 + scr_hensu[262 + idx]] = 160;
                                            }
                                        }
                                        else if (fly_down_chk(idx) != 0)
                                        {
                                            btl_chr_flg2[idx] &= ~4;
                                            btl_chr_stat[idx] &= ~16384;
                                            if (idx < btl_ply_max)
                                            {
                                                scr_hensu[632 + scr_hensu[262 + idx]] = 0;
                                            }
                                        }
                                        else
                                        {
                                            dam_draw_req(idx, 0, 0, 4, 7 + hp_tmp);
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][8] == 249 || skill_data_tbl[skillIdxSta][9] == 249)
                                    {
                                        // Code 249 adds the damage modulo 100 to both combo
                                        // counters and clamps each at 999. Example: 1234 damage
                                        // adds 34. Zero damage changes nothing.
                                        i = abs(btl_damage_point);
                                        if (i > 0)
                                        {
                                            i %= 100;
                                            skl_combo_draw_num_sub += (short)i;
                                            skl_combo_num += (short)i;
                                            if (skl_combo_num > 999)
                                            {
                                                skl_combo_num = 999;
                                            }
                                            if (skl_combo_draw_num_sub > 999)
                                            {
                                                skl_combo_draw_num_sub = 999;
                                            }
                                            btl_msg_log_set2(i + "回HIT数が増加!!", 12);
                                            attack_hit_flg = true;
                                            skl_combo_num_flg = true;
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][8] == 252 || skill_data_tbl[skillIdxSta][9] == 252)
                                    {
                                        // Code 252 succeeds on a column 11 percent roll and sends
                                        // a type 1 amount of damage / 40, at least 1, to every
                                        // living player-side character. Example: 200 damage gives
                                        // 5 each.
                                        if (srnd() % 100 < skill_data_tbl[skillIdxSta][11])
                                        {
                                            i = abs(btl_damage_point) / 40;
                                            if (i < 1)
                                            {
                                                i = 1;
                                            }
                                            attack_hit_flg = true;
                                            for (tmp = 0; tmp < btl_ply_max; tmp++)
                                            {
                                                if (btl_chr_hp[tmp] > 0)
                                                {
                                                    dam_draw_req(tmp, i, 1, 7, 5 + hp_tmp);
                                                }
                                            }
                                            snd_req_set(14, 5 + hp_tmp);
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][8] == 255 || skill_data_tbl[skillIdxSta][9] == 255)
                                    {
                                        // Code 255 caps the damage at the target's HP snapshot
                                        // from before this call, splits it over living_chr_get(0),
                                        // and sends at least 1 to each living player-side
                                        // character. Those with the 16384 bit, or winning the
                                        // equipment 157 roll, get 0. Example: 900 damage, snapshot
                                        // 600 and 3 living give 200 each.
                                        i = abs(btl_damage_point);
                                        if (i > damage_keep[idx])
                                        {
                                            i = damage_keep[idx];
                                        }
                                        i /= living_chr_get(0);
                                        if (i < 1)
                                        {
                                            i = 1;
                                        }
                                        attack_hit_flg = true;
                                        for (tmp = 0; tmp < btl_ply_max; tmp++)
                                        {
                                            if (btl_chr_hp[tmp] > 0)
                                            {
                                                if ((btl_chr_flg[tmp] & 16384) != 0)
                                                {
                                                    dam_draw_req(tmp, 0, 0, 7, 5 + hp_tmp);
                                                }
                                                else if (ace_soubi_chk(tmp, 157) != 0 && srnd() % 100 < 33)
                                                {
                                                    item_kouka_msg_set(157, 1);
                                                    dam_draw_req(tmp, 0, 0, 7, 5 + hp_tmp);
                                                }
                                                else
                                                {
                                                    dam_draw_req(tmp, i, 0, 7, 5 + hp_tmp);
                                                }
                                            }
                                        }
                                        snd_req_set(14, 5 + hp_tmp);
                                    }
                                }
                                // The actor's self-cost runs once while dam_ref_flg is false, and
                                // both branches set it. Code 33 in column 8 or 55 in column 9
                                // costs column 11 percent of max HP, or 1 percent for 55, at least
                                // 1. Example: max 850 at 10 percent costs 85; with 55 it costs 8.
                                if (!dam_ref_flg)
                                {
                                    if (skill_data_tbl[skillIdxSta][8] == 33 || skill_data_tbl[skillIdxSta][9] == 55)
                                    {
                                        tmp = btl_chr_hp_max[btl_act_que_tbl[0]] * skill_data_tbl[skillIdxSta][11] / 100;
                                        if (skill_data_tbl[skillIdxSta][9] == 55)
                                        {
                                            tmp = btl_chr_hp_max[btl_act_que_tbl[0]] * 1 / 100;
                                        }
                                        if (tmp <= 0)
                                        {
                                            tmp = 1;
                                        }
                                        dam_draw_req(btl_act_que_tbl[0], tmp * -1, 8, 7, 3);
                                        dam_ref_flg = true;
                                    }
                                    else if (skill_data_tbl[skillIdxSta][14] == 10000
                                        || skill_data_tbl[skillIdxSta][14] == 10001
                                        || skill_data_tbl[skillIdxSta][14] == 10002
                                        || skill_data_tbl[skillIdxSta][14] == 10003
                                        || skill_data_tbl[skillIdxSta][14] == 10004
                                        || skill_data_tbl[skillIdxSta][14] == 10005
                                        || skill_data_tbl[skillIdxSta][8] == 192)
                                    {
                                        // Cost column 14 values 10000 to 10005, and code 192,
                                        // subtract column 13 from the actor's hp_write directly,
                                        // never going below 1. Example: 30 HP and cost 50 leave 1.
                                        // The result is copied into hp, and dam_hp_clr is called
                                        // for the actor.
                                        tmp = skill_data_tbl[skillIdxSta][13];
                                        if (btl_chr_hp_write[btl_act_que_tbl[0]] > 0)
                                        {
                                            btl_chr_hp_write[btl_act_que_tbl[0]] -= tmp;
                                            if (btl_chr_hp_write[btl_act_que_tbl[0]] <= 0)
                                            {
                                                btl_chr_hp_write[btl_act_que_tbl[0]] = 1;
                                            }
                                            btl_chr_hp[btl_act_que_tbl[0]] = btl_chr_hp_write[btl_act_que_tbl[0]];
                                            dam_hp_clr(btl_act_que_tbl[0]);
                                        }
                                        if (btl_act_que_tbl[0] < btl_ply_max)
                                        {
                                            scr_hensu[287 + scr_hensu[262 + btl_act_que_tbl[0]]] = (short)btl_chr_hp[btl_act_que_tbl[0]];
                                        }
                                        dam_ref_flg = true;
                                    }
                                }
                                // Column 9 value 57 resets ran_move_mode and moves a player-side
                                // actor with mode 3. Value 55 moves the actor with mode 5 and sets
                                // other_flg bit 512 unless skillIdxSta is 999.
                                if (skill_data_tbl[skillIdxSta][9] == 57)
                                {
                                    ran_move_mode = 0;
                                    if (btl_act_que_tbl[0] < btl_ply_max)
                                    {
                                        chr_move_req(btl_act_que_tbl[0], 0, 0, btl_act_que_tbl[0] + 1, 3, 0, 0);
                                    }
                                }
                                if (skill_data_tbl[skillIdxSta][9] == 55)
                                {
                                    chr_move_req(btl_act_que_tbl[0], 0, 0, btl_act_que_tbl[0] + 1, 5, 0, 0);
                                    if (skillIdxSta != 999)
                                    {
                                        other_flg |= 512;
                                    }
                                }
                            }
                            // zoku_hosei_chk runs for every hostile pass that reaches here, hit or
                            // miss, with the restored target index.
                            zoku_hosei_chk(btl_act_que_tbl[0], idx, 0, 1);
                        }
                        else if (skill_data_tbl[skillIdxSta][2] == 10 || skill_data_tbl[skillIdxSta][2] == 9)
                        {
                            // Column 2 values 10 and 9 are support skills. They default to phase
                            // 32 and animation timer 7 before their effects run.
                            btl_pha = 32;
                            btlaniTime = 7;
                            startbtlaniTime = 7;
                            old_idx = idx;
                            // A defence slot of -1 makes the support skill miss, except codes 46
                            // and 44, which still run.
                            if (btl_chr_def[idx] == -1 && skill_data_tbl[skillIdxSta][8] != 46 && skill_data_tbl[skillIdxSta][8] != 44)
                            {
                                dam_draw_req(idx, 0, 0, 4, 7 + hp_tmp);
                                attack_hit_flg = false;
                                skl_eff_wait = 0;
                            }
                            else if (skill_data_tbl[skillIdxSta][2] == 10)
                            {
                                // Unlike the hostile path, the other5_proc result is added to
                                // eff_wait whatever its sign.
                                int other_wait = other5_proc(idx, eff_wait, hp_tmp);
                                eff_wait += other_wait;
                                btl_chr_flg[btl_act_que_tbl[0]] &= ~4;
                                for (j = 0; j < 2; j++)
                                {
                                    col = 8 + j;
                                    attack_hit_flg = false;
                                    // skl_eff_wait starts at 2 on the first column only. Codes in
                                    // either column may lower it to 0, and nothing raises it back.
                                    if (j == 0)
                                    {
                                        skl_eff_wait = 2;
                                    }
                                    // Codes 1, 2, 0 and 3 raise stats 1, 2, 0 and 3 by column 7
                                    // through para_chg_dat_set. Each sets eff_wait to 4 rather
                                    // than adding to it.
                                    if (skill_data_tbl[skillIdxSta][col] == 1)
                                    {
                                        tmp = skill_data_tbl[skillIdxSta][7];
                                        para_chg_dat_set(idx, tmp, eff_wait + hp_tmp, 1, 5, 8, 12, 40, 1);
                                        eff_wait = 4;
                                        attack_hit_flg = true;
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 2)
                                    {
                                        tmp = skill_data_tbl[skillIdxSta][7];
                                        para_chg_dat_set(idx, tmp, eff_wait + hp_tmp, 2, 5, 8, 13, 40, 1);
                                        eff_wait = 4;
                                        attack_hit_flg = true;
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 0)
                                    {
                                        tmp = skill_data_tbl[skillIdxSta][7];
                                        // Code 0 in column 9 takes its amount from column 11 when
                                        // column 13 holds STATUS_KCHECK_NOCHECK, so two raises in
                                        // one skill can differ.
                                        if (col == 9 && skill_data_tbl[skillIdxSta][13] == STATUS_KCHECK_NOCHECK)
                                        {
                                            tmp = skill_data_tbl[skillIdxSta][11];
                                        }
                                        para_chg_dat_set(idx, tmp, eff_wait + hp_tmp, 0, 5, 8, 11, 40, 1);
                                        eff_wait = 4;
                                        attack_hit_flg = true;
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 3)
                                    {
                                        tmp = skill_data_tbl[skillIdxSta][7];
                                        para_chg_dat_set(idx, tmp, eff_wait + hp_tmp, 3, 5, 8, 14, 40, 1);
                                        eff_wait = 4;
                                        attack_hit_flg = true;
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 8)
                                    {
                                        // Code 8 applies status 8 with column 11 and last argument
                                        // 1 and sets skl_eff_wait to 0.
                                        kyoutuu_stat_set(idx, 8, 0, skill_data_tbl[skillIdxSta][11], eff_wait, 1);
                                        attack_hit_flg = true;
                                        skl_eff_wait = 0;
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 183)
                                    {
                                        // The heal base is the actor's mind scaled by its two add
                                        // percents. Example: mind 40 with adds 20 and 10 gives 40
                                        // x 130 / 100 = 52, which heel_hp_damage_get turns into
                                        // the healed amount for this skill.
                                        btl_damage_point = heel_hp_damage_get(btl_chr_mnd[btl_act_que_tbl[0]] * (100 + btl_chr_add_mnd[btl_act_que_tbl[0]] + btl_chr_add_mnd2[btl_act_que_tbl[0]]) / 100, skillIdxSta);
                                        dam_draw_req(idx, btl_damage_point, 0, 7, eff_wait + hp_tmp);
                                        attack_hit_flg = true;
                                        skl_eff_wait = 2;
                                    }

                                    // A second if-chain starts here, so each code is matched
                                    // against both chains. No code appears in both. Code 58 heals
                                    // column 7 percent of the target's max HP; for example max 400
                                    // at 25 percent heals 100.
                                    if (skill_data_tbl[skillIdxSta][col] == 58)
                                    {
                                        btl_damage_point = btl_chr_hp_max[idx] * skill_data_tbl[skillIdxSta][7] / 100;
                                        dam_draw_req(idx, btl_damage_point, 0, 7, eff_wait + hp_tmp);
                                        attack_hit_flg = true;
                                        skl_eff_wait = 2;
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 85)
                                    {
                                        skl_eff_wait = 0;
                                        // Code 85 raises one of stats 0 to 3 by a fixed 20. srnd()
                                        // % 100 picks it by quarters, e.g. 60 falls in 50 to 74
                                        // and raises stat 2.
                                        tmp = 20;
                                        i = srnd() % 100;
                                        if (i < 25)
                                        {
                                            para_chg_dat_set(idx, tmp, eff_wait + hp_tmp, 0, 5, 8, 11, 40, 1);
                                        }
                                        else if (i < 50)
                                        {
                                            para_chg_dat_set(idx, tmp, eff_wait + hp_tmp, 1, 5, 8, 12, 40, 1);
                                        }
                                        else if (i < 75)
                                        {
                                            para_chg_dat_set(idx, tmp, eff_wait + hp_tmp, 2, 5, 8, 13, 40, 1);
                                        }
                                        else if (i < 100)
                                        {
                                            para_chg_dat_set(idx, tmp, eff_wait + hp_tmp, 3, 5, 8, 14, 40, 1);
                                        }
                                        eff_wait = 4;
                                        attack_hit_flg = true;
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 206)
                                    {
                                        // Code 206 sets flags 32768 and 16777216 with counters 11
                                        // and 12, both at 5 and 8.
                                        attack_hit_flg = true;
                                        btl_chr_flg_set(idx, 32768);
                                        stat_counter_set(idx, 11, 5, 8);
                                        btl_chr_flg_set(idx, 16777216);
                                        stat_counter_set(idx, 12, 5, 8);
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 59)
                                    {
                                        // Code 59 adds one rerays orb to a player-side target and
                                        // zeroes the animation timer. Enemy-side targets are left
                                        // unchanged.
                                        if (idx < btl_ply_max)
                                        {
                                            rerays_orb_cnt[idx]++;
                                            btlaniTime = 0;
                                            attack_hit_flg = true;
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 211)
                                    {
                                        // Fusion: every monster whose bit is set in the script
                                        // bitfield at 661 is collected. One is picked at random,
                                        // its stats are loaded through monster_set_skl, and the
                                        // bonuses from the previous fusion are replaced with a
                                        // fifth of the new stats.
                                        have_item_list_max = 0;
                                        tmp = mon_zukan_narabi_tbl.Length;
                                        for (i = 0; i < tmp; i++)
                                        {
                                            if (sint_bit_get(scr_hensu, 661, 15, i + 1) != 0)
                                            {
                                                have_item_list[have_item_list_max++] = (short)i;
                                            }
                                        }
                                        i = srnd() % have_item_list_max;
                                        monster_set_skl(have_item_list[i]);
                                        // The previous fusion's bonuses are removed before the
                                        // table is refilled, so bonuses never stack across
                                        // fusions. Entry 2 feeds both the mind and magic defence
                                        // adds.
                                        btl_chr_add_str2[idx] -= kyuusyuu_para_tbl[0];
                                        btl_chr_add_def2[idx] -= kyuusyuu_para_tbl[1];
                                        btl_chr_add_mnd2[idx] -= kyuusyuu_para_tbl[2];
                                        btl_chr_add_mdef2[idx] -= kyuusyuu_para_tbl[2];
                                        btl_chr_add_agl2[idx] -= kyuusyuu_para_tbl[3];
                                        kyuusyuu_para_tbl[0] = (short)(monster_dat_keep_tbl[7] / 5);
                                        kyuusyuu_para_tbl[1] = (short)(monster_dat_keep_tbl[8] / 5);
                                        // A stored defence of -1 would give -1 / 5 = 0 in integer
                                        // division. It is replaced by a flat 100 bonus.
                                        if (monster_dat_keep_tbl[8] == -1)
                                        {
                                            kyuusyuu_para_tbl[1] = 100;
                                        }
                                        kyuusyuu_para_tbl[2] = (short)(monster_dat_keep_tbl[9] / 5);
                                        kyuusyuu_para_tbl[3] = (short)(monster_dat_keep_tbl[11] / 5);
                                        btl_chr_add_str2[idx] += kyuusyuu_para_tbl[0];
                                        btl_chr_add_def2[idx] += kyuusyuu_para_tbl[1];
                                        btl_chr_add_mnd2[idx] += kyuusyuu_para_tbl[2];
                                        btl_chr_add_mdef2[idx] += kyuusyuu_para_tbl[2];
                                        btl_chr_add_agl2[idx] += kyuusyuu_para_tbl[3];
                                        btl_msg_log_set2(btl_mon_name_get(have_item_list[i], 1) + "フュージョン!", 12);
                                        btlaniTime = 0;
                                        attack_hit_flg = true;
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 30)
                                    {
                                        // Code 30 calls ref_ere_del before setting flag 8192 with
                                        // counter 6 at 5 and 8.
                                        ref_ere_del(idx);
                                        attack_hit_flg = true;
                                        btl_chr_flg_set(idx, 8192);
                                        stat_counter_set(idx, 6, 5, 8);
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 259)
                                    {
                                        // Code 259 stores column 11 in btl_chr_dref and sets flag
                                        // 8388608 with counter 24 at 4 and 4.
                                        attack_hit_flg = true;
                                        btl_chr_dref[idx] = skill_data_tbl[skillIdxSta][11];
                                        btl_chr_flg_set(idx, 8388608);
                                        stat_counter_set(idx, 24, 4, 4);
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 262)
                                    {
                                        // Code 262 sets the 16384 blocking bit that the hostile
                                        // path tests, with counter 25 at 2 and 2.
                                        attack_hit_flg = true;
                                        btl_chr_flg_set(idx, 16384);
                                        stat_counter_set(idx, 25, 2, 2);
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 263)
                                    {
                                        if (idx >= btl_ply_max)
                                        {
                                            attack_hit_flg = true;
                                            // For enemy numbers 26 and 27, btl_mst_zoku cycles 1,
                                            // 2, 3, 1, and 0 is treated as 1 before the step. The
                                            // new value picks a skill table entry minus 1.
                                            // Example: value 2 on enemy 26 passes 29 - 1 = 28.
                                            // Other enemies get a random value from 1 to 3.
                                            if (btl_emy_no[idx - btl_ply_max] == 26 || btl_emy_no[idx - btl_ply_max] == 27)
                                            {
                                                if (btl_mst_zoku[idx - btl_ply_max] == 0)
                                                {
                                                    btl_mst_zoku[idx - btl_ply_max] = 1;
                                                }
                                                btl_mst_zoku[idx - btl_ply_max]++;
                                                if (btl_mst_zoku[idx - btl_ply_max] == 4)
                                                {
                                                    btl_mst_zoku[idx - btl_ply_max] = 1;
                                                }
                                                if (btl_emy_no[idx - btl_ply_max] == 26)
                                                {
                                                    int[] zoku_skl_tbl = new int[] { 13, 29, 30 };
                                                    monster_skill_tbl_set(idx - btl_ply_max, zoku_skl_tbl[btl_mst_zoku[idx - btl_ply_max] - 1] - 1, 5);
                                                }
                                                else
                                                {
                                                    int[] zoku_skl_tbl = new int[] { 26, 221, 222 };
                                                    monster_skill_tbl_set(idx - btl_ply_max, zoku_skl_tbl[btl_mst_zoku[idx - btl_ply_max] - 1] - 1, 5);
                                                }
                                                // The enemy's action bit is cleared so that the
                                                // skill set just loaded for it is used.
                                                btl_chr_flg[idx] &= ~4;
                                            }
                                            else
                                            {
                                                btl_mst_zoku[idx - btl_ply_max] = (byte)(1 + srnd() % 3);
                                            }
                                            btl_msg_log_set("属性チェンジ", string.Empty, 12);
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 109)
                                    {
                                        // Code 109 sets flg2 bit 8192 with counter 19 and logs a
                                        // message only when the actor is enemy-side.
                                        attack_hit_flg = true;
                                        btl_chr_flg2[idx] |= 8192;
                                        stat_counter_set(idx, 19, 5, 8);
                                        skl_eff_wait = 0;
                                        if (btl_act_que_tbl[0] >= btl_ply_max)
                                        {
                                            btl_msg_log_set("スキルによるダメージ半減", string.Empty, 12);
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 26)
                                    {
                                        // Support code 26 raises stats 2 and 3 by column 7, then
                                        // stat 0 when column 13 is STATUS_KCHECK_NOCHECK.
                                        // Otherwise it raises stat 1, plus stat 0 when column 13
                                        // is 98, each step 3 later.
                                        i = skill_data_tbl[skillIdxSta][7];
                                        para_chg_dat_set(idx, i, eff_wait + hp_tmp, 2, 4, 6, 13, 40, 1);
                                        para_chg_dat_set(idx, i, eff_wait + hp_tmp + 3, 3, 4, 6, 14, 40, 1);
                                        if (skill_data_tbl[skillIdxSta][13] == STATUS_KCHECK_NOCHECK)
                                        {
                                            para_chg_dat_set(idx, i, eff_wait + hp_tmp + 6, 0, 4, 6, 11, 40, 1);
                                        }
                                        else
                                        {
                                            para_chg_dat_set(idx, i, eff_wait + hp_tmp + 6, 1, 4, 6, 12, 40, 1);
                                            if (skill_data_tbl[skillIdxSta][13] == 98)
                                            {
                                                para_chg_dat_set(idx, i, eff_wait + hp_tmp + 9, 0, 4, 6, 11, 40, 1);
                                            }
                                        }
                                        // With code 132 in column 9, the same marker as the
                                        // hostile code 132 is set: flg2 bit 4, stat bit 16384 and
                                        // script value 160.
                                        if (skill_data_tbl[skillIdxSta][9] == 132)
                                        {
                                            attack_hit_flg = true;
                                            btl_chr_flg2[idx] |= 4;
                                            btl_chr_stat[idx] |= 16384;
                                            if (idx < btl_ply_max)
                                            {
                                                scr_hensu[632 + scr_hensu[262 + idx]] = 160;
                                            }
                                        }
                                        attack_hit_flg = true;
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 82)
                                    {
                                        // Code 82 sets flag 2048 and leaves no wait.
                                        attack_hit_flg = true;
                                        btl_chr_flg_set(idx, 2048);
                                        skl_eff_wait = 0;
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 35)
                                    {
                                        // Code 35 acts on the actor, not the target. It sets flag
                                        // 2097152, stores columns 11 and 12 in kabau_chr_bit and
                                        // kabau_mode as bytes, and sets counter 23.
                                        attack_hit_flg = true;
                                        btl_chr_flg_set(btl_act_que_tbl[0], 2097152);
                                        kabau_chr_bit[btl_act_que_tbl[0]] = (byte)skill_data_tbl[skillIdxSta][11];
                                        kabau_mode[btl_act_que_tbl[0]] = (byte)skill_data_tbl[skillIdxSta][12];
                                        stat_counter_set(btl_act_que_tbl[0], 23, 5, 5);
                                        skl_eff_wait = 0;
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 261)
                                    {
                                        // Code 261 sets the experience flag when column 11 is 0
                                        // and the gold flag for any other value.
                                        attack_hit_flg = true;
                                        if (skill_data_tbl[skillIdxSta][11] == 0)
                                        {
                                            btl_skl_exp_up_flg = true;
                                        }
                                        else
                                        {
                                            btl_skl_gold_up_flg = true;
                                        }
                                        skl_eff_wait = 0;
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 137)
                                    {
                                        // Code 137 computes type 1 damage from actor to target,
                                        // requests its negation with type 22, and then discards
                                        // the returned value.
                                        attack_hit_flg = true;
                                        btl_damage_point = btl_damage_get(btl_act_que_tbl[0], idx, 1);
                                        btl_damage_point = dam_draw_req(idx, btl_damage_point * -1, 22, 5, hp_tmp);
                                        btl_damage_point = 0;
                                        skl_eff_wait = 1;
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 138)
                                    {
                                        // Code 138 calls ref_ere_del, then sets flg2 bit 16384
                                        // with counter 16 at 3 and 5, logging two lines.
                                        ref_ere_del(idx);
                                        attack_hit_flg = true;
                                        btl_chr_flg2[idx] |= 16384;
                                        stat_counter_set(idx, 16, 3, 5);
                                        btl_msg_log_set("魔法ダメージを暫く", string.Empty, 15);
                                        btl_msg_log_set2("反射するようになった!", 15);
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 149)
                                    {
                                        // Code 149 is a coin flip between flg2 bits 128 and 32768.
                                        // The chosen one is set and the other cleared, so only one
                                        // of them is held at a time.
                                        attack_hit_flg = true;
                                        if (srnd() % 100 < 50)
                                        {
                                            btl_chr_flg2[idx] &= ~32768;
                                            btl_chr_flg2[idx] |= 128;
                                            btl_msg_log_set("物理攻撃に強くなったようだ", string.Empty, 12);
                                            stat_counter_set(idx, 18, STATUS_KCHECK_NOCHECK, STATUS_KCHECK_NOCHECK);
                                        }
                                        else
                                        {
                                            btl_chr_flg2[idx] &= ~128;
                                            btl_chr_flg2[idx] |= 32768;
                                            btl_msg_log_set("魔法攻撃に強くなったようだ", string.Empty, 12);
                                            stat_counter_set(idx, 18, STATUS_KCHECK_NOCHECK, STATUS_KCHECK_NOCHECK);
                                        }
                                        moji_time = 8;
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 19)
                                    {
                                        // Code 19 works on player-side targets, or on any target
                                        // when the actor is enemy-side. A dead target is revived
                                        // with column 7. A living one is healed by its full max HP
                                        // only when the actor carries flg2 bit 2.
                                        if (idx < btl_ply_max || btl_act_que_tbl[0] >= btl_ply_max)
                                        {
                                            if (btl_chr_hp[idx] <= 0)
                                            {
                                                revival_set(idx, skill_data_tbl[skillIdxSta][7]);
                                                btl_pha = 32;
                                                btl_msg_log_clear();
                                                btlaniTime = 0;
                                                attack_hit_flg = true;
                                            }
                                            else if ((btl_chr_flg2[btl_act_que_tbl[0]] & 2) != 0)
                                            {
                                                dam_draw_req(idx, btl_chr_hp_max[idx], 0, 7, eff_wait + hp_tmp);
                                                attack_hit_flg = true;
                                            }
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 83)
                                    {
                                        // Code 83 sets every other character's zero action counter
                                        // to 1 and the target's counter to 1, and marks the target
                                        // with flg2 bit 16. Used on the actor itself, it only
                                        // draws a zero.
                                        if (idx != btl_act_que_tbl[0])
                                        {
                                            for (int k = 0; k < btl_chr_max; k++)
                                            {
                                                if (k != btl_act_que_tbl[0] && btl_act_que_time_cnt[k] == 0)
                                                {
                                                    btl_act_que_time_cnt[k] = 1;
                                                }
                                            }
                                            btl_act_que_time_cnt[idx] = 1;
                                            btl_chr_flg2[idx] |= 16;
                                            subsuteyu_flg = true;
                                            attack_hit_flg = true;
                                            btlaniTime = 0;
                                        }
                                        else
                                        {
                                            dam_draw_req(idx, 0, 0, 3, 2);
                                        }
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 145)
                                    {
                                        // Code 145 sets flg2 bit 512 with counter 22 and stores
                                        // column 7 as the target's tame percent.
                                        attack_hit_flg = true;
                                        btl_chr_flg2[idx] |= 512;
                                        stat_counter_set(idx, 22, 2, 2);
                                        skl_eff_wait = 0;
                                        btl_chr_tame_per[idx] = skill_data_tbl[skillIdxSta][7];
                                    }
                                    else if (skill_data_tbl[skillIdxSta][col] == 46 || skill_data_tbl[skillIdxSta][col] == 44)
                                    {
                                        // Code 46 always ends the battle phase with phase 5. Code
                                        // 44 does so only when other_flg bit 1024 is set, and that
                                        // bit is consumed. Both clear the low two bits of
                                        // btl_moji_flg.
                                        btl_moji_flg &= ~3;
                                        if (skill_data_tbl[skillIdxSta][col] != 44 || (other_flg & 1024) != 0)
                                        {
                                            other_flg &= ~1024;
                                            btlaniTime = 0;
                                            btl_pha = 5;
                                            btl_msg_log_clear();
                                            attack_hit_flg = true;
                                        }
                                        skl_eff_wait = 0;
                                    }
                                    // Damage is cleared before the miss check so nothing carries
                                    // into the next column or the return. Codes -1, 140, 215, 216,
                                    // 253 and 254 never draw a miss; any other code without a hit
                                    // does.
                                    btl_damage_point = 0;
                                    if (!attack_hit_flg
                                        && skill_data_tbl[skillIdxSta][col] != -1
                                        && skill_data_tbl[skillIdxSta][col] != 140
                                        && skill_data_tbl[skillIdxSta][col] != 215
                                        && skill_data_tbl[skillIdxSta][col] != 254
                                        && skill_data_tbl[skillIdxSta][col] != 253
                                        && skill_data_tbl[skillIdxSta][col] != 216)
                                    {
                                        btl_pha = 32;
                                        dam_draw_req(idx, 0, 0, 4, hp_tmp + eff_wait);
                                        eff_wait = 4;
                                    }
                                }
                            }
                            else if (skill_data_tbl[skillIdxSta][2] == 9)
                            {
                                // Column 2 value 9 heals. Code 16 clears the statuses in mask 9728
                                // and calls jskill_chk instead.
                                if (skill_data_tbl[skillIdxSta][8] == 16)
                                {
                                    skl_eff_wait = 2;
                                    btl_statu_reset(idx, 9728);
                                    jskill_chk(idx);
                                }
                                else
                                {
                                    skl_eff_wait = 2;
                                    attack_hit_flg = true;
                                    // The heal amount uses the same mind formula as code 183. Code
                                    // 71 replaces it with the fixed value in column 12.
                                    btl_damage_point = heel_hp_damage_get(btl_chr_mnd[btl_act_que_tbl[0]] * (100 + btl_chr_add_mnd[btl_act_que_tbl[0]] + btl_chr_add_mnd2[btl_act_que_tbl[0]]) / 100, skillIdxSta);
                                    if (skill_data_tbl[skillIdxSta][8] == 71)
                                    {
                                        btl_damage_point = skill_data_tbl[skillIdxSta][12];
                                    }
                                    dam_draw_req(idx, btl_damage_point, 0, 7, eff_wait + hp_tmp);
                                    eff_wait += 4;
                                    // Column 9 value 2 also raises stat 2 by column 11, queued 4
                                    // after the heal draw.
                                    if (skill_data_tbl[skillIdxSta][9] == 2)
                                    {
                                        para_chg_dat_set(idx, skill_data_tbl[skillIdxSta][11], eff_wait + hp_tmp, 2, 5, 8, 13, 40, 1);
                                        eff_wait += 4;
                                        attack_hit_flg = true;
                                    }
                                }
                                btl_pha = 32;
                            }
                            idx = old_idx;
                            if (skill_data_tbl[skillIdxSta][9] == 55)
                            {
                                chr_move_req(btl_act_que_tbl[0], 0, 0, btl_act_que_tbl[0] + 1, 5, 0, 0);
                            }
                        }
                    }
                    else
                    {
                        // The three else branches below mark a miss: the target failed the shade
                        // check, the 16384 bit check or equipment 157, or the bit and effect
                        // checks before them.
                        miss_flg = true;
                    }
                }
                else
                {
                    miss_flg = true;
                }
            }
            else
            {
                miss_flg = true;
            }

            if (miss_flg)
            {
                // The miss block draws a zero when column 14 is 0. With nonzero column 14, it
                // draws only for column 2 values 10 and 8.
                if (skill_data_tbl[skillIdxSta][14] == 0)
                {
                    dam_draw_req(idx, 0, 0, 4, hp_tmp);
                }
                else if (skill_data_tbl[skillIdxSta][2] == 10 || skill_data_tbl[skillIdxSta][2] == 8)
                {
                    dam_draw_req(idx, 0, 0, 4, hp_tmp);
                }
                // The same return move as the hit path runs for column 9 values 57 and 55, so the
                // actor moves back on a miss too.
                if (skill_data_tbl[skillIdxSta][9] == 57)
                {
                    ran_move_mode = 0;
                    if (btl_act_que_tbl[0] < btl_ply_max)
                    {
                        chr_move_req(btl_act_que_tbl[0], 0, 0, btl_act_que_tbl[0] + 1, 3, 0, 0);
                    }
                }
                else if (skill_data_tbl[skillIdxSta][9] == 55)
                {
                    chr_move_req(btl_act_que_tbl[0], 0, 0, btl_act_que_tbl[0] + 1, 5, 0, 0);
                    if (skillIdxSta != 999)
                    {
                        other_flg |= 512;
                    }
                }
                // Phase 33, set by code 40 on the hostile path, is kept. Any other phase becomes
                // 32 on a miss.
                if (btl_pha != 33)
                {
                    btl_pha = 32;
                }
                attack_hit_flg = false;
                ran_move_mode = 0;
            }
            // These last two steps run on every call that passed efe_end_chk, except when the
            // method returned early inside the effect columns.
            Attack_Target = (short)idx;
            st_ijyou_death();
        }

        // Example: a status-only hostile skill with one successful column returns 1. A heal
        // returns 2. A frame spent waiting for efe_end_chk returns 0.
        return skl_eff_wait;
    }
}

/*
 * Resolves battle outcomes per slot. btl_death_set retires a fallen slot, and for monster slots it
 * grants exp, gold, drops and points. btl_damage_get computes one hit's damage, with help from
 * zoku_hosei_chk. atk_hit_chk rolls evasion and the bit-256 flag. jskill_chk turns equipment or
 * monster_dat_tbl bits into slot flags. Slots below btl_ply_max are handled differently from slots
 * at or above it, which find their monster_dat_tbl row by subtracting btl_ply_max. All methods
 * share the class's per-slot arrays and globals such as other_flg, attack_hit_flg, btl_com_dat and
 * skillIdxSta, so btl_damage_get reads whatever atk_hit_chk and the caller left there.
 */
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour {
    /// <summary>
    /// Retires slot idx: zeroes its HP, clears its stats, removes it from the action queue and
    /// raises the death counts. For slots at or above btl_ply_max it also grants exp, gold, items
    /// and points. mode 0 enables the table-bit-256 early exit and gives 3 points; any other mode
    /// gives 1 point.
    /// </summary>
    private void btl_death_set(int idx, int mode) {
        int keepFlg = 0;
        bool wasFlying = false;
        bool noReward = false;
        bool rareDrop = false;
        bool itemGot = false;
        bool drop15Got = false;
        bool drop16Got = false;
        // Snapshot flg2 bit 4 before btl_chr_clear masks flg2, so it can be restored at the end.
        if (idx >= (int) btl_ply_max && (btl_chr_flg2[idx] & 4) != 0)
            wasFlying = true;
        // When the dying slot is at the head of the action queue, set other_flg bit 16 and drop
        // the combo, auto and second-action flags tied to that turn.
        if (idx == (int) btl_act_que_tbl[0]) {
            other_flg |= (short) 16;
            bcombo_ply_flg = false;
            auto_kinshi_flg = false;
            action_two_flg = false;
        }
        // Read before btl_chr_clear zeroes btl_chr_flg. The bit suppresses rewards below and is
        // written back at the end.
        if ((btl_chr_flg[idx] & 33554432) != 0)
            noReward = true;
        efe_kill(edri_efe_buf_keep[idx]);
        edri_efe_buf_keep[idx] = (sbyte) -1;
        // This row offset subtracts btl_ply_max minus keep_mon_num, unlike the reward code, which
        // subtracts only btl_ply_max. With column 19 bit 256 in mode 0, an enemy number below 999
        // with kibako_open_flg clear calls get_takara_set. It leaves HP at 1, records kibako_idx
        // and returns before any death processing.
        if (mode == 0 && idx >= (int) btl_ply_max && (monster_dat_tbl[idx - ((int) btl_ply_max - (int) keep_mon_num)][19] & 256) != 0) {
            if ((int) btl_emy_no[idx - ((int) btl_ply_max - (int) keep_mon_num)] < 999) {
                if (!kibako_open_flg) {
                    get_takara_set(idx, 0);
                    btl_chr_hp[idx] = 1;
                    kibako_open_flg = true;
                    kibako_set_flg = false;
                    kibako_idx = (byte) idx;
                    return;
                }
            } else {
                // For enemy numbers 999 and up, the pattern's first entry becomes twice its third
                // entry and takara_num is cleared. Death then continues normally.
                all_ptn[((int) btl_chr_ptn[idx] << 2) + 0] = (short) ((int) all_ptn[((int) btl_chr_ptn[idx] << 2) + 2] << 1);
                takara_num = (byte) 0;
            }
        }
        if (idx < (int) btl_ply_max) {
            efe_kill(eishou_efe_buf_keep[idx]);
            eishou_efe_buf_keep[idx] = (sbyte) -1;
        }
        btl_chr_hp[idx] = 0;
        btl_chr_hp_write[idx] = 0;
        // ude_chk gets the slot minus btl_ply_max, which is negative for low slots. When it is
        // nonzero, bit 1048576 survives btl_chr_clear, which sets btl_chr_flg to 0.
        if ((int) ude_chk(idx - (int) btl_ply_max) != 0)
            keepFlg = btl_chr_flg[idx] & 1048576;
        btl_chr_clear(idx);
        if ((int) ude_chk(idx - (int) btl_ply_max) != 0)
            btl_chr_flg[idx] = keepFlg;
        // Must run before btl_chr_death is incremented, because btl_que_chr_del uses btl_chr_max
        // minus btl_chr_death as the live queue length.
        btl_que_chr_del(idx);
        btl_chr_death = (short) ((uint) btl_chr_death + 1U);
        if (idx < (int) btl_ply_max) {
            btl_ply_death = (short) ((uint) btl_ply_death + 1U);
            // scr_hensu[262 + idx] maps the slot to a stored index. The entry at 632 plus that
            // index is the one jskill_chk sets to 160 with flg2 bit 4.
            scr_hensu[632 + (int) scr_hensu[262 + idx]] = (short) 0;
            Update_Counter(474, 1);
        } else {
            // Each monster death lowers btl_mst_max and one row counter: forward_cnt for
            // btl_chr_pos 0, back_cnt otherwise.
            btl_mst_max = (short) ((uint) btl_mst_max - 1U);
            if ((int) btl_chr_pos[idx] == 0)
                forward_cnt = (byte) ((uint) forward_cnt - 1U);
            else
                back_cnt = (byte) ((uint) back_cnt - 1U);
            // No rewards at all while hoshoku_flg is set or the slot carried bit 33554432.
            if (!hoshoku_flg && !noReward) {
                int exp;
                int gold;
                // Column 13 is exp and column 14 is gold at 80 percent, both times 10 with column
                // 19 bit 2048. Example: 50 and 30 give exp 50 and gold 24, or 500 and 240 with the
                // bit.
                if ((monster_dat_tbl[idx - (int) btl_ply_max][19] & 2048) != 0) {
                    exp = (int) monster_dat_tbl[idx - (int) btl_ply_max][13] * 100 / 100 * 10;
                    gold = (int) monster_dat_tbl[idx - (int) btl_ply_max][14] * 80 / 100 * 10;
                } else {
                    exp = (int) monster_dat_tbl[idx - (int) btl_ply_max][13] * 100 / 100;
                    gold = (int) monster_dat_tbl[idx - (int) btl_ply_max][14] * 80 / 100;
                }
                // With btl_esc_flg and flg2 bit 4194304, rewards are tripled for enemy number 999
                // and doubled for any other.
                if (btl_esc_flg && (btl_chr_flg2[idx] & 4194304) != 0) {
                    if ((int) btl_emy_no[idx - (int) btl_ply_max] >= 999 && (int) btl_emy_no[idx - (int) btl_ply_max] <= 999) {
                        exp = exp * 300 / 100;
                        gold = gold * 300 / 100;
                    } else {
                        exp = exp * 200 / 100;
                        gold = gold * 200 / 100;
                    }
                }
                // scr_hensu[612] at 2 scales by 150 percent, so exp 24 becomes 36. At 3 it
                // doubles. Other values leave rewards unchanged.
                if ((int) scr_hensu[612] == 2) {
                    exp = exp * 150 / 100;
                    gold = gold * 150 / 100;
                } else if ((int) scr_hensu[612] == 3) {
                    exp += exp;
                    gold += gold;
                }
                // The over-kill bonus goes to separate totals at 5 percent per count above one.
                // over_kill_num 3 on exp 100 adds 10, and a count of 1 adds 0.
                if ((int) over_kill_num[idx] > 0) {
                    btl_get_exp_bonus += exp * (5 * ((int) over_kill_num[idx] - 1)) / 100;
                    btl_get_gold_bonus += gold * (5 * ((int) over_kill_num[idx] - 1)) / 100;
                }
                btl_get_exp += exp;
                btl_get_gold += gold;
                // Drops are attempted only while getItem holds fewer than 12. The first block adds
                // at most one item; the later extra checks retest the limit because each can add
                // another.
                if ((int) get_item_cnt < 12) {
                    int rareBonus = 0;
                    // The rare roll succeeds below rare_percentage_up, plus 25 with
                    // all_wep_soubi_chk(101). Example: 10 with the weapon gives 35 percent. It is
                    // forced when btl_act_kago_idx is 16.
                    if ((int) all_wep_soubi_chk(101) != 0)
                        rareBonus += 25;
                    if (srnd() % 100 < (int) rare_percentage_up + rareBonus || (int) btl_act_kago_idx == 16)
                        rareDrop = true;
                    // The rare branch is used only with btl_esc_flg. Without btl_esc_flg, column
                    // 16 is taken if set, else column 15, with no roll.
                    if (!rareDrop || !btl_esc_flg) {
                        if (!btl_esc_flg) {
                            if ((int) monster_dat_tbl[idx - (int) btl_ply_max][16] != -1) {
                                getItem[get_item_cnt++] = monster_dat_tbl[idx - (int) btl_ply_max][16];
                                itemGot = drop16Got = true;
                            } else if ((int) monster_dat_tbl[idx - (int) btl_ply_max][15] != -1) {
                                getItem[get_item_cnt++] = monster_dat_tbl[idx - (int) btl_ply_max][15];
                                itemGot = drop15Got = true;
                            }
                        } else {
                            // With btl_esc_flg but no rare roll, the chance starts at 10 percent:
                            // 5 at level 0, 20 at level 2, 30 at level 3. Half of successes try
                            // column 16, which needs another 10 percent roll and a nonzero level.
                            // The other half take column 15.
                            int dropRate = 10;
                            if ((int) scr_hensu[612] == 0)
                                dropRate /= 2;
                            else if ((int) scr_hensu[612] == 2)
                                dropRate *= 2;
                            else if ((int) scr_hensu[612] == 3)
                                dropRate *= 3;
                            if (srnd() % 100 < dropRate) {
                                if (srnd() % 100 < 50) {
                                    if (srnd() % 100 < 10 && (int) scr_hensu[612] != 0 && (int) monster_dat_tbl[idx - (int) btl_ply_max][16] != -1) {
                                        getItem[get_item_cnt++] = monster_dat_tbl[idx - (int) btl_ply_max][16];
                                        itemGot = drop16Got = true;
                                    }
                                } else if ((int) monster_dat_tbl[idx - (int) btl_ply_max][15] != -1) {
                                    getItem[get_item_cnt++] = monster_dat_tbl[idx - (int) btl_ply_max][15];
                                    itemGot = drop15Got = true;
                                }
                            }
                        }
                    } else {
                        // Rare branch: two chances in three for column 15. If that gave nothing,
                        // column 16 is taken when set.
                        if (srnd() % 3 < 2 && (int) monster_dat_tbl[idx - (int) btl_ply_max][15] != -1) {
                            getItem[get_item_cnt++] = monster_dat_tbl[idx - (int) btl_ply_max][15];
                            itemGot = drop15Got = true;
                        }
                        if (!itemGot && (int) monster_dat_tbl[idx - (int) btl_ply_max][16] != -1) {
                            getItem[get_item_cnt++] = monster_dat_tbl[idx - (int) btl_ply_max][16];
                            itemGot = drop16Got = true;
                        }
                    }
                    // Extra 50 percent chance at column 16 when the queue-head slot has weapon 359
                    // and btl_com_dat is 1, unless column 16 was already given in this death.
                    if ((int) get_item_cnt < 12 && (int) chr_wep_chk((int) btl_act_que_tbl[0], 359) != 0 && (int) btl_com_dat == 1 && srnd() % 100 < 50 && (!drop16Got && (int) monster_dat_tbl[idx - (int) btl_ply_max][16] != -1)) {
                        getItem[get_item_cnt++] = monster_dat_tbl[idx - (int) btl_ply_max][16];
                        itemGot = drop16Got = true;
                    }
                    // With accessory 171, one more item. Column 16 is taken at 20 percent, or
                    // always when column 15 is -1, if not already given. Otherwise column 15 is
                    // taken if not yet given.
                    if ((int) get_item_cnt < 12 && (int) all_ace_soubi_chk(171) != 0) {
                        if (!drop16Got && (int) monster_dat_tbl[idx - (int) btl_ply_max][16] != -1 && (srnd() % 100 < 20 || (int) monster_dat_tbl[idx - (int) btl_ply_max][15] == -1)) {
                            getItem[get_item_cnt++] = monster_dat_tbl[idx - (int) btl_ply_max][16];
                            itemGot = drop16Got = true;
                        } else if (!drop15Got && (int) monster_dat_tbl[idx - (int) btl_ply_max][15] != -1) {
                            getItem[get_item_cnt++] = monster_dat_tbl[idx - (int) btl_ply_max][15];
                            itemGot = drop15Got = true;
                        }
                    }
                    // Counter 597 and the rare bonus reset run whenever the drop block runs, even
                    // if no item was added.
                    Update_Counter(597, 1);
                    rare_percentage_up = (short) 0;
                }
                if (mode == 0)
                    btl_get_jyukuren_point += (short) 3;
                else
                    btl_get_jyukuren_point = (short) ((uint) btl_get_jyukuren_point + 1U);
            }
            // Applied even without rewards. Bit 32 is set after the clear, so it is not lost.
            stat_icon_draw_time[idx - (int) btl_ply_max] = (byte) 0;
            btl_chr_flg[idx] |= 32;
            btldeathTime = (sbyte) 6;
            // Killing enemy number 12 or 25 calls btl_death_set in mode 0 on every other monster
            // slot still above 0 HP. This slot is skipped because its HP is already 0. Each call
            // gives its own rewards and may take the early exit.
            if ((int) btl_emy_no[idx - (int) btl_ply_max] == 12 || (int) btl_emy_no[idx - (int) btl_ply_max] == 25) {
                for (int index = (int) btl_ply_max; index < (int) btl_chr_max; ++index) {
                    if (btl_chr_hp[index] > 0)
                        btl_death_set(index, 0);
                }
            }
            // On the first kill of an enemy number, the bit at that number plus one, still zero at
            // base 661, is set at bases 661 and 676, and scr_hensu[691] is set to 1.
            if (sint_bit_get(scr_hensu, 661, 15, (int) btl_emy_no[idx - (int) btl_ply_max] + 1) == (short) 0) {
                sint_bit_set(ref scr_hensu, 661, 15, (int) btl_emy_no[idx - (int) btl_ply_max] + 1, 1);
                sint_bit_set(ref scr_hensu, 676, 15, (int) btl_emy_no[idx - (int) btl_ply_max] + 1, 1);
                scr_hensu[691] = (short) 1;
            }
        }
        btl_chr_move_x[idx] = (short) 0;
        btl_chr_move_y[idx] = (short) 0;
        // Stores HP, now 0, into the slot's scr_hensu entry at 287 plus its mapped index.
        if (idx < (int) btl_ply_max)
            scr_hensu[287 + (int) scr_hensu[262 + idx]] = (short) btl_chr_hp[idx];
        // Restores the flags captured before btl_chr_clear, so these states persist on the dead
        // slot.
        if (noReward)
            btl_chr_flg[idx] |= 33554432;
        if (wasFlying) {
            btl_chr_flg2[idx] |= 4;
            btl_chr_stat[idx] |= 16384;
        }
        // Counter 471 gets over_kill_num minus 1. The count is then reset so a later death of this
        // slot starts from zero.
        if ((int) over_kill_num[idx] > 0)
            Update_Counter(471, (int) over_kill_num[idx] - 1);
        over_kill_num[idx] = (byte) 0;
    }
    /// <summary>
    /// Shifts the entries after idx left by one within the live length, overwriting idx. The last
    /// live cell keeps its old value. Example: [3,1,4,0] with 4 live and idx 1 becomes [3,4,0,0].
    /// </summary>
    private void btl_que_chr_del(int idx) {
        for (int index = this.que_tbl_pos_get(idx) + 1; index < (int) btl_chr_max - (int) btl_chr_death; ++index)
            btl_act_que_tbl[index - 1] = btl_act_que_tbl[index];
    }
    /// <summary>
    /// Linear search from the start that stops only on a match, so the caller must pass a slot
    /// present in the table.
    /// </summary>
    private int que_tbl_pos_get(int idx) {
        int index = 0;
        while ((int) btl_act_que_tbl[index] != idx)
            ++index;
        return index;
    }
    /// <summary>
    /// Zeroes btl_chr_flg and keeps only the masked bits of flg2 and bit 32768 of btl_chr_stat. It
    /// zeroes both sets of add modifiers, restores str, def, mnd, mdef and agl from the _keep
    /// arrays, and calls stat_counter_set with zeros for counters 0 to 27.
    /// </summary>
    private void btl_chr_clear(int idx) {
        btl_chr_flg[idx] = 0;
        btl_chr_flg2[idx] &= 322962434;
        ushort mask = 32768;
        btl_chr_stat[idx] &= (short) mask;
        btl_chr_add_str[idx] = (short) 0;
        btl_chr_add_def[idx] = (short) 0;
        btl_chr_add_agl[idx] = (short) 0;
        btl_chr_add_mnd[idx] = (short) 0;
        btl_chr_add_mdef[idx] = (short) 0;
        btl_chr_add_str2[idx] = (short) 0;
        btl_chr_add_def2[idx] = (short) 0;
        btl_chr_add_agl2[idx] = (short) 0;
        btl_chr_add_mnd2[idx] = (short) 0;
        btl_chr_add_mdef2[idx] = (short) 0;
        btl_chr_str[idx] = btl_chr_str_keep[idx];
        btl_chr_def[idx] = btl_chr_def_keep[idx];
        btl_chr_mnd[idx] = btl_chr_mnd_keep[idx];
        btl_chr_mdef[idx] = btl_chr_mdef_keep[idx];
        btl_chr_agl[idx] = btl_chr_agl_keep[idx];
        for (int index = 0; index < 28; ++index)
            stat_counter_set(idx, index, 0, 0);
    }
    /// <summary>
    /// Applies start traits to a slot from its equipment (below btl_ply_max) or its monster_dat_tbl
    /// column 19 bits. jskl_set_flg is true only while this runs.
    /// </summary>
    private void jskill_chk(int idx) {
        jskl_set_flg = true;
        if (idx < (int) btl_ply_max) {
            // stat_counter_set gives counter 15 its values, then the counter is overwritten with
            // 6, or 7 at 50 percent.
            if ((int) ace_soubi_chk(idx, 359) != 0) {
                btl_chr_flg_set(idx, 67108864);
                stat_counter_set(idx, 15, 9, 9);
                btl_chr_stat_counter[idx][15] = (byte) 6;
                if (srnd() % 100 < 50)
                    btl_chr_stat_counter[idx][15] = (byte) 7;
            }
            // Any of weapons 359, 102 and 61 or accessories 359 and 175 sets flg2 bit 2048.
            if ((int) chr_wep_chk(idx, 359) != 0 || (int) ace_soubi_chk(idx, 359) != 0 || ((int) chr_wep_chk(idx, 102) != 0 || (int) chr_wep_chk(idx, 61) != 0) || (int) ace_soubi_chk(idx, 175) != 0)
                btl_chr_flg2[idx] |= 2048;
            if ((int) chr_wep_chk(idx, 359) != 0) {
                btl_chr_flg_set(idx, 32768);
                stat_counter_set(idx, 11, 99, 99);
            }
            // When fly_down_chk returns 0 or weapon 359 is held, flg2 bit 4 and stat bit 16384 are
            // set and the mapped 632 entry becomes 160, which btl_death_set zeroes again.
            if ((int) fly_down_chk(idx) == 0) {
                btl_chr_flg2[idx] |= 4;
                btl_chr_stat[idx] |= 16384;
                scr_hensu[632 + (int) scr_hensu[262 + idx]] = (short) 160;
            } else if ((int) chr_wep_chk(idx, 359) != 0) {
                btl_chr_flg2[idx] |= 4;
                btl_chr_stat[idx] |= 16384;
                scr_hensu[632 + (int) scr_hensu[262 + idx]] = (short) 160;
            } else if ((int) chr_wep_chk(idx, 359) != 0) {
                btl_chr_flg2[idx] &= -5;
                btl_chr_stat[idx] &= -16385;
                scr_hensu[632 + (int) scr_hensu[262 + idx]] = (short) 0;
            }
            if ((int) chr_wep_chk(idx, 359) != 0)
                kyoutuu_stat_set(idx, 8, 0, 200, 0, 0);
            if ((int) ace_soubi_chk(idx, 359) != 0 || (int) ace_soubi_chk(idx, 187) != 0)
                btl_chr_flg2[idx] |= 262144;
            if ((int) chr_amr_chk(idx, 359) != 0) {
                ushort mask = 32768;
                btl_chr_stat[idx] |= (short) mask;
            }
            if ((int) ace_soubi_chk(idx, 146) != 0 || (int) ace_soubi_chk(idx, 148) != 0) {
                btl_chr_flg_set(idx, 32768);
                stat_counter_set(idx, 11, 99, 99);
            }
            if ((int) ace_soubi_chk(idx, 147) != 0 || (int) ace_soubi_chk(idx, 148) != 0) {
                btl_chr_flg_set(idx, 16777216);
                stat_counter_set(idx, 12, 99, 99);
            }
            if ((int) ace_soubi_chk(idx, 160) != 0) {
                btl_chr_flg_set(idx, 16384);
                stat_counter_set(idx, 25, 99, 99);
            }
        } else {
            // Other slots take traits only from column 19 bits: 16 sets flg2 bit 262144, 4096 sets
            // flg2 bit 4 and stat bit 16384, and 16384 sets flg2 bit 1024.
            if ((monster_dat_tbl[idx - (int) btl_ply_max][19] & 16) != 0)
                btl_chr_flg2[idx] |= 262144;
            if ((monster_dat_tbl[idx - (int) btl_ply_max][19] & 4096) != 0) {
                btl_chr_flg2[idx] |= 4;
                btl_chr_stat[idx] |= 16384;
            }
            if ((monster_dat_tbl[idx - (int) btl_ply_max][19] & 16384) != 0) {
                btl_chr_flg2[idx] |= 1024;
            } else if ((int) btl_emy_no[idx - (int) btl_ply_max] == 999) {
                btl_chr_flg2[idx] |= 268435456;
                kago_rand_num = (short) 200;
            }
        }
        jskl_set_flg = false;
    }
    /// <summary>
    /// Returns one hit's damage. Special skill effects in column 8 return early. Otherwise a
    /// physical (atk against def) or skill (mnd against mdef) base passes through
    /// add_para_hosei_dam_get, reductions, zoku_hosei_chk, a random spread and several effect
    /// scalings. The mode argument is overwritten: 1 when btl_com_dat is 2, else 0. The method also
    /// sets dam_limit_flg, half_dam_hit_flg and attack_hit_flg and clears heel_flg.
    /// </summary>
    private int btl_damage_get(int use_idx, int target_idx, int mode) {
        int def = (int) btl_chr_def[target_idx] + (int) btl_chr_def2[target_idx];
        int mnd = (int) btl_chr_mnd[use_idx];
        int mdef = (int) btl_chr_mdef[target_idx];
        int damage = 0;
        int guard = (int) btl_chr_vit[target_idx];
        int atk = (int) btl_chr_str[use_idx] + (int) btl_chr_atk2[use_idx];
        mode = !(btl_com_dat != 2) ? 1 : 0;
        bool isSkill = btl_com_dat == 2 || btl_com_dat == 9;
        if (mode == 0) {
            // Physical path: def at or below -1 misses at 70 percent, returning 0 with
            // attack_hit_flg cleared, and otherwise returns 1. If bit 256, renkei_atk_clr_flg or
            // nor_atk_cri_flg is set, def is taken as 100 and damage is computed instead.
            if ((int) btl_chr_def[target_idx] <= -1) {
                if (((int) other_flg & 256) == 0 && !renkei_atk_clr_flg[use_idx] && !nor_atk_cri_flg[target_idx]) {
                    int hit = 1;
                    if (srnd() % 100 < 70) {
                        attack_hit_flg = false;
                        hit = 0;
                    }
                    return hit;
                }
                def = 100;
            }
        } else if ((int) btl_chr_def[target_idx] == -1) {
            int hit = 1;
            if (srnd() % 100 < 70) {
                attack_hit_flg = false;
                hit = 0;
            }
            return hit;
        }
        // Effect 37 always, and 185 at column 13 percent, deal HP-based damage. Column 11 at 2
        // brings HP down to column 12 percent of max: max 1000, current 800 and 25 give 550.
        // Otherwise it deals column 7 percent of current HP (column 13 percent when column 11 is
        // 1).
        if (isSkill && (int) skill_data_tbl[skillIdxSta][8] == 37 || isSkill && (int) skill_data_tbl[skillIdxSta][8] == 185) {
            int result = 0;
            if ((int) skill_data_tbl[skillIdxSta][8] == 37 || srnd() % 100 < (int) skill_data_tbl[skillIdxSta][13]) {
                result = (int) skill_data_tbl[skillIdxSta][7];
                if ((int) skill_data_tbl[skillIdxSta][11] == 2) {
                    int limit = btl_chr_hp_max[target_idx] * (int) skill_data_tbl[skillIdxSta][12] / 100;
                    dam_limit_flg = true;
                    result = btl_chr_hp_write[target_idx] - limit;
                    if (result < 0)
                        result = 0;
                } else {
                    if ((int) skill_data_tbl[skillIdxSta][11] == 1)
                        result = (int) skill_data_tbl[skillIdxSta][13];
                    int hp = btl_chr_hp_write[target_idx];
                    result = hp * result / 100;
                    result = this.damage_counter_stop(result, 0);
                }
                // Slots at or above btl_ply_max take 0 unless btl_esc_flg. Low slots with flg bit
                // 1 take half.
                if (!btl_esc_flg && target_idx >= (int) btl_ply_max)
                    result = 0;
                if ((btl_chr_flg[target_idx] & 1) != 0 && target_idx < (int) btl_ply_max)
                    result /= 2;
            }
            // Effect 37 with column 11 at 0 returns even 0. Any other zero result falls through to
            // the normal formula, and a nonzero 185 result also sets half_dam_hit_flg.
            if ((int) skill_data_tbl[skillIdxSta][8] == 37 && (int) skill_data_tbl[skillIdxSta][11] == 0)
                return result;
            if (result != 0) {
                if ((int) skill_data_tbl[skillIdxSta][8] == 185)
                    half_dam_hit_flg = true;
                return result;
            }
        } else if (isSkill && (int) skill_data_tbl[skillIdxSta][8] == 39) {
            dam_limit_flg = true;
            int result = btl_chr_hp_write[use_idx] << 1;
            if ((int) skill_data_tbl[skillIdxSta][9] == 159 && !btl_esc_flg)
                result >>= 1;
            return result;
        }
        if (isSkill && (int) skill_data_tbl[skillIdxSta][8] == 43) {
            dam_limit_flg = true;
            return 7777;
        }
        if (isSkill && (int) skill_data_tbl[skillIdxSta][8] == 135)
            return (int) skill_data_tbl[skillIdxSta][7];
        // Effect 195 returns srnd modulo 199998 minus 99999, so a nonnegative srnd gives -99999 to
        // 99998, negatives included.
        if (isSkill && (int) skill_data_tbl[skillIdxSta][8] == 195) {
            int result = -99999 + srnd() % 199998;
            dam_limit_flg = true;
            return result;
        }
        if (isSkill && (int) skill_data_tbl[skillIdxSta][8] == 202) {
            // Column 11 times the sum of the hundreds digits of the queue-head slot's HP and
            // btl_keep_sp. Example: HP 1234, SP 567 and 10 give 10 × (2 + 5) = 70.
            int result = (int) skill_data_tbl[skillIdxSta][11] * (btl_chr_hp_write[(int) btl_act_que_tbl[0]] % 1000 / 100 + btl_keep_sp % 1000 / 100);
            dam_limit_flg = true;
            return result;
        }
        // Effect 69 leaves the target at 1 HP when btl_esc_flg is set or the target is below
        // btl_ply_max, and deals 0 otherwise.
        if (isSkill && (int) skill_data_tbl[skillIdxSta][8] == 69) {
            int result = 0;
            dam_limit_flg = true;
            if (btl_esc_flg || target_idx < (int) btl_ply_max)
                result = btl_chr_hp_write[target_idx] - 1;
            return result;
        }
        // Skill formula. power is column 7, a random value from column 7 up to but excluding
        // column 13 when column 9 is 111, or column 11 against flg2-bit-4 targets for 184.
        // Example: mnd 200, mdef 100, power 150 gives base 300 and rate 50, so 450. With mdef 400
        // the rate -100 is clamped to -50, giving 150.
        if (mode != 0 && isSkill) {
            int power = (int) skill_data_tbl[skillIdxSta][7];
            if ((int) skill_data_tbl[skillIdxSta][8] == 129) {
                damage = (int) btl_chr_hp[(int) btl_act_que_tbl[0]] / 2;
            } else {
                if ((int) skill_data_tbl[skillIdxSta][9] == 111)
                    power = srnd() % ((int) skill_data_tbl[skillIdxSta][13] - (int) skill_data_tbl[skillIdxSta][7]) + (int) skill_data_tbl[skillIdxSta][7];
                else if ((int) skill_data_tbl[skillIdxSta][8] == 184 || (int) skill_data_tbl[skillIdxSta][9] == 184) {
                    if ((btl_chr_flg2[target_idx] & 4) != 0)
                        power = (int) skill_data_tbl[skillIdxSta][11];
                }
                if (Java.IApplication.DebugMode())
                    Java.Log.debug("威力:" + (object) power);
                damage = mnd * power / 100;
                int rate = (mnd - mdef) * 100 / mnd;
                if (rate < -50)
                    rate = -50;
                damage += damage * rate / 100;
            }
            dam_limit_flg = true;
            // Skill damage later subtracts a fraction of mdef instead of vit.
            guard = (int) btl_chr_mdef[target_idx];
            damage = this.add_para_hosei_dam_get(use_idx, target_idx, damage, mode);
        } else {
            if (isSkill && (int) skill_data_tbl[skillIdxSta][8] == 129)
                damage = (int) btl_chr_hp[(int) btl_act_que_tbl[0]] / 2;
            else
                damage = atk * atk / def;
            dam_limit_flg = true;
            damage = this.add_para_hosei_dam_get(use_idx, target_idx, damage, mode);
            // For low slots, the position and flight cuts apply only when the item index at
            // scr_hensu[323 + index] is negative or its item_dat_tbl column 1 is not 1 or 2. Each
            // side at btl_chr_pos 1 takes off a fifth. Hitting a flg2-bit-4 target without the bit
            // yourself cuts damage to 70 percent, except effects 123 and 184: 200 becomes 160,
            // 128, then 89.
            if (use_idx < (int) btl_ply_max) {
                int index = (int) scr_hensu[262 + use_idx];
                if ((int) scr_hensu[323 + index] < 0 || (int) item_dat_tbl[(int) scr_hensu[323 + index]][1] != 1 && (int) item_dat_tbl[(int) scr_hensu[323 + index]][1] != 2) {
                    if ((int) btl_chr_pos[use_idx] == 1)
                        damage -= damage / 5;
                    if ((int) btl_chr_pos[target_idx] == 1)
                        damage -= damage / 5;
                    if ((btl_chr_flg2[use_idx] & 4) == 0 && (btl_chr_flg2[target_idx] & 4) != 0 && (!isSkill || (int) skill_data_tbl[skillIdxSta][8] != 123 && (int) skill_data_tbl[skillIdxSta][9] != 123 && ((int) skill_data_tbl[skillIdxSta][8] != 184 && (int) skill_data_tbl[skillIdxSta][9] != 184)))
                        damage = damage * 70 / 100;
                }
                // btl_com_dat 1 against a low slot lacking flg bit 65536 cuts damage to a fifth.
                if ((int) btl_com_dat == 1 && target_idx < (int) btl_ply_max && (btl_chr_flg[target_idx] & 65536) == 0)
                    damage /= 5;
            } else {
                // High slots always take the position and flight cuts, with no item condition.
                if ((int) btl_chr_pos[use_idx] == 1)
                    damage -= damage / 5;
                if ((int) btl_chr_pos[target_idx] == 1)
                    damage -= damage / 5;
                if ((btl_chr_flg2[use_idx] & 4) == 0 && (btl_chr_flg2[target_idx] & 4) != 0 && (!isSkill || (int) skill_data_tbl[skillIdxSta][8] != 123 && (int) skill_data_tbl[skillIdxSta][9] != 123 && ((int) skill_data_tbl[skillIdxSta][8] != 184 && (int) skill_data_tbl[skillIdxSta][9] != 184)))
                    damage = damage * 70 / 100;
            }
        }
        damage = this.zoku_hosei_chk(use_idx, target_idx, damage, 0);
        // Bit 256, renkei_atk_clr_flg or nor_atk_cri_flg branch: adds half, then a spread of plus
        // or minus a tenth, so 200 becomes 300 with -30 to 30. Low targets lose guard/4 instead of
        // guard/5.
        if (((int) other_flg & 256) != 0 || renkei_atk_clr_flg[use_idx] || nor_atk_cri_flg[target_idx]) {
            damage += damage / 2;
            int spread = srnd() % (damage / 10 * 2 + 1) - damage / 10;
            damage += spread;
            if (target_idx < (int) btl_ply_max)
                damage -= guard / 4;
            this.dam_draw_req(target_idx, 0, 3, 4, 0);
        } else {
            int spread;
            // Effects 218, 213 and 248 narrow the spread to a thirtieth: 300 gives -10 to 10.
            if (isSkill && ((int) skill_data_tbl[skillIdxSta][8] == 218 || (int) skill_data_tbl[skillIdxSta][9] == 218 || ((int) skill_data_tbl[skillIdxSta][8] == 213 || (int) skill_data_tbl[skillIdxSta][9] == 213) || ((int) skill_data_tbl[skillIdxSta][8] == 248 || (int) skill_data_tbl[skillIdxSta][9] == 248)))
                spread = srnd() % (damage / 30 * 2 + 1) - damage / 30;
            else
                spread = srnd() % (damage / 10 * 2 + 1) - damage / 10;
            damage += spread;
            if (target_idx < (int) btl_ply_max)
                damage -= guard / 5;
        }
        if ((btl_chr_flg[target_idx] & 1) != 0 && target_idx < (int) btl_ply_max)
            damage >>= 1;
        // Effect 22 skips damage_counter_stop. Column 11 at 0 or 3 and up forces at least 1.
        // Column 11 at 1 returns current SP capped at column 12 percent of max SP, with a cap of 0
        // or less becoming 1: max 200, 30 and SP 100 give 60.
        if (isSkill && (int) skill_data_tbl[skillIdxSta][8] == 22) {
            if ((int) skill_data_tbl[skillIdxSta][11] == 0 || (int) skill_data_tbl[skillIdxSta][11] >= 3) {
                if (damage <= 0)
                    damage = 1;
            } else if ((int) skill_data_tbl[skillIdxSta][11] == 1) {
                int limit = btl_chr_sp_max[target_idx] * (int) skill_data_tbl[skillIdxSta][12] / 100;
                damage = btl_chr_sp_write[target_idx] < limit ? btl_chr_sp_write[target_idx] : (limit <= 0 ? 1 : limit);
            }
        } else
            damage = this.damage_counter_stop(damage, 0);
        // heel_flg flips the sign once and is cleared, so it affects only this call.
        if (heel_flg) {
            damage *= -1;
            heel_flg = false;
        }
        // With flg2 bit 512 and btl_com_dat 1, damage scales to btl_chr_tame_per percent.
        if ((btl_chr_flg2[use_idx] & 512) != 0 && (int) btl_com_dat == 1)
            damage = damage * (int) btl_chr_tame_per[use_idx] / 100;
        if (isSkill) {
            if ((int) skill_data_tbl[skillIdxSta][8] == 236 || (int) skill_data_tbl[skillIdxSta][9] == 236) {
                if (target_idx >= (int) btl_ply_max && !btl_esc_flg)
                    damage /= 2;
            }
            if ((int) skill_data_tbl[skillIdxSta][8] == 237 || (int) skill_data_tbl[skillIdxSta][9] == 237) {
                int index = (int) scr_hensu[262 + use_idx];
                // Multiplies damage by the user's scr_hensu entry at 282 plus its mapped index,
                // plus one, so 0 keeps damage as it is.
                damage *= (int) scr_hensu[282 + index] + 1;
            }
            if ((int) skill_data_tbl[skillIdxSta][8] == 234 || (int) skill_data_tbl[skillIdxSta][9] == 234) {
                if (srnd() % 100 < 20)
                    damage = damage * 120 / 100;
            }
            if ((int) skill_data_tbl[skillIdxSta][8] == 235 || (int) skill_data_tbl[skillIdxSta][9] == 235) {
                if ((int) btl_chr_pos[target_idx] == 1)
                    damage = damage * 125 / 100;
            }
            // Scales by shouhi_sp over max SP: spending 50 of 200 quarters the damage.
            if ((int) skill_data_tbl[skillIdxSta][8] == 240 || (int) skill_data_tbl[skillIdxSta][9] == 240)
                damage = damage * talveliaCanvas.shouhi_sp / (int) btl_chr_sp_max[use_idx];
        }
        // Targets with flg2 bit 2 are protected by the two slots right after btl_ply_max: both
        // alive halve the damage, one alive cuts it to 75 percent.
        if ((btl_chr_flg2[target_idx] & 2) != 0) {
            if ((int) btl_chr_hp[(int) btl_ply_max] > 0 && (int) btl_chr_hp[(int) btl_ply_max + 1] > 0)
                damage = damage * 50 / 100;
            else if ((int) btl_chr_hp[(int) btl_ply_max] > 0 || (int) btl_chr_hp[(int) btl_ply_max + 1] > 0)
                damage = damage * 75 / 100;
        }
        return damage;
    }
    /// <summary>
    /// Scales damage by rate percent, starting at 100, only when a low slot hits a high slot. Each
    /// count adds 20 only when btl_mst_zoku matches 3, 2 or 1, and effects 244, 245, 243 and 246
    /// add counts again. Example: zoku3Cnt 2 against zoku 3 gives 140. mode 1 also calls
    /// kyoutuu_stat_set for each nonzero count and sets attack_hit_flg.
    /// </summary>
    private int zoku_hosei_chk(int use_idx, int target_idx, int damage, int mode) {
        int rate = 100;
        int zoku3Cnt = 0;
        int zoku2Cnt = 0;
        int zoku1Cnt = 0;
        bool isSkill = false;
        if (btl_com_dat == 2 || btl_com_dat == 9)
            isSkill = true;
        if (use_idx < (int) btl_ply_max && target_idx >= (int) btl_ply_max) {
            // Weapon counts apply only for btl_com_dat 1. Accessory results are added for any
            // command.
            if ((int) btl_com_dat == 1) {
                if ((int) chr_wep_chk(use_idx, 58) != 0 || (int) chr_wep_chk(use_idx, 90) != 0)
                    ++zoku3Cnt;
                if ((int) chr_wep_chk(use_idx, 60) != 0)
                    ++zoku2Cnt;
                if ((int) chr_wep_chk(use_idx, 88) != 0)
                    ++zoku1Cnt;
            }
            // Weapon 92 adds 100 points against any nonzero btl_mst_zoku.
            if ((int) chr_wep_chk(use_idx, 92) != 0 && (int) btl_mst_zoku[target_idx - (int) btl_ply_max] != 0)
                rate += 100;
            zoku3Cnt += (int) ace_soubi_chk(use_idx, 166);
            if ((int) btl_mst_zoku[target_idx - (int) btl_ply_max] == 3)
                rate += 20 * zoku3Cnt;
            zoku2Cnt += (int) ace_soubi_chk(use_idx, 167);
            if ((int) btl_mst_zoku[target_idx - (int) btl_ply_max] == 2)
                rate += 20 * zoku2Cnt;
            zoku1Cnt += (int) ace_soubi_chk(use_idx, 168);
            if ((int) btl_mst_zoku[target_idx - (int) btl_ply_max] == 1)
                rate += 20 * zoku1Cnt;
            if (isSkill) {
                if ((int) skill_data_tbl[skillIdxSta][8] == 244 || (int) skill_data_tbl[skillIdxSta][9] == 244)
                    rate += 20 * zoku3Cnt;
                if ((int) skill_data_tbl[skillIdxSta][8] == 245 || (int) skill_data_tbl[skillIdxSta][9] == 245)
                    rate += 20 * zoku2Cnt;
                if ((int) skill_data_tbl[skillIdxSta][8] == 243 || (int) skill_data_tbl[skillIdxSta][9] == 243)
                    rate += 20 * zoku1Cnt;
                if ((int) skill_data_tbl[skillIdxSta][8] == 246 || (int) skill_data_tbl[skillIdxSta][9] == 246)
                    rate += 20 * (zoku3Cnt + zoku2Cnt + zoku1Cnt);
            }
            if (mode == 1) {
                if (zoku3Cnt > 0) {
                    kyoutuu_stat_set(target_idx, 13, 0, zoku3Cnt * 10, 5, 0);
                    attack_hit_flg = true;
                }
                if (zoku2Cnt > 0) {
                    kyoutuu_stat_set(target_idx, 10, 0, zoku2Cnt * 10, 5, 0);
                    attack_hit_flg = true;
                }
                if (zoku1Cnt > 0) {
                    kyoutuu_stat_set(target_idx, 9, 0, zoku1Cnt * 10, 5, 0);
                    attack_hit_flg = true;
                }
            }
        }
        return damage = damage * rate / 100;
    }
    /// <summary>
    /// Rolls evasion for idx attacking target: 2 percent, 100 with armor 124, plus 33 with
    /// accessory 156. Only on a non-evade does it roll 4 percent, or 100 with weapon 359 or
    /// accessory 149, for other_flg bit 256, which btl_damage_get reads.
    /// </summary>
    private void atk_hit_chk(int idx, int target, int mode) {
        int criRate = 4;
        int evadeRate = 2;
        if ((int) chr_wep_chk(idx, 359) != 0 || (int) ace_soubi_chk(idx, 149) != 0)
            criRate = 100;
        if ((int) chr_amr_chk(target, 124) != 0)
            evadeRate = 100;
        if ((int) ace_soubi_chk(target, 156) != 0)
            evadeRate += 33;
        // Bit 256 and the per-target flags are cleared before rolling so an earlier hit's result
        // does not carry over.
        other_flg &= (short) -257;
        nor_atk_hit_flg[target] = false;
        nor_atk_cri_flg[target] = false;
        attack_hit_flg = true;
        if (srnd() % 100 < evadeRate)
            attack_hit_flg = false;
        else if (srnd() % 100 < criRate)
            other_flg |= (short) 256;
        // A target with any btl_chr_stat bit in 3328 is always hit, but an evaded roll has already
        // skipped the bit-256 roll.
        if ((btl_chr_stat[target] & 3328) != 0)
            attack_hit_flg = true;
        // Short-circuit order means renkei_set runs only for a low slot in mode 0 whose hit landed
        // on a high slot while other_flg bit 8 was clear. A nonzero result queues
        // item_kouka_msg_set(170, 0).
        if (idx < (int) btl_ply_max && ((int) other_flg & 8) == 0 && (mode == 0 && attack_hit_flg) && (target >= (int) btl_ply_max && (int) this.renkei_set(target) != 0))
            this.item_kouka_msg_set(170, 0);
    }
}

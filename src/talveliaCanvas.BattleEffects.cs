/*
 * Keeps per-item counts in the shared scr_flg array and draws the battle-side results of item use,
 * status-changing skills and laser or missile attacks. item_chk is the counting entry point:
 * callers set item_chk_cnt first, and it puts that field back to 1 on return; item_dat_get and
 * item_dat_set read and write the same slots only in debug mode. stat_chg_draw shares out the
 * damage a status skill left in btl_damage_point, while btl_efe_draw is called repeatedly and does
 * different work at btlaniTime values 3, 2, 1 and 0, usually setting btl_pha to 32 on its final
 * step. The methods pass results to each other through fields such as btl_damage_point, other_flg,
 * dam_draw_position, nor_atk_hit_flg and the wait counters, and efe_end_chk holds item effects
 * back until no queued effect remains.
 */
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour {
    /// <summary>
    /// Adds (flg 1), removes (flg 0) or only tests (flg 2) item_chk_cnt units of item num. It
    /// returns 1 when the stored count ends positive and, for flg 2, is at least item_chk_cnt;
    /// otherwise it returns 0. It also writes a held-state code to scr_flg[2]: 2 at or above
    /// STATUS_KCHECK_NOCHECK, 1 for a lower positive count, 0 for none.
    /// </summary>
    int item_chk(int num, int flg)
    {
        int  i, j;
        // keep_num keeps the caller's item number, because num is rebased below for items from 190
        // up, while the name table, the held list and the category code all need the unrebased
        // number.
        int  keep_num = num;
        bool ret_hict = true;
        int sta_num = 0;
        int sta_flg = 0;
        // a is the base index into scr_flg; items below 190 are stored at 560 + num.
        int a = 560;

        // With flg 1 and num 0, the item number is taken from scr_hensu[489] and that slot is
        // cleared, so a pending item is added only once; a second such call finds 0 there and adds
        // item 0.
        if (1 == flg && 0 == num)
        {
            // 全取得アイテム数
            num = scr_hensu[489];
            keep_num = num;
            scr_hensu[489] = 0;
        }

        // Items from 190 up use a separate block: item 195 maps to scr_flg[500 + 5] =
        // scr_flg[505], while item 10 maps to scr_flg[560 + 10] = scr_flg[570].
        if (num >= 190)
        {
            a   = 500;
            num -= 190;
        }

        if (flg == 1) {
            // A non-positive item_chk_cnt changes nothing here and only writes a debug-mode log
            // line; the rest of the method still runs.
            if (item_chk_cnt > 0) {
                // ゴミ対策！
                if (scr_flg[a + num] == 0 || have_item_list_chk(keep_num) == 0) {
                    // 再戦防止機能 キーアイテム無しの場合は格納しない
                    if (keep_num < 50 || keep_num >= 190) {
                        // The held list gets the item only when its stored count was zero or
                        // have_item_list_chk does not find it, and only for numbers below 50 or
                        // from 190 up; numbers 50 to 189 are counted but never added here.
                        have_item_list_add(keep_num);
                    }
                }

                // The slot is read through & 255 so the signed byte counts as 0 to 255 before
                // adding; for example, a count of 3 plus item_chk_cnt 2 gives 5, and any sum above
                // STATUS_KCHECK_NOCHECK is capped to it.
                j = (scr_flg[a + num] & 255) + item_chk_cnt;
                if (j > STATUS_KCHECK_NOCHECK) {
                    j = STATUS_KCHECK_NOCHECK;
                }

                // The capped count is stored back as a signed byte in the same slot the name
                // lookup below refers to.
                scr_flg[a + num] = (sbyte)j;
            }
            else {
                if (Java.IApplication.DebugMode()) {
                    Java.Log.debug("----item_chk関数で引数エラー : item_chk_cnt=" + item_chk_cnt);
                }
            }
        }
        else if (flg == 0) {
            if (item_chk_cnt > 0) {
                // Removal subtracts item_chk_cnt; removing 4 from a count of 3 gives -1, which is
                // floored to 0 rather than stored.
                j = (scr_flg[a + num] & 255) - item_chk_cnt;
                if (j <= 0) {
                    scr_flg[a + num] = 0;
                    // The highlight reset happens only when the count reaches zero and only for
                    // items outside 50 to 189, matching the range that the add path puts into the
                    // held list.
                    if(keep_num < 50 || keep_num >= 190) {
                        // キー系アイテムでない場合にのみ、ハイライト情報の削除
                        have_item_list_reset();
                    }
                }
                else {
                    // A count that stays positive is capped again before storing, since the & 255
                    // read can exceed STATUS_KCHECK_NOCHECK even after subtracting.
                    if (j > STATUS_KCHECK_NOCHECK) {
                        j = STATUS_KCHECK_NOCHECK;
                    }

                    scr_flg[a + num] = (sbyte)j;
                }
            }
            else {
                if (Java.IApplication.DebugMode()) {
                    Java.Log.debug("----item_chk関数で引数エラー : item_chk_cnt=" + item_chk_cnt);
                }
            }
        }

        // Add and remove both copy the item name for the message and write a category code to
        // scr_hensu[259]; a test with flg 2 leaves both untouched.
        if (flg != 2) {
            // メッセージ表示のためにアイテム名コピー
            chrMakChk = true;
            code_put_work_str[0] = item_nam_tbl[keep_num];

            // The loop stops at the first of the five item_base_tbl entries that is above
            // keep_num, so i - 1 names the category whose base the item lies at or beyond.
            for (i=0; i<5; i++) {
                if (keep_num < item_base_tbl[i])
                    break;
            }
            // The high byte holds the category and the low byte the offset from its base: an item
            // lying between item_base_tbl[1] and item_base_tbl[2] gives (1 << 8) | (keep_num -
            // item_base_tbl[1]). If no entry exceeds keep_num, i ends at 5 and category 4 is used.
            scr_hensu[259] = (short)(((i - 1) << 8) | (keep_num - item_base_tbl[i - 1]));
        }

        // システム格納テーブルに追記
        if (scr_flg[a + num] >= STATUS_KCHECK_NOCHECK) {
            // The state code reads the slot as a signed value; a zero or negative reading makes
            // the result 0 and leaves the code at 0.
            sta_num = 2;
        }
        else if (scr_flg[a + num] > 0) {
            sta_num = 1;
        }
        else {
            ret_hict = false;
        }
        sta_flg = scr_flg[a + num];

        // A flg 2 test also fails when fewer than item_chk_cnt units are held; for example, a
        // count of 1 tested with item_chk_cnt 2 returns 0 even though the item is held.
        if (flg == 2 && sta_flg < item_chk_cnt) {
            ret_hict = false;
        }

        // scr_flg[2] carries the held-state code out to callers alongside the return value.
        scr_flg[2] = (sbyte)sta_num;
        // Resetting to 1 means the next call counts a single unit unless its caller sets
        // item_chk_cnt again.
        item_chk_cnt = 1;
        return ret_hict ? 1 : 0;
    }
    /// <summary>
    /// Returns the raw stored count of item num as 0 to 255, using the same slot mapping as
    /// item_chk: 190 and up at 500 + (num - 190), others at 560 + num.
    /// </summary>
    int item_dat_get(int num)
    {
        // リリース時は常に【０】を返却
        if (!Java.IApplication.DebugMode()) {
            return 0;
        }

        int a;
        if (num >= 190)
        {
            a = 500 + (num - 190);
        }
        else
        {
            a = 560 + num;
        }

        return scr_flg[a] & 255;
    }
    /// <summary>
    /// Writes a raw count for item num in debug mode, keeping only the low eight bits of dat, so
    /// 300 is stored as 44; unlike item_chk, it applies no cap at STATUS_KCHECK_NOCHECK.
    /// </summary>
    void item_dat_set(int num, int dat)
    {
        // リリース時にはスルー
        if (!Java.IApplication.DebugMode())
        {
            return;
        }
        int a;
        if (num >= 190)
        {
            a = 500 + (num - 190);
        }
        else
        {
            a = 560 + num;
        }

        scr_flg[a] = (sbyte)(dat & 255);

        // The held list is rebuilt from the counts right after the write so that highlights match
        // the new value.
        have_item_list_init();
    }
    /// <summary>
    /// Draws a cursor box as two mirrored vertical gradients that meet in the middle. Mode 0 picks
    /// its colour row from cur_col_idx_tbl[0] by sysTim % 4, so the colour steps through four
    /// entries as sysTim advances; any other mode uses fixed colour row 3.
    /// </summary>
    public static void cur_disp(int x, int y, int wh, int ht, int mode)
    {
        int i, ht1;
        int grad_flg = mode;

        if (mode == 0) {
            i = cur_col_idx_tbl[mode][sysTim % 4];
        }
        else{
            i = 3;
        }
        // The lower band gets ht - ht1 rows so that odd heights are fully covered: ht 9 gives an
        // upper band of 4 rows and a lower band of 5.
        ht1 = ht >> 1;
        // The upper band fades from colour 0 to colour 1 and the lower band fades back from 1 to
        // 0, so the box is lightest or darkest at its centre line.
        gradation(x, y,       wh, ht1,      cur_col_tbl[i][0],cur_col_tbl[i][1]);
        gradation(x, y + ht1, wh, ht - ht1, cur_col_tbl[i][1],cur_col_tbl[i][0]);

    }
    /// <summary>
    /// Shows the damage carried by a status-changing skill (type 22 in column 8 of skill_data_tbl),
    /// then clears btlaniTime and btl_damage_point. The stored damage is negated into keep_point,
    /// so a negative btl_damage_point becomes a positive amount to share among targets.
    /// </summary>
    public void stat_chg_draw(int idx)
    {
        int i, dam_point, target_count = 0;
        int target_num   =  0;
        int target_idx   =  0;
        int target_max_c =  0;
        int snd_wait;
        int hantei;
        // スキルのダメージぶんを記録
        int keep_point = btl_damage_point * -1;

        // btl_pha is set to 32 up front, whatever the skill type, so the phase moves on even when
        // nothing is drawn.
        btl_pha = 32;
        if (skill_data_tbl[skillIdxSta][8] == 22) {
            // 状態異常スキルの場合はダメージを受けているキャラクターを対象にする
            Attack_Target = btl_act_que_tbl[0];
            // Column 11 at 4 or above is treated as whole-side; the side scanned is the one
            // containing the acting character, players 0 to btl_ply_max - 1 or enemies btl_ply_max
            // to btl_chr_max - 1.
            if (skill_data_tbl[skillIdxSta][11] >=4) {
                // 全体攻撃の場合
                i = 0;
                target_max_c = btl_ply_max;
                snd_wait = 0;
                hantei = 0;

                // target_count, the number of living characters on the scanned side, is the
                // divisor for every share below.
                target_count = living_chr_get(0);

                if (btl_act_que_tbl[0] >= btl_ply_max) {
                    i = btl_ply_max;
                    target_max_c = btl_chr_max;
                    target_count = living_chr_get(1);
                }

                for (; i < target_max_c; i++) {
                    target_num = i;
                    hantei = 0;

                    // With reflection active on idx and command 2, each member other than the
                    // actor shows a reflect effect for 3 and the hit is redirected to the actor;
                    // each redirect adds 5 to the wait via hantei (5, 10, 15 and so on), so the
                    // figures appear one after another.
                    if (reflect_chk(idx) != 0)
                    {
                        if (i != btl_act_que_tbl[0] && btl_com_dat == 2)
                        {
                            // レフレクトが掛かっているのでエフェクト表示
                            btl_ref_draw_time[target_num] = 3;
                            target_num = btl_act_que_tbl[0];
                            snd_wait += 5;
                            hantei = snd_wait;
                        }
                    }

                    // Dead characters and those with flag bit 524288 get no display at all.
                    if (btl_chr_hp[target_num] > 0 && (btl_chr_flg[target_num] & 524288) == 0) {
                        if(!btl_auto_flg && sys_save[9] == 1)
                        {
                            // 戦闘効果Ａ
                            battle_efe_idx = (short)efe_req(0, 75, 0, 0, target_num + 1, 4, 0);
                        }
                        // When ace_shade_chk is nonzero or there is no stored damage, a zero
                        // figure with code 4 is drawn instead of a share.
                        if (ace_shade_chk(target_num) == 0 && keep_point != 0)
                        {
                            if (skill_data_tbl[skillIdxSta][11] == 5)
                            {
                                // Type 5 shows a quarter share as type 1: keep_point 120 over 3
                                // targets gives 120 / 4 / 3 = 10; any share at or below 0 is shown
                                // as 1.
                                dam_point = keep_point / 4 / target_count;
                                if (dam_point <= 0)
                                {
                                    dam_point = 1;
                                }
                                dam_draw_req(target_num, dam_point, 1, 7, 15 + hantei);
                            }
                            else
                            {
                                // Other types split evenly: 120 over 3 targets shows 40 as type 0.
                                // Type 6 adds a second figure of that share >> 2, here 10, as type
                                // 1 with a wait 8 higher.
                                dam_point = keep_point / target_count;
                                if (dam_point <= 0)
                                {
                                    dam_point = 1;
                                }
                                dam_draw_req(target_num, dam_point, 0, 7, 15 + hantei);
                                if (skill_data_tbl[skillIdxSta][11] == 6)
                                {
                                    dam_point = (keep_point / target_count) >> 2;
                                    if (dam_point <= 0)
                                    {
                                        dam_point = 1;
                                    }
                                    dam_draw_req(target_num, dam_point, 1, 7, 23 + hantei);
                                }
                            }
                        }
                        else
                        {
                            dam_draw_req(target_num, 0, 0, 4, 15 + hantei);
                        }
                    }
                }
                // The sound is requested once after the loop rather than per target, and only for
                // positive damage.
                if (keep_point > 0)
                {
                    snd_req_set(14, 15);
                }
            }

            // Column 11 equal to 3 shows the effect on the acting character only and discards
            // keep_point.
            if (skill_data_tbl[skillIdxSta][11] == 3) {
                // 単体敵味方攻撃
                if (!btl_auto_flg && sys_save[9] == 1)
                {
                    // 戦闘効果Ａ
                    battle_efe_idx = (short)efe_req(0, 75, 0, 0, btl_act_que_tbl[0] + 1, 4, 0);
                }
                snd_req_set(14, 5);

                keep_point = 0;
            }
            else if (keep_point > 0 && target_count == 0) {
                if (!btl_auto_flg && sys_save[9] == 1)
                {
                    // 戦闘効果Ａ
                    battle_efe_idx = (short)efe_req(0, 75, 0, 0, btl_act_que_tbl[0] + 1, 4, 0);
                }
                snd_req_set(14, 5);
            }
        }

        // Both are cleared so that a later call does not show the same damage again.
        btlaniTime = 0;
        btl_damage_point = 0;

    }
    /// <summary>
    /// Resolves one step of the current battle effect on character idx: case 14 applies a used
    /// item, cases 13 and 20 show a laser or missile hit for attack number atk_num. Which work runs
    /// depends on btlaniTime, and the final work at 0 sets btl_pha to 32. Fields kept across calls,
    /// such as other_flg, nor_atk_hit_flg, nor_atk_cri_flg, dam_draw_position and keep_atk_wait,
    /// link the steps together.
    /// </summary>
    public void btl_efe_draw(int idx, int atk_num)
    {
        int  i, j;
        int  ira_ritu = 0, status_num = 0;
        int setAttTarget  = 0;
        int effTarget     = 0;
        // setAtkWait and keep_snd copy the field values at entry; later changes to the fields in
        // this call do not affect the waits these copies supply.
        int setAtkWait   = (int)keep_atk_wait;
        int keep_snd        = keep_snd_wait;
        int att_point, stat_py = 0;

        // Nothing is done only when every condition fails together: btlemyTime is nonzero, the
        // actor and idx are both enemies, idx has no HP, auto play is off and sys_save[9] is
        // nonzero.
        if (btlemyTime == 0 || btl_act_que_tbl[0] < btl_ply_max || btl_chr_hp[idx] > 0 || idx < btl_ply_max || btl_auto_flg || sys_save[9] == 0) {
            // 自分のターンか自動かオート

            int drawX = btl_chr_down_x[idx];
            int drawY = btl_chr_down_y[idx] - (btl_chr_height[idx] >> 1);

            switch (btl_effect) {
            case 14:                    // 道具使用
                // Item use waits until btlaniTime is 0 and efe_end_chk finds no effect still
                // queued; until then, each call does nothing for this case.
                if (0 == btlaniTime && efe_end_chk()) {
                    attack_hit_flg = true;
                    if (btl_chr_def[idx] == -1)
                    {
                        //  属性で消滅した場合はスルー
                        dam_draw_req(idx, 0, 0, 4, 0);
                        btl_pha = 32;
                    }
                    else if (btl_chr_hp[idx] > 0)
                    {
                        // dam_draw_position is reset so the item's figures start at the first draw
                        // slot.
                        dam_draw_position = 0;
                        // btl_damage_point of -1, with item flag 0x00400000 clear and no status
                        // cure (get_item_heal kind 3 is 0), selects the status path; any other
                        // combination takes the heal path. In the status path, the else-if chain
                        // over column 1 of item_effect_no_tbl applies only the first matching bit,
                        // in the order written.
                        if (btl_damage_point == -1 && ((item_effect_no_tbl[have_item_list[itemIdx]][1] & 0x00400000) == 0) && (get_item_heal(have_item_list[itemIdx], 3) == 0))
                        {
                            btl_pha = 32;
                            if ((item_effect_no_tbl[have_item_list[itemIdx]][1] & 0x200) != 0)
                            {
                                // 形態変化がある場合は初段キャンセル(ＨＰ回復にはかかわらず)
                                dam_draw_req(idx, 0, 0, 4, 0);
                            }
                            else if ((item_effect_no_tbl[have_item_list[itemIdx]][1] & 0x1000) != 0)
                            {
                                // Column 2 of the item entry is passed on as ira_ritu; the next
                                // four branches differ only in the status code (0x0c, 0x0d, 0x0b,
                                // 0x0e) and the index argument (1, 2, 0, 3).
                                ira_ritu = item_effect_no_tbl[have_item_list[itemIdx]][2];
                                //毒無効チェック
                                para_chg_dat_set(idx, ira_ritu, 0, 1, 5, 0x08, 0x0c, 40, 1);
                            }
                            else if ((item_effect_no_tbl[have_item_list[itemIdx]][1] & 0x2000) != 0)
                            {
                                ira_ritu = item_effect_no_tbl[have_item_list[itemIdx]][2];
                                //自爆無効チェック
                                para_chg_dat_set(idx, ira_ritu, 0, 2, 5, 0x08, 0x0d, 40, 1);
                            }
                            else if ((item_effect_no_tbl[have_item_list[itemIdx]][1] & 0x4000) != 0)
                            {
                                ira_ritu = item_effect_no_tbl[have_item_list[itemIdx]][2];
                                // 麻痺
                                para_chg_dat_set(idx, ira_ritu, 0, 0, 5, 0x08, 0x0b, 40, 1);
                            }
                            else if ((item_effect_no_tbl[have_item_list[itemIdx]][1] & 0x8000) != 0)
                            {
                                ira_ritu = item_effect_no_tbl[have_item_list[itemIdx]][2];
                                // 眠り
                                para_chg_dat_set(idx, ira_ritu, 0, 3, 5, 0x08, 0x0e, 40, 1);
                            }
                            else if ((item_effect_no_tbl[have_item_list[itemIdx]][1] & 0x20000) != 0)
                            {
                                //  解毒
                                ref_ere_del(idx);
                                // Curing poison calls ref_ere_del, sets flag bit 8192 and starts a
                                // status counter display for idx.
                                btl_chr_flg_set(idx, 8192);
                                stat_counter_set(idx, 6, 2, 4);
                            }
                            else if ((item_effect_no_tbl[have_item_list[itemIdx]][1] & 0x80) != 0)
                            {
                                //  解麻痺
                                btl_chr_flg_set(idx, 16384);
                                stat_counter_set(idx, 0x19, 2, 2);
                            }
                            else if ((item_effect_no_tbl[have_item_list[itemIdx]][1] & 0x0010000) != 0)
                            {
                                // Each use raises rare_percentage_up by 25, capped at 100, so a
                                // value of 80 becomes 100 rather than 105.
                                rare_percentage_up = (short)(rare_percentage_up + 25);
                                if (rare_percentage_up > 100)
                                {
                                    rare_percentage_up = 100;
                                }
                                btl_target_reset();
                            }
                            else if ((item_effect_no_tbl[have_item_list[itemIdx]][1] & 0x40000000) != 0)
                            {
                                // Column 2 chooses the battle-end bonus: zero sets the experience
                                // flag, and any other value sets the gold flag.
                                if (item_effect_no_tbl[have_item_list[itemIdx]][2] == 0)
                                {
                                    //戦闘終了時経験値アップ
                                    btl_exp_up_flg = true;
                                }
                                else
                                {
                                    //戦闘終了時ゴールドアップ
                                    btl_gold_up_flg = true;
                                }
                                btl_target_reset();
                            }
                            else if ((item_effect_no_tbl[have_item_list[itemIdx]][1] & 0x20000000) != 0)
                            {
                                // 反射
                                kyoutuu_stat_set(idx, 0x08, 0, item_effect_no_tbl[have_item_list[itemIdx]][2], 0, 1);
                            }
                            else if ((item_effect_no_tbl[have_item_list[itemIdx]][1] & 0x10000000) != 0)
                            {
                                // 攻撃かわし
                                kyoutuu_stat_set(idx, 0x0b, 0, item_effect_no_tbl[have_item_list[itemIdx]][2], 0, 1);
                            }
                            else if ((item_effect_no_tbl[have_item_list[itemIdx]][1] & 0x00200000) != 0) {
                                // 飛行状態制御
                                if ((btl_chr_flg2[idx] & 4) == 0) {
                                    // Flight sets bit 4 in btl_chr_flg2 and bit 16384 in
                                    // btl_chr_stat together, and landing clears both, so the two
                                    // flags stay in step.
                                    btl_chr_flg2[idx] = btl_chr_flg2[idx] | 4;                           // 飛行状態
                                    btl_chr_stat[idx] = (short)(btl_chr_stat[idx] | 16384);

                                    if (idx < btl_ply_max) {
                                        // For players, the entry at scr_hensu[632 + scr_hensu[262
                                        // + idx]] is set to 160 while flying and back to 0 on
                                        // landing; scr_hensu[262 + idx] selects which entry.
                                        scr_hensu[632 + scr_hensu[262 + idx]] = 160;                                            // レーザーなし
                                    }
                                }
                                else if (fly_down_chk(idx) != 0) {
                                    // Landing happens only when fly_down_chk returns nonzero;
                                    // otherwise the cannot-land effect with code 7 is drawn and
                                    // the flags stay set.
                                    btl_chr_flg2[idx] = btl_chr_flg2[idx] & (~4);
                                    btl_chr_stat[idx] = (short)(btl_chr_stat[idx] & (~16384));

                                    if (idx < btl_ply_max) {
                                        scr_hensu[632 + scr_hensu[262 + idx]] = 0;
                                    }
                                }
                                else {
                                    // 著陸不能エフェクト
                                    dam_draw_req(idx, 0, 0, 4, 7);
                                }
                            }else {
                                // An item with none of the bits above resets statuses according to
                                // column 2 and then re-runs jskill_chk on idx.
                                btl_statu_reset(idx, item_effect_no_tbl[have_item_list[itemIdx]][2]);
                                jskill_chk(idx);
                            }

                            btl_chr_flg[btl_act_que_tbl[0]] &= (~268435456);        // 三人目の敵に作用防止

                            snd_req_sub(14, 1);
                        }else{
                            // isHeal records whether any of the three heal kinds applied, so a
                            // single sound plays for any combination of HP, EN and status
                            // recovery.
                            bool isHeal = false;
                            // 道具回復
                            if (get_item_heal(have_item_list[itemIdx], 1) > 0)
                            {
                                // ＨＰ回復
                                dam_draw_req(idx, get_item_heal(have_item_list[itemIdx], 1), 0, 4, 0);
                                isHeal = true;
                            }
                            if (get_item_heal(have_item_list[itemIdx], 2) > 0)
                            {
                                // ＥＮ回復
                                dam_draw_position = 0;
                                // The EN figure is drawn as type 1 with wait 4, so it follows the
                                // HP figure drawn as type 0.
                                dam_draw_req(idx, get_item_heal(have_item_list[itemIdx], 2), 1, 4, 4);
                                isHeal = true;
                            }
                            if (get_item_heal(have_item_list[itemIdx], 3) > 0)
                            {
                                // 状態異常	
                                bad_stat_del(idx, get_item_heal(have_item_list[itemIdx], 3));
                                isHeal = true;
                            }

                            if (isHeal)
                            {
                                snd_req_sub(14, 1);
                            }
                            else if ((item_effect_no_tbl[have_item_list[itemIdx]][1] & 0x00000400) != 0)
                            {
                                // メテオブレイク
                                attack_hit_flg = true;
                                // Damage is dealt unless target flag bit 1073741824 is set or
                                // column 3 of the current skill is 12; the value from
                                // btl_damage_get is drawn negated as type 22.
                                if ((btl_chr_flg[idx] & 1073741824) == 0 && skill_data_tbl[skillIdxSta][3] != 12)
                                {
                                    btl_damage_point = btl_damage_get(btl_act_que_tbl[0], idx, 1);
                                    dam_draw_req(idx, btl_damage_point * -1, 22, 7, 0);
                                    if (btl_damage_point != 0)
                                    {
                                        skl_combo_num_add(setAttTarget);
                                    }
                                    snd_req_sub(13, 1);
                                    dam_ani_time = 4;
                                }
                                // If attack_hit_flg is false after the damage calls, a miss figure
                                // with code 10 is drawn.
                                if (!attack_hit_flg)
                                {
                                    dam_draw_req(idx, 0, 0, 4, 10);
                                }
                            }
                            // Every heal-path outcome, healed or not, ends the item step by
                            // setting the phase.
                            btl_pha = 32;
                        }
                    }
                    else if ((item_effect_no_tbl[have_item_list[itemIdx]][1] & 0x200) != 0)
                    {
                        //  キャラ復活
                        revival_set(idx, item_effect_no_tbl[have_item_list[itemIdx]][2]);
                        // Revival also clears the battle message log before the sound plays.
                        btl_pha = 32;
                        btl_msg_log_clear();
                        btl_chr_flg[btl_act_que_tbl[0]] &= ~268435456;        // 三人目の敵に作用防止
                        snd_req_sub(14, 1);
                    }
                    else
                    {
                        // A dead target used with an item lacking the revival bit only gets a zero
                        // figure.
                        dam_draw_req(idx, 0, 0, 4, 0);
                        btl_pha = 32;
                    }
                }

                break;
            case 13:                    // リアル系武器・レーザー攻撃
            case 20:                    // ミサイル
                setAttTarget   = btl_act_que_tbl[0];
                effTarget   = idx;
                // Bit 8 of other_flg marks a counterattack: attacker and target swap, so
                // Attack_Target strikes the acting character.
                if ((other_flg & 8) != 0)
                {
                    // 反撃
                    setAttTarget  = Attack_Target;
                    effTarget  = btl_act_que_tbl[0];
                }

                // The first attack (atk_num 0) clears bit 0x200, the bit set below together with
                // the vibration.
                if (atk_num == 0)
                {
                    other_flg = (short)(other_flg & ~0x200);
                }

                // A critical hit, shown by bit 0x100 or the stored critical flag for the target,
                // vibrates for 3 when the hit is drawn, or at btlaniTime 3 for an enemy attacker.
                if (atk_hit_draw_flg || (setAttTarget >= btl_ply_max && btlaniTime == 3))
                {
                    if ((other_flg & 0x100) != 0 || nor_atk_cri_flg[effTarget])
                    {
                        other_flg = (short)(other_flg | 0x200);
                        vib_time_set(3);
                    }
                }
                {
                    {
                        // At btlaniTime 2, a player whose scr_hensu[262 + attacker] is 3 gets a
                        // half-damage figure: 41 becomes 20, a miss becomes 0, and a hit that
                        // rounds to 0 becomes 1.
                        if (btlaniTime == 2 && setAttTarget < btl_ply_max && scr_hensu[262 + setAttTarget] == 3)
                        {
                            // シールド防御の描画
                            btl_damage_point = btl_damage_get(setAttTarget, effTarget, 0) / 2;
                            if (!attack_hit_flg)
                            {
                                btl_damage_point = 0;
                            }
                            else if (btl_damage_point <= 0)
                            {
                                btl_damage_point = 1;
                            }

                            // ダメージ値
                            dam_draw_position = 5;
                            stat_py = 2;                                                  // 描画色 通常のダメージ
                            if ((other_flg & 0x100) != 0 || nor_atk_cri_flg[effTarget])
                            {
                                stat_py = 6;                                 // 描画色 クリティカルのダメージ
                            }
                            // all_damage_point keeps the damage before display, because the
                            // equipment returns below are fractions of it.
                            all_damage_point = btl_damage_point;
                            // Equipment 151 sends positive damage through plu_hit_dam_set with
                            // argument 4; otherwise a single figure is drawn at draw slot 5.
                            if (btl_damage_point >= 1 && ace_soubi_chk(setAttTarget, 151) != 0)
                            {
                                plu_hit_dam_set(effTarget, btl_damage_point, setAtkWait, 4, 1, setAttTarget, stat_py);
                            }
                            else
                            {
                                btl_damage_point = dam_draw_req(effTarget, btl_damage_point * -1, stat_py, 5, 0);
                                btl_damage_point *= -1;
                                // オーバキル判定
                                if (btl_damage_point != 0 && ace_soubi_chk(effTarget, 359) == 0 && non_death_chk(effTarget) == 0)
                                {
                                    // Overkill: damage builds up in dam_keep_tbl for each target,
                                    // and any hit that brings the total to the target's HP or
                                    // beyond adds 1 to over_kill_num; with HP 50, hits of 30 and
                                    // 30 count on the second. Targets with equipment 359 or a
                                    // nonzero non_death_chk are skipped.
                                    dam_keep_tbl[effTarget] = dam_keep_tbl[effTarget] + btl_damage_point;
                                    if (btl_chr_hp[effTarget] <= dam_keep_tbl[effTarget])
                                    {
                                        over_kill_num[effTarget] += 1;
                                    }
                                    skl_combo_num_add(setAttTarget);
                                }
                            }

                            // ダメージに対しての効果
                            if (btl_damage_point >= 1)
                            {
                                // Equipment 172, 173 and 174 return part of all_damage_point to
                                // the attacker: with 60 damage, 172 gives 20 as type 0, 173 gives
                                // 10 as type 1, and 174 gives 10 as type 0 and 3 as type 1. Each
                                // share is at least 1, and each figure adds 3 to atk_kouka_wait so
                                // the figures appear in turn.
                                if (ace_soubi_chk(setAttTarget, 172) != 0) {
                                    // 攻撃側 反撃にのみ反応
                                    j = all_damage_point / 3;
                                    if (j <= 0) {
                                        j = 1;
                                    }
                                    atk_kouka_wait += 3;
                                    dam_draw_req(setAttTarget, j, 0, 7, setAtkWait + 3 + atk_kouka_wait);
                                }
                                if (ace_soubi_chk(setAttTarget, 173) != 0) {
                                    j = all_damage_point / 6;
                                    if (j <= 0) {
                                        j = 1;
                                    }
                                    atk_kouka_wait += 3;
                                    dam_draw_req(setAttTarget, j, 1, 7, setAtkWait + 3 + atk_kouka_wait);
                                }
                                if (ace_soubi_chk(setAttTarget, 174) != 0) {
                                    j = all_damage_point / 6;
                                    if (j <= 0) {
                                        j = 1;
                                    }
                                    atk_kouka_wait += 3;
                                    dam_draw_req(setAttTarget, j, 0, 7, setAtkWait + 3 + atk_kouka_wait);
                                    j = all_damage_point / 20;
                                    if (j <= 0) {
                                        j = 1;
                                    }
                                    atk_kouka_wait += 3;
                                    dam_draw_req(setAttTarget, j, 1, 7, setAtkWait + 3 + atk_kouka_wait);
                                }
                            }
                            // After the shield hit, the hit result is stored for this target and
                            // the critical flag is refreshed from bit 0x100 for the next step.
                            atk_hit_chk(setAttTarget, effTarget, 0);                        // 熟練度加算
                            nor_atk_hit_flg[effTarget] = attack_hit_flg;
                            // リセット
                            nor_atk_cri_flg[effTarget] = false;
                            if ((other_flg & 0x100) != 0)
                            {
                                nor_atk_cri_flg[effTarget] = true;
                            }
                            // dam_draw_position advances through slots 0 to 6 and then wraps back
                            // to 0.
                            dam_draw_position++;
                            if (dam_draw_position >= 7)
                            {
                                dam_draw_position = 0;
                            }
                        }

                        // At btlaniTime 1, the shield case only repeats the critical vibration
                        // check.
                        if (btlaniTime == 1 &&  setAttTarget < btl_ply_max && scr_hensu[262 + setAttTarget] == 3)
                        {
                            if ((other_flg & 0x100) != 0 || nor_atk_cri_flg[effTarget])
                            {
                                other_flg = (short)(other_flg | 0x200);
                                vib_time_set(3);
                            }
                        }


                        if (0 == btlaniTime)
                        {
                            // oldTown is compared with 16 in the special death check below.
                            int oldTown = tougijyou_num_get(scr_hensu[18], scr_hensu[19]);
                            int castTurnSet = 0;
                            // castTurnSet is the percent chance of a weapon status roll after
                            // damage: srnd() % 100 < 0x21 accepts 33 of the 100 possible values.
                            castTurnSet = 0x21;
                            btl_damage_point = btl_damage_get(setAttTarget, effTarget, 0);
                            // The shield also halves the main hit and sets its wait to 1; the
                            // shield sound plays only on a hit.
                            if (setAttTarget < btl_ply_max && scr_hensu[262 + setAttTarget] == 3)
                            {
                                // シールド防御
                                if (attack_hit_flg)
                                {
                                    snd_req_sub(15, 1);
                                }
                                btl_damage_point >>= 1;
                                setAtkWait = 1;
                            }
                            // A recorded miss, or target flag bit 524288, reduces the damage to 0.
                            if (!nor_atk_hit_flg[effTarget] || (btl_chr_flg[effTarget] & 524288) != 0)
                            {
                                btl_damage_point = 0;
                            }else if (setAttTarget < btl_ply_max && btl_damage_point > 1 && btl_chr_def[effTarget] != -1)
                            {
                                // Attacker flag 2048 cuts player damage to a tenth by integer
                                // division, 250 to 25 or 9 to 0, and sets dam_limit_flg; a result
                                // at or below 0 then becomes 1.
                                if ((btl_chr_flg[setAttTarget] & 2048) != 0)
                                {
                                    // 弱体化
                                    btl_damage_point = btl_damage_point * 10 / 100;
                                    dam_limit_flg = true;
                                }
                                if (btl_damage_point <= 0)
                                {
                                    btl_damage_point = 1;
                                }
                                if (btl_damage_point != 0)
                                {
                                   status_num = 1;
                                }
                            }


                            stat_py = 2;
                            // A critical or a combo-clear flag adds 4 to the wait and switches to
                            // draw colour 6.
                            if ((other_flg & 0x100) != 0 || renkei_atk_clr_flg[setAttTarget] || nor_atk_cri_flg[effTarget])
                            {
                                setAtkWait += 4;
                                stat_py = 6;
                            }


                            att_point = btl_damage_point;
                            // The loop body runs once, since i is 1 and j starts at 0; att_point
                            // restores btl_damage_point at its start.
                            for (i=1, j=0; j<i; j++) {
                                btl_damage_point = att_point;
                                all_damage_point = btl_damage_point;
                                // Weapon 93 sends double damage through plu_hit_dam_set with
                                // argument 8, and equipment 151 sends normal damage with argument
                                // 4; all other attacks draw a single figure.
                                if (btl_damage_point >= 1 && chr_wep_chk(setAttTarget, 93) != 0)
                                {
                                    // フォースセイバーならダメージを２倍に設定し最強表示
                                    plu_hit_dam_set(effTarget, (btl_damage_point * 2), setAtkWait, 8, 1, setAttTarget, stat_py);
                                }
                                else if (btl_damage_point >= 1 && ace_soubi_chk(setAttTarget, 151) != 0)
                                {
                                    plu_hit_dam_set(effTarget, btl_damage_point, setAtkWait, 4, 1, setAttTarget, stat_py);
                                }
                                else
                                {
                                    btl_damage_point = dam_draw_req_sub(effTarget, btl_damage_point, setAtkWait, stat_py);
                                    btl_damage_point *= -1;
                                    // オーバキル判定
                                    if (btl_damage_point != 0 && ace_soubi_chk(effTarget, 359) == 0 && non_death_chk(effTarget) == 0)
                                    {
                                        dam_keep_tbl[effTarget] = dam_keep_tbl[effTarget] + btl_damage_point;
                                        if (btl_chr_hp[effTarget] <= dam_keep_tbl[effTarget])
                                        {
                                            over_kill_num[effTarget] += 1;
                                        }
                                        skl_combo_num_add(setAttTarget);
                                    }

                                    // ira_ritu keeps the main hit's damage while the extra hit
                                    // reuses btl_damage_point.
                                    ira_ritu = btl_damage_point;
                                    if (fa_tuika_dam_flg)
                                    {
                                        // fa_tuika_dam_flg grants one extra hit and is cleared
                                        // first so it fires only once. The extra hit drops the
                                        // critical flags, takes damage kind 1 from btl_damage_get,
                                        // is drawn with colour 0 and wait + 2 between two slot
                                        // advances, and counts for overkill and combo.
                                        fa_tuika_dam_flg = false;
                                        if (btl_damage_point != 0)
                                        {
                                            other_flg = (short)(other_flg & ~0x100);
                                            renkei_atk_clr_flg[setAttTarget] = false;
                                            nor_atk_cri_flg[effTarget] = false;
                                            btl_damage_point = btl_damage_get(setAttTarget, effTarget, 1);

                                            dam_draw_position++;
                                            dam_draw_req_sub(effTarget, btl_damage_point, setAtkWait + 2, 0);
                                            dam_draw_position++;
                                            // オーバキル判定
                                            if (ace_soubi_chk(effTarget, 359) == 0 && non_death_chk(effTarget) == 0)
                                            {
                                                dam_keep_tbl[effTarget] = dam_keep_tbl[effTarget] + btl_damage_point;
                                                if (btl_chr_hp[effTarget] <= dam_keep_tbl[effTarget])
                                                {
                                                    over_kill_num[effTarget] += 1;
                                                }
                                            }

                                            if (btl_damage_point != 0 && btl_chr_def[effTarget] != -1)
                                            {
                                                skl_combo_num_add(setAttTarget);
                                            }
                                            attack_hit_flg = true;
                                        }
                                    }
                                    // The main hit's damage is restored, and ira_ritu is then
                                    // reused as the wait base for the status effects below
                                    // (ira_ritu + 5).
                                    btl_damage_point = ira_ritu;
                                    ira_ritu = setAtkWait;
                                    if (i != 1)
                                    {
                                        setAtkWait = setAtkWait + 5;
                                        dam_draw_position++;
                                    }
                                }

                                // じょにー用最強武器
                                if (scr_flg[94] != 0
                                    && oldTown == 16
                                    && effTarget < btl_ply_max
                                    && btl_damage_point >= 1)
                                {
                                    // When scr_flg[94] is set, oldTown is 16 and a damaged target
                                    // is a player, btl_death_set is applied, and castTurnSet drops
                                    // to 0 so no status roll can succeed.
                                    btl_death_set(effTarget, 0);

                                    castTurnSet = 0;
                                }

                            }
                            // A critical adds 5 to keep_snd_wait for later sounds.
                            if (stat_py == 6)
                            {
                                keep_snd_wait += 5;
                            }


                            // ダメージが与えられたら継続ダメージ設定
                            // ＪＭ回避したらダメ

                            if (btl_damage_point != 0 && btl_com_dat == 1)
                            {
                                // Equipment returns and status rolls apply only when damage was
                                // dealt and btl_com_dat is 1.
                                zoku_hosei_chk(btl_act_que_tbl[0], effTarget, 0, 1);
                                // 武器付加効果
                                // 攻撃側 反撃にのみ反応
                                if (ace_soubi_chk(setAttTarget, 172) != 0)
                                {
                                    // These are the same fractions as in the shield step, but with
                                    // a wait of setAtkWait + 1; with equipment 174 and a shield,
                                    // one more is added to the wait.
                                    j = all_damage_point / 3;
                                    if (j <= 0)
                                    {
                                        j = 1;
                                    }
                                    atk_kouka_wait += 3;
                                    dam_draw_req(setAttTarget, j, 0, 7, setAtkWait + 1 + atk_kouka_wait);
                                }
                                if (ace_soubi_chk(setAttTarget, 173) != 0)
                                {
                                    j = all_damage_point / 6;
                                    if (j <= 0)
                                    {
                                        j = 1;
                                    }
                                    atk_kouka_wait += 3;
                                    dam_draw_req(setAttTarget, j, 1, 7, setAtkWait + 1 + atk_kouka_wait);
                                }
                                if (ace_soubi_chk(setAttTarget, 174) != 0)
                                {
                                    if (scr_hensu[262 + setAttTarget] == 3)
                                    {
                                        setAtkWait++;
                                    }
                                    j = all_damage_point / 6;               // ＨＰ回復
                                    if (j <= 0)
                                    {
                                        j = 1;
                                    }
                                    atk_kouka_wait += 3;
                                    dam_draw_req(setAttTarget, j, 0, 7, setAtkWait + 1 + atk_kouka_wait);
                                    j = all_damage_point / 20;              // ＥＮ回復
                                    if (j <= 0)
                                    {
                                        j = 1;
                                    }
                                    atk_kouka_wait += 3;
                                    dam_draw_req(setAttTarget, j, 1, 7, setAtkWait + 1 + atk_kouka_wait);
                                }
                                // The roll uses castTurnSet, which is 33 unless the special death
                                // check set it to 0.
                                if (srnd() % 100 < castTurnSet)
                                {
                                    if (btl_chr_def[effTarget] != -1)
                                    {
                                        // 装備による特殊効果
                                        if (chr_wep_chk(setAttTarget, 359) != 0)
                                        {
                                            // Each branch here passes a status code to
                                            // kyoutuu_stat_set with wait ira_ritu + 5 and shows
                                            // the weapon's message only while attack_hit_flg is
                                            // true.
                                            kyoutuu_stat_set(effTarget, 0x0c, 0, 100, ira_ritu + 5, 0);
                                            if (attack_hit_flg)
                                            {
                                                item_kouka_msg_set(359, 1);
                                            }
                                        }
                                        else if (chr_wep_chk(setAttTarget, 359) != 0)
                                        {
                                            kyoutuu_stat_set(effTarget, 0x04, -33, 0, ira_ritu + 5, 0);
                                            if (attack_hit_flg)
                                            {
                                                item_kouka_msg_set(359, 1);
                                            }
                                        }
                                        else if (chr_wep_chk(setAttTarget, 359) != 0 && (btl_esc_flg || effTarget < btl_ply_max))
                                        {
                                            // This branch applies btl_death_set instead, only with
                                            // btl_esc_flg set or a player target, and shows its
                                            // message with code 0 whether or not the hit landed.
                                            btl_death_set(effTarget, 0);
                                            item_kouka_msg_set(359, 0);
                                        }
                                        else if (chr_wep_chk(setAttTarget, 359) != 0)
                                        {
                                            kyoutuu_stat_set(effTarget, 0x0d, 0, 100, ira_ritu + 5, 0);
                                            if (attack_hit_flg)
                                            {
                                                item_kouka_msg_set(359, 1);
                                            }
                                        }
                                        else if (chr_wep_chk(setAttTarget, 359) != 0)
                                        {
                                            kyoutuu_stat_set(effTarget, 0x09, 0, 100, ira_ritu + 5, 0);
                                            if (attack_hit_flg)
                                            {
                                                item_kouka_msg_set(359, 1);
                                            }
                                        }
                                        else if (chr_wep_chk(setAttTarget, 359) != 0)
                                        {
                                            kyoutuu_stat_set(effTarget, 0x06, -33, 0, ira_ritu + 5, 0);
                                            if (attack_hit_flg)
                                            {
                                                item_kouka_msg_set(359, 1);
                                            }

                                        }
                                        else if (chr_wep_chk(setAttTarget, 359) != 0)
                                        {
                                            kyoutuu_stat_set(effTarget, 0xac, 0, 100, ira_ritu + 5, 0);
                                            if (attack_hit_flg)
                                            {
                                                item_kouka_msg_set(359, 1);
                                            }
                                        }
                                        else if (chr_wep_chk(setAttTarget, 359) != 0)
                                        {
                                            kyoutuu_stat_set(effTarget, 0x0a, 0, 100, ira_ritu + 5, 0);
                                            if (attack_hit_flg)
                                            {
                                                item_kouka_msg_set(359, 1);
                                            }
                                        }
                                        else if (chr_wep_chk(setAttTarget, 0x59) != 0 || chr_wep_chk(setAttTarget, 0x67) != 0)
                                        {
                                            // Weapons 0x59 and 0x67 share status 0x0a; when both
                                            // are equipped, the message names 0x59.
                                            kyoutuu_stat_set(effTarget, 0x0a, 0, 100, ira_ritu + 5, 0);
                                            if (attack_hit_flg)
                                            {
                                                if (chr_wep_chk(setAttTarget, 0x59) != 0)
                                                {
                                                    item_kouka_msg_set(0x59, 1);
                                                }
                                                else
                                                {
                                                    item_kouka_msg_set(0x67, 1);
                                                }
                                            }
                                        } else if (chr_wep_chk(setAttTarget, 0x69) != 0) {
                                            // Weapon 0x69 passes -20 as the amount with status
                                            // 0x05 and no chance value.
                                            kyoutuu_stat_set(effTarget, 0x05, -20, 0, ira_ritu + 5, 0);
                                            if (attack_hit_flg) {
                                                item_kouka_msg_set(0x69, 1);
                                            }
                                        }
                                    }
                                }

                                // 天音
                                if ((btl_chr_flg2[setAttTarget] & 524288) != 0 && btlaniTime == 0 && renkei_dam_set(setAttTarget, effTarget) != 0) {
                                    // 連携ダメージは表示できるので
                                    status_num = 1;
                                }
                            }

                            // st_ijyou_death runs after all damage and status work for the hit,
                            // before the survivor checks.
                            st_ijyou_death();

                            // For a surviving target that was hit and whose def is not -1,
                            // attacker flg2 bit 134217728 adds a random status via rand_ijyou_set;
                            // a player attacker without it has attack_hit_flg cleared.
                            if (btl_chr_hp[effTarget] > 0) {
                                if (nor_atk_hit_flg[effTarget] && btl_chr_def[effTarget] != -1)
                                {
                                    if ((btl_chr_flg2[setAttTarget] & 134217728) != 0)
                                    {
                                        rand_ijyou_set(effTarget);
                                    }
                                    else if (setAttTarget < btl_ply_max)
                                    {
                                        castTurnSet = 33;
                                        attack_hit_flg = false;
                                    }
                                }
                                dam_draw_position = 0;
                            }

                            if (btlaniTime != 0)
                            {
                                dam_draw_position = 1;
                                atk_hit_chk(setAttTarget, effTarget, 1);                        // 熟練度加算
                                nor_atk_hit_flg[effTarget] = attack_hit_flg;
                                nor_atk_cri_flg[effTarget] = false;
                                if ((other_flg & 0x100) != 0)
                                {
                                    nor_atk_cri_flg[effTarget] = true;
                                }
                            }


                            // For equipment 0x167, weapon 93 or equipment 151, the carried attack
                            // and sound waits are reset to 0 after the hit.
                            if (ace_soubi_chk(setAttTarget, 0x167) != 0 || ace_soubi_chk(setAttTarget, 0x167) != 0 || chr_wep_chk(setAttTarget, 93) != 0 || ace_soubi_chk(setAttTarget, 151) != 0)
                            {
                                // SEが流れていったら待ちを減らす フォースセイバー

                                keep_atk_wait = 0;
                                keep_snd_wait = 0;
                            }
                        }


                    }
                }


                // Laser hit sounds use keep_snd, the sound wait captured at entry, before any
                // critical increase.
                if (btl_effect == 13)
                {
                    // レーザー weapon 13
                    if (nor_atk_hit_flg[effTarget] && atk_hit_draw_flg)
                    {
                        // 効果音
                        if (chr_wep_chk(setAttTarget, 93) != 0)
                        {
                            // Zero damage with STATUS_KCHECK_NOCHECK goes through plu_hit_dam_set
                            // at wait keep_snd for these weapons, in place of the single
                            // snd_req_sub call.
                            plu_hit_dam_set(effTarget, 0, keep_snd, 1, 1, setAttTarget, STATUS_KCHECK_NOCHECK);
                        }
                        else if (ace_soubi_chk(setAttTarget, 151) != 0)
                        {
                            plu_hit_dam_set(effTarget, 0, keep_snd, 1, 1, setAttTarget, STATUS_KCHECK_NOCHECK);
                        }
                        else
                        {
                            snd_req_sub(15, 1);
                        }
                    }
                }
                else
                {
                    // ミサイル
                    // 当たらなかったら初期状態に戻す
                    if (!nor_atk_hit_flg[effTarget])
                    {
                        // A missed missile sets flag bit 536870912 on the target; the final step
                        // below clears it again, so the bit holds only between steps.
                        btl_chr_flg[effTarget] |= 536870912;
                    }
                }

                if (btlaniTime == 0)
                {
                    // The bit is cleared on every final step, hit or miss.
                    btl_chr_flg[effTarget] = btl_chr_flg[effTarget] & ~536870912;
                    if (btl_effect != 13 && nor_atk_hit_flg[effTarget])
                    {
                        // SE
                        snd_req_sub(15, 1);
                        // Only a missile hit plays its sound here and sets dam_ani_time to 4;
                        // laser sounds were handled above.
                        dam_ani_time = 4;
                    }

                    btl_pha = 32;
                }
                break;
            default:
                break;
            }
        }
    }

    // 全演出終了チェック
    bool efe_end_chk()
    {
        // An entry of -1 marks an empty effect slot, and any other value means an effect is still
        // running; an empty array returns true.
        for (int i=0; i<efe_buff_data_efe_no.Length; i++)
        {
            if (efe_buff_data_efe_no[i] != -1)
                return false;
        }
        return true;
    }
}

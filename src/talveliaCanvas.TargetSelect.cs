/*
 * Battle and menu helpers share the script variable array scr_hensu, where the four entries from
 * 262 hold the character number in each party position; the lookups, counters and equipment code
 * all go through those entries. Battle messages form a small queue: bmsg_log_set appends,
 * bmsg_log_ctrl ticks only the head entry and shifts the queue when it expires, and bmsg_log_draw
 * shows the head. Target handling runs in a fixed order: fast_tag_set picks a default selUse, then
 * tag_sel_draw turns it into target-table entries for the current btl_pha, and tag_area_draw draws
 * the animated marker and records Attack_Target. Drawing code keeps the global font size by saving
 * it before each temporary change and restoring it afterwards, and the equipment preview equips a
 * candidate item and then puts the old item back.
 */
using UnityEngine;


/**
  	talvelia プロジェクト Canvasクラス
**/
public partial class talveliaCanvas : MonoBehaviour
{
    /// <summary>
    /// Scans the four party positions for character chr and returns the first position that holds
    /// it. When chr is absent the result is still 0, the same as a match in position 0, so callers
    /// that must tell absence apart use btl_narabi_idx_get2.
    /// </summary>
    private int btl_narabi_idx_get(int chr)
    {
        int     i;
        int     r;

        r = 0;
        for (i=0; i<4; i++)
        {
            if (scr_hensu[262 + i] == chr)
            {
                r = i;
                break;
            }
        }
        return r;
    }

    /// <summary>
    /// Same four-position scan as btl_narabi_idx_get, but the -1 miss value lets callers test for a
    /// character that is not in the party.
    /// </summary>
    private int btl_narabi_idx_get2(int chr)
    {
        /**
         * @return      並び順(0-3)、見つからなければ -1
         */
        int     i;
        int     r;

        r = -1;
        for (i=0; i<4; i++)
        {
            if (scr_hensu[262 + i] == chr)
            {
                r = i;
                break;
            }
        }
        return r;
    }

    /// <summary>
    /// idx is a party position, not a character number: it is first mapped through scr_hensu[262 +
    /// idx]. For example, idx 1 with scr_hensu[263] == 2 writes koudou to scr_hensu[459] and dat to
    /// scr_hensu[463]. The two blocks are four entries apart, so only character numbers 0–3 keep
    /// them separate, and values outside the short range wrap on the cast.
    /// </summary>
    private void semi_auto_dat_set(int idx, int koudou, int dat)
    {
        scr_hensu[457 + scr_hensu[262 + idx]] = (short)koudou;
        scr_hensu[461 + scr_hensu[262 + idx]] = (short)dat;
    }

    /// <summary>
    /// Returns the first visible row of a list so that the cursor itemIdx stays on the bottom
    /// visible row once it passes line_max rows. For example, itemIdx 7 with line_max 5 gives 3, so
    /// rows 3–7 are shown; any itemIdx below 5 gives 0.
    /// </summary>
    private int item_idx_start_get(int mode)
    {
        int     r;
        int     line_max;

        r = 0;
        line_max = 5;
        if (mode == 2){
            /**
             * ステータス 装備アイテム選択時
             */
            line_max = 5;
        }

        // Both mode branches currently set line_max to 5, so the result depends only on itemIdx.
        if (itemIdx >= line_max)
        {
            r = itemIdx - line_max+ 1;
        }
        return r;
    }

    /// <summary>
    /// Heal amount is the user's stat times skill column 7 as a percentage, then capped by column
    /// 12 unless that column is -1. For example, a stat of 80 with power 150 gives 80*150/100 =
    /// 120, and a cap of 100 reduces it to 100. Integer division truncates, so small products can
    /// round down to 0.
    /// </summary>
    private int heel_hp_damage_get(int use_chr_mnd, int skl_no)
    {
        int r;

        r = use_chr_mnd * skill_data_tbl[skl_no][7] / 100;
        if (skill_data_tbl[skl_no][12] != -1)
        {
            if (r > skill_data_tbl[skl_no][12])
            {
                /**
                 * 最大回復量
                 */
                r = skill_data_tbl[skl_no][12] ;
            }
        }
        // Debug-only log of the computed amount and the table's power, max and min columns; it
        // does not affect the result.
        if (Java.IApplication.DebugMode())
        {
            Java.Log.debug("dam:" + r + " max:" + skill_data_tbl[skl_no][12] + " min:" + skill_data_tbl[skl_no][13]);
            Java.Log.debug("pow:" + skill_data_tbl[skl_no][7]);
        }
        /**
         * 最小回復量は使われていない
         */
        return r;
    }

    /// <summary>
    /// Gives each living character in a range one random condition roll, and within one call no
    /// roll is repeated until all six have been used. idx &gt;= 0 handles only that index, idx ==
    /// -2 handles indices btl_ply_max up to btl_chr_max, and any other negative idx handles 0 up to
    /// btl_ply_max. Only rolls 0, 1 and 5 apply anything; rolls 2–4 use up a slot but change
    /// nothing.
    /// </summary>
    private void rand_ijyou_set(int idx)
    {
        // One flag per possible roll, cleared as each roll is drawn so later characters in the
        // same call get different rolls.
        bool[]      ijyou_check = {
                      true,
                      true,
                      true,
                      true,
                      true,
                      true
                    };
        int     i;
        int     j;
        int     a;
        int     r;
        int     num;


        i = 0;
        num = btl_ply_max;
        if (idx >= 0)
        {
            i = idx;
            num = idx+1;
        }
        else if (idx == -2)
        {
            i = btl_ply_max;
            num = btl_chr_max;
        }
        a = ijyou_check.Length;
        for (; i<num; i++)
        {
            if (btl_chr_hp[i] > 0)
            {
                /**
                 * このループで行うのは、作成したリストにtrue のものが１つもない
                 * 場合にループして調査するのを防ぐ
                 **/
                for (j=0; j<a; j++)
                {
                    if (ijyou_check[j])
                    {
                        break;
                    }
                }
                // j == a means all six rolls were already drawn, so r falls back to 0 and roll 0
                // is applied again instead of spinning in the while loop below.
                if (j == a)
                {
                    r = 0;
                    if (Java.IApplication.DebugMode())
                    {
                        Java.Log.debug("ran ijyou_set 無限ループ回避処理実行");
                    }
                }
                else
                {
                    while (true)
                    {
                        // Redraws until it hits a roll whose flag is still set, then clears that
                        // flag; the check above guarantees at least one flag remains.
                        r = srnd() % a;
                        if (ijyou_check[r])
                        {
                            ijyou_check[r] = false;
                            break;
                        }
                    }

                }

                // Each applied roll sets one battle status at 100 and its matching counter slot;
                // for example, roll 1 sets status 10 and counter slot 1 with arguments 3 and 5.
                if (r == 0)
                {
                    btl_status_set(i, 9, 100);
                    stat_counter_set(i, 0, 3, 5);

                }
                else if (r == 1)
                {
                    btl_status_set(i, 10, 100);
                    stat_counter_set(i, 1, 3, 5);

                }
                else if (r == 5)
                {
                    btl_status_set(i, 12, 100);
                    stat_counter_set(i, 5, 3, 5);
                }
            }
        }
    }

    /// <summary>
    /// Updates the direction of the first field character, gchr_muki[0], from its own position
    /// using chk_ladder_muki_set_sub.
    /// </summary>
    private void chk_ladder_muki_set()
    {
        gchr_muki[0] = chk_ladder_muki_set_sub( gchr_x[0],gchr_y[0],gchr_muki[0]);
    }

    /// <summary>
    /// Only when scr_hensu[260] is 10, 14 or 18, it checks the 1x1 cell at (x, y) against map
    /// patterns 59–66. If any check is non-zero, the direction becomes 1; in every other case the
    /// passed muki is returned unchanged, narrowed to a byte.
    /// </summary>
    private byte  chk_ladder_muki_set_sub(int x, int y, int muki)
    {
        int     i;
        int[]       wep_check = {
                      59, 60, 61, 62, 63, 64, 65, 66
                  };
        if ((int)scr_hensu[260] == 10 || (int)scr_hensu[260] == 14 || (int)scr_hensu[260] == 18)
        {
            for (i = 0; i < 8; i++)
            {
                if (map_ptn_chk( x, y, 1, 1, wep_check[i], 0 ) != 0)
                {
                     break;
                }
            }

            // i < 8 only when the loop above broke early on a matching pattern.
            if (i < 8)
            {
                muki = 1;
            }
        }
        return (byte)muki;
    }

    /// <summary>
    /// Draws the two-column skill list for the character in position show_chr, then the two-line
    /// description, the character header and, during item swapping, the swap prompt. Each cell is
    /// 368x60. The x position alternates by j % 2 between SCREEN_OFS_X+106 and +486, and rows are
    /// 81 px apart starting at y 212. m_mode 0 greys out skills that skill_use_chk rejects; other
    /// modes treat every entry as usable.
    /// </summary>
    private void chr_skill_draw(int m_mode)
    {
        int         i;
        int     j;
        int        j2;
        int         j1;
        int     l2C_trigger;
        int     l2C;
        int     l2C_item_idx;
        // chr_no is the character number used for name, table and SP lookups, while chr_idx keeps
        // the party position that ace_shouhi_sp_get receives.
        int     chr_no = scr_hensu[262 + show_chr];
        int     chr_idx = show_chr;
        int        l34 = 8;
        int        l36 = 0;
        string      s2C_msg = "";

        float s60;
        l2C_item_idx = -1;
        // With an empty list, l2C_item_idx stays -1 and the whole list block below is skipped.
        if (have_item_list_max > 0)
        {
            l2C_item_idx = have_item_list[itemIdx];
        }
        if (l2C_item_idx >= 0)
        {
            /**
             *  スキル
             **/
            j2 = itemIdxSta;
            // During a scroll animation, 10 cells (five rows) are drawn instead of 8 so the row
            // that is entering is visible. When sbar_vec > 0, j2 steps back one row (two entries)
            // so the row above is drawn first.
            if ((sbar_list_ofs_cnt % 3) > 0)
            {
                /**
                 * 上下めくり
                 */
                l34 = 10;
                if ((sbar_vec > 0)
                        && (j2 >= 2))
                {
                    j2 -= 2;
                }
                if (sbar_vec < 0)
                {
                    // Scrolling with a negative sbar_vec shifts the drawn block up by one row
                    // height, 81 px.
                    l36 = -81;
                }
            }
            else
            {
                if (sbar_list_ofs_y != 0)
                {
                    /**
                     * 左右めくり
                     */
                    l36 = sbar_list_ofs_y;
                    // A sideways page offset in sbar_list_ofs_y moves every row by that many
                    // pixels; a positive offset also draws the previous row, pulled up 81 px.
                    l34 = 10;
                    if ((sbar_list_ofs_y > 0)
                            && (j2 >= 2))
                    {
                        j2 -= 2;
                        l36 = l36 - 81;
                    }
                }
            }
            for (j=0; j<l34; j++)
            {
                /**
                 * スキルリスト（一件分）を書く
                 */
                j1 = SCREEN_OFS_X + 106 + (j % 2) * (430 - 50);
                // The scroll term moves rows in thirds of a row height. For example,
                // sbar_list_ofs_cnt 1 with sbar_vec 1 gives 81*1*1*-1/3 = -27, so with no other
                // offset cell j = 3 sits at y 212 + 81 - 27 = 266.
                l2C_trigger = 212 + (j / 2) * 81 + ((81 * sbar_list_ofs_cnt * sbar_vec * -1) / 3) + l36;
                window_draw(j1, l2C_trigger, 368, 60, 2);
                // Cells past the end of the list keep the empty window frame but get no text.
                if (j2 < have_item_list_max)
                {
                    l2C = 0;
                    /**
                     * 書く
                     */
                    setColor(16777215);
                    setColor(16777215);
                    // The entry picked as the swap source gets frame style 8 and the selection
                    // colour.
                    if ((item_chg_flg != 0) && (item_chg_sel == j2))
                    {
                        window_draw(j1, l2C_trigger, 368, 60, 8);
                        set_sel_col();
                    }
                    // The cursor cell gets frame style 4, and bit 4 in l2C is passed to
                    // drawString_sub for its text; mnuFlg bit 256 hides this highlight.
                    if ((j2 == itemIdx) && ((mnuFlg & 256) == 0))
                    {
                        /**
                         * 詳細説明選択中
                         */
                        window_draw(j1, l2C_trigger, 368, 60, 4);
                        reset_clip();
                        set_act_col();
                        l2C |= 4;
                    }
                    reset_clip();
                    if (m_mode == 0)
                    {
                        // The character's current value from scr_hensu[295 + chr_no] is passed to
                        // skill_use_chk; any non-zero result marks the skill as unusable.
                        i = skill_use_chk(chr_no, have_item_list[j2], scr_hensu[295 + chr_no], 0);
                    }
                    else
                    {
                        /**
                         *  アイテム選択時
                         */
                        i = 0;
                    }
                    if (i != 0)
                    {
                        /**
                         * 使用不可
                         */
                        l2C = 0;
                        setColor(8421504);
                    }

                    // The name is drawn at size 26 and the previous size is restored right after,
                    // so later text keeps the caller's size.
                    s60 = Java.Graphics.GetGameFontSize();
                    Java.Graphics.SetGameFontSize(26);
                    drawString_sub(skill_name_tbl[have_item_list[j2]],
                                   j1 + 11,
                                   l2C_trigger + 14,
                                   l2C);
                    Java.Graphics.SetGameFontSize(s60);
                    /**
                     * 消費SP描画
                     */
                    draw_ptn( 145, j1 +  280 - 30, l2C_trigger + 18);

                    // The SP cost is computed per party position from skill column 0 and the skill
                    // number, then drawn as digits to the right of pattern 145.
                    draw_kazu_img( ace_shouhi_sp_get( chr_idx, skill_data_tbl[ have_item_list[ j2 ] ][ 0 ], have_item_list[ j2 ] ), 1, j1 +  330, l2C_trigger + 16,  4, 1);
                }
                j2 += 1;
            }
            // The scroll bar is drawn from itemIdxSta with 8 visible entries, not from the shifted
            // j2 used during animation.
            draw_item_bar_sub( itemIdxSta, 8, have_item_list_max, 2 );
        }
        draw_ptn_sub( 315, SCREEN_OFS_X + 50, 15, 0, 100, 170);
        ac_bar(SCREEN_OFS_X + 103, 15 + 185, 740);

		draw_ptn_sub( 315, SCREEN_OFS_X + 50, 480, 0, 100, 125);

        ac_bar(SCREEN_OFS_X + 103, 480 + 45, 752);
        // The description table holds two lines per skill, at index skill*2 and skill*2+1; for
        // example, skill 5 uses entries 10 and 11. mnuFlg bit 256 hides it, like the cursor
        // highlight.
        if ((itemIdx != -1) && ((mnuFlg & 256) == 0))
        {
            setColor(16777215);
            drawStringCenter(skill_setumei_tbl[(int)have_item_list[itemIdx] << 1], SCREEN_CTR_X, 538);
            drawStringCenter(skill_setumei_tbl[((int)have_item_list[itemIdx] << 1) + 1], SCREEN_CTR_X, 580);
        }
        // The character name header and its pattern 660 + chr_no*3 are hidden while mnuFlg bit
        // 8192 is set or a swap is in progress.
        if (((mnuFlg & 8192) == 0)
                 && item_chg_flg == 0)
        {
            setColor(16777215);
            window_draw(SCREEN_OFS_X + 200, 116, 600, 47, 1024);
            s60 = Java.Graphics.GetGameFontSize();
            Java.Graphics.SetGameFontSize(36);
            /**
             * キャラ詳細描画
             */
            drawStringCenter( ply_name_tbl[ chr_no ], SCREEN_CTR_X, 120);
            Java.Graphics.SetGameFontSize(s60);

            draw_ptn( 660 + (chr_no * 3), SCREEN_OFS_X + 600, 122);

        }

        reset_clip();
        if (item_chg_flg != 0)
        {
            /**
             * アイテム交換メッセージ描画
             */
            setColor(16777215);
            // item_chg_flg 1 chooses the word for the first pick of a swap, and any other non-zero
            // value chooses the word for the second pick.
            if (item_chg_flg != 0)
            {
                s2C_msg = "先";
                if (item_chg_flg == 1)
                {
                    s2C_msg = "元";
                }
                drawString_sub("入れ替え" + s2C_msg + "を選んでください",
                               SCREEN_OFS_X + 142, 95, 0);
                ac_bar(SCREEN_OFS_X + 103, 140, 752);
                drawString_sub("AUTO　自動で整頓",
                               SCREEN_OFS_X + 480, 154,
                               1);
            }
        }

    }

    /// <summary>
    /// Only stores the overlay flag and colour; map_half_poly_draw reads them.
    /// </summary>
    private void map_half_poly_set(int flg, int col)
    {

        map_half_poly_flg = (byte)flg;

        map_half_poly_col = col;

    }

    /// <summary>
    /// Fills the whole screen with the stored colour using alpha mode map_half_poly_flg - 1 (flag 1
    /// gives mode 0, flag 2 gives mode 1). It then resets alpha_mode to 0 so later drawing is
    /// unaffected and flushes the batch with i3d_flush.
    /// </summary>
    private void map_half_poly_draw()
    {

        alpha_mode = (byte)(0 + (map_half_poly_flg - 1));
        fillRectHalf(0, 0, 0,
                     SCREEN_WIDTH, SCREEN_HEIGHT,
                     map_half_poly_col);
        alpha_mode = 0;
        i3d_flush();

    }

    /// <summary>
    /// Counts party positions holding a character; empty positions hold a negative value. The
    /// result is 0–4.
    /// </summary>
    private int player_num_get()
    {
        int     i;
        int     r;

        r = 0;
        for (i=0; i<4; i++)
        {
            if (scr_hensu[262 + i] >= 0)
            {
                r += 1;
            }
        }
        return r;
    }

    /// <summary>
    /// Previews how equipping i_idx in slot soubi_idx_tbl[mode] would change character chr's stats.
    /// It shows an equipped label if the item is already worn, a cannot-equip label if bit chr of
    /// item_dat_tbl[i_idx][3] is clear, and otherwise up to four difference rows. Rows come from
    /// snapshotting four stat sums, equipping the candidate, recomputing, then restoring the old
    /// item and HP/SP. The font size is forced to 24 for the whole call and restored on exit.
    /// </summary>
    private void soubi_para_draw(int chr, int i_idx, int x, int y, int mode)
    {
        int         i;
        int     k;
        int     l;
        int     l2;
        short       s42;
        short       s44;
        int     l4;
        int     l5;
        int     l6;
        int     l7;
        int     l8;
        int     l9;
        int     l10;
        bool        z12 = false;

        /* save current size and return after this func ends */
        float cur_font_size = Java.Graphics.GetGameFontSize();
        Java.Graphics.SetGameFontSize(24);

        // In mode 2 the item also counts as worn if it sits in the next slot, soubi_idx_tbl[3].
        if ((mode == 2) && (i_idx == scr_hensu[soubi_idx_tbl[mode + 1] + chr]))
        {
            z12 = true;
        }

        reset_clip();
        if ((i_idx == scr_hensu[soubi_idx_tbl[mode] + chr]) || z12)
        {
            setColor(16776960);
            setHutiColor(0);
            drawString_sub("装備中", x + 16, y + 48, 4);
        }
        else
        {
            if ((item_dat_tbl[i_idx][3] & (1 << chr)) == 0)
            {
                setColor(16777215);
                drawString("装備×", x + 16, y + 48);
            }
            else
            {
                l = 0;
                // HP and SP are snapshotted because item_soubi may change them while the candidate
                // is tried on.
                s42 = scr_hensu[287 + chr];
                s44 = scr_hensu[295 + chr];
                // Each stat is a sum of several scr_hensu entries for the character. A weapon id
                // of 50 or more adds wep_atk_chg_chk, and an armour id of 110 or more adds
                // amr_def_tbl[id - 110]; the same formulas are repeated after equipping so both
                // sides are comparable.
                l4 = scr_hensu[303 + chr] + scr_hensu[343 + chr] + scr_hensu[425 + chr] + scr_hensu[449 + chr];
                l5 = scr_hensu[311 + chr] + scr_hensu[347 + chr] + scr_hensu[429 + chr] + scr_hensu[453 + chr];
                if (scr_hensu[323 + chr] >= 50)
                {
                    l4 += wep_atk_chg_chk(chr, scr_hensu[323 + chr]);
                }
                if (scr_hensu[327 + chr] >= 110)
                {
                    l5 += amr_def_tbl[scr_hensu[327 + chr] - 110];
                }

                l6 = scr_hensu[315 + chr] + scr_hensu[355 + chr] + scr_hensu[437 + chr];
                l7 = scr_hensu[319 + chr] + scr_hensu[351 + chr] + scr_hensu[433 + chr];
                /**
                 * 現在の値
                 */
                if (mode == 2 && scr_hensu[soubi_idx_tbl[(mode + 1)] + chr] == -1)
                {
                    mode = 3;
                }
                // k records what the target slot holds before the trial equip, so it can be put
                // back afterwards.
                k = scr_hensu[soubi_idx_tbl[mode] + chr];
                /**
                 * 現在の装備
                 */
                item_soubi(mode, i_idx, chr, -1);
                /**
                 * 計算開始
                 */
                l8 = scr_hensu[303 + chr] + scr_hensu[343 + chr] + scr_hensu[425 + chr] + scr_hensu[449 + chr];
                if (scr_hensu[323 + chr] >= 50)
                {
                    l8 += wep_atk_chg_chk(chr, scr_hensu[323 + chr]);
                }
                l9 = scr_hensu[311 + chr] + scr_hensu[347 + chr] + scr_hensu[429 + chr] + scr_hensu[453 + chr];
                if (scr_hensu[327 + chr] >= 110)
                {
                    l9 += amr_def_tbl[scr_hensu[327 + chr] - 110];
                }
                l10 = scr_hensu[315 + chr] + scr_hensu[355 + chr] + scr_hensu[437 + chr];
                l2 = scr_hensu[319 + chr] + scr_hensu[351 + chr] + scr_hensu[433 + chr];

                // Each row compares after minus before. The first row is also drawn with a zero
                // difference when the slot is 323, and the second when it is 327, so those slots
                // always show their main stat. For example, before 40 and after 35 draws the
                // decrease arrow, pattern 14 and the number 5 in digit style 1.
                if ((l8 - l4) != 0 || soubi_idx_tbl[mode] == 323)
                { /**攻防**/
                    if (l8 < l4)
                    {
                        i = 1;
                        // The arrow bobs with curTim, downward for a decrease (pattern 210) and
                        // upward for an increase (pattern 209); an unchanged value shows no arrow.
                        draw_ptn(210, x + 79, y + 10 + curTim);
                        draw_ptn(14, x + 63 - 36, y + 7);
                        draw_kazu_img(l4 - l8, 1, x + 63, y + 7, i, 1);
                    }
                    else
                    {
                        i = 2;
                        if ((l8 - l4) != 0)
                        {
                            draw_ptn(209, x + 79, y + 10 - curTim);
                        }
                        draw_ptn(13, x + 63 - 36, y + 7);
                        draw_kazu_img(l8 - l4, 1, x + 63, y + 7, i, 1);
                    }
                    draw_ptn_clip(146, x + 7, y + 7, x + 7, y + 7, 16, 20);
                    // l counts drawn rows, so every later row moves down 20 px and no gaps are
                    // left for unchanged stats.
                    l += 1;
                }
                if (((l9 - l5) != 0) || soubi_idx_tbl[mode] == 327)
                { /**抵抗力**/
                    if (l9 < l5)
                    {
                        i = 1;
                        draw_ptn(210, x + 79, y + 10 + curTim + l * 20);
                        draw_ptn(14, x + 63 - 36, y + 7 + l * 20);
                        draw_kazu_img(l5 - l9, 1, x + 63, y + 7 + l * 20, i, 1);
                    }
                    else
                    {
                        i = 2;
                        if ((l9 - l5) != 0)
                        {
                            draw_ptn(209, x + 79, y + 10 - curTim + l * 20);
                        }
                        draw_ptn(13, x + 63 - 36, y + 7 + l * 20);
                        draw_kazu_img(l9 - l5, 1, x + 63, y + 7 + l * 20, i, 1);
                    }
                    draw_ptn_clip(147, x + 7, y + 7 + l * 20, x + 7, y + 7 + l * 20, 16, 20);
                    l += 1;
                }
                if ((l10 - l6) != 0)
                {
                    /**射撃力**/
                    if (l10 < l6)
                    {
                        i = 1;
                        draw_ptn(210, x + 79, y + 10 + curTim + l * 20);
                        draw_ptn(14, x + 63 - 36, y + 7 + l * 20);
                        draw_kazu_img(l6 - l10, 1, x + 63, y + 7 + l * 20, i, 1);
                    }
                    else
                    {
                        i = 2;
                        if ((l10 - l6) != 0)
                        {
                            draw_ptn(209, x + 79, y + 10 - curTim + l * 20);
                        }
                        draw_ptn(13, x + 63 - 36, y + 7 + l * 20);
                        draw_kazu_img(l10 - l6, 1, x + 63, y + 7 + l * 20, i, 1);
                    }
                    draw_ptn_clip(150, x + 7 + 3, y + 7 + l * 20, x + 7 + 3, y + 7 + l * 20, 10, 20);
                    l += 1;
                }

                if ((l2 - l7) != 0)
                {
                    if (l2 < l7)
                    {
                        i = 1;
                        draw_ptn(210, x + 79, y + 10 + curTim + l * 20);
                        draw_ptn(14, x + 63 - 36, y + 7 + l * 20);
                        draw_kazu_img(l7 - l2, 1, x + 63, y + 7 + l * 20, i, 1);
                    }
                    else
                    {
                        i = 2;
                        if ((l2 - l7) != 0)
                        {
                            draw_ptn(209, x + 79, y + 10 - curTim + l * 20);
                        }
                        draw_ptn(13, x + 63 - 36, y + 7 + l * 20);
                        draw_kazu_img(l2 - l7, 1, x + 63, y + 7 + l * 20, i, 1);
                    }
                    draw_ptn_clip(151, x + 7, y + 7 + l * 20, x + 7, y + 7 + l * 20, 16, 20);
                }
                /**
                 * 元の装備に戻す
                 */
                if (k >= 0)
                {
                    // An empty original slot (k < 0) is restored by equipping 9999, which the code
                    // uses as its no-item value.
                    item_soubi(mode, k, chr, -1);
                }
                else
                {
                    item_soubi(mode, 9999, chr, -1);
                }
                /**
                 * HP・SPを戻す
                 */
                scr_hensu[287 + chr] = s42;
                scr_hensu[295 + chr] = s44;
                // After the original item is back, the restored HP and SP are clamped to the
                // maxima computed from the same three entries each, so a snapshot taken under
                // different equipment cannot exceed them.
                if (scr_hensu[287 + chr] > (scr_hensu[291 + chr] + scr_hensu[335 + chr] + scr_hensu[274 + chr]))
                {
                    scr_hensu[287 + chr] = (short)(scr_hensu[291 + chr] + scr_hensu[335 + chr] + scr_hensu[274 + chr]);
                }
                if (scr_hensu[295 + chr] > (scr_hensu[299 + chr] + scr_hensu[339 + chr] + scr_hensu[278 + chr]))
                {
                    scr_hensu[295 + chr] = (short)(scr_hensu[299 + chr] + scr_hensu[339 + chr] + scr_hensu[278 + chr]);
                }
            }
        }

        /* gracefully exit the function by restoring current size */
        Java.Graphics.SetGameFontSize(cur_font_size);
    }

    /// <summary>
    /// Auto-equips the best item for slots 0 and 1. Each slot's candidate list is rebuilt with
    /// soubi_list_set_sub, and only entries strictly better than the current value win. Slot 0
    /// compares through wep_atk_chg_chk on both sides, and slot 1 compares get_soubi_dat. Ties keep
    /// the current item or the earlier candidate: with a current value of 30 and candidates 28, 35,
    /// 35, the entry at k2 = 1 is equipped.
    /// </summary>
    private void saikyou_soubi_set(int chr)
    {
        int     j;

        for (j=0; j<2; j++)
        {
            soubi_list_set_sub( chr, j);
            if (have_item_list_max > 0)
            {
                int     k;
                int     k2;
                int     k1;
                k = get_soubi_dat(scr_hensu[soubi_idx_tbl[j] + chr]);
                if (j == 0)
                {
                    /**
                     * 現在の武器の攻撃力＋武器補正
                     */
                    k = wep_atk_chg_chk(chr, scr_hensu[ soubi_idx_tbl[j] + chr ] );
                }
                k1 = -1;
                for (k2=0; k2<have_item_list_max; k2++)
                {
                    // 9999 entries are skipped, because that value stands for no item in
                    // item_soubi calls.
                    if (have_item_list[k2] != 9999)
                    {
                        int k3;
                        k3 = get_soubi_dat(have_item_list[k2]);
                        if (j == 0)
                        {
                            /**
                             * have_item_list[k2]の武器の攻撃力＋武器補正
                             */
                            k3 = wep_atk_chg_chk(chr, have_item_list[k2]);
                        }
                        if (k3 > k)
                        {
                            k1 = k2;
                            k = k3;
                        }
                    }
                }
                if (k1 >= 0)
                {
                    // The list slot j is mapped through soubi_type_tbl2 to the mode item_soubi
                    // expects.
                    item_soubi(soubi_type_tbl2[j], have_item_list[k1], chr, -1);
                }
            }
        }
    }

    /// <summary>
    /// Draws a signed number in brackets whose closing bracket sits at x, using 12 px per glyph.
    /// For example, with keta 3 and x 200 the opening bracket is at 137 and the sign at 150, and
    /// the digits end just before 187. Negative values are negated, and the sign is shown by
    /// choosing a different pattern.
    /// </summary>
    private void kakko_num_draw(int num, int x, int y, int keta, int col)
    {
        /**
         * num:  数値
         * x:    x位置
         * y:    y位置
         * keta: 桁数
         * col:  カラー
         */
        byte        b_minus;

        b_minus = 0;
        if (num < 0)
        {
            b_minus = 1;
            num *= -1;
        }
        draw_ptn(11, x - 12 * (keta + 2) - 3, y); //(
        if (b_minus == 0)
        {
            draw_ptn(43, x - 12 * (keta + 1) - 2, y); //+
        }
        else
        {
            draw_ptn(29, x - 12 * (keta + 1) - 2, y); //-
        }
        draw_kazu_img(num, 1, x - 12 - 1, y, col, 1);
        draw_ptn(12, x, y); //)
    }

    /// <summary>
    /// all_ptn stores four ints per pattern, so pattern ptn starts at ptn*4. Width is the low 16
    /// bits of entry +2; for example, pattern 10 reads all_ptn[42].
    /// </summary>
    private static int get_ptn_width(int ptn)
    {
        int         index;

        index = ptn << 2;
        return all_ptn[index + 2] & 65535;
    }

    /// <summary>
    /// Height is the low 16 bits of the fourth int of the pattern's four-int record, entry ptn*4 +
    /// 3.
    /// </summary>
    private static int get_ptn_height(int ptn)
    {
        int         index;

        index = (int)ptn << 2;
        return all_ptn[index + 3] & 65535;
    }

    /// <summary>
    /// Draws the main menu: background, title, party status, the description of the selected entry
    /// and eight icons. selMnu must be 0–7 because it indexes the eight-entry description array
    /// directly.
    /// </summary>
    private void menu_main_draw()
    {
        int     i;
        string[] menu_naiyou = new string[8]{
                                           "アイテム：所持アイテムの使用と確認",
                                           "スキル：習得スキルの使用と確認",
                                           "装備：装備品の変更と確認",
                                           "カスタム：課金アイテムの購入",
                                           "ステータス：状態の確認",
                                           "フォーメーション：戦闘中の隊列変更と確認",
                                           "履歴：進行の確認",
                                           "システム：ｾｰﾌﾞ･ﾛｰﾄﾞ･ﾍﾙﾌﾟ･設定の確認"
                                       };

        cock_bg(392);
        menu_top("メニュー", 0);
        if (show_chr_sel != 0)
        {
            // With show_chr_sel set, the party status highlights show_chr; otherwise -1 is passed
            // for no highlight.
            party_stat_draw(0, show_chr, -1);
        }
        else
        {
            party_stat_draw(0, -1, -1);
        }
        setColor(16777215);
        drawString_sub(menu_naiyou[selMnu], SCREEN_CTR_X, 68, 1);
        ac_bar( (SCREEN_WIDTH  - 640) / 2 , 104, 640);


        /**
         * 8個の文字、アイコンを描画
         */
        for (i = 0; i < 8; i++)
        {
            if (i == selMnu)
            {
                if (show_chr_sel != 0)
                {
                    // Icons form a 4x2 grid 160 px apart, centred as if the screen were 854 wide.
                    // For example, i = 5 lands in column 1, row 1, at x (SCREEN_WIDTH-854)/2 +
                    // 275, y 278. The selected icon uses style 8 while a character is being
                    // chosen, style 4 otherwise, and the other icons use style 2.
                    icon_draw(i, ( SCREEN_WIDTH  - 854) / 2 + 115 + (i % 4) * 160, 118 + 160 * (i / 4), 8, 100);
                }
                else
                {
                    icon_draw(i, ( SCREEN_WIDTH  - 854) / 2 + 115 + (i % 4) * 160, 118 + 160 * (i / 4), 4, 100);
                }
            }
            else
            {
                icon_draw(i, ( SCREEN_WIDTH  - 854) / 2 + 115 + (i % 4) * 160, 118 + 160 * (i / 4), 2, 100);
            }
        }
        reset_clip();
    }

    /// <summary>
    /// Returns the list position (not the id) of the first entry in have_item_list whose flag
    /// scr_flg[400 + id] equals 1, or -1 if none matches or the list is empty.
    /// </summary>
    private short get_top_quest_no()
    {
        int     i;
        short   r;

        r = -1;
        for (i=0; i< have_item_list_max; i++)
        {
            if (scr_flg[400 + have_item_list[i]] == 1)
            {
                r = (short)i;
                break;
            }
        }
        return r;
    }

    /// <summary>
    /// Empties the message queue by resetting the count and all ten timers; the old strings stay in
    /// the array but are no longer counted.
    /// </summary>
    private void bmsg_log_init()
    {
        bmsg_log_max = 0;
        for (int i = 0; i < 10; i++)
        {
            bmsg_log_time[i] = 0;
        }
    }

    /// <summary>
    /// Appends at the end of the queue. A positive time is stored 5 ticks longer, while 0 or
    /// negative values such as -1 are stored unchanged, and bmsg_log_ctrl treats -1 specially.
    /// moji_time is set to time + 5 regardless of sign.
    /// </summary>
    private void bmsg_log_set(string msg, int time)
    {
        int     t = time;
        if (time > 0)
        {
            t += 5;
            /**
             * フェードアウト時間を付与
             */
        }
        bmsg_log_str[bmsg_log_max] = msg;
        bmsg_log_time[bmsg_log_max] = t;
        moji_time = time = time + 5;

        bmsg_log_max += 1;
    }

    private void bmsg_log_ctrl()
    {
        /**
         * 下から上に文字の入れ替えを演算する
         */
        int     i;
        int     j = 5;

        // A head timer of -1 keeps the message up indefinitely; once another message is queued it
        // becomes 1, so it expires on this same tick.
        if ((bmsg_log_time[0] == -1)
                 && (bmsg_log_max > 1))
        {
            bmsg_log_time[0] = 1;
        }
        if ( bmsg_log_time[0] > 0 )
        {
            // While more messages are waiting, when sys_save[9] is 0, or during auto battle, the
            // head's remaining time is capped at 5 ticks. For example, a head at 30 with a second
            // message queued drops to 5, then expires after five calls.
            if ( ( bmsg_log_max > 1 )
                     || ( ( sys_save[ 9 ] == 0 ) || ( btl_auto_flg ) ) )
            {
                if (bmsg_log_time[0] > j)
                {
                    bmsg_log_time[0] = j;
                }
            }
            --bmsg_log_time[0];
			/**
			 * 0 になったら
			 */
            if (bmsg_log_time[0] == 0)
            {
                // On expiry the queue shifts left one entry and each moved timer's old slot is
                // zeroed, so the next message becomes the head with its full time.
                for (i = 0; i < bmsg_log_max - 1; i++)
                {
                    bmsg_log_str[i] = bmsg_log_str[i + 1];
                    bmsg_log_time[i] = bmsg_log_time[i + 1];
                    bmsg_log_time[i + 1] = 0;
                }
                if (bmsg_log_max > 0)
                {
                    bmsg_log_max -= 1;
                }
            }
        }
        // A separate delayed item-effect message counts down here and fires item_kouka_msg_set
        // once, on the tick it reaches 0.
        if (after_item_kouka_msg_wait > 0)
        {
            /**
			 * アイテム効果の後表示メッセージの待ち時間を減らす
			 */
            after_item_kouka_msg_wait -=1;
            if (after_item_kouka_msg_wait == 0)
            {
                item_kouka_msg_set( after_item_kouka_no, 1 );
            }
        }
    }

    /// <summary>
    /// Only the head message is drawn, in a full-width 48 px window at y 412, whenever its timer is
    /// non-zero, including the -1 hold value.
    /// </summary>
    private void bmsg_log_draw()
    {
        if (bmsg_log_time[0] != 0)
        {
            window_draw(0, 412, SCREEN_WIDTH, 48, 64);
            setColor(16777215);
            /**
             * 残り表示時間が 0 以外だったら、戦闘メッセージを書く
             */
            drawStringCenter(bmsg_log_str[0], SCREEN_CTR_X, 420);
        }
    }

    /// <summary>
    /// The two strings are concatenated into one queue entry.
    /// </summary>
    private void btl_msg_log_set(string msg, string msg2, int time)
    {
        bmsg_log_set(msg + msg2, time);
    }

    private void btl_msg_log_set2(string msg, int time)
    {

        bmsg_log_set(msg, time);
    }

    private void btl_msg_log_ctrl()
    {
        bmsg_log_ctrl();
    }

    private void btl_msg_log_draw()
    {
        bmsg_log_draw();
    }

    /// <summary>
    /// Also cancels any pending delayed item-effect message before emptying the queue.
    /// </summary>
    private void btl_msg_log_clear()
    {
        /**
         * 戦闘メッセージをクリア処理
         */
        after_item_kouka_msg_wait = 0;
        bmsg_log_init();
    }

    /// <summary>
    /// Chooses the default target selUse and marks it. mode 0 searches party indices 0 up to
    /// btl_ply_max; any other mode searches enemies by area. z2E is set for commands 2 and 9, which
    /// read the skill table at skillIdxSta. area_check is reset first and then set from the chosen
    /// target's btl_chr_area.
    /// </summary>
    private void fast_tag_set(int mode)
    {
        int     i = 0;
        int     j;
        bool    z2E = false;

        if ((btl_com_dat == 2)
                 || (btl_com_dat == 9))
        {
            z2E = true;
        }
        btl_target_reset();
        area_check = 0;
        if (mode == 0)
        {
            while (true)
            {
                // Skills whose column 3 is 1 or column 11 is -2 target the acting character,
                // btl_act_que_tbl[0], and skip the search.
                if (z2E && skillIdxSta < 100
                         && (skill_data_tbl[skillIdxSta][3] == 1
                             || skill_data_tbl[skillIdxSta][11] == -2))
                {
                    selUse = (byte)btl_act_que_tbl[0];
                    break;
                }
                // Characters with flag bit 19 are never chosen by either search pass.
                if ( ( i >= 0 ) && ( ( btl_chr_flg[ i ] & ( 1 << 19 ) ) == 0 ) )
                {
                    // && binds tighter than ||, so this is (item command 3 with item type 22) or
                    // (skill command 2 with skill column 8 equal to 19); those revival-style
                    // actions pick the first character whose HP is 0 or less.
                    if (btl_com_dat == 3
						&& item_dat_tbl[(int)have_item_list[itemIdx]][2] == 22
						|| btl_com_dat == 2
						&& skillIdxSta < 100
						&& skill_data_tbl[skillIdxSta][8] == 19
                    )
                    {

                        if (btl_chr_hp[i] <= 0) //死んでいる
                        {
							selUse = i;
							break;
                        }
                    }
                    else
                    {
                        /**
                         * 生きている
                         */
                        if (btl_chr_hp[i] > 0)
                        {
                            // Skills with column 3 equal to 3, 4 or 5 accept only living
                            // characters whose btl_chr_pos is 0; all other actions accept any
                            // living character.
                            if (z2E && skillIdxSta < 100
                                && (skill_data_tbl[skillIdxSta][3] == 3
                                    || skill_data_tbl[skillIdxSta][3] == 5
                                    || skill_data_tbl[skillIdxSta][3] == 4))
                            {
                                if (btl_chr_pos[i] == 0)
                                {
                                    selUse = i;
                                    break;
                                }
                            }
                            else
                            {
                                selUse = i;
                                break;
                            }

                        }
                    }
                }
                i += 1;
                // When the scan runs off the end, a second pass takes the first living character
                // without bit 19 and ignores the position and revival rules. If none qualifies,
                // selUse keeps its previous value.
                if (i >= btl_ply_max)
                {
                    for (i = 0; i < btl_ply_max; i++)
                    {
                        if ((btl_chr_hp[i] > 0) && ((btl_chr_flg[i] & (1 << 19)) == 0))
                        {
                            selUse = i;
                            break;
                        }
                    }
                    break;
                }
            }

            // Revival-style actions are marked with btl_target_set, and everything else with
            // skl_target_set.
            if (btl_com_dat == 3 && item_dat_tbl[(int)have_item_list[itemIdx]][2] == 22
				|| ( btl_com_dat == 2 && skillIdxSta < 100 && skill_data_tbl[skillIdxSta][8] == 19)
            )
            {
                btl_target_set( selUse );
            }
            else
            {
                skl_target_set( selUse );
            }
            area_check = (sbyte)btl_chr_area[ selUse ];

        }
        else
        {
            /**
			 * mode == 1 : 敵攻撃時
			 */
            j = 6;
            // Starting at area 6, area_emy_idx_get is tried until it returns something other than
            // -1. Past area 13 the search gives up with btl_ply_max, which is the first enemy
            // index.
            i = -1;

			do {
                    i = area_emy_idx_get(j);
                    j = j + 1;
                    if (j > 13)
                    {
                        j = 6; /* 無限ループ回避 */
                        i = btl_ply_max;
                        if (Java.IApplication.DebugMode())
                        {
                            Java.Log.debug("fast_tag_set2 無限ループ回避処理実行2");
                        }
                        break;
                    }
			} while (i == -1);

            // target_reset returns an absolute index; subtracting btl_ply_max makes i
            // enemy-relative, which is what selUse holds in this mode.
            i = target_reset(i, 0) - btl_ply_max;



            while (true)
            {
                // j passes 14 only after every remaining area has been tried; the first enemy
                // (relative 0) is then used.
                if (j > 14)
                {
                    if (Java.IApplication.DebugMode())
                    {
                        Java.Log.debug("fast_tag_set2-2 無限ループ回避処理実行");
                    }
                    i = 0; /* 無限ループ回避 */
                    break;
                }
                else
                {
                    // A candidate must be alive and lack flag bit 17, then pass a range rule.
                    // Size-4 enemies always qualify. Plain commands also accept btl_chr_pos 0, pos
                    // 1 when forward_cnt is 0, a weapon of item column 1 type 1 or 2, or wep_yoko.
                    // Skills accept pos 1 unless skill column 3 is 3, 4 or 5, and pos 0 unless
                    // column 3 is 10.
                    if (i >= 0 && btl_chr_hp[i + btl_ply_max] > 0 && (btl_chr_flg[i + btl_ply_max] & (1 << 17)) == 0)
                    {
                        if (btl_chr_size[i + btl_ply_max] == 4
                            || (z2E == false
                                && (btl_chr_pos[i + btl_ply_max] == 0
                                    || (forward_cnt == 0 && btl_chr_pos[i + btl_ply_max] == 1)
                                    || item_dat_tbl[(int)scr_hensu[323 + scr_hensu[262 + btl_act_que_tbl[0]]]][1] == 1
                                    || item_dat_tbl[(int)scr_hensu[323 + scr_hensu[262 + btl_act_que_tbl[0]]]][1] == 2
                                   )
                               )
                                || (z2E == false && wep_yoko(btl_act_que_tbl[0]))
                                || (z2E && (skill_data_tbl[skillIdxSta][3] != 3
                                            && skill_data_tbl[skillIdxSta][3] != 5
                                            && skill_data_tbl[skillIdxSta][3] != 4
                                            && btl_chr_pos[i + btl_ply_max] == 1)
                                    || (z2E && skill_data_tbl[skillIdxSta][3] != 10 && btl_chr_pos[i + btl_ply_max] == 0)
                                   )
                           )
                        {
                            selUse = i;
                            break;
                        }
                    }
                    // A failed candidate moves on to the enemy in the next area, again made
                    // enemy-relative.
                    i = area_emy_idx_get(j) - btl_ply_max;
                    j = j + 1;
                }
            }
            skl_target_set(i + btl_ply_max);
            // Enemy areas start at 6, so subtracting 6 makes area_check 0-based for enemies too.
            area_check = (sbyte)( btl_chr_area[ i + btl_ply_max ] - 6 );
        }

    }

    /// <summary>
    /// Converts the current selection into target-table entries for phase btl_pha and draws the
    /// markers. Phase 6 picks party members, phase 7 picks enemies, and phase 4 only redraws the
    /// existing table. tag_set_flg is set on every call, including unhandled phases.
    /// </summary>
    private void tag_sel_draw()
    {
        int        j;
        switch (btl_pha)
        {
            case 6:
                btl_target_reset();
                // Items whose effect column 1 has bit 30, 20, 19 or 16 set, or whose heal kind is
                // 11, target every party member that zen_tag_chk accepts.
                if (btl_com_dat == 3
                    && ((item_effect_no_tbl[(int)have_item_list[itemIdx]][1] & ((1 << 30) | (1 << 20) | (1 << 19) | (1 << 16))) != 0
                        || get_item_heal(have_item_list[itemIdx], 0) == 11))
                {
                    j = 0;
                    for (; j < btl_ply_max; j++)
                    {

                        if (zen_tag_chk(j) != 0)
					    {
						    btl_target_set(j);
						}
	                }

	                tag_area_draw_sub();

	            }
				else if (btl_com_dat == 2 || btl_com_dat == 9
							|| btl_com_dat == 3 && item_dat_tbl[(int)have_item_list[itemIdx]][2] == 24)
                {
                    // Skills, command 9 and items of type 24 mark selUse through skl_target_set
                    // and draw the whole table, which can hold more than one entry.
                    skl_target_set(selUse);
                    tag_area_draw_sub();
                }
                else
                {
                    skl_target_set(selUse);

                    if (btl_com_dat == 1)
                    {
                        // For a plain attack, if the acting character holds any listed weapon, the
                        // whole table is drawn. The break leaves the switch early, so the single
                        // marker below is skipped but tag_set_flg is still set.
                        if (chr_wep_chk(btl_act_que_tbl[0], 359) != 0
                            || chr_wep_chk(btl_act_que_tbl[0], 77) != 0
                            || chr_wep_chk(btl_act_que_tbl[0], 91) != 0
                            || chr_wep_chk(btl_act_que_tbl[0], 359) != 0
                            || chr_wep_chk(btl_act_que_tbl[0], 75) != 0
                            || chr_wep_chk(btl_act_que_tbl[0], 71) != 0
                            || chr_wep_chk(btl_act_que_tbl[0], 107) != 0)
                        {
                            tag_area_draw_sub();

                            break;
                        }
                    }
                    // The single marker uses curTim as its animation phase, while table drawing
                    // uses sysTim % 4.
                    tag_area_draw(selUse, curTim);

                }
                break;
            case 7:
				if( ( btl_com_dat == 3 )
					&& ( item_effect_no_tbl[ (int)have_item_list[ itemIdx ] ][1] & ( (1 << 30) | (1 << 20) | (1 << 19) | (1 << 16) ) ) != 0 )
                {
                    btl_target_reset();
                    // The all-target effect mask used in phase 6 applies here to enemies, indices
                    // btl_ply_max up to btl_chr_max.
                    j = btl_ply_max;
                    for (; j < btl_chr_max; j++)
                    {

                        if (zen_tag_chk(j) != 0)
                        {
                            btl_target_set(j);
                        }
                    }
                    tag_area_draw_sub();
                }
                else
                {
                    btl_target_reset();
                    // selUse is enemy-relative in this phase, so btl_ply_max is added to get the
                    // absolute index.
                    skl_target_set(selUse + btl_ply_max);
                    tag_area_draw_sub();
                }
                break;
            case 4:
                tag_area_draw_sub();
                break;
            default:
                break;
        }
        tag_set_flg = true;
    }

    private void tag_area_draw_sub()
    {
        // Entries equal to -1 are empty slots; every other entry up to tag_set_idx_max gets a
        // marker with phase sysTim % 4, so the phase is 0–3.
        for (int i = 0; i < tag_set_idx_max; i++)
        {
            if (btl_tag_set_tbl[i] != -1)
            {
                tag_area_draw(btl_tag_set_tbl[i], sysTim % 4);
            }
        }
    }

    /// <summary>
    /// Draws an animated cursor on character idx and records it in Attack_Target, but only when the
    /// phase allows it. Phase 6 draws unless the skill targets the user (column 3 is 1 or column 11
    /// is -2). Phase 7 draws unless a plain attack is made with weapon 76. Phase 4 draws only while
    /// btl_moji_flg bit 11 is set.
    /// </summary>
    private void tag_area_draw(int idx, int time)
    {
        int     l2C;
        int     l2C_1;
        int     l2C_2;
        bool    z2E = false;

        if ((btl_com_dat == 2) || (btl_com_dat == 9))
        {
            z2E = true;
        }
        reset_clip();
        if ((btl_pha == 6
                && ( !z2E || ( z2E && skill_data_tbl[ skillIdxSta ][ 11 ] != -2 && skill_data_tbl[ skillIdxSta ][ 3 ] != 1 ) ))
            || ( btl_pha == 7
                 && ( chr_wep_chk( btl_act_que_tbl[ 0 ], 76 ) == 0
                      || btl_com_dat != 1 ) )
            || ( btl_pha == 4
                 && ( btl_moji_flg & ( 1 << 11 ) ) != 0 ))
        {
            l2C = pos_x_get(idx, btl_chr_down_x[idx]);
            l2C_1 = 0;
            l2C_2 = 0;
			// The marker is lowered 30 px for a party member at 0 HP or less, and 36 px for enemy
			// numbers 12 and 25.
			if(idx < btl_ply_max)
            {
                if (btl_chr_hp[idx] <= 0) //死亡時
                {
				    l2C_2 = 30;
				}
            }
			else
            {
                if (btl_emy_no[idx - btl_ply_max] == 12 || btl_emy_no[idx - btl_ply_max] == 25)
                {
					 l2C_2 += 36;
				}
			}
            // time shifts the sprite by 8 px per step and fades it to (128-16*time)*100/128
            // percent. For example, time 0 draws at 100 and time 3 at 62, with the offset going
            // from -64 to -40.
            draw_ptn_sub(240, SCREEN_OFS_X + l2C + l2C_1 - 64 + 8 * time, btl_chr_cen_y[idx] + l2C_2 - 64 + 8 * time, 1, (128 - 16 * time) * 100 / 128);
            Attack_Target = (byte)idx;
            if (btl_pha == (7) || btl_pha == (6))
            {
                // Unless btl_moji_flg bit 13 is set, phases 6 and 7 raise bit 9 and set moji_time
                // to 1 every time a marker is drawn.
                if ((btl_moji_flg & (1 << 13)) == 0)
				{
					btl_moji_flg |= 1 << 9;
                    moji_time = 1;
                }
            }
        }
    }

    /// <summary>
    /// Draws a 3-px enemy HP bar of width wid, with a 1-px line hgt-1 px below its top. Enemy
    /// numbers 26 and 27 move it up 40 px, and 12 and 25 move it down 150 px. With num_max of 0 or
    /// less, only the lower line is drawn.
    /// </summary>
    private void stat_emy_hp_draw(int num, int num_max, int zoku, int x, int y, int wid, int hgt, int idx)
    {
        int        l, wk_y, wid_max;

        reset_clip();
        l = 0;

        wk_y = l;
        wid_max = l;
        if ((btl_emy_no[(idx - btl_ply_max)] == 26 || btl_emy_no[idx - btl_ply_max] == 27))

        {
            y -= 40;
        }
        if (btl_emy_no[(idx - btl_ply_max)] == 12 || btl_emy_no[(idx - btl_ply_max)] == 25)
        {
            y += 150;
        }
        wid = wid - (wid_max - wk_y);
        setColor(0);
        drawLine(x + wid_max, y + hgt - 1, x + wid_max + wid - 1, y + hgt - 1);
        /**
         * バーのベースとなる黒枠表示
         */
        if (num_max > 0)
        {
            int         per;
            // The filled length wid*num/num_max is computed in 19-bit fixed point. For example,
            // wid 50, num_max 300 and num 7 give 26214400/300 = 87381, and 87381*7 >> 19 = 1.
            per = (wid << 19 /* 524288 */) / num_max;
            per = (per * num) >> 19;
            // Any remaining HP shows at least 1 px, and full HP fills exactly wid so rounding
            // never leaves a gap at the end.
            if (num > 0 && per == 0)
            {
                per = (int)1;
            }
            else if (num_max == num)
            {
                per = wid;
            }
            if (num != 0)
            {
                setColor(16754109);
                drawLine(x + wid_max, y, x + wid_max + per - 1, y);
                drawLine(x + wid_max, y + 1, x + wid_max + per - 1, y + 1);
                setColor(16208507);
                drawLine(x + wid_max, y + 2, x + wid_max + per - 1, y + 2);
                setColor(7602180);
                // The part after the filled length is painted in the empty colour; at 0 HP the
                // whole bar gets that colour.
                fillRect(x + wid_max + per, y, wid - per, 3);
            }
            else
            {
                setColor(7602180);
                fillRect(x + wid_max, y, wid, 3);
            }
        }
        reset_clip();
    }

    /// <summary>
    /// Places an HP bar above enemy idx, sized from its scaled sprite and drawn with
    /// btl_chr_hp_write rather than btl_chr_hp. Enemies with a maximum HP of 0 or less get no bar.
    /// </summary>
    private void emy_hp_bar_draw(int idx, int x, int y)
    {
        int     i, j, wk_x, i_height;

        if (btl_chr_hp_max[idx] > 0)
        {
            i = btl_chr_width[idx] * emy_draw_rate_get(idx) / 100 - 16;
            wk_x = i;
            j = btl_chr_height[idx] * emy_draw_rate_get(idx) / 100 - 16;
            // The bar width is the scaled sprite width minus 16, clamped to 38–60 px.
            if (i < 38) //最低値設定
            {
                wk_x = 38;
            }
            if (i > 60) //60で打ち止め
            {
                wk_x = 60;
            }
            // + binds tighter than >>, so the bar is centred on the scaled sprite width. For
            // example, a scaled width of 100 gives i = 84 and wk_x = 60, so x moves right by 50 -
            // 30 = 20.
            x = x + (i + 16 >> 1) - (wk_x >> 1);//位置
            i_height = 4;
            if ((btl_chr_flg2[idx] & (1 << 2)) != 0)
            {
			    y -= 10;
			}
            y -= i_height;// バー位置調整
            // The bar is never placed above y 21, even after the flag2 bit 2 lift and the 4 px
            // adjustment.
            if (y < 21)
            {
                y = 21;
            }
            // While flag2 bit 21 or flag bit 17 is set, the bar is drawn empty unless
            // bcombo_ply_flg is set.
            if (((btl_chr_flg2[idx] & (1 << 21)) != 0) || ((btl_chr_flg[idx] & (1 << 17)) != 0))
            {
                if (!bcombo_ply_flg)
                {
                    // The table index idx - (btl_ply_max - keep_mon_num) offsets the enemy index
                    // by keep_mon_num.
                    stat_emy_hp_draw(0, btl_chr_hp_max[idx], btl_mst_zoku[idx - (btl_ply_max - keep_mon_num)], x, y, wk_x, 4, idx);
                    return;
                }
            }
            stat_emy_hp_draw(btl_chr_hp_write[idx], btl_chr_hp_max[idx], btl_mst_zoku[idx - (btl_ply_max - keep_mon_num)], x, y, wk_x, 4, idx);
        }

    }
}

/*
 * Draws the party status panel, and builds and maintains the item lists used by the equipment and
 * item menus, all through fields shared across the partial class. party_stat_draw reads up to four
 * party slots, either from scr_hensu or from the save preview buffer sav_tmp_dat. It picks a stat
 * source and layout by mode, then issues window, gauge, pattern and digit draw calls.
 * soubi_list_set and soubi_list_set_sub fill have_item_list and have_item_list_max with owned
 * items that match an equipment type and a character. item_reset rebuilds the list and pulls the
 * scroll position and cursor back into range, and get_have_item_num counts an item in stock plus
 * the copies the party has equipped.
 */
using System;
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour
{
    /// <summary>
    /// Draws four rows, one per party slot ii from 0 to 3, with mode choosing the layout and data
    /// source. Modes 0 and 2 read live stats, modes 3 and 4 read battle arrays indexed by slot, and
    /// any other mode reads the saved-game preview at sav_tmp_idx. act marks the highlighted row
    /// and _lock a second marked row (modes 0 and 3). In every mode but 3 and 4, act equal to
    /// STATUS_KCHECK_NOCHECK highlights every row's text. A row whose slot is empty (chr_no
    /// negative) gets only its frame or separator.
    /// </summary>
    void party_stat_draw(Int32 mode, Int32 act, Int32 _lock)
    {
        Int32 ii;
        Int32 chr_no;
        // x_add and y_add are set only in modes 2 and 4, where rows are drawn relative to them;
        // the other layouts compute positions from SCREEN_WIDTH and SCREEN_OFS_X directly.
        Int32 x_add = 0;
        Int32 y_add = 0;
        Int32 size = (Int32)Java.Graphics.GetGameFontSize();

        // Modes 2 and 4 draw a separate window per row, so only the other modes get one shared
        // 688x178 frame at y 460, centred horizontally.
        if (mode != 4 && mode != 2)
        {
            window_draw((Int32)((SCREEN_WIDTH - 688) / 2), 460, (Int32)(688), (Int32)(178), 2048);
        }
        for (ii = 0; ii < 4; ii++)
        {
            Int32 iy;

            // iy is the vertical step between rows: 104 in modes 2 and 4 and 42 in the compact
            // layouts, so row ii starts ii*iy below the first.
            if (mode == 4)
            {
                iy = (Int32)(104);
                x_add = (Int32)(SCREEN_OFS_X + 147);
                y_add = (Int32)(168);
            }
            else if (mode == 2)
            {
                iy = (Int32)(104);
                x_add = (Int32)(SCREEN_OFS_X + 147);
                y_add = (Int32)(163);
            }
            else
            {
                iy = (Int32)(104 - 62);
            }

            // Save-preview modes take the character from columns 9 to 12 of the selected save
            // entry. With no entry selected (sav_tmp_idx negative), chr_no is -1, which skips the
            // stat block below and with it every other read of sav_tmp_dat[sav_tmp_idx].
            if (mode == 0 || mode == 2 || mode == 3 || mode == 4)
            {
                chr_no = (Int32)(scr_hensu[262 + (Int32)(ii)]);
            }
            else
            {
                if (sav_tmp_idx >= 0)
                    chr_no = (Int32)(sav_tmp_dat[sav_tmp_idx][9 + (Int32)(ii)]);
                else
                    chr_no = (Int32)(-1);
            }

            // The compact layouts put a separator bar under the first three rows only, the fourth
            // being the last.
            if (mode != 2 && mode != 4)
            {
                if (ii < 3)
                {
                    ac_bar((Int32)(SCREEN_WIDTH - 640) / 2, (Int32)(504 + ii * iy), (Int32)(640));
                }
            }

            // Mode 3 frames only the _lock row (style 8); mode 0 frames the act row with style 4,
            // and the _lock row with style 8 only when it is not also act.
            if (mode == 3)
            {
                if (ii == _lock)
                {
                    window_draw((Int32)((SCREEN_WIDTH - 640) / 2 - 20), (Int32)((463 + ii * iy)), (Int32)(684), (Int32)(48), (Int32)(8));
                }
            }
            else if (mode == 0)
            {
                if (ii == act)
                {
                    window_draw((Int32)((SCREEN_WIDTH - (Int32)(640)) / 2 - 20), (Int32)(463 + ii * iy), (Int32)(684), (Int32)(48), (Int32)(4));
                }
                else if (ii == _lock)
                {
                    window_draw((Int32)((SCREEN_WIDTH - (Int32)(640)) / 2 - 20), (Int32)(463 + ii * iy), (Int32)(684), (Int32)(48), (Int32)(8));
                }
            }
            else if (mode == 2)
            {
                // Each row gets its own 658x105 window, style 4 when highlighted and 2 otherwise.
                // y_add is reset to 163 on every pass, so the decrement only moves this row's
                // contents one pixel above its window: the window sits at 163 + ii*104 and the
                // contents are based on 162 + ii*104.
                if (ii == act || act == STATUS_KCHECK_NOCHECK)
                {
                    window_draw((Int32)(x_add), (Int32)(y_add + ii * iy), (Int32)(658), (Int32)(105), (Int32)(4));
                }
                else
                {
                    window_draw((Int32)(x_add), (Int32)(y_add + ii * iy), (Int32)(658), (Int32)(105), (Int32)(2));
                }
                y_add--;
            }

            if (chr_no >= 0)
            {
                String b;
                Int32 cHp;
                Int32 cSp;
                Int32 mHp;
                Int32 mSp;
                Int32 cLv;
                // Max HP and SP are each the sum of three scr_hensu entries per character, and the
                // stored level is zero-based, so a stored 0 shows as level 1.
                if (mode == 0 || mode == 2)
                {
                    b = (String)(ply_name_tbl[(Int32)(chr_no)]);
                    cHp = (Int32)(scr_hensu[287 + (Int32)(chr_no)]);
                    cSp = (Int32)(scr_hensu[295 + (Int32)(chr_no)]);
                    mHp = (Int32)(scr_hensu[291 + (Int32)(chr_no)]) + (Int32)(scr_hensu[335 + (Int32)(chr_no)]) + (Int32)(scr_hensu[274 + (Int32)(chr_no)]);
                    mSp = (Int32)(scr_hensu[299 + (Int32)(chr_no)]) + (Int32)(scr_hensu[339 + (Int32)(chr_no)]) + (Int32)(scr_hensu[278 + (Int32)(chr_no)]);
                    cLv = (Int32)(scr_hensu[282 + (Int32)(chr_no)] + 1);
                }
                else if (mode == 3 || mode == 4)
                {
                    b = (String)(ply_name_tbl[(Int32)(chr_no)]);
                    cLv = (Int32)(scr_hensu[282 + (Int32)(chr_no)] + 1);
                    cHp = (Int32)(btl_chr_hp_write[(Int32)(ii)]);
                    cSp = (Int32)(btl_chr_sp_write[(Int32)(ii)]);
                    mHp = (Int32)(btl_chr_hp_max[(Int32)(ii)]);
                    mSp = (Int32)(btl_chr_sp_max[(Int32)(ii)]);
                }
                else
                {
                    // When column 42 of the save entry is 1, character 0 is shown with megami_name
                    // instead of the saved name; every other value is read by slot from columns
                    // starting at 15, 21, 27, 45 and 51.
                    if (sav_tmp_dat[(Int32)sav_tmp_idx][42] == 1 && chr_no == 0)
                    {
                        b = (String)(megami_name);
                    }
                    else
                    {
                        b = (String)(sav_tmp_dat_name[(Int32)sav_tmp_idx][(Int32)(ii)]);
                    }
                    cHp = (Int32)(sav_tmp_dat[(Int32)sav_tmp_idx][21 + (Int32)(ii)]);
                    cSp = (Int32)(sav_tmp_dat[(Int32)sav_tmp_idx][27 + (Int32)(ii)]);
                    mHp = (Int32)(sav_tmp_dat[(Int32)sav_tmp_idx][45 + (Int32)(ii)]);
                    mSp = (Int32)(sav_tmp_dat[(Int32)sav_tmp_idx][51 + (Int32)(ii)]);
                    cLv = (Int32)(sav_tmp_dat[(Int32)sav_tmp_idx][15 + (Int32)(ii)] + 1);
                }
                reset_clip();

                Int32 min_col;
                // Mode 4 draws a large card per character: portrait pattern, name, level, HP/SP
                // gauges and digits, plus two values read with sint_get from a pair of scr_hensu
                // entries per character, at offsets 623 and 615 plus twice chr_no.
                if (mode == 4)
                {
                    draw_ptn(659 + (Int32)(chr_no) * 3, (Int32)(x_add + 465), (Int32)(y_add + 11 + ii * iy));
                    reset_clip();
                    setColor((Int32)(Java.Graphics.getColorOfRGB(255, 255, 255)));
                    setHutiColor((Int32)(0));
                    drawString_sub(b, (Int32)(x_add + 108), (Int32)(y_add + 14 + ii * iy), (Int32)(5));
                    draw_ptn(143, (Int32)(x_add + 205), (Int32)(y_add + 20 + ii * iy));
                    draw_kazu_img(cLv, (Int32)(1), (Int32)(x_add + 267), (Int32)(y_add + 20 + ii * iy), (Int32)(4), (Int32)(1));
                    draw_ptn(152, (Int32)(x_add + 329), (Int32)(y_add + 24 + ii * iy));
                    draw_kazu(sint_get(scr_hensu, (Int32)(623 + ((Int32)(chr_no) << 1))), (Int32)(1), (Int32)(x_add + 479), (Int32)(y_add + 22 + ii * iy));
                    ac_bar((Int32)(x_add + 328), (Int32)(y_add + 48 + ii * iy), (Int32)(173));
                    draw_ptn(153, (Int32)(x_add + 329), (Int32)(y_add + 60 + ii * iy));
                    // A stored level of 98 or more (shown as 99 or higher) draws a minus_draw mark
                    // in place of the second value.
                    if (scr_hensu[282 + (Int32)(chr_no)] < 98)
                    {
                        draw_kazu(sint_get(scr_hensu, (Int32)(615 + ((Int32)(chr_no) << 1))), (Int32)(1), (Int32)(x_add + 479), (Int32)(y_add + 58 + ii * iy));
                    }
                    else
                    {
                        minus_draw((Int32)(x_add + 479), (Int32)(y_add + 58 + ii * iy), 7, (Int32)(0), 1);
                    }
                    reset_clip();
                    stat_gage_draw((Int32)(cHp), (Int32)(mHp), (Int32)(0), x_add + (Int32)(18), y_add + (Int32)(70 + ii * iy), (Int32)(145), (Int32)(18));
                    stat_gage_draw((Int32)(cSp), (Int32)(mSp), (Int32)(1), x_add + (Int32)(176), y_add + (Int32)(70 + ii * iy), (Int32)(145), (Int32)(18));
                    // min_col picks the digit colour: 3 when HP is zero or below, 1 when HP is
                    // under a fifth of max using integer division, else 0. With mHp 99, 99/5 is
                    // 19, so cHp 18 gives 1 and cHp 19 gives 0.
                    min_col = (Int32)(0);
                    if (cHp <= 0)
                    {
                        min_col = (Int32)(3);
                    }
                    else if (mHp / 5 > cHp)
                    {
                        min_col = (Int32)(1);
                    }
                    draw_ptn((Int32)(144), x_add + (Int32)(17 - 5), y_add + (Int32)(54 - 6 + ii * iy));
                    draw_kazu_img(cHp, (Int32)(1), x_add + (Int32)(151 - 7 - 66), y_add + (Int32)(54 - 6 + ii * iy), (Int32)(min_col), (Int32)(1));
                    draw_ptn((Int32)(10), x_add + (Int32)(151 - 2 - 55), y_add + (Int32)(54 - 6 + ii * iy));
                    draw_kazu_img(mHp, (Int32)(1), x_add + (Int32)(151 - 3), y_add + (Int32)(54 - 6 + ii * iy), (Int32)(min_col), (Int32)(1));
                    // SP digits keep colour 3 for a character at zero HP, but never take the
                    // low-HP colour 1.
                    if (min_col != 3) min_col = (Int32)(0);
                    draw_ptn((Int32)(145), x_add + (Int32)(158 + 20 - 2 - 5), y_add + (Int32)(54 - 6 + ii * iy));
                    draw_kazu_img(cSp, 1, x_add + (Int32)(312 - 9 - 66), y_add + (Int32)(54 - 6 + ii * iy), (Int32)(min_col), (Int32)(1));
                    draw_ptn((Int32)(10), x_add + (Int32)(312 - 4 - 55), y_add + (Int32)(54 - 6 + ii * iy));
                    draw_kazu_img((Int32)(mSp), (Int32)(1), x_add + (Int32)(312 - 5), y_add + (Int32)(54 - 6 + ii * iy), (Int32)(min_col), (Int32)(1));
                }
                else if (mode == 3)
                {
                    // Mode 3 highlights text only for the act row and, unlike the other modes,
                    // ignores STATUS_KCHECK_NOCHECK; the highlighted row gets bit 4 added to col
                    // alongside set_act_col.
                    Int32 col = (Int32)(1);

                    if (ii == act)
                    {
                        set_act_col();
                        col |= (Int32)(4);
                    }
                    else
                    {
                        setColor((Int32)(Java.Graphics.getColorOfRGB(255, 255, 255)));
                    }
                    drawString_sub(b, (Int32)(SCREEN_WIDTH - (Int32)(640)) / 2 + 78, (Int32)(468 + ii * iy), (Int32)(col));
                    draw_ptn((Int32)(660 + (Int32)(chr_no) * 3), (Int32)((SCREEN_WIDTH - (Int32)(640)) / 2 + (Int32)(160 + 160 + 160) - 16), (Int32)(468 + ii * iy));
                    reset_clip();
                    stat_gage_draw((Int32)(cHp), (Int32)(mHp), (Int32)(0), (Int32)(SCREEN_WIDTH - (Int32)(640)) / 2 + (Int32)160, (Int32)(490 + ii * iy), (Int32)(150), (Int32)(14));
                    stat_gage_draw((Int32)(cSp), (Int32)(mSp), (Int32)(1), (Int32)(SCREEN_WIDTH - (Int32)(640)) / 2 + (Int32)(160 + 160), (Int32)(490 + ii * iy), (Int32)(150), (Int32)(14));
                    min_col = (Int32)(0);
                    if (cHp <= 0)
                    {
                        min_col = (Int32)(3);
                    }
                    else if (mHp / 5 > cHp)
                    {
                        min_col = (Int32)(1);
                    }
                    draw_ptn((Int32)(144), (Int32)(SCREEN_WIDTH - (Int32)(640)) / 2 + (Int32)160, (Int32)(468 + ii * iy));
                    draw_kazu_img(cHp, (Int32)(1), (Int32)(SCREEN_OFS_X + (Int32)(455 - 66)), (Int32)(468 + ii * iy), (Int32)(min_col), (Int32)(1));
                    draw_ptn((Int32)(10), (Int32)(SCREEN_OFS_X + (Int32)(460 - 3 - 55)), (Int32)(468 + ii * iy));
                    draw_kazu_img(mHp, (Int32)(1), (Int32)(SCREEN_OFS_X + (Int32)455), (Int32)(468 + ii * iy), (Int32)(min_col), (Int32)(1));
                    if (min_col != 3) min_col = (Int32)(0);
                    draw_ptn((Int32)(145), (Int32)(SCREEN_WIDTH - (Int32)(640)) / 2 + (Int32)160 + 160, (Int32)(468 + ii * iy));
                    draw_kazu_img(cSp, 1, (Int32)(SCREEN_OFS_X + (Int32)(614 - 66)), (Int32)(468 + ii * iy), (Int32)(min_col), (Int32)(1));
                    draw_ptn((Int32)(10), (Int32)(SCREEN_OFS_X + (Int32)(617 - 1 - 55)), (Int32)(468 + ii * iy));
                    draw_kazu_img((Int32)(mSp), (Int32)(1), (Int32)(SCREEN_OFS_X + (Int32)(614)), (Int32)(468 + ii * iy), (Int32)(min_col), (Int32)(1));

                    // btl_stat_ptn_draw(2) runs once for each occupied row, after that row's
                    // numbers.
                    btl_stat_ptn_draw(2);
                }
                else if (mode == 2)
                {
                    // The mode 2 portrait pattern uses base 659 with a stride of 3 per character,
                    // one below the 660 base used by the compact layouts.
                    draw_ptn(659 + (Int32)(chr_no) * 3, (Int32)(x_add + 470), (Int32)(y_add + 12 + ii * iy));
                    Int32 col = (Int32)(1);
                    if (ii == act || act == STATUS_KCHECK_NOCHECK)
                    {
                        set_act_col();
                        col |= (Int32)(4);
                    }
                    else
                    {
                        setColor((Int32)(Java.Graphics.getColorOfRGB(255, 255, 255)));
                    }
                    drawString_sub(b, (Int32)(x_add + 108), (Int32)(y_add + 14 + ii * iy), (Int32)(col));
                    draw_ptn(143, (Int32)(x_add + 215), (Int32)(y_add + 20 + ii * iy));
                    draw_kazu_img(cLv, (Int32)(1), (Int32)(x_add + 277), (Int32)(y_add + 20 + ii * iy), (Int32)(4), (Int32)(1));
                    reset_clip();
                    stat_gage_draw((Int32)(cHp), (Int32)(mHp), (Int32)(0), (Int32)(x_add + 18), (Int32)(y_add + 70 + ii * iy), (Int32)(145), (Int32)(18));
                    stat_gage_draw((Int32)(cSp), (Int32)(mSp), (Int32)(1), (Int32)(x_add + 18 + 158), (Int32)(y_add + 70 + ii * iy), (Int32)(145), (Int32)(18));
                    min_col = (Int32)(0);
                    if (cHp <= 0)
                    {
                        min_col = (Int32)(3);
                    }
                    else if (mHp / 5 > cHp)
                    {
                        min_col = (Int32)(1);
                    }
                    draw_ptn((Int32)(144), (Int32)(x_add + 17 - 5), (Int32)(y_add + 54 - 6 + ii * iy));
                    draw_kazu_img(cHp, (Int32)(1), (Int32)(x_add + 151 - 7 - 66), (Int32)(y_add + 54 - 6 + ii * iy), (Int32)(min_col), (Int32)(1));
                    draw_ptn((Int32)(10), (Int32)(x_add + 151 - 2 - 55), (Int32)(y_add + 54 - 6 + ii * iy));
                    draw_kazu_img(mHp, (Int32)(1), (Int32)(x_add + 151 - 3), (Int32)(y_add + 54 - 6 + ii * iy), (Int32)(min_col), (Int32)(1));
                    if (min_col != 3) min_col = (Int32)(0);
                    draw_ptn((Int32)(145), (Int32)(x_add + 158 + 20 - 2 - 5), (Int32)(y_add + 54 - 6 + ii * iy));
                    draw_kazu_img(cSp, 1, (Int32)(x_add + 312 - 9 - 66), (Int32)(y_add + 54 - 6 + ii * iy), (Int32)(min_col), (Int32)(1));
                    draw_ptn((Int32)(10), (Int32)(x_add + 312 - 4 - 55), (Int32)(y_add + 54 - 6 + ii * iy));
                    draw_kazu_img((Int32)(mSp), (Int32)(1), (Int32)(x_add + 312 - 5), (Int32)(y_add + 54 - 6 + ii * iy), (Int32)(min_col), (Int32)(1));

                    // The right side of the mode 2 card shows four values from chr_full_para_get
                    // with indices 2 and 4 in the first column and 3 and 5 in the second.
                    ac_bar((Int32)(x_add + 328), (Int32)(y_add + 50 + ii * iy), (Int32)(212));
                    draw_ptn((Int32)(148), (Int32)(x_add + 328), (Int32)(y_add + 25 + ii * iy));
                    draw_kazu_img(chr_full_para_get((Int32)(chr_no), 2), (Int32)(1), (Int32)(x_add + 410), (Int32)(y_add + 19 + ii * iy), (Int32)(4), (Int32)(1));
                    draw_ptn((Int32)(150), (Int32)(x_add + 330), (Int32)(y_add + 25 + 36 + ii * iy));
                    draw_kazu_img(chr_full_para_get(chr_no, 4), 1, (Int32)(x_add + 410), (Int32)(y_add + 22 + 36 + ii * iy), (Int32)(4), (Int32)(1));
                    draw_ptn((Int32)(149), (Int32)(x_add + 344 + 94), (Int32)(y_add + 25 + ii * iy));
                    draw_kazu_img(chr_full_para_get((Int32)(chr_no), 3), (Int32)(1), (Int32)(x_add + 419 + 94), (Int32)(y_add + 19 + ii * iy), (Int32)(4), (Int32)(1));
                    draw_ptn((Int32)(151), (Int32)(x_add + 338 + 94), (Int32)(y_add + 25 + 36 + ii * iy));
                    draw_kazu_img(chr_full_para_get((Int32)(chr_no), 5), (Int32)(1), (Int32)(x_add + 419 + 94), (Int32)(y_add + 22 + 36 + ii * iy), (Int32)(4), (Int32)(1));

                }
                else
                {
                    // This compact layout is shared by mode 0 and the save-preview modes. It
                    // matches mode 3 except for the highlight rule, current values shifted two
                    // pixels left, and no btl_stat_ptn_draw.
                    Int32 col = (Int32)(1);
                    if (ii == act || act == STATUS_KCHECK_NOCHECK)
                    {
                        set_act_col();
                        col |= (Int32)(4);
                    }
                    else
                    {
                        setColor((Int32)(Java.Graphics.getColorOfRGB(255, 255, 255)));
                    }
                    drawString_sub(b, (Int32)(SCREEN_WIDTH - (Int32)(640)) / 2 + 78, (Int32)(468 + ii * iy), (Int32)(col));
                    draw_ptn((Int32)(660 + (Int32)(chr_no) * 3), (Int32)((SCREEN_WIDTH - (Int32)(640)) / 2 + (Int32)(160 + 160 + 160) - 16), (Int32)(468 + ii * iy));
                    stat_gage_draw((Int32)(cHp), (Int32)(mHp), (Int32)(0), (Int32)(SCREEN_WIDTH - (Int32)(640)) / 2 + (Int32)160, (Int32)(490 + ii * iy), (Int32)(150), (Int32)(14));
                    stat_gage_draw((Int32)(cSp), (Int32)(mSp), (Int32)(1), (Int32)(SCREEN_WIDTH - (Int32)(640)) / 2 + (Int32)(160 + 160), (Int32)(490 + ii * iy), (Int32)(150), (Int32)(14));
                    min_col = (Int32)(0);
                    if (cHp <= 0)
                    {
                        min_col = (Int32)(3);
                    }
                    else if (mHp / 5 > cHp)
                    {
                        min_col = (Int32)(1);
                    }
                    draw_ptn((Int32)(144), (Int32)(SCREEN_WIDTH - (Int32)(640)) / 2 + (Int32)160, (Int32)(468 + ii * iy));
                    draw_kazu_img(cHp, (Int32)(1), (Int32)(SCREEN_OFS_X + (Int32)(455 - 2 - 66)), (Int32)(468 + ii * iy), (Int32)(min_col), (Int32)(1));
                    draw_ptn((Int32)(10), (Int32)(SCREEN_OFS_X + (Int32)(460 - 3 - 55)), (Int32)(468 + ii * iy));
                    draw_kazu_img(mHp, (Int32)(1), (Int32)(SCREEN_OFS_X + (Int32)455), (Int32)(468 + ii * iy), (Int32)(min_col), (Int32)(1));
                    if (min_col != 3) min_col = (Int32)(0);
                    draw_ptn((Int32)(145), (Int32)(SCREEN_WIDTH - (Int32)(640)) / 2 + (Int32)160 + 160, (Int32)(468 + ii * iy));
                    draw_kazu_img(cSp, 1, (Int32)(SCREEN_OFS_X + (Int32)(614 - 2 - 66)), (Int32)(468 + ii * iy), (Int32)(min_col), (Int32)(1));
                    draw_ptn((Int32)(10), (Int32)(SCREEN_OFS_X + (Int32)(617 - 1 - 55)), (Int32)(468 + ii * iy));
                    draw_kazu_img((Int32)(mSp), (Int32)(1), (Int32)(SCREEN_OFS_X + (Int32)(614)), (Int32)(468 + ii * iy), (Int32)(min_col), (Int32)(1));
                }
            }
        }

        // Clears clipping left by the last draw call before returning.
        reset_clip();
    }

    /// <summary>
    /// Rebuilds have_item_list for the equipment type bit soubi_type_tbl[mode]; soubi_chr -1 means
    /// no character filter.
    /// </summary>
    void soubi_list_set(Int32 soubi_chr, Int32 mode)
    {
        Int32 ii;
        Int32 flg = (Int32)(soubi_type_tbl[(Int32)(mode)]);

        // The list restarts at zero and holds at most 191 entries: one 9999 head plus 190 item
        // ids.
        have_item_list_max = (Int16)(0);
        // The 9999 head is added only when the character's slot for this mode,
        // scr_hensu[soubi_idx_tbl[mode] + soubi_chr], is not -1; with soubi_chr -1 it is never
        // added.
        if (soubi_chr >= 0 && scr_hensu[(Int32)(soubi_idx_tbl[(Int32)(mode)] + soubi_chr)] != (Int32)(-1))
        {
            have_item_list[(Int32)(have_item_list_max++)] = (Int16)(9999);
        }
        for (ii = 0; ii < 190; ii++)
        {
            // An item qualifies when its stock in scr_flg[560+ii] is positive and its type mask in
            // column 0 has bit flg; column 3 holds a character mask with one bit per character
            // number.
            if (scr_flg[560 + (Int32)(ii)] > 0
                && (item_dat_tbl[(Int32)(ii)][(Int32)(0)] & (Int32)(1 << flg)) != 0)
            {
                {
                    if (soubi_chr == -1 || 
                        (item_dat_tbl[(Int32)(ii)][(Int32)(3)] & (Int32)(1 << (Int32)(soubi_chr))) != 0)
                    {
                        have_item_list[(Int32)(have_item_list_max++)] = (Int16)(ii);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Works like soubi_list_set, except that the 9999 head is always first and the character
    /// filter always applies, so soubi_chr must be a character number.
    /// </summary>
    void soubi_list_set_sub(Int32 soubi_chr, Int32 mode)
    {
        Int32 ii;
        Int32 flg = (Int32)(soubi_type_tbl[(Int32)(mode)]);

        have_item_list_max = (Int16)(0);
        have_item_list[(Int32)(have_item_list_max++)] = (Int16)(9999);

        for(ii=0;ii<190;ii++)
        {
            if( scr_flg[560 + (Int32)(ii)] > 0
                && (item_dat_tbl[(Int32)(ii)][(Int32)(0)] & (Int32)(1 << flg)) != 0
                && (item_dat_tbl[(Int32)(ii)][(Int32)(3)] & (Int32)(1 << (Int32)(soubi_chr))) != 0)
            {
                // In modes 0 and 1 with an item in the slot, only items whose column 1 equals
                // column 1 of the equipped item are kept; a mode above 1 or an empty (negative)
                // slot keeps every match.
                if(	mode > 1 || scr_hensu[(Int32)(soubi_idx_tbl[(Int32)(mode)] + soubi_chr)] < 0
                    || item_dat_tbl[(Int32)(ii)][(Int32)(1)]  == 
                    item_dat_tbl [(Int32)(scr_hensu[(Int32)(soubi_idx_tbl[(Int32)(mode)] + soubi_chr)])][(Int32)(1)])
                {
                    have_item_list[(Int32)(have_item_list_max++)] = (Int16)(ii);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the item list for the current group and brings itemIdxSta (first shown index) and
    /// itemIdx (cursor) back inside it, for example after an item runs out. dsp is the number of
    /// visible rows and retu the items per row. selGrp must be 0, 1 or 2, which map to
    /// item_list_make arguments 0, 1 and 4.
    /// </summary>
    void item_reset(Int32 dsp, Int32 retu)
    {
        Int32 ii;
        Int32[] list_tbl = new Int32[]{(Int32)(0),(Int32)(1),(Int32)(4)};

        have_item_list_max = (Int16)(0);
        item_list_make(list_tbl[(Int32)(selGrp)]);
        // ii is the count rounded up to whole rows: count 7 with retu 2 gives (7+1)/2*2 = 8, and
        // retu 1 leaves the count unchanged.
        if(	retu == 1) ii = have_item_list_max;
        else ii = (have_item_list_max + (retu-1))/retu*retu;

        // When the list fits in the dsp*retu visible slots, no scrolling is needed; only a cursor
        // left one past the last item is moved back.
        if(	ii < dsp * retu ){
            if(	itemIdx > 0 && itemIdx == have_item_list_max ){
                itemIdx--;
            }
        }else if( itemIdxSta + dsp * retu >= ii ){
            if(	itemIdxSta + dsp * retu != ii && have_item_list_max%retu == 0){
                itemIdxSta -= retu;
                itemIdx -= retu;
            }
            if(	itemIdx > 0 && itemIdx >= have_item_list_max ){
                itemIdx--;
            }
        }
    }
    /// <summary>
    /// Returns how many of item_no the party holds: the stock count, plus copies equipped by party
    /// members when flg is 0 and the item is equipment. A negative item_no returns 0.
    /// </summary>
    int get_have_item_num(
        Int16		item_no,
        Int32		flg)
    {
        Int32 num ;
        if(item_no < 0) return 0;
        // Ids below 190 read stock from scr_flg[560+id]; higher ids read from scr_flg starting at
        // 500, so id 190 reads scr_flg[500].
        if(	item_no < 190 ){
            num = scr_flg[560 + (Int32)(item_no)];
        }else{
            num = scr_flg[500 + (Int32)(item_no) - 190];
        }
        // An item counts as equipment when any of type bits 0 to 3 is set. Its slot base in
        // scr_hensu is 323 by default, 327 when bit 1 is set, and 331 when bit 2 or 3 is set, with
        // bit 1 taking precedence.
        if( (item_dat_tbl[(Int32)(item_no)][(Int32)(0)] & ((1<<0)|(1<<1)|(1<<2)|(1<<3))) != 0 && flg == 0 ){
            Int32 ii;
            Int32 jj = (Int32)(323);
            if((item_dat_tbl[(Int32)(item_no)][(Int32)(0)] & (Int32)(1 << 1)) != 0) jj = 327;
            else if((item_dat_tbl[(Int32)(item_no)][(Int32)(0)] & ((Int32)(1<<2)|(Int32)(1<<3))) != 0) jj = 331;
            // Walks party slots scr_hensu[262..265] and stops at the first empty (negative) slot,
            // so members after a gap are not counted.
            for(ii=0;ii<4;ii++){
                Int32 p = scr_hensu[262 + ii] ;
                if( p < 0) break;
                if( scr_hensu[jj + p] == item_no ){
                    num++;
                }
                // Items using base 331 also check a second slot at scr_hensu[485+p], so a member
                // holding the item in both adds 2; for example, 1 in stock plus two equipped
                // copies returns 3.
                if( jj == 331 && scr_hensu[485 + p] == item_no){
                    num++;
                }
            }
        }
        return num;
    }
}

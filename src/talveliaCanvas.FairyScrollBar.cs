/*
 * Runs a post-battle choice menu with a yes/no confirm step, snapshots and restores script flags
 * and variables for retrying a battle, moves and draws three sprites whose targets come from a
 * short log of the player's move directions, and draws and drives a scrollbar through keys,
 * flicks, drags and bar taps. For the sprites, fairy_init resets positions and the log;
 * fairy_move_chk records directions and sets targets; fairy_ctrl steps positions toward them each
 * frame; fairy_draw renders one sprite. btl_retry_data_init must run before btl_retry so the mem_
 * arrays hold a snapshot. Small helpers cover experience curves, fixed-point sine and cosine,
 * damage-based launch power and enemy body-part debris motion.
 */
using System;
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour
{
    /// <summary>
    /// Two-level menu held in selGrp and selAsk: selGrp 0 is the list with selAsk as the
    /// highlighted row, and a nonzero selGrp is the confirm step for menuItems[selGrp - 1] with
    /// selAsk choosing between the two ask_str answers.
    /// </summary>
    private void q_select()
    {
        // Only menuItems[0] and [1] are listed and tappable; selAsk wraps with & 1, so picking
        // from the list leads to selGrp 1 or 2, while selGrp 4 comes from the separate key test
        // further down.
        int itemCount = 2;
        int i;
        int style;
        string[] menuItems = new string[] { "戦闘を再挑戦する", "直前データで再開", "マップ上へ戻る", "タイトル" };
        this.cock_bg(0x24c);
        touch_sel = -1;
        // Hit rows match the drawn windows: the list windows start at 0xbd - 3 = 0xba and the
        // confirm windows at 0xd9, each 0x54 = 84 pixels apart, the same 42 * 2 spacing used in
        // the drawing loops.
        if (selGrp == 0)
        {
            touch_sel = this.Touch(itemCount, 1, SCREEN_OFS_X + 160, 0xba, 640, 40, 0, 0x54, 0, 0);
        }
        else
        {
            touch_sel = this.Touch(2, 1, SCREEN_OFS_X + 160, 0xd9, 640, 40, 0, 0x54, 0, 0);
        }
        // A choice fires on the decide bits or on tapping the row that is already highlighted;
        // tapping another row only moves the highlight in the next branch, so touch needs two
        // taps.
        if (((joyTrg & 0x100020) != 0) || ((touch_sel != -1) && (selAsk == touch_sel)))
        {
            snd_req_sub(0x11, 1);
            // From the list, row 0 gives selGrp 1 and row 1 gives selGrp 2; the highlight starts
            // on answer 1, and answer 1 is tested next for every selGrp, so an immediate second
            // confirm cancels back to the list.
            if (selGrp == 0)
            {
                selGrp = selAsk + 1;
                selAsk = 1;
                sftKeyChg = 3;
                sftKeyChg2 = 0;
            }
            else if (selAsk == 1)
            {
                selGrp = 0;
                selAsk = 0;
                sftKeyChg = 0;
                sftKeyChg2 = 9;
            }
            else if (selGrp == 1)
            {
                this.btl_retry();
            }
            else if (selGrp == 2)
            {
                this.q_load();
            }
            else if (selGrp == 3)
            {
                // selGrp 3 sets phase 0x2f; if zenmetu_flg is set it also appends one {0, -1}
                // entry at eat_keep_max and advances that count.
                gamPha = 0x2f;
                sync_time = 0;
                if (zenmetu_flg)
                {
                    eat_keep_data[eat_keep_max][0] = 0;
                    eat_keep_data[eat_keep_max][1] = -1;
                    eat_keep_max++;
                }
            }
            else if (selGrp == 4)
            {
                gamPha = 5;
                btl_chr_img_init();
                GC.Collect();
                sleep(-1);
            }
        }
        else if ((touch_sel != -1) && (selAsk != touch_sel))
        {
            snd_req_sub(0x10, 1);
            selAsk = touch_sel;
        }
        else if (((joyTrg & 0x200000) != 0) || ((joyTrg & 0x800000) != 0))
        {
            if (selGrp != 0)
            {
                snd_req_sub(0x11, 1);
                selGrp = 0;
                selAsk = 0;
                sftKeyChg = 0;
                sftKeyChg2 = 9;
            }
        }
        else if (((joyTrg & 0x400000) != 0) && (selGrp == 0))
        {
            snd_req_sub(0x11, 1);
            selGrp = 4;
            selAsk = 1;
            sftKeyChg = 3;
            sftKeyChg2 = 0;
        }
        else if (selGrp == 0)
        {
            // Both remaining branches toggle between the two rows; (selAsk + 1) & 1 turns 1 into
            // 0.
            if ((joyCnt & 0xa0104) != 0)
            {
                snd_req_sub(0x10, 1);
                selAsk = (selAsk + 1) & 1;
            }
        }
        else if ((joyCnt & 0xa0104) != 0)
        {
            snd_req_sub(0x10, 1);
            selAsk = (selAsk + 1) & 1;
        }
        // Each row gets a base window, and the highlighted row is overdrawn with window style 4,
        // the active color and text style bit 4. Row i sits at 189 + 84 * i for text and 3 pixels
        // higher for the window, so row 1 puts text at 273 and window at 270.
        if (selGrp == 0)
        {
            int y = 0xbd;
            i = 0;
            while (i < itemCount)
            {
                window_draw(SCREEN_OFS_X + 160, (y - 3) + ((i * 42) * 2), 640, 40, 2);
                style = 1;
                talveliaCanvas.setColor(0xffffff);
                if (i == selAsk)
                {
                    window_draw(SCREEN_OFS_X + 160, (y - 3) + ((i * 42) * 2), 640, 40, 4);
                    talveliaCanvas.set_act_col();
                    style |= 4;
                }
                talveliaCanvas.drawString_sub(menuItems[i], SCREEN_WIDTH / 2, y + ((i * 42) * 2), style);
                i++;
            }
        }
        else
        {
            talveliaCanvas.setColor(0xffffff);
            // selGrp runs 1 to 4 here, so the question can quote any of the four labels, including
            // the two never shown in the list.
            talveliaCanvas.drawStringCenter("『" + menuItems[selGrp - 1] + "』でよろしいですか？", SCREEN_WIDTH / 2, 180);
            i = 0;
            while (i < 2)
            {
                window_draw(SCREEN_OFS_X + 160, 0xd9 + ((i * 42) * 2), 640, 40, 2);
                talveliaCanvas.setColor(0xffffff);
                style = 1;
                if (selAsk == i)
                {
                    window_draw(SCREEN_OFS_X + 160, 0xd9 + ((i * 42) * 2), 640, 40, 4);
                    talveliaCanvas.set_act_col();
                    style |= 4;
                }
                // Answer text sits at 220 + 84 * i, 3 pixels below its window at 0xd9 = 217,
                // matching the list layout.
                talveliaCanvas.drawString_sub(ask_str[i], SCREEN_WIDTH / 2, 220 + ((i * 42) * 2), style);
                i++;
            }
        }
    }

    /// <summary>
    /// Copies 901 flags, 1377 variables and the battle field into the mem_ snapshot and clears
    /// btl_retry_flg; the counts must stay equal to those in btl_retry or part of the state would
    /// not be restored.
    /// </summary>
    private void btl_retry_data_init()
    {
        for (int i = 0; i < 901; i++)
        {
            mem_flg_btl[i] = scr_flg[i];
        }
        for (int i = 0; i < 1377; i++)
        {
            mem_hensu_btl[i] = scr_hensu[i];
        }
        mem_scr_btl_field = scr_btl_field;
        btl_retry_flg = 0;
    }

    /// <summary>
    /// Restores the snapshot taken by btl_retry_data_init, sets phase 49, stops the music and
    /// raises btl_retry_flg to 1.
    /// </summary>
    private void btl_retry()
    {
        for (int i = 0; i < 901; i++)
        {
            scr_flg[i] = mem_flg_btl[i];
        }
        for (int i = 0; i < 1377; i++)
        {
            scr_hensu[i] = mem_hensu_btl[i];
        }
        gamPha = 49;
        scr_btl_field = mem_scr_btl_field;
        talveliaCanvas.bgm_stop();
        btl_retry_flg = 1;
    }

    /// <summary>
    /// Does nothing while scr_flg[72] is zero, the same gate used by fairy_move_chk and fairy_draw.
    /// </summary>
    private void fairy_ctrl()
    {
        if (scr_flg[72] == 0)
        {
            return;
        }
        // When fairy_end_flg is set and all three sprites have reached their targets, a -1 is
        // pushed into the log and targets are recomputed with step 20. fairy_move_chk skips its
        // own push in this state, so log [a,b,c,d] becomes [-1,a,b,c] and sprites 0 to 2 take a, b
        // and c; after three such rounds every slot they read is -1 and their targets stop
        // changing.
        if (fairy_end_flg != 0)
        {
            int arrived = 0;
            for (int i = 0; i < 3; i++)
            {
                if (fairy_x[i] == fairy_obj_x[i] && fairy_y[i] == fairy_obj_y[i])
                {
                    arrived++;
                }
            }
            if (arrived >= 3)
            {
                for (int i = 2; i >= 0; i--)
                {
                    fairy_vec_log[i + 1] = fairy_vec_log[i];
                }
                fairy_vec_log[0] = -1;
                this.fairy_move_chk(gchr_spd[0], 20);
            }
        }
        // The test reads fairy_stat and not a per-sprite value, so either all three sprites move
        // this frame or none do.
        for (int i = 0; i < 3; i++)
        {
            if (fairy_stat == 4)
            {
                this.fairy_move(i);
            }
        }
        // fairy_cnt cycles 0 to 11, and fairy_cnt / 3 picks frame 0 to 3 in the four-entry block
        // for direction fairy_muki[0]; a 255 entry marks a shorter cycle and restarts it at 0.
        fairy_cnt = (byte)((fairy_cnt + 1) % 12);
        if (chr_ptn_tbl[image_ptn[2]][fairy_muki[0] * 4 + fairy_cnt / 3] == 255)
        {
            fairy_cnt = 0;
        }
    }

    /// <summary>
    /// Steps each axis toward the target by at most fairy_move_spd, never past it: x 100 to target
    /// 120 at speed 6 goes 106, 112, 118, 120.
    /// </summary>
    private void fairy_move(int num)
    {
        if (fairy_obj_x[num] == fairy_x[num] && fairy_obj_y[num] == fairy_y[num])
        {
            return;
        }
        int distX = (short)(fairy_obj_x[num] - fairy_x[num]);
        int distY = (short)(fairy_obj_y[num] - fairy_y[num]);
        int stepX = Math.Min(Math.Abs(distX), (int)fairy_move_spd);
        int stepY = Math.Min(Math.Abs(distY), (int)fairy_move_spd);
        if (distX < 0)
        {
            stepX = -stepX;
        }
        if (distY < 0)
        {
            stepY = -stepY;
        }
        fairy_x[num] += (short)stepX;
        fairy_y[num] += (short)stepY;
    }

    /// <summary>
    /// Runs only when the player's position differs from ply_old while scr_flg[37] is zero, or when
    /// fairy_end_flg is set. The player's move direction is pushed to slot 0 of the four-entry log,
    /// and sprite i reads slot i + 1, so each sprite repeats the player's move one step later than
    /// the one before it. Directions 0 to 3 set targets of +x, -y, -x and +y by move_size from the
    /// sprite's current position, and -1 leaves a target unchanged.
    /// </summary>
    private void fairy_move_chk(int spd, int move_size)
    {
        if (scr_flg[72] == 0)
        {
            return;
        }
        bool playerMoved = ply_old_x != gchr_object_x[0] || ply_old_y != gchr_object_y[0];
        if (!((scr_flg[37] == 0 && playerMoved) || fairy_end_flg != 0))
        {
            return;
        }
        if (fairy_end_flg == 0)
        {
            for (int i = 2; i >= 0; i--)
            {
                fairy_vec_log[i + 1] = fairy_vec_log[i];
            }
            fairy_vec_log[0] = (sbyte)gchr_move_muki[0];
        }
        // One speed is shared by all three sprites, and fairy_move reads it on every step.
        fairy_move_spd = (short)spd;
        for (int i = 0; i < 3; i++)
        {
            sbyte direction = fairy_vec_log[1 + i];
            if (direction < 0)
            {
                continue;
            }
            switch (direction)
            {
                case 0:
                    fairy_obj_x[i] = (short)(fairy_x[i] + move_size);
                    break;
                case 1:
                    fairy_obj_y[i] = (short)(fairy_y[i] - move_size);
                    break;
                case 2:
                    fairy_obj_x[i] = (short)(fairy_x[i] - move_size);
                    break;
                case 3:
                    fairy_obj_y[i] = (short)(fairy_y[i] + move_size);
                    break;
            }
            fairy_muki[i] = (byte)direction;
        }
    }

    /// <summary>
    /// Screen position is map position minus scroll. The image index is 2 plus a script variable,
    /// and facing 0 with an image of 1 to 26 draws in trans_mode 4. The animation frame follows the
    /// player's own counter, and while the player stands at its target, unless image 1 is in a
    /// mini-map wait, the table block 9 rows further on is used. trans_mode is reset afterwards so
    /// later draws are unaffected.
    /// </summary>
    private void fairy_draw(int num)
    {
        if (scr_flg[72] == 0)
        {
            return;
        }
        int x = fairy_x[num] - scr_x;
        int y = fairy_y[num] - scr_y;
        fairy_muki[num] = this.chk_ladder_muki_set_sub(fairy_x[num], fairy_y[num], fairy_muki[num]);
        int image = 2 + scr_hensu[263 + num];
        trans_mode = 0;
        if (fairy_muki[num] == 0 && image >= 1 && image <= 26)
        {
            trans_mode = 4;
        }
        talveliaCanvas.reset_clip();
        this.draw_ptn_Map(268, x + 3, y + 13);
        int frame = fairy_muki[num] * 4 + gchr_ptn_cnt[0] / 3;
        if (gchr_x[0] == gchr_object_x[0] && gchr_y[0] == gchr_object_y[0]
            && (gchr_image_num[0] != 1 || mini_map_wait == 0))
        {
            this.draw_chr(0, x, y, chr_ptn_tbl[image_ptn[image] + 9][frame], 0);
        }
        else
        {
            this.draw_chr(0, x, y, chr_ptn_tbl[image_ptn[image]][frame], 0);
        }
        trans_mode = 0;
    }

    /// <summary>
    /// Places all three sprites on the player with targets equal to positions, so fairy_move
    /// returns at once, and sets fairy_stat to 4, which fairy_ctrl needs before it moves them.
    /// Filling the log with -1 means sprite 0 first gets a target after the player's second
    /// recorded move, when the first move reaches slot 1.
    /// </summary>
    private void fairy_init()
    {
        for (int i = 0; i < 3; i++)
        {
            fairy_obj_x[i] = fairy_x[i] = gchr_x[0];
            fairy_obj_y[i] = fairy_y[i] = gchr_y[0];
            fairy_muki[i] = gchr_muki[0];
        }
        fairy_stat = 4;
        fairy_cnt = 0;
        for (int i = 0; i < 4; i++)
        {
            fairy_vec_log[i] = -1;
        }
    }

    /// <summary>
    /// Does nothing during auto battle, while its change check is pending, or unless sys_save[9] is
    /// 1. It scans slots 0 to btl_ply_max - 1, or 6 to 11 when tag is on the enemy side.
    /// </summary>
    private void tag_req_wait_set(int tag)
    {
        if (btl_auto_flg_chg_chk_flg || sys_save[9] != 1 || btl_auto_flg)
        {
            return;
        }
        int first = 0;
        int last = btl_ply_max;
        if (tag >= btl_ply_max)
        {
            first = 6;
            last = 12;
        }
        int wait = 0;
        // Characters found in the first tag_set_idx_max entries of btl_tag_set_tbl get waits 0, 2,
        // 4 in slot order; empty slots and unlisted characters take no wait value, so matches in
        // slots 0 and 3 get 0 and 2.
        for (int slot = first; slot < last; slot++)
        {
            int chrIdx = this.area_emy_idx_get(slot);
            if (chrIdx == -1)
            {
                continue;
            }
            for (int k = 0; k < tag_set_idx_max; k++)
            {
                if (btl_tag_set_tbl[k] == chrIdx)
                {
                    btl_req_wait_time[chrIdx] = (byte)wait;
                    wait += 2;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Returns 1 for an enemy-side index while non_death_flg is set, or for any index where
    /// ace_soubi_chk with 176 is nonzero, else 0.
    /// </summary>
    private int non_death_chk(int idx)
    {
        int result = 0;
        if (idx >= btl_ply_max && non_death_flg)
        {
            result = 1;
        }
        if (this.ace_soubi_chk(idx, 176) != 0)
        {
            result = 1;
        }
        return result;
    }

    private void ref_ere_del(int idx)
    {
    }

    /// <summary>
    /// Draws nothing when every line fits. rows counts scroll positions: dsp_max 8, line_max 13,
    /// retu 2 gives 5 / 2 = 2, plus 1 for the odd total, so 3. The knob is 204 - 60 = 144 pixels,
    /// and idx 4 is row 2, placing it 60 * 2 / 3 = 40 pixels down.
    /// </summary>
    public void draw_item_bar_sub(int idx, int dsp_max, int line_max, int retu)
    {
        if (dsp_max >= line_max)
        {
            return;
        }
        int rows = (line_max - dsp_max) / retu;
        if (rows < 1)
        {
            rows = 1;
        }
        else if (line_max % retu != 0)
        {
            rows++;
        }
        int row = idx / retu;
        int knobLen = 204 - rows * 20;
        if (knobLen < 32)
        {
            knobLen = 32;
        }
        int knobPos = (204 - knobLen) * row / rows;
        talveliaCanvas.draw_ptn(178, SCREEN_OFS_X + 870, 192);
        talveliaCanvas.draw_ptn(180, SCREEN_OFS_X + 876, 281);
        talveliaCanvas.draw_ptn_clip(180, SCREEN_OFS_X + 876, 238, SCREEN_OFS_X + 876, 238, 20, 156);
        talveliaCanvas.draw_ptn(179, SCREEN_OFS_X + 870, 462);
        talveliaCanvas.draw_ptn(260, SCREEN_OFS_X + 880, 243 + knobPos);
        // The knob is a top piece, a middle piece stretched vertically to scale percent of its 16
        // pixels, and a bottom piece placed after it; a 144 pixel knob gives scale 800, so the
        // bottom lands 128 pixels below the middle. The 32 pixel minimum gives scale 100.
        int scale = 100 * (knobLen - 16) / 16;
        talveliaCanvas.draw_ptn_sub(261, SCREEN_OFS_X + 880, 250 + knobPos, 0, 100, scale);
        talveliaCanvas.draw_ptn(262, SCREEN_OFS_X + 880, 250 + knobPos + scale * 16 / 100);
    }

    private void sbar_key_chk(ref int idx, int column, int disp_max, int max, bool anim_sw = true, int row_span = 80)
    {
        // Pulls idx back so a page never runs past the end: column 2, disp_max 8, max 13, idx 7
        // gives 6 + 8 = 14 >= 13, so idx becomes 5.
        if (max >= disp_max && (idx - 1) / column * column + disp_max >= max)
        {
            idx = max - disp_max;
        }
        if (disp_max >= max)
        {
            return;
        }
        sbar_anim_move_sw = true;
        // After a step sets sbar_list_ofs_cnt to 1, the next calls raise it to 2 and then wrap it
        // to 0, returning early while it is nonzero, so a continuing scroll advances one row every
        // third call. It resets when no direction is held or anim_sw is false.
        if (sbar_vec != 0 && sbar_list_ofs_cnt > 0 && anim_sw)
        {
            sbar_list_ofs_cnt++;
            if (sbar_list_ofs_cnt == 3)
            {
                sbar_list_ofs_cnt = 0;
            }
        }
        else
        {
            sbar_list_ofs_cnt = 0;
        }
        if (sbar_list_ofs_cnt > 0)
        {
            return;
        }
        sbar_u_on = sbar_d_on = false;
        // Same row count as draw_item_bar_sub, but the knob is 204 / (rows + 1), so 3 rows give 51
        // pixels.
        int rows = (max - disp_max) / column;
        if (rows < 1)
        {
            rows = 1;
        }
        else if (max % column != 0)
        {
            rows++;
        }
        int row = idx / column;
        int knobLen = 204 / (rows + 1);
        if (knobLen < 32)
        {
            knobLen = 32;
        }
        int knobPos = (204 - knobLen) * row / rows;

        // Gesture input is used when sys_save[12] is 0 or on isXperiaPlay, unless the touch is in
        // the area checked here; otherwise the bar tap handling further down runs.
        if ((sys_save[12] == 0 || isXperiaPlay)
            && !KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 830, 0, 1006, SCREEN_HEIGHT, -1, false))
        {
            if (KeyPad.KeyPad.IsFlick())
            {
                Vector2 flick = KeyPad.KeyPad.GetFlick();
                // An upward flick scrolls one row now and stores the extra rows as a negative
                // sbar_flick_cnt that later calls count up to 0: flick.y 130 gives 3, then 2, then
                // -2, two more rows. At row 0 idx wraps to the last page, 13 + 1 - 8 = 6 for the
                // numbers above.
                if (flick.y > 40f || sbar_flick_cnt < 0)
                {
                    sbar_u_on = true;
                    sbar_vec = -1;
                    if (row > 0)
                    {
                        idx -= column;
                        sbar_list_ofs_cnt = 1;
                        if (sbar_flick_cnt < 0)
                        {
                            sbar_flick_cnt++;
                        }
                        else
                        {
                            sbar_flick_cnt = (int)(flick.y / 40f);
                            if (sbar_flick_cnt > 1)
                            {
                                sbar_flick_cnt--;
                                sbar_flick_cnt %= 3;
                                sbar_flick_cnt *= -1;
                            }
                        }
                    }
                    else
                    {
                        idx = max + max % column - disp_max;
                    }
                    return;
                }
                // A downward flick mirrors this with a positive count: flick.y -130 also leaves 2
                // more rows. Past the last row idx wraps to 0.
                if (flick.y < -40f || sbar_flick_cnt > 0)
                {
                    sbar_d_on = true;
                    sbar_vec = 1;
                    if (row < rows)
                    {
                        idx += column;
                        sbar_list_ofs_cnt = 1;
                        if (sbar_flick_cnt > 0)
                        {
                            sbar_flick_cnt--;
                        }
                        else
                        {
                            sbar_flick_cnt = (int)(flick.y / -40f);
                            if (sbar_flick_cnt > 1)
                            {
                                sbar_flick_cnt--;
                                sbar_flick_cnt %= 3;
                            }
                        }
                    }
                    else
                    {
                        idx = 0;
                    }
                    return;
                }
                sbar_flick_cnt = 0;
            }
            else if (KeyPad.KeyPad.IsDrag())
            {
                Vector2 drag = KeyPad.KeyPad.GetDrag();
                // Dragging builds an offset, and each whole row_span scrolls one row while the
                // remainder is kept. An offset of 170 with span 80 moves two rows up and keeps 10;
                // -170 moves two rows down and keeps -10, since the C# remainder keeps the sign.
                // At either end the offset is cleared.
                sbar_list_ofs_y += (int)drag.y;
                if (sbar_list_ofs_y > 0)
                {
                    if (row > 0)
                    {
                        sbar_vec = -1;
                        if (sbar_list_ofs_y > row_span)
                        {
                            sbar_u_on = true;
                            int steps = sbar_list_ofs_y / row_span;
                            for (int s = 0; s < steps; s++)
                            {
                                if (row > 0)
                                {
                                    idx -= column;
                                    row = idx / column;
                                }
                            }
                            sbar_list_ofs_y %= row_span;
                        }
                    }
                    else
                    {
                        sbar_list_ofs_y = 0;
                    }
                }
                else if (sbar_list_ofs_y < 0)
                {
                    if (row < rows)
                    {
                        sbar_vec = 1;
                        if (sbar_list_ofs_y < -row_span)
                        {
                            sbar_d_on = true;
                            int steps = -sbar_list_ofs_y / row_span;
                            for (int s = 0; s < steps; s++)
                            {
                                if (row < rows)
                                {
                                    idx += column;
                                    row = idx / column;
                                }
                            }
                            sbar_list_ofs_y %= row_span;
                        }
                    }
                    else
                    {
                        sbar_list_ofs_y = 0;
                    }
                }
            }
            else
            {
                // On release, a leftover beyond half a row_span snaps one more row in that
                // direction, then the offset is cleared.
                if (sbar_list_ofs_y > row_span / 2)
                {
                    if (row > 0)
                    {
                        sbar_u_on = true;
                        idx -= column;
                    }
                }
                else if (sbar_list_ofs_y < -row_span / 2 && row < rows)
                {
                    sbar_d_on = true;
                    idx += column;
                }
                sbar_list_ofs_y = 0;
            }
            return;
        }

        // The bar splits at the knob middle, y 243 + knobMid: the upper area runs from 162 with
        // height knobMid + 81, the lower from that split with height 290 - knobMid, both ending at
        // 533. Each pair of checks uses the method's default last argument first and false second;
        // the second branch repeats a step only after sbar_touch_cnt passes 5 with sbar_vec in the
        // same direction.
        int barX = SCREEN_OFS_X + 850;
        int knobMid = knobPos + knobLen / 2;
        if (KeyPad.KeyPad.CheckTouchArea(barX, 162, 71, knobMid + 81, -1))
        {
            snd_req_sub(16, 1);
            sbar_u_on = true;
            sbar_vec = -1;
            if (row > 0)
            {
                idx -= column;
                sbar_list_ofs_cnt = 1;
            }
            else
            {
                idx = max + max % column - disp_max;
            }
        }
        else if (KeyPad.KeyPad.CheckTouchArea(barX, 162, 71, knobMid + 81, -1, false))
        {
            snd_req_sub(16, 1);
            if (sbar_touch_cnt > 5 && sbar_vec == -1)
            {
                sbar_u_on = true;
                if (row > 0)
                {
                    idx -= column;
                    sbar_list_ofs_cnt = 1;
                }
                else
                {
                    idx = max + max % column - disp_max;
                }
            }
            else
            {
                sbar_touch_cnt++;
            }
        }
        else if (KeyPad.KeyPad.CheckTouchArea(barX, knobMid + 243, 71, 290 - knobMid, -1))
        {
            snd_req_sub(16, 1);
            sbar_d_on = true;
            sbar_vec = 1;
            if (row < rows)
            {
                idx += column;
                sbar_list_ofs_cnt = 1;
            }
            else
            {
                idx = 0;
            }
        }
        else if (KeyPad.KeyPad.CheckTouchArea(barX, knobMid + 243, 71, 290 - knobMid, -1, false))
        {
            snd_req_sub(16, 1);
            if (sbar_touch_cnt > 5 && sbar_vec == 1)
            {
                sbar_d_on = true;
                if (row < rows)
                {
                    idx += column;
                    sbar_list_ofs_cnt = 1;
                }
                else
                {
                    idx = 0;
                }
            }
            else
            {
                sbar_touch_cnt++;
            }
        }
        else
        {
            sbar_touch_cnt = 0;
            sbar_vec = 0;
        }
    }

    private int get_wep_jyukuren(int wep)
    {
        return 0;
    }

    /// <summary>
    /// (lv + 10) * (lv / 20 + 1), capped at 999: level 25 gives 35 * 2 = 70, level 99 gives 109 * 5
    /// = 545, level 190 gives 200 * 10 = 2000, so 999.
    /// </summary>
    private int get_para_next_exp(int lv)
    {
        int exp = (lv + 10) * (lv / 20 + 1);
        return Math.Min(exp, 999);
    }

    /// <summary>
    /// Counts how many of the first 10 table entries are at or below idx and subtracts that count
    /// minus one: with three such entries the result is idx - 2, and with none it is idx + 1.
    /// </summary>
    private int zukan_no_get(int idx)
    {
        int group = 0;
        while (group < 10 && mon_zukan_atama_tbl[group] <= idx)
        {
            group++;
        }
        return idx - (group - 1);
    }

    /// <summary>
    /// Angles use 4096 units per full turn and the result is scaled by 4096 and truncated toward
    /// zero, so 1024 gives a sine of 4096 and a cosine of 0.
    /// </summary>
    private static int get_sin4096(int deg)
    {
        return (int)(Math.Sin(deg / 4096f * 2f * Math.PI) * 4096d);
    }

    private static int get_cos4096(int deg)
    {
        return (int)(Math.Cos(deg / 4096f * 2f * Math.PI) * 4096d);
    }

    /// <summary>
    /// Returns the base of the first row whose limit is above damage, plus srnd() % 3: damage 700
    /// uses base 25. Damage of 999999 or more returns 40 with no random part.
    /// </summary>
    private int get_dam_pow(int damage)
    {
        int[][] powerTable = new int[][]
        {
            new int[] { 100, 15 },
            new int[] { 500, 20 },
            new int[] { 1200, 25 },
            new int[] { 2000, 30 },
            new int[] { 3500, 35 },
            new int[] { 999999, 40 }
        };
        foreach (int[] entry in powerTable)
        {
            if (damage < entry[0])
            {
                return entry[1] + talveliaCanvas.srnd() % 3;
            }
        }
        return powerTable[powerTable.Length - 1][1];
    }

    /// <summary>
    /// For each body part 3 down to 0, part p launches once hp falls to max * p / 4: max 400 gives
    /// 300, 200 and 100, and part 0 only at 0. Flag bits in bd_flg are 1 in flight, 2 landed, 4
    /// sliding back. A launch needs no bits set and ene_fly_wait at 0; its angle is 120 to 134
    /// degrees turned into 4096 units, so power 25 at 120 gives mvx -12, mvy -21 and spin -175.
    /// </summary>
    private void btl_sub_emy_ctrl(int chr_idx)
    {
        bool launched = false;
        if (this.zako_chk(chr_idx - btl_ply_max))
        {
            int hp = btl_chr_hp[chr_idx];
            for (int part = 3; part >= 0; part--)
            {
                if (hp <= btl_chr_hp_max[chr_idx] * part / 4)
                {
                    if ((bd_flg[chr_idx][part] & 7) == 0 && ene_fly_wait == 0)
                    {
                        int power = this.get_dam_pow(bd_1gp_dam[chr_idx]);
                        int angle = 120 + talveliaCanvas.srnd() % 15;
                        launched = true;
                        bd_flg[chr_idx][part] |= 1;
                        bd_mvx[chr_idx][part] = (short)(power * get_cos4096(angle * 4096 / 360) / 4096);
                        bd_mvy[chr_idx][part] = (short)(-power * get_sin4096(angle * 4096 / 360) / 4096);
                        bd_mvr[chr_idx][part] = (short)(-power * 7);
                    }
                }
                else if ((bd_flg[chr_idx][part] & 2) != 0)
                {
                    bd_flg[chr_idx][part] &= ~2;
                    bd_flg[chr_idx][part] |= 4;
                    bd_ofx[chr_idx][part] = -70;
                    bd_ofy[chr_idx][part] = 0;
                    bd_ofr[chr_idx][part] = 0;
                    bd_mvx[chr_idx][part] = 10;
                }
                // Offsets advance for every part on every frame. A part in flight gains 4 downward
                // speed per frame while above 0 and stops once its y offset goes past 0.
                bd_ofx[chr_idx][part] += bd_mvx[chr_idx][part];
                bd_ofy[chr_idx][part] += bd_mvy[chr_idx][part];
                bd_ofr[chr_idx][part] += bd_mvr[chr_idx][part];
                if ((bd_flg[chr_idx][part] & 1) != 0)
                {
                    if (bd_ofy[chr_idx][part] > 0)
                    {
                        bd_flg[chr_idx][part] &= ~1;
                        bd_flg[chr_idx][part] |= 2;
                        bd_mvx[chr_idx][part] = 0;
                        bd_mvy[chr_idx][part] = 0;
                        bd_mvr[chr_idx][part] = 0;
                    }
                    if (bd_ofy[chr_idx][part] < 0)
                    {
                        bd_mvy[chr_idx][part] += 4;
                    }
                }
                else if ((bd_flg[chr_idx][part] & 4) != 0 && bd_ofx[chr_idx][part] >= 0)
                {
                    bd_flg[chr_idx][part] &= ~4;
                    bd_ofx[chr_idx][part] = 0;
                    bd_mvx[chr_idx][part] = 0;
                }
            }
        }
        // The damage total that sets launch power is cleared only after a launch, so hits keep
        // adding up until a part flies; the hp of this frame is kept in bd_1gp_hp.
        if (launched)
        {
            bd_1gp_dam[chr_idx] = 0;
        }
        bd_1gp_hp[chr_idx] = btl_chr_hp[chr_idx];
        if (ene_fly_wait > 0)
        {
            ene_fly_wait--;
        }
    }
}

/*
 * Handles character movement on the map and the speech bubbles drawn above characters, with all
 * state held in static per-character arrays indexed by character number. gchr_move turns a
 * direction code into a one-step target and tests that target against the packed attribute grid
 * that hit_chk, get_atr_data and get_muki_atr read and set_hit_atr writes. If the step is open,
 * gchr_move stores the target and takes the first step through gchr_move_add; if a type 4
 * character blocks it, character 0 may push that character instead. Each frame gchr_think moves on
 * any pending walk, hop, turn, angle cycle or wobble, then finishes a push and feeds the next
 * point from the move_* route tables. fukidasi_ctrl clears bubbles and counts them down, and
 * fukidasi_draw renders them using check_up_ptn.
 */
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour
{
    #region 製作者さんのメソッド
    /// <summary>
    /// Advances the walk-animation counter of character num by add, unless the image pattern has
    /// bit 32768 or the character has flag bit 64. The counter runs from 0 to 11 and three counts
    /// share one frame, so the frame is counter/3 within the four entries that muki*4 selects for
    /// the current facing.
    /// </summary>
    private static void gchr_ptn_add(int num, int add)
    {
        int ptnFlg = image_ptn[(int)gchr_image_num[num]];
        if ((ptnFlg & 32768) == 0 && (gchr_flg[num] & 64) == 0)
        {
            // Flag bit 16777216 doubles the step, so frames change twice as fast.
            if ((gchr_flg[num] & 16777216) != 0)
            {
                add *= 2;
            }
            // Example: counter 10 plus add 2 gives 12 % 12 = 0, and counter 5 plus 2 gives 7,
            // which is read as frame 2.
            gchr_ptn_cnt[num] = (byte)((gchr_ptn_cnt[num] + add) % 12);
            // A 255 entry marks a frame the image lacks, so the counter drops back to 0 and the
            // cycle restarts at the first frame.
            if (chr_ptn_tbl[(int)image_ptn[(int)gchr_image_num[num]]][
                (int)(gchr_muki[num] * 4 + gchr_ptn_cnt[num] / 3)] == 255)
            {
                gchr_ptn_cnt[num] = 0;
            }
        }
    }

    /// <summary>
    /// Scans all 110 bubble slots. Mode -1 clears every slot, and any other mode clears the slots
    /// whose stored mode equals it. On a mode 100 call, the remaining active slots are also counted
    /// down. A cleared slot has gchr_fuk -1, which check_up_ptn and fukidasi_draw read as no
    /// bubble.
    /// </summary>
    private static void fukidasi_ctrl(int mode)
    {
        for (int i = 0; i < 110; i++)
        {
            // This test comes first, so on a mode 100 call a slot whose own mode is 100 is
            // cleared, not counted down.
            if ((int)gchr_fuk_mode[i] == mode || mode == -1)
            {
                gchr_fuk[i] = -1;
                gchr_fuk_move_cnt[i] = 0;
            }
            else if (mode == 100 && gchr_fuk[i] != -1 && (sbyte)gchr_fuk_mode[i] < 100)
            {
                // Through the sbyte cast, stored values from 128 to 255 read as negative and pass
                // the below-100 test. 253 and 254 are kept out of the countdown, so such bubbles
                // stay until a matching mode clears them.
                if ((int)gchr_fuk_mode[i] != 254 && (int)gchr_fuk_mode[i] != 253)
                {
                    gchr_fuk_mode[i]--;
                    // The count is a short, so a timed bubble expires as it goes from 0 to -1.
                    if ((int)gchr_fuk_mode[i] < 0)
                    {
                        // 255 marks the slot as expired and no longer counting.
                        gchr_fuk_mode[i] = 255;
                        gchr_fuk[i] = -1;
                    }
                }

                // The move count runs down to 0 apart from the timer. fukidasi_draw shows pop-in
                // frames while the count is above 0 and draws the icon only once it reaches 0.
                if ((int)gchr_fuk_move_cnt[i] > 0)
                {
                    gchr_fuk_move_cnt[i]--;
                }
            }
        }
    }

    // 吹き出し表示
    private void fukidasi_draw()
    {
        // Draws a bubble and its icon above each visible event character. The array is indexed by
        // 3 minus the move count, so counts 3, 2 and 1 show frames 0, 2 and 1. A count above 3
        // would index below 0.
        int[] moveFrame = new int[]
        {
            0,
            2,
            1,
            1
        };

        // Per-frame x and y offsets are subtracted from the bubble position so that bubble images
        // of different sizes share one anchor. Frame 3 is the wide form of frame 2.
        int[][] frameOffset = new int[][]
        {
            new int[]
            {
                4,
                9
            },
            new int[]
            {
                7,
                18
            },
            new int[]
            {
                8,
                18
            },
            new int[]
            {
                10,
                18
            }
        };

        // This is declared outside the loop, so once a wide bubble sets it to 2 it stays 2 for the
        // characters drawn later in the same call.
        int iconOffsetY = 0;
        // Walks the event characters from the highest index down and skips dead, off-screen,
        // flag-32 and imageless ones.
        for (int i = eveChrCnt - 1; i >= 0; i--)
        {
            if (gchr_chk_life(i) &&
                chk_scr_area(i, gchr_x[i], gchr_y[i], 0) &&
                (gchr_flg[i] & 32) == 0 && (int)gchr_image_num[i] != 0)
            {
                int wide = 0;
                // check_up_ptn returns -1 or an icon number, and values above 10 select the wide
                // bubble. Example: 13 becomes icon 3 in a wide bubble, while 10 stays a
                // normal-width icon 10.
                int ptn = check_up_ptn(i);
                if (ptn > 10)
                {
                    ptn -= 10;
                    wide = 1;
                }

                if (ptn != -1)
                {
                    int drawX = (int)gchr_x[i] - scr_x;
                    int drawY = (int)gchr_y[i] - scr_y;
                    // Height is stored at 32 times pixel scale, so a hop at z 192 lifts the bubble
                    // 6 pixels.
                    drawY -= (int)gchr_z[i] / 32;
                    int baseY = 0;
                    int frame = 2;
                    if ((int)gchr_fuk_move_cnt[i] > 0)
                    {
                        // This applies only during pop-in; otherwise the normal frame 2 is used.
                        frame = moveFrame[3 - (int)gchr_fuk_move_cnt[i]];
                    }

                    if (frame == 2 && wide == 1)
                    {
                        frame = 3;
                    }

                    // Example with frame 2 (offsets 8 and 18): the bubble lands at drawX, drawY -
                    // 22 relative to the character's screen position.
                    draw_ptn_sub_Map(186 + frame, drawX + 10 - 2 - frameOffset[frame][0],
                        drawY - 10 + 2 - baseY + 4 - frameOffset[frame][1]);
                    if ((int)gchr_fuk_move_cnt[i] == 0)
                    {
                        if (frame == 3)
                        {
                            iconOffsetY = 2;
                        }

                        // Icons are consecutive images starting at 190, so icon 1 is image 190.
                        frame = 190 + ptn - 1;
                        if (ptn == 10)
                        {
                            // Icon 10 alternates between images 199 and 200 as sysTim turns odd
                            // and even.
                            frame += sysTim & 1;
                        }

                        // The icon sits at drawX + 4, drawY - 20, or two pixels lower inside a
                        // wide bubble.
                        draw_ptn_sub_Map(frame, drawX + 10 - 5 + 1 - 2, drawY - 24 + 2 - baseY + 2 + iconOffsetY);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns a character's bubble icon, or -1 when there is none. An event-linked character reads
    /// scr_hensu from index 61 onward, so gchr_eve 3 reads scr_hensu[63], and a value of 0 there
    /// means no icon. A bubble set through gchr_fuk overrides that value. A negative index returns
    /// -1 without reading any array.
    /// </summary>
    private static int check_up_ptn(int chr_num)
    {
        int result = -1;
        bool flag = chr_num < 0;
        if (!flag)
        {
            bool hasEve = gchr_eve[chr_num] != 0;
            if (hasEve)
            {
                result = scr_hensu[61 + (int)(gchr_eve[chr_num] - 1)];
                bool isNone = result == 0;
                if (isNone)
                {
                    result = -1;
                }
            }

            bool hasFuk = gchr_fuk[chr_num] != -1;
            if (hasFuk)
            {
                result = gchr_fuk[chr_num];
            }
        }

        return result;
    }

    // キャラ移動
    public int gchr_think(int num, int flg)
    {
        // Updates one character for one frame. The first block runs while movement is pending. The
        // second block runs when the character is idle (or arrived this frame with nothing else
        // pending) and flag bit 2 is clear: it finishes a push and reads the next route point.
        // Returns gchr_move_add's value when the character was moving, 2 when a finished push
        // starts an event, and 0 otherwise.
        int stopped = 1;
        int result = 0;
        // move_chr_chk gives this character's route slot, or -1 when it follows no route. All
        // move_* tables are indexed by that slot.
        int chr_idx = move_chr_chk(num);
        // The character is busy if any of these holds: it is not at its target, it is hopping
        // (gchr_old_z), it is wobbling, turning or cycling its angle.
        if ((int)gchr_x[num] != (int)gchr_object_x[num] ||
            (int)gchr_y[num] != (int)gchr_object_y[num] ||
            (int)gchr_old_z[num] != 0 || (int)gchr_add_pru_cnt[num] != 0 ||
            (int)gchr_rot_add[num] != 0 || (int)gchr_ang_idx[num] != 0)
        {
            stopped = 0;
            result = gchr_move_add(num);
            gchr_stp_cnt[num] = 0;

            // For character 0, held or pressed keys are mirrored into scr_flg[35] as 2, 0, 1, 3 or
            // -1, and the first matching test wins. This happens only while no script lock or
            // message wait is active.
            if (num == 0 && result != 0 && !Scr_lock_chk() && scr_msg_wait == 0)
            {
                if ((joyCnt & 65552) != 0)
                {
                    scr_flg[35] = 2;
                }
                else if ((joyCnt & 262208) != 0)
                {
                    scr_flg[35] = 0;
                }
                else if ((joyCnt & 131076) != 0)
                {
                    scr_flg[35] = 1;
                }
                else if ((joyCnt & 524544) != 0)
                {
                    scr_flg[35] = 3;
                }
                else if ((joyTrg & 1048608) != 0)
                {
                    scr_flg[35] = -1;
                }
            }

            // Wobble: gchr_add_pru toggles each frame, and the count drops only on frames where it
            // was 0. Example: a count of 2 started with pru 1 runs four frames (pru 0; count 1
            // with pru 1; pru 0; count 0 with pru 0).
            if ((int)gchr_add_pru_cnt[num] != 0)
            {
                if ((int)gchr_add_pru[num] == 0)
                {
                    gchr_add_pru_cnt[num]--;
                    if ((int)gchr_add_pru_cnt[num] == 0)
                    {
                        gchr_add_pru[num] = 0;
                    }
                    else
                    {
                        gchr_add_pru[num] = 1;
                    }
                }
                else
                {
                    gchr_add_pru[num] = 0;
                }
            }

            // Turn: gchr_rot_add 1 steps the facing down and any other nonzero value steps it up,
            // stopping when the facing equals gchr_rot_muki. The route sets gchr_rot_muki to the
            // current facing, so a turn is one full spin of four steps.
            if ((int)gchr_rot_add[num] != 0)
            {
                int step = 1;
                if ((int)gchr_rot_add[num] == 1)
                {
                    step = -1;
                }

                // Adding the byte form of -1 and masking with 3 wraps facing 0 round to 3.
                gchr_muki[num] += (byte)step;
                gchr_muki[num] &= 3;
                if ((int)gchr_muki[num] == (int)gchr_rot_muki[num])
                {
                    gchr_rot_add[num] = 0;
                }
            }

            // Angle cycle: gchr_ang_idx 1 counts gchr_ang up and 2 counts it down. Each return to
            // 0 uses up one of gchr_ang_cnt, so a count of 2 takes eight frames.
            if ((int)gchr_ang_idx[num] != 0)
            {
                int step = 1;
                if ((int)gchr_ang_idx[num] != 1)
                {
                    step = -1;
                }

                gchr_ang[num] += (byte)step;
                gchr_ang[num] &= 3;
                if ((int)gchr_ang[num] == 0)
                {
                    gchr_ang_cnt[num]--;
                    if ((int)gchr_ang_cnt[num] <= 0)
                    {
                        gchr_ang_idx[num] = 0;
                    }
                }
            }

            // Hop: gchr_object_z acts as vertical speed. It is lowered by 128 each frame and added
            // to gchr_z. From 288 the height goes 160, 192, 96, then -128, which is clamped to 0,
            // so each hop lasts four frames. gchr_old_z counts the remaining hops, and each
            // landing relaunches at gchr_make_z.
            if ((int)gchr_old_z[num] != 0)
            {
                // While airborne, a nonzero gchr_bef_z spins the facing one step per frame, down
                // for 1 and up otherwise.
                if ((int)gchr_bef_z[num] != 0)
                {
                    int step = 1;
                    if ((int)gchr_bef_z[num] == 1)
                    {
                        step = -1;
                    }

                    gchr_muki[num] += (byte)step;
                    gchr_muki[num] &= 3;
                }

                gchr_object_z[num] -= 128;
                gchr_z[num] += gchr_object_z[num];
                if ((int)gchr_z[num] <= 0)
                {
                    gchr_z[num] = 0;
                    gchr_old_z[num]--;
                    if ((int)gchr_old_z[num] > 0)
                    {
                        gchr_object_z[num] = gchr_make_z[num];
                    }
                }
            }
            else if (chr_idx != -1 && (int)gchr_x[num] == (int)gchr_object_x[num] &&
                     (int)gchr_y[num] == (int)gchr_object_y[num] &&
                     (int)gchr_add_pru_cnt[num] == 0 && (int)gchr_rot_add[num] == 0 &&
                     (int)gchr_ang_idx[num] == 0)
            {
                // This branch is reached only when the character has just arrived with nothing
                // else pending. Setting stopped lets the route advance in the same frame.
                int gyc_yuka_obj_set_idx = mov_yuka_ctrl_idx_get(num);
                // On a moving floor with nonzero motion, the reached target is copied into the
                // route entry at move_pos_idx, which is the entry the route will read next.
                if (gyc_yuka_obj_set_idx != -1 && ((int)mov_yuka_x[gyc_yuka_obj_set_idx] != 0 ||
                                                   (int)mov_yuka_y[gyc_yuka_obj_set_idx] != 0))
                {
                    move_pos_x[chr_idx][(int)move_pos_idx[chr_idx]] = gchr_object_x[num];
                    move_pos_y[chr_idx][(int)move_pos_idx[chr_idx]] = gchr_object_y[num];
                }

                stopped = 1;
            }

            // Character 0 calls encounter_chk only when it stands exactly on its target and not on
            // a moving floor.
            if (num == 0 && (int)gchr_x[num] == (int)gchr_object_x[num] &&
                (int)gchr_y[num] == (int)gchr_object_y[num] &&
                mov_yuka_chk(0) == 0)
            {
                encounter_chk();
            }

            if (num == 0)
            {
                chk_ladder_muki_set();
            }
        }

        // Flag bit 2 keeps the character out of push completion and route processing.
        if (stopped != 0 && (gchr_flg[num] & 2) == 0)
        {
            // This finishes a push started in gchr_move, where pshChr names the pushed character.
            // A facing of 1 becomes 0 and the push is released. If a character stands at the
            // pushed one's target, scr_hensu[11] records the pushed character's number, and a
            // started event returns 2 before any route work.
            if (pshChr == num)
            {
                if (gchr_muki[num] == 1)
                {
                    gchr_muki[num] = 0;
                }

                pshChr = -1;
                int hitChr = chr_idx_search(num, gchr_object_x[num], gchr_object_y[num], 0);
                if (hitChr != -1)
                {
                    scr_flg[10] = 2;
                    scr_hensu[11] = (short)num;
                    if (Scr_event_go_chk((byte)hitChr))
                    {
                        return 2;
                    }
                }
            }

            // -513 is the complement of 512, so this clears flag bit 512 on each idle frame.
            gchr_flg[num] &= -513;
            // Routes pause while a moving floor carries the character.
            if (chr_idx != -1 && mov_yuka_chk(num) == 0)
            {
                // A nonzero wait counts down by one per frame before the next point is read.
                if (move_wait_time[chr_idx] > 0)
                {
                    move_wait_time[chr_idx]--;
                }
                else if (move_pos_idx[chr_idx] < move_pos_cnt[chr_idx])
                {
                    // changed records whether this point did anything beyond a plain walk, which
                    // decides below whether the route can be dropped at once.
                    int pos = move_pos_idx[chr_idx];
                    int changed = 0;
                    gchr_object_x[num] = move_pos_x[chr_idx][pos];
                    gchr_object_y[num] = move_pos_y[chr_idx][pos];
                    // move_jmp places the character on the point instead of walking there, so
                    // later movement sees no distance to cover.
                    if (move_jmp[chr_idx][pos] != 0)
                    {
                        gchr_x[num] = move_pos_x[chr_idx][pos];
                        gchr_y[num] = move_pos_y[chr_idx][pos];
                        // For character 0 this also sets q_save_flg unless scr_hensu[230] is
                        // nonzero.
                        if (num == 0 && scr_hensu[230] == 0)
                        {
                            q_save_flg = true;
                        }

                        int view = v2_chr_view_chk(num);
                        if (view != -1)
                        {
                            // Landing outside the current view's bounds clears scr_flg[13] before
                            // char_view_change switches the view.
                            if (v2_scr_min_x[view] > gchr_x[num] || v2_scr_max_x[view] < gchr_x[num] ||
                                v2_scr_min_y[view] > gchr_y[num] || v2_scr_max_y[view] < gchr_y[num])
                            {
                                scr_flg[13] = 0;
                            }

                            char_view_change(num);
                            changed = 1;
                        }
                    }

                    gchr_spd[num] = move_spd[chr_idx][pos];
                    gchr_ang[num] = move_ang[chr_idx][pos];
                    // Facing is applied unless flag bit 128 locks it, and gchr_flg2 bit 8
                    // overrides that lock.
                    if ((gchr_flg[num] & 128) == 0 || (gchr_flg2[num] & 8) != 0)
                    {
                        // 127 means face the point, using the sub_deg_get angle rounded to a
                        // quarter turn. Example: 100 degrees gives (145/90)&3 = 1, and 350 gives
                        // 395/90 = 4, masked to 0. Nothing changes if the character already stands
                        // on the point.
                        if (move_muki[chr_idx][pos] == 127)
                        {
                            if (gchr_x[num] != move_pos_x[chr_idx][pos] || gchr_y[num] != move_pos_y[chr_idx][pos])
                            {
                                short deg = sub_deg_get(gchr_x[num], gchr_y[num], gchr_object_x[num], gchr_object_y[num]);
                                gchr_muki[num] = (byte)((deg + 45) / 90 & 3);
                                changed = 1;
                            }
                        }
                        else
                        {
                            gchr_muki[num] = move_muki[chr_idx][pos];
                            changed = 1;
                        }
                    }

                    move_wait_time[chr_idx] = move_wait[chr_idx][pos];
                    if (move_flg_set[chr_idx][pos] != 0)
                    {
                        gchr_flg[num] |= move_flg_set[chr_idx][pos];
                        // Setting flag bit 32 also clears the character's marks at gchr_old_x and
                        // gchr_old_y from the attribute grid.
                        if ((move_flg_set[chr_idx][pos] & 32) != 0)
                        {
                            set_hit_atr(gchr_old_x[num], gchr_old_y[num], gchr_atr_size_x[num], gchr_atr_size_y[num], false);
                            changed = 1;
                        }
                    }

                    if (move_flg_clr[chr_idx][pos] != 0)
                    {
                        gchr_flg[num] &= ~move_flg_clr[chr_idx][pos];
                        changed = 1;
                    }

                    // A hop count starts hops with launch speed 288 and spin direction
                    // move_pyon_rot. Without hops, the same field starts a full turn instead.
                    if (move_pyon_cnt[chr_idx][pos] != 0)
                    {
                        gchr_old_z[num] = move_pyon_cnt[chr_idx][pos];
                        gchr_make_z[num] = 288;
                        gchr_object_z[num] = 288;
                        gchr_bef_z[num] = move_pyon_rot[chr_idx][pos];
                        changed = 1;
                    }
                    else if (move_pyon_rot[chr_idx][pos] != 0)
                    {
                        gchr_rot_add[num] = move_pyon_rot[chr_idx][pos];
                        gchr_rot_muki[num] = gchr_muki[num];
                        changed = 1;
                    }

                    // Angle value 3 picks the downward cycle, and gchr_ang restarts at 0.
                    if (move_ang_cnt[chr_idx][pos] != 0)
                    {
                        gchr_ang_cnt[num] = move_ang_cnt[chr_idx][pos];
                        gchr_ang_idx[num] = 1;
                        if (move_ang[chr_idx][pos] == 3)
                        {
                            gchr_ang_idx[num] = 2;
                        }

                        gchr_ang[num] = 0;
                        changed = 1;
                    }

                    if (move_pru_cnt[chr_idx][pos] != 0)
                    {
                        gchr_add_pru_cnt[num] = move_pru_cnt[chr_idx][pos];
                        gchr_add_pru[num] = 1;
                        changed = 1;
                    }

                    // A first effect parameter of 0 means no effect. Each parameter passes through
                    // & 255.
                    if (move_efe_para[chr_idx][pos][0] != 0)
                    {
                        efe_set(move_efe_para[chr_idx][pos][0] & 255, move_efe_para[chr_idx][pos][1] & 255,
                            move_efe_para[chr_idx][pos][2] & 255, move_efe_para[chr_idx][pos][3] & 255,
                            move_efe_para[chr_idx][pos][4] & 255);
                    }

                    if (move_snd_para[chr_idx][pos][0] != STATUS_KCHECK_NOCHECK)
                    {
                        scr_snd_req(move_snd_para[chr_idx][pos][0] & 255, move_snd_para[chr_idx][pos][1] & 255);
                    }

                    // Each point holds one flag write and one variable write, and -1 in the index
                    // slot skips it.
                    for (int s = 0; s < 1; s++)
                    {
                        if (move_fset_para[chr_idx][pos][s][0] != -1)
                        {
                            scr_flg_set(move_fset_para[chr_idx][pos][s][0], move_fset_para[chr_idx][pos][s][1]);
                        }

                        if (move_hset_para[chr_idx][pos][s][0] != -1)
                        {
                            scr_hensu_set(move_hset_para[chr_idx][pos][s][0], move_hset_para[chr_idx][pos][s][1]);
                        }
                    }

                    for (int s = 0; s < 1; s++)
                    {
                        // Command 86 sets a vibration time; other command codes do nothing here.
                        short cmd = move_cmd_para[chr_idx][pos][s][0];
                        if (cmd == 86)
                        {
                            vib_time_set(move_cmd_para[chr_idx][pos][s][1]);
                        }
                    }

                    // The index is advanced after the point is read, so move_pos_idx names the
                    // next unread point.
                    move_pos_idx[chr_idx]++;
                    // The route is dropped right away only if this point changed nothing, has no
                    // loop and no wait, was the last, and the character already stands on its
                    // target. Otherwise the end-of-route branch below drops it on a later idle
                    // frame.
                    if (changed == 0 && move_lop_flg[chr_idx] == 0 && move_wait_time[chr_idx] == 0 &&
                        move_pos_idx[chr_idx] >= move_pos_cnt[chr_idx] &&
                        gchr_object_x[num] == gchr_x[num] && gchr_object_y[num] == gchr_y[num])
                    {
                        move_chr_kill(num);
                    }
                }
                else if (move_lop_flg[chr_idx] != 0)
                {
                    // A looping route restarts at point 0 once all move_pos_cnt points are used;
                    // without a loop, the route slot is released.
                    move_pos_idx[chr_idx] = 0;
                }
                else
                {
                    move_chr_kill(num);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Starts one step for character num. Codes 0 to 3 move by movesize along +x, -y, -x and +y;
    /// codes 4 to 7 move diagonally and then store 0 or 2 as the facing. Bit 16 sets the facing
    /// without moving. A negative code repeats gchr_old_move, and -2 also zeroes size and speed so
    /// that only the facing is refreshed. If the target is open, it is stored and marked, and
    /// gchr_think carries the walk on later frames.
    /// </summary>
    public void gchr_move(int num, sbyte code, short movesize, int flg, int speed, int chrSiz)
    {
        int gyc_yuka_test_ss = 0;
        int mukiAtr = 0;
        if (code < 0)
        {
            if ((int)code == -2)
            {
                movesize = 0;
                speed = 0;
            }

            code = (sbyte)gchr_old_move[num];
        }

        // Speed is stored even when the step is refused.
        gchr_spd[num] = (short)speed;
        short gyc_x2_w_ss = gchr_x[num];
        short gyc_y_w_ss = gchr_y[num];
        if ((code & 16) == 0)
        {
            switch (code & 15)
            {
                case 0:
                    gyc_x2_w_ss += movesize;
                    break;
                case 1:
                    gyc_y_w_ss -= movesize;
                    break;
                case 2:
                    gyc_x2_w_ss -= movesize;
                    break;
                case 3:
                    gyc_y_w_ss += movesize;
                    break;
                case 4:
                    gyc_x2_w_ss += movesize;
                    gyc_y_w_ss -= movesize;
                    code = 0;
                    break;
                case 5:
                    gyc_x2_w_ss -= movesize;
                    gyc_y_w_ss -= movesize;
                    code = 2;
                    break;
                case 6:
                    gyc_x2_w_ss -= movesize;
                    gyc_y_w_ss += movesize;
                    code = 2;
                    break;
                case 7:
                    gyc_x2_w_ss += movesize;
                    gyc_y_w_ss += movesize;
                    code = 0;
                    break;
            }
        }

        // gchr_move_muki keeps the direction of movement even when flag bit 128 holds gchr_muki
        // fixed.
        gchr_move_muki[num] = (byte)(code & 15);
        if ((gchr_flg[num] & 128) == 0)
        {
            gchr_muki[num] = (byte)(code & 15);
        }

        // Collision checks and target setting happen only for real moves with nonzero speed.
        if ((code & 16) == 0 && speed != 0)
        {
            code &= 15;
            // Only characters with chrSiz 1 or less probe the grid here; larger ones go on with no
            // attribute bits set.
            if (chrSiz <= 1)
            {
                // hit_chk reads the 2-by-2 cell block at the target, or 256 off the map, and
                // get_muki_atr keeps the pair on the leading edge for this direction.
                gyc_yuka_test_ss = hit_chk(gyc_x2_w_ss, gyc_y_w_ss, 0, 0);
                mukiAtr = get_muki_atr(gyc_yuka_test_ss, gchr_move_muki[num]);
                // For character 0, scr_flg[37] overrides the probe. With value 2, map patterns 97
                // to 126 clear blocking when no character (or only a type-15 one) is there, and
                // any other character there sets the 85 bits. Any other nonzero value clears
                // blocking outright, and hit_chk2 is still run, which refreshes hitX and hitY.
                if (num == 0 && scr_flg[37] != 0)
                {
                    if ((int)scr_flg[37] == 2)
                    {
                        int chr_idx = chr_idx_search(0, gyc_x2_w_ss, gyc_y_w_ss, 0);
                        if (chr_idx == -1 || (int)gchr_char_type[chr_idx] == 15)
                        {
                            int mapPtn = hit_chk2(gyc_x2_w_ss, gyc_y_w_ss, 0, 0);
                            if (mapPtn >= 97 && mapPtn <= 126)
                            {
                                gyc_yuka_test_ss = (mukiAtr = 0);
                            }
                        }
                        else
                        {
                            gyc_yuka_test_ss = 85;
                        }
                    }
                    else
                    {
                        hit_chk2(gyc_x2_w_ss, gyc_y_w_ss, 0, 0);
                        gyc_yuka_test_ss = (mukiAtr = 0);
                    }
                }

                // A type 1 character treats a target holding a type 2 or 12 character, or a search
                // result of 256, as occupied by setting the 170 bits.
                if (gchr_char_type[num] == 1 && (gyc_yuka_test_ss & 170) == 0)
                {
                    int hitChr = chr_idx_search(num, gyc_x2_w_ss, gyc_y_w_ss, 0);
                    if (hitChr == 256 || (hitChr != -1 &&
                                          (gchr_char_type[hitChr] == 2 || gchr_char_type[hitChr] == 12)))
                    {
                        gyc_yuka_test_ss |= 170;
                    }
                }
            }

            // Mask 10 holds the high bits of both leading pairs. The step goes on if neither is
            // set, if flg is 2, or for the listed types; otherwise the blocked-by-character branch
            // below runs.
            if ((mukiAtr & 10) == 0 || flg == 2 || gchr_char_type[num] == 2 ||
                gchr_char_type[num] == 9 || gchr_char_type[num] == 10 ||
                gchr_char_type[num] == 11 || gchr_char_type[num] == 12 ||
                gchr_char_type[num] == 15)
            {
                // The 85 bits must be clear unless flag bit 262144 is set. In debug mode, wlkTrw
                // also lets character 0 pass them.
                if (Java.IApplication.DebugMode() &&
                    ((gyc_yuka_test_ss & 85) == 0 ||
                     (gchr_flg[num] & 262144) != 0 || (wlkTrw != 0 && num == 0 &&
                     (gyc_yuka_test_ss & 85) != 0)) ||
                    !Java.IApplication.DebugMode() &&
                    ((gyc_yuka_test_ss & 85) == 0 ||
                     (gchr_flg[num] & 262144) != 0))
                {
                    // A 256 from hit_chk shares no bit with 85 or 170, so it reaches this point;
                    // in debug mode such a move is dropped.
                    if (Java.IApplication.DebugMode() && gyc_yuka_test_ss == 256)
                    {
                        return;
                    }

                    if (num == 0)
                    {
                        player_walk_end_flg |= 2;
                    }

                    gchr_old_move[num] = (byte)code;
                    gchr_object_x[num] = gyc_x2_w_ss;
                    gchr_object_y[num] = gyc_y_w_ss;
                    // Types 2, 11, 12 and 15 leave no occupancy marks at their target.
                    if (gchr_char_type[num] != 2 && gchr_char_type[num] != 11 &&
                        gchr_char_type[num] != 12 && gchr_char_type[num] != 15)
                    {
                        set_hit_atr(gchr_object_x[num], gchr_object_y[num],
                            gchr_atr_size_x[num], gchr_atr_size_y[num], true);
                    }

                    // The first step is taken now, so movement starts on the same frame as the
                    // request.
                    gchr_move_add(num);
                    if (num == 0 && gchr_x[num] == gchr_object_x[num] &&
                        gchr_y[num] == gchr_object_y[num] &&
                        mov_yuka_chk(0) == 0)
                    {
                        encounter_chk();
                    }

                    if (num == 0)
                    {
                        chk_ladder_muki_set();
                    }
                }
                else
                {
                    // gchr_stp_cnt counts refused steps, capped at 80, and gchr_think resets it on
                    // any movement.
                    if ((int)gchr_stp_cnt[num] < 80)
                    {
                        gchr_stp_cnt[num] += 1;
                    }

                    if (num == 0)
                    {
                        movKey = 0;
                        // A nonzero worpWalk becomes 1 and sets walk-end bit 4 when a step is
                        // refused.
                        if (worpWalk != 0)
                        {
                            worpWalk = 1;
                            player_walk_end_flg |= 4;
                        }
                    }
                }
            }
            else if ((int)gchr_hp[num] > 0)
            {
                // Blocked by a character: only living characters react here, and character 0 may
                // push a type 4 character.
                if ((int)gchr_stp_cnt[num] < 80)
                {
                    gchr_stp_cnt[num] += 1;
                }

                if (num == 0)
                {
                    movKey = 0;
                    // talk_chk mode 1 looks for a non-object character ahead in the facing
                    // direction. The push goes on only if character 0 has neither flag bit 64 nor
                    // 128 (mask 192) and the target is not a living type 1.
                    int pushTarget = talk_chk(gchr_x[0], gchr_y[0], gchr_muki[0], 1);
                    if (pushTarget != -1 && (gchr_flg[0] & 192) == 0)
                    {
                        if (gchr_char_type[pushTarget] != 1 || (int)gchr_hp[pushTarget] <= 0)
                        {
                            // Only type 4 with nonzero gchr_muki can be pushed, and only within a
                            // Manhattan distance of 20, or 40 for a character 40 tall. Example: dx
                            // 10 and dy 15 give 25, close enough only for the tall one.
                            if (gchr_char_type[pushTarget] == 4 &&
                                (int)gchr_muki[pushTarget] != 0)
                            {
                                short distX = (short)((int)gchr_x[pushTarget] - (int)gchr_x[0]);
                                if ((int)distX < 0)
                                {
                                    distX *= -1;
                                }

                                short distY = (short)((int)gchr_y[pushTarget] - (int)gchr_y[0]);
                                if ((int)distY < 0)
                                {
                                    distY *= -1;
                                }

                                distX += distY;
                                if ((int)distX <= 20 || ((int)gchr_atr_size_y[pushTarget] == 40 && (int)distX <= 40))
                                {
                                    // This is character 0's new target, the spot muki_pos_get
                                    // gives for code at distance 20.
                                    short pushX = muki_pos_get(0, gchr_x[0], (byte)code, 20);
                                    short pushY = muki_pos_get(1, gchr_y[0], (byte)code, 20);
                                    int hitAtr = 0;
                                    // A 40-tall character covers two 20-unit rows. Codes 0 and 2
                                    // test the upper row and then the one 20 lower. Code 1 tests
                                    // the upper row only. Code 3 tests from the lower row and, if
                                    // that is clear, moves the destination back to the one
                                    // computed from the upper row.
                                    if ((int)gchr_atr_size_y[pushTarget] == 40)
                                    {
                                        if (code == 0 || (int)code == 2)
                                        {
                                            gyc_x2_w_ss = muki_pos_get(0, gchr_x[pushTarget], (byte)code, 20);
                                            gyc_y_w_ss = muki_pos_get(1, gchr_y[pushTarget], (byte)code, 20);
                                            hitAtr = hit_chk(gyc_x2_w_ss, gyc_y_w_ss, 0, 0);
                                            if (hitAtr == 0)
                                            {
                                                short lowerX = muki_pos_get(0, gchr_x[pushTarget], (byte)code, 20);
                                                short lowerY = muki_pos_get(1, (short)(gchr_y[pushTarget] + 20),
                                                    (byte)code, 20);
                                                hitAtr = hit_chk(lowerX, lowerY, 0, 0);
                                            }
                                        }
                                        else if (code == 1)
                                        {
                                            gyc_x2_w_ss = muki_pos_get(0, gchr_x[pushTarget], (byte)code, 20);
                                            gyc_y_w_ss = muki_pos_get(1, gchr_y[pushTarget], (byte)code, 20);
                                            hitAtr = hit_chk(gyc_x2_w_ss, gyc_y_w_ss, 0, 0);
                                        }
                                        else if (code == 3)
                                        {
                                            gyc_x2_w_ss = muki_pos_get(0, gchr_x[pushTarget], (byte)code, 20);
                                            gyc_y_w_ss = muki_pos_get(1, (short)(gchr_y[pushTarget] + 20),
                                                (byte)code, 20);
                                            hitAtr = hit_chk(gyc_x2_w_ss, gyc_y_w_ss, 0, 0);
                                            if (hitAtr == 0)
                                            {
                                                gyc_x2_w_ss = muki_pos_get(0, gchr_x[pushTarget], (byte)code, 20);
                                                gyc_y_w_ss = muki_pos_get(1, gchr_y[pushTarget], (byte)code, 20);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        gyc_x2_w_ss = muki_pos_get(0, gchr_x[pushTarget], (byte)code, 20);
                                        gyc_y_w_ss = muki_pos_get(1, gchr_y[pushTarget], (byte)code, 20);
                                        hitAtr = hit_chk(gyc_x2_w_ss, gyc_y_w_ss, 0, 0);
                                    }

                                    // A free destination starts the push. gchr_think_cnt is set to
                                    // 1 for both characters, and for the pushed one gchr_move_add
                                    // spends it as a one-call hold. The pushed character moves at
                                    // speed 5, and pshChr lets gchr_think finish the push once it
                                    // stops.
                                    if (hitAtr == 0)
                                    {
                                        player_walk_end_flg |= 2;
                                        gchr_old_move[num] = (byte)code;
                                        gchr_object_x[num] = pushX;
                                        gchr_object_y[num] = pushY;
                                        set_hit_atr(gchr_object_x[num], gchr_object_y[num],
                                            gchr_atr_size_x[num], gchr_atr_size_y[num], true);
                                        gchr_think_cnt[num] = 1;
                                        pshChr = (short)pushTarget;
                                        gchr_think_cnt[(int)pshChr] = 1;
                                        gchr_spd[(int)pshChr] = 5;
                                        gchr_ang[(int)pshChr] = 0;
                                        gchr_old_move[(int)pshChr] = (byte)code;
                                        gchr_object_x[(int)pshChr] = gyc_x2_w_ss;
                                        gchr_object_y[(int)pshChr] = gyc_y_w_ss;
                                        set_hit_atr(gchr_object_x[(int)pshChr], gchr_object_y[(int)pshChr],
                                            gchr_atr_size_x[num], gchr_atr_size_y[num], true);
                                    }
                                }
                            }
                        }
                    }
                }
                else if ((int)gchr_move_type[num] >= 10 &&
                         (int)gchr_move_type[num] <= 13)
                {
                    // Move types 10 to 13 blocked by a character: genCnt, a shared field, takes
                    // the character found.
                    genCnt = chr_idx_search(num, gyc_x2_w_ss, gyc_y_w_ss, 2);
                    // Hitting a type 4 character ends this mover. It becomes move type 1 with 0
                    // hp, and flag bits 128 and 33554432 are cleared (-33554561 is the complement
                    // of their sum).
                    if (genCnt != -1 && gchr_char_type[genCnt] == 4)
                    {
                        gchr_move_type[num] = 1;
                        gchr_hp[num] = 0;
                        gchr_flg[num] &= -33554561;
                    }

                    if (genCnt != -1 && (int)gchr_hp[genCnt] > 0 &&
                        (gchr_char_type[genCnt] == 0 || gchr_char_type[genCnt] == 1))
                    {
                        // Reaching a living character 0 sets up a warp through worp_pos_para_set,
                        // chr_mov_cod, scr_hensu[3] = 15, scr_hensu[0] = 1 and scr_tobi_flg.
                        if (gchr_char_type[genCnt] == 0)
                        {
                            worp_pos_para_set();
                            chr_mov_cod = gchr_muki[num];
                            scr_hensu[3] = 15;
                            scr_hensu[0] = 1;
                            scr_tobi_flg = 1;
                        }

                        // Type 13 also ends itself after hitting a living type 0 or 1; types 10 to
                        // 12 carry on.
                        if (gchr_move_type[num] == 13)
                        {
                            gchr_move_type[num] = 1;
                            gchr_hp[num] = 0;
                            gchr_flg[num] &= -33554561;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves toward the target by up to gchr_spd on each axis separately, so a diagonal step covers
    /// the speed on both axes. Returns 2 on arrival and 255 while travelling or held. Example: from
    /// (0,0) to (7,-3) at speed 4, the first call reaches (4,-3) and returns 255; the next reaches
    /// (7,-3) and returns 2.
    /// </summary>
    private static int gchr_move_add(int num)
    {
        int result = 2;
        // The pushed character waits one call for each count of gchr_think_cnt before moving.
        if (pshChr == num && (int)gchr_think_cnt[num] != 0)
        {
            gchr_think_cnt[num]--;
            return 255;
        }

        // Flag bit 65536 freezes movement, yet gchr_think still counts the character as busy.
        if ((gchr_flg[num] & 65536) != 0)
        {
            return 255;
        }

        // The distance is clamped by size and then given back its sign, so a step never overshoots
        // the target.
        short diffX = (short)((int)gchr_object_x[num] - (int)gchr_x[num]);
        short diffY = (short)((int)gchr_object_y[num] - (int)gchr_y[num]);
        short addX = diffX;
        short addY = diffY;
        if ((int)addX < 0)
        {
            addX *= -1;
        }

        if ((int)addY < 0)
        {
            addY *= -1;
        }

        if ((int)addX > (int)gchr_spd[num])
        {
            addX = gchr_spd[num];
        }

        if ((int)addY > (int)gchr_spd[num])
        {
            addY = gchr_spd[num];
        }

        if ((int)diffX < 0)
        {
            addX *= -1;
        }

        if ((int)diffY < 0)
        {
            addY *= -1;
        }

        gchr_x[num] += addX;
        gchr_y[num] += addY;
        if ((int)gchr_x[num] != (int)gchr_object_x[num] ||
            (int)gchr_y[num] != (int)gchr_object_y[num])
        {
            result = 255;
        }

        // Character 0 marks arrival by setting walk-end bit 4.
        if (result == 2 && num == 0)
        {
            player_walk_end_flg |= 4;
        }

        return result;
    }

    /// <summary>
    /// Picks the leading-edge pairs from a get_atr_data byte, which holds the top-left, top-right,
    /// bottom-left and bottom-right pairs from bit 7 down. Direction 0 returns the larger-x column,
    /// 1 the upper row, 2 the smaller-x column and 3 the lower row. The result is 4 bits, with the
    /// high bits under mask 10 and the low bits under mask 5. Example: hit 48 in direction 0 gives
    /// 12.
    /// </summary>
    private static int get_muki_atr(int hit, int muki)
    {
        int result = 0;
        switch (muki)
        {
            case 0:
                result = hit >> 2 & 12 | hit & 3;
                break;
            case 1:
                result = hit >> 4 & 15;
                break;
            case 2:
                result = hit >> 4 & 12 | hit >> 2 & 3;
                break;
            case 3:
                result = hit & 15;
                break;
        }

        return result;
    }

    /// <summary>
    /// Sets (flg true) or clears the high bit of each 2-bit pair in map_atr_data over a rectangle
    /// of 20-unit blocks. Each byte packs four 10-unit columns, two bits each from bit 7 down, so
    /// column cellX lives in byte cellX/4. A block spans two columns and rows cellY and cellY+1,
    /// and column 3 spills into the next byte. Example: x 45, y 30, size 20 by 20 gives cellX 4 and
    /// cellY 3, so bytes [1][3] and [1][4] get 160.
    /// </summary>
    private static void set_hit_atr(short x, short y, int sizX, int sizY, bool flg)
    {
        // Sizes below 20 give zero blocks, so nothing is marked.
        sizX /= 20;
        sizY /= 20;
        for (int i = 0; i < sizY; i++)
        {
            for (int j = 0; j < sizX; j++)
            {
                int cellX = (short)((x + j * 20) / 10);
                int cellY = (short)((y + i * 20) / 10);
                // The first block outside the map ends the whole call and leaves the later blocks
                // untouched.
                if (cellX < 0 || cellX >= map_size_x * 2 || cellY < 0 || cellY >= map_size_y * 2)
                {
                    return;
                }

                int num = cellX / 4;
                if (flg)
                {
                    if (cellX % 4 == 0)
                    {
                        map_atr_data[num][cellY] |= 160;
                        map_atr_data[num][cellY + 1] |= 160;
                    }
                    else if (cellX % 4 == 1)
                    {
                        map_atr_data[num][cellY] |= 40;
                        map_atr_data[num][cellY + 1] |= 40;
                    }
                    else if (cellX % 4 == 2)
                    {
                        map_atr_data[num][cellY] |= 10;
                        map_atr_data[num][cellY + 1] |= 10;
                    }
                    else
                    {
                        map_atr_data[num][cellY] |= 2;
                        map_atr_data[num + 1][cellY] |= 128;
                        map_atr_data[num][cellY + 1] |= 2;
                        map_atr_data[num + 1][cellY + 1] |= 128;
                    }
                }
                else if (cellX % 4 == 0)
                {
                    // The masks 95, 215, 245, 253 and 127 are the complements of the bits set
                    // above, so clearing leaves the low (85) bits as they were.
                    map_atr_data[num][cellY] &= 95;
                    map_atr_data[num][cellY + 1] &= 95;
                }
                else if (cellX % 4 == 1)
                {
                    map_atr_data[num][cellY] &= 215;
                    map_atr_data[num][cellY + 1] &= 215;
                }
                else if (cellX % 4 == 2)
                {
                    map_atr_data[num][cellY] &= 245;
                    map_atr_data[num][cellY + 1] &= 245;
                }
                else
                {
                    map_atr_data[num][cellY] &= 253;
                    map_atr_data[num + 1][cellY] &= 127;
                    map_atr_data[num][cellY + 1] &= 253;
                    map_atr_data[num + 1][cellY + 1] &= 127;
                }
            }
        }
    }

    /// <summary>
    /// Returns the map_data pattern of the map cell at x,y, after the muki_pos_get offset in cell
    /// units, or 255 outside the map. hitX and hitY are left at the cell's snapped position.
    /// </summary>
    private static int hit_chk2(short x, short y, byte muki, short chrDis)
    {
        x = muki_pos_get(0, (short)(x / map_cel_size), muki, chrDis / map_cel_size);
        y = muki_pos_get(1, (short)(y / map_cel_size), muki, chrDis / map_cel_size);
        hitX = (short)(x * map_cel_size);
        hitY = (short)(y * map_cel_size);
        if (x < 0 || x >= map_size_x || y < 0 || y >= map_size_y)
        {
            return 255;
        }

        return map_data[(int)x][(int)y] & byte.MaxValue;
    }

    /// <summary>
    /// Works on the 10-unit attribute grid, twice as fine as the map, and returns the get_atr_data
    /// byte. Off the map it returns 256, which is above any byte value.
    /// </summary>
    private static int hit_chk(short x, short y, byte muki, short chrDis)
    {
        x = muki_pos_get(0, (short)(x / 10), muki, chrDis / 10);
        y = muki_pos_get(1, (short)(y / 10), muki, chrDis / 10);
        hitX = (short)(x * 10);
        hitY = (short)(y * 10);
        if (x < 0 || x >= map_size_x * 2 || y < 0 || y >= map_size_y * 2)
        {
            return 256;
        }

        return get_atr_data(x * 10, y * 10);
    }

    /// <summary>
    /// Gathers the 2-by-2 block of 10-unit cells at x,y into one byte. The top row goes into bits 7
    /// to 4 and the row below into bits 3 to 0, left cell first. When the cell index % 4 is 3, the
    /// right cell lies in the next byte, so the two bytes are merged. Example: x 50 gives index 5,
    /// so byte [1] is shifted left 2 for the top row and right 2 for the bottom row.
    /// </summary>
    private static short get_atr_data(int x, int y)
    {
        x /= 10;
        y /= 10;
        int atr;
        int col = x / 4;
        if (x % 4 == 0)
        {
            atr = map_atr_data[col][y] & 240 | map_atr_data[col][y + 1] >> 4 & 15;
        }
        else if (x % 4 == 1)
        {
            atr = map_atr_data[col][y] << 2 & 240 | map_atr_data[col][y + 1] >> 2 & 15;
        }
        else if (x % 4 == 2)
        {
            atr = map_atr_data[col][y] << 4 & 240 | map_atr_data[col][y + 1] & 15;
        }
        else
        {
            atr = map_atr_data[col][y] << 6 & 192 | map_atr_data[col + 1][y] >> 2 & 48 |
                  map_atr_data[col][y + 1] << 2 & 12 | map_atr_data[col + 1][y + 1] >> 6 & 3;
        }

        return (short)atr;
    }

    /// <summary>
    /// Returns 1 if a scanned map_data cell in the area holds pattern ptn, else 0. From the origin
    /// cell, mode 0 scans every second column and every row up to size*2; other modes scan every
    /// second column and every second row.
    /// </summary>
    private static int map_ptn_chk(int x, int y, int size_x, int size_y, int ptn, int mode)
    {
        x /= map_cel_size;
        y /= map_cel_size;
        if (mode == 0)
        {
            for (int i = 0; i < size_x * 2; i += 2)
            {
                for (int j = 0; j < size_y * 2; j++)
                {
                    if ((int)(map_data[x + i][y + j] & byte.MaxValue) == ptn)
                    {
                        return 1;
                    }
                }
            }
        }
        else
        {
            for (int k = 0; k < size_x * 2; k += 2)
            {
                for (int l = 0; l < size_y * 2; l += 2)
                {
                    if ((int)(map_data[x + k][y + l] & byte.MaxValue) == ptn)
                    {
                        return 1;
                    }
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Finds a character to interact with, or -1. Modes 0 and 3 test the given spot and return only
    /// object types 2, 9, 10, 11, 12 or 15. Other modes test the spot muki_pos_get gives at
    /// distance 20 in muki and return only the other types. Except in mode 5, those modes skip the
    /// search when the spot has no 170 bits.
    /// </summary>
    private static int talk_chk(short x, short y, byte muki, int mode)
    {
        bool flag = mode == 0 || mode == 3;
        if (!flag)
        {
            x = muki_pos_get(0, x, muki, 20);
            y = muki_pos_get(1, y, muki, 20);
        }

        int num = hit_chk(x, y, 0, 0);
        bool skipSearch = !flag && mode != 5 && ((num & 170) == 0);
        if (!skipSearch)
        {
            int foundChr = chr_idx_search(0, x, y, mode);
            bool isFound = foundChr != -1;
            if (isFound)
            {
                bool objType = gchr_char_type[foundChr] == 2 || gchr_char_type[foundChr] == 11 || gchr_char_type[foundChr] == 9 ||
                               gchr_char_type[foundChr] == 10 || gchr_char_type[foundChr] == 12 || gchr_char_type[foundChr] == 15;
                bool typeMatch = flag ? objType : !objType;
                if (typeMatch)
                {
                    return foundChr;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// True when x,y lies strictly within 24 units of warp point i on both axes; for example,
    /// offsets of 23 pass and 24 fail.
    /// </summary>
    private static bool worp_hani_chk(int x, int y, int i)
    {
        int diffX = worp_x[i] - x;
        int diffY = worp_y[i] - y;
        if (diffX > -24 && diffX < 24 && diffY > -24 && diffY < 24)
        {
            return true;
        }

        return false;
    }
    #endregion
}

/*
 * Runs one frame of player control on the field and keeps a few drawing and warp helpers beside
 * it. Touch input either raises the talk trigger bit (1048576 in joyTrg) or becomes a walk target
 * snapped to 20-unit tiles. The target is then turned, step by step, into direction bits in joy.
 * After that, player_main clears queued item messages, moves the air_ship height and fires events
 * when a step ends. Otherwise it handles menu buttons and steps one tile in a direction taken from
 * joy. Everything is shared through static talveliaCanvas fields and the scr_hensu/scr_flg arrays.
 * Requests are raised by writing a number into scr_hensu[3] and then setting scr_hensu[0] to 1.
 */
using KeyPad;
using UnityEngine;
using Java;

public partial class talveliaCanvas : MonoBehaviour
{
    /// <summary>
    /// Per-frame player update, in three stages. First, touch input is turned into synthetic bits
    /// in joy/joyTrg, but only when touch control is active and nothing blocks the field. Second,
    /// one pending item message or air_ship height step is handled. Third, while the player is
    /// idle, a finished step is checked for an event, the menu and action buttons are read, and a
    /// one-tile move is issued. Later stages read bits that earlier stages wrote in the same call,
    /// so the stage order matters.
    /// </summary>
    public void player_main()
    {
        // Index of the character whose event is triggered this frame; -1 means none. When it is
        // not -1 at the input stage, reading buttons and walking are skipped.
        int eventChr = -1;
        int moveSpeed;
        int holdWalk = 0;
        // Touch handling runs only when sys_save[12] is 0, or on the isXperiaPlay path when
        // xperiaPlayMode is 0.
        if (talveliaCanvas.sys_save[12] == 0 || (this.isXperiaPlay && this.xperiaPlayMode == 0))
        {
            // Touches are ignored while a menu is open, the script is locked, a message is
            // waiting, cptDrw bit 4096 is set or an effect is drawing.
            if (talveliaCanvas.mnuFlg == 0 && !Scr_lock_chk() && talveliaCanvas.scr_msg_wait == 0 && (talveliaCanvas.cptDrw & 4096) == 0 && talveliaCanvas.efe_draw_flg == 0)
            {
                // Screen coordinates of the current touch within the whole screen; -1 on both axes
                // means no touch for this query.
                Vector2 touchPosOfsLength = KeyPad.KeyPad.GetTouchAreaOfsPos(0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
                if (touchPosOfsLength.x != -1f && touchPosOfsLength.y != -1f)
                {
                    // Mode 1 looks for a character the player can talk to in front of them. The
                    // tap test below runs only when one exists.
                    int talkIdx = talveliaCanvas.talk_chk(talveliaCanvas.gchr_x[0], talveliaCanvas.gchr_y[0], talveliaCanvas.gchr_muki[0], 1);
                    if (talkIdx != -1)
                    {
                        int ofsX = (int)touchPosOfsLength.x;
                        int ofsY = (int)touchPosOfsLength.y;
                        // Turns the tap into an offset from the centre of the player's tile. Map
                        // units scale by 140*2/100 = 2.8 pixels, so a 20-unit tile is 56 pixels.
                        // The +28 is half of that. The z term lifts the sprite by gchr_z/32.
                        ofsX -= talveliaCanvas.MAP_OFS_X + (talveliaCanvas.gchr_x[0] - scr_x + talveliaCanvas.scr_ofs_x) * 140 * 2 / 100 + 28;
                        ofsY -= (talveliaCanvas.gchr_y[0] - scr_y - this.gchr_z[0] / 32 + talveliaCanvas.scr_ofs_y) * 140 * 2 / 100 + 28;
                        // The pixel offset is turned back into map units with *100/280. For
                        // example, 56 pixels right of the centre gives +20, one tile to the right.
                        int tapX = talveliaCanvas.gchr_x[0] + ofsX * 100 / 280;
                        int tapY = talveliaCanvas.gchr_y[0] + ofsY * 100 / 280;
                        // A tap sets the talk trigger only if it lies straight on the axis the
                        // player faces and on the facing side. Muki 1 is smaller y, 3 larger y, 2
                        // smaller x and 0 larger x.
                        if (tapX - talveliaCanvas.gchr_x[0] == 0)
                        {
                            if ((tapY < talveliaCanvas.gchr_y[0] && talveliaCanvas.gchr_muki[0] == 1) || (tapY > talveliaCanvas.gchr_y[0] && talveliaCanvas.gchr_muki[0] == 3))
                            {
                                talveliaCanvas.joyTrg |= 1048576;
                            }
                        }
                        else if (tapY - talveliaCanvas.gchr_y[0] == 0)
                        {
                            if ((tapX < talveliaCanvas.gchr_x[0] && talveliaCanvas.gchr_muki[0] == 2) || (tapX > talveliaCanvas.gchr_x[0] && talveliaCanvas.gchr_muki[0] == 0))
                            {
                                talveliaCanvas.joyTrg |= 1048576;
                            }
                        }
                    }
                }
                // When no talk trigger was raised this frame, the touch is read again as a
                // movement target. This call passes false as a fifth argument.
                if ((talveliaCanvas.joyTrg & 1048576) == 0)
                {
                    touchPosOfsLength = KeyPad.KeyPad.GetTouchAreaOfsPos(0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT, false);
                    // Touches inside the 136x136 corner squares at the top-left and top-right are
                    // discarded. That leaves those corners to other on-screen controls.
                    if ((touchPosOfsLength.x >= 1f && touchPosOfsLength.x <= 136f && touchPosOfsLength.y >= 1f && touchPosOfsLength.y <= 136f) || (touchPosOfsLength.x >= talveliaCanvas.SCREEN_WIDTH - 1f - 135f && touchPosOfsLength.x <= talveliaCanvas.SCREEN_WIDTH - 1f && touchPosOfsLength.y >= 1f && touchPosOfsLength.y <= 136f))
                    {
                        touchPosOfsLength.x = -1f;
                        touchPosOfsLength.y = -1f;
                    }
                    // A new touch replaces any walk target left from earlier frames and resets the
                    // axis-change counter.
                    if (touchPosOfsLength.x != -1f && touchPosOfsLength.y != -1f)
                    {
                        this.move_touch_pos2 = touchPosOfsLength;
                        this.move_touch_pos.x = touchPosOfsLength.x;
                        this.move_touch_pos.y = touchPosOfsLength.y;
                        int touchX = (int)this.move_touch_pos.x;
                        int touchY = (int)this.move_touch_pos.y;
                        // Same screen-to-map mapping as the tap test, but without the +28
                        // half-tile centring. The result lands in the touched tile after snapping.
                        touchX -= talveliaCanvas.MAP_OFS_X + (talveliaCanvas.gchr_x[0] - scr_x + talveliaCanvas.scr_ofs_x) * 140 * 2 / 100;
                        touchY -= (talveliaCanvas.gchr_y[0] - scr_y - this.gchr_z[0] / 32 + talveliaCanvas.scr_ofs_y) * 140 * 2 / 100;
                        talveliaCanvas.move_tag_x = talveliaCanvas.gchr_x[0] + touchX * 100 / 280;
                        // Snaps to a multiple of 20 by removing the remainder. C# % keeps the
                        // sign, so negative values snap toward zero. For example, 47 becomes 40
                        // and -7 becomes 0.
                        talveliaCanvas.move_tag_x -= talveliaCanvas.move_tag_x % 20;
                        talveliaCanvas.move_tag_y = talveliaCanvas.gchr_y[0] + touchY * 100 / 280;
                        talveliaCanvas.move_tag_y -= talveliaCanvas.move_tag_y % 20;
                        // If the target lies straight up, down, left or right, the player turns to
                        // face it at once, before any step is taken.
                        if (talveliaCanvas.move_tag_x - talveliaCanvas.gchr_x[0] == 0)
                        {
                            if (talveliaCanvas.move_tag_y < talveliaCanvas.gchr_y[0])
                            {
                                talveliaCanvas.gchr_muki[0] = 1;
                            }
                            else if (talveliaCanvas.move_tag_y > talveliaCanvas.gchr_y[0])
                            {
                                talveliaCanvas.gchr_muki[0] = 3;
                            }
                        }
                        else if (talveliaCanvas.move_tag_y - talveliaCanvas.gchr_y[0] == 0)
                        {
                            if (talveliaCanvas.move_tag_x < talveliaCanvas.gchr_x[0])
                            {
                                talveliaCanvas.gchr_muki[0] = 2;
                            }
                            else if (talveliaCanvas.move_tag_x > talveliaCanvas.gchr_x[0])
                            {
                                talveliaCanvas.gchr_muki[0] = 0;
                            }
                        }
                        // move_axis_sw picks the first axis to walk: 0 is horizontal, 1 is
                        // vertical. Vertical comes first when the horizontal gap is larger and the
                        // vertical gap is not zero, or when there is no horizontal gap. For
                        // example, dx=60 and dy=20 gives 3600 > 400, so axis 1 is used and the
                        // shorter vertical gap closes first.
                        talveliaCanvas.move_axis_sw = 0;
                        if (((talveliaCanvas.move_tag_x - talveliaCanvas.gchr_x[0]) * (talveliaCanvas.move_tag_x - talveliaCanvas.gchr_x[0]) > (talveliaCanvas.move_tag_y - talveliaCanvas.gchr_y[0]) * (talveliaCanvas.move_tag_y - talveliaCanvas.gchr_y[0]) && talveliaCanvas.move_tag_y - talveliaCanvas.gchr_y[0] != 0) || talveliaCanvas.move_tag_x - talveliaCanvas.gchr_x[0] == 0)
                        {
                            talveliaCanvas.move_axis_sw = 1;
                        }
                        // If the tile one step along the chosen axis toward the target has a
                        // non-zero direction attribute, the other axis is tried first instead.
                        if (talveliaCanvas.move_axis_sw == 0)
                        {
                            if (talveliaCanvas.move_tag_x < talveliaCanvas.gchr_x[0])
                            {
                                if (talveliaCanvas.get_muki_atr(talveliaCanvas.hit_chk((short)((int)talveliaCanvas.gchr_x[0] - 20), talveliaCanvas.gchr_y[0], 0, 0), 0) != 0)
                                {
                                    talveliaCanvas.move_axis_sw = (talveliaCanvas.move_axis_sw + 1) % 2;
                                }
                            }
                            else if (talveliaCanvas.move_tag_x > talveliaCanvas.gchr_x[0] && talveliaCanvas.get_muki_atr(talveliaCanvas.hit_chk((short)((int)talveliaCanvas.gchr_x[0] + 20), talveliaCanvas.gchr_y[0], 0, 0), 0) != 0)
                            {
                                talveliaCanvas.move_axis_sw = (talveliaCanvas.move_axis_sw + 1) % 2;
                            }
                        }
                        else if (talveliaCanvas.move_tag_y < talveliaCanvas.gchr_y[0])
                        {
                            if (talveliaCanvas.get_muki_atr(talveliaCanvas.hit_chk(talveliaCanvas.gchr_x[0], (short)((int)talveliaCanvas.gchr_y[0] - 20), 0, 0), 0) != 0)
                            {
                                talveliaCanvas.move_axis_sw = (talveliaCanvas.move_axis_sw + 1) % 2;
                            }
                        }
                        else if (talveliaCanvas.move_tag_y > talveliaCanvas.gchr_y[0] && talveliaCanvas.get_muki_atr(talveliaCanvas.hit_chk(talveliaCanvas.gchr_x[0], (short)((int)talveliaCanvas.gchr_y[0] + 20), 0, 0), 0) != 0)
                        {
                            talveliaCanvas.move_axis_sw = (talveliaCanvas.move_axis_sw + 1) % 2;
                        }
                        // The counter counts consecutive blocked axis flips for the current
                        // target. It restarts for every new touch.
                        talveliaCanvas.move_axis_change_cnt = 0;
                    }
                    // Each call takes at most one path-finding step toward the stored target, by
                    // setting a direction bit in joy. The walk code further down reads these bits
                    // as if they were key presses. After four flips in a row without progress, the
                    // target is given up.
                    if (talveliaCanvas.move_axis_change_cnt < 4 && talveliaCanvas.move_tag_x != -1 && talveliaCanvas.move_tag_y != -1)
                    {
                        int atr = 0;
                        // The horizontal step is taken when the axis is 0 or the vertical gap is
                        // already closed, and only if a horizontal gap remains.
                        if ((talveliaCanvas.move_axis_sw == 0 || talveliaCanvas.move_tag_y - talveliaCanvas.gchr_y[0] == 0) && talveliaCanvas.move_tag_x - talveliaCanvas.gchr_x[0] != 0)
                        {
                            if (talveliaCanvas.move_tag_x < talveliaCanvas.gchr_x[0])
                            {
                                atr = talveliaCanvas.get_muki_atr(talveliaCanvas.hit_chk((short)((int)talveliaCanvas.gchr_x[0] - 20), talveliaCanvas.gchr_y[0], 0, 0), 0);
                                // Attributes 1, 5, 10 and 15 block the step. The axis flips and
                                // the flip counter grows, so the next call tries the other axis.
                                // Any other attribute sets the direction bit and clears the
                                // counter.
                                switch (atr)
                                {
                                    case 1:
                                    case 5:
                                    case 10:
                                    case 15:
                                        talveliaCanvas.move_axis_sw = (talveliaCanvas.move_axis_sw + 1) % 2;
                                        talveliaCanvas.move_axis_change_cnt++;
                                        break;
                                    default:
                                        // 65536 is in mask 65552, which the walk code below maps
                                        // to direction 2 (smaller x).
                                        talveliaCanvas.joy |= 65536;
                                        talveliaCanvas.move_axis_change_cnt = 0;
                                        break;
                                }
                            }
                            else if (talveliaCanvas.move_tag_x > talveliaCanvas.gchr_x[0])
                            {
                                atr = talveliaCanvas.get_muki_atr(talveliaCanvas.hit_chk((short)((int)talveliaCanvas.gchr_x[0] + 20), talveliaCanvas.gchr_y[0], 0, 0), 0);
                                switch (atr)
                                {
                                    case 1:
                                    case 5:
                                    case 10:
                                    case 15:
                                        talveliaCanvas.move_axis_sw = (talveliaCanvas.move_axis_sw + 1) % 2;
                                        talveliaCanvas.move_axis_change_cnt++;
                                        break;
                                    default:
                                        // 262144 is in mask 262208, which the walk code maps to
                                        // direction 0 (larger x).
                                        talveliaCanvas.joy |= 262144;
                                        talveliaCanvas.move_axis_change_cnt = 0;
                                        break;
                                }
                            }
                        }
                        else if (talveliaCanvas.move_tag_y - talveliaCanvas.gchr_y[0] != 0)
                        {
                            if (talveliaCanvas.move_tag_y < talveliaCanvas.gchr_y[0])
                            {
                                atr = talveliaCanvas.get_muki_atr(talveliaCanvas.hit_chk(talveliaCanvas.gchr_x[0], (short)((int)talveliaCanvas.gchr_y[0] - 20), 0, 0), 0);
                                switch (atr)
                                {
                                    case 1:
                                    case 5:
                                    case 10:
                                    case 15:
                                        talveliaCanvas.move_axis_sw = (talveliaCanvas.move_axis_sw + 1) % 2;
                                        talveliaCanvas.move_axis_change_cnt++;
                                        break;
                                    default:
                                        // 131072 is in mask 131076, which the walk code maps to
                                        // direction 1 (smaller y).
                                        talveliaCanvas.joy |= 131072;
                                        talveliaCanvas.move_axis_change_cnt = 0;
                                        break;
                                }
                            }
                            else if (talveliaCanvas.move_tag_y > talveliaCanvas.gchr_y[0])
                            {
                                atr = talveliaCanvas.get_muki_atr(talveliaCanvas.hit_chk(talveliaCanvas.gchr_x[0], (short)((int)talveliaCanvas.gchr_y[0] + 20), 0, 0), 0);
                                switch (atr)
                                {
                                    case 1:
                                    case 5:
                                    case 10:
                                    case 15:
                                        talveliaCanvas.move_axis_sw = (talveliaCanvas.move_axis_sw + 1) % 2;
                                        talveliaCanvas.move_axis_change_cnt++;
                                        break;
                                    default:
                                        // 524288 is in mask 524544, which the walk code maps to
                                        // direction 3 (larger y).
                                        talveliaCanvas.joy |= 524288;
                                        talveliaCanvas.move_axis_change_cnt = 0;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // Both gaps are zero, so the target is reached. Setting the counter to
                            // 4 sends the next call into the arrival branch below.
                            talveliaCanvas.move_axis_change_cnt = 4;
                        }
                    }
                    else
                    {
                        if (talveliaCanvas.move_tag_x != -1 && talveliaCanvas.move_tag_y != -1)
                        {
                            // On arrival the player turns toward the target. A vertical gap of up
                            // to 5 units still counts as horizontally aligned.
                            if (talveliaCanvas.move_tag_x - talveliaCanvas.gchr_x[0] == 0)
                            {
                                if (talveliaCanvas.move_tag_y < talveliaCanvas.gchr_y[0])
                                {
                                    talveliaCanvas.gchr_muki[0] = 1;
                                }
                                else if (talveliaCanvas.move_tag_y > talveliaCanvas.gchr_y[0])
                                {
                                    talveliaCanvas.gchr_muki[0] = 3;
                                }
                            }
                            else if (talveliaCanvas.move_tag_y - talveliaCanvas.gchr_y[0] >= -5 && 5 >= talveliaCanvas.move_tag_y - talveliaCanvas.gchr_y[0])
                            {
                                if (talveliaCanvas.move_tag_x < talveliaCanvas.gchr_x[0])
                                {
                                    talveliaCanvas.gchr_muki[0] = 2;
                                }
                                else if (talveliaCanvas.move_tag_x > talveliaCanvas.gchr_x[0])
                                {
                                    talveliaCanvas.gchr_muki[0] = 0;
                                }
                            }
                            // If the target is in the facing column or row within 8 units, the
                            // tile in front is checked. Attribute 10 raises the talk trigger when
                            // the target is at most 30 units away, and attribute 15 when it is at
                            // most 50. This lets a tap on such a tile act beyond the blocking tile
                            // in front.
                            int frontAtr = 0;
                            if (talveliaCanvas.gchr_muki[0] == 1)
                            {
                                frontAtr = talveliaCanvas.get_muki_atr(talveliaCanvas.hit_chk(talveliaCanvas.gchr_x[0], (short)((int)talveliaCanvas.gchr_y[0] - 20), 0, 0), 0);
                                if (talveliaCanvas.move_tag_x - talveliaCanvas.gchr_x[0] >= -8 && 8 >= talveliaCanvas.move_tag_x - talveliaCanvas.gchr_x[0])
                                {
                                    if (talveliaCanvas.gchr_y[0] - talveliaCanvas.move_tag_y <= 30 && frontAtr == 10)
                                    {
                                        talveliaCanvas.joyTrg |= 1048576;
                                    }
                                    if (talveliaCanvas.gchr_y[0] - talveliaCanvas.move_tag_y <= 50 && frontAtr == 15)
                                    {
                                        talveliaCanvas.joyTrg |= 1048576;
                                    }
                                }
                            }
                            else if (talveliaCanvas.gchr_muki[0] == 3)
                            {
                                frontAtr = talveliaCanvas.get_muki_atr(talveliaCanvas.hit_chk(talveliaCanvas.gchr_x[0], (short)((int)talveliaCanvas.gchr_y[0] + 20), 0, 0), 0);
                                if (talveliaCanvas.move_tag_x - talveliaCanvas.gchr_x[0] >= -8 && 8 >= talveliaCanvas.move_tag_x - talveliaCanvas.gchr_x[0])
                                {
                                    if (talveliaCanvas.move_tag_y - talveliaCanvas.gchr_y[0] <= 30 && frontAtr == 10)
                                    {
                                        talveliaCanvas.joyTrg |= 1048576;
                                    }
                                    if (talveliaCanvas.move_tag_y - talveliaCanvas.gchr_y[0] <= 50 && frontAtr == 15)
                                    {
                                        talveliaCanvas.joyTrg |= 1048576;
                                    }
                                }
                            }
                            else if (talveliaCanvas.gchr_muki[0] == 2)
                            {
                                frontAtr = talveliaCanvas.get_muki_atr(talveliaCanvas.hit_chk((short)((int)talveliaCanvas.gchr_x[0] - 20), talveliaCanvas.gchr_y[0], 0, 0), 0);
                                if (talveliaCanvas.move_tag_y - talveliaCanvas.gchr_y[0] >= -8 && 8 >= talveliaCanvas.move_tag_y - talveliaCanvas.gchr_y[0])
                                {
                                    if (talveliaCanvas.gchr_x[0] - talveliaCanvas.move_tag_x <= 30 && frontAtr == 10)
                                    {
                                        talveliaCanvas.joyTrg |= 1048576;
                                    }
                                    if (talveliaCanvas.gchr_x[0] - talveliaCanvas.move_tag_x <= 50 && frontAtr == 15)
                                    {
                                        talveliaCanvas.joyTrg |= 1048576;
                                    }
                                }
                            }
                            else if (talveliaCanvas.gchr_muki[0] == 0)
                            {
                                frontAtr = talveliaCanvas.get_muki_atr(talveliaCanvas.hit_chk((short)((int)talveliaCanvas.gchr_x[0] + 20), talveliaCanvas.gchr_y[0], 0, 0), 0);
                                if (talveliaCanvas.move_tag_y - talveliaCanvas.gchr_y[0] >= -8 && 8 >= talveliaCanvas.move_tag_y - talveliaCanvas.gchr_y[0])
                                {
                                    if (talveliaCanvas.move_tag_x - talveliaCanvas.gchr_x[0] <= 30 && frontAtr == 10)
                                    {
                                        talveliaCanvas.joyTrg |= 1048576;
                                    }
                                    if (talveliaCanvas.move_tag_x - talveliaCanvas.gchr_x[0] <= 50 && frontAtr == 15)
                                    {
                                        talveliaCanvas.joyTrg |= 1048576;
                                    }
                                }
                            }
                        }
                        // Clearing the target to -1 stops path-finding until the next touch.
                        talveliaCanvas.move_tag_x = -1;
                        talveliaCanvas.move_tag_y = -1;
                        talveliaCanvas.move_axis_change_cnt = 0;
                    }
                }
            }
        }
        // In game phase 13, any of the four path-finding direction bits (983040 is their sum)
        // resets continueCnt to 5 and clears continueSw. Without them, continueSw is set to 1.
        if (talveliaCanvas.gamPha == 13)
        {
            if ((talveliaCanvas.joy & 983040) != 0)
            {
                talveliaCanvas.continueCnt = 5;
                talveliaCanvas.continueSw = 0;
            }
            else
            {
                talveliaCanvas.continueSw = 1;
            }
        }
        // Set on every call, whatever branch follows.
        talveliaCanvas.map_rewrite_flg = 1;
        // Pending item messages are handled one per call, before any movement. Each takes the last
        // entry (index eat_keep_max-1), so the queue empties last in, first out. The player name
        // and item name are copied into code_put_work_str for the script. A negative item index
        // sends empty names and sets scr_hensu[273] to 1.
        if (talveliaCanvas.eat_keep_max != 0)
        {
            scr_hensu[273] = 0;
            if (talveliaCanvas.eat_keep_data[talveliaCanvas.eat_keep_max - 1][1] >= 0)
            {
                this.code_put_work_str[0] = this.ply_name_tbl[(int)talveliaCanvas.eat_keep_data[talveliaCanvas.eat_keep_max - 1][0]];
                this.code_put_work_str[1] = this.item_nam_tbl[(int)talveliaCanvas.eat_keep_data[talveliaCanvas.eat_keep_max - 1][1]];
            }
            else
            {
                this.code_put_work_str[0] = string.Empty;
                this.code_put_work_str[1] = string.Empty;
                scr_hensu[273] = 1;
            }
            scr_hensu[3] = 36;
            scr_hensu[0] = 1;
            talveliaCanvas.eat_keep_max--;
        }
        else if (!talveliaCanvas.move_play_chk(0))
        {
            // The idle-player logic runs unless a move-after event is pending for exactly one
            // moving character while a message waits (scr_msg_wait 3) or mov_next_flg is set.
            if (talveliaCanvas.move_aft_eve == -1 || talveliaCanvas.move_chr_cnt != 1 || (talveliaCanvas.scr_msg_wait != 3 && !talveliaCanvas.mov_next_flg))
            {
                // A one-shot request to record which character (search mode 4) stands on the
                // player's tile. This is the event that is already active and must not fire again.
                if (talveliaCanvas.ply_atr_now_eve_set_flg)
                {
                    talveliaCanvas.ply_atr_now_eve = (int)talveliaCanvas.chr_idx_search(0, talveliaCanvas.gchr_x[0], talveliaCanvas.gchr_y[0], 4);
                    talveliaCanvas.ply_atr_now_eve_set_flg = false;
                }
                // A non-zero air_ship_addy changes the height offset by that amount each call, and
                // the soft keys are cleared meanwhile. From the values set below, addy 4 raises
                // the offset from 0 to the 32 cap in 8 calls, and addy -4 lowers it back to 0.
                if (talveliaCanvas.air_ship_addy != 0)
                {
                    talveliaCanvas.air_ship_ofy += (short)talveliaCanvas.air_ship_addy;
                    talveliaCanvas.sftKeyChg = 0;
                    talveliaCanvas.sftKeyChg2 = 0;
                    if (talveliaCanvas.air_ship_ofy <= 0)
                    {
                        int chrIdx = (int)talveliaCanvas.chr_idx_search(0, talveliaCanvas.gchr_x[0], talveliaCanvas.gchr_y[0], 0);
                        int landOk = 0;
                        // Landing is refused if another character stands on the spot. The floor
                        // attribute must also be below the map's hit-table limit, must not be 999,
                        // and must not be in the range 25..28. A refused landing sends the ship
                        // back up (addy +4).
                        if (chrIdx < 0)
                        {
                            int hitAtr = talveliaCanvas.hit_chk2(talveliaCanvas.gchr_x[0], talveliaCanvas.gchr_y[0], 0, 0);
                            if (hitAtr < (int)((short)this.map_hit_tbl[(int)talveliaCanvas.map_png_tbl[0][0]][0]) && hitAtr >= 0)
                            {
                                if (hitAtr < 25 || hitAtr > 28)
                                {
                                    if (hitAtr != 999)
                                    {
                                        landOk = 1;
                                    }
                                }
                            }
                        }
                        // On a refused landing the ship climbs back up. On success, the script
                        // gets request 27 and the landing spot is copied into character 1's
                        // position and into scr_hensu[93]/[94].
                        if (landOk == 0)
                        {
                            talveliaCanvas.air_ship_ofy = 0;
                            talveliaCanvas.air_ship_addy = 4;
                        }
                        else
                        {
                            talveliaCanvas.air_ship_addy = 0;
                            talveliaCanvas.air_ship_ofy = 0;
                            scr_hensu[3] = 27;
                            scr_hensu[0] = 1;
                            scr_hensu[93] = (short)(talveliaCanvas.gchr_x[1] = talveliaCanvas.gchr_x[0]);
                            scr_hensu[94] = (short)(talveliaCanvas.gchr_y[1] = talveliaCanvas.gchr_y[0]);
                        }
                    }
                    else if (talveliaCanvas.air_ship_ofy >= 32)
                    {
                        talveliaCanvas.air_ship_ofy = 32;
                        talveliaCanvas.air_ship_addy = 0;
                    }
                }
                else
                {
                    // The soft keys are set only when gchr_flg[0] bits 3072 are clear. sftKeyChg2
                    // gets 20 only under the same three conditions that gate phase 24 further
                    // down.
                    if ((gchr_flg[0] & 3072) == 0)
                    {
                        talveliaCanvas.sftKeyChg = 2;
                        talveliaCanvas.sftKeyChg2 = 0;
                        if (scr_flg[15] == 0 && scr_hensu[230] == 0 && talveliaCanvas.btl_jump == 0)
                        {
                            talveliaCanvas.sftKeyChg2 = 20;
                        }
                    }
                    // A result of 0 from gchr_think means the player is not busy with a move, so
                    // events and input are handled. Otherwise the rest of this frame is skipped.
                    if (this.gchr_think(0, 1) == 0)
                    {
                        // While scr_hensu[260] is 0, the player's tile is mirrored into
                        // scr_hensu[220]/[221] every idle frame.
                        if (scr_hensu[260] == 0)
                        {
                            scr_hensu[220] = (short)talveliaCanvas.gchr_x[0];
                            scr_hensu[221] = (short)talveliaCanvas.gchr_y[0];
                        }
                        // Clears bit 128 of the player's flags. The locked-walk path below sets it
                        // again together with bit 64.
                        gchr_flg[0] &= -129;
                        scr_flg[10] = 0;
                        // A pending opening message takes this frame instead of input. Value 1
                        // sends request 4. Any other non-zero value sends request 22 after
                        // eve_msg_go_chk.
                        if (talveliaCanvas.iniMesFlg != 0)
                        {
                            if (talveliaCanvas.iniMesFlg == 1)
                            {
                                scr_hensu[3] = 4;
                            }
                            else
                            {
                                scr_hensu[3] = 22;
                                this.eve_msg_go_chk();
                            }
                            scr_hensu[0] = 1;
                            talveliaCanvas.iniMesFlg = 0;
                        }
                        else
                        {
                            // quick_save_flg lives for a single idle frame. It is cleared here,
                            // set to 1 when a forced warp walk ends, and raised to 2 if that same
                            // frame fires an event.
                            if (this.quick_save_flg != 0)
                            {
                                this.quick_save_flg = 0;
                                this.quick_save_cansel = 0;
                            }
                            // Runs once per finished step, when no push is active and bit 4 of
                            // player_walk_end_flg is set. In this method the flag is only ever
                            // written with 1 when a step starts and with 0 here.
                            if (talveliaCanvas.pshChr == -1 && (talveliaCanvas.player_walk_end_flg & 4) != 0)
                            {
                                if (talveliaCanvas.worpWalk != 0)
                                {
                                    // worpWalk counts the forced steps left. Reaching 0 asks for a
                                    // quick save.
                                    talveliaCanvas.worpWalk--;
                                    if (talveliaCanvas.worpWalk == 0)
                                    {
                                        this.quick_save_flg = 1;
                                    }
                                }
                                talveliaCanvas.player_walk_end_flg = 0;
                                // A player with no HP leaves here. Because of that, magTrg is not
                                // cleared this call.
                                if (gchr_hp[0] <= 0)
                                {
                                    return;
                                }
                                if (talveliaCanvas.worpWalk == 0)
                                {
                                    // Mode 0 looks for an event character triggered by the
                                    // player's new position and facing. Events are not looked for
                                    // during a forced warp walk.
                                    eventChr = talveliaCanvas.talk_chk(talveliaCanvas.gchr_x[0], talveliaCanvas.gchr_y[0], talveliaCanvas.gchr_muki[0], 0);
                                    if (eventChr != -1)
                                    {
                                        // Filters by scr_flg[37]. In mode 0, types 11 and 15 are
                                        // rejected. In mode 1, only type 11 is kept. In mode 2,
                                        // type 15 is allowed but type 11 is not.
                                        if (scr_flg[37] != 1 && talveliaCanvas.gchr_char_type[eventChr] == 11)
                                        {
                                            eventChr = -1;
                                        }
                                        else if (scr_flg[37] != 2 && talveliaCanvas.gchr_char_type[eventChr] == 15)
                                        {
                                            eventChr = -1;
                                        }
                                        else if (scr_flg[37] == 1 && talveliaCanvas.gchr_char_type[eventChr] != 11)
                                        {
                                            eventChr = -1;
                                        }
                                    }
                                }
                                if (eventChr != -1)
                                {
                                    scr_hensu[11] = 0;
                                    // An event fires only if its character differs from the one
                                    // already recorded in ply_atr_now_eve, so standing on a tile
                                    // does not retrigger it. Scr_event_go_chk must also accept it.
                                    // scr_flg[34] records whether the player and that character
                                    // face the same way.
                                    if (talveliaCanvas.ply_atr_now_eve != eventChr && this.Scr_event_go_chk((byte)eventChr))
                                    {
                                        scr_flg[34] = 0;
                                        if ((int)talveliaCanvas.gchr_muki[0] == (int)talveliaCanvas.gchr_muki[eventChr])
                                        {
                                            scr_flg[34] = 1;
                                        }
                                        if (this.quick_save_flg != 0)
                                        {
                                            this.quick_save_flg = 2;
                                        }
                                        talveliaCanvas.mini_map_wait = 0;
                                        talveliaCanvas.ply_atr_now_eve = eventChr;
                                        scr_flg[35] = -1;
                                    }
                                    else if (talveliaCanvas.gchr_char_type[eventChr] != 9)
                                    {
                                        if (talveliaCanvas.ply_atr_now_eve != eventChr)
                                        {
                                            talveliaCanvas.ply_atr_now_eve = -1;
                                        }
                                        eventChr = -1;
                                    }
                                    talveliaCanvas.worp_snd_flg = 0;
                                }
                                else
                                {
                                    // With no event on the new tile, a floor attribute inside the
                                    // atrWlk[0] range (inclusive) can damage the party. This needs
                                    // scr_hensu[491] to be 0 and party_dmg to report non-zero. On
                                    // damage, sound 15 plays and an effect is set. In debug mode a
                                    // non-zero wlkTrw skips this check.
                                    talveliaCanvas.ply_atr_now_eve = -1;
                                    if (!IApplication.DebugMode() || this.wlkTrw == 0)
                                    {
                                        int floorAtr = talveliaCanvas.hit_chk2(talveliaCanvas.gchr_x[0], talveliaCanvas.gchr_y[0], 0, 0);
                                        if (talveliaCanvas.atrWlk[0][0] != -1 && floorAtr >= talveliaCanvas.atrWlk[0][0] && floorAtr <= talveliaCanvas.atrWlk[0][1] && scr_hensu[491] == 0 && this.party_dmg(-1, 3) != 0)
                                        {
                                            this.snd_req_sub(15, 1);
                                            this.efe_set(1, 1, 1, 3, 0);
                                        }
                                    }
                                }
                            }
                            if (eventChr == -1)
                            {
                                // Input is read only when no effect is drawing, or when the effect
                                // has bit 128 set.
                                if (talveliaCanvas.efe_draw_flg == 0 || (talveliaCanvas.efe_draw_flg & 128) != 0)
                                {
                                    // The player must have no think count left, or must pass
                                    // tnk_act_chk with no push in progress.
                                    if (talveliaCanvas.gchr_think_cnt[0] == 0 || (tnk_act_chk(0) && talveliaCanvas.pshChr == -1))
                                    {
                                        // genFlg decides whether a step is taken below. It starts
                                        // at 1 so that a forced warp walk keeps moving. Outside
                                        // that case it is cleared, and only the plain no-button
                                        // branch sets it again. A frame that opens a menu or talks
                                        // therefore does not also walk.
                                        talveliaCanvas.genFlg = 1;
                                        if (holdWalk == 0 && talveliaCanvas.worpWalk == 0)
                                        {
                                            int resetValue = 0;
                                            talveliaCanvas.delFlg = (byte)resetValue;
                                            talveliaCanvas.genFlg = (byte)resetValue;
                                            // Joy trigger 2097152 opens the field menu (mnuFlg 32)
                                            // when no locked walk is active and scr_flg[91] is 0.
                                            // The player's object position and facing are saved in
                                            // scr_hensu[500], [501] and [609]. Selection and
                                            // display state is reset, and party size and quest
                                            // counts are refreshed.
                                            if (talveliaCanvas.movKey == 0 && (talveliaCanvas.joyTrg & 2097152) != 0 && scr_flg[91] == 0)
                                            {
                                                this.snd_req_sub(17, 1);
                                                talveliaCanvas.mnuFlg = 32;
                                                talveliaCanvas.sftKeyChg = 3;
                                                talveliaCanvas.sftKeyChg2 = 44;
                                                scr_hensu[7] = 1;
                                                talveliaCanvas.selMnu = 0;
                                                talveliaCanvas.sel_ctrl_sub_init(2, talveliaCanvas.selMnu, 8, 4, 1);
                                                scr_hensu[500] = (short)talveliaCanvas.gchr_object_x[0];
                                                scr_hensu[501] = (short)talveliaCanvas.gchr_object_y[0];
                                                scr_hensu[609] = (short)talveliaCanvas.gchr_muki[0];
                                                scr_flg[35] = -1;
                                                talveliaCanvas.cur_col = 0;
                                                talveliaCanvas.show_stat_sel = 0;
                                                talveliaCanvas.show_chr = 0;
                                                talveliaCanvas.show_skill_flg = 0;
                                                talveliaCanvas.show_hissatu_flg = 0;
                                                talveliaCanvas.show_chr_sel = 0;
                                                talveliaCanvas.sub_menu_flg = 0;
                                                talveliaCanvas.menu_act_time = 0;
                                                talveliaCanvas.item_chg_flg = 0;
                                                talveliaCanvas.player_max = (byte)this.player_num_get();
                                                scr_hensu[286] = this.get_quest_num(0, 0);
                                                scr_hensu[581] = this.get_quest_num(1, 0);
                                                talveliaCanvas.map_name_pha = 0;
                                                talveliaCanvas.show_item_sel = 0;
                                                talveliaCanvas.show_quest_sel = 0;
                                                this.kitem_chk();
                                            }
                                            else if (talveliaCanvas.movKey == 0 && scr_flg[85] != 0 && (talveliaCanvas.joyTrg & 10) != 0 && scr_flg[91] == 0)
                                            {
                                                this.snd_req_sub(17, 1);
                                                talveliaCanvas.bk_gamPha = talveliaCanvas.gamPha;
                                                talveliaCanvas.gamPha = 40;
                                                talveliaCanvas.sync_time = 90;
                                                scr_flg[35] = -1;
                                            }
                                            else if ((talveliaCanvas.movKey == 0 && (talveliaCanvas.joyTrg & 4194304) != 0) || (IApplication.DebugMode() && talveliaCanvas.movKey == 0 && scr_flg[85] != 0 && (talveliaCanvas.joyTrg & 8) != 0 && scr_flg[91] == 0))
                                            {
                                                if (scr_flg[15] == 0 && scr_hensu[230] == 0 && talveliaCanvas.btl_jump == 0)
                                                {
                                                    this.snd_req_sub(17, 1);
                                                    talveliaCanvas.bk_gamPha = talveliaCanvas.gamPha;
                                                    talveliaCanvas.bk_bgm = talveliaCanvas.bgm_no;
                                                    talveliaCanvas.gamPha = 24;
                                                    talveliaCanvas.selMnu = 7;
                                                    talveliaCanvas.title_jump = 1;
                                                    talveliaCanvas.selGrp = 0;
                                                    talveliaCanvas.selSys = 0;
                                                    talveliaCanvas.sync_time = 90;
                                                    scr_hensu[7] = 1;
                                                    scr_hensu[500] = (short)talveliaCanvas.gchr_object_x[0];
                                                    scr_hensu[501] = (short)talveliaCanvas.gchr_object_y[0];
                                                    scr_hensu[609] = (short)talveliaCanvas.gchr_muki[0];
                                                    talveliaCanvas.player_max = (byte)this.player_num_get();
                                                    scr_hensu[286] = this.get_quest_num(0, 0);
                                                    scr_hensu[581] = this.get_quest_num(1, 0);
                                                }
                                            }
                                            else if ((talveliaCanvas.joyTrg & 512) != 0)
                                            {
                                                this.snd_req_sub(17, 1);
                                                talveliaCanvas.sftKeyChg = 0;
                                                talveliaCanvas.sftKeyChg2 = 3;
                                                talveliaCanvas.cptDrw |= 2097152;
                                                scr_flg[35] = -1;
                                            }
                                            else
                                            {
                                                // Mask 1048608 includes the 1048576 bit raised by
                                                // the touch code above, so a tap counts here like
                                                // the button. A non-zero magTrg also enters this
                                                // branch, but it skips the talk search.
                                                if (talveliaCanvas.movKey == 0 && ((talveliaCanvas.joyTrg & 1048608) != 0 || talveliaCanvas.magTrg != 0))
                                                {
                                                    eventChr = -1;
                                                    scr_flg[35] = -1;
                                                    if ((talveliaCanvas.joyTrg & 1048608) != 0)
                                                    {
                                                        eventChr = talveliaCanvas.talk_chk(talveliaCanvas.gchr_x[0], talveliaCanvas.gchr_y[0], talveliaCanvas.gchr_muki[0], 1);
                                                    }
                                                    talveliaCanvas.mini_map_wait = 0;
                                                    bool flag = false;
                                                    // Type 8 characters are talked to in mode 0. Mode 2
                                                    // also allows them, except character 2. The talk
                                                    // partner is turned to face the player: (muki+2)&3
                                                    // maps 0↔2 and 1↔3. This happens only if flags 192
                                                    // are clear and its image number is 2..28. Flag bit
                                                    // 536870912 mutes the sound.
                                                    if ((scr_flg[37] == 0 && eventChr != -1 && talveliaCanvas.gchr_char_type[eventChr] == 8) || (scr_flg[37] == 2 && eventChr != -1 && talveliaCanvas.gchr_char_type[eventChr] == 8 && eventChr != 2))
                                                    {
                                                        flag = this.Scr_event_go_chk((byte)eventChr);
                                                        if (flag && (gchr_flg[eventChr] & 192) == 0 && talveliaCanvas.gchr_image_num[eventChr] >= 2 && talveliaCanvas.gchr_image_num[eventChr] <= 28)
                                                        {
                                                            talveliaCanvas.gchr_muki[eventChr] = (byte)((int)(talveliaCanvas.gchr_muki[0] + 2) & 3);
                                                        }
                                                        if ((gchr_flg[eventChr] & 536870912) == 0)
                                                        {
                                                            this.snd_req_sub(17, 1);
                                                        }
                                                        talveliaCanvas.keep_scr_name = string.Empty;
                                                        scr_hensu[247] = 0;
                                                    }
                                                    else if (scr_hensu[260] == 0)
                                                    {
                                                        if (scr_flg[37] == 0)
                                                        {
                                                            eventChr = talveliaCanvas.talk_chk(talveliaCanvas.gchr_x[0], talveliaCanvas.gchr_y[0], talveliaCanvas.gchr_muki[0], 3);
                                                            // Result 1 with scr_flg[58] set sends request 26 and
                                                            // starts the air_ship rising from offset 0. Result 2
                                                            // with scr_flg[65] set sends request 37.
                                                            if (eventChr == 1 && scr_flg[58] != 0)
                                                            {
                                                                scr_hensu[3] = 26;
                                                                scr_hensu[0] = 1;
                                                                talveliaCanvas.air_ship_ofy = 0;
                                                                talveliaCanvas.air_ship_addy = 4;
                                                                this.snd_req_sub(17, 1);
                                                            }
                                                            else if (eventChr == 2 && scr_flg[65] != 0)
                                                            {
                                                                scr_hensu[3] = 37;
                                                                scr_hensu[0] = 1;
                                                                this.snd_req_sub(17, 1);
                                                            }
                                                        }
                                                        else if (scr_flg[37] == 1)
                                                        {
                                                            talveliaCanvas.air_ship_addy = -4;
                                                            this.snd_req_sub(17, 1);
                                                        }
                                                        else if (scr_flg[37] == 2)
                                                        {
                                                            // Mode 2 lands only on attributes below the map's
                                                            // hit-table limit that are not 999. The spot is
                                                            // stored in character 2's position and in
                                                            // scr_hensu[95]/[96], and request 38 is sent.
                                                            int landAtr = talveliaCanvas.hit_chk2(talveliaCanvas.gchr_x[0], talveliaCanvas.gchr_y[0], 0, 0);
                                                            if (landAtr < (int)((short)this.map_hit_tbl[(int)talveliaCanvas.map_png_tbl[0][0]][0]) && landAtr != 999)
                                                            {
                                                                scr_hensu[3] = 38;
                                                                scr_hensu[0] = 1;
                                                                talveliaCanvas.gchr_x[2] = (short)(scr_hensu[95] = (short)talveliaCanvas.gchr_x[0]);
                                                                talveliaCanvas.gchr_y[2] = (short)(scr_hensu[96] = (short)talveliaCanvas.gchr_y[0]);
                                                                this.snd_req_sub(17, 1);
                                                            }
                                                        }
                                                    }
                                                }
                                                else if ((gchr_flg[0] & 3072) == 0)
                                                {
                                                    talveliaCanvas.genFlg = 1;
                                                    if (talveliaCanvas.q_save_flg)
                                                    {
                                                        this.q_save((int)talveliaCanvas.gchr_x[0], (int)talveliaCanvas.gchr_y[0], (int)talveliaCanvas.gchr_muki[0]);
                                                        talveliaCanvas.q_save_flg = false;
                                                    }
                                                }
                                            }
                                        }
                                        // Takes a one-tile step when genFlg is still set.
                                        // moveSpeed starts at 5, or 4 when scr_hensu[260] is 0.
                                        // Options and flags below may replace it.
                                        if (talveliaCanvas.genFlg == 1)
                                        {
                                            talveliaCanvas.gchr_think_cnt[0] = 0;
                                            int moveDir = -1;
                                            moveSpeed = 5;
                                            if (scr_hensu[260] == 0)
                                            {
                                                moveSpeed = 4;
                                            }
                                            // During a forced warp walk the player keeps going in
                                            // the facing direction and input is ignored.
                                            if (talveliaCanvas.worpWalk != 0)
                                            {
                                                moveDir = (int)talveliaCanvas.gchr_muki[0];
                                            }
                                            else if (holdWalk == 0 && talveliaCanvas.movKey == 0)
                                            {
                                                // newKeys holds direction bits pressed this frame
                                                // that were not held last frame. Mask 983380 covers
                                                // the four path-finding bits and four more key bits.
                                                int newKeys = (talveliaCanvas.joy ^ talveliaCanvas.mov_joy_old) & talveliaCanvas.joy & 983380;
                                                // If the held set of direction keys is unchanged and
                                                // non-empty, the previous direction is kept. So with
                                                // two keys held, the player stays on the one chosen
                                                // first. For example, hold a key in 65552, then add
                                                // one in 262208. That frame picks direction 0 from
                                                // newKeys, and later frames keep 0 through mov_vec.
                                                if ((newKeys & 983380) == 0 && (talveliaCanvas.joy & 983380) != 0 && (talveliaCanvas.mov_joy_old & 983380) == (talveliaCanvas.joy & 983380))
                                                {
                                                    moveDir = (int)talveliaCanvas.mov_vec;
                                                }
                                                else
                                                {
                                                    // A newly pressed key wins, with priority 2, 0, 1,
                                                    // 3. If nothing new applies, the held keys are
                                                    // checked in the same order.
                                                    if ((newKeys & 65552) != 0)
                                                    {
                                                        moveDir = 2;
                                                    }
                                                    else if ((newKeys & 262208) != 0)
                                                    {
                                                        moveDir = 0;
                                                    }
                                                    else if ((newKeys & 131076) != 0)
                                                    {
                                                        moveDir = 1;
                                                    }
                                                    else if ((newKeys & 524544) != 0)
                                                    {
                                                        moveDir = 3;
                                                    }
                                                }
                                                if (moveDir == -1)
                                                {
                                                    if ((talveliaCanvas.joy & 65552) != 0)
                                                    {
                                                        moveDir = 2;
                                                    }
                                                    else if ((talveliaCanvas.joy & 262208) != 0)
                                                    {
                                                        moveDir = 0;
                                                    }
                                                    else if ((talveliaCanvas.joy & 131076) != 0)
                                                    {
                                                        moveDir = 1;
                                                    }
                                                    else if ((talveliaCanvas.joy & 524544) != 0)
                                                    {
                                                        moveDir = 3;
                                                    }
                                                }
                                                talveliaCanvas.mov_joy_old = talveliaCanvas.joy;
                                                talveliaCanvas.mov_vec = (int)((short)moveDir);
                                            }
                                            // A chosen direction locks walking (movKey 1) when
                                            // scr_flg[16] is set. With no direction but movKey 1,
                                            // the player keeps walking the way they face. This
                                            // path sets flag bits 192 and doubles the speed.
                                            if (moveDir >= 0)
                                            {
                                                if (scr_flg[16] != 0)
                                                {
                                                    talveliaCanvas.movKey = 1;
                                                }
                                            }
                                            else if (talveliaCanvas.movKey == 1 || holdWalk != 0)
                                            {
                                                gchr_flg[0] |= 192;
                                                moveDir = (int)talveliaCanvas.gchr_muki[0];
                                                moveSpeed *= 2;
                                            }
                                            if (moveDir >= 0)
                                            {
                                                scr_flg[35] = (sbyte)moveDir;
                                                this.debComIdx = 0;
                                                int moveDist = 20;
                                                // Speed is replaced in a fixed order. The
                                                // sys_save[11] option values override the base, then
                                                // scr_flg[17] halves it, and mode 1 of scr_flg[37]
                                                // overrides everything. Example: base 4 with
                                                // sys_save[11] 0 and scr_flg[17] set gives 4/2 = 2.
                                                // The same start with sys_save[11] 1 gives 10/2 = 5.
                                                if (talveliaCanvas.sys_save[11] == 2 && this.get_opt_idx_cnt(2) == 3)
                                                {
                                                    moveSpeed = 20;
                                                }
                                                else if (talveliaCanvas.sys_save[11] != 0)
                                                {
                                                    moveSpeed = 10;
                                                }
                                                talveliaCanvas.mini_map_wait = 8;
                                                if (scr_flg[17] != 0)
                                                {
                                                    moveSpeed /= 2;
                                                }
                                                // Marks a step as started and saves the tile it
                                                // began from.
                                                talveliaCanvas.player_walk_end_flg = 1;
                                                talveliaCanvas.ply_old_x = (short)talveliaCanvas.gchr_x[0];
                                                talveliaCanvas.ply_old_y = (short)talveliaCanvas.gchr_y[0];
                                                if (scr_flg[37] == 1)
                                                {
                                                    moveSpeed = 10;
                                                    if (talveliaCanvas.sys_save[11] != 0)
                                                    {
                                                        moveSpeed = 20;
                                                    }
                                                    moveDist = 20;
                                                }
                                                // If gchr_move leaves the object position unchanged,
                                                // the step was blocked. The ladder facing is then
                                                // rechecked and the step direction in scr_flg[35] is
                                                // cleared to -1.
                                                int oldObjX = (int)talveliaCanvas.gchr_object_x[0];
                                                int oldObjY = (int)talveliaCanvas.gchr_object_y[0];
                                                this.gchr_move(0, (sbyte)moveDir, (short)moveDist, 0, moveSpeed, 1);
                                                if (oldObjX == (int)talveliaCanvas.gchr_object_x[0] && oldObjY == (int)talveliaCanvas.gchr_object_y[0])
                                                {
                                                    this.chk_ladder_muki_set();
                                                }
                                                // Holds the facing as it is after gchr_move and any
                                                // ladder adjustment.
                                                scr_hensu[92] = (short)talveliaCanvas.gchr_muki[0];
                                                if (oldObjX == (int)talveliaCanvas.gchr_object_x[0] && oldObjY == (int)talveliaCanvas.gchr_object_y[0])
                                                {
                                                    scr_flg[35] = -1;
                                                }
                                                this.fairy_move_chk(moveSpeed, moveDist);
                                            }
                                        }
                                    }
                                }
                            }
                            // Cleared after each idle frame, so a magic trigger lasts only one
                            // frame.
                            talveliaCanvas.magTrg = 0;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Tells whether a character may act. A character with flag 16384 and exactly 0 HP never may.
    /// Otherwise flag 8192 allows it even while the script lock is on, and without that flag it
    /// needs the lock to be off.
    /// </summary>
    private static bool tnk_act_chk(int num)
    {
        bool result = false;
        if ((gchr_flg[num] & 16384) != 0 && (int)gchr_hp[num] == 0)
        {
            return result;
        }
        if ((gchr_flg[num] & 8192) != 0 || !Scr_lock_chk())
        {
            result = true;
        }
        return result;
    }
    /// <summary>
    /// Draws the field only while characters exist. If mnuFlg bit 1048576 is set, the scroll layer
    /// is not drawn and cptDrw bit 1048576 is set instead.
    /// </summary>
    public void paint_scr()
    {
        if (talveliaCanvas.eveChrCnt != 0)
        {
            if ((talveliaCanvas.mnuFlg & 1048576) == 0)
            {
                this.v2_ctrl_draw();
            }
            else if ((talveliaCanvas.cptDrw & 1048576) == 0)
            {
                talveliaCanvas.cptDrw |= 1048576;
            }
            // When msg_game_ctrl returns non-zero, effects are run and layers 0 and 3 are drawn up
            // to 500. The 3D queue is then flushed and draw_counter is reset. Otherwise only
            // cock_disp runs.
            if (this.msg_game_ctrl() != 0)
            {
                this.cock_disp();
                this.efe_control();
                talveliaCanvas.draw_3d_flg = false;
                this.draw_req_effect(0, 500);
                this.draw_req_effect(3, 500);
                talveliaCanvas.i3d_flush();
                talveliaCanvas.draw_counter = 0;
            }
            else
            {
                this.cock_disp();
            }
        }
    }
    /// <summary>
    /// Draws live, on-screen characters. Sprites one tile wide are sorted by y so that lower ones
    /// are drawn later, over higher ones. All others are drawn at once in descending index order.
    /// For the player with scr_flg[72] set, up to three fairies join the sort.
    /// </summary>
    private void char_disp()
    {
        // Sort buffer of 113 entries. Values 9999..10001 stand for fairies 0..2. Any other value
        // is a character index, so character indices must stay below 9999.
        short[] drawIdx = new short[113];
        int count = 0;
        int idx = (int)(talveliaCanvas.eveChrCnt - 1);
        while (idx >= 0)
        {
            if (talveliaCanvas.gchr_chk_life(idx) && chk_scr_area(idx, (int)talveliaCanvas.gchr_x[idx], (int)talveliaCanvas.gchr_y[idx], 0))
            {
                // gchr_atr_size_x/20 == 1 holds for widths 20 to 39. Types 2 and 12 are never
                // sorted.
                if ((int)gchr_atr_size_x[idx] / 20 == 1 && (int)talveliaCanvas.gchr_char_type[idx] != 2 && (int)talveliaCanvas.gchr_char_type[idx] != 12)
                {
                    if (idx == 0 && scr_flg[72] != 0)
                    {
                        // A fairy is added only if its scr_hensu[263+i] entry is non-negative. It
                        // is placed just before the player.
                        for (int i = 2; i >= 0; i--)
                        {
                            if (scr_hensu[263 + i] >= 0)
                            {
                                drawIdx[count++] = (short)(9999 + i);
                            }
                        }
                    }
                    drawIdx[count++] = (short)idx;
                }
                else
                {
                    this.gchr_disp(idx);
                }
            }
            idx--;
        }
        // Bubble sort by ascending y, swapping only when strictly smaller, so entries with equal y
        // keep their order. Example: y values 60, 20, 40 end as 20, 40, 60.
        int pass = 0;
        while (pass < count - 1)
        {
            int j = count - 1;
            while (j > pass)
            {
                int curY;
                if (drawIdx[j] >= 9999)
                {
                    curY = (int)this.fairy_y[drawIdx[j] - 9999];
                }
                else
                {
                    curY = (int)talveliaCanvas.gchr_y[(int)drawIdx[j]];
                }
                int prevY;
                if (drawIdx[j - 1] >= 9999)
                {
                    prevY = (int)this.fairy_y[drawIdx[j - 1] - 9999];
                }
                else
                {
                    prevY = (int)talveliaCanvas.gchr_y[(int)drawIdx[j - 1]];
                }
                if (curY < prevY)
                {
                    int tmp = (int)drawIdx[j];
                    drawIdx[j] = drawIdx[j - 1];
                    drawIdx[j - 1] = (short)tmp;
                }
                j--;
            }
            pass++;
        }
        for (int k = 0; k < count; k++)
        {
            if (drawIdx[k] >= 9999)
            {
                this.fairy_draw(drawIdx[k] - 9999);
            }
            else
            {
                this.gchr_disp(drawIdx[k]);
            }
        }
        // In debug mode with debAtrFlg bit 2, every active warp area is filled as a rectangle
        // relative to the scroll position.
        if (IApplication.DebugMode() && (talveliaCanvas.debAtrFlg & 2) != 0)
        {
            talveliaCanvas.setColor(16777215);
            talveliaCanvas.reset_clip();
            for (int l = 0; l < talveliaCanvas.worp_chr_cnt; l++)
            {
                if (talveliaCanvas.worp_flg[l] != 0)
                {
                    int rectX = (int)talveliaCanvas.worp_x[l] - scr_x;
                    int rectY = (int)talveliaCanvas.worp_y[l] - scr_y;
                    talveliaCanvas.fillRectHalf_Map(rectX, rectY, 0, (int)talveliaCanvas.worp_atr_size_x[l], (int)talveliaCanvas.worp_atr_size_y[l], 16777215);
                }
            }
            talveliaCanvas.i3d_flush();
        }
    }
    /// <summary>
    /// Moves the player to a tile at once and resets the view. When scr_hensu[230] is 0, a quick
    /// save is also requested; player_main runs it on a later idle frame. While efe_wait_pha is 1,
    /// the target is only stored in efe_wait_worp_*, and the move waits for that effect phase.
    /// </summary>
    private void chara_worp(short chipx, short chipy, byte muki)
    {
        if (scr_hensu[230] == 0)
        {
            talveliaCanvas.q_save_flg = true;
        }
        if (this.efe_wait_pha == 1)
        {
            this.efe_wait_worp_x = (short)chipx;
            this.efe_wait_worp_y = (short)chipy;
            this.efe_wait_worp_muki = (byte)muki;
        }
        else
        {
            // The player position, object position and scroll origin are all set to the target so
            // the camera jumps with it. The walk-end flag is cleared so the arrival is not treated
            // as a finished step. Clearing scr_flg[13] turns off the fallback area in
            // chk_scr_area.
            talveliaCanvas.fukidasi_ctrl(-1);
            talveliaCanvas.gchr_object_x[0] = (talveliaCanvas.gchr_x[0] = chipx);
            talveliaCanvas.gchr_object_y[0] = (talveliaCanvas.gchr_y[0] = chipy);
            scr_x = (int)talveliaCanvas.gchr_x[0];
            scr_y = (int)talveliaCanvas.gchr_y[0];
            talveliaCanvas.gchr_muki[0] = (talveliaCanvas.gchr_move_muki[0] = muki);
            this.char_view_change(0);
            talveliaCanvas.player_walk_end_flg = 0;
            talveliaCanvas.map_rewrite_flg = 1;
            scr_flg[13] = 0;
            this.fairy_init();
        }
    }
    /// <summary>
    /// Fills makParDat with character 0's make position and facing, and sets makParCnt to 3 to
    /// match.
    /// </summary>
    private static void worp_pos_para_set()
    {
        talveliaCanvas.makParCnt = 3;
        talveliaCanvas.makParDat[0] = (int)talveliaCanvas.gchr_make_x[0];
        talveliaCanvas.makParDat[1] = (int)talveliaCanvas.gchr_make_y[0];
        talveliaCanvas.makParDat[2] = (int)talveliaCanvas.gchr_make_muki[0];
    }
    /// <summary>
    /// Tells whether a character's box at (x, y) overlaps a visible area with a 20-unit margin plus
    /// ofs. A size of 0 or less becomes 20x20. Each scroll view 0..scr_hensu[492] is tested, ends
    /// included. Example: view x 100, width 280, size 20 and ofs 0 accept x from 61 to 399.
    /// </summary>
    private static bool chk_scr_area(int num, int x, int y, int ofs)
    {
        int sizeX = (int)talveliaCanvas.gchr_atr_size_x[num];
        int sizeY = (int)talveliaCanvas.gchr_atr_size_y[num];
        if (sizeX <= 0)
        {
            sizeX = sizeY = 20;
        }
        for (int i = 0; i <= talveliaCanvas.scr_hensu[492]; i++)
        {
            if (x + sizeX > (int)talveliaCanvas.v2_scr_x[i] - ofs - 20 && x < (int)talveliaCanvas.v2_scr_x[i] + ofs + (int)talveliaCanvas.v2_scr_put_dot_size_x[i] + 20 && y + sizeY > (int)talveliaCanvas.v2_scr_y[i] - ofs - 20 && y < (int)talveliaCanvas.v2_scr_y[i] + ofs + (int)talveliaCanvas.v2_scr_put_dot_size_y[i] + 20)
            {
                return true;
            }
        }
        // If no view matches, the main scroll window is tested, but only while scr_flg[13] is set.
        // Its left and top edges come from scr_x and scr_y, and its right edge from view_x.
        return talveliaCanvas.scr_flg[13] != 0 && x + sizeX > talveliaCanvas.scr_x - ofs - 20 && x < talveliaCanvas.view_x + ofs + talveliaCanvas.scr_put_dot_size_x + 20 && y + sizeY > talveliaCanvas.scr_y - ofs - 20 && y < talveliaCanvas.scr_y + ofs + talveliaCanvas.scr_put_dot_size_y + 20;
    }
}

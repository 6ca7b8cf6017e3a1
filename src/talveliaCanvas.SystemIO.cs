/*
 * Runs the game's message-driven sub-modes, turns raw key state into debounced, auto-repeating
 * input, drives two audio sources for music and effects, does integer math (random numbers,
 * fixed-point multiply, distance and angle), and reads and writes save slots and packed resource
 * files. Most state is shared static fields: key_proc fills joy/joyTrg/joyCnt, which sel_ctrl and
 * snd_on_off_chk read afterwards in the same frame. Music changes go through bgm_req, which stops
 * the track and queues req_bgm_no, and req_bgm_ctrl later starts it, with bgm_pause and
 * bgm_pause_ctrl deferring both while paused. Save, map and resource loaders share the scratch
 * buffer any_buff, so each load overwrites what the previous one left there.
 */
using UnityEngine;
using KeyPad;
using System.Threading;
using System.Reflection;
using System.IO;

public partial class talveliaCanvas : MonoBehaviour
{

    /// <summary>
    /// Two-phase handler keyed by scr_hensu[246]: phase 2 sets up the sub-mode in scr_hensu[247],
    /// then switches to phase 3 and runs that mode's first update in the same call. Any other phase
    /// does nothing. The return value is 1 on every path.
    /// </summary>
    public int msg_game_ctrl()
    {
        int ret = 1;

        // Only phases 2 and 3 have cases, so a caller must set scr_hensu[246] to 2 to start a
        // sub-mode.
        switch (scr_hensu[246])
        {

        case 2:
            switch (scr_hensu[247])
            {

            // Sub-modes 0 and 2 start effect 5 and play sound 12 on track 1, with the map marked
            // for redraw.
            case 0:
            case 2:	
                    map_rewrite_flg = 1;
    				efe_set(5, 6, 0, 0, 0);
    				cptDrw &= ~8;
    				snd_req_sub(12, 1);
                break;
                
            case 1:
    				shop_menu_make(scr_hensu[484], 0);
                break;
                
            // Clears every item-list cursor before item_list_make rebuilds the list, so no index
            // from an earlier list stays in range of a shorter one.
            case 3:
                have_item_list_max = 0;
    				selGrp = 0;				
    				selSys = 0;			
    				selAsk = 0;				
    				itemIdx = 0;				
    				itemIdxSta = 0;			
    				selCurPos = -1;			
    				item_chg_sel = -1;			
    				item_list_make(0);
    				sftKeyChg = 4;
                break;
                
            // Sub-modes 4, 6 and 9 share the name-entry setup; they differ only in where the
            // starting name comes from.
            case 4:
            case 6:
            case 9:
                name_input_mode = 0;
    				name_input_csr_x = 0;
    				name_input_csr_y = 0;
    				name_input_end = 0;
    	
    				sftKeyChg = 4;
    				sftKeyChg2 = 0;
    				input_chr_no = (short)(scr_hensu[484]);
    				// Mode 9 starts from a blank name of five 0xff entries at index 0; modes 6 and
    				// 4 load an existing name with name_data_get.
    				if (scr_hensu[247] == 9) {
    					name_input_idx = 0;
    					for (int i=0; i<5; i++) input_name[i] = 0xff;
    				} else {
    					// Mode 6 takes the character number from scr_hensu[262]; mode 4 keeps
    					// scr_hensu[484] but first clears scr_hensu[720] and runs megami_chk.
    					if (scr_hensu[247] == 6) {
    						input_chr_no = scr_hensu[262];
    					} else {
    						scr_hensu[720] = 0;
    						megami_chk();
    					}
    					name_data_get(input_chr_no);
    				}
    	
    				player_max = (byte)player_num_get();
    	
    				sel_ctrl_init(1, 0, player_max);
    	
    				// With one player, or in modes 4 and 9, there is nothing to choose first, so
    				// input begins with name_input_end already 1 and the name-input key layout.
    				if (player_max == 1 || scr_hensu[247] == 4 || scr_hensu[247] == 9) {
    					name_input_end = 1;
    					sftKeyChg = 22;	//name input
    					sftKeyChg2 = 10;
    				}
                break;
                
            case 5:
    				selGrp = 0;				
    				selSys = 0;			
    				sftKeyChg = 4;
    				sftKeyChg2 = 0;
    				// Caps the 18 values scr_hensu[722] to scr_hensu[739] at 999; for example 1500
    				// is stored as 999 before tougijyou_ctrl runs.
    				for (int i=0; i<18; i++) {
    					if (scr_hensu[722+i] > 999) scr_hensu[722+i] = 999;
    				}
    				sel_ctrl_init(1, selGrp, 3);
                break;
                
            case 7:
                selGrp = 0;			
    				selSys = 0;			
    				sftKeyChg = 4;
    				sftKeyChg2 = 17;
    	
    				player_max = (byte)player_num_get();
    				// One more entry than there are players, so the cursor runs from 0 to
    				// player_max.
    				sel_ctrl_init(0, 0, player_max+1);
    	
    				for (int i=0; i<player_max; i++) scr_cur_idx[i]=0;
                break;
            }

            // Setting phase 3 before jumping makes every later call skip setup and go straight to
            // the per-frame handling.
            scr_hensu[246] = 3;

            goto case 3;
            

        case 3:

            // Per-frame update for the sub-mode chosen in phase 2; an unknown scr_hensu[247] does
            // nothing.
            switch (scr_hensu[247])
            {

            case 0:
            case 2:
    				disp_efe_ctrl();

    				// Bit 0x80 of efe_draw_flg marks the effect as done; the game then moves to
    				// gamPha 32 and clears the soft-key layouts.
    				if ((efe_draw_flg & 0x80) != 0) {
    					gamPha = 32;

    					sftKeyChg = 0;
    					sftKeyChg2 = 0;
    				}
    						
    				cptDrw &= ~8;

                break;

            case 1:
    				sftKeyChg = 3;
    				select_shop_item(scr_hensu[269]);
                break;
            
            case 4:
            case 6:
    				name_input_ctrl(0);
                break;
                
            case 9:
                name_input_ctrl(1);
                break;
                
            case 5:
    				tougijyou_ctrl();
                break;
            
            case 3:
    			    item_chk_ctrl();
                break;
                
            case 7:
                doujyou_chk_ctrl();
                break;
            }
            break;
        }

        return ret;
    }


    /// <summary>
    /// Type 0 is a key press: it makes param the only bit in EvKey and clears Reskey. Type 1 sets
    /// Reskey to that bit. Param 3, for example, gives 8.
    /// </summary>
    public void processEvent(int type, int param)
    {
        if (type == 0)
        {
            EvKey = (1 << param);
            Reskey = 0;
        }
        if (type == 1)
        {
            Reskey = (1 << param);

        }
    }


    /// <summary>
    /// Call once per frame. Results: joy holds the keys down, joyTrg the keys newly pressed since
    /// the previous frame, and joyCnt the keys to act on, which is either new presses or
    /// auto-repeats.
    /// </summary>
    private void key_proc()
    {

        // Busy-waits, yielding the thread, until _intEve is cleared.
        while (_intEve)
        {
            try
            {
                Java.Thread.yield();
            }
            catch (System.Exception e) { }
        }

        key_stat = 1;

        // Merges the polled keypad state with the key from processEvent, so an event counts as
        // held for this one frame.
        joy = (KeyPad.KeyPad.getKeypadState(sys_save[12])) | EvKey;

        // A bit is set in joyTrg only if it is down now and was up last frame, e.g. joyOld 0b01
        // and joy 0b11 give joyTrg 0b10.
        joyTrg = (joy ^ joyOld) & (joy);

        key_stat = 0;

        // While not_flip_cnt is non-zero, all input is dropped and a two-frame wait is armed for
        // afterwards.
        if (not_flip_cnt != 0)
        {
            joy = joyTrg = 0;
            joy_wait = 2;
        }
        else if (joy_wait != 0)
        {
            // During the wait joyOld still tracks the real keys, so a key held through the wait
            // does not count as a new press when it ends.
            joy_wait--;
            if (key_pause_flg != 0)
            {
                if (joy_wait == 0)
                {
                    key_pause_flg = 0;
                }
            }
            joyOld = joy;
            joy = joyTrg = 0;
            Reskey = 0;
        }
        else
        {
            joyOld = joy;
        }

        // In debug mode the repeat counter is reset whenever no key is held.
        if (Java.IApplication.DebugMode() && joy == 0) joyCnt_set_cnt = 0;

        // By default joyCnt holds only new presses; the block below adds repeats.
        joyCnt = joyTrg;

        // Auto-repeat while the same nonzero joy is held. For most keys, with the press frame as
        // 0, joyCnt repeats on frame 2 and then on every frame. If bit 5 or bit 20 is held the
        // count must reach 4, so repeats come on frame 4 and then every third frame.
        if (joy != 0 && (joy == joy_mem))
        {
            joyCnt_cnt++;
            if ((joy & ((1 << 5) | (1 << 20))) != 0)
            {
                if (joyCnt_cnt >= 4)
                {
                    joyCnt_cnt = 1;
                    joyCnt = joy;

                    if (Java.IApplication.DebugMode()) joyCnt_set_cnt++;
                }
            }
            else
            {
                if (joyCnt_cnt >= 2)
                {
                    joyCnt_cnt = 1;
                    joyCnt = joy;

                    if (Java.IApplication.DebugMode()) joyCnt_set_cnt++;
                }
            }
        }
        else
        {
            // Any change of keys restarts the repeat count, but not while input is suppressed, so
            // joy_mem keeps the last real key combination.
            if (not_flip_cnt == 0 && joy_wait == 0)
            {
                joy_mem = joy;
                joyCnt_cnt = 0;
            }
        }

        // Clearing EvKey makes each processEvent press last a single frame.
        EvKey = 0;
    }


    /// <summary>
    /// Draws a progress bar 4 pixels per unit inside a 724-pixel frame; the full screen is cleared
    /// and the wait message drawn only when no dialog is up.
    /// </summary>
    private void draw_gage(int len)
    {
        int y = 278;

        if (dialogFlg == 0)
        {
            setColor(0);
            fillRect(0, 0, SCREEN_WIDTH, SCREEN_HEIGHT);
            setColor(0xffffff);
            drawStringCenter("Wait a minute.", SCREEN_CTR_X, SCREEN_HEIGHT / 2);
        }

        setColor(0xffffff);
        drawRect(SCREEN_OFS_X + 120 - 2, y - 2, 720 + 4, 20);
        setColor(0x0000ff);
        // The cap of 180 keeps the bar within the frame, since 180 × 4 = 720.
        if (len > 180) len = 180;
        fillRect(SCREEN_OFS_X + 120, y, len * 4, 16);
    }


    /// <summary>
    /// Xorshift generator over the four state fields srnd_x to srnd_w: each call shifts the state
    /// down one field and builds a new srnd_w from the old x and w.
    /// </summary>
    private static int srnd()
    {
        long ret;
        long t1;

        t1 = (srnd_x ^ (srnd_x << 11));
        srnd_x = srnd_y;
        srnd_y = srnd_z;
        srnd_z = srnd_w;
        srnd_w ^= (srnd_w >> 19) ^ (t1 ^ (t1 >> 8));
        ret = srnd_w;
        // Masking the sign bit makes every result a non-negative int.
        ret &= 0x7fffffff;

        return (int)ret;
    }

    /// <summary>
    /// Fixed-point multiply that works out to roughly a1w × a2w / 32, truncated to short. For
    /// example, 32 and 32 give 256 × 1 = 256, then 256 / 8 = 32.
    /// </summary>
    private static int mulFX(int a1w, int a2w)
    {
        int ret;

        // Both operands are scaled by 8 before the split below, and the final division by 8 takes
        // out part of that scaling.
        int a1b = a1w << 3;
        int a2b = a2w << 3;
        ret = a1b * (a2b / 256);
        // For negative a2b between -255 and -1, the high term truncates to 0, and ret is then set
        // to -a1b.
        if ((ret == 0) && (a2b < 0)) ret = a1b * -1;
        // Adds a1b times the low byte of a2b divided by 256, done as two divisions by 16 to keep
        // the product small.
        ret += a1b / 16 * (a2b & 0xff) / 16;
        ret /= 8;

        return (short)ret;
    }

    /// <summary>
    /// Angle in whole degrees, 0 to 359, from point 1 toward point 2. The distance is an integer
    /// square root, the sine scaled by 65535 is matched against sin90_tbl, and the point's quadrant
    /// sets the final angle. Equal points return 0.
    /// </summary>
    private static short sub_deg_get(int x1, int y1, int x2, int y2)
    {
        short deg = 0;
        int i;
        long ret;
        int rsin;
        long dis;

        // Squares are taken in long, so large coordinate differences do not overflow int.
        dis = ((long)x1 - x2) * ((long)x1 - x2);
        dis += ((long)y1 - y2) * ((long)y1 - y2);
        if (dis == 0)
        {
            return 0;
        }
        else
        {
            long dis_sq_m1, prev_dis;
            // Integer Newton square root starting from the value itself, stopping as soon as the
            // estimate stops shrinking. For 200 the estimates are 100, 50, 26, 16, 14, 14, giving
            // 14. For 1 the loop is skipped and the result is 1.
            dis_sq_m1 = dis - 1;
            if (dis_sq_m1 > 0)
            {
                do
                {
                    prev_dis = dis;
                    dis = (dis_sq_m1 / dis + dis) / 2;
                } while (prev_dis > dis);
            }
        }

        // Sine of the angle scaled by 65535, with its sign taken from y2 - y1.
        ret = ((long)y2 - y1) * 65535 / dis;

        rsin = (int)ret;
        if (rsin < 0) rsin *= -1;
        // Finds the table interval holding the absolute sine; if none matches, i ends at 90.
        for (i = 0; i < 90; i++)
        {
            if (rsin >= sin90_tbl[i] && rsin <= sin90_tbl[i + 1])
            {
                if ((rsin - sin90_tbl[i]) > (sin90_tbl[i] - rsin)) i++;
                break;
            }
        }

        // Folds the 0–90 value into 0–359 by quadrant: point 2 above and to the right gives i,
        // above and to the left 180 - i, below and to the left 180 + i, otherwise 360 - i.
        if (y1 > y2)
        {
            if (x1 < x2)
            {
                deg = (short)i;
            }
            else
            {
                deg = (short)((90 - i) + 90);
            }
        }
        else
        {
            if (x1 > x2)
            {
                deg = (short)((i) + 180);
            }
            else
            {
                deg = (short)((90 - i) + 270);
            }
        }

        // Only the last quadrant can reach 360, when i is 0, and that wraps to 0.
        if (deg >= 360) deg -= 360;

        return deg;
    }
    /// <summary>
    /// Euclidean distance rounded down by the same Newton square root as sub_deg_get; for example
    /// (0,0) to (10,10) has a squared distance of 200 and gives 14.
    /// </summary>
    private static int sub_dis_get(int x1, int y1, int x2, int y2)
    {
        long dat;
        long dis = ((long)x1 - x2) * ((long)x1 - x2);
        dis += ((long)y1 - y2) * ((long)y1 - y2);
        if (dis == 0)
        {
            return 0;
        }
        else
        {
            long dis_sq_m1, prev_dis;
            dis_sq_m1 = dis - 1;
            if (dis_sq_m1 > 0)
            {
                do
                {
                    prev_dis = dis;
                    dis = (dis_sq_m1 / dis + dis) / 2;
                } while (prev_dis > dis);
            }
        }
        dat = dis;

        return (int)dat;
    }

    private static int sub_dis_get_light(int x1, int y1, int x2, int y2)
    {
        int dat;
        int dis_x = x2 - x1;
        if (dis_x < 0) dis_x *= -1;
        int dis_y = y2 - y1;
        if (dis_y < 0) dis_y *= -1;

        // Half the sum of the absolute differences, with no square root: (0,0) to (3,4) gives (3 +
        // 4) >> 1 = 3, where the exact distance is 5.
        dat = (dis_x + dis_y) >> 1;

        return dat;
    }


    /// <summary>
    /// Sets up a one-dimensional cursor with no row width and loop mode 0.
    /// </summary>
    private static void sel_ctrl_init(int vec, int sel, int max)
    {
        sel_ctrl_sub_init(vec, sel, max, 1, 0);
    }

    /// <summary>
    /// Stores the cursor state that sel_ctrl reads; an initial sel at or past max is reset to 0.
    /// </summary>
    private static void sel_ctrl_sub_init(int vec, int sel, int max, int x_len, int loop_mode)
    {
        if (sel >= max) sel = 0;

        selVec = vec;
        selNum = sel;
        selMax = max;
        selXlen = x_len;
        selLoopMode = loop_mode;
    }
    /// <summary>
    /// Moves selNum by one step according to joyCnt and returns it, so a held key moves the cursor
    /// at the repeat rate from key_proc. It plays sound 16 when the cursor moves, and does nothing
    /// while selMax is 0.
    /// </summary>
    public int sel_ctrl()
    {
        int ret;
        int idx;
        int sel_old;

        sel_old = selNum;

        if (selMax != 0)
        {
            // Mode 2 is a grid selXlen entries wide. Loop mode 0 moves along the flat list and
            // wraps at its ends, so a horizontal move off a row's end carries into the next row.
            if (selVec == 2)
            {
                // A step of selXlen past the end goes to 0, and one below 0 goes to the last
                // entry, not to the same column.
                if (selLoopMode == 0)
                {
                    if ((joyCnt & (16 | 65536)) != 0)
                    {
                        selNum--;
                        if (selNum < 0) selNum = selMax - 1;
                    }
                    else if ((joyCnt & (64 | 262144)) != 0)
                    {
                        selNum++;
                        if (selNum >= selMax) selNum = 0;
                    }
                    else if ((joyCnt & (256 | 524288)) != 0)
                    {
                        selNum += selXlen;
                        if (selNum >= selMax) selNum = 0;
                    }
                    else if ((joyCnt & (4 | 131072)) != 0)
                    {
                        selNum -= selXlen;
                        if (selNum < 0) selNum = selMax - 1;
                    }
                }
                else
                {
                    int xlen;

                    // Entry count rounded up to whole rows. With selMax 7 and selXlen 3, xlen is
                    // 9.
                    xlen = ((selMax + (selXlen - 1)) / selXlen) * selXlen;

                    // Moves left within the row and wraps to that row's end, clamped to the last
                    // existing entry. With 7 entries and width 3, stepping from 6 gives 5, which
                    // is in another row, so 8 is tried and lowered to 6.
                    if ((joyCnt & (16 | 65536)) != 0)
                    {
                        idx = selNum / selXlen;
                        selNum--;
                        if (selNum < 0 || (selNum / selXlen) != idx)
                        {
                            selNum += selXlen;
                            while (selNum >= selMax)
                            {
                                selNum--;
                            }
                        }
                    }
                    else if ((joyCnt & (64 | 262144)) != 0)
                    {
                        // Moves right and wraps to the row's start; in the short last row,
                        // stepping past the end goes back to its first entry, so 6 stays at 6 when
                        // there are 7 entries.
                        idx = selNum / selXlen;
                        selNum++;
                        if ((selNum / selXlen) != idx)
                        {
                            selNum -= selXlen;
                        }
                        else
                        {
                            if (selNum >= selMax) selNum = idx * selXlen;
                        }
                    }
                    else if ((joyCnt & (256 | 524288)) != 0)
                    {
                        // A move of a full row past the end wraps to the same column in the first
                        // row, e.g. 5 + 3 = 8 ≥ 7 gives 8 % 3 = 2.
                        selNum += selXlen;
                        if (selNum >= selMax) selNum %= selXlen;
                    }
                    else if ((joyCnt & (4 | 131072)) != 0)
                    {
                        // A move of a full row back from the first row goes to the same column in
                        // the last row that has it: 1 - 3 + 9 = 7 ≥ 7, so the result is 4.
                        selNum -= selXlen;
                        if (selNum < 0)
                        {
                            selNum += xlen;
                            if (selNum >= selMax) selNum -= selXlen;
                        }
                    }
                }
            }
            else if (selVec == 3)
            {
                // Mode 3 accepts both key pairs for each direction, so either axis steps through
                // the list.
                if ((joyCnt & (4 | 64 | 131072 | 262144)) != 0)
                {
                    selNum--;
                    if (selNum < 0) selNum = selMax - 1;
                }
                else if ((joyCnt & (16 | 256 | 65536 | 524288)) != 0)
                {
                    selNum++;
                    if (selNum >= selMax) selNum = 0;
                }
            }
            else
            {
                // selVec 0 steps with the 4|131072 and 256|524288 pairs; any other value besides 2
                // and 3 uses 16|65536 and 64|262144. Both wrap at the ends.
                if ((joyCnt & ((selVec != 0) ? (16 | 65536) : (4 | 131072))) != 0)
                {
                    selNum--;
                    if (selNum < 0) selNum = selMax - 1;
                }
                else if ((joyCnt & ((selVec != 0) ? (64 | 262144) : (256 | 524288))) != 0)
                {
                    selNum++;
                    if (selNum >= selMax) selNum = 0;
                }
            }

            if (sel_old != selNum)
            {
                snd_req_sub(16, 1);
            }
        }

        ret = selNum;
        return ret;
    }

    /// <summary>
    /// Creates two audio sources: index 0 plays music (track 0), and index 1 serves every other
    /// track.
    /// </summary>
    public void snd_init()
    {

        Java.Log.incompletion(MethodBase.GetCurrentMethod().Name);

        for (int i = 0; i < 2; i++)
        {
            _aPre[i] = gameObject.AddComponent<AudioSource>();
        }

        bgm_no = bgm_flg = -1;
        jingle_num = 0;
    }

    /// <summary>
    /// Plays sound no on track tr. tr -1 means track 0 without stopping the old sound first. On
    /// track 0, no -1 queues the current bgm_no again through req_bgm_no. Sounds play only when
    /// sys_save[1] is non-zero and sys_save[7] is 0.
    /// </summary>
    private void snd_req_sub(int no, int tr = 1)
    {
        int pause_flg;

        if (tr == -1) 
        { 
            pause_flg = 1;
            tr = 0; 
        }
        else 
        {
            pause_flg = 0;
        }
        
        // While music is paused or waiting to resume, a music request is kept in pause_bgm_no for
        // bgm_pause_ctrl and any other track request is dropped.
        if (pause_bgm_flg != 0 || pause_bgm_wait > 0)
        {
            if (tr == 0)
            {
                if (no < 0) return;
                pause_bgm_no = no;
            }
            return;
        }

        if (tr == 0)
        {
            if (no == -1) 
            { 
                req_bgm_no = bgm_no; 
                no = -1; 
            }
        }

        // Apart from that replay, a negative number plays nothing.
        if (no < 0) return;

        if (pause_flg == 0)
            snd_stop(tr);
        // sys_save[1] is also used as the volume percentage in snd_play.
        if (sys_save[1] != 0 && sys_save[7] == 0)
        {
            if (tr == 0)
            {
                bgm_flg = 1;
            }
            snd_play(tr, no);
        }
        // bgm_no is recorded even when sound is off, so turning sound back on can replay it.
        if (tr == 0)
        {
            if (no != -1) 
            {
                bgm_no = no;
            }
        }
    }

    /// <summary>
    /// Stops the source for tr &amp; 1, so tracks 1 and 3 share source 1. For track 0 it waits up
    /// to 100 sleep(0) rounds while bgm_flg is 1, then forgets the current music; for track 3 it
    /// waits the same way on jingle_num.
    /// </summary>
    private static void snd_stop(int tr)
    {
        int n = tr & 1;
        try
        {
            if (_aPre[n] == null)
                return;

            _aPre[n].Stop();

            if (tr == 0)
            {
                int i = 0;
                while (bgm_flg == 1)
                {
                    i++;
                    if (i > 100)
                    {
                        break;
                    }

                    sleep(0);
                }

                pause_bgm_no = -1;
                bgm_no = -1;
            }
            else if (tr == 3)
            {
                int i = 0;
                while (jingle_num != 0)
                {
                    i++;
                    if (i > 100)
                    {
                        break;
                    }
                    sleep(0);
                }
                jingle_num = 0;
            }
        }
        catch (System.Exception e) 
        {
            Java.Log.exception(e);
        }

        // Runs after the catch too, so a failed stop still marks no music as playing.
        if (tr == 0)
        {
            bgm_flg = 0;
        }
    }


    /// <summary>
    /// A non-zero mode pauses music, stops it and keeps its number to resume later. Mode 0 unpauses
    /// and sets the number of bgm_pause_ctrl calls to wait before resuming.
    /// </summary>
    private void bgm_pause(int mode, int wait)
    {
        if (mode != 0)
        {
            if (pause_bgm_flg == 0)
            {
                int no = bgm_no;
                // For gamPha below 5 or above 2000 the music is not kept, so nothing restarts
                // after the pause.
                if (gamPha < 5 || gamPha > 2000) no = -1;
                pause_bgm_flg = 1;
                sleep(-1);
                snd_stop(0);
                pause_bgm_no = no;
            }
        }
        else
        {
            if (pause_bgm_flg != 0)
            {
                pause_bgm_flg = 0;
                pause_bgm_wait = wait;
            }
        }
    }


    /// <summary>
    /// Call each frame. Once the resume wait runs out it requests the kept music again and clears
    /// it.
    /// </summary>
    private void bgm_pause_ctrl()
    {
        if (pause_bgm_flg == 0)
        {
            if (pause_bgm_wait > 0) pause_bgm_wait--;
            if (pause_bgm_wait == 0)
            {
                // Clearing bgm_no first makes bgm_req treat the kept number as a change and
                // restart it.
                if (pause_bgm_no != -1)
                {
                    bgm_no = -1;
                    bgm_req(pause_bgm_no);
                }
                pause_bgm_no = -1;
            }
        }
    }


    /// <summary>
    /// Loads clip _ms[no] into the track's source at sys_save[1] percent volume. Looping clips
    /// start with Play, others with PlayOneShot after a stop.
    /// </summary>
    private void snd_play(int tr, int no)
    {
        int n = tr & 1;
        try
        {
            if (_aPre[n] == null)
                return;

            _aPre[n].volume = (sys_save[1] / 100f);
            _aPre[n].clip = _ms[no];

            if (tr == 0)
            {
                // On the music track every clip loops except 9.
                if (tr == 0 && no == 9)
                {
                    _aPre[n].loop = false;
                }
                else
                {
                    _aPre[n].loop = true;
                }
            }


            // Records the jingle so snd_stop(3) can wait on it and clear it.
            if (tr == 3)
            {
                jingle_num = no;
            }

            if (_aPre[n].loop)
            {
                _aPre[n].Play();
            }
            else if (!_aPre[n].loop)
            {
                // Stops the source and pauses 3 ms before starting the one-shot.
                _aPre[n].Stop();
                Thread.Sleep(3);
                _aPre[n].PlayOneShot(_ms[no]);
            }
        }
        catch (System.Exception e)
        {
            Java.Log.exception(e);
        }
    }

    /// <summary>
    /// While paused, only the kept and current numbers are cleared, so nothing resumes later.
    /// </summary>
    private static void bgm_stop()
    {
        if (pause_bgm_flg != 0 || pause_bgm_wait > 0)
        {
            pause_bgm_no = -1;
            bgm_no = -1;
            return;
        }
        snd_stop(0);
        bgm_no = -1;
    }

    /// <summary>
    /// Stops the music and queues no for req_bgm_ctrl only if it differs from the current music or
    /// nothing is playing, so asking again for the playing track changes nothing.
    /// </summary>
    public void bgm_req(int no)
    {
        if (pause_bgm_flg != 0 || pause_bgm_wait > 0)
        {
            if (no < 0) return;
            pause_bgm_no = no;
            return;
        }

        if (no != bgm_no || bgm_flg == 0)
        {
            snd_stop(0);
            req_bgm_no = no;
        }
    }
    /// <summary>
    /// Starts music queued by bgm_req. It passes tr -1 because bgm_req has already stopped the old
    /// music.
    /// </summary>
    public void req_bgm_ctrl()
    {
        if (req_bgm_no != -1)
        {
            snd_req_sub(req_bgm_no, -1);
            req_bgm_no = -1;
        }
    }


    public void snd_get(int num)
    {
        Java.Log.incompletion(MethodBase.GetCurrentMethod().Name);

        // Numbers below 100 get two digits, e.g. 5 gives "Sound/sf_05" and 12 gives "Sound/sf_12";
        // 123 gives "sf_123".
        string filepath = "Sound/sf_" + num / 10 + num % 10;

        _ms[num] = Resources.Load(filepath, typeof(AudioClip)) as AudioClip;
    }

    /// <summary>
    /// On a new press of bit 2048 it toggles sound; on bit 1024 it toggles sys_save[4] outside
    /// battle or sys_save[9] in battle. Either change writes the first 35 entries of sys_save to
    /// slot 1.
    /// </summary>
    public void snd_on_off_chk()
    {
        if ((joyTrg & 2048) != 0)
        {
            if (sys_save[7] == 0)
            {
                sys_save[7] = 1;

                // Turning sound off stops music, effects and jingles.
                snd_stop(0);
                snd_stop(1);
                snd_stop(3);
            }
            else
            {
                sys_save[7] = 0;

                // Turning sound back on queues the remembered bgm_no again through req_bgm_ctrl.
                snd_req_sub(-1, 0);
            }

            data_idx_save(sys_save, 1, 0, 35);
            sleep(-1);
        }
        else if ((joyTrg & 1024) != 0)
        {
            if (!battle_flg)
            {
                if (sys_save[4] != 0)
                {
                    sys_save[4] = 0;
                    vib_time_set(STATUS_KCHECK_NOCHECK);
                }
                else
                {
                    sys_save[4] = 1;
                    vib_time_set(3);
                }
            }
            else
            {
                // Adding 1 and masking with 1 flips sys_save[9] between 0 and 1.
                sys_save[9] += 1;
                sys_save[9] &= 1;
            }

            data_idx_save(sys_save, 1, 0, 35);
            sleep(-1);
        }
    }

    /// <summary>
    /// Acts only when the lock state changes. An unlock is skipped while not_flip_cnt is above 0,
    /// and lock_flg stays true, so the next unlock call tries again.
    /// </summary>
    private static void _lock(bool flg)
    {
        if (flg != lock_flg)
        {
            if (flg)
            {
                off.Lock();
            }
            else
            {
                if (not_flip_cnt > 0)
                {
                    not_flip_cnt--;
                    return;
                }

                // Fills the left/right and top/bottom margins of the buffer in black before it is
                // shown.
                setColor(0);
                if (offWidth > 0)
                {
                    off.fillRect(0, 0, offWidth, height);
                    off.fillRect(width - offWidth, 0, offWidth, height);
                }
                if (offHeight > 0)
                {
                    off.fillRect(0, 0, width, offHeight);
                    off.fillRect(0, height - offHeight, width, offHeight);
                }
                off.unlock(true);
            }
            lock_flg = flg;
        }
    }


    /// <summary>
    /// Sum of the sizes of every slot before id, used as the slot's key in the save file name; with
    /// spdIdSiz {4, 8, …}, id 2 gives 12.
    /// </summary>
    public static int spdPosGet(int id)
    {
        int pos = 0;
        for (int i = 0; i < id; i++)
        {
            pos += spdIdSiz[i];
        }
        return pos;
    }

    /// <summary>
    /// Reads slot 0 with its full size from spdIdSiz; if no data comes back, gamIniFlg is set.
    /// Exceptions are ignored, which leaves gamIniFlg false.
    /// </summary>
    public void initRecordStore()
    {
        gamIniFlg = false;
        gamIniFlg2 = false;

        try
        {
            spdIdWrt[0] = spdIdSiz[0];
            if (data_idx_load_int(ref spdIdWrt, 0) == 0)
            {
                gamIniFlg = true;
            }
        }
        catch (System.Exception e) { }
    }
    /// <summary>
    /// Stores datap[pos] to datap[pos+size-1] as four little-endian bytes each in any_buff at byte
    /// offset pos × 4, then saves that byte range to slot id. For example 0x12345678 becomes 78 56
    /// 34 12.
    /// </summary>
    private static void data_idx_save_int(int[] datap, int id, int pos, int size)
    {
        int i;
        int j;

        // data_idx_save sets the slot length again to the same byte count.
        spdIdWrt[id] = size << 2;
        j = pos << 2;
        for (i = pos; i < pos + size; i++)
        {
            any_buff[j++] = (byte)((datap[i] >> 0) & 0xff);
            any_buff[j++] = (byte)((datap[i] >> 8) & 0xff);
            any_buff[j++] = (byte)((datap[i] >> 16) & 0xff);
            any_buff[j++] = (byte)((datap[i] >> 24) & 0xff);
        }
        // Offsets and length are passed in bytes, so they must match the 4-byte packing above.
        data_idx_save(any_buff, id, pos << 2, size << 2);
    }

    private static void data_idx_save_short(short[] datap, int id, int pos, int size)
    {
        int i;
        int j;

        spdIdWrt[id] = size << 1;
        j = pos << 1;
        for (i = pos; i < pos + size; i++)
        {
            any_buff[j++] = (byte)((datap[i] >> 0) & 0xff);
            any_buff[j++] = (byte)((datap[i] >> 8) & 0xff);
        }
        data_idx_save(any_buff, id, pos << 1, size << 1);
    }

    /// <summary>
    /// Copies the whole signed array to bytes before saving; the bit patterns are unchanged.
    /// </summary>
    private static void data_idx_save(sbyte[] datap, int id, int pos, int size)
    {
        byte[] buff = new byte[datap.Length];
        for (int i = 0; i < buff.Length; i++)
        {
            buff[i] = (byte)datap[i];
        }
        data_idx_save(buff, id, pos, size);
    }

    /// <summary>
    /// spdIdWrt[id] holds the slot's saved length, which data_idx_load later uses as the read size;
    /// a failed write resets it to 0.
    /// </summary>
    private static void data_idx_save(byte[] datap, int id, int pos, int size)
    {
        spdIdWrt[id] = size;
        int ret;

        // spd_save returns 0 after a good write, because the copy loop counts size down to 0, and
        // -1 on failure.
        if ((ret = spd_save(datap, spdPosGet(id), pos, size)) == -1)
        {
            spdIdWrt[id] = 0;
        }
    }

    private static int spd_save(byte[] datap, int spdPos, int pos, int size)
    {
        return spd_num_save(datap, 0, spdPos, pos, size);
    }

    /// <summary>
    /// Writes size bytes from datap[pos] to their own file named by slot number and cumulative
    /// offset. FileMode.Create replaces any earlier file for that slot.
    /// </summary>
    private static int spd_num_save(byte[] datap, int spdNum, int spdPos, int pos, int size)
    {
        string fname;
        fname = getSaveDataPath() + "spd" + spdNum + "_" + spdPos + ".spd";
        byte[] buff = new byte[size];
        int buffPos = 0;
        for (; size > 0; size--)
        {
            buff[buffPos++] = datap[pos++];
        }

        // A failure opening the file is not caught here, so it goes to the caller.
        using (BinaryWriter datastream = new BinaryWriter(File.Open(fname, FileMode.Create)))
        {
            try
            {
                datastream.Write(buff);
            }
            catch (System.Exception e)
            {
                size = -1;
                errNum = 2;
                Java.Log.exception(e);
            }
            finally
            {
                datastream.Close();
            }
        }
        return size;
    }

    /// <summary>
    /// Rebuilds ints from the little-endian bytes loaded into any_buff; the count is the bytes read
    /// divided by 4, so a trailing partial int is ignored.
    /// </summary>
    private static int data_idx_load_int(ref int[] datap, int id)
    {
        // The read size comes from spdIdWrt[id], so it must be set to the expected length before
        // loading.
        int len = data_idx_load(ref any_buff, id) >> 2;
        int pos = 0;
        for (int i = 0; i < len; i++)
        {
            datap[i] = ((any_buff[pos++] & 0xff) << 0)
                            + ((any_buff[pos++] & 0xff) << 8)
                            + ((any_buff[pos++] & 0xff) << 16)
                            + ((any_buff[pos++] & 0xff) << 24);
        }

        return len;
    }

    private static int data_idx_load_short(ref short[] datap, int id)
    {
        int len = data_idx_load(ref any_buff, id) >> 1;
        int i;
        int pos = 0;
        for (i = 0; i < len; i++)
        {
            datap[i] = (short)(((any_buff[pos++] & 0xff) << 0)
                             + ((any_buff[pos++] & 0xff) << 8));
        }

        return len;
    }

    /// <summary>
    /// Copies through a byte buffer of the same length, then copies the whole buffer back.
    /// </summary>
    private static int data_idx_load(ref sbyte[] datap, int id)
    {
        byte[] buff = new byte[datap.Length];
        int i;
        for (i = 0; i < datap.Length; i++)
        {
            buff[i] = (byte)datap[i];
        }
        int len = data_idx_load(ref buff, id);
        for (i = 0; i < buff.Length; i++)
        {
            datap[i] = (sbyte)buff[i];
        }
        return len;
    }

    private static int data_idx_load(ref byte[] datap, int id)
    {
        // Always loads into the start of datap, whatever offset the slot was saved from.
        return spd_load(ref datap, spdPosGet(id), 0, spdIdWrt[id]);
    }

    private static int spd_load(ref byte[] datap, int spdPos, int pos, int size)
    {
        return spd_num_load(ref datap, 0, spdPos, pos, size);
    }

    /// <summary>
    /// Returns the number of bytes copied: 0 if the file is missing, and fewer than size if the
    /// file is shorter.
    /// </summary>
    private static int spd_num_load(ref byte[] datap, int spdNum, int spdPos, int pos, int size)
    {
        string fname;
        fname = getSaveDataPath() + "spd" + spdNum + "_" + spdPos + ".spd";
        int restpos = 0;
        int retsize = 0;

        if (File.Exists(fname))
        {
            BinaryReader datastream = new BinaryReader(File.Open(fname, FileMode.Open));
            try
            {
                byte[] buff = datastream.ReadBytes(size);
                size = buff.Length;
                while (size > 0)
                {
                    datap[pos++] = buff[restpos++];
                    size--;
                    retsize++;
                }
                datastream.Close();
            }
            catch (EndOfStreamException e)
            {
                System.Console.WriteLine(
                    "{0} caught and ignored. Using default values.",
                    e.GetType().Name);
            }
            finally
            {
                datastream.Close();
            }
        }
        return retsize;
    }


    private int res_data_read_num(string resNam, ref byte[] data, int idx, int num1, int num2)
    {
        Java.Log.incompletion(MethodBase.GetCurrentMethod().Name);
        return 0;
    }

    /// <summary>
    /// errNum non-zero skips all reading and returns 0.
    /// </summary>
    private int res_data_read2(string name, ref byte[] data, int idx, int first_no, int second_no, int sub_no = 0)
    {
        int size = 0;

        if (errNum == 0)
        {
            name += "_";

            if (sub_no == 0)
            {
                // Resource names get a three-digit suffix. For example, name "ev", first_no 5 gives
                // "ev_005". A second file second_no is appended after the first only when first_no < second_no.
                size = res_data_read(name + (first_no) / 100 + (first_no) % 100 / 10 + (first_no) % 10, ref data, 0);
                if (first_no < second_no)
                {
                    size += res_data_read(name + (second_no) / 100 + (second_no) % 100 / 10 + (second_no) % 10, ref data, size);
                }
            }
            else
            {
                size = res_data_read(name + (first_no) / 100 + (first_no) % 100 / 10 + (first_no) % 10 + "_" + sub_no, ref data, 0);
            }
        }
        return size;
    }


    /// <summary>
    /// Copies the whole TextAsset at getDataPath() + resNam into data from idx on, and returns the
    /// number of bytes copied; it returns 0 if errNum is already set.
    /// </summary>
    private int res_data_read(string resNam, ref byte[] data, int idx)
    {
        MemoryStream io_stream = null;
        TextAsset rjar = null;
        int retry, i;
        int save_idx = idx;

        if (errNum == 0)
        {
            // Any failure sets errNum to 3, which ends the loop with the bytes read so far, 0
            // after a reset.
            retry = 1;
            while (retry == 1 && errNum == 0)
            {
                retry = 0;
                try
                {
                    // Each try starts again from the original offset, so bytes from a failed
                    // attempt are overwritten.
                    idx = save_idx;

                    var path = getDataPath() + resNam;
                    rjar = Resources.Load(path) as TextAsset;

                    var len = rjar.bytes.Length;

                    io_stream = new MemoryStream(rjar.bytes);

                    while (len > 0)
                    {
                        i = io_stream.Read(data, idx, len);
                        idx += i;
                        len -= i;
                    }
                    io_stream.Close();
                    io_stream = null;
                    continue;
                }
                catch (System.Exception e)
                {
                    Java.Log.exception(e);
                    try
                    {
                        if (io_stream != null) io_stream.Close();
                    }
                    catch (System.Exception e2)
                    {
                        Java.Log.debug(e2.Message);
                    }
                    io_stream = null;
                    retry = 1;
                    errNum = 3;
                    continue;
                }
            }
        }

        // On success idx has moved by the asset's length, so this is the byte count.
        return idx - save_idx;
    }

    /// <summary>
    /// Reads one record of a packed file: it starts with a table of 4-byte offsets, record idx runs
    /// from entry idx to entry idx+1, and the record lands in data at sidx. It returns the record
    /// size, or -1 on error, tries up to five times, then sets errNum to 4.
    /// </summary>
    public int dataset_read(string resNam, int idx, ref byte[] data, int sidx)
    {
        MemoryStream io_stream = null;
        TextAsset textassets = null;
        int size = -1;
        int retry = 1;
        int retry_cnt = 0;
        int rec_ofs, rec_end, max;
        byte[] buff = new byte[8];

        if (errNum != 0) return -1;

        rec_ofs = rec_end = 0;

        while (retry == 1 && retry_cnt < 5)
        {
            try
            {
                retry = 0;
                string path = getDataPath() + resNam;
                Java.Log.debug("dataset_read " + path);
                textassets = Resources.Load(path) as TextAsset;
                io_stream = new MemoryStream(textassets.bytes);

                // Reads past the idx table entries before the two needed ones, using data at sidx
                // as scratch space that the record then overwrites.
                if (idx != 0)
                {
                    io_stream.Read(data, sidx, idx << 2);
                }

                io_stream.Read(buff, 0, 8);
                rec_ofs = bdat_get(buff, 0, 4);
                rec_end = bdat_get(buff, 4, 4);
                // For idx 3 the entries sit at bytes 12 to 19, so the stream is at 20; a record
                // offset of 100 gives a forward seek of 80.
                size = rec_end - rec_ofs;
                // rec_ofs becomes the distance from the current stream position, which is just past
                // the two offsets read, to the start of the record.
                rec_ofs -= (idx << 2) + 8;
                if (rec_ofs != 0)
                {
                    io_stream.Seek(rec_ofs, SeekOrigin.Current);
                }

                io_stream.Read(data, sidx, size);
            }
            catch (System.Exception e)
            {
                retry = 1;
                retry_cnt++;
                size = -1;
                Java.Log.exception(e);
            }
            finally
            {
                if (io_stream != null)
                {
                    try
                    {
                        io_stream.Close();
                        io_stream = null;
                    }
                    catch (System.Exception e)
                    {
                        Java.Log.exception(e);
                    }
                }
            }
        }
        if (retry_cnt >= 5) errNum = 4;
        return size;
    }

    /// <summary>
    /// Uses the low byte of map_dat_tbl[map_no] as a base and adds pla_no.
    /// </summary>
    private int map_idx_get(int map_no, int pla_no)
    {
        int num;

        num = map_dat_tbl[map_no];
        num &= 0xff;
        num += pla_no;

        return num;
    }
    /// <summary>
    /// Loads the scroll-stop rectangles for a map: a count byte, then four two-byte values per
    /// rectangle. An empty or failed read leaves 0 rectangles.
    /// </summary>
    private void map_stop_get(int map_no, int pla_no)
    {
        int size;
        int i, buf_pos;

        size = dataset_read("map_st.bin", map_pak_dat_tbl[map_idx_get(map_no, pla_no)], ref any_buff, 0);
        scr_stop_cnt = 0;
        if (size > 0)
        {
            scr_stop_cnt = any_buff[0];
            if (scr_stop_cnt <= 50)
            {
                buf_pos = 1;
                for (i = 0; i < scr_stop_cnt; i++)
                {
                    for (var j = 0; j < 4; j++)
                    {
                        scr_stop[i][j] = (short)bdat_get(any_buff, buf_pos, 2);
                        buf_pos += 2;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Sets the scroll bounds to the first rectangle that holds (x, y), counting the left and top
    /// edges as inside and the right and bottom edges as outside. With no match the bounds are the
    /// whole map, map_size × map_cel_size in each axis.
    /// </summary>
    private void map_stop_set(short x, short y)
    {
        int i;

        for (i = 0; i < scr_stop_cnt; i++)
        {
            if (x >= scr_stop[i][0] && x < scr_stop[i][2] && y >= scr_stop[i][1] && y < scr_stop[i][3])
            {
                scr_min_x = scr_stop[i][0];
                scr_min_y = scr_stop[i][1];
                scr_max_x = scr_stop[i][2];
                scr_max_y = scr_stop[i][3];
                break;
            }
        }
        if (i >= scr_stop_cnt)
        {
            scr_min_x = scr_min_y = 0;
            scr_max_x = map_size_x * map_cel_size;
            scr_max_y = map_size_y * map_cel_size;
        }
    }
    /// <summary>
    /// Loads the map's warp entries: a count byte, then 10 bytes per entry. Entries are filled only
    /// when the count is at most 100.
    /// </summary>
    private void map_worp_get(int map_no, int pla_no)
    {
        int size;
        int i, j, buf_pos;

        size = dataset_read("map_wp.bin", map_pak_dat_tbl[map_idx_get(map_no, pla_no)], ref any_buff, 0);
        map_worp_make_flg = 0;
        map_worp_cnt = 0;
        if (size > 0)
        {
            map_worp_cnt = any_buff[0];
            if (map_worp_cnt <= 100)
            {
                buf_pos = 1;
                for (i = 0; i < map_worp_cnt; i++)
                {
                    for (j = 0; j < 10; j++)
                    {
                        map_worp[i][j] = any_buff[buf_pos];
                        // Bytes 3 and 8 of each entry are stored halved, e.g. 20 becomes 10.
                        if (j == 3 || j == 8)
                        {
                            map_worp[i][j] = (byte)(map_worp[i][j] >> 1);
                        }
                        buf_pos++;
                    }
                }
            }
        }
    }
}

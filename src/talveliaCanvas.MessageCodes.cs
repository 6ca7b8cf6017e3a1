/*
 * Interprets a game message string: plain characters are collected and drawn with the font, while
 * %-prefixed codes change colour, background and position or perform game actions such as flag and
 * variable updates, portrait and effect requests, conditional and plain jumps, warps, party
 * commands and scripted character movement. The put_cnt argument picks the mode: 65534 runs the
 * actions without drawing, 65535 draws everything and runs them, and smaller values draw only the
 * first put_cnt plain characters and skip every action guarded by put_cnt >= 65534. Many actions
 * are guarded by flags or per-occurrence bit masks (mes_flg_bit, item_set_flg, msg_jmp_flg and
 * others) that this method sets and never clears, so passing over the same text again does not
 * repeat them. Parameters are read through str_num_get and msg_cmd_get, which share the
 * str_num_idx cursor and the str_end_cod terminator with this method; after each code the read
 * index help is resynchronised from that cursor.
 */
using System;
using Java;
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour
{
    /// <summary>
    /// Scans menustr from index start, drawing at (x, y) and running codes, for at most len loop
    /// iterations; each plain character, newline or whole % code counts as one iteration. put_flg
    /// packs a colour, an EventChk value and a draw-immediately bit. The return value is 1 if an E,
    /// e or T code was met, otherwise -1 if the scan reached the end of the string, otherwise 0
    /// because len ran out or the put_cnt limit stopped it.
    /// </summary>
    public int code_drawString(string menustr, int start, int len, int x, int y, int put_flg, int put_cnt)
    {
        int loop_cnt;
        int i;
        int cnt;
        int MesCnt;
        int type;
        char c;
        char code_chr;
        int local1;
        int local2;
        int local3;
        int local4;
        int local5;
        int help;
        int ret;
        int EventChk;
        int base_x;
        int bg_type;
        int keta_len;
        int str_len;
        int put_ofs_y = 0;
        string msg;
        string tmpstr;
        int num_len;
        int col_type;
        // Scratch builder for string joins; every use ends with Length = 0 so no text carries into
        // the next append.
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        char chr;
        int i1;
        int move_idx;
        int i3;
        int posi_col;
        int i6;
        int i7;
        int i8;
        int jmp_muki;
        int[] num1;
        int cmd_cnt;
        int aft_eve_flg;
        int pc_step_flg;
        bool loop_flg;
        bool flg;
        char[] menu_chars;

        // A len of 0 means a cap of 512 loop iterations, which is more than enough for most single
        // messages since a whole code costs only one iteration.
        if (len == 0)
        {
            len = 512;
        }
        // Stays 0 unless an E, e or T code is met; a nonzero value here wins over the -1 and 0
        // results at the end.
        num_len = 0;
        // Left margin that each '\n' returns to; the shifts applied to x by centring and icon
        // codes never touch it.
        base_x = x;
        MesCnt = 0;
        bg_type = 0;
        // put_flg is split into three fields. Example: 0x8305 gives col_type 5 from the low byte,
        // EventChk 3 from bits 8 to 11, and put_flg 0x8000, since only bit 15 is kept. Later codes
        // overwrite put_flg with 0 or 32768.
        col_type = put_flg & 255;
        EventChk = (put_flg & 3840) >> 8;
        put_flg &= 32768;
        msg = string.Empty;
        tmpstr = string.Empty;
        keta_len = 0;
        // With bit 15 set and a nonzero colour, x moves left by half the pixel width of the whole
        // raw string, code characters included, so the text is centred on the given x. Example: a
        // measured width of 200 moves x left by 100.
        if ((put_flg > 0) && (col_type > 0))
        {
            x -= (font.stringWidth(menustr) >> 1);
        }

        // The char array serves single-character reads; menustr itself still feeds Substring and
        // the parse helpers, so both views index the same text.
        menu_chars = menustr.ToCharArray();

        str_len = menustr.Length;
        // help is the read index that every case shares. Cases that consume parameters leave it on
        // the last character they used, so the for loop's help++ lands on the first character
        // after the code.
        help = start;
        for (loop_cnt = 0; help < str_len && loop_cnt < len; help++, loop_cnt++)
        {
            c = menu_chars[help];
            switch (c)
            {
                // A newline flushes the pending text (unless in 65534 no-draw mode), moves down
                // one fontHeight and returns x to base_x.
                case '\n':
                    if (put_cnt != 65534 && msg.Length > 0)
                    {
                        code_string_draw(msg, x, y, EventChk, col_type, bg_type);
                    }
                    y += fontHeight;
                    x = base_x;
                    msg = string.Empty;
                    break;
                case '%':
                    // ++help moves onto the code letter; c now holds the letter itself.
                    c = menu_chars[++help];
                    // The character after the code letter is tried as a one-digit argument. A '('
                    // or other non-digit throws FormatException and an index past the end throws
                    // IndexOutOfRangeException; both fall back to i = 0. Example: "%C3" gives i =
                    // 3, "%F(" gives i = 0.
                    try
                    {
                        i = (int)(System.Convert.ToInt32(string.Empty + menu_chars[help + 1]));
                    }
                    catch (Exception)
                    {
                        i = 0;
                    }
                    // help now sits on the character after the code letter. Codes with a
                    // single-digit argument leave it there, so the loop increment skips exactly
                    // that digit; "%B2" ends with help on '2'.
                    help++;
                    code_chr = c;
                    switch (code_chr)
                    {
                        // '@' records the screen point where the next character would land (x plus
                        // the width of the pending text) into uin_posi, two markers per row.
                        case '@':
                            if (put_cnt != 65534)
                            {
                                // put_ofs_y is reset so later draws on this line use y unshifted.
                                put_ofs_y = 0;
                                // Markers pair up: uin_cnt 0 and 1 fill row 0, columns 0-1 and
                                // 2-3; uin_cnt 3 fills row 1, columns 2 and 3.
                                posi_col = (uin_cnt & 1) * 2;
                                uin_posi[uin_cnt / 2][posi_col] = (short)(font.stringWidth(msg) + x);
                                uin_posi[uin_cnt / 2][posi_col + 1] = (short)y;
                                // Only the first marker of a pair is compared with sel_idx; when
                                // its row matches, bg_type 2 is used for the text that follows.
                                if ((uin_cnt % 2) == 0)
                                {
                                    if (sel_idx == (uin_cnt / 2))
                                    {
                                        bg_type = 2;
                                    }
                                }
                                uin_cnt++;
                                // The enclosing test already excludes 65534, so this catches
                                // typewriter counts; raising put_cnt to 990 lets the rest of the
                                // message draw at once, and scr_msg_put_cnt is pushed to its
                                // maximum.
                                if (put_cnt < 65535)
                                {
                                    scr_msg_put_cnt = scr_msg_cnt_max;
                                    put_cnt = 990;
                                }
                            }
                            // '@' takes no argument, so help steps back onto '@' and the loop
                            // increment resumes at the very next character, which is then treated
                            // as ordinary text.
                            help--;
                            break;
                        case '~':
                            // '~' swallows the two characters after it: help moves from the first
                            // to the second, and the loop increment passes it. "%~ab" consumes
                            // "%~ab" whole.
                            help += 1;
                            break;
                        case 'D':
                        // Flag codes take a parenthesised list: F and f read an index and a value,
                        // D and U read only an index.
                        case 'F':
                        case 'U':
                        case 'f':
                            // In debug builds a missing '(' is logged and the code is abandoned
                            // with help left on the character after the letter.
                            if (IApplication.DebugMode() && menu_chars[help] != '(')
                            {
                                Log.debug("□□ FON, FOFF, FSET, FADD 設定で ( がない □□");
                                break;
                            }
                            // str_num_idx is set to the first character inside the parentheses;
                            // each str_num_get call reads one number from there.
                            str_num_idx = help + 1;
                            local4 = 0;
                            switch (c)
                            {
                                case 'F':
                                case 'f':
                                    i = str_num_get(menustr, str_num_idx, ",)");
                                    local4 = str_num_get(menustr, str_num_idx, ",)");
                                    break;
                                default:
                                    i = str_num_get(menustr, str_num_idx, ")");
                                    break;
                            }
                            // help is resynced one before the cursor, which the parse calls have
                            // moved past the closing ')', so the loop increment continues after
                            // it.
                            help = str_num_idx - 1;
                            // Runs only in action modes, and only if the bit for the current
                            // mes_flg_cnt slot is still clear.
                            if (put_cnt >= 65534 && (mes_flg_bit & (1 << mes_flg_cnt)) == 0)
                            {
                                // The final value: U forces 1, f adds the flag's current value, D
                                // keeps local4 = 0, and F uses its value as given. Example:
                                // "%f(12,3)" with scr_flg[12] = 2 stores 5; "%D(12)" stores 0.
                                if (c == 'U')
                                {
                                    local4 = 1;
                                }
                                else if (c == 'f')
                                {
                                    local4 += scr_flg[i];
                                }
                                scr_flg_set(i, local4);
                                chrMakChk = true;
                                // The counter is masked to five bits, matching how C# masks an int
                                // shift count, so slot 32 reuses bit 0. The counter advances only
                                // when a change is applied.
                                mes_flg_bit |= (1 << (mes_flg_cnt & 31));
                                mes_flg_cnt++;
                            }
                            break;
                        case 'A':
                        // A and H work on scr_hensu like f and F on flags: H stores the value, A
                        // adds it to the current one, under the mes_hen_bit slot guard.
                        case 'H':
                            if (IApplication.DebugMode() && menu_chars[help] != '(')
                            {
                                Log.debug("□□ HSET, HADD 設定で ( がない □□");
                                break;
                            }
                            str_num_idx = help + 1;
                            i = str_num_get(menustr, str_num_idx, ",)");
                            local4 = str_num_get(menustr, str_num_idx, ",)");
                            help = str_num_idx - 1;
                            if (put_cnt >= 65534 && (mes_hen_bit & (1 << mes_hen_cnt)) == 0)
                            {
                                if (c == 'A')
                                {
                                    // Example: "%A(30,-5)" with scr_hensu[30] = 12 stores 7
                                    // through scr_hensu_set.
                                    local4 += scr_hensu[i];
                                }
                                scr_hensu_set(i, local4);
                                chrMakChk = true;
                                mes_hen_bit |= (1 << (mes_hen_cnt & 31));
                                mes_hen_cnt++;
                            }
                            break;
                        case 'W':
                            // W appends entry i of code_put_work, formatted by NumKeta; keta_len
                            // stays 0 throughout this method. "%W2" appends code_put_work[2].
                            sb.Append(msg);
                            string stk = NumKeta(code_put_work[i], keta_len);
                            sb.Append(stk);
                            msg = sb.ToString();
                            sb.Length = 0;
                            break;
                        case 'w':
                            // w picks a string slot; digits 2 and 3 map to slots 0 and 1 without
                            // centring. "%w3" appends code_put_work_str[1] and leaves x alone.
                            type = 0;
                            if (i >= 2)
                            {
                                i -= 2;
                                type = 1;
                            }
                            sb.Append(msg);
                            sb.Append(StrKeta(code_put_work_str[i], keta_len));
                            msg = sb.ToString();
                            sb.Length = 0;
                            // For digits 0 and 1, x moves left by half the width of all pending
                            // text, the appended string included, so the pending text is centred
                            // on x.
                            if (type == 0)
                            {
                                x -= (font.stringWidth(msg) >> 1);
                            }
                            // When scr_hensu[268] is nonzero and drawing is on, the icon
                            // item_col_idx2 is drawn 24 pixels left of x and 4 below the line,
                            // text is nudged 6 pixels right, and the colour resets to 0.
                            if (scr_hensu[268] != 0 && put_cnt != 65534)
                            {
                                draw_ptn_sub(item_col_idx2, x - 24, y + put_ofs_y + 4, 0, 30);
                                reset_clip();
                                x += 6;
                                col_type = 0;
                            }
                            break;
                        case 'C':
                            // C flushes any pending text in the old colour first, so the new
                            // colour applies only to text after the code.
                            if (put_cnt != 65534 && (put_flg == 0) && (msg.Length > 0))
                            {
                                // A nonzero col_type here means centring mode from G; x is
                                // recomputed from cur_msg_len. Example: with SCREEN_WIDTH 480 and
                                // cur_msg_len 200, x = 240 - 100 = 140.
                                if (col_type != 0)
                                {
                                    x = ((SCREEN_WIDTH / 2) - (cur_msg_len / 2));
                                    cur_msg_len = 0;
                                    col_type = 0;
                                }
                                code_string_draw(msg, x, y + put_ofs_y, EventChk, col_type, bg_type);
                                x += font.stringWidth(msg);
                                msg = string.Empty;
                            }
                            else if (col_type != 0)
                            {
                                col_type = 0;
                                x = ((SCREEN_WIDTH / 2) - (cur_msg_len / 2));
                                cur_msg_len = 0;
                            }
                            // EventChk is the value handed to code_string_draw for every draw that
                            // follows.
                            EventChk = i;
                            // Colour 7 is special: if scr_hensu[268] is zero the item icon is
                            // drawn, the reverse of the 'w' test, and EventChk becomes
                            // item_col_idx.
                            if (EventChk == 7)
                            {
                                if (scr_hensu[268] == 0 && put_cnt != 65534)
                                {
                                    draw_ptn_sub(item_col_idx2, x - 24, y + put_ofs_y + 4, 0, 30);
                                    reset_clip();
                                    x += 6;
                                    col_type = 0;
                                }
                                EventChk = item_col_idx;
                            }
                            // Setting bit 15 turns on character-by-character drawing after this
                            // code (see the test after the switch).
                            put_flg = 32768;
                            break;
                        case 'G':
                            // G enters centring mode: x goes to the screen midpoint, per-character
                            // drawing stops (put_flg 0, col_type 1), and the text is held until a
                            // later C places it using cur_msg_len.
                            x = (SCREEN_WIDTH / 2);
                            put_flg = 0;
                            col_type = 1;
                            // Outside action modes the message counter is pushed to its maximum.
                            if (put_cnt < 65534)
                            {
                                scr_msg_put_cnt = scr_msg_cnt_max;
                            }
                            break;
                        case 'B':
                            // B flushes pending text with the old background first, then sets
                            // bg_type to the digit and turns on per-character drawing.
                            if (put_cnt != 65534 && (put_flg == 0) && (msg.Length > 0))
                            {
                                code_string_draw(msg, x, y + put_ofs_y, EventChk, col_type, bg_type);
                                x += font.stringWidth(msg);
                                msg = string.Empty;
                            }
                            bg_type = i;
                            put_flg = 32768;
                            break;
                        case 'K':
                            chr = menu_chars[help];
                            // K takes "(n)": n is added to scr_hensu[224], only once per message
                            // through mes_medal_flg.
                            if (chr == '(')
                            {
                                str_num_idx = help + 1;
                                i = str_num_get(menustr, str_num_idx, ",)");
                                help = str_num_idx - 1;
                                if (put_cnt >= 65534 && mes_medal_flg == 0)
                                {
                                    scr_hensu[224] += (short)i;
                                    // The sum is clamped to 0..9999. Example: 9990 + 20 stores
                                    // 9999; 10 - 30 stores 0.
                                    if (scr_hensu[224] >= 9999)
                                    {
                                        scr_hensu[224] = 9999;
                                    }
                                    else if (scr_hensu[224] < 0)
                                    {
                                        scr_hensu[224] = 0;
                                    }
                                    // A negative n also adds |n| to the 32-bit value stored at
                                    // scr_hensu 644, capped at 999999999. Example: n = -30 adds 30
                                    // there.
                                    if (i < 0)
                                    {
                                        sint_add(ref scr_hensu, 644, i * -1);
                                        if (sint_get(scr_hensu, 644) > 999999999)
                                        {
                                            sint_set(ref scr_hensu, 644, 999999999);
                                        }
                                    }
                                    mes_medal_flg = 1;
                                }
                            }
                            break;
                        case 'h':
                            // h has a fixed layout: one digit for the slot and two for the number.
                            // "%h503" gives slot 5 and number 3; these characters must be digits,
                            // as Convert.ToInt32 throws on anything else and nothing catches it
                            // here.
                            if (put_cnt >= 65534)
                            {
                                i = System.Convert.ToInt32(menustr.Substring(help, 1));
                                local4 = System.Convert.ToInt32(menustr.Substring(help + 1, 2));
                                // Slot 5 deletes images 3 and 36, then clears the slot for number
                                // 0 or sets background local4 and raises bup_bg_flg.
                                if (i == 5)
                                {
                                    image_delete(3);
                                    image_delete(36);
                                    if (local4 == 0)
                                    {
                                        bup_clr(i);
                                    }
                                    else
                                    {
                                        btl_bg_set(local4, 1);
                                        bup_bg_flg = true;
                                    }
                                }
                                else
                                {
                                    // Slots 0-3 reset face and mouth types to 0, take the x
                                    // position from bup_x_tbl, and set bupH to 1 when that x is
                                    // left of screen centre, else 0.
                                    if (i < 4)
                                    {
                                        face_type[i] = (byte)0;
                                        mouse_type[i] = (byte)0;
                                        bupPosX[i] = bup_x_tbl[i];
                                        if (bupPosX[i] < (SCREEN_WIDTH / 2))
                                        {
                                            bupH[i] = 1;
                                        }
                                        else
                                        {
                                            bupH[i] = 0;
                                        }
                                    }
                                    // Slot 4 always reloads; other slots reload only if the number
                                    // changed, otherwise bits 0 and 9 (513) of cptDrw are set.
                                    if ((i == 4) || bupOldNum[i] != local4)
                                    {
                                        bup_set(local4, i);
                                    }
                                    else
                                    {
                                        cptDrw |= 513;
                                    }
                                }
                            }
                            // help moves from the slot digit to the last of the three digits; the
                            // loop increment then passes it, so this happens in every mode.
                            help += 2;
                            break;
                        case 'l':
                            // l is h with face and mouth types. Unlike h, its digits are parsed in
                            // every mode, since the skip length depends on them.
                            i = System.Convert.ToInt32(menustr.Substring(help, 1));
                            local4 = System.Convert.ToInt32(menustr.Substring(help + 1, 2));
                            if (put_cnt >= 65534)
                            {
                                // For slots 0-3 with a nonzero number, two more two-digit fields
                                // give face and mouth type. Example: "%l1050203" is slot 1, number
                                // 5, face 2, mouth 3.
                                if (i < 4 && local4 != 0)
                                {
                                    local2 = System.Convert.ToInt32(menustr.Substring(help + 3, 2));
                                    local3 = System.Convert.ToInt32(menustr.Substring(help + 5, 2));
                                    face_type[i] = (byte)local2;
                                    mouse_type[i] = (byte)local3;
                                    bupPosX[i] = bup_x_tbl[i];
                                    if (bupPosX[i] < (SCREEN_WIDTH / 2))
                                    {
                                        bupH[i] = 1;
                                    }
                                    else
                                    {
                                        bupH[i] = 0;
                                    }
                                }
                                if ((i == 4) || bupOldNum[i] != local4)
                                {
                                    bup_set(local4, i);
                                }
                                else
                                {
                                    cptDrw |= 513;
                                }
                            }
                            // The long form spans seven digits (help += 6 plus the increment);
                            // slot 4 or number 0 spans only three.
                            if (i < 4 && local4 != 0)
                            {
                                help += 6;
                            }
                            else
                            {
                                help += 2;
                            }
                            break;
                        case 'E':
                            // Any E code makes the method return 1.
                            num_len = 1;
                            chr = menu_chars[help];
                            // With no effect running, an effect is started from either a
                            // parenthesised list or a nine-digit fixed field.
                            if (efe_draw_flg == 0)
                            {
                                if (chr == '(')
                                {
                                    // The five values are read in list order and passed in that
                                    // order: "%E(a,b,c,d,e)" calls efe_set(a, b, c, d, e).
                                    str_num_idx = help + 1;
                                    local4 = str_num_get(menustr, str_num_idx, ",)");
                                    i = str_num_get(menustr, str_num_idx, ",)");
                                    local2 = str_num_get(menustr, str_num_idx, ",)");
                                    local3 = str_num_get(menustr, str_num_idx, ",)");
                                    local5 = str_num_get(menustr, str_num_idx, ",)");
                                    help = str_num_idx - 1;
                                    if (put_cnt >= 65534)
                                    {
                                        efe_set(local4, i, local2, local3, local5);
                                    }
                                }
                                else
                                {
                                    if (put_cnt >= 65534)
                                    {
                                        // Fixed form: one digit then four two-digit fields, e.g.
                                        // "%E101020304" calls efe_set(1, 1, 2, 3, 4).
                                        i = System.Convert.ToInt32(menustr.Substring(help, 1));
                                        efe_set(i, System.Convert.ToInt32(menustr.Substring(help + 1, 2)), System.Convert.ToInt32(menustr.Substring(help + 3, 2)), System.Convert.ToInt32(menustr.Substring(help + 5, 2)), System.Convert.ToInt32(menustr.Substring(help + 7, 2)));
                                    }
                                    // help moves to the ninth digit; the loop increment passes it.
                                    help += 8;
                                }
                                // After a start, efe_draw_next_bg is normalised:
                                // STATUS_KCHECK_NOCHECK becomes 0 and 9 is replaced by
                                // scr_hensu[505].
                                if (put_cnt >= 65534)
                                {
                                    if (efe_draw_next_bg == STATUS_KCHECK_NOCHECK)
                                    {
                                        efe_draw_next_bg = 0;
                                    }
                                    else if (efe_draw_next_bg == 9)
                                    {
                                        efe_draw_next_bg = scr_hensu[505];
                                    }
                                }
                            }
                            else
                            {
                                // While an effect runs and bit 7 of efe_draw_flg is clear,
                                // disp_efe_ctrl is called once per pass; if it sets bit 7 while
                                // efe_draw_key_wait is nonzero, the wait becomes 2.
                                if ((put_cnt >= 65534) && ((efe_draw_flg & 128) == 0))
                                {
                                    disp_efe_ctrl();
                                    if ((efe_draw_flg & 128) != 0 && efe_draw_key_wait != 0)
                                    {
                                        efe_draw_key_wait = 2;
                                    }
                                }
                                // While running, the parameters are only skipped, by reading to
                                // ')' or past the nine-digit field.
                                if (chr == '(')
                                {
                                    str_num_idx = help + 1;
                                    str_num_get(menustr, str_num_idx, ")");
                                    help = str_num_idx - 1;
                                }
                                else
                                {
                                    help += 8;
                                }
                            }
                            break;
                        case 'M':
                            // M takes one digit and two more; nothing happens outside action
                            // modes, but the digits are skipped in every mode.
                            if (put_cnt >= 65534)
                            {
                                i = System.Convert.ToInt32(menustr.Substring(help, 1));
                                local4 = System.Convert.ToInt32(menustr.Substring(help + 1, 2));
                                // Digit 0 goes through the scr_bgm_req_flg guard and other digits
                                // through scr_snd_req_flg, so each kind of request is sent at most
                                // once per message.
                                if (i == 0)
                                {
                                    if (scr_bgm_req_flg == 0)
                                    {
                                        scr_snd_req(i, local4);
                                        scr_bgm_req_flg = 1;
                                    }
                                }
                                else if (scr_snd_req_flg == 0)
                                {
                                    scr_snd_req(i, local4);
                                    scr_snd_req_flg = 1;
                                }
                            }
                            help += 2;
                            break;
                        case 'N':
                            if (put_cnt >= 65534)
                            {
                                // N takes two digits; work is done only when the value differs
                                // from name_win_cod.
                                i = System.Convert.ToInt32(menustr.Substring(help, 2));
                                if (name_win_cod != i)
                                {
                                    name_win_cod = (byte)i;
                                    // Values below 10 become bup_active_num as they are, other
                                    // values map to 14, and STATUS_KCHECK_NOCHECK sets -1.
                                    if (name_win_cod != STATUS_KCHECK_NOCHECK)
                                    {
                                        name_win_idx = name_win_cod;
                                        if (name_win_cod < 10)
                                        {
                                            bup_active_num = name_win_cod;
                                        }
                                        else
                                        {
                                            bup_active_num = 14;
                                        }
                                    }
                                    else
                                    {
                                        bup_active_num = -1;
                                    }
                                }
                            }
                            // help moves to the second digit, so both digits are consumed.
                            help++;
                            break;
                        case 'i':
                            chr = menu_chars[help];
                            // i takes "(kind,number[,count])": the item is base table entry kind
                            // plus number, and count defaults to 1 when the second value ended at
                            // ')'.
                            if (chr == '(')
                            {
                                str_num_idx = help + 1;
                                local2 = str_num_get(menustr, str_num_idx, ",)");
                                i = str_num_get(menustr, str_num_idx, ",)");
                                local4 = 1;
                                if (str_end_cod != ')')
                                {
                                    local4 = str_num_get(menustr, str_num_idx, ",)");
                                }
                                help = str_num_idx - 1;
                                // Guarded per occurrence by item_set_flg and item_set_cnt, like
                                // the flag codes.
                                if (put_cnt >= 65534 && (item_set_flg & (1 << item_set_cnt)) == 0)
                                {
                                    item_col_idx = item_col_tbl[local2];
                                    item_col_idx2 = item_icon_ptn_get(item_base_tbl[local2] + i);
                                    item_chk_cnt = local4;
                                    // item_chk with 1 and the result goes into scr_flg[1], where
                                    // the conditional code j can test it.
                                    scr_flg[1] = (sbyte)item_chk(item_base_tbl[local2] + i, 1);
                                    item_set_flg |= 1 << (item_set_cnt & 31);
                                    item_set_cnt++;
                                }
                            }
                            else
                            {
                                // Short form: two digits give the item number directly, no colour
                                // or icon is set, and both digits are consumed.
                                if (put_cnt >= 65534 && ((item_set_flg & (1 << item_set_cnt)) == 0))
                                {
                                    i = System.Convert.ToInt32(menustr.Substring(help, 2));
                                    scr_flg[1] = (sbyte)item_chk(i, 1);
                                    item_set_flg |= 1 << (item_set_cnt & 31);
                                    item_set_cnt++;
                                }
                                help++;
                            }
                            break;
                        case 'I':
                            chr = menu_chars[help];
                            if (chr == '(')
                            {
                                str_num_idx = help + 1;
                                local2 = str_num_get(menustr, str_num_idx, ",)");
                                i = str_num_get(menustr, str_num_idx, ",)");
                                local4 = 1;
                                if (str_end_cod != ')')
                                {
                                    local4 = str_num_get(menustr, str_num_idx, ",)");
                                }
                                help = str_num_idx - 1;
                                if (put_cnt >= 65534 && (item_clr_flg & (1 << item_clr_cnt)) == 0)
                                {
                                    item_col_idx = item_col_tbl[local2];
                                    item_col_idx2 = item_icon_ptn_get(item_base_tbl[local2] + i);
                                    item_chk_cnt = local4;
                                    scr_flg[1] = (sbyte)item_chk(item_base_tbl[local2] + i, 0);
                                    item_clr_flg |= 1 << (item_clr_cnt & 31);
                                    item_clr_cnt++;
                                }
                            }
                            else
                            {
                                if (put_cnt >= 65534)
                                {
                                    i = System.Convert.ToInt32(menustr.Substring(help, 2));
                                    if ((item_clr_flg & (1 << item_clr_cnt)) == 0)
                                    {
                                        scr_flg[1] = (sbyte)item_chk(i, 0);
                                        item_clr_flg |= 1 << (item_clr_cnt & 31);
                                        item_clr_cnt++;
                                    }
                                }
                                help++;
                            }
                            break;
                        case 'j':
                            // j builds a conditional jump from "(tests:targets)": tests are joined
                            // by '&', the first target applies when all tests hold, a second
                            // ':'-separated target when they fail, and '#' starts another
                            // alternative.
                            str_num_idx = help + 1;
                            str_end_cod = '\0';
                            // i becomes 1 on the first failed test, local2 switches from test
                            // phase (0) to target phase (1), and local3 and local4 are scratch.
                            local4 = (local3 = (i = (local2 = 0)));
                            // Only evaluated in action modes while msg_if_jyoken is still -1, so
                            // one outcome per message.
                            if (put_cnt >= 65534 && (msg_if_jyoken == -1))
                            {
                                msg_if_jmp_cnt = 0;
                                while (str_end_cod != ')')
                                {
                                    if (local2 == 0)
                                    {
                                        // msg_cmd_get fills msg_cmd_str and msg_num with one test
                                        // and stops on '&', ':', ',' or ')'.
                                        msg_cmd_get(menustr, str_num_idx, "&:,)");
                                        if (msg_num_cnt > 0)
                                        {
                                            // Each test below sets i = 1 when it fails; an
                                            // unrecognised name leaves i unchanged and so counts
                                            // as passing.
                                            if (msg_cmd_str == "FON")
                                            {
                                                // FON needs bit 0 of the flag set, FOF needs it
                                                // clear.
                                                if ((scr_flg[msg_num[0]] & 1) == 0)
                                                {
                                                    i = 1;
                                                }
                                            }
                                            else if (msg_cmd_str == "FOF")
                                            {
                                                if ((scr_flg[msg_num[0]] & 1) != 0)
                                                {
                                                    i = 1;
                                                }
                                            }
                                            else if (msg_cmd_str == "FEQ")
                                            {
                                                // FEQ needs equality, FDE needs the flag at least
                                                // the value, FSE needs it at most the value.
                                                if (scr_flg[msg_num[0]] != msg_num[1])
                                                {
                                                    i = 1;
                                                }
                                            }
                                            else if (msg_cmd_str == "FDE")
                                            {
                                                if (scr_flg[msg_num[0]] < msg_num[1])
                                                {
                                                    i = 1;
                                                }
                                            }
                                            else if (msg_cmd_str == "FSE")
                                            {
                                                if (scr_flg[msg_num[0]] > msg_num[1])
                                                {
                                                    i = 1;
                                                }
                                            }
                                            else if (msg_cmd_str == "HEQ")
                                            {
                                                // HEQ and HNE compare through hensu_chk_data_get
                                                // after hen_calc_chk refreshes the variable; HDE and
                                                // HSE compare scr_hensu directly as at-least and
                                                // at-most.
                                                hen_calc_chk(msg_num[0]);
                                                if (hensu_chk_data_get(msg_num[0], msg_num[1]) != msg_num[1])
                                                {
                                                    i = 1;
                                                }
                                            }
                                            else if (msg_cmd_str == "HNE")
                                            {
                                                hen_calc_chk(msg_num[0]);
                                                if (hensu_chk_data_get(msg_num[0], msg_num[1]) == msg_num[1])
                                                {
                                                    i = 1;
                                                }
                                            }
                                            else if (msg_cmd_str == "HDE")
                                            {
                                                hen_calc_chk(msg_num[0]);
                                                if (scr_hensu[msg_num[0]] < msg_num[1])
                                                {
                                                    i = 1;
                                                }
                                            }
                                            else if (msg_cmd_str == "HSE")
                                            {
                                                hen_calc_chk(msg_num[0]);
                                                if (scr_hensu[msg_num[0]] > msg_num[1])
                                                {
                                                    i = 1;
                                                }
                                            }
                                            else if (msg_cmd_str == "HBIT")
                                            {
                                                hen_calc_chk(msg_num[0]);
                                                // HBIT reads bit msg_num[2] + 1 of a msg_num[1]-bit
                                                // field at msg_num[0] and fails when it is 0.
                                                if (sint_bit_get(scr_hensu, msg_num[0], msg_num[1], msg_num[2] + 1) == 0)
                                                {
                                                    i = 1;
                                                }
                                            }
                                            else if (msg_cmd_str == "IEQ")
                                            {
                                                // help is borrowed as scratch here; it is reassigned
                                                // from str_num_idx once the code ends.
                                                help = msg_num[0];
                                                local3 = item_base_tbl[help] + msg_num[1];
                                                // Item flag index mapping: a combined number below
                                                // 190 lands at 560 plus it, others at 500 plus it
                                                // minus 190. Example: 10 maps to 570, 195 maps to
                                                // 505.
                                                if (local3 < 190)
                                                {
                                                    local3 = 560 + item_base_tbl[help] + msg_num[1];
                                                }
                                                else
                                                {
                                                    local3 = 500 + item_base_tbl[help] + msg_num[1] - 190;
                                                }
                                                // Only the low 8 bits of the flag are compared.
                                                if ((scr_flg[local3] & 255) != msg_num[2])
                                                {
                                                    i = 1;
                                                }
                                            }
                                            else if (msg_cmd_str == "IDE")
                                            {
                                                help = msg_num[0];
                                                local3 = item_base_tbl[help] + msg_num[1];
                                                if (local3 < 190)
                                                {
                                                    local3 = 560 + item_base_tbl[help] + msg_num[1];
                                                }
                                                else
                                                {
                                                    local3 = 500 + item_base_tbl[help] + msg_num[1] - 190;
                                                }
                                                if ((scr_flg[local3] & 255) < msg_num[2])
                                                {
                                                    i = 1;
                                                }
                                            }
                                            else if (msg_cmd_str == "ISE")
                                            {
                                                help = msg_num[0];
                                                local3 = item_base_tbl[help] + msg_num[1];
                                                if (local3 < 190)
                                                {
                                                    local3 = 560 + item_base_tbl[help] + msg_num[1];
                                                }
                                                else
                                                {
                                                    local3 = 500 + item_base_tbl[help] + msg_num[1] - 190;
                                                }
                                                if ((scr_flg[local3] & 255) > msg_num[2])
                                                {
                                                    i = 1;
                                                }
                                            }
                                            else if (msg_cmd_str == "GEQ")
                                            {
                                                // GEQ, GDE and GSE test the 32-bit value at
                                                // scr_hensu 242 for equal, at least and at most.
                                                if (sint_get(scr_hensu, 242) != msg_num[0])
                                                {
                                                    i = 1;
                                                }
                                            }
                                            else if (msg_cmd_str == "GDE")
                                            {
                                                if (sint_get(scr_hensu, 242) < msg_num[0])
                                                {
                                                    i = 1;
                                                }
                                            }
                                            else if (msg_cmd_str == "GSE")
                                            {
                                                if (sint_get(scr_hensu, 242) > msg_num[0])
                                                {
                                                    i = 1;
                                                }
                                            }
                                            else if (msg_cmd_str == "SKLCHK")
                                            {
                                                // SKLCHK reads bit msg_num[1] + 1 in the 15-bit
                                                // field for character msg_num[0], at 361 + 15 *
                                                // character. Example: character 2, skill 4 reads bit
                                                // 5 of the field at 391.
                                                if (sint_bit_get(scr_hensu, 361 + msg_num[0] * 15, 15, msg_num[1] + 1) == 0)
                                                {
                                                    i = 1;
                                                }
                                            }
                                            // A ':' ends the tests and moves on to reading
                                            // targets.
                                            if (str_end_cod == ':')
                                            {
                                                local2 = 1;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A leading quote marks the target in
                                        // msg_if_jmp_lavel_adr.
                                        msg_if_jmp_lavel_adr[msg_if_jmp_cnt] = 0;
                                        if (menustr[str_num_idx] == '\'')
                                        {
                                            msg_if_jmp_lavel_adr[msg_if_jmp_cnt] = 1;
                                        }
                                        // Short form is a label in the current map
                                        // (scr_hensu[260]) with x, y and direction -1; a ',' after
                                        // the first number means the full form
                                        // map,x,y,direction,label.
                                        local3 = scr_hensu[260];
                                        local4 = str_num_get(menustr, str_num_idx, "#:,)");
                                        local5 = (local1 = (jmp_muki = -1));
                                        if (str_end_cod == ',')
                                        {
                                            local3 = local4;
                                            local5 = str_num_get(menustr, str_num_idx, ",)");
                                            local1 = str_num_get(menustr, str_num_idx, ",)");
                                            jmp_muki = str_num_get(menustr, str_num_idx, ",)");
                                            local4 = str_num_get(menustr, str_num_idx, "#:,)");
                                        }
                                        // Targets are stored in order, so entry 0 is the pass
                                        // target and entry 1 the fail target of the current
                                        // alternative.
                                        msg_if_jmp_map[msg_if_jmp_cnt] = local3;
                                        msg_if_jmp_lavel[msg_if_jmp_cnt] = local4;
                                        msg_if_jmp_x[msg_if_jmp_cnt] = local5;
                                        msg_if_jmp_y[msg_if_jmp_cnt] = local1;
                                        msg_if_jmp_muki[msg_if_jmp_cnt] = jmp_muki;
                                        msg_if_jmp_cnt++;
                                        // At a '#', a passing alternative whose first label is
                                        // nonzero skips the rest up to ')' and keeps one entry;
                                        // otherwise all state resets and the next alternative is
                                        // parsed as tests again.
                                        if (str_end_cod == '#')
                                        {
                                            if (i == 0)
                                            {
                                                if (msg_if_jmp_lavel[i] != 0)
                                                {
                                                    str_num_get(menustr, str_num_idx, ")");
                                                    msg_if_jmp_cnt = 1;
                                                }
                                                else
                                                {
                                                    local4 = (local3 = (i = (local2 = 0)));
                                                    msg_if_jmp_cnt = 0;
                                                }
                                            }
                                            else
                                            {
                                                local4 = (local3 = (i = (local2 = 0)));
                                                msg_if_jmp_cnt = 0;
                                            }
                                        }
                                    }
                                }
                                // i picks the entry: 0 when the tests passed, 1 when they failed.
                                // A failed test with only one target leaves msg_if_jyoken at -1,
                                // and a chosen label of 0 clears the targets.
                                if (i < msg_if_jmp_cnt)
                                {
                                    if (msg_if_jmp_lavel[i] != 0)
                                    {
                                        msg_if_jyoken = i;
                                    }
                                    else
                                    {
                                        msg_if_jmp_cnt = 0;
                                    }
                                }
                            }
                            else
                            {
                                // When not evaluating, the whole parenthesised text is skipped.
                                str_num_get(menustr, str_num_idx, ")");
                            }
                            help = str_num_idx - 1;
                            break;
                        case 'z':
                            chr = menu_chars[help];
                            // z takes "(n)": 0 and 2 call fairy_init, 2 also copies the direction
                            // of character 0 into fairy_vec_log[0]; scr_flg[72] becomes 1 when
                            // scr_hensu[262] is not negative.
                            if (chr == '(')
                            {
                                str_num_idx = help + 1;
                                i = str_num_get(menustr, str_num_idx, ",)");
                                if (put_cnt >= 65534)
                                {
                                    switch (i)
                                    {
                                        case 0:
                                        case 2:
                                            fairy_init();
                                            if (i == 2)
                                            {
                                                fairy_vec_log[0] = (sbyte)gchr_muki[0];
                                            }
                                            if (scr_hensu[262] >= 0)
                                            {
                                                scr_flg[72] = 1;
                                            }
                                            break;
                                        default:
                                            // Any other n sets fairy_end_flg, but only if
                                            // scr_flg[72] is set.
                                            if (scr_flg[72] != 0)
                                            {
                                                fairy_end_flg = 1;
                                            }
                                            break;
                                    }
                                }
                                help = str_num_idx - 1;
                            }
                            break;
                        case 'J':
                        case 'R':
                            chr = menu_chars[help];
                            if (chr == '(')
                            {
                                // J and R take "(label)" or "(map,x,y,direction,label)", with a
                                // leading quote setting flg; the short form uses the current map
                                // and -1 for x, y and direction.
                                flg = false;
                                str_num_idx = help + 1;
                                local3 = scr_hensu[260];
                                if (menustr[str_num_idx] == '\'')
                                {
                                    flg = true;
                                }
                                local4 = str_num_get(menustr, str_num_idx, ",)");
                                local5 = (local2 = (i = -1));
                                if (str_end_cod == ',')
                                {
                                    local3 = local4;
                                    local5 = str_num_get(menustr, str_num_idx, ",)");
                                    local2 = str_num_get(menustr, str_num_idx, ",)");
                                    i = str_num_get(menustr, str_num_idx, ",)");
                                    local4 = str_num_get(menustr, str_num_idx, ",)");
                                }
                                help = str_num_idx - 1;
                                if (put_cnt >= 65534 && (msg_jmp_flg == 0))
                                {
                                    // Only the first jump of a message is stored; msg_jmp_flg
                                    // records its kind: 3 for quoted, 2 for R, 1 for J.
                                    if (flg)
                                    {
                                        msg_jmp_flg = 3;
                                    }
                                    else if (c == 'R')
                                    {
                                        msg_jmp_flg = 2;
                                    }
                                    else
                                    {
                                        msg_jmp_flg = 1;
                                    }
                                    msg_jmp_lavel = local4;
                                    msg_jmp_map = local3;
                                    msg_jmp_x = local5;
                                    msg_jmp_y = local2;
                                    msg_jmp_muki = i;
                                }
                            }
                            break;
                        case 'c':
                            // c runs a comma-separated list of named commands; each one is read by
                            // msg_cmd_get and runs only in action modes when it carried at least
                            // one number.
                            str_num_idx = help + 1;
                            str_end_cod = '\0';
                            while (str_end_cod != ')')
                            {
                                msg_cmd_get(menustr, str_num_idx, ",)");
                                if (put_cnt >= 65534 && (msg_num_cnt > 0))
                                {
                                    // YAD runs over four slots; msg_num[0] selects a full refill,
                                    // a partial add or a half add of two capped values.
                                    if (msg_cmd_str == "YAD")
                                    {
                                        for (i = 0; i < 4; i++)
                                        {
                                            if (msg_num[0] == 1)
                                            {
                                                // Mode 1 sets each value to its three-part total and
                                                // keeps only bit 14 of scr_hensu[441 + i].
                                                scr_hensu[287 + i] = (short)(scr_hensu[291 + i] + scr_hensu[335 + i] + scr_hensu[274 + i]);
                                                scr_hensu[295 + i] = (short)(scr_hensu[299 + i] + scr_hensu[339 + i] + scr_hensu[278 + i]);
                                                scr_hensu[441 + i] &= 16384;
                                            }
                                            else if (msg_num[0] == 2)
                                            {
                                                // Mode 2 adds a quarter of the first total and half
                                                // of the second, capped at the totals. Example:
                                                // total 100, current 30 gives 55.
                                                scr_hensu[287 + i] += (short)((scr_hensu[291 + i] + scr_hensu[335 + i] + scr_hensu[274 + i]) >> 2);
                                                scr_hensu[295 + i] += (short)((scr_hensu[299 + i] + scr_hensu[339 + i] + scr_hensu[278 + i]) >> 1);
                                                if (scr_hensu[287 + i] > (scr_hensu[291 + i] + scr_hensu[335 + i] + scr_hensu[274 + i]))
                                                {
                                                    scr_hensu[287 + i] = (short)(scr_hensu[291 + i] + scr_hensu[335 + i] + scr_hensu[274 + i]);
                                                }
                                                if (scr_hensu[295 + i] > (scr_hensu[299 + i] + scr_hensu[339 + i] + scr_hensu[278 + i]))
                                                {
                                                    scr_hensu[295 + i] = (short)(scr_hensu[299 + i] + scr_hensu[339 + i] + scr_hensu[278 + i]);
                                                }
                                            }
                                            else
                                            {
                                                // Other modes add half of each total, capped.
                                                // Example: total 100, current 70 gives 120, capped
                                                // to 100.
                                                scr_hensu[287 + i] += (short)((scr_hensu[291 + i] + scr_hensu[335 + i] + scr_hensu[274 + i]) >> 1);
                                                scr_hensu[295 + i] += (short)((scr_hensu[299 + i] + scr_hensu[339 + i] + scr_hensu[278 + i]) >> 1);
                                                if (scr_hensu[287 + i] > (scr_hensu[291 + i] + scr_hensu[335 + i] + scr_hensu[274 + i]))
                                                {
                                                    scr_hensu[287 + i] = (short)(scr_hensu[291 + i] + scr_hensu[335 + i] + scr_hensu[274 + i]);
                                                }
                                                if (scr_hensu[295 + i] > (scr_hensu[299 + i] + scr_hensu[339 + i] + scr_hensu[278 + i]))
                                                {
                                                    scr_hensu[295 + i] = (short)(scr_hensu[299 + i] + scr_hensu[339 + i] + scr_hensu[278 + i]);
                                                }
                                            }
                                        }
                                    }
                                    else if (msg_cmd_str == "COF")
                                    {
                                        // COF removes member msg_num[0] from the four slots at
                                        // 262; later members shift up and the last slot becomes
                                        // -1.
                                        for (i = 0; i < 4; i++)
                                        {
                                            if (scr_hensu[262 + i] == msg_num[0])
                                            {
                                                break;
                                            }
                                        }
                                        if (i < 4)
                                        {
                                            for (cnt = i; cnt < 3; cnt++)
                                            {
                                                scr_hensu[262 + cnt] = scr_hensu[262 + cnt + 1];
                                            }
                                            scr_hensu[262 + cnt] = -1;
                                            cnt = 0;
                                            // Counts members up to the first empty slot whose
                                            // value at 287 + member is 0 or less; if every one
                                            // counted qualifies, the first member's value is set
                                            // to 1. Example: [2,7,-1,-1] with both at 0 sets
                                            // scr_hensu[289] to 1.
                                            for (i = 0; i < 4; i++)
                                            {
                                                if (scr_hensu[262 + i] < 0)
                                                {
                                                    break;
                                                }
                                                if (scr_hensu[287 + scr_hensu[262 + i]] <= 0)
                                                {
                                                    cnt++;
                                                }
                                            }
                                            if (i == cnt)
                                            {
                                                scr_hensu[287 + scr_hensu[262]] = 1;
                                            }
                                        }
                                    }
                                    else if (msg_cmd_str == "CON")
                                    {
                                        // CON finds the first empty slot; if the member is already
                                        // present, i is forced to 4 so nothing is added, and a
                                        // full party also leaves i at 4.
                                        for (i = 0; i < 4; i++)
                                        {
                                            if (scr_hensu[262 + i] == msg_num[0])
                                            {
                                                i = 4;
                                                break;
                                            }
                                            if (scr_hensu[262 + i] < 0)
                                            {
                                                break;
                                            }
                                        }
                                        if (i < 4)
                                        {
                                            num1 = new int[] {
                                    323,
                                    327,
                                    331
                                };
                                            scr_hensu[262 + i] = (short)msg_num[0];
                                            // For each of the three entries at 323, 327 and 331
                                            // plus the member, a non-negative item is passed to
                                            // item_chk with 0 when get_have_item_num reports more
                                            // than STATUS_KCHECK_NOCHECK.
                                            for (i = 0; i < 3; i++)
                                            {
                                                if (scr_hensu[num1[i] + msg_num[0]] >= 0)
                                                {
                                                    if (get_have_item_num(scr_hensu[num1[i] + msg_num[0]], 0) > STATUS_KCHECK_NOCHECK)
                                                    {
                                                        item_chk(scr_hensu[num1[i] + msg_num[0]], 0);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (msg_cmd_str == "PSAV")
                                    {
                                        // PSAV 0 copies the four party slots into scr_flg 41..44
                                        // and each member's scr_hensu[479 + member] into scr_flg
                                        // 47..50; PSAV 1 copies them back. Values pass through
                                        // sbyte on the way in.
                                        if (msg_num[0] == 0)
                                        {
                                            for (i = 0; i < 4; i++)
                                            {
                                                scr_flg[41 + i] = (sbyte)scr_hensu[262 + i];
                                                if (scr_hensu[262 + i] >= 0)
                                                {
                                                    scr_flg[47 + i] = (sbyte)(scr_hensu[479 + scr_hensu[262 + i]]);
                                                }
                                            }
                                        }
                                        else if (msg_num[0] == 1)
                                        {
                                            for (i = 0; i < 4; i++)
                                            {
                                                scr_hensu[262 + i] = (short)scr_flg[41 + i];
                                                if (scr_hensu[262 + i] >= 0)
                                                {
                                                    scr_hensu[479 + scr_hensu[262 + i]] = (short)scr_flg[47 + i];
                                                }
                                            }
                                        }
                                    }
                                    else if (msg_cmd_str == "CSET")
                                    {
                                        // CSET sets image_ptn[1] to 30 plus the given member, or
                                        // plus the first party slot when the number is 4 or more.
                                        if (msg_num[0] < 4)
                                        {
                                            image_ptn[1] = (byte)(30 + msg_num[0]);
                                        }
                                        else
                                        {
                                            image_ptn[1] = (byte)(30 + scr_hensu[262]);
                                        }
                                    }
                                    else if (msg_cmd_str == "VLOCK")
                                    {
                                        // VLOCK toggles scr_flg[13] between 0 and 1 whenever it
                                        // differs from the request; turning it on snaps both view
                                        // positions to scr_x and scr_y.
                                        if (scr_flg[13] != (byte)msg_num[0])
                                        {
                                            if (scr_flg[13] == 0)
                                            {
                                                scr_flg[13] = 1;
                                                view_x = (view_object_x = scr_x);
                                                view_y = (view_object_y = scr_y);
                                            }
                                            else
                                            {
                                                scr_flg[13] = 0;
                                            }
                                        }
                                    }
                                    else if (msg_cmd_str == "VCHAR")
                                    {
                                        cnt = 0;
                                        // VCHAR slot defaults to 0; a second number picks another
                                        // slot.
                                        if (msg_num_cnt >= 2)
                                        {
                                            cnt = msg_num[1];
                                        }
                                        // Only on a change: the scroll is stopped and positioned
                                        // on the character, then the resulting scr and mini scroll
                                        // positions are stored in the v2 arrays of that slot.
                                        if (scr_hensu[493 + cnt] != (short)msg_num[0])
                                        {
                                            local3 = msg_num[0];
                                            map_stop_set(gchr_x[local3], gchr_y[local3]);
                                            scroll_base_pos_get(gchr_x[local3], gchr_y[local3]);
                                            v2_scr_x[cnt] = scr_x;
                                            v2_scr_y[cnt] = scr_y;
                                            v2_mini_scr_x[cnt] = mini_scr_x;
                                            v2_mini_scr_y[cnt] = mini_scr_y;
                                            scr_hensu[493 + cnt] = (short)local3;
                                            v2_scr_stop_set(0, scr_min_x, scr_min_y, scr_max_x, scr_max_y);
                                        }
                                    }
                                    else if (msg_cmd_str == "LSET")
                                    {
                                        if (msg_num[0] < 4)
                                        {
                                            // LSET changes value 282 + member for members 0-3;
                                            // msg_num[1] picks the mode and local5 ends as the new
                                            // value or -1 for no change.
                                            local5 = msg_num[2];
                                            if (msg_num[1] == 0)
                                            {
                                                // Mode 0 takes the highest value in the party; if it
                                                // exceeds the member's own, the offset is added and
                                                // the result capped at 98. Example: own 10, highest
                                                // 15, offset -2 gives 13; offset -6 gives 9, which
                                                // is not above 10 so nothing changes.
                                                local1 = scr_hensu[282 + msg_num[0]];
                                                for (cnt = 0; cnt < 4; cnt++)
                                                {
                                                    if (scr_hensu[262 + cnt] >= 0 && local1 < scr_hensu[282 + scr_hensu[262 + cnt]])
                                                    {
                                                        local1 = scr_hensu[282 + scr_hensu[262 + cnt]];
                                                    }
                                                }
                                                if (local1 > scr_hensu[282 + msg_num[0]])
                                                {
                                                    local1 += local5;
                                                    if (local1 <= scr_hensu[282 + msg_num[0]])
                                                    {
                                                        local1 = -1;
                                                    }
                                                    else if (local1 >= 98)
                                                    {
                                                        local1 = 98;
                                                    }
                                                    local5 = local1;
                                                }
                                                else
                                                {
                                                    local5 = -1;
                                                }
                                            }
                                            else if (msg_num[1] == 1)
                                            {
                                                // Mode 1 copies the value of member msg_num[2]; a
                                                // lower value is refused.
                                                local5 = scr_hensu[282 + local5];
                                                if (local5 < scr_hensu[282 + msg_num[0]])
                                                {
                                                    local5 = -1;
                                                }
                                            }
                                            else
                                            {
                                                // Other modes use msg_num[2] - 1; a value below the
                                                // current is refused, an equal one is accepted.
                                                local5--;
                                                if (local5 < scr_hensu[282 + msg_num[0]])
                                                {
                                                    local5 = -1;
                                                }
                                            }
                                            // An accepted value is stored, then lvup_dat_set and
                                            // magic_master_chk2 run for that member.
                                            if (local5 >= 0)
                                            {
                                                scr_hensu[282 + msg_num[0]] = (short)local5;
                                                lvup_dat_set(msg_num[0], 2);
                                                magic_master_chk2(btl_narabi_idx_get(msg_num[0]));
                                            }
                                        }
                                    }
                                    else if (msg_cmd_str == "YDPLT")
                                    {
                                        yad_plate_flg = (byte)msg_num[0];
                                    }
                                    else if (msg_cmd_str == "MWIN")
                                    {
                                        if (scr_msg_disp_up_flg != msg_num[0])
                                        {
                                            scr_msg_disp_up_flg = (byte)msg_num[0];
                                        }
                                    }
                                    else if (msg_cmd_str == "NIN")
                                    {
                                        type = 0;
                                        for (i = 0; i < STATUS_KCHECK_NOCHECK; i++)
                                        {
                                            if (scr_flg[400 + i] >= 2)
                                            {
                                                type++;
                                            }
                                        }
                                        for (i = 0; i < 18; i++)
                                        {
                                            if (scr_flg[120 + i] == 0)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    else if (msg_cmd_str == "MBIT")
                                    {
                                        // MBIT sets bit n + 1 of the 3-bit field at scr_hensu 582.
                                        sint_bit_set(ref scr_hensu, 582, 3, 0 + msg_num[0] + 1, 1);
                                    }
                                    else if (msg_cmd_str == "CLRSAV")
                                    {
                                        // CLRSAV, once per message through mes_clear_save_flg,
                                        // copies all 901 flags and 1377 variables into mem_flg and
                                        // mem_hensu and then writes fixed values into selected
                                        // entries of the copy.
                                        if (mes_clear_save_flg == 0)
                                        {
                                            for (i = 0; i < 901; i++)
                                            {
                                                mem_flg[i] = (byte)scr_flg[i];
                                            }
                                            for (i = 0; i < 1377; i++)
                                            {
                                                mem_hensu[i] = scr_hensu[i];
                                            }
                                            mem_hensu[3] = 0;
                                            mem_hensu[0] = 0;
                                            mem_hensu[2] = 0;
                                            mem_flg[36] = 0;
                                            mem_hensu[10] = 200;
                                            mem_hensu[11] = 200;
                                            mem_hensu[7] = 1;
                                            mem_hensu[260] = 15;
                                            mem_hensu[229] = 15;
                                            mem_hensu[500] = 0x654;
                                            mem_hensu[0x1f5] = 0x654;
                                            mem_hensu[0x261] = 1;
                                            mem_hensu[90] = 1;
                                            mem_hensu[0x266] = 1;
                                            mem_flg[72] = 1;
                                            mes_clear_save_flg = 1;
                                            // Unlike TKSAV, CLRSAV also raises isEnding.
                                            isEnding = true;
                                        }
                                    }
                                    else if (msg_cmd_str == "TKSAV")
                                    {
                                        // TKSAV makes the same copy but writes its own set of
                                        // fixed values and shares the same once-per-message flag,
                                        // so at most one of the two runs.
                                        if (mes_clear_save_flg == 0)
                                        {
                                            for (i = 0; i < 901; i++)
                                            {
                                                mem_flg[i] = (byte)scr_flg[i];
                                            }
                                            for (i = 0; i < 1377; i++)
                                            {
                                                mem_hensu[i] = scr_hensu[i];
                                            }
                                            mem_hensu[3] = 0;
                                            mem_hensu[0] = 0;
                                            mem_hensu[2] = 0;
                                            mem_flg[36] = 0;
                                            mem_hensu[10] = 200;
                                            mem_hensu[11] = 200;
                                            mem_hensu[7] = 1;
                                            mem_hensu[260] = 1;
                                            mem_hensu[229] = 1;
                                            mem_hensu[500] = 280;
                                            mem_hensu[0x1f5] = 240;
                                            mem_hensu[0x261] = 1;
                                            mem_hensu[0x57] = 1;
                                            mem_flg[0x48] = 1;
                                            mes_clear_save_flg = 1;
                                        }
                                    }
                                    else if (msg_cmd_str == "EVSET")
                                    {
                                        // EVSET stores the next event and its time limit and
                                        // restarts evt_time at 0.
                                        evt_next_kai = msg_num[0];
                                        evt_time = 0;
                                        evt_time_max = msg_num[1];
                                        sftKeyChg2 = 0;
                                    }
                                    else if (msg_cmd_str == "SKLSET")
                                    {
                                        // SKLSET sets the skill bit tested by SKLCHK, and adds the
                                        // skill to the list only when the bit was clear, so it is
                                        // never listed twice.
                                        if (sint_bit_get(scr_hensu, 361 + msg_num[0] * 15, 15, msg_num[1] + 1) == 0)
                                        {
                                            sint_bit_set(ref scr_hensu, 361 + msg_num[0] * 15, 15, msg_num[1] + 1, 1);
                                            have_skill_list_add(msg_num[0], msg_num[1]);
                                        }
                                    }
                                    else if (msg_cmd_str == "EQU_RESET")
                                    {
                                        cnt = msg_num[0];
                                        if (cnt < 4)
                                        {
                                            // EQU_RESET calls item_soubi for members 0-3 only when
                                            // scr_hensu[485 + member] is not negative.
                                            if (scr_hensu[485 + cnt] >= 0)
                                            {
                                                item_soubi(3, 9999, cnt, -1);
                                            }
                                        }
                                    }
                                    else if (msg_cmd_str == "MSG_UP")
                                    {
                                        scr_msg_up_flg = 1;
                                    }
                                    else if (msg_cmd_str == "HALF")
                                    {
                                        // HALF rewrites scr_flg[56] when it differs, or when the
                                        // request is on and the 32-bit value at 231 differs; when
                                        // on, that value is stored too.
                                        if ((scr_flg[56] != msg_num[0]) || ((msg_num[0] >= 1) && (sint_cmp(scr_hensu, 231, msg_num[1]) != 0)))
                                        {
                                            scr_flg[56] = (sbyte)msg_num[0];
                                            if (scr_flg[56] != 0)
                                            {
                                                sint_set(ref scr_hensu, 231, msg_num[1]);
                                            }
                                        }
                                    }
                                    else if (msg_cmd_str == "WIN_PUT")
                                    {
                                        if (scr_msg_win_put_flg != msg_num[0])
                                        {
                                            scr_msg_win_put_flg = (byte)msg_num[0];
                                        }
                                    }
                                    else if (msg_cmd_str == "SH_MSG")
                                    {
                                        // SH_MSG sets not_flip_cnt to 2 on a change to nonzero,
                                        // and while nonzero keeps scr_msg_put_cnt at its maximum
                                        // on every pass.
                                        if (scr_msg_shop_msg_flg != (byte)msg_num[0])
                                        {
                                            scr_msg_shop_msg_flg = (byte)msg_num[0];
                                            if (scr_msg_shop_msg_flg != 0)
                                            {
                                                not_flip_cnt = 2;
                                            }
                                        }
                                        if (scr_msg_shop_msg_flg != 0)
                                        {
                                            scr_msg_put_cnt = scr_msg_cnt_max;
                                        }
                                    }
                                    else if (msg_cmd_str == "ENC_LOK")
                                    {
                                        if (scr_hensu[498] != msg_num[0])
                                        {
                                            scr_hensu[498] = (short)msg_num[0];
                                        }
                                    }
                                    else if (msg_cmd_str == "TRE_LOK")
                                    {
                                        if (scr_hensu[499] != msg_num[0])
                                        {
                                            scr_hensu[499] = (short)msg_num[0];
                                        }
                                    }
                                    else if (msg_cmd_str == "ESCNUM")
                                    {
                                        if (scr_hensu[237] != msg_num[0])
                                        {
                                            scr_hensu[237] = (short)msg_num[0];
                                        }
                                    }
                                    else if (msg_cmd_str == "FUKI")
                                    {
                                        // FUKI is guarded per occurrence by mes_fuki_bit;
                                        // characters 110 and above are ignored but still use up a
                                        // slot.
                                        if ((mes_fuki_bit & (1 << mes_fuki_cnt)) == 0)
                                        {
                                            local3 = msg_num[0];
                                            if (local3 < 110)
                                            {
                                                gchr_fuk[local3] = (short)msg_num[1];
                                                gchr_fuk_mode[local3] = (short)msg_num[2];
                                                gchr_fuk_move_cnt[local3] = 4;
                                            }
                                            mes_fuki_bit |= 1 << (mes_fuki_cnt & 31);
                                            mes_fuki_cnt++;
                                        }
                                    }
                                    else if (msg_cmd_str == "MCKL")
                                    {
                                        // MCKL stops a running move of character msg_num[0],
                                        // clears move_aft_eve if it pointed at it, snaps its
                                        // target position to its current one and resets its z
                                        // state.
                                        if (move_chr_cnt > 0 && (move_chr_chk(msg_num[0]) != -1))
                                        {
                                            if (move_aft_eve == msg_num[0])
                                            {
                                                move_aft_eve = -1;
                                            }
                                            move_chr_kill(msg_num[0]);
                                            if (gchr_object_x[msg_num[0]] != gchr_x[msg_num[0]])
                                            {
                                                gchr_object_x[msg_num[0]] = gchr_x[msg_num[0]];
                                            }
                                            if (gchr_object_y[msg_num[0]] != gchr_y[msg_num[0]])
                                            {
                                                gchr_object_y[msg_num[0]] = gchr_y[msg_num[0]];
                                            }
                                            if (gchr_old_z[msg_num[0]] != 0)
                                            {
                                                gchr_old_z[msg_num[0]] = 0;
                                                gchr_z[msg_num[0]] = 0;
                                                gchr_object_z[msg_num[0]] = gchr_make_z[msg_num[0]];
                                            }
                                        }
                                    }
                                    else if (msg_cmd_str == "MYCS")
                                    {
                                        // MYCS and MYCC register or remove the character with the
                                        // moving-floor control only when it is not or is already
                                        // registered.
                                        if (mov_yuka_ctrl_idx_get(msg_num[0]) == -1)
                                        {
                                            mov_yuka_ctrl_chr_set(msg_num[0]);
                                        }
                                    }
                                    else if (msg_cmd_str == "MYCC")
                                    {
                                        if (mov_yuka_ctrl_idx_get(msg_num[0]) != -1)
                                        {
                                            mov_yuka_ctrl_chr_clr(msg_num[0]);
                                        }
                                    }
                                    else if (msg_cmd_str == "PTRST")
                                    {
                                        gchr_ptn_cnt[msg_num[0]] = gchr_ptn_cnt[msg_num[1]];
                                    }
                                    else if (msg_cmd_str == "BUP")
                                    {
                                        // BUP uses the slot that already shows the number, else
                                        // the first slot holding 0; if neither exists, local4
                                        // stays -1.
                                        local4 = -1;
                                        for (i = 0; i < 4; i++)
                                        {
                                            if (bupOldNum[i] == msg_num[0])
                                            {
                                                local4 = i;
                                            }
                                        }
                                        if (local4 == -1)
                                        {
                                            for (i = 0; i < 4; i++)
                                            {
                                                if (bupOldNum[i] == 0)
                                                {
                                                    local4 = i;
                                                    break;
                                                }
                                            }
                                        }
                                        // A face value of STATUS_KCHECK_NOCHECK turns the request
                                        // into number 0 and leaves the slot's other settings
                                        // alone.
                                        if (msg_num[1] == STATUS_KCHECK_NOCHECK)
                                        {
                                            msg_num[0] = 0;
                                        }
                                        else
                                        {
                                            face_type[local4] = (byte)msg_num[1];
                                            mouse_type[local4] = (byte)msg_num[2];
                                            // x is given in units of 4 pixels: msg_num[3] = 30
                                            // gives bupPosX 120.
                                            bupPosX[local4] = (short)(msg_num[3] * 4);
                                            bupH[local4] = (byte)msg_num[4];
                                        }
                                        // As with h and l, an unchanged number only sets redraw
                                        // bits 513 in cptDrw.
                                        if (bupOldNum[local4] != msg_num[0])
                                        {
                                            bup_set(msg_num[0], local4);
                                        }
                                        else
                                        {
                                            cptDrw |= 513;
                                        }
                                    }
                                    // ootaka_soubi_chk runs after every command that passed the
                                    // mode and number test.
                                    ootaka_soubi_chk();
                                }
                            }
                            help = str_num_idx - 1;
                            break;
                        case 'V':
                            // V takes two digits; vib_time_set runs once per message through
                            // mes_vib_flg, and both digits are consumed in any mode.
                            if (put_cnt >= 65534)
                            {
                                i = System.Convert.ToInt32(menustr.Substring(help, 2));
                                if (mes_vib_flg == 0)
                                {
                                    vib_time_set(i);
                                    mes_vib_flg = 1;
                                }
                            }
                            help++;
                            break;
                        case 'e':
                            // Any e code makes the method return 1.
                            num_len = 1;
                            chr = menu_chars[help];
                            if (chr == '(')
                            {
                                str_num_idx = help + 1;
                                local5 = str_num_get(menustr, str_num_idx, ",)");
                                local4 = str_num_get(menustr, str_num_idx, ",)");
                                local2 = str_num_get(menustr, str_num_idx, ",)");
                                local3 = str_num_get(menustr, str_num_idx, ",)");
                                local1 = str_num_get(menustr, str_num_idx, ",)");
                                help = str_num_idx - 1;
                                // An x or y of -1 is replaced by scr_hensu[234] or [235].
                                if (local4 == -1)
                                {
                                    local4 = scr_hensu[234];
                                }
                                if (local2 == -1)
                                {
                                    local2 = scr_hensu[235];
                                }
                                // Guarded per occurrence by tefe_set_flg and tefe_set_cnt.
                                if (put_cnt >= 65534 && (tefe_set_flg & (1 << tefe_set_cnt)) == 0)
                                {
                                    // An id of 9999 kills the effect held in lock slot n - 1 (n is
                                    // the fifth value) and frees the slot; otherwise
                                    // effect_request starts one and a positive n records it in
                                    // slot n - 1.
                                    if (local5 == 9999)
                                    {
                                        if (tefe_lock_tbl[local1 - 1] >= 0)
                                        {
                                            efe_kill(tefe_lock_tbl[local1 - 1]);
                                            back_shake = false;
                                            tefe_lock_tbl[local1 - 1] = -1;
                                            tefe_lock_cnt--;
                                        }
                                    }
                                    else
                                    {
                                        battle_efe_idx = (short)effect_request(local5, local4, local2, 0, local3);
                                        if (local1 > 0)
                                        {
                                            tefe_lock_tbl[local1 - 1] = battle_efe_idx;
                                            tefe_lock_cnt++;
                                        }
                                    }
                                    tefe_set_flg |= 1 << (tefe_set_cnt & 31);
                                    tefe_set_cnt++;
                                }
                            }
                            break;
                        case 't':
                            str_num_idx = help + 1;
                            // t builds a warp. Defaults are map 207, the tile under character 0
                            // (pixels / 20) and its direction.
                            type = 207;
                            local3 = gchr_x[0] / 20;
                            local2 = gchr_y[0] / 20;
                            local5 = gchr_muki[0];
                            local1 = 0;
                            str_end_cod = '\0';
                            // Tokens until ')': R, U, L and D set direction 0, 1, 2 and 3 and read
                            // one terminator; X and Y read tile numbers.
                            while (str_end_cod != ')')
                            {
                                str_end_cod = menu_chars[str_num_idx];
                                str_num_idx++;
                                switch (str_end_cod)
                                {
                                    case 'R':
                                        local5 = 0;
                                        str_end_cod = menu_chars[str_num_idx];
                                        str_num_idx++;
                                        local1 = 1;
                                        break;
                                    case 'U':
                                        local5 = 1;
                                        str_end_cod = menu_chars[str_num_idx];
                                        str_num_idx++;
                                        local1 = 1;
                                        break;
                                    case 'X':
                                        local3 = str_num_get(menustr, str_num_idx, ",)");
                                        local1 = 1;
                                        break;
                                    case 'Y':
                                        local2 = str_num_get(menustr, str_num_idx, ",)");
                                        local1 = 1;
                                        break;
                                    case '0':
                                        // A token starting "0x" is parsed from its '0' and becomes
                                        // the map number.
                                        chr = menu_chars[str_num_idx];
                                        i1 = str_num_get(menustr, str_num_idx - 1, ",)");
                                        if (chr == 'x')
                                        {
                                            type = i1;
                                        }
                                        break;
                                    case 'D':
                                        local5 = 3;
                                        str_end_cod = menu_chars[str_num_idx];
                                        str_num_idx++;
                                        local1 = 1;
                                        break;
                                    case 'L':
                                        local5 = 2;
                                        str_end_cod = menu_chars[str_num_idx];
                                        str_num_idx++;
                                        local1 = 1;
                                        break;
                                }
                            }
                            help = str_num_idx - 1;
                            // Once per message through mes_worp_flg, the tiles are turned back
                            // into pixels: X12 gives worpPosX 240.
                            if (put_cnt >= 65534 && (mes_worp_flg == 0))
                            {
                                worpPosX = local3 * 20;
                                worpPosY = local2 * 20;
                                worpMuki = (byte)local5;
                                worpMap = (short)type;
                                worpFlg = 2;
                                mes_worp_flg = 1;
                                // When scr_flg[53] is 1, the target comes from map_escape_tbl row
                                // scr_hensu[229] instead, and scr_flg[53] becomes 2.
                                if (scr_flg[53] == 1)
                                {
                                    // A first column of 9999 means the row points at a run of
                                    // map_escape_ex_tbl entries: start in column 1, count in
                                    // column 2, searched for the entry whose index plus 1 equals
                                    // scr_hensu[237].
                                    if (map_escape_tbl[(int)scr_hensu[229]][0] == 9999)
                                    {
                                        type = map_escape_tbl[(int)scr_hensu[229]][1];
                                        for (local1 = 0; local1 < map_escape_tbl[(int)scr_hensu[229]][2]; local1++)
                                        {
                                            if ((map_escape_ex_idx_tbl[type + local1] + 1) == scr_hensu[237])
                                            {
                                                break;
                                            }
                                        }
                                        if (local1 < map_escape_tbl[(int)scr_hensu[229]][2])
                                        {
                                            worpMap = (short)(map_escape_ex_tbl[type + local1][0] << 2);
                                            worpPosX = map_escape_ex_tbl[type + local1][1] * 20;
                                            worpPosY = map_escape_ex_tbl[type + local1][2] * 20;
                                            if (map_escape_ex_tbl[type + local1][3] >= 0)
                                            {
                                                scr_hensu[229] = map_escape_ex_tbl[type + local1][3];
                                            }
                                        }
                                        else
                                        {
                                            // With no match, the warp goes to the current map at
                                            // character 0's current position and direction.
                                            worpMap = (short)(scr_hensu[260] << 2);
                                            worpPosX = gchr_x[0];
                                            worpPosY = gchr_y[0];
                                            worpMuki = gchr_muki[0];
                                        }
                                    }
                                    else
                                    {
                                        worpMap = (short)(map_escape_tbl[(int)scr_hensu[229]][0] << 2);
                                        worpPosX = map_escape_tbl[(int)scr_hensu[229]][1] * 20;
                                        worpPosY = map_escape_tbl[(int)scr_hensu[229]][2] * 20;
                                        // A non-negative fourth column replaces scr_hensu[229].
                                        if (map_escape_tbl[(int)scr_hensu[229]][3] >= 0)
                                        {
                                            scr_hensu[229] = map_escape_tbl[(int)scr_hensu[229]][3];
                                        }
                                    }
                                    scr_flg[53] = 2;
                                }
                                else if (scr_flg[62] != 0)
                                {
                                    worpPosX = scr_hensu[234];
                                    worpPosY = scr_hensu[235];
                                    worpMuki = (byte)scr_hensu[236];
                                    scr_flg[53] = 3;
                                }
                                if (scr_hensu[245] != 9999)
                                {
                                    flg_eve_sys_set(scr_hensu[245]);
                                }
                            }
                            break;
                        case 'm':
                            num1 = new int[2];
                            aft_eve_flg = 0;
                            pc_step_flg = 0;
                            cmd_cnt = 0;
                            // m builds a movement script: a character id, then one or more
                            // parenthesised segments joined by '+(', each becoming one waypoint in
                            // the wk_move arrays indexed by type.
                            str_num_idx = help;
                            local4 = (local2 = (type = 0));
                            // The character id is read up to '('.
                            local1 = str_num_get(menustr, str_num_idx, "(");
                            loop_flg = true;
                            while (loop_flg)
                            {
                                if (type == 0)
                                {
                                    // Ids 200 and 201 start from the stored scroll position of v2
                                    // slot 0 at speed 6 and move the view there; other ids start
                                    // at that character's position and speed.
                                    if (local1 == 200 || local1 == 201)
                                    {
                                        wk_move_pos_x[type] = (short)v2_scr_x[0];
                                        view_x = (view_object_x = wk_move_pos_x[type]);
                                        wk_move_pos_y[type] = (short)v2_scr_y[0];
                                        view_y = (view_object_y = wk_move_pos_y[type]);
                                        wk_move_spd[type] = 6;
                                    }
                                    else
                                    {
                                        wk_move_pos_x[type] = gchr_x[local1];
                                        wk_move_pos_y[type] = gchr_y[local1];
                                        wk_move_spd[type] = gchr_spd[local1];
                                    }
                                }
                                else
                                {
                                    // Later segments inherit the previous waypoint's position and
                                    // speed, so offsets such as R2 are relative to it.
                                    wk_move_pos_x[type] = wk_move_pos_x[type - 1];
                                    wk_move_pos_y[type] = wk_move_pos_y[type - 1];
                                    wk_move_spd[type] = wk_move_spd[type - 1];
                                }
                                // Direction 127 stays unless a bare R, U, L or D sets 0 to 3.
                                wk_move_muki[type] = 127;
                                wk_move_ang[type] = 0;
                                wk_move_wait[type] = 0;
                                wk_move_jmp[type] = 0;
                                wk_move_flg_set[type] = (wk_move_flg_clr[type] = 0);
                                wk_move_pyon_cnt[type] = 0;
                                wk_move_pyon_rot[type] = 0;
                                wk_move_ang_cnt[type] = 0;
                                wk_move_pru_cnt[type] = 0;
                                wk_move_efe_para[type][0] = 0;
                                wk_move_snd_para[type][0] = STATUS_KCHECK_NOCHECK;
                                for (i3 = 0; i3 < 1; i3++)
                                {
                                    wk_move_fset_para[type][i3][0] = -1;
                                    wk_move_hset_para[type][i3][0] = -1;
                                }
                                for (i3 = 0; i3 < 2; i3++)
                                {
                                    num1[i3] = 0;
                                }
                                for (i3 = 0; i3 < 1; i3++)
                                {
                                    wk_move_cmd_para[type][i3][0] = 0;
                                }
                                cmd_cnt = 0;
                                // After a PC segment, a segment with position 0,0 and the jump bit
                                // is added; str_end_cod is still ')', so it reads no tokens.
                                if (pc_step_flg != 0)
                                {
                                    pc_step_flg = 0;
                                    wk_move_pos_x[type] = 0;
                                    wk_move_pos_y[type] = 0;
                                    wk_move_jmp[type] = 1;
                                }
                                else
                                {
                                    str_end_cod = '\0';
                                }
                                // Tokens are read until a terminator ')' is taken.
                                while (str_end_cod != ')')
                                {
                                    chr = menu_chars[str_num_idx];
                                    str_num_idx++;
                                    switch (chr)
                                    {
                                        case 'C':
                                            i1 = str_num_get(menustr, str_num_idx, ",)");
                                            // C, H, Q and T set or clear bits 32, 31, 64 and 256
                                            // of the waypoint flags: 1 goes to the set mask, any
                                            // other value to the clear mask.
                                            if (i1 == 1)
                                            {
                                                wk_move_flg_set[type] |= 32;
                                            }
                                            else
                                            {
                                                wk_move_flg_clr[type] |= 32;
                                            }
                                            break;
                                        case 'D':
                                            // D, L, R and U followed by a number move by whole
                                            // tiles of 20 pixels plus the fraction str_num_dec *
                                            // 20 / str_num_car; bare, they set a direction.
                                            // Example: D2 with a fraction of 1/2 adds 50 to y.
                                            if (menu_chars[str_num_idx] != ',' && (menu_chars[str_num_idx] != ')'))
                                            {
                                                i6 = str_num_get(menustr, str_num_idx, ",)");
                                                wk_move_pos_y[type] += (short)(i6 * 20);
                                                wk_move_pos_y[type] += (short)(str_num_dec * 20 / str_num_car);
                                            }
                                            else
                                            {
                                                wk_move_muki[type] = 3;
                                                str_end_cod = menu_chars[str_num_idx];
                                                str_num_idx++;
                                            }
                                            break;
                                        case 'F':
                                            // F jumps to the position at scr_hensu 610 and 611
                                            // facing scr_hensu[483], and sets quick_save_flg to 2.
                                            wk_move_pos_x[type] = scr_hensu[610];
                                            wk_move_pos_y[type] = scr_hensu[611];
                                            wk_move_muki[type] = (byte)scr_hensu[483];
                                            wk_move_jmp[type] = 1;
                                            str_end_cod = menu_chars[str_num_idx];
                                            str_num_idx++;
                                            quick_save_flg = 2;
                                            break;
                                        case 'G':
                                            code_chr = menu_chars[str_num_idx];
                                            str_num_idx++;
                                            // G direction numbering differs from the bare-letter
                                            // one: U 0, R 1, D 2, L 3, with an optional count.
                                            if (code_chr == 'R')
                                            {
                                                wk_move_ang[type] = 1;
                                            }
                                            else if (code_chr == 'L')
                                            {
                                                wk_move_ang[type] = 3;
                                            }
                                            else if (code_chr == 'U')
                                            {
                                                wk_move_ang[type] = 0;
                                            }
                                            else if (code_chr == 'D')
                                            {
                                                wk_move_ang[type] = 2;
                                            }
                                            if (menu_chars[str_num_idx] != ',' && (menu_chars[str_num_idx] != ')'))
                                            {
                                                wk_move_ang_cnt[type] = (byte)str_num_get(menustr, str_num_idx, ",)");
                                            }
                                            else
                                            {
                                                str_end_cod = menu_chars[str_num_idx];
                                                str_num_idx++;
                                            }
                                            break;
                                        case 'H':
                                            i1 = str_num_get(menustr, str_num_idx, ",)");
                                            if (i1 == 1)
                                            {
                                                wk_move_flg_set[type] |= int.MinValue;
                                            }
                                            else
                                            {
                                                wk_move_flg_clr[type] |= int.MinValue;
                                            }
                                            break;
                                        case 'J':
                                            // J marks the waypoint as a jump and sets
                                            // quick_save_flg to 2.
                                            wk_move_jmp[type] = 1;
                                            str_end_cod = menu_chars[str_num_idx];
                                            str_num_idx++;
                                            quick_save_flg = 2;
                                            break;
                                        case 'K':
                                            wk_move_pyon_rot[type] = (byte)str_num_get(menustr, str_num_idx, ",)");
                                            break;
                                        case 'L':
                                            if (menu_chars[str_num_idx] != ',' && (menu_chars[str_num_idx] != ')'))
                                            {
                                                i1 = str_num_get(menustr, str_num_idx, ",)");
                                                wk_move_pos_x[type] -= (short)(i1 * 20);
                                                wk_move_pos_x[type] -= (short)(str_num_dec * 20 / str_num_car);
                                            }
                                            else
                                            {
                                                wk_move_muki[type] = 2;
                                                str_end_cod = menu_chars[str_num_idx];
                                                str_num_idx++;
                                            }
                                            break;
                                        case 'P':
                                            code_chr = menu_chars[str_num_idx];
                                            // PC and PO start at character 0's position (PO also
                                            // jumps, PC adds the extra segment), PR reads a count
                                            // into wk_move_pru_cnt, and a plain P number reads
                                            // wk_move_pyon_cnt.
                                            if (code_chr == 'C')
                                            {
                                                pc_step_flg = 1;
                                                wk_move_pos_x[type] = gchr_x[0];
                                                wk_move_pos_y[type] = gchr_y[0];
                                                str_num_idx++;
                                                str_end_cod = menu_chars[str_num_idx];
                                                str_num_idx++;
                                            }
                                            else if (code_chr == 'O')
                                            {
                                                wk_move_pos_x[type] = gchr_x[0];
                                                wk_move_pos_y[type] = gchr_y[0];
                                                wk_move_jmp[type] = 1;
                                                str_num_idx++;
                                                str_end_cod = menu_chars[str_num_idx];
                                                str_num_idx++;
                                            }
                                            else if (code_chr == 'R')
                                            {
                                                str_num_idx++;
                                                wk_move_pru_cnt[type] = (byte)str_num_get(menustr, str_num_idx, ",)");
                                            }
                                            else
                                            {
                                                wk_move_pyon_cnt[type] = (byte)str_num_get(menustr, str_num_idx, ",)");
                                            }
                                            break;
                                        case 'Q':
                                            i1 = str_num_get(menustr, str_num_idx, ",)");
                                            if (i1 == 1)
                                            {
                                                wk_move_flg_set[type] |= 64;
                                            }
                                            else
                                            {
                                                wk_move_flg_clr[type] |= 64;
                                            }
                                            break;
                                        case 'R':
                                            if (menu_chars[str_num_idx] != ',' && (menu_chars[str_num_idx] != ')'))
                                            {
                                                i1 = str_num_get(menustr, str_num_idx, ",)");
                                                wk_move_pos_x[type] += (short)(i1 * 20);
                                                wk_move_pos_x[type] += (short)(str_num_dec * 20 / str_num_car);
                                            }
                                            else
                                            {
                                                wk_move_muki[type] = 0;
                                                str_end_cod = menu_chars[str_num_idx];
                                                str_num_idx++;
                                            }
                                            break;
                                        case 'S':
                                            wk_move_spd[type] = (short)str_num_get(menustr, str_num_idx, ",)");
                                            break;
                                        case 'T':
                                            i1 = str_num_get(menustr, str_num_idx, ",)");
                                            if (i1 == 1)
                                            {
                                                wk_move_flg_set[type] |= 0x100;
                                            }
                                            else
                                            {
                                                wk_move_flg_clr[type] |= 256;
                                            }
                                            break;
                                        case 'U':
                                            if (menu_chars[str_num_idx] != ',' && (menu_chars[str_num_idx] != ')'))
                                            {
                                                i6 = str_num_get(menustr, str_num_idx, ",)");
                                                wk_move_pos_y[type] -= (short)(i6 * 20);
                                                wk_move_pos_y[type] -= (short)(str_num_dec * 20 / str_num_car);
                                            }
                                            else
                                            {
                                                wk_move_muki[type] = 1;
                                                str_end_cod = menu_chars[str_num_idx];
                                                str_num_idx++;
                                            }
                                            break;
                                        case 'V':
                                            // V places the waypoint just past a screen edge: VR
                                            // sets x to scr_x + scr_put_dot_size_x plus n tiles,
                                            // VL to scr_x - 20 minus n tiles; VU and VD do the
                                            // same on y.
                                            code_chr = menu_chars[str_num_idx];
                                            str_num_idx++;
                                            i7 = str_num_get(menustr, str_num_idx, ",)");
                                            if (code_chr == 'R')
                                            {
                                                wk_move_pos_x[type] = (short)(scr_x + scr_put_dot_size_x);
                                                wk_move_pos_x[type] += (short)(i7 * 20);
                                                wk_move_pos_x[type] += (short)(str_num_dec * 20 / str_num_car);
                                            }
                                            else if (code_chr == 'U')
                                            {
                                                wk_move_pos_y[type] = (short)(scr_y - 20);
                                                wk_move_pos_y[type] -= (short)(i7 * 20);
                                                wk_move_pos_y[type] -= (short)(str_num_dec * 20 / str_num_car);
                                            }
                                            else if (code_chr == 'L')
                                            {
                                                wk_move_pos_x[type] = (short)(scr_x - 20);
                                                wk_move_pos_x[type] -= (short)(i7 * 20);
                                                wk_move_pos_x[type] -= (short)(str_num_dec * 20 / str_num_car);
                                            }
                                            else if (code_chr == 'D')
                                            {
                                                wk_move_pos_y[type] = (short)(scr_y + scr_put_dot_size_y);
                                                wk_move_pos_y[type] += (short)(i7 * 20);
                                                wk_move_pos_y[type] += (short)(str_num_dec * 20 / str_num_car);
                                            }
                                            break;
                                        case 'W':
                                            wk_move_wait[type] = (short)str_num_get(menustr, str_num_idx, ",)");
                                            break;
                                        case 'X':
                                            i1 = str_num_get(menustr, str_num_idx, ",)");
                                            // X and Y set absolute tiles; 255 means character 0's
                                            // own coordinate.
                                            if (i1 != 255)
                                            {
                                                wk_move_pos_x[type] = (short)(i1 * 20);
                                                wk_move_pos_x[type] += (short)(str_num_dec * 20 / str_num_car);
                                            }
                                            else
                                            {
                                                wk_move_pos_x[type] = gchr_x[0];
                                            }
                                            break;
                                        case 'Y':
                                            i6 = str_num_get(menustr, str_num_idx, ",)");
                                            if (i6 != 255)
                                            {
                                                wk_move_pos_y[type] = (short)(i6 * 20);
                                                wk_move_pos_y[type] += (short)(str_num_dec * 20 / str_num_car);
                                            }
                                            else
                                            {
                                                wk_move_pos_y[type] = gchr_y[0];
                                            }
                                            break;
                                        case '*':
                                            // '*' sub-codes fill the per-waypoint parameter sets;
                                            // D, U and F share counter num1[0] while H uses
                                            // num1[1], and both reset for each segment.
                                            code_chr = menu_chars[str_num_idx];
                                            str_num_idx++;
                                            switch (code_chr)
                                            {
                                                case 'E':
                                                    scr_eve_move_para_set(menustr, menu_chars, code_chr, type, 0, 5);
                                                    break;
                                                case 'M':
                                                    i7 = str_num_get(menustr, str_num_idx, ",)");
                                                    // M splits one number into two bytes: 1203 stores 12
                                                    // and 3.
                                                    wk_move_snd_para[type][0] = (byte)((i7 / 100) & 255);
                                                    wk_move_snd_para[type][1] = (byte)((i7 % 100) & 255);
                                                    break;
                                                case 'D':
                                                case 'U':
                                                    scr_eve_move_para_set(menustr, menu_chars, code_chr, type, num1[0], 1);
                                                    num1[0] += 1;
                                                    break;
                                                case 'F':
                                                    scr_eve_move_para_set(menustr, menu_chars, code_chr, type, num1[0], 2);
                                                    num1[0] += 1;
                                                    break;
                                                case 'H':
                                                    scr_eve_move_para_set(menustr, menu_chars, code_chr, type, num1[1], 2);
                                                    num1[1]++;
                                                    break;
                                                case 'V':
                                                    i7 = str_num_get(menustr, str_num_idx, ",)");
                                                    // V adds a code and value pair at cmd_cnt, which
                                                    // also resets for each segment.
                                                    wk_move_cmd_para[type][cmd_cnt][0] = (short)code_chr;
                                                    wk_move_cmd_para[type][cmd_cnt][1] = (short)i7;
                                                    cmd_cnt++;
                                                    break;
                                            }
                                            break;
                                    }
                                }
                                // A real character (id below 110) that must move gets speed 6 if
                                // its speed is still 0.
                                if (local1 < 110)
                                {
                                    if (wk_move_pos_x[type] != gchr_x[local1] || wk_move_pos_y[type] != gchr_y[local1])
                                    {
                                        if (wk_move_spd[type] == 0)
                                        {
                                            wk_move_spd[type] = 6;
                                        }
                                    }
                                }
                                type++;
                                flg = true;
                                // After a segment, '+(' starts another, '+E' and '+A' skip four
                                // characters and set local2 (E also sets aft_eve_flg), '+L' skips
                                // four and sets local4; anything else, or the end of the string,
                                // ends the script.
                                while (flg)
                                {
                                    if (pc_step_flg != 0)
                                    {
                                        flg = false;
                                    }
                                    else if (str_num_idx >= str_len)
                                    {
                                        loop_flg = (flg = false);
                                    }
                                    else
                                    {
                                        chr = menu_chars[str_num_idx];
                                        if (chr == '+')
                                        {
                                            chr = menu_chars[str_num_idx + 1];
                                            switch (chr)
                                            {
                                                case '(':
                                                    str_num_idx += 2;
                                                    flg = false;
                                                    break;
                                                case 'E':
                                                    aft_eve_flg = 1;
                                                    str_num_idx += 4;
                                                    local2 = 1;
                                                    break;
                                                case 'A':
                                                    str_num_idx += 4;
                                                    local2 = 1;
                                                    break;
                                                case 'L':
                                                    str_num_idx += 4;
                                                    local4 = 1;
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            loop_flg = (flg = false);
                                        }
                                    }
                                }
                            }
                            // Same as help = str_num_idx - 1, so the loop resumes after the
                            // script.
                            help += (str_num_idx - help - 1);
                            if (put_cnt >= 65534)
                            {
                                // In action modes the waypoints are copied into the move slot that
                                // move_chr_make_idx_get returns for the character; a negative slot
                                // drops the script.
                                move_idx = move_chr_make_idx_get(local1);
                                if (move_idx >= 0)
                                {
                                    if (aft_eve_flg != 0)
                                    {
                                        move_aft_eve = local1;
                                    }
                                    // local2 marks the move as active and local4 as looping, with
                                    // move_lop_chr recording the character.
                                    move_act_flg |= local2;
                                    move_lop_flg[move_idx] = local4;
                                    if (local4 != 0)
                                    {
                                        move_lop_chr = local1;
                                    }
                                    move_wait_time[move_idx] = 0;
                                    move_pos_idx[move_idx] = 0;
                                    // The segment count type becomes the waypoint count, and
                                    // playback starts at waypoint 0 with no wait.
                                    move_pos_cnt[move_idx] = type;
                                    if (local1 < 110)
                                    {
                                        move_chr_spd_mem[move_idx] = gchr_spd[local1];
                                    }
                                    else if (local1 == 200 || local1 == 201)
                                    {
                                        // Ids 200 and 201 turn on scr_flg[13], as VLOCK does.
                                        scr_flg[13] = 1;
                                    }
                                    // Each waypoint gets new inner arrays filled element by
                                    // element, so the next script can reuse the wk_move buffers
                                    // without changing this slot.
                                    for (cnt = 0; cnt < type; cnt++)
                                    {
                                        move_pos_x[move_idx][cnt] = wk_move_pos_x[cnt];
                                        move_pos_y[move_idx][cnt] = wk_move_pos_y[cnt];
                                        move_spd[move_idx][cnt] = wk_move_spd[cnt];
                                        move_ang[move_idx][cnt] = wk_move_ang[cnt];
                                        move_ang_cnt[move_idx][cnt] = wk_move_ang_cnt[cnt];
                                        move_muki[move_idx][cnt] = wk_move_muki[cnt];
                                        move_wait[move_idx][cnt] = wk_move_wait[cnt];
                                        move_jmp[move_idx][cnt] = wk_move_jmp[cnt];
                                        move_flg_set[move_idx][cnt] = wk_move_flg_set[cnt];
                                        move_flg_clr[move_idx][cnt] = wk_move_flg_clr[cnt];
                                        move_pyon_cnt[move_idx][cnt] = wk_move_pyon_cnt[cnt];
                                        move_pyon_rot[move_idx][cnt] = wk_move_pyon_rot[cnt];
                                        move_pru_cnt[move_idx][cnt] = wk_move_pru_cnt[cnt];
                                        move_efe_para[move_idx][cnt] = new byte[5];
                                        for (i7 = 0; i7 < 5; i7++)
                                        {
                                            move_efe_para[move_idx][cnt][i7] = wk_move_efe_para[cnt][i7];
                                        }
                                        move_snd_para[move_idx][cnt] = new byte[2];
                                        for (i7 = 0; i7 < 2; i7++)
                                        {
                                            move_snd_para[move_idx][cnt][i7] = wk_move_snd_para[cnt][i7];
                                        }
                                        for (i8 = 0; i8 < 1; i8++)
                                        {
                                            move_fset_para[move_idx][cnt][i8] = new short[2];
                                            for (i7 = 0; i7 < 2; i7++)
                                            {
                                                move_fset_para[move_idx][cnt][i8][i7] = wk_move_fset_para[cnt][i8][i7];
                                            }
                                            move_hset_para[move_idx][cnt][i8] = new short[2];
                                            for (i7 = 0; i7 < 2; i7++)
                                            {
                                                move_hset_para[move_idx][cnt][i8][i7] = wk_move_hset_para[cnt][i8][i7];
                                            }
                                        }
                                        for (i8 = 0; i8 < 1; i8++)
                                        {
                                            move_cmd_para[move_idx][cnt][i8] = new short[2];
                                            for (i7 = 0; i7 < 2; i7++)
                                            {
                                                move_cmd_para[move_idx][cnt][i8][i7] = wk_move_cmd_para[cnt][i8][i7];
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case 'y':
                            chr = menu_chars[help];
                            if (chr == '(')
                            {
                                str_num_idx = help + 1;
                                // y takes "(n)" and calls hen_gold_add once per message through
                                // mes_gold_flg.
                                local4 = str_num_get(menustr, str_num_idx, ",)");
                                help = str_num_idx - 1;
                                if (put_cnt >= 65534 && (mes_gold_flg == 0))
                                {
                                    hen_gold_add(local4);
                                    mes_gold_flg = 1;
                                }
                            }
                            break;
                        case 'T':
                            // Any T code makes the method return 1.
                            num_len = 1;
                            chr = menu_chars[help];
                            if (chr == '(')
                            {
                                str_num_idx = help + 1;
                                local5 = str_num_get(menustr, str_num_idx, ",)");
                                local4 = str_num_get(menustr, str_num_idx, ",)");
                                local2 = str_num_get(menustr, str_num_idx, ",)");
                                local3 = str_num_get(menustr, str_num_idx, ",)");
                                local1 = str_num_get(menustr, str_num_idx, ",)");
                                i1 = str_num_get(menustr, str_num_idx, ",)");
                                i6 = str_num_get(menustr, str_num_idx, ",)");
                                help = str_num_idx - 1;
                                // T reads seven values and fills a free top-message entry, once
                                // per occurrence through top_msg_set_flg.
                                if (put_cnt >= 65534 && (top_msg_set_flg & (1 << top_msg_set_cnt)) == 0)
                                {
                                    ret = get_top_msg_idx();
                                    if (ret >= 0)
                                    {
                                        top_msg_tbl[ret][0] = (short)local5;
                                        top_msg_tbl[ret][1] = (short)local4;
                                        // Column 2 holds the entry's own index, and columns 6 and
                                        // 7 both start at the seventh value.
                                        top_msg_tbl[ret][2] = (short)ret;
                                        top_msg_tbl[ret][3] = (short)local3;
                                        top_msg_tbl[ret][4] = (short)local1;
                                        top_msg_tbl[ret][5] = (short)i1;
                                        top_msg_tbl[ret][7] = (top_msg_tbl[ret][6] = (short)i6);
                                        top_msg_tbl_cnt++;
                                        top_msg_set_flg |= 1 << (top_msg_set_cnt & 31);
                                        top_msg_set_cnt++;
                                    }
                                }
                            }
                            break;
                        case 'd':
                            // d sets gamPha to 5 in every mode.
                            gamPha = 5;
                            break;
                    }
                    break;
                default:
                    // Any other character is plain text; it is appended to msg and counted in
                    // MesCnt, which is what the put_cnt limit measures.
                    sb.Append(msg);
                    sb.Append(c);
                    msg = sb.ToString();
                    sb.Length = 0;
                    MesCnt++;
                    break;
            }
            // Character-by-character drawing happens only with colour 0 (not centring) and either
            // bit 15 of put_flg or a typewriter count; otherwise text waits for a newline, C, B or
            // the end.
            if (((put_flg > 0) && (col_type == 0)) || ((put_cnt < 65534) && (col_type == 0)))
            {
                if (put_cnt != 65534 && msg.Length > 0)
                {
                    // The text is drawn while MesCnt has not passed put_cnt. Example: put_cnt 3 on
                    // "abcd" draws a, b and c, then stops.
                    if ((put_cnt == 65535) || (MesCnt <= put_cnt))
                    {
                        sb.Append(tmpstr);
                        sb.Append(msg);
                        tmpstr = sb.ToString();
                        sb.Length = 0;
                        code_string_draw(msg, x, y + put_ofs_y, EventChk, col_type, bg_type);
                        x += font.stringWidth(msg);
                        msg = string.Empty;
                        // Stopping on the limit skips help++, so even on the last character the
                        // method returns 0, not -1.
                        if ((put_cnt != 65535) && (MesCnt == put_cnt))
                        {
                            break;
                        }
                    }
                    else if (MesCnt > put_cnt)
                    {
                        // Once past the limit, for example put_cnt 0, the text is dropped and the
                        // scan stops.
                        msg = string.Empty;
                        break;
                    }
                }
            }
        }
        // code_str_w gets x before the final flush, so text still pending in msg is not counted.
        code_str_w = x;
        // Any text still pending is drawn unless in 65534 mode; in centring mode the typewriter
        // limit did not apply to it.
        if (put_cnt != 65534 && msg.Length > 0)
        {
            code_string_draw(msg, x, y + put_ofs_y, EventChk, col_type, bg_type);
        }
        // 1 for E, e or T; otherwise -1 when the whole string was read and 0 when len or put_cnt
        // stopped it early.
        if (num_len != 0)
        {
            return num_len;
        }
        if (help >= str_len)
        {
            return -1;
        }
        return 0;
    }
}

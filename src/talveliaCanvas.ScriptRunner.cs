/*
 * Runs one step of an event script interpreter that works on the byte buffer scr_data together
 * with the shared tables scr_flg and scr_hensu. While a message is active (scr_msg_idx is not -1
 * or scr_msg_wait is nonzero), it reads message bytes into the per-line strings scr_msg and a_msg
 * and handles the inline escape and command sequences. It then acts on the scr_msg_wait state it
 * reached: choice input, effects, flushing command-only pages, or advancing the page. Otherwise it
 * decodes opcodes at scr_idx through get_scr_code until one stops the loop or starts a message,
 * which the message path then takes over on later calls.
 */
using System.Runtime .CompilerServices;
using System.Text ;
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour {
        /// <summary>
        /// mode 1 lets the text loop read every pending byte in one call. With mode 0, more than
        /// one byte is read per call only when scr_msg_spd and scr_msg_wait_cnt are both zero, and
        /// mode 0 is also the only mode that handles input and the wait states. The method returns
        /// 1 when it does nothing, after the message path, and on the skip and history key exits.
        /// It returns 0 after running opcodes.
        /// </summary>
        public int scr_go(int mode) {
            int code;
            int nextCode;
            int lineCount;
            int idx;
            int arg1;
            int arg2;
            int arg3;
            int arg4;
            int arg5;
            int result;
            int ret;
            string msg_str;
            int msgStart;
            int msgLen;
            int clearLine;
            int noText;
            int allJump;
            int hasCmd;
            int topState;
            int msgProcessed;
            int again;
            int endCmd;
            int nameCmd;
            int digit;
            int op;
            int tblAdr;
            int idxAdr;
            int tblIdx;
            int stop;
            int actId;
            int makeBase;
            int actIdx;
            int itemType;
            int itemNo;
            int itemNum;
            int gold;
            int mapItemNum;
            int tboxNo;
            int mapItemCnt;
            byte valid;
            bool debugOk;
            bool decided;
            // Scratch buffer shared by several concatenations below. Each user resets it with
            // Length = 0 right after ToString, so it has to be empty again before the next use.
            StringBuilder builder = new StringBuilder ();

            // clearLine is set by a digit escape and consumed by the next zero byte. That zero
            // byte then wipes the current line instead of moving to the next one, and clearLine
            // resets to 0 either way.
            clearLine = 0;
            // result starts at 1, so any call that skips both paths, or returns early, reports 1.
            result = 1;
            msg_str = string .Empty ;
            ret = 0;
            // Nothing in the method runs unless evt_next_kai is -1. Any other value falls through
            // to return 1 with no state changed.
            if (evt_next_kai == -1) {
                // A message counts as active either while bytes remain to read (scr_msg_idx not
                // -1) or while a wait state is still pending after the read position has been
                // dropped to -1.
                if (scr_msg_idx != -1 || scr_msg_wait != 0) {
                    // While map_name_pha is nonzero and scr_flg[73] is clear, message work is held
                    // back. An effect in progress is stepped with disp_efe_ctrl until its bit 128
                    // is set, and then efe_draw_flg is cleared on the following call.
                    if (map_name_pha != 0 && scr_flg[73] == 0) {
                        if (efe_draw_flg != 0) {
                            if ((efe_draw_flg & 128) == 0) {
                                disp_efe_ctrl ();
                                return result;
                            }
                            efe_draw_flg = 0;
                        }
                        return result;
                    }
                    // The outer loop runs a second time only when a page ends in wait state 6.
                    // That page's commands are run and the next message is loaded right away,
                    // without showing an empty page.
                    do {
                        // Per-page tracking. allJump stays 1 only if every command on the page
                        // starts with byte 106. noText stays 1 until a visible character arrives.
                        // hasCmd records that any command was seen. Together they pick wait 1, 4
                        // or 6 when the page ends.
                        allJump = 1;
                        noText = 1;
                        hasCmd = 0;
                        msgProcessed = 0;
                        topState = 0;
                        // Inner loop: each pass handles one token at scr_msg_idx, which is a line
                        // end, a character, an escape or a command.
                        do {
                            if (scr_msg_idx != -1) {
                                code = scr_data[scr_msg_idx] & 0xFF;
                                // A 255 byte followed by a byte of 252 or more ends the message
                                // block. The position is kept in scr_msg_idx_mem, the read index
                                // becomes -1, and wait 1 is set unless old_scr_msg_wait says a
                                // wait was just served.
                                if (code == 255 && (scr_data[scr_msg_idx + 1] & 0xFF) >= 252) {
                                    if (old_scr_msg_wait == 0) {
                                        scr_msg_wait = 1;
                                    }
                                    scr_msg_idx_mem = scr_msg_idx;
                                    scr_msg_idx = -1;
                                }
                                // Tokens are consumed only while no wait is pending. Once a token
                                // sets scr_msg_wait, the loop condition stops reading.
                                if (scr_msg_idx != -1 && scr_msg_wait == 0) {
                                    msgProcessed = 1;
                                    // Counts down once for each token processed. The 30 loaded by
                                    // the pause escape keeps the mode-0 loop to one token per call
                                    // until it reaches zero.
                                    if (scr_msg_wait_cnt != 0) {
                                        scr_msg_wait_cnt--;
                                    }
                                    if (code == 0) {
                                        if (old_scr_msg_wait == 0) {
                                            if (scr_msg_line < 4) {
                                                if (clearLine == 0) {
                                                    scr_msg_line++;
                                                } else {
                                                    scr_msg[scr_msg_line] = string .Empty ;
                                                    a_msg[scr_msg_line].Remove(0, a_msg[scr_msg_line].Length);
                                                    if (scr_msg_line == 0) {
                                                        noText = 1;
                                                        hasCmd = 0;
                                                        msgProcessed = 0;
                                                        allJump = 1;
                                                    }
                                                }
                                            } else {
                                                scr_msg_wait = 1;
                                            }
                                        }
                                        scr_msg_idx++;
                                        clearLine = 0;
                                    } else {
                                        // msgStart records where this token began, so that a
                                        // pending top message can rewind to it and re-read the
                                        // token after the current page is flushed.
                                        msg_str = string .Empty ;
                                        msgLen = 0;
                                        msgStart = scr_msg_idx;
                                        scr_msg_idx++;
                                        nextCode = scr_data[scr_msg_idx] & 0xFF;
                                        // A byte in 128..159 or 224 and above is a Shift-JIS lead
                                        // byte. It is decoded together with the following byte as
                                        // one character counting length 1, and both bytes are
                                        // consumed.
                                        if (code >= 128 && (code < 160 || code >= 224)) {
                                            msg_str = SJIS2UTF .SJIS2UTF .GetString (scr_data, scr_msg_idx - 1, 2);
                                            scr_msg_idx++;
                                            noText = 0;
                                            msg_null_flg = 0;
                                            msgLen = 1;
                                            a_msg[scr_msg_line].Append(msg_str);
                                        } else if (code == 92) {
                                            // Sub-code 71 calls msg_game_set and enters wait 5,
                                            // which the mode-0 handler leaves only after
                                            // scr_hensu[246] becomes 1. The index is not advanced
                                            // here.
                                            if (nextCode == 71) {
                                                msg_game_set();
                                                scr_msg_wait = 5;
                                            } else if (nextCode == 80) {
                                                msg_str = "%@";
                                                scr_msg_idx++;
                                                sel_cnt++;
                                                if (rnd_line_sta > scr_msg_line) {
                                                    rnd_line_sta = scr_msg_line;
                                                }
                                                if (rnd_line_end < scr_msg_line) {
                                                    rnd_line_end = scr_msg_line;
                                                }
                                            } else if (nextCode == 85) {
                                                digit = scr_data[scr_msg_idx + 1] & 0xFF;
                                                uin_sindo = 0;
                                                if (digit >= 48 && digit <= 57) {
                                                    uin_sindo = (short)(digit - 48);
                                                    scr_msg_idx++;
                                                }
                                                uin_sindo++;
                                                scr_msg_wait = 2;
                                                scr_msg_idx++;
                                                not_flip_cnt = 1;
                                                // When shop_sel_wait is nonzero it replaces the
                                                // default not_flip_cnt of 1.
                                                if (shop_sel_wait != 0) {
                                                    not_flip_cnt = shop_sel_wait;
                                                }
                                            } else if (nextCode == 67) {
                                                can_idx = int.Parse (SJIS2UTF .SJIS2UTF .GetString (scr_data , scr_msg_idx + 1 , 1));
                                                scr_msg_idx += 2;
                                            } else if (nextCode == 82) {
                                                lineCount = rnd_line_end - rnd_line_sta + 1;
                                                idx = 0;
                                                while (idx < lineCount)
                                                {
                                                    rnd_msg_tmp[idx] = scr_msg[rnd_line_sta + idx];
                                                    idx++;
                                                }
                                                if (lineCount == 2)
                                                    rnd_idx = srnd() & 1;
                                                else
                                                    rnd_idx = srnd() & 7;
                                                idx = 0;
                                                while (idx < lineCount)
                                                {
                                                    scr_msg[rnd_line_sta + idx] = rnd_msg_tmp[rnd_sel_tbl[rnd_idx][idx]];
                                                    idx++;
                                                }
                                                ++scr_msg_idx;
                                            } else if (nextCode == 84) {
                                                kaiwa_sel_flg = 1;
                                                kaiwa_time = 0;
                                                kaiwa_time_add = (byte)int.Parse (SJIS2UTF .SJIS2UTF .GetString (scr_data , scr_msg_idx + 1 , 3));
                                                kaiwa_time_add /= 10;
                                                if (kaiwa_time_add > 30) {
                                                    kaiwa_time_add = 30;
                                                }
                                                scr_msg_idx += 4;
                                            } else if (nextCode == 83) {
                                                sel_idx = (byte)int.Parse (SJIS2UTF .SJIS2UTF .GetString (scr_data , scr_msg_idx + 1 , 1));
                                                scr_msg_idx += 2;
                                                uin_posi[sel_idx][2] = 0;
                                            } else if (nextCode == 75 || nextCode == 78) {
                                                if (nextCode == 78) {
                                                    mov_next_chk = true;
                                                }
                                                scr_msg_idx++;
                                                if (top_msg_flg == 0) {
                                                    scr_msg_wait = 1;
                                                    if (noText != 0 && hasCmd != 0) {
                                                        scr_msg_wait = 4;
                                                        if (allJump == 1) {
                                                            scr_msg_wait = 6;
                                                        }
                                                    }
                                                } else {
                                                    StringBuilder topBuilder = new StringBuilder (string .Empty );
                                                    del_msg_com (scr_msg [scr_msg_line ]);
                                                    del_msg_str (topBuilder , scr_msg [scr_msg_line ]);
                                                    scr_msg [scr_msg_line ] = topBuilder .ToString ();
                                                    if (scr_msg_line > 0) {
                                                        scr_msg [scr_msg_line - 1] += scr_msg [scr_msg_line ];
                                                        scr_msg [scr_msg_line ] = string .Empty ;
                                                        scr_msg_line = 0;
                                                    }
                                                    top_msg_flg = 2;
                                                    topState = 0;
                                                }
                                            } else if (nextCode == 87) {
                                                scr_msg_wait_cnt = 30;
                                                scr_msg_wait = 1;
                                                scr_msg_idx++;
                                            } else if (nextCode == 77) {
                                                uin_cnt_max = (byte)int.Parse (SJIS2UTF .SJIS2UTF .GetString (scr_data , scr_msg_idx + 1 , 1));
                                                scr_msg_idx += 2;
                                            } else if (nextCode == 69) {
                                                scr_msg_idx_mem = scr_msg_idx;
                                                scr_msg_idx = -1;
                                                if (old_scr_msg_wait == 0) {
                                                    scr_msg_wait = 1;
                                                }
                                                if (noText != 0 && hasCmd != 0) {
                                                    scr_msg_wait = 4;
                                                }
                                            } else if (nextCode >= 48 && nextCode <= 57) {
                                                clearLine = 1;
                                            }
                                        } else {
                                            // Any other byte is a single-byte character, decoded
                                            // alone.
                                            msg_str = SJIS2UTF .SJIS2UTF .GetString (scr_data, scr_msg_idx - 1, 1);
                                            // Byte 37 opens an inline command that runs to the
                                            // next 37 byte. The opening 37 is already in msg_str,
                                            // and the bytes that follow are appended. A 0 or 255
                                            // byte also ends the command without being consumed,
                                            // so the line or block terminator is still seen by the
                                            // loop.
                                            if (code == 37) {
                                                endCmd = 0;
                                                nameCmd = 0;
                                                code = scr_data[scr_msg_idx] & 0xFF;
                                                hasCmd = 1;
                                                if (code != 106) {
                                                    allJump = 0;
                                                }
                                                // Command byte 110 makes this a name substitution.
                                                // Command byte 84 starts a top message, and topState
                                                // 1 keeps the rewind check below from firing on this
                                                // same token.
                                                if (code == 110) {
                                                    nameCmd = 1;
                                                } else if (code == 84) {
                                                    top_msg_flg = 1;
                                                    topState = 1;
                                                }
                                                do {
                                                    code = scr_data[scr_msg_idx] & 0xFF;
                                                    if (code == 0 || code == 255) {
                                                        endCmd = 1;
                                                    } else {
                                                        if (code != 37) {
                                                            builder .Append (msg_str );
                                                            builder .Append (SJIS2UTF .SJIS2UTF .GetString (scr_data , scr_msg_idx , 1));
                                                            msg_str = builder .ToString ();
                                                            // The shared builder is emptied after each use, and
                                                            // the closing 37 byte is skipped but not appended.
                                                            builder .Length = 0;
                                                        } else {
                                                            endCmd = 1;
                                                        }
                                                        ++scr_msg_idx;
                                                    }
                                                } while (endCmd == 0);
                                                // In a name command, characters 2 and 3 of msg_str
                                                // are one-digit values: a name table index and a
                                                // maximum length. Example: digits 2 and 4 show at
                                                // most the first four characters of ply_name_tbl[2].
                                                // If the name is shorter, the clamp keeps the whole
                                                // name. Index 5 uses a tournament group name
                                                // instead.
                                                if (nameCmd != 0) {
                                                    code = int .Parse (msg_str .Substring (2 , 1));
                                                    nextCode = int .Parse (msg_str .Substring (3 , 1));
                                                    if (code == 5) {
                                                        msg_str = tougijyou_emy_grp_name[tougijyou_grop_num_get(scr_hensu[18], scr_hensu[28])];
                                                    } else {
                                                        name_str_set(0);
                                                        if (nextCode > ply_name_tbl[code].Length) {
                                                            nextCode = ply_name_tbl[code].Length;
                                                        }
                                                        msg_str = ply_name_tbl[code].Substring(0, nextCode);
                                                        megami_chk ();
                                                    }
                                                    msgLen = msg_str .Length ;
                                                    a_msg [scr_msg_line ].Append (msg_str );
                                                }
                                            } else {
                                                noText = 0;
                                                msg_null_flg = 0;
                                                msgLen = 1;
                                                a_msg [scr_msg_line ].Append (msg_str );
                                            }
                                            // If a top message is still pending from an earlier
                                            // page (topState was reset to 0), this token is not
                                            // kept. The read index rewinds to msgStart, wait 4
                                            // flushes the page first, and topState 2 blocks the
                                            // append below.
                                            if (top_msg_flg != 0 && topState == 0) {
                                                top_msg_flg = 0;
                                                scr_msg_wait = 4;
                                                topState = 2;
                                                scr_msg_idx = msgStart;
                                            }
                                        }
                                        // Consuming any token clears old_scr_msg_wait. From then
                                        // on, line ends and terminators can set waits again.
                                        old_scr_msg_wait = 0;
                                        // Appends the token to the current line while a line is
                                        // available. scr_msg_cnt counts characters per line and
                                        // scr_msg_cnt_max grows by 10 per character. Example: a
                                        // four-character name adds 4 and 40. scr_msg_put_cnt is
                                        // compared against this maximum to decide whether the page
                                        // can be left.
                                        if (top_msg_flg != 2 && topState != 2 && scr_msg_line < 4) {
                                            builder.Append(scr_msg[scr_msg_line]);
                                            builder.Append(msg_str);
                                            scr_msg[scr_msg_line] = builder.ToString();
                                            builder.Length = 0;
                                            scr_msg_cnt[scr_msg_line] += msgLen;
                                            scr_msg_cnt_max += msgLen * 10;
                                        }
                                    }
                                }
                            }
                        } while (scr_msg_idx != -1 && scr_msg_wait == 0 && (mode == 1 || scr_msg_spd == 0 && scr_msg_wait_cnt == 0));
                        // Wait 6 marks a page made only of byte-106 commands. Its codes run, the
                        // next message loads, and the outer loop reads on in the same call.
                        again = 0;
                        if (scr_msg_wait == 6) {
                            scr_msg_code_set();
                            next_msg_set(0);
                            again = 1;
                        }
                    } while (again != 0);
                    // Soft key changes are cleared after each step except in wait 5. sftKeyChg2
                    // survives only while scr_hensu[83] is nonzero.
                    if (scr_msg_wait != 5) {
                        sftKeyChg = 0;
                        if (scr_hensu[83] == 0) {
                            sftKeyChg2 = 0;
                        }
                    }
                    // cptDrw takes the msgFlg bits. While an effect state 1 to 3 is in the low
                    // seven bits, or while more effects are queued than tefe_lock_cnt, bits 8 and
                    // 512 are dropped again (-521 is ~520), unless mov_next_flg is set.
                    cptDrw |= msgFlg;
                    if ((efe_draw_flg & 127) == 2 || (efe_draw_flg & 127) == 3 || (efe_draw_flg & 127) == 1 || effect_req_cnt > tefe_lock_cnt) {
                        if (!mov_next_flg) {
                            cptDrw &= -521;
                        }
                    }
                    // Input and wait-state handling happens only in mode 0, and it always requests
                    // a map redraw.
                    if (mode == 0) {
                        map_rewrite_flg = 1;
                        // With scr_flg[180] clear, a skip soft key (37) is offered under the
                        // listed conditions. Pressing it drops the message, stops character moves
                        // and loads the next message. It caps column 6 of all 30 top_msg_tbl rows
                        // at 2 and retires rows whose column 5 is positive, by setting column 0 to
                        // 9999 and clearing their text. It then returns 1 with a 30-call history
                        // delay.
                        if (scr_flg[180] == 0) {
                            if (scr_hensu[20] < 35 && mes_worp_flg == 0 && scr_hensu[246] == 0 && scr_flg[156] == 0)
                            {
                                sftKeyChg = 37;
                                if ((joyTrg & 2097152) != 0)
                                {
                                    snd_req_sub(17, 1);
                                    scr_flg[156] = 2;
                                    old_scr_msg_wait = 0;
                                    scr_msg_wait = 1;
                                    scr_msg_idx = -1;
                                    move_act_flg = move_chr_cnt = 0;
                                    next_msg_set(1);
                                    idx = 0;
                                    do
                                    {
                                        if (top_msg_tbl[idx][6] > 2)
                                            top_msg_tbl[idx][6] = 2;
                                        if (top_msg_tbl[idx][5] > 0)
                                        {
                                            top_msg_tbl[idx][0] = 9999;
                                            top_msg[idx] = string.Empty;
                                        }
                                        ++idx;
                                    }
                                    while (idx < 30);
                                    scr_flg[59] = 1;
                                    rereki_wait = 30;
                                    return 1;
                                }
                            }
                        } else if (sftKeyNum == 37 && scr_flg[156] == 0) {
                            setSoftIcon(SOFT_KEY_1, sftIconTbl[0]);
                            sftKeyNum = 0;
                            scr_flg[156] = 2;
                        }
                        // The history key and the scr_flg[76] toggle are handled only while
                        // scr_flg[177] is clear and scr_hensu[247] is outside 4..9.
                        if (scr_flg[177] == 0 && scr_hensu[247] != 5 && scr_hensu[247] != 4 && scr_hensu[247] != 6 && scr_hensu[247] != 7 && scr_hensu[247] != 9 && scr_hensu[247] != 8) {
                            // While scr_flg[87] is set, rereki_wait is put back to 5 and at once
                            // dropped to 4, so it never reaches zero. After the flag clears, the
                            // key is offered on the fourth call.
                            if (scr_flg[87] != 0)
                            {
                                rereki_wait = 5;
                            }
                            if (rereki_wait > 0)
                                rereki_wait--;
                            if (rereki_wait == 0)
                            {
                                sftKeyChg2 = 38;
                                // Pressing the history key sets cptDrw bit 2097152 and ends the
                                // call with 1, skipping the wait handling below.
                                if ((joyTrg & 4194816) != 0)
                                {
                                    snd_req_sub(17, 1);
                                    sftKeyChg2 = 0;
                                    cptDrw |= 2097152;
                                    return 1;
                                }
                            }
                            // Flips scr_flg[76] between 0 and 1 (the & 1 keeps it in that range).
                            // This needs scr_hensu[614] or debug mode. While the flag is set, the
                            // page-advance test in the wait-0 branch passes without any touch or
                            // key.
                            if ((joyTrg & 8) != 0) {
                                debugOk = false;
                                if (Java.IApplication.DebugMode())
                                    debugOk = true;
                                if (scr_hensu[614] != 0 || debugOk)
                                {
                                    snd_req_sub(17, 1);
                                    scr_flg[76] = (sbyte)(scr_flg[76] + 1 & 1);
                                }
                            }
                        }
                        // Wait 2 is an open choice. uin_cnt / 2 is the option count used for
                        // cursor wrapping. uin_cnt is zeroed at the end of this branch, so a
                        // choice is handled only on calls where uin_cnt has been set again since
                        // the last one.
                        if (scr_msg_wait == 2) {
                            if (uin_cnt > 0) {
                                decided = false;
                                // When mnuFlg bit 16 is set, soft key 3 picks a fixed answer. It
                                // uses can_idx if the message gave one, otherwise sel_cnt / 2 - 1
                                // when there are at least four markers, else 0. Example: sel_cnt 6
                                // gives sel_idx 2.
                                if ((mnuFlg & 16) != 0)
                                {
                                    sftKeyChg = 3;
                                    if ((joyTrg & 2097152) != 0)
                                    {
                                        if (can_idx == -1)
                                        {
                                            if (sel_cnt >= 4)
                                                sel_idx = (short)(sel_cnt / 2 - 1);
                                            else
                                                sel_idx = 0;
                                        }
                                        else
                                        {
                                            sel_idx = (short)can_idx;
                                        }
                                        decided = true;
                                    }
                                }
                                else if (scr_hensu[3] == 23 || scr_hensu[3] == 24 || scr_hensu[3] == 25 || scr_hensu[3] == 29 || scr_hensu[3] == 30 || scr_hensu[3] == 28 || scr_hensu[3] == 34 || scr_hensu[3] == 40)
                                {
                                    sftKeyChg = 3;
                                    if ((joyTrg & 2097152) != 0)
                                    {
                                        if (scr_hensu[3] == 28 || scr_hensu[3] == 40)
                                            sel_idx = 1;
                                        else
                                            sel_idx = 2;
                                        decided = true;
                                    }
                                }
                                else if (scr_hensu[3] == 4 && scr_flg[55] != 0)
                                {
                                    sftKeyChg = 3;
                                    if ((joyTrg & 2097152) != 0)
                                    {
                                        sel_idx = 9;
                                        decided = true;
                                    }
                                }
                                // Confirms on a soft-key answer, on sel_enter, or when a timed
                                // choice has run out. A cursor pick is mapped back through the
                                // shuffle row. The branch message id is 4000 + sel_idx +
                                // (uin_sindo - 1) * 10. Example: sel_idx 2 with no depth digit
                                // (uin_sindo 1) looks for 4002.
                                if (decided || sel_enter || (kaiwa_sel_flg != 0 && kaiwa_time >= 270))
                                {
                                    snd_req_sub(17, 1);
                                    scr_msg_wait = 0;
                                    if (!decided && rnd_idx != -1)
                                        sel_idx = (short)rnd_sel_tbl[rnd_idx][sel_idx];
                                    scr_hensu[4] = sel_idx;
                                    scr_msg_idx = chk_scr_msg(scr_msg_idx, 4000 + sel_idx + (uin_sindo - 1) * 10);
                                    // The old page is cleared and every per-message request flag
                                    // is reset, so effects, sounds, items and top messages from
                                    // the choice page do not carry into the branch. -9 clears
                                    // cptDrw bit 8.
                                    scr_msg_clr();
                                    // When no branch message exists, next_msg_se_cansel_wait is
                                    // set to 4. The shop path below does not set it.
                                    if (scr_msg_idx == -1)
                                        next_msg_se_cansel_wait = 4;
                                    scr_bgm_req_flg = 0;
                                    scr_snd_req_flg = 0;
                                    mes_medal_flg = 0;
                                    mes_gold_flg = 0;
                                    mes_vib_flg = 0;
                                    mes_fuki_bit = 0;
                                    top_msg_set_flg = 0;
                                    tefe_set_flg = 0;
                                    item_clr_flg = 0;
                                    item_set_flg = 0;
                                    mes_hen_bit = 0;
                                    mes_flg_bit = 0;
                                    cptDrw &= -9;
                                    if (scr_hensu[7] == 0)
                                        map_rewrite_flg = 1;
                                    bup_set(0, 4);
                                    // The screen-flip delay is 3 calls after a choice, except 0
                                    // when scr_hensu[3] is 31.
                                    not_flip_cnt = 3;
                                    if (scr_hensu[3] == 31)
                                        not_flip_cnt = 0;
                                    // If mnuFlg bit 64 is set, it is cleared together with cptDrw
                                    // bit 64 (-65 is ~64), and the cursor colour saved in
                                    // last_cur_col comes back.
                                    if ((mnuFlg & 64) != 0)
                                    {
                                        mnuFlg &= -65;
                                        cptDrw &= -65;
                                        cur_col = last_cur_col;
                                        map_rewrite_flg = 1;
                                    }
                                    msg_rireki_set();
                                }
                                else if (scr_msg_shop_msg_flg == 0) {
                                    if ((joyCnt & 524544) != 0)
                                    {
                                        sel_idx = (short)(1 + sel_idx);
                                        sel_idx = (short)(sel_idx % (short)(uin_cnt / 2));
                                        snd_req_sub(16, 1);
                                    }
                                    else if ((joyCnt & 131076) != 0)
                                    {
                                        sel_idx = (short)(sel_idx - 1);
                                        if (sel_idx < 0)
                                            sel_idx = (short)(sel_idx + (short)(uin_cnt / 2));
                                        snd_req_sub(16, 1);
                                    }
                                } else {
                                    if ((joyCnt & 524544) != 0)
                                    {
                                        sel_idx = (short)(1 + sel_idx);
                                        sel_idx = (short)(sel_idx % (short)(uin_cnt / 2));
                                        snd_req_sub(16, 1);
                                    }
                                    else if ((joyCnt & 131076) != 0)
                                    {
                                        sel_idx = (short)(sel_idx - 1);
                                        if (sel_idx < 0)
                                            sel_idx = (short)(sel_idx + (short)(uin_cnt / 2));
                                        snd_req_sub(16, 1);
                                    }
                                    if (decided || (joyTrg & 1048608) != 0 || (kaiwa_sel_flg != 0 && kaiwa_time >= 270))
                                    {
                                        snd_req_sub(17, 1);
                                        scr_msg_wait = 0;
                                        if (!decided && rnd_idx != -1)
                                            sel_idx = (short)rnd_sel_tbl[rnd_idx][sel_idx];
                                        scr_hensu[4] = sel_idx;
                                        scr_msg_idx = chk_scr_msg(scr_msg_idx, 4000 + sel_idx + (uin_sindo - 1) * 10);
                                        scr_msg_clr();
                                        scr_bgm_req_flg = 0;
                                        scr_snd_req_flg = 0;
                                        mes_medal_flg = 0;
                                        mes_gold_flg = 0;
                                        mes_vib_flg = 0;
                                        mes_fuki_bit = 0;
                                        top_msg_set_flg = 0;
                                        tefe_set_flg = 0;
                                        item_clr_flg = 0;
                                        item_set_flg = 0;
                                        mes_hen_bit = 0;
                                        mes_flg_bit = 0;
                                        cptDrw &= -9;
                                        if (scr_hensu[7] == 0)
                                            map_rewrite_flg = 1;
                                        bup_set(0, 4);
                                        not_flip_cnt = 3;
                                        if (scr_hensu[3] == 31)
                                            not_flip_cnt = 0;
                                        if ((mnuFlg & 64) != 0)
                                        {
                                            mnuFlg &= -65;
                                            cptDrw &= -65;
                                            cur_col = last_cur_col;
                                            map_rewrite_flg = 1;
                                        }
                                        msg_rireki_set();
                                    }
                                }
                            }
                            // Cleared on every wait-2 call, whether or not uin_cnt was positive.
                            uin_cnt = 0;
                        } else if (scr_msg_wait == 5) {
                            if (scr_hensu[246] == 1)
                            {
                                scr_hensu[246] = 0;
                                next_msg_set(0);
                                bup_init();
                                uin_cnt_max = 0;
                                uin_cnt = 0;
                                sel_idx = 0;
                                uin_sindo = 0;
                                map_rewrite_flg = 1;
                                cptDrw &= -9;
                            }
                        } else if (scr_msg_wait == 3) {
                            if (efe_draw_flg != 0)
                            {
                                if ((efe_draw_flg & 128) == 0)
                                {
                                    disp_efe_ctrl();
                                }
                                else
                                {
                                    efe_draw_flg = 0;
                                }
                            }
                            else if (effect_req_cnt <= tefe_lock_cnt)
                            {
                                // With fairy_end_flg set, it clears at once if scr_flg[72] is
                                // clear. Otherwise it clears, together with scr_flg[72], only when
                                // all four fairy_vec_log entries are negative. The search stops at
                                // the first entry that is not negative.
                                if (fairy_end_flg != 0)
                                {
                                    if (scr_flg[72] == 0)
                                    {
                                        fairy_end_flg = 0;
                                    }
                                    else
                                    {
                                        idx = 0;
                                        while (idx < 4 && fairy_vec_log[idx] < 0)
                                            ++idx;
                                        if (idx >= 4)
                                        {
                                            scr_flg[72] = 0;
                                            fairy_end_flg = 0;
                                        }
                                    }
                                }
                                else if (move_chr_cnt == 0 || move_aft_eve != -1 && move_chr_cnt == 1 || mov_next_chk)
                                {
                                    if (mov_next_chk)
                                    {
                                        mov_next_flg = true;
                                        mov_next_chk = false;
                                    }
                                    next_msg_set(0);
                                }
                            }
                            cptDrw &= ~msgFlg;
                        } else if (scr_msg_wait == 4) {
                            scr_msg_code_set();
                            cptDrw &= ~msgFlg;
                            old_scr_msg_wait = 1;
                            scr_msg_clr();
                            scr_msg_wait = 3;
                            mes_chr_make_chk();
                        } else {
                            if (msgProcessed == 0 && (efe_draw_flg == 0 || (efe_draw_flg & 128) != 0) && effect_req_cnt <= tefe_lock_cnt)
                            {
                                // Three cases advance. A normal page advances on touch, on the
                                // joyCnt bits 34603040, or while scr_flg[76] is set. A move-linked
                                // page advances once the characters stop. A null-message page
                                // advances once its effect is done and needs no key.
                                if ((msg_null_flg == 0 && !mov_next_flg && (TouchScreenCnt() != -1 || (joyCnt & 34603040) != 0 || scr_flg[76] != 0)) || mov_next_flg && (move_chr_cnt == 0 || move_aft_eve != -1 && move_chr_cnt == 1) || msg_null_flg == 1 && (efe_draw_flg & 128) != 0 && efe_draw_key_wait == 0)
                                {
                                    if (scr_flg[76] != 0 && scr_flg[77] != 0)
                                        scr_flg[76] = 0;
                                    // A finished effect with no key wait marks the text as fully
                                    // shown, so the check below leaves the page at once.
                                    if ((efe_draw_flg & 128) != 0 && efe_draw_key_wait == 0)
                                        scr_msg_put_cnt = scr_msg_cnt_max;
                                    mov_next_flg = false;
                                    // Only a fully shown page is stored to history and replaced.
                                    // When no message follows, the keypad is hidden under the
                                    // shown settings, and the 1048608 bits are cleared from
                                    // joyTrg, joyCnt and joy (-1048609 is ~1048608) so the same
                                    // press is not read again.
                                    if (scr_msg_put_cnt >= scr_msg_cnt_max)
                                    {
                                        msg_rireki_set();
                                        next_msg_set(1);
                                        if (scr_msg_idx == -1 )
                                        {
                                            if(sys_save[12] == 1 && !isXperiaPlay && KeyPad.KeyPad.GetKeypadDisp() == 2)
                                                KeyPad.KeyPad.SetKeypadDisp(0);
                                            joyTrg &= -1048609;
                                            joyCnt &= -1048609;
                                            joy &= -1048609;
                                        }
                                    }
                                    else
                                    {
                                        // Input that comes before all text is shown only completes
                                        // the text, so a second press is needed to leave the page.
                                        scr_msg_put_cnt = scr_msg_cnt_max;
                                    }
                                }
                                else
                                {
                                    // When the advance test fails, the shown count is also set to
                                    // the maximum.
                                    scr_msg_put_cnt = scr_msg_cnt_max;
                                }
                            }
                            else
                            {
                                // When text was read this call or effects are busy, the shown
                                // count is set to the maximum. An effect still drawing in a
                                // move-linked page keeps being stepped here.
                                scr_msg_put_cnt = scr_msg_cnt_max;
                                if (mov_next_flg && efe_draw_flg != 0)
                                {
                                    if ((efe_draw_flg & 128) == 0)
                                    {
                                        disp_efe_ctrl();
                                    }
                                    else
                                    {
                                        efe_draw_flg = 0;
                                    }
                                }
                            }
                        }
                    }
                    // The message path always reports 1 to the caller.
                    ret = 1;
                } else {
                    // Opcode path. Each opcode is read with mode 0 and the index moves past it.
                    // Operands follow in 2-unit slots and are read with mode 1 or 2. The loop runs
                    // until an opcode sets stop or a message start makes scr_msg_idx valid.
                    stop = 0;
                    // uin_sindo is reset so that a later choice without a depth digit uses offset
                    // 0.
                    uin_sindo = 0;
                    do {
                        op = get_scr_code(scr_idx++, 0);
                        switch (op) {
                        // Opcodes 9 to 14 compare two operands with ==, !=, <, >, <= and >= in
                        // turn. If the test holds, they jump to the address in the third slot.
                        // Otherwise they skip all three slots (6 units).
                        case 9:
                            arg1 = get_scr_code(scr_idx, 1);
                            arg2 = get_scr_code(scr_idx + 2, 1);
                            if (arg1 == arg2)
                                scr_idx = get_scr_code (scr_idx + 4 , 2);
                            else
                                scr_idx += 6;
                            break;
                        case 10:
                            arg1 = get_scr_code(scr_idx, 1);
                            arg2 = get_scr_code(scr_idx + 2, 1);
                            if (arg1 != arg2)
                                scr_idx = get_scr_code (scr_idx + 4 , 2);
                            else
                                scr_idx += 6;
                            break;
                        case 11:
                            arg1 = get_scr_code(scr_idx, 1);
                            arg2 = get_scr_code(scr_idx + 2, 1);
                            if (arg1 < arg2)
                                scr_idx = get_scr_code (scr_idx + 4 , 2);
                            else
                                scr_idx += 6;
                            break;
                        case 12:
                            arg1 = get_scr_code(scr_idx, 1);
                            arg2 = get_scr_code(scr_idx + 2, 1);
                            if (arg1 > arg2)
                                scr_idx = get_scr_code (scr_idx + 4 , 2);
                            else
                                scr_idx += 6;
                            break;
                        case 13:
                            arg1 = get_scr_code(scr_idx, 1);
                            arg2 = get_scr_code(scr_idx + 2, 1);
                            if (arg1 <= arg2)
                                scr_idx = get_scr_code (scr_idx + 4 , 2);
                            else
                                scr_idx += 6;
                            break;
                        case 14:
                            arg1 = get_scr_code(scr_idx, 1);
                            arg2 = get_scr_code(scr_idx + 2, 1);
                            if (arg1 >= arg2)
                                scr_idx = get_scr_code (scr_idx + 4 , 2);
                            else
                                scr_idx += 6;
                            break;
                        // Opcodes 15 to 19 read the first slot twice: as a value in mode 1 and as
                        // a destination in mode 2. They apply +, -, *, / or % with the second
                        // operand and write the result back. Dividing by zero gives 0. Example: op
                        // 16 with 10 and 3 stores 7.
                        case 15:
                        case 16:
                        case 17:
                        case 18:
                        case 19:
                            arg1 = get_scr_code(scr_idx, 1);
                            arg3 = get_scr_code(scr_idx, 2);
                            arg2 = get_scr_code(scr_idx + 2, 1);
                            switch (op) {
                            case 15:
                                arg1 += arg2;
                                break;
                            case 16:
                                arg1 -= arg2;
                                break;
                            case 17:
                                arg1 *= arg2;
                                break;
                            case 18:
                                if (arg2 == 0)
                                    arg1 = 0;
                                else
                                    arg1 /= arg2;
                                break;
                            case 19:
                                if (arg2 == 0)
                                    arg1 = 0;
                                else
                                    arg1 %= arg2;
                                break;
                            }
                            set_scr_work(arg3 , arg1 );
                            scr_idx += 4;
                            break;
                        // Opcode 255 skips one 2-unit slot.
                        case 255:
                            scr_idx += 2;
                            break;
                        // Opcode 0 ends the script. If a flag or variable opcode set chrMakChk and
                        // scr_hensu[1] is nonzero, characters are rebuilt when scr_hensu[1]
                        // matches an action in the first make table. Then the pending check is
                        // dropped.
                        case 0:
                            if (chrMakChk && scr_hensu [1 ] != 0) {
                                if (scr_action_chk(scr_hensu[1], tbl_make_base[0], tbl_make_makFlg[0]) >= 0) {
                                    char_make_ctrl ();
                                }
                                chrMakChk = false;
                            }
                            stop = 1;
                            break;
                        // Opcode 1 is an unconditional jump to the address in its operand.
                        case 1:
                            scr_idx = get_scr_code(scr_idx, 2);
                            break;
                        // Opcode 2 starts the message at the given address. Because scr_msg_idx is
                        // now valid, the loop ends, and later calls take the message path.
                        case 2:
                            joy_wait = 3;
                            scr_msg_idx = get_scr_code (scr_idx , 2);
                            scr_idx += 2;
                            scr_msg_clr ();
                            break;
                        // Opcode 3 writes its first operand to the work address in the second
                        // slot, turning 0 into 1. A negative address writes nothing, but both
                        // slots are still skipped.
                        case 3:
                            arg1 = get_scr_code(scr_idx, 1);
                            if (arg1 == 0)
                                arg1 = 1;
                            arg2 = get_scr_code(scr_idx + 2, 2);
                            if (arg2 >= 0)
                                set_scr_work(arg2, arg1);
                            scr_idx += 4;
                            break;
                        // Opcode 4 jumps through a table. The index is read from idxAdr and each
                        // entry is 2 units wide. Example: index 3 reads the target at the table
                        // address + 6.
                        case 4:
                            tblAdr = get_scr_code(scr_idx, 2);
                            idxAdr = get_scr_code(scr_idx + 2, 2);
                            tblIdx = get_scr_code(idxAdr, 1);
                            tblAdr += tblIdx * 2;
                            scr_idx = get_scr_code (tblAdr , 2);
                            break;
                        // Opcodes 6 to 8 look up an action id in make table op - 6. A match
                        // returns its position, and one past it holds data. Opcode 6 builds
                        // characters. Opcode 7 stores a byte in scr_hensu[3] and, for values 4 or
                        // 22, builds and stops. Opcode 8 starts the message at the stored address.
                        case 6:
                        case 7:
                        case 8:
                            actId = get_scr_code(scr_idx, 2);
                            scr_idx += 2;
                            makeBase = tbl_make_base[op - 6];
                            actIdx = scr_action_chk(actId, makeBase, tbl_make_makFlg[op - 6]);
                            if (actIdx >= 0) {
                                actIdx++;
                                switch (op) {
                                case 6:
                                    char_make_ctrl ();
                                    break;
                                case 7:
                                    scr_hensu[3] = (short)get_byte_code (actIdx);
                                    if (gchr_flg[0] == 0) {
                                        if (scr_hensu[3] == 4 || scr_hensu[3] == 22) {
                                            char_make_ctrl ();
                                            stop = 1;
                                        }
                                    }
                                    break;
                                case 8:
                                    scr_msg_idx = get_scr_code (actIdx , 2);
                                    break;
                                }
                            }
                            break;
                        // Opcodes 21 and 32 write a value to a work address. Opcode 21 reads the
                        // value in mode 1 and opcode 32 in mode 2.
                        case 21:
                        case 32:
                            arg2 = get_scr_code(scr_idx + 2, (op != 21 ? 2 : 1));
                            arg1 = get_scr_code(scr_idx, 2);
                            set_scr_work(arg1, arg2);
                            scr_idx += 4;
                            break;
                        // Opcodes 22 and 37 find a message by number through chk_scr_msg. Opcode
                        // 22 reads the first operand in mode 2 and opcode 37 in mode 1. When no
                        // message is found the index stays -1 and the opcode loop goes on.
                        case 22:
                        case 37:
                            joy_wait = 3;
                            arg1 = get_scr_code(scr_idx, op != 22 ? 1 : 2);
                            arg2 = get_scr_code(scr_idx + 2, 1);
                            scr_msg_idx = chk_scr_msg (arg1 , arg2 );
                            if (scr_msg_idx != -1) {
                                scr_msg_clr ();
                            }
                            scr_idx += 4;
                            break;
                        // Opcode 23 sets a flag. A zero value is always written. A nonzero value
                        // for flags 230 to 399 is written only when flg_eve_sys_set_chk allows
                        // flag number minus 230.
                        case 23:
                            arg1 = get_scr_code(scr_idx, 1);
                            arg2 = get_scr_code(scr_idx + 2, 1);
                            if (arg2 == 0 || arg1 < 230 || arg1 >= 400 || flg_eve_sys_set_chk(arg1 - 230)) {
                                scr_flg[arg1] = (sbyte)arg2;
                            }
                            // Side effects: flag 1 switches the event character's image to 38.
                            // Flags 58 and 65 store the facing of character 0, depending on
                            // scr_flg[37]. Every flag except 36 arms chrMakChk, which is checked
                            // at opcode 0.
                            if (arg1 == 1)
                                gchr_image_num[eve_chr_num] = 38;
                            else if (arg1 == 58 && arg2 == 1 && scr_flg[37] == 1)
                                scr_flg[40] = (sbyte)gchr_muki[0];
                            else if (arg1 == 65 && arg2 == 1 && scr_flg[37] == 2)
                                scr_flg[31] = (sbyte)gchr_muki[0];
                            scr_idx += 4;
                            if (arg1 != 36)
                               chrMakChk = true;
                            break;
                        // Opcode 24 sets a variable. Variable 12 maps its value: 2 stays 2, 3
                        // becomes srnd() % (scr_hensu[504] + 1), 14 becomes 30000 + makParDat[0],
                        // and anything else becomes 0. Example: with scr_hensu[504] at 4, a
                        // non-negative srnd result gives 0 to 4.
                        case 24:
                            arg1 = get_scr_code(scr_idx, 1);
                            arg2 = get_scr_code(scr_idx + 2, 1);
                            if (arg1 == 12) {
                            switch (arg2) {
                                case 2:
                                    break;
                                case 3:
                                    arg2 = srnd () % (scr_hensu [504 ] + 1);
                                    break;
                                case 14:
                                    arg2 = 30000 + makParDat [0];
                                    break;
                                default :
                                    arg2 = 0;
                                    break;
                                }
                            }
                            scr_hensu[arg1] = (short)arg2;
                            // Variable 248 triggers event checks. Value 0 resets scr_hensu[245] to
                            // 9999, checks that value, and then sets flag 230 + map_msg_eve when
                            // it is below 901 and allowed. Value 1 runs the full check, and value
                            // 2 rechecks the stored event.
                            if (arg1 == 248) {
                                if (arg2 == 0) {
                                    arg3 = 9999;
                                    scr_hensu [245 ] = (short)arg3;
                                    eve_msg_go_chk_sub ((short)arg3 );
                                    if (arg3 == 9999) {
                                        arg4 = 230 + map_msg_eve ;
                                        if (arg4 < 901 && flg_eve_sys_set_chk(arg4 - 230))
                                            scr_flg[arg4] = 1;
                                    }
                                } else if (arg2 == 1) {
                                    eve_msg_go_chk();
                                } else if (arg2 == 2) {
                                    eve_msg_go_chk_sub(scr_hensu[245]);
                                }
                            } else if (arg1 == 245 && arg2 == 9998) {
                                scr_hensu[245] = chk_event (0 , scr_hensu [505 ]);
                            } else if (arg1 == 269) {
                                shop_menu_make (scr_hensu [269 ] , makParDat [0 ]);
                            }
                            scr_idx += 4;
                            chrMakChk = true;
                            break;
                        // Opcode 25 jumps to the third slot when scr_flg[first] equals the second
                        // operand. Otherwise it skips 6 units.
                        case 25:
                            arg1 = get_scr_code(scr_idx, 1);
                            arg2 = get_scr_code(scr_idx + 2, 1);
                            arg3 = get_scr_code(scr_idx + 4, 2);
                            if (scr_flg[arg1] == arg2)
                                scr_idx = arg3;
                            else
                                scr_idx += 6;
                            break;
                        // Opcode 26 passes three operands to chk_hensu and jumps to the fourth
                        // slot when the result is nonzero. Otherwise it skips 8 units.
                        case 26:
                            arg1 = get_scr_code(scr_idx, 1);
                            arg2 = get_scr_code(scr_idx + 2, 1);
                            arg3 = get_scr_code(scr_idx + 4, 1);
                            arg4 = get_scr_code(scr_idx + 6, 2);
                            if (chk_hensu(arg2, arg3, arg1) != 0)
                                scr_idx = arg4;
                            else
                                scr_idx += 8;
                            break;
                        // Opcode 27 copies a flag and opcode 28 a variable, chosen by the second
                        // slot, into the work address in the first slot.
                        case 27:
                        case 28:
                            arg1 = get_scr_code(scr_idx, 2);
                            arg2 = get_scr_code(scr_idx + 2, 1);
                            if (op == 27)
                                arg2 = scr_flg[arg2];
                            else
                                arg2 = scr_hensu[arg2];
                            set_scr_work(arg1, arg2);
                            scr_idx += 4;
                            break;
                        // Opcodes 29 and 30 are calls. They push the address after the target slot
                        // and jump, with opcode 29 reading the target in mode 2 and opcode 30 in
                        // mode 1. The stack holds 7 return addresses.
                        case 29:
                        case 30:
                            if (ret_cnt < 7) {
                                ret_idx[ret_cnt++] = scr_idx + 2;
                                scr_idx = get_scr_code(scr_idx, (op != 29 ? 1 : 2));
                            }
                            break;
                        // Opcode 31 returns to the last pushed address. With an empty stack the
                        // index just continues.
                        case 31:
                            if (ret_cnt > 0) {
                                ret_cnt--;
                                scr_idx = ret_idx[ret_cnt];
                            }
                            break;
                        // Opcode 33 always clears warp characters first. The warp itself, and the
                        // step over its operand, happen only while character 0 has nonzero
                        // gchr_hp.
                        case 33:
                            worp_chr_clr ();
                            if (gchr_hp[0] != 0) {
                                efe_wait_set(1);
                                arg1 = get_scr_code(scr_idx, 1);
                                worpPosX = -1;
                                if (arg1 == STATUS_KCHECK_NOCHECK)
                                    worpFlg = 1;
                                else
                                    worpFlg = 2;
                                // The warp target depends on makParCnt. One parameter gives a map,
                                // except 192 to 196, which set scr_hensu[6] to 3. More than three
                                // give position, facing and map. Exactly three move on the current
                                // map. Zero builds the map as (scr_hensu[260] << 2) +
                                // scr_hensu[261]. Example: 2 and 1 give map 9.
                                if (makParCnt == 1) {
                                    switch (makParDat[0]) {
                                    case 192:
                                    case 193:
                                    case 194:
                                    case 195:
                                    case 196:
                                        scr_hensu[6] = 3;
                                        break;
                                    default:
                                        worpMap = (byte)makParDat[0];
                                        scr_hensu[6] = 6;
                                        break;
                                    }
                                } else if (makParCnt > 3) {
                                    worpPosX = makParDat[0];
                                    worpPosY = makParDat[1];
                                    worpMuki = (byte)makParDat[2];
                                    worpMap = (byte)makParDat[3];
                                    scr_hensu[6] = 6;
                                } else if (makParCnt == 3) {
                                    chara_worp((short)makParDat[0], (short)makParDat[1], (byte)makParDat[2]);
                                    if (scr_tobi_flg != 0)
                                        scr_tobi_flg = 2;
                                } else if (makParCnt == 0) {
                                    worpMap = (byte)((scr_hensu[260] << 2) + scr_hensu[261]);
                                    scr_hensu[6] = 6;
                                }
                                scr_idx += 2;
                            }
                            break;
                        // Opcode 34 asks chr_mov_ctrl to move. If it is not done, the index steps
                        // back onto the opcode and the loop stops, so the opcode runs again on the
                        // next call.
                        case 34:
                            arg1 = get_scr_code(scr_idx, 2);
                            if (chr_mov_ctrl(arg1))
                                scr_idx += 2;
                            else {
                                scr_idx--;
                                stop = 1;
                            }
                            break;
                        // Opcode 35 calls through a table, in the same way as opcode 4 jumps
                        // through one. It pushes the address past both slots (scr_idx + 4) and is
                        // skipped when the 7-entry stack is full.
                        case 35:
                            if (ret_cnt < 7) {
                                tblAdr = get_scr_code(scr_idx, 2);
                                idxAdr = get_scr_code(scr_idx + 2, 2);
                                tblIdx = get_scr_code(idxAdr, 1);
                                tblAdr += tblIdx * 2;
                                ret_idx[ret_cnt++] = scr_idx + 4;
                                scr_idx = get_scr_code(tblAdr, 2);
                            }
                            break;
                        // Opcode 36 sets item_chk_cnt from the third slot and stores item_chk for
                        // the first two operands in scr_flg[1]. An item id of 65535 skips the
                        // check.
                        case 36:
                            arg1 = get_scr_code(scr_idx, 1);
                            arg2 = get_scr_code(scr_idx + 2, 1);
                            item_chk_cnt = get_scr_code (scr_idx + 4 , 1);
                            if (arg1 != 65535)
                                scr_flg[1] = (sbyte)item_chk(arg1, arg2);
                            scr_idx += 6;
                            break;
                        // Opcode 38 builds a message search number. When the first operand reads
                        // 6666 in mode 1, the slot is reread in mode 2 as the destination, and the
                        // number is 20000 + high byte * 1000 + low byte of scr_hensu[259].
                        // Example: high byte 3 and low byte 5 give 23005.
                        case 38:
                            arg1 = get_scr_code(scr_idx, 1);
                            if (arg1 == 6666) {
                                arg1 = get_scr_code(scr_idx, 2);
                                arg2 = 20000 + (scr_hensu[259] >> 8 & 0xFF) * 1000 + (scr_hensu[259] & 0xFF);
                                set_scr_work(arg1, arg2);
                                scr_idx += 2;
                                break;
                            }
                            // Otherwise the number starts from scr_hensu[10], with 200 treated as
                            // 0. With four or more parameters, makParDat[3] == 0 needs flag
                            // makParDat[2] clear, and any other value needs that flag at 1, 2 or
                            // 4. A failed test gives 8888.
                            arg1 = get_scr_code(scr_idx, 2);
                            arg2 = scr_hensu[10];
                            if (arg2 == 200)
                                arg2 = 0;
                            valid = 1;
                            if (makParCnt >= 4) {
                                if (makParDat[3] == 0) {
                                    if (scr_flg[makParDat[2]] != 0)
                                        valid = 0;
                                } else if (scr_flg[makParDat[2]] != 1 && scr_flg[makParDat[2]] != 2 && scr_flg[makParDat[2]] != 4) {
                                    valid = 0;
                                }
                            }
                            if (valid != 0) {
                                // Three or more parameters give 30000 + p0 * 10000 + p1 * 100 + p2
                                // % 100. Example: 1, 2, 345 gives 40245. Fewer give (p1, or the
                                // base) % 100 + p0 * 100. Example: base 123 with p0 = 7 gives 723.
                                if (makParCnt >= 3) {
                                    arg2 = makParDat[2] % 100;
                                    arg2 += 30000 + makParDat[0] * 10000 + makParDat[1] * 100;
                                } else {
                                    if (makParCnt >= 2)
                                        arg2 = makParDat[1];
                                    arg2 %= 100;
                                    if (makParCnt >= 1)
                                        arg2 += makParDat[0] * 100;
                                }
                            } else {
                                arg2 = 8888;
                            }
                            if (Java.IApplication.DebugMode()) {
                                Java.Log.debug("SearchMessageNum=" + arg2 + " makParCnt=" + makParCnt + " makParDat[0]=" + makParDat[0] + " makParDat[1]=" + makParDat[1] + " makParDat[2]=" + makParDat[2]);
                            }
                            set_scr_work (arg1 , arg2 );
                            scr_idx += 2;
                            break;
                        // Opcode 39 opens the container hit by chkChrHit. Its makParDat triple is
                        // type, number and count. Type 6 is gold worth count * number, added to
                        // the 32-bit sum at scr_hensu[242] only while the total stays at or below
                        // 99999999. Example: 5 * 20 adds 100. Going over sets scr_flg[2] to 2.
                        case 39:
                            arg1 = get_scr_code(scr_idx, 2);
                            if (chkChrHit >= 0) {
                                arg2 = -1;
                                itemType = makParDat[chkChrHit * 3] & 0xFF;
                                itemNo = makParDat[chkChrHit * 3 + 1] & 0xFF;
                                itemNum = makParDat[chkChrHit * 3 + 2] & 0xFF;
                                if (itemType == 6) {
                                    itemNum *= itemNo;
                                    gold = sint_get(scr_hensu, 242);
                                    gold += itemNum;
                                    if (gold <= 99999999) {
                                        sint_set(ref scr_hensu, 242, gold);
                                        scr_flg[2] = 1;
                                    } else {
                                        scr_flg[2] = 2;
                                    }
                                    code_put_work_str[0] = string.Empty + itemNum + " GOLD";
                                    code_put_work[0] = 1;
                                } else {
                                    item_col_idx = item_col_tbl[itemType];
                                    arg2 = item_base_tbl[itemType] + itemNo;
                                    item_col_idx2 = item_icon_ptn_get(arg2);
                                    item_chk(arg2, 2);
                                    code_put_work_str[0] = item_nam_tbl[arg2];
                                    code_put_work[0] = itemNum;
                                }
                                scr_hensu[268] = (short)code_put_work[0];
                                // Unless gold overflowed, the container is marked opened. The bit
                                // tboxNo + 1 is set in the two-word set at scr_hensu[506 + map *
                                // 2], when the container lies within the map's count. The upper
                                // two bits of its map cells are cleared (& 63): one cell on map 0
                                // and a 2x2 block elsewhere.
                                if (scr_flg[2] != 2) {
                                    snd_req_sub(11, 3);
                                    mapItemNum = get_map_item_num(scr_hensu[260], scr_hensu[261]);
                                    tboxNo = eve_chr_num - tboxIdx + mapItemNum;
                                    mapItemCnt = get_map_item_cnt(scr_hensu[260], scr_hensu[261]);
                                    if (mapItemCnt > 0 && eve_chr_num - tboxIdx < mapItemCnt) {
                                        sint_bit_set(ref scr_hensu, 506 + scr_hensu[260] * 2, 2, tboxNo + 1, 1);
                                        Update_Counter(603, 1);
                                        if (scr_hensu[260] == 0)
                                            map_ex_data[gchr_x[eve_chr_num] / map_cel_size][gchr_y[eve_chr_num] / map_cel_size] &= 63;
                                        else
                                        {
                                            idx = 0;
                                            while (idx < 4)
                                            {
                                                map_ex_data[gchr_x[eve_chr_num] / map_cel_size + idx / 2][gchr_y[eve_chr_num] / map_cel_size + idx % 2] &= 63;
                                                ++idx;
                                            }
                                        }
                                        if (Java.IApplication.DebugMode()) {
                                            Java.Log.debug("HenTbxTbl0=" + scr_hensu[506 + scr_hensu[260] * 2] + " HenTbxTbl1=" + scr_hensu[507 + scr_hensu[260] * 2]);
                                        }
                                    }
                                    // The event character gets flag bit 536870912 and image 39,
                                    // even when gold overflowed.
                                    gchr_flg[eve_chr_num] |= 536870912;
                                }
                                set_scr_work(arg1, arg2);
                                gchr_image_num[eve_chr_num] = 39;
                            }
                            scr_idx += 2;
                            break;
                        // Opcode 40 reads an entry from an indexed 2-unit table into the work
                        // address in the first slot, and then skips all three slots.
                        case 40:
                            arg1 = get_scr_code(scr_idx, 2);
                            tblAdr = get_scr_code(scr_idx + 2, 2);
                            idxAdr = get_scr_code(scr_idx + 4, 2);
                            tblIdx = get_scr_code(idxAdr, 1);
                            tblAdr += tblIdx * 2;
                            arg2 = get_scr_code(tblAdr, 2);
                            set_scr_work(arg1, arg2);
                            scr_idx += 6;
                            break;
                        // Opcode 41 copies makParDat[n] to the work address only when that
                        // parameter exists. The two slots are skipped either way.
                        case 41:
                            arg2 = get_scr_code(scr_idx, 1);
                            if (makParCnt > arg2) {
                                arg1 = get_scr_code(scr_idx + 2, 2);
                                set_scr_work(arg1, makParDat[arg2]);
                            }
                            scr_idx += 4;
                            break;
                        // Opcode 42 starts an effect from five operands on its first call. Then it
                        // steps back onto the opcode and stops. Later calls step it with
                        // disp_efe_ctrl until that returns true, then skip the five slots (10
                        // units) and clear efe_draw_flg.
                        case 42:
                            arg1 = get_scr_code(scr_idx, 1);
                            if (efe_draw_flg == 0) {
                                arg2 = get_scr_code(scr_idx + 2, 1);
                                arg3 = get_scr_code(scr_idx + 4, 1);
                                arg4 = get_scr_code(scr_idx + 6, 1);
                                arg5 = get_scr_code(scr_idx + 8, 1);
                                efe_set(arg1, arg2, arg3, arg4, arg5);
                                scr_idx--;
                                stop = 1;
                            } else if (disp_efe_ctrl()) {
                                scr_idx += 10;
                                efe_draw_flg = 0;
                            } else {
                                scr_idx--;
                                stop = 1;
                            }
                            break;
                        // Opcode 43 requests music, and the value 9999 stops sound 0 instead.
                        case 43:
                            arg1 = get_scr_code(scr_idx, 1);
                            if (arg1 == 9999) {
                                snd_stop(0);
                            } else {
                                bgm_req(arg1);
                            }
                            scr_idx += 2;
                            break;
                        // Opcode 44 skips its operand without acting on it.
                        case 44:
                            scr_idx += 2;
                            break;
                        // Opcode 45 plays a sound effect. The value 5555 takes the id from the low
                        // byte of makParDat[0], and ids of 23 or more are ignored.
                        case 45:
                            arg1 = get_scr_code(scr_idx, 1);
                            if (arg1 == 5555) {
                                arg1 = makParDat[0] & 0xFF;
                            }
                            if (arg1 < 23) {
                                snd_req_sub(arg1, 1);
                            }
                            scr_idx += 2;
                            break;
                        }
                    } while (scr_msg_idx == -1 && stop == 0);
                }
                // After either path, the history soft key request is dropped while scr_flg[87] is
                // set.
                if (scr_flg[87] != 0 && sftKeyChg2 == 38)
                    sftKeyChg2 = 0;
                // ret is 1 after the message path and 0 after the opcode path.
                result = ret;
            }
            return result;
        }
}

/*
 * Interprets a byte-coded script held in shared static state such as scr_data, scr_hensu and
 * scr_flg. scr_action_chk walks chained condition/effect records and either returns the first
 * record whose conditions pass or collects record indices into the mak* lists. chk_scr_msg locates
 * numbered backslash labels in the message stream. cmd_dat_get parses NAME=value parameters,
 * reporting through get_cmd, get_dat and str_num_idx, which msg_game_set reads after each call.
 * next_msg_set clears the finished page through scr_msg_clr, then runs mes_worp_chk and
 * msg_jmp_chk, which resolves a pending jump into a new scr_msg_idx or a set of worp fields.
 * shop_menu_make fills the parallel shop list arrays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour {
  // Static methods.
  static void scr_msg_clr() {
    int i;
    int[] scr_adj_x = {64, 76};
    int[] scr_adj_y = {186, 191};
    short[] w_scr_msg = {1544, 1072};
    // Clears four message slots and resets every counter, wait and selection field the message
    // display uses, so the next page starts from an empty state.
    for (i = 0; i < 4; i++) {
      scr_msg[i] = string.Empty;
      scr_msg_cnt[i] = 0;
    }
    fukidasi_ctrl(254);
    scr_msg_put_cnt = 0;
    scr_msg_cnt_max = 0;
    rnd_line_sta = 10;
    rnd_line_end = 0;
    rnd_idx = -1;
    can_idx = -1;
    kaiwa_sel_flg = 0;
    sel_cnt = 0;
    uin_cnt = uin_cnt_max = sel_idx = 0;
    sel_enter = false;
    scr_msg_wait_cnt = 0;
    scr_msg_wait = 0;
    scr_msg_line = 0;
    // scr_hensu[7] must be 0 or 1, because it indexes the two-entry tables here and for msgFlg
    // below; for example, 1 gives x 76 and y 191.
    scr_msg_x = scr_adj_x[scr_hensu[7]];
    scr_msg_y = scr_adj_y[scr_hensu[7]];
    uin_posi[0][2] = 0;
    msgFlg = w_scr_msg[scr_hensu[7]];
    cur_msg_len = 0;
    msg_null_flg = 1;
    scr_msg_up_flg = 0;
    a_msg[0].Remove(0, a_msg[0].Length);
    a_msg[1].Remove(0, a_msg[1].Length);
    a_msg[2].Remove(0, a_msg[2].Length);
    sync_time = 90;
  }

  /// <summary>
  /// Returns scr_hensu[hensu_no] for most numbers, but for 91 and 748 it returns either num or -1,
  /// so a comparison in chk_hensu with mode 247 acts as a pass/fail test on num.
  /// </summary>
  static int hensu_chk_data_get(int hensu_no, int num) {
    int i;
    int re_data = scr_hensu[hensu_no];
    switch (hensu_no) {
      // Passes when any of scr_hensu[262] to scr_hensu[265] equals num.
      case 91:
        re_data = -1;
        for (i = 0; i < 4; i++) {
          if (scr_hensu[262 + i] == num) {
            re_data = num;
            break;
          }
        }
        break;
      case 748:
        re_data = -1;
        sspt_num = num;
        if (num >= 100) {
          // Builds a 16-bit count, with sys_save[14] as the low byte and sys_save[16] as the high
          // byte.
          int soji_save_cnt = (int)(sys_save[14]) + (int)(sys_save[16] << 8);
          int g_num = sint_get(scr_hensu, 597);
          // The threshold is (count + 1) * 500 + 1200, so a count of 2 needs g_num >= 2700 for num
          // 100, and that threshold is then stored in code_put_work[0]. num 101 passes only when
          // g_num is exactly 999999 and the threshold exceeds 999499, which takes a count of at
          // least 1996.
          if (soji_save_cnt < 9999) {
            if ((num == 100 && g_num >= ((soji_save_cnt + 1) * 500 + 1200)) ||
                (num == 101 && g_num == 999999 && ((soji_save_cnt + 1) * 500 + 1200) > 999499)) {
              if (num == 100) {
                code_put_work[0] = (soji_save_cnt + 1) * 500 + 1200;
              }
              re_data = num;
            }
          }
        } else {
          // For num below 100, the check passes when byte_bit_get returns 0 for sys_save at offset
          // 17 with arguments 3 and num + 1.
          if (byte_bit_get(sys_save, 17, 3, 1 + num) == 0) {
            re_data = num;
          }
        }
        break;
    }
    return re_data;
  }

  /// <summary>
  /// Mode codes 251 to 246 select &gt;=, &lt;=, &gt;, &lt;, == and !=, applied to the fetched value
  /// against num. For example, mode 249 with a value of 5 and num 3 returns 1. Any other mode
  /// returns 0.
  /// </summary>
  static int chk_hensu(int hensu_no, int num, int mode) {
    int tmp_data = hensu_chk_data_get(hensu_no, num);
    switch (mode) {
      case 251:
        if (tmp_data >= num)
          return 1;
        break;
      case 250:
        if (tmp_data <= num)
          return 1;
        break;
      case 249:
        if (tmp_data > num)
          return 1;
        break;
      case 248:
        if (tmp_data < num)
          return 1;
        break;
      case 247:
        if (tmp_data == num)
          return 1;
        break;
      case 246:
        if (tmp_data != num)
          return 1;
        break;
    }
    return 0;
  }

  /// <summary>
  /// Stores cnt in item_chk_cnt before calling item_chk with 2, then returns 1 only when that
  /// result equals param.
  /// </summary>
  int chk_data(int chk_code, int param, int cnt) {
    int r = 0;
    item_chk_cnt = cnt;
    if (item_chk(chk_code, 2) == param)
      r = 1;
    return r;
  }

  /// <summary>
  /// Works like chk_hensu, but on scr_flg, with modes 245 to 240 mapping to &gt;=, &lt;=, &gt;,
  /// &lt;, == and !=.
  /// </summary>
  static int chk_flg(int flg_no, int num, int mode) {
    int tmp_data = scr_flg[flg_no];
    switch (mode) {
      case 245:
        if (tmp_data >= num)
          return 1;
        break;
      case 244:
        if (tmp_data <= num)
          return 1;
        break;
      case 243:
        if (tmp_data > num)
          return 1;
        break;
      case 242:
        if (tmp_data < num)
          return 1;
        break;
      case 241:
        if (tmp_data == num)
          return 1;
        break;
      case 240:
        if (tmp_data != num)
          return 1;
        break;
    }
    return 0;
  }

  /// <summary>
  /// Each record starts with a header byte (teFlg) followed by base_size header bytes, then opcodes
  /// until a byte of 255, 254 or 230. That terminator is also the header of the next record, and
  /// 254 ends the chain. i_sta stays 1 while every condition so far has passed. Effects are applied
  /// at the moment they are reached, so a condition that fails later does not undo them.
  /// </summary>
  public int scr_action_chk(int start_idx, int base_size, int makFlg) {
    int rinc;
    int code;
    int i_sta;
    int ret_code;
    int code1;
    int par1;
    int l;
    int teFlg = 0;
    int kai_fuk_flg = 0;
    int kai_set_flg = 0;
    int obj_all_flg = 0;
    int gchr_idx;
    bool mrw_flg;
    bool if_flg;
    bool flg_list;
    int flg_val;
    int rkai;

    // Only the low 16 bits are used as a script index; for example, -1 becomes 65535.
    start_idx &= 65535;
    set_par_flg = 0;
    makFlgCnt = 0;
    makWorpCnt = 0;
    makMstCnt = makObjCnt = 0;
    makMedalCnt = 0;
    // Mode 2 resumes from the position saved in scr_hensu[2] by an earlier call.
    if (makFlg == 2) {
      start_idx = scr_hensu[2] & 65535;
      scr_hensu[3] = 0;
      if (scr_hensu[11] != 0 && scr_hensu[11] != 200) {
        kai_fuk_flg = 1;
      }
    }

    ret_code = start_idx;
    teFlg = get_byte_code(start_idx);
    // A saved position that points at the final 254 means the chain is exhausted, so the saved
    // position is cleared and no record is returned.
    if (makFlg == 2 && teFlg == 254) {
      scr_hensu[2] = 0;
      return -1;
    }
    i_sta = 1;
    mrw_flg = false;
    // When the byte after the header is 13 and scr_flg[2] is non-zero, the effect opcodes 232 to
    // 235 are skipped for this record while its conditions are still tested.
    if (get_byte_code(start_idx + 1) == 13 && scr_flg[2] != 0) {
      mrw_flg = true;
    }
    // Opcodes begin base_size bytes after the header.
    start_idx = start_idx + base_size;
    for (;;) {
      code1 = get_byte_code(start_idx);
      if (code1 == 255 || code1 == 254 || code1 == 230) {
        // With kai_fuk_flg set, a record passes only if an opcode 238 or 232 in it set
        // kai_set_flg; the flag is cleared again for the next record.
        if (i_sta == 1 && kai_fuk_flg == 1 && kai_set_flg == 0) {
          i_sta = 0;
        }
        kai_set_flg = 0;
        // Mode 1 visits every record, and other modes skip failed records until they reach the end
        // byte 254.
        if (makFlg == 1 || (i_sta == 0 && code1 != 254)) {
          if (makFlg == 1) {
            // For a 230 header, the record's index goes to makWorpIdx when the high nibble of its
            // third byte is 13, or to makMedalIdx when it is 14. A failed record is stored as 0.
            if (teFlg == 230) {
              par1 = get_byte_code(ret_code + 2) >> 4;
              if (obj_all_flg != 0 || par1 == 13 || par1 == 14) {
                switch (par1) {
                  case 13:
                    makWorpIdx[makWorpCnt] = (i_sta == 1 ? ret_code : 0);
                    makWorpCnt++;
                    break;
                  case 14:
                    makMedalIdx[makMedalCnt] = (i_sta == 1 ? ret_code : 0);
                    makMedalCnt++;
                    break;
                  case 1:
                    makMstIdx[makMstCnt] = (i_sta == 1 ? ret_code : 0);
                    makMstCnt++;
                    break;
                  default:
                    makObjIdx[makObjCnt] = (i_sta == 1 ? ret_code : 0);
                    makObjCnt++;
                    break;
                }
              }
            } else {
              // Other records fill makFlgIdx, which holds at most 110 entries.
              if (makFlgCnt < 110) {
                makFlgIdx[makFlgCnt++] = (i_sta == 1 ? ret_code : 0);
              }
            }
            if (code1 == 254) {
              return 0;
            }
          }
          // Moves on to the next record. For example, a record at 100 with base_size 3 and a
          // terminator at 110 gives a new header at 110 and opcodes starting at 113.
          i_sta = 1;
          mrw_flg = false;
          if (get_byte_code(start_idx + 1) == 13 && scr_flg[2] != 0) {
            mrw_flg = true;
          }
          ret_code = start_idx;
          start_idx = start_idx + base_size;
          teFlg = code1;
          obj_all_flg = 0;
        } else {
          // Mode 2 saves the terminator position so that the next call continues from the
          // following record.
          if (makFlg == 2) {
            scr_hensu[2] = (short)start_idx;
          }
          if (i_sta != 0)
            return ret_code;
          else
            return -1;
        }
      } else {
        if_flg = false;
        flg_list = false;
        flg_val = 0;
        rinc = 0;
        switch (code1) {
          case 252:
            flg_list = true;
            break;
          case 253:
            flg_list = true;
            flg_val = 1;
            break;
          // Item test layout: table index, code, expected value, then an optional count byte. The
          // count is used only when that byte is below 230, which makes the opcode 5 bytes long
          // instead of 4.
          case 239:
            rkai = 1;
            l = get_byte_code(start_idx + 1);
            code1 = get_byte_code(start_idx + 2);
            par1 = get_byte_code(start_idx + 3);
            rinc = 4;
            code = get_byte_code(start_idx + 4);
            if (code < 230) {
              rkai = code;
              rinc = 5;
            }
            if (0 == chk_data(item_base_tbl[l] + code1, par1, rkai)) {
              i_sta = 0;
            }
            break;

          // Passes if scr_hensu[10] (for 237) or scr_hensu[11] (for 238) equals any listed byte.
          // chkChrHit keeps the zero-based position of the last match. Operand lists always end at
          // the first byte of 230 or more, which becomes the next opcode.
          case 238:
          case 237:
            if (code1 == 238) {
              kai_set_flg = 1;
            }
            gchr_idx = code1 - 237;
            rinc = 1;
            bool chrHit = false;
            chkChrHit = -1;
            for (;;) {
              par1 = get_byte_code(start_idx + rinc);
              if (par1 < 230) {
                if (scr_hensu[10 + gchr_idx] == par1) {
                  chrHit = true;
                  chkChrHit = rinc - 1;
                }
              } else {
                if (i_sta != 0) {
                  i_sta = (chrHit) ? 1 : 0;
                }
                break;
              }
              rinc++;
            }
            break;
          // Copies the operand bytes into makParDat, but only while the record is still passing.
          case 236:
            if (i_sta != 0) {
              makParCnt = 0;
              set_par_flg = 1;
            }
            rinc = 1;
            for (;;) {
              code1 = get_byte_code(start_idx + rinc);
              if (code1 < 230) {
                if (i_sta != 0) {
                  makParDat[makParCnt++] = (byte)code1;
                }
              } else {
                break;
              }
              rinc++;
            }
            break;
          // Writes scr_flg[code1] = par1. For indices 6 to 9, it instead sets bit scr_flg[10] when
          // par1 is non-zero and clears that bit when par1 is 0.
          case 235:
            if (i_sta != 0) {
              if (!mrw_flg) {
                code1 = get_byte_code(start_idx + 1);
                par1 = get_byte_code(start_idx + 2);
                if (code1 >= 6 && code1 <= 9) {
                  if (par1 != 0) {
                    par1 = scr_flg[code1] | (1 << scr_flg[10]);
                  } else {
                    par1 = scr_flg[code1] & ~(1 << scr_flg[10]);
                  }
                }
                scr_flg[code1] = (sbyte)par1;
                chrMakChk = true;
              }
            }
            rinc = 3;
            break;
          // Writes a byte value into scr_hensu; opcode 233 below calls item_chk instead. Both use
          // 3 bytes.
          case 234:
            if (i_sta != 0) {
              if (!mrw_flg) {
                code1 = get_byte_code(start_idx + 1);
                par1 = get_byte_code(start_idx + 2);
                scr_hensu[code1] = (short)par1;
                chrMakChk = true;
              }
            }
            rinc = 3;
            break;
          case 233:
            if (i_sta != 0) {
              if (!mrw_flg) {
                code1 = get_byte_code(start_idx + 1);
                par1 = get_byte_code(start_idx + 2);
                item_chk(code1, par1);
              }
            }
            rinc = 3;
            break;
          // The first operand selects the action for every index that follows. 0 clears bit 16,
          // resets the entry and flags a map rewrite, 1 sets bits 2, 64 and 128 in gchr_flg, and 2
          // clears those bits.
          case 232:
            code = get_byte_code(start_idx + 1);
            rinc = 2;
            for (;;) {
              code1 = get_byte_code(start_idx + rinc);
              if (code1 < 230) {
                if (i_sta != 0 && !mrw_flg) {
                  if (code == 0) {
                    gchr_flg[code1] &= ~16;
                    gchr_Reset(code1);
                    int chr_idx = chr_idx_search(code1, gchr_x[code1], gchr_y[code1], 1);
                    map_rewrite_flg = 1;
                    kai_set_flg = 1;
                  } else if (code == 1) {
                    gchr_flg[code1] |= (2 | 64 | 128);
                  } else if (code == 2) {
                    gchr_flg[code1] &= ~(2 | 64 | 128);
                  }
                }
              } else {
                break;
              }
              rinc++;
            }
            break;
          case 231:
            par1 = get_byte_code(start_idx + 1);
            if_flg = false;
            rinc = 4;
            int jx = get_byte_code(start_idx + 2) * 20;   // x
            int jy = get_byte_code(start_idx + 3) * 20;   // y
            // A low nibble of 1 makes an inclusive rectangle test on scr_hensu[500] and
            // scr_hensu[501], and any other value needs an exact match. For example, bytes 3, 4,
            // 2, 1 accept x from 60 to 100 and y from 80 to 100.
            if (((par1) & 15) == 1) {
              rinc = 6;
              int xw = get_byte_code(start_idx + 4) * 20;
              int yw = get_byte_code(start_idx + 5) * 20;
              if ((scr_hensu[500] >= jx && scr_hensu[500] <= jx + xw &&
                  scr_hensu[501] >= jy && scr_hensu[501] <= jy + yw)) {
                if_flg = true;
              }
            } else if (scr_hensu[500] == jx && scr_hensu[501] == jy) {
              if_flg = true;
            }
            if (!if_flg) {
              i_sta = 0;
            }
            break;
          default:
            // Opcodes 240 to 245 compare scr_flg[code1] with par1 through chk_flg.
            if (code1 >= 240 && code1 <= 245) {
              l = code1;
              code1 = get_byte_code(start_idx + 1);
              par1 = get_byte_code(start_idx + 2);
              if (chk_flg(code1, par1, l) == 0) {
                i_sta = 0;
              }
              rinc = 3;
            } else if (code1 >= 246 && code1 <= 251) {
              if_flg = true;
              l = code1;
              code1 = get_byte_code(start_idx + 1);
              par1 = get_byte_code(start_idx + 2);
              // An equality test on scr_hensu[241] first refreshes that value. It comes from
              // chk_event(4, scr_hensu[260]) while scr_flg[230 + par1] is 0; otherwise it is 9999.
              if (code1 == 241 && l == 247) {
                if (scr_flg[230 + par1] == 0) {
                  scr_hensu[241] = chk_event(4, scr_hensu[260]);
                } else {
                  scr_hensu[241] = 9999;
                }
              }
              if (if_flg && chk_hensu(code1, par1, l) == 0) {
                i_sta = 0;
              }
              rinc = 3;
            }
            break;
        }
        // Each following byte below 230 names an scr_flg entry that must be 0 for opcode 252 or 1
        // for opcode 253. For indices 6 to 9 under 253, the test passes only if bit scr_flg[10] is
        // already set in the value. rinc ends at one past the last listed byte.
        if (flg_list) {
          par1 = -1;
          rinc = 1;
          do {
            if (par1 != -1) {
              if (flg_val != 0) {
                if (par1 >= 6 && par1 <= 9) {
                  flg_val = scr_flg[par1] | (1 << scr_flg[10]);
                } else {
                  flg_val = 1;
                }
              }
              if (scr_flg[par1] != flg_val) {
                i_sta = 0;
              }
            }
            code1 = get_byte_code(start_idx + rinc);
            if (code1 < 230) {
              par1 = get_byte_code(start_idx + rinc);
              rinc++;
            }
          } while (code1 < 230);
        }
        // Advances past the opcode and its operands.
        start_idx = start_idx + rinc;
      }
    }
  }

  /// <summary>
  /// Scans forward one byte at a time and returns the first index whose byte equals the low byte of
  /// chk_dat. It returns -1 if a 255 byte followed by a 252 byte comes first.
  /// </summary>
  static int chk_scr_dat(int start_idx, int chk_dat) {
    int r_dat;
    int c_dat = chk_dat & 0xff;
    for (;;) {
      r_dat = get_scr_code(start_idx, 0);
      if (r_dat == 255 && (scr_data[start_idx + 1] & 0xff) == 252)
        return -1;
      if (r_dat == c_dat)
        return start_idx;
      start_idx++;
    }
  }

  /// <summary>
  /// Searches for a backslash label whose number equals chknum, with 9999 matching any request. It
  /// returns the index just after the label's terminating 0 byte, or -1 when chk_scr_dat reaches
  /// the end marker, and sets scr_now_chk_msg to the matched number.
  /// </summary>
  static int chk_scr_msg(int start, int chknum) {
    int ch;
    int end_flg = 0;
    int re_num = -1;
    int c;
    System.Text.StringBuilder strc = new System.Text.StringBuilder(string.Empty);
    scr_now_chk_msg = -1;
    if (start < 0)
      start &= 0xffff;

    do {
      start = chk_scr_dat(start, 0x5c);
      if (start >= 0) {
        ch = 1;
        end_flg = 0;
        do {
          c = get_scr_code(start + ch, 0);
          if (c >= 0x30 && c <= 0x39) {
            strc.Append((char)c);
            ch++;
          } else {
            end_flg = 1;
          }
        } while (end_flg == 0);
        // The label counts only when the digits are ended by a 0 byte. The digit buffer is cleared
        // after every backslash.
        if (c == 0) {
          // A digit run too long for int makes the label be skipped, and the search continues.
          try {
            c = int.Parse(strc.ToString());
            strc.Length = 0;
            if (c == chknum || c == 9999) {
              // For a backslash at p followed by the digits 1 and 2 and then a 0 byte, ch ends at
              // 3, so the message starts at p + 4.
              re_num = start + ch + 1;
              scr_now_chk_msg = c;
            }
          } catch (System.Exception) {
          }
        }
        strc.Length = 0;
        start++;
      }
    } while (re_num == -1 && start >= 0);
    return re_num;
  }

  // cmd_dat_get()
  // Parse standard message commands.
  // Input: str as array of bytes.
  // Input: idx as index of start of parsing.
  // Outputs: get_cmd as command.
  // Outputs: get_dat as integer value for the command.
  // Outputs: str_num_idx as index where parsing stopped.
  // Outputs: str_end_cod as escape character code.
  // Returns 0 when another parameter follows, else 1.
  static int cmd_dat_get(byte[] str, int idx) {
    int parse_sta;
    int val_idx;
    int return_flg;
    val_idx = str_num_idx = idx;
    str_end_cod  = '\0';
    string cmd;
    parse_sta = 0;  // State of parsing.
    return_flg = 1;
    // The states are: 0 finds '(' or ','; 1 collects the name up to '='; 2 reads the value up to
    // ',' or ')'; 3 looks after ')' for '\' or '('; 4 stops. For example, "(G=5,P=2)\" returns 0
    // at the comma for G. A second call starting at that comma returns 1 with str_num_idx at the
    // backslash.
    for (; parse_sta < 4; idx++) {
      byte chr = str[idx];
      switch (parse_sta) {
        case 0:
          if (chr == 0x28 || chr == 0x2c) {   // '(', ','
            val_idx = idx;
            parse_sta = 1;
          }
          // When the opener is found, val_idx ends up one past it, so the name excludes the '(' or
          // ','.
          val_idx++;
          continue;
        case 1:
          if (chr == 0x3d) {   // Equals '='
            get_cmd = SJIS2UTF.SJIS2UTF.GetString(str, val_idx, idx - val_idx);
            val_idx = idx + 1;
            parse_sta = 2;
          }
          continue;
        case 2:
          if (chr == 0x2c || chr == 0x29) {   // ',', ')'
            // The length includes the delimiter, which str_num_get treats as a terminator.
            cmd = SJIS2UTF.SJIS2UTF.GetString(str, val_idx, idx - val_idx + 1);
            get_dat = str_num_get(cmd, 0, ",)");  // Parse as integer.
            if (chr == 0x2c) {
              str_num_idx = idx;
              return_flg = 0;
              parse_sta = 4;
            } else {
              parse_sta = 3;
            }
          }
          continue;
        case 3:
          break;
        default:
          continue;
      }
      // Falled here from state 3 break.
      if (chr == 0x5c) {  // '\\'
        str_num_idx = idx;
        parse_sta = 4;
      } else if (chr == 0x28) {  // "("
        str_num_idx = idx;
        parse_sta = 4;
        return_flg = 0;
      }
    }
    return return_flg;
  }

  /// <summary>
  /// Skips the command byte, then reads parameters until cmd_dat_get returns 1. Each call restarts
  /// at the comma where the previous call stopped.
  /// </summary>
  public void msg_game_set() {
    scr_msg_idx++;
    scr_hensu[246] = 2;
    int par2 = 0;
    while (par2 == 0) {
      par2 = cmd_dat_get(scr_data, scr_msg_idx);
      if (get_cmd == "G") {
        scr_hensu[247] = (short)get_dat;
      } else if (get_cmd == "P") {
        scr_hensu[484] = (short)get_dat;
      } else if (get_cmd == "F") {
        scr_btl_field = (short)get_dat;
      }
      // scr_item_idx_tbl_idx is not reset here, so at most four item entries are collected in
      // total until it is cleared elsewhere.
      if (scr_item_idx_tbl_idx < 4) {
        if (get_cmd == "ITM") {
          scr_item_idx[scr_item_idx_tbl_idx++] = (short)get_dat;
        } else if (get_cmd == "WEP") {
          // The categories are offset by 50, 110, 137 and 190; for example, WEP=3 stores 53 and
          // ACE=1 stores 138.
          scr_item_idx[scr_item_idx_tbl_idx++] = (short)(get_dat + 50);
        } else if (get_cmd == "AMR") {
          scr_item_idx[scr_item_idx_tbl_idx++] = (short)(get_dat + (50 + 60));
        } else if (get_cmd == "ACE") {
          scr_item_idx[scr_item_idx_tbl_idx++] = (short)(get_dat + (50 + 60 + 27));
        } else if (get_cmd == "EVE") {
          scr_item_idx[scr_item_idx_tbl_idx++] = (short)(
              get_dat + (50 + 60 + 27 + 53));
        }
      }
      scr_msg_idx = str_num_idx;
    }
    // str_num_idx is left on the closing backslash, so the next byte selects the follow-up. 0x4b
    // skips both bytes; 0x45 ends the message, keeping the position in scr_msg_idx_mem so that
    // msg_jmp_chk can restore it.
    int wk = scr_data[scr_msg_idx + 1] & 0xff;
    if (wk == 0x4b) {
      scr_msg_idx += 2;
    } else if (wk == 0x45) {
      scr_msg_idx_mem = scr_msg_idx;
      scr_msg_idx = -1;
    }

    name_win_cod = STATUS_KCHECK_NOCHECK;
    bup_set(0, 4);
    sftKeyChg  = 0;
    sftKeyChg2 = 0;
  }

  public void msg_jmp_chk() {
    int wk;
    if (msg_if_jyoken != -1) {
      // Only choices 0 and 1 with a positive label and an index below msg_if_jmp_cnt create a
      // jump. Any recorded choice, whether or not it jumps, is consumed and resets the selection
      // counters.
      if (msg_if_jyoken >= 0 && msg_if_jyoken <= 1 && msg_if_jyoken < msg_if_jmp_cnt &&
          msg_if_jmp_lavel[msg_if_jyoken] > 0) {
        if (msg_if_jmp_lavel_adr[msg_if_jyoken] != 0) {
          msg_jmp_flg = (byte)3;
        } else {
          msg_jmp_flg = (byte)1;
        }
        msg_jmp_lavel = msg_if_jmp_lavel[msg_if_jyoken];
        msg_jmp_map = msg_if_jmp_map[msg_if_jyoken];
        msg_jmp_x = msg_if_jmp_x[msg_if_jyoken];
        msg_jmp_y = msg_if_jmp_y[msg_if_jyoken];
        msg_jmp_muki = msg_if_jmp_muki[msg_if_jyoken];
      }
      msg_if_jyoken = -1;
      uin_cnt_max = uin_cnt = sel_idx = uin_sindo = 0;
      sel_enter = false;
    }
    if (msg_jmp_flg != 0) {
      wk = scr_now_chk_msg;
      // Labels 10000 to 10169 also replace scr_hensu[245]; for example, 10005 stores 5 after
      // flg_eve_sys_set receives the old value.
      int tmp = msg_jmp_lavel - 10000;
      if (tmp >= 0 && tmp < 170) {
        flg_eve_sys_set(scr_hensu[245]);
        map_msg_eve = (int)(scr_hensu[245] = (short)tmp);
      }
      scr_hensu[(271)] = (short)msg_jmp_lavel;
      if (msg_jmp_map == scr_hensu[260]) {
        if (scr_msg_idx == -1) {
          scr_msg_idx = scr_msg_idx_mem;
        }
        // Flag 3 uses the label directly as the script index. Flag 2 searches from scr_hensu[240],
        // and any other flag searches from the current index. A label that is not found leaves
        // scr_msg_idx at -1, which ends the message.
        if (msg_jmp_flg == 3) {
          scr_msg_idx = msg_jmp_lavel;
        } else if (msg_jmp_flg == 2) {
          scr_msg_idx = chk_scr_msg(scr_hensu[240], msg_jmp_lavel);
        } else {
          scr_msg_idx = chk_scr_msg(scr_msg_idx, msg_jmp_lavel);
        }
        // Coordinates are in 20-unit steps, and a negative msg_jmp_x means no repositioning; it is
        // set back to -1 after use.
        if (msg_jmp_x >= 0) {
          chara_worp((short)(msg_jmp_x * 20), (short)(msg_jmp_y * 20), (byte)msg_jmp_muki);
          msg_jmp_x = -1;
        }
        scr_hensu[271] = 9999;
      } else {
        // A target on another map is handed over through the worp fields instead. scr_msg_idx is
        // not changed, and scr_hensu[271] keeps the label.
        scr_hensu[6] = 6;
        worpPosX = msg_jmp_x * 20;
        worpPosY = msg_jmp_y * 20;
        worpMuki = (byte)msg_jmp_muki;
        worpMap = (short)msg_jmp_map;
        worpFlg = 2;
        mes_worp_flg = 1;
      }
      msg_jmp_flg = 0;
      uin_cnt_max = uin_cnt = sel_idx = uin_sindo = 0;
      sel_enter = false;
    }
  }

  /// <summary>
  /// Fills menu_one_page_data, shop_item_list, shop_price_list and shop_buy_num_list in step,
  /// indexed by mnuMax. A num other than 1, 2, 7 or 8 leaves the list empty.
  /// </summary>
  public void shop_menu_make(int num, int shop_no) {
    mnuMax = 0;
    scr_hensu[269] = (short)num;
    // Loads pattern 19 or 20 only when neither its texture nor its pattern is present.
    if (_tex_tbl[19] == null && all_pat[19] == null) {
      image_ptn_set2("set", 19, bt_cha00_ptn, 475, 201, 255);
    }
    if (_tex_tbl[20] == null && all_pat[20] == null) {
      image_ptn_set2("set", 20, bt_cha01_ptn, 514, 202, 255);
    }
    int i;
    if (num == 1) {
      for (i = 0; i < 190; i++) {
        if (((int)(item_shop_tbl[i]) & (1 << shop_no)) != 0) {
          // Items from 0 to 189 are listed when bit shop_no is set in item_shop_tbl. They must
          // also match mask 176 when scr_hensu[244] is 0, or mask 15 when it is 1; any other value
          // lists nothing.
          if ((scr_hensu[244] == 0 && ((int)(item_dat_tbl[i][0]) & 176) != 0) ||
              (scr_hensu[244] == 1 && ((int)(item_dat_tbl[i][0]) & 15) != 0)) {
            menu_one_page_data[mnuMax] = item_nam_tbl[i];
            shop_item_list[mnuMax] = (short)(i);
            shop_price_list[mnuMax] = item_price_tbl[i];
            shop_buy_num_list[mnuMax] = 0;
            mnuMax++;
          }
        }
      }
      shop_mode = 0;
      shop_all_price = 0;
      selSubMnu = 0;
      sftKeyChg2 = 32;
    } else if (num == 2) {
      for (i = 0; i < 190; i++) {
        if (scr_flg[560 + i] != 0 && item_price_tbl[i] != -1) {
          menu_one_page_data[mnuMax] = item_nam_tbl[i];
          shop_item_list[mnuMax] = (short)(i);
          // Sell price is half the item's price, rounded down by integer division, so 75 becomes
          // 37. Negative prices become -1, and items priced -1 are not listed at all.
          if (item_price_tbl[i] >= 0) {
            shop_price_list[mnuMax] = (item_price_tbl[i] / 2);
          } else {
            shop_price_list[mnuMax] = -1;
          }
          shop_buy_num_list[mnuMax] = 0;
          mnuMax++;
        }
      }
      for (i = 0; i < (item_nam_tbl.Length - 190); i++) {
        // Items from 190 onward use the ownership flags at scr_flg[500 + (i - 190)] instead of
        // scr_flg[560 + i].
        if (scr_flg[500 + (i)] != 0 && item_price_tbl[i + 190] != -1) {
          shop_item_list[mnuMax] = (short)(i + 190);
          menu_one_page_data[mnuMax] = item_nam_tbl[shop_item_list[mnuMax]];
          if (item_price_tbl[shop_item_list[mnuMax]] >= 0) {
            shop_price_list[mnuMax] = (item_price_tbl[shop_item_list[mnuMax]] / 2);
          } else {
            shop_price_list[mnuMax] = -1;
          }
          shop_buy_num_list[mnuMax] = 0;
          mnuMax++;
        }
      }
      shop_mode = 1;
      shop_all_price = 0;
      sftKeyChg2 = 30;
    } else if (num == 7) {
      int soji_max;
      soji_max = 26;
      if (scr_hensu[614] != 0) {
        soji_max = 52;
      }
      // item_guild_shop_tbl holds pairs of price then item number; 26 pairs are used, or 52 when
      // scr_hensu[614] is non-zero.
      for (i = 0; i < soji_max; i++) {
        menu_one_page_data[mnuMax] = item_nam_tbl[item_guild_shop_tbl[(i * 2) + 1]];
        shop_item_list[mnuMax] = item_guild_shop_tbl[(i * 2) + 1];
        shop_price_list[mnuMax] = item_guild_shop_tbl[(i * 2)];
        shop_buy_num_list[mnuMax] = 0;
        mnuMax++;
      }
      shop_mode = 2;
      shop_all_price = 0;
      sftKeyChg2 = 11;
    } else if (num == 8) {
      if (scr_hensu[244] == 2) {
        for (i = 137; i < 190; i++) {
          if (scr_flg[560 + i] != 0) {
            menu_one_page_data[mnuMax] = item_nam_tbl[i];
            shop_item_list[mnuMax] = (short)i;
            int j = 0;
            for (j = 0; j < 4; j++) {
            }
            // j is always 4 here, so each listed entry gets price -1.
            if (j >= 4) {
              shop_price_list[mnuMax] = -1;
            }
            shop_buy_num_list[mnuMax] = 0;
            mnuMax++;
          }
        }
        shop_mode = 3;
      } else {
        for (i = 190; i < item_nam_tbl.Length; i++) {
          if (scr_flg[500 + (i - 190)] != 0) {
            menu_one_page_data[mnuMax] = item_nam_tbl[i];
            shop_item_list[mnuMax] = (short)i;
            shop_buy_num_list[mnuMax] = 0;
            mnuMax++;
          }
        }
        shop_mode = 5;
      }
      shop_all_price = 0;
    }
    // Every mode ends with the cursor at the top and player_max refreshed.
    shop_sel_flg = 0;
    shop_sel_wait = 0;
    menu_csr = menu_idx_start = 0;
    player_max = (byte)player_num_get();
  }

  /// <summary>
  /// Called when a page advances. Sound 17 plays only when snd_flg is set, efe_draw_flg is 0 and no
  /// cancel wait is pending; the cancel wait is cleared on every call.
  /// </summary>
  public void next_msg_set(int snd_flg) {
    int i;
    scr_bgm_req_flg = scr_snd_req_flg = 0;
    mes_vib_flg = mes_gold_flg = mes_medal_flg = mes_clear_save_flg = 0;
    if (efe_draw_flg == 0 && snd_flg != 0 && next_msg_se_cansel_wait == 0) {
      snd_req_sub((17), 1);
    }
    next_msg_se_cansel_wait = 0;
    if (!mov_next_flg) {
      efe_draw_flg = efe_draw_key_wait = 0;
    }
    msg_null_flg = 1;
    // A non-zero scr_msg_wait marks a finished page. Otherwise the only change is that a positive
    // scr_msg_spd drops to 0.
    if (scr_msg_wait != 0) {
      if (gamPha == 13) {
        joy_wait = 2;
      } else {
        not_flip_cnt = 2;
      }
      item_set_flg = item_clr_flg = tefe_set_flg = top_msg_set_flg = 0;
      mes_flg_bit = mes_hen_bit = mes_fuki_bit = 0;
      old_scr_msg_wait = 1;
      // Empty message and all text strings.
      scr_msg_clr();
      if (scr_msg_idx == -1) {  // End of message statements.
        cptDrw &= ~(8);
        if (scr_hensu[7] == 0) {  // Message window position is standard.
          map_rewrite_flg = 1;
        }
        name_win_cod = STATUS_KCHECK_NOCHECK;
        bup_set(0, 4);
        scr_hensu[257] = yad_plate_flg = 0;
        scr_msg_disp_up_flg = scr_msg_win_put_flg = 0;
        scr_flg[76] = 0;
        fukidasi_ctrl(253);
        scr_hensu[84] = -1;
        // Restores eve_chr_num's gchr_make_muki facing, but only when bits 0x40 and 0x80 of its
        // gchr_flg are clear and its image number is between 2 and 28.
        if ((gchr_flg[eve_chr_num] & 0xc0) == 0 && gchr_image_num[eve_chr_num] >= 2 &&
             gchr_image_num[eve_chr_num] <= 28) {
          gchr_muki[eve_chr_num] = gchr_make_muki[eve_chr_num];
        }
        if (gamPha == 13) {
          ctl_img_free();
        }
        // scr_msg_clr has already set scr_msg_wait to 0, so this assignment of 3 is what remains.
        if (move_chr_cnt > 0 && (move_aft_eve == -1 || move_chr_cnt > 1)) {
          scr_msg_wait = 3;
        } else if (scr_flg[13] != 0) {
          scr_flg[13] = 0;
        }
      }
      // The warp and jump checks run after every finished page, not only at the end. msg_jmp_chk
      // can therefore replace the -1 in scr_msg_idx with a new position.
      mes_worp_chk();
      msg_jmp_chk();
      scr_now_chk_msg = -1;
    } else {
      if (scr_msg_spd > 0) {
        scr_msg_spd = 0;
      }
    }
  }
}

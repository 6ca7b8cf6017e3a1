/*
 * Script-interpreter helpers for a partial MonoBehaviour whose state lives in shared static arrays
 * such as scr_hensu, scr_flg and the gchr_* character slots. Message text is parsed into commands
 * and numbers by msg_cmd_get and str_num_get, drawn while being recorded in now_scr_msg, and later
 * moved into a 15-line history by msg_rireki_set. Creation records read through get_byte_code
 * build characters first, then warps, monsters and objects, each only into slots whose current
 * state allows it. Event start, movement-script stepping and lock checks coordinate through
 * scr_flg[36], scr_hensu[3] and chr_mov_flg, and Scr_event_go_chk refuses to start an event while
 * either of the first two is set.
 */
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour {

    /**
	 * @brief サウンド制御
     * @param track トラック番号 0:BGM 1:効果音 2:戦闘音
     * @param num 曲番号（99:BGM停止・退避 98:退避したBGMを再生）
	 */
    void scr_snd_req(int track, int num) {
        // Track 0 is music; track 1 goes to snd_req_sub channel 1, and every other track value,
        // including 2, goes to channel 3.
        if (track == 0) {
            // The stop request first saves the playing bgm_no into bk_bgm, so a later 98 request
            // can restart that tune through snd_req_sub instead of bgm_req.
            if (num == STATUS_KCHECK_NOCHECK) {
                bk_bgm = bgm_no;
                bgm_stop();
            }
            else if (num == 98) {
                snd_req_sub(bk_bgm, 0);
            }else {
                bgm_req(num);
            }
        }else if (track == 1) {
            snd_req_sub(num, 1);
        }else {
            snd_req_sub(num, 3);
        }
    }
    //************************************************************************
    // 変数の整合性をチェックする
    //************************************************************************
    static void hen_calc_chk(int idx)
    {
        switch (idx)
        {
            // Only index 260 has a rule here: scr_hensu[226] holds a one-shot divisor, so a script
            // sets 226 and then reads 260 to get srnd() modulo that divisor, e.g. divisor 6 and
            // srnd() 17 give 5.
            case 260: // 乱数
                // 余りが０だと変だよ
                if (scr_hensu[226] != 0)
                {
                    scr_hensu[260] = (short)(srnd() % scr_hensu[226]);
                    // Clearing the divisor makes later checks of 260 leave its value unchanged
                    // until a new divisor is written; a zero divisor is skipped so no division by
                    // zero occurs.
                    scr_hensu[226] = 0;
                }
                break;
        }
    }
    //************************************************************************
    //! メッセージ内の[コマンド＋数値]を取込む
    //************************************************************************
    //! @brief メッセージ内の[コマンド＋数値]を取込む
    //! @param[in] str 対象となるメッセージ
    //! @param[in] idx 開始位置
    //! @param[in] end 終了コード
    //!
    static void msg_cmd_get(string str, int idx, string end)
    {
        string tstr;
        int num;
        int i, j;
        char ci, tc;

        int wk;
        int str_len;
        int end_len;
        int cmd_flg = 0;
        // Parses "CMD=n,n,...X" from idx: text before the first '=' goes to msg_cmd_str, each
        // number ending in a character of end is appended to msg_num, and parsing stops at the
        // first end character other than ','. For "W=3,0x1F]" with end ",]" the result is
        // msg_cmd_str "W", msg_num {3, 31}, msg_num_cnt 2, str_end_cod ']' and str_num_idx just
        // past ']'.
        char[] str_c = str.ToCharArray();

        int sidx = idx;

        // Both stay at zero when no end character is found, which tells a caller that nothing was
        // read.
        str_end_cod = (char)0x00;
        msg_num_cnt = 0;
        str_len = str.Length;
        end_len = end.Length;
        for(; idx < str_len; idx++) {
			ci = str_c[idx];
			// '='までをコマンド文字列として得る
			if(ci == '=') {
				// A second '=' aborts with whatever has been collected so far.
				if(cmd_flg == 0) {
					msg_cmd_str = str.Substring(sidx, idx - sidx);
					sidx = idx + 1;
					cmd_flg = 1;
				}else{
					return;
				}
			}
			for(i=0;i<end_len;i++) {
                if (ci == end[i]) {
                    // sidx marks the start of the current number; without any '=' it is still the
                    // starting idx and msg_cmd_str keeps its previous value.
                    tstr = str.Substring(sidx, 2);
                    if (tstr == "0x")
                    {
                        num = 0;
                        // The loop also reads the "0" and "x" characters, which add zero digits,
                        // so only the hex digits after them change the value; any other character
                        // also counts as a zero digit.
                        for (j = sidx; j < idx; j++)
                        {
                            tc = str_c[j];
                            wk = 0;
                            if (tc >= '0' && tc <= '9')
                            {
                                wk = tc - '0';
                            }
                            else if (tc >= 'A' && tc <= 'F')
                            {
                                wk = tc - 'A' + 10;
                            }
                            else if (tc >= 'a' && tc <= 'f')
                            {
                                wk = tc - 'a' + 10;
                            }
                            num *= 16;
                            num += wk;
                        }
                    }
                    else {
                        try {
                            // Text that is not a valid decimal integer, including an empty span
                            // such as ",,", becomes 0 instead of stopping the parse.
                            num = int.Parse(str.Substring(sidx, idx - sidx));
                        }catch(System.Exception) {
                            num = 0;
                        }
                    }
                    str_num_idx = idx+1;
                    str_end_cod = ci;
                    msg_num[msg_num_cnt] = num;
                    msg_num_cnt++;
                    // Only a comma continues to the next number, and only when ',' is listed in
                    // end.
                    if (ci == ',')
                    {
                        sidx = idx + 1;
                    }
                    else { return; }
                }
            }
        }
    }
    //************************************************************************
    //! メッセージ内の終了コードまでの文字を数値に変換する
    //************************************************************************
    //! @brief メッセージ内の終了コードまでの文字を数値に変換する
    //! @param[in] str 対象となるメッセージ
    //! @param[in] idx 開始位置
    //! @param[in] end 終了コード
    //! @param[out] 取りだした文字列（数値バージョン）
    //!
    static int str_num_get(string str, int idx, string end)
    {
        // Reads one number from idx up to the first character of end, returns it and leaves
        // str_num_idx past the terminator and str_end_cod set to it; a leading '+' is skipped and
        // a leading apostrophe or "0x" selects hexadecimal. A '.' splits off a fraction: the
        // integer part is returned, str_num_dec receives the fraction digits as an integer and
        // str_num_car the base raised to their count.
        string tstr;
        int num;
        int i, j;
        char ci, tc;
        int wk , dec;

        int str_len;
        int end_len;
        char[] str_c = str.ToCharArray();

        int sidx = idx;
        // []内の数値を取得するイベント番号／ステータス番号を表したものを文字列で得る
        if (idx < str.Length && str[idx] == '+')
        {
            idx++;
        }
        sidx = idx;
        str_end_cod = (char)0x00;
        str_len = str.Length;
        end_len = end.Length;
        dec = 0;
        // str_num_dec is first a flag that a '.' was seen and later the fraction value;
        // str_num_car starts out as the base.
        str_num_dec = 0;
        str_num_car = 10;
        if (idx < str.Length && str[idx] == '\'')
        {
            // sidx still points at the apostrophe, and the hex loop reads it as a zero digit, so
            // the value is unaffected.
            str_num_car = 16;
            ++idx;
        }
        for (; idx < str_len; idx++)
        {
            ci = str_c[idx];
            for (i = 0; i < end_len; i++)
            {
                if (ci == end[i] || ci == '.')
                {
                    tstr = str.Substring(sidx, 2);
                    if (tstr == "0x" || str_num_car == 16)
                    {
                        str_num_car = 16;
                        num = 0;
                        for (j = sidx; j < idx; j++)
                        {
                            tc = str_c[j];
                            wk = 0;
                            if (tc >= '0' && tc <= '9')
                            {
                                wk = tc - '0';
                            }
                            else if (tc >= 'A' && tc <= 'F')
                            {
                                wk = tc - 'A' + 10;
                            }
                            else if (tc >= 'a' && tc <= 'f')
                            {
                                wk = tc - 'a' + 10;
                            }
                            num *= 16;
                            num += wk;
                        }
                    }
                    else
                    {
                        try
                        {
                            num = int.Parse(str.Substring(sidx, idx - sidx));
                        }
                        catch (System.Exception)
                        {
                            num = 0;
                        }
                    }
                    // At '.', the integer part is kept in dec and scanning resumes after it;
                    // str_num_idx and str_end_cod are only set at the final terminator.
                    if (ci == '.')
                    { dec = num; sidx = idx + 1; str_num_dec = 1; break; }
                    else if (str_num_dec != 0) {
                        // Traced with "12.05]" and end "]": '.' stores dec 12, then ']' parses
                        // "05" as 5, so the method returns 12 with str_num_dec 5 and str_num_car
                        // 10*10 = 100, meaning 12 + 5/100.
                        str_num_dec = num;
                        num = dec;
                        dec = str_num_car;
                        // Starting at sidx + 1 makes the loop run one time fewer than the fraction
                        // length, so dec ends as the base to the power of that length.
                        for (j = sidx + 1; j < idx; j++)
                        {
                            dec *= str_num_car;
                        }
                        str_num_car = dec;
                    }
                    str_num_idx = idx + 1;
                    str_end_cod = ci;
                    return num;
                }
            }
        }
        // Without any terminator the result is 0 and str_end_cod stays 0.
        return 0;
    }
    //************************************************************************
    //! コード付文字列表示
    //************************************************************************
    //! @brief コード付文字列表示
    //! @param[in] str  対象となる文字列
    //! @param[in] x    表示位置Ｘ
    //! @param[in] y    表示位置Ｙ
    //! @param[in] col  カラーNo
    //! @param[in] cen  0以外:センタリング
    //! @param[in] bold 1:bold
    //!
    static void code_string_draw(string str, int x, int y, int col, int cen, int bold)
    {
        byte wk_b;
        // Wait mode 4 suppresses both drawing and recording.
        if (scr_msg_wait == 4) { return; }
        // The drawn text is appended to the current line buffer that msg_rireki_set later moves
        // into the history, except for shop messages and wait mode 2.
        if (scr_msg_shop_msg_flg == 0 && scr_msg_wait != 2)
        {
            now_scr_msg[scr_keep_msg_idx2] += str;
        }
        setColor(col_tbl[col]);
        // When uin_cnt_max is at most 1 and no shop message is shown, any colour other than 1
        // forces mode 3 whatever bold was passed.
        if (uin_cnt_max > 1 || scr_msg_shop_msg_flg != 0) { }
        else if (col != 1) { bold = 3; }
        // Mode 0 draws plainly; modes 2 and 3 use drawString_sub styles 5 and 4, and mode 1 or any
        // other value uses styles 3 and 2, the first of each pair when centred.
        if (bold == 0)
        {
            if (cen != 0) { drawStringCenter(str, x, y); }
            else { drawString(str, x, y); }
			return;
        }
        else if (bold == 2 || bold == 3)
        {
            // scr_bold_flg is saved and restored around the sub draw, so modes 2 and 3 leave it as
            // they found it; only mode 2 also calls set_act_col.
            wk_b = (byte)(scr_bold_flg ? 1 : 0);
            setHutiColor(0);
            if (bold == 2) { set_act_col(); }
            if (cen != 0) { drawString_sub(str, x, y, 5); }
            else { drawString_sub(str, x, y, 4); }
            scr_bold_flg = (wk_b == 1);
        }
        else if (cen != 0) { drawString_sub(str, x, y, 3); }
        else { drawString_sub(str, x, y, 2); }
    }
    static string StrKeta(string str, int keta)
    {
        // Pads str with spaces to a width of keta, on the left; a keta of 10 or more means width
        // keta % 10 with the spaces on the right. StrKeta("ab", 4) gives "  ab", StrKeta("ab", 14)
        // gives "ab  ", and text already at or past the width is returned unchanged.
        int i;
        int flg = 0;
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        if (keta >= 10) { flg = 1; keta %= 10; }
        for (i = str.Length; i < keta; i++)
        {
            if (flg != 0) { sb.Append(str); sb.Append(" "); str = sb.ToString(); sb.Length = 0; }
            else {sb.Append(" "); sb.Append(str); str = sb.ToString(); sb.Length = 0; }
        }
        return str;
    }
    static string NumKeta(int num, int keta)
    {
        // Formats num to keta places; as in StrKeta a keta of 10 or more selects the second form
        // with keta % 10. The first form adds num_keta_tbl[keta] to num and drops the first
        // character of the sum's text; the second puts nums in front and drops its first 9 - keta
        // characters.
        int flg = 0;
        string str;

        if (keta >= 10) { flg = 1; keta %= 10; }
        if (flg == 0)
        {
            if (num < 0)
            {
                // A negative number is formatted from its absolute value with one place less, and
                // the dropped leading character is replaced by '-'.
                num *= -1;
                --keta;
                str = string.Empty + (num + num_keta_tbl[keta]);
                str = "-" + str.Substring(1);
            }
            else
            {
                str = string.Empty + (num + num_keta_tbl[keta]);
                // With width 0 the sum's text is kept whole.
                if (keta != 0)
                {
                    str = str.Substring(1);
                }
            }
        }
        else
        {
            // In the second form a negative number's own '-' needs a place, so one more leading
            // character of nums is dropped.
            if (num < 0 )
            {
                --keta;
            }
            str = nums + num;
            str = str.Substring(9 - keta);
        }
        return str;
    }
    static string str_num_bai(string str)
    {
        // Each ASCII digit is shifted to character code digit + 0x4f, so '3' becomes the character
        // with code 0x52; '-' becomes a full-width minus and everything else is copied unchanged.
        int i;
        string r_str = string.Empty;
        for (i = 0; i < str.Length; i++)
        {
            if (str[i] >= '0' && str[i] <= '9')
            {
                r_str += (char)(((char)str[i] - '0') + (char)0x4f);
			}else if(str[i] == '-') {
				r_str += "－";
            }
            else { r_str += str[i]; }
        }
        return r_str;
    }

    //! @brief キャラクター作成
    void char_make_ctrl()
    {
        // Slot i pairs with makFlgIdx[i], a byte-code offset of a creation record, 0 meaning no
        // record. An active slot (gchr_flg bit 0) whose record is gone is removed: flags cleared,
        // its hit area at the old position released, and for type 12 its mini-map point updated
        // with mode 1; active slots that still have a record are left alone.
        int wk, i;
        byte par_wk;
        byte par_wk2;
        // キャラクター作成コントロール
        eveChrCnt = makFlgCnt;
        for (i = 0; i < eveChrCnt; i++)
        {
            wk = makFlgIdx[i];
            if ((gchr_flg[i] & 1) != 0)
            {
                if (wk == 0)
                {
                    gchr_flg[i] = 0;
                    set_hit_atr(gchr_old_x[i], gchr_old_y[i],
                        gchr_atr_size_x[i], gchr_atr_size_y[i], false);
                    map_rewrite_flg = 1;
                    if (gchr_char_type[i] == 12) { mini_map_point_set(gchr_x[i], gchr_y[i], gchr_atr_size_x[i], gchr_atr_size_y[i], 1); }
                }
                continue;
            }
            if (wk == 0) { continue; }
            // Byte 1 packs two fields (low 6 bits, top 2 bits) and byte 2 two nibbles; e.g. 0xC5
            // gives 5 and 3, 0x37 gives 3 (high) and 7 (low). Bytes 3 to 11 and 14 are passed as
            // they are.
            par_wk = (byte)get_byte_code(wk + 1);
            par_wk2 = (byte)get_byte_code(wk + 2);
            gchr_Chara(i, (short)get_byte_code(wk + 3), 
                (short)get_byte_code(wk + 4), (byte)(par_wk & 0x3f), 
                (byte)(par_wk >> 6 & 0x03), (byte)(par_wk2 >> 4 & 0x0f),
                (byte)(par_wk2 & 0x0f), (short)get_byte_code(wk + 5), 
                (short)get_byte_code(wk + 6), (short)get_byte_code(wk + 7), 
                (short)get_byte_code(wk + 8), (short)get_byte_code(wk + 9), 
                (byte)get_byte_code(wk + 10), (byte)get_byte_code(wk + 11), (short)get_byte_code(wk + 14));
        }

        // INIT
        if (eveChrCnt > 0)
        {
            // ワープ作成コントロール
            worp_make_ctrl();
            // モンスター作成コントロール
            sub_mst_make_ctrl();
            // OBJECT作成コントロール
            sub_obj_make_ctrl();
        }
    }
    //! @brief ワープ作成コントロール
    static void worp_make_ctrl()
    {
        // Builds warp slots from makWorpIdx records the way char_make_ctrl builds characters, with
        // cell values multiplied by 20, then appends the map's own warps once, guarded by
        // map_worp_make_flg.
        int i, wk, par0, par1;
        byte par_wk;
        byte par_wk2;

        worp_chr_cnt = makWorpCnt;
        for (i = 0; i < worp_chr_cnt; i++)
        {
            wk = makWorpIdx[i];
            if (worp_flg[i] != 0)
            {
                if (wk == 0)
                {
                    worp_flg[i] = 0;
                    // The mini-map mark is cleared only when no other active warp sits on the same
                    // position, so a shared marker survives; a redraw is requested only if the
                    // warp had an image.
                    if (worp_pos_kasanari_chk(i) == 0)
                    {
                        mini_map_point_set(worp_x[i], worp_y[i],
                            worp_atr_size_x[i], worp_atr_size_y[i], 1);
                    }
                    if (worp_image_num[i] != 0){ map_rewrite_flg = 1; }
                }
                continue;
            }
            if (wk == 0){ continue; }

            par_wk = (byte)get_byte_code(wk + 1);
            par_wk2 = (byte)get_byte_code(wk + 2);
            worp_flg[i] = 1;
            worp_x[i] = (short)(get_byte_code(wk + 3) * 20);
            worp_y[i] = (short)(get_byte_code(wk + 4) * 20);
            worp_image_num[i] = (byte)(par_wk & 0x3f);
            worp_muki[i] = (byte)(par_wk >> 6 & 0x03);
            worp_atr_size_x[i] = (short)(get_byte_code(wk + 5) * 20);
            worp_atr_size_y[i] = (short)(get_byte_code(wk + 6) * 20);

            // The destination is moved by half of (size - 1) cells, clamped at 0 and snapped down
            // to a multiple of 20: size 4 gives 30 then 20, size 5 gives 40, and sizes 0 or 1 give
            // 0.
            par0 = ((get_byte_code(wk + 11) - 1) * 20) / 2;
            par1 = ((get_byte_code(wk + 12) - 1) * 20) / 2;
            if (par0 < 0) { par0 = 0; }
            if (par1 < 0) { par1 = 0; }
            par0 -= par0 % 20;
            par1 -= par1 % 20;

            worp_para[i][0] = (get_byte_code(wk + 7) * 20) + par0;
            worp_para[i][1] = (get_byte_code(wk + 8) * 20) + par1;
            worp_para[i][2] = (byte)get_byte_code(wk + 9);
            worp_para[i][3] = (byte)get_byte_code(wk + 10);
            // 207 is 0xcf, the same value mes_worp_chk accepts in place of the current map number;
            // such a warp gets 3 parameters instead of 4.
            if (worp_para[i][3] == 207) { worp_para_cnt[i] = 3; }
            else { worp_para_cnt[i] = 4; }
            worp_map_name[i] = (byte)get_byte_code(wk + 13);
            worp_bit_num[i] = (byte)get_byte_code(wk + 14);
            // Only warps with a nonzero bit number are marked on the mini map, with mode 2.
            if (worp_bit_num[i] != 0)
            {
                mini_map_point_set(worp_x[i], worp_y[i],
                        worp_atr_size_x[i], worp_atr_size_y[i], 2);
            }
        }

        // Map warps go at the indices after the record warps and get no image, 3 parameters, and
        // map_cel_size instead of 20 for position and destination; & 0xff reads the stored cell
        // values as 0 to 255.
        if (map_worp_make_flg == 0)
        {
            int num;
            int wk_cnt = worp_chr_cnt;
            num = 0;
            while (num < map_worp_cnt)
            {
                worp_flg[wk_cnt] = 1;
                worp_x[wk_cnt] = (short)((map_worp[num][0] & 0xff) * map_cel_size);
                worp_y[wk_cnt] = (short)((map_worp[num][1] & 0xff) * map_cel_size);
                worp_image_num[wk_cnt] = 0;
                worp_muki[wk_cnt] = map_worp[num][2];
                worp_atr_size_x[wk_cnt] = (short)(map_worp[num][3] * 20);
                worp_atr_size_y[wk_cnt] = (short)(map_worp[num][4] * 20);
                par0 = (map_worp[num][8] - 1) * 20 / 2;
                par1 = (map_worp[num][9] - 1) * 20 / 2;
                if (par0 < 0) { par0 = 0; }
                if (par1 < 0) { par1 = 0; }
                par0 -= par0 % 20;
                par1 -= par1 % 20;

                worp_para[wk_cnt][0] =
                    ((map_worp[num][5] & 0xff) * map_cel_size) + par0;
                worp_para[wk_cnt][1] =
                    ((map_worp[num][6] & 0xff) * map_cel_size) + par1;
                worp_para[wk_cnt][2] = map_worp[num][2];
                worp_para_cnt[wk_cnt] = 3;
                worp_map_name[wk_cnt] = 0;
                worp_bit_num[wk_cnt] = 0;
                mini_map_point_set(worp_x[wk_cnt], worp_y[wk_cnt],
                        worp_atr_size_x[wk_cnt], worp_atr_size_y[wk_cnt], 2);

                ++wk_cnt;
                ++num;
            }
            map_worp_make_flg = 1;
        }

        // The count includes map warps on every call, also when they were built on an earlier
        // call, so later loops over worp_chr_cnt reach them.
        worp_chr_cnt += map_worp_cnt;
    }
    //! @brief ワープチェック
    //! @param[in] chkidx チェック対象Ｎｏ
    //! @param[out] 0:重なっていない 1～:重なっている数
    static int worp_pos_kasanari_chk(int chkidx)
    {
        // Counts active warps other than chkidx at exactly the same x and y; 0 means the position
        // is not shared.
        int i, ret;
        ret = 0;
        for (i = 0; i < worp_chr_cnt; i++)
        {
            if (worp_flg[i] != 0 && i != chkidx &&
                worp_x[i] == worp_x[chkidx] && worp_y[i] == worp_y[chkidx])
            {
                ++ret;
            }
        }
        return ret;
    }
    //! @brief モンスター作成コントロール
    void sub_mst_make_ctrl()
    {
        // Monster slots start at mst_chr_idx. A slot counts as live when gchr_flg bit 0 is set and
        // gchr_flg2 bit 1 is clear; if its record is gone it is marked with 0x11, 0x02 and type 2
        // instead of being cleared.
        int i, wk, ii;
        byte par_wk;
        byte par_wk2;
        mst_chr_cnt = makMstCnt;
        for (i = 0; i < mst_chr_cnt; i++)
        {
            wk = makMstIdx[i];
            ii = i + mst_chr_idx;
            if ((gchr_flg[ii] & 1) != 0 && (gchr_flg2[ii] & 2) == 0)
            {
                if (wk == 0)
                {
                    gchr_flg[ii] = 0x11;
                    gchr_flg2[ii] = 0x02;
                    gchr_char_type[ii] = 2;
                    map_rewrite_flg = 1;
                }
                continue;
            }
            if (wk == 0) { continue; }
            // A record is built only into a slot whose gchr_flg2 bit 1 is set, as the removal
            // above leaves it; both flag words are reset first, and -1 is passed where
            // char_make_ctrl passes byte 14.
            if ((gchr_flg2[ii] & 2) == 0) { continue; }
            gchr_flg[ii] = 0;
            gchr_flg2[ii] = 0;
            par_wk = (byte)get_byte_code(wk + 1);
            par_wk2 = (byte)get_byte_code(wk + 2);
            gchr_Chara(ii, 
                (short)get_byte_code(wk + 3), (short)get_byte_code(wk + 4),
                (byte)(par_wk & 0x3f), (byte)(par_wk >> 6 & 0x03),
                (byte)(par_wk2 >> 4 & 0x0f), (byte)(par_wk2 & 0x0f), 
                (short)get_byte_code(wk + 5), (short)get_byte_code(wk + 6), 
                (short)get_byte_code(wk + 7), (short)get_byte_code(wk + 8),
                (short)get_byte_code(wk + 9), (byte)get_byte_code(wk + 10), 
                (byte)get_byte_code(wk + 11), -1);
        }
    }
    //! @brief OBJECT作成コントロール
    void sub_obj_make_ctrl()
    {
        // Same rules as sub_mst_make_ctrl, applied to object slots from obj_chr_idx and the
        // makObjIdx records.
        int i, wk, ii;
        byte par_wk;
        byte par_wk2;
        obj_chr_cnt = makObjCnt;
        for (i = 0; i < obj_chr_cnt; i++)
        {
            wk = makObjIdx[i];
            ii = i + obj_chr_idx;
            if ((gchr_flg[ii] & 1) != 0 && (gchr_flg2[ii] & 2) == 0)
            {
                if (wk == 0)
                {
                    gchr_flg[ii] = 0x11;
                    gchr_flg2[ii] = 0x02;
                    gchr_char_type[ii] = 2;
                    map_rewrite_flg = 1;
                }
                continue;
            }
            if (wk == 0) { continue; }
            if ((gchr_flg2[ii] & 2) == 0) { continue; }
            gchr_flg[ii] = 0;
            gchr_flg2[ii] = 0;
            par_wk = (byte)get_byte_code(wk + 1);
            par_wk2 = (byte)get_byte_code(wk + 2);
            gchr_Chara(ii, 
                (short)get_byte_code(wk + 3), (short)get_byte_code(wk + 4),
                (byte)(par_wk & 0x3f), (byte)(par_wk >> 6 & 0x03),
                (byte)(par_wk2 >> 4 & 0x0f), (byte)(par_wk2 & 0x0f), 
                (short)get_byte_code(wk + 5), (short)get_byte_code(wk + 6), 
                (short)get_byte_code(wk + 7), (short)get_byte_code(wk + 8),
                (short)get_byte_code(wk + 9), (byte)get_byte_code(wk + 10), 
                (byte)get_byte_code(wk + 11), -1);
        }
    }
    //! イベント・メッセージを遊ばすかチェック
    public bool Scr_event_go_chk(byte ev_num)
    {
        int num, i, j;
        bool ret = false;

        // An event starts only when the slot's bit 29 is clear, no event is running (scr_flg[36]
        // and scr_hensu[3] both 0) and the character type is not 1.
        if ((gchr_flg[ev_num] & (1<<29)) == 0 && scr_flg[36] == 0 && scr_hensu[3] == 0 && gchr_char_type[ev_num] != 1)
        {
            // scr_hensu[2], [10], [500] and [501] are filled before scr_action_chk, with the
            // action number, the character slot and slot 0's object position.
            i = scr_hensu[15];
            scr_hensu[2] = (short)i;
            scr_hensu[10] = (short)(ev_num & 0xff);
            scr_hensu[500] = gchr_object_x[0];
            scr_hensu[501] = gchr_object_y[0];
            if ((num = scr_action_chk(scr_hensu[15], tbl_make_base[1], tbl_make_makFlg[1])) >= 0)
            {
                // Byte 1 of the found record is the event kind; 0 means nothing to run, and kind
                // 22 runs only when eve_msg_go_chk finds a message.
                if ((j = get_byte_code(num + 1)) != 0)
                {
                    i = 1;
                    if (j == 22 && !eve_msg_go_chk()) { i = 0; }
                    if (i == 1)
                    {
                        if (j == 4 && set_par_flg == 0) { makParCnt = 0; }
                        // 飲み込みキー
                        movKey = 0;
                        eve_chr_num = ev_num;

                        // Setting scr_hensu[3] and scr_flg[36] blocks further starts here and
                        // makes Scr_lock_chk report a lock until they are cleared.
                        scr_hensu[3] = (short)j;
                        scr_hensu[0] = 2;
                        scr_flg[36] = 1;
                        ret = true;
                    }
                }
            }
        }
        return ret;
    }
    //! NPCなどの動作用ロックチェック
    static bool Scr_lock_chk()
    {
        // A pending NPC event keeps the lock until the player's scripted walk ends, which
        // chr_mov_ctrl marks with 7.
        if (npc_eve_req != -1 && player_walk_end_flg != 7) { return true; }
        // Wait mode 3 without mov_next_chk unlocks even while an event, movement or message is
        // active.
        if (scr_msg_wait == 3 && !mov_next_chk) { return false; }
        else if (scr_flg[36] != 0 || scr_hensu[3] != 0 || chr_mov_flg != 0 || scr_msg_idx != -1 || scr_msg_wait != 0)
        {
            return true;
        }
        return false;
    }
    //! キャラクター移動ドライブ
    static bool chr_mov_ctrl(int idx)
    {
        bool ret = false;
        byte wk;
        bool end_flg = false;

        // chr_mov_flg is the state: 0 starts a script at idx with the player (slot 0), speed 5 and
        // step 20; 2 reads commands; 1 means a step was issued and waits for chr_mov_code_get,
        // during which this method does nothing and returns false.
        if (chr_mov_flg == 0)
        {
            chr_mov_ply = 0;
            chr_mov_idx = 0;
            chr_mov_flg = 2;
            chr_mov_num = 0;
            chr_mov_spd = 5;
            chr_mov_dis = 20;

            // Bit 0x40000 marks the character being driven; it and bits 0xc0 are cleared when
            // control moves to another slot or the script ends.
            gchr_flg[chr_mov_num] |= 0x40000;
        }
        if (chr_mov_flg == 2)
        {
            while (!end_flg)
            {
                wk = (byte)get_byte_code(idx + chr_mov_idx);
                switch (wk)
                {
                    // 0x80 ends the script only once the character has reached its target;
                    // otherwise the offset is not advanced, so the same 0x80 is read again on the
                    // next call.
                    case 0x80:
                        if (gchr_x[chr_mov_num] == gchr_object_x[chr_mov_num] && gchr_y[chr_mov_num] == gchr_object_y[chr_mov_num])
                        {
                            if (chr_mov_ply != 0) { player_walk_end_flg = 7; }
                            gchr_flg[chr_mov_num] &= ~0x400c0;
                            chr_mov_flg = 0;
                            ret = true;
                        }
                        else { map_rewrite_flg = 1; }
                        end_flg = true;
                        break;
                    // 0x81 switches the driven character to the slot number in the next byte.
                    case 0x81:
                        gchr_flg[chr_mov_num] &= ~0x400c0;
                        ++chr_mov_idx;
                        chr_mov_num = (byte)get_byte_code(idx + chr_mov_idx);
                        gchr_flg[chr_mov_num] |= 0x40000;
                        ++chr_mov_idx;
                        break;
                    case 0x82:
                        gchr_flg[chr_mov_num] |= 0xc0;
                        ++chr_mov_idx;
                        break;
                    case 0x83:
                        gchr_flg[chr_mov_num] &= ~0xc0;
                        ++chr_mov_idx;
                        break;
                    // 0x85 steps 20 in the character's current facing and marks a player move
                    // whatever slot is driven.
                    case 0x85:
                        chr_mov_dis = 20;
                        chr_mov_cod = gchr_muki[chr_mov_num];
                        map_rewrite_flg = 1;
                        chr_mov_ply = 1;
                        chr_mov_flg = 1;
                        ++chr_mov_idx;
                        end_flg = true;
                        break;
                    // 0x84 moves at speed 10 in the previous direction up to the screen edge; with
                    // direction 0, scr_x 100 and gchr_x 300 the distance is 100 + 480 - 300 = 280.
                    // It also sets scr_flg[13] and pins the view to scr_x, scr_y.
                    case 0x84:
                        scr_flg[13] = 1;
                        view_x = view_object_x = scr_x;
                        view_y = view_object_y = scr_y;
                        chr_mov_spd = 10;
                        switch (chr_mov_cod)
                        {
                            case 0:
                                chr_mov_dis = (short)(scr_x + 480 - gchr_x[chr_mov_num]);
                                break;
                            case 1:
                                chr_mov_dis = (short)(gchr_y[chr_mov_num] - scr_y + 20);
                                break;
                            case 2:
                                chr_mov_dis = (short)(gchr_x[chr_mov_num] - scr_x + 20);
                                break;
                            case 3:
                                chr_mov_dis = (short)(scr_y + 480 - gchr_y[chr_mov_num]);
                                break;
                        }
                        wk = chr_mov_cod;
                        map_rewrite_flg = 1;
                        if (chr_mov_num == 0) { chr_mov_ply = 1; }
                        chr_mov_cod = wk;
                        chr_mov_flg = 1;
                        ++chr_mov_idx;
                        end_flg = true;
                        break;
                    // Any other byte is a direction code, taken as one step of the current
                    // chr_mov_dis.
                    default:
                        map_rewrite_flg = 1; // 再描画フラグＯＮ
                        if (chr_mov_num == 0) { chr_mov_ply = 1; } // プレイヤー移動指示
                        chr_mov_cod = wk; // 移動方向
                        chr_mov_flg = 1; // 移動中にする
                        ++chr_mov_idx;
                        end_flg = true;
                        break;
                }
            }
        }
        return ret;
    }
    //! 移動が終わったかどうか
    static bool chr_mov_code_get(int num)
    {
        // Returns true once for each issued step of character num and switches the driver back to
        // reading commands; other slots and other states get false.
        bool ret = false;
        if (chr_mov_flg == 1 && chr_mov_num == num)
        {
            chr_mov_flg = 2;
            ret = true;
        }
        return ret;
    }
    //! イベント・メッセージを遊ばすかチェック
    public bool eve_msg_go_chk()
    {
        // Uses scr_hensu[260], the value hen_calc_chk derives, and stores the found event number
        // in both map_msg_eve and scr_hensu[245].
        map_msg_eve = scr_hensu[245] = chk_event(4, scr_hensu[260]);
        if (eve_msg_go_chk_sub(scr_hensu[245])) { return true; }
        return false;
    }
    public bool eve_msg_go_chk_sub(short ev_num)
    {
        // 9999 means no event; otherwise the message id is 10000 + ev_num, e.g. 12 gives 10012,
        // looked up under scr_hensu[240].
        if (ev_num != 9999)
        {
            int idx = 10000 + ev_num;
            int mak = chk_scr_msg(scr_hensu[240], idx);
            if (mak != -1)
            {
                scr_hensu[248] = (short)idx;
                scr_msg_clr();
                return true;
            }
        }
        // On failure scr_hensu[248] becomes 9999, so it reflects only the latest check.
        scr_hensu[248] = 9999;
        return false;
    }
    //! モンスターチェック処理
    public void mes_chr_make_chk()
    {
        // The pending request is consumed only while scr_hensu[1] is nonzero; with 0 the flag
        // stays set for a later call.
        if (chrMakChk == true && scr_hensu[1] != 0)
        {
            // イベントにキャラクター作成の命令があった時
            if (scr_action_chk(scr_hensu[1], tbl_make_base[0], tbl_make_makFlg[0]) >= 0)
            {
                // キャラ初期化
                char_make_ctrl();
            }
            chrMakChk = false;
        }
    }
    //! ワープチェック処理
    void mes_worp_chk()
    {
        // Applies a pending warp once: a warp to 0xcf or the current map moves the character in
        // place unless scr_flg[63] is set, otherwise the map-change path is taken.
        if (mes_worp_flg != 0)
        {
            if ((worpMap == 0xcf || worpMap == mapNum) && scr_flg[63] == 0)
            {
                chara_worp((short)worpPosX, (short)worpPosY, worpMuki);
                // scr_flg[53] == 2 requests a one-time effect at screen centre and is reset after
                // use.
                if (scr_flg[53] == 2)
                {
                    efe_set(11, 4, SCREEN_WIDTH / 2, SCREEN_HEIGHT / 2, 0);
                    scr_flg[53] = 0;
                }
            }
            else
            {
                // Map change: position from scr_hensu[229], scr_hensu[6] set to 6, the map name
                // suppressed unless scr_flg[73] or scr_flg[178] is set, and 178 reset.
                set_map_pos(scr_hensu[229]);
                scr_hensu[6] = 6;
                if (scr_flg[73] == 0 && scr_flg[178] == 0) { map_name_cancel = 1; }
                scr_flg[178] = 0;
            }
            mes_worp_flg = 0;
        }
    }
    //! 特殊イベントフラグ停止チェック(とりあえずリスト設置)
    //! @param[in] eve イベントNo
    //! @param[out] 処理フラグが0以外なら可能
    static bool flg_eve_sys_set_chk(int eve)
    {
        int i;
        bool ret = true;
        // Only events 0 to 169 not listed in flg_eve_sys_set_cancel_tbl are accepted;
        // flg_eve_sys_set then writes scr_flg[230 + eve], so flags 230 to 399.
        if (eve >= 0 && eve < 170)
        {
            for (i = 0; i < flg_eve_sys_set_cancel_tbl.Length; i++)
            {
                if (eve == flg_eve_sys_set_cancel_tbl[i]) { ret = false; break; }
            }
        }
        else { ret = false; }
        return ret;
    }
    //! 特殊イベントフラグセット(のチェック含む)
    //! @param[in] eve イベントNo
    //! @param[out] 停止・成功の関係無く終わる
    static void flg_eve_sys_set(int eve)
    {
        // 停止チェック
        if (flg_eve_sys_set_chk(eve) == true) { scr_flg[230 + eve] = 1; }
    }
    //! @brief TOP画面メッセージの次の入力可能場所を取得
    //! @param[out] -1:エラー時 0以降:ポインタ
    int get_top_msg_idx()
    {
        int i;
        int ret = -1;
        // Slots whose first value is 9999 are free; the first of 30 is returned, or -1 when all
        // are used.
        for (i = 0; i < 30; i++)
        {
            if (top_msg_tbl[i][0] == 9999)
            {
                ret = i;
                break;
            }
        }
        return ret;
    }
    //! @brief TOP画面メッセージの次の入力可能場所を取得
    //! @param[out] -1:エラー時 0以降:ポインタ
    int get_top_msg_idx2()
    {
        int i;
        int ret = -1;
        // A slot is free when it holds string.Empty; a null entry does not compare equal and
        // counts as used.
        for (i = 0; i < 30; i++)
        {
            if (top_msg[i] == string.Empty)
            {
                ret = i;
                break;
            }
        }
        return ret;
    }
    void del_msg_com(string msg)
    {
        int i, j, msg_len, ix;
        char[] msg_char = msg.ToCharArray();
        // Finds the first "T(" and stores the text after the next ')' in a free top_msg slot;
        // without "T(" or ')' nothing is stored.
        msg_len = msg.Length;
        // T( キャラオン
        for (i = 0; i < msg_len; i++)
        {
            if (msg_char[i] == 'T' && i + 1 < msg_len && msg_char[i + 1] == '(') { break; }
        }
        ix = 0;
        // ix limits this to the first ')'; an empty remainder is stored as string.Empty, which
        // leaves that slot free for get_top_msg_idx2.
        for (; i < msg_len; ++i)
        {
            if (ix == 0 && msg_char[i] == ')')
            {
                if (i < msg_len)
                {
                    j = get_top_msg_idx2();
                    if (j >= 0)
                    {
                        top_msg[j] = msg.Substring(i + 1);
                    }
                }
                ++ix;
            }
        }
    }
    void del_msg_str(System.Text.StringBuilder ret_msg, string msg)
    {
        // Keeps only the spans from each '%' through the following ')' inclusive, appending them
        // to ret_msg; "a%X(1)b" gives "%X(1)", and a span without ')' runs to the end.
        int i, len;
        len = msg.Length;
        for (i = 0; i < len; i++)
        {
            if (msg[i] == '%')
            {
                for (; i < len; i++)
                {
                    ret_msg.Append(msg.Substring(i,1));
                    if (msg[i] == ')') { break; }
                }
            }
        }
    }
    void del_com_str(System.Text.StringBuilder ret_msg, string msg)
    {
        // Copies msg to ret_msg without the spans from each '%' through the next '%'; "ab%c1%d"
        // gives "abd", and an unmatched '%' drops the rest.
        int i, len;
        len = msg.Length;
        for (i = 0; i < len; i++)
        {
            if (msg[i] == '%')
            {
                for (i++; i < len; i++)
                {
                    if (msg[i] == '%') { break; }
                }
            }
            else
            {
                ret_msg.Append(msg.Substring(i, 1));
            }
        }
    }
    // 履歴保存
    // 取得したメッセージを履歴に保存する
    void msg_rireki_set()
    {
        // Moves up to 5 current lines into the 15-entry history; when it is full the oldest entry
        // is shifted out first.
        int i;
        for (i = 0; i < 5; i++)
        {
            // Empty or single-space lines are skipped and left in place.
            if (now_scr_msg[i] != string.Empty && (now_scr_msg[i] != " "))
            {
                if (scr_keep_msg_idx == 15)
                {
                    for (int j = 1; j < 15; j++)
                    {
                        scr_keep_msg[j - 1] = scr_keep_msg[j];
                        scr_keep_name_idx[j - 1] = scr_keep_name_idx[j];
                    }
                    scr_keep_msg_idx--;
                }
                scr_keep_msg[scr_keep_msg_idx] = now_scr_msg[i];
                scr_keep_name_idx[scr_keep_msg_idx] = -1;
                if (i == 0)
                {
                    scr_keep_name_idx[scr_keep_msg_idx] = 1;
                    keep_scr_name = now_scr_msg[i];
                }
                now_scr_msg[i] = string.Empty;
                ++scr_keep_msg_idx;
            }
        }
    }
}

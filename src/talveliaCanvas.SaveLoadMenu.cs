/*
 * Draws and runs parts of the system menu: the version and debug overlays, the return-to-title
 * yes/no prompt, the save/load slot screen, the speech box and the review popup. It also resets or
 * restores the whole game state. Each save slot has an 82-short summary record in data file 12.
 * save_data_info_save writes one record and save_data_info_delete zeroes its first word.
 * save_item_make reads the records back into sav_tmp_dat, which save_item_draw and save_load_menu
 * render and is_save_data_chk inspects. genCnt and genFlg hold the two-step state of a yes/no
 * prompt, and sftKeyChg and sftKeyChg2 hold pending soft-key layouts; game_end_chk turns the
 * request code in scr_hensu[6] into the next gamPha.
 */
using System;
using Java;
using KeyPad;

public partial class talveliaCanvas : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Draws the version label at the top of the screen. A touch on the label area while no prompt
    /// is open (genCnt 0) toggles opt_ver_draw_flg, which switches the label between the version
    /// string and the build-time string.
    /// </summary>
    private void ver_draw()
    {
        string empty = string.Empty;
        // ゲーム表示バージョン
        string sDisp = "0.0.1";
        // マスター表示用文字列
        string sMaster = "1.0.0";
        // マスターアップ日時
        string sMakeTime = "2013/12/20 11:15";
        // クラック対策
        empty = "g";
        // The suffix after the version is "g", or "ga" when crack_flg is non-zero.
        if (crack_flg != 0)
        {
            empty = empty + "a";
        }
        // In key mode (sys_save[12] non-zero) on a device other than Xperia Play, touch areas are
        // enabled only around the CheckTouchArea call and disabled right after it. This lets the
        // label react to touch without leaving touch input on for the rest of the frame.
        if ((sys_save[12] != 0) && !isXperiaPlay)
        {
            KeyPad.KeyPad.EnableTouchArea();
        }
        // The flag is toggled with +1 and & 1, so it cycles 0, 1, 0.
        if ((genCnt == 0) && KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 210 + 143, 3, 454, 0x30, -1))
        {
            opt_ver_draw_flg = (byte)((opt_ver_draw_flg + 1) & 1);
        }
        if ((sys_save[12] != 0) && !isXperiaPlay)
        {
            KeyPad.KeyPad.DisableTouchArea();
        }
        setColor(0xffffff);
        setHutiColor(0);
        // The white text with a black outline is set just above and is used by all three label
        // variants.
        if (opt_ver_draw_flg == 0)
        {
            if (IApplication.master)
            {
                drawString_sub("ver:" + sMaster + empty, SCREEN_OFS_X + 353 + 227, 6, 5);
            }
            else
            {
                drawString_sub("ver:" + sDisp + empty, SCREEN_OFS_X + 353 + 227, 6, 5);
            }
        }
        else
        {
            drawString_sub("mk:" + sMakeTime, SCREEN_OFS_X + 353 + 227, 6, 5);
        }
    }

    //デバッグ用ボタン
    private void debug_button_draw()
    {
        // Each debug_btn_pos_tbl row holds x, y, width and height. Labels are centred at x +
        // width/2 and drawn 6 pixels below the top. gamPha 34 shows rows 0 and 2, and gamPha 13
        // shows rows 1, 2 and 3, in both cases only while no menu is open (mnuFlg 0).
        setColor(0xffffff);
        if ((gamPha == 34) && (mnuFlg == 0))
        {
            window_draw(SCREEN_OFS_X + debug_btn_pos_tbl[0][0], debug_btn_pos_tbl[0][1], debug_btn_pos_tbl[0][2], debug_btn_pos_tbl[0][3], 2);
            drawString_sub("即死", SCREEN_OFS_X + debug_btn_pos_tbl[0][0] + (debug_btn_pos_tbl[0][2] / 2), debug_btn_pos_tbl[0][1] + 6, 1);

            window_draw(SCREEN_OFS_X + debug_btn_pos_tbl[2][0], debug_btn_pos_tbl[2][1], debug_btn_pos_tbl[2][2], debug_btn_pos_tbl[2][3], 2);
            drawString_sub("全滅", SCREEN_OFS_X + debug_btn_pos_tbl[2][0] + (debug_btn_pos_tbl[2][2] / 2), debug_btn_pos_tbl[2][1] + 6, 1);
        }
        if ((gamPha == 13) && (mnuFlg == 0))
        {
            window_draw(SCREEN_OFS_X + debug_btn_pos_tbl[1][0], debug_btn_pos_tbl[1][1], debug_btn_pos_tbl[1][2], debug_btn_pos_tbl[1][3], 2);
            drawString_sub("会敵", SCREEN_OFS_X + debug_btn_pos_tbl[1][0] + (debug_btn_pos_tbl[1][2] / 2), debug_btn_pos_tbl[1][1] + 6, 1);

            window_draw(SCREEN_OFS_X + debug_btn_pos_tbl[2][0], debug_btn_pos_tbl[2][1], debug_btn_pos_tbl[2][2], debug_btn_pos_tbl[2][3], 2);
            drawString_sub("DEB", SCREEN_OFS_X + debug_btn_pos_tbl[2][0] + (debug_btn_pos_tbl[2][2] / 2), debug_btn_pos_tbl[2][1] + 6, 1);

            window_draw(SCREEN_OFS_X + debug_btn_pos_tbl[3][0], debug_btn_pos_tbl[3][1], debug_btn_pos_tbl[3][2], debug_btn_pos_tbl[3][3], 2);
            drawString_sub("MAP", SCREEN_OFS_X + debug_btn_pos_tbl[3][0] + (debug_btn_pos_tbl[3][2] / 2), debug_btn_pos_tbl[3][1] + 6, 1);
        }

        // The mode banner is drawn at font size 20. The previous size is read first and restored
        // at the end, so later text keeps its size.
        if (gamPha > 5)
        {
            float size = Java.Graphics.GetGameFontSize();
            Java.Graphics.SetGameFontSize(20);
            if (isXperiaPlay)
            {
                if (xperiaPlayMode == 0)
                {
                    drawString_sub("—XperiaPlay タッチモード—", SCREEN_OFS_X + 640, 6, 0);
                }
                else
                {
                    drawString_sub("—XperiaPlay キーモード—", SCREEN_OFS_X + 640, 6, 0);
                }
            }
            else
            {
                // sys_save[12] at 0 means touch mode. Otherwise GetKeypadDisp picks among three
                // key-mode labels: 0, 1, or any other value.
                if (sys_save[12] == 0)
                {
                    drawString_sub("—タッチモード—", SCREEN_OFS_X + 640, 6, 0);
                }
                else
                {
                    if (KeyPad.KeyPad.GetKeypadDisp() == 0)
                    {
                        drawString_sub("—操作不可—", SCREEN_OFS_X + 640, 6, 0);
                    }
                    else
                    {
                        if (KeyPad.KeyPad.GetKeypadDisp() == 1)
                        {
                            drawString_sub("—操作キーモード—", SCREEN_OFS_X + 640, 6, 0);
                        }
                        else
                        {
                            drawString_sub("—全画面キーモード—", SCREEN_OFS_X + 640, 6, 0);
                        }
                    }
                }
            }
            if (isEnding)
            {
                drawString_sub("—エンディングフラグ—", SCREEN_OFS_X + 640, 26, 0);
            }
            // continueAlertCnt drops by one per call until it reaches 0. The mark is shown when
            // the count mod 4 is below 2, so it blinks two calls on and two calls off, e.g. 7 and
            // 6 hidden, 5 and 4 shown.
            if (continueAlertCnt > 0)
            {
                // 点灯消灯
                if (((continueAlertCnt % 4) < 2))
                {
                    setColor(0xff0000);
                    drawString_sub("＊", SCREEN_OFS_X + 640 - 24, 6, 0);
                }
                continueAlertCnt--;
            }
            Java.Graphics.SetGameFontSize(size);
        }
    }

    //-------------------------------------------
    //        タイトルに戻りますか？
    //-------------------------------------------
    private bool ret_title_proc()
    {
        // Runs the return-to-title prompt once per frame. With genCnt 0 it waits for the bit 22
        // trigger while title_jump is 0; with genCnt 1 it draws the prompt and handles touch and
        // keys. genFlg 0 means the first choice (go to title, gamPha 5) and 1 means the second
        // (close). The result is true when the prompt was open before or after this call, and
        // false only when it stayed closed.
        int bef_genCnt = genCnt;

        //    初回はセーブを許可しない
        if (genCnt == 0)
        {
            // While the prompt is idle and clr_save_flg is 0, sftKeyChg2 is requested as 9 on
            // every call.
            if (clr_save_flg == 0)
            {
                sftKeyChg2 = 9;
            }
        }
        if (((joyTrg & (1 << 22)) != 0) && (title_jump == 0) && genCnt == 0)
        {
            snd_req_sub(17, 1);
            // Opening the prompt puts the cursor on genFlg 1, the closing choice, and requests
            // sftKeyChg2 0.
            genCnt = 1;
            genFlg = 1;
            sftKeyChg2 = 0;
        }
        else if (genCnt == 1)
        {
            draw_yes_no_dlg("タイトルに戻りますか?", genFlg);
            // TouchYesNo returns -1 when nothing is touched. A touch on the choice that is not
            // highlighted only moves the cursor; a touch on the highlighted choice confirms it.
            touch_sel = TouchYesNo(0);
            if (touch_sel != -1)
            {
                if (genFlg != touch_sel)
                {
                    snd_req_sub(16, 1);
                    genFlg = (byte)touch_sel;
                }
                else
                {
                    snd_req_sub(17, 1);
                    if (genFlg == 0)
                    {
                        // Leaving from gamPha 18 frees image slot 2 before switching to gamPha 5,
                        // but only if its texture or pattern is loaded.
                        if (gamPha == 18)
                        {
                            if (((_tex_tbl[2] != null) || (all_pat[2] != null)))
                            {
                                image_delete(2);
                            }
                        }
                        gamPha = 5;
                    }
                    else
                    {
                        // Closing the prompt restores the soft keys: sftKeyChg 3 and sftKeyChg2 9
                        // when clr_save_flg is 0, otherwise sftKeyChg 9. Setting genCnt to 0 then
                        // hides the prompt from the next call on.
                        if (clr_save_flg == 0)
                        {
                            sftKeyChg = 3;
                            // 左右キーを有効にする
                            sftKeyChg2 = 9;
                        }
                        else
                        {
                            sftKeyChg = 9;
                        }
                        genCnt = 0;
                    }
                }
            }
            else if ((joyCnt & 0xa0104) != 0)
            {
                // This branch tests joyCnt rather than joyTrg against the 0xa0104 mask, and flips
                // the highlighted choice between 0 and 1.
                genFlg = (byte)((genFlg + 1) & 1);
                snd_req_sub(16, 1);
            }
            else if (((joyTrg & ((1 << 5) | (1 << 20))) != 0) || ((joyTrg & (1 << 21)) != 0) || ((joyTrg & (1 << 23)) != 0))
            {
                snd_req_sub(17, 1);
                // Bits 5 or 20 confirm the highlighted choice, so with genFlg 0 they go to the
                // title. Bits 21 or 23, or bits 5 or 20 with genFlg 1, close the prompt instead.
                if (((joyTrg & ((1 << 5) | (1 << 20))) != 0) && (genFlg == 0))
                {
                    if (gamPha == 18)
                    {
                        if (((_tex_tbl[2] != null) || (all_pat[2] != null)))
                        {
                            image_delete(2);
                        }
                    }
                    gamPha = 5;
                }
                else
                {
                    if (clr_save_flg == 0)
                    {
                        sftKeyChg = 3;
                        // 左右キーを有効にする
                        sftKeyChg2 = 9;
                    }
                    else
                    {
                        sftKeyChg = 9;
                    }
                    genCnt = 0;
                }
            }
        }
        // Comparing the genCnt saved at entry with the current one reports a frame on which the
        // prompt was only just closed as still handled.
        if ((bef_genCnt == 0) && (genCnt == 0))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Returns the entry count for option row idx. Row 2 gets one entry fewer unless title_jump is
    /// 0 and all_ace_soubi_chk(0x167) is non-zero, e.g. a stored 5 gives 4.
    /// </summary>
    private byte get_opt_idx_cnt(int idx)
    {
        if ((idx != 2) || ((title_jump == 0) && (all_ace_soubi_chk(0x167) != 0)))
        {
            return opt_idx_cnt[idx];
        }
        return (byte)(opt_idx_cnt[idx] - 1);
    }
    /// <summary>
    /// Returns 0 for every i.
    /// </summary>
    private int get_bup_ofs(int i)
    {
        return 0;
    }

    /// <summary>
    /// Forwards the same pattern and position straight to draw_ptn.
    /// </summary>
    private void bup_draw_ptn(int ptn, int x, int y)
    {
        draw_ptn(ptn, x, y);
    }

    /// <summary>
    /// Turns the loaded scr_flg and scr_hensu into a running game and sets gamPha 11. With qflg
    /// true, nothing is written to sys_save[3] and bk_gamPha is not remapped. With isContinue true,
    /// only the sys_save write is skipped.
    /// </summary>
    private void load_set(bool qflg, bool isContinue = false /*多重に読み込まれた時對策*/)
    {
        int i;
        // Sets the name strings for the four party positions.
        for (i = 0; i < 4; i++)
        {
            name_str_set(i);
        }
        fldNum = -1;
        plaNum = -1;
        continue_flg = 1;
        gamPha = 11;
        mini_map_pos = 0xff;
        mini_map_wait = 0;
        // 0x385 is 901, the same count game_data_init clears in scr_flg, and 0x561 is the variable
        // count game_data_init clears. The copies into mem_flg and mem_hensu come from the freshly
        // loaded arrays.
        for (i = 0; i < 0x385; i++)
        {
            mem_flg[i] = (byte)scr_flg[i];
        }
        for (i = 0; i < 0x561; i++)
        {
            mem_hensu[i] = scr_hensu[i];
        }
        sftKeyChg = 0;
        title_jump = 0;
        // scr_hensu[262] is the member index in the first party slot, so image_ptn[1] becomes 30
        // plus that index, e.g. index 2 gives 32.
        int val = scr_hensu[262];
        image_ptn[1] = (byte)(30 + val);
        // ロード開始時間
        startGameTime = Environment.TickCount;
        // startGameTime takes Environment.TickCount in milliseconds, and suspendTime is cleared,
        // so play time is counted from this load.
        suspendTime = 0;
        map_name_idx = -1;
        map_name_cancel = 0;
        battle_flg = false;
        // For a normal load, menu_sel is stored in sys_save[3] as the last used slot and saved
        // through data_idx_save. A saved bk_gamPha of 34 is replaced by 0x15.
        if (!qflg)
        {
            if (!isContinue)
            {
                //つづきから選択でロードした場合は保存しない
                sys_save[3] = (byte)menu_sel;
                data_idx_save(sys_save, 1, 0, 0x23);
            }
            if (bk_gamPha == 34)
            {
                bk_gamPha = 0x15;
            }
        }
        // The help cursor is taken from the save into sys_save[13], in the same pairing
        // game_data_init uses.
        sys_save[13] = (byte)scr_hensu[612]; //ヘルプカーソル位置
        keep_data_chk_start = 1;
        debComIdx = 0;
        return;
    }
    /// <summary>
    /// A soft key counts as pending when its requested value is not -1 and differs from its current
    /// number. The result is 1 only when both keys are pending. For example, sftKeyChg 3 with
    /// sftKeyNum 0 and sftKeyChg2 -1 counts 1 and returns 0.
    /// </summary>
    public int soft_all_chg_chk()
    {
        int ret = 0;
        if ((sftKeyChg != -1) && (sftKeyNum != sftKeyChg))
        {
            ret++;
        }
        if ((sftKeyChg2 != -1) && (sftKeyNum2 != sftKeyChg2))
        {
            ret++;
        }
        if (ret > 1)
        {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Draws the speech box for str. The string "rewrite" redraws the stored diaStr; any other text
    /// replaces diaStr and clears kokan_str. block starts at 16 and grows by 16 for each non-empty
    /// sub line, so it ranges from 16 to 48.
    /// </summary>
    public void dialog(string str)
    {
        int x, y, w_x, w, block;
        int d_h = 0;
        int[] b_y = { 115, 30, 30, 101, 94 };
        int h = 0;

        string call_str = str;

        // フキダシ出現フラグがたっていない場合は立てる
        if (dialogFlg == 0)
        {
            // Only the first call of a box sets dialogFlg to 1 and now_not_flip_flg; later calls
            // keep them as they are.
            now_not_flip_flg = true;
            dialogFlg = 1;
        }

        setSoftLabel(SOFT_KEY_2, string.Empty);
        setSoftLabel(SOFT_KEY_1, string.Empty);

        //ver1.00対策↓
        if (str == "rewrite")
        {
            //ver1.00対策
            str = diaStr;
        }
        else
        {
            diaStr = str;
            kokan_str = null;
        }

        block = 16;
        if (diaSubStr != string.Empty)
        {
            block += 16;
        }
        if (diaSubStr2 != string.Empty)
        {
            block += 16;
        }

        if (gamPha == 0)
        {
            setColor(0);
            fillRect(0, 0, SCREEN_WIDTH, SCREEN_HEIGHT);
            if (draw_gage_flg != 0)
            {
                draw_gage(draw_gage_len);
            }
            w = font.stringWidth(str);
            // Because block is 16, 32 or 48, the comparison with 24 holds, and the wider of str
            // and diaSubStr becomes w.
            if (block != (2 * 12))
            {
                w_x = font.stringWidth(diaSubStr);
                if (w < w_x)
                {
                    w = w_x;
                }
            }
            // Centres the text horizontally: a 300-pixel string on a 960-pixel-wide screen gives x
            // 330.
            x = (SCREEN_WIDTH - w) / 2;
            setColor(0xffffff);
        }
        else
        {
            // Outside gamPha 0, the map is redrawn behind the box when on the field (gamPha 13)
            // with map_rewrite_flg set and no menu open. An open menu adds its mnuFlg bits to
            // cptDrw, and a shop selection in scr_hensu[269] is redrawn.
            if (((gamPha == 13) && (map_rewrite_flg != 0)) && (mnuFlg == 0))
            {
                v2_ctrl_draw();
            }
            if (mnuFlg != 0)
            {
                cptDrw |= mnuFlg;
            }
            if (scr_hensu[269] != 0)
            {
                select_shop_item(scr_hensu[269]);
            }
            // The third argument of draw_dlg_sub tells it whether this is a redraw through
            // "rewrite" (1) or new text (0).
            if (call_str == "rewrite")
            {
                draw_dlg_sub(str, diaSubStr, 1);
            }
            else
            {
                draw_dlg_sub(str, diaSubStr, 0);
            }
            // diaTim counts how many times the box has been drawn.
            diaTim++;
            reset_clip();
        }

        not_flip_cnt = 0;
    }

    //------------------------------------------------
    //       reviewダイアログ
    //------------------------------------------------
    public void reviewDialog()
    {
        // Draws the review request popup and sets dialogFlg 5. selAsk 0 highlights the first
        // button and 1 the second. A highlighted button uses window style 4, set_act_col and text
        // flag 4; the other uses style 2 with white text.
        int actTextOfs;
        dialogFlg = 5;
        setSoftLabel(SOFT_KEY_2, string.Empty);
        setSoftLabel(SOFT_KEY_1, string.Empty);
        fillRectHalf(0, 0, 0, SCREEN_WIDTH, SCREEN_HEIGHT, 4952); //画面を暗くする
        i3d_flush();
        window_draw(SCREEN_OFS_X + 146, 106, 664, 402, 1024);
        //文字の表示
        setColor(0xffffff);
        Java.Graphics.SetGameFontSize(24);
        drawStringCenter("この度はファナティックアースをプレイいただき", SCREEN_CTR_X, 119);
        drawStringCenter("誠にありがとうございます！", SCREEN_CTR_X, 145);
        drawStringCenter("このアプリのレビューをGoogle Playに書いてみませんか？", SCREEN_CTR_X, 191);
        drawStringCenter("あなたのご意見・ご感想は", SCREEN_CTR_X, 217);
        drawStringCenter("ゲームの発展に役立てられます！", SCREEN_CTR_X, 243);
        drawStringCenter("「レビューを書く」を選択すると､セーブ画面に", SCREEN_CTR_X, 269);
        drawStringCenter("移行し、セーブ完了後に通信を行います。", SCREEN_CTR_X, 295);
        Java.Graphics.SetGameFontSize(32);
        actTextOfs = 1;
        // actTextOfs starts at 1 for each button and gains 4 only for the selected one.
        if (selAsk == 0)
        {
            window_draw(SCREEN_OFS_X + 297, 350, 368, 60, 4);
            set_act_col();
            actTextOfs |= 4;
        }
        else
        {
            window_draw(SCREEN_OFS_X + 297, 350, 368, 60, 2);
            setColor(0xffffff);
        }
        drawString_sub("レビューを書く", SCREEN_WIDTH / 2, 362, actTextOfs);
        actTextOfs = 1;
        if (selAsk == 1)
        {
            window_draw(SCREEN_OFS_X + 297, 430, 368, 60, 4);
            set_act_col();
            actTextOfs |= 4;
        }
        else
        {
            window_draw(SCREEN_OFS_X + 297, 430, 368, 60, 2);
            setColor(0xffffff);
        }
        drawString_sub("戻る", SCREEN_WIDTH / 2, 442, actTextOfs);
        // The cursor pattern is offset vertically by curTim, so it moves with that timer.
        draw_ptn(133, SCREEN_OFS_X + 783, 416 + curTim); //カーソル
        not_flip_cnt = 0;
        // Sets reviewDlgTim to 108000 ticks of sysTim after the moment the popup is drawn.
        reviewDlgTim = sysTim + 108000;
    }

    /// <summary>
    /// Builds the new-game state. scr_flg and scr_hensu are cleared, then the four members are set
    /// up from ini_ply_data: column 0 is the image number, columns 4 to 7 are equipment slots 0 to
    /// 3, and columns 8 to 13 are skills; a negative entry means none. Money at 242 is zeroed
    /// through sint_set, matching the 242 and 243 pair that save_load_menu later combines.
    /// </summary>
    public void game_data_init()
    {
        int i;
        int j;
        for (i = 0; i < 901; i++)
        {
            scr_flg[i] = 0;
        }
        for (i = 0; i < 0x561; i++)
        {
            scr_hensu[i] = 0;
        }
        sint_set(ref scr_hensu, 242, 0);
        // The next-level experience for each member takes two words at 0x267 + i*2, e.g. member 3
        // uses 0x26d and 0x26e.
        for (i = 0; i < 4; i++)
        {
            //画像ナンバー
            scr_hensu[282 + i] = ini_ply_data[i][0];
            //次のLVまでの経験値
            sint_set(ref scr_hensu, 0x267 + (i << 1), ply_next_lv[scr_hensu[282 + i]]);
            // 後半戦以降で会話イベントで使用するキャラクター
            scr_hensu[0x143 + i] = -1;
            // The event-character entries at 0x143, 0x147, 0x14b and 0x1e5 start at -1 for all
            // four members.
            scr_hensu[0x147 + i] = -1;
            scr_hensu[0x14b + i] = -1;
            //後半戦以降で会話イベントで使用するキャラクター
            scr_hensu[0x1e5 + i] = -1;
            // Entry 0x1df + i becomes 0 for members 0 and 2, and 1 for members 1 and 3.
            if ((i == 0) || (i == 2))
            {
                scr_hensu[0x1df + i] = 0;
            }
            else
            {
                scr_hensu[0x1df + i] = 1;
            }
            scr_hensu[0x1c9 + i] = 0;
            scr_hensu[0x1cd + i] = 0;
            // The max HP and MP sums below are formed after lvup_dat_set and item_soubi have run,
            // so they use the values those calls left.
            lvup_dat_set(i, 2);
            if (ini_ply_data[i][4] >= 0)
            {
                item_soubi(0, -1, i, ini_ply_data[i][4]);
            }
            if (ini_ply_data[i][5] >= 0)
            {
                item_soubi(1, -1, i, ini_ply_data[i][5]);
            }
            if (ini_ply_data[i][6] >= 0)
            {
                item_soubi(2, -1, i, ini_ply_data[i][6]);
            }
            if (ini_ply_data[i][7] >= 0)
            {
                item_soubi(3, -1, i, ini_ply_data[i][7]);
            }
            for (j = 8; j <= 13; j++)
            {
                if (ini_ply_data[i][j] >= 0)
                {
                    // Each member has a 15-word bit area starting at 0x169 + i*15, and each skill
                    // sets bit value + 1. For example, member 1 with skill 4 sets bit 5 in the
                    // area at 0x178.
                    sint_bit_set(ref scr_hensu, 0x169 + (i * 15), 15, ini_ply_data[i][j] + 1, 1);
                }
            }
            // Max HP is 0x123 + 0x14f + 0x112 and max MP is 0x12b + 0x153 + 0x116 per member.
            // save_data_info_save uses the same sums (291 is 0x123, 299 is 0x12b).
            scr_hensu[0x11f + i] = (short)((scr_hensu[0x123 + i] + scr_hensu[0x14f + i]) + scr_hensu[0x112 + i]);
            scr_hensu[0x127 + i] = (short)((scr_hensu[0x12b + i] + scr_hensu[0x153 + i]) + scr_hensu[0x116 + i]);
            ply_name_tbl[i] = chr_name_tbl[i];
            name_data_set(ply_name_tbl[i], i);
            have_skill_list_init(i);
        }
        scr_hensu[0xf5] = 0x270f;
        scr_hensu[0x10f] = 0x270f;
        scr_hensu[260] = 1;
        scr_hensu[0xee] = 0;
        scr_flg[0x5f] = 1;
        // The chosen difficulty goes into scr_hensu[612] and sys_save[13], and is written to
        // storage at once.
        scr_hensu[612] = (short)nanido_num;
        sys_save[13] = (byte)scr_hensu[612];
        data_idx_save(sys_save, 1, 0, 0x23);
        scr_hensu[0xe5] = 1;
        // All four party slots start empty (-1), then slot 0 gets member 0, so a new game begins
        // with one member.
        for (i = 0; i < 4; i++)
        {
            scr_hensu[262 + i] = -1;
        }
        scr_hensu[262] = 0;
        encounter_init();
        // scr_hensu[0x58] and scr_hensu[0x61] both start as STATUS_KCHECK_NOCHECK.
        scr_hensu[0x58] = STATUS_KCHECK_NOCHECK;
        scr_hensu[0xe3] = -1;
        scr_hensu[0x62] = -1;
        kitem_chk();
        have_item_list_init();
        effect_work_init();
        scr_flg[60] = 1;
        keep_data_chk_start = 1;
        scr_hensu[0x61] = STATUS_KCHECK_NOCHECK;
        scr_hensu[720] = 1;
        return;
    }
    //----------------------------------------------
    //    状態保存
    //----------------------------------------------
    public void save_data_info_save(int save_idx, short[] hensu, sbyte[] flg)
    {
        // Each signed flag is cast to a byte, e.g. -1 becomes 255. The byte overload is then
        // called, so both overloads write the same record.
        byte[] tBuf = new byte[flg.Length];
        for (int i = 0; i < tBuf.Length; i++)
        {
            tBuf[i] = (byte)flg[i];
        }
        save_data_info_save(save_idx, hensu, tBuf);
    }
    /// <summary>
    /// Reads the whole summary file 12 into tmp_hensu, rewrites the 82-short record of save_idx,
    /// and writes 0x19A (410, five records) shorts back. Records of other slots are left as read.
    /// </summary>
    public void save_data_info_save(int save_idx, short[] hensu, byte[] flg)
    {
        //状態データファイルを開く
        data_idx_load_short(ref tmp_hensu, 12);

        //データ作成・状態データファイルの該当箇所へ出力
        int i;
        int w_p;
        int idx;
        // The record offset is slot times 82, e.g. slot 2 starts at 164.
        int org = save_idx * 82;
        // Bit 0 of word 0 marks the slot as used, and hensu[90] shifted up one fills the higher
        // bits. For example, hensu[90] 1 gives 3. save_item_make keeps bits 1 and 2 for the star
        // mark.
        tmp_hensu[org + 0] = (short)(1 | (hensu[90] << 1)); //ﾓｰﾄﾞ
        tmp_hensu[org + 1] = hensu[229];
        tmp_hensu[org + 2] = hensu[254];
        tmp_hensu[org + 3] = hensu[255];
        tmp_hensu[org + 4] = hensu[256];
        tmp_hensu[org + 5] = hensu[286];
        tmp_hensu[org + 6] = hensu[0x245]; //冒険日誌訪問マップ
        // Word 42 is 1 while hensu[20] is 10 or less, otherwise 0.
        if (hensu[20] <= 10)
        {
            tmp_hensu[org + 42] = 1;   //新規データ（簡易体験用）
        }
        else
        {
            tmp_hensu[org + 42] = 0;   //新規データ（簡易体験用）
        }
        tmp_hensu[org + 44] = hensu[0x266];    //新規データ
        // The flag is masked to 0 to 255 before it is stored.
        tmp_hensu[org + 43] = (short)(flg[0xca] & 0xff);

        tmp_hensu[org + 7] = hensu[242];     //お金
        tmp_hensu[org + 8] = hensu[243];     //お金
        tmp_hensu[org + 63] = hensu[612];     //ヘルプ

        // Each party slot stores its member index. A negative index skips the member words, so
        // those words keep whatever the file already held.
        for (i = 0; i < 4; i++)
        {
            idx = tmp_hensu[org + 9 + i] = hensu[262 + i];
            if (idx >= 0)
            {
                tmp_hensu[org + 15 + i] = hensu[282 + idx];      //キャラクター
                tmp_hensu[org + 21 + i] = hensu[287 + idx];      //アクティブ　ＨＰ
                tmp_hensu[org + 27 + i] = hensu[295 + idx];      //アクティブ　ＭＰ
                tmp_hensu[org + 33 + i] = hensu[0x1b9 + idx];   //ｷｬﾗ絵表情
                tmp_hensu[org + 45 + i] = (short)((hensu[291 + idx] + hensu[0x14f + idx]) + hensu[0x112 + idx]);   //最大ＨＰ
                tmp_hensu[org + 51 + i] = (short)((hensu[299 + idx] + hensu[0x153 + idx]) + hensu[0x116 + idx]);   //最大ＭＰ

                // Each member has five name bytes at flg[0x367 + idx*5]. Bytes 0 and 1, then 2 and
                // 3, are packed high byte first into two shorts, e.g. 0x12 and 0x34 give 0x1234.
                for (w_p = 0; w_p < 2; w_p++)
                {
                    tmp_hensu[org + 64 + (i * 3) + w_p] = (short)((flg[0x367 + (idx * 5) + (w_p * 2)] & 0xff) << 8 | (flg[0x367 + (idx * 5) + (w_p * 2) + 1] & 0xff));
                }
                // After the loop w_p is 2, so the fifth name byte goes into the high byte of the
                // third short and the low byte is 0. Each member therefore uses words 64 + i*3 to
                // 66 + i*3.
                tmp_hensu[org + 64 + (i * 3) + w_p] = (short)((flg[0x367 + (idx * 5) + (w_p * 2)] & 0xff) << 8 | (0x00));
            } //endif
        }     //endfor

        data_idx_save_short(tmp_hensu, 12, 0, 0x19A);

        return;
    }
    //-------------------------------------------
    //  指定スロットの状態データ削除
    //-------------------------------------------
    public void save_data_info_delete(int save_idx)	//	データファイルの該当データ削除
    {
        //状態データファイルを開く
        data_idx_load_short(ref tmp_hensu, 12);

        //該当データのとりまとめデータを０で上書き

        int org = save_idx * 82;
        // Only word 0 is zeroed. save_item_make treats a zero word 0 as an empty slot, so the rest
        // of the record is ignored.
        tmp_hensu[org + 0] = 0;
        data_idx_save_short(tmp_hensu, 12, 0, 0x19A);
        return;
    }
    //-------------------------------------------
    //   とりまとめデータ作成とデータ有無検査
    //-------------------------------------------
    public int is_save_data_chk()
    {
        // Returns 1 when any of the first four sav_tmp_dat rows has a non-zero word 0, otherwise
        // 0. The result depends on save_item_make having filled sav_tmp_dat first.
        int i;
        int ret = 0;
        for (i = 0; i < 4; i++)
        {
            if (sav_tmp_dat[i][0] != 0)
            {
                ret = 1;    //１つでもデータがあれば1を返す
                break;
            }
        }
        return ret;
    }
    public void save_item_make()
    {
        int i;
        int fl;
        int j;
        int w;
        int idx;
        byte[] wb = new byte[5];

        // Rebuilds sav_tmp_dat and the labels "No.01" to "No.05" for five slots from file 12.
        data_idx_load_short(ref tmp_hensu, 12);
        for (i = 0; i < 5; i++)
        {
            idx = i * 82;
            menu_one_page_data[i] = "No.0" + (i + 1);
            // An empty slot keeps word 0 at 0, shows map 19 and uses 1 for the help value read by
            // the difficulty footer.
            if (tmp_hensu[idx] == 0)
            {
                sav_tmp_dat[i][0] = 0;
                sav_tmp_dat[i][1] = 19; //マップ番号
                sav_tmp_dat[i][63] = 1;
            }
            else
            {
                // Because + binds tighter than &, the mask is 6, so bit 0 is forced on and bits 1
                // and 2 are kept. For example, a stored 7 stays 7 and a stored 9 becomes 1.
                sav_tmp_dat[i][0] = (short)(1 | (tmp_hensu[idx + 0] & 2 + 4));  //ﾓｰﾄﾞ
                sav_tmp_dat[i][1] = (byte)tmp_hensu[idx + 1]; //マップ番号
                sav_tmp_dat[i][2] = tmp_hensu[idx + 2];      //進行度
                sav_tmp_dat[i][3] = tmp_hensu[idx + 3];      //進行度
                sav_tmp_dat[i][4] = tmp_hensu[idx + 4];      //進行度
                sav_tmp_dat[i][5] = tmp_hensu[idx + 5];      //おもいで
                sav_tmp_dat[i][6] = tmp_hensu[idx + 6];      //全実績
                sav_tmp_dat[i][42] = tmp_hensu[idx + 42];    //新規データ（簡易体験用）
                sav_tmp_dat[i][44] = tmp_hensu[idx + 44];    //新規データ
                sav_tmp_dat[i][43] = tmp_hensu[idx + 43];   //倍細工利用フラグ

                sav_tmp_dat[i][7] = tmp_hensu[idx + 7];      //お金
                sav_tmp_dat[i][8] = tmp_hensu[idx + 8];      //お金
                sav_tmp_dat[i][63] = tmp_hensu[idx + 63];      //ヘルプ
                for (j = 0; j < 4; j++)
                {
                    // A negative party entry means no member in that slot, and its words and name
                    // are not read.
                    fl = sav_tmp_dat[i][9 + j] = tmp_hensu[idx + 9 + j]; //いるかどうか
                    if (fl >= 0)
                    {
                        sav_tmp_dat[i][15 + j] = tmp_hensu[idx + 15 + j];      //キャラクター
                        sav_tmp_dat[i][21 + j] = tmp_hensu[idx + 21 + j];      //アクティブ　ＨＰ
                        sav_tmp_dat[i][27 + j] = tmp_hensu[idx + 27 + j];      //アクティブ　ＭＰ
                        sav_tmp_dat[i][33 + j] = tmp_hensu[idx + 33 + j];      //キャラ絵表情
                        sav_tmp_dat[i][45 + j] = tmp_hensu[idx + 45 + j];      //インベントリ　最大ＨＰ
                        sav_tmp_dat[i][51 + j] = tmp_hensu[idx + 51 + j];      //インベントリ　最大ＭＰ
                        sav_tmp_dat[i][57 + j] = tmp_hensu[idx + 57 + j];      //インベントリ　最大Lv
                        for (w = 0; w < 2; w++)
                        {
                            // Unpacking mirrors save_data_info_save: each short is split high byte
                            // then low byte into wb[0] to wb[3].
                            wb[w * 2] = (byte)((tmp_hensu[idx + 64 + (j * 3) + w] >> 8) & 0xFF);
                            wb[(w * 2) + 1] = (byte)(tmp_hensu[idx + 64 + (j * 3) + w] & 0xFF);
                        }
                        // The high byte of the third short becomes wb[4]. byte2name then turns the
                        // five bytes into the name of member j in sav_tmp_dat_name[i].
                        wb[w * 2] = (byte)((tmp_hensu[idx + 64 + (j * 3) + w] >> 8) & 0xFF);
                        byte2name(ref wb, sav_tmp_dat_name[i], j);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Draws slot idx at (x, y). When idx is the cursor slot, sav_tmp_idx is set to idx for a used
    /// slot and to -1 for an empty one, and the party status is drawn. Under the button conditions
    /// and in gamPha 0x15 or 0x19 with genCnt 0, the map name is drawn highlighted (act 4).
    /// </summary>
    public void save_item_draw(int idx, int x, int y, int sel)
    {
        setColor(0xffffff);
        int act = 0;
        if (idx == sel)
        {
            reset_clip();
            sav_tmp_idx = -1;
            if (sav_tmp_dat[sel][0] != 0)
            {
                sav_tmp_idx = idx;
            }
            party_stat_draw(1, -1, -1);
            setColor(0xffffff);
            //説明文変更（ボタン構成変更処理追加）
            if ((selGrp != 0 || title_jump != 0 || kakin_jump_flg != 0) ||
                    ((sys_save[12] == 0 && !isXperiaPlay && (btl_jump == 0 || gamPha == 0x15)
                    || (isXperiaPlay && (xperiaPlayMode == 0) && (btl_jump == 0 || gamPha == 0x15)))))
            {
                if ((gamPha == 0x15) || (gamPha == 0x19))
                {
                    if (genCnt == 0)
                    {
                        set_act_col();
                        act = 4;
                    }
                }
            }
        }
        reset_clip();
        draw_kazu_img(idx + 1, 1, (x + 142) - 30, y + 12, 4, 1);
        draw_ptn(0x10b, (x + 142) - 80, y + 12);
        // The map name comes from word 1, so an empty slot shows the name for map 19.
        drawString_sub(map_str[sav_tmp_dat[idx][1]], x + 182, y + 44, act | 1);
        // Word 0 bits 1 or 2 draw a star, otherwise a non-zero word 44 draws a diamond. Progress
        // words 2, 3 and 4 are drawn right to left, with pattern 110 between them.
        if ((sav_tmp_dat[idx][0] != 0) || (sav_tmp_dat[idx][44] != 0))
        {
            if ((sav_tmp_dat[idx][0] & (2 + 4)) != 0)
            {
                drawString_sub("★", (x + 46) - 24, (y + 5) + 2, act);
            }
            else if (sav_tmp_dat[idx][44] != 0)
            {
                drawString_sub("◇", (x + 46) - 24, (y + 5) + 2, act);
            }
            draw_kazu_img(sav_tmp_dat[idx][4], 2, x + 0x128, y + 12, 4, 1);
            draw_kazu_img(sav_tmp_dat[idx][3], 2, (x + 0x128) - 54, y + 12, 4, 1);
            draw_kazu_img(sav_tmp_dat[idx][2], 1, (x + 0x128) - 108, y + 12, 4, 1);
            draw_ptn(110, (x + 0x128) - 36, y + 12);
            draw_ptn(110, (x + 0x128) - 90, y + 12);
        }
        reset_clip();
    }
    //--------------------------------------------
    //   セーブロード画面表示と操作
    //--------------------------------------------
    private void save_load_menu(int menu_csr)
    {
        // The background depends on the mode: black when title_jump is 1; the battle scene when
        // btl_jump is set (four map strips 80 pixels apart and image 36 on both halves, the right
        // one flipped); the field otherwise.
        int i;
        if (title_jump == 1)
        {
            setColor(0x000000);
            fillRect(0, 0, SCREEN_WIDTH, SCREEN_HEIGHT);
        }
        else if (btl_jump != 0)
        {
            for (i = 0; i < 4; i++)
            {
                btl_map_draw(i * 80);
            }
            if (btl_evt_flg)
            {
                btl_bill_bg_draw();
            }
            _drawImageNum(36, 0, 0, 1, false);
            _drawImageNum(36, SCREEN_WIDTH - 480, 0, 1, true);
            btl_char_disp();
        }
        else
        {
            v2_ctrl_draw();
        }
        cock_bg(0x24C);
        menu_top("システム", 0);
        sys_top();
        // The four slots form a 2x2 grid at x 106 + (i%2)*380 and y 212 + (i/2)*104, e.g. slot 3
        // is at x offset 486 and y 316. The cursor slot gets window style 4 when it can be
        // confirmed, 8 in gamPha 0x16 or 0x1a, and 2 otherwise.
        for (i = 0; i < 4; i++)
        {
            if (i == menu_csr)
            {
                if ((gamPha == 0x15) || ((gamPha == 0x19) && (btl_jump == 0)))
                {   //説明文変更（ボタン構成変更処理追加）
                    if ((selGrp != 0 || title_jump != 0 || kakin_jump_flg != 0)
                            || ((sys_save[12] == 0 && !isXperiaPlay) || (isXperiaPlay && (xperiaPlayMode == 0))))
                    {
                        window_draw(SCREEN_OFS_X + 106 + ((i % 2) * 380), 212 + ((i / 2) * 104), 368, 90, 4);
                    }
                    else
                    {
                        window_draw(SCREEN_OFS_X + 106 + ((i % 2) * 380), 212 + ((i / 2) * 104), 368, 90, 2);
                    }
                }
                else if ((gamPha == 0x16) || (gamPha == 0x1a))
                {
                    window_draw(SCREEN_OFS_X + 106 + ((i % 2) * 380), 212 + ((i / 2) * 104), 368, 90, 8);
                }
                else
                {
                    window_draw(SCREEN_OFS_X + 106 + ((i % 2) * 380), 212 + ((i / 2) * 104), 368, 90, 2);
                }
            }
            else
            {
                window_draw(SCREEN_OFS_X + 106 + ((i % 2) * 380), 212 + ((i / 2) * 104), 368, 90, 2);
            }
            save_item_draw(i, SCREEN_OFS_X + 106 + ((i % 2) * 380), 212 + ((i / 2) * 104), menu_csr);
        }
        ac_bar(SCREEN_OFS_X + 110, 410, 740);
        // The range check keeps a cursor of -1 or 4 and above from indexing sav_tmp_dat, and the
        // footer appears only for a used slot.
        if ((menu_csr >= 0) && (menu_csr < 4) && (sav_tmp_dat[menu_csr][0] != 0))
        {
            reset_clip();
            setColor(0xffffff);
            drawString("難易度:" + opt_dat_str[8][sav_tmp_dat[menu_csr][63]], SCREEN_OFS_X + 640 - 88, 420);
            drawString("所持金", SCREEN_OFS_X + 240 - 88, 420);
            // Money is rebuilt as (word 8 << 16) | word 7, each masked to 16 bits. For example,
            // word 8 at 1 and word 7 at 0x86A0 give 100000.
            draw_kazu_img(((sav_tmp_dat[menu_csr][8] & 0xffff) << 16) | (sav_tmp_dat[menu_csr][7] & 0xffff), 1, SCREEN_OFS_X + 460 - 88, 424, 4, 1);
            draw_ptn(0x9a, SCREEN_OFS_X + 480 - 88, 424);
        }
    }
    public void game_end_chk()
    {
        // Acts on the request code in scr_hensu[6] and does nothing while efe_wait_pha is 1. A
        // pending trial end becomes code 11.
        if (efe_wait_pha == 1)
        {
            return;
        }
        if (trial_end_flg != 0)
        {
            trial_end_flg = 0;
            scr_hensu[6] = 11;
        }
        // ロゴ表示のＧＯ命令をワープに差し替え。
        if (scr_hensu[6] == 8)
        {
            // Code 8 is rewritten to 3, and nothing else happens on this call; a later call
            // handles it through the non-zero branch.
            scr_hensu[6] = 3;
        }
        else if (scr_hensu[6] != 0)
        {
            // Every other non-zero code clears both soft keys: empty label, requested value -1 and
            // number 0.
            setSoftLabel(SOFT_KEY_2, string.Empty);
            sftKeyChg2 = -1;
            sftKeyNum2 = 0;
            setSoftLabel(SOFT_KEY_1, string.Empty);
            sftKeyChg = -1;
            sftKeyNum = 0;
            // Sound is stopped unless the game is on the field (gamPha 13) with code 10 or 6. The
            // screen is then painted black once and control images are freed.
            if ((gamPha != 13) || ((scr_hensu[6] != 10) && (scr_hensu[6] != 6)))
            {
                snd_stop(0);
            }
            reset_clip();
            setColor(0);
            fillRect(0, 0, SCREEN_WIDTH, SCREEN_HEIGHT);
            not_flip_cnt = 0;
            paint_exec(1);
            sleep(-1);
            ctl_img_free();
            not_flip_cnt = 2;
            // Leaving the field by any code except 6 clears fldNum, plaNum and scr_flg[15] and
            // requests a garbage collection.
            if ((gamPha == 13) && (scr_hensu[6] != 6))
            {
                fldNum = -1;
                plaNum = -1;
                scr_flg[15] = 0;
                GC.Collect();
                sleep(-1);
            }
            // ゲーム終了
            if (scr_hensu[6] == 7)
            {
                gamPha = 5;
            }
            // Go to ゲームオープニング
            else if (scr_hensu[6] == 10)
            {
                gamPha = 50;
            }            
            // Go to ＦＥエンディング
            else if (scr_hensu[6] == 11)
            {
                bgm_stop();
                if (bSubscription)
                {
                    gamPha = 996;
                }
                else
                {
                    gamPha = 994;
                }
            }
            //overworldからのタイトル復帰（タイトルの世界）
            else if (scr_hensu[6] == 1)
            {
                gamPha = 5;
            }
            // ワープコマンド
            else if (scr_hensu[6] == 2)
            {
                worpWalk = 4;
                gamPha = 11;
            }
            // ゲーム終了（ゲームオーバー）
            else if (scr_hensu[6] == STATUS_KCHECK_NOCHECK)
            {
                // The game-over code changes gamPha, to 97, only in debug mode; otherwise gamPha
                // is left unchanged here.
                if (IApplication.DebugMode())
                {
                    gamPha = 97;
                }
            }
            // ゲーム終了（炎の罠）
            else if (scr_hensu[6] == 6)
            {
                // worpMap packs y in bits 0 and 1 and x in bits 2 to 7. For example, 41 gives y 1
                // and x 10.
                short worpY = (short)(worpMap & 3);
                short worpX = (short)((worpMap >> 2) & 0x3f);    // よけて取る
                // If the target equals the current position and map_reload_flg is 0, gamPha 12 is
                // entered without moving. Otherwise the position is set, gamPha becomes 11 and the
                // reload flag is cleared.
                if ((scr_hensu[260] == worpX) && (scr_hensu[261] == worpY))
                {
                    if (map_reload_flg == 0)
                    {
                        // リロードワープ解除
                        gamPha = 12;
                    }
                    else
                    {
                        scr_flg[15] = 0;
                        scr_hensu[260] = worpX;    // よけて取る
                        scr_hensu[261] = worpY;
                        gamPha = 11;
                        map_reload_flg = 0;
                    }
                }
                else
                {
                    scr_flg[15] = 0;
                    scr_hensu[260] = worpX;    // よけて取る
                    scr_hensu[261] = worpY;
                    gamPha = 11;
                    map_reload_flg = 0;
                }
                // Both paths clear flags 59 and 56 and set worpWalk 4, just as the plain warp code
                // 2 does.
                scr_flg[59] = 0;
                scr_flg[56] = 0;
                worpWalk = 4;
            }
            else
            {
                not_flip_cnt = 0;
            }
        }
    }
}

public partial class talveliaCanvas : UnityEngine.MonoBehaviour
{
    // フィールドによる戦闘勝負の死亡判定
    private void st_ijyou_death()
    {
        // The lookup reads script variables 18 and 19. Only when script flag 94 is set and the
        // lookup returns 8 does the loop run, and then every player slot below btl_ply_max that
        // still has HP and has any bit of the mask in btl_chr_stat is passed to btl_death_set.
        int i, idx = tougijyou_num_get(scr_hensu[18], scr_hensu[19]);

        if (scr_flg[94] != 0 && idx == 8)
        {
            // 投擲技 某撤退技等で戦闘相手が死んだ
            for (i = 0; i < btl_ply_max; i++)
            {
                if (btl_chr_hp[i] > 0 && (btl_chr_stat[i] & 9728) != 0)
                {
                    btl_death_set(i, 0);
                }
            }
        }
    }
    // 固有技能・固有技能の能力変化
    private int other5_proc(int idx, int wait, int ref_cnt)
    {
        int i, j, cw, next = 0;
        // Skill field 15 packs four 4-bit rate codes, lowest nibble first; a zero field skips
        // everything and returns 0.
        if (skill_data_tbl[skillIdxSta][15] > 0)
        {
            // Row 0 holds the stat ids used for increases and row 1 those used for decreases;
            // column i matches the nibble position i.
            int[][] tbl ={
                          new int[4]{1,2,3,0}, // 増加の場合
                          new int[4]{5,6,7,4}  // 減少の場合
            };

            // Two passes over the same nibbles: pass 0 applies only positive rates and pass 1 only
            // negative ones, so all increases get earlier wait slots than any decrease.
            for (cw = 0; cw < 2; cw++)
            {
                // j is reloaded on each pass because the inner loop shifts it right by 4 per
                // nibble.
                j = skill_data_tbl[skillIdxSta][15];
                for (i = 0; i < 4; i++)
                {
                    int rate = j & 0xf;
                    j >>= 4;
                    // Codes 0 and 4 mean no change. The code becomes a percentage as (code - 4) *
                    // 20: code 7 gives 60, code 1 gives -60, and codes 8 to 15 give 80 to 220.
                    if (rate == 0x0 || rate == 0x4) continue;
                    rate -= 4;
                    rate *= 20;
                    // 対象が自分かつ絶対対象が自分なら反転
                    if (btl_act_que_tbl[0] == idx)
                    {
                        // Actor and target are the same slot here, so the sign flips when either
                        // absolute-target field of the skill is 253.
                        if (skill_data_tbl[skillIdxSta][8] == 253 || skill_data_tbl[skillIdxSta][9] == 253)
                        {
                            rate *= -1;
                        }
                    }
                    // 攻撃側と対象側の関係で絶対対象計算が逆の場合も反転
                    if ((btl_act_que_tbl[0] < btl_ply_max && idx >= btl_ply_max) ||
                        (btl_act_que_tbl[0] >= btl_ply_max && idx < btl_ply_max))
                    {
                        // The actor and the target sit on opposite sides of the btl_ply_max split
                        // here, so the sign flips when either field is 254. Both flips cannot
                        // happen together, because the first needs actor equal to target.
                        if (skill_data_tbl[skillIdxSta][8] == 254 || skill_data_tbl[skillIdxSta][9] == 254)
                        {
                            rate *= -1;
                        }
                    }

                    if (rate > 0 && cw == 0)
                    {
                        // Each applied change is delayed by wait + ref_cnt plus 4 ticks per change
                        // already queued. For example, with wait 10 and ref_cnt 0, three increases
                        // start at 10, 14 and 18.
                        kyoutuu_stat_set(idx, tbl[0][i], rate, 100, wait + next + ref_cnt, 1);
                        next += 4;
                    }
                    if (rate < 0 && cw == 1)
                    {
                        kyoutuu_stat_set(idx, tbl[1][i], rate, 100, wait + next + ref_cnt, 1);
                        next += 4;
                    }
                }
            }
        }

        // Returns the total extra delay added, 4 per applied change, so the caller can queue later
        // steps after these.
        return next;
    }

    // 演出エフェクトセット
    public void efe_set(int flg, int time, int spd, int bg, int key_wait)
    {
        // These fields are read every frame by efe_draw and counted down by disp_efe_ctrl.
        // efe_draw_st_time keeps the starting count, so elapsed ticks are always st_time - time.
        efe_draw_flg = flg;
        efe_draw_st_time = efe_draw_time = time;
        efe_draw_spd = spd;
        efe_draw_next_bg = bg;
        if (bg == 9)
        {
            efe_draw_next_bg = scr_hensu[505];  // 表示されている背景を使用
        }
        efe_draw_key_wait = key_wait;

        if (flg == 5 || flg == 4)
        {
            for (int i = 0; i < 30; i++)
            {
                // Slide effects 4 and 5 give each of the 30 rows a start x left of the screen,
                // offset by a random multiple of 5. For example, srnd() % 30 == 10 gives x = -90.
                efe_draw_slide_x[i] = (short)-(40 + srnd() % 30 * 5);
                // This is a per-tick step in 1/32 units, sized so that after time ticks each row
                // has covered the distance from its start to SCREEN_WIDTH / 4 + 88. A zero time
                // here would divide by zero.
                efe_draw_slide_spd[i] = (short)((SCREEN_WIDTH / 4 + 88 - efe_draw_slide_x[i]) * 32 / time);
            }
        }
        else if (flg == 12 || flg == 11)
        {
            // For effects 11 and 12, bg and spd arrive as focus coordinates (see efe_wait_set), so
            // the fields that normally hold them are cleared. Time is clamped to 1 because it is
            // used as a divisor just below.
            efe_draw_spd = efe_draw_next_bg = 0;
            if (time <= 0) time = 1;
            // いつか画面の比率が変わったときのために・・・・
            efe_para_fix[0] = (bg * SCREEN_WIDTH / 240) * 32 / time;
            efe_para_fix[1] = (SCREEN_HEIGHT - (bg * 280 / 100)) * 32 / time;
            efe_para_fix[2] = (spd * SCREEN_WIDTH / 240) * 32 / time;
            efe_para_fix[3] = (SCREEN_HEIGHT - (spd * 280 / 100)) * 32 / time;
            
            // Half the remaining horizontal scroll range becomes a sideways offset applied to both
            // the left and right bars.
            efe_para_fix[4] = (scr_max_x - scr_x) / 2;
        }
    }

    // 演出エフェクト描画
    public void efe_draw()
    {
        // Most effects work in units a quarter of a pixel wide and scale by 4 when calling
        // fillRect. city_y and city_high give the top and height of the covered band; city_endy
        // only matters in cases 1 and 10.
        int i, j, x, len, ofs, city_high = 160, city_y = 0, city_endy = 450;

        switch (efe_draw_flg)
        {
            case 10:    // 暗幕閉じた直後の演出
            case 1:     // 背景の切り替え
                city_endy = SCREEN_HEIGHT;
                // The colour fill happens only on ticks where the remaining count is a multiple of
                // efe_draw_spd, so spd must be non-zero for these effects.
                if (efe_draw_time % efe_draw_spd == 0)
                {
                    setColor(col_tbl[efe_draw_next_bg]);
                    fillRect(0, city_y * 4, SCREEN_WIDTH, city_endy * 4);
                }
                map_rewrite_flg = 1;
                break;
            case 2:     // 暗幕（黒後背景）
                setColor(0);
                // Twelve strips spaced 20 units apart shrink from SCREEN_WIDTH / 12 - 2 by spd per
                // elapsed tick. Each strip is anchored at its strip's right edge, so the scene
                // reappears from the left of every strip. For example, after 3 ticks with spd 5,
                // len is SCREEN_WIDTH / 12 - 17, clamped at 0.
                len = SCREEN_WIDTH / 12 - (efe_draw_st_time - efe_draw_time) * efe_draw_spd - 2;
                if (len < 0) len = 0;
                // A non-zero next_bg overrides the default covered height of 160 units.
                if (efe_draw_next_bg != 0) city_high = efe_draw_next_bg;
                for (i = 0; i < 12; i++)
                {
                    fillRect((i * 20 + 20 - len) * 4, city_y * 4, len * 4, city_high * 4);
                }
                map_rewrite_flg = 1;
                break;
            case 3:     // 暗幕（背景後黒）
                setColor(0);
                // This mirrors case 2. The strips grow from 2 by spd per elapsed tick up to
                // SCREEN_WIDTH / 12 and are anchored at each strip's left edge.
                len = (efe_draw_st_time - efe_draw_time) * efe_draw_spd + 2;
                if (len > SCREEN_WIDTH / 12) len = SCREEN_WIDTH / 12;
                if (efe_draw_next_bg != 0) city_high = efe_draw_next_bg;
                for (i = 0; i < 12; i++)
                {
                    fillRect(i * 20 * 4, city_y * 4, len * 4, city_high * 4);
                }
                map_rewrite_flg = 1;
                break;
            case 5:     // 暗幕(左から 黒後背景)
                for (i = 0; i < 30; i++)
                {
                    setColor(0);
                    // Each 8-unit row's leading edge moves right by slide_spd * elapsed / 32. The
                    // seven one-pixel rows per j form a pointed tip whose widths run 32, 64, 96,
                    // 128 and back. The fill from the row's start x to the tip blacks out
                    // everything the row has passed, so black sweeps in from the left.
                    x = efe_draw_slide_x[i] + 8 + (efe_draw_st_time - efe_draw_time) * efe_draw_slide_spd[i] / 32;
                    for (j = 0; j < 4; j++)
                    {
                        fillRect(x * 4, i * 8 * 4 + j, 32 + j * 8, 1);
                        fillRect(x * 4, (i * 8 + 1) * 4 + j, 64 + j * 8, 1);
                        fillRect(x * 4, (i * 8 + 2) * 4 + j, 96 + j * 8, 1);
                        fillRect(x * 4, (i * 8 + 3) * 4 + j, j < 2 ? 128 + j * 8 : 128 - j * 8, 1);
                        fillRect(x * 4, (i * 8 + 4) * 4 + j, 96 - j * 8, 1);
                        fillRect(x * 4, (i * 8 + 5) * 4 + j, 64 - j * 8, 1);
                        fillRect(x * 4, (i * 8 + 6) * 4 + j, 32 - j * 8, 1);
                        fillRect(efe_draw_slide_x[i] * 4, i * 8 * 4, (8 + (efe_draw_st_time - efe_draw_time) * efe_draw_slide_spd[i] / 32) * 4, 32);
                    }
                }
                break;
            case 4:     // スライド暗幕
                for (i = 0; i < 30; i++)
                {
                    setColor(0);
                    // Case 4 uses the same tip, drawn left of x, but the solid black runs from x
                    // to the right edge. As x advances the black shrinks and the scene is
                    // uncovered from the left.
                    x = efe_draw_slide_x[i] + (efe_draw_st_time - efe_draw_time) * efe_draw_slide_spd[i] / 32;
                    for (j = 0; j < 4; j++)
                    {
                        fillRect((x - 8) * 4, i * 8 * 4 + j, 32 + j * 8, 1);
                        fillRect((x - 16) * 4, (i * 8 + 1) * 4 + j, 64 + j * 8, 1);
                        fillRect((x - 24) * 4, (i * 8 + 2) * 4 + j, 96 + j * 8, 1);
                        fillRect((x - 32) * 4, (i * 8 + 3) * 4 + j, j < 2 ? 128 + j * 8 : 128 - j * 8, 1);
                        fillRect((x - 24) * 4, (i * 8 + 4) * 4 + j, 96 - j * 8, 1);
                        fillRect((x - 16) * 4, (i * 8 + 5) * 4 + j, 64 - j * 8, 1);
                        fillRect((x - 8) * 4, (i * 8 + 6) * 4 + j, 32 - j * 8, 1);
                    }
                    // The width is clamped at 0 once the tip has passed the right edge, so no
                    // negative rectangle is drawn.
                    fillRect(x * 4, i * 8 * 4, SCREEN_WIDTH - x * 4 < 0 ? 0 : SCREEN_WIDTH - x * 4, 32);
                }
                break;

            case 6:     // 画面が狭まる演出
                setColor(0);
                for (i = 0; i < 8; i++)
                {
                    // Up to 8 pairs of bands, and band i only appears after i ticks have elapsed.
                    // Each band grows 2 units per tick up to 15, while the whole set slides
                    // outward by up to 7 units. For example, after 3 ticks bands 0 to 3 are drawn,
                    // band 0 has len 7, band 3 has len 1, and the offset is 3.
                    if (1 + efe_draw_st_time - efe_draw_time <= i) break;
                    len = 1 + (efe_draw_st_time - efe_draw_time - i) * 2;
                    if (len > 15) len = 15;
                    city_y = efe_draw_st_time - efe_draw_time;
                    if (city_y > 7) city_y = 7;
                    fillRect(0, (7 + i * 15 - city_y) * 4, SCREEN_WIDTH, len * 4);
                    fillRect(0, SCREEN_HEIGHT - (8 + i * 15 + city_y) * 4, SCREEN_WIDTH, len * 4);
                }
                break;

            case 8:     // 黒枠が縮む演出
            case 9:     // 黒枠が広がる演出
                setColor(0);
                // Case 8 scales by the remaining ticks, so the border thins; case 9 scales by
                // elapsed ticks, so it thickens. The border runs between 0 and 120 units. The
                // 65536 factor keeps the ratio's fraction: with st_time 10 and x 5, 120 * 65536 /
                // 10 = 786432, and 786432 * 5 / 65536 = 60.
                x = efe_draw_flg == 8 ? efe_draw_time : efe_draw_st_time - efe_draw_time;
                len = x * (120 * 65536 / efe_draw_st_time) / 65536;
                for (i = 0; i < 2; i++)
                {
                    fillRect(0, 0, SCREEN_WIDTH, len * 4);
                    fillRect(0, SCREEN_HEIGHT - len * 4, SCREEN_WIDTH, len * 4);
                }
                for (i = 0; i < 2; i++)
                {
                    fillRect(0, len * 4, len * 4, SCREEN_HEIGHT - len * 2 * 4);
                    fillRect(SCREEN_WIDTH - len * 4, len * 4, len * 4, SCREEN_HEIGHT - len * 2 * 4);
                }
                map_rewrite_flg = 1;
                break;
            case 11:    // 枠が縮む演出
            case 12:    // 枠が広がる演出
                setColor(0);
                // Case 11 uses the remaining ticks and case 12 the elapsed ticks, plus 1 in both.
                // Each bar's size is its efe_para_fix step times x over 32. The left and right
                // bars are both shifted by the offset stored in efe_para_fix[4].
                x = (efe_draw_flg != 12 ? efe_draw_time : efe_draw_st_time - efe_draw_time) + 1;
                city_y = efe_para_fix[1] * x / 32;
                len = efe_para_fix[3] * x / 32;
                ofs = efe_para_fix[4];
                fillRect(0, 0, SCREEN_WIDTH, efe_para_fix[0] * x / 32);
                fillRect(0, SCREEN_HEIGHT - city_y, SCREEN_WIDTH, city_y);
                fillRect(0, 0, efe_para_fix[2] * x / 32 - ofs, SCREEN_HEIGHT);
                fillRect(SCREEN_WIDTH - len - ofs, 0, len + ofs, SCREEN_HEIGHT);
                break;

            case 13:    // 白フェードイン
            case 14:    // 白フェードアウト
            case 15:    // 黒フェードイン
            case 16:    // 黒フェードアウト
                if (efe_draw_flg == 13 || efe_draw_flg == 15)
                {
                    // Fade-ins 13 and 15 scale by the remaining ticks, so the overlay weakens;
                    // fade-outs 14 and 16 scale by elapsed ticks and cap at 255. Because 255 /
                    // st_time truncates first, st_time 10 gives steps of 25, so 4 elapsed ticks
                    // give 100.
                    i = 255 / efe_draw_st_time * efe_draw_time;
                }
                else
                {
                    i = 255 / efe_draw_st_time * (efe_draw_st_time - efe_draw_time);
                    if (i > 255) i = 255;
                }
                // alpha_mode is 2 for the white pair and 1 for the black pair. It is reset to 0
                // right after the fill so that later draws are not blended, and i3d_flush runs
                // after each fill.
                alpha_mode = (byte)(efe_draw_flg <= 14 ? 2 : 1);
                if (efe_draw_next_bg != 0) city_high = efe_draw_next_bg;
                // The single intensity i is packed into all three RGB channels as a grey value.
                fillRectHalf(0, 0, 0, SCREEN_WIDTH, city_high * 4, i << 16 | i << 8 | i);
                alpha_mode = 0;
                i3d_flush();
                break;

            case 17:    // 明滅演出
            case 18:    // 明滅演出
                // The angle grows from 0 toward 180 over the effect. For example, with st_time 30
                // the step is 6, so 15 elapsed ticks give 90. The intensity is then spd *
                // sin_get(angle) / 65536. Effect 17 blends with mode 2 and effect 18 with mode 1.
                i = 180 / efe_draw_st_time * (efe_draw_st_time - efe_draw_time);
                i = efe_draw_spd * sin_get(i) / 65536;
                alpha_mode = (byte)(efe_draw_flg == 17 ? 2 : 1);
                fillRectHalf(0, 0, 0, SCREEN_WIDTH, SCREEN_HEIGHT, i << 16 | i << 8 | i);
                alpha_mode = 0;
                i3d_flush();
                break;
        }
    }

    // 演出エフェクトコントロール
    public bool disp_efe_ctrl()
    {
        // Called once per tick while an effect runs. It returns true only on the tick when the
        // countdown reaches 0.
        bool ret_flg = false;

        // 最初の更新では必ず演出終了時にジャンプするように設定
        if (efe_draw_time == efe_draw_st_time)
        {
            // On the first call, while time still equals st_time, these effect ids clear script
            // flag 59.
            if (efe_draw_flg == 2 || efe_draw_flg == 4 || efe_draw_flg == 8 || efe_draw_flg == 11 || efe_draw_flg == 13 || efe_draw_flg == 15)
            {
                scr_flg[59] = 0; // 演出キー処理初期化
            }
        }

        // 演出用時刻更新
        efe_draw_time--;

        // 演出が終了していればフラグ変更
        if (efe_draw_time == 0)
        {
            ret_flg = true;
            // 暗幕開は次フラグをたてておく
            if (efe_draw_flg == 3 || efe_draw_flg == 6 || efe_draw_flg == 5 || efe_draw_flg == 9 || efe_draw_flg == 12 || efe_draw_flg == 14 || efe_draw_flg == 16)
            {
                // The listed effects request a full redraw through not_flip_cnt and leave flag 59
                // at 1, except effect 16, which sets 3.
                not_flip_cnt = 1;    // 画面全体を再描画
                if (efe_draw_flg != 16)
                { 
                    scr_flg[59] = 1;
                }
                else  // ここの演出で終了は黒にする
                {
                    scr_flg[59] = 3;
                }

            }

            // The 0x80 bit marks the effect as finished while keeping its id. No case in efe_draw
            // matches a value of 128 or more, so nothing more is drawn.
            efe_draw_flg |= 0x80;

            // キャラが移動していたら演出終了後にゆっくり画面移動させるための処理追加
            if (efe_wait_pha == 1)
            {
                efe_wait_pha = 2;
                if (efe_wait_worp_x != -1)
                {
                    chara_worp(efe_wait_worp_x, efe_wait_worp_y, efe_wait_worp_muki);
                    // -1 marks that no warp is pending, so each stored warp runs only once.
                    efe_wait_worp_x = -1;
                }

                if (scr_hensu[6] == 0) // 強制演出は待たない
                {
                    // efe_set overwrites efe_draw_flg with 11, which drops the finished mark set
                    // above.
                    efe_wait_set(3);
                }
            }
            else if (efe_wait_pha == 3)
            {
                efe_wait_pha = 0;
                efe_draw_flg = 0;       // 再開
            }
        }

        return ret_flg;
    }

    // 演出完了待ち設定
    public void efe_wait_set(int pha)
    {
        // sx and sy are the followed character's position relative to the scroll origin plus 10.
        // They reach efe_set as spd and bg, which effects 11 and 12 use as the focus point. Both
        // phases last 4 ticks; any other pha value does nothing.
        int sx = gchr_x[v2_scr_chr] - scr_x + 10;
        int sy = gchr_y[v2_scr_chr] - scr_y + 10;

        switch (pha)
        {
            case 1: // 画面をぐりぐり動かす
                efe_set(12, 4, sx, sy, 0);
                efe_wait_pha = 1;
                break;
            case 3: // ズームアップ
                efe_set(11, 4, sx, sy, 0);
                efe_wait_pha = 3;
                break;
        }
    }

    // イベント発生チェック
    // *引数	place    エリアタイプ（０：フィールド １：ダンジョン ２：街）
    //            chk_num  マップの種類（フィールドの場合は０で国・街の場合は上位１バイトに国番号、
    //                     下位１バイトに街番号、ダンジョンの場合はＭＡＰ番号）
    // *戻り値    指定した位置にあるイベント（イベントが無い：９９９９　それ以外：イベントのブロック番号）
    public short chk_event(int place, int chk_num)
    {
        int total_size, len, i, flag;
        short blk, type, subdata, idx, num;
        // Each event row holds a block number, then condition words. Bits 0 to 8 of a word
        // (0..511) are an index and bits 9 and up are a type. Rows are tested in order and the
        // first row whose conditions all pass wins.
        short[][][] map_tbl = eve_field_map_tbl;
        short event_num = 0;
        short ret_event_num = 9999;

        //発生条件を一つでも満たさなければ次へ

        total_size = map_tbl[chk_num].Length;
        for (event_num = 0; event_num < total_size; event_num++)
        {
            blk = map_tbl[chk_num][event_num][0];
            // A negative block number ends the list. A non-zero scr_flg[230 + blk] marks the block
            // as done, so the row is skipped.
            if (blk < 0) break;
            if (scr_flg[(230 + blk)] != 0) continue;

            // flag becomes 1 as soon as one condition fails. A row with no condition words
            // therefore passes at once.
            flag = 0;
            if (map_tbl[chk_num][event_num].Length > 1)
            {
                for (i = 1, len = map_tbl[chk_num][event_num].Length; i < len; i++)
                {
                    type = (short)(map_tbl[chk_num][event_num][i] & 0xfe00);
                    idx = (short)(map_tbl[chk_num][event_num][i] & 0x1ff);
                    subdata = (short)0;
                    // 0x4e00 is 0x4000 | 0x800 | 0x400 | 0x200, exactly the comparison types that
                    // take a following operand word. i is advanced past that word, so the operand
                    // is never read as a condition.
                    if ((type & 0x4e00) != 0)
                    {
                        i++;
                        subdata = map_tbl[chk_num][event_num][(int)i];
                    };
                    // Each case records a failure. 0x2000 needs the flag set, 0x1000 needs it
                    // clear, 0x200 needs the variable at least the operand, 0x400 needs it equal,
                    // 0x800 needs it at most the operand, and 0x4000 needs at least that many of
                    // the item. A type matching none of these does not fail. For example, row {5,
                    // 0x2000|12, 0x400|30, 2} returns 5 when scr_flg[235] == 0, scr_flg[12] != 0
                    // and scr_hensu[30] == 2.
                    switch (type)
                    {
                        case 0x2000:
                            if (scr_flg[idx] == 0) flag = 1;
                            break;
                        case 0x1000:
                            if (scr_flg[idx] != 0) flag = 1;
                            break;
                        case 0x200:
                            if (scr_hensu[idx] < subdata) flag = 1;
                            break;
                        case 0x400:
                            if (scr_hensu[idx] != subdata) flag = 1;
                            break;
                        case 0x800:
                            if (scr_hensu[idx] > subdata) flag = 1;
                            break;
                        case 0x4000:
                            num = (short)get_have_item_num(idx, 0);
                            if (num < subdata) flag = 1;
                            break;
                    }
                    if (flag != 0) break;
                }
            }
            if (flag == 0)
            {
                ret_event_num = blk;
                break;
            }
        }

        // Returns 9999 when no row passes.
        return ret_event_num;
    }

    // =================================
    // 装備変更処理
    // 引数  mode     装備場所指定
    //	     item_no  装備するアイテム番号
    //	     soubi_chr装備するキャラ番号(0,1,2,3)
    //	     ini_soubi装備するキャラの前の装備番号(初期化の場合は-1 それ以外はitem_no=9999)
    // 戻り値 なし
    // =================================
    public void item_soubi(int mode, int item_no, int soubi_chr, int ini_soubi)
    {
        // Slot types giving bit 4 or bit 2 also run ootaka_soubi_chk after the slot is written.
        int soubi_area_bit = 1 << soubi_type_tbl[mode];  // 装備場所ビット
        int before_soubi_no;
        short soubi_no;

        // A negative ini_soubi equips item_no; otherwise ini_soubi itself is written. The value
        // 9999 empties the slot by storing -1.
        if (ini_soubi < 0)
            soubi_no = (short)item_no;
        else
            soubi_no = (short)ini_soubi;

        // The old slot value is read before it is overwritten, so its counter can be restored
        // below.
        before_soubi_no = scr_hensu[soubi_idx_tbl[mode] + soubi_chr];
        if (soubi_no == 9999)
        {
            scr_hensu[soubi_idx_tbl[mode] + soubi_chr] = -1;
        }
        else
        {
            scr_hensu[soubi_idx_tbl[mode] + soubi_chr] = soubi_no;
        }

        if (soubi_area_bit == 4)
        {     // 武器の場合
            ootaka_soubi_chk();
        }
        else if (soubi_area_bit == 2)
        {  // 防具の場合
            ootaka_soubi_chk();
        }

        // Stats are recomputed only after the new slot value is stored, so they reflect the new
        // equipment.
        all_stat_add(soubi_chr);

        // scr_flg[560 + item] acts as a per-item counter. The removed item's counter is increased.
        // The new item's counter is decreased only when ini_soubi is negative. For example,
        // swapping 60 for 70 with ini_soubi -1 stores 70, raises scr_flg[620] and lowers
        // scr_flg[630].
        if (before_soubi_no >= 0)
        {
            scr_flg[(560 + before_soubi_no)]++;
        }
        if (ini_soubi < 0 && soubi_no != 9999)
        {
            scr_flg[(560 + soubi_no)]--;
        }
    }

    // 武器・防具のステータス値を求める
    public int get_soubi_dat(int item_no)
    {
        int num = 0;
        // Ids 50 to 109 index the 60-entry weapon table and ids 110 to 136 the 27-entry armor
        // table. Every other id returns 0.
        if (item_no >= 50 && item_no < 110)
        {           // 武器について
            num = wep_str_tbl[item_no - 50];
        }
        else if (item_no >= 110 && item_no < 137)
        {     // 防具について
            num = amr_def_tbl[item_no - 110];
        }

        return num;
    }

    // コマンドを選択する
    public void opt_csr_ctrl(int dsp_max, int max)
    {
        // The two-element array holds the cursor index and the first visible index. It is copied
        // in, updated by the shared routine as a single column, and copied back.
        int[] csr = new int[2] { selOpt, selOptSta };

        item_csr_mode = 0;
        item_csr_move_sub(ref csr, dsp_max, max, 1);

        selOpt = csr[0];
        selOptSta = csr[1];
    }

    // アイテム選択時カーソル動作順序決定関数
    public void item_csr_ctrl(int dsp_max, int max, int retu)
    {
        int[] csr = new int[2] { itemIdx, itemIdxSta };

        // retu 0 and 1 select mode 0; every wider layout selects mode 1.
        if (retu == 1 || retu == 0)
        {       // 防具だった場合は列数を１に
            item_csr_mode = 0;  // シーケンシャルカーソルムーブ
        }
        else
        {
            item_csr_mode = 1;  // リニアカーソルムーブ
        }
        item_csr_move_sub(ref csr, dsp_max, max, retu);
        itemIdx = csr[0];
        itemIdxSta = csr[1];
    }

    // アイテム選択時のカーソルコントロール
    public void item_csr_move_sub(ref int[] csr, int dsp_max, int max, int retu)
    {
        int prev, old, rmax, cnt;

        old = csr[0];

        // With no entries, or while a scroll animation is counting, input is ignored and no sound
        // plays.
        if (max <= 0)
        {
            // アイテム数が0なら終了
            return;
        }

        if (sbar_list_ofs_cnt > 0)
        {       // スクロールバー動作中なら終了
            return;
        }

        // ウィンドウリニアカーソルの場合、すべて使用
        if (retu == 1 || retu == 0)
        {
            // Both retu 0 and 1 act as one column. retu 1 reads left and right from joyTrg, while
            // retu 0 and multi-column lists read them from joyCnt. Up and down always use joyCnt.
            rmax = max;
            cnt = joyTrg;
            if (retu == 0)
            {
                retu = 1;
                cnt = joyCnt;
            }
        }
        else
        {
            // カーソル動作を列１で行いたいので、数を調整
            rmax = ((max + (retu - 1)) / retu) * retu;
            cnt = joyCnt;
        }

        if ((joyCnt & 0x00020004) != 0)
        {      // カーソル上キー処理
            if (csr[0] >= retu)
            {
                csr[0] -= retu;
            }
            else
            {
                // Up from the top row wraps to the same column in the last row, clamped to the
                // last entry. With max 10 and retu 3, column 1 goes to 9, and column 2 computes
                // 10, which is clamped to 9. With retu 1 the cursor goes to max - 1.
                csr[0] = max - (retu - max % retu) + (int)csr[0];
                if (csr[0] >= max)
                {
                    csr[0] = max - 1;
                }
                if (max > dsp_max)
                {
                    // When the list is longer than the view, the view is placed so that the
                    // wrapped cursor's row ends at the bottom. With retu 1, max 20, dsp_max 8 and
                    // cursor 19, this gives 12.
                    csr[1] = csr[0] + (retu - csr[0] % retu) - dsp_max;
                }
            }
            // Moving above the first visible entry scrolls up one row and starts the scroll
            // animation upward.
            if (csr[0] < csr[1] && csr[1] >= retu)
            {
                csr[1] -= retu;
                sbar_list_ofs_cnt = 1;
                sbar_vec = -1;
            }
        }
        else if ((joyCnt & 0x00080100) != 0)
        {      // カーソル下キー処理
            // Down moves one row when a full row remains. Otherwise a partial last row is handled:
            // with max 10 and retu 3, cursor 8 goes to 9. From the last row the cursor wraps to
            // its column in the first row and the view resets to 0.
            if (csr[0] < max - retu)
            {      // 下がまだ続く場合
                csr[0] += retu;
            }
            else if (max % retu > 0 && csr[0] < max - 1)
            {
                if (csr[0] % retu < max % retu)
                {
                    csr[0] += retu;
                }
                else
                {
                    csr[0] = max - 1;
                }
            }
            else
            {
                csr[0] = csr[0] % retu;
                csr[1] = 0;
            }
            // The view scrolls down one row only while the cursor is past the view and the view is
            // not yet at its last position.
            if (csr[0] > csr[1] + dsp_max - 1 && csr[1] < max - dsp_max)
            {
                csr[1] += retu;
                sbar_list_ofs_cnt = 1;
                sbar_vec = 1;
            }
        }
        else if ((cnt & 0x00010010) != 0)
        {      // カーソル左キー処理
            // In one column, left is page up by dsp_max, clamped at 0. The cursor jumps to the new
            // top only if the view actually moved.
            if (retu == 1)
            {
                // 防具の場合なら1ページ減らす
                if (max > dsp_max)
                {
                    prev = csr[1];
                    csr[1] -= dsp_max;
                    if (csr[1] < 0) csr[1] = 0;
                    if (prev != csr[1])
                    {
                        csr[0] = csr[1];
                    }
                }
            }
            else if (item_csr_mode == 0)
            {        // シーケンシャルカーソル動作
                // Step back one entry, scrolling a row when the cursor leaves the view. Passing
                // the start wraps the cursor to the last entry and the view to the last page, or
                // to 0 if everything fits.
                csr[0]--;
                if (csr[0] < csr[1])
                {
                    csr[1] -= retu;
                    if (csr[1] < 0)
                    {
                        if (rmax <= (dsp_max * retu))
                            csr[1] = 0;
                        else
                            csr[1] = rmax - (dsp_max * retu);
                        csr[0] = max - 1;
                    }
                }
            }
            else
            {
                // Left stays within the row. Leaving the row's left edge wraps to its right end,
                // then steps back until below max for a short last row. With retu 3 and max 10,
                // cursor 3 goes to 5 and cursor 9 stays 9.
                prev = csr[0] / retu;
                csr[0] -= 1;
                if (csr[0] < 0 || csr[0] / retu != prev)
                {
                    csr[0] += retu;
                    while (csr[0] >= max)
                    {
                        csr[0]--;
                    }
                }
            }
        }
        else if ((cnt & 0x00040040) != 0)
        {      // カーソル右キー処理
            if (retu == 1)
            {
                // Page down, clamped so the view ends exactly at max. With max 20, dsp_max 8 and
                // view 8, the view becomes 16, is pulled back to 12, and the cursor moves to 12.
                if (max > dsp_max)
                {
                    prev = csr[1];
                    csr[1] += dsp_max;
                    if ((csr[1] + dsp_max) > max)
                    {
                        csr[1] -= (csr[1] + dsp_max) - max;
                    }
                    if (prev != csr[1])
                    {
                        csr[0] = csr[1];
                    }
                }
            }
            else if (item_csr_mode == 0)
            {        // シーケンシャルカーソル動作
                // Step forward one entry. Passing the bottom of the page either wraps modulo max
                // when the list fits, or scrolls a row and returns to 0 after the last page.
                // Reaching max within the page also wraps to 0.
                csr[0]++;
                if (csr[0] >= csr[1] + (dsp_max * retu))
                {
                    if (max < (dsp_max * retu))
                        csr[0] %= max;
                    else
                    {
                        csr[1] += retu;
                        if (csr[1] > (rmax - (dsp_max * retu)))
                        {
                            csr[1] = 0;
                            csr[0] = 0;
                        }
                    }
                }
                else
                {
                    if (csr[0] == max)
                    {
                        csr[0] = 0;
                        csr[1] = 0;
                    }
                    else
                    {
                        csr[0] %= max;
                    }
                }
            }
            else
            {
                // Right wraps within the row, and in a short last row it returns to the row start.
                // With retu 3 and max 10, cursor 5 goes to 3 and cursor 9 stays 9.
                prev = csr[0] / retu;
                csr[0]++;
                if (csr[0] / retu != prev)
                {
                    csr[0] -= retu;
                }
                else if (csr[0] >= max)
                {
                    csr[0] = prev * retu;
                }
            }
        }
        // The move sound plays only if the cursor index changed, so a page move that leaves it in
        // place is silent.
        if (old != csr[0])
        {
            snd_req_sub(16, 1);
        }
    }

    // クエスト一覧の記入
    // 引数   mode      通常クエスト一覧表示 : ０  バトルクエスト一覧表示 : １
    // 戻り値 なし
    private void set_quest_list(int mode)
    {
        int num, start, end;

        // Mode 0 covers order positions 0 to 45, and any other mode covers 46 up to
        // STATUS_KCHECK_NOCHECK.
        start = 0;
        end = 46;
        if (mode != 0)
        {
            start = end;
            end = STATUS_KCHECK_NOCHECK;
        }

        int max_num = 0;
        // Finds the last position whose quest flag is non-zero. max_num starts at 0, so in mode 1
        // with nothing flagged the list stays empty, while in mode 0 it holds position 0.
        for (num = start; num < end; num++)
        {
            if (scr_flg[400 + quest_narabi_tbl[num]] != 0)
            {
                max_num = num;
            }
        }
        have_item_list_max = 0;
        // The list is written into have_item_list and runs from the range start to that last
        // flagged position, including unflagged quests in between.
        for (num = start; num < max_num + 1; num++)
        {
            have_item_list[have_item_list_max++] = quest_narabi_tbl[num];
        }
    }

    // クエスト取得数の取得
    // * 引数   flg       0:解決後は除く   0以上:解決済みも含む
    //            mode      0:通常クエスト ０以上:バトルクエスト
    // * 戻り値            クエストの取得数
    private short get_quest_num(int flg, int mode)
    {
        int i, start, end;
        short num = 0;

        start = 0;
        end = 46;

        if (mode != 0)
        {    // バトルクエストについて
            start = 46;
            end = STATUS_KCHECK_NOCHECK;
        }

        // With flg 0 only quests whose flag is 2 or 3 are counted; any other flg counts every
        // non-zero flag. The position ranges are the same as in set_quest_list.
        for (i = start; i < end; i++)
        {
            if (flg == 0)
            {
                if (scr_flg[400 + quest_narabi_tbl[i]] == 2 || scr_flg[400 + quest_narabi_tbl[i]] == 3)
                {
                    num++;
                }
            }
            else
            {
                if (scr_flg[400 + quest_narabi_tbl[i]] != 0)
                {
                    num++;
                }
            }
        }
        return num;
    }

    private short get_quest_no_end_num(int flg, int now_csr, int vec)
    {
        short ret_flg = -1;
        int i;

        // This searches the listed quests for the nearest entry whose flag is exactly 1. Up
        // searches backward and down searches forward, wrapping once around the whole list, and -1
        // is returned if none is found. show_quest * 46 selects the normal or the battle range.
        // The wrap pass rescans every entry, including now_csr itself.
        if (vec == 0)
        {        // 上キーが押された場合は上に１つ戻る
            i = now_csr - 1;
            for (; i >= 0; i--)
            {
                if (scr_flg[400 + quest_narabi_tbl[i + show_quest * 46]] == 1)
                {
                    ret_flg = (short)i;
                    break;
                }
            }
            if (i < 0)
            {
                i = have_item_list_max - 1;
                for (; i >= 0; i--)
                {
                    if (scr_flg[400 + quest_narabi_tbl[i + show_quest * 46]] == 1)
                    {
                        ret_flg = (short)i;
                        break;
                    }
                }
            }
        }
        else
        {
            i = now_csr + 1;
            for (; i < have_item_list_max; i++)
            {
                if (scr_flg[400 + quest_narabi_tbl[i + show_quest * 46]] == 1)
                {
                    ret_flg = (short)i;
                    break;
                }
            }
            if (i >= have_item_list_max)
            {
                i = 0;
                for (; i < have_item_list_max; i++)
                {
                    if (scr_flg[400 + quest_narabi_tbl[i + show_quest * 46]] == 1)
                    {
                        ret_flg = (short)i;
                        break;
                    }
                }
            }
        }

        return ret_flg;
    }

    // マップに落ちているアイテムの個数を調べる
    private int get_map_item_num(int map, int pla)
    {
        int i, num = 0;

        // マップ番号に対応するアイテム数を求める
        for (i = 0; i < pla; i++)
        {
            // Adds the counts of places 0 to pla - 1 on this map. For example, counts {2, 0, 3}
            // with pla 2 give 2, and pla 0 gives 0.
            num += map_item_max_tbl[map][i];
        }
        return num;
    }

    private int get_map_item_cnt(int map, int pla)
    {
        int num;
        num = (int)map_item_max_tbl[map][pla];
        return num;
    }

    // パーティー全体にダメージを与える
    // 引数   idx   主戦務者のインデックス番号(詠唱後に全員にダメージを与えたいとき idx = -1 にする)
    //        dmg   ダメージを与えるパーセンテージ(最大値は100　最小値は0)
    // 戻り値 生存者数報告（０：全滅  １もしくは２：被弾者生存確認)
    private int party_dmg(int idx, int dmg)
    {
        int i, j, dmg_yoso;
        int live = 0;

        for (i = 0; i < 4; i++)
        {
            // Four party slots are read from scr_hensu[262..265], and a negative value marks an
            // empty slot. An idx below 0 applies the damage to every member.
            j = scr_hensu[(int)(262 + i)];
            if (j >= 0)
            {
                if (idx == j || idx < 0)
                {    // 再生後の全体アニメの場合は全体にダメージ
                    if ((scr_hensu[441 + j] & 0x4000) == 0)
                    {   // dead状態で無ければケア可能
                        // Damage is dmg percent of the sum of three stats, at least 1. For
                        // example, a sum of 250 at 10 percent gives 25. The reduced value is
                        // floored at 1, so this never brings it to 0.
                        dmg_yoso = scr_hensu[291 + j] + scr_hensu[335 + j] + scr_hensu[274 + j];
                        dmg_yoso = dmg_yoso * dmg / 100;
                        if (dmg_yoso == 0) dmg_yoso = 1;
                        scr_hensu[287 + j] -= (short)dmg_yoso;
                        if (scr_hensu[287 + j] <= 0) scr_hensu[287 + j] = 1;
                        // live counts members who were damaged, not every survivor; members with
                        // bit 0x4000 set are skipped and not counted.
                        live++;
                    }
                }
            }
        }
        return live;
    }

    // ステータスゲージの表示
    // 引数  num     ゲージ表示数
    //       num_max ゲージ表示数最大値
    //       col     表示色指定
    //        	      col == 0  : 黄色
    //        	      col == 1  : 緑色
    //        	      col == 2  : 青色
    //       x,y     始点座標
    //       wid     幅
    //       hgt     高さ
    // 戻り値 なし
    private void stat_gage_draw(int num, int num_max, int col, int x, int y, int wid, int hgt)
    {
        int i, j, len;
        // Each row is a light and dark pair per gauge colour. Row 3 is also picked automatically
        // when a colour-0 gauge is low.
        int[][] grad_col = { new int[2] { 0xfbcc3b, 0xd26d30 }, new int[2] { 0x47f066, 0x229b93 }, new int[2] { 0x6effff, 0x5baaff }, new int[2] { 0xff5847, 0xca0036 } };

        reset_clip();
        setColor(0x1355);
        // Nested rectangles build the frame: a dark outer box, a light band, a darker band and a
        // dark interior, with a dark line across the middle.
        fillRect(x, y, wid, hgt);
        setColor(grad_col[col][0]);
        fillRect(x + 1, y + 1, wid - 2, hgt - 2);
        setColor(grad_col[col][1]);
        fillRect(x + 4, y + 2, wid - 8, hgt - 4);
        setColor(0x1355);
        fillRect(x + 5, y + 3, wid - 10, hgt - 6);

        setColor(0x1355);
        fillRect(x, y + hgt / 2 - 1, wid, 2);

        // The bar area is inset 7 by 5 and shrunk by 14 by 10 so that it sits inside the frame.
        x += 7;
        y += 5;

        wid -= 14;
        hgt -= 10;

        // Skipping this block when num_max is 0 or less avoids the division. For example, a frame
        // of width 100 gives an inner width of 86, so 30 of 200 gives a length of 12.
        if (num_max > 0)
        {
            len = wid * num / num_max;
            if (num > 0 && len == 0)
                len = 1;	// 残りあるならなにがなんでも1だせ！って話です。
            if (len > 0)
            {
                // A colour-0 gauge at or below one fifth of its maximum switches to row 3.
                if (col == 0 && num <= (num_max / 5))
                    col = 3;
                gradationV(x, y, len, hgt, grad_col[col][1], grad_col[col][0]);
            }

            // Pattern 0xb7 is tiled every 3 rows and 8 columns, clipped to the inner bar area.
            for (i = y; i < y + hgt; i += 3)
            {
                for (j = x + 1; j < x + wid; j += 8)
                {
                    draw_ptn_clip(0xb7, j, i, x, y, wid, hgt);
                }
            }
        }

        reset_clip();
    }

    // 戦闘ステータスの変化状態
    private void vol_gage_draw(int num, int num_max, int x, int y, int wid)
    {
        int n;

        n = 180; //ステータスにCのものが無いので様子見
        // Draws atlas sprite 180 at the offset position, using its four packed source values
        // masked to 16 bits.
        off.drawImage(all_pat[all_idx[n]],
            x + offWidth, y + offHeight,
            all_ptn[n * 4 + 0] & 0xffff,
            all_ptn[n * 4 + 1] & 0xffff,
            all_ptn[n * 4 + 2] & 0xffff,
            all_ptn[n * 4 + 3] & 0xffff,
            1.0f, 1.0f, UnityEngine.Color.white, 1);
        
        // The marker moves 146 units across at 100 percent. num 50 gives n = 73, so the marker
        // lands at x + 58, y - 17.
        n = 146 * num / 100;	// tsuyo
        draw_ptn(0x10e, 12 + x + n - 27, -27 + y + 10);
    }

    // 必殺ゲージの表示
    private void bskill_gauge_draw(int num, int x, int y, int wid)
    {
        int len;
        var len_col = new int[2] { 0xffffff, 0xff0000 };

        reset_clip();

        setColor(0x2c2116);
        drawRect(x, y, wid, 6);

        wid -= 2;
        // A full gauge flashes between white and red, switching every 2 ticks of sysTim.
        if (num == 100)
        {
            setColor(len_col[(sysTim & 0x0002) >> 1]);
            fillRect(x + 1, y + 1, wid, 4);
        }
        else
        {
            // The length is computed in 16.16 fixed point. Width 98 gives 64225, so num 50 gives
            // 49. The dark remainder is filled after the gradient.
            len = wid * 65536 / 100;
            len = len * num / 65536;
            if (num > 0 && len == 0)
                len = 1;	// 残りあるならなにがなんでも1だせ！って話です。

            if (len != 0)
            {
                gradationV(x + 1, y + 1, len, 4, 0xfff200, 0xff5a00);
            }
            setColor(0x52cc);
            fillRect(x + len + 1, y + 1, wid - len, 4);
        }
    }

    // 経験値ゲージの表示
    // 引数   num   現在の経験値
    //       x,y   始点座標
    //       wid   表示幅
    //       next  次の経験値
    // 戻り値 なし
    private void exp_gauge_draw(int num, int x, int y, int wid, int next)
    {
        int len;

        setColor(0);
        drawRect(x, y, wid, 7);

        wid -= 2;
        // next must be non-zero unless num equals it. When num equals next the bar is full and no
        // background is drawn.
        if (num == next)
        {
            len = wid;
        }
        else
        {
            // For example, width 102 leaves 100, so next 400 gives 16384 and num 150 gives a
            // length of 37. The background covers only the part to the right of that length, and
            // the gradient is drawn last, from the left edge.
            len = wid * 65536 / next;	// これくらいの精度は必要かと。
            len = len * num / 65536;
            if (num > 0 && len == 0)
                len = 1;	// 残りあるならなにがなんでも1だせ！って話です。

            setColor(0x30ff);
            fillRect(x + len + 1, y + 1, wid - len, 5);
        }
        if (len != 0)
        {
            gradationV(x + 1, y + 1, len, 5, 0xffecd5, 0xff811b);
        }
    }
}

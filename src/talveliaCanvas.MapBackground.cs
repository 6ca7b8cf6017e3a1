/*
 * Draws the field map and its backdrops for one frame, and keeps the per-view scroll state that
 * this drawing reads. v2_ctrl_draw walks each scroll view from the highest index down to 0. For
 * each view it copies that view's saved state into the shared scr_* globals with v2_scr_push,
 * draws map, characters, overlay, bubbles and a tint, then saves the possibly scrolled globals
 * back with v2_scr_pop. map_write clears the screen, draws the evt_draw and bill_bg_draw stacks,
 * then lays tiles animated from sysTim on top. The stacked backdrops share one scheme: a level in
 * scr_hensu, clamped to 1..99, slides a vertical stack of bill_bg_tbl patterns inside a clip
 * window. btl_bg_set and evt_img_set load images through image_ptn_set2, which also fills the
 * all_idx/all_ptn pattern tables that map_write_ex reads.
 */
using System;
using Java;

public partial class talveliaCanvas : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Draws the tile layer for columns sx..sx+sizex and rows sy..sy+sizey, shifted by ofx/ofy;
    /// mode is not read. The whole screen is cleared and both backdrop stacks are drawn first, so
    /// the tiles cover them.
    /// </summary>
    private static void map_write(int mode, int sx, int sy, int sizex, int sizey, int ofx, int ofy)
    {
        int col;
        int row;
        int aniNo;
        int ofs;
        int chk;
        int drawX;
        int drawY;
        int startY;
        int endX;
        int endY;
        int seaFrame;
        int aniFrame;
        int aniFrame2;
        int part;
        int tile;
        int[] aniCnt = new int[4];
        // An empty map draws nothing, not even the cleared background.
        if(map_size_x == 0)
            return;
        // When the scroll is not at the far edge, one more column or row is drawn, because the
        // sub-cell remainder of scr_x/scr_y leaves a partly visible cell at the right or bottom.
        if(sx < map_size_x - scr_put_size_x)
            sizex++;
        if(sy < map_size_y - scr_put_size_y)
            sizey++;
        endX = sx + sizex;
        endY = sy + sizey;
        // The first cell starts left of or above the view origin by the scroll remainder. Example:
        // with scr_x = 47 and map_cel_size 20, drawing starts 7 pixels before scr_ofs_x.
        drawX = scr_ofs_x - scr_x % map_cel_size;
        drawY = scr_ofs_y - scr_y % map_cel_size;
        startY = drawY;
        reset_clip();
        setColor(0);
        fillRect(0, 0, SCREEN_WIDTH, SCREEN_HEIGHT);
        evt_draw();
        bill_bg_draw();

        // Animation phases come from the frame counter; shifts bind tighter than &. seaFrame
        // cycles 0..3 every 16 ticks, aniFrame is bit 4 of sysTim, and aniFrame2 flips every 3
        // ticks. Example sysTim = 50: seaFrame 3, aniFrame 1, aniFrame2 0.
        seaFrame = sysTim >> 4 & 3;
        aniFrame = (sysTim >> 3 & 2) >> 1;
        aniFrame2 = sysTim / 3 & 1;
        // Each animated group row holds the first tile number at [0], the tile count at [1], and
        // from [2] a list of fast tiles ended by a negative value.
        aniNo = map_png_tbl[scr_hensu[260]][0];
        int grp = 0;
        // Caches each group's count, or -1 when the group is missing or its start is negative. The
        // search below stops at the first -1.
        do
        {
            if(map_ani_ofs_tbl[aniNo].Length > grp && map_ani_ofs_tbl[aniNo][grp][0] >= 0)
                aniCnt[grp] = map_ani_ofs_tbl[aniNo][grp][1];
            else
                aniCnt[grp] = -1;
            grp++;
        } while(grp < 4);
        // Column loop. drawX advances even for columns outside the map, so later columns keep
        // their screen position.
        for(col = sx; col < endX; col++)
        {
            drawY = startY;
            for(row = sy; row < endY; row++)
            {
                // Columns outside the map skip both drawing and the drawY step. That is harmless,
                // because drawY is reset at the start of each column.
                if(col >= 0 && map_size_x - 1 >= col)
                {
                    tile = map_data[col][row] & 255;
                    // Tile value 255 marks an empty cell; its debug overlay is still drawn.
                    if(tile < 255)
                        if(scr_hensu[260] == 0)
                        {
                            // On map 0, tiles 97..126 are water and take the offset for the
                            // current seaFrame.
                            if(tile >= 97 && tile <= 126)
                                drawImageNum_Map(tile + map_sea_ofs_tbl[0][seaFrame], drawX + ofx, drawY + ofy);
                            else
                                drawImageNum_Map(tile, drawX + ofx, drawY + ofy);
                        }
                        else
                        if(aniCnt[0] != -1)
                        {
                            // Finds the first group whose range first..first+count-1 holds the
                            // tile. Its second frame sits count images after the base, so the
                            // drawn image is tile + frame * count.
                            grp = 0;
                            int found = 0;
                            do
                            {
                                for(ofs = 0; ofs < aniCnt[grp]; ofs++)
                                    if(map_ani_ofs_tbl[map_png_tbl[scr_hensu[260]][0]][grp][0] + ofs == tile)
                                    {
                                        // Scans the fast list. On a match, or on 9999, which
                                        // accepts every tile of the group, chk is set to 0.
                                        // Otherwise chk ends on the terminator's index, which is
                                        // at least 2, so 0 reliably means fast.
                                        for(chk = 2; map_ani_ofs_tbl[map_png_tbl[scr_hensu[260]][0]][grp][chk] >= 0; chk++)
                                            if(map_ani_ofs_tbl[map_png_tbl[scr_hensu[260]][0]][grp][chk] == tile || map_ani_ofs_tbl[map_png_tbl[scr_hensu[260]][0]][grp][chk] == 9999)
                                            {
                                                chk = 0;
                                                break;
                                            }

                                        // Example: group first 40, count 8, tile 43, slow tile and
                                        // aniFrame 1 draws image 51. A fast tile uses aniFrame2
                                        // instead.
                                        if(chk == 0)
                                            drawImageNum_Map(tile + aniFrame2 * aniCnt[grp], drawX + ofx, drawY + ofy);
                                        else
                                            drawImageNum_Map(tile + aniFrame * aniCnt[grp], drawX + ofx, drawY + ofy);
                                        found = 1;
                                        break;
                                    }

                                grp++;
                            } while(grp < 4 && aniCnt[grp] >= 0 && found == 0);
                            if(found == 0)
                                drawImageNum_Map(tile, drawX + ofx, drawY + ofy);
                        }
                        else
                        {
                            drawImageNum_Map(tile, drawX + ofx, drawY + ofy);
                        }
                    // Debug attribute overlay: bit 2 of a cell's 2-bit attribute draws blue when
                    // debAtrFlg bit 2 is set. Otherwise bit 1 draws red when debAtrFlg bit 1 is
                    // set.
                    if(IApplication.DebugMode() && debAtrFlg != 0)
                    {
                        if(scr_hensu[260] == 0)
                        {
                            // On map 0 each cell has four 10x10 quarters, and each byte packs two
                            // columns by two quarters, 2 bits each. Example col 3, part 1: byte
                            // [1][row*2], shift 6-(4+2)=0. Other maps pack four whole cells per
                            // byte at shift 6-(col%4)*2.
                            for(part = 0; part < 4; part++)
                                if((map_atr_data[col >> 1][(row << 1) + (part >> 1)] >> 6 - ((col % 2) * 4 + (part % 2) * 2) & 2) != 0)
                                {
                                    if((debAtrFlg & 2) != 0)
                                        fillRectHalf_Map(drawX + ofx + (part % 2) * 10, drawY + ofy + (part / 2) * 10, 0, 10, 10, 0xff);
                                }
                                else
                                if((map_atr_data[col >> 1][(row << 1) + (part >> 1)] >> 6 - ((col % 2) * 4 + (part % 2) * 2) & 1) != 0 && (debAtrFlg & 1) != 0)
                                    fillRectHalf_Map(drawX + ofx + (part % 2) * 10, drawY + ofy + (part / 2) * 10, 0, 10, 10, 0xff0000);

                        }
                        else
                        if((map_atr_data[col >> 2][row] >> 6 - (col % 4) * 2 & 2) != 0)
                        {
                            if((debAtrFlg & 2) != 0)
                                fillRectHalf_Map(drawX + ofx, drawY + ofy, 0, 10, 10, 0xff);
                        }
                        else
                        if((map_atr_data[col >> 2][row] >> 6 - (col % 4) * 2 & 1) != 0 && (debAtrFlg & 1) != 0)
                            fillRectHalf_Map(drawX + ofx, drawY + ofy, 0, 10, 10, 0xff0000);
                        // Puts the draw colour back to black after the half-alpha fills.
                        setColor(0);
                    }
                    drawY += map_cel_size;
                }
            }

            drawX += map_cel_size;
        }

    }
    /// <summary>
    /// Draws the overlay layer over tiles and characters. Each cell's low 6 bits pick a pattern,
    /// and the whole layer can shake.
    /// </summary>
    private void map_write_ex()
    {
        int startCol = scr_x / map_cel_size;
        int startRow = scr_y / map_cel_size;
        int putX = scr_put_size_x;
        int putY = scr_put_size_y;
        int shakeX = 0;
        int shakeY = 0;
        // An active effect 7 shakes through the six shake_pos_tbl offsets by elapsed effect time.
        // Otherwise back_shake steps through them by sysTim.
        if(efe_draw_flg == 7 && efe_draw_time > 1)
        {
            int shakeIdx = (efe_draw_st_time - efe_draw_time) % 6;
            shakeX = shake_pos_tbl[shakeIdx][0];
            shakeY = shake_pos_tbl[shakeIdx][1];
        }
        else
        if(back_shake)
        {
            int shakeIdx = sysTim % 6;
            shakeX = shake_pos_tbl[shakeIdx][0];
            shakeY = shake_pos_tbl[shakeIdx][1];
        }
        if(map_size_x == 0)
            return;
        if(startCol < map_size_x - scr_put_size_x)
            putX++;
        if(startRow < map_size_y - scr_put_size_y)
            putY++;
        int endCol = startCol + putX;
        int endRow = startRow + putY;
        int drawX = scr_ofs_x - scr_x % map_cel_size;
        int drawY = scr_ofs_y - scr_y % map_cel_size;
        int baseY = drawY;
        // Entries 2702/2703 are the width and height slots (offsets 2 and 3) of pattern 675, the
        // first overlay pattern. That size is used for every cell.
        int ptnW = all_ptn[2702] & 65535;
        int ptnH = all_ptn[2703] & 65535;
        for(int col = startCol; col < endCol; col++)
        {
            drawY = baseY;
            int clipW = ptnW;
            // Trims the last column so it stops one cell past the view's dot width. Example: dot
            // width 200, cell 20, cell at 210 from origin, ptnW 20: 230 > 220, so clipW = 10.
            if((drawX - scr_ofs_x) + ptnW > scr_put_dot_size_x + map_cel_size)
                clipW = (scr_put_dot_size_x + map_cel_size) - (drawX - scr_ofs_x);
            for(int row = startRow; row < endRow; row++)
            {
                // Pattern value 63 marks an empty overlay cell.
                if(col >= 0 && map_size_x - 1 >= col && (map_ex_data[col][row] & 0x3f) != 63)
                {
                    if(IApplication.DebugMode() && 675 + (map_ex_data[col][row] & 0x3f) >= 784)
                    {
                        Log.debug("x=" + col + " y=" + row + " pat=" + (map_ex_data[col][row] & 0x3f));
                        Log.debug("wx:" + (drawX + shakeX) + " wy:" + (drawY + shakeY));
                    }
                    // all_ptn holds four shorts per pattern, and the first two are used as the
                    // source x and y. Overlay numbers run 675..738.
                    int ptnNo = 675 + (map_ex_data[col][row] & 0x3f);
                    int ptnOfs = ptnNo * 4;
                    // Cells whose pattern entry points at image slot 38 or above are skipped.
                    if(all_idx[ptnNo] < 38)
                        _drawImageNum_Map(all_idx[ptnNo], drawX + shakeX, drawY + shakeY, all_ptn[ptnOfs] & 0xffff, all_ptn[ptnOfs + 1] & 0xffff, clipW, ptnH);
                }
                drawY += map_cel_size;
            }

            drawX += map_cel_size;
        }

        reset_clip();
    }
    /// <summary>
    /// Draws a single stacked backdrop for the current area inside a 280x112 window anchored at one
    /// map cell. Its vertical slide follows a level variable, and it can animate toward
    /// evt_next_kai.
    /// </summary>
    private static void evt_draw()
    {
        // Map 0 gives area -1, so nothing is drawn there.
        int area = scr_hensu[260] - 1;
        // Each row is indexed by area and holds the scr_hensu index of the level, then cell x and
        // cell y. -1 means no backdrop.
        int[][] evtTbl = {
            new int[] {
                -1
            }, new int[] {
                -1
            }, new int[] {
                -1
            }, new int[] {
                36, 49, 7
            }, new int[] {
                37, 87, 23
            }, new int[] {
                38, 73, 29
            }, new int[] {
                39, 43, 73
            }, new int[] {
                40, 23, 63
            }, new int[] {
                -1
            }, new int[] {
                -1
            }, new int[] {
                -1
            }, new int[] {
                42, 108, 23
            }, new int[] {
                -1
            }, new int[] {
                -1
            }, new int[] {
                43, 97, 23
            }, new int[] {
                -1
            }, new int[] {
                -1
            }, new int[] {
                -1
            }
        };
        if(area >= 0 && evtTbl[area][0] != -1)
        {
            // Map positions use 20-pixel cells, and the screen scale is 280/100.
            int posX = evtTbl[area][1] * 20 - scr_x;
            int posY = evtTbl[area][2] * 20 - scr_y;
            posX = (posX * 280) / 100;
            posY = (posY * 280) / 100;
            int targetY = posY;
            int clipX = posX;
            int clipY = posY;
            int clipW = 280;
            int clipH = 112;
            // Centres the 140%-scaled pattern on the window. Example: width 300 moves posX left by
            // (150-100)*1.4 = 70, so the 420-wide image centres on posX+140.
            posX -= (get_ptn_width(bill_bg_tbl[0][0]) / 2 - 100) * 140 / 100;
            // Clamps the window to the screen. A window fully off screen ends up with a
            // non-positive size and is skipped.
            if(clipX < 0)
            {
                clipW += clipX;
                clipX = 0;
            }
            if(clipX + clipW > SCREEN_WIDTH)
                clipW -= (clipX + clipW) - SCREEN_WIDTH;
            if(clipY < 0)
            {
                clipH += clipY;
                clipY = 0;
            }
            if(clipY + clipH > SCREEN_HEIGHT)
                clipH -= (clipY + clipH) - SCREEN_HEIGHT;
            if(clipW > 0 && clipH > 0)
            {
                int level = scr_hensu[evtTbl[area][0]];
                int totalH = 0;
                if(level < 1)
                    level = 1;
                if(level > 99)
                    level = 99;
                // Total scaled height of the stack, with each pattern counted bill_bg_tbl[ptn][1]
                // times.
                for(int ptn = 0; ptn < bill_bg_tbl.Length; ptn++)
                {
                    int ptnH = get_ptn_height(bill_bg_tbl[ptn][0]) * 140 / 100;
                    for(int rep = 0; rep < bill_bg_tbl[ptn][1]; rep++)
                        totalH += ptnH;

                }

                // Subtracting the window height leaves the slide range. Level 99 puts the stack
                // top at the window top, and level 1 raises it by the full range. Example: range
                // 500, level 50 raises it by 500*49/98 = 250.
                totalH -= 112;
                posY -= (totalH * (99 - level)) / 98;
                // While a target level is pending, posY moves linearly toward the target by
                // evt_time/evt_time_max per call. At the end, or once the stored level equals the
                // target, the target is written back and the move ends.
                if(evt_next_kai != -1)
                {
                    targetY -= (totalH * (99 - evt_next_kai)) / 98;
                    posY += ((targetY - posY) * evt_time) / evt_time_max;
                    evt_time++;
                    if(evt_time == evt_time_max || level == evt_next_kai)
                    {
                        scr_hensu[evtTbl[area][0]] = (short)evt_next_kai;
                        evt_next_kai = -1;
                    }
                }
                // Stacks the patterns top to bottom. posY advances for every copy, drawn or not,
                // so off-window copies keep the layout.
                int ptnNo = 0;
                while(ptnNo < bill_bg_tbl.Length)
                {
                    int ptnW = get_ptn_width(bill_bg_tbl[ptnNo][0]) * 140 / 100;
                    int ptnH = get_ptn_height(bill_bg_tbl[ptnNo][0]) * 140 / 100;
                    for(int rep = 0; rep < bill_bg_tbl[ptnNo][1]; rep++)
                    {
                        if(posX + ptnW > clipX && posX < clipX + clipW && posY + ptnH > clipY && posY < clipY + clipH)
                            draw_ptn_clip(bill_bg_tbl[ptnNo][0], MAP_OFS_X + posX, posY, 140, 140, MAP_OFS_X + clipX, clipY, clipW, clipH);
                        posY += ptnH;
                    }

                    ptnNo++;
                }
            }
        }
        reset_clip();
    }
    /// <summary>
    /// Draws the area's horizontally tiled backdrops, one stack per window. Each stack slides by
    /// the same level rule as evt_draw, without animation.
    /// </summary>
    private static void bill_bg_draw()
    {
        int area = scr_hensu[260] - 1;
        // Each row holds the level variable, then groups of five: cell x, cell y, width in cells,
        // top and bottom cell offsets from y. -1 means none.
        int[][] billTbl = {
            new int[] {
                -1
            }, new int[] {
                -1
            }, new int[] {
                -1
            }, new int[] {
                -1
            }, new int[] {
                -1
            }, new int[] {
                38, 8, 54, 7, -5, 10
            }, new int[] {
                39, 6, 27, 7, -8, 2
            }, new int[] {
                40, 28, 8, 9, -7, 10, 51, 8, 9, -7, 
                10, 76, 2, 3, -1, 2
            }, new int[] {
                -1
            }, new int[] {
                -1
            }, new int[] {
                -1
            }, new int[] {
                42, 8, 69, 18, -5, 2
            }, new int[] {
                -1
            }, new int[] {
                -1
            }, new int[] {
                43, 42, 10, 6, -7, 4, 
                61, 28, 11, -22, 2, 73, 28, 11, -22, 2
            }, new int[] {
                -1
            }, new int[] {
                -1
            }, new int[] {
                -1
            }
        };
        if(area >= 0 && billTbl[area][0] != -1)
        {
            // Example: the area 7 row has 16 values, giving (16-1)/5 = 3 windows.
            for(int no = 0; no < (billTbl[area].Length - 1) / 5; no++)
            {
                int clipX = billTbl[area][1 + no * 5] * 20 - scr_x;
                int posY = billTbl[area][2 + no * 5] * 20 - scr_y;
                clipX = (clipX * 280) / 100;
                posY = (posY * 280) / 100;
                int baseX = clipX;
                // Example for the area 5 row: width 7 gives 7*20*2.8 = 392 pixels. Top -5 and
                // bottom 10 give a window 300*2.8 = 840 tall, starting 280 above posY.
                int clipY = posY + billTbl[area][4 + no * 5] * 20 * 280 / 100;
                int clipW = billTbl[area][3 + no * 5] * 20 * 280 / 100;
                int clipH = (-billTbl[area][4 + no * 5] * 20 + billTbl[area][5 + no * 5] * 20) * 280 / 100;
                if(clipX < 0)
                {
                    clipW += clipX;
                    clipX = 0;
                }
                if(clipX + clipW > SCREEN_WIDTH)
                    clipW -= (clipX + clipW) - SCREEN_WIDTH;
                if(clipY < 0)
                {
                    clipH += clipY;
                    clipY = 0;
                }
                if(clipY + clipH > SCREEN_HEIGHT)
                    clipH -= (clipY + clipH) - SCREEN_HEIGHT;
                if(clipW > 0 && clipH > 0)
                {
                    int level = scr_hensu[billTbl[area][0]];
                    int totalH = 0;
                    if(level < 1)
                        level = 1;
                    if(level > 99)
                        level = 99;
                    for(int ptn = 0; ptn < bill_bg_tbl.Length; ptn++)
                    {
                        int ptnH = get_ptn_height(bill_bg_tbl[ptn][0]) * 140 / 100;
                        for(int rep = 0; rep < bill_bg_tbl[ptn][1]; rep++)
                            totalH += ptnH;

                    }

                    // The slide range still subtracts 112, not this window's own height.
                    totalH -= 112;
                    posY -= (totalH * (99 - level)) / 98;
                    for(int ptn = 0; ptn < bill_bg_tbl.Length; ptn++)
                    {
                        int ptnW = get_ptn_width(bill_bg_tbl[ptn][0]) * 140 / 100;
                        int ptnH = get_ptn_height(bill_bg_tbl[ptn][0]) * 140 / 100;
                        for(int rep = 0; rep < bill_bg_tbl[ptn][1]; rep++)
                        {
                            // Tiling starts from the unclamped left edge, so columns stay aligned
                            // when the window is clamped. The clip is drawn 28 pixels wider than
                            // the window.
                            for(int drawX = baseX; drawX < clipX + clipW;)
                            {
                                if(drawX + ptnW > clipX && drawX < clipX + clipW && posY + ptnH > clipY && posY < clipY + clipH)
                                    draw_ptn_clip(bill_bg_tbl[ptn][0], MAP_OFS_X + drawX, posY, 140, 140, MAP_OFS_X + clipX, clipY, clipW + 28, clipH);
                                drawX += ptnW;
                            }

                            posY += ptnH;
                        }

                    }

                }
            }

        }
        reset_clip();
    }
    /// <summary>
    /// Battle version of the stacked backdrop. Sizes are halved into map units, then drawn at
    /// 280/100, which matches the 140 draw scale. The stack fills the battle strip and shakes with
    /// back_shake.
    /// </summary>
    private static void btl_bill_bg_draw()
    {
        int area = scr_hensu[260] - 1;
        int clipH = 24;
        int level = 50;
        // Areas without a battle entry, including map 0, use level 50.
        if(area >= 0 && btl_wtbl[area][0] != -1)
            level = scr_hensu[btl_wtbl[area][0]];
        int[][] shakeTbl = {
            new int[] {
                -1, 1
            }, new int[] {
                2, -1
            }, new int[] {
                -2, -1
            }, new int[] {
                2, 1
            }
        };
        int posY = 0;
        int totalH = 0;
        int shakeIdx = sysTim % 4;
        if(level < 1)
            level = 1;
        if(level > 99)
            level = 99;
        for(int ptn = 0; ptn < bill_bg_tbl.Length; ptn++)
        {
            int ptnH = get_ptn_height(bill_bg_tbl[ptn][0]) / 2;
            for(int rep = 0; rep < bill_bg_tbl[ptn][1]; rep++)
                totalH += ptnH;

        }

        // Battle background 32 uses a 27-unit strip instead of 24.
        if(btl_bg_no == 32)
            clipH = 27;
        totalH -= clipH;
        posY -= (totalH * (99 - level)) / 98;
        if(back_shake)
            posY += shakeTbl[shakeIdx][1];
        for(int ptn = 0; ptn < bill_bg_tbl.Length; ptn++)
        {
            int ptnW = get_ptn_width(bill_bg_tbl[ptn][0]) / 2;
            int ptnH = get_ptn_height(bill_bg_tbl[ptn][0]) / 2;
            for(int rep = 0; rep < bill_bg_tbl[ptn][1]; rep++)
            {
                int startX = 0;
                if(back_shake)
                    startX += shakeTbl[shakeIdx][0];
                // x runs in map units to test coverage, while drawX follows it in screen pixels.
                int drawX = (startX * 280) / 100;
                for(int x = startX; x < MAP_PUT_SIZE_X * MAP_CEL_SIZE;)
                {
                    if(x + ptnW > 0 && x < MAP_PUT_SIZE_X * MAP_CEL_SIZE && posY + ptnH > 0 && posY < clipH)
                        draw_ptn_clip(bill_bg_tbl[ptn][0], MAP_OFS_X + drawX, (posY * 280) / 100, 140, 140, MAP_OFS_X, 0, (MAP_PUT_SIZE_X * MAP_CEL_SIZE * 280) / 100, (clipH * 280) / 100);
                    x += ptnW;
                    drawX += (ptnW * 280) / 100;
                }

                posY += ptnH;
            }

        }

        reset_clip();
    }
    /// <summary>
    /// Loads the battle background image for bg_no and records btl_bg_no and whether it counts as
    /// an event backdrop. mode 0 loads into slot 33; other modes load into slot 3.
    /// </summary>
    private void btl_bg_set(int bg_no, int mode)
    {
        // Image number and palette pairs for backgrounds 30..39, indexed by (bg_no-30)*2. A
        // palette of 255 means the default.
        int[] bgTbl = {
            220, 255, 221, 255, 222, 255, 223, 1, 224, 255,
            225, 1, 226, 255, 227, 255, 228, 255, 229, 255
        };
        bool evtFlg = false;
        // Background 40 in mode 1 bypasses the table, choosing one of two images by scr_hensu[44].
        if(bg_no == 40 && mode == 1)
        {
            if(scr_hensu[44] == 0)
                image_ptn_set2("set", 3, null, -1, 183, 255);
            else
                image_ptn_set2("set", 3, null, -1, 203, 255);
        }
        else
        {
            int pal = 255;
            if(mode == 0)
            {
                int area = scr_hensu[260] - 1;
                int stopArea = map_stop_area_chk(gchr_x[v2_scr_chr], gchr_y[v2_scr_chr]);
                // In mode 0 the backdrop is an event one when the tracked character's stop area is
                // listed in btl_wtbl[area] from index 1.
                for(int n = 0; area >= 0 && n < btl_wtbl[area].Length - 1; n++)
                    if(stopArea == btl_wtbl[area][1 + n])
                    {
                        evtFlg = true;
                        break;
                    }

                if(IApplication.DebugMode())
                    Log.debug("scroll stop=" + map_stop_area_chk(gchr_x[v2_scr_chr], gchr_y[v2_scr_chr]));
            }
            // Backgrounds 41 and 42 reuse 30 and 32 as event variants.
            if(bg_no == 41)
            {
                bg_no = 30;
                evtFlg = true;
            }
            if(bg_no == 42)
            {
                bg_no = 32;
                evtFlg = true;
            }
            int idx = bg_no - 30;
            // The table palette applies only when scr_hensu[44] is non-zero.
            if(scr_hensu[44] != 0)
                pal = bgTbl[idx * 2 + 1];
            if(mode == 0)
                image_ptn_set2("set", 33, null, -1, bgTbl[idx * 2], pal);
            else
                image_ptn_set2("set", 3, null, -1, bgTbl[idx * 2], pal);
            // Slot 36 always receives image 188 on this path.
            image_ptn_set2("set", 36, null, -1, 188, 255);
        }
        btl_bg_no = bg_no;
        btl_evt_flg = evtFlg;
    }
    /// <summary>
    /// Loads one of two images into slot 37 and registers btbg_ev_ptn as patterns from 740.
    /// </summary>
    private void evt_img_set()
    {
        if(scr_hensu[44] != 0)
            image_ptn_set2("set", 37, btbg_ev_ptn, 740, 231, 255);
        else
            image_ptn_set2("set", 37, btbg_ev_ptn, 740, 230, 255);
    }
    /// <summary>
    /// Draws every scroll view, then the mini map and the debug position panel once.
    /// </summary>
    private void v2_ctrl_draw()
    {
        int stopArea;
        // The highest view is drawn first, so view 0 ends on top and its state is left in the
        // globals afterwards.
        for(int idx = scr_hensu[492]; idx >= 0; idx--)
        {
            v2_scr_idx = idx;
            v2_scr_chr = scr_hensu[493 + idx];
            v2_scr_push(idx);
            // scr_tobi_flg 2 skips this frame's scroll once and resets to 0.
            if(map_rewrite_flg != 0)
            {
                if(scr_tobi_flg == 0)
                    scroll_map(gchr_x[v2_scr_chr], gchr_y[v2_scr_chr]);
                else
                if(scr_tobi_flg == 2)
                    scr_tobi_flg = 0;
            }
            reset_clip();
            scr_map_write();
            reset_clip();
            if((cptDrw & 0x1000) == 0)
                char_disp();
            reset_clip();
            if(scr_hensu[260] > 0 && (cptDrw & 0x1000) == 0)
                map_write_ex();
            fukidasi_draw();
            map_half_poly_set(0, 0);
            int row = 0;
            // Each row holds the map number, the variable that must be positive, the tint colour,
            // then stop areas that turn the tint on.
            int[][] halfTbl = {
                new int[] {
                    3, 44, 0x362b17, 0
                }, new int[] {
                    4, 44, 0x362b17, 0
                }, new int[] {
                    5, 44, 0x362b17, 12
                }, new int[] {
                    6, 44, 0x362b17, 4, 11
                }, new int[] {
                    7, 44, 0x362b17, 9
                }, new int[] {
                    8, 44, 0x362b17, 0, 1, 2
                }, new int[] {
                    11, 44, 0x362b17, 0, 1, 3, 4, 7, 8
                }, new int[] {
                    13, 44, 0x362b17, 0, 3, 8
                }
            };
            for(row = 0; row < halfTbl.Length; row++)
                if(scr_hensu[260] == halfTbl[row][0] && scr_hensu[halfTbl[row][1]] > 0)
                {
                    stopArea = map_stop_area_chk(gchr_x[v2_scr_chr], gchr_y[v2_scr_chr]);
                    for(int n = 0; n < halfTbl[row].Length - 3; n++)
                        if(stopArea == halfTbl[row][3 + n])
                        {
                            map_half_poly_set(3, halfTbl[row][2]);
                            // Forces the outer loop to end after the first match.
                            row = halfTbl.Length;
                            break;
                        }

                }

            if(map_half_poly_flg != 0)
            {
                reset_clip();
                map_half_poly_draw();
            }
            // Saves any scroll done above back into this view's slot.
            v2_scr_pop(idx);
        }

        // Runs after the loop, when the globals hold view 0's state. Bit 0x1000 of cptDrw also
        // suppresses characters and overlay.
        if(mnuFlg == 0 && (scr_flg[56] == 0 || gamPha != 13) && scr_flg[57] == 0 && (cptDrw & 0x1000) == 0 && (!Scr_lock_chk() && scr_msg_wait == 0 || scr_hensu[3] == 37 || scr_hensu[3] == 37))
            mini_map_draw();
        reset_clip();
        if(IApplication.DebugMode() && debPosFlg != 0)
        {
            setFont(fonts);
            reset_clip();
            setColor(0);
            int ofsY = 0;
            // Moves the panel down 64 pixels when the player is near the top-left corner, so it
            // does not cover them.
            if(gchr_object_x[0] / 20 < 5 && gchr_object_y[0] / 20 < 2)
                ofsY = 64;
            fillRectHalf(0, 0 + ofsY, 0, 150, 49, 0);
            i3d_flush();
            setColor(0xffffff);
            drawString("X = " + gchr_object_x[0] / 20 + " H(" + gchr_object_x[0] / 10 + ") D(" + gchr_object_x[0] + ")", SCREEN_CTR_X - 320, 1 + ofsY);
            drawString("Y = " + gchr_object_y[0] / 20 + " H(" + gchr_object_y[0] / 10 + ") D(" + gchr_object_y[0] + ")", SCREEN_CTR_X - 320, 33 + ofsY);
            drawString("MAP = " + scr_hensu[260] + " PLA = " + scr_hensu[261], SCREEN_CTR_X - 320, 65 + ofsY);
            drawString("GCHR_X = " + gchr_x[0], SCREEN_CTR_X - 320, 240 + ofsY);
            drawString("GCHR_Y = " + gchr_y[0], SCREEN_CTR_X - 320, 272 + ofsY);
            drawString("MOVE_TGT_X = " + move_tag_x, SCREEN_CTR_X - 320, 304 + ofsY);
            drawString("MOVE_TGT_Y = " + move_tag_y, SCREEN_CTR_X - 320, 336 + ofsY);
            drawString("SCR_X = " + scr_x, SCREEN_CTR_X - 320, 368 + ofsY);
            drawString("SCR_MIN_X = " + scr_min_x, SCREEN_CTR_X - 320, 400 + ofsY);
            drawString("SCR_MAX_X = " + scr_max_x, SCREEN_CTR_X - 320, 432 + ofsY);
            // The enemy-distribution lookup can index outside the map. The catch prints the line
            // with placeholder values instead.
            try
            {
                drawString("戦闘=" + (map_emy_flg != 0 ? "ON" : "OFF") + " 敵分布=" + (map_emy_data[gchr_x[0] / map_cel_size][gchr_y[0] / map_cel_size] + 1) + " Ptn=" + hit_chk2(gchr_x[0], gchr_y[0], 0, 0), SCREEN_CTR_X - 320, 97 + ofsY);
            }
            catch(Exception)
            {
                drawString("戦闘=" + (map_emy_flg != 0 ? "ON" : "OFF") + " 敵分布=領域外 Ptn=??", SCREEN_CTR_X - 320, 97 + ofsY);
            }
            setFont(font);
        }
    }
    /// <summary>
    /// Only the low bit is kept, so at most two views (indices 0 and 1) exist.
    /// </summary>
    private static void v2_scr_cnt_set(int cnt)
    {
        scr_hensu[492] = (short)(cnt & 1);
    }
    /// <summary>
    /// Copies view idx's saved scroll and mini-map state into the globals that the draw routines
    /// read. Must be paired with v2_scr_pop.
    /// </summary>
    private static void v2_scr_push(int idx)
    {
        scr_x = v2_scr_x[idx];
        scr_y = v2_scr_y[idx];
        scr_min_x = v2_scr_min_x[idx];
        scr_min_y = v2_scr_min_y[idx];
        scr_max_x = v2_scr_max_x[idx];
        scr_max_y = v2_scr_max_y[idx];
        scr_put_size_x = v2_scr_put_size_x[idx];
        scr_put_size_y = v2_scr_put_size_y[idx];
        scr_put_dot_size_x = v2_scr_put_dot_size_x[idx];
        scr_put_dot_size_y = v2_scr_put_dot_size_y[idx];
        scr_ofs_x = v2_scr_ofs_x[idx];
        scr_ofs_y = v2_scr_ofs_y[idx];
        mini_scr_x = v2_mini_scr_x[idx];
        mini_scr_y = v2_mini_scr_y[idx];
        mini_scr_put_size_x = v2_mini_scr_put_size_x[idx];
        mini_scr_put_size_y = v2_mini_scr_put_size_y[idx];
        mini_scr_put_dot_size_x = v2_mini_scr_put_dot_size_x[idx];
        mini_scr_put_dot_size_y = v2_mini_scr_put_dot_size_y[idx];
    }
    private static void v2_scr_pop(int idx)
    {
        v2_scr_x[idx] = scr_x;
        v2_scr_y[idx] = scr_y;
        v2_scr_min_x[idx] = scr_min_x;
        v2_scr_min_y[idx] = scr_min_y;
        v2_scr_max_x[idx] = scr_max_x;
        v2_scr_max_y[idx] = scr_max_y;
        v2_scr_put_size_x[idx] = scr_put_size_x;
        v2_scr_put_size_y[idx] = scr_put_size_y;
        v2_scr_put_dot_size_x[idx] = scr_put_dot_size_x;
        v2_scr_put_dot_size_y[idx] = scr_put_dot_size_y;
        v2_scr_ofs_x[idx] = scr_ofs_x;
        v2_scr_ofs_y[idx] = scr_ofs_y;
        v2_mini_scr_x[idx] = mini_scr_x;
        v2_mini_scr_y[idx] = mini_scr_y;
        v2_mini_scr_put_size_x[idx] = mini_scr_put_size_x;
        v2_mini_scr_put_size_y[idx] = mini_scr_put_size_y;
        v2_mini_scr_put_dot_size_x[idx] = mini_scr_put_dot_size_x;
        v2_mini_scr_put_dot_size_y[idx] = mini_scr_put_dot_size_y;
    }
    /// <summary>
    /// Stores the scroll limits for a view. All four zero means no limits and is stored unchanged.
    /// </summary>
    private static void v2_scr_stop_set(int idx, int min_x, int min_y, int max_x, int max_y)
    {
        if(IApplication.DebugMode())
        {
            if(min_x != 0 || max_x != 0 || min_y != 0 || max_y != 0)
            {
                if(max_x - min_x < map_put_size_x * map_cel_size)
                {
                    Log.debug("スクロールストップの横幅が足りない（最低" + map_put_size_x + "マス必要）");
                    Log.debug("左上(" + min_x / map_cel_size + "," + min_y / map_cel_size + "), 右下(" + max_x / map_cel_size + "," + max_y / map_cel_size + ")");
                }
                if(max_y - min_y < map_put_size_y * map_cel_size)
                {
                    Log.debug("スクロールストップの縦幅が足りない（最低" + map_put_size_y + "マス必要）");
                    Log.debug("左上(" + min_x / map_cel_size + "," + min_y / map_cel_size + "), 右下(" + max_x / map_cel_size + "," + max_y / map_cel_size + ")");
                }
            }
        }
        // A stop narrower than the view is widened equally on both sides. Example: view 240 wide,
        // 100..300 becomes 80..320. A short height is only reported in debug builds.
        if(min_x != 0 || max_x != 0 || min_y != 0 || max_y != 0)
            if(max_x - min_x < map_put_size_x * map_cel_size)
            {
                int half = (map_put_size_x * map_cel_size - (max_x - min_x)) / 2;
                min_x -= half;
                max_x += half;
            }
        v2_scr_min_x[idx] = min_x;
        v2_scr_min_y[idx] = min_y;
        v2_scr_max_x[idx] = max_x;
        v2_scr_max_y[idx] = max_y;
    }
    /// <summary>
    /// Sets up view idx to follow chr. Scroll starts at the character's position, and dot sizes
    /// derive from cell counts.
    /// </summary>
    private static void v2_scr_data_set(int idx, int chr, int ofs_x, int ofs_y, int put_x, int put_y)
    {
        scr_hensu[493 + idx] = (short)chr;
        v2_scr_x[idx] = gchr_x[chr];
        v2_scr_y[idx] = gchr_y[chr];
        v2_scr_put_size_x[idx] = put_x;
        v2_scr_put_size_y[idx] = put_y;
        v2_scr_put_dot_size_x[idx] = put_x * map_cel_size;
        v2_scr_put_dot_size_y[idx] = put_y * map_cel_size;
        v2_scr_ofs_x[idx] = ofs_x;
        v2_scr_ofs_y[idx] = ofs_y;
        v2_mini_scr_x[idx] = v2_scr_x[idx];
        v2_mini_scr_y[idx] = v2_scr_y[idx];
        v2_mini_scr_put_size_x[idx] = mini_map_put_size_x;
        v2_mini_scr_put_size_y[idx] = mini_map_put_size_y;
        v2_mini_scr_put_dot_size_x[idx] = mini_map_put_size_x * map_cel_size;
        v2_mini_scr_put_dot_size_y[idx] = mini_map_put_size_y * map_cel_size;
    }
    /// <summary>
    /// Returns the first view, from 0 up, whose area widened one cell up and left overlaps the
    /// character's box, or -1.
    /// </summary>
    private static int v2_chr_view_idx_area_get(int chr)
    {
        int posX = gchr_x[chr];
        int posY = gchr_y[chr];
        int sizeX = gchr_atr_size_x[chr];
        int sizeY = gchr_atr_size_y[chr];
        for(int idx = 0; idx <= scr_hensu[492]; idx++)
            if(posX + sizeX > v2_scr_x[idx] - map_cel_size && posX < v2_scr_x[idx] + v2_scr_put_dot_size_x[idx] && posY + sizeY > v2_scr_y[idx] - map_cel_size && posY < v2_scr_y[idx] + v2_scr_put_dot_size_y[idx])
                return idx;

        return -1;
    }
    /// <summary>
    /// Makes view 0 follow character num. It recomputes the stop area and scroll through the shared
    /// globals, then copies the results into view 0 with the widening rule.
    /// </summary>
    private void char_view_change(int num)
    {
        map_stop_set(gchr_x[num], gchr_y[num]);
        scroll_base_pos_get(gchr_x[num], gchr_y[num]);
        v2_scr_x[0] = scr_x;
        v2_scr_y[0] = scr_y;
        v2_mini_scr_x[0] = mini_scr_x;
        v2_mini_scr_y[0] = mini_scr_y;
        scr_hensu[493] = (short)num;
        v2_scr_stop_set(0, scr_min_x, scr_min_y, scr_max_x, scr_max_y);
    }
    /// <summary>
    /// Checks only view 0: returns 0 when chr is its tracked character, else -1.
    /// </summary>
    private static int v2_chr_view_chk(int chr)
    {
        if(scr_hensu[493] == chr)
            return 0;
        else
            return -1;
    }

    /// <summary>
    /// Loads image num of resource name into slot imgIdx, as a texture when its name is in
    /// bmpFileList. Optionally copies ptnTbl into the pattern tables from pattern ptnIdx.
    /// </summary>
    public void image_ptn_set2(string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
    {
        int size;
        int len;
        int result = -1;
        int isTex = 0;
        int cenIdx = cut_cen_idx;
        // The palette is passed only for images 240..261, 223 and 225.
        if (pal != 255 && ((num >= 240 && num <= 261) || num == 223 || num == 225))
        {
            size = res_data_read2(name, ref any_buff, 0, num, 0, pal);
        }
        else
        {
            size = res_data_read2(name, ref any_buff, 0, num, 0, 0);
        }
        if (size > 0)
        {
            bool found = false;
            // Builds a three-digit name. Example: "set" with 188 gives "set_188".
            String fileName = name + "_" + (num / 100) + (num % 100 / 10) + (num % 10);
            for (int i = 0; i < bmpFileList.Length; i++)
            {
                if (fileName == bmpFileList[i])
                {
                    found = true;
                    break;
                }
            }
            if (found)
            {
                isTex = 1;
            }
            // Also records the textureInfo index whose name matches.
            for (int j = 0; j < textureInfo.Length; j++)
            {
                if (textureInfo[j].getName() == fileName)
                {
                    textureInfoNum = j;
                    break;
                }
            }
        }
        // When the read returned no data, isTex stays 0 and image_set gets that size.
        if (isTex == 0)
        {
            result = image_set(ref any_buff, imgIdx, size);
        }
        else
        {
            result = tex_image_set(ref any_buff, imgIdx, size);
        }

        if (result != -1)
        {
            if (IApplication.DebugMode())
            {
                Log.debug("img作成 idx=" + imgIdx + " mode=" + ((img_type_tbl[imgIdx] != 1) ? "texture" : "png"));
            }
            // Patterns are copied only for a valid start below 784.
            if (ptnTbl != null && ptnIdx != -1 && ptnIdx < 784)
            {
                int idxPos = ptnIdx;
                int ptnPos = ptnIdx * 4;
                len = ptnTbl.Length;
                for (int k = 0; k < len; k++)
                {
                    // With centre data, each pattern is six shorts: four go to all_ptn and two to
                    // efe_tex_center. Otherwise each is four shorts. Either way, one all_idx entry
                    // per pattern records the slot.
                    if (cut_cen_data_flg)
                    {
                        if (k % 6 == 0)
                        {
                            all_idx[idxPos++] = (byte)imgIdx;
                        }
                        if (k % 6 < 4)
                        {
                            all_ptn[ptnPos++] = ptnTbl[k];
                        }
                        else
                        {
                            efe_tex_center[cenIdx++] = ptnTbl[k];
                        }
                    }
                    else
                    {
                        if (k % 4 == 0)
                        {
                            all_idx[idxPos++] = (byte)imgIdx;
                        }
                        all_ptn[ptnPos++] = ptnTbl[k];
                    }
                }
            }
        }
    }
}

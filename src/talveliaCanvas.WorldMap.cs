/*
 * Runs the world-map destination picker, the random-encounter countdown, the area-name banner
 * animation, loading of map monster images, and the player's item and skill lists, most of which
 * live in the scr_hensu and scr_flg script arrays. world_map_show is called once per frame: it
 * rebuilds have_item_list with the unlocked districts, handles touch and key input on itemIdx, and
 * sets map_jump_flg to switch to a yes/no dialog. encounter_chk runs on each step and counts down
 * scr_hensu[586] and scr_flg[870], calling encounter_init to roll new values, and picks a monster
 * group from map_emy_data when the counter runs out. map_name_chk starts a banner that
 * map_name_ctrl moves through three phases and map_name_draw renders. The item helpers share
 * scr_hensu[752] as a count and scr_hensu[753] onward as entries, and item_list_make fills the
 * static have_item_list that world_map_show also uses for districts.
 */
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour {
    private void world_map_show() {
        int i, j, k, l;
        // Screen position {x, y} of each district marker, indexed by district number like
        // district_name and map_bit_tbl. The x value gets SCREEN_OFS_X added when drawn and is
        // also the sort key, so the list runs from left to right on the map.
        short[][] array = new short[][]
        {
            new short[]
            {
                187,
                411
            },
            new short[]
            {
                665,
                225
            },
            new short[]
            {
                82,
                384
            },
            new short[]
            {
                151,
                241
            },
            new short[]
            {
                302,
                174
            },
            new short[]
            {
                601,
                321
            },
            new short[]
            {
                325,
                278
            },
            new short[]
            {
                574,
                166
            },
            new short[]
            {
                700,
                430
            },
            new short[]
            {
                798,
                330
            },
            new short[]
            {
                816,
                156
            },
            new short[]
            {
                450,
                283
            },
            new short[]
            {
                81,
                113
            },
            new short[]
            {
                458,
                404
            },
            new short[]
            {
                446,
                96
                },
            new short[]
            {
                33,
                321
            },
            new short[]
            {
                194,
                334
            },
            new short[]
            {
                292,
                478
            }
        };
        // District labels indexed by district number. Their length decides the label offset
        // further down, and the selected one is put into the confirm dialog text.
        string[] district_name = new string[]
        {
            "ＡＭマーチャントビル",
            "ＥＰマーチャントビル",
            "アメリア公園",
            "ムーンタワー",
            "Ｂ.Ｓ社ＡＭ支部",
            "エウロパ警察",
            "アメリア警察",
            "ＭＳビル",
            "闇オークションビル",
            "地下水道",
            "Ｄｒ.サユリのラボ",
            "Ｂ.Ｓ社本部",
            "ヤパン地区",
            "シティ最下層",
            "シティ管理施設",
            "バベルタワー",
            "イートパーク",
            "闇市"
        };
        // The list is rebuilt from scratch on every call, so a district whose bit was set since
        // the last frame shows up at once.
        talveliaCanvas.have_item_list_max = 0;
        i = 0;
        while (i < this.map_bit_tbl.Length)
        {
            j = 0;
            while (j < 2)
            {
                // A district is listed when either of its two map_bit_tbl entries is non-negative
                // and the matching bit is set in the 3-word bit field at scr_hensu[582]. The bit
                // number is the entry plus one. The break adds the district only once, even when
                // both bits are set.
                if (this.map_bit_tbl[i][j] >= 0 && (int)talveliaCanvas.sint_bit_get(talveliaCanvas.scr_hensu, 582, 3, (int)(this.map_bit_tbl[i][j] + 1)) != 0)
                {
                    talveliaCanvas.have_item_list[(int)talveliaCanvas.have_item_list_max] = (short)i;
                    // The x coordinate is stored alongside the district so the exchange sort below
                    // can order by it.
                    talveliaCanvas.have_item_list_idx[(int)talveliaCanvas.have_item_list_max] = array[i][0];
                    talveliaCanvas.have_item_list_max += 1;
                    break;
                }
                j++;
            }
            i++;
        }
        // Exchange sort, ascending by x, that swaps have_item_list and have_item_list_idx together
        // so they stay paired. For example, district 2 (x 82) comes before district 0 (x 187).
        // Because of the strict comparison, equal x values are not swapped.
        for (i = 0; i < (int)talveliaCanvas.have_item_list_max; i++)
        {
            for (j = i + 1; j < (int)talveliaCanvas.have_item_list_max; j++)
            {
                if ((int)talveliaCanvas.have_item_list_idx[i] > (int)talveliaCanvas.have_item_list_idx[j])
                {
                    short num = talveliaCanvas.have_item_list[i];
                    talveliaCanvas.have_item_list[i] = talveliaCanvas.have_item_list[j];
                    talveliaCanvas.have_item_list[j] = num;
                    num = talveliaCanvas.have_item_list_idx[i];
                    talveliaCanvas.have_item_list_idx[i] = talveliaCanvas.have_item_list_idx[j];
                    talveliaCanvas.have_item_list_idx[j] = num;
                }
            }
        }
        // An itemIdx of -1 means no cursor has been placed yet. The cursor then starts on the
        // current area: scr_hensu[260] is one-based here, so a value of 4 selects district 3.
        if (talveliaCanvas.itemIdx == -1)
        {
            for (i = 0; i < (int)talveliaCanvas.have_item_list_max; i++)
            {
                if ((int)talveliaCanvas.have_item_list[i] == (int)talveliaCanvas.scr_hensu[260] - 1)
                {
                    talveliaCanvas.itemIdx = i;
                    break;
                }
            }
        }
        // Clears the screen, draws the 1136-wide map image centred horizontally, and draws image
        // 36 at both the left and the right edge, with the flag set to true on the right-hand
        // copy.
        talveliaCanvas.reset_clip();
        talveliaCanvas.setColor(0);
        talveliaCanvas.fillRect(0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
        talveliaCanvas._drawImageNum(1, ((int)talveliaCanvas.SCREEN_WIDTH - 1136) / 2, 0, 1f, false);
        talveliaCanvas._drawImageNum(36, 0, 0, 1f, false);
        talveliaCanvas._drawImageNum(36, (int)talveliaCanvas.SCREEN_WIDTH - 480, 0, 1f, true);
        // Touch position relative to the map area, which is SCREEN_WIDTH wide and 540 high. It is
        // tested against each marker's hit box inside the loop.
        Vector2 touchAreaOfsPos = KeyPad.KeyPad.GetTouchAreaOfsPos(0, 0, (int)talveliaCanvas.SCREEN_WIDTH, 540);
        // The loop switches the font between 28 and 24, so the current size is saved here and put
        // back after the loop.
        float font = Java.Graphics.GetGameFontSize();
        for (i = 0; i < (int)talveliaCanvas.have_item_list_max; i++)
        {
            int district_idx = (int)talveliaCanvas.have_item_list[i];
            k = (int)talveliaCanvas.SCREEN_OFS_X + (int)array[district_idx][0];
            l = (int)array[district_idx][1];
            talveliaCanvas.draw_ptn(250, k, l);
            // Tap hit box of 64 by 64 pixels, starting 15 pixels up and to the left of the marker.
            // For district 0 (x 187, y 411) that covers x from k-15 to k+49 and y from 396 to 460.
            // The hit box is tested only while map_jump_flg is 0, so a tap opens the dialog once
            // and no further taps are taken while it is up.
            if ((int)talveliaCanvas.map_jump_flg == 0 && k - 15 <= touchAreaOfsPos.x && l - 15 <= touchAreaOfsPos.y && touchAreaOfsPos.x <= k - 15 + 64 && touchAreaOfsPos.y <= l - 15 + 64)
            {
                // A tap selects that district, opens the dialog with selAsk 1, and plays sound 17.
                // This is the same path as the confirm key further down.
                talveliaCanvas.selAsk = 1;
                this.snd_req_sub(17, 1);
                talveliaCanvas.itemIdx = i;
                talveliaCanvas.sftKeyChg = 3;
                talveliaCanvas.map_jump_flg = 1;
            }
            // Labels longer than two characters move 24 pixels left. Districts 2, 6 and 10 then
            // get a fixed x that replaces both the marker x and that shift.
            if (district_name[district_idx].Length > 2)
            {
                k -= 24;
            }
            if (district_idx == 2)
            {
                k = (int)talveliaCanvas.SCREEN_OFS_X + 18;
            }
            if (district_idx == 6)
            {
                k = (int)talveliaCanvas.SCREEN_OFS_X + 250;
            }
            if (district_idx == 10)
            {
                k = (int)talveliaCanvas.SCREEN_OFS_X + 691 + 15;
            }
            // The label is drawn at l-24+58, that is 34 pixels below the marker's y. For y 411 the
            // label sits at 445.
            l -= 24;
            talveliaCanvas.setHutiColor(3551021);
            // The selected district is drawn in the active colour at size 28, every other district
            // at size 24. The check reads have_item_list[itemIdx], so itemIdx has to point into
            // the list at this point.
            if (district_idx == (int)talveliaCanvas.have_item_list[(int)talveliaCanvas.itemIdx])
            {
                talveliaCanvas.set_act_col();
                Java.Graphics.SetGameFontSize(28f);
                talveliaCanvas.drawString_sub(district_name[district_idx], k, l + 58, 4);
            }
            else
            {
                talveliaCanvas.setColor(16777215);
                Java.Graphics.SetGameFontSize(24f);
                talveliaCanvas.drawString_sub(district_name[district_idx], k, l + 58, 4);
            }
        }
        talveliaCanvas.setColor(16777215);
        Java.Graphics.SetGameFontSize(font);
        // Keys are read only while no dialog is open. The held-key masks on joyCnt move the cursor
        // back or forward and wrap around: with 5 entries, going back from 0 gives 4 and going
        // forward from 4 gives 0. The trigger mask on joyTrg opens the confirm dialog.
        if ((int)talveliaCanvas.map_jump_flg == 0)
        {
            if ((talveliaCanvas.joyCnt & 65552) != 0)
            {
                this.snd_req_sub(16, 1);
                talveliaCanvas.itemIdx--;
                if (talveliaCanvas.itemIdx < 0)
                {
                    talveliaCanvas.itemIdx = (int)talveliaCanvas.have_item_list_max - 1;
                }
            }
            else if ((talveliaCanvas.joyCnt & 262208) != 0)
            {
                this.snd_req_sub(16, 1);
                talveliaCanvas.itemIdx++;
                if (talveliaCanvas.itemIdx >= (int)talveliaCanvas.have_item_list_max)
                {
                    talveliaCanvas.itemIdx = 0;
                }
            }
            else if ((talveliaCanvas.joyTrg & 1048608) != 0)
            {
                talveliaCanvas.selAsk = 1;
                this.snd_req_sub(17, 1);
                talveliaCanvas.sftKeyChg = 3;
                talveliaCanvas.map_jump_flg = 1;
            }
        }
        // Draws the frame: 80-pixel corner pieces, horizontal edges stretched by the percentage
        // (SCREEN_WIDTH-160)*100/80 (1220 for a width of 1136), and side pieces at 600 so they
        // span y 80 to 560.
        talveliaCanvas.draw_ptn_sub(283, 0, 0, 0, 100);
        talveliaCanvas.draw_ptn_sub(287, 80, 0, 0, ((int)talveliaCanvas.SCREEN_WIDTH - 160) * 100 / 80, 100);
        talveliaCanvas.draw_ptn_sub(285, (int)talveliaCanvas.SCREEN_WIDTH - 80, 0, 0, 100);
        talveliaCanvas.draw_ptn_sub(289, 0, 80, 0, 100, 600);
        talveliaCanvas.draw_ptn_sub(290, (int)talveliaCanvas.SCREEN_WIDTH - 80, 80, 0, 100, 600);
        talveliaCanvas.draw_ptn_sub(284, 0, 560, 0, 100);
        talveliaCanvas.draw_ptn_sub(288, 80, 560, 0, ((int)talveliaCanvas.SCREEN_WIDTH - 160) * 100 / 80, 100);
        talveliaCanvas.draw_ptn_sub(286, (int)talveliaCanvas.SCREEN_WIDTH - 80, 560, 0, 100);
        if ((int)talveliaCanvas.map_jump_flg == 0)
        {
            // Prompt window and centred prompt text. These are shown only while no dialog is open.
            talveliaCanvas.window_draw(10, 540, (int)talveliaCanvas.SCREEN_WIDTH - 17, 60, 64);
            talveliaCanvas.drawStringCenter("移動先を選択してください", (int)talveliaCanvas.SCREEN_CTR_X, 556);
            // The button graphic goes near the bottom when sys_save[12] is 0 or on isXperiaPlay,
            // and near the top otherwise. The touch area checked below stays at y 500 in both
            // cases.
            if (talveliaCanvas.sys_save[12] == 0 || this.isXperiaPlay)
            {
                talveliaCanvas.draw_ptn_sub(276, (int)talveliaCanvas.SCREEN_WIDTH - 145, 498, 0, 100);
                talveliaCanvas.draw_ptn_sub(349, (int)talveliaCanvas.SCREEN_WIDTH - 145 - 3 + 36, 522, 0, 100);
                talveliaCanvas.draw_ptn_sub(385, (int)talveliaCanvas.SCREEN_WIDTH - 145 - 3 + (71 - (int)talveliaCanvas.get_ptn_width(385) / 2), 579, 0, 100);
            }
            else
            {
                talveliaCanvas.draw_ptn_sub(276, (int)talveliaCanvas.SCREEN_WIDTH - 145, 10, 0, 100);
                talveliaCanvas.draw_ptn_sub(349, (int)talveliaCanvas.SCREEN_WIDTH - 145 - 3 + 36, 34, 0, 100);
                talveliaCanvas.draw_ptn_sub(385, (int)talveliaCanvas.SCREEN_WIDTH - 145 - 3 + (71 - (int)talveliaCanvas.get_ptn_width(385) / 2), 80, 0, 100);
            }
            // Touching the button, or pressing the key bit when sys_save[12] is set or on
            // isXperiaPlay, moves the cursor to the district held in scr_hensu[227] and opens the
            // dialog. scr_hensu[227] is compared directly with district numbers, with no minus one
            // as there is for scr_hensu[260].
            if (KeyPad.KeyPad.CheckTouchArea((int)talveliaCanvas.SCREEN_WIDTH - 145, 500, 135, 135, -1) || ((int)talveliaCanvas.sys_save[12] != 0 || this.isXperiaPlay) && ((long)talveliaCanvas.joyTrg & 4194304L) != 0L)
            {
                this.snd_req_sub(17, 1);
                for (i = 0; i < (int)talveliaCanvas.have_item_list_max; i++)
                {
                    if ((int)talveliaCanvas.have_item_list[i] == (int)talveliaCanvas.scr_hensu[227])
                    {
                        talveliaCanvas.itemIdx = i;
                        break;
                    }
                }
                talveliaCanvas.sftKeyChg = 3;
                talveliaCanvas.map_jump_flg = 1;
            }
        }
        // The cursor is drawn above the selected district, and its y shifts by curTim.
        talveliaCanvas.draw_ptn(248, (int)talveliaCanvas.SCREEN_OFS_X + (int)array[(int)talveliaCanvas.have_item_list[(int)talveliaCanvas.itemIdx]][0] + 2, (int)array[(int)talveliaCanvas.have_item_list[(int)talveliaCanvas.itemIdx]][1] - 52 + 17 + talveliaCanvas.curTim);
        // When scr_hensu[227] is non-negative it is used directly as a row of the coordinate
        // table, and pattern 245 is drawn beside that district.
        if ((int)talveliaCanvas.scr_hensu[227] >= 0)
        {
            talveliaCanvas.draw_ptn(245, (int)talveliaCanvas.SCREEN_OFS_X + (int)array[(int)talveliaCanvas.scr_hensu[227]][0] + 17 + 12, (int)array[(int)talveliaCanvas.scr_hensu[227]][1] + 4);
        }
        if ((int)talveliaCanvas.map_jump_flg == 1)
        {
            // The dialog text is the selected district's name with the question appended. selAsk
            // carries the highlighted choice into draw_yes_no_dlg.
            this.draw_yes_no_dlg(district_name[(int)talveliaCanvas.have_item_list[(int)talveliaCanvas.itemIdx]] + "へ移動しますか？", (int)talveliaCanvas.selAsk);
        }
        else
        {
            // The soft-key mode is cleared on every frame without a dialog, which undoes the
            // sftKeyChg = 3 set when the dialog opened.
            talveliaCanvas.sftKeyChg = 0;
        }
    }

    private void set_map_pos(int worp_num) {
    }

    private void encounter_init() {
        int i, j, k, enc_rnd;
        int encScl = 0;
        int enc_hosei;
        // Per-area {base, minimum} encounter step values, indexed by scr_hensu[260] when it is not
        // 0. Row 16 has smaller values (12, 8) than every other row (30, 15), so encounters come
        // sooner there.
        byte[][] array = new byte[][]
        {
            new byte[]
            {
                30,
                15
            },
            new byte[]
            {
                30,
                15
            },
            new byte[]
            {
                30,
                15
            },
            new byte[]
            {
                30,
                15
            },
            new byte[]
            {
                30,
                15
            },
            new byte[]
            {
                30,
                15
            },
            new byte[]
            {
                30,
                15
            },
            new byte[]
            {
                30,
                15
            },
            new byte[]
            {
                30,
                15
            },
            new byte[]
            {
                30,
                15
            },
            new byte[]
            {
                30,
                15
            },
            new byte[]
            {
                30,
                15
            },
            new byte[]
            {
                30,
                15
            },
            new byte[]
            {
                30,
                15
            },
            new byte[]
            {
                30,
                15
            },
            new byte[]
            {
                30,
                15
            },
            new byte[]
            {
                12,
                8
            },
            new byte[]
            {
                30,
                15
            },
                new byte[]
            {
                30,
                15
            }
        };
        enc_hosei = 0;
        // The correction percentage is applied only when encounter_chk has set enco_chk_flg. The
        // flag is cleared here, so each set applies to one roll.
        if ((int)talveliaCanvas.enco_chk_flg == 1)
        {
            enc_hosei = this.enco_hosei_get();
            talveliaCanvas.enco_chk_flg = 0;
        }
        // Area 0 uses fixed values: base 35, minimum 19, random spread 25. Other areas take base
        // and minimum from the table and use a spread of 19. In both cases enc_hosei raises the
        // values by a percentage: with 20, base 35 becomes 42 and minimum 19 becomes 22, because
        // 19*20/100 truncates to 3.
        if ((int)talveliaCanvas.scr_hensu[260] == 0)
        {
            i = 35 + 35 * enc_hosei / 100;
            j = 19 + 19 * enc_hosei / 100;
            k = 25;
            if (Java.IApplication.DebugMode())
            {
                Java.Log.debug("陸 enc=" + encScl);
            }
            if (encScl != 9999)
            {
                if (encScl > 0)
                {
                    // A positive encScl lowers all three values by that percentage and a negative
                    // one raises them. For example, 20 turns 35 into 28. The k == 0 guard keeps
                    // the modulo below from dividing by zero.
                    i = i * (100 - encScl) / 100;
                    j = j * (100 - encScl) / 100;
                    k = k * (100 - encScl) / 100;
                }
                else if (encScl < 0)
                {
                    encScl *= -1;
                    i = i * (100 + encScl) / 100;
                    j = j * (100 + encScl) / 100;
                    k = k * (100 + encScl) / 100;
                }
                if (k == 0)
                {
                    k = 1;
                }
            }
            if (Java.IApplication.DebugMode())
            {
                Java.Log.debug(string.Concat(new object[]
                {
                    "i=" + i,
                    " j=",
                    j,
                    " k=",
                    k
                }));
            }
            // The total step counter becomes base plus a random value from 0 to k-1. With base 35
            // and k 25 that is 35 to 59.
            talveliaCanvas.scr_hensu[586] = (short)(i + (int)talveliaCanvas.srnd() % k);
            // The encounter step is drawn between the minimum j and one less than the counter just
            // rolled. With a counter of 40 and j 19 that is 19 to 39. The cap at 125 keeps the
            // value inside the sbyte range of scr_flg.
            enc_rnd = (int)((long)talveliaCanvas.srnd() % (long)(talveliaCanvas.scr_hensu[586] - j)) + j;
            if (enc_rnd > 125)
            {
                enc_rnd = 125;
            }
            talveliaCanvas.scr_flg[870] = (sbyte)enc_rnd;
        }
        else
        {
            i = (int)array[(int)talveliaCanvas.scr_hensu[260]][0] + (int)array[(int)talveliaCanvas.scr_hensu[260]][0] * enc_hosei / 100;
            j = (int)array[(int)talveliaCanvas.scr_hensu[260]][1] + (int)array[(int)talveliaCanvas.scr_hensu[260]][1] * enc_hosei / 100;
            k = 19;
            if (Java.IApplication.DebugMode())
            {
                Java.Log.debug("陸 enc=" + encScl);
            }
            if (encScl != 9999)
            {
                if (encScl > 0)
                {
                    i = i * (100 - encScl) / 100;
                    j = j * (100 - encScl) / 100;
                    k = k * (100 - encScl) / 100;
                }
                else if (encScl < 0)
                {
                    encScl *= -1;
                    i = i * (100 + encScl) / 100;
                    j = j * (100 + encScl) / 100;
                    k = k * (100 + encScl) / 100;
                }
                if (k == 0)
                {
                    k = 1;
                }
            }
            if (Java.IApplication.DebugMode())
            {
                Java.Log.debug(string.Concat(new object[]
                {
                    "i=" + i,
                    " j=",
                    j,
                    " k=",
                    k
                }));
            }
            talveliaCanvas.scr_hensu[586] = (short)(i + (int)talveliaCanvas.srnd() % k);
            enc_rnd = (int)((long)talveliaCanvas.srnd() % (long)(talveliaCanvas.scr_hensu[586] - j)) + j;
            if (enc_rnd > 125)
            {
                enc_rnd = 125;
            }
            talveliaCanvas.scr_flg[870] = (sbyte)enc_rnd;
        }
        // scr_hensu[580] is the grace countdown checked in encounter_chk. Clearing it here lets
        // the new countdown start on the next step.
        talveliaCanvas.scr_hensu[580] = 0;
    }

    private void encounter_chk() {
        int k;
        int enc_flg = 0;
        int enc_wep = 0;
        int btl_ini = 0;
        int enc_yakan = 0;
        int enc_kyouka = 0;
        k = 0;
        // Counter 595 goes up by one on each call made while no message is waiting and the
        // character is not moving.
        if ((int)talveliaCanvas.scr_msg_wait == 0 && talveliaCanvas.chr_mov_flg == 0)
        {
            this.Update_Counter(595, 1);
        }
        // Encounters are switched off in area 5, 6 or 7 while that area's flag (98, 99 or 100) is
        // 1.
        if ((int)talveliaCanvas.scr_hensu[260] == 5 && (int)talveliaCanvas.scr_flg[98] == 1 || ((int)talveliaCanvas.scr_hensu[260] == 6 && (int)talveliaCanvas.scr_flg[99] == 1 || (int)talveliaCanvas.scr_hensu[260] == 7 && (int)talveliaCanvas.scr_flg[100] == 1))
        {
            enc_flg = 1;
        }
        // enc_kyouka always leaves this test as 0. Below it is reused to hold the enemy area
        // index.
        if (enc_kyouka == 9999)
        {
            enc_kyouka = 1;
        }
        else
        {
            enc_kyouka = 0;
        }
        // All encounter work needs: encounters not switched off, no message waiting, the character
        // idle, map_emy_flg set, scr_flg[37] below 1, and enc_kyouka at 0.
        if (enc_flg == 0 && (int)talveliaCanvas.scr_msg_wait == 0 && talveliaCanvas.chr_mov_flg == 0 && (int)talveliaCanvas.map_emy_flg != 0 && (int)talveliaCanvas.scr_flg[37] < 1 && enc_kyouka == 0)
        {
            // Makes the next encounter_init apply the enco_hosei_get correction.
            talveliaCanvas.enco_chk_flg = 1;
            // When chr_idx_search finds a character at the player's position (a result of 0 or
            // more), enc_yakan is 1 and this step does no countdown.
            k = talveliaCanvas.chr_idx_search(0, (short)talveliaCanvas.gchr_x[0], (short)talveliaCanvas.gchr_y[0], 4);
            if (k >= 0)
            {
                enc_yakan = 1;
            }
            if (enc_yakan == 0)
            {
                k = (int)talveliaCanvas.gchr_x[0] / (int)talveliaCanvas.map_cel_size;
                int y = (int)talveliaCanvas.gchr_y[0] / (int)talveliaCanvas.map_cel_size;
                // The player's cell is found by dividing the pixel position by map_cel_size. A
                // negative enemy-area value in that cell also blocks the countdown, except in area
                // 0.
                if ((int)talveliaCanvas.map_emy_data[k][y] < 0 && (int)talveliaCanvas.scr_hensu[260] != 0)
                {
                    enc_yakan = 2;
                }
                // If anyone has accessory 144 equipped, all three counters are set to 0 on every
                // step.
                if (this.all_ace_soubi_chk(144) != 0)
                {
                    talveliaCanvas.scr_hensu[580] = 0;
                    talveliaCanvas.scr_flg[870] = 0;
                    talveliaCanvas.scr_hensu[586] = 0;
                }
                if (enc_yakan == 0)
                {
                    // While the grace counter scr_hensu[580] is above 0, it goes down instead of
                    // the encounter counters.
                    if ((int)talveliaCanvas.scr_hensu[580] > 0)
                    {
                        talveliaCanvas.scr_hensu[580] -= 1;
                    }
                    else if ((int)talveliaCanvas.debBtlFlg == 0 && (int)talveliaCanvas.scr_flg[88] == 0)
                    {
                        k = 0;
                        y = 0;
                        // The encounter fires on the step where scr_flg[870] already reads 0, and
                        // that step then takes it to -1. For example, 3 goes to 2, 1 and 0 on
                        // three steps, and the fourth step fires. Once at -1 it stays there until
                        // scr_hensu[586] reaches 0 and encounter_init rolls new values.
                        if ((int)talveliaCanvas.scr_flg[870] == 0)
                        {
                            y = 1;
                        }
                        if ((int)talveliaCanvas.scr_flg[870] >= 0)
                        {
                            talveliaCanvas.scr_flg[870] -= 1;
                        }
                        talveliaCanvas.scr_hensu[586] -= 1;
                        if ((int)talveliaCanvas.scr_hensu[586] <= 0)
                        {
                            this.encounter_init();
                        }
                        if (y != 0)
                        {
                            k = (int)talveliaCanvas.gchr_x[0] / (int)talveliaCanvas.map_cel_size;
                            y = (int)talveliaCanvas.gchr_y[0] / (int)talveliaCanvas.map_cel_size;
                            // scr_hensu[484] holds the chosen monster group, with -1 meaning none.
                            // A non-zero scr_hensu[605] skips this single encounter and clears
                            // itself.
                            talveliaCanvas.scr_hensu[484] = -1;
                            if ((int)talveliaCanvas.map_emy_data[k][y] >= 0)
                            {
                                if ((int)talveliaCanvas.scr_hensu[605] == 0)
                                {
                                    if (Java.IApplication.DebugMode())
                                    {
                                        Java.Log.debug("敵分布エリア=" + ((int)talveliaCanvas.map_emy_data[k][y] + 1));
                                    }
                                    enc_kyouka = (int)talveliaCanvas.map_emy_data[k][y];
                                    // Picks a random entry from the monster group row for the
                                    // cell's enemy area.
                                    btl_ini = (int)((long)talveliaCanvas.srnd() % (long)talveliaCanvas.map_monster_group_tbl[enc_kyouka].Length);
                                    talveliaCanvas.scr_hensu[484] = (short)talveliaCanvas.map_monster_group_tbl[enc_kyouka][btl_ini];
                                }
                                else
                                {
                                    talveliaCanvas.scr_hensu[605] = 0;
                                }
                            }
                            // A non-zero scr_hensu[593], or accessory 359 on anyone, cancels the
                            // encounter even after a group was picked.
                            if ((int)talveliaCanvas.scr_hensu[593] != 0 || this.all_ace_soubi_chk(359) != 0)
                            {
                                talveliaCanvas.scr_hensu[484] = -1;
                            }
                            // Starts the encounter: effect 5, map_effect_mode 1, sound 12, and
                            // both soft-key modes cleared. enc_wep records the encounter so the
                            // timers below can react to it.
                            if ((int)talveliaCanvas.scr_hensu[484] >= 0)
                            {
                                this.efe_set(5, 6, 0, 0, 0);
                                talveliaCanvas.map_effect_mode = 1;
                                this.snd_req_sub(12, 1);
                                enc_wep = 1;
                                talveliaCanvas.sftKeyChg = 0;
                                talveliaCanvas.sftKeyChg2 = 0;
                            }
                        }
                    }
                }
            }
        }
        // Timer scr_hensu[593] goes down only on steps with no encounter, and reaching 0 sets
        // scr_hensu[3] to 43 and scr_hensu[0] to 1.
        if ((int)talveliaCanvas.scr_msg_wait == 0 && talveliaCanvas.chr_mov_flg == 0)
        {
            if ((int)talveliaCanvas.scr_hensu[593] > 0 && enc_wep == 0)
            {
                talveliaCanvas.scr_hensu[593] -= 1;
                if ((int)talveliaCanvas.scr_hensu[593] == 0)
                {
                    talveliaCanvas.scr_hensu[3] = 43;
                    talveliaCanvas.scr_hensu[0] = 1;
                }
            }
            // When timer scr_hensu[594] reaches 0, it sets scr_hensu[3] to 42 only if k is 0 and
            // no encounter started. Otherwise it is set back to 1 and tried again next step. At
            // this point k still holds its last value from above, which is 0 whenever the
            // encounter block did not run.
            if ((int)talveliaCanvas.scr_hensu[594] > 0)
            {
                talveliaCanvas.scr_hensu[594] -= 1;
                if ((int)talveliaCanvas.scr_hensu[594] == 0)
                {
                    if (k == 0 && enc_wep == 0)
                    {
                        talveliaCanvas.scr_hensu[3] = 42;
                        talveliaCanvas.scr_hensu[0] = 1;
                    }
                    else
                    {
                        talveliaCanvas.scr_hensu[594] = 1;
                    }
                }
            }
            k = 0;
            // Goes through the four party slots. For each slot whose member index scr_hensu[262+k]
            // is non-negative and whose fly_down_chk is non-zero, that member's counter at
            // 632+index goes down. At 0, bit 16384 is cleared in status word 441+index, since
            // -16385 is every bit except 16384.
            while (k < 4)
            {
                if ((int)talveliaCanvas.scr_hensu[262 + k] >= 0 && this.fly_down_chk(k) != 0 && (int)talveliaCanvas.scr_hensu[632 + (int)talveliaCanvas.scr_hensu[262 + k]] != 0)
                {
                    talveliaCanvas.scr_hensu[632 + (int)talveliaCanvas.scr_hensu[262 + k]] -= 1;
                    if ((int)talveliaCanvas.scr_hensu[632 + (int)talveliaCanvas.scr_hensu[262 + k]] <= 0)
                    {
                        talveliaCanvas.scr_hensu[632 + (int)talveliaCanvas.scr_hensu[262 + k]] = 0;
                        talveliaCanvas.scr_hensu[441 + (int)talveliaCanvas.scr_hensu[262 + k]] &= -16385;
                    }
                }
                k++;
            }
        }
    }

    private void map_name_chk(int idx) {
        // A new index starts the banner unless map_name_cancel is set. Asking again for the same
        // index, or asking while cancel is set, hides the banner and clears cancel, so cancel
        // blocks just one change.
        if (talveliaCanvas.map_name_idx != idx && (int)talveliaCanvas.map_name_cancel == 0)
        {
            talveliaCanvas.map_name_idx = idx;
            if (idx > 0)
            {
                // Index 0 or below shows nothing. A positive index starts phase 1 with the banner
                // 30 pixels wide, a count of 24 and brightness 0.
                talveliaCanvas.map_name_pos_x = talveliaCanvas.SCREEN_WIDTH;
                talveliaCanvas.map_name_pos_x2 = 0;
                talveliaCanvas.map_disp_col = 0;
                talveliaCanvas.map_disp_col_time = 0;
                talveliaCanvas.map_name_x = 30;
                talveliaCanvas.map_name_y = 300;
                talveliaCanvas.map_name_pha = 1;
                talveliaCanvas.map_name_cnt = 24;
            }
            else
            {
                talveliaCanvas.map_name_pha = 0;
            }
        }
        else
        {
            talveliaCanvas.map_name_pha = 0;
            talveliaCanvas.map_name_idx = idx;
            talveliaCanvas.map_name_cancel = 0;
        }
    }

    private void map_name_ctrl() {
        // The banner advances only while a phase is active and eveChrCnt is above 0. While
        // scr_flg[73] is above 0, the frame is used only to count it down: nothing moves and
        // nothing is drawn.
        if ((int)talveliaCanvas.map_name_pha != 0 && (int)talveliaCanvas.eveChrCnt > 0)
        {
            if ((int)talveliaCanvas.scr_flg[73] > 0)
            {
                talveliaCanvas.scr_flg[73] -= 1;
                return;
            }
            int red, green, blue;
            if ((int)talveliaCanvas.map_name_pha == 1)
            {
                // Phase 1 runs while the count is 24 down to 17, which is 8 frames. Each frame the
                // width grows by 30 (from 30 to 270) and the grey level 36*time rises from 0 to
                // 252. At 16 the width jumps to map_name_pos_x (SCREEN_WIDTH) and the colour
                // becomes 16777215.
                if ((int)talveliaCanvas.map_name_cnt < 17)
                {
                    talveliaCanvas.map_name_x = talveliaCanvas.map_name_pos_x;
                    talveliaCanvas.map_name_pha = 2;
                    talveliaCanvas.map_disp_col = 16777215;
                    talveliaCanvas.map_disp_col_time = 7;
                }
                else
                {
                    talveliaCanvas.map_name_x += 30;
                    talveliaCanvas.map_name_cnt -= 1;
                    int colVal = 36 * (int)talveliaCanvas.map_disp_col_time;
                    red = green = blue = colVal;
                    talveliaCanvas.map_disp_col = (red << 16 | green << 8) | blue;
                    talveliaCanvas.map_disp_col_time += 1;
                }
            }
            else if ((int)talveliaCanvas.map_name_pha == 2)
            {
                // Phase 2 holds the banner while the count goes from 16 down to 7, then phase 3
                // starts when it reaches 6.
                if ((int)talveliaCanvas.map_name_cnt < 7)
                {
                    talveliaCanvas.map_name_pha = 3;
                }
                else
                {
                    talveliaCanvas.map_name_cnt -= 1;
                }
            }
            else if ((int)talveliaCanvas.map_name_pha == 3)
            {
                // Phase 3 shrinks the width by 30 and lowers the grey level from time 7 down to 1
                // while the count goes from 6 to 0. At -1 the banner stops and the colour is set
                // to 0.
                if ((int)talveliaCanvas.map_name_cnt < 0)
                {
                    talveliaCanvas.map_name_pha = 0;
                    talveliaCanvas.map_disp_col = 0;
                }
                else
                {
                    talveliaCanvas.map_name_x -= 30;
                    talveliaCanvas.map_name_cnt -= 1;
                    int colVal = 36 * (int)talveliaCanvas.map_disp_col_time;
                    red = green = blue = colVal;
                    talveliaCanvas.map_disp_col = (red << 16 | green << 8) | blue;
                    talveliaCanvas.map_disp_col_time -= 1;
                }
            }
            // Redraws on each active frame and sets map_rewrite_flg so the map gets redrawn.
            if ((int)talveliaCanvas.map_name_pha != 0)
            {
                this.map_name_draw((int)talveliaCanvas.map_name_idx, (int)talveliaCanvas.map_name_x, 0, (int)talveliaCanvas.map_name_y);
                talveliaCanvas.map_rewrite_flg = 1;
            }
        }
    }

    private void map_name_draw(int idx, int x, int x2, int y) {
        talveliaCanvas.reset_clip();
        // Two half-width fills, one on each side of the screen centre, make a bar x wide and 50
        // high. Four-pixel gradients at y and y+48 go from 5148041 at the outer ends to 16777215
        // at the centre.
        talveliaCanvas.fillRectHalf((int)talveliaCanvas.SCREEN_WIDTH / 2 - x / 2, y, 0, x / 2, 50, 4952);
        talveliaCanvas.fillRectHalf((int)talveliaCanvas.SCREEN_WIDTH / 2, y, 0, x / 2, 50, 4952);
        talveliaCanvas.gradationV((int)talveliaCanvas.SCREEN_WIDTH / 2 - x / 2, y, x / 2, 4, 5148041, 16777215);
        talveliaCanvas.gradationV((int)talveliaCanvas.SCREEN_WIDTH / 2, y, x / 2, 4, 16777215, 5148041);
        talveliaCanvas.gradationV((int)talveliaCanvas.SCREEN_WIDTH / 2 - x / 2, y + 48, x / 2, 4, 5148041, 16777215);
        talveliaCanvas.gradationV((int)talveliaCanvas.SCREEN_WIDTH / 2, y + 48, x / 2, 4, 16777215, 5148041);
        // Text is skipped when the count is 0 or below. It is drawn at y 306, whatever the y
        // argument.
        if ((int)talveliaCanvas.map_name_cnt >= 1)
        {
            talveliaCanvas.setColor(talveliaCanvas.map_disp_col);
            talveliaCanvas.setHutiColor(0);
            // Before full brightness, each character sits at centre + (i*12 - (len-1)*6) * time /
            // 7. For 4 characters at time 7 that gives offsets -18, -6, 6 and 18; at time 0 all
            // four sit at the centre. Characters are drawn in pairs from both ends, and an odd
            // middle one goes at the centre.
            if ((int)talveliaCanvas.map_disp_col_time < 7)
            {
                int i;
                int len = this.map_str[idx].Length;
                for (i = 0; i < len >> 1; i++)
                {
                    talveliaCanvas.drawString_sub(string.Empty + this.map_str[idx][i], (int)talveliaCanvas.SCREEN_WIDTH / 2 + (i * 12 - (len - 1) * 6) * (int)talveliaCanvas.map_disp_col_time / 7, 306, 5);
                    talveliaCanvas.drawString_sub(string.Empty + this.map_str[idx][len - i - 1], (int)talveliaCanvas.SCREEN_WIDTH / 2 + ((len - i - 1) * 12 - (len - 1) * 6) * (int)talveliaCanvas.map_disp_col_time / 7, 306, 5);
                }
                if ((len & 1) != 0)
                {
                    talveliaCanvas.drawString_sub(string.Empty + this.map_str[idx][len >> 1], (int)talveliaCanvas.SCREEN_WIDTH / 2, 306, 5);
                }
            }
            else
            {
                talveliaCanvas.drawString_sub(this.map_str[idx], (int)talveliaCanvas.SCREEN_WIDTH / 2, 306, 5);
            }
        }
    }

    private void map_chr_img_free() {
        // Releases the image slots that map_chr_img_set fills (0, 14 and 16 to 18), then asks for
        // a garbage collection.
        this.image_delete(0);
        this.image_delete(14);
        this.image_delete(16);
        this.image_delete(17);
        this.image_delete(18);
        System.GC.Collect();
    }

    private void map_chr_img_set(int map_num) {
        int i, k, m;
        this.image_ptn_set2("set", 0, null, -1, 160, 255);
        this.image_ptn_set2("set", 14, null, -1, 173, 255);
        // 9999 marks a free placement entry (6 of them) or a free image slot (3 of them).
        for (i = 0; i < 6; i++)
        {
            talveliaCanvas.map_mon_put_dat[i][0] = 9999;
        }
        for (i = 0; i < 3; i++)
        {
            talveliaCanvas.map_mon_use_img[i] = 9999;
        }
        // Each map's row is read in triples {image number, placement value, table number}, up to 6
        // triples, and stops at the first image number of -1.
        for (i = 0; i / 3 < 6 && (int)this.map_mon_png_tbl[map_num][i] != -1; i += 3)
        {
            int table_num;
            int set_idx = 240 + (int)this.map_mon_png_tbl[map_num][i];
            table_num = (int)this.map_mon_png_tbl[map_num][i + 2];
            // Key for the image slot: the image number OR (table+1)<<8, where table 255 becomes 0.
            // Two triples with the same image and table share one slot: for example (3, p, 255)
            // and (3, q, 255) both give key 3 and both use slot 16.
            if (table_num == 255)
            {
                k = 0;
            }
            else
            {
                k = table_num + 1;
            }
            for (m = 0; m < 3; m++)
            {
                if ((int)talveliaCanvas.map_mon_use_img[m] == 9999 || (int)talveliaCanvas.map_mon_use_img[m] == ((int)this.map_mon_png_tbl[map_num][i] | k << 8))
                {
                    break;
                }
            }
            if (m < 3)
            {
                // The table number becomes the pattern to load. Images below 15 use image +
                // table*15, so image 2 with table 1 gives 17. Images 15 to 29 look it up in
                // bos_dat_tbl, where -1 becomes 255. Images 30 and up use 255.
                if (table_num != 255)
                {
                    if ((int)this.map_mon_png_tbl[map_num][i] < 15)
                    {
                        table_num = 0 + (set_idx - 240) + table_num * 15;
                    }
                    else if ((int)this.map_mon_png_tbl[map_num][i] < 30)
                    {
                        table_num = (int)this.bos_dat_tbl[(int)this.map_mon_png_tbl[map_num][i] - 15][table_num];
                        if (table_num == -1)
                        {
                            table_num = 255;
                        }
                    }
                    else
                    {
                        table_num = 255;
                    }
                }
                // Only a free slot is loaded. A slot reused through a matching key keeps the image
                // already loaded. Both cases then record the slot, the placement value, and a
                // pattern entry of {0, 0, the two get_image_size values, 0, 0}.
                if ((int)talveliaCanvas.map_mon_use_img[m] == 9999)
                {
                    this.image_ptn_set2("set", 16 + m, null, -1, set_idx, table_num);
                    talveliaCanvas.map_mon_use_img[m] = (short)((int)this.map_mon_png_tbl[map_num][i] | k << 8);
                }
                talveliaCanvas.map_mon_put_dat[i / 3][0] = (short)(16 + m);
                talveliaCanvas.map_mon_put_dat[i / 3][1] = this.map_mon_png_tbl[map_num][i + 1];
                talveliaCanvas.map_mon_pat_tbl[m][0] = 0;
                talveliaCanvas.map_mon_pat_tbl[m][1] = 0;
                talveliaCanvas.map_mon_pat_tbl[m][2] = (short)this.get_image_size(16 + m, 0);
                talveliaCanvas.map_mon_pat_tbl[m][3] = (short)this.get_image_size(16 + m, 1);
                talveliaCanvas.map_mon_pat_tbl[m][4] = 0;
                talveliaCanvas.map_mon_pat_tbl[m][5] = 0;
            }
            else
            {
                // A fourth distinct key finds no slot. It is logged in debug mode and ends the
                // loop, so the triples after it are not placed.
                if (Java.IApplication.DebugMode())
                {
                    Java.Log.debug("モンスター配置の設定画像が枚数限界を超えました");
                }
                break;
            }
        }
    }

    private void have_item_list_init() {
        // Rebuilds the owned list from scratch. Items 0 to 189 are included when their count
        // scr_flg[560+i] is non-zero and item_dat_tbl[i][0] has any of the bits in 176. Items from
        // 190 up use scr_flg[500+i-190], so item 200 reads scr_flg[510].
        talveliaCanvas.scr_hensu[752] = 0;
        int i, j = 0;
        for (i = 0; i < 190; i++)
        {
            if ((int)talveliaCanvas.scr_flg[560 + i] != 0 && ((int)this.item_dat_tbl[i][0] & 176) != 0)
            {
                talveliaCanvas.scr_hensu[753 + j] = (short)i;
                talveliaCanvas.scr_hensu[752] += 1;
                j++;
            }
        }
        for (i = 0; i < this.item_nam_tbl.Length - 190; i++)
        {
            if ((int)talveliaCanvas.scr_flg[500 + i] != 0)
            {
                talveliaCanvas.scr_hensu[753 + j] = (short)(i + 190);
                talveliaCanvas.scr_hensu[752] += 1;
                j++;
            }
        }
    }

    private int have_item_list_chk(int item_no) {
        int i;
        int ck_flg = 0;
        // Linear search of the owned list. Returns 1 if the number is present and 0 otherwise.
        for (i = 0; i < (int)talveliaCanvas.scr_hensu[752]; i++)
        {
            if ((int)talveliaCanvas.scr_hensu[753 + i] == item_no)
            {
                ck_flg = 1;
                break;
            }
        }
        return ck_flg;
    }

    private void have_item_list_add(int item_no) {
        // Adds the item at the end while the list holds fewer than 360 entries. Beyond that the
        // item is dropped without notice. Duplicates are not checked.
        if ((int)talveliaCanvas.scr_hensu[752] < 360)
        {
            int idx = (int)talveliaCanvas.scr_hensu[752];
            talveliaCanvas.scr_hensu[753 + idx] = (short)item_no;
            talveliaCanvas.scr_hensu[752] += 1;
        }
    }

    private void have_item_list_reset() {
        int i, j, cnt;
        short[] temp_tbl = new short[220];
        j = 0;
        // Keeps only the entries whose count is above 0, in their original order, and sets the
        // count to the number kept. Numbers below 50 read scr_flg[560+n]. All others read
        // scr_flg[500+n-190].
        for (i = 0; i < (int)talveliaCanvas.scr_hensu[752]; i++)
        {
            if ((int)talveliaCanvas.scr_hensu[753 + i] < 50)
            {
                cnt = (int)talveliaCanvas.scr_flg[560 + (int)talveliaCanvas.scr_hensu[753 + i]];
            }
            else
            {
                cnt = (int)talveliaCanvas.scr_flg[500 + ((int)talveliaCanvas.scr_hensu[753 + i] - 190)];
            }
            if (cnt > 0)
            {
                temp_tbl[j] = talveliaCanvas.scr_hensu[753 + i];
                j++;
            }
        }
        for (i = 0; i < j; i++)
        {
            talveliaCanvas.scr_hensu[753 + i] = temp_tbl[i];
        }
        talveliaCanvas.scr_hensu[752] = (short)j;
        temp_tbl = null;
    }

    private void have_item_list_chg(int idx, int chg_src, int chg_dst) {
        // Swaps the two scr_hensu entries at idx plus the positions stored in have_item_list_idx,
        // then swaps the matching have_item_list entries so the list on screen matches. This needs
        // have_item_list_idx to have been filled, which item_list_make does for group 0.
        int temp = (int)talveliaCanvas.scr_hensu[idx + (int)talveliaCanvas.have_item_list_idx[chg_src]];
        talveliaCanvas.scr_hensu[idx + (int)talveliaCanvas.have_item_list_idx[chg_src]] = talveliaCanvas.scr_hensu[idx + (int)talveliaCanvas.have_item_list_idx[chg_dst]];
        talveliaCanvas.scr_hensu[idx + (int)talveliaCanvas.have_item_list_idx[chg_dst]] = (short)temp;
        temp = (int)talveliaCanvas.have_item_list[chg_src];
        talveliaCanvas.have_item_list[chg_src] = talveliaCanvas.have_item_list[chg_dst];
        talveliaCanvas.have_item_list[chg_dst] = (short)temp;
    }

    private void have_skill_list_init(int chr) {
        int i, j, ssIdx;
        int[] skl_idx_tbl;
        // Each character chr owns 20 skills starting at chr*20. Owned skills are those whose bit
        // ssIdx+1 is set in the 15-word field at scr_hensu[361+chr*15]. For example, chr 1 reads
        // bits 21 to 40 of the field at 376 and lists skills 20 to 39. The count goes in 973+chr
        // and the list starts at 977+chr*100.
        talveliaCanvas.scr_hensu[973 + chr] = 0;
        j = 0;
        skl_idx_tbl = new int[]
        {
            0,
            20,
            40,
            60,
            80
        };
        for (i = 0; i < skl_idx_tbl[chr + 1] - skl_idx_tbl[chr]; i++)
        {
            ssIdx = skl_idx_tbl[chr] + i;
            if ((int)talveliaCanvas.sint_bit_get(talveliaCanvas.scr_hensu, 361 + chr * 15, 15, ssIdx + 1) != 0)
            {
                talveliaCanvas.scr_hensu[977 + j + chr * 100] = (short)ssIdx;
                talveliaCanvas.scr_hensu[973 + chr] += 1;
                j++;
            }
        }
    }

    private void have_skill_list_add(int chr, int skill_no) {
        // Adds at the end of that character's skill list with no duplicate or size check.
        talveliaCanvas.scr_hensu[977 + (int)talveliaCanvas.scr_hensu[973 + chr] + chr * 100] = (short)skill_no;
        talveliaCanvas.scr_hensu[973 + chr] += 1;
    }

    private void item_list_make(int item_grp) {
        talveliaCanvas.have_item_list_max = 0;
        int i;
        // Group 0 takes owned entries numbered 0 to 49 and records their positions in the owned
        // list in have_item_list_idx, which have_item_list_chg needs.
        if (item_grp == 0)
        {
            i = 0;
            while (i < (int)talveliaCanvas.scr_hensu[752])
            {
                if (talveliaCanvas.scr_hensu[753 + i] >= 0 && talveliaCanvas.scr_hensu[753 + i] < 50)
                {
                    talveliaCanvas.have_item_list_idx[(int)talveliaCanvas.have_item_list_max] = (short)i;
                    talveliaCanvas.have_item_list[(int)talveliaCanvas.have_item_list_max] = talveliaCanvas.scr_hensu[753 + i];
                    talveliaCanvas.have_item_list_max += 1;
                }
                i++;
            }
        }
        else if (item_grp == 4)
        {
            i = 0;
            while (i < (int)talveliaCanvas.scr_hensu[752])
            {
                // Group 4 takes owned entries from item_base_tbl[4] up to the number of item
                // names.
                if ((int)talveliaCanvas.scr_hensu[753 + i] >= (int)this.item_base_tbl[4] && (int)talveliaCanvas.scr_hensu[753 + i] < this.item_nam_tbl.Length)
                {
                    talveliaCanvas.have_item_list[(int)talveliaCanvas.have_item_list_max] = talveliaCanvas.scr_hensu[753 + i];
                    talveliaCanvas.have_item_list_max += 1;
                }
                i++;
            }
        }
        else if (item_grp == 1)
        {
            // Group 1 lists items 50 to 189 whose counts are above 0, taken from scr_flg rather
            // than the owned list.
            for (i = 50; i < 190; i++)
            {
                if ((int)talveliaCanvas.scr_flg[560 + i] > 0)
                {
                    talveliaCanvas.have_item_list[(int)talveliaCanvas.have_item_list_max] = (short)i;
                    talveliaCanvas.have_item_list_max += 1;
                }
            }
        }
        else if (item_grp == 5)
        {
            i = 0;
            while (i < (int)talveliaCanvas.scr_hensu[752])
            {
                talveliaCanvas.have_item_list[(int)talveliaCanvas.have_item_list_max] = talveliaCanvas.scr_hensu[753 + i];
                talveliaCanvas.have_item_list_max += 1;
                i++;
            }
        }
        else if (item_grp == -1)
        {
            // Group -1 is the whole owned list followed by the counted items 50 to 189. Group 5 is
            // just the whole owned list.
            i = 0;
            while (i < (int)talveliaCanvas.scr_hensu[752])
            {
                talveliaCanvas.have_item_list[(int)talveliaCanvas.have_item_list_max] = talveliaCanvas.scr_hensu[753 + i];
                talveliaCanvas.have_item_list_max += 1;
                i++;
            }
            for (i = 50; i < 190; i++)
            {
                if ((int)talveliaCanvas.scr_flg[560 + i] > 0)
                {
                    talveliaCanvas.have_item_list[(int)talveliaCanvas.have_item_list_max] = (short)i;
                    talveliaCanvas.have_item_list_max += 1;
                }
            }
        }
        else
        {
            // Any other group lists the items from item_base_tbl[grp] up to item_base_tbl[grp+1]
            // whose count is non-zero.
            int base_num = (int)this.item_base_tbl[item_grp];
            int max_num = (int)this.item_base_tbl[item_grp + 1];
            for (i = base_num; i < max_num; i++)
            {
                if ((int)talveliaCanvas.scr_flg[560 + i] != 0)
                {
                    talveliaCanvas.have_item_list[(int)talveliaCanvas.have_item_list_max] = (short)i;
                    talveliaCanvas.have_item_list_max += 1;
                }
            }
        }
    }

    private void btl_status_set(int idx, int status_idx, int rnd) {
        // rnd is the percentage chance to apply the status, and 200 skips every adjustment.
        // Accessory 359 halves the chance. Statuses 9, 10, 13 and 172 with that accessory, and
        // armour 359, accessory 359 or accessory 152, set it to 0.
        if (rnd != 200)
        {
            if (this.ace_soubi_chk(idx, 359) != 0 || status_idx == 9 && this.ace_soubi_chk(idx, 359) != 0 || (status_idx == 10 && this.ace_soubi_chk(idx, 359) != 0 || (status_idx == 13 && this.ace_soubi_chk(idx, 359) != 0 || status_idx == 172 && this.ace_soubi_chk(idx, 359) != 0)))
            {
                rnd >>= 1;
            }
            if (status_idx == 9 && this.ace_soubi_chk(idx, 359) != 0 || (status_idx == 10 && this.ace_soubi_chk(idx, 359) != 0 || (status_idx == 13 && this.ace_soubi_chk(idx, 359) != 0 || status_idx == 172 && this.ace_soubi_chk(idx, 359) != 0)))
            {
                rnd = 0;
            }
            if (this.chr_amr_chk(idx, 359) != 0 || this.ace_soubi_chk(idx, 359) != 0 || this.ace_soubi_chk(idx, 152) != 0)
            {
                rnd = 0;
            }
        }
        // Outside escape, a target at btl_ply_max or above has its chance set to 5, or to 0 for
        // status 172. This replaces any reduction made above.
        if (!talveliaCanvas.btl_esc_flg && idx >= (int)talveliaCanvas.btl_ply_max && rnd != 200)
        {
            rnd = 5;
            if (status_idx == 172)
            {
                rnd = 0;
            }
        }
        // Status 10 gets half again when the character first in btl_act_que_tbl has weapon 359, so
        // 40 becomes 60.
        if (status_idx == 10 && this.chr_wep_chk((int)this.btl_act_que_tbl[0], 359) != 0)
        {
            rnd += rnd >> 1;
        }
        // A roll of srnd modulo 100 below rnd succeeds. Status 172 then only sets attack_hit_flg.
        // Every other status also sets its flag bit on the target.
        if ((int)talveliaCanvas.srnd() % 100 < rnd)
        {
            if (status_idx != 172)
            {
                this.btl_stat_flg_set(idx, 1 << status_idx, 0);
            }
            talveliaCanvas.attack_hit_flg = true;
        }
    }
}

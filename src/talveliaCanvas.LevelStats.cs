/*
 * Derives each character's six stats from a per-level table, adds flat and equipment-percentage
 * bonuses, and caps the results, by reading and writing slots of the shared scr_hensu array at
 * fixed offsets plus the character index. lv_base_data_get scales a table row by per-character
 * factors. lvup_dat_set writes those bases, runs each stat through stat_add_set, sets the bounded
 * values at 287 and 295 to their full totals, and updates the next-level figure. stat_add_set
 * changes or resets one stat's flat bonus or base and can call all_stat_add, which recomputes
 * every equipment bonus from the equipped items. get_stat reads a value back, and the last two
 * methods fill enemy name and skill arrays from built-in tables.
 */
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour
{
    /// <summary>
    /// Returns the level-based value of stat get_stat (0 to 5) for character idx (0 to 3, the rows
    /// of the factor tables). It takes the numArray5 row chosen by the value at scr_hensu[282 +
    /// idx], scales it by a percentage and adds a per-character offset. Example: character 1, stat
    /// 0, row 0 gives numArray3[1,0] = 2, so the factor is 86; 61 * 86 / 100 = 52 by integer
    /// division, plus numArray4[1,0] = 2, returns 54.
    /// </summary>
    private short lv_base_data_get(int get_stat, int idx)
    {
        // Percentage multipliers picked by numArray3; its entries run only from 0 to 2, so only
        // 100, 93 and 86 are reached.
        int[] numArray1 = new int[6] { 100, 93, 86, 79, 72, 65 };
        int[] numArray2 = new int[6] { 0, -1, -2, -3, -4, -5 };
        // Per character (row) and stat (column), an index into numArray1 that selects the scaling
        // percentage.
        int[,] numArray3 = new int[4, 6] { { 0, 2, 0, 1, 2, 2 }, { 2, 0, 2, 2, 1, 0 }, { 1, 1, 1, 1, 1, 1 }, { 1, 0, 1, 2, 1, 1 } };
        // Per character and stat, a flat amount added after scaling; it can be negative, e.g.
        // character 2 stat 0 loses 3.
        int[,] numArray4 = new int[4, 6] { { 0, 2, -2, 0, 2, 3 }, { 2, -2, 0, 3, 1, -2 }, { -3, -2, -2, -2, 0, 2 }, { 0, -3, 1, 3, 2, 2 } };
        // Level table: one row per value of the level slot at 282 + idx and one column per stat;
        // columns 2 and 4 match, as do 3 and 5. The row index is not range-checked, so the stored
        // level must lie within the table's rows.
        short[,] numArray5 = new short[,]
        {
            {  61,  40, 15, 10, 15, 10 },
            {  83,  52, 19, 13, 19, 13 },
            { 105,  64, 23, 16, 23, 16 },
            { 127,  76, 27, 19, 27, 19 },
            { 149,  88, 31, 22, 31, 22 },
            { 172,  98, 35, 25, 35, 25 },
            { 195, 110, 39, 28, 39, 28 },
            { 218, 130, 43, 31, 43, 31 },
            { 241, 146, 47, 34, 47, 34 },
            { 264, 150, 51, 37, 51, 37 },
            { 315, 162, 55, 40, 55, 40 },
            { 366, 174, 59, 43, 59, 43 },
            { 417, 186, 63, 46, 63, 46 },
            { 468, 198, 67, 49, 67, 49 },
            { 519, 210, 71, 52, 71, 52 },
            { 570, 222, 75, 55, 75, 55 },
            { 621, 234, 79, 58, 79, 58 },
            { 672, 248, 83, 61, 83, 61 },
            { 723, 262, 87, 64, 87, 64 },
            { 774, 274, 91, 67, 91, 67 },
            { 845, 286, 95, 70, 95, 70 },
            { 916, 300, 99, 73, 99, 73 },
            { 987, 314, 103, 76, 103, 76 },
            { 1058, 324, 107, 79, 107, 79 },
            { 1129, 336, 111, 82, 111, 82 },
            { 1200, 350, 115, 85, 115, 85 },
            { 1271, 368, 119, 88, 119, 88 },
            { 1342, 382, 123, 91, 123, 91 },
            { 1413, 401, 127, 94, 127, 94 },
            { 1484, 424, 131, 97, 131, 97 },
            { 1595, 438, 135, 100, 135, 100 },
            { 1706, 444, 139, 103, 139, 103 },
            { 1817, 456, 143, 106, 143, 106 },
            { 1928, 468, 147, 109, 147, 109 },
            { 2039, 476, 151, 112, 151, 112 },
            { 2150, 490, 155, 115, 155, 115 },
            { 2261, 510, 159, 118, 159, 118 },
            { 2372, 523, 163, 121, 163, 121 },
            { 2483, 534, 167, 124, 167, 124 },
            { 2594, 548, 171, 127, 171, 127 },
            { 2767, 562, 175, 130, 175, 130 },
            { 2940, 576, 179, 133, 179, 133 },
            { 3113, 594, 183, 136, 183, 136 },
            { 3286, 602, 187, 139, 187, 139 },
            { 3459, 610, 191, 142, 191, 142 },
            { 3632, 630, 195, 145, 195, 145 },
            { 3805, 644, 199, 148, 199, 148 },
            { 3978, 650, 203, 151, 203, 151 },
            { 4151, 656, 207, 154, 207, 154 },
            { 4324, 662, 211, 157, 211, 157 },
            { 4497, 674, 215, 160, 215, 160 },
            { 4670, 686, 219, 163, 219, 163 },
            { 4843, 698, 223, 166, 223, 166 },
            { 5016, 710, 227, 169, 227, 169 },
            { 5189, 722, 231, 172, 231, 172 },
            { 5362, 734, 235, 175, 235, 175 },
            { 5535, 736, 239, 178, 239, 178 },
            { 5708, 748, 243, 181, 243, 181 },
            { 5881, 760, 247, 184, 247, 184 },
            { 6054, 772, 251, 187, 251, 187 },
            { 6227, 784, 255, 190, 255, 190 },
            { 6400, 796, 259, 193, 259, 193 },
            { 6573, 808, 263, 196, 263, 196 },
            { 6746, 830, 267, 199, 267, 199 },
            { 6919, 850, 271, 202, 271, 202 },
            { 7092, 870, 275, 205, 275, 205 },
            { 7265, 890, 279, 208, 279, 208 },
            { 7438, 900, 283, 211, 283, 211 },
            { 7611, 912, 287, 214, 287, 214 },
            { 7784, 922, 291, 217, 291, 217 },
            { 7907, 932, 295, 220, 295, 220 },
            { 8030, 942, 299, 223, 299, 223 },
            { 8153, 952, 303, 226, 303, 226 },
            { 8276, 957, 307, 229, 307, 229 },
            { 8399, 966, 311, 232, 311, 232 },
            { 8522, 976, 315, 235, 315, 235 },
            { 8645, 988, 319, 238, 319, 238 },
            { 8768, 999, 323, 241, 323, 241 },
            { 8891, 1006, 327, 244, 327, 244 },
            { 9014, 1020, 331, 247, 331, 247 },
            { 9107, 1030, 335, 250, 335, 250 },
            { 9200, 1040, 339, 253, 339, 253 },
            { 9293, 1050, 343, 256, 343, 256 },
            { 9386, 1062, 347, 259, 347, 259 },
            { 9479, 1074, 351, 262, 351, 262 },
            { 9572, 1088, 355, 265, 355, 265 },
            { 9665, 1092, 359, 268, 359, 268 },
            { 9758, 1106, 363, 271, 363, 271 },
            { 9800, 1111, 367, 274, 367, 274 },
            { 9820, 1128, 371, 277, 371, 277 },
            { 9840, 1156, 375, 280, 375, 280 },
            { 9860, 1168, 379, 283, 379, 283 },
            { 9900, 1184, 383, 286, 383, 286 },
            { 9920, 1200, 387, 289, 387, 289 },
            { 9940, 1220, 391, 292, 391, 292 },
            { 9960, 1240, 395, 295, 395, 295 },
            { 9980, 1260, 399, 298, 399, 298 },
            { 9990, 1282, 403, 301, 403, 301 },
            { 10000, 1292, 407, 304, 407, 304 },
        };
        // Multiplying before dividing by 100 keeps integer precision; the short cast stays in
        // range because the table peaks at 10000, the factors never exceed 100 percent and the
        // largest offset is 3.
        return (short)((int)numArray5[(int)scr_hensu[282 + idx], get_stat] * numArray1[numArray3[idx, get_stat]] / 100 + numArray4[idx, get_stat]);
    }

    /// <summary>
    /// Rebuilds every stat of character idx after its level slot (282 + idx) has changed, then
    /// syncs battle copies and the next-level amount. exp_flg 0 adds the next-level figure, 2
    /// overwrites with it, and any other value leaves the slot at 615 + idx * 2 untouched.
    /// </summary>
    private void lvup_dat_set(int idx, int exp_flg)
    {
        // Each new base is stored before its stat_add_set call. Mode 1 with num 0 leaves the flat
        // bonus unchanged but applies the caps and reruns all_stat_add. Because all_stat_add
        // recomputes all six equipment bonuses, only the last call leaves every bonus derived from
        // the new bases.
        scr_hensu[291 + idx] = lv_base_data_get(0, idx);
        stat_add_set(idx, 0, 0, 1);
        scr_hensu[299 + idx] = lv_base_data_get(1, idx);
        stat_add_set(idx, 1, 0, 1);
        scr_hensu[303 + idx] = lv_base_data_get(2, idx);
        stat_add_set(idx, 2, 0, 1);
        scr_hensu[311 + idx] = lv_base_data_get(3, idx);
        stat_add_set(idx, 3, 0, 1);
        scr_hensu[315 + idx] = lv_base_data_get(4, idx);
        stat_add_set(idx, 4, 0, 1);
        scr_hensu[319 + idx] = lv_base_data_get(5, idx);
        stat_add_set(idx, 5, 0, 1);
        // Sets the value at 287 to the full stat 0 total (base + flat bonus + equipment bonus),
        // and the next line does the same for 295 with stat 1. Both run after all six stats are
        // recomputed, so they use the final bonuses.
        scr_hensu[287 + idx] = (short)((scr_hensu[291 + idx] + scr_hensu[335 + idx]) + scr_hensu[274 + idx]);
        scr_hensu[295 + idx] = (short)((scr_hensu[299 + idx] + scr_hensu[339 + idx]) + scr_hensu[278 + idx]);

        // In phase 34, the battle slot whose character index at 262 + a equals idx gets the new
        // totals in btl_chr_hp and btl_chr_sp. Only the first matching slot is updated.
        if (gamPha == 34)
        {
            for (int a = 0; a < (int)btl_ply_max; a++)
            {
                if (idx == scr_hensu[262 + a])
                {
                    btl_chr_hp[a] = scr_hensu[287 + idx];
                    btl_chr_sp[a] = scr_hensu[295 + idx];
                    break;
                }
            }
        }

        if (exp_flg == 0)
        {
            // The level value after the change indexes ply_next_lv; the stride of two slots per
            // character keeps neighbouring characters' figures apart.
            sint_add(ref scr_hensu, 615 + idx * 2, ply_next_lv[(int)scr_hensu[282 + idx]]);
        }
        else if (exp_flg == 2)
        {
            sint_set(ref scr_hensu, 615 + idx * 2, ply_next_lv[(int)scr_hensu[282 + idx]]);
        }
    }

    /// <summary>
    /// Recomputes the equipment bonus of all six stats of character chr from scratch. Item bonuses
    /// from the equipment slots are summed as percentages per stat. Each percentage is applied to
    /// base plus flat bonus, and the totals are capped, which may also lower the bounded values at
    /// 287 and 295.
    /// </summary>
    private void all_stat_add(int chr)
    {
        int a, b, c, e;
        int[] f = new int[8];
        // The three offset tables are aligned by stat: stat k uses i[k] for the base, h[k] for the
        // flat bonus and g[k] for the equipment bonus. Stats 4 and 5 take 437/355 and 433/351 in
        // that order, and stat_add_set and get_stat use the same pairing, so a change must be made
        // in all three methods.
        int[] g = new int[6] { 274, 278, 425, 429, 437, 433 };
        int[] h = new int[8] { 335, 339, 343, 347, 355, 351, 449, 453 };
        int[] i = new int[6] { 291, 299, 303, 311, 315, 319 };
        // e is the number of equipment slots read through soubi_idx_tbl.
        e = 4;
        // A new int array already starts at zero, so all eight accumulators begin at 0 even though
        // this loop starts at 2.
        for (a = 2; a < 8; a++)
        {
            f[a] = 0;
        }
        for (a = 0; a < e; a++)
        {
            // A negative entry means the slot holds nothing and adds nothing. An item id indexes
            // equ_up_stat_tbl after subtracting 50, so equipped ids are expected to be 50 or more.
            if (scr_hensu[soubi_idx_tbl[a] + chr] >= 0)
            {
                for (b = 0; b < 8; b++)
                {
                    f[b] = f[b] + equ_up_stat_tbl[scr_hensu[soubi_idx_tbl[a] + chr] - 50][b];
                }
            }
        }
        for (a = 0; a < 8; a++)
        {
            // Clamping at -100 percent keeps the penalty from exceeding base plus flat bonus when
            // that sum is not negative.
            if (f[a] < -100)
            {
                f[a] = -100;
            }
            if (a < 6)
            {
                // Integer percentage of base plus flat bonus, truncated toward zero: with base
                // 500, flat bonus 20 and f = 15, the bonus is 520 * 15 / 100 = 78; with f = -100
                // it is -520.
                c = scr_hensu[i[a] + chr] + scr_hensu[h[a] + chr];
                scr_hensu[g[a] + chr] = (short)(c * f[a] / 100);
                if (a == 0)
                {
                    // The stat 0 total is held at 9999 by shrinking the equipment bonus, not the
                    // base: base plus flat bonus 9500 with bonus 600 gives bonus 499. The bounded
                    // value at 287 is then lowered to the new total if it is above it.
                    c = (scr_hensu[i[a] + chr] + scr_hensu[h[a] + chr]) + scr_hensu[g[a] + chr];
                    if (c > 9999)
                    {
                        scr_hensu[g[a] + chr] = (short)(9999 - (scr_hensu[i[a] + chr] + scr_hensu[h[a] + chr]));
                    }
                    if (((scr_hensu[i[a] + chr] + scr_hensu[h[a] + chr]) + scr_hensu[g[a] + chr]) < scr_hensu[287 + chr])
                    {
                        scr_hensu[287 + chr] = (short)((scr_hensu[i[a] + chr] + scr_hensu[h[a] + chr]) + scr_hensu[g[a] + chr]);
                    }
                }
                else if (a == 1)
                {
                    // Same handling for stat 1, with the bounded value at 295.
                    c = (scr_hensu[i[a] + chr] + scr_hensu[h[a] + chr]) + scr_hensu[g[a] + chr];
                    if (c > 9999)
                    {
                        scr_hensu[g[a] + chr] = (short)(9999 - (scr_hensu[i[a] + chr] + scr_hensu[h[a] + chr]));
                    }
                    if (((scr_hensu[i[a] + chr] + scr_hensu[h[a] + chr]) + scr_hensu[g[a] + chr]) < scr_hensu[295 + chr])
                    {
                        scr_hensu[295 + chr] = (short)((scr_hensu[i[a] + chr] + scr_hensu[h[a] + chr]) + scr_hensu[g[a] + chr]);
                    }
                }
                else
                {
                    // Stats 2 to 5 are capped at 999 rather than 9999, again by shrinking the
                    // equipment bonus.
                    c = (scr_hensu[i[a] + chr] + scr_hensu[h[a] + chr]) + scr_hensu[g[a] + chr];
                    if (c > 999)
                    {
                        scr_hensu[g[a] + chr] = (short)(999 - (scr_hensu[i[a] + chr] + scr_hensu[h[a] + chr]));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Changes one stat (idx 0 to 5) of character chr and reapplies its caps. Mode 0 stores num as
    /// the flat bonus without recomputing equipment bonuses. Mode 1 adds num to the flat bonus,
    /// lowers the base so base plus flat bonus stays at or below 9999, and reruns all_stat_add. Any
    /// other mode resets the base of stats 2 to 5 from the level table and leaves stats 0 and 1
    /// alone. The final block then caps the full total by lowering the base.
    /// </summary>
    private void stat_add_set(int chr, int idx, int num, int mode)
    {
        int a;
        int[] c = new int[6] { 274, 278, 425, 429, 437, 433 };
        int[] e = new int[6] { 335, 339, 343, 347, 355, 351 };
        int[] f = new int[6] { 291, 299, 303, 311, 315, 319 };
        // An idx of 6 or more returns before any slot is touched, so the offset tables are never
        // indexed past their end.
        if (idx >= 6) return;
        if (mode == 0)
        {
            scr_hensu[e[idx] + chr] = (short)num;
        }
        else if (mode == 1)
        {
            scr_hensu[e[idx] + chr] = (short)(scr_hensu[e[idx] + chr] + num);
            if (idx == 0)
            {
                // Both branches apply the same 9999 limit to base plus flat bonus; the tighter 999
                // limit for stats 2 to 5 is applied afterwards by the final block.
                a = scr_hensu[f[idx] + chr] + scr_hensu[e[idx] + chr];
                if (a > 9999)
                {
                    scr_hensu[f[idx] + chr] = (short)(9999 - scr_hensu[e[idx] + chr]);
                }
            }
            else
            {
                a = scr_hensu[f[idx] + chr] + scr_hensu[e[idx] + chr];
                if (a > 9999)
                {
                    scr_hensu[f[idx] + chr] = (short)(9999 - scr_hensu[e[idx] + chr]);
                }
            }
            // Runs after the flat bonus changes because the equipment percentage is taken of base
            // plus flat bonus.
            all_stat_add(chr);
        }
        else
        {
            if (idx > 1)
            {
                // Arguments follow lv_base_data_get's order: stat first, then character.
                scr_hensu[f[idx] + chr] = lv_base_data_get(idx, chr);
            }
        }
        // In every mode the total is capped, this time by lowering the base: base 9000, flat bonus
        // 500 and equipment bonus 800 sum to 10300, so the base becomes 9999 - 1300 = 8699. The
        // bounded value at 287 (or 295 for stat 1) is then pulled down to the total if it exceeds
        // it.
        if (idx == 0)
        {
            a = (scr_hensu[f[idx] + chr] + scr_hensu[e[idx] + chr]) + scr_hensu[c[idx] + chr];
            if (a > 9999)
            {
                scr_hensu[f[idx] + chr] = (short)(9999 - (scr_hensu[e[idx] + chr] + scr_hensu[c[idx] + chr]));
            }
            if (((scr_hensu[f[idx] + chr] + scr_hensu[e[idx] + chr]) + scr_hensu[c[idx] + chr]) < scr_hensu[287 + chr])
            {
                scr_hensu[287 + chr] = (short)((scr_hensu[f[idx] + chr] + scr_hensu[e[idx] + chr]) + scr_hensu[c[idx] + chr]);
            }
        }
        else if (idx == 1)
        {
            a = (scr_hensu[f[idx] + chr] + scr_hensu[e[idx] + chr]) + scr_hensu[c[idx] + chr];
            if (a > 9999)
            {
                scr_hensu[f[idx] + chr] = (short)(9999 - (scr_hensu[e[idx] + chr] + scr_hensu[c[idx] + chr]));
            }
            if (((scr_hensu[f[idx] + chr] + scr_hensu[e[idx] + chr]) + scr_hensu[c[idx] + chr]) < scr_hensu[295 + chr])
            {
                scr_hensu[295 + chr] = (short)((scr_hensu[f[idx] + chr] + scr_hensu[e[idx] + chr]) + scr_hensu[c[idx] + chr]);
            }
        }
        else
        {
            // For stats 2 to 5 the same correction uses a 999 limit.
            a = (scr_hensu[f[idx] + chr] + scr_hensu[e[idx] + chr]) + scr_hensu[c[idx] + chr];
            if (a > 999)
            {
                scr_hensu[f[idx] + chr] = (short)(999 - (scr_hensu[e[idx] + chr] + scr_hensu[c[idx] + chr]));
            }
        }
    }

    /// <summary>
    /// Returns a stat value of character chr. Mode 0 gives the stored total of base, flat bonus and
    /// equipment bonus. Any other mode gives a freshly computed level-table base plus the flat
    /// bonus, leaving out equipment and any capping applied to the stored base. idx is not checked,
    /// so it must be 0 to 5.
    /// </summary>
    private int get_stat(int chr, int idx, int mode)
    {
        int[] a = new int[6] { 274, 278, 425, 429, 437, 433 };
        int[] b = new int[6] { 335, 339, 343, 347, 355, 351 };
        int[] c = new int[6] { 291, 299, 303, 311, 315, 319 };
        if (mode == 0)
        {
            return (scr_hensu[c[idx] + chr] + scr_hensu[b[idx] + chr]) + scr_hensu[a[idx] + chr];
        }
        else
        {
            // Example: with a table base of 54 and a flat bonus of 10 the result is 64, however
            // much equipment adds.
            return lv_base_data_get(idx, chr) + scr_hensu[b[idx] + chr];
        }
    }

    /// <summary>
    /// Mode 0 fills btl_mon_name with the names of the current enemy group and returns an empty
    /// string. Any other mode returns the name at tbl_idx without touching btl_mon_name.
    /// </summary>
    private string btl_mon_name_get(int tbl_idx, int mode)
    {
        int a, b, c;
        string[] names = {
            "最新型アンドロイド", "ナターリヤ", "ヘルミーナ", "クリフォード", "未確認生物", "ゴースト部隊精鋭",
            "特殊警察隊隊長", "警察局長", "クリフォード", "巨大異生物", "ジョーカーボス改", "ゴールドシュタイン",
            "Ωシュタイン", "アーケオル", "ヴェラフ", "トテームポル", "バイバイク", "クレイジーボール",
            "ハプロカント", "受付嬢妹", "ガルグイユ", "ヴァムピーラ", "受付嬢", "ダーウィノ",
            "BTR-00CS", "NEO-G.S", "Ω-ユニット", "NEO-ユニット", "ダミー", "ダミー",
            "GR-α", "GR-β", "GR-γ", "GR-Σ", "GR-Ω", "SGR-α", "SGR-β", "SGR-γ", "SGR-Σ", "SGR-Ω",
            "BTR-Ⅰ型", "BTR-Ⅱ型", "BTR-Ⅲ型", "BTR-Ⅳ型", "BTR-Ⅴ型",
            "BTR-Tank1", "BTR-Tank2", "BTR-Tank3", "BTR-Proto", "BTR-Tank5", "BTR-Mark2", "BTR-Mark3", "BTR-Mark4", "BTR-Mark5", "BTR-Final",
            "SBTR-Ⅰ型", "SBTR-Ⅱ型", "SBTR-Ⅲ型", "SBTR-Ⅳ型", "SBTR-Ⅴ型",
            "SBTR-Tank1", "SBTR-Tank2", "SBTR-Tank3", "SBTR-Tank4", "SBTR-Tank5", "SBTR-Mark2", "SBTR-Mark3", "SBTR-Mark4", "SBTR-Mark5", "SBTR-Final",
            "Garm-type", "Fenrir-type", "Uroboros-type", "Mad-Code", "Basilisk-type", "Garm-2", "Fenrir-2", "Uroboros-2", "Mad-Code2", "ジョーカーCJ", "Garm-Final", "Fenrir-Final", "Uroboros-Final", "Mad-Code-Final", "Basilisk-Final",
            "Silky-type", "Echidna-type", "Medousa-type", "Error-Code", "Succubus-type", "Silky-2", "Echidna-2", "Medousa-2", "Error-Code2", "ジョーカーHQ", "Silky-Final", "Echidna-Final", "Medousa-Final", "Error-Final", "Succubus-Final",
            "警備隊", "精鋭警備隊", "BS社特殊警備隊", "テロリスト", "スナイパーG", "エウロパマフィア", "アメリアギャング", "ハスラー", "ジョーカーDK", "アサルト", "ガードリーダー", "パワースーツ", "チャリオット", "装甲戦闘隊", "B.S-MBT", "アメリアポリス", "エウロパポリス", "悪徳警官", "シティ脱走兵", "AMトルーパー", "アメリア機動隊", "エウロパ機動隊", "カウンターINT", "EPコンスタブル", "シティシェリフ", "サイバーポリス", "マッドサイボーグ", "ライフクラッカー", "特装警察SWAN", "治安維持軍", "暗殺部隊", "ゴースト部隊", "賞金稼ぎ", "マーシナリー", "シティ正規兵", "暗殺部隊長", "死刑執行人", "クローン兵", "ゴースト精鋭隊", "シティエリート兵", "レックレスラン", "ヘルバイカー", "メテオアタッカー", "特殊警務機動隊", "軍用偵察機動兵器", "パトロール部隊", "ドラグーン部隊", "デスゲイル部隊", "ワイバーン部隊", "デーモン部隊", "チンピラ", "裏切刑事ザバン", "強奪者", "プリズナー", "シリアルキラー", "ジョーカーSA", "ギャングスター", "スプリーキラー", "ジェノサイダー", "ジョーカー部下", "ミュータント男", "オーガ", "ヘルハウンド", "ギガース", "ゴグマゴグ", "グール", "ウェアウルフ", "キマイラ", "ベルセルク", "ガルグイユ", "ミュータント女", "ラハム", "スキュラ", "バンシー", "ホムンクルス", "ラミアー", "セイレーン", "バイコーン", "クエレブレ", "ヴァムピーラ", "インセクト", "マッドインセクト", "キラーインセクト", "キングインセクト", "バグアイ", "毒虫", "ヒュージシェル", "アラクネー", "魔界虫", "エイリアン", "リザードマン", "リザードラゴン", "クラーケン", "ベヒーモス", "リントヴルム", "ヒュドラー", "ラードーン", "BJR-GX", "ケルベロス", "テューポーン", "人食い花", "マンドレイク", "ダークフラワー", "マッドゲノムス", "オーバーロード", "イヤミなチンピラ", "不健康なチンピラ", "謎の暗殺部隊", "ファビアーノ", "ジョーカーボス", "ジョーカー部下", "ゴースト部隊", "エトランゼ", "亜人男", "護衛アンドロイド", "ロバート", "不良警官", "殺戮兵器", "コップキラー", "クレイジーボール"
        };
        // The six entries of mon_grp_tbl are scanned in order and negative ones skipped, so names
        // are packed from index 0 with no gaps: a group of {3, -1, 7, -1, -1, -1} writes names[3]
        // and names[7] to positions 0 and 1. Positions after the last one written keep their
        // earlier contents.
        if (mode == 0)
        {
            c = 0;
            for (a = 0; a < 6; a++)
            {
                b = mon_grp_tbl[a];
                if (b >= 0)
                {
                    btl_mon_name[c] = names[b];
                    c++;
                }
            }
        }
        else
        {
            // tbl_idx is not range-checked against the names array.
            return names[tbl_idx];
        }
        return string.Empty;
    }

    /// <summary>
    /// Copies the first max skill ids from row tbl_idx of the table into btl_emy_skill[chr_idx].
    /// Every row holds five entries, so max must be at most 5; rows that list fewer skills are
    /// padded with 0.
    /// </summary>
    private void monster_skill_tbl_set(int chr_idx, int tbl_idx, int max)
    {
        int a;
        short[][] b = new short[][]
        {
            new short[] { 108, 118, 147, 159, 154 },
            new short[] { 111, 115, 143, 168, 176 },
            new short[] { 167, 175, 165, 149, 155 },
            new short[] { 112, 107, 143, 122, 125 },
            new short[] { 120, 109, 107, 137, 160 },
            new short[] {  82,  97,  83,   0,   0 },
            new short[] {  84, 114, 135,  88,   0 },
            new short[] { 108, 118, 154, 158, 170 },
            new short[] { 111, 168, 144, 122, 125 },
            new short[] { 109, 107, 113, 137, 119 },
            new short[] {  81, 157,  94,   0,   0 },
            new short[] { 107, 166, 154, 128, 162 },
            new short[] { 116,  90, 160, 178,  92 },
            new short[] { 160, 107, 128, 138, 162 },
            new short[] { 169, 167, 140, 165, 155 },
            new short[] { 102, 159, 127, 161, 148 },
            new short[] {  86, 104, 139,   0,   0 },
            new short[] {  97,  95,   0,   0,   0 },
            new short[] { 110, 107, 130, 132, 176 },
            new short[] { 182, 100, 150, 172, 183 },
            new short[] { 111, 174, 136, 154, 128 },
            new short[] { 112, 168, 143, 138, 176 },
            new short[] { 182, 118, 133, 173, 183 },
            new short[] { 115, 166, 143, 119, 155 },
            new short[] { 124, 132, 167, 113, 123 },
            new short[] { 169, 110, 179, 138, 166 },
            new short[] { 142, 133, 143, 153, 170 },
            new short[] { 142, 118, 141, 155, 173 },
            new short[] { 105,  93, 161, 178,  95 },
            new short[] { 177,  96, 171, 178,  98 },
            new short[5],
            new short[] { 134,   0,   0,   0,   0 },
            new short[] {  86, 134,   0,   0,   0 },
            new short[] { 146,  86,   0,   0,   0 },
            new short[] { 146, 151,   0,   0,   0 },
            new short[] { 156,   0,   0,   0,   0 },
            new short[] { 156, 134, 158,   0,   0 },
            new short[] { 157, 134, 104,   0,   0 },
            new short[] { 156, 134, 105,   0,   0 },
            new short[] { 156, 134, 106,   0,   0 },
            new short[] { 111,   0,   0,   0,   0 },
            new short[] { 111, 122, 112,   0,   0 },
            new short[] { 111, 122, 136,   0,   0 },
            new short[] { 111, 122, 135,   0,   0 },
            new short[] { 111, 110, 136,   0,   0 },
            new short[] {  84, 102, 137,   0,   0 },
            new short[] {  84, 102, 138,   0,   0 },
            new short[] {  84, 102, 137,   0,   0 },
            new short[] {  84, 103,  85,   0,   0 },
            new short[] {  84,  88, 103,   0,   0 },
            new short[] { 112, 126,   0,   0,   0 },
            new short[] { 112, 139, 126,   0,   0 },
            new short[] { 112, 139, 126,   0,   0 },
            new short[] { 112, 126, 113,   0,   0 },
            new short[] {  99, 113, 126,   0,   0 },
            new short[] { 109, 135,   0,   0,   0 },
            new short[] { 109, 124, 135,   0,   0 },
            new short[] { 109, 124, 135,   0,   0 },
            new short[] { 110, 124, 135,   0,   0 },
            new short[] { 110, 135, 107,   0,   0 },
            new short[] {  84, 100, 137,   0,   0 },
            new short[] { 104, 100, 137,   0,   0 },
            new short[] {  84, 105, 138,   0,   0 },
            new short[] {  84, 100, 137,   0,   0 },
            new short[] { 104, 105, 138,   0,   0 },
            new short[] { 124, 110, 101,   0,   0 },
            new short[] { 124, 110, 101,   0,   0 },
            new short[] { 125, 110, 102,   0,   0 },
            new short[] { 113, 102, 103,   0,   0 },
            new short[] { 124, 110, 103,   0,   0 },
            new short[] { 111,   0,   0,   0,   0 },
            new short[] { 124, 111,   0,   0,   0 },
            new short[] { 115, 107,   0,   0,   0 },
            new short[] { 122, 112,   0,   0,   0 },
            new short[] { 122, 113,   0,   0,   0 },
            new short[] {  81,  96,   0,   0,   0 },
            new short[] {  81,  96,   0,   0,   0 },
            new short[] {  82,  90,   0,   0,   0 },
            new short[] {  81,  93,   0,   0,   0 },
            new short[] {  83,  89,   0,   0,   0 },
            new short[] { 116, 143,   0,   0,   0 },
            new short[] { 116, 143,   0,   0,   0 },
            new short[] { 116, 143,   0,   0,   0 },
            new short[] { 116, 143,   0,   0,   0 },
            new short[] { 116, 143,  88,   0,   0 },
            new short[] { 120,   0,   0,   0,   0 },
            new short[] { 120, 115, 146,   0,   0 },
            new short[] { 120, 140,   0,   0,   0 },
            new short[] { 120, 112,   0,   0,   0 },
            new short[] { 120, 138,   0,   0,   0 },
            new short[] {  80,  81,   0,   0,   0 },
            new short[] {  81,  90,   0,   0,   0 },
            new short[] {  81,  96,   0,   0,   0 },
            new short[] {  87,  93,   0,   0,   0 },
            new short[] {  62,  97,   0,   0,   0 },
            new short[] { 117, 141,   0,   0,   0 },
            new short[] { 118, 139, 141,   0,   0 },
            new short[] { 117, 141,   0,   0,   0 },
            new short[] { 117, 141, 139,   0,   0 },
            new short[] { 118, 141, 139,   0,   0 },
            new short[] {  80,   0,   0,   0,   0 },
            new short[] {  80,   0,   0,   0,   0 },
            new short[] {  80,   0,   0,   0,   0 },
            new short[] {  81,  99,   0,   0,   0 },
            new short[] {  82,  99,   0,   0,   0 },
            new short[] { 116,   0,   0,   0,   0 },
            new short[] { 116, 141,   0,   0,   0 },
            new short[] { 116, 141,   0,   0,   0 },
            new short[] { 116, 141,   0,   0,   0 },
            new short[] { 116, 141,   0,   0,   0 },
            new short[] {  84,   0,   0,   0,   0 },
            new short[] {  84, 114,  88,   0,   0 },
            new short[] {  84, 114,  87,   0,   0 },
            new short[] {  84, 114,  88,   0,   0 },
            new short[] {  84, 114,  88,   0,   0 },
            new short[] { 108, 120,   0,   0,   0 },
            new short[] { 108, 120,   0,   0,   0 },
            new short[] { 108, 116, 120,   0,   0 },
            new short[] { 108, 120, 107,   0,   0 },
            new short[] { 108, 116, 107,   0,   0 },
            new short[] {  81, 117,   0,   0,   0 },
            new short[] {  81, 117,   0,   0,   0 },
            new short[] {  81, 116,   0,   0,   0 },
            new short[] {  81, 117, 107,   0,   0 },
            new short[] {  84, 116, 107,   0,   0 },
            new short[] { 117, 104,   0,   0,   0 },
            new short[] { 156,  97,   0,   0,   0 },
            new short[] { 156,  91,   0,   0,   0 },
            new short[] { 156,  94,   0,   0,   0 },
            new short[] { 117,  94,  85,   0,   0 },
            new short[] {  82,  83,   0,   0,   0 },
            new short[] { 143,  82,   0,   0,   0 },
            new short[] {  82,  87,   0,   0,   0 },
            new short[] {  82,  87,   0,   0,   0 },
            new short[] {  82,  89,   0,   0,   0 },
            new short[] { 156, 157, 127,   0,   0 },
            new short[] { 157, 127, 151,   0,   0 },
            new short[] { 157, 127, 151,   0,   0 },
            new short[] { 156, 157, 158,   0,   0 },
            new short[] { 157, 127, 158,   0,   0 },
            new short[] {  86, 139,   0,   0,   0 },
            new short[] {  86, 146, 139,   0,   0 },
            new short[] {  86, 104, 139,   0,   0 },
            new short[] {  86,  93, 139,   0,   0 },
            new short[] {  86, 157, 139,   0,   0 },
            new short[] {  82, 139,   0,   0,   0 },
            new short[] {  82, 127, 139,   0,   0 },
            new short[5],
            new short[] { 110, 113, 139,   0,   0 },
            new short[] { 110, 139,   0,   0,   0 },
            new short[5],
            new short[] { 111, 122,   0,   0,   0 },
            new short[] { 116, 122,   0,   0,   0 },
            new short[] { 122,  81,   0,   0,   0 },
            new short[] {  81, 116,   0,   0,   0 },
            new short[] {  80,  85,   0,   0,   0 },
            new short[] {  82,  87,   0,   0,   0 },
            new short[] { 156, 122,   0,   0,   0 },
            new short[] { 156, 122,   0,   0,   0 },
            new short[] { 157, 122,   0,   0,   0 },
            new short[] { 156, 112,   0,   0,   0 },
            new short[] { 122, 112,   0,   0,   0 },
            new short[] { 112, 117,   0,   0,   0 },
            new short[] { 112, 118, 159,   0,   0 },
            new short[] { 112, 118, 159,   0,   0 },
            new short[] { 124, 126,   0,   0,   0 },
            new short[] { 122, 116, 118,   0,   0 },
            new short[] { 122, 116, 118,   0,   0 },
            new short[] { 122, 116, 118,   0,   0 },
            new short[] { 122, 116, 133,   0,   0 },
            new short[] { 117,   0,   0,   0,   0 },
            new short[] { 117, 116,   0,   0,   0 },
            new short[] { 117, 116, 118,   0,   0 },
            new short[] { 117, 116, 118,   0,   0 },
            new short[] { 117, 116, 159,   0,   0 },
            new short[] { 117, 115,   0,   0,   0 },
            new short[] { 117, 115, 113,   0,   0 },
            new short[] { 117, 115, 113,   0,   0 },
            new short[] { 117, 115, 113,   0,   0 },
            new short[] { 117, 131, 128,   0,   0 },
            new short[] { 131,   0,   0,   0,   0 },
            new short[] { 129,   0,   0,   0,   0 },
            new short[] { 131,   0,   0,   0,   0 },
            new short[] { 129,   0,   0,   0,   0 },
            new short[] { 129,   0,   0,   0,   0 },
            new short[] { 129, 131,   0,   0,   0 },
            new short[] { 131, 127,   0,   0,   0 },
            new short[] { 131, 127,   0,   0,   0 },
            new short[] { 127, 154,   0,   0,   0 },
            new short[] { 131, 127,   0,   0,   0 },
            new short[] { 126, 107, 137,   0,   0 },
            new short[] { 124, 107, 137,   0,   0 },
            new short[] { 157, 107, 137,   0,   0 },
            new short[] { 121, 136, 123,   0,   0 },
            new short[] { 148, 158, 144,   0,   0 },
            new short[] { 124, 107, 137,   0,   0 },
            new short[] { 110, 107, 137,   0,   0 },
            new short[] { 107, 129, 163,   0,   0 },
            new short[] { 107, 162, 130,   0,   0 },
            new short[] { 124, 107, 137, 123,   0 },
            new short[] { 129, 149,   0,   0,   0 },
            new short[] { 130, 149,   0,   0,   0 },
            new short[] { 130, 149, 147,   0,   0 },
            new short[] { 130, 132, 147, 150,   0 },
            new short[] { 130, 149, 104, 125,   0 },
            new short[5],
            new short[5],
            new short[] { 81, 137,   0,   0,   0 },
            new short[] { 157, 100,   0,   0,   0 },
            new short[] {  15,  87,   0,   0,   0 },
            new short[] { 116,   0,   0,   0,   0 },
            new short[] {  82,  97,  83,   0,   0 },
            new short[] { 120,   0,   0,   0,   0 },
            new short[] { 124, 168, 137, 123,   0 },
            new short[] { 115, 168,   0,   0,   0 },
            new short[] {  83, 127, 139,   0,   0 },
            new short[] { 157,   0,   0,   0,   0 },
            new short[] { 138, 113, 119,   0,   0 },
            new short[] {  82,  85,  98,   0,   0 },
            new short[] {  97,  95,   0,   0,   0 },
            new short[] { 175, 159, 179, 153, 171 },
            new short[] { 114, 132, 179, 151, 121 }
        };

        // Entries of btl_emy_skill[chr_idx] at position max and beyond keep their earlier values.
        for (a = 0; a < max; a++)
        {
            btl_emy_skill[chr_idx][a] = b[tbl_idx][a];
            // An id at or beyond the length of skill_data_tbl is replaced by 0, the same value the
            // rows use for padding.
            if (btl_emy_skill[chr_idx][a] >= skill_data_tbl.Length)
            {
                btl_emy_skill[chr_idx][a] = 0;
            }
        }
    }
}

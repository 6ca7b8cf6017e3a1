public partial class talveliaCanvas : UnityEngine.MonoBehaviour {

    void monster_thk_set() {
        // Rows differ in length and every row ends with -1, so a row's end can be found from that
        // marker as well as from its Length. STATUS_KCHECK_NOCHECK sits inside sbyte rows, so it
        // has to be a constant in the sbyte range (-128 to 127) for this initializer to compile.
        sbyte[][] tbl = new sbyte[][] {
            new sbyte[] { 0, 0, 0, 0, 0, 0, 0, -1 },
            new sbyte[] { 0, 0, 0, 6, 0, 0, 0, -1 },
            new sbyte[] { 0, 0, 0, 7, 0, 0, 0, -1 },
            new sbyte[] { 0, 0, 0, 8, 0, 0, 0, -1 },
            new sbyte[] { 0, 0, 0, 9, 0, 0, 0, -1 },
            new sbyte[] { 0, 0, 0, 10, 0, 0, 0, -1 },
            new sbyte[] { 0, 0, 0, 11, 0, 0, 0, -1 },
            new sbyte[] { 0, 0, 0, 12, 0, 0, 0, -1 },
            new sbyte[] { 0, 0, 0, 13, 0, 0, 0, -1 },
            new sbyte[] { 0, 0, 0, 14, 0, 0, 0, -1 },
            new sbyte[] { 0, 0, 0, 15, 0, 0, 0, -1 },
            new sbyte[] { 0, 0, 0, 16, 0, 0, 0, -1 },
            new sbyte[] { 0, 0, 0, 17, 0, 0, 0, -1 },
            new sbyte[] { 0, 0, 0, 18, 0, 0, 0, -1 },
            new sbyte[] { 0, 0, 0, 19, 0, 0, 0, -1 },
            new sbyte[] { 0, 0, 0, 20, 0, 0, 0, -1 },
            new sbyte[] { 0, 0, 0, 21, 0, 0, 0, -1 },
            new sbyte[] { 0, 0, 0, 22, 0, 0, 0, -1 },
            new sbyte[] { 0, 0, 0, 23, 0, 0, 0, -1 },
            new sbyte[] { 0, 0, 0, 24, 0, 0, 0, -1 },
            new sbyte[] { 0, 0, 0, 25, 0, 0, 0, -1 },
            new sbyte[] { 0, 2, 3, 36, 0, 0, 0, 0, 0, 16, 0, 0, 0, -1 },
            new sbyte[] { 0, 2, 3, 3, 0, 0, 0, 0, 0, 16, 0, 0, 0, -1 },
            new sbyte[] { 0, 2, 1, 26, 0, 0, 1, 0, 0, 17, 0, 0, 0, -1 },
            new sbyte[] { 0, 2, 3, 33, 0, 0, 0, 0, 0, 20, 0, 0, 0, -1 },
            new sbyte[] { 0, 2, 1, 31, 0, 0, 1, 2, 7, 3, 0, 0, 0, 2, 5, 4, 0, 0, 0, 0, 0, 18, 0, 0, 0, -1 },
            new sbyte[] { 0, 2, 3, 3, 0, 0, 0, 5, 3, 20, 0, 0, 0, 0, 0, 8, 0, 0, 0, -1 },
            new sbyte[] { 0, 2, 5, 41, 0, 0, 0, 2, 3, 42, 0, 0, 0, 1, 40, 41, 0, 0, 0, 0, 0, 40, 0, 0, 0, -1 },
            new sbyte[] { 0, 2, 7, 5, 0, 0, 0, 2, 3, 33, 0, 0, 0, 1, 50, 18, 0, 0, 0, 0, 0, 16, 0, 0, 0, -1 },
            new sbyte[] { 0, 2, 11, 5, 0, 0, 0, 2, 5, 33, 0, 0, 0, 1, 50, 18, 0, 0, 0, 0, 0, 16, 0, 0, 0, -1 },
            new sbyte[] { 0, 2, 1, 4, 0, 0, 1, 2, 8, 5, 0, 0, 0, 2, 5, 33, 0, 0, 0, 1, 50, 18, 0, 0, 0, 0, 0, 16, 0, 0, 0, -1 },
            new sbyte[] { 0, 2, 1, 5, 0, 0, 1, 2, 7, 5, 0, 0, 0, 2, 4, 4, 0, 0, 0, 2, 3, 3, 0, 0, 0, 1, 50, 18, 0, 0, 0, 0, 0, 16, 0, 0, 0, -1 },
            new sbyte[] { 0, 9, 75, 107, 0, 30, 1, 9, 25, 107, 0, 30, 1, 2, 1, 4, 0, 0, 1, 2, 16, 5, 0, 0, 0, 2, 10, 33, 0, 0, 0, 0, 0, 16, 0, 0, 0, -1 },
            new sbyte[] { 0, 1, 50, 3, 0, 0, 1, 1, 25, 5, 0, 0, 1, 2, 7, 4, 0, 0, 0, 2, 3, 25, 0, 0, 0, 0, 0, 15, 0, 0, 0, -1 },
            new sbyte[] { 0, 1, 75, 4, 0, 0, 1, 1, 30, 5, 0, 0, 1, 2, 9, 4, 0, 0, 0, 2, 5, 3, 0, 0, 0, 2, 3, 25, 0, 0, 0, 0, 0, 16, 0, 0, 0, -1 },
            new sbyte[] { 0, 1, 30, 3, 0, 0, 1, 2, 7, 34, 0, 0, 0, 2, 3, 107, 0, -1, 0, 2, 4, 31, 0, 0, 0, 0, 0, 16, 0, 0, 0, -1 },
            new sbyte[] { 0, 2, 1, 107, 0, 37, 1, 1, 75, 5, 0, 0, 1, 1, 25, 5, 0, 0, 1, 2, 6, 4, 0, 0, 0, 2, 3, 3, 0, 0, 0, 0, 0, 19, 0, 0, 0, -1 },
            new sbyte[] { 0, 2, 3, 31, 0, 0, 0, 0, 0, 17, 0, 0, 0, -1 },
            new sbyte[] { 0, 2, 1, 2, 0, 0, 1, 2, 2, 3, 0, 0, 1, 2, 5, 4, 0, 0, 0, 2, 4, 25, 0, 0, 0, 2, 6, 3, 0, 0, 0, 0, 0, 9, 0, 0, 0, -1 },
            new sbyte[] { 0, 9, 50, 107, 0, 22, 1, 2, 1, 4, 0, 0, 1, 2, 12, 5, 0, 0, 0, 2, 8, 33, 0, 0, 0, 0, 0, 16, 0, 0, 0, -1 },
            new sbyte[] { 0, 1, 30, 3, 0, 0, 1, 2, 7, 34, 0, 0, 0, 2, 5, 107, 0, -1, 0, 2, 3, 0, 0, 0, 0, 2, 2, 25, 0, 0, 0, 0, 0, 8, 0, 0, 0, -1 },
            new sbyte[] { 0, 2, 1, 107, 0, 36, 1, 1, 60, 5, 0, 0, 1, 1, 20, 5, 0, 0, 1, 2, 6, 4, 0, 0, 0, 2, 3, 3, 0, 0, 0, 0, 0, 19, 0, 0, 0, -1 },
            new sbyte[] { 0, 2, 1, 5, 0, 0, 1, 9, 50, 107, 0, 25, 1, 1, 25, 5, 0, 0, 1, 2, 6, 4, 0, 0, 0, 2, 3, 31, 0, 0, 0, 0, 0, 18, 0, 0, 0, -1 },
            new sbyte[] { 0, 2, 1, 107, 0, 17, 1, 2, 2, 5, 0, 0, 1, 1, 30, 4, 0, 0, 1, 2, 7, 107, 0, 17, STATUS_KCHECK_NOCHECK, 2, 9, 5, 0, 0, 0, 2, 6, 3, 0, 0, 0, 1, 50, 13, 0, 0, 0, 0, 0, 10, 0, 0, 0, -1 },
            new sbyte[] { 0, 1, 100, 102, 1, 0, 1, 2, 1, 4, 0, 0, 1, 12, 7, 107, 0, 53, 100, 9, 25, 107, 0, 16, 1, 2, 9, 5, 0, 0, 0, 2, 8, 4, 0, 0, 0, 2, 6, 3, 0, 0, 0, 2, 2, 25, 0, 0, 0, 0, 0, 0, 0, 0, 0, -1 },
            new sbyte[] { 0, 2, 1, 5, 0, 0, 1, 9, 50, 107, 0, 52, 1, 1, 25, 5, 0, 0, 1, 2, 5, 107, 0, 17, STATUS_KCHECK_NOCHECK, 2, 15, 5, 0, 0, 0, 2, 11, 3, 0, 0, 0, 2, 8, 4, 0, 0, 0, 0, 0, 13, 0, 0, 0, -1 },
            new sbyte[] { 0, 4, 1, 102, 1, 1, 1, 4, 1, 114, 0, 0, 0, 9, 75, 107, 0, 44, 1, 9, 50, 107, 0, 44, 1, 9, 25, 107, 0, 44, 1, 12, 8, 107, 0, 53, 100, 2, 22, 107, 0, 52, 1, 2, 1, 3, 0, 0, 1, 2, 20, 5, 0, 0, 0, 2, 13, 3, 0, 0, 0, 2, 10, 4, 0, 0, 0, 2, 3, 25, 0, 0, 0, 2, 5, 107, 0, 4, STATUS_KCHECK_NOCHECK, 0, 0, 0, 0, 0, 0, -1 },
            new sbyte[] { 0, 2, 1, 3, 0, 0, 1, 1, 30, 3, 0, 0, 1, 2, 5, 2, 0, 0, 0, 2, 3, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, -1 },
            new sbyte[] { 0, 2, 1, 3, 0, 0, 1, 1, 75, 5, 0, 0, 1, 1, 30, 5, 0, 0, 1, 2, 9, 3, 0, 0, 1, 2, 7, 4, 0, 0, 0, 2, 3, 25, 0, 0, 0, 0, 0, 15, 0, 0, 0, -1 },
            new sbyte[] { 0, 1, 100, 102, 1, 2, 1, 2, 1, 5, 0, 0, 1, 4, 1, 5, 0, 0, 1, 1, 70, 4, 0, 0, 1, 1, 30, 4, 0, 0, 1, 2, 7, 3, 0, 0, 0, 2, 3, 25, 0, 0, 0, 4, 1, 18, 0, 0, 0, 0, 0, 0, 0, 0, 0, -1 },
            new sbyte[] { 0, 1, 100, 102, 1, 3, 1, 2, 1, 5, 0, 0, 1, 4, 1, 114, 0, 0, 1, 4, 1, 5, 0, 0, 1, 2, 9, 107, 0, 24, STATUS_KCHECK_NOCHECK, 1, 70, 4, 0, 0, 1, 2, 16, 4, 0, 0, 0, 1, 30, 5, 0, 0, 1, 2, 7, 3, 0, 0, 0, 2, 3, 25, 0, 0, 0, 4, 1, 18, 0, 0, 0, 0, 0, 0, 0, 0, 0, -1 },
            new sbyte[] { 0, 2, 4, 41, 0, 0, STATUS_KCHECK_NOCHECK, 0, 0, 40, 0, 0, 0, -1 }
        };
        btl_mon_thk_tbl = new sbyte[tbl.Length][];
        for (int i = 0; i < tbl.Length; ++i)
            btl_mon_thk_tbl[i] = new sbyte[tbl[i].Length];

        btl_mon_thk_tbl = tbl;
    }

    // 退却用 後続敵 メッセージ IDX取得
    int fast_msg_tbl_idx_get(int mode) {
        short[][] tbl1 =
         new short[][] {    //0:EnemyID  1:bm_msg IDX  2:bm_title IDX
	new short[] { 63, 11, 12 },            //DCMマイター
        };

        int i;
        int tbl_idx = 0;

        // The loop compares column 0 of each row with scr_hensu[484]. tbl_idx starts at 0, so when
        // nothing matches, the first row is used. With the single row present, both paths return
        // row 0: mode 1 gives 11 and mode 2 gives 12.
        for (i = 0; i < tbl1.Length; i++) {
            if (tbl1[i][0] == scr_hensu[484]) {
                tbl_idx = i;
                break;
            }
        }
        // mode has to be 0, 1 or 2, the columns each row holds; any other value throws
        // IndexOutOfRangeException.
        return tbl1[tbl_idx][mode];
    }

    /// <summary>
    /// Fills emy_wep_tbl, the table that wep_soubi_mon_chk searches; each call rebuilds it from the
    /// literal below.
    /// </summary>
    void emy_wp_tbl_set() {
        // Column 0 is the key that wep_soubi_mon_chk compares with. Rows are not in key order (5,
        // 6, 10 and others sit near the end), so lookups scan linearly. The values after column 1
        // come in runs of five: row 47 has 4 in column 1 and 20 values after it, which is four
        // runs of five. Entries can be negative.
        short[][] tbl = new short[][] {
            new short[] { 35, 1, 534, 14, 34, 0, 0 },
            new short[] { 36, 1, 534, 14, 34, 0, 0 },
            new short[] { 37, 1, 534, 14, 34, 0, 0 },
            new short[] { 38, 1, 534, 14, 34, 0, 0 },
            new short[] { 39, 1, 534, 14, 34, 0, 0 },
            new short[] { 45, 1, 535, 16, 40, 1, 0 },
            new short[] { 46, 1, 535, 16, 40, 1, 0 },
            new short[] { 47, 4, 535, 16, 40, 1, 0, 535, -8, 32, 0, 0, 534, 72, 74, 1, 0, 534, 90, 64, 0, 0 },
            new short[] { 48, 1, 535, 16, 40, 1, 0 },
            new short[] { 49, 1, 535, 16, 40, 1, 0 },
            new short[] { 50, 1, 536, 32, 38, 1, 0 },
            new short[] { 51, 1, 536, 32, 38, 1, 0 },
            new short[] { 52, 1, 536, 32, 38, 1, 0 },
            new short[] { 53, 1, 536, 32, 38, 1, 0 },
            new short[] { 54, 1, 536, 32, 38, 1, 0 },
            new short[] { 60, 1, 535, 19, 41, 1, 0 },
            new short[] { 61, 1, 535, 19, 41, 1, 0 },
            new short[] { 62, 3, 535, 1, 53, 0, 0, 535, 33, 71, 0, 0, 535, 19, 41, 1, 0 },
            new short[] { 63, 1, 535, 19, 41, 1, 0 },
            new short[] { 64, 1, 535, 19, 41, 1, 0 },
            new short[] { 65, 3, 536, 35, 39, 1, 0, 534, 49, 1, 1, 0, 535, 19, 65, 0, 0 },
            new short[] { 66, 1, 536, 35, 39, 1, 0 },
            new short[] { 67, 1, 536, 35, 39, 1, 0 },
            new short[] { 68, 1, 536, 35, 39, 1, 0 },
            new short[] { 69, 1, 536, 35, 39, 1, 0 },
            new short[] { 75, 1, 537, 8, 20, 1, 0 },
            new short[] { 76, 1, 537, 8, 20, 1, 0 },
            new short[] { 77, 1, 537, 8, 20, 1, 0 },
            new short[] { 78, 1, 537, 8, 20, 1, 0 },
            new short[] { 79, 1, 537, 8, 20, 1, 0 },
            new short[] { 80, 1, 538, 8, 28, 1, 0 },
            new short[] { 81, 1, 538, 8, 28, 1, 0 },
            new short[] { 82, 1, 538, 8, 28, 1, 0 },
            new short[] { 83, 1, 538, 8, 28, 1, 0 },
            new short[] { 84, 2, 538, 8, 28, 1, 0, 535, 0, 38, 2, 0 },
            new short[] { 90, 1, 539, 50, 22, 1, 0 },
            new short[] { 91, 1, 539, 50, 22, 1, 0 },
            new short[] { 92, 1, 539, 50, 22, 1, 0 },
            new short[] { 93, 1, 539, 50, 22, 1, 0 },
            new short[] { 94, 1, 539, 50, 22, 1, 0 },
            new short[] { 95, 1, 540, 44, 16, 1, 0 },
            new short[] { 96, 1, 540, 44, 16, 1, 0 },
            new short[] { 97, 1, 540, 44, 16, 1, 0 },
            new short[] { 98, 1, 540, 44, 16, 1, 0 },
            new short[] { STATUS_KCHECK_NOCHECK, 2, 540, 44, 16, 1, 0, 540, 52, 20, 0, 0 },
            new short[] { 100, 1, 539, 45, 19, 1, 0 },
            new short[] { 101, 1, 539, 45, 19, 1, 0 },
            new short[] { 102, 1, 539, 45, 19, 1, 0 },
            new short[] { 103, 1, 539, 45, 19, 1, 0 },
            new short[] { 104, 1, 534, 44, 15, 1, 0 },
            new short[] { 105, 1, 540, 43, 16, 1, 0 },
            new short[] { 106, 1, 540, 43, 16, 1, 0 },
            new short[] { 107, 1, 540, 43, 16, 1, 0 },
            new short[] { 108, 1, 540, 43, 16, 1, 0 },
            new short[] { 109, 1, 540, 43, 16, 1, 0 },
            new short[] { 110, 2, 539, 45, 19, 1, 0, 535, -7, 37, 1, 0 },
            new short[] { 111, 2, 539, 45, 19, 1, 0, 535, -7, 37, 1, 0 },
            new short[] { 112, 2, 534, 41, 13, 1, 0, 535, -7, 37, 1, 0 },
            new short[] { 113, 2, 539, 45, 19, 1, 0, 535, -7, 37, 1, 0 },
            new short[] { 114, 2, 534, 49, 13, 1, 0, 535, -7, 37, 1, 0 },
            new short[] { 115, 1, 541, 14, -9, 1, 0 },
            new short[] { 116, 1, 541, 14, -9, 1, 0 },
            new short[] { 117, 1, 541, 14, -9, 1, 0 },
            new short[] { 118, 1, 541, 14, -9, 1, 0 },
            new short[] { 119, 2, 541, 14, -9, 1, 0, 541, 58, 6, 0, 0 },
            new short[] { 120, 2, 537, 26, 47, 1, 0, 538, 62, -5, 1, 3 },
            new short[] { 121, 2, 537, 26, 47, 1, 0, 538, 62, -5, 1, 3 },
            new short[] { 122, 2, 537, 26, 47, 1, 0, 538, 62, -5, 1, 3 },
            new short[] { 123, 2, 537, 26, 47, 1, 0, 538, 62, -5, 1, 3 },
            new short[] { 124, 2, 537, 26, 47, 1, 0, 538, 62, -5, 1, 3 },
            new short[] { 125, 2, 534, 44, 21, 1, 0, 538, 14, -15, 1, 3 },
            new short[] { 126, 1, 534, 44, 21, 1, 0 },
            new short[] { 127, 1, 534, 44, 21, 1, 0 },
            new short[] { 128, 1, 534, 44, 21, 1, 0 },
            new short[] { 129, 2, 534, 44, 21, 1, 0, 538, 14, -15, 1, 3 },
            new short[] { 130, 1, 542, 36, 32, 1, 0 },
            new short[] { 131, 1, 542, 36, 32, 1, 0 },
            new short[] { 132, 1, 542, 36, 32, 1, 0 },
            new short[] { 133, 1, 542, 36, 32, 1, 0 },
            new short[] { 134, 1, 542, 36, 32, 1, 0 },
            new short[] { 135, 1, 543, 32, 14, 1, 0 },
            new short[] { 136, 1, 543, 32, 14, 1, 0 },
            new short[] { 137, 1, 543, 32, 14, 1, 0 },
            new short[] { 138, 1, 543, 32, 14, 1, 0 },
            new short[] { 139, 1, 543, 32, 14, 1, 0 },
            new short[] { 141, 1, 541, 14, -28, 0, 4 },
            new short[] { 142, 2, 542, 50, 64, 1, 0, 542, 64, 46, 0, 0 },
            new short[] { 143, 2, 539, 86, 64, 1, 0, 539, 98, 50, 0, 0 },
            new short[] { 144, 2, 539, 86, 64, 1, 0, 539, 98, 50, 0, 0 },
            new short[] { 145, 1, 544, 69, 67, 1, 0 },
            new short[] { 146, 1, 544, 69, 67, 1, 0 },
            new short[] { 147, 1, 544, 69, 67, 1, 0 },
            // DCMミサイラー
            new short[] { 148, 1, 545, 30, 68, 0, 0 },
            new short[] { 149, 1, 545, 30, 68, 0, 0 },
            new short[] { 152, 1, 546, -5, -1, 1, 0 },
            new short[] { 153, 1, 539, 51, 5, 1, 0 },
            new short[] { 154, 1, 546, -5, -1, 1, 0, 539, 51, 5, 1, 0 },
            new short[] { 155, 1, 542, 0, 9, 1, 0 },
            new short[] { 156, 1, 542, 51, -23, 0, 3 },
            new short[] { 157, 1, 534, 47, -20, 1, 3 },
            new short[] { 158, 1, 534, 47, -20, 1, 3 },
            new short[] { 159, 2, 534, -5, -20, 1, 5, 534, 47, -23, 1, 3 },
            new short[] { 160, 1, 534, 1, 3, 1, 5 },
            new short[] { 161, 1, 550, 26, 33, 1, 0 },
            new short[] { 162, 2, 548, -3, 23, 0, 0, 538, 11, 31, 1, 0 },
            new short[] { 163, 3, 548, -3, 23, 0, 0, 550, 26, 33, 1, 0, 538, 11, 31, 1, 0 },
            new short[] { 164, 3, 548, -3, 23, 0, 0, 550, 26, 33, 1, 0, 538, 11, 31, 1, 0 },
            new short[] { 165, 2, 549, 7, 7, 1, 0, 548, -3, 23, 1, 0 },
            new short[] { 166, 4, 549, 7, 7, 1, 0, 550, 26, 33, 1, 0, 548, -3, 23, 1, 0, 538, 11, 31, 1, 0 },
            new short[] { 167, 4, 549, 7, 7, 1, 0, 550, 26, 33, 1, 0, 548, -3, 23, 1, 0, 538, 11, 31, 1, 0 },
            new short[] { 168, 4, 549, 7, 7, 1, 0, 550, 26, 33, 1, 0, 548, -3, 23, 1, 0, 538, 11, 31, 1, 0 },
            new short[] { 169, 4, 549, 7, 7, 1, 0, 550, 26, 33, 1, 0, 548, -3, 23, 1, 0, 538, 11, 31, 1, 0 },
            new short[] { 170, 1, 538, 19, 30, 1, 0 },
            new short[] { 171, 1, 538, 19, 30, 1, 0 },
            new short[] { 172, 1, 547, -24, 14, 1, 0 },
            new short[] { 173, 1, 538, 19, 30, 1, 0 },
            new short[] { 174, 2, 547, -24, 14, 1, 0, 540, 36, 13, 0, 0 },
            new short[] { 175, 2, 552, 26, 30, 1, 0, 538, 19, 30, 1, 0 },
            new short[] { 176, 2, 552, 26, 30, 1, 0, 538, 19, 30, 1, 0 },
            new short[] { 177, 2, 552, 26, 30, 1, 0, 538, 19, 30, 1, 0 },
            new short[] { 178, 3, 552, 26, 30, 1, 0, 538, 19, 30, 1, 0, 551, 32, -7, 1, 0 },
            new short[] { 179, 3, 552, 26, 30, 1, 0, 538, 19, 30, 1, 0, 551, 32, -7, 1, 0 },
            new short[] { 185, 1, 554, 7, 10, 1, 0 },
            new short[] { 186, 1, 554, 7, 10, 1, 0 },
            new short[] { 187, 1, 554, 7, 10, 1, 0 },
            new short[] { 188, 1, 554, 7, 10, 1, 0 },
            new short[] { 189, 1, 554, 7, 10, 1, 0 },
            new short[] { 192, 2, 534, 92, 52, 1, 0, 534, 76, 60, 1, 0 },
            new short[] { 194, 2, 534, 92, 52, 1, 0, 534, 76, 60, 1, 0 },
            new short[] { 195, 1, 555, 42, 28, 1, 0 },
            new short[] { 196, 1, 555, 42, 28, 1, 0 },
            new short[] { 197, 3, 535, 34, 128, 0, 0, 555, 50, 24, 1, 0, 555, 18, 40, 1, 0 },
            new short[] { 198, 2, 555, 50, 24, 1, 0, 555, 18, 40, 1, 0 },
            new short[] { 199, 4, 555, 50, 24, 1, 0, 555, 18, 40, 1, 0, 534, 104, 30, 1, 0, 534, 73, 46, 1, 0 },
            new short[] { 203, 1, 555, 56, 16, 1, 0 },
            new short[] { 204, 1, 534, 56, 24, 1, 0 },
            new short[] { 207, 1, 542, 36, 32, 1, 0 },
            new short[] { 208, 1, 534, 45, 19, 1, 0 },
            new short[] { 209, 1, 539, 52, 6, 1, 0 },
            new short[] { 210, 1, 546, -5, -2, 1, 0 },
            new short[] { 211, 1, 542, 36, 32, 1, 0 },
            new short[] { 5, 1, 542, 36, 32, 1, 0 },
            new short[] { 6, 3, 535, -4, -34, 0, 2, 534, 24, 38, 1, 0, 537, 70, 26, 1, 3 },
            new short[] { 10, 3, 534, -6, -12, 1, 5, 542, 53, -32, 1, 3, 539, 49, -48, 1, 3 },
            new short[] { 26, 1, 556, 0, -36, 1, 3 },
            new short[] { 27, 1, 557, 0, -36, 1, 3 },
            new short[] { 15, 4, 535, -6, 11, 0, 0, 535, -14, 50, 0, 0, 534, 36, 16, 1, 0, 534, 2, 30, 1, 0 },
            new short[] { 24, 4, 535, 16, 40, 1, 0, 535, -8, 32, 0, 0, 534, 72, 74, 1, 0, 534, 90, 64, 0, 0 },
            new short[] { 17, 3, 543, 24, 20, 0, 7, 536, 0, -14, 1, 6, 543, -24, 18, 1, 7 },
            new short[] { 219, 3, 543, 24, 20, 0, 7, 536, 0, -14, 1, 6, 543, -24, 18, 1, 7 },
            new short[] { 216, 1, 534, 44, 18, 1, 0 },
            new short[] { 218, 1, 542, 53, -28, 0, 3 },
        };
        emy_wep_tbl = new short[tbl.Length][];
        for (int i = 0; i < tbl.Length; ++i)
            emy_wep_tbl[i] = new short[tbl[i].Length];

        emy_wep_tbl = tbl;
    }

    /// <summary>
    /// Scans emy_wep_tbl for a row whose column 0 equals emy_no and returns 1 at the first hit, or
    /// 0 if no row matches. With the table from emy_wp_tbl_set, 47 gives 1 and 40 gives 0. An
    /// emy_no equal to STATUS_KCHECK_NOCHECK also matches, through the row keyed by that constant.
    /// </summary>
    int wep_soubi_mon_chk(int emy_no) {
        int i;
        int flg = 0;
        for (i = 0; i < emy_wep_tbl.Length; i++) {
            if (emy_wep_tbl[i][0] == emy_no) {
                flg = 1;
                break;
            }
        }
        return flg;
    }

    /// <summary>
    /// Returns a value from sizn (0 to 200 in steps of 25), chosen by how far the party's average
    /// level exceeds the haichi_lv entry for the map cell under character 0.
    /// </summary>
    int enco_hosei_get() {
        // Indexed by the map_emy_data value of the current cell, so that value must stay below the
        // table's 44 entries. Entry 0 is never read, because the lookup below runs only when the
        // cell value is above 0.
        sbyte[] haichi_lv =
         new sbyte[] {
	3,                        //ChaiSlime(3510タウン)
	5,                        //炎砂リザード(4520シップトラック)
	8,                        //オードムルグ(4510ブリッチ)
	10,                       //アースドリリー(5520入り口広場)
	12,			  //キャスカス(5520入り口広場)
	14,			  //ミスリルリッパー(3510タウン)
	16,			  //ミアイル(4520シップトラック)
	17,			  //イヴドラ(4510ブリッチ)
	19,			  //ルーレド(5520入り口広場)
	21,			  //チェクシャーダム(6520タワー下層)
	24,			  //チェインウィンド(3510タウン)
	26,			  //黒塗りリザード(4520シップトラック)
	29,			  //ゲートジャック(4510ブリッチ)
	32,			  //サイザーファント(3510タウン)
	34,			  //ミッショライム(4520シップトラック)
	37,			  //モーベルガ(4520シップトラック)
	40,			  //サブクレギリン(5520入り口広場)
	43,			  //グリーンチルド(5520入り口広場)
	45,			  //クラッドファング(6520タワー下層)
	48,			  //スロウバック(6520タワー下層)
	51,			  //ドレイクハンマー(6520タワー下層)
	54,			  //アーチXk(7520たわー中層)
	58,			  //アークトゥルス(7520たわー中層)
	62,			  //アークデネブ(7520たわー中層)
	64,			  //アークマルフィック(7520たわー中層)
	66,			  //網目キメラ(7520たわー中層)
	68,			  //冥界キメラ(7520たわー中層)
	71,			  //ブラックキマイラ0
	74,			  //クロスキマイラ0
	77,			  //ストライク0
	80,			  //ストライカー0
	83,			  //グリフォニクス
	86,			  //薔薇の魔女エリスちゃん
	STATUS_KCHECK_NOCHECK,                       //DC牛
	STATUS_KCHECK_NOCHECK,                       //リーダー牛
	STATUS_KCHECK_NOCHECK,                       //DCミサイラー
	STATUS_KCHECK_NOCHECK,                       //DCマイター
	STATUS_KCHECK_NOCHECK,			  //DCナックラー
	STATUS_KCHECK_NOCHECK,			  //DCガンナー
	STATUS_KCHECK_NOCHECK,			  //DCギャレオルグ
	STATUS_KCHECK_NOCHECK,			  //DCヘルズサイズ
	STATUS_KCHECK_NOCHECK,
	STATUS_KCHECK_NOCHECK,
	STATUS_KCHECK_NOCHECK
        };                      //敵がいない所の値

        // Index i is clamped to 0 through 8 before it picks the result from here.
        int[] sizn = new int[] { 0, 25, 50, 75, 100, 125, 150, 175, 200 };

        int i, lv;
        // Integer division turns character 0's position into cell indices, and map_emy_data is
        // indexed x first, then y. For example, gchr_x[0] = 100 with map_cel_size 32 gives column
        // 3.
        int idx_x = gchr_x[0] / map_cel_size;
        int idx_y = gchr_y[0] / map_cel_size;
        int mlv = map_emy_data[idx_x][idx_y];

        //宝箱に補正つける パーティレベル平均
        lv = 0;
        // For party slot i, scr_hensu[262 + i] holds an offset, and the level is read from
        // scr_hensu[282 + that offset]. The sum divided by player_num_get() is a truncating
        // average: levels 10, 11 and 12 give 11, and levels 10 and 11 give 10.
        for (i = 0; i < player_num_get(); i++) {
            lv += scr_hensu[282 + scr_hensu[262 + i]];
        }
        lv /= player_num_get();

        //エンカウントの値でる
        if (mlv > 0) {
            i = lv - haichi_lv[mlv];
        } else {
            i = 0;
        }

        if (i < 0) {
            i = 0;
        }
        if (i >= sizn.Length) {
            i = sizn.Length - 1;
        }

        // When scr_hensu[612] is 2 or more, the clamped value is discarded and the result is 0
        // whatever the levels are.
        if (scr_hensu[612] >= 2) {
            i = 0;
        }
        return sizn[i];
    }

    /// <summary>
    /// Takes the lv entry for the map cell under character 0 as lp and may lower it in random
    /// steps. Each step stops when srnd() % 100 is below 75 or haichi has reached 0; otherwise it
    /// decrements. For example, lp = 3 with rolls 90 then 20 returns 2.
    /// </summary>
    int haichi_kibako_idx() {
        int haichi = -1;
        int i, voidx_x, idx_y, mlv, lp;
        // Every entry here is -1. So for cell values 0 to 43, lp is -1, the loop body never runs
        // and -1 is returned; negative cell values skip the lookup and also return -1. A positive
        // entry would enable the random reduction for that cell.
        sbyte[] lv =
         new sbyte[] {
	-1,                       //ChaiSlime(3510タウン)
	-1,                       //炎砂リザード(4520シップトラック)
	-1,                       //オードムルグ(4510ブリッチ)
	-1,                       //アースドリリー(5520入り口広場)
	-1,			  //キャスカス(5520入り口広場)
	-1,			  //ミスリルリッパー(3510タウン)
	-1,			  //ミアイル(4520シップトラック)
	-1,			  //イヴドラ(4510ブリッチ)
	-1,			  //ルーレド(5520入り口広場)
	-1,			  //チェクシャーダム(6520タワー下層)
	-1,			  //チェインウィンド(3510タウン)
	-1,			  //黒塗りリザード(4520シップトラック)
	-1,			  //ゲートジャック(4510ブリッチ)
	-1,			  //サイザーファント(3510タウン)
	-1,			  //ミッショライム(4520シップトラック)
	-1,			  //モーベルガ(4520シップトラック)
	-1,			  //サブクレギリン(5520入り口広場)
	-1,			  //グリーンチルド(5520入り口広場)
	-1,			  //クラッドファング(6520タワー下層)
	-1,			  //スロウバック(6520タワー下層)
	-1,			  //ドレイクハンマー(6520タワー下層)
	-1,			  //アーチXk(7520たわー中層)
	-1,			  //アークトゥルス(7520たわー中層)
	-1,			  //アークデネブ(7520たわー中層)
	-1,			  //アークマルフィック(7520たわー中層)
	-1,			  //網目キメラ(7520たわー中層)
	-1,			  //冥界キメラ(7520たわー中層)
	-1,			  //ブラックキマイラ0
	-1,			  //クロスキマイラ0
	-1,			  //ストライク0
	-1,			  //ストライカー0
	-1,			  //グリフォニクス
	-1,			  //薔薇の魔女エリスちゃん
	-1,			  //DC牛
	-1,			  //リーダー牛
	-1,			  //DCミサイラー
	-1,			  //DCマイター
	-1,			  //DCナックラー
	-1,			  //DCガンナー
	-1,			  //DCギャレオルグ
	-1,			  //DCヘルズサイズ
	-1,                       //ダメダ
	-1,                       //ダメダ
	-1                        //敵がいない所の値
        };

        voidx_x = gchr_x[0] / map_cel_size;
        idx_y = gchr_y[0] / map_cel_size;
        // Unlike enco_hosei_get, a cell value of 0 passes the check here, so entry 0 of lv is
        // read.
        mlv = map_emy_data[voidx_x][idx_y];

        if (mlv >= 0) {
            lp = lv[mlv];
            haichi = lp;

            for (i = 0; i < lp; i++) {
                //1d100が<75でふらふら
                if (srnd() % 100 < 75 || haichi == 0) {
                    break;
                }
                haichi--;
            }
        }
        return haichi;
    }


    /// <summary>
    /// Writes one battle log line from the fixed msg list. sp_idx is zero-based, so the line marked
    /// 1 is sp_idx 0, and values outside 0 to 3 throw.
    /// </summary>
    void btl_msg_set(int sp_idx, int time) {
        string[] msg ={
/***1***/	"Ωｼｭﾀｲﾝ｢消えよ 人間ども!｣",
/***2***/	"NEO-G.S｢ウゴゴゴォォ!｣",
/***3***/	"受付嬢妹｢楽しんでいってねっ!｣",
/***4***/	"受付嬢｢どうぞ､よしなに～｣"
    };
        // The text passes through get_pname_chg before logging, with an empty string as the first
        // argument and time passed on unchanged; red_msg_flg is cleared after the line is set.
        btl_msg_log_set(System.String.Empty, get_pname_chg(msg[sp_idx]), time);
        red_msg_flg = false;
    }
    
    //-----------------------------------------------------------------------------
    // ベクトルをコピーする
    //-----------------------------------------------------------------------------
    static void i3d_copyVector(Java.Vector3D vdest, Java.Vector3D v) {
        vdest.x = v.x;
        vdest.y = v.y;
        vdest.z = v.z;
    }

    //-----------------------------------------------------------------------------
    // ベクトルをセットする
    //-----------------------------------------------------------------------------
    static void i3d_setVector(ref Java.Vector3D v, int x, int y, int z) {
        // v is taken by ref, so the three assignments reach the caller's variable even if Vector3D
        // is a value type.
        v.x = x;
        v.y = y;
        v.z = z;
    }
    /// <summary>
    /// Sets only the translation entries m03, m13 and m23 and leaves the rest of the matrix as it
    /// was. This replaces any earlier translation rather than adding to it.
    /// </summary>
    static void i3d_Translate(ref Java.AffineTrans m, int x, int y, int z) {
        m.m03 = x;
        m.m13 = y;
        m.m23 = z;
    }

    // -----------------------------------------------------------------------------
    // 画像データから内部テクスチャを作る。失敗したら1を返す
    // -----------------------------------------------------------------------------
    static int i3d_makeTexture(int tex_idx, byte[] buff) {
        // Same as the three-argument overload with bAdd false.
        return i3d_makeTexture(tex_idx, buff, false);
    }
    /// <summary>
    /// Returns 0 when the texture is built. Returns 1 when any exception is thrown, and in that
    /// case slot tex_idx is left null.
    /// </summary>
    static int i3d_makeTexture(int tex_idx, byte[] buff, bool bAdd) {
        int ret = 0;
        try{
            int[] width = { 0 };
            int[] height = { 0 };
            // width and height are one-element arrays so that their elements can be passed by ref
            // to the Texture constructor.
            _tex_tbl[tex_idx] = new Java.Texture(buff, false, ref width[0], ref height[0], bAdd);
            // The size stored for tex_idx is read from the textureInfo entry at textureInfoNum and
            // cast to short.
            _tex_size[tex_idx][0] = (short)textureInfo[textureInfoNum].getWidth();
            _tex_size[tex_idx][1] = (short)textureInfo[textureInfoNum].getHeight();
        }
        catch (System.Exception) {
            // On failure the slot is cleared so it holds no partial texture, and a full collection
            // is requested with System.GC.Collect. In debug mode the index is logged with a note
            // asking whether the image is 256-colour.
            ret = 1;
            _tex_tbl[tex_idx] = null;
            System.GC.Collect();
            sleep(-1);
            if (Java.IApplication.DebugMode()) {
                Java.Log.debug("i3d_makeTexture tex_idx=" + tex_idx + "は256色？");
            }
            return ret;
        }
        return ret;
    }

    //-----------------------------------------------------------------------------
    // 行列を単位行列にする
    //-----------------------------------------------------------------------------
    static void mat_setIdentity(Java.AffineTrans m) {
        m.setIdentity();
    }

    static void set_enableLight(bool flg) {
        off3d.enableLight(flg);
    }
    /// <summary>
    /// Negative width or height is raised to 0 before reaching off3d, so (10, 20, -5, 30) becomes
    /// (10, 20, 0, 30); x and y pass through unchanged.
    /// </summary>
    static void set_setClipRect3D(int x, int y, int width, int height) {
        if (width < 0) {
            width = 0;
        }
        if (height < 0) {
            height = 0;
        }
        off3d.setClipRect3D(x, y, width, height);
	}
	
	static void set_setScreenCenter(int cx, int cy)
	{
		off3d.setScreenCenter(cx, cy); 
	}

	/// <summary>
	/// Hands tex to off3d and then selects texture 0 within it.
	/// </summary>
	static void set_setPrimitiveTextureArray(Java.Texture tex)
	{
		off3d.setPrimitiveTextureArray(tex); 
		off3d.setPrimitiveTexture(0); //ここでセット(ループにはいる寸前まではここは不要)
	}
    
    /// <summary>
    /// Reads a little-endian 16-bit value from buff[pos] and buff[pos + 1], so pos + 1 has to be
    /// inside buff. Both bytes are unsigned, and the cast to short restores the sign: 0x34, 0x12
    /// gives 0x1234, and 0xFF, 0xFF gives -1.
    /// </summary>
    short get_s_data_buff(byte[] buff,int pos) {
        int aho = (int)(buff[pos] & 0xff) + (buff[pos + 1] << 8);
        return (short)aho;
    }

    /// <summary>
    /// Integer sine read from sin90_tbl, which needs entries 0 to 90; the result keeps the table's
    /// scale, with its sign taken from rsin. A single wrap brings ang into 0 to 359, so inputs from
    /// -360 to 719 work. Angles above 180 are shifted down by 180 and negated, and angles from 91
    /// to 180 are mirrored to 180 - ang. Example: 210 becomes 30 with sign -1, giving
    /// -sin90_tbl[30], and 135 reads sin90_tbl[45].
    /// </summary>
    static int sin_get(int ang) {
        int rsin = 1;

        if (ang < 0) {
            ang += 360;
        }
        else if (ang >= 360) {
            ang -= 360;
        }

        if (ang > 180) {
            ang -= 180;
            rsin = -1;
        }

        if (ang <= 90) {

            rsin *= sin90_tbl[ang];

        }
        else if (ang <= 180) {
            rsin *= sin90_tbl[180 - ang];
        }
        return rsin;
    }

    //-------------------------------------------
    // cosを取得
    //-------------------------------------------
    static int cos_get(int ang) {

        // Uses cos(a) = sin(90 - a), adding 360 once when the difference is negative. Example: 120
        // gives -30, then 330, which sin_get turns into 150 with sign -1 to return -sin90_tbl[30].
        ang = 90 - ang;

        if (ang < 0) {
            ang += 360;
        }
        return sin_get(ang);
    }

    /// <summary>
    /// Integer square root by the iteration r = (a / r + r) / 2, with a fixed at the input minus
    /// one and the input as the first guess; the loop stops once r no longer drops. Traces: 17
    /// gives a = 16 and guesses 8, 5, 4, 4, returning 4; 10 gives 5, 3, 3, returning 3. Inputs of 1
    /// or less skip the loop and come back unchanged.
    /// </summary>
    static int get_sqrt(long /*unsigned long*/ r) {
		long	/*unsigned long*/		a ;
		long	/*unsigned long*/		b ;
		long	/*unsigned long*/		t ;
		
		a = r - 1;
		if (a  > 0)
		{
			do
			{
				b = r;
				t = b;
				r = ((a / r) + r) / 2;
			}while (t > r);
		}
		return (int)r;
    }

    static int abs(int num) {
        if (num < 0) {
            num *= -1;
        }
        return num;
    }

    /// <summary>
    /// Multiplies two 16.16 fixed-point numbers by shifting the 64-bit product right 16 bits and
    /// truncating it to int. For example, 1.5 (98304) times 2.0 (131072) gives 196608, which is
    /// 3.0.
    /// </summary>
    static int fixmul(long x, long y) {
        long r = (x * y) >> 16;
        return (int)r;
    }

    /// <summary>
    /// Divides in 16.16 fixed point by shifting x up 16 bits before the division. For example, 3.0
    /// (196608) over 2.0 (131072) gives 98304, which is 1.5. A y of 0 throws DivideByZeroException.
    /// </summary>
    static int fixdiv(long x, long y) {
        return (int)((x << 16) / y);
    }

    /// <summary>
    /// The body is empty, so every media event delivered here is ignored.
    /// </summary>
    public void mediaAction(Java.MediaPresenter source, int type, int param) {

    }

    /// <summary>
    /// Moves x left by half the string's width in the current font, then applies the same offsets
    /// as drawString, so x marks the string's center. A string 40 wide at x = 100 starts at 80 plus
    /// offWidth.
    /// </summary>
    static void drawStringCenter(string str, int x, int y) {
        x -= font_now.stringWidth(str) / 2;
        off.drawString(str, x + offWidth, y + fonty + offHeight + str_offHeight);
    }


    /// <summary>
    /// Moves x left by the full string width, so x marks where the string ends.
    /// </summary>
    static void drawStringRight(string str, int x, int y) {
        x -= font_now.stringWidth(str);
        off.drawString(str, x + offWidth, y + fonty + offHeight + str_offHeight);
    }
    /// <summary>
    /// All three string helpers add offWidth, offHeight, fonty and str_offHeight in the same way. A
    /// change to these offsets has to be made in all three to keep left, centered and right-aligned
    /// text lined up.
    /// </summary>
    static void drawString(string str, int x, int y) {
        off.drawString(str, x + offWidth, y + fonty + offHeight + str_offHeight);
    }
}

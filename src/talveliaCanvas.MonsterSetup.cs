/*
 * Builds the enemy line-up for a battle and loads each enemy's data. monster_group_set installs
 * monster_group_tbl, a jagged table of group rows, and must run before monster_set, which reads
 * it. monster_set fills up to six slots of mon_grp_tbl with monster ids in one of three ways: a
 * weighted random draw for area-map rows, one given id, or a copied fixed row. On a battle retry
 * it reuses the saved line-up. It then copies each present id's stat row into monster_dat_tbl and
 * reads that id's trailing shorts from the "set" resource held in any_buff. monster_set_skl
 * re-reads only those shorts for one id into monster_dat_keep_tbl.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
//
public partial class talveliaCanvas : MonoBehaviour
{
    //==========================================================
    //
    private void monster_group_set()
    {
        // Rows 0 to 59 each have eight columns. Columns 0 to 3 are candidate monster ids, with -1
        // meaning no monster. Column 4 is the minimum and column 5 the maximum number to draw.
        // Column 6 is an id whose count is capped, and column 7 is that cap; -1 in either means no
        // cap. The rows from 60 on hold one to four ids each, and monster_set copies them
        // unchanged. Every id stored here is used as a row index into monster_dat_tbl_local and
        // into the per-monster block of the "set" data.
        short[][] monster_group_local_tbl = 
        {
            new short[] {   30,   100,    70,	-1,  1,  1,	 -1,  -1 },
            new short[] {   85,   110,    35,	40,  1,  2,  -1,  -1 },
            new short[] {   31,   105,    55,	50,  1,  3,	 50,   1 },
            new short[] {  101,    75,    90,	145, 2,  3, 145,   1 },
            new short[] {  180,   185,   160, 170,	 1,  3, 170,   1 },
            new short[] {  132,    80,    95,	-1,  2,  4,	 95,   2 },
            new short[] {  181,   186,   200, -1,	 2,  3,  -1,  -1 },
            new short[] {  152,    36,   140,	45,  2,  4,	140,   1 },
            new short[] {  115,   120,   106,	125, 2,  3, 125,   2 },
            new short[] {   37,    56,    60,	-1,  2,  4,	 -1,  -1 },
            new short[] {  116,   121,   111, 151,	 2,  3, 151,   1 },
            new short[] {   32,    41,    46,  51,	 2,  4,  51,   1 },
            new short[] {   71,    91,   102, 112,	 1,  3, 112,   1 },
            new short[] {  136,   146,    66,	61,  2,  4,	 61,   1 },
            new short[] {   43,    97,    63,  81,	 2,  3,	 81,   1 },
            new short[] {  156,   161,   171, 165,	 2,  3, 165,   1 },
            new short[] {  175,   182,   201, 191,	 2,  4, 191,   1 },
            new short[] {  118,   126,   163, 177,	 2,  3,	 -1,  -1 },
            new short[] {  183,   187,   202,	-1,  2,  4,	 -1,  -1 },
            new short[] {  154,   141,    -1,	-1,  1,  2,	 -1,  -1 },
            new short[] {  133,   137,   144, 167,	 2,  3,	 -1,  -1 },
            new short[] {   42,    47,    57,  62,	 2,  3,	 62,   1 },
            new short[] {   67,    52,    38, 113,	 2,  3, 113,   1 },
            new short[] {  162,   172,   157, 142,	 2,  4, 142,   1 },
            new short[] {   88,    93,    98,	-1,  2,  4,	 -1,  -1 },
            new short[] {  153,   176,   166, 196,	 2,  4, 196,   1 },
            new short[] {   73,    78,    83,	-1,  2,  4,  -1,  -1 },
            new short[] {   84,    99,    54,  69,	 2,  3,  -1,  -1 },
            new short[] {   34,    39,    58,	-1,  2,  4,  -1,  -1 },
            new short[] {  158,   168,   173, 178,	 2,  3,	 -1,  -1 },
            new short[] {   33,    74,   103, 149,	 2,  4, 149,   1 },
            new short[] {  194,   189,   184,	-1,  2,  3,	 64,   2 },
            new short[] {   87,   164,   174,	-1,  2,  4,	 -1,  -1 },
            new short[] {  188,   204,    -1,	-1,  2,  4,	 -1,  -1 },
            new short[] {  190,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {  195,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {   65,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {  143,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {  151,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {  192,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {   49,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {  197,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {  199,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {  107,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {  111,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {  120,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {  108,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {  122,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {  110,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {  114,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {  117,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {  123,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {  119,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {  125,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {  121,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {  109,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {  112,	   -1,    -1,	-1,  1,  1,	 -1,  -1 },
            new short[] {  219,	  219,   219,	-1,  1,  3,	 -1,  -1 },
            new short[] {   30,	  30,	 30,	-1,  1,  1,	 -1,  -1 },
            new short[] {   30,	  30,	 30,	-1,  1,  1,	 -1,  -1 },
            new short[] {  205,	   -1,	 -1,	206},
            new short[] {  207,	  207,	207,	-1},
            new short[] {  208,	   -1,	 -1,	-1},
            new short[] {  210,	  210,	209,	-1},
            new short[] {	0},
            new short[] {	1},
            new short[] {  105,	  105,	 -1,	2},
            new short[] {  211,	  211,	 -1,	3},
            new short[] {	4},
            new short[] {	5,	  5,	 5,	5},
            new short[] {	6},
            new short[] {	7},
            new short[] {	8},
            new short[] {	9},
            new short[] {  159,	  159,	 10,	-1},
            new short[] {	11,	  -1,	 -1,	-1},
            new short[] {	26,	  12,	 -1,	-1},
            new short[] {	13,	  -1,	 -1,	-1},
            new short[] {	14,	  -1,	 -1,	-1},
            new short[] {	15,	  -1,	 -1,	-1},
            new short[] {	48,	  -1,	 -1,	-1},
            new short[] {   37,    56,    60,	-1},
            new short[] {  116,   121,   111,	151},
            new short[] {   32,    41,    46,	 51},
            new short[] {   86,    86,    96,	 16},
            new short[] {  175,   182,   201, 191},
            new short[] {  118,   126,   163,	 177},
            new short[] {  183,   187,   202,	 192},
            new short[] {   79,    94,   108, 155},
            new short[] {   42,    47,    57,	62},
            new short[] {   67,    52,    38, 113},
            new short[] {  153,   176,   166, 196},
            new short[] {  193,   198,    -1,	19},
            new short[] {   73,    78,    83,	-1},
            new short[] {  162,   172,   157,   142},
            new short[] {   84,    99,    54,	 69},
            new short[] {   20,	   -1,	 -1,  21},
            new short[] {  158,   168,   173, 178},
            new short[] {   33,    74,   103, 149},
            new short[] {  194,   189,   184,	 -1},
            new short[] {  104,   107,   117, 119},
            new short[] {  188,   204,   199, -1},
            new short[] {  122,   123,   124, 127},
            new short[] {   72,    76,    77,  82},
            new short[] {  18,	   -1,	 -1,  22},
            new short[] {  23,	   -1,	 -1,  -1},
            new short[] {  24,	   -1,	 -1,  -1},
            new short[] {	27,	   25,	 -1,  -1},
            new short[] {  212,	   -1,	 -1,  -1},
            new short[] {  213,	   -1,	 -1,  -1},
            new short[] {  214,	   -1,	 -1,  -1},
            new short[] {  215,	   -1,	 -1,  -1},
            new short[] {  216,	   -1,	 -1,  -1},
            new short[] {  217,	   -1,	 -1,  -1},
            new short[] {  218,	   -1,	 -1,  -1},

        };
        //
        int    i, ms1;
        //
        //	モンスターデータのテーブルの生成
        //
        ms1 = monster_group_local_tbl.Length;
        monster_group_tbl = new short[ms1][];
        for(i = 0; i < ms1; i++){
            monster_group_tbl[i] = new short[(int)monster_group_local_tbl[i].Length];
        }
        //
        monster_group_tbl      = monster_group_local_tbl;
    }
    //
    //------------------------------------------------------------
    //
    /*
        @param	tbl_idx		エリアマップから呼ぶ場合と
                        戦闘場面から呼ぶ場合とで初期化方法が異なる
        @param	mode		0:エリアマップ
                                1:戦闘場面（初期化時）
                                2:戦闘場面（通常時）
    */
    //
    private void    monster_set(int tbl_idx, int mode)
    {
        // Indexed by monster id, as gid in the enemy setup loop. All five columns of a row are
        // copied into monster_dat_tbl, and column 2 also becomes the enemy's level in btl_emy_lv.
        short[][] monster_dat_tbl_local =
        {
            new short[] {15, 1, 100, -1, 0},
            new short[] {16, 1, 100, -1, 0},
            new short[] {17, 1, 100, -1, 0},
            new short[] {18, 1, 100, -1, 0},
            new short[] {19, 1, 100, -1, 0},
            new short[] {519, 0, 100, -1, 0},
            new short[] {775, 0, 100, -1, 0},
            new short[] {271, 1, 100, -1, 0},
            new short[] {18, 1, 100, -1, 0},
            new short[] {275, 1, 100, -1, 0},
            new short[] {521, 0, 100, -1, 0},
            new short[] {20, 1, 100, -1, 0},
            new short[] {21, 6, 100, -1, 0},
            new short[] {531, 1, 100, -1, 0},
            new short[] {273, 1, 100, -1, 0},
            new short[] {1024, 0, 100, -1, 0},
            new short[] {1032, 0, 100, -1, 0},
            new short[] {512, 0, 100, -1, 0},
            new short[] {787, 1, 100, -1, 0},
            new short[] {529, 1, 100, -1, 0},
            new short[] {528, 1, 100, -1, 0},
            new short[] {784, 1, 100, -1, 0},
            new short[] {785, 1, 100, -1, 0},
            new short[] {787, 1, 100, -1, 0},
            new short[] {1, 0, 100, -1, 0},
            new short[] {277, 6, 100, -1, 0},
            new short[] {0, 6, 100, -1, 0},
            new short[] {0, 6, 100, -1, 0},
            new short[] {0, 0, 100, -1, 0},
            new short[] {0, 0, 100, -1, 0},
            new short[] {0, 0, 1, -1, 0},
            new short[] {256, 0, 7, -1, 0},
            new short[] {512, 0, 26, -1, 0},
            new short[] {768, 0, 79, -1, 0},
            new short[] {1024, 0, 72, -1, 0},
            new short[] {0, 0, 5, -1, 0},
            new short[] {256, 0, 16, -1, 0},
            new short[] {512, 0, 21, -1, 0},
            new short[] {768, 0, 55, -1, 0},
            new short[] {1024, 0, 73, -1, 0},
            new short[] {1, 0, 5, -1, 0},
            new short[] {257, 0, 25, -1, 0},
            new short[] {513, 0, 52, -1, 0},
            new short[] {769, 0, 33, -1, 0},
            new short[] {1025, 0, 99, -1, 0},
            new short[] {1, 0, 17, -1, 0},
            new short[] {257, 0, 25, -1, 0},
            new short[] {513, 0, 52, -1, 0},
            new short[] {769, 0, 99, -1, 0},
            new short[] {1025, 0, 99, -1, 0},
            new short[] {1, 0, 8, -1, 0},
            new short[] {257, 0, 26, -1, 0},
            new short[] {513, 0, 57, -1, 0},
            new short[] {769, 0, 99, -1, 0},
            new short[] {1025, 0, 99, -1, 0},
            new short[] {2, 0, 8, -1, 0},
            new short[] {258, 0, 20, -1, 0},
            new short[] {514, 0, 53, -1, 0},
            new short[] {770, 0, 74, -1, 0},
            new short[] {1026, 0, 99, -1, 0},
            new short[] {2, 0, 20, -1, 0},
            new short[] {258, 0, 32, -1, 0},
            new short[] {514, 0, 54, -1, 0},
            new short[] {770, 0, 33, -1, 0},
            new short[] {1026, 0, 99, -1, 0},
            new short[] {2, 0, 21, -1, 0},
            new short[] {258, 0, 31, -1, 0},
            new short[] {514, 0, 56, -1, 0},
            new short[] {770, 0, 99, -1, 0},
            new short[] {1026, 0, 71, -1, 0},
            new short[] {3, 0, 3, -1, 0},
            new short[] {259, 0, 27, -1, 0},
            new short[] {515, 0, 99, -1, 0},
            new short[] {771, 0, 63, -1, 0},
            new short[] {1027, 0, 70, -1, 0},
            new short[] {3, 0, 9, -1, 0},
            new short[] {259, 0, 99, -1, 0},
            new short[] {515, 0, 99, -1, 0},
            new short[] {771, 0, 63, -1, 0},
            new short[] {1027, 0, 99, -1, 0},
            new short[] {3, 0, 13, -1, 0},
            new short[] {259, 0, 34, -1, 0},
            new short[] {515, 0, 99, -1, 0},
            new short[] {771, 0, 64, -1, 0},
            new short[] {1027, 0, 69, -1, 0},
            new short[] {4, 0, 4, -1, 0},
            new short[] {260, 0, 99, -1, 0},
            new short[] {516, 0, 99, -1, 0},
            new short[] {772, 0, 67, -1, 0},
            new short[] {1028, 0, 99, -1, 0},
            new short[] {4, 0, 10, -1, 0},
            new short[] {260, 0, 27, -1, 0},
            new short[] {516, 0, 99, -1, 0},
            new short[] {772, 0, 67, -1, 0},
            new short[] {1028, 0, 99, -1, 0},
            new short[] {4, 0, 14, -1, 0},
            new short[] {260, 0, 99, -1, 0},
            new short[] {516, 0, 34, -1, 0},
            new short[] {772, 0, 68, -1, 0},
            new short[] {1028, 0, 69, -1, 0},
            new short[] {5, 0, 2, -1, 0},
            new short[] {261, 0, 9, -1, 0},
            new short[] {517, 0, 28, -1, 0},
            new short[] {773, 0, 78, -1, 0},
            new short[] {1029, 0, 99, -1, 0},
            new short[] {5, 0, 7, -1, 0},
            new short[] {261, 0, 19, -1, 0},
            new short[] {517, 0, 99, -1, 0},
            new short[] {773, 0, 99, -1, 0},
            new short[] {1029, 0, 99, -1, 0},
            new short[] {5, 0, 4, -1, 0},
            new short[] {261, 0, 24, -1, 0},
            new short[] {517, 0, 29, -1, 0},
            new short[] {773, 0, 58, -1, 0},
            new short[] {1029, 0, 99, -1, 0},
            new short[] {6, 0, 18, -1, 0},
            new short[] {262, 0, 22, -1, 0},
            new short[] {518, 0, 99, -1, 0},
            new short[] {774, 0, 41, -1, 0},
            new short[] {1030, 0, 99, -1, 0},
            new short[] {6, 0, 18, -1, 0},
            new short[] {262, 0, 22, -1, 0},
            new short[] {518, 0, 99, -1, 0},
            new short[] {774, 0, 99, -1, 0},
            new short[] {1030, 0, 99, -1, 0},
            new short[] {6, 0, 19, -1, 0},
            new short[] {262, 0, 41, -1, 0},
            new short[] {518, 0, 99, -1, 0},
            new short[] {774, 0, 99, -1, 0},
            new short[] {1030, 0, 99, -1, 0},
            new short[] {7, 0, 99, -1, 0},
            new short[] {263, 0, 99, -1, 0},
            new short[] {519, 0, 13, -1, 0},
            new short[] {775, 0, 49, -1, 0},
            new short[] {1031, 0, 99, -1, 0},
            new short[] {7, 0, 99, -1, 0},
            new short[] {263, 0, 30, -1, 0},
            new short[] {519, 0, 49, -1, 0},
            new short[] {775, 0, 99, -1, 0},
            new short[] {1031, 0, 99, -1, 0},
            new short[] {8, 0, 16, -1, 0},
            new short[] {264, 0, 48, -1, 0},
            new short[] {520, 0, 66, -1, 0},
            new short[] {776, 0, 23, -1, 0},
            new short[] {1032, 0, 50, -1, 0},
            new short[] {8, 0, 10, -1, 0},
            new short[] {264, 0, 30, -1, 0},
            new short[] {520, 0, 99, -1, 0},
            new short[] {776, 0, 99, -1, 0},
            new short[] {1032, 0, 80, -1, 0},
            new short[] {9, 0, 99, -1, 0},
            new short[] {265, 0, 99, -1, 0},
            new short[] {521, 0, 16, -1, 0},
            new short[] {777, 0, 60, -1, 0},
            new short[] {1033, 0, 47, -1, 0},
            new short[] {9, 0, 99, -1, 0},
            new short[] {265, 0, 35, -1, 0},
            new short[] {521, 0, 65, -1, 0},
            new short[] {777, 0, 75, -1, 0},
            new short[] {1033, 0, 99, -1, 0},
            new short[] {10, 0, 12, -1, 0},
            new short[] {266, 0, 35, -1, 0},
            new short[] {522, 0, 65, -1, 0},
            new short[] {778, 0, 43, -1, 0},
            new short[] {1034, 0, 84, -1, 0},
            new short[] {10, 0, 37, -1, 0},
            new short[] {266, 0, 61, -1, 0},
            new short[] {522, 0, 50, -1, 0},
            new short[] {778, 0, 75, -1, 0},
            new short[] {1034, 0, 99, -1, 0},
            new short[] {11, 0, 12, -1, 0},
            new short[] {267, 0, 36, -1, 0},
            new short[] {523, 0, 66, -1, 0},
            new short[] {779, 0, 76, -1, 0},
            new short[] {1035, 0, 86, -1, 0},
            new short[] {11, 0, 38, -1, 0},
            new short[] {267, 0, 61, -1, 0},
            new short[] {523, 0, 42, -1, 0},
            new short[] {779, 0, 77, -1, 0},
            new short[] {1035, 0, 99, -1, 0},
            new short[] {12, 0, 11, -1, 0},
            new short[] {268, 0, 15, -1, 0},
            new short[] {524, 0, 38, -1, 0},
            new short[] {780, 0, 44, -1, 0},
            new short[] {1036, 0, 82, -1, 0},
            new short[] {12, 0, 11, -1, 0},
            new short[] {268, 0, 15, -1, 0},
            new short[] {524, 0, 44, -1, 0},
            new short[] {780, 0, 99, -1, 0},
            new short[] {1036, 0, 81, -1, 0},
            new short[] {13, 1, 14, -1, 0},
            new short[] {269, 1, 40, -1, 0},
            new short[] {525, 1, 46, -1, 0},
            new short[] {781, 1, 99, -1, 0},
            new short[] {1037, 1, 83, -1, 0},
            new short[] {13, 1, 17, -1, 0},
            new short[] {269, 1, 62, -1, 0},
            new short[] {525, 1, 99, -1, 0},
            new short[] {781, 1, 99, -1, 0},
            new short[] {1037, 1, 90, -1, 0},
            new short[] {14, 0, 16, -1, 0},
            new short[] {270, 0, 39, -1, 0},
            new short[] {526, 0, 45, -1, 0},
            new short[] {782, 0, 99, -1, 0},
            new short[] {1038, 0, 87, -1, 0},
            new short[] {9, 0, 1, -1, 0},
            new short[] {265, 0, 1, -1, 0},
            new short[] {7,   0,   1,    -1, 0},
            new short[] {6,   0,   1,    -1, 0},
            new short[] {521, 0, 1, -1, 0},
            new short[] {265, 0, 1, -1, 0},
            new short[] {7,   0,   1,    -1, 0},
            new short[] {4,   0,   1,    -1, 0},
            new short[] {10,  0,   1,    -1, 0},
            new short[] {3,   0,   1,    -1, 0},
            new short[] {8,   0,   1,    -1, 0},
            new short[] {6,   0,   1,    -1, 0},
            new short[] {0,   0,   1,    -1, 0},
            new short[] {9,   0,   1,    -1, 0},
            new short[] {512, 0, 100, -1, 0},
            new short[] {0, 0, 1, -1, 0},
        };
        //
        int        i,  j,  n1, n2, n3, mjch, m1, m2, gid;
        //
        short[]    skl_tmp = new short[9];
        // Holds the number of distinct ids recorded in skl_tmp and is also the next free index
        // there. A placed trap raises it too. The trap rule below allows a trap only while it is
        // under 3.
        byte    skl_miminum = 0;
        //
        //
        for(i = 0; i < 6; i++){
            // Empty slots must be -1, because the enemy setup loop skips any slot whose id is
            // negative. Without this reset, ids left over from an earlier call would be loaded
            // again.
            mon_grp_tbl[i] = -1;
            mon_set_area_tbl[i] = -1;
        }
        // The slot offset is zero in every branch here. After the "set" header is read, n1 is
        // reused as the number of shorts stored per monster.
        n1 = 0;
        //
        if(mode == 0 && tbl_idx < 60){				//	エリアマップから
            //
            //	出現数決定
            //
            if(monster_group_tbl[tbl_idx][5] == monster_group_tbl[tbl_idx][4]){
                // When the minimum and maximum are equal, that number is used directly and no
                // random value is drawn.
                mjch = monster_group_tbl[tbl_idx][5];
            }
            else{
                // Picks a count between the minimum (column 4) and the maximum (column 5),
                // inclusive. For row 1, with min 1 and max 2, this is srnd() % 2 + 1, giving 1 or
                // 2 monsters.
                mjch = srnd() % (monster_group_tbl[tbl_idx][5] - monster_group_tbl[tbl_idx][4] + 1)
                + monster_group_tbl[tbl_idx][4];
            }
            //
            //
            //	モンスターセット
            //
            m1 = monster_group_tbl[tbl_idx][6];
            // m2 counts how many copies of the capped id have been placed so far. n3 counts every
            // draw, including rejected ones, so the loop below can give up.
            m2 = 0;
            n3 = 0;
            //
            for(i = 0; i < mjch; ){
                //
                n2 = srnd() % 100;
                //
                if(n2 < 40){
                    // With n2 from 0 to 99, column 0 is chosen 40% of the time, column 1 26%,
                    // column 2 24% and column 3 the remaining 10%. A -1 drawn here fills no slot
                    // and leaves i unchanged, so the slot is drawn again.
                    mon_grp_tbl[i + n1] = monster_group_tbl[tbl_idx][0];
                }
                else if(n2 < 66){
                    mon_grp_tbl[i + n1] = monster_group_tbl[tbl_idx][1];
                }
                else if(n2 < 90){
                    mon_grp_tbl[i + n1] = monster_group_tbl[tbl_idx][2];
                }
                else{
                    mon_grp_tbl[i + n1] = monster_group_tbl[tbl_idx][3];
                }
                //
                if(mon_grp_tbl[i + n1] != (-1)){
                    // When the drawn id is the capped id in column 6, it is kept only while fewer
                    // than column 7 copies have been placed. Past the cap, i is not advanced and
                    // the slot is redrawn. For row 2 (31,105,55,50,1,3,50,1), id 50 can appear at
                    // most once among the one to three monsters.
                    if(m1 != (-1)	&& monster_group_tbl[tbl_idx][7] != (-1)	&& m1 == mon_grp_tbl[i + n1]){
                        if(m2 < monster_group_tbl[tbl_idx][7]){
                            //
                            for(j = 0;j < 9;j++){
                                // Searches skl_tmp for the id so that each distinct kind is
                                // recorded only once. Reaching j = 9 means the id was not found.
                                if(skl_tmp[j] == mon_grp_tbl[i + n1]){
                                    break;
                                }
                            }
                            //
                            if(j >= 9){
                                // Records a new kind and advances the distinct-kind count.
                                skl_tmp[skl_miminum++] = mon_grp_tbl[i + n1];
                            }
                            //
                            m2++;
                            i++;
                        }
                    }
                    else{
                        //
                        for(j = 0;j < 9;j++){
                            // Same distinct-kind check as in the capped branch, for ids that have
                            // no cap.
                            if(skl_tmp[j] == mon_grp_tbl[i + n1]){
                                break;
                            }
                        }
                        //
                        if(j >= 9){
                            // Records a new kind and advances the distinct-kind count.
                            skl_tmp[skl_miminum++] = mon_grp_tbl[i + n1];
                        }
                        //
                        i++;
                    }
                }
                // Counts every pass through the loop, whether or not a slot was filled. This
                // bounds the retries when -1 entries or the cap keep rejecting draws.
                n3++;
                //
                if(n3 > 200){
                    // After 201 draws without finishing, the loop gives up. It writes id 30 into
                    // the first slot, counts one more monster and leaves the loop.
                    mon_grp_tbl[0 + n1] = 30;
                    i++;
                    break;
                }
            }
            //
            //	トラップ
            //
            if(i < 5){
                // A trap can be added only when there are two to four monsters and fewer than
                // three distinct kinds. Even then the chance is 25%, and haichi_kibako_idx must
                // return a non-negative index.
                if(skl_miminum < 3){
                    if(i > 1){
                        if(srnd() % 100 < 25){
                            //
                            mjch = haichi_kibako_idx();
                            //
                            if(mjch >= 0){
                                // The trap is stored as index + 999, plus another 5 with a further
                                // 25% chance. For example, index 2 gives 1001, or 1006. It takes
                                // the next free slot and also counts as a kind.
                                mjch        += 999;
                                //
                                if(srnd() % 100 < 25){
                                    mjch    += 5;
                                }
                                //
                                mon_grp_tbl[i + n1] = (short)mjch;
                                i++;
                                skl_miminum++;
                            }
                        }
                    }
                }
            }
            //
        }
        else if(mode == 1){			//	戦闘場面から（初期化時）
            // Mode 1 places tbl_idx itself as the only monster id; it is not a row of the group
            // table.
            mon_grp_tbl[0] = (short)tbl_idx;
        }
        else{						//	戦闘場面から（通常時）
            // This branch runs for mode 2 and also for mode 0 with tbl_idx of 60 or more. It
            // copies the row's entries unchanged, so -1 entries stay as empty slots.
            for(i = 0; i < monster_group_tbl[tbl_idx].Length; i++){
                mon_grp_tbl[i + n1] = monster_group_tbl[tbl_idx][i];
            }
        }
        //	「set」ファイルからキャラクター設定データ読込
        //
        j = res_data_read2("set" ,ref any_buff, 0, 191, 0, 0);
        //
        i = ((int)any_buff[1] & 255) << 8 | ((int)any_buff[0] & 255);
        // The "set" data starts with two little-endian shorts. The second one, in bytes 2 and 3,
        // is the number of shorts stored per monster. The first is placed in i, which the loops
        // below overwrite.
        n1 = ((int)any_buff[3] & 255) << 8 | ((int)any_buff[2] & 255);
        //
        //	リトライ時は保存したモンスターを使う
        if(btl_retry_flg == 1){
            // On a retry, the line-up saved by the previous call replaces the one just chosen.
            // This means the random draw above is discarded, and the same enemies, including any
            // trap value, come back.
            for(i = 0; i < 6; i++){
                mon_grp_tbl[i] = mon_grp_tbl_save[i];
            }
        }
        else{
            for(i = 0; i < 6; i++){
                // Saves the new line-up so that a later retry can restore exactly these six slots.
                mon_grp_tbl_save[i] = mon_grp_tbl[i];
            }
        }
        //	敵設定
        n3 = 0;
        // Compacts the present ids into consecutive rows of monster_dat_tbl and btl_emy_lv, using
        // n3 as the row counter. For example, the slots {50, -1, 31} fill rows 0 and 1. Rows past
        // the final n3 keep whatever they held before.
        for(i = 0; i < 6; i++){
            gid = mon_grp_tbl[i];
            if(gid >= 0){
                //
                for(m1=0;m1<=4;m1++){
                    // Copies all five columns of the monster's stat row.
                    monster_dat_tbl[n3][m1] = monster_dat_tbl_local[gid][m1];
                }
                //
                btl_emy_lv[n3] = (byte)monster_dat_tbl_local[gid][2];
                //
                for(m1=0; m1<n1; m1++){
                    // Each monster's block starts after the 4-byte header and is n1 shorts long.
                    // For gid 3 and n1 = 4, the first short is at byte 4 + 12 * 2 = 28, and the
                    // next at 30.
                    j = 4 + (gid * n1 + m1) * 2;
                    // Joins the two bytes low byte first and stores them from column 5 on. Because
                    // of the cast to short, values of 32768 or more become negative.
                    monster_dat_tbl[n3][5 + m1] = (short)(((int)any_buff[j + 1] & 255) << 8 | (int)any_buff[j] & 255);
                }
                // Advances only for slots that held an id, so n3 ends as the number of enemies
                // loaded.
                n3++;
            }
        }
    }
    //
    //	モンスターのスキルデータだけ設定しなおす
    //		あばれる後などに使用するため。
    //
    //
    private void    monster_set_skl(int mon_no)
    {
        // Rebuilds only the per-monster shorts for one id, using the same "set" layout as
        // monster_set. Columns 0 to 4 of monster_dat_keep_tbl are left as they were.
        int        i, j, k, n1;
        //
        //
        //	「set」ファイルからキャラクター設定データ読込
        //
        i = res_data_read2("set" ,ref any_buff, 0, 191, 0, 0);
        //
        j = ((int)any_buff[1] & 255) << 8 | ((int)any_buff[0] & 255);
        // The per-monster short count comes from header bytes 2 and 3, low byte first. The first
        // header short is read into j and not used again.
        n1 = ((int)any_buff[3] & 255) << 8 | ((int)any_buff[2] & 255);
        //
        //
        for(k=0;k<n1;k++){
            // Same layout as in monster_set: byte 4 + (mon_no * n1 + k) * 2, one little-endian
            // short per skill.
            i = 4 + ((mon_no * n1 + k) << 1);
            // Each short is written from column 5 on, the same columns monster_set fills in
            // monster_dat_tbl. Here it goes into the single row monster_dat_keep_tbl.
            monster_dat_keep_tbl[5 + k] = (short)(((int)any_buff[i + 1] & 255) << 8 | (int)any_buff[i] & 255);
        }
    }
}

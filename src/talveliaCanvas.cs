/*
 * Holds the state of talveliaCanvas, a Unity MonoBehaviour. It starts with integer constants for
 * billing check results, game progress and key check steps. After them come fields for input, map
 * and scroll, warps, battle, scripted movement, messages, effects and item tables. The class
 * declares no methods, only each field's type, starting value and whether the type or one
 * component owns it. Static fields are shared by every instance and keep their values after a
 * component is destroyed, while instance fields start again on each new component. Any field
 * without an initializer starts at 0, false or null.
 */
using UnityEngine;
using Java;

public partial class talveliaCanvas : MonoBehaviour //Canvas
{


	/// <summary>
	/// Error is -1 so it stays outside the valid states 0 to 4, and a plain range check on 0 to 4
	/// can tell it apart.
	/// </summary>
	private const int KCHECK_SUB_TRIAL = 0;           //課金状態  0:ｻﾌﾞｽｸ契約(体験)

	/// <summary>
	/// KCHECK_SUB_NONTRIAL has the value 1, the same as STATUS_GAME_KCHECK and
	/// STATUS_KCHECK_CHECK_SCRATCHPAD. All three are plain ints, so comparing a billing value
	/// against the wrong field still compiles and can match.
	/// </summary>
	private const int KCHECK_SUB_NONTRIAL = 1;        //課金状態  1:ｻﾌﾞｽｸ契約mova_Site_Act(else)

	private const int KCHECK_NONSUB_TRIAL = 2;        //課金状態  2:ｻﾌﾞｽｸ未契約(体験)

	private const int KCHECK_NONSUB_NONTRIAL = 3;     //課金状態  3:ｻﾌﾞｽｸ未契約(else)

	/// <summary>
	/// The billing values run from 0 to 4 with no gap. A new billing state therefore needs 5 or
	/// more, and must not take -1, which KCHECK_ERROR already uses.
	/// </summary>
	private const int KCHECK_SUB_CANCELED = 4;        //課金状態  4:ｻﾌﾞｽｸ契約者で解約手続きを行った(体験)

	/// <summary>
	/// Of the six billing values, this is the only negative one.
	/// </summary>
	private const int KCHECK_ERROR = (-1);            //課金状態  Ｋ－ＣＨＥＣＫ接続エラー時の状態異常.



	/// <summary>
	/// Game progress states run from 0 to 8 and are held in the instance field STATUS_GAME, not in
	/// a static.
	/// </summary>
	private const int STATUS_GAME_INIT 		= 0;	//ゲーム進行状態  ゲーム初期化

	private const int STATUS_GAME_KCHECK 		= 1;	//ゲーム進行状態  Ｋ－ＣＨＥＣＫ確認中

	/// <summary>
	/// Each title state is its billing constant plus 2. KCHECK_SUB_TRIAL 0 pairs with this 2,
	/// KCHECK_NONSUB_NONTRIAL 3 pairs with STATUS_GAME_NONSUBSCRIPT_TITLE 5, and
	/// KCHECK_SUB_CANCELED 4 pairs with STATUS_GAME_SUBSCRIPT_CANCELED 6.
	/// </summary>
	private const int STATUS_GAME_SUBSCRIPT_TITLE_TRIAL 	= 2;	//ゲーム進行状態  ゲーム開始・タイトル表示（ｻﾌﾞｽｸ契約体験用）

	private const int STATUS_GAME_SUBSCRIPT_TITLE 	= 3;	//ゲーム進行状態  ゲーム開始・タイトル表示ｻﾌﾞｽｸ契約(for 体験, else)

	private const int STATUS_GAME_NONSUBSCRIPT_TITLE_TRIAL 	= 4;	//ゲーム進行状態  ゲーム開始・タイトル表示ｻﾌﾞｽｸ未契約者(体験用)

	private const int STATUS_GAME_NONSUBSCRIPT_TITLE 	= 5;	//ゲーム進行状態  ゲーム開始・タイトル表示ｻﾌﾞｽｸ未契約者(else)

	private const int STATUS_GAME_SUBSCRIPT_CANCELED	= 6;	//ゲーム進行状態  ゲーム開始・タイトル表示ｻﾌﾞｽｸ契約者でサブスクリプション期間満了後（バナー表示）

	/// <summary>
	/// The plus-2 pairing fails for the error case. KCHECK_ERROR -1 plus 2 gives 1, which is
	/// STATUS_GAME_KCHECK, while the error game state is 7.
	/// </summary>
	private const int STATUS_GAME_KCHECK_ERROR		= 7;	//ゲーム進行状態  Ｋ－ＣＨＥＣＫ接続エラー発生時

	private const int STATUS_GAME_MAINTENANCE 		= 8;	//ゲーム進行状態  ｟異常発生）停止中

	/// <summary>
	/// Check states share small numbers with the game progress states, so 1 here equals
	/// STATUS_GAME_KCHECK. Compare these only against STATUS_KCHECK, never against STATUS_GAME. 99
	/// sits well above the check states 1 to 3.
	/// </summary>
	private const int STATUS_KCHECK_NOCHECK 		= 99;

	/// <summary>
	/// Values 1 to 3 are the active key check steps. Keep them distinct from STATUS_KCHECK_NOCHECK
	/// (99) so the idle state never matches a step.
	/// </summary>
	private const int STATUS_KCHECK_CHECK_SCRATCHPAD		= 1;	//キー取得チェック状態  ＳＣＲＡＴＣＨＰＡＤ読み込み

	private const int STATUS_KCHECK_CHECK_HTTP		= 2;	//キー取得チェック状態  ＨＴＴＰ通信

	/// <summary>
	/// The check steps are 1, 2 and 3 in a row. Adding 1 to this step gives 4, which names no check
	/// state, because the idle value is 99.
	/// </summary>
	private const int STATUS_KCHECK_CHECK_HTTP_DATE_CHANGE	= 3;	//キー取得チェック状態  ＨＴＴＰ通信（サーバー日付更新のみ）



	//---- 特殊キーか、加速モードか?
	private static bool high_spd_mode = false;
	private static int debBgmBkNo = 0; 	// デバッグ専用 2015/09/30


	/// <summary>
	/// Both are instance strings with no initializer, so each new component starts with them null,
	/// not empty.
	/// </summary>
	private string Key1Str;
	private string Key2Str;
	/// <summary>
	/// Entries are uint so each holds a full unsigned 32-bit value without a sign.
	/// </summary>
	private uint[] crc_table;

	/// <summary>
	/// Static and set to 0 here, so a new component sees whatever count an earlier component left.
	/// </summary>
	private static int joyCnt_set_cnt = 0;
	/// <summary>
	/// Both move targets start at -1 instead of the default 0, so any first stored value, even 0,
	/// differs from the start value.
	/// </summary>
	private static int move_tag_x = -1;			//メニュー移動時連続方向キー入力の最終方向
	private static int move_tag_y = -1;
	private static int move_axis_sw = 0;
	private static int move_axis_change_cnt = 0;
	/// <summary>
	/// This field has no initializer, unlike the counters above it, but as a static int it still
	/// starts at 0.
	/// </summary>
	private static int pause_bgm_wait_cnt;

	/// <summary>
	/// Each inner row holds one map's cells. 20 rows by 16 columns gives 320 entries per map.
	/// </summary>
	private static byte[][] map_data;	//[MAP_OBJECT_Y(20)*MAP_OBJECT_X(16)][Xplay_GetMapNum()]
	/// <summary>
	/// Attributes are short rather than byte, so a cell attribute can go above 255, which map_data
	/// cannot.
	/// </summary>
	private static short[][] map_atr_data;	//[MAP_OBJECT_Y(20)*MAP_OBJECT_X(16)][Xplay_GetMapNum()]
	/// <summary>
	/// sbyte entries range from -128 to 127, so negative values can be stored here, unlike in
	/// map_data.
	/// </summary>
	private static sbyte[][] map_emy_data;	//[MAP_MONSTER_MAX][Xplay_GetMapNum()]
	/// <summary>
	/// Like map_emy_data, neither the outer array nor any inner array is allocated here, so both
	/// fields stay null until assigned.
	/// </summary>
	private static sbyte[][] map_ex_data;	//[MAP_SECRET_MAX][Xplay_GetMapNum()]

	/// <summary>
	/// All map sizes are short, holding -32768 to 32767, and are explicitly 0.
	/// </summary>
	private static short map_put_size_x = 0;
	private static short map_put_size_y = 0;
	private static short map_cel_size = 0;
	private static short map_cel_line_x = 0;
	private static short mini_map_put_size_x = 0;
	private static short mini_map_put_size_y = 0;
	private static short mini_map_pos = 0;
	/// <summary>
	/// A byte wait counter, so it runs from 0 to 255 and wraps to 0 past 255.
	/// </summary>
	private static byte mini_map_wait = 0;
	private static short map_emy_flg;
	private static int map_reload_flg;
	private static int scr_tobi_flg;
	private static int scr_loop_flg;
	private static int scr_x;
	private static int scr_y;
	/// <summary>
	/// The min and max bounds for both axes have the same int type as scr_x and scr_y, so
	/// comparisons between them need no casts.
	/// </summary>
	private static int scr_min_x;
	private static int scr_min_y;
	private static int scr_max_x;
	private static int scr_max_y;
	private static int scr_put_size_x;
	private static int scr_put_size_y;
	private static byte enco_chk_flg;
	private static int scr_put_dot_size_x;
	private static int scr_put_dot_size_y;
	private static int scr_ofs_x;
	private static int scr_ofs_y;
	/// <summary>
	/// This battle offset is the only one without an initializer, but as a static int it starts at
	/// 0 like the four zeroed fields below it.
	/// </summary>
	private static int btl_scr_ofs_x;
	private static int btl_scr_ofs_x_sub = 0;
	private static int btl_scr_ofs_x2 = 0;
	private static int btl_scr_ofs_x3 = 0;
	private static int btl_scr_ofs_spd = 0;
	private static int mini_scr_x;
	private static int mini_scr_y;
	private static int mini_scr_put_size_x;
	private static int mini_scr_put_size_y;
	private static int mini_scr_put_dot_size_x;
	private static int mini_scr_put_dot_size_y;
	/// <summary>
	/// A byte count from 0 to 255. Rows of scr_stop exist only from 0 to Define.SCREEN_STOP_MAX
	/// minus 1, and using an index at or above that length throws IndexOutOfRangeException.
	/// </summary>
	private static byte scr_stop_cnt;
	/// <summary>
	/// Only the outer array of SCREEN_STOP_MAX rows is created here. Each inner row stays null
	/// until it is assigned, so reading one before that throws.
	/// </summary>
	private static short[][] scr_stop = new short[Define.SCREEN_STOP_MAX][];		//[SCREEN_STOP_MAX][SSPS_MAX];
	/// <summary>
	/// Each entry is expected to hold three bytes, so each value is limited to 0 to 255.
	/// </summary>
	private static byte[][] map_worp;					//[MAP_WORP_MAX][3]

	// 新規追加
	private static int v2_scr_idx = 0;
	private static int v2_scr_chr = 0;

	//500ms周期
	private static byte genFlg;
	//300ms周期
	private static byte delFlg;

	private static int genCnt;

	/// <summary>
	/// Both times are int, so millisecond-scale values wrap after about 24 days of uptime.
	/// </summary>
	private static int sysTim;
	/// <summary>
	/// curTim has the same int width as sysTim, so both wrap alike. For example, int.MaxValue plus
	/// 1 becomes int.MinValue, and a difference taken across that point comes out negative.
	/// </summary>
	private static int curTim;

	/// <summary>
	/// Static, so the current phase is shared by every talveliaCanvas instance.
	/// </summary>
	private static int gamPha;
	/// <summary>
	/// gamMod is static like gamPha, so phase and mode are shared together by every instance.
	/// </summary>
	private static int gamMod;
	/// <summary>
	/// An instance field among statics. A new component starts it at 0 even while gamPha and gamMod
	/// keep earlier values.
	/// </summary>
	private int wm_scr_time;

	private static int errNum;

	/// <summary>
	/// Both init flags are false only when the type first loads. A component created later sees
	/// whatever values an earlier one left.
	/// </summary>
	private static bool gamIniFlg = false;
	private static bool gamIniFlg2 = false;
	/// <summary>
	/// Each backup has the same int type as its source field, so saving and restoring takes plain
	/// assignment with no cast.
	/// </summary>
	private static int bk_gamPha;
	private static int bk_bgm;

	private static int reviewDlgTim;

	/// <summary>
	/// These static strings have no initializer, so each starts null rather than empty.
	/// </summary>
	private static string _jump_url;
	private static string _itm_kakin_url;
	private static string _ichk_kakin_url;
	private static string GameAppID;
	private static int kakin_req_flg;
	private static int kakin_ans_flg;
	private static int kakin_cancel_flg;
	private static string _itm_kakin_url_work;
	/// <summary>
	/// Four static bools, all false until assigned.
	/// </summary>
	private static bool _3g_sh_flg;
	private static bool _3g_new_sh_flg;
	private static bool _703sh_903sh_flg;
	private static bool _705P_flg;

	private static int mov_vec;
	private static int mov_joy_old;
	/// <summary>
	/// joy, joyTrg, joyOld and joyCnt are static ints, so input state is shared by every instance
	/// and starts at 0.
	/// </summary>
	private static int joy;
	private static int joyTrg;
	private static int joyOld;
	private static int joyCnt;
	private static int joy_mem;	//デバッグ用

	private static int joy_wait;

	private static int touchSel;
	/// <summary>
	/// Instance field, so each component carries its own copy, unlike the static fields around it.
	/// </summary>
	private string APP_CODE = "YOUR_APP_CODE";

	/// <summary>
	/// A long, so the position can go past int.MaxValue, which is 2147483647.
	/// </summary>
	private long lSCRATCHPAD_POS;
	/// <summary>
	/// Instance bools, so each new component starts with both false, whatever the static fields
	/// hold.
	/// </summary>
	private bool bTrial;
	private bool bSubscription;
	private int iAppli_Type;
	private int iAppli_Date;
	private string strAppcode;
	/// <summary>
	/// Static, unlike the instance strAppcode just above, so this value outlives the component that
	/// set it.
	/// </summary>
	private static string strAccessUrl;
	private static byte trial_end_flg;
	/// <summary>
	/// Game and check states are instance fields. A fresh component starts them at 0, which equals
	/// STATUS_GAME_INIT, while the static flags keep their old values.
	/// </summary>
	private int STATUS_GAME;
	/// <summary>
	/// Starts at 0, which matches none of the check states 1, 2, 3 or 99. Assign it before
	/// comparing.
	/// </summary>
	private int STATUS_KCHECK;
	private static byte taiken_save_flg;
	/// <summary>
	/// From here on, the public static fields can be read and written by any class as
	/// talveliaCanvas.sftKeyNum and so on, with no instance needed.
	/// </summary>
	public static int sftKeyNum;
	public static int sftKeyChg2;
	public static int sftKeyNum2;
	public static byte shpFlg;
	public static byte shpEve;
	public static byte ttlDsp;
	public static byte continueFlg;
	public static byte continueSw;
	public static int continueCnt;
	public static int continueAlertCnt;
	public static byte endFlg;
	public static byte campaignFlg;
	public static short cut_cen_idx;
	public static bool cut_cen_data_flg;
	public static bool map_op_del_flg;
	/// <summary>
	/// A public instance int, so Unity serializes it. A value saved on the component in a scene or
	/// prefab replaces the 0 initializer when it loads. Public static fields are not serialized
	/// this way.
	/// </summary>
	public int btl_pause_flg = 0;

	/// <summary>
	/// Static byte, so this mode is shared across instances and is limited to 0 to 255.
	/// </summary>
	private static byte get_res_mode = 0;
	/// <summary>
	/// Also a static byte that starts at 0, with the same 0 to 255 range as get_res_mode.
	/// </summary>
	private static byte get_res_mode_idx = 0;

	private static int efe_draw_time;
	private static int efe_draw_st_time;
	private static int efe_draw_flg;
	private static int efe_draw_spd;
	private static int efe_draw_next_bg;
	private static int efe_draw_key_wait;
	private static short map_effect_mode;
	private static int key_stat = 0;
	private static int credit_timer = 0;
	private static int credit_idx = 0;
	/// <summary>
	/// Both image indexes are bytes, while credit_timer and credit_idx are ints.
	/// </summary>
	private static byte credit_img_idx = 0;
	private static byte credit_img_idx2 = 0;

	private static sbyte[][] atrWlk;
	/// <summary>
	/// mapNum is a byte from 0 to 255, while fldNum and plaNum are sbyte from -128 to 127. Only the
	/// latter two can hold -1.
	/// </summary>
	public static byte mapNum;
	public static sbyte fldNum;
	public static sbyte plaNum;
	public static byte proPha;
	/// <summary>
	/// pro_fill_ht is a short, while pro_str_idx is an sbyte and can be negative.
	/// </summary>
	public static short pro_fill_ht;
	public static sbyte pro_str_idx;
	private static int shop_all_price;
	private static short have_item_list_max;
	/// <summary>
	/// This private byte differs from the public continueFlg only in case and underscores. The two
	/// are separate fields, so writing one leaves the other unchanged.
	/// </summary>
	private static byte continue_flg;
	/// <summary>
	/// The warp target mixes widths: X, Y and Z are int, worpMap is short, and worpFlg, worpMuki
	/// and worpWalk are byte.
	/// </summary>
	private static byte worpFlg;
	private static int worpPosX;
	private static int worpPosY;
	private static int worpPosZ;
	private static byte worpMuki;
	private static short worpMap;
	private static byte worpWalk;
	/// <summary>
	/// A byte count, so at most 255 warp entries can be counted.
	/// </summary>
	private static byte map_worp_cnt;
	private static byte map_worp_make_flg;
	private static byte help_idx;
	private static int help_sub_idx;
	private static int help_idx_sta;
	/// <summary>
	/// An instance field, unlike the static help indexes around it. A new component starts with
	/// help null while help_idx and help_sub_idx keep their old values.
	/// </summary>
	private string[][] help;
	private static short[][] sav_tmp_dat;
	private static string[][] sav_tmp_dat_name;
	private static byte clr_save_flg;
	private static int scrn_width;
	private static int scrn_height;
	private static short input_chr_no;
	private static byte cur_input_idx;
	private static short name_input_idx;
	private static short name_input_mode;
	private static short name_input_end;
	private static short name_input_csr_x;
	private static short name_input_csr_y;
	/// <summary>
	/// Starts at -1 rather than 0, so an unset value is distinct from index 0.
	/// </summary>
	private static int evt_next_kai = -1;
	private static int evt_time;
	private static int evt_time_max;
	private static byte[][] map_item_max_keep_tbl;
	/// <summary>
	/// Like help, this is an instance string[][]. Unity does not serialize jagged arrays, so it is
	/// null on each new component until assigned.
	/// </summary>
	private string[][] quest_setumei_tbl;
	private static short[][] map_mon_put_dat;
	private static short[][] map_mon_pat_tbl;
	/// <summary>
	/// These four battle tables are instance fields, so they reset with each component, unlike the
	/// static map_mon_ tables above them.
	/// </summary>
	private short[][] monster_dat_tbl;
	private short[][] monster_group_tbl;
	private short[][] emy_wep_tbl;
	private sbyte[][] btl_mon_thk_tbl;
	private byte efe_wait_pha;
	private byte efe_wait_worp_muki;
	private short efe_wait_worp_x;
	private short efe_wait_worp_y;
	private static byte ply_stat_draw_flg;
	private static byte gage_disp_flg;
	private static byte back_draw_cnt;
	private static byte opt_ver_draw_flg;
	private static byte next_msg_se_cansel_wait;
	private static byte light_reset_flg;
	private static byte game_init_flg;
	private static int light_reset_dat;
	private static int crack_flg;
	private static int news_flg;
	private static int skip_soft;
	private static string ver_str;
	private static bool japan;
	/// <summary>
	/// Graphics3D, Font and Thread are held in static fields from the Java namespace. Each field
	/// keeps at most one reference for the whole type and is null until assigned.
	/// </summary>
	private static Java.Graphics3D off3d;
	private static int efe_cam_idx;
	private static int efe_cam_time;
	private static int nearest_mode;
	private static byte color_kye_mode;
	private static short draw_counter;
	private static int logo_idx;
	private static int logo_cnt;
	private static int fade_cnt;
	private static int jingle_num;
	private static int sync_time;
	/// <summary>
	/// These five are instance ints, so each new component starts them at 0.
	/// </summary>
	private int init_flg;
	private int retry_i;
	private int retry_j;
	private int bak_tag_x;
	private int bak_tag_y;
	private static string w_input;
	private static byte ime_flg;
	private static bool cansel_flg;
	/// <summary>
	/// The four long fields are kept together as one state. Seed and reset all four at the same
	/// time.
	/// </summary>
	private static long srnd_x;
	private static long srnd_y;
	private static long srnd_z;
	private static long srnd_w;
	private static int width;
	private static int height;
	private static int map_write_cnt;
	private static int btl_bg_no;
	/// <summary>
	/// An instance bool among static battle state, so it resets to false on each new component.
	/// </summary>
	private bool btl_evt_flg;
	private static int player_walk_end_flg;
	private static short pshChr;
	private static short scr_btl_field;
	private static short btl_back_img_no;
	/// <summary>
	/// An instance byte, so it restarts at 0 with each component.
	/// </summary>
	private byte keep_data_chk_start;
	private static int btl_pha;
	private static int ret_btl_pha_idx;
	/// <summary>
	/// Experience, gold and their bonuses are int, while the skill and proficiency points further
	/// down are short.
	/// </summary>
	private static int btl_get_exp;
	private static int btl_get_gold;
	private static int btl_get_exp_bonus;
	private static int btl_get_gold_bonus;
	private static int btl_effect;
	private static int skillIdxSta;
	private static int moji_time;

	private static bool intFlg;
	private static bool _intEve;

	/// <summary>
	/// An int, unlike the four long srnd_ state fields above.
	/// </summary>
	private static int srnd_num;
	private static int err_flg;
	private static string userCheck;
	/// <summary>
	/// A byte counter, narrower than the int joyCnt, so it wraps from 255 to 0.
	/// </summary>
	private static byte joyCnt_cnt;
	/// <summary>
	/// Starts at -1 so the first real value, including 0, can be told apart from "not yet set".
	/// </summary>
	private static int crl_err_flg = (-1);	//ｊａｖａ側エラーチェック用ｇｌ＿ｌｉｓｔ
	private static Java.Font font_now;
	/// <summary>
	/// The buffer array is not allocated here. tmp_cnt starts at 0 and is a separate int, not the
	/// array's Length.
	/// </summary>
	private static byte[] tmp_buff;
	private static int tmp_cnt;
	private static int k_now_col;
	private static int k_huti_col;
	private static bool now_not_flip_flg;

	private static int fb_jmp_cnt;

	private static int dialogFlg;
	private static int diaTim;

	//*i001 コード入力用文字列 - 識　画面
	private static string kokan_str;

	//*i002 選択肢 - 識　画面
	private static int selNum;
	/// <summary>
	/// Each bk_ field has the same int type as its partner. A whole selection state (num, max, vec,
	/// xlen and loop mode) can therefore be saved and restored by plain assignment.
	/// </summary>
	private static int bk_selNum;
	private static int selMax;
	private static int bk_selMax;
	private static int selVec;
	private static int bk_selVec;
	private static int selXlen;
	private static int bk_selXlen;
	private static int selLoopMode;
	private static int bk_selLoopMode;
	private static int selOpt;
	private static int selOptSta;
	private static int menu_sel;
	private static int bgm_no;
	private static int bgm_flg;
	private static int vib_time_cnt;
	private static Java.Thread thread;
	private static int fontHeight;
	private static int msg_ofs_x;
	private static int msg_ofs_y;
	private static int font_idx;
	/// <summary>
	/// Times are long so that large elapsed-time values do not overflow as an int would.
	/// </summary>
	private static long lastGameTime;
	/// <summary>
	/// Both times are long like lastGameTime, so differences between them do not wrap the way the
	/// int sysTim and curTim do.
	/// </summary>
	private static long startGameTime;
	private static long suspendTime;

	private static int dam_ani_time;
	private static int btl_damage_point;
	private static int all_damage_point;
	private static int keep_skl_no;
	private static int btl_keep_sp;
	private static int btl_keep_ecnt;
	/// <summary>
	/// These point values are short, so they stop at 32767, below the int range of btl_get_exp and
	/// btl_get_gold.
	/// </summary>
	private static short btl_get_skill_point;
	private static short btl_get_skill_point_bonus;
	private static short btl_get_jyukuren_point;
	private static short keep_get_sp;
	private static short btl_mst_max;
	private static short Attack_Target;
	private static short keep_Target;
	private static short btl_chr_death;
	private static short btl_ply_death;
	private static short btl_act_stn_time;
	private static short other_flg;
	/// <summary>
	/// Only the field is declared here. Neither the outer array nor its rows exist until assigned.
	/// </summary>
	private static short[][] btl_emy_pos_ofs;
	private static short battle_efe_idx;
	private static short loop_exp_point;
	private static short rare_percentage_up;
	private static short[][] one_draw_efe_idx;
	private static short[][] btl_get_skill;
	private static short[][] ran_move_tag_pos;
	private static short speak_tbl_idx;
	private static short skl_combo_num;
	private static short skl_combo_draw_num_max;
	private static short skl_combo_draw_num;
	private static short skl_combo_draw_num_sub;
	private static short act_chr_idx;
	private static short takara_spd;
	private static short takara_item_idx;
	private static short dam_req_idx_max;
	private static short tag_set_idx_max;
	private static short snd_set_idx_max;
	private static short stan_chk_dam_idx;
	private static short circle_add_ang;
	private static short[][] atk_btl_dat_keep;
	private static short efe_chk_cnt;
	private static short coating_skl_idx;
	private static short coating_type;
	/// <summary>
	/// sbyte timers hold -128 to 127. Counting below -128 or above 127 wraps around instead of
	/// stopping.
	/// </summary>
	private static sbyte btlaniTime;
	private static sbyte btlaniTime2;
	private static sbyte btlemyTime;
	private static sbyte startbtlaniTime;
	private static sbyte btldeathTime;
	private static sbyte result_wait;
	private static sbyte get_item_wait;
	private static sbyte win_ani_wait;
	private static sbyte sys_win_tim;
	/// <summary>
	/// Wait timers in this group are sbyte, so counting down past -128 wraps to 127.
	/// </summary>
	private static sbyte atk_btl_wait;
	/// <summary>
	/// byte counters like this one wrap from 255 back to 0 on overflow, so keep every count below
	/// 256.
	/// </summary>
	private static byte end_efe_time;
	private static byte forward_cnt;
	private static byte back_cnt;
	private static byte[][] lvup_cnt;
	private static byte[][] lvup_ani;
	private static byte[][] lvup_ani2;
	private static bool result_skill_flg;
	/// <summary>
	/// A byte[][] counter table. Each entry wraps from 255 to 0, and every row must be allocated
	/// separately.
	/// </summary>
	private static byte[][] btl_mon_ev_cnt;
	/// <summary>
	/// The array has three levels. Each level is a separate array, and any of them can still be
	/// null after the outer one is created.
	/// </summary>
	private static sbyte[][][] btl_dam_moji;
	private static byte get_item_cnt;
	/// <summary>
	/// An sbyte, so it can hold negative results down to -128.
	/// </summary>
	private static sbyte area_check;
	private static byte keep_ev_no;
	private static byte keep_ev_chr;
	private static byte result_phase;
	private static sbyte ran_move_tag_tbl_idx;
	private static byte ran_move_mode;
	private static byte btl_move_wait;
	private static byte dam_draw_position;
	private static byte dam_draw_position2;
	private static sbyte double_atk_death_time;
	private static byte reflect_cnt;
	private static byte reflect_cnt_keep;
	private static byte mov_chk_cnt;
	private static byte get_exp_late;
	private static byte get_gold_late;
	private static byte damage_wait;
	private static byte keep_bgm_no;
	private static byte bcombo_num_max;
	private static byte bcombo_num_idx;
	private static byte rand_inori_no;
	private static byte stan_hit_num;
	private static byte takara_num;
	private static byte kibako_idx;
	private static byte keep_mon_num;
	private static byte keep_mon_idx;
	private static sbyte stan_efe_idx;
	private static byte chr_def_flg;
	private static byte btl_short_cut_num;
	/// <summary>
	/// dam_req_num and dam_req_idx are sbyte, capped at 127, while dam_req_idx_max is a short.
	/// Copying a larger max into them needs a cast and wraps, so (sbyte)200 gives -56.
	/// </summary>
	private static sbyte dam_req_num;
	private static sbyte dam_req_idx;
	private static byte stan_skl_type;
	private static byte keep_atk_wait;
	private static byte keep_snd_wait;
	private static byte keep_act_chr_idx;
	private static byte keep_tuigeki_idx;
	private static byte pt_mov_idx;
	/// <summary>
	/// An sbyte index, so -1 can be held here as a value below any array position.
	/// </summary>
	private static sbyte top_tag_idx;
	private static byte accele_wait;
	private static byte act_wait;
	/// <summary>
	/// A bool[][] with no rows allocated. Every row must exist before an element can be read.
	/// </summary>
	private static bool[][] steal_end_chk;
	/// <summary>
	/// Every field from here through btl_one_draw_flg is a static bool that starts false, except
	/// btl_img_chg_timer, which is an int.
	/// </summary>
	private static bool attack_hit_flg;
	private static bool btl_end_flg;
	private static bool back_shake;
	private static bool back_draw;
	private static bool ncall_flg;
	private static bool effect_draw_end;
	private static bool[][] btl_mon_ev_chk;
	private static bool btl_menu_flg;
	private static bool btl_esc_flg;
	private static bool draw_dam_num_chk;
	private static bool battle_flg;
	private static bool jskl_set_flg;
	private static bool btl_auto_flg;
	private static bool battle_end_flg;
	private static bool btl_auto_chg_flg;
	private static bool chr_move_flg;
	private static bool flash_req_flg;
	private static bool btl_ranaway_flg;
	private static bool btl_auto_flg_chg_chk_flg;
	private static bool result_start_flg;
	private static bool kaiwa_flg;
	private static bool inferno_flg;
	private static int btl_img_chg_timer;
	private static bool death_set_flg;
	private static bool kakure_end_flg;
	private static bool mahi_sleep_flg;
	private static bool sensei_flg;
	private static bool fuiuchi_flg;
	private static bool narabi_win_flg;
	private static bool dam_limit_flg;
	private static bool kabau_flg;
	private static bool dam_ref_flg;
	private static bool atk_auto_flg;
	private static bool action_two_flg;
	private static bool heel_flg;
	private static bool kakuri_chk_flg;
	private static bool ran_dam_flg;
	private static bool nor_atk_heel_flg;
	private static bool tag_set_flg;
	private static bool win_ret_ani_flg;
	private static bool nakama_kougeki_flg;
	private static bool zako_boss_flg;
	private static bool btl_result_flg;
	private static bool res_bonus_end_flg;
	private static bool fa_tuika_dam_flg;
	private static bool act_chr_flg;
	private static bool bcombo_ply_flg;
	private static bool hoshoku_flg;
	private static bool semi_auto_flg;
	private static bool repeat_flg;
	private static bool repeat_end_flg;
	private static bool she_hit_flg;
	private static bool she_miss_flg;
	private static bool jyogai_flg;
	private static bool zenmetu_flg;
	private static bool c00_death_flg;
	private static bool skl_combo_num_flg;
	private static bool konran_tag_chg_flg;
	private static bool kibako_set_flg;
	private static bool kibako_open_flg;
	private static bool all_escape_flg;
	private static bool btl_exp_up_flg;
	private static bool btl_gold_up_flg;
	private static bool btl_skl_exp_up_flg;
	private static bool btl_skl_gold_up_flg;
	private static bool atk_hit_draw_flg;
	private static bool ev_atk_flg;
	private static bool non_death_flg;
	private static bool non_mov_flg;
	private static bool therion_hit_flg;
	private static bool auto_kinshi_flg;
	private static bool shuffle_flg;
	private static bool subsuteyu_flg;
	private static bool atk_tuigeki_flg;
	private static bool skl_hatudou_miss_flg;
	private static bool red_msg_flg;
	private static bool half_dam_hit_flg;
	private static bool raging_flg;
	private static bool btl_one_draw_flg;
	/// <summary>
	/// These two steal message fields are instance fields, unlike the static steal_end_chk. A new
	/// component starts them at 0 and false.
	/// </summary>
	private byte steal_msg_idx;
	private bool steal_msg_flg;
	private static int btl_moji_flg;
	private static int btl_com_dat;
	private static short[][] btl_chr_move_req_pos;
	private static sbyte[][] btl_chr_move_req_mode;
	private static sbyte[][] btl_chr_req_mov_dat;
	private static byte[][] btl_chr_stat_counter;
	private static byte[][] btl_stat_chk_start_cnt;
	private static byte[][] btl_stat_chk_max_cnt;
	private static short use_zoku_max;
	/// <summary>
	/// The player, enemy and combined maximum counts are short, so each is at most 32767.
	/// </summary>
	private static short btl_ply_max;
	private static short btl_emy_max;
	private static short btl_chr_max;
	/// <summary>
	/// The table is short[][], while its count ev_req_dam_tbl_num is an int and is tracked apart
	/// from any array Length.
	/// </summary>
	private static short[][] req_dam_tbl;
	private static int ev_req_dam_tbl_num;
	private static short[][] btl_emy_skill;
	private static short kago_rand_num;
	private static short kago_wait;
	private static sbyte btl_act_kago_idx;
	private static sbyte keep_btl_act_kago_idx;
	private static byte kago_katayori_time;
	private static byte kago_katayori_flg;
	private static byte kago_del_time;
	private static byte keep_kago_time;
	/// <summary>
	/// This is one string, not an array, and it is an instance field while its log times below are
	/// static.
	/// </summary>
	private string btl_msg_log_tbl;
	private string btl_msg_log_tbl2;
	private static short btl_msg_log_time;
	private static short btl_msg_log_time2;
	private static bool btl_skl_msg_flg;
	private static short btl_msg_icon;
	private static short after_item_kouka_no;
	private static short after_item_kouka_msg_wait;
	private static int move_chr_cnt;
	private static int move_act_flg;
	private static int move_lop_chr;
	private static int move_aft_eve;
	private static int npc_eve_req;
	private static short[][] move_pos_x;
	private static short[][] move_pos_y;
	private static short[][] move_spd;
	private static short[][] move_wait;
	private static byte[][] move_muki;
	private static byte[][] move_jmp;
	private static byte[][] move_pyon_cnt;
	/// <summary>
	/// The flag set and clear tables are int[][], wider than the byte and short movement tables
	/// around them.
	/// </summary>
	private static int[][] move_flg_set;
	private static int[][] move_flg_clr;
	private static byte[][] move_pyon_rot;
	private static byte[][] move_ang;
	private static byte[][] move_ang_cnt;
	private static byte[][] move_pru_cnt;
	/// <summary>
	/// Each wk_ table below is one level shallower than its partner. For example, byte[][]
	/// wk_move_efe_para matches one outer entry of byte[][][] move_efe_para. Assigning such an
	/// entry shares the same arrays by reference rather than copying them.
	/// </summary>
	private static byte[][][] move_efe_para;
	private static byte[][] wk_move_efe_para;
	private static byte[][][] move_snd_para;
	private static byte[][] wk_move_snd_para;
	/// <summary>
	/// Four levels deep. Every level must be allocated before an element can be written.
	/// </summary>
	private static short[][][][] move_fset_para;
	private static short[][][] wk_move_fset_para;
	private static short[][][][] move_hset_para;
	private static short[][][] wk_move_hset_para;
	private static short[][][][] move_cmd_para;
	private static short[][][] wk_move_cmd_para;
	private static short ply_old_x;
	private static short ply_old_y;
	private static int draw_chr_line;
	public static int cptDrw;
	public static int mnuFlg;
	public static short msgFlg;
	public static int selItm;
	public static int selUse;
	public static int selBtl;
	public static int selBtlBk;
	public static int selEqu;
	public static int selOdr;
	public static int selSubMnu;
	public static byte sub_menu_flg;
	public static byte omakase_menu_flg;
	/// <summary>
	/// The player, ship, airship and rikka positions are public static shorts in x and y pairs, so
	/// any class can move them directly.
	/// </summary>
	public static short map_ply_x;
	public static short map_ply_y;
	public static short map_ship_x;
	public static short map_ship_y;
	public static short map_airship_x;
	public static short map_airship_y;
	public static short map_rikka_x;
	public static short map_rikka_y;
	public static byte map_jump_flg;
	public static byte btl_jump;
	public static byte menu_act_time;
	public static byte zukan_jump_flg;
	public static byte circle_size;
	public static byte kakin_jump_flg;
	public static byte kakin_end_wait;
	public static int keep_dm_point;
	/// <summary>
	/// A private field placed among public ones, so only talveliaCanvas can read or write it.
	/// </summary>
	private static short bup_active_num;
	private static bool bup_bg_flg;
	public static int tboxIdx;
	public static int itemIdx;
	public static int itemIdxSta;
	public static byte item_csr_mode;
	public static byte img_lod_cnt;
	/// <summary>
	/// Same int type as itemIdx and itemIdxSta, so the cursor and start index can be saved and
	/// restored by assignment.
	/// </summary>
	public static int itemIdxKeep;
	public static int itemIdxStaKeep;
	public static int skl_mode;
	public static int shouhi_sp;
	public static int hatudo_idx;
	public static bool btl_hinsi_kabau_flg;
	public static bool msg_skip_flg;
	public static byte item_use_mode;
	public static byte use_item_time;
	public static short use_item_num;
	public static short use_item_chr;
	public static byte item_show_mode;
	public static byte player_max;
	public static short selCurPos;
	public static short selCurSubPos;
	public static short selPos;
	public static short selSubPos;
	public static int eve_chr_num;
	/// <summary>
	/// The offset is a short, while its step air_ship_addy is an sbyte from -128 to 127 and may be
	/// negative.
	/// </summary>
	public static short air_ship_ofy;
	public static sbyte air_ship_addy;
	private int ene_fly_wait;
	/// <summary>
	/// Seven instance short[][] tables, none allocated here. Each inner row is its own array and
	/// must be created before any element is written.
	/// </summary>
	private short[][] bd_ofx;
	private short[][] bd_ofy;
	private short[][] bd_ofr;
	private short[][] bd_mvx;
	private short[][] bd_mvy;
	private short[][] bd_mvr;
	private short[][] bd_flg;
	public static byte movKey;
	public static byte magTrg;
	public static byte iniMesFlg;
	public static int ply_atr_now_eve;
	public static bool ply_atr_now_eve_set_flg;
	public static bool sbar_u_on;
	public static bool sbar_d_on;
	private static int cur_col;
	private static int last_cur_col;
	private static byte kaiwa_sel_flg;
	private static int kaiwa_time;
	private static short kaiwa_time_add;
	private static byte show_stat_sel;
	/// <summary>
	/// show_chr is the only sbyte in this group, so it alone can hold negative values such as -1.
	/// </summary>
	private static sbyte show_chr;
	private static byte show_skill_flg;
	private static byte show_hissatu_flg;
	private static byte show_chr_sel;
	private static byte show_equ_sel;
	private static byte show_quest;
	private static byte show_item_sel;
	private static byte show_quest_sel;
	private static byte item_chg_flg;
	private static short item_chg_sel;
	private static byte name_win_idx;
	private static byte name_win_cod;
	private static int worp_chr_idx;
	private static int worp_chr_cnt;
	private static int worp_hit_idx;
	private static byte worp_snd_flg;
	private static int[][] worp_para;
	private static int mst_chr_idx;
	private static int mst_chr_cnt;
	private static int obj_chr_idx;
	private static int obj_chr_cnt;
	private static byte map_half_poly_flg;
	private static int map_half_poly_col;
	private static short fairy_stat;
	private static short fairy_cnt;
	private static short fairy_move_spd;
	private static byte encounter_init_flg;
	public static short hitX;
	public static short hitY;
	public static int item_chk_cnt;
	private int sav_tmp_idx;
	private int btl_rnd;
	private int atk_kouka_wait;
	private static int view_x;
	private static int view_y;
	private static int view_object_x;
	private static int view_object_y;
	private static int view_spd;
	private int itemIdxNext;
	private static short map_name_x;
	private static short map_name_y;
	private static int map_disp_col;
	private static short map_disp_col_time;
	private static short map_name_pos_x;
	private static short map_name_pos_x2;
	private static int map_name_idx;
	private static byte map_name_pha;
	/// <summary>
	/// An sbyte count, so it can go below 0, down to -128.
	/// </summary>
	private static sbyte map_name_cnt;
	private static byte map_name_cancel;
	private static byte scr_item_idx_tbl_idx;
	private int bmsg_log_max;
	/// <summary>
	/// makFlgCnt is a short, while the other mak counters are int.
	/// </summary>
	public static short makFlgCnt;
	public static int makWorpCnt;
	public static int makMstCnt;
	public static int makObjCnt;
	public static int makMedalCnt;
	public static int chkChrHit;
	public static int makParCnt;
	public static bool chrMakChk;
	public static bool mov_next_chk;
	public static bool mov_next_flg;
	public static int set_par_flg;
	/// <summary>
	/// Character movement mixes widths: byte for flags and speed, short for chr_mov_dis and int for
	/// chr_mov_idx.
	/// </summary>
	public static byte chr_mov_flg;
	public static byte chr_mov_num;
	public static byte chr_mov_cod;
	public static byte chr_mov_ply;
	public static byte chr_mov_spd;
	public static short chr_mov_dis;
	public static int chr_mov_idx;
	private static bool q_save_flg;
	private static short q_active;
	private static short mem_scr_btl_field;
	private static byte btl_retry_flg;
	private static int scr_idx;
	private static int scr_idxw;
	private static int scr_msg_idx;
	private static int scr_msg_idx_mem;
	private static int scr_msg_line;
	private static int scr_msg_wait_cnt;
	private static int scr_msg_wait;
	private static int old_scr_msg_wait;
	private static int scr_msg_spd;
	private static int scr_msg_x;
	private static int scr_msg_y;
	private static string keep_scr_name;
	private static byte scr_keep_msg_idx;
	private static byte scr_keep_msg_idx2;
	private static int ret_cnt;
	private static short[][] uin_posi;
	private static short uin_cnt;
	private static short uin_cnt_max;
	private static short uin_sindo;
	/// <summary>
	/// sel_idx is a short, separate from the int selNum selection fields above.
	/// </summary>
	private static short sel_idx;
	private static bool sel_enter;
	private static short cur_msg_len;
	private static int scr_now_chk_msg;
	private static int can_idx;
	private static int sel_cnt;
	private static int rnd_line_sta;
	private static int rnd_line_end;
	private static int rnd_idx;
	/// <summary>
	/// These are three cnt and bit pairs, all static ints starting at 0.
	/// </summary>
	private static int mes_flg_cnt;
	private static int mes_flg_bit;
	private static int mes_hen_cnt;
	private static int mes_hen_bit;
	private static int mes_fuki_cnt;
	private static int mes_fuki_bit;
	private static int mes_worp_flg;
	private static byte mes_vib_flg;
	private static byte mes_gold_flg;
	private static byte mes_medal_flg;
	private static short scr_snd_req_flg;
	private static short scr_bgm_req_flg;
	private static int msg_null_flg;
	private static int item_set_flg;
	private static int item_clr_flg;
	private static int tefe_set_flg;
	private static int top_msg_set_flg;
	private static int item_set_cnt;
	private static int item_clr_cnt;
	private static int tefe_set_cnt;
	private static int top_msg_set_cnt;
	private static byte tefe_lock_cnt;
	private static byte fairy_end_flg;
	private static byte yad_plate_flg;
	private static short[][] top_msg_tbl;
	private static byte top_msg_tbl_cnt;
	private static byte top_msg_flg;
	private static byte top_msg_id;
	private static int str_num_idx;
	private static int str_num_dec;
	private static int str_num_car;
	/// <summary>
	/// A char with no initializer, so it starts as the null character U+0000 until assigned.
	/// </summary>
	private static char str_end_cod;
	private static byte msg_jmp_flg;
	private static int msg_jmp_lavel;
	private static int msg_jmp_map;
	private static int msg_jmp_x;
	private static int msg_jmp_y;
	private static int msg_jmp_muki;
	private static string msg_cmd_str;
	private static int msg_num_cnt;
	private static int msg_if_jmp_cnt;
	private static int msg_if_jyoken;
	private static int map_msg_eve;
	private static int scr_msg_cnt_max;
	private static int scr_msg_put_cnt;
	private static int scr_msg_cnt_add;
	private static int scr_msg_disp_up_flg;
	private static byte scr_msg_up_flg;
	private static byte scr_msg_win_put_flg;
	private static byte scr_msg_shop_msg_flg;
	private static byte mes_clear_save_flg;
	private static int sspt_num;
	private static int get_w;
	private static int get_w2;
	private static int get_lidx;
	private static string get_cmd;
	private static int get_dat;
	/// <summary>
	/// An instance int among static message fields, so it resets to 0 on each new component.
	/// </summary>
	private int rereki_wait;
	private static bool scr_bold_flg;
	/// <summary>
	/// An int[][] whose count is kept separately in eat_keep_max, not taken from the array's
	/// Length.
	/// </summary>
	private static int[][] eat_keep_data;
	private static int eat_keep_max;
	private static int item_col_idx;
	private static int item_col_idx2;
	private static int code_str_w;
	private static byte shop_mode;
	private static byte shop_sel_flg;
	private static byte shop_sel_wait;
	private static int menu_csr;
	private static int menu_idx_start;
	/// <summary>
	/// A public instance int, so Unity serializes it and a saved scene value applies on load.
	/// </summary>
	public int next_control_free;
	/// <summary>
	/// Ten instance short[][][] tables. Nine of them, efe through lip, have a matching byte[][]
	/// size table below with the same suffix, and line_cnt_keep has none.
	/// </summary>
	private short[][][] ply_efe_data;
	private short[][][] ply_img_data;
	private short[][][] ply_mov_data;
	private short[][][] ply_rol_data;
	private short[][][] ply_en_data;
	private short[][][] ply_si_data;
	private short[][][] ply_km_data;
	private short[][][] ply_li_data;
	private short[][][] ply_lip_data;
	private short[][][] line_cnt_keep;
	private byte[][] ply_img_no;
	private byte[][] ply_cut_no;
	/// <summary>
	/// The sizes are byte, so no recorded size can go past 255 even though the data tables hold
	/// shorts.
	/// </summary>
	private byte[][] ply_efe_size;
	private byte[][] ply_img_size;
	private byte[][] ply_mov_size;
	private byte[][] ply_rol_size;
	private byte[][] ply_en_size;
	private byte[][] ply_si_size;
	private byte[][] ply_km_size;
	private byte[][] ply_li_size;
	private byte[][] ply_lip_size;
	private static short efe_mov_ani_Fx;
	private static short efe_mov_ani_Fy;
	private static short efe_mov_ani_Ex;
	private static short efe_mov_ani_Ey;
	private static short efe_mov_ani_Upx;
	private static short efe_mov_ani_Upy;
	private static short efe_mov_ani_UpStart;
	private static short efe_mov_ani_koma;
	private static short efe_mov_ani_Hang;
	private static short efe_mov_ani_Sang;
	private static short efe_mov_ani_AngStart;
	private static short efe_mov_ani_sstd;
	private static short efe_mov_ani_estd;
	private static short efe_mov_ani_scale;
	private static short efe_mov_ani_Fs;
	private static short efe_mov_ani_Es;
	private static short efe_mov_kaiten_ang;
	private static short efe_mov_kaiten_Up;
	private static short efe_mov_kaiten_KUp;
	private static short efe_rol_ani_Fx;
	private static short efe_rol_ani_Fy;
	private static short efe_rol_ani_FHan;
	private static short efe_rol_ani_FKaku;
	private static short efe_rol_ani_UpHan;
	private static short efe_rol_ani_UpKaku;
	private static short efe_rol_ani_UpKHan;
	private static short efe_rol_ani_UpKKaku;
	private static short efe_rol_ani_UpHStart;
	private static short efe_rol_ani_UpKStart;
	/// <summary>
	/// The rol frame count is a byte, capped at 255, while efe_mov_ani_koma is a short.
	/// </summary>
	private static byte efe_rol_ani_koma;
	private static short efe_rol_ani_sstd;
	private static short efe_rol_ani_scale;
	private static short efe_rol_kaiten_ang;
	private static short efe_rol_kaiten_Up;
	private static short efe_rol_kaiten_KUp;
	private static byte efe_en_ani_rflg;
	private static short efe_en_ani_FHan;
	private static byte efe_en_ani_UpHan;
	private static byte efe_en_ani_UpKHan;
	/// <summary>
	/// Each of R, G and B is a byte holding 0 to 255.
	/// </summary>
	private static byte efe_en_ani_Thi;
	private static byte efe_en_ani_R;
	private static byte efe_en_ani_G;
	private static byte efe_en_ani_B;
	private static byte efe_en_ani_koma;
	private static byte efe_en_ani_nflg;
	private static byte efe_si_ani_rflg;
	private static short efe_si_ani_FHaba;
	private static short efe_si_ani_FTaka;
	private static short efe_si_ani_EHaba;
	private static short efe_si_ani_ETaka;
	private static byte efe_si_ani_UpSoku;
	private static byte efe_si_ani_Thi;
	/// <summary>
	/// Two sets of byte R, G and B values, suffixed 1 and 2, each from 0 to 255.
	/// </summary>
	private static byte efe_si_ani_R1;
	private static byte efe_si_ani_G1;
	private static byte efe_si_ani_B1;
	private static byte efe_si_ani_R2;
	private static byte efe_si_ani_G2;
	private static byte efe_si_ani_B2;
	private static byte efe_si_ani_gflg;
	private static byte efe_si_ani_koma;
	private static byte efe_si_ani_nflg;
	private static byte efe_li_ani_rflg;
	private static byte efe_li_ani_R1;
	private static byte efe_li_ani_G1;
	private static byte efe_li_ani_B1;
	private static byte efe_li_ani_koma;
	private static byte efe_li_ani_line_num;
	/// <summary>
	/// The km effect has three width and height pairs (F, M and E), one more pair than the si
	/// effect has.
	/// </summary>
	private static byte efe_km_ani_rflg;
	private static short efe_km_ani_FHaba;
	private static short efe_km_ani_FTaka;
	private static short efe_km_ani_MHaba;
	private static short efe_km_ani_MTaka;
	private static short efe_km_ani_EHaba;
	private static short efe_km_ani_ETaka;
	private static byte efe_km_ani_UpSoku;
	private static byte efe_km_ani_Thi;
	private static byte efe_km_ani_R1;
	private static byte efe_km_ani_G1;
	private static byte efe_km_ani_B1;
	private static byte efe_km_ani_koma;
	private static byte efe_km_ani_nflg;
	private static short[][] efe_ani_cnt;
	private static short[][] efe_ani_idx;
	private static short[][] img_req_data;
	private static short[][] si_req_data;
	private static short[][] li_req_data;
	private static short[][] li_chk_buff;
	private static short[][] li_other_data;
	private static short[][] km_req_data;
	private static short[][] en_req_data;
	private static short[][] req_chk_buff;
	/// <summary>
	/// Both are sbyte, so offsets can run from -128 to 127.
	/// </summary>
	private static sbyte pmx;
	private static sbyte pmy;
	private static short now_buff_no;
	private static byte oku_flg;
	private static byte tenmetu_draw_flg;
	private static byte effect_req_cnt;
	private static byte now_sstd;
	private static byte img_alpha_level;
	private static byte img_hanten_mode;
	private static byte wait_ofs;
	private static byte img_chg_flg;
	private static byte efe_req_st_ofs;
	private static short keep_tag;
	private static short img_kaiten_ang;
	private static short ply_rol_len;
	private static short ply_mov_len;
	private static short ply_rol_bun;
	private static short ply_en_len;
	private static short ply_si_len;
	private static short mov_samx;
	private static short mov_samy;
	private static short img_scale_level;
	private static short spr_turn_x;
	private static short spr_turn_y;
	private static short keep_efe_idx;
	private static short efe_num_max;
	private static short keep_img_no;
	private static short ply_km_len;
	private static short ply_li_len;
	private static bool non_draw_flg;
	private static bool roll_bun_data_flg;
	private static bool non_chr_mode_flg;
	private static short efe_act_que_idx;
	private static short btl_act_save;
	private static short s_ply_efe_no;
	/// <summary>
	/// Private instance table, so Unity does not serialize it and it stays null until assigned.
	/// </summary>
	private short[][] skill_data_tbl;
	/// <summary>
	/// Public, so other components can read and replace these shop and item tables directly.
	/// </summary>
	public short[] item_shop_tbl;
	/// <summary>
	/// Prices are int, unlike the short item_shop_tbl, so a price such as 50000 fits here but not
	/// in a short.
	/// </summary>
	public int[] item_price_tbl;
	public short[] item_guild_shop_tbl;
	/// <summary>
	/// Private, so unlike the public item tables around it, Unity does not serialize it.
	/// </summary>
	private short[][] item_dat_tbl;
	/// <summary>
	/// As public instance arrays, item_nam_tbl, item_setumei_tbl and the skill string tables are
	/// serialized by Unity, so values saved in the scene replace them on load.
	/// </summary>
	public string[] item_nam_tbl;
	public string[] item_setumei_tbl;
	public string[] skill_name_tbl;
	public string[] skill_setumei_tbl;
	private short[][] equ_up_stat_tbl;
	/// <summary>
	/// One string rather than an array, public and serialized like the tables above it.
	/// </summary>
	public string name_str_tbl;
	private short[][] name_num_tbl;
	/// <summary>
	/// Both xplay fields are public instance ints, so Unity serializes them and saved values
	/// override the default 0.
	/// </summary>
	public int xplay_flg;
	public int xplay_chk_cnt;
}

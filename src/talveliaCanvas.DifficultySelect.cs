/*
 * Draws the difficulty selection screen and handles its input in the same call, so it is meant to
 * run once per frame. nanido_pha picks the mode: 0 moves a cursor over three entries, and 1 shows
 * a yes/no dialog over the list. The static cursors selGrp and selAsk keep their values between
 * frames, and sftKeyChg is set to 3 on every phase change. Confirming yes either calls
 * new_game_set or sets up gamPha 20, depending on hikitugi_jump.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

//
// エントリー前メニュー画面描画のキャンバス
//
public partial class talveliaCanvas : MonoBehaviour 
{
	//============================================================================
	// 各作戦図画面共通ワーク
	//============================================================================
	static int		touch_sel;				// タッチで選択された項目 (-1:なし)

   	public  static int  sftKeyChg;			// 1:切り替え直後 2:切り替え後1度読み飛ばし

    /// <summary>
    /// Stores the entry index (0 to 2) when phase 0 is confirmed, before the yes/no prompt.
    /// </summary>
    static int nanido_num;
    /// <summary>
    /// 0 means choosing and 1 means confirming. Any other value draws the list with no highlight
    /// and accepts no input.
    /// </summary>
    static int nanido_pha;

	static	public	int selMnu;				// 各メニューのカーソル位置
	static	public	int selSys;				// 各作戦図で使用する画面切替カーソル位置
    static	public	int selAsk;				// 各作戦図で使用する確認メニュー用カーソル位置
	static	public	int selGrp;				// 各作戦図で使用するグループ選択カーソル位置
	/// <summary>
	/// Cancel in phase 0 reads this: 0 leads to gamPha 6, and any other value is copied back into
	/// selGrp before going to gamPha 7.
	/// </summary>
	static	public	int bk_selGrp;			// 各作戦図で使用するグループ選択カーソル位置のバックアップ用場所
	public static byte	title_jump;				// メインメニューにタイトルから飛んできた
	public static byte	hikitugi_jump;			// 今までのデータを引き継ぐ

	// 画面表示のXオフセット
	static short SCREEN_OFS_X;
	// 画面中央のX座標
    static short SCREEN_CTR_X;

	/// <summary>
	/// Index 0 is yes, so selAsk 0 means yes.
	/// </summary>
	static string[] ask_str = { "はい", "いいえ" };


//============================================================================
// 難易度描画フェーズ
//============================================================================
void nanido_draw()
{
	string[] menu_str = { "EASY(イージー)", "NORMAL(ノーマル)", "HARD(ハード)" };
	// selGrp indexes both menu_str and this array, so it must stay within 0 to 2.
	string[][] msg_str = {
		new string[]{ "当ゲームをサクサクと遊べます",
					  "敵の弱体化､アイテム入手率の減少",
					  "獲得経験値や獲得金はNORMALと同様" },
		new string[]{ "当ゲームをそのままの難易度で",
					  "お楽しみいただけます" },
		new string[]{ "ガッツリと遊びたい人にオススメです",
					  "敵の強化､獲得経験値や獲得金､",
					  "アイテム入手率の上昇" },
	};
	int			i, fill;

	setColor(0);
	fillRect(0,0,SCREEN_WIDTH,SCREEN_HEIGHT);

	cock_bg(588);

	//背景横棒
	ac_bar( SCREEN_OFS_X+150, 128, 660 );
	ac_bar( SCREEN_OFS_X+150, 460, 660 );

	setColor(0xffffff);
	drawString_sub("難易度設定", SCREEN_CTR_X, 80,1);

	// Entries sit 80 px apart from y 200. For example, i=2 is drawn at y 360.
	for( i = 0; i < 3; i++ ){
		window_draw( SCREEN_OFS_X+321, 200+i*80, 317, 64, 2 );
		setColor(0xffffff);
		fill = 1;
		if( i == selGrp && nanido_pha == 0 ){ 
			window_draw( SCREEN_OFS_X+321, 200+i*80, 317, 64, 4 );
			set_act_col();
			fill = 5;
		}
		drawString_sub( menu_str[i], SCREEN_CTR_X, 212+i*80, fill );
	}

	// Only the highlighted entry's lines are shown, 36 px apart. NORMAL has two, at y 480 and 516.
	for( i = 0; i < msg_str[selGrp].Length; i++ ){
		setColor(0xffffff);
		drawStringCenter( msg_str[selGrp][i], SCREEN_CTR_X, 480+36*i );
	}


	if( nanido_pha == 1 ){
		draw_yes_no_dlg_sub( menu_str[selGrp], "でよろしいですか？", 0, selAsk, ask_str[0], ask_str[1] );
	}

	//------------------------------------------------------------------------
	// タッチによる入力受付
	//------------------------------------------------------------------------
	touch_sel = -1;

	switch( nanido_pha ){
	case 0:
		touch_sel = Touch( 3, 1, SCREEN_OFS_X+321, 200, 317, 64, 0, 80, 0, 0 );
		if( touch_sel != -1 ){
			// Tapping the entry that is already highlighted confirms it. Tapping another one only
			// moves the cursor there.
			if( selGrp == touch_sel ){
				snd_req_sub( 17, 1 );	// 決定
				nanido_num = selGrp;
				selAsk = 0;
				nanido_pha++;
				sftKeyChg   = 3;
			}
			else{
				selGrp = touch_sel;
				snd_req_sub( 16, 1 );	// カーソルチェンチ
			}
		}
		else if( ( joyCnt & 131076 ) != 0 ){
			// Adding 3 keeps the value non-negative before the modulo, so selGrp 0 becomes (0+2)%3
			// = 2. This branch reads joyCnt, while confirm and cancel read joyTrg.
			selGrp = ( selGrp +3 -1 ) % 3;
			snd_req_sub( 16, 1 );	// カーソルチェンチ
		}
		else if( ( joyCnt & 524544 ) != 0 ){
			selGrp = ( selGrp +3 +1 ) % 3;
			snd_req_sub( 16, 1 );	// カーソルチェンチ
		}
		else if( ( joyTrg & 1048608 ) != 0 ){
			snd_req_sub( 17, 1 );	// 決定
			nanido_num = selGrp;
			selAsk = 0;
			nanido_pha++;
			sftKeyChg   = 3;
		}
		else if( ( joyTrg & 2097152 ) != 0 || ( joyTrg & 8388608 ) != 0 ){
			snd_req_sub( 17, 1 );	// 決定
			if( bk_selGrp == 0 ){
                gamPha = 6;
			}
			else{
				selGrp = bk_selGrp;
				sftKeyChg = 3;
				// Presets the cursor for the gamPha 7 screen: 0 when hikitugi_jump is 1, otherwise
				// 1.
				if( hikitugi_jump == 1 ){
					selAsk = 0;
				}
				else{
					selAsk = 1;
				}
				gamPha = 7;
			}
		}
		break;

	//--------------------------------------------------------------------
	// 確認画面
	//--------------------------------------------------------------------
	case 1:			// 選択中(汎用)
		touch_sel = TouchYesNo( 56 );
		if( touch_sel != -1 ){
			if( selAsk == touch_sel ){
				snd_req_sub( 17, 1 );	// 決定
				if( selAsk == 0 ){
					//データ本体を保持
					if( hikitugi_jump == 1 ){
						gamPha = 20;
						selMnu = 7;
						title_jump = 1;
						selSys = 1;
						selGrp = 1;
					}
					else{
						new_game_set();
					}
				}
				else{
					// Returns to the list with selGrp unchanged, so the same entry stays
					// highlighted.
					nanido_pha--;
					sftKeyChg = 3;
				}

			
			}
			else{
				selAsk = touch_sel;
				snd_req_sub( 16, 1 );	// カーソルチェンチ
			}
		}
		else if( ( joyTrg & 131076 ) != 0 || ( joyTrg & 524544 ) != 0 ){
			// With only two options, adding 1 modulo 2 toggles the cursor in either direction.
			selAsk = ( selAsk +1 ) % 2;
			snd_req_sub( 16, 1 );	// カーソルチェンチ
		}
		else if( ( joyTrg & 1048608 ) != 0 ){
			snd_req_sub( 17, 1 );	// 決定
			if( selAsk == 0 ){
				//データ本体を保持
				if( hikitugi_jump == 1 ){
					gamPha = 20;
					selMnu = 7;
					title_jump = 1;
					selSys = 1;
					selGrp = 1;
				}
				else{
					new_game_set();
				}
			}
			else{
				nanido_pha--;
				sftKeyChg = 3;
			}
		}
		else if( ( joyTrg & 2097152 ) != 0 || ( joyTrg & 8388608 ) != 0 ){
			snd_req_sub( 17, 1 );	// 決定
			// Cancel here behaves the same as choosing no.
			nanido_pha--;
			sftKeyChg = 3;
		}
		break;

	default:
		break;
	}

	}

}

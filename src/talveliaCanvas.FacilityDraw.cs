/*
 * Draws the town's point shop, dojo member list and arena course screen, plus helpers used around
 * them: status-bit icons, a per-map item counter table, system-screen tab switching by key or
 * touch, a per-action battle state reset and a damage-number request wrapper. The menu drawers
 * read cursor state such as selSys, selGrp, selItm, selAsk and itemIdx without changing it, though
 * the arena screen clamps stored counters while drawing. They share one pattern: rows are windows
 * of style 2, the cursor row is redrawn with style 4 plus set_act_col and text mask bit 4, and
 * style 8 marks a choice held while a later step is shown. system_key_con writes selSys, selGrp,
 * gamPha and help state when tabs change.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 街キャンバスコンポーネントクラス
/// 街のシステム実行キャンバスの描画イベントを実行。
/// 宿屋・教会・合成屋・鍛冶屋・道場・酒場・闘技場の機能
/// </summary>
public partial class talveliaCanvas : MonoBehaviour
{
	// システムの状態ビットフラグアイコン描画関数
	int sys_stat_ico_draw( int x, int y, int stat, int mode ){

		// Counts how many of five status bits (512, 1024, 4096, 8192, 16384) are set and returns
		// that count. It also draws one icon per set bit, 8 px apart, in a fixed order. Mode 0
		// lays icons rightward from x, mode 2 stacks them downward centered on y, and any other
		// mode centers the row on x.
		int dat, y_step, ret;
	
		ret = dat = 0;
	
		// These three assignments leave y_step at 0, so in the horizontal modes every icon is
		// drawn at y+4 (y - (0-1)*4).
		y_step = dat;
		dat = y_step;
		ret = y_step;
	
		if( (stat & 512) != 0 )
			dat += 1;
		if( (stat & 1024) != 0 )
			dat += 1;
		if( (stat & 4096) != 0 )
			dat += 1;
		if( (stat & 8192) != 0 )
			dat += 1;
		if( (stat & 16384) != 0 )
			dat += 1;
		ret = dat;
	
		// Worked example: with three bits set and mode 1, dat starts at 3, giving x offsets -8, 0
		// and +8. In mode 0 dat starts at 1, giving 0, +8 and +16.
		if( mode == 0 )
			dat = 1;
		if( mode == 2 ) {
			y_step = dat;
			dat =  1;
		}
	
		if( (stat & 512) != 0 ) {			// 先制
			draw_ptn( 141, x-((dat-1) * 4 ), y-((y_step-1)*4) );
			if( mode != 2 )
				dat-=2;
			else
				y_step-=2;
		}
	
		if( (stat & 1024) != 0 ) {			// ブレイブ(連続攻撃)
			draw_ptn( 140, x-((dat-1) * 4 ), y-((y_step-1)*4) );
			if( mode != 2 )
				dat-=2;
			else
				y_step-=2;
		}
	
		if( (stat & 4096) != 0 ) {			// ガード(防御)
			draw_ptn( 0, x-((dat-1) * 4), y-((y_step-1)*4) );
			if( mode != 2 )
				dat-=2;
			else
				y_step-=2;
		}
	
		if( (stat & 8192) != 0 ) {			// サイドステップ
			draw_ptn( 142, x-((dat-1) * 4 ), y-((y_step-1)*4) );
			if( mode != 2 )
				dat-=2;
			else
				y_step-=2;
		}
	
		if( (stat & 16384) != 0 ) {	// スピードアップ
			draw_ptn( 139, x-((dat-1) * 4 ), y-((y_step-1)*4) );
		}
	
		return ret;
	}
	
	// マップアイテム最大獲得
	void map_item_max_add( int tbox_pla_no, int tbox_idx ){
	
		// Records one more item against a map number in a four-slot table where column 0 is the
		// map number (0 means free) and column 1 the count; -1 means use scr_hensu[229]. The first
		// slot that is free or already holds the number is used, and the box's map number is also
		// saved in tbox_map_idx_tbl. If all four slots hold other numbers, neither table changes.
		int loop;
	
		if( tbox_pla_no == -1 )
			tbox_pla_no = scr_hensu[229];
		for( loop = 0; loop < 4; loop++ ) {
			if( map_item_max_keep_tbl[loop][0] == 0 || map_item_max_keep_tbl[loop][0] == tbox_pla_no ) {
				if( tbox_pla_no == -1 )
					tbox_pla_no = scr_hensu[229];
				// Both tables store the map number as a byte.
				tbox_map_idx_tbl[tbox_idx] = (byte)tbox_pla_no;
				map_item_max_keep_tbl[loop][0] = (byte)tbox_pla_no;
				map_item_max_keep_tbl[loop][1]++;
				break;
			}
		}
	}

	/// <summary>
	/// Returns the count kept by map_item_max_add for a map number, or 0 when no slot holds it.
	/// </summary>
	int map_item_max_get( int sav_pla_no ) {
		int loop;
		int ret = 0;
	
		for( loop = 0; loop < 4; loop++ ) {
			if( map_item_max_keep_tbl[loop][0] == sav_pla_no ) {
				ret = map_item_max_keep_tbl[loop][1];
				break;
			}
		}
		return ret;
	}

	// カスタム画面
	void kakin_menu_draw() {

		// selSys 0 is the top list with selGrp as cursor; selSys 1 is the follow-up screen for the
		// chosen selGrp. On the purchase path, selItm steps through a notice, a buy/finish choice,
		// the item list (2 to 4), save confirmation and cancellation. The title bar is drawn last
		// by menu_top.
		int loop;
		int choice_idx;
		int mask;
		int yp = 0;
		
		cock_bg( 588 );
		
		ac_bar( SCREEN_OFS_X+103,155, 752 );

		// カスタム選択画面
		if( selSys == 0 ) {
			// When PriritecTeikoku() is true only three entries are shown, moved 40 px down, and
			// the review entry is not drawn.
			if( !Java.IApplication.PriritecTeikoku() ) {
				for( loop = 0; loop < 4; loop++ )
					window_draw( SCREEN_OFS_X+297,168+(81*loop),368,60, 2 );
			}
			else {
				yp = 40;
				for( loop = 0; loop < 3; loop++ )
					window_draw( SCREEN_OFS_X+297,168+(81*loop)+yp,368,60, 2 );
			}

			ac_bar( SCREEN_OFS_X+103,477, 752 );

			setColor( 16777215 );			// 文字色 白
			
			// Each entry starts with text mask 1; the entry under the cursor gets highlight window
			// style 4, the active color and mask bit 4.
			mask = 1;
	
	        if( selGrp == 0 ) {
				drawStringCenter("ファナティックアースポイント(FEP)を",
					(SCREEN_WIDTH / 2), 477+16);
				drawStringCenter("使用してアイテムを購入します｡", (SCREEN_WIDTH / 2), 519+16);
				drawStringCenter("セーブすると情報が保存されます｡", (SCREEN_WIDTH / 2), 561+16);
				// The highlight window and the text y both add yp, so they follow the 40 px shift
				// of the shortened list.
				window_draw( SCREEN_OFS_X+297,168+yp,368,60, 4 );
				set_act_col();
				mask |= 4;
			}
			drawString_sub("アイテムを購入する", SCREEN_WIDTH / 2, 180+yp, mask );
			
			mask = 1;
			setColor( 16777215 );			// 文字色 白
			if( selGrp == 1 ) {
				drawStringCenter("データ保存後、購入画面へ移行します｡", (SCREEN_WIDTH / 2), 477+16);
				setColor( 16711680 );
				setHutiColor( 0 );
				drawString_sub("ポイントの購入は有料コンテンツです｡", SCREEN_WIDTH / 2,
					519+16, 5 );
				window_draw( SCREEN_OFS_X+297,249+yp,368,60, 4 );
				set_act_col();
				mask |= 4;
			}
			drawString_sub("ポイントを購入する", SCREEN_CTR_X, 261+yp, mask );
			
			mask = 1;
			setColor( 16777215 );			// 文字色 白
			if( selGrp == 2 ) {
				drawStringCenter("データ保存後、情報取得の為に通信を行います｡", (SCREEN_WIDTH / 2), 477+16);
				setColor( 16711680 );
				setHutiColor( 0 );
				drawString_sub("未反映分のポイントをアプリへ反映します｡", SCREEN_CTR_X, 519+16,
					5 );
				window_draw( SCREEN_OFS_X+297,330+yp,368,60, 4 );
				set_act_col();
				mask |= 4;
			}
			drawString_sub("ポイント情報の更新", SCREEN_CTR_X, 342+yp, mask );

			mask = 1;
			setColor( 16777215 );			// 文字色 白
			// The constant serves both as the selGrp value of the review entry and as its row
			// index in 168 + 81*row.
			if( selGrp == ITM_KAKIN_PHA_PT_REV ) {
				drawStringCenter("ファナティックアースのレビューを", (SCREEN_WIDTH / 2), 477+16);
				drawStringCenter("投稿します｡", (SCREEN_WIDTH / 2), 519+16);
				window_draw( SCREEN_OFS_X+297,168+(81*ITM_KAKIN_PHA_PT_REV)+yp,368,60, 4 );
				set_act_col();
				mask |= 4;
			}

			if( !Java.IApplication.PriritecTeikoku() ) {			
				drawString_sub("レビューを書く", SCREEN_CTR_X,
					168+(81*ITM_KAKIN_PHA_PT_REV)+12+yp, mask );
			}
		}
		// データ保存確認画面
		else if( selSys == 1 ) {
	        if( selGrp == 0 ) {
		        reset_clip();
		        
				// selItm 0 is a notice with a single "next" button that is always highlighted.
				if( selItm == 0 ) {
					setColor( 16777215 );			// 文字色 白
					drawStringCenter("ポイントでの買い物終了後",
						(SCREEN_WIDTH/2), 275 );
					drawStringCenter("データのセーブが必要となります｡",
						(SCREEN_WIDTH/2), 317 );
					window_draw( SCREEN_OFS_X+297,390 , 368, 60, 4 );
					set_act_col();
					
					drawString_sub("次へ", SCREEN_WIDTH / 2,
						403, 5 );
				}
				else if( selItm == 1 ) {
					window_draw( SCREEN_OFS_X+297,307, 368, 60, 2 );
					window_draw( SCREEN_OFS_X+297,399, 368, 60, 2 );
					
					string[] str = { "アイテムを購入する","買い物を終了する" };
					
					for( loop = 0; loop < 2; loop++ ) {
						mask = 1;
						
						setColor( 16777215 );			// 文字色 白
						if( selAsk == loop ) {
							window_draw( SCREEN_OFS_X+297,307+(loop*92), 368, 60, 4 );
							set_act_col();
							mask |= 4;
						}
						
						drawString_sub(str[loop], (SCREEN_WIDTH/2), 307+(loop*92)+12, mask );
					}					
				}
				
				else if( selItm >= 2 && selItm <= 2+2 ) {
		        	ac_bar( SCREEN_OFS_X+103,477, 752 );
					
					// Up to four rows from itemIdxSta are shown. During a scroll the rows slide by
					// thirds of the 81 px row pitch, counted by sbar_list_ofs_cnt, in the
					// direction of sbar_vec.
					int maxx = 2+2;						// 手持ち表示可能数
					int loop_mem;
					int list_ofs = 0;
					
					loop_mem = itemIdxSta;
					
					//	途中まで移動時は移動先のテーブルを取得表示
					if( sbar_list_ofs_cnt % 3 > 0 ) {
						if( sbar_vec > 0 && loop_mem >= 1 )
							loop_mem--;
						if( sbar_vec < 0 )
							list_ofs = -81;
					}
					//	全移動完了時はベースのテーブルを取得表示
					else if( sbar_list_ofs_y != 0 ) {
						list_ofs = sbar_list_ofs_y;
						if( sbar_list_ofs_y > 0 && loop_mem >= 1 ) {
							loop_mem--;
							list_ofs -= 81;
						}
					}

					for( loop = 0; loop < maxx; ) {

						// Stops early when the list has fewer entries than visible rows.
						if( loop_mem >= have_item_list_max )
							break;

						yp = 153+15+( loop * 81 ) + ((81 * sbar_list_ofs_cnt * sbar_vec *-1)/3)+list_ofs;

						window_draw( SCREEN_OFS_X+185,yp, 592, 60, 2 );

						mask = 0;
						
						setColor( 16777215 );			// 文字色 白
						// The cursor row uses window style 4 while browsing (selItm 2) and style 8
						// while a dialog is open over the list.
						if( loop_mem == itemIdx ) {
							if( selItm == 2 )
								window_draw( SCREEN_OFS_X+185,yp, 592, 60, 4 );
							else
								window_draw( SCREEN_OFS_X+185,yp, 592, 60, 8 );

							set_act_col();
							mask |= 4;
						}
						
						// Columns of kakin_item_para as used here: 0 is compared with the point
						// balance, 2 is the item number, 4 is the holding limit. A row at its
						// limit or costing more than the balance is drawn grey with mask 0, dark
						// grey under the cursor.
						if( get_have_item_num( kakin_item_para[loop_mem][2], 0)
							>= kakin_item_para[loop_mem][4]
							|| sint_get( kakin_hensu, 0) < kakin_item_para[loop_mem][0] ) {
							mask = 0;
							
							setColor( 11842740 );		// 文字色 灰
							if( loop_mem == itemIdx ) {
								setColor( 5526612 );		// 文字色 暗灰
							}
						}
						
						drawString_sub( kakin_item_list[have_item_list[loop_mem]],
							SCREEN_OFS_X+190+32, yp+14, mask );
						
						// Column 0 is drawn as the price figure and column 1 as the icon pattern.
						draw_kazu_img( kakin_item_para[have_item_list[loop_mem]][0],1,
							SCREEN_OFS_X+737,yp+15,4,1);
						draw_ptn( kakin_item_para[have_item_list[loop_mem]][1], SCREEN_OFS_X+190, yp+14 );

						reset_clip();

						++loop;
						++loop_mem;
					}
					
					// These decorations are drawn after the rows, so they cover rows that slid
					// into the header or footer band.
					draw_ptn( 315, SCREEN_OFS_X+50, 46);
					ac_bar( SCREEN_OFS_X+103,155, 752 );
					draw_ptn_sub( 315, SCREEN_OFS_X+50, 425, 0, 100, 170);
					ac_bar( SCREEN_OFS_X+103,477, 752 );

					setColor( 16777215 );			// 文字色 白
					if( itemIdx != -1 && selItm == 2 ) {
						if( get_have_item_num( kakin_item_para[itemIdx][2], 0)
							< kakin_item_para[itemIdx][4] ) {
							
							// item_setumei_tbl holds two description lines per item, at item*2 and
							// item*2+1.
							drawString( item_setumei_tbl[kakin_item_para[itemIdx][2]*2],
								SCREEN_OFS_X+111, 477+16);
							drawString( item_setumei_tbl[kakin_item_para[itemIdx][2]*2+1],
								SCREEN_OFS_X+111, 519+16);
							// The note shows the limit minus one: a limit of 1 gives the "only
							// when not held" text, and a limit of 3 gives "2 or fewer".
							if( kakin_item_para[itemIdx][4]-1 == 0 )
								drawString( "※未所持時にのみ購入可(現所持数:"
									+get_have_item_num( kakin_item_para[itemIdx][2], 0)+")",
									SCREEN_OFS_X+111, 561+16);
							else
								drawString( "※"+(kakin_item_para[itemIdx][4]-1)
									+"個以下所持時に購入可(現所持数:"
									+get_have_item_num( kakin_item_para[itemIdx][2], 0)+")",
									SCREEN_OFS_X+111, 561+16);
						}
						else {
							setColor( 65535 );			// 文字色 シアン
							drawString( "所持限界数を超えるため",
								SCREEN_OFS_X+111, 477+16);
							drawString( "購入する事が出来ません",
								SCREEN_OFS_X+111, 519+16);
						}
					}

					// Passes the list start, the four visible rows and the list length.
					draw_item_bar_sub( itemIdxSta,2+2,have_item_list_max,1);
					
					setColor( 16777215 );			// 文字色 白
					
					// selItm 3 asks for confirmation and selItm 4 reports the purchase, both drawn
					// over the list.
					if( selItm == 3 ) {
						draw_yes_no_dlg("このアイテムを購入しますか？", selAsk );
					}
					else if( selItm == 4 ) {
						draw_dlg_sub( kakin_item_list[itemIdx]+"を","購入しました!",0);
					}
				}
				
				else if( selItm == 5 ) {		// 確認メッセージ
					// The save question takes its two choices from ask_str, spaced 92 px apart
					// rather than the 81 px used on the other confirmation screens.
					setColor( 16777215 );			// 文字色 白

					drawStringCenter("現在のデータをセーブします｡",
						(SCREEN_WIDTH / 2), 243);
					
					drawString("｢いいえ｣を選ぶと購入結果は", SCREEN_OFS_X+111,
						477+16);
					drawString("全てキャンセルされます。　", SCREEN_OFS_X+111,
						519+16);
	
					ac_bar( SCREEN_OFS_X+103,477, 752 );

					// 選択肢表示
					for( choice_idx = 0; choice_idx < 2; choice_idx++ ) {
						window_draw( SCREEN_OFS_X+297,307+(choice_idx*(84+8)), 368, 60, 2 );

						setColor( 16777215 );			// 文字色 白
						mask = 1;
						
						if( selAsk == choice_idx ) {
							window_draw( SCREEN_OFS_X+297,307+(choice_idx*(84+8)), 368, 60, 4 );
		
							set_act_col();
							mask |= 4;
						}
						
						drawString_sub(ask_str[choice_idx], SCREEN_CTR_X, 307+(choice_idx*(84+8))+12, mask );
					}
				}

				else if( selItm == 6 ) {
					// Shown after the save is declined; the yellow lines say that both the save
					// and the purchases were cancelled.
					setColor( 16777215 );			// 文字色 白

					drawStringCenter("データのセーブを",(SCREEN_WIDTH / 2), 275);
					drawStringCenter("キャンセルしました｡", (SCREEN_WIDTH / 2), 317);

					setColor( 16776960 );
					setHutiColor( 0 );
					drawString_sub("決定キーで戻ります｡", SCREEN_WIDTH / 2, 573,
						5 );

					setColor( 16776960 );
					setHutiColor( 0 );
					mask = 5;
					drawString_sub("アイテムの購入は", (SCREEN_WIDTH / 2), 359, mask );
					drawString_sub("キャンセルされました｡", (SCREEN_WIDTH / 2), 401, mask );
				}
			}

			else if( selGrp == 1 ) {
				// selGrp 1 and 2 are yes/no screens from ask_str shown before the point purchase
				// or the point refresh; the final branch, for any other selGrp, uses review_str.
				setColor( 16777215 );			// 文字色 白
		        reset_clip();
				drawStringCenter("ポイントを購入するには", (SCREEN_WIDTH / 2), 179);
				drawStringCenter("購入画面で手続きを行う必要があります｡", (SCREEN_WIDTH / 2), 221);
				drawStringCenter("データセーブ後に通信が発生します｡", (SCREEN_WIDTH / 2), 263);
	        	ac_bar( SCREEN_OFS_X+103,477, 752 );
				
				setColor( 16777215 );			// 文字色 白

				drawStringCenter("購入手続き後、アプリに復帰しなかった場合、",
					(SCREEN_WIDTH / 2), 477+16);
				drawStringCenter("ポイント情報の更新を手動で行ってください｡",
					(SCREEN_WIDTH / 2), 519+16);
					
				// 選択肢表示
				for( choice_idx = 0; choice_idx < 2; choice_idx++ ) {
					window_draw( SCREEN_OFS_X+297,307+(choice_idx*(81)), 368, 60, 2 );

					setColor( 16777215 );			// 文字色 白
					mask = 1;
					
					if( selAsk == choice_idx ) {
						window_draw( SCREEN_OFS_X+297,307+(choice_idx*(81)), 368, 60, 4 );
	
						set_act_col();
						mask |= 4;
					}
					
					drawString_sub(ask_str[choice_idx], SCREEN_CTR_X, 307+(choice_idx*(81))+12, mask );
				}
			}
			
			else if( selGrp == 2 ) {
		        reset_clip();
		        
				setColor( 16777215 );			// 文字色 白
				drawStringCenter("ポイント情報の更新をするには", (SCREEN_WIDTH / 2), 179);
				drawStringCenter("通信を行う必要があります｡", (SCREEN_WIDTH / 2), 221);

				drawStringCenter("データセーブ完了後に通信を行います",
					(SCREEN_WIDTH / 2), 477+16);

	        	ac_bar( SCREEN_OFS_X+103,477, 752 );

				// 選択肢表示
				for( choice_idx = 0; choice_idx < 2; choice_idx++ ) {
					window_draw( SCREEN_OFS_X+297,307+(choice_idx*(81)), 368, 60, 2 );

					setColor( 16777215 );			// 文字色 白
					mask = 1;
					
					if( selAsk == choice_idx ) {
						window_draw( SCREEN_OFS_X+297,307+(choice_idx*(81)), 368, 60, 4 );
	
						set_act_col();
						mask |= 4;
					}
					
					drawString_sub(ask_str[choice_idx], (SCREEN_WIDTH / 2), 307+choice_idx*81+12, mask );
				}
			}
			else {
		        reset_clip();
		        
				setColor( 16777215 );
				drawStringCenter("データ保存後､Google Playにアクセスします。", (SCREEN_WIDTH / 2), 179);
				drawStringCenter("「レビューを書く」を選択すると､セーブ画面に", (SCREEN_WIDTH / 2), 477+16);
				drawStringCenter("移行し、セーブ完了後に通信を行います。", (SCREEN_WIDTH / 2), 519+16);

	        	ac_bar( SCREEN_OFS_X+103,477, 752 );
				
				// 選択肢表示
				for( choice_idx = 0; choice_idx < 2; choice_idx++ ) {
					window_draw( SCREEN_OFS_X+297,307+(choice_idx*(81)), 368, 60, 2 );

					setColor( 16777215 );			// 文字色 白
					mask = 1;
					
					if( selAsk == choice_idx ) {
						window_draw( SCREEN_OFS_X+297,307+(choice_idx*(81)), 368, 60, 4 );
	
						set_act_col();
						mask |= 4;
					}
					
					drawString_sub(review_str[choice_idx], (SCREEN_WIDTH / 2), 307+(choice_idx*(81))+12, mask );
				}
			}
		}
		menu_top("カスタム",2);
	}	// void kakin_menu_draw() end
	
	// 道場メニュー
	void doujyou_menu_draw() {
		int loop;
		int mask;

		cock_bg( 588 );
		reset_clip();
		// A row for each party member, then the row to leave; the cursor's row is lit.
		for( loop = 0; loop <= player_max; loop++ ) {
			mask = 1;
			if( loop == selNum ) {
				window_draw( SCREEN_OFS_X+297,100+(loop*81), 368, 60, 4 );
				set_act_col();
				mask |= 4;
			}
			else {
				window_draw( SCREEN_OFS_X+297,100+(loop*81), 368, 60, 2 );
				setColor( 16777215 );
			}
			// Party members are identified by scr_hensu[262 + slot], which indexes ply_name_tbl;
			// the row at player_max is the exit row.
			drawString_sub( (loop < player_max) ? ply_name_tbl[scr_hensu[262+loop]] : "やめる", SCREEN_CTR_X, 100+(loop*81)+12, mask );
		}
		menu_top("道場",2);
	}
	
	// 闘技場メニュー
	void tougijyou_menu_draw() {
		
		// selSys 0 chooses a course (selGrp), 1 chooses a difficulty (scr_hensu[19]) and 2 shows
		// the confirm dialog. sel_entry combines course and difficulty through tougijyou_num_get
		// and indexes the level, rule and prize tables.
		int loop;
		int cnt;
		int sel_entry;
		int cell_entry;
		int mask;
		int max;
		int diff_max;
		int haikei;
		int dat;
		float font_size;
		string[] str = { "初　級", "中　級", "上　級" };
		string[] diff_str = { "イージー", "ノーマル", "ハード" };
		
		// The game font size is saved here and restored after each temporary change to 36 or 24.
		font_size = Java.Graphics.GetGameFontSize();
		
		sel_entry = tougijyou_num_get( selGrp, scr_hensu[19] );
		haikei = tougijyou_henTWin_get();
		
		// scr_hensu[721] selects a row of three fees in tougijyou_sankahi_list, one per course,
		// read at dat*3 + selGrp.
		dat = scr_hensu[721];
		
		cock_bg( 588 );

		ac_bar( SCREEN_OFS_X+162,112, 626 );

		ac_bar( SCREEN_OFS_X+103,454, 752 );

		reset_clip();
		setColor( 16777215 );			// 文字色 白
		
		window_draw( SCREEN_OFS_X+148,3, 198, 48, 2 );
		setColor( 16777215 );
		setHutiColor( 0 );
		drawString_sub("闘技場", SCREEN_OFS_X+246, 11, 5);

		window_draw( SCREEN_OFS_X+353,3, 454, 48, 2 );

		drawString("所持金",SCREEN_OFS_X+377, 11);
		draw_ptn( 154, SCREEN_OFS_X+757, 13 );
		draw_kazu_img( sint_get( scr_hensu,242),1,SCREEN_OFS_X+731,13,4,1 );
		
		if( selSys == 0 ) {
			drawStringCenter("どのコースに挑戦しますか？", SCREEN_CTR_X, 77);

			Java.Graphics.SetGameFontSize( 36.0f );
			drawString("参加費",SCREEN_OFS_X+454, 205);
			draw_ptn( 154, SCREEN_OFS_X+803, 208 );

			Java.Graphics.SetGameFontSize( font_size );		
			draw_kazu_img( tougijyou_sankahi_list[(dat*3)+selGrp],1,SCREEN_OFS_X+777,208,4,1 );
		}
		else if( selSys >= 1 ){

			Java.Graphics.SetGameFontSize( 36.0f );
			drawString("参加費",SCREEN_OFS_X+454, 205);
			draw_ptn( 154, SCREEN_OFS_X+803, 208 );

			Java.Graphics.SetGameFontSize( font_size );		
			draw_kazu_img( tougijyou_sankahi_list[(dat*3)+selGrp],1,SCREEN_OFS_X+777,208,4,1 );

			drawStringCenter(str[selGrp]+"コースに参加｡(LV:"+tougijyou_suishou_lv_list[sel_entry]+"相当)", SCREEN_CTR_X, 77);

			drawString("ルール："+tougijyou_jyouken_list[sel_entry], SCREEN_OFS_X+80, 576);
		}
		
		// Counts the nonzero values among nine counters starting at the index from
		// tougijyou_henTWin_get, clamping each stored value to 999.
		loop = 0;
		cnt = 0;
		for( ; loop < 9; loop++) {
			if( scr_hensu[haikei+loop] > 999 )
				scr_hensu[haikei+loop] = 999;
			if( scr_hensu[haikei+loop] != 0 )
				cnt++;
		}
			
		max = 3;
		
		for( loop = 0; loop < max; loop++ ) {
			mask = 0;
			
			reset_clip();
			
			if( loop == selGrp ) {
				// The selected course uses style 4 while it is being chosen and style 8 once later
				// states hold it.
				if( selSys == 0 ) {
					window_draw( SCREEN_OFS_X+107+(253*loop),136,240, 60, 4 );
		
					set_act_col();
					mask |= 4;
				}
				else {
					window_draw( SCREEN_OFS_X+107+(253*loop),136,240, 60, 8 );
					setColor( 16777215 );
				}
			}
			else {
				window_draw( SCREEN_OFS_X+107+(253*loop),136,240, 60, 2 );
				setColor( 16777215 );
			}
			
			// Courses past cnt/3 are greyed: with cnt 4, 4/3 = 1, so beginner and intermediate
			// stay normal and advanced is grey.
			if( loop > cnt/3 ) {
				mask = 0;
				setColor( 9737364 );
			}
			
			drawString_sub(str[loop], SCREEN_OFS_X+227+(loop*253), 148, mask|1 );
		}
		
		reset_clip();
		setColor( 16777215 );
		drawStringCenter("難易度", SCREEN_CTR_X, 467);

		diff_max = 3;
		
		for( loop = 0; loop < diff_max; loop++ ) {
			mask = 0;
			
			reset_clip();

			if( selSys >= 1 && loop == scr_hensu[19] ) {
				if( selSys == 1 ) {
					window_draw( SCREEN_OFS_X+107+(253*loop),506,240, 60, 4 );
		
					set_act_col();
					mask |= 4;
				}
				else {
					window_draw( SCREEN_OFS_X+107+(253*loop),506,240, 60, 8 );
					setColor( 16777215 );
				}
			}
			else {
				window_draw( SCREEN_OFS_X+107+(253*loop),506,240, 60, 2 );
				setColor( 16777215 );
			}
			
			cell_entry = tougijyou_num_get( selGrp, loop );
			
			// Easy on an open course is always shown enabled. Every other cell is greyed unless
			// the flag for the entry before it is set (120 + cell_entry - 1).
			if( loop > 0 || selGrp > cnt /3 ) {
				if( scr_flg[120+(cell_entry - 1)] == 0 ) {
					mask = 0;
					setColor( 9737364 );
				}
			}
			
			drawString_sub(diff_str[loop], SCREEN_OFS_X+227+(253*loop), 519, mask|1 );
			
			// sel_entry/3*3 rounds down to the first difficulty of the course, so the mark lands on
			// each difficulty whose own flag is set.
			if( scr_flg[120+(sel_entry/3*3)+loop] != 0 ) {
				draw_ptn( 254, SCREEN_OFS_X+308+(253*loop), 519 );
				reset_clip();
			}
		}
		
		Java.Graphics.SetGameFontSize( 24.0f );
		setColor( 13107196 );
		drawString("1回戦", SCREEN_OFS_X+132, 252);
		setColor( 8973823 );
		drawString("2回戦", SCREEN_OFS_X+132, 284);
		setColor( 3201527 );
		drawString("3回戦", SCREEN_OFS_X+132, 316);
		setColor( 65454 );
		drawString("最終戦", SCREEN_OFS_X+132, 348);

		// Four rows, one per round, each team name taken through tougijyou_grop_num_get for the
		// course.
		for( loop = 0; loop < 4; loop++ ) {	// チーム名表示
			setColor( 16777084 );
			drawString( tougijyou_emy_grp_name[tougijyou_grop_num_get( selGrp, loop )],
				SCREEN_OFS_X+132+24*5,
			    252+loop*32);
			setColor( 16777215 );
			drawString( "チーム",
				SCREEN_OFS_X+132+24*26,
						252+loop*32);
		}
		
		
		setColor( 65453 );
		drawString( "景品", SCREEN_OFS_X+132+12, 380 );

		setColor( 16777215 );
		// Each entry has two prizes, at sel_entry*2 and sel_entry*2+1; an icon value of -1 shows
		// the word "スキル" in place of the icon.
		if( tougijyou_shouhin_icon[sel_entry*2] != -1 )
			draw_ptn_sub( tougijyou_shouhin_icon[sel_entry*2],SCREEN_OFS_X+132+24*6, 380,0,30);
		else
			drawString( "スキル", SCREEN_OFS_X+132+24*5, 380 );
		
		if( tougijyou_shouhin_icon[sel_entry*2+1] != -1 )
			draw_ptn_sub( tougijyou_shouhin_icon[sel_entry*2+1],SCREEN_OFS_X+132+24*6, 380+32,0,30);
		else
			drawString( "スキル",SCREEN_OFS_X+132+24*5, 380+32 );

		drawString("：",SCREEN_OFS_X+132+24*8,380);
		drawString("：",SCREEN_OFS_X+132+24*8,380+32);
		reset_clip();
		
		drawString(tougijyou_shouhin_list[sel_entry*2],SCREEN_OFS_X+132+24*9,380);
		drawString(tougijyou_shouhin_list[sel_entry*2+1],SCREEN_OFS_X+132+24*9,380+32);

		Java.Graphics.SetGameFontSize( font_size );
		
		// The dialog is drawn last so it sits over the whole screen.
		if( selSys == 2 ) {
			draw_yes_no_dlg("挑戦しますか？", selAsk );
		}
	}
	
	// 名前入力系メニュー
	void name_input_draw( int mode ) {
		
	}
// システム画面のメニュー切り替え操作(キー/タッチ)の処理部
void system_key_con() {

	// Runs only while genCnt is 0. A joyTrg bit of 4194304 outside title_jump sets genCnt and
	// genFlg to 1, so this handler then does nothing until genCnt returns to 0; otherwise a touch
	// on the four tabs or key bits update selSys.
	if( genCnt == 0 ) {
		if( (joyTrg & 4194304) != 0 && title_jump == 0 ) {
			// タッチされてたら左クリックと同じ時のキー処理
			genCnt			= 1;
			genFlg			= 1;
			sftKeyChg		= 3;
			sftKeyChg2		= 0;
			snd_req_sub(17, 1);
			not_flip_cnt	= 2;
		}
		else {

			touch_sel = -1;
			// Touch returns the index of the touched tab, or -1.
			touch_sel = Touch( 4, 4, (SCREEN_WIDTH - 854)/2 +142,
				80,115, 115, 150, 0,0,0);

			if( touch_sel != -1 || (joyTrg & 1048608) != 0 ) {
				
				// By precedence this reads (touched the current tab) || (no touch), so a key press
				// or a tap on the active tab goes here, and a tap on another tab switches to it.
				if( touch_sel != -1 && touch_sel == selSys || touch_sel == -1 ) {
				    if( (scr_flg[15] == 0 && scr_hensu[230] == 0 && btl_jump == 0 || selSys != 0 )
				        && (sys_save[12] != 0 && !isXperiaPlay || isXperiaPlay && xperiaPlayMode == 1) ) {
						selGrp = 1;
					    // Clears these bits from joyTrg so the press is consumed.
					    joyTrg &= ~1048608;
						sftKeyChg2	= 0;
						snd_req_sub(17, 1);
					}
				}
				else {
					snd_req_sub(16, 1);
					// Switching tabs resets gamPha from sys_menu_chg_pha, the option cursor and
					// the help indices. Tab 3 loads the help pattern into image slot 2 if it is
					// absent; the other tabs free that slot.
					selSys = touch_sel;
					gamPha = sys_menu_chg_pha[selSys];
					selOpt = 0;
					help_idx = 255;
					help_sub_idx = help_idx_sta = 0;

					snd_req_sub(16, 1);

					sftKeyChg	= 3;
					sftKeyChg2	= 9;

					if( selSys == 3 ) {
						if( _tex_tbl[2] == null && all_pat[2] == null ) {
							image_ptn_set2( "set", 2, help00_ptn, 747,192, 255 );
						}
					}
					else {
						if( _tex_tbl[2] != null || all_pat[2] != null ) {
							image_delete( 2 );
						}
					}
				}
			}
			else if( sys_save[12] != 0 && !isXperiaPlay || isXperiaPlay && xperiaPlayMode == 1) {
				// 項目切り替え
				if( (joyCnt & 327760 ) != 0 && genCnt == 0 ) {
					// 327760 is the union of 65552 and 262208: the first moves one tab left, the
					// second one right, wrapping within 0..3 (0 minus one gives 3).
					if( (joyCnt & 65552) != 0 )
						selSys--;
					else if( (joyCnt & 262208) != 0 )
						selSys++;

					if( selSys < 0 )
						selSys = 3;
					if( selSys >= 4 )
						selSys = 0;

					gamPha = sys_menu_chg_pha[selSys];
					selOpt = 0;
					help_idx = 255;
					help_sub_idx = help_idx_sta = 0;

					snd_req_sub(16, 1);
					sftKeyChg	= 3;
					sftKeyChg2	= 9;

					if( selSys == 3 ) {
						if( _tex_tbl[2] == null && all_pat[2] == null ) {
							image_ptn_set2( "set", 2, help00_ptn, 747,192, 255 );
						}
					}
					else {
						if( _tex_tbl[2] != null || all_pat[2] != null ) {
							image_delete( 2 );
						}
					}
				}
			}
		}
	}
}
	// 磁場(属性・未属性)の取得
	int get_mag_zoku( int skl_no ) {
	
		int ret = 0;
		return ret;
	}
	void btl_face_chg(int x, int y, int chr, int face_ptn, int e_type, int m_type, int t_type){}
	
	// 戦闘画面の各変数初期化
	void btl_data_ini() {
		// Resets per-action battle state before the actor at the head of btl_act_que_tbl acts. The
		// turn counting runs first because it reads ev_atk_flg, which is cleared further down.
		int i;
		
		ret_btl_pha_idx = 0;
		skillIdxSta = 0;
		moji_time	= 0;
		btl_moji_flg = 0;

		selBtl		= 0;
		selBtlBk	= 0;
		other_flg	= 0;
		btlemyTime		= 0;
		
		// The actor's turn count rises unless its flag bit 4 is set, a player combo is continuing,
		// or this is an event attack. When an enemy acts, each enemy at 0 HP or below also has its
		// death-turn counter raised, indexed from 0 by i - btl_ply_max.
		if( (btl_chr_flg[btl_act_que_tbl[0]] & 4) == 0 ) {
			if( bcombo_ply_flg == false || btl_act_que_tbl[0] >= btl_ply_max ) {
				if( !ev_atk_flg ) {
					btl_chr_turn[btl_act_que_tbl[0]]++;		//	ターンキャラクターの行動回数間加算
					if( btl_act_que_tbl[0] >= btl_ply_max ) {
						for( i = btl_ply_max; i < btl_chr_max; i++ ) {
							if( btl_chr_hp[i] <= 0 )
								btl_chr_death_turn[i-btl_ply_max]++;
						}
					}
				}
			}
		}
		
		keep_act_chr_idx = (byte)btl_act_que_tbl[0];
		
		for( i = 0; i < 4; i++ ) {
			renkei_atk_clr_flg[i] = false;
			efe_chr_draw_flg[i] = false;
		}
		for( i = 0; i < 10; i++ ) {
			btl_req_wait_time[i] = 0;
		}
		
		// Damage and stun tracking is cleared only when no player combo is running; during a combo
		// it is kept, and both the animation and text timers start at 5 instead of 0.
		if( bcombo_ply_flg == false ) {
			for( i = 0; i < 10; i++) {
				dam_keep_tbl[i] = 0;
				over_kill_num[i]= 0;
			}
			
			stan_hit_num = 0;
			keep_skl_no = 0;
			
			stan_chk_dam_idx = -1;
			btl_auto_flg_chg_chk_flg = false;
			subsuteyu_flg = false;
		}
		else {
			int tim = 5;
			btlaniTime		= (sbyte)tim;
			moji_time		= tim;
		}
		
		btl_damage_point	= 0;
		battle_efe_idx		= -1;
		selUse				= 0;
		itemIdx				= 0;
		itemIdxSta			= 0;
		damage_wait			= 0;
		ran_move_tag_tbl_idx = -1;
		ran_move_mode		= 0;
		
		btl_move_wait		= 0;
		reflect_cnt			= 0;
		reflect_cnt_keep	= 0;
		double_atk_death_time = -1;
		mov_chk_cnt = 0;
		efe_chk_cnt = 0;
		
		btlaniTime2			= -1;

		for( i = 0; i < 6; i++ ) {
			steal_item_no[i] = -1;
			steal_msg[i]	 = "";
		}

		sys_win_tim			= 0;						//	戦後の勝利報酬表示時間の初期化

		rand_inori_no		= 0;
		steal_msg_idx		= 0;
		
		wait_ofs = 0;
		
		chr_def_flg = 0;
	
		kibako_idx			= 0;
		dam_req_num			= 0;					//	同時に行われるダメージ描画の数
		dam_req_idx			= -1;					//	同時に行われるダメージ描画の開始idx値

		keep_snd_wait		= 0;
		keep_atk_wait		= 0;
		
		top_tag_idx	= -1;
		
		kibako_set_flg		= false;
		kibako_open_flg 	= false;
		btl_menu_flg = false;
		atk_auto_flg = false;				//	攻撃自動化処理フラグの初期化
		kaiwa_flg = false;					//	戦闘中会話イベントフラグ
		inferno_flg	= false;				// インフェルノ合体フラグ
		
		narabi_win_flg = false;				//	ボス並び勝利モードフラグ
		death_set_flg = false;				// 勝利後死亡判定設定の処る
		mahi_sleep_flg = false;				//	混乱・狂気のみ及び睡眠
		
		dam_limit_flg = false;				//	ダメージ上限突破フラグ
		
		dam_ref_flg = false;				// ダメージ反射
		
		heel_flg = false;					// 回復行動か？
		ran_dam_flg = false;
		nor_atk_heel_flg = false;

		tag_set_flg = false;				//	タグ設定未処理
		nakama_kougeki_flg = false;
		
		fa_tuika_dam_flg = false;		//	追加ダメージ判定済みか？処理
		
		steal_msg_flg = false;				//	盗み行動からの取得アイテムを一所持個数判定・削除
		
		semi_auto_flg = false;				// セミオート判定フラグ
		
		she_hit_flg = she_miss_flg = false;
		
		jyogai_flg = false;
		
		skl_combo_num_flg = false;
		
		raging_flg = false;
		
		konran_tag_chg_flg = false;
		
		all_escape_flg = false;
		
		atk_hit_draw_flg = false;
		
		ev_atk_flg = false;
		
		non_mov_flg = false;
		
		therion_hit_flg		= false;
		shuffle_flg			= false;
		atk_tuigeki_flg		= false;
		skl_hatudou_miss_flg= false;

		non_chr_mode_flg	= false;

		half_dam_hit_flg	= false;

		item_show_mode = 0;
		
		// The command cursor is set up only when a player is the actor.
		if( btl_act_que_tbl[0] < btl_ply_max ) {
			sel_ctrl_sub_init( 2, selBtl, 6, 3, 1 );
		}
		

		// The message log is cleared only when the first log timer is negative and no combo is
		// running.
		if( bmsg_log_time[0] < 0  && bcombo_ply_flg == false) {
			btl_msg_log_clear();
		}

		for( i = 0; i < 10; i++) {
			one_draw_efe_idx[i][0] = -1;
			one_draw_efe_idx[i][1] = -1;
		}

		ply_stat_draw_flg = 1;
	}

	// ダメージ描画サブ
	int dam_draw_req_sub(int idx, int dam, int wait, int dam_flg){


		// Requests a damage number for a character and returns a damage value, with style 22
		// unless dam_flg supplies another.
		int dat = 22;
		
		int	ret;
		
		if( dam_flg != 0 ) {
			dat = dam_flg;
		}
		
		// For an overkill target with positive damage, a marker request (value 0, style 21) comes
		// first and the number follows at wait + 4. A player then shows a tenth of the damage, at
		// least 1, and the full damage is returned: 7 shows 1 and 45 shows 4. An enemy shows the
		// full amount with dat.
		if( over_kill_num[idx] != 0 && dam > 0 ) {
			//	ダメージ表示
			dam_draw_req(idx, 0, 21,6,wait);

			if( idx < btl_ply_max ) {
				int shown_dam = dam / 10;
				if( shown_dam == 0 )
					shown_dam = 1;
				dam_draw_req(idx, shown_dam*-1, 20,7,wait+4);
				ret = dam;
			}
			else {
				ret = dam_draw_req(idx, dam*-1, dat,7,wait+4);
			}
		}
		else {
			// Negative damage uses style 0; in every path the value is negated before the request.
			if( dam < 0 ) {
				dat = 0;
			}
			
			ret = dam_draw_req(idx, dam*-1, dat,7,wait);
		}

		return ret;
	
	}

}

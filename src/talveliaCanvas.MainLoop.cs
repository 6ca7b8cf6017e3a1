/*
 * Runs one frame of the game. paint_sub first handles a one-time clear, blank frames, input
 * collection and the touch-versus-key mode, then the quit dialog, message dialogs and one step of
 * any queued resource load, and it returns early from several of these. Otherwise it dispatches
 * once on gamPha. The cases cover boot, logos, the title, the load and save lists, prologue, map
 * entry, battle setup and battle frames, help, options, campaign, trial-end screens, credits and
 * debug screens. State lives mostly in static talveliaCanvas fields: a case hands over by setting
 * gamPha, often with goto so the next phase's first frame runs in the same call, and leaves
 * bk_gamPha, selector backups and soft-key requests for the screen that follows. key_proc must
 * fill joy, joyTrg and joyCnt before any case reads them, and dialogs zero those words so phase
 * code can still draw but cannot act. A shared tail applies pending soft-key icon changes and
 * draws dialogs on top.
 */
using System;
using UnityEngine;


public partial class talveliaCanvas : MonoBehaviour
{
	/// <summary>
	/// Called once per frame. It can leave early after the first-frame clear, a blank frame, a
	/// chained dialog message or a resource-load step. Every other frame runs exactly one gamPha
	/// case and then the shared tail at the end.
	/// </summary>
	public void paint_sub ()
	{
		// idx, work, tmp, sub, cnt and flg are scratch values reused by many cases with different
		// meanings. A case must set them before reading them and must not rely on a value left by
		// an earlier case or an earlier frame.
		int idx = 0;
		int work = 0;
		int tmp = 0;
		int mapX = 0;
		int mapY = 0;
		int cnt = 0;
		int selInit = 0;
		int flg = 0;
		int ans = 0;
		int sub = 0;
		int monHp = 0;
		int monSp = 0;
		int monIdx = 0;
		int rateStr = 0;
		int rateAgl = 0;
		int rateHp = 0;
		int rateDef = 0;
		bool escSkip = false;
		bool flag = false;
		float fontSize = 0f;
		// The first frame only clears the screen and collects garbage; all input and drawing start
		// on the next frame.
		if (this.init_flg == 0) {
			// Setting init_flg to 1 makes this branch run once for the object's lifetime. Later
			// frames go straight on to the blank-frame check.
			this.init_flg = 1;
			talveliaCanvas.setColor (0);
			talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
			GC.Collect ();
			return;
		}
		
		// While back_draw_cnt is above zero, whole frames are blanked and skipped. KeyPad gets the
		// remaining count so both sides count down together.
		if (talveliaCanvas.back_draw_cnt > 0) {
			talveliaCanvas.setColor (0);
			talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
			talveliaCanvas.back_draw_cnt--;
			KeyPad.KeyPad.SetBackDrawCnt (talveliaCanvas.back_draw_cnt);
			
			// Returning here also skips key_proc and every phase, so nothing reacts to input while
			// the count is above zero.
			return;
		}
		
		// The base font is selected at the start of every frame that gets past the blank frames,
		// before any drawing.
		talveliaCanvas.setFont (talveliaCanvas.fonts);
		// Keep the previous mode so a switch during this frame can be detected after xplay_ctrl
		// updates it.
		bool prevXperiaPlay = this.isXperiaPlay;
		// xplay_ctrl can change isXperiaPlay, which is why the previous value was copied first.
		this.xplay_ctrl ();
		
		// On a mode switch inside the system, load or save screens, selection moves to group 1 so
		// the cursor is not left in a group the new input mode cannot reach.
		if (this.isXperiaPlay != prevXperiaPlay && (int)talveliaCanvas.sys_save [12] != 0) {
			
			// Phases 18, 21, 25 and 19 are the help, load list, save list and options screens
			// handled further down. This same four-phase test appears again wherever the cursor
			// group has to be reset.
			if (talveliaCanvas.gamPha == 18 || talveliaCanvas.gamPha == 21 || talveliaCanvas.gamPha == 25 || talveliaCanvas.gamPha == 19) {
				
				// The move is skipped only when selGrp is 0 and genCnt is exactly 1. That is the
				// state the save screen sets when it opens its own prompt, so that prompt keeps
				// its cursor.
				if (talveliaCanvas.selGrp != 0 || talveliaCanvas.genCnt != 1) {
					
					talveliaCanvas.selGrp = 1;
					talveliaCanvas.sftKeyChg2 = 0;
				}
			}
		}
		
		// key_proc fills joy (held), joyTrg (newly pressed) and joyCnt (repeat) for this frame.
		// Everything below reads these three words, and several blocks zero them to stop later
		// code from acting.
		this.key_proc ();
		
		// A soft-key bit held in any of the three input words starts a 5-frame window. A second
		// hit inside that window wipes all input, so one press cannot fire on two frames in a row.
		if (((talveliaCanvas.joyCnt | talveliaCanvas.joy | talveliaCanvas.joyTrg) & 6291968) != 0) {
			if (talveliaCanvas.skip_soft > 0) {
				// Both the held and the trigger word are zeroed, together with the repeat word, so
				// no branch below sees the repeated press.
				talveliaCanvas.joy = (talveliaCanvas.joyTrg = 0);
				talveliaCanvas.joyCnt = 0;
			} else {
				talveliaCanvas.skip_soft = 5;
			}
		}
		// The window counts down every frame whether or not a key is held, so it closes five
		// frames after it opened.
		if (talveliaCanvas.skip_soft > 0) {
			talveliaCanvas.skip_soft--;
		}
		if (this.isXperiaPlay) {
			// The code below treats a position of (-1, -1) as no touch this frame. Any other value
			// is a touch, measured in the same coordinates as the corner squares.
			Vector2 touchAreaOfsPos = KeyPad.KeyPad.GetTouchAreaOfsPos (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT, false);
			// With isXperiaPlay, pressing a key outside this mask switches to key mode
			// (xperiaPlayMode 1). A touch outside the two soft-key corners switches back.
			if ((talveliaCanvas.joy & -6291457) != 0 && this.xperiaPlayMode == 0) {
				
				// The same help, load, save and options phase test as above. Entering key mode
				// there puts the cursor in group 1 so keys have something to move.
				if (talveliaCanvas.gamPha == 18 || talveliaCanvas.gamPha == 21 || talveliaCanvas.gamPha == 25 || talveliaCanvas.gamPha == 19) {
					
					if (talveliaCanvas.selGrp != 0 || talveliaCanvas.genCnt != 1) {
						
						talveliaCanvas.selGrp = 1;
						talveliaCanvas.sftKeyChg2 = 0;
					}
				}
				// xperiaPlayMode 1 is key mode. Many screens below check for xperiaPlayMode 0 to
				// decide whether touch alone drives the cursor.
				this.xperiaPlayMode = 1;
			} else if (touchAreaOfsPos.x != -1f || touchAreaOfsPos.y != -1f) {
				
				bool flag2;
				// The two 136x136 corner squares belong to the soft keys. A touch there must not
				// leave key mode, or tapping a soft key would clear the key input it just made.
				if (talveliaCanvas.sftKeyNum != 0 && touchAreaOfsPos.x >= 1f && touchAreaOfsPos.x <= 136f && touchAreaOfsPos.y >= 1f && touchAreaOfsPos.y <= 136f) {
					flag2 = false;
				} else if (talveliaCanvas.sftKeyNum2 != 0 && touchAreaOfsPos.x >= talveliaCanvas.SCREEN_WIDTH - 1f - 135f && touchAreaOfsPos.x <= talveliaCanvas.SCREEN_WIDTH - 1f && touchAreaOfsPos.y >= 1f && touchAreaOfsPos.y <= 136f) {
					flag2 = false;
				} else {
					flag2 = true;
				}
				// flag2 is true only for a touch outside both active corner squares. Only such a
				// touch turns key mode back into touch mode.
				if (this.xperiaPlayMode == 1 && flag2) {
					this.xperiaPlayMode = 0;
					// Leaving key mode strips every non-soft-key bit, so a key still held does not
					// act as a touch-mode command.
					talveliaCanvas.joyTrg &= -6291457;
					talveliaCanvas.joyCnt &= -6291457;
					talveliaCanvas.joy &= -6291457;
				}
			}
		}
		// In this mode (sys_save[12] set and not isXperiaPlay) the touch area is switched off at
		// the start of each frame. Screens that accept touch enable it just before their own
		// checks and disable it again afterwards, as the logo and title phases do.
		if ((int)talveliaCanvas.sys_save [12] != 0 && !this.isXperiaPlay) {
			KeyPad.KeyPad.DisableTouchArea ();
		}
		// keep_data_chk_start gates two calls: chr_soubi_keep here, before the phase runs, and
		// ijyou_soubi_chk in the tail. The title phases set it back to 0.
		if ((int)this.keep_data_chk_start != 0) {
			this.chr_soubi_keep ();
		}
		
		// The quit dialog takes all input while it is open. Input is cleared at the end of this
		// block so the phase code below sees nothing.
		if (this.bAppEndDlg) {
			// TouchYesNo returns -1 when neither option was touched. Otherwise it returns the
			// index of the touched option, which is compared with iSelAppEnd.
			talveliaCanvas.touch_sel = this.TouchYesNo (0);
			if (talveliaCanvas.touch_sel != -1) {
				// Touching the option that is not selected only moves the cursor. Touching the one
				// already selected confirms it (0 = quit, 1 = stay).
				if (talveliaCanvas.touch_sel != this.iSelAppEnd) {
					// Throughout this method sound 16 goes with a cursor move and sound 17 with a
					// confirm or back action.
					this.snd_req_sub (16, 1);
					this.iSelAppEnd = talveliaCanvas.touch_sel;
				} else {
					this.snd_req_sub (17, 1);
					if (this.iSelAppEnd == 0) {
						talveliaCanvas.snd_stop (0);
						// Application.Quit does nothing inside the Unity editor, so there the
						// dialog stays open and only the music stops.
						Application.Quit ();
					} else {
						this.bAppEndDlg = false;
					}
				}
			} else if ((talveliaCanvas.joyTrg & 1048608) != 0) {
				this.snd_req_sub (17, 1);
				if (this.iSelAppEnd == 0) {
					talveliaCanvas.snd_stop (0);
					Application.Quit ();
				} else {
					this.bAppEndDlg = false;
				}
			} else if ((talveliaCanvas.joyTrg & 655620) != 0) {
				this.snd_req_sub (16, 1);
				this.iSelAppEnd = (this.iSelAppEnd + 1) % 2;
			}
			talveliaCanvas.joyCnt = (talveliaCanvas.joyTrg = (talveliaCanvas.joy = 0));
			KeyPad.KeyPad.DisableTouchArea ();
		} else if (Input.GetKeyDown (KeyCode.Escape)) {
			talveliaCanvas.move_tag_x = -1;
			talveliaCanvas.move_tag_y = -1;
			talveliaCanvas.move_axis_change_cnt = 0;
			talveliaCanvas.btl_auto_flg = false;
			this.bAppEndDlg = true;
			// news_window_release is called on every path that opens a screen over the title, so
			// the news window is not drawn on top of the dialog.
			this.news_window_release ();
		}
		// While a dialog is open, its input is handled here and then all input is cleared, so the
		// phase below draws but cannot act.
		if (talveliaCanvas.dialogFlg != 0) {
			flag = false;
			// dialogFlg 5 is the two-choice dialog. Confirming choice 0 saves the return phase,
			// music and player position into scr_hensu, then opens the save screen (phase 24) with
			// kakin_jump_flg 4.
			if (talveliaCanvas.dialogFlg == 5) {
				talveliaCanvas.touch_sel = -1;
				// The two choices are 368x60 buttons at SCREEN_OFS_X + 297, stacked 80 pixels
				// apart, so at y 350 and y 430. Touch returns the index of the one hit, or -1.
				talveliaCanvas.touch_sel = this.Touch (2, 1, (int)talveliaCanvas.SCREEN_OFS_X + 297, 350, 368, 60, 0, 80, 0, 0);
				if (talveliaCanvas.touch_sel != -1 || (talveliaCanvas.joyTrg & 1048608) != 0) {
					// Touching the option that is already selected, or any confirm trigger,
					// accepts selAsk. Touching the other option only moves selAsk, as the else
					// branch shows.
					if (talveliaCanvas.selAsk == talveliaCanvas.touch_sel || (talveliaCanvas.joyTrg & 1048608) != 0) {
						this.snd_req_sub (17, 1);
						if (talveliaCanvas.selAsk == 0) {
							// bk_gamPha and bk_bgm are the return phase and music that the save
							// screen restores when it closes after a save or a back press.
							talveliaCanvas.bk_gamPha = talveliaCanvas.gamPha;
							talveliaCanvas.bk_bgm = talveliaCanvas.bgm_no;
							talveliaCanvas.gamPha = 24;
							talveliaCanvas.kakin_jump_flg = 4;
							talveliaCanvas.selSys = 0;
							// The save screen opens with cursor groups at 0 and selSys 0, so it
							// starts in its normal top-level state.
							talveliaCanvas.bk_selGrp = (talveliaCanvas.selGrp = 0);
							talveliaCanvas.not_flip_cnt = 2;
							KeyPad.KeyPad.SetTouchUpWait ();
							
							talveliaCanvas.scr_hensu [500] = talveliaCanvas.gchr_object_x [0];
							talveliaCanvas.scr_hensu [501] = talveliaCanvas.gchr_object_y [0];
							talveliaCanvas.scr_hensu [609] = talveliaCanvas.gchr_muki [0];
							talveliaCanvas.scr_hensu [286] = this.get_quest_num (0, 0);
							talveliaCanvas.scr_hensu [581] = this.get_quest_num (1, 0);
						}
						flag = true;
					} else {
						this.snd_req_sub (16, 1);
						// touch_sel can only be 0 or 1 here, so the cast keeps selAsk in the same
						// 0..1 range that the toggle below uses.
						talveliaCanvas.selAsk = talveliaCanvas.touch_sel;
					}
				} else if ((talveliaCanvas.joyTrg & 655620) != 0) {
					this.snd_req_sub (16, 1);
					// Two choices, so +1 then &1 toggles between 0 and 1.
					talveliaCanvas.selAsk = (byte)((talveliaCanvas.selAsk + 1 & 1));
				}
			}
			
			// Dialog 5 closes only after one of its choices was accepted (flag). Any other dialog
			// closes on a touch anywhere or a confirm trigger.
			if ((talveliaCanvas.dialogFlg == 5 && flag) || (talveliaCanvas.dialogFlg != 5 && (this.TouchScreen () != -1 || (talveliaCanvas.joyTrg & 1048608) != 0))) {
				// A queued follow-up message is shown in place of closing. Returning here keeps
				// this frame's input from also dismissing the new dialog.
				if (talveliaCanvas.kokan_str != null) {
					talveliaCanvas.dialogFlg = 2;
					this.dialog (talveliaCanvas.kokan_str);
					talveliaCanvas.kokan_str = null;
					return;
				}
				// Phases 13 and 10 get not_flip_cnt 2 when a dialog closes over them. Other phases
				// keep their current value.
				if (talveliaCanvas.gamPha == 13 || talveliaCanvas.gamPha == 10)
				{
					talveliaCanvas.not_flip_cnt = 2;
				}
				// Both secondary dialog strings are emptied so the next dialog does not show
				// leftover text.
				this.diaSubStr = string.Empty;
				this.diaSubStr2 = string.Empty;
				talveliaCanvas.map_rewrite_flg = 1;
				talveliaCanvas.dialogFlg = 0;
				// When this mnuFlg bit is set, the soft keys are forced to 21 and target selection
				// reopens over all party members.
				if ((talveliaCanvas.mnuFlg & 524288) != 0) {
					// Setting sftKeyChg to the old sftKeyNum and then zeroing sftKeyNum forces the
					// tail to apply the icon again. For example, key 1 showing 3 gives Chg 3 and
					// Num 0, so the tail sees 0 != 3 and calls setSoftIcon for entry 3.
					talveliaCanvas.sftKeyChg = (int)talveliaCanvas.sftKeyNum;
					talveliaCanvas.sftKeyNum = 0;
					talveliaCanvas.sftKeyChg2 = 21;
					talveliaCanvas.sftKeyNum2 = 21;
					// sel_ctrl_init(0, start, count) puts the cursor on selUse out of player_max
					// choices, so the whole party can be targeted.
					talveliaCanvas.sel_ctrl_init (0, (int)talveliaCanvas.selUse, (int)talveliaCanvas.player_max);
				} else {
					talveliaCanvas.sftKeyChg = (int)talveliaCanvas.sftKeyNum;
					talveliaCanvas.sftKeyNum = 0;
					talveliaCanvas.sftKeyChg2 = (int)talveliaCanvas.sftKeyNum2;
					talveliaCanvas.sftKeyNum2 = 0;
					this.snd_req_sub (17, 1);
					// After an item or skill message, target selection reopens only while the item
					// is still owned (modes 1 and 2) or the user still has enough of the resource
					// the skill needs (modes 5 and 6). Modes 2 and 6 reopen with a single target.
					// Otherwise every item-use field is reset.
					if (talveliaCanvas.item_use_mode != 0) {
						idx = 0;
						if (talveliaCanvas.item_use_mode == 1 || talveliaCanvas.item_use_mode == 2) {
							// get_have_item_num gives how many of use_item_num are still held.
							// Zero leaves idx at 0, so the item-use state is cleared below.
							if (this.get_have_item_num ((short)talveliaCanvas.use_item_num, 0) != 0) {
								idx = 1;
								if (talveliaCanvas.item_use_mode == 2) {
									talveliaCanvas.sel_ctrl_init (0, (int)talveliaCanvas.selUse, 1);
								} else {
									talveliaCanvas.sel_ctrl_init (0, (int)talveliaCanvas.selUse, (int)talveliaCanvas.player_max);
								}
							}
						} else if (talveliaCanvas.item_use_mode == 5 || talveliaCanvas.item_use_mode == 6) {
							// scr_hensu[295 + character] is the value that battle setup treats as
							// current HP. It is compared with the first entry of the skill's row
							// in skill_data_tbl.
							if ((int)talveliaCanvas.scr_hensu [295 + (int)talveliaCanvas.use_item_chr] >= (int)this.skill_data_tbl [(int)talveliaCanvas.use_item_num] [0]) {
								idx = 1;
								if (talveliaCanvas.item_use_mode == 6) {
									talveliaCanvas.sel_ctrl_init (0, (int)talveliaCanvas.selUse, 1);
								} else {
									talveliaCanvas.sel_ctrl_init (0, (int)talveliaCanvas.selUse, (int)talveliaCanvas.player_max);
								}
							}
						}
						if (idx == 0) {
							// Clears the item-use menu bits so the menu does not stay in target
							// mode with no item.
							talveliaCanvas.mnuFlg &= -8321;
							talveliaCanvas.use_item_num = -1;
							talveliaCanvas.use_item_time = 0;
							talveliaCanvas.use_item_chr = -1;
							talveliaCanvas.item_use_mode = 0;
						}
					}
				}
			}
			// Input is wiped whether or not the dialog closed this frame, so a phase never reacts
			// to the tap that dismissed a dialog.
			talveliaCanvas.joyCnt = (talveliaCanvas.joyTrg = (talveliaCanvas.joy = 0));
			KeyPad.KeyPad.DisableTouchArea ();
		}
		
		// Resource loading runs one step per frame from get_res_mode_tbl, with a loading screen
		// drawn in between, so one long frame is split into many short ones. The table row must
		// end with a 4, which ends the load.
		if (talveliaCanvas.get_res_mode != 0) {
			// get_res_mode is 1-based: mode 1 reads row 0 of get_res_mode_tbl. get_res_mode_idx
			// walks along that row, one entry per frame.
			switch (this.get_res_mode_tbl [(int)(talveliaCanvas.get_res_mode - 1)] [(int)talveliaCanvas.get_res_mode_idx]) {
			case 1:
				// draw_gage_len goes 0, 45, 90, 135 and 180 across steps 1, 2, 3, 7 and 9, so the
				// loading gauge grows as the row is worked through.
				this.draw_gage_len = 0;
				talveliaCanvas.reset_clip ();
				break;
			case 2:
				// snd_init must run before the slots are fetched, since snd_get fills slots that
				// snd_init has prepared.
				this.snd_init ();
				// Sound slots 0..22 are fetched one after another. The bound must match the number
				// of sounds in use.
				idx = 0;
				while (idx < 23) {
					this.snd_get (idx);
					idx++;
				}
				this.draw_gage_len = 45;
				break;
			case 3:
				// Font sets 1 and 2 are loaded at this step. The map step adds set 32 or 64 and
				// battle setup adds set 16.
				this.char_font_set (1);
				this.char_font_set (2);
				this.draw_gage_len = 90;
				break;
			// Steps 5, 6 and 10 do no work here but still use up a frame each, because
			// get_res_mode_idx advances after every step.
			case 5:
				break;
			case 6:
				break;
			case 7:
				this.draw_gage_len = 135;
				break;
			case 8:
				// The map assets are rebuilt only when the field or place really changed.
				// Otherwise only fonts are restored, and only if map_op_del_flg says they were
				// dropped.
				if ((int)talveliaCanvas.fldNum != (int)talveliaCanvas.scr_hensu [260] || (int)talveliaCanvas.plaNum != (int)talveliaCanvas.scr_hensu [261]) {
					// Field 0 uses the small 12x12 grid with 20-pixel cells and a 24-pixel mini
					// map. The other fields use the class sizes and a 48-pixel mini map.
					if ((int)talveliaCanvas.scr_hensu [260] == 0) {
						talveliaCanvas.map_put_size_x = 12;
						talveliaCanvas.map_put_size_y = 12;
						talveliaCanvas.map_cel_size = 20;
						talveliaCanvas.map_cel_line_x = 12;
						talveliaCanvas.mini_map_put_size_x = 24;
						talveliaCanvas.mini_map_put_size_y = 24;
					} else {
						talveliaCanvas.map_put_size_x = talveliaCanvas.MAP_PUT_SIZE_X;
						talveliaCanvas.map_put_size_y = this.MAP_PUT_SIZE_Y;
						talveliaCanvas.map_cel_size = talveliaCanvas.MAP_CEL_SIZE;
						talveliaCanvas.map_cel_line_x = 25;
						talveliaCanvas.mini_map_put_size_x = 48;
						talveliaCanvas.mini_map_put_size_y = 48;
					}
					this.mov_yuka_chk_init ();
					// enco_chk_flg is cleared only when the map really changes, so a reload of the
					// same map keeps its encounter check state.
					talveliaCanvas.enco_chk_flg = 0;
					if ((int)talveliaCanvas.scr_hensu [260] != 0) {
						// map_png_tbl is indexed [field][place]. Field 0 has no image set here and
						// uses only the enemy table and fonts below.
						this.map_png_set (talveliaCanvas.map_png_tbl [(int)talveliaCanvas.scr_hensu [260]] [(int)talveliaCanvas.scr_hensu [261]]);
						// mini_map_cut_tbl and mini_map_png_tbl are indexed by field - 1, so this
						// is reached only for field 1 and up, which the check above guarantees.
						short[] miniPtn = {0, 0, (short)this.mini_map_cut_tbl[(int)(talveliaCanvas.scr_hensu[260] - 1)][0], (short)this.mini_map_cut_tbl[(int)(talveliaCanvas.scr_hensu[260]-1)][1]};
						this.image_ptn_set2 ("set", 32, miniPtn, 783, (int)this.mini_map_png_tbl [(int)(talveliaCanvas.scr_hensu [260] - 1)], 255);
					}
					// The enemy table is loaded for every field, including field 0, whenever the
					// map changes.
					this.map_emy_tbl_get ((int)talveliaCanvas.scr_hensu [260], (int)talveliaCanvas.scr_hensu [261]);
					// fldNum and plaNum are stored after loading so the check above can skip the
					// reload next time.
					talveliaCanvas.fldNum = (sbyte)talveliaCanvas.scr_hensu [260];
					talveliaCanvas.plaNum = (sbyte)talveliaCanvas.scr_hensu [261];
					// Field 0 uses font set 32 and every other field uses set 64. The same choice
					// is repeated when only fonts need restoring and after a battle.
					if ((int)talveliaCanvas.scr_hensu [260] == 0) {
						this.char_font_set (32);
					} else {
						this.char_font_set (64);
					}
					// Cleared after a full reload because the fonts were just loaded, so the
					// restore-only branch will not run again until something sets the flag.
					talveliaCanvas.map_op_del_flg = false;
				} else if (talveliaCanvas.map_op_del_flg) {
					if ((int)talveliaCanvas.scr_hensu [260] == 0) {
						this.char_font_set (32);
					} else {
						this.char_font_set (64);
					}
				}
				// Map character images are set on every pass through step 8, even when the field
				// and place did not change.
				this.map_chr_img_set ((int)talveliaCanvas.scr_hensu [260]);
				break;
			case 9:
				this.draw_gage_len = 180;
				break;
			case 10:
				break;
			}
			// The index is advanced before the end check below, so that check looks at the next
			// entry, not the one just run.
			talveliaCanvas.get_res_mode_idx += 1;
			// Mode 1 shows image 2 centred on a 1136-wide layout, for example (1280 - 1136) / 2 =
			// 72. Every other mode draws a black screen with the loading text unless scr_flg[86]
			// hides it.
			if (talveliaCanvas.get_res_mode == 1) {
				talveliaCanvas._drawImageNum (2, ((int)talveliaCanvas.SCREEN_WIDTH - 1136) / 2, 0, 1f, false);
			} else {
				talveliaCanvas.setColor (0);
				talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
				if ((int)talveliaCanvas.scr_flg [86] == 0) {
					talveliaCanvas.setColor (16777215);
					talveliaCanvas.drawStringCenter ("Now Loading...", talveliaCanvas.SCREEN_CTR_X, 300);
				}
			}
			// Because the check reads the next entry, the 4 itself is never executed. For example,
			// a row 1, 2, 3, 4 runs steps 1, 2 and 3 on three frames and ends on the third.
			if (this.get_res_mode_tbl [(int)(talveliaCanvas.get_res_mode - 1)] [(int)talveliaCanvas.get_res_mode_idx] == 4) {
				talveliaCanvas.get_res_mode = 0;
				talveliaCanvas.get_res_mode_idx = 0;
			}
			// No phase code runs during a load. gamPha was set to the next phase before the load
			// started, so that phase runs on the first frame after the load ends.
			return;
		}
		// curTim cycles 0,1,2 and is used as a small bob offset for the blinking cursor icons.
		talveliaCanvas.sysTim++;
		talveliaCanvas.curTim = talveliaCanvas.sysTim % 3;
		// Many cases below set gamPha and then goto the next case, so entering a screen and
		// drawing its first frame happen in the same call.
		switch (talveliaCanvas.gamPha) {
		case 0:
			// Phase 0 clears both soft-key requests and numbers every frame. Mode 15 then keeps
			// whatever icons its check screen uses.
			talveliaCanvas.sftKeyChg = -1;
			talveliaCanvas.sftKeyNum = 0;
			talveliaCanvas.sftKeyChg2 = -1;
			talveliaCanvas.sftKeyNum2 = 0;
			// Mode 15 keeps its own soft-key icons. Every other boot mode blanks both keys.
			if ((int)talveliaCanvas.gamMod != 15) {
				this.setSoftIcon (this.SOFT_KEY_1, -1);
				talveliaCanvas.sftKeyChg = -1;
				talveliaCanvas.sftKeyNum = 0;
				this.setSoftIcon (this.SOFT_KEY_2, -1);
				talveliaCanvas.sftKeyChg2 = -1;
				talveliaCanvas.sftKeyNum2 = 0;
			}
			talveliaCanvas.setColor (0);
			talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
			// gage_disp_flg is set after steps 20 and 3 and cleared in step 2. The loading image
			// in slot 2 is drawn only once it is loaded and gamMod is past 0.
			if ((int)talveliaCanvas.gage_disp_flg != 0 && (int)talveliaCanvas.gamMod > 0) {
				talveliaCanvas._drawImageNum (2, ((int)talveliaCanvas.SCREEN_WIDTH - 1136) / 2, 0, 1f, false);
			}
			talveliaCanvas.setColor (16777215);
			switch (talveliaCanvas.gamMod) {
			case 0:
				// Step 0 loads image 169 into slot 2, which is the picture the loading screen
				// draws while the gauge is shown.
				talveliaCanvas.gamMod = 20;
				this.image_ptn_set2 ("set", 2, null, -1, 169, 255);
				break;
			case 20:
				// Boot runs 0 -> 20 -> 3 -> 1 -> 2, one step per frame. The record store must be
				// ready before step 3 reads slot 1.
				this.initRecordStore ();
				// Step 3 runs next frame and reads store index 1, so the record store must be set
				// up by then.
				talveliaCanvas.gamMod = 3;
				talveliaCanvas.gage_disp_flg = 1;
				break;
			case 1:
				// sys_save[0] marks that the game has started before. The first run goes through
				// the notice screen (phase 1999) before the logos.
				if ((int)talveliaCanvas.sys_save [0] != 1) {
					this.playFirstTime = true;
					talveliaCanvas.sys_save [0] = 1;
					// Every change to sys_save in this method is followed by this same call, which
					// writes its 35 entries to store index 1.
					talveliaCanvas.data_idx_save (talveliaCanvas.sys_save, 1, 0, 35);
				} else {
					this.playFirstTime = false;
				}
				// spdIdWrt is written as 16 ints to store index 0 on each boot.
				talveliaCanvas.data_idx_save_int (talveliaCanvas.spdIdWrt, 0, 0, 16);
				talveliaCanvas.gamMod = 2;
				break;
			case 2:
				// Setting get_res_mode 1 queues load table row 0. The gamPha chosen below runs
				// only after that load ends.
				talveliaCanvas.get_res_mode = 1;
				talveliaCanvas.get_res_mode_idx = 0;
				this.draw_gage_len = 0;
				if (!this.playFirstTime) {
					talveliaCanvas.gamPha = 2;
				} else {
					talveliaCanvas.gamPha = 1999;
				}
				// These table setups run in this frame, before the first load step, so data tables
				// are ready by the time the logos or the notice screen show.
				this.monster_group_set ();
				this.monster_thk_set ();
				this.emy_wp_tbl_set ();
				this.quest_str_set (0);
				this.skill_data_tbl_copy ();
				this.item_parameter_set ();
				this.effect_data_set (0);
				this.item_nam_set ();
				this.item_dat_set ();
				this.skill_nam_set ();
				this.name_tbl_ini ();
				this.help_str_set ();
				talveliaCanvas.gage_disp_flg = 0;
				// Outside the trial, and only while gamIniFlg2 is set, a purchase check request is
				// queued and kakin_hensu is read from store index 13. bk_gamPha keeps the phase
				// just chosen so that flow can return to it.
				if (!this.bTrial && talveliaCanvas.gamIniFlg2) {
					talveliaCanvas.bk_gamPha = talveliaCanvas.gamPha;
					talveliaCanvas.gamIniFlg2 = false;
					talveliaCanvas.kakin_req_flg = (int)talveliaCanvas.KakinReqPhaPointChk;
					talveliaCanvas.data_idx_load_short (ref this.kakin_hensu, 13);
				}
				break;
			case 3:
				// any_buff is read from store index 1 only to test its first byte. A zero there is
				// treated as a fresh install.
				talveliaCanvas.data_idx_load (ref talveliaCanvas.any_buff, 1);
				// A fresh install or gamIniFlg wipes all story flags and variables and writes
				// empty data to the five slots (7..11 and 2..6), the temp block and the
				// paid-currency block, so every later load finds valid data.
				if (talveliaCanvas.gamIniFlg || (int)talveliaCanvas.any_buff [0] == 0) {
					idx = 0;
					// 901 flags and 1377 variables are the same lengths used whenever scr_flg and
					// scr_hensu are saved or loaded.
					while (idx < 901) {
						talveliaCanvas.scr_flg [idx] = 0;
						idx++;
					}
					idx = 0;
					while (idx < 1377) {
						talveliaCanvas.scr_hensu [idx] = 0;
						idx++;
					}
					idx = 0;
					while (idx < 5) {
						work = 0;
						while (work < 82) {
							// tmp_hensu holds 5 blocks of 82 shorts, 410 in all, which matches the
							// length saved to slot 12.
							this.tmp_hensu [idx * 82 + work] = 0;
							work++;
						}
						idx++;
					}
					this.kakin_hensu [0] = 0;
					this.kakin_hensu [1] = 0;
					idx = 0;
					// Store indexes n = 0..3 are the four save slots (flags at 7 + n, variables at
					// 2 + n). n = 4 is the auto save that continue reads back from indexes 11 and
					// 6.
					while (idx < 5) {
						talveliaCanvas.data_idx_save (talveliaCanvas.scr_flg, 7 + idx, 0, 901);
						talveliaCanvas.data_idx_save_short (talveliaCanvas.scr_hensu, 2 + idx, 0, 1377);
						idx++;
					}
					talveliaCanvas.data_idx_save_short (this.tmp_hensu, 12, 0, 410);
					talveliaCanvas.data_idx_save_short (this.kakin_hensu, 13, 0, 2);
					talveliaCanvas.data_idx_save (talveliaCanvas.sys_save, 1, 0, 35);
					talveliaCanvas.data_idx_save_int (talveliaCanvas.spdIdWrt, 0, 0, 16);
					// Keypad alpha is stored as a percentage in sys_save[5], for example 60 ->
					// 0.6.
					KeyPad.KeyPad.SetKeypadAlpha ((float)talveliaCanvas.sys_save [5] / 100f);
					talveliaCanvas.gamMod = 1;
				} else {
					// An existing install only reloads sys_save. Story data stays on the store
					// until a slot is loaded.
					talveliaCanvas.data_idx_load (ref talveliaCanvas.sys_save, 1);
					KeyPad.KeyPad.SetKeypadAlpha ((float)talveliaCanvas.sys_save [5] / 100f);
					talveliaCanvas.gamMod = 1;
				}
				talveliaCanvas.gage_disp_flg = 1;
				break;
			case 15:
				// STATUS_GAME drives mode 15. State 0 starts the check, state 1 runs
				// kcheck_process each frame, states 2..5 go on to boot, and states 6 and 7 wait
				// for a key.
				switch (this.STATUS_GAME) {
				case 0:
					this.STATUS_GAME = 1;
					this.STATUS_KCHECK = 1;
					break;
				case 1:
					this.kcheck_process ();
					break;
				case 2:
				case 3:
				case 4:
				case 5:
					// Any finished check result (2..5) goes on to boot. A new or wiped save starts
					// at step 1 so the first-run flag is written.
					if (talveliaCanvas.gamIniFlg) {
						talveliaCanvas.gamIniFlg = false;
						talveliaCanvas.gamMod = 1;
						this.playFirstTime = true;
					} else if ((int)talveliaCanvas.sys_save [0] == 0) {
						talveliaCanvas.gamMod = 1;
						this.playFirstTime = true;
					} else {
						talveliaCanvas.gamMod = 2;
						this.playFirstTime = false;
					}
					break;
				case 6:
					// In state 6, a trigger in mask 2097152 ends the app and mask 4194304 calls
					// web_jump(1). State 7 only offers the exit.
					if ((talveliaCanvas.joyTrg & 2097152) != 0) {
						Java.IApplication.getCurrentApp ().terminate ();
					} else if ((talveliaCanvas.joyTrg & 4194304) != 0) {
						this.web_jump (1);
					}
					break;
				case 7:
					if ((talveliaCanvas.joyTrg & 2097152) != 0) {
						Java.IApplication.getCurrentApp ().terminate ();
					}
					break;
				}
				// The check status screen is drawn on every frame of mode 15, whatever STATUS_GAME
				// is.
				this.user_chk_stat_draw ();
				break;
			}
			break;
		case 2:
			// Slot 2 still holds the loading image. It is freed before the logos take slot 1.
			this.image_delete (2);
			this.setSoftIcon (this.SOFT_KEY_1, -1);
			talveliaCanvas.sftKeyChg = -1;
			talveliaCanvas.sftKeyNum = 0;
			talveliaCanvas.logo_idx = 0;
			talveliaCanvas.fade_cnt = 0;
			// Phase 2 falls into 3. Each logo is loaded, then shown by phase 4 for
			// logo_cnt_tim[logo_idx] frames.
			goto case 3;
		case 3:
			// Logo number logo_idx uses image 170 + logo_idx in slot 1, so logo 0 is image 170 and
			// logo 1 is 171.
			this.image_ptn_set2 ("set", 1, null, -1, 170 + talveliaCanvas.logo_idx, 255);
			// fade_cnt starts at 5 with every new logo, so each logo fades in from the overlay's
			// full value.
			talveliaCanvas.logo_cnt = this.logo_cnt_tim [talveliaCanvas.logo_idx];
			talveliaCanvas.fade_cnt = 5;
			talveliaCanvas.gamPha = 4;
			break;
		case 4:
			// Logos are drawn at (SCREEN_WIDTH - 1136) / 2 so the 1136-wide image is centred.
			talveliaCanvas._drawImageNum (1, ((int)talveliaCanvas.SCREEN_WIDTH - 1136) / 2, 0, 1f, false);
			talveliaCanvas.reset_clip ();
			// fade_cnt runs 0..5. The overlay brightness is 255 * fade_cnt / 5, for example 3 ->
			// 153.
			talveliaCanvas.fillRectPolyAng (0, 0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT, this.RGB (255 * talveliaCanvas.fade_cnt / 5, 255 * talveliaCanvas.fade_cnt / 5, 255 * talveliaCanvas.fade_cnt / 5), 128, 0);
			talveliaCanvas.i3d_flush ();
			if ((int)talveliaCanvas.sys_save [12] != 0 && !this.isXperiaPlay) {
				KeyPad.KeyPad.EnableTouchArea ();
			}
			// A tap skips the current logo. logo_pha_chg picks the next phase, so the number of
			// logos is set by that table.
			if (this.TouchScreen () != -1 || talveliaCanvas.logo_cnt == 0) {
				// logo_pha_chg is indexed by the logo just shown. An entry of 3 loads the next
				// logo, and any other phase leaves the logo sequence.
				talveliaCanvas.gamPha = this.logo_pha_chg [talveliaCanvas.logo_idx];
				talveliaCanvas.logo_idx++;
			} else {
				talveliaCanvas.logo_cnt--;
				// In the last 5 frames the fade goes back up, so each logo fades in from 5 and out
				// toward its end.
				if (talveliaCanvas.logo_cnt < 5) {
					talveliaCanvas.fade_cnt++;
				} else if (talveliaCanvas.fade_cnt != 0) {
					talveliaCanvas.fade_cnt--;
				}
			}
			if ((int)talveliaCanvas.sys_save [12] != 0 && !this.isXperiaPlay) {
				KeyPad.KeyPad.DisableTouchArea ();
			}
			break;
		case 5:
			// Phase 5 is the title entry. The paid-currency block is reread from store index 13
			// each time the title is reached.
			talveliaCanvas.data_idx_load_short (ref this.kakin_hensu, 13);
			talveliaCanvas.joy_wait = 6;
			talveliaCanvas.joyTrg = 0;
			talveliaCanvas.selOpt = 0;
			talveliaCanvas.selOptSta = 0;
			// Clears the menu bits that may still be set from a game in progress before the title
			// loads.
			talveliaCanvas.mnuFlg &= -8433;
			talveliaCanvas.scr_flg [59] = 0;
			// cptDrw is copied from the just-cleaned mnuFlg, so it also starts without those bits.
			talveliaCanvas.cptDrw = talveliaCanvas.mnuFlg;
			talveliaCanvas.snd_stop (0);
			this.ctl_img_free ();
			this.btl_chr_img_init ();
			this.map_chr_img_free ();
			GC.Collect ();
			talveliaCanvas.sleep (-1);
			if (talveliaCanvas.btl_jump == 1) {
				talveliaCanvas.btl_jump = 0;
			}
			// fldNum and plaNum are set to -1, a value no real field matches, so the next map load
			// always rebuilds its assets in step 8.
			talveliaCanvas.fldNum = -1;
			talveliaCanvas.plaNum = -1;
			talveliaCanvas.startGameTime = (talveliaCanvas.suspendTime = 0L);
			talveliaCanvas.cur_col = 0;
			talveliaCanvas.clr_save_flg = 0;
			this.keep_data_chk_start = 0;
			// Slot 3 gets title image 195, which the title draws as its background every frame.
			this.image_ptn_set2 ("set", 3, null, -1, 195, 255);
			// The four bust images are set into image slots 4..7. The title exit paths delete
			// these same slots.
			short[][] bupPtn = new short[][] {
				this.bup_01_ptn,
				this.bup_02_ptn,
				this.bup_03_ptn,
				this.bup_04_ptn
			};
			for (idx = 0; idx < 4; idx++) {
				this.image_ptn_set2 ("set1", 4 + idx, bupPtn [idx], 618 + idx * 10, 1 + idx, 255);
			}
			talveliaCanvas.taiken_save_flg = 0;
			this.isEnding = false;
			goto case 6;
		case 6:
			// Phase 6 rebuilds the title state. It is reached from phase 5 and again when the
			// transfer prompt is cancelled, which rereads the save list.
			selInit = 0;
			talveliaCanvas.ttlDsp = 0;
			talveliaCanvas.continueFlg = 0;
			talveliaCanvas.continueSw = 1;
			talveliaCanvas.continueCnt = 0;
			talveliaCanvas.continueAlertCnt = 0;
			talveliaCanvas.worpWalk = 0;
			talveliaCanvas.mini_map_wait = 0;
			talveliaCanvas.mini_map_pos = 255;
			flg = 0;
			// save_item_make fills sav_tmp_dat, which the slot checks right after read. Entry
			// [n][0] non-zero means slot n is in use.
			this.save_item_make ();
			// Title item 1 is enabled only if one of the four save slots is used. Slot 4 is the
			// auto save that enables item 4 (continue).
			for (idx = 0; idx < 4; idx++) {
				if (talveliaCanvas.sav_tmp_dat [idx] [0] != 0) {
					flg = 1;
					break;
				}
			}
			if (flg != 0) {
				talveliaCanvas.ttlDsp = 1;
				// With at least one used slot the cursor starts on item 1 instead of item 0.
				selInit = 1;
			}
			if (talveliaCanvas.sav_tmp_dat [4] [0] != 0) {
				talveliaCanvas.continueFlg = 1;
			}
			// The title selector has 5 items, starting at selInit.
			talveliaCanvas.sel_ctrl_init (0, selInit, 5);
			talveliaCanvas.endFlg = 0;
			talveliaCanvas.genFlg = 0;
			talveliaCanvas.genCnt = 0;
			talveliaCanvas.sftKeyChg = 1;
			talveliaCanvas.sftKeyChg2 = 7;
			talveliaCanvas.sftKeyChg2 = 7;
			this.efe_wait_pha = 0;
			this.efe_wait_worp_x = -1;
			this.debComIdx = 0;
			talveliaCanvas.bk_bgm = 0;
			// bk_gamPha 6 makes every screen opened from the title return to phase 6 when backed
			// out, so the title is rebuilt.
			talveliaCanvas.bk_gamPha = 6;
			talveliaCanvas.gamPha = 7;
			this.keep_data_chk_start = 0;
			talveliaCanvas.selGrp = 0;
			talveliaCanvas.hikitugi_jump = 0;
			// The campaign button is counted only once per start and only while the reward bit (2)
			// is not yet set. The first start sets bit 4. The second sets bit 8 and shows the
			// campaign. After that it shows every third start.
			if (talveliaCanvas.game_init_flg != 0) {
				talveliaCanvas.campaignFlg = 0;
				if ((talveliaCanvas.sys_save [8] & 2) == 0) {
					if ((talveliaCanvas.sys_save [8] & 4) != 0) {
						if ((talveliaCanvas.sys_save [8] & 8) != 0) {
							// Bits 4..7 of sys_save[8] count starts. For example 0x2C: count 2 ->
							// 3 shows the campaign and resets to 0, stored as 0x0C.
							int campCnt = (talveliaCanvas.sys_save [8] & 240) >> 4;
							campCnt++;
							if (campCnt == 3) {
								talveliaCanvas.campaignFlg = 1;
								campCnt = 0;
							}
							talveliaCanvas.sys_save [8] = (byte)(talveliaCanvas.sys_save [8] & 15 | campCnt << 4 & 240);
						} else {
							talveliaCanvas.sys_save [8] |= 8;
							talveliaCanvas.campaignFlg = 1;
						}
					} else {
						talveliaCanvas.sys_save [8] |= 4;
					}
					talveliaCanvas.data_idx_save (talveliaCanvas.sys_save, 1, 0, 35);
				}
				talveliaCanvas.game_init_flg = 0;
			}
			KeyPad.KeyPad.ClearTouchArea ();
			goto case 7;
		case 7:
			// Touch is enabled only while the quit dialog is closed. The block at the end of this
			// case disables it again.
			if (!this.bAppEndDlg && (int)talveliaCanvas.sys_save [12] != 0 && !this.isXperiaPlay) {
				KeyPad.KeyPad.EnableTouchArea ();
			}
			talveliaCanvas.kakin_jump_flg = 0;
			talveliaCanvas.zukan_jump_flg = 0;
			talveliaCanvas.title_jump = 0;
			talveliaCanvas.btl_jump = 0;
			talveliaCanvas.menu_act_time = 0;
			// sync_time 90 is the same pacing value the map uses while a menu is open.
			talveliaCanvas.sync_time = 90;
			// bgm_req(0) is called on every title frame, not only on entry.
			this.bgm_req (0);
			talveliaCanvas.touchSel = -1;
			// Five title buttons at x+628 from y 139, 80 pixels apart. The index is the item
			// number 0..4.
			talveliaCanvas.touchSel = this.Touch (5, 1, (int)talveliaCanvas.SCREEN_OFS_X + 628, 139, 308, 60, 0, 80, 0, 0);
			// Touches count only with cursor group 0. In group 1 (the transfer prompt) the list is
			// not active.
			if (talveliaCanvas.touchSel != -1 && (int)talveliaCanvas.selGrp == 0) {
				// Input is taken only when the quit prompt is up, or the screen is idle, not
				// fading, and not on the disabled Load item.
				if ((int)talveliaCanvas.endFlg != 0 || ((int)talveliaCanvas.genCnt == 0 && ((int)talveliaCanvas.selNum != 1 || (int)talveliaCanvas.ttlDsp != 0) && (int)talveliaCanvas.fade_cnt == 0)) {
					this.news_window_release ();
					this.setSoftIcon (this.SOFT_KEY_2, -1);
					talveliaCanvas.sftKeyChg2 = -1;
					talveliaCanvas.sftKeyNum2 = 0;
					this.setSoftIcon (this.SOFT_KEY_1, -1);
					talveliaCanvas.sftKeyChg = -1;
					talveliaCanvas.sftKeyNum = 0;
					// joy_wait 2 is set on every title selection.
					talveliaCanvas.joy_wait = 2;
					// No confirm sound once endFlg is set, since that path ends the app.
					if ((int)talveliaCanvas.endFlg == 0) {
						this.snd_req_sub (17, 1);
					}
					talveliaCanvas.continue_flg = 0;
					talveliaCanvas.worpFlg = 0;
					talveliaCanvas.efe_draw_flg = 0;
					switch (talveliaCanvas.touchSel) {
					case 0:
						// Item 0 starts a new game. hikitugi_jump 0 marks it as a fresh start, and
						// difficulty select (phase 58) opens in group 1.
						talveliaCanvas.hikitugi_jump = 0;
						talveliaCanvas.bk_selGrp = (int)talveliaCanvas.selGrp;
						talveliaCanvas.selGrp = 1;
						talveliaCanvas.nanido_pha = 0;
						talveliaCanvas.sftKeyChg = 3;
						talveliaCanvas.gamPha = 58;
						break;
					case 1:
						// Item 1 (load) is accepted only when a slot is used (ttlDsp 1). Otherwise
						// the touch is ignored.
						if (talveliaCanvas.ttlDsp == 1) {
							talveliaCanvas.gamPha = 20;
							talveliaCanvas.selMnu = 7;
							talveliaCanvas.title_jump = 1;
							talveliaCanvas.selSys = (talveliaCanvas.selGrp = 1);
						}
						break;
					case 2:
						talveliaCanvas.sftKeyChg = 3;
						talveliaCanvas.selOpt = 0;
						talveliaCanvas.selOptSta = 0;
						// Item 2 opens the options screen through its entry phase 17, with
						// title_jump 1 so it later returns here.
						talveliaCanvas.gamPha = 17;
						talveliaCanvas.selMnu = 7;
						talveliaCanvas.title_jump = 1;
						talveliaCanvas.selSys = (talveliaCanvas.selGrp = 2);
						break;
					case 3:
						// help_idx 255 makes the help screen start on its list of topics instead
						// of a page.
						talveliaCanvas.help_idx = 255;
						talveliaCanvas.help_sub_idx = (sbyte)(talveliaCanvas.help_idx_sta = 0);
						talveliaCanvas.sftKeyChg = 3;
						talveliaCanvas.selMnu = 7;
						talveliaCanvas.gamPha = 14;
						talveliaCanvas.title_jump = 1;
						talveliaCanvas.selSys = (talveliaCanvas.selGrp = 3);
						// The help background goes into slot 2 only if that slot is empty, so an
						// image already there is not loaded twice.
						if (talveliaCanvas._tex_tbl [2] == null && talveliaCanvas.all_pat [2] == null) {
							this.image_ptn_set2 ("set", 2, this.help00_ptn, 747, 192, 255);
						}
						break;
					case 4:
						// Continue needs the auto save (continueFlg 1). It frees the title images,
						// loads slot 11/6, and clears the message log before play.
						if ((int)talveliaCanvas.continueFlg == 1) {
							// sync_time 55 is the same pacing used for free walking on the map.
							talveliaCanvas.sync_time = 55;
							talveliaCanvas.snd_stop (0);
							// Title image slots 1, 2, 3, 36 and 4..7 are all freed before the
							// blocking load, to make room for the map.
							this.image_delete (1);
							this.image_delete (2);
							this.image_delete (3);
							this.image_delete (36);
							for (idx = 0; idx < 4; idx++) {
								this.image_delete (4 + idx);
							}
							GC.Collect ();
							// paint_exec(1) shows a frame before the blocking load, so the screen
							// is not left frozen on the title.
							this.paint_exec (1);
							talveliaCanvas.sleep (-1);
							// Continue loads flags from index 11 and variables from index 6, the
							// auto-save block.
							talveliaCanvas.data_idx_load (ref talveliaCanvas.scr_flg, 11);
							talveliaCanvas.data_idx_load_short (ref talveliaCanvas.scr_hensu, 6);
							// load_set gets true as its second argument for continue and false for
							// a normal slot load.
							this.kitem_chk ();
							this.load_set (false, true);
							for (idx = 0; idx < 15; idx++) {
								this.scr_keep_msg [idx] = string.Empty;
								this.scr_keep_name_idx [idx] = -1;
							}
							talveliaCanvas.scr_keep_msg_idx = 0;
							talveliaCanvas.not_flip_cnt = 2;
						}
						break;
					}
				}
			}
			// The 112x112 icon at SCREEN_OFS_X + 829, y 11 goes to phase 2999 from any cursor
			// group.
			if (KeyPad.KeyPad.CheckTouchArea ((int)talveliaCanvas.SCREEN_OFS_X + 692 + 137, 11, 112, 112, -1)) {
				talveliaCanvas.touchSel = 5;
				talveliaCanvas.gamPha = 2999;
				this.news_window_release ();
			}
			// The campaign touch area exists only while the campaign button is drawn.
			if (talveliaCanvas.campaignFlg != 0 && KeyPad.KeyPad.CheckTouchArea ((int)talveliaCanvas.SCREEN_OFS_X + 607, 33, 197, 60, -1)) {
				this.news_window_release ();
				talveliaCanvas.touchSel = 6;
				// Phase 45 is the campaign screen. bk_gamPha is 6, so it returns to a rebuilt
				// title.
				talveliaCanvas.gamPha = 45;
				talveliaCanvas.snd_stop (0);
				KeyPad.KeyPad.SetTouchUpWait ();
			}
			// The news window is updated only while the title is idle, with cursor group 0, no
			// fade and no quit dialog.
			if (talveliaCanvas.gamPha == 7 && (int)talveliaCanvas.selGrp == 0 && (int)talveliaCanvas.fade_cnt == 0 && !this.bAppEndDlg) {
				this.news_window_ctrl ();
			}
			// In debug mode, a 197x60 button at (1, 184) starts a new game placed on field 3,
			// place 0, map 3. It skips the normal selection and frees the same title images as
			// continue.
			if (Java.IApplication.DebugMode () && KeyPad.KeyPad.CheckTouchArea (1, 184, 197, 60, -1)) {
				this.news_window_release ();
				talveliaCanvas.snd_stop (0);
				this.image_delete (1);
				this.image_delete (2);
				this.image_delete (3);
				this.image_delete (36);
				for (idx = 0; idx < 4; idx++) {
					this.image_delete (4 + idx);
				}
				GC.Collect ();
				talveliaCanvas.sleep (-1);
				this.game_data_init ();
				talveliaCanvas.scr_flg [60] = 0;
				talveliaCanvas.map_name_idx = (byte)talveliaCanvas.scr_hensu [229];
				talveliaCanvas.map_name_cancel = 0;
				talveliaCanvas.battle_flg = false;
				talveliaCanvas.jskl_set_flg = false;
				talveliaCanvas.genCnt = 0;
				talveliaCanvas.genFlg = 0;
				// image_ptn[1] becomes 30 plus the first party member id from scr_hensu[262].
				talveliaCanvas.image_ptn [1] = (byte)(30 + (int)talveliaCanvas.scr_hensu [262]);
				// startGameTime takes System.Environment.TickCount, which is in milliseconds and
				// wraps about every 24.9 days.
				talveliaCanvas.startGameTime = System.Environment.TickCount;
				talveliaCanvas.suspendTime = 0L;
				talveliaCanvas.scr_flg [86] = 0;
				for (idx = 0; idx < 15; idx++) {
					this.scr_keep_msg [idx] = string.Empty;
					this.scr_keep_name_idx [idx] = -1;
				}
				talveliaCanvas.scr_keep_msg_idx = 0;
				talveliaCanvas.scr_flg [35] = -1;
				talveliaCanvas.hikitugi_jump = 0;
				this.snd_req_sub (17, 1);
				talveliaCanvas.bk_selGrp = (int)talveliaCanvas.selGrp;
				talveliaCanvas.selGrp = 1;
				talveliaCanvas.nanido_pha = 0;
				talveliaCanvas.sftKeyChg = 3;
				talveliaCanvas.gamPha = 11;
				talveliaCanvas.scr_hensu [260] = 3;
				talveliaCanvas.scr_hensu [261] = 0;
				talveliaCanvas.scr_hensu [229] = 3;
				this.set_map_pos ((int)talveliaCanvas.scr_hensu [229]);
				// debMapWorp 1 with debMapX 10 and debMapY 5 asks for a warp to tile (10, 5) once
				// the map is up.
				talveliaCanvas.debMapWorp = 1;
				this.debMapX = 10;
				this.debMapY = 5;
				talveliaCanvas.scr_hensu [20] = 5;
				talveliaCanvas.scr_flg [230] = 1;
				talveliaCanvas.scr_flg [231] = 1;
				talveliaCanvas.scr_flg [180] = 1;
			}
			// selGrp 1 here is the prompt for transferring data or starting new. selAsk 0
			// transfers (hikitugi_jump 1) and 1 starts fresh. Both lead to difficulty select
			// (phase 58).
			if (talveliaCanvas.touchSel == -1 && (int)talveliaCanvas.selGrp == 1) {
				if ((talveliaCanvas.joyTrg & 1048608) != 0) {
					if ((int)talveliaCanvas.selAsk == 0) {
						talveliaCanvas.hikitugi_jump = 1;
					} else {
						talveliaCanvas.hikitugi_jump = 0;
					}
					this.snd_req_sub (17, 1);
					talveliaCanvas.bk_selGrp = (int)talveliaCanvas.selGrp;
					talveliaCanvas.selGrp = 1;
					talveliaCanvas.nanido_pha = 0;
					talveliaCanvas.sftKeyChg = 3;
					talveliaCanvas.gamPha = 58;
				} else if ((talveliaCanvas.joyTrg & 2097152) != 0 || (talveliaCanvas.joyTrg & 8388608) != 0) {
					this.snd_req_sub (17, 1);
					talveliaCanvas.selGrp = 0;
					// -2097153 is ~2097152, the back bit tested just above.
					talveliaCanvas.joyTrg &= -2097153;
					talveliaCanvas.gamPha = 6;
				} else if ((talveliaCanvas.joyTrg & 655620) != 0) {
					this.snd_req_sub (16, 1);
					talveliaCanvas.selAsk = (byte)((talveliaCanvas.selAsk + 1 & 1));
				}
			}
			// Key confirm follows the same rules as touch. endFlg set means the quit prompt was
			// confirmed, which exits the app.
			if (talveliaCanvas.touchSel == -1 && (int)talveliaCanvas.selGrp == 0 && ((int)talveliaCanvas.endFlg != 0 || ((int)talveliaCanvas.genCnt == 0 && (talveliaCanvas.joyTrg & 1048608) != 0 && ((int)talveliaCanvas.selNum != 1 || (int)talveliaCanvas.ttlDsp != 0) && (int)talveliaCanvas.fade_cnt == 0))) {
				this.news_window_release ();
				this.setSoftIcon (this.SOFT_KEY_2, -1);
				talveliaCanvas.sftKeyChg2 = -1;
				talveliaCanvas.sftKeyNum2 = 0;
				this.setSoftIcon (this.SOFT_KEY_1, -1);
				talveliaCanvas.sftKeyChg = -1;
				talveliaCanvas.sftKeyNum = 0;
				talveliaCanvas.joy_wait = 2;
				if ((int)talveliaCanvas.endFlg == 0) {
					this.snd_req_sub (17, 1);
				}
				talveliaCanvas.continue_flg = 0;
				talveliaCanvas.worpFlg = 0;
				talveliaCanvas.efe_draw_flg = 0;
				// When keys drive the list, selNum stands for the item: 0 new, 1 load, 2 options,
				// 3 help, 4 continue, 5 campaign and 6 the top-right icon. Each branch below
				// mirrors the matching touch action.
				if ((int)talveliaCanvas.endFlg != 0) {
					talveliaCanvas.snd_stop (0);
					Java.IApplication.getCurrentApp ().terminate ();
				} else if ((int)talveliaCanvas.selNum == 2) {
					talveliaCanvas.sftKeyChg = 3;
					talveliaCanvas.selOpt = 0;
					talveliaCanvas.selOptSta = 0;
					talveliaCanvas.gamPha = 17;
					talveliaCanvas.selMnu = 7;
					talveliaCanvas.title_jump = 1;
					talveliaCanvas.selSys = (talveliaCanvas.selGrp = 2);
				} else if ((int)talveliaCanvas.selNum == 3) {
					talveliaCanvas.help_idx = 255;
					talveliaCanvas.help_sub_idx = (sbyte)(talveliaCanvas.help_idx_sta = 0);
					talveliaCanvas.sftKeyChg = 3;
					talveliaCanvas.selMnu = 7;
					talveliaCanvas.gamPha = 14;
					talveliaCanvas.title_jump = 1;
					talveliaCanvas.selSys = (talveliaCanvas.selGrp = 3);
					if (talveliaCanvas._tex_tbl [2] == null && talveliaCanvas.all_pat [2] == null) {
						this.image_ptn_set2 ("set", 2, this.help00_ptn, 747, 192, 255);
					}
				} else if ((int)talveliaCanvas.selNum == 1) {
					talveliaCanvas.gamPha = 20;
					talveliaCanvas.selMnu = 7;
					talveliaCanvas.title_jump = 1;
					talveliaCanvas.selSys = (talveliaCanvas.selGrp = 1);
				} else if ((int)talveliaCanvas.selNum == 4) {
					if ((int)talveliaCanvas.continueFlg == 1) {
						talveliaCanvas.sync_time = 55;
						talveliaCanvas.snd_stop (0);
						this.image_delete (1);
						this.image_delete (2);
						this.image_delete (3);
						this.image_delete (36);
						for (idx = 0; idx < 4; idx++) {
							this.image_delete (4 + idx);
						}
						GC.Collect ();
						this.paint_exec (1);
						talveliaCanvas.sleep (-1);
						talveliaCanvas.data_idx_load (ref talveliaCanvas.scr_flg, 11);
						talveliaCanvas.data_idx_load_short (ref talveliaCanvas.scr_hensu, 6);
						this.kitem_chk ();
						this.load_set (false, true);
						for (idx = 0; idx < 15; idx++) {
							this.scr_keep_msg [idx] = string.Empty;
							this.scr_keep_name_idx [idx] = -1;
						}
						talveliaCanvas.scr_keep_msg_idx = 0;
						talveliaCanvas.not_flip_cnt = 2;
					}
				} else if ((int)talveliaCanvas.selNum == 5) {
					this.news_window_release ();
					talveliaCanvas.touchSel = 6;
					talveliaCanvas.gamPha = 45;
					talveliaCanvas.snd_stop (0);
					KeyPad.KeyPad.SetTouchUpWait ();
				} else if ((int)talveliaCanvas.selNum == 6) {
					talveliaCanvas.touchSel = 5;
					talveliaCanvas.gamPha = 2999;
					this.news_window_release ();
				} else {
					talveliaCanvas.hikitugi_jump = 0;
					talveliaCanvas.bk_selGrp = (int)talveliaCanvas.selGrp;
					talveliaCanvas.selGrp = 1;
					talveliaCanvas.nanido_pha = 0;
					talveliaCanvas.sftKeyChg = 3;
					talveliaCanvas.gamPha = 58;
				}
			} else {
				// While fade_cnt is non-zero the title takes no cursor input and only draws the
				// fade.
				if ((int)talveliaCanvas.fade_cnt == 0) {
					if ((int)talveliaCanvas.genCnt != 0) {
						this.snd_on_off_chk ();
						// The quit prompt takes input only after genCnt reaches 3, so the key that
						// opened it does not also answer it.
						if ((int)talveliaCanvas.genCnt >= 3) {
							if ((talveliaCanvas.joyCnt & 655620) != 0) {
								// The prompt uses joyCnt, the repeat word, so holding a direction
								// keeps toggling genFlg between 0 and 1.
								talveliaCanvas.genFlg = (byte)(((int)talveliaCanvas.genFlg + 1 & 1));
								this.snd_req_sub (16, 1);
							} else if ((talveliaCanvas.joyTrg & 1048608) != 0 || (talveliaCanvas.joyTrg & 2097152) != 0) {
								this.snd_req_sub (17, 1);
								// endFlg set here does not quit at once. On the next frame the
								// key-confirm block above sees endFlg and calls terminate.
								if ((talveliaCanvas.joyTrg & 1048608) != 0 && (int)talveliaCanvas.genFlg == 0) {
									talveliaCanvas.endFlg = 1;
								} else {
									// Any other answer closes the prompt (genCnt 0) and restores
									// the title's soft-key icons 1 and 7.
									talveliaCanvas.genCnt = 0;
									talveliaCanvas.sftKeyChg = 1;
									talveliaCanvas.sftKeyChg2 = 7;
								}
							}
						}
					} else if ((int)talveliaCanvas.selGrp == 0) {
						this.snd_on_off_chk ();
						// Up and down go through 0..4, then the extra buttons: 5 (campaign, only
						// if shown) and 6 (the top-right icon). Left and right jump between 5 and
						// 6.
						if ((talveliaCanvas.joyCnt & 131072) != 0) {
							this.snd_req_sub (16, 1);
							// Example, with the campaign button shown: 0 up goes to 5, 5 up to 4,
							// 4 up to 3, and 6 up to 4.
							if ((int)talveliaCanvas.selNum > 0 && (int)talveliaCanvas.selNum != 6) {
								talveliaCanvas.selNum -= 1;
							} else if ((int)talveliaCanvas.selNum == 6) {
								talveliaCanvas.selNum = 4;
							} else if ((int)talveliaCanvas.campaignFlg != 0) {
								talveliaCanvas.selNum = 5;
							} else {
								talveliaCanvas.selNum = 6;
							}
						} else if ((talveliaCanvas.joyCnt & 524288) != 0) {
							this.snd_req_sub (16, 1);
							// Example: 4 down goes to 5 when the campaign shows, otherwise to 6.
							// Both 5 and 6 go down to 0.
							if (talveliaCanvas.selNum < 4) {
								talveliaCanvas.selNum += 1;
							} else if ((int)talveliaCanvas.selNum == 4) {
								if ((int)talveliaCanvas.campaignFlg != 0) {
									talveliaCanvas.selNum = 5;
								} else {
									talveliaCanvas.selNum = 6;
								}
							} else {
								talveliaCanvas.selNum = 0;
							}
						} else if ((talveliaCanvas.joyCnt & 65536) != 0 || (talveliaCanvas.joyCnt & 262144) != 0) {
							this.snd_req_sub (16, 1);
							// Example: from 0..4, left or right jumps to 5 only when the campaign
							// shows, and does nothing otherwise. 5 always goes to 6. From 6 it
							// goes back to 5 only when the campaign shows.
							if ((int)talveliaCanvas.selNum == 5) {
								talveliaCanvas.selNum = 6;
							} else if ((int)talveliaCanvas.campaignFlg != 0) {
								talveliaCanvas.selNum = 5;
							}
						}
					}
				}
				talveliaCanvas.reset_clip ();
				talveliaCanvas.setColor (0);
				talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
				talveliaCanvas._drawImageNum (3, ((int)talveliaCanvas.SCREEN_WIDTH - 1136) / 2, 0, 1f, false);
				cnt = 5;
				for (idx = 0; idx < cnt; idx++) {
					talveliaCanvas.reset_clip ();
					// The highlight frame (style 4) is drawn only in key mode. With touch, every
					// button uses the plain style 2.
					if (idx == (int)talveliaCanvas.selNum && this.isXperiaPlay) {
						// Row y = 80 * idx + 139, for example item 2 at 299, which matches the
						// Touch grid above.
						talveliaCanvas.window_draw ((int)talveliaCanvas.SCREEN_OFS_X + 628, 80 * idx + 174 - 15 - 20, 308, 60, 4);
					} else {
						talveliaCanvas.window_draw ((int)talveliaCanvas.SCREEN_OFS_X + 628, 80 * idx + 174 - 15 - 20, 308, 60, 2);
					}
					// Label patterns 308..312 are centred at SCREEN_OFS_X + 784, near the middle
					// of the 308-wide button starting at 628.
					talveliaCanvas.draw_ptn_center (308 + idx, (int)talveliaCanvas.SCREEN_OFS_X + 784, 80 * idx + 184 - 15 - 20);
				}
				// Disabled items get a shaded overlay: Load when no slot is used, Continue when
				// there is no auto save.
				if ((int)talveliaCanvas.ttlDsp != 1) {
					// 219 is the y of row 1 (80 * 1 + 139) and 459 is the y of row 4 (80 * 4 +
					// 139), so the shade covers the Load and Continue buttons.
					talveliaCanvas.window_draw ((int)talveliaCanvas.SCREEN_OFS_X + 628, 219, 308, 60, 4096);
				}
				if ((int)talveliaCanvas.continueFlg != 1) {
					talveliaCanvas.window_draw ((int)talveliaCanvas.SCREEN_OFS_X + 628, 459, 308, 60, 4096);
				}
				if ((int)talveliaCanvas.selNum == 6 && this.isXperiaPlay) {
					// The icon is drawn in the same place as its touch area above, highlighted
					// only when key mode has selNum 6.
					talveliaCanvas.icon_draw (18, (int)talveliaCanvas.SCREEN_OFS_X + 692 + 137, 11, 4, 80);
				} else {
					talveliaCanvas.icon_draw (18, (int)talveliaCanvas.SCREEN_OFS_X + 692 + 137, 11, 2, 80);
				}
				if ((int)talveliaCanvas.campaignFlg != 0) {
					if ((int)talveliaCanvas.selNum == 5 && this.isXperiaPlay) {
						talveliaCanvas.window_draw ((int)talveliaCanvas.SCREEN_OFS_X + 607, 18, 197, 60, 4);
					} else {
						talveliaCanvas.window_draw ((int)talveliaCanvas.SCREEN_OFS_X + 607, 18, 197, 60, 2);
					}
					talveliaCanvas.setColor (16777215);
					// The font size is saved, set to 24 for the button text, then put back so
					// later text is unchanged.
					fontSize = Java.Graphics.GetGameFontSize ();
					Java.Graphics.SetGameFontSize (24f);
					talveliaCanvas.drawString_sub ("キャンペーン！", (int)talveliaCanvas.SCREEN_OFS_X + 607 + 98, 32, 1);
					Java.Graphics.SetGameFontSize (fontSize);
				}
				int legalX = 0;
				int legalY = 0;
				int legalW = 282;
				int legalH = 50;
				int legalPadX = 2;
				int legalPadY = 2;
				// The 282x50 top-left area opens the legal notice page. The box drawn is 280x40
				// with a 2-pixel inset.
				int legalHit = this.Touch (1, 1, legalX, legalY, legalW, legalH, 0, 0, 0, 0);
				if (legalHit != -1) {
					// A hit on this area opens the notice page in the system browser.
					Application.OpenURL ("http://www.publisher.example/asct/asct.html");
				}
				// The same variables are reused for the drawn box, which is smaller than the
				// 282x50 touch area.
				legalW = 280;
				legalH = 40;
				talveliaCanvas.window_draw (legalX + legalPadX, legalY + legalPadY, legalW, legalH, 2);
				talveliaCanvas.setColor (16777215);
				fontSize = Java.Graphics.GetGameFontSize ();
				Java.Graphics.SetGameFontSize (20f);
				// The text is centred at x 2 + 280 / 2 = 142, y 10, in font size 20.
				talveliaCanvas.drawString_sub ("特定商取引法に基づく表示 ", legalX + legalPadX + legalW / 2, legalY + legalPadY + 8, 1);
				Java.Graphics.SetGameFontSize (fontSize);
				talveliaCanvas.setColor (16777215);
				talveliaCanvas.drawString_sub ("(c)2013-2014 PRIRITEC/EXE-CREATE", (int)talveliaCanvas.SCREEN_OFS_X + 480, 596, 1);
				// In debug mode, the label and a button at (1, 184, 197, 60) are drawn. That is
				// the same rectangle the debug new-game touch checks above.
				if (Java.IApplication.DebugMode ()) {
					talveliaCanvas.setColor (16711680);
					talveliaCanvas.drawString_sub ("-DEBUG MODE-", 1, 142, 8);
					talveliaCanvas.window_draw (1, 184, 197, 60, 2);
					talveliaCanvas.setColor (16777215);
					fontSize = Java.Graphics.GetGameFontSize ();
					Java.Graphics.SetGameFontSize (24f);
					talveliaCanvas.drawString_sub ("DEB NEW GAME", (int)talveliaCanvas.STATUS_KCHECK_NOCHECK, 199, 1);
					Java.Graphics.SetGameFontSize (fontSize);
				}
				// The transfer prompt is drawn only in group 1 with no title touch this frame. Its
				// two rows sit 19 pixels apart under the question.
				if (talveliaCanvas.touchSel == -1 && (int)talveliaCanvas.selGrp == 1) {
					string[] startTbl = new string[] {"データの引継ぎ", "はじめから"};
					talveliaCanvas.window_draw ((int)talveliaCanvas.SCREEN_CTR_X - 120, (int)talveliaCanvas.SCREEN_HEIGHT / 2 - 30, 240, 69, 1);
					talveliaCanvas.setColor (16777215);
					talveliaCanvas.drawStringCenter ("どちらで始めますか？", talveliaCanvas.SCREEN_CTR_X, (int)talveliaCanvas.SCREEN_HEIGHT / 2 - 30 + 11 - 2);
					for (idx = 0; idx < 2; idx++) {
						talveliaCanvas.window_draw (50, (int)talveliaCanvas.SCREEN_HEIGHT / 2 - 30 + 5 + (idx + 1) * 19, 140, 18, 2);
						talveliaCanvas.setColor (16777215);
						work = 1;
						// The selected row is redrawn in style 4 with yellow text and a black
						// outline. Draw flag 4 is added to the centring flag 1.
						if (idx == (int)talveliaCanvas.selAsk) {
							talveliaCanvas.window_draw (50, (int)talveliaCanvas.SCREEN_HEIGHT / 2 - 30 + 5 + (idx + 1) * 19, 140, 18, 4);
							talveliaCanvas.setColor (16776960);
							talveliaCanvas.setHutiColor (0);
							work |= 4;
						}
						talveliaCanvas.drawString_sub (startTbl [idx], talveliaCanvas.SCREEN_CTR_X, (int)talveliaCanvas.SCREEN_HEIGHT / 2 - 30 + 9 + (idx + 1) * 19, work);
					}
				}
				if ((int)talveliaCanvas.fade_cnt != 0) {
					talveliaCanvas.reset_clip ();
					// The title fades out by lowering fade_cnt one step a frame, with the same
					// brightness formula as the logos.
					talveliaCanvas.fillRectPolyAng (0, 0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT, this.RGB (255 * (int)talveliaCanvas.fade_cnt / 5, 255 * (int)talveliaCanvas.fade_cnt / 5, 255 * (int)talveliaCanvas.fade_cnt / 5), 128, 0);
					talveliaCanvas.i3d_flush ();
					// fade_cnt drops one step each frame until it reaches 0, which enables title
					// input again.
					talveliaCanvas.fade_cnt -= 1;
				}
			}
			if ((int)talveliaCanvas.sys_save [12] != 0 && !this.isXperiaPlay) {
				KeyPad.KeyPad.DisableTouchArea ();
			}
			break;
		case 58:
			// Difficulty select is handled in nanido_draw. Phases 7 and 21 reach it with
			// nanido_pha 0.
			this.nanido_draw ();
			break;
		case 42:
			// Phase 42 only sets up the prologue and moves straight into phase 43 in the same
			// frame.
			talveliaCanvas.gamPha = 43;
			talveliaCanvas.proPha = 1;
			goto case 43;
		case 43:
			this.snd_on_off_chk ();
			// The gradient is redrawn every frame as the background for the title text and the
			// scroll.
			talveliaCanvas.gradation (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT, 3409485, 7881771);
			// Holding a touch or confirm makes the intro run 8 times faster.
			if (KeyPad.KeyPad.CheckTouchArea (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT, -1, false) || (talveliaCanvas.joy & 1048608) != 0) {
				talveliaCanvas.genCnt += 8;
			} else {
				talveliaCanvas.genCnt++;
			}
			// Skip jumps straight to the clean-up step 8. It is blocked in step 1 so the music
			// start in step 1 always runs.
			if (talveliaCanvas.proPha > 1 && (talveliaCanvas.joyTrg & 2097152) != 0) {
				KeyPad.KeyPad.ClearTouchArea ();
				talveliaCanvas.proPha = 8;
			}
			switch (talveliaCanvas.proPha) {
			case 1:
				// Step 1 starts music 7 and sets soft key 1 to entry 37, then falls into step 2.
				this.bgm_req (7);
				talveliaCanvas.proPha = 2;
				talveliaCanvas.sftKeyChg = 37;
				goto case 2;
			case 2:
				talveliaCanvas.setColor (0);
				// pro_fill_ht is the height of the black bars at the top and bottom edges.
				talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, talveliaCanvas.pro_fill_ht);
				talveliaCanvas.fillRect (0, (int)talveliaCanvas.SCREEN_HEIGHT - talveliaCanvas.pro_fill_ht, (int)talveliaCanvas.SCREEN_WIDTH, talveliaCanvas.pro_fill_ht);
				// The title text appears after 10 time units, and the bars start closing at 30.
				if (talveliaCanvas.genCnt > 10) {
					talveliaCanvas.setColor (16777215);
					talveliaCanvas.drawString_sub ("ファナティック アース", talveliaCanvas.SCREEN_CTR_X, (int)talveliaCanvas.SCREEN_HEIGHT / 2 - talveliaCanvas.font.getHeight () / 2, 1);
					if (talveliaCanvas.genCnt >= 30) {
						// After 30 frames the black bars close from half the screen height down to
						// 40 pixels, one pixel a frame, then scrolling starts.
						talveliaCanvas.pro_fill_ht = (short)((int)talveliaCanvas.SCREEN_HEIGHT / 2 - (talveliaCanvas.genCnt - 30));
						if (talveliaCanvas.pro_fill_ht < 40) {
							talveliaCanvas.pro_fill_ht = 40;
							// genCnt is reset to 0 here, so the scroll timing below starts from
							// zero.
							talveliaCanvas.genCnt = 0;
							talveliaCanvas.pro_str_idx = -9;
							talveliaCanvas.proPha = 3;
						}
					}
				}
				break;
			case 3:
				talveliaCanvas.reset_clip ();
				talveliaCanvas.setColor (16777215);
				// Each line takes 36 units. pro_str_idx starts at -9, so the text comes in from
				// below. Lines outside the array are skipped.
				if (talveliaCanvas.genCnt >= (talveliaCanvas.pro_str_idx + 10) * 36) {
					// Example: pro_str_idx goes from -9 to -8 once genCnt reaches 36, to -7 at 72,
					// and so on, one line every 36 units.
					talveliaCanvas.pro_str_idx++;
				}
				for (idx = 0; idx < 9; idx++) {
					if (idx + talveliaCanvas.pro_str_idx < 0 || idx + talveliaCanvas.pro_str_idx >= this.prologue_str.Length) {
						continue;
					}
					// y = 170 + idx * 36 - genCnt % 36 moves each line up one pixel per unit. When
					// a line's 36 pixels are used up, the list shifts one line.
					talveliaCanvas.drawString_sub (this.prologue_str [idx + talveliaCanvas.pro_str_idx], talveliaCanvas.SCREEN_CTR_X, 170 + idx * 36 - talveliaCanvas.genCnt % 36, 1);
				}
				// The scroll ends once genCnt passes (lines + 8) * 32 + 30. For example 20 lines
				// -> 926.
				if (talveliaCanvas.genCnt > (this.prologue_str.Length + 8) * 32 + 30) {
					talveliaCanvas.proPha = 4;
					talveliaCanvas.reset_clip ();
					// efe_set(14, ...) starts the effect that step 4 waits on through bit 128 of
					// efe_draw_flg.
					this.efe_set (14, 10, 2, 0, 0);
				}
				// Gradient bands above 166 and below 457 cover the scrolling text so it shows only
				// inside the middle window.
				talveliaCanvas.gradation (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT, 3409485, 7881771, 0, 166);
				talveliaCanvas.gradation (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT, 3409485, 7881771, 457, (int)talveliaCanvas.SCREEN_HEIGHT);
				talveliaCanvas.setColor (0);
				talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, talveliaCanvas.pro_fill_ht);
				talveliaCanvas.fillRect (0, (int)talveliaCanvas.SCREEN_HEIGHT - talveliaCanvas.pro_fill_ht, (int)talveliaCanvas.SCREEN_WIDTH, talveliaCanvas.pro_fill_ht);
				break;
			case 4:
				talveliaCanvas.setColor (0);
				talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, talveliaCanvas.pro_fill_ht);
				talveliaCanvas.fillRect (0, (int)talveliaCanvas.SCREEN_HEIGHT - talveliaCanvas.pro_fill_ht, (int)talveliaCanvas.SCREEN_WIDTH, talveliaCanvas.pro_fill_ht);
				// The bars stay drawn while the effect plays.
				this.disp_efe_ctrl ();
				// Bit 128 of efe_draw_flg marks that the effect has finished. Only then does the
				// game load the map (phase 11).
				if ((talveliaCanvas.efe_draw_flg & 128) != 0) {
					talveliaCanvas.setColor (0);
					talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
					this.image_delete (1);
					talveliaCanvas.gamPha = 11;
					talveliaCanvas.efe_draw_flg = 0;
					talveliaCanvas.reset_clip ();
					talveliaCanvas.snd_stop (0);
					talveliaCanvas.sftKeyChg = 0;
				} else {
					this.efe_draw ();
				}
				break;
			case 8:
				// The skip path runs the same clean-up as a finished effect and also clears touch
				// areas, so the held touch does not carry into the map.
				talveliaCanvas.reset_clip ();
				talveliaCanvas.setColor (0);
				talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
				this.image_delete (1);
				talveliaCanvas.gamPha = 11;
				talveliaCanvas.efe_draw_flg = 0;
				talveliaCanvas.snd_stop (0);
				talveliaCanvas.sftKeyChg = 0;
				KeyPad.KeyPad.ClearTouchArea ();
				break;
			}
			break;
		case 44:
			this.snd_on_off_chk ();
			// Phase 44 waits for a touch or confirm, then opens the save screen in clear-save mode
			// with title_jump 1.
			if (this.TouchScreen () != -1 || (talveliaCanvas.joyTrg & 1048608) != 0) {
				this.snd_req_sub (17, 1);
				talveliaCanvas.gamPha = 24;
				talveliaCanvas.selMnu = 7;
				talveliaCanvas.title_jump = 1;
				talveliaCanvas.selSys = (talveliaCanvas.selGrp = 0);
				talveliaCanvas.sftKeyChg = 9;
				talveliaCanvas.sftKeyChg2 = 0;
				// The clear save opens the save screen with clr_save_flg set, and sys_save[6]
				// records that the game was cleared.
				talveliaCanvas.clr_save_flg = 1;
				talveliaCanvas.taiken_save_flg = 0;
				talveliaCanvas.sys_save [6] = 1;
				talveliaCanvas.data_idx_save (talveliaCanvas.sys_save, 1, 0, 35);
			}
			talveliaCanvas.reset_clip ();
			talveliaCanvas.setColor (0);
			talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
			talveliaCanvas.window_draw (0, 180, (int)talveliaCanvas.SCREEN_WIDTH, 80, 64);
			talveliaCanvas.setColor (16777215);
			talveliaCanvas.drawStringCenter ("クリアデータをセーブします｡", talveliaCanvas.SCREEN_CTR_X, 200);
			// Pattern 133 is bobbed by curTim (0..2 pixels) to show a waiting marker.
			talveliaCanvas.draw_ptn (133, (int)talveliaCanvas.SCREEN_OFS_X + 800, 220 + talveliaCanvas.curTim);
			break;
		case 20:
			talveliaCanvas.sftKeyChg = 3;
			// The selector state is copied to the bk_ fields. Back from the list restores it to
			// whatever screen opened the load list.
			talveliaCanvas.bk_selNum = (int)talveliaCanvas.selNum;
			talveliaCanvas.bk_selVec = (int)talveliaCanvas.selVec;
			talveliaCanvas.bk_selMax = (int)talveliaCanvas.selMax;
			talveliaCanvas.bk_selXlen = (int)talveliaCanvas.selXlen;
			talveliaCanvas.bk_selLoopMode = (int)talveliaCanvas.selLoopMode;
			// sys_save[3] holds the saved cursor slot.
			talveliaCanvas.menu_csr = (int)talveliaCanvas.sys_save [3];
			// A saved cursor outside 0..3 falls back to the newest slot.
			if (talveliaCanvas.menu_csr < 0 || talveliaCanvas.menu_csr >= 4) {
				int loadNewest = 0;
				talveliaCanvas.menu_csr = 0;
				for (idx = 0; idx < 4; idx++) {
					// Play time in seconds is h*3600 + m*60 + s, for example 1:02:03 -> 3723. On a
					// tie the lower slot wins. If every slot is empty, slot 0 is used.
					int loadTime = (int)talveliaCanvas.sav_tmp_dat [idx] [2] * 60 * 60 + (int)talveliaCanvas.sav_tmp_dat [idx] [3] * 60 + (int)talveliaCanvas.sav_tmp_dat [idx] [4];
					// The test is strictly less-than, so a later slot with equal time does not
					// replace an earlier one.
					if (loadNewest < loadTime) {
						talveliaCanvas.menu_csr = idx;
						loadNewest = loadTime;
					}
				}
			}
			talveliaCanvas.menu_idx_start = 0;
			this.save_item_make ();
			talveliaCanvas.gamPha = 21;
			talveliaCanvas.genCnt = 0;
			talveliaCanvas.genFlg = 0;
			talveliaCanvas.delFlg = 0;
			talveliaCanvas.selGrp = 0;
			if ((int)talveliaCanvas.title_jump != 0) {
				// Opened from the title, soft key 2 is blanked.
				talveliaCanvas.sftKeyChg2 = 0;
			}
			goto case 21;
		case 21:
		case 22:
		case 23:
			flg = 0;
			this.snd_on_off_chk ();
			if (talveliaCanvas.gamPha == 21) {
				if (talveliaCanvas.selGrp != 0) {
					// Touch-only input (no keys and not in key mode) never keeps the cursor group
					// active.
					if ((int)talveliaCanvas.sys_save [12] == 0 && !this.isXperiaPlay || (this.isXperiaPlay && this.xperiaPlayMode == 0)) {
						talveliaCanvas.selGrp = 0;
					}
				}
				// menu_proc runs only while genCnt is 0, and only in group 1, from the title, or
				// with touch-only input. Otherwise menu_sel is -1, so nothing is picked by key.
				if ((int)talveliaCanvas.genCnt == 0 && ((int)talveliaCanvas.selGrp != 0 || (int)talveliaCanvas.title_jump != 0 || ((int)talveliaCanvas.sys_save [12] == 0 && !this.isXperiaPlay || (this.isXperiaPlay && this.xperiaPlayMode == 0)))) {
					talveliaCanvas.menu_sel = this.menu_proc (this.menu_one_page_data, 4, 4, -1, -1, 95, 0, -1, talveliaCanvas.cur_col, -1, 64, 3, 2);
				} else {
					talveliaCanvas.menu_sel = -1;
				}
				// The slot list is drawn every frame with menu_csr highlighted, before any touch
				// is handled.
				this.save_load_menu (talveliaCanvas.menu_csr);
				if ((int)talveliaCanvas.selGrp == 0 && (int)talveliaCanvas.title_jump == 0) {
					// When ret_title_proc returns true, the rest of this frame's load handling is
					// skipped.
					if (this.ret_title_proc ()) {
						break;
					}
					this.system_key_con ();
				}
				if ((int)talveliaCanvas.selGrp != 0 || (int)talveliaCanvas.title_jump != 0 || ((int)talveliaCanvas.sys_save [12] == 0 && !this.isXperiaPlay || (this.isXperiaPlay && this.xperiaPlayMode == 0))) {
					talveliaCanvas.touch_sel = -1;
					// Four 368x90 slots in 2 columns, 380 across and 104 down: (106, 212), (486,
					// 212), (106, 316) and (486, 316), each offset by SCREEN_OFS_X.
					talveliaCanvas.touch_sel = this.Touch (4, 2, (int)talveliaCanvas.SCREEN_OFS_X + 106, 212, 368, 90, 380, 104, 0, 0);
					if (talveliaCanvas.touch_sel != -1) {
						if ((int)talveliaCanvas.menu_csr != talveliaCanvas.touch_sel) {
							this.snd_req_sub (16, 1);
							talveliaCanvas.menu_csr = talveliaCanvas.touch_sel;
						} else {
							this.snd_req_sub (17, 1);
							talveliaCanvas.menu_sel = talveliaCanvas.touch_sel;
							// An empty slot cannot be loaded. On a data transfer, only slots with
							// bit 2 or bit 4 set in their first byte are accepted.
							if ((int)talveliaCanvas.sav_tmp_dat [talveliaCanvas.menu_sel] [0] != 0) {
								// Example: a first byte of 2, 4 or 6 passes the & 6 test, while 1
								// or 8 shows the message instead.
								if ((int)talveliaCanvas.hikitugi_jump == 0 || ((int)talveliaCanvas.sav_tmp_dat [talveliaCanvas.menu_csr] [0] & 6) != 0) {
									// sel_ctrl_init(0, 1, 2) opens the two-choice prompt with the
									// cursor on 1 (No), so a stray confirm does not load.
									talveliaCanvas.sel_ctrl_init (0, 1, 2);
									talveliaCanvas.gamPha = 22;
									talveliaCanvas.sftKeyChg2 = 0;
								} else {
									this.dialog ("☆付きデータを選択して下さい");
								}
							}
						}
					} else if (talveliaCanvas.menu_sel != -1 && (talveliaCanvas.joyTrg & 6291456) == 0 && (int)talveliaCanvas.sav_tmp_dat [talveliaCanvas.menu_sel] [0] != 0) {
						if ((int)talveliaCanvas.hikitugi_jump == 0 || ((int)talveliaCanvas.sav_tmp_dat [talveliaCanvas.menu_csr] [0] & 6) != 0) {
							talveliaCanvas.sel_ctrl_init (0, 1, 2);
							talveliaCanvas.gamPha = 22;
							talveliaCanvas.sftKeyChg2 = 0;
						} else {
							this.dialog ("☆付きデータを選択して下さい");
						}
					}
				}
			} else if (talveliaCanvas.gamPha == 22) {
				this.save_load_menu (talveliaCanvas.menu_csr);
				// sel_ctrl returns the current yes/no cursor. The dialog is drawn with it before
				// any input is acted on.
				ans = (int)this.sel_ctrl ();
				talveliaCanvas.touch_sel = this.TouchYesNo (0);
				if ((int)talveliaCanvas.hikitugi_jump == 0) {
					// ans 0 = yes and 1 = no, matching sel_ctrl_init(0, 1, 2), which starts on No.
					this.draw_yes_no_dlg ("No." + (talveliaCanvas.menu_sel + 1) + "をロードしますか?", ans);
				} else {
					this.draw_yes_no_dlg ("No." + (talveliaCanvas.menu_sel + 1) + "から引継ぎますか?", ans);
				}
				if ((talveliaCanvas.joyTrg & 1048608) != 0) {
					if (ans == 1) {
						this.snd_req_sub (17, 1);
						talveliaCanvas.gamPha = 21;
						talveliaCanvas.sftKeyChg2 = 0;
					} else {
						// Loading frees the title image slots, draws one frame, then loads. The
						// map phase that follows needs the freed space.
						talveliaCanvas.sync_time = 55;
						talveliaCanvas.snd_stop (0);
						this.image_delete (1);
						this.image_delete (2);
						this.image_delete (3);
						this.image_delete (36);
						for (idx = 0; idx < 4; idx++) {
							this.image_delete (4 + idx);
						}
						GC.Collect ();
						this.paint_exec (1);
						talveliaCanvas.sleep (-1);
						// A data transfer does not load the slot here. Only a normal load reads
						// slots 7+n and 2+n.
						if ((int)talveliaCanvas.hikitugi_jump == 0) {
							// Slot n loads flags from index 7 + n and variables from 2 + n,
							// matching the layout written at first boot.
							talveliaCanvas.data_idx_load (ref talveliaCanvas.scr_flg, 7 + (int)talveliaCanvas.menu_sel);
							talveliaCanvas.data_idx_load_short (ref talveliaCanvas.scr_hensu, 2 + (int)talveliaCanvas.menu_sel);
							this.kitem_chk ();
							this.load_set (false, false);
						}
						for (idx = 0; idx < 15; idx++) {
							this.scr_keep_msg [idx] = string.Empty;
							this.scr_keep_name_idx [idx] = -1;
						}
						talveliaCanvas.scr_keep_msg_idx = 0;
						// flg blocks the back-key handling below for the rest of this frame, so
						// one press does not confirm and go back at once.
						flg = 1;
					}
				} else if ((talveliaCanvas.joyTrg & 2097152) != 0 || (talveliaCanvas.joyTrg & 8388608) != 0) {
					this.snd_req_sub (17, 1);
					talveliaCanvas.gamPha = 21;
					flg = 1;
					talveliaCanvas.sftKeyChg2 = 0;
				} else if (talveliaCanvas.touch_sel != -1) {
					if (ans != talveliaCanvas.touch_sel) {
						this.snd_req_sub (16, 1);
						// selNum is the yes/no cursor that sel_ctrl reports, so a touch on the
						// other choice moves it for the next frame.
						talveliaCanvas.selNum = (byte)talveliaCanvas.touch_sel;
					} else if (ans == 1) {
						this.snd_req_sub (17, 1);
						talveliaCanvas.gamPha = 21;
						talveliaCanvas.sftKeyChg2 = 0;
					} else {
						talveliaCanvas.sync_time = 55;
						talveliaCanvas.snd_stop (0);
						this.image_delete (1);
						this.image_delete (2);
						this.image_delete (3);
						this.image_delete (36);
						for (idx = 0; idx < 4; idx++) {
							this.image_delete (4 + idx);
						}
						GC.Collect ();
						this.paint_exec (1);
						talveliaCanvas.sleep (-1);
						if ((int)talveliaCanvas.hikitugi_jump == 0) {
							talveliaCanvas.data_idx_load (ref talveliaCanvas.scr_flg, 7 + (int)talveliaCanvas.menu_sel);
							talveliaCanvas.data_idx_load_short (ref talveliaCanvas.scr_hensu, 2 + (int)talveliaCanvas.menu_sel);
							this.kitem_chk ();
							this.load_set (false, false);
						}
						for (idx = 0; idx < 15; idx++) {
							this.scr_keep_msg [idx] = string.Empty;
							this.scr_keep_name_idx [idx] = -1;
						}
						talveliaCanvas.scr_keep_msg_idx = 0;
						flg = 1;
					}
				}
			}
			// Back from the slot list restores the selector state saved on entry and returns to
			// bk_gamPha. From the title it reopens difficulty select when a transfer was started.
			if (flg == 0 && (int)talveliaCanvas.genCnt == 0 && (talveliaCanvas.joyTrg & 2097152) != 0 || (talveliaCanvas.joyTrg & 8388608) != 0) {
				this.snd_req_sub (17, 1);
				// Back first leaves the key-selected group (selGrp back to 0, soft key 9). A
				// second back leaves the screen.
				if (talveliaCanvas.selGrp != 0) {
					talveliaCanvas.selGrp = 0;
					talveliaCanvas.sftKeyChg2 = 9;
				} else {
					talveliaCanvas.selNum = (byte)talveliaCanvas.bk_selNum;
					talveliaCanvas.selVec = (byte)talveliaCanvas.bk_selVec;
					talveliaCanvas.selMax = (byte)talveliaCanvas.bk_selMax;
					talveliaCanvas.selXlen = (byte)talveliaCanvas.bk_selXlen;
					talveliaCanvas.selLoopMode = (byte)talveliaCanvas.bk_selLoopMode;
					talveliaCanvas.gamPha = talveliaCanvas.bk_gamPha;
					this.bgm_req ((int)talveliaCanvas.bk_bgm);
					// sel_ctrl_sub_init(2, selMnu, 8, 4, 1) puts the system menu cursor back on
					// selMnu for the screen being returned to.
					talveliaCanvas.sel_ctrl_sub_init (2, (int)talveliaCanvas.selMnu, 8, 4, 1);
					talveliaCanvas.sftKeyChg = 3;
					talveliaCanvas.sftKeyChg2 = 44;
					if ((int)talveliaCanvas.title_jump != 0) {
						talveliaCanvas.mnuFlg &= -17;
						talveliaCanvas.sftKeyChg2 = 0;
						talveliaCanvas.sftKeyChg2 = 7;
						// A transfer started from the title returns to difficulty select with the
						// cursor group set to nanido_num.
						if ((int)talveliaCanvas.hikitugi_jump != 0) {
							talveliaCanvas.sftKeyChg = 3;
							talveliaCanvas.sftKeyChg2 = 0;
							talveliaCanvas.nanido_pha = 0;
							talveliaCanvas.selGrp = talveliaCanvas.nanido_num;
							talveliaCanvas.gamPha = 58;
						}
					}
					// Opened from battle, the battle soft keys (2 and 6) and the battle cursor are
					// restored. The back bit is removed from joyTrg so the battle does not also
					// read it.
					if ((int)talveliaCanvas.btl_jump != 0) {
						talveliaCanvas.mnuFlg &= -33;
						talveliaCanvas.sftKeyChg = 2;
						talveliaCanvas.sftKeyChg2 = 6;
						talveliaCanvas.scr_hensu [7] = 0;
						talveliaCanvas.joyTrg &= -2097153;
						this.btl_cur_init ();
						talveliaCanvas.sync_time = 78;
					}
					talveliaCanvas.map_rewrite_flg = 1;
					talveliaCanvas.btl_jump = 0;
					talveliaCanvas.title_jump = 0;
				}
			}
			break;
		case 24:
			talveliaCanvas.sftKeyChg = 3;
			talveliaCanvas.bk_selNum = (int)talveliaCanvas.selNum;
			talveliaCanvas.bk_selVec = (int)talveliaCanvas.selVec;
			talveliaCanvas.bk_selMax = (int)talveliaCanvas.selMax;
			talveliaCanvas.bk_selXlen = (int)talveliaCanvas.selXlen;
			talveliaCanvas.bk_selLoopMode = (int)talveliaCanvas.selLoopMode;
			// scr_flg[35] is set to -1 on entry, as the debug new game and battle setup also do.
			talveliaCanvas.scr_flg [35] = -1;
			talveliaCanvas.menu_csr = (int)talveliaCanvas.sys_save [3];
			// Same newest-slot fallback as the load screen.
			if (talveliaCanvas.menu_csr < 0 || talveliaCanvas.menu_csr >= 4) {
				int saveNewest = 0;
				talveliaCanvas.menu_csr = 0;
				for (idx = 0; idx < 4; idx++) {
					int saveTime = (int)talveliaCanvas.sav_tmp_dat [idx] [2] * 60 * 60 + (int)talveliaCanvas.sav_tmp_dat [idx] [3] * 60 + (int)talveliaCanvas.sav_tmp_dat [idx] [4];
					if (saveNewest < saveTime) {
						talveliaCanvas.menu_csr = idx;
						saveNewest = saveTime;
					}
				}
			}
			talveliaCanvas.menu_idx_start = 0;
			this.save_item_make ();
			talveliaCanvas.gamPha = 25;
			if ((int)talveliaCanvas.title_jump == 1) {
				talveliaCanvas.sftKeyChg2 = 0;
			}
			// In clear-save mode soft key 1 shows entry 9. In trial-save mode soft key 2 shows
			// entry 9.
			if ((int)talveliaCanvas.clr_save_flg != 0) {
				talveliaCanvas.sftKeyChg = 9;
				talveliaCanvas.sftKeyChg2 = 0;
			}
			if ((int)talveliaCanvas.taiken_save_flg != 0) {
				talveliaCanvas.sftKeyChg2 = 9;
			}
			talveliaCanvas.genCnt = 0;
			talveliaCanvas.genFlg = 0;
			talveliaCanvas.delFlg = 0;
			talveliaCanvas.selGrp = 0;
			// isEnding is cleared each time the save screen opens.
			this.isEnding = false;
			goto case 25;
		case 25:
		case 26:
		case 27:
			flg = 0;
			this.snd_on_off_chk ();
			if (talveliaCanvas.gamPha == 25) {
				if (talveliaCanvas.selGrp != 0) {
					if ((int)talveliaCanvas.sys_save [12] == 0 && !this.isXperiaPlay || (this.isXperiaPlay && this.xperiaPlayMode == 0)) {
						talveliaCanvas.selGrp = 0;
					}
				}
				if ((int)talveliaCanvas.genCnt == 0) {
					// In battle (btl_jump) with touch-only input, the slot list does not react to
					// keys.
					if ((int)talveliaCanvas.selGrp != 0 || (int)talveliaCanvas.title_jump != 0 || (int)talveliaCanvas.kakin_jump_flg != 0 || ((int)talveliaCanvas.sys_save [12] == 0 && !this.isXperiaPlay && talveliaCanvas.btl_jump == 0 || this.isXperiaPlay && this.xperiaPlayMode == 0 && talveliaCanvas.btl_jump == 0)) {
						// A slot picked by key goes straight to the yes/no prompt. A touch must
						// first move the cursor and then touch the same slot again.
						talveliaCanvas.menu_sel = this.menu_proc (this.menu_one_page_data, 4, 4, -1, -1, 95, 0, -1, talveliaCanvas.cur_col, -1, 64, 3, 2);
						if (talveliaCanvas.menu_sel == -1) {
							talveliaCanvas.touch_sel = -1;
							talveliaCanvas.touch_sel = this.Touch (4, 2, (int)talveliaCanvas.SCREEN_OFS_X + 106, 212, 368, 90, 380, 104, 0, 0);
							if (talveliaCanvas.touch_sel != -1) {
								if ((int)talveliaCanvas.menu_csr != talveliaCanvas.touch_sel) {
									this.snd_req_sub (16, 1);
									talveliaCanvas.menu_csr = talveliaCanvas.touch_sel;
								} else {
									this.snd_req_sub (17, 1);
									talveliaCanvas.menu_sel = talveliaCanvas.menu_csr;
									talveliaCanvas.sel_ctrl_init (0, 1, 2);
									talveliaCanvas.gamPha = 26;
									talveliaCanvas.sftKeyChg = 3;
									talveliaCanvas.sftKeyChg2 = 0;
								}
							}
						} else {
							talveliaCanvas.sel_ctrl_init (0, 1, 2);
							talveliaCanvas.gamPha = 26;
							talveliaCanvas.sftKeyChg = 3;
							talveliaCanvas.sftKeyChg2 = 0;
						}
					}
				}
				this.save_load_menu (talveliaCanvas.menu_csr);
				if ((int)talveliaCanvas.selGrp == 0 && (int)talveliaCanvas.title_jump == 0 && (int)talveliaCanvas.kakin_jump_flg == 0) {
					if (this.ret_title_proc ()) {
						break;
					}
					this.system_key_con ();
				} else if ((int)talveliaCanvas.clr_save_flg != 0 && this.ret_title_proc ()) {
					break;
				}
				if ((int)talveliaCanvas.selGrp != 0 || (int)talveliaCanvas.title_jump != 0 || (int)talveliaCanvas.kakin_jump_flg != 0 || (int)talveliaCanvas.clr_save_flg != 0 || (int)talveliaCanvas.genCnt != 0 || ((int)talveliaCanvas.sys_save [12] == 0 && !this.isXperiaPlay || (this.isXperiaPlay && this.xperiaPlayMode == 0))) {
					// In trial-save mode, this soft key skips saving and opens the quit prompt
					// (genCnt and genFlg 1).
					if ((talveliaCanvas.joyTrg & 4194304) != 0 && (int)talveliaCanvas.genCnt == 0 && (int)talveliaCanvas.taiken_save_flg != 0) {
						talveliaCanvas.genCnt = 1;
						talveliaCanvas.genFlg = 1;
						talveliaCanvas.sftKeyChg = 3;
						talveliaCanvas.sftKeyChg2 = 0;
						this.snd_req_sub (17, 1);
						talveliaCanvas.not_flip_cnt = 2;
					}
				}
			} else if (talveliaCanvas.gamPha == 26) {
				this.save_load_menu (talveliaCanvas.menu_csr);
				ans = (int)this.sel_ctrl ();
				// The prompt is drawn with the current answer before input is read, so the frame
				// shows the state being acted on.
				this.draw_yes_no_dlg ("No." + (talveliaCanvas.menu_sel + 1) + "にセーブしますか?", ans);
				talveliaCanvas.touch_sel = this.TouchYesNo (0);
				// Back returns to the list, and the soft keys are set back for clear-save or trial
				// mode.
				if ((talveliaCanvas.joyTrg & 2097152) != 0 || (talveliaCanvas.joyTrg & 8388608) != 0) {
					this.snd_req_sub (17, 1);
					talveliaCanvas.gamPha = 25;
					flg = 1;
					talveliaCanvas.sftKeyChg2 = 0;
					if ((int)talveliaCanvas.clr_save_flg != 0) {
						talveliaCanvas.sftKeyChg = 9;
					} else if ((int)talveliaCanvas.taiken_save_flg != 0) {
						talveliaCanvas.sftKeyChg = 3;
						talveliaCanvas.sftKeyChg2 = 9;
					}
				} else if (talveliaCanvas.touch_sel != -1) {
					if (ans != talveliaCanvas.touch_sel) {
						this.snd_req_sub (16, 1);
						talveliaCanvas.selNum = (byte)talveliaCanvas.touch_sel;
					} else {
						this.snd_req_sub (17, 1);
						if ((int)talveliaCanvas.clr_save_flg != 0) {
							talveliaCanvas.sftKeyChg = 9;
						}
						// 1 is No. The list is shown again with the mode's soft keys.
						if (talveliaCanvas.touch_sel == 1) {
							talveliaCanvas.sftKeyChg2 = 0;
							if ((int)talveliaCanvas.taiken_save_flg != 0) {
								talveliaCanvas.sftKeyChg = 3;
								talveliaCanvas.sftKeyChg2 = 9;
							}
							talveliaCanvas.gamPha = 25;
						} else {
							talveliaCanvas.sftKeyChg = 0;
							flg = 1;
							// set_save_data writes the slot, then save_item_make rebuilds the list
							// so the new play time is shown.
							this.set_save_data ();
							this.save_item_make ();
							// Phase 27 shows the saved message until it is dismissed.
							talveliaCanvas.gamPha = 27;
						}
					}
				} else if ((talveliaCanvas.joyTrg & 1048608) != 0) {
					talveliaCanvas.gamPha = 25;
					this.snd_req_sub (17, 1);
					if ((int)talveliaCanvas.clr_save_flg != 0) {
						talveliaCanvas.sftKeyChg = 9;
					}
					// ans 0 (Yes) saves at once. Any other answer only returns to the list, with
					// the soft keys set for the mode.
					if (ans == 0) {
						talveliaCanvas.sftKeyChg = 0;
						flg = 1;
						this.set_save_data ();
						this.save_item_make ();
						talveliaCanvas.gamPha = 27;
					} else {
						talveliaCanvas.sftKeyChg2 = 0;
						if ((int)talveliaCanvas.taiken_save_flg != 0) {
							talveliaCanvas.sftKeyChg = 3;
							talveliaCanvas.sftKeyChg2 = 9;
						}
					}
				}
			} else {
				// flg 1 keeps the back handling below from acting while the saved message is up.
				flg = 1;
				this.save_load_menu (talveliaCanvas.menu_csr);
				this.draw_dlg ("No." + (talveliaCanvas.menu_sel + 1) + "にセーブしました");
				if (this.TouchScreen () != -1 || (talveliaCanvas.joyTrg & 1048608) != 0) {
					this.snd_req_sub (17, 1);
					if ((int)talveliaCanvas.clr_save_flg == 0) {
						talveliaCanvas.sftKeyChg = 3;
					} else {
						talveliaCanvas.sftKeyChg = 9;
					}
					talveliaCanvas.genCnt = 0;
					talveliaCanvas.sftKeyChg2 = 0;
					if ((int)talveliaCanvas.taiken_save_flg != 0) {
						talveliaCanvas.sftKeyChg = 3;
						talveliaCanvas.sftKeyChg2 = 9;
					}
					talveliaCanvas.gamPha = 25;
					// After a save started from the shop path, the menu state is restored.
					// kakin_jump_flg 1 or 2 requests a purchase screen. 4 opens the store page and
					// sets reward bit 1.
					if ((int)talveliaCanvas.kakin_jump_flg != 0) {
						// Flags 1 and 2 pause the music, queue a purchase request and blank the
						// next 5 frames. Flag 3 skips this part.
						if ((int)talveliaCanvas.kakin_jump_flg < 3) {
							this.bgm_pause (1, 5);
							talveliaCanvas.pause_bgm_wait_cnt = 0;
							// Turns the jump flag into a purchase request number counted from
							// KakinReqPhaPointBuy, for example flag 2 -> base + 1.
							talveliaCanvas.kakin_req_flg = (int)talveliaCanvas.kakin_jump_flg + ((int)talveliaCanvas.KakinReqPhaPointBuy - 1);
							// back_draw_cnt 5 makes the next five frames return early from the top
							// of this method as black frames.
							talveliaCanvas.back_draw_cnt = 5;
						}
						talveliaCanvas.selSys = 0;
						talveliaCanvas.selGrp = 0;
						talveliaCanvas.sftKeyChg = 0;
						talveliaCanvas.sftKeyChg2 = 0;
						// Flag 4, set when the two-choice dialog sent the player here, opens the
						// store page and sets bit 1 of sys_save[8], then also blanks 5 frames.
						if (talveliaCanvas.kakin_jump_flg == 4) {
							Application.OpenURL ("market://details?id=com.example.game");
							talveliaCanvas.sys_save [8] |= 1;
							talveliaCanvas.data_idx_save (talveliaCanvas.sys_save, 1, 0, 35);
							talveliaCanvas.back_draw_cnt = 5;
						}
						talveliaCanvas.not_flip_cnt = 2;
						talveliaCanvas.selNum = (byte)talveliaCanvas.bk_selNum;
						talveliaCanvas.selVec = (byte)talveliaCanvas.bk_selVec;
						talveliaCanvas.selMax = (byte)talveliaCanvas.bk_selMax;
						talveliaCanvas.selXlen = (byte)talveliaCanvas.bk_selXlen;
						talveliaCanvas.selLoopMode = (byte)talveliaCanvas.bk_selLoopMode;
						talveliaCanvas.gamPha = talveliaCanvas.bk_gamPha;
						this.bgm_req ((int)talveliaCanvas.bk_bgm);
						talveliaCanvas.selSys = 0;
						talveliaCanvas.sftKeyChg = 4;
						talveliaCanvas.sftKeyChg2 = 0;
						if (Java.IApplication.PriritecTeikoku ())
						{
							// The shop selector gets 3 items when
							// Java.IApplication.PriritecTeikoku() is true and 4 otherwise. The
							// back path below makes the same choice.
							talveliaCanvas.sel_ctrl_init (0, 0, 3);
						}
						else
						{
							talveliaCanvas.sel_ctrl_init (0, 0, 4);
						}
						
						// Restores the three scr_hensu values held in keep_msg_game before the
						// jump.
						talveliaCanvas.scr_hensu [246] = this.keep_msg_game [0];
						talveliaCanvas.scr_hensu [247] = this.keep_msg_game [1];
						talveliaCanvas.scr_hensu [7] = this.keep_msg_game [2];
						talveliaCanvas.kakin_jump_flg = 0;
						talveliaCanvas.title_jump = 0;
					}
				}
			}
			if (flg == 0 && (int)talveliaCanvas.genCnt == 0 && (talveliaCanvas.joyTrg & 2097152) != 0 || (talveliaCanvas.joyTrg & 8388608) != 0) {
				this.snd_req_sub (17, 1);
				// Back leaves the key-selected group first. From the title in key mode, group 1 is
				// kept and back goes on to the checks below.
				if (talveliaCanvas.selGrp != 0 && (talveliaCanvas.title_jump == 0 || !this.isXperiaPlay)) {
					talveliaCanvas.selGrp = 0;
					talveliaCanvas.sftKeyChg2 = 9;
				} else if ((int)talveliaCanvas.taiken_save_flg != 0) {
					// In trial mode, back goes to the end prompt. taiken_save_flg 2 returns to
					// phase 994 and 1 returns to 996.
					talveliaCanvas.gamPha = 996;
					if ((int)talveliaCanvas.taiken_save_flg == 2) {
						talveliaCanvas.gamPha = 994;
					}
					talveliaCanvas.taiken_save_flg = 0;
					talveliaCanvas.title_jump = 0;
				} else if ((int)talveliaCanvas.clr_save_flg == 0) {
					talveliaCanvas.selNum = (byte)talveliaCanvas.bk_selNum;
					talveliaCanvas.selVec = (byte)talveliaCanvas.bk_selVec;
					talveliaCanvas.selMax = (byte)talveliaCanvas.bk_selMax;
					talveliaCanvas.selXlen = (byte)talveliaCanvas.bk_selXlen;
					talveliaCanvas.selLoopMode = (byte)talveliaCanvas.bk_selLoopMode;
					talveliaCanvas.gamPha = talveliaCanvas.bk_gamPha;
					this.bgm_req ((int)talveliaCanvas.bk_bgm);
					talveliaCanvas.sftKeyChg = 3;
					talveliaCanvas.sftKeyChg2 = 0;
					// Back returns to the system menu when kakin_jump_flg is 0, to the shop list
					// for flags 1, 2 and 4, and to system item 1 for flag 3.
					if ((int)talveliaCanvas.kakin_jump_flg == 0) {
						talveliaCanvas.sel_ctrl_sub_init (2, talveliaCanvas.selMnu, 8, 4, 1);
						talveliaCanvas.sftKeyChg2 = 44;
					} else if ((int)talveliaCanvas.kakin_jump_flg != 3) {
						talveliaCanvas.sftKeyChg = 4;
						talveliaCanvas.sftKeyChg2 = 0;
						if (Java.IApplication.PriritecTeikoku ())
						{
							talveliaCanvas.sel_ctrl_init (0, 0, 3);
						}
						else
						{
							talveliaCanvas.sel_ctrl_init (0, 0, 4);
						}
					} else {
						talveliaCanvas.sftKeyChg = 0;
						talveliaCanvas.selSys = 1;
						talveliaCanvas.selGrp = 0;
					}
					if ((int)talveliaCanvas.title_jump != 0) {
						talveliaCanvas.sftKeyChg2 = 20;
						talveliaCanvas.sync_time = 55;
						// -49 is ~48, so bits 16 and 32 of mnuFlg are cleared when the save screen
						// was opened from the title.
						talveliaCanvas.mnuFlg &= -49;
						talveliaCanvas.map_rewrite_flg = 1;
						talveliaCanvas.scr_hensu [7] = 0;
					}
					if ((int)talveliaCanvas.btl_jump != 0) {
						talveliaCanvas.mnuFlg &= -33;
						talveliaCanvas.sftKeyChg = 2;
						talveliaCanvas.sftKeyChg2 = 6;
						talveliaCanvas.scr_hensu [7] = 0;
						talveliaCanvas.joyTrg &= -2097153;
						this.btl_cur_init ();
						talveliaCanvas.sync_time = 78;
					}
					talveliaCanvas.btl_jump = 0;
					talveliaCanvas.title_jump = 0;
					talveliaCanvas.kakin_jump_flg = 0;
				} else {
					talveliaCanvas.genCnt = 1;
					talveliaCanvas.genFlg = 1;
					talveliaCanvas.sftKeyChg = 3;
					talveliaCanvas.sftKeyChg2 = 0;
				}
			}
			break;
		case 11:
			// Phase 11 frees menu, battle and map character images before the map load, then gives
			// memory back with GC and sleep.
			this.ctl_img_free ();
			this.btl_chr_img_init ();
			this.map_chr_img_free ();
			GC.Collect ();
			talveliaCanvas.sleep (-1);
			if (talveliaCanvas.btl_jump == 1) {
				talveliaCanvas.btl_jump = 0;
			}
			if (talveliaCanvas.continue_flg != 0) {
				talveliaCanvas.worpWalk = 0;
				// After continue or load, walking is reset and efe_wait_pha 2 is set for the map's
				// arrival effect.
				this.efe_wait_pha = 2;
			}
			// The map is loaded through the resource steps of table 2, then phase 12 sets it up.
			talveliaCanvas.get_res_mode = 2;
			talveliaCanvas.get_res_mode_idx = 0;
			this.draw_gage_len = 0;
			talveliaCanvas.gamPha = 12;
			talveliaCanvas.sftKeyChg = 0;
			break;
		case 12:
			// mapNum packs field and place as field*4 + place, for example 3,1 -> 13. Place must
			// be below 4.
			talveliaCanvas.mapNum = (byte)(((int)talveliaCanvas.scr_hensu [260] << 2) + (int)talveliaCanvas.scr_hensu [261]);
			this.gchr_init ();
			this.scr_init (0);
			// scr_hensu[0] is set to 3 on every map setup, after scr_init(0).
			talveliaCanvas.scr_hensu [0] = 3;
			this.effect_work_init ();
			this.map_bgm_req_set ();
			talveliaCanvas.air_ship_ofy = 0;
			talveliaCanvas.air_ship_addy = 0;
			if ((int)talveliaCanvas.scr_flg [62] != 0 && (int)talveliaCanvas.scr_hensu [260] == 0) {
				// Arriving on field 0 with scr_flg[62] set lowers the airship offset to 32, moves
				// the request into scr_flg[37] and clears [58]. With [53] equal to 3 it also plays
				// effect 11 at the screen centre.
				talveliaCanvas.air_ship_ofy = 32;
				talveliaCanvas.scr_flg [62] = 0;
				talveliaCanvas.scr_flg [37] = 1;
				talveliaCanvas.scr_flg [58] = 0;
				if ((int)talveliaCanvas.scr_flg [53] == 3) {
					this.efe_set (11, 4, (int)talveliaCanvas.SCREEN_WIDTH / 2, (int)talveliaCanvas.SCREEN_HEIGHT / 2, 0);
					talveliaCanvas.scr_flg [53] = 0;
				}
			}
			if ((int)talveliaCanvas.continue_flg != 0 && (int)talveliaCanvas.scr_flg [37] == 1) {
				talveliaCanvas.air_ship_ofy = 32;
			}
			// A new map entry clears variables 100..119 and the encounter state. Continuing keeps
			// them and may roll a 1..4 value into scr_hensu[580] when it and [593] are zero.
			if ((int)talveliaCanvas.continue_flg == 0) {
				for (idx = 0; idx < 20; idx++) {
					talveliaCanvas.scr_hensu [100 + idx] = 0;
				}
				this.encounter_init ();
			} else if ((int)talveliaCanvas.scr_hensu [580] == 0 && (int)talveliaCanvas.scr_hensu [593] == 0 && talveliaCanvas.scr_flg [870] >= 0 && (int)talveliaCanvas.scr_flg [870] + 1 < 5) {
				// srnd() % 4 + 1 gives 1..4. The roll happens only when scr_flg[870] is in 0..3.
				talveliaCanvas.scr_hensu [580] = (short)(talveliaCanvas.srnd () % 4 + 1);
			}
			talveliaCanvas.scr_hensu [230] = (short)0;
			GC.Collect ();
			talveliaCanvas.sleep (-1);
			// Menu state is cleared on map entry so no menu from before the load stays open.
			talveliaCanvas.mnuFlg = 0;
			talveliaCanvas.selMnu = 0;
			talveliaCanvas.map_rewrite_flg = 1;
			talveliaCanvas.gamPha = 13;
			// joy_wait 8 is set on each map entry.
			talveliaCanvas.joy_wait = 8;
			talveliaCanvas.map_effect_mode = 0;
			if ((int)talveliaCanvas.scr_hensu [260] != 0) {
				this.map_ptn_tbl_get ((int)talveliaCanvas.scr_hensu [260], (int)talveliaCanvas.scr_hensu [261]);
				this.map_ex_ptn_tbl_get ((int)talveliaCanvas.scr_hensu [260], (int)talveliaCanvas.scr_hensu [261]);
				talveliaCanvas.scr_loop_flg = 0;
				if ((int)talveliaCanvas.scr_hensu [260] == 0) {
					talveliaCanvas.scr_loop_flg = 1;
				}
				// The scroll layer is sized from map_put_size_x and map_put_size_y, which step 8
				// of the load set per field.
				talveliaCanvas.v2_scr_data_set (0, 0, 0, 0, (int)talveliaCanvas.map_put_size_x, (int)talveliaCanvas.map_put_size_y);
				talveliaCanvas.v2_scr_push (0);
				talveliaCanvas.v2_scr_stop_set (0, (int)talveliaCanvas.scr_min_x, (int)talveliaCanvas.scr_min_y, (int)talveliaCanvas.scr_max_x, (int)talveliaCanvas.scr_max_y);
				this.map_stop_get ((int)talveliaCanvas.scr_hensu [260], (int)talveliaCanvas.scr_hensu [261]);
				this.map_worp_get ((int)talveliaCanvas.scr_hensu [260], (int)talveliaCanvas.scr_hensu [261]);
			}
			// scr_flg[60] is a one-shot request. It becomes scr_flg[59] for this map and is then
			// cleared.
			if ((int)talveliaCanvas.scr_flg [60] == 0) {
				talveliaCanvas.scr_flg [59] = 0;
			} else {
				talveliaCanvas.scr_flg [59] = 1;
				talveliaCanvas.scr_flg [60] = 0;
			}
			// A forced battle background (scr_btl_field) is dropped on every map entry, so it
			// cannot carry into a later battle.
			talveliaCanvas.scr_btl_field = -1;
			talveliaCanvas.setColor (0);
			talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
			this.map_name_chk ((int)talveliaCanvas.scr_hensu [229]);
			// Effect 11 at the screen centre plays when scr_flg[53] is 2 or more, and the flag is
			// then cleared.
			if ((int)talveliaCanvas.scr_flg [53] >= 2) {
				this.efe_set (11, 4, (int)talveliaCanvas.SCREEN_WIDTH / 2, (int)talveliaCanvas.SCREEN_HEIGHT / 2, 0);
				talveliaCanvas.scr_flg [53] = 0;
			}
			// 9999 in map_escape_tbl marks maps that keep scr_hensu[237]. Every other map resets
			// it.
			if ((int)this.map_escape_tbl [(int)talveliaCanvas.scr_hensu [229]] [0] != 9999) {
				talveliaCanvas.scr_hensu [237] = 0;
			}
			break;
		case 32:
			// Phase 32 resets the retry data first, then runs the same battle entry as phase 49.
			this.btl_retry_data_init ();
			goto case 49;
		case 49:
			talveliaCanvas.scr_flg [35] = -1;
			// scr_hensu[230] 2 marks a battle started here. Phase 37 clears it back to 0
			// afterwards.
			if ((int)talveliaCanvas.scr_hensu [230] == 0) {
				// Only a 0 is changed, so a value already set by the map script is kept through
				// the battle.
				talveliaCanvas.scr_hensu [230] = 2;
			}
			talveliaCanvas.scr_flg [59] = 0;
			this.btl_pause_flg = 0;
			this.ctl_img_free ();
			this.map_chr_img_free ();
			// Image slot 6 is freed before the battle loads its own images.
			this.image_delete (6);
			GC.Collect ();
			talveliaCanvas.sleep (-1);
			talveliaCanvas.gamPha = 33;
			talveliaCanvas.sftKeyChg = 0;
			talveliaCanvas.ply_stat_draw_flg = 1;
			goto case 33;
		case 33:
			this.run_cnt = 10;
			talveliaCanvas.sftKeyChg2 = 6;
			// 30 is the background used on field 0 and whenever no table entry applies.
			idx = 30;
			// scr_btl_field >= 0 is a one-shot forced background. Otherwise the field default
			// applies, unless the player tile is inside a btl_btbg2_tbl rectangle (field, x0, y0,
			// x1, y1, bg), with the upper edges excluded.
			if (talveliaCanvas.scr_btl_field < 0) {
				if ((int)talveliaCanvas.scr_hensu [260] != 0) {
					// btl_btbg_tbl is indexed by field - 1, like the mini-map tables, and is read
					// only for field 1 and up.
					idx = this.btl_btbg_tbl [talveliaCanvas.scr_hensu [260] - 1];
					// Tiles are 20 pixels, so pixel 130 -> tile 6.
					mapX = talveliaCanvas.gchr_x [0] / 20;
					mapY = talveliaCanvas.gchr_y [0] / 20;
					for (int bgIdx = 0; bgIdx < this.btl_btbg2_tbl.Length; bgIdx++) {
						// Example: a row (3, 5, 2, 10, 8, bg) matches the player at tile (6, 4) on
						// field 3, since 5 <= 6 < 10 and 2 <= 4 < 8. The first matching row wins.
						if (talveliaCanvas.scr_hensu [260] == this.btl_btbg2_tbl [bgIdx] [0] && mapX >= this.btl_btbg2_tbl [bgIdx] [1] && mapX < this.btl_btbg2_tbl [bgIdx] [3] && mapY >= this.btl_btbg2_tbl [bgIdx] [2] && mapY < this.btl_btbg2_tbl [bgIdx] [4]) {
							idx = this.btl_btbg2_tbl [bgIdx] [5];
							break;
						}
					}
				}
			} else {
				idx = talveliaCanvas.scr_btl_field;
				talveliaCanvas.scr_btl_field = -1;
			}
			this.btl_chr_img_init ();
			talveliaCanvas.btl_back_img_no = (short)idx;
			work = this.btl_bgm_bos_tbl.Length;
			// After this loop idx equals work when the group in scr_hensu[484] is not in
			// btl_bgm_bos_tbl.
			for (idx = 0; idx < work; idx++) {
				if (this.btl_bgm_bos_tbl [idx] == talveliaCanvas.scr_hensu [484]) {
					break;
				}
			}
			// Groups listed in btl_bgm_bos_tbl use music 2. A few fixed groups use 8. All others
			// use 1.
			if (idx < work) {
				talveliaCanvas.keep_bgm_no = 2;
			} else if (talveliaCanvas.scr_hensu [484] == 999 || talveliaCanvas.scr_hensu [484] == 107 || talveliaCanvas.scr_hensu [484] == 999) {
				talveliaCanvas.keep_bgm_no = 8;
			} else {
				talveliaCanvas.keep_bgm_no = 1;
			}
			talveliaCanvas.mnuFlg = 0;
			talveliaCanvas.selMnu = 0;
			talveliaCanvas.selBtl = 0;
			talveliaCanvas.map_rewrite_flg = 1;
			talveliaCanvas.gamPha = 34;
			talveliaCanvas.btl_pha = 0;
			talveliaCanvas.joy_wait = 6;
			talveliaCanvas.btl_mst_max = 0;
			talveliaCanvas.efe_draw_flg = 0;
			talveliaCanvas.worpWalk = 0;
			// player_max is refreshed here. It bounds the party loops below and the average-level
			// division.
			talveliaCanvas.player_max = (byte)this.player_num_get ();
			this.btl_init ();
			talveliaCanvas.btl_esc_flg = false;
			// btl_esc_flg is set when scr_hensu[246] is 0 or scr_hensu[247] is neither 0 nor 2.
			if (talveliaCanvas.scr_hensu [246] == 0 || talveliaCanvas.scr_hensu [247] != 0 && talveliaCanvas.scr_hensu [247] != 2) {
				talveliaCanvas.btl_esc_flg = true;
			}
			this.nor_3d_init (0);
			if (Java.IApplication.DebugMode ()) {
				Java.Log.debug ("グループ=" + talveliaCanvas.scr_hensu [484]);
			}
			this.monster_set (talveliaCanvas.scr_hensu [484], 0);
			work = 0;
			cnt = 0;
			// cnt counts every used entry in mon_grp_tbl. It is used later to centre a lone group.
			for (sub = 0; sub < this.mon_grp_tbl.Length; sub++) {
				if (this.mon_grp_tbl [sub] != -1) {
					cnt++;
				}
			}
			sub = 0;
			talveliaCanvas.btl_short_cut_num = 0;
			for (idx = 0; idx < 6; idx++) {
				if (this.mon_grp_tbl [idx] >= 0) {
					// The six group entries map to areas 6 + {0,1,3,4}. Only the first four
					// indexes must be used, since the table has 4 entries.
					int[] areaOfsTbl = new int[] {0, 1, 3, 4};
					// work counts the groups found so far, so monster_dat_tbl rows stay packed (0,
					// 1, 2, ...) even when mon_grp_tbl has -1 gaps.
					monIdx = work;
					tmp = 6 + areaOfsTbl [idx];
					// The first sighting of a group sets its bit in both bit fields (646 and 676)
					// and raises scr_hensu[691].
					if (talveliaCanvas.sint_bit_get (talveliaCanvas.scr_hensu, 646, 15, this.mon_grp_tbl [idx] + 1) == 0) {
						talveliaCanvas.sint_bit_set (ref talveliaCanvas.scr_hensu, 646, 15, this.mon_grp_tbl [idx] + 1, 1);
						talveliaCanvas.sint_bit_set (ref talveliaCanvas.scr_hensu, 676, 15, this.mon_grp_tbl [idx] + 1, 1);
						talveliaCanvas.scr_hensu [691] = 1;
					}
					this.mon_set_area_tbl [idx] = (short)tmp;
					this.area_emy_idx_set (tmp, work + 4, this.monster_dat_tbl [monIdx] [1]);
					if (!escSkip && talveliaCanvas.btl_esc_flg && talveliaCanvas.scr_hensu [20] >= 155) {
						int bossMark = 0;
						if ((this.monster_dat_tbl [monIdx] [19] & 256) != 0 || this.wep_soubi_mon_chk (this.mon_grp_tbl [idx]) != 0) {
							bossMark = -1;
						}
						talveliaCanvas.btl_ply_max = (short)this.player_num_get ();
						talveliaCanvas.btl_ply_max = 0;
					}
					// sub ends up as the highest enemy level of all groups, which the skip formula
					// uses.
					if (sub < this.btl_emy_lv [work]) {
						sub = this.btl_emy_lv [work];
					}
					work++;
				}
			}
			// The skip count starts at party size minus enemy count, then adds the party's average
			// level minus the top enemy level scaled by difficulty. 10 or more skips the battle.
			talveliaCanvas.btl_short_cut_num += (byte)(talveliaCanvas.player_max - work);
			work = 0;
			for (idx = 0; idx < 4; idx++) {
				if (idx == talveliaCanvas.player_max) {
					break;
				}
				// scr_hensu[262 + slot] is the character id in party slot n, and scr_hensu[282 +
				// id] is the level summed here.
				work += talveliaCanvas.scr_hensu [282 + talveliaCanvas.scr_hensu [262 + idx]];
			}
			// battle_flg is cleared while reading equipment, presumably so the check reads field
			// values.
			talveliaCanvas.battle_flg = false;
			int shortCutAce = this.all_ace_soubi_chk (359);
			talveliaCanvas.battle_flg = true;
			// A battle can be skipped only when escape is allowed and someone wears equipment 359.
			// Otherwise the count is forced to 0.
			if (talveliaCanvas.btl_esc_flg && shortCutAce != 0) {
				int[] lvRateTbl = new int[] {75, 100, 125, 150};
				// For example, average level 50, enemy level 30 and rate 100 (difficulty 1) gives
				// 50 - 30 = 20.
				talveliaCanvas.btl_short_cut_num += (byte)(work / talveliaCanvas.player_max - sub * lvRateTbl [(int)talveliaCanvas.scr_hensu [612]] / 100);
			} else {
				talveliaCanvas.btl_short_cut_num = 0;
			}
			// The background, battle fonts and music are loaded only for a battle that is shown.
			if (talveliaCanvas.btl_short_cut_num < 10) {
				this.btl_bg_set (talveliaCanvas.btl_back_img_no, 0);
				this.char_font_set (16);
				this.bgm_req (talveliaCanvas.keep_bgm_no);
			}
			// battle_flg stays false while player stats are built, and is set again once all
			// players are made.
			talveliaCanvas.battle_flg = false;
			for (idx = 0; idx < 4; idx++) {
				if (idx == talveliaCanvas.player_max) {
					break;
				}
				// tmp is the character id in party slot idx. The stat arrays are indexed by id,
				// not by slot.
				tmp = talveliaCanvas.scr_hensu [262 + idx];
				// Attack is the sum of four stat pieces. The 359 equipment adds defence to attack
				// and sets defence to 1.
				int statAtkBase = talveliaCanvas.scr_hensu [303 + tmp] + talveliaCanvas.scr_hensu [343 + tmp] + talveliaCanvas.scr_hensu [425 + tmp] + talveliaCanvas.scr_hensu [449 + tmp];
				int statAtk = statAtkBase;
				int statInt = talveliaCanvas.scr_hensu [315 + tmp] + talveliaCanvas.scr_hensu [355 + tmp] + talveliaCanvas.scr_hensu [437 + tmp];
				int statDef;
				int statDefBase;
				if (this.ace_soubi_chk (idx, 359) != 0) {
					statAtk += talveliaCanvas.scr_hensu [311 + tmp] + talveliaCanvas.scr_hensu [347 + tmp] + talveliaCanvas.scr_hensu [429 + tmp] + talveliaCanvas.scr_hensu [453 + tmp];
					statDef = statDefBase = 1;
				} else {
					statDef = statDefBase = talveliaCanvas.scr_hensu [311 + tmp] + talveliaCanvas.scr_hensu [347 + tmp] + talveliaCanvas.scr_hensu [429 + tmp] + talveliaCanvas.scr_hensu [453 + tmp];
				}
				int statAgl = talveliaCanvas.scr_hensu [319 + tmp] + talveliaCanvas.scr_hensu [351 + tmp] + talveliaCanvas.scr_hensu [433 + tmp];
				// Attack and defence are capped at 9999 before the weapon and armour bonuses, so
				// the bonuses can push past the cap.
				if (statAtk > 9999) {
					statAtk = 9999;
				}
				if (statDef > 9999) {
					statDef = 9999;
				}
				if (talveliaCanvas.scr_hensu [323 + tmp] >= 50) {
					// Weapon ids of 50 and up get an extra attack change from wep_atk_chg_chk.
					statAtk += this.wep_atk_chg_chk (tmp, talveliaCanvas.scr_hensu [323 + tmp]);
				}
				// Armour ids of 110 and up read amr_def_tbl at id - 110. For example, armour 112
				// uses entry 2. With equipment 359 the value goes to attack instead of defence.
				if (talveliaCanvas.scr_hensu [327 + tmp] >= 110) {
					if (this.ace_soubi_chk (idx, 359) != 0) {
						statAtk += this.amr_def_tbl [talveliaCanvas.scr_hensu [327 + tmp] - 110];
					} else {
						statDef += this.amr_def_tbl [talveliaCanvas.scr_hensu [327 + tmp] - 110];
					}
				}
				int maxSp = talveliaCanvas.scr_hensu [291 + tmp] + talveliaCanvas.scr_hensu [335 + tmp] + talveliaCanvas.scr_hensu [274 + tmp];
				int curSp = talveliaCanvas.scr_hensu [287 + tmp];
				int maxHp = talveliaCanvas.scr_hensu [299 + tmp] + talveliaCanvas.scr_hensu [339 + tmp] + talveliaCanvas.scr_hensu [278 + tmp];
				int curHp = talveliaCanvas.scr_hensu [295 + tmp];
				// The 359 and 159 equipment swap the HP and SP pools for battle. An SP of zero
				// becomes 1 so the character does not start at zero. Phase 37 swaps the values
				// back.
				if (this.ace_soubi_chk (idx, 359) != 0 || this.ace_soubi_chk (idx, 159) != 0) {
					maxHp = talveliaCanvas.scr_hensu [291 + tmp] + talveliaCanvas.scr_hensu [335 + tmp] + talveliaCanvas.scr_hensu [274 + tmp];
					curHp = talveliaCanvas.scr_hensu [287 + tmp];
					maxSp = talveliaCanvas.scr_hensu [299 + tmp] + talveliaCanvas.scr_hensu [339 + tmp] + talveliaCanvas.scr_hensu [278 + tmp];
					curSp = talveliaCanvas.scr_hensu [295 + tmp];
					if (curSp <= 0) {
						curSp = 1;
					}
				}
				// The 180 equipment uses base attack as HP and current HP as base attack, and
				// keeps the bonus part of attack.
				if (this.ace_soubi_chk (idx, 180) != 0) {
					int atkDiff = statAtk - statAtkBase;
					maxHp = statAtkBase;
					curHp = statAtkBase;
					statAtkBase = talveliaCanvas.scr_hensu [295 + tmp];
					statAtk = statAtkBase + atkDiff;
				}
				// Equipment 186 adds all defence to attack and leaves defence at 1. This runs
				// after the caps and bonuses.
				if (this.ace_soubi_chk (idx, 186) != 0) {
					statAtk += statDef;
					statDef = 1;
				}
				// Kind 0 makes a player character. The stat values go in as computed above, with
				// the pattern from btl_ptn_start and scr_hensu[441 + id].
				this.btl_chr_make (0, maxSp, curSp, maxHp, curHp, statAtk, statAtkBase, statDef, statDefBase, statInt, statInt, statAgl, -(1 + tmp), this.btl_ptn_start [tmp], talveliaCanvas.scr_hensu [441 + tmp], 1, idx);
				this.jskill_chk (idx);
				int orbCnt = this.ace_soubi_chk (idx, 177);
				// The orb counts add to the values already in rerays_orb_cnt. Equipment 181 adds
				// to both counters.
				this.rerays_orb_cnt [idx] += (byte)orbCnt;
				orbCnt = this.ace_soubi_chk (idx, 181);
				this.rerays_orb_cnt [idx] += (byte)orbCnt;
				this.rerays_orb2_cnt [idx] += (byte)orbCnt;
				if (this.chr_wep_chk (idx, 359) != 0) {
					// kyoutuu_stat_set is called with stat kinds 0, 2 and 1 at 33 for a 359
					// weapon, and kinds 0..3 at 40 for weapon 102 or accessory 155.
					this.kyoutuu_stat_set (idx, 0, 33, 200, 0, 0);
				}
				if (this.chr_wep_chk (idx, 359) != 0) {
					this.kyoutuu_stat_set (idx, 2, 33, 200, 0, 0);
				}
				if (this.chr_wep_chk (idx, 359) != 0) {
					this.kyoutuu_stat_set (idx, 1, 33, 200, 0, 0);
				}
				if (this.chr_wep_chk (idx, 62) != 0) {
					this.kyoutuu_stat_set (idx, 9, 0, 200, 0, 0);
				}
				if (this.chr_wep_chk (idx, 102) != 0) {
					this.kyoutuu_stat_set (idx, 1, 40, 200, 0, 0);
					this.kyoutuu_stat_set (idx, 2, 40, 200, 0, 0);
					this.kyoutuu_stat_set (idx, 3, 40, 200, 0, 0);
					this.kyoutuu_stat_set (idx, 0, 40, 200, 0, 0);
				}
				if (this.ace_soubi_chk (idx, 155) != 0) {
					this.kyoutuu_stat_set (idx, 1, 40, 200, 0, 0);
					this.kyoutuu_stat_set (idx, 2, 40, 200, 0, 0);
					this.kyoutuu_stat_set (idx, 3, 40, 200, 0, 0);
					this.kyoutuu_stat_set (idx, 0, 40, 200, 0, 0);
					this.kyoutuu_stat_set (idx, 10, 0, 200, 0, 0);
				}
			}
			talveliaCanvas.battle_flg = true;
			work = talveliaCanvas.scr_hensu [484];
			tmp = 0;
			talveliaCanvas.takara_num = 0;
			// Enemy names are fetched only for a battle that is shown.
			if (talveliaCanvas.btl_short_cut_num < 10) {
				this.btl_mon_name_get (work, 0);
			}
			// Area data is cleared before enemies are placed, followed by GC and sleep.
			this.area_data_del (-1);
			GC.Collect ();
			talveliaCanvas.sleep (-1);
			for (idx = 0; idx < 6; idx++) {
				if (this.mon_grp_tbl [idx] >= 0 && this.mon_set_area_tbl [idx] >= 0) {
					// btl_chr_max grows with each btl_chr_make, so this index is the next free
					// enemy slot.
					monIdx = talveliaCanvas.btl_chr_max - talveliaCanvas.btl_ply_max;
					monHp = this.monster_dat_tbl [monIdx] [5];
					monSp = this.monster_dat_tbl [monIdx] [6];
					tmp = this.mon_set_area_tbl [idx];
					// A battle with one group uses centre area 12, or 13 for monster type 5.
					if (cnt <= 1) {
						// Example: one group of type 5 goes to area 13, and one group of any other
						// type to area 12.
						tmp = 12;
						if (this.monster_dat_tbl [monIdx] [1] == 5) {
							tmp = 13;
						}
					}
					// Groups below 30 have HP and SP stored in hundreds. Flag 1 multiplies by 10
					// again.
					if (this.mon_grp_tbl [idx] < 30) {
						// Example: a stored 12 becomes 1200, and 12000 if flag 1 is also set.
						monHp *= 100;
						monSp *= 100;
					}
					if ((this.monster_dat_tbl [monIdx] [19] & 1) != 0) {
						monHp *= 10;
						monSp *= 10;
					}
					rateDef = 100;
					rateHp = 100;
					rateAgl = 100;
					rateStr = 100;
					// sub starts as the monster type from entry 1 and is passed to btl_chr_make.
					// The strong variant overrides it with 5.
					sub = this.monster_dat_tbl [monIdx] [1];
					// With escape allowed, flag 4194304 makes a strong small boss (200% strength,
					// 300% HP). The other flag in the mask makes a fast, weak enemy.
					if (talveliaCanvas.btl_esc_flg && (this.btl_chr_flg2 [monIdx + talveliaCanvas.btl_ply_max] & 20971520) != 0) {
						if ((this.btl_chr_flg2 [monIdx + talveliaCanvas.btl_ply_max] & 4194304) != 0) {
							rateStr = 200;
							rateAgl = 75;
							if (talveliaCanvas.btl_ply_max == 4) {
								rateAgl = 75;
							}
							rateHp = 300;
							rateDef = 180;
							sub = 5;
							talveliaCanvas.zako_boss_flg = true;
						} else {
							rateDef = 75;
							rateAgl = 200;
						}
					}
					int[] strRateTbl = new int[] {75, 100, 150, 200};
					int[] defRateTbl = new int[] {75, 100, 135, 150};
					int[] aglRateTbl = new int[] {75, 100, 120, 150};
					// Difficulty scr_hensu[612] must be 0..3. For example, strength rate 200 on
					// difficulty 2 gives 200 * 150 / 100 = 300%.
					rateStr = rateStr * strRateTbl [(int)talveliaCanvas.scr_hensu [612]] / 100;
					rateAgl = rateAgl * aglRateTbl [(int)talveliaCanvas.scr_hensu [612]] / 100;
					// HP uses the strength table. Example: base HP rate 300 on difficulty 3 gives
					// 300 * 200 / 100 = 600.
					rateHp = rateHp * strRateTbl [(int)talveliaCanvas.scr_hensu [612]] / 100;
					rateDef = rateDef * defRateTbl [(int)talveliaCanvas.scr_hensu [612]] / 100;
					rateDef = rateDef * 100 / 100;
					// Arena battles (scr_flg[94]) ignore difficulty and use fixed rates with
					// double HP.
					if (talveliaCanvas.scr_flg [94] != 0) {
						rateDef = 100;
						rateHp = 100;
						rateAgl = 100;
						rateStr = 100;
						rateHp += 100;
					} else if (this.monster_dat_tbl [monIdx] [8] == -1) {
						rateDef = 100;
					}
					// When crack_flg is set, group 61 with scr_hensu[20] equal to 55 gets fixed,
					// very large rates.
					if (talveliaCanvas.crack_flg != 0 && talveliaCanvas.scr_hensu [484] == 61 && talveliaCanvas.scr_hensu [20] == 55) {
						rateStr = 1000000;
						rateAgl = 1000000;
						rateHp = 2000000;
						rateDef = 10000;
					}
					this.btl_chr_make (1, monHp * rateHp / 100, monHp * rateHp / 100, monSp * rateStr / 100, monSp * rateStr / 100, this.monster_dat_tbl [monIdx] [7] * rateStr / 100, this.monster_dat_tbl [monIdx] [7] * rateStr / 100, this.monster_dat_tbl [monIdx] [8] * rateDef / 100, 0, this.monster_dat_tbl [monIdx] [9] * rateStr / 100, this.monster_dat_tbl [monIdx] [10] * rateStr / 100, this.monster_dat_tbl [monIdx] [11] * rateAgl / 100, this.monster_dat_tbl [monIdx] [0], 0, 0, sub, tmp);
					// The enemy just made is at btl_chr_max - 1, and that index is recorded in
					// area tmp.
					this.area_emy_idx_set (tmp, talveliaCanvas.btl_chr_max - 1, this.monster_dat_tbl [monIdx] [1]);
					this.btl_emy_no [monIdx] = this.mon_grp_tbl [idx];
					// Entry 18 is a 1-based skill row, so 0 means no skill table is set.
					sub = this.monster_dat_tbl [monIdx] [18] - 1;
					if (this.monster_dat_tbl [monIdx] [18] != 0) {
						this.monster_skill_tbl_set (monIdx, sub, 5);
					}
					this.emy_wep_no_set (monIdx, this.btl_emy_no [monIdx]);
					// Flag 256 marks a chest enemy. Its width is cut to a third, it gets loot, and
					// it has agility 0, with the real speed kept in takara_spd.
					if ((this.monster_dat_tbl [monIdx] [19] & 256) != 0) {
						// Example: a width of 96 becomes 32. all_ptn entry ptn * 4 + 2 is updated
						// too, so drawing uses the narrower width.
						this.btl_chr_width [talveliaCanvas.btl_chr_max - 1] = (short)(this.btl_chr_width [talveliaCanvas.btl_chr_max - 1] / 3);
						talveliaCanvas.all_ptn [this.btl_chr_ptn [talveliaCanvas.btl_chr_max - 1] * 4 + 2] = this.btl_chr_width [talveliaCanvas.btl_chr_max - 1];
						if (this.btl_emy_no [monIdx] < 999) {
							this.get_kibako_item_set (monIdx);
						}
						talveliaCanvas.takara_spd = this.btl_chr_agl [talveliaCanvas.btl_chr_max - 1];
						this.btl_chr_agl [talveliaCanvas.btl_chr_max - 1] = 0;
						talveliaCanvas.takara_num++;
					}
					this.btl_mst_thk [monIdx] = this.monster_dat_tbl [monIdx] [17];
					sub = 0;
					// btl_mon_tag_thk_tbl rows are pairs (threshold, target). The first threshold
					// above a 0..99 roll picks the target, so each row needs a threshold that some
					// roll can beat.
					while (true) {
						int thkRate = this.btl_mon_tag_thk_tbl [(int)this.btl_mon_thk_tbl [(int)this.btl_mst_thk [monIdx]] [0]] [sub];
						if ((int)(talveliaCanvas.srnd () % 100) < thkRate) {
							break;
						}
						sub += 2;
					}
					this.btl_mst_tag_thk [monIdx] = this.btl_mon_tag_thk_tbl [(int)this.btl_mon_thk_tbl [(int)this.btl_mst_thk [monIdx]] [0]] [sub + 1];
					this.btl_mst_zoku [monIdx] = (byte)this.monster_dat_tbl [monIdx] [12];
					this.jskill_chk (monIdx + talveliaCanvas.btl_ply_max);
					// Flag 268435456 in btl_chr_flg2 is copied as 33554432 into btl_chr_flg for
					// the same character.
					if ((this.btl_chr_flg2 [monIdx + talveliaCanvas.btl_ply_max] & 268435456) != 0) {
						this.btl_chr_flg [monIdx + talveliaCanvas.btl_ply_max] |= 33554432;
					}
					talveliaCanvas.btl_mst_max++;
				}
			}
			// btl_keep_ecnt keeps the enemy count as built, before the battle changes btl_mst_max.
			talveliaCanvas.btl_keep_ecnt = talveliaCanvas.btl_mst_max;
			this.btl_chr_pos_set ();
			this.que_tbl_fset (0, 0, talveliaCanvas.btl_chr_max);
			// The base turn time is the mean agility of the first and last characters in the
			// queue, for example (40 + 60) / 2 = 50 -> counters start at 1000.
			talveliaCanvas.btl_act_stn_time = (short)((this.btl_chr_agl [(int)this.btl_act_que_tbl [0]] + this.btl_chr_agl [(int)this.btl_act_que_tbl [talveliaCanvas.btl_chr_max - 1]]) / 2);
			for (idx = 0; idx < talveliaCanvas.btl_chr_max; idx++) {
				this.btl_act_que_time_cnt [idx] = talveliaCanvas.btl_act_stn_time * 20;
			}
			// A first strike needs a roll below 10 when escape is allowed and the battle is not
			// skipped. Otherwise work is -200, so no roll can hit. Rolls of work or work + 1 mean
			// an ambush.
			if (talveliaCanvas.btl_esc_flg && talveliaCanvas.btl_short_cut_num < 10) {
				work = 10;
			} else {
				work = -200;
			}
			// These two rolls only advance the random sequence before the real roll.
			talveliaCanvas.srnd ();
			talveliaCanvas.srnd ();
			idx = (int)(talveliaCanvas.srnd () % 100);
			if (this.all_amr_soubi_chk (359) != 0 && (int)(talveliaCanvas.srnd () % 100) < 20) {
				idx = work + 1;
			}
			if (this.all_wep_soubi_chk (87) != 0 && (int)(talveliaCanvas.srnd () % 100) < 20 || (this.all_amr_soubi_chk (126) != 0 && (int)(talveliaCanvas.srnd () % 100) < 20 || this.all_ace_soubi_chk (161) != 0 && (int)(talveliaCanvas.srnd () % 100) < 20)) {
				idx = work - 1;
			}
			// A retry reuses the stored roll, so the same battle opens the same way.
			if (talveliaCanvas.btl_retry_flg == 0) {
				this.retry_i = idx;
				// The roll and its bound are stored together, so a retry replays both the outcome
				// and the rule it was judged by.
				this.retry_j = work;
			} else {
				idx = this.retry_i;
				work = this.retry_j;
			}
			if (idx < work) {
				this.btl_que_tbl_set (1);
				this.btl_msg_log_set (string.Empty, "先制攻撃！", 8);
				talveliaCanvas.sensei_flg = true;
			} else if (idx < work + 2) {
				this.btl_que_tbl_set (2);
				this.btl_msg_log_set (string.Empty, "不意をつかれた！", 8);
				talveliaCanvas.fuiuchi_flg = true;
			} else {
				this.btl_que_tbl_set (0);
			}
			work = 5;
			if (talveliaCanvas.scr_flg [94] != 0) {
				int arenaType = this.tougijyou_num_get (talveliaCanvas.scr_hensu [18], talveliaCanvas.scr_hensu [19]);
				if (Java.IApplication.DebugMode ()) {
					Java.Log.debug ("闘技場 tnum=" + arenaType);
				}
				// Arena types 1 and 4 raise every enemy by 20 and lower every party member. Types
				// 2 and 5 give every fighter stat kind 10. Type 7 gives the party kind 13.
				if (arenaType == 1 || arenaType == 4) {
					for (idx = talveliaCanvas.btl_ply_max; idx < talveliaCanvas.btl_chr_max; idx++) {
						this.para_all_up_set (idx, 20, 0);
					}
					for (idx = 0; idx < talveliaCanvas.btl_ply_max; idx++) {
						this.para_all_down_set (idx, 20, 100, 0, 2);
					}
				} else if (arenaType == 2 || arenaType == 5) {
					for (idx = 0; idx < talveliaCanvas.btl_chr_max; idx++) {
						this.kyoutuu_stat_set (idx, 10, 0, 200, 0, 0);
					}
				} else if (arenaType == 7) {
					for (idx = 0; idx < talveliaCanvas.btl_ply_max; idx++) {
						this.kyoutuu_stat_set (idx, 13, 0, 200, 0, 0);
					}
				}
			} else {
				// Outside the arena, the arena variables 18, 19 and 721 are zeroed.
				talveliaCanvas.scr_hensu [721] = 0;
				talveliaCanvas.scr_hensu [19] = 0;
				talveliaCanvas.scr_hensu [18] = 0;
			}
			if (talveliaCanvas.btl_short_cut_num < 10) {
				for (idx = 0; idx < talveliaCanvas.btl_ply_max; idx++) {
					// Each party member starts to the right by 80 pixels per place left of 2, then
					// walks in.
					this.btl_chr_move_x [idx] = (short)((int)talveliaCanvas.SCREEN_WIDTH / 2 + (2 - this.btl_chr_pos [idx]) * 20 * 4);
					this.chr_move_req (idx, 0, 0, idx + 1, 4, 0, 0);
				}
			}
			talveliaCanvas.btl_pha = 0;
			// A skipped battle kills every enemy at once and goes straight to the result phase 5.
			if (talveliaCanvas.btl_short_cut_num >= 10) {
				this.btl_data_ini ();
				for (idx = talveliaCanvas.btl_ply_max; idx < talveliaCanvas.btl_chr_max; idx++) {
					// Each enemy is marked dead and loses bit 32 of btl_chr_flg before the result
					// phase runs.
					this.btl_death_set (idx, 1);
					this.btl_chr_flg [idx] &= -33;
				}
				talveliaCanvas.btldeathTime = 0;
				talveliaCanvas.btl_scr_ofs_x = 0;
				talveliaCanvas.btl_scr_ofs_spd = 0;
				talveliaCanvas.btl_pha = 5;
				this.btl_msg_log_clear ();
				talveliaCanvas.kibako_set_flg = false;
				talveliaCanvas.kibako_open_flg = false;
				talveliaCanvas.takara_num = 0;
				talveliaCanvas.sftKeyChg2 = 0;
			}
			talveliaCanvas.btl_scr_ofs_x2 = 0;
			talveliaCanvas.btl_scr_ofs_x3 = 0;
			talveliaCanvas.result_start_flg = false;
			talveliaCanvas.sync_time = 78;
			// Setup falls into phase 34, so the first battle frame is drawn in the same call.
			goto case 34;
		case 34:
			// While the quit dialog is open the battle logic is frozen and only a still view is
			// drawn, in the else branch below.
			if (!this.bAppEndDlg) {
				this.snd_on_off_chk ();
				// Battle drawing is clipped to the top 450 pixels and cptDrw bit 2 is set.
				talveliaCanvas.set_setClipRect3D (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, 450);
				talveliaCanvas.cptDrw |= 2;
				// The battle logic is paused while bit 4 or 8 of btl_moji_flg is set.
				if ((talveliaCanvas.btl_moji_flg & 12) == 0) {
					// The random sequence advances once on every frame the battle logic runs.
					talveliaCanvas.srnd ();
					this.btl_main ();
				}
				// With btl_jump 1 the battle scene is not drawn, but the cockpit and battle text
				// below still are.
				if (talveliaCanvas.btl_jump != 1) {
					if (talveliaCanvas.gamPha != 47) {
						if (!talveliaCanvas.back_draw || this.btl_pause_flg == 1 || talveliaCanvas.win_ret_ani_flg) {
							// Bit 512 of other_flg gives one all-white frame, once atk_btl_wait is
							// 0, and is then cleared.
							if ((talveliaCanvas.other_flg & 512) != 0 && talveliaCanvas.atk_btl_wait == 0) {
								talveliaCanvas.reset_clip ();
								talveliaCanvas.setColor (16777215);
								talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
								talveliaCanvas.other_flg &= -513;
							} else {
								talveliaCanvas.set_setClipRect3D (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
								// A positive scroll shows the left edge, so one extra 80-pixel
								// column is drawn at -80. A negative scroll draws one at 240.
								if (talveliaCanvas.btl_scr_ofs_x + talveliaCanvas.btl_scr_ofs_x2 + talveliaCanvas.btl_scr_ofs_x3 > 0) {
									this.btl_map_draw (-80);
								}
								for (sub = 0; sub < 4; sub++) {
									// Four 80-wide columns at x 0, 80, 160 and 240 cover the view.
									// The extra columns above handle a scroll off either edge.
									this.btl_map_draw (sub * 80);
								}
								if (talveliaCanvas.btl_scr_ofs_x + talveliaCanvas.btl_scr_ofs_x2 + talveliaCanvas.btl_scr_ofs_x3 < 0) {
									this.btl_map_draw (240);
								}
								if (talveliaCanvas.flash_after_flg > 0) {
									talveliaCanvas.flash_after_flg--;
								}
								talveliaCanvas.i3d_flush ();
								if (this.btl_evt_flg) {
									talveliaCanvas.btl_bill_bg_draw ();
								}
							}
							talveliaCanvas._drawImageNum (36, 0, 0, 1f, false);
							// Image 36 is drawn at x 0 and again at SCREEN_WIDTH - 480, with the
							// last argument true for the right-hand copy.
							talveliaCanvas._drawImageNum (36, (int)talveliaCanvas.SCREEN_WIDTH - 480, 0, 1f, true);
						}
						this.efe_control ();
						if (talveliaCanvas.gamPha != 47 && talveliaCanvas.btl_short_cut_num < 10) {
							this.btl_char_disp ();
						}
						this.dam_bef_stat_draw ();
						// The shown combo count catches up to its target by up to 2 per frame. For
						// example, target 5 from 2 goes 4 then 5.
						if (talveliaCanvas.skl_combo_draw_num_sub > talveliaCanvas.skl_combo_draw_num) {
							talveliaCanvas.skl_combo_draw_num++;
							if (talveliaCanvas.skl_combo_draw_num_sub > talveliaCanvas.skl_combo_draw_num) {
								talveliaCanvas.skl_combo_draw_num++;
							}
						}
						this.btl_cock_draw ();
					}
					// In battle phase 28 the battle text is drawn before the cockpit. In every
					// other phase it is drawn after.
					if (talveliaCanvas.btl_pha == 28) {
						this.btl_moji_disp ();
					}
				}
				this.cock_disp ();
				if (talveliaCanvas.btl_pha != 28) {
					this.btl_moji_disp ();
				}
				if (talveliaCanvas.end_efe_time != 0) {
					// Wipe width grows 30 units per frame: end_efe_time 16 -> 0, 15 -> 30. Even
					// rows draw from the left and odd rows from the right, four lines per step for
					// a 4x scale.
					int wipe = (16 - talveliaCanvas.end_efe_time) * 30;
					talveliaCanvas.reset_clip ();
					talveliaCanvas.setColor (0);
					for (idx = 0; idx < 30; idx++) {
						if (idx % 2 == 0) {
							for (work = 0; work < 8; work++) {
								int lineLen = 30 - work - idx * 8 + wipe;
								if (lineLen > this.SCREEN_WIDTH_OLD) {
									lineLen = this.SCREEN_WIDTH_OLD;
								}
								if (lineLen > 0) {
									talveliaCanvas.drawLine (-4, (0 + work + (idx << 3)) * 4, lineLen * 4, (0 + work + (idx << 3)) * 4);
									talveliaCanvas.drawLine (-4, (0 + work + (idx << 3)) * 4 + 1, lineLen * 4 + 1, (0 + work + (idx << 3)) * 4 + 1);
									talveliaCanvas.drawLine (-4, (0 + work + (idx << 3)) * 4 + 2, lineLen * 4 + 2, (0 + work + (idx << 3)) * 4 + 2);
									talveliaCanvas.drawLine (-4, (0 + work + (idx << 3)) * 4 + 3, lineLen * 4 + 3, (0 + work + (idx << 3)) * 4 + 3);
								}
							}
						} else {
							for (work = 0; work < 8; work++) {
								// Odd rows mirror this from the right edge, so the black edges
								// from both sides meet as wipe grows.
								int lineLen = this.SCREEN_WIDTH_OLD - 30 + work + idx * 8 - wipe;
								if (lineLen < 0) {
									lineLen = 0;
								}
								if (lineLen < this.SCREEN_WIDTH_OLD - 1) {
									talveliaCanvas.drawLine ((this.SCREEN_WIDTH_OLD + 1) * 4, (work + idx * 8) * 4, (this.SCREEN_WIDTH_OLD - 30 + work + idx * 8 - wipe) * 4, (work + idx * 8) * 4);
									talveliaCanvas.drawLine ((this.SCREEN_WIDTH_OLD + 1) * 4, (work + idx * 8) * 4 + 1, (this.SCREEN_WIDTH_OLD - 30 + work + idx * 8 - wipe) * 4 - 1, (work + idx * 8) * 4 + 1);
									talveliaCanvas.drawLine ((this.SCREEN_WIDTH_OLD + 1) * 4, (work + idx * 8) * 4 + 2, (this.SCREEN_WIDTH_OLD - 30 + work + idx * 8 - wipe) * 4 - 2, (work + idx * 8) * 4 + 2);
									talveliaCanvas.drawLine ((this.SCREEN_WIDTH_OLD + 1) * 4, (work + idx * 8) * 4 + 3, (this.SCREEN_WIDTH_OLD - 30 + work + idx * 8 - wipe) * 4 - 3, (work + idx * 8) * 4 + 3);
								}
							}
						}
					}
					// end_efe_time counts down to 0, which stops the wipe.
					talveliaCanvas.end_efe_time--;
				}
				if (talveliaCanvas.gamPha != 47) {
					this.rnd_mov_chk ();
					this.btl_chr_ptn_chg_chk ();
					this.chr_move_set ();
					this.snd_req_chk ();
					this.dam_sound_set ();
					this.camera_move ();
				} else if (talveliaCanvas.gamPha == 47) {
					talveliaCanvas.reset_clip ();
					talveliaCanvas.setColor (0);
					talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
				}
				// game_end_chk runs on every battle frame, after drawing and movement.
				this.game_end_chk ();
				this.btl_pause_flg = 0;
				// Debug only: the key saves the phase and opens the debug window.
				if (Java.IApplication.DebugMode () && (talveliaCanvas.joyTrg & 2048) != 0) {
					this.gamPhaMem = 34;
					talveliaCanvas.gamPha = (int)talveliaCanvas.STATUS_KCHECK_NOCHECK;
					this.deb_window_init ();
				}
			} else {
				// The frozen view under the quit dialog shows the background, characters and
				// either the result cockpit (2048) or the party status.
				for (sub = 0; sub < 4; sub++) {
					this.btl_map_draw (sub * 80);
				}
				if (this.btl_evt_flg) {
					talveliaCanvas.btl_bill_bg_draw ();
				}
				talveliaCanvas._drawImageNum (36, 0, 0, 1f, false);
				talveliaCanvas._drawImageNum (36, (int)talveliaCanvas.SCREEN_WIDTH - 480, 0, 1f, true);
				this.btl_char_disp ();
				if (talveliaCanvas.btl_result_flg) {
					this.cock_wrt (2048);
				} else {
					this.party_stat_draw (3, -1, -1);
				}
			}
			// Damage numbers are drawn last, over everything else in the battle view.
			if (talveliaCanvas.btl_jump != 1 && talveliaCanvas.gamPha != 47) {
				this.dam_draw ();
			}
			break;
		case 13:
			if (!this.bAppEndDlg) {
				// megami_chk and the sound check run on every map frame before the script.
				this.megami_chk ();
				this.snd_on_off_chk ();
				// In debug mode a pending debBtlNum starts battle group debBtlNum through effect 5
				// and map_effect_mode 1. It is then cleared so it runs once.
				if (Java.IApplication.DebugMode () && this.debBtlNum >= 0)
				{
					this.efe_set (5, 6, 0, 0, 0);
					talveliaCanvas.scr_hensu [484] = (short)this.debBtlNum;
					talveliaCanvas.map_effect_mode = 1;
					this.debBtlNum = -1;
				}
				// 55 is the free-walking pace. The checks below raise it for menus, locks or
				// messages.
				talveliaCanvas.sync_time = 55;
				// While this cptDrw bit is set, only the control layer and the message history are
				// drawn. The map script does not run.
				if ((talveliaCanvas.cptDrw & 2097152) != 0)
				{
					this.v2_ctrl_draw ();
					this.rireki_draw ();
				}
				else
				{
					// run_scr advances the map script. paint_scr then draws the result.
					this.run_scr ();
					if (!talveliaCanvas.mov_next_chk && !talveliaCanvas.mov_next_flg)
					{
						// Frame pacing: menus 90, script lock or message wait 72, free walking 55.
						if ((int)talveliaCanvas.mnuFlg != 0 || (talveliaCanvas.cptDrw & 5128) != 0)
						{
							talveliaCanvas.sync_time = 90;
						}
						else if (talveliaCanvas.Scr_lock_chk () || (int)talveliaCanvas.scr_msg_wait != 0)
						{
							talveliaCanvas.sync_time = 72;
						}
					}
					// The bit is tested again after run_scr, so paint_scr is skipped on any frame
					// where the bit is set by then.
					if ((talveliaCanvas.cptDrw & 2097152) == 0)
					{
						this.paint_scr ();
						// continueCnt counts down to 0 before the next auto save is allowed.
						if ((int)talveliaCanvas.continueCnt > 0)
						{
							talveliaCanvas.continueCnt -= 1;
						}
						// The auto save runs only when the map is fully idle: no menu, lock,
						// message, or flag 269.
						if ((int)talveliaCanvas.continueCnt == 0 && (int)talveliaCanvas.continueSw == 1 && (int)talveliaCanvas.mnuFlg == 0 && (talveliaCanvas.cptDrw & 5128) == 0 && !talveliaCanvas.Scr_lock_chk () && (int)talveliaCanvas.scr_msg_wait == 0 && (int)talveliaCanvas.scr_hensu [269] == 0)
						{
							this.continue_save ();
						}
						// The tap target marker is shown only with touch input and a fully idle
						// map. In any other state the target is dropped, so walking to it stops.
						if (((int)talveliaCanvas.sys_save [12] == 0 || (this.isXperiaPlay && this.xperiaPlayMode == 0)) && (int)talveliaCanvas.mnuFlg == 0 && !talveliaCanvas.Scr_lock_chk () && (int)talveliaCanvas.scr_msg_wait == 0 && (talveliaCanvas.cptDrw & 4096) == 0 && (int)talveliaCanvas.efe_draw_flg == 0)
						{
							if ((int)talveliaCanvas.move_tag_x != -1 && (int)talveliaCanvas.move_tag_y != -1)
							{
								// The tap target in tiles becomes pixels at a scale of 2.8 (140 *
								// 2 / 100), with a 3-frame animation that changes every 5 ticks.
								talveliaCanvas.draw_ptn_sub (269, (int)talveliaCanvas.MAP_OFS_X + ((int)talveliaCanvas.move_tag_x + 10 - (int)talveliaCanvas.scr_x + (int)talveliaCanvas.scr_ofs_x) * 140 * 2 / 100 - 24, ((int)talveliaCanvas.move_tag_y + 10 - (int)talveliaCanvas.scr_y - (int)this.gchr_z [0] / 32 + (int)talveliaCanvas.scr_ofs_y) * 140 * 2 / 100, (int)(talveliaCanvas.sysTim / 5 % 3), 100);
							}
						}
						else
						{
							talveliaCanvas.move_tag_x = -1;
							talveliaCanvas.move_tag_y = -1;
						}
					}
				}
				this.game_end_chk ();
				if (Java.IApplication.DebugMode ())
				{
					// The debug buttons work only with no menu open. Button 1 or key 1 starts a
					// battle effect, button 2 or the debug key opens the debug window, and button
					// 3 opens the map warp screen.
					if ((int)talveliaCanvas.mnuFlg == 0)
					{
						if ((int)talveliaCanvas.sys_save [12] != 0 && !this.isXperiaPlay) {
							KeyPad.KeyPad.EnableTouchArea ();
						}
						if (KeyPad.KeyPad.CheckTouchArea ((int)talveliaCanvas.SCREEN_OFS_X + (int)this.debug_btn_pos_tbl [1] [0], (int)this.debug_btn_pos_tbl [1] [1], (int)this.debug_btn_pos_tbl [1] [2], (int)this.debug_btn_pos_tbl [1] [3], -1) || (talveliaCanvas.joyTrg & 1) != 0)
						{
							this.efe_set (5, 6, 0, 0, 0);
							talveliaCanvas.map_effect_mode = 1;
						}
						if (KeyPad.KeyPad.CheckTouchArea ((int)talveliaCanvas.SCREEN_OFS_X + (int)this.debug_btn_pos_tbl [2] [0], (int)this.debug_btn_pos_tbl [2] [1], (int)this.debug_btn_pos_tbl [2] [2], (int)this.debug_btn_pos_tbl [2] [3], -1) || (talveliaCanvas.joyTrg & 2048) != 0)
						{
							this.gamPhaMem = 13;
							talveliaCanvas.gamPha = (int)talveliaCanvas.STATUS_KCHECK_NOCHECK;
							this.deb_window_init ();
						}
						if (KeyPad.KeyPad.CheckTouchArea ((int)talveliaCanvas.SCREEN_OFS_X + (int)this.debug_btn_pos_tbl [3] [0], (int)this.debug_btn_pos_tbl [3] [1], (int)this.debug_btn_pos_tbl [3] [2], (int)this.debug_btn_pos_tbl [3] [3], -1))
						{
							this.gamPhaMem = 13;
							talveliaCanvas.gamPha = 97;
							this.deb_map_window_init ();
						}
						if ((int)talveliaCanvas.sys_save [12] != 0 && !this.isXperiaPlay) {
							KeyPad.KeyPad.DisableTouchArea ();
						}
					}
				}
				// With scr_flg[91] set, a request for soft key 1 entry 2 is turned into entry 0.
				if ((int)talveliaCanvas.sftKeyChg == 2 && (int)talveliaCanvas.scr_flg [91] != 0)
				{
					talveliaCanvas.sftKeyChg = 0;
				}
			} else if (talveliaCanvas.efe_draw_flg == 0) {
				if ((talveliaCanvas.mnuFlg & 1048576) != 0) {
					this.world_map_show ();
				} else {
					this.v2_ctrl_draw ();
					if (talveliaCanvas.bup_bg_flg) {
						talveliaCanvas.setColor (0);
						talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
						if ((int)talveliaCanvas.btl_bg_no == 40) {
							talveliaCanvas._drawImageNum (3, ((int)talveliaCanvas.SCREEN_WIDTH - 1136) / 2, 0, 1f, false);
						} else {
							for (sub = 0; sub < 4; sub++) {
								// With any other background number, image 3 is tiled in four
								// 320-wide copies.
								talveliaCanvas._drawImageNum (3, sub * 320, 0, 1f, false);
							}
						}
					}
				}
			} else {
				talveliaCanvas.setColor (0);
				talveliaCanvas.reset_clip ();
				talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
			}
			break;
		case 47:
			// Phase 47 blanks one frame and moves on to 37 in the same call.
			talveliaCanvas.gamPha = 37;
			talveliaCanvas.setColor (0);
			talveliaCanvas.reset_clip ();
			talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
			goto case 37;
		case 37:
			talveliaCanvas.sync_time = 55;
			talveliaCanvas.snd_stop (0);
			talveliaCanvas.result_start_flg = false;
			// A normal battle restores map controls and auto-saves. An event battle marks
			// scr_hensu[246] as 1 and stops the music.
			if (talveliaCanvas.scr_hensu [246] == 0) {
				talveliaCanvas.sftKeyChg = 2;
				talveliaCanvas.sftKeyChg2 = 0;
				// Soft key 2 gets entry 20 only when scr_flg[15] is 0, no battle mark is set in
				// scr_hensu[230], and no menu was opened from battle.
				if (talveliaCanvas.scr_flg [15] == 0 && talveliaCanvas.scr_hensu [230] == 0 && (int)talveliaCanvas.btl_jump == 0) {
					talveliaCanvas.sftKeyChg2 = 20;
				}
				// The auto save runs right after a normal battle.
				this.continue_save ();
				this.map_bgm_req_set ();
				talveliaCanvas.joy_wait = 6;
			} else {
				talveliaCanvas.scr_hensu [246] = 1;
				talveliaCanvas.bgm_stop ();
			}
			for (idx = 0; idx < (int)talveliaCanvas.btl_ply_max; idx++) {
				// Undoes the HP and SP swap from battle setup, at least 1 HP, capped at the
				// maximum.
				if (this.ace_soubi_chk (idx, 359) != 0 || this.ace_soubi_chk (idx, 159) != 0) {
					if (this.btl_chr_hp [idx] <= 0) {
						this.btl_chr_hp [idx] = 1;
					}
					// Example: a battle HP of 0 is stored as 1, and values above the maximums at
					// 291 and 299 are cut to them.
					talveliaCanvas.scr_hensu [287 + (int)talveliaCanvas.scr_hensu [262 + idx]] = (short)this.btl_chr_sp [idx];
					talveliaCanvas.scr_hensu [295 + (int)talveliaCanvas.scr_hensu [262 + idx]] = (short)this.btl_chr_hp [idx];
					if ((int)talveliaCanvas.scr_hensu [287 + (int)talveliaCanvas.scr_hensu [262 + idx]] > (int)talveliaCanvas.scr_hensu [291 + (int)talveliaCanvas.scr_hensu [262 + idx]]) {
						talveliaCanvas.scr_hensu [287 + (int)talveliaCanvas.scr_hensu [262 + idx]] = talveliaCanvas.scr_hensu [291 + (int)talveliaCanvas.scr_hensu [262 + idx]];
					}
					if ((int)talveliaCanvas.scr_hensu [295 + (int)talveliaCanvas.scr_hensu [262 + idx]] > (int)talveliaCanvas.scr_hensu [299 + (int)talveliaCanvas.scr_hensu [262 + idx]]) {
						talveliaCanvas.scr_hensu [295 + (int)talveliaCanvas.scr_hensu [262 + idx]] = talveliaCanvas.scr_hensu [299 + (int)talveliaCanvas.scr_hensu [262 + idx]];
					}
				}
				if (this.ace_soubi_chk (idx, 180) != 0) {
					// With equipment 180 the battle attack (btl_chr_str) goes back into HP at 295,
					// capped at the maximum at 299.
					talveliaCanvas.scr_hensu [295 + (int)talveliaCanvas.scr_hensu [262 + idx]] = this.btl_chr_str [idx];
					if ((int)talveliaCanvas.scr_hensu [295 + (int)talveliaCanvas.scr_hensu [262 + idx]] > (int)talveliaCanvas.scr_hensu [299 + (int)talveliaCanvas.scr_hensu [262 + idx]]) {
						talveliaCanvas.scr_hensu [295 + (int)talveliaCanvas.scr_hensu [262 + idx]] = talveliaCanvas.scr_hensu [299 + (int)talveliaCanvas.scr_hensu [262 + idx]];
					}
				}
				// A value of 0 or less at 287 is raised to 1 after every battle, for every member.
				if ((int)talveliaCanvas.scr_hensu [287 + (int)talveliaCanvas.scr_hensu [262 + idx]] <= 0) {
					talveliaCanvas.scr_hensu [287 + (int)talveliaCanvas.scr_hensu [262 + idx]] = 1;
				}
				// Restores the party order kept before the battle.
				talveliaCanvas.scr_hensu [262 + idx] = (short)this.keep_chr_narabi [idx];
			}
			this.btl_chr_img_init ();
			GC.Collect ();
			talveliaCanvas.sleep (-1);
			// Map character images are loaded back for the current field, and the fonts too if
			// they were dropped.
			this.map_chr_img_set ((int)talveliaCanvas.scr_hensu [260]);
			if (talveliaCanvas.map_op_del_flg) {
				if ((int)talveliaCanvas.scr_hensu [260] == 0) {
					this.char_font_set (32);
				} else {
					this.char_font_set (64);
				}
			}
			if ((int)talveliaCanvas.scr_hensu [230] == 2) {
				// Only the mark set at battle entry (2) is cleared. Any other value from the
				// script is kept.
				talveliaCanvas.scr_hensu [230] = (short)0;
			}
			// scr_hensu[359] counts down once per battle. While it is not zero, the difficulty
			// option is locked.
			if ((int)talveliaCanvas.scr_hensu [359] != 0) {
				talveliaCanvas.scr_hensu [359] -= 1;
			}
			talveliaCanvas.mnuFlg = 0;
			talveliaCanvas.selMnu = 0;
			talveliaCanvas.map_rewrite_flg = 1;
			talveliaCanvas.gamPha = 13;
			// bk_gamPha 13 makes menus opened next return to the map.
			talveliaCanvas.bk_gamPha = 13;
			break;
		case 38:
			// Phase 38 clears the prompt state and falls into 39. genCnt then counts frames until
			// the prompt takes input.
			talveliaCanvas.gamPha = 39;
			talveliaCanvas.genCnt = 0;
			talveliaCanvas.selGrp = 0;
			talveliaCanvas.sftKeyChg = 0;
			talveliaCanvas.sftKeyChg2 = 0;
			talveliaCanvas.q_active = 0;
			goto case 39;
		case 39:
			this.snd_on_off_chk ();
			talveliaCanvas.genCnt++;
			// The prompt waits 5 frames so the key that opened it is not read as an answer.
			if (talveliaCanvas.q_active == 0 && talveliaCanvas.genCnt > 5) {
				talveliaCanvas.q_active = 1;
				talveliaCanvas.selAsk = 0;
				talveliaCanvas.sftKeyChg2 = 9;
			}
			talveliaCanvas.setColor (0);
			talveliaCanvas.reset_clip ();
			talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
			talveliaCanvas.setColor (16777215);
			if (talveliaCanvas.q_active == 1) {
				// q_select handles the question only once q_active is 1.
				this.q_select ();
			}
			break;
		case 40:
			talveliaCanvas.gamPha = 41;
			talveliaCanvas.sftKeyChg = 0;
			talveliaCanvas.map_name_pha = 0;
			talveliaCanvas.sftKeyChg2 = 0;
			// The world map view opens with the party count refreshed and the character and cursor
			// positions at 0.
			talveliaCanvas.player_max = (byte)this.player_num_get ();
			talveliaCanvas.show_chr = (sbyte)(talveliaCanvas.selCurPos = 0);
			this.world_map_show_init ();
			goto case 41;
		case 41:
			talveliaCanvas.sync_time = 90;
			this.snd_on_off_chk ();
			// A district chosen on the screen is asked about and jumped to as from the menu's
			// world map (menu_ctrl).
			if (talveliaCanvas.map_jump_flg != 0) {
				// mnuFlg bit 0x100000 is set only around menu_ctrl, so menu_ctrl takes its
				// world-map path, and is cleared right after so no other code sees it.
				talveliaCanvas.mnuFlg |= 0x100000;
				this.menu_ctrl ();
				talveliaCanvas.mnuFlg &= ~0x100000;
			}
			// map_jump_flg 4 skips drawing the world map for this frame.
			if (talveliaCanvas.map_jump_flg != 4) {
				this.world_map_show ();
			}
			if (talveliaCanvas.efe_draw_flg == 0 && (int)talveliaCanvas.map_jump_flg == 0) {
				// 2097162 is 2097152 + 10, so the back bit and bits 2 and 8 all close the world
				// map.
				if ((talveliaCanvas.joyTrg & 2097162) != 0) {
					this.snd_req_sub (17, 1);
					this.image_delete (1);
					GC.Collect ();
					talveliaCanvas.sleep (-1);
					// Coming from the monster book, the list is rebuilt: seen entries, and entries
					// below -1, keep their id. Unseen entries stay -1 so they show as blank.
					if ((int)talveliaCanvas.zukan_jump_flg == 1) {
						talveliaCanvas.selCurPos = -1;
						talveliaCanvas.itemIdx = talveliaCanvas.itemIdxKeep;
						talveliaCanvas.itemIdxSta = talveliaCanvas.itemIdxStaKeep;
						talveliaCanvas.gamPha = 16;
						talveliaCanvas.zukan_jump_flg = 0;
						talveliaCanvas.sftKeyChg2 = 40;
						talveliaCanvas.alpha_mode = 0;
						work = this.mon_zukan_narabi_tbl.Length;
						talveliaCanvas.have_item_list_max = 0;
						for (idx = 0; idx < work; idx++) {
							talveliaCanvas.have_item_list [(int)talveliaCanvas.have_item_list_max] = -1;
							// The seen test reads bit id + 1 of the field at scr_hensu[646], the
							// same bit that battle setup sets on first sighting.
							if (this.mon_zukan_narabi_tbl [idx] < -1 || talveliaCanvas.sint_bit_get (talveliaCanvas.scr_hensu, 646, 15, (int)this.mon_zukan_narabi_tbl [idx] + 1) != 0) {
								talveliaCanvas.have_item_list [(int)talveliaCanvas.have_item_list_max] = (short)this.mon_zukan_narabi_tbl [idx];
							}
							talveliaCanvas.have_item_list_max += 1;
						}
					} else {
						// Not from the book, the world map returns to bk_gamPha with walking pace
						// 55.
						talveliaCanvas.gamPha = (int)talveliaCanvas.bk_gamPha;
						talveliaCanvas.sync_time = 55;
					}
				} else {
					// Without a close, the cursor and the scroll bar work over have_item_list, 6
					// rows per page.
					this.item_csr_ctrl (6, (int)talveliaCanvas.have_item_list_max, 1);
					this.sbar_key_chk (ref talveliaCanvas.itemIdxSta, 2, 6, (int)talveliaCanvas.have_item_list_max, true, 80);
				}
			}
			if (Java.IApplication.DebugMode () && (talveliaCanvas.joyTrg & 2048) != 0) {
				this.gamPhaMem = 41;
				talveliaCanvas.gamPha = (int)talveliaCanvas.STATUS_KCHECK_NOCHECK;
				this.deb_window_init ();
			}
			break;
		case 48:
			this.snd_on_off_chk ();
			// The 12 text lines are drawn centred, 36 pixels apart from y 130, while group 0 is
			// active.
			string[] clearInfo = new string[] {
				"＜クリアデータについて＞",
				string.Empty,
				"クリアデータをセーブした後､",
				"タイトルの[続きから]を選択して",
				"★つきのデータをロードすると､",
				"ラスボス直前からスタートし､",
				"アナザーストーリーが追加されます｡",
				string.Empty,
				"追加されたアナザーストーリーを",
				"クリアするとHappyEndを､",
				"そのままラスボスを倒すと",
				"NormalEndをみる事が出来ます｡"
			};
			this.cock_bg (588);
			talveliaCanvas.draw_ptn (133, (int)talveliaCanvas.SCREEN_OFS_X + 800, 600 + talveliaCanvas.curTim);
			talveliaCanvas.setColor (16777215);
			if ((int)talveliaCanvas.selGrp == 0) {
				for (idx = 0; idx < clearInfo.Length; idx++) {
					talveliaCanvas.drawStringCenter (clearInfo [idx], talveliaCanvas.SCREEN_CTR_X, 130 + idx * 36);
				}
			}
			// A touch, back or confirm goes on to phase 44, which asks about the clear save. The
			// screen is blanked for this frame.
			if (this.TouchScreen () != -1 || (talveliaCanvas.joyTrg & 2097152) != 0 || (talveliaCanvas.joyTrg & 1048608) != 0) {
				this.snd_req_sub (17, 1);
				talveliaCanvas.gamPha = 44;
				talveliaCanvas.selGrp = 0;
				talveliaCanvas.sftKeyChg = -1;
				talveliaCanvas.sftKeyNum = 0;
				talveliaCanvas.setColor (0);
				talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
			}
			break;
		case 16:
			// Phase 16 has no work here and only passes through the shared tail.
			break;
		case 14:
			// Phase 14 sets up help and falls into 18. From the title it starts in group 1.
			talveliaCanvas.gamPha = 18;
			talveliaCanvas.sftKeyChg = 3;
			talveliaCanvas.sftKeyChg2 = 0;
			talveliaCanvas.help_idx_sta = 0;
			if ((int)talveliaCanvas.title_jump == 0) {
				talveliaCanvas.selGrp = 0;
			} else {
				talveliaCanvas.selGrp = 1;
			}
			goto case 18;
		case 18:
			flg = 0;
			this.snd_on_off_chk ();
			// The backdrop depends on where help was opened: black from the title, the battle view
			// from battle, or the map controls.
			if (talveliaCanvas.title_jump == 1) {
				talveliaCanvas.setColor (0);
				talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
			} else if (talveliaCanvas.btl_jump != 0) {
				for (sub = 0; sub < 4; sub++) {
					this.btl_map_draw (sub * 80);
				}
				if (this.btl_evt_flg) {
					talveliaCanvas.btl_bill_bg_draw ();
				}
				talveliaCanvas._drawImageNum (36, 0, 0, 1f, false);
				talveliaCanvas._drawImageNum (36, (int)talveliaCanvas.SCREEN_WIDTH - 480, 0, 1f, true);
				this.btl_char_disp ();
			} else {
				this.v2_ctrl_draw ();
			}
			this.cock_bg (588);
			this.menu_top ("システム", 0);
			string[] helpTitle = new string[] {"操\u3000作", "ステータス", "装\u3000備", "通常メニュー", "戦闘１", "戦闘２", "戦闘３", "特殊戦闘効果", "難易度設定", "その他", "世界観"};
			// Each row is (pattern, x offset, y offset) and is indexed by the two digits after "#"
			// in a help line. There are 43 rows, 00..42.
			int[][] helpPtnTbl = new int[][] {
				new int[] {140, 164, 5},
				new int[] {141, 164, 5},
				new int[] {142, 164, 5},
				new int[] {139, 164, 5},
				new int[] {318, 26, 0},
				new int[] {324, 26, 0},
				new int[] {326, 26, 0},
				new int[] {747, 0, 4},
				new int[] {748, 0, 4},
				new int[] {749, 0, 4},
				new int[] {750, 0, 4},
				new int[] {751, 0, 4},
				new int[] {752, 0, 4},
				new int[] {753, 0, 4},
				new int[] {754, 0, 4},
				new int[] {755, 0, 4},
				new int[] {756, 0, 4},
				new int[] {757, 0, 4},
				new int[] {758, 0, 4},
				new int[] {759, 0, 4},
				new int[] {760, 0, 4},
				new int[] {761, 0, 4},
				new int[] {762, 0, 4},
				new int[] {763, 0, 4},
				new int[] {764, 0, 4},
				new int[] {765, 0, 4},
				new int[] {766, 0, 4},
				new int[] {767, 0, 4},
				new int[] {768, 0, 4},
				new int[] {769, 0, 4},
				new int[] {770, 0, 4},
				new int[] {771, 0, 4},
				new int[] {772, 0, 4},
				new int[] {773, 0, 4},
				new int[] {774, 0, 4},
				new int[] {775, 0, 4},
				new int[] {776, 0, 4},
				new int[] {777, 0, 4},
				new int[] {778, 0, 4},
				new int[] {779, 0, 4},
				new int[] {780, 0, 4},
				new int[] {781, 0, 4},
				new int[] {782, 0, 4}
			};
			// Each row is (variable index, level). All 11 rows are -1, so every help page is open.
			int[][] helpOpenTbl = new int[][] {
				new int[] {-1, -1},
				new int[] {-1, -1},
				new int[] {-1, -1},
				new int[] {-1, -1},
				new int[] {-1, -1},
				new int[] {-1, -1},
				new int[] {-1, -1},
				new int[] {-1, -1},
				new int[] {-1, -1},
				new int[] {-1, -1},
				new int[] {-1, -1}
			};
			int helpX = (int)talveliaCanvas.SCREEN_OFS_X + 238;
			int helpY = 158;
			int helpOfs = 0;
			// The four colours are picked by the digit after "@" in a help line, 0..3.
			int[] helpColTbl = new int[] {16773632, 16225309, 65280, 65535};
			int keepSubIdx;
			// help_idx 255 shows the topic list. Any other value shows the page for help_sub_idx.
			if (talveliaCanvas.help_idx == 255) {
				this.sys_top ();
				for (int menuIdx = 0; menuIdx < helpTitle.Length; menuIdx++) {
					// Help items are in 3 columns, 250 pixels apart and 80 pixels per row. Items 9
					// and 10 are moved right by 125 so the last short row is centred.
					if ((talveliaCanvas.selGrp != 0 || ((int)talveliaCanvas.sys_save [12] == 0 && !this.isXperiaPlay || this.isXperiaPlay && this.xperiaPlayMode == 0)) && talveliaCanvas.help_sub_idx == menuIdx) {
						// Example: item 10 is in column 1, row 3, so x = 105 + 250 + 125 = 480 and
						// y = 480. Item 9 is at x 230 on the same row.
						talveliaCanvas.window_draw ((int)talveliaCanvas.SCREEN_OFS_X + 105 + menuIdx % 3 * 250 + menuIdx / 9 * 125, 240 + 80 * (menuIdx / 3), 240, 54, 4);
					} else {
						talveliaCanvas.window_draw ((int)talveliaCanvas.SCREEN_OFS_X + 105 + menuIdx % 3 * 250 + menuIdx / 9 * 125, 240 + 80 * (menuIdx / 3), 240, 54, 2);
					}
					talveliaCanvas.setColor (16777215);
					if (talveliaCanvas.selGrp != 0 || ((int)talveliaCanvas.sys_save [12] == 0 && !this.isXperiaPlay || this.isXperiaPlay && this.xperiaPlayMode == 0)) {
						if (talveliaCanvas.help_sub_idx == menuIdx) {
							talveliaCanvas.set_act_col ();
							flg = 4;
						}
					}
					// The text is centred on 32-pixel glyphs, for example 4 chars -> (240 - 128) /
					// 2 = 56.
					talveliaCanvas.drawString_sub (helpTitle [menuIdx], (int)talveliaCanvas.SCREEN_OFS_X + 105 + menuIdx % 3 * 250 + menuIdx / 9 * 125 + (240 - helpTitle [menuIdx].Length * 32) / 2, 242 + 80 * (menuIdx / 3) + 8, flg);
					flg = 0;
				}
				keepSubIdx = talveliaCanvas.help_sub_idx;
				// helpOpenTbl gives the variable and level needed to open each page. -1 means
				// always open.
				if (helpOpenTbl [talveliaCanvas.help_sub_idx] [0] < 0 || talveliaCanvas.scr_hensu [helpOpenTbl [talveliaCanvas.help_sub_idx] [0]] >= helpOpenTbl [talveliaCanvas.help_sub_idx] [1]) {
					talveliaCanvas.help_sub_idx = (sbyte)keepSubIdx;
					if (talveliaCanvas.selGrp == 1) {
						if ((int)talveliaCanvas.sys_save [12] == 0 && !this.isXperiaPlay || this.isXperiaPlay && this.xperiaPlayMode == 0) {
							talveliaCanvas.selGrp = 0;
						}
					}
					if (talveliaCanvas.selGrp == 1 || ((int)talveliaCanvas.sys_save [12] == 0 && !this.isXperiaPlay || this.isXperiaPlay && this.xperiaPlayMode == 0)) {
						talveliaCanvas.touch_sel = -1;
						for (int hitIdx = 0; hitIdx < helpTitle.Length; hitIdx++) {
							// The touch grid uses the same rectangles as the buttons drawn above,
							// so a touch picks the button under it.
							if (KeyPad.KeyPad.CheckTouchArea ((int)talveliaCanvas.SCREEN_OFS_X + 105 + hitIdx % 3 * 250 + hitIdx / 9 * 125, 240 + 80 * (hitIdx / 3), 240, 54, -1)) {
								talveliaCanvas.touch_sel = hitIdx;
								break;
							}
						}
						if (talveliaCanvas.genCnt == 0) {
							if (talveliaCanvas.touch_sel != -1) {
								// A touch on another topic only moves the cursor. A touch on the
								// selected topic opens its page.
								if (talveliaCanvas.help_sub_idx != talveliaCanvas.touch_sel) {
									this.snd_req_sub (16, 1);
									talveliaCanvas.help_sub_idx = (sbyte)talveliaCanvas.touch_sel;
								} else {
									this.snd_req_sub (17, 1);
									talveliaCanvas.help_idx = 0;
									talveliaCanvas.help_sub_idx = (sbyte)talveliaCanvas.touch_sel;
									talveliaCanvas.sftKeyChg2 = 31;
									// Pages shorter than 14 lines fit on one screen and get no
									// scroll key.
									if (this.help [talveliaCanvas.help_sub_idx].Length < 14) {
										talveliaCanvas.sftKeyChg2 = 0;
									}
									talveliaCanvas.help_idx_sta = 0;
									talveliaCanvas.selGrp = 2;
								}
							} else if ((talveliaCanvas.joyTrg & 1048608) != 0) {
								this.snd_req_sub (17, 1);
								talveliaCanvas.help_idx = 0;
								talveliaCanvas.sftKeyChg2 = 31;
								if (this.help [talveliaCanvas.help_sub_idx].Length < 14) {
									talveliaCanvas.sftKeyChg2 = 0;
								}
								talveliaCanvas.help_idx_sta = 0;
								talveliaCanvas.selGrp = 2;
							} else if ((talveliaCanvas.joyCnt & 65552) != 0) {
								// Left and right wrap within a row of 3. Index 11 does not exist,
								// so it becomes 10 or 9.
								this.snd_req_sub (16, 1);
								if (talveliaCanvas.help_sub_idx % 3 > 0) {
									talveliaCanvas.help_sub_idx--;
								} else {
									talveliaCanvas.help_sub_idx += 2;
									if (talveliaCanvas.help_sub_idx == 11) {
										talveliaCanvas.help_sub_idx = 10;
									}
								}
							} else if ((talveliaCanvas.joyCnt & 262208) != 0) {
								this.snd_req_sub (16, 1);
								// Example: 8 right goes to 6, and 10 right goes to 11, which
								// becomes 9.
								if (talveliaCanvas.help_sub_idx % 3 < 2) {
									talveliaCanvas.help_sub_idx++;
								} else {
									talveliaCanvas.help_sub_idx -= 2;
								}
								if (talveliaCanvas.help_sub_idx == 11) {
									talveliaCanvas.help_sub_idx = 9;
								}
							} else if ((talveliaCanvas.joyCnt & 131076) != 0) {
								// Up from the top row goes to the bottom row (+9). Down from the
								// bottom row goes back to the top (-9).
								this.snd_req_sub (16, 1);
								// Example: 1 up goes to 10, and 2 up goes to 11, which becomes 10.
								if (talveliaCanvas.help_sub_idx > 2) {
									talveliaCanvas.help_sub_idx -= 3;
								} else {
									talveliaCanvas.help_sub_idx += 9;
									if (talveliaCanvas.help_sub_idx == 11) {
										talveliaCanvas.help_sub_idx = 10;
									}
								}
							} else if ((talveliaCanvas.joyCnt & 524544) != 0) {
								this.snd_req_sub (16, 1);
								// Example: 7 down goes to 10, 8 down to 11 then 10, 9 down to 0,
								// and 10 down to 1.
								if (talveliaCanvas.help_sub_idx < 9) {
									talveliaCanvas.help_sub_idx += 3;
									if (talveliaCanvas.help_sub_idx == 11) {
										talveliaCanvas.help_sub_idx = 10;
									}
								} else {
									talveliaCanvas.help_sub_idx -= 9;
								}
							}
						}
					}
				}
				// Back and system keys are handled here only in group 0 when help was not opened
				// from the title.
				if (talveliaCanvas.selGrp == 0 && talveliaCanvas.title_jump == 0) {
					if (this.ret_title_proc ()) {
						break;
					}
					this.system_key_con ();
				}
			} else {
				keepSubIdx = talveliaCanvas.help_sub_idx;
				if (talveliaCanvas.selGrp != 0 || talveliaCanvas.title_jump != 0 || ((int)talveliaCanvas.sys_save [12] == 0 && !this.isXperiaPlay || this.isXperiaPlay && this.xperiaPlayMode == 0)) {
					if (helpOpenTbl [talveliaCanvas.help_sub_idx] [0] < 0 || talveliaCanvas.scr_hensu [helpOpenTbl [talveliaCanvas.help_sub_idx] [0]] >= helpOpenTbl [talveliaCanvas.help_sub_idx] [1]) {
						if ((talveliaCanvas.joyCnt & 131076) != 0) {
							// Scrolling past the top goes to the last page and past the bottom
							// back to the first, with 14 lines per screen.
							if (talveliaCanvas.help_idx_sta - 1 >= 0) {
								talveliaCanvas.help_idx_sta--;
								this.snd_req_sub (16, 1);
								this.sbar_vec = -1;
							} else {
								talveliaCanvas.help_idx_sta = (sbyte)(this.help [talveliaCanvas.help_sub_idx].Length - 14);
								if (talveliaCanvas.help_idx_sta < 0) {
									talveliaCanvas.help_idx_sta = 0;
								}
							}
						} else if ((talveliaCanvas.joyCnt & 524544) != 0) {
							if (talveliaCanvas.help_idx_sta + 14 + 1 <= this.help [talveliaCanvas.help_sub_idx].Length) {
								talveliaCanvas.help_idx_sta++;
								this.snd_req_sub (16, 1);
								this.sbar_vec = 1;
							} else {
								talveliaCanvas.help_idx_sta = 0;
							}
						} else {
							// With no key held, sbar_key_chk moves the start line from the scroll
							// bar, 14 lines visible, 32 pixels per line.
							this.sbar_key_chk (ref talveliaCanvas.help_idx_sta, 1, 14, this.help [talveliaCanvas.help_sub_idx].Length, false, 32);
						}
					}
					if ((talveliaCanvas.joyCnt & 4194304) != 0 && talveliaCanvas.help_idx_sta + 14 < this.help [talveliaCanvas.help_sub_idx].Length) {
						this.snd_req_sub (17, 1);
						// Page-down moves 12 lines but stops at the end, for example 30 lines at
						// 10 -> 22 -> 16.
						talveliaCanvas.help_idx_sta += 12;
						if (talveliaCanvas.help_idx_sta + 14 >= this.help [talveliaCanvas.help_sub_idx].Length) {
							talveliaCanvas.help_idx_sta -= (sbyte)(talveliaCanvas.help_idx_sta + 14 - this.help [talveliaCanvas.help_sub_idx].Length);
						}
					}
				}
				if (helpOpenTbl [talveliaCanvas.help_sub_idx] [0] < 0 || talveliaCanvas.scr_hensu [helpOpenTbl [talveliaCanvas.help_sub_idx] [0]] >= helpOpenTbl [talveliaCanvas.help_sub_idx] [1]) {
					// When scrolling down, the lines are drawn bottom-up from row 13, so the
					// moving list stays aligned.
					if (this.sbar_vec > 0) {
						// Drawing bottom-up starts at row 13, y 158 + 416 = 574, and steps up 32
						// pixels per line.
						idx = 13;
						helpY += 416;
					} else {
						idx = 0;
					}
					while (true) {
						// Lines past the end of the page stop the loop, so a short page leaves the
						// lower rows empty.
						if (idx + helpOfs + talveliaCanvas.help_idx_sta >= this.help [talveliaCanvas.help_sub_idx].Length) {
							break;
						}
						work = 0;
						string helpLine = this.help [talveliaCanvas.help_sub_idx] [idx + helpOfs + talveliaCanvas.help_idx_sta];
						if (helpLine != string.Empty) {
							talveliaCanvas.setColor (16777215);
							// Line markup: each "#NN" draws help pattern NN (always two digits),
							// "@D" sets colour D (0..3), and a leading "*" centres the line. The
							// markup must not end the line.
							while (helpLine [work] == '#') {
								// Example: "#05@1Text" draws pattern row 05, sets colour 1 and
								// then prints "Text".
								tmp = int.Parse (helpLine.Substring (work + 1, 2));
								// Patterns 271..356 are drawn at 30% scale. All others are drawn
								// at full size.
								if (helpPtnTbl [tmp] [0] < 271 || helpPtnTbl [tmp] [0] >= 357) {
									talveliaCanvas.draw_ptn (helpPtnTbl [tmp] [0], helpX - 115 + helpPtnTbl [tmp] [1], helpY + helpPtnTbl [tmp] [2]);
								} else {
									talveliaCanvas.draw_ptn_sub (helpPtnTbl [tmp] [0], helpX + helpPtnTbl [tmp] [1], helpY + helpPtnTbl [tmp] [2], 0, 30);
								}
								talveliaCanvas.reset_clip ();
								work += 3;
							}
							if (helpLine [work] == '@') {
								talveliaCanvas.setColor (helpColTbl [int.Parse (helpLine.Substring (work + 1, 1))]);
								work += 2;
							}
							if (helpLine [work] == '*') {
								// get_pname_chg runs on every printed line, whether centred or
								// not, before drawing.
								talveliaCanvas.drawStringCenter (this.get_pname_chg (helpLine.Substring (work + 1)), talveliaCanvas.SCREEN_CTR_X, helpY);
							} else {
								// Body text is drawn at size 24 and then set back to 32. 32 is
								// assumed to be the normal size.
								Java.Graphics.SetGameFontSize (24f);
								talveliaCanvas.drawString (this.get_pname_chg (helpLine.Substring (work)), helpX + 32, helpY);
								Java.Graphics.SetGameFontSize (32f);
							}
						}
						if (this.sbar_vec > 0) {
							helpY -= 32;
							if (idx <= 0) {
								break;
							}
							idx--;
						} else {
							helpY += 32;
							if (idx >= 13) {
								break;
							}
							idx++;
						}
					}
				} else {
					talveliaCanvas.drawStringCenter ("閲覧条件を満たしていません｡", talveliaCanvas.SCREEN_CTR_X, 288);
					talveliaCanvas.drawStringCenter ("物語を進めると開放されます｡", talveliaCanvas.SCREEN_CTR_X, 320);
				}
				// The scroll bar shows start line help_idx_sta of the page's length, 14 lines
				// visible.
				this.draw_item_bar_sub (talveliaCanvas.help_idx_sta, 14, this.help [talveliaCanvas.help_sub_idx].Length, 1);
				talveliaCanvas.reset_clip ();
				talveliaCanvas.setColor (16777215);
				talveliaCanvas.drawString_sub (this.get_pname_chg (helpTitle [talveliaCanvas.help_sub_idx]), talveliaCanvas.SCREEN_CTR_X, 94, 1);
				talveliaCanvas.ac_bar ((int)talveliaCanvas.SCREEN_OFS_X + 166, 132, 626);
			}
			if ((talveliaCanvas.joyTrg & 2097152) != 0 || (talveliaCanvas.joyTrg & 8388608) != 0) {
				if (flg == 0) {
					this.snd_req_sub (17, 1);
					// Back goes up one group. At the top, or from the title, it restores the
					// previous screen and frees help image slot 2.
					if (talveliaCanvas.selGrp != 0 && (talveliaCanvas.selGrp != 1 || talveliaCanvas.title_jump == 0)) {
						talveliaCanvas.selGrp--;
						if (talveliaCanvas.selGrp == 1) {
							talveliaCanvas.help_idx = 255;
						}
						talveliaCanvas.sftKeyChg2 = 0;
					} else {
						talveliaCanvas.selNum = (byte)talveliaCanvas.bk_selNum;
						talveliaCanvas.selVec = (byte)talveliaCanvas.bk_selVec;
						talveliaCanvas.selMax = (byte)talveliaCanvas.bk_selMax;
						talveliaCanvas.selXlen = (byte)talveliaCanvas.bk_selXlen;
						talveliaCanvas.selLoopMode = (byte)talveliaCanvas.bk_selLoopMode;
						talveliaCanvas.gamPha = talveliaCanvas.bk_gamPha;
						this.bgm_req ((int)talveliaCanvas.bk_bgm);
						talveliaCanvas.sel_ctrl_sub_init (2, (int)talveliaCanvas.selMnu, 8, 4, 1);
						talveliaCanvas.sftKeyChg = 3;
						talveliaCanvas.sftKeyChg2 = 44;
						talveliaCanvas.not_flip_cnt = 1;
						if ((int)talveliaCanvas.title_jump != 0) {
							talveliaCanvas.mnuFlg &= -17;
							talveliaCanvas.sftKeyChg2 = 0;
							talveliaCanvas.sftKeyChg2 = 7;
						}
						if ((int)talveliaCanvas.btl_jump != 0) {
							talveliaCanvas.mnuFlg &= -33;
							talveliaCanvas.sftKeyChg = 2;
							talveliaCanvas.sftKeyChg2 = 6;
							talveliaCanvas.scr_hensu [7] = 0;
							talveliaCanvas.joyTrg &= -2097153;
							this.btl_cur_init ();
							talveliaCanvas.sync_time = 78;
						}
						talveliaCanvas.btl_jump = 0;
						talveliaCanvas.title_jump = 0;
						// Image slot 2 is freed only if something is loaded there. It is the slot
						// the title loads the help background into.
						if (talveliaCanvas._tex_tbl [2] != null || talveliaCanvas.all_pat [2] != null) {
							this.image_delete (2);
						}
					}
				}
			}
			break;
		case 17:
			// Phase 17 sets up the options screen and falls into 19. From the title, soft key 2 is
			// blanked.
			talveliaCanvas.selOptSta = 0;
			talveliaCanvas.gamPha = 19;
			talveliaCanvas.sftKeyChg = 3;
			talveliaCanvas.genFlg = 0;
			talveliaCanvas.genCnt = 0;
			talveliaCanvas.selGrp = 0;
			if ((int)talveliaCanvas.title_jump == 1) {
				talveliaCanvas.sftKeyChg2 = 0;
			}
			// Older saves may hold 5 or more in this option. It is capped to 4 before the list
			// reads it.
			if ((int)talveliaCanvas.sys_save [10] >= 5) {
				talveliaCanvas.sys_save [10] = 4;
			}
			goto case 19;
		case 19:
			// optMax is the number of option rows. The cursor control, scroll bar and row loop
			// below all take it as their limit.
			int optMax = 9;
			// From the title, the last option (difficulty) is hidden: 8 rows instead of 9.
			if (talveliaCanvas.title_jump == 1) {
				talveliaCanvas.setColor (0);
				talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
				optMax = 8;
			} else if (talveliaCanvas.btl_jump != 0) {
				for (sub = 0; sub < 4; sub++) {
					this.btl_map_draw (sub * 80);
				}
				if (this.btl_evt_flg) {
					talveliaCanvas.btl_bill_bg_draw ();
				}
				talveliaCanvas._drawImageNum (36, 0, 0, 1f, false);
				talveliaCanvas._drawImageNum (36, (int)talveliaCanvas.SCREEN_WIDTH - 480, 0, 1f, true);
				this.btl_char_disp ();
			} else {
				this.v2_ctrl_draw ();
			}
			flg = 0;
			this.snd_on_off_chk ();
			string[] optHelp = new string[] {
				"サウンド：音量の設定",
				"振動：バイブレーションの設定",
				"移動速度：キャラクターが移動する速度の設定",
				"ミニマップ表示位置：各マップの簡易地図表示について",
				"戦闘エフェクト：戦闘中の技エフェクト表示について",
				"操作モード：ゲーム操作のモード変更",
				"パッド透明度：パッド表示の透明度の設定",
				"タップエフェクト：タップした際に表示される画像について",
				"ゲーム難易度：敵の強さの設定"
			};
			this.cock_bg (588);
			this.menu_top ("システム", 1);
			// A 454x48 box at the top holds the version text drawn by ver_draw.
			talveliaCanvas.window_draw ((int)talveliaCanvas.SCREEN_OFS_X + 353, 3, 454, 48, 2);
			this.ver_draw ();
			talveliaCanvas.setColor (16777215);
			if (talveliaCanvas.selGrp != 0) {
				if ((int)talveliaCanvas.sys_save [12] == 0 && !this.isXperiaPlay || this.isXperiaPlay && this.xperiaPlayMode == 0) {
					talveliaCanvas.selGrp = 0;
				}
			}
			int optVal;
			if (talveliaCanvas.selGrp != 0 || talveliaCanvas.title_jump != 0 || ((int)talveliaCanvas.sys_save [12] == 0 && !this.isXperiaPlay || this.isXperiaPlay && this.xperiaPlayMode == 0)) {
				// Option input is taken only while no vibration preview is running.
				if (talveliaCanvas.vib_time_cnt == 0) {
					int optPitch = 80;
					if (talveliaCanvas.selOpt == 0 || talveliaCanvas.selOpt == 6) {
						// Volume (0) and pad alpha (6) also take a sideways drag, 1 point per drag
						// unit, clamped to 0..100 and saved at once.
						if (KeyPad.KeyPad.CheckTouchArea ((int)talveliaCanvas.SCREEN_OFS_X + 540, 240 + (talveliaCanvas.selOpt - talveliaCanvas.selOptSta) * 80 + 15 - 37 + 10, 240, 74, -1, false) && KeyPad.KeyPad.IsDrag ()) {
							Vector2 drag = KeyPad.KeyPad.GetDrag ();
							if ((int)drag.x != 0 && talveliaCanvas.selOpt == 0) {
								talveliaCanvas.snd_stop (0);
							}
							// sys_sav_tbl maps an option row to its sys_save index. Example: a
							// stored 95 with a drag of +7 gives 102, clamped to 100.
							int dragVal = talveliaCanvas.sys_save [(int)this.sys_sav_tbl [talveliaCanvas.selOpt]];
							dragVal += (int)drag.x;
							if (dragVal < 0) {
								dragVal = 0;
							}
							if (dragVal > 100) {
								dragVal = 100;
							}
							talveliaCanvas.sys_save [(int)this.sys_sav_tbl [talveliaCanvas.selOpt]] = (byte)dragVal;
							talveliaCanvas.data_idx_save (talveliaCanvas.sys_save, 1, 0, 35);
							if (talveliaCanvas.selOpt == 6) {
								KeyPad.KeyPad.SetKeypadAlpha (dragVal / 100f);
							}
						}
					}
					talveliaCanvas.touch_sel = -1;
					// Four 240x48 rows, 80 pixels apart from y 240, are offset by selOptSta so
					// touches match the scrolled list.
					talveliaCanvas.touch_sel = this.Touch (4, 1, (int)talveliaCanvas.SCREEN_OFS_X + 540, 240, 240, 48, 0, optPitch, talveliaCanvas.selOptSta, 0);
					if (talveliaCanvas.touch_sel != -1 && talveliaCanvas.genCnt == 0) {
						if (talveliaCanvas.selOpt != talveliaCanvas.touch_sel) {
							this.snd_req_sub (16, 1);
							talveliaCanvas.selOpt = talveliaCanvas.touch_sel;
						} else if (talveliaCanvas.selOpt != 0) {
							optVal = talveliaCanvas.sys_save [(int)this.sys_sav_tbl [talveliaCanvas.selOpt]];
							// Volume stores 0..100 but its count includes 10 extra steps, hence
							// the -10. Other options cycle 0..count-1, and a tap past the end
							// wraps to 0.
							if (talveliaCanvas.selOpt == 0 && optVal < this.get_opt_idx_cnt (talveliaCanvas.selOpt) - 10 || talveliaCanvas.selOpt != 0 && optVal < this.get_opt_idx_cnt (talveliaCanvas.selOpt) - 1) {
								if (talveliaCanvas.selOpt != 0) {
									// Difficulty (option 8) is locked in battle and while
									// scr_hensu[359] is counting down.
									if (talveliaCanvas.selOpt != 8 || talveliaCanvas.scr_hensu [359] == 0 && talveliaCanvas.btl_jump == 0) {
										optVal++;
									}
								}
								// Turning on the sys_save[12] mode on a menu screen moves
								// selection to group 1, so the cursor stays reachable.
								if (this.sys_sav_tbl [talveliaCanvas.selOpt] == 12 && optVal == 1 && !this.isXperiaPlay) {
									if (talveliaCanvas.gamPha == 18 || talveliaCanvas.gamPha == 21 || talveliaCanvas.gamPha == 25 || talveliaCanvas.gamPha == 19) {
										if (talveliaCanvas.title_jump == 0) {
											talveliaCanvas.selGrp = 1;
										}
										talveliaCanvas.sftKeyChg2 = 0;
									}
								}
								// For each change: volume stops the sound, vibration stores the
								// value and plays a 3-unit preview, and pad alpha is applied at
								// once.
								if (talveliaCanvas.selOpt < 1) {
									talveliaCanvas.snd_stop (0);
								} else if (talveliaCanvas.selOpt == 1) {
									talveliaCanvas.sys_save [(int)this.sys_sav_tbl [talveliaCanvas.selOpt]] = (byte)optVal;
									this.vib_time_set (3);
								} else if (talveliaCanvas.selOpt == 6) {
									KeyPad.KeyPad.SetKeypadAlpha (optVal / 100f);
								}
							} else if (talveliaCanvas.selOpt != 8 || talveliaCanvas.scr_hensu [359] == 0 && talveliaCanvas.btl_jump == 0) {
								optVal = 0;
								if (talveliaCanvas.selOpt < 1) {
									talveliaCanvas.snd_stop (0);
								} else if (talveliaCanvas.selOpt == 1) {
									talveliaCanvas.sys_save [(int)this.sys_sav_tbl [talveliaCanvas.selOpt]] = (byte)optVal;
									this.vib_time_set (talveliaCanvas.STATUS_KCHECK_NOCHECK);
								} else if (talveliaCanvas.selOpt == 6) {
									KeyPad.KeyPad.SetKeypadAlpha (optVal / 100f);
								}
							}
							// The new value is stored and saved on every confirmed tap.
							talveliaCanvas.sys_save [(int)this.sys_sav_tbl [talveliaCanvas.selOpt]] = (byte)optVal;
							talveliaCanvas.data_idx_save (talveliaCanvas.sys_save, 1, 0, 35);
						}
					}
					// A direction in mask 655620 moves between rows through opt_csr_ctrl, 4
					// visible of optMax.
					if ((talveliaCanvas.joyCnt & 655620) != 0) {
						if (talveliaCanvas.genCnt == 0) {
							this.opt_csr_ctrl (4, optMax);
						}
					} else if (talveliaCanvas.genCnt == 0) {
						// Right acts on a trigger, or while held for volume and pad alpha, so
						// those two can slide.
						if ((talveliaCanvas.joyTrg & 262208) != 0 || (talveliaCanvas.joyCnt & 262208) != 0 && (talveliaCanvas.selOpt == 0 || talveliaCanvas.selOpt == 6)) {
							this.snd_req_sub (16, 1);
							if (talveliaCanvas.selOpt != 8 || talveliaCanvas.scr_hensu [359] == 0 && talveliaCanvas.btl_jump == 0) {
								// Any change to volume first clears sys_save[7] and sets the
								// volume to 0.
								if (talveliaCanvas.selOpt == 0 && talveliaCanvas.sys_save [7] != 0) {
									talveliaCanvas.sys_save [7] = 0;
									talveliaCanvas.sys_save [(int)this.sys_sav_tbl [talveliaCanvas.selOpt]] = 0;
								}
								optVal = talveliaCanvas.sys_save [(int)this.sys_sav_tbl [talveliaCanvas.selOpt]];
								if (talveliaCanvas.selOpt == 0 && optVal < this.get_opt_idx_cnt (talveliaCanvas.selOpt) - 10 || talveliaCanvas.selOpt != 0 && optVal < this.get_opt_idx_cnt (talveliaCanvas.selOpt) - 1) {
									if (talveliaCanvas.selOpt == 0 || talveliaCanvas.selOpt == 6) {
										// Volume and alpha step by 5, capped at 100. Other options
										// step by 1.
										optVal += 5;
										if (optVal > 100) {
											optVal = 100;
										}
									} else {
										optVal++;
									}
									if (talveliaCanvas.selOpt < 1) {
										talveliaCanvas.snd_stop (0);
									} else if (talveliaCanvas.selOpt == 1) {
										talveliaCanvas.sys_save [(int)this.sys_sav_tbl [talveliaCanvas.selOpt]] = (byte)optVal;
										this.vib_time_set (3);
									} else if (talveliaCanvas.selOpt == 6) {
										KeyPad.KeyPad.SetKeypadAlpha (optVal / 100f);
									}
									if (this.sys_sav_tbl [talveliaCanvas.selOpt] == 12 && optVal == 1 && !this.isXperiaPlay) {
										if (talveliaCanvas.gamPha == 18 || talveliaCanvas.gamPha == 21 || talveliaCanvas.gamPha == 25 || talveliaCanvas.gamPha == 19) {
											if (talveliaCanvas.title_jump == 0) {
												talveliaCanvas.selGrp = 1;
											}
											talveliaCanvas.sftKeyChg2 = 0;
										}
									}
								} else {
									optVal = 0;
									if (talveliaCanvas.selOpt < 1) {
										talveliaCanvas.snd_stop (0);
									} else if (talveliaCanvas.selOpt == 1) {
										talveliaCanvas.sys_save [(int)this.sys_sav_tbl [talveliaCanvas.selOpt]] = (byte)optVal;
										this.vib_time_set (talveliaCanvas.STATUS_KCHECK_NOCHECK);
									} else if (talveliaCanvas.selOpt == 6) {
										KeyPad.KeyPad.SetKeypadAlpha (optVal / 100f);
									}
								}
								talveliaCanvas.sys_save [(int)this.sys_sav_tbl [talveliaCanvas.selOpt]] = (byte)optVal;
								talveliaCanvas.data_idx_save (talveliaCanvas.sys_save, 1, 0, 35);
							}
						} else if ((talveliaCanvas.joyTrg & 65552) != 0 || (talveliaCanvas.joyCnt & 65552) != 0 && (talveliaCanvas.selOpt == 0 || talveliaCanvas.selOpt == 6)) {
							this.snd_req_sub (16, 1);
							if (talveliaCanvas.selOpt != 8 || talveliaCanvas.scr_hensu [359] == 0 && talveliaCanvas.btl_jump == 0) {
								if (talveliaCanvas.selOpt == 0 && talveliaCanvas.sys_save [7] != 0) {
									talveliaCanvas.sys_save [7] = 0;
									talveliaCanvas.sys_save [(int)this.sys_sav_tbl [talveliaCanvas.selOpt]] = 0;
								}
								optVal = talveliaCanvas.sys_save [(int)this.sys_sav_tbl [talveliaCanvas.selOpt]];
								if (optVal > 0) {
									// Option 2 can hold the count itself, so stepping down from
									// there skips two.
									if (talveliaCanvas.selOpt == 2 && optVal == this.get_opt_idx_cnt (2)) {
										optVal -= 2;
									} else if (talveliaCanvas.selOpt == 0 || talveliaCanvas.selOpt == 6) {
										// Example: 3 goes to 0 and 40 goes to 35.
										if (optVal < 5) {
											optVal = 0;
										} else {
											optVal -= 5;
										}
									} else {
										optVal--;
									}
									if (talveliaCanvas.selOpt < 1) {
										talveliaCanvas.snd_stop (0);
									} else if (talveliaCanvas.selOpt == 1) {
										talveliaCanvas.sys_save [(int)this.sys_sav_tbl [talveliaCanvas.selOpt]] = (byte)optVal;
										this.vib_time_set (talveliaCanvas.STATUS_KCHECK_NOCHECK);
									} else if (talveliaCanvas.selOpt == 6) {
										KeyPad.KeyPad.SetKeypadAlpha (optVal / 100f);
									}
								} else {
									// Stepping left from 0 wraps to the top value: count - 10 for
									// volume and count - 1 for the others.
									if (talveliaCanvas.selOpt == 0) {
										optVal = (byte)(this.get_opt_idx_cnt (talveliaCanvas.selOpt) - 10);
									} else {
										optVal = (byte)(this.get_opt_idx_cnt (talveliaCanvas.selOpt) - 1);
									}
									if (this.sys_sav_tbl [talveliaCanvas.selOpt] == 12 && optVal == 1 && !this.isXperiaPlay) {
										if (talveliaCanvas.gamPha == 18 || talveliaCanvas.gamPha == 21 || talveliaCanvas.gamPha == 25 || talveliaCanvas.gamPha == 19) {
											if (talveliaCanvas.title_jump == 0) {
												talveliaCanvas.selGrp = 1;
											}
											talveliaCanvas.sftKeyChg2 = 0;
										}
									}
									if (talveliaCanvas.selOpt < 1) {
										talveliaCanvas.snd_stop (0);
									} else if (talveliaCanvas.selOpt == 1) {
										talveliaCanvas.sys_save [(int)this.sys_sav_tbl [talveliaCanvas.selOpt]] = (byte)optVal;
										this.vib_time_set (3);
									} else if (talveliaCanvas.selOpt == 6) {
										KeyPad.KeyPad.SetKeypadAlpha (optVal / 100f);
									}
								}
								talveliaCanvas.sys_save [(int)this.sys_sav_tbl [talveliaCanvas.selOpt]] = (byte)optVal;
								talveliaCanvas.data_idx_save (talveliaCanvas.sys_save, 1, 0, 35);
							}
						}
					}
					if (talveliaCanvas.genCnt == 0) {
						// sbar_key_chk keeps selOptSta following the scroll bar, 4 rows visible,
						// 80 pixels each.
						this.sbar_key_chk (ref talveliaCanvas.selOptSta, 1, 4, optMax, true, 80);
					}
				} else {
					// While vibration is running, the clock is held back so the cursor does not
					// move.
					talveliaCanvas.sysTim--;
					talveliaCanvas.curTim = talveliaCanvas.sysTim % 3;
				}
			}
			// bgm_req(bk_bgm) is called on every options frame, so the music from before the
			// options stays playing.
			this.bgm_req ((int)talveliaCanvas.bk_bgm);
			int rowMax = 4;
			int rowOfs = 0;
			sub = talveliaCanvas.selOptSta;
			// sbar_list_ofs_cnt counts thirds of a row while scrolling, so one extra row is drawn.
			// For example, cnt 1 and vec 1 move rows up by 80 / 3 = 26.
			if (this.sbar_list_ofs_cnt % 3 > 0) {
				rowMax = 5;
				if (this.sbar_vec > 0 && sub >= 1) {
					sub--;
				}
				if (this.sbar_vec < 0) {
					rowOfs = -80;
				}
			} else if (this.sbar_list_ofs_y != 0) {
				rowOfs = this.sbar_list_ofs_y;
				rowMax = 5;
				if (this.sbar_list_ofs_y > 0 && sub >= 1) {
					sub--;
					rowOfs -= 80;
				}
			}
			for (idx = 0; idx < rowMax; idx++, sub++) {
				// Example: idx 1 with cnt 1, vec 1 and no row offset gives 240 + 80 - 26 = 294.
				int rowY = 240 + idx * 80 + 80 * this.sbar_list_ofs_cnt * this.sbar_vec * -1 / 3 + rowOfs;
				// Rows past optMax are skipped, so the title's 8-row list never shows difficulty.
				if (sub >= optMax) {
					continue;
				}
				work = 0;
				if (talveliaCanvas.selOpt == sub) {
					if (talveliaCanvas.selGrp != 0 || talveliaCanvas.title_jump != 0 || ((int)talveliaCanvas.sys_save [12] == 0 && !this.isXperiaPlay || this.isXperiaPlay && this.xperiaPlayMode == 0)) {
						talveliaCanvas.window_draw ((int)talveliaCanvas.SCREEN_OFS_X + 540, rowY, 240, 48, 4);
					} else {
						talveliaCanvas.window_draw ((int)talveliaCanvas.SCREEN_OFS_X + 540, rowY, 240, 48, 2);
					}
					if (talveliaCanvas.selGrp != 0 || talveliaCanvas.title_jump != 0 || ((int)talveliaCanvas.sys_save [12] == 0 && !this.isXperiaPlay || this.isXperiaPlay && this.xperiaPlayMode == 0)) {
						work |= 4;
						talveliaCanvas.set_act_col ();
					}
				} else {
					talveliaCanvas.window_draw ((int)talveliaCanvas.SCREEN_OFS_X + 540, rowY, 240, 48, 2);
					talveliaCanvas.reset_clip ();
					talveliaCanvas.setColor (16777215);
				}
				talveliaCanvas.drawString_sub (this.opt_idx_str [sub], (int)talveliaCanvas.SCREEN_OFS_X + 160, rowY, work);
				tmp = sub;
				if (talveliaCanvas.selGrp != 0 || talveliaCanvas.title_jump != 0 || ((int)talveliaCanvas.sys_save [12] == 0 && !this.isXperiaPlay || this.isXperiaPlay && this.xperiaPlayMode == 0)) {
					if (talveliaCanvas.selOpt == sub && talveliaCanvas.genCnt == 0) {
						if (talveliaCanvas.selOpt != 8 || talveliaCanvas.scr_hensu [359] == 0 && talveliaCanvas.btl_jump == 0) {
							// The left and right arrows (135 and 136) bob with curTim, and are
							// hidden for difficulty while it is locked.
							talveliaCanvas.draw_ptn (135, (int)talveliaCanvas.SCREEN_OFS_X + 540 - 40 + talveliaCanvas.curTim, rowY + 7 + 2);
							talveliaCanvas.draw_ptn (136, (int)talveliaCanvas.SCREEN_OFS_X + 540 + 240 + 3 - talveliaCanvas.curTim, rowY + 7 + 2);
							talveliaCanvas.reset_clip ();
						}
					}
				}
				// Volume and alpha are shown in tens (for example 70 -> 7). Volume shows 0 while
				// sys_save[7] is 1.
				int valIdx = talveliaCanvas.sys_save [(int)this.sys_sav_tbl [sub]];
				if (tmp == 0) {
					if (talveliaCanvas.sys_save [7] == 1) {
						valIdx = 0;
					} else {
						valIdx /= 10;
					}
				} else if (tmp == 6) {
					valIdx /= 10;
				}
				// Option 2 may store a value equal to its count, which is shown as the last entry.
				if (tmp == 2 && valIdx >= this.get_opt_idx_cnt (2)) {
					valIdx--;
				}
				work |= 1;
				if (tmp != 0 && tmp != 6) {
					// Volume and alpha show a gauge instead of text, so only the other options
					// print opt_dat_str.
					talveliaCanvas.drawString_sub (this.opt_dat_str [tmp] [valIdx], (int)talveliaCanvas.SCREEN_OFS_X + 540 + 120, rowY + 6, work);
				}
				// The volume gauge is drawn only while row 0 is on screen, and the alpha gauge
				// only while row 6 is.
				if (talveliaCanvas.selOptSta == 0 || talveliaCanvas.selOptSta == 1 && this.sbar_list_ofs_cnt % 3 > 0) {
					if (sub == 0) {
						this.vol_gage_draw (talveliaCanvas.sys_save [1], 100, (int)talveliaCanvas.SCREEN_OFS_X + 540 + 20 + 10 + 5, rowY + 15, 53);
					}
				}
				if (talveliaCanvas.selOptSta >= 2 || talveliaCanvas.selOptSta == 1 && this.sbar_list_ofs_cnt % 3 > 0) {
					if (sub == 6) {
						this.vol_gage_draw (talveliaCanvas.sys_save [5], 100, (int)talveliaCanvas.SCREEN_OFS_X + 540 + 20 + 10 + 5, rowY + 15, 53);
					}
				}
			}
			// The scroll bar shows 4 of optMax rows, starting at selOptSta.
			this.draw_item_bar_sub (talveliaCanvas.selOptSta, 4, optMax, 1);
			talveliaCanvas.draw_ptn_sub (315, (int)talveliaCanvas.SCREEN_OFS_X + 50, 15, 0, 100, 180);
			talveliaCanvas.ac_bar ((int)talveliaCanvas.SCREEN_OFS_X + 103, 208, 752);
			talveliaCanvas.draw_ptn (315, (int)talveliaCanvas.SCREEN_OFS_X + 51, 512);
			talveliaCanvas.ac_bar ((int)talveliaCanvas.SCREEN_OFS_X + 103, 552, 752);
			talveliaCanvas.setColor (16777215);
			fontSize = Java.Graphics.GetGameFontSize ();
			if (talveliaCanvas.selGrp != 0 || talveliaCanvas.title_jump != 0 || ((int)talveliaCanvas.sys_save [12] == 0 && !this.isXperiaPlay || this.isXperiaPlay && this.xperiaPlayMode == 0)) {
				Java.Graphics.SetGameFontSize (24f);
				// The help line for the selected option is shown at size 24 only when the cursor
				// is active.
				talveliaCanvas.drawString_sub (optHelp [talveliaCanvas.selOpt], talveliaCanvas.SCREEN_CTR_X, 576, 1);
				Java.Graphics.SetGameFontSize (fontSize);
			}
			this.sys_top ();
			if (talveliaCanvas.selGrp == 0 && talveliaCanvas.title_jump == 0) {
				if (this.ret_title_proc ()) {
					break;
				}
				this.system_key_con ();
			}
			// genCnt 2 closes the screen as if back had been pressed.
			if ((talveliaCanvas.joyTrg & 2097152) != 0 || (talveliaCanvas.joyTrg & 8388608) != 0 || talveliaCanvas.genCnt == 2) {
				KeyPad.KeyPad.SetTouchUpWait ();
				// A close caused by genCnt 2 plays no sound here and only resets genCnt.
				if (talveliaCanvas.genCnt != 2) {
					this.snd_req_sub (17, 1);
				} else {
					talveliaCanvas.genCnt = 0;
				}
				if (talveliaCanvas.genCnt == 0 && flg == 0) {
					this.snd_req_sub (17, 1);
					// Back leaves group 1 first, except in clear-save mode. Leaving the screen
					// restores the selector, music and soft keys like the other system screens.
					if (talveliaCanvas.selGrp != 0 && (talveliaCanvas.selGrp != 1 || talveliaCanvas.clr_save_flg == 0)) {
						talveliaCanvas.selGrp = 0;
						talveliaCanvas.sftKeyChg2 = 9;
						// The difficulty in play is reloaded from sys_save[13] on every exit.
						talveliaCanvas.scr_hensu [612] = talveliaCanvas.sys_save [13];
					} else {
						talveliaCanvas.scr_hensu [612] = talveliaCanvas.sys_save [13];
						talveliaCanvas.selNum = (byte)talveliaCanvas.bk_selNum;
						talveliaCanvas.selVec = (byte)talveliaCanvas.bk_selVec;
						talveliaCanvas.selMax = (byte)talveliaCanvas.bk_selMax;
						talveliaCanvas.selXlen = (byte)talveliaCanvas.bk_selXlen;
						talveliaCanvas.selLoopMode = (byte)talveliaCanvas.bk_selLoopMode;
						talveliaCanvas.gamPha = talveliaCanvas.bk_gamPha;
						this.bgm_req ((int)talveliaCanvas.bk_bgm);
						talveliaCanvas.sel_ctrl_sub_init (2, (int)talveliaCanvas.selMnu, 8, 4, 1);
						talveliaCanvas.sftKeyChg = 3;
						talveliaCanvas.sftKeyChg2 = 44;
						if ((int)talveliaCanvas.title_jump != 0) {
							talveliaCanvas.mnuFlg &= -17;
							talveliaCanvas.sftKeyChg2 = 0;
							talveliaCanvas.sftKeyChg2 = 7;
						}
						if ((int)talveliaCanvas.btl_jump != 0) {
							talveliaCanvas.mnuFlg &= -33;
							talveliaCanvas.sftKeyChg = 2;
							talveliaCanvas.sftKeyChg2 = 6;
							talveliaCanvas.scr_hensu [7] = 0;
							talveliaCanvas.joyTrg &= -2097153;
							this.btl_cur_init ();
							talveliaCanvas.sync_time = 78;
						}
						this.vib_time_set (talveliaCanvas.STATUS_KCHECK_NOCHECK);
						talveliaCanvas.scr_hensu [612] = talveliaCanvas.sys_save [13];
						talveliaCanvas.btl_jump = 0;
						talveliaCanvas.title_jump = 0;
					}
				} else {
					talveliaCanvas.genCnt = 0;
				}
			}
			break;
		case 45:
			// Phase 45 sets soft keys 3 and 8 and falls into 46, so the screen is drawn in the
			// same frame.
			talveliaCanvas.sftKeyChg = 3;
			talveliaCanvas.sftKeyChg2 = 8;
			talveliaCanvas.gamPha = 46;
			goto case 46;
		case 46:
			if ((talveliaCanvas.joyTrg & 2097152) != 0 || (talveliaCanvas.joyTrg & 8388608) != 0)
			{
				this.snd_req_sub (17, 1);
				// Back returns to bk_gamPha, which from the title is phase 6.
				talveliaCanvas.gamPha = talveliaCanvas.bk_gamPha;
			}
			talveliaCanvas.setColor (0);
			talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
			this.cock_bg (588);
			talveliaCanvas.setColor (16777215);
			if (talveliaCanvas.japan)
			{
				talveliaCanvas.drawStringCenter ("KEMCOのFacebookページを「いいね！」して", talveliaCanvas.SCREEN_CTR_X, 204);
				talveliaCanvas.drawStringCenter ("最新情報やセール情報をゲット！", talveliaCanvas.SCREEN_CTR_X, 240);
			}
			else
			{
				talveliaCanvas.drawStringCenter ("Like our Facebook page!", talveliaCanvas.SCREEN_CTR_X, 168);
				talveliaCanvas.drawStringCenter ("You can also find the latest news", talveliaCanvas.SCREEN_CTR_X, 204);
				talveliaCanvas.drawStringCenter ("on PRIRITEC about deals and sales!", talveliaCanvas.SCREEN_CTR_X, 240);
			}
			talveliaCanvas.window_draw ((int)talveliaCanvas.SCREEN_OFS_X + 200, 330, 560, 120, 4);
			talveliaCanvas.set_act_col ();
			int[] fbIconPtn = new int[] {2, 695, 45, 45};
			int fbIconX = (int)talveliaCanvas.SCREEN_CTR_X - 256;
			int fbIconY = 369;
			talveliaCanvas._drawImageNum (9, fbIconX, fbIconY, fbIconPtn [0], fbIconPtn [1], fbIconPtn [2], fbIconPtn [3], 1f);
			if (talveliaCanvas.japan)
			{
				Java.Graphics.SetGameFontSize (30f);
				talveliaCanvas.drawStringCenter ("   Facebookページにアクセスすると", talveliaCanvas.SCREEN_CTR_X, 356);
				talveliaCanvas.drawStringCenter ("５０FEPプレゼント！", talveliaCanvas.SCREEN_CTR_X, 392);
				Java.Graphics.SetGameFontSize (32f);
			}
			else
			{
				talveliaCanvas.drawStringCenter ("Access our Facebook page", talveliaCanvas.SCREEN_CTR_X, 356);
				talveliaCanvas.drawStringCenter ("and get 50 FEP", talveliaCanvas.SCREEN_CTR_X, 392);
			}
			// Confirm, or a touch on the 560x120 box at SCREEN_OFS_X + 200, y 330, collects the
			// reward and opens the page.
			if ((talveliaCanvas.joyTrg & 1048608) != 0 || KeyPad.KeyPad.CheckTouchArea ((int)talveliaCanvas.SCREEN_OFS_X + 200, 330, 560, 120, -1))
			{
				this.snd_req_sub (17, 1);
				// The reward of 50 is added only once (bit 2). Setting it also stops the campaign
				// button from being counted.
				if ((talveliaCanvas.sys_save [8] & 2) == 0)
				{
					// sint_add adds 50 to kakin_hensu[0], and the two-entry block is saved to
					// store index 13 straight away.
					talveliaCanvas.sint_add (ref this.kakin_hensu, 0, 50);
					talveliaCanvas.data_idx_save_short (this.kakin_hensu, 13, 0, 2);
					talveliaCanvas.sys_save [8] |= 2;
					// game_init_flg 1 makes the next title entry run its start counting, which now
					// stops because bit 2 is set.
					talveliaCanvas.game_init_flg = 1;
					talveliaCanvas.data_idx_save (talveliaCanvas.sys_save, 1, 0, 35);
				}
				talveliaCanvas.gamPha = talveliaCanvas.bk_gamPha;
				if (talveliaCanvas.japan)
				{
					string url = "fb://profile/100000000000001";
					string url2 = "http://www.facebook.com/publisher.example.jp";
					// jump_web_page2 gets two addresses for the same page, an app form first and a
					// web form second.
					this.jump_web_page2 (url, url2);
				}
				else
				{
					string url = "fb://profile/100000000000002";
					string url2 = "http://www.facebook.com/publisher.example.global";
					this.jump_web_page2 (url, url2);
				}
			}
			break;
		case 990:
			// Phases 990..997 follow one pattern: an entry phase sets the soft keys and falls into
			// a waiting phase that redraws each frame and acts on two soft-key triggers.
			this.setSoftIcon (this.SOFT_KEY_1, 1);
			this.setSoftIcon (this.SOFT_KEY_2, 11);
			talveliaCanvas.gamPha = 991;
			goto case 991;
		case 991:
			talveliaCanvas.setColor (0);
			talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
			this.cock_bg (588);
			talveliaCanvas.setColor (16777215);
			if ((talveliaCanvas.joyTrg & 2097152) != 0) {
				talveliaCanvas.gamPha = talveliaCanvas.bk_gamPha;
				this.setSoftIcon (this.SOFT_KEY_1, -1);
				this.setSoftIcon (this.SOFT_KEY_2, 11);
				this.snd_req_sub (17, 1);
			} else if ((talveliaCanvas.joyTrg & 4194304) != 0) {
				this.web_jump (1);
			}
			break;
		case 992:
			this.setSoftIcon (this.SOFT_KEY_1, 0);
			this.setSoftIcon (this.SOFT_KEY_2, -1);
			talveliaCanvas.gamPha = 993;
			goto case 993;
		case 993:
			talveliaCanvas.setColor (0);
			talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
			talveliaCanvas.setColor (16777215);
			if ((talveliaCanvas.joyTrg & 2097152) != 0) {
				talveliaCanvas.gamPha = talveliaCanvas.bk_gamPha;
				this.setSoftIcon (this.SOFT_KEY_1, -1);
				this.setSoftIcon (this.SOFT_KEY_2, -1);
				this.snd_req_sub (17, 1);
			} else if ((talveliaCanvas.joyTrg & 4194304) != 0) {
				this.web_jump (1);
			}
			break;
		case 994:
			talveliaCanvas.sftKeyChg = 20;
			talveliaCanvas.sftKeyChg2 = 42;
			talveliaCanvas.gamPha = 995;
			goto case 995;
		case 995:
			talveliaCanvas.setColor (0);
			talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
			talveliaCanvas.setColor (16777215);
			if ((talveliaCanvas.joyTrg & 2097152) != 0) {
				// taiken_save_flg 2 records that this save came from phase 994. Back from the save
				// screen returns there.
				talveliaCanvas.taiken_save_flg = 2;
				talveliaCanvas.gamPha = 24;
				talveliaCanvas.selMnu = 7;
				talveliaCanvas.title_jump = 1;
				talveliaCanvas.selSys = (talveliaCanvas.selGrp = 0);
				this.snd_req_sub (17, 1);
			} else if ((talveliaCanvas.joyTrg & 4194304) != 0) {
				this.web_jump (1);
			}
			break;
		case 996:
			talveliaCanvas.sftKeyChg = 20;
			talveliaCanvas.sftKeyChg2 = 41;
			talveliaCanvas.gamPha = 997;
			goto case 997;
		case 997:
			talveliaCanvas.setColor (0);
			talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
			talveliaCanvas.setColor (16777215);
			if ((talveliaCanvas.joyTrg & 2097152) != 0) {
				// taiken_save_flg 1 records a start from phase 996, the phase that back from the
				// save screen returns to.
				talveliaCanvas.taiken_save_flg = 1;
				talveliaCanvas.gamPha = 24;
				talveliaCanvas.selMnu = 7;
				talveliaCanvas.title_jump = 1;
				talveliaCanvas.selSys = (talveliaCanvas.selGrp = 0);
				this.snd_req_sub (17, 1);
				// Leaving the trial copies the stored flags and variables back before the save
				// screen.
				for (idx = 0; idx < 901; idx++) {
					talveliaCanvas.scr_flg [idx] = (sbyte)this.mem_flg [idx];
				}
				for (idx = 0; idx < 1377; idx++) {
					talveliaCanvas.scr_hensu [idx] = this.mem_hensu [idx];
				}
			} else if ((talveliaCanvas.joyTrg & 4194304) != 0) {
				this.web_jump (1);
			}
			break;
		case 50:
			talveliaCanvas.gamPha = 51;
			talveliaCanvas.sftKeyChg = 0;
			talveliaCanvas.sftKeyChg2 = 0;
			talveliaCanvas.sftKeyNum = 0;
			talveliaCanvas.sftKeyNum2 = 0;
			// credit_timer, the credit image indexes and credit_idx are reset here. pro_str_idx
			// -19 starts the credit list below the screen.
			talveliaCanvas.credit_timer = -6;
			talveliaCanvas.credit_img_idx = 0;
			talveliaCanvas.credit_img_idx2 = 0;
			talveliaCanvas.credit_idx = 0;
			talveliaCanvas.genCnt = 0;
			talveliaCanvas.pro_str_idx = -19;
			talveliaCanvas.reset_clip ();
			GC.Collect ();
			this.bgm_req (0);
			// Soft key 2 gets icon table entry 0 and its number is cleared.
			this.setSoftIcon (this.SOFT_KEY_2, (int)this.sftIconTbl [0]);
			talveliaCanvas.sftKeyNum2 = 0;
			talveliaCanvas.sftKeyChg2 = -1;
			goto case 51;
		case 51:
			this.snd_on_off_chk ();
			talveliaCanvas.reset_clip ();
			talveliaCanvas.setColor (0);
			talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
			talveliaCanvas.setHutiColor (0);
			// Credits use 36-pixel lines, 19 on screen. Each entry is (colour index, text).
			// pro_str_idx starts at -19, so the text enters from below.
			if ((int)talveliaCanvas.genCnt >= (talveliaCanvas.pro_str_idx + 18 + 1) * 36)
			{
				// Example: at genCnt 0, (-19 + 19) * 36 = 0, so pro_str_idx becomes -18 at once,
				// then -17 at 36, one line every 36 units.
				talveliaCanvas.pro_str_idx += 1;
			}
			for (idx = 0; idx < 19; idx++)
			{
				if (idx + (int)talveliaCanvas.pro_str_idx < 0 || idx + (int)talveliaCanvas.pro_str_idx >= this.prologue2_str.Length)
				{
					continue;
				}
				// Each entry's first field is parsed as an index into col_tbl for that line's
				// colour.
				talveliaCanvas.setColor (talveliaCanvas.col_tbl [int.Parse (this.prologue2_str [idx + (int)talveliaCanvas.pro_str_idx] [0])]);
				talveliaCanvas.drawString_sub (this.prologue2_str [idx + (int)talveliaCanvas.pro_str_idx] [1], (int)talveliaCanvas.SCREEN_CTR_X, 0 + idx * 36 - (int)talveliaCanvas.genCnt % 36, 1);
			}
			// The credits end once genCnt passes (entries + 18) * 32 + 350. Holding a touch or key
			// runs them 5 times faster.
			if ((int)talveliaCanvas.genCnt > (this.prologue2_str.Length + 18) * 32 + 30 + 320)
			{
				// After the credits, phase 48 shows the clear-data notes.
				talveliaCanvas.gamPha = 48;
				talveliaCanvas.selGrp = 0;
				talveliaCanvas.sftKeyChg = 0;
				talveliaCanvas.reset_clip ();
			}
			if (KeyPad.KeyPad.CheckTouchArea (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT, -1, false) || (talveliaCanvas.joy & 34603040) != 0)
			{
				talveliaCanvas.genCnt += 5;
			}
			else
			{
				talveliaCanvas.genCnt++;
			}
			break;
		case 2999:
			// 2999 moves straight into 2998.
			talveliaCanvas.gamPha = 2998;
			goto case 2998;
		case 2998:
			talveliaCanvas.setColor (0);
			talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
			// otoiawase_req runs, then phase 5 rebuilds the title from scratch.
			this.otoiawase_req ();
			talveliaCanvas.gamPha = 5;
			break;
		case 1999:
			// Phase 1999 swaps slot 2 to image 193 and shows the notice on the next frame, in
			// phase 1998.
			this.image_delete (2);
			this.image_ptn_set2 ("set", 2, null, -1, 193, 255);
			talveliaCanvas.setColor (0);
			talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
			talveliaCanvas.gamPha = 1998;
			break;
		case 1998:
			talveliaCanvas._drawImageNum (2, ((int)talveliaCanvas.SCREEN_WIDTH - 1136) / 2, 0, 1f, false);
			float gameFontSize = Java.Graphics.GetGameFontSize ();
			talveliaCanvas.window_draw ((int)talveliaCanvas.SCREEN_OFS_X + 146, 138, 664, 364, 1024);
			Java.Graphics.SetGameFontSize (36f);
			talveliaCanvas.setColor (16777215);
			talveliaCanvas.drawStringCenter ("※　はじめに　※", talveliaCanvas.SCREEN_CTR_X, 196);
			talveliaCanvas.ac_bar ((int)talveliaCanvas.SCREEN_OFS_X + 277, 236, 404);
			Java.Graphics.SetGameFontSize (24f);
			talveliaCanvas.drawStringCenter ("このアプリには追加課金要素が含まれておりますが、", talveliaCanvas.SCREEN_CTR_X, 266);
			talveliaCanvas.drawStringCenter ("追加課金なしでも本編を", talveliaCanvas.SCREEN_CTR_X, 302);
			talveliaCanvas.drawStringCenter ("最後までプレイすることができます。", talveliaCanvas.SCREEN_CTR_X, 338);
			talveliaCanvas.drawStringCenter ("追加課金では、便利アイテムや", talveliaCanvas.SCREEN_CTR_X, 374);
			talveliaCanvas.drawStringCenter ("特別なダンジョンなどお楽しみいただけます。", talveliaCanvas.SCREEN_CTR_X, 410);
			talveliaCanvas.draw_ptn (133, (int)talveliaCanvas.SCREEN_OFS_X + 780, 454 + talveliaCanvas.curTim);
			if (this.TouchScreen () != -1 || (talveliaCanvas.joyTrg & 1048608) != 0) {
				// A touch or confirm goes on to the logos in phase 2.
				talveliaCanvas.gamPha = 2;
			}
			// The font size saved before the notice is restored every frame, so sizes 36 and 24 do
			// not leak.
			Java.Graphics.SetGameFontSize (gameFontSize);
			break;
		case 97:
			// Phases 97 and 98 do anything only in debug mode. Phase 97 captures the current map
			// and tile, 20 pixels per tile, for the warp screen.
			if (Java.IApplication.DebugMode ()) {
				talveliaCanvas.gamPha = 98;
				talveliaCanvas.debMapNum = (short)talveliaCanvas.scr_hensu [229];
				talveliaCanvas.debPlaNum = (short)talveliaCanvas.scr_hensu [261];
				this.debMapX = (short)((int)talveliaCanvas.gchr_x [0] / 20);
				this.debMapY = (short)((int)talveliaCanvas.gchr_y [0] / 20);
				talveliaCanvas.scr_flg [35] = -1;
			}
			break;
		case 98:
			if (Java.IApplication.DebugMode ()) {
				talveliaCanvas.reset_clip ();
				talveliaCanvas.setColor (0);
				talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
				this.deb_map_sel_draw ();
			}
			break;
		case 99:
			talveliaCanvas.sync_time = 90;
			talveliaCanvas.reset_clip ();
			talveliaCanvas.setColor (0);
			talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
			talveliaCanvas.setColor (16777215);
			// Phase 99 is where the debug key sends several phases, after they save their phase in
			// gamPhaMem.
			this.deb_window ();
			break;
		default:
			break;
		}
		// The screen is blanked again after drawing, so nothing shows during the blank frames.
		if (talveliaCanvas.back_draw_cnt > 0) {
			talveliaCanvas.reset_clip ();
			talveliaCanvas.setColor (0);
			talveliaCanvas.fillRect (0, 0, (int)talveliaCanvas.SCREEN_WIDTH, (int)talveliaCanvas.SCREEN_HEIGHT);
		}
		// When soft_all_chg_chk returns non-zero, both soft keys are set to icon entry 0 before
		// the requests below.
		if (this.soft_all_chg_chk () != 0) {
			this.setSoftIcon (this.SOFT_KEY_2, (int)this.sftIconTbl [0]);
			this.setSoftIcon (this.SOFT_KEY_1, (int)this.sftIconTbl [0]);
		}
		// A soft-key change is a one-frame request. The icon is set only if it differs, then the
		// request is cleared to -1.
		if (talveliaCanvas.sftKeyChg != -1) {
			if ((int)talveliaCanvas.sftKeyNum != talveliaCanvas.sftKeyChg) {
				this.setSoftIcon (this.SOFT_KEY_1, (int)this.sftIconTbl [talveliaCanvas.sftKeyChg]);
				talveliaCanvas.sftKeyNum = (sbyte)talveliaCanvas.sftKeyChg;
			}
			talveliaCanvas.sftKeyChg = -1;
		}
		// Soft key 2 follows the same one-frame request rule as key 1.
		if (talveliaCanvas.sftKeyChg2 != -1) {
			if ((int)talveliaCanvas.sftKeyNum2 != talveliaCanvas.sftKeyChg2) {
				this.setSoftIcon (this.SOFT_KEY_2, (int)this.sftIconTbl [talveliaCanvas.sftKeyChg2]);
				talveliaCanvas.sftKeyNum2 = (sbyte)talveliaCanvas.sftKeyChg2;
			}
			talveliaCanvas.sftKeyChg2 = -1;
		}
		// vib_time_cnt counts down once per frame. The options screen holds its input until it
		// reaches 0.
		if (talveliaCanvas.vib_time_cnt > 0) {
			talveliaCanvas.vib_time_cnt--;
		}
		// keep_data_chk_start gates a second check after the phase, pairing with chr_soubi_keep
		// before it.
		if ((int)this.keep_data_chk_start != 0) {
			this.ijyou_soubi_chk ();
		}
		if (Java.IApplication.DebugMode () && talveliaCanvas.debEneSklFlg != 0) {
			this.db_btl_proc ();
		}
		// The scr_flg[142] review request is handled only on the map. It is cleared after it
		// opens.
		if (talveliaCanvas.scr_flg [142] != 0 && talveliaCanvas.gamPha == 13 && !Java.IApplication.PriritecTeikoku ()) {
			talveliaCanvas.selAsk = 0;
			this.reviewDialog ();
			talveliaCanvas.scr_flg [142] = 0;
		}
		// Soft-key icons are hidden while a fade runs and during the credits.
		if (talveliaCanvas.fade_cnt == 0 && talveliaCanvas.gamPha != 50 && talveliaCanvas.gamPha != 51) {
			this.dispSoftIcon ();
		}
		// Dialogs are drawn last so they sit on top of the phase, but not over the quit dialog.
		if (talveliaCanvas.dialogFlg != 0 && !this.bAppEndDlg) {
			if (talveliaCanvas.dialogFlg == 5) {
				// Dialog 5 is redrawn through reviewDialog. Every other dialog is redrawn by
				// dialog("rewrite").
				this.reviewDialog ();
			} else {
				this.dialog ("rewrite");
			}
		}
		if (this.bAppEndDlg) {
			// The quit dialog is drawn after everything else, so it sits over phases and other
			// dialogs.
			this.draw_yes_no_dlg ("アプリを終了しますか?", (int)this.iSelAppEnd);
		}
		if (Java.IApplication.DebugMode ()) {
			// The debug buttons are drawn last in debug mode, over the quit dialog too.
			this.debug_button_draw ();
		}
		// Scroll offsets are cleared when no scroll animation is running, so the next list starts
		// aligned.
		if (!talveliaCanvas.sbar_anim_move_sw) {
			this.sbar_list_ofs_cnt = 0;
			this.sbar_list_ofs_y = 0;
		}
	}
}

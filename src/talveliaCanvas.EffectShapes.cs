/*
 * Queues effect shapes for drawing and loads their keyframe data. Each Play_* method works out a
 * position, honours the blink setting and non_draw_flg, and calls a request_* method. That method
 * fills the first free slot of a fixed-size table with position, colour, depth tag and the current
 * alpha, scale and rotation; for all shapes except lines, it also logs (mode, slot) in
 * req_chk_buff. request_end then resets those per-shape settings and advances draw_counter, so
 * each setting applies only to the next queued shape. The *DataSet and *DataInit methods copy one
 * keyframe from per-file tables into efe_* fields, and Rtern_Standard_point anchors relative
 * points on battle characters or the screen.
 */
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour
{

	/// <summary>
	/// 表示要求処理
	/// </summary>
	/// <param name="img_no">画像No.</param>
	/// <param name="cut_no">切り抜きNo.</param>
	/// <param name="def_idx">画像定義</param>
	/// <param name="x">X.</param>
	/// <param name="y">Y.</param>
	/// <param name="mode">モード(0:センター描画, 1:指定位置).</param>
	private void Play_Image_Ptn(short img_no, short cut_no, short def_idx, int x, int y, int mode)
	{
		int athi;
		int bthi;
		int cthi;
		int ethi;
		int fthi;
		int gthi;

		// athi is the image's first pattern and bthi the offset of def_idx within it. all_ptn
		// holds four values per pattern, with [2] the width and [3] the height. efe_tex_center
		// holds an (x, y) pair per pattern.
		athi = efe_img_top_get(img_no);
		bthi = efe_img_top_add(img_no, def_idx);
		
		cthi = (athi + bthi) * 4;
		
		ethi = cen_top_tbl[img_no] + (bthi * 2);
		
		// Keeps the position from before anchoring; request_img_data records it as a character
		// position for some patterns.
		fthi = x;
		gthi = y;


		switch(mode)
		{
		// Mode 0 centres the pattern on (x, y): a 64x32 pattern at (100,100) starts at (68,84).
		case 0:
			/* センターから */
			x -= (all_ptn[cthi + 2] >> 1);
			y -= (all_ptn[cthi + 3] >> 1);
			break;
		// Other modes use the pattern's own anchor when either coordinate is nonzero. Otherwise
		// the anchor is the bottom centre, so the same pattern starts at (68,68).
		default:
			/* 指定位置 */
			if (efe_tex_center[ethi] != 0 || efe_tex_center[ethi + 1] != 0) {
				x -= efe_tex_center[ethi];
				y -= efe_tex_center[ethi + 1];
			} else {
				x -= (all_ptn[cthi + 2] >> 1);
				y -= all_ptn[cthi + 3];
			}
			break;
		}
		
		// When the low byte of tenmetu_draw_flg is set, the shape blinks and is drawn only on even
		// values of the buffer's effect timer.
		if ((tenmetu_draw_flg & 255) == 0 || 
		    (all_efe_time[now_buff_no] & 1) == 0) {

			if (!non_draw_flg) {
				// This one pattern is replaced by entry 40 of the same image.
				if (img_no == 2 && def_idx == 94) {
					athi = efe_img_top_get(img_no);
					bthi = 40;
				}

				request_img_data(athi + bthi, x, y, fthi, gthi);
			}
		}
		
		// Runs even when nothing was queued, so settings reset and draw_counter advances on every
		// call.
		request_end();
	}

	private void request_img_data(int img_idx, int x, int y, int x2, int y2)
	{
		int athi;
		int bthi;
		// The depth tag is draw_counter+20 normally and draw_counter-250 with oku_flg. Without
		// oku_flg, a keep_tag other than -1 replaces it.
		bthi = -20;

		/* 奥オフセット設定 */
		if (oku_flg != 0) {
			bthi = 250;
		}

		// Takes the first of 100 slots whose column 0 is -1. When all are in use, the request is
		// dropped and nothing reaches req_chk_buff.
		for (athi = 0; athi < 100; athi++) {
			if (img_req_data[athi][0] == -1) {
				img_req_data[athi][0] = (short)img_idx;
				img_req_data[athi][1] = (short)x;
				img_req_data[athi][2] = (short)y;
				img_req_data[athi][3] = (short)(draw_counter - bthi);

				if (oku_flg == 0 && keep_tag != -1) {
					img_req_data[athi][3] = keep_tag;
				}

				img_req_data[athi][4] = img_alpha_level;
				img_req_data[athi][7] = img_hanten_mode;
				// Scales combine in 12-bit fixed point where 4096 is 1.0: scale 100, move scale
				// 4096 and roll scale 2048 store 50.
				img_req_data[athi][5] = (short)((((img_scale_level * efe_mov_ani_scale) >> 12) * efe_rol_ani_scale) >> 12);
				img_req_data[athi][6] = img_kaiten_ang;

				request_chk_data_set(athi, 0);


				// For patterns 475 to 528, the unanchored (x2, y2) becomes the down position of
				// the player at the head of btl_act_que_tbl. The centre is set half that
				// character's height above it, and efe_chr_draw_flg marks the player.
				if (img_idx >= 475 && img_idx < 529) {
					for(int j=0;j<btl_ply_max;j++)
					{
						int sc_no = (scr_hensu[262+j]);
						if(j == btl_act_que_tbl[0])
						{
							efe_chr_draw_flg[j] = true;
							btl_chr_down_x[j] = (short)x2;
							btl_chr_down_y[j] = (short)y2;
							btl_chr_cen_x[j] = btl_chr_down_x[j] ; 
							btl_chr_cen_y[j] = (short)(btl_chr_down_y[j] - (btl_chr_height[j]>>1));
							break;
						}
					}

				}

				// Makes the same record for pattern 464 when that player's scr_hensu entry at
				// 262+index is 1.
				for(int j=0;j<btl_ply_max;j++)
				{
					int sc_no = (scr_hensu[262+j]);
					if(j == btl_act_que_tbl[0])
					{
						if( sc_no == 1 &&	img_idx == 464)
						{
							efe_chr_draw_flg[j] = true;
							btl_chr_down_x[j] = (short)x2;
							btl_chr_down_y[j] = (short)y2;
							btl_chr_cen_x[j] = btl_chr_down_x[j] ; 
							btl_chr_cen_y[j] = (short)(btl_chr_down_y[j] - (btl_chr_height[j]>>1));
							break;
						}

					}
				}

				// Stops at the first free slot, so one call queues one image.
				break;
			}
		}
	}

	private void request_si_data(int wid, int hei, int rgb, int x, int y, int nflg)
	{
		int athi;
		int bthi;
		bthi = -20;

		/* 奥オフセット設定 */
		if (oku_flg != 0) {
			bthi = 250;
		}

		// Uses 64 slots; -1 in column 9 (alpha) marks a slot free. The 0xRRGGBB colour is split
		// into bytes, so 0x336699 stores 0x33, 0x66 and 0x99 in columns 2 to 4.
		for (athi = 0; athi < 64; athi++) {
			if (si_req_data[athi][9] == -1) {
				si_req_data[athi][0] = (short)wid;
				si_req_data[athi][1] = (short)hei;
				si_req_data[athi][2] = (short)((rgb & 0xff0000) >> 16);
				si_req_data[athi][3] = (short)((rgb & 0x00ff00) >> 8);
				si_req_data[athi][4] = (short)(rgb & 0xff);
				si_req_data[athi][5] = (short)x;
				si_req_data[athi][6] = (short)y;
				si_req_data[athi][7] = (short)(draw_counter - bthi);

				if (oku_flg == 0 && keep_tag != -1) {
					si_req_data[athi][7] = keep_tag;
				}

				si_req_data[athi][8] = (short)nflg;
				si_req_data[athi][9] = img_alpha_level;
				si_req_data[athi][10] = (short)((((img_scale_level * efe_mov_ani_scale) >> 12) * efe_rol_ani_scale) >> 12);
				si_req_data[athi][11] = img_kaiten_ang;

				// Mode 1 in req_chk_buff refers to si_req_data.
				request_chk_data_set(athi, 1);

				break;
			}
		}

	}

	private short request_li_data(int x1, int y1, int x2, int y2)
	{
		int athi;
		int bthi;
		bthi = -20;

		/* 奥オフセット設定 */
		if (oku_flg != 0) {
			bthi = 250;
		}

		// A slot is free only when both x columns are -1. Returns the slot index, or -1 when all
		// 100 are taken. Unlike the other request methods, this one adds no req_chk_buff entry.
		for (athi = 0; athi < 100; athi++) {
			if (li_req_data[athi][0] == -1 && li_req_data[athi][2] == -1) {
				li_req_data[athi][0] = (short)x1;
				li_req_data[athi][1] = (short)y1;
				li_req_data[athi][2] = (short)x2;
				li_req_data[athi][3] = (short)y2;
				li_req_data[athi][4] = (short)(draw_counter - bthi);

				if (oku_flg == 0 && keep_tag != -1) {
					li_req_data[athi][4] = keep_tag;
				}
				
				return (short)athi;
			}
		}
		return (-1);
	}

	private void request_li_all_data(int idx, int rgb)
	{
		// idx is a slot index into li_other_data, such as one returned by request_li_data. Colour,
		// alpha, scale and rotation for a line are kept here, not in li_req_data.
		li_other_data[idx][0] = (short)((rgb & 0xff0000) >> 16);
		li_other_data[idx][1] = (short)((rgb & 0x00ff00) >> 8);
		li_other_data[idx][2] = (short)(rgb & 0xff);
		li_other_data[idx][3] = img_alpha_level;
		li_other_data[idx][4] = (short)((((img_scale_level * efe_mov_ani_scale) >> 12) * efe_rol_ani_scale) >> 12);
		li_other_data[idx][5] = img_kaiten_ang;
	}

	private void request_en_data(int rx, int ry, int x, int y, int nflg, int rgb)
	{
		int athi;
		int bthi;
		bthi = -20;
		
		/* 奥オフセット設定 */
		if (oku_flg != 0) {
			bthi = 250;
		}
		
		// Uses 30 slots, marked free by -1 in column 9, and registers with mode 3.
		for (athi = 0; athi < 30; athi++) {
			if (en_req_data[athi][9] == -1) {
				en_req_data[athi][0] = (short)rx;
				en_req_data[athi][1] = (short)ry;
				en_req_data[athi][2] = (short)x;
				en_req_data[athi][3] = (short)y;
				en_req_data[athi][4] = (short)(draw_counter - bthi);
				
				if (oku_flg == 0 && keep_tag != -1) {
					en_req_data[athi][4] = keep_tag;
				}
				
				en_req_data[athi][5] = (short)nflg;
				en_req_data[athi][6] = (short)((rgb & 0xff0000) >> 16);
				en_req_data[athi][7] = (short)((rgb & 0x00ff00) >> 8);
				en_req_data[athi][8] = (short)(rgb & 0xff);
				en_req_data[athi][9] = img_alpha_level;
				en_req_data[athi][10] = (short)((((img_scale_level * efe_mov_ani_scale) >> 12) * efe_rol_ani_scale) >> 12);
				
				request_chk_data_set(athi, 3);
				break;
			}
		}
	}
	
	private void request_km_data(int wid,  int hei,  int ewid,  int ehei,  int x,  int y,  int nflg,  int rgb)
	{
		int athi;
		int bthi;
		bthi = -20;
		
		/* 奥オフセット設定 */
		if (oku_flg != 0) {
			bthi = 250;
		}
		
		// Uses only 10 slots, marked free by -1 in column 11, and registers with mode 4.
		for (athi = 0; athi < 10; athi++) {
			if (km_req_data[athi][11] == -1) {
				km_req_data[athi][0] = (short)wid;
				km_req_data[athi][1] = (short)hei;
				km_req_data[athi][2] = (short)ewid;
				km_req_data[athi][3] = (short)ehei;
				km_req_data[athi][4] = (short)x;
				km_req_data[athi][5] = (short)y;
				km_req_data[athi][6] = (short)(draw_counter - bthi);
				
				if (oku_flg == 0 && keep_tag != -1) {
					km_req_data[athi][6] = keep_tag;
				}
				
				km_req_data[athi][7] = (short)nflg;
				km_req_data[athi][8] = (short)((rgb & 0xff0000) >> 16);
				km_req_data[athi][9] = (short)((rgb & 0x00ff00) >> 8);
				km_req_data[athi][10] = (short)(rgb & 0xff);
				km_req_data[athi][11] = img_alpha_level;
				km_req_data[athi][12] = (short)((((img_scale_level * efe_mov_ani_scale) >> 12) * efe_rol_ani_scale) >> 12);

				request_chk_data_set(athi, 4);
				break;
			}
		}
	}
	
	private void request_chk_data_set(int idx, int mode)
	{
		// Logs each queued shape as (mode, slot) in the first free of 100 rows, in the order
		// requests are made. When the log is full, the entry is dropped.
		for(int j = 0; j < 100; j++) {
			if (req_chk_buff[j][0] == -1) {
				req_chk_buff[j][0] = (short)mode;
				req_chk_buff[j][1] = (short)idx;
				break;
			}
		}
	}

	private int lichk_buff_idx_get()
	{
		// Returns the first free row among the first 90 of li_chk_buff, or -1 when none is free.
		for(int j = 0; j < 90; j++) {
			if (li_chk_buff[j][0] == -1) {
				return j;
			}
		}
		return -1;
	}
	
	private void request_end()
	{
		// Stepping by 2 gives each shape its own depth tag. The resets restore no rotation, alpha
		// or flip, scale 100 and fixed-point scales of 1.0, so one shape's settings do not carry
		// into the next.
		draw_counter += 2;
		img_kaiten_ang = 0;
		img_alpha_level = 0;
		img_hanten_mode = 0;
		img_scale_level = 100;

		efe_mov_ani_scale = 4096;
		efe_rol_ani_scale = 4096;

		oku_flg = 0;
		non_draw_flg = false;
	}

	/// <summary>
	/// 楕円描画
	/// </summary>
	/// <param name="Han">Han.</param>
	/// <param name="rgb">Rgb.</param>
	/// <param name="X">X.</param>
	/// <param name="Y">Y.</param>
	/// <param name="thi">Thi.</param>
	/// <param name="flg">Flg.</param>
	/// <param name="koma">Koma.</param>
	private void Play_Ptn_En(int Han,  int rgb,  int X,  int Y,  int thi,  int flg,  int koma)
	{
		int athi,  bthi, cthi;
		
		cthi = 0;

		if ((tenmetu_draw_flg & 255) == 0 || 
		    (all_efe_time[now_buff_no] & 1) == 0) {

			athi = (X - Han);
			bthi = (Y - Han);
			
			reset_clip();
			
			// flg 0 queues thi concentric ellipses whose radius shrinks by 1 (Han=10, thi=3 gives
			// 10, 9, 8) and stops before a negative radius. Any other flg queues one ellipse with
			// nflg 1.
			if (flg == 0) {
				for (cthi = 0; cthi < thi; ++cthi) {
					int hane = Han - cthi;
					if (hane < 0) {
						break;
					}
					if (!non_draw_flg) {
						request_en_data(hane, hane, X, Y, 0, rgb);
					}
				}
			} else {
				if (!non_draw_flg) {
					request_en_data(Han, Han, X, Y, 1, rgb);
				}
			}
		}
		
		request_end();
	}
	
	/// <summary>
	/// 画面全体→指定位置へ描画(膨脹色)
	/// </summary>
	/// <param name="Haba">Haba.</param>
	/// <param name="Taka">Taka.</param>
	/// <param name="rgb">Rgb.</param>
	/// <param name="rgb2">Rgb2.</param>
	/// <param name="X">X.</param>
	/// <param name="Y">Y.</param>
	/// <param name="thi">Thi.</param>
	/// <param name="flg">0:中心から, 1:単発.</param>
	/// <param name="flg2">方向指定(0～3).</param>
	/// <param name="koma">Koma.</param>
	private void Play_Ptn_Si(int Haba,  int Taka,  int rgb,  int rgb2,  int X,  int Y,  int thi,int flg, int flg2,  int koma)
	{
		int athi,  bthi,  cthi,  ethi,  fthi;
		int rate=0;
		
		if ((tenmetu_draw_flg & 255) == 0 || 
		    (all_efe_time[now_buff_no] & 1) == 0) {

			if (!non_draw_flg) {

				// The top-left corner centres the rectangle on (X, Y). When now_sstd is odd, the
				// bottom edge sits on Y instead.
				athi = (X - Haba / 2);
				bthi = (Y - Taka / 2);
				
				if (now_sstd % 2 == 1) {
					bthi = (Y - Taka);
				}
				
				// Plain fills are used when both colours match or flg is 0. flg 0 queues nested
				// outlines, each 2 smaller and 1 further in: Haba=20, Taka=10, thi=3 gives 20x10
				// at (a,b), 18x8 at (a+1,b+1) and 16x6 at (a+2,b+2).
				if (rgb == rgb2 || flg == 0) {
					if (flg == 0) {
						for (cthi = 0; cthi < thi; ++cthi) {
							ethi = (Haba - (cthi * 2));
							fthi = (Taka - (cthi * 2));
							
							if (ethi < 0) {
								break;
							}
							
							request_si_data(ethi, fthi, rgb, athi + cthi, bthi + cthi, 0);
						}
					} else {
						request_si_data(Haba, Taka, rgb, athi, bthi, 1);
					}
				} else {
					// Otherwise flg2 picks a three-stop gradient: 0 is vertical and 1 is
					// horizontal, with rgb in the middle and rgb2 at both ends.
					switch(flg2) {
					case 0:
						fillRectGraY(athi, bthi, athi + Haba, bthi + Taka, rgb2, rgb, rgb2,5);
						break;
					case 1:
						fillRectGraX(athi, bthi, athi + Haba, bthi + Taka, rgb2, rgb, rgb2,5);
						break;
					case 2:
						// Both branches leave rate as the smaller of the two packed colours,
						// compared as whole integers rather than per channel.
						if(rgb<rgb2)
						{
							rate = rgb2 - rgb;
							rate = rgb2 - rate;
						}
						else
						{
							rate = rgb - rgb2;
							rate = rgb -rate;
						}
						fillRectGraY(athi, bthi, athi + Haba, bthi + Taka, rgb, rate, rgb2,5);
						break;
					case 3:
						if(rgb<rgb2)
						{
							rate = rgb2 - rgb;
							rate = rgb2 - rate;
						}
						else
						{
							rate = rgb - rgb2;
							rate = rgb -rate;
						}
						fillRectGraX(athi, bthi, athi + Haba, bthi + Taka, rgb2, rate, rgb,5);
						break;
					}
				}
			}
		}
		
		request_end();
	}
	
	/// <summary>
	/// 画面全体→指定位置へ描画(膨脹スケール)
	/// </summary>
	/// <param name="Haba">Haba.</param>
	/// <param name="Taka">Taka.</param>
	/// <param name="mHaba">M haba.</param>
	/// <param name="mTaka">M taka.</param>
	/// <param name="rgb">Rgb.</param>
	/// <param name="X">X.</param>
	/// <param name="Y">Y.</param>
	/// <param name="thi">Thi.</param>
	/// <param name="flg">Flg.</param>
	/// <param name="koma">Koma.</param>
	private void Play_Ptn_Km(int Haba,  int Taka,  int mHaba,  int mTaka,  int rgb,  int X,  int Y,  int thi,  int flg,  int koma)
	{
		int athi,  bthi,  cthi,  ethi,  fthi;
		
		if ((tenmetu_draw_flg & 255) == 0 || 
		    (all_efe_time[now_buff_no] & 1) == 0) {

			athi = (X - Haba / 2);
			bthi = (Y - Taka / 2);
			
			if (now_sstd % 2 == 1) {
				bthi = (Y - Taka);
			}
			
			// Works like Play_Ptn_Si, but each nested frame shrinks by 1 and the middle size
			// mHaba/mTaka shrinks with it.
			if (flg == 0) {
				for (cthi = 0; cthi < thi; ++cthi) {
					ethi = (Haba - cthi);
					fthi = (Taka - cthi);
					
					if (ethi < 0) {
						break;
					}
					
					if (!non_draw_flg) {
						request_km_data(ethi, fthi, mHaba - cthi, mTaka - cthi, athi + cthi, bthi + cthi, 0, rgb);
					}
				}
			} else {
				if (!non_draw_flg) {
					request_km_data(Haba, Taka, mHaba, mTaka, athi, bthi, 1, rgb);
				}
			}
		}
		
		request_end();
	}

	/// <summary>
	/// 画像毎に設定されているセンター位置へ補正
	/// </summary>
	/// <returns>The standard point.</returns>
	/// <param name="No">No.</param>
	/// <param name="pos">Position.</param>
	/// <param name="idx">Index.</param>
	private int Rtern_Standard_point(short No,  ref short[] pos,  int idx)
	{
		int athi;
		short[] bthi = new short[2];
		
		// idx is 1-based; cthi is the battle slot, with players first and enemies from btl_ply_max
		// on. keep_tag starts at -1, so only a character anchor sets a depth tag.
		int cthi = (idx - 1);
		int ethi = 4096;
		
		int fthi = 0,  gthi = 0,  hthi = 0, ithi = 0;
		
		keep_tag = -1;

		// Enemy types 12 and 25 get the centre anchor when the feet anchor is asked for.
		if (cthi >= btl_ply_max) {
			if (btl_emy_no[cthi - btl_ply_max] == 12
			    || btl_emy_no[cthi - btl_ply_max] == 25) {
				if (No == 3) {
					No--;
				}
			}
		}
		
		if (No == 2 || No == 3) {
			// Bit 16 of btl_chr_flg selects the live positions; otherwise the saved copies are
			// used.
			if ((btl_chr_flg[cthi] & (1 << 16)) != 0) {
				fthi = btl_chr_cen_x[cthi];
				gthi = btl_chr_cen_y[cthi];
				hthi = btl_chr_down_x[cthi];
				ithi = btl_chr_down_y[cthi];
			} else {
				fthi = btl_chr_cen_sav_x[cthi];
				gthi = btl_chr_cen_sav_y[cthi];
				hthi = btl_chr_down_sav_x[cthi];
				ithi = btl_chr_down_sav_y[cthi];
			}
		}
		
		if (No == 2) {
			/* キャラクタ・センター */
			pos[0] += (short)(pos_x_get(cthi, fthi) + btl_chr_move_x[cthi]);
			pos[1] += (short)(gthi + btl_chr_move_y[cthi]);
			

			if (non_chr_mode_flg != true) {
				keep_tag = (short)cthi;
			}
		} else if (No == 3) {
			/* キャラクタ・足元 */
			if (ithi < gthi) {
				// Dividing by 1 leaves gthi, so athi ends up the larger of the down and centre y.
				athi = (ithi + ((gthi - ithi) / 1));
			} else {
				athi = ithi;
			}

			pos[0] += (short)(pos_x_get(cthi, hthi) + btl_chr_move_x[cthi]);
			pos[1] += (short)(athi + btl_chr_move_y[cthi]);

			if (cthi < btl_ply_max) {
				// Players shift further by their height less the y centre of their pattern in
				// ptn_senter_point, which holds two values per pattern counted from 475.
				pos[1] += (short)(btl_chr_height[cthi] - ptn_senter_point[ (btl_ptn_start[scr_hensu[262 + cthi]] -475) * 2 + 1]);

			}


			if (non_chr_mode_flg != true) {
				keep_tag = (short)cthi;
			}
		} else if (No == 4) {
			/* 現在攻撃人・センター */
			pos[0] += (short)(pos_x_get(efe_act_que_idx, btl_chr_cen_sav_x[efe_act_que_idx]) + btl_chr_move_x[efe_act_que_idx]);
			pos[1] += (short)(btl_chr_cen_sav_y[efe_act_que_idx] + btl_chr_move_y[efe_act_que_idx]);
			
			if (non_chr_mode_flg != true) {
				keep_tag = efe_act_que_idx;
			}
		} else if (No == 5) {
			/* 現在攻撃人・足元 */
			if (btl_chr_down_sav_y[efe_act_que_idx] < btl_chr_cen_sav_y[efe_act_que_idx]) {
				// Takes the larger of the saved down and centre y, as for a character's feet.
				athi = btl_chr_down_sav_y[efe_act_que_idx] + ((btl_chr_cen_sav_y[efe_act_que_idx] - btl_chr_down_sav_y[efe_act_que_idx]) / 1);
			} else {
				athi = btl_chr_down_sav_y[efe_act_que_idx];
			}
			
			pos[0] += (short)(pos_x_get(efe_act_que_idx, btl_chr_down_sav_x[efe_act_que_idx]) + btl_chr_move_x[efe_act_que_idx]);
			pos[1] += (short)(athi + btl_chr_move_y[efe_act_que_idx]);
			
			if (non_chr_mode_flg != true) {
				keep_tag = efe_act_que_idx;
			}
		} else {
			/* 画面・センター */
			pos[0] += (short)(SCREEN_WIDTH / 2);
			pos[1] += (short)(SCREEN_HEIGHT / 2);


			// Effects 82 to 84 place the screen anchor 168 further along y.
			if(s_ply_efe_no == 82 || s_ply_efe_no == 83 || s_ply_efe_no ==84)
			{
				pos[1]+=168;
			}
		}
		
		// Returns 4096 on every path; callers store it as a fixed-point scale of 1.0.
		return ethi;
	}
	
	private void MoveDataSet(int read_no, int idx, int next_data, int efe_idx)
	{
		int athi;
		int bthi;
		int cthi;
		int ethi;
		
		short[] fthi = new short[2];
		
		// The low 16 bits of the buffer's effect file number select the table. Each row holds
		// start and end anchor codes at 0 and 1, then 14 values per keyframe idx from column 2.
		ethi = (int)(efe_buff_data_efe_file_no[now_buff_no] & 0xffff);
		
		efe_mov_ani_sstd = ply_mov_data[ethi][read_no][0];
		efe_mov_ani_estd = ply_mov_data[ethi][read_no][1];
		
		efe_mov_ani_Fx = ply_mov_data[ethi][read_no][idx * 14 + 2];
		efe_mov_ani_Fy = ply_mov_data[ethi][read_no][idx * 14 + 3];
		efe_mov_ani_Ex = ply_mov_data[ethi][read_no][idx * 14 + 4];
		efe_mov_ani_Ey = ply_mov_data[ethi][read_no][idx * 14 + 5];
		
		// The speeds keep only their low byte, read as signed, so values above 127 become
		// negative.
		efe_mov_ani_Upx = (sbyte)ply_mov_data[ethi][read_no][idx * 14 + 6];
		efe_mov_ani_Upy = (sbyte)ply_mov_data[ethi][read_no][idx * 14 + 7];
		
		efe_mov_ani_UpStart = ply_mov_data[ethi][read_no][idx * 14 + 8];
		efe_mov_ani_koma = ply_mov_data[ethi][read_no][idx * 14 + 9];
		
		efe_mov_ani_Hang = ply_mov_data[ethi][read_no][idx * 14 + 10];
		efe_mov_ani_Sang = ply_mov_data[ethi][read_no][idx * 14 + 11];
		efe_mov_ani_AngStart = ply_mov_data[ethi][read_no][idx * 14 + 12];
		
		efe_mov_kaiten_ang = ply_mov_data[ethi][read_no][idx * 14 + 13];
		efe_mov_kaiten_Up = ply_mov_data[ethi][read_no][idx * 14 + 14];
		efe_mov_kaiten_KUp = ply_mov_data[ethi][read_no][idx * 14 + 15];
		
		// Positions and speeds are stored at half scale and doubled here.
		efe_mov_ani_Fx *= 2;
		efe_mov_ani_Fy *= 2;
		efe_mov_ani_Ex *= 2;
		efe_mov_ani_Ey *= 2;
		
		efe_mov_ani_Upx *= 2;
		efe_mov_ani_Upy *= 2;
		
		// A nonzero buffer mode anchors each point on its own anchor code. The end point's call is
		// the one that leaves keep_tag set.
		if (efe_buff_data_mode[now_buff_no] != 0) {
			fthi[0] = efe_mov_ani_Fx;
			fthi[1] = efe_mov_ani_Fy;
			
			efe_mov_ani_Fs = (short)Rtern_Standard_point(efe_mov_ani_sstd, ref fthi,  (int)efe_buff_data_mode[now_buff_no]);
			
			efe_mov_ani_Fx = fthi[0];
			efe_mov_ani_Fy = fthi[1];
			
			fthi[0] = efe_mov_ani_Ex;
			fthi[1] = efe_mov_ani_Ey;
			
			efe_mov_ani_Es = (short)Rtern_Standard_point(efe_mov_ani_estd, ref fthi,  (int)efe_buff_data_mode[now_buff_no]);
			
			efe_mov_ani_Ex = fthi[0];
			efe_mov_ani_Ey = fthi[1];

			non_draw_flg = false;
		} else {
			efe_mov_ani_Fs = 4096;
			efe_mov_ani_Es = 4096;
		}
		
		// pmx/pmy keep the direction and athi/bthi the absolute distance.
		athi = (efe_mov_ani_Ex - efe_mov_ani_Fx);
		bthi = (efe_mov_ani_Ey - efe_mov_ani_Fy);
		
		pmx = 1;
		
		if (athi < 0) {
			pmx = -1;
			athi *= -1;
		}
		
		pmy = 1;
		
		if (bthi < 0) {
			pmy = -1;
			bthi *= -1;
		}

		mov_samx = 0;
		mov_samy = 0;
		
		// Collects the acceleration over the frames after UpStart, then turns it into the even
		// share reached at the current frame. Distance 100, Upx 2, koma 6, UpStart 1 gives
		// acceleration 20 and, at frame 3, (100-20)*2/4=40.
		for (cthi = 0; cthi < (efe_mov_ani_koma - efe_mov_ani_UpStart); ++cthi) {
			mov_samx += (short)(efe_mov_ani_Upx * cthi);
			mov_samy += (short)(efe_mov_ani_Upy * cthi);
		}
		
		if ((efe_mov_ani_koma - efe_mov_ani_UpStart) > 1) {
			mov_samx = (short)(((athi - mov_samx) * (efe_ani_cnt[now_buff_no][efe_idx] - efe_mov_ani_UpStart)) / ((efe_mov_ani_koma - efe_mov_ani_UpStart) - 1));
			mov_samy = (short)(((bthi - mov_samy) * (efe_ani_cnt[now_buff_no][efe_idx] - efe_mov_ani_UpStart)) / ((efe_mov_ani_koma - efe_mov_ani_UpStart) - 1));
		} else {
			mov_samx = 0;
			mov_samy = 0;
		}
		
		// Frames before UpStart give a negative share, which is clamped to 0.
		if (mov_samx < 0) {
			mov_samx = 0;
		}
		
		if (mov_samy < 0) {
			mov_samy = 0;
		}
		
		ply_mov_len = ply_mov_size[ethi][read_no];
	}
	
	private void RollDataSet(int read_no, int idx)
	{
		int athi = 0;
		short[] bthi = new short[2];
		
		athi = (int)(efe_buff_data_efe_file_no[now_buff_no] & 0xffff);
		
		// Roll rows hold ply_rol_bun at 0, the anchor code at 1 and 14 values per keyframe from 2.
		// Position, radius and radius speeds are doubled; angles are not.
		ply_rol_bun = ply_rol_data[athi][read_no][0];
		
		efe_rol_ani_sstd = ply_rol_data[athi][read_no][1];
		efe_rol_ani_Fx = ply_rol_data[athi][read_no][idx * 14 + 2];
		efe_rol_ani_Fy = ply_rol_data[athi][read_no][idx * 14 + 3];
		efe_rol_ani_FHan = ply_rol_data[athi][read_no][idx * 14 + 4];
		efe_rol_ani_FKaku = ply_rol_data[athi][read_no][idx * 14 + 5];
		
		efe_rol_ani_UpHan = (sbyte)ply_rol_data[athi][read_no][idx * 14 + 6];
		efe_rol_ani_UpKaku = (sbyte)ply_rol_data[athi][read_no][idx * 14 + 7];
		
		efe_rol_ani_UpKHan = ply_rol_data[athi][read_no][idx * 14 + 8];
		efe_rol_ani_UpKKaku = ply_rol_data[athi][read_no][idx * 14 + 9];
		
		efe_rol_ani_UpHStart = ply_rol_data[athi][read_no][idx * 14 + 10];
		efe_rol_ani_UpKStart = ply_rol_data[athi][read_no][idx * 14 + 11];
		
		efe_rol_ani_koma = (byte)ply_rol_data[athi][read_no][idx * 14 + 12];
		
		efe_rol_kaiten_ang = ply_rol_data[athi][read_no][idx * 14 + 13];
		efe_rol_kaiten_Up = ply_rol_data[athi][read_no][idx * 14 + 14];
		efe_rol_kaiten_KUp = ply_rol_data[athi][read_no][idx * 14 + 15];
		
		efe_rol_ani_Fx *= 2;
		efe_rol_ani_Fy *= 2;
		
		efe_rol_ani_FHan *= 2;
		
		efe_rol_ani_UpHan *= 2;
		efe_rol_ani_UpKHan *= 2;

		// Only the start point is anchored. efe_rol_ani_scale receives the 4096 that
		// Rtern_Standard_point returns.
		if (efe_buff_data_mode[now_buff_no] != 0) {
			bthi[0] = efe_rol_ani_Fx;
			bthi[1] = efe_rol_ani_Fy;
			
			efe_rol_ani_scale = (short)Rtern_Standard_point(efe_rol_ani_sstd, ref bthi,  (int)efe_buff_data_mode[now_buff_no]);
			
			efe_rol_ani_Fx = bthi[0];
			efe_rol_ani_Fy = bthi[1];
		} else {
			efe_rol_ani_scale = 4096;
		}
		
		ply_rol_len = ply_rol_size[athi][read_no];
	}
	
	private void EnDataInit(int en_no, int idx)
	{
		int athi = 0;
		
		athi = (int)(efe_buff_data_efe_file_no[now_buff_no] & 0xffff);
		
		// Ellipse rows hold a flag at 0 and 9 values per keyframe from 1; the byte casts keep only
		// the low 8 bits.
		efe_en_ani_rflg = (byte)ply_en_data[athi][en_no][0];
		
		efe_en_ani_FHan = ply_en_data[athi][en_no][idx * 9 + 1];
		
		efe_en_ani_UpHan = (byte)ply_en_data[athi][en_no][idx * 9 + 2];
		efe_en_ani_UpKHan = (byte)ply_en_data[athi][en_no][idx * 9 + 3];
		
		efe_en_ani_Thi = (byte)ply_en_data[athi][en_no][idx * 9 + 4];
		
		efe_en_ani_R = (byte)ply_en_data[athi][en_no][idx * 9 + 5];
		efe_en_ani_G = (byte)ply_en_data[athi][en_no][idx * 9 + 6];
		efe_en_ani_B = (byte)ply_en_data[athi][en_no][idx * 9 + 7];
		
		efe_en_ani_koma = (byte)ply_en_data[athi][en_no][idx * 9 + 8];
		
		efe_en_ani_nflg = (byte)ply_en_data[athi][en_no][idx * 9 + 9];
		
		ply_en_len = ply_en_size[athi][en_no];
	}
	
	private void SiDataInit(int si_no, int idx)
	{
		int athi = 0;
		
		athi = (int)(efe_buff_data_efe_file_no[now_buff_no] & 0xffff);
		
		// Rectangle rows hold 15 values per keyframe from column 1, including two colours and
		// gflg. UpSoku is cast to byte, so set_si_data never sees it negative.
		efe_si_ani_rflg = (byte)ply_si_data[athi][si_no][0];
		
		efe_si_ani_FHaba = ply_si_data[athi][si_no][idx * 15 + 1];
		efe_si_ani_FTaka = ply_si_data[athi][si_no][idx * 15 + 2];
		efe_si_ani_EHaba = ply_si_data[athi][si_no][idx * 15 + 3];
		efe_si_ani_ETaka = ply_si_data[athi][si_no][idx * 15 + 4];
		efe_si_ani_UpSoku = (byte)ply_si_data[athi][si_no][idx * 15 + 5];
		
		efe_si_ani_Thi = (byte)ply_si_data[athi][si_no][idx * 15 + 6];
		
		efe_si_ani_R1 = (byte)ply_si_data[athi][si_no][idx * 15 + 7];
		efe_si_ani_G1 = (byte)ply_si_data[athi][si_no][idx * 15 + 8];
		efe_si_ani_B1 = (byte)ply_si_data[athi][si_no][idx * 15 + 9];
		
		efe_si_ani_R2 = (byte)ply_si_data[athi][si_no][idx * 15 + 10];
		efe_si_ani_G2 = (byte)ply_si_data[athi][si_no][idx * 15 + 11];
		efe_si_ani_B2 = (byte)ply_si_data[athi][si_no][idx * 15 + 12];
		efe_si_ani_gflg = (byte)ply_si_data[athi][si_no][idx * 15 + 13];
		
		efe_si_ani_koma = (byte)ply_si_data[athi][si_no][idx * 15 + 14];
		
		efe_si_ani_nflg = (byte)ply_si_data[athi][si_no][idx * 15 + 15];
		
		ply_si_len = ply_si_size[athi][si_no];
	}
	
	private void KmDataInit(int km_no, int idx)
	{
		int athi = 0;
		
		athi = (int)(efe_buff_data_efe_file_no[now_buff_no] & 0xffff);
		
		// Scaled-frame rows hold 13 values per keyframe from column 1, with start, middle and end
		// sizes.
		efe_km_ani_rflg = (byte)ply_km_data[athi][km_no][0];
		
		efe_km_ani_FHaba = ply_km_data[athi][km_no][idx * 13 + 1];
		efe_km_ani_FTaka = ply_km_data[athi][km_no][idx * 13 + 2];
		efe_km_ani_MHaba = ply_km_data[athi][km_no][idx * 13 + 3];
		efe_km_ani_MTaka = ply_km_data[athi][km_no][idx * 13 + 4];
		efe_km_ani_EHaba = ply_km_data[athi][km_no][idx * 13 + 5];
		efe_km_ani_ETaka = ply_km_data[athi][km_no][idx * 13 + 6];
		efe_km_ani_UpSoku = (byte)ply_km_data[athi][km_no][idx * 13 + 7];
		
		efe_km_ani_Thi = (byte)ply_km_data[athi][km_no][idx * 13 + 8];

		efe_km_ani_R1 = (byte)ply_km_data[athi][km_no][idx * 13 + 9];
		efe_km_ani_G1 = (byte)ply_km_data[athi][km_no][idx * 13 + 10];
		efe_km_ani_B1 = (byte)ply_km_data[athi][km_no][idx * 13 + 11];
		
		efe_km_ani_koma = (byte)ply_km_data[athi][km_no][idx * 13 + 12];
		
		efe_km_ani_nflg = (byte)ply_km_data[athi][km_no][idx * 13 + 13];
		
		ply_km_len = ply_km_size[athi][km_no];
	}
}

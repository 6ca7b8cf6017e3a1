/*
 * Plays scripted effects and queues and draws the simple shapes those effects request, all on
 * shared fields of the partial class. play_effect resets the image and animation state, then steps
 * through an effect's script with EfeDataSet until it returns a non-positive index, and
 * efe_act_end_chk and efe_end_check then decide whether buffer slot now_buff_no is finished.
 * effect_request sends numbers from 320 up to ani_link_req's chained table and the rest straight
 * to efe_req, while one_draw_efe_no_set and one_draw_efe_chk keep a ten-slot list so that marked
 * chain entries are requested once. draw_req_effect walks the 100-entry req_chk_buff and hands
 * each entry to the image, rectangle, line-group, circle or rounded-rectangle queue, setting an
 * entry to -1 once it is drawn. The draw_*_3d helpers share draw_3d_flg: they call i3d_flush
 * before switching to plain 2D calls, and they set alpha_mode back to 0 after every shape.
 */
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour
{

	private void play_effect( short ply_efe_no, int x, int y ) {

		// The script cursor starts at index 0, and each EfeDataSet call returns the index to
		// process next.
		short		next_no = 0;

        s_ply_efe_no = ply_efe_no;

        // Rotation, alpha and flip start at 0 and scale at 100, so each effect starts from neutral
        // image settings rather than those left by the previous one.
        img_kaiten_ang = 0;
		img_alpha_level = 0;
		img_hanten_mode = 0;
		img_scale_level = 100;

		// In spr_turn, 4096 cancels the >>12 shift, so these values mean no extra scaling: with
		// dis 10, (dis * 4096) >> 12 is still 10.
		efe_mov_ani_scale = 4096;
		efe_rol_ani_scale = 4096;

		oku_flg = 0;


		non_draw_flg = false;
		// The effect is tied to the action-queue position saved in btl_act_save.
		efe_act_que_idx = btl_act_save;


		chk_efe_chr( ply_efe_no );

		// The loop runs until EfeDataSet returns 0 or less, so the whole remaining script is
		// processed within this one call.
		while( true ) {

			// keep_efe_idx holds the index being processed before EfeDataSet moves the cursor on.
			keep_efe_idx = next_no;
			roll_bun_data_flg = false;
			// The arguments -1, -1 are passed on every step, and the result is cast to short to
			// match next_no.
			next_no = (short)EfeDataSet( ply_efe_no, next_no, x, y, -1, -1 );

			// Any non-positive result ends playback. 0 only runs efe_act_end_chk, -1 can mark the
			// slot ended, and -2 can also reset the slot's animation state.
			if( next_no <= 0 ) {

				// This runs before efe_end_check, so entries that have no pending command of the
				// listed kinds are already marked 0xff when the end test runs.
				efe_act_end_chk(  );
					
				if(next_no==-1)
				{
					if( efe_end_check() == 1 )
					{		// えA丹井升心丹太匹
						// When efe_end_check reports 1, the current buffer slot is flagged as
						// finished.
						efe_buff_data_end_flg[now_buff_no] = 1;
					}
				}
				else if(next_no==-2)
				{
					// The -2 result also clears the counters and indexes of all 41 animation
					// entries, sets the end index to -1, and zeroes the wait and shake counters,
					// so the slot can start again from a clean state.
					if( efe_end_check() == 1 )
					{		// えA丹井升心丹太匹
						
						// 蝶蕊ゐ垢褞諷褙蟀
						for( int j = 0; j < 150; j++ )
						{
							for( int i = 0; i < 41; i++ )
							{
								efe_ani_cnt[now_buff_no][i] = 0;
								efe_ani_idx[now_buff_no][i] = 0;
							}
							efe_buff_data_efe_ani_end_idx[now_buff_no] = -1;
							efe_buff_data_wait_cnt[now_buff_no] = 0;
							
							efe_buff_data_shake_cnt[now_buff_no] = 0;
						}
					}
				}

				// The loop ends here on every non-positive result, whichever branch ran.
				break;
			}
		}
	}


	//------------------------------------------------
	// えAγ心えA輛甲acts
	//------------------------------------------------
	private void efe_act_end_chk(  ){
		
		// Scans the current effect's commands, up to its length in ply_efe_size, that are not yet
		// finished (animation index low byte not 0xff). It looks for one whose high byte is 0x01,
		// 0x02, 0x06 or 0x12. If none exists, every entry is marked finished and the shake state
		// is cleared.
		int		i = 0;
		int		next_ref = 0;
		int		end_pat_ref = 0;
		short	wk ;

		for( i=0;i<ply_efe_size[efe_buff_data_efe_file_no[now_buff_no]][efe_buff_data_efe_no[now_buff_no]];i++ ) {

			// A low byte of 0xff marks a finished entry, for example 0x01ff counts as finished, so
			// only live entries are tested.
			if( ( efe_ani_idx[now_buff_no][i] & 0xff ) != 0xff ) {

				wk = ply_efe_data[efe_buff_data_efe_file_no[now_buff_no]][efe_buff_data_efe_no[now_buff_no]][i];
				// The command's high byte decides the match. For example wk = 0x0605 masks to
				// 0x0600 and counts, while 0x0305 masks to 0x0300 and does not.
				if( (wk&0xff00)==0x0100 || (wk&0xff00)==0x0600 || (wk&0xff00)==0x1200 || (wk&0xff00)==0x0200) {
					// end_pat_ref works as a yes/no flag, because the loop stops at the first
					// match.
					end_pat_ref ++;
					break;
				}
			}
		}

		// Nothing pending is left, so all entries are forced to 0xff and back_shake and the slot's
		// shake counter are cleared.
		if( end_pat_ref == 0 ) {

			for( i=0;i<ply_efe_size[efe_buff_data_efe_file_no[now_buff_no]][efe_buff_data_efe_no[now_buff_no]];i++ ) {
				
				efe_ani_idx[now_buff_no][i] = 0xff;
			}

			back_shake = false;
			efe_buff_data_shake_cnt[now_buff_no] = 0;
		}
	}


	//------------------------------------------------
	// えAγ心えA輛只徹(曰簿氏イ氏及繖)
	//------------------------------------------------
	private int efe_end_pat_chk( int idx ){
		
		// Like efe_act_end_chk, but it scans from idx onward and ignores the finished marks while
		// scanning. It returns 1 only if a command of the listed kinds exists at or after idx and
		// that command's own entry is not finished.
		int		i = 0;
		int		next_ref = 0;
		int		end_pat_ref = 0;
		short	wk ;

		// When the loop breaks, i is left on the matching command, and the check after the loop
		// reads that same position.
		for( i=idx;i<ply_efe_size[efe_buff_data_efe_file_no[now_buff_no]][efe_buff_data_efe_no[now_buff_no]];i++ ) {

				wk = ply_efe_data[efe_buff_data_efe_file_no[now_buff_no]][efe_buff_data_efe_no[now_buff_no]][i];
				if( (wk&0xff00)==0x0100 || (wk&0xff00)==0x0600 || (wk&0xff00)==0x1200 || (wk&0xff00)==0x0200) {
					end_pat_ref ++;
					break;
				}
		}

		// りκ卞褙毛赱皇天云允
		if( end_pat_ref != 0 && ( efe_ani_idx[now_buff_no][i] & 0xff ) != 0xff ) {

			// If nothing matched, end_pat_ref is 0 and the && stops before efe_ani_idx is indexed
			// with i equal to the effect length.
			return 1;
		}

		return 0;
	}

	//------------------------------------------------
	// 綱橾どゆ勾わ輪{"R+15+G+12"赱橢卞褙｝
	//------------------------------------------------
	private int RGB( int r, int g, int b ){

		// Packs three 8-bit channels as 0xRRGGBB. For example, RGB(0x12, 0x34, 0x56) gives
		// 0x123456, and inputs above 255 keep only their low byte, so 256 becomes 0.
		return (r&0xff)<<16 | (g&0xff)<<8 | (b&0xff);
	}

	// ------------------------------------------------
	// yぞなし薪及x:yぞガ醫
	private void spr_turn( int dis, int ang ) {

		// Turns a distance and an angle into x/y offsets. The sin/cos results are treated as
		// scaled by 65536 and the rotation scale as 4096 = 1. For example, cos 65536, dis 10 and
		// scale 4096 give (65536 * 10 * 4096 >> 12) / 65536 = 10. The long scale makes the last
		// product 64-bit, and the shift runs after all the multiplications.
		long	scale = efe_rol_ani_scale;

		spr_turn_x = (short)( ( cos_get( (short)ang ) * dis * scale>>12 )/65536 );
		spr_turn_y = (short)( ( sin_get( (short)ang ) * dis * scale>>12 )/65536 );
		
	}

	//------------------------------------------------
	// 九車化允反涴
	private static void spr_rotate( int rt, int cx, int cy, ref int[] pos) {
		// Rotates pos in place about (cx, cy) by rt degrees after bringing rt into 0..359. The
		// sign of rt is flipped when pmx and pmy are both non-negative or both negative, which
		// mirrors the turning direction with the sprite's orientation.
		int		sn, cs;

		while( rt >= 360 )	rt -= 360;
		while( rt < 0 )		rt += 360;

		if( pmy >= 0 ) {

			if( pmx < 0 ) {

				rt = rt;
			}
			else {

				rt = -rt;
			}
		}
		else  {

			if( pmx >= 0 ) {
				rt = rt;
			}
			else {
				rt = -rt;
			}
		}

		// The sine and cosine values are used as fixed point over 65536. Each term is divided on
		// its own, so every term truncates toward zero before the sum.
		sn = sin_get( rt );
		cs = cos_get( rt );

		// Coordinates are first made relative to the pivot. With sn 65536 and cs 0, point (10, 0)
		// about (0, 0) becomes (0, 10).
		int		work_pos_x = pos[0] - cx;
		int		work_pos_y = pos[1] - cy;

		pos[0] = (int)( ( work_pos_x * cs/65536)
						- ( work_pos_y * sn/65536)
						+ cx );
		pos[1] = (int)( ( work_pos_x * sn/65536)
						+ ( work_pos_y * cs/65536)
						+ cy );
	}
	
	//------------------------------------------------
	// 2反涴
	//------------------------------------------------
	private static void spr_rotate2( int rt, int cx, int cy, int[] pos) {
		// Same rotation as spr_rotate, but the angle is not normalised and not mirrored, so the
		// caller must pass the angle it wants. draw_line_3d normalises it before calling.
		int		sn, cs;

		sn = sin_get( rt );
		cs = cos_get( rt );

		int		work_pos_x = pos[0] - cx;
		int		work_pos_y = pos[1] - cy;

		pos[0] = (int)( ( work_pos_x*cs/65536)
						- ( work_pos_y*sn/65536)
						+ cx );
		pos[1] = (int)( ( work_pos_x*sn/65536)
						+ ( work_pos_y*cs/65536)
						+ cy );
	}
	
	//------------------------------------------------
	// 巨豌xy丐卞薄心ㄨ闊允
	//------------------------------------------------
	private void set_mov_xy( ref int[] pos, int ux, int uy) {

		// Applies an offset in the facing direction. A negative pmx or pmy reverses that axis, so
		// ux = 5 moves x by -5 when pmx < 0.
		if( pmx < 0 ) {
			pos[0] -= ux;
		}
		else {
			pos[0] += ux;
		}

		if( pmy < 0 ) {
			pos[1] -= uy;
		}
		else {
			pos[1] += uy;
		}
	}
	
	//------------------------------------------------
	// えA輛甲
	//------------------------------------------------
	private int effect_request( int efe_no, int x, int y, int mode, int wait ) {

		// The camera index and time are reset on every request, before the request is routed.
		efe_cam_idx = -1;
		efe_cam_time = 2;

		// Numbers from 320 up are chained animations. ani_link_req subtracts 320 to pick its table
		// row, so 320 is row 0.
		if( efe_no >=320 )
		{
			return ani_link_req( efe_no, x, y, mode, wait );
		}
		
		// The return value is whatever efe_req or ani_link_req returns.
		return efe_req( 0, efe_no, x, y, mode, wait, 0 );
	}

	//------------------------------------------------
	// 匹方えA井升は
	//------------------------------------------------
	private void draw_req_effect( int mode , int z_mode) {

		int		i;

		// The clip is reset once, so every queued shape is drawn with the same clip.
		reset_clip(  );

		// Slots are visited in index order 0..99, which sets the order in which queued shapes are
		// drawn.
		for( i=0;i<100;i++ ) {
			draw_req_effect_sub( mode, z_mode, i );
		}
	}
	//------------------------------------------------
	// 匹方えA井升は靜
	//------------------------------------------------
	private void draw_req_effect_sub( int mode , int z_mode, int idx) {
		
		int		i,wk;
		int		req_ref = 0;
		
		i = idx;

		// Column 0 holds the kind (0 image, 1 si, 2 line group, 3 en, 4 km) and -1 means empty.
		// Column 1 holds the row in that kind's own queue.
		if( req_chk_buff[i][0] != -1 ) {
			
			wk = req_chk_buff[i][1];
			
			if( req_chk_buff[i][0] == 0 ) {
				if( img_req_data[wk][0] != -1 && img_req_data[wk][4] <= mode ) {
					// && binds tighter than ||, so an entry is drawn when its z equals z_mode, or
					// when its z is lower and z_mode is 20 or more. For example, z 5 is drawn at
					// z_mode 20 but not at z_mode 10.
					if(img_req_data[wk][3] < z_mode && z_mode >= 20 || img_req_data[wk][3] == z_mode ) {
						// Every queued kind adds btl_scr_ofs_x to its x position, so all of them
						// scroll with the battle screen.
						drawTex3D_old(
										img_req_data[wk][0],
										img_req_data[wk][1] + btl_scr_ofs_x,
										img_req_data[wk][2],
										img_req_data[wk][3],
										img_req_data[wk][4],
										img_req_data[wk][5],
										img_req_data[wk][6],
										img_req_data[wk][7] );
						// Images numbered 475 to 528 also draw through draw_wep after a flush.
						// When column 7 is 1, trans_mode 4 is used, and trans_mode is set back to
						// 0 afterwards.
						if( img_req_data[wk][0] >= 475 && img_req_data[wk][0] < 529 ) {
							if( img_req_data[wk][7] == 1 ) {
								trans_mode = 4;
							}
							i3d_flush( );
							draw_wep( img_req_data[wk][0],
									img_req_data[wk][1]+btl_scr_ofs_x,
									img_req_data[wk][2],
									img_req_data[wk][6] );
							trans_mode = 0;
						}

						// The image row is cleared once drawn, so each request is drawn only once.
						request_img_data_clear( ref img_req_data, wk, 100, 8 );
						req_ref = 1;
					}
				}
			}
			else if( req_chk_buff[i][0] == 1 ) {
				// Column 8 (the fill flag) also serves as the occupied marker, and column 9
				// (alpha) must not exceed mode.
				if( si_req_data[wk][8] != -1 && si_req_data[wk][9] <= mode ) {
					if(si_req_data[wk][7] < z_mode && z_mode >= 20 || si_req_data[wk][7] == z_mode ) {
						// Column 10 scales width and height, and x/y shift by half the lost size
						// so the shape stays centred. With width 100 and scale 50, x moves right
						// by 50 - 25 = 25 and the width is 50. Colour is packed like RGB but
						// masked with 0xffff, so only inputs of 0..255 land cleanly in one byte
						// each.
						draw_sikaku_3d(
										si_req_data[wk][5]+(si_req_data[wk][0]>>1)-((si_req_data[wk][0]>>1)*si_req_data[wk][10]/100)+btl_scr_ofs_x,
										si_req_data[wk][6]+(si_req_data[wk][1]>>1)-((si_req_data[wk][1]>>1)*si_req_data[wk][10]/100),
										si_req_data[wk][7],
										si_req_data[wk][0]*si_req_data[wk][10]/100,
										si_req_data[wk][1]*si_req_data[wk][10]/100,
										((si_req_data[wk][2]&0xffff)<<16 | (si_req_data[wk][3]&0xffff)<<8 | si_req_data[wk][4] & 0xffff),
										si_req_data[wk][8],
										si_req_data[wk][9],
										si_req_data[wk][11] );

						request_img_data_clear( ref si_req_data, wk, 64, 12 );
						req_ref = 1;
					}
				}
			}
			else if( req_chk_buff[i][0] == 2 ) {
				// For a line group, column 1 selects a li_chk_buff row listing up to 100
				// li_req_data lines, plus a li_other_data row that holds the group's colour (0-2),
				// alpha (3), scale (4) and angle (5).
				int		li_other_ref = 0;

				li_other_ref = req_chk_buff[i][1];

				for( wk=0;wk<100;wk++ ) {
					
					if( li_chk_buff[li_other_ref][wk] != -1 ) {
						
						if( li_req_data[li_chk_buff[li_other_ref][wk]][0] != -1 ) {
							if( li_other_data[li_other_ref][3] <= mode ) {
								if(li_req_data[li_chk_buff[li_other_ref][wk]][4] < z_mode && z_mode >= 20 || li_req_data[li_chk_buff[li_other_ref][wk]][4] == z_mode ) {
									// Half of each span is used to shrink the line about its
									// midpoint. For 0..100 at scale 50, x_dis is 50, so the ends
									// move to 25 and 75.
									int		x_dis = ( li_req_data[li_chk_buff[li_other_ref][wk]][2] - li_req_data[li_chk_buff[li_other_ref][wk]][0] )>>1;
									int		y_dis = ( li_req_data[li_chk_buff[li_other_ref][wk]][3] - li_req_data[li_chk_buff[li_other_ref][wk]][1] )>>1;
									draw_line_3d(
												li_req_data[li_chk_buff[li_other_ref][wk]][0]+x_dis-x_dis*li_other_data[li_other_ref][4]/100+btl_scr_ofs_x,
												li_req_data[li_chk_buff[li_other_ref][wk]][1]+y_dis-y_dis*li_other_data[li_other_ref][4]/100,
												li_req_data[li_chk_buff[li_other_ref][wk]][2]-x_dis+x_dis*li_other_data[li_other_ref][4]/100+btl_scr_ofs_x,
												li_req_data[li_chk_buff[li_other_ref][wk]][3]-y_dis+y_dis*li_other_data[li_other_ref][4]/100,
												li_req_data[li_chk_buff[li_other_ref][wk]][4],
												((li_other_data[li_other_ref][0]&0xffff)<<16 | (li_other_data[li_other_ref][1]&0xffff)<<8 | li_other_data[li_other_ref][2] & 0xffff),
												li_other_data[li_other_ref][3],
												li_other_data[li_other_ref][5] );
									// Each line is cleared as it is drawn, while lines that fail
									// the z test stay queued.
									request_img_data_clear( ref li_req_data, li_chk_buff[li_other_ref][wk], 100, 5 );
									req_ref = 1;
								}
							}
						}
					}
				}
				// The group's index list is cleared once any of its lines has been drawn, even if
				// others were skipped. li_other_data is not cleared here.
				if( req_ref != 0 ) {
					request_img_data_clear( ref li_chk_buff, li_other_ref, 90, 100 );
				}
			}
			else if( req_chk_buff[i][0] == 3 ) {
				// Column 5 (the fill flag) is the occupied marker and column 9 is alpha. Column 10
				// scales both radii, while the centre in columns 2/3 does not move.
				if( en_req_data[wk][5] != -1 && en_req_data[wk][9] <= mode ) {
					if( en_req_data[wk][4] < z_mode && z_mode >= 20 || en_req_data[wk][4] == z_mode ) {
					draw_circle_3d( en_req_data[wk][0]*en_req_data[wk][10]/100,
									en_req_data[wk][1]*en_req_data[wk][10]/100,
									en_req_data[wk][2]+btl_scr_ofs_x,
									en_req_data[wk][3],
									en_req_data[wk][4],
									((en_req_data[wk][6]&0xffff)<<16 | (en_req_data[wk][7]&0xffff)<<8 | en_req_data[wk][8] & 0xffff),
									en_req_data[wk][5],
									en_req_data[wk][9] );

						request_img_data_clear( ref en_req_data, wk, 30, 11 );
						req_ref = 1;
					}
				}
			}
			else if( req_chk_buff[i][0] == 4 ) {
				// Column 0 (width) is the occupied marker and column 11 is alpha. Column 12 scales
				// the width, height and both corner radii, and x/y are shifted to keep the shape
				// centred.
				if( km_req_data[wk][0] != -1 && km_req_data[wk][11] <= mode) {
					if( km_req_data[wk][6] < z_mode && z_mode >= 20 || km_req_data[wk][6] == z_mode ) {					
						draw_kadomaru_3d( 	km_req_data[wk][0]*km_req_data[wk][12]/100,
											km_req_data[wk][1]*km_req_data[wk][12]/100,
											km_req_data[wk][2]*km_req_data[wk][12]/100,
											km_req_data[wk][3]*km_req_data[wk][12]/100,
											km_req_data[wk][4]+(km_req_data[wk][0]>>1) - (km_req_data[wk][0]>>1)*km_req_data[wk][12]/100+btl_scr_ofs_x,
											km_req_data[wk][5]+(km_req_data[wk][1]>>1) - (km_req_data[wk][1]>>1)*km_req_data[wk][12]/100,
											km_req_data[wk][6],
											((km_req_data[wk][8]&0xffff)<<16 | (km_req_data[wk][9]&0xffff)<<8 | km_req_data[wk][10] & 0xffff),
											km_req_data[wk][7],
											km_req_data[wk][11] );
						request_img_data_clear( ref km_req_data, wk, 10, 13 );
						req_ref = 1;
					}
				}
			}
			// A dispatch slot is freed only after something was drawn, so entries skipped for mode
			// or z stay queued for a later call.
			if( req_ref != 0 ) {
				request_img_data_clear( ref req_chk_buff, i, 100, 2 );
			}
			
			req_ref = 0;
		}
	}
	
	//------------------------------------------------
	// 匹方えA輛甲及瘍儀勾反摟餅
	//------------------------------------------------
	private void request_data_reset(  ) {

		// Each call passes the row and column counts of its own queue. These must match the array
		// sizes, or the clear runs past them.
		request_img_data_clear( ref img_req_data, -1, 100, 8 );
		request_img_data_clear( ref si_req_data, -1, 64, 12 );
		request_img_data_clear( ref req_chk_buff, -1, 100, 2 );
		request_img_data_clear( ref en_req_data, -1, 30, 11 );
		request_img_data_clear( ref li_req_data, -1, 100, 5 );
		request_img_data_clear( ref li_chk_buff, -1, 90, 100 );
		request_img_data_clear( ref li_other_data, -1, 90, 6 );
		request_img_data_clear( ref km_req_data, -1, 10, 13 );

	}
	
	//------------------------------------------------
	// 恙儀しの井升奶件瘍
	//------------------------------------------------
	private void request_img_data_clear( ref short[][] req_data, int idx, int req_max, int data_max ) {

		// Index -1 clears every row. Any other index clears one row. -1 in every column is the
		// empty state that draw_req_effect_sub checks for.
		int		w,j;

		if( idx == -1 )		// 井升氏允月
		{
			for( w=0;w<req_max;w++ )
			{
				for( j=0;j<data_max;j++ )
				{
					req_data[w][j] = -1;
				}
			}
		}
		else					// 氏天及午丞分か及しの
		{
			for( j=0;j<data_max;j++ )
			{
				req_data[idx][j] = -1;
			}
		}
	}

	//------------------------------------------------
	//3D化允凶輝及
	//------------------------------------------------
	private void draw_sikaku_3d( int x, int y, int z, int w, int h, int color, int nflg, int alpha, int ang ) {

		// Alpha 2 selects alpha_mode 1 and alpha 3 selects alpha_mode 2. Other non-zero values
		// keep the current alpha_mode and still take the translucent path.
		if( alpha == 2 ) {
			alpha_mode = 1;
		}
		else if( alpha == 3 )	{
			alpha_mode = 2;
		}

		// A non-zero nflg fills the shape, and zero draws only the outline.
		if( nflg != 0 ) {
			if( alpha != 0 ) {

				// The translucent and rotated paths set draw_3d_flg, so the next plain 2D draw
				// knows to flush first.
				fillRectHalfAng( x, y, z, w, h, color, ang );

				draw_3d_flg = true;
			}
			else {

				setColor( color );

				// An opaque rectangle with no angle uses the plain 2D calls, and pending 3D output
				// is flushed once before them.
				if( ang == 0 ) {
					if( draw_3d_flg ) {
						i3d_flush(  );
						draw_3d_flg = false;
					}

					fillRect( x, y, w, h );
				}
				else {

					fillRectPolyAng( x, y, z, w, h, color, 0, ang );

					draw_3d_flg = true;
				}
			}
		}
		else
		{
			if( alpha != 0 ) {

				drawRectHalf( x, y, z, w, h, color, ang );

				draw_3d_flg = true;
			}
			else {

				setColor( color );

				if( ang == 0 ) {
					if( draw_3d_flg ) {
						i3d_flush(  );
						draw_3d_flg = false;
					}

					drawRect( x, y, w, h );
				}
				else {

					drawRectPolyAng( x, y, z, w, h, color, 0, ang );

					draw_3d_flg = true;
				}
			}
		}
		
		// alpha_mode is set back to 0 so it does not carry over to later draws.
		alpha_mode = 0;
	}
	
	//------------------------------------------------
	//3D化軒芸凶輝及
	//------------------------------------------------
	private void draw_circle_3d( int rx, int ry, int cen_x, int cen_y, int z, int color, int nflg, int alpha ) {

		// circle_add_ang is set on every call, so a value left by other code does not affect these
		// circles.
		circle_add_ang = 18;

		if( alpha == 2 ) {
			alpha_mode = 1;
		}
		else if( alpha == 3 )	{
			alpha_mode = 2;
		}

		if( nflg != 0 ) {
			if( alpha != 0 ) {
				// The angle range 0 to 359 draws a full circle or ellipse with radii rx and ry.
				fillCircleHalf( rx, ry, cen_x, cen_y, z, color, 0, 359 );

				draw_3d_flg = true;
			}
			else {

				if( draw_3d_flg ) {
					i3d_flush(  );
					draw_3d_flg = false;
				}

				setColor( color );

				fillCircle( cen_x, cen_y, rx, ry );
			}
		}
		else
		{
			if( alpha != 0 ) {
				drawCircleHalf( rx, ry, cen_x, cen_y, z, color, 0, 359 );

				draw_3d_flg = true;
			}
			else {

				if( draw_3d_flg ) {
					i3d_flush(  );
					draw_3d_flg = false;
				}

				setColor( color );

				drawCircle( cen_x, cen_y, rx, ry );
			}
		}
		
		alpha_mode = 0;
	}
	
	//------------------------------------------------
	//3D化曰疹凶輝及
	//------------------------------------------------
	private void draw_kadomaru_3d( int w, int h, int rw, int rh, int x, int y, int z, int color, int nflg, int alpha ) {

		// Follows draw_circle_3d, but the translucent calls take (w, h, rw, rh, x, y, z, color),
		// while the 2D calls take (x, y, w, h, rw, rh).
		circle_add_ang = 18;

		if( alpha == 2 ) {
			alpha_mode = 1;
		}
		else if( alpha == 3 )	{
			alpha_mode = 2;
		}

		if( nflg != 0 ) {
			if( alpha != 0 ) {
				fillRoundRectHalf( w, h, rw, rh, x, y, z, color );

				draw_3d_flg = true;
			}
			else {

				if( draw_3d_flg ) {
					i3d_flush(  );
					draw_3d_flg = false;
				}

				setColor( color );

				fillRoundRect( x, y, w, h, rw, rh );
			}
		}
		else
		{
			if( alpha != 0 ) {
				drawRoundRectHalf( w, h, rw, rh, x, y, z, color );

				draw_3d_flg = true;
			}
			else {

				if( draw_3d_flg ) {
					i3d_flush(  );
					draw_3d_flg = false;
				}

				setColor( color );

				drawRoundRect( x, y, w, h, rw, rh );
			}
		}
		
		alpha_mode = 0;
	}
	
	//------------------------------------------------
	//3D化斥凶輝及
	//------------------------------------------------
	private void draw_line_3d( int x, int y, int x2, int y2, int z, int color, int alpha, int ang ) {

		// When ang is non-zero, both endpoints are rotated about the line's midpoint before
		// drawing. For (0,0)-(100,0), the pivot is (50,0).
		int[] ang_pos = new int[2];

		if( ang != 0 ) {

			while( ang >= 360 )	ang -= 360;
			while( ang < 0 )  	ang += 360;

			int		cx = x + ((x2-x)>>1);
			int		cy = y + ((y2-y)>>1);

			ang_pos[0] = x;
			ang_pos[1] = y;

			spr_rotate2( ang, cx, cy, ang_pos );

			x = ang_pos[0];
			y = ang_pos[1];

			ang_pos[0] = x2;
			ang_pos[1] = y2;

			spr_rotate2( ang, cx, cy, ang_pos );

			x2 = ang_pos[0];
			y2 = ang_pos[1];
		}
		
		if( alpha == 2 ) {
			alpha_mode = 1;
		}
		else if( alpha == 3 )	{
			alpha_mode = 2;
		}

		// Lines have no fill flag. Alpha alone chooses between the translucent 3D call and the
		// plain 2D line.
		if( alpha != 0 ) {

			drawLineHalf( x, y, x2, y2, z, color );

			draw_3d_flg = true;
		}
		else {

			if( draw_3d_flg ) {
				i3d_flush(  );
				draw_3d_flg = false;
			}

			setColor( color );

			drawLine( x, y, x2, y2 );
		}

		alpha_mode = 0;
	}
	
	//------------------------------------------------
	// えAγ心ㄛ氏護卅
	//------------------------------------------------
	private void effect_work_init(  ) {
		
		// Effect buffers are reset first, then every request queue is emptied.
		efe_all_reset( 0, 0 );
		
		request_data_reset(  );
	}
	
	//------------------------------------------------
	// 井升もf及えA及木匹弁及卅
	//------------------------------------------------
	private void one_draw_efe_no_set( int no, int wait ) {

		// Records (no, wait) in the first free slot of ten, where a free slot has -1 in column 0.
		// When all ten are taken, nothing is recorded.
		int		i;
	
		for( i=0;i<10;i++ ) {
			
			if( one_draw_efe_idx[i][0] == -1 ) {
				
				one_draw_efe_idx[i][0] = (short)no;
				one_draw_efe_idx[i][1] = (short)wait;
				break;
			}
		}
	}


	
	//------------------------------------------------
	// えAれ氏井厄及儕勾
	//------------------------------------------------
	private int one_draw_efe_chk( int no, int wait ) {
		
		// Returns 1 when the exact (no, wait) pair has been recorded, otherwise 0.
		int		i;
		int		work = 0;
	
		for( i=0;i<10;i++ ) {
			
			if( one_draw_efe_idx[i][0] == no && one_draw_efe_idx[i][1] == wait ) {
				work = 1;
				break;
			}
		}

		return work;
	}
	
	//------------------------------------------------
	// えA及爛鄭F丞つ　心えA輛甲
	//------------------------------------------------
	private int ani_link_req( int ani_no, int x, int y, int mode, int wait ) {

		// Requests each effect of a chained animation with its own delay. The result of the last
		// efe_req made is returned, or -1 when none was made.
		int i;
		int		req_ref = -1;
		int		efe_no;
		int[] efe_pos = new int[2];
		
		// えAぞ及  (弘渦二楮及中井毛う月おうたtだえAぜゆ穴えAぺ)

		short[][] efe_req_data = {
			
				new short[]{   9,     0,     0,    16,    -1 },
				new short[]{  -1 },
				new short[]{   9,     0,    13,     3,     0,     6,    14,     6,    -1 },
				new short[]{  15,     0,    17,    20,    11,    29,    -1 },
				new short[]{ -18,     0,  -180,     5,   -16,    10,    -1 },
				new short[]{  19,     0,    16,     3,    -1 },
				new short[]{  -1 },
				new short[]{  -1 },
				new short[]{  -1 },
				new short[]{  -1 },
				new short[]{  -1 },
				new short[]{-181,     0,   -28,     4,    29,    19,    -1 },
				new short[]{  -1 },
				new short[]{ -32,     0,    31,     0,    33,    10,    -1 },
				new short[]{ 182,     0,     0,     4,   183,     4,    -1 },
				new short[]{-184,     0,    15,     0,    17,    20,    11,    29,    -1 },
				new short[]{  -1 },
				new short[]{-185,     0,   -16,    10,  -187,    10,  -186,    10,    -1 },
				new short[]{  -1 },
				new short[]{  20,     0,   223,     0,   224,    15,   226,    15,   225,    15,    11,    34,    -1 },
				new short[]{ -35,     0,    36,     8,    -1 },
				new short[]{  -1 },
				new short[]{  38,     0,    36,     4,    -1 },
				new short[]{  39,     0,    40,     6,    -1 },
				new short[]{  -1 },
				new short[]{ -42,     0,    43,    15,    -1 },
				new short[]{  44,     0,    45,     1,    -1 },
				new short[]{ -47,     0,     0,    24,    -1 },
				new short[]{  -1 },
				new short[]{  49,     0,    50,    20,    -1 },
				new short[]{  16,     0,    51,     0,    -1 },
				new short[]{-188,     0,    52,     6,    -1 },
				new short[]{  -1 },
				new short[]{-189,     0,   190,    30,    -1 },
				new short[]{ 191,     0,   192,    10,    -1 },
				new short[]{-193,     0,   194,    15,    -1 },
				new short[]{-195,     0,  -196,     0,  -197,    20,   198,    52,    -1 },
				new short[]{  16,     0,   199,     1,    -1 },
				new short[]{-201,     0,   227,    10,   228,    24,   200,    30,    -1 },
				new short[]{-204,     0,  -205,     0,  -229,    34,   206,    34,    -1 },
				new short[]{  54,     0,     4,     2,    -1 },
				new short[]{  55,     0,    56,    12,    -1 },
				new short[]{  -1 },
				new short[]{  59,     0,    60,     0,    -1 },
				new short[]{  -1 },
				new short[]{  62,     0,    63,    10,    64,    10,    -1 },
				new short[]{  65,     0,    66,    10,    -1 },
				new short[]{  65,     0,    67,    10,    -1 },
				new short[]{  68,     0,    69,    15,    -1 },
				new short[]{  -1 },
				new short[]{  73,     0,    74,     0,    -1 },
				new short[]{  -1 },
				new short[]{  70,     0,   210,    35,    71,    45,    -1 },
				new short[]{ 211,     0,   212,    15,    -1 },
				new short[]{  -1 },
				new short[]{-213,     0,  -214,     0,   215,    20,    -1 },
				new short[]{  65,     0,   219,    10,    -1 },
				new short[]{ 216,     0,   217,     8,   218,     8,    -1 },
				new short[]{  -1 },
				new short[]{-220,     0,   230,    20,   231,    30,    -1 },
				new short[]{  -1 },
				new short[]{  78,     0,    79,    10,    16,    24,    -1 },
				new short[]{  -1 },
				new short[]{  -1 },
				new short[]{  -1 },
				new short[]{  -1 },
				new short[]{  -1 },
				new short[]{  86,     0,    85,    10,    -1 },
				new short[]{  -1 },
				new short[]{  -1 },
				new short[]{  -1 },
				new short[]{  -1 },
				new short[]{  -1 },
				new short[]{  91,     0,    92,    15,    -1 },
				new short[]{  -1 },
				new short[]{  -1 },
				new short[]{  -1 },
				new short[]{  -1 },
				new short[]{  -1 },
				new short[]{ 143,     0,    81,     0,    -1 },
				new short[]{  10,     0,     1,     0,    -1 },
				new short[]{  16,     0,    23,     0,    -1 },
				new short[]{  16,     0,    26,     0,    -1 },
				new short[]{ -44,     0,   -45,     1,    -1 },
				new short[]{  58,     0,     4,     0,    -1 },
				new short[]{  58,     0,     4,     0,    -1 },
				new short[]{  58,     0,     4,     0,    -1 },
				new short[]{  58,     0,     4,     0,    -1 },
				new short[]{  16,     0,    82,     0,    -1 },
				new short[]{  16,     0,    82,     0,    -1 },
				new short[]{  16,     0,    82,     0,    -1 },
				new short[]{  -1 },
				new short[]{  -1 },
				new short[]{  -1 },
				new short[]{  -1 },
				new short[]{  97,     0,    98,     8,    -1 },
				new short[]{ 100,     0,    93,    13,    -1 },
				new short[]{ 105,     0,   106,     8,    -1 },
				new short[]{-105,     0,   106,     8,    -1 },
				new short[]{-107,     0,   108,    10,   109,    20,    -1 },
				new short[]{-126,     0,   125,     0,    -1 },
				new short[]{  16,     0,   146,     0,    -1 },
				new short[]{  16,     0,   147,     0,    -1 },
				new short[]{  16,     0,   147,     0,    -1 },
				new short[]{-150,     0,   149,     0,    -1 },
				new short[]{-157,     0,   156,     0,    -1 },
				new short[]{-161,     0,   160,     0,    -1 },
				new short[]{-162,     0,   163,     0,    -1 },
				new short[]{-166,     0,   165,     0,    -1 },
				new short[]{-172,     0,   173,     0,    -1 },
				new short[]{-174,     0,   175,     0,    -1 },
				new short[]{-176,     0,   177,     0,    -1 },
				new short[]{-178,     0,   179,     0,    -1 },
				new short[]{ 124,     0,    77,    12,    -1 }
		};

		ani_no -= 320;

		// The loop reads only even positions, so the -1 at the end must sit where an effect number
		// is expected.
		for( i=0;efe_req_data[ani_no][0+i*2] != -1;i++ ){
			short efx = efe_req_data[ani_no][0 + i * 2], aval = efe_req_data[ani_no][1 + i * 2];
			if( efx < 0 ) efx = (short)-efx;

			// Any pair, marked negative or not, is skipped when the same (number, delay) is
			// already in the once-only list.
			if( one_draw_efe_chk( efx , aval) != 0 )
				continue;

			if( efe_req_data[ani_no][0+i*2] < 0 ) {
				one_draw_efe_no_set( efx, aval);
			}
			// The position starts at (0, 0) and comes only from pos_mov_efe_chk, so the x and y
			// passed in are replaced.
			efe_pos[0] = 0;
			efe_pos[1] = 0;
			pos_mov_efe_chk( efx, mode, efe_pos );
			
			x = efe_pos[0];
			y = efe_pos[1];
			
			// The threshold tests use the signed table value, so negative entries never reach them
			// and are requested as their absolute value in the final else.
			if( efe_req_data[ani_no][0+i*2] >= 2048 ) {
				efe_no = efe_req_data[ani_no][0 + i * 2] - 2048;
				// From 2048 up, the effect is requested only when mode-1 is btl_ply_max or more.
				// From 1024 up, it is requested only when mode-1 is below btl_ply_max.
				if( mode - 1 >= btl_ply_max ) {
					req_ref = efe_req( 0, efe_no, x, y, mode, efe_req_data[ani_no][1+i*2]+wait, 0 ) ;
				}
			}
			else if( efe_req_data[ani_no][0+i*2] >= 1024 ) {
				efe_no = efe_req_data[ani_no][0 + i * 2] - 1024;
				if( mode - 1 < btl_ply_max ) {
					req_ref = efe_req( 0, efe_no, x, y, mode, efe_req_data[ani_no][1+i*2]+wait, 0 ) ;
				}
			}
			
 
			// From 512 up, the effect minus 512 is requested only when mode-1 differs from
			// btl_act_que_tbl[0]. Lower values are requested as they are, with table delay plus
			// wait.
			if( efe_req_data[ani_no][0+i*2] >= 512 ) {
				efe_no = efe_req_data[ani_no][0 + i * 2] - 512;
				if( mode - 1 != btl_act_que_tbl[0] ) {
					req_ref = efe_req( 0, efe_no, x, y, mode, efe_req_data[ani_no][1+i*2]+wait, 0 ) ;
				}
			}
			else {
				req_ref = efe_req( 0, efx, x, y, mode, efe_req_data[ani_no][1+i*2]+wait, 0 ) ;
			}
		}

		return req_ref;
	}

	//------------------------------------------------
	// えA年	EfeDataSet(  ) 卞えA匹楮肩した厄分呸及井升えAチ
	//------------------------------------------------
	private void pos_mov_efe_chk( int efe_idx, int tag, int[] efe_pos ) {

		// Adds a per-effect offset to efe_pos for the target tag (1-based). Only effects listed in
		// the table move, and the first match decides the rule.
		int		i;
		int[][] efe_no = {
							new int[]{ 18, 0 },		// ポ潤手
							new int[]{ 28, 0 },		// がカ潤手
							new int[]{180, 1 },		// 爛潤手

							new int[]{209, 0 },		// 狻方潤手
							new int[]{221, 1 },		// 狻仄潤手

							new int[]{122, 0 },		// ぱ仄潤手(相どう)
							new int[]{155, 0 },		// うそカ潤手
							new int[]{158, 0 },		// つし潤手
							new int[]{159, 0 },		// つし潤手
							new int[]{168, 0 },		// けうさ潤手
							new int[]{230, 1 },		// ぱ仄潤手
							new int[]{231, 1 },		// ぱ仄潤手
							
							new int[]{199, 4 },		// 甄や化
			};

		// Nothing changes outside battle or when tag is 0 or less. tag is then made 0-based to
		// index the saved character centres.
		if( tag > 0 && battle_flg ) {
			tag --;

			for( i=0; i<efe_no.Length; i++ ) {

				if( efe_no[i][0] == efe_idx ) {

					if( efe_no[i][1] == 0 ) {

						// Rule 0 shifts x by the target's screen x minus half the screen width, so
						// a target at the centre adds 0.
						efe_pos[0] += ( pos_x_get( tag, btl_chr_cen_sav_x[tag] ) - SCREEN_WIDTH / 2 );

					}
					else if( efe_no[i][1] == 1 ) {

						// Rule 1 shifts y to the target's saved centre y minus 100.
						efe_pos[1] += ( btl_chr_cen_sav_y[tag]-100 );

					}
					else if( efe_no[i][1] == 2 ) {

						// Rules 2 and 3 shift by half a screen only for a tag below btl_ply_max
						// (rule 2) or a tag at or above it (rule 3). Rule 4 always moves x left by
						// 100.
						if( tag < btl_ply_max ) {

							efe_pos[0] += SCREEN_WIDTH / 2;
						}
					}
					else if( efe_no[i][1] == 3 ) {

						if( tag >= btl_ply_max ) {

							efe_pos[0] -= SCREEN_WIDTH / 2;

						}
					}
					else if( efe_no[i][1] == 4 ) {

						efe_pos[0] -= 100;
					}

					break;
				}
			}
		}
	}

	//------------------------------------------------
	// 朱錄及匹楮
	//------------------------------------------------
	private int skill_draw_dam_wait_get( int skl_idx, int wait_idx, int max ) {

		// Finds the row whose first value equals skl_idx and returns its (wait_idx+1)th value plus
		// wait_ofs. For row {13, 18, 30}, wait_idx 1 gives 30 + wait_ofs. When no row matches, the
		// result is 0.
		int		i ,j ;

		short[][]		skill_num_gt = new short[][] {
		new short[]{  0,  4,  8, 12, 16 },
new short[]{  3, 12, 16, 20 },
new short[]{  7, 11, 14, 17, 20, 23, 26, 29, 32, 35, 38, 41, 44, 47, 50, 53, 56, 59, 62 },
new short[]{  9, 10, 14, 18, 22 },
new short[]{ 13, 18, 30 },
new short[]{ 15, 14, 17, 20 },
new short[]{ 26,  1,  6, 11, 16, 21, 26, 31, 36, 41, 46, 51 },
new short[]{ 30,  6, 12, 18, 24, 30, 36, 42, 48, 54 },
new short[]{ 33, 34 },
new short[]{ 34, 10 },
new short[]{ 42, 10, 12, 14, 16, 18 },
new short[]{ 45, 12, 18, 24 },
new short[]{ 49,  8, 12, 16, 20, 24, 28, 32, 36, 40, 44, 48, 52, 56, 60, 64, 68 },
new short[]{ 50, 18 },
new short[]{ 51, 10, 13, 16, 19, 22, 25, 28, 31, 34, 37, 40, 43, 46, 49, 52, 55 },
new short[]{ 54, 10, 13, 16, 19, 22, 25, 28, 31, 34, 37, 40, 43, 46, 49, 52, 55, 58, 61, 64, 67, 70, 73, 76 },
new short[]{ 58, 10, 14, 18, 22, 26, 30 },
new short[]{ 63, 10, 13, 16, 19, 22, 25, 28, 32, 36, 40 },
new short[]{ 75, 10, 13, 16, 19, 22, 25, 28, 32, 36, 40 },
new short[]{ 79, 13, 16, 19, 22, 25, 28, 31, 34, 37, 40, 43, 46, 49, 52, 55 },
new short[]{ 81,  3,  6 },
new short[]{ 84,  4,  8, 12, 16 },
new short[]{ 85,  4 },
new short[]{ 88,  4 },
new short[]{ 109,  1, 3, 5, 7 },		// ポ潤手
new short[]{ 110,  1, 3, 5, 7 },		// ポ潤手
new short[]{ 166,  2, 4, 6, 8 },		// ポ潤手
new short[]{ 169, 1, 3, 5, 7 , 9, 11},	// 趨手
new short[]{ 174, 3, 6, 9, 12, 15, 18, 21, 24, 27, 30 },	// 戶潤手
new short[]{ 175, 3, 6, 9, 12, 15, 18, 21, 24, 27, 30, 33, 36, 39 },	// 戶潤手
new short[]{ 177, 13, 16, 19, 22, 25, 28, 31 },		// 戶潤手
			new short[]{ 182, 2, 4, 6, 8, 10, 12 },	// 正正潤手
		};

		for( j = skill_num_gt.Length, i=0;i<j;i++ ) {

			if( skill_num_gt[i][0] == skl_idx ) {

				// With wait_idx 0, auto battle off and sys_save[9] equal to 1, the first max waits
				// are also copied into req_dam_sound. max must not exceed the row's length minus
				// one.
				if( wait_idx == 0 &&  !btl_auto_flg && sys_save[9] == 1) {

					for( j=0;j<max;j++ ) {
						// The sbyte cast limits each stored wait to -128..127.
						req_dam_sound[j] = (sbyte)(skill_num_gt[i][j+1]+wait_ofs);
					}
					// j now equals max, so snd_set_idx_max only grows.
					if(snd_set_idx_max < j) {
						snd_set_idx_max     = (short)j;
					}
				}

				return skill_num_gt[i][wait_idx+1]+wait_ofs;
			}
		}
		
		return 0;
	}
	
//============================================
// ソ各Ｑ化
//============================================
	//------------------------------------------------
	// 玄旦卞え告薊い殖鯡[HE]ソ各
	//------------------------------------------------
	private void skl_ran_efe_req( int skl_idx, int wait, int tag ) {
		
		// Runs only with auto battle off and sys_save[9] equal to 1. Each row gives a skill, an
		// effect number and a lead time.
		if(  !btl_auto_flg
			&& sys_save[9] == 1) {
			int i, j;
			short[][]		skill_num_gt = new short[][] {
			new short[]{  0, (400), 4 },
new short[]{  7, (401), 3 },	// 祅趁+1
new short[]{  9, (402), 4 },
new short[]{ 26,  (346), 5 },	// 日な
new short[]{ 30,  (350), 6 },	// 陷
new short[]{ 33, ( 190), 4 },
new short[]{ 34,  (192),10 },
new short[]{ 42,  (404), 2 },
new short[]{ 49,  (209), 4 },	// 招仄月＜及
new short[]{ 51,  (405), 3 },
new short[]{ 54,  (406), 3 },
new short[]{ 58,  (407), 4 },
new short[]{ 63,  (408), 3 },
new short[]{ 75,  (409), 3 },
new short[]{ 79,  (410), 3 },
new short[]{ 81,   93,  3 },
new short[]{ 84,   93,  3 },
new short[]{ 85,   95,  4 },
new short[]{ 88,STATUS_KCHECK_NOCHECK,  4 },
new short[]{ 175,( 112),  3 },
new short[]{ 177,( 417),  3 },

			};

			for( i=0, j = skill_num_gt.Length; i<j; i++ ) {
	
				if( skill_num_gt[i][0] == skl_idx ) {

					// The effect starts lead frames earlier, and mode tag+1 makes it 1-based for
					// pos_mov_efe_chk. Numbers of 320 or more, such as 404, go to ani_link_req row
					// 404 - 320 = 84.
					battle_efe_idx = (short)effect_request( skill_num_gt[i][1], 0, 0, tag+1, wait-skill_num_gt[i][2] );

					break;
				}
			}
		}
	}
	
	//------------------------------------------------
	// 
	//------------------------------------------------
	private void chr_non_draw_req( int skl_no, int chr_no ) {
	}

	//------------------------------------------------
	// 
	//------------------------------------------------
	private void chr_hanten_efe_set( int efe_no ) {

		int		i,j;
		short[]	con = new short[] {
		};

		// img_hanten_mode becomes 1 only in battle, when the buffer's mode-1 is below btl_ply_max
		// and efe_no is listed in con.
		if(	battle_flg ) {
			if( efe_buff_data_mode[now_buff_no] - 1 < btl_ply_max ) {

				for( i=0,j=con.Length; i<j; i++ ) {

					if( efe_no == con[i] ) {

						img_hanten_mode= 1;
						break;
					}
				}
			}
		}
	}

	//------------------------------------------------
	// 
	//------------------------------------------------
	private void dam_sound_req( int skl_idx, int num, int wait ) {
	}

	//------------------------------------------------
	// えA井升のオ失弁互喘仿木匹
	//------------------------------------------------
	private int efe_img_top_get( int img_no ) {
		
		// img_idx is indexed directly by img_no, with no bounds check.
		return img_idx[img_no];
	}

	//------------------------------------------------
	// 域句向仿木匹啊井升の▓やつ這ㄨ
	//------------------------------------------------
	private int efe_img_top_add( int img_no, int img_def ) {
		
		int		i;
		
		// When img_chg_flg is set and img_no is positive, the sizes in img_idx2 are subtracted
		// from img_def, starting at img_no-1 and stopping at the first size larger than what is
		// left, or after index 3. For example, with sizes {10, 20}, img_no 1 and img_def 25, the
		// result is 15.
		if( img_chg_flg !=0 && img_no > 0) {
			
			for(i=img_no-1;i<4;i++) {
				
				if( img_def < img_idx2[i] ) {
					break;
				}

				img_def -= img_idx2[i];
			}
		}
		
		return img_def;
	}

	//------------------------------------------------
	// 薄及村木匹
	//------------------------------------------------
	private int get_btl_atk_efe_no( int ply, int idx, int mochite, int mode ) {

		// The result is 8 unless ply is below btl_ply_max and idx is non-negative. In that case
		// scr_hensu[262+ply] must be 0..3 and selects from hoko, so 3 gives 5.
		short[] hoko = new short[] {1,2,3,5};

		int		k = 8;

		if( ply < btl_ply_max ) {

			if( idx >= 0 ) {

				k = hoko[scr_hensu[262+ply]];
			}
		}

		return k;
	}

	//------------------------------------------------
	// 周氏趣え告えA及篇爛戶爛中
	//------------------------------------------------
	private void chk_efe_chr( int ply_efe_no ) {
	}




}

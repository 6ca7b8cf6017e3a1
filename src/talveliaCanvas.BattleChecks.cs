/*
 * Handles 3D lighting and projection setup, moving-floor tiles that push up to two tracked
 * characters across the map, and battle queries such as reflection, konran redirection, SP cost,
 * enemy draw scale and names, stealing and normal-attack target spreading. Most methods read and
 * write shared fields (scr_hensu script variables, btl_chr_* per-combatant arrays, the mov_yuka_*
 * slot arrays) rather than parameters, so their results depend on what earlier calls left there.
 * Combatant indices below btl_ply_max are party members and the rest are enemies; enemy-only
 * tables are indexed by idx - btl_ply_max. The mov_yuka slots are reset by mov_yuka_chk_init,
 * claimed with mov_yuka_ctrl_chr_set, and advanced by jidou_yuka_mov_chk.
 */
using UnityEngine;
using Java;

public partial class talveliaCanvas : MonoBehaviour {
/// <summary>
/// The direction light points along +Z with zero strength, so the ambient intensity alone sets
/// brightness; 4096 is the full value used by the callers here.
/// </summary>
void gb_3d_light( int intensity )
	{
		off3d.setDirectionLight( new Vector3D( 0 , 0 , 1 ) , 0 ) ;
		off3d.setAmbientLight( intensity ) ;
		off3d.enableLight( true ) ;
		off3d.enableToonShader( false ) ;
	}
void gb_3d_init( int mode )
	{
		// Full brightness; the clip rect reaches 20 pixels past each screen edge and the
		// projection centre is the screen centre.
		gb_3d_light( 4096 ) ;
		tex_draw_mode = 1 ;
		set_setClipRect3D( - 20 , - 20 , SCREEN_WIDTH + 20 , SCREEN_HEIGHT + 20 ) ;
		set_setScreenCenter( SCREEN_WIDTH / 2 , SCREEN_HEIGHT / 2 ) ;
	}
void act_cha_light()
	{
		int num ;
		// sysTim % 7 gives 0..6, and folding values above 3 to 6 - num makes a triangle wave
		// 0,1,2,3,2,1,0, so brightness dips to 4096 - 1200 = 2896 and back; for example sysTim 12
		// gives 5, folded to 1, so 3696.
		num = sysTim % 7 ;
		if ( num > 3 )
		{
			num = 6 - num ;
		}
		i3d_flush () ;
		gb_3d_light( 4096 - ( num * 400 )) ;
	}
/// <summary>
/// scr_hensu[608] becomes 1 only when all_ace_soubi_chk(359) is nonzero; 608 and 491 are read by
/// mov_yuka_chk and jidou_yuka_mov_chk, where either being nonzero stops moving-floor handling for
/// character 0 and slot 0.
/// </summary>
void ootaka_soubi_chk()
	{
		scr_hensu[608] = 0 ;
		if ( all_ace_soubi_chk( 359 )!=0 )
		{
			scr_hensu[608] = 1 ;
		}
		scr_hensu[491] = 0 ;
		scr_hensu[360] = 0 ;
	}
/// <summary>
/// Returns 1 only when the combatant has bit 8192 in btl_chr_flg and the command is 2; with command
/// 2, a current skill whose column 8 is one of the five listed codes returns 0 before the flag is
/// looked at.
/// </summary>
int reflect_chk( int idx )
	{
		int num =0 ;
		if ( btl_com_dat == 2 )
		{
			if ( skill_data_tbl[skillIdxSta][8] == 40 || skill_data_tbl[skillIdxSta][8] == 157 || skill_data_tbl[skillIdxSta][8] == 158 || skill_data_tbl[skillIdxSta][8] == 242 || skill_data_tbl[skillIdxSta][8] == 134 )
			{
				return num ;
			}
		}
		if (( btl_chr_flg[idx] & 8192 ) != 0 )
		{
			num = 1 ;
			if ( btl_com_dat != 2 )
			{
				num = 0 ;
			}
		}
		return num ;
	}
/// <summary>
/// Returns 1 (allowed) unless a restriction applies. Restrictions are checked only when gamPha is
/// not 34 or item 359 is selected under selBtl 2: mode 0 is blocked by nonzero scr_hensu[260] or
/// [233], other modes by a negative first entry in the map_escape_tbl row chosen by scr_hensu[229].
/// </summary>
int btl_tereport_chk( int mode )
	{
		int num = 1 ;
		if ( gamPha != 34 || ( selBtl == 2 && have_item_list[itemIdx] == 359 || selBtl == 2 && have_item_list[itemIdx] == 359 ) )
		{
			if ( mode == 0 )
			{
				if ( scr_hensu[260] != 0 || scr_hensu[233] != 0 )
				{
					num = 0 ;
				}
			}
			else if ( map_escape_tbl[(int)scr_hensu[229]][0] < 0 )
			{
				num = 0 ;
			}
		}
		return num ;
	}
void mov_yuka_chk_init()
	{
		// 200 marks a free slot, and the position offsets hold the pending push vector for that
		// slot.
		for (int i = 0 ; i < 2 ; i++ )
		{
			mov_yuka_x[i] = 0 ;
			mov_yuka_y[i] = 0 ;
			mov_yuka_chk_chr[i] = 200 ;
		}
		// Slot 0 is reserved for character 0, which is why mov_yuka_chk(0) uses slot 0 without a
		// lookup.
		mov_yuka_chk_chr[0] = 0 ;
	}
/// <summary>
/// Returns the slot holding cidx, or -1 when neither of the two slots does.
/// </summary>
int mov_yuka_ctrl_idx_get( int cidx )
	{
		for (int i = 0 ; i < 2 ; i++ )
		{
			if ( mov_yuka_chk_chr[i] == cidx )
			{
				return i ;
			}
		}
		return -1 ;
	}
/// <summary>
/// Claims a slot for cidx: a slot it already holds is reused, otherwise the lowest free slot is
/// taken, and -1 means both slots belong to other characters. For example, slots {0,200} with cidx
/// 5 give slot 1, and a second call with 5 returns 1 again without taking another slot.
/// </summary>
int mov_yuka_ctrl_chr_set( int cidx )
	{
		int num ;
		int slot_idx = -1 ;
		for ( num = 0 ; num < 2 ; num++ )
		{
			if ( mov_yuka_chk_chr[num] == 200 )
			{
				if ( slot_idx == -1 )
				{
					slot_idx = num ;
				}
			}
			else if ( mov_yuka_chk_chr[num] == cidx )
			{
				slot_idx = num ;
				break;
			}
		}
		if ( slot_idx != -1 )
		{
			mov_yuka_chk_chr[slot_idx] = (short)cidx ;
		}
		return slot_idx ;
	}
/// <summary>
/// Releasing also zeroes the slot's push vector, so the next claimant starts still; returns the
/// freed slot or -1.
/// </summary>
int mov_yuka_ctrl_chr_clr( int cidx )
	{
		for (int i = 0 ; i < 2 ; i++ )
		{
			if ( mov_yuka_chk_chr[i] == cidx )
			{
				mov_yuka_chk_chr[i] = 200 ;
				mov_yuka_x[i] = 0 ;
				mov_yuka_y[i] = 0 ;
				return i ;
			}
		}
		return -1 ;
	}
/// <summary>
/// Returns 1 while the character stands on a push tile at grid alignment, has a pending push, or
/// has not yet reached its target position. Characters other than 0 need a claimed slot, otherwise
/// 0. Nothing is checked unless scr_hensu[260] is nonzero, and character 0 is skipped while 491 or
/// 608 is set.
/// </summary>
int mov_yuka_chk( int cidx )
	{
		int num ;
		int on_yuka ;
		int tile_code ;
		int slot_idx = 0 ;
		if ( cidx != 0 )
		{
			slot_idx = mov_yuka_ctrl_idx_get( cidx ) ;
			if ( slot_idx == -1 )
			{
				return 0 ;
			}
		}
		on_yuka = 0 ;
		if ( scr_hensu[260] != 0 )
		{
			if ( cidx != 0 || scr_hensu[491] == 0 && scr_hensu[608] == 0 )
			{
				// The tile code is the low byte of map_data at the cell found by dividing the
				// pixel position by 10.
				tile_code = map_data[gchr_x[cidx] / 10][gchr_y[cidx] / 10] & 255 ;
				// The MyukaTbl row comes from map_png_tbl[scr_hensu[260]][0]; a first entry of -1
				// means the map has no moving-floor tiles, otherwise entries 0 and 1 bound the
				// tile-code range. A nonzero push vector passes even on another tile.
				if ( MyukaTbl[(int)map_png_tbl[(int)scr_hensu[260]][0]][0] != -1 && tile_code >= MyukaTbl[(int)map_png_tbl[(int)scr_hensu[260]][0]][0] && tile_code <= MyukaTbl[(int)map_png_tbl[(int)scr_hensu[260]][0]][1] || ( mov_yuka_x[slot_idx] != 0 || mov_yuka_y[slot_idx] != 0 ))
				{
					// Tiles are only tested on the 20-pixel grid; the first four codes from the
					// row base are the four push tiles handled in jidou_yuka_mov_chk_sub.
					if ( gchr_x[cidx] % 20 == 0 && gchr_y[cidx] % 20 == 0 )
					{
						for ( num = 0 ; num < 4 ; num++ )
						{
							if ( tile_code == MyukaTbl[(int)map_png_tbl[(int)scr_hensu[260]][0]][0] + num )
							{
								on_yuka = 1 ;
								break;
							}
						}
						if ( on_yuka != 0 )
						{
							return on_yuka ;
						}
					}
				}
				if ( on_yuka == 0 )
				{
					// Off a push tile, the character still counts while a push is pending or its
					// position differs from gchr_object_x/y, its target.
					if ( mov_yuka_x[slot_idx] != 0 || mov_yuka_y[slot_idx] != 0 || gchr_object_x[cidx] != gchr_x[cidx] || gchr_object_y[cidx] != gchr_y[cidx] )
					{
						on_yuka = 1 ;
					}
				}
			}
		}
		return on_yuka ;
	}
/// <summary>
/// For each claimed slot whose character has reached its target, the tile under it may start,
/// continue or end a push. Slot 0 is skipped under the same 491/608 rule as in mov_yuka_chk.
/// </summary>
void jidou_yuka_mov_chk()
	{
		if ( scr_hensu[260] == 0 )
		{
			return;
		}
		for (int i = 0 ; i < 2 ; i++ )
		{
			int num ;
			num = mov_yuka_chk_chr[i] ;
			if ( num != 200 )
			{
				if ( i != 0 || scr_hensu[491] == 0 && scr_hensu[608] == 0 )
				{
					if ( gchr_object_x[num] == gchr_x[num] && gchr_object_y[num] == gchr_y[num] )
					{
						jidou_yuka_mov_chk_sub( num , i ) ;
					}
				}
			}
		}
	}
/// <summary>
/// At grid alignment, tile base+0..+3 sets a 20-pixel push vector of +x, -y, -x or +y and
/// gchr_move_muki 0..3 in that order. Any other tile with flag 1024 set ends the push by zeroing
/// the vector and clearing bits 1088.
/// </summary>
void jidou_yuka_mov_chk_sub( int cidx , int midx )
	{
		int num ;
		int cel_size ;
		// b records that a push tile was stepped on while flag 2048 is set, which lets the push
		// apply despite 2048 blocking it otherwise.
		byte b = 0 ;
		cel_size = MAP_CEL_SIZE ;
		num = map_data[gchr_x[cidx] / cel_size][gchr_y[cidx] / cel_size] & 255 ;
		if ( MyukaTbl[(int)map_png_tbl[(int)scr_hensu[260]][0]][0] != -1 && num >= MyukaTbl[(int)map_png_tbl[(int)scr_hensu[260]][0]][0] && num <= MyukaTbl[(int)map_png_tbl[(int)scr_hensu[260]][0]][1] || ( mov_yuka_x[midx] != 0 || mov_yuka_y[midx] != 0 ))
		{
			if ( gchr_x[cidx] % 20 == 0 && gchr_y[cidx] % 20 == 0 )
			{
				if ( num == MyukaTbl[(int)map_png_tbl[(int)scr_hensu[260]][0]][0] )
				{
					mov_yuka_x[midx] = 20 ;
					mov_yuka_y[midx] = 0 ;
					gchr_move_muki[cidx] = 0 ;
					if (( gchr_flg[cidx] & 2048 ) != 0 )
					{
						b = 1 ;
					}
				}
				else if ( num == MyukaTbl[(int)map_png_tbl[(int)scr_hensu[260]][0]][0] + 1 )
				{
					mov_yuka_x[midx] = 0 ;
					mov_yuka_y[midx] = -20 ;
					gchr_move_muki[cidx] = 1 ;
					if (( gchr_flg[cidx] & 2048 ) != 0 )
					{
						b = 1 ;
					}
				}
				else if ( num == MyukaTbl[(int)map_png_tbl[(int)scr_hensu[260]][0]][0] + 2 )
				{
					mov_yuka_x[midx] = -20 ;
					mov_yuka_y[midx] = 0 ;
					gchr_move_muki[cidx] = 2 ;
					if (( gchr_flg[cidx] & 2048 ) != 0 )
					{
						b = 1 ;
					}
				}
				else if ( num == MyukaTbl[(int)map_png_tbl[(int)scr_hensu[260]][0]][0] + 3 )
				{
					mov_yuka_x[midx] = 0 ;
					mov_yuka_y[midx] = 20 ;
					gchr_move_muki[cidx] = 3 ;
					if (( gchr_flg[cidx] & 2048 ) != 0 )
					{
						b = 1 ;
					}
				}
				else if (( gchr_flg[cidx] & 1024 ) != 0 )
				{
					mov_yuka_x[midx] = 0 ;
					mov_yuka_y[midx] = 0 ;
					// -1089 is the complement of 1088, so this clears exactly the bits set when a
					// push is applied below.
					gchr_flg[cidx] &= -1089 ;
				}
			}
		}
		if (( gchr_flg[cidx] & 2048 ) == 0 || b == 1 )
		{
			if ( mov_yuka_x[midx] != 0 || mov_yuka_y[midx] != 0 )
			{
				// Each step moves the target one cell; for example, at (40,60) on tile base+1 the
				// target becomes (40,40) at speed 20.
				gchr_object_x[cidx] += mov_yuka_x[midx] ;
				gchr_object_y[cidx] += mov_yuka_y[midx] ;
				gchr_spd[cidx] = 20 ;
				gchr_flg[cidx] |= 1088 ;
				if ( cidx == 0 )
				{
					// Only character 0 also resets sftKeyChg, sftKeyChg2 and scr_flg[35].
					sftKeyChg = 0 ;
					sftKeyChg2 = 0 ;
					scr_flg[35] = -1 ;
				}
			}
		}
	}
void emy_draw_ptn_sub( int idx , int ptn , int ptn2 , int x , int y , int flg )
	{
	}
/// <summary>
/// Returns a draw scale in percent; party members and plain enemies get 100. Flags are tested in
/// order 4194304 (125, or 110 with btl_esc_flg and monster_dat_tbl column 1 nonzero), 16777216 (75,
/// or 50 with column 1 nonzero), then 268435456 (150), so the first match wins.
/// </summary>
int emy_draw_rate_get( int idx )
	{
		int result = 100 ;
		if ( idx >= btl_ply_max )
		{
			if (( btl_chr_flg2[idx] & 4194304 ) != 0 )
			{
				result = 125 ;
				if ( btl_esc_flg && monster_dat_tbl[idx - btl_ply_max][1] != 0 )
				{
					result = 110 ;
				}
			}
			else if (( btl_chr_flg2[idx] & 16777216 ) != 0 )
			{
				result = 75 ;
				if ( monster_dat_tbl[idx - btl_ply_max][1] != 0 )
				{
					result = 50 ;
				}
			}
			else if (( btl_chr_flg2[idx] & 268435456 ) != 0 )
			{
				result = 150 ;
			}
		}
		return result ;
	}
string emy_name_get( int idx )
	{
		string text = string.Empty;
		// The prefix is picked by the same two flags, in the same order, as emy_draw_rate_get, and
		// only while btl_esc_flg is set.
		if ( btl_esc_flg )
		{
			if (( btl_chr_flg2[idx] & 4194304 ) != 0 )
			{
				text = "ギガ" ;
			}
			else if (( btl_chr_flg2[idx] & 16777216 ) != 0 )
			{
				text = "ナノ" ;
			}
		}
		if ( idx >= btl_ply_max )
		{
			// Enemy numbers 999..1004 with zero btl_chr_agl take their name from hako_name_tbl at
			// offset 999, so 999 reads entry 0; a party index returns only the prefix, which may
			// be empty.
			if ( btl_emy_no[idx - btl_ply_max] >= 999 && btl_emy_no[idx - btl_ply_max] < 1005 && btl_chr_agl[idx] == 0 )
			{
				text += hako_name_tbl[btl_emy_no[idx - btl_ply_max] - 999] ;
			}
			else
			{
				text += btl_mon_name[idx - btl_ply_max] ;
			}
		}
		return text ;
	}
/// <summary>
/// Returns 100 for a party member when ace_soubi_chk(idx, 165) is nonzero, else 0.
/// </summary>
int datk_rand_get( int idx )
	{
		int num = 0 ;
		if ( idx < btl_ply_max )
		{
			if ( ace_soubi_chk( idx , 165 )!=0 )
			{
				num = 100 ;
			}
		}
		return num ;
	}
/// <summary>
/// Passes mode 0, so the accessory 158 branch in the sub method is never reached from here.
/// </summary>
int ace_shouhi_sp_get( int idx , int sp , int skl_idx )
	{
		return ace_shouhi_sp_get_sub( idx , sp , skl_idx,0 ) ;
	}
int ace_shouhi_sp_get_sub( int idx , int sp , int skl_idx , int mode )
	{
		// Without a skill index, a cost above 9999 is capped and a negative one becomes 1.
		if ( skl_idx < 0 )
		{
			if ( sp > 9999 )
			{
				sp = 9999 ;
			}
			else if ( sp < 0 )
			{
				sp = 1 ;
			}
		}
		if ( battle_flg )
		{
			// In mode 1, accessory 158 with btl_rnd below 33 makes the cost 0 and queues its
			// after-effect message, whose wait is 6 or 2 depending on sys_save[9]; otherwise a
			// combo halves a nonzero cost, e.g. 15 becomes 7.
			if ( mode == 1 && ace_soubi_chk( idx , 158 ) != 0 && btl_rnd < 33 )
			{
				after_item_kouka_no = 158 ;
				if ( sys_save[9] == 1 )
				{
					after_item_kouka_msg_wait = 6 ;
				}
				else
				{
					after_item_kouka_msg_wait = 2 ;
				}
				sp = 0 ;
			}
			else if ( bcombo_ply_flg && sp != 0 )
			{
				sp >>= 1 ;
			}
			// Accessory 178 returns 1 at once, skipping the column-240 replacement below.
			if ( ace_soubi_chk( idx , 178 )!=0 )
			{
				return 1 ;
			}
		}
		if ( skl_idx >= 0 && ( !battle_flg || idx < btl_ply_max ))
		{
			// A skill with 240 in column 8 or 9 costs the user's current SP: btl_chr_sp_write in
			// battle, or outside battle the scr_hensu[295 + n] value of the character n mapped
			// through scr_hensu[262 + idx].
			if ( skill_data_tbl[skl_idx][8] == 240 || skill_data_tbl[skl_idx][9] == 240 )
			{
				if ( battle_flg )
				{
					sp = btl_chr_sp_write[idx] ;
				}
				else
				{
					int num ;
					num = scr_hensu[262 + idx] ;
					sp = scr_hensu[295 + num] ;
				}
				// A zero result becomes 1, so this branch never yields a free skill.
				if ( sp == 0 )
				{
					sp = 1 ;
				}
			}
		}
		return sp ;
	}
/// <summary>
/// Returns 1 when a party target has none of the bits 655360 in btl_chr_flg. Otherwise it returns 1
/// if the target is at position 0, the command is 3, or the first queued actor's weapon has
/// item_dat_tbl column 1 equal to 1 or 2 or passes wep_yoko.
/// </summary>
int btl_atk_chk( int tag )
	{
		int num = 0 ;
		// The weapon id comes from scr_hensu[323 + slot] with the slot from scr_hensu[262 +
		// actor]; a negative id stops the && chain before item_dat_tbl is indexed.
		if ( tag < btl_ply_max && ( btl_chr_flg[tag] & 655360 ) == 0 )
		{
			num = 1 ;
		}
		else if ( btl_chr_pos[tag] == 0 || btl_com_dat == 3 || scr_hensu[323 + scr_hensu[262 + btl_act_que_tbl[0]]] >= 0 && ( item_dat_tbl[(int)scr_hensu[323 + scr_hensu[262 + btl_act_que_tbl[0]]]][1] == 1 || item_dat_tbl[(int)scr_hensu[323 + scr_hensu[262 + btl_act_que_tbl[0]]]][1] == 2 || wep_yoko( btl_act_que_tbl[0] )))
		{
			num = 1 ;
		}
		return num ;
	}
/// <summary>
/// True only for a party member with chr_wep_chk(idx, 75) nonzero; enemies always give false.
/// </summary>
bool wep_tate( int idx )
	{
		if ( idx < btl_ply_max && chr_wep_chk( idx , 75 )!=0 )
		{
			return true ;
		}
		return false ;
	}
/// <summary>
/// True only for a party member matching weapon check 71 or 107.
/// </summary>
bool wep_yoko( int idx )
	{
		if ( idx < btl_ply_max )
		{
			if ( chr_wep_chk( idx , 71 ) != 0 || chr_wep_chk( idx , 107 )!=0 )
			{
				return true ;
			}
		}
		return false ;
	}
int get_wep_type( int chr , int mode )
	{
		return chr_soubi_wep_tbl[chr][0]  ;
	}
/// <summary>
/// With time -1, returns 1 if any party member has any of the four lvup_ani or lvup_cnt rows above
/// zero; otherwise returns 1 if any member's lvup_ani[0] equals time. With player_max 0 the result
/// is 0.
/// </summary>
int party_lvup_ani_end_chk( int time )
	{
		int num ;
		int result = 0 ;
		for ( num = 0 ; num < player_max ; num++ )
		{
			if ( time == -1 )
			{
				if ( lvup_ani[0][num] > 0 || lvup_cnt[0][num] > 0 || lvup_ani[1][num] > 0 || lvup_cnt[1][num] > 0 || lvup_ani[2][num] > 0 || lvup_cnt[2][num] > 0 || lvup_ani[3][num] > 0 || lvup_cnt[3][num] > 0 )
				{
					result = 1 ;
					break;
				}
			}
			else if ( lvup_ani[0][num] == time )
			{
				result = 1 ;
				break;
			}
		}
		return result ;
	}
/// <summary>
/// Mode 0 returns 1 if any member has a nonzero now_get_skill_max; any other mode returns a count,
/// not a flag, of members whose get_skill_tbl_idx has reached that max.
/// </summary>
int party_skill_get_chk( int mode )
	{
		int num ;
		int result = 0 ;
		if ( mode == 0 )
		{
			num = 0 ;
			for ( ; num < player_max ; num++ )
			{
				if ( now_get_skill_max( num ) != 0 )
				{
					result = 1 ;
					break;
				}
			}
		}
		else
		{
			num = 0 ;
			for ( ; num < player_max ; num++ )
			{
				if ( get_skill_tbl_idx[num] >= now_get_skill_max( num ) )
				{
					result++ ;
				}
			}
		}
		return result ;
	}
/// <summary>
/// Counts the distinct values among the first get_item_cnt entries of getItem by checking each
/// against all earlier ones, then adds one row when the list is not empty. For example {5,7,5}
/// gives 2 + 1 = 3, and an empty list gives 0.
/// </summary>
int get_item_draw_height()
	{
		int i ;
		int j ;
		int num = 0 ;
		for ( i = 0 ; i < get_item_cnt ; i++ )
		{
			j = i - 1 ;
			for ( ; j >= 0 ; j-- )
			{
				if ( getItem[i] == getItem[j] )
				{
					break;
				}
			}
			if ( j < 0 )
			{
				num++ ;
			}
		}
		if ( get_item_cnt > 0 )
		{
			num++ ;
		}
		return num ;
	}
void bskill_bonus()
	{
	}
/// <summary>
/// Steps btl_scr_ofs_x toward btl_scr_ofs_x_sub by btl_scr_ofs_spd per call and clamps any
/// overshoot; from 0 toward 25 at speed 10 it goes 10, 20, 25.
/// </summary>
void camera_move()
	{
		if ( btl_scr_ofs_x_sub != btl_scr_ofs_x )
		{
			if ( btl_scr_ofs_x < btl_scr_ofs_x_sub )
			{
				btl_scr_ofs_x += btl_scr_ofs_spd ;
				if ( btl_scr_ofs_x > btl_scr_ofs_x_sub )
				{
					btl_scr_ofs_x = btl_scr_ofs_x_sub ;
				}
			}
			else if ( btl_scr_ofs_x > btl_scr_ofs_x_sub )
			{
				btl_scr_ofs_x -= btl_scr_ofs_spd ;
				if ( btl_scr_ofs_x < btl_scr_ofs_x_sub )
				{
					btl_scr_ofs_x = btl_scr_ofs_x_sub ;
				}
			}
		}
	}
/// <summary>
/// Mode 0 selects texture mode 0 with lighting off; any other mode selects texture mode 2 with
/// lighting on.
/// </summary>
void nor_3d_init( int mode )
	{
		if ( mode == 0 )
		{
			tex_draw_mode = 0 ;
		}
		else
		{
			tex_draw_mode = 2 ;
		}
		if ( mode == 0 )
		{
			off3d.enableLight( false ) ;
		}
		else
		{
			off3d.enableLight( true ) ;
		}
	}
/// <summary>
/// Stores the index of the first emy_wep_tbl row whose column 0 equals emy_no, or -1. Each row
/// holds the enemy number, the part count, then five columns per part: pattern, x offset, y offset,
/// mode and trans mode.
/// </summary>
void emy_wep_no_set( int idx , int emy_no )
	{
		btl_ewep_no[idx] = -1 ;
		{
			int i ;
			int length = emy_wep_tbl.Length ;
			i = 0 ;
			for ( ; i < length ; i++ )
			{
				if ( emy_wep_tbl[i][0] == emy_no )
				{
					btl_ewep_no[idx] = (short)i ;
					break ;
				}
			}
		}
	}
/// <summary>
/// Draws or erases every weapon part whose mode column matches mode. idx -1 uses slot 0, skips the
/// hidden check and mirroring, and always draws. trans_mode is set per part, zeroed after each, and
/// restored to its saved value at the end.
/// </summary>
void emy_wep_set( int idx , int emy_no , int x , int y , int mode , int del_flg , int alpha_flg )
	{
		int i ;
		int j ;
		int ptn ;
		int num ;
		int wep_y_ofs ;
		int trans_org ;
		int wep_slot ;
		short trans_mode_save = trans_mode ;
		// Bit 32768 in btl_chr_stat skips all parts.
		if ( idx != -1 && ( btl_chr_stat[idx] & 32768 ) != 0 )
		{
			return;
		}
		wep_slot = idx - btl_ply_max ;
		if ( idx == -1 )
		{
			wep_slot = 0 ;
		}
		if ( btl_ewep_no[wep_slot] != -1 )
		{
			i = btl_ewep_no[wep_slot] ;
			j = 0 ;
			for ( ; j < emy_wep_tbl[i][1] ; j++ )
			{
				if ( emy_wep_tbl[i][5 + j * 5] == mode )
				{
					ptn = emy_wep_tbl[i][2 + j * 5] ;
					trans_mode = emy_wep_tbl[i][6 + j * 5] ;
					num = emy_wep_tbl[i][3 + j * 5] ;
					wep_y_ofs = 0 ;
					// A nonzero btl_chr_vector mirrors the part. trans_mode moves between the 0..3
					// and 4..7 ranges, and odd modes shift by 2, so 0 becomes 4, 1 becomes 7, 3
					// becomes 5 and 5 becomes 3. The x offset is reflected across btl_chr_width
					// using the low 16 bits of all_ptn entry 2 (entry 3 for odd modes): width 80,
					// offset 10 and size 20 give 50.
					if ( idx != -1 && btl_chr_vector[idx] != 0 )
					{
						trans_org = trans_mode ;
						if ( trans_mode < 4 )
						{
							trans_mode += 4 ;
						}
						else
						{
							trans_mode -= 4 ;
						}
						if ( trans_org % 4 == 1 )
						{
							trans_mode += 2 ;
						}
						else if ( trans_org % 4 == 3 )
						{
							trans_mode -= 2 ;
						}
						if ( trans_org % 2 == 0 )
						{
							num = btl_chr_width[idx] - num - ( all_ptn[ptn * 4 + 2] & 65535 ) ;
						}
						else
						{
							num = btl_chr_width[idx] - num - ( all_ptn[ptn * 4 + 3] & 65535 ) ;
						}
					}
					// With del_flg set and a real combatant, the part is erased across the span
					// from btl_chr_top_y to btl_chr_down_y instead of drawn.
					if ( del_flg == 0 || idx == -1 )
					{
						draw_ptn_sub( ptn , x + num , y + emy_wep_tbl[i][4 + j * 5] + wep_y_ofs , alpha_flg , 100 ) ;
					}
					else
					{
						draw_parts_delete( ptn , x + num , y + emy_wep_tbl[i][4 + j * 5] , btl_chr_top_y[idx] , btl_chr_down_y[idx] - btl_chr_top_y[idx] ) ;
					}
					trans_mode = 0 ;
					// After each part, lighting is reapplied from light_reset_dat when
					// light_reset_flg is 1.
					if ( light_reset_flg == 1 )
					{
						gb_3d_light( light_reset_dat ) ;
					}
				}
			}
		}
		trans_mode = trans_mode_save ;
	}
void lboss_wep_set( int idx , int x , int y , int mode , int del_flg , int alpha_flg )
	{
	}
/// <summary>
/// Returns the target for a konran actor, possibly redirected. The random rolls are drawn in a
/// fixed order: a 20% chance to keep the target, then a 50% roll choosing the side (1 means
/// enemies). Blocked actions keep the target. Otherwise an enemy target with side 0 becomes a
/// random party member, and a party target with side 1 becomes a random enemy. For example, an
/// enemy target with rolls 57 and 30 picks side 1 and is kept.
/// </summary>
int konran_skl_tag_chk( int idx , int tag , int skl_idx )
	{
		int num ;
		int result = 0 ;
		if ( btl_com_dat == 2 || btl_com_dat == 9 )
		{
			// For commands 2 and 9, a skill with -2 in column 11 turns back on the actor itself.
			if ( skill_data_tbl[skl_idx][11] == -2 )
			{
				return idx ;
			}
		}
		if ( srnd() % 100 < 20 )
		{
			return tag ;
		}
		if ( srnd() % 100 < 50 )
		{
			result = 1 ;
		}
		if ( tag_emy_chr_chg_chk() == 0 )
		{
			return tag ;
		}
		if ( selBtl == 2 )
		{
			if (( item_effect_no_tbl[(int)have_item_list[itemIdx]][1] & 1 ) != 0 )
			{
				return tag ;
			}
		}
		else if ( selBtl == 1 || selBtl == STATUS_KCHECK_NOCHECK )
		{
			if ( skill_data_tbl[skillIdxSta][2] == 9 )
			{
				return tag ;
			}
		}
		if ( result == 0 )
		{
			if ( tag >= btl_ply_max )
			{
				num = srnd() % btl_ply_max ;
				tag = target_reset( num , 1 ) ;
				// konran_tag_chg_flg is set only when the target is actually redirected.
				konran_tag_chg_flg = true ;
			}
		}
		else if ( tag < btl_ply_max )
		{
			num = srnd() % btl_emy_max + btl_ply_max ;
			tag = target_reset( num , 1 ) ;
			konran_tag_chg_flg = true ;
		}
		return tag ;
	}
/// <summary>
/// Writes one message at steal_msg_idx and advances the index on every call, including misses and
/// party targets. The base chance is 65%, or 90% with weapon check 359 on the first queued actor.
/// On success, 90% of tries go to monster_dat_tbl column 15 and the rest to column 16, and each
/// slot can be taken once per enemy through steal_end_chk.
/// </summary>
void skill_steal_set( int idx )
	{
		int num = 65 ;
		if ( idx >= btl_ply_max )
		{
			if ( !steal_end_chk[idx - btl_ply_max][0] || !steal_end_chk[idx - btl_ply_max][1] )
			{
				if ( chr_wep_chk( btl_act_que_tbl[0] , 359 )!=0 )
				{
					num += 25 ;
				}
				if ( srnd() % 100 < num )
				{
					steal_item_no[(int)steal_msg_idx] = -1 ;
					if ( srnd() % 100 < 90 )
					{
						if ( !steal_end_chk[idx - btl_ply_max][0] && monster_dat_tbl[Attack_Target - btl_ply_max][15] != -1 )
						{
							steal_item_no[(int)steal_msg_idx] = monster_dat_tbl[idx - btl_ply_max][15] ;
							steal_end_chk[idx - btl_ply_max][0] = true ;
						}
					}
					else if ( !steal_end_chk[idx - btl_ply_max][1] && monster_dat_tbl[idx - btl_ply_max][16] != -1 )
					{
						steal_item_no[(int)steal_msg_idx] = monster_dat_tbl[idx - btl_ply_max][16] ;
						steal_end_chk[idx - btl_ply_max][1] = true ;
					}
					if ( steal_item_no[(int)steal_msg_idx] != -1 )
					{
						// The stolen item is added through item_chk only while the held count is
						// below STATUS_KCHECK_NOCHECK; the message is written either way.
						if ( get_have_item_num( steal_item_no[(int)steal_msg_idx] , 0 ) < STATUS_KCHECK_NOCHECK )
						{
							item_chk( steal_item_no[(int)steal_msg_idx] , 1 ) ;
						}
						steal_msg[(int)steal_msg_idx] = item_nam_tbl[(int)steal_item_no[(int)steal_msg_idx]] + "を盗んだ" ;
					}
					else if ( monster_dat_tbl[idx - btl_ply_max][15] != -1 || monster_dat_tbl[idx - btl_ply_max][16] != -1 )
					{
						steal_msg[(int)steal_msg_idx] = emy_name_get( idx ) + "から盗めなかった" ;
					}
					else
					{
						steal_msg[(int)steal_msg_idx] = emy_name_get( idx ) + "は盗める物がない" ;
					}
				}
				else if ( monster_dat_tbl[idx - btl_ply_max][15] == -1 && monster_dat_tbl[idx - btl_ply_max][16] == -1 )
				{
					steal_end_chk[idx - btl_ply_max][0] = true ;
					steal_end_chk[idx - btl_ply_max][1] = true ;
					steal_msg[(int)steal_msg_idx] = emy_name_get( idx ) + "は盗める物がない" ;
				}
				else
				{
					steal_msg[(int)steal_msg_idx] = emy_name_get( idx ) + "から盗めなかった" ;
				}
			}
			else
			{
				steal_msg[(int)steal_msg_idx] = emy_name_get( idx ) + "は盗める物がない" ;
			}
		}
		else
		{
			steal_msg[(int)steal_msg_idx] = "仲間から盗むなんてとんでもない!" ;
		}
		steal_msg_idx++ ;
	}
void nor_atk_flg_reset()
	{
		// Clears hit and critical flags for combatant indices 0..9; nor_atk_tag_set sets flags
		// only for targets it registers, so stale flags remain until this runs.
		for ( int i = 0 ; i < 10 ; i++ )
		{
			nor_atk_hit_flg[i] = false ;
			nor_atk_cri_flg[i] = false ;
		}
	}
/// <summary>
/// Resolves a normal attack. It resets sounds and the target list, applies konran redirection under
/// stat bit 8192, and limits targets to the target's side. Weapon checks 359, 77 or 91 hit every
/// target passing zen_tag_chk; 75 hits targets in the same btl_chr_pos or of size 4; against
/// enemies, 71 or 107 hit the target's column; anything else hits one target. Each hit is
/// registered, rolled through atk_hit_chk, and records hit and critical (other_flg bit 256).
/// Returns the last registered target.
/// </summary>
int nor_atk_tag_set( int act_idx , int tag_idx )
	{
		int num ;
		int tag_col ;
		int side_top ;
		int side_end ;
		int num5 ;
		dam_sound_reset () ;
		btl_target_reset () ;
		if (( btl_chr_stat[act_idx] & 8192 ) != 0 )
		{
			tag_idx = (short)konran_skl_tag_chk( act_idx , tag_idx , 0 ) ;
		}
		side_top = 0 ;
		side_end = btl_ply_max ;
		if ( tag_idx >= btl_ply_max )
		{
			side_top = btl_ply_max ;
			side_end = btl_chr_max ;
		}
		if ( chr_wep_chk( act_idx , 359 ) != 0 || chr_wep_chk( act_idx , 77 )!=0 || chr_wep_chk( act_idx , 91 )!=0 )
		{
			num = side_top ;
			for ( ; num < side_end ; num++ )
			{
				if ( zen_tag_chk( num )!=0 )
				{
					tag_idx = num ;
					tag_idx = btl_target_set( tag_idx ) ;
					atk_hit_chk( act_idx , tag_idx , 0 ) ;
					nor_atk_hit_flg[tag_idx] = attack_hit_flg ;
					nor_atk_cri_flg[tag_idx] = false ;
					if (( other_flg & 256 ) != 0 )
					{
						nor_atk_cri_flg[tag_idx] = true ;
					}
				}
			}
		}
		else if ( chr_wep_chk( act_idx , 359 ) != 0 || chr_wep_chk( act_idx , 75 ) != 0 )
		{
			num5 = tag_idx ;
			num = side_top ;
			for ( ; num < side_end ; num++ )
			{
				if ( btl_chr_pos[num5] == btl_chr_pos[num] || btl_chr_size[num] == 4 )
				{
					if ( zen_tag_chk( num )!=0 )
					{
						tag_idx = num ;
						tag_idx = btl_target_set( tag_idx ) ;
						atk_hit_chk( act_idx , tag_idx , 0 ) ;
						nor_atk_hit_flg[tag_idx] = attack_hit_flg ;
						nor_atk_cri_flg[tag_idx] = false ;
						if (( other_flg & 256 ) != 0 )
						{
							nor_atk_cri_flg[tag_idx] = true ;
						}
					}
				}
			}
		}
		else if ( tag_idx >= btl_ply_max && ( chr_wep_chk( act_idx , 71 ) != 0 || chr_wep_chk( act_idx , 107 )!=0 ))
		{
			num5 = tag_idx ;
			num = side_top ;
			for ( ; num < side_end ; num++ )
			{
				// The column is (btl_chr_area - 6) % 3. Area 7 gives column 1, and a size-3 enemy
				// in area 8 (column 2 = 1 + 1) is also hit; column 2 has no neighbour to its
				// right, hence tag_col != 2.
				tag_col = ( btl_chr_area[num5] - 6 ) % 3 ;
				if ( tag_col == ( btl_chr_area[num] - 6 ) % 3 || tag_col != 2 && tag_col + 1 == ( btl_chr_area[num] - 6 ) % 3 && btl_chr_size[num] == 3 )
				{
					if ( btl_chr_hp[num] > 0 )
					{
						tag_idx = num ;
						tag_idx = btl_target_set( tag_idx ) ;
						atk_hit_chk( act_idx , tag_idx , 0 ) ;
						nor_atk_hit_flg[tag_idx] = attack_hit_flg ;
						nor_atk_cri_flg[tag_idx] = false ;
						if (( other_flg & 256 ) != 0 )
						{
							nor_atk_cri_flg[tag_idx] = true ;
						}
					}
				}
			}
		}
		else
		{
			tag_idx = btl_target_set( tag_idx ) ;
			atk_hit_chk( act_idx , tag_idx , 0 ) ;
			nor_atk_hit_flg[tag_idx] = attack_hit_flg ;
			nor_atk_cri_flg[tag_idx] = false ;
			if (( other_flg & 256 ) != 0 )
			{
				nor_atk_cri_flg[tag_idx] = true ;
			}
		}
		num = 0 ;
		// For each registered target that was hit, an attack effect starts only when the actor
		// lacks flag2 bit 524288, auto battle is off and not changing, and sys_save[9] is 1;
		// battle_efe_idx keeps the last effect index.
		for ( ; num < tag_set_idx_max ; num++ )
		{
			if ( btl_tag_set_tbl[num] != -1 && nor_atk_hit_flg[(int)btl_tag_set_tbl[num]] )
			{
				if (( btl_chr_flg2[act_idx] & 524288 ) == 0 && !btl_auto_flg_chg_chk_flg && sys_save[9] == 1 && !btl_auto_flg )
				{
					battle_efe_idx = (short)btl_nor_atk_efe_set( act_idx , btl_tag_set_tbl[num] + 1 ) ;
				}
				num5 = 33 ;
				if ( ( other_flg & 256 ) == 0 && srnd() % 100 < num5 )
				{
				}
			}
		}
		return tag_idx ;
	}
/// <summary>
/// Returns the smallest y offset (column 4 + k * 5) among parts of rows matching the enemy number,
/// starting from 0, so only negative offsets count: {5,-12,-3} gives -12, and no match gives 0.
/// </summary>
int get_mon_pt_top_get( int idx )
	{
		int j ;
		int k ;
		int l ;
		int result = 0 ;
		l = btl_emy_no[idx - btl_ply_max] ;
		for ( j = 0 ; j < emy_wep_tbl.Length ; j++ )
		{
			if ( emy_wep_tbl[j][0] == l )
			{
				for ( k = 0 ; k < emy_wep_tbl[j][1] ; k++ )
				{
					if ( result > emy_wep_tbl[j][4 + k * 5] )
					{
						result = emy_wep_tbl[j][4 + k * 5] ;
					}
				}
			}
		}
		return result ;
	}
/// <summary>
/// Returns 0 when the selected item or skill must not be redirected by konran. Items are blocked by
/// any of the effect bits 1075382784. Only skills below index 80 are checked: the listed column-8
/// codes, a positive column 14, or column 3 equal to 1 or 15 block. Column 3 of 3, 4 or 5 allows
/// redirection only if a living party member is at position 0; column 3 of 10 allows it only if one
/// is at position 1 or of size 4.
/// </summary>
int tag_emy_chr_chg_chk()
	{
		int result = 1 ;
		if ( selBtl == 2 )
		{
			if (( item_effect_no_tbl[(int)have_item_list[itemIdx]][1] & 1075382784 ) != 0 )
			{
				result = 0 ;
			}
		}
		else if ( selBtl == 1 || selBtl == STATUS_KCHECK_NOCHECK )
		{
			if ( skillIdxSta < 80 )
			{
				if ( skill_data_tbl[skillIdxSta][8] == 264 || skill_data_tbl[skillIdxSta][8] == 265 )
				{
					result = 0 ;
				}
				else if ( skill_data_tbl[skillIdxSta][14] > 0 || skill_data_tbl[skillIdxSta][3] == 15 )
				{
					result = 0 ;
				}
				else if ( skill_data_tbl[skillIdxSta][8] == 19 || skill_data_tbl[skillIdxSta][8] == 59 || skill_data_tbl[skillIdxSta][8] == 35 || skill_data_tbl[skillIdxSta][8] == 66 || skill_data_tbl[skillIdxSta][3] == 1 || skill_data_tbl[skillIdxSta][8] == 261 )
				{
					result = 0 ;
				}
				else
				{
					int num ;
					if ( skill_data_tbl[skillIdxSta][3] == 3 || skill_data_tbl[skillIdxSta][3] == 5 || skill_data_tbl[skillIdxSta][3] == 4 )
					{
						result = 0 ;
						num = 0 ;
						for ( ; num < btl_ply_max ; num++ )
						{
							if ( btl_chr_pos[num] == 0 && btl_chr_hp[num] > 0 )
							{
								result = 1 ;
								break;
							}
						}
					}
					else if ( skill_data_tbl[skillIdxSta][3] == 10 )
					{
						result = 0 ;
						num = 0 ;
						for ( ; num < btl_ply_max ; num++ )
						{
							if ( btl_chr_pos[num] == 1 || btl_chr_size[num] == 4 )
							{
								if ( btl_chr_hp[num] > 0 )
								{
									result = 1 ;
									break;
								}
							}
						}
					}
				}
			}
		}
		return result ;
	}
/// <summary>
/// For each of four characters, checks the ids in four scr_hensu blocks against fixed ranges: 323
/// against [50,110), 327 against [110,137), and 331 and 485 against [137,190). Negative ids are
/// left alone. An out-of-range id is replaced by the matching copy saved by chr_soubi_keep if that
/// copy is in range, otherwise by -1.
/// </summary>
void ijyou_soubi_chk()
	{
		for ( int i = 0 ; i < 4 ; i++ )
		{
			if ( scr_hensu[323 + i] >= 0 )
			{
				if ( scr_hensu[323 + i] < 50 || scr_hensu[323 + i] >= 110 )
				{
					if ( keep_wep_tbl[i] < 50 || keep_wep_tbl[i] >= 110 )
					{
						scr_hensu[323 + i] = -1 ;
					}
					else
					{
							scr_hensu[323 + i] = keep_wep_tbl[i];
					}
				}
			}
			if ( scr_hensu[327 + i] >= 0 )
			{
				if ( scr_hensu[327 + i] < 110 || scr_hensu[327 + i] >= 137 )
				{
					if ( keep_amr_tbl[i] < 110 || keep_amr_tbl[i] >= 137 )
					{
						scr_hensu[327 + i] = -1 ;
					}
					else
					{
							scr_hensu[327 + i] = keep_amr_tbl[i];
					}
				}
			}
			if ( scr_hensu[331 + i] >= 0 )
			{
				if ( scr_hensu[331 + i] < 137 || scr_hensu[331 + i] >= 190 )
				{
					if ( keep_ace_tbl[i] < 137 || keep_ace_tbl[i] >= 190 )
					{
						scr_hensu[331 + i] = -1 ;
					}
					else
					{
							scr_hensu[331 + i] = keep_ace_tbl[i];
					}
				}
			}
			if ( scr_hensu[485 + i] >= 0 )
			{
				if ( scr_hensu[485 + i] < 137 || scr_hensu[485 + i] >= 190 )
				{
					if ( keep_ace_tbl2[i] < 137 || keep_ace_tbl2[i] >= 190 )
					{
						scr_hensu[485 + i] = -1 ;
					}
					else
					{
							scr_hensu[485 + i] = keep_ace_tbl2[i];
					}
				}
			}
		}
	}
/// <summary>
/// Snapshots the four equipment blocks for four characters; ijyou_soubi_chk can only fall back to
/// values captured by the latest call here.
/// </summary>
void chr_soubi_keep()
	{
		for ( int i = 0 ; i < 4 ; i++ )
		{
			keep_wep_tbl[i] = scr_hensu[323 + i] ;
			keep_amr_tbl[i] = scr_hensu[327 + i] ;
			keep_ace_tbl[i] = scr_hensu[331 + i] ;
			keep_ace_tbl2[i] = scr_hensu[485 + i] ;
		}
	}
/// <summary>
/// Sums three scr_hensu blocks for chr by mode: 0/2 use 303, 343 and 425; 1/3 use 311, 347 and 429;
/// 4 uses 315, 355 and 437; 5 uses 319, 351 and 433. Mode 0 adds wep_atk_chg_chk for ids from 50,
/// and mode 1 adds amr_def_tbl[id - 110] for ids from 110. Modes 0 and 1 cap at 9999 and the rest
/// at 999, so a mode-2 sum of 1200 gives 999; an unknown mode gives 0.
/// </summary>
int chr_full_para_get( int chr , int mode )
	{
		int num = 0 ;
		if ( mode == 0 || mode == 2 )
		{
			num = scr_hensu[303 + chr] + scr_hensu[343 + chr] + scr_hensu[425 + chr] ;
			if ( mode == 0 && scr_hensu[323 + chr] >= 50 )
			{
				num += wep_atk_chg_chk( chr , scr_hensu[323 + chr] ) ;
			}
		}
		else if ( mode == 1 || mode == 3 )
		{
			num = scr_hensu[311 + chr] + scr_hensu[347 + chr] + scr_hensu[429 + chr] ;
			if ( mode == 1 && scr_hensu[327 + chr] >= 110 )
			{
				num += amr_def_tbl[scr_hensu[327 + chr] - 110] ;
			}
		}
		else if ( mode == 4 )
		{
			num = scr_hensu[315 + chr] + scr_hensu[355 + chr] + scr_hensu[437 + chr] ;
		}
		else if ( mode == 5 )
		{
			num = scr_hensu[319 + chr] + scr_hensu[351 + chr] + scr_hensu[433 + chr] ;
		}
		if ( mode == 0 || mode == 1 )
		{
			if ( num > 9999 )
			{
				num = 9999 ;
			}
		}
		else if ( num > 999 )
		{
			num = 999 ;
		}
		return num ;
	}
/// <summary>
/// Maps item-number ranges to icon patterns using the same bounds as ijyou_soubi_chk: below 50
/// gives 316, 50..109 gives 318, 110..136 gives 324, 137..189 gives 326, and anything higher,
/// including numbers past item_nam_tbl, gives 316.
/// </summary>
int item_icon_ptn_get( int item_no )
	{
		int result = 316 ;
		if ( item_no < 50 )
		{
			result = 316 ;
		}
		else if ( item_no < 110 )
		{
			result = 318 ;
		}
		else if ( item_no < 137 )
		{
			result = 324 ;
		}
		else if ( item_no < 190 )
		{
			if (( item_dat_tbl[item_no][0] & 8 ) != 0 )
			{
				result = 326 ;
			}
			else
			{
				result = 326 ;
			}
		}
		else if ( item_no < item_nam_tbl.Length )
		{
			result = 316 ;
		}
		return result ;
	}
}

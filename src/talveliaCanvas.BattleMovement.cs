/*
 * Battle helpers sharing the canvas's per-character arrays, where players use indices below
 * btl_ply_max and enemies run from there up to btl_chr_max. emy_pos_sel_get picks the next target
 * area or player, skipping spots with no living character. Movement works by request: chr_move_req
 * records a target, chr_move_set advances each pending request once per frame and, when one ends,
 * calls chr_mov_tbl_req_chk for the next step of a table started by chr_mov_req_tbl_sub;
 * rnd_mov_pos_set and rnd_mov_chk feed random-move points into the same path. Sound requests are
 * counted down by their per-frame checks, and damage_bunkai_set splits damage into digits that
 * btl_kazu_ani_draw then animates. The rest covers target labels, revival, skill checks and the
 * skill item list.
 */
using Java;

public partial class talveliaCanvas : UnityEngine.MonoBehaviour
{
	// mode が 0 = 横移動
	// mode が 1 = 縦移動
	// mode が 2 = 標的指定
	// add は -1 の場合、対象が左にいるか、上にいるか
	// add が 1 の場合 - 対象が右にいるか、下にいるか
	private int emy_pos_sel_get(int mode, int add)
	{
		// Enemies occupy areas 6 and up, three to a row, so (area-6)%3 is the column and
		// (area-6)/3 the row; idx holds the column or row being searched and starts at 0.
		int idx = 0;
		int n,m;
		// If no living character is found in any column or row, the result falls back to
		// area_check-1.
		int ret_idx = area_check-1;

		if( mode == 0 ) {
			// The left-hand start is one column left of area_check's column, wrapping:
			// area_check%3 of 0 gives 2, 1 gives 0, and 2 keeps the default 1.
			if( add != 1 ) { //	敵が左に居ることを指定された場合
				idx = 1;
				// 同一グループ内での最小エリアを発見し格納
				if( area_check%3 == 0 ) { idx = 2; }
				else if( area_check%3 == 1 ) { idx = 0; }
			}
			else {//	敵が右に居ることを指定された場合
				// 同一グループ内での最大エリアを発見し格納
				if( area_check%3 == 0 ) { idx = 1; }
				else if( area_check%3 == 1 ) { idx = 2; }
			}
			// The right-hand start wraps one column right the same way (0→1, 1→2, 2→0 with idx
			// left at 0). Each of up to three passes scans living enemies in idx's column, then
			// steps one more column in the same direction, so every column is tried once.
			for( m=0; m < 3 ; m++ )
			{
				for( n = btl_ply_max; n < btl_chr_max; n++ ) {
					if( (btl_chr_area[n]-6)%3 == idx && btl_chr_hp[n] > 0 ) {
						// The result is the found enemy's area minus 6, shifted by add; e.g.
						// area_check 7 and add 1 give idx 2, and a living enemy in area 8 returns
						// 8-6+1 = 3.
						ret_idx = btl_chr_area[n]-6+add;
						break;
					}
				}
				// n stops short of btl_chr_max only when the inner loop broke on a match.
				if( n != btl_chr_max ) { break; }
				else {
					if( add != 1 ) { //	敵が左に居ることを指定された場合
						if( idx%3 == 0 ) { idx = 2; }
						else if( idx%3 == 1 ) { idx = 0; }
						else { idx = 1; }
					}
					else {//	敵が右に居ることを指定された場合
						if( idx%3 == 0 ) { idx = 1; }
						else if( idx%3 == 1 ) { idx = 2; }
						else { idx = 0; }
					}
				}
			}
		}
		else if( mode == 1 ) {
			idx = 0;
			// The row search starts at row 1 when area_check is 0 to 2, otherwise at row 0, and
			// tries the other row if nothing living is found; a hit returns its area minus 7.
			if( area_check/3 == 0 ) { idx = 1; }
			for( m=0; m < 2 ; m++ )
			{
				for( n = btl_ply_max; n < btl_chr_max; n++ ) {
					if( (btl_chr_area[n]-6)/3 == idx && btl_chr_hp[n] > 0 ) {
						ret_idx = btl_chr_area[n]-6-1;
						break;
					}
				}
				if( n != btl_chr_max ) { break; }
				// 存在するエリア位置を探す
				else {
					if( idx == 0 ) { idx = 1; }
					else if( idx == 1 ) { idx = 0; }
				}
			}
		}
		else {
			// Mode 2 searches players by the btl_chr_pos of selUse: position 0 starts at column 2
			// going left or 1 going right, position 1 at 0 or 2, any other value at 1 or 0; a hit
			// returns the player index itself.
			if( add != 1 ) { //	敵が左に居ることを指定された場合
				idx = 1;
				// 同一グループ内での最小エリアを発見し格納
				if( btl_chr_pos[selUse] == 0) { idx = 2; }
				else if( btl_chr_pos[selUse] == 1) { idx = 0; }
			}
			else {//	敵が右に居ることを指定された場合
				idx = 0;
				// 同一グループ内での最大エリアを発見し格納
				if( btl_chr_pos[selUse] == 0) { idx = 1; }
				else if( btl_chr_pos[selUse] == 1) { idx = 2; }
			}

			for( m=0; m < 3 ; m++ )
			{
				for( n = 0; n < btl_ply_max; n++ ) {
					if( btl_chr_pos[n]%3 == idx && btl_chr_hp[n] > 0 ) {
						ret_idx = n;
						break;
					}
				}
				if( n != btl_ply_max ) { break; }
				else {
					if( add != 1 ) { //	敵が左に居ることを指定された場合
						if( idx%3 == 0 ) { idx = 2; }
						else if( idx%3 == 1 ) { idx = 0; }
						else { idx = 1; }
					}
					else {//	敵が右に居ることを指定された場合
						if( idx%3 == 0 ) { idx = 1; }
						else if( idx%3 == 1 ) { idx = 2; }
						else { idx = 0; }
					}
				}
			}
		}
		return ret_idx;
	}

	// 効果音をリクエストする
	private void snd_req_set(int no, int wait)
	{
		if( btl_auto_flg ) {
			// In auto battle the delay is quartered with integer division, e.g. 10 becomes 2.
			wait /= 4;
		}
		// Only one request slot exists, so a later call replaces a sound that has not played yet.
		req_sound[0] = (sbyte)no;
		req_sound[1] = (sbyte)wait;
	}

	// 効果音のリクエストがあるかチェックし、効果音を鳴らす。
	private void snd_req_chk()
	{
		// -1 in slot 0 means nothing is pending. Called once per frame, the delay counts down and
		// the sound plays on the call after it reaches 0, so a wait of 2 plays on the third call.
		if(req_sound[0] != -1)
		{
			if(req_sound[1] <= 0)
			{
				req_sound[1] = 0;
				snd_req_sub(req_sound[0],1);
				req_sound[0] = -1;
			}
			else
			{
				req_sound[1]--;
			}
		}
	}

	// 動作パターンチェンジ状態を登録する
	private void chr_mov_req_tbl_sub(int idx, int req_tbl_no, int mode, int wait)
	{
		btl_chr_req_mov_dat[idx][0] = (sbyte)mode;
		btl_chr_req_mov_dat[idx][1] = (sbyte)req_tbl_no;
		// The step index is zeroed first because chr_mov_req_tbl reads it as the step to run; the
		// first step is issued at once and the returned next index is kept.
		btl_chr_req_mov_dat[idx][2] = 0;
		btl_chr_req_mov_dat[idx][2] = (sbyte)chr_mov_req_tbl(idx,btl_chr_req_mov_dat[idx][1],btl_chr_req_mov_dat[idx][2],btl_chr_req_mov_dat[idx][0],wait);
	}

	// 動作パターンチェンジ(ランダム移動)状態をチェックする
	private void chr_mov_tbl_req_chk(int idx)
	{
		if(btl_chr_req_mov_dat[idx][0] != -1)
		{
			// Later steps run with no extra wait; a result of -1 means the table is used up, and
			// the slot is cleared so slot 0 reads -1 again.
			btl_chr_req_mov_dat[idx][2] = (sbyte)chr_mov_req_tbl(idx,btl_chr_req_mov_dat[idx][1],btl_chr_req_mov_dat[idx][2],btl_chr_req_mov_dat[idx][0],0);
			if(btl_chr_req_mov_dat[idx][2] == -1)
			{
				btl_chr_req_mov_dat[idx][0] = (sbyte)-1;
				btl_chr_req_mov_dat[idx][1] = 0;
				btl_chr_req_mov_dat[idx][2] = 0;
			}
		}
	}

	// 動作パターンデータベースに基づいて登録した動作パターンから
	// 一つずつキャラクターの移動動作を登録する
	private int chr_mov_req_tbl(int idx, int req_tbl_no, int tbl_idx, int mode, int wait)
	{
		int ret = 0;
		int n,m,k;
		int z;

		// Each row starts with its step count, followed by five values per step: x offset, y
		// offset, target (-1 keeps mode), frame count and pattern offset (-1 for no change). mode
		// is read as a character number plus one, so it must be at least 1 when this table is
		// built.
		int[][] chr_auto_name_tbl = new int[][]{
			new int[]{ 3,(btl_chr_width[mode-1]>>1)+10+btl_chr_width[idx]-1, 0,-1, 2,2,	(btl_chr_width[mode-1]>>1)+10+btl_chr_width[idx]-1,0, -1,3,STATUS_KCHECK_NOCHECK,0,	0,idx+1,3,2},
			new int[]{ 3,(btl_chr_width[mode-1]>>1)+10+btl_chr_width[idx]-1, 0,-1, 1,2,	(btl_chr_width[mode-1]>>1)+10+btl_chr_width[idx]-1,0, -1,3,STATUS_KCHECK_NOCHECK,0,	0,idx+1,1,2},
			new int[]{ 2,0,0, idx+1, 1,1,	0,0, idx+1, 12,2},
		};

		// n is the character's own horizontal offset, subtracted below when moving relative to
		// another character.
		n = pos_x_get(idx, 0);
		btl_chr_ptn_chg[idx] = -1;
		btl_chr_ptn_chg_req[idx] = -1;
		// Returns -1 once tbl_idx reaches the row's step count.
		if( tbl_idx < chr_auto_name_tbl[req_tbl_no][0] && req_tbl_no < 3) {
			k = btl_chr_ptn[idx];
			m = get_wep_type(scr_hensu[262+idx], 0);
			z = chr_auto_name_tbl[req_tbl_no][tbl_idx*5+5];
			if( z != -1 ) {
				btl_chr_ptn_chg[idx] = (short)(k+z);
				// The STATUS_KCHECK_NOCHECK marker is also stored in btl_chr_ptn_chg_req, so
				// btl_chr_ptn_chg_chk keeps choosing an attack pattern from the frames left in the
				// move.
				if( z == STATUS_KCHECK_NOCHECK ) {
					btl_chr_ptn_chg_req[idx] = (short)z;
					btl_chr_ptn_chg[idx] = (short)attack_ptn_get(idx, 4, chr_auto_name_tbl[req_tbl_no][tbl_idx*5+4]);
				}
			}

			if( chr_auto_name_tbl[req_tbl_no][tbl_idx*5+3] != -1 ) {
				mode = chr_auto_name_tbl[req_tbl_no][tbl_idx*5+3];
			}

			m = chr_auto_name_tbl[req_tbl_no][tbl_idx*5+1];

			// A move relative to the character itself (mode == idx+1) keeps the table offset
			// unchanged.
			if( mode != idx+1 ) {
				m -= n;
			}

			k = chr_auto_name_tbl[req_tbl_no][tbl_idx*5+2];
			// For these character values or weapon cases the move collapses to a zero offset from
			// the character's own center, while any pattern change set above still applies.
			if( scr_hensu[262+idx] == 1 || scr_hensu[262+idx] == 2 || wep_tate(idx) || wep_yoko(idx) ) {
				m = k = 0;
				mode = idx+1;
			}

			chr_move_req(idx, m, k, mode, chr_auto_name_tbl[req_tbl_no][tbl_idx*5+4], 0, wait);

			tbl_idx++;
		}
		else {
			return -1;
		}

		// Returns the index of the next step to run.
		return tbl_idx;
	}

	// キャラクターの移動のリクエストデータを作る
	private void chr_move_req(int idx, int x, int y, int mode, int time, int now_time, int wait)
	{
		// mode 0 treats x,y as absolute coordinates; a value k above 0 makes them an offset from
		// character k-1's center. time must not be zero, since chr_move_set divides by it.
		btl_chr_move_req_pos[idx][0] = (short)x;
		btl_chr_move_req_pos[idx][1] = (short)y;
		btl_chr_move_req_mode[idx][0] = (sbyte)mode;
		btl_chr_move_req_mode[idx][1] = (sbyte)time;
		btl_chr_move_req_mode[idx][2] = (sbyte)now_time;
		btl_chr_move_req_mode[idx][3] = (sbyte)wait;
		// The current displacement is kept as the start point, so a new move begins where the
		// character now stands.
		btl_chr_keep_move_x[idx]=btl_chr_move_x[idx];
		btl_chr_keep_move_y[idx]=btl_chr_move_y[idx];
	}

	// キャラクターの移動のリクエスを一つずつ解除して、アニメを実行するように
	// リクエストする
	private void chr_move_set()
	{
		int n,m;
		int move_x	= 0;
		int move_y	= 0;
		int dashoff	= 0;

		chr_move_flg=false;
		// btl_move_wait pauses every move; while it counts down, the frame still reports movement
		// in progress.
		if(btl_move_wait<=0)
		{
			for( n=0 ; n < btl_chr_max ; n++ )
			{
				if(btl_chr_move_req_mode[n][0]!=-1)
				{
					dashoff=0;
					if(n<btl_ply_max)
					{
						// Only players add the pos_x_get offset to their center.
						dashoff=pos_x_get(n,0);
					}
					chr_move_flg=true;

					// move_x and move_y form the absolute start position: center plus offset plus
					// the displacement kept when the request was made.
					move_x=btl_chr_cen_x[n]+dashoff+btl_chr_keep_move_x[n];
					move_y=btl_chr_cen_y[n]+btl_chr_keep_move_y[n];

					if(btl_chr_move_req_mode[n][0]==0){
						// The distance is divided by the frame count before multiplying by the
						// current frame, so a distance of 10 over 3 frames gives 0, 3, 6; the
						// final frame snaps to the exact target so the integer remainder is not
						// lost.
						btl_chr_move_x[n]=(short)((btl_chr_move_req_pos[n][0]-move_x)/btl_chr_move_req_mode[n][1]*btl_chr_move_req_mode[n][2]);
						btl_chr_move_y[n]=(short)((btl_chr_move_req_pos[n][1]-move_y)/btl_chr_move_req_mode[n][1]*btl_chr_move_req_mode[n][2]);
						btl_chr_move_x[n]+=btl_chr_keep_move_x[n];
						btl_chr_move_y[n]+=btl_chr_keep_move_y[n];
						if(btl_chr_move_req_mode[n][2]==btl_chr_move_req_mode[n][1]){
							btl_chr_move_x[n]=(short)(btl_chr_move_req_pos[n][0]-(btl_chr_cen_x[n]+dashoff));
							btl_chr_move_y[n]=(short)(btl_chr_move_req_pos[n][1]-btl_chr_cen_y[n]);
						}
					}
					else{
						m=btl_chr_move_req_mode[n][0]-1;
						// Here the target is character m's center plus the request offset; on the
						// final frame the dashoff terms cancel and the displacement becomes that
						// point minus this character's center.
						btl_chr_move_x[n]=(short)((btl_chr_cen_x[m]+dashoff+btl_chr_move_req_pos[n][0]-move_x)/btl_chr_move_req_mode[n][1]*btl_chr_move_req_mode[n][2]);
						btl_chr_move_y[n]=(short)((btl_chr_cen_y[m]+btl_chr_move_req_pos[n][1]-move_y)/btl_chr_move_req_mode[n][1]*btl_chr_move_req_mode[n][2]);
						btl_chr_move_x[n]+=btl_chr_keep_move_x[n];
						btl_chr_move_y[n]+=btl_chr_keep_move_y[n];
						if(btl_chr_move_req_mode[n][2]==btl_chr_move_req_mode[n][1]){
							btl_chr_move_x[n]=(short)(btl_chr_cen_x[m]+dashoff+btl_chr_move_req_pos[n][0]-(btl_chr_cen_x[n]+dashoff));
							btl_chr_move_y[n]=(short)(btl_chr_cen_y[m]+btl_chr_move_req_pos[n][1]-btl_chr_cen_y[n]);
						}
					}

					// While the per-request wait in [3] counts down, the current frame stays put;
					// after it runs out the frame advances, and the request ends once frame time
					// has been shown.
					if(btl_chr_move_req_mode[n][3]==0){
						btl_chr_move_req_mode[n][2]++;
						if(btl_chr_move_req_mode[n][2]>btl_chr_move_req_mode[n][1]){
							btl_chr_move_req_pos[n][0]=0;
							btl_chr_move_req_pos[n][1]=0;
							btl_chr_move_req_mode[n][0]=-1;
							btl_chr_move_req_mode[n][1]=0;
							btl_chr_move_req_mode[n][2]=0;
							btl_chr_move_req_mode[n][3]=0;
							btl_chr_ptn_chg_req[n]=-1;
							if(ran_move_mode==1){
								// -int.MaxValue-1 is int.MinValue, so this sets the top flag bit
								// on the acting character; btl_chr_ptn_chg_chk reads and clears
								// that bit.
								btl_chr_flg[btl_act_que_tbl[0]]|=-int.MaxValue-1;
							}
							else if(ran_move_mode==2){
								// Queues an 8-frame move back to the character's own center.
								chr_move_req(n,0,0,n+1,8,0,0);
							}
							if(flash_req_flg==true){
								other_flg|=512;
								flash_req_flg=false;
							}
							// If a pattern table is active, its next step is issued here and
							// replaces the return move queued just above.
							chr_mov_tbl_req_chk(n);
						}
					}
					else{
						btl_chr_move_req_mode[n][3]--;
					}
				}
			}
		}
		else{
			chr_move_flg=true;
			btl_move_wait--;
		}
	}







	// バトル中の動作パターンチェンジの継続時間を減らす
	// 継続時間が過ぎている動作パターンチェンジフラグは解除する
	private void btl_chr_ptn_chg_chk()
	{
		int n;
		int m,k;

		for(n=0;n<btl_ply_max;n++)
		{
			// Players carrying the top flag bit get pattern attack_ptn_get(n,2,1) while their
			// change differs from base +2; once it equals base +2, the change and the bit are
			// cleared and bit 512 is set in other_flg.
			if((btl_chr_flg[n]&-int.MaxValue-1)!=0)
			{
				k = btl_chr_ptn[n];
				m = get_wep_type(scr_hensu[262+n], 0);
				if(btl_chr_ptn_chg[n]!=k+2)
				{
					btl_chr_ptn_chg[n]=(short)attack_ptn_get(n,2,1);
				}
				else
				{
					btl_chr_ptn_chg[n]=-1;
					btl_chr_flg[n]&=int.MaxValue;
					other_flg|=512;
				}
			}
			else if(btl_chr_ptn_chg_req[n]==STATUS_KCHECK_NOCHECK && btl_chr_move_req_mode[n][1] > btl_chr_move_req_mode[n][2])
			{
				// The last argument is frames still left in the move minus one, e.g. time 3 at
				// frame 1 gives 1.
				btl_chr_ptn_chg[n]=(short)attack_ptn_get(n, 4, btl_chr_move_req_mode[n][1] - 1 - btl_chr_move_req_mode[n][2]);
			}
		}
	}

	// ランダム移動での移動先を決める
	private void rnd_mov_pos_set(int idx, int tag, int wait)
	{
		// The point always lies half the target's width plus 5 to its right; n%3 picks the height.
		int n = srnd()%90;
		int m = (btl_chr_width[tag]>>1)+5;
		int k = btl_chr_cen_y[tag] - (btl_chr_height[tag]>>2);

		// Only seven slots exist, so other idx values are ignored.
		if( idx < 0 || idx >= 7 ) {
			return;
		}
		// 0 gives the target's center height, 1 half its height above its bottom (center plus 16
		// in area 14), 2 a quarter of its height above center.
		if( n%3 == 0 ) {
			ran_move_tag_pos[(int)idx][0]=(short)(btl_chr_cen_x[tag]+m);
			ran_move_tag_pos[(int)idx][1]=(short)(btl_chr_cen_y[tag]);
		}
		else if( n%3 == 1 ) {
			k = btl_chr_down_y[tag] - (btl_chr_height[tag]>>1);
			if(btl_chr_area[tag]==14) { //	城の時は、中心
				k = btl_chr_cen_y[tag]+16;
			}
			ran_move_tag_pos[(int)idx][0]=(short)(btl_chr_cen_x[tag]+m);
			ran_move_tag_pos[(int)idx][1]=(short)(k);
		}
		else {
			ran_move_tag_pos[(int)idx][0]=(short)(btl_chr_cen_x[tag]+m);
			ran_move_tag_pos[(int)idx][1]=(short)(k);
		}
		ran_move_wait[(int)idx]=(byte)wait;
	}







	// ランダム移動のリクエストを一つずつ解除して移動リクエストを出す
	private void rnd_mov_chk()
	{
		// Each call handles one slot for the acting character, only when no move is running or
		// ran_move_mode is 2.
		int n=1;
		int rand = btl_act_que_tbl[0];
		if( ran_move_tag_tbl_idx != -1 && ran_move_tag_tbl_idx < 7 ) {
			if( ran_move_mode == 2 || !chr_move_flg ) {
				if( ran_move_tag_pos[(int)ran_move_tag_tbl_idx][0] != -1 ) {
					if( ran_move_wait[(int)ran_move_tag_tbl_idx] <= 0 ) {
						// The jump is an absolute move lasting one frame.
						chr_move_req(rand,
									 ran_move_tag_pos[(int)ran_move_tag_tbl_idx][0],
									 ran_move_tag_pos[(int)ran_move_tag_tbl_idx][1],
									 0,n,0,0);
						ran_move_tag_pos[(int)ran_move_tag_tbl_idx][0]=(short)-1;
						ran_move_tag_pos[(int)ran_move_tag_tbl_idx][1]=(short)-1;
						// Processing stops at slot 7 or at the first slot with no position,
						// setting ran_move_tag_tbl_idx to -1.
						if( ran_move_tag_tbl_idx+1 >= 7 || ran_move_tag_pos[ran_move_tag_tbl_idx+1][0] == -1 ) {
							ran_move_tag_tbl_idx=-1;
						}
						else {
							ran_move_tag_tbl_idx++;
						}
					}
					else {
						ran_move_wait[(int)ran_move_tag_tbl_idx]--;
					}
				}
			}
		}
	}

	// ダメージ数値を制限する
	private int damage_counter_stop(int damage,int mode)
	{
		// Damage is capped at 999999, the six digits damage_bunkai_set can split.
		if(damage>999999)
		{
			damage=999999;
		}
		// Outside mode 1 a zero or negative value is raised to 1, e.g. -5 shows as 1; mode 1 keeps
		// 0 and negatives.
		if(mode!=1 && damage<=0)
		{
			damage=1;
		}
		return damage;
	}








	// スキルの対象者を表示する(味方全体-敵味方など)
	private void skill_target_name_draw()
	{
		string   str;
		string ans=string.Empty;

		window_draw(0,412,SCREEN_WIDTH,48,64);

		setColor(16777215);
		setHutiColor(0);
		// The label uses 味方 unless btl_pha is 7.
		str="味方";
		if(btl_pha==7)
		{
			str="敵";
		}
		// btl_com_dat 3 reads the held item at itemIdx and leaves ans empty when any of the
		// 4195328 bits are set in its flags; btl_com_dat 1 checks the acting character's weapons;
		// anything else uses column 3 of the skill at skillIdxSta.
		if(btl_com_dat==3 && (item_effect_no_tbl[(int)have_item_list[(int)itemIdx]][1]&4195328)==0)
		{
			if((item_effect_no_tbl[(int)have_item_list[(int)itemIdx]][1]&1075380224)!=0 || get_item_heal(have_item_list[(int)itemIdx],0)==11)
				ans=str+"全体";
			else if(btl_pha==6)
				ans=ply_name_tbl[(int)scr_hensu[262+(int)selUse]];
			else
				ans=emy_name_get(selUse+btl_ply_max);
		}
		else if(btl_com_dat==1)
		{
			if(chr_wep_chk(btl_act_que_tbl[0],359)!=0 || chr_wep_chk(btl_act_que_tbl[0],77)!=0 || chr_wep_chk(btl_act_que_tbl[0],91)!=0)
				ans=str+"全体";
			else if(chr_wep_chk(btl_act_que_tbl[0],359)!=0 || chr_wep_chk(btl_act_que_tbl[0],75)!=0)
				ans=str+"縦列";
			else if(chr_wep_chk(btl_act_que_tbl[0],71)!=0 || chr_wep_chk(btl_act_que_tbl[0],107)!=0)
				ans=str+"横列";
			else if(btl_pha==6)
				ans=ply_name_tbl[(int)scr_hensu[262+(int)selUse]];
			else
				ans=emy_name_get(selUse+btl_ply_max);
		}
		else
		{
			if(skill_data_tbl[(int)skillIdxSta][3]==0 || skill_data_tbl[(int)skillIdxSta][3]==4)
			{
				if(btl_pha==6)
					ans=ply_name_tbl[(int)scr_hensu[262+(int)selUse]];
				else if(btl_chr_area[(int)btl_ply_max]==12 && btl_chr_area[(int)btl_ply_max]==13)
					ans=emy_name_get(0+btl_ply_max);
				else
					ans=emy_name_get(selUse+btl_ply_max);
			}
			else if(skill_data_tbl[(int)skillIdxSta][3]==11 || skill_data_tbl[(int)skillIdxSta][3]==12)
				ans=str+"全体";
			else if(skill_data_tbl[(int)skillIdxSta][3]==13 || skill_data_tbl[(int)skillIdxSta][3]==14)
				ans="敵味方全体";
			else if(skill_data_tbl[(int)skillIdxSta][3]==13 || skill_data_tbl[(int)skillIdxSta][3]==15)
				ans="女性";
			else if(skill_data_tbl[(int)skillIdxSta][3]==3 || skill_data_tbl[(int)skillIdxSta][3]==5)
				ans=str+"前列";
			else if(skill_data_tbl[(int)skillIdxSta][3]==10)
				ans=str+"後列";
			else if(skill_data_tbl[(int)skillIdxSta][3]==8 || skill_data_tbl[(int)skillIdxSta][3]==9)
				ans=str+"縦列";
			else if(skill_data_tbl[(int)skillIdxSta][3]==6)
				ans=str+"横列";
		}

		// The line joins the acting player's name, the command text from game_btl_str, ⇒ and the
		// target, centered at y 420.
		int n=scr_hensu[262+(int)btl_act_que_tbl[0]];
		string m=ply_name_tbl[n]+":"+game_btl_str[(int)selBtlBk]+"⇒"+ans;
		drawStringCenter(m,SCREEN_CTR_X,420);
	}

	// ダメージ数値を 1桁ずつ分解命令する
	private int damage_bunkai_set(int idx,int dam)
	{
		int n;
		int ans=0;

		// The sign is dropped. Digits are stored least significant first, each entry holding the
		// digit, its animation frame and its start delay.
		if(dam<0)
		{
			dam*=-1;
		}
		while(dam!=0)
		{
			// Past six digits the rest is dropped, logged only in debug mode.
			if(ans>=6)
			{
				if(Java.IApplication.DebugMode()){
					Java.Log.debug("ダメージ数値桁オーバーエラー");
				}
				break;
			}
			n=dam%10;
			dam/=10;
			btl_dam_moji[idx][ans][0]=(sbyte)n;
			btl_dam_moji[idx][ans][1]=(sbyte)0;
			// The ones digit starts at frame 1 with no delay, higher digits at frame 0 with delay
			// ans-1; e.g. 345 gives (5,1,0), (4,0,0), (3,0,1). Zero writes nothing and returns 0.
			btl_dam_moji[idx][ans][2]=(sbyte)(ans-1);
			if(ans==0)
			{
				btl_dam_moji[idx][ans][1]=(sbyte)1;
				btl_dam_moji[idx][ans][2]=(sbyte)0;
			}
			ans++;
		}
		return ans;
	}

	//	数値が何桁かを取得する
	private  int kazu_keta_get(int num)
	{
		int keta=0; //	桁数

		if(num<0)
		{
			num*=-1;
		}

		// Counts decimal digits of the absolute value: 1200 gives 4, 0 gives 0.
		while(num!=0)
		{
			num/=10;
			keta++;
		}
		return keta;
	}


	// ダメージ数値を分解したものを表示する
	private void btl_kazu_ani_draw(int idx,int psX,int psY,int keta,int col,int img_no)
	{
		int n=0;
		int k=0;
		int i=1;
		int[] img_offset_tbl = new int[]{9,10};
		int[] width_tbl = new int[]{19,19};
		int img_h=(int)img_offset_tbl[img_no];
		int i100=0;
		int n28=14+col*10;
		byte[] tmppos = new byte[]{12,15,8,0,3,0,0,0};
		int[][] y_tbl = new int[][]{
			new int[]{70,60,80,90},
			new int[]{70,60,80,90},
		};

		//	桁数のセンターとり
		psX+=width_tbl[(int)img_no]*(keta-1)>>1;
		// The line above moves psX right by half the total width, since digits are drawn right to
		// left; 3 digits give 19*2>>1 = 19. The rightmost digit is then kept from passing x 952.
		if(psX+19>952)
		{
			psX=933;
		}

		do
		{
			// Frame 0 means the digit has not started; such digits are offset in y by +0, +1, +3,
			// +7 in turn within one call.
			if(btl_dam_moji[idx][n][1]==0)
			{
				draw_ptn(
					y_tbl[(int)img_no][(int)col]+btl_dam_moji[idx][n][0],	// ptn
					psX-3,	// x
					psY-tmppos[(int)btl_dam_moji[idx][n][1]]+i100	// y
					);
				i100+=i;
				i+=i;
			}
			else
			{
				// Started digits are drawn tmppos[frame] above psY: 15, 8, 0, 3 for frames 1 to 4,
				// then 0.
				draw_ptn(
					y_tbl[(int)img_no][(int)col]+btl_dam_moji[idx][n][0],	// ptn
					psX-3,	// x
					psY-tmppos[(int)btl_dam_moji[idx][n][1]]	// y
				);
			}
			// The frame advances only after the start delay has run out, and stops at 7.
			if(btl_dam_moji[idx][n][1]<7 && btl_dam_moji[idx][n][1]!=-1 && btl_dam_moji[idx][n][2]<=0)
			{
				btl_dam_moji[idx][n][1]++;
			}
			if(btl_dam_moji[idx][n][2]>0)
			{
				btl_dam_moji[idx][n][2]--;
			}
			psX-=width_tbl[(int)img_no];
			if(keta!=0)
			{
				keta--;
			}
			n++;
			// The do-while draws at least one digit even when keta is 0, and never more than the
			// six stored.
			if(n==6)
			{
				break;
			}
		}while(keta!=0);
	}






	// モンスターデータをコピーする
	private void monster_data_copy(int idx,int tag,int mode)
	{
		if(mode==0)
		{
			// Only mode 0 copies, taking the first 20 values of row tag into row idx.
			for( int n=0 ; n < 20 ; n++ )
			{
				monster_dat_tbl[(int)idx][(int)n]=monster_dat_tbl[(int)tag][(int)n];
			}
		}
	}

	// エリアから敵の配列No を取得する
	private int area_emy_idx_get(int area)
	{
		// Areas 6 to 11 map through area_emy_idx_tbl; an area below both 6 and btl_ply_max is its
		// own player index; anything else gives btl_ply_max, the first enemy index.
		if(area>=6 && area<12)
		{
			return area_emy_idx_tbl[(int)area-6];
		}
		else if(area<6 && area<btl_ply_max)
		{
			return area;
		}
		return btl_ply_max;
	}


	// エリアから敵の有無を取得する
	private int area_chr_chk(int area)
	{
		int ans=0;

		if(area>=6)
		{
			// An enemy area is empty when its entry is -1; areas below 6 always report occupied.
			if(area_emy_idx_tbl[(int)area-6]!=-1)
			{
				ans=1;
			}
			return ans;
		}
		return 1;
	}


	// 味方、敵の通常攻撃の攻撃効果No. から種類を取得する
	private  int btl_nor_atk_efe_set(int use_idx, int tag_idx)
	{
		int ans = -1;

		if(use_idx<btl_ply_max)
		{
			int n = -1;
			//	武器以外の場合は-1になる
			if(scr_hensu[323+scr_hensu[262+use_idx]]>=0)
				n=get_wep_type(scr_hensu[262+use_idx],0);
			ans=effect_request(get_btl_atk_efe_no(use_idx, n, 0, 1),0,0,tag_idx,atk_btl_wait);
		}
		else
		{
			// Enemies always use effect 8 with a wait of 2.
			ans=effect_request(8,0,0,tag_idx,2);
		}
		return ans;
	}

	// ダメージによって、効果音をリセットする
	private void dam_sound_reset()
	{
		for( int n = 0 ; n < 30 ; n++ ) {
			req_dam_sound[n] = -1;
		}
		snd_set_idx_max = 0;
	}

	// ダメージによる効果音を設定する
	private void dam_sound_set()
	{
		int n;
		int item_use = 0;

		for( n=0; n < snd_set_idx_max ; n++ ) {
			// Each active slot counts down once per call, plays sound 15 when it reaches 0, then
			// becomes -1; a 2 plays on the third call. When no slot is active, the scan range
			// resets.
			if( req_dam_sound[n] >= 0 ) {
				if( req_dam_sound[n] == 0 ) {
					snd_req_sub(15,1);
				}
				req_dam_sound[n]--;
				item_use = 1;
			}
		}
		if( item_use == 0 ) {
			snd_set_idx_max=0;
		}
	}


	// 戦闘不能状態からの復帰状態を設定する
	private void revival_set(int idx, int dat)
	{
		if(dat>0)
		{
			// dat is a percentage of max HP in integer math: max 5000 and dat 30 give 1500, while
			// max 50 and dat 1 give 0.
			btl_chr_hp[(int)idx]=btl_chr_hp_max[(int)idx]*dat/100;
		}
		else
		{
			// Otherwise HP is 12000, capped at max HP.
			btl_chr_hp[(int)idx]=12000;
			if(btl_chr_hp[(int)idx]>btl_chr_hp_max[(int)idx])
			{
				btl_chr_hp[(int)idx]=btl_chr_hp_max[(int)idx];
			}
		}
		btl_chr_hp_write[(int)idx]=btl_chr_hp[(int)idx];
		btl_chr_flg[(int)idx]=0;
		// Only the bits in 322962434 survive in btl_chr_flg2.
		btl_chr_flg2[(int)idx]&=322962434;
		btl_chr_stat[(int)idx]=0;
		btl_act_que_time_cnt[(int)idx]=btl_act_stn_time*20;
		btl_chr_death--;
		// With one fewer dead, the character goes to the slot just after the living entries:
		// btl_chr_max 8 and btl_chr_death 2 after the decrement give index 5.
		btl_act_que_tbl[(btl_chr_max-btl_chr_death-1)]=(short)idx;
		btl_chr_vector[(int)idx]=0;

		if(idx<btl_ply_max)
		{
			int n=scr_hensu[262+(int)idx];
			// HP is written back into scr_hensu for the character at 262+idx, cast to short.
			scr_hensu[287+(int)n]=(short)btl_chr_hp[(int)idx];
			btl_ply_death--;
		}
		else
		{
			btl_mst_max++;
			btl_chr_death_turn[idx-btl_ply_max]=0;
			// The enemy's attribute is restored from field 12 of its monster data, and its row
			// counter rises, position 0 counting as front.
			btl_mst_zoku[idx-btl_ply_max]=(byte)monster_dat_tbl[idx-btl_ply_max][12];
			if(btl_chr_pos[(int)idx]==0)
			{
				forward_cnt++;
			}
			else
			{
				back_cnt++;
			}
		}
		jskill_chk(idx);
	}

	// スキルを使用できるかどうかをチェックする
	private int skill_use_chk(int chr, int skill_no, int sp, int mode)
	{
		int n;
		int ans=0;

		// Returns 0 when usable and 1 when not.
		if(ans==0)
		{
			if(mode==1)
			{
				// Mode 1 fails when sp is below the cost from ace_shouhi_sp_get.
				n=ace_shouhi_sp_get(btl_narabi_idx_get(chr),(int)skill_data_tbl[skill_no][0],(int)skill_no);
				if(sp<n)
				{
					ans = 1;
				}
				if(skill_data_tbl[skill_no][3] == 10)
				{ //スキルの対象が後列全員の場合→使用時に使っちゃうと即スキル使用不可となるため
					for(n = (int)btl_ply_max; n < (int)btl_chr_max; n++)
					{
						if((btl_chr_pos[n] == 1 || btl_chr_size[n] == 4) && btl_chr_hp[n]>0)
						{
							break;
						}
					}
					if(n == btl_chr_max)
					{
						ans = 1;
					}
				}
			}
			else
			{
				if(sp<ace_shouhi_sp_get(btl_narabi_idx_get(chr),(int)skill_data_tbl[skill_no][0],(int)skill_no))
				{
					ans = 1;
				}
			}
			if(ans==0 && mode==0)
			{
				// Mode 0 also requires column 2 to be 9 and column 8 to be -1.
				if(skill_data_tbl[skill_no][2] != 9 || skill_data_tbl[skill_no][8] != -1)
				{
					ans=1;
				}
			}
		}
		return ans;
	}

	// キャラクターが使用したスキルの数を取得する
	private int get_use_skill_cnt(int zoku,int chr)
	{
		int n, i103, i104;
		int ans=0;

		// zoku 1 to 4 each cover 13 values of n: zoku 2 checks n 13 to 25, asking sint_bit_get
		// about positions 14 to 26 of the 15-entry block at 361+chr*15. zoku 5 sets an empty range
		// and returns 0.
		i104=(int)(zoku-1)*13;
		i103=i104+13;

		if(zoku==5)
		{
			i104 = 999;
			i103 = 0;
		}

		for( n = i104; n < i103; n++ )
		{
			if(sint_bit_get(scr_hensu,361+(int)chr*15,15,n+1)!=0)
			{
				ans++;
			}
		}
		return ans;
	}

	// スキル発動の可能なアイテムを作成する
	private void use_skill_list_set(int chr, int mode)
	{
		int n, m;
		int k = 0;
		int have_item_idx_max = 80;

		// The list is rebuilt from empty; a negative chr leaves it empty, and mode is not read.
		have_item_list_max = 0;
		if(chr>=0)
		{
			for( m=0 ; m < scr_hensu[973+chr] ; m++ ) {
				// Entry m of this character's block of 100 at 977 is listed with its slot m;
				// scr_hensu[973+chr] gives the count.
				n = scr_hensu[977+m+chr*100];
				have_item_list_idx[(int)have_item_list_max]=(short)m;
				have_item_list[(int)have_item_list_max]=(short)n;
				have_item_list_max = (short)(have_item_list_max+1);
			}
		}
	}
}

/*
 * Runs a five-character name entry screen, converts stored name codes to and from display strings,
 * draws the mini map, and keeps the battle turn queue. Each character's name is five codes in
 * scr_flg starting at 871 + chr_no*5, where a code that reads 255 as a masked byte marks an empty
 * place. name_data_get copies these codes into input_name for editing, and name_str_set rebuilds
 * ply_name_tbl from them through name_str_tbl. In battle, que_tbl_move_chk lowers each living
 * character's btl_act_que_time_cnt by its agility. act_que_time_cnt_zero_chk then finds the first
 * character at zero, and que_tbl_reset sorts btl_act_que_tbl so that index 0 holds the lowest
 * remaining count.
 */
using UnityEngine;
using System.Text;
using Java;
using KeyPad;

public partial class talveliaCanvas : MonoBehaviour {

    /// <summary>
    /// Runs one frame of name entry as a state machine on name_input_end. State 0 picks the
    /// character to rename through sel_ctrl, state 1 edits input_name on a character grid by touch
    /// or cursor, and state 2 shows a yes/no confirmation. With mode 0 the accepted name goes to
    /// the chosen character's slot. Any other mode writes it to slot 4 and checks it against
    /// scr_password_tbl.
    /// </summary>
    private void name_input_ctrl(int mode)
    {
        // Each frame sets one cptDrw bit chosen by mode: bit 16 for mode 0 and bit 25 for any
        // other mode.
        if (mode == 0)
            cptDrw |= (int)(1 << 16);
        else
            cptDrw |= (int)(1 << 25);

	    int a = 0, b = 0, c = 0, e = 0;
	    // max is the name length; input_name and every scr_flg name slot hold five codes.
	    int max = 5;

	    // In state 0, joyTrg bit 5 or 20 starts editing the highlighted character and loads its
	    // saved name, and bit 21 leaves through scr_hensu[246]/[247]. Otherwise the selection
	    // moves.
	    if (name_input_end == 0) {
		    if( (((joyTrg >> 5) & 1)!=0) || (((joyTrg >> 20) & 1)!=0) ) {
			    name_input_end = 1;
			    name_input_csr_x = 0;
			    name_input_csr_y = 0;
                sftKeyChg = 22;
                sftKeyChg2 = 10;
			    snd_req_sub(17, 1);
			    // name_data_get sets name_input_idx to the number of non-empty codes, so new input
			    // continues after the existing name.
			    name_data_get( input_chr_no );
		    }
		    else if( (((joyTrg >> 21) & 1)!=0) ) {
			    scr_hensu[246] = 1;
			    scr_hensu[247] = 0;
			    not_flip_cnt = 1;
			    snd_req_sub(17, 1);
		    }
		    else {
			    cur_input_idx = (byte)sel_ctrl();
			    // scr_hensu[262 + position] gives the character number behind the selected
			    // position.
			    input_chr_no = (short)scr_hensu[262+cur_input_idx];
		    }
	    }
        else
        {
		    // c is the first name_num_tbl row of the current page; rows are read as c +
		    // name_input_csr_y, so each of the three name_input_mode values uses its own block of
		    // rows.
		    c = name_type_line_idx[name_input_mode];

		    if( name_input_end == 1 )
            {
			    // Touch input is handled only when sys_save[12] is 0; otherwise the joystick
			    // branches below move the cursor.
			    if( sys_save[12] == 0 ) {
                    Vector2 pos = KeyPad.KeyPad.GetTouchAreaOfsPos( SCREEN_OFS_X + 160, 180, 640, 336);
                    // Touch cells are 64 by 48 pixels, ten to a row, and only their top-left 40 by
                    // 40 pixels count. The linear index is folded into a five-wide cursor grid, so
                    // one touch row covers two cursor rows. Example: pos (200, 60) gives column 3,
                    // row 1, index 13, so csr_x 3 and csr_y 2.
                    if( (int)pos.x != -1 && (int)pos.y != -1 && (int)pos.x % 64 <= 40 && (int)pos.y % 48 <= 40)
                    {
                        name_input_csr_x = (short)(((int)pos.x / 64 + ((int)pos.y / 48 * 10)) % 5);
                        name_input_csr_y = (short)(((int)pos.x / 64 + ((int)pos.y / 48 * 10)) / 5);
                        b = name_num_tbl[c+name_input_csr_y][name_input_csr_x];
                        // Negative table entries are modifiers that rewrite the last code entered:
                        // -2 and -3 act, and any other negative value at most plays the sound.
                        if( b < 0 ){
                            e = 0;
                            // e records whether the sound already played because there was room.
                            // The modifier branches play it only when e is 0, so a change made to
                            // a full name still gives one sound.
                            if( name_input_idx < max ){
                                snd_req_sub(17, 1);
                                e = 1;
                            }
                            if( name_input_idx > 0 ){
                                if( b == -2 )
                                {
                                    // -2 acts only when the last code is 83 or lies in 5–19,
                                    // 25–29, 86–100 or 106–110. Codes in 5–19 and 86–100 gain 41,
                                    // codes in 25–29 and 106–110 gain 36, and 83 becomes 161.
                                    // Example: 10 becomes 51, and 27 becomes 63.
                                    if( input_name[name_input_idx-1] == 83 ||
                                        ((5 <= input_name[name_input_idx-1] && input_name[name_input_idx-1] < 20) ||
                                         (25 <= input_name[name_input_idx-1] && input_name[name_input_idx-1] < 30) ||
                                         (86 <= input_name[name_input_idx-1] && input_name[name_input_idx-1] < 101) ||
                                         (106 <= input_name[name_input_idx-1] && input_name[name_input_idx-1] < 111))){
					                    if( (5 <= input_name[name_input_idx-1] && input_name[name_input_idx-1] < 20) ||
                                            (86 <= input_name[name_input_idx-1] && input_name[name_input_idx-1] < 101) ){
						                    if( e == 0 ) snd_req_sub(17, 1);
						                    input_name[name_input_idx-1] += 41;
					                    }
					                    else if( (25 <= input_name[name_input_idx-1] && input_name[name_input_idx-1] < 30) ||
                                                 (106 <= input_name[name_input_idx-1] && input_name[name_input_idx-1] < 111) ){
						                    if( e == 0 ) snd_req_sub(17, 1);
						                    input_name[name_input_idx-1] += 36;
					                    }
					                    else{
						                    if( e == 0 ) snd_req_sub(17, 1);
						                    input_name[name_input_idx-1] = 161;
					                    }
				                    }
                                }
                                // -3 acts only on codes in 25–29 and 106–110, adding 41, so 27
                                // becomes 68.
                                if( b == -3 )
                                {
					                if( (25 <= input_name[name_input_idx-1] && input_name[name_input_idx-1] < 30) ||
						                (106 <= input_name[name_input_idx-1] && input_name[name_input_idx-1] < 111) ){
						                if( e == 0 ) snd_req_sub(17, 1);
						                input_name[name_input_idx-1] += 41;
					                }
                                }
				            }
                        }
                        else
                        {
                            // An ordinary code is appended while there is room, but code 80 is
                            // refused as the first character. When the fifth code is entered, the
                            // cursor moves to the control row at x 1.
                            if( name_input_idx < max )
                            {
					            snd_req_sub(17, 1);
					            b = name_num_tbl[c+name_input_csr_y][name_input_csr_x];
					            if( name_input_idx != 0 || b != 80 ) {
						            input_name[name_input_idx] = (short)b;
						            name_input_idx++;
						            if( name_input_idx >= max ){
							            name_input_csr_y = -1;
							            name_input_csr_x = 1;
						            }
					            }
				            }
                        }
                    }
                    // Two fixed touch areas: the first cycles name_input_mode through 0, 1 and 2.
                    // The second opens the yes/no prompt with selAsk 1 highlighted and switches
                    // the soft keys.
                    if( KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 300, 512, 128, 32) ) {
                        name_input_mode = (short)((name_input_mode + 1) % 3);
                    }
                    if( KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 560, 512, 96, 32) ) {
					    name_input_end = 2;
					    selAsk = 1;
					    sel_ctrl_init( 0, selAsk, 2 );
                        sftKeyChg = 3;
                        sftKeyChg2 = 0;
                    }
			    }
                else if( ((joyCnt >> 4) & 1)!=0 || ((joyCnt >> 16) & 1)!=0 ) {
				    snd_req_sub(16, 1);
				    // Row -1 is the two-item control row, with the page switch at x 0 and finish
				    // at x 1; left and right only toggle between these two items.
				    if( name_input_csr_y == -1 ){
					    name_input_csr_x--;
					    if( name_input_csr_x < 0 ) name_input_csr_x = 1;
                    }
                    else
                    {
                        // Moving past the left edge goes to the paired row: an even row steps down
                        // one, an odd row steps up one, and x restarts at 4. The step repeats
                        // while the cell holds -1. Each pair of rows makes one ten-wide line, as
                        // in the touch layout.
                        do {
                            name_input_csr_x--;
                            if( name_input_csr_x < 0 ) {
                                if( (name_input_csr_y % 2) == 0) name_input_csr_y++;
                                         else					 name_input_csr_y--;
						        name_input_csr_x = 4;
                            }
                        } while( name_num_tbl[c+name_input_csr_y][name_input_csr_x] == -1 ); // 空白スキップ
				    }
                }
                else if( ((joyCnt >> 6) & 1)!=0 || ((joyCnt >> 18) & 1)!=0 ) {
				    snd_req_sub(16, 1);
				    if( name_input_csr_y == -1 ){
					    name_input_csr_x = (short)((name_input_csr_x + 1) & 1);
                    }
                    else
                    {
                        // Mirror of the left move: past x 4, the cursor goes to the paired row at
                        // x 0 and skips -1 cells.
                        do {
                            name_input_csr_x++;
                            if( name_input_csr_x >= 5 ) {
                                if( (name_input_csr_y % 2) == 0) name_input_csr_y++;
                                        else					 name_input_csr_y--;
						        name_input_csr_x = 0;
                            }
                        } while( name_num_tbl[c+name_input_csr_y][name_input_csr_x] == -1 ); // 空白スキップ
				    }
                }
                else if( ((joyCnt >> 2) & 1)!=0 || ((joyCnt >> 17) & 1)!=0 ) {
				    snd_req_sub(16, 1);
				    // From the control row, up jumps to row 12 at x 0. Otherwise it moves two rows
				    // so the cursor stays on the same half of a line; going above row 0 lands on
				    // the control row.
				    if( name_input_csr_y == -1 ){
					    name_input_csr_y = 12;
					    name_input_csr_x = 0;
                    }
                    else
                    {
                        do {
						    name_input_csr_y -= 2;
						    if( name_input_csr_y < 0 ) { 
							    name_input_csr_y = -1;
							    name_input_csr_x = 0;
							    break;
					    }
                        } while( name_num_tbl[c+name_input_csr_y][name_input_csr_x] == -1 ); // 空白スキップ
				    }
                }
                else if( ((joyCnt >> 8) & 1)!=0 || ((joyCnt >> 19) & 1)!=0 ) {
				    snd_req_sub(16, 1);
				    // From the control row, down goes to the top-left cell. Otherwise it moves two
				    // rows, and the last allowed row depends on the page: csr_y 13 leaves the grid
				    // in modes 0 and 1 but stays in mode 2, which allows up to 13.
				    if( name_input_csr_y == -1 ){
					    name_input_csr_x = 0;
					    name_input_csr_y = 0;
				    }
                    else{
                        do {
						        name_input_csr_y += 2;
						        if( ((name_input_csr_y >= 13 && name_input_mode != 2) || name_input_csr_y >= 14)  ) {
							        name_input_csr_y = -1;
							        name_input_csr_x = 0;
							        break;
						        }
                        } while( name_num_tbl[c+name_input_csr_y][name_input_csr_x] == -1 ); // 空白スキップ
				    }
                }
                else if( (((joyTrg >> 5) & 1)!=0) || (((joyTrg >> 20) & 1)!=0) ) {
				    // On the control row, x 0 switches the page; x 1 opens confirmation only when
				    // at least one character has been entered.
				    if( name_input_csr_y < 0 ){
					    snd_req_sub(17, 1);
					    if( name_input_csr_x == 0 ){
						    name_input_mode = (short)((name_input_mode + 1) % 3);
					    }
					    else if( name_input_idx > 0 ){
						    name_input_end = 2;
						    selAsk = 1;
						    sel_ctrl_init( 0, selAsk, 2 );
					        sftKeyChg = 3;
					        sftKeyChg2 = 0;
					    }
				    }
				    else {
					    // Selecting a grid cell with the cursor follows the same modifier and
					    // append rules as the touch path above.
					    b = name_num_tbl[c+name_input_csr_y][name_input_csr_x];
					    if( b < 0 )
                        {
						    e = 0;
						    if( name_input_idx < max ) {
							    snd_req_sub(17, 1);
							    e = 1;
						    }
						    if( name_input_idx > 0 ){
                                if( b == -2 )
                                {
							        if( input_name[name_input_idx-1] == 83 ||
								            ((5 <= input_name[name_input_idx-1] && input_name[name_input_idx-1] < 20) ||
                                             (25 <= input_name[name_input_idx-1] && input_name[name_input_idx-1] < 30) ||
                                             (86 <= input_name[name_input_idx-1] && input_name[name_input_idx-1] < 101) ||
                                             (106 <= input_name[name_input_idx-1] && input_name[name_input_idx-1] < 111)) ) {
								        if( (5 <= input_name[name_input_idx-1] && input_name[name_input_idx-1] < 20) ||
                                            (86 <= input_name[name_input_idx-1] && input_name[name_input_idx-1] < 101) ){
									        if( e == 0 ) snd_req_sub(17, 1);
									        input_name[name_input_idx-1] += 41;
								        }
								        else if( (25 <= input_name[name_input_idx-1] && input_name[name_input_idx-1] < 30) ||
                                                 (106 <= input_name[name_input_idx-1] && input_name[name_input_idx-1] < 111) ) {
									        if( e == 0 ) snd_req_sub(17, 1);
									        input_name[name_input_idx-1] += 36;
								        }
								        else{
									        if( e == 0 ) snd_req_sub(17, 1);
									        input_name[name_input_idx-1] = 161;
								        }
							        }
						        }
						        if( b == -3 )
                                {
							        if( (25 <= input_name[name_input_idx-1] && input_name[name_input_idx-1] < 30) || 
								        (106 <= input_name[name_input_idx-1] && input_name[name_input_idx-1] < 111)  ) {
								        if( e == 0 ) snd_req_sub(17, 1);
								        input_name[name_input_idx-1] += 41;
							        }
						        }
					        }
				        }
					    else
                        {
						    if( name_input_idx < max ) {
							    snd_req_sub(17, 1);
							    b = name_num_tbl[c+name_input_csr_y][name_input_csr_x];
							    if( name_input_idx != 0 || b != 80 ) {
								    input_name[name_input_idx] = (short)b;
								    name_input_idx++;
								    if( name_input_idx >= max ){
									    name_input_csr_y = -1;
									    name_input_csr_x = 1;
								    }
							    }
						    }
					    }
				    }
			    }

			    // This runs after the other branches in the same frame: bit 21 deletes the last
			    // code by writing 255 back, so the place reads as empty again.
			    if( (((joyTrg >> 21) & 1)!=0) && name_input_idx > 0) {
				    snd_req_sub(17, 1);
				    name_input_idx--;
				    input_name[name_input_idx] = 255;
            	}
		    }
            else
            {
			    // In state 2, bit 21 goes back to editing without saving.
			    if( (((joyTrg >> 21) & 1)!=0) ) {
				    snd_req_sub(17, 1);
				    name_input_end = 1;
                    sftKeyChg = 22;
                    sftKeyChg2 = 10;
			    }
                else
                {
                    // TouchYesNo returns -1 when nothing is touched. Touching the highlighted
                    // answer, or pressing bit 5/20, accepts selAsk; touching the other answer only
                    // moves the highlight.
                    touch_sel = -1;
				    touch_sel = TouchYesNo(0);
				    if( touch_sel != -1 || (((joyTrg >> 5) & 1)!=0) || (((joyTrg >> 20) & 1)!=0) ) {
					    if( touch_sel != -1 && selAsk == touch_sel || touch_sel == -1) {
						    snd_req_sub(17, 1);
						    // selAsk 0 accepts the name; any other value returns to editing.
						    if( selAsk == 0 )
                            {
							    // Saves the five codes into the character's slot, then rebuilds
							    // that character's display string from them.
							    if( mode == 0 ) {
							        for( a=0; a<max; a++ ) {
								        scr_flg[871 + input_chr_no*max + a] = (sbyte)input_name[a];
							        }
							        name_str_set( input_chr_no );
							        // When scr_hensu[247] is 6, the screen returns to state 0 to
							        // pick another character. It resets the page and cursor and
							        // restarts sel_ctrl on cur_input_idx; with one player it also
							        // sets the exit flags. Any other value exits at once.
							        if( scr_hensu[247] == 6 )
                                    {
								        name_input_mode = 0;
								        name_input_csr_x = 0;
								        name_input_csr_y = 0;
								        name_input_end = 0;
						                sftKeyChg = 4;
						                sftKeyChg2 = 0;
								        sel_ctrl_init( 1, cur_input_idx, player_max );
                                        if( player_max == 1 ) {
						                    scr_hensu[246] = 1;
						                    scr_hensu[247] = 0;
						                    not_flip_cnt = 1;
                                        }
							        }
							        else {
						                scr_hensu[246] = 1;
						                scr_hensu[247] = 0;
							            not_flip_cnt = 1;
							        }
						        }
						        else {
							        // 主人公パスワードチェック
							        for( a=0; a<max; a++ ) {
								        // The entry is stored in slot 4, overwriting that slot.
								        // scr_hensu[97] becomes 0 only when an scr_password_idx
								        // entry equals input_chr_no and the matching
								        // scr_password_tbl string equals the rebuilt name;
								        // otherwise it stays STATUS_KCHECK_NOCHECK.
								        scr_flg[871+4*max + a] = (sbyte)input_name[a];
							        }
							        name_str_set( 4 );
							        scr_hensu[97] = STATUS_KCHECK_NOCHECK;
							        for( a=0; a<scr_password_idx.Length; a++ ) {
								        if( scr_password_idx[a] == input_chr_no ) {
									        if( scr_password_tbl[a] == ply_name_tbl[4] ){
									            scr_hensu[97] = 0;
									            break;
									        }
								        }
							        }

						            scr_hensu[246] = 1;
						            scr_hensu[247] = 0;
							        not_flip_cnt = 1;
						        }
					        }
					        else
                            {
						        name_input_end = 1;
		                        sftKeyChg = 22;
		                        sftKeyChg2 = 10;
					        }
				        }
				        else
                        {
					        snd_req_sub(16, 1);
					        selAsk = touch_sel;
				        }
			        }
			        else if( (((joyTrg >> 2) & 1)!=0) || (((joyTrg >> 4) & 1)!=0) || (((joyTrg >> 6) & 1)!=0) || (((joyTrg >> 8) & 1)!=0) ||
			                 (((joyTrg >> 16) & 1)!=0) || (((joyTrg >> 17) & 1)!=0) || (((joyTrg >> 18) & 1)!=0) || (((joyTrg >> 19) & 1)!=0) ) {
				        // Direction bits in state 2 move the yes/no highlight through sel_ctrl.
				        selAsk = sel_ctrl();
				    }
                }
            }
        }
    }

    /// <summary>
    /// Expands placeholders in a name template. Each "%" uses up the next character; when that
    /// character is 'P', one more digit sets e. An e below 4 inserts ply_name_tbl[e], and any other
    /// e inserts a group name chosen by scr_hensu[18] and [28]. Example: "%P2x" gives
    /// ply_name_tbl[2] + "x". e starts at 0 and keeps its value across placeholders, so "%"
    /// followed by something other than P inserts the previous player name.
    /// </summary>
    private string get_pname_chg( string name )
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

	    int 	e;
        string  c;
        string  output = string.Empty;

	    e = 0;
        // An empty template skips the loop and returns string.Empty.
        if( name != string.Empty )
        {
		    for (int d = 0; d < name.Length; d++)
            {
                c = name.Substring(d, 1);
			    if( c == "%" )
                { 
				    d++;
				    if (name[d] == 'P')
                    { 
					    d++;
                        e = int.Parse(name.Substring(d, 1));
                    }
				    if( e < 4 ) {
					    c = ply_name_tbl[e];
				    }
				    else {
					    c = tougijyou_emy_grp_name[tougijyou_grop_num_get(scr_hensu[18], scr_hensu[28])];
				    }
			    }
			    sb.Append(c);
            }
            output = sb.ToString();
		}
		return output;
    }

    /// <summary>
    /// Character numbers below 4 use the editable player names directly; all others come from
    /// chr_name_tbl with placeholders expanded.
    /// </summary>
    private string get_chr_name( int chr_no )
    {
	    if( chr_no < 4 ) {
		    return ply_name_tbl[chr_no];
	    }

	    string name = get_pname_chg( chr_name_tbl[chr_no] );	// 文字置き換えチェック

        return name;
    }

    /// <summary>
    /// Rebuilds the display name from the five stored codes. Masking with 0xff turns a stored -1
    /// into 255, which is skipped. Example: codes 3, 10, -1, -1, -1 give name_str_tbl[3] followed
    /// by name_str_tbl[10].
    /// </summary>
    private void name_str_set( int chr_no ) 
    {
            ply_name_tbl[chr_no] = string.Empty;
            for( int a = 0; a < 5; a++) 
            {
                if( (scr_flg[871 + chr_no*5 + a]&0xff) != 255 ) {
                    ply_name_tbl[chr_no] = ply_name_tbl[chr_no] + name_str_tbl[scr_flg[871 + chr_no*5 + a]&0xff];
                }
            }
    }

    /// <summary>
    /// Reverse of name_str_set: each character is stored as the first name_str_tbl index that
    /// matches it. A character with no match leaves its place unchanged. The places after the name
    /// are filled with -1. name must be at most five characters long to stay inside its slot.
    /// </summary>
    private void name_data_set(string name, int chr_no) 
    {
        int a, b;
        int len = name.Length;
        int max_num = name_str_tbl.Length;

        for (a = 0; a < len; a++) 
        {
            for (b = 0; b < max_num; b++)
            {
                if (name_str_tbl[b] == name[a])
                {
                    scr_flg[871 + chr_no * 5 + a] = (sbyte)b;
                    break;
                }
            }
        }
        for (; a < 5; a++) 
        {
            scr_flg[871 + chr_no*5 + a] = (sbyte)-1;
        }
    }

    /// <summary>
    /// Counts the non-255 codes; this count is used as the insert position, so the editing code
    /// expects a name's codes to sit at the front of the slot.
    /// </summary>
    private void name_data_get(int chr_no)
    {
        name_input_idx = 0;
        for (int  a = 0; a < 5; a++) 
        {
            input_name[a] = (short)(scr_flg[871 + chr_no*5 + a] & 0xff);
            if (input_name[a] != 255)
            {
                name_input_idx++;
            }
        }

        if (Java.IApplication.DebugMode()) Java.Log.debug("chr=" + chr_no + " name_input_idx=" + name_input_idx);
    }

    /// <summary>
    /// Builds a display string from a five-byte name array in the same way as name_str_set,
    /// skipping 255 bytes, and stores it in name_str[idx].
    /// </summary>
    private void byte2name(ref byte[] name_byte, string[] name_str, int idx)
    {
        name_str[idx] = string.Empty;
        for (int a = 0; a < 5; a++)
        {
            if ((short)(name_byte[a] & 255) != 255)
                name_str[idx] = name_str[idx] + name_str_tbl[(short)(name_byte[a] & 255)];
        }
    }

    /// <summary>
    /// Clamps the mini map scroll, fits and centres the drawn cell range, and then draws the
    /// background, the map and the frame, unless the map is hidden this frame.
    /// </summary>
    private void mini_map_draw()
    {
	    int a, b, c, e, f, g;
        int[][] c_tbl = new int[][] { new int[] { 20, 138 }, new int[] { SCREEN_WIDTH - 136 + 20, 138 } };
        int[][] chg_tbl = new int[][] { new int[] { -1, 0, 3, -1 }, new int[] { 3, 2, -1, -1 }, new int[] { 1, -1, -1, 2 }, new int[] { -1, -1, 1, 0 } };

	    int       lx = mini_scr_x;
	    int       ly = mini_scr_y;
	    // Clamps so the window [x, x + dot size] stays inside the scroll bounds; a map narrower
	    // than the window is pinned to the minimum. Example: min 0, max 1000, dot size 400 and x
	    // 700 give x 600.
	    if( mini_scr_x < scr_min_x ){
		    mini_scr_x = scr_min_x;
	    }
	    else if( mini_scr_x > scr_max_x - mini_scr_put_dot_size_x ){
		    if( scr_max_x - mini_scr_put_dot_size_x < 0 ) {
			    mini_scr_x = scr_min_x;
		    }
		    else if( scr_max_x - mini_scr_put_dot_size_x < scr_min_x ){
			    mini_scr_x = scr_min_x;
		    }
		    else{
			    mini_scr_x = scr_max_x - mini_scr_put_dot_size_x;
		    }
	    }
	    if( mini_scr_y < scr_min_y ) {
		    mini_scr_y = scr_min_y;
	    }
	    else if( mini_scr_y > scr_max_y - mini_scr_put_dot_size_y ){
		    if( scr_max_y - mini_scr_put_dot_size_y < 0 ) {
			    mini_scr_y = scr_min_y;
		    }
		    else if( scr_max_y - mini_scr_put_dot_size_y < scr_min_y ) {
			    mini_scr_y = scr_min_y;
		    }
		    else {
			    mini_scr_y = scr_max_y - mini_scr_put_dot_size_y;
		    }
	    }
	    a = 0;
	    b = 0;
	    f = mini_scr_put_size_x;
	    g = mini_scr_put_size_y;
	    // f and g count the cells drawn. When the map has fewer cells than the window, a and b are
	    // half the unused cells, which centres the map. Example: put size 48 and 40 map cells give
	    // f 40 and a 4, an 8-pixel offset at 2 pixels per cell.
	    if( (scr_max_x - scr_min_x) / map_cel_size < f ){
		    f = (scr_max_x - scr_min_x) / map_cel_size;
		    a = (mini_scr_put_size_x - f) >> 1;
	    }
	    if( (scr_max_y - scr_min_y) / map_cel_size < g ){
		    g = (scr_max_y - scr_min_y) / map_cel_size;
		    b = (mini_scr_put_size_y - g) >> 1;
	    }

	    // The wait counts down on every call, even on frames where nothing is drawn.
	    if( mini_map_wait > 0 ) mini_map_wait--;

	    // sys_save[10] of 4 or more hides the map, 2 or 3 hides it while the wait runs, and
	    // efe_draw_flg hides it as well.
	    if( sys_save[10] >= 4 || (sys_save[10] >= 2 && mini_map_wait > 0) || efe_draw_flg != 0 ) {
		    return;
	    }

	    // The low bit of sys_save[10] picks the left or right position in c_tbl.
	    c = c_tbl[sys_save[10] & 1][0];
	    e = c_tbl[sys_save[10] & 1][1];

	    // 背景を消去
        reset_clip();
	    setColor(1605);
	    fillRect(c, e, 96, 96);

	    // ミニマップ
	    mini_map_write(map_rewrite_flg, mini_scr_x/map_cel_size, mini_scr_y/map_cel_size, f, g, c+a*2, e+b*2);

        //画面の内側を削ってミニマップを四角く表示
        draw_ptn_sub(272, c-13, e-14, 0, 88);
    }
    /// <summary>
    /// Draws map pattern 783, clipped to the window and shifted by the scroll cells at 2 pixels per
    /// cell. It then marks gchr_x/y[0] with a 4-pixel red square. When scr_hensu[594] &gt; 0, it
    /// also fills a yellow 2-pixel square for each visible cell whose map_ex_data bits 6–7 equal 3.
    /// </summary>
    private void mini_map_write( int mode, int sx, int sy, int sizex, int sizey, int ofx, int ofy )
    {
	    int		a, b, i;

	    setClip(ofx, ofy, sizex*2, sizey*2);
	    draw_ptn_sub(783, ofx - sx*2, ofy - sy*2, 0, 100);


	    // 真ん中の四角で自キャラ表示
	    reset_clip();
	    setColor(0xFF0000);
	    a = (gchr_x[0]/map_cel_size - sx)*2;
	    b = (gchr_y[0]/map_cel_size - sy)*2;
	    fillRect(ofx + a, ofy + b, 4, 4);

	    setColor(0xFFFF00);
        if (scr_hensu[594] > 0)
        {
            for (a = sx; a < sx + sizex; a++)
            {
                for (b = sy; b < sy + sizey; b++)
                {
                    i = (int)((map_ex_data[a][b] >> 6) & 3);
                    if (i == 3) fillRect(ofx + (a - sx) * 2, ofy + (b - sy) * 2, 2, 2);
                }
            }
        }
    }
    /// <summary>
    /// Writes mode into bits 6–7 of map_ex_data over a rectangle and keeps the low six bits. When
    /// scr_hensu[260] is 0, each 20-unit step is one cell, so x 40 with size_x 40 sets cells 2 and
    /// 3. Otherwise each 20-unit step covers a 2-by-2 block of map_cel_size cells.
    /// </summary>
    private static void mini_map_point_set( int x, int y, int size_x, int size_y, int mode )
    {
        int a, b; 
        if( scr_hensu[260] == 0 ){
            for( a = 0; a < (size_x/20); a++ ){
                for( b = 0; b < (size_y/20); b++ ){
                    map_ex_data[x/20 +a][y/20 +b] &= 63;
                    map_ex_data[x/20 +a][y/20 +b] |= (sbyte)(mode << 6);
                }
            }
        }
        else{
            for( a = 0; a < (size_x/20); a++ ){
                for( b = 0; b < (size_y/20); b++ ){
                    for( int c = 0; c < 4; c++ )
                    {
                        map_ex_data[x/map_cel_size + c/2 + a*2][y/map_cel_size + (c%2) + b*2] &= 63;
                        map_ex_data[x/map_cel_size + c/2 + a*2][y/map_cel_size + (c%2) + b*2] |= (sbyte)(mode << 6);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets up a normal attack for the character at the head of the queue. It resets the animation
    /// timers to 5 and uses an attack wait of 4, or 0 when sys_save[9] is 0. It clears both saved
    /// attack entries, copies btl_auto_flg into atk_auto_flg, enters phase 4 and sets bit 1 of the
    /// actor's btl_chr_flg.
    /// </summary>
    private void btl_attack_dat_set()
    {
        int a, b;

        a = b = -1;
        if(scr_hensu[323+scr_hensu[262+btl_act_que_tbl[0]]] >= 0)
        {
            a = item_dat_tbl[scr_hensu[323+scr_hensu[262+btl_act_que_tbl[0]]]][1];
        }

        skillIdxSta = 0;
        int val = 5;
        btlaniTime = (sbyte)val;
        startbtlaniTime = (sbyte)val;
        atk_btl_wait = 4;
        if( sys_save[9] == 0 ) {
	        atk_btl_wait = 0;
        }
        atk_btl_dat_keep[0][0] = -1;
        atk_btl_dat_keep[1][0] = -1;

        if( btl_auto_flg ){
	        btlaniTime = 5;
	        atk_auto_flg = true;
        }
        else {
	        atk_auto_flg = false;
        }
        selBtl = 0;
        btl_com_dat = 1;
        btl_effect  = 13;//攻撃
        btl_pha = 4;
        btl_chr_flg[btl_act_que_tbl[0]] |= (1 << 1); 	// 最優先攻撃
    }

    /// <summary>
    /// A non-zero mode draws the turn gauge; mode 0 advances turn time instead. Time advances only
    /// while no actor is chosen, kakure_end_flg is false and act_wait has run out.
    /// </summary>
    private void que_tbl_move_chk( int mode )
    {
	    int		a, b, c, e;
        bool    g = false;

	    if( mode != 0 )	{ 
            reset_clip();

            i3d_flush();   
            draw_ptn(212, SCREEN_OFS_X + 158, 0);  // フレーム
	        for( a = 0; a < 3; a++ ){
		        draw_ptn(213, SCREEN_OFS_X + 256 + a*100, 0);	// 区切り線
	        }
            draw_ptn(263, SCREEN_OFS_X + 556, 0);  // アイコン台

		    if( skl_combo_draw_num > 1 ) {
                draw_ptn(236, SCREEN_OFS_X + 708, 0);  // アイコン台
                draw_btl_kazu_img((int)skl_combo_draw_num, 1, SCREEN_OFS_X + 686 - (kazu_keta_get(skl_combo_draw_num) - 1) * 19 / 2, 6, 0, 0);
		    }
	    }

	    if( !act_chr_flg && !kakure_end_flg && mode == 0 && act_wait <= 0 ) {
            int loop_cnt = 0;

            // Manual battles advance one step per call. Auto battles keep stepping until someone
            // reaches zero, and after 200 steps act_chr_flg is forced on so the loop cannot hang.
            while(true)
            {
                g = act_que_time_cnt_zero_chk();
                if( !g )
                {
                    for( a = 0; a < btl_chr_max; a++ ){
                        if( btl_chr_hp[a] > 0 ){
				            int opt;
				            // Effective agility is base + bonus + base * percent / 100. Example:
				            // agl 50, agl2 10 and add 20 give 70. Enemies (index at least
				            // btl_ply_max) gain a third more when coating_type is 2, so 70 becomes
				            // 93. Counts stop at 0.
				            opt = btl_chr_agl[a] + btl_chr_agl2[a] + btl_chr_agl[a] * (btl_chr_add_agl[a] + btl_chr_add_agl2[a]) / 100;
				            if( coating_type == 2 && a >= btl_ply_max ){
                                opt += opt * 33 / 100;
				            }
                            btl_act_que_time_cnt[a] -= opt;
                            if (btl_act_que_time_cnt[a] <= 0) {
                                btl_act_que_time_cnt[a] = 0;
                            }
                        }
                    }
                    // This second check picks up anyone who reached zero during this pass; its
                    // return value is ignored, but the act_chr_flg it sets ends the loop.
                    act_que_time_cnt_zero_chk();
                }
                que_tbl_reset();
                
                if (act_chr_flg || g || !btl_auto_flg)
                    break;

                loop_cnt++;
                if (loop_cnt > 200) {
                    act_chr_flg = true;
                    if (Java.IApplication.DebugMode()) Java.Log.debug("que_tbl_move_chk 無限ループ回避処理実行");
                    break;
                }
            }
	    }
        else if( act_wait != 0 )
        {
		    // act_wait counts down whenever the advance above did not run, drawing calls included.
		    act_wait--;
	    }

	    if( mode != 0 ){

		    // 穴アイコンを動かす
		    e = (btl_act_stn_time<<4) + (btl_act_stn_time<<2);
		    // e, (x<<4) + (x<<2), equals 20 * btl_act_stn_time and is the full gauge length. The
		    // loop walks the queue from back to front, so the character that acts next is drawn
		    // last.
		    for( a = btl_chr_max-1; a >= 0; a-- ){
                if( btl_chr_hp[btl_act_que_tbl[a]] > 0 ){
				    // Example: btl_act_stn_time 10 gives e 200, so a count of 100 places the icon
				    // 170 pixels along; positions are capped at 340.
				    b = (340 * btl_act_que_time_cnt[btl_act_que_tbl[a]]) / e;
				    if( b > (340) ) { b = (340); }

                    if (btl_act_que_tbl[a] < btl_ply_max)
                    {
                        // A player's icon is picked from table through scr_hensu[262 + index]; an
                        // enemy gets a dark base plus pattern 219 + enemy index. Bit 2 of
                        // btl_chr_flg adds pattern 226 to every icon except the head's.
                        int[] table = { 214, 215, 217, 216 };
                        draw_ptn(table[scr_hensu[262 + btl_act_que_tbl[a]]], b + SCREEN_OFS_X + 256, -2);
                        if( ((btl_chr_flg[btl_act_que_tbl[a]] >> 2) & 0x1) != 0 && a != 0 )
                        {
                            draw_ptn(226, b + SCREEN_OFS_X + 256, 0);	// CELのア
                        }
                    }
                    else
                    {
                        draw_ptn(218, b + SCREEN_OFS_X + 256, 18); // 黒
                        draw_ptn(219 + (btl_act_que_tbl[a] - btl_ply_max), b + SCREEN_OFS_X + 256 + 16, 20); // 矢印
                        if (((btl_chr_flg[btl_act_que_tbl[a]] >> 2) & 0x1) != 0 && a != 0)
                        {
                            draw_ptn(226, b + SCREEN_OFS_X + 256, 18);    // CELのア
                        }
                    }
			    }
		    }

		    // 対象を光らせる
		    if( btl_pha == 7 || btl_pha == 6 || btl_pha == 4 )
            {
                // Targets blink on two frames out of every four. A queue entry is highlighted when
                // it appears among the 336 btl_tag_set_tbl entries; b reaching 336 means it was
                // not found.
                if( (sysTim%4) < 2 && Attack_Target != -1)
                {
                    for( a = 0; a < btl_chr_max - btl_chr_death; a++ ){
                        for( b = 0; b < 336; b++ ){
                            if(btl_act_que_tbl[a] == btl_tag_set_tbl[b] ){
                                break;
                            }
                        }

                        if( b < 336 ){
                            c = (340 * btl_act_que_time_cnt[btl_act_que_tbl[a]]) / e;
                            if( c > (340)  ) { c = (340); }

                            if (btl_act_que_tbl[a] < btl_ply_max)
                                draw_ptn(225, c + SCREEN_OFS_X + 256, -2);
                            else
                                draw_ptn(225, c + SCREEN_OFS_X + 256, 18);
                        }
                    }
                }

                // 自分のスタン時間でしめす
                if( btl_act_que_tbl[0] < btl_ply_max && (btl_chr_flg[btl_act_que_tbl[0]] & (1 << 2)) != 0 && btl_pha != 4 ){
                    // Marks the acting player's stun point: the skill cost, skill_data_tbl[..][4]
                    // - 10, is lowered by 5 (not below 0) when the skill matches the equipped item
                    // index minus 50. The cost is scaled by 2 * btl_act_stn_time, reduced by
                    // effective agility, and mapped onto the gauge like the icons, capped at 316.
                    // A skillIdxSta of 100 or more counts as cost 0.
                    c = (int)(float)(btl_chr_agl[btl_act_que_tbl[0]] + btl_chr_agl2[btl_act_que_tbl[0]]);
                    b = (int)(float)(btl_chr_agl[btl_act_que_tbl[0]]);
                    c += (int)(b * (btl_chr_add_agl[btl_act_que_tbl[0]] + btl_chr_add_agl2[btl_act_que_tbl[0]]) / 100.0f);

                    if (skillIdxSta >= 100) {
                        b = 0;
                    } else {
                        b = skill_data_tbl[skillIdxSta][4] - 10;
                        if (skillIdxSta >= 0 && scr_hensu[323 + scr_hensu[262 + btl_act_que_tbl[0]]] != -1 &&
                                                skillIdxSta == scr_hensu[323 + scr_hensu[262 + btl_act_que_tbl[0]]] - 50)
                        {
					            b -= 5;
					            if (b < 0) b = 0;
                        }
                        b = (b * (btl_act_stn_time * 20)) / 10;
                    }
                    b -= c;
                    if( b < 0 ) { b = 0; }

                    b = (340 * b) / e;
                    if( b > (340-24) ) { b = (340-24); }
                    if( (sysTim%4) < 2 )
                    {
                        draw_ptn(227, SCREEN_OFS_X+256+24 + b, 10) ;
                    }
                }
            }
	    }
    }

    /// <summary>
    /// Unless action_two_flg is set, the first character with bit 4 of btl_chr_flg2 has its count
    /// zeroed and the bit cleared, one character per call. After that, the first living character
    /// whose count is at or below zero causes a queue re-sort, sets act_chr_flg and makes the
    /// method return true.
    /// </summary>
    private bool act_que_time_cnt_zero_chk()
    {
	    int a;
        bool ret = false;
        if( action_two_flg )
        {
        }
        else
        {
            for (a = 0; a < btl_chr_max; a++)
            {
                if ((btl_chr_flg2[a] & (1 << 4)) != 0)
                {
                    btl_act_que_time_cnt[a] = 0;
                    btl_chr_flg2[a] &= ~(1 << 4);
                    break;
                }
            }
        }

        for( a = 0; a < btl_chr_max; a++ )
        {
            if (btl_chr_hp[a] > 0 && btl_act_que_time_cnt[a] <= 0)
            {
                btl_act_que_time_cnt[a] = 0;
                que_tbl_reset();
                act_chr_flg = true;
                ret = true;
                break;
            }
        }

        return ret;
    }
    /// <summary>
    /// Insertion-sorts living characters into btl_act_que_tbl by count, lowest first; only the
    /// first entries, one per living character, are rewritten. On a tie the lower index stays in
    /// front. Example: counts 30, 10, 30 for characters 0, 1, 2 give the queue 1, 0, 2.
    /// </summary>
    private void que_tbl_reset()
    {
        int			a,b;
        int         arraySize = 1;

	    btl_act_que_tbl[0] = (short)-1;
	    for( a = 0; a < btl_chr_max; a++ ){
		    if( btl_chr_hp[a] > 0 ){
			    if( btl_act_que_tbl[0] == -1 ) { 
				    btl_act_que_tbl[0] = (short)a;
				    continue;
			    }
			    for( b = arraySize - 1; b >= 0; b-- ){
				    if( btl_act_que_time_cnt[btl_act_que_tbl[b]] == btl_act_que_time_cnt[a] ){
					    break;
				    }
				    if( btl_act_que_time_cnt[btl_act_que_tbl[b]] > btl_act_que_time_cnt[a] ){
					    btl_act_que_tbl[b+1] = btl_act_que_tbl[b];
				    } else {
					    break;
				    }
			    }
			    btl_act_que_tbl[b+1] = (short)a;
			    arraySize++;
		    }
	    }
    }

    /// <summary>
    /// Scales the starting counts by queue order; val starts at the larger team size minus 1. The
    /// factor is (123 - 13*val)*100/123 as an integer percent; for example val 2 gives 78, so a
    /// count of 200 becomes 156. Mode 0 scales players and mode 1 scales enemies, each in queue
    /// order with val dropping by one per member.
    /// </summary>
    private void act_time_ini( int mode )
    {
	    int	 a;
	    int	 val = btl_ply_max;
        if(btl_ply_max < btl_emy_max){
	        val = btl_emy_max;
        }
	    val--;

	    if( mode == 0 ){
		    for( a = 0; a < btl_chr_max; a++ ){
			    if( btl_act_que_tbl[a] < btl_ply_max ){
				    btl_act_que_time_cnt[btl_act_que_tbl[a]] = btl_act_que_time_cnt[btl_act_que_tbl[a]] * ((123 - 13 * val) * 100 / 123) / 100;
				    val--;
			    }
		    }
	    }else if( mode == 1 ){
		    for( a = 0; a < btl_chr_max; a++ ){
			    if( btl_act_que_tbl[a] >= btl_ply_max ){
                    btl_act_que_time_cnt[btl_act_que_tbl[a]] = btl_act_que_time_cnt[btl_act_que_tbl[a]] * ((123 - 13 * val) * 100 / 123) / 100;

                    val--;
			    }
		    }
	    }
	    else if( mode == 2 ){
		    // Mode 2 sets player counts directly to 20 * stn_time * 13 * val / 123 for val 0, 1,
		    // …, so the first player in the queue starts at 0. With stn_time 10, the next player
		    // gets 21. Enemies are then scaled from btl_emy_max - 1 downward.
		    val = 0;
		    for( a = 0; a < btl_chr_max; a++ ){
			    if( btl_act_que_tbl[a] < btl_ply_max ){
                    btl_act_que_time_cnt[btl_act_que_tbl[a]] = btl_act_stn_time * 20 * (13 * val) / 123;
                    val++;
			    }
		    }

		    val = btl_emy_max-1;
		    for( a = 0; a < btl_chr_max; a++ ){
			    if( btl_act_que_tbl[a] >= btl_ply_max ){
                    btl_act_que_time_cnt[btl_act_que_tbl[a]] = btl_act_que_time_cnt[btl_act_que_tbl[a]] * ((123 - 13 * val) * 100 / 123) / 100;
                    val--;
			    }
		    }
	    }
	    else if( mode == 3 ){
		    // Mode 3 mirrors mode 2: enemies get the direct values starting at 0, and players are
		    // scaled from btl_ply_max - 1 downward.
		    val = 0;
		    for( a = 0; a < btl_chr_max; a++ ){
			    if( btl_act_que_tbl[a] >= btl_ply_max ){
                    btl_act_que_time_cnt[btl_act_que_tbl[a]] = btl_act_stn_time * 20 * (13 * val) / 123;
                    val++;
			    }
		    }
		    val = btl_ply_max-1;
		    for( a = 0; a < btl_chr_max; a++ ){
			    if( btl_act_que_tbl[a] < btl_ply_max ){
                    btl_act_que_time_cnt[btl_act_que_tbl[a]] = btl_act_que_time_cnt[btl_act_que_tbl[a]] * ((123 - 13 * val) * 100 / 123) / 100;
                    val--;
			    }
		    }
	    }
    }


}

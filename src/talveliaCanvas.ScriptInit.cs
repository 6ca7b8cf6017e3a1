/*
 * Battle and script helpers share the canvas state: translucent plate shadows, body-part panel
 * resets, an alternate draw order, skill typing, and copying counters into short script variables.
 * scr_init reads the script bytes, records each label marker's position in scr_label and resets
 * message state. get_scr_code, get_byte_code and set_scr_work then read and write those bytes,
 * resolving label references through scr_label. sav_work_clr swaps the stored mem_ copies of flags
 * and variables into the live arrays, edits them there and swaps back.
 */
using UnityEngine;
using Java;

public partial class talveliaCanvas : MonoBehaviour {

	/******
	 *  プレート影描画
	 ******/
	private void kage_draw(int cx,int cy,int w,int h){
		// Draws a w by h plate centred on (cx,cy) with corner arcs as large as the plate itself;
		// colour 0x60 is used for the fill and set back to 0 afterwards.
		reset_clip();
		setColor(0x60u);
		fillRoundRect(cx-w/2, cy-h/2, w, h, w, h);
		setColor(0);
	}
	

	private void gp_clear(int idx)		/* コンバットパネルをクリアする */
	{
		int i;
		
 		// Zeroes the damage total and all four part slots of offset, movement, rotation and flags
 		// for one character; these are the same bd_ arrays the enemy draw reads.
 		bd_1gp_dam[idx] = 0;
		for(i=0;i<4;i++){
			bd_ofx[idx][i]=0;
			bd_ofy[idx][i]=0;
			bd_ofr[idx][i]=0;
			bd_mvx[idx][i]=0;
			bd_mvy[idx][i]=0;
			bd_mvr[idx][i]=0;
			bd_flg[idx][i]=0;
		}
	}
	private void chr_kage_draw(int vector,int ptn,int x,int y ,int l,int jy)
	{
		int i;
		int[] point={0,0};
		
		reset_clip();
		setColor(0);
		
		// ptn must be 475 or more, since it is rebased to index ptn_senter_point (two values per
		// pattern) and btl_kage_data_tbl.
		i=ptn-475;
		// A non-zero vector mirrors the plate. x is measured from the pattern's right edge (width
		// from all_ptn minus the centre point), then the data x offset and the plate's right half
		// are subtracted.
		if(0!=vector){
			point[0]= (all_ptn[ptn*4+2]&0xffff) - ptn_senter_point[i*2+0];
		    point[0]=     point[0]-btl_kage_data_tbl[i][0]  -(btl_kage_data_tbl[i][2] - btl_kage_data_tbl[i][2] / 2);
		}else{
		    point[0]=         ptn_senter_point[i*2+0] +btl_kage_data_tbl[i][0]  -      btl_kage_data_tbl[i][2] / 2 ;
		}
		// The plate is always 16 pixels tall; l moves it down and jy moves it up.
		point[1]=             ptn_senter_point[i*2+1]  +btl_kage_data_tbl[i][1] -4;

		setColor(0x60u);
		fillRoundRect(x+point[0], y+point[1]+ l- jy ,
		              btl_kage_data_tbl[i][2], 16, 
		              btl_kage_data_tbl[i][2],16);
		setColor(0);
	}
	
	private int map_stop_area_chk(int x,int y) {
		int idx;
		int keep=0;
		
		// Rectangles include their left and top edges but not their right and bottom edges, and
		// the first hit wins. 0 is returned both for rectangle 0 and for no hit.
		for(idx=0;idx<scr_stop_cnt;idx++){
			if(x>=scr_stop[idx][0]&&x<scr_stop[idx][2]&&y>=scr_stop[idx][1]&&y<scr_stop[idx][3]){
				keep=idx;
				break;
			}
		}
		return keep;
	}

	private void dam_bef_stat_draw() {
	}
	private int[] btl_chr_pri_chg(){
		int i,j;
		bool sw=false;  
		int[] chr_idx=new int[btl_chr_max];     /* 場に出ているキャラクタ番号 */
		int[] sdw_y=new int[btl_chr_max];      /* 場に出ているキャラクタＹ座標 */
		
		// A draw order is returned only when scr_hensu[484] is 76 or 107; otherwise the result is
		// null.
		if(scr_hensu[484]==76 || scr_hensu[484]==107){
			sw=true;
		}
		
		if(sw)
		{
			for(i=0;i<btl_chr_max;i++){
				chr_idx[i]=i;
				// Players are keyed by btl_chr_down_y and enemies by -i, so later enemies get
				// smaller keys.
				if(i<btl_ply_max)
					sdw_y[i]=btl_chr_down_y[i];
				else
					sdw_y[i]=-i;
			}
			// Swapping whenever sdw_y[i] < sdw_y[j] over every pair leaves the keys ascending, so
			// the result runs from smallest key to largest.
			for(i=0;i<btl_chr_max;i++){
				for(j=0;j<btl_chr_max;j++){
					if(sdw_y[i] < sdw_y[j]){
						int wk=chr_idx[i]; chr_idx[i]=chr_idx[j]; chr_idx[j]=wk;
						wk=sdw_y[i]; sdw_y[i]=sdw_y[j]; sdw_y[j]=wk;
					}
				}
			}
			return chr_idx;
		}
		return null;
	}

	private int get_skl_type(int chr, int skl)
	{
		bool plf = false;

		if(chr>0) plf = true;
	    
		// Returns 0 for skill type 1 or 3, or for any chr above 0; it returns 1 only for chr 0 or
		// below with another type.
		if(skill_data_tbl[skl][2]==3 || skill_data_tbl[skl][2]==1 || plf) return 0;
		    else return 1;
	}
	
	private void kitem_chk(){
		scr_hensu[46]=sys_save[15];
	}


	private bool megami_chk()		/* 女神がパーティに入っているかチェックする */
	{
		// Name slot 0 becomes megami_name while scr_hensu[20] is 9 or less; above that,
		// name_str_set(0) is called instead.
		if(scr_hensu[20]<=9){
			ply_name_tbl[0] = megami_name;
			return true;
		}else{
			name_str_set(0);
			return false;
		}
	}


	private void btl_cur_init()		/* ボタンのセット */
	{
		sel_ctrl_sub_init(2,  selBtlBk,  6,3,  1);
	}


	private void set_hen_seiseki(int hen_idx){
		switch(hen_idx){
		case 595:
			// Each case copies a counter into a short variable in 740–747. The sint_get values are
			// capped at 30000 so the short cast cannot wrap, and some are first divided by 100:
			// 1,234,567 at 595 stores 12345, while 5,000,000 stores 30000.
			int sco=sint_get(scr_hensu,595)/100;
			if(sco>30000){
				sco=30000;
			}
			scr_hensu[740]=(short)sco;
			break;
		case 597:
			int jmpok=sint_get(scr_hensu,597);
			if(jmpok>30000){
				jmpok=30000;
			}
			scr_hensu[741]=(short)jmpok;
			break;
		case 599:
			int enjp=sint_get(scr_hensu,599);
			if(enjp>30000){
				enjp=30000;
			}
			scr_hensu[742]=(short)enjp;
			break;
		case 631:
			scr_hensu[743]=scr_hensu[631];
			break;
		case 471:
			scr_hensu[744]=scr_hensu[471];
			break;
		case 601:
			int mx=sint_get(scr_hensu,601)/100;
			if(mx>30000){
				mx=30000;
			}
			scr_hensu[745]=(short)mx;
			break;
		case 472:
			int hmax=sint_get(scr_hensu,472)/100;
			if(hmax>30000){
				hmax=30000;
			}
			scr_hensu[746]=(short)hmax;
			break;
		case 468:
			int shp=sint_get(scr_hensu,468)/100;
			if(shp>30000){
				shp=30000;
			}
			scr_hensu[747]=(short)shp;
			break;
		default:
			// In debug mode, writing one of 740–747 copies it back to its source, multiplying by
			// 100 where the forward copy divided, and refreshes the matching deb counter.
			if(IApplication.DebugMode()){
				switch(hen_idx){
				case 740:
					sint_set(ref scr_hensu,595,scr_hensu[740]*100);
					debHosuCnt=sint_get(scr_hensu,595);
					break;
				case 741:
					sint_set(ref scr_hensu,597,scr_hensu[741]*1);
					debTekiCnt=sint_get(scr_hensu,597);
					break;
				case 742:
					sint_set(ref scr_hensu,599,scr_hensu[742]*1);
					debEneUseCnt=sint_get(scr_hensu,599);
					break;
				case 743:
					scr_hensu[631]=scr_hensu[743];
					debAtkHitCnt=scr_hensu[631];
					break;
				case 744:
					scr_hensu[471]=scr_hensu[744];
					debUseOverKillCnt=scr_hensu[471];
					break;
				case 745:
					sint_set(ref scr_hensu,601,scr_hensu[745]*100);
					debMaxDmg=sint_get(scr_hensu,601);
					break;
				case 746:
					sint_set(ref scr_hensu,472,scr_hensu[746]*100);
					debMaxHDmg=sint_get(scr_hensu,472);
					break;
				case 747:
					sint_set(ref scr_hensu,468,scr_hensu[747]*100);
					debUseGold=sint_get(scr_hensu,468);
					break;
				}
			}
			break;
		}
	}
/**シナリオライター用のワーク初期化処理**/
	private void sav_work_clr(){
		int i;
		// The live flags (901) and variables (1377) are backed up before the stored mem_ copies
		// are loaded into the live arrays. After the edits below they are written back to mem_ and
		// the live arrays are restored, so only the stored copy changes.
		short[] sav_hensu=new short[1377];
		byte[]  sav_flg=new byte[901];
		for(i=0;i<901;i++){
			sav_flg[i]=(byte)scr_flg[i];
		}
		for(i=0;i<1377;i++){
			sav_hensu[i]=scr_hensu[i];
		}
		for(i=0;i<901;i++){
			scr_flg[i]=(sbyte)mem_flg[i];
		}
		for(i=0;i<1377;i++){
			scr_hensu[i]=mem_hensu[i];
		}
		
		
		short[] kilist=
		{
			200,//バニーねぇ
			211,//飛空艇
			239,//風のリング
			240,//闇のリング
			241,//光のリング
		};
		
		for(i=0;i<kilist.Length;i++){
			item_chk_cnt=STATUS_KCHECK_NOCHECK;
			item_chk(kilist[i],0);
		}
		
		for(i=30;i<=37;i++){					//カードキーおいてないことに
			scr_flg[230+i]=0;
		}
		for(i=46;i<=47;i++){					//カードキーおいてないことに
			scr_flg[230+i]=0;
		}
		
		scr_flg[439]=0;
		scr_flg[440]=0;
		scr_flg[441]=0;
		scr_flg[442]=0;
		scr_flg[443]=0;
		scr_flg[444]=0;
		scr_flg[445]=0;
		scr_flg[STATUS_KCHECK_NOCHECK]=0;
		scr_flg[100]=0;				//誕生日ちゃんを気にしない

		scr_hensu[159]=0;	//ペット6匹目確保
		scr_hensu[160]=0;	//ぷに丸7匹目確保
		scr_hensu[161]=0;	//ぎん助8匹目確保
		scr_hensu[162]=0;	//きなこ9匹目確保
		scr_hensu[163]=0;	//どんぐり10匹目確保
		scr_hensu[164]=0;	//まめたろう11匹目確保
		scr_hensu[165]=0;	//ゴン太12匹目確保
		scr_hensu[227]=14;		/**店の売上**/
		scr_hensu[43]=15;		/**竜人の首長カウンター窓の人**/
		
		scr_hensu[23]=40;		/**メリカリ用竜石**/
		scr_hensu[24]=0;		/**メリカリ用女神石**/

		
		// The live arrays now hold the edited copy; it must reach mem_ before the backup
		// overwrites them.
		for(i=0;i<901;i++){
			mem_flg[i]=(byte)scr_flg[i];
		}
		for(i=0;i<1377;i++){
			mem_hensu[i]=scr_hensu[i];
		}
		for(i=0;i<901;i++){
			scr_flg[i]=(sbyte)sav_flg[i];
		}
		for(i=0;i<1377;i++){
			scr_hensu[i]=sav_hensu[i];
		}
	}


	public void scr_init(int datIdx) {
		int i,j;
		int  cnt=0,col;
		
		scr_msg_clr();
		
		uin_cnt_max=uin_cnt=sel_idx=uin_sindo=0;
		sel_enter=false;
		scr_idx=-1;
		scr_msg_idx_mem=scr_msg_idx=-1;
		scr_msg_wait_cnt=scr_msg_wait=old_scr_msg_wait=0;
		scr_msg_spd=0;
		mes_fuki_bit=mes_fuki_cnt=0;
		top_msg_set_cnt=tefe_set_cnt=item_clr_cnt=item_set_cnt=mes_hen_bit=mes_flg_bit=0;
		top_msg_set_flg=tefe_set_flg=item_clr_flg=item_set_flg=mes_hen_cnt=mes_flg_cnt=0;
		mes_medal_flg=mes_gold_flg=mes_vib_flg=0;
		scr_bgm_req_flg=scr_snd_req_flg=0;
		mes_clear_save_flg=0;
		for(i=0;i<150;i++)
			tefe_lock_tbl[i]=-1;
		tefe_lock_cnt=0;
		for(i=0;i<30;i++){
			top_msg_tbl[i][0]=9999;
			top_msg[i]=string.Empty;
		}
		top_msg_tbl_cnt=0;
		top_msg_flg=top_msg_id=0;
		
		mes_worp_flg=0;
		msg_null_flg=1;
		mini_map_wait=0;

		// Only datIdx 0 reads the script. For other values cnt stays 0, the label scan runs no
		// iterations and scr_idx stays -1.
		if(datIdx==0){
			cnt=res_data_read2("mstr", ref scr_data, 0, 0, scr_hensu[260]+1,0);
		}
		//-ラベルアドレス取得
		for(i=0;i<200;i++){
			scr_label[i]=0;
		}
		
		scr_item_idx_tbl_idx=0;
		
		for(i=0;i<4;i++){
			scr_item_idx[i]=-1;
		}
		
		for(i=0;i<5;i++){
			now_scr_msg[i]=string.Empty;
		}
		scr_keep_msg_idx2=0;
		
		// A label marker is 0xff followed by a byte whose top six bits are set. The label number
		// is the low two bits times 256 plus the third byte, and scr_label stores the offset just
		// after the marker, so FF FC 07 at offset 10 sets scr_label[7] to 13. The first marker
		// also sets the start position, and the bound cnt-3 keeps i+2 inside the data.
		for(i=j=0;i<cnt-3;i++){
			if((scr_data[i]&0xff)==0xff&&(scr_data[i+1]&0xfc)==0xfc){
				col=(scr_data[i+1]&0x03)*0x100+(scr_data[i+2]&0xff);
				scr_label[col]=i+3;
				if(scr_idx==-1){
					scr_idxw=scr_idx=i+3;
				}
				i+=2;
			}
		}
		
		chrMakChk=false;
		mov_next_chk=false;
		mov_next_flg=false;
		ret_cnt=0;
		scr_flg[36]=scr_flg[0]=scr_flg[13]=scr_flg[16]=scr_flg[17]=0;
		for(i=6;i<=9;i++){
			scr_flg[i]=0;
		}
		scr_hensu[0]=0;
		scr_hensu[6]=0;
		scr_hensu[7]=0;
		scr_hensu[248]=9999;
		makParCnt=0;
		set_par_flg=0;
		name_win_cod=STATUS_KCHECK_NOCHECK;
		yad_plate_flg=0;
		scr_msg_disp_up_flg=0;
		scr_msg_win_put_flg=0;
		msg_jmp_flg=0;
		msg_if_jyoken=-1;
		msg_jmp_muki=msg_jmp_y=msg_jmp_x=-1;
		ply_atr_now_eve_set_flg=true;
		keep_scr_name=string.Empty;
		next_msg_se_cansel_wait=0;
	}
	
	private static void set_scr_work(int idx,int num){
		// Stores num as a 16-bit little-endian value, low byte first.
		scr_data[idx]= (byte)( (num & 0x00ff) );
		scr_data[idx+1]= (byte)( (num & 0xff00) >>8 );
	}
	
	private static int get_scr_code( int idx , int mode )
	{
		// Results pass through the shared static get_w, get_w2 and get_lidx, which keep the last
		// values after return.
		get_w = scr_data[idx];
		get_w&=0xff;
		get_w2 = scr_data[idx + 1];
		get_w2 &= 0xff;

		// Mode 0 returns one code byte: 0xff for a label marker, the first byte at the label for a
		// reference whose first byte is 0xfc–0xfe, and otherwise the byte itself.
		if( mode == 0 )
		{
			if( get_w == 0xff && get_w2 == 0xfc )	// 特例(ラベル[まで)
			{
				return 0xff;
			}
			if( get_w != 0xff )
			{
				if( get_w >= 0xfc )
				{
					get_lidx	= ( get_w & 0x03 ) * 0x100 + get_w2;
					get_w	= scr_data[scr_label[ get_lidx ]];
					get_w&=0xff;
				}
			}
		}
		else
		{
			// Other modes read a 16-bit little-endian word, so bytes 34 12 give 0x1234. A
			// reference reads the word at its label instead, and mode 2 returns the label offset
			// itself, or -1 when there is no reference.
			if( get_w != 0xff && get_w >= 0xfc )
			{
				get_lidx = ( get_w & 0x03 ) * 0x100 + get_w2;
				if( mode == 2 ){
					return scr_label[ get_lidx ];
				}else{
					get_w	= scr_data[scr_label[ get_lidx ]];
					get_w += scr_data[scr_label[ get_lidx ]+1] * 0x100;
					get_w&=0xffff;
				}
			}else{
				if(mode == 2){
					return -1;
				}
				get_w += get_w2 * 0x100;
				get_w&=0xffff;
			}
		}
		return get_w;

	}

	private static int get_byte_code(int idx)
	{
		int num;
		num=-1;
		try{
			// Returns the byte as 0–255, or -1 if reading scr_data throws, such as for an index
			// past its end.
			num=scr_data[idx]& 0xff;
		}catch(System.Exception){
			
		}
		
		return num;
	}

}

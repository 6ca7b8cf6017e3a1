/*
 * Draws one battle enemy per call: its ground shadow, its sprite and any weapon layers, using up
 * to four body parts whose offsets, rotation and hide flags come from the per-character bd_
 * arrays. btl_sub_emy_draw first turns the passed corner into a centre point and may raise the 3D
 * light for certain attack situations. It then walks the parts in the order held in bd_x and works
 * out each part's position and scale from the jitter, sway, hover and offset tables, drawing the
 * shadow before the sprite. After each i3d_flush in the loop the light is sent again while
 * light_reset_flg is set, and lighting, trans_mode and 3D mode are reset at the end. zako_chk and
 * ude_chk decide which branches the loop takes.
 */
using UnityEngine;
using Java;


public partial class talveliaCanvas : MonoBehaviour
{
    private void btl_sub_emy_draw(int chr_idx, int x, int y)
    {
        int pri_idx;
        int[] bd_x={1,3,0,2};
        int[] tbl_1={0,-20,-20,-34};
        int[] tbl_2={0,-23,+23,0};
       		int mon_idx=chr_idx-btl_ply_max;
        int draw_x,draw_y,draw_y_ofs,draw_z,flp;
        int pty_light_chg_mode=0;
		int ang=0;
		
		// Convert the top-left position into the sprite centre. For example, a 96x64 texture at
		// (10,20) becomes (58,52), and all later placement subtracts half sizes back off.
		x=x+_tex_size[btl_chr_img_idx[chr_idx]][0]/2;
		y=y+_tex_size[btl_chr_img_idx[chr_idx]][1]/2;
		// A character with flag bit 0x100000 returns here, before any clip or lighting state is
		// touched.
		if((btl_chr_flg[chr_idx]&0x100000)!=0)
	    	return;			/* 味方ミッション失敗 */
	   
		reset_clip();
		light_reset_flg=0;
		
		// In phase 7 the light is raised to 1200 in three cases. The first is command 1 when
		// btl_atk_chk and both chr_wep_chk checks on the current actor return 0. The second is a
		// command other than 1 or 3 whose skill column 3 is 3 to 5 with the target in position 1.
		// The third is the same with column 3 equal to 10 and position 0. Size-4 characters are
		// excluded from both skill cases.
		if(btl_pha==7&&(
				(btl_com_dat==1&&btl_atk_chk(chr_idx)==0&&chr_wep_chk(btl_act_que_tbl[0],76)==0&&chr_wep_chk(btl_act_que_tbl[0],359)==0)||
				(!(btl_com_dat==1||btl_com_dat==3)&&btl_chr_size[chr_idx]!=4&&skill_data_tbl[skillIdxSta][3]>=3&&skill_data_tbl[skillIdxSta][3]<=5&&btl_chr_pos[chr_idx]==1)||
				(!(btl_com_dat==1||btl_com_dat==3)&&btl_chr_size[chr_idx]!=4&&skill_data_tbl[skillIdxSta][3]==10&&btl_chr_pos[chr_idx]==0)
		)){
			
			i3d_flush();
			nor_3d_init(1);
			gb_3d_light(1200);
			pty_light_chg_mode=1;
			
			// While this flag is 1, the loop sends light_reset_dat again after every i3d_flush so
			// the raised light stays in effect.
			light_reset_flg=1;
			light_reset_dat=1200;
		}
		
		
		// flp picks the hit-flash blend: 1 when flg2 bit 10 is set and bit 31 is clear, otherwise
		// 2 when bit 28 is set. It later becomes bit 5 or bit 6 of the blend word.
		flp=0;
		if(flp==0 &&0!=(btl_chr_flg2[chr_idx]&(1<<0x0a))&&0==(btl_chr_flg2[chr_idx]&(1<<0x1f))){
			flp=1;
		}else if(0!=(btl_chr_flg2[chr_idx]&(1<<0x1c))){
			flp=2;
		}
		
		// pri_idx is the draw order and bd_x maps it to part numbers 1,3,0,2, so part 0 is drawn
		// third. tbl_1, tbl_2 and the bd_ arrays are indexed by part number, not by pri_idx.
		for(pri_idx=0;pri_idx<4;pri_idx++)
		{
			int di;
			int draw_scl;
			int yure_y=0;
			
			// When zako_chk is false or monster flag 0x20 is set, only the pass for part 0
			// continues, so such monsters draw a single part.
			if((!zako_chk(mon_idx) || 0!=(monster_dat_tbl[mon_idx][19]&0x20)) 
			&& 0!=bd_x[pri_idx]){
				continue;
			}
			
			// Skipping here also drops this part's shadow and weapon layers.
			if((bd_flg[chr_idx][bd_x[pri_idx]]&0x2)!=0){
	    		continue; // 表示しない  
			}    
			
			di=btl_chr_img_idx[chr_idx];
			
	    	draw_z=100;
	    	draw_scl=100;
	    	draw_y=0;
	    	ang=0;
	    	
	    	// Parts other than part 0 are drawn at 75%; draw_z is a percentage applied to every
	    	// texture size below.
	    	if(bd_x[pri_idx]>0){
	    		draw_z=75;	//ダメージ表示の対象
			}
			draw_x=0;
			draw_y=0;
	    	draw_y_ofs=0;
			// While damage numbers are showing on this monster, the part drops 1 pixel and shakes
			// 1 pixel left or right on alternate sysTim ticks.
			if(draw_dam_num_chk==true&&
				0!=dam_draw_now_chk(chr_idx) && 
				0==(monster_dat_tbl[chr_idx-btl_ply_max][19]&0x40) ){//常に表示は除く
				draw_y+=1;
				if((sysTim%2)==0){
					draw_x-=1;
				}else{
					draw_x+=1;
				}
			}
			
			if(zako_chk(mon_idx)){		//モンスター攻撃
				int[] bou_mov=
				{
					0,0,0, 1,1,1,
				};
				// The part position is the centre plus the fixed per-part offset from tbl_1/tbl_2
				// plus the per-character offset from bd_ofx/bd_ofy.
				draw_x=x+draw_x+tbl_1[bd_x[pri_idx]]+bd_ofx[chr_idx][bd_x[pri_idx]];
				draw_y=y+draw_y+tbl_2[bd_x[pri_idx]]+bd_ofy[chr_idx][bd_x[pri_idx]];
    	
				if(0==(btl_chr_stat[chr_idx]&0x0400)&&0==(bd_flg[chr_idx][bd_x[pri_idx]]&7)  ){
					// This is an idle bob. num rises by 1 each tick, so the six-entry bou_mov
					// gives 0 for three ticks and then +1 for three; chr_idx*5 and pri_idx*2 put
					// parts out of phase. With monster flag 0x0400 set, only parts other than 0
					// bob.
					int num=chr_idx*5+pri_idx*2+sysTim;
					if(0==(monster_dat_tbl[chr_idx-btl_ply_max][19]&0x0400)||bd_x[pri_idx]>0 ){
						draw_x=draw_x+bou_mov[num%bou_mov.Length];
					}
				}
				
			}else{		//味方16体表示
				draw_x=x+draw_x;
				draw_y=y+draw_y;
				draw_z=100;	//デフォ16体表示は拡大･縮小はしない(最初の敵の表示に合わせる)
			}
			
			/** 上 下 横に揺れる **/
			{
				short[][] yure_x={
				 new short[]{-1,-18}, new short[]{0,-21}, new short[]{+4,-18}, new short[]{+6,-16},
				 new short[]{+2,-10}, new short[]{+1,-10}, new short[]{+2,-9},  new short[]{+1,-12},
				 new short[]{-1,-14}, new short[]{0,-17}, new short[]{+4,-15}, new short[]{+6,-14},
				 new short[]{+2,-9},  new short[]{+1,-10}, new short[]{+2,-10}, new short[]{+1,-13},
				};
				// Sway needs status bits 0x8000 and 0x0400 both clear. Mode 2 walks the 16-entry
				// yure_x by sysTim, while mode 1 reads 8 entries ahead, half a cycle apart. yure_y
				// is kept for the hover correction below.
				if( (0==(btl_chr_stat[chr_idx] & 0x8400) ) ){
					if(ude_chk(mon_idx)==2){
						draw_x+=yure_x[sysTim%yure_x.Length][0];
						yure_y=                                yure_x[sysTim%yure_x.Length][1];
						draw_y=draw_y+yure_y;
					}else if(ude_chk(mon_idx)==1){
						draw_x+=yure_x[(sysTim+yure_x.Length/2)%yure_x.Length][0];
						yure_y=                                yure_x[(sysTim+yure_x.Length/2)%yure_x.Length][1];
						draw_y=draw_y+yure_y;
					}
				}
			}
			
			
			// draw_y_ofs is the shadow's ground line. The part's vertical offset is taken back out
			// so a lifted part keeps its shadow on the floor.
			draw_y_ofs=draw_y+bd_ofy[chr_idx][bd_x[pri_idx]]*-1;
			// Lifted parts get a smaller shadow: scale = 10000/(100+lift), so bd_ofy -25 gives
			// 10000/125 = 80.
			if(bd_ofy[chr_idx][bd_x[pri_idx]]<0){
				draw_scl=10000/(100+bd_ofy[chr_idx][bd_x[pri_idx]]*-1);
			}
			
			//浮いているモンスターだったら浮かす
			if( (btl_chr_flg2[chr_idx] & 0x04) !=0 
			  && (monster_dat_tbl[chr_idx-btl_ply_max][19] & 0x40)==0
			  && btl_chr_hp[chr_idx] >0 ){
				// Hovering live monsters take this tick's height from the 8-step fuyuu_pos_ofs.
				// That height and the sway lift are both removed from the ground line and shrink
				// the shadow the same way; for example, yure_y -20 with ofs_y 0 turns scale 100
				// into 100*100/120 = 83.
				int ofs_y=0;
				ofs_y=fuyuu_pos_ofs[sysTim%8];
				draw_y_ofs=draw_y_ofs + ofs_y * -1 + yure_y * -1;
				draw_scl=draw_scl * 100 /(100 + ofs_y * -1 + yure_y * -1 );
			}
		
			/**影を描画**/
			if(0==(monster_dat_tbl[chr_idx-btl_ply_max][19]&0x40)){
	    		// Pattern-sheet display gets a fixed 14x5 plate, placed half the pattern height
	    		// (scaled by draw_z) below the ground line.
	    		if(0!=(btl_chr_stat[chr_idx] & 0x8000) ){
	    			int pat_x=all_ptn[2]&0xffff;
	    			int pat_y=all_ptn[3]&0xffff;
	    			kage_draw(draw_x,draw_y_ofs+pat_y/2*draw_z/100,14,5);

	     		}else{
					// Shadow height is a quarter of the character width, never below 10, later
					// scaled by draw_z and draw_scl.
					int wait=btl_chr_width[chr_idx]>>2;
					
					if(wait<(10)){
						wait=10;
					}
    	/**hp0で透明（デス）**/
    					if( !(zako_chk(mon_idx))  && btl_chr_hp[chr_idx]<=0){
	    					// A dead non-zako monster's shadow shrinks with btldeathTime by
	    					// scale*4/5*time/5, so 100 gives 80 at time 5 and 0 at time 0. A
	    					// negative time hides it.
	    					if( btldeathTime >=0 ){
	    						draw_scl=draw_scl * 4 /5*btldeathTime/5;
	    					}else{
    							draw_scl=0;
	    					}
						}
					
					// flg2 bit 0x0400 suppresses the body shadow. at_off drops the plate to 3
					// pixels above the texture's bottom edge, scaled by draw_z.
					if( (btl_chr_flg2[chr_idx] & 0x0400)==0 ){
						int at_off=(_tex_size[di][1]/2-3)*draw_z/100;
						{									//width
							// t3 is the plate width at draw_z percent, and t4 divides by 60
							// instead of 100 for a wider plate. For example, width 120 at scale 80
							// gives t3 96 and t4 160.
							int t3=_tex_size[di][0]*draw_z/100*draw_scl/100;
							int t4=_tex_size[di][0]*draw_z/60*draw_scl/100;
							
							/** モンスターの立ち位置調整 **/
							if(btl_emy_no[mon_idx]>=180 && btl_emy_no[mon_idx]<=184){
								kage_draw(draw_x+3,draw_y_ofs+at_off-34,t3-30,wait*draw_z/100*draw_scl/100);//ドロップ
							}else if(btl_emy_no[mon_idx]==0){
								kage_draw(draw_x,draw_y_ofs+at_off-20,t3,wait*draw_z/100*draw_scl/100);
							}else if(btl_emy_no[mon_idx]==2){
								kage_draw(draw_x,draw_y_ofs+at_off-4,t3,wait*draw_z/100*draw_scl/100);
							}else if(btl_emy_no[mon_idx]==7){
								kage_draw(draw_x,draw_y_ofs+at_off-4,t3,wait*draw_z/100*draw_scl/100);
							}else if(btl_emy_no[mon_idx]==14){
								kage_draw(draw_x,draw_y_ofs+at_off-4,t3,wait*draw_z/100*draw_scl/100);
							}else if(btl_emy_no[mon_idx]==19){
								kage_draw(draw_x,draw_y_ofs+at_off-4,t3,wait*draw_z/100*draw_scl/100);
							}else if(btl_emy_no[mon_idx]==22){
								kage_draw(draw_x,draw_y_ofs+at_off-4,t3,wait*draw_z/100*draw_scl/100);
							}else if(btl_emy_no[mon_idx]>=35&&btl_emy_no[mon_idx]<=39){
								kage_draw(draw_x,draw_y_ofs+at_off-4+10,t3,wait*draw_z/100*draw_scl/100);
							}else if(btl_emy_no[mon_idx]>=40&&btl_emy_no[mon_idx]<=44){
								kage_draw(draw_x+2,draw_y_ofs+at_off-20,t3-20,wait*draw_z/100*draw_scl/100);
							}else if(btl_emy_no[mon_idx]>=45&&btl_emy_no[mon_idx]<=49){
								kage_draw(draw_x+4,draw_y_ofs+at_off-15,t3,wait*draw_z/100*draw_scl/100);
							}else if(btl_emy_no[mon_idx]>=50&&btl_emy_no[mon_idx]<=54){
								kage_draw(draw_x+2,draw_y_ofs+at_off-10,t3-8,wait*draw_z/100*draw_scl/100);
							}else if(btl_emy_no[mon_idx]>=105&&btl_emy_no[mon_idx]<=109){	
								kage_draw(draw_x+4,draw_y_ofs+at_off-5,t3-10,wait*draw_z/100*draw_scl/100);//ブラッド
							}else if(btl_emy_no[mon_idx]>=100&&btl_emy_no[mon_idx]<=104){
								kage_draw(draw_x,draw_y_ofs+at_off-4,t3-35,wait*draw_z/100*draw_scl/100); //デビキン
							}else if(btl_emy_no[mon_idx]>=110&&btl_emy_no[mon_idx]<=114){
								kage_draw(draw_x+2,draw_y_ofs+at_off+12+6,t4-50,wait*draw_z/60*draw_scl/100);//ケアル
							}else if(btl_chr_vector[chr_idx]!=0 && btl_emy_no[mon_idx]>=115&&btl_emy_no[mon_idx]<=119){	
								kage_draw(draw_x+20,draw_y_ofs+at_off,t3-35,wait*draw_z/100*draw_scl/100);//ドッグマン
							}else if(btl_emy_no[mon_idx]>=115&&btl_emy_no[mon_idx]<=119){
								kage_draw(draw_x-20,draw_y_ofs+at_off,t3-35,wait*draw_z/100*draw_scl/100);
							}else if(btl_chr_vector[chr_idx]!=0 && btl_emy_no[mon_idx]>=120&&btl_emy_no[mon_idx]<=124){
								kage_draw(draw_x+15,draw_y_ofs+at_off,t3-30,wait*draw_z/100*draw_scl/100); //オオカミ
							}else if(btl_emy_no[mon_idx]>=120&&btl_emy_no[mon_idx]<=124){
								kage_draw(draw_x-15,draw_y_ofs+at_off,t3-30,wait*draw_z/100*draw_scl/100);
							}else if(btl_emy_no[mon_idx]>=125&&btl_emy_no[mon_idx]<=129){
								kage_draw(draw_x-2,draw_y_ofs+at_off,t3-10,wait*draw_z/100*draw_scl/100);
							}else if(btl_emy_no[mon_idx]>=160&&btl_emy_no[mon_idx]<=164){
								kage_draw(draw_x+4,draw_y_ofs+at_off-2,t3,wait*draw_z/100*draw_scl/100);
							}else if(btl_emy_no[mon_idx]>=190&&btl_emy_no[mon_idx]<=199){
								if(btl_emy_no[mon_idx]==197){
									kage_draw(draw_x,draw_y_ofs+at_off+4,t3,wait*draw_z/100*draw_scl/100);
								}else{		//jack o =ball
									kage_draw(draw_x,draw_y_ofs+at_off-6-36,t3,wait*draw_z/100*draw_scl/100);
								}
							}else if(btl_emy_no[mon_idx]>=200&&btl_emy_no[mon_idx]<=204){
								kage_draw(draw_x,draw_y_ofs+at_off-10,t3,wait*draw_z/100*draw_scl/100);
							}else if(btl_emy_no[mon_idx]==15){
								kage_draw(draw_x,draw_y_ofs+at_off+32,t4,wait*draw_z/60*draw_scl/100);//スパァーク
							}else if(btl_emy_no[mon_idx]==24){
								kage_draw(draw_x,draw_y_ofs+at_off-6,t3,wait*draw_z/100*draw_scl/100);//誘惑バジリスク
								
							}else if(btl_emy_no[mon_idx]>=45&&btl_emy_no[mon_idx]<=48){
									kage_draw(draw_x,draw_y_ofs+at_off-6,t3,wait*draw_z/100*draw_scl/100);
							}else if(btl_emy_no[mon_idx]>=60&&btl_emy_no[mon_idx]<=64){
								if(btl_emy_no[mon_idx]==62){										 //かまいたちは上下に動く為、影を小さめに
									kage_draw(draw_x-2,draw_y_ofs+at_off+5,t3,wait*draw_z/80*draw_scl/100); 
								}else{
									kage_draw(draw_x,draw_y_ofs+at_off-6-7,t3-4,wait*draw_z/100*draw_scl/100);  // ゾンビ テロリスト　元カップル
								}
							}else if(btl_chr_vector[chr_idx]!=0 && btl_emy_no[mon_idx]==208){
								kage_draw(draw_x+30,draw_y_ofs+at_off,t3-45,wait*draw_z/100*draw_scl/100);//グラサン
							}else if(btl_emy_no[mon_idx]==208){
								kage_draw(draw_x-30,draw_y_ofs+at_off,t3-45,wait*draw_z/100*draw_scl/100);
							}else if(btl_emy_no[mon_idx]==219){
								kage_draw(draw_x-4,draw_y_ofs+at_off+20,           _tex_size[di][0]*draw_z/90*draw_scl/100, wait*draw_z/90*draw_scl/100);//モロ君 縦長いから横拡大する
							}else{
								// Enemy numbers not listed above use the plain plate.
								kage_draw(draw_x,draw_y_ofs+at_off,t3,wait*draw_z/100*draw_scl/100);
							}
							
						}
					}
	    		}
			}
	    	
	    /**立ち絵描画**/
			if(zako_chk(mon_idx) || btl_chr_hp[chr_idx]>0){
			
				// The sprite is drawn only when zako_chk is true or hp is above 0, so a dead
				// non-zako monster keeps just its shrinking shadow.
				int ex,ey,hs,ys;
				int id=0;
			
	    		// Status 0x8000 takes its source rectangle from the low 16 bits of all_ptn[0..3]
	    		// and uses texture 8; otherwise the whole texture is used.
	    		if(0!=(btl_chr_stat[chr_idx] & 0x8000) ){
	    			ex=all_ptn[0]&0xffff;
	    			ey=all_ptn[1]&0xffff;
	    			hs=all_ptn[2]&0xffff;
	    			ys=all_ptn[3]&0xffff;
	    			di=8;
	    		}else{//普通の表示
	    			ex=0;
	    			ey=0;
	    			hs=_tex_size[di][0];
	    			ys=_tex_size[di][1];
	    		}	    	
				
				// A non-zero facing sets trans_mode 4 and passes 1 as drawTexPolyAng's last
				// argument; trans_mode is cleared again after each part.
				if(0!=btl_chr_vector[chr_idx]){
					trans_mode=4;
					
					id=1;
				}
				
				// Weapon layer 0 is set before the body and layer 1 after it, only for part 0.
				if(bd_x[pri_idx]==0){
					emy_wep_set(chr_idx , btl_emy_no[mon_idx]  , draw_x - _tex_size[di][0]/2*draw_z/100 , 
						draw_y - _tex_size[di][1]/2*draw_z/100 , 0 ,0  ,flp   );
				}
				
				// While this character is the acting one and btlemyTime is 1 or 3, layer 0 is set
				// four more times with 2 as the last argument.
				if(btlemyTime!=0&&btl_act_que_tbl[0]==chr_idx ){
					if(btlemyTime==1|| btlemyTime==3){
						for(int i=0;i<4;i++){
							if(bd_x[pri_idx]==0){
								emy_wep_set(chr_idx , btl_emy_no[mon_idx]  , draw_x - _tex_size[di][0]/2*draw_z/100 , 
									draw_y - _tex_size[di][1]/2*draw_z/100 , 0 ,0  ,2   );
							}
						}
						i3d_flush();	//50%対策
						if(light_reset_flg==1){
							gb_3d_light(light_reset_dat);
						}
					}
				}
				
				// The blend word always has bit 0, plus bit 5 for flp 1 or bit 6 for flp 2.
				int bld=0;
				if(flp==1){//ウインク演出弱ヒット
					bld|=1<<5;
				}
				if(flp==2){//ウインク演出弱ヒット(子分用)
					bld|=1<<6;
				}
				
				bld|=1;
				
				// Enemy numbers 26 and 27 draw no body sprite. With ang 0, the fourth argument
				// runs from -900 to -600 by pri_idx. Rotation converts bd_ofr from 4096 steps per
				// turn to degrees, so 1024 becomes 90.
				if(btl_emy_no[mon_idx]!=26&&btl_emy_no[mon_idx]!=27){
					drawTexPolyAng(_tex_tbl[di], draw_x - hs/2 * draw_z/100, draw_y - ys/2 * draw_z/100,
							 ang*1000 -900+pri_idx*100, 
						hs*draw_z/100, ys*draw_z/100, ex, ey, hs, ys,
					   bld
					, bd_ofr[chr_idx][bd_x[pri_idx]] * 360/4096,id);
					i3d_flush();
					if(light_reset_flg==1){
						gb_3d_light(light_reset_dat);
					}
		    		}
				if(bd_x[pri_idx]==0){
					emy_wep_set(chr_idx , btl_emy_no[mon_idx]  , draw_x - _tex_size[di][0]/2*draw_z/100 , 
						draw_y - _tex_size[di][1]/2*draw_z/100 , 1 ,0  ,flp   );
				}
				
				// The same acting-character condition redraws the body four times with blend word
				// 64, setting weapon layer 1 after each.
				if(btlemyTime!=0&&btl_act_que_tbl[0]==chr_idx ){
					if(btlemyTime==1|| btlemyTime==3){
						for(int i=0;i<4;i++){
							if(btl_emy_no[mon_idx]!=26&&btl_emy_no[mon_idx]!=27){
								drawTexPolyAng(_tex_tbl[di], draw_x - hs/2 * draw_z/100 , draw_y - ys/2 * draw_z/100 ,
								  ang*1000 -900+pri_idx*100, 
								hs*draw_z/100, ys*draw_z/100, ex, ey, hs, ys,
								   64
								, bd_ofr[chr_idx][bd_x[pri_idx]] * 360/4096,id);
								i3d_flush();
								if(light_reset_flg==1){
									gb_3d_light(light_reset_dat);
								}
				    		}
							if(bd_x[pri_idx]==0){
								emy_wep_set(chr_idx , btl_emy_no[mon_idx]  , draw_x - _tex_size[di][0]/2*draw_z/100 , 
									draw_y - _tex_size[di][1]/2*draw_z/100 , 1 ,0, 2    );
							}
						}
						i3d_flush();	//50%対策
						if(light_reset_flg==1){
							gb_3d_light(light_reset_dat);
						}
					}
				}
	    		trans_mode=0;
	    	}
	   	}
		// Clearing the flag stops later flushes outside this call from resending this light.
		light_reset_flg=0;

		
		// Only when the light was raised are pending polygons flushed under it and gb_3d_init(1)
		// called; trans_mode and nor_3d_init(0) are reset on every path that reaches here.
		if(pty_light_chg_mode!=0){
			i3d_flush();
			/**最初に戻す**/
			gb_3d_init(1);
		}
		trans_mode=0;
		nor_3d_init(0);
	}
	
	/// <summary>
	/// Returns false for every index, so the draw routine takes its non-zako branches for all
	/// monsters.
	/// </summary>
	private bool zako_chk(int mon_idx){
		return false;
	}
	
	/// <summary>
	/// Returns 0 for every index, so neither sway branch in the draw routine runs.
	/// </summary>
	private int ude_chk(int mon_idx){
		int vibration_mode=0;
		return vibration_mode;
	}
}

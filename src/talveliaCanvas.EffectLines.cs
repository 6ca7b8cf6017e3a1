/*
 * Runs one frame of an effect script for the buffer selected by now_buff_no. EfeDataSet walks a
 * list of 16-bit command words: the high byte picks the command and the low byte is its parameter.
 * Each command keeps its own step index in efe_ani_idx and frame counter in efe_ani_cnt, and a
 * step index of 255 marks it as finished. Move and rotation commands set a position that the next
 * drawing command uses, and modifier commands set image-state fields that the next drawn item
 * reads and that are then reset. Rotation draws the command after it once per copy around a circle
 * by calling EfeDataSet recursively for one command at a time, and the line command goes through
 * LiDataInit and Play_Ptn_Li.
 */
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour
{
	/// <summary>
	/// Loads the settings of line pattern li_no for step idx into the efe_li_ani_* fields, which
	/// EfeDataSet passes to Play_Ptn_Li straight after. Entry 0 is the repeat flag and entries 1 to
	/// 3 are the colour; each step then owns a pair holding a line count and a frame count.
	/// </summary>
	void LiDataInit(int li_no,int idx)
	{
	
		int efe_file_no;

		// Only the low 16 bits of the stored file number select the data file; Play_Ptn_Li masks
		// it the same way so both read the same pattern.
		efe_file_no=efe_buff_data_efe_file_no[now_buff_no];
		efe_file_no&=65535;
	
		efe_li_ani_rflg=(byte)ply_li_data[efe_file_no][li_no][0];
		efe_li_ani_R1=(byte)ply_li_data[efe_file_no][li_no][1];
		efe_li_ani_G1=(byte)ply_li_data[efe_file_no][li_no][2];
		efe_li_ani_B1=(byte)ply_li_data[efe_file_no][li_no][3];
		// Step idx reads its pair at idx*2+4 and idx*2+5, so step 2 reads entries 8 and 9.
		efe_li_ani_line_num=(byte)ply_li_data[efe_file_no][li_no][idx*2+4];
		efe_li_ani_koma=(byte)ply_li_data[efe_file_no][li_no][idx*2+5];
		
		ply_li_len=ply_li_size[efe_file_no][li_no];
	}

	/// <summary>
	/// Queues the lines of step idx of pattern read_no, offset by X,Y, with each line grown from
	/// its start point toward its end point according to how many of the step's koma frames have
	/// passed (li_koma_cnt). Afterwards it resets the per-image state, whether or not anything was
	/// drawn.
	/// </summary>
	void Play_Ptn_Li(int read_no,int rgb,int X,int Y,int line_num,int koma,int li_koma_cnt,int idx)
	{
	
		int i,j,k;
		int keep_line_cnt=0;
		int[] lineW=new int[4];
		int efe_file_no;
		int[] ln=new int[4];
		int li_idx=0;
		// A result of -1 means there is no slot, so lines are computed but none are queued.
		int lret=lichk_buff_idx_get();
		
		efe_file_no=efe_buff_data_efe_file_no[now_buff_no];
		efe_file_no&=65535;
		
		if(idx!=0)
		{
			for(i=0;i<idx;i++)
			{
				keep_line_cnt+=line_cnt_keep[efe_file_no][read_no][i];
			}
		}

		if(non_draw_flg==false)
		{

			// With blink on (low byte of tenmetu_draw_flg not zero), lines are only queued when
			// all_efe_time is even, giving every other frame.
			if((tenmetu_draw_flg&0xff)==0 || (all_efe_time[now_buff_no]&1)==0)
			{
				
				for(i=0;i<line_num;i++)
				{
				
					// Each line takes four ints (start x, start y, end x, end y). With
					// keep_line_cnt 5 and i 1, the line reads entries 24 to 27.
					ln[0]=line_lenght_chk(ply_lip_data[efe_file_no][read_no][(i<<2) + (keep_line_cnt<<2) + 0]);
					ln[1]=line_lenght_chk(ply_lip_data[efe_file_no][read_no][(i<<2) + (keep_line_cnt<<2) + 1]);
				
					ln[2]=line_lenght_chk(ply_lip_data[efe_file_no][read_no][(i<<2) + (keep_line_cnt<<2) + 2]);
					ln[3]=line_lenght_chk(ply_lip_data[efe_file_no][read_no][(i<<2) + (keep_line_cnt<<2) + 3]);
				
					// j and k are how far the line has grown by the current frame. Their signs are
					// forced below so that they always point from the start toward the end.
					j=line_lenght_get(ln[0],ln[2],X,koma,li_koma_cnt);
					k=line_lenght_get(ln[1],ln[3],Y,koma,li_koma_cnt);
				
					if(ln[0]>ln[2])
					{
						if(j>0)
						{
							j*=-1;
						}
					}
					else
					{
						if(j<0)
						{
							j*=-1;
						}
					}
				
					if(ln[1]>ln[3])
					{
						if(k>0)
						{
							k*=-1;
						}
					}
					else
					{
						if(k<0)
						{
							k*=-1;
						}
					}
				
				
					// Coordinates were shifted by SCREEN_WIDTH/2 for clamping; x is shifted back
					// by the same amount, but y is shifted back by SCREEN_HEIGHT/2. The drawn end
					// is start plus growth, not the stored end.
					ln[0]=ln[0]-(SCREEN_WIDTH/2);
					ln[1]=ln[1]-(SCREEN_HEIGHT/2);
					ln[2]=ln[2]-(SCREEN_WIDTH/2);
					ln[3]=ln[3]-(SCREEN_HEIGHT/2);
					lineW[0]=ln[0]+X;
					lineW[1]=ln[1]+Y;
					lineW[2]=ln[0]+X+j;
					lineW[3]=ln[1]+Y+k;
				
				
					// Each queued line adds 2 to draw_counter and takes the next li_chk_buff entry
					// of slot lret.
					if(lret!=-1)
					{
						li_chk_buff[lret][li_idx]=request_li_data(lineW[0],lineW[1],lineW[2],lineW[3]);
						li_idx++;
						draw_counter+=2;
					}

				}
			}
			
			// These calls run even on a skipped blink frame, with however many lines were queued
			// for the slot.
			request_li_all_data(lret,rgb);
			request_chk_data_set(lret,2);

		}

		
		//設定を初期化
		img_kaiten_ang=0;		//今回の画像の回転角度
		img_alpha_level=0;	//今回の画像ののアルファ率
		img_hanten_mode=0;	//今回の画像の反転モード
		img_scale_level=100;		//今回の画像の拡大率
		efe_mov_ani_scale=4096;	//摺動アニメの現在の拡大率
		efe_rol_ani_scale=4096;	//回転アニメの現在の拡大率
		
		oku_flg=0;		//画像の表示優先順位
		
		// Cleared after use, so a skip requested through this flag lasts for one call only.
		non_draw_flg=false;		//ルートデータ切り替わり時に立つフラグ
	
	}

	/// <summary>
	/// Shifts a stored coordinate by SCREEN_WIDTH/2 and clamps it to 0..SCREEN_WIDTH. X and y
	/// values are both clamped against the width, so -SCREEN_WIDTH/2 or less gives 0 and 0 gives
	/// SCREEN_WIDTH/2.
	/// </summary>
	int line_lenght_chk(int line_pos)
	{
		line_pos+=(SCREEN_WIDTH/2);
		
		if(line_pos<=0)
		{
			line_pos=0;
		}
		else
		if(line_pos>=SCREEN_WIDTH)
		{
			line_pos=SCREEN_WIDTH;
		}
		
		return line_pos;
	}
	
	/// <summary>
	/// Returns the distance covered after line_now_koma+1 frames of a line_koma-frame step, using
	/// truncating integer division per frame. From 100 to 40 over 3 frames, each frame adds
	/// 60/3=20, giving 20, 40 and 60. From 100 to 41 it gives 59/3=19 per frame and ends 2 short.
	/// line_koma is the divisor, so it must be nonzero when the ends differ.
	/// </summary>
	int line_lenght_get(int line_pos,int line_pos2,int line_xy,int line_koma,int line_now_koma)
	{
		int ret=0;
		
		if(line_pos!=line_pos2)
		{
			ret=((line_pos-line_pos2)/line_koma)*(line_now_koma+1);
		}

		return ret;
	}
	
	/// <summary>
	/// Interprets commands of effect ply_efe_no from efe_idx at position x,y. With end_cnt 0 it
	/// runs until an end command and returns -1 (0xff00) or -2 (0xc000), storing that index. A
	/// delay returns 0 while waiting. With end_cnt n it returns the next index after n commands,
	/// which is how rotation runs one child. Bit 0x80 of mod makes rotation choose the draw mode;
	/// otherwise mod goes to the first image drawn and is then -1.
	/// </summary>
	int EfeDataSet(short ply_efe_no,short efe_idx,int x,int y,int end_cnt,int mod)
	{
		int i,j,k;
		int mov_efe_no=0;	
		int rol_efe_no=0;
		int roll_katen=0;
		int roll_kaku=0;
		int img_no=0;
		int no;
		int en_c=0;
		int li_c=0;
		int li_c2=0;
		int length;
		int sword=0;
		int bword=0;
		int cg_x,cg_y;

		int keep_x;
		int keep_y;
		
		short keep_kaiten_ang;
		byte keep_alpha_level;
		byte keep_hanten_mode;
		short keep_scale_level;
		short keep_mov_scale;
		short keep_rol_scale;
		byte keep_tenmetu_flg;
		byte keep_oku_flg;

		int[] xy=new int[2];
		
		img_chg_flg=0;
		
		// The incoming position is kept, because move and rotation overwrite x,y for the next
		// drawn command and each drawing command restores it.
		keep_x=x;
		keep_y=y;

		for(;;)
		{
			// A finished command is stepped over but still counts toward end_cnt, so a rotation
			// copy whose child has finished ends its one-command run here.
			if((efe_ani_idx[now_buff_no][efe_idx]&0xff)==255)
			{
						keep_efe_idx=efe_idx;
						efe_idx++;
						
						if(end_cnt>0)
						{
							end_cnt--;
							if(end_cnt==0)
							{
								return efe_idx;
							}
						}
			
						continue;
			}
			
			// Commands are read as unsigned 16-bit words, so the 0x8000 and higher command bytes
			// compare correctly.
			sword=(ushort)ply_efe_data[efe_buff_data_efe_file_no[now_buff_no]][ply_efe_no][efe_idx];
	
			// While a rotation copy is drawing, the flag is dropped here if the word after the
			// current command is an image, line, 0x0a00 or 0x0900 command. Without the flag, the
			// drawing branches advance counters and indices as usual.
			if(roll_bun_data_flg==true)
			{
	
	
				bword=(ushort)ply_efe_data[efe_buff_data_efe_file_no[now_buff_no]][ply_efe_no][efe_idx+1];
				
				if
				(
					((bword&0xff00)==0x8000) ||
					((bword&0xff00)==0x0000) ||
					((bword&0xff00)==0x0d00) ||
					((bword&0xff00)==0x0a00) ||
					((bword&0xff00)==0x0900)
				)
				{
					roll_bun_data_flg=false;
				}
			}
			
			if((sword&0xff00)==0xff00)	//終了コマンド
			{
				efe_buff_data_efe_ani_end_idx[now_buff_no]=(sbyte)efe_idx;
				return -1;
			}
			else
			if((sword&0xff00)==0xc000)	//終了コマンド
			{
				efe_buff_data_efe_ani_end_idx[now_buff_no]=(sbyte)efe_idx;
				return -2;
			}
			else
			if(0x200==(sword&0xff00))	//回転	
			{

				// Rotation gets a radius and a start angle from the step's data, both growing with
				// the frame count, then draws the next command ply_rol_bun times, spread evenly
				// around the centre.
				rol_efe_no=sword&0xff;
			
				RollDataSet(rol_efe_no,efe_ani_idx[now_buff_no][efe_idx]);
				
				now_sstd=(byte)efe_rol_ani_sstd;
				
				// Angle between copies; 4 copies give 90 degrees each.
				length=360/ply_rol_bun;
			
				// Radius is FHan, plus UpHan per frame since UpHStart, plus UpKHan times
				// 0+1+...+n. With FHan 10, UpHan 2, UpKHan 1 and 3 frames past start, this gives
				// 10+6+6=22. It never goes below 0.
				roll_katen=efe_rol_ani_FHan;
				
				if(efe_rol_ani_UpHStart<=efe_ani_cnt[now_buff_no][efe_idx]) 
				{
					roll_katen+=efe_rol_ani_UpHan * (efe_ani_cnt[now_buff_no][efe_idx] - efe_rol_ani_UpHStart);
					for(i=0;i<=efe_ani_cnt[now_buff_no][efe_idx] - efe_rol_ani_UpHStart;i++)
					{
						roll_katen+=efe_rol_ani_UpKHan *i;
					}
					if(roll_katen<0)
					{
						roll_katen=0;
					}
				}
			
				roll_kaku=efe_rol_ani_FKaku;
				
				if(efe_rol_ani_UpKStart<=efe_ani_cnt[now_buff_no][efe_idx])
				{
					roll_kaku+=efe_rol_ani_UpKaku  * (efe_ani_cnt[now_buff_no][efe_idx] - efe_rol_ani_UpKStart);
					for(i=0;i<=efe_ani_cnt[now_buff_no][efe_idx] - efe_rol_ani_UpKStart;i++)
					{
						roll_kaku+=efe_rol_ani_UpKKaku *i;
					}
				}
				
				// Image angle is the negated base angle plus its per-frame rise, and the KUp term
				// is then summed over frames 0..count. It is wrapped into 0..359 below.
				img_kaiten_ang=(short)((efe_rol_kaiten_ang+efe_rol_kaiten_Up*efe_ani_cnt[now_buff_no][efe_idx])*-1);
				for(i=0;i<=efe_ani_cnt[now_buff_no][efe_idx];i++)
				{
					img_kaiten_ang+=(short)(efe_rol_kaiten_KUp*i);
				}
				
				while(img_kaiten_ang>=360)
				{
					img_kaiten_ang-=360;
				}
				while(img_kaiten_ang<0)
				{
					img_kaiten_ang+=360;
				}
				
				efe_ani_cnt[now_buff_no][efe_idx]++;
			
				// After efe_rol_ani_koma frames the step moves on; past ply_rol_len steps the
				// command is finished.
				if(efe_ani_cnt[now_buff_no][efe_idx]>=efe_rol_ani_koma)
				{
					efe_ani_idx[now_buff_no][efe_idx]++;
					efe_ani_cnt[now_buff_no][efe_idx]=0;
			
					if(ply_rol_len<=efe_ani_idx[now_buff_no][efe_idx])
					{
						efe_ani_idx[now_buff_no][efe_idx]=255;
					}

				}
				
				// The rotation centre is relative to the incoming position.
				efe_rol_ani_Fx+=(short)keep_x;
				efe_rol_ani_Fy+=(short)keep_y;

				if(efe_idx>0)
				{
				
					// If a move command came just before, the centre is the position that move
					// produced instead.
					if((ply_efe_data[efe_buff_data_efe_file_no[now_buff_no]][ply_efe_no][keep_efe_idx]&0xff00)==0x0100 || 			
					   (ply_efe_data[efe_buff_data_efe_file_no[now_buff_no]][ply_efe_no][keep_efe_idx]&0xff00)==0x0600 ||
					   (ply_efe_data[efe_buff_data_efe_file_no[now_buff_no]][ply_efe_no][keep_efe_idx]&0xff00)==0x1200)
					{
						efe_rol_ani_Fx=(short)x;
						efe_rol_ani_Fy=(short)y;	
					}
				}
				
				keep_efe_idx=efe_idx;
				efe_idx++;
				
				// Mode bit 0x80 is replaced by the parity of efe_rol_ani_sstd: even gives 0, odd
				// gives 1.
				if((mod&0x80)!=0)
				{
					if((efe_rol_ani_sstd%2)==0)
					{
						mod=0;
					}
					else
					{
						mod=1;
					}
				}
				
				// Modifier settings are saved so every copy starts from the same image state.
				keep_kaiten_ang=img_kaiten_ang;
				keep_alpha_level=img_alpha_level;
				keep_hanten_mode=img_hanten_mode;
				keep_scale_level=img_scale_level;
				keep_mov_scale=efe_mov_ani_scale;
				keep_rol_scale=efe_rol_ani_scale;
				keep_tenmetu_flg=tenmetu_draw_flg;
				keep_oku_flg=oku_flg;
				
				for(i=0;i<ply_rol_bun;i++)
				{
					// Copy i sits at the start angle plus i steps, wrapped into 0..359.
					k=roll_kaku+length*i;
					
					while(k>=360)
					{
						k-=360;
					}
					
					while(k<0)
					{
						k+=360;
					}
		
					// spr_turn turns radius and angle into an offset in spr_turn_x/spr_turn_y,
					// which is added to the centre.
					spr_turn(roll_katen,k);

					x=spr_turn_x+efe_rol_ani_Fx;		
					y=spr_turn_y+efe_rol_ani_Fy;

					roll_bun_data_flg=false;
					
					if((efe_ani_idx[now_buff_no][efe_idx]&0xff)==255)
					{
						keep_efe_idx=efe_idx;
						efe_idx++;
					}
					else
					{
						// Every copy but the last sets roll_bun_data_flg. Under the flag the
						// drawing branches leave their counters and efe_idx alone, so the same
						// child is drawn again by the next copy; only the last copy advances it.
						if(i!=ply_rol_bun-1)
						{
							roll_bun_data_flg=true;
						}
		
						// Runs exactly one command (end_cnt 1) at this copy's position and takes
						// back the index after it.
						efe_idx=(short)EfeDataSet(ply_efe_no,efe_idx,x,y,1,mod);	
					
						// Restores what the child's modifiers or draw may have changed before the
						// next copy.
						img_kaiten_ang=keep_kaiten_ang;
						img_alpha_level=keep_alpha_level;
						img_hanten_mode=keep_hanten_mode;
						img_scale_level=keep_scale_level;
						efe_mov_ani_scale=keep_mov_scale;
						efe_rol_ani_scale=keep_rol_scale;
						tenmetu_draw_flg=keep_tenmetu_flg;
						oku_flg=keep_oku_flg;	
					}
				}
				
				// After all copies the position, mode and image state go back to defaults for the
				// commands that follow.
				mod=-1;
				
				x=keep_x;
				y=keep_y;
				
				oku_flg=0;
				tenmetu_draw_flg=0;
				
				img_kaiten_ang=0;
				img_alpha_level=0;	//今回の画像ののアルファ率
				img_hanten_mode=0;	//今回の画像の反転モード
				img_scale_level=100;		//今回の画像の拡大率
				efe_mov_ani_scale=4096;	//摺動アニメの現在の拡大率
				efe_rol_ani_scale=4096;	//回転アニメの現在の拡大率
		
				keep_kaiten_ang=0;
				keep_alpha_level=0;
				keep_hanten_mode=0;
				keep_scale_level=100;
				keep_mov_scale=4096;
				keep_rol_scale=4096;
				keep_tenmetu_flg=0;
				keep_oku_flg=0;
				
				// -1 lets the next image use its own number again, after rotation copies shared
				// one.
				keep_img_no=-1;

			}
			else
			if((sword&0xff00)==0x0100 || (sword&0xff00)==0x0600 || (sword&0xff00)==0x1200)	//スライド
			{	
				// The three move command bytes select banks 0, 256 and 512, so 0x0605 gives move
				// 261.
				mov_efe_no=sword&0xff;
				
				if(0x600==(sword&0xff00))
				{
					mov_efe_no+=256;
				}
				else
				if(0x1200==(sword&0xff00))
				{
					mov_efe_no+=512;
				}
			
				MoveDataSet(mov_efe_no,efe_ani_idx[now_buff_no][efe_idx],ply_efe_data[efe_buff_data_efe_file_no[now_buff_no]][ply_efe_no][efe_idx+1],efe_idx);
			
				// Start and end points of the move are relative to the incoming position.
				efe_mov_ani_Fx+=(short)keep_x;
				efe_mov_ani_Fy+=(short)keep_y;
				efe_mov_ani_Ex+=(short)keep_x;
				efe_mov_ani_Ey+=(short)keep_y;
				
				// Scale is interpolated linearly over the step. With Fs 4096, Es 8192, koma 4 and
				// frame 1, it gives 4096+4096*1/4=5120.
				efe_mov_ani_scale=(short)(efe_mov_ani_Fs+(efe_mov_ani_Es-efe_mov_ani_Fs)*efe_ani_cnt[now_buff_no][efe_idx]/efe_mov_ani_koma);
		
				
				now_sstd=(byte)efe_mov_ani_sstd;
			
				xy[0]=x;
				xy[1]=y;
			
				// set_mov_point writes the moved position into x,y, which the next drawing command
				// uses.
				set_mov_point(ref xy,efe_idx);
			
				x=xy[0];
				y=xy[1];
			
				
				if((efe_mov_ani_estd&1)==0)
				{
					mod=0;
				}
				else
				{
					mod=1;
				}
				
				// Same angle formula as rotation, using the move's angle fields.
				img_kaiten_ang=(short)((efe_mov_kaiten_ang+efe_mov_kaiten_Up*efe_ani_cnt[now_buff_no][efe_idx])*-1);
				for(i=0;i<=efe_ani_cnt[now_buff_no][efe_idx];i++)
				{
					img_kaiten_ang+=(short)(efe_mov_kaiten_KUp*i);
				}
				
				while(img_kaiten_ang>=360)
				{
					img_kaiten_ang-=360;
				}
				while(img_kaiten_ang<0)
				{
					img_kaiten_ang+=360;
				}
			
				efe_ani_cnt[now_buff_no][efe_idx]++;
			
				if(efe_ani_cnt[now_buff_no][efe_idx]>=efe_mov_ani_koma)
				{
					efe_ani_idx[now_buff_no][efe_idx]++;
					efe_ani_cnt[now_buff_no][efe_idx]=0;
			
					if(ply_mov_len<=efe_ani_idx[now_buff_no][efe_idx])
					{
						efe_ani_idx[now_buff_no][efe_idx]=255;
					}
				}	
				
				keep_efe_idx=efe_idx;
				efe_idx++;
				
			}
			else
			if((sword&0xff00)==0x0000 || (sword&0xff00)==0x8000)	//画像
			{				
						// Image data holds pairs per step: a word to draw and a frame count.
						img_no=sword&0xff;
						
						img_chg_flg=0;
	
						// A step whose word has high byte 0x8000 switches the picture: the low
						// byte becomes cg_x and the next entry cg_y. The step index is advanced so
						// that the pair after it is drawn and timed.
						if(((ushort)(ply_img_data[efe_buff_data_efe_file_no[now_buff_no]][img_no][(uint)(efe_ani_idx[now_buff_no][efe_idx]*2)])&0xff00)==0x8000)		//画像変更
						{		
							cg_x=(ushort)(ply_img_data[efe_buff_data_efe_file_no[now_buff_no]][img_no][(uint)(efe_ani_idx[now_buff_no][efe_idx]*2)])&0xff;		
							cg_y=ply_img_data[efe_buff_data_efe_file_no[now_buff_no]][img_no][(uint)(efe_ani_idx[now_buff_no][efe_idx]*2)+1];
							efe_ani_idx[now_buff_no][efe_idx]++;
							
							// During rotation copies the switched picture is remembered, so the
							// other copies draw it too.
							if(roll_bun_data_flg==true)
							{
								keep_img_no=(short)cg_y;
							}
							
							img_chg_flg=1;
						}
						else
						{
							cg_x=(ushort)ply_cut_no[efe_buff_data_efe_file_no[now_buff_no]][img_no];
							cg_y=(ushort)ply_img_no[efe_buff_data_efe_file_no[now_buff_no]][img_no];
						}
						
						if(keep_img_no!=-1)
						{
							cg_y=keep_img_no;
						}
						
						chr_hanten_efe_set(ply_efe_no);
						
						Play_Image_Ptn((short)cg_y,(short)cg_x,ply_img_data[efe_buff_data_efe_file_no[now_buff_no]][img_no][(uint)(efe_ani_idx[now_buff_no][efe_idx]*2)],x,y,mod); 
						
						// The mode applies only to the first image after a move or rotation.
						mod=-1;
						
						// Only outside rotation copies does the frame counter move. After the
						// step's frame count the step advances; past ply_img_size both this
						// command and the preceding move or rotation finish. A next word with high
						// byte 0xc000 restarts at step 0.
						if(roll_bun_data_flg==false)
						{
							
							efe_ani_cnt[now_buff_no][efe_idx]++;
	
							if(efe_ani_cnt[now_buff_no][efe_idx]>=ply_img_data[efe_buff_data_efe_file_no[now_buff_no]][img_no][(uint)(efe_ani_idx[now_buff_no][efe_idx]*2)+1])
							{
								efe_ani_cnt[now_buff_no][efe_idx]=0;
								efe_ani_idx[now_buff_no][efe_idx]++;
								
								if(ply_img_size[efe_buff_data_efe_file_no[now_buff_no]][img_no]<=((int)efe_ani_idx[now_buff_no][efe_idx]))
								{
									efe_ani_idx[now_buff_no][efe_idx]=255;
									efe_ani_idx[now_buff_no][keep_efe_idx]=255;	//移動、回転Endポインタセット
								}
								else
								if(((ushort)(ply_img_data[efe_buff_data_efe_file_no[now_buff_no]][img_no][(uint)(efe_ani_idx[now_buff_no][efe_idx]*2)])&0xff00)==0xc000)	
								{		
									efe_ani_cnt[now_buff_no][efe_idx]=0;
									efe_ani_idx[now_buff_no][efe_idx]=0;
								}	
							}
							else
							if(img_chg_flg!=0)
							{
								// Undoes the temporary skip past the change entry, so that it is
								// read again next frame.
								efe_ani_idx[now_buff_no][efe_idx]-=1;
							}
						}
						else
						if(img_chg_flg!=0)
						{
							efe_ani_idx[now_buff_no][efe_idx]-=1;
						}
						
						// A drawing command ends together with the move or rotation placed just
						// before it.
						if((efe_ani_idx[now_buff_no][keep_efe_idx]&0xff)==255 && roll_bun_data_flg==false)
						{
							efe_ani_idx[now_buff_no][efe_idx]=255;
						}
						
						if(roll_bun_data_flg==false)
						{
							keep_efe_idx=efe_idx;
							efe_idx++;
						}
						
						// Restores the incoming position and clears priority and blink, which
						// apply to one drawn item only.
						x=keep_x;
						y=keep_y;
	
						oku_flg=0;
						tenmetu_draw_flg=0;
			}
			else
			if((sword&0xff00)==0x0800)	//ディレイ
			{
				// A running delay counts down once per call and returns 0 without advancing. When
				// it reaches 0 the command is marked finished and later commands run. A low byte
				// of 3 returns 0 three times, then passes on the fourth call.
				if(efe_buff_data_wait_cnt[now_buff_no]>0)
				{
					efe_buff_data_wait_cnt[now_buff_no]--;
					if(efe_buff_data_wait_cnt[now_buff_no]<=0)
					{
						efe_ani_idx[now_buff_no][efe_idx]=255; //このコマンド自体を255へ
					}
					else
					{
						return 0; //IDX進めず
					}
				}
				
				// Reaching a delay past the recorded end index starts it: the count is loaded from
				// the low byte and the index recorded.
				if(efe_idx>efe_buff_data_efe_ani_end_idx[now_buff_no])
				{
					efe_buff_data_wait_cnt[now_buff_no]=(byte)(sword&0xff);
					efe_buff_data_efe_ani_end_idx[now_buff_no]=(sbyte)efe_idx;
					return 0;
				}

				keep_efe_idx=efe_idx;
				efe_idx++;	
			}
			else
			if((sword&0xff00)==0x0900)
			{

				no=sword&0xff;

				EnDataInit(no,efe_ani_idx[now_buff_no][efe_idx]);
				
				xy[0]=en_c;
				set_en_data(ref xy,efe_idx);
				en_c=xy[0];
				
				// Colours are packed as 0xRRGGBB, so R 255, G 128, B 0 gives 0xFF8000.
				Play_Ptn_En(en_c,(efe_en_ani_R&0xff)<<16 | (efe_en_ani_G&0xff)<<8 | efe_en_ani_B&0xff,x,y,efe_en_ani_Thi,efe_en_ani_nflg,all_efe_time[now_buff_no]);
			
				if(roll_bun_data_flg==false)
				{	

					efe_ani_cnt[now_buff_no][efe_idx]++;
			
					if(efe_ani_cnt[now_buff_no][efe_idx]>=efe_en_ani_koma)
					{
						efe_ani_cnt[now_buff_no][efe_idx]=0;
						efe_ani_idx[now_buff_no][efe_idx]++;
			
						// Past the last step, a repeat flag of 1 loops back to step 0. Otherwise
						// this command and the one before it finish.
						if(ply_en_size[efe_buff_data_efe_file_no[now_buff_no]][no]<=efe_ani_idx[now_buff_no][efe_idx])
						{
							if((efe_en_ani_rflg&0xff)==1)
							{
								efe_ani_cnt[now_buff_no][efe_idx]=0;
								efe_ani_idx[now_buff_no][efe_idx]=0;
							}
							else
							{
								efe_ani_idx[now_buff_no][efe_idx]=255;
								efe_ani_idx[now_buff_no][keep_efe_idx]=255;; //移動、回転Endポインタセット
							}
						}
					}
				}
				
				
				if((efe_ani_idx[now_buff_no][keep_efe_idx]&0xff)==255 && roll_bun_data_flg==false)
				{
					efe_ani_idx[now_buff_no][efe_idx]=255;
				}
				
				if(roll_bun_data_flg==false)
				{
					keep_efe_idx=efe_idx;
					efe_idx++;
				}

				x=keep_x;
				y=keep_y;

				tenmetu_draw_flg=0;

			}
			else
			if((sword&0xff00)==0x0a00)
			{

				no=sword&0xff;

				SiDataInit(no,efe_ani_idx[now_buff_no][efe_idx]);

				xy[0]=li_c;
				xy[1]=li_c2;

				set_si_data(ref xy,efe_idx);

				li_c=xy[0];
				li_c2=xy[1];

				// Same handling as the 0x0900 command, with two packed colours and x shifted by
				// SCREEN_OFS_X.
				Play_Ptn_Si(li_c,li_c2,(efe_si_ani_R1&0xff)<<16 | (efe_si_ani_G1&0xff)<<8 | efe_si_ani_B1&0xff,(efe_si_ani_R2&0xff)<<16 | (efe_si_ani_G2&0xff)<<8 | efe_si_ani_B2&0xff,x-SCREEN_OFS_X,y,efe_si_ani_Thi,efe_si_ani_nflg,efe_si_ani_gflg,all_efe_time[now_buff_no]);

				if(roll_bun_data_flg==false)
				{

					efe_ani_cnt[now_buff_no][efe_idx]++;

					if(efe_ani_cnt[now_buff_no][efe_idx]>=efe_si_ani_koma)
					{
						efe_ani_cnt[now_buff_no][efe_idx]=0;
						efe_ani_idx[now_buff_no][efe_idx]++;

						if(ply_si_size[efe_buff_data_efe_file_no[now_buff_no]][no]<=efe_ani_idx[now_buff_no][efe_idx])
						{
							if((efe_si_ani_rflg&0xff)==1)
							{
								efe_ani_cnt[now_buff_no][efe_idx]=0;
								efe_ani_idx[now_buff_no][efe_idx]=0;
							}
							else
							{
								efe_ani_idx[now_buff_no][efe_idx]=255;
								efe_ani_idx[now_buff_no][keep_efe_idx]=255; //移動、回転Endポインタセット
							}
						}
					}
				}

				if((efe_ani_idx[now_buff_no][keep_efe_idx]&0xff)==255 && roll_bun_data_flg==false)
				{
					efe_ani_idx[now_buff_no][efe_idx]=255;
				}

				if(roll_bun_data_flg==false)
				{
					keep_efe_idx=efe_idx;
					efe_idx++;
				}

				x=keep_x;
				y=keep_y;

				tenmetu_draw_flg=0;

			}
			else
			if((sword&0xff00)==0x0b00)	//表示優先順位
			{

				// Sets priority for the next drawn item. If efe_end_pat_chk returns 0 for the
				// following commands, the command is finished instead.
				oku_flg=1;

				if(efe_end_pat_chk(efe_idx+1)==0)
				{
					efe_ani_idx[now_buff_no][efe_idx]=255;
					oku_flg=0;
				}
				
				keep_efe_idx=efe_idx;
				efe_idx++;	

			}
			else
			if((sword&0xff00)==0x0c00)
			{				

				no=sword&0xff;

				KmDataInit(no,efe_ani_idx[now_buff_no][efe_idx]);

				xy[0]=li_c;
				xy[1]=li_c2;			

				set_km_data(xy,efe_idx);

				li_c=xy[0];
				li_c2=xy[1];

				Play_Ptn_Km(li_c,li_c2,efe_km_ani_MHaba,efe_km_ani_MTaka,(efe_km_ani_R1&0xff)<<16 | (efe_km_ani_G1&0xff)<<8 | efe_km_ani_B1&0xff,x,y,efe_km_ani_Thi,efe_km_ani_nflg,all_efe_time[now_buff_no]);

				// The frame counter here moves even during rotation copies, unlike the other
				// drawing commands.
				efe_ani_cnt[now_buff_no][efe_idx]++;

				if(efe_ani_cnt[now_buff_no][efe_idx]>=efe_km_ani_koma)
				{
					efe_ani_cnt[now_buff_no][efe_idx]=0;
					efe_ani_idx[now_buff_no][efe_idx]++;
					
					if(ply_si_size[efe_buff_data_efe_file_no[now_buff_no]][no]<=efe_ani_idx[now_buff_no][efe_idx])
					{
						if((efe_km_ani_rflg&0xff)==1)
						{
							efe_ani_cnt[now_buff_no][efe_idx]=0;
							efe_ani_idx[now_buff_no][efe_idx]=0;
						}
						else
						{
							efe_ani_idx[now_buff_no][efe_idx]=255;
							efe_ani_idx[now_buff_no][keep_efe_idx]=255; //移動、回転Endポインタセット
						}
					}
				}

				if((efe_ani_idx[now_buff_no][keep_efe_idx]&0xff)==255 && roll_bun_data_flg==false)
				{
					efe_ani_idx[now_buff_no][efe_idx]=255;
				}

				if(roll_bun_data_flg==false)
				{
					keep_efe_idx=efe_idx;
					efe_idx++;
				}

				x=keep_x;
				y=keep_y;

				tenmetu_draw_flg=0;

			}
			else
			if((sword&0xff00)==0x0d00)	//線
			{

				no=sword&0xff;

				// The current step and its frame count are passed, so Play_Ptn_Li can grow each
				// line by frame.
				LiDataInit(no,efe_ani_idx[now_buff_no][efe_idx]);

				Play_Ptn_Li(no,(efe_li_ani_R1&0xff)<<16 | (efe_li_ani_G1&0xff)<<8 | efe_li_ani_B1&0xff,x,y,efe_li_ani_line_num,efe_li_ani_koma,efe_ani_cnt[now_buff_no][efe_idx],efe_ani_idx[now_buff_no][efe_idx]);

				if(roll_bun_data_flg==false)
				{

					efe_ani_cnt[now_buff_no][efe_idx]++;

					if(efe_ani_cnt[now_buff_no][efe_idx]>=efe_li_ani_koma)
					{
						efe_ani_cnt[now_buff_no][efe_idx]=0;
						efe_ani_idx[now_buff_no][efe_idx]++;

						if(ply_li_size[efe_buff_data_efe_file_no[now_buff_no]][no]<=efe_ani_idx[now_buff_no][efe_idx])
						{
							if((efe_li_ani_rflg&0xff)==1)
							{
								efe_ani_cnt[now_buff_no][efe_idx]=0;
								efe_ani_idx[now_buff_no][efe_idx]=0;
							}
							else
							{
								efe_ani_idx[now_buff_no][efe_idx]=255;
								efe_ani_idx[now_buff_no][keep_efe_idx]=255; //移動、回転Endポインタセット
							}
						}
					}
				}

				if((efe_ani_idx[now_buff_no][keep_efe_idx]&0xff)==255 && roll_bun_data_flg==false)
				{
					efe_ani_idx[now_buff_no][efe_idx]=255;
				}

				if(roll_bun_data_flg==false)
				{
					keep_efe_idx=efe_idx;
					efe_idx++;
				}

				x=keep_x;
				y=keep_y;

				tenmetu_draw_flg=0;

			}
			else
			if((sword&0xff00)==0x0e00)	//点滅
			{

				// Blink stays on for the next drawn item, which clears it, unless the check on the
				// following commands returns 0.
				tenmetu_draw_flg=1;

				if(efe_end_pat_chk(efe_idx+1)==0)
				{
					efe_ani_idx[now_buff_no][efe_idx]=255;
					tenmetu_draw_flg=0;
				}

				keep_efe_idx=efe_idx;
				efe_idx++;	

			}
			else
			if((sword&0xff00)==0x0f00)	//揺れ
			{
				// Works like delay but never holds the script: back_shake stays true from the
				// first arrival until the count from the low byte runs out.
				if(efe_buff_data_shake_cnt[now_buff_no]>0)
				{
					efe_buff_data_shake_cnt[now_buff_no]--;
					if(efe_buff_data_shake_cnt[now_buff_no]<=0)
					{
						efe_ani_idx[now_buff_no][efe_idx]=255;
						back_shake=false;
					}
				}

				if(efe_idx>efe_buff_data_efe_ani_end_idx[now_buff_no])
				{
					no=sword&0xff;
					efe_buff_data_shake_cnt[now_buff_no]=(byte)no;
					efe_buff_data_efe_ani_end_idx[now_buff_no]=(sbyte)efe_idx;
					back_shake=true;
				}

				keep_efe_idx=efe_idx;
				efe_idx++;	
			}
			else
			if((sword&0xff00)==0x0300)	//アルファ率変更
			{
				// Each of the three alpha commands sets its own level (1, 2 or 3) for the next
				// drawn item, or finishes if the following-command check returns 0.
				if(efe_end_pat_chk(efe_idx+1)==0)
				{
					efe_ani_idx[now_buff_no][efe_idx]=255;
				}
				else
				{
					img_alpha_level=1;
				}
				
				keep_efe_idx=efe_idx;
				efe_idx++;	
			}
			else
			if((sword&0xff00)==0x0700)	//アルファ率変更
			{
				if(efe_end_pat_chk(efe_idx+1)==0)
				{
					efe_ani_idx[now_buff_no][efe_idx]=255;
				}
				else
				{
					img_alpha_level=2;
				}
				
				keep_efe_idx=efe_idx;
				efe_idx++;	
			}
			else
			if((sword&0xff00)==0x1100)	//アルファ率変更
			{
				if(efe_end_pat_chk(efe_idx+1)==0)
				{
					efe_ani_idx[now_buff_no][efe_idx]=255;
				}
				else
				{
					img_alpha_level=3;
				}
				
				keep_efe_idx=efe_idx;
				efe_idx++;	
			}
			else
			if((sword&0xff00)==0x1000)	//画像反転
			{
				if(efe_end_pat_chk(efe_idx+1)==0)
				{
					efe_ani_idx[now_buff_no][efe_idx]=255;
				}
				else
				{
					img_hanten_mode=1;
				}
				
				keep_efe_idx=efe_idx;
				efe_idx++;	
			}
			else
			if((sword&0xff00)==0x0500)	//画像拡大
			{
				
				// Looks ahead, at most up to entry 40, for the first move or rotation command.
				// Scaling applies only while that command is still running; if none is found or it
				// has finished, this command finishes.
				for(i=efe_idx+1;i<41;i++)
				{
					j=(ushort)ply_efe_data[efe_buff_data_efe_file_no[now_buff_no]][ply_efe_no][i];

					if((j&0xff00)==0x100	|| 
					   (j&0xff00)==0x600	||	
					   (j&0xff00)==0x1200	||	
					   (j&0xff00)==0x200)break;
				}

				if(i==41	|| 
				   (efe_ani_idx[now_buff_no][i]&0xff)==255)
				{
					efe_ani_idx[now_buff_no][efe_idx]=255;
				}
				else
				{
					img_scale_level=(short)(sword&0xff);
				}
				
				keep_efe_idx=efe_idx;
				efe_idx++;	

			}

			// Counts every handled command, so a positive end_cnt returns after that many.
			if(end_cnt>0)
			{
				end_cnt--;
				if(end_cnt==0)
				{
					return efe_idx;
				}
			}
		}
	}
}

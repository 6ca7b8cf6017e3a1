/*
 * Computes the current frame's width and height for an effect rectangle that grows or shrinks
 * (set_si_data) and for a scaled frame (set_km_data). Both read start size, end size, acceleration
 * and frame count from the efe_si_ani_* or efe_km_ani_* fields. They take efe_ani_cnt for the
 * current buffer and effect as the frame number, write into size[0] and size[1], and clamp so the
 * end size is never passed.
 */
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour
{
	/// <summary>
	/// 四角い膨張色描画サイズ計測
	/// </summary>
	/// <param name="size">array定義(width=wid,height=hei).</param>
	/// <param name="efe_idx">Efe index.</param>
	private void set_si_data(ref int[] size, int efe_idx)
	{
		// hPlus/kPlus hold the direction of travel (1 growing, -1 shrinking); ephi/fkou hold the
		// absolute distance to cover.
		int athi, bthi, cthi, ephi, fkou, gUpSoku;
		short hPlus, kPlus;

		hPlus = kPlus = 1;
	
		size[0] = efe_si_ani_FHaba;
		size[1] = efe_si_ani_FTaka;
		
		bthi = cthi = 0;
		
		ephi = efe_si_ani_EHaba - efe_si_ani_FHaba;
		fkou = efe_si_ani_ETaka - efe_si_ani_FTaka;
		
		if (ephi < 0) {
			hPlus = -1;
			ephi *= -1;
		}
		
		if (fkou < 0) {
			kPlus = -1;
			fkou *= -1;
		}
		
		gUpSoku = efe_si_ani_UpSoku;
		
		if (gUpSoku < 0) {
			gUpSoku *=  -1;
		}
		
		// Sums the acceleration over the whole animation, gUpSoku*(0+1+...+(koma-1)), only for an
		// axis whose start and end differ.
		for (athi = 0; athi < efe_si_ani_koma; ++athi) {
			if (efe_si_ani_EHaba != efe_si_ani_FHaba) {
				bthi += (gUpSoku * athi);
			}
			
			if (efe_si_ani_ETaka != efe_si_ani_FTaka ) {
				cthi += (gUpSoku * athi);
			}
		}
		
		if (bthi < 0) {
			bthi *=  -1;
		}
		
		if (cthi < 0) {
			cthi *=  -1;
		}
		
		// The part of the distance left after acceleration is spread evenly over the frames, or is
		// 0 if acceleration alone exceeds the distance. A koma of 0 makes the division throw.
		// Example: F=10, E=50, koma=4, UpSoku=2 gives acceleration 12 and an even step of
		// (40-12)/4=7.
		if (ephi < bthi) {
			bthi = 0;
		} else {
			bthi = (ephi - bthi) / efe_si_ani_koma;
		}
		
		if (fkou < cthi) {
			cthi = 0;
		} else {
			cthi = (fkou - cthi) / efe_si_ani_koma;
		}

		// Adds the even step plus (E-F)/koma once for each elapsed frame, counting the current
		// one. With the example at frame 1: 10+(7+10)*2=44.
		size[0] += ((bthi * hPlus + (efe_si_ani_EHaba - efe_si_ani_FHaba) / efe_si_ani_koma) * (efe_ani_cnt[now_buff_no][efe_idx] + 1));
		size[1] += ((cthi * kPlus + (efe_si_ani_ETaka - efe_si_ani_FTaka) / efe_si_ani_koma) * (efe_ani_cnt[now_buff_no][efe_idx] + 1));

		// Acceleration adds gUpSoku*(0+...+cnt) in the direction of travel, so the example gains
		// 1*2 and reaches 46.
		for (athi = 0; athi <= efe_ani_cnt[now_buff_no][efe_idx]; ++athi) {
			if (efe_si_ani_EHaba != efe_si_ani_FHaba) {
				size[0] += (gUpSoku * hPlus * athi);
			}
			
			if (efe_si_ani_ETaka != efe_si_ani_FTaka) {
				size[1] += (gUpSoku * kPlus * athi);
			}
		}
		
		// Clamps in the direction of travel, so any overshoot stops at the end size.
		if (hPlus == 1) {
			if (size[0] > efe_si_ani_EHaba) {
				size[0] = efe_si_ani_EHaba;
			}
		} else {
			if (size[0] < efe_si_ani_EHaba) {
				size[0] = efe_si_ani_EHaba;
			}
		}
		
		if (kPlus == 1) {
			if (size[1] > efe_si_ani_ETaka) {
				size[1] = efe_si_ani_ETaka;
			}
		} else {
			if (size[1] < efe_si_ani_ETaka) {
				size[1] = efe_si_ani_ETaka;
			}
		}
		
	}
	
	/// <summary>
	/// 膨張スケール描画サイズ計測
	/// </summary>
	/// <param name="size">array定義(width=wid,height=hei).</param>
	/// <param name="efe_idx">Efe index.</param>
	private void set_km_data(int[] size, int efe_idx)
	{
		// Same distance, direction and acceleration bookkeeping as set_si_data, on the
		// efe_km_ani_* fields.
		int athi,  bthi,  cthi,  ephi,  fkou,  gUpSoku;
		short hPlus,  kPlus;

		hPlus = kPlus= 1;

		size[0] = efe_km_ani_FHaba;
		size[1] = efe_km_ani_FTaka;
		
		bthi = cthi = 0;	

		ephi = efe_km_ani_EHaba - efe_km_ani_FHaba;
		fkou = efe_km_ani_ETaka - efe_km_ani_FTaka;

		if (ephi < 0) {
			hPlus = -1;
			ephi *= -1;
		}
		
		if (fkou < 0) {
			kPlus = -1;
			fkou *= -1;
		}
		
		gUpSoku = efe_km_ani_UpSoku;
		
		if (gUpSoku < 0) {
			gUpSoku *=  -1;
		}
	
		for (athi = 0; athi < efe_km_ani_koma; ++athi) {
			if (efe_km_ani_EHaba != efe_km_ani_FHaba) {
				bthi += (gUpSoku * athi);
			}
		
			if (efe_km_ani_ETaka != efe_km_ani_FTaka ) {
				cthi += (gUpSoku * athi);
			}
		}

		if (ephi < bthi) {
			bthi = 0;
		} else {
			bthi = (ephi - bthi) / efe_km_ani_koma;
		}
		
		if (fkou < cthi) {
			cthi = 0;
		} else {
			cthi = (fkou - cthi) / efe_km_ani_koma;
		}
	
		// Only the even step is applied here, multiplied by the frame number itself, so frame 0
		// gives exactly the start size.
		size[0] += (bthi * hPlus* efe_ani_cnt[now_buff_no][efe_idx]);
		size[1] += (cthi * kPlus * efe_ani_cnt[now_buff_no][efe_idx]);
		
		for (athi = 0; athi <= efe_ani_cnt[now_buff_no][efe_idx]; ++athi) {
			if (efe_km_ani_EHaba != efe_km_ani_FHaba) {
				size[0] += (gUpSoku * hPlus * athi);
			}
			
			if (efe_km_ani_ETaka != efe_km_ani_FTaka) {
				size[1] += (gUpSoku * kPlus * athi);
			}
		}
		
		if (hPlus == 1) {
			if (size[0] > efe_km_ani_EHaba) {
				size[0] = efe_km_ani_EHaba;
			}
		} else {
			if (size[0] < efe_km_ani_EHaba) {
				size[0] = efe_km_ani_EHaba;
			}
		}
		
		if (kPlus == 1) {
			if (size[1] > efe_km_ani_ETaka) {
				size[1] = efe_km_ani_ETaka;
			}
		} else {
			if (size[1] < efe_km_ani_ETaka) {
				size[1] = efe_km_ani_ETaka;
			}
		}
	}
}

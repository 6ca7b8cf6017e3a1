/*
 * Draws 2D and 3D primitives onto a shared canvas: text with optional outline or shadow,
 * rectangles, lines, rounded rectangles, ellipses, colour gradients, tiles from map_pat, images
 * from all_pat, and textured or semi-transparent quads. The 2D helpers draw through the static
 * Graphics off and add offWidth/offHeight to every coordinate. The semi-transparent fills send
 * quads to off3d. Texture draws take cut rectangles from all_ptn and textures from _tex_tbl via
 * all_idx, then pass through drawTex_base. drawTex_base applies trans_mode, scaling and alpha_mode
 * and picks a poly routine by tex_draw_mode. Clip setup, i3d_flush and reset_clip are done by the
 * callers around it, so the caller's clip flags decide when the batch is flushed.
 */
using Java;
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour { 

	/// <summary>
	/// Packed 0xRRGGBB colours. now_col is the current draw colour, restored after outlined or
	/// shadowed text and checked by fillRect. huti_col is the outline colour used when
	/// drawString_sub gets type bit 4.
	/// </summary>
	private static  int now_col , huti_col ;
	/// <summary>
	/// Canvas offset added to every x and y passed to off in the 2D helpers here.
	/// </summary>
	private static  int offWidth, offHeight;
	/// <summary>
	/// Extra vertical offset applied only to text, on top of fonty and offHeight.
	/// </summary>
	private static  int str_offHeight;
	/// <summary>
	/// Percent scale handed to drawTex_base by drawTex and drawTex2; 100 draws at native size.
	/// </summary>
	private static  int draw_tex_scale;
	/// <summary>
	/// Passed as clip_flg when _drawImageNum draws a type-2 image as a texture, then cleared to 0,
	/// so a nonzero value affects only the next such draw.
	/// </summary>
	public static byte cut_cancel_flg;
	private static  int tex_draw_mode;	// テクスチャ描画モード:1=ノーマルモード 0=ハーフトランスモード
	/// <summary>
	/// Per texture index: [0] is the full width and [1] the full height, used by drawTex to draw
	/// the whole texture.
	/// </summary>
	private static short[][] _tex_size;
	/// <summary>
	/// 0 means no transform. Values 1 to 7 select width/height swap and shift flags in
	/// drawTex_base. The odd values 1, 3, 5 and 7 also swap the clip size in drawTex3D_img_sub.
	/// </summary>
	private static short trans_mode = 0;
	/// <summary>
	/// Set to 1 by fillRect when a white fill covers exactly SCREEN_WIDTH by SCREEN_HEIGHT; nothing
	/// here clears it.
	/// </summary>
	private static int flash_after_flg;
	/// <summary>
	/// fillRectHalf and fillRectHalfAng map 0 to 32, 1 to 64 and anything else to 128. drawTex_base
	/// and drawTex3D_old put it back to 0 after a half draw.
	/// </summary>
	private static byte alpha_mode;	/// バグ回避用に追加したグローバル変数 (ハーフ時のみ設定。ハーフ透過の減算値)
	/// <summary>
	/// Set to true by drawTex3D_old whenever it finds the texture and draws.
	/// </summary>
	private static bool draw_3d_flg;
	private short[] img_idx;

	/// <summary>
	/// Compared with the fill size in fillRect to recognise a full-screen fill.
	/// </summary>
	private static short SCREEN_WIDTH;
	private static short SCREEN_HEIGHT = 640;

	/// <summary>
	/// Added to every text y, so the y passed to drawString_sub is the top of the text rather than
	/// the value off.drawString receives.
	/// </summary>
	private static int fonty;
	private static Graphics off;
	/// <summary>
	/// Tile images drawn by drawImageNum and drawImageMag; any index of 256 or more is ignored by
	/// both.
	/// </summary>
	private static Image[] map_pat = new Image[256];
	/// <summary>
	/// Images for _drawImageNum; img_type_tbl decides whether an entry is drawn as an image (1) or
	/// as a texture (2).
	/// </summary>
	private static Image[] all_pat = new Image[38];
	/// <summary>
	/// Four shorts per pattern: x, y, width and height of the cut in its texture. Reads mask with
	/// 0xffff, so each value runs 0 to 65535.
	/// </summary>
	private static short[] all_ptn = new short[784 * 4];
	/// <summary>
	/// Maps a pattern number to its index in _tex_tbl; drawing checks for a negative index and for
	/// an empty slot before using it.
	/// </summary>
	private static short[] all_idx = new short[784];
	private static byte[] img_type_tbl = new byte[38];
	/// <summary>
	/// Read at [scr_hensu[260]][scr_hensu[261]] by drawImageNum, so those two slots must stay
	/// within 16 rows and 4 columns. An entry of 1 switches tiles 122, 147 and 148 to draws with
	/// extra float arguments.
	/// </summary>
	private static byte[][] map_png_tbl = {
		new byte[] { 0, 0, 0, 0 }, new byte[] { 0, 0, 0, 0 }, new byte[] { 1, 1, 1, 1 }, new byte[] { 0, 0, 0, 0 },
		new byte[] { 0, 0, 0, 0 }, new byte[] { 0, 0, 0, 0 }, new byte[] { 0, 0, 0, 0 }, new byte[] { 0, 0, 0, 0 },
		new byte[] { 0, 0, 0, 0 }, new byte[] { 0, 0, 0, 0 }, new byte[] { 0, 0, 0, 0 }, new byte[] { 0, 0, 0, 0 },
		new byte[] { 0, 0, 0, 0 }, new byte[] { 0, 0, 0, 0 }, new byte[] { 0, 0, 0, 0 }, new byte[] { 0, 0, 0, 0 }
	};
	/// <summary>
	/// Shared in/out pair for spr_rotate2: each corner is written in, rotated, and read back before
	/// the next corner reuses it.
	/// </summary>
	private static int[] e_pos = new int[2];
	private static Java.Texture[] _tex_tbl = new Java.Texture[38];	  /// テクスチャ管理用配列 (マルチBG用サブリソースとして定義)
	/// <summary>
	/// Slots 260 and 261 pick the map_png_tbl row and column.
	/// </summary>
	private static short[] scr_hensu = new short[1377];


    /// <summary>
    /// type is a bit set. Bit 1 centres the text on x and can combine with any style. Of bits 2, 4
    /// and 8 only the first one set, in that order, takes effect. Bit 2 draws the text twice one
    /// pixel apart for a bold look. Bit 4 draws four copies shifted one pixel left, up, right and
    /// down in huti_col, then the text in now_col. Bit 8 draws a black copy one pixel right and
    /// down, then the text. For example, type 5 gives centred, outlined text.
    /// </summary>
    private static void drawString_sub( string str , int x , int y , int type ) {
		if ((type & 1) != 0) {
			// Centring uses the width from font_now, so it must match the font set on off: a
			// 40-pixel string at x=100 starts at 80.
			x -= font_now.stringWidth( str ) / 2 ;
		}

		// 袖ケイ(huti)
		if ((type & 2) != 0 ){
			off.drawString( str , x + offWidth , y + fonty + offHeight + str_offHeight );
			off.drawString( str , x + 1 + offWidth , y + fonty + offHeight + str_offHeight );
		} else if ((type & 4) != 0) {	// プログラム的に合成して表現
			// huti_col is unpacked into red, green and blue bytes for Graphics.getColorOfRGB.
			off.setColor( Graphics.getColorOfRGB( ( huti_col >> 16 ) & 0xff , ( huti_col >> 8 ) & 0xff , ( huti_col ) & 0xff ) ) ;
			off.drawString( str , ( x - 1 ) + offWidth , y + fonty + offHeight + str_offHeight );
			off.drawString( str , x + offWidth , ( y - 1 ) + fonty + offHeight + str_offHeight );
			off.drawString( str , x + 1 + offWidth , y + fonty + offHeight + str_offHeight );
			off.drawString( str , x + offWidth , y + 1 + fonty + offHeight + str_offHeight );
			
			// The outline changed off's colour, so now_col is set back before the main text is
			// drawn on top; later drawing also depends on it.
			setColor( now_col );
			off.drawString( str , x + offWidth , y + fonty + offHeight + str_offHeight );
		} else if( ( type & 8 ) != 0 ) {
			// Shadow colour 0 is black; like the outline branch, this one restores now_col
			// afterwards.
			off.setColor(0) ;
			off.drawString( str , x + 1 +offWidth , y + 1 + fonty + offHeight + str_offHeight );

			setColor( now_col );
			off.drawString( str , x + offWidth , y + fonty + offHeight + str_offHeight );
		} else {
			off.drawString( str , x + offWidth , y + fonty + offHeight + str_offHeight );
		}
	}
    /// <summary>
    /// Width and height are raised to at least 1 and passed minus one, so wh=1 passes 0 and wh=10
    /// passes 9 to off.drawRect.
    /// </summary>
    private static void drawRect(int x, int y, int wh, int ht)
    {
        if (wh < 1) {
            wh = 1;
        }
        if (ht < 1) {
            ht = 1;
        }
        off.drawRect(x + offWidth, y + offHeight, wh - 1, ht - 1);
    }
    private static void drawLine(int x1, int y1, int x2, int y2)
    {
        off.drawLine(x1 + offWidth, y1 + offHeight, x2 + offWidth, y2 + offHeight);
    }

    /// <summary>
    /// Clipping defaults to on.
    /// </summary>
    private static void drawImageNum(int idx, int x, int y, float scale = 1f)
    {
        drawImageNum(idx, x, y, scale, true);
    }
    /// <summary>
    /// A negative index or an empty slot throws inside the try and is swallowed, so the call draws
    /// nothing. Only a scale above 1 uses the scaled draw and clip_sw. A scale of 1 or less draws
    /// at native size with false, ignoring both scale and clip_sw.
    /// </summary>
    private static void drawImageNum(int idx, int x, int y, float scale, bool clip_sw) { 
	    if( idx >= 256 ) {
			return;
		}
		try {
			if(scale > 1f)
			{
				// Tiles 122, 147 and 148 get four extra float arguments only when the map_png_tbl
				// entry chosen by scr_hensu[260] and [261] is 1; every other case takes the plain
				// scaled draw.
				if ((map_png_tbl[scr_hensu[260]][scr_hensu[261]] == 1) && (idx == 122))
				{
					off.drawImage(map_pat[idx], x + offWidth, y + offHeight, scale, scale, clip_sw, 0.5f, 0f, 0.5f, 0f);
				}
				else if ((map_png_tbl[scr_hensu[260]][scr_hensu[261]] == 1) && (idx == 122))
				{
					off.drawImage(map_pat[idx], x + offWidth, y + offHeight, scale, scale, clip_sw, 0f, 0.5f, 0.5f, 0f);
				}
				else if ((map_png_tbl[scr_hensu[260]][scr_hensu[261]] == 1) && (idx == 147))
				{
					off.drawImage(map_pat[idx], x + offWidth, y + offHeight, scale, scale, clip_sw, 0.5f, 0f, 0f, 0.5f);
				}
				else if ((map_png_tbl[scr_hensu[260]][scr_hensu[261]] == 1) && (idx == 148))
				{
					off.drawImage(map_pat[idx], x + offWidth, y + offHeight, scale, scale, clip_sw, 0f, 0.5f, 0f, 0.5f);
				}
				else
				{
					off.drawImage(map_pat[idx], x + offWidth, y + offHeight, scale, scale, clip_sw);
				}
			}
			else
			{
				off.drawImage(map_pat[idx], x + offWidth, y + offHeight, false);
			}
		} catch (System.Exception) {
		}
    }
    /// <summary>
    /// Uniform scale; flipX is forwarded as rev_sw.
    /// </summary>
    private static void _drawImageNum(int idx, int x, int y, float scale = 1f, bool flipX = false) { _drawImageNum(idx, x, y, scale, scale, flipX); }
    /// <summary>
    /// Indices of 38 or more are ignored, and types other than 1 and 2 draw nothing. Type 1 draws
    /// with scale_x and scale_y when either differs from 1, and then rev_sw is not passed on. At
    /// scale 1 it draws at native size with rev_sw. Type 2 uses idx as a texture index for drawTex,
    /// with no alpha, no centring and clip_flg taken from cut_cancel_flg. In that path x and y are
    /// passed without offWidth/offHeight.
    /// </summary>
    private static void _drawImageNum(int idx, int x, int y, float scale_x, float scale_y, bool rev_sw = false) { 
	    if( idx >= 38 ) {
			return;
		}

		try {
			if (img_type_tbl[idx] == 1) {
				if( scale_x != 1f || scale_y != 1f ) {
					off.drawImage( all_pat[ idx ] , x + offWidth,y + offHeight, scale_x, scale_y);
				} else {
					off.drawImage( all_pat[ idx ] , x + offWidth,y + offHeight, rev_sw);
				}
			} else if (img_type_tbl[idx] == 2) {
				drawTex(idx, x, y, 0, 0, cut_cancel_flg);
				// Clearing here makes cut_cancel_flg a one-shot setting.
				cut_cancel_flg = 0;
			}
		} catch (System.Exception) {
		}
    }
	/// <summary>
	/// Draws map_pat[idx] through the drawImage overload taking 0, 0, 20, 20 after the position;
	/// errors are swallowed.
	/// </summary>
	private static void drawImageMag(int idx, int x, int y) {
		if ( idx >= 256 ) {
			return;
		}
		try {
			off.drawImage( map_pat[ idx ] , x + offWidth , y + offHeight , 0, 0, 20, 20);
		} catch (System.Exception) {
		}
	}
    /// <summary>
    /// Defaults: same scale on both axes, white colour, clipping on.
    /// </summary>
    private static void _drawImageNum(int idx, int x, int y, int sx, int sy, int wh, int ht, float scale = 1f) { _drawImageNum(idx, x, y, sx, sy, wh, ht, scale, scale, Color.white); }
    private static void _drawImageNum(int idx , int x , int y , int sx , int sy , int wh , int ht, float scale_x, float scale_y) { _drawImageNum(idx, x, y, sx, sy, wh, ht, scale_x, scale_y, Color.white); }
    private static void _drawImageNum(int idx , int x , int y , int sx , int sy , int wh , int ht, float scale_x, float scale_y, UnityEngine.Color col) {
        _drawImageNum(idx, x, y, sx, sy, wh, ht, scale_x, scale_y, col, true);
    }
    /// <summary>
    /// Draws the sx, sy, wh, ht region of all_pat[idx]. Negative sizes become 0. cllip_sw only
    /// reaches the scaled path; the unscaled path draws the region with col alone.
    /// </summary>
    private static void _drawImageNum(int idx , int x , int y , int sx , int sy , int wh , int ht, float scale_x, float scale_y, UnityEngine.Color col , bool cllip_sw) {
		if ( idx >= 38 ) {
			return ;
		}
		if ( wh < 0 ) {
			      wh = 0 ;
		}
		if ( ht < 0 ) {
			      ht = 0 ;
		}
		try {
			if( scale_x != 1f || scale_y != 1f ) {
				off.drawImage( all_pat[ idx ] , x + offWidth , y + offHeight , sx , sy , wh , ht , scale_x , scale_y , col , 0 , cllip_sw );
			} else {
				off.drawImage( all_pat[ idx ] , x + offWidth , y + offHeight , sx , sy , wh , ht , col );
			}
		} catch (System.Exception) {
		}
	}
    /// <summary>
    /// sx and sy are the box size; ex and ey are the width and height of the corner arcs. Nothing
    /// is drawn if either size or either corner value is below 1. Four quarter arcs fill the
    /// corners, in Java's counter-clockwise-from-3-o'clock angles. Two overlapping rectangles then
    /// fill the cross between them. Example: sx=20, sy=10, ex=ey=4 gives rectangles (x+2, y, 16,
    /// 10) and (x, y+2, 20, 6).
    /// </summary>
    private static void fillRoundRect(int x, int y, int sx, int sy, int ex, int ey)
    {
        if( sx < 1 || sy < 1 ) {
            return;
        }
        if (ex < 1 || ey < 1) {
            return;
        }

        if (ex < 0) {
            ex = 0;
        }
        if (ey < 0) {
            ey = 0;
        }

        // Corner arcs larger than the box are cut down to it, so ex=30 with sx=20 becomes 20 and
        // the horizontal band has width 0.
        if (ex > sx) {
            ex = sx;
        }

        if (ey > sy) {
            ey = sy;
        }

        off.fillArc(x + offWidth, y + offHeight, ex, ey, 90, 90);
        off.fillArc(x + offWidth, (y + sy - ey) + offHeight, ex, ey, 180, 90);
        off.fillArc((x + sx - ex) + offWidth, y + offHeight, ex, ey, 0, 90);
        off.fillArc((x + sx - ex) + offWidth, ((y + sy) - ey) + offHeight, ex, ey, 270, 90);
        // Errors from the two fills are caught and ignored, so the arcs may be drawn without the
        // body.
        try {
            off.fillRect((x + ex / 2) + offWidth, y + offHeight, sx - ex, sy);
            off.fillRect(x + offWidth, (y + ey / 2) + offHeight, sx, sy - ey);
        } catch (System.Exception) {
        }
	}
    /// <summary>
    /// Outline version. Negative corner sizes become 0, and sizes are not checked. Right and bottom
    /// edges sit at x+sx-1 and y+sy-1. Each straight edge runs between the ends of the arcs: with
    /// sx=20 and ex=4, the top edge goes from x+2 to x+17.
    /// </summary>
    private static void drawRoundRect(int x, int y, int sx, int sy, int ex, int ey)
    {
        if (ex < 0) {
            ex = 0;
        }
        if (ey < 0) {
            ey = 0;
        }

        off.drawArc(x + offWidth, y + offHeight, ex, ey, 90, 90);
        off.drawArc(x + offWidth, ((y + sy) - 1 - ey) + offHeight, ex, ey, 180, 90);
        off.drawArc(((x + sx) - 1 - ex) + offWidth, y + offHeight, ex, ey, 0, 90);
        off.drawArc(((x + sx) - 1 - ex) + offWidth, ((y + sy) - 1 - ey) + offHeight, ex, ey, 270, 90);

        off.drawLine((x + ex / 2) + offWidth, y + offHeight, ((x + sx) - 1 - ex / 2) + offWidth, y + offHeight);
        off.drawLine(x + offWidth, (y + ey / 2) + offHeight, x + offWidth, ((y + sy) - 1 - ey / 2) + offHeight);
        off.drawLine((x + ex / 2) + offWidth, ((y + sy) - 1) + offHeight, ((x + sx) - 1 - ex / 2) + offWidth, ((y + sy) - 1) + offHeight);
	    off.drawLine(((x + sx) - 1) + offWidth, (y + ey / 2) + offHeight, ((x + sx) - 1) + offWidth, ((y + sy) - 1 - ey / 2) + offHeight);
    }

    /// <summary>
    /// Negative sizes are drawn as 0. A fill exactly SCREEN_WIDTH by SCREEN_HEIGHT while now_col is
    /// white also raises flash_after_flg.
    /// </summary>
    private static void fillRect(int x, int y, int sx, int sy)
    {
        if (sx < 0) {
            sx = 0;
        }
        if (sy < 0) {
            sy = 0;
        }
        off.fillRect(x + offWidth, y + offHeight, sx, sy);
        if (sx == SCREEN_WIDTH && sy == SCREEN_HEIGHT && now_col == 0xffffff) {
            flash_after_flg = 1;
        }
	}
    /// <summary>
    /// Fills the ellipse with centre (x, y) and radii rx, ry as a rounded rectangle whose corners
    /// span the whole box. The arcs alone form the ellipse and the filler rectangles have zero
    /// size. rx=5 and ry=3 fill the box (x-5, y-3, 10, 6); a radius of 0 draws nothing.
    /// </summary>
    private static void fillCircle(int x, int y, int rx, int ry)
    {
        fillRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
    }
    /// <summary>
    /// Outlines the same ellipse box through drawRoundRect.
    /// </summary>
    private static void drawCircle(int x, int y, int rx, int ry)
    {
        drawRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
    }


    /// <summary>
    /// Vertical three-colour gradient from y1 to y2. The first dankai bands fade col1 toward col2,
    /// the next dankai fade col2 toward col3, and any later bands stay at col3. Bands are queued
    /// with request_si_data and finished by request_end. dankai is a divisor and must not be 0.
    /// Example: y1=0, y2=99, dankai=5 gives band height 10 and ten bands, five per fade.
    /// </summary>
    private void fillRectGraY(int x1, int y1, int x2, int y2, int col1, int col2, int col3, int dankai) { //グラデの矩形を描画 
	    int i;
	    int j;
	    int v;
	    int[][] colors = new int[4][];
	    for (v = 0; v < colors.Length; v++) {
	        colors[v] = new int[3];
	    }
	    int curr_col;
	    int[] col_dt = new int[4];
	    // i is half the inclusive height, at least 1. The next step rounds i/dankai up to get the
	    // band height, so both fades together cover the rectangle.
	    i = ( y2 - y1 + 1 ) / 2;

	    if ( i < 1 ) {
		      i = 1 ;
	    }

	    j = ( i + ( dankai - 1 ) ) / dankai;
	    if ( j < 1 ) {
		      j = 1 ;
	    }
	    // Channels are split low byte first and rebuilt in the same order below, so the packed
	    // byte order of the inputs is kept in the bands.
	    colors[0][0] = col1 & 0xff ;
	    colors[0][1] = ( col1 >> 8 ) & 0xff ;
	    colors[0][2] = ( col1 >> 16 ) & 0xff ;

	    colors[1][0] = col2 & 0xff ;
	    colors[1][1] = ( col2 >> 8 ) & 0xff ;
	    colors[1][2] = ( col2 >> 16 ) & 0xff ;

	    // colors[3] repeats col3, so once curr_col stops at 2 the target equals the start and the
	    // colour holds steady.
	    colors[3][0] = colors[2][0] = col3 & 0xff ;
	    colors[3][1] = colors[2][1] = ( col3 >> 8 ) & 0xff ;
	    colors[3][2] = colors[2][2] = ( col3 >> 16 ) & 0xff ;

	    curr_col = 0 ;

	    // Per-band step per channel, truncated toward zero: 0 to 255 over 5 steps is 51 each.
	    col_dt[0] = (colors[curr_col + 1][0] - colors[curr_col][0]) / dankai;
	    col_dt[1] = (colors[curr_col + 1][1] - colors[curr_col][1]) / dankai;
	    col_dt[3] = col_dt[2] = (colors[curr_col + 1][2] - colors[curr_col][2]) / dankai;

	    int colorOfRGB;
	    int band_cnt = 0;

	    while (y1 < y2) {

		    colorOfRGB = colors[curr_col][0] | (colors[curr_col][1] << 8) | (colors[curr_col][2] << 16);

		    int next_y = y1 + j;
		    if (next_y > y2) {
			    next_y = y2;
		    }
		    // Queues one band of width x2-x1 and height next_y-y1 at (x1, y1); the last band is
		    // cut short at y2.
		    request_si_data(x2 - x1, next_y - y1, colorOfRGB, x1, y1, 1);


		    // Each channel steps, then is clamped to the segment target so rounding or a short
		    // fade can never overshoot it.
		    colors[curr_col][0] += col_dt[0];
		    if (col_dt[0] < 0) {
			    if (colors[curr_col][0] < colors[curr_col + 1][0]) {
				    colors[curr_col][0] = colors[curr_col + 1][0];
			    }
		    } else if (colors[curr_col][0] > colors[curr_col + 1][0]) {
			    colors[curr_col][0] = colors[curr_col + 1][0];
		    }

		    colors[curr_col][1] += col_dt[1];
		    if (col_dt[1] < 0) {
			    if (colors[curr_col][1] < colors[curr_col + 1][1]) {
				    colors[curr_col][1] = colors[curr_col + 1][1];
			    }
		    } else if (colors[curr_col][1] > colors[curr_col + 1][1]) {
			    colors[curr_col][1] = colors[curr_col + 1][1];
		    }

		    colors[curr_col][2] += col_dt[2];
		    if (col_dt[2] < 0) {
			    if (colors[curr_col][2] < colors[curr_col + 1][2]) {
				    colors[curr_col][2] = colors[curr_col + 1][2];
			    }
		    } else if (colors[curr_col][2] > colors[curr_col + 1][2]) {
			    colors[curr_col][2] = colors[curr_col + 1][2];
		    }

		    y1 += j;

		    // After dankai bands the next segment starts. Its start colour, colors[curr_col], was
		    // never stepped, so the second fade begins exactly at col2. The new steps are then
		    // computed from that point.
		    if (++band_cnt >= dankai) {
			    band_cnt = 0;
			    if (++curr_col > 2) {
				    curr_col = 2;
			    }
			    col_dt[0] = (colors[curr_col + 1][0] - colors[curr_col][0]) / dankai;
			    col_dt[1] = (colors[curr_col + 1][1] - colors[curr_col][1]) / dankai;
			    col_dt[2] = (colors[curr_col + 1][2] - colors[curr_col][2]) / dankai;
		    }
	    }

	    request_end();
    }

    /// <summary>
    /// Horizontal twin of fillRectGraY: the same colour stepping and clamping, but bands are
    /// columns of width j from x1 to x2, each spanning y2-y1 rows.
    /// </summary>
    private void fillRectGraX(int x1, int y1, int x2, int y2, int col1, int col2, int col3, int dankai/*グラデーションノ段階数*/) { //グラデの矩形を描画 
	    int i;
	    int j;
	    int v;

	    int[][] colors = new int[4][];

	    for (v = 0; v < colors.Length; v++) {
		    colors[v] = new int[3];
	    }
	    int curr_col;
	    int[] col_dt = new int[4];
	    // Half the inclusive width, so with dankai steps per fade the two fades span the
	    // rectangle.
	    i = ( x2 - x1 + 1 ) / 2;

	    if ( i < 1 ) {
		      i = 1 ;
	    }

	    j = ( i + ( dankai - 1 ) ) / dankai;
	    if ( j < 1 ) {
		      j = 1 ;
	    }
	    colors[0][0] = col1 & 0xff ;
	    colors[0][1] = ( col1 >> 8 ) & 0xff ;
	    colors[0][2] = ( col1 >> 16 ) & 0xff ;

	    colors[1][0] = col2 & 0xff ;
	    colors[1][1] = ( col2 >> 8 ) & 0xff ;
	    colors[1][2] = ( col2 >> 16 ) & 0xff ;

	    colors[3][0] = colors[2][0] = col3 & 0xff ;
	    colors[3][1] = colors[2][1] = ( col3 >> 8 ) & 0xff ;
	    colors[3][2] = colors[2][2] = ( col3 >> 16 ) & 0xff ;

	    curr_col = 0 ;

	    col_dt[0] = (colors[curr_col + 1][0] - colors[curr_col][0]) / dankai;
	    col_dt[1] = (colors[curr_col + 1][1] - colors[curr_col][1]) / dankai;
	    col_dt[3] = col_dt[2] = (colors[curr_col + 1][2] - colors[curr_col][2]) / dankai;

	    int colorOfRGB;
	    int band_cnt = 0;

	    while (x1 < x2) {
		    colorOfRGB = colors[curr_col][0] | (colors[curr_col][1] << 8) | (colors[curr_col][2] << 16);
		    int next_x = x1 + j;
		    if (next_x > x2) {
			    next_x = x2;
		    }
		    // Queues one column band; the last one is cut short at x2.
		    request_si_data(next_x - x1, y2 - y1, colorOfRGB, x1,y1, 1);

		    colors[curr_col][0] += col_dt[0];
		    if (col_dt[0] < 0) {
			    if (colors[curr_col][0] < colors[curr_col + 1][0]) {
				    colors[curr_col][0] = colors[curr_col + 1][0];
			    }
		    } else if (colors[curr_col][0] > colors[curr_col + 1][0]) {
			    colors[curr_col][0] = colors[curr_col + 1][0];
		    }

		    colors[curr_col][1] += col_dt[1];
		    if (col_dt[1] < 0) {
			    if (colors[curr_col][1] < colors[curr_col + 1][1]) {
				    colors[curr_col][1] = colors[curr_col + 1][1];
			    }
		    } else if (colors[curr_col][1] > colors[curr_col + 1][1]) {
			    colors[curr_col][1] = colors[curr_col + 1][1];
		    }

		    colors[curr_col][2] += col_dt[2];
		    if (col_dt[2] < 0) {
			    if (colors[curr_col][2] < colors[curr_col + 1][2]) {
				    colors[curr_col][2] = colors[curr_col + 1][2];
			    }
		    } else if (colors[curr_col][2] > colors[curr_col + 1][2]) {
			    colors[curr_col][2] = colors[curr_col + 1][2];
		    }

		    x1 += j;
		    if (++band_cnt >= dankai) {
			    band_cnt = 0;
			    if (++curr_col > 2) {
				    curr_col = 2;
			    }

			    col_dt[0] = (colors[curr_col + 1][0] - colors[curr_col][0]) / dankai;
			    col_dt[1] = (colors[curr_col + 1][1] - colors[curr_col][1]) / dankai;
			    col_dt[2] = (colors[curr_col + 1][2] - colors[curr_col][2]) / dankai;
		    }
	    }
		request_end();
    }

    /// <summary>
    /// Vertical two-colour gradient filled with dankai bands of sy/dankai rows (at least 1), drawn
    /// through fillRect. Here red is the high byte, unlike fillRectGraY. Only whole bands are
    /// drawn: sy=10 with dankai=3 fills rows 0 to 8. The colour of the last band stays set
    /// afterwards.
    /// </summary>
    private static void fillRectGradationY(int x1, int y1, int sx, int sy, int col, int col2, int dankai) {
	    int y_end;
	    int band_ht;

	    int start_r = col >> 16 & 0xff ;
	    int start_g = col >> 8 & 0xff ;
	    int start_b = col & 0xff ;

	    int end_r = col2 >> 16 & 0xff ;
	    int end_g = col2 >> 8 & 0xff ;
	    int end_b = col2 & 0xff ;


	    y_end = y1 + sy ;
	    band_ht = sy / dankai;
	    if ( band_ht < 1 ) {
		      band_ht = 1;
	    }
	    int red;
	    int green;
	    int blue;
	    int j = 0;

	    while (y1 <= y_end - band_ht) {
		      // Each band takes the colour at its row offset j over sy-1 rows. With sy=100 and
		      // dankai=4, j is 0, 25, 50 and 75, so red moves 0, 25/99, 50/99 and 75/99 of the
		      // way.
		      red		= start_r + ( ( ( end_r - start_r ) * j ) / ( sy - 1 ) ) ;
		      green	= start_g + ( ( ( end_g - start_g ) * j ) / ( sy - 1 ) ) ;
		      blue	= start_b + ( ( ( end_b - start_b ) * j ) / ( sy - 1 ) ) ;

			setColor(  ( red << 16 )  + ( green << 8 ) +  blue  ) ;

			fillRect( x1 , y1 , sx , band_ht );
		    y1 += band_ht;
		    j += band_ht;
	    }
    }

	/// 説明：ハーフトーン矩形メソッド
    private static void fillRectHalf( int x , int y , int z , int wh , int ht , int color ) {
		if ( alpha_mode == 0 ) { fillRectPoly( x , y , z , wh , ht , color , 32 ) ;}
		else if ( alpha_mode == 1 ) { fillRectPoly( x , y , z , wh , ht , color , 64 ) ;}
		else { fillRectPoly( x , y , z , wh , ht , color , 128	); }
	}

	/// 説明：ハーフトーン回転付き矩形メソッド
    private static void fillRectHalfAng( int x , int y , int z , int wh , int ht , int color , int ang ) {
		if ( alpha_mode == 0 ) { fillRectPolyAng( x , y , z , wh , ht , color , 32 , ang ) ;}
		else if ( alpha_mode == 1 ) { fillRectPolyAng( x , y , z , wh , ht , color , 64 , ang ) ;}
		else { fillRectPolyAng( x , y , z , wh , ht , color , 128 , ang ); }
	
	}

	/// 説明：FillRect代替メソッド（ハーフ用）
	private static void fillRectPoly( int x , int y , int z , int wh , int ht , int color , int flg ) {
		int[] vtx_tbl = new int[]{ x , y , -z , x+wh , y , -z , x+wh , y+ht , -z , x , y+ht , -z } ;
		int[] col_tbl = new int[]{ color } ;

		PrimitiveArray prim = new PrimitiveArray( Graphics3D.PRIMITIVE_QUADS , 1024 , 1 , false ) ;
		int[] array_buf ;
		array_buf = prim.getVertexArray() ;
		if ( array_buf != null ) {
			for ( int i = 0 ; i < vtx_tbl.Length ; i++ ) {
			      array_buf[i] = vtx_tbl[i];
			}
		}
		array_buf = prim.getColorArray() ;
		if (array_buf != null) {
		    for ( int i = 0 ; i < col_tbl.Length ; i++ ) {
			      array_buf[i] = col_tbl[i] ;
		    }
		}

		off3d.enableSemiTransparent( true ) ;
		off3d.renderPrimitives( prim , flg ) ;
	}

	/// 説明：FillRect回転付きメソッド（ハーフ用）
	private static void fillRectPolyAng( int x , int y , int z , int wh , int ht , int color , int flg , int ang ) {
		int[] vtx_tbl = new int[]{ x , y , -z , x+wh , y , -z , x+wh , y+ht , -z , x , y+ht , -z } ;
		int[] col_tbl = new int[]{ color } ;
		
		if ( ang != 0 ) {

			// Brings the angle into 0 to 359: -90 becomes 270 and 450 becomes 90.
			while ( ang  >= 360 ) { ang -= 360 ;}
			while ( ang  < 0 ) { ang += 360 ;}

			e_pos[0] = vtx_tbl[0] ;
			e_pos[1] = vtx_tbl[1] ;
			spr_rotate2( ang , x + ( wh >> 1 ) , y + ( ht >> 1 ) , e_pos ) ;
			vtx_tbl[0] = e_pos[0];
			vtx_tbl[1] = e_pos[1];

			e_pos[0] = vtx_tbl[3] ;
			e_pos[1] = vtx_tbl[4] ;
			spr_rotate2( ang , x + ( wh >> 1 ) , y + ( ht >> 1 ) , e_pos ) ;
			vtx_tbl[3] = e_pos[0];
			vtx_tbl[4] = e_pos[1];

			e_pos[0] = vtx_tbl[6] ;
			e_pos[1] = vtx_tbl[7] ;
			spr_rotate2( ang , x + ( wh >> 1 ) , y + ( ht >> 1 ) , e_pos ) ;
			vtx_tbl[6] = e_pos[0];
			vtx_tbl[7] = e_pos[1];

			e_pos[0] = vtx_tbl[9] ;
			e_pos[1] = vtx_tbl[10] ;
			spr_rotate2( ang , x + ( wh >> 1 ) , y + ( ht >> 1 ) , e_pos ) ;
			vtx_tbl[9] = e_pos[0];
			vtx_tbl[10] = e_pos[1];
		}

		PrimitiveArray prim = new PrimitiveArray( Graphics3D.PRIMITIVE_QUADS , 1024 , 1 , false ) ;
		int[] array_buf ;
		array_buf = prim.getVertexArray() ;
		if ( array_buf != null ) {
			for ( int i = 0 ; i < vtx_tbl.Length ; i++ ) {
			      array_buf[i] = vtx_tbl[i];
			}
		}
		array_buf = prim.getColorArray() ;
		if (array_buf != null) {
		    for ( int i = 0 ; i < col_tbl.Length ; i++ ) {
			      array_buf[i] = col_tbl[i] ;
		    }
		}

		off3d.enableSemiTransparent( true ) ;
		off3d.renderPrimitives( prim , flg ) ;
	}

     /// <summary>
     /// Renders one flat-coloured semi-transparent triangle at depth -z, blended with flg.
     /// </summary>
     private static void fillTrianglePoly( int x1 , int y1 , int x2 , int y2 , int x3 , int y3 , int z , int color , int flg ) {
		int[] vtx_tbl = new int[]{ x1 , y1 , -z , x2 , y2 , -z , x3 , y3 , -z} ;
		int[] col_tbl = new int[]{ color } ;

		PrimitiveArray prim = new PrimitiveArray( Graphics3D.PRIMITIVE_TRIANGLES , 1024 , 1 , false ) ;
		int[] array_buf ;
		array_buf = prim.getVertexArray() ;
		if ( array_buf != null ) {
			for ( int i = 0 ; i < vtx_tbl.Length ; i++ ) { array_buf[i] = vtx_tbl[i];}
		}
		array_buf = prim.getColorArray() ;
		if ( array_buf != null ) {
			for ( int i = 0 ; i < col_tbl.Length ; i++ ) { array_buf[i] = col_tbl[0] ;}
		}

		off3d.enableSemiTransparent( true ) ;
		off3d.renderPrimitives( prim , flg ) ;
	}

	/// 説明：旧式描画システム化テクスチャ表示メソッド
	private static void drawTex3D_old(int img_idx , int x , int y , int z , int alpha_flg , int size , int ang , int hanten ) {	//3Dのテクスチャを出す
        int num = img_idx * 4;
        int tex_idx = all_idx[img_idx];

        int wh = all_ptn[num + 2] & 0xffff;
        int ht = all_ptn[num + 3] & 0xffff;
        int w = (wh * size) / 100;
        int h = (ht * size) / 100;

		if (tex_idx >= 0 && _tex_tbl[tex_idx] != null) {
			if ( alpha_flg != 1 ) {
				int alpha_cod=0;
				if(alpha_flg == 2){
					alpha_cod=64;
				}else if(alpha_flg == 3){
					alpha_cod=128;
				}
				drawTexPolyAng( _tex_tbl[tex_idx] , x , y , z , w , h , all_ptn[num + 0] & 0xffff , all_ptn[num + 1] & 0xffff , all_ptn[num + 2] & 0xffff , all_ptn[num + 3] & 0xffff , alpha_cod , ang , hanten) ;
			} else {
				drawTexHalf( _tex_tbl[tex_idx] , x , y , z , w , h , all_ptn[num + 0] & 0xffff , all_ptn[num + 1] & 0xffff , all_ptn[num + 2] & 0xffff , all_ptn[num + 3] & 0xffff , ang , hanten) ;
				alpha_mode = 0 ;
			}
			draw_3d_flg = true ;
		} else if (IApplication.DebugMode()) {
			Log.debug("テクスチャが見つかりませんでした");
		}
    }

	/// <summary>
	/// The second half is drawn from the first half's end in both source and screen. Its size is
	/// the total minus the first half, so an odd height of 21 splits into 10 and 11. Each
	/// drawTex_cut call flushes and resets the clip.
	/// </summary>
	private static void drawTexCutHalf( int ptn , int x , int y , int mode ) { //半分切り取ったテクスチャを表示 0はyを基準に2等分 1はxを基準に2等分
	        int[] temp_buf = new int[4] ;


		int o = ptn * 4;

		temp_buf[0] = all_ptn[o] & 0xffff ;
		temp_buf[1] = all_ptn[o+1] & 0xffff ;
		temp_buf[2] = all_ptn[o+2] & 0xffff ;
		temp_buf[3] = all_ptn[o+3] & 0xffff ;

		if ( mode == 0 ) {
			  temp_buf[3] = ( temp_buf[3] >> 1 ) ;	//高さを2で割る
		      drawTex_cut( all_idx[ptn] , x , y , 0 , 0 , 0 , temp_buf ) ;

		      temp_buf[1] += temp_buf[3] ;			//yを加算する

			  y += temp_buf[3] ;					//yを加算する

			  temp_buf[3] = ( all_ptn[o + 3] & 0xffff )  - temp_buf[3] ;	//高さを足して偶数にならないことの軌道修正
			  drawTex_cut( all_idx[ptn] , x , y , 0 , 0 , 0 , temp_buf ) ;

		} else {
			 temp_buf[2] = ( temp_buf[2] >> 1 ) ;	//幅を2で割る
		     drawTex_cut( all_idx[ptn] , x , y , 0 , 0 , 0 , temp_buf ) ;

		     temp_buf[0] += temp_buf[2] ;			//xを加算する

			 x += temp_buf[2] ;						//xを加算する

			 temp_buf[2] = ( all_ptn[o + 2] & 0xffff ) - temp_buf[2] ;	//幅を足して偶数にならないことの軌道修正
			 drawTex_cut( all_idx[ptn] , x , y , 0 , 0 , 0 , temp_buf ) ;
		}
			
	}


	/// <summary>
	/// Looks up the pattern's texture through all_idx and draws at equal scale on both axes.
	/// </summary>
	private static void drawTex3D(int img_idx , int x , int y , int z , int alpha_flg , int size) {
		drawTex3D_img( all_idx[ img_idx ] , img_idx , x , y , z , alpha_flg , size );
	}

	private static void drawTex3D_img(int tex_idx , int img_idx , int x , int y , int z , int alpha_flg , int size) {
		drawTex3D_img_sub( tex_idx , img_idx , x , y , z , alpha_flg , size , size , 0 , 0 , 0 , 0 );
	}

	private static void drawTex3D_img(int tex_idx , int img_idx , int x , int y , int z , int alpha_flg , int size_x , int size_y) {
		drawTex3D_img_sub( tex_idx , img_idx , x , y , z , alpha_flg , size_x , size_y , 0 , 0 , 0 , 0 );
	}

	/// <summary>
	/// Uniform-scale overload that also takes a clip rectangle.
	/// </summary>
	private static void drawTex3D_img_sub(int tex_idx , int img_idx , int x , int y , int z , int alpha_flg , int size , int cx , int cy , int cw , int ch) {
		drawTex3D_img_sub( tex_idx , img_idx , x , y , z , alpha_flg , size , size , cx , cy , cw , ch) ;
	}

	/// <summary>
	/// Draws a pattern with separate x and y percent scales. cw and ch are scaled like the image,
	/// but cx and cy are not. If both scaled clip sizes are positive, that rectangle clips the
	/// draw. Otherwise the visible part of the image is used. Drawing always starts at the original
	/// x and y, so the clip alone hides anything left of or above 0. Example: x=-10 with width 40
	/// clips to (0, y, 30, h). Each branch flushes, and the clip is reset even when nothing is
	/// drawn.
	/// </summary>
	private static void drawTex3D_img_sub(int tex_idx , int img_idx , int x , int y , int z , int alpha_flg , int size_x , int size_y , int cx , int cy , int cw , int ch) {
		int p = (img_idx * 4);

		int cut_wh = all_ptn[p + 2] & 0xffff ;
		int cut_ht = all_ptn[p + 3] & 0xffff ;

		int w = ( cut_wh * size_x ) / 100 ;
		int h = ( cut_ht * size_y ) / 100 ;

		cw = ( cw * size_x ) / 100 ;
		ch = ( ch * size_y ) / 100 ;

		if (tex_idx >= 0 && _tex_tbl[tex_idx] != null) {
			int offsetx = x;
			int offsety = y;

			// Odd trans_mode values draw rotated by a quarter turn, so the clip size swaps to
			// match the swapped display size in drawTex_base.
			if ( trans_mode == 1 || trans_mode == 3 || trans_mode == 5 || trans_mode == 7 ) {
				cut_wh = w;
				w = h;
				h = cut_wh;
			}

			if( x < 0 ) {
				      w += x ;
				      x = 0 ;
			}
			if ( y < 0 ) {
				      h += y ;
				      y = 0 ;
			}

			if (cw > 0 && ch > 0) {
				set_setClipRect3D( cx , cy , cw , ch) ;

				drawTex_base( tex_idx , offsetx , offsety , z , alpha_flg , all_ptn[p + 0] & 0xffff , all_ptn[p + 1] & 0xffff , all_ptn[p + 2] & 0xffff , all_ptn[p + 3] & 0xffff , size_x , size_y , true );
				i3d_flush() ;

			} else if ( w > 0 && h > 0 ) {
				set_setClipRect3D(x , y , w , h) ;
				drawTex_base( tex_idx , offsetx , offsety , z , alpha_flg , all_ptn[p + 0] & 0xffff , all_ptn[p + 1] & 0xffff , all_ptn[p + 2] & 0xffff , all_ptn[p + 3] & 0xffff , size_x , size_y , true );
				i3d_flush() ;
			}
		    reset_clip() ;

		} else if (IApplication.DebugMode()) {
			Log.debug("テクスチャが見つかりませんでした");
		}
	}

	/// <summary>
	/// Draws the whole texture at the size in _tex_size, scaled by draw_tex_scale. A nonzero
	/// center_flg makes x and y the centre: 64x32 at (100, 100) starts at (68, 84). clip_flg 0
	/// clips to the texture, flushes and resets the clip. 1 flushes under the existing clip. 2
	/// neither flushes nor resets, leaving that to the caller.
	/// </summary>
	private static void drawTex( int tex_idx , int x , int y , int alpha_flg , int center_flg , int clip_flg ) {
	    int[] temp_buf = new int[4] ;

		if (tex_idx >= 0 && _tex_tbl[tex_idx] != null) {

			temp_buf[2] = _tex_size[tex_idx][0] ;
			temp_buf[3] = _tex_size[tex_idx][1] ;

			if ( center_flg != 0 ) {
				x -= temp_buf[2] / 2 ;
				y -= temp_buf[3] / 2 ;
			}

			if ( clip_flg == 0 ) {
				set_setClipRect3D( x , y , temp_buf[2] , temp_buf[3] ) ;
			}

		    drawTex_base( tex_idx , x , y , 0 , alpha_flg , 0 , 0 , temp_buf[2] , temp_buf[3] , draw_tex_scale ) ;

		    if( clip_flg != 2 ) {
				i3d_flush() ;
				if ( clip_flg == 0 ) {
				    reset_clip() ;
				}
			}
		} else if (IApplication.DebugMode()) {
			Log.debug("テクスチャが見つかりませんでした : drawTex tex=" + tex_idx);
		}
	}

	/// <summary>
	/// Draws a sub-rectangle of the texture without touching the clip and without flushing, so the
	/// caller must call i3d_flush.
	/// </summary>
	private static void drawTex2( int tex_idx , int x , int y , int cx , int cy , int sx , int sy , int alpha_flg) {
		if (tex_idx >= 0 && _tex_tbl[tex_idx] != null) {
		    drawTex_base( tex_idx , x , y , 0 , alpha_flg , cx , cy , sx , sy , draw_tex_scale ) ;
		} else if (IApplication.DebugMode()) {
			Log.debug("テクスチャが見つかりませんでした : drawTex tex=" + tex_idx);
		}
	}

	/// <summary>
	/// Always at 100 percent.
	/// </summary>
	private static void drawTex_cut(int tex_idx, int x, int y, int alpha_flg, int center_flg, int clip_flg, int[] cut_tbl) {
	    drawTex_cut_sub( tex_idx , x , y , alpha_flg , center_flg , clip_flg , cut_tbl , 100 ) ;
	}

	/// <summary>
	/// cut_tbl holds x, y, width and height in the texture. The draw is always flushed. When
	/// clip_flg is 0 the clip is reset afterwards, though this method never sets one, so that
	/// resets whatever clip the caller set.
	/// </summary>
	private static void drawTex_cut_sub(int tex_idx, int x, int y, int alpha_flg, int center_flg, int clip_flg, int[] cut_tbl , int scale ) {

		if (tex_idx >= 0 && _tex_tbl[tex_idx] != null) {

			//中央基準用に補正
			if ( center_flg != 0 ) {
				x -= cut_tbl[2] / 2 ;
				y -= cut_tbl[3] / 2 ;
			}

		    drawTex_base( tex_idx , x , y , 0 , alpha_flg , cut_tbl[0] , cut_tbl[1] , cut_tbl[2] , cut_tbl[3] , scale ) ;
		    i3d_flush() ;

			if ( clip_flg == 0 ) {
			    reset_clip() ;
			}
		} else if (IApplication.DebugMode()) {
			Log.debug("テクスチャが見つかりませんでした : drawTex tex=" + tex_idx);
		}
	}

    /// <summary>
    /// No forced clipping; same scale on both axes.
    /// </summary>
    private static void drawTex_base(int tex_idx, int x, int y, int z, int alpha_flg, int cut_x, int cut_y, int cut_wh, int cut_ht, int size) { drawTex_base(tex_idx, x, y, z, alpha_flg, cut_x, cut_y, cut_wh, cut_ht, size, size, false); }
    private static void drawTex_base(int tex_idx, int x, int y, int z, int alpha_flg, int cut_x, int cut_y, int cut_wh, int cut_ht, int size_x, int size_y) { drawTex_base(tex_idx, x, y, z, alpha_flg, cut_x, cut_y, cut_wh, cut_ht, size_x, size_y, false); }
    /// <summary>
    /// buf[0] holds the cut rectangle; slots 4 and 5 are the display width and height, which mode
    /// swap_wh_flg swaps. shift_x_flg and shift_y_flg mark modes that shift the draw point on x and on y. With piece_cnt = 1 the
    /// loop runs once.
    /// </summary>
    private static void drawTex_base(int tex_idx/*使用テクスチャ配列添え字*/, int x, int y, int z, int alpha_flg, int cut_x, int cut_y, int cut_wh/*幅*/, int cut_ht/*高さ*/, int size_x/*表示倍率*/, int size_y/*表示倍率*/, bool do_clip) {

        int i;
        int j;
        int size_wh;
        int size_ht;
        int[][] buf = new int[4][];
        for (int buf_idx = 0; buf_idx < 4; buf_idx++) {
            buf[buf_idx] = new int[6];
        }
        int[] temp_buf = new int[] { 0, 1, 2, 3 }; //6/29バグ修正 -101になっていたのを変更
        int piece_cnt = 1;
        int piece_step = 1;
        int shift_x = 0;
        int shift_y = 0;
        int shift_x_flg = 0;
        int shift_y_flg = 0;
        int swap_wh_flg = 0;
        buf[0][0] = cut_x;
        buf[0][1] = cut_y;
        buf[0][2] = cut_wh;
        buf[0][3] = cut_ht;
        buf[0][4] = cut_wh;
        buf[0][5] = cut_ht;
        if (trans_mode != 0) {

            switch (trans_mode) {
                case 1:
                    if (piece_cnt == 1) {
                        temp_buf[0] = 0;
                    }
                    shift_x_flg = 1;
                    swap_wh_flg = 1;
                    break;
                case 2:
                    if (piece_cnt == 1) {
                        temp_buf[0] = 0;
                    }
                    shift_x_flg = 1;
                    shift_y_flg = 1;
                    break;
                case 3:
                    if (piece_cnt == 1) {
                        temp_buf[0] = 0;
                    }
                    shift_y_flg = 1;
                    swap_wh_flg = 1;
                    break;
                case 4:
                    if (piece_cnt == 1) {
                        temp_buf[0] = 0;
                    }
                    shift_x_flg = 1;
                    break;
                case 5:
                    if (piece_cnt == 1) {
                        temp_buf[0] = 0;
                    }
                    shift_x_flg = 1;
                    shift_y_flg = 1;
                    swap_wh_flg = 1;
                    break;
                case 6:
                    if (piece_cnt == 1) {
                        temp_buf[0] = 0;
                    }
                    shift_y_flg = 1;
                    break;
                case 7:
                    if (piece_cnt == 1) {
                        temp_buf[0] = 0;
                    }
                    swap_wh_flg = 1;
                    break;
            }

            // Only the display size swaps; the texture cut stays as given, so a 30x20 cut is shown
            // as 20x30.
            if (swap_wh_flg != 0) {
                i = buf[0][2];
                buf[0][4] = buf[0][5];
                buf[0][5] = i;
            }
        }
        int draw_x = x;
        for (i = 0; i < piece_cnt; ) {
            j = temp_buf[i];
            int tex_x = buf[j][0];
            int tex_y = buf[j][1];
            int tex_wh = buf[j][2];
            int tex_ht = buf[j][3];
            int disp_wh = buf[j][4];
            int disp_ht = buf[j][5];
            // Display sizes are scaled by percent with integer truncation: 20 at 150 gives 30, and
            // 15 at 50 gives 7.
            if (size_x != 100) {
                size_wh = (disp_wh * size_x) / 100;
            } else {
                size_wh = disp_wh;
            }

            if (size_y != 100) {
                size_ht = (disp_ht * size_y) / 100;
            } else {
                size_ht = disp_ht;
            }

            shift_x = shift_y = 0;
            if (shift_x_flg != 0) {
                shift_x = size_wh - ((buf[j][4] * size_x) / 100);
            }

            if (shift_y_flg != 0) {
                shift_y = size_ht - ((buf[j][5] * size_y) / 100);
            }

            // alpha_flg 0 draws opaque and passes do_clip on. Any other value draws
            // semi-transparent and ignores do_clip. There 2 and 3 set alpha_mode to 1 and 2, while
            // other values keep the current alpha_mode.
            if (alpha_flg == 0) {
                // tex_draw_mode 0 uses drawTexPoly or drawTexHalf; any other value uses the Nor
                // variants.
                if (tex_draw_mode == 0) {
                    drawTexPoly(_tex_tbl[tex_idx], draw_x - shift_x, y - shift_y, z, size_wh, size_ht, tex_x, tex_y, tex_wh, tex_ht, 0, do_clip);
                } else {
                    drawTexNorPoly(_tex_tbl[tex_idx], draw_x - shift_x, y - shift_y, z, size_wh, size_ht, tex_x, tex_y, tex_wh, tex_ht, 0, do_clip);
                }
            } else {
                if (alpha_flg == 2) {
                    alpha_mode = 1;
                } else if (alpha_flg == 3) {
                    alpha_mode = 2;
                }
                if (tex_draw_mode == 0) {
                    drawTexHalf(_tex_tbl[tex_idx], draw_x - shift_x, y - shift_y, z, size_wh, size_ht, tex_x, tex_y, tex_wh, tex_ht, 0, 0);
                } else {
                    drawTexNorHalf(_tex_tbl[tex_idx], draw_x - shift_x, y - shift_y, z, size_wh, size_ht, tex_x, tex_y, tex_wh, tex_ht);
                }
                // Cleared so later half draws start from the 32 setting unless told otherwise.
                alpha_mode = 0;
            }
            // Pieces are laid out left to right by their scaled display width. After an odd piece
            // index, or with a step of 2, the position returns to x and moves down one scaled row.
            if (piece_step == 1) {
                if (size_x != 100) {
                    draw_x += (buf[j][4] * size_x) / 100;
                } else {
                    draw_x += buf[j][4];
                }
            }

            if (((i % 2) != 0 || piece_step == 2) ) {
                draw_x = x;
                if (size_y != 100) {
                    y += (buf[j][5] * size_y) / 100;
                } else {
                    y += buf[j][5];
                }
            }
            i += piece_step;
        }
    }

}

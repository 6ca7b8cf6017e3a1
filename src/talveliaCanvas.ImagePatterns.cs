/*
 * Loads encoded image bytes into one of 38 slots, either as a Java.Image in all_pat (slot type 1)
 * or as a texture built by i3d_makeTexture (slot type 2), and records the kind in img_type_tbl. A
 * pattern is four shorts in all_ptn (source x, y, width, height) plus the slot number in all_idx,
 * and every draw routine looks up the slot type to choose the image or the texture path.
 * image_ptn_setRGB_sub reads a resource into the shared any_buff, can tint its PNG palette and
 * rewrite the chunk CRC, loads it, then copies the caller's pattern table. The file also draws
 * numbers digit by digit, packs game time and counters from short and byte arrays, parses
 * Shift_JIS quest text and opens browser URLs; several of these routines overwrite any_buff in
 * turn.
 */
using System;
using System.Reflection;
using System.Text;
using System.Runtime.InteropServices;

using UnityEngine;
using UnityEngine.UI;

using SJIS2UTF;

using Java;

public partial class talveliaCanvas : MonoBehaviour
{
    /// <summary>
    /// Decodes buf into a Texture2D, wraps it in a Java.Image and stores it in all_pat[imgIdx] as
    /// slot type 1. It returns the caller's size on success, and -1 when imgIdx is 38 or more or
    /// when no attempt succeeds.
    /// </summary>
    public int image_set( ref byte[] buf, int imgIdx, int size )
    {
        int ret, cnt;
        int ret2;

        // LoadImage resizes the texture to the decoded picture, so the 64x64 given here only holds
        // until the bytes are loaded.
        Texture2D tex2d = new Texture2D( 64, 64, TextureFormat.RGBA32, false );
        tex2d.LoadImage( buf );
        tex2d.filterMode = FilterMode.Bilinear;

        Java.Image img = Java.Image.createImage( tex2d.width, tex2d.height );
        img.m_texture.mainTexture = tex2d;
        // The logical width and height come from textureInfo[textureInfoNum], not from the decoded
        // texture, so they can differ from the pixel size.
        img.m_width = textureInfo[textureInfoNum].getWidth();
        img.m_height = textureInfo[textureInfoNum].getHeight();


        ret2 = -1;
        if ( imgIdx >= 38 ) {
            return ret2;
        }

        if ( IApplication.DebugMode() && _tex_tbl[ imgIdx ] != null ) {
            Log.debug( "画像 " + imgIdx + "番目はTextureが使用しています" );
        }

        // A slot holding either kind is emptied first; image_delete picks the release path from
        // img_type_tbl.
        if ( all_pat[ imgIdx ] != null || _tex_tbl[ imgIdx ] != null ) {
            image_delete( imgIdx );
            GC.Collect();
        }

        ret = 1;
        cnt = 0;
        // Up to 60 attempts are made. ret is cleared at the top, so a pass without an exception
        // ends the loop, and each failed pass logs, collects garbage and pauses before the next
        // try.
        while ( ret != 0 && cnt < 60 ) {
            ret = 0;

            try {

                pat_clear( imgIdx );

                all_pat[ imgIdx ] = img;

                img_type_tbl[ imgIdx ] = 1;
                // The value handed back is the caller's size and is not measured from the data.
                ret2 = size;

            } catch ( Exception ex ) {

                Log.exception( ex );
                GC.Collect();
                sleep( -1 );

                cnt++;
                ret = 1;
                sleep( -1 );
            }
        }
        GC.Collect();


        return ret2;
    }

    /// <summary>
    /// Empties a slot by kind. Type 2 drops the texture reference and the _tex_tbl entry, while any
    /// other type goes through pat_clear. The slot is then marked 0, and Unity is asked to unload
    /// assets that are no longer referenced.
    /// </summary>
    public void image_delete( int imgIdx )
    {
        if ( img_type_tbl[ imgIdx ] != 2 ) {
            pat_clear( imgIdx );

        } else {
            if ( _tex_tbl[ imgIdx ] != null ) {
                _tex_tbl[ imgIdx ].m_texture = null;
            }

            _tex_tbl[ imgIdx ] = null;
        }

        img_type_tbl[ imgIdx ] = 0;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// get_size_flg 0 asks for the width and any other value for the height. Type 1 slots answer
    /// from the Java.Image, type 2 slots from _tex_size[imgIdx][0 or 1], and an empty slot gives 0.
    /// </summary>
    public int get_image_size( int imgIdx, int get_size_flg )
    {
        int size = 0;

        if ( imgIdx > 38 ) {
            return 0;
        }

        if ( get_size_flg == 0 ) {
            if ( img_type_tbl[ imgIdx ] == 1 ) {
                size = all_pat[ imgIdx ].getWidth();

            } else if ( img_type_tbl[ imgIdx ] == 2 ) {
                size = _tex_size[ imgIdx ][ 0 ];
            }

        } else {

            if ( img_type_tbl[ imgIdx ] == 1 ) {
                size = all_pat[ imgIdx ].getHeight();

            } else if ( img_type_tbl[ imgIdx ] == 2 ) {
                size = _tex_size[ imgIdx ][ 1 ];
            }
        }

        return size;
    }

    /// <summary>
    /// Mirrors image_set but builds the slot through i3d_makeTexture and marks it type 2. It
    /// returns size on success and -1 otherwise.
    /// </summary>
    public int tex_image_set( ref byte[] buff, int texIdx, int size )
    {
        int ret;
        int ret2;


        ret2 = -1;
        if ( texIdx >= 38 ) {
            return ret2;
        }

        if ( IApplication.DebugMode() && all_pat[ texIdx ] != null ) {
            Log.debug( "画像 " + texIdx + "番目はImageが使用しています" );
        }

        if ( _tex_tbl[ texIdx ] != null || all_pat[ texIdx ] != null ) {
            image_delete( texIdx );
            GC.Collect();
        }

        ret = 1;
        int cnt = 0;
        while ( ret != 0 && cnt < 60 ) {
            ret = 0;

            try {
                bool isOutPng = false;
                // A nonzero return from i3d_makeTexture repeats the loop just like an exception
                // does.
                ret = i3d_makeTexture( texIdx, buff, isOutPng );
                if ( ret == 0 ) {
                    img_type_tbl[ texIdx ] = 2;
                    ret2 = size;
                }
                // The returned value is added to the attempt count. If i3d_makeTexture returns 5
                // on each try, cnt reaches 60 after 12 tries and the loop stops.
                cnt += ret;

            } catch ( Exception ex ) {

                Log.exception( ex );
                GC.Collect();
                sleep( -1 );

                cnt++;
                ret = 1;
            }
        }

        GC.Collect();

        // In debug mode this counts the filled texture slots among all 38 and logs a banner when
        // more than 16 are in use.
        if ( IApplication.DebugMode() ) {
            int i;
            int count = 0;
            for ( i = 0; i < 38; i++ ) {
                if ( _tex_tbl[ i ] != null ) {
                    count++;
                }
            }

            if ( count > 16 ) {
                Log.debug( "-------------------------------------------------------------------------" );
                Log.debug( "テクスチャ枚数が16枚を超えました : idx=" + texIdx );
                Log.debug( "-------------------------------------------------------------------------" );
            }
        }

        return ret2;
    }
    /// <summary>
    /// Draws the pattern fully opaque at 100 percent scale.
    /// </summary>
    static void draw_ptn( int ptn, int x, int y )
    {
        draw_ptn_sub( ptn, x, y, 0, 100 );
    }
    static void draw_ptn_sub( int ptn, int x, int y, int alpha_flg, int scale )
    {
        draw_ptn_sub( ptn, x, y, alpha_flg, scale, scale );
    }

    /// <summary>
    /// alpha_flg 1 tints with alpha 0.7 and 2 with alpha 0.35. Any other value keeps opaque white.
    /// </summary>
    static void draw_ptn_sub( int ptn, int x, int y, int alpha_flg, int scale_x, int scale_y )
    {
        UnityEngine.Color col = UnityEngine.Color.white;

        if ( alpha_flg == 1 ) {
            col.a = 0.7f;
        }
        if ( alpha_flg == 2 ) {
            col.a = 0.35f;
        }

        draw_ptn_sub( ptn, x, y, alpha_flg, scale_x, scale_y, col );
    }

    /// <summary>
    /// Pattern ptn reads all_ptn[ptn*4 .. ptn*4+3] as source x, y, width and height, and
    /// all_idx[ptn] names its slot; for example, ptn 3 uses all_ptn[12..15]. Scales are
    /// percentages, so 150 becomes 1.5f on the image path, while the texture path receives the raw
    /// percentages. An empty slot draws nothing.
    /// </summary>
    static void draw_ptn_sub( int ptn, int x, int y, int alpha_flg, int scale_x, int scale_y, UnityEngine.Color col )
    {

        // The 784-pattern limit is checked only when debug mode is on.
        if ( IApplication.DebugMode() && ptn >= 784 ) {
            Log.debug( "draw_ptn(" + ptn + ")“パターンテーブルオーバー”" );
            return;
        }

        if ( img_type_tbl[ all_idx[ ptn ] ] == 1 ) {
            // The 0x0ffff mask reads each short as unsigned, so a stored -1 becomes 65535.
            int tmp = ptn * 4;
            _drawImageNum( all_idx[ ptn ],
                x,
                y,
                all_ptn[ tmp + 0 ] & 0x0ffff,
                all_ptn[ tmp + 1 ] & 0x0ffff,
                all_ptn[ tmp + 2 ] & 0x0ffff,
                all_ptn[ tmp + 3 ] & 0x0ffff, scale_x / 100.0f, scale_y / 100.0f, col );
        } else if ( img_type_tbl[ all_idx[ ptn ] ] == 2 ) {
            drawTex3D_img( all_idx[ ptn ], ptn, x, y, 0, alpha_flg, scale_x, scale_y );
        }
    }


    static void draw_ptn_clip( int ptn, int x, int y, int cx, int cy, int cwh, int cht )
    {
        draw_ptn_clip( ptn, x, y, cx, cy, cwh, cht, 0 );
    }

    static void draw_ptn_clip( int ptn, int x, int y, int cx, int cy, int cwh, int cht, int alpha_flg )
    {
        draw_ptn_clip( ptn, x, y, 100, 100, cx, cy, cwh, cht, alpha_flg );
    }

    static void draw_ptn_clip( int ptn, int x, int y, int size_x, int size_y, int cx, int cy, int cwh, int cht )
    {
        draw_ptn_clip( ptn, x, y, size_x, size_y, cx, cy, cwh, cht, 0 );
    }

    /// <summary>
    /// Trims the clip rectangle (cx, cy, cwh, cht) to the pattern's box at (x, y), whose size is
    /// scaled by size_x and size_y percent, and then draws only that part. For example, a 40-wide
    /// pattern at x 100 with cx 90 and cwh 30 gives cx 100 and cwh 20, and its right edge of 120
    /// stays inside 140.
    /// </summary>
    static void draw_ptn_clip( int ptn, int x, int y, int size_x, int size_y, int cx, int cy, int cwh, int cht, int alpha_flg )
    {
        if ( IApplication.DebugMode() && ptn >= 784 ) {
            Log.debug( "draw_ptn(" + ptn + ")“パターンテーブルオーバー”" );
            return;
        }

        int tmp = ptn * 4;

        // クリッピングの左座標がパターンの外にある場合
        if ( cx < x ) {
            cwh -= ( x - cx );
            cx   = x;
        }

        // クリッピングの上座標がパターンの外にある場合
        if ( cy < y ) {
            cht -= ( y - cy );
            cy   = y;
        }

        // クリッピングの幅がパターンの横幅を超えている場合
        int tmp_wid = ( all_ptn[ tmp + 2 ] & 0x0ffff ) * size_x / 100;
        int tmp_hgt = ( all_ptn[ tmp + 3 ] & 0x0ffff ) * size_y / 100;
        // Percent scaling uses integer math, so a width of 40 at size_x 50 gives 20.
        if ( cx + cwh > x + tmp_wid ) {
            cwh -= ( cx + cwh ) - ( x + tmp_wid );
        }

        // クリッピングの高さがパターンの高さを超えている場合
        if ( cy + cht > y + tmp_hgt ) {
            cht -= ( cy + cht ) - ( y + tmp_hgt );
        }

        // Texture slots get the original position, the scales and the trimmed clip. Every other
        // slot type takes the image path below.
        if ( img_type_tbl[ all_idx[ ptn ] ] == 2 ) {
            drawTex3D_img_sub( all_idx[ ptn ], ptn, x, y, 0, alpha_flg, size_x, size_y, cx, cy, cwh, cht );
        } else {
            Color col = Color.white;
            if ( alpha_flg == 1 ) {
                col.a = 0.7f;
            }
            if ( alpha_flg == 2 ) {
                col.a = 0.35f;
            }
            // The source origin moves by the same amount the clip was trimmed, so a cx of 100
            // against an x of 90 starts 10 pixels into the pattern. That path draws at scale 1.0.
            _drawImageNum( all_idx[ ptn ],
                cx,
                cy,
                ( all_ptn[ tmp + 0 ] & 0x0ffff ) + ( cx - x ),
                ( all_ptn[ tmp + 1 ] & 0x0ffff ) + ( cy - y ),
                cwh,
                cht, 1.0f, 1.0f, col );
        }
    }

    /// <summary>
    /// Centres only horizontally, by moving x left by half the pattern width. The halving is
    /// integer, so a width of 41 moves x by 20.
    /// </summary>
    static void draw_ptn_center( int ptn, int x, int y )
    {
        x -= ( all_ptn[ ptn * 4 + 2 ] & 0x0ffff ) >> 1;
        if ( img_type_tbl[ all_idx[ ptn ] ] == 1 ) {
            draw_ptn( ptn, x, y );
        } else if ( img_type_tbl[ all_idx[ ptn ] ] == 2 ) {
            drawTex3D_img( all_idx[ ptn ], ptn, x, y, 0, 0, 100 );
        }
    }

    /// <summary>
    /// Image slots draw plainly and ignore flg. Texture slots turn flg into trans_mode for the
    /// length of one drawTex3D_img call.
    /// </summary>
    static void draw_ptn_trans( int ptn, int x, int y, int flg, int alpha )
    {
        if ( IApplication.DebugMode() && ptn >= 784 ) {
            Log.debug( "draw_ptn(" + ptn + ")“パターンテーブルオーバー”" );
            return;
        }

        if ( img_type_tbl[ all_idx[ ptn ] ] == 1 ) {
            int tmp = ptn * 4;
            _drawImageNum( all_idx[ ptn ],
                x,
                y,
                all_ptn[ tmp + 0 ] & 0x0ffff,
                all_ptn[ tmp + 1 ] & 0x0ffff,
                all_ptn[ tmp + 2 ] & 0x0ffff,
                all_ptn[ tmp + 3 ] & 0x0ffff, 1.0f );
        } else if ( img_type_tbl[ all_idx[ ptn ] ] == 2 ) {

            // flg 5, 3, 4, 2, 6, 1 and 7 map to modes 1 to 7 in that order, and any other flg maps
            // to 0.
            switch ( flg ) {
                case 5:
                trans_mode = 1;
                break;
                case 3:
                trans_mode = 2;
                break;
                case 4:
                trans_mode = 3;
                break;
                case 2:
                trans_mode = 4;
                break;
                case 6:
                trans_mode = 5;
                break;
                case 1:
                trans_mode = 6;
                break;
                case 7:
                trans_mode = 7;
                break;
                default:
                trans_mode = 0;
                break;
            }
            drawTex3D_img( all_idx[ ptn ], ptn, x, y, 0, alpha, 100 );
            // trans_mode is shared state that later draws also read (draw_parts_delete tests it),
            // so it is cleared straight after use.
            trans_mode = 0;
        }
    }

    /// <summary>
    /// Draws a pattern that is cut off by a line that rises as btldeathTime counts down. The stroke
    /// is repeated to match the stage of the countdown.
    /// </summary>
    void draw_chr_delete( int ptn, int x, int y, int img, int scale, int y2, int c_sizY )
    {
        int tmp = ptn * 4;
        int height = all_ptn[ tmp + 3 ] & 0x0ffff;

        // The line is y2 + c_sizY - (c_sizY/5) * (5 - btldeathTime); for y2 100, c_sizY 50 and
        // btldeathTime 3 it is 150 - 10*2 = 130. When btldeathTime is 0 or less the line is 0.
        draw_chr_line = ( y2 + c_sizY );
        draw_chr_line -= ( c_sizY / 5 ) * ( 5 - btldeathTime );
        if ( btldeathTime <= 0 ) {
            draw_chr_line = 0;
        }

        // The trimmed height is used only to return early when nothing remains above the line. The
        // clip rectangle below still uses the full pattern size.
        if ( y + height > draw_chr_line ) {
            height -= ( y + height ) - draw_chr_line;
            if ( height <= 0 ) {
                return;
            }
        }

        if ( btldeathTime == 1 ) {
            return;
        }

        // A negative img falls back to the slot recorded for the pattern.
        if ( img < 0 ) {
            img = all_idx[ ptn ];
        }

        // draw_tex_scale and cut_cancel_flg are shared and are set back to 100 and 0 at the end.
        // cut_cancel_flg is 1 only while set_setClipRect3D runs.
        draw_tex_scale = scale;
        cut_cancel_flg = 1;

        // val is 1 from btldeathTime 4 down. With the extra calls below, stage 4 draws three
        // times, stage 3 twice and stage 2 once. At stage 5 or higher val stays 0 and only one
        // draw is made.
        int val = 0;
        if ( btldeathTime <= 4 ) {
            val = 1;
        }

        int x2;
        int y2_;
        int width;
        int height_;

        x2 = all_ptn[ tmp + 0 ] & 0x0ffff;
        y2_ = all_ptn[ tmp + 1 ] & 0x0ffff;
        width = all_ptn[ tmp + 2 ] & 0x0ffff;
        height_ = all_ptn[ tmp + 3 ] & 0x0ffff;

        set_setClipRect3D( x, y, ( width * draw_tex_scale ) / 100, ( height_ * draw_tex_scale ) / 100 );

        // Drawing errors are swallowed, so the restore lines after the block run even when a draw
        // throws.
        try {
            cut_cancel_flg = 0;
            drawTex2( img, x, y, x2, y2_, width, height_, val );
            if ( val > 0 ) {
                if ( btldeathTime >= 4 ) {
                    drawTex2( img, x, y, x2, y2_, width, height_, val );
                }
                if ( btldeathTime >= 3 ) {
                    drawTex2( img, x, y, x2, y2_, width, height_, val );
                }
            }
            i3d_flush();
        } catch ( Exception ) {
            ;
        }

        cut_cancel_flg = 0;
        draw_tex_scale = 100;
    }

    /// <summary>
    /// Fills a translucent ellipse as a shadow under a battle character or under pattern 419, sized
    /// by the character and trimmed by the same falling line as draw_chr_delete.
    /// </summary>
    void draw_kage_delete( int x, int y, int c_sizY, int idx )
    {
        int height;
        int kage_wid = 25;
        int kage_hei = 10;
        int ofs = 0;
        int setWid;
        int setHei;
        int setRate = 100;

        // A character shadow is as wide as btl_chr_width and a quarter as tall, with a floor of
        // 10. For example, 60 wide gives 15 and 30 wide gives 7, which is raised to 10. idx must
        // be at least btl_ply_max for the monster_dat_tbl lookup below.
        if ( idx >= 0 ) {
            setRate = emy_draw_rate_get( idx );
            kage_wid = btl_chr_width[ idx ];
            kage_hei = kage_wid >> 2;
            if ( kage_hei < 10 ) {
                kage_hei = 10;
            }

            // For these two monster kinds the shadow is 10 narrower and flatter: width 60 becomes
            // 50 with height 50/6 = 8.
            if ( monster_dat_tbl[ idx - btl_ply_max ][ 1 ] == 4 ||
                monster_dat_tbl[ idx - btl_ply_max ][ 1 ] == 6 ) {
                kage_wid -= 10;
                kage_hei = kage_wid / 6;
            }
        } else {
            // With no character, the shadow takes its width from pattern 419.
            kage_wid = all_ptn[ 419 * 4 + 2 ] & 0x0ffff;
            kage_hei = kage_wid >> 2;
            if ( kage_hei < 10 ) {
                kage_hei = 10;
            }
        }

        height = kage_hei;
        draw_chr_line = ( y + c_sizY );
        draw_chr_line -= ( c_sizY / 5 ) * ( 5 - btldeathTime );
        if ( btldeathTime <= 0 ) {
            draw_chr_line = 0;
        }

        // The shadow height shrinks by how far the line sits above y + c_sizY. With y 100, c_sizY
        // 50 and the line at 130, the height loses 50 - 30 = 20.
        if ( y + c_sizY > draw_chr_line ) {
            height -= ( c_sizY -  (draw_chr_line - y) );
            if ( height <= 0 ) {
                return;
            }
        }
        setWid = kage_wid;
        setHei = kage_hei;
        // Going off the left or top edge shrinks the clip size and pins the position to 0. The
        // centring offsets are added after this pinning.
        if ( x < 0 ) {
            setWid += x;
            x = 0;
        }
        if ( y < 0 ) {
            setHei += y;
            y = 0;
        }

        if ( idx >= 0 ) {
            // The shadow is centred horizontally under the body and placed at its scaled foot,
            // raised by half its own scaled height.
            x += ( btl_chr_width[ idx ] >> 1 ) - ( kage_wid >> 1 ) + ofs;
            y += btl_chr_height[ idx ] * setRate / 100 - ( kage_hei >> 1 ) * setRate / 100;
        } else {
            x += ( ( all_ptn[ 419 * 4 + 2 ] & 0x0ffff ) >> 1 ) - ( kage_wid >> 1 ) + ofs;
            y += ( all_ptn[ 419 * 4 + 3 ] & 0x0ffff ) * setRate / 100 - ( kage_hei >> 1 ) * setRate / 100;
        }
        // setRate is a percentage, so 50 halves both the clip and the ellipse. Equal corner arcs
        // and sizes make the rounded rectangle a full ellipse.
        setClip( x, y, setWid * setRate / 100, height * setRate / 100 );
        // Sets the fill colour only for this shape, then restores 0x00, and reset_clip brings back
        // the wide default clip.
        setColor( 0x60u );
        fillRoundRect( x, y, kage_wid * setRate / 100, kage_hei * setRate / 100, kage_wid * setRate / 100, kage_hei * setRate / 100 );
        setColor( 0x00 );
        reset_clip();
    }

    /// <summary>
    /// A static version of draw_chr_delete for a single part. It uses the same death line, repeat
    /// count and flag handling, and the clip takes the current draw_tex_scale without setting it.
    /// </summary>
    static void draw_parts_delete( int ptn, int x, int y, int y2, int c_sizY )
    {
        int tmp = ptn * 4;

        int height = all_ptn[ tmp + 3 ] & 0x0ffff;
        draw_chr_line = ( y2 + c_sizY );
        draw_chr_line -= ( c_sizY / 5 ) * ( 5 - btldeathTime );
        if ( btldeathTime <= 0 ) {
            draw_chr_line = 0;
        }

        if ( y + height > draw_chr_line ) {
            height -= ( y + height ) - draw_chr_line;
            if ( height <= 0 ) {
                return;
            }
        }

        int width;
        int height_;
        int wk;
        int cx1;
        int cy1;
        int cx2;

        width = all_ptn[ tmp + 2 ] & 0x0ffff;
        height_ = all_ptn[ tmp + 3 ] & 0x0ffff;
        wk = width;
        // wk carries the clip width and cx2 the clip height.
        cx2 = height_;
        cx1 = x;
        cy1 = y;

        // 画面外にはみ出さないようにクリッピングする
        if ( trans_mode == 1 ||
            trans_mode == 3 ||
            trans_mode == 5 ||
            trans_mode == 7 ) {
            // For odd trans_mode values the clip box trades width and height, so a 40x20 part
            // clips as 20x40. width is reused as the swap temporary and ends at its original
            // value.
            width = wk;
            wk = cx2;
            cx2 = width;
        }

        // A negative position shrinks the clip and pins the clip origin to 0. dstx and dsty below
        // keep the unpinned position, so the part still draws where it was asked.
        if ( x < 0 ) {
            wk += x;
            x = 0;
        }
        if ( y < 0 ) {
            cx2 += y;
            y = 0;
        }

        cut_cancel_flg = 1;
        int val = 0;
        if ( btldeathTime <= 4 ) {
            val = 1;
        }

        int srcx, srcy, dstx, dsty;

        srcx = ( all_ptn[ tmp + 0 ] & 0x0ffff );
        srcy = ( all_ptn[ tmp + 1 ] & 0x0ffff );
        dstx = cx1;
        dsty = cy1;

        set_setClipRect3D( x, y, (wk * draw_tex_scale) / 100, (cx2 * draw_tex_scale) / 100 );

        try {
            cut_cancel_flg = 0;
            drawTex2( all_idx[ ptn ], dstx, dsty, srcx, srcy, width, height_, val );
            if ( val > 0 ) {
                if ( btldeathTime >= 4 ) {
                    drawTex2( all_idx[ ptn ], dstx, dsty, srcx, srcy, width, height_, val );
                }
                if ( btldeathTime >= 3 ) {
                    drawTex2( all_idx[ ptn ], dstx, dsty, srcx, srcy, width, height_, val );
                }
            }
        } catch ( Exception ) {
            ;
        }

        cut_cancel_flg = 0;
        // The flush and the clip reset come after the try block, so they also run when a draw
        // throws.
        i3d_flush();
        reset_clip();
    }

    /// <summary>
    /// Draws a pattern's rectangle from a slot the caller chooses, instead of the one in all_idx.
    /// </summary>
    static void draw_ptn_img( int ptn, int x, int y, int img )
    {


        if ( IApplication.DebugMode() && ptn >= 784 && img >= 38 ) {
            if ( ptn < 784 ) {
                Log.debug( "draw_ptn_img(" + ptn + ")“パターンテーブルオーバー”" );
            }
            if ( img < 38 ) {
                Log.debug( "draw_ptn_img(" + img + ")“イメージテーブルオーバー”" );
            }
            return;
        }
        if ( img_type_tbl[ img ] == 1 ) {
            int tmp = ptn * 4;
            _drawImageNum( img,
                x,
                y,
                all_ptn[ tmp + 0 ] & 0x0ffff,
                all_ptn[ tmp + 1 ] & 0x0ffff,
                all_ptn[ tmp + 2 ] & 0x0ffff,
                all_ptn[ tmp + 3 ] & 0x0ffff, 1.0f );
        } else if ( img_type_tbl[ img ] == 2 ) {
            drawTex3D_img( img, ptn, x, y, 0, 0, 100 );
        }
    }

    /// <summary>
    /// Checks the type of slot img, but the image path draws from all_idx[ptn]. scale and flg only
    /// reach the texture path, where flg is passed in the alpha position.
    /// </summary>
    static void draw_ptn_img_scale( int ptn, int x, int y, int img, int scale, int flg )
    {
        if ( IApplication.DebugMode() && ptn >= 784 && img >= 38 ) {
            if ( ptn < 784 ) {
                Log.debug( "draw_ptn_img(" + ptn + ")“パターンテーブルオーバー”" );
            }
            if ( img < 38 ) {
                Log.debug( "draw_ptn_img(" + img + ")“イメージテーブルオーバー”" );
            }
            return;
        }
        if ( img_type_tbl[ img ] == 1 ) {
            int tmp = ptn * 4;
            _drawImageNum( all_idx[ ptn ],
                x,
                y,
                all_ptn[ tmp + 0 ] & 0x0ffff,
                all_ptn[ tmp + 1 ] & 0x0ffff,
                all_ptn[ tmp + 2 ] & 0x0ffff,
                all_ptn[ tmp + 3 ] & 0x0ffff, 1.0f );
        } else if ( img_type_tbl[ img ] == 2 ) {
            drawTex3D_img( img, ptn, x, y, 0, flg, scale );
        }
    }

    static void reset_clip()
    {
        // Both the 2D clip and the 3D clip become the screen grown by 40 on every side.
        off.setClip( -40f, -40f, SCREEN_WIDTH + 80, SCREEN_HEIGHT + 80 );

        set_setClipRect3D( -40, -40, SCREEN_WIDTH + 80, SCREEN_HEIGHT + 80 );
    }

    void draw_kazu( int data, int zketa, int psX, int psY )
    {
        draw_kazu_img( data, zketa, psX, psY, 0, 1 );
    }

    /// <summary>
    /// Writes an integer from right to left starting at psX, one pattern per digit taken from
    /// nbase[col] + digit. Digits are 13 pixels apart, or 19 when col is 4 or more, so col must be
    /// 0 to 7.
    /// </summary>
    void draw_kazu_img( int data, int zketa, int psX, int psY, int col, int img_no )
    {
        int tmp;
        int img = 9;
        int valid = 0;
        int[] nbase = { 0, 15, 30, 45, 60, 70, 80, 90 };
        int knum = 14 + col * 15;

        if ( data < 0 ) {
            valid = 1;
            data = data * -1;
        }

        // The do-while draws at least one digit and pads with zeros until zketa runs out. For data
        // 5 and zketa 3 it draws 5, 0, 0, which reads as 005.
        do {
            tmp = data % 10;
            data = data / 10;
            draw_ptn( nbase[ col ] + tmp, psX, psY );
            if ( col >= 4 ) {
                psX = psX - 19;
            } else {
                psX = psX - 13;
            }

            if ( zketa != 0 ) {
                zketa--;
            }

        } while ( data != 0 || zketa != 0 );

        // For a negative value, pattern 14 + col*15 is drawn from slot 9 one step left of the last
        // digit.
        if ( valid != 0 && knum >= 0 ) {
            draw_ptn_img( knum, psX, psY, img );
        }
    }

    /// <summary>
    /// Draws a battle number with 19-pixel digits and col from 0 to 3 choosing the base pattern.
    /// </summary>
    void draw_btl_kazu_img( int data, int zketa, int psX, int psY, int col, int img_no )
    {
        int tmp;
        int valid = 0;
        int[] nbase = { 70, 60, 80, 90 };

        if ( data < 0 ) {
            valid = 1;
            data = ( data * -1 );
        }

        // Moves psX right by half of 19 times one less than kazu_keta_get(data); a result of 3
        // gives +19. The rightmost digit is then held so its right edge does not pass 952.
        psX += ( 19 * ( kazu_keta_get( data ) - 1 ) ) >> 1;
        if ( psX + 19 > 952 ) {
            psX = 933;
        }

        do {
            tmp = data % 10;
            data = data / 10;
            draw_ptn( nbase[ col ] + tmp, psX, psY );
            psX -= 19;

            if ( zketa != 0 ) {
                zketa--;
            }

        } while ( data != 0 || zketa != 0 );

        if ( valid > 0 ) {
            // The minus pattern alone adds SCREEN_OFS_X and sits one pixel lower.
            draw_ptn( 44, SCREEN_OFS_X + psX, psY + 1 );

        }
    }

    /// <summary>
    /// Same digit loop as draw_kazu_img but drawn as text characters 6 pixels apart, with "-" to
    /// the left for negative values.
    /// </summary>
    public void draw_kazu_str( int data, int zketa, int psX, int psY )
    {
        int tmp;
        int valid = 0;
        if ( data < 0 ) {
            valid = 1;
            data = data * -1;
        }

        do {
            tmp = data % 10;
            data = data / 10;
            drawString( string.Empty + tmp, psX, psY );
            psX -= 6;

            if ( zketa != 0 ) {
                zketa--;
            }

        } while ( data != 0 || zketa != 0 );

        if ( valid > 0 ) {
            drawString( "-", psX, psY );
        }
    }

    /// <summary>
    /// Same as draw_kazu_str with type passed to each drawString_sub call.
    /// </summary>
    public void draw_kazu_str_sub( int data, int zketa, int psX, int psY, int type )
    {
        int tmp;
        int valid = 0;
        if ( data < 0 ) {
            valid = 1;
            data = data * -1;
        }

        do {
            tmp = data % 10;
            data = data / 10;
            drawString_sub( string.Empty + tmp, psX, psY, type );
            psX -= 6;

            if ( zketa != 0 ) {
                zketa--;
            }

        } while ( data != 0 || zketa != 0 );

        if ( valid > 0 ) {
            drawString_sub( "-", psX, psY, type );
        }
    }

    /// <summary>
    /// Builds a 64-bit value from the four shorts at index 250 to 253, taken from scr_hensu when
    /// clr_save_flg is 0 and from mem_hensu otherwise. Element 0 is the lowest 16 bits.
    /// </summary>
    long get_game_time()
    {
        int cnt;
        short[] dat = new short[ 4 ];
        if ( clr_save_flg == 0 ) {
            for ( cnt = 0; cnt < 4; cnt++ ) {
                dat[ cnt ] = scr_hensu[ 250 + cnt ];
            }
        } else {
            for ( cnt = 0; cnt < 4; cnt++ ) {
                dat[ cnt ] = mem_hensu[ 250 + cnt ];
            }
        }

        long ret;
        long temp;

        // The masks keep a negative short from sign-extending, so -1 contributes 0xFFFF. For
        // example, {0x0010, 0x0002, 0, 0} gives 0x20010, which is 131088.
        temp = dat[ 0 ] & 0x0ffff;
        ret = temp & 0x0ffff;
        temp = dat[ 1 ];
        ret |= ( temp & (long)0x0ffff ) << 16;
        temp = dat[ 2 ];
        ret |= ( temp & (long)0x0ffff ) << 32;
        temp = dat[ 3 ];
        ret |= ( temp & (long)0x0ffff ) << 48;

        return ret;
    }

    long now_get_game_time()
    {
        long ret;

        ret = get_game_time();
        // Adds the Environment.TickCount milliseconds counted since startGameTime to the stored
        // total, and caps the sum at 3599999000.
        ret += ( Environment.TickCount - startGameTime );

        if ( ret >= 3599999000L ) {
            ret = 3599999000L;
        }

        return ret;
    }

    /// <summary>
    /// Bit numbers start at 1 and run from the least significant bit of sdat[idx] upward; len is
    /// the field size in bytes. bit 10 gives byte offset 1 and mask 0x02. A bit past len bytes
    /// leaves the array unchanged.
    /// </summary>
    static void byte_bit_set( ref byte[] sdat, int idx, int len, int bit, int set )
    {
        int ofs = 0;

        bit--;
        len--;
        ofs = bit / 8;
        bit %= 8;

        if ( len < ofs ) {
            return;
        }

        if ( set == 0 ) {
            sdat[ idx + ofs ] &= (byte)~( 1 << bit );
        } else {
            sdat[ idx + ofs ] |= (byte)( 1 << bit );
        }
    }

    /// <summary>
    /// Uses the same 1-based mapping as byte_bit_set and reads 0 for a bit past len bytes.
    /// </summary>
    static int byte_bit_get( byte[] sdat, int idx, int len, int bit )
    {
        int ofs = 0;
        bit--;
        len--;
        ofs = bit / 8;
        bit %= 8;

        if ( len < ofs ) {
            return 0;
        }

        if ( ( sdat[ idx + ofs ] & ( 1 << bit ) ) != 0 ) {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Works like byte_bit_set with 16 bits per element, so bit 17 is bit 0 of sdat[idx+1] and len
    /// counts shorts.
    /// </summary>
    static void sint_bit_set( ref short[] sdat, int idx, int len, int bit, int set )
    {
        int ofs = 0;

        bit--;
        len--;
        ofs = bit / 16;
        bit %= 16;

        if ( len < ofs ) {
            return;
        }

        if ( set == 0 ) {
            sdat[ idx + ofs ] &= (short)~( 1 << bit );
        } else {
            sdat[ idx + ofs ] |= (short)( 1 << bit );
        }
    }

    /// <summary>
    /// Uses the same 16-bit mapping as sint_bit_set and reads 0 for a bit past len shorts.
    /// </summary>
    static int sint_bit_get( short[] sdat, int idx, int len, int bit )
    {
        int ofs = 0;

        bit--;
        len--;
        ofs = bit / 16;
        bit %= 16;

        if ( len < ofs ) {
            return 0;
        }

        if ( ( sdat[ idx + ofs ] & ( 1 << bit ) ) != 0 ) {
            return 1;
        }

        return 0;
    }

    static int sint_get( short[] sdat, int idx )
    {
        int ret;
        // Two shorts form one int, low half first and unsigned, high half signed. {-1, 1} gives
        // 65535 + 65536 = 131071.
        ret = ( sdat[ idx + 0 ] & 0x0ffff ) + ( sdat[ idx + 1 ] * 65536 );
        return ret;
    }

    /// <summary>
    /// Stores the low 16 bits at idx and the high 16 bits at idx+1, so sint_get returns dat.
    /// </summary>
    static void sint_set( ref short[] sdat, int idx, int dat )
    {
        sdat[ idx + 0 ] = (short)( dat & 0x0ffff );
        sdat[ idx + 1 ] = (short)( ( dat >> 16 ) & 0x0ffff );
    }

    static void sint_add( ref short[] sdat, int idx, int add )
    {
        int ret;
        // Reads, adds and writes back in the same two-short layout as sint_get and sint_set.
        ret = ( sdat[ idx + 0 ] & 0x0ffff ) + ( sdat[ idx + 1 ] * 65536 );
        ret += add;
        sdat[ idx + 0 ] = (short)( ret & 0x0ffff );
        sdat[ idx + 1 ] = (short)( ( ret >> 16 ) & 0x0ffff );
    }

    /// <summary>
    /// Returns the stored value minus chk, so the sign gives the order. A stored 100 against chk 30
    /// returns 70.
    /// </summary>
    static int sint_cmp( short[] sdat, int idx, int chk )
    {
        int ret;
        ret = ( sdat[ idx + 0 ] & 0x0ffff ) + ( sdat[ idx + 1 ] * 65536 );
        ret -= chk;
        return ret;
    }
    static int bdat_get( byte[] bdat, int idx, int siz )
    {
        int cnt;
        int ret = 0;

        // Reads siz bytes little-endian, starting with the highest index. {0x34, 0x12} with siz 2
        // gives 0x1234, and with siz 4 a top byte of 0x80 or more gives a negative int.
        for ( cnt = siz - 1; cnt >= 0; cnt-- ) {
            ret = ret << 8;
            ret |= ( bdat[ idx + cnt ] & 0x00ff );
        }

        return ret;
    }

    static void bdat_set( ref byte[] bdat, int idx, int dat, int siz )
    {
        // Writes the low siz bytes of dat little-endian. The arithmetic shift fills the upper
        // bytes of a negative value with 0xFF.
        for ( int cnt = 0; cnt < siz; cnt++ ) {
            bdat[ idx ] = (byte)( dat & 0x00ff );
            idx++;
            dat = dat >> 8;
        }
    }

    static void bflg_set( int idx, int num, int bit )
    {
        // Flag numbers start at 0, unlike byte_bit_set, so num 9 is bit 1 of scr_flg[idx+1].
        int tmp = num / 8;
        num = num % 8;

        if ( bit != 0 ) {
            scr_flg[ idx + tmp ] |= (sbyte)( 1 << num );
        } else {
            scr_flg[ idx + tmp ] &= (sbyte)~( 1 << num );
        }
    }

    /// <summary>
    /// Uses the same 0-based mapping as bflg_set over scr_flg.
    /// </summary>
    static int bflg_chk( int idx, int num )
    {

        int tmp = num / 8;
        num = num % 8;

        if ( ( scr_flg[ idx + tmp ] & ( 1 << num ) ) != 0 ) {
            return 1;
        }

        return 0;
    }

    void vib_time_set( int time )
    {
        // Any time other than STATUS_KCHECK_NOCHECK stores the count and vibrates once, but only
        // when sys_save[4] is nonzero; otherwise the counter is left as it was.
        // STATUS_KCHECK_NOCHECK clears the counter.
        if ( time != STATUS_KCHECK_NOCHECK ) {
            if ( sys_save[ 4 ] != 0 ) {
                vib_time_cnt = time;
                Handheld.Vibrate();
            }
        } else {
            vib_time_cnt = 0;
        }
    }

    void web_jump( int mode )
    {

        string url = string.Empty;

        // Mode 0 appends Y for iAppli_Type 0 or 1 and N otherwise, then appends strAppcode. Mode 1
        // adds the app code and a dc parameter, and mode 2 uses _itm_kakin_url. Any other mode
        // passes an empty string on.
        switch ( mode ) {
            case 0:            // httpサイトのURL
            url = SITE_JUMP_URL;
            if ( iAppli_Type == 1 || iAppli_Type == 0 ) {
                url += "Y";
            } else {
                url += "N";
            }
            url += strAppcode;
            break;
            case 1:            // 決済用サイトのURL

            url = SALES_JUMP_URL + strAppcode + "&dc=" + iAppli_Type;
            break;
            case 2:           // アイテム強化課金
            url = _itm_kakin_url;
            break;
            default:
            break;
        }

        jump_browser( url );
    }
    /// <summary>
    /// Opens the URL and returns -1 when Time.timeSinceLevelLoad has moved by 1 second or less
    /// across the call, and 0 otherwise. web_jump discards this result.
    /// </summary>
    private int jump_browser( string str )
    {
        float time = Time.timeSinceLevelLoad;

        UnityEngine.Application.OpenURL( str );
        if ( Time.timeSinceLevelLoad - time <= 1.0f ) {
            return -1;
        }

        return 0;
    }

    /// <summary>
    /// Forwards with mono_flg set to false.
    /// </summary>
    public int image_ptn_setRGB( String name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int plR, int plG, int plB )
    {
        return image_ptn_setRGB_sub( name, imgIdx, ptnTbl, ptnIdx, num, plR, plG, plB, false );
    }


    /// <summary>
    /// Reads resource name/num into any_buff and can add a colour offset to its palette before
    /// loading it. It loads the data as a texture when the name is in bmpFileList and as an image
    /// otherwise, then copies the pattern table.
    /// </summary>
    public int image_ptn_setRGB_sub( String name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int plR, int plG, int plB, bool mono_flg )
    {

        int size, ret;
        int cnt, cnt2, len, flg;

        ret = -1;

        int[] colbuf = new int[ 3 ];
        int isBMP = 0;
        size = res_data_read2( name, ref any_buff, 0, num, 0, 0 );
        if ( size > 0 ) {
            bool isthere = false;
            // The number is written as three digits, so num 7 looks up name + "_007" and num 182
            // looks up name + "_182".
            String _name = name + "_" + ( num / 100 ) + ( num % 100 / 10 ) + ( num % 10 ) ;
            for ( int i = 0; i < bmpFileList.Length; i++ ) {
                if ( _name == bmpFileList[ i ] ) {
                    isthere = true;
                    break;
                }
            }
            if ( isthere ) {
                isBMP = 1;
            }
        }


        if ( plR != 0 || plG != 0 || plB != 0 ) {

            // getPngPaletteSignature gives -1 when no palette is found. Otherwise plttPos marks
            // the chunk type, and the 4 bytes before it hold the data length big-endian, as in the
            // PNG chunk layout.
            int plttPos = getPngPaletteSignature( any_buff );
            int plttSize = plttPos == -1 ? 0 :
                              ( ( any_buff[ plttPos   - 4 ] ) << 24 )
                            | ( ( any_buff[ plttPos + 1 - 4 ] & 0xff ) << 16 )
                            | ( ( any_buff[ plttPos + 2 - 4 ] & 0xff ) << 8 )
                            | ( any_buff[ plttPos + 3 - 4 ] & 0xff );

            if ( plttPos != -1 ) {

                if ( isBMP == 0 ) {

                    colbuf[ 0 ] = plR;
                    colbuf[ 1 ] = plG;
                    colbuf[ 2 ] = plB;

                    len = ( any_buff[ 10 ] & 7 ) + 1;
                    flg = 2;

                    for ( cnt = 1; cnt < len; cnt++ ) {
                        flg *= 2;
                    }
                    flg *= 3;

                    // Entries are walked three bytes at a time, adding plR, plG and plB and
                    // clamping to 0 to 255. For example, (250, 10, 0) with +10, -20, +5 becomes
                    // (255, 0, 5).
                    for ( cnt = 0; cnt < plttSize; cnt++ ) {
                        int tmp;

                        tmp = 0;
                        tmp = (int)any_buff[ plttPos + 4 + cnt ] + plR;
                        if ( tmp >= 255 ) {
                            tmp = 255;
                        } else if ( tmp < 0 ) {
                            tmp = 0;
                        }
                        any_buff[ plttPos + 4 + cnt ] = (byte)tmp;

                        cnt++;
                        tmp = (int)any_buff[ plttPos + 4 + cnt ] + plG;
                        if ( tmp >= 255 ) {
                            tmp = 255;
                        } else if ( tmp < 0 ) {
                            tmp = 0;
                        }
                        any_buff[ plttPos + 4 + cnt ] = (byte)tmp;

                        cnt++;
                        tmp = (int)any_buff[ plttPos + 4 + cnt ] + plB;
                        if ( tmp >= 255 ) {
                            tmp = 255;
                        } else if ( tmp < 0 ) {
                            tmp = 0;
                        }
                        any_buff[ plttPos + 4 + cnt ] = (byte)tmp;
                    }


                } else {
                    int wid, hei;

                    colbuf[ 0 ] = plB;
                    colbuf[ 1 ] = plG;
                    colbuf[ 2 ] = plR;

                    flg =
                      ( any_buff[ 49 ] & 255 ) << 24 |
                    ( any_buff[ 48 ] & 255 ) << 16 |
                    ( any_buff[ 47 ] & 255 ) <<  8 |
                      any_buff[ 46 ] & 255;

                    // The texture path steps entry by entry with an index of cnt*3 and adds the
                    // same offsets in R, G, B order.
                    for ( cnt = 0; cnt < plttSize / 3; cnt++ ) {
                        int tmp = 0;

                        tmp = (int)any_buff[ plttPos + 4 + cnt * 3 ] + plR;
                        wid = (int)any_buff[ plttPos + 4 + cnt * 3 + 1 ] + plG;
                        hei = (int)any_buff[ plttPos + 4 + cnt * 3 + 2 ] + plB;

                        // Sums of 256 and above are stored as 255.
                        if ( tmp > 255 ) {
                            tmp = 255;
                        } else if ( tmp < 0 ) {
                            tmp = 0;
                        }
                        if ( wid > 255 ) {
                            wid = 255;
                        } else if ( wid < 0 ) {
                            wid = 0;
                        }
                        if ( hei > 255 ) {
                            hei = 255;
                        } else if ( hei < 0 ) {
                            hei = 0;
                        }

                        any_buff[ plttPos + 4 + cnt * 3 ] = (byte)tmp;
                        any_buff[ plttPos + 4 + cnt * 3 + 1 ] = (byte)wid;
                        any_buff[ plttPos + 4 + cnt * 3 + 2 ] = (byte)hei;
                    }
                }
                // The edited palette needs a fresh CRC over the type and data bytes, plttSize + 4
                // in all. It is written big-endian just after the data so the decoder accepts the
                // chunk.
                UInt32 crc = getPngPaletteCRC( any_buff, plttPos, ( plttSize + 4 ) );
                any_buff[ plttPos + plttSize + 4 ] = (byte)( ( crc & 0xff000000 ) >> 24 );
                any_buff[ plttPos + plttSize + 5 ] = (byte)( ( crc & 0x00ff0000 ) >> 16 );
                any_buff[ plttPos + plttSize + 6 ] = (byte)( ( crc & 0x0000ff00 ) >> 8 );
                any_buff[ plttPos + plttSize + 7 ] = (byte)( ( crc & 0x000000ff ) );

            }
        }
        // The bmpFileList match decides the slot kind: listed names go to tex_image_set as type 2
        // and the rest to image_set as type 1.
        if ( isBMP == 0 ) {
            ret = image_set( ref any_buff, imgIdx, size );
        } else {
            ret = tex_image_set( ref any_buff, imgIdx, size );
        }

        // The pattern table is copied only after a successful load with a table and an index. A
        // ptnIdx of 784 or more skips the copy but still returns the load result.
        if ( ret != -1 && ptnTbl != null && ptnIdx != -1 ) {
            if ( ptnIdx >= 784 ) {
                return ret;
            }
            cnt2 = ptnIdx;

            // Each group of four shorts becomes one pattern pointing at imgIdx. An 8-entry table
            // at ptnIdx 10 fills all_ptn[40..47] and sets all_idx[10] and all_idx[11].
            cnt = ptnIdx * 4;
            len = ptnTbl.Length;
            for ( int i = 0; i < len; i++ ) {
                if ( i % 4 == 0 ) {
                    all_idx[ cnt2++ ] = (byte)imgIdx;
                }
                all_ptn[ cnt++ ] = ptnTbl[ i ];
            }
        }

        return ret;
    }

    /// <summary>
    /// Parses resource 182 into quest_name_tbl and quest_setumei_tbl. A '#' marker switches
    /// sections, commas end fields, and NUL bytes end description rows. It returns 0, and a parse
    /// error is logged rather than thrown.
    /// </summary>
    private int quest_str_set( int read_mode )
    {
        int ret = 0;
        int size, i, j, len = 0, cnt;
        int pos;
        int name_flg, line_flg = 0, line_no;
        string pbuf;
        StringBuilder buf = new StringBuilder( string.Empty );

        name_flg = 0;
        pos = 0;
        line_no = 0;
        line_flg = 0;

        try {
            // ﾌｧｲﾙを読み込む

            size = res_data_read2( "set", ref any_buff, 0, 182, 0, 0 );
            // The zero goes just past the data. The loop stops before it, but a two-byte character
            // that starts at the last byte reads this zero as its second byte.
            any_buff[ size ] = 0;

            for ( i = pos; i < size; ) {

                // 1文字を取得する
                j = any_buff[ i++ ] & 0x00ff;

                // A marker followed by 'N' starts the name section, and any other letter starts
                // the description section. Either one restarts the row and column counts.
                if ( j == 0x23/*'#'*/) {

                    // 定義区の変更を意味する。
                    if ( any_buff[ i ] == 0x004e/*'N'*/) {
                        name_flg = 0;
                    } else {
                        name_flg = 1;
                    }

                    // Skips the section letter and one more byte.
                    i = i + 2;
                    len = 0;

                    line_no = 0;
                    line_flg = 0;

                } else if ( ( j >= 0x0080 ) && ( ( j < 0x00a0 ) || ( 0x00e0 <= j ) ) ) {
                    // ﾌｧｲﾙから Shift_JIS を文字コードに変換
                    pbuf = SJIS2UTF.SJIS2UTF.GetString( any_buff, i - 1, 2 );
                    // A lead byte from 0x80 to 0x9F or from 0xE0 up is decoded together with the
                    // next byte as one Shift_JIS character.
                    i++;

                    // 読み込んだ文字を格納する
                    buf.Append( pbuf );
                    len++;
                    continue;

                } else if ( j == 0x002c/*','*/|| j == 0x0000/*'¥0'*/) {

                    // len counts the characters of the current field, so an empty field between
                    // two commas is dropped and does not advance any index.
                    if ( len > 0 ) {
                        if ( name_flg == 0 ) {
                            // 名前定義
                            quest_name_tbl[ line_no++ ] = buf.ToString();

                        } else if ( j == 0x002c ) {
                            quest_setumei_tbl[ line_no ][ line_flg++ ] = buf.ToString();

                        } else {
                            // 説明定義
                            quest_setumei_tbl[ line_no ][ line_flg++ ] = buf.ToString();
                            // A NUL ends a description row: columns after the last field, up to 5,
                            // are set to empty strings and the next row begins.
                            for ( cnt = line_flg; cnt < 5; cnt++ ) {
                                quest_setumei_tbl[ line_no ][ cnt ] = string.Empty;
                            }
                            line_no++;
                            line_flg = 0;
                        }
                        buf.Remove( 0, buf.Length );
                    }
                    len = 0;

                } else if ( j >= 0 ) {
                    // Every other byte, including carriage returns and line feeds, is added to the
                    // field as a single character.
                    pbuf = SJIS2UTF.SJIS2UTF.GetString( any_buff, i - 1, 1 );
                    // 読み込んだ文字を格納する
                    buf.Append( pbuf );
                    len++;

                } else {

                    // 終了
                    break;
                }


            }

        } catch ( Exception e ) {

            if ( IApplication.DebugMode() ) {
                Log.debug( "クエスト文章の作成に失敗:" + line_no + "番目の" + ( name_flg != 0 ? "説明" : "名前" ) );
            }
            Log.exception( e );
        }

        return ret;
    }

    /// <summary>
    /// mode indexes a one-entry table, so only mode 0 reaches resource 190. Any other mode throws
    /// inside the try and is ignored, leaving the effect buffer untouched.
    /// </summary>
    private void effect_data_set( int mode )
    {
        int size;
        int[] num = { 190 };

        try {
            size = res_data_read2( "set", ref any_buff, 0, num[ mode ], 0, 0 );

            efe_buff_reset();
            readb_efe_data( ref any_buff, 0, 0 );

        } catch ( Exception ) {
        }
    }

    /// <summary>
    /// Reports its own name through Log.incompletion and returns 0 without other work.
    /// </summary>
    public int userCertification()
    {
        Log.incompletion( MethodBase.GetCurrentMethod().Name );
        return 0;
    }


    private void user_chk_proc()
    {


    }
}

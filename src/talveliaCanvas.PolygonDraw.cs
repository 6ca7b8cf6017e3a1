/*
 * Draws textured quads, outlines, arcs, rounded rectangles and color gradients, and also holds the
 * canvas state reset, the frame loop and the per-frame paint entry. Each *Half method maps
 * alpha_mode 0, 1 or any other value to a render flag of 32, 64 or 128 and passes it to the
 * matching *Poly method. Textured quads are built in a PrimitiveArray and rendered on off3d;
 * lines, arcs and fills go through drawLinePoly, fillTrianglePoly and fillRectPoly. run repeatedly
 * calls paint_exec, which steps through the kakin_req_flg phases and then calls paint_prg.
 * paint_prg sets the keypad display and then handles a pause, draws the gauge or calls paint_sub.
 * Static fields such as e_pos, circle_add_ang, trans_mode and the paint flags carry state between
 * these calls.
 */
using System;
using UnityEngine;
using Java;
using KeyPad;
public partial class talveliaCanvas : MonoBehaviour
{
    /// <summary>
    /// A nonzero ang or a nonzero hanten both send the quad to drawTexPolyAng, so a mirrored sprite
    /// takes that path even at angle 0. Only ang 0 with hanten 0 uses drawTexPoly, which picks its
    /// texture table from trans_mode instead of hanten.
    /// </summary>
    private static void drawTexHalf(Java.Texture tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int ang, int hanten)
    {
        if (ang == 0 && hanten == 0)
        {
            if (alpha_mode == 0)
            {
                drawTexPoly(tex, x, y, z, w, h, tx, ty, tw, th, 32);
            }
            else
            {
                if (alpha_mode == 1)
                {
                    drawTexPoly(tex, x, y, z, w, h, tx, ty, tw, th, 64);
                }
                else
                {
                    drawTexPoly(tex, x, y, z, w, h, tx, ty, tw, th, 128);
                }
            }
        }
        else
        {
            if (alpha_mode == 0)
            {
                drawTexPolyAng(tex, x, y, z, w, h, tx, ty, tw, th, 32, ang, hanten);
            }
            else
            {
                if (alpha_mode == 1)
                {
                    drawTexPolyAng(tex, x, y, z, w, h, tx, ty, tw, th, 64, ang, hanten);
                }
                else
                {
                    drawTexPolyAng(tex, x, y, z, w, h, tx, ty, tw, th, 128, ang, hanten);
                }
            }
        }
    }
    /// <summary>
    /// Uses the same alpha_mode to flag mapping as drawTexHalf but has no rotation path.
    /// drawTexNorPoly also fills a normal array.
    /// </summary>
    private static void drawTexNorHalf(Java.Texture tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th)
    {
        if (alpha_mode == 0)
        {
            drawTexNorPoly(tex, x, y, z, w, h, tx, ty, tw, th, 32);
        }
        else
        {
            if (alpha_mode == 1)
            {
                drawTexNorPoly(tex, x, y, z, w, h, tx, ty, tw, th, 64);
            }
            else
            {
                drawTexNorPoly(tex, x, y, z, w, h, tx, ty, tw, th, 128);
            }
        }
    }
    /// <summary>
    /// Overload that draws with do_clip set to false.
    /// </summary>
    private static void drawTexPoly(Java.Texture tex, int x, int y, int z, int w, int h, int tx, int ty, int 
    tw, int th, int flg)
    {
        talveliaCanvas.drawTexPoly(tex, x, y, z, w, h, tx, ty, tw, th, flg, false);
    }
    private static void drawTexPoly(Java.Texture tex, int x, int y, int z, int w, int h, int tx, int ty, int 
    tw, int th, int flg, bool do_clip)
    {
        // Four corners as x, y, depth triples in the order top-left, top-right, bottom-right,
        // bottom-left. The depth is -z, so a larger z gives a more negative third coordinate.
        int[] vertices = new int[]
        {
            x,
            y,
            -z,
            x + w,
            y,
            -z,
            x + w,
            y + h,
            -z,
            x,
            y + h,
            -z
        };
        // Eight u,v tables indexed by trans_mode, each giving the texture corners for the four
        // vertices in vertex order. Table 0 maps them straight, top-left texel to top-left vertex.
        // The others hand the corners out in other orders to rotate or mirror the image. For
        // example, table 1 puts (tx, ty + th - 1) on the top-left vertex and (tx, ty) on the
        // top-right vertex, so the texture's left column runs along the top edge.
        int[][] texCoords = new int[][]
        {

            new int[]
            {
                tx,
                ty,
                tx + tw,
                ty,
                tx + tw,
                ty + th,
                tx,
                ty + th
            },

            new int[]
            {
                tx,
                ty + th - 1,
                tx,
                ty,
                tx + tw,
                ty,
                tx + tw,
                ty + th - 1
            },

            new int[]
            {
                tx + tw - 1,
                ty + th - 1,
                tx,
                ty + th - 1,
                tx,
                ty,
                tx + tw - 1,
                ty
            },

            new int[]
            {
                tx + tw - 1,
                ty,
                tx + tw - 1,
                ty + th,
                tx,
                ty + th,
                tx,
                ty
            },

            new int[]
            {
                tx + tw - 1,
                ty,
                tx,
                ty,
                tx,
                ty + th,
                tx + tw - 1,
                ty + th
            },

            new int[]
            {
                tx + tw - 1,
                ty + th - 1,
                tx + tw - 1,
                ty,
                tx,
                ty,
                tx,
                ty + th - 1
            },

            new int[]
            {
                tx,
                ty + th - 1,
                tx + tw,
                ty + th - 1,
                tx + tw,
                ty,
                tx,
                ty
            },

            new int[]
            {
                tx,
                ty,
                tx,
                ty + th,
                tx + tw,
                ty + th,
                tx + tw,
                ty
            }
        };
        int[] colors = new int[]
        {
            16777215
        };
        try
        {
            PrimitiveArray primitiveArray = new PrimitiveArray(Graphics3D.PRIMITIVE_QUADS, 
            12288, 1, do_clip);
            int[] buf = primitiveArray.getVertexArray();

            // A null buffer only skips this copy; the render call below still runs.
            if (buf != null)
            {
                for (int i = 0; i < vertices.Length; i++)
                {
                    buf[i] = vertices[i];
                }
            }
            buf = primitiveArray.getTextureCoordArray();

            if (buf != null)
            {
                // trans_mode is indexed inside the try when the texture buffer exists. A value
                // outside 0 to 7 throws, the catch swallows it, and the quad is not rendered.
                for (int i = 0; i < texCoords[(int)talveliaCanvas.trans_mode].Length; 
                i++)
                {
                    buf[i] = texCoords[(int)talveliaCanvas.trans_mode][i];
                }
            }
            // The texture is bound and semi-transparency is enabled before every render. The flag
            // combines the alpha flag with color_kye_mode and nearest_mode, which TalveliaCanvas
            // resets to 16 and 0.
            talveliaCanvas.set_setPrimitiveTextureArray(tex);
            talveliaCanvas.off3d.enableSemiTransparent(true);
            talveliaCanvas.off3d.renderPrimitives(primitiveArray, flg | 
            talveliaCanvas.color_kye_mode | talveliaCanvas.nearest_mode);
        }

        catch (Exception)
        {
        }
    }
    /// <summary>
    /// Works like drawTexPoly but rotates the four corners about the rectangle center and chooses
    /// texture coordinates by hanten instead of trans_mode. Only two tables exist: hanten 0 is
    /// straight, and hanten 1 swaps left and right, using tx + tw - 1 as the right edge.
    /// </summary>
    private static void drawTexPolyAng(Java.Texture tex, int x, int y, int z, int w, int h, int tx, int ty, 
    int tw, int th, int flg, int ang, int hanten)
    {
        int[] vertices = new int[]
        {
            x,
            y,
            -z,
            x + w,
            y,
            -z,
            x + w,
            y + h,
            -z,
            x,
            y + h,
            -z
        };
        int[][] texCoords = new int[][]
        {

            new int[]
            {
                tx,
                ty,
                tx + tw,
                ty,
                tx + tw,
                ty + th,
                tx,
                ty + th
            },

            new int[]
            {
                tx + tw - 1,
                ty,
                tx,
                ty,
                tx,
                ty + th,
                tx + tw - 1,
                ty + th
            }
        };
        int[] colors = new int[]
        {
            16777215
        };
        int[] normals = new int[]
        {
            0,
            -4096,
            0
        };
        // The angle is first wrapped into 0 to 359, so -90 becomes 270 and 450 becomes 90. Each
        // corner is copied into the shared e_pos pair, passed to spr_rotate2 with the center x +
        // (w >> 1), y + (h >> 1), and read back; for w = 15 the center x is x + 7. e_pos is shared
        // static state, so nothing else may use it between a copy-in and its read-back.
        if (ang != 0)
        {
            while (ang >= 360)
            {
                ang -= 360;
            }
            while (ang < 0)
            {
                ang += 360;
            }
            talveliaCanvas.e_pos[0] = vertices[0];
            talveliaCanvas.e_pos[1] = vertices[1];
            talveliaCanvas.spr_rotate2(ang, x + (w >> 1), y + (h >> 1), 
            talveliaCanvas.e_pos);
            vertices[0] = talveliaCanvas.e_pos[0];
            vertices[1] = talveliaCanvas.e_pos[1];
            talveliaCanvas.e_pos[0] = vertices[3];
            talveliaCanvas.e_pos[1] = vertices[4];
            talveliaCanvas.spr_rotate2(ang, x + (w >> 1), y + (h >> 1), 
            talveliaCanvas.e_pos);
            vertices[3] = talveliaCanvas.e_pos[0];
            vertices[4] = talveliaCanvas.e_pos[1];
            talveliaCanvas.e_pos[0] = vertices[6];
            talveliaCanvas.e_pos[1] = vertices[7];
            talveliaCanvas.spr_rotate2(ang, x + (w >> 1), y + (h >> 1), 
            talveliaCanvas.e_pos);
            vertices[6] = talveliaCanvas.e_pos[0];
            vertices[7] = talveliaCanvas.e_pos[1];
            talveliaCanvas.e_pos[0] = vertices[9];
            talveliaCanvas.e_pos[1] = vertices[10];
            talveliaCanvas.spr_rotate2(ang, x + (w >> 1), y + (h >> 1), 
            talveliaCanvas.e_pos);
            vertices[9] = talveliaCanvas.e_pos[0];
            vertices[10] = talveliaCanvas.e_pos[1];
        }
        try
        {
            PrimitiveArray primitiveArray = new PrimitiveArray(Graphics3D.PRIMITIVE_QUADS, 
            12800, 1, false);
            int[] buf = primitiveArray.getVertexArray();

            if (buf != null)
            {
                for (int i = 0; i < vertices.Length; i++)
                {
                    buf[i] = vertices[i];
                }
            }
            buf = primitiveArray.getTextureCoordArray();

            if (buf != null)
            {
                // When the texture buffer exists, a hanten other than 0 or 1 throws here and the
                // catch drops the draw.
                for (int i = 0; i < texCoords[hanten].Length; i++)
                {
                    buf[i] = texCoords[hanten][i];
                }
            }
            buf = primitiveArray.getNormalArray();

            if (buf != null)
            {
                for (int i = 0; i < normals.Length; i++)
                {
                    buf[i] = normals[i];
                }
            }
            // Unlike drawTexPoly, this flag always adds 16 and 1 instead of color_kye_mode, and
            // clipping is always off.
            talveliaCanvas.set_setPrimitiveTextureArray(tex);
            talveliaCanvas.off3d.enableSemiTransparent(true);
            talveliaCanvas.off3d.renderPrimitives(primitiveArray, flg | 
            16 | 1 | talveliaCanvas.nearest_mode);
        }

        catch (Exception)
        {
        }
    }
    /// <summary>
    /// Overload that draws with do_clip set to false.
    /// </summary>
    private static void drawTexNorPoly(Java.Texture tex, int x, int y, int z, int w, int h, int tx, int ty
    , int tw, int th, int flg)
    {
        talveliaCanvas.drawTexNorPoly(tex, x, y, z, w, h, tx, ty, tw, th, flg, false);
    }
    /// <summary>
    /// Uses the same vertices and the same eight trans_mode tables as drawTexPoly. It also writes
    /// one normal when the array gives a normal buffer, and it adds 1 to the render flag along with
    /// color_kye_mode and nearest_mode.
    /// </summary>
    private static void drawTexNorPoly(Java.Texture tex, int x, int y, int z, int w, int h, int tx, int ty
    , int tw, int th, int flg, bool do_clip)
    {
        int[] vertices = new int[]
        {
            x,
            y,
            -z,
            x + w,
            y,
            -z,
            x + w,
            y + h,
            -z,
            x,
            y + h,
            -z
        };
        int[][] texCoords = new int[][]
        {

            new int[]
            {
                tx,
                ty,
                tx + tw,
                ty,
                tx + tw,
                ty + th,
                tx,
                ty + th
            },

            new int[]
            {
                tx,
                ty + th - 1,
                tx,
                ty,
                tx + tw,
                ty,
                tx + tw,
                ty + th - 1
            },

            new int[]
            {
                tx + tw - 1,
                ty + th - 1,
                tx,
                ty + th - 1,
                tx,
                ty,
                tx + tw - 1,
                ty
            },

            new int[]
            {
                tx + tw - 1,
                ty,
                tx + tw - 1,
                ty + th,
                tx,
                ty + th,
                tx,
                ty
            },

            new int[]
            {
                tx + tw - 1,
                ty,
                tx,
                ty,
                tx,
                ty + th,
                tx + tw - 1,
                ty + th
            },

            new int[]
            {
                tx + tw - 1,
                ty + th - 1,
                tx + tw - 1,
                ty,
                tx,
                ty,
                tx,
                ty + th - 1
            },

            new int[]
            {
                tx,
                ty + th - 1,
                tx + tw,
                ty + th - 1,
                tx + tw,
                ty,
                tx,
                ty
            },

            new int[]
            {
                tx,
                ty,
                tx,
                ty + th,
                tx + tw,
                ty + th,
                tx + tw,
                ty
            }
        };
        int[] colors = new int[]
        {
            16777215
        };
        int[] normals = new int[]
        {
            0,
            -4096,
            0
        };
        try
        {
            PrimitiveArray primitiveArray = new PrimitiveArray(Graphics3D.PRIMITIVE_QUADS, 
            12800, 1, do_clip);
            int[] buf = primitiveArray.getVertexArray();

            if (buf != null)
            {
                for (int i = 0; i < vertices.Length; i++)
                {
                    buf[i] = vertices[i];
                }
            }
            buf = primitiveArray.getTextureCoordArray();

            if (buf != null)
            {
                for (int i = 0; i < texCoords[(int)talveliaCanvas.trans_mode].Length; 
                i++)
                {
                    buf[i] = texCoords[(int)talveliaCanvas.trans_mode][i];
                }
            }
            buf = primitiveArray.getNormalArray();

            if (buf != null)
            {
                for (int i = 0; i < normals.Length; i++)
                {
                    buf[i] = normals[i];
                }
            }
            talveliaCanvas.set_setPrimitiveTextureArray(tex);
            talveliaCanvas.off3d.enableSemiTransparent(true);
            talveliaCanvas.off3d.renderPrimitives(primitiveArray, flg | 
            talveliaCanvas.color_kye_mode | 1 | talveliaCanvas.nearest_mode);
        }

        catch (Exception)
        {
        }
    }
    /// <summary>
    /// Outline counterpart of drawTexHalf. alpha_mode selects 32, 64 or 128, and a nonzero ang goes
    /// through drawRectPolyAng to rotate the corners.
    /// </summary>
    private static void drawRectHalf(int x, int y, int z, int w, int h, int color, int ang)
    {
        if (ang == 0)
        {
            if (alpha_mode == 0)
            {
                talveliaCanvas.drawRectPoly(x, y, z, w, h, color, 32);
            }
            else
            {
                if (alpha_mode == 1)
                {
                    talveliaCanvas.drawRectPoly(x, y, z, w, h, color, 64);
                }
                else
                {
                    talveliaCanvas.drawRectPoly(x, y, z, w, h, color, 128);
                }
            }
        }
        else
        {
            if (alpha_mode == 0)
            {
                talveliaCanvas.drawRectPolyAng(x, y, z, w, h, color, 32, ang);
            }
            else
            {
                if (alpha_mode == 1)
                {
                    talveliaCanvas.drawRectPolyAng(x, y, z, w, h, color, 64, ang);
                }
                else
                {
                    talveliaCanvas.drawRectPolyAng(x, y, z, w, h, color, 128, ang);
                }
            }
        }
    }
    /// <summary>
    /// Draws the outline as four edges going clockwise from the top-left corner. The right and
    /// bottom edges lie on x + w and y + h.
    /// </summary>
    private static void drawRectPoly(int x, int y, int z, int w, int h, int color, int flg)
    {
        talveliaCanvas.drawLinePoly(x, y, x + w, y, z, color, flg);
        talveliaCanvas.drawLinePoly(x + w, y, x + w, y + h, z, color, flg);
        talveliaCanvas.drawLinePoly(x + w, y + h, x, y + h, z, color, flg);
        talveliaCanvas.drawLinePoly(x, y + h, x, y, z, color, flg);
    }
    private static void drawRectPolyAng(int x, int y, int z, int w, int h, int color, int flg, int ang
    )
    {
        int[] points = new int[]
        {
            x,
            y,
            x + w,
            y,
            x + w,
            y + h,
            x,
            y + h
        };
        // Applies the same 0 to 359 wrap and the same per-corner rotation through e_pos about the
        // center as drawTexPolyAng, here to four x, y pairs. Edges are then drawn between
        // consecutive rotated corners, and the last edge closes back to the first corner.
        if (ang != 0)
        {
            while (ang >= 360)
            {
                ang -= 360;
            }
            while (ang < 0)
            {
                ang += 360;
            }
            talveliaCanvas.e_pos[0] = points[0];
            talveliaCanvas.e_pos[1] = points[1];
            talveliaCanvas.spr_rotate2(ang, x + (w >> 1), y + (h >> 1), 
            talveliaCanvas.e_pos);
            points[0] = talveliaCanvas.e_pos[0];
            points[1] = talveliaCanvas.e_pos[1];
            talveliaCanvas.e_pos[0] = points[2];
            talveliaCanvas.e_pos[1] = points[3];
            talveliaCanvas.spr_rotate2(ang, x + (w >> 1), y + (h >> 1), 
            talveliaCanvas.e_pos);
            points[2] = talveliaCanvas.e_pos[0];
            points[3] = talveliaCanvas.e_pos[1];
            talveliaCanvas.e_pos[0] = points[4];
            talveliaCanvas.e_pos[1] = points[5];
            talveliaCanvas.spr_rotate2(ang, x + (w >> 1), y + (h >> 1), 
            talveliaCanvas.e_pos);
            points[4] = talveliaCanvas.e_pos[0];
            points[5] = talveliaCanvas.e_pos[1];
            talveliaCanvas.e_pos[0] = points[6];
            talveliaCanvas.e_pos[1] = points[7];
            talveliaCanvas.spr_rotate2(ang, x + (w >> 1), y + (h >> 1), 
            talveliaCanvas.e_pos);
            points[6] = talveliaCanvas.e_pos[0];
            points[7] = talveliaCanvas.e_pos[1];
        }
        talveliaCanvas.drawLinePoly(points[0], points[1], points[2], points[3], 
        z, color, flg);
        talveliaCanvas.drawLinePoly(points[2], points[3], points[4], points[5], 
        z, color, flg);
        talveliaCanvas.drawLinePoly(points[4], points[5], points[6], points[7], 
        z, color, flg);
        talveliaCanvas.drawLinePoly(points[6], points[7], points[0], points[1], 
        z, color, flg);
    }
    /// <summary>
    /// Only chooses the flag from alpha_mode, matching the other *Half helpers.
    /// </summary>
    private static void drawLineHalf(int x, int y, int x2, int y2, int z, int color)
    {
        if (alpha_mode == 0)
        {
            talveliaCanvas.drawLinePoly(x, y, x2, y2, z, color, 32);
        }
        else
        {
            if (alpha_mode == 1)
            {
                talveliaCanvas.drawLinePoly(x, y, x2, y2, z, color, 64);
            }
            else
            {
                talveliaCanvas.drawLinePoly(x, y, x2, y2, z, color, 128);
            }
        }
    }
    /// <summary>
    /// Sets the current color through the int setColor overload and draws a 2D line between the two
    /// points with drawLine.
    /// </summary>
    private static void drawLinePoly(int x, int y, int x2, int y2, int z, int color, int flg)
    {
        talveliaCanvas.setColor(color);
        talveliaCanvas.drawLine(x, y, x2, y2);
    }
    private static void drawCircleHalf(int rx, int ry, int cen_x, int cen_y, int z, int color, int 
    fast_angle, int angle_max)
    {
        // Sets the shared step before drawing so that drawCirclePoly's loop advances.
        // drawRoundRectPoly calls drawCirclePoly directly and reuses whatever step is stored at
        // that moment.
        talveliaCanvas.circle_add_ang = 9;
        if (alpha_mode == 0)
        {
            talveliaCanvas.drawCirclePoly(rx, ry, cen_x, cen_y, z, color, 
            fast_angle, angle_max, 32);
        }
        else
        {
            if (alpha_mode == 1)
            {
                talveliaCanvas.drawCirclePoly(rx, ry, cen_x, cen_y, z, 
                color, fast_angle, angle_max, 64);
            }
            else
            {
                talveliaCanvas.drawCirclePoly(rx, ry, cen_x, cen_y, z, 
                color, fast_angle, angle_max, 128);
            }
        }
    }
    /// <summary>
    /// Draws an arc as a chain of chords. For each i from fast_angle up to angle_max inclusive, it
    /// joins the points at i and i + circle_add_ang. With step 9 and the range 180 to 269, i runs
    /// 180, 189, …, 261, so ten chords are drawn and the last ends exactly at 270. circle_add_ang
    /// must be positive, or the loop never ends.
    /// </summary>
    private static void drawCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int color, int 
    fast_angle, int angle_max, int flg)
    {
        int i;
        int x;
        int y;
        int x2;
        int y2;
        for (i = fast_angle; i <= angle_max; i += talveliaCanvas.circle_add_ang)
        {
            int j = i + talveliaCanvas.circle_add_ang;
            // The product is taken in long before dividing by 65536, so large radii do not
            // overflow int. A cos_get value of 32768 with rx = 20 gives x = 10, and the division
            // truncates toward zero.
            x = (int)(talveliaCanvas.cos_get(i) * (long)rx / (long)65536);
            y = (int)(talveliaCanvas.sin_get(i) * (long)ry / (long)65536);
            x2 = (int)(talveliaCanvas.cos_get(j) * (long)rx / (long)65536);
            y2 = (int)(talveliaCanvas.sin_get(j) * (long)ry / (long)65536);
            talveliaCanvas.drawLinePoly(x + cen_x, y + cen_y, x2 + cen_x, 
            y2 + cen_y, z, color, flg);
        }
    }
    private static void fillCircleHalf(int rx, int ry, int cen_x, int cen_y, int z, int color, int 
    fast_angle, int angle_max)
    {
        if (alpha_mode == 0)
        {
            talveliaCanvas.fillCirclePoly(rx, ry, cen_x, cen_y, z, color, 
            fast_angle, angle_max, 32);
        }
        else
        {
            if (alpha_mode == 1)
            {
                talveliaCanvas.fillCirclePoly(rx, ry, cen_x, cen_y, z, 
                color, fast_angle, angle_max, 64);
            }
            else
            {
                talveliaCanvas.fillCirclePoly(rx, ry, cen_x, cen_y, z, 
                color, fast_angle, angle_max, 128);
            }
        }
    }
    /// <summary>
    /// Fills the sector as a fan of triangles, each joining the center to two neighbouring rim
    /// points. Unlike drawCirclePoly, it uses a fixed step of 9 and ignores circle_add_ang.
    /// </summary>
    private static void fillCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int color, int 
    fast_angle, int angle_max, int flg)
    {
        int step = 9;
        for (int i = fast_angle; i <= angle_max; i += step)
        {
            int j = i + step;
            int x = (int)(talveliaCanvas.cos_get(i) * (long)rx / 
            (long)65536);
            int y = (int)(talveliaCanvas.sin_get(i) * (long)ry / 
            (long)65536);
            int x2 = (int)(talveliaCanvas.cos_get(j) * (long)rx / 
            (long)65536);
            int y2 = (int)(talveliaCanvas.sin_get(j) * (long)ry / 
            (long)65536);
            talveliaCanvas.fillTrianglePoly(x + cen_x, y + cen_y, x2 + 
            cen_x, y2 + cen_y, cen_x, cen_y, z, color, flg);
        }
    }
    /// <summary>
    /// Dispatches to drawRoundRectPoly with the alpha_mode flag. The size arguments come before the
    /// position here, unlike the rectangle helpers.
    /// </summary>
    private static void drawRoundRectHalf(int w, int h, int rw, int rh, int x, int y, int z, int 
    color)
    {
        if (alpha_mode == 0)
        {
            talveliaCanvas.drawRoundRectPoly(w, h, rw, rh, x, y, z, color, 
            32);
        }
        else
        {
            if (alpha_mode == 1)
            {
                talveliaCanvas.drawRoundRectPoly(w, h, rw, rh, x, y, z, 
                color, 64);
            }
            else
            {
                talveliaCanvas.drawRoundRectPoly(w, h, rw, rh, x, y, z, 
                color, 128);
            }
        }
    }
    private static void drawRoundRectPoly(int w, int h, int rw, int rh, int x, int y, int z, int 
    color, int flg)
    {
        // Corner sizes are clamped to the box, so cornerW is at most w / 2. Example: w = 40 and rw
        // = 10 give cornerW 5, so the top edge runs from x + 5 to x + 35. rw = 60 is clamped to
        // 40, which gives cornerW 20 and a zero-length top edge.
        if (rw > w)
        {
            rw = w;
        }
        if (rh > h)
        {
            rh = h;
        }
        int cornerW = rw / 2;
        int cornerH = rh / 2;
        talveliaCanvas.drawLinePoly(x + cornerW, y, x + w - cornerW, y, z, color, 
        flg);
        talveliaCanvas.drawLinePoly(x + w, y + cornerH, x + w, y + h - cornerH, 
        z, color, flg);
        talveliaCanvas.drawLinePoly(x + w - cornerW, y + h, x + cornerW, y + h, 
        z, color, flg);
        talveliaCanvas.drawLinePoly(x, y + h - cornerH, x, y + cornerH, z, 
        color, flg);
        // The four quarter arcs run 180–269, 270–359, 0–89 and 90–179, one per corner. Each is
        // centered inset by the corner half sizes, and the two lower centers sit one pixel above y
        // + h - cornerH.
        talveliaCanvas.drawCirclePoly(cornerW, cornerH, x + cornerW, y + cornerH, z, 
        color, 180, 269, flg);
        talveliaCanvas.drawCirclePoly(cornerW, cornerH, x + w - cornerW, y + cornerH, 
        z, color, 270, 359, flg);
        talveliaCanvas.drawCirclePoly(cornerW, cornerH, x + w - cornerW, y + h - 
        cornerH - 1, z, color, 0, 89, flg);
        talveliaCanvas.drawCirclePoly(cornerW, cornerH, x + cornerW, y + h - cornerH 
        - 1, z, color, 90, 179, flg);
    }
    /// <summary>
    /// Same alpha_mode dispatch as drawRoundRectHalf, here for the filled shape.
    /// </summary>
    private static void fillRoundRectHalf(int w, int h, int rw, int rh, int x, int y, int z, int 
    color)
    {
        if (alpha_mode == 0)
        {
            talveliaCanvas.fillRoundRectPoly(w, h, rw, rh, x, y, z, color, 
            32);
        }
        else
        {
            if (alpha_mode == 1)
            {
                talveliaCanvas.fillRoundRectPoly(w, h, rw, rh, x, y, z, 
                color, 64);
            }
            else
            {
                talveliaCanvas.fillRoundRectPoly(w, h, rw, rh, x, y, z, 
                color, 128);
            }
        }
    }
    private static void fillRoundRectPoly(int w, int h, int rw, int rh, int x, int y, int z, int 
    color, int flg)
    {
        // Fills the shape as three rectangles plus four quarter sectors. The top and bottom strips
        // are w - rw wide and cornerH tall, between the corners; the middle band spans the full
        // width and h - rh rows. With h = 20 and rh = 10, cornerH is 5, so the top strip covers
        // rows y to y + 4, the middle y + 5 to y + 14, and the bottom y + 15 to y + 19.
        if (rw > w)
        {
            rw = w;
        }
        if (rh > h)
        {
            rh = h;
        }
        int cornerW = rw / 2;
        int cornerH = rh / 2;
        talveliaCanvas.fillRectPoly(x + cornerW, y, z, w - rw, cornerH, color, 
        flg);
        talveliaCanvas.fillRectPoly(x, y + cornerH, z, w, h - rh, color, flg);
        talveliaCanvas.fillRectPoly(x + cornerW, y + h - cornerH, z, w - rw, 
        cornerH, color, flg);
        talveliaCanvas.fillCirclePoly(cornerW, cornerH, x + cornerW, y + cornerH, z, 
        color, 180, 269, flg);
        talveliaCanvas.fillCirclePoly(cornerW, cornerH, x + w - cornerW, y + cornerH, 
        z, color, 270, 359, flg);
        talveliaCanvas.fillCirclePoly(cornerW, cornerH, x + w - cornerW, y + h - 
        cornerH - 1, z, color, 0, 89, flg);
        talveliaCanvas.fillCirclePoly(cornerW, cornerH, x + cornerW, y + h - cornerH 
        - 1, z, color, 90, 179, flg);
    }
    private static void i3d_flush()
    {
        talveliaCanvas.off3d.flush();
    }
    /// <summary>
    /// Passes col on unchanged, but now_col keeps col shifted right by 8 with the low byte dropped,
    /// so 0x12345678 stores 0x123456.
    /// </summary>
    private static void setColor(uint col)
    {
        talveliaCanvas.off.setColor(col);
        talveliaCanvas.now_col = (int)(col >> 8);
    }
    /// <summary>
    /// Splits col into red, green and blue bytes (bits 16–23, 8–15 and 0–7; the top byte is
    /// ignored) and stores col itself, unshifted, in now_col.
    /// </summary>
    private static void setColor(int col)
    {
        talveliaCanvas.off.setColor(Java.Graphics.getColorOfRGB(col >> 16 & 
        255, col >> 8 & 255, col & 255));
        talveliaCanvas.now_col = col;
    }
    private static void setHutiColor(int col)
    {
        talveliaCanvas.huti_col = col;
    }
    /// <summary>
    /// font_idx is 0 only when fontw is the very same instance as font, since the comparison is by
    /// reference; any other font gives 1. fonty becomes the chosen font_ofy entry plus 1.
    /// </summary>
    private static void setFont(Java.Font fontw)
    {
        talveliaCanvas.font_now = fontw;
        int idx;
        if ((object)fontw == (object)talveliaCanvas.font)
        {
            idx = 0;
        }
        else
        {
            idx = 1;
        }
        talveliaCanvas.font_idx = idx;
        talveliaCanvas.fonty = talveliaCanvas.font_ofy[talveliaCanvas.font_idx] + 
        1;
    }
    /// <summary>
    /// Applies the same clip rectangle to the 2D graphics and, through set_setClipRect3D, to the 3D
    /// side, so both stay in step.
    /// </summary>
    private static void setClip(int x, int y, int sx, int sy)
    {
        talveliaCanvas.off.setClip(x, y, sx, sy);
        talveliaCanvas.set_setClipRect3D(x, y, sx, sy);
    }
    /// <summary>
    /// Full-range form that passes 0 and h as the drawing window, so every flushed band inside the
    /// loop is drawn.
    /// </summary>
    private static void gradation(int x, int y, int w, int h, int col, int col2)
    {
        talveliaCanvas.gradation(x, y, w, h, col, col2, 0, h);
    }
    /// <summary>
    /// Fills a gradient from col at the top row to col2 further down, in horizontal bands. Each
    /// row's channels are linear in i with divisor steps - 1, where steps = h - 1 but never below
    /// 2; with h = 10, each channel moves by (r2 - r1) * i / 8. bandLen grows every row, and a
    /// fillRect is issued only on every second color change. One fill can therefore cover two color
    /// steps and is painted in lastColor.
    /// </summary>
    private static void gradation(int x, int y, int w, int h, int col, int col2, int start_y, int 
    end_y)
    {
        int r1 = col >> 16 & 255;
        int g1 = col >> 8 & 255;
        int b1 = col & 255;
        int r2 = col2 >> 16 & 255;
        int g2 = col2 >> 8 & 255;
        int b2 = col2 & 255;
        int lastColor = -1;
        int bandStart = 0;
        int bandLen = 0;
        int changeCnt = 0;
        int steps;
        steps = h - 1;
        if (steps < 2)
        {
            steps = 2;
        }
        int zero = 0;
        int blue;
        blue = zero;
        int green;
        green = zero;
        int red;
        red = zero;
        for (int i = 0; i < h; i++)
        {
            red = r1 + (r2 - r1) * i / (steps - 1);
            green = g1 + (g2 - g1) * i / (steps - 1);
            blue = b1 + (b2 - b1) * i / (steps - 1);
            bandLen++;
            // changeCnt counts color changes since the last flush. The first change, at row 0
            // against the -1 start value, only raises it to 1. The next change fills rows
            // bandStart through i and restarts the band at i + 1.
            if (lastColor != (red << 16) + (green << 8) + blue)
            {
                if (changeCnt >= 1)
                {
                    if (lastColor != -1)
                    {
                        talveliaCanvas.setColor(lastColor);
                        // start_y and end_y are checked against the row where the flush happens,
                        // not against the band's first row. The trailing band after the loop is
                        // drawn without this check.
                        if (i >= start_y && i < end_y)
                        {
                            talveliaCanvas.fillRect(x, y + bandStart,
                             w, bandLen);
                        }
                    }
                    else
                    {
                        talveliaCanvas.setColor((red << 16) + (green << 8
                        ) + blue);
                        if (i >= start_y && i < end_y)
                        {
                            talveliaCanvas.drawLine(x, y, x + w - 1, 
                            y);
                        }
                    }
                    bandStart = i + 1;
                    bandLen = 0;
                    changeCnt = 0;
                }
                else
                {
                    changeCnt++;
                }
                lastColor = (red << 16) + (green << 8) + blue;
            }
        }
        // Any rows still pending after the loop are filled with col2, not with the last computed
        // color.
        if (bandLen != 0)
        {
            talveliaCanvas.setColor(col2);
            talveliaCanvas.fillRect(x, y + bandStart, w, bandLen);
        }
    }
    /// <summary>
    /// Horizontal counterpart of gradation. It steps through columns across w instead of rows,
    /// fills each band at full height h, and has no start or end window. A flush happens only on
    /// every third color change (changeCnt &gt;= 2), so one fill can span three color steps.
    /// </summary>
    private static void gradationV(int x, int y, int w, int h, int col, int col2)
    {
        int r1 = col >> 16 & 255;
        int g1 = col >> 8 & 255;
        int b1 = col & 255;
        int r2 = col2 >> 16 & 255;
        int g2 = col2 >> 8 & 255;
        int b2 = col2 & 255;
        int lastColor = -1;
        int bandStart = 0;
        int bandLen = 0;
        int changeCnt = 0;
        int steps;
        steps = w - 1;
        if (steps < 2)
        {
            steps = 2;
        }
        int zero = 0;
        int blue;
        blue = zero;
        int green;
        green = zero;
        int red;
        red = zero;
        for (int i = 0; i < w; i++)
        {
            red = r1 + (r2 - r1) * i / (steps - 1);
            green = g1 + (g2 - g1) * i / (steps - 1);
            blue = b1 + (b2 - b1) * i / (steps - 1);
            bandLen++;
            if (lastColor != (red << 16) + (green << 8) + blue)
            {
                if (changeCnt >= 2)
                {
                    if (lastColor != -1)
                    {
                        talveliaCanvas.setColor(lastColor);
                        talveliaCanvas.fillRect(x + bandStart, y, bandLen, h);
                    }
                    else
                    {
                        talveliaCanvas.setColor((red << 16) + (green << 8
                        ) + blue);
                        talveliaCanvas.drawLine(x, y, x, y + h - 1);
                    }
                    bandStart = i + 1;
                    bandLen = 0;
                    changeCnt = 0;
                }
                else
                {
                    changeCnt++;
                }
                lastColor = (red << 16) + (green << 8) + blue;
            }
        }
        if (bandLen != 0)
        {
            talveliaCanvas.setColor(col2);
            talveliaCanvas.fillRect(x + bandStart, y, bandLen, h);
        }
    }
    /// <summary>
    /// Resets the canvas state to start-up values: soft keys are cleared with icon -1, input
    /// counters are zeroed, the srnd fields are given fixed starting values, font metrics are
    /// measured and message offsets are derived. It clears intFlg, which run checks before entering
    /// its loop, and sets _init_flg to 1, which paint_prg requires before it draws.
    /// </summary>
    private void TalveliaCanvas(IApplication app)
    {
        init_flg = 0;
        talveliaCanvas.err_flg = 0;
        talveliaCanvas.offWidth = 0;
        talveliaCanvas.offHeight = 0;
        talveliaCanvas.str_offHeight = -1;
        talveliaCanvas.sftKeyChg = -1;
        talveliaCanvas.sftKeyNum = 0;
        setSoftIcon(this.SOFT_KEY_1, -1);
        talveliaCanvas.sftKeyChg2 = -1;
        talveliaCanvas.sftKeyNum2 = 0;
        setSoftIcon(this.SOFT_KEY_2, -1);
        int initVal = 0;
        talveliaCanvas.joy_mem = initVal;
        talveliaCanvas.joy_wait = initVal;
        talveliaCanvas.joyCnt = initVal;
        talveliaCanvas.joyOld = initVal;
        talveliaCanvas.joyTrg = initVal;
        talveliaCanvas.joy = initVal;
        talveliaCanvas.key_stat = 0;
        talveliaCanvas.srnd_num = 13;
        talveliaCanvas.srnd_x = 123456789L;
        talveliaCanvas.srnd_y = 362436069L;
        talveliaCanvas.srnd_z = 521288629L;
        talveliaCanvas.srnd_w = 88675123L;
        talveliaCanvas.sysTim = 0;
        talveliaCanvas.reviewDlgTim = 108000;
        talveliaCanvas.gamPha = 0;
        talveliaCanvas.gamMod = 0;
        talveliaCanvas.errNum = 0;
        // font_ofy holds height minus descent for font at index 0 and fonts at index 1. setFont
        // adds 1 to the chosen entry to get fonty.
        talveliaCanvas.font_ofy[0] = talveliaCanvas.font.getHeight() - 
        talveliaCanvas.font.getDescent();
        talveliaCanvas.font_ofy[1] = talveliaCanvas.fonts.getHeight() - 
        talveliaCanvas.fonts.getDescent();
        talveliaCanvas.font_now = talveliaCanvas.font;
        talveliaCanvas.font_idx = 0;
        talveliaCanvas.lastGameTime = Environment.TickCount;
        talveliaCanvas.fonty = 0;
        // msg_ofs_x starts as the width of one ■ glyph and msg_ofs_y as the font height, each
        // raised to at least 12. They then become centering margins: x = (238 - width * 14) / 2
        // and y = (15 - height) / 2, floored at 0. A 12-pixel glyph gives x = 35, a 17-pixel glyph
        // gives 0, and an 18-pixel glyph gives -7, which is clamped to 0. Height 12 gives y = 1,
        // and height 16 gives 0 because -1 / 2 truncates to 0.
        talveliaCanvas.msg_ofs_x = talveliaCanvas.font.stringWidth("■");
        talveliaCanvas.msg_ofs_y = talveliaCanvas.font.getHeight();
        if (talveliaCanvas.msg_ofs_x < 12)
        {
            talveliaCanvas.msg_ofs_x = 12;
        }
        if (talveliaCanvas.msg_ofs_y < 12)
        {
            talveliaCanvas.msg_ofs_y = 12;
        }
        talveliaCanvas.fontHeight = 15;
        talveliaCanvas.msg_ofs_x = (238 - talveliaCanvas.msg_ofs_x * 14) / 2;
        talveliaCanvas.msg_ofs_y = (talveliaCanvas.fontHeight - talveliaCanvas.msg_ofs_y) / 2;
        if (talveliaCanvas.msg_ofs_x < 0)
        {
            talveliaCanvas.msg_ofs_x = 0;
        }
        if (talveliaCanvas.msg_ofs_y < 0)
        {
            talveliaCanvas.msg_ofs_y = 0;
        }
        talveliaCanvas.get_res_mode = 0;
        talveliaCanvas.get_res_mode_idx = 0;
        talveliaCanvas.setHutiColor(0);
        talveliaCanvas.trans_mode = 0;
        talveliaCanvas.nearest_mode = 0;
        // color_kye_mode is ORed into the render flags of drawTexPoly and drawTexNorPoly.
        // trans_mode 0 selects their unrotated texture table.
        talveliaCanvas.color_kye_mode = 16;
        // sync_time is the minimum frame length that run sleeps up to, measured against
        // Environment.TickCount milliseconds.
        talveliaCanvas.sync_time = 90;
        talveliaCanvas.cut_cancel_flg = 0;
        for (int i = 0; i < 38; i++)
        {
            talveliaCanvas.img_type_tbl[i] = 0;
        }
        for (int i = 0; i < 15; i++)
        {
            this.scr_keep_msg[i] = string.Empty;
            this.scr_keep_name_idx[i] = -1;
        }
        talveliaCanvas.scr_keep_msg_idx = 0;
        // Clearing intFlg lets the next call to run enter its frame loop.
        talveliaCanvas.intFlg = (talveliaCanvas._intEve = false);
        talveliaCanvas._init_flg = 1;
        talveliaCanvas.item_chk_cnt = 1;
        talveliaCanvas.map_reload_flg = 0;
        talveliaCanvas.draw_tex_scale = 100;
        talveliaCanvas.enco_chk_flg = 0;
        keep_data_chk_start = 0;
        talveliaCanvas.gage_disp_flg = 0;
        talveliaCanvas.sbar_u_on = (talveliaCanvas.sbar_d_on = false);
        talveliaCanvas.map_op_del_flg = false;
        talveliaCanvas.back_draw_cnt = 0;
        talveliaCanvas.opt_ver_draw_flg = 0;
        news_window_init();
        talveliaCanvas.skip_soft = 0;
        // japan defaults to true and is then set from Unity's system language; it stays true only
        // when that language is Japanese.
        talveliaCanvas.japan = true;
        if (UnityEngine.Application.systemLanguage.ToString() == "Japanese")
        {
            talveliaCanvas.japan = true;
        }
        else
        {
            talveliaCanvas.japan = false;
        }
        talveliaCanvas.game_init_flg = 1;
        this.gamPhaMem = 0;
        talveliaCanvas.debIdx = 0;
        talveliaCanvas.debExpFlg = 0;
        talveliaCanvas.debSklExpFlg = 0;
        talveliaCanvas.debBtlFlg = 0;
        talveliaCanvas.debGldNum = 0;
        this.debComIdx = 0;
        talveliaCanvas.debRituMax = 1;
        // In debug mode the debug cursor and value fields get a fuller reset. The debRituMax and
        // debBtlFlg values set here match those set just above.
        if (IApplication.DebugMode())
        {
            talveliaCanvas.high_spd_mode = false;
            this.gamPhaMem = 0;
            talveliaCanvas.debIdx = 0;
            talveliaCanvas.debIdxSta = 0;
            talveliaCanvas.debFlgIdx = 0;
            talveliaCanvas.debFlgDat = 0;
            talveliaCanvas.debHenIdx = 0;
            talveliaCanvas.debHenDat = 0;
            talveliaCanvas.debItmIdx = 0;
            talveliaCanvas.debItmDat = 0;
            talveliaCanvas.debPosFlg = 0;
            talveliaCanvas.debAtrFlg = 0;
            talveliaCanvas.debBtlFlg = 0;
            this.debBtlNum = -1;
            talveliaCanvas.debSklAll = 1;
            talveliaCanvas.debSndNo = 0;
            talveliaCanvas.debBgmBkNo = 0;
            talveliaCanvas.debMapIdx = 0;
            talveliaCanvas.debMapNum = 0;
            talveliaCanvas.debPlaNum = 0;
            talveliaCanvas.debMapWorp = 0;
            this.debMapX = 0;
            this.debMapY = 0;
            talveliaCanvas.debRituMax = 1;
            talveliaCanvas.debGGldDat = 0;
            talveliaCanvas.debDnp = 0;
            talveliaCanvas.debEneSklFlg = 0;
        }
    }
    /// <summary>
    /// A zero or negative num only yields; otherwise it sleeps for num, and any exception is
    /// ignored.
    /// </summary>
    private static void sleep(int num)
    {
        if (num <= 0)
        {
            Thread.@yield();
        }
        else
        {
            try
            {
                Thread.sleep((long)num);
            }
            catch (Exception)
            {
            }
        }
    }
    /// <summary>
    /// Frame loop that never returns once entered; intFlg makes any later call return at once. Each
    /// pass runs paint_exec(0) and then sleeps for the rest of sync_time, so with sync_time 90 and
    /// a 30 ms paint it sleeps 60. An exception thrown in a frame is swallowed and the loop
    /// continues.
    /// </summary>
    public void run()
    {
        if (!talveliaCanvas.intFlg)
        {
            talveliaCanvas.intFlg = true;
            while (true)
            {
                try
                {
                    long tickCount = (long)Environment.TickCount;
                    paint_exec(0);
                    tickCount = (long)Environment.TickCount - tickCount;
                    // A pending msg_skip_flg counts the frame as already full length, so the frame
                    // only yields and does not sleep. The flag is cleared, so just one frame is
                    // shortened.
                    if (talveliaCanvas.msg_skip_flg)
                    {
                        tickCount = talveliaCanvas.sync_time;
                        Thread.@yield();
                        talveliaCanvas.msg_skip_flg = false;
                    }
                    if (tickCount < (long)talveliaCanvas.sync_time)
                    {
                        try
                        {
                            Thread.sleep((long)(talveliaCanvas.sync_time - tickCount));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
    /// <summary>
    /// Drives the kakin_req_flg phases around normal painting. Any phase other than KakinReqPhaNull
    /// first fills the screen with color 0. In the wait phase it returns each frame until
    /// Binding.priritec_point_dialog() gives -1. It then applies the value from
    /// user_priritec_point_add_get, ends the plugin and falls through to normal painting in the
    /// same call.
    /// </summary>
    public void paint_exec(int mode)
    {
        if (talveliaCanvas.kakin_req_flg != talveliaCanvas.KakinReqPhaNull)
        {
            talveliaCanvas.setColor(0);
            talveliaCanvas.fillRect(0, 0, talveliaCanvas.SCREEN_WIDTH, 
            talveliaCanvas.SCREEN_HEIGHT);
        }
        if (talveliaCanvas.kakin_req_flg == talveliaCanvas.KakinReqPhaPointWait)
        {
            if (Binding.priritec_point_dialog() != -1)
            {
                return;
            }
            kakin_point_set(Binding.user_priritec_point_add_get());
            Binding.priritec_plugin_end();
            talveliaCanvas.kakin_req_flg = talveliaCanvas.KakinReqPhaNull;
        }
        if (talveliaCanvas.kakin_req_flg == talveliaCanvas.KakinReqPhaNull || talveliaCanvas.kakin_ans_flg != 
        0 || talveliaCanvas.kakin_cancel_flg != 0)
        {
            talveliaCanvas.lastGameTime = Environment.TickCount;
            // The first frame only creates the 2D and 3D graphics and paints nothing.
            if (talveliaCanvas.off == null)
            {
                talveliaCanvas.off = Java.Graphics.getGraphics();
                talveliaCanvas.off3d = Graphics3D.getGraphics(null);
            }
            else
            {
                // mode 0 paints into off unless paint_flg shows a paint is already running. Other
                // modes set paint_flg around paint_prg(null) to block reentry. They also turn a
                // ret_title of 2, set by paint_prg's pause path, into 1 with a full-screen fill.
                if (mode == 0)
                {
                    if (talveliaCanvas.paint_flg != 0)
                    {
                        return;
                    }
                    talveliaCanvas.paint_flg = 0;
                    paint_prg(talveliaCanvas.off);
                }
                else
                {
                    if (talveliaCanvas.paint_flg == 0)
                    {
                        if (talveliaCanvas.ret_title == 2)
                        {
                            talveliaCanvas.ret_title = 1;
                            talveliaCanvas.setColor(0);
                            talveliaCanvas.fillRect(0, 0, 
                            talveliaCanvas.SCREEN_WIDTH, 
                            talveliaCanvas.SCREEN_HEIGHT);
                        }
                        talveliaCanvas.paint_flg = 1;
                        paint_prg(null);
                        talveliaCanvas.paint_flg = 0;
                    }
                }
            }
        }
        else
        {
            // A buy or check request moves to the wait phase before the plugin call starts, so the
            // following frames poll the dialog. Any other phase reaching this branch ends the
            // plugin and resets to KakinReqPhaNull.
            if (talveliaCanvas.kakin_req_flg == talveliaCanvas.KakinReqPhaPointBuy)
            {
                talveliaCanvas.kakin_req_flg = talveliaCanvas.KakinReqPhaPointWait;
                Binding.priritec_plugin_init();
                Binding.priritec_point_buy();
            }
            else
            {
                if (talveliaCanvas.kakin_req_flg == talveliaCanvas.KakinReqPhaPointChk)
                {
                    talveliaCanvas.kakin_req_flg = talveliaCanvas.KakinReqPhaPointWait;
                    Binding.priritec_plugin_init();
                    Binding.priritec_point_chk();
                }
                else
                {
                    if (talveliaCanvas.kakin_req_flg != talveliaCanvas.KakinReqPhaNull)
                    {
                        Binding.priritec_plugin_end();
                        talveliaCanvas.kakin_req_flg = talveliaCanvas.KakinReqPhaNull;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Draws nothing; frames are drawn through paint_exec and paint_prg.
    /// </summary>
    public void paint(Java.Graphics g)
    {
    }
    /// <summary>
    /// Per-frame entry that first sets the keypad and touch-effect display, then handles a pause or
    /// missing graphics, then requires _init_flg. It draws the gauge when no dialog is open, and
    /// otherwise calls paint_sub. A non-null g replaces off.
    /// </summary>
    public void paint_prg(Java.Graphics g)
    {
        talveliaCanvas.sbar_anim_move_sw = false;
        // Keypad mode 0 applies while any of these conditions hold. key_disp_wait_cnt counts down
        // by one per frame and is reloaded to 5 while get_res_mode is set. Unless bAppEndDlg is
        // set, mode 0 therefore lasts up to five frames after get_res_mode returns to zero.
        if (talveliaCanvas.sys_save[12] == 0 || this.isXperiaPlay || 
        !this.bAppEndDlg && (talveliaCanvas.key_disp_wait_cnt > 0 || 
        talveliaCanvas.get_res_mode != 0 || talveliaCanvas.gamPha <= 7 || 
        talveliaCanvas.back_draw_cnt > 0))
        {
            KeyPad.KeyPad.SetKeypadDisp(0);
            if (talveliaCanvas.key_disp_wait_cnt > 0)
            {
                talveliaCanvas.key_disp_wait_cnt--;
            }
            else
            {
                talveliaCanvas.key_disp_wait_cnt = 0;
                if (talveliaCanvas.get_res_mode != 0)
                {
                    talveliaCanvas.key_disp_wait_cnt = 5;
                }
            }
        }
        else
        {
            // Otherwise the keypad uses mode 1 when the end dialog is up or, with efe_draw_flg at
            // 0, the phase and script checks pass; all remaining cases use mode 2.
            if (this.bAppEndDlg || (talveliaCanvas.efe_draw_flg == 0 && 
            ((talveliaCanvas.gamPha != 50 && talveliaCanvas.gamPha != 51 && 
            ((!talveliaCanvas.Scr_lock_chk() && talveliaCanvas.scr_msg_wait == 0) || 
            (talveliaCanvas.scr_msg_wait == 2 || talveliaCanvas.gamPha != 13))) 
            || talveliaCanvas.scr_hensu[247] == 5)))
            {
                KeyPad.KeyPad.SetKeypadDisp(1);
            }
            else
            {
                KeyPad.KeyPad.SetKeypadDisp(2);
            }
        }
        // The touch effect shows only when sys_save[2] is nonzero and gamPha is at least 5.
        if (talveliaCanvas.sys_save[2] == 0 || talveliaCanvas.gamPha < 5)
        {
            KeyPad.KeyPad.SetTouchEffectDisp(false);
        }
        else
        {
            KeyPad.KeyPad.SetTouchEffectDisp(true);
        }
        // Pause handling sets the redraw and key-wait flags, calls bgm_req(-1) unless gamPha is
        // 46, and clears pause_flg. If a title return, gauge or dialog is pending, it returns
        // without filling the screen, turning a nonzero ret_title into 2 for paint_exec. Otherwise
        // the frame is only a full-screen fill with color 0.
        if (talveliaCanvas.off == null || talveliaCanvas.pause_flg != 0)
        {
            talveliaCanvas.map_rewrite_flg = 1;
            btl_pause_flg = 1;
            talveliaCanvas.ply_stat_draw_flg = 1;
            talveliaCanvas.joy_wait = 5;
            talveliaCanvas.key_pause_flg = 1;
            suspendTime = 0L;
            talveliaCanvas.jingle_num = 0;
            if (talveliaCanvas.gamPha != 46)
            {
                bgm_req(-1);
            }
            talveliaCanvas.pause_flg = 0;
            vib_time_set(talveliaCanvas.STATUS_KCHECK_NOCHECK);
            if (talveliaCanvas.ret_title != 0 || talveliaCanvas.draw_gage_flg != 
            0 || talveliaCanvas.dialogFlg != 0)
            {
                if (talveliaCanvas.ret_title != 0)
                {
                    talveliaCanvas.ret_title = 2;
                }
                return;
            }
            if (g != null)
            {
                talveliaCanvas.off = g;
            }
            talveliaCanvas.setColor(0);
            talveliaCanvas.fillRect(0, 0, talveliaCanvas.SCREEN_WIDTH, 
            talveliaCanvas.SCREEN_HEIGHT);
            return;
        }
        else
        {
            if (g != null)
            {
                talveliaCanvas.off = g;
            }
        }
        if (talveliaCanvas._init_flg == 0)
        {
            return;
        }
        int dialogFlg = talveliaCanvas.dialogFlg;
        // The gauge takes over the whole frame only when no dialog is open.
        if (talveliaCanvas.dialogFlg == 0 && talveliaCanvas.draw_gage_flg != 0)
        {
            draw_gage(this.draw_gage_len);
            return;
        }
        // paint_sub_flg stays 1 while paint_sub runs, so a nested paint_prg call skips it.
        if (talveliaCanvas.paint_sub_flg == 0)
        {
            talveliaCanvas.paint_sub_flg = 1;
            paint_sub();
            talveliaCanvas.paint_sub_flg = 0;
        }
    }
}

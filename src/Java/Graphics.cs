/*
 * Provides a Java-style drawing API on top of Unity's GL class, where draw calls are queued rather
 * than drawn at once. Draw calls on the shared instance build RenderObject subclasses. Each one
 * captures the current colour, a shared material and the shared clip rectangle, and is appended to
 * a static list. renderPrimitives does the same for 3D primitive arrays, first converting them to
 * four-vertex groups with UVs and colours. Flush walks the list in order, restarting the GL.QUADS
 * block whenever the material or colour changes, and then empties it. A frame runs
 * OpenGLViewStart, then draw calls, then OpenGLViewEnd, and all of these depend on Pause(0) having
 * loaded the font, materials and list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Java
{
    /// <summary>
    /// Most state is static and shared by every caller; only m_flipMode and m_color belong to the
    /// instance, and getGraphics hands out the same instance each time.
    /// </summary>
    public class Graphics
    {
        /// <summary>
        /// Flip modes are plain numbers from 0 to 7; setFlipMode stores them without checking the
        /// range.
        /// </summary>
        public const int FLIP_NONE = 0;
        public const int FLIP_HORIZONTAL = 1;
        public const int FLIP_VERTICAL = 2;
        public const int FLIP_ROTATE = 3;
        public const int FLIP_ROTATE_LEFT = 4;
        public const int FLIP_ROTATE_RIGHT = 5;
        public const int FLIP_ROTATE_RIGHT_HORIZONTAL = 6;
        public const int FLIP_ROTATE_RIGHT_VERTICAL = 7;

        /// <summary>
        /// Colour indexes 0 to 15 that getColorOfName turns into 24-bit RGB values.
        /// </summary>
        public const int BLACK = 0;
        public const int BLUE = 1;
        public const int LIME = 2;
        public const int AQUA = 3;
        public const int RED = 4;
        public const int FUCHSIA = 5;
        public const int YELLOW = 6;
        public const int WHITE = 7;
        public const int GRAY = 8;
        public const int NAVY = 9;
        public const int GREEN = 10;
        public const int TEAL = 11;
        public const int MAROON = 12;
        public const int PURPLE = 13;
        public const int OLIVE = 14;
        public const int SILVER = 15;

        public readonly int KEY_RELEASED_EVENT = 0X1;//共有フィールド
        /// <summary>
        /// Has no initializer and is not set in the constructor, so it keeps the default value 0.
        /// </summary>
        public readonly int KEY_PRESSED_EVENT;//共有フィールド

        /// <summary>
        /// Fixed sizes that do not depend on the display; only the game font size below can be
        /// changed at run time.
        /// </summary>
        public static float GetBaseFontSize()
        {
            return (23);
        }
        public static float GetLabelFontSize()
        {
            return (36);
        }

        /// <summary>
        /// Read by drawString and by the FPS text in OpenGLViewEnd, where it is truncated to int,
        /// so 32.5 would draw at 32.
        /// </summary>
        private static float gameFontSize = 32.0f;
        public static void SetGameFontSize(float size)
        {
	        gameFontSize = size;
        }
	    public static float GetGameFontSize()
        {
	        return gameFontSize;
        }

        /// <summary>
        /// Returns the static material, so it is null after Pause with a mode other than 0 until
        /// Pause(0) runs again.
        /// </summary>
        public UnityEngine.Material getMaterial()
        {
            return m_colorMat;
        }
        public UnityEngine.Material getMaterialAdd()
        {
            return m_colorMatAdd;
        }

        /// <summary>
        /// The rectangle is static, so this returns the clip most recently set by any caller
        /// through setClip or OpenGLViewStart.
        /// </summary>
        public UnityEngine.Rect getClipRect()
        {
            return m_clipRect;
        } 

        /// <summary>
        /// Creates the instance on first use; its constructor runs Pause(0), so the first call also
        /// loads the font and materials and creates the render queue.
        /// </summary>
        public static Graphics getGraphics()
        {
            if (m_instance == null)
            {
                m_instance = new Graphics();
            }
            return m_instance;
        }

        /// <summary>
        /// Length in seconds of the window over which Update averages the frame rate.
        /// </summary>
        const float INTERVAL = 0.5f;
        /// <summary>
        /// Protected so callers go through getGraphics; calling Pause(0) here makes sure the
        /// resources and the queue exist before the first draw.
        /// </summary>
        protected Graphics() 
        {
            Pause(0);
        }

        private static Graphics m_instance;
        /// <summary>
        /// These static materials are dropped and recreated by Pause, so objects queued before a
        /// Pause still hold the old material references.
        /// </summary>
        public static Material m_texMat;
        public static UnityEngine.Font	m_font;
        public static UnityEngine.Material m_fontMat;
        public static UnityEngine.Material	m_colorMat;
        public static UnityEngine.Material m_colorMatAdd = null;
        public static UnityEngine.Material m_colorMatSub = null;
        static UnityEngine.Color Static_Color = UnityEngine.Color.white;

        /// <summary>
        /// Stored by setFlipMode.
        /// </summary>
        private int m_flipMode;					// image flip
        /// <summary>
        /// Static and shared by all callers; each draw call copies its current value into the
        /// render object, since Rect is a struct, so later setClip calls don't move objects already
        /// queued.
        /// </summary>
        private static UnityEngine.Rect m_clipRect;				// image of clip region
        /// <summary>
        /// Starts as opaque white and is set by the setColor overloads; the shape and text calls
        /// use it, but the image calls pass their own colour.
        /// </summary>
        private UnityEngine.Color m_color = UnityEngine.Color.white;	// color

        /// <summary>
        /// Raised by Lock and lowered by unlock, which never lets it go below zero.
        /// </summary>
        static int m_lockCount = 0;

        /// <summary>
        /// Holds the draw commands for the current frame in call order; Flush drains it and
        /// Pause(0) replaces it with a new empty list.
        /// </summary>
        static List<RenderObject> m_objectList;
        /// <summary>
        /// Every queued draw goes through here, which also resets IApplication.sys_not_flip_cnt_flg
        /// to 0; the list must already exist, so Pause(0) has to have run first.
        /// </summary>
        private static void AddRenderObject(RenderObject obj)
        {
            m_objectList.Add(obj);
            IApplication.sys_not_flip_cnt_flg = 0;
        }

        /// <summary>
        /// Draws every queued object in queue order, then clears the queue; an empty or null queue
        /// returns without touching GL.
        /// </summary>
        public static void Flush()
        {
            if(m_objectList==null||m_objectList.Count==0)
            {
                return ;
            }
            UnityEngine.Material mat = null;
            // The starting values, null material and green, only decide whether the first object
            // forces a restart; a first object with a null material and a green colour draws
            // inside the block opened below.
            UnityEngine.Color color = new UnityEngine.Color(0 , 1 , 0);
            // Loading the identity and then multiplying by an identity TRS matrix leaves the
            // model-view at identity, so objects draw with their own coordinates unchanged.
            GL.LoadIdentity();

            
            Matrix4x4 modelMatrix = GL.modelview;
            modelMatrix.SetTRS(new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 0), new Vector3(1, 1, 1));
            GL.MultMatrix(modelMatrix);

		    GL.Begin(GL.QUADS);
		    // Consecutive objects that share both material and colour are drawn in one GL.QUADS
		    // block; any change ends the block, sets up the new pass and opens another.
		    foreach (RenderObject obj in m_objectList)
		    {
			    if (mat != obj.getMaterial() || color != obj.getColor())
			    {
				    GL.End();
                    color = obj.getColor();
                    mat = obj.getMaterial();
				    // When the object has no material, no SetPass call is made, so the next block
				    // draws with whatever pass was last set.
				    if(mat != null) {
				        mat.mainTexture = obj.getImage();
					    // The material colour is only applied when a texture is attached; objects
					    // without an image keep the material's existing colour.
					    if (mat.mainTexture != null) {
						    mat.color = color;
					    }
                        mat.SetPass(0);
                    }
					GL.Begin(GL.QUADS);
			    }
			    // Each object emits its own vertices into the currently open block, so the order
			    // of the list is the drawing order.
			    obj.draw();
		    }
		    GL.End();

		    // Clearing after drawing means each queued object is drawn once.
		    Clear();
        }

        /// <summary>
        /// Requires the list to exist, which Pause(0) ensures.
        /// </summary>
        public static void Clear()
        {
            m_objectList.Clear();
        }

        /// <summary>
        /// Frame-rate bookkeeping that Update fills in and OpenGLViewEnd displays.
        /// </summary>
        private static int frame = 0;
        private static float frameRate = 0;
        static float oldTime = 0;
        /// <summary>
        /// Releases the shared font and materials and, when mode is 0, loads them again and starts
        /// a new empty queue; any other mode leaves them all null.
        /// </summary>
        public static void Pause(int mode)
        {
			// Dropping the references first lets the asset unload and garbage collection below
			// reclaim the old font and materials.
			if(m_font!=null)
            {
				m_font=null;
            }
            if (m_colorMat != null)
            {
                m_colorMat = null;
            }
            if (m_colorMatAdd != null)
            {
                m_colorMatAdd = null;
            }
            if (m_colorMatSub != null)
            {
                m_colorMatSub = null;
            }
			if(m_fontMat!=null)
            {
                m_fontMat = null;
            }
			if(m_texMat!=null)
            {
                m_texMat = null;
            }


			// Unloads assets that are no longer referenced, then forces a garbage collection and
			// waits for finalizers, so the release takes effect before anything is reloaded.
			Resources.UnloadUnusedAssets ();
			System.GC.Collect () ;
			System.GC.WaitForPendingFinalizers ();
			  
			// Blocks the calling thread for GREEN, that is 10, milliseconds.
			System.Threading.Thread.Sleep (GREEN) ;


            // The Resources paths must exist in the project; a failed load or cast leaves the
            // field null or the material without a shader.
            if (mode == 0)
            {

                m_font = Resources.Load("Font/migu-2m-bold") as UnityEngine.Font;

                m_colorMat = new UnityEngine.Material(Resources.Load("Shader/Text") as Shader);
                m_colorMatAdd = new UnityEngine.Material(Resources.Load("Shader/Additive") as Shader);
                m_colorMatSub = new UnityEngine.Material(Resources.Load("Shader/Subtract") as Shader);
                m_fontMat = new UnityEngine.Material(UnityEngine.Shader.Find("GUI/Text Shader"));
                m_fontMat = new UnityEngine.Material(UnityEngine.Shader.Find("GUI/Text Shader"));

                m_texMat = new UnityEngine.Material(Resources.Load("Shader/VertexLit") as Shader);

                // Queued objects from before the Pause are discarded along with the old list.
                m_objectList = new List<RenderObject>();
            }

        }

        /// <summary>
        /// Like every other member here that only calls Log.incompletion, this changes no state;
        /// clipping is controlled through setClip.
        /// </summary>
        public void clearClip()
        {
            Log.incompletion("clearClip.");
        }

        public void clearRect(int x, int y, int width, int height)
        {
            Log.incompletion("clearRect.");
        }

        public void clipRect(int x, int y, int width, int height)
        {
            Log.incompletion("clipRect.");
        }

        public Graphics copy()
        {
            Log.incompletion("copy.");
            return null;
        }

        public void copyArea(int x, int y, int width, int height, int dx, int dy)
        {
            Log.incompletion("copyArea.");
        }

        public void dispose()
        {
            Log.incompletion("dispose.");
        }

        /// <summary>
        /// Outline and filled arcs both use the flat colour material and the current colour and
        /// clip.
        /// </summary>
        public void drawArc(int x, int y, int width, int height, int startAngle, int arcAngle)
        {
            RenderObjectArc obj = new RenderObjectArc(x, y, width, height, startAngle, arcAngle, m_colorMat, m_color);
            obj.setClip(m_clipRect);
            AddRenderObject(obj);
 	    }

        public void drawChars(char[] data, int x, int y, int off, int len)
        {
            Log.incompletion("drawChars.");
        }

        /// <summary>
        /// A null image returns quietly; any other image is only logged and nothing is drawn.
        /// </summary>
        public void drawImage(Image image, int[] matrix)
        {
            if (image == null)
            {
                return ;
            }
            Log.incompletion("drawImage.");
        }

        public void drawImage(Image image, int[] matrix, int sx, int sy, int width, int height)
        {
            if(image == null)
            {
                return ;
            }
			Log.incompletion("drawImage.");
		}

        /// <summary>
        /// Draws the whole image at its natural size with its default margins.
        /// </summary>
        public void drawImage(Image image, int x, int y, bool rev_sw = false)
        {
            if (image == null)
            {
                Log.debug("image null");
                return ;
            }

            // Images are tinted opaque white here, so the colour set through setColor has no
            // effect on them.
            UnityEngine.Color col = UnityEngine.Color.white;
            RenderObjectImage obj = new RenderObjectImage(image, x, y, m_colorMat, col, IApplication.tex_margin);
            // rev_sw = true asks the render object to mirror the image through setReverse.
            if (rev_sw == true) {
                obj.setReverse();
            }
            obj.setClip(m_clipRect);
            AddRenderObject(obj);
        }

        public void drawImage(Image image, int x, int y, float scale)
        {
            drawImage(image, x, y, scale, scale, true);
        }

        public void drawImage(Image image, int x, int y, float scale_x, float scale_y)
        {
            drawImage(image, x, y, scale_x, scale_y, true);
        }
        
        /// <summary>
        /// Applies the same IApplication.tex_margin to all four sides before delegating.
        /// </summary>
        public void drawImage(Image image, int x, int y, float scale_x, float scale_y, bool clip_sw) 
        {
            drawImage(image, x, y, scale_x, scale_y, clip_sw, IApplication.tex_margin, IApplication.tex_margin, IApplication.tex_margin, IApplication.tex_margin);
        }


        /// <summary>
        /// The constructor receives tex_margin, but setMargin then replaces it with the four given
        /// margins; clip_sw = false asks the object to skip clipping through setClipSw.
        /// </summary>
        public void drawImage(Image image, int x, int y, float scale_x, float scale_y, bool clip_sw, float _margin_left, float _margin_right, float _margin_top, float _margin_bottom) 
        {
            if (image == null)
            {
                Log.debug("image null");
                return ;
            }
            UnityEngine.Color col = UnityEngine.Color.white;

            RenderObjectImage obj = new RenderObjectImage(image, (int)x, (int)y, m_colorMat, col, IApplication.tex_margin);
            obj.setScale(scale_x, scale_y);
            obj.setClip(m_clipRect);
            obj.setClipSw(clip_sw);

            // Margins are passed in left, right, top, bottom order, which matches this method's
            // parameters.
            obj.setMargin(_margin_left, _margin_right, _margin_top, _margin_bottom);

            AddRenderObject(obj);
        }


        /// <summary>
        /// Copies the source rectangle (sx, sy, width, height) of the image to (dx, dy) with a
        /// white tint and no scaling.
        /// </summary>
        public void drawImage(Image image, int dx, int dy, int sx, int sy, int width, int height)
        {
             
            UnityEngine.Color col = UnityEngine.Color.white;
			drawImage(image, dx, dy, sx, sy, width, height, col);
        }

        /// <summary>
        /// Unlike the other rectangle overloads, this one sets no scale, trans or clip_sw on the
        /// object.
        /// </summary>
        public void drawImage(Image image, int dx, int dy, int sx, int sy, int width, int height, UnityEngine.Color col )
        {
            if (image == null)
            {
                Log.debug("image null");
                return ;
            }

            RenderObjectImageRect obj = new RenderObjectImageRect(image, dx, dy, sx, sy, width, height, m_colorMat, col, IApplication.tex_margin);
            obj.setClip(m_clipRect);
            AddRenderObject(obj);
        }


        /// <summary>
        /// The scaled overloads all end in the full overload below with trans 0 and clip_sw true
        /// unless the caller supplies them.
        /// </summary>
        public void drawImage(Image image, int dx, int dy, int sx, int sy, int width, int height, float scale) 
        {
            UnityEngine.Color col = UnityEngine.Color.white;
            drawImage(image, dx, dy, sx, sy, width, height, scale, scale, col, 0, true);
        }

        public void drawImage(Image image, int dx, int dy, int sx, int sy, int width, int height, float scale_x, float scale_y) 
        {
            UnityEngine.Color col = UnityEngine.Color.white;
			drawImage(image, dx, dy, sx, sy, width, height, scale_x, scale_y, col, 0, true);
		}

        public void drawImage(Image image, int dx, int dy, int sx, int sy, int width, int height, float scale_x, float scale_y, UnityEngine.Color col) 
        {
			drawImage(image, dx, dy, sx, sy, width, height, scale_x, scale_y, col, 0, true);
		}

        public void drawImage(Image image, int dx, int dy, int sx, int sy, int width, int height, float scale_x, float scale_y, UnityEngine.Color col, int trans) 
        {
			drawImage(image, dx, dy, sx, sy, width, height, scale_x, scale_y, col, trans, true);
		}


        /// <summary>
        /// Sets scale, clip, trans and the clip switch on one rectangle object; a null image is
        /// logged and skipped.
        /// </summary>
        public void drawImage(Image image, int dx, int dy, int sx, int sy, int width, int height, float scale_x, float scale_y, UnityEngine.Color col, int trans, bool clip_sw) 
        {
            if (image == null)
            {
                Log.debug("image null");

                return ;
            }

            RenderObjectImageRect obj = new RenderObjectImageRect(image, dx, dy, sx, sy, width, height, m_colorMat, col, IApplication.tex_margin);
            obj.setScale(scale_x, scale_y);
            obj.setClip(m_clipRect);
            obj.setTrans(trans);
            obj.setClipSw(clip_sw);
            AddRenderObject(obj);
 	    }

        public void drawImageMap(ImageMap map, int x, int y)
        {
            if (map == null)
            {
                return ;
            }
			Log.incompletion("drawImageMap.");
	    }

        /// <summary>
        /// Lines are queued with the current colour and clip; perfectly vertical or horizontal
        /// lines are lengthened by one along their own axis.
        /// </summary>
        public void drawLine(int x1, int y1, int x2, int y2)
        {
            RenderObjectLine obj;
            // The vertical test comes first, so a single point such as (5,5)-(5,5) becomes
            // (5,5)-(5,6); a line (0,0)-(0,10) becomes (0,0)-(0,11).
            if (x1 == x2)
            {
                obj = new RenderObjectLine(x1, y1, x2, y2 + 1, m_colorMat, m_color);

            }
            else if (y1 == y2)
            {
                obj = new RenderObjectLine(x1, y1, x2 + 1, y2, m_colorMat, m_color);
            }
            else
            {
                obj = new RenderObjectLine(x1, y1, x2, y2, m_colorMat, m_color);
            }
            obj.setClip(m_clipRect);
            AddRenderObject(obj);
        }

        /// <summary>
        /// Both gradient calls take colours as 0xRRGGBB ints and draw at full alpha with the flat
        /// colour material; they differ only in the order of the colour arguments, c1,c1,c2,c2 here
        /// and c1,c2,c1,c2 in drawGradationV.
        /// </summary>
        public void drawGradation(int x, int y, int w, int h, int col1, int col2)
        {
            // Splitting into channels and repacking keeps only the low 24 bits, so 0xFF112233
            // becomes 0x112233.
            int c1 = getColorOfRGB((col1 >> 16) & 255, (col1 >> 8) & 255, col1 & 255);
            int c2 = getColorOfRGB((col2 >> 16) & 255, (col2 >> 8) & 255, col2 & 255);
            RenderObjectFillGradation obj = new RenderObjectFillGradation(x, y, w, h, c1, c1, c2, c2, 255, m_colorMat);
            AddRenderObject(obj);
        }

        /// <summary>
        /// Uses the colour order c1,c2,c1,c2 for the four colour arguments.
        /// </summary>
        public void drawGradationV(int x, int y, int w, int h, int col1, int col2)
        {
            int c1 = getColorOfRGB((col1 >> 16) & 255, (col1 >> 8) & 255, col1 & 255);
            int c2 = getColorOfRGB((col2 >> 16) & 255, (col2 >> 8) & 255, col2 & 255);
            RenderObjectFillGradation obj = new RenderObjectFillGradation(x, y, w, h, c1, c2, c1, c2, 255, m_colorMat);
            AddRenderObject(obj);
        }

        /// <summary>
        /// Builds exactly the same object as drawGradation, taking the colours the same way.
        /// </summary>
        public void fillRectGradationY(int x, int y, int w, int h, int col1, int col2, int dankai)
        {
            int c1 = getColorOfRGB((col1 >> 16) & 255, (col1 >> 8) & 255, col1 & 255);
            int c2 = getColorOfRGB((col2 >> 16) & 255, (col2 >> 8) & 255, col2 & 255);
            RenderObjectFillGradation obj = new RenderObjectFillGradation(x, y, w, h, c1, c1, c2, c2, 255, m_colorMat);
            AddRenderObject(obj);
        }

        public void fillGradation(int x, int y, int w, int h, int col1, int col2)
        {
            int c1 = getColorOfRGB((col1 >> 16) & 255, (col1 >> 8) & 255, col1 & 255);
            int c2 = getColorOfRGB((col2 >> 16) & 255, (col2 >> 8) & 255, col2 & 255);
            RenderObjectFillGradation obj = new RenderObjectFillGradation(x, y, w, h, c1, c1, c2, c2, 255, m_colorMat);
            AddRenderObject(obj);
        }

        /// <summary>
        /// With n points this sends 4(n-1) vertices; three points send eight.
        /// </summary>
        public void drawPolyline(int[] xPoints, int[] yPoints, int nPoints)
        {

            // Writes vertices straight to GL without queuing, so it only has an effect when called
            // inside an open GL.Begin block. Each pair of consecutive points forms one segment, so
            // the arrays need at least nPoints entries.
            for (int i = 0; i < nPoints - 1; i++)
            {
                // Each segment is sent as a, b, b, a, so inside a quads block it forms a
                // four-vertex group with zero area.
                GL.Vertex3(xPoints[(0 + i)], yPoints[(0 + i)], 0);
                GL.Vertex3(xPoints[(1 + i)], yPoints[(1 + i)], 0);
                GL.Vertex3(xPoints[(1 + i)], yPoints[(1 + i)], 0);
                GL.Vertex3(xPoints[(0 + i)], yPoints[(0 + i)], 0);
            }
        }

        public void drawPolyline(int[] xPoints, int[] yPoints, int offset, int count)
        {
            Log.incompletion("drawPolyline.");
        }

        /// <summary>
        /// The float overloads truncate toward zero, so 10.9 becomes 10 and -0.5 becomes 0.
        /// </summary>
        public void drawRect(float x, float y, float width, float height)
        {
            drawRect((int)x, (int)y, (int)width, (int)height);
        }

        public void drawRect(int x, int y, int width, int height)
        {
            RenderObjectRect obj = new RenderObjectRect(x, y, width, height, m_colorMat, m_color);
            obj.setClip(m_clipRect);
            AddRenderObject(obj);
        }

        public void drawScaledImage(Image image, int dx, int dy, int width, int height, int sx, int sy, int swidth, int sheight) 
        {
            Log.incompletion("drawScaledImage.");
        }

        public void drawSpriteSet(SpriteSet sprites)
        {
            Log.incompletion("drawSpriteSet.");
        }

        public void drawSpriteSet(SpriteSet sprites, int offset, int count)
        {
            Log.incompletion("drawSpriteSet.");
        }

        /// <summary>
        /// Text uses the shared font and font material at the current game font size, in the
        /// current colour and clip.
        /// </summary>
        public void drawString(string str, int x, int y)
        {
			// The position is nudged by one pixel right and three down before queuing, so callers
			// pass the unshifted point.
			x+=1;
			y+=3;
			RenderObjectString render = new RenderObjectString(str, x, y, m_font, m_fontMat, (int)GetGameFontSize(), m_color);
            render.setClip(m_clipRect);
            AddRenderObject(render);
        }

        public void drawString(XString xStr, int x, int y)
        {
            Log.incompletion("drawString.");
        }

        public void drawString(XString xStr, int x, int y, int off, int len)
        {
            Log.incompletion("drawString.");
        }

        /// <summary>
        /// Queues a filled arc using the current colour and the shared clip.
        /// </summary>
        public void fillArc(int x, int y, int width, int height, int startAngle, int arcAngle)
        {
            RenderObjectFillArc obj = new RenderObjectFillArc(x, y, width, height, startAngle, arcAngle, m_colorMat, m_color);
            obj.setClip(m_clipRect);
            AddRenderObject(obj);
        }

        /// <summary>
        /// Logs an incompletion message, then, like drawPolyline, sends vertices straight to GL; it
        /// runs nPoints/3 times and uses points i, i+1, i+1 and i+2, so six points send points
        /// 0,1,1,2 and then 1,2,2,3.
        /// </summary>
        public void fillPolygon(int[] xPoints, int[] yPoints, int nPoints)
        {
            Log.incompletion("fillPolygon.");
            for (int i = 0; i < nPoints / 3; i++)
            {
                GL.Vertex3(xPoints[i], yPoints[i], 0);
                GL.Vertex3(xPoints[i + 1], yPoints[i + 1], 0);
                GL.Vertex3(xPoints[i + 1], yPoints[i + 1], 0);
                GL.Vertex3(xPoints[i + 2], yPoints[i + 2], 0);
            }
        }

        public void fillPolygon(int[] xPoints, int[] yPoints, int offset, int count)
        {
            Log.incompletion("fillPolygon.");
        }

        public void fillRect(float x, float y, float width, float height)
        {
            fillRect((int)x, (int)y, (int)width, (int)height);
        }

        /// <summary>
        /// Queues a solid rectangle in the current colour, clipped to the shared clip rectangle.
        /// </summary>
        public void fillRect(int x, int y, int width, int height)
        {
	        RenderObjectFillRect obj = new RenderObjectFillRect(x, y, width, height, m_colorMat, m_color);
	        obj.setClip(m_clipRect);
	        AddRenderObject(obj);
        }

        /// <summary>
        /// Keeps the RGB of col and picks alpha from the blend mode: 32 gives 0.5, while 0, 16, 64
        /// and 128 give 1. Any other mode returns the default Color, so the result is fully
        /// transparent black; mode 8 with red gives (0,0,0,0).
        /// </summary>
        public static UnityEngine.Color getBlendColor(int mode, UnityEngine.Color col)
        {
            UnityEngine.Color c = new UnityEngine.Color();
            if (mode == 64)
            {
                c.r = col.r;
                c.g = col.g;
                c.b = col.b;
                c.a = 1.0f;
            }
            else if (mode == 32)
            {
                c.r = col.r;
                c.g = col.g;
                c.b = col.b;
                c.a = 0.5f;
            }
            else if (mode == 0)
            {
                c.r = col.r;
                c.g = col.g;
                c.b = col.b;
                c.a = 1.0f;
            }
            else if (mode == 128)
            {
                c.r = col.r;
                c.g = col.g;
                c.b = col.b;
                c.a = 1.0f;
            }
            else if (mode == 16)
            {
                c.r = col.r;
                c.g = col.g;
                c.b = col.b;
                c.a = 1.0f;
            }
            return c;
        }

        /// <summary>
        /// Turns a PrimitiveArray into Unity vertex, UV and colour arrays with four output vertices
        /// for each primitive, chooses a material from attr, and queues one object for all of it.
        /// Point, line and triangle data become flat-coloured geometry, and quads can also carry
        /// texture coordinates and a texture.
        /// </summary>
        public static void renderPrimitives(PrimitiveArray primitives, int attr, bool enableTrans, Texture texture)
        {
            Texture t = texture;
            int[] vertexArray = primitives.getVertexArray();
            int[] colorArray = primitives.getColorArray();
            int[] textureCoord = primitives.getTextureCoordArray();

            if (vertexArray == null)
            {
                return ;
            }
            // With no colour data, a single entry of 0 stands in, so the primitives are tinted
            // black at the alpha that getBlendColor picks for attr.
            if (colorArray == null)
            {
                colorArray = new int[1];
                colorArray[0x0] = 0x0;
            }

            // Output arrays are first sized to the raw int count, which has three ints per vertex,
            // so there is more room than four slots per primitive need; the point branch resizes
            // its arrays below.
            int arrayUseSize = vertexArray.Length;
            Vector3[] vertices = new Vector3[arrayUseSize];
            Vector2[] uvs = new Vector2[arrayUseSize];
            Color[] colors = new Color[arrayUseSize];

            // The first colour entry becomes the default tint, before the branches overwrite it
            // with colours for each vertex.
            Color col = getBlendColor(attr, getIntOfColor(colorArray[0]));

            RenderObjectPrimitives obj = null;

            // Points, lines and triangles read attr by exact equality: 64 selects the additive
            // material, 128 the subtractive one, and everything else the plain colour material.
            if (primitives.getType() == Graphics3D.PRIMITIVE_POINTS)
            {
                // Points: each one becomes a small quad of four corners at distance 0.5 along the
                // diagonals, about 0.35 on each axis, around the scaled position, so the output
                // holds four vertices a point.
                vertices = new Vector3[arrayUseSize / 3 * 4];
                uvs = new Vector2[vertices.Length];
                colors = new Color[vertices.Length];
                for (int i = 0; i < arrayUseSize / 3; i++)
                {
                    uvs[i] = Vector2.zero;
                    colors[i] = col;

                    // Scaling happens before the corner offsets are added, so for a scale of 2 the
                    // point (10,20,0) is centred at (20,40,0) while its corners stay about 0.35
                    // from it.
                    Vector3 v = new Vector3(vertexArray[i * 3+0]*ViewPort.scaleSizePar(), vertexArray[i * 3+1]*ViewPort.scaleSizePar(), vertexArray[i * 3+2]*ViewPort.scaleSizePar());
                    float size = 0.5f;
                    vertices[i * 4 + 0] = v+new Vector3(-1, -1, 0).normalized * (size);
                    vertices[i * 4 + 1] = v + new Vector3(1, -1, 0).normalized * (size);
                    vertices[i * 4 + 2] = v + new Vector3(1, 1, 0).normalized * (size);
                    vertices[i * 4 + 3] = v + new Vector3(-1, 1, 0).normalized * (size);
                }
                // Each point's colour goes to its four corners, over the colours set in the loop
                // above.
                for (int i = 0; i < colors.Length && i / 4 < colorArray.Length; i++)
                {
                    colors[i] = getBlendColor(attr, getIntOfColor(colorArray[i / 4]));
                }


                if (attr == 64)
                {
                    obj = new RenderObjectPrimitives(vertices, uvs, colors, null, m_colorMatAdd);
                }
                else if (attr == 128)
                {
                    obj = new RenderObjectPrimitives(vertices, uvs, colors, null, m_colorMatSub);
                }
                else
                {
                    obj = new RenderObjectPrimitives(vertices, uvs, colors, null, m_colorMat);
                }
            }
            else if (primitives.getType() == Graphics3D.PRIMITIVE_LINES)
            {
                // Six ints make one line, its two 3D endpoints; unlike points and triangles these
                // coordinates are not multiplied by ViewPort.scaleSizePar.
                for (int i = 0; i < arrayUseSize / 6; i++)
                {
                    uvs[i] = Vector2.zero;
                    colors[i] = col;
                    Vector3 v0 = new Vector3();
                    v0.x = vertexArray[i * 6 + 0];
                    v0.y = vertexArray[i * 6 + 1];
                    v0.z = vertexArray[i * 6 + 2];
                    Vector3 v1 = new Vector3();
                    v1.x = vertexArray[i * 6 + 3];
                    v1.y = vertexArray[i * 6 + 4];
                    v1.z = vertexArray[i * 6 + 5];
                    // getLineQuads builds a width-1 quad for the segment and returns its four
                    // corners, which fill that line's four output slots.
                    Vector3[] lineVec = RenderObjectLine.getLineQuads(1, v0, v1);
                    vertices[i * 4 + 0] = lineVec[0];
                    vertices[i * 4 + 1] = lineVec[1];
                    vertices[i * 4 + 2] = lineVec[2];
                    vertices[i * 4 + 3] = lineVec[3];
                }

                // Colour entries map one to one onto output slots, so only as many slots as there
                // are colours get recoloured.
                for (int i = 0; i < colorArray.Length; i++)
                {
                    colors[i] = getBlendColor(attr, getIntOfColor(colorArray[i]));
                }

                if (attr == 64)
                {
                    obj = new RenderObjectPrimitives(vertices, uvs, colors, null, m_colorMatAdd);
                }
                else if (attr == 128)
                {
                    obj = new RenderObjectPrimitives(vertices, uvs, colors, null, m_colorMatSub);
                }
                else
                {
                    obj = new RenderObjectPrimitives(vertices, uvs, colors, null, m_colorMat);
                }
            }
            else if (primitives.getType() == Graphics3D.PRIMITIVE_TRIANGLES)
            {
                // Nine ints make one triangle; the input z values are not read, and each corner is
                // placed at z = 0 after scaling x and y.
                for (int i = 0; i < arrayUseSize / 9; i++)
                {
                    uvs[i] = Vector2.zero;
                    colors[i] = col;
                    vertices[i * 4 + 0] = new Vector3();
                    vertices[i * 4 + 1] = new Vector3();
                    vertices[i * 4 + 2] = new Vector3();
                    // Each triangle reads its own nine ints; the fourth slot of each quad is left
                    // zero.
                    vertices[i * 4 + 0].x = vertexArray[i * 9 + 0]*ViewPort.scaleSizePar();
                    vertices[i * 4 + 0].y = vertexArray[i * 9 + 1]*ViewPort.scaleSizePar();
                    vertices[i * 4 + 0].z = 0;
                    vertices[i * 4 + 1].x = vertexArray[i * 9 + 3]*ViewPort.scaleSizePar();
                    vertices[i * 4 + 1].y = vertexArray[i * 9 + 4]* ViewPort.scaleSizePar();
                    vertices[i * 4 + 1].z = 0;
                    vertices[i * 4 + 2].x = vertexArray[i * 9 + 6]*ViewPort.scaleSizePar();
                    vertices[i * 4 + 2].y = vertexArray[i * 9 + 7]*ViewPort.scaleSizePar();
                    vertices[i * 4 + 2].z = 0;
                }

                // Every entry up to colorArray.Length takes the colour of the first entry, so the
                // triangles are drawn in one colour.
                for (int i = 0; i < colorArray.Length; i++)
                {
                    colors[i] = getBlendColor(attr, getIntOfColor(colorArray[0]));
                }
                if (attr == 64)
                {
                    obj = new RenderObjectPrimitives(vertices, uvs, colors, null, m_colorMatAdd);
                }
                else if (attr == 128)
                {
                    obj = new RenderObjectPrimitives(vertices, uvs, colors, null, m_colorMatSub);
                }
                else
                {
                    obj = new RenderObjectPrimitives(vertices, uvs, colors, null, m_colorMat);
                }
            }
            else if (primitives.getType() == Graphics3D.PRIMITIVE_QUADS)
            {
                // Fills every slot with the default UV and colour first, so slots that no quad
                // writes still hold valid values.
                int vertexCount = arrayUseSize;
                for (int i = 0; i < vertexCount; i++)
                {
                    uvs[i] = Vector2.zero;
                    colors[i] = col;
                }

                // Without texture coordinates each quad's twelve ints give four corners, whose z
                // is set to 0.
                if (textureCoord == null)
                {
                    for (int i = 0; i < arrayUseSize / 12; i++)
                    {
                        // Each quad fills four consecutive slots starting at i*4 in the output
                        // arrays.
                        vertices[i * 4] = new Vector3();
                        vertices[i * 4 + 1] = new Vector3();
                        vertices[i * 4 + 2] = new Vector3();
                        vertices[i * 4 + 3] = new Vector3();
                        vertices[i * 4].x = vertexArray[i * 12 + 0];
                        vertices[i * 4].y = vertexArray[i * 12 + 1];
                        vertices[i * 4].z = 0;
                        vertices[i * 4 + 1].x = vertexArray[i * 12 + 3];
                        vertices[i * 4 + 1].y = vertexArray[i * 12 + 4];
                        vertices[i * 4 + 1].z = 0;
                        vertices[i * 4 + 2].x = vertexArray[i * 12 + 6];
                        vertices[i * 4 + 2].y = vertexArray[i * 12 + 7];
                        vertices[i * 4 + 2].z = 0;
                        vertices[i * 4 + 3].x = vertexArray[i * 12 + 9];
                        vertices[i * 4 + 3].y = vertexArray[i * 12 + 10];
                        vertices[i * 4 + 3].z = 0;
                    }
                }
                else
                {
                    // The factors stay 1 when no texture is given, so UVs keep their raw integer
                    // values and texSize stays zero.
                    float x = 1;
                    float y = 1;
                    Vector2 texSize = Vector2.zero;

                    if (t != null)
                    {
                        texSize = new Vector2(t.m_texture.width, t.m_texture.height);
                        // Texture coordinates are in texels, so multiplying by 1/width normalises
                        // them; on a 256-wide texture, 128 becomes 0.5.
                        x = 1.0f / t.m_texture.width;
                        y = 1.0f / t.m_texture.height;
                    }
                    for (int i = 0; i < arrayUseSize / 12; i++)
                    {
                        uvs[i * 4] = new Vector2() ;
                        uvs[i * 4 + 1] = new Vector2() ;
                        uvs[i * 4 + 2] = new Vector2();
                        uvs[i * 4 + 3] = new Vector2();

                        // Eight ints per quad give a (u,v) pair for each of the four corners.
                        float tc0 = textureCoord[i * 8 + 0];
                        float tc1 = textureCoord[i * 8 + 1];
                        float tc2 = textureCoord[i * 8 + 2];
                        float tc3 = textureCoord[i * 8 + 3];
                        float tc4 = textureCoord[i * 8 + 4];
                        float tc5 = textureCoord[i * 8 + 5];
                        float tc6 = textureCoord[i * 8 + 6];
                        float tc7 = textureCoord[i * 8 + 7];
                        
                        // UvOffset adjusts the pairs in place by tex_margin; it receives the
                        // corners in the order 0, 1, 3, 2, so the fourth corner's pair comes
                        // before the third's.
                        RenderObjectPrimitives.UvOffset(IApplication.tex_margin,ref tc0, ref tc1, ref tc2, ref tc3, ref tc6, ref tc7, ref tc4, ref tc5);

                        uvs[i * 4].x = tc0 * x;
                        uvs[i * 4].y = tc1 * y;
                        uvs[i * 4 + 1].x = tc2 * x;
                        uvs[i * 4 + 1].y = tc3 * y;
                        uvs[i * 4 + 2].x = tc4 * x;
                        uvs[i * 4 + 2].y = tc5 * y;
                        uvs[i * 4 + 3].x = tc6 * x;
                        uvs[i * 4 + 3].y = tc7 * y;

                        // With lighting on, the quad is tinted grey by the light intensity over
                        // 4096, so 2048 gives (0.5,0.5,0.5); with it off the quad is white, and
                        // attr bit 32 halves the alpha.
                        if (Graphics3D.m_enableLight == true)
                        {
                            float ins = Graphics3D.m_intensity / 4096.0f;
                            colors[i * 4] = new Color(ins, ins, ins);
                        }
                        else
                        {
                            colors[i * 4] = Color.white;
                            if ((attr & 32) != 0)
                            {
                                colors[i * 4].a = (0.5f);
                            }
                        }   
                        vertices[i * 4] = new Vector3();
                        vertices[i * 4 + 1] = new Vector3();
                        vertices[i * 4 + 2] = new Vector3();
                        vertices[i * 4 + 3] = new Vector3();


                        vertices[i * 4].x = vertexArray[i * 12 + 0];
                        vertices[i * 4].y = vertexArray[i * 12 + 1];
                        vertices[i * 4].z = 0;
                        vertices[i * 4 + 1].x = vertexArray[i * 12 + 3];
                        vertices[i * 4 + 1].y = vertexArray[i * 12 + 4];
                        vertices[i * 4 + 1].z = 0;
                        vertices[i * 4 + 2].x = vertexArray[i * 12 + 6];
                        vertices[i * 4 + 2].y = vertexArray[i * 12 + 7];
                        vertices[i * 4 + 2].z = 0;
                        vertices[i * 4 + 3].x = vertexArray[i * 12 + 9];
                        vertices[i * 4 + 3].y = vertexArray[i * 12 + 10];
                        vertices[i * 4 + 3].z = 0;
                        // One colour is shared by all four corners of the quad.
                        colors[i * 4 + 1] = colors[i * 4];
                        colors[i * 4 + 2] = colors[i * 4];
                        colors[i * 4 + 3] = colors[i * 4];
                    }
                    // Clipping runs against Graphics3D's clip rectangle on unscaled coordinates
                    // and may rewrite both arrays; the ViewPort scaling is applied only
                    // afterwards.
                    if(primitives.doClip() == true)
                    {
                        Clip.ClipPrimitive(Graphics3D.m_clipRect, texSize, ref uvs, ref vertices);
                    }
                }

                // Flips V for Unity's texture origin, so 0.25 becomes 0.75; it also runs on the
                // untextured path, where the zero UVs become 1.
                for (int i = 0; i < uvs.Length; i++)
                {
                    uvs[i].y = 1-uvs[i].y;
                }

                // Only x and y are scaled; z stays 0.
                for (int i = 0; i < vertices.Length; i++)
                {
                    vertices[i].x *= ViewPort.scaleSizePar();
                    vertices[i].y *= ViewPort.scaleSizePar();
                }
                // If either bit of 12288 (0x3000) in _param is set, the textured materials are
                // used, chosen by testing attr bits rather than by equality as elsewhere. With no
                // texture, obj stays null and nothing is queued.
                if ((primitives._param & 12288) != 0)
                {
                    if (t != null)
                    {
                        if ((attr & 64) != 0)
                        {
                            obj = new RenderObjectPrimitives(vertices, uvs, colors, t.m_texture, t.m_addMat);
                        }
                        else if ((attr & 128) != 0)
                        {
                            obj = new RenderObjectPrimitives(vertices, uvs, colors, t.m_texture, t.m_subMat);
                        }
                        else
                        {
                            obj = new RenderObjectPrimitives(vertices, uvs, colors, t.m_texture, t.m_defMat);
                        }
                    }
                }
                else
                {
                    if (attr == 64)
                    {
                        obj = new RenderObjectPrimitives(vertices, uvs, colors, null, m_colorMatAdd);
                    }
                    else if (attr == 128)
                    {
                        obj = new RenderObjectPrimitives(vertices, uvs, colors, null, m_colorMatSub);
                    }
                    else
                    {
                        obj = new RenderObjectPrimitives(vertices, uvs, colors, null, m_colorMat);
                    }
                }
            }
            else if (primitives.getType() == Graphics3D.PRIMITIVE_POINT_SPRITES)
            {
            }

            // Branches that build nothing, such as point sprites or an untextured quad array
            // flagged for textures, only write a debug log.
            if (obj != null)
            {
                AddRenderObject(obj);
            }
			else
			{
				Debug.Log("ObjectがNULL renderObject");
			}
        }

        /// <summary>
        /// Logs an incompletion message, then maps the colour indexes above to 0xRRGGBB values; any
        /// other index returns -1.
        /// </summary>
        private static int getColorOfName(int name)
        {
            Log.incompletion("getColorOfName.");
            int col = -1;
            switch (name)
            {
                case BLACK: col = 0x000000; break;
                case BLUE: col = 0x0000ff; break;
				case LIME			: col = 0x00ff00; break;
				case AQUA			: col = 0xafdfe4; break;
				case RED: col = 0xff0000; break;
				case FUCHSIA		: col = 0xa757a8; break;
				case YELLOW			: col = 0xffd400; break;
				case WHITE            : col = 0xffffff; break;
				case GRAY			: col = 0x808080; break;
				case NAVY			: col = 0x1f2f54; break;
				case GREEN			: col = 0x008000; break;
				case TEAL			: col = 0x008080; break;
				case MAROON			: col = 0x800000; break;
				case PURPLE			: col = 0x800080; break;
				case OLIVE			: col = 0x808000; break;
				case SILVER			: col = 0xc0c0c0; break;
			}
            return col;
        }

        /// <summary>
        /// Reads a 0xRRGGBB int as an opaque Color, ignoring the top byte; 0xFF8000 gives r = 1, g
        /// ≈ 0.502, b = 0, a = 1.
        /// </summary>
        public static UnityEngine.Color getIntOfColor(int rgb)
        {
            float r = (float)((rgb >> 16) & 0xff) / 255;
            float g = (float)((rgb >> 8) & 0xff) / 255;
            float b = (float)((rgb) & 0xff) / 255;
            float a = 1.0f;
            
            UnityEngine.Color c = new UnityEngine.Color(r, g, b, a);

            return c;
        }

        /// <summary>
        /// Packs channels as 0xRRGGBB with no range check, so (255,128,0) gives 0xFF8000; values
        /// above 255 spill into the neighbouring channel.
        /// </summary>
        public static int getColorOfRGB(int r, int g, int b)
        {
            return (r << 16) | (g << 8) | b;
        }

        /// <summary>
        /// Packs channels as 0xRRGGBBAA, the same layout that setColor(uint) unpacks.
        /// </summary>
        public static uint getColorOfRGB(int r, int g, int b, int a)
        {
            return (uint)((r << 24) | (g << 16) | (b << 8) | a);
        }

        /// <summary>
        /// The pixel read and write members below only log and return -1 or null, or nothing at
        /// all.
        /// </summary>
        public static int getPixel(int x, int y)
        {
            Log.incompletion("getPixel.");
            return -1;
        }

        public int[] getPixels(int x, int y, int width, int height, int[] pixels, int off)
        {
            Log.incompletion("getPixels.");
            return null;
        }

        public int getRGBPixel(int x, int y)
        {
            Log.incompletion("getRGBPixel.");
            return -1;
        }

        public int[] getRGBPixels(int x, int y, int width, int height, int[] pixels, int off)
        {
            Log.incompletion("getRGBPixels.");
            return null;
        }

        /// <summary>
        /// Each Lock is expected to be matched by an unlock call.
        /// </summary>
        public void Lock()
        {
            m_lockCount++;
        }

        /// <summary>
        /// Replaces the static clip for every caller; only objects queued after this call use the
        /// new rectangle.
        /// </summary>
        public void setClip(float x, float y, float width, float height) 
        {
		    m_clipRect =  new Rect(x, y, width, height);
	    }


        public void setColor(UnityEngine.Color color)
        {
            m_color = color; ;
        }

        
        /// <summary>
        /// Treats c as 0xRRGGBB with full alpha, through getIntOfColor.
        /// </summary>
        public void  setColor(int c)
        {
		    m_color = getIntOfColor(c);
	    }

        /// <summary>
        /// Reads c as 0xRRGGBBAA; 0xFF000080 gives red at alpha ≈ 0.502.
        /// </summary>
        public void setColor(uint c)
        {
		    float r = (float)(((c>>24)&0xff) / 255.0f);
		    float g = (float)(((c>>16)&0xff) / 255.0f);
		    float b = (float)(((c>>8)&0xff) / 255.0f);
		    float a = (float)((c&0xff) / 255.0f);
			
			m_color = new UnityEngine.Color(r, g, b, a);
	    }

        public void setFlipMode(int flipmode) 
        {
		    m_flipMode = flipmode;
	    }

        /// <summary>
        /// Accepts a font and ignores it; drawString always uses the font loaded by Pause.
        /// </summary>
        public void setFont(Font f)
        {
        }

        public void setOrigin(int x, int y)
        {
		    Log.incompletion("setOrigin.");
		}

        public void setPictoColorEnabled(bool b)
        {
		    Log.incompletion("setPictoColorEnabled.");
		}

        public void setPixel(int x, int y)
        {
            Log.incompletion("setPixel.");
        }

        /// <summary>
        /// The colour change persists after the call, even though the setPixel it calls only logs.
        /// </summary>
        public void setPixel(int x, int y, int color)
        {
		    setColor(color);
		    setPixel(x, y);
		}

        public void setPixels(int x, int y, int width, int height, int[] pixels, int off)
        {
            Log.incompletion("setPixels.");
        }

        public void setRGBPixel(int x, int y, int pixel)
        {
            Log.incompletion("setRGBPixel.");
        }

        public void setRGBPixels(int x, int y, int width, int height, int[] pixels, int off)
        {
            Log.incompletion("setRGBPixels.");
        }

        /// <summary>
        /// Decrements and floors at zero, so extra unlock calls leave the count at 0.
        /// </summary>
        public void unlock(bool forced)
        {
            m_lockCount--;
            if (m_lockCount <= 0)
            {
                m_lockCount = 0;
            }
        }

        /// <summary>
        /// Sets the main camera's clip planes and a 45-degree field of view; Camera.main must exist
        /// when this runs.
        /// </summary>
        public static void CameraInit() {
			float def_width = Display.Width();
			float def_height = Display.Height();

			UnityEngine.Camera.main.farClipPlane = 30000;
			UnityEngine.Camera.main.nearClipPlane = 0.01f;
			UnityEngine.Camera.main.fieldOfView = 45;
		}
		
        /// <summary>
        /// Counts a frame only when FPS counting is enabled, and once at least INTERVAL seconds
        /// have passed it stores frames per second and restarts the count.
        /// </summary>
        public static void Update() {
            if (IApplication.CountFPS() == true) {
                frame++;
            }

            // For example, 30 frames over 0.5 seconds gives a rate of 60.
            float now = Time.realtimeSinceStartup-oldTime;
            if (now >= INTERVAL)
            {
                frameRate = frame / now;
                oldTime = Time.realtimeSinceStartup;
                frame = 0;
            }
        } 
        /// <summary>
        /// Starts a frame: resets the shared clip to a fixed 1136-by-1136 square from the origin,
        /// sets the GL viewport to the full screen resolution, and applies the game viewport.
        /// </summary>
        public static void OpenGLViewStart()
        {
            Display.init();

            m_clipRect = new Rect(0, 0, 1136, 1136);
            GL.Viewport(new Rect(0, 0, Screen.currentResolution.width, Screen.currentResolution.height));
            ViewPort.setGameViewPort();
		}
		
        /// <summary>
        /// Ends a frame: queues the optional FPS text and then flushes, so the text is the last
        /// object drawn.
        /// </summary>
        public static void OpenGLViewEnd() {
			if(IApplication.CountFPS()== true) {
				
			    // Reads the rate computed by Update and draws it at (5,5) in white, using the
			    // current clip.
			    RenderObjectString render = new RenderObjectString("FPS"+ frameRate.ToString(), 5f, 5f, m_font, m_fontMat, (int)GetGameFontSize(), Color.white);
			    render.setClip(m_clipRect);
			    AddRenderObject(render);
			}
            // Flush also empties the queue, so the next frame starts from nothing.
            Flush();
		}
    }
}

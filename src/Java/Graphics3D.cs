/*
 * Holds 3D render state in one lazily created instance and forwards drawing to
 * Graphics.renderPrimitives. A texture array and a selected index choose the texture for each
 * draw. The lighting flag, ambient intensity, direction light and clip rectangle live in static
 * fields shared by all users. setPerspective writes straight to Unity's main camera, and flush
 * turns lighting off, so lighting has to be re-enabled after each flush.
 */
using Java;
using UnityEngine;

namespace Java
{
	public class Graphics3D
	{
		/// <summary>
		/// Command values are fixed 32-bit codes. Pairs such as COMMAND_AFFINE_INDEX and
		/// COMMAND_VIEW_TRANS, or COMMAND_CLIP and COMMAND_CLIP_RECT, hold the same value, so
		/// either name may be used.
		/// </summary>
		public const uint COMMAND_AFFINE_INDEX = 2264924160u;

		public const uint COMMAND_AMBIENT_LIGHT = 2197815296u;

		public const uint COMMAND_ATTRIBUTE = 2197815296u;

		public const uint COMMAND_CENTER = 2231369728u;

		public const uint COMMAND_CLIP = 2214592512u;

		public const uint COMMAND_DIRECTION_LIGHT = 2701131776u;

		public const uint COMMAND_END = 2147483648u;

		public const uint COMMAND_FLUSH = 2181038080u;

		public const uint COMMAND_LIST_VERSION_1_0 = 2181038080u;

		public const uint COMMAND_NOP = 2164260864u;

		public const uint COMMAND_PARALLEL_SCALE = 2415919104u;

		public const uint COMMAND_PARALLEL_SIZE = 2432696320u;

		public const uint COMMAND_PERSPECTIVE_FOV = 2449473536u;

		public const uint COMMAND_PERSPECTIVE_WH = 2466250752u;

		public const uint COMMAND_TEXTURE_INDEX = 2248146944u;

		public const uint COMMAND_THRESHOLD = 2936012800u;

		public const int ENV_ATTR_LIGHTING = 1;

		public const int ENV_ATTR_SEMI_TRANSPARENT = 8;

		public const int ENV_ATTR_SPHERE_MAP = 2;

		public const int ENV_ATTR_TOON_SHADING = 4;

		public const int PATTR_BLEND_ADD = 64;

		public const int PATTR_BLEND_HALF = 32;

		public const int PATTR_BLEND_NORMAL = 0;

		public const int PATTR_BLEND_SUB = 96;

		public const int PATTR_COLORKEY = 16;

		public const int PATTR_LIGHTING = 1;

		public const int PATTR_SPHERE_MAP = 2;

		public const int PDATA_COLOR_NONE = 0;

		public const int PDATA_COLOR_PER_COMMAND = 1024;

		public const int PDATA_COLOR_PER_FACE = 2048;

		public const int PDATA_NORMAL_NONE = 0;

		public const int PDATA_NORMAL_PER_FACE = 512;

		public const int PDATA_NORMAL_PER_VERTEX = 768;

		public const int PDATA_POINT_SPRITE_PARAMS_PER_CMD = 4096;

		public const int PDATA_POINT_SPRITE_PARAMS_PER_FACE = 8192;

		public const int PDATA_POINT_SPRITE_PARAMS_PER_VERTEX = 12288;

		public const int PDATA_TEXURE_COORD = 12288;

		public const int PDATA_TEXURE_COORD_NONE = 0;

		public const int POINT_SPRITE_LOCAL_SIZE = 0;

		public const int POINT_SPRITE_NO_PERS = 2;

		public const int POINT_SPRITE_PERSPECTIVE = 0;

		public const int POINT_SPRITE_PIXEL_SIZE = 1;

		/// <summary>
		/// Primitive kinds hold the same values as the matching COMMAND_RENDER constants below.
		/// </summary>
		public const int PRIMITIVE_LINES = 33554432;

		public const int PRIMITIVE_POINT_SPRITES = 83886080;

		public const int PRIMITIVE_POINTS = 16777216;

		public const int PRIMITIVE_QUADS = 67108864;

		public const int PRIMITIVE_TRIANGLES = 50331648;

		public const int ATTR_BLEND_ADD = 64;

		public const int ATTR_BLEND_HALF = 32;

		public const int ATTR_BLEND_NORMAL = 0;

		public const int ATTR_BLEND_SUB = 128;

		public const int ATTR_COLOR_KEY = 16;

		public const int ATTR_LIGHT = 1;

		public const int ATTR_SPHERE_MAP = 2;

		public const int COLOR_NONE = 0;

		public const int COLOR_PER_COMMAND = 1024;

		public const int COLOR_PER_FACE = 2048;

		public const uint COMMAND_CLIP_RECT = 2214592512u;

		public const uint COMMAND_LIST_VERSION_1 = 4261412865u;

		public const uint COMMAND_PERSPECTIVE1 = 2449473536u;

		public const uint COMMAND_PERSPECTIVE2 = 2466250752u;

		public const uint COMMAND_RENDER_LINES = 33554432u;

		public const uint COMMAND_RENDER_POINT_SPRITES = 83886080u;

		public const uint COMMAND_RENDER_POINTS = 16777216u;

		public const uint COMMAND_RENDER_QUADS = 67108864u;

		public const uint COMMAND_RENDER_TRIANGLES = 50331648u;

		public const uint COMMAND_SCREEN_CENTER = 2231369728u;

		public const uint COMMAND_SCREEN_SCALE = 2415919104u;

		public const uint COMMAND_SCREEN_VIEW = 2432696320u;

		public const uint COMMAND_TEXTURE = 2248146944u;

		public const uint COMMAND_TOON_PARAM = 2936012800u;

		public const uint COMMAND_VIEW_TRANS = 2264924160u;

		public const int ENV_ATTR_LIGHT = 1;

		public const int ENV_ATTR_TOON_SHADER = 4;

		public const int NORMAL_NONE = 0;

		public const int NORMAL_PER_FACE = 512;

		public const int NORMAL_PER_VERTEX = 768;

		public const int POINT_SPRITE_FLAG_LOCAL_SIZE = 0;

		public const int POINT_SPRITE_FLAG_NO_PERSPECTIVE = 2;

		public const int POINT_SPRITE_FLAG_PERSPECTIVE = 0;

		public const int POINT_SPRITE_FLAG_PIXEL_SIZE = 1;

		public const int POINT_SPRITE_PER_COMMAND = 4096;

		public const int POINT_SPRITE_PER_VERTEX = 12288;

		public const int TEXTURE_COORD_NONE = 0;

		public const int TEXTURE_COORD_PER_VERTEX = 12288;

		/// <summary>
		/// Single instance returned by getGraphics; once created it is never replaced.
		/// </summary>
		private static Graphics3D m_instance;

		public Texture[] m_texture;

		private int m_useTextureNum;

		private bool m_enableTrans;

		/// <summary>
		/// Static, so the flag is shared; the constructor and flush both reset it to false.
		/// </summary>
		public static bool m_enableLight;

		private AffineTrans m_viewTrans;

		private int m_cx;

		private int m_cy;

		private int m_sx;

		private int m_sy;

		private int m_zNear;

		private int m_zFar;

		private int m_angle;

		private GameObject m_gameObject;

		/// <summary>
		/// Static clip rectangle, reset by the constructor to 1140 by 1140 at the origin and
		/// overwritten by setClipRect3D.
		/// </summary>
		public static Rect m_clipRect;

		public static int m_intensity;

		private static Vector3 m_directionLight;

		protected Graphics3D()
		{
			this.m_enableTrans = false;
			Graphics3D.m_enableLight = false;
			this.m_useTextureNum = 0;
			this.m_texture = null;
			Graphics3D.m_clipRect = new Rect(0f, 0f, 1140f, 1140f);
		}

		/// <summary>
		/// The first call creates the instance and binds obj to it; later calls return that same
		/// instance and ignore obj.
		/// </summary>
		public static Graphics3D getGraphics(GameObject obj)
		{
			if (Graphics3D.m_instance == null)
			{
				Graphics3D.m_instance = new Graphics3D();
				Graphics3D.m_instance.m_gameObject = obj;
			}
			return Graphics3D.m_instance;
		}

		public void drawFigure(Figure figure)
		{
			Log.incompletion("drawFigure.");
		}

		public void enableLight(bool b)
		{
			Graphics3D.m_enableLight = b;
		}

		public void enableSemiTransparent(bool b)
		{
			this.m_enableTrans = b;
		}

		public void enableSphereMap(bool b)
		{
			Log.incompletion("enableSphereMap.");
		}

		public void enableToonShader(bool b)
		{
		}

		public void executeCommandList(int[] commandlist)
		{
			Log.incompletion("executeCommandList.");
		}

		public void flush()
		{
			// Only clears the lighting flag, so renderPrimitives draws unlit until
			// enableLight(true) is called again.
			Graphics3D.m_enableLight = false;
		}

		public void renderFigure(Figure figure)
		{
		}

		public void renderPrimitives(PrimitiveArray primitives, int attr)
		{
			// With no texture array a null texture is passed. Otherwise the entry at
			// m_useTextureNum is used, and an index outside the array throws
			// IndexOutOfRangeException.
			if (this.m_texture == null)
			{
				Graphics.renderPrimitives(primitives, attr, Graphics3D.m_enableLight, null);
			}
			else
			{
				Graphics.renderPrimitives(primitives, attr, Graphics3D.m_enableLight, this.m_texture[this.m_useTextureNum]);
			}
		}

		public void renderPrimitives(PrimitiveArray primitives, int offset, int length, int attr)
		{
			Log.incompletion("renderPrimitives.");
		}

		public void setAmbientLight(int intensity)
		{
			Graphics3D.m_intensity = intensity;
		}

		public void setClipRect3D(int x, int y, int width, int height)
		{
			// Integer arguments become float Rect fields; width and height are stored as given,
			// not as a right or bottom edge.
			Graphics3D.m_clipRect.x = x;
			Graphics3D.m_clipRect.y = y;
			Graphics3D.m_clipRect.width = width;
			Graphics3D.m_clipRect.height = height;
		}

		public void setDirectionLight(Vector3D direction, int intensity)
		{
			// The vector is normalised and then scaled by intensity: direction (3, 0, 4) with
			// intensity 2 gives (0.6, 0, 0.8) times 2, that is (1.2, 0, 1.6). A zero direction
			// stays zero, because Unity's normalized returns the zero vector for very small
			// vectors.
			Graphics3D.m_directionLight.x = direction.x;
			Graphics3D.m_directionLight.y = direction.y;
			Graphics3D.m_directionLight.z = direction.z;
			Graphics3D.m_directionLight = Graphics3D.m_directionLight.normalized;
			Graphics3D.m_directionLight *= intensity;
		}

		public void setPerspective(int zNear, int zFar, int angle)
		{
			// Requires a camera tagged MainCamera, as Camera.main is null otherwise.
			UnityEngine.Camera.main.farClipPlane = zFar;
			UnityEngine.Camera.main.nearClipPlane = zNear;
			// Angle is scaled so that 2047 maps to a 180-degree field of view: 512 gives 512 /
			// 2047 × 180 ≈ 45.0 degrees.
			UnityEngine.Camera.main.fieldOfView = (float)((float)angle / 2047f) * 180f;
		}

		public void setPerspective(int zNear, int zFar, int width, int height)
		{
			Log.incompletion("setPerspective.");
		}

		public void setPrimitiveTexture(int index)
		{
			// Only stored; the index is checked against the array when renderPrimitives reads it.
			this.m_useTextureNum = index;
		}

		public void setPrimitiveTextureArray(Texture texture)
		{
			// Wraps one texture in a one-element array. The selected index is kept, and
			// renderPrimitives needs it to be 0 for this array.
			this.m_texture = new Texture[1];
			this.m_texture[0] = texture;
		}

		public void setPrimitiveTextureArray(Texture[] textures)
		{
			// Keeps the caller's array by reference, so later changes to its elements show up in
			// the next draw.
			this.m_texture = textures;
		}

		public void setScreenCenter(int cx, int cy)
		{
			this.m_cx = cx;
			this.m_cy = cy;
		}

		public void setScreenScale(int sx, int sy)
		{
			this.m_sx = sx;
			this.m_sy = sy;
		}

		public void setScreenView(int width, int height)
		{
			Log.incompletion("setScreenView.");
		}

		public void setSphereTexture(Texture texture)
		{
			Log.incompletion("setSphereTexture.");
		}

		public void setToonParam(int threshold, int high, int low)
		{
			Log.incompletion("setToonParam.");
		}

		public void setViewTrans(AffineTrans at)
		{
			this.m_viewTrans = at;
		}

		public void setViewTrans(int index)
		{
			Log.incompletion("setViewTrans.");
		}

		public void setViewTransArray(AffineTrans[] ats)
		{
			Log.incompletion("setViewTransArray.");
		}

		public void drawCommandList(Texture[] textures, int x, int y, FigureLayout layout, Effect3D effect, int[] commandlist)
		{
			Log.incompletion("drawCommandList.");
		}

		public void drawCommandList(Texture texture, int x, int y, FigureLayout layout, Effect3D effect, int[] commandlist)
		{
			Log.incompletion("drawCommandList.");
		}

		public void drawFigure(Figure figure, int x, int y, FigureLayout layout, Effect3D effect)
		{
			Log.incompletion("drawFigure.");
		}

		public void renderFigure(Figure figure, int x, int y, FigureLayout layout, Effect3D effect)
		{
			Log.incompletion("renderFigure.");
		}

		public void renderPrimitives(Texture texture, int x, int y, FigureLayout layout, Effect3D effect, int command, int numPrimitives, int[] vertexCoords, int[] normals, int[] textureCoords, int[] colors)
		{
			Log.incompletion("renderPrimitives.");
		}
	}
}

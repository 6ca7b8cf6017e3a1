/*
 * Draws the rectangle an Image describes within its texture as one textured quad through Unity's
 * immediate-mode GL calls. draw turns the Image's pixel rectangle, shrunk by four edge insets,
 * into 0..1 UVs. It places a quad at (m_x, m_y) sized by the setScale factors, optionally passes
 * both to Clip.ClipRect, multiplies positions by ViewPort.scaleSizePar and emits four vertices.
 * The setters only change fields read by the next draw, so they can be called in any order before
 * it.
 */
using UnityEngine;

namespace Java
{
	/**
	 * RenderObject派生クラス
	 * 
	 * 	image描画
	 *  テクスチャ全体を描画する
	 */
	class RenderObjectImage : RenderObject
	{
		// set in constructor
		private float m_x;
		private float m_y;
		private Image m_image;
		private float m_margin;	//params
		
		// for scale image
		private float m_scale_x;
		private float m_scale_y;
		private byte m_revsw;
		private bool m_clipsw;
		
		private float margin_left	;
		private float margin_right	;
		private float margin_top	;
		private float margin_bottom	;

		/**
		 * コンストラクタ
		 * @param image Imageオブジェクト
		 * @param x 描画座標
 		 * @param y 描画座標
 		 * @param mat  GLマテリアル
		 * @param col  色
		 * @param tex_margin テクスチャマージン
		 */
		public RenderObjectImage (Image image, float x, float y, Material mat, Color col, float tex_margin)
		{
			Initialize(image, x, y);
			m_material = mat;
			m_material.color = col;
			m_color = col;
			m_margin = tex_margin;
			
			m_scale_x = 1f;
			m_scale_y = 1f;
            m_revsw = 0;
			m_clipsw = true;
			
			margin_left		= tex_margin;
			margin_right	= tex_margin;
			margin_top		= tex_margin;
			margin_bottom	= tex_margin;

		}
		override public UnityEngine.Texture getImage(){
			return m_image.m_texture.mainTexture;
		}
		override public Material getMaterial(){
			return m_image.m_texture;
		}
		override public Color getColor(){
			return m_color;
		}
		/**
		 * 拡大率を指定（X,Y同倍率）
		 * @param scale 倍率
		 */
		public  void setScale(float scale){
			this.setScale(scale, scale);
		}

		/**
		 * 左右逆版の定義（プレイヤーの向きに使用）
		 */
		public  void setReverse(){
			m_revsw = 1;
		}


		/**
		 * 縮小・拡大率を指定（X,Y別倍率）
		 * @param scale_x 倍率（x方向）
		 * @param scale_y 倍率（y方向）
		 */
		public  void setScale(float scale_x, float scale_y){		
			m_scale_x = scale_x;
			m_scale_y = scale_y;
		}

		/**
	 	* Initialize
	 	* @param image Imageオブジェクト
		* @param x 描画座標
 		* @param y 描画座標
	 	*/
		private void Initialize (Image image, float x, float y)
		{
			m_x = x;
			m_y = y;
			m_image = image;
		}
		
		/**
		 * クリップのOn/Off
		 * @param clip_sw クリップスイッチ 
		 */
		public  void setClipSw(bool clip_sw){
			m_clipsw = clip_sw;
			// Turning clipping off also forces every inset to half a texel, overwriting values
			// from setMargin; calling setMargin afterwards brings custom insets back.
			if(!m_clipsw){
				margin_left		= 0.5f;
				margin_right	= 0.5f;
				margin_top		= 0.5f;
				margin_bottom	= 0.5f;
			}
		}
		
		
		/**
		 * テクスチャからはみ出している場合の補正値
		 * @param _margin_left マージン左
		 * @param _margin_right   マージン右
		 * @param _margin_top  マージン上
		 * @param _margin_bottom マージン下
		 */
		public  void setMargin(float _margin_left,float _margin_right,float _margin_top,float _margin_bottom){
			margin_left		= _margin_left;
			margin_right	= _margin_right;
			margin_top		= _margin_top;
			margin_bottom	= _margin_bottom;
		}
		public override void draw ()
		{
			if (m_image == null || m_image.m_texture == null || m_image.m_texture.mainTexture == null) {
				Log.debug ("image null");
				return;
			}
			
			m_image.m_texture.color = m_color;

			// テクスチャ属性
			float posx = m_image.m_offsetX;
			float posy = m_image.m_offsetY;
			float texw = m_image.m_texture.mainTexture.width;
			float texh = m_image.m_texture.mainTexture.height;
			// テクスチャマージン（下記はデフォルト値。通常、外部より変更し調整する）
			float margin = m_margin;
			if(m_image.m_width    == 20
                && m_image.m_height == 20){
                margin = 0;
            }
			// Insets move the source edges inward in pixels; e.g. m_offsetY 32, m_height 16 and
			// top and bottom insets of 0.5 give a span from 32.5 to 47.5.
			float posy_start     = posy	+ margin_top;
			float posy_end       = posy	+ m_image.m_height    - margin_bottom;
			float posx_start      = posx	+ margin_left;
			float posx_end        = posx	+ m_image.m_width    - margin_right;

			float tmp;
			// Mirroring swaps only the horizontal UV endpoints, so the quad keeps its place and
			// size while the texture reads right to left.
			if (m_revsw == 1) {
				tmp = (float)posx_end;
				posx_end = posx_start;
				posx_start = tmp;
            }
            
			
			// 表示UV座標(左上原点に変更)
			posy_start     /= texh;
			posy_end       /= texh;
			posx_start      /= texw;
			posx_end        /= texw;

			// 表示ポリゴン座標
			float width  = m_image.m_width  * m_scale_x;
			float height = m_image.m_height * m_scale_y;

			Vector3[] vertices = new Vector3[4];
			Vector2[] uvs      = new Vector2[4];

			// 表示位置
			Vector3 distpos = new Vector3 (m_x, m_y, 0.0f);
			
			vertices [0] = new Vector3 (0,  0, 0) + distpos;
			vertices [1] = new Vector3 (0,  height, 0) + distpos;
			vertices [2] = new Vector3 (width,  height, 0) + distpos;
			vertices [3] = new Vector3 (width,  0, 0) + distpos;
			// Positions are truncated toward zero before clipping and viewport scaling, so 10.7
			// becomes 10 and -0.5 becomes 0.
			for(int i = 0; i <vertices.Length;i++)
			{
				vertices [i].x = (int)vertices [i].x;
				vertices [i].y = (int)vertices [i].y;
				vertices [i].z = (int)vertices [i].z;
			}
			
			// UV設定
			uvs[0] = new Vector2(posx_start,	1.0f-posy_start);
			uvs[1] = new Vector2(posx_start,	1.0f-posy_end);
			uvs[2] = new Vector2(posx_end,  	1.0f-posy_end);
			uvs[3] = new Vector2(posx_end,  	1.0f-posy_start);
			
			// クリッピング
			if(m_clipsw) Clip.ClipRect(m_clipRect, new Vector2 (texw, texh), ref uvs, ref vertices);

			// ポリゴン変換
			for(int i=0; i<vertices.Length; i++) {
				vertices[i].x *= ViewPort.scaleSizePar();
				vertices[i].y *= ViewPort.scaleSizePar();
				vertices[i].z *= ViewPort.scaleSizePar();
			}
			
			// 反時計回り
			for(int i=3; i>=0; i--) {
				GL.Color(m_color);
				GL.TexCoord(uvs[i]);
				GL.Vertex(vertices[i]);
			}
		}
	}

}

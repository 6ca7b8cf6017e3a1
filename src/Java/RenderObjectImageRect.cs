using UnityEngine;

namespace Java
{
	/**
	 * RenderObject派生クラス 
	 * 
	 * 	Image描画(矩形指定できる、縮尺描画できる)
	 *  テクスチャの一部を切り出して描画する
	 */
	class RenderObjectImageRect : RenderObject
	{
		// set in constructor
		private float m_dx;
		private float m_dy;
		private float m_sx;
		private float m_sy;
		private float m_width;
		private float m_height;
		private Image m_image;
		private float m_margin;
		
		// for scale image
		private float m_scale_x;
		private float m_scale_y;

		// for trans image
		private int m_trans;

		private bool m_clipsw;

        /**
         * コンストラクタ
         * @param image Imageオブジェクト
         * @param dx 表示領域の座標x
         * @param dy 表示領域の座標y
         * @param sx テクスチャ矩形の座標x
         * @param sy テクスチャ矩形の座標y
         * @param width テクスチャ矩形の幅
         * @param height テクスチャ矩形の高さ
         * @param mat  GLマテリアル
         * @param col  色
         * @param tex_margin テクスチャマージン
         */
		public RenderObjectImageRect(Image image, float dx, float dy, float sx, float sy, float width, float height, Material mat, Color col, float tex_margin)
		{
			Initialize(image, dx, dy, sx, sy, width, height);
			m_material = mat;
			// As in RenderObjectImage, the caller's material takes the color.
			m_material.color = col;
			m_color = col;
			m_margin = tex_margin;
			
			m_scale_x = 1f;
			m_scale_y = 1f;

			// 0 draws upright. Any other value swaps width and height and rotates the UV corners
			// by a quarter turn.
			m_trans = 0;
			m_clipsw = true;
		}
		override public UnityEngine.Texture getImage(){
			if (m_image == null){
				return null;
			}
			if (m_image.m_texture == null){
				return null;
			}
			return m_image.m_texture.mainTexture;
		}
		override public Material getMaterial(){
			return m_image.m_texture;
		}
		/**
		 * 拡大率を指定（X,Y同倍率）
		 * @param scale 倍率
		 */
		public  void setScale(float scale){
			this.setScale(scale, scale);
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
		 * 回転を指定
		 * @param trans 回転値
		 */
		public  void setTrans(int trans){
			m_trans = trans;
		}
		/**
		 * クリップのONOFF
		 * @param clip_sw クリップ
		 */
		public  void setClipSw(bool clip_sw){
			m_clipsw = clip_sw;
		}
		
		/**
		 * 初期化
		 * @param image Imageオブジェクト
		 * @param dx 表示領域の座標x
		 * @param dy 表示領域の座標y
		 * @param sx テクスチャ矩形の座標x
		 * @param sy テクスチャ矩形の座標y
		 * @param width テクスチャ矩形の幅
		 * @param height テクスチャ矩形の高さ
		 */
		private void Initialize (Image image, float dx, float dy, float sx, float sy, float width, float height)
		{			
			m_dx = dx;
			m_dy = dy;
			m_sx = sx;
			m_sy = sy;
			m_width = width;
			m_height = height;
			m_image = image;
		}
		
		/**
		 * Ｉｍａｇｅ描画
		 */
		public override void draw ()
		{
			if (m_image == null || m_image.m_texture == null || m_image.m_texture.mainTexture == null) {
				Log.debug ("image null");
				return;
			}
			
			m_image.m_texture.color = m_color;
			
			// 画像データ属性
			float texw = m_image.m_texture.mainTexture.width;
			float texh = m_image.m_texture.mainTexture.height;
			// テクスチャマージン（下記はデフォルト値。通常、外部より変更し調整する）
			float margin = m_margin;
			
			// ポリゴン作成用のUV
			float srcy    = (m_sy               + margin) / texh;
			float srch    = ((m_sy + m_height)    - margin) / texh;
			float srcx    = (m_sx              + margin) / texw;
			float srcw    = ((m_sx + m_width)    - margin) / texw;
			
			// 描画矩形情報
			float width  = m_width  * m_scale_x;
			float height = m_height * m_scale_y;
			
			Vector3[] vertices = new Vector3[4];
			Vector2[] uvs      = new Vector2[4];
			
			// 描画座標
			Vector3 distpos = new Vector3(m_dx, m_dy, 0.0f);
			
			if(m_trans == 0) {
				vertices[0] = new Vector3(0,		0, 	 0) + distpos;
				vertices[1] = new Vector3(0,  height, 0) + distpos;
				vertices[2] = new Vector3(width,  height, 0) + distpos;
				vertices[3] = new Vector3(width,  0, 	 0) + distpos;
				
				uvs[0] = new Vector2(srcx,	1.0f-srcy);
				uvs[1] = new Vector2(srcx,	1.0f-srch);
				uvs[2] = new Vector2(srcw,  1.0f-srch);
				uvs[3] = new Vector2(srcw,  1.0f-srcy);
			} else {
				// The quad is height wide and width tall, so the rotated image fills a transposed
				// box.
				vertices[0] = new Vector3(0,		0, 	 0) + distpos;
				vertices[1] = new Vector3(0,  width, 0) + distpos;
				vertices[2] = new Vector3(height,  width, 0) + distpos;
				vertices[3] = new Vector3(height,  0, 	 0) + distpos;
				
				// Each UV corner is shifted one place from the upright case, which turns the
				// texture relative to the vertices.
				uvs[0] = new Vector2(srcx,	1.0f-srch);
				uvs[1] = new Vector2(srcw,	1.0f-srch);
				uvs[2] = new Vector2(srcw,  1.0f-srcy);
				uvs[3] = new Vector2(srcx,  1.0f-srcy);
			}
			// クリッピング
			if(m_clipsw) Clip.ClipRect(m_clipRect, new Vector2 (texw, texh), ref uvs, ref vertices);
			
			// ポリゴン変換
			for(int i=0; i<vertices.Length; i++) {
				vertices[i].x *= ViewPort.scaleSizePar();
				vertices[i].y *= ViewPort.scaleSizePar();
				vertices[i].z *= ViewPort.scaleSizePar();
			}
			
			// 時計回り反転
			for(int i=3; i>=0; i--) {
				GL.Color(m_color);
				GL.TexCoord(uvs[i]);
				GL.Vertex(vertices[i]);
			}
		}
	}

}

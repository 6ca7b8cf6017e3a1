/*
 * Draws a straight line as a thin filled quad. The constructor turns the two endpoints into four
 * corners with getLineQuads at width 1 and stores them already multiplied by
 * ViewPort.scaleSizePar. draw clamps those corners into the scaled m_clipRect and emits them.
 * RenderObjectRect reuses getLineQuads for its edges.
 */
using UnityEngine;
namespace Java
{
	/**
	 * RenderObject派生クラス 
	 * 
	 * 	直線
	 */
	class RenderObjectLine : RenderObject
	{
		// 描画位置情報
		private Vector3 p1;
		private Vector3 p2, p3, p4;
		
		/**
		 * コンストラクタ
		 * @param x1 x1座標
		 * @param y1 y1座標
		 * @param x2 x2座標
		 * @param y2 y2座標
		 * @param col  色
		 * @param mat  GLマテリアル
		 */
		public RenderObjectLine (float x1, float y1, float x2, float y2, Material mat, Color col)
		{
			Vector3 start = new Vector3 (x1, y1, 0f);
			Vector3 end = new Vector3 (x2, y2, 0f);
			Vector3[] quads = getLineQuads (1f, start, end);
			p1 = quads [0] * ViewPort.scaleSizePar ();
			p2 = quads [1] * ViewPort.scaleSizePar ();
			p3 = quads [2] * ViewPort.scaleSizePar ();
			p4 = quads [3] * ViewPort.scaleSizePar ();
			m_material = mat;
			m_color = col;
		}
		
		/**
		 * line描画矩形座標算出
		 * 
		 * @param lineWidth 直線太さ
		 * @param start line始点座標
		 * @param end line終点座標
		 * @return 4頂点の座標配列
		 */
		public static Vector3[] getLineQuads(float lineWidth, Vector3 start, Vector3 end)
		{
			Vector3[] quads = new Vector3[4];
			for (int i = 0; i<4; i++) {
				quads [i] = new Vector3 ();
			}
			Vector3 fwd;
			//xの値が大きい方を前方ベクトルにする
			if(start.x < end.x){
				fwd = new Vector3 (0, 0, 1);
			}else{
				fwd = new Vector3 (0, 0, -1);
			}
			
			// 直線が描く矩形の辺ベクトル
			// 視線方向(Z）と直線方向の外積が、幅方向のベクトルになる
			Vector3 side = Vector3.Cross((end - start),fwd).normalized;
			// 辺ベクトルのスケール値
			// ラインの太さからスケール値を求める
			float widthScale = lineWidth * 1f;

			// スケールを適用した辺ベクトル
			// 座標変換する
			quads [0] = start;
			quads [1] = start - side*widthScale;
			quads [2] = end;
			quads [3] = end - side*widthScale;
			return quads;
		}
		
		/**
		 * 形状情報を元に座標変換した後に、矩形を描画する
		 */
		public override void draw ()
		{
			float maxx = (m_clipRect.x + m_clipRect.width) * ViewPort.scaleSizePar ();
			float minx = m_clipRect.x * ViewPort.scaleSizePar ();
			float miny = m_clipRect.y * ViewPort.scaleSizePar ();
			float maxy = (m_clipRect.y + m_clipRect.height) * ViewPort.scaleSizePar ();

			// Each corner is clamped per axis on its own, which can change the band's angle where
			// it crosses the clip edge; results are written back into p1..p4 and persist into
			// later draws.
			if (p1.x > maxx) {
				p1.x = maxx;
			}
			if (p2.x > maxx) {
				p2.x = maxx;
			}
			if (p3.x > maxx) {
				p3.x = maxx;
			}
			if (p4.x > maxx) {
				p4.x = maxx;
			}
			if (p1.x < minx) {
				p1.x = minx;
			}
			if (p2.x < minx) {
				p2.x = minx;
			}
			if (p3.x < minx) {
				p3.x = minx;
			}
			if (p4.x < minx) {
				p4.x = minx;
			}
			
			if (p1.y < miny) {
				p1.y = miny;
			}
			if (p2.y < miny) {
				p2.y = miny;
			}
			if (p3.y < miny) {
				p3.y = miny;
			}
			if (p4.y < miny) {
				p4.y = miny;
			}
			if (p1.y > maxy) {
				p1.y = maxy;
			}
			if (p2.y > maxy) {
				p2.y = maxy;
			}
			if (p3.y > maxy) {
				p3.y = maxy;
			}
			if (p4.y > maxy) {
				p4.y = maxy;
			}

			// Start, start minus offset, end minus offset, end walks around the band's outline.
			GL.Color (m_color);
			GL.Vertex (p1);
			GL.Color (m_color);
			GL.Vertex (p2);//左上
			GL.Color (m_color);
			GL.Vertex (p4);//左下
			GL.Color (m_color);
			GL.Vertex (p3);
		}
	}

}

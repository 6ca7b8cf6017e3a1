/*
 * Draws text glyph by glyph from a Unity font's texture. draw walks the string and asks the font
 * to rasterize each character. It advances a pen scaled by m_size relative to
 * Graphics.GetBaseFontSize and hands each found glyph to characterDraw. characterDraw builds the
 * UV and screen quads and emits them only when the glyph's left edge lies inside m_clipRect
 * horizontally. Characters the font lacks, apart from tabs, are gathered and logged once after the
 * loop.
 */
using UnityEngine;
using System;

namespace Java
{
	/**
	 * RenderObject派生クラス 
	 * 
	 * 	ストリング(文字)描画
	 */
	class RenderObjectString : RenderObject
	{
		private UnityEngine.Font m_font;
		private int m_size;
		private float m_x;
		private float m_y;
		private string m_str;

		public RenderObjectString (string str, float x, float y, UnityEngine.Font font, Material mat,int size, Color col)
		{
			m_x = x;
			m_y = y;
			m_str = str;
			m_font = font;
			m_material = mat;
			m_size = size;
			m_color = col;
		}
		public override Material getMaterial(){
			return m_font.material;
		}
		public override UnityEngine.Texture getImage(){
			return m_font.material.mainTexture;
		}
		public override void draw ()
		{
			if (m_font.material == null) {
				return;
			}
			
			float x = m_x;
			float y = m_y;
			CharacterInfo ci;
			
			string strError = string.Empty;
			// E.g. m_size 24 with a base of 16 gives 1.5, applied to advances here and to glyph
			// size in characterDraw.
			float sizefixed = (float)m_size / (float)Graphics.GetBaseFontSize();
			
			for (int i = 0; i < m_str.Length; i++) {
				m_font.RequestCharactersInTexture (m_str.Substring (i, 1));
				if (m_font.GetCharacterInfo (m_str [i], out ci)) {
					this.characterDraw (ci, x, y);
					float nx = ci.width;
					// Space advances half the base size and the ideographic space U+3000 one more
					// than the base, instead of the glyph width; both are then multiplied by
					// sizefixed.
					if (m_str [i] == ' ') {
						nx = Graphics.GetBaseFontSize ()/2;
					} else if (m_str [i] == char.ConvertFromUtf32 (0x3000) [0]) {
						nx = Graphics.GetBaseFontSize ()+1;
					}
					x += nx * sizefixed;
				} else {
					// \t文字の存在対応
					if(m_str.Substring(i, 1) == "\t"){
						x += Graphics.GetGameFontSize() * sizefixed * 1.5f;
					}else{
						strError = strError + "'" + m_str.Substring(i, 1) + "',";
					}
				}
			}
			if (strError != string.Empty) {
				Log.debug ("登録されていない文字" + strError);
			}
			
		}
		
		/**
		 * 文字表示
		 * 
		 * @param info フォント情報
		 * @param x 表示開始座標x
		 * @param y 表示開始座標y
		 */
		private void characterDraw (CharacterInfo info, float x, float y)
		{
			// UV
			Rect uvRect = info.uv;
			Vector2[] uv = new Vector2[4];
			if (info.flipped) {
				uv [0].x = uvRect.x + uvRect.width;
				uv [0].y = uvRect.y + uvRect.height;
				uv [1].x = uvRect.x;
				uv [1].y = uvRect.y + uvRect.height;
				uv [2].x = uvRect.x;
				uv [2].y = uvRect.y;
				uv [3].x = uvRect.x + uvRect.width;
				uv [3].y = uvRect.y;
			} else {
				uv [0].x = uvRect.x + uvRect.width;
				uv [0].y = uvRect.y + uvRect.height;
				uv [1].x = uvRect.x + uvRect.width;
				uv [1].y = uvRect.y;
				uv [2].x = uvRect.x;
				uv [2].y = uvRect.y;
				uv [3].x = uvRect.x;
				uv [3].y = uvRect.y + uvRect.height;
			}
			// 矩形
			float width = (info.vert.width) * ((float)m_size / (float)Graphics.GetBaseFontSize());
			// Height is negated and the vert offsets are taken as absolute values, so both push
			// the quad the same positive way from the pen.
			float height = (-info.vert.height) * ((float)m_size / (float)Graphics.GetBaseFontSize());
			
			float top = 0;
			float bottom = height * ViewPort.scaleSizePar();
			float left = 0;
			float right = width * ViewPort.scaleSizePar();
			
			float dstX = x * ViewPort.scaleSizePar();
			float dstY = y * ViewPort.scaleSizePar();
			
			// 表示位置調整
			dstX += Math.Abs(info.vert.x) * ((float)m_size / (float)Graphics.GetBaseFontSize()) * ViewPort.scaleSizePar();
			dstY += Math.Abs(info.vert.y) * ((float)m_size / (float)Graphics.GetBaseFontSize()) * ViewPort.scaleSizePar();
			Vector3 pos = new Vector3 (dstX, dstY, 0);
			// 表示位置がウインドウ外にある場合は描画しない
			if (m_clipRect.x * ViewPort.scaleSizePar () < pos.x && 
			    (m_clipRect.x + m_clipRect.width) * ViewPort.scaleSizePar () > pos.x) {
				GL.Color (m_color);
				GL.TexCoord (uv [3]);
				GL.Vertex (new Vector3 (left, top, 0) + pos);
				
				GL.Color (m_color);
				GL.TexCoord (uv [2]);
				GL.Vertex (new Vector3 (left, bottom, 0) + pos);
				
				GL.Color (m_color);
				GL.TexCoord (uv [1]);
				GL.Vertex (new Vector3 (right, bottom, 0) + pos);
				
				GL.Color (m_color);
				GL.TexCoord (uv [0]);
				GL.Vertex (new Vector3 (right, top, 0) + pos);
			}
		}
	}

}

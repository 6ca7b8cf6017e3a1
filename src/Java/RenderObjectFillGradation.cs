/*
 * Builds a rectangle filled with a four-corner colour gradient, scaled once to viewport size, and
 * sends its corners with per-vertex colours to immediate-mode GL when draw runs.
 */
using UnityEngine;

namespace Java {
	internal class RenderObjectFillGradation:RenderObject {
		Color m_col1, m_col2, m_col3, m_col4;
		int m_alpha;
		float m_x, m_y, m_w, m_h;

		public RenderObjectFillGradation (float x, float y, float width, float height, int col1, int col2, int col3, int col4, int alpha, Material material) {
			// Position and size are multiplied by the viewport scale once here, so draw uses
			// screen values directly.
			m_x = (x) * ViewPort.scaleSizePar();
			m_y = (y) * ViewPort.scaleSizePar();
			m_w = (width) * ViewPort.scaleSizePar();
			m_h = (height) * ViewPort.scaleSizePar();
			m_alpha = alpha;
			m_material = material;
			// Each colour is packed as 0xRRGGBB: green and blue take the low bytes, and red takes
			// every bit above bit 15.
			int red1 = (col1 >> 16);
			int green1 = ((col1 >> 8) & 0xFF);
			int blue1 = ((col1) & 0xFF);
			int red2 = (col2 >> 16);
			int green2 = ((col2 >> 8) & 0xFF);
			int blue2 = ((col2) & 0xFF);
			int red3 = (col3 >> 16);
			int green3 = ((col3 >> 8) & 0xFF);
			int blue3 = ((col3) & 0xFF);
			int red4 = (col4 >> 16);
			int green4 = ((col4 >> 8) & 0xFF);
			int blue4 = ((col4) & 0xFF);
			// 0.003921569 is 1/255, so alpha 255 gives 1.0 and 128 gives about 0.5; all four
			// corners share this alpha.
			float alphaRate = m_alpha *  0.003921569f;
			m_color = Color.white;
			m_col1 = new Color(red1/255.0f, green1/255.0f, blue1/255.0f, alphaRate);
			m_col2 = new Color(red2/255.0f, green2/255.0f, blue2/255.0f, alphaRate);
			m_col3 = new Color(red3/255.0f, green3/255.0f, blue3/255.0f, alphaRate);
			m_col4 = new Color(red4/255.0f, green4/255.0f, blue4/255.0f, alphaRate);

		}

		/// <summary>
		/// Corners go (x,y) col1, (x+w,y) col2, (x+w,y+h) col4, (x,y+h) col3. Only colour and
		/// vertex calls are made, and Unity requires these to sit inside GL.Begin and GL.End.
		/// </summary>
		override public void draw() {
			GL.Color(m_col1);
			GL.Vertex3(m_x, m_y, 0);
			GL.Color(m_col2);
			GL.Vertex3(m_x+m_w, m_y, 0);
			GL.Color(m_col4);
			GL.Vertex3(m_x+m_w, m_y+m_h, 0);
			GL.Color(m_col3);
			GL.Vertex3(m_x, m_y+m_h, 0);
		}
	}
}

/*
 * Draws rectangle outlines and filled rectangles with immediate-mode GL. RenderObjectRect builds
 * each of the four edges as a one-unit band from RenderObjectLine.getLineQuads.
 * RenderObjectFillRect emits one quad after clipping its corners with Clip.ClipRect. Both multiply
 * positions by ViewPort.scaleSizePar just before emitting.
 */
using UnityEngine;

namespace Java
{
	/**
	 * RenderObjectFillRect に準拠
	 */
	class RenderObjectRect : RenderObject
	{
		// set in constructor
		private float m_x, m_y, m_width, m_height;
		
		public RenderObjectRect(float x, float y, float width, float height,  Material mat, Color col)
		{
			m_x = x;
			m_y = y;
			m_height = height;
			m_width = width;
			m_material = mat;
			m_color = col;
		}
		
		public override void draw ()
		{
			Vector3 start;
			Vector3 end;

			Vector3[] quads;
			// 矩形の辺ベクトルを算出する
			float lineWidth = 1.0f;
			
			// 1 line
			start = new Vector3(m_x	, 			m_y, 		0.0f);
			end   = new Vector3(m_x + m_width, 	m_y, 		0.0f);
			// getLineQuads offsets horizontal edges toward +y and vertical ones toward +x, so the
			// top and left bands lie inside the rectangle and the bottom and right bands outside;
			// with m_x 0 and m_width 10 the right band spans x 10 to 11. Emitting corners 0, 1, 3,
			// 2 goes around each band's outline.
			quads = RenderObjectLine.getLineQuads(lineWidth, start, end);
						
			GL.Color(m_color);
			GL.Vertex(quads[0] * ViewPort.scaleSizePar());
			GL.Color(m_color);
			GL.Vertex(quads[1] * ViewPort.scaleSizePar());
			GL.Color(m_color);
			GL.Vertex(quads[3] * ViewPort.scaleSizePar());
			GL.Color(m_color);
			GL.Vertex(quads[2] * ViewPort.scaleSizePar());
			
			
			
			// 2 line
			start = new Vector3(m_x		, 			m_y, 			0.0f);
			end   = new Vector3(m_x		, 			m_y + m_height, 0.0f);
			quads = RenderObjectLine.getLineQuads(lineWidth, start, end);
			
			GL.Color(m_color);
			GL.Vertex(quads[0] * ViewPort.scaleSizePar());
			GL.Color(m_color);
			GL.Vertex(quads[1] * ViewPort.scaleSizePar());
			GL.Color(m_color);
			GL.Vertex(quads[3] * ViewPort.scaleSizePar());
			GL.Color(m_color);
			GL.Vertex(quads[2] * ViewPort.scaleSizePar());
			// 3 line
			start = new Vector3(m_x + m_width, 	m_y, 			0.0f);
			end   = new Vector3(m_x + m_width, 	m_y + m_height, 0.0f);
			quads = RenderObjectLine.getLineQuads(lineWidth, start, end);
			GL.Color(m_color);
			GL.Vertex(quads[0] * ViewPort.scaleSizePar());
			GL.Color(m_color);
			GL.Vertex(quads[1] * ViewPort.scaleSizePar());
			GL.Color(m_color);
			GL.Vertex(quads[3] * ViewPort.scaleSizePar());
			GL.Color(m_color);
			GL.Vertex(quads[2] * ViewPort.scaleSizePar());
			// 4 line
			start = new Vector3(m_x	    , m_y + m_height, 0.0f);
			end   = new Vector3(m_x + m_width, m_y + m_height, 0.0f);
			quads = RenderObjectLine.getLineQuads(lineWidth, start, end);
			GL.Color(m_color);
			GL.Vertex(quads[0] * ViewPort.scaleSizePar());
			GL.Color(m_color);
			GL.Vertex(quads[1] * ViewPort.scaleSizePar());
			GL.Color(m_color);
			GL.Vertex(quads[3] * ViewPort.scaleSizePar());
			GL.Color(m_color);
			GL.Vertex(quads[2] * ViewPort.scaleSizePar());
		}
	}
	
	class RenderObjectFillRect : RenderObject
	{
		// set in constructor
		private float m_x, m_y, m_width, m_height;
		
		public RenderObjectFillRect(float x, float y, float width, float height,  Material mat, Color col)
		{
			m_x = x;
			m_y = y;
			m_width = width;
			m_height = height;
			m_material = mat;
			m_color = col;
		}
		
		public override void draw ()
		{
			Vector3[] vertex = new Vector3[4];
			vertex[0] = new Vector3(m_x			 		, m_y				, 0.0f);
			vertex[1] = new Vector3(m_x + m_width		, m_y				, 0.0f);
			vertex[2] = new Vector3(m_x				 	, m_y+ m_height		, 0.0f);
			vertex[3] = new Vector3(m_x + m_width		, m_y+ m_height		, 0.0f);
			
			// Clipping runs on unscaled corners; emitting 0, 1, 3, 2 visits (x,y), (x+w,y),
			// (x+w,y+h), (x,y+h), tracing the perimeter instead of crossing it.
			Clip.ClipRect(m_clipRect, ref vertex);
			for (int i = 0; i < 4; i++) {
				vertex[i].x *= ViewPort.scaleSizePar();
				vertex[i].y *= ViewPort.scaleSizePar();
				vertex[i].z *= ViewPort.scaleSizePar();
			}
			
			GL.Color(m_color);
			GL.Vertex(vertex[0]);
			GL.Color(m_color);
			GL.Vertex(vertex[1]);
			GL.Color(m_color);
			GL.Vertex(vertex[3]);
			GL.Color(m_color);
			GL.Vertex(vertex[2]);
		}
	}

}

/*
 * Draws the outline of an elliptical arc as a band 2.5 units thick. It emits GL colour and vertex
 * calls inside whatever GL drawing mode the caller has begun.
 */
using Java;
using UnityEngine;

namespace Java
{
	internal class RenderObjectArc : RenderObject
	{
		private float m_x;

		private float m_y;

		private float m_width;

		private float m_height;

		private float m_startAngle;

		private float m_arcAngle;

		private float m_lineWidth;

		public RenderObjectArc(float x, float y, float width, float height, float startAngle, float arcAngle, Material mat, Color col)
		{
			// The bounding box's top-left corner and size become a centre and half-axes, scaled by
			// ViewPort.scaleSizePar(). For example, x 10, width 40 and scale 2 give centre x (10 +
			// 20) × 2 = 60 and half-width 40 × 2 × 0.5 = 40.
			this.m_x = x + width / 2f;
			this.m_y = y + height / 2f;
			this.m_x *= ViewPort.scaleSizePar();
			this.m_y *= ViewPort.scaleSizePar();
			this.m_width = width * ViewPort.scaleSizePar() * 0.5f;
			this.m_height = height * ViewPort.scaleSizePar() * 0.5f;
			this.m_arcAngle = arcAngle;
			this.m_startAngle = startAngle;
			this.m_material = mat;
			this.m_color = col;
			this.m_lineWidth = 2.5f;
		}

		public override void draw()
		{
			int num = 36;
			// Angles are in degrees and truncated to whole 10-degree steps: start 45 and arc 90
			// give steps 4 to 12, covering 40 to 130 degrees.
			int num2 = (int)(this.m_startAngle / 10f);
			int num3 = (int)(this.m_arcAngle / 10f);
			for (int i = num2; i < num3 + num2; i++)
			{
				// Each step emits inner, outer, outer and inner corners, with the inner ones 2.5
				// units inside each half-axis.
				float num4 = -this.m_lineWidth;
				float f = (float)i / (float)num * 3.1415927f * 2f;
				float num5 = Mathf.Cos(f) * (this.m_width + num4);
				float num6 = Mathf.Sin(f) * (this.m_height + num4);
				GL.Color(this.m_color);
				GL.Vertex3(this.m_x + num5, this.m_y + num6, 0f);
				float num7 = Mathf.Cos(f) * this.m_width;
				float num8 = Mathf.Sin(f) * this.m_height;
				GL.Color(this.m_color);
				GL.Vertex3(this.m_x + num7, this.m_y + num8, 0f);
				float f2 = (float)(i + 1) / (float)num * 3.1415927f * 2f;
				float num9 = Mathf.Cos(f2) * this.m_width;
				float num10 = Mathf.Sin(f2) * this.m_height;
				GL.Color(this.m_color);
				GL.Vertex3(this.m_x + num9, this.m_y + num10, 0f);
				float num11 = Mathf.Cos(f2) * (this.m_width + num4);
				float num12 = Mathf.Sin(f2) * (this.m_height + num4);
				GL.Color(this.m_color);
				GL.Vertex3(this.m_x + num11, this.m_y + num12, 0f);
			}
		}
	}
}

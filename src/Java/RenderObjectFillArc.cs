/*
 * Draws a filled elliptical sector from its centre, emitting one four-vertex group per 10-degree
 * step.
 */
using Java;
using UnityEngine;

namespace Java
{
	internal class RenderObjectFillArc : RenderObject
	{
		private float m_x;

		private float m_y;

		private float m_width;

		private float m_height;

		private float m_startAngle;

		private float m_arcAngle;

		public RenderObjectFillArc(float x, float y, float width, float height, float startAngle, float arcAngle, Material mat, Color col)
		{
			// Same conversion of the top-left box into a scaled centre and half-axes as the
			// outline arc.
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
		}

		public override void draw()
		{
			int num = 36;
			// Start and arc are truncated to 10-degree steps, so an arc under 10 degrees draws
			// nothing.
			int num2 = (int)(this.m_startAngle / 10f);
			int num3 = (int)(this.m_arcAngle / 10f);
			for (int i = num2; i < num3 + num2; i++)
			{
				float f = (float)i / (float)num * 3.1415927f * 2f;
				float num4 = Mathf.Cos(f) * this.m_width;
				float num5 = Mathf.Sin(f) * this.m_height;
				GL.Color(this.m_color);
				GL.Vertex3(this.m_x + num4, this.m_y + num5, 0f);
				float f2 = (float)(i + 1) / (float)num * 3.1415927f * 2f;
				float num6 = Mathf.Cos(f2) * this.m_width;
				float num7 = Mathf.Sin(f2) * this.m_height;
				GL.Color(this.m_color);
				GL.Vertex3(this.m_x + num6, this.m_y + num7, 0f);
				// The centre is emitted twice so each step still gives four vertices; the last two
				// coincide and the group covers one wedge.
				GL.Color(this.m_color);
				GL.Vertex3(this.m_x, this.m_y, 0f);
				GL.Color(this.m_color);
				GL.Vertex3(this.m_x, this.m_y, 0f);
			}
		}
	}
}

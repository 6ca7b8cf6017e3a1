/*
 * Base for drawable items holding a clip rectangle, colour and material. Subclasses override draw
 * to emit GL vertices, and getImage returns null unless overridden.
 */
using Java;
using UnityEngine;

namespace Java
{
	internal class RenderObject
	{
		protected Rect m_clipRect;

		protected Color m_color;

		protected Material m_material;

		public RenderObject()
		{
		}

		public virtual void draw()
		{
		}

		public virtual Color getColor()
		{
			return this.m_color;
		}

		public virtual Material getMaterial()
		{
			return this.m_material;
		}

		public virtual UnityEngine.Texture getImage()
		{
			return null;
		}

		public void setClip(Rect clipRect)
		{
			this.m_clipRect = clipRect;
		}

		public Rect getRect()
		{
			return this.m_clipRect;
		}
	}
}

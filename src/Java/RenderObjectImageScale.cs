/*
 * Draws a chosen pixel region of an Image's texture stretched over a view rectangle, untinted. The
 * constructor only stores the Image and the two Rects. draw converts the cut rectangle to UVs and
 * clamps them into the texture. It then emits four vertices whose position and size are already
 * multiplied by ViewPort.scaleSizePar, with no call to Clip.ClipRect.
 */
using UnityEngine;

namespace Java
{
	/*
	 * グラフィック専用
	 */
	class RenderObjectImageScale : RenderObject
	{
		//  表示用
		private Image m_image;
		private Rect m_viewRect;
		private Rect m_cutRect;
		
		public RenderObjectImageScale (Image image, Rect viewRect,Rect cutRect){
			Initialize(image, viewRect, cutRect);
		}
		
		/**
	 	* Initialize
	 	*/
		private void Initialize (Image image,Rect viewRect,Rect cutRect)
		{
			m_image = image;
			m_viewRect = viewRect;
			m_cutRect = cutRect;
		}
		public override void draw ()
		{
			drawGL ();
		}
		
		private void drawGL ()
		{
			if (m_image == null || m_image.m_texture == null || m_image.m_texture.mainTexture == null) {
				Log.debug ("image null");
				return;
			}
			
			// 色調設定
			m_image.m_texture.color = new Color (1, 1, 1, 1);
			
			// テクスチャ属性
			float texw = m_image.m_texture.mainTexture.width;
			float texh = m_image.m_texture.mainTexture.height;
			
			// 表示UV座標
			float srcy      = m_cutRect.y;
			float srch     = m_cutRect.height;
			float srcx      = m_cutRect.x;
			float srcw     = m_cutRect.width;
			
			// 表示位置
			float dx		= m_viewRect.x;
			float dy		= m_viewRect.y;

			// テクスチャ貼り付け位置の設定
			float srcStartY     = ((float)srcy      ) / texh;
			float srcEndY       = ((float)(srcy +srch )) / texh;
			float srcStartX     = ((float)srcx   ) / texw;
			float srcEndX       = ((float)(srcx +srcw )) / texw;
			
			Vector3[] vertices = new Vector3[4];
			Vector3[] uvs      = new Vector3[4];
			
			Vector3 pos = new Vector3 (dx*ViewPort.scaleSizePar(), dy*ViewPort.scaleSizePar(), 0);

			// Clamps keep UVs inside the texture while the quad keeps the full view size; e.g.
			// texw 512 with cut x 0 and width 600 gives an end of 600/512 ≈ 1.17, clamped to 1, so
			// the 512 available pixels fill the whole quad.
			if(srcStartY>1) srcStartY=1;
			
			if(srcStartX<0) srcStartX=0;
			
			if(srcEndY > 1){
				srcEndY=1;
				srch = (int)texh;
			}
			if(srcEndX > 1){
				srcEndX=1;
				srcw = (int)texw;
			}
			uvs[0] = new Vector3(srcStartX,	1.0f-srcStartY,0);
			vertices[0] = new Vector3(0, 0, 0) + pos;
			uvs[1] = new Vector3(srcStartX,	1.0f-srcEndY,0);
			vertices[1] = new Vector3(0, m_viewRect.height * ViewPort.scaleSizePar(), 0) + pos;
			uvs[2] = new Vector3(srcEndX, 1.0f - srcEndY,0);
			vertices[2] = new Vector3(m_viewRect.width * ViewPort.scaleSizePar(), m_viewRect.height * ViewPort.scaleSizePar(), 0) + pos;
			uvs[3] = new Vector3(srcEndX,  1.0f - srcStartY,0);
			vertices[3] = new Vector3(m_viewRect.width * ViewPort.scaleSizePar(), 0, 0) + pos;
			for (int i=3; i>=0; i--) {
				GL.Color (new Color (1, 1, 1, 1));
				GL.TexCoord (uvs [i]);
				GL.Vertex (vertices [i]);
			}
		}
	}

}

/*
 * Sends caller-built vertex, UV and color arrays to GL as they are, and offers UvOffset to pull UV
 * corners inward by a margin. The constructor binds the texture to the material when one is given
 * and takes a fallback color from the first entry of colors. draw emits the arrays into the
 * current batch. A nine-vertex array is the exception: draw ends the batch, draws three triangles
 * in a GL.TRIANGLES batch, then reopens GL.QUADS, so it assumes a quads batch is open when called.
 */
using UnityEngine;

namespace Java
{
	/**
	 * RenderObject派生クラス 
	 * 
	 * 	プリミティブ描画
	 */
	class RenderObjectPrimitives : RenderObject
	{
		UnityEngine.Texture m_image;
		Vector3[] m_primitives;
		Vector2[] m_uvs;
		Color[] m_colors;

		public RenderObjectPrimitives(Vector3[]  primitives, Vector2[] uvs, Color[] colors, UnityEngine.Texture image, Material mat) 
		{
			m_primitives = primitives; m_colors = colors; m_uvs = uvs; 
			m_image = image;
			m_material = mat;
			if (mat != null)
			{
				// マテリアルにテクスチャを設定する
				m_material.mainTexture = m_image;
			}
			// A non-null colors array needs at least one element, since index 0 is read here.
			if(m_colors!=null){
					m_color = m_colors[0];
			} else{
					m_color = Color.white;
			}
		}
		public static void UvOffset(float tex_margin,
												ref float leftTopX,
												ref float leftTopY,
												ref float rightTopX,
												ref float rightTopY,
												ref float leftBottomX,
												ref float leftBottomY,
												ref float rightBottomX,
												ref float rightBottomY)
		{
			//↓の処理は裏技、逆に左上、右下頂点が手前にきてしまったらUV座標をマージン分マイナスする

			float adjustvalue = tex_margin;

			// The originals are copied first so every test below compares unadjusted values, not
			// ones already moved earlier in this method.
			float tmp_leftTopX     =    leftTopX      ;
			float tmp_leftTopY     =    leftTopY      ;
			float tmp_rightTopX    =    rightTopX     ;
			float tmp_rightTopY    =    rightTopY     ;
			float tmp_leftBottomX  =    leftBottomX   ;
			float tmp_leftBottomY  =    leftBottomY   ;
			float tmp_rightBottomX =    rightBottomX  ;
			float tmp_rightBottomY =    rightBottomY  ;

			// A coordinate below any of the other three gets +margin and the largest gets -margin,
			// pulling opposite corners toward each other; e.g. leftTopX 0 and rightTopX 10 with
			// margin 0.5 become 0.5 and 9.5. When all four are equal none is below another, so all
			// move by -margin.
			if(
			tmp_leftTopX < tmp_rightTopX  ||
			tmp_leftTopX < tmp_leftBottomX||
			tmp_leftTopX < tmp_rightBottomX
			){
				leftTopX      =       leftTopX
			+	adjustvalue;
			}
			else
			{
				leftTopX      =   leftTopX - adjustvalue;
			}
		
		    if(
			tmp_rightTopX < tmp_leftTopX  ||
			tmp_rightTopX < tmp_leftBottomX||
			tmp_rightTopX < tmp_rightBottomX
			){
				rightTopX     =       rightTopX    
			+	adjustvalue;
			}
			else
			{
				rightTopX     =   rightTopX - adjustvalue;
			}
	        if(
			tmp_leftBottomX < tmp_rightTopX  ||
			tmp_leftBottomX < tmp_leftTopX||
			tmp_leftBottomX < tmp_rightBottomX
			){
				leftBottomX   =       leftBottomX  
			+	adjustvalue;
			}
			else
			{
				leftBottomX   =   leftBottomX - adjustvalue;
			}
	         if(
			tmp_rightBottomX < tmp_leftBottomX  ||
			tmp_rightBottomX < tmp_leftTopX||
			tmp_rightBottomX < tmp_rightTopX
			){
				rightBottomX  =       rightBottomX 
			+	adjustvalue;
			}else
			{
				rightBottomX  =   rightBottomX - adjustvalue;
			}
			if(
			tmp_leftTopY < tmp_rightTopY  ||
			tmp_leftTopY < tmp_leftBottomY||
			tmp_leftTopY < tmp_rightBottomY
			){
				leftTopY      =       leftTopY     
			+	adjustvalue;
			}
			else
			{
				leftTopY      =   leftTopY - adjustvalue;
			}
		
		    if(
			tmp_rightTopY < tmp_leftTopY  ||
			tmp_rightTopY < tmp_leftBottomY||
			tmp_rightTopY < tmp_rightBottomY
			){
				rightTopY     =       rightTopY    
			+	adjustvalue;
			}
			else
			{
				rightTopY     =   rightTopY - adjustvalue;
			}
	        if(
			tmp_leftBottomY < tmp_rightTopY  ||
			tmp_leftBottomY < tmp_leftTopY||
			tmp_leftBottomY < tmp_rightBottomY
			){
				leftBottomY   =       leftBottomY  
			+	adjustvalue;
			}
			else
			{
				leftBottomY   =   leftBottomY - adjustvalue;
			}
	         if(
			tmp_rightBottomY < tmp_leftBottomY  ||
			tmp_rightBottomY < tmp_leftTopY||
			tmp_rightBottomY < tmp_rightTopY
			){
				rightBottomY  =       rightBottomY 
			+	adjustvalue;
			}else
			{
				rightBottomY  =   rightBottomY - adjustvalue;
			}
		}
		public override void draw ()
		{
			int len = m_primitives.Length;
			if(len == 9){
				GL.End();
				
				GL.Begin(GL.TRIANGLES);
				for (int i=0; i<len; i++) {
					// With no array each vertex uses m_color, a shorter array repeats its first
					// entry, otherwise entry i is used; m_uvs must hold at least len entries.
					if(m_colors == null)
					{
						GL.Color (m_color);
					}
					else if(m_colors.Length < len)
					{
						GL.Color (m_colors[0]);
					}
					else
					{
						GL.Color (m_colors[i]);
					}
					GL.TexCoord (m_uvs [i]);
					GL.Vertex (m_primitives [i]);
				}
				GL.End();
				GL.Begin(GL.QUADS);
				
			}else{
				for (int i=0; i<len; i++) {
					if(m_colors == null)
					{
						GL.Color (m_color);
					}
					else if(m_colors.Length < len)
					{
						GL.Color (m_colors[0]);
					}
					else
					{
						GL.Color (m_colors[i]);
					}
					GL.TexCoord (m_uvs [i]);
					GL.Vertex (m_primitives [i]);
				}
			}
			
		}
		
		override public UnityEngine.Texture getImage(){
			return m_image;
		}
	}

}

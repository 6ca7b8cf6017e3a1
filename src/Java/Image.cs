/*
 * Wraps a Unity material and a size as a drawable image. The constructor picks an additive or
 * vertex-lit shader from Resources. The byte-array factory copies the bytes after the offset,
 * decodes them into a texture the image owns, and takes width and height from the decoded texture.
 * dispose destroys the material and the owned texture and zeroes the size, so the image must not
 * be drawn afterwards.
 */
using UnityEngine;

namespace Java
{
	public class Image
	{
		public Material m_texture;
		public int m_width;
		public int m_height;
		public int m_offsetX;
		public int m_offsetY;
		
		public int m_alpha;
		public int m_transColor;
		public bool m_transFlg;
		private Texture2D m_ownTex;
		
		protected Image(bool bAdd=false)

		{
			if (bAdd) {
				m_texture = new Material((Resources.Load ("Shader/Additive") as Shader));
			} else {
				m_texture = new Material((Resources.Load ("Shader/VertexLit") as Shader));
			}
		}
		
		public static Image createImage( int width, int height )
		{
			return createImage(width,height,false);
		}
		
		/// <summary>
		/// This overload makes no texture, so m_ownTex stays null and width and height are taken as
		/// given.
		/// </summary>
		public static Image createImage( int width, int height, bool bAdd)
		{
			Image image = new Image(bAdd);
			
			image.m_width = width;
			image.m_height = height;
			image.m_offsetX = 0;
			image.m_offsetY = 0;
			
			return image;
		}

		public static Image createImage( int width, int height, int[] data, int off )
		{
			Log.incompletion("createImage.");
			return null;
		}
		
		public static Image createImage( int width, int height, byte[] data, int off )
		{
			return createImage(width,height,data,off,false);
		}
		
		public static Image createImage( int width, int height, byte[] data, int off, bool bAdd )
		{
			Image image = new Image(bAdd);
			
			image.m_width = width;
			image.m_height = height;
			
			
			// Copies everything from off to the end. An off equal to data.Length gives an empty
			// array, and an off past the end throws.
			byte[] subData = new byte[data.Length - off];
			
			for( int i=off;i<data.Length;i++) {
				subData[i-off] = data[i];
			}
			
			// テクスチャを作成
			Texture2D tempTex = new Texture2D(6, 6, TextureFormat.RGBA32, false);
			
			// テクスチャにデータを持たせます
			tempTex.LoadImage(subData);
			// LoadImage replaces the 6x6 placeholder size with the decoded image's size, so width
			// and height are read back afterwards.
			tempTex.filterMode = FilterMode.Bilinear;
			
			// テクスチャを張ります
			image.m_texture.mainTexture = tempTex;
			image.m_ownTex = tempTex;
			image.m_width = tempTex.width;
			image.m_height = tempTex.height;
			
			return image;
		}
		
		public void dispose()
		{
			if( m_texture != null ) {
				UnityEngine.Object.Destroy( m_texture );
			}
			// Only a texture created by the byte-array factory is owned here; a texture assigned
			// to the material from elsewhere is not destroyed.
			if( m_ownTex != null ) {
				UnityEngine.Object.Destroy( m_ownTex );
			}
			m_ownTex = null;
			
			m_texture = null;
			this.m_width = 0;
			this.m_height = 0;
			
			this.m_transColor = 0;
			this.m_transFlg = false;
		}
		
		public int getAlpha()
		{
			return this.m_alpha;
		}
		
		public Graphics getGraphics()
		{
			return Graphics.getGraphics();
		}
		
		public int getHeight()
		{
			return this.m_height;
		}
		
		public int getTransparentColor()
		{
			return this.m_transColor;
			
		}
		
		public int getWidth()
		{
			return this.m_width;
		}
		
		public void setAlpha( int alpha )
		{
			this.m_alpha = alpha;
		}
		
		public void setTransparentColor( int color )
		{
			this.m_transColor = color;
		}
		
		public void setTransparentEnabled( bool enabled )
		{
			Log.incompletion("setTransparentEnabled.");
		}
	}
	
}

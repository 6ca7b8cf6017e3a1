/*
 * Stores a name with a width and height that are fixed at construction and only readable
 * afterwards.
 */
namespace Java
{
	public class TextureInfo {
		private int m_width;
		private int m_height;
		private string m_name;
		
		public TextureInfo( string name, int width, int height )
		{
			this.m_name = name;
			this.m_width = width;
			this.m_height = height;
		}
		
		public int getWidth()
		{
			return this.m_width;
		}
		
		public int getHeight()
		{
			return this.m_height;
		}
		
		public string getName()
		{
			return this.m_name;
		}
	}

}

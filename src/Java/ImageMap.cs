/*
 * Declares public fields for cell images, map data, cell and map sizes and a window position.
 * Every constructor and method only logs an incompletion, so arrays stay null and sizes and
 * positions stay 0 unless callers set the fields directly.
 */
using UnityEngine;

namespace Java {
public class ImageMap
{
	public Image[] m_images;
	public int[] m_data;
	public int m_cellWidth;
	public int m_cellHeight;
	public int m_mapWidth;
	public int m_mapHeight;
	public int m_x;
	public int m_y;

	protected ImageMap()
	{
		Log.incompletion("ImageMap.");
	}

	public ImageMap( int cellWidth, int cellHeight )
	{
		Log.incompletion("ImageMap.");
	}

	public ImageMap( int cellWidth, int cellHeight, int mapWidth, int mapHeight, byte[] data, Image[] images )
	{
		Log.incompletion("ImageMap.");
	}

	public ImageMap( int cellWidth, int cellHeight, int mapWidth, int mapHeight, int[] data, Image[] images )
	{
		Log.incompletion("ImageMap.");
	}

	public ImageMap( int cellWidth, int cellHeight, int mapWidth, int mapHeight, int[] data, Image[] images, bool concat )
	{
		Log.incompletion("ImageMap.");
	}

	/// <summary>
	/// Moving the window by dx, dy changes no field.
	/// </summary>
	public void moveWindowLocation( int dx, int dy )
	{
		Log.incompletion("moveWindowLocation.");
	}

	public void setImageMap( int mapWidth, int mapHeight, byte[] data, Image[] images )
	{
		Log.incompletion("setImageMap.");
	}

	public void setImageMap( int mapWidth, int mapHeight, int[] data, Image[] images )
	{
		Log.incompletion("setImageMap.");
	}

	public void setImageMap( int mapWidth, int mapHeight, int[] data, Image[] images, bool concat )
	{
		Log.incompletion("setImageMap.");
	}
	
	/// <summary>
	/// The window size and location are discarded here and in setWindowLocation; m_x and m_y are
	/// not updated.
	/// </summary>
	public void setWindow( int x, int y, int width, int height )
	{
		Log.incompletion("clearClip.");
	}

	public void setWindowLocation( int x, int y )
	{
		Log.incompletion("clearClip.");
	}
}

}

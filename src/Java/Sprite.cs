/*
 * Sprite with eight transform codes and frame, collision and reference-pixel methods. Apart from
 * the first constructor storing its image, every member only logs an incompletion and returns 0,
 * false or nothing.
 */
using UnityEngine;

namespace Java {
public class Sprite {
	/// <summary>
	/// The mirror codes 4 to 7 repeat the rotations of codes 0 to 3 with 4 added.
	/// </summary>
	public const int TRANS_NONE = 0;
	public const int TRANS_ROT90 = 1;
	public const int TRANS_ROT180 = 2;
	public const int TRANS_ROT270 = 3;
	public const int TRANS_MIRROR = 4;
	public const int TRANS_MIRROR_ROT90 = 5;
	public const int TRANS_MIRROR_ROT180 = 6;
	public const int TRANS_MIRROR_ROT270 = 7;
	
	private Image		m_image;

	public Sprite( Image image )
	{
		Log.incompletion("Sprite.");
		// The image is stored, but no method of this class reads it.
		m_image	= image;
	}

	public Sprite( Image image, int frameWidth, int frameHeight )
	{
		// Neither the frame size nor the image is kept, so m_image stays null.
		Log.incompletion("Sprite.");
	}

	public Sprite( Sprite s )
	{
		// Nothing is copied from the source sprite.
		Log.incompletion("Sprite.");
	}
	
	public bool collidesWith( Image image, int x, int y, bool pixelLevel )
	{
		// No collision is ever reported, whatever the arguments.
		Log.incompletion("collidesWith.");
		return false;
	}

	public bool collidesWith( Sprite s, bool pixelLevel )
	{
		Log.incompletion("collidesWith.");
		return false;
	}

	public bool collidesWith( TiledLayer t, bool pixelLevel )
	{
		Log.incompletion("collidesWith.");
		return false;
	}

	public void defineCollisionRectangle( int x, int y, int width, int height )
	{
		Log.incompletion("defineCollisionRectangle.");
	}
	
	public void defineReferencePixel( int x, int y )
	{
		Log.incompletion("defineReferencePixel.");
	}

	/// <summary>
	/// Frame and reference-pixel queries all return 0, so frame counts look empty.
	/// </summary>
	public int getFrame()
	{
		Log.incompletion("getFrame.");
		return 0;
	}

	public int getFrameSequenceLength()
	{
		Log.incompletion("getFrameSequenceLength.");
		return 0;
	}

	public int getRawFrameCount()
	{
		Log.incompletion("getRawFrameCount.");
		return 0;
	}

	public int getRefPixelX()
	{
		Log.incompletion("getRefPixelX.");
		return 0;
	}

	public int getRefPixelY()
	{
		Log.incompletion("getRefPixelY.");
		return 0;
	}

	public void nextFrame()
	{
		Log.incompletion("nextFrame.");
	}

	public void paint( Graphics g )
	{
		// Nothing is drawn to the graphics context.
		Log.incompletion("paint.");
	}

	public void prevFrame()
	{
		Log.incompletion("prevFrame.");
	}

	public void setFrame( int sequenceIndex )
	{
		Log.incompletion("setFrame.");
	}

	public void setFrameSequence(int[] sequence)
	{
		Log.incompletion("setFrameSequence.");
	}

	public void setImage( Image img, int frameWidth, int frameHeight )
	{
		Log.incompletion("setImage.");
	}

	public void setRefPixelPosition( int x, int y )
	{
		Log.incompletion("setRefPixelPosition.");
	}

	public void setTransform( int transform )
	{
		Log.incompletion("setTransform.");
	}
}

}

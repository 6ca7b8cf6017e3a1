/*
 * Takes an array of sprites, but the constructor keeps none of it, and every method only logs an
 * incompletion, returning 0, null or false as typed.
 */
using UnityEngine;

namespace Java {
public class SpriteSet {

	public SpriteSet( Sprite[] sprites )
	{
		Log.incompletion("SpriteSet.");
	}

	public int getCollisionFlag( int index )
	{
		Log.incompletion("getCollisionFlag.");
		return 0;
	}

	public int getCount()
	{
		Log.incompletion("getCount.");
		return 0;
	}

	public Sprite getSprite( int index )
	{
		Log.incompletion("getSprite.");
		return null;
	}

	public Sprite[] getSprites()
	{
		Log.incompletion("getSprites.");
		return null;
	}

	public bool isCollision( int index1, int index2 )
	{
		// No pair of indices is reported as colliding.
		Log.incompletion("isCollision.");
		return false;
	}

	public void setCollisionAll()
	{
		Log.incompletion("setCollisionAll.");
	}

	private void setCollisionOf(int index)
	{
		Log.incompletion("setCollisionOf.");
	}

}

}

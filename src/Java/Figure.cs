/*
 * Holds a Unity GameObject reference for a 3D figure; every other member only logs an
 * incompletion, with getters returning null or -1 and setters changing nothing.
 */
using UnityEngine;

namespace Java {
public class Figure
{
	public GameObject m_obj;

	/// <summary>
	/// The reference is stored as given and is the only state the class keeps.
	/// </summary>
	public Figure( GameObject obj )
	{
		m_obj	= obj;
	}

	public ActionTable getActionTable()
	{
		Log.incompletion("getActionTable.");
		return null;
	}

	public int getNumPatterns()
	{
		Log.incompletion("getNumPatterns.");
		return -1;
	}

	public void setAction( ActionTable action, int index )
	{
		Log.incompletion("setAction.");
	}

	public void setBlendMode( int mode )
	{
		Log.incompletion("setBlendMode.");
	}

	public void setPattern( int pattern )
	{
		Log.incompletion("setBlendMode.");
	}

	public void setPerspectiveCorrectionEnabled( bool isOn )
	{
		Log.incompletion("setPerspectiveCorrectionEnabled.");
	}

	public void setTexture( Texture texture )
	{
		Log.incompletion("setTexture.");
	}
	
	public void setTextures( Texture[] textures )
	{
		Log.incompletion("setTexture.");
	}

	public void setTime( int frame )
	{
		Log.incompletion("setTime.");
	}

	public void setTransparency( float v )
	{
		Log.incompletion("setTransparency.");
	}

	public void setPosture()
	{
		Log.incompletion("setTransparency.");
	}

	/// <summary>
	/// This overload neither logs nor changes anything, unlike the parameterless one.
	/// </summary>
	public void setPosture( ActionTable act, int num, int frame )
	{

	}
}

}

/*
 * Holds fog colour, density and linear near/far distances set through plain setters; setMode only
 * logs, so the mode constants are not stored.
 */
using UnityEngine;

namespace Java
{
public class Fog
{
	public const int EXPONENTIAL	= 0x50;
	public const int LINEAR			= 0x51;

	private int m_color;
	private float m_density;
	private float m_near;
	private float m_far;
	
	public Fog()
	{
		// All values start at zero until a setter runs.
		m_color = 0;
		m_near = 0.0f;
		m_far = 0.0f;
		m_density = 0.0f;
	}

	/**********************************************/
	public void setColor( int RGB )
	{
		// The colour is kept as a packed int exactly as passed.
		m_color = RGB;
	}

	/**********************************************/
	public void setDensity( float density )
	{
		m_density = density;
	}

	/**********************************************/
	public void setLinear( float near, float far )
	{
		m_near = near;
		m_far = far;
	}

	/**********************************************/
	public void setMode( int mode )
	{
		Log.incompletion("setMode.");
	}
}

}

/*
 * Holds the state for lighting and 3D effects as plain data, with no computation of its own. Light
 * stores a direction, a directional intensity and an ambient intensity. Effect3D stores a Light, a
 * shading mode, a sphere-map texture and a semi-transparency flag. Effect3D's default constructor
 * builds a default Light, and the other constructor and setLight keep the caller's Light object.
 * The threshold accessors only log through Log.incompletion and never keep a value.
 */
using UnityEngine;

namespace Java
{
/****************************************************************/
public class Light
{
	public const int AMBIENT	= 128;
	public const int DIRECTIONAL= 129;
	public const int OMNI		= 130;
	public const int SPOT		= 131;

	/// <summary>
	/// Both the constructor and setDirection store the direction as given, with no null check and
	/// no normalization.
	/// </summary>
	private Vector3D m_dir;
	/// <summary>
	/// The intensities are plain ints with no range check, so the constructor and setters accept
	/// any value, including negatives.
	/// </summary>
	private int		m_dirIntensity;
	private int		m_ambIntensity;
	private Vector3D m_position;
	private Color	m_color;

	public Light()
	{
		// The default direction is a unit z axis in 4096 fixed point, with zero intensities.
		m_dir = new Vector3D(0,0,4096);
		m_dirIntensity = 0;
		m_ambIntensity = 0;
		m_position = new Vector3D(0,0,0);
	}

	/// <summary>
	/// The position stays null with this constructor.
	/// </summary>
	public Light( Vector3D dir, int dirIntensity, int ambIntensity )
	{
		// A null dir is stored as is, and getDirection then returns null.
		m_dir = dir;
		m_dirIntensity = dirIntensity;
		m_ambIntensity = ambIntensity;
	}

	/**********************************************/
	// lightモデルで指定した intensity
	public int getAmbIntensity()
	{
		return m_ambIntensity;
	}

	/**********************************************/
	// lightモデルで指定した direction
	public Vector3D getDirection()
	{
		return m_dir;
	}

	/**********************************************/
	// lightモデルで指定した directional intensity
	public int getDirIntensity()
	{
		return m_dirIntensity;
	}

	/**********************************************/
	public void setAmbIntensity( int ambIntensity )
	{
		m_ambIntensity = ambIntensity;
	}

	/**********************************************/
	public void setDirection( Vector3D dir )
	{
		m_dir = dir;
	}

	/**********************************************/
	public void setDirIntensity( int dirIntensity )
	{
		m_dirIntensity = dirIntensity;
	}
}

/****************************************************************/
public class Effect3D
{
	/// <summary>
	/// NORMAL_SHADING applies the light to each triangle; TOON_SHADING uses the threshold and
	/// intensity levels for a cartoon-like look.
	/// </summary>
	private const int NORMAL_SHADING = 0;	// 各三角形に対して光源を反映させる
	private const int TOON_SHADING = 1;		// シェーディング処理は行わず、閾値と強度レベルを利用したトゥーン風効果を行う

	/// <summary>
	/// Light is a class, so this holds a reference to the caller's object. Changes made later
	/// through that Light's setters show here, and getLight returns the same instance.
	/// </summary>
	private Light m_light;
	/// <summary>
	/// setShading and the constructor store any int, not only NORMAL_SHADING or TOON_SHADING.
	/// </summary>
	private int m_shading;
	/// <summary>
	/// A null value here means no sphere map is set, which is the state the default constructor
	/// leaves.
	/// </summary>
	private Texture m_sphereMap;
	private bool m_isSemiTransparentEnabled;
	
	/**********************************************/
	public Effect3D()
	{
		// The default light points along +z with no intensity.
		m_light = new Light();
		m_shading = NORMAL_SHADING;
		m_sphereMap = null;
		m_isSemiTransparentEnabled = false;
	}

	/**********************************************/
	public Effect3D( Light light, int shading, bool isEnabled, Texture sphereMap )
	{
		// Nothing checks light for null, so getLight can return null.
		m_light = light;
		m_shading = shading;
		m_sphereMap = sphereMap;
		// isEnabled sets the initial semi-transparency state.
		m_isSemiTransparentEnabled = isEnabled;
	}
	
	/**********************************************/
	public Light getLight()
	{
		return m_light;
	}
	
	/**********************************************/
	public int getShading()
	{
		return m_shading;
	}

	/**********************************************/
	public Texture getSphereMap()
	{
		return m_sphereMap;
	}

	public int getThreshold()
	{
		// Toon thresholds are stubs that return -1; setThreshold stores nothing.
		Log.incompletion("getSphereMap.");
		return -1;
	}

	/// <summary>
	/// Like getThreshold, this logs and returns -1 whatever setThreshold was given.
	/// </summary>
	public int getThresholdHigh()
	{
		Log.incompletion("getThresholdHigh.");
		return -1;
	}

	public int getThresholdLow()
	{
		Log.incompletion("getThresholdHigh.");
		return -1;
	}

	/**********************************************/
	public bool isSemiTransparentEnabled()
	{
		return m_isSemiTransparentEnabled;
	}
	
	/**********************************************/
	public void setLight( Light light )
	{
		m_light = light;
	}

	/**********************************************/
	public void setSemiTransparentEnabled( bool isEnabled )
	{
		m_isSemiTransparentEnabled = isEnabled;
	}
	
	/**********************************************/
	public void setShading( int shading )
	{
		m_shading = shading;
	}

	/**********************************************/
	public void setSphereMap( Texture sphereMap )
	{
		m_sphereMap = sphereMap;
	}

	/**********************************************/
	public void setThreshold( int threshold, int high, int low )
	{
		// The three arguments are dropped, so the threshold getters still return -1 after this
		// call.
		Log.incompletion("setThreshold.");
	}
}

}

/*
 * Wraps a Unity texture together with three materials built from the vertex-lit, additive and
 * subtract shaders under Shader/ in Resources. It also keeps an environment-map flag, an
 * environment texture and a blend mode number. The byte-array constructors decode image data into
 * the texture, and the setters only store values.
 */
using UnityEngine;

namespace Java
{
public class Texture
{
	public const int MODULATE = 0;
	public const int REPLACE  = 1;

	public UnityEngine.Texture m_texture;
	public bool			m_Env;
	public Texture		m_EnvTex;
	public int			m_blendMode;	// Normal or Add or Sub

	public Material		m_defMat;
	public Material		m_addMat;
	public Material		m_subMat;

	public Texture( bool bAdd = false )
	{
		Log.incompletion("Texture.");

		// No image is loaded here, so m_texture stays null.
		m_defMat		= new Material(Resources.Load("Shader/VertexLit") as Shader);
		m_addMat		= new Material(Resources.Load("Shader/Additive") as Shader);
		m_subMat		= new Material(Resources.Load("Shader/Subtract") as Shader);
		m_Env			= false;
	}

	public Texture( byte[] data, bool forEnv, bool bAdd = false )
	{
		m_defMat		= new Material(Resources.Load("Shader/VertexLit") as Shader);
		m_addMat		= new Material(Resources.Load("Shader/Additive") as Shader);
		m_subMat		= new Material(Resources.Load("Shader/Subtract") as Shader);

		// The 256x256 size is only a start; LoadImage resizes the texture to match the decoded
		// image.
		Texture2D	tex	= new Texture2D( 256, 256, TextureFormat.ARGB32, false );
		tex.LoadImage( data );
		tex.filterMode	= FilterMode.Bilinear;
		m_texture		= tex;
		m_Env			= forEnv;
	}
	
	public Texture( byte[] data, bool forEnv, ref int retW, ref int retH, bool bAdd = false )
	{
		m_defMat		= new Material(Resources.Load("Shader/VertexLit") as Shader);
		m_addMat		= new Material(Resources.Load("Shader/Additive") as Shader);
		m_subMat		= new Material(Resources.Load("Shader/Subtract") as Shader);

		Texture2D	tex	= new Texture2D( 256, 256, TextureFormat.ARGB32, false );
		tex.LoadImage( data );
		tex.filterMode	= FilterMode.Bilinear;
		m_texture		= tex;
		m_Env			= forEnv;
		// retW and retH therefore report the decoded size, not 256.
		retW			= tex.width;
		retH			= tex.height;
	}

	/****************************************************************/
	public void setBlendMode( int mode )
	{
		// The mode is only stored; nothing in this class chooses among the three materials by it.
		m_blendMode		= mode;
	}

	/****************************************************************/
	public void setEnvironmentMapEnabled( bool isOn )
	{
		m_Env		= isOn;
	}

	/****************************************************************/
	public void setEnvironmentMapTexture( Texture texture )
	{
		m_EnvTex	= texture;
	}
}

}

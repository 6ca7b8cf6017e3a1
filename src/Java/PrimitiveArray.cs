using UnityEngine;

namespace Java {
/****************************************************************/
public class PrimitiveArray
{
	public Color m_color;

	public int _type;
	public int _param;
	public int _n;
	public int[] _ver_tbl;
	public int[] _col_tbl;
	public int[] _tex_tbl;
	public bool _clip;

	private bool bak_clip;

	public PrimitiveArray(int type, int param, int n, bool do_clip = false)
	{
		// Default grey at half alpha.
		m_color = new Color( 0.5f, 0.5f, 0.5f, 0.5f );
	
		_type = type;
		_param = param;
		_ver_tbl = null;
		_col_tbl = null;
		_tex_tbl = null;
		_clip = do_clip;
		_n = n;
		int count = 0;
		// The element count per primitive is n times 1 to 4, by type. Point sprites count like
		// points. Any other type gives 0 vertices.
		if(type == Graphics3D.PRIMITIVE_POINTS) {
			count = n;
			_col_tbl = new int[n];
		} else if(type == Graphics3D.PRIMITIVE_LINES) {
			count = n*2;
			_col_tbl = new int[n*2];
		} else if(type == Graphics3D.PRIMITIVE_TRIANGLES) {
			count = n*3;
			_col_tbl = new int[n*3];
		} else if(type == Graphics3D.PRIMITIVE_QUADS) {
			count = n*4;
			_col_tbl = new int[n*4];
		} else if(type == Graphics3D.PRIMITIVE_POINT_SPRITES) {
			count = n;
			_col_tbl = new int[n];
		}
			
		// Three ints (x, y, z) per vertex. For example, triangles with n=2 gives 6 vertices
		// and 18 ints.
		_ver_tbl = new int[count*3];

		if(type == Graphics3D.PRIMITIVE_POINT_SPRITES) {
			// For point sprites, 8 ints for one shared set when param is 0x1000, or 8 per
			// element when it is 0x3000.
			if(param == 0x1000) {
				_tex_tbl = new int[8];
			} else if(param == 0x3000) {
				_tex_tbl = new int[count*8];
			}
		} else {
			// Later checks overwrite earlier arrays. Bit 0x0800 leaves a color table of n and a
			// texture table of count*2. Any 0x3000 bit finally sizes the texture table as n*8.
			if((param & 0x0800) != 0) {
				_col_tbl = new int[n];
			}
			if((param & 0x3000) != 0) {
				_tex_tbl = new int[count*2];
			}
			if((param & 0x0800) != 0) {
				_tex_tbl = new int[count*2];
			}
			if((param & 0x3000) != 0) {
				_tex_tbl = new int[n*4*2];
			}
		}
	}

	public int[]	getVertexArray()
	{
		return _ver_tbl;
	}

	public int[]	getColorArray()
	{
		return _col_tbl;
	}

	/// <summary>
	/// Shares the texture-coordinate array; both getters return the same instance.
	/// </summary>
	public virtual int[]	getPointSpriteArray()
	{
		return _tex_tbl;
	}

	public virtual int[]	getTextureCoordArray()
	{
		return _tex_tbl;
	}

	public virtual int[]	getNormalArray()
	{
		return null;
	}

	public virtual int		getParam()
	{
		Log.incompletion("実装されていません.");
		return _param;
	}

	public virtual int	getType()
	{
		return _type;
	}

	public virtual int	size()
	{
		Log.incompletion("実装されていません");
		// -1 means size is not reported.
		return -1;
	}

	public virtual bool	doClip()
	{
		return _clip;
	}
}

}

/*
 * Stores the layout parameters for drawing figures: an affine transform, x and y scale, centre
 * point, parallel-projection size and perspective values. Setters write the fields directly and
 * getters read them back. The transform can only be given through the constructor, because the
 * transform setters and selectAffineTrans store nothing.
 */
using UnityEngine;

namespace Java
{
public class FigureLayout
{
	private AffineTrans m_trans;
	private int m_x_scale;
	private int m_y_scale;
	private int m_cx;
	private int m_cy;
	private int m_zNear;
	private int m_zFar;
	private int m_width;
	private int m_height;
	private int m_angle;

	/// <summary>
	/// Defaults are no transform, scale 1 on both axes and centre (1, 1); projection size and
	/// perspective fields stay 0.
	/// </summary>
	public FigureLayout()
	{
		m_trans = null;
		m_x_scale = 1;
		m_y_scale = 1;
		m_cx = 1;
		m_cy = 1;
	}

	/**********************************************/
	// Transと縮尺度指定（X）と縮尺度指定（Y）と中心位置指定（X）と中心位置指定（Y）　の５つの要素を持つインスタンスを生成する。
	public FigureLayout( AffineTrans trans, int x_scale, int y_scale, int cx, int cy )
	{
		m_trans = trans;
		m_x_scale = x_scale;
		m_y_scale = y_scale;
		m_cx = cx;
		m_cy = cy;
	}

	/**********************************************/
	// アフィン変換行列を返します。アフィン変換をしない場合は null を返します。
	public AffineTrans getAffineTrans()
	{
		return m_trans;
	}

	/**********************************************/
	//　中心位置のX座標を返します。
	public int getCenterX()
	{
		return m_cx;
	}

	/**********************************************/
	//　中心位置のY座標を返します。
	public int getCenterY()
	{
		return m_cy;
	}

	/**********************************************/
	//　平行投影での縦方向のサイズを返我します。
	public int getParallelHeight()
	{
		return m_height;
	}

	/**********************************************/
	//　平行投影での横方向のサイズを返我します。
	public int getParallelWidth()
	{
		return m_width;
	}

	/**********************************************/
	//　縮⼩拡大率 の横方向の値を返します。
	public int getScaleX()
	{
		return m_x_scale;
	}

	/**********************************************/
	//　縮⼩拡大率 の縦方向の値を返します。
	public int getScaleY()
	{
		return m_y_scale;
	}

	/**********************************************/
	//　現在のアフィン変換行列がアフィン変換行列リストの内の何番目か設定します。
	public void selectAffineTrans( int index )
	{
		// Only logs; the index is not kept anywhere.
		Log.incompletion("selectAffineTrans");
	}

	/**********************************************/
	//　現在のアフィン変換行列を設定します。
	public void setAffineTrans( AffineTrans at )
	{
		// Logs at debug level and discards the argument, so getAffineTrans still returns the
		// constructor's value.
		Log.debug("setAffineTrans");
	}

	/**********************************************/
	//　アフィン変換行列リストを設定します。　
	public void setAffineTransArray( AffineTrans[] at )
	{
		// Only logs; the array is not kept.
		Log.incompletion("AffineTrans");
	}

	/**********************************************/
	//　中⼼位置を指定します。
	public void setCenter( int cx, int cy )
	{
		m_cx = cx;
		m_cy = cy;
	}

	/**********************************************/
	//　平⾏投影での横幅と縦幅を指定します。
	public void setParallelSize( int width, int height ) 
	{
		m_width = width;
		m_height = height;
	}

	/**********************************************/
	//　鏡⾯までの距離、奥⾏きの⼤きさ、および視球の⼤きさを直接指定することで透視投影モードを指定します。
	public void setPerspective( int zNear, int zFar, int angle )
	{
		// zNear, zFar and angle are stored, but none of the getters here read them.
		m_zNear = zNear;
		m_zFar = zFar;
		m_angle = angle;
	}

	/**********************************************/
	public void setPerspective( int zNear, int zFar, int width, int height )
	{
		// Writes the same width and height fields as setParallelSize, so getParallelWidth and
		// getParallelHeight report whichever of the two calls ran last.
		m_zNear = zNear;
		m_zFar = zFar;
		m_width = width;
		m_height = height;
	}

	/**********************************************/
	//　縮⼩拡大率を指定します。⾃動計算で作られた縮⼩率を⾃由に変更するのに使います。
	public void setScale( int x_scale, int y_scale )
	{
		m_x_scale = x_scale;
		m_y_scale = y_scale;
	}
}

}

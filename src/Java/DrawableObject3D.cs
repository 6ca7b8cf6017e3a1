/*
 * Abstract base that declares blend, perspective-correction and transparency setters for
 * subclasses; the blend constants are single bits, with normal as zero.
 */
using UnityEngine;

namespace Java {
public abstract class DrawableObject3D
{
	public const int BLEND_ADD		= 0x0040;
	public const int BLEND_ALPHA	= 0x0020;
	public const int BLEND_NORMAL	= 0x0000;

	protected DrawableObject3D()
	{
	}

	public abstract void	setBlendMode(int mode);
	public abstract void	setPerspectiveCorrectionEnabled(bool isOn);
	public abstract void	setTransparency(float v);

	//--------------------------------------
	public bool isCross( DrawableObject3D obj, Transform t_myself, Transform t_obj )
	{
		// No intersection test runs, so any pair reports not crossing.
		return false;
	}
}

}

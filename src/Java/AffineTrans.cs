/*
 * Holds a 3x4 affine matrix in 4096-scaled fixed point and builds it from rotations, products and
 * direct element writes. Each rotation helper turns an angle into an integer matrix and
 * post-multiplies it onto this object through mul, so the order of calls decides the final
 * transform. transform applies only the 3x3 part to a vector. lookAt does not read or write the
 * fields; it places Unity's main camera directly.
 */
using System;
using UnityEngine;

namespace Java
{
	public class AffineTrans {

		/// <summary>
		/// mRC is row R, column C of a 3x4 matrix whose bottom row is taken as 0 0 0 1. Columns 0
		/// to 2 are the linear part, where 4096 stands for 1.0, and column 3 is the translation.
		/// </summary>
		public int m00;
		public int m01;
		public int m02;
		public int m03;
		public int m10;
		public int m11;
		public int m12;
		public int m13;
		public int m20;
		public int m21;
		public int m22;
		public int m23;
		
		/// <summary>
		/// Leaves every element zero, which is not the identity; call setIdentity before composing
		/// rotations, or every product stays zero.
		/// </summary>
		public AffineTrans()
		{
			m00 = m01 = m02 = m03 = 0;
			m10 = m11 = m12 = m13 = 0;
			m20 = m21 = m22 = m23 = 0;
		}
		
		public AffineTrans(int a00, int a01, int a02, int a03, 
		                   int a10, int a11, int a12, int a13, 
		                   int a20, int a21, int a22, int a23)
		{
			m00 = a00; m01 = a01; m02 = a02; m03 = a03; 
			m10 = a10; m11 = a11; m12 = a12; m13 = a13; 
			m20 = a20; m21 = a21; m22 = a22; m23 = a23; 
		}
		
		public void lookAt( Vector3D position, Vector3D look, Vector3D up )
		{
			// Y and Z are negated on both points when they are handed to Unity.
			Vector3 unitPosition = new Vector3( position.x, -position.y, -position.z );
			Vector3 unitLook = new Vector3( look.x, -look.y, -look.z );
			Vector3 unitUp = new Vector3( 1, 1, 1 );
			
			Camera.main.transform.position = unitPosition;
			// The camera turns to face from the position toward the look point, using
			// LookRotation's default world up.
			Camera.main.transform.rotation = Quaternion.LookRotation( unitLook - unitPosition );
		}
		
		public void mul( AffineTrans t )
		{
			mul( this, t );
		}
		
		/// <summary>
		/// Computes t1 * t2 into this. All twelve results go into locals before any field is
		/// written, so t1 or t2 may be this object. The translation column adds t1's own
		/// translation because of the implicit bottom row. Products are shifted back to the 4096
		/// scale.
		/// </summary>
		public void mul( AffineTrans t1, AffineTrans t2 )
		{
			// Example: with t1 as identity, m00 = (4096 * t2.m00) >> 12 = t2.m00. The shift is
			// arithmetic, so negative sums round down; for example, -1 >> 12 is -1. Each sum of
			// three products must fit in an int.
			int m00 = ( t1.m00 * t2.m00 + t1.m01 * t2.m10 + t1.m02 * t2.m20 ) >> 12;
			int m10 = ( t1.m10 * t2.m00 + t1.m11 * t2.m10 + t1.m12 * t2.m20 ) >> 12;
			int m20 = ( t1.m20 * t2.m00 + t1.m21 * t2.m10 + t1.m22 * t2.m20 ) >> 12;
			
			int m01 = ( t1.m00 * t2.m01 + t1.m01 * t2.m11 + t1.m02 * t2.m21 ) >> 12;
			int m11 = ( t1.m10 * t2.m01 + t1.m11 * t2.m11 + t1.m12 * t2.m21 ) >> 12;
			int m21 = ( t1.m20 * t2.m01 + t1.m21 * t2.m11 + t1.m22 * t2.m21 ) >> 12;
			
			int m02 = ( t1.m00 * t2.m02 + t1.m01 * t2.m12 + t1.m02 * t2.m22 ) >> 12;
			int m12 = ( t1.m10 * t2.m02 + t1.m11 * t2.m12 + t1.m12 * t2.m22 ) >> 12;
			int m22 = ( t1.m20 * t2.m02 + t1.m21 * t2.m12 + t1.m22 * t2.m22 ) >> 12;
			
			int m03 = ( ( t1.m00 * t2.m03 + t1.m01 * t2.m13 + t1.m02 * t2.m23 ) >> 12 ) + t1.m03 * 1;
			int m13 = ( ( t1.m10 * t2.m03 + t1.m11 * t2.m13 + t1.m12 * t2.m23 ) >> 12 ) + t1.m13 * 1;
			int m23 = ( ( t1.m20 * t2.m03 + t1.m21 * t2.m13 + t1.m22 * t2.m23 ) >> 12 ) + t1.m23 * 1;
			
			this.m00 = m00;
			this.m01 = m01;
			this.m02 = m02;
			this.m03 = m03;
			
			this.m10 = m10;
			this.m11 = m11;
			this.m12 = m12;
			this.m13 = m13;
			
			this.m20 = m20;
			this.m21 = m21;
			this.m22 = m22;
			this.m23 = m23;
		}
		
		/// <summary>
		/// Column 3 sets the translation. Any column outside 0 to 3 changes nothing.
		/// </summary>
		public void setColumn( int column, int x, int y, int z )
		{
			switch( column )
			{
			case 0:
				this.m00 = x;
				this.m10 = y;
				this.m20 = z;
				break;
			case 1:
				this.m01 = x;
				this.m11 = y;
				this.m21 = z;
				break;
			case 2:
				this.m02 = x;
				this.m12 = y;
				this.m22 = z;
				break;
			case 3:
				this.m03 = x;
				this.m13 = y;
				this.m23 = z;
				break;
			}
		}
		
		public Vector3D transPoint( Vector3D src )
		{
			Log.incompletion("transPoint");
			Vector3D rtn = new Vector3D();		//仮
			
			return rtn;
		}
		
		/// <summary>
		/// A row outside 0 to 2 or a column outside 0 to 3 is ignored without error.
		/// </summary>
		public void setElement( int row, int column, int value )
		{
			switch( row )
			{
			case 0:
				switch( column )
				{
				case 0:
					this.m00 = value;
					break;
				case 1:
					this.m01 = value;
					break;
				case 2:
					this.m02 = value;
					break;
				case 3:
					this.m03 = value;
					break;
				}
				break;
			case 1:
				switch( column )
				{
				case 0:
					this.m10 = value;
					break;
				case 1:
					this.m11 = value;
					break;
				case 2:
					this.m12 = value;
					break;
				case 3:
					this.m13 = value;
					break;
				}
				break;
			case 2:
				switch( column )
				{
				case 0:
					this.m20 = value;
					break;
				case 1:
					this.m21 = value;
					break;
				case 2:
					this.m22 = value;
					break;
				case 3:
					this.m23 = value;
					break;
				}
				break;
			}
		}
		
		public void setElement( int a00, int a01, int a02, int a03, 
		                        int a10, int a11, int a12, int a13,
		                        int a20, int a21, int a22, int a23 )
		{
			this.m00 = a00; this.m10 = a10; this.m20 = a20;
			this.m01 = a01; this.m11 = a11; this.m21 = a21;
			this.m02 = a02; this.m12 = a12; this.m22 = a22;
			this.m03 = a03; this.m13 = a13; this.m23 = a23;
		}
		
		/// <summary>
		/// 4096 on the diagonal is 1.0 in this fixed-point scale, and the translation is zero.
		/// </summary>
		public void setIdentity()
		{
			setElement( 4096,    0,    0, 0, 
			                0, 4096,    0, 0, 
			                0,    0, 4096, 0 );
		}
		
		/// <summary>
		/// mat becomes Rz·Ry·Rx, so on a vector the X turn acts first, then Y, then Z. Each
		/// component of v is an angle in 4096-per-turn units, and the result is post-multiplied
		/// onto this.
		/// </summary>
		public void setRotateV( Vector3D v, int a )
		{
			AffineTrans mat = new AffineTrans();
			
			mat.setIdentity();
			mat.setRotateZ( v.z );
			mat.setRotateY( v.y );
			mat.setRotateX( v.x );
			
			this.mul( mat );
		}
		
		/// <summary>
		/// The angle uses 4096 units per full turn: a = 1024 gives 90 degrees, so c rounds to 0 and
		/// s to 4096. Because the rotation is post-multiplied, it acts on a vector before whatever
		/// this already holds.
		/// </summary>
		public void setRotateX( int a )
		{
			float cosTh = Mathf.Cos( (float)a * 2 * (float)Math.PI / 4096 );
			float sinTh = Mathf.Sin( (float)a * 2 * (float)Math.PI / 4096 );
			int c = Mathf.RoundToInt( cosTh * 4096 );
			int s = Mathf.RoundToInt( sinTh * 4096 );
			this.mul( new AffineTrans( 4096, 0, 0, 0,  0, c, -s, 0,  0, s, c, 0 ) );
		}
		
		/// <summary>
		/// Same angle scale as setRotateX; the sine sits in m02 and the negated sine in m20, the
		/// layout for a turn about Y.
		/// </summary>
		public void setRotateY( int a )
		{
			float cosTh = Mathf.Cos( (float)a * 2 * (float)Math.PI / 4096 );
			float sinTh = Mathf.Sin( (float)a * 2 * (float)Math.PI / 4096 );
			int c = Mathf.RoundToInt( cosTh * 4096 );
			int s = Mathf.RoundToInt( sinTh * 4096 );
			this.mul( new AffineTrans( c, 0, s, 0,  0, 4096, 0, 0,  -s, 0, c, 0 ) );
		}
		
		/// <summary>
		/// With a = 1024, column 0 becomes (0, 4096, 0), sending X toward Y.
		/// </summary>
		public void setRotateZ( int a )
		{
			float cosTh = Mathf.Cos( (float)a * 2 * (float)Math.PI / 4096 );
			float sinTh = Mathf.Sin( (float)a * 2 * (float)Math.PI / 4096 );
			int c = Mathf.RoundToInt( cosTh * 4096 );
			int s = Mathf.RoundToInt( sinTh * 4096 );
			this.mul( new AffineTrans( c, -s, 0, 0,  s, c, 0, 0,  0, 0, 4096, 0 ) );
		}
		
		/// <summary>
		/// Only rows 0 to 2 exist, and any other row is ignored. w goes into the translation
		/// column.
		/// </summary>
		public void setRow( int row, int x, int y, int z, int w )
		{
			switch( row )
			{
			case 0:
				this.m00 = x;
				this.m01 = y;
				this.m02 = z;
				this.m03 = w;
				break;
			case 1:
				this.m10 = x;
				this.m11 = y;
				this.m12 = z;
				this.m13 = w;
				break;
			case 2:
				this.m20 = x;
				this.m21 = y;
				this.m22 = z;
				this.m23 = w;
				break;
			}
		}
		
		/// <summary>
		/// Uses only the 3x3 part, so translation is never added; for example, identity with v.x =
		/// 10 gives (10 * 4096) &gt;&gt; 12 = 10. Any previous value of result is replaced by a new
		/// object.
		/// </summary>
		public void transform( Vector3D v, ref Vector3D result )
		{
			result = new Vector3D();
			result.x = ( v.x * this.m00 + v.y * this.m01 + v.z * this.m02 ) >> 12;
			result.y = ( v.x * this.m10 + v.y * this.m11 + v.z * this.m12 ) >> 12;
			result.z = ( v.x * this.m20 + v.y * this.m21 + v.z * this.m22 ) >> 12;
		}
		
		public void rotationV( Vector3D vec, int a )
		{
			Log.incompletion("rotationV");
		}
		
		public void rotationX( int x )
		{
			setRotateX( x );
		}
		
		public void rotationY( int y )
		{
			setRotateY( y );
		}
		
		public void rotationZ( int z )
		{
			setRotateZ( z );
		}
		
		/// <summary>
		/// Writes up into column 1, look into column 2 and position into the translation column;
		/// column 0 keeps whatever it held before.
		/// </summary>
		public void setViewTrans( Vector3D position, Vector3D look, Vector3D up )
		{
			m01 = up.x;
			m11 = up.y;
			m21 = up.z;
			m02 = look.x;
			m12 = look.y;
			m22 = look.z;
			m03 = position.x;
			m13 = position.y;
			m23 = position.z;
		}
		
		public override string ToString()
		{
			string str = string.Empty;
			str += "m00 = " + m00 + " m01 = " + m01 + " m02 = " + m02 + " m03 = " + m03;
			str += "m10 = " + m10 + " m11 = " + m11 + " m12 = " + m12 + " m13 = " + m13;
			str += "m20 = " + m20 + " m21 = " + m21 + " m22 = " + m22 + " m23 = " + m23;
			
			return str;
		}
	}

}

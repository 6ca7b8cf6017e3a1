using UnityEngine;

namespace Java
{
	/// <summary>
	/// Integer vector for the platform shim.
	/// </summary>
	public class Vector3D
	{
		public int x, y, z;

		public Vector3D()
		{
			this.x = 0;
			this.y = 0;
			this.z = 0;
		}

		public Vector3D(int x, int y, int z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public void cross(Vector3D v)
		{
			cross(new Vector3D(this.x, this.y, this.z), v);
		}

		public void cross(Vector3D u, Vector3D v)
		{
			this.x = u.y*v.z - u.z*v.y;
			this.y = u.z*v.x - u.x*v.z;
			this.z = u.x*v.y - u.y*v.x;
		}

		public int dot(Vector3D v)
		{
			return dot(this, v);
		}

		static int dot(Vector3D v1, Vector3D v2)
		{
			return v1.x*v2.x + v1.y*v2.y + v1.z*v2.z;
		}

		/// <summary>
		/// Scales by 4096/length, so each component ends up near 4096 times its unit value. Each
		/// product is cast to int after multiplying.
		/// </summary>
		public void normalize()
		{
			float d = (((4096* 16))/Mathf.Sqrt(x*x + y*y + z*z));
			x = (int)(x*d/(16));
			y = (int)(y*d/(16));
			z = (int)(z*d/(16));
		}

		public override string ToString(){
			return "X= "+this.x +" Y= "+this.y +" Z= "+this.z;
		}
	}
}

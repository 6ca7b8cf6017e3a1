// Stand-in for the Unity engine: the value types (vectors, rectangles, colours) and Mathf.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero => new Vector2(0, 0);

		public static float Distance(Vector2 a, Vector2 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);

		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public Vector3 normalized
		{
			get
			{
				float len = (float)Math.Sqrt(x * x + y * y + z * z);
				return len > 1e-5f ? new Vector3(x / len, y / len, z / len) : new Vector3(0, 0, 0);
			}
		}

		public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public static Quaternion Euler(float x, float y, float z)
		{
			double r = Math.PI / 360.0;
			double cx = Math.Cos(x * r), sx = Math.Sin(x * r), cy = Math.Cos(y * r), sy = Math.Sin(y * r), cz = Math.Cos(z * r), sz = Math.Sin(z * r);
			return new Quaternion {
				x = (float)(sx * cy * cz + cx * sy * sz), y = (float)(cx * sy * cz - sx * cy * sz),
				z = (float)(cx * cy * sz - sx * sy * cz), w = (float)(cx * cy * cz + sx * sy * sz) };
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			Vector3 f = forward.normalized;
			float yaw = (float)(Math.Atan2(f.x, f.z) * 180 / Math.PI);
			float pitch = (float)(-Math.Asin(Math.Clamp(f.y, -1f, 1f)) * 180 / Math.PI);
			return Euler(pitch, yaw, 0);
		}
	}

	/// <summary>The rendering matrix; GL draws nothing here, so it is only kept.</summary>
	public struct Matrix4x4
	{
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 scale;

		public void SetTRS(Vector3 pos, Quaternion q, Vector3 s) { position = pos; rotation = q; scale = s; }
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color white => new Color(1, 1, 1, 1);

		public static Color black => new Color(0, 0, 0, 1);

		/// <summary>
		/// Channels are compared exactly, so colours that differ only by rounding are unequal here,
		/// whereas Unity's Color equality allows a tiny tolerance.
		/// </summary>
		public static bool operator ==(Color l, Color r) => l.r == r.r && l.g == r.g && l.b == r.b && l.a == r.a;

		public static bool operator !=(Color l, Color r) => !(l == r);

		public override bool Equals(object o) => o is Color c && this == c;

		public override int GetHashCode() => HashCode.Combine(r, g, b, a);
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;

		public static float Sin(float f) => (float)Math.Sin(f);

		public static float Cos(float f) => (float)Math.Cos(f);

		public static float Acos(float f) => (float)Math.Acos(f);

		public static float Sqrt(float f) => (float)Math.Sqrt(f);

		public static int RoundToInt(float f) => (int)Math.Round(f);
	}
}

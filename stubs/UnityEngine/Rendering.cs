// Stand-in for the Unity engine: textures, materials, shaders, fonts and GL. Nothing is drawn
// here; GL calls are accepted and dropped, as on a player with no screen.
using System;

namespace UnityEngine
{
	public enum FilterMode { Point = 0, Bilinear = 1 }

	public enum TextureFormat { ARGB32 = 5, RGBA32 = 4 }

	public enum FontStyle { Normal = 0 }

	public class Shader : Object
	{
		public static Shader Find(string name) => new Shader();
	}

	public class Material : Object
	{
		readonly Shader shader;
		public Texture mainTexture;
		public Color color = Color.white;

		public Material(Shader shader) { this.shader = shader; }

		public bool SetPass(int pass) => shader != null;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

		public void SetPixels(Color[] colors) { }

		public void Apply() { }
	}

	public static class ImageConversion
	{
		/// <summary>Takes the size from the PNG header (IHDR); false when the data is no PNG.</summary>
		public static bool LoadImage(this Texture2D tex, byte[] data)
		{
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G') {
				return false;
			}
			tex.width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			tex.height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
	}

	public struct CharacterInfo
	{
		public bool flipped;
		public Rect uv;
		public Rect vert;
		public float width;
	}

	/// <summary>A font with fixed advances: a full-width character is fontSize wide, a half-width one half that.</summary>
	public class Font : Object
	{
		/// <summary>The size the game's fonts are imported at (Java.Graphics.GetBaseFontSize).</summary>
		const int fontSize = 23;
		public Material material = new Material(new Shader());

		public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }

		public bool GetCharacterInfo(char ch, out CharacterInfo info)
		{
			info = default;
			if (char.IsControl(ch)) {
				return false;
			}
			bool half = ch < 0x80 || (ch >= 0xFF61 && ch <= 0xFF9F);
			info.width = half ? (fontSize + 1) / 2 : fontSize;
			info.vert = new Rect(0, 0, info.width, -fontSize);
			info.uv = new Rect(0, 0, 1, 1);
			return true;
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; }

		internal TextAsset(byte[] bytes) { this.bytes = bytes; }
	}

	public static class GL
	{
		public const int TRIANGLES = 4;
		public const int QUADS = 7;

		public static Matrix4x4 modelview;

		public static void Begin(int mode) { }
		public static void End() { }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
		public static void Color(Color c) { }
		public static void LoadIdentity() { }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
		public static void MultMatrix(Matrix4x4 m) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void TexCoord(Vector3 v) { }
		public static void Vertex(Vector3 v) { }
		public static void Vertex3(float x, float y, float z) { }
		public static void Viewport(Rect pixelRect) { }
	}
}

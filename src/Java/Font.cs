/*
 * Describes a font as a packed type value, a pixel size and a Unity GUIStyle. getFont decodes the
 * size bits of the type, getLineBreak finds a break point that fits a width, and stringWidth
 * measures text with the game font held by Graphics. Many metric queries and XString overloads
 * only log and return 0.
 */
using UnityEngine;
using System;

namespace Java {
public class Font
{
	public const uint FACE_MONOSPACE = 0x72000000;
	public const uint FACE_PROPORTIONAL = 0x73000000;
	public const uint FACE_SYSTEM = 0x71000000;
	public const uint SIZE_LARGE = 0x70000300;
	public const uint SIZE_MEDIUM = 0x70000200;
	public const uint SIZE_SMALL = 0x70000100;
	public const uint SIZE_TINY = 0x70000400;
	public const uint STYLE_BOLD = 0x70110000;
	public const uint STYLE_BOLDITALIC = 0x70130000;
	public const uint STYLE_ITALIC = 0x70120000;
	public const uint STYLE_PLAIN = 0x70100000;
	public const uint TYPE_DEFAULT = 0;
	public const uint TYPE_HEADING = 1;

	public uint status;
	public int size;
	public GUIStyle m_style;

	/// <summary>
	/// This stays null until setDefaultFont is called, so getDefaultFont returns null before that.
	/// </summary>
	static Font				defaultFont;

	protected Font()
	{
		m_style = new GUIStyle();
	}

	public int getAscent()
	{
		Log.incompletion( "getAscent." );
		return 0;
	}

	public int getBBoxHeight( string str )
	{
		Log.incompletion( "getBBoxHeight." );
		return 0;
	}

	public int getBBoxHeight( XString xStr )
	{
		Log.incompletion( "getBBoxHeight." );
		return 0;
	}

	public int getBBoxWidth( string str )
	{
		Log.incompletion( "getBBoxWidth." );
		return 0;
	}

	public int getBBoxWidth( XString xStr )
	{
		Log.incompletion( "getBBoxWidth." );
		return 0;
	}

	public int getBBoxWidth( XString xStr, int off, int len )
	{
		Log.incompletion( "getBBoxWidth." );
		return 0;
	}

	public static Font getDefaultFont()
	{
		return defaultFont;
	}

	public int getDescent()
	{
		return (int)m_style.lineHeight;
	}

	public static Font getFont( uint type )
	{
		Font font			= new Font();
		font.status			= type;

		// SIZE_LARGE's bits contain those of SIZE_MEDIUM and SIZE_SMALL, so it must be tested
		// first; a type with no size code leaves size at 0.
		if( ( type & SIZE_TINY ) == SIZE_TINY ) {
			font.size		= 12;
		} else if( ( type & SIZE_LARGE ) == SIZE_LARGE ) {
			font.size		= 30;
		} else if( ( type & SIZE_MEDIUM ) == SIZE_MEDIUM ) {
			font.size		= 24;
		} else if( ( type & SIZE_SMALL ) == SIZE_SMALL ) {
			font.size		= 16;
		}
		font.m_style.fontSize	= font.size;
		
		return font;
	}

	public static Font getFont( uint type, int fontSize )
	{
		Log.incompletion( "getFont." );
		Font font = new Font();
		font.m_style.fontSize = fontSize;
		return font;
	}

	public int getHeight()
	{
		return size;
	}

	public int getLineBreak( string str, int off, int len, int width )
	{
		if( off + len > str.Length ) {
			return str.Length;
		}

		int retPos = str.IndexOf( '\n', off, len );

		// Each character is taken as fontSize pixels wide. With fontSize 24 and width 100, len 10
		// shrinks to 4 (96 pixels), and the limit becomes off + 4.
		if( len * m_style.fontSize > width) {
			for( ; len * m_style.fontSize > width; len-- ) ;

			int result = len + off;
			// A newline before the width limit wins. With no newline (-1) the width limit is
			// taken up.
			if( retPos < 0 || retPos > result ) {
				retPos = result;
			}
		}

		// A break at position 0 is reported as -1, the same value as when no newline is found in
		// an input that fits.
		if( retPos == 0 ) {
			retPos = -1;
		}

		return retPos;
	}

	public int getLineBreak( XString xStr, int off, int len, int width )
	{
		Log.incompletion( "getLineBreak." );
		return 0;
	}

	public static int[] getSupportedFontSizes()
	{
		int[]	sizes	= new int[]{ 10, 12, 14, 16, 18, 24, 32 };

		return sizes;
	}

	public static void setDefaultFont( Font f )
	{
		Log.incompletion( "setDefaultFont." );

		if( defaultFont == null ) {
			defaultFont			= new Font();
		}

		// The default shares the passed font's GUIStyle object, not a copy of it.
		defaultFont.m_style		= f.m_style;
	}
	
	public int stringWidth( string str )
	{
		return stringWidth( str, (int)Graphics.GetGameFontSize() );
	}

	public static int stringWidth( string str, int fontSize )
	{
		int width = 0;

		CharacterInfo f;
		// Widths scale by fontSize over the base size; for example, 24 over 16 gives a factor of
		// 1.5.
		float scale = fontSize /(float) Graphics.GetBaseFontSize();

		UnityEngine.Font gameFont = Graphics.m_font;
		if(gameFont != null) {
			for(int i = 0; i < str.Length; i++) {
				gameFont.RequestCharactersInTexture(str.Substring(i,1));
				if(gameFont.GetCharacterInfo(str[i], out f) == true) {
					float cw = f.width;
					// Half-width spaces take half the base size and full-width spaces the base
					// size plus one. Tabs add 1.5 times the game font size. A glyph the font lacks
					// adds the unscaled base size.
					if(str[i] == ' ') {
						cw = Graphics.GetBaseFontSize() / 2f;
					} else if(str[i] == '　') {
						cw = Graphics.GetBaseFontSize() + 1f;
					} else if(str[i] == '\t') {
						cw += Graphics.GetGameFontSize() * 1.5f;
					}
					width += (int)( cw * scale );
				} else {
					width += (int)Graphics.GetBaseFontSize();
				}
			}
		}
		return width;

	}

	public int stringWidth( XString xStr )
	{
		Log.incompletion( "stringWidth." );
		return 0;
	}

	public int stringWidth( XString xStr, int off, int len )
	{
		Log.incompletion( "stringWidth." );
		return 0;
	}
}

}

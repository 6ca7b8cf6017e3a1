using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Xunit;

/// <summary>The parts under the game: the Java drawing library, the Android bridge, Shift_JIS text.</summary>
public class LibraryTests
{
	static Java.Graphics Graphics()
	{
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "Game.sln"))) {
			dir = Path.GetDirectoryName(dir);
		}
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(dir, "Assets"));
		return Java.Graphics.getGraphics();
	}

	[Fact]
	public void FontMeasuresHalfWidthAsHalfAFullWidthCharacter()
	{
		Graphics();
		// At the game's font size of 32 over the base of 23: 'A' and 'b' 16 each, 漢 and 字 32 each.
		Assert.Equal(96, Java.Font.getFont(Java.Font.SIZE_MEDIUM).stringWidth("Ab漢字"));
	}

	[Fact]
	public void GraphicsQueuesDrawingUntilTheFrameEnds()
	{
		Java.Graphics g = Graphics();
		IList queue = (IList)typeof(Java.Graphics).GetField("m_objectList", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		g.setColor(UnityEngine.Color.white);
		g.fillRect(0, 0, 10, 10);
		g.drawArc(0, 0, 10, 10, 0, 90);
		Assert.Equal(2, queue.Count);
		Java.Graphics.OpenGLViewEnd();
		Assert.Empty(queue);
	}

	[Fact]
	public void BindingWithNoAndroidActivityTakesItsOwnDefaults()
	{
		Binding.priritec_plugin_init();
		Assert.Equal(1, Binding.crack_chk());
		Assert.Equal(0, Binding.priritec_point_dialog());
		Assert.Equal("Null", Binding.model_name_get());
	}

	[Fact]
	public void ShiftJisTextDecodesKanaKanjiAndAscii()
	{
		// A leading byte that is not part of the text: カナ漢字AB~
		byte[] buf = { 0xFF, 0x83, 0x4A, 0x83, 0x69, 0x8A, 0xBF, 0x8E, 0x9A, 0x41, 0x42, 0x7E };
		Assert.Equal("カナ漢字AB~", SJIS2UTF.SJIS2UTF.GetString(buf, 1, 11));
	}
}

/*
 * Tests for the Java drawing library under the game. Graphics keeps draw calls in a static queue,
 * m_objectList, until OpenGLViewEnd empties it. Vector3D.normalize scales a vector to length 4096,
 * and renderPrimitives turns each point into four corners with its colour. The drawing tests call
 * Graphics() first, which points UNITY_DATA_PATH at the repository's Assets before getting the
 * graphics object.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Xunit;

/// <summary>The parts under the game: the Java drawing library.</summary>
public class LibraryTests
{
	static Java.Graphics Graphics()
	{
		string dir = AppContext.BaseDirectory;
		// Walks up from the build output, one parent at a time, to the repository root that holds
		// Game.sln.
		while (!File.Exists(Path.Combine(dir, "Game.sln"))) {
			dir = Path.GetDirectoryName(dir);
		}
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(dir, "Assets"));
		return Java.Graphics.getGraphics();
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
	public void ALongVectorNormalizesToLength4096()
	{
		Java.Vector3D v = new Java.Vector3D(3000, 4000, 0);
		v.normalize();
		// Length 5000 scaled to 4096, truncated: 3000*4096/5000 = 2457.6 gives 2457, and
		// 4000*4096/5000 = 3276.8 gives 3276.
		Assert.Equal((2457, 3276, 0), (v.x, v.y, v.z));
	}

	[Fact]
	public void EveryPointOfAPointArrayIsDrawnInItsColour()
	{
		Graphics();
		IList queue = (IList)typeof(Java.Graphics).GetField("m_objectList", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		Java.PrimitiveArray points = new Java.PrimitiveArray(Java.Graphics3D.PRIMITIVE_POINTS, 0, 4);
		for (int i = 0; i < 4; i++) {
			points.getVertexArray()[i * 3] = i * 100;
			points.getColorArray()[i] = 0xff0000;
		}
		Java.Graphics.renderPrimitives(points, 0, false, null);
		object obj = queue[queue.Count - 1];
		UnityEngine.Vector3[] corners = (UnityEngine.Vector3[])obj.GetType().GetField("m_primitives", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(obj);
		UnityEngine.Color[] colors = (UnityEngine.Color[])obj.GetType().GetField("m_colors", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(obj);
		// Four points, four corners each.
		Assert.Equal(16, corners.Length);
		// The last point's corners stand around it, at three times the second point's x.
		Assert.Equal(3 * (corners[4].x + corners[6].x) / 2, (corners[12].x + corners[14].x) / 2, 3);
		// The colour 0xff0000 carries no alpha byte, yet it comes out with red 1 and alpha 1.
		Assert.All(colors, c => Assert.Equal((1f, 1f), (c.r, c.a)));
		// The queue is static, so it is emptied here; otherwise this test's entries would remain
		// in it for later tests.
		Java.Graphics.OpenGLViewEnd();
	}
}

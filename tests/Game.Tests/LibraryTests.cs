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
		// Climbs from the build output to the folder holding Game.sln.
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
		// setColor queues nothing; fillRect and drawArc add one entry each.
		Assert.Equal(2, queue.Count);
		Java.Graphics.OpenGLViewEnd();
		// Ending the frame empties the queue.
		Assert.Empty(queue);
	}
}

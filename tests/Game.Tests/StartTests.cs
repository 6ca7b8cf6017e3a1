/*
 * Runs the program twice in one working folder: the first run goes from the notice (phase 1998)
 * and the logos to the title and must leave spd0_ save files, and the second, started in that
 * folder, must skip the notice.
 */
using System.IO;
using System.Linq;
using Xunit;

public class StartTests
{
	const int Notice = 1998, Logo = 4, Title = 7;

	[Fact]
	public void FirstStartShowsTheNoticeAndLogosThenTheTitleAndLaterStartsSkipTheNotice()
	{
		GameRun first = new GameRun();
		Assert.Equal(0, first.Play("wait 20", "Return", "wait 30", "wait 60", "wait 20"));
		int notice = first.Phases.IndexOf(Notice), logo = first.Phases.IndexOf(Logo);
		Assert.True(notice >= 0 && logo > notice && first.Phases.Last() == Title, string.Join(",", first.Phases));
		Assert.NotEmpty(Directory.GetFiles(Path.Combine(first.Folder, "Assets", "Resources", "Save"), "spd0_*.spd"));

		// Passing the first run's folder keeps its Save files; without it the constructor makes a
		// new temporary folder.
		GameRun second = new GameRun(first.Folder);
		Assert.Equal(0, second.Play("wait 20", "wait 30", "wait 60", "wait 20"));
		Assert.DoesNotContain(Notice, second.Phases);
		Assert.Contains(Logo, second.Phases);
		Assert.Equal(Title, second.Phases.Last());
	}
}

using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void StartMenuShowsItsChoicesAndInstructionsGoBack()
	{
		Game.Start();
		Assert.Equal("titles", Application.loadedLevelName);
		foreach (string tChoice in new[] { "Single-player", "Multi-player", "Instructions", "Options", "About", "More games" })
			Assert.Contains("[" + tChoice + "]", Host.Lines);
		Game.Click("Instructions");
		Assert.True(Game.Shows("Space to poo/nest/egg"));
		Game.Click("Back");
		Assert.Equal("Splash", GameScript.gState);
		Assert.Contains("[Single-player]", Host.Lines);
	}
}

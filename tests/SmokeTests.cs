using Xunit;

public class SmokeTests : GameTest
{
	[Fact]
	public void Starts()
	{
		Assert.Contains("tutorial_0", Run("show UI/Tutorial"));
		SkipTutorial();
		Assert.Equal(100, Save.TutorialState);
	}
}

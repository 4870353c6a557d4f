using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void StartShowsTheStartMenuAndNewGameOpensCharacterCreation()
	{
		Assert.True(Shows("Container_Menu/Container_Start/Grid/NewGame"));
		Assert.False(Shows("Container_Menu/Container_CreateCharacter"));

		Play("click UI Root/Camera/Container_Menu/Container_Start/Grid/NewGame");

		Assert.True(Shows("Container_Menu/Container_CreateCharacter"));
		Assert.Empty(UnityEngine.Engine.Errors);
	}
}

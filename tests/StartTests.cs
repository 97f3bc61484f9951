/*
 * Starts the game, checks the main menu's three expected controls, then presses options and
 * expects the menu gone with no player errors.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartShowsTheMainMenuAndItsButtonsAnswer()
	{
		Game.Start();
		Assert.NotNull(Game.Control("main/1player"));
		Assert.NotNull(Game.Control("main/2player"));
		Assert.NotNull(Game.Control("main/options"));
		Assert.Null(Game.Control("main/GAMECENTER"));
		Game.Press("main/options");
		// A null lookup here shows the main menu was replaced once options was pressed.
		Assert.Null(Game.Control("main/1player"));
		Assert.Empty(Player.Errors);
	}
}

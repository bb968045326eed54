/*
 * Checks the main menu on a first run, that a saved level and best score carry into the menu, and
 * that a save that cannot be read starts a new game at level 1.
 */
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void FirstRunShowsTheMainMenu()
	{
		Start();
		string menu = Show("UI/MainMenu");
		foreach (string line in new[] { "\"LEVEL 1\"", "\"EARN $100\"", "\"PARK 10 CARS\"", "\"SAN FRANCISCO\"", "\"GOAL: $100\"", "\"BEST: $0\"" })
			Assert.Contains(line, menu);
		foreach (string button in new[] { "Play", "Garage", "Options", "Leaderboard", "LuckyWheel", "Debug" })
			Assert.Contains("UI/MainMenu/" + button + "  [button]", menu);
	}

	[Fact]
	public void SaveFileSetsTheMenuAndADamagedOneStartsAfresh()
	{
		Start("{\"currentLevel\":4,\"bestScore\":250}");
		string menu = Show("UI/MainMenu");
		foreach (string line in new[] { "\"LEVEL 4\"", "\"EARN $175\"", "\"NEW YORK\"", "\"BEST: $250\"" })
			Assert.Contains(line, menu);

		// Text that is not JSON must load as level 1 without any exception being logged.
		Start("not json");
		Assert.Contains("\"LEVEL 1\"", Show("UI/MainMenu"));
		Assert.Empty(UnityEngine.Engine.exceptions);
	}
}

/*
 * Plays drives until they end in a crash, in running out of cars, or in a score at or past the
 * goal, and checks the revive offer, the out-of-cars offer and the game over screen. Drive starts
 * each run with no illegal spots, Crash steers off at once, and Park times a drift into the next
 * spot. Several tests set currentReviveCount to 1 before crashing, so they skip the revive offer
 * and go straight to the game over. Fixed waits give the countdowns and star animations time to
 * play out.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class ReviveGameOverTests : GameTest
{
	const string Tutored = "{\"tutorialComplete\":true}";

	/// <summary>Starts a drive with no illegal spots.</summary>
	void Drive(string save = Tutored)
	{
		// The action given to Start sets both illegal-spot percentages to 0, so every spot the
		// drive meets is a legal one.
		Start(save, () => SayKit.gameConfig.illegalParkingSpotStartPercent = SayKit.gameConfig.illegalParkingSpotEndPercent = 0);
		Tap("UI/MainMenu/Play");
	}

	/// <summary>Drifts beside the next spot, offset from its centre.</summary>
	void Park(float offset)
	{
		Vector3 spot = Host.Find("World/ParkingSpot(Clone)").transform.position;
		// The last term is the forward distance covered while drifting sideways across the road
		// (roadWidth/driftSpeed seconds at carSpeed). For instance, with carSpeed 10, roadWidth 4
		// and driftSpeed 8, the drift starts 5 units early: a spot 100 ahead with offset 1 leaves
		// 96 to drive, a wait of 9.6 s.
		float ahead = spot.z + offset - The.player.transform.position.z - Var.carSpeed * Var.roadWidth / The.player.driftSpeed;
		// Formatting with the invariant culture keeps a dot as the decimal separator whatever the
		// machine's culture is.
		Run("wait " + (ahead / Var.carSpeed).ToString(CultureInfo.InvariantCulture), spot.x < 0 ? "touch left" : "touch right", "wait 0.4", "release");
	}

	void Crash() => Run("touch left", "wait 0.5", "release");

	[Fact]
	public void ReviveReturnsToTheDriveOnceThenTheCountdownEndsIt()
	{
		Drive();
		Crash();
		string revive = Show("UI/Revive");
		Assert.Contains("Title  \"CRASHED!\"", revive);
		Assert.Contains("Countdown  \"5\"", revive);
		Assert.Contains("Car/Model(Clone)", revive);
		// The revive countdown starts at 5 and drops by one each second.
		Run("wait 1.05");
		Assert.Contains("Countdown  \"4\"", Show("UI/Revive"));

		Tap("UI/Revive/Revive");
		Tap("UI/InGame/TapToContinue");
		float z = The.player.transform.position.z;
		Run("wait 0.5");
		Assert.Equal(GameState.InGame, GameLogic.gameState);
		// After a revive the drive resumes: the car covers more than 4 units in half a second.
		Assert.True(The.player.transform.position.z > z + 4);

		Crash();
		// A second crash in the same drive goes straight to the game over, so a revive is offered
		// only once.
		Assert.Equal(GameState.GameOver, GameLogic.gameState);
		Assert.Contains("GameOverHeader", Show("UI/GameOver"));

		Drive();
		Crash();
		// If the countdown is left to run out, the game over follows and the revive panel closes.
		Run("wait 5.1");
		Assert.Equal(GameState.GameOver, GameLogic.gameState);
		Assert.False(Host.Find("UI/Revive").activeSelf);
	}

	[Fact]
	public void OutOfCarsOffersExtraParkingsAndNoThanksShowsTheGameOver()
	{
		Drive("{\"tutorialComplete\":true,\"currentLevel\":2}");
		// With one parking left, parking in the next spot uses up the last car.
		GameLogic.parkingsLeft = 1;
		Park(1);
		string over = Show("UI/GameOver");
		Assert.Contains("ReviveHeader  \"OUT OF CARS!\"", over);
		Assert.Contains("Score  \"$10\"", over);
		Assert.Contains("Fill  fill=0.08", over);
		Assert.DoesNotContain("ReviveButtons/Revive ", over);
		Tap("UI/GameOver/ReviveButtons/ExtraParkings");
		// The extra-parkings offer gives 5 more cars, and the drive continues after TapToContinue.
		Assert.Contains("CarsLeft  \"5\"", Show("UI/InGame"));
		Tap("UI/InGame/TapToContinue");
		Assert.Equal(GameState.InGame, GameLogic.gameState);

		Drive("{\"tutorialComplete\":true,\"currentLevel\":2,\"bestScore\":5}");
		GameLogic.parkingsLeft = 1;
		Park(1);
		Tap("UI/GameOver/ReviveButtons/NoThanks");
		over = Show("UI/GameOver");
		Assert.Contains("GameOverHeader  \"GAME OVER\"", over);
		Assert.DoesNotContain("ReviveButtons", over);
		Run("wait 2", "tap UI/GameOver/Buttons/NoThanks", "wait 0.1");
		// Declining both offers still updates the best score, from 5 to 10, and the menu shows it.
		Assert.Contains("\"BEST: $10\"", Show("UI/MainMenu"));
	}

	[Fact]
	public void GameOverCountsUpAndLightsStarsInOrder()
	{
		Drive("{\"tutorialComplete\":true,\"bestScore\":50}");
		// One revive already used means no revive offer, so the crash leads straight to the game
		// over.
		Var.currentReviveCount = 1;
		Var.score = 90;
		Crash();
		GameObject[] stars = The.gameOver.stars;
		int[] litAt = { -1, -1, -1 };
		// About 150 steps of 1/60 s cover roughly 2.5 s of the count-up, and each star's first
		// active frame is recorded.
		for (int frame = 0; frame < 150; frame++)
		{
			Run("wait 0.0166");
			for (int i = 0; i < 3; i++)
				if (litAt[i] < 0 && stars[i].activeSelf) litAt[i] = frame;
		}
		// With 90 below the goal, the first two stars light in order and the third never does.
		Assert.True(litAt[0] >= 0 && litAt[1] > litAt[0] && litAt[2] == -1);
		for (int i = 0; i < 3; i++)
			Assert.Equal(i < 2, stars[i].transform.parent.GetComponent<UnityEngine.UI.Image>().sprite == The.gameOver.starFull);
		string over = Show("UI/GameOver");
		Assert.Contains("Score  \"$90\"", over);
		Assert.Contains("NotEnoughStars", over);
		Assert.DoesNotContain("LevelComplete", over);
		Assert.Equal(0, Var.stars);
		// 90 beats the saved best of 50, so it is reported to the leaderboard and saved as the new
		// best.
		Assert.Contains("Social: report score 90 to " + Var.androidLeaderboard, Engine.printed);
		Assert.Contains("\"bestScore\":90", System.IO.File.ReadAllText(SavePath));

		Drive("{\"tutorialComplete\":true,\"bestScore\":500}");
		Var.currentReviveCount = 1;
		Var.score = 100;
		Crash();
		Run("wait 2.5");
		over = Show("UI/GameOver");
		Assert.Contains("LevelComplete  \"LEVEL COMPLETE\"", over);
		// A score of 100 completes level 1 and earns 3 stars. Because it is below the best of 500,
		// nothing is reported and the best is kept.
		Assert.Contains("Level  \"LEVEL 2\"", over);
		Assert.Contains("StarButtons/LuckyWheel  [button]", over);
		Assert.Equal(3, Var.stars);
		Assert.Equal(500, Var.bestScore);
		Assert.DoesNotContain(Engine.printed, line => line.StartsWith("Social: report"));
	}

	[Fact]
	public void ContinueReloadsTheMenuOnTheNextLevelAfterAWin()
	{
		Drive("{\"tutorialComplete\":true,\"currentLevel\":4,\"lossCount\":3}");
		Var.currentReviveCount = 1;
		Var.score = 200;
		Crash();
		Run("wait 2.5");
		Tap("UI/GameOver/Buttons/NoThanks");
		Assert.Contains("Level  \"LEVEL 5\"", Show("UI/MainMenu"));
		// Winning moves the menu to level 5, resets lossCount, sets needsRateUs and shows the game
		// over interstitial.
		Assert.Equal(0, Var.lossCount);
		Assert.True(Var.needsRateUs);
		Assert.Contains("SayKit: show interstitial game_over", Engine.printed);

		Drive("{\"tutorialComplete\":true,\"lossCount\":3}");
		Var.currentReviveCount = 1;
		Crash();
		Run("wait 2.5");
		Tap("UI/GameOver/Buttons/NoThanks");
		Assert.Contains("Level  \"LEVEL 1\"", Show("UI/MainMenu"));
		// A loss keeps the level and raises the saved lossCount from 3 to 4.
		Assert.Contains("\"lossCount\":4", System.IO.File.ReadAllText(SavePath));
	}

	[Fact]
	public void WheelWonByAdAfterAGameOverStaysUntilItsPrizeIsTaken()
	{
		Drive();
		Var.currentReviveCount = 1;
		Crash();
		Run("wait 2.5");
		Tap("UI/GameOver/Buttons/NotEnoughStars/WinCarForAd");
		Run("wait 1");
		Assert.True(Host.Find("UI/LuckyWheel").activeSelf);
		Tap("UI/LuckyWheel/Spin/Stop");
		Run("wait 3");
		Tap("UI/LuckyWheel/Done/Take");
		Assert.True(Host.Find("UI/Garage").activeSelf);
		// The wheel opened from the game over stays until its prize is taken. Take then opens the
		// garage and returns the game to the main menu state.
		Assert.Equal(GameState.MainMenu, GameLogic.gameState);
	}

	[Fact]
	public void ReviveIsOfferedOnlyWithinItsRules()
	{
		Drive();
		(float score, int revives, bool offered)[] cases = { (50, 0, true), (100, 0, false), (50, 1, false) };
		foreach (var c in cases)
		{
			// GameOver leaves the game in Revive or GameOver, so the state is set back to InGame
			// before each case.
			GameLogic.gameState = GameState.InGame;
			Var.score = c.score;
			Var.currentReviveCount = c.revives;
			The.gameLogic.GameOver(LoseType.DidntPark, GameOverType.Lose, true);
			Assert.Equal(c.offered ? GameState.Revive : GameState.GameOver, GameLogic.gameState);
		}
		// With revivePointsTreshold at 20, a crash with a score of 50 and no revives used is not
		// offered a revive.
		SayKit.gameConfig.revivePointsTreshold = 20;
		GameLogic.gameState = GameState.InGame;
		Var.score = 50;
		Var.currentReviveCount = 0;
		The.gameLogic.GameOver(LoseType.Crash, GameOverType.Lose, true);
		Assert.Equal(GameState.GameOver, GameLogic.gameState);
	}
}

/*
 * Checks what persists across restarts and what the options, store, ads, social links and debug
 * menu do. Each Start reloads from the save file, so a value that is still set after the next
 * Start was written to disk. The platform services answer through text written to Engine.printed,
 * such as "SayKit: ...", "Billing: ..." and "OpenURL: ...", and the tests look up these lines with
 * Printed. Playing reads the AudioSource on an object, and Billing.AnswerPaid makes the store
 * report a purchase.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveOptionsTests : GameTest
{
	bool Printed(string line) => Engine.printed.Contains(line);

	bool Playing(string path) => Host.Find(path).GetComponent<AudioSource>().isPlaying;

	/// <summary>From the main menu to a lost drive's game over, without a revive offer.</summary>
	void LoseADrive()
	{
		// These config changes remove the tutorial popup, the revive offer and illegal spots.
		// Without input the car then loses on its own within the 8 second wait, and the extra 3
		// seconds let the game over screen settle.
		SayKit.gameConfig.showTutorialPopup = false;
		SayKit.gameConfig.revivePointsTreshold = 0;
		SayKit.gameConfig.illegalParkingSpotStartPercent = 0;
		Tap("UI/MainMenu/Play");
		Run("wait 8");
		Assert.Equal(GameState.GameOver, GameLogic.gameState);
		Run("wait 3");
	}

	[Fact]
	public void ProgressSurvivesARestart()
	{
		Start();
		Var.stars = 2; Var.currentLevel = 3; Var.bestScore = 140; Var.lossCount = 4; Var.luckyWheelSpins = 5;
		Var.unlockedCars.Add(new SaveCar("Taxi", 3));
		// Taxi is added with 3 copies and made the only selected car before saving.
		Var.selectedCars = new System.Collections.Generic.List<SaveCar> { new SaveCar("Taxi", 3) };
		Var.Save();

		Start();
		Assert.Equal((2, 3, 140, 4, 5), (Var.stars, Var.currentLevel, Var.bestScore, Var.lossCount, Var.luckyWheelSpins));
		// The loaded owned cars keep the starting Hatchback and Sedan ahead of the added Taxi.
		Assert.Equal(new[] { "Hatchback", "Sedan", "Taxi" }, Var.unlockedCars.ConvertAll(c => c.carName));
		Assert.Equal("Taxi", Assert.Single(Var.selectedCars).carName);
		Assert.Equal(3, Var.GetCar("Taxi").carsOwned);
		Assert.Contains("\"BEST: $140\"", Show("UI/MainMenu"));
	}

	[Fact]
	public void OptionsToggleAreKeptAndSilenceTheGame()
	{
		Start();
		Tap("UI/MainMenu/Options");
		Tap("UI/OptionsMenu/Sound");
		Tap("UI/OptionsMenu/Vibration");
		Assert.DoesNotContain("Checkmark", Show("UI/OptionsMenu"));
		// Vibration, once turned off, does not fire on its own toggle.
		Assert.False(Printed("Vibrate"));

		Start();
		Tap("UI/MainMenu/Options");
		// Both switches stay off after a restart, so they were saved.
		Assert.DoesNotContain("Checkmark", Show("UI/OptionsMenu"));
		Tap("UI/OptionsMenu/Privacy");
		Assert.True(Printed("SayKit: revoke GDPR consent"));
		Tap("UI/OptionsMenu/Back");
		Assert.Contains("UI/MainMenu/Play", Show());
		Tap("UI/MainMenu/Garage");
		// With sound off, the garage creates no sound object and the wheel's audio does not play.
		Assert.Null(Host.Find("Sound garageOpen"));
		Tap("UI/Garage/Back");
		Tap("UI/MainMenu/LuckyWheel");
		Assert.False(Playing("UI/LuckyWheel/Sound"));

		Start();
		Tap("UI/MainMenu/Options");
		Tap("UI/OptionsMenu/Vibration");
		Assert.Contains("UI/OptionsMenu/Vibration/Checkmark", Show("UI/OptionsMenu"));
		// Turning vibration back on vibrates exactly once as feedback.
		Assert.Single(Engine.printed, "Vibrate");
	}

	[Fact]
	public void UnpaidStoreLeavesAdsOnAndPaidNoAdsTurnsThemOff()
	{
		Start();
		Tap("UI/MainMenu/Options");
		Tap("UI/OptionsMenu/RemoveAds");
		// The loading blocker appears while the store is contacted, and an unpaid answer leaves
		// ads on.
		Assert.Contains("UI/IntegrationLoading/Text  \"Contacting App Store...\"", Show());
		Assert.True(Printed("Billing: buy no_ads: not bought"));
		Run("wait 2");
		Tap("UI/OptionsMenu/Restore");
		Assert.True(Printed("Billing: restore purchases: nothing to restore"));
		Run("wait 2");
		Assert.Contains("UI/OptionsMenu/RemoveAds  [button]", Show("UI/OptionsMenu"));
		Assert.True(Var.adsEnabled);

		Billing.AnswerPaid();
		Tap("UI/OptionsMenu/RemoveAds");
		Run("wait 2");
		Assert.Contains("UI/OptionsMenu/RemoveAds  [button, not interactable]", Show("UI/OptionsMenu"));
		// After a paid answer, ads turn off and the RemoveAds button stays visible but can no
		// longer be pressed.
		Assert.False(Var.adsEnabled);
	}

	[Fact]
	public void GameOverInterstitialShowsOnlyWhileAdsAreOn()
	{
		Start();
		LoseADrive();
		Tap("UI/GameOver/Buttons/NoThanks");
		Assert.True(Printed("SayKit: show interstitial game_over"));

		Run("wait 1");
		Billing.AnswerPaid();
		Tap("UI/MainMenu/Options");
		Tap("UI/OptionsMenu/Restore");
		// A paid restore turns ads off at once, before the blocker's wait.
		Assert.False(Var.adsEnabled);
		Run("wait 2");
		Tap("UI/OptionsMenu/Back");
		// The log is cleared so that the interstitial from the first drive cannot satisfy the
		// check below.
		Engine.printed.Clear();
		LoseADrive();
		Tap("UI/GameOver/Buttons/NoThanks");
		Assert.False(Printed("SayKit: show interstitial game_over"));
	}

	[Fact]
	public void SocialButtonsFallBackToTheWebAndTheBlockerCloses()
	{
		Start();
		foreach (var (button, app, web) in new[] { ("Facebook", Var.facebookAppLink, Var.facebookWebLink), ("Instagram", Var.instagramAppLink, Var.instagramWebLink), ("Twitter", Var.twitterAppLink, Var.twitterWebLink) })
		{
			Tap("UI/MainMenu/" + button);
			Assert.True(Printed("OpenURL: " + app));
			Assert.Contains("UI/IntegrationLoading/Text  \"Contacting social network...\"", Show());
			// The app link opens at once. The web link follows after 0.4 s but by 0.6 s, and the
			// blocker is gone by 2.1 s.
			Run("wait 0.4");
			Assert.False(Printed("OpenURL: " + web));
			Run("wait 0.2");
			Assert.True(Printed("OpenURL: " + web));
			Run("wait 1.5");
			Assert.DoesNotContain("IntegrationLoading", Show());
			Assert.Contains("UI/MainMenu/Play", Show());
		}
	}

	[Fact]
	public void LeaderboardButtonShowsTheLeaderboard()
	{
		Start();
		Tap("UI/MainMenu/Leaderboard");
		Assert.True(Printed("Social: show leaderboard"));
	}

	[Fact]
	public void DebugMenuSwitchesGivesSkipsAndClears()
	{
		Start();
		Run("tap UI/MainMenu/Debug", "tap UI/DebugMenu/Menu/AllCars", "tap UI/DebugMenu/Menu/Close");
		Var.currentLocationSpawnBonus = 1e9f;
		Run("tap UI/MainMenu/LuckyWheel", "tap UI/LuckyWheel/Spin/Stop", "wait 3", "tap UI/LuckyWheel/Done/Take", "wait 6");
		// After AllCars the prize is already owned, so winning it raises its count to 2.
		Assert.EndsWith("cars owned: 2", Engine.printed.Find(line => line.Contains("owned car: ")));
		Tap("UI/Garage/Back");
		Tap("UI/MainMenu/Debug");
		// The debug menu pauses the game; Close resumes it.
		Assert.Equal(0, Time.timeScale);
		string menu = Show("UI/DebugMenu");
		Assert.Contains("\"Hold to Drift\"", menu);
		Assert.Contains("\"Automatic direction\"", menu);
		Tap("UI/DebugMenu/Menu/Control");
		Tap("UI/DebugMenu/Menu/Direction");
		menu = Show("UI/DebugMenu");
		Assert.Contains("\"Tap to Drift\"", menu);
		Assert.Contains("\"Manual direction\"", menu);
		Tap("UI/DebugMenu/Menu/Stars");
		Assert.Equal(10, Var.stars);
		Tap("UI/DebugMenu/Menu/AllCars");
		Tap("UI/DebugMenu/Menu/Close");
		Assert.Equal(1, Time.timeScale);
		Assert.DoesNotContain("UI/DebugMenu/Menu", Show());

		Start();
		// The debug changes survive a restart: 10 stars, 8 owned cars and 4 selected.
		Assert.Equal((10, 8, 4), (Var.stars, Var.unlockedCars.Count, Var.selectedCars.Count));
		Tap("UI/MainMenu/Debug");
		Tap("UI/DebugMenu/Menu/SkipLevel");
		Run("wait 0.1");
		Assert.Contains("\"LEVEL 2\"", Show("UI/MainMenu"));
		Assert.Equal(1, Time.timeScale);

		Tap("UI/MainMenu/Debug");
		Tap("UI/DebugMenu/Menu/ClearSave");
		Start();
		Assert.Contains("\"LEVEL 1\"", Show("UI/MainMenu"));
		Assert.Equal(0, Var.stars);
		// ClearSave resets to level 1, no stars and the starting Hatchback and Sedan selection.
		Assert.Equal(new[] { "Hatchback", "Sedan" }, Var.selectedCars.ConvertAll(c => c.carName));
	}

	[Fact]
	public void SaveWithoutKnownSelectedCarsSelectsTheFirstStartingCar()
	{
		// When no selected name is known, the selection falls back to Hatchback while the owned
		// list keeps only Sedan.
		Start("{\"SavedCars\":[{\"carName\":\"Sedan\",\"carsOwned\":1}],\"selectedCars\":[{\"carName\":\"Gone\",\"carsOwned\":1}]}");
		Assert.Equal("Hatchback", Assert.Single(Var.selectedCars).carName);
		Assert.Equal("Sedan", Assert.Single(Var.unlockedCars).carName);
	}
}

/*
 * Checks the lucky wheel: which buttons open it and at what cost, which cars its two lanes carry,
 * how Stop picks the prize, and what Take and GetAnother save. Save builds a JSON save in which
 * the owned cars are also the selected ones. GameOver runs a drive straight to a lost game over,
 * so the tests can reach the wheel from that screen. Stop is tapped and then 3 seconds are waited
 * each time, so the prize popup has settled before it is read. A huge currentLocationSpawnBonus is
 * used to narrow the lanes to the cars the bonus applies to.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class LuckyWheelTests : GameTest
{
	/// <summary>A save owning and selecting the named cars (one copy each, "Name:n" for n).</summary>
	static string Save(string owned, int spins = 0, string extra = "")
	{
		// The regex takes a name, an optional colon and one optional digit, so "Pickup:3" gives
		// {"carName":"Pickup","carsOwned":3} and a bare "Sedan" gets 1. Counts above 9 cannot be
		// written.
		string cars = "[" + Regex.Replace(owned, "(\\w+):?(\\d?)", m => "{\"carName\":\"" + m.Groups[1] + "\",\"carsOwned\":" + (m.Groups[2].Value == "" ? "1" : m.Groups[2].Value) + "}") + "]";
		// The same list is used for both owned and selected cars. Any extra text is placed after
		// the selection, so it must begin with a comma.
		return "{\"luckyWheelSpins\":" + spins + ",\"SavedCars\":" + cars + ",\"selectedCars\":" + cars + extra + "}";
	}

	/// <summary>
	/// Each lane car is reported once, sorted by name, so the result can be compared as a set.
	/// </summary>
	string[] LaneCars() => Regex.Matches(Show("UI/LuckyWheel/Cars/Wheel"), "mesh=(\\w+)").Select(m => m.Groups[1].Value).Distinct().OrderBy(name => name).ToArray();

	static Transform[] Lanes() => Host.Find("UI/LuckyWheel/Cars/Wheel").GetComponentsInChildren<UIVehicle>().Select(car => car.transform).ToArray();

	static bool WheelOpen => Host.Find("UI/LuckyWheel").activeSelf;

	void StopAndWait() => Run("tap UI/LuckyWheel/Spin/Stop", "wait 3");

	void GameOver(int score)
	{
		// Two stars are given to spend at the wheel. With the tutorial complete, Play starts a
		// drive.
		Start("{\"tutorialComplete\":true,\"stars\":2}");
		Tap("UI/MainMenu/Play");
		Var.score = score;
		// GameOver is called directly, with no revive offer, and the wait lets the game over
		// screen finish appearing.
		The.gameLogic.GameOver(LoseType.Crash, GameOverType.Lose, false);
		Run("wait 2");
	}

	void AssertOpened()
	{
		Assert.True(WheelOpen);
		Assert.Equal(0, Time.timeScale);
		// Opening the wheel pauses the game and spends every star, and that spending is already
		// written to the save.
		Assert.Equal(0, Var.stars);
		Assert.Contains("\"stars\":0", File.ReadAllText(SavePath));
	}

	[Fact]
	public void TheMenuAdTheBonusAndTheGameOverButtonsOpenTheWheel()
	{
		Start("{\"stars\":2,\"lossCount\":1}");
		Tap("UI/MainMenu/LuckyWheel");
		// The menu button plays a rewarded video first. It leaves lossCount as it was and shows no
		// game over interstitial.
		Assert.Contains("Rewarded video 11 watched", Engine.printed);
		AssertOpened();
		Assert.Equal(1, Var.lossCount);
		Assert.DoesNotContain("SayKit: show interstitial game_over", Engine.printed);

		Start("{\"stars\":2}");
		Tap("UI/MainMenu/BonusWheel");
		Assert.True(WheelOpen);
		Assert.Contains("\"stars\":0", File.ReadAllText(SavePath));

		GameOver(100);
		// With a score of 100 the run completes the level, so the star button shows its count and
		// is tappable.
		Assert.Contains("UI/GameOver/Buttons/StarButtons/LuckyWheel/Count  \"3/3\"", Show());
		Tap("UI/GameOver/Buttons/StarButtons/LuckyWheel");
		AssertOpened();

		GameOver(0);
		Tap("UI/GameOver/Buttons/NotEnoughStars/WinCarForAd");
		AssertOpened();
	}

	[Fact]
	public void TheStarButtonDoesNothingWithTooFewStars()
	{
		GameOver(100);
		Var.stars = Var.luckyWheelCost - 1;
		Tap("UI/GameOver/Buttons/StarButtons/LuckyWheel");
		Assert.False(WheelOpen);
		Assert.Equal(Var.luckyWheelCost - 1, Var.stars);
	}

	[Fact]
	public void SpinRunsTwoOpposingLanesOfTheStartingSkinsThePlayerLacks()
	{
		Start();
		Run("tap UI/MainMenu/LuckyWheel", "wait 1");
		// The left lane (negative x) moves up and the right lane moves down, so the two lanes run
		// in opposite directions.
		Transform left = Lanes().First(car => car.localPosition.x < 0), right = Lanes().First(car => car.localPosition.x > 0);
		float leftY = left.localPosition.y, rightY = right.localPosition.y;
		Run("wait 0.1");
		Assert.True(left.localPosition.y > leftY && right.localPosition.y < rightY);
		// With the default save, only starting skins the player does not own, drawn from Kei,
		// Pickup and Taxi, ride the lanes.
		Assert.Subset(new HashSet<string> { "Kei", "Pickup", "Taxi" }, LaneCars().ToHashSet());
	}

	[Theory]
	[InlineData(1, "Hatchback,Sedan,Taxi,Pickup", "Kei")]
	[InlineData(2, "Hatchback,Sedan,Taxi,Pickup", "Hatchback,Pickup")]
	[InlineData(0, "Hatchback,Sedan,Taxi,Pickup,Kei", "Hatchback,Pickup")]
	public void LanesOfferLackingStartingSkinsForTheFirstSpinsThenAllCarsWithTheLocationBonus(int spins, string owned, string offered)
	{
		Start(Save(owned, spins));
		// A bonus this large outweighs every other weight, so only cars the bonus applies to can
		// appear. The cases show that the first spin still offers only lacking starting skins
		// (Kei), while later spins, or a player who owns every starting skin, get Hatchback or
		// Pickup.
		Var.currentLocationSpawnBonus = 1e9f;
		Run("tap UI/MainMenu/LuckyWheel", "wait 3");
		Assert.NotEmpty(LaneCars());
		Assert.Subset(offered.Split(',').ToHashSet(), LaneCars().ToHashSet());
	}

	[Fact]
	public void GetNextCarWeighsTheLocationBonusOnlyForCarsAtHomeHere()
	{
		Start();
		Var.currentLocationSpawnBonus = 1e9f;
		VehicleSkin sedan = Var.GetCar("Sedan"), pickup = Var.GetCar("Pickup");
		var picks = Enumerable.Range(0, 200).Select(i => The.gameLogic.GetNextCar(new[] { sedan, pickup }, true));
		// With the flag set, all 200 picks are Pickup, so the bonus applies to Pickup and not to
		// Sedan. Without the flag both cars turn up.
		Assert.All(picks, car => Assert.Equal(pickup, car));
		picks = Enumerable.Range(0, 200).Select(i => The.gameLogic.GetNextCar(new[] { sedan, pickup }, false));
		Assert.Contains(sedan, picks);
		Assert.Contains(pickup, picks);
	}

	[Fact]
	public void StopParksTheCarAndShowsANewCarThatTakeUnlocks()
	{
		Start(Save("Hatchback,Sedan,Taxi,Pickup"));
		Tap("UI/MainMenu/LuckyWheel");
		StopAndWait();
		string wheel = Show("UI/LuckyWheel");
		foreach (string line in new[] { "Title  \"NEW CAR\"", "Popup/Name  \"Kei\"", "Popup/Rarity  \"COMMON\"", "Popup/Earns  \"EARNS: <size=18>$10</size>\"", "Car(Clone)/Skin/Model  at (0.00, 25.00, -650.00)  mesh=Kei" })
			Assert.Contains("UI/LuckyWheel/" + line, wheel);
		Assert.Equal(The.luckyWheel.commonColor, The.luckyWheel.topImage.color);

		Tap("UI/LuckyWheel/Done/Take");
		Assert.True(The.garage.open);
		// Take counts the spin and stores the location bonus together with the new car. It also
		// records Kei as the last car won, which the garage then highlights.
		Assert.Contains("\"luckyWheelSpins\":1,\"currentLocationSpawnBonus\":2000", File.ReadAllText(SavePath));
		Assert.Contains("{\"carName\":\"Kei\",\"carsOwned\":1}", File.ReadAllText(SavePath));
		Assert.Equal(new[] { "Kei" }, LuckyWheel.lastCars);
	}

	[Fact]
	public void StopPicksTheCarNearestTheCentreAmongThoseStillComing()
	{
		Start();
		Run("tap UI/MainMenu/LuckyWheel", "wait 1");
		Transform[] cars = Lanes();
		// Every car is stacked at left-lane height 0, and three are set apart. The test expects
		// the right-lane car at y 230 to be chosen, and checks this by the winner being moved
		// under the wheel.
		foreach (Transform car in cars) car.localPosition = new Vector3(-250, 0);
		cars[0].localPosition = new Vector3(-250, -150);
		cars[1].localPosition = new Vector3(250, 230);
		cars[2].localPosition = new Vector3(-250, -260);
		StopAndWait();
		Assert.Equal(The.luckyWheel.transform, cars[1].parent);

		Start();
		Run("tap UI/MainMenu/LuckyWheel", "wait 1");
		// With every car an equal 150 from the middle on its own side, Stop must still produce a
		// prize to take.
		foreach (Transform car in Lanes()) car.localPosition = new Vector3(car.localPosition.x, car.localPosition.x < 0 ? -150 : 150);
		StopAndWait();
		Assert.Contains("UI/LuckyWheel/Done/Take  [button]", Show("UI/LuckyWheel"));
	}

	[Fact]
	public void AnUpgradeAfterAGameOverAddsACopyHalvesTheBonusAndRestarts()
	{
		Start(Save("Hatchback,Pickup:3,Sedan,Taxi,Kei", 5, ",\"tutorialComplete\":true"));
		Tap("UI/MainMenu/Play");
		Var.score = 100;
		The.gameLogic.GameOver(LoseType.Crash, GameOverType.Lose, false);
		Var.currentLocationSpawnBonus = 1e9f;
		Run("wait 2", "tap UI/GameOver/Buttons/StarButtons/LuckyWheel");
		StopAndWait();
		string won = Regex.Match(Show("UI/LuckyWheel/Popup/Name"), "\"(\\w+)\"").Groups[1].Value;
		// The popup shows the won car's earnings with a "+$1" increase, and the base amount
		// depends on which car was won.
		Assert.Contains(won == "Pickup" ? "$18</size><size= 20> <color=#006202>+$1</color>" : "$10</size><size= 20> <color=#006202>+$1</color>", Show("UI/LuckyWheel/Popup"));
		Assert.Contains("UI/LuckyWheel/Title  \"UPGRADE\"", Show("UI/LuckyWheel"));

		Tap("UI/LuckyWheel/Done/Take");
		Run("wait 1");
		Assert.True(The.garage.open);
		Assert.Equal(2, Var.currentLevel);
		// Taking the prize after this game over halves the location bonus, from 1e9 to 5e8, and
		// moves on to level 2, the level the score of 100 completed.
		Assert.Equal(5e8f, Var.currentLocationSpawnBonus);
		int copies = won == "Pickup" ? 4 : 2;
		// The won car gains one copy, so Pickup goes from 3 to 4 and any other car from 1 to 2.
		// The match is counted twice because Save lists every car as both owned and selected.
		Assert.Equal(2, Regex.Matches(File.ReadAllText(SavePath), "\"" + won + "\",\"carsOwned\":" + copies).Count);
	}

	[Fact]
	public void GetAnotherBanksThePrizeSpinsAgainAndHides()
	{
		Start(Save("Hatchback,Sedan,Taxi"));
		Var.currentLocationSpawnBonus = 1e9f;
		Tap("UI/MainMenu/LuckyWheel");
		StopAndWait();
		Tap("UI/LuckyWheel/Done/GetAnother");
		// GetAnother saves the first prize right away, before the wheel spins again.
		Assert.Contains("{\"carName\":\"Pickup\",\"carsOwned\":1}", File.ReadAllText(SavePath));
		Assert.Contains("UI/LuckyWheel/Spin/Stop  [button]", Show("UI/LuckyWheel"));
		StopAndWait();
		// The second spin no longer offers GetAnother.
		Assert.DoesNotContain("GetAnother", Show("UI/LuckyWheel"));

		Tap("UI/LuckyWheel/Done/Take");
		Run("wait 1");
		// Both prizes are kept in order as last cars, and the garage raises a card showing $10
		// earnings.
		Assert.Equal(new[] { "Pickup", "Kei" }, LuckyWheel.lastCars);
		Assert.Contains("UI/Garage/ClickedCard/Card(Clone)(Clone)/Contents/Unlocked/Earns  \"EARNS: <size=12>$10</size>\"", Show("UI/Garage"));
	}
}

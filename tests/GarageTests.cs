/*
 * Drives the garage screen through the game's UI and checks what it shows and saves: the order of
 * the selected slots and the owned-car pool, each card's look, how a pool card is raised and
 * swapped into a slot, and how Back closes the screen. Each test starts from a JSON save with
 * OpenGarage or WinPickup. It taps paths and waits game time so animations can finish. It then
 * reads the cards back from Show's text with Cards, or reads the game state and save file
 * directly. The timeouts in these tests are the shortest waits these steps are given.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class GarageTests : GameTest
{
	const string Owned = "\"SavedCars\":[" + "{\"carName\":\"Hatchback\",\"carsOwned\":1},{\"carName\":\"Sedan\",\"carsOwned\":1},{\"carName\":\"Taxi\",\"carsOwned\":2}," +
		"{\"carName\":\"Pickup\",\"carsOwned\":1},{\"carName\":\"Roadster\",\"carsOwned\":1},{\"carName\":\"Limousine\",\"carsOwned\":3}]";

	const string Pool = "UI/Garage/Content/Cars", Slot = "UI/Garage/Content/Selected/Card(Clone)";

	/// <summary>
	/// The default value breaks out of the one selected entry the template builds, so the selection
	/// holds two cars, {"carName":"Hatchback","carsOwned":1},{"carName":"Sedan","carsOwned":1}. A
	/// plain name such as "Hatchback" selects just that car.
	/// </summary>
	void OpenGarage(string selected = "Hatchback\",\"carsOwned\":1},{\"carName\":\"Sedan")
	{
		Start("{" + Owned + ",\"selectedCars\":[{\"carName\":\"" + selected + "\",\"carsOwned\":1}]}");
		Tap("UI/MainMenu/Garage");
	}

	/// <summary>The cards under PATH in order: their car's mesh, or the empty or locked label.</summary>
	string[] Cards(string path) => Regex.Matches(Show(path), "mesh=(\\w+)|\"(EMPTY SLOT|LOCKED)\"").Select(m => m.Groups[1].Value + m.Groups[2].Value).ToArray();

	/// <summary>
	/// A sound counts as played when a root object named "Sound " plus the clip name exists.
	/// </summary>
	static bool Played(string clip) => Engine.Roots.Any(root => root.name == "Sound " + clip);

	[Fact]
	public void OpenShowsTheSelectionThenUnlockedCarsByRarityThenLockedOnes()
	{
		OpenGarage();
		// The garage pauses the game while it is open.
		Assert.Equal(0, Time.timeScale);
		Assert.True(Played("garageOpen"));
		Assert.Equal(new[] { "Hatchback", "Sedan", "EMPTY SLOT", "EMPTY SLOT" }, Cards("UI/Garage/Content/Selected"));
		// The owned cars Limousine, Roadster, Pickup and Taxi come first, in that order, and the
		// two cars not owned follow as LOCKED; the selected Hatchback and Sedan are left out of
		// the pool.
		Assert.Equal(new[] { "Limousine", "Roadster", "Pickup", "Taxi", "LOCKED", "LOCKED" }, Cards(Pool));
		string pool = Show(Pool);
		Assert.Contains("Card(Clone)/Contents/Unlocked/Earns  \"EARNS: <size=12>$36</size>\"", pool);
		// A "#n" suffix addresses the nth card of the same name, so "#4" is Taxi here.
		Assert.Contains("Card(Clone)#4/Contents/Unlocked/Earns  \"EARNS: <size=12>$13</size>\"", pool);
	}

	[Fact]
	public void SwapPutsThePoolCarInTheSlotAndTheOldOneBackAndSaves()
	{
		OpenGarage();
		Tap(Pool + "/Card(Clone)");
		Run("wait 0.5");
		// Tapping the first pool card, Limousine, raises a copy into ClickedCard and brings up a
		// tappable Backdrop.
		Assert.Equal(new[] { "Limousine" }, Cards("UI/Garage/ClickedCard"));
		Assert.Contains("UI/Garage/Backdrop  [button]", Show("UI/Garage"));
		Tap(Slot);
		Run("wait 1");
		Assert.Equal(new[] { "Limousine", "Sedan", "EMPTY SLOT", "EMPTY SLOT" }, Cards("UI/Garage/Content/Selected"));
		// The displaced Hatchback goes back into the pool between Pickup and Taxi rather than at
		// the end.
		Assert.Equal(new[] { "Roadster", "Pickup", "Hatchback", "Taxi", "LOCKED", "LOCKED" }, Cards(Pool));
		// The saved selection carries Limousine's owned count of 3, not the 1 that the selected
		// entries in the opening save had.
		Assert.Contains("\"selectedCars\":[{\"carName\":\"Limousine\",\"carsOwned\":3},{\"carName\":\"Sedan\"", File.ReadAllText(SavePath));
	}

	[Fact]
	public void BackReturnsTheRaisedCardThenGoesToTheMenuWithANewCarAndRateUsOnce()
	{
		OpenGarage("Hatchback");
		Var.needsRateUs = true;
		Tap(Pool + "/Card(Clone)");
		Run("wait 0.5");
		Tap("UI/Garage/Back");
		Run("wait 0.5");
		Assert.Empty(Cards("UI/Garage/ClickedCard"));
		// While a card is raised, Back only puts it back, and the garage stays open.
		Assert.True(The.garage.open);

		Tap(Pool + "/Card(Clone)");
		Run("wait 0.5");
		Tap(Slot);
		Run("wait 1");
		Tap("UI/Garage/Back");
		Assert.True(Played("garageClose"));
		// Closing the garage restores normal time, and the player's car now shows the Limousine
		// that was swapped in.
		Assert.Equal(1, Time.timeScale);
		Assert.Contains("UI/MainMenu/Play  [button]", Show());
		Assert.Equal(new[] { "Limousine" }, Cards("Player(Clone)"));
		Tap("UI/MainMenu/Garage");
		Tap("UI/Garage/Back");
		// The rate-us popup is requested only once across two closes, because the first close
		// clears needsRateUs.
		Assert.Single(Engine.printed, "SayKit: show rate app popup");
		Assert.False(Var.needsRateUs);
	}

	/// <summary>Spins the wheel from the menu, with the starting skins owned but Pickup, so Pickup is won.</summary>
	void WinPickup(string selected)
	{
		// Each name becomes an owned entry, for example "Kei" becomes
		// {"carName":"Kei","carsOwned":1}; Pickup is the one starting car left out, so it is the
		// prize.
		Start("{\"SavedCars\":[" + Regex.Replace("Hatchback,Sedan,Taxi,Kei", "\\w+", "{\"carName\":\"$0\",\"carsOwned\":1}") + "],\"selectedCars\":[" + selected + "]}");
		Run("tap UI/MainMenu/LuckyWheel", "tap UI/LuckyWheel/Spin/Stop", "wait 3", "tap UI/LuckyWheel/Done/Take", "wait 1");
	}

	[Fact]
	public void AWonCarIsHighlightedOrPlacedWhenTheGarageOpensByItself()
	{
		WinPickup(Regex.Replace("Hatchback,Sedan,Taxi,Kei", "\\w+", "{\"carName\":\"$0\",\"carsOwned\":1}"));
		Assert.True(The.garage.open);
		// With all four owned cars selected, the won Pickup stays in the pool and is marked with
		// Stars, and the unlocked gradient shows for a limited time.
		Assert.Contains(Pool + "/Card(Clone)/Stars", Show(Pool));
		Assert.True(The.garage.unlockedGradient.gameObject.activeSelf);
		Run("wait 6");
		Assert.False(The.garage.unlockedGradient.gameObject.activeSelf);
		// Opening the garage for the win empties the wheel's list of last cars.
		Assert.Empty(LuckyWheel.lastCars);

		WinPickup("{\"carName\":\"Hatchback\",\"carsOwned\":1}");
		Run("wait 1");
		Assert.Equal(new[] { "Pickup" }, Cards("UI/Garage/ClickedCard"));
		// With one car selected, the win is raised into ClickedCard at once, and the first empty
		// slot, the second card, invites the tap that places it.
		Assert.Contains(Slot + "#2/PlaceHere  \"TAP TO PLACE\"", Show("UI/Garage"));
		Run("wait 4");
		Tap(Slot + "#2");
		Run("wait 2");
		Assert.Equal(new[] { "Hatchback", "Pickup", "EMPTY SLOT", "EMPTY SLOT" }, Cards("UI/Garage/Content/Selected"));
		Assert.False(The.garage.unlockedGradient.gameObject.activeSelf);
		Assert.Empty(Cards("UI/Garage/ClickedCard"));
		Run("tap UI/Garage/Back", "tap UI/MainMenu/Garage", "wait 6");
		Assert.Empty(Cards("UI/Garage/ClickedCard"));
		// The placement is kept in the selection and is not offered again when the garage is
		// reopened.
		Assert.Equal(new[] { "Hatchback", "Pickup" }, Var.selectedCars.ConvertAll(c => c.carName));
	}

	[Fact]
	public void CardsShowTheirRarityOrTheLockedLookAndLockedOnesCannotBeRaised()
	{
		OpenGarage();
		Sprite Look(string card) => Host.Find(Pool + "/" + card).GetComponent<UnityEngine.UI.Image>().sprite;
		// Card backgrounds follow rarity: Limousine epic, Pickup (#3) rare, Taxi (#4) common, and
		// #5, the first locked card, gets the locked sprite.
		Assert.Equal(The.resources.sprites.buttonEpic, Look("Card(Clone)"));
		Assert.Equal(The.resources.sprites.buttonRare, Look("Card(Clone)#3"));
		Assert.Equal(The.resources.sprites.buttonCommon, Look("Card(Clone)#4"));
		Assert.Equal(The.resources.sprites.buttonLocked, Look("Card(Clone)#5"));
		Tap(Pool + "/Card(Clone)#5");
		// A locked card cannot be raised: nothing is recorded as clicked and no Backdrop appears.
		Assert.Null(The.garage.clickedCar);
		Assert.DoesNotContain("Backdrop", Show("UI/Garage"));
	}

	[Fact]
	public void SwapIntoAnEmptySlotAddsTheCarAndTheBackdropPutsACardBack()
	{
		OpenGarage();
		Tap(Pool + "/Card(Clone)#2");
		Run("wait 0.5");
		Tap("UI/Garage/Backdrop");
		Run("wait 0.5");
		Assert.Null(The.garage.clickedCar);
		// The Backdrop returns the raised Roadster to the pool without changing the selection.
		Assert.Equal(2, Var.selectedCars.Count);

		Tap(Pool + "/Card(Clone)#2");
		Run("wait 0.5");
		// Roadster is placed in the fourth slot's place, yet the assertion below finds it third,
		// so an empty slot is filled at the first free position.
		Tap(Slot + "#4");
		Run("wait 1");
		Assert.Equal(new[] { "Hatchback", "Sedan", "Roadster", "EMPTY SLOT" }, Cards("UI/Garage/Content/Selected"));
		Assert.Equal(new[] { "Limousine", "Pickup", "Taxi", "LOCKED", "LOCKED" }, Cards(Pool));
	}
}

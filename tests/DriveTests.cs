/*
 * Tests that drive the game through a test host. Each test starts from a save given as JSON, taps
 * menu objects by their hierarchy path and runs scripted steps such as "wait", "touch left",
 * "release" and "hit", then checks text dumps from Show, the GameLogic and Var statics, and the
 * objects found under Host. Drive and ParkAt do the shared setup. Drive starts a drive that skips
 * the tutorial. ParkAt places the player one frame short of the current spot, so that a single
 * touch lands it a chosen distance from the spot's centre.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DriveTests : GameTest
{
	/// <summary>
	/// A save with the tutorial already done, so Play opens the in-game UI at once, as the last
	/// part of the first test checks.
	/// </summary>
	const string Done = "{\"tutorialComplete\":true}";

	/// <summary>A drive after the tutorial; its spots all legal, or all illegal.</summary>
	void Drive(string save = Done, bool illegal = false)
	{
		Start(save, () => SayKit.gameConfig.illegalParkingSpotStartPercent = illegal ? 1 : 0);
		Tap("UI/MainMenu/Play");
	}

	/// <summary>
	/// Read again after each park, because a park brings the next spot further ahead (see the check
	/// at 591).
	/// </summary>
	static Transform Spot => Host.Find("World/ParkingSpot(Clone)").transform;

	/// <summary>
	/// A spot at x exactly 0 counts as the right side.
	/// </summary>
	static int SpotSide => Spot.position.x < 0 ? -1 : 1;

	static RoadsideVehicle[] Cars => The.world.GetComponentsInChildren<RoadsideVehicle>();

	/// <summary>
	/// Half of the car's length, taken as its reach forward and back along z in the overlap checks
	/// below.
	/// </summary>
	static float Half(Component car) => car.GetComponentInChildren<VehicleSkin>().vehicleLength / 2;

	/// <summary>Puts the car one frame from the side at the spot's centre + error, then touches that side.</summary>
	void ParkAt(float error, int side = 0)
	{
		// A side of 0 means the spot's own side; a nonzero side lets a test touch the wrong side
		// on purpose, as the crash case in EachEndReachesGameOverWithItsLoseType does.
		side = side == 0 ? SpotSide : side;
		// Ends any touch still held, since a held touch only acts after its release (see 593);
		// without this, the touch below could be ignored.
		Run("release");
		// Puts x 0.05 inside the road edge on that side, and z one frame's travel short of the
		// spot's centre plus error. For example, with carSpeed 10 and FrameTime 0.02, the car
		// starts 0.2 before that point and reaches it after one frame.
		The.player.transform.position = new Vector3(side * (Var.roadWidth - 0.05f), 0, Spot.position.z + error - Var.carSpeed * Host.FrameTime);
		Run(side < 0 ? "touch left" : "touch right");
	}

	static bool Near(float a, float b, float within = 0.01f) => Mathf.Abs(a - b) <= within;

	[Fact]
	public void PlayOpensTheTutorialOnceThenTheDrive()
	{
		// No save, so Play opens the tutorial: at 3.9 s time is already paused but the continue
		// button is not yet shown; by 4.1 s it is.
		Start();
		Tap("UI/MainMenu/Play");
		Run("wait 3.9");
		Assert.Equal(0f, Time.timeScale);
		Assert.DoesNotContain("TapToContinue", Show("UI/TutorialPopup"));
		Run("wait 0.2");
		Tap("UI/TutorialPopup/TapToContinue");
		string inGame = Show("UI/InGame");
		foreach (string line in new[] { "Score  \"$ 0\"", "Fill  fill=0.00", "CarsLeft  \"10\"", "PowerUp  \"POWERUP: None\"" })
			Assert.Contains(line, inGame);
		// The three progress stars sit at heights 200, 320 and 400.
		Assert.Equal(new[] { 200f, 320f, 400f }, The.gameUI.inGameProgressStars.Select(s => s.rectTransform.anchoredPosition.y));
		Run("wait 2");
		// In-game offset 4 ahead of the car, the camera 10 back along its 35° pitch.
		Assert.True(Near(The.camera.transform.position.z, The.player.transform.position.z + 4 - 10 * Mathf.Cos(35 * Mathf.Deg2Rad), 0.1f));

		Start(Done);
		Tap("UI/MainMenu/Play");
		Assert.Contains("CarsLeft", Show("UI/InGame"));
	}

	[Fact]
	public void TheWorldLaysRoadCarsAndASpot()
	{
		Start(Done);
		// Forces a piece with a left obstacle to spawn and puts it first, then reloads the scene
		// so the world is laid out from the changed list.
		Environment place = The.world.environments[0];
		RoadPiece blocked = place.baseChunks.First(p => p.obstacleLeft);
		blocked.chanceOfSpawning = 1;
		place.baseChunks = new[] { blocked, place.baseChunks[0] };
		SceneManager.LoadScene(0);
		Run("wait 0.05");
		Tap("UI/MainMenu/Play");

		RoadPiece[] pieces = The.world.GetComponentsInChildren<RoadPiece>();
		Assert.Contains(pieces, p => p.obstacleLeft);
		foreach (RoadPiece piece in pieces)
		{
			Assert.Equal(place.roadMaterial, piece.roadMeshRends[0].sharedMaterial);
			int cracks = piece.GetComponentsInChildren<MeshFilter>().Count(f => place.crackMeshes.Contains(f.sharedMesh));
			// Each crack volume on a piece gets 5 to 9 crack meshes.
			Assert.InRange(cracks, 5 * piece.crackVolumes.Length, 9 * piece.crackVolumes.Length);
		}
		foreach (int side in new[] { -1, 1 })
			Assert.Contains(Cars, v => v.transform.position.x == side * Var.roadWidth);
		foreach (RoadsideVehicle car in Cars)
		{
			Vector3 at = car.transform.position;
			foreach (RoadPiece piece in pieces)
			{
				float z = piece.transform.position.z;
				// A piece mirrored with localScale.x = -1 swaps its sides. A car at x = -roadWidth
				// gives a negative product on a normal piece, so its obstacleLeft is checked; on a
				// mirrored piece it gives a positive product, so its obstacleRight is checked.
				if (at.x * piece.transform.localScale.x < 0 ? piece.obstacleLeft : piece.obstacleRight)
					Assert.False(at.z + Half(car) > z + piece.obstacleStart && at.z - Half(car) < z + piece.obstacleEnd, "car in an obstacle at " + at);
			}
			foreach (RoadsideVehicle other in Cars)
				if (other != car && other.transform.position.x == at.x)
					Assert.True(Mathf.Abs(other.transform.position.z - at.z) >= Half(car) + Half(other), "cars overlap at " + at);
		}

		float spotZ = Spot.position.z;
		// The first spot is at least firstParkingSpotDist ahead of the player, within 0.5.
		Assert.True(spotZ >= The.player.transform.position.z + Var.firstParkingSpotDist - 0.5f);
		// Each piece is taken to span 10 along z from its own position; the piece holding the spot
		// must allow parking.
		Assert.True(pieces.First(p => spotZ >= p.transform.position.z && spotZ < p.transform.position.z + 10).allowParking);
		Assert.DoesNotContain(Cars, v => v.transform.position.x == Spot.position.x && Mathf.Abs(v.transform.position.z - spotZ) < Var.GetParkingSpotSize());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AParkEarnsTheBonusAndBringsTheNextCar()
	{
		// A null save runs the full tutorial, and the illegal start percent of 0 keeps the spot
		// legal.
		Start(null, () => SayKit.gameConfig.illegalParkingSpotStartPercent = 0);
		Tap("UI/MainMenu/Play");
		Run("wait 4");
		Tap("UI/TutorialPopup/TapToContinue");
		// With 20 to the next level, one park worth 10 fills the bar halfway (fill 0.50).
		Var.scoreToNextLevel = 20;
		Vector3 spot = Spot.position;
		// Time to reach the spot at carSpeed, less 0.25 s, so the touch starts a quarter second
		// early. For example, with the spot 50 ahead and a speed of 10, the wait is 4.75 s.
		float wait = (spot.z - The.player.transform.position.z) / Var.carSpeed - 0.25f;
		Run("wait " + wait.ToString(CultureInfo.InvariantCulture), spot.x < 0 ? "touch left" : "touch right", "wait 0.3");

		string inGame = Show("UI/InGame");
		foreach (string line in new[] { "Score  \"$ 10\"", "Fill  fill=0.50", "CarsLeft  \"9\"" })
			Assert.Contains(line, inGame);
		Assert.Equal(new[] { true, false, false }, The.gameUI.inGameProgressStars.Select(s => s.sprite == The.gameUI.starActiveSprite));
		Assert.Contains("ScoreNumberEffect(Clone)/Text  \"+$10\"", Show("Pool"));
		Assert.Contains("ParkPerfectEffect(Clone)", Show("Pool"));
		Assert.NotNull(Host.Find("Sound parkPerfect"));
		Assert.NotEqual(0f, The.camera.roll);
		Assert.Equal(10.5f, Var.carSpeed);
		Assert.Contains("\"tutorialComplete\":true", File.ReadAllText(SavePath));
		// The parked car stays behind as a roadside car at the spot.
		Assert.Contains(Cars, v => v.transform.position.x == spot.x && Near(v.transform.position.z, spot.z, 0.3f));
		Assert.True(Spot.position.z > spot.z);
		Run("wait 0.3");
		Assert.Equal(0f, The.player.transform.position.x);   // the held touch waits for its release

		// With 2 parks left, one park leaves 1, and the UI then shows "LAST CAR".
		GameLogic.parkingsLeft = 2;
		ParkAt(1);
		Assert.Contains("LastCar  \"LAST CAR\"", Show("UI/InGame"));
		Run("wait 0.1");
		ParkAt(1);
		Run("wait 0.5");
		Assert.Equal(0f, The.camera.roll);   // a shake cut by another leaves the camera level
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void DriftingWhereNoSpotIsCrashes()
	{
		Drive();
		// Touching with no spot beside the car ends in a crash and the revive screen.
		Run("touch left", "wait 0.3");
		Assert.Contains("Title  \"CRASHED!\"", Show("UI/Revive"));
		Assert.Equal(LoseType.Crash, GameLogic.loseType);
		float x = The.camera.transform.position.x;
		Run("wait 1");
		// After a crash, the camera's x moves toward half of the player's x.
		Assert.True(Mathf.Abs(The.camera.transform.position.x - The.player.transform.position.x / 2) < Mathf.Abs(x - The.player.transform.position.x / 2));
	}

	[Fact]
	public void AHitPlaysTheFirstCollisionSetThatHoldsItsSpeed()
	{
		Start();
		// "hit" takes the collision speed; the bump plays at volume 0.2 per unit of speed, and the
		// crash at 0.1 per unit.
		const string car = "hit Player(Clone)/Skin ";
		Run(car + "3");
		GameSound bump = Host.Find("Sound bump").GetComponent<GameSound>();
		Assert.True(Near(bump.volume, 3 * 0.2f));
		Assert.InRange(bump.source.pitch, 0.9f, 1.1f);

		Run("wait 1", car + "5.5");   // both sets hold 5.5
		Assert.NotNull(Host.Find("Sound bump"));
		Assert.Null(Host.Find("CrashParticles(Clone)"));

		Run("wait 1", car + "20");
		GameSound crash = (Host.Find("Sound crash1") ?? Host.Find("Sound crash2")).GetComponent<GameSound>();
		Assert.True(Near(crash.volume, 20 * 0.1f));
		Assert.Equal(The.player.GetComponentInChildren<VehicleSkin>().color, Host.Find("CrashParticles(Clone)").GetComponent<ParticleSystem>().startColor);

		// With sound turned off in the options, a crash plays no sound but still spawns particles.
		Run("wait 3", "tap UI/MainMenu/Options", "tap UI/OptionsMenu/Sound", car + "20");
		Assert.Null(Host.Find("Sound crash1") ?? Host.Find("Sound crash2"));
		Assert.NotNull(Host.Find("CrashParticles(Clone)"));
	}

	[Fact]
	public void VarRulesFollowTheLevel()
	{
		Start();
		// Spot size falls linearly from 4.5 at level 1 to 3 at level 30, then holds. Level 16
		// gives 4.5 - 1.5 * 15 / 29, about 3.72.
		Assert.Equal(4.5f, Var.GetParkingSpotSize(1));
		Assert.Equal(4.5f - 1.5f * 15 / 29, Var.GetParkingSpotSize(16), 4);
		Assert.Equal(3f, Var.GetParkingSpotSize(40));
		// The side-car chance falls from 0.9 at level 1 to 0.7 at level 20; past that it varies
		// between 0.6 and 0.8 but repeats for the same level.
		Assert.Equal(0.9f, Var.GetSideVehicleChance(1), 4);
		Assert.Equal(1 - (0.1f + 0.2f * 10 / 19), Var.GetSideVehicleChance(11), 4);
		Assert.Equal(0.7f, Var.GetSideVehicleChance(20), 4);
		Assert.InRange(Var.GetSideVehicleChance(25), 0.6f, 0.8f);
		Assert.Equal(Var.GetSideVehicleChance(25), Var.GetSideVehicleChance(25));
		Assert.Equal(100, Var.GetPointsToBeatLevel(1));
		Assert.Equal(200, Var.GetPointsToBeatLevel(5));

		// At level 16, the target score, the spot's Area depth and the side-car chance all follow
		// the level.
		Drive("{\"tutorialComplete\":true,\"currentLevel\":16}");
		Assert.Equal(475f, Var.scoreToNextLevel);
		Assert.Equal(Var.GetParkingSpotSize(16), Spot.Find("Area").localScale.z);
		Assert.Equal(Var.GetSideVehicleChance(16), Var.sideVehicleChance);
	}

	[Fact]
	public void TheBonusGrowsWithTheCopiesOwned()
	{
		// Owning 3 Hatchbacks gives a bonus of 10 for one copy plus 1 for each extra copy: 10 + 2
		// * 1 = 12. One park therefore scores 12.
		Drive("{\"tutorialComplete\":true,\"selectedCars\":[{\"carName\":\"Hatchback\",\"carsOwned\":3}]}");
		VehicleSkin skin = The.player.GetComponentInChildren<VehicleSkin>();
		Assert.Equal(10, skin.GetParkingBonus(1));
		Assert.Equal(12, skin.GetParkingBonus());
		Assert.Equal(1, skin.GetParkingBonusIncrease());
		ParkAt(1);
		Assert.Equal(12f, Var.score);
	}

	[Fact]
	public void TheParkingResultFollowsTheDistanceFromTheSpot()
	{
		Drive();   // spot size 4.5: perfect within 0.4, near the edge past 1.575, crash past 2.25
		// Each tuple is (error, index of the effect expected, running score). The first perfect
		// park adds 10, the second adds 20, and each later park adds 10.
		foreach (var (error, effect, score) in new[] { (0.35f, 2, 10), (-0.35f, 2, 30), (1.5f, 0, 40), (-2.2f, 1, 50), (0f, 2, 60) })
		{
			// Hides every parking effect first, so the check sees only the one shown for this
			// park.
			foreach (GameEffect played in The.pool.parkingEffects)
				played.gameObject.SetActive(false);
			ParkAt(error);
			Assert.Equal((float)score, Var.score);
			Assert.True(The.pool.parkingEffects[effect].gameObject.activeSelf);
		}
		// 2.3 is past half of the 4.5 spot (2.25), so the car crashes.
		ParkAt(2.3f);
		Assert.Equal(LoseType.Crash, GameLogic.loseType);
	}

	[Fact]
	public void EachEndReachesGameOverWithItsLoseType()
	{
		void Ends(LoseType lose, GameOverType type = GameOverType.Lose)
		{
			Assert.Equal(GameState.GameOver, GameLogic.gameState);
			Assert.Equal(lose, GameLogic.loseType);
			Assert.Equal(type, GameLogic.gameOverType);
		}
		// Used with every loss expected to reach GameOver; without it, the crash in
		// DriftingWhereNoSpotIsCrashes stops on the revive screen instead.
		void NoRevive() => SayKit.gameConfig.revivePointsTreshold = 0;

		Drive();
		NoRevive();
		// Touching the side away from the spot crashes.
		ParkAt(0, -SpotSide);
		Ends(LoseType.Crash);

		Drive(illegal: true);
		NoRevive();
		ParkAt(0);
		Assert.Contains("PoliceCar(Clone)", Show("PoliceCar(Clone)"));
		Assert.NotNull(Host.Find("Sound policeSiren"));
		Run("wait 2");
		Ends(LoseType.IllegalPark);

		Drive(illegal: true);   // passing an illegal spot brings the next one
		float first = Spot.position.z;
		// Waits until the player is 0.1 s past the spot's far end plus the parking buffer.
		Run("wait " + ((first + Var.GetParkingSpotSize() / 2 + Var.parkingSpaceBuffer - The.player.transform.position.z) / Var.carSpeed + 0.1f).ToString(CultureInfo.InvariantCulture));
		Assert.Equal(GameState.InGame, GameLogic.gameState);
		Assert.True(Spot.position.z > first);

		Drive();
		NoRevive();
		// 0.2 short of the spot's far end plus buffer: still in game after 0.01 s, but past that
		// point after a further 0.05 s, which ends the run as DidntPark.
		The.player.transform.position = new Vector3(0, 0, Spot.position.z + Var.GetParkingSpotSize() / 2 + Var.parkingSpaceBuffer - 0.2f);
		Run("wait 0.01");
		Assert.Equal(GameState.InGame, GameLogic.gameState);
		Run("wait 0.05");
		Ends(LoseType.DidntPark);

		Drive();
		NoRevive();
		GameLogic.parkingsLeft = 1;
		ParkAt(1);
		Ends(LoseType.NoCarsLeft);
		Assert.Equal("NO MORE CARS", The.gameUI.lastCarText.text);

		Drive();
		GameLogic.parkingsLeft = 1;
		// 90 plus a park worth 10 reaches the level-1 target of 100, so the last car wins instead
		// of losing once the 1.6 s finish has played.
		Var.score = 90;
		ParkAt(1);
		Assert.Equal(GameState.InGame, GameLogic.gameState);
		Run("wait 1.6");
		Ends(LoseType.NoCarsLeft, GameOverType.Win);
		Assert.True(Near(The.camera.distance, 4));   // the finish shot's end
		Assert.Empty(Engine.exceptions);
	}
}

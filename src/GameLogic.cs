using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public enum GameState { MainMenu, InGame, GameOver, Revive }

public enum GameOverType { Win, Lose }

public enum LoseType { Crash, IllegalPark, DidntPark, NoCarsLeft }

public enum PowerUp { None }

/// <summary>
/// Runs a drive from start to game over, revives and level changes. First object in the scene:
/// it loads the save the others read.
/// </summary>
public class GameLogic : MonoBehaviour
{
	/// <summary>
	/// Every car: the player's and the roadside ones.
	/// </summary>
	public VehicleSkin[] cars;
	public VehicleSkin[] playerCars;
	public VehicleSkin[] startingCars;
	public VehicleSkin[] luckyWheelStartingSkins;
	public float fadeDuration = 1f;

	public static GameState gameState = GameState.MainMenu;
	public static bool autoPlay;
	public static int parkingsLeft;
	public static LoseType loseType;
	public static GameOverType gameOverType;
	public static PowerUp activePowerup;
	public static int powerUpGamesLeft;

	internal bool sessionActive;
	internal bool levelComplete;
	internal bool shouldShowGameOverInterstitial;

	void Awake()
	{
		The.gameLogic = this;
		GameEntity.pool = new GameObject("Pool").transform;
		Var.Load();
		Rennotra.Prefs.LoadGameSettings();
		parkingsLeft = (int)Var.parkingsAllowed;
	}

	void Start()
	{
		The.gameUI.Fade(FadeGoal.Game, fadeDuration, true);
	}

	/// <summary>
	/// The in-game tutorial hint shows while the tutorial is active.
	/// </summary>
	void Update()
	{
		bool hint = gameState == GameState.InGame && Var.TutorialActive();
		The.gameUI.tutorial.gameObject.SetActive(hint);
		The.gameUI.tutorialCanvas.alpha = hint ? 1f : 0f;
	}

	public void StartGame()
	{
		Var.score = 0;
		Var.ResetStreak();
		Var.currentReviveCount = 0;
		Var.carSpeed = Var.defaultCarSpeed;
		Var.parkingSpaceBuffer = Var.defaultParkingSpaceBuffer;
		Var.scoreToNextLevel = Var.GetPointsToBeatLevel(Var.currentLevel);
		Var.sideVehicleChance = Var.GetSideVehicleChance();
		Var.firstRunInSession = false;
		parkingsLeft = (int)Var.parkingsAllowed;

		gameState = GameState.InGame;
		sessionActive = true;
		MenuScreen.Open(The.gameUI.inGame);
		The.gameUI.tutorial.text = Var.holdToDrift ? "HOLD LEFT OR RIGHT TO PARK" : "TAP LEFT OR RIGHT TO PARK";
		The.gameUI.RefreshInGame();
		The.gameUI.UpdateScore();
		The.gameUI.RefreshParkingSpotsLeftText();

		The.world.NewSpot(Var.firstParkingSpotDist);
	}

	/// <summary>
	/// Ends the drive, or offers a revive when allowed and the goal is near; the best score is kept
	/// either way. Acts only in game.
	/// </summary>
	public void GameOver(LoseType lose, GameOverType type, bool canRevive)
	{
		if (gameState != GameState.InGame)
			return;

		loseType = lose;
		gameOverType = type;

		if (Var.score > Var.bestScore)
		{
			Var.bestScore = (int)Var.score;
			Social.ReportScore(Var.bestScore, Var.androidLeaderboard, success => { });
		}

		float missing = Var.scoreToNextLevel - Var.score;
		if (canRevive && missing > 0 && Var.currentReviveCount < Var.reviveAmount && missing <= Var.revivePointsTreshold && Random.value < Var.reviveTreshold)
		{
			gameState = GameState.Revive;
			if (lose == LoseType.NoCarsLeft)
			{
				// The game-over screen in its revive layout offers extra parkings.
				MenuScreen.Open(The.gameUI.gameOver);
				The.gameUI.gameOver.DoGameOver();
			}
			else
				The.gameUI.OpenRevive();
			return;
		}

		gameState = GameState.GameOver;
		Var.Save();

		MenuScreen.Open(The.gameUI.gameOver);
		The.gameUI.gameOver.DoGameOver();
	}

	/// <summary>
	/// Back to the drive after a revive; the car waits until the player taps to continue.
	/// </summary>
	public void Revive()
	{
		Var.currentReviveCount++;
		MenuScreen.Open(The.gameUI.inGame);
		The.gameUI.tapToContinueScreen.SetActive(true);
		The.policeCar.gameObject.SetActive(false);
		The.player.BackToLane(loseType == LoseType.NoCarsLeft);
	}

	public void ContinueRevive()
	{
		gameState = GameState.InGame;
	}

	/// <summary>
	/// Leaves the game over: a won level goes up, then the scene reloads in the given state.
	/// </summary>
	public void Reset(GameState state)
	{
		if (gameState == GameState.GameOver && gameOverType == GameOverType.Win)
		{
			Var.currentLevel++;
			if (Var.currentLevel % Var.rateLevel == 0)
				Var.needsRateUs = true;
			if (The.world.GetCurrentEnvironment(0) != The.world.currentEnvironment)
				Var.currentLocationSpawnBonus = Var.locationSpawnBonus;
		}

		if (shouldShowGameOverInterstitial && Var.adsEnabled)
			SayKit.showInterstitial("game_over");
		shouldShowGameOverInterstitial = false;

		gameState = state;
		Var.Save();
		StartCoroutine(Reload());
	}

	/// <summary>
	/// Waits while the lucky wheel is open, so its prize can be taken first.
	/// </summary>
	IEnumerator Reload()
	{
		while (The.gameUI.luckyWheel.open)
			yield return null;
		SceneManager.LoadScene(0);
	}

	/// <summary>
	/// Weighted pick: each car's spawn weight, plus the location bonus for cars at home here.
	/// </summary>
	public VehicleSkin GetNextCar(VehicleSkin[] from, bool useLocationBonus)
	{
		float total = 0f;
		foreach (VehicleSkin car in from)
			total += GetWeight(car, useLocationBonus);

		float pick = Random.Range(0f, total);
		foreach (VehicleSkin car in from)
		{
			float weight = GetWeight(car, useLocationBonus);
			if (pick < weight)
				return car;
			pick -= weight;
		}
		return from[from.Length - 1];
	}

	float GetWeight(VehicleSkin car, bool useLocationBonus)
	{
		if (useLocationBonus && car.homeLocation == The.world.currentEnvironment.locationType)
			return car.spawnWeight + Var.currentLocationSpawnBonus;
		return car.spawnWeight;
	}

	public static void SetLayerRecursively(GameObject root, int layer)
	{
		foreach (Transform child in root.GetComponentsInChildren<Transform>(true))
			child.gameObject.layer = layer;
	}

	public static void ShowLeaderboard()
	{
		Social.ShowLeaderboardUI();
	}
}

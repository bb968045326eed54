/*
 * Drives the game's menus and in-game display. Awake registers this object in The, looks up each
 * menu screen by name and places the progress-star markers; Start then activates Play Games and
 * fills the main menu. Button handlers open screens through MenuScreen, pause or resume the game
 * with Time.timeScale, and hand game flow to The.gameLogic. Rewarded-ad requests go out through
 * GalriTraUtils.THIS and come back as integer types to handleRewarded. The social buttons share
 * the launchedApp and clickedSocialButton flags with OnApplicationPause to decide whether a web
 * link is needed as a fallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;

public class GameUI : MonoBehaviour
{
	/// <summary>
	/// These screen fields are filled in Awake by name lookup. The casts there throw if a screen
	/// with that name is not of the expected subclass.
	/// </summary>
	internal MainMenu mainMenu;

	internal MenuScreen inGame;

	internal GameOver gameOver;

	internal LuckyWheel luckyWheel;

	internal Garage garage;

	internal OptionsMenu optionsMenu;

	internal MenuScreen integrationLoading;

	internal Revive revive;

	[Header("Sprites")]
	public Sprite starActiveSprite;

	public Sprite starInactiveSprite;

	public Sprite starInactiveLuckyWheelSprite;

	public Sprite watchAdSprite;

	[Header("Animation curves")]
	public AnimationCurve speedCurve;

	public AnimationCurve scaleCurve;

	public AnimationCurve scoreScaleCurve;

	[Header("Fade")]
	public Image fadeImage;

	public Color fadeColor;

	private Coroutine fadeCoroutine;

	[Header("Main menu")]
	public LevelPlate levelPlate;

	public GameObject leaderboardButton;

	public Text mainMenuLevel;

	public Text bestScore;

	public LocalizedText mainMenuStarsCount;

	public Text mainMenuLuckyWheelText;

	public Text mainMenuBonusWheelText;

	public GameObject debugButton;

	public Button luckyWheelButton;

	[Header("In Game")]
	public GameObject tapToContinueScreen;

	public GameObject tutorialTapToContinueButton;

	public Text inGameScore;

	public Text powerUpText;

	public Rennotra.UI.FillBar inGameProgress;

	public Image[] inGameProgressStars;

	public Text tutorial;

	public CanvasGroup tutorialCanvas;

	public Animator parkingSpotsLeftAnimator;

	public Text parkingSpotsLeft;

	public Text lastCarText;

	public Animator lastCarTextAnimator;

	[Header("Integrations")]
	public Text integrationBlockerText;

	/// <summary>
	/// Static, so it outlives scene reloads. While it is true, Authenticate skips activating Play
	/// Games.
	/// </summary>
	public static bool gameCenterAuthenticated;

	/// <summary>
	/// Set by UseSocial and consumed by the next OnApplicationPause, which turns it into
	/// launchedApp.
	/// </summary>
	private bool clickedSocialButton;

	private Coroutine socialCoroutine;

	private Coroutine blockerCoroutine;

	/// <summary>
	/// True when the app was paused soon after a social click. CheckApp reads it to skip opening
	/// the web link.
	/// </summary>
	private bool launchedApp;

	private void Awake()
	{
		The.gameUI = this;

		MenuScreen.SetupMenuScreens(transform);

		mainMenu = (MainMenu)MenuScreen.GetByName("MainMenu");
		inGame = MenuScreen.GetByName("InGame");
		gameOver = (GameOver)MenuScreen.GetByName("GameOver");
		luckyWheel = (LuckyWheel)MenuScreen.GetByName("LuckyWheel");
		garage = (Garage)MenuScreen.GetByName("Garage");
		optionsMenu = (OptionsMenu)MenuScreen.GetByName("OptionsMenu");
		integrationLoading = MenuScreen.GetByName("IntegrationLoading");

		revive = (Revive)MenuScreen.GetByName("Revive");

		tapToContinueScreen.SetActive(false);
		tutorial.gameObject.SetActive(false);

		// The first star's parent stands for the bar for all stars, so every star is expected to
		// share that parent. Var.starPercentages needs at least as many entries as there are
		// stars.
		RectTransform rectTransform = (RectTransform)inGameProgressStars[0].transform.parent;

		for (int i = 0; i < inGameProgressStars.Length; i++)
		{
			Vector2 anchoredPosition = inGameProgressStars[i].rectTransform.anchoredPosition;

			// For example, a parent height of 400 and a percentage of 0.25 give y = 100. The
			// marker then sits at the point on the bar where UpdateScore lights that star.
			anchoredPosition.y = rectTransform.sizeDelta.y * Var.starPercentages[i];

			inGameProgressStars[i].rectTransform.anchoredPosition = anchoredPosition;
		}
	}

	private void Start()
	{
		Authenticate();
		RefreshMainMenu();

		// The button shows when SayKit reports a rewarded ad for this placement. It also shows
		// when the random roll and the loss-count condition both pass while running in the editor.
		if ((UnityEngine.Random.value < Var.mainMenuLuckyWheelChance && Var.lossCount >= Var.mainMenuLuckyWheelLossCount && Application.isEditor) || SayKit.isRewardedAvailable("ad_rewarded_luckywheel_mainmenu"))
		{
			luckyWheelButton.gameObject.SetActive(true);
		}
		else
		{
			luckyWheelButton.gameObject.SetActive(false);
		}

		if (Garage.needsGarage)
		{
			OpenGarage();
			// The flag is one-shot: it is cleared after opening, so a later Start does not reopen
			// the garage.
			Garage.needsGarage = false;
		}
	}

	private void Authenticate()
	{
		if (!gameCenterAuthenticated)
		{
			PlayGamesPlatform.DebugLogEnabled = true;
			PlayGamesPlatform.Activate();
		}
	}

	public void OpenMainMenu()
	{
		MenuScreen.Open(mainMenu);
		RefreshMainMenu();
		// The garage, the wheels and the tutorial set timeScale to 0, so returning to the menu
		// resumes time here.
		Time.timeScale = 1f;
	}

	public IEnumerator FlyToTarget(Transform target, Transform flyer, float flyDuration = 1f, float scaleMult = 1f, Action action = null)
	{
		float timer = 0f;
		Vector3 flyFrom = flyer.position;

		// WaitForSeconds uses scaled time, so a flight stalls while timeScale is 0.
		yield return new WaitForSeconds(0.25f);
	

		while (timer < 1f)
		{
			// With flyDuration 2 at 60 fps, each frame adds about 0.0083, so the flight takes
			// about 120 frames. The last step can push timer slightly past 1 before the curves are
			// evaluated.
			timer += Time.deltaTime / flyDuration;

			float animPercent = speedCurve.Evaluate(timer);
			// The scale is set absolutely to 1 plus scaleMult times the curve, so any scale the
			// flyer had before is replaced.
			flyer.localScale = Vector3.one + Vector3.one * scaleMult * scaleCurve.Evaluate(timer);
			flyer.position = Vector3.Lerp(flyFrom, target.position, animPercent);

			yield return null;
		}

		// The callback runs before the flyer is hidden, so it can still read the flyer's final
		// position.
		if (action != null)
		{
			action();
		}	
		
		flyer.gameObject.SetActive(false);
	}

	public void RefreshMainMenu()
	{
		tutorialCanvas.alpha = 0f;

		RefreshParkingSpotsLeftText();

		levelPlate.Refresh();
		debugButton.SetActive(Debug.isDebugBuild);
		mainMenuLevel.text = The.world.currentEnvironment.levelName.ToUpper();
		mainMenuStarsCount.SetText("GOAL", Var.GetPointsToBeatLevel(Var.currentLevel).ToString());
		bestScore.text = "BEST: $" + Var.bestScore;

	}

	public void RefreshParkingSpotsLeftText()
	{
		//If is the last car just put the word LAST CAR, else put 2..1 ETC
		parkingSpotsLeft.text = GameLogic.parkingsLeft.ToString();

		// parkingsLeft 1 shows LAST CAR and 0 shows NO MORE CARS. Two or more, or a completed
		// level, hides the text.
		if (GameLogic.parkingsLeft <= 1 && The.gameLogic.levelComplete == false)
		{
			lastCarText.gameObject.SetActive(true);
			lastCarTextAnimator.SetTrigger("Appear");

			if (GameLogic.parkingsLeft > 0)
			{
				lastCarText.text = "LAST CAR";
			}
			else
			{
				lastCarText.text = "NO MORE CARS";
			}
		}
		else
		{
			lastCarText.gameObject.SetActive(false);
		}
	}

	public void RefreshInGame()
	{
		inGameScore.text = "$ " + Var.score;

		powerUpText.text = "POWERUP: " + GameLogic.activePowerup;
	}

	public void UpdateScore()
	{
		// This method only switches stars to the active sprite and never back. Stars reached
		// earlier keep their sprite until something else resets it.
		float percent = Var.score/Var.scoreToNextLevel;

		inGameScore.text = "$ " + Var.score;

		inGameProgress.SetValue(percent);

		for (int i = 0; i < inGameProgressStars.Length; i++)
		{
			if (percent >= Var.starPercentages[i])
			{
				inGameProgressStars[i].sprite = starActiveSprite;
			}
		}
	}

	public void TutorialUnderstoodButton()
	{
		// This resumes the time that StartGame paused for the tutorial popup before the game
		// actually starts.
		Time.timeScale = 1f;
		The.gameLogic.StartGame();
	}

	public void StartGame()
	{
		// Without the popup, the game starts at once. With it, starting waits for
		// TutorialUnderstoodButton.
		if (!Var.tutorialComplete && SayKit.gameConfig.showTutorialPopup)
		{
			MenuScreen.Open("TutorialPopup");
			tutorialTapToContinueButton.SetActive(false);
			StartCoroutine(ShowTutorialButton());
			Time.timeScale = 0f;
		}
		else
		{
			The.gameLogic.StartGame();
		}
	}

	IEnumerator ShowTutorialButton()
	{
		// A realtime wait is needed because StartGame has just set timeScale to 0; a scaled wait
		// would never finish.
		yield return new WaitForSecondsRealtime(4f);
		tutorialTapToContinueButton.SetActive(true);
	}

	public void RestartGame()
	{
		The.gameLogic.Reset(GameState.MainMenu);
	}

	public void ContinueRevive()
	{
		tapToContinueScreen.SetActive(false);
		The.gameLogic.ContinueRevive();
		RefreshParkingSpotsLeftText();
	}

	public void ContinueGame()
	{
		// The wheel's car list and the score are cleared before the game resets.
		LuckyWheel.lastCars = new List<string>();
		Var.score = 0;

		if (Var.needsRateUs == false)
		{
			The.gameLogic.shouldShowGameOverInterstitial = true;
		}

		// A win zeroes lossCount and a loss increments it; Start reads that count for the
		// lucky-wheel button. Any other gameOverType leaves the count as it is and does not
		// restart.
		if (GameLogic.gameOverType == GameOverType.Win)
		{
			Var.lossCount = 0;
			RestartGame();
		}
		else if (GameLogic.gameOverType == GameOverType.Lose)
		{
			Var.lossCount++;
			RestartGame();
		}

	}

	public void LeaderboardButtonClick()
	{
		GameLogic.ShowLeaderboard();
	}

	public void OpenRevive()
	{
		MenuScreen.Open(revive);
		The.revive.Setup();
	}

	public void OpenBonusWheel()
	{
		MenuScreen.Open(luckyWheel);
		The.luckyWheel.StartWheel(LuckyWheel.Type.Powerups);
	}

	public void OpenGarage()
	{
		MenuScreen.Open(garage, false);
		Audio.PlayClip(The.resources.sounds.garageOpen, 1f);
		The.garage.Setup();
		// Time is paused only after Setup, so Setup itself runs at normal timeScale.
		Time.timeScale = 0f;
	}

	public void OpenLuckyWheel()
	{
		if (Var.stars >= Var.luckyWheelCost)
		{
			// The stars are reset to 0 rather than reduced by the cost, so any surplus above
			// luckyWheelCost is lost.
			Var.stars = 0;
			OpenLuckyWheelMenu();
		}
	}

	public void OpenLuckyWheelRewardedAd()
	{
		// In the editor the wheel opens directly. Elsewhere it opens only when handleRewarded
		// receives the matching type.
		if (Application.isEditor)
		{
			OpenLuckyWheelMenu();
			return;
        }

		GalriTraUtils.THIS.CallShowVideoReward((int)RewardedType.Lose_RewardWheel_5_car);
	}


	public void OpenLuckyWheelRewardedAdMainMenu()
	{
		// The button is hidden before the ad request so it cannot be pressed twice.
		luckyWheelButton.gameObject.SetActive(false);

		if (Application.isEditor)
		{
			OpenLuckyWheelMenu();
			return;
		}

		GalriTraUtils.THIS.CallShowVideoReward((int)RewardedType.OpenBonusLuckyWheelByRewardedVideo_Empty);

	}

	private void OpenLuckyWheelMenu()
	{
		MenuScreen.Open(luckyWheel);
		Time.timeScale = 0f;
		The.luckyWheel.StartWheel(LuckyWheel.Type.Cars);
	}

	public void OpenOptionsMenu()
	{
		MenuScreen.Open(optionsMenu);
		The.optionsMenu.Refresh();
	}

	public void ShowBlocker(string text = "Contacting App Store...")
	{
		MenuScreen.Open("IntegrationLoading");
		integrationBlockerText.text = text;

		// Stopping the previous auto-close restarts the 2-second timer, so each new message gets
		// its full time on screen.
		if (blockerCoroutine != null)
		{
			StopCoroutine(blockerCoroutine);
		}

		blockerCoroutine = StartCoroutine(CloseBlocker());
	}

	public void FacebookButton()
	{
		UseSocial(Var.facebookWebLink, Var.facebookAppLink);
	}

	public void InstagramButton()
	{
		UseSocial(Var.instagramWebLink, Var.instagramAppLink);
	}

	public void TwitterButton()
	{
		UseSocial(Var.twitterWebLink, Var.twitterAppLink);
	}

    public void UseSocial(string webLink, string appLink)
	{
		// The app link is tried first. If the app pauses within 0.5 s, OnApplicationPause sets
		// launchedApp and CheckApp skips the web link.
		Application.OpenURL(appLink);

		clickedSocialButton = true;

		ShowBlocker("Contacting social network...");

		if (socialCoroutine != null)
		{
			StopCoroutine(socialCoroutine);
		}

		socialCoroutine = StartCoroutine(CheckApp(webLink));
		// Clears launchedApp after one second, so a stale true value does not suppress the web
		// link on a later click.
		StartCoroutine(UseSocialDelay());
	}
    public IEnumerator CloseBlocker()
    {
        // Uses realtime, so the blocker still closes while timeScale is 0.
        yield return new WaitForSecondsRealtime(2);

        if (integrationLoading.open)
        {
            integrationLoading.Close(true);
        }

    }

    public IEnumerator UseSocialDelay()
    {
        yield return new WaitForSeconds(1);
        launchedApp = false;
    }
    public IEnumerator CheckApp(string webLink)
	{
		yield return new WaitForSeconds(0.5f);

		if (!launchedApp)
		{
			Application.OpenURL(webLink);
		}

		launchedApp = false;
	}

	void OnApplicationPause()
	{
		if (clickedSocialButton)
		{
			clickedSocialButton = false;
			launchedApp = true;
		}

		// Any pause closes the blocker, whether or not a social button was clicked.
		if (integrationLoading.open)
		{
			integrationLoading.Close(true);
		}
	}

	public void Fade(FadeGoal fadeGoal, float duration, bool force = false)
	{
		// Only one fade runs at a time; a new call cancels the one in progress.
		if (fadeCoroutine != null)
		{
			StopCoroutine(fadeCoroutine);
		}

		float goalAlpha;
		float currentAlpha;

		// Game fades from opaque to clear and Black does the reverse. Any other goal fades from
		// the current alpha to clear.
		switch (fadeGoal)
		{
			case FadeGoal.Game:
				goalAlpha = 0f;
				currentAlpha = 1f;
				break;
			case FadeGoal.Black:
				goalAlpha = 1f;
				currentAlpha = 0f;
				break;
			default:
				goalAlpha = 0f;
				currentAlpha = fadeImage.color.a;
				break;
		}

		// Without force, the fade starts from whatever alpha the image has now. With force and
		// Black, for example, the alpha snaps to 0 and then rises to 1.
		if (force)
		{
			Color color = fadeImage.color;
			color.a = currentAlpha;
			fadeImage.color = color;
		}

		fadeCoroutine = StartCoroutine(FadeSequence(goalAlpha, duration));
	}

	private IEnumerator FadeSequence(float goalAlpha, float duration)
	{
		fadeImage.gameObject.SetActive(true);

		float timer = 0f;
		float startAlpha = fadeImage.color.a;

		while (timer < 1f)
		{
			// Unscaled time lets fades run while the game is paused. With a duration of 0.5, timer
			// reaches 1 in half a second. Mathf.Lerp clamps t, so overshooting 1 still ends
			// exactly at goalAlpha.
			timer += Time.unscaledDeltaTime / duration;

			// The RGB values come from fadeColor, replacing the image's own colour on every frame.
			Color color = fadeColor;
			color.a = Mathf.Lerp(startAlpha, goalAlpha, timer);

			fadeImage.color = color;

			yield return null;
		}

		// The image is deactivated only after fading to clear; a fade to black leaves it active.
		if (goalAlpha <= 0f)
		{
			fadeImage.gameObject.SetActive(false);
		}
	}

	public void ClickFeedback()
	{
		Audio.PlayClip(The.resources.sounds.click);
	}

	/// <summary>
	/// Selected picks the Selected variant of each sprite. Legendary uses the epic sprites, and
	/// unknown values fall back to common.
	/// </summary>
	public static Sprite GetCarRaritySprite(CarRarity rarity, bool selected = false)
	{
		if (!selected)
		{
			switch (rarity)
			{
				case CarRarity.Common:
					return The.resources.sprites.buttonCommon;
				case CarRarity.Rare:
					return The.resources.sprites.buttonRare;
				case CarRarity.Epic:
					return The.resources.sprites.buttonEpic;
				case CarRarity.Legendary:
					return The.resources.sprites.buttonEpic;
				default:
					return The.resources.sprites.buttonCommon;
			}
		}
		else
		{
			switch (rarity)
			{
				case CarRarity.Common:
					return The.resources.sprites.buttonCommonSelected;
				case CarRarity.Rare:
					return The.resources.sprites.buttonRareSelected;
				case CarRarity.Epic:
					return The.resources.sprites.buttonEpicSelected;
				case CarRarity.Legendary:
					return The.resources.sprites.buttonEpicSelected;
				default:
					return The.resources.sprites.buttonCommonSelected;
			}
		}
	}

	private void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable keeps exactly one subscription while the
		// object is enabled.
		GalriTraUtils.THIS.acHandleReward += handleRewarded;
	}
	private void OnDisable()
	{
		GalriTraUtils.THIS.acHandleReward -= handleRewarded;
	}

	public void handleRewarded(int type)
	{
		// The car wheel opens first. Then ContinueGame updates the loss count and resets the game,
		// or RestartGame resets it directly.
		if(type == (int)RewardedType.Lose_RewardWheel_5_car)
        {
			OpenLuckyWheelMenu();
			ContinueGame();
		}

		if (type == (int)RewardedType.OpenBonusLuckyWheelByRewardedVideo_Empty)
		{
			OpenLuckyWheelMenu();
			RestartGame();
		}
	}
}

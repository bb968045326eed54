/*
 * Builds the game's scene in code, the way an editor scene would hold it. Build makes the shared
 * assets once and keeps them in static fields: car skins, road pieces, effects, environments,
 * blank sprites, clips, meshes and materials. On every call it then creates fresh world objects
 * (GameLogic, ResourceManager, World, sun, camera) and hands them those same assets. It also
 * creates a fresh UI canvas whose screens get every field their scripts read. Each button is wired
 * to its handler as it is made. Helper methods create GameObjects with or without RectTransforms,
 * so every path below is a named tree that Host can walk.
 */
using Rennotra.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Builds the scene as a Unity scene would hold it: the assets once (car, road and effect
/// prefabs, environments, blank placeholder sprites, clips, meshes and materials), then per load
/// the objects with every field the scripts read, and each button wired to its handler.
/// </summary>
public static class GameScene
{
	/// <summary>
	/// Filled by BuildAssets and kept for later loads. assets is both the test Build makes and the
	/// parent every prefab and effect hangs under.
	/// </summary>
	static GameObject assets, copModel;
	static Sprite blank;
	/// <summary>
	/// allCars and playerCars point at the same array. startingCars and wheelStartingCars reuse
	/// entries from it. The truck skin is in none of them and only reaches the environments'
	/// npcCars.
	/// </summary>
	static VehicleSkin[] playerCars, allCars, startingCars, wheelStartingCars;
	static Environment[] environments;
	static UnlockedIllegalParking[] unlockedIllegalParking;
	static ResourceManager.Prefabs prefabs;
	static ResourceManager.Sounds sounds;
	static ResourceManager.Textures textures;
	static ResourceManager.Sprites sprites;

	public static void Build()
	{
		// assets is created with DontDestroyOnLoad, so this stays true after the first build and
		// only world and UI are rebuilt. BuildAssets must come first because BuildWorld and
		// BuildUI copy its fields.
		if (!assets) BuildAssets();
		BuildWorld();
		BuildUI();
	}

	// ---- helpers ----

	static GameObject Node(string name, Transform parent, bool active = true)
	{
		var go = new GameObject(name);
		// SetParent with false keeps the new object's local values. With no parent the object
		// stays a root, which is how the canvas, GameLogic, World and camera end up as separate
		// roots.
		if (parent) go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	static GameObject UI(string name, Transform parent, bool active = true)
	{
		// The RectTransform is given at creation, so every UI node can be cast to RectTransform,
		// as the holders below are.
		var go = new GameObject(name, typeof(RectTransform));
		if (parent) go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	static Text Label(string name, Transform parent, string text = "")
	{
		Text label = UI(name, parent).AddComponent<Text>();
		label.text = text;
		return label;
	}

	static Image Picture(string name, Transform parent, bool active = true)
	{
		Image image = UI(name, parent, active).AddComponent<Image>();
		// Every picture starts on the shared blank sprite. Only a few fields get sprites of their
		// own, such as starActive and starFull.
		image.sprite = blank;
		return image;
	}

	static Button Btn(string name, Transform parent, UnityAction onClick, bool active = true)
	{
		GameObject go = UI(name, parent, active);
		// The Image is added before the Button, so each button has a graphic on the same object.
		go.AddComponent<Image>().sprite = blank;
		Button button = go.AddComponent<Button>();
		button.onClick.AddListener(onClick);
		return button;
	}

	static FillBar Bar(string name, Transform parent)
	{
		FillBar bar = UI(name, parent).AddComponent<FillBar>();
		bar.fill = Picture("Fill", bar.transform);
		// Bars start empty. Host's show prints any fill below 1, so a fresh bar shows fill=0.00.
		bar.fill.fillAmount = 0;
		return bar;
	}

	static LocalizedText Localized(string name, Transform parent)
	{
		GameObject go = UI(name, parent);
		go.AddComponent<Text>();
		return go.AddComponent<LocalizedText>();
	}

	static AnimationCurve Curve() => AnimationCurve.EaseInOut(0, 0, 1, 1);

	/// <summary>
	/// Audio.PlayClipAt destroys its sound object after clip.length, so each clip made here is
	/// removed half a second after it starts.
	/// </summary>
	static AudioClip Clip(string name) => new AudioClip { name = name, length = 0.5f };

	/// <summary>
	/// A group holds a single clip, so GetClip's random pick always returns it, and the volume
	/// stays at its default 1.
	/// </summary>
	static AudioGroup Group(string name) => new AudioGroup { clips = new[] { Clip(name) } };

	static T Screen<T>(string name, Transform parent, bool active = false) where T : MenuScreen
	{
		// Screens start hidden unless active is passed as true. Only MainMenu is built that way.
		return UI(name, parent, active).AddComponent<T>();
	}

	// ---- UI ----

	static void BuildUI()
	{
		GameObject canvas = UI("UI", null);
		canvas.AddComponent<Canvas>();
		canvas.AddComponent<GraphicRaycaster>();
		GameUI ui = canvas.AddComponent<GameUI>();
		// Only the active star gets a sprite of its own. The inactive, wheel and ad sprites all
		// share blank, so star states differ by sprite.
		ui.starActiveSprite = new Sprite { name = "starActive" };
		ui.starInactiveSprite = ui.starInactiveLuckyWheelSprite = ui.watchAdSprite = blank;
		ui.speedCurve = Curve();
		// Linear(0, 0, 1, 0) stays at 0 over the whole range, and the score curve below stays at
		// 1.
		ui.scaleCurve = AnimationCurve.Linear(0, 0, 1, 0);
		ui.scoreScaleCurve = AnimationCurve.Linear(0, 1, 1, 1);
		ui.fadeColor = Color.black;
		Transform root = canvas.transform;

		// Main menu
		MainMenu menu = Screen<MainMenu>("MainMenu", root, true);
		Transform m = menu.transform;
		menu.levelPlateHolder = (RectTransform)UI("LevelPlateHolder", m).transform;
		// The plate sits in the main menu's holder. GameOver gets a holder of its own but no plate
		// of its own.
		ui.levelPlate = Plate(menu.levelPlateHolder);
		ui.mainMenuLevel = Label("Environment", m);
		ui.mainMenuStarsCount = Localized("Goal", m);
		ui.bestScore = Label("Best", m);
		Btn("Play", m, ui.StartGame);
		Btn("Garage", m, ui.OpenGarage);
		Btn("Options", m, ui.OpenOptionsMenu);
		ui.leaderboardButton = Btn("Leaderboard", m, ui.LeaderboardButtonClick).gameObject;
		ui.luckyWheelButton = Btn("LuckyWheel", m, ui.OpenLuckyWheelRewardedAdMainMenu);
		ui.mainMenuLuckyWheelText = Label("Text", ui.luckyWheelButton.transform, "FREE SPIN");
		// The BonusWheel button is made inline, and its child label becomes
		// mainMenuBonusWheelText.
		ui.mainMenuBonusWheelText = Label("Text", Btn("BonusWheel", m, ui.OpenBonusWheel).transform, "BONUS WHEEL");
		Btn("Facebook", m, ui.FacebookButton);
		Btn("Instagram", m, ui.InstagramButton);
		Btn("Twitter", m, ui.TwitterButton);

		// Options
		OptionsMenu options = Screen<OptionsMenu>("OptionsMenu", root);
		Transform o = options.transform;
		options.soundButton = Btn("Sound", o, options.ToggleSound);
		options.soundCheckmark = Picture("Checkmark", options.soundButton.transform).gameObject;
		options.vibrationButton = Btn("Vibration", o, options.ToggleVibration);
		options.vibrationCheckmark = Picture("Checkmark", options.vibrationButton.transform).gameObject;
		Btn("Restore", o, options.RestorePurchasesButton);
		Btn("Privacy", o, options.PrivacyButton);
		options.removeAdsButton = Btn("RemoveAds", o, options.NoAdsButton);
		Btn("Back", o, ui.OpenMainMenu);

		// Tutorial popup, in game, blocker
		Transform popup = Screen<MenuScreen>("TutorialPopup", root).transform;
		Label("Text", popup, "HOLD LEFT OR RIGHT TO PARK");
		ui.tutorialTapToContinueButton = Btn("TapToContinue", popup, ui.TutorialUnderstoodButton).gameObject;

		Transform inGame = Screen<MenuScreen>("InGame", root).transform;
		ui.inGameScore = Label("Score", inGame);
		ui.powerUpText = Label("PowerUp", inGame);
		ui.inGameProgress = Bar("Progress", inGame);
		// Stars is the progress bar's second child, after the Fill that Bar adds. The three star
		// images are created in order under it and stored by index 0 to 2.
		RectTransform stars = (RectTransform)UI("Stars", ui.inGameProgress.transform).transform;
		stars.sizeDelta = new Vector2(40, 400);
		ui.inGameProgressStars = new Image[3];
		for (int i = 0; i < 3; i++) ui.inGameProgressStars[i] = Picture("Star", stars);
		ui.parkingSpotsLeft = Label("CarsLeft", inGame);
		// The Animator is added to the label's own object, next to its Text.
		ui.parkingSpotsLeftAnimator = ui.parkingSpotsLeft.gameObject.AddComponent<Animator>();
		ui.lastCarText = Label("LastCar", inGame);
		ui.lastCarTextAnimator = ui.lastCarText.gameObject.AddComponent<Animator>();
		GameObject hint = UI("Tutorial", inGame);
		ui.tutorialCanvas = hint.AddComponent<CanvasGroup>();
		ui.tutorial = Label("Text", hint.transform, "HOLD TO PARK");
		// This tap-to-continue button is separate from the tutorial popup's button of the same
		// name; it calls ContinueRevive.
		ui.tapToContinueScreen = Btn("TapToContinue", inGame, ui.ContinueRevive).gameObject;

		// The loading screen is built inline and starts hidden; only its label is kept.
		ui.integrationBlockerText = Label("Text", Screen<MenuScreen>("IntegrationLoading", root).transform);

		BuildRevive(root);
		BuildGameOver(root, ui);
		BuildGarage(root, ui);
		BuildLuckyWheel(root, ui);

		// Debug menu
		DebugMenu debug = UI("DebugMenu", root).AddComponent<DebugMenu>();
		debug.menu = UI("Menu", debug.transform);
		Transform d = debug.menu.transform;
		debug.controlTypeText = Label("Text", Btn("Control", d, debug.ToggleControl).transform);
		debug.directionText = Label("Text", Btn("Direction", d, debug.ToggleDirection).transform);
		Btn("Stars", d, debug.GiveStars);
		Btn("AllCars", d, debug.GetAllCars);
		Btn("SkipLevel", d, debug.SkipLevel);
		Btn("ClearSave", d, debug.ClearSave);
		Btn("Close", d, debug.Disable);
		// Although it sits in the main menu, this button is made here because it needs
		// debug.Enable. It is appended after the social buttons, so its path is UI/MainMenu/Debug.
		ui.debugButton = Btn("Debug", m, debug.Enable).gameObject;

		// Added after every screen, so the fade image is the canvas's last child and starts fully
		// black.
		ui.fadeImage = Picture("Fade", root);
		ui.fadeImage.color = Color.black;
	}

	static LevelPlate Plate(Transform parent)
	{
		GameObject go = UI("LevelPlate", parent);
		LevelPlate plate = go.AddComponent<LevelPlate>();
		plate.anim = go.AddComponent<Animator>();
		plate.backgroundImage = go.AddComponent<Image>();
		plate.levelText = Label("Level", go.transform);
		plate.scoreGoalText = Label("ScoreGoal", go.transform);
		plate.carGoalText = Label("CarGoal", go.transform);
		// The texts order fixes the outlines order: outline i sits on text i, so index 0 is the
		// level, 1 the score goal and 2 the car goal.
		plate.texts = new[] { plate.levelText, plate.scoreGoalText, plate.carGoalText };
		plate.outlines = new NicerOutline[3];
		for (int i = 0; i < 3; i++) plate.outlines[i] = plate.texts[i].gameObject.AddComponent<NicerOutline>();
		return plate;
	}

	static void BuildRevive(Transform root)
	{
		Revive revive = Screen<Revive>("Revive", root);
		Transform r = revive.transform;
		// The cop model is one object made once under the assets holder and shared by every Revive
		// screen built later.
		revive.copModel = copModel;
		revive.carParent = UI("Car", r).transform;
		revive.topText = Localized("Title", r);
		revive.countdownText = Label("Countdown", r);
		revive.countdownAnimator = revive.countdownText.gameObject.AddComponent<Animator>();
		Btn("Revive", r, revive.ReviveBtn);
		Btn("NoThanks", r, revive.CancelRevive);
	}

	static void BuildGameOver(Transform root, GameUI ui)
	{
		GameOver over = Screen<GameOver>("GameOver", root);
		Transform g = over.transform;
		over.levelPlateHolder = (RectTransform)UI("LevelPlateHolder", g).transform;
		over.reviveHeader = Label("ReviveHeader", g, "OUT OF CARS!").gameObject;
		over.gameOverHeader = Label("GameOverHeader", g, "GAME OVER").gameObject;
		over.scoreBar = Bar("ScoreBar", g);
		over.scoreNumberText = Label("Score", g);
		over.scoreInfoText = Label("Info", g, "SCORE").gameObject;
		over.levelCompleteObj = Label("LevelComplete", g, "LEVEL COMPLETE").gameObject;
		over.levelCompleteCheck = Picture("Check", over.levelCompleteObj.transform).gameObject;
		over.counterAudioSource = g.gameObject.AddComponent<AudioSource>();
		// This clip object is separate from the moneyCountLoop in the shared sounds.
		over.counterAudioSource.clip = Clip("moneyCountLoop");
		over.starEmpty = blank;
		over.starFull = new Sprite { name = "starFull" };
		Transform starRow = UI("Stars", g).transform;
		over.stars = new GameObject[3];
		// Each star is a hidden picture inside an active Slot picture, so the empty slots show
		// while the stars start off. The second star's path is UI/GameOver/Stars/Slot#2/Star.
		for (int i = 0; i < 3; i++) over.stars[i] = Picture("Star", Picture("Slot", starRow).transform, false).gameObject;

		Transform reviveButtons = UI("ReviveButtons", g).transform;
		over.reviveButtons = reviveButtons.gameObject;
		over.reviveAdBtn = Btn("Revive", reviveButtons, over.ReviveBtn);
		over.extraParkingAdButton = Btn("ExtraParkings", reviveButtons, over.ExtraParkingsBtn);
		// The three revive choices share one parent whose object is stored as reviveButtons, so
		// the whole group can be shown or hidden together.
		over.reviveNoThanksBtn = Btn("NoThanks", reviveButtons, over.CancelRevive);

		Transform buttons = UI("Buttons", g).transform;
		over.gameOverButtons = buttons.gameObject;
		over.starsButtonsHolder = (RectTransform)UI("StarButtons", buttons).transform;
		Button wheel = Btn("LuckyWheel", over.starsButtonsHolder, ui.OpenLuckyWheel);
		over.luckyWheelButton = wheel.gameObject.AddComponent<LuckyWheelButton>();
		over.luckyWheelButton.star = Picture("Star", wheel.transform);
		// The landing particles are added to the same object as the star image inside the wheel
		// button.
		over.luckyWheelButton.starLandEffect = over.luckyWheelButton.star.gameObject.AddComponent<ParticleSystem>();
		over.luckyWheelButton.countText = Label("Count", wheel.transform);
		over.luckyWheelButton.countShadow = over.luckyWheelButton.countText.gameObject.AddComponent<Shadow>();
		over.luckyWheelButton.textShadow = Label("Text", wheel.transform, "SPIN").gameObject.AddComponent<Shadow>();
		over.notEnoughStarsHolder = (RectTransform)UI("NotEnoughStars", buttons).transform;
		over.winCarForAdButton = Btn("WinCarForAd", over.notEnoughStarsHolder, ui.OpenLuckyWheelRewardedAd).gameObject;
		// This button hangs under Buttons directly, not under NotEnoughStars, so hiding that
		// holder leaves it in place.
		over.noThanksWinCarButton = Btn("NoThanks", buttons, ui.ContinueGame).gameObject;
		over.noThanksWinCarButton.AddComponent<Animator>();
	}

	static void BuildGarage(Transform root, GameUI ui)
	{
		Garage garage = Screen<Garage>("Garage", root);
		Transform g = garage.transform;
		garage.content = (RectTransform)UI("Content", g).transform;
		garage.selectedCarParent = UI("Selected", garage.content).transform;
		garage.carListTitles = new[] { Label("Title", garage.content, "CARS").gameObject };
		garage.carListParents = new[] { UI("Cars", garage.content).transform };
		garage.bottomLine = UI("BottomLine", g);
		garage.bottomLine.transform.localPosition = new Vector3(0, -800, 0);
		// The backdrop is a button whose click calls DeselectCardBtn, and its Image is what the
		// garage keeps as selectFadeBG.
		garage.selectFadeBG = Btn("Backdrop", g, garage.DeselectCardBtn).GetComponent<Image>();
		garage.clickedCardTarget = UI("ClickedCard", g).transform;
		garage.clickedCardTarget.localPosition = new Vector3(0, 0, -100);
		garage.unlockedGradient = UI("Gradient", g).AddComponent<CanvasGroup>();

		// The card template; each copy's button calls its own card.
		GameObject card = UI("Card", g);
		CarListObject c = card.AddComponent<CarListObject>();
		card.AddComponent<Animator>();
		card.AddComponent<Image>();
		// Before the next line reads it with GetComponent, the template's only Image is the one
		// just added, so backgroundImages holds exactly it.
		card.AddComponent<Button>().onClick.AddListener(c.Click);
		c.backgroundImages = new[] { card.GetComponent<Image>() };
		c.contents = (RectTransform)UI("Contents", card.transform).transform;
		// openContents and contents are the same object, one as a GameObject and one as a
		// RectTransform.
		c.openContents = c.contents.gameObject;
		c.unlockedContent = UI("Unlocked", c.contents);
		c.parkingBonusText = Label("Earns", c.unlockedContent.transform);
		c.carParent = UI("Car", c.unlockedContent.transform).transform;
		c.lockedContent = Label("Locked", c.contents, "LOCKED").gameObject;
		c.emptyContent = Label("Empty", c.contents, "EMPTY SLOT").gameObject;
		c.selectionTutorial = Label("PlaceHere", card.transform, "TAP TO PLACE").gameObject;
		// The stars picture starts hidden on every card made from this template.
		c.stars = Picture("Stars", card.transform, false).gameObject;
		garage.carObjectTemplate = c;

		Btn("Back", g, garage.BackBtn);
	}

	static void BuildLuckyWheel(Transform root, GameUI ui)
	{
		LuckyWheel wheel = Screen<LuckyWheel>("LuckyWheel", root);
		Transform w = wheel.transform;
		wheel.screenTitle = Label("Title", w);
		wheel.carHolder = (RectTransform)UI("Cars", w).transform;
		wheel.carWheelHolder = (RectTransform)UI("Wheel", wheel.carHolder).transform;
		wheel.carWheelHolder.sizeDelta = new Vector2(500, 1000);
		wheel.powerupWheelHolder = (RectTransform)UI("Powerups", w).transform;
		GameObject template = UI("Car", w, false);
		wheel.carTemplate = template.AddComponent<UIVehicle>();
		// The normal and slow parking curves share one curve instance.
		wheel.carTemplate.parkingCurve = wheel.carTemplate.slowParkingCurve = Curve();
		wheel.carZoomCurve = Curve();
		wheel.darkFade = Picture("DarkFade", w);
		wheel.spinUIHolder = UI("Spin", w);
		Btn("Stop", wheel.spinUIHolder.transform, wheel.StopWheel);
		wheel.popupCanvasGroup = UI("Popup", w).AddComponent<CanvasGroup>();
		Transform p = wheel.popupCanvasGroup.transform;
		wheel.bg = Picture("Background", p);
		wheel.topImage = Picture("Top", p);
		wheel.topNameText = Label("Name", p);
		wheel.bottomImage = Picture("Bottom", p);
		wheel.bottomRarityText = Label("Rarity", p);
		wheel.bottomEarningsText = Label("Earns", p);
		// Both popup sprites are the shared blank.
		wheel.newCarSprite = wheel.upgradeCarSprite = blank;
		wheel.doneUIHolder = UI("Done", w);
		Btn("Take", wheel.doneUIHolder.transform, () => wheel.TakePrize());
		wheel.spinAgainButton = Btn("SpinAgain", wheel.doneUIHolder.transform, wheel.StartAgainAd);
		wheel.getAnotherButton = Btn("GetAnother", wheel.doneUIHolder.transform, wheel.GetAnotherAd);
		wheel.commonColor = Color.gray;
		wheel.rareColor = Color.blue;
		wheel.epicColor = new Color(0.6f, 0, 0.8f);
		wheel.legendaryColor = Color.yellow;
		GameObject sound = Node("Sound", w);
		wheel.carSounds = sound.AddComponent<GameSound>();
		wheel.carSounds.source = sound.AddComponent<AudioSource>();
		// The roulette loop gets its own clip object and a source that starts at volume 0.
		wheel.carSounds.source.clip = Clip("carsRouletteLoop");
		wheel.carSounds.source.volume = 0;
		}

	// ---- assets, built once ----

	static void BuildAssets()
	{
		// The holder is created inactive, so every prefab and effect under it is inactive in the
		// hierarchy. DontDestroyOnLoad keeps it, and with it every asset, across loads.
		assets = Node("Assets", null, false);
		Object.DontDestroyOnLoad(assets);
		blank = new Sprite { name = "blank" };

		// The crash effect is made before the cars because each car's crash feedback plays it.
		// prefabs.crashParticles reuses the same object.
		GameEffect crash = Effect("CrashParticles");
		playerCars = new[]
		{
			Car("Hatchback", CarRarity.Common, Location.SanFran, 3.6f, 10, crash),
			Car("Sedan", CarRarity.Common, Location.NewYork, 4.2f, 10, crash),
			Car("Taxi", CarRarity.Common, Location.NewYork, 4.2f, 12, crash),
			Car("Pickup", CarRarity.Rare, Location.SanFran, 4.8f, 15, crash),
			Car("Kei", CarRarity.Common, Location.Tokyo, 3.2f, 10, crash),
			Car("Coupe", CarRarity.Rare, Location.Tokyo, 4f, 15, crash),
			Car("Roadster", CarRarity.Epic, Location.London, 3.8f, 20, crash),
			Car("Limousine", CarRarity.Legendary, Location.Cairo, 6f, 30, crash),
		};
		// The truck is built like a player car but kept only as every environment's NPC car.
		VehicleSkin truck = Car("Truck", CarRarity.Common, Location.SanFran, 6f, 10, crash);
		allCars = playerCars;
		// Starting cars are indices 0 and 1, Hatchback and Sedan. The wheel's starting set is
		// indices 2 to 4: Taxi, Pickup and Kei.
		startingCars = new[] { playerCars[0], playerCars[1] };
		wheelStartingCars = new[] { playerCars[2], playerCars[3], playerCars[4] };

		// Only the obstacle piece gets randomSide true. The plain road keeps RoadPiece's defaults
		// for every obstacle field.
		RoadPiece road = Piece("Road", false, false);
		RoadPiece blocked = Piece("RoadWithObstacle", true, true);
		IllegalParkingSpot hydrant = Node("Hydrant", assets.transform).AddComponent<IllegalParkingSpot>();
		IllegalParkingSpot cone = Node("Cone", assets.transform).AddComponent<IllegalParkingSpot>();
		environments = new[]
		{
			Place("San Francisco", Location.SanFran, new Color(1, 0.8f, 0.2f), road, blocked, hydrant, truck),
			Place("New York", Location.NewYork, new Color(0.2f, 0.4f, 1), road, blocked, hydrant, truck),
			Place("Tokyo", Location.Tokyo, new Color(1, 0.3f, 0.5f), road, blocked, hydrant, truck),
		};
		UnlockedIllegalParking cones = ScriptableObject.CreateInstance<UnlockedIllegalParking>();
		cones.unlockedIllegalObjects = new[] { cone };
		cones.unlockedAt = 5;
		// The cone only becomes available through this entry with unlockedAt 5. Every
		// environment's own illegal object is the hydrant.
		unlockedIllegalParking = new[] { cones };

		prefabs = new ResourceManager.Prefabs
		{
			player = Node("Player", assets.transform).AddComponent<Player>(),
			policeCar = Node("PoliceCar", assets.transform).AddComponent<PoliceCar>(),
			roadsideVehicle = Node("RoadsideVehicle", assets.transform).AddComponent<RoadsideVehicle>(),
			parkingSpot = Node("ParkingSpot", assets.transform).AddComponent<ParkingSpot>(),
			parkingTutorialArrow = Node("TutorialArrow", assets.transform).transform,
			wheelSkidSmoke = Effect("SkidSmoke"),
			vehicleSpawnEffect = Effect("SpawnEffect"),
			skidmark = Node("Skidmark", assets.transform).AddComponent<Skidmark>(),
			crashParticles = crash,
			parkEffect = Effect("ParkEffect"),
			parkPerfectEffect = Effect("ParkPerfectEffect"),
			parkNearMissEffect = Effect("ParkNearMissEffect"),
		};
		// The police prefab gets a model child; the other prefab nodes stay empty apart from their
		// component.
		Model(prefabs.policeCar.transform, "police");
		GameObject area = Node("Area", prefabs.parkingSpot.transform);
		prefabs.parkingSpot.area = area.transform;
		// Parking lines are drawn on the Area child, which is also the spot's area transform.
		area.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "parkingLines" };
		ScoreNumberEffect score = Node("ScoreNumberEffect", assets.transform).AddComponent<ScoreNumberEffect>();
		score.text = Label("Text", score.transform);
		prefabs.scoreNumberEffect = score;
		copModel = Model(assets.transform, "cop");

		sounds = new ResourceManager.Sounds
		{
			skid = Group("skid"), crash = Group("crash"), park = Group("park"), parkPerfect = Group("parkPerfect"),
			illegalParking = Group("illegalParking"), missParking = Group("missParking"), click = Group("click"),
			countdownTick = Group("countdownTick"), countTick = Group("countTick"), policeSiren = Group("policeSiren"),
			rankUp = Group("rankUp"), counterFill = Group("counterFill"),
			getCarPrize = Clip("getCarPrize"), getStar = Clip("getStar"), carsRouletteLoop = Clip("carsRouletteLoop"),
			carsRouletteStop = Clip("carsRouletteStop"), cardGarageGlow = Clip("cardGarageGlow"),
			carSlideToGarage = Clip("carSlideToGarage"), carsInGameSlotDoubleGlow = Clip("carsInGameSlotDoubleGlow"),
			garageClose = Clip("garageClose"), garageOpen = Clip("garageOpen"), moneyCountLoop = Clip("moneyCountLoop"),
			tutorialOnVizualizedFingerPress = Clip("tutorialOnVizualizedFingerPress"), winCamZoom = Clip("winCamZoom"),
			levelBoardFlash = Clip("levelBoardFlash"),
		};
		textures = new ResourceManager.Textures { unlockedVehicles = new Texture2D { name = "unlocked" }, lockedVehicles = new Texture2D { name = "locked" } };
		sprites = new ResourceManager.Sprites
		{
			buttonLocked = new Sprite { name = "buttonLocked" },
			buttonCommon = new Sprite { name = "buttonCommon" },
			buttonCommonSelected = new Sprite { name = "buttonCommonSelected" },
			buttonRare = new Sprite { name = "buttonRare" },
			buttonRareSelected = new Sprite { name = "buttonRareSelected" },
			buttonEpic = new Sprite { name = "buttonEpic" },
			buttonEpicSelected = new Sprite { name = "buttonEpicSelected" },
		};
	}

	static GameObject Model(Transform parent, string mesh)
	{
		GameObject model = Node("Model", parent);
		model.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = mesh };
		model.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "palette" };
		return model;
	}

	static GameEffect Effect(string name)
	{
		GameObject go = Node(name, assets.transform);
		go.AddComponent<ParticleSystem>();
		return go.AddComponent<GameEffect>();
	}

	static VehicleSkin Car(string name, CarRarity rarity, Location home, float length, int bonus, GameEffect crash)
	{
		GameObject go = Node(name, assets.transform);
		VehicleSkin skin = go.AddComponent<VehicleSkin>();
		skin.carName = name;
		skin.rarity = rarity;
		skin.homeLocation = home;
		skin.vehicleLength = length;
		skin.baseParkingBonus = bonus;
		skin.spawnWeight = 100;
		// Red grows with length: Hatchback 3.6 gives 0.2 + 0.36 = 0.56, and Limousine 6 gives 0.8.
		// Green and blue are fixed.
		skin.color = new Color(0.2f + length / 10, 0.3f, 0.6f);
		skin.model = Model(go.transform, name);
		skin.boxCollider = go.AddComponent<BoxCollider>();
		// The collider's depth equals the skin's vehicleLength, so a 6-long Limousine gets a box 6
		// deep.
		skin.boxCollider.size = new Vector3(1.8f, 1.4f, length);
		skin.body = go.AddComponent<Rigidbody>();
		AdvancedRigidbody feedback = go.AddComponent<AdvancedRigidbody>();
		// The two impact ranges overlap: bump covers 0.5 to 6 and crash covers 5 to 100. An impact
		// of 5.5 falls in both. Only crash plays the shared crash effect.
		feedback.collisionSets = new[]
		{
			new AdvancedRigidbody.CollisionFeedback { Name = "bump", minImpact = 0.5f, maxImpact = 6, sounds = new[] { Clip("bump") }, volume = 0.2f, randomPitch = 0.1f, effects = new GameEffect[0] },
			new AdvancedRigidbody.CollisionFeedback { Name = "crash", minImpact = 5, maxImpact = 100, sounds = new[] { Clip("crash1"), Clip("crash2") }, volume = 0.1f, randomPitch = 0.2f, effects = new[] { crash } },
		};
		return skin;
	}

	static RoadPiece Piece(string name, bool obstacle, bool randomSide)
	{
		GameObject go = Node(name, assets.transform);
		RoadPiece piece = go.AddComponent<RoadPiece>();
		GameObject asphalt = Node("Asphalt", go.transform);
		asphalt.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "road" };
		piece.roadMeshRends = new[] { asphalt.AddComponent<MeshRenderer>() };
		GameObject crack = Node("Crack", go.transform);
		piece.crackTemplate = crack.AddComponent<MeshFilter>();
		crack.AddComponent<MeshRenderer>();
		Transform volume = Node("CrackVolume", go.transform).transform;
		// The crack volume is centred 5 along the piece and scaled 9 deep.
		volume.localPosition = new Vector3(0, 0, 5);
		volume.localScale = new Vector3(3, 1, 9);
		piece.crackVolumes = new[] { volume };
		piece.type = ChunkType.Base;
		piece.randomSide = randomSide;
		if (obstacle)
		{
			// The bus stop model is placed at minus Var.roadWidth across and 5 along, the side
			// obstacleLeft records. Parking is turned off on this piece, and its spawn chance is
			// set to 0.3.
			Model(go.transform, "busStop").transform.localPosition = new Vector3(-Var.roadWidth, 0, 5);
			piece.obstacleLeft = true;
			piece.obstacleStart = 2;
			piece.obstacleEnd = 8;
			piece.allowParking = false;
			piece.chanceOfSpawning = 0.3f;
		}
		return piece;
	}

	static Environment Place(string name, Location location, Color plate, RoadPiece road, RoadPiece blocked, IllegalParkingSpot illegal, VehicleSkin npc)
	{
		Environment e = ScriptableObject.CreateInstance<Environment>();
		// One string serves as both the asset name and the levelName.
		e.name = e.levelName = name;
		e.locationType = location;
		e.plateBG = new Sprite { name = name + " plate" };
		e.plateTextColor = Color.white;
		e.plateTextOutlineColor = plate;
		// The plain road is listed twice, so any choice weighted by entries sees it two times for
		// each obstacle piece. Cross chunks are left empty.
		e.baseChunks = new[] { road, road, blocked };
		e.crossChunks = new RoadPiece[0];
		e.specificIllegalObjects = new[] { illegal };
		e.roadMaterial = new Material { name = name + " road" };
		e.crackMaterial = new Material { name = "crack" };
		e.crackMeshes = new[] { new Mesh { name = "crack1" }, new Mesh { name = "crack2" } };
		e.npcCars = new[] { npc };
		e.sunColor = new Color(1, 0.95f, 0.9f);
		// The plate colour is both the plate text outline colour and the background colour.
		e.backgroundColor = plate;
		e.palette = new Material { name = "palette" };
		return e;
	}

	// ---- world objects, per load ----

	static void BuildWorld()
	{
		GameLogic logic = Node("GameLogic", null).AddComponent<GameLogic>();
		// cars and playerCars receive the same array reference, and every load hands GameLogic the
		// arrays built once in BuildAssets.
		logic.cars = allCars;
		logic.playerCars = playerCars;
		logic.startingCars = startingCars;
		logic.luckyWheelStartingSkins = wheelStartingCars;

		ResourceManager resources = Node("Resources", null).AddComponent<ResourceManager>();
		resources.prefabs = prefabs;
		resources.sounds = sounds;
		resources.textures = textures;
		resources.sprites = sprites;

		World world = Node("World", null).AddComponent<World>();
		world.environments = environments;
		world.unlockedIllegalParking = unlockedIllegalParking;
		world.sun = Node("Sun", null).AddComponent<Light>();
		// The sun is a root object of its own, pointed down at 50 degrees and turned -30 degrees.
		world.sun.transform.rotation = Quaternion.Euler(50, -30, 0);

		GameObject cam = Node("Main Camera", null);
		cam.transform.rotation = Quaternion.Euler(35, 0, 0);
		cam.AddComponent<Camera>();
		GameCamera gameCamera = cam.AddComponent<GameCamera>();
		// The shake curve rises from 0 to 1 at the midpoint and falls back to 0 at the end.
		gameCamera.shakeCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
		gameCamera.finishCutsceneCurve = Curve();
	}
}

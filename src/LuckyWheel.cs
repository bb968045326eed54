/*
 * Runs the prize screen where cars stream through two lanes and the player stops them to win one.
 * Open resets the screen and calls StartWheel, which starts one CarWheelSequence coroutine per
 * lane; each coroutine adds UIVehicles to the shared cars list. StopWheel picks a car from that
 * list, and StopWheelCoroutine parks it, zooms it forward, fills the popup and records in
 * playerHasCar whether the car is already owned. TakePrize then writes the win to saved data, and
 * rewarded-ad callbacks can restart the wheel or grant an extra car.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LuckyWheel : MenuScreen {

    public enum Type { Cars, Powerups };
    [Header("Lucky Wheel")]
    public Type type;
    public Text screenTitle;

    [Header("Cars")]
    public RectTransform carHolder;
    public RectTransform carWheelHolder;
    public RectTransform powerupWheelHolder;
    public GameObject spinUIHolder;
    public GameObject doneUIHolder;

    public UIVehicle carTemplate;

    [Header("Popups")]
    public Text topNameText;
    public Text bottomEarningsText;
    public Text bottomRarityText;
    public Image topImage;
    public Image bottomImage;
    public Sprite newCarSprite;
    public Sprite upgradeCarSprite;
    public Button spinAgainButton;
    public Button getAnotherButton;
    public CanvasGroup popupCanvasGroup;
    public Image bg;
    public Color commonColor;
    public Color rareColor;
    public Color epicColor;
    public Color legendaryColor;

    [Header("Animation")]
    public GameSound carSounds;
    public Image darkFade;

    public AnimationCurve carZoomCurve;

    /// <summary>
    /// Set at the end of StopWheelCoroutine and read by TakePrize, which uses it to choose between
    /// raising an owned car's count and unlocking the car.
    /// </summary>
    private bool playerHasCar = false;

    internal List<UIVehicle> cars = new List<UIVehicle>();

    //cars
    internal float carSize = 45f;
    internal float carSpeed = 400f;
    /// <summary>
    /// True from StartWheel until StopWheel. It blocks repeated StartWheel calls and drives the
    /// sound fade in Update.
    /// </summary>
    private bool active = false;
    internal UIVehicle chosenCar;
    private const float carSpeedSlowMult = 0.15f;
    internal float carSpeedMult = 1f;

    /// <summary>
    /// Static, so every car won through TakePrize stays listed across openings of the screen.
    /// </summary>
    public static List<string> lastCars = new List<string>();
    private Coroutine leftCarSpawningCoroutine;
    private Coroutine rightCarSpawningCoroutine;

    public override void Awake() {
        base.Awake();
        The.luckyWheel = this;
    }

    public override void Open(bool useAnimation = true, bool setPreviousMenu = true) {
        base.Open(useAnimation, setPreviousMenu);
        popupCanvasGroup.alpha = 0f;

        spinAgainButton.gameObject.SetActive(false);
        // The extra-car button shows only when its rewarded ad is ready, or always in the editor,
        // where GetAnotherAd skips the ad.
        getAnotherButton.gameObject.SetActive(Application.isEditor || SayKit.isRewardedAvailable("ad_rewarded_luckywheel_bonus"));

        carWheelHolder.gameObject.SetActive(false);
        powerupWheelHolder.gameObject.SetActive(false);
        playerHasCar = false;
        carTemplate.gameObject.SetActive(false);
        spinUIHolder.gameObject.SetActive(false);
        doneUIHolder.gameObject.SetActive(false);

        // Opening the wheel spends the collected stars: they are reset to zero and saved at once.
        Var.stars = 0;
        Var.Save();

        StartWheel(Type.Cars);
    }

    /// <summary>
    /// Fades the looping car sound at 2 volume units per real second, so a full fade takes half a
    /// second whatever the time scale. The clip is restarted only while sound is enabled, and it
    /// stops once the volume reaches zero.
    /// </summary>
    void Update() {
        if(active) {
            if(carSounds.source.isPlaying == false && Audio.enabled) {
                carSounds.source.Play();
            }
            if(carSounds.volume < 1f)
                carSounds.volume += Time.unscaledDeltaTime * 2f;
        } else {
            if(carSounds.source.isPlaying) {
                carSounds.volume -= Time.unscaledDeltaTime * 2f;
                if(carSounds.volume <= 0)
                    carSounds.source.Stop();
            }
        }
    }

    /// <summary>
    /// Expects StopWheelCoroutine to have set chosenCar and playerHasCar. For an owned car, the
    /// matching unlockedCars entry and any selectedCars entries with that name each gain one copy;
    /// otherwise a new entry with a count of one is added. When shouldReset is false the screen
    /// stays open, as GetAnotherCallback needs.
    /// </summary>
    public void TakePrize(bool shouldReset = true) {

        switch(type) {
            case Type.Cars:
                if(playerHasCar) {
                    foreach(SaveCar c in Var.unlockedCars) {
                        if(chosenCar.skin.carName == c.carName) {
                            c.carsOwned++;
                            foreach (SaveCar car in Var.selectedCars) {
                                if (chosenCar.skin.carName == car.carName) {
                                    car.carsOwned++;
                                }
                            }
                            Debug.LogError("owned car: " + c.carName + " cars owned: " + c.carsOwned);
                            playerHasCar = true;
                            break;
                        }
                    }
                } else {
                    Var.unlockedCars.Add(new SaveCar(chosenCar.skin.carName, 1));
                }
                lastCars.Add(chosenCar.skin.carName);
                // Winning a car whose home is the current environment halves that spawn bonus, so
                // 0.8 becomes 0.4.
                if(chosenCar.skin.homeLocation == The.world.currentEnvironment.locationType)
                    Var.currentLocationSpawnBonus /= 2f;
                Garage.needsGarage = true;
                break;
            case Type.Powerups:
                GameLogic.powerUpGamesLeft = 3;
                break;
        }

        // The spin count also decides whether CarWheelSequence offers starter cars.
        Var.luckyWheelSpins++;
        Var.Save();

        if(shouldReset) {
            if(GameLogic.gameState == GameState.GameOver) {
                this.Close();
                The.gameUI.RestartGame();
            } else {
                The.gameUI.OpenMainMenu();
            }
        }
    }

    /// <summary>
    /// In the editor the callback runs directly. Elsewhere the result arrives later through
    /// handleRewarded with the id passed here: 1 for a new spin, 2 for an extra car.
    /// </summary>
    public void StartAgainAd(){
        if (Application.isEditor) {
            ResetWheelCallback(true);
            return;
        }

        GalriTraUtils.THIS.CallShowVideoReward(1);
    }
    void ResetWheelCallback(bool wasRewarded) {
        if (wasRewarded) {
            StartWheel(Type.Cars);
        }
    }
    public void GetAnotherAd() {
        if (Application.isEditor) {
            GetAnotherCallback(true);
            return;
        }

        GalriTraUtils.THIS.CallShowVideoReward(2);
    }
    /// <summary>
    /// Grants the current car without closing the screen, then spins again. The button is hidden
    /// until the next Open.
    /// </summary>
    void GetAnotherCallback(bool wasRewarded) {
        if(wasRewarded) {
            TakePrize(false);
            StartWheel(Type.Cars);
            getAnotherButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Ignored while a spin runs. For cars, the old lane coroutines are stopped before the new ones
    /// start, so repeated spins never leave extra spawners running.
    /// </summary>
    public void StartWheel(Type targetType) {
        if (active)
            return;

        DestroyAllCars();

        screenTitle.text = "WIN A CAR";
        darkFade.gameObject.SetActive(false);
        carWheelHolder.gameObject.SetActive(false);
        powerupWheelHolder.gameObject.SetActive(false);
        doneUIHolder.gameObject.SetActive(false);

        spinUIHolder.SetActive(true);
        carSpeedMult = 1f;
        active = true;

        type = targetType;
        switch (type) {
            case Type.Cars:
                StopCarSpawning();
                carWheelHolder.gameObject.SetActive(true);

                leftCarSpawningCoroutine = StartCoroutine(CarWheelSequence(ParkDirection.Left));
                rightCarSpawningCoroutine = StartCoroutine(CarWheelSequence(ParkDirection.Right));
                break;

            case Type.Powerups:
                powerupWheelHolder.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Takes, among left-lane cars below y -200 and right-lane cars above y 200, the one with the
    /// smallest absolute y. For example, left cars at -350 and -220 give the one at -220. The
    /// powerup type only clears active.
    /// </summary>
    public void StopWheel() {
        active = false;

        switch (type) {
            case Type.Cars:
                Audio.PlayClip(The.resources.sounds.levelBoardFlash);
                UIVehicle closest = null;
                float closestDistance = Mathf.Infinity;

                foreach(UIVehicle car in cars) {
                    Vector3 pos = car.transform.localPosition;
                    float d = Mathf.Abs(pos.y);
                    if(d < closestDistance) {
                        if((pos.x < 0 && pos.y < -200f) || (pos.x > 0 && pos.y > 200f)) {
                            closest = car;
                            closestDistance = d;
                        }
                    }
                }

                // If no car meets the condition, the newest car, the last one coming in its lane, is
                // taken.
                chosenCar = closest ? closest : cars[cars.Count - 1];
                StartCoroutine(StopWheelCoroutine());
                spinUIHolder.SetActive(false);
                break;
            case Type.Powerups:
                break;
        }

        The.gameUI.ClickFeedback();
    }

    /// <summary>
    /// Waits until the chosen car's y rises above -100 in the left lane or falls below 100 in the
    /// right lane, then parks it. After half a real second it reparents the car to this screen; the
    /// car stays in cars, so DestroyAllCars still removes it. The zoom then takes about half a real
    /// second along carZoomCurve. The target scale divides by vehicleLength, so scale times length
    /// ends at 3.5; a length of 5 gives 0.7. The popup fades in over one real second.
    /// </summary>
    IEnumerator StopWheelCoroutine() {
        playerHasCar = false;
        float t = 0.0f;

        do {
            Vector3 pos = chosenCar.transform.localPosition;
            if((pos.x < 0 && pos.y > -100f) || (pos.x > 0 && pos.y < 100f))
                break;
            yield return null;
        } while(true);

        chosenCar.Park();
        Audio.PlayClip(The.resources.sounds.skid);

        yield return new WaitForSecondsRealtime(0.5f);
        chosenCar.transform.SetParent(transform);

        t = 0f;
        Quaternion startingRot = chosenCar.transform.localRotation;
        Vector3 startingScale = chosenCar.transform.localScale;
        Vector3 startingPosition = chosenCar.transform.localPosition;
        // The target z is also -650, so the lerp moves the car only in x and y.
        startingPosition.z = -650f;
        carSpeedMult = carSpeedSlowMult;

        Color targetColor = new Color(0f, 0f, 0f, 0.4f);
        darkFade.color = Color.clear;
        darkFade.gameObject.SetActive(true);

        while(t < 1f) {
            t += Time.unscaledDeltaTime * 2f;
            var val = carZoomCurve.Evaluate(t);
            darkFade.color = Color.Lerp(Color.clear, targetColor, val);
            chosenCar.transform.rotation = Quaternion.Lerp(startingRot, Quaternion.Euler(82f, 6.5f, -150f), val);
            chosenCar.transform.localPosition = Vector3.Lerp(startingPosition, new Vector3 (0, 25f, -650f), val);
            chosenCar.transform.localScale = Vector3.Lerp(startingScale, Vector3.one * 3.5f / chosenCar.skin.vehicleLength, val);
            carSpeedMult = Mathf.Lerp(1f, carSpeedSlowMult, val);
            yield return null;
        }

        Audio.PlayClip(The.resources.sounds.rankUp);
        int carsOwned = 1;
        foreach(SaveCar car in Var.unlockedCars) {
            if(chosenCar.skin.carName == car.carName) {
                carsOwned = car.carsOwned;
                playerHasCar = true;
                break;
            }
        }

        CarRarity rarity = chosenCar.skin.GetCarRarity();
        bg.sprite = GameUI.GetCarRaritySprite(rarity, false);
        bottomImage.color = GetRarityColor(rarity);
        topImage.color = GetRarityColor(rarity);

        // carsOwned is copied to the skin before the earnings are read, so the popup uses the
        // saved count, or one for a new car.
        if (playerHasCar) {
            screenTitle.text = "UPGRADE";
            chosenCar.skin.carsOwned = carsOwned;
            bottomEarningsText.text = "EARNS: <size=16>$" + chosenCar.skin.GetParkingBonus() + "</size><size= 20> <color=#006202>+$" + chosenCar.skin.GetParkingBonusIncrease() + "</color> </size>";
        } else {
            screenTitle.text = "NEW CAR";
            chosenCar.skin.carsOwned = 1;
            bottomEarningsText.text = "EARNS: <size=18>$" + chosenCar.skin.GetParkingBonus() + "</size>";
        }
        topNameText.text = chosenCar.skin.carName;
        bottomRarityText.text = rarity.ToString().ToUpper();
        t = 0f;
        doneUIHolder.SetActive(true);
        
        while(t < 1f) {
            t += Time.unscaledDeltaTime;
            popupCanvasGroup.alpha = carZoomCurve.Evaluate(t);
            yield return null;
        }
    }

    /// <summary>
    /// Any rarity not listed falls back to the common color.
    /// </summary>
    Color GetRarityColor(CarRarity rarity){
        switch(rarity) {
            case CarRarity.Common:      return commonColor;
            case CarRarity.Rare:        return rareColor;
            case CarRarity.Epic:        return epicColor;
            case CarRarity.Legendary:   return legendaryColor;
        }
        return commonColor;
    }

    void StopCarSpawning() {
        if (leftCarSpawningCoroutine != null) {
            StopCoroutine(leftCarSpawningCoroutine);
        }
        if (rightCarSpawningCoroutine != null) {
            StopCoroutine(rightCarSpawningCoroutine);
        }
    }

    /// <summary>
    /// Also empties the list, so StopWheel only ever chooses from the current spin's cars.
    /// </summary>
    void DestroyAllCars() {
        foreach (var car in cars) {
            Destroy(car.gameObject);
        }
        cars.Clear();
    }

    /// <summary>
    /// carTemplate is kept inactive, so each copy is activated here. Adding the copy to cars lets
    /// StopWheel choose it and DestroyAllCars remove it.
    /// </summary>
    UIVehicle SpawnVehicle(Vector3 spawnPos, float rotation, VehicleSkin skin) {
        UIVehicle vehicle = Instantiate(carTemplate, carWheelHolder.position, carWheelHolder.rotation);
        vehicle.transform.SetParent(carWheelHolder);
        vehicle.transform.localScale = Vector3.one;
        vehicle.transform.localPosition = spawnPos;
        vehicle.transform.localRotation = Quaternion.Euler(0, 0, rotation);
        vehicle.rotation = rotation;
        vehicle.gameObject.SetActive(true);
        vehicle.speed = carSpeed;
        vehicle.GenerateSkin(skin);

        cars.Add(vehicle);
        return vehicle;
    }

    /// <summary>
    /// Runs one lane until StopCarSpawning stops it. Left cars enter at the bottom-left corner and
    /// right cars at the top-right. A new car waits until the previous one is yOffset in from the
    /// entry edge, which is half of each car's length times carSize plus 32; lengths 4 and 3 give
    /// 90 + 67.5 + 32 = 189.5.
    /// </summary>
    IEnumerator CarWheelSequence(ParkDirection dir) {
        bool canSpawn = true;
        UIVehicle lastCarInWheel = null;

        VehicleSkin[] carsToRandomize = The.gameLogic.playerCars;

        // With 3 starter skins, unowned starters are used while luckyWheelSpins is 0 or 1. Later,
        // or once all starters are owned, the full playerCars pool is used.
        if(The.gameLogic.luckyWheelStartingSkins.Length > Var.luckyWheelSpins + 1) {
            List<VehicleSkin> unownedStartingCars = new List<VehicleSkin>();
            foreach(VehicleSkin startCar in The.gameLogic.luckyWheelStartingSkins) {
                bool isCarOwned = false;
                foreach (SaveCar p in Var.unlockedCars) {
                    if (startCar.carName == p.carName) {
                        isCarOwned = true;
                        break;
                    }
                }
                if (!isCarOwned) {
                    unownedStartingCars.Add(startCar);
                }
            }
            if (unownedStartingCars.Count > 0) {
                carsToRandomize = unownedStartingCars.ToArray();
            }
        }

        do {
            Vector2 halfContainerSize = carWheelHolder.sizeDelta * 0.5f;
            VehicleSkin nextSkin = The.gameLogic.GetNextCar(carsToRandomize, true);

            float lastCarDist = 0;
            if (lastCarInWheel) {
                lastCarDist = lastCarInWheel.skin.vehicleLength * carSize * 0.5f;
            }

            float yOffset = (lastCarDist + nextSkin.vehicleLength * carSize * 0.5f) + 32f;
            if (!canSpawn) {
                if (lastCarInWheel != null) {
                    switch (dir) {
                        case ParkDirection.Right:
                            if (lastCarInWheel.transform.localPosition.y < halfContainerSize.y - yOffset) {
                                canSpawn = true;
                            }
                            break;
                        case ParkDirection.Left:
                            if (lastCarInWheel.transform.localPosition.y > -halfContainerSize.y + yOffset) {
                                canSpawn = true;
                            }
                            break;
                    }
                } else {
                    canSpawn = true;
                }
                if (!canSpawn) {
                    yield return null;
                    continue;
                }
            }

            switch (dir) {
                case ParkDirection.Left:
                    lastCarInWheel = SpawnVehicle(new Vector3(-halfContainerSize.x, -halfContainerSize.y), 0, nextSkin);
                    break;
                case ParkDirection.Right:
                    lastCarInWheel = SpawnVehicle(new Vector3(halfContainerSize.x, halfContainerSize.y), 180, nextSkin);
                    break;
            }
            canSpawn = false;

            yield return null;
        } while(true);
    }

    /// <summary>
    /// Reward results reach this screen only while it is enabled.
    /// </summary>
    private void OnEnable() {
        GalriTraUtils.THIS.acHandleReward += handleRewarded;
    }

    private void OnDisable() {
        GalriTraUtils.THIS.acHandleReward -= handleRewarded;
    }

    /// <summary>
    /// Other ids, such as the revive screen's 3, are ignored.
    /// </summary>
    public void handleRewarded(int type) {
        switch (type) {
            case 1:
                ResetWheelCallback(true);
                break;
            case 2:
                GetAnotherCallback(true);
                break;
            default:
                break;
        }
    }

}

/*
 * Static game state and tuning shared by the whole game, together with its JSON save and load.
 * Most tuning getters read the game config and clamp each value into a fixed range, so bad remote
 * values stay bounded. The difficulty helpers interpolate from level 1 to an end level and then
 * hold or randomise. Load, or ResetCarsList, must run before Save, because Save calls ToArray on
 * both car lists. ValidateSavedCars and GetCar also write carsOwned onto the shared VehicleSkin
 * objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Centralized class for easily configuring the game
/// </summary>
public class Var
{
    public enum VideoAdsTypes { Revive = 12, ExtraParkings = 13 }
    /// <summary>
    /// True if the player has done the tutorial
    /// </summary>
    public static bool tutorialComplete = false;           // True if the player has done the tutorial
    /// <summary>
    /// The current score during the drive
    /// </summary>
    public static float score = 0;
    /// <summary>
    /// The number of successful, gap-free parking spot streak that the player has in a round. 
    /// </summary>
    public static float perfectStreak = 0f;
    /// <summary>
    /// The highest score that the player has ever scored
    /// </summary>
    public static int bestScore = 0;
    /// <summary>
    /// The highest level that the player has ever reached, or the current level
    /// </summary>
    public static int currentLevel = 1;
    /// <summary>
    /// With parkingsAllowed clamped to 10 through 50, this ranges from 18 to 98. For example, 20
    /// parkings give (20 - 1) * 2 = 38.
    /// </summary>
    public static float maxParkingPoints { get { return (parkingsAllowed - 1) * 2; } }
    /// <summary>
    /// The score needed to beat the level
    /// </summary>
    public static float scoreToNextLevel;
    /// <summary>
    /// The amount of stars the player hass
    /// </summary>
    public static int stars = 0;
    /// <summary>
    /// The cost of using the lucky wheel
    /// </summary>
    public static int luckyWheelCost = 3;

    /// <summary>
    /// True - the player never turned off ads
    /// </summary>
    public static bool adsEnabled = true;
    /// <summary>
    /// The vehicles that the player can use
    /// </summary>
    public static List<SaveCar> unlockedCars;
    /// <summary>
    /// The vehicles that the player has selected to use
    /// </summary>
    public static List<SaveCar> selectedCars;

    /// <summary>
    /// True - if the game just loaded, and the user hasn't played yet
    /// </summary>
    public static bool firstRunInSession = true;
    public static bool initAnalytics = true;

    // GAMEPLAY VARIABLES
    /// <summary>
    /// The distance between the left and right lanes of the road.
    /// The lane markings are currently not tied to this. 
    /// </summary>
    public static float roadWidth = 1.75f;
    /// <summary>
    /// The amount of times the player has revived
    /// </summary>
    public static int currentReviveCount = 0;
    /// <summary>
    /// The default parking spot size, before any upgrade
    /// </summary>
    public static float parkingSpotSize = 3.1f;
    /// <summary>
    /// The percentage chance that a side vehicle will spawn on the front of a parking spot, as soon as the player enters it
    /// </summary>
    public static float sideVehicleChance = 1;
    /// <summary>
    /// The amount of times that the player has lost in a row
    /// </summary>
    public static int lossCount = 0;
    /// <summary>
    /// The amount of times that the player has spun the wheel
    /// </summary>
    public static int luckyWheelSpins = 0;
    /// <summary>
    /// True - The game will prompt the player to rate evert some levels 
    /// </summary>
    public static bool needsRateUs = false;
    /// <summary>
    /// The preference of the player on how to control the vehicle. 
    /// True - hold left or right 
    /// False - single tap
    /// </summary>
    public static bool holdToDrift = true;
    /// <summary>
    /// Deprecated - used to have a drift while tapping until you reach the parking spot option. 
    /// True - left or right determines on which side the parking spot will appear
    /// False - if the player doesn't choose, the game will randomly pick on which side the parking spot will appear
    /// </summary>
    public static bool manualDirection = false;
    /// <summary>
    /// The forward or backward offset of the police car, based on its distance to the player
    /// </summary>
    public static float policeOffset = 0;
    /// <summary>
    /// The current speed of the player vehicle
    /// </summary>
    public static float carSpeed = 4;
    /// <summary>
    /// The amount of space between the vehicle and the parking spot, that the player can drive forward without hitting the parking spot
    /// </summary>
    public static float parkingSpaceBuffer = 5;
    /// <summary>
    /// The chance bonus of a car in a new rarity appearing in the first parking spot in a drive
    /// </summary>    
    public static int newCarSpawnWeightBonus = 10000;
    /// <summary>
    /// The starting speed of the vehicle
    /// </summary>
    public static float defaultCarSpeed = 10;
    /// <summary>
    /// The max speed of the vehicle
    /// </summary>
    public static float maxCarSpeed = 17;
    /// <summary>
    /// The starting amount of space between the vehicle and the parking spot, that the player can drive forward without hitting the parking spot
    /// </summary>
    public static float defaultParkingSpaceBuffer = 1;
    /// <summary>
    /// The chance increase of a vehicle in the new environment appearing as a side vehicle
    /// </summary>
    public static float locationSpawnBonus = 2000; // 2000 increase to weights on new location
    /// <summary>
    /// The current chance increase of a vehicle in the new environment 
    /// </summary>    
    public static float currentLocationSpawnBonus = 2000; // 2000 increase to weights on new location
    /// <summary>
    /// How close the player has to be to the center of parking spot, for the imperfect image on the parking spot to disappear
    /// (defunct)
    /// </summary>
    public static float allowedParkingError = 0.4f;

    ////////////////////////////////////////////
    // LEADERBOARD VARIABLES

    /// <summary>
    /// The id of the leaderboard in Game Center
    /// </summary>
    public static string iOSLeaderboard = "PutleaderboardIDhere";
    /// <summary>
    /// The id of the leaderboard in Google Play Games
    /// </summary>    
    public static string androidLeaderboard = "YOUR_ANDROID_LEADERBOARD_ID";

    /// <summary>
    /// An array of how many stars should be given, at what percentage of the score should it appear at (default 50%, 80%, 100%) 
    /// </summary>    
    public static readonly float[] starPercentages = { 0.5f, 0.8f, 1 };

    /// <summary>
    /// The game's save path
    /// </summary>    
    public static string dataPathString = "/GameSave.dat";

    /// <summary>
    /// True - if logged in through Game Center or Google Play
    /// </summary>    
    public static bool loggedIn = false;
    /// <summary>
    /// True - if the player hadn't logged out since last login
    /// </summary>    
    public static bool hadSuccessfulLogin = false;

    public static string privacyPolicyLink = "https://privacy.example/policy/";

    public static string instagramWebLink = "http://www.instagram.com/";
    public static string instagramAppLink = "instagram://user?username=";

    public static string facebookWebLink = "http://www.facebook.com/";
    public static string facebookAppLink = "fb://page/";
    public static string facebookAppLinkAndroid = "fb://page/";
    public static string facebookAppLinkiOS = "fb://profile/";

    public static string twitterWebLink = "http://twitter.com/";
    public static string twitterAppLink = "twitter://user?user_id=";

    /// <summary>
    /// True - if the tutorial is enabled at the start
    /// </summary>    
    public static bool TutorialActive()
    {
        // The tutorial runs only when it is unfinished and also enabled in the game config.
        if (!tutorialComplete && SayKit.gameConfig.inGameTutorialEnabled)
            return true;

        return false;
    }
    /// <summary>
    /// The percentage of the way where levels are at the hardest difficulty
    /// </summary>
    public static float badParkingAmount { get { return Mathf.InverseLerp(1, SayKit.gameConfig.badParkingLevel, currentLevel); } }
    /// <summary>
    /// The maximum amount of parking spots, before the player will pass that level regardless of score
    /// </summary>
    public static float parkingsAllowed { get { return Mathf.Clamp(SayKit.gameConfig.parkingsAllowed, 10, 50); } }
    /// <summary>
    /// The percentage chance multiplier of spawning a vehicle in the new environment 
    /// </summary>    
    public static float locationCarMultiplier { get { return Mathf.Clamp(SayKit.gameConfig.locationCarMultiplier, 1, 5); } }
    /// <summary>
    /// The percentage chance that the player will get the option to revive
    /// </summary>    
    public static float reviveTreshold { get { return Mathf.Clamp(SayKit.gameConfig.reviveTreshold, 0.1f, 1f); } }
    /// <summary>
    /// The minimum difference between the score to goal and current score, before the player can get the chance to revive
    /// </summary>    
    public static float revivePointsTreshold { get { return Mathf.Clamp(SayKit.gameConfig.revivePointsTreshold, 0, 500); } }
    /// <summary>
    /// The amount of times that the player may revive
    /// </summary>    
    public static int reviveAmount { get { return Mathf.Clamp(SayKit.gameConfig.reviveAmount, 1, 5); } }
    /// <summary>
    /// The levels at which to prompt the user to rate the game
    /// </summary>   
    public static int rateLevel { get { return Mathf.Clamp(SayKit.gameConfig.rateLevel, 1, 20); } }
    /// <summary>
    /// The amount of levels in each environment
    /// </summary>
    public static int levelsInEnvironment { get { return Mathf.Clamp(SayKit.gameConfig.levelsInEnvironment, 1, 5); } }
    /// <summary>
    /// The amount of stars needed to use the wheel in-game
    /// </summary>
    public static int luckyWheelStarsNeeded { get { return Mathf.Clamp(SayKit.gameConfig.luckyWheelStarsNeeded, 1, 10); } }
    /// <summary>
    /// The minimum distance of the parking spot from the position of the player when set
    /// </summary>
    public static float minParkingSpotDist { get { return Mathf.Clamp(SayKit.gameConfig.minParkingSpotDist, 5, 50); } }
    /// <summary>
    /// The max distance the parking spot can be from the position that the player was, before the parking spot moves to close the distance
    /// </summary>
    public static float minMaxParkingSpotDist { get { return Mathf.Clamp(SayKit.gameConfig.minMaxParkingSpotDist, 5, 50); } }
    /// <summary>
    /// The distance of the first parking spot from the starting position of the player
    /// </summary>
    public static float firstParkingSpotDist { get { return Mathf.Clamp(SayKit.gameConfig.firstParkingSpotDist, 10, 50); } }
    /// <summary>
    /// Both chances are clamped into 0 through 1.
    /// </summary>
    public static float realSpotStartingChance { get { return Mathf.Clamp(SayKit.gameConfig.realSpotStartingChance, 0, 1); } }
    public static float realSpotChanceIncrease { get { return Mathf.Clamp(SayKit.gameConfig.realSpotChanceIncrease, 0, 1); } }
    /// <summary>
    /// The chance is clamped into 0 through 1, and the loss count into 0 through 20.
    /// </summary>
    public static float mainMenuLuckyWheelChance { get { return Mathf.Clamp(SayKit.gameConfig.mainMenuLuckyWheelChance, 0, 1); } }
    public static int mainMenuLuckyWheelLossCount { get { return Mathf.Clamp(SayKit.gameConfig.mainMenuLuckyWheelLossCount, 0, 20); } }

    /// <summary>
    /// The chance at which an illegal parking spot will appear on the first level
    /// </summary>
    public static float illegalParkingSpotStartPercent { get { return Mathf.Clamp(SayKit.gameConfig.illegalParkingSpotStartPercent, 0, 1); } }
    /// <summary>
    /// The chance at which an illegal parking spot will appear on the illegalParkingSpotEndLevel
    /// </summary>
    public static float illegalParkingSpotEndPercent { get { return Mathf.Clamp(SayKit.gameConfig.illegalParkingSpotEndPercent, 0, 1); } }
    /// <summary>
    /// The level after which each level has a percentage chance dictated by illegalParkingSpotRandomMin and illegalParkingSpotRandomMax 
    /// </summary>
    public static int illegalParkingSpotEndLevel { get { return Mathf.Clamp(SayKit.gameConfig.illegalParkingSpotEndLevel, 0, 50); } }
    /// <summary>
    /// These are the random range bounds used by GetSideVehicleChance after
    /// illegalParkingSpotEndLevel, each clamped into 0 through 1.
    /// </summary>
    public static float illegalParkingSpotRandomMin { get { return Mathf.Clamp(SayKit.gameConfig.illegalParkingSpotRandomMin, 0, 1); } }
    public static float illegalParkingSpotRandomMax { get { return Mathf.Clamp(SayKit.gameConfig.illegalParkingSpotRandomMax, 0, 1); } }

    /// <summary>
    /// The default starting parking spot size, before upgrades and smart random
    /// </summary>
    public static float parkingSpotStartSize { get { return Mathf.Clamp(SayKit.gameConfig.parkingSpotStartSize, 2.5f, 6f); } }
    /// <summary>
    /// The smallest parking spot size, that will be used at the level defined by parkingSpotEndLevel
    /// Every level works towards this
    /// </summary>
    public static float parkingSpotEndSize { get { return Mathf.Clamp(SayKit.gameConfig.parkingSpotEndSize, 2, 5f); } }
    /// <summary>
    /// The level at which the levels stop getting harder 
    /// </summary>
    public static int parkingSpotEndLevel { get { return Mathf.Clamp(SayKit.gameConfig.parkingSpotEndLevel, 0, 50); } }
    /// <summary>
    /// The lowest goal to reach the next level
    /// </summary>
    public static int startingGoal { get { return Mathf.Clamp(SayKit.gameConfig.startingGoal, 50, 500); } }
    /// <summary>
    /// The amount that the goal increases every level
    /// </summary>
    public static int goalIncrease { get { return Mathf.Clamp(SayKit.gameConfig.goalIncrease, 0, 200); } }

    /// <summary>
    /// Returns 1 minus the illegal-spot chance. Up to the end level this is interpolated: with
    /// start 0.2, end 0.6, end level 5 and level 3, t is 2/4 = 0.5, the lerp gives 0.4 and the
    /// result is 0.6. The Max(..., 1) in the divisor avoids dividing by zero when the end level is
    /// 0 or 1.
    /// </summary>
    public static float GetSideVehicleChance(int currentlvl = -1)
    {
        if (currentlvl == -1)
            currentlvl = currentLevel;

        if (currentlvl <= illegalParkingSpotEndLevel)
            return 1 - Mathf.Lerp(illegalParkingSpotStartPercent, illegalParkingSpotEndPercent, (float)(currentlvl - 1) / Mathf.Max(illegalParkingSpotEndLevel - 1, 1));

        // Seeding with the level makes each level past the end level always get the same random
        // chance.
        UnityEngine.Random.InitState(currentlvl * 15);


        float chance = 1 - UnityEngine.Random.Range(illegalParkingSpotRandomMin, illegalParkingSpotRandomMax);

        // reset the random seed to the time now 
        try
        {
            // Reseeds from the tick count so that later random calls are not tied to the level
            // seed. Any exception here is swallowed.
            UnityEngine.Random.InitState(System.Environment.TickCount);
        }
        catch
        {

        }

        return chance;
    }
    /// <summary>
    /// Linear shrink from the start size to the end size. For example, with start 4, end 3, end
    /// level 11 and level 6, t is 5/10 and the size is 3.5. Past the end level, the end size is
    /// returned and also stored in parkingSpotSize.
    /// </summary>
    public static float GetParkingSpotSize(int currentlvl = -1)
    {
        if (currentlvl == -1)
            currentlvl = currentLevel;

        if (currentlvl <= parkingSpotEndLevel)
            return Mathf.Lerp(parkingSpotStartSize, parkingSpotEndSize, ((float)currentlvl - 1) / Mathf.Max(parkingSpotEndLevel - 1, 1));

        return parkingSpotSize = parkingSpotEndSize;
    }
    /// <summary>
    /// The goal grows linearly. For example, a starting goal of 100 with an increase of 20 gives
    /// 160 points at level 4.
    /// </summary>
    public static float GetPointsToBeatLevel(int currentLevel)
    {
        return startingGoal + goalIncrease * (currentLevel - 1);
    }


    // GAMEPLAY METHODS
    public static void GetPerfectScore()
    {
        perfectStreak++;
    }
    public static void ResetStreak()
    {
        perfectStreak = 0;
    }
    public static void ReduceMaxParkingSpotCount(int amount)
    {

    }
    /// <summary>
    /// Score changes only during play, and the UI refresh is skipped in autoplay.
    /// </summary>
    public static void AddScore(int amount)
    {
        if (GameLogic.gameState != GameState.InGame)
            return;

        score += amount;

        if (!GameLogic.autoPlay)
            The.gameUI.UpdateScore();
    }
    /// <summary>
    /// Returns the amount of points you should get for a successful parking
    /// </summary>
    public static int GetParkingBonus(float baseVal, float level)
    {
        // Each level above 1 adds upgradePercentage of the base value, and the cast truncates the
        // result. For example, base 10 with 0.1 at level 3 gives 10 * 1.2 = 12.
        return (int)(baseVal * (1 + SayKit.gameConfig.upgradePercentage * (level - 1)));
    }
    /// <summary>
    /// Speed rises only in game and is capped at maxCarSpeed.
    /// </summary>
    public static void AddSpeed(float amount)
    {
        if (GameLogic.gameState != GameState.InGame)
            return;

        carSpeed += amount;

        carSpeed = Mathf.Min(maxCarSpeed, carSpeed);
    }
    public static void ReduceParkingSpace(float amount)
    {
        if (GameLogic.gameState != GameState.InGame)
            return;

        // The buffer never drops below 0.5.
        parkingSpaceBuffer -= amount;
        parkingSpaceBuffer = Mathf.Max(0.5f, parkingSpaceBuffer);
    }





    /// <summary>
    /// Copies the persistent statics into a GameData and overwrites the save file with its JSON.
    /// </summary>
    public static void Save()
    {
        GameData data = new GameData();

        data.hadSuccessfulLogin = hadSuccessfulLogin;
        data.tutorialComplete = tutorialComplete;
        data.stars = stars;
        data.currentLevel = currentLevel;
        data.bestScore = bestScore;
        data.currentLocationSpawnBonus = currentLocationSpawnBonus;

        // Throws if either car list is still null, so Load or ResetCarsList has to run first.
        data.SavedCars = unlockedCars.ToArray();
        data.selectedCars = selectedCars.ToArray();
        data.lossCount = lossCount;
        data.luckyWheelSpins = luckyWheelSpins;

        File.WriteAllText(Application.persistentDataPath + dataPathString, JsonUtility.ToJson(data));
    }
    public static void Load()
    {
        // if we have a save, load it, else create a new file
        if (File.Exists(Application.persistentDataPath + dataPathString))
        {
            GameData data = null;
            try
            {
                // A corrupt or unreadable file is caught here and leaves data null.
                data = JsonUtility.FromJson<GameData>(File.ReadAllText(Application.persistentDataPath + dataPathString));
            }
            catch
            {
            }

            if (data == null)
            {
                // On a bad save only the car lists are reset to the starting cars. All other
                // statics keep their current values.
                ResetCarsList();
                return;
            }

            hadSuccessfulLogin = data.hadSuccessfulLogin;
            tutorialComplete = data.tutorialComplete;
            stars = data.stars;
            bestScore = data.bestScore;
            currentLevel = data.currentLevel;
            currentLocationSpawnBonus = data.currentLocationSpawnBonus;

            // The list allocated here is replaced straight away by the validated list.
            unlockedCars = new List<SaveCar>();
            unlockedCars = ValidateSavedCars(data.SavedCars);

            selectedCars = ValidateSavedCars(data.selectedCars);

            luckyWheelSpins = data.luckyWheelSpins;
            lossCount = data.lossCount;


            // Guarantees at least one selected car by falling back to the first starting car.
            if (selectedCars.Count == 0)
                selectedCars.Add(new SaveCar(The.gameLogic.startingCars[0].carName, 1));
        }
        else
        {
            ResetCarsList();
        }
    }
    /// <summary>
    /// Keeps only saved entries whose names match a player car, in saved order, skipping a null or
    /// empty array. It also writes each saved carsOwned onto the matching VehicleSkin.
    /// </summary>
    static List<SaveCar> ValidateSavedCars(SaveCar[] cars)
    {
        List<SaveCar> newList = new List<SaveCar>();
        if (cars != null && cars.Length > 0)
        {
            foreach (SaveCar saveCar in cars)
            {
                foreach (VehicleSkin car in The.gameLogic.playerCars)
                {
                    if (car.carName == saveCar.carName)
                    {
                        car.carsOwned = saveCar.carsOwned;
                        newList.Add(new SaveCar(saveCar.carName, saveCar.carsOwned));
                        break;
                    }
                }
            }
        }
        return newList;
    }
    public static void ClearSave()
    {
        // Overwrites the file with default GameData first. Save at the end then rewrites it with
        // the reset values. hadSuccessfulLogin and currentLocationSpawnBonus are left as they are.
        File.WriteAllText(Application.persistentDataPath + dataPathString, JsonUtility.ToJson(new GameData()));

        tutorialComplete = false;
        currentLevel = 1;
        stars = 0;
        bestScore = 0;
        lossCount = 0;
        luckyWheelSpins = 0;

        ResetCarsList();

        Save();
    }
    /// <summary>
    /// Every starting car is both unlocked and selected, with one copy each.
    /// </summary>
    public static void ResetCarsList()
    {
        unlockedCars = new List<SaveCar>();
        foreach (VehicleSkin car in The.gameLogic.startingCars)
        {
            unlockedCars.Add(new SaveCar(car.carName, 1));
        }

        selectedCars = new List<SaveCar>();
        foreach (VehicleSkin car in The.gameLogic.startingCars)
        {
            selectedCars.Add(new SaveCar(car.carName, 1));
        }
    }
    /// <summary>
    /// Searches The.gameLogic.cars, not only the player cars, and returns null when no name
    /// matches.
    /// </summary>
    public static VehicleSkin GetCar(string carName)
    {
        foreach (VehicleSkin car in The.gameLogic.cars)
        {
            if (car.carName == carName)
            {
                return car;
            }
        }
        return null;
    }
    /// <summary>
    /// Same lookup as the name overload, but it also copies the saved carsOwned onto the returned
    /// vehicle.
    /// </summary>
    public static VehicleSkin GetCar(SaveCar saveCar)
    {
        foreach (VehicleSkin car in The.gameLogic.cars)
        {
            if (car.carName == saveCar.carName)
            {
                car.carsOwned = saveCar.carsOwned;
                return car;
            }
        }
        return null;
    }

}
/// <summary>
/// One persisted car, matched to vehicles by name, with the number of copies owned.
/// </summary>
[Serializable]
public class SaveCar
{
    public string carName;
    public int carsOwned;

    public SaveCar(string carName, int carsOwned)
    {
        this.carName = carName;
        this.carsOwned = carsOwned;
    }
}
/// <summary>
/// The JSON save layout. Its field defaults match a fresh game at level 1 with a 2000 spawn bonus.
/// </summary>
[Serializable]
public class GameData
{
    public bool hadSuccessfulLogin;

    public bool tutorialComplete;
    public int stars;
    public int bestScore;
    public int lossCount;
    public int luckyWheelSpins;
    public float currentLocationSpawnBonus = 2000;
    public int currentLevel = 1;
    public SaveCar[] SavedCars;
    public SaveCar[] selectedCars;
}

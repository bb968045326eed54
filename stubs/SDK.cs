// Stand-ins for the publisher SDK (SayKit: remote config, ads, consent, rating), the rewarded-video
// helper (GalriTraUtils) and the sign-in SDK (PlayGamesPlatform), written from what the game
// calls. No ad plays and no service is reached: calls print what they were asked, and a rewarded
// video is reported as watched at once.
using System;
using UnityEngine;

public static class SayKit
{
	/// <summary>Remote config with every value inside Var's clamps.</summary>
	public class GameConfig
	{
		public int badParkingLevel = 20, parkingsAllowed = 10, reviveAmount = 1, rateLevel = 5, levelsInEnvironment = 2;
		public int luckyWheelStarsNeeded = 3, mainMenuLuckyWheelLossCount = 2, illegalParkingSpotEndLevel = 20;
		public int parkingSpotEndLevel = 30, startingGoal = 100, goalIncrease = 25;
		public float locationCarMultiplier = 2, reviveTreshold = 1, revivePointsTreshold = 500;
		public float minParkingSpotDist = 15, minMaxParkingSpotDist = 30, firstParkingSpotDist = 25;
		public float realSpotStartingChance = 0.5f, realSpotChanceIncrease = 0.1f, mainMenuLuckyWheelChance = 0.5f;
		public float illegalParkingSpotStartPercent = 0.1f, illegalParkingSpotEndPercent = 0.3f;
		public float illegalParkingSpotRandomMin = 0.2f, illegalParkingSpotRandomMax = 0.4f;
		public float parkingSpotStartSize = 4.5f, parkingSpotEndSize = 3f, upgradePercentage = 0.1f;
		public bool showTutorialPopup = true, inGameTutorialEnabled = true;
	}

	public static GameConfig gameConfig = new GameConfig();

	public static bool isRewardedAvailable(string placement) => true;

	public static void revokeGdprConsent() => Engine.Print("SayKit: revoke GDPR consent");

	public static void showRateAppPopup() => Engine.Print("SayKit: show rate app popup");

	public static void showInterstitial(string place) => Engine.Print("SayKit: show interstitial " + place);
}

public class GalriTraUtils
{
	public static GalriTraUtils THIS = new GalriTraUtils();

	public event Action<int> acHandleReward;

	/// <summary>Plays no video: reports it as watched, so the game's reward handlers run.</summary>
	public void CallShowVideoReward(int type)
	{
		Engine.Print("Rewarded video " + type + " watched");
		acHandleReward?.Invoke(type);
	}
}

namespace GooglePlayGames
{
	public static class PlayGamesPlatform
	{
		public static bool DebugLogEnabled;
		public static void Activate() => Engine.Print("PlayGames: activate");
	}
}

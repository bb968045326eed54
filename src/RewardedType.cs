/// <summary>
/// Rewarded-video ids handled by GameUI; they share one event with the other screens' ids, so
/// the values differ from theirs.
/// </summary>
public enum RewardedType { Lose_RewardWheel_5_car = 10, OpenBonusLuckyWheelByRewardedVideo_Empty = 11 }

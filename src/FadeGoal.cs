/// <summary>
/// An enum with two values, Game and Black; Game is its default value.
/// </summary>
public enum FadeGoal { Game, Black }

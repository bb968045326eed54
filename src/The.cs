/// <summary>
/// Static registry through which components reach one another. Each field is null until its owner
/// sets it, as GameUI and ResourceManager do in Awake.
/// </summary>
public class The
{
	public static GameLogic gameLogic;

	public static GameUI gameUI;

	public static GameOver gameOver;

	public static LuckyWheel luckyWheel;

	public static Garage garage;

	public static Player player;

	public static PoliceCar policeCar;

	public static GameCamera camera;

	public static World world;

	public static OptionsMenu optionsMenu;

	public static ResourceManager resources;

	public static ResourceManager.PooledPrefabs pool;

	public static Revive revive;
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One UI screen; a single screen is open at a time. Opening one closes the current, which is
/// remembered so that closing the new one from the game opens it again.
/// </summary>
public class MenuScreen : MonoBehaviour
{
	static Dictionary<string, MenuScreen> screens = new Dictionary<string, MenuScreen>();
	static MenuScreen current, previous;

	public bool open { get { return gameObject.activeSelf; } }

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
	}

	/// <summary>
	/// Registers every screen under root by its object's name; one active at load is the open one.
	/// </summary>
	public static void SetupMenuScreens(Transform root)
	{
		screens.Clear();
		current = previous = null;
		foreach (MenuScreen screen in root.GetComponentsInChildren<MenuScreen>(true))
		{
			screens[screen.name] = screen;
			if (screen.open)
				current = screen;
		}
	}

	public static MenuScreen GetByName(string name)
	{
		MenuScreen screen;
		screens.TryGetValue(name, out screen);
		return screen;
	}

	public static void Open(MenuScreen screen, bool useAnimation = true, bool setPreviousMenu = true)
	{
		screen.Open(useAnimation, setPreviousMenu);
	}

	public static void Open(string name)
	{
		Open(GetByName(name));
	}

	public virtual void Open(bool useAnimation = true, bool setPreviousMenu = true)
	{
		if (current && current != this)
		{
			if (setPreviousMenu)
				previous = current;
			current.gameObject.SetActive(false);
		}
		current = this;
		gameObject.SetActive(true);
	}

	public void Close(bool instant = false)
	{
		gameObject.SetActive(false);
		if (current != this)
			return;

		current = null;
		MenuScreen back = previous;
		previous = null;
		if (back && back != this)
			back.Open(!instant, false);
	}
}

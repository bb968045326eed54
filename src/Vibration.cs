using UnityEngine;

public static class Vibration
{
	public static bool isEnabled = true;

	public static void Vibrate()
	{
		if (isEnabled)
			Handheld.Vibrate();
	}
}

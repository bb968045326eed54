/*
 * Shows a level plate: it restyles the background and every listed text and outline from an
 * environment, then writes the money goal, the cars still to park and the level number.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class LevelPlate : MonoBehaviour
{
	public Text levelText, carGoalText, scoreGoalText;

	[Header("Graphics")]
	public Animator anim;
	public Image backgroundImage;
	public Text[] texts;
	public NicerOutline[] outlines;

	public void Refresh(int levelOffset = 0, bool withAnimation = false)
	{
		// The animator trigger fires before the contents change, so the "Refresh" animation plays
		// over the new values.
		if (withAnimation)
		{
			anim.SetTrigger("Refresh");
		}
		// The offset picks the environment and the shown level number; the money goal is still
		// read for the current level.
		Environment environmentVariant = The.world.GetCurrentEnvironment(levelOffset);

		backgroundImage.sprite = environmentVariant.plateBG;
		foreach (Text item in texts)
		{
			item.color = environmentVariant.plateTextColor;
		}
		foreach (NicerOutline item in outlines)
		{
			item.effectColor = environmentVariant.plateTextOutlineColor;
		}

		scoreGoalText.text = "EARN $" + Var.GetPointsToBeatLevel(Var.currentLevel);
		carGoalText.text = "PARK " + GameLogic.parkingsLeft + " CARS";
		levelText.text = "LEVEL " + (Var.currentLevel + levelOffset);
	}
}

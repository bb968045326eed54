/*
 * Turns the lucky wheel button on once the star count reaches the number needed, shows the count
 * as "have/need", and fills a star image to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class LuckyWheelButton : MonoBehaviour
{
	internal Button btn;
	public Image star;
	public ParticleSystem starLandEffect;
	public Shadow textShadow;
	public Text countText;
	public Shadow countShadow;

	private void Start()
	{
		Refresh();
	}

	public void Refresh(bool useEffects = false)
	{
		// The Button is looked up on first use, so Refresh works even if called before Start.
		if (!btn)
		{
			btn = GetComponent<Button>();
		}
		if (Var.stars >= Var.luckyWheelStarsNeeded)
		{
			countShadow.enabled = true;
			textShadow.enabled = true;
			btn.interactable = true;
		}
		else
		{
			countShadow.enabled = false;
			textShadow.enabled = false;
			btn.interactable = false;
		}
		countText.text = Var.stars + "/" + Var.luckyWheelStarsNeeded;

		float initialFillAmount = star.fillAmount;
		// InverseLerp clamps to 0..1, so 3 of 5 stars gives 0.6 and 7 of 5 gives 1.
		star.fillAmount = Mathf.InverseLerp(0, Var.luckyWheelStarsNeeded, Var.stars);

		// The particle effect only plays when the fill grew, not when it shrank or stayed the
		// same.
		if (useEffects && starLandEffect && star.fillAmount > initialFillAmount)
		{
			starLandEffect.Play();
		}
	}

	public Transform GetStarTarget()
	{
		return star.transform;
	}
}

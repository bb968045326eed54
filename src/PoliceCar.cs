/*
 * Chase puts this car startDistance behind the player's car and shows it; each frame it then moves
 * at speed toward a point set by Var.policeOffset, and on reaching it ends the drive as an illegal
 * park.
 */
using UnityEngine;

/// <summary>
/// Comes from behind to the car parked in an illegal spot, which ends the drive.
/// </summary>
public class PoliceCar : Vehicle
{
	public float speed = 20f;
	public float startDistance = 20f;

	internal bool chasing;

	void Awake()
	{
		The.policeCar = this;
	}

	public void Chase()
	{
		transform.position = The.player.transform.position - new Vector3(0f, 0f, startDistance);
		gameObject.SetActive(true);
		chasing = true;
		Audio.PlayClip(The.resources.sounds.policeSiren);
	}

	void Update()
	{
		if (!chasing)
			return;

		Vector3 target = The.player.transform.position + new Vector3(0f, 0f, Var.policeOffset - The.player.skin.vehicleLength);
		transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
		if (Vector3.Distance(transform.position, target) < 0.01f)
		{
			// Cleared first so GameOver is called only once.
			chasing = false;
			The.gameLogic.GameOver(LoseType.IllegalPark, GameOverType.Lose, true);
		}
	}
}

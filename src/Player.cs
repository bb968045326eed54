using System.Collections;
using UnityEngine;

/// <summary>
/// The car the player drives: forward along z while in game; a touch on the left or right half
/// of the screen drifts it to that side, where it parks, gets busted or crashes.
/// </summary>
public class Player : Vehicle
{
	public float driftSpeed = 7f;
	public float driftAngle = 25f;
	public float speedIncrease = 0.5f;
	public float shakeAmount = 3f;
	public float shakeDuration = 0.3f;
	public float finishDelay = 1.5f;

	/// <summary>
	/// -1 left, 1 right, 0 straight on.
	/// </summary>
	internal int driftDir;

	/// <summary>
	/// A new car ignores the touch that parked the last one until it is let go.
	/// </summary>
	internal bool waitRelease;

	void Awake()
	{
		The.player = this;
		GenerateSkin(null);
	}

	/// <summary>
	/// With no skin given, one of the selected cars is picked.
	/// </summary>
	public override void GenerateSkin(VehicleSkin targetSkin)
	{
		if (!targetSkin)
			targetSkin = Var.GetCar(Var.selectedCars[Random.Range(0, Var.selectedCars.Count)]);
		base.GenerateSkin(targetSkin);
	}

	void Update()
	{
		if (GameLogic.gameState != GameState.InGame || state != State.Driving)
			return;

		int touch = 0;
		if (!Input.GetMouseButton(0))
			waitRelease = false;
		else if (!waitRelease)
			touch = Input.mousePosition.x < Screen.width * 0.5f ? -1 : 1;

		if (Var.holdToDrift)
			SetDrift(touch);
		else if (driftDir == 0 && Input.GetMouseButtonDown(0))
			SetDrift(touch);

		Vector3 pos = transform.position;
		pos.z += Var.carSpeed * Time.deltaTime;
		pos.x = Mathf.MoveTowards(pos.x, driftDir * Var.roadWidth, driftSpeed * Time.deltaTime);
		transform.position = pos;

		ParkingSpot spot = The.world.spot;
		if (driftDir != 0 && Mathf.Abs(pos.x) >= Var.roadWidth)
			ReachSide(spot);
		else if (pos.z > spot.transform.position.z + spot.size * 0.5f + Var.parkingSpaceBuffer)
		{
			// Driving past an illegal spot is right: the next spot comes.
			if (spot.illegal)
				NextSpot();
			else
			{
				Audio.PlayClip(The.resources.sounds.missParking);
				The.gameLogic.GameOver(LoseType.DidntPark, GameOverType.Lose, true);
			}
		}
	}

	void SetDrift(int dir)
	{
		if (dir == driftDir)
			return;

		driftDir = dir;
		transform.rotation = Quaternion.Euler(0f, dir * driftAngle, 0f);
		if (dir == 0)
			return;

		if (Var.manualDirection)
			The.world.spot.SetSide(dir);
		Audio.PlayClip(The.resources.sounds.skid);
		Instantiate(The.resources.prefabs.skidmark, transform.position, transform.rotation);
	}

	void ReachSide(ParkingSpot spot)
	{
		float error = transform.position.z - spot.transform.position.z;
		ParkDirection dir = driftDir < 0 ? ParkDirection.Left : ParkDirection.Right;
		transform.rotation = Quaternion.identity;

		if (spot.side != driftDir || Mathf.Abs(error) > spot.size * 0.5f)
		{
			state = State.Crashed;
			transform.rotation = Quaternion.Euler(0f, driftDir * driftAngle * 2f, 0f);
			Instantiate(The.resources.prefabs.crashParticles, transform.position, Quaternion.identity).SetParticleColor(skin.color);
			Audio.PlayClip(The.resources.sounds.crash);
			Vibration.Vibrate();
			The.camera.Shake(dir, shakeAmount * 2f, shakeDuration);
			The.gameLogic.GameOver(LoseType.Crash, GameOverType.Lose, true);
			return;
		}

		state = State.Parked;
		if (spot.illegal)
		{
			Audio.PlayClip(The.resources.sounds.illegalParking);
			The.policeCar.Chase();
			return;
		}

		// Perfect parks multiply the bonus by the streak; an imperfect one ends the streak.
		int bonus = skin.GetParkingBonus();
		int effect = 0;
		if (Mathf.Abs(error) <= Var.allowedParkingError)
		{
			Var.GetPerfectScore();
			bonus *= (int)Var.perfectStreak;
			effect = 2;
		}
		else
		{
			Var.ResetStreak();
			if (Mathf.Abs(error) > spot.size * 0.35f)
				effect = 1;
		}
		Var.AddScore(bonus);

		The.pool.parkingEffects[effect].Play(transform.position);
		The.pool.scoreTextEffect.Play(transform.position, bonus);
		Audio.PlayClip(effect == 2 ? The.resources.sounds.parkPerfect : The.resources.sounds.park);
		Vibration.Vibrate();
		The.camera.Shake(dir, shakeAmount, shakeDuration);
		Var.AddSpeed(speedIncrease);

		if (!Var.tutorialComplete)
		{
			Var.tutorialComplete = true;
			Var.Save();
		}

		GameLogic.parkingsLeft--;
		if (GameLogic.parkingsLeft > 0)
			BackToLane(true);
		else if (Var.score >= Var.scoreToNextLevel)
		{
			The.gameLogic.levelComplete = true;
			The.camera.StartFinishAnimation();
			StartCoroutine(Finish());
		}
		else
			The.gameLogic.GameOver(LoseType.NoCarsLeft, GameOverType.Lose, true);

		The.gameUI.RefreshParkingSpotsLeftText();
	}

	IEnumerator Finish()
	{
		yield return new WaitForSeconds(finishDelay);
		The.gameLogic.GameOver(LoseType.NoCarsLeft, GameOverType.Win, false);
	}

	/// <summary>
	/// Puts the car back in the middle of the road with a spot ahead; with nextCar, the parked
	/// car stays where it is and a new car comes.
	/// </summary>
	public void BackToLane(bool nextCar)
	{
		if (nextCar)
		{
			The.world.SpawnVehicle(skin, transform.position);
			GenerateSkin(null);
		}
		transform.position = new Vector3(0f, 0f, transform.position.z);
		transform.rotation = Quaternion.identity;
		state = State.Driving;
		driftDir = 0;
		waitRelease = true;
		if (nextCar)
			Instantiate(The.resources.prefabs.vehicleSpawnEffect, transform.position, Quaternion.identity);
		NextSpot();
	}

	void NextSpot()
	{
		The.world.NewSpot(Random.Range(Var.minParkingSpotDist, Mathf.Max(Var.minParkingSpotDist, Var.minMaxParkingSpotDist)));
	}
}

/*
 * Drives one car on the lucky wheel UI. It moves every frame in unscaled time, so it keeps going
 * while the game is paused. A free car is destroyed once it leaves the wheel holder. Park stops it
 * and turns it into place, and on destroy it takes itself out of the wheel's car list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIVehicle : MonoBehaviour
{
	public AnimationCurve parkingCurve, slowParkingCurve;
	internal VehicleSkin skin;
	internal float speed = 400, rotation;
	bool parking = false;

	private void LateUpdate()
	{
		if (parking && speed > 0)
		{
			// Slows by 800 units per second, so the default 400 speed stops after half a second.
			speed -= Time.unscaledDeltaTime * 800;
			if (speed < 0)
			{
				speed = 0;
			}
		}
		// Moves along local up turned by the rotation field, scaled by the wheel's speed factor.
		transform.localPosition += Quaternion.Euler(0, 0, rotation) * new Vector3(0, speed * The.luckyWheel.carSpeedMult, 0) * Time.unscaledDeltaTime;

		if (!parking)
		{
			Vector2 size = The.luckyWheel.carWheelHolder.sizeDelta * 0.5f;

			// The limits are half the holder size: cars on the left go when past the top, cars on
			// the right when past the bottom.
			if ((transform.localPosition.x < 0 && transform.localPosition.y > size.y) || (transform.localPosition.x > 0 && transform.localPosition.y < -size.y))
			{
				Destroy(gameObject);
			}
		}
	}

	public void GenerateSkin(VehicleSkin targetSkin)
	{
		if (skin)
		{
			Destroy(skin.gameObject);
		}
		VehicleSkin variant = targetSkin;
		if (targetSkin == null)
		{
			variant = The.gameLogic.playerCars[Random.Range(0, The.gameLogic.playerCars.Length)];
		}
		// The 270° X turn lays the 3D model flat to face the UI camera.
		skin = Instantiate(variant, transform.position, transform.rotation * Quaternion.Euler(270, 0, 0));
		skin.transform.SetParent(transform);
		skin.transform.localScale = Vector3.one * The.luckyWheel.carSize;
		skin.gameObject.name = "Skin";

		// Physics body and collider are removed so the copy stays purely visual.
		if (skin.body)
		{
			Destroy(skin.body);
		}
		if (skin.boxCollider)
		{
			Destroy(skin.boxCollider);
		}

		foreach (Transform child in GetComponentsInChildren<Transform>())
		{
			// Layer 5 is Unity's built-in UI layer, so the UI camera draws the skin.
			child.gameObject.layer = 5;
		}
	}

	public void Park()
	{
		// A second call would start a second coroutine fighting over the transform.
		if (parking)
		{
			return;
		}
		parking = true;
		StartCoroutine(ParkSequence());
	}

	IEnumerator ParkSequence()
	{
		float progress = 0;
		float startX = transform.localPosition.x;
		float dir = Mathf.Sign(startX);
		float startRotation = transform.localEulerAngles.z;
		float rotation = startRotation;

		while (progress < 1)
		{
			// The rate of 2 per second makes the turn last about half a second.
			progress += Time.unscaledDeltaTime * 2;

			float animPos = parkingCurve.Evaluate(progress);

			Vector3 newPos = transform.localPosition;
			newPos.x = Mathf.Lerp(startX, 0, animPos);
			transform.localPosition = newPos;

			// Slides x to the centre while turning half a circle, both eased by parkingCurve.
			rotation = Mathf.Lerp(startRotation, startRotation - 180, animPos);
			transform.localEulerAngles = new Vector3(0, 0, rotation);
			yield return null;
		}
	}

	void OnDestroy()
	{
		The.luckyWheel.cars.Remove(this);
	}
}

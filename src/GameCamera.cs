/*
 * Positions a Unity camera every LateUpdate by aiming it at a tracked point and backing it off by
 * `distance` along its yaw/pitch/roll rotation. While a session is in game or reviving, that point
 * follows the player forward in z and eases toward half the player's x. A z offset, eased toward a
 * value picked by game state, shifts the point ahead. `Shake` drives roll through a coroutine.
 * `StartFinishAnimation` sets `cutscene`, which stops the following so `FinishAnimation` can move
 * angles, distance, offset and target toward the player.
 */
using UnityEngine;
using System.Collections;

public class GameCamera : MonoBehaviour {
	[Header("Rotation")]
	public float yaw;
	public float pitch;
	public float roll;
	public float distance = 10f;
	public float inGameOffset = 4f;
	public float mainMenuOffset = 7f;

	Vector3 targetPosition;
	Vector3 offset;
	Vector3 offsetTarget;
	Vector3 playerPosition;
	public AnimationCurve shakeCurve;
	public AnimationCurve finishCutsceneCurve;
	Coroutine shakeCoroutine;
	bool cutscene;

	internal Camera cam;

	void Awake () {
		The.camera = this;
		cam = GetComponent <Camera>();
		transform.position = new Vector3(0f, 0f, 0f);
		targetPosition = new Vector3(0f, 0f, 4f);
		playerPosition = targetPosition;
		// Snapping makes the first frame start at the state's offset instead of easing up from
		// zero.
		SetOffsets(true);
		yaw = transform.eulerAngles.y;
		pitch = transform.eulerAngles.x;
		roll = 0f;
	}

	void LateUpdate () {
		SetOffsets();
		if (The.player) {
			playerPosition = The.player.transform.position;
			if (!cutscene) {
				if (The.gameLogic.sessionActive && (GameLogic.gameState == GameState.InGame || GameLogic.gameState == GameState.Revive)) {
					// The target only advances in z, so it holds still when the player moves
					// backward.
					if (playerPosition.z >= targetPosition.z) {
						targetPosition.z = playerPosition.z;
					}
					// The target is never behind the player here, so xLerp is 1 at the front and 0
					// five units back. For example, target z 20 and player z 17.5 give 0.5.
					float xLerp = Mathf.InverseLerp (targetPosition.z-5, targetPosition.z, playerPosition.z);
					targetPosition.x = Mathf.Lerp (targetPosition.x, playerPosition.x * 0.5f, xLerp * 3f * Time.deltaTime);
				}
				else {
					if (The.player.state == Vehicle.State.Crashed) {
						targetPosition = Vector3.Lerp (targetPosition, new Vector3 (playerPosition.x * 0.5f, playerPosition.y, playerPosition.z), 2f * Time.deltaTime);
					}
				}
			}
		}
		transform.rotation = Quaternion.Euler (pitch, yaw, roll);
		// Rotating (0,0,-distance) places the camera `distance` units behind the target along its
		// view direction.
		transform.position = targetPosition + offset + transform.rotation * new Vector3 (0f, 0f, -distance);

	}

	void SetOffsets (bool snap=false) {
		if (The.gameLogic.levelComplete) return;
		Vector3 desiredOffsetTarget = Vector3.zero;
		// States not listed leave the target offset at zero.
		switch (GameLogic.gameState) {
			case GameState.MainMenu:
				desiredOffsetTarget.z = mainMenuOffset;
				break;
			case GameState.InGame:
				desiredOffsetTarget.z = inGameOffset;
				break;
			case GameState.GameOver:
				desiredOffsetTarget.z = inGameOffset;
				break;
			case GameState.Revive:
				desiredOffsetTarget.z = inGameOffset;
				break;
		}
		offsetTarget = desiredOffsetTarget;
		if (snap) {
			offset = offsetTarget;
		}
		offset = Vector3.Lerp (offset, offsetTarget, 2f * Time.deltaTime);
	}

	public void Shake (ParkDirection dir, float amount, float duration) {
		// Clearing roll first means the new shake's initialRoll is 0.
		if (shakeCoroutine != null) {
			StopCoroutine(shakeCoroutine);
			roll = 0f;
		}
		shakeCoroutine = StartCoroutine (ShakeCoroutine (dir, amount, duration));
	}

	public void StartFinishAnimation () {
		if (cutscene) return;
		Audio.PlayClip (The.resources.sounds.winCamZoom);
		cutscene = true;
		StartCoroutine (FinishAnimation ());
	}

	IEnumerator FinishAnimation () {
		float time = 0f;
		float startYaw = yaw;
		float startPitch = pitch;
		float startDistance = distance;
		Vector3 startOffset = offset;
		Vector3 startTargetPosition = targetPosition;
		// Mathf.Sign returns 1 for zero, so yaw ends at +58 unless the player is left of centre.
		float dir = Mathf.Sign (playerPosition.x);
		while (time < 1f) {
			// The curve is sampled over 1.5 seconds.
			time += Time.deltaTime / 1.5f;
			float lerp = finishCutsceneCurve.Evaluate (time);
			yaw = Mathf.LerpUnclamped (startYaw, 58f * dir, lerp);
			pitch = Mathf.LerpUnclamped (startPitch, 25f, lerp);
			distance = Mathf.LerpUnclamped (startDistance, 4f, lerp);
			offset = Vector3.LerpUnclamped (startOffset, Vector3.zero, lerp);
			targetPosition = Vector3.LerpUnclamped (startTargetPosition, playerPosition, lerp);
			yield return null;
		}
		// `cutscene` is never cleared, so the camera keeps its final pose.
		while (true) {
			yield return null;
		}
	}

	IEnumerator ShakeCoroutine (ParkDirection dir, float amount, float duration) {
		float initialRoll = roll;
		float time = 0f;
		float sign = -1f;
		if (dir == ParkDirection.Right) sign = 1f;
		while (time < 1f) {
			time += Time.deltaTime / duration;
			// The sign multiplies the whole result, so a Left shake mirrors initialRoll as well as
			// amount.
			roll = Mathf.LerpUnclamped (initialRoll, amount, shakeCurve.Evaluate (time)) * sign;
			yield return null;
		}
		yield break;
	}
}

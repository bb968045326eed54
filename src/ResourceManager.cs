/*
 * Holds the prefabs, sounds, textures and sprites assigned in the inspector. On Awake it registers
 * itself and its pool in The. It then pre-creates one score-number effect and three parking
 * effects under GameEntity.pool and leaves them inactive for reuse. Other code reaches these
 * assets through The.resources and The.pool, so they are unset until this Awake has run.
 */
using System;
using UnityEngine;

public class ResourceManager : MonoBehaviour
{
	public Prefabs prefabs;

	public Sounds sounds;

	public Textures textures;

	public Sprites sprites;

	/// <summary>
	/// Created with the object, so The.pool can point at it before PoolObjects fills it.
	/// </summary>
	internal PooledPrefabs pool = new PooledPrefabs();

	private void Awake()
	{
		The.resources = this;
		The.pool = pool;
		PoolObjects();
	}

	private void PoolObjects()
	{
		pool.scoreTextEffect = Instantiate(prefabs.scoreNumberEffect, GameEntity.pool);

		// The slots are fixed as 0 normal park, 1 near miss and 2 perfect; code reading the array
		// depends on this order. The array holds exactly three slots, so adding a fourth effect
		// needs a larger array.
		pool.parkingEffects[0] = Instantiate(prefabs.parkEffect, GameEntity.pool);
		pool.parkingEffects[1] = Instantiate(prefabs.parkNearMissEffect, GameEntity.pool);
		pool.parkingEffects[2] = Instantiate(prefabs.parkPerfectEffect, GameEntity.pool);

		// The pooled effects start inactive and are shown only when used.
		foreach (GameEffect parkingEffect in pool.parkingEffects)
		{
			parkingEffect.gameObject.SetActive(false);
		}

		pool.scoreTextEffect.gameObject.SetActive(false);
	}

	/// <summary>
	/// Serializable lets Unity show and save these nested fields in the inspector.
	/// </summary>
	[Serializable]
	public class Prefabs
	{
		[Header("Vehicles")]
		public Player player;

		public PoliceCar policeCar;

		public RoadsideVehicle roadsideVehicle;

		[Header("Misc")]
		public ParkingSpot parkingSpot;

		public Transform parkingTutorialArrow;

		[Header("Effects")]
		public GameEffect wheelSkidSmoke;

		public GameEffect vehicleSpawnEffect;

		public Skidmark skidmark;

		public ScoreNumberEffect scoreNumberEffect;

		public GameEffect crashParticles;

		public GameEffect parkEffect;

		public GameEffect parkPerfectEffect;

		public GameEffect parkNearMissEffect;
	}

	[Serializable]
	public class Sounds
	{
		public AudioGroup skid;

		public AudioGroup crash;

		public AudioGroup park;

		public AudioGroup parkPerfect;

		public AudioGroup illegalParking;

		public AudioGroup missParking;

		public AudioGroup click;

		public AudioGroup countdownTick;

		public AudioGroup countTick;

		public AudioGroup policeSiren;

		public AudioGroup rankUp;

		public AudioGroup counterFill;

		public AudioClip getCarPrize;

		public AudioClip getStar;

		public AudioClip carsRouletteLoop;

		public AudioClip carsRouletteStop;

		public AudioClip cardGarageGlow;

		public AudioClip carSlideToGarage;

		public AudioClip carsInGameSlotDoubleGlow;

		public AudioClip garageClose;

		public AudioClip garageOpen;

		public AudioClip moneyCountLoop;

		public AudioClip tutorialOnVizualizedFingerPress;

		public AudioClip winCamZoom;

		public AudioClip levelBoardFlash;
	}

	[Serializable]
	public class Textures
	{
		public Texture2D unlockedVehicles;

		public Texture2D lockedVehicles;
	}

	[Serializable]
	public class Sprites
	{
		public Sprite buttonLocked;

		public Sprite buttonCommon;

		public Sprite buttonCommonSelected;

		public Sprite buttonRare;

		public Sprite buttonRareSelected;

		public Sprite buttonEpic;

		public Sprite buttonEpicSelected;
	}

	/// <summary>
	/// Not serializable, so it never appears in the inspector and is filled only at runtime by
	/// PoolObjects.
	/// </summary>
	public class PooledPrefabs
	{
		public ScoreNumberEffect scoreTextEffect;

		public GameEffect[] parkingEffects = new GameEffect[3];
	}
}

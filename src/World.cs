using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Lays the road of the current environment ahead of the player, parks cars along both sides and
/// places the parking spot. Left is negative x; the sides are at x = ±Var.roadWidth.
/// </summary>
public class World : MonoBehaviour
{
	public Environment[] environments;
	public UnlockedIllegalParking[] unlockedIllegalParking;
	public Light sun;
	public float pieceLength = 10f;
	public float viewDistance = 100f;
	public float behindDistance = 30f;
	public float carGap = 0.8f;

	internal Environment currentEnvironment;
	internal List<Vehicle> vehicles = new List<Vehicle>();
	internal float lastLeftSidePosition;
	internal float lastRightSidePosition;
	internal ParkingSpot spot;

	List<RoadPiece> pieces = new List<RoadPiece>();
	List<IllegalParkingSpot> illegalObjects;
	VehicleSkin[] sideCars;
	float roadEnd;

	void Awake()
	{
		The.world = this;
		currentEnvironment = GetCurrentEnvironment(0);
		sideCars = The.gameLogic.cars.Concat(currentEnvironment.npcCars).ToArray();

		illegalObjects = new List<IllegalParkingSpot>(currentEnvironment.specificIllegalObjects);
		foreach (UnlockedIllegalParking unlocked in unlockedIllegalParking)
		{
			if (Var.currentLevel >= unlocked.unlockedAt)
				illegalObjects.AddRange(unlocked.unlockedIllegalObjects);
		}

		roadEnd = lastLeftSidePosition = lastRightSidePosition = -behindDistance;
		Instantiate(The.resources.prefabs.player);
		Instantiate(The.resources.prefabs.policeCar).gameObject.SetActive(false);
		Extend();
	}

	void Start()
	{
		RenderSettings.ambientLight = currentEnvironment.ambientColor;
		RenderSettings.ambientIntensity = currentEnvironment.ambientColorIntensity;
		sun.color = currentEnvironment.sunColor;
		sun.intensity = currentEnvironment.sunIntensity;
		The.camera.cam.backgroundColor = currentEnvironment.backgroundColor;
	}

	void Update()
	{
		Extend();

		float behind = The.player.transform.position.z - behindDistance;
		while (pieces[0].transform.position.z + pieceLength < behind)
		{
			Destroy(pieces[0].gameObject);
			pieces.RemoveAt(0);
		}
		foreach (Vehicle vehicle in vehicles)
		{
			if (vehicle.transform.position.z < behind)
				vehicle.Kill();
		}
	}

	/// <summary>
	/// Levels pass through the environments Var.levelsInEnvironment at a time, then start over.
	/// </summary>
	public Environment GetCurrentEnvironment(int levelOffset)
	{
		int index = (Var.currentLevel + levelOffset - 1) / Var.levelsInEnvironment;
		return environments[index % environments.Length];
	}

	public void BatchChildren(GameObject root)
	{
		StaticBatchingUtility.Combine(root);
	}

	/// <summary>
	/// Lays road pieces up to the view distance, then side cars along them; each new piece clears
	/// the cars off its obstacles in its Start.
	/// </summary>
	void Extend()
	{
		while (roadEnd < The.player.transform.position.z + viewDistance)
			LayPiece();
		LaySide(-1, ref lastLeftSidePosition);
		LaySide(1, ref lastRightSidePosition);
	}

	void LayPiece()
	{
		RoadPiece prefab = currentEnvironment.baseChunks[Random.Range(0, currentEnvironment.baseChunks.Length)];
		if (Random.value > prefab.chanceOfSpawning)
			return;

		RoadPiece piece = Instantiate(prefab, transform);
		piece.transform.position = new Vector3(0f, 0f, roadEnd);
		if (piece.randomSide && Random.value < 0.5f)
			piece.transform.localScale = new Vector3(-1f, 1f, 1f);
		piece.Setup();
		pieces.Add(piece);
		roadEnd += pieceLength;
	}

	void LaySide(int side, ref float last)
	{
		// A piece that cleared its obstacle set the side back to the obstacle's end; the cars laid
		// past that go, to be laid again from there.
		foreach (Vehicle vehicle in vehicles)
		{
			Vector3 pos = vehicle.transform.position;
			if (pos.x * side > 0 && pos.z + vehicle.skin.vehicleLength * 0.5f > last)
				vehicle.Kill();
		}
		while (last < roadEnd)
		{
			VehicleSkin look = The.gameLogic.GetNextCar(sideCars, true);
			float half = look.vehicleLength * 0.5f;
			float z = last + carGap + half;
			if (Allows(z, false) && !InSpot(side, z, half))
				SpawnVehicle(look, new Vector3(side * Var.roadWidth, 0f, z));
			last = z + half;
		}
	}

	public Vehicle SpawnVehicle(VehicleSkin look, Vector3 position)
	{
		RoadsideVehicle vehicle = Instantiate(The.resources.prefabs.roadsideVehicle, position, Quaternion.identity);
		vehicle.transform.SetParent(transform, true);
		vehicle.GenerateSkin(look);
		vehicles.Add(vehicle);
		return vehicle;
	}

	/// <summary>
	/// Places a new spot about distance ahead of the player, on a piece that allows parking and on
	/// a random side; illegal at a chance of 1 - Var.sideVehicleChance.
	/// </summary>
	public void NewSpot(float distance)
	{
		if (spot)
			Destroy(spot.gameObject);

		// The road is laid up to the spot, so that its piece is known to allow parking.
		float z = The.player.transform.position.z + distance;
		while (z >= roadEnd || !Allows(z, true))
		{
			if (z >= roadEnd)
				LayPiece();
			else
				z += 1f;
		}

		spot = Instantiate(The.resources.prefabs.parkingSpot, transform);
		spot.transform.position = new Vector3(0f, 0f, z);
		spot.SetSide(Random.value < 0.5f ? -1 : 1);
		spot.Setup();

		if (illegalObjects.Count > 0 && Random.value > Var.sideVehicleChance)
		{
			spot.illegal = Instantiate(illegalObjects[Random.Range(0, illegalObjects.Count)], spot.transform);
			spot.illegal.Setup();
		}

		foreach (Vehicle vehicle in vehicles)
		{
			Vector3 pos = vehicle.transform.position;
			if (InSpot(pos.x < 0 ? -1 : 1, pos.z, vehicle.skin.vehicleLength * 0.5f))
				vehicle.Kill();
		}
	}

	/// <summary>
	/// Whether the piece at z allows parking (or side cars); past the laid road, anything goes.
	/// </summary>
	bool Allows(float z, bool parking)
	{
		foreach (RoadPiece piece in pieces)
		{
			float start = piece.transform.position.z;
			if (z >= start && z < start + pieceLength)
				return parking ? piece.allowParking : piece.allowCarGeneration;
		}
		return true;
	}

	/// <summary>
	/// Whether a car there would stand in the spot; the spot keeps its whole size free on each
	/// side of its centre, on both sides of the road while the player picks the side.
	/// </summary>
	bool InSpot(int side, float z, float half)
	{
		return spot && (side == spot.side || Var.manualDirection) && Mathf.Abs(z - spot.transform.position.z) < half + spot.size;
	}
}

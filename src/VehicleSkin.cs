using UnityEngine;

public enum CarRarity { Common, Rare, Epic, Legendary }

public enum Location { SanFran, NewYork, Tokyo, London, Cairo, Berlin }

/// <summary>
/// The look and stats of one car; every car prefab carries one.
/// </summary>
public class VehicleSkin : MonoBehaviour
{
	public string carName;
	public CarRarity rarity;
	public Location homeLocation;

	/// <summary>
	/// Shown in the garage and wheel cards.
	/// </summary>
	public GameObject model;
	public float vehicleLength = 4f;
	public Color color = Color.white;
	public Rigidbody body;
	public BoxCollider boxCollider;

	public int baseParkingBonus = 10;
	public float spawnWeight = 100f;

	[HideInInspector]
	public int carsOwned;

	public CarRarity GetCarRarity()
	{
		return rarity;
	}

	/// <summary>
	/// The earnings of one park with that many copies owned; -1 takes the owned count.
	/// </summary>
	public int GetParkingBonus(int carsOwned = -1)
	{
		if (carsOwned == -1)
			carsOwned = this.carsOwned;
		return Var.GetParkingBonus(baseParkingBonus, carsOwned);
	}

	public int GetParkingBonusIncrease()
	{
		return GetParkingBonus(carsOwned + 1) - GetParkingBonus();
	}
}

using UnityEngine;

/// <summary>
/// The spot to park in, at one side of the road; illegal when an IllegalParkingSpot stands in it.
/// </summary>
public class ParkingSpot : GameEntity
{
	/// <summary>
	/// The painted area, stretched along z to the spot's size.
	/// </summary>
	public Transform area;

	internal int side;
	internal float size;
	internal IllegalParkingSpot illegal;

	public override void Setup()
	{
		size = Var.GetParkingSpotSize();
		area.localScale = new Vector3(1f, 1f, size);
		foreach (MeshRenderer line in area.GetComponentsInChildren<MeshRenderer>(true))
			line.material.color = The.world.currentEnvironment.parkingLineColor;
	}

	public void SetSide(int newSide)
	{
		side = newSide;
		transform.position = new Vector3(side * Var.roadWidth, 0f, transform.position.z);
	}
}

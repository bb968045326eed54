using UnityEngine;

/// <summary>
/// A car in the world; its look is a VehicleSkin copy under it.
/// </summary>
public class Vehicle : GameEntity
{
	public enum State { Driving, Parked, Crashed }

	internal State state;
	internal VehicleSkin skin;

	public virtual void GenerateSkin(VehicleSkin targetSkin)
	{
		if (skin)
			Destroy(skin.gameObject);
		skin = Instantiate(targetSkin, transform);
		skin.transform.localPosition = Vector3.zero;
		skin.transform.localRotation = Quaternion.identity;
		skin.name = "Skin";
	}

	/// <summary>
	/// Removed at the end of the frame; it leaves the world's list then, so a loop over that list
	/// may kill as it goes.
	/// </summary>
	public void Kill()
	{
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		The.world.vehicles.Remove(this);
	}
}

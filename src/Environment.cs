/*
 * Holds per-level settings as an asset made from the Create menu: the level name and location,
 * plate sprite and text colours, road chunks and illegal spots, road and crack materials, local
 * NPC cars, lighting and background colours, and a palette material.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Parking Game/Environment")]
public class Environment : ScriptableObject
{
	[Header("Name")]
	public string levelName;
	public Location locationType;

	[Header("Plates")]
	public Sprite plateBG;
	public Color plateTextColor;
	public Color plateTextOutlineColor;

	[Header("Chunks")]
	public RoadPiece[] baseChunks;
	public RoadPiece[] crossChunks;
	public IllegalParkingSpot[] specificIllegalObjects;


	[Header("Road")]
	public Material roadMaterial;
	public Material crackMaterial;
	public Mesh[] crackMeshes;

	[Header("location specific cars")]
	public VehicleSkin[] npcCars;

	[Header("Colors")]
	public Color ambientColor = Color.white;
	public float ambientColorIntensity = 1;
	public Color sunColor = Color.white;
	public float sunIntensity = 1;
	public Color parkingLineColor = Color.white;
	public Color backgroundColor = Color.black;

	[Header("materials")]
	public Material palette;
}

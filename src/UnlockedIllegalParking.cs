/*
 * Lists illegal parking spots that become available from a level, 20 by default.
 */
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Parking Game/Unlocked illegal parking")]
public class UnlockedIllegalParking : ScriptableObject
{
    [FormerlySerializedAs("unlockedIllegalParkingObjects")]
    public IllegalParkingSpot[] unlockedIllegalObjects;
    public int unlockedAt = 20;
}

/*
 * Holds the start, middle and end prefabs of a side lane.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Parking Game/Side lane")]
public class VariableLengthTile : ScriptableObject {

    public GameObject startPiece;
    public GameObject MiddlePiece;
    public GameObject endPiece;

}

/// <summary>
/// What makes a parking spot illegal (a hydrant, a bus stop...); placed on the spot.
/// </summary>
public class IllegalParkingSpot : GameEntity
{
}

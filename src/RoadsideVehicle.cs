/// <summary>
/// A car parked at the side of the road.
/// </summary>
public class RoadsideVehicle : Vehicle
{
}

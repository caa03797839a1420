public class GridGraphWalls
{
    //Index into Level.availableZones
    public enum zone
    {
        SharedRooms = 11,
    }
}

/*
 * Component holding one zone's settings in inspector groups: panel line, room name and type,
 * prices, minimum size and colour, the prefabs that build it, and its furniture with per-item
 * flags.
 */
using UnityEngine;

public class ZoneConfig : MonoBehaviour
{
    [Header("Panel")]
    public int panelLine;

    [Header("Room")]
    public string roomName;
    public Room.RoomType type;
    public int perBlockPrice;
    public int roomUnitValue;
    public Vector2 minRoomSize;
    public Color backgroundColor;

    [Header("Modules")]
    public GameObject[] wall;
    public GameObject column;
    public GameObject door;
    public GameObject zoneFloor;
    public GameObject floorDecal;
    public bool squareDecalRatio;

    [Header("Furniture")]
    public GameObject[] furniture;
    public bool[] canBuildMultiple;
}

/// <summary>
/// Holds a tavern name, an integer value and a flag marking the player's tavern.
/// </summary>
public class Sorter
{
	public string tavernName;
	public int value;
	public bool isPlayer;
}

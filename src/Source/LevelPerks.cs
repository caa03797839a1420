/// <summary>
/// Serializable pair of a perk number and a FreshHireProb value.
/// </summary>
[System.Serializable]
public class LevelPerks
{
    public int perk;
    public float FreshHireProb;
}

/// <summary>
/// Serializable log entry with a refNum, a category, string details, one integer, and a month, day
/// and year. Its categories follow AIResponseData's response lists.
/// </summary>
[System.Serializable]
public class History
{
    public enum Type
    {
        GeneralGuestResponse,
        GeneralStaffResponse,
        MeadResponse,
        FoodResponse,
        GymResponse,
        StudyResponse,
        RangeResponse,
        SpaResponse,
        TooExpensive,
        Misc,
    }

    public int refNum;
    public Type type;
    public string[] info;
    public int primaryInt;

    public int month;
    public int day;
    public int year;
}

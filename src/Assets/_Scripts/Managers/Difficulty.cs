using UnityEngine;
//loan values
public class Difficulty : MonoBehaviour
{
    /// <summary>
    /// Every array here is indexed by Global.currentDifficulty, 0 to 4 from Relaxed to Extreme, so
    /// each one needs five entries.
    /// </summary>
    public float[] interestRate = { 10, 15, 20, 25, 30, }; //Relaxed, Easy ,Normal, Hard, Extreme
    public int[] maxLoanAmount = { 20000, 15000, 12000, 8000, 6000 }; //Relaxed, Easy ,Normal, Hard, Extreme
    public int[] repPenalty = { 2, 1, 0, -1, -2 }; //Relaxed, Easy ,Normal, Hard, Extreme
    public int[] startingAmount = { 15000, 11000, 8000, 4000, 0 }; //Relaxed, Easy ,Normal, Hard, Extreme

    //room and stat caps
    public float[] guestRate = { 1.2f, 1.1f, 1f, 0.9f, 0.8f }; //Relaxed, Easy ,Normal, Hard, Extreme
    public float[] staffLevelUpRate = { 2.5f, 2f, 1.5f, 1f, 0.8f }; //Relaxed, Easy ,Normal, Hard, Extreme

    //inspector values
    public float[] inspectionRepLoss = { 30f, 40f, 50f, 60f, 70f };
    public float[] inspectionNormalAwardRep = { 30f, 25f, 25f, 20f, 20f };
    public float[] inspectionFullAwardRep = { 50f, 45f, 40f, 35f, 30f };
    public int[] inspectionNormalAwardGold = { 3000, 2500, 2000, 2000, 1500 };
    public int[] inspectionFullAwardGold = { 5000, 4500, 4000, 3500, 3000 };

    //cleaner values
    public float[] repairRecoveryAmount = { 0.9f, 0.85f, 0.8f, 0.75f, 0.7f }; //Relaxed, Easy ,Normal, Hard, Extreme

    //star rating
    public float[] tolerancePenalty = { 0.5f, 0.85f, 1f, 1.5f, 2f }; //Relaxed, Easy ,Normal, Hard, Extreme
    public float[] toleranceBuff = { 1.8f, 1.4f, 1f, 0.7f, 0.5f }; //Relaxed, Easy ,Normal, Hard, Extreme

    void Awake()
    {
        Global.difficulty = this;
    }

    /// <summary>
    /// Done in Start so that Global.policy and Global.currentLevel are set by their own Awake
    /// first. Example: Normal (2) gives an interest rate of 20 and a max loan of 12000.
    /// </summary>
    private void Start()
    {
        Global.policy.interestRate = interestRate[Global.currentDifficulty];
        Global.currentLevel.maxLoan = maxLoanAmount[Global.currentDifficulty];
    }
}

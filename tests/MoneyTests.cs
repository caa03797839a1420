/*
 * Checks that a loan adds gold less a fee and that further loans stop at the level's maximum loan.
 */
using UnityEngine;
using Xunit;

public class MoneyTests : GameScene
{
    [Fact]
    public void LoanAddsGoldLessTheFeeUntilTheLevelsMaximumLoan()
    {
        Add<Level>().maxLoan = 4000;
        Add<Money>().moneyTextColor = new[] { Color.red, Color.white };
        Add<Statistics>();
        var policy = Add<Policy>();
        foreach (var slider in new[] { policy.maidenSlider, policy.bartenderSlider, policy.handymanSlider, policy.receptionistSlider })
            AddTo<SliderPolicy>(slider);
        Wake();

        policy.ApplyForLoan();
        policy.ApplyForLoan();
        // Two applications bring the remaining loan and this month's loan to the 4000 maximum,
        // while gold reads 3800.
        Assert.Equal(3800, Global.money.gold);
        Assert.Equal(4000, policy.remainingLoan);
        Assert.Equal(4000, policy.thisMonth.loan);

        // A third application past the maximum changes neither the gold nor the remaining loan.
        policy.ApplyForLoan();
        Assert.Equal(3800, Global.money.gold);
        Assert.Equal(4000, policy.remainingLoan);
    }
}

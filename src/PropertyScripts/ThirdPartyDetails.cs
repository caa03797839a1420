/*
 * Holds animation curves set in the Inspector, which other code reads through
 * Global.thirdPartyDetails. Awake points that global at this instance, so it is only available
 * after this object has awoken.
 */
using UnityEngine;

public class ThirdPartyDetails : MonoBehaviour {
    public AnimationCurve minDirtCurve;
    public AnimationCurve rangeDirtCurve;
    public AnimationCurve minMeadCurve;
    public AnimationCurve rangeMeadCurve;
    public AnimationCurve rangeFoodCurve;
    public AnimationCurve rangePotCurve;
    public AnimationCurve rangeBenchCurve;
    public AnimationCurve rangeObjCurve;
    public AnimationCurve rangeWECurve;
    [Header("Potion Reward")]
    public AnimationCurve sixMonthBlueCurve;
    public AnimationCurve sixMonthRedCurve;
    public AnimationCurve blueCurve;
    public AnimationCurve redCurve;

    void Awake() {
        Global.thirdPartyDetails = this;
    }
}

/*
 * Asset of level tuning values: plain floats, one float array and AnimationCurves, grouped by
 * Header into one inspector section per room type or topic. It holds no logic, and every field is
 * zero or null until the asset sets it.
 */
using UnityEngine;

public class LevelHappinessData : ScriptableObject
{
	[Header("Bar")]
	public AnimationCurve meadCurve;
	public float meadPositiveMultiplier;
	public float meadNegativeMultiplier;

	[Header("Dining")]
	public float tableEatHappinessMultiplier;
	public float tableEatPatience;
	public float foodNotAvailable;

	[Header("Rooms")]
	public float guestRoomHappiness;
	public float sharedGuestRoomHappiness;
	public float restroomHappiness;
	public float restroomPatience;

	[Header("Spa")]
	public float spaHappiness;
	public float spaWaitedHappiness;

	[Header("Gym")]
	public float gymBenchHappiness;
	public float gymMatHappiness;
	public float gymDummyHappiness;

	[Header("Study")]
	public float studyDeskHappiness;
	public float studyStageHappiness;

	[Header("Range")]
	public AnimationCurve rangeDistanceHappinessCurve;
	public float[] rangeDistanceHappiness;

	[Header("Gambling Den")]
	public float gamblingDenSlotHappinessWin;
	public float gamblingDenSlotHappinessLoss;
	public float gamblingDenSmokeHappinessLoss;
	public float gamblingDenTableHappinessLoss;

	[Header("General")]
	public float tooExpensiveLoss;
	public float movementPatienceLoss;
	public AnimationCurve finalReputationCurve;

	[Header("Staff Wage")]
	public AnimationCurve maidenCurve;
	public AnimationCurve bartenderCurve;
	public AnimationCurve handymanCurve;
	public AnimationCurve receptionistCurve;
	public AnimationCurve wageDiffHappiness;
	public AnimationCurve wageRaiseCurve;
}

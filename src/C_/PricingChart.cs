/*
 * Looks up price parameters in the assigned LevelPricingData: by wait type in its prices list, or
 * by room-interior type in its roomIntPrices list. Awake registers the instance on Global so other
 * code can query it.
 */
using UnityEngine;

public class PricingChart : MonoBehaviour
{
    public enum RIType
    {
        study_desk,
        study_stage,
        gym_benchPress,
        gym_exerciseMat,
        gym_trainingDummy,
        shop_healthPotion,
        shop_manaPotion,
        shop_scroll,
        shop_huntingKit,
        gd_slotMachine,
        gd_smokingCouch,
        gd_table,
    }

    public LevelPricingData data;

    public AnimationCurve probCurve;

    private void Awake()
    {
        Global.pricingChart = this;
    }

    public Pricing GetPricing(WaitLeaveController.WaitType _type)
    {
        Pricing returnState = null;

        // A linear scan that returns the first matching entry, so later duplicates are never
        // reached; a type with no entry returns null, which callers must handle.
        for (int i = 0; i < data.prices.Count; i++)
        {
            if (data.prices[i].type == _type)
            {
                returnState = data.prices[i];
                break;
            }
        }

        return returnState;
    }

    public RoomIntPricing GetRoomIntPricing(RIType _type)
    {
        RoomIntPricing returnState = null;

        for (int i = 0; i < data.roomIntPrices.Count; i++)
        {
            if (data.roomIntPrices[i].type == _type)
            {
                returnState = data.roomIntPrices[i];
                break;
            }
        }

        return returnState;
    }
}

/// <summary>
/// Pricing and RoomIntPricing carry the same three integers and differ only in the enum used as
/// their key.
/// </summary>
[System.Serializable]
public class Pricing
{
    public WaitLeaveController.WaitType type;

    public int tas;
    public int tad;
    public int adj;
}

[System.Serializable]
public class RoomIntPricing
{
    public PricingChart.RIType type;

    public int tas;
    public int tad;
    public int adj;
}

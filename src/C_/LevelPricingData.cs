/*
 * Asset holding lists of Pricing and RoomIntPricing entries, both empty until filled.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelPricingData : ScriptableObject
{
    public List<Pricing> prices = new List<Pricing>();
    public List<RoomIntPricing> roomIntPrices = new List<RoomIntPricing>();
}

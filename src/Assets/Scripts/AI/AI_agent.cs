/*
 * Drives an inspector-style visitor through a fixed tour: Decide starts Thread, which walks to a
 * random purchased property and roams before each of five ratings, namely hygiene, mead, dining,
 * interior and staff work environment. Each rating compares a live tavern count or level against a
 * target read from a curve at the current curve time, capped at 48, and is clamped to 1–5. The
 * five scores become an inspection mail whose text, reputation change and chance of research
 * potions all follow their average, with early tables used while the curve time is below 6. Thread
 * ends by reporting the departure and starting LeaveTavern.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.AI;
using CommandTerminal;

public class AI_agent : MonoBehaviour
{
    private AIController ai;
    private Navigate nav;

    /// <summary>
    /// Seconds paused after every LookAround and Nod animation trigger during the tour.
    /// </summary>
    public float waitTime;

    private int property;

    private void Awake()
    {
        ai = GetComponent<AIController>();
        nav = GetComponent<Navigate>();
    }

    /// <summary>
    /// Only starts the walk to the nearest gate; the tour itself begins when Decide is called.
    /// </summary>
    public void EnterTavern(Transform _target)
    {
        StartCoroutine(nav.MoveToNearestGate(_target));
    }

    public void Decide()
    {
        StartCoroutine(Thread());
    }

    /// <summary>
    /// Maps a 0–1 ratio to a 0–5 score, optionally inverted so that lower inputs score higher;
    /// inputs outside 0–1 are clamped first. For example, 0.3 gives 1.5, or 3.5 when reversed.
    /// </summary>
    public float ConvertPointToFive(float _incoming, bool _reverse)
    {
        float scoreFromOne = Mathf.Clamp01(_incoming);
        if (_reverse == true)
        {
            scoreFromOne = 1f - Mathf.Clamp01(_incoming);
        }
        scoreFromOne = scoreFromOne * 5f;
        return scoreFromOne;
    }

    /// <summary>
    /// Picks uniformly among purchased properties and returns null when none is purchased, in which
    /// case Thread skips the walk.
    /// </summary>
    private Property GetProperty()
    {
        List<Property> elegiblePropertyList = new List<Property>();
        for (int i = 0; i < Global.currentLevel.properties.Count; i+= 1)
        {
            if (Global.currentLevel.properties[i].purchased == true)
            {
                elegiblePropertyList.Add(Global.currentLevel.properties[i]);
            }
        }

        Property property = null;
        if (elegiblePropertyList.Count > 0)
        {
            property = elegiblePropertyList[UnityEngine.Random.Range(0, elegiblePropertyList.Count)];
        }
        return property;
    }

    public IEnumerator Thread()
    {
        yield return null;

        Global.messageCenter.AgentEnteredBuilding();

        Property _p = GetProperty();
        if (_p != null)
        {
            yield return StartCoroutine(nav.MoveToProperty(_p));
        }

        // Three free roams after the property visit; the same visit-and-roam block comes before
        // every rating below.
        yield return StartCoroutine(nav.FreeRoam(false, false, true));
        yield return StartCoroutine(nav.FreeRoam(false, false, true));
        yield return StartCoroutine(nav.FreeRoam(false, false, true));

        float time = Global.date.ReturnTimeForCurve();
        // The cap of 48 means no target curve is sampled past that point however late the
        // inspection is.
        float adjTime = Mathf.Min(time, 48f);

        // Evaluate Hygiene

        ai.aState = "Evaluating tavern hygiene...";

        _p = GetProperty();
        if (_p != null)
        {
            yield return StartCoroutine(nav.MoveToProperty(_p));
        }

        yield return StartCoroutine(nav.FreeRoam(false, false, true));
        yield return StartCoroutine(nav.FreeRoam(false, false, true));
        yield return StartCoroutine(nav.FreeRoam(false, false, true));

        ai.anim.SetTrigger("LookAround");
        yield return new WaitForSeconds(waitTime);

        int dirtCount = Global.dirt.dirts.Count;
        float hygieneRange = 0f;

        hygieneRange = Global.thirdPartyDetails.rangeDirtCurve.Evaluate(adjTime);

        // Dirt above the curve's minimum, as a share of the curve's range, reversed, so dirt at or
        // under the minimum scores 5. For example, a minimum of 10, a range of 20 and 20 dirt give
        // 0.5, which scores 2.5.
        float hygienePoint = ConvertPointToFive((dirtCount - Global.thirdPartyDetails.minDirtCurve.Evaluate(adjTime)) / hygieneRange, true);

        // The floor of 1 keeps the worst case from scoring 0; the same clamp closes each rating.
        hygienePoint = Mathf.Clamp(hygienePoint, 1f, 5f);

        // Evaluate Quality of Mead
        ai.aState = "Evaluating mead quality...";

        _p = GetProperty();
        if (_p != null)
        {
            yield return StartCoroutine(nav.MoveToProperty(_p));
        }

        yield return StartCoroutine(nav.FreeRoam(false, false, true));
        yield return StartCoroutine(nav.FreeRoam(false, false, true));
        yield return StartCoroutine(nav.FreeRoam(false, false, true));

        ai.anim.SetTrigger("LookAround");
        yield return new WaitForSeconds(waitTime);

        float meadLevel = Global.research.meadQuality;
        float meadRange = Global.thirdPartyDetails.rangeMeadCurve.Evaluate(adjTime);

        // Mead quality as a share of the curve target, so meeting or exceeding the target gives
        // the full 5.
        float finalMeadValue = Mathf.Clamp01((meadLevel / meadRange));
        float meadPoint = ConvertPointToFive(finalMeadValue, false);

        meadPoint = Mathf.Clamp(meadPoint, 1f, 5f);
        yield return null;

        ai.anim.SetTrigger("Nod");
        yield return new WaitForSeconds(waitTime);

        // Evaluate quality of food
        ai.aState = "Evaluating dining quality...";

        _p = GetProperty();
        if (_p != null)
        {
            yield return StartCoroutine(nav.MoveToProperty(_p));
        }

        yield return StartCoroutine(nav.FreeRoam(false, false, true));
        yield return StartCoroutine(nav.FreeRoam(false, false, true));
        yield return StartCoroutine(nav.FreeRoam(false, false, true));

        ai.anim.SetTrigger("LookAround");
        yield return new WaitForSeconds(waitTime);

        // Sums the research levels of recipes with a positive recipeProb and divides by 3 per
        // recipe counted; the sum stays 0 when no recipe counts.
        float averageDiningLevel = 0f;
        int recipeCount = 0;
        for (int i = 0; i < Global.currentLevel.recipes.Length; i+= 1)
        {
            if (Global.currentLevel.recipeProb[i] > 0)
            {
                recipeCount += 1;
                averageDiningLevel += Global.research.recipes[i].level;
            }
        }
        if (recipeCount > 0)
        {
            averageDiningLevel /= (recipeCount * 3f);
        }

        // Counts recipes with a positive entry in the level's recipe list, which is the
        // denominator for the share already in use.
        int totalUnlockable = 0;
        for (int i = 0; i < Global.currentLevel.recipes.Length; i+= 1)
        {
            if (Global.currentLevel.recipes[i] > 0)
            {
                totalUnlockable += 1;
            }
        }

        float unlockStatus = ((float)recipeCount / totalUnlockable);
        // Gives up to 3.5 points for recipe level against the food curve plus 1.5 for the share in
        // use. For example, a level at half the curve target with 2 of 4 recipes in use gives 1.75
        // + 0.75 = 2.5.
        float finalDiningValue = Mathf.Clamp01((averageDiningLevel / Global.thirdPartyDetails.rangeFoodCurve.Evaluate(adjTime))) * 3.5f + unlockStatus * 1.5f;
        float diningPoint = finalDiningValue;

        diningPoint = Mathf.Clamp(diningPoint, 1f, 5f);
        yield return null;

        ai.anim.SetTrigger("Nod");
        yield return new WaitForSeconds(waitTime);

        // Evaluate Interior Complexity & Quality
        ai.aState = "Evaluating interior...";

        _p = GetProperty();
        if (_p != null)
        {
            yield return StartCoroutine(nav.MoveToProperty(_p));
        }

        yield return StartCoroutine(nav.FreeRoam(false, false, true));
        yield return StartCoroutine(nav.FreeRoam(false, false, true));
        yield return StartCoroutine(nav.FreeRoam(false, false, true));

        ai.anim.SetTrigger("LookAround");
        yield return new WaitForSeconds(waitTime);

        // An int count over a float curve value yields a float ratio; each dead plant then costs
        // 0.1 before the clamp to 0–1.
        float potPoint = (Global.deskDirector.io_pot.Count / Global.thirdPartyDetails.rangePotCurve.Evaluate(adjTime));

        int deadPotCount = 0;
        foreach (Item _i in Global.deskDirector.io_pot)
        {
            // Null entries are skipped in the dead check but still count toward potPoint above.
            if (_i != null)
            {
                if (_i.GetComponent<PotPlant>().state == PotPlant.PlantState.Dead)
                {
                    deadPotCount += 1;
                }
            }
        }

        potPoint -= (deadPotCount * 0.1f);
        potPoint = Mathf.Clamp01(potPoint);
        yield return null;

        // Benches, and activity objects below, follow the same pattern, losing 0.1 for each item
        // at or below zero hp.
        float benchPoint = (Global.deskDirector.io_bench.Count / Global.thirdPartyDetails.rangeBenchCurve.Evaluate(adjTime));

        int brokenBench = 0;
        foreach (Item _i in Global.deskDirector.io_bench)
        {
            if (_i.hp <= 0f)
            {
                brokenBench += 1;
            }
        }
        benchPoint -= (brokenBench * 0.1f);
        benchPoint = Mathf.Clamp01(benchPoint);
        yield return null;

        float aObjPoint = (Global.deskDirector.io_activity.Count / Global.thirdPartyDetails.rangeObjCurve.Evaluate(adjTime));

        int brokenObj = 0;
        foreach (Item _i in Global.deskDirector.io_activity)
        {
            if (_i.hp <= 0f)
            {
                brokenObj += 1;
            }
        }
        aObjPoint -= (brokenObj * 0.1f);
        aObjPoint = Mathf.Clamp01(aObjPoint);
        yield return null;

        // The weights 1.5, 1.7 and 1.8 sum to 5, so three full sub-scores reach the maximum.
        float interiorPoint = (potPoint * 1.5f) + (benchPoint * 1.7f) + (aObjPoint * 1.8f);
        interiorPoint = Mathf.Clamp(interiorPoint, 1f, 5f);

        yield return null;
        ai.anim.SetTrigger("Nod");
        yield return new WaitForSeconds(waitTime);

        // Evaluate staff work environment
        ai.aState = "Evaluating staff work environment...";

        _p = GetProperty();
        if (_p != null)
        {
            yield return StartCoroutine(nav.MoveToProperty(_p));
        }

        yield return StartCoroutine(nav.FreeRoam(false, false, true));
        yield return StartCoroutine(nav.FreeRoam(false, false, true));
        yield return StartCoroutine(nav.FreeRoam(false, false, true));

        ai.anim.SetTrigger("LookAround");
        yield return new WaitForSeconds(waitTime);

        int totalStaff = Global.staff.staffList.Count;
        int totalRoomSize = 0;
        int totalRestObj = 0;

        Room[] rooms = Global.objectNavigation.FindRooms(Room.RoomType.StaffRoom);
        if (rooms != null)
        {
            for (int i = 0; i < rooms.Length; i += 1)
            {
                totalRoomSize += rooms[i].roomSize;
                totalRestObj += rooms[i].roomFurniture.Count;
            }
        }

        // Needed rest furniture is staff count times the curve, kept within 0.1–1 so the division
        // below never hits zero; with no staff it is 0.1, so a single rest object already fills
        // this part.
        float criticalStaffFacility = Global.staff.staffList.Count * Global.thirdPartyDetails.rangeWECurve.Evaluate(adjTime);
        criticalStaffFacility = Mathf.Clamp(criticalStaffFacility, 0.1f, 1f);

        float averageStaffHappiness = 0f;
        foreach (AIController _s in Global.staff.staffList)
        {
            averageStaffHappiness += _s.happiness;
        }

        if (Global.staff.staffList.Count > 0)
        {
            // Total happiness is averaged and divided by 100 to give a 0–1 share, and no staff
            // gives 0.
            averageStaffHappiness = Mathf.Clamp01(averageStaffHappiness / Global.staff.staffList.Count / 100f);
        }
        else if (Global.staff.staffList.Count == 0)
        {
            averageStaffHappiness = 0f;
        }

        // Gives up to 3 points for rest furniture against the need plus 2 for happiness. For
        // example, 4 staff with a curve value of 0.2 need 0.8, one rest object yields 3, and an
        // average happiness of 50 adds 1, for 4 in total.
        float workEnvironmentPoint = Mathf.Clamp01((totalRestObj / criticalStaffFacility)) * 3f + averageStaffHappiness * 2f;
        workEnvironmentPoint = Mathf.Clamp(workEnvironmentPoint, 1f, 5f);

        ai.anim.SetTrigger("Nod");
        yield return new WaitForSeconds(waitTime);

        // One line per rating, in the order hygiene, mead, dining, interior, work environment.
        string scoreString = hygienePoint.ToString("0.0") + "\n";
        scoreString += meadPoint.ToString("0.0") + "\n";
        scoreString += diningPoint.ToString("0.0") + "\n";
        scoreString += interiorPoint.ToString("0.0") + "\n";
        scoreString += workEnvironmentPoint.ToString("0.0") + "\n";

        float lowestPoint = hygienePoint;
        if (meadPoint < lowestPoint) { lowestPoint = meadPoint; }
        if (diningPoint < lowestPoint) { lowestPoint = diningPoint; }
        if (interiorPoint < lowestPoint) { lowestPoint = interiorPoint; }
        if (workEnvironmentPoint < lowestPoint) { lowestPoint = workEnvironmentPoint; }

        // The lowest score travels with the mail as floatAmount, while the average selects the
        // comment, the reputation change and the potion odds.
        float averagePoint = (hygienePoint + meadPoint + diningPoint + interiorPoint + workEnvironmentPoint) / 5f;

        // Create Mail
        Mail newMail = new Mail();

        string addComment = string.Empty;
        if (Global.date.ReturnTimeForCurve() < 6f)
        {
            // The curve output is truncated to an int index into the matching string array.
            addComment = Global.thirdParty.earlyString[(int)Global.thirdParty.earlyCurve.Evaluate(averagePoint)];
            addComment += "\n\n" + Global.thirdParty.earlyDescString;
        }
        else if (Global.date.ReturnTimeForCurve() >= 6f)
        {
            addComment = Global.thirdParty.addCommentString[(int)Global.thirdParty.addCommentCurve.Evaluate(averagePoint)];
        }

        newMail.type = Mail.Type.InspectionResults;
        newMail.fromString = Global.currentLevel.lordName;
        newMail.dateString = Global.date._exactDate.tipText;
        newMail.titleString = "Inspection Results";
        newMail.secondaryString = scoreString;

        newMail.floatAmount = lowestPoint;

        float repAdd = 0f;

        if (Global.date.ReturnTimeForCurve() < 6f)
        {
            // Early results scale the curve by 40 and later ones by 50.
            repAdd = Global.thirdParty.earlyRepCurve.Evaluate(averagePoint) * 40f;
        }
        else if (Global.date.ReturnTimeForCurve() >= 6f)
        {
            repAdd = Global.thirdParty.repCurve.Evaluate(averagePoint) * 50f;
        }
        Global.tavern.AddRep(repAdd);
        
        QuickMsg quickMsg = new QuickMsg();
        quickMsg.colorRef = 1;

        // Potions can only come with a reputation gain; blue and red use independent rolls against
        // curves picked by the same early or late split, and each also needs the level's award
        // flag.
        if (repAdd > 0f)
        {
            float blueRand = Random.Range(0f, 1f);
            float redRand = Random.Range(0f, 1f);

            quickMsg.textContent = "Your reputation increased by " + repAdd.ToString("F0") + ".";

            if (Global.date.ReturnTimeForCurve() < 6f)
            {
                if (Global.currentLevel.inspectorAwardsBluePotion == true)
                {
                    if (blueRand <= Global.thirdPartyDetails.sixMonthBlueCurve.Evaluate(averagePoint))
                    {
                        QuickMsg newQuickMsg = new QuickMsg();
                        newQuickMsg.colorRef = 1;
                        newQuickMsg.textContent = "Received blue research potion.";
                        Global.quickMsgController.AddMsg(newQuickMsg);

                        Global.research.bluePotion += 1;
                    }
                }
                if (Global.currentLevel.inspectorAwardsRedPotion == true)
                {
                    if (redRand <= Global.thirdPartyDetails.sixMonthRedCurve.Evaluate(averagePoint))
                    {
                        QuickMsg newQuickMsg = new QuickMsg();
                        newQuickMsg.colorRef = 1;
                        newQuickMsg.textContent = "Received red research potion.";
                        Global.quickMsgController.AddMsg(newQuickMsg);

                        Global.research.redPotion += 1;
                    }
                }
            }
            else if (Global.date.ReturnTimeForCurve() >= 6f)
            {
                if (Global.currentLevel.inspectorAwardsBluePotion == true)
                {
                    if (blueRand <= Global.thirdPartyDetails.blueCurve.Evaluate(averagePoint))
                    {
                        QuickMsg newQuickMsg = new QuickMsg();
                        newQuickMsg.colorRef = 1;
                        newQuickMsg.textContent = "Received blue research potion.";
                        Global.quickMsgController.AddMsg(newQuickMsg);

                        Global.research.bluePotion += 1;
                    }
                }
                if (Global.currentLevel.inspectorAwardsRedPotion == true)
                {
                    if (redRand <= Global.thirdPartyDetails.redCurve.Evaluate(averagePoint))
                    {
                        QuickMsg newQuickMsg = new QuickMsg();
                        newQuickMsg.colorRef = 1;
                        newQuickMsg.textContent = "Received red research potion.";
                        Global.quickMsgController.AddMsg(newQuickMsg);

                        Global.research.redPotion += 1;
                    }
                }
            }
        }

        if (repAdd < 0f)
        {
            quickMsg.textContent = "Your reputation dropped by " + repAdd.ToString("F0") + ".";
        }

        if (repAdd == 0f)
        {
            quickMsg.textContent = "Your reputation was not effected.";
        }

        Global.quickMsgController.AddMsg(quickMsg);
        // The mail body is the verdict text, then the reputation line also shown as a quick
        // message, then the lord's name as signature.
        addComment += "\n\n" + quickMsg.textContent;

        addComment += "\n\n" + Global.currentLevel.lordName;
        newMail.mainString = addComment;
        Global.mailController.AddMail(newMail);

        // The departure is reported before LeaveTavern starts, and Thread does not wait for
        // LeaveTavern to finish.
        Global.messageCenter.AgentLeftBuilding();

        StartCoroutine(nav.LeaveTavern(false));
    }
}

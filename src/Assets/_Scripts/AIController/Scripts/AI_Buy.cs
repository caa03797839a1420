/*
 * Runs one guest's visit to an item shop as a single coroutine. The guest reserves the nearest
 * free shop table, walks to the shop door and checks the entry fee, then checks the price of the
 * one item its class buys. A guest who accepts both prices pays the fee and browses. If someone is
 * posted at the room's shop counter, the guest also carries a product box there and pays for it. A
 * guest who refuses either price records the refusal, releases the table and wanders, and every
 * path ends by sending Decide so another component can choose the next activity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CrazyMinnow.SALSA;

public class AI_Buy : MonoBehaviour {

    /// <summary>
    /// Both components are looked up in Awake, so VisitShop needs an AIController and a Navigate on
    /// the same GameObject.
    /// </summary>
    private AIController ai;
    private Navigate nav;

    private Room currentRoom;
    /// <summary>
    /// The shop table this guest holds. It is set when the table is reserved and set back to null
    /// at the end of each branch that found a table.
    /// </summary>
    private RoomInt currentInteractable;

    private void Awake()
    {
        ai = GetComponent<AIController>();
        nav = GetComponent<Navigate>();
    }
    /// <summary>
    /// Started as a coroutine. The calls to StartCoroutine and Random.Range run in order, so a
    /// visit that accepts both prices lasts at least 36 seconds of browsing plus walking.
    /// </summary>
    public IEnumerator VisitShop()
    {
        // Waits one frame before searching. The table chosen is therefore the nearest available
        // one on the next frame.
        yield return null;
        // Returns null when no shop table is free. In that case the whole visit is skipped and
        // only Decide is sent at the end.
        currentInteractable = Global.deskDirector.FindNearestAvailableRoomInt(Global.deskDirector.is_ShopTable, transform);

        if (currentInteractable != null)
        {
            Room cRoom = currentInteractable.furniture.root;
            // The guest is registered in the table's root room before the table is marked as
            // posted to it.
            cRoom.AddAI(ai);

            yield return new WaitForEndOfFrame();
            // Posting the guest on the table is deferred to the end of the frame, after the room
            // registration above.
            currentInteractable.posted = ai;
            Global.aiQueue.HaveShopBuy(ai);

            ai.aState = "Moving to express shop";

            // The entry fee is judged at the room's door exit point, before the guest walks to the
            // table. A refusal here never reaches the stand point.
            yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false));
            bool stay = ai.EvaluatePrice(WaitLeaveController.WaitType.itemShop, Global.policy.itemShopFee);
            if (stay)
            {
                yield return StartCoroutine(nav.MoveToFixedDestination(currentInteractable.standPoint));
                
                bool stayAtInt = false;
                AI_guest aig = GetComponent<AI_guest>();
                // buyInt selects the item and later the price: 0 health potion (barbarian,
                // warrior), 1 mana potion (mage, wizard), 2 rune scroll (local guest, bard), 3
                // hunting kit (rogue).
                int buyInt = 0;
                if(aig.aiClass == AI_guest.AIClass.barbarian ||
                    aig.aiClass == AI_guest.AIClass.warrior)
                {
                    buyInt = 0;
                    stayAtInt = ai.EvaluateRoomIntPrice(WaitLeaveController.WaitType.itemShop, Global.policy.itemShopFee, PricingChart.RIType.shop_healthPotion, Global.policy.itemShopHealthPotion);
                }
                if(aig.aiClass == AI_guest.AIClass.mage ||
                    aig.aiClass == AI_guest.AIClass.wizard)
                {
                    buyInt = 1;
                    stayAtInt = ai.EvaluateRoomIntPrice(WaitLeaveController.WaitType.itemShop, Global.policy.itemShopFee, PricingChart.RIType.shop_manaPotion, Global.policy.itemShopManaPotion);
                }
                if(aig.aiClass == AI_guest.AIClass.localGuest ||
                    aig.aiClass == AI_guest.AIClass.bard)
                {
                    buyInt = 2;
                    stayAtInt = ai.EvaluateRoomIntPrice(WaitLeaveController.WaitType.itemShop, Global.policy.itemShopFee, PricingChart.RIType.shop_scroll, Global.policy.itemShopRuneScrolls);
                }
                if(aig.aiClass == AI_guest.AIClass.rogue)
                {
                    buyInt = 3;
                    stayAtInt = ai.EvaluateRoomIntPrice(WaitLeaveController.WaitType.itemShop, Global.policy.itemShopFee, PricingChart.RIType.shop_huntingKit, Global.policy.itemShopHuntingKit);
                }

                // Any class not matched above keeps buyInt 0 and stayAtInt false. That guest takes
                // the refusal branch with the health potion message.
                if (stayAtInt)
                {
                    // The entry fee is collected only here, after both the fee check and the item
                    // check have passed. It is added to gold, to the guest's total and to this
                    // month's shop income.
                    Global.money.AddGold(Global.policy.itemShopFee, transform.position);
                    ai.totalGoldSpent += Global.policy.itemShopFee;
                    Global.policy.thisMonth.itemShop += Global.policy.itemShopFee;

                    // Random.Range with int arguments excludes the upper bound, so the trigger is
                    // Shop_0, Shop_1 or Shop_2. Three such cycles of 12 seconds give 36 seconds of
                    // browsing.
                    int rand = Random.Range(0, 3);
                    ai.anim.SetTrigger("Shop_" + rand.ToString());

                    if(GetComponent<AI_guest>().CheckLastBubble()){
                         Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.ShoppingThink, 3, 4);
                    }

                    yield return new WaitForSeconds(12);

                    rand = Random.Range(0, 3);
                    ai.anim.SetTrigger("Shop_" + rand.ToString());

                    if(GetComponent<AI_guest>().CheckLastBubble()){
                         Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.ShoppingThink, 3, 4);
                    }

                    yield return new WaitForSeconds(12);

                    rand = Random.Range(0, 3);
                    ai.anim.SetTrigger("Shop_" + rand.ToString());

                    if(GetComponent<AI_guest>().CheckLastBubble()){
                         Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.ShoppingThink, 3, 4);
                    }

                    yield return new WaitForSeconds(12);

                    // Scans the table's root room. If several pieces are tagged ShopCounter, the
                    // last one in roomFurniture wins.
                    Furniture counFurn = null;
                    foreach (Furniture counF in currentInteractable.furniture.root.roomFurniture)
                    {
                        if (counF.CompareTag("ShopCounter"))
                        {
                            counFurn = counF;
                        }
                    }
                    ShopCounter shopCounter = counFurn.GetComponent<ShopCounter>();
                    // The item is bought only when some AI is posted at the counter's RoomInt.
                    // Otherwise the guest has paid just the entry fee and leaves.
                    if (shopCounter.GetComponent<RoomInt>().posted != null)
                    {
                        GameObject pBox = currentInteractable.furniture.GetComponent<ShopTable>().GetProduct();
                        ai.anim.SetBool("CarryBox", true);
                        yield return new WaitForSeconds(1f);
                        // The product box is parented to the guest at a fixed local offset, so it
                        // travels with it to the counter.
                        pBox.transform.SetParent(this.transform);
                        pBox.transform.localPosition = new Vector3(0, 1.35f, 0.55f);
                        pBox.transform.localRotation = Quaternion.identity;

                        yield return null;
                        pBox.GetComponent<ShopBox>().ShowBox(buyInt);

                        yield return new WaitForSeconds(1.8f);

                        // Carrying slows the guest to speed 1.1 for the walk to the counter. Speed
                        // 1.8 is set again on arrival.
                        ai.nav.SetUnitSpeed(1.1f);
                        yield return StartCoroutine(nav.MoveToFixedDestination(shopCounter.guestPoint));
                        ai.nav.SetUnitSpeed(1.8f);

                        ai.anim.SetBool("CarryBox", false);

                        // Uses the same buyInt mapping as the price checks above, so the price
                        // paid matches the price accepted.
                        int payAmount = 0;
                        if(buyInt == 0) { payAmount = Global.policy.itemShopHealthPotion; }
                        if(buyInt == 1) { payAmount = Global.policy.itemShopManaPotion; }
                        if(buyInt == 2) { payAmount = Global.policy.itemShopRuneScrolls; }
                        if(buyInt == 3) { payAmount = Global.policy.itemShopHuntingKit; }
                        
                        // A set perk at index 8 on the posted counter AI raises the price by 15
                        // percent, truncated. For example, 100 becomes 115, and 10 becomes 11
                        // because 11.5 is cut to 11.
                        if(shopCounter.GetComponent<RoomInt>().posted != null
                        && shopCounter.GetComponent<RoomInt>().posted.ais.perks[8])
                        {
                            payAmount = (int)(payAmount * 1.15f);
                        }

                        Global.money.AddGold(payAmount, transform.position);
                        ai.totalGoldSpent += payAmount;
                        Global.policy.thisMonth.itemShop += payAmount;
                        
                        yield return new WaitForSeconds(1);

                        pBox.GetComponent<ShopBox>().HideBox();

                        yield return new WaitForSeconds(2);
                    }

                    // Returns the shop table to the desk director's pool of available
                    // interactables.
                    Global.deskDirector.AddFurnitureRoomInt(currentInteractable);

                    ai.wantsBuy = false;
                    // The exit target comes from the global path checker's mode. If none of the
                    // three cases matches, the guest is removed from the room without walking out.
                    switch (Global.pathChecker.rem)
                    {
                        case PathChecker.RoomExitMethod.ExitPoint: 
                            yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false));
                            break;
                        case PathChecker.RoomExitMethod.ExitPointLargeRadius: 
                            yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, true));
                            break;
                        case PathChecker.RoomExitMethod.ExitExitPoint: 
                            yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitExitPoint, false));
                            break;
                    }
                    cRoom.RemoveAI(ai);
                    currentInteractable = null;

                }
                else if (!stayAtInt)
                {
                    // wantsBuy is cleared on refusal too, so the guest does not come straight back
                    // for the same purchase.
                    ai.wantsBuy = false;
                    // The refused item's name and current price are recorded for the guest's
                    // history.
                    switch(buyInt)
                    {
                        case 0:
                            ai.aState = "Health potion is too expensive";
                            ai.AddTooExpensiveHistory("health potion", Global.policy.itemShopHealthPotion);
                            break;
                        case 1:
                            ai.aState = "Mana potion is too expensive";
                            ai.AddTooExpensiveHistory("mana potion", Global.policy.itemShopManaPotion);
                            break;
                        case 2:
                            ai.aState = "Rune scroll is too expensive";
                            ai.AddTooExpensiveHistory("rune scroll", Global.policy.itemShopRuneScrolls);
                            break;
                        case 3:
                            ai.aState = "Hunting kit is too expensive";
                            ai.AddTooExpensiveHistory("hunting kit", Global.policy.itemShopHuntingKit);
                            break;
                    }

                    if(GetComponent<AI_guest>().CheckLastBubble()){
                        Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Angry, 1, 3);
                    }

                    // The table goes back to the pool and its posted guest is cleared before the
                    // guest leaves. Other AIs can take it while this one walks out.
                    Global.deskDirector.AddFurnitureRoomInt(currentInteractable);

                    currentInteractable.posted = null;
                    currentInteractable = null;

                    switch (Global.pathChecker.rem)
                    {
                        case PathChecker.RoomExitMethod.ExitPoint: 
                            yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false));
                            break;
                        case PathChecker.RoomExitMethod.ExitPointLargeRadius: 
                            yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, true));
                            break;
                        case PathChecker.RoomExitMethod.ExitExitPoint: 
                            yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitExitPoint, false));
                            break;
                    }
                    cRoom.RemoveAI(ai);
                    // Two free-roam passes run back to back before Decide is sent.
                    yield return StartCoroutine(nav.FreeRoam(false, false, true));
                    yield return StartCoroutine(nav.FreeRoam(false, false, true));
                }
            }

            else if (!stay)
            {
                // Refusing the entry fee charges nothing; the guest leaves from the door it is
                // already standing at.
                ai.aState = "Item shop is too expensive.";
                ai.AddTooExpensiveHistory("express shop", Global.policy.itemShopFee);

                if(GetComponent<AI_guest>().CheckLastBubble()){
                    Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Angry, 1, 3);
                }

                ai.wantsBuy = false;
                Global.deskDirector.AddFurnitureRoomInt(currentInteractable);

                currentInteractable.posted = null;
                currentInteractable = null;

                // This exit always uses the plain exit point, whatever the path checker mode.
                yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false));

                cRoom.RemoveAI(ai);
                yield return StartCoroutine(nav.FreeRoam(false, false, true));
                yield return StartCoroutine(nav.FreeRoam(false, false, true));
            }

            
        }

        // SendMessage calls a Decide method on any component of this GameObject.
        // DontRequireReceiver keeps it from raising an error when none exists.
        SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
    }
}

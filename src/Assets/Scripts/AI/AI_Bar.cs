/*
 * Runs one guest's visit to a bar seat as a coroutine. VisitBar claims the nearest free seat and
 * walks there. It then checks the liquor fee against the guest and either sits through repeated
 * order, serve, drink and pay cycles or leaves complaining. Every path ends by sending Decide so
 * the next activity can be chosen. Serving is a handshake through the served flag: VisitBar
 * requests a drink and waits until PickUpMugBar, then GrabMug, set it, so PickUpMugBar must supply
 * currentMug before GrabMug parents it to the hand. MoveMugDown lowers a finished mug to a given
 * height and destroys it a few seconds later.
 */
using System.Collections; 
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using CommandTerminal;

public class AI_Bar : MonoBehaviour
{
    AIController ai;
    Navigate nav;
    Look look;
    /// <summary>
    /// Handshake flag between VisitBar and the public PickUpMugBar and GrabMug calls; VisitBar
    /// waits on it twice per drink and clears it after each wait.
    /// </summary>
    bool served;
    /// <summary>
    /// Sum of bar happiness from visits that included a drink; nothing here resets it, so the
    /// history entry reports the running total across visits.
    /// </summary>
    public float totalBarHappiness;

    public AudioClip drinkingSound;
    [HideInInspector] public Mug currentMug;
    [HideInInspector] public Transform rightHandRef;

    /// <summary>
    /// Target local pose of the mug under the right hand; the drinking loop snaps to exactly these
    /// values after its lerps.
    /// </summary>
    private Vector3 mugPosOffset = new Vector3(0.12259f, 0.1839215f, 0.1362319f);
    private Vector3 mugRotOffset = new Vector3(-55.066f, 6.418f, 78.79301f);

    private void Awake()
    {
        ai = GetComponent<AIController>();
        nav = GetComponent<Navigate>();
        look = GetComponent<Look>();
        rightHandRef = ai.rHandRef;
    }

    public IEnumerator VisitBar()
    {
        yield return null;
        // Nearest free bar seat, or null when none is free, in which case only a log line is
        // written before Decide is sent.
        ItemProxy currentBarSeat = Global.deskDirector.FindNearestAvailableItemProxy(Global.deskDirector.io_barSeats);

        if (currentBarSeat != null)
        {
            // The seat is reserved and the AI registered with the bar before walking, and both are
            // undone on the seated and refused paths below.
            currentBarSeat.relatedAI = ai;
            currentBarSeat.root.Add(ai);
            Global.aiQueue.HaveBar(ai);

            ai.aState = "Moving to a bar seat to grab a drink.";

            yield return StartCoroutine(nav.MoveToFixedDestination(currentBarSeat.entryPoint, true, false, true));

            bool stay;
            // The price check runs only after arrival; a free-drink coupon overrides a refusal.
            stay = ai.EvaluatePrice(WaitLeaveController.WaitType.bar, Global.policy.liquorFee);

            if (ai.cad.freeDrink == true)
            {
                stay = true;
            }

            if (stay == true)
            {
                ai.aState = "Seated at a bar for a drink.";
                // While seated, root motion from the sit animation moves the body and ai.nav.suc
                // is switched off; both are restored just before the seat is released.
                ai.anim.applyRootMotion = true;
                ai.nav.suc.enabled = false;
                
                ai.anim.SetBool("SitAtStool", true);
                // Together these give 1.9 s for the sit animation before the AI is lerped over 1 s
                // exactly onto the seat transform.
                yield return new WaitForSeconds(1.2f);
                yield return new WaitForSeconds(0.7f);

                yield return StartCoroutine(nav.LerpTo(currentBarSeat.transform.position, currentBarSeat.transform.rotation, 1f));
                yield return null;

                Bar bar = currentBarSeat.root.GetComponent<Bar>();
                bool didDrink = false;
                // Each pass serves and drinks one mug; the loop ends when a 20% roll or a full
                // bladder clears wantsDrink at the end of a pass.
                while (ai.wantsDrink == true)
                {
                    if (bar.posted != null)
                    {
                        StartCoroutine(look.LookAtTarget(bar.posted.headRef));
                    }
                    ai.anim.SetTrigger("StoolOrder");

                    ai.aState = "Waiting for the bartender to serve.";

                    // First wait ends when PickUpMugBar hands over the mug and sets served.
                    bar.RequestDrink(currentBarSeat);
                    while (served == false)
                    {
                        yield return null;
                    }
                    // Cleared so that the second wait below ends only on the next set, from
                    // GrabMug, which also parents currentMug to the hand.
                    served = false;
                    StartCoroutine(look.StopLookAtTarget());

                    ai.CheckShowCoupon(false);
                    ai.anim.SetTrigger("PickUpMug");

                    yield return null;
                    while (served == false)
                    {
                        yield return null;
                    }

                    Vector3 startingPos = currentMug.transform.localPosition;

                    // A step of 6×deltaTime ends after about 1/6 s, and lerping by i/2 covers at
                    // most half the way to the hand offset while the mug spins 540° per second.
                    for (float i = 0f; i < 1f; i += (Time.deltaTime * 6f))
                    {
                        currentMug.transform.localPosition = Vector3.Lerp(startingPos, mugPosOffset, i / 2f);
                        currentMug.transform.Rotate(Vector3.up * Time.deltaTime * 540f);
                        yield return null;
                    }

                    startingPos = currentMug.transform.localPosition;
                    Quaternion startingRot = currentMug.transform.localRotation;
                    // Finishes the move and blends the rotation over about 0.2 s; the assignments
                    // after the loop remove whatever the frame-based step left over.
                    for (float i = 0f; i < 1f; i += (Time.deltaTime * 5f))
                    {
                        currentMug.transform.localPosition = Vector3.Lerp(startingPos, mugPosOffset, i);
                        currentMug.transform.localRotation = Quaternion.Lerp(startingRot, Quaternion.Euler(mugRotOffset), i);
                        yield return null;
                    }
                    currentMug.transform.localPosition = mugPosOffset;
                    currentMug.transform.localEulerAngles = mugRotOffset;

                    ai.aState = "Drinking";

                    yield return new WaitForSeconds(3f);
                    didDrink = true;

                    // A mug holds 10 units and each sip takes 2–5, so it lasts 2 to 5 sips. For
                    // example, sips of 4, 3 and 5 leave 6, then 3, then −2, ending after three.
                    float drinkLeft = 10f;
                    float alcoholRand = Random.Range(5f, 12f);

                    AudioSource speaker = GetComponent<AudioSource>();
                    while (drinkLeft > 0f)
                    {
                        float rand;
                        rand = Random.Range(2f, 5f);
                        ai.anim.SetBool("Drink", true);
                        speaker.PlayOneShot(drinkingSound);

                        drinkLeft -= rand;
                        // The bladder rises 5 per unit sipped; the sips of one mug total at least
                        // 10 and under 15, so each mug adds from 50 to under 75.
                        ai.bladder += rand * 5f;
                        
                        yield return new WaitForSeconds(rand * 0.3f);
                        currentMug.SetMeadLevel(drinkLeft);
                        ai.anim.SetBool("Drink", false);

                        rand = Random.Range(3f, 7f);
                        yield return new WaitForSeconds(rand);

                        yield return null;
                        // alcoholRand is drawn once per mug, so every sip of that mug adds the
                        // same amount.
                        ai.AddAlcohol(alcoholRand);
                    }
                    // Unparented before DropMug so the mug stays where it is instead of following
                    // the hand.
                    currentMug.transform.SetParent(null);
                    ai.anim.SetTrigger("DropMug");
                    
                    // There is no charge with a free-drink coupon; half price uses integer
                    // division, so a fee of 25 charges 12.
                    if (ai.cad.freeDrink == false)
                    {
                        if (ai.cad.discountHalfPrice == false)
                        {
                            Global.money.AddGold(Global.policy.liquorFee, transform.position);

                            Global.policy.thisMonth.drink += Global.policy.liquorFee;
                            ai.totalGoldSpent += Global.policy.liquorFee;
                        }
                        else if (ai.cad.discountHalfPrice == true)
                        {
                            int halfAmount = Global.policy.liquorFee / 2;

                            Global.money.AddGold(halfAmount, transform.position);

                            Global.policy.thisMonth.drink += halfAmount;
                            ai.totalGoldSpent += halfAmount;
                        }
                    }
                    
                    yield return new WaitForSeconds(0.7f);
                    
                    if (bar.posted != null)
                    {
                        // The int overload excludes the upper bound, so the roll is 1–499 and a
                        // higher bartender aAbility makes a tip likelier; perks[4] on the
                        // bartender grants the tip when the roll fails.
                        int randTip = Random.Range(1, 500);

                        if (randTip < bar.posted.aAbility)
                        {
                            yield return new WaitForSeconds(1.7f);
                            // The tip is 5 plus 10% of the fee, truncated: a fee of 25 gives 5 + 2
                            // = 7, which is also booked as drink income.
                            int tipAmount = (int)(Global.policy.liquorFee * 0.1f);
                            Global.money.AddTipGold(5 + tipAmount, transform.position);

                            Global.policy.thisMonth.drink += 5 + tipAmount;
                            ai.totalGoldSpent += 5 + tipAmount;
                        }
                        else if (randTip >= bar.posted.aAbility && bar.posted.ais.perks[4] == true)
                        {
                            yield return new WaitForSeconds(1.7f);
                            int tipAmount = (int)(Global.policy.liquorFee * 0.1f);
                            Global.money.AddTipGold(5 + tipAmount, transform.position);

                            Global.policy.thisMonth.drink += 5 + tipAmount;
                            ai.totalGoldSpent += 5 + tipAmount;
                        }
                    }

                    yield return new WaitForSeconds(0.2f);
                    // Started without waiting; MoveMugDown keeps its own reference to the mug and
                    // destroys it, which is why currentMug can be cleared further down.
                    StartCoroutine(MoveMugDown(0.95f, currentMug.gameObject));

                    yield return new WaitForSeconds(3f);
                    served = false;

                    // Values 0 and 1 out of 0–9 give a 20% chance to stop after this mug.
                    int randDrink = Random.Range(0, 10);
                    if (randDrink < 2)
                    {
                        ai.wantsDrink = false;
                    }

                    if (ai.bladder > 100f)
                    {
                        ai.wantsDrink = false;
                    }
                    yield return null;

                    currentMug = null;
                    yield return null;
                }

                if (didDrink == true)
                {
                    float barHappinessAmount = Global.levelHappiness.GetBarHappiness();
                    ai.AddHappiness(barHappinessAmount);
                    totalBarHappiness += barHappinessAmount;
                }
                ai.DeleteCouponObj(ref ai.cad.freeDrink);

                ai.anim.SetBool("SitAtStool", false);
                yield return new WaitForSeconds(1f);
                
                History newHistory = new History();
                newHistory.refNum = Global.levelHappiness.GetBarResponseForHistory();

                newHistory.type = History.Type.MeadResponse;

                newHistory.info = new string[1];
                string sign = string.Empty;
                // Only positive totals get a '+', since negatives already carry their minus from
                // ToString, and F0 rounds to whole units.
                if (totalBarHappiness > 0f)
                {
                    sign = "+";
                }

                newHistory.info[0] = sign + totalBarHappiness.ToString("F0");
                ai.AddHistory(newHistory);
                yield return new WaitForSeconds(1f);

                ai.anim.applyRootMotion = false;
                ai.nav.suc.enabled = true;

                // Releases the seat back into the desk director's seat and availability lists,
                // mirroring the reservation made before walking.
                currentBarSeat.root.Remove(ai);
                currentBarSeat.Return(Global.deskDirector.io_barSeats, Global.deskDirector.io_barAvail);
                currentBarSeat.root.Use();
            }
            else if (stay == false)
            {
                if (GetComponent<AI_guest>().CheckLastBubble() == true)
                {
                    Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Angry, 1f, 3f);
                }

                ai.wantsDrink = false;

                currentBarSeat.root.Remove(ai);
                currentBarSeat.Return(Global.deskDirector.io_barSeats, Global.deskDirector.io_barAvail);

                ai.aState = "Drinks are too expensive.";
                ai.AddTooExpensiveHistory("mead", Global.policy.liquorFee);

                yield return StartCoroutine(nav.FreeRoam(false, false, true));
                yield return StartCoroutine(nav.FreeRoam(false, false, true));
            }
        }
        else if (currentBarSeat == null)
        {
            Debug.Log("Hey, something wrong at bar", this.gameObject);
        }

        // Reached on every path; DontRequireReceiver avoids an error when no component on this
        // object has Decide.
        SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Stores the delivered mug and ends VisitBar's first wait; it must run before GrabMug, which
    /// dereferences currentMug.
    /// </summary>
    public void PickUpMugBar(Mug _mug)
    {
        currentMug = _mug;
        served = true;
    }

    /// <summary>
    /// Ends VisitBar's second wait and attaches the mug to the right hand, keeping its world pose
    /// until VisitBar's lerps move it.
    /// </summary>
    public void GrabMug()
    {
        served = true;
        currentMug.transform.SetParent(rightHandRef);
    }

    public IEnumerator MoveMugDown(float _height, GameObject _m)
    {
        Vector3 start = _m.transform.position;
        Vector3 end = start;

        end.y = _height;
        Quaternion rot = transform.rotation;
        // The step is divided by the height to cover plus 0.001, so the drop moves at about 3
        // units per second and the divisor is never zero. For example, a 0.3 drop gives k = 0.301
        // and ends in about 0.1 s.
        float k = Mathf.Abs(start.y - _height) + 0.001f;
        
        for (float i = 0f; i < 1f; i += Time.deltaTime * 3 / k)
        {
            _m.transform.position = Vector3.Lerp(start, end, i);
            // Lerps from the mug's current rotation each frame, easing it toward the AI's facing
            // captured at the start.
            _m.transform.rotation = Quaternion.Lerp(_m.transform.rotation, rot, i);
           
            yield return null;
        }
        // Snapped to the exact end position, then left visible for 4 s before DestroyMug.
        _m.transform.position = end;
        yield return new WaitForSeconds(4f);
        _m.GetComponent<Mug>().DestroyMug();
    }
}

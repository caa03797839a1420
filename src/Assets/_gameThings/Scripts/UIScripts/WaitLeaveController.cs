/*
 * Backs one on/off switch in the wait-policy UI. The switch is bound to one facility through its
 * WaitType. Toggle flips the matching wait flag on Global.aiQueue. When waiting is turned off, it
 * hands that facility's queue to TurnQueuedAI. It then redraws this switch and asks Global.policy
 * to refresh its own wait display. Reflect only reads the flag, so it can be called on its own to
 * sync the UI with the queue state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering.PostProcessing;

public class WaitLeaveController : MonoBehaviour
{
    /// <summary>
    /// Picks which Global.aiQueue flag and queue this switch controls. Set per instance in the
    /// inspector.
    /// </summary>
    public WaitType type;

    public enum WaitType
    {
        room,
        bar,
        restroom,
        kitchen,
        gym,
        spa,
        study,
        gamblingDen,
        itemShop,
        sharedRoom,
        range,
    }

    /// <summary>
    /// Shown while the flag is true. noObj is shown while it is false, so exactly one of the pair
    /// is active after Reflect.
    /// </summary>
    public GameObject yesObj;
    public GameObject noObj;

    

    /// <summary>
    /// Inverts the selected wait flag. Calling it twice returns to the original state.
    /// </summary>
    public void Toggle()
    {
        switch (type)
        {
            // Each case flips one flag. Only the transition to false releases the matching queue
            // through TurnQueuedAI; turning waiting on leaves the queue as it is.
            case WaitType.room:
                Global.aiQueue.waitForGuestRoom = !Global.aiQueue.waitForGuestRoom;
                if (!Global.aiQueue.waitForGuestRoom) Global.aiQueue.TurnQueuedAI(Global.aiQueue.guestRoomQueue);
                break;
            case WaitType.restroom:
                Global.aiQueue.waitForRestroom = !Global.aiQueue.waitForRestroom;
                if (!Global.aiQueue.waitForRestroom) Global.aiQueue.TurnQueuedAI(Global.aiQueue.restroomQueue);
                break;
            // The kitchen type maps to the table flag and tableQueue, not to a kitchen-named
            // field.
            case WaitType.kitchen:
                Global.aiQueue.waitForTable = !Global.aiQueue.waitForTable;
                if (!Global.aiQueue.waitForTable) Global.aiQueue.TurnQueuedAI(Global.aiQueue.tableQueue);
                break;
            case WaitType.gym:
                Global.aiQueue.waitForGym = !Global.aiQueue.waitForGym;
                if (!Global.aiQueue.waitForGym) Global.aiQueue.TurnQueuedAI(Global.aiQueue.gymQueue);
                break;
            case WaitType.study:
                Global.aiQueue.waitForStudy = !Global.aiQueue.waitForStudy;
                if (!Global.aiQueue.waitForStudy) Global.aiQueue.TurnQueuedAI(Global.aiQueue.studyQueue);
                break;
            case WaitType.bar:
                Global.aiQueue.waitForBar = !Global.aiQueue.waitForBar;
                if (!Global.aiQueue.waitForBar) Global.aiQueue.TurnQueuedAI(Global.aiQueue.barQueue);
                break;
            case WaitType.spa:
                Global.aiQueue.waitForSpa = !Global.aiQueue.waitForSpa;
                if (!Global.aiQueue.waitForSpa) Global.aiQueue.TurnQueuedAI(Global.aiQueue.spaQueue);
                break;
            case WaitType.gamblingDen:
                Global.aiQueue.waitForGamblingDen = !Global.aiQueue.waitForGamblingDen;
                if (!Global.aiQueue.waitForGamblingDen) Global.aiQueue.TurnQueuedAI(Global.aiQueue.gamblingDenQueue);
                break;
            case WaitType.itemShop:
                Global.aiQueue.waitForShopBuy = !Global.aiQueue.waitForShopBuy;
                if (!Global.aiQueue.waitForShopBuy) Global.aiQueue.TurnQueuedAI(Global.aiQueue.shopBuyQueue);
                break;
            case WaitType.range:
                Global.aiQueue.waitForRange = !Global.aiQueue.waitForRange;
                if (!Global.aiQueue.waitForRange) Global.aiQueue.TurnQueuedAI(Global.aiQueue.rangeQueue);
                break;
        }

        // Redraw runs after the flag change, so the switch shows the new value.
        Reflect();
        Global.policy.ReflectWaitPolicy();
    }

    /// <summary>
    /// Reads the flag for this type and shows yesObj or noObj to match. A type with no case here
    /// leaves temp at false, so noObj is shown.
    /// </summary>
    public void Reflect()
    {
        bool temp = false;
        switch (type)
        {
            case WaitType.room:
                temp = Global.aiQueue.waitForGuestRoom;
                break;
            case WaitType.restroom:
                temp = Global.aiQueue.waitForRestroom;
                break;
            case WaitType.kitchen:
                temp = Global.aiQueue.waitForTable;
                break;
            case WaitType.gym:
                temp = Global.aiQueue.waitForGym;
                break;
            case WaitType.study:
                temp = Global.aiQueue.waitForStudy;
                break;
            case WaitType.bar:
                temp = Global.aiQueue.waitForBar;
                break;
            case WaitType.spa:
                temp = Global.aiQueue.waitForSpa;
                break;
            case WaitType.gamblingDen:
                temp = Global.aiQueue.waitForGamblingDen;
                break;
            case WaitType.itemShop:
                temp = Global.aiQueue.waitForShopBuy;
                break;
            case WaitType.range:
                temp = Global.aiQueue.waitForRange;
                break;
        }

        if (temp)
        {
            yesObj.SetActive(true);
            noObj.SetActive(false);
        }
        else if (!temp)
        {
            yesObj.SetActive(false);
            noObj.SetActive(true);
        }
    }
}

/*
 * Tracks each guest's baggage through three lists: active (still on a guest), stored (handed in)
 * and decommissioned. MoveToStorage, PickUpStorage and ForceRemoveBaggageFromGuest move bags
 * between these lists and set their state. PopulateBaggage hands shelves from the desk director's
 * shelf pool to stored bags that are waiting without one. UpdateBaggageUI then restarts a
 * coroutine that counts shelfless bags and animates an on-screen counter toward that number. When
 * loading, AssignBaggageFromLoad relinks bags to guests by index first, and
 * PopulateBaggageFromLoad then prunes the bags that no guest claimed and assigns shelves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BaggageController : MonoBehaviour
{
    public GameObject[] baggageObj;
    public CanvasGroup baggageCG;
    public Text baggageCountText;
    public bool normalPopulateBaggageCanBeCalled = true;
    /// <summary>
    /// Bags still carried by a guest; MoveToStorage takes bags only from this list.
    /// </summary>
    public List<BaggageClass> activeBaggage = new List<BaggageClass>();
    public List<BaggageClass> storedBaggage = new List<BaggageClass>();
    public List<BaggageClass> decomissionedBaggage = new List<BaggageClass>();
    /// <summary>
    /// Value the counter text currently shows. It persists between coroutine runs so the counter
    /// can animate from it.
    /// </summary>
    int lastNumToReach = 0;
    IEnumerator UpdateBaggageCoroutine;

    void Awake()
    {
        Global.baggageController = this;
    }

    public enum bType
    {
        None,
        BackPack,
        BeanBag,
        Boar
    }

    /// <summary>
    /// Finds the bag whose index equals _refNum and makes _aic its owner. The active list is
    /// searched first, and a bag found there is also spawned on the guest. A bag found only in the
    /// stored list is linked but not spawned. An unmatched index changes nothing. _aic must carry
    /// an AI_guest component.
    /// </summary>
    public void AssignBaggageFromLoad(AIController _aic, int _refNum)
    {
        bool checkForBag = false;
        for (int i = 0; i < activeBaggage.Count; i++)
        {
            if (activeBaggage[i].index == _refNum)
            {
                activeBaggage[i]._owner = _aic;
                _aic.GetComponent<AI_guest>().aiBaggage = activeBaggage[i];
                _aic.GetComponent<AI_guest>().SpawnBaggage(activeBaggage[i].type, true);
                checkForBag = true;
                break;
            }
        }
        if(!checkForBag)
        {
            for (int i = 0; i < storedBaggage.Count; i++)
            {
                if (storedBaggage[i].index == _refNum)
                {
                    storedBaggage[i]._owner = _aic;
                    _aic.GetComponent<AI_guest>().aiBaggage = storedBaggage[i];
                    break;
                }
            }
        }
    }

    public void PopulateBaggageFromLoad()
    {
        //Remove all bags without owners
        int counter = storedBaggage.Count;
        for (int i = counter - 1; i >= 0; i--)
        {
            if(storedBaggage[i]._owner == null)
            {
                storedBaggage.RemoveAt(i);
            }
        }

        foreach (BaggageClass _baggage in storedBaggage)
        {
            // Shelves come off the end of the pool. For example, three Stored bags and two free
            // shelves: the first two bags get shelves and the third becomes StoredWithoutShelf.
            if (Global.deskDirector.sr_Shelf.Count > 0)
            {
                if (_baggage.state == BaggageClass.StoredState.Stored && _baggage._owner != null)
                {
                    _baggage.shelf = Global.deskDirector.sr_Shelf[Global.deskDirector.sr_Shelf.Count - 1];
                    Global.deskDirector.sr_Shelf.RemoveAt(Global.deskDirector.sr_Shelf.Count - 1);
                    _baggage.shelf.obj.gameObject.SetActive(true);
                }
            }
            else if (Global.deskDirector.sr_Shelf.Count == 0)
            {
                _baggage.state = BaggageClass.StoredState.StoredWithoutShelf;
            }
        }
        UpdateBaggageUIFromLoad();
    }

    /// <summary>
    /// Sets the bag to Stored without giving it a shelf. The next UpdateBaggageCo marks it
    /// StoredWithoutShelf, and PopulateBaggage can then give it one.
    /// </summary>
    public void MoveToStorage(BaggageClass _incoming)
    {
        if(activeBaggage.Contains(_incoming))
        {
            activeBaggage.Remove(_incoming);
            storedBaggage.Add(_incoming);
            _incoming.state = BaggageClass.StoredState.Stored;
        }
        else if(!activeBaggage.Contains(_incoming))
        {
            Debug.Log("Error: baggage not found");
        }
    }

    public void PickUpStorage(BaggageClass _incoming)
    {
        if (storedBaggage.Contains(_incoming))
        {
            storedBaggage.Remove(_incoming);
            _incoming.state = BaggageClass.StoredState.PickedUp;
        }
        else if(!storedBaggage.Contains(_incoming))
        {
            Debug.Log("Error: baggage not found");
        }
    }

    /// <summary>
    /// Only bags in the StoredWithoutShelf state receive a shelf. The loop stops once the pool is
    /// empty, so later bags keep waiting.
    /// </summary>
    public void PopulateBaggage()
    {
        foreach (BaggageClass _baggage in storedBaggage)
        {
            if (Global.deskDirector.sr_Shelf.Count > 0)
            {
                if (_baggage.state == BaggageClass.StoredState.StoredWithoutShelf)
                {
                    _baggage.state = BaggageClass.StoredState.Stored;
                    _baggage.shelf = Global.deskDirector.sr_Shelf[Global.deskDirector.sr_Shelf.Count - 1];
                    Global.deskDirector.sr_Shelf.RemoveAt(Global.deskDirector.sr_Shelf.Count - 1);
                    _baggage.shelf.obj.gameObject.SetActive(true);
                }
            }
            else if (Global.deskDirector.sr_Shelf.Count == 0)
            {
                break;
            }
        }
        UpdateBaggageUI();
    }

    /// <summary>
    /// Counts the bags that are stored but still have no shelf; this is the target value for the
    /// counter.
    /// </summary>
    int FindNumToReach()
    {
        int num = 0;

        foreach (BaggageClass _baggage in storedBaggage)
        {
            if (_baggage.state == BaggageClass.StoredState.StoredWithoutShelf)
            {
                num++;
            }
        }

        return num;
    }

    /// <summary>
    /// Does nothing while normalPopulateBaggageCanBeCalled is false. Otherwise it stops any running
    /// counter animation and starts a new one, so only one animation runs at a time.
    /// </summary>
    public void UpdateBaggageUI()
    {
        if(normalPopulateBaggageCanBeCalled)
        {
            if(UpdateBaggageCoroutine != null)
            {
                StopCoroutine(UpdateBaggageCoroutine);
            }
            UpdateBaggageCoroutine = UpdateBaggageCo();
            StartCoroutine(UpdateBaggageCoroutine);
        }
    }

    /// <summary>
    /// Same restart as UpdateBaggageUI but ignores the flag, so a refresh after loading always
    /// runs.
    /// </summary>
    public void UpdateBaggageUIFromLoad()
    {
        if (UpdateBaggageCoroutine != null)
        {
            StopCoroutine(UpdateBaggageCoroutine);
        }
        UpdateBaggageCoroutine = UpdateBaggageCo();
        StartCoroutine(UpdateBaggageCoroutine);
    }

    public IEnumerator UpdateBaggageCo()
    {
        // Waits to the end of this frame and then one more frame before reading the lists, so
        // changes made during the current frame are included.
        yield return new WaitForEndOfFrame();
        yield return null;

        int count = 0;
        foreach (BaggageClass _baggage in storedBaggage)
        {
            if (_baggage.shelf == null)
            {
                _baggage.state = BaggageClass.StoredState.StoredWithoutShelf;
            }
            count++;
            // Yields after every 33 bags to spread a long list over several frames.
            if (count > 32)
            {
                count = 0;
                yield return null;
            }
        }

        int numToReach = FindNumToReach();
        // Example: the counter shows 5 and 2 bags lack shelves. The panel appears, waits 0.5 s,
        // then shows 4, 3, 2 at 0.06 s per step. Realtime waits keep this running when the time
        // scale is 0.
        int iteration = Mathf.Abs(numToReach - lastNumToReach);
        if(iteration > 0)
        {
            baggageCG.alpha = 1;
            yield return new WaitForSecondsRealtime(0.5f);
            for (int i = 0; i < iteration; i++)
            {
                if (numToReach > lastNumToReach)
                {
                    lastNumToReach++;
                }
                else if (numToReach < lastNumToReach)
                {
                    lastNumToReach--;
                }
                baggageCountText.text = lastNumToReach.ToString();
                yield return new WaitForSecondsRealtime(0.06f);
            }
        }

        // The panel hides 2 s after the count reaches zero. A non-zero count leaves it visible.
        if(numToReach == 0)
        {
            yield return new WaitForSecondsRealtime(2);
            baggageCG.alpha = 0;
        }
        normalPopulateBaggageCanBeCalled = true;
    }

    /// <summary>
    /// Removes the bag from both lists and adds it to the decommissioned list once. It logs if the
    /// bag was in both lists or in neither. The state is set to Decomissioned and the UI refreshed
    /// even when the bag was not found.
    /// </summary>
    public void ForceRemoveBaggageFromGuest(BaggageClass _incoming)
    {
        //Find the bag and get rid of it.
        bool _rem = false;

        if (storedBaggage.Contains(_incoming))
        {
            storedBaggage.Remove(_incoming);
            if (!decomissionedBaggage.Contains(_incoming))
            {
                decomissionedBaggage.Add(_incoming);
            }
            _rem = true;
        }

        if (activeBaggage.Contains(_incoming))
        {
            activeBaggage.Remove(_incoming);
            if (!decomissionedBaggage.Contains(_incoming))
            {
                decomissionedBaggage.Add(_incoming);
            }
            if (_rem == true)
            {
                Debug.Log("baggage was removed from stored baggage list, but was also found in active baggage list");
            }
            _rem = true;
        }

        if (_rem == false)
        {
            Debug.Log("ForceRemoveBaggageFromGuest was called but both active and stored list did not contain them");
        }

        _incoming.state = BaggageClass.StoredState.Decomissioned;
        UpdateBaggageUI();
    }
}

[Serializable]
public class BaggageClass
{
    public BaggageController.bType type;
    public AIController _owner;
    public StoredState state;
    public RoomInt shelf;
    /// <summary>
    /// Key that AssignBaggageFromLoad matches against to relink a bag with its guest.
    /// </summary>
    public int index;

    public enum StoredState
    {
        None,
        OnGuest,
        Stored,
        StoredWithoutShelf,
        PickedUp,
        Decomissioned
    }
}

[Serializable]
public class BaggageClassSave
{
    public BaggageController.bType type;
    public BaggageClass.StoredState state;
    public int index;
}

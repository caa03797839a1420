/*
 * Pools and hands out the floating UI widgets shown above characters and items: recipe bubbles,
 * quit boxes, item status boxes and thought bubbles. Each Add method takes the first pooled
 * instance if there is one, or instantiates a new prefab under bubbleRoot, and then calls that
 * widget's Initialize with the target transform and offsets. The widgets put themselves back
 * through the AddXToQueue methods when they finish, which refills the pools, so the pools only
 * grow as more widgets are needed at the same time. The instance registers itself in Global.bubble
 * on Awake so widgets and callers can reach it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bubble : MonoBehaviour
{
    /// <summary>
    /// The enum value is cast to int and passed to ThoughtBubble.Initialize, so the order of these
    /// members is part of the data contract; inserting or reordering entries shifts the meaning of
    /// every later value.
    /// </summary>
    public enum ExpType
    {
        Restroom_need,
        Restroom_start,
        Restroom_done,
        Bar_need,
        Food_need,
        Guestroom_need,
        Gym_need,
        Casino_need,
        Jackpot_need,
        Library_need,
        Shop_need,
        Spa_need,
        StaffWantRaise_need,
        StaffRest_need,
        Chess_need,
        Book_need,
        Music_need,
        Angry,
        NoWin,
        ShoppingThink,
        ShoppingHealthPotion,
        ShoppingManaPotion,
        ShoppingScrolls,
        ShoppingHuntingKit, 
        Range_need,
        SharedRoom_need,
        ReceptionDesk_need,
    }

    public Transform bubbleRoot;
    public GameObject bubbleBoxObj;
    public GameObject quitBoxObj;

    [Header("Item Status")]
    public GameObject itemStatusObj;
    [Header("Thought Bubbles")]
    public GameObject thoughtBubbleObj;
    public Sprite[] expressions;

    /// <summary>
    /// Free lists of idle widgets; index 0 is always the one reused next, and a widget must not be
    /// added while it is still on screen or two callers could drive it at once.
    /// </summary>
    public List<BubbleBox> availableBox = new List<BubbleBox>();
    public List<QuitBox> availableQuitBox = new List<QuitBox>();
    public List<ItemStatusBox> availableISBox = new List<ItemStatusBox>();
    public List<ThoughtBubble> availableTB = new List<ThoughtBubble>();

    private void Awake()
    {
        // Set in Awake so that widgets calling Global.bubble from their own coroutines find this
        // instance.
        Global.bubble = this;
    }

    public void AddBubbleToQueue(BubbleBox _incoming)
    {
        availableBox.Add(_incoming);
    }

    public void AddQuitToQueue(QuitBox _incoming)
    {
        availableQuitBox.Add(_incoming);
    }

    public void AddISToQueue(ItemStatusBox _incoming)
    {
        availableISBox.Add(_incoming);
    }

    public void AddTBToQueue(ThoughtBubble _incoming)
    {
        availableTB.Add(_incoming);
    }

    /// <summary>
    /// _recipeRef indexes Global.research.recipes to pick the icon, so it must be a valid recipe
    /// index. With an empty pool a new BubbleBox is created; otherwise the first pooled box is
    /// reinitialised and then removed from the pool.
    /// </summary>
    public void AddBubble(int _recipeRef, Transform _position, float _vertOffSet, bool _showNo = false)
    {
        if (availableBox.Count == 0)
        {
            GameObject obj = Instantiate(bubbleBoxObj, Vector3.zero, Quaternion.identity, bubbleRoot);
            obj.GetComponent<BubbleBox>().Initialize(_position, Global.research.recipes[_recipeRef].icon, _vertOffSet, _showNo);
        }
        else if (availableBox.Count != 0)
        {
            availableBox[0].Initialize(_position, Global.research.recipes[_recipeRef].icon, _vertOffSet, _showNo);
            availableBox.RemoveAt(0);
        }
    }

    /// <summary>
    /// _rep is passed straight to QuitBox.Initialize; guests use this path, while
    /// AddQuitBoxForNonGuest uses the other initializer on the same pool.
    /// </summary>
    public void AddQuitBox(Transform _aiTransform, float _vertOffSet, float _rep)
    {
        if (availableQuitBox.Count == 0)
        {
            GameObject obj = Instantiate(quitBoxObj, Vector3.zero, Quaternion.identity, bubbleRoot);
            obj.GetComponent<QuitBox>().Initialize(_aiTransform, _vertOffSet, _rep);
        }
        else if (availableQuitBox.Count != 0)
        {
            availableQuitBox[0].Initialize(_aiTransform, _vertOffSet, _rep);
            availableQuitBox.RemoveAt(0);
        }
    }

    public void AddQuitBoxForNonGuest(Transform _aiTransform, float _vertOffSet)
    {
        if (availableQuitBox.Count == 0)
        {
            GameObject obj = Instantiate(quitBoxObj, Vector3.zero, Quaternion.identity, bubbleRoot);
            obj.GetComponent<QuitBox>().InitializeForNonGuest(_aiTransform, _vertOffSet);
        }
        else if (availableQuitBox.Count != 0)
        {
            availableQuitBox[0].InitializeForNonGuest(_aiTransform, _vertOffSet);
            availableQuitBox.RemoveAt(0);
        }
    }

    /// <summary>
    /// Returns the box it used so the caller can keep driving it; a new instance is initialised
    /// before the component is fetched again for the return value.
    /// </summary>
    public ItemStatusBox AddItemStatusBox(Transform _target, float _vertOffSet)
    {
        ItemStatusBox _box = null;
        if (availableISBox.Count == 0)
        {
            GameObject obj = Instantiate(itemStatusObj, Vector3.zero, Quaternion.identity, bubbleRoot);
            obj.GetComponent<ItemStatusBox>().Initialize(_target, _vertOffSet);
            _box = obj.GetComponent<ItemStatusBox>();
        }
        else if (availableISBox.Count > 0)
        {
            // Removed from the pool before Initialize here, unlike the other methods, but the
            // outcome is the same: the box is out of the pool when the caller receives it.
            _box = availableISBox[0];
            availableISBox.RemoveAt(0);
            _box.Initialize(_target, _vertOffSet);
        }
        return _box;
    }

    /// <summary>
    /// The expression is sent as an int taken from ExpType; the caller gets the bubble back, for
    /// example to follow it after the _delay and _duration it was given.
    /// </summary>
    public ThoughtBubble AddThoughtBubble(Transform _target, ExpType _type, float _delay, float _duration)
    {
        ThoughtBubble _box = null;
        int _typeNum = (int)_type;
        if (availableTB.Count == 0)
        {
            GameObject obj = Instantiate(thoughtBubbleObj, Vector3.zero, Quaternion.identity, bubbleRoot);
            obj.GetComponent<ThoughtBubble>().Initialize(_target, _typeNum, _delay, _duration);
            _box = obj.GetComponent<ThoughtBubble>();
        }
        else if (availableTB.Count != 0)
        {
            availableTB[0].Initialize(_target, _typeNum, _delay, _duration);
            _box = availableTB[0];
            availableTB.RemoveAt(0);
        }
        return _box;
    }
}

/*
 * Holds the display data for one item bar. On wake it replaces itemPrice with the price from the
 * Item component on itemObj.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ItemBar : MonoBehaviour
{
    public Sprite itemImage;

    public string itemName = "item_name";
    [Multiline]
    public string itemDesc = "item_desc";

    public int itemPrice = 100;
    public GameObject itemObj;

    public Text barBoxText;

    void Awake()
    {
        itemPrice = itemObj.GetComponent<Item>().price;
    }
}

/*
 * Runs a furniture purchase list: Awake builds parallel arrays from itemListRoot's children,
 * holding counts, UI_ItemBar rows and count labels, so all three share one index. Start shows only
 * the rows the current level allows and previews the first. AddItem and RemoveItem keep each count
 * within 0 to 40 and rewrite every label and the total price. ShowItemDetail restarts the preview
 * animation, and ClickPurchaseItems opens the placer panel only when at least one item is chosen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ItemDetect : MonoBehaviour
{
	public Item item;
}

public class ItemPanel : MonoBehaviour {
	
	public Transform itemListRoot; 
	public int[] numOfItems;    //List of Items to purchase
	
	public UI_ItemBar[] items;	//List of UI Items
	
	[HideInInspector] public Text[] itemText;	
	
	public Image itemPreviewImage;
	public Text unitPriceText;
	public Text unitDesc;
	public Text totalPriceText;
	
	/// <summary>
	/// Editor action that fills each row from its children named "bar" and "brnMid" and shows the
	/// footprint size as the child count of the prefab's "itemSpacer".
	/// </summary>
	[ContextMenu("UpdateBars")]
	public void UpdateBars()
		{
			foreach (UI_ItemBar u in items){
				UI_ItemBar uBar = u.GetComponent<UI_ItemBar>();
				uBar.transform.Find("bar").GetChild(0).GetComponent<Text>().text = uBar.itemName;
				uBar.transform.Find("brnMid").GetChild(0).GetComponent<Text>().text = "0";
				
				uBar.barBoxText.text = uBar.itemObj.transform.Find("itemSpacer").transform.childCount.ToString();
				uBar.barBoxText.fontSize = 12;
			}
		}
	

	void Awake()
		{
			int num = itemListRoot.childCount;
			numOfItems = new int[num];
			items = new UI_ItemBar[num];
			itemText = new Text[num];
			int i = 0;
			foreach (Transform t in itemListRoot){
				numOfItems[i] = 0;
				items[i] = t.GetComponent<UI_ItemBar>();
				// Relies on each row's count label being the first child of its third child.
				itemText[i] = t.GetChild(2).GetChild(0).GetComponent<Text>();
				i++;
			}
		}
		
	
	void Start()
		{
			for (int i=0; i < items.Length; i++)
				{
					// availableItems is indexed by row position and must be at least as long as
					// the list.
					items[i].gameObject.SetActive(Global.currentLevel.availableItems[i]);
				}
			ShowItemDetail(items[0]);
		}
	
	
	public void AddItem(int _ref)
	{
		// A ref at or beyond the list length changes no count, but the labels are still refreshed.
		if (numOfItems.Length > _ref) {
			numOfItems[_ref]++;
			numOfItems[_ref] = Mathf.Clamp(numOfItems[_ref], 0, 40);
		}
		RefreshItemCount();
	}
	
	public void RemoveItem(int _ref)
	{
		if (numOfItems.Length > _ref) {
			numOfItems[_ref]--;
			numOfItems[_ref] = Mathf.Clamp(numOfItems[_ref], 0, 40);
		}
		RefreshItemCount();
	}
	
	void RefreshItemCount()
		{
			for (int i=0; i < numOfItems.Length; i++)
				{
					itemText[i].text = numOfItems[i].ToString();
				}
				
			int total = 0;
			for (int i=0; i < numOfItems.Length; i++)
				{
					// Total is each count times its row price: 2 at 30 plus 1 at 50 gives 110.
					total += numOfItems[i] * items[i].itemPrice;
				}
			totalPriceText.text = total.ToString();
		}
	
	public void ShowItemDetail(UI_ItemBar _incoming)
	{
		// Stops the running animation so two coroutines don't both drive the preview.
		if(ItemIconAnimateCo != null){
			StopCoroutine(ItemIconAnimateCo);
		}
		ItemIconAnimateCo = ItemIconAnimate(_incoming.itemImage);
		StartCoroutine(ItemIconAnimateCo);
		
		unitPriceText.text = _incoming.itemPrice.ToString();
		unitDesc.text = _incoming.itemName + ": " + _incoming.itemDesc;
		RefreshItemCount();
	}

    IEnumerator ItemIconAnimateCo;
    public IEnumerator ItemIconAnimate(Sprite _incoming)
    {
        CanvasGroup itemCG = itemPreviewImage.GetComponent<CanvasGroup>();
        itemCG.alpha = 0;
        itemPreviewImage.sprite = _incoming;
        yield return null;

        // The step uses unscaled time, so the pop plays even when the game is paused and lasts
        // about 1/2.3 ≈ 0.43 seconds.
        for (float i = 0; i < 1; i += Time.unscaledDeltaTime * 2.3f)
        {
            itemPreviewImage.transform.localScale = Vector3.one * Global.panel.popCurve.Evaluate(i);
            itemCG.alpha = Global.panel.alphaCurve.Evaluate(i);

            yield return null;
        }

        // Snaps to the final values, since the loop ends before the curves are evaluated at 1.
        itemPreviewImage.transform.localScale = Vector3.one;
        itemCG.alpha = 1;
    }
	
	public void ClickPurchaseItems()
		{
			
			int num = NumOfItems();
			if (num > 0){
				
				Global.panel.ShowItemPlacerPanel();
						
			}
			
		}
		
	public int NumOfItems()
		{
		
			int num = 0;
			for(int i=0; i<numOfItems.Length; i++)
			{
				num += numOfItems[i];
			}
			return num;
		}
		
	
	/// <summary>
	/// Zeroes every count and label, then ShowItemDetail refreshes the total back to 0.
	/// </summary>
	public void ClearOutItems()
	{
		for(int i=0; i < numOfItems.Length; i++)
			{
				numOfItems[i] = 0;
				itemText[i].text = "0";
			}
		ShowItemDetail(items[0]);
	}
}

/*
 * A draggable recipe tile that shows its level, or its count of traded uses, and can be levelled
 * up to 3 or unlocked. Each of these changes refreshes Global.research's panel. Awake builds the
 * tooltip text once from the name and description.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecipeBox : MonoBehaviour
{
    public int level;
    public string rName;
    [Multiline]
    public string rDesc;
    public int addCharge;
    public Sprite icon;
    public RectTransform rt;
    public Text levelText;
    public int selfRef;

    void Awake()
    {
        GetComponent<Tip>().tipText = rName + ": \n" + rDesc;
    }

    public void EndDrag()
    {
        ClampPos();
    }

    public void Drag()
    {
        transform.position = Input.mousePosition;
        ClampPos();
    }

    private void ClampPos()
    {
        Vector2 pos = rt.anchoredPosition;
        // Keeps the tile within 35 to 665 horizontally and 35 to 270 vertically in anchored
        // coordinates, so a drop at x = 700 lands at 665.
        pos.x = Mathf.Clamp(pos.x, 35.0f, 665.0f);
        pos.y = Mathf.Clamp(pos.y, 35.0f, 270.0f);
        rt.anchoredPosition = pos;
    }

    public void Refresh()
    {
        if (level > 0) {
          gameObject.SetActive(true);
  		    levelText.text = "Lv. " + level.ToString();
        }

        // A level-0 tile stays hidden unless tradedAvail for selfRef is positive; then it shows
        // that count instead, such as "2 rem.".
        if (level == 0)
            gameObject.SetActive(false);
      if(!gameObject.activeSelf && Global.research.tradedAvail[selfRef] > 0) {
        gameObject.SetActive(true);
        levelText.text = Global.research.tradedAvail[selfRef].ToString() + " rem.";
      }
    }

    public void LevelUp()
    {
        if (level < 3)
        {
            level++;
            Global.research.RefreshPanel();
        }
    }

    public void Unlock()
    {
        level = 1;
        Global.research.RefreshPanel();
    }
}

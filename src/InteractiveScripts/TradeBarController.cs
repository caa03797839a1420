/*
 * Shows one trade offer from a competitor and lets the player buy it. SetBar fills the name,
 * amount, price, icon and recipe name from the offer and shows the bar. ClickBtnAccept checks the
 * player's gold against the price. On success it pays, adds the amount to the traded stock of that
 * recipe, removes the offer from Global.competition.currentTradeOffers and refreshes the research
 * panel. Otherwise it shows the not-enough-gold message at the buy button.
 */
using UnityEngine;
using UnityEngine.UI;

public class TradeBarController : MonoBehaviour
{
    public Text offererText;
    public Text amountText;

    public Text goldAmount;
    public TradeOffer currentTradeOffer;
    public Image recipeIcon;
    public Text recipeString;
    public Transform buyBtn;

    public void ClickBtnAccept()
    {
        // Equal gold is enough: with 50 gold, an offer priced at 50 succeeds and leaves 0.
        if (Global.money.gold >= currentTradeOffer.goldAmount)
        {
            Global.money.AddGold(-currentTradeOffer.goldAmount);
            // The recipe enum, cast to int, indexes the traded stock array.
            Global.research.tradedAvail[(int)currentTradeOffer.recipe] += currentTradeOffer.amount;
            Global.competition.currentTradeOffers.Remove(currentTradeOffer);
            // The bar holds no offer after a purchase, so SetBar must run before this button is
            // used again.
            currentTradeOffer = null;
            Global.research.RefreshPanel();
            Global.uiSound.PlayBarClickSound(); 
        }
        else if (Global.money.gold < currentTradeOffer.goldAmount)
        {
            // The message appears at the buy button's position.
            Global.money.ShowNotEnoughGoldMsg(buyBtn.position);
            Global.uiSound.PlayNotEnoughtGold();
        }
    }

    public void HideBar()
    {
        gameObject.SetActive(false);
    }

    public void SetBar(TradeOffer _incoming)
    {
        currentTradeOffer = _incoming;
        // offererRef indexes compList; the color tag greys out the trailing phrase.
        offererText.text = Global.competition.compList[currentTradeOffer.offererRef].nameOfComp + " <color=#B8A6A6FF>is offering:</color>";
        amountText.text = "x" + currentTradeOffer.amount.ToString();
        goldAmount.text = currentTradeOffer.goldAmount.ToString() + " <size=28>Gold</size>";
        recipeIcon.sprite = Global.research.recipeIcon[(int)currentTradeOffer.recipe];
        recipeString.text = Global.research.recipes[(int)currentTradeOffer.recipe].rName;
        gameObject.SetActive(true);
    }
}

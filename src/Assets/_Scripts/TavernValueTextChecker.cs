/*
 * Refreshes a tooltip with the current tavern value, formatted with commas by the money helper.
 */
using UnityEngine;
using UnityEngine.UI;

public class TavernValueTextChecker : MonoBehaviour
{
	public Tip tip;

    public void UpdateTip()
	{

		tip.tipText="Tavern Value: " +  Global.money.ToStringComma(Global.tavern.tavernValue);

	}
}

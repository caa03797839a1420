using UnityEngine;

//Sits on every arcane study FX object, tells AI_Study which FX component to drive
public class FXInterface : MonoBehaviour
{
	public enum FxType
	{
		SwordDrop,
		Morph,
		Dragon,
	}

	public FxType type;

	//Ends the running FX at once and hands the object back to Global.humour
	public void ForceRetrieve()
	{
		if (type == FxType.SwordDrop)
		{
			GetComponent<SwordDropFX>().EndNow();
		}
		if (type == FxType.Morph)
		{
			GetComponent<MorphFX>().EndNow();
		}
		Global.humour.ReturnToAvailable(gameObject);
	}
}

/*
 * Holds the approach, secondary and look points of a piece of suite furniture and starts, stops or
 * bursts its particle effects.
 */
using UnityEngine;

public class SuiteFurniture : MonoBehaviour
{
	public Type type;

	public enum Type{bearStatue, fireplace, dresser, bed}

	public Transform entryPoint;
	public Transform[] secPoint;
	public Transform lookPoint;

	public GameObject fxBase;
	public ParticleSystem psFX;
	public ParticleSystem onceFX;

	public void OnceFX(int _num){
		// Emits _num particles at once from the one-shot system.
		onceFX.Emit(_num);
	}

	public void StartFX(){
		SyleTor.EnableEmission(psFX, true);
		fxBase.SetActive(true);
	}

	public void EndFX(){
		SyleTor.EnableEmission(psFX, false);
		fxBase.SetActive(false);
	}
}

/*
 * Pools two kinds of UI. Health bars are taken from the front of inactive, or instantiated under
 * root when it is empty, and come back through AddBackToInactive. Combat popups reuse the first
 * entry of cub, or are instantiated under combatUIRoot.
 */
using UnityEngine;
using System.Collections.Generic;

public class InvasionUIManager : MonoBehaviour {
	public Transform root;
	public GameObject barObj;
	public List<InvasionBar> inactive = new List<InvasionBar>();

	public Color[] colorRef;
	public int[] fontSize;
	public GameObject combatUIBarObj;
	public Transform combatUIRoot;
	public List<CombatUIBar> cub = new List<CombatUIBar>();

	public enum CombatUIType{
		Damage, CriticalDamage, Evade, Heal
	}
	
	void Awake(){
		Global.invasionUI = this;

	}
	
	public void SetHPToAIC(AIController _aic){
		if(inactive.Count > 0){
			GameObject _go = inactive[0].gameObject;
			inactive.RemoveAt(0);
			_go.GetComponent<InvasionBar>().SetShowHP(_aic);
		}else if(inactive.Count == 0){
			GameObject _go = Instantiate(barObj , Vector3.zero ,Quaternion.identity, root) as GameObject;
			_go.GetComponent<InvasionBar>().SetShowHP(_aic);
		}
	}
	
	public void AddBackToInactive(InvasionBar _incoming){
		// Ignores a bar that is already pooled, because both StopShowHP and the end of the follow
		// coroutine can return the same bar.
		if(!inactive.Contains(_incoming)){
			inactive.Add(_incoming);
		}
	}

	public void ShowCombatUI(CombatUIType _type, int _amount, Vector3 _position){
		if(cub.Count == 0){
			GameObject _go = Instantiate(combatUIBarObj, Vector3.zero, Quaternion.identity, combatUIRoot) as GameObject;
			_go.GetComponent<CombatUIBar>().SetBar(_type, _amount, _position);
		}else if(cub.Count > 0){
			CombatUIBar _c = cub[0];
			cub.RemoveAt(0);
			_c.SetBar(_type, _amount, _position);
		}
	}
}

/*
 * Holds a weapon object, two reference transforms and its sound clips.
 */
using UnityEngine;

public class Action_Weapon : MonoBehaviour
{
	public Transform weaponObj;
	public Transform weaponDefault;
	public Transform weaponTrans;
	public AudioClip[] weaponSound;
}

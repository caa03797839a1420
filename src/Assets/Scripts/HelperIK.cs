/*
 * On each IK pass, aims the animator's look-at fully at the target's position.
 */
using UnityEngine;

public class HelperIK : MonoBehaviour{
	public Animator anim;
	public Transform target;

	void OnAnimatorIK(){
		anim.SetLookAtPosition(target.position);
		anim.SetLookAtWeight(1);
	}
}

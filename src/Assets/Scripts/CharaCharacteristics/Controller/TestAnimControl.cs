/*
 * Gives each instance a random material and a yaw of 0 to 180 degrees, and on keys 1 and 2
 * crossfades its MeshAnimator to animation 0 or 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FSG.MeshAnimator;

public class TestAnimControl : MonoBehaviour
{
	public MeshAnimator anim;
	public Material[] mat;

	private void Awake()
	{
		anim = GetComponent<MeshAnimator>();
		int rand = Random.Range(0, mat.Length);
		GetComponent<Renderer>().sharedMaterial = mat[rand];
		transform.eulerAngles = new Vector3(0, Random.Range(0f, 180f), 0);
	}

	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.Alpha2))
		{
			StartCoroutine("Wait", true);
		}
		if(Input.GetKeyDown(KeyCode.Alpha1))
		{
			StartCoroutine("Wait", false);
		}
	}

	/// <summary>
	/// The random 0 to 2 s delay makes instances switch at different moments; true picks animation
	/// 1.
	/// </summary>
	public IEnumerator Wait(bool _isOne)
	{
		float rand = Random.Range(0f, 2f);
		yield return new WaitForSeconds(rand);
		if(_isOne)
		{
			anim.Crossfade(1, 0.2f);
		}else if(!_isOne)
		{
			anim.Crossfade(0, 0.2f);
		}
	}
}

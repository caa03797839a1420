/*
 * Pressing M launches the listed coin rigidbodies forward one after another.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TempGDCoinSpit: MonoBehaviour {
	
	public List<Rigidbody> coins = new List<Rigidbody>();
	
	void Update() {
		if (Input.GetKeyDown(KeyCode.M)) {		StartCoroutine("Spit");		}
	}

	/// <summary>
	/// Each coin is made non-kinematic, placed at a small random local offset, and given a forward
	/// impulse of 3 to 5. The loop then waits a random 0 to 0.2 seconds plus one frame before the
	/// next coin.
	/// </summary>
	public IEnumerator Spit() {
		for (int i = 0; i < coins.Count; i++) {
			coins[i].isKinematic = false;
			
			float power = Random.Range(3f,5f);
			coins[i].transform.localPosition = new Vector3(Random.Range(-0.3f,0.3f),Random.Range(-0.02f,0.02f),0f);
			coins[i].AddForce(Vector3.forward * power, ForceMode.Impulse);
			
			float rand = Random.Range(0f,0.2f);
			yield return new WaitForSeconds(rand);
			yield return null;
		}
	}
}

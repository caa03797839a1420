/*
 * Plays a one-shot escape sequence that starts as soon as the object wakes. The FX is detached and
 * dropped to ground level, and the lid is blown off. The rope then stretches while the arrow
 * rises, and the whole object lifts along liftCurve before destroying itself. All steps run in
 * order inside a single coroutine, and each loop advances by frame time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoblinEscape : MonoBehaviour{
	public Transform ropeObj;
	public Transform arrowObj;

	public Animator anim;

	public Transform fxObj;

	private Vector3 startPos;

	public AnimationCurve liftCurve;

	public Rigidbody lid;

	void Awake() {
		startPos = arrowObj.localPosition;
		StartCoroutine("ExecuteCo");
	}

	public IEnumerator ExecuteCo() {
		fxObj.SetParent(null);
		Vector3 pos = fxObj.position;
		pos.y = 0f;
		fxObj.position = pos;
		// Detaching the FX first lets it outlive this object, which is destroyed at the end. The
		// FX is removed on its own 6 seconds later.
		Destroy(fxObj.gameObject, 6f);

		lid.AddExplosionForce(10f, transform.position, 3f);

		anim.SetTrigger("Hang");
		Vector3 lengthVector = new Vector3(0,50,0);
		for (float i = 0; i < 1f; i+= Time.deltaTime) {
			ropeObj.localScale = Vector3.one + lengthVector * i;
			arrowObj.localPosition = startPos + lengthVector * i;
			yield return null;
		}
		// The loop exits with i just below 1, so the final values are set exactly here.
		ropeObj.localScale = Vector3.one + lengthVector;
		arrowObj.localPosition = startPos + lengthVector;

		Vector3 startP = transform.position;

		// Multiplying by 0.35 stretches this lift to about 1/0.35 ≈ 2.9 seconds.
		for (float i = 0; i < 1f; i+= Time.deltaTime * 0.35f) {
			startP.y = liftCurve.Evaluate(i);
			transform.position = startP;
			yield return null;
		}

		startP.y = liftCurve.Evaluate(1);
		transform.position = startP;

		lid.useGravity = false;
		lid.isKinematic = true;
		lid.GetComponent<BoxCollider>().enabled = false;

		for (float i = 0; i < 1f; i+= Time.deltaTime) {
			fxObj.transform.position += Vector3.down * Time.deltaTime;
			yield return null;
		}

		Destroy(gameObject);
	}

}

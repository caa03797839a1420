/*
 * References to the couch's pipe object, its light and two smoke particle systems; the class has
 * no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.AI;

public class GamblingDenCouch : MonoBehaviour {
	public GameObject pipeObj;
	public Light pipeLight;
	public ParticleSystem pipeSmoke;
	public ParticleSystem exhaleSmoke;
}

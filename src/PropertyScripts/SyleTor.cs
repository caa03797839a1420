/*
 * Static helpers: a ParticleSystem extension that switches emission on or off for the system and
 * its direct children, and a Vector3 comparison by distance.
 */
using UnityEngine;

public static class SyleTor
{

    public static void EnableEmission(this ParticleSystem ps, bool enabled)
    {
		var em = ps.emission;
		em.enabled = enabled;
		if (ps.transform.childCount != 0) {
			// Only direct children are visited; grandchildren keep their emission state.
			foreach(Transform child in ps.transform) {
				var temp = child.GetComponent<ParticleSystem>();
				if (temp != null) {
					var em2 = temp.emission;
					em2.enabled = enabled;
				}
			}
		}
    }
	
	public static bool CompareVector3 (Vector3 _a, Vector3 _b, float tolerance) {
		bool result = false;
		
		float dist = Vector3.Distance(_a, _b);
		// The tolerance is inclusive: a distance of 0.5 with a tolerance of 0.5 returns true.
		if (dist <= tolerance) {
			result = true;
		}
		
		return result;
	}
	
}

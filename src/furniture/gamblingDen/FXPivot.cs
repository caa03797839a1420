/*
 * Holds one particle system per entry in the Particle enum; StackCount reports how many are
 * playing right now. Null checks skip unassigned systems, so a pivot may carry any subset, and the
 * result ranges from 0 to 9.
 */
using UnityEngine;

public class FXPivot : MonoBehaviour {
	public enum Particle {
		sleep,
		heal,
		drunk,
		angry,
		music,
		vomit,
		research,
		fight,
		confused
	}

	public ParticleSystem sleepFX;

	public ParticleSystem healFX;

	public ParticleSystem drunkFX;

	public ParticleSystem angryFX;

	public ParticleSystem musicFX;

	public ParticleSystem vomitFX;

	public ParticleSystem researchFX;

	public ParticleSystem fightFX;
	public ParticleSystem confusedFX;


	/// <summary>
	/// For example, with only sleep and drunk playing, the result is 2.
	/// </summary>
	public int StackCount() {
		int count = 0;
		if (sleepFX != null && sleepFX.isPlaying) {
			count++;
		}

		if (healFX != null && healFX.isPlaying) {
			count++;
		}

		if (drunkFX != null && drunkFX.isPlaying) {
			count++;
		}

		if (angryFX != null && angryFX.isPlaying) {
			count++;
		}

		if (musicFX != null && musicFX.isPlaying) {
			count++;
		}

		if (vomitFX != null && vomitFX.isPlaying) {
			count++;
		}

		if (researchFX != null && researchFX.isPlaying) {
			count++;
		}

		if (fightFX != null && fightFX.isPlaying) {
			count++;
		}

		if (confusedFX != null && confusedFX.isPlaying) {
			count++;
		}

		return count;
	}

}

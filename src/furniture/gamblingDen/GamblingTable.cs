/*
 * Manages card decals and a stand point. ClearCards fades every card out, and PlaceCard shows the
 * card at index _num with a randomly picked material.
 */
using UnityEngine;

public class GamblingTable : MonoBehaviour {
	public Transform standPoint;
	public ThreeEyedGames.Decal[] cards;
	public Material[] cardMat;

	public RoomIntMulti rim;

	public void ClearCards() {
		for (int i = 0; i < cards.Length; i++) {
			cards[i].Fade = 0;
		}
	}

	public void PlaceCard(int _num) {

		cards[_num].Material = cardMat[UnityEngine.Random.Range(0,cardMat.Length)];
		cards[_num].Fade = 1f;
	}

}

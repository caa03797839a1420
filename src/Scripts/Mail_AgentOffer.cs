/*
 * Panel for an agent offer mail with up to five offer slots. ShowRoom points the spot camera at a
 * given room.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mail_AgentOffer : MonoBehaviour
{
	public Text fromText;

	public Text dateText;

	public Text titleText;

	public Text contentText;

	public Text roomSizeText;

	public Text[] offerText;

	public Text[] clientText;

	public Text[] durationText;

	public GameObject[] offerBox;

	private bool[] haveOffer = new bool[5];

	public void BtnAcceptOffer(int _num)
	{
	}

	public void ShowRoom(Room _target)
	{
		Global.spotCamController.ShowRoom(_target);
	}
}

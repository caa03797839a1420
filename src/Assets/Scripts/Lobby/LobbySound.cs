/*
 * Plays lobby interface clips through one shared AudioSource. Menu events call the public methods,
 * and PlayOneShot lets a hover and a click overlap instead of cutting each other off.
 */
using UnityEngine;

public class LobbySound : MonoBehaviour
{
	public void PlayLoadYes()
	{
		this.uiSpeaker.PlayOneShot(this.loadYesSound);
	}

	public void PlayBtnHover()
	{
		this.uiSpeaker.PlayOneShot(this.btnHoverSound);
	}

	public void PlayBtnClick()
	{
		this.uiSpeaker.PlayOneShot(this.btnClickSound);
	}

	public void PlayBtnBack()
	{
		this.uiSpeaker.PlayOneShot(this.btnBackSound);
	}

	public void PlaySliderChange()
	{
		this.uiSpeaker.PlayOneShot(this.sliderChangeSound);
	}

	/// <summary>
	/// Difficulty selection has its own click clip, separate from the general button click.
	/// </summary>
	public void PlayDiffSelect()
	{
		this.uiSpeaker.PlayOneShot(this.btnClickDiif);
	}

	public AudioClip btnHoverSound;

	public AudioClip btnClickSound;

	public AudioClip btnBackSound;

	public AudioClip sliderChangeSound;

	public AudioClip btnHoverDiff;

	public AudioClip btnClickDiif;

	public AudioClip loadYesSound;

	public AudioSource uiSpeaker;

	public int hoverCounter;

	public float lastHover = -10000f;
}

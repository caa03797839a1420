/*
 * Builds a layered portrait by setting each UI Image's sprite from an index into sprite arrays.
 * All instances read those arrays from the root instance that registered itself as
 * Global.avatarBox. SetAvatar takes explicit indices and SetAvatarByPS reads them from a ProStaff.
 * Each one stops its own previous coroutine before starting a new one. The coroutine raises the
 * curtain to full opacity and assigns one layer per frame. Base, eye, body and brow come from
 * shared arrays, while mouth, hair, accessory, face addition and nose use the w-prefixed arrays
 * for non-male avatars. It then fades the curtain out in unscaled time.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using UnityEngine.Video;

public class AvatarBox : MonoBehaviour
{
	/// <summary>
	/// Only the root registers itself. Every instance, the root included, indexes
	/// Global.avatarBox's arrays, so the root must have run Awake before any avatar is set.
	/// </summary>
	public bool isRoot;

	public Image baseImg;

	public Image eyeImg;

	public Image noseImg;

	public Image mouthImg;

	public Image hairImg;

	public Image accImg;

	public Image browImg;

	public Image fAddImg;

	public Image bodyImg;

	[Header("Body parts")]
	public Sprite[] baseFace;

	public Sprite[] eye;

	public Sprite[] nose;

	public Sprite[] mouth;

	public Sprite[] brow;

	public Sprite[] fAdd;

	public Sprite[] body;

	public Sprite[] hair;

	public Sprite[] acc;

	[Header("Female body parts")]
	public Sprite[] wHair;

	public Sprite[] wMouth;

	public Sprite[] wAcc;

	public Sprite[] wNose;

	public Sprite[] wFAdd;

	public CanvasGroup curtain;

	/// <summary>
	/// Handles kept so that a new request can stop the unfinished coroutine of the same kind; the
	/// two handles are separate, so a by-number change and a ProStaff change can run at the same
	/// time.
	/// </summary>
	private IEnumerator ChangeSpritesByNumber;

	private IEnumerator ChangeSprites;

	public void Awake()
	{
		if (isRoot)
		{
			Global.avatarBox = this;
		}
	}

	public void SetAvatar(bool _isMale, int _base, int _eye, int _nose, int _mouth, int _hair, int _brow, int _fAdd, int _body, int _acc)
	{
		if (ChangeSpritesByNumber != null)
		{
			StopCoroutine(ChangeSpritesByNumber);
		}
		ChangeSpritesByNumber = ChangeSpritesByNumberCo(_isMale, _base, _eye, _nose, _mouth, _hair, _brow, _fAdd, _body, _acc);
		StartCoroutine(ChangeSpritesByNumber);
	}

	public IEnumerator ChangeSpritesByNumberCo(bool _isMale, int _base, int _eye, int _nose, int _mouth, int _hair, int _brow, int _fAdd, int _body, int _acc)
	{
		// The opaque curtain hides the half-built face while the layers change over several
		// frames. Each index must be within the root's array for that part, or the assignment
		// throws.
		curtain.alpha = 1f;
		yield return null;
		baseImg.sprite = Global.avatarBox.baseFace[_base];
		yield return null;
		eyeImg.sprite = Global.avatarBox.eye[_eye];
		yield return null;
		bodyImg.sprite = Global.avatarBox.body[_body];
		yield return null;
		if (_isMale)
		{
			mouthImg.sprite = Global.avatarBox.mouth[_mouth];
			yield return null;
			hairImg.sprite = Global.avatarBox.hair[_hair];
			yield return null;
			browImg.sprite = Global.avatarBox.brow[_brow];
			yield return null;
			fAddImg.sprite = Global.avatarBox.fAdd[_fAdd];
			yield return null;
			accImg.sprite = Global.avatarBox.acc[_acc];
			yield return null;
			noseImg.sprite = Global.avatarBox.nose[_nose];
			yield return null;
		}
		else if (!_isMale)
		{
			mouthImg.sprite = Global.avatarBox.wMouth[_mouth];
			yield return null;
			hairImg.sprite = Global.avatarBox.wHair[_hair];
			yield return null;
			accImg.sprite = Global.avatarBox.wAcc[_acc];
			yield return null;
			fAddImg.sprite = Global.avatarBox.wFAdd[_fAdd];
			yield return null;
			browImg.sprite = Global.avatarBox.brow[_brow];
			yield return null;
			noseImg.sprite = Global.avatarBox.wNose[_nose];
			yield return null;
		}
		// Only the by-number version holds for 0.2 real seconds before fading out.
		yield return new WaitForSecondsRealtime(0.2f);
		// Alpha drops by three times the unscaled frame time, so the fade takes about a third of a
		// second and still runs while timeScale is zero.
		for (float f = 1f; f > 0f; f -= Time.unscaledDeltaTime * 3f)
		{
			curtain.alpha = f;
			yield return null;
		}
		// The loop ends on a last alpha that is still above zero, so the curtain is set to exactly
		// 0 here.
		curtain.alpha = 0f;
	}

	public void SetAvatarByPS(ProStaff _incoming)
	{
		if (ChangeSprites != null)
		{
			StopCoroutine(ChangeSprites);
		}
		ChangeSprites = ChangeSpritesCo(_incoming);
		StartCoroutine(ChangeSprites);
	}

	public IEnumerator ChangeSpritesCo(ProStaff _incoming)
	{
		curtain.alpha = 1f;
		yield return null;
		baseImg.sprite = Global.avatarBox.baseFace[_incoming.imgBase];
		yield return null;
		eyeImg.sprite = Global.avatarBox.eye[_incoming.imgEye];
		yield return null;
		bodyImg.sprite = Global.avatarBox.body[_incoming.imgBody];
		yield return null;
		if (_incoming.isMale)
		{
			mouthImg.sprite = Global.avatarBox.mouth[_incoming.imgMouth];
			yield return null;
			hairImg.sprite = Global.avatarBox.hair[_incoming.imgHair];
			yield return null;
			browImg.sprite = Global.avatarBox.brow[_incoming.imgBrow];
			yield return null;
			fAddImg.sprite = Global.avatarBox.fAdd[_incoming.imgfAdd];
			yield return null;
			accImg.sprite = Global.avatarBox.acc[_incoming.imgAcc];
			yield return null;
			noseImg.sprite = Global.avatarBox.nose[_incoming.imgNose];
			yield return null;
		}
		else if (!_incoming.isMale)
		{
			mouthImg.sprite = Global.avatarBox.wMouth[_incoming.imgMouth];
			yield return null;
			hairImg.sprite = Global.avatarBox.wHair[_incoming.imgHair];
			yield return null;
			browImg.sprite = Global.avatarBox.brow[_incoming.imgBrow];
			yield return null;
			fAddImg.sprite = Global.avatarBox.wFAdd[_incoming.imgfAdd];
			yield return null;
			accImg.sprite = Global.avatarBox.wAcc[_incoming.imgAcc];
			yield return null;
			noseImg.sprite = Global.avatarBox.wNose[_incoming.imgNose];
			yield return null;
		}
		for (float f = 1f; f > 0f; f -= Time.unscaledDeltaTime * 3f)
		{
			curtain.alpha = f;
			yield return null;
		}
		curtain.alpha = 0f;
	}

	/// <summary>
	/// Editor context-menu test. Random.Range with int bounds excludes the upper bound, so each
	/// index is valid for the array chosen: male arrays for 0, w-prefixed arrays for mouth, hair,
	/// accessory, face addition and nose for 1.
	/// </summary>
	[ContextMenu("TryRandom")]
	public void TryRandom()
	{
		int num = UnityEngine.Random.Range(0, 2);
		if (num == 0)
		{
			SetAvatar(_isMale: true, UnityEngine.Random.Range(0, baseFace.Length), UnityEngine.Random.Range(0, eye.Length), UnityEngine.Random.Range(0, nose.Length), UnityEngine.Random.Range(0, mouth.Length), UnityEngine.Random.Range(0, hair.Length), UnityEngine.Random.Range(0, brow.Length), UnityEngine.Random.Range(0, fAdd.Length), UnityEngine.Random.Range(0, body.Length), UnityEngine.Random.Range(0, acc.Length));
		}
		else if (num == 1)
		{
			SetAvatar(_isMale: false, UnityEngine.Random.Range(0, baseFace.Length), UnityEngine.Random.Range(0, eye.Length), UnityEngine.Random.Range(0, wNose.Length), UnityEngine.Random.Range(0, wMouth.Length), UnityEngine.Random.Range(0, wHair.Length), UnityEngine.Random.Range(0, brow.Length), UnityEngine.Random.Range(0, wFAdd.Length), UnityEngine.Random.Range(0, body.Length), UnityEngine.Random.Range(0, wAcc.Length));
		}
	}
}

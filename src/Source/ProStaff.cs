/*
 * Holds one prospective staff member's profile and a randomly rolled avatar, stored as indices
 * into the part arrays of Global.avatarBox. Either assign method sets the gender flag and rolls
 * every part index. The female one draws nose, mouth, hair, fAdd and accessory from the w-prefixed
 * arrays, while base face, eye, brow and body come from arrays both genders share.
 */
using UnityEngine;

[System.Serializable]
public class ProStaff : MonoBehaviour {
    public string staffName;
    [Multiline]
    public string staffInfo;
    public int staffAbility;
    public int staffWage;
    public int staffPotential;

    [HideInInspector]
    public Sprite faceIcon;
    [HideInInspector]
    public int acc;
    [HideInInspector]
    public bool isMale;
    [HideInInspector]
    public int imgBase;
    [HideInInspector]
    public int imgEye;
    [HideInInspector]
    public int imgNose;
    [HideInInspector]
    public int imgMouth;
    [HideInInspector]
    public int imgHair;
    [HideInInspector]
    public int imgBrow;
    [HideInInspector]
    public int imgAcc;
    [HideInInspector]
    public int imgfAdd;
    [HideInInspector]
    public int imgBody;

    /// <summary>
    /// One flag per perk id; the drafting code clears these and sets them by perk index, so perk
    /// ids must stay below 32.
    /// </summary>
    public bool[] perks = new bool[32];

    public void AssignAvatarMale() {
        isMale = true;

        // Integer Random.Range excludes its upper bound, so each index is a valid position, for
        // example 0 to 4 for five base faces.
        imgBase = Random.Range(0, Global.avatarBox.baseFace.Length);
        imgEye = Random.Range(0, Global.avatarBox.eye.Length);
        imgNose = Random.Range(0, Global.avatarBox.nose.Length);
        imgMouth = Random.Range(0, Global.avatarBox.mouth.Length);
        imgHair = Random.Range(0, Global.avatarBox.hair.Length);
        imgBrow = Random.Range(0, Global.avatarBox.brow.Length);
        imgfAdd = Random.Range(0, Global.avatarBox.fAdd.Length);
        imgAcc = Random.Range(0, Global.avatarBox.acc.Length);
        imgBody = Random.Range(0, Global.avatarBox.body.Length);
    }

    public void AssignAvatarFemale() {
        isMale = false;

        imgBase = Random.Range(0, Global.avatarBox.baseFace.Length);
        imgEye = Random.Range(0, Global.avatarBox.eye.Length);
        imgNose = Random.Range(0, Global.avatarBox.wNose.Length);
        imgMouth = Random.Range(0, Global.avatarBox.wMouth.Length);
        imgHair = Random.Range(0, Global.avatarBox.wHair.Length);
        imgBrow = Random.Range(0, Global.avatarBox.brow.Length);
        imgfAdd = Random.Range(0, Global.avatarBox.wFAdd.Length);
        imgAcc = Random.Range(0, Global.avatarBox.wAcc.Length);
        imgBody = Random.Range(0, Global.avatarBox.body.Length);
    }
}

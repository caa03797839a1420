/*
 * While a perk is being trained, shows that perk's decal on the cubicle board and turns on the
 * training particles; HideDecal hides both again.
 */
using UnityEngine;
using ThreeEyedGames;

public class TrainingCubicle : MonoBehaviour
{
    public Decal boardDecal;
    public ParticleSystem trainFX;
    public void SetDecal(int _num)
    {
        boardDecal.Material = Global.staff.staffPerkData.perks[_num].cubicleDecal;
        boardDecal.gameObject.SetActive(true);
        // The SyleTor extension, which also toggles the direct child particle systems.
        trainFX.EnableEmission(true);
    }

    public void HideDecal()
    {
        boardDecal.gameObject.SetActive(false);
        trainFX.EnableEmission(false);
    }
}

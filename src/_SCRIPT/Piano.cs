/*
 * Holds a piano's stand point, posted AI, animator and radius decal. ItemPlaced clears the post
 * and hides the decal; the radius methods set its fade to 0.4 or 0.
 */
using UnityEngine;
using ThreeEyedGames;

public class Piano : MonoBehaviour
{

    public Transform standPoint;
    public AIController posted;
    public bool activePosted;

    public Decal radius;
    public Animator anim;
    public RangedMusic rm;

    public void ItemPlaced()
    {
        posted = null;
        radius.Fade = 0;
        activePosted = false;
    }

    public void CheckRadiusOn()
    {
        radius.Fade = 0.4f;
    }
    public void CheckRadiusOff()
    {
        radius.Fade = 0;
    }
}

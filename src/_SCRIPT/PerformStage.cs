/*
 * Holds a stage's stand and entry points, the posted AI and a radius decal. ItemPlaced clears the
 * post, turns on the height collider on layer 19 and hides the decal; the radius methods set its
 * fade to 0.4 or 0.
 */
using UnityEngine;
using ThreeEyedGames;

public class PerformStage : MonoBehaviour
{

    public Transform standPoint;
    public Transform entryPoint;

    public AIController posted;
    public bool activePosted;

    public GameObject heightCollider;

    public RangedMusic rm;
    public Decal radius;

    public void ItemPlaced()
    {
        posted = null;
        activePosted = false;
        heightCollider.SetActive(true);
        heightCollider.layer = 19;
        radius.Fade = 0;
    }

    public void CheckRadiusOn() {
        radius.Fade = 0.4f;
    }
    public void CheckRadiusOff() {
        radius.Fade = 0;
    }
}

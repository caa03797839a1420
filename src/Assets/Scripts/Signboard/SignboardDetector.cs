/*
 * Lets the player hold the mouse on the signboard to speed up the tavern. SpeedUp is sent every
 * frame the pointer stays over while pressed, and release, leaving or disabling stops the fast
 * particle effect, with the first two also restoring normal speed.
 */
using UnityEngine;
using BelteVex;

// called by the thing that's added to the scene on the fly
public class SignboardDetector : MonoBehaviour
{
    public Signboard sb;
    public bool pressed;

    public ParticleSystem fastFX;

    /// <summary>
    /// Speeding up does not start here but comes from OnMouseOver on the following frames.
    /// </summary>
    public void OnMouseDown()
    {
        pressed = true;

        sb.NormalSpeed();
        fastFX.EnableEmission(true);
    }
    public void OnMouseUp()
    {
        pressed = false;
        fastFX.EnableEmission(false);
        sb.NormalSpeed();
    }
    public void OnMouseOver()
    {
        if (pressed)
        {
            sb.SpeedUp();
        }
    }
    public void OnMouseExit()
    {
        pressed = false;
        fastFX.EnableEmission(false);
        sb.NormalSpeed();
    }

    /// <summary>
    /// Turns off the particles when the object is disabled, since no mouse-up or exit may arrive
    /// then.
    /// </summary>
    public void OnDisable()
    {
        fastFX.EnableEmission(false);
    }
}

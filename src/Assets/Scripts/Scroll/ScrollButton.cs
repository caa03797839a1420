/*
 * Clicking this collider tells EndLevel that a choice was made and whether to go to the next level
 * or back to the game.
 */
using UnityEngine;

public class ScrollButton : MonoBehaviour
{
    public bool isYes;
    public EndLevel endLevel;

    public void OnMouseDown()
    {
        endLevel.contClicked = true;

        if (isYes)
        {
            endLevel.goToNext = true;
        }
        else if (!isYes)
        {
            endLevel.goBackToGame = true;
        }
    }
}

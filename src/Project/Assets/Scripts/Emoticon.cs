/*
 * Maps a 0–100 happiness value to one of ten face sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class Emoticon : MonoBehaviour
{
    public Image main;
    public Sprite[] baseSprite; 
    public int currentHappiness;

    public void SetEmoticon(float _happiness)
    {
        // Tens digit picks the sprite: 57 gives 5, and 100 gives 10, which is clamped to 9, so
        // baseSprite needs ten entries.
        currentHappiness = (int)(_happiness / 10);
        currentHappiness = Mathf.Clamp(currentHappiness, 0, 9);

        main.sprite = baseSprite[currentHappiness];
    }
}

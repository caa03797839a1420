using UnityEngine;

public class MusicTargetDetect : MonoBehaviour
{
    public AI_Music aimusic;


    // Detect any Guest entering the "Detection" block of the Music Deck.
    private void OnTriggerEnter(Collider other) {
        AIDetect aic = other.GetComponent<AIDetect>();

        if (aic != null)
        {
            aic.aic.drunk = 0;
        }

        
    }
}

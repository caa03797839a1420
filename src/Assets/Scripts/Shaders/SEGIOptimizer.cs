/*
 * Lets SEGI update its GI only in short bursts instead of every frame.
 */
using UnityEngine;

public class SEGIOptimizer : MonoBehaviour
{
    public SEGI segi;
    int counter;
    /// <summary>
    /// Cycle of 14 frames: updateGI is turned off at counter 0, turned on when the counter passes
    /// 12, and stays on during the next frame while counter goes from -1 to 0, so it is on for 2
    /// frames out of 14.
    /// </summary>
    void Update()
    {
        if (counter == 0)
        {
            segi.updateGI = false;
        }
        counter++;
        if (counter > 12)
        {
            segi.updateGI = true;
            counter = -1;
        }
    }
}

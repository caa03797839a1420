/*
 * Sweeps a growing trigger sphere around an enemy. When the sphere touches another AI's detector
 * and that AI is a guest that is not fleeing, it interrupts the guest and plays the enemy's attack
 * sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyAIDetect : MonoBehaviour
{
    public AIController aic;
    public SphereCollider sc;
    public List<AIController> attackList = new List<AIController>();
    public bool acceptTarget;
    public float maxRadius=10f;

    /// <summary>
    /// Disabling and shrinking the sphere ends its current overlaps. After it is re-enabled,
    /// colliders raise fresh enter events as the radius grows by each frame's delta time, about one
    /// unit per second, so nearer colliders are reached first.
    /// </summary>
    public IEnumerator ObtainClosestAIC()
    {
        yield return null;
        sc.enabled = false;
        sc.radius = 0.001f;
        yield return new WaitForEndOfFrame();
        
        acceptTarget = false;
        attackList.Clear();
        sc.enabled = true;
        

        for (float i = 0f; i < maxRadius; i += Time.deltaTime)
        {
            sc.radius = i;
            yield return new WaitForEndOfFrame();
        }
        
    }
    public void OnTriggerEnter(Collider _other)
    {
        AIDetect a = _other.GetComponent<AIDetect>();
        bool should = true;
        if (a != null)
        {
            should = false;
            // This check skips this enemy's own detector. The aic field must carry AI_Enemy for
            // the sound call below.
            if (a.aic != aic)
            {

                AI_guest ag = a.aic.GetComponent<AI_guest>();
                if (ag != null && !a.aic.flee)
                {
                    ag.InteruptByEnemy();
                    aic.GetComponent<AI_Enemy>().PlayAttackSound();
                }
            }
        }

        if (should)
        {
            ItemDetect i = _other.GetComponent<ItemDetect>();
            if (i != null)
            {
                should = false;
            }
        }
    }
}

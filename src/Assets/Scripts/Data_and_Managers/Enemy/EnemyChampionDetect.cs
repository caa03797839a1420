/*
 * Reports every champion AI that enters this trigger, other than its own root, to the owning
 * enemy. Only colliders named exactly "D" are checked, and those must carry AIDetect.
 */
using UnityEngine;

public class EnemyChampionDetect : MonoBehaviour
{
    public AIController root;
    public AI_Enemy rootEnemy;

	public void OnTriggerEnter(Collider other)
    {
        if (string.Equals(other.transform.name,"D"))
        {
            AIController ai = other.transform.GetComponent<AIDetect>().aic;
            if(ai.type == AIController.Type.Champion)
            {
                if(ai != root)
                {
                    rootEnemy.ChampionDetected(ai);
                }
                
            }
            
        }
        
    }
}

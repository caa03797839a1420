/*
 * Shows a number of key objects equal to currentKeys. AddKey, RemoveKey and ResetKeys change the
 * count and then refresh which entries of keys are active.
 */
using UnityEngine;

public class KeyHolder : MonoBehaviour
{
    public GameObject[] keys;
    public int currentKeys;
    public Transform[] keyHolderStandPosition;

    public AudioSource speaker;
    public AudioClip hangKeySound;
    public AudioClip pickupKeySound;
    public void AddKey()
    {
        currentKeys++;
        UpdateKeyDisplay();
    }
    public void RemoveKey()
    {
        currentKeys--;
        UpdateKeyDisplay();
    }
    public void UpdateKeyDisplay()
    {
       // Activates the first currentKeys entries and hides the rest. For example, a count of 2
       // with four keys shows keys[0] and keys[1]. A count of zero or less hides every key.
       for(int i = 0; i < keys.Length; i++)
        {
            if (i < currentKeys)
            {
                keys[i].SetActive(true);
            }
            else if (i >= currentKeys)
            {
                keys[i].SetActive(false);
            }
        }
    }
    public void ResetKeys()
    {
        currentKeys = 0;
        UpdateKeyDisplay();
    }
}

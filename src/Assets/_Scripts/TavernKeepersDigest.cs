/*
 * Component whose Start and Update methods are empty, so it currently does nothing.
 */
using UnityEngine;

public class TavernKeepersDigest : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}

/*
 * Only stores an array of GameObjects assigned in the inspector, with no logic of its own.
 */
using UnityEngine;
public class PrepTable : MonoBehaviour
{
    public GameObject[] recipe;


}

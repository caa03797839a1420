using UnityEngine;

/// <summary>
/// Scene references only; no behaviour here.
/// </summary>
public class Shelf : MonoBehaviour
{
    public Transform standPoint; // where AI should stand
    public Transform book; // quadbook game object
    public Transform defaultBookPos;
    public Transform readBookPos;
    public Animator bookAnim;
}

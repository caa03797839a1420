/*
 * A product box that shows one of its meshes and, once hidden, hands itself back to the ShopTable
 * it came from.
 */
using UnityEngine;

public class ShopBox : MonoBehaviour
{
    public ShopTable root;
    public MeshRenderer[] mr;

    /// <summary>
    /// _num must be a valid index into mr; earlier shown meshes are not turned off here.
    /// </summary>
    public void ShowBox(int _num)
    {
        mr[_num].enabled = true;
    }
    public void HideBox()
    {
        for (int i = 0; i < mr.Length; i++)
        {
            mr[i].enabled = false;
        }

        // Unparented before it goes back to the pool, so it no longer follows whatever it was
        // attached to.
        transform.SetParent(null);
        root.AddBoxBack(gameObject);
    }
}

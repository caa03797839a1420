/*
 * Counts the trigger contacts of a furniture tile on its owning Item, calling AddCollision on each
 * enter and RemoveCollision on each exit so the Item keeps a running total. When the root allows
 * spacers, a contact with another detector counts only if neither detector is a spacer, while a
 * collider with no detector always counts.
 */
using UnityEngine;

public class ItemTileDetector : MonoBehaviour
{
    public Item root;

    public bool isSpacer = false;

    private void OnTriggerEnter(Collider other)
    {
        if (root.canUtilizeItemSpacer == true)
        {
            if (other.GetComponent<ItemTileDetector>() != null)
            {
                // Spacer tiles may overlap other detector tiles freely, so only two non-spacer
                // tiles register a collision.
                if (isSpacer == false && other.GetComponent<ItemTileDetector>().isSpacer == false)
                {
                    root.AddCollision();
                }
            }
            else if (other.GetComponent<ItemTileDetector>() == null)
            {
                root.AddCollision();
            }
        }
        else if (root.canUtilizeItemSpacer == false)
        {
            root.AddCollision();
        }

    }
    private void OnTriggerExit(Collider other)
    {
        // This exit logic mirrors the enter logic exactly, so every counted enter is balanced by
        // one removal.
        if (root.canUtilizeItemSpacer == true)
        {
            if (other.GetComponent<ItemTileDetector>() != null)
            {
                if (isSpacer == false && other.GetComponent<ItemTileDetector>().isSpacer == false)
                {
                    root.RemoveCollision();
                }
            }
            else if (other.GetComponent<ItemTileDetector>() == null)
            {
                root.RemoveCollision();
            }
        }
        else if (root.canUtilizeItemSpacer == false)
        {
            root.RemoveCollision();
        }
    }
}

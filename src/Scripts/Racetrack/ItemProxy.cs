/*
 * Clears the linked AI and adds this proxy back to _rootList, but only when its root item is still
 * listed in _rootCheckList.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemProxy : MonoBehaviour
{
    public Item root;
    public Transform entryPoint;
    public Transform secondaryPoint;
    public AIController relatedAI;

    public void Return(List<ItemProxy> _rootList, List<Item> _rootCheckList)
    {
        relatedAI = null;
        if (_rootCheckList.Contains(root) == true)
        {
            _rootList.Add(this);
        }
    }


}

/*
 * Parks game objects by deactivating them, reparenting them under this bin and recording each one
 * only once in trash.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
    
    public class TrashBin : MonoBehaviour
    {
    public List<GameObject> trash = new List<GameObject>();

    public void MoveToTrash(GameObject _incoming)
    {
        if (_incoming.activeSelf)
            _incoming.SetActive(false);

        _incoming.transform.SetParent(transform);
        if (!trash.Contains(_incoming))
            trash.Add(_incoming);
    }
}

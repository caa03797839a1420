/*
 * Scatters trees and rocks around this object when the matching context-menu commands run. Each
 * command first destroys everything its list holds from the previous run, then places the
 * requested count one at a time. For each item it draws random x and z offsets until five vertical
 * line casts, one at the point and one 2 units along each of ±x and ±z, all miss the detectMasks
 * layers. It then spawns the prefab there as a child, with a random yaw and scale, and adds it to
 * the list. The search has no retry limit: it keeps drawing points until it finds a clear one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class TreePlacer : MonoBehaviour
{
    public GameObject treeObj;
    public List<GameObject> trees = new List<GameObject>();
    public int numberOfTrees;
    public GameObject[] rockObj;
    public List<GameObject> rocks = new List<GameObject>();
    public int numberOfRocks;
    /// <summary>
    /// Each axis is drawn from -areaRadius to +areaRadius, so points fall in a 240 × 240 square for
    /// the default, not in a circle.
    /// </summary>
    public float areaRadius = 120f;
    public LayerMask detectMasks;
    /// <summary>
    /// Scale is drawn from 1 - sizeVar to 1 + sizeVar; 0.13 gives 0.87 to 1.13.
    /// </summary>
    public float sizeVar = 0.13f;

    [ContextMenu("PlaceTree")]
    public void PlaceTrees()
    {
        // Walks backwards and uses DestroyImmediate, since Destroy does not take effect in edit
        // mode.
        for (int i = trees.Count - 1; i > -1; i--)
            DestroyImmediate(trees[i].gameObject);
        trees.Clear();

        for (int i = 0; i < numberOfTrees; i++)
        {
            var spotFound = false;
            var spot = Vector3.zero;
            while (!spotFound)
            {
                spot = transform.position + new Vector3(Random.Range(-areaRadius, areaRadius), 0, Random.Range(-areaRadius, areaRadius));
                // Each cast runs from 1 unit above to 1 unit below a sample point, so only
                // colliders crossing that thin vertical slice count as blocking.
                if (!(Physics.Linecast(spot + Vector3.up, spot + Vector3.down, (int)detectMasks)
                        || Physics.Linecast(spot + Vector3.up + Vector3.right + Vector3.right, spot + Vector3.down + Vector3.right + Vector3.right, (int)detectMasks)
                        || Physics.Linecast(spot + Vector3.up + Vector3.left + Vector3.left, spot + Vector3.down + Vector3.left + Vector3.left, (int)detectMasks)
                        || Physics.Linecast(spot + Vector3.up + Vector3.forward + Vector3.forward, spot + Vector3.down + Vector3.forward + Vector3.forward, (int)detectMasks)
                        || Physics.Linecast(spot + Vector3.up + Vector3.back + Vector3.back, spot + Vector3.down + Vector3.back + Vector3.back, (int)detectMasks)))
                    spotFound = true;
            }
            var newTree = Instantiate(treeObj, spot, Quaternion.identity, transform);
            // Yaw is drawn from 0 to 180 degrees only.
            newTree.transform.eulerAngles = new Vector3(0f, Random.Range(0f, 180f), 0f);
            newTree.transform.localScale = Vector3.one * Random.Range(1f - sizeVar, 1f + sizeVar);
            trees.Add(newTree);
        }
    }

    [ContextMenu("PlaceRocks")]
    public void PlaceRocks()
    {
        for (int i = rocks.Count - 1; i > -1; i--)
            DestroyImmediate(rocks[i].gameObject);
        rocks.Clear();

        for (int i = 0; i < numberOfRocks; i++)
        {
            var spotFound = false;
            var spot = Vector3.zero;
            while (!spotFound)
            {
                spot = transform.position + new Vector3(Random.Range(-areaRadius, areaRadius), 0, Random.Range(-areaRadius, areaRadius));
                if (!(Physics.Linecast(spot + Vector3.up, spot + Vector3.down, (int)detectMasks)
                    || Physics.Linecast(spot + Vector3.up + Vector3.right + Vector3.right, spot + Vector3.down + Vector3.right + Vector3.right, (int)detectMasks)
                    || Physics.Linecast(spot + Vector3.up + Vector3.left + Vector3.left, spot + Vector3.down + Vector3.left + Vector3.left, (int)detectMasks)
                    || Physics.Linecast(spot + Vector3.up + Vector3.forward + Vector3.forward, spot + Vector3.down + Vector3.forward + Vector3.forward, (int)detectMasks)
                    || Physics.Linecast(spot + Vector3.up + Vector3.back + Vector3.back, spot + Vector3.down + Vector3.back + Vector3.back, (int)detectMasks)))
                    spotFound = true;
            }

            // The integer overload of Random.Range excludes its upper bound, so any prefab index
            // from 0 to Length - 1 can be picked.
            var obj = Random.Range(0, rockObj.Length);
            var newTree = Instantiate(rockObj[obj], spot, Quaternion.identity, transform);
            newTree.transform.eulerAngles = new Vector3(0f, Random.Range(0f, 180f), 0f);
            // Rocks use a fixed 0.88 to 1.13 scale range and do not read sizeVar.
            newTree.transform.localScale = Vector3.one * Random.Range(0.88f, 1.13f);
            rocks.Add(newTree);
        }
    }
}

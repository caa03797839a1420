/*
 * On Awake it places one randomly chosen display prefab at displayTrans. It also lends out product
 * boxes, reusing returned ones before it creates new ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopTable : MonoBehaviour
{
    public GameObject[] displayObj;
    public GameObject dObj;
    bool haveDisplay;

    public GameObject pBoxObj;

    public Transform displayTrans;

    public List<GameObject> productBox = new List<GameObject>();
    public List<GameObject> productBoxObj = new List<GameObject>();

    private void Awake()
    {
        SetDisplay();
    }

    /// <summary>
    /// haveDisplay makes sure the display is created only once; the random index runs from 0 to
    /// displayObj.Length minus 1.
    /// </summary>
    void SetDisplay()
    {
        if (!haveDisplay)
        {
            haveDisplay = true;
            int randomDisplay = Random.Range(0, displayObj.Length);
            dObj = Instantiate(displayObj[randomDisplay], displayTrans.position, displayTrans.rotation, transform);
        }
    }

    /// <summary>
    /// Called from ShopBox.HideBox; the box waits at the table's position until GetProduct hands it
    /// out again.
    /// </summary>
    public void AddBoxBack(GameObject _box)
    {
        productBox.Add(_box);
        _box.transform.position = transform.position;
    }
    /// <summary>
    /// Takes the oldest returned box first. When none are left it creates a new box, sets this
    /// table as its root so it will return here, and records it in productBoxObj.
    /// </summary>
    public GameObject GetProduct() // called by furniture
    {
        GameObject gO = null;
        if (productBox.Count == 0)
        {
            gO = Instantiate(pBoxObj, transform.position, Quaternion.identity);
            gO.GetComponent<ShopBox>().root = this;
            productBoxObj.Add(gO);
        }
        else if (productBox.Count > 0)
        {
            gO = productBox[0];
            productBox.RemoveAt(0);
        }
        return gO;
    }
}

/*
 * Keeps a list of AI controllers tied to this object, with no duplicates, and resets them as a
 * group through Global.aiReset. It also reports a display name taken from an attached Furniture
 * component or, failing that, an Item component.
 */
using System.Collections.Generic;
using UnityEngine;

public class RepairController : MonoBehaviour
{
    public AIController assigned;
    public List<AIController> enemyAI = new List<AIController>();
    public Transform repairPoint;

    public Transform statusPoint;
    public float[] repairCondition;

    public Transform[] attackPoints;
    public AI_Enemy[] attackPointsTaken;
    public int numRepairs;

    /// <summary>
    /// Returns Furniture.fName when a Furniture component is present, otherwise Item.iName, and an
    /// empty string when neither component exists.
    /// </summary>
    public string GetName()
    {
        string _name = string.Empty;

        Furniture _thisItem = GetComponent<Furniture>();

        if (_thisItem != null)
        {
            _name = _thisItem.fName;
        }
        else if (_thisItem == null)
        {
            Item _thisItemItem = GetComponent<Item>();

            if (_thisItemItem != null)
            {
                _name = _thisItemItem.iName;
            }
        }

        return _name;
    }

    public void Add(AIController _ai)
    {
        if (!enemyAI.Contains(_ai))
        {
            enemyAI.Add(_ai);
        }
    }

    public void Remove(AIController _ai)
    {
        if (enemyAI.Contains(_ai))
        {
            enemyAI.Remove(_ai);
        }
    }

    /// <summary>
    /// Only non-null entries are reset, but the whole list is cleared afterwards, so destroyed
    /// controllers are dropped without a reset call.
    /// </summary>
    public void ResetRelated()
    {
        for (int i = 0; i < enemyAI.Count; i++)
        {
            if (enemyAI[i] != null)
            {
                Global.aiReset.Reset(enemyAI[i]);
            }
        }

        enemyAI.Clear();
    }

    /// <summary>
    /// The excluded controller is skipped for the reset, but it is still removed along with the
    /// rest when the list is cleared.
    /// </summary>
    public void ResetRelatedExcept(AIController _ai)
    {
        for (int i = 0; i < enemyAI.Count; i++)
        {
            if (enemyAI[i] != null && enemyAI[i] != _ai)
            {
                Global.aiReset.Reset(enemyAI[i]);
            }
        }

        enemyAI.Clear();
    }
}

/*
 * Keeps food orders and deliveries reachable globally. Deliveries are handed out first in, first
 * out, and only while at least one prep table exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class FoodOrderQueue : MonoBehaviour
{
    public List<Item> orderQueue = new List<Item>();
    public List<Food> deliveryQueue = new List<Food>();

    void Awake()
    {
        Global.foodOrderQueue = this;
    }
    /// <summary>
    /// The head entry is removed even when its orderer or table is gone, and null is returned, so a
    /// null result does not mean the queue is empty.
    /// </summary>
    public Food GetNextDeliveryQueue()
    {
        Food f = null;
        if(deliveryQueue.Count > 0 && Global.deskDirector.kr_PrepTable.Count > 0)
        {
            if(deliveryQueue[0].orderer != null && deliveryQueue[0].table != null)
            {
                f = deliveryQueue[0];
            }
            deliveryQueue.RemoveAt(0);

        }
        return f;
    }
}
[System.Serializable]
public class Food
{
    public AI_Dine orderer;
    public Table table;
    public int type;

}

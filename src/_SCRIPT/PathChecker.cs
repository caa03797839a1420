/*
 * Checks, one request at a time, whether a path exists between two points, using the Apex path
 * service. RequestForPathCheck adds a PathCheckResults to the queue. PathCheckerCo calls CheckPath
 * every frame on the first pending item until the callback marks it Resulted, then moves it to
 * resultList. The cleared flag makes sure only one service request is sent per item: it is true at
 * start and after each item, and false once a request is sent. Askers read havePath from
 * resultList; nothing here sets ResultUsed or removes finished items.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Apex.PathFinding;

using Apex.Services;
using Vector3 = UnityEngine.Vector3;
using Apex.WorldGeometry;

public class PathChecker : MonoBehaviour
{

    /// <summary>
    /// Pending checks; only the first is in flight.
    /// </summary>
    public List<PathCheckResults> list = new List<PathCheckResults>();
    public List<PathCheckResults> resultList = new List<PathCheckResults>();

    Apex.Units.IUnitFacade unit;
    public enum RoomExitMethod {
        ExitPoint,
        ExitPointLargeRadius,
        ExitExitPoint
    }

    public RoomExitMethod rem;

    public bool isMidCheck;
    bool cleared;

    void Awake()
    {
        Global.pathChecker = this;
    }
    // Use this for initialization
    void Start()
    {
        // The unit facade is both the request's requester properties and the unit passed to the
        // nearest-walkable search, so Start sets it before the coroutine begins.
        unit = this.GetUnitFacade(true);
        StartCoroutine(PathCheckerCo());
    }

    public void RequestForPathCheck(PathCheckResults _pack) {
        list.Add(_pack);
    }

    public IEnumerator PathCheckerCo()
    {
        cleared = true;
        while (true)
        {
            if (list.Count > 0)
            {

                // Polls once per frame until the callback fills in the result.
                while (list[0].status != PathCheckResults.Status.Resulted)
                {

                    CheckPath();
                    yield return null;
                }
                resultList.Add(list[0]);
                list.RemoveAt(0);
                cleared = true;
            }
            else if (list.Count == 0)
            {
                yield return null;
            }
        }
    }

    void CheckPath()
    {
        // The callback writes into list[0]; this works because the coroutine removes the first
        // item only after it is Resulted. Any status other than Complete counts as no path.
        var callbackPathRequest = new System.Action<PathResult>(result => {
            if (result.status == Apex.PathFinding.PathingStatus.Complete)
            {
                list[0].havePath = true;
                list[0].status = PathCheckResults.Status.Resulted;
            }
            else {

                list[0].havePath = false;
                list[0].status = PathCheckResults.Status.Resulted;
            }
        });

        // Stops CheckPath, which is called every frame, from sending more than one request for the
        // same item.
        if (cleared)
        {
            var request = new CallbackPathRequest(callbackPathRequest)
            {
                from = list[0].startPos,
                to = list[0].endPos,
                requesterProperties = unit,
                pathFinderOptions = unit.pathFinderOptions
            };

            // add request to the queue and sit back while GameServices handles the rest.
            GameServices.pathService.QueueRequest(request);
            cleared = false;
        }
    }

    /// <summary>
    /// Asks the grid at _pos for the nearest walkable cell and returns that cell's position.
    /// </summary>
    public Vector3 FindNearestWalkable(Vector3 _pos) {
        Vector3 result = Vector3.zero;

        IGrid grid = GridManager.instance.GetGrid(_pos);
        Cell finalCell = grid.GetNearestWalkableCell(_pos, Vector3.zero, false, 5, unit);
        result = finalCell.position;

        return result;
    }
   
}

/// <summary>
/// One path query: its start and end, the Roombox that asked, and the result, with status going
/// from Queued to Resulted here.
/// </summary>
[System.Serializable]
public class PathCheckResults
{
    public enum Status
    {
        Queued,
        Resulted,
        ResultUsed
    }

    public Status status;

    public Roombox asker;

    public Vector3 startPos;
    public Vector3 endPos;

    public bool havePath;
}

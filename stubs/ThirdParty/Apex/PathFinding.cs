// Stand-in for Apex Path's path requests and path service: every queued request is answered Complete at the end of the frame.
using System;
using System.Collections.Generic;
using Apex.Units;
using UnityEngine;

namespace Apex.PathFinding
{
    public enum PathingStatus { Running, Complete, NoRouteExists, StartOutsideGrid, EndOutsideGrid, DestinationBlocked, Decayed, Failed }

    public interface IPathFinderOptions { }

    public class PathOptionsComponent : MonoBehaviour, IPathFinderOptions { }

    public interface IPathRequest
    {
        void Complete(PathResult result);
    }

    public class CallbackPathRequest : IPathRequest
    {
        readonly Action<PathResult> callback;

        public CallbackPathRequest(Action<PathResult> callback) { this.callback = callback; }

        public Vector3 from { get; set; }
        public Vector3 to { get; set; }
        public IUnitProperties requesterProperties { get; set; }
        public IPathFinderOptions pathFinderOptions { get; set; }
        public void Complete(PathResult result) => callback?.Invoke(result);
    }

    public class PathResult
    {
        public PathResult(PathingStatus status, IPathRequest originalRequest)
        {
            this.status = status;
            this.originalRequest = originalRequest;
        }

        public PathingStatus status { get; }
        public IPathRequest originalRequest { get; }
    }

    public interface IPathService
    {
        void QueueRequest(IPathRequest request);
    }

    public class PathService : IPathService
    {
        readonly List<IPathRequest> queued = new List<IPathRequest>();

        public void QueueRequest(IPathRequest request) => queued.Add(request);

        internal void AnswerQueued()
        {
            var batch = queued.ToArray();
            queued.Clear();
            // Answers every request Complete, with no path, whatever its from and to are; Apex
            // Path searches its grids and can answer NoRouteExists or another failure.
            foreach (var r in batch) r.Complete(new PathResult(PathingStatus.Complete, r));
        }
    }
}

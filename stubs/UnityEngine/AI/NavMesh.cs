// Stand-in for Unity's navigation: no baked mesh here, so paths are straight lines, every point is on the mesh,
// and NavMeshAgent moves straight toward its destination at its speed each frame.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }
    public enum ObstacleAvoidanceType { NoObstacleAvoidance = 0, LowQualityObstacleAvoidance = 1, MedQualityObstacleAvoidance = 2, GoodQualityObstacleAvoidance = 3, HighQualityObstacleAvoidance = 4 }
    public enum NavMeshObstacleShape { Capsule = 0, Box = 1 }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] cornerPoints = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
        public Vector3[] corners => (Vector3[])cornerPoints.Clone();
        public int GetCornersNonAlloc(Vector3[] results)
        {
            int n = Mathf.Min(results.Length, cornerPoints.Length);
            System.Array.Copy(cornerPoints, results, n);
            return n;
        }
        public void ClearCorners() { cornerPoints = new Vector3[0]; status = NavMeshPathStatus.PathInvalid; }
        internal void SetStraight(Vector3 from, Vector3 to) { cornerPoints = new[] { from, to }; status = NavMeshPathStatus.PathComplete; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            bool ok = maxDistance >= 0f;
            hit = new NavMeshHit { position = ok ? sourcePosition : Vector3.zero, normal = Vector3.up, distance = ok ? 0f : float.PositiveInfinity, mask = ok ? 1 : 0, hit = ok };
            return ok;
        }
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = 1, hit = true };
            return true;
        }
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.SetStraight(sourcePosition, targetPosition);
            return true;
        }
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = targetPosition, normal = Vector3.zero, distance = Vector3.Distance(sourcePosition, targetPosition), mask = 1, hit = false };
            return false;
        }
    }

    public sealed class NavMeshAgent : Behaviour
    {
        Vector3 target, simPos;
        bool pathSet, simSet;
        float remaining;

        // Where the agent is: the transform, or its own simulated position while updatePosition is off.
        Vector3 AgentPos => updatePosition || !simSet ? transform.position : simPos;

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public bool autoBraking { get; set; } = true;
        public bool autoRepath { get; set; } = true;
        public bool autoTraverseOffMeshLink { get; set; } = true;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool updateUpAxis { get; set; } = true;
        public bool isStopped { get; set; }
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public int avoidancePriority { get; set; } = 50;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float baseOffset { get; set; }
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public int agentTypeID { get; set; }
        public Vector3 velocity { get; set; }

        public bool isOnNavMesh => isActiveAndEnabled;
        public bool pathPending => false;
        public bool hasPath => pathSet;
        public bool isPathStale => false;
        public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;
        public Vector3 destination { get => pathSet ? target : AgentPos; set => SetDestination(value); }
        public Vector3 steeringTarget => pathSet ? target : AgentPos;
        public Vector3 nextPosition
        {
            get => AgentPos;
            set { if (updatePosition) transform.position = value; else { simPos = value; simSet = true; } }
        }
        public Vector3 desiredVelocity => pathSet && !isStopped ? (target - AgentPos).normalized * speed : Vector3.zero;
        public float remainingDistance => pathSet ? Vector3.Distance(AgentPos, target) : remaining;
        public NavMeshPath path
        {
            get { var p = new NavMeshPath(); if (pathSet) p.SetStraight(AgentPos, target); return p; }
            set => SetPath(value);
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            this.target = target;
            pathSet = true;
            remaining = Vector3.Distance(AgentPos, target);
            return true;
        }
        public bool SetPath(NavMeshPath path)
        {
            if (path == null || path.cornerPoints.Length == 0) { ResetPath(); return false; }
            return SetDestination(path.cornerPoints[path.cornerPoints.Length - 1]);
        }
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) => NavMesh.CalculatePath(AgentPos, targetPosition, areaMask, path);
        public void ResetPath() { pathSet = false; remaining = 0f; velocity = Vector3.zero; }
        public bool Warp(Vector3 newPosition) { ResetPath(); transform.position = simPos = newPosition; return true; }
        public void Move(Vector3 offset) => nextPosition = AgentPos + offset;
        public void Stop() => isStopped = true;
        public void Resume() => isStopped = false;

        void OnDisable() => ResetPath();

        void Update()
        {
            if (!pathSet) return;
            if (isStopped) { velocity = Vector3.zero; return; }
            Vector3 pos = AgentPos;
            Vector3 to = target - pos;
            float dist = to.magnitude;
            if (dist <= stoppingDistance) { Arrive(dist); return; }
            float step = Mathf.Min(speed * Time.deltaTime, dist);
            Vector3 move = dist > 0f ? to / dist * step : Vector3.zero;
            velocity = Time.deltaTime > 0f ? move / Time.deltaTime : Vector3.zero;
            nextPosition = pos + move;
            Vector3 flat = new Vector3(move.x, 0f, move.z);
            if (updateRotation && flat.sqrMagnitude > 1e-10f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * Time.deltaTime);
            float left = dist - step;
            if (left <= stoppingDistance || left <= 1e-5f) Arrive(left);
        }

        void Arrive(float left)
        {
            pathSet = false;
            remaining = left <= 1e-5f ? 0f : left;
            velocity = Vector3.zero;
        }
    }

    public sealed class NavMeshObstacle : Behaviour
    {
        public bool carving { get; set; }
        public bool carveOnlyStationary { get; set; } = true;
        public float carvingMoveThreshold { get; set; } = 0.1f;
        public float carvingTimeToStationary { get; set; } = 0.5f;
        public NavMeshObstacleShape shape { get; set; } = NavMeshObstacleShape.Box;
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public Vector3 velocity { get; set; }
    }
}

// Stand-in for Unity's navigation: no baked mesh here, so every point is on the mesh,
// and NavMeshAgent moves straight toward its destination at its speed each frame.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public sealed class NavMeshPath { }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // Returns the source point itself for any maxDistance of zero or more; Unity returns
            // the nearest point on the baked mesh, and false when none lies within maxDistance.
            bool ok = maxDistance >= 0f;
            hit = new NavMeshHit { position = ok ? sourcePosition : Vector3.zero, normal = Vector3.up, distance = ok ? 0f : float.PositiveInfinity, mask = ok ? 1 : 0, hit = ok };
            return ok;
        }
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            // Returns the source point at distance 0; Unity returns the nearest point on a mesh
            // boundary edge and its distance.
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = 1, hit = true };
            return true;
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
        public float stoppingDistance { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        public Vector3 velocity { get; set; }

        public Vector3 steeringTarget => pathSet ? target : AgentPos;
        public Vector3 nextPosition
        {
            get => AgentPos;
            set { if (updatePosition) transform.position = value; else { simPos = value; simSet = true; } }
        }
        public float remainingDistance => pathSet ? Vector3.Distance(AgentPos, target) : remaining;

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
        public void ResetPath() { pathSet = false; remaining = 0f; velocity = Vector3.zero; }
        public bool Warp(Vector3 newPosition) { ResetPath(); transform.position = simPos = newPosition; return true; }
        public void Move(Vector3 offset) => nextPosition = AgentPos + offset;
        public void Stop() => isStopped = true;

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
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }
}

// Stand-in for Apex Steering: SteerableUnitComponent moves the unit straight toward its MoveTo targets at the
// HumanoidSpeedComponent's preferred speed each frame and posts arrival (UnitNavigationEventMessage) on GameServices.messageBus.
// Stop halts movement until Resume (or a new MoveTo); Wait(seconds) halts it for that long, Wait() until Resume.
using System.Collections.Generic;
using Apex.Messages;
using Apex.Services;
using Apex.Steering.Components;
using UnityEngine;

namespace Apex.Steering
{
    public interface IMovable
    {
        UnitNavigationEventMessage.Event lastNavigationEvent { get; }
        void MoveTo(Vector3 position, bool append = false);
        void Stop();
        void Wait(float? seconds = null);
    }

    public class SteerableUnitComponent : MonoBehaviour, IMovable
    {
        readonly List<Vector3> waypoints = new List<Vector3>();
        bool stopped, waiting;
        float? waitLeft;

        public Vector3 actualVelocity { get; private set; }
        public UnitNavigationEventMessage.Event lastNavigationEvent { get; private set; }

        public void MoveTo(Vector3 position, bool append = false)
        {
            if (!append) waypoints.Clear();
            waypoints.Add(position);
            stopped = false;
            lastNavigationEvent = UnitNavigationEventMessage.Event.None;
        }

        public void Stop() { stopped = true; actualVelocity = Vector3.zero; }
        public void Wait(float? seconds = null) { waiting = true; waitLeft = seconds; actualVelocity = Vector3.zero; }
        public void Resume() { stopped = false; waiting = false; waitLeft = null; }

        void OnDisable() => actualVelocity = Vector3.zero;

        void Update()
        {
            actualVelocity = Vector3.zero;
            if (waiting && waitLeft.HasValue)
            {
                waitLeft -= Time.deltaTime;
                if (waitLeft <= 0f) { waiting = false; waitLeft = null; }
            }
            if (waypoints.Count == 0 || stopped || waiting) return;

            var speed = GetComponent<HumanoidSpeedComponent>();
            var steer = GetComponent<SteerForPathComponent>();
            float arrival = steer != null ? steer.arrivalDistance : SteerForPathComponent.defaultArrivalDistance;
            Vector3 from = transform.position, target = waypoints[0];
            // Moves straight at the next waypoint with no path search or avoidance, unlike Apex
            // Steering, which steers along a computed path; without a HumanoidSpeedComponent the
            // speed is 0 and the unit stays put.
            Vector3 to = Vector3.MoveTowards(from, target, (speed != null ? speed.preferredSpeed : 0f) * Time.deltaTime);
            transform.position = to;
            if (Time.deltaTime > 0f) actualVelocity = (to - from) / Time.deltaTime;
            var flat = new Vector3(to.x - from.x, 0f, to.z - from.z);
            if (flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
            if ((target - to).magnitude > arrival) return;

            waypoints.RemoveAt(0);
            lastNavigationEvent = waypoints.Count == 0 ? UnitNavigationEventMessage.Event.DestinationReached : UnitNavigationEventMessage.Event.WaypointReached;
            GameServices.messageBus.PostImmediate(new UnitNavigationEventMessage(gameObject, lastNavigationEvent) { destination = target });
        }
    }
}

namespace Apex.Steering.Components
{
    public class HumanoidSpeedComponent : MonoBehaviour
    {
        public float walkSpeed = 3f;
        float? preferred;

        public float preferredSpeed => preferred ?? walkSpeed;
        public void SetPreferredSpeed(float speed) => preferred = speed;
    }

    public class SteerForPathComponent : MonoBehaviour
    {
        internal const float defaultArrivalDistance = 0.2f;
        public float arrivalDistance = defaultArrivalDistance;
    }
}

// Stand-in for Apex Path's message bus (Apex.Services.GameServices.messageBus) and its unit navigation messages.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Apex.Messages
{
    public interface IHandleMessage<T>
    {
        void Handle(T message);
    }

    public class UnitNavigationEventMessage
    {
        public enum Event { None, WaypointReached, DestinationReached, StoppedNoRouteExists, StoppedDestinationBlocked, StoppedUnitOutsideGrid, StoppedRequestDecayed, Stuck }

        public UnitNavigationEventMessage(GameObject entity) { this.entity = entity; }
        public UnitNavigationEventMessage(GameObject entity, Event eventCode) { this.entity = entity; this.eventCode = eventCode; }

        public GameObject entity { get; set; }
        public Event eventCode { get; set; }
        public Vector3 destination { get; set; }
    }
}

namespace Apex.Services
{
    using Apex.Messages;

    public interface IMessageBus
    {
        void Subscribe<T>(IHandleMessage<T> subscriber);
        void Unsubscribe<T>(IHandleMessage<T> subscriber);
        void PostImmediate<T>(T message);
    }

    // PostImmediate delivers at once.
    public class BasicMessageBus : IMessageBus
    {
        readonly Dictionary<Type, List<object>> subscribers = new Dictionary<Type, List<object>>();

        public void Subscribe<T>(IHandleMessage<T> subscriber)
        {
            if (!subscribers.TryGetValue(typeof(T), out var list)) subscribers[typeof(T)] = list = new List<object>();
            if (!list.Contains(subscriber)) list.Add(subscriber);
        }

        public void Unsubscribe<T>(IHandleMessage<T> subscriber)
        {
            if (subscribers.TryGetValue(typeof(T), out var list)) list.Remove(subscriber);
        }

        public void PostImmediate<T>(T message)
        {
            if (!subscribers.TryGetValue(typeof(T), out var list)) return;
            foreach (IHandleMessage<T> s in list.ToArray())
                if (list.Contains(s)) s.Handle(message);
        }
    }
}

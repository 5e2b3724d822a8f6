// Stand-in for MoreMountains' Tools and Feedbacks: the event manager, the state machine and a
// feedback player that plays nothing but says that it played.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.Tools
{
    public interface MMEventListener<T>
    {
        void OnMMEvent(T eventType);
    }

    public static class MMEventManager
    {
        private static readonly Dictionary<Type, List<object>> listeners = new Dictionary<Type, List<object>>();

        public static void TriggerEvent<T>(T newEvent) where T : struct
        {
            if (listeners.TryGetValue(typeof(T), out List<object> list))
            {
                foreach (object listener in list.ToArray())
                {
                    ((MMEventListener<T>)listener).OnMMEvent(newEvent);
                }
            }
        }

        internal static List<object> For(Type type)
        {
            if (!listeners.TryGetValue(type, out List<object> list))
            {
                listeners[type] = list = new List<object>();
            }
            return list;
        }
    }

    public static class MMEventListening
    {
        public static void MMEventStartListening<T>(this MMEventListener<T> caller) where T : struct
        {
            if (!MMEventManager.For(typeof(T)).Contains(caller))
            {
                MMEventManager.For(typeof(T)).Add(caller);
            }
        }

        public static void MMEventStopListening<T>(this MMEventListener<T> caller) where T : struct =>
            MMEventManager.For(typeof(T)).Remove(caller);
    }

    public struct MMStateChangeEvent<T> where T : struct
    {
        public T NewState;
    }

    public class MMStateMachine<T> where T : struct
    {
        private readonly bool triggerEvents;

        public MMStateMachine(GameObject target, bool triggerEvents)
        {
            this.triggerEvents = triggerEvents;
        }

        public T CurrentState { get; private set; }

        public void ChangeState(T newState)
        {
            CurrentState = newState;
            if (triggerEvents)
            {
                MMEventManager.TriggerEvent(new MMStateChangeEvent<T> { NewState = newState });
            }
        }
    }
}

namespace MoreMountains.Feedbacks
{
    public class MMF_Player : MonoBehaviour
    {
        public void PlayFeedbacks() => Debug.Log(name + ": feedbacks played");
    }
}

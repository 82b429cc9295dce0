// Stand-in for UnityEngine.EventSystems: the EventTrigger component and its event data; the host
// fires its entries when it clicks or presses the object.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
    }

    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4 }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        /// <summary>Runs the entries of that event type, as the event system does.</summary>
        public void Fire(EventTriggerType type, BaseEventData data)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == type) entry.callback.Invoke(data);
            }
        }
    }
}

// Stand-in for UnityEngine.EventSystems: UIBehaviour, EventSystem, event data and EventTrigger; pointer events come from the command stream.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }

        /// <summary>
        /// Here this is a plain stored value, while in Unity it reads and sets the event system's
        /// selected object.
        /// </summary>
        public GameObject selectedObject { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public GameObject pointerEnter { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem _current;

        public static EventSystem current
        {
            get { return _current ? _current : null; }
            set { _current = value; }
        }

        protected virtual void OnEnable()
        {
            // The last enabled system becomes current and stays current after it is disabled,
            // while Unity keeps the first enabled one current and drops a disabled one.
            _current = this;
        }

        /// <summary>True while the pointer rests on a UI object that a command named.</summary>
        public bool IsPointerOverGameObject()
        {
            return Pointers.Over && Pointers.Over.activeInHierarchy && Pointers.Over.transform is RectTransform;
        }
    }

    public enum EventTriggerType
    {
        PointerEnter,
        PointerExit,
        PointerDown,
        PointerUp,
        PointerClick
    }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
            /// <summary>Set by a prefab's file: the entry sends this message to the trigger's object, as a persistent call to GameObject.SendMessage does.</summary>
            internal string Message;
        }

        [SerializeField] private List<Entry> m_Delegates;

        public List<Entry> triggers
        {
            get { return m_Delegates ?? (m_Delegates = new List<Entry>()); }
            set { m_Delegates = value; }
        }

        internal bool Raise(EventTriggerType id, BaseEventData data)
        {
            bool any = false;
            foreach (Entry e in triggers.ToArray())
            {
                if (e.eventID == id && e.Message != null)
                {
                    any = true;
                    gameObject.SendMessage(e.Message);
                }
                if (e.eventID == id && e.callback != null)
                {
                    any = true;
                    e.callback.Invoke(data);
                }
            }
            return any;
        }
    }
}

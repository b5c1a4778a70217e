// Stand-in's own: a pointer click, enter, exit and drag named by the command stream, delivered as Unity's event system delivers them.
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    internal static class Pointers
    {
        internal static GameObject Over;

        private static PointerEventData Data(GameObject target)
        {
            return new PointerEventData(EventSystem.current) { position = Input.mousePosition, pointerEnter = target, selectedObject = target };
        }

        /// <summary>A UI object under a canvas group that blocks no raycasts does not take the pointer.</summary>
        private static bool TakesPointer(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.gameObject._components.OfType<CanvasGroup>().FirstOrDefault();
                if (g != null && g.enabled && !g.blocksRaycasts)
                    return false;
                if (g != null && g.ignoreParentGroups)
                    break;
            }
            return true;
        }

        /// <summary>The click goes to the nearest object up the hierarchy that handles it.</summary>
        internal static void Click(GameObject target)
        {
            if (!TakesPointer(target))
            {
                System.Console.WriteLine("click: " + target.name + " takes no pointer now");
                return;
            }
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                GameObject go = t.gameObject;
                EventTrigger trigger = go._components.OfType<EventTrigger>().FirstOrDefault();
                if (trigger != null && trigger.enabled)
                {
                    bool down = trigger.Raise(EventTriggerType.PointerDown, Data(target));
                    bool up = trigger.Raise(EventTriggerType.PointerUp, Data(target));
                    if (trigger.Raise(EventTriggerType.PointerClick, Data(target)) || down || up)
                        return;
                }
                Selectable s = go._components.OfType<Selectable>().FirstOrDefault(c => c is Button || c is Toggle);
                if (s == null)
                    continue;
                if (!s.IsInteractable())
                {
                    System.Console.WriteLine("click: " + go.name + " is not interactable");
                    return;
                }
                if (s is Button b)
                    b.onClick.Invoke();
                else if (s is Toggle toggle)
                    toggle.isOn = !toggle.isOn;
                return;
            }
        }

        internal static void Enter(GameObject target)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
                t.gameObject._components.OfType<EventTrigger>().FirstOrDefault(e => e.enabled)?.Raise(EventTriggerType.PointerEnter, Data(target));
        }

        internal static void Exit(GameObject target)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
                t.gameObject._components.OfType<EventTrigger>().FirstOrDefault(e => e.enabled)?.Raise(EventTriggerType.PointerExit, Data(target));
        }

        /// <summary>The handle of a scrollbar (0 to 1) or slider (its own range) dragged to that value.</summary>
        internal static bool Drag(GameObject target, float value)
        {
            Selectable s = target._components.OfType<Selectable>().FirstOrDefault(c => c is Scrollbar || c is Slider);
            if (s == null)
                return false;
            Over = target;
            // Only the value is set, so EventTrigger drag entries on the object or its parents are
            // not raised, unlike a real drag in Unity, which sends BeginDrag, Drag and EndDrag to
            // them.
            if (!s.IsInteractable() || !TakesPointer(target))
                System.Console.WriteLine("drag: " + target.name + " is not interactable");
            else if (s is Scrollbar bar)
                bar.value = value;
            else
                ((Slider)s).value = value;
            return true;
        }

        internal static bool Type(GameObject target, string text)
        {
            InputField field = target._components.OfType<InputField>().FirstOrDefault();
            if (field == null)
                return false;
            Over = target;
            field.text = text;
            field.onEndEdit.Invoke(field.text);
            return true;
        }
    }
}

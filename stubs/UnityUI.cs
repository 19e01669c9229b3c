// Stand-in for Unity's UI and EventSystems (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems):
// plain components that hold what the game sets; no rendering. Buttons keep their inspector bindings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class GraphicRaycaster : Behaviour { }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        internal class PersistentCall
        {
            public Object target;
            public string method;
            public string arg;
        }

        public class ButtonClickedEvent
        {
            internal List<PersistentCall> persistent = new List<PersistentCall>();
            List<Events.UnityAction> listeners = new List<Events.UnityAction>();

            public void AddListener(Events.UnityAction call) { listeners.Add(call); }

            public void Invoke()
            {
                foreach (PersistentCall p in persistent.ToArray())
                {
                    if (p.target == null) continue;
                    MethodInfo m = p.target.GetType().GetMethod(p.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    ParameterInfo[] ps = m.GetParameters();
                    // This stub stores each argument as text and converts it with the invariant
                    // culture to the method's first parameter type, unlike Unity, which keeps
                    // persistent arguments already typed.
                    Engine.Guard(() => m.Invoke(p.target, ps.Length == 0 ? null : new[] { Convert.ChangeType(p.arg, ps[0].ParameterType, CultureInfo.InvariantCulture) }));
                }
                foreach (Events.UnityAction a in listeners.ToArray()) Engine.Guard(() => a());
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }

    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}

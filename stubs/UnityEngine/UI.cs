// Stand-in for the Unity engine (not Unity's code): UI components, events and pointer clicks.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// Listeners are kept as delegates; a copy made by Instantiate calls the copy's handlers.
    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> Calls = new List<Delegate>();

        internal UnityEventBase CopyFor(Dictionary<object, object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            // Runtime listeners from AddListener are copied here, unlike Unity, whose Instantiate
            // keeps only persistent listeners.
            foreach (Delegate d in Calls)
            {
                copy.Calls.Add(d.Target != null && map.TryGetValue(d.Target, out object target) ? Delegate.CreateDelegate(d.GetType(), target, d.Method) : d);
            }
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Calls.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in Calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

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

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
        public Image image => GetComponent<Image>();
    }

    public class Slider : Behaviour
    {
        float _Value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get => _Value;
            set
            {
                // Unity clamps the new value to the slider's range first; this stub stores any
                // float unchanged.
                if (_Value == value) return;
                _Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public Vector2 position;
        public Camera pressEventCamera;
    }
}

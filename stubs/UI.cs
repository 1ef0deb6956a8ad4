// Stand-in for the Unity engine's UI, events and TextMeshPro: only the members that src/ calls.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Toggle : Component
    {
        /// <summary>
        /// Setting isOn only stores the flag; Unity's Toggle also raises its onValueChanged event.
        /// </summary>
        public bool isOn;
    }
}

namespace TMPro
{
    public class TextMeshPro : Component
    {
        public string text;
    }
}

// Stands in for UnityEngine.UI: Graphic, Image, Button with its onClick event, HorizontalLayoutGroup.
// Nothing is drawn; Host.Tap presses buttons and Host.Screen shows them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;
        /// <summary>
        /// Each Graphic gets a new Material of its own here. In Unity, a Graphic with no material
        /// set falls back to one shared default UI material.
        /// </summary>
        public Material material = new Material { name = "Default UI Material" };
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        [Serializable]
        public class ButtonClickedEvent
        {
            [NonSerialized] readonly List<UnityAction> m_Listeners = new List<UnityAction>();
            public void AddListener(UnityAction call) => m_Listeners.Add(call);
            public void RemoveListener(UnityAction call) => m_Listeners.Remove(call);
            public void RemoveAllListeners() => m_Listeners.Clear();
            public void Invoke()
            {
                foreach (var call in m_Listeners.ToArray()) call();
            }
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;
        public Graphic targetGraphic;
    }

    public class HorizontalLayoutGroup : Behaviour { }
}

// Stand-in for Unity's UI, event system and TextMeshPro (not their code).
using System;
using System.Linq;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public float fillAmount = 1f;
        public Sprite sprite;
    }

    public class Button : Component
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            Action listeners;
            public void AddListener(Action call) => listeners += call;
            public void Invoke() => listeners?.Invoke(); // (host) a click
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Component
    {
        public bool pointerOverUI; // (host) the pointer is over a UI element

        public static EventSystem current => Host.Live<EventSystem>().FirstOrDefault();
        public bool IsPointerOverGameObject() => pointerOverUI;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}

// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.SceneManagement), for running the scripts outside Unity.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // Listeners added here are runtime ones: as in Unity, Instantiate gives the copy an event without them.
    [System.Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> calls = new();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour { public Color color = new(1f, 1f, 1f, 1f); }
    public class Image : Graphic { }
    public class Text : Graphic { public string text; }
    public class RawImage : Graphic { public Texture texture; }
    public class Selectable : Behaviour { public bool interactable = true; }

    public class Button : Selectable
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; private set; } = new();
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        static EventSystem s_Current;

        // The live one in the scene; made as a scene object on first use when the scene has none.
        public static EventSystem current
        {
            get
            {
                if (s_Current == null) s_Current = FindObjectOfType<EventSystem>();
                if (s_Current == null) s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
        }

        public GameObject currentSelectedGameObject { get; set; }

        void OnEnable() { s_Current = this; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}

namespace UnityEngine
{
    public static partial class Host
    {
        // A click on a UI button: it becomes the selected object, then, when interactable, its onClick runs.
        public static void ClickButton(UnityEngine.UI.Button b)
        {
            EventSystem.current.currentSelectedGameObject = b.gameObject;
            if (b.interactable) b.onClick.Invoke();
        }
    }
}

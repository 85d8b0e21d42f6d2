// Stand-in of the Unity engine's UI, events, sprite atlas and scene management (no Unity exists
// on these machines): only the members that the game's scripts call, and nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var listener in listeners.ToList())
            {
                listener();
            }
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var listener in listeners.ToList())
            {
                listener(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = new Color(1, 1, 1);

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Graphic
    {
        public string text = "";

        /// <summary>A stand-in measure: 20 units a character.</summary>
        public float preferredWidth => text.Length * 20f;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class InputField : Behaviour
    {
        string value = "";
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();

        /// <summary>Setting the text fires onValueChanged, as typing does.</summary>
        public string text
        {
            get => value;
            set
            {
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight = 0.5f;
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        /// <summary>Filled by the scene.</summary>
        public readonly List<Sprite> sprites = new List<Sprite>();

        public Sprite GetSprite(string name) => sprites.FirstOrDefault(s => s.name == name);
    }
}

namespace UnityEngine.SceneManagement
{
    // Only so that the scripts' using lines compile: one scene, never loaded again.
    public static class SceneManager
    {
    }
}

// Stand-in for the game engine's UI and 2D display components, and its events. Written from
// the callers in src/.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public enum TextAnchor { UpperLeft, UpperCenter }

    // A blank placeholder picture: only its name.
    public class Sprite : Object
    {
        /// <summary>
        /// Unity's Sprite has no public constructor.
        /// </summary>
        public Sprite(string name) { this.name = name; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public class CanvasGroup : Behaviour
    {
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.Sprites
{
    // Only here so that the namespace exists for a using.
    static class DataUtility { }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        readonly ButtonClickedEvent clicked = new ButtonClickedEvent();
        public bool interactable = true;
        public ButtonClickedEvent onClick { get { return clicked; } }
    }

    public class Slider : Behaviour
    {
        public class SliderEvent : UnityEvent<float> { }
        readonly SliderEvent changed = new SliderEvent();
        float current;
        public SliderEvent onValueChanged { get { return changed; } }

        // Held between 0 and 1; fires onValueChanged only when the value changes.
        public float value
        {
            get { return current; }
            // This always clamps to 0..1; Unity clamps to the slider's minValue and maxValue.
            set { value = Mathf.Clamp(value, 0f, 1f); if (current == value) return; current = value; changed.Invoke(value); }
        }
    }

    public class ContentSizeFitter : Behaviour
    {
        public const float lineHeight = 40f;

        // Sets the height from the number of lines of the text on the same object.
        public void SetLayoutVertical()
        {
            Text text = GetComponent<Text>();
            int lines = text == null ? 0 : text.text.Split('\n').Length;
            RectTransform rect = (RectTransform)transform;
            // Unity uses the text's preferred height, not lines times 40.
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, lines * lineHeight);
        }
    }
}

// Stand-in for the Unity engine (not Unity's code): the UI parts the game builds in code
// (canvas, rect transforms, text, image, button) and the pointer events the host sends them.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition;

        // The rect this one is laid out in; none for a canvas, which fills the screen.
        RectTransform Container => GetComponent<Canvas>() != null ? null : parent as RectTransform;

        /// <summary>Where the pivot stands on the screen.</summary>
        internal Vector2 ScreenPivot()
        {
            RectTransform p = Container;
            if (p is null) return Scale(new Vector2(Screen.width, Screen.height), pivot);
            Vector2 size = p.ScreenSize(), corner = p.ScreenPivot() - Scale(size, p.pivot);
            return corner + Scale(size, anchorMin + Scale(anchorMax - anchorMin, pivot)) + anchoredPosition;
        }

        Vector2 ScreenSize()
            => Container is RectTransform p ? Scale(p.ScreenSize(), anchorMax - anchorMin) + sizeDelta : new Vector2(Screen.width, Screen.height);

        static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
    }

    public static class RectTransformUtility
    {
        /// <summary>For an overlay canvas (cam null): the point relative to the rect's pivot on the screen.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - rect.ScreenPivot();
            return true;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => listeners.ForEach(l => l());
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic { }

    public class Text : Graphic
    {
        public string text;
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public Font font;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
    }

    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData) => onClick.Invoke();

        public class ButtonClickedEvent : UnityEvent { }
    }
}

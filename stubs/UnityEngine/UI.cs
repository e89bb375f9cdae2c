// Stand-in for Unity's UI, event system and events (not the engine): graphics keep their state,
// a button's click invokes its event, and the event system lists the graphics under a point.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public bool interactable = true;
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => m_OnClick;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && enabled)
                m_OnClick.Invoke();
        }

        public class ButtonClickedEvent : UnityEvent { }
    }

    public class Slider : MonoBehaviour
    {
        [SerializeField] float m_Value;
        /// <summary>
        /// Clamps to 0..1 here; Unity clamps to minValue and maxValue and raises onValueChanged
        /// when the value changes.
        /// </summary>
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }

    public class Shadow : Behaviour
    {
        public Vector2 effectDistance = new Vector2(1, -1);
    }

    public class Outline : Shadow { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;

        void Awake() { current = this; }

        /// <summary>Every active graphic whose rectangle (position and size on the screen) holds the point.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Hits are appended in FindObjectsOfType order; Unity clears the list first and sorts
            // the hits.
            foreach (UI.Graphic g in FindObjectsOfType<UI.Graphic>())
            {
                var rect = (RectTransform)g.transform;
                Vector3 size = Vector3.Scale(rect.sizeDelta, rect.lossyScale) * 0.5f, d = (Vector3)eventData.position - rect.position;
                if (g.enabled && Mathf.Abs(d.x) <= Mathf.Abs(size.x) && Mathf.Abs(d.y) <= Mathf.Abs(size.y))
                    raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
            }
        }
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}

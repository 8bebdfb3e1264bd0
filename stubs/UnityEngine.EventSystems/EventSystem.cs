// Stand-in for UnityEngine.EventSystems: the event system, pointer event data and the handler interfaces.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        public static EventSystem current
        {
            // The last enabled event system is current here, while Unity returns the first one in
            // its list.
            get { return s_Systems.Count > 0 ? s_Systems[s_Systems.Count - 1] : null; }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// Only stores the object; Unity also sends deselect and select events to the old and new
        /// selections.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        // Nothing is drawn, so no UI element lies under the pointer.
        public bool IsPointerOverGameObject()
        {
            return false;
        }

        private void OnEnable()
        {
            s_Systems.Add(this);
        }

        // The input module's part: a press, drag and release of the mouse go to the handlers of the
        // topmost UI graphic under the pointer (or of its nearest parent that has them).
        private GameObject _pressed;
        private bool _dragging;
        private Vector2 _pressPosition;

        private void Update()
        {
            Vector2 p = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                _pressed = HitUnder(p);
                _dragging = false;
                _pressPosition = p;
                Send<IPointerDownHandler>(p, h => h.OnPointerDown);
            }
            else if (Input.GetMouseButton(0) && _pressed != null)
            {
                if (!_dragging && (p - _pressPosition).magnitude >= 10f)
                {
                    _dragging = true;
                    Send<IBeginDragHandler>(p, h => h.OnBeginDrag);
                }
                if (_dragging)
                {
                    Send<IDragHandler>(p, h => h.OnDrag);
                }
            }
            // A release with no drag raises nothing here, while Unity's input module also sends
            // pointer-up and click events.
            if (Input.GetMouseButtonUp(0) && _pressed != null)
            {
                if (_dragging)
                {
                    Send<IEndDragHandler>(p, h => h.OnEndDrag);
                }
                _pressed = null;
            }
        }

        private void Send<T>(Vector2 p, System.Func<T, System.Action<PointerEventData>> handler) where T : class, IEventSystemHandler
        {
            for (Transform t = _pressed != null ? _pressed.transform : null; t != null; t = t.parent)
            {
                T h = t.GetComponent<T>();
                if (h != null && ((Behaviour)(object)h).isActiveAndEnabled)
                {
                    handler(h)(new PointerEventData(this) { position = p, pressPosition = _pressPosition });
                    return;
                }
            }
        }

        // The last drawn of the active UI graphics whose rect holds the point (hierarchy order).
        private static GameObject HitUnder(Vector2 p)
        {
            GameObject top = null;
            List<int> topKey = null;
            Vector3[] c = new Vector3[4];
            foreach (UI.Graphic g in FindObjectsOfType<UI.Graphic>())
            {
                if (!g.isActiveAndEnabled || !(g.transform is RectTransform rt))
                {
                    continue;
                }
                rt.GetWorldCorners(c);
                if (p.x < System.Math.Min(c[0].x, c[2].x) || p.x > System.Math.Max(c[0].x, c[2].x) || p.y < System.Math.Min(c[0].y, c[2].y) || p.y > System.Math.Max(c[0].y, c[2].y))
                {
                    continue;
                }
                List<int> key = new List<int>();
                for (Transform t = g.transform; t != null; t = t.parent)
                {
                    key.Insert(0, t.parent != null ? t.GetSiblingIndex() : -t.gameObject.GetInstanceID());
                }
                if (topKey == null || Compare(key, topKey) > 0)
                {
                    top = g.gameObject;
                    topKey = key;
                }
            }
            return top;
        }

        private static int Compare(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++)
            {
                if (a[i] != b[i])
                {
                    return a[i].CompareTo(b[i]);
                }
            }
            return a.Count.CompareTo(b.Count);
        }

        private void OnDisable()
        {
            s_Systems.Remove(this);
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system passed in is not kept here, unlike Unity, where the event data holds
        /// it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        /// <summary>
        /// Never set by Send here, unlike Unity, which fills in the pointer's movement.
        /// </summary>
        public Vector2 delta;
        public Vector2 pressPosition;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

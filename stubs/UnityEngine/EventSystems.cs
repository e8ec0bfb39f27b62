// Stand-in for Unity's UnityEngine.EventSystems: the uGUI behaviour bases, pointer event data and the drag handler interfaces.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
    }

    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
    }

    /// <summary>
    /// Only position and delta are kept here, while Unity's PointerEventData also carries the
    /// pressed button, press position and raycast results.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }

        public Vector2 delta { get; set; }
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.EventSystems
{
    using System.Linq;

    /// <summary>
    /// The event system's pointer drags: a press on a live drag handler's rectangle begins a drag
    /// on the first move, each move drags, and the release ends it.
    /// </summary>
    internal static class PointerDrags
    {
        static MonoBehaviour target;
        static bool dragging;
        static Vector2 last;

        internal static void Process()
        {
            Vector2 pos = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                target = Player.Objects.Where(o => o.activeInHierarchy)
                    .SelectMany(o => o.components.OfType<MonoBehaviour>())
                    .LastOrDefault(b => b is IDragHandler && RectTransformUtility.RectangleContainsScreenPoint((RectTransform)b.transform, pos, null));
                dragging = false;
            }
            else if (target != null && Input.GetMouseButton(0) && pos != last)
            {
                // A drag begins on any move while the button is held, whereas Unity waits until
                // the pointer passes the event system's drag threshold, ten pixels by default.
                if (!dragging)
                {
                    dragging = true;
                    (target as IBeginDragHandler)?.OnBeginDrag(new PointerEventData { position = last });
                }
                ((IDragHandler)target).OnDrag(new PointerEventData { position = pos, delta = pos - last });
            }
            else if (target != null && Input.GetMouseButtonUp(0))
            {
                if (dragging)
                {
                    (target as IEndDragHandler)?.OnEndDrag(new PointerEventData { position = pos, delta = pos - last });
                }
                target = null;
            }
            last = pos;
        }
    }
}

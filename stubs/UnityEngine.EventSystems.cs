// Stand-in for Unity's event system (UnityEngine.EventSystems) and the touch screen: TouchInput.Tap and
// TouchInput.Drag raycast the Images under the finger and send the pointer events as a touch screen does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public GameObject pointerDrag;
    }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler { void OnDrop(PointerEventData eventData); }

    public static class TouchInput
    {
        const int drag_steps = 6;
        static List<GameObject> entered = new List<GameObject>();

        public static void Tap(Vector2 point)
        {
            // Only enter, click and exit are sent, whereas Unity's event system also sends
            // pointer-down and pointer-up around a click.
            PointerEventData data = press(point);
            send<IPointerClickHandler>(handler<IPointerClickHandler>(entered.FirstOrDefault()), h => h.OnPointerClick(data));
            hover(null, data);
        }

        public static void Drag(Vector2 from, Vector2 to) => Drag(from, () => to);

        // A finger put down at from, moved in a few steps (a frame each) and lifted at to, which it follows if it moves.
        public static void Drag(Vector2 from, Func<Vector2> to)
        {
            PointerEventData data = press(from);
            data.pointerDrag = handler<IDragHandler>(entered.FirstOrDefault());
            // The drag begins at once, even for a zero-length move, whereas Unity's begins only
            // after the pointer passes EventSystem.pixelDragThreshold.
            if (data.pointerDrag != null)
            {
                send<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
                for (int i = 1; i <= drag_steps; i++)
                {
                    move(from + (to() - from) * ((float)i / drag_steps), data);
                    send<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
                    Engine.Frame();
                }
                send<IDropHandler>(handler<IDropHandler>(entered.FirstOrDefault()), h => h.OnDrop(data));
                send<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
            }
            hover(null, data);
        }

        static PointerEventData press(Vector2 point)
        {
            PointerEventData data = new PointerEventData();
            move(point, data);
            return data;
        }

        static void move(Vector2 point, PointerEventData data)
        {
            data.position = point;
            Input.mousePosition = point;
            hover(raycast(point), data);
        }

        // Exits what the finger left and enters what is now under it: the hit and its ancestors.
        static void hover(GameObject hit, PointerEventData data)
        {
            List<GameObject> now = new List<GameObject>();
            for (Transform t = hit ? hit.transform : null; t != null; t = t.parent)
                now.Add(t.gameObject);
            foreach (GameObject go in entered.Except(now).ToArray())
                send<IPointerExitHandler>(go, h => h.OnPointerExit(data));
            List<GameObject> before = entered;
            entered = now;
            foreach (GameObject go in now.Except(before).ToArray())
                send<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
        }

        static GameObject raycast(Vector2 point)
        {
            GameObject hit = null;
            foreach (GameObject root in Engine.objects.Where(o => o.transform.parent == null).ToArray())
                visit(root.transform, point, ref hit);
            return hit;
        }

        // The last Image in hierarchy order is on top.
        static void visit(Transform t, Vector2 point, ref GameObject hit)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (!t.gameObject.activeSelf || (group && !group.blocksRaycasts))
                return;
            Image image = t.GetComponent<Image>();
            // The hit box is sizeDelta times lossyScale, centred on position, ignoring pivot,
            // anchors and rotation; Unity's raycaster tests the RectTransform's actual rect on
            // screen.
            Vector3 size = Vector3.Scale(((RectTransform)t).sizeDelta, t.lossyScale), p = t.position;
            if (image && image.enabled && Math.Abs(point.x - p.x) <= size.x / 2 && Math.Abs(point.y - p.y) <= size.y / 2)
                hit = t.gameObject;
            foreach (Transform child in t.children.ToArray())
                visit(child, point, ref hit);
        }

        static bool live<T>(Component c) => c is T && (!(c is Behaviour b) || b.enabled);

        static GameObject handler<T>(GameObject go)
        {
            for (Transform t = go ? go.transform : null; t != null; t = t.parent)
                if (t.gameObject.components.Any(live<T>))
                    return t.gameObject;
            return null;
        }

        // Handlers run only on enabled components; an exception is logged and the rest goes on, as in Unity.
        static void send<T>(GameObject go, Action<T> action)
        {
            if (!go)
                return;
            foreach (Component c in go.components.Where(live<T>).ToArray())
            {
                try
                {
                    action((T)(object)c);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }
    }
}

/*
 * Makes a container a drop target for dragged tiles. Entering it points the tile's
 * placeholder_parent here, so Draggable.OnDrag moves the gap into it. Leaving restores the gap to
 * the tile's own container. Dropping here makes this container the tile's return parent.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DropZone : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hovering without a drag does nothing.
        if (eventData.pointerDrag == null)
            return;

        //Check to see if the object being dragged and the placeholder has the draggable script
        Draggable drag_object = eventData.pointerDrag.GetComponent<Draggable>();
        if (drag_object == null)
            return;

        drag_object.placeholder_parent = this.transform;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (eventData.pointerDrag == null)
            return;

        Draggable drag_object = eventData.pointerDrag.GetComponent<Draggable>();
        // Resets only if this zone is the current target, so leaving one zone never undoes
        // entering another.
        if (drag_object != null && drag_object.placeholder_parent == this.transform)
        {
            drag_object.placeholder_parent = drag_object.parent_to_return_to;
        }
    }

    public void OnDrop(PointerEventData eventData)
    {
        Draggable drag_object = eventData.pointerDrag.GetComponent<Draggable>();
        if (drag_object == null)
            return;
        drag_object.parent_to_return_to = this.transform;
    }
}

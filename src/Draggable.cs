/*
 * Lets the player pick a domino tile out of a layout row by click or drag, and place it on a board
 * center. While a tile is lifted, an empty placeholder object keeps its slot in the row, and the
 * tile moves up to the row's parent. Selection state is shared through the Game component:
 * isHoldDomino and holded_domino_object refer to one click-selected tile. Before doing their own
 * work, the click and drag handlers put a held tile back into its placeholder's slot. A drag runs
 * OnBeginDrag, then OnDrag on every move, then OnEndDrag. On release, the tile returns to the row
 * or is dropped on the area that dont_show_available_areas reports.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Draggable : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Container the tile is put back into on release. It is set to the row the tile was lifted
    /// from, and DropZone.OnDrop can replace it. check_in uses its rect as the hand area.
    /// </summary>
    public Transform parent_to_return_to;
    /// <summary>
    /// Container the placeholder is moved into during OnDrag. It starts equal to
    /// parent_to_return_to and is switched by DropZone pointer enter and exit.
    /// </summary>
    public Transform placeholder_parent;

    /// <summary>
    /// Empty object with a LayoutElement that fills the tile's slot while it is lifted. Its sibling
    /// index is where the tile goes back.
    /// </summary>
    public GameObject placeholder;

    private Game game;

    /// <summary>
    /// Recomputed on every OnDrag that has the pointer inside the hand area. oldSiblingIndex starts
    /// at -1, so the first computed index always counts as a change.
    /// </summary>
    private int newSiblingIndex;
    private int oldSiblingIndex = -1;

    /// <summary>
    /// Size used for the placeholder's LayoutElement and as the tween target for the lifted tile's
    /// sizeDelta (123.04 × 264).
    /// </summary>
    private float preferredWidth = 123.04f;
    private float preferredHeight = 264f;

    private void Awake()
    {
        // Looks up the object tagged "game" only if no Game was assigned.
        if (game == null)
            game = GameObject.FindGameObjectWithTag("game").GetComponent<Game>();
    }

    public void OnPointerClick(PointerEventData pointerEventData)
    {
        // A tile whose Domino is marked used ignores clicks. Objects without a Domino component go
        // on.
        if (GetComponent<Domino>() && GetComponent<Domino>().isUsed)
            return;

        //Click  
        game.isLocked = true;
        game.isHold = true;
        // Taken when no tile is held, or when the clicked object is itself a row tile (it has a
        // LayoutElement). Otherwise the click is on a target while a tile is held.
        if (!game.isHoldDomino || GetComponent<LayoutElement>())
        {
            game.audio_source.PlayOneShot(
                game.tile_choose_sound
                , 0.7f
            );
            // The previously held tile goes back first. It is reparented, given its placeholder's
            // index, untinted and rescaled to 1, and then its placeholder is destroyed. Clicking
            // the held tile again restores it and then lifts it again.
            if (game.isHoldDomino)
            {
                game.holded_domino_object.transform.SetParent(game.holded_domino_object.GetComponent<Draggable>()
                    .parent_to_return_to);
                game.holded_domino_object.transform.SetSiblingIndex(game.holded_domino_object.GetComponent<Draggable>()
                    .placeholder.transform
                    .GetSiblingIndex());
                game.holded_domino_object.GetComponent<Image>().color = new Color(1, 1, 1);
                game.holded_domino_object.transform
                    .GetComponent<RectTransform>()
                    .DOScale(new Vector3(1f, 1f, 1f), 0.2f);
                // A third child, if present, is resized together with the tile. Here it is tweened
                // to the clicked object's current sizeDelta.
                if (game.holded_domino_object.transform.childCount == 3)
                {
                    var domino_child = game.holded_domino_object.transform.GetChild(2);

                    domino_child.GetComponent<RectTransform>()
                        .DOSizeDelta(transform.GetComponent<RectTransform>()
                            .sizeDelta, 0.2f);
                }

                Destroy(game.holded_domino_object.GetComponent<Draggable>().placeholder);
            }
            // Only objects with a LayoutElement are lifted.
            if (GetComponent<LayoutElement>())
            {
                // Create a new element to hold current position
                placeholder = new GameObject();
                placeholder.transform.SetParent(this.transform.parent);

                var le = placeholder.AddComponent<LayoutElement>();
                le.preferredWidth = preferredWidth;
                le.preferredHeight = preferredHeight;
                le.flexibleWidth = 0;
                le.flexibleHeight = 0;
                //Change size
                transform.GetComponent<RectTransform>()
                    .DOSizeDelta(new Vector2(le.preferredWidth, le.preferredHeight), 0.2f);
                // The selected tile grows to 1.25 scale and gets a green tint. Both are reset when
                // it is released.
                transform.GetComponent<RectTransform>()
                    .DOScale(new Vector3(1.25f, 1.25f, 1.25f), 0.2f);

                GetComponent<Image>().color = new Color(168 / 255f, 255 / 255f, 152 / 255f);
                if (transform.childCount == 3)
                {
                    var domino_child = transform.GetChild(2);
                    domino_child.GetComponent<RectTransform>()
                        .DOSizeDelta(new Vector2(le.preferredWidth, le.preferredHeight), 0.2f);
                }

                // The placeholder takes the tile's index before the tile leaves, so the row keeps
                // a gap at the same position.
                placeholder.transform.SetSiblingIndex(this.transform.GetSiblingIndex());

                parent_to_return_to = this.transform.parent;
                placeholder_parent = parent_to_return_to;
                // Reparenting to the grandparent takes the tile out of the row's layout so it can
                // be shown above it.
                this.transform.SetParent(this.transform.parent.parent);


                // Clears earlier highlights before showing the areas this tile can use.
                game.dont_show_available_areas();
                game.show_available_areas(this, true);
                game.isHoldDomino = true;
                game.holded_domino_object = transform.gameObject;
            }
        }
        else
        {
            if (game.holded_domino_object &&
                game.check_avail_centers()) //Если конкретно к этоу точке центру есть подключение
            {
                bool center_check = false;

                // For the CENTER direction, a connection exists if any child after index 0 is
                // active. Other directions look up avail_centers by the enum's integer value.
                if (GetComponent<GameCenter>().direct == GameCenter.Direction.CENTER)
                {
                    for (int i = 1; i < transform.childCount; ++i)
                    {
                        if (transform.GetChild(i).gameObject.activeSelf)
                        {
                            center_check = true;
                            break;
                        }
                    }
                }
                else if (game.avail_centers[(int) GetComponent<GameCenter>().direct])
                    center_check = true;


                if (center_check)
                {
                    // Held state is cleared before OnDrop, so the placed tile is no longer treated
                    // as selected.
                    Destroy(game.holded_domino_object.GetComponent<Draggable>().placeholder);
                    game.holded_domino_object.GetComponent<Image>().color = new Color(1, 1, 1);
                    game.isHoldDomino = false;


                    game.dont_show_available_areas();

                    #region What_is_the_direction?

                    if (transform.GetComponent<GameCenter>())
                    {
                        // The object's name selects the placement direction. A name that matches
                        // none of the four leaves which_direct_put unchanged.
                        if (transform.GetComponent<GameCenter>().name == "center_left")
                            transform.GetComponent<GameCenter>().which_direct_put = GameCenter.Direction.LEFT;
                        else if (transform.GetComponent<GameCenter>().name == "center_right")
                            transform.GetComponent<GameCenter>().which_direct_put = GameCenter.Direction.RIGHT;
                        else if (transform.GetComponent<GameCenter>().name == "center_up")
                            transform.GetComponent<GameCenter>().which_direct_put = GameCenter.Direction.UP;
                        else if (transform.GetComponent<GameCenter>().name == "center_down")
                            transform.GetComponent<GameCenter>().which_direct_put = GameCenter.Direction.DOWN;

                        transform.GetComponent<GameCenter>()
                            .OnDrop(game.holded_domino_object.GetComponent<Draggable>(), false);
                    }

                    #endregion

                    game.holded_domino_object = null;
                }
            }
        }
    }

    //Drag and Drop
    public void OnBeginDrag(PointerEventData eventData)
    {
        // Objects without a LayoutElement cannot be dragged.
        if (!GetComponent<LayoutElement>())
            return;


        game.audio_source.PlayOneShot(
            game.tile_choose_sound
            , 0.7f
        );
        // A click-selected tile is put back before dragging starts, so a click selection and a
        // drag never run together.
        if (game.isHoldDomino)
        {
            if (game.holded_domino_object.transform.childCount == 3)
            {
                var domino_child = game.holded_domino_object.transform.GetChild(2);
                domino_child.GetComponent<RectTransform>()
                    .DOSizeDelta(transform.GetComponent<RectTransform>()
                        .sizeDelta, 0.2f);
            }

            game.holded_domino_object.transform.SetParent(game.holded_domino_object.GetComponent<Draggable>()
                .parent_to_return_to);
            // The held tile's placeholder may already be gone, so its index is only read when it
            // still exists.
            if (game.holded_domino_object.GetComponent<Draggable>().placeholder)
            {
                game.holded_domino_object.transform.SetSiblingIndex(game.holded_domino_object.GetComponent<Draggable>()
                    .placeholder.transform
                    .GetSiblingIndex());
                Destroy(game.holded_domino_object.GetComponent<Draggable>().placeholder);
            }

            game.holded_domino_object.GetComponent<Image>().color = new Color(1, 1, 1);
            game.isHoldDomino = false;

            game.holded_domino_object.transform
                .GetComponent<RectTransform>()
                .DOScale(new Vector3(1f, 1f, 1f), 0.2f);
            game.holded_domino_object = null;
        }

        // These flags stay set for the whole drag and are cleared in OnEndDrag.
        game.isLocked = true;
        game.isHold = true;
        // Create a new element to hold current position
        placeholder = new GameObject();
        placeholder.transform.SetParent(this.transform.parent);

        var le = placeholder.AddComponent<LayoutElement>();
        le.preferredWidth = preferredWidth;
        le.preferredHeight = preferredHeight;
        le.flexibleWidth = 0;
        le.flexibleHeight = 0;
        //Change size
        transform.GetComponent<RectTransform>()
            .DOSizeDelta(new Vector2(le.preferredWidth, le.preferredHeight), 0.2f);

        if (transform.childCount == 3)
        {
            var domino_child = transform.GetChild(2);
            domino_child.GetComponent<RectTransform>()
                .DOSizeDelta(new Vector2(le.preferredWidth, le.preferredHeight), 0.2f);
        }

        placeholder.transform.SetSiblingIndex(this.transform.GetSiblingIndex());

        parent_to_return_to = this.transform.parent;
        placeholder_parent = parent_to_return_to;
        this.transform.SetParent(this.transform.parent.parent);

        // Turning off raycast blocking lets pointer events reach the objects under the dragged
        // tile, so DropZone receives enter, exit and drop.
        GetComponent<CanvasGroup>().blocksRaycasts = false;
        
        game.show_available_areas(this, true);
    }

    /// <summary>
    /// Creates a placeholder and resizes the tile the same way as a lift. It does not set a sibling
    /// index or reparent the tile, so the placeholder is added as the parent's last child.
    /// </summary>
    public void setSize()
    {
        // Create a new element to hold current position
        placeholder = new GameObject();
        placeholder.transform.SetParent(this.transform.parent);

        var le = placeholder.AddComponent<LayoutElement>();
        le.preferredWidth = preferredWidth;
        le.preferredHeight = preferredHeight;
        le.flexibleWidth = 0;
        le.flexibleHeight = 0;
        //Change size
        transform.GetComponent<RectTransform>()
            .DOSizeDelta(new Vector2(le.preferredWidth, le.preferredHeight), 0.2f);
    }

    /// <summary>
    /// Checks whether the mouse lies strictly inside a box centred on parent_to_return_to's
    /// position, with half its rect width and height. For example, with the centre at x=500 and
    /// width 400, x must fall between 300 and 700.
    /// </summary>
    bool check_in()
    {
        Vector3 mouse_pos = Input.mousePosition;
        Vector3 pos_of_container = parent_to_return_to.position;
        float width = parent_to_return_to.GetComponent<RectTransform>().rect.width / 2;
        float height = parent_to_return_to.GetComponent<RectTransform>().rect.height / 2;
        if (mouse_pos.x > pos_of_container.x - width && mouse_pos.x < pos_of_container.x + width &&
            mouse_pos.y > pos_of_container.y - height && mouse_pos.y < pos_of_container.y + height)
        {
            return true;
        }

        return false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!GetComponent<LayoutElement>())
            return;

        // A held tile is put back on each drag event, the same way as in OnBeginDrag.
        if (game.isHoldDomino)
        {
            if (game.holded_domino_object.transform.childCount == 3)
            {
                var domino_child = game.holded_domino_object.transform.GetChild(2);
                domino_child.GetComponent<RectTransform>()
                    .DOSizeDelta(transform.GetComponent<RectTransform>()
                        .sizeDelta, 0.2f);
            }

            game.holded_domino_object.transform.SetParent(game.holded_domino_object.GetComponent<Draggable>()
                .parent_to_return_to);
            if (game.holded_domino_object &&
                game.holded_domino_object.GetComponent<Draggable>().placeholder)
            {
                game.holded_domino_object.transform.SetSiblingIndex(game.holded_domino_object.GetComponent<Draggable>()
                    .placeholder.transform.GetSiblingIndex());
                Destroy(game.holded_domino_object.GetComponent<Draggable>().placeholder);
            }

            game.holded_domino_object.GetComponent<Image>().color = new Color(1, 1, 1);
            game.isHoldDomino = false;

            game.holded_domino_object.transform
                .GetComponent<RectTransform>()
                .DOScale(new Vector3(1f, 1f, 1f), 0.2f);
            game.holded_domino_object = null;
        }

        // The tile follows the pointer. Outside the hand area, the placeholder stays where it is.
        transform.position = eventData.position;
        if (check_in() == false)
            return;

        // If the pointer is right of every child, the placeholder goes to the end of the row.
        newSiblingIndex = placeholder_parent.childCount;
        // The placeholder changes container only when all three conditions hold.
        if (game.holded_domino_object &&
            game.holded_domino_object.GetComponent<Draggable>().placeholder &&
            placeholder.transform.parent != placeholder_parent)
            placeholder.transform.SetParent(placeholder_parent);


        // Takes the first child to the right of the tile. Since the placeholder is itself a child,
        // an index after it shifts down by one. For example, placeholder at 2 and tile left of
        // child 4 gives index 3.
        for (int i = 0; i < placeholder_parent.childCount; i++)
        {
            if (transform.position.x < placeholder_parent.GetChild(i)
                .transform.position.x)
            {
                newSiblingIndex = i;

                if (placeholder.transform.GetSiblingIndex() < newSiblingIndex)
                    newSiblingIndex--;

                break;
            }
        }

        // When the slot changes, the gap drops to 123.04/1.9 ≈ 64.8 wide and widens back to full
        // size over 0.3 s.
        if (oldSiblingIndex != newSiblingIndex)
        {
            LayoutElement le = placeholder.GetComponent<LayoutElement>();
            le.preferredWidth = preferredWidth / 1.9f;
            le.DOPreferredSize(new Vector2(preferredWidth, preferredHeight), 0.3f);
        }

        placeholder.transform.SetSiblingIndex(newSiblingIndex);
        oldSiblingIndex = newSiblingIndex;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!GetComponent<LayoutElement>())
            return;

        game.audio_source.PlayOneShot(
            game.tile_move_sound
            , 0.7f
        );


        if (game.isHoldDomino)
        {
            game.holded_domino_object.transform.SetParent(game.holded_domino_object.GetComponent<Draggable>()
                .parent_to_return_to);
            if (game.holded_domino_object.transform.childCount == 3)
            {
                var domino_child = game.holded_domino_object.transform.GetChild(2);
                domino_child.GetComponent<RectTransform>()
                    .DOSizeDelta(transform.GetComponent<RectTransform>()
                        .sizeDelta, 0.2f);
            }

            if (game.holded_domino_object.GetComponent<Draggable>().placeholder)
            {
                game.holded_domino_object.transform.SetSiblingIndex(game.holded_domino_object.GetComponent<Draggable>()
                    .placeholder.transform.GetSiblingIndex());
                Destroy(game.holded_domino_object.GetComponent<Draggable>().placeholder);
            }

            game.holded_domino_object.GetComponent<Image>().color = new Color(1, 1, 1);
            game.isHoldDomino = false;

            game.holded_domino_object.transform
                .GetComponent<RectTransform>()
                .DOScale(new Vector3(1f, 1f, 1f), 0.2f);
            game.holded_domino_object = null;
        }

        // The third child is resized to the placeholder's current sizeDelta.
        if (transform.childCount == 3)
        {
            var domino_child = transform.GetChild(2);
            domino_child.GetComponent<RectTransform>()
                .DOSizeDelta(placeholder.transform
                    .GetComponent<RectTransform>().sizeDelta, 0.2f);
        }

        // The tile goes back to parent_to_return_to, which a DropZone may have changed during the
        // drag.
        game.isLocked = false;
        game.isHold = false;
        transform.SetParent(parent_to_return_to);
        // In a container named "zoom", the tile keeps the last position from SetParent instead of
        // the placeholder's slot.
        if (parent_to_return_to.transform.name != "zoom")
            transform.SetSiblingIndex(placeholder.transform.GetSiblingIndex());

        GetComponent<CanvasGroup>().blocksRaycasts = true;
        // The placeholder is destroyed only after its index has been read.
        Destroy(placeholder);

        // Outside the player's turn, the tile only returns to its container.
        if (game.isTurn == false)
            return;

        // Releasing inside the hand area clears the highlights and places nothing.
        if (check_in())
        {
            game.dont_show_available_areas();
            return;
        }


        // Placement happens when Key is 1, or when Key is 0 while cards_on_table_number is 0. The
        // GameCenter is taken from the parent of the object in Value.
        var curr = game.dont_show_available_areas();

        if ((curr.Key == 1 || (curr.Key == 0 && game.cards_on_table_number == 0)))
        {
            //Если мы попали куда-то
            var center_obj = curr.Value.transform.parent.GetComponent<GameCenter>();

            // The name of the object that was hit sets the direction, the same way as for a click.
            if (curr.Value.name == "center_left")
                center_obj.which_direct_put = GameCenter.Direction.LEFT;
            else if (curr.Value.name == "center_right")
                center_obj.which_direct_put = GameCenter.Direction.RIGHT;
            else if (curr.Value.name == "center_up")
                center_obj.which_direct_put = GameCenter.Direction.UP;
            else if (curr.Value.name == "center_down")
                center_obj.which_direct_put = GameCenter.Direction.DOWN;

            center_obj.OnDrop(this, false);
        }
    }

    /// <summary>
    /// Puts a lifted tile back into its placeholder's slot, without placing it and without clearing
    /// isHold. It needs the placeholder from an earlier lift.
    /// </summary>
    public void return_old_pos()
    {
        if (!GetComponent<LayoutElement>())
            return;

        game.audio_source.PlayOneShot(
            game.tile_move_sound
            , 0.7f
        );


        game.isLocked = false;
        transform.SetParent(parent_to_return_to);
        if (parent_to_return_to.transform.name != "zoom")
            transform.SetSiblingIndex(placeholder.transform.GetSiblingIndex());

        GetComponent<CanvasGroup>().blocksRaycasts = true;
        Destroy(placeholder);
    }
}

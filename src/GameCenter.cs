/*
 * Lays a dropped domino against one open end of the chain and builds the next open end from it.
 * OnDrop checks the tile against the pip values kept in game.numbers, then set_coordinates and
 * change_position work out where it lands, tween it there and update the counters shared on Game,
 * and create_new_game_center spawns a fresh GameCenter on the new tile facing last_direct. Before
 * the position is worked out, check_changing_direction may swap direct, which_direct_put and
 * available_directions so the arm bends at the counts in draw_turns or muggin_turns, and
 * undo_changing_direction swaps them back, so the three calls must keep that order. The hub
 * (direct CENTER) serves left and right, plus up and down once game.haveDouble is set; an arm
 * center serves its one direction and is hidden after one tile. Hand counts and turn passing are
 * also updated here after a successful drop.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameCenter : MonoBehaviour
{
    /// <summary>
    /// Template cloned by create_new_game_center for the next open end; the clone's GameCenter is
    /// then set up from this center's last_direct, temp_d and going_vector_pos.
    /// </summary>
    public GameObject gameCenterPrefab;
    /// <summary>
    /// Its RectTransform localScale is copied onto each domino dropped here unless Game is
    /// rearranging; spawned centers get this center's parent object here, the container that both
    /// tiles and centers are parented to.
    /// </summary>
    public GameObject zoom;
    /// <summary>
    /// Images that set_alpha_default fades to half opacity.
    /// </summary>
    public GameObject[] center_list;
    /// <summary>
    /// Opening tile of the round, stored by OnDrop when the table is empty and handed on to every
    /// center spawned after it.
    /// </summary>
    public Draggable temp_d;
    /// <summary>
    /// Tile whose placement spawned this center, assigned by the parent center in
    /// create_new_game_center.
    /// </summary>
    public GameObject own_d;
    /// <summary>
    /// LEFT, RIGHT, UP and DOWN cast to 0..3 and index available_directions and Game's numbers,
    /// number_of_domino and numbers_isDouble, so their order must not change; CENTER marks the hub
    /// and lies past the end of the four-element availability array.
    /// </summary>
    public enum Direction
    {
        LEFT,
        RIGHT,
        UP,
        DOWN,
        CENTER
    };
    /// <summary>
    /// Arm of the chain this center extends, CENTER only for the hub that takes the opening tile;
    /// check_changing_direction may rewrite it for the length of one drop.
    /// </summary>
    public Direction direct = Direction.CENTER;
    /// <summary>
    /// Direction the latest tile was committed to by set_coordinates; the center spawned for that
    /// tile takes it as its direct.
    /// </summary>
    public Direction last_direct = Direction.CENTER;

    /// <summary>
    /// Which of LEFT, RIGHT, UP, DOWN may still take a tile here; rebuilt by set_availability and
    /// cleared one direction at a time as set_coordinates fills it.
    /// </summary>
    public bool[] available_directions = new bool[4];
    /// <summary>
    /// Orientation flag that get_coordinates reads to choose between this_height, this_width and
    /// bet_two; create_new_game_center sets it from the new arm's axis and whether the tile is a
    /// double.
    /// </summary>
    public bool isVertical = true;
    /// <summary>
    /// True when the tile that spawned this center is a double; such centers never get the sideways
    /// shift from get_align, and change_direction inverts the isVertical value it gives them.
    /// </summary>
    public bool isDouble_center = false;
    /// <summary>
    /// Copied from the placing tile's isSpinner; set on the hub when the opening tile is a double.
    /// </summary>
    public bool isSpinner = false;
    /// <summary>
    /// Shared round state that every center reads and writes; Awake finds it by tag when it is not
    /// assigned.
    /// </summary>
    public Game game;
    /// <summary>
    /// Set by check_playable: false when the tile's top matched the open value, true when its
    /// bottom did. set_coordinates then stores the other half as the new open value, and
    /// change_position picks the rotation from it.
    /// </summary>
    private bool is_same_part_bottom;
    /// <summary>
    /// Arm lengths, compared with game.number_of_domino, at which check_changing_direction bends an
    /// arm in muggin mode; each pair of neighbouring entries bounds one segment with a fixed
    /// heading.
    /// </summary>
    private int[] muggin_turns = new int[] { 1, 4, 10, 19, 25, 36 };
    /// <summary>
    /// Same role as muggin_turns outside muggin mode; can_align also tests an arm count against
    /// these values for an exact match.
    /// </summary>
    private int[] draw_turns = new int[] { 3, 5, 12, 14, 21, 22 };
    /// <summary>
    /// Set by check_changing_direction once the arm has reached a turn; undo_changing_direction
    /// reverses the swap only when it is set, then clears it.
    /// </summary>
    private bool change_vertical;
    /// <summary>
    /// Set when an arm count lands exactly on a turn value; get_align then makes change_position
    /// shift the tile sideways by a quarter of its height.
    /// </summary>
    private bool change_alignment;
    /// <summary>
    /// Local position the dropped tile is tweened to; create_new_game_center puts the next center
    /// there, so the new open end sits on the tile just laid.
    /// </summary>
    private Vector3 going_vector_pos = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// Direction the current drop targets, taken from game.selected_direct by check_all and
    /// rewritten by change_direction while a turn is applied.
    /// </summary>
    public Direction which_direct_put = Direction.CENTER;
    /// <summary>
    /// Together with _new_dir, holds the last swap made by change_direction so
    /// undo_changing_direction can reverse it; _old_dir also picks the side of the sideways shift
    /// on horizontal arms in change_position.
    /// </summary>
    public Direction _old_dir;
    public Direction _new_dir;

    /// <summary>
    /// The Game lookup has to come before set_availability, which reads game.haveDouble.
    /// </summary>
    private void Awake()
    {
        if (game == null)
        {
            game = GameObject.FindGameObjectWithTag("game").GetComponent<Game>();
        }
        set_availability();
    }

    /// <summary>
    /// Fades every image in center_list to alpha 0.5 over 0.2 seconds; the third argument makes the
    /// fade ignore Time.timeScale.
    /// </summary>
    public void set_alpha_default()
    {
        for (int i = 0; i < center_list.Length; i++)
        {
            center_list[i].GetComponent<Image>().CrossFadeAlpha(0.5f, 0.2f, true);
        }
    }

    /// <summary>
    /// Decides whether the tile's top or bottom matches an open value this center may serve, and
    /// records which half in is_same_part_bottom. The top is tested before the bottom, so a tile
    /// matching on both halves counts as top-matched. Returns false for an object with no Domino.
    /// </summary>
    private bool check_playable(Draggable d)
    {
        Domino dom = d.GetComponent<Domino>();
        if (!dom)
        {
            return false;
        }
        int top = dom.top;
        int bottom = dom.bottom;
        // The hub may serve several ends; an arm center compares only against its own direct.
        if (direct == Direction.CENTER)
        {
            if (isVertical)
            {
                // A vertical hub takes the first open end whose value matches, in index order,
                // without looking at which_direct_put. Example: LEFT 2 and RIGHT 5 both open, tile
                // top 5 bottom 3: index 0 matches neither half, index 1 matches the top, so
                // is_same_part_bottom becomes false.
                for (int i = 0; i < game.numbers.Length; i++)
                {
                    if (game.numbers[i] == top && available_directions[i] == true)
                    {
                        is_same_part_bottom = false;
                        return true;
                    }
                    else if (game.numbers[i] == bottom && available_directions[i] == true)
                    {
                        is_same_part_bottom = true;
                        return true;
                    }
                }
            }
            else
            {
                // A horizontal hub accepts only the end the player picked, so a tile matching just
                // the other end is refused.
                if (game.numbers[(int)Direction.LEFT] == top && available_directions[(int)Direction.LEFT] == true && which_direct_put == Direction.LEFT)
                {
                    is_same_part_bottom = false;
                    return true;
                }
                else if (game.numbers[(int)Direction.LEFT] == bottom && available_directions[(int)Direction.LEFT] == true && which_direct_put == Direction.LEFT)
                {
                    is_same_part_bottom = true;
                    return true;
                }
                else if (game.numbers[(int)Direction.RIGHT] == top && available_directions[(int)Direction.RIGHT] == true && which_direct_put == Direction.RIGHT)
                {
                    is_same_part_bottom = false;
                    return true;
                }
                else if (game.numbers[(int)Direction.RIGHT] == bottom && available_directions[(int)Direction.RIGHT] == true && which_direct_put == Direction.RIGHT)
                {
                    is_same_part_bottom = true;
                    return true;
                }
            }
        }
        else
        {
            // An arm center checks only the open value stored for its own direction.
            if (game.numbers[(int)direct] == top && available_directions[(int)direct] == true)
            {
                is_same_part_bottom = false;
                return true;
            }
            else if (game.numbers[(int)direct] == bottom && available_directions[(int)direct] == true)
            {
                is_same_part_bottom = true;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Maps game.selected_direct 0..3 to LEFT, RIGHT, UP, DOWN, the same order as the enum values;
    /// any other number yields CENTER, which none of the per-direction branches in change_position
    /// and set_coordinates accept.
    /// </summary>
    private Direction check_all(Draggable d)
    {
        int selected_direct = game.selected_direct;
        if (selected_direct == 0)
        {
            return Direction.LEFT;
        }
        else if (selected_direct == 1)
        {
            return Direction.RIGHT;
        }
        else if (selected_direct == 2)
        {
            return Direction.UP;
        }
        else if (selected_direct == 3)
        {
            return Direction.DOWN;
        }
        return Direction.CENTER;
    }

    /// <summary>
    /// Places d on this open end. Hand drops onto a non-empty table are checked and sent back if
    /// they do not fit; the opening tile and drops made with isByHand false are not refused. On
    /// success the tile is reparented, listed in game.dominoes, frozen and given a new center, and
    /// hand counts and turns move on. A null d returns before the lock is taken.
    /// </summary>
    public void OnDrop(Draggable d, bool isByHand)
    {
        if (d == null)
        {
            return;
        }

        // Taken first so the lock covers the whole placement; every later exit clears it again.
        game.isLocked = true;
        // Only a hand drop onto a table that already has tiles can be refused; a failed match
        // sends the tile back through return_old_pos and releases the lock.
        if (game.cards_on_table_number != 0 && isByHand)
        {
            which_direct_put = check_all(d);
            if (!check_playable(d))
            {
                d.return_old_pos();
                game.isLocked = false;
                return;
            }
            else
            {
                game.dont_show_available_areas();
            }
        }
        else
        {
            // The opening tile and drops not made by hand skip the refusal. A double opening tile
            // becomes the spinner, and the opening tile is kept in temp_d for every later center.
            which_direct_put = check_all(d);
            if (game.cards_on_table_number == 0)
            {
                if (d.GetComponent<Domino>().isDouble)
                {
                    d.GetComponent<Domino>().isSpinner = true;
                    isSpinner = true;
                }
                temp_d = d;
            }
            // The return value is ignored; the call is kept because it sets is_same_part_bottom,
            // which set_coordinates and change_position read.
            check_playable(d);
        }

        //change the dimension of the dragging domino
        Vector2 new_size = new Vector2(123.04f, 264f);
        // The fixed size must be set before set_coordinates, since change_position reads width and
        // height from sizeDelta to space the tiles and create_new_game_center copies it onto the
        // new center.
        d.GetComponent<RectTransform>().sizeDelta = new_size;
        // During a rearrange the tile keeps its current scale; otherwise it takes the scale of the
        // zoom object.
        if (!game.isRearrange)
        {
            d.GetComponent<RectTransform>().localScale = zoom.GetComponent<RectTransform>().localScale;
        }

        // set_coordinates both tests and commits: by the time it returns true it has started the
        // tween and updated Game's counters and open values.
        if (set_coordinates(d))
        {
            d.GetComponent<Domino>().isUsed = true;
            d.parent_to_return_to = transform.parent;

            d.transform.SetParent(transform.parent);
            // Index 0 puts the tile first among its siblings, so in the UI it is drawn beneath
            // siblings added later, such as the centers.
            d.transform.SetSiblingIndex(0);

            // Keeps game.dominoes in chain order: a plain tile on the left arm before any double
            // is down goes to the front; any other tile is appended, except during a rearrange,
            // when nothing is appended.
            if (which_direct_put == Direction.LEFT && !d.GetComponent<Domino>().isDouble && !game.haveDouble)
            {
                game.dominoes.Insert(0, d.gameObject);
            }
            else if (!game.isRearrange)
            {
                game.dominoes.Add(d.gameObject);
            }

            if (d.GetComponent<Draggable>())
            {
                // Disabling Draggable stops the tile from being picked up again once it is on the
                // table.
                d.GetComponent<Draggable>().enabled = false;
            }

            if (d.GetComponent<LayoutElement>())
            {
                d.GetComponent<LayoutElement>().enabled = false;
            }

            // Must follow set_coordinates, which has just set last_direct and going_vector_pos for
            // the new center.
            create_new_game_center(d);

            // A rearrange re-lays tiles, so hand counts and turns are left alone. Otherwise the
            // count of whoever played drops by one: the player when isTurn is set, else the bot
            // named by which_bot, where bot 1 and any bot in a two-player game share
            // bot_number_dominoes.
            if (!game.isRearrange)
            {
                if (game.isTurn)
                {
                    game.my_number_dominoes--;
                }
                else if (game.bot.which_bot == 1 || game.number_of_player == 2)
                {
                    game.bot_number_dominoes--;
                }
                else if (game.bot.which_bot == 2)
                {
                    game.bot_number_dominoes2--;
                }
                else if (game.bot.which_bot == 3)
                {
                    game.bot_number_dominoes3--;
                }
            }
            // The first double laid becomes the spinner and sets game.haveDouble, which opens UP
            // and DOWN on hubs that run set_availability afterwards and stops left-arm tiles going
            // to the front of game.dominoes.
            if (d.GetComponent<Domino>().isDouble && !game.haveDouble)
            {
                d.GetComponent<Domino>().isSpinner = true;
                game.haveDouble = true;
                // In muggin mode the first double hands the rest of the step to
                // game.rearrange_dominoes, passing this center's direct, instead of passing the
                // turn here.
                if (game.isMuggin)
                {
                    game.rearrange_dominoes(this.direct, d);
                }
                else
                {
                    // Two players: the turn simply flips. Four players: after the human plays,
                    // which_bot resets to 0 and the turn flips; after a bot plays, the turn
                    // returns only when which_bot is 3, otherwise nothing changes here. The same
                    // block is repeated below for other tiles, so both copies must be changed
                    // together.
                    if (game.number_of_player == 2)
                    {
                        game.isTurn = !game.isTurn;
                        game.change_hand_alpha(game.isTurn, game.bot.which_bot);
                        game.change_turn(true);
                    }
                    else if (game.isTurn && game.number_of_player == 4)
                    {
                        game.bot.which_bot = 0;
                        game.isTurn = !game.isTurn;
                        game.change_hand_alpha(game.isTurn, game.bot.which_bot);
                        game.change_turn(true);
                    }
                    else if (!game.isTurn && game.number_of_player == 4)
                    {
                        if (game.bot.which_bot == 3 || game.bot.which_bot == 3)
                        {
                            game.bot.which_bot = 0;
                            game.isTurn = !game.isTurn;
                            game.change_hand_alpha(game.isTurn, game.bot.which_bot);
                            game.change_turn(true);
                        }
                    }
                }
            }
            else if (!game.isRearrange)
            {
                // Same handover as the block above, for any tile that is not the first double,
                // skipped during a rearrange.
                if (game.number_of_player == 2)
                {
                    game.isTurn = !game.isTurn;
                    game.change_hand_alpha(game.isTurn, game.bot.which_bot);
                    game.change_turn(true);
                }
                else if (game.isTurn && game.number_of_player == 4)
                {
                    game.bot.which_bot = 0;
                    game.isTurn = !game.isTurn;
                    game.change_hand_alpha(game.isTurn, game.bot.which_bot);
                    game.change_turn(true);
                }
                else if (!game.isTurn && game.number_of_player == 4)
                {
                    if (game.bot.which_bot == 3 || game.bot.which_bot == 3)
                    {
                        game.bot.which_bot = 0;
                        game.isTurn = !game.isTurn;
                        game.change_hand_alpha(game.isTurn, game.bot.which_bot);
                        game.change_turn(true);
                    }
                }
            }
            // Disabled last, after every read of the Domino's fields above.
            d.GetComponent<Domino>().enabled = false;

        }
        else
        {
            // Placement failed: restore unit scale before the tile is sent back.
            d.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        }
        // Runs after both success and failure; on success the tween to the table has already been
        // started.
        d.return_old_pos();
        game.isLocked = false;
    }

    /// <summary>
    /// Spawns the center for the end just extended at going_vector_pos, set up for last_direct,
    /// then hides this center if it has nothing left to serve. Depends on set_coordinates having
    /// run first for this drop.
    /// </summary>
    private void create_new_game_center(Draggable d)
    {
        // A count of 1 means only the opening tile is down; the hub stays the open end for both
        // sides, so no new center is made.
        if (game.cards_on_table_number == 1)
        {
            return;
        }

        var gameCenter_go = Instantiate(gameCenterPrefab);
        GameCenter gameCenter_comp = gameCenter_go.GetComponent<GameCenter>();
        gameCenter_comp.zoom = this.transform.parent.gameObject;
        gameCenter_comp.direct = last_direct;
        // Run again once direct is assigned, so available_directions matches the new arm rather
        // than whatever direct held when Awake ran inside Instantiate.
        gameCenter_comp.set_availability();
        bool isDouble = d.GetComponent<Domino>().isDouble;
        gameCenter_comp.isDouble_center = isDouble;
        gameCenter_comp.isSpinner = d.GetComponent<Domino>().isSpinner;
        // On a LEFT or RIGHT arm a plain tile gives a horizontal center and a double a vertical
        // one; on UP or DOWN it is the other way round. direct is CENTER only while last_direct
        // still is, and then a pending change_vertical flips the orientation for a plain tile.
        if (gameCenter_comp.direct == Direction.LEFT || gameCenter_comp.direct == Direction.RIGHT)
        {
            if (isDouble)
            {
                gameCenter_comp.isVertical = true;
            }
            else
            {
                gameCenter_comp.isVertical = false;
            }
        }
        else if (gameCenter_comp.direct == Direction.UP || gameCenter_comp.direct == Direction.DOWN)
        {
            if (isDouble)
            {
                gameCenter_comp.isVertical = false;
            }
            else
            {
                gameCenter_comp.isVertical = true;
            }
        }
        else if (change_vertical)
        {
            if (!isDouble)
            {
                gameCenter_comp.isVertical = !this.isVertical;
            }
            change_vertical = false;
        }
        // The world position set first is overridden after reparenting: localPosition puts the
        // center at going_vector_pos in the container's space, where the tile was tweened.
        gameCenter_go.transform.SetPositionAndRotation(this.going_vector_pos, Quaternion.identity);
        gameCenter_go.transform.SetParent(transform.parent);
        gameCenter_go.transform.localPosition = this.going_vector_pos;
        gameCenter_go.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        // The new center takes the tile's size so it covers the tile it grows from.
        gameCenter_go.GetComponent<RectTransform>().sizeDelta = d.GetComponent<RectTransform>().sizeDelta;
        gameCenter_comp.temp_d = temp_d;
        gameCenter_comp.own_d = d.gameObject;
        game.gameCenter_list.Add(gameCenter_comp);
        if (!game.isRearrange)
        {
            game.reposition();
        }

        // An arm center serves one placement and is then hidden; the hub stays active while any of
        // its four directions is still open.
        if (this.direct != Direction.CENTER)
        {
            this.transform.gameObject.SetActive(false);
        }
        else
        {
            for (int i = 0; i < available_directions.Length; i++)
            {
                if (available_directions[i])
                {
                    return;
                }
            }
            this.transform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds available_directions from direct: an arm center opens only its own direction, and
    /// the hub opens LEFT and RIGHT, plus UP and DOWN once game.haveDouble is set. Example: an UP
    /// center ends with false, false, true, false. Needs game to be set.
    /// </summary>
    public void set_availability()
    {
        if (direct == Direction.CENTER)
        {
            if (game.haveDouble)
            {
                available_directions[(int)Direction.LEFT] = true;
                available_directions[(int)Direction.RIGHT] = true;
                available_directions[(int)Direction.UP] = true;
                available_directions[(int)Direction.DOWN] = true;
            }
            else
            {
                available_directions[(int)Direction.LEFT] = true;
                available_directions[(int)Direction.RIGHT] = true;
                available_directions[(int)Direction.UP] = false;
                available_directions[(int)Direction.DOWN] = false;
            }
        }
        else if (direct == Direction.LEFT)
        {
            available_directions[(int)Direction.LEFT] = true;
            available_directions[(int)Direction.RIGHT] = false;
            available_directions[(int)Direction.UP] = false;
            available_directions[(int)Direction.DOWN] = false;
        }
        else if (direct == Direction.RIGHT)
        {
            available_directions[(int)Direction.LEFT] = false;
            available_directions[(int)Direction.RIGHT] = true;
            available_directions[(int)Direction.UP] = false;
            available_directions[(int)Direction.DOWN] = false;
        }
        else if (direct == Direction.UP)
        {
            available_directions[(int)Direction.LEFT] = false;
            available_directions[(int)Direction.RIGHT] = false;
            available_directions[(int)Direction.UP] = true;
            available_directions[(int)Direction.DOWN] = false;
        }
        else if (direct == Direction.DOWN)
        {
            available_directions[(int)Direction.LEFT] = false;
            available_directions[(int)Direction.RIGHT] = false;
            available_directions[(int)Direction.UP] = false;
            available_directions[(int)Direction.DOWN] = true;
        }
    }

    /// <summary>
    /// Places the tile and commits the move to Game's shared state. On an empty table the tile goes
    /// onto this center and seeds the open values; otherwise change_position moves it, and the
    /// direction played is closed, counted and given the tile's unmatched half as its new open
    /// value. Returns false when no open direction equals which_direct_put.
    /// </summary>
    private bool set_coordinates(Draggable d)
    {
        bool can = false;
        Vector3 v = this.transform.localPosition;
        //first center
        if (game.cards_on_table_number == 0)
        {
            // Opening tile: it sits exactly on this center, and going_vector_pos points there as
            // well.
            right_move(d.transform, new Vector3(v.x, v.y, v.z), 0.3f, false);
            this.going_vector_pos = new Vector3(v.x, v.y, v.z);
            game.cards_on_table_number++;
            can = true;

            Domino dom = d.GetComponent<Domino>();

            // A plain opening tile is turned sideways, leaving its bottom open on LEFT and its top
            // on RIGHT. A double seeds all four ends, bottom on LEFT and UP and top on RIGHT and
            // DOWN, but outside muggin mode UP and DOWN are closed on this hub.
            if (!dom.isDouble)
            {
                set_rotation(d, false);
                this.isVertical = false;
                game.numbers[(int)Direction.LEFT] = dom.bottom;
                game.numbers[(int)Direction.RIGHT] = dom.top;
            }
            else
            {
                game.numbers[(int)Direction.LEFT] = dom.bottom;
                game.numbers[(int)Direction.RIGHT] = dom.top;
                game.numbers[(int)Direction.UP] = dom.bottom;
                game.numbers[(int)Direction.DOWN] = dom.top;
                if (!game.isMuggin)
                {
                    available_directions[(int)Direction.UP] = false;
                    available_directions[(int)Direction.DOWN] = false;
                }
            }
            // The opening tile returns here, so it is not counted in number_of_domino and
            // numbers_isDouble is left as it was.
            return can;
        }

        // Order matters: check_changing_direction may swap direct, which_direct_put and
        // available_directions when the arm reaches a turn, change_position lays the tile using
        // the swapped values, and undo_changing_direction swaps them back so the commit below
        // updates the arm's own direction. Example: a RIGHT center at count 5 in draw mode is
        // swapped to LEFT, the tile gets the LEFT offset, and after the undo the RIGHT branch
        // counts it and sets last_direct to RIGHT.
        check_changing_direction();
        change_position(d);
        undo_changing_direction();

        // Only the direction played is closed and counted; the count it adds is what
        // check_changing_direction reads for the next tile on that arm.
        if (available_directions[(int)Direction.RIGHT] && which_direct_put == Direction.RIGHT)
        {
            game.cards_on_table_number++;
            game.number_of_domino[(int)Direction.RIGHT]++;
            available_directions[(int)Direction.RIGHT] = false;
            can = true;
            last_direct = Direction.RIGHT;
            // The matched half now touches the chain, so the other half becomes the open value.
            // Example: open RIGHT 4, tile top 6 bottom 4: the bottom matched, so numbers[RIGHT]
            // becomes 6. The same rule repeats in the branches below.
            if (is_same_part_bottom)
            {
                game.numbers[(int)last_direct] = d.GetComponent<Domino>().top;
            }
            else
            {
                game.numbers[(int)last_direct] = d.GetComponent<Domino>().bottom;
            }
        }
        else if (available_directions[(int)Direction.LEFT] && which_direct_put == Direction.LEFT)
        {
            game.cards_on_table_number++;
            game.number_of_domino[(int)Direction.LEFT]++;
            available_directions[(int)Direction.LEFT] = false;
            can = true;
            last_direct = Direction.LEFT;
            if (is_same_part_bottom)
            {
                game.numbers[(int)last_direct] = d.GetComponent<Domino>().top;
            }
            else
            {
                game.numbers[(int)last_direct] = d.GetComponent<Domino>().bottom;
            }
        }
        else if (available_directions[(int)Direction.UP] && which_direct_put == Direction.UP)
        {
            game.cards_on_table_number++;
            game.number_of_domino[(int)Direction.UP]++;
            available_directions[(int)Direction.UP] = false;
            can = true;
            last_direct = Direction.UP;
            if (is_same_part_bottom)
            {
                game.numbers[(int)last_direct] = d.GetComponent<Domino>().top;
            }
            else
            {
                game.numbers[(int)last_direct] = d.GetComponent<Domino>().bottom;
            }
        }
        else if (available_directions[(int)Direction.DOWN] && which_direct_put == Direction.DOWN)
        {
            game.cards_on_table_number++;
            game.number_of_domino[(int)Direction.DOWN]++;
            available_directions[(int)Direction.DOWN] = false;
            can = true;
            last_direct = Direction.DOWN;
            if (is_same_part_bottom)
            {
                game.numbers[(int)last_direct] = d.GetComponent<Domino>().top;
            }
            else
            {
                game.numbers[(int)last_direct] = d.GetComponent<Domino>().bottom;
            }
        }

        // Uses last_direct from whichever branch ran, or its earlier value when none did.
        if (d.GetComponent<Domino>().isDouble)
        {
            game.numbers_isDouble[(int)last_direct] = true;
        }
        else
        {
            game.numbers_isDouble[(int)last_direct] = false;
        }

        return can;
    }

    /// <summary>
    /// True when the chosen arm's count (LEFT when isLeft, else RIGHT) equals one of the draw_turns
    /// values exactly; change_position uses it to bump the aligned counters on vertical segments
    /// outside muggin mode. Example: a left count of 12 matches draw_turns[2], while 13 matches
    /// nothing.
    /// </summary>
    private bool can_align(bool isLeft)
    {
        if (isLeft)
        {
            for (int i = 0; i < draw_turns.Length; i++)
            {
                if (game.number_of_domino[(int)Direction.LEFT] == draw_turns[i])
                {
                    return true;
                }
            }
        }
        else
        {
            for (int i = 0; i < draw_turns.Length; i++)
            {
                if (game.number_of_domino[(int)Direction.RIGHT] == draw_turns[i])
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Tweens the tile to its spot beside this center and turns it. The distance along the arm
    /// comes from get_coordinates; a sideways shift of a quarter of the tile's height is added when
    /// get_align is true, its side picked by mode, _old_dir or the aligned counters. Sets
    /// going_vector_pos and last_direct, which set_coordinates later overwrites with the arm's own
    /// direction.
    /// </summary>
    private void change_position(Draggable d)
    {
        bool isMuggin = game.isMuggin;
        // These are the fixed sizes OnDrop has just applied. Example: a height of 264 gives a
        // sideways shift of 66.
        float width = d.GetComponent<RectTransform>().sizeDelta.x;
        float height = d.GetComponent<RectTransform>().sizeDelta.y;

        Vector3 v = this.transform.localPosition;
        bool isDouble = d.GetComponent<Domino>().isDouble;

        //1. check changing direction
        //2. check the distance
        float result = get_coordinates(width, height, isDouble);

        // Horizontal placement: result already carries its sign, so x always adds it. Outside
        // muggin mode the tile moves below the line when the turn came from LEFT and above it
        // otherwise; in muggin mode the right arm always moves down.
        if (available_directions[(int)Direction.RIGHT] && which_direct_put == Direction.RIGHT)
        {
            float align_value = 0f;
            if (get_align())
            {
                align_value = height / 4;
            }
            if (!isMuggin)
            {
                if (_old_dir == Direction.LEFT)
                {
                    right_move(d.transform, new Vector3(v.x + result, v.y - align_value, v.z), 0.3f, false);
                    this.going_vector_pos = new Vector3(v.x + result, v.y - align_value, v.z);
                }
                else
                {
                    right_move(d.transform, new Vector3(v.x + result, v.y + align_value, v.z), 0.3f, false);
                    this.going_vector_pos = new Vector3(v.x + result, v.y + align_value, v.z);
                }
            }
            else
            {
                right_move(d.transform, new Vector3(v.x + result, v.y - align_value, v.z), 0.3f, false);
                this.going_vector_pos = new Vector3(v.x + result, v.y - align_value, v.z);
            }
            last_direct = Direction.RIGHT;

            // A plain tile gets a quarter turn, -90 when its bottom matched and +90 when its top
            // did; the left arm uses the opposite pairing. Doubles keep their rotation.
            if (!isDouble)
            {
                if (is_same_part_bottom)
                {
                    set_rotation(d, false);
                }
                else
                {
                    set_rotation(d, true);
                }
            }
        }
        else if (available_directions[(int)Direction.LEFT] && which_direct_put == Direction.LEFT)
        {
            // Same as the RIGHT branch, except that in muggin mode the left arm always moves up.
            float align_value = 0f;
            if (get_align())
            {
                align_value = height / 4;
            }
            if (!isMuggin)
            {
                if (_old_dir == Direction.LEFT)
                {
                    right_move(d.transform, new Vector3(v.x + result, v.y - align_value, v.z), 0.3f, false);
                    this.going_vector_pos = new Vector3(v.x + result, v.y - align_value, v.z);
                }
                else
                {
                    right_move(d.transform, new Vector3(v.x + result, v.y + align_value, v.z), 0.3f, false);
                    this.going_vector_pos = new Vector3(v.x + result, v.y + align_value, v.z);
                }
            }
            else
            {
                right_move(d.transform, new Vector3(v.x + result, v.y + align_value, v.z), 0.3f, false);
                this.going_vector_pos = new Vector3(v.x + result, v.y + align_value, v.z);
            }
            last_direct = Direction.LEFT;
            if (!isDouble)
            {
                if (is_same_part_bottom)
                {
                    set_rotation(d, true);
                }
                else
                {
                    set_rotation(d, false);
                }
            }
        }
        else if (available_directions[(int)Direction.UP] && which_direct_put == Direction.UP)
        {
            // Vertical placement: result goes on y and the sideways shift on x. Outside muggin
            // mode the side follows the parity of game.aligned_time_right, which grows whenever
            // the right arm's count sits exactly on a draw turn: even shifts to -x, odd to +x. In
            // muggin mode the counter grows on every shifted tile, but the shift is always +x.
            float align_value = 0f;
            if (get_align())
            {
                align_value = height / 4;
                if (isMuggin)
                {
                    game.aligned_time_right++;
                }
            }
            if (!isMuggin)
            {
                if (can_align(false))
                {
                    game.aligned_time_right++;
                }
                if (game.aligned_time_right % 2 == 0)
                {
                    right_move(d.transform, new Vector3(v.x - align_value, v.y + result, v.z), 0.3f, false);
                    this.going_vector_pos = new Vector3(v.x - align_value, v.y + result, v.z);
                }
                else
                {
                    right_move(d.transform, new Vector3(v.x + align_value, v.y + result, v.z), 0.3f, false);
                    this.going_vector_pos = new Vector3(v.x + align_value, v.y + result, v.z);
                }
            }
            else
            {
                right_move(d.transform, new Vector3(v.x + align_value, v.y + result, v.z), 0.3f, false);
                this.going_vector_pos = new Vector3(v.x + align_value, v.y + result, v.z);
            }
            last_direct = Direction.UP;
            // Doubles on a vertical arm get a quarter turn; a plain tile gets a half turn only
            // when its top matched and otherwise keeps whatever rotation it already has.
            if (isDouble)
            {
                set_rotation(d, false);
            }
            else
            {
                if (!is_same_part_bottom)
                {
                    d.transform.DORotate(new Vector3(0f, 0f, -180f), 0.3f);
                }
            }
        }
        else if (available_directions[(int)Direction.DOWN] && which_direct_put == Direction.DOWN)
        {
            // Mirrors the UP branch using the left arm's count and game.aligned_time_left, with
            // the sides swapped: even shifts to +x, odd to -x, and muggin mode always to -x.
            float align_value = 0f;
            if (get_align())
            {
                align_value = height / 4;
                if (isMuggin)
                {
                    game.aligned_time_left++;
                }
            }
            if (!isMuggin)
            {
                if (can_align(true))
                {
                    game.aligned_time_left++;
                }
                if (game.aligned_time_left % 2 == 0)
                {
                    right_move(d.transform, new Vector3(v.x + align_value, v.y + result, v.z), 0.3f, false);
                    this.going_vector_pos = new Vector3(v.x + align_value, v.y + result, v.z);
                }
                else
                {
                    right_move(d.transform, new Vector3(v.x - align_value, v.y + result, v.z), 0.3f, false);
                    this.going_vector_pos = new Vector3(v.x - align_value, v.y + result, v.z);
                }
            }
            else
            {
                right_move(d.transform, new Vector3(v.x - align_value, v.y + result, v.z), 0.3f, false);
                this.going_vector_pos = new Vector3(v.x - align_value, v.y + result, v.z);
            }
            last_direct = Direction.DOWN;
            if (isDouble)
            {
                set_rotation(d, false);
            }
            else
            {
                // On DOWN the half turn is applied when the bottom matched, the reverse of UP.
                if (is_same_part_bottom)
                {
                    d.transform.DORotate(new Vector3(0f, 0f, -180f), 0.3f);
                }
            }
        }
    }

    /// <summary>
    /// Starts a DOTween local-move tween and returns at once; the tile reaches v3 after time
    /// seconds, while going_vector_pos already holds that destination.
    /// </summary>
    private void right_move(Transform trans, Vector3 v3, float time, bool snapping)
    {
        trans.DOLocalMove(v3, time, snapping);
    }

    /// <summary>
    /// After set_coordinates this reads false, because undo_changing_direction has cleared it.
    /// </summary>
    public bool get_change()
    {
        return change_vertical;
    }

    /// <summary>
    /// A center grown from a double never shifts the next tile sideways; otherwise the shift
    /// follows change_alignment.
    /// </summary>
    public bool get_align()
    {
        if (isDouble_center == true)
        {
            return false;
        }
        else
        {
            return change_alignment;
        }
    }

    //1. check limitation of changing direction
    //2. set the latest (temp)direction
    public void check_changing_direction()
    {
        // Finds which segment the arm is in from its count and calls change_direction with that
        // segment's heading; counts below the first turn value leave everything unchanged. The hub
        // never bends, so it returns at once.
        if (direct == Direction.CENTER)
        {
            return;
        }

        // Read before set_coordinates adds the current tile, so each value is the number of tiles
        // already on that arm.
        int value_left = game.number_of_domino[(int)Direction.LEFT];
        int value_right = game.number_of_domino[(int)Direction.RIGHT];
        int value_up = game.number_of_domino[(int)Direction.UP];
        int value_down = game.number_of_domino[(int)Direction.DOWN];
        bool isMuggin = game.isMuggin;

        // Outside muggin mode only RIGHT is told apart, and any other arm uses the LEFT count.
        // Through the bands 3 to 5, 5 to 12, 12 to 14, 14 to 21, 21 to 22 and 22 upward, the right
        // arm heads UP, LEFT, UP, RIGHT, UP, LEFT; the left arm uses DOWN in place of UP and swaps
        // LEFT with RIGHT.
        if (!isMuggin)
        {
            if (direct == Direction.RIGHT)
            {
                // Example: a right count of 3 is the band's first value, so change_alignment and
                // change_vertical are set and the arm turns UP; a count of 4 stays in the band
                // without touching change_alignment.
                if (value_right >= draw_turns[0] && value_right < draw_turns[1])//3-5
                {
                    if (value_right == draw_turns[0])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.RIGHT, Direction.UP, value_right);
                }
                else if (value_right >= draw_turns[1] && value_right < draw_turns[2])//5-12
                {
                    if (value_right == draw_turns[1])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.RIGHT, Direction.LEFT, value_right);
                }
                else if (value_right >= draw_turns[2] && value_right < draw_turns[3])//12-14
                {
                    if (value_right == draw_turns[2])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.RIGHT, Direction.UP, value_right);
                }
                else if (value_right >= draw_turns[3] && value_right < draw_turns[4])//14-21
                {
                    if (value_right == draw_turns[3])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.RIGHT, Direction.RIGHT, value_right);
                }
                else if (value_right >= draw_turns[4] && value_right < draw_turns[5])//21-22
                {
                    if (value_right == draw_turns[4])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.RIGHT, Direction.UP, value_right);
                }
                else if (value_right >= draw_turns[5])//22-
                {
                    if (value_right == draw_turns[5])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.RIGHT, Direction.LEFT, value_right);
                }
            }
            else
            {
                if (value_left >= draw_turns[0] && value_left < draw_turns[1])//3-5
                {
                    if (value_left == draw_turns[0])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.LEFT, Direction.DOWN, value_left);
                }
                else if (value_left >= draw_turns[1] && value_left < draw_turns[2])//5-12
                {
                    if (value_left == draw_turns[1])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.LEFT, Direction.RIGHT, value_left);
                }
                else if (value_left >= draw_turns[2] && value_left < draw_turns[3])//12-14
                {
                    if (value_left == draw_turns[2])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.LEFT, Direction.DOWN, value_left);
                }
                else if (value_left >= draw_turns[3] && value_left < draw_turns[4])//14-21
                {
                    if (value_left == draw_turns[3])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.LEFT, Direction.LEFT, value_left);
                }
                else if (value_left >= draw_turns[4] && value_left < draw_turns[5])//21-22
                {
                    if (value_left == draw_turns[4])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.LEFT, Direction.DOWN, value_left);
                }
                else if (value_left >= draw_turns[5])//22-
                {
                    if (value_left == draw_turns[5])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.LEFT, Direction.RIGHT, value_left);
                }
            }
        }
        else
        {
            // Muggin mode handles all four arms, with bands 1 to 4, 4 to 10, 10 to 19, 19 to 25,
            // 25 to 36 and 36 upward. Through them RIGHT heads UP, LEFT, DOWN, RIGHT, UP, LEFT,
            // and LEFT heads DOWN, RIGHT, UP, LEFT, DOWN, RIGHT.
            if (direct == Direction.RIGHT)
            {
                if (value_right >= muggin_turns[0] && value_right < muggin_turns[1])
                {
                    if (value_right == muggin_turns[0])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.RIGHT, Direction.UP, value_right);
                }
                else if (value_right >= muggin_turns[1] && value_right < muggin_turns[2])
                {
                    if (value_right == muggin_turns[1])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.RIGHT, Direction.LEFT, value_right);
                }
                else if (value_right >= muggin_turns[2] && value_right < muggin_turns[3])
                {
                    if (value_right == muggin_turns[2])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.RIGHT, Direction.DOWN, value_right);
                }
                else if (value_right >= muggin_turns[3] && value_right < muggin_turns[4])
                {
                    if (value_right == muggin_turns[3])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.RIGHT, Direction.RIGHT, value_right);
                }
                else if (value_right >= muggin_turns[4] && value_right < muggin_turns[5])
                {
                    if (value_right == muggin_turns[4])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.RIGHT, Direction.UP, value_right);
                }
                else if (value_right >= muggin_turns[5])
                {
                    if (value_right == muggin_turns[5])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.RIGHT, Direction.LEFT, value_right);
                }
            }
            else if (direct == Direction.LEFT)
            {
                if (value_left >= muggin_turns[0] && value_left < muggin_turns[1])
                {
                    if (value_left == muggin_turns[0])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.LEFT, Direction.DOWN, value_left);
                }
                else if (value_left >= muggin_turns[1] && value_left < muggin_turns[2])
                {
                    if (value_left == muggin_turns[1])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.LEFT, Direction.RIGHT, value_left);
                }
                else if (value_left >= muggin_turns[2] && value_left < muggin_turns[3])
                {
                    if (value_left == muggin_turns[2])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.LEFT, Direction.UP, value_left);
                }
                else if (value_left >= muggin_turns[3] && value_left < muggin_turns[4])
                {
                    if (value_left == muggin_turns[3])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.LEFT, Direction.LEFT, value_left);
                }
                else if (value_left >= muggin_turns[4] && value_left < muggin_turns[5])
                {
                    if (value_left == muggin_turns[4])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.LEFT, Direction.DOWN, value_left);
                }
                else if (value_left >= muggin_turns[5])
                {
                    if (value_left == muggin_turns[5])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.LEFT, Direction.RIGHT, value_left);
                }
            }
            else if (direct == Direction.UP)
            {
                // Through the same bands the UP arm heads LEFT, DOWN, RIGHT, UP, LEFT, DOWN, and
                // the DOWN arm heads RIGHT, UP, LEFT, DOWN, RIGHT, UP.
                if (value_up >= muggin_turns[0] && value_up < muggin_turns[1])
                {
                    if (value_up == muggin_turns[0])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.UP, Direction.LEFT, value_up);
                }
                else if (value_up >= muggin_turns[1] && value_up < muggin_turns[2])
                {
                    if (value_up == muggin_turns[1])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.UP, Direction.DOWN, value_up);
                }
                else if (value_up >= muggin_turns[2] && value_up < muggin_turns[3])
                {
                    if (value_up == muggin_turns[2])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.UP, Direction.RIGHT, value_up);
                }
                else if (value_up >= muggin_turns[3] && value_up < muggin_turns[4])
                {
                    if (value_up == muggin_turns[3])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.UP, Direction.UP, value_up);
                }
                else if (value_up >= muggin_turns[4] && value_up < muggin_turns[5])
                {
                    if (value_up == muggin_turns[4])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.UP, Direction.LEFT, value_up);
                }
                else if (value_up >= muggin_turns[5])
                {
                    if (value_up == muggin_turns[5])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.UP, Direction.DOWN, value_up);
                }
            }
            else if (direct == Direction.DOWN)
            {
                if (value_down >= muggin_turns[0] && value_down < muggin_turns[1])
                {
                    if (value_down == muggin_turns[0])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.DOWN, Direction.RIGHT, value_down);
                }
                else if (value_down >= muggin_turns[1] && value_down < muggin_turns[2])
                {
                    if (value_down == muggin_turns[1])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.DOWN, Direction.UP, value_down);
                }
                else if (value_down >= muggin_turns[2] && value_down < muggin_turns[3])
                {
                    if (value_down == muggin_turns[2])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.DOWN, Direction.LEFT, value_down);
                }
                else if (value_down >= muggin_turns[3] && value_down < muggin_turns[4])
                {
                    if (value_down == muggin_turns[3])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.DOWN, Direction.DOWN, value_down);
                }
                else if (value_down >= muggin_turns[4] && value_down < muggin_turns[5])
                {
                    if (value_down == muggin_turns[4])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.DOWN, Direction.RIGHT, value_down);
                }
                else if (value_down >= muggin_turns[5])
                {
                    if (value_down == muggin_turns[5])
                    {
                        this.change_alignment = true;
                    }
                    this.change_vertical = true;
                    change_direction(Direction.DOWN, Direction.UP, value_down);
                }
            }
        }
    }

    /// <summary>
    /// Points this center at new_dir: rewrites direct on arm centers only, closes old_dir, opens
    /// new_dir and targets it through which_direct_put, then saves the pair for
    /// undo_changing_direction. For some counts it also sets isVertical.
    /// </summary>
    private void change_direction(Direction old_dir, Direction new_dir, int value)
    {
        bool isMuggin = game.isMuggin;
        if (direct != Direction.CENTER)
        {
            direct = new_dir;
        }
        if (!isMuggin)
        {
            // In draw mode only counts 4, 5, 13, 14 and 22 change isVertical, making a plain
            // center vertical and a double center horizontal. Band starts such as 3, 12 and 21,
            // and the 0 passed by undo_changing_direction, leave it alone.
            if ((value > draw_turns[0] && value <= draw_turns[1]) || (value > draw_turns[2] && value <= draw_turns[3]) || (value > draw_turns[4] && value <= draw_turns[5]))
            {
                if (!this.isDouble_center)
                {
                    isVertical = true;
                }
                else
                {
                    isVertical = false;
                }
            }
        }
        else
        {
            // Muggin mode uses counts above 1 up to 4, above 10 up to 19, and above 25 up to 36.
            // Leaving a horizontal arm makes a plain center vertical; leaving a vertical arm makes
            // it horizontal, and a double center gets the opposite in each case.
            if ((value > muggin_turns[0] && value <= muggin_turns[1]) ||
            (value > muggin_turns[2] && value <= muggin_turns[3]) ||
            (value > muggin_turns[4] && value <= muggin_turns[5]))
            {
                if (old_dir == Direction.LEFT || old_dir == Direction.RIGHT)
                {
                    if (!this.isDouble_center)
                    {
                        isVertical = true;
                    }
                    else
                    {
                        isVertical = false;
                    }
                }
                else
                {
                    if (!this.isDouble_center)
                    {
                        isVertical = false;
                    }
                    else
                    {
                        isVertical = true;
                    }
                }
            }
        }
        // Closing old_dir before opening new_dir means a call with equal directions, such as RIGHT
        // to RIGHT, leaves that direction open.
        available_directions[(int)old_dir] = false;
        available_directions[(int)new_dir] = true;
        which_direct_put = new_dir;


        // Saved so undo_changing_direction can call this method with the pair reversed.
        this._old_dir = old_dir;
        this._new_dir = new_dir;
    }



    /// <summary>
    /// Reverses the swap check_changing_direction made for this drop, if any, and clears
    /// change_vertical. The count of 0 falls in none of the ranges in change_direction, so
    /// isVertical keeps the value set for the turn.
    /// </summary>
    public void undo_changing_direction()
    {
        if (this.change_vertical)
        {
            change_direction(_new_dir, _old_dir, 0);
            change_vertical = false;
        }
    }

    /// <summary>
    /// Heading set by the latest change_direction call; after an undo this is the arm's own
    /// direction again.
    /// </summary>
    public Direction get_new_dir()
    {
        return this._new_dir;
    }

    /// <summary>
    /// Tweens the z rotation to +90 when isTurnLeft, else -90, over 0.3 seconds; DORotate targets
    /// an absolute angle, so repeated calls do not add up.
    /// </summary>
    private void set_rotation(Draggable d, bool isTurnLeft)
    {
        if (isTurnLeft)
        {
            d.transform.DORotate(new Vector3(0f, 0f, 90f), 0.3f);
        }
        else
        {
            d.transform.DORotate(new Vector3(0f, 0f, -90f), 0.3f);
        }
    }

    //return between the crenter of game center and the destination
    public float get_coordinates(float width, float height, bool isDouble)
    {
        // Returns the signed offset along the placement axis from this center to the new tile,
        // negative toward LEFT and DOWN. It stays 0 when which_direct_put is not open, or on an
        // arm center when it differs from direct.
        float result = 0f;
        // this_height steps one full tile height, this_width one tile width plus margin, and
        // bet_two half a height plus half a width plus margins. Example with width 123.04, height
        // 264 and game.margin 0: this_height 266.5, this_width 125.54, bet_two 2.5 + (387.04 +
        // 2.6) / 2 = 197.32.
        float this_height = height + 2.5f;
        float this_width = width + game.margin + 2.5f;
        float bet_two = 2.5f + ((width + height + (game.margin + 1.3f) * 2) / 2);
        // The hub is vertical only for an opening double, since a plain opener sets it false. A
        // vertical hub uses bet_two to the sides and this_height up and down; a horizontal hub
        // uses this_height for a plain tile on the sides, bet_two for a double, and bet_two up and
        // down.
        if (direct == Direction.CENTER)
        {
            if (this.isVertical)
            {
                if (available_directions[(int)Direction.RIGHT] && which_direct_put == Direction.RIGHT)
                {
                    result = bet_two;
                }
                else if (available_directions[(int)Direction.LEFT] && which_direct_put == Direction.LEFT)
                {
                    result = -1 * bet_two;
                }
                else if (available_directions[(int)Direction.UP] && which_direct_put == Direction.UP)
                {
                    result = this_height;
                }
                else if (available_directions[(int)Direction.DOWN] && which_direct_put == Direction.DOWN)
                {
                    result = -1 * this_height;
                }
            }
            else
            {
                if (available_directions[(int)Direction.RIGHT] && which_direct_put == Direction.RIGHT)
                {
                    if (isDouble)
                    {
                        result = bet_two;
                    }
                    else
                    {
                        result = this_height;
                    }
                }
                else if (available_directions[(int)Direction.LEFT] && which_direct_put == Direction.LEFT)
                {
                    if (isDouble)
                    {
                        result = -1 * bet_two;
                    }
                    else
                    {
                        result = -1 * this_height;
                    }
                }
                else if (available_directions[(int)Direction.UP] && which_direct_put == Direction.UP)
                {
                    result = bet_two;
                }
                else if (available_directions[(int)Direction.DOWN] && which_direct_put == Direction.DOWN)
                {
                    result = -1 * bet_two;
                }
            }
        }
        else if (direct == Direction.LEFT)
        {
            // Arm centers answer only for their own direction. On LEFT and RIGHT arms a vertical
            // center uses this_width for a double and bet_two for a plain tile, and a horizontal
            // one uses bet_two and this_height; UP and DOWN arms swap which isVertical value gets
            // which pair.
            if (which_direct_put == Direction.LEFT)
            {
                if (this.isVertical)
                {
                    if (available_directions[(int)Direction.LEFT])
                    {
                        if (isDouble)
                        {
                            result = -1 * this_width;
                        }
                        else
                        {
                            result = -1 * bet_two;
                        }
                    }
                }
                else
                {
                    if (available_directions[(int)Direction.LEFT])
                    {
                        if (isDouble)
                        {
                            result = -1 * bet_two;
                        }
                        else
                        {
                            result = -1 * this_height;
                        }
                    }
                }
            }
        }
        else if (direct == Direction.RIGHT)
        {
            if (which_direct_put == Direction.RIGHT)
            {
                if (this.isVertical)
                {
                    if (available_directions[(int)Direction.RIGHT])
                    {
                        if (isDouble)
                        {
                            result = this_width;
                        }
                        else
                        {
                            result = bet_two;
                        }
                    }
                }
                else
                {
                    if (available_directions[(int)Direction.RIGHT])
                    {
                        if (isDouble)
                        {
                            result = bet_two;
                        }
                        else
                        {
                            result = this_height;
                        }
                    }
                }
            }
        }
        else if (direct == Direction.UP)
        {
            if (which_direct_put == Direction.UP)
            {
                if (this.isVertical)
                {
                    if (available_directions[(int)Direction.UP])
                    {
                        if (isDouble)
                        {
                            result = bet_two;
                        }
                        else
                        {
                            result = this_height;
                        }
                    }
                }
                else
                {
                    if (available_directions[(int)Direction.UP])
                    {
                        if (isDouble)
                        {
                            result = this_width;
                        }
                        else
                        {
                            result = bet_two;
                        }
                    }
                }
            }
        }
        else if (direct == Direction.DOWN)
        {
            if (which_direct_put == Direction.DOWN)
            {
                if (this.isVertical)
                {
                    if (available_directions[(int)Direction.DOWN])
                    {
                        if (isDouble)
                        {
                            result = -1 * bet_two;
                        }
                        else
                        {
                            result = -1 * this_height;
                        }
                    }
                }
                else
                {
                    if (available_directions[(int)Direction.DOWN])
                    {
                        if (isDouble)
                        {
                            result = -1 * this_width;
                        }
                        else
                        {
                            result = -1 * bet_two;
                        }
                    }
                }
            }
        }
        // A result of 0 leaves the tile level with this center along the axis.
        return result;
    }
}

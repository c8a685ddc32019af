/*
 * Every position set here is local to its parent. With the unscaled canvas at (540, 960), a
 * child's coordinates are offsets from the screen centre; the board at (0, 160), for example, sits
 * at (540, 1120). build creates the board carrying Game, Bot, DominoesCreator and an AudioSource,
 * then the hands, score texts, buttons and hidden overlays, and wires each into Game's fields. The
 * two prefabs are made last, and from one of them the first GameCenter.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The start: builds the "Game" scene in code, as the Unity scene file would hold it (1080 x 1920, children
// in draw order, Game's fields wired as the inspector would), and registers it with the SceneManager.
public static class GameScene
{
    public static void register()
    {
        SceneManager.AddScene("Game", build);
    }

    static void build()
    {
        Transform canvas = create("Canvas", null, 540, 960, 1080, 1920).transform;

        GameObject board = create("board", canvas, 0, 160, 1000, 1200);
        board.tag = "game";
        board.AddComponent<Image>();
        // Game is added before Bot and DominoesCreator because their Awake looks it up with
        // GetComponent<Game>, and Unity runs Awake inside AddComponent. If Game were added later,
        // that lookup would find nothing.
        Game game = board.AddComponent<Game>();
        game.bot = board.AddComponent<Bot>();
        // The fields set below are read in DominoesCreator.Start, which Unity calls only after
        // this method has returned.
        game.dominoesCreator = board.AddComponent<DominoesCreator>();
        game.audio_source = board.AddComponent<AudioSource>();
        game.tile_choose_sound = new AudioClip { name = "tile_choose" };
        game.tile_move_sound = new AudioClip { name = "tile_move" };
        game.zoom = create("zoom", board.transform, 0, 0, 1000, 1200);

        game.hand = create("hand", canvas, 0, -790, 1080, 300);
        game.hand.AddComponent<Image>();
        game.hand.AddComponent<DropZone>();
        game.hand.AddComponent<HorizontalLayoutGroup>();
        // The three bot hands, 360 wide at x -360, 0 and 360, together cover the full 1080 width
        // near the top.
        game.bot_hand = bot_hand("bot_hand", canvas, 0);
        game.bot_hand2 = bot_hand("bot_hand2", canvas, -360);
        game.bot_hand3 = bot_hand("bot_hand3", canvas, 360);

        game.my_score_text = text("my_score_text", canvas);
        game.my_score_limit_text = text("my_score_limit_text", canvas);
        game.bot_score_text = text("bot_score_text", canvas);
        game.bot_score_limit_text = text("bot_score_limit_text", canvas);
        game.bot2_score_text = text("bot2_score_text", canvas);
        game.bot2_score_limit_text = text("bot2_score_limit_text", canvas);
        game.bot3_score_text = text("bot3_score_text", canvas);
        game.bot3_score_limit_text = text("bot3_score_limit_text", canvas);
        game.board_number_text = text("board_number_text", canvas);
        game.game_type_text = text("game_type_text", canvas);
        game.bet_text = text("bet_text", canvas);

        GameObject take_domino = create("take_domino_button", canvas, 400, -560, 200, 100);
        take_domino.AddComponent<Image>();
        game.take_domino_button = take_domino.AddComponent<Button>();
        // The boneyard button starts disabled; clicks reach take_domino only once interactable is
        // set to true.
        game.take_domino_button.interactable = false;
        game.take_domino_button.onClick.AddListener(game.dominoesCreator.take_domino);
        text("boneyard_text", take_domino.transform).text = "Boneyard";
        GameObject menu = create("menu_button", canvas, -400, -560, 200, 100);
        menu.AddComponent<Image>();
        menu.AddComponent<Button>().onClick.AddListener(game.back_to_menu);

        game.player_pass_text = pass_text("player_pass_text", canvas);
        game.opponent_pass_text = pass_text("opponent_pass_text", canvas);
        game.panel = create("panel", canvas, 0, 0, 1080, 1920);
        game.panel.AddComponent<Image>();
        game.panel.SetActive(false);

        // prefabs, kept off the canvas
        game.gameCenterPrefab = game_center(null, null, -5000);
        GameObject domino = create("domino", null, -5000, -5000, 123.04f, 264);
        domino.AddComponent<Domino>();
        domino.AddComponent<Draggable>();
        domino.AddComponent<Image>();
        // The hand's HorizontalLayoutGroup lays tiles out by this preferred size, so seven tiles
        // take 7 x 123.04 = 861.28 of the hand's 1080 width.
        LayoutElement layout = domino.AddComponent<LayoutElement>();
        layout.preferredWidth = 123.04f;
        layout.preferredHeight = 264;
        domino.AddComponent<CanvasGroup>();
        game.dominoesCreator.domino_prefab = domino;

        // Built like the prefab, but placed at the zoom object's origin with gameCenterPrefab
        // pointing at the prefab. As gameCenter_list[0] it takes the opening tile in
        // Bot.find_moves.
        GameCenter first = game_center(game.gameCenterPrefab, game.zoom.transform, 0).GetComponent<GameCenter>();
        first.zoom = game.zoom;
        game.gameCenter_list = new List<GameCenter> { first };
        game.selected_game_center = first;
        game.isTurn = true;
    }

    static GameObject create(string name, Transform parent, float x, float y, float width, float height)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        return go;
    }

    static Text text(string name, Transform parent) => create(name, parent, 0, 0, 200, 60).AddComponent<Text>();

    static TextMeshProUGUI pass_text(string name, Transform parent)
    {
        TextMeshProUGUI pass = create(name, parent, 0, 0, 300, 100).AddComponent<TextMeshProUGUI>();
        pass.text = "pass";
        pass.gameObject.SetActive(false);
        return pass;
    }

    static GameObject bot_hand(string name, Transform parent, float x)
    {
        // The CanvasGroup stops raycasts for the hand and its children, so bot tiles cannot be
        // tapped or dragged.
        GameObject hand = create(name, parent, x, 880, 360, 264);
        hand.AddComponent<HorizontalLayoutGroup>();
        hand.AddComponent<CanvasGroup>().blocksRaycasts = false;
        return hand;
    }

    // children [0] "center", [1..4] the places where a tile can go; a prefab (prefab == null) points at itself
    static GameObject game_center(GameObject prefab, Transform parent, float position)
    {
        // position is used for both x and y.
        GameObject go = create("game_center", parent, position, position, 123.04f, 264);
        GameCenter gc = go.AddComponent<GameCenter>();
        go.AddComponent<Draggable>();
        create("center", go.transform, 0, 0, 123.04f, 264);
        string[] names = { "center_left", "center_right", "center_up", "center_down" };
        gc.center_list = new GameObject[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            gc.center_list[i] = create(names[i], go.transform, 0, 0, 123.04f, 264);
            gc.center_list[i].AddComponent<Image>();
            // The four places start hidden, each with an Image so that it can be hit once shown.
            gc.center_list[i].SetActive(false);
        }
        gc.gameCenterPrefab = prefab ?? go;
        return go;
    }
}

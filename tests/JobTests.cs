/*
 * Checks the jobs of the Game scene end to end. Each test starts a round with Play.start, passing
 * a number and then name–value setting pairs. It acts through taps and drags on the touch screen,
 * runs frames with Engine.Run where the outcome takes time, and then asserts on texts, hand
 * children, the board lists, PlayerPrefs or the sounds and analytics the stubs recorded. Values
 * that show only briefly, such as a pass message or the board number, are caught in the per-frame
 * callback of Engine.Run rather than read after it.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// One test a job of shared/JOBS.md, played through the Game scene.
public class JobTests
{
    [Fact]
    public void Start_opens_with_the_settings_and_deals()
    {
        Game g = Play.start(1, "isMuggin", 1, "game_name", "Muggins", "bet", 250, "sound", 0);
        Assert.Equal(new[] { "0", "/50", "0", "/50" }, new[] { g.my_score_text.text, g.my_score_limit_text.text, g.bot_score_text.text, g.bot_score_limit_text.text });
        Assert.Equal("Muggins", g.game_type_text.text);
        Assert.Equal("250", g.bet_text.text);
        Assert.True(g.board_number_text.gameObject.activeSelf);
        Assert.True(g.take_domino_button.gameObject.activeSelf);
        Assert.False(g.audio_source.enabled);
        Assert.Equal(7, Play.tiles(g.hand).Count);
        Assert.Equal(7, Play.tiles(g.bot_hand).Count);
        // 7 + 7 in hand plus 14 in the boneyard accounts for all 28 tiles.
        Assert.Equal(14, g.dominoesCreator.remaining_count);
        Assert.True(g.isTurn);
    }

    [Fact]
    public void Select_lifts_the_tile_shows_its_places_and_puts_back_the_first()
    {
        Game g = Play.start(1, "isMuggin", 1);
        // The opening tile goes onto the board wherever it is dropped, so dragging any tile to the
        // board's centre is the usual first move.
        Play.drag(Play.tiles(g.hand)[0].gameObject, g.transform.position);
        // Lifting a tile that fits an open end must activate places; tapping another hand tile
        // must return the first tile to the hand and lift the second.
        Domino first = Play.tiles(g.hand).First(d => Play.fits(g, d));
        Play.tap(first.gameObject);
        Assert.Same(first.gameObject, g.holded_domino_object);
        Assert.NotSame(g.hand.transform, first.transform.parent);
        Assert.NotEmpty(Play.places(g));
        Domino second = Play.tiles(g.hand)[0];
        Play.tap(second.gameObject);
        Assert.Same(g.hand.transform, first.transform.parent);
        Assert.Same(second.gameObject, g.holded_domino_object);
    }

    [Fact]
    public void Tapping_a_shown_place_puts_the_tile_on_the_board_and_passes_the_turn()
    {
        Game g = Play.start(1, "isMuggin", 1);
        Play.drag(Play.tiles(g.hand)[0].gameObject, g.transform.position);
        int[] ends = g.numbers.ToArray();
        Domino tile = Play.tiles(g.hand).First(d => Play.fits(g, d));
        Play.tap(tile.gameObject);
        Play.tap(Play.places(g)[0], false);
        Assert.True(tile.isUsed);
        Assert.Same(g.zoom.transform, tile.transform.parent);
        Assert.NotEqual(ends, g.numbers);
        Assert.False(g.isTurn);
    }

    [Fact]
    public void Dragging_places_the_opening_anywhere_a_later_tile_at_the_shown_place_and_returns_a_misfit()
    {
        Game g = Play.start(1, "isMuggin", 1);
        Domino opening = Play.tiles(g.hand)[0];
        // The opening is accepted even at a point far from the board's centre; a tile that fits no
        // open end, dragged to the centre, comes back to the hand.
        Play.drag(opening.gameObject, new Vector2(300, 1500));
        Assert.True(opening.isUsed);
        Domino misfit = Play.tiles(g.hand).First(d => !Play.fits(g, d));
        Play.drag(misfit.gameObject, g.transform.position);
        Assert.False(misfit.isUsed);
        Assert.Same(g.hand.transform, misfit.transform.parent);
        Domino tile = Play.tiles(g.hand).First(d => Play.fits(g, d));
        // The end point is asked for only after the tile is lifted, when the places are showing. 3
        // counts the opening, the other side's answer and this tile.
        UnityEngine.EventSystems.TouchInput.Drag(tile.transform.position, () => Play.places(g).Count > 0 ? Play.places(g)[0].transform.position : tile.transform.position);
        Assert.True(tile.isUsed);
        Assert.Equal(3, g.dominoes.Count);
    }

    [Fact]
    public void Dragging_a_tile_along_the_hand_reorders_it()
    {
        Game g = Play.start(1);
        Domino first = Play.tiles(g.hand)[0];
        // Dropping 40 units right of the last tile moves the first tile to the last index, without
        // changing the hand's size.
        Play.drag(first.gameObject, Play.tiles(g.hand)[6].transform.position + new Vector3(40, 0, 0));
        Assert.Equal(6, Play.tiles(g.hand).IndexOf(first));
        Assert.Equal(7, Play.tiles(g.hand).Count);
    }

    [Fact]
    public void Three_bots_move_in_turn_after_you_and_the_turn_comes_back()
    {
        Game g = Play.start(2, "number_of_players", 4, "isBlock", 1);
        Play.drag(Play.tiles(g.hand)[0].gameObject, g.transform.position);
        // With four players, each bot has answered the opening once: 7 − 1 = 6 tiles each, four
        // tiles on the board, and the turn back at bot index 0.
        Assert.Equal(new[] { 6, 6, 6 }, new[] { g.bot_hand, g.bot_hand2, g.bot_hand3 }.Select(h => Play.tiles(h).Count));
        Assert.Equal(4, g.dominoes.Count);
        Assert.True(g.isTurn);
        Assert.Equal(0, g.bot.which_bot);
    }

    [Fact]
    public void Muggins_gives_a_multiple_of_five_to_the_mover_and_shows_the_count()
    {
        Game g = Play.start(3, "isMuggin", 1);
        // A non-double tile whose pips sum to a multiple of five, for example 2|3 → 5. The first
        // non-empty board number is kept, since the text may change later.
        Domino fives = Play.tiles(g.hand).First(d => !d.isDouble && (d.top + d.bottom) % 5 == 0);
        Play.drag(fives.gameObject, g.transform.position, false);
        string board_number = "";
        Engine.Run(60, () => board_number = board_number != "" ? board_number : g.board_number_text.text);
        Assert.Equal((fives.top + fives.bottom).ToString(), board_number);
        Assert.Equal(board_number, g.my_score_text.text);
    }

    [Fact]
    public void The_boneyard_lights_when_you_cannot_move_and_a_tap_draws_a_tile()
    {
        Game g = Play.start(1, "isMuggin", 1);
        Play.drag(Play.tiles(g.hand)[0].gameObject, g.transform.position, false);
        Play.set_tiles(g.bot.dominoes1, g.bot.numbers1, 3, 6);
        Play.set_tiles(g.dominoesCreator.myHand_dominoes, g.dominoesCreator.my_numbers, 0, 1);
        Engine.Run(60);
        Assert.True(g.take_domino_button.interactable);
        Play.tap(g.take_domino_button.gameObject);
        Assert.Equal(7, Play.tiles(g.hand).Count);
        // After the opening and one draw the hand is back to 6 + 1 = 7, and the boneyard drops
        // from 14 to 13.
        Assert.Equal(13, g.dominoesCreator.remaining_count);
        Assert.All(Play.tiles(g.hand), d => Assert.Equal(Play.fits(g, d) ? 1f : 0.5f, d.GetComponent<Image>().alpha));
    }

    [Fact]
    public void A_side_that_cannot_move_passes_and_the_turn_goes_on()
    {
        Game g = Play.start(1, "isBlock", 1);
        Play.drag(Play.tiles(g.hand)[0].gameObject, g.transform.position, false);
        Play.set_tiles(g.bot.dominoes1, g.bot.numbers1, 0, 0);
        bool shown = false;
        Engine.Run(60, () => shown |= g.opponent_pass_text.gameObject.activeSelf);
        Assert.True(shown);
        Assert.True(g.isTurn);
        // The bot's hand stays at 7 because it passed. The pass text is caught per frame, since it
        // need not stay visible until Run ends.
        Assert.Equal(7, Play.tiles(g.bot_hand).Count);
    }

    [Fact]
    public void A_round_ends_scores_are_kept_and_its_winner_moves_first_in_the_next()
    {
        Game g = Play.start(3, "isBlock", 1, "win_score", 500);
        Play.play_turns(100);
        Game next = Play.game;
        Assert.NotSame(g, next);
        int winner = PlayerPrefs.GetInt("round_winner");
        // A winner of 0 makes the next round start with no tile on the table, and any other winner
        // with one. The score total carries over through PlayerPrefs into the newly loaded Game.
        Assert.Equal(winner == 0 ? 0 : 1, next.cards_on_table_number);
        Assert.Equal(PlayerPrefs.GetInt("myscore").ToString(), next.my_score_text.text);
        Assert.Equal(PlayerPrefs.GetInt("botscore").ToString(), next.bot_score_text.text);
        Assert.Equal(g.my_score + g.bot_score, next.my_score + next.bot_score);
        Assert.True(next.my_score + next.bot_score > 0);
    }

    [Fact]
    public void Hints_brighten_the_tiles_that_fit_and_dim_the_rest()
    {
        Game g = Play.start(1, "isMuggin", 1, "hint", 1);
        Play.drag(Play.tiles(g.hand)[0].gameObject, g.transform.position);
        Assert.All(Play.tiles(g.hand), d => Assert.Equal(Play.fits(g, d) ? 1f : 0.5f, d.GetComponent<Image>().alpha));
        // At least one dimmed tile must exist, so the alpha check cannot pass vacuously.
        Assert.Contains(Play.tiles(g.hand), d => !Play.fits(g, d));
    }

    [Fact]
    public void The_first_double_in_Muggins_becomes_the_spinner_with_four_open_ends()
    {
        Game g = Play.start(1, "isMuggin", 1);
        Domino dbl = Play.tiles(g.hand).First(d => d.isDouble);
        Play.drag(dbl.gameObject, g.transform.position, false);
        bool[] open_ends = null;
        int[] numbers = null;
        // as the turn passes, before the bot answers
        Engine.Run(60, () =>
        {
            // Caught on the first frame after the turn passes, before the bot's move changes the
            // open ends.
            if (!g.isTurn && open_ends == null)
            {
                open_ends = g.gameCenter_list.Last().available_directions.ToArray();
                numbers = g.numbers.ToArray();
            }
        });
        Assert.True(dbl.isSpinner && g.gameCenter_list.Last(gc => gc.direct == GameCenter.Direction.CENTER).isSpinner);
        Assert.Equal(new[] { true, true, true, true }, open_ends);
        Assert.Equal(Enumerable.Repeat(dbl.top, 4), numbers);
    }

    [Fact]
    public void After_each_move_the_board_keeps_every_tile_and_place_inside()
    {
        Game g = Play.start(1, "isMuggin", 1);
        Play.play_turns(14);
        Assert.True(g.dominoes.Count >= 8);
        // After 14 turns there are at least 8 tiles and the zoom has shrunk below 1; every tile
        // and place must stay within 500 across and 600 up or down from the board's centre.
        Assert.True(g.zoom.transform.localScale.x < 1f);
        Vector3 centre = g.transform.position;
        foreach (Vector3 p in g.dominoes.Select(d => d.transform.position).Concat(Play.places(g).Select(p => p.transform.position)))
            Assert.True(System.Math.Abs(p.x - centre.x) < 500 && System.Math.Abs(p.y - centre.y) < 600, p.ToString());
    }

    [Fact]
    public void The_menu_button_loads_the_menu()
    {
        Play.start(1);
        Play.tap(GameObject.Find("menu_button"));
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData(SystemLanguage.Portuguese, "Draw", "Compra")]
    [InlineData(SystemLanguage.Turkish, "Draw", "Çekmeli domino")]
    public void The_title_comes_from_the_system_language(SystemLanguage language, string game_name, string title)
    {
        Assert.Equal(title, Play.start(1, "lang", language, "game_name", game_name).game_type_text.text);
    }

    [Fact]
    public void Analytics_log_the_screen_the_coins_and_a_continued_round()
    {
        Play.start(1, "coins", 250, "isContinued", 1, "game_name", "Draw", "number_of_players", 4);
        // The expected lines in the order they are logged while the scene starts: the round start,
        // both screens, then the coin band.
        Assert.Equal(new[] { "event Round / START: Draw MEDIUM / P_score: 0 B_Score: 0 / 1", "screen Game 4 Players", "screen Game", "event Game / Coins / 100-500 / 1" },
            GoogleAnalyticsV3.instance.lines);
    }

    [Fact]
    public void Choosing_and_moving_a_tile_play_their_sounds_and_none_when_muted()
    {
        Game g = Play.start(1);
        Play.drag(Play.tiles(g.hand)[0].gameObject, g.transform.position);
        Assert.Equal(new[] { "tile_choose", "tile_move" }, g.audio_source.played.Take(2).Select(c => c.name));
        g = Play.start(1, "sound", 0);
        Play.drag(Play.tiles(g.hand)[0].gameObject, g.transform.position);
        // With sound 0 the audio source is disabled, so the stub's PlayOneShot records nothing.
        Assert.Empty(g.audio_source.played);
    }
}

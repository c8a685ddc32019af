/*
 * Sets up Game scenes through Play and checks single rules directly: ends scoring, who gets the
 * fives, round winners, line turning, localization, the deal, continuing, and the bots' moves.
 * Most tests set the Game's fields or rewrite hands with Play.set_tiles, then call one method or
 * run frames and read fields, PlayerPrefs or the active scene. Where a bot has to move on
 * rewritten tiles, the opening drag is made with settle false, so the hands are changed before any
 * frame lets the bot move.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The rules and branches that the jobs rest on.
public class RuleTests
{
    /// <summary>
    /// Sums top plus bottom over tiles not yet played, so a hand's remaining pips exclude what went
    /// to the table.
    /// </summary>
    static int pips(System.Collections.Generic.IEnumerable<Domino> dominoes) => dominoes.Where(d => !d.isUsed).Sum(d => d.top + d.bottom);

    // ends 5, 7 (a double), 2, 4
    [Theory]
    [InlineData(false, new[] { 0, 0, 0, 0 }, 19)]
    [InlineData(true, new[] { 2, 0, 0, 0 }, 21)]
    [InlineData(true, new[] { 2, 1, 0, 0 }, 19)]
    [InlineData(true, new[] { 2, 1, 1, 0 }, 21)]
    [InlineData(true, new[] { 2, 1, 0, 3 }, 23)]
    [InlineData(true, new[] { 2, 1, 1, 1 }, 25)]
    public void Board_count_adds_the_open_ends_of_each_arm(bool haveDouble, int[] number_of_domino, int count)
    {
        // Muggins is switched on, and the ends, double flags, per-arm counts and table count are
        // overwritten directly, so calculate_multiple_of_five reads only these values and not the
        // dealt game.
        Game g = Play.start(1, "isMuggin", 1);
        g.numbers = new[] { 5, 7, 2, 4 };
        g.numbers_isDouble = new[] { false, true, false, false };
        g.number_of_domino = number_of_domino;
        g.haveDouble = haveDouble;
        g.cards_on_table_number = 5;
        Assert.Equal(count, g.calculate_multiple_of_five());
    }

    // scores: you, bot, bot2, bot3
    [Theory]
    [InlineData(2, false, true, 0, 10, new[] { 10, 0, 0, 0 })]
    [InlineData(2, true, true, 0, 10, new[] { 0, 10, 0, 0 })]
    [InlineData(2, false, true, 0, 12, new[] { 0, 0, 0, 0 })]
    [InlineData(4, true, true, 0, 10, new[] { 0, 0, 0, 0 })]
    [InlineData(4, false, false, 1, 10, new[] { 0, 0, 10, 0 })]
    [InlineData(4, true, false, -1, 10, new[] { 0, 0, 0, 10 })]
    public void Fives_go_to_the_mover(int players, bool isTurn, bool isReverse, int which_bot, int count, int[] scores)
    {
        // Each row fixes whose move it is (isTurn, isReverse, which_bot) and the count. A count of
        // 12 gives nothing, and with four players, isTurn true and isReverse true no score
        // changes, as the table expects.
        Game g = Play.start(1, "isMuggin", 1, "number_of_players", players);
        g.isTurn = isTurn;
        g.bot.which_bot = which_bot;
        g.add_five_to_score(count, isReverse);
        Assert.Equal(scores, new[] { g.my_score, g.bot_score, g.bot2_score, g.bot3_score });
    }

    [Fact]
    public void An_emptied_hand_wins_the_others_pips_and_the_score_is_kept()
    {
        // Seat 2 (bot2) is emptied by marking every tile used and zeroing its count. The expected
        // points are the other three hands' unplayed pips, taken before change_turn can alter
        // them.
        Game g = Play.start(1, "number_of_players", 4, "game_name", "Draw", "win_score", 500);
        g.bot.dominoes2.ForEach(d => d.isUsed = true);
        g.bot_number_dominoes2 = 0;
        int points = pips(Play.tiles(g.hand)) + pips(g.bot.dominoes1) + pips(g.bot.dominoes3);
        g.change_turn(false);
        // Sixty frames let the round end and the next scene set up, so the score text is read from
        // the fresh Play.game, not g.
        Engine.Run(60);
        Assert.Equal(2, PlayerPrefs.GetInt("round_winner"));
        Assert.Equal(points, PlayerPrefs.GetInt("bot2score"));
        Assert.Equal(points.ToString(), Play.game.bot2_score_text.text);
    }

    [Fact]
    public void A_blocked_board_goes_to_the_fewest_pips()
    {
        // Both ends are 7, a value outside the 0 to 6 pips that later tests pick from, and the
        // boneyard is empty, so no side can move and the board counts as blocked.
        Game g = Play.start(4, "game_name", "Draw");
        g.numbers = new[] { 7, 7, -1, -1 };
        g.cards_on_table_number = 1;
        g.dominoesCreator.remaining_count = 0;
        int mine = pips(Play.tiles(g.hand)), bots = pips(g.bot.dominoes1);
        g.change_turn(false);
        Engine.Run(60);
        Assert.NotEqual(mine, bots);
        Assert.Equal(mine < bots ? 0 : 1, PlayerPrefs.GetInt("round_winner"));
        // The lower hand wins the difference. For example, 20 against 33 stores 13 under myscore.
        // The inequality check first rules out a tie, where the winner would be unclear.
        Assert.Equal(System.Math.Abs(mine - bots), PlayerPrefs.GetInt(mine < bots ? "myscore" : "botscore"));
    }

    [Fact]
    public void Reaching_the_win_score_ends_the_game()
    {
        // bot_score already equals win_score, so the next change_turn is expected to go to Menu
        // and clear isContinued instead of playing on.
        Game g = Play.start(1, "isMuggin", 1, "win_score", 50);
        g.bot_score = 50;
        g.change_turn(false);
        Engine.Run(60);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Equal(0, PlayerPrefs.GetInt("isContinued"));
    }

    [Theory]
    [InlineData(1, 1, true, GameCenter.Direction.UP)]
    [InlineData(1, 4, true, GameCenter.Direction.LEFT)]
    [InlineData(0, 2, false, GameCenter.Direction.RIGHT)]
    public void A_long_line_turns_and_turns_back(int isMuggin, int on_the_right, bool turns, GameCenter.Direction direction)
    {
        Game g = Play.start(1, "isMuggin", isMuggin);
        // A fresh GameCenter heading RIGHT is asked whether its arm, with on_the_right tiles on
        // it, turns. Per the rows, Muggins turns UP at 1 and LEFT at 4, and without Muggins 2
        // tiles does not turn.
        GameCenter gc = Object.Instantiate(g.gameCenterPrefab).GetComponent<GameCenter>();
        gc.direct = GameCenter.Direction.RIGHT;
        gc.set_availability();
        g.number_of_domino[(int)GameCenter.Direction.RIGHT] = on_the_right;
        gc.check_changing_direction();
        Assert.Equal(turns, gc.get_change());
        Assert.Equal(direction, gc.direct);
        Assert.True(gc.available_directions[(int)direction]);
        // Undo must restore both the direction and its availability flag, whether or not a turn
        // happened.
        gc.undo_changing_direction();
        Assert.Equal(GameCenter.Direction.RIGHT, gc.direct);
        Assert.True(gc.available_directions[(int)GameCenter.Direction.RIGHT]);
    }

    [Theory]
    [InlineData("Block", 0, "Bloklu domino")]
    [InlineData("Block", 1, "BLOKLU DOMİNO")]
    [InlineData("Block", 2, "bloklu domino")]
    [InlineData("Block", 3, "Bloklu Domino")]
    [InlineData("Menu", 1, "NoTxt")]
    public void Texts_come_in_their_mode_and_a_missing_key_gives_NoTxt(string key, int mode, string text)
    {
        // Modes 0 to 3 pick the casing of the same Turkish text. Row 1 expects the dotted capital
        // İ, so the upper-casing follows Turkish rules.
        LocalizationManager.LoadLocalizedText("tr");
        Assert.Equal(text, LocalizationManager.GetLocalizedText(key, mode));
    }

    [Theory]
    [InlineData(0, 4, 5, 8)]
    [InlineData(1, 2, 7, 0)]
    public void The_deal_suits_the_mode_and_the_players(int isBlock, int players, int each, int boneyard)
    {
        // In Draw with four players, 4 hands of 5 leave 8 in the boneyard and the draw button is
        // shown. Block with two deals 7 each, keeps no boneyard and hides the button.
        Game g = Play.start(1, "isBlock", isBlock, "number_of_players", players);
        Assert.All(new[] { g.hand, g.bot_hand, g.bot_hand2, g.bot_hand3 }.Take(players), h => Assert.Equal(each, Play.tiles(h).Count));
        Assert.Equal(boneyard, g.dominoesCreator.remaining_count);
        Assert.Equal(isBlock == 0, g.take_domino_button.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(0, false, 0, 0, "Game", 1, 0, 0)]
    [InlineData(3, false, 0, 0, "Game", 1, 1, 2)]
    [InlineData(1, true, 0, 0, "Menu", 0, 0, 0)]
    [InlineData(1, false, 50, 0, "Menu", 0, 0, 0)]
    [InlineData(1, false, 50, 1, "Game", 1, 1, 0)]
    public void Continuing_sets_who_moves_next_or_ends_the_game(int round_winner, bool finished, int bot_score, int tutorial, string scene, int continued, int isTurn, int which_bot)
    {
        Game g = Play.start(1, "tutorial", tutorial);
        g.bot_score = bot_score;
        PlayerPrefs.SetInt("round_winner", round_winner);
        g.isFinished = finished;
        g.dominoesCreator.continue_game();
        // One frame is enough for the scene switch to show in GetActiveScene.
        Engine.Frame();
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        // Rows: a winner of 3 stores isTurn 1 and which_bot 2. A finished game, or bot_score 50
        // outside the tutorial, returns to Menu with isContinued 0, while the tutorial keeps
        // playing at the same score.
        Assert.Equal(new[] { continued, isTurn, which_bot }, new[] { PlayerPrefs.GetInt("isContinued"), PlayerPrefs.GetInt("isTurn"), PlayerPrefs.GetInt("which_bot") });
    }

    // After your 3|5 the ends are 5 and 3; the bot holds 3|0, 5|5, 3|2, 5|6, 3|5, 1|1, 4|6.
    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    public void The_bot_chooses_by_hardness(int hardness)
    {
        Game g = Play.start(1, "isMuggin", 1, "hardness", hardness);
        // The ends become 5 and 3. settle is false so the bot's tiles are rewritten before it can
        // move.
        Play.drag(Play.tiles(g.hand)[0].gameObject, g.transform.position, false);
        Play.set_tiles(g.bot.dominoes1, g.bot.numbers1, 3, 0, 5, 5, 3, 2, 5, 6, 3, 5, 1, 1, 4, 6);
        Engine.Run(60);
        Domino played = g.bot.dominoes1.Single(d => d.isUsed);
        if (hardness == 0)
            Assert.True(new[] { played.top, played.bottom }.Intersect(new[] { 3, 5 }).Any());
        else
            Assert.Equal(hardness == 1 ? (5, 6) : (3, 5), (played.top, played.bottom));
    }

    [Fact]
    public void A_bot_with_no_fitting_tile_draws_until_it_can_play()
    {
        Game g = Play.start(1, "game_name", "Draw");
        Play.drag(Play.tiles(g.hand)[0].gameObject, g.transform.position, false);
        // Every bot tile becomes 0|0, which fits neither end, so the bot must draw.
        Play.set_tiles(g.bot.dominoes1, g.bot.numbers1, 0, 0);
        Engine.Run(60);
        // The two-player Draw boneyard starts at 14, so what it lost is what the bot drew. The
        // hand keeps 7 plus those, less the one tile played, and the last tile drawn is the one
        // played.
        int drawn = 14 - g.dominoesCreator.remaining_count;
        Assert.True(drawn > 0);
        Assert.Equal(7 + drawn - 1, Play.tiles(g.bot_hand).Count);
        Assert.True(g.bot.dominoes1.Last().isUsed);
    }

    [Fact]
    public void Four_bots_in_Muggins_score_their_own_fives()
    {
        Game g = Play.start(3, "isMuggin", 1, "number_of_players", 4, "hardness", 2);
        Play.drag(Play.tiles(g.hand)[0].gameObject, g.transform.position, false);
        Play.set_tiles(g.bot.dominoes1, g.bot.numbers1, 3, 0);
        Play.set_tiles(g.bot.dominoes2, g.bot.numbers2, 0, 5);
        Play.set_tiles(g.bot.dominoes3, g.bot.numbers3, 5, 0);
        // Frames run until the turn comes back to you, capped at 600 so a stuck game fails the
        // asserts instead of hanging.
        for (int i = 0; i < 600 && !g.isTurn; i++)
            Engine.Frame();
        Engine.Run(60);
        Assert.Equal(new[] { 0, 5, 10, 5 }, new[] { g.my_score, g.bot_score, g.bot2_score, g.bot3_score });
    }

    [Fact]
    public void A_side_that_cannot_move_with_no_boneyard_passes_to_the_next()
    {
        Game g = Play.start(2, "number_of_players", 4, "isBlock", 1);
        Play.drag(Play.tiles(g.hand)[0].gameObject, g.transform.position, false);
        // v is the first pip value on no end, so v|v tiles cannot be played by you or bot1.
        int v = Enumerable.Range(0, 7).First(n => !g.numbers.Contains(n));
        Play.set_tiles(g.dominoesCreator.myHand_dominoes, g.dominoesCreator.my_numbers, v, v);
        Play.set_tiles(g.bot.dominoes1, g.bot.numbers1, v, v);
        bool shown = false;
        for (int i = 0; i < 600 && !g.isTurn; i++)
        {
            Engine.Frame();
            // The pass text is checked every frame, since it may be hidden again before the loop
            // ends.
            shown |= g.opponent_pass_text.gameObject.activeSelf;
        }
        Assert.True(shown);
        // Bot1 keeps all 7 tiles while bot2 and bot3 each play one. Block has no boneyard, so
        // nobody draws.
        Assert.Equal(new[] { 7, 6, 6 }, new[] { g.bot_hand, g.bot_hand2, g.bot_hand3 }.Select(h => Play.tiles(h).Count));
        // back to you, who cannot move while only a later bot can: you pass too
        v = Enumerable.Range(0, 7).First(n => !g.numbers.Contains(n));
        Play.set_tiles(g.dominoesCreator.myHand_dominoes, g.dominoesCreator.my_numbers, v, v);
        Play.set_tiles(g.bot.dominoes1, g.bot.numbers1, v, v);
        shown = false;
        // The callback runs each frame and keeps a record of whether your pass text was ever
        // shown.
        Engine.Run(60, () => shown |= g.player_pass_text.gameObject.activeSelf);
        Assert.True(shown);
    }
}

/*
 * Plays the bots' turns: play_routine lists each legal placement for the current bot's unused
 * tiles. It draws from the boneyard until a placement appears or the boneyard runs out, then
 * passes or drops the chosen tile through its GameCenter. In a four-player game which_bot steps 0,
 * 1, 2 as the bots finish, and DominoesCreator also reads it. The bot lists are the ones
 * DominoesCreator.take deals into, so a drawn tile shows up in the next find_moves.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Bot : MonoBehaviour
{
    // 0-based bot to move: 0 -> dominoes1/numbers1/bot_hand, 1 -> ...2/bot_hand2, 2 -> ...3/bot_hand3
    public int which_bot;
    // numbersK holds the top and bottom of dominoesK[i] at 2i and 2i+1
    public List<int> numbers1 = new List<int>(), numbers2 = new List<int>(), numbers3 = new List<int>();
    public List<Domino> dominoes1 = new List<Domino>(), dominoes2 = new List<Domino>(), dominoes3 = new List<Domino>();
    private Game game;

    private void Awake()
    {
        game = GetComponent<Game>();
    }

    public void play()
    {
        StartCoroutine(play_routine());
    }

    IEnumerator play_routine()
    {
        // Checked once a frame, so the bot acts only when no tween is left.
        while (DOTween.TotalPlayingTweens() != 0)
            yield return null;
        if (which_bot < 0)
            which_bot = 0;
        if (which_bot >= 3)
        {
            turn_back_to_player();
            yield break;
        }
        int index = which_bot;
        List<Domino> dominoes = new List<Domino>[] { dominoes1, dominoes2, dominoes3 }[index];
        List<(Domino tile, GameCenter gc, int k)> moves = find_moves(dominoes);
        while (moves.Count == 0 && game.dominoesCreator.remaining_count > 0)
        {
            game.dominoesCreator.draw(index);
            moves = find_moves(dominoes);
        }
        // With no move and an empty boneyard the bot passes. In four-player play bots 0 and 1 hand
        // on to the next bot, while bot 2, or the single bot of a two-player game, gives the turn
        // back.
        if (moves.Count == 0)
        {
            game.pass_for_bot();
            if (game.number_of_player == 4 && which_bot < 2)
            {
                which_bot++;
                game.change_turn(false);
            }
            else
                turn_back_to_player();
            yield break;
        }
        (Domino tile, GameCenter gc, int k) move = choose(moves);
        game.selected_direct = move.k;
        if (game.number_of_player == 4)
            which_bot = index + 1;
        move.gc.OnDrop(move.tile.GetComponent<Draggable>(), false);
        // Example: bot 1 plays and isTurn stays false, so which_bot is 1 while the five-count is
        // scored, then 2, and change_turn moves on. After bot 2 it becomes 3 and change_turn is
        // skipped, so a later play call goes to turn_back_to_player.
        if (game.number_of_player == 4)
        {
            which_bot = game.isTurn ? -1 : index;
            game.add_five_to_score(game.calculate_multiple_of_five(), false);
            which_bot = game.isTurn ? 0 : index + 1;
            if (!game.isTurn && which_bot < 3)
                game.change_turn(false);
        }
    }

    void turn_back_to_player()
    {
        which_bot = 0;
        game.isTurn = true;
        game.change_hand_alpha(true, 0);
        game.change_turn(false);
    }

    // Each move is a tile, the GameCenter and the open end k where it fits; the opening tile goes to the first center.
    List<(Domino tile, GameCenter gc, int k)> find_moves(List<Domino> dominoes)
    {
        List<(Domino tile, GameCenter gc, int k)> moves = new List<(Domino tile, GameCenter gc, int k)>();
        foreach (Domino domino in dominoes)
        {
            if (domino.isUsed)
                continue;
            if (game.cards_on_table_number == 0)
                moves.Add((domino, game.gameCenter_list[0], 0));
            else
                foreach (GameCenter gc in game.gameCenter_list)
                    for (int k = 0; k < game.numbers.Length; k++)
                        if (gc.gameObject.activeSelf && gc.available_directions[k] && (game.numbers[k] == domino.top || game.numbers[k] == domino.bottom))
                            moves.Add((domino, gc, k));
        }
        return moves;
    }

    // hardness 0: any move at random; 1: the tile with most pips; 2: in Muggins the move that leaves
    // the highest board count that is a multiple of five, else the tile with most pips
    (Domino tile, GameCenter gc, int k) choose(List<(Domino tile, GameCenter gc, int k)> moves)
    {
        if (game.hardness == 0)
            return moves[Random.Range(0, moves.Count)];
        (Domino tile, GameCenter gc, int k) best = moves[0];
        int best_count = 0;
        foreach ((Domino tile, GameCenter gc, int k) move in moves)
        {
            if (move.tile.top + move.tile.bottom > best.tile.top + best.tile.bottom)
                best = move;
        }
        if (game.hardness < 2 || !game.isMuggin || game.cards_on_table_number == 0)
            return best;
        // Each candidate is tried on the shared board: end k takes the tile's other number (open 3
        // and tile 3-5 give 5), the board is scored, and end k is restored. This way later trials
        // and the real drop see the board unchanged. Only a count above zero that is divisible by
        // five wins; otherwise the pip-total choice stands.
        foreach ((Domino tile, GameCenter gc, int k) move in moves)
        {
            int k = move.k;
            int number = game.numbers[k];
            bool isDouble = game.numbers_isDouble[k];
            game.numbers[k] = number == move.tile.top ? move.tile.bottom : move.tile.top;
            game.numbers_isDouble[k] = move.tile.isDouble;
            int count = game.calculate_multiple_of_five();
            game.numbers[k] = number;
            game.numbers_isDouble[k] = isDouble;
            if (count % 5 == 0 && count > best_count)
            {
                best = move;
                best_count = count;
            }
        }
        return best;
    }
}

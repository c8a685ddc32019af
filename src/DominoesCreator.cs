/*
 * Owns the double-six set. Start builds the 28 tiles, shuffles them, deals every hand and starts
 * the first turn. Later, draw and take_domino hand out more tiles, and continue_game decides
 * whether another round is loaded or the menu returns. Tiles are always taken from the front of
 * the shuffled list. Each dealt tile goes both into its owner's Domino list and, as two numbers,
 * into the matching number list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DominoesCreator : MonoBehaviour
{
    public GameObject domino_prefab;
    public List<Domino> myHand_dominoes = new List<Domino>();
    public List<int> my_numbers = new List<int>();
    public int remaining_count;
    private Game game;
    private List<int[]> tiles = new List<int[]>();

    private void Awake()
    {
        game = GetComponent<Game>();
    }

    void Start()
    {
        for (int top = 0; top <= 6; top++)
            for (int bottom = top; bottom <= 6; bottom++)
                tiles.Add(new int[] { top, bottom });
        // Fisher-Yates shuffle: j is picked from 0..i inclusive, so every order is equally likely.
        for (int i = tiles.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            int[] temp = tiles[i];
            tiles[i] = tiles[j];
            tiles[j] = temp;
        }
        // Example: four players outside Block get 5 tiles each, leaving 28 - 20 = 8 to draw; two
        // players get 7 each, leaving 14.
        int hand_size = game.number_of_player == 4 && !game.isBlock ? 5 : 7;
        game.my_number_dominoes = 0;
        game.bot_number_dominoes = 0;
        if (game.number_of_player == 4)
        {
            game.bot_number_dominoes2 = 0;
            game.bot_number_dominoes3 = 0;
        }
        // player runs from -1 (you) to number_of_player - 2, so a two-player game deals only to
        // you and bot 0.
        for (int player = -1; player < game.number_of_player - 1; player++)
            for (int i = 0; i < hand_size; i++)
                take(player);
        // In Block the tiles left sleep: there is no boneyard.
        remaining_count = game.isBlock ? 0 : tiles.Count;
        if (game.isTurn)
            game.change_hand_alpha(true, 0);
        else
        {
            game.change_hand_alpha(false, game.bot.which_bot);
            game.bot.play();
        }
    }

    // The boneyard button
    public void take_domino()
    {
        if (!game.isTurn || remaining_count == 0)
            return;
        draw(-1);
        game.change_hand_alpha(true, 0);
        if (!game.isThereMove() && remaining_count == 0)
            game.change_turn(false);
    }

    // player -1 is you, 0..2 the bots
    public void draw(int player)
    {
        // Callers check remaining_count first, as Bot's draw loop and take_domino do. In Block it
        // is 0 from the start, so no draw happens there.
        remaining_count--;
        take(player);
    }

    private void take(int player)
    {
        int[] tile = tiles[0];
        tiles.RemoveAt(0);
        GameObject domino_object = Instantiate(domino_prefab);
        Domino domino = domino_object.GetComponent<Domino>();
        domino.top = tile[0];
        domino.bottom = tile[1];
        domino.isDouble = tile[0] == tile[1];
        // The tile colour comes from the saved dominoes_r/g/b preferences, and is white when none
        // are saved.
        domino_object.GetComponent<Image>().color = new Color(PlayerPrefs.GetFloat("dominoes_r", 1), PlayerPrefs.GetFloat("dominoes_g", 1), PlayerPrefs.GetFloat("dominoes_b", 1));
        GameObject[] hands = { game.hand, game.bot_hand, game.bot_hand2, game.bot_hand3 };
        List<Domino>[] dominoes = { myHand_dominoes, game.bot.dominoes1, game.bot.dominoes2, game.bot.dominoes3 };
        List<int>[] numbers = { my_numbers, game.bot.numbers1, game.bot.numbers2, game.bot.numbers3 };
        domino_object.transform.SetParent(hands[player + 1].transform);
        dominoes[player + 1].Add(domino);
        numbers[player + 1].Add(domino.top);
        numbers[player + 1].Add(domino.bottom);
        if (player == -1)
            game.my_number_dominoes++;
        else if (player == 0)
            game.bot_number_dominoes++;
        else if (player == 1)
            game.bot_number_dominoes2++;
        else
            game.bot_number_dominoes3++;
    }

    public void continue_game()
    {
        // the round's points may have brought a score to win_score (Game.round_game_finished's first check)
        bool reached = game.my_score >= game.winning_score || game.bot_score >= game.winning_score || (game.number_of_player == 4 && (game.bot2_score >= game.winning_score || game.bot3_score >= game.winning_score));
        if (game.isFinished || (reached && PlayerPrefs.GetInt("tutorial", 0) == 0))
        {
            PlayerPrefs.SetInt("isContinued", 0);
            SceneManager.LoadScene("Menu");
            return;
        }
        int round_winner = PlayerPrefs.GetInt("round_winner", 0);
        PlayerPrefs.SetInt("isContinued", 1);
        // round_winner 0 stores isTurn 0 and any other value stores 1. which_bot becomes
        // round_winner - 1, floored at 0, so 3 gives 2 while both 0 and 1 give 0.
        PlayerPrefs.SetInt("isTurn", round_winner == 0 ? 0 : 1);
        PlayerPrefs.SetInt("which_bot", System.Math.Max(round_winner - 1, 0));
        SceneManager.LoadScene("Game");
    }
}

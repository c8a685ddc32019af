/*
 * Runs one domino round in a Unity UI scene. It reads rules, scores and turn from PlayerPrefs,
 * marks where a dragged tile may go, and checks whether the human or any bot can still move. It
 * scores Muggins multiples of five and round-end pip totals, and pans and zooms the board so every
 * tile stays inside the border. The open end values live in numbers[], indexed 0 left, 1 right, 2
 * up, 3 down, alongside number_of_domino and numbers_isDouble; avail_centers is scratch space that
 * each move check overwrites. After a placement, change_turn waits for DOTween animations to
 * finish, scores, tests for round end, handles passes and then calls bot.play on a bot turn;
 * isLocked is held while hand fades or board refits run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections;
using UnityEngine.EventSystems;
using System;
using DG.Tweening;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// The board area takes pointer enter, exit and drop events itself: entering starts the marker
/// highlight loop, leaving stops it, and a drop is forwarded to whichever center that loop last
/// selected.
/// </summary>
public class Game : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDropHandler {
	public GameObject zoom, panel;
	public int cards_on_table_number;
	public int board_number;
	public int my_number_dominoes;
	/// <summary>
	/// A value of -1 marks a seat as not in play. calculate_hands_points ignores negative counts
	/// when it looks for an empty hand, and round_game_finished only tests for 0, so an unused seat
	/// can never end a round.
	/// </summary>
	public int bot_number_dominoes = -1;
	public int bot_number_dominoes2 = -1, bot_number_dominoes3 = -1;
	public bool isLocked;
	public bool isHoldDomino;
	public GameObject holded_domino_object;
	public bool isTurn, isHold, zoomByHand;
	public bool isRearrange;
	public List<GameObject> dominoes;
	public List<GameCenter> gameCenter_list;
	private Vector3 old_pos, old_pos_zoom, new_pos_zoom, old_scale, new_scale;
	/// <summary>
	/// The two aligned_time counters are read only for their parity, which decides the sideways
	/// offset of up and down markers in set_shapes outside Muggins; selected_direct is the marker
	/// index picked by light_available.
	/// </summary>
	public int aligned_time_right, aligned_time_left, selected_direct;
	public bool isBlock;
	public bool haveDouble;
	public bool isFinished;
	public bool isCalculating;
	public Button take_domino_button;
	public GameObject hand, bot_hand, bot_hand2, bot_hand3, gameCenterPrefab;
	public GameCenter selected_game_center;
	public Bot bot;
	public DominoesCreator dominoesCreator;
	public int my_score = 0, bot_score = 0, bot2_score = 0, bot3_score = 0;
	public int last_my_score, last_bot_score, last_bot2_score, last_bot3_score, last_winner_score;
	public Text my_score_text, my_score_limit_text, bot_score_text, bot_score_limit_text;
	public GameObject bot2_panel;
	public Text bot2_score_text, bot2_score_limit_text;
	public GameObject bot3_panel;
	public Text bot3_score_text, bot3_score_limit_text;
	public Text board_number_text, game_type_text, bet_text;
	public bool isMuggin = true;
	public TextMeshProUGUI opponent_pass_text, player_pass_text;
	/// <summary>
	/// numbers is indexed the same way as set_which_direct maps directions (0 LEFT, 1 RIGHT, 2 UP,
	/// 3 DOWN) and starts at -1 in every slot.
	/// </summary>
	public int[] numbers = new int[] { -1, -1, -1, -1 };
	public bool[] numbers_isDouble = new bool[4];
	/// <summary>
	/// These are tile counts per direction; calculate_multiple_of_five uses which of them are zero
	/// to decide which ends count toward the board sum.
	/// </summary>
	public int[] number_of_domino = new int[] { 0, 0, 0, 0 };
	/// <summary>
	/// Scratch slot per direction holding the last center found with that direction open and
	/// matching; reset_avail_centers, isThereMove and both bot checks overwrite it, so no result
	/// survives the next check.
	/// </summary>
	public GameCenter[] avail_centers = new GameCenter[4];
	public int winning_score = 50;
	public int hardness, number_of_player = 2;
	public float margin;
	/// <summary>
	/// Current board zoom. rescale lowers it in steps of 0.05 or 0.03, and check_in and repos_2
	/// multiply the tile half-height by it.
	/// </summary>
	float scale_val = 1.0f;
	public int coins;
	public AudioClip tile_choose_sound, tile_move_sound;
	public AudioSource audio_source;
	/// <summary>
	/// isOn keeps light_available looping between pointer enter and exit; isOk is the exit flag for
	/// the fitting loop in recoordinate.
	/// </summary>
	bool isOn, isOk;

	/// <summary>
	/// Reads saved settings before Start runs. In a continued game a saved isTurn of 0 gives the
	/// human the first move; otherwise the saved which_bot is restored. The zoom's starting
	/// position is kept in old_pos as the point that repos_routine recentres the board on.
	/// </summary>
	private void Awake() {
		isHold = false;
		if (PlayerPrefs.GetInt("isContinued", 0) == 1) {
			GoogleAnalyticsV3.instance.LogEvent("Round", "START: " + PlayerPrefs.GetString("game_name", "Muggins") + " " + PlayerPrefs.GetString("hardness_text", "MEDIUM"), "P_score: " + PlayerPrefs.GetInt("myscore", 0).ToString() + " B_Score: " + PlayerPrefs.GetInt("botscore", 0).ToString(), 1);
			if (PlayerPrefs.GetInt("isTurn", 0) == 0) {
				isTurn = true;
			}
			else
			{
				isTurn = false;
				bot.which_bot = PlayerPrefs.GetInt("which_bot", 0);
			}
		}
		margin = 1.7f;
		selected_direct = 0;
		dominoes = new List<GameObject>();
		old_pos = zoom.transform.position;
		// PlayerPrefs stores these flags as ints, where 0 means false and any other value means
		// true.
		isMuggin = PlayerPrefs.GetInt("isMuggin", 0) == 0 ? false : true;
		isBlock = PlayerPrefs.GetInt("isBlock", 0) == 0 ? false : true;
		hardness = PlayerPrefs.GetInt("hardness", 1);
		winning_score = PlayerPrefs.GetInt("win_score", 50);
		coins = PlayerPrefs.GetInt("coins");
		number_of_player = PlayerPrefs.GetInt("number_of_players", 2);
		LocalizationManager.changeSceneLoad();
	}

	// Start is called before the first frame update
	void Start() {
		// Logs the screen for analytics, mutes audio when sound is off, hides the board sum
		// outside Muggins, and hides the boneyard button in Block games, where no tiles are drawn.
		if (PlayerPrefs.GetInt("tutorial", 0) == 1)
			GoogleAnalyticsV3.instance.LogScreen("Tutorial");
		else   {if(PlayerPrefs.GetInt("number_of_players", 2) == 2)
			GoogleAnalyticsV3.instance.LogScreen("Game 2 PLayers");
		else
			GoogleAnalyticsV3.instance.LogScreen("Game 4 Players");
	}
        GoogleAnalyticsV3.instance.LogScreen("Game");
        if (PlayerPrefs.GetInt("sound", 1) == 0)
			audio_source.enabled = false;
		if (!isMuggin) {
			board_number_text.gameObject.SetActive(false);
		}
		if (isBlock) {
			take_domino_button.gameObject.SetActive(false);
		}
		// Here a missing isContinued key counts as continued, so scores are read back and default
		// to 0 when nothing was saved.
		if (PlayerPrefs.GetInt("isContinued", 1) == 1)
		{
			my_score = PlayerPrefs.GetInt("myscore", 0);
			bot_score = PlayerPrefs.GetInt("botscore", 0);
			if (number_of_player == 4)
			{
				bot2_score = PlayerPrefs.GetInt("bot2score", 0);
				bot3_score = PlayerPrefs.GetInt("bot3score", 0);
			}
		}
		my_score_text.text = my_score.ToString();
		my_score_limit_text.text = "/" + winning_score.ToString();

		bot_score_text.text = bot_score.ToString();
		bot_score_limit_text.text = "/" + winning_score.ToString();
		if (number_of_player == 4)
		{
			bot2_score_text.text = bot2_score.ToString();
			bot2_score_limit_text.text = "/" + winning_score.ToString();
			bot3_score_text.text = bot3_score.ToString();
			bot3_score_limit_text.text = "/" + winning_score.ToString();
		}
		// For Portuguese, everything up to and including the first space is dropped, so "A B"
		// becomes "B". When there is no space, IndexOf returns -1, the start index becomes 0 and
		// the whole text is kept.
		if(Application.systemLanguage == SystemLanguage.Portuguese)
        {
			string a = LocalizationManager.GetLocalizedText(PlayerPrefs.GetString("game_name"));
			int i = a.IndexOf(' ') + 1;
			a = a.Substring(i);
			Debug.Log(a);
			game_type_text.text = a;
        }
        else
        {
			game_type_text.text = LocalizationManager.GetLocalizedText(PlayerPrefs.GetString("game_name"));
		}
        if (bet_text)
            bet_text.text = PlayerPrefs.GetInt("bet", 100).ToString();
        // In a two-player game the third and fourth seats are forced back to -1 so that win and
        // end checks skip them.
        if (number_of_player == 2) {
			bot_number_dominoes2 = -1; bot_number_dominoes3 = -1;
		}

		// Sends the player's coin balance to analytics as one of six ranges, for example 250 coins
		// is reported as "100-500".
		if (coins == 0)
			GoogleAnalyticsV3.instance.LogEvent("Game", "Coins", "0", 1);
		else if (coins < 100)
			GoogleAnalyticsV3.instance.LogEvent("Game", "Coins", "0-100", 1);
		else if (coins < 500)
			GoogleAnalyticsV3.instance.LogEvent("Game", "Coins", "100-500", 1);
		else if (coins < 1000)
			GoogleAnalyticsV3.instance.LogEvent("Game", "Coins", "500-1.000", 1);
		else if (coins < 5000)
			GoogleAnalyticsV3.instance.LogEvent("Game", "Coins", "1.000-5.000", 1);
		else
			GoogleAnalyticsV3.instance.LogEvent("Game", "Coins", ">=5.000", 1);
	}

	public void back_to_menu() {
		SceneManager.LoadScene("Menu");
	}

	/// <summary>
	/// Does nothing while the table is empty, so entries already in avail_centers stay as they are
	/// in that case.
	/// </summary>
	public void reset_avail_centers() {
		if (cards_on_table_number == 0)
			return;
		for (int i = 0; i < avail_centers.Length; i++)
			avail_centers[i] = null;
	}

	/// <summary>
	/// Returns true as soon as any direction has a recorded center.
	/// </summary>
	public bool check_avail_centers() {
		for (int i = 0; i < avail_centers.Length; i++) {
			if (avail_centers[i] != null)
				return true;
		}
		return false;
	}

	/// <summary>
	/// For the tile being dragged, it visits every center and every direction whose open value
	/// equals either half of the tile and which that center still has open. It records the center,
	/// works out the drop direction (possibly redirected by the center itself), shows and places
	/// the marker with set_shapes, then undoes the redirect. When several centers match the same
	/// direction, the last one visited stays in avail_centers. It returns at once on an empty
	/// table.
	/// </summary>
	public void show_available_areas(Draggable d, bool isHand) {
		if (cards_on_table_number == 0)
			return;
		Domino domino = d.GetComponent<Domino>();
		int top = domino.top;
		int bottom = domino.bottom;

		reset_avail_centers();

		//for each center in gameCenter_list
		for (int center_iter = 0; center_iter < gameCenter_list.Count; center_iter++) {
			GameCenter gc = gameCenter_list[center_iter];
			gc.set_alpha_default();
			//for each number in numbers
			for (int num = 0; num < numbers.Length; num++) {
				//if domino's number is equal to num
				if (numbers[num] == top || numbers[num] == bottom) {
					//if this direction is available
					if (gc.available_directions[num]) {
						avail_centers[num] = gc;
						int i = num;
						// The center may swap the direction temporarily; the undo after set_shapes
						// puts it back, so the next direction visited starts from the unchanged
						// state.
						gc.check_changing_direction();
						if (gc.get_change()) {
							i = (int)gc.get_new_dir();
							gc.which_direct_put = gc.get_new_dir();
						}
						else
							gc.which_direct_put = set_which_direct(i);
						// On a spinner, up and down markers are held back while left or right is
						// still open, and they only appear once neither side is available.
						if (gc.isSpinner) {
							if (gc.available_directions[0] || gc.available_directions[1]) {
								if (i != 2 && i != 3)
									gc.center_list[i].SetActive(true);
							}
							else {
								gc.center_list[i].SetActive(true);
							}
						}
						else
							gc.center_list[i].SetActive(true);
						set_shapes(gc, i, domino.isDouble);
						if (gc.get_change()) {
							gc.undo_changing_direction();
						}
					}
				}
			}
		}
		// Only a drag from the hand, with tiles already on the table and no rearrange in progress,
		// refits the board so the new markers fit on screen.
		if (dominoes.Count != 0 && isHand) {
			if (!isRearrange)
				reposition();
		}
	}

	/// <summary>
	/// Divides, rounds to the nearest whole number and multiplies back. Math.Round on decimal
	/// rounds halves to even by default, so Round(12.5, 5) gives 2.5, then 2, then 10, while
	/// Round(17.5, 5) gives 3.5, then 4, then 20.
	/// </summary>
	public int Round(decimal source, decimal modulus) {
		return ((int)(Math.Round(source / modulus) * modulus));
	}

	public void change_turn(bool isEffective) {
		StartCoroutine(coroutine_change_turn(isEffective));
	}

	/// <summary>
	/// isLocked stays true until the fade coroutine has run, so other code that checks it waits for
	/// the hand highlighting to settle.
	/// </summary>
	public void change_hand_alpha(bool isMe, int which_bot) {
		isLocked = true;
		StartCoroutine(change_hand_alpha_coroutine(isMe, which_bot));
	}

	void fade_off_hand(Transform temp_hand) {
		for (int i = 0; i < temp_hand.childCount; i++)
		{
			if (temp_hand.GetChild(i).GetComponent<Image>())
				temp_hand.GetChild(i).GetComponent<Image>().CrossFadeAlpha(0.3f, 0.3f, false);
		}
	}

	void fade_on_hand(Transform temp_hand) {
		for (int i = 0; i < temp_hand.childCount; i++) {
			if (temp_hand.GetChild(i).GetComponent<Image>())
				temp_hand.GetChild(i).GetComponent<Image>().CrossFadeAlpha(1f, 0.3f, false);
		}
	}

	/// <summary>
	/// Waits for every tween to stop before fading. On the human turn with hints on and tiles on
	/// the table, hint_highlight picks the playable tiles and all bot hands dim; otherwise the
	/// whole human hand brightens. On a bot turn, the human hand dims and the hand for which_bot 0,
	/// 1 or 2 brightens. Any other which_bot value leaves bot hands as they were, and in two-player
	/// games only bot_hand is touched.
	/// </summary>
	public IEnumerator change_hand_alpha_coroutine(bool isMe, int which_bot) {
		while (DOTween.TotalPlayingTweens() != 0)
			yield return null;
		if (isMe)
		{
			if (PlayerPrefs.GetInt("hint", 1) == 1 && cards_on_table_number != 0)
			{
				hint_highlight();
				fade_off_hand(bot_hand.transform);
				if (number_of_player == 4)
				{
					fade_off_hand(bot_hand2.transform);
					fade_off_hand(bot_hand3.transform);
				}
			}
			else
			{
				fade_on_hand(hand.transform);
				fade_off_hand(bot_hand.transform);
				if (number_of_player == 4)
				{
					fade_off_hand(bot_hand2.transform);
					fade_off_hand(bot_hand3.transform);
				}
			}
		}
		else
		{
			fade_off_hand(hand.transform);
			if (which_bot == 0)
			{
				fade_on_hand(bot_hand.transform);
				if (number_of_player == 4)
				{
					fade_off_hand(bot_hand2.transform);
					fade_off_hand(bot_hand3.transform);
				}
			}
			else if (which_bot == 1)
			{
				fade_off_hand(bot_hand.transform);
				if (number_of_player == 4)
				{
					fade_on_hand(bot_hand2.transform);
					fade_off_hand(bot_hand3.transform);
				}
			}
			else if (which_bot == 2)
			{
				fade_off_hand(bot_hand.transform);
				if (number_of_player == 4)
				{
					fade_off_hand(bot_hand2.transform);
					fade_on_hand(bot_hand3.transform);
				}
			}
		}
		isLocked = false;
	}

	public void reset_hands_alpha() {
		fade_on_hand(hand.transform);
		fade_on_hand(bot_hand.transform);
		if (number_of_player == 4)
		{
			fade_on_hand(bot_hand2.transform);
			fade_on_hand(bot_hand3.transform);
		}
	}

	/// <summary>
	/// Each unused tile first fades to half alpha and is restored to full alpha if either half
	/// equals an open end. For example, with ends 3 and 5, a 5|2 tile stays bright. Muggins checks
	/// all four ends and other modes check only left and right. Whether the direction is still open
	/// is not checked here.
	/// </summary>
	public void hint_highlight()
	{
		List<Domino> dominoes = dominoesCreator.myHand_dominoes;
		int pos = isMuggin ? 4 : 2;
		// for each domino in my hand
		for (int _dom = 0; _dom < dominoes.Count; _dom++) {
			// push_back if not used
			if (!dominoes[_dom].isUsed)
				dominoes[_dom].GetComponent<Image>().CrossFadeAlpha(0.5f, 0.3f, false);
			// for each center
			for (int i = 0; i < pos; i++) {
				// if numbers[i] equal to domino top and bottom
				if (numbers[i] == dominoes[_dom].bottom || numbers[i] == dominoes[_dom].top) {
					dominoes[_dom].GetComponent<Image>().CrossFadeAlpha(1f, 0.3f, false);
				}
			}
		}
	}

	/// <summary>
	/// Adds up the pips left in every hand; bot 2 and 3 get 99 in two-player games so they are
	/// never lowest. The round winner is the first seat holding no tiles, or, if nobody is out, the
	/// seat with the lowest pip total, with ties going to the lower index. If the match is
	/// finished, the seat with the highest total score replaces it. The winner gains the other
	/// seats' pips minus their own, for example 12 when the bot holds 12 pips and the human went
	/// out. Scores are then shown and saved.
	/// </summary>
	private void calculate_hands_points() {
		last_my_score = calculate_hand(hand.transform);
		last_bot_score = calculate_hand(bot.dominoes1);
		if (number_of_player == 4) {
			last_bot2_score = calculate_hand(bot.dominoes2);
			last_bot3_score = calculate_hand(bot.dominoes3);
		}
		else
		{
			last_bot2_score = 99;
			last_bot3_score = 99;
		}
        List<int> list = new List<int>();
        list.Add(my_number_dominoes); list.Add(bot_number_dominoes); list.Add(bot_number_dominoes2); list.Add(bot_number_dominoes3);
		List<int> temp_numbers = list.ToList();
		// Negative counts belong to unused seats and are left out of the minimum. IndexOf still
		// runs over the full list, which is safe because the minimum is never negative.
		int temp_min = temp_numbers.Where(n => n >= 0).Min();
		if (temp_min != 0) {
			list = new List<int>();
			list.Add(last_my_score); list.Add(last_bot_score); list.Add(last_bot2_score); list.Add(last_bot3_score);
			temp_numbers = list.ToList();
			temp_min = temp_numbers.Min();
		}
		int temp_i = temp_numbers.IndexOf(temp_min);
		PlayerPrefs.SetInt("round_winner", temp_i);
		if(isFinished) {
			list = new List<int>();
			list.Add(my_score); list.Add(bot_score); list.Add(bot2_score); list.Add(bot3_score);
			List<int> _temp = list.ToList();
			int temp_max = _temp.Max();
			temp_i = _temp.IndexOf(temp_max);
			PlayerPrefs.SetInt("round_winner", temp_i);
		}
		// In two-player games only the bot's pips go to the human, because the 99 placeholders for
		// the absent seats are added only when four players are in play.
		if (temp_i == 0) {
			int _temp_my_score = 0;
			_temp_my_score += last_bot_score; 
			if (number_of_player == 4)
			{
				_temp_my_score += last_bot2_score; _temp_my_score += last_bot3_score;
			}
			_temp_my_score -= last_my_score;
			my_score += _temp_my_score;
			last_winner_score = _temp_my_score;
		}
		else if (temp_i == 1) {
			int _temp_bot_score = 0;
			_temp_bot_score += last_my_score; 
			if (number_of_player == 4)
			{
				_temp_bot_score += last_bot2_score; _temp_bot_score += last_bot3_score;
			}
			_temp_bot_score -= last_bot_score;
			bot_score += _temp_bot_score;
			last_winner_score = _temp_bot_score;
		}
		else if (temp_i == 2) {
			int _temp_bot2_score2 = 0;
			_temp_bot2_score2 += last_my_score; _temp_bot2_score2 += last_bot_score; _temp_bot2_score2 += last_bot3_score; 
			_temp_bot2_score2 -= last_bot2_score;
			bot2_score += _temp_bot2_score2;
			last_winner_score = _temp_bot2_score2;
		}
		else if (temp_i == 3) {
			int _temp_bot3_score = 0;
			_temp_bot3_score += last_my_score; _temp_bot3_score += last_bot2_score; _temp_bot3_score += last_bot_score; 
			_temp_bot3_score -= last_bot3_score;
			bot3_score += _temp_bot3_score;
			last_winner_score = _temp_bot3_score;
		}

		bot_score_text.text = bot_score.ToString();
		my_score_text.text = my_score.ToString();
		if (number_of_player == 4)
		{
			bot2_score_text.text = bot2_score.ToString();
			bot3_score_text.text = bot3_score.ToString();
		}
		PlayerPrefs.SetInt("myscore", my_score); PlayerPrefs.SetInt("botscore", bot_score);
		if (number_of_player == 4)
		{
			PlayerPrefs.SetInt("bot2score", bot2_score); PlayerPrefs.SetInt("bot3score", bot3_score);
		}
	}

	/// <summary>
	/// Adds up the open ends, counting an end twice when its tile is a double; it returns 0 outside
	/// Muggins. With no double on the board, only ends 0 and 1 count, so a double 6 on the left and
	/// a 4 on the right give 12 + 4 = 16. With a double, the ends counted depend on which
	/// directions already hold tiles, as traced below.
	/// </summary>
	public int calculate_multiple_of_five() {
		if (!isMuggin)
			return 0;
		int _temp_board_number = 0;
		for (int i = 0; i < numbers.Length; i++)
		{
			if (haveDouble)
			{
				// If at most one of left or right holds tiles and up and down are empty, ends 0, 1
				// and 2 are summed, or only 0 and 1 while a single tile is on the table.
				if (number_of_domino[1] == 0 && number_of_domino[2] == 0 && number_of_domino[3] == 0 ||
					number_of_domino[0] == 0 && number_of_domino[2] == 0 && number_of_domino[3] == 0)
				{
					_temp_board_number += numbers[i];
					if (numbers_isDouble[i])
						_temp_board_number += numbers[i];
					if (i == 1 && cards_on_table_number == 1)
						break;
					else if (i == 2)
						break;
				}
				else if (number_of_domino[2] == 0 && number_of_domino[3] != 0)
				{
					if (i == 2)
						continue;
					else
					{
						_temp_board_number += numbers[i];
						if (numbers_isDouble[i])
							_temp_board_number += numbers[i];
					}
				}
				else if (number_of_domino[2] != 0 && number_of_domino[3] == 0)
				{
					if (i == 3)
						break;
					else
					{
						_temp_board_number += numbers[i];
						if (numbers_isDouble[i])
							_temp_board_number += numbers[i];
					}
				}
				else if (number_of_domino[2] == 0 && number_of_domino[3] == 0)
				{
					_temp_board_number += numbers[i];
					if (numbers_isDouble[i])
						_temp_board_number += numbers[i];
					if (i == 1)
						break;
				}
				else
				{
					_temp_board_number += numbers[i];
					if (numbers_isDouble[i])
						_temp_board_number += numbers[i];
				}
			}
			else
			{
				_temp_board_number += numbers[i];
				if (numbers_isDouble[i])
					_temp_board_number += numbers[i];
				if (i == 1)
					break;
			}
		}
		return _temp_board_number;
	}

	/* If Muggins, and if board_number is not 0
	 * isReverse: true for changing turn, false for after every putting-dominoes-on-table
	 * */
	public void add_five_to_score(int count, bool isReverse) {
		// Credits count only when it is a positive multiple of five. isReverse flips isTurn so the
		// points go to the side that moved before the turn changed, and in four-player games a
		// reverse call on the human turn awards nothing. For example, count 15, isReverse false,
		// isTurn true and which_bot 0 add 15 to my_score. isCalculating is true for the duration.
		isCalculating = true;
		if (!isMuggin || (count % 5 != 0) || (count == 0))
		{
			isCalculating = false;
			return;
		}
		bool _isTurn = isTurn;
		if (isReverse)
		{
			if (isReverse && isTurn && number_of_player == 4)
			{
				isCalculating = false;
				return;
			}
			_isTurn = !isTurn;
		}
		//bot
		if (!_isTurn)
		{
			animate_fives();
			if (bot.which_bot == 0)
			{
				bot_score += count;
				bot_score_text.text = bot_score.ToString();
			}
			if (number_of_player == 4)
			{
				if (bot.which_bot == 1)
				{
					bot2_score += count;
					bot2_score_text.text = bot2_score.ToString();
				}
				else if(bot.which_bot == 2 || bot.which_bot == -1)
				{
					bot3_score += count;
					bot3_score_text.text = bot3_score.ToString();
				}
			}
		}
		//me
		else
		{
			animate_fives();
			// On the human side, which_bot 2 or -1 sends the points to the third bot instead, so
			// the last bot in the rotation is credited when play returns to the human.
			if (bot.which_bot == 2 || bot.which_bot == -1)
			{
				bot3_score += count;
				bot3_score_text.text = bot3_score.ToString();
			}
			else
			{
				my_score += count;
				my_score_text.text = my_score.ToString();
			}
		}
		isCalculating = false;
	}

	/* my_numer_dominoes == 0 || bot_number_dominoes == 0
	 * If Muggins, and if there is not move for both
	 * If Blocking, and if there is not move for both
	 * If enough dominoes exist, it continues
	 * */

	bool round_game_finished() {
		// Outside the tutorial, any seat in play reaching winning_score ends the whole match and
		// sets isFinished. Otherwise the round ends when the human and every bot are stuck with an
		// empty boneyard and tiles on the table, or when some seat has no tiles left. isThereMove
		// and the bot checks rewrite avail_centers and may change the boneyard button as a side
		// effect.
		if (PlayerPrefs.GetInt("tutorial", 0) == 0) {
			if (my_score >= winning_score || bot_score >= winning_score || ((bot2_score >= winning_score) && number_of_player == 4) || (bot3_score >= winning_score && (number_of_player == 4))) {
				isFinished = true;
				return true;
			}
		}
		if ((!isThereMove() && !all_bots_moves_check() && dominoesCreator.remaining_count == 0 && cards_on_table_number != 0))
			return true;
		else if (my_number_dominoes == 0 || bot_number_dominoes == 0 || bot_number_dominoes2 == 0 || bot_number_dominoes3 == 0)
			return true;
		return false;
	}

	/// <summary>
	/// Shows the panel, then waits for animations and quits early if the match ended meanwhile. The
	/// three rule sets differ: Muggins scores the board first, Block ignores the boneyard, and the
	/// draw game only handles passes once the boneyard is empty. A stuck human with a bot able to
	/// move shows the player pass text and hands over the turn. A stuck bot facing a human who can
	/// move shows the opponent pass text and, in four-player games, advances which_bot, otherwise
	/// returning the turn to the human. A bot turn ends by calling bot.play.
	/// </summary>
	IEnumerator coroutine_change_turn(bool isEffective) {
		StartCoroutine("panel_activity");
		while (DOTween.TotalPlayingTweens() != 0) {
			if (isFinished)
				yield break;
			yield return null;
		}
		if (isMuggin) {
			int count = calculate_multiple_of_five();
			if (isEffective) {
				add_five_to_score(count, true);
				while (DOTween.TotalPlayingTweens() != 0)
					yield return null;
			}
			// The sum is stored and shown even when it is not a multiple of five; only the award
			// above requires that.
			board_number = count;
			board_number_text.text = count.ToString();

			if (round_game_finished()) {
				// When the match is already over, the round's pip scoring is skipped here; the
				// Block branch below scores it regardless.
				if (!isFinished)
					calculate_hands_points();
				dominoesCreator.continue_game();
				yield break;
			} else {
				if (isTurn && !isThereMove() && all_bots_moves_check() && my_number_dominoes != 0 && dominoesCreator.remaining_count == 0) {
					panel.SetActive(true);
					StartCoroutine(show_text_a_while(player_pass_text.gameObject));
					isTurn = !isTurn;
					change_hand_alpha(isTurn, 0);
				}
				else if (!isTurn && isThereMove() && !isThereMove_bot() && bot_number_dominoes != 0 && dominoesCreator.remaining_count == 0) {
					StartCoroutine(show_text_a_while(opponent_pass_text.gameObject));
					// In four-player games the next bot gets the turn while which_bot is under 3;
					// only at 3 does the turn go back to the human.
					if (number_of_player == 4 && bot.which_bot < 3)
						bot.which_bot += 1;
					else
					{
						isTurn = !isTurn;
						change_hand_alpha(isTurn, 0);
						panel.SetActive(false);
					}
				}
			}
		} else if (isBlock) {
			if (round_game_finished()) {
				calculate_hands_points();
				dominoesCreator.continue_game();
				yield break;
			} else {
					if (isTurn && !isThereMove() && all_bots_moves_check() && my_number_dominoes != 0) {
						panel.SetActive(true);
						StartCoroutine(show_text_a_while(player_pass_text.gameObject));
						isTurn = !isTurn;
						change_hand_alpha(isTurn, 0);
					}
					else if (!isTurn && isThereMove() && !isThereMove_bot() && bot_number_dominoes != 0) {
						StartCoroutine(show_text_a_while(opponent_pass_text.gameObject));
						if (number_of_player == 4 && bot.which_bot < 3)
							bot.which_bot += 1;
						else
						{
							isTurn = !isTurn;
							change_hand_alpha(isTurn, 0);
							panel.SetActive(false);
						}
					}
			}
		}
		else {
			if (round_game_finished()) {
				if (!isFinished)
					calculate_hands_points();
				dominoesCreator.continue_game();
				yield break;
			} else {
				if (dominoesCreator.remaining_count == 0) {
					if (isTurn && !isThereMove() && all_bots_moves_check() && dominoesCreator.remaining_count == 0) {
						panel.SetActive(true);
						StartCoroutine(show_text_a_while(player_pass_text.gameObject));
						isTurn = !isTurn;
						change_hand_alpha(isTurn, 0);
					}
					else if (!isTurn && isThereMove() && !isThereMove_bot() && dominoesCreator.remaining_count == 0) {
						StartCoroutine(show_text_a_while(opponent_pass_text.gameObject));
						if (number_of_player == 4 && bot.which_bot < 3)
							bot.which_bot += 1;
						else
						{
							isTurn = !isTurn;
							change_hand_alpha(isTurn, 0);
							panel.SetActive(false);
						}
					}
				}
			}
		}
		if (!isTurn && !isFinished) {
			bot.play();
		}
	}

	/// <summary>
	/// Shows the opponent pass text for 0.7 seconds without changing whose turn it is.
	/// </summary>
	public void pass_for_bot()
	{
		StartCoroutine(show_text_a_while(opponent_pass_text.gameObject));
	}

	IEnumerator show_text_a_while(GameObject obj)
	{
		obj.SetActive(true);
		yield return new WaitForSeconds(0.7f);
		obj.SetActive(false);
	}

	void animate_fives() {
		StartCoroutine("coroutine_animate_fives");
	}

	/// <summary>
	/// After tweens settle, every active center's end tile (temp_d for the CENTER center, otherwise
	/// own_d when present) is tinted and scaled up to 1.1 over 0.3 seconds. After 0.31 seconds it
	/// is brought back to the saved tile colour, which defaults to white, and to scale 1.
	/// </summary>
	IEnumerator coroutine_animate_fives()
	{
		while (DOTween.TotalPlayingTweens() != 0) {
			yield return null;
		}
		List<GameObject> temp_objs = new List<GameObject>();
		for (int i = 0; i < gameCenter_list.Count; i++) {
			if (gameCenter_list[i].gameObject.activeSelf) {
				if (gameCenter_list[i].direct == GameCenter.Direction.CENTER) {
					gameCenter_list[i].temp_d.GetComponent<Image>().DOColor(new Color(18f / 255, 230f / 255, 152f / 255), 0.3f);
					gameCenter_list[i].temp_d.GetComponent<RectTransform>().DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.3f);
					temp_objs.Add(gameCenter_list[i].temp_d.gameObject);
				}
				else {
					if (gameCenter_list[i].own_d) {
						gameCenter_list[i].own_d.GetComponent<Image>().DOColor(new Color(18f / 255, 230f / 255, 152f / 255), 0.3f);
						gameCenter_list[i].own_d.GetComponent<RectTransform>().DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.3f);
						temp_objs.Add(gameCenter_list[i].own_d);
					}
				}
			}
		}
		yield return new WaitForSeconds(0.31f);
		Color temp_color = new Color(PlayerPrefs.GetFloat("dominoes_r", 1), PlayerPrefs.GetFloat("dominoes_g", 1), PlayerPrefs.GetFloat("dominoes_b", 1));
		for (int i = 0; i < temp_objs.Count; i++) {
			temp_objs[i].GetComponent<Image>().DOColor(temp_color, 0.3f);
			temp_objs[i].GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.3f);
		}
	}

	/// <summary>
	/// The human can move when an unused hand tile has a half equal to some open end whose
	/// direction is open on some center; that case greys out the boneyard button. Half index _i / 2
	/// maps to myHand_dominoes, so my_numbers is read as two entries per tile in hand order. With
	/// no move on the human turn and tiles left to draw, the button is enabled instead.
	/// </summary>
	public bool isThereMove() {
		reset_avail_centers();
		//for each center in gameCenter_list
		for (int center_iter = 0; center_iter < gameCenter_list.Count; center_iter++) {
			GameCenter gc = gameCenter_list[center_iter];
			gc.set_alpha_default();
			//for each number in numbers
			for (int num = 0; num < numbers.Length; num++) {
				//for each number in my numbers
				for (int my_num = 0; my_num < dominoesCreator.my_numbers.Count; my_num++) {
					//if numbers[num] is equal to my_num
					if (numbers[num] == dominoesCreator.my_numbers[my_num] && gc.available_directions[num]) {
						avail_centers[num] = gc;
					}
				}
			}
		}
		for (int i = 0; i < numbers.Length; i++) {
			for (int _i = 0; _i < dominoesCreator.my_numbers.Count; _i++) {
				if ((dominoesCreator.my_numbers[_i] == numbers[i]) && (avail_centers[i] != null) && !(dominoesCreator.myHand_dominoes[_i / 2].isUsed)) {
					deactivate_boneyard();
					return true;
				}
			}
		}
		if (isTurn && dominoesCreator.remaining_count != 0)
			activate_boneyard();
		return false;
	}

	/// <summary>
	/// Enables drawing and swaps in the active sprite and text colour, both loaded from Resources.
	/// </summary>
	public void activate_boneyard()
	{
		take_domino_button.transform.GetChild(0).GetComponent<Text>().color = new Color(62f / 255, 86f / 255, 47f / 255);
		take_domino_button.interactable = true;
		take_domino_button.GetComponent<Image>().sprite = Resources.Load<Sprite>("boneyard/" + "btn_boneyard_act");
	}

	public void deactivate_boneyard()
	{
		take_domino_button.interactable = false;
		take_domino_button.transform.GetChild(0).GetComponent<Text>().color = new Color(81f / 255, 81f / 255, 81f / 255);
		take_domino_button.GetComponent<Image>().sprite = Resources.Load<Sprite>("boneyard/" + "btn_boneyard_inact");
	}

	/// <summary>
	/// Runs the same test as isThereMove over bot hands 1, 2 and 3 in turn and returns true on the
	/// first hand that can play. avail_centers is not cleared between hands.
	/// </summary>
	bool all_bots_moves_check() {
		//first for player 1
		//for each center in gameCenter_list
		reset_avail_centers();
		for (int center_iter = 0; center_iter < gameCenter_list.Count; center_iter++) {
			GameCenter gc = gameCenter_list[center_iter];
			gc.set_alpha_default();
			//for each number in numbers
			for (int num = 0; num < numbers.Length; num++) {
				//for each number in my numbers
				for (int my_num = 0; my_num < bot.numbers1.Count; my_num++) {
					//if numbers[num] is equal to my_num
					if (numbers[num] == bot.numbers1[my_num] && gc.available_directions[num]) {
						avail_centers[num] = gc;
					}
				}
			}
		}
		for (int i = 0; i < numbers.Length; i++) {
			for (int _i = 0; _i < bot.numbers1.Count; _i++) {
				if ((bot.numbers1[_i] == numbers[i]) && (avail_centers[i] != null) && !(bot.dominoes1[_i / 2].isUsed)) {
					return true;
				}
			}
		}
		//***********************************************************
		//second: for player 2
		//for each center in gameCenter_list
		for (int center_iter = 0; center_iter < gameCenter_list.Count; center_iter++) {
			GameCenter gc = gameCenter_list[center_iter];
			gc.set_alpha_default();
			//for each number in numbers
			for (int num = 0; num < numbers.Length; num++) {
				//for each number in my numbers
				for (int my_num = 0; my_num < bot.numbers2.Count; my_num++) {
					//if numbers[num] is equal to my_num
					if (numbers[num] == bot.numbers2[my_num] && gc.available_directions[num]) {
						avail_centers[num] = gc;
					}
				}
			}
		}
		for (int i = 0; i < numbers.Length; i++) {
			for (int _i = 0; _i < bot.numbers2.Count; _i++) {
				if ((bot.numbers2[_i] == numbers[i]) && (avail_centers[i] != null) && !(bot.dominoes2[_i / 2].isUsed)) {
					return true;
				}
			}
		}
		//***********************************
		//third: for player 3
		//for each center in gameCenter_list
		for (int center_iter = 0; center_iter < gameCenter_list.Count; center_iter++) {
			GameCenter gc = gameCenter_list[center_iter];
			gc.set_alpha_default();
			//for each number in numbers
			for (int num = 0; num < numbers.Length; num++) {
				//for each number in my numbers
				for (int my_num = 0; my_num < bot.numbers3.Count; my_num++) {
					//if numbers[num] is equal to my_num
					if (numbers[num] == bot.numbers3[my_num] && gc.available_directions[num]) {
						avail_centers[num] = gc;
					}
				}
			}
		}
		for (int i = 0; i < numbers.Length; i++) {
			for (int _i = 0; _i < bot.numbers3.Count; _i++) {
				if ((bot.numbers3[_i] == numbers[i]) && (avail_centers[i] != null) && !(bot.dominoes3[_i / 2].isUsed)) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Tests only the bot named by which_bot: 0 checks hand 1, 1 checks hand 2, and any other value
	/// checks hand 3.
	/// </summary>
	public bool isThereMove_bot() {
		//bot
		reset_avail_centers();
		if (bot.which_bot == 0)
		{
			//for each center in gameCenter_list
			for (int center_iter = 0; center_iter < gameCenter_list.Count; center_iter++)
			{
				GameCenter gc = gameCenter_list[center_iter];
				gc.set_alpha_default();
				//for each number in numbers
				for (int num = 0; num < numbers.Length; num++)
				{
					//for each number in my numbers
					for (int my_num = 0; my_num < bot.numbers1.Count; my_num++)
					{
						//if numbers[num] is equal to my_num
						if (numbers[num] == bot.numbers1[my_num] && gc.available_directions[num])
						{
							avail_centers[num] = gc;
						}
					}
				}
			}
			for (int i = 0; i < numbers.Length; i++)
			{
				for (int _i = 0; _i < bot.numbers1.Count; _i++)
				{
					if ((bot.numbers1[_i] == numbers[i]) && (avail_centers[i] != null) && !(bot.dominoes1[_i / 2].isUsed))
					{
						return true;
					}
				}
			}
		}
		else if (bot.which_bot == 1)
		{
			//for each center in gameCenter_list
			for (int center_iter = 0; center_iter < gameCenter_list.Count; center_iter++)
			{
				GameCenter gc = gameCenter_list[center_iter];
				gc.set_alpha_default();
				//for each number in numbers
				for (int num = 0; num < numbers.Length; num++)
				{
					//for each number in my numbers
					for (int my_num = 0; my_num < bot.numbers2.Count; my_num++)
					{
						//if numbers[num] is equal to my_num
						if (numbers[num] == bot.numbers2[my_num] && gc.available_directions[num])
						{
							avail_centers[num] = gc;
						}
					}
				}
			}
			for (int i = 0; i < numbers.Length; i++)
			{
				for (int _i = 0; _i < bot.numbers2.Count; _i++)
				{
					if ((bot.numbers2[_i] == numbers[i]) && (avail_centers[i] != null) && !(bot.dominoes2[_i / 2].isUsed))
					{
						return true;
					}
				}
			}
		}
		else
		{
			for (int center_iter = 0; center_iter < gameCenter_list.Count; center_iter++)
			{
				GameCenter gc = gameCenter_list[center_iter];
				gc.set_alpha_default();
				//for each number in numbers
				for (int num = 0; num < numbers.Length; num++)
				{
					//for each number in my numbers
					for (int my_num = 0; my_num < bot.numbers3.Count; my_num++)
					{
						//if numbers[num] is equal to my_num
						if (numbers[num] == bot.numbers3[my_num] && gc.available_directions[num])
						{
							avail_centers[num] = gc;
						}
					}
				}
			}
			for (int i = 0; i < numbers.Length; i++)
			{
				for (int _i = 0; _i < bot.numbers3.Count; _i++)
				{
					if ((bot.numbers3[_i] == numbers[i]) && (avail_centers[i] != null) && !(bot.dominoes3[_i / 2].isUsed))
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Sums both halves of every child that has a Domino component; used flags are not checked,
	/// because this overload counts whatever is still under the hand transform.
	/// </summary>
	int calculate_hand(Transform trans) {
		int c = 0;
		for (int i = 0; i < trans.childCount; i++)
			if (trans.GetChild(i).GetComponent<Domino>()) {
				c += trans.GetChild(i).GetComponent<Domino>().top;
				c += trans.GetChild(i).GetComponent<Domino>().bottom;
			}
		return c;
	}

	/// <summary>
	/// Bot hands remain in their lists after play, so tiles marked used are skipped and only
	/// unplayed tiles count.
	/// </summary>
	int calculate_hand(List<Domino> temp_dominoes) {
		int c = 0;
		for (int i = 0; i < temp_dominoes.Count; i++)
			if (!temp_dominoes[i].isUsed) {
				c += temp_dominoes[i].top;
				c += temp_dominoes[i].bottom;
			}
		return c;
	}

	/// <summary>
	/// The panel is shown while animations run and stays up afterwards only when it is the bot's
	/// turn.
	/// </summary>
	IEnumerator panel_activity() {
		panel.SetActive(true);
		while (DOTween.TotalPlayingTweens() != 0)
			yield return null;
		if (isTurn)
			panel.SetActive(false);
		else
			panel.SetActive(true);
	}

	/// <summary>
	/// Hands the dragged tile to the center that light_available last selected, not to whatever
	/// lies under the pointer.
	/// </summary>
	public void OnDrop(PointerEventData eventData) {
		Draggable d = eventData.pointerDrag.GetComponent<Draggable>();
		selected_game_center.OnDrop(d, true);
	}

	/// <summary>
	/// Index 0 to 3 maps to LEFT, RIGHT, UP and DOWN; any other value gives CENTER.
	/// </summary>
	GameCenter.Direction set_which_direct(int i) {
		if (i == 0)
			return GameCenter.Direction.LEFT;
		else if (i == 1)
			return GameCenter.Direction.RIGHT;
		else if (i == 2)
			return GameCenter.Direction.UP;
		else if (i == 3)
			return GameCenter.Direction.DOWN;
		else
			return GameCenter.Direction.CENTER;
	}

	/// <summary>
	/// Places the marker for a direction at the center-relative distance from get_coordinates,
	/// along x for left and right and along y for up and down. When the center reports alignment,
	/// it is shifted sideways by a quarter of the tile height. Outside Muggins the side comes from
	/// the previous direction for horizontal markers or from counter parity for vertical ones.
	/// Doubles lie crosswise: a 50×100 non-double placed left becomes 100×50, while a double keeps
	/// 50×100.
	/// </summary>
	void set_shapes(GameCenter gc, int direction, bool isDouble) {
		float newWidth = 0, newHeight = 0;
		newWidth = gc.temp_d.GetComponent<RectTransform>().sizeDelta.x;
		newHeight = gc.temp_d.GetComponent<RectTransform>().sizeDelta.y;
		Vector3 start_pos = new Vector3(0, 0, 0);
		float val = gc.get_coordinates(newWidth, newHeight, isDouble);
		if (direction == 0 || direction == 1) {
			if (direction == 0) {
				float space = 0;
				if (gc.get_align()) {
					space = newHeight / 4;
				}
				if(!isMuggin)
				{
					if (gc._old_dir == GameCenter.Direction.LEFT)
						gc.center_list[direction].transform.localPosition = new Vector3(start_pos.x + val, start_pos.y - space, start_pos.z);
					else
						gc.center_list[direction].transform.localPosition = new Vector3(start_pos.x + val, start_pos.y + space, start_pos.z);
				}
				else
					gc.center_list[direction].transform.localPosition = new Vector3(start_pos.x + val, start_pos.y + space, start_pos.z);
			} else {
				float space = 0;
				if (gc.get_align()) {
					space = newHeight / 4;
				}
				if (!isMuggin)
				{
					if (gc._old_dir == GameCenter.Direction.LEFT)
						gc.center_list[direction].transform.localPosition = new Vector3(start_pos.x + val, start_pos.y - space, start_pos.z);
					else
						gc.center_list[direction].transform.localPosition = new Vector3(start_pos.x + val, start_pos.y + space, start_pos.z);
				}
				else
					gc.center_list[direction].transform.localPosition = new Vector3(start_pos.x + val, start_pos.y - space, start_pos.z);
			}
			if (isDouble) {
				gc.center_list[direction].transform.GetComponent<RectTransform>().sizeDelta = new Vector2(newWidth, newHeight);
			} else {
				gc.center_list[direction].transform.GetComponent<RectTransform>().sizeDelta = new Vector2(newHeight, newWidth);
			}
		} else {
			if (direction == 2) {
				float space = 0;
				if (gc.get_align()) {
					space = newHeight / 4;
				}
				if(!isMuggin)
				{
					if ((aligned_time_right + 1) % 2 == 0)
						gc.center_list[direction].transform.localPosition = new Vector3(start_pos.x - space, start_pos.y + val, start_pos.z);
					else
						gc.center_list[direction].transform.localPosition = new Vector3(start_pos.x + space, start_pos.y + val, start_pos.z);
				}
				else
					gc.center_list[direction].transform.localPosition = new Vector3(start_pos.x + space, start_pos.y + val, start_pos.z);
			} else {
				float space = 0;
				if (gc.get_align()) {
					space = newHeight / 4;
				}
				if (!isMuggin)
				{
					if ((aligned_time_left + 1) % 2 == 0)
						gc.center_list[direction].transform.localPosition = new Vector3(start_pos.x + space, start_pos.y + val, start_pos.z);
					else
						gc.center_list[direction].transform.localPosition = new Vector3(start_pos.x - space, start_pos.y + val, start_pos.z);
				}
				else
					gc.center_list[direction].transform.localPosition = new Vector3(start_pos.x - space, start_pos.y + val, start_pos.z);
			}
			if (isDouble) {
				gc.center_list[direction].transform.GetComponent<RectTransform>().sizeDelta = new Vector2(newHeight, newWidth);
			} else {
				gc.center_list[direction].transform.GetComponent<RectTransform>().sizeDelta = new Vector2(newWidth, newHeight);
			}
		}
	}

	public void OnPointerEnter(PointerEventData eventData) {
		isOn = true;
		StartCoroutine("light_available");
	}

	/// <summary>
	/// Stops the highlight loop and returns every marker on active centers to 0.3 alpha and white.
	/// </summary>
	public void OnPointerExit(PointerEventData eventData) {
		isOn = false;
		for (int i = 0; i < gameCenter_list.Count; i++) {
			GameCenter gc = gameCenter_list[i];
			if (gc.gameObject.activeSelf) {
				for (int j = 0; j < gc.center_list.Length; j++) {
					gc.center_list[j].GetComponent<Image>().CrossFadeAlpha(0.3f, 0.2f, true);
					gc.center_list[j].GetComponent<Image>().DOColor(new Color(1f, 1f, 1f), 0.2f);
				}
			}
		}
	}

	/// <summary>
	/// Every frame while the pointer is over the board, it finds the active marker nearest the
	/// mouse in screen units and records its center and index as the drop target. In the tutorial,
	/// with 6 or 4 tiles down, it instead forces an active marker on a center aimed UP or LEFT;
	/// setting i to Count ends the outer loop after the break. The chosen marker gets 0.9 alpha and
	/// a light tint, the rest 0.3 and white, and nothing changes when no marker is active.
	/// </summary>
	IEnumerator light_available() {
		while (isOn) {
			GameObject light_on_center = null;
			float min_distance = float.MaxValue;
			for (int i = 0; i < gameCenter_list.Count; i++) {
				GameCenter gc = gameCenter_list[i];
				if (gc.gameObject.activeSelf) {
					Vector3 mouse_pos = Input.mousePosition;
					for (int j = 0; j < gc.center_list.Length; j++) {
						Vector3 transform = gc.center_list[j].transform.position;
						float d1 = transform.x - mouse_pos.x;
						float d2 = transform.y - mouse_pos.y;
						float distance = d1 * d1 + d2 * d2;
						distance = Mathf.Sqrt(distance);
						if (PlayerPrefs.GetInt("tutorial", 0) == 1) {
							if ((cards_on_table_number == 6 && gc.GetComponent<GameCenter>().which_direct_put == GameCenter.Direction.UP) && gc.center_list[j].activeSelf) {
								light_on_center = gc.center_list[j];
								selected_game_center = gc;
								selected_direct = j;
								i = gameCenter_list.Count;
								break;
							}
							else if ((cards_on_table_number == 4 && gc.GetComponent<GameCenter>().which_direct_put == GameCenter.Direction.LEFT) && gc.center_list[j].activeSelf) {
								light_on_center = gc.center_list[j];
								selected_game_center = gc;
								selected_direct = j;
								i = gameCenter_list.Count;
								break;
							}
						}
						if (distance < min_distance && gc.center_list[j].activeSelf) {
							min_distance = distance;
							light_on_center = gc.center_list[j];
							selected_game_center = gc;
							selected_direct = j;
						}
					}
				}
			}
			for (int i = 0; i < gameCenter_list.Count; i++) {
				if (light_on_center == null)
					break;
				GameCenter gc = gameCenter_list[i];
				if (gc.gameObject.activeSelf) {
					for (int j = 0; j < gc.center_list.Length; j++) {
						if (gc.center_list[j].GetInstanceID() == light_on_center.GetInstanceID()) {
							gc.center_list[j].GetComponent<Image>().CrossFadeAlpha(0.9f, 0.2f, true);
							gc.center_list[j].GetComponent<Image>().DOColor(new Color(220f / 255, 255f / 255, 220f / 255), 0.2f);
						}
						else {
							gc.center_list[j].GetComponent<Image>().CrossFadeAlpha(0.3f, 0.2f, true);
							gc.center_list[j].GetComponent<Image>().DOColor(new Color(1f, 1f, 1f), 0.2f);
						}
					}
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Hides every active marker among the first four of each center. It returns how many were
	/// hidden and the first one in scan order; when none were active, it returns a count of 0 with
	/// the first center's first marker.
	/// </summary>
	public KeyValuePair<int, GameObject> dont_show_available_areas() {
		int count = 0;
		GameCenter gc;
		int temp_i = 0, temp_j = 0;
		bool isFirst = true;
		for (int i = 0; i < gameCenter_list.Count; i++) {
			gc = gameCenter_list[i];
			for (int j = 0; j < numbers.Length; j++) {
				if (gc.center_list[j].activeSelf) {
					if (isFirst) {
						temp_i = i;
						temp_j = j;
						isFirst = false;
					}
					gc.center_list[j].SetActive(false);
					count++;
				}
			}
		}
		return new KeyValuePair<int, GameObject>(count, gameCenter_list[temp_i].center_list[temp_j]);
	}

	bool V3Equal(Vector3 a, Vector3 b) {
		// Squared distance under 0.0001, that is, points closer than 0.01 units.
		return Vector3.SqrMagnitude(a - b) < 0.0001;
	}

	/// <summary>
	/// Moves the board so the average tile position sits where the zoom started, then lets repos_2
	/// pull in any edge that sticks out. For example, an average x of 120 with old_pos.x of 100
	/// shifts the zoom 20 to the left. The average divides by dominoes.Count, so callers need at
	/// least one tile placed.
	/// </summary>
	void repos_routine() {
		isLocked = true;
		float temp_z, temp_y, temp_x;
		temp_x = temp_y = temp_z = 0f;
		for (int i = 0; i < dominoes.Count; i++) {
			temp_x += dominoes[i].transform.position.x;
			temp_y += dominoes[i].transform.position.y;
			temp_z += dominoes[i].transform.position.z;
		}
		temp_x /= dominoes.Count;
		temp_y /= dominoes.Count;
		temp_z /= dominoes.Count;
		temp_x -= old_pos.x;
		temp_y -= old_pos.y;
		temp_z -= old_pos.z;
		Vector3 zoom_pos = zoom.transform.position;
		new_pos_zoom = new Vector3(zoom_pos.x - temp_x, zoom_pos.y - temp_y, zoom_pos.z - temp_z);
		zoom.transform.position = new Vector3(zoom_pos.x - temp_x, zoom_pos.y - temp_y, zoom_pos.z - temp_z);
		repos_2();
		isLocked = false;
	}

	/// <summary>
	/// Finds the first tile that check_in reports outside the border and shifts the zoom along that
	/// axis just far enough for the tile edge, padded by the scaled half-height, to meet the
	/// border. The same is then done for each active marker, but the break there only leaves one
	/// center's loop, so several centers can each shift the zoom. isOk ends up reflecting the last
	/// item checked.
	/// </summary>
	void repos_2() {
		Vector3 zoom_pos = zoom.transform.position;
		Vector3 zoom_parent_pos = zoom.transform.parent.position;
		float height = dominoes[0].GetComponent<LayoutElement>().preferredHeight / 2 * scale_val;
		float res_x = zoom.transform.parent.GetComponent<RectTransform>().rect.width / 2;
		float res_y = zoom.transform.parent.GetComponent<RectTransform>().rect.height / 2;
		float offset = 0 + 37.5f;
		for (int iter = 0; iter < dominoes.Count; iter++) {
			Vector3 dom_pos = dominoes[iter].transform.position;
			if (check_in(dom_pos) == 1) {
				zoom_pos = zoom.transform.position;
				offset = zoom_parent_pos.x - res_x - (dom_pos.x - height);
				new_pos_zoom = new Vector3(zoom_pos.x + (offset), zoom_pos.y, zoom_pos.z);
				zoom.transform.position = new Vector3(zoom_pos.x + (offset), zoom_pos.y, zoom_pos.z);
				isOk = false;
				break;
			}
			else if (check_in(dom_pos) == 2) {
				zoom_pos = zoom.transform.position;
				offset = zoom_parent_pos.x + res_x - (dom_pos.x + height);
				new_pos_zoom = new Vector3(zoom_pos.x + (offset), zoom_pos.y, zoom_pos.z);
				zoom.transform.position = new Vector3(zoom_pos.x + (offset), zoom_pos.y, zoom_pos.z);
				isOk = false;
				break;
			}
			else if (check_in(dom_pos) == 3) {
				zoom_pos = zoom.transform.position;
				offset = zoom_parent_pos.y - res_y - (dom_pos.y - height);
				new_pos_zoom = new Vector3(zoom_pos.x, zoom_pos.y + (offset), zoom_pos.z);
				zoom.transform.position = new Vector3(zoom_pos.x, zoom_pos.y + (offset), zoom_pos.z);
				isOk = false;
				break;
			}
			else if (check_in(dom_pos) == 4) {
				zoom_pos = zoom.transform.position;
				offset = zoom_parent_pos.y + res_y - (dom_pos.y + height);
				new_pos_zoom = new Vector3(zoom_pos.x, zoom_pos.y + (offset), zoom_pos.z);
				zoom.transform.position = new Vector3(zoom_pos.x, zoom_pos.y + (offset), zoom_pos.z);
				isOk = false;
				break;
			}
			else {
				isOk = true;
			}
		}
		//for each center
		for (int i = 0; i < gameCenter_list.Count; i++) {
			GameCenter gc = gameCenter_list[i];
			//for each number in numbers
			for (int num_i = 0; num_i < numbers.Length; num_i++) {
				if (gc.center_list[num_i].activeSelf) {
					Vector3 center_pos = gc.center_list[num_i].transform.position;
					if (check_in(center_pos) == 1) {
						zoom_pos = zoom.transform.position;
						offset = zoom_parent_pos.x - res_x - (center_pos.x - height);
						new_pos_zoom = new Vector3(zoom_pos.x + (offset), zoom_pos.y, zoom_pos.z);
						zoom.transform.position = new Vector3(zoom_pos.x + (offset), zoom_pos.y, zoom_pos.z);
						isOk = false;
						break;
					}
					else if (check_in(center_pos) == 2) {
						zoom_pos = zoom.transform.position;
						offset = zoom_parent_pos.x + res_x - (center_pos.x + height);
						new_pos_zoom = new Vector3(zoom_pos.x + (offset), zoom_pos.y, zoom_pos.z);
						zoom.transform.position = new Vector3(zoom_pos.x + (offset), zoom_pos.y, zoom_pos.z);
						isOk = false;
						break;
					}
					else if (check_in(center_pos) == 3) {
						zoom_pos = zoom.transform.position;
						offset = zoom_parent_pos.y - res_y - (center_pos.y - height);
						new_pos_zoom = new Vector3(zoom_pos.x, zoom_pos.y + (offset), zoom_pos.z);
						zoom.transform.position = new Vector3(zoom_pos.x, zoom_pos.y + (offset), zoom_pos.z);
						isOk = false;
						break;
					}
					else if (check_in(center_pos) == 4) {
						zoom_pos = zoom.transform.position;
						offset = zoom_parent_pos.y + res_y - (center_pos.y + height);
						new_pos_zoom = new Vector3(zoom_pos.x, zoom_pos.y + (offset), zoom_pos.z);
						zoom.transform.position = new Vector3(zoom_pos.x, zoom_pos.y + (offset), zoom_pos.z);
						isOk = false;
						break;
					}
					else {
						isOk = true;
					}
				}
			}
		}
		isLocked = false;
	}

	/// <summary>
	/// Waits for animations, then repeats recentre and rescale in a single frame until rescale
	/// finds nothing outside. It then snaps back to the starting position and scale and tweens to
	/// the result over 0.3 seconds, so the refit is shown as one smooth move.
	/// </summary>
	IEnumerator recoordinate() {
		while (DOTween.TotalPlayingTweens() != 0)
			yield return null;
		old_pos_zoom = zoom.transform.position;
		old_scale = zoom.transform.localScale;
		new_pos_zoom = old_pos_zoom;
		new_scale = old_scale;
		isOk = false;
		while (!isOk) {
			repos_routine();
			rescale();
		}
		zoom.transform.position = old_pos_zoom;
		zoom.transform.DOMove(new_pos_zoom, 0.3f);
		zoom.transform.localScale = old_scale;
		zoom.transform.DOScale(new_scale, 0.3f);
	}

	/// <summary>
	/// Converts a screen position into a 1080×1920 reference space, for example x 100 on a 540-wide
	/// screen becomes 200. It returns 1 when the tile crosses the left border, 2 for right, 3 for
	/// bottom, 4 for top and 0 when inside, checking the sides in that order. The border is half
	/// the parent rect divided by 2.05, slightly inside the true edge.
	/// </summary>
	int check_in(Vector3 pos) {
		float rx = (float)1080 / Screen.width;
		float ry = (float)1920 / Screen.height;
		//parameter of the function
		Vector3 dom_pos = new Vector3(pos.x * rx, pos.y * ry, 0f);
		//height is the 'height' of the dominoes
		float height = dominoes[0].GetComponent<LayoutElement>().preferredHeight / 2 * scale_val;
		Vector3 zoom_parent_pos = new Vector3(zoom.transform.parent.position.x * rx, zoom.transform.parent.position.y * ry, 0f);
		//rect_width is the width of the border
		float res_x = zoom.transform.parent.GetComponent<RectTransform>().rect.width / 2.05f;
		//rect_height is the height of the border
		float res_y = zoom.transform.parent.GetComponent<RectTransform>().rect.height / 2.05f;
		if (dom_pos.x - height < zoom_parent_pos.x - res_x)
			return 1;
		else if (dom_pos.x + height > zoom_parent_pos.x + res_x)
			return 2;
		else if (dom_pos.y - height < zoom_parent_pos.y - res_y)
			return 3;
		else if (dom_pos.y + height > zoom_parent_pos.y + res_y)
			return 4;
		return 0;
	}

	/// <summary>
	/// Shrinks by 0.05 when any tile is outside and by a further 0.03 when a marker on the first
	/// center checked is outside, so at most 0.08 per call. During a hand zoom or a rearrange, the
	/// scale stays the same but the pass still counts as changed, and zoomByHand is cleared. isOk
	/// is false after any change, so recoordinate runs another pass.
	/// </summary>
	void rescale() {
		isLocked = true;
		//when outside of border, change scale
		bool isChanged = false;
		for (int i = 0; i < dominoes.Count; i++) {
			if (check_in(dominoes[i].transform.position) != 0) {
				if (!zoomByHand && !isRearrange)
					scale_val -= 0.05f;
				zoomByHand = false;
				isChanged = true;
				break;
			}
		}
		for (int i = 0; i < gameCenter_list.Count; i++) {
			GameCenter gc = gameCenter_list[i];
			for (int num_i = 0; num_i < numbers.Length; num_i++) {
				if (gc.center_list[num_i].activeSelf) {
					if (check_in(gc.center_list[num_i].transform.position) != 0) {
						if (!zoomByHand && !isRearrange)
							scale_val -= 0.03f;
						zoomByHand = false;
						isChanged = true;
						break;
					}
				}
			}
			if (isChanged)
				break;
		}
		if (isChanged) {
			new_scale = new Vector3(scale_val, scale_val, scale_val);
			zoom.transform.localScale = new Vector3(scale_val, scale_val, scale_val);
			isOk = false;
		}
		else
			isOk = true;
		isLocked = false;
	}

	public void reposition() {
		StartCoroutine("recoordinate");
	}

	/// <summary>
	/// Rebuilding the board around a spinner happens only in Muggins; in other modes the call does
	/// nothing.
	/// </summary>
	public void rearrange_dominoes(GameCenter.Direction direct, Draggable d) {
		if (isMuggin)
			StartCoroutine(rearrange_routine(direct, d));
	}

	/// <summary>
	/// Rebuilds the whole board around d as a new double spinner at the board centre. All four ends
	/// take d.top and the counts and double flags are cleared. A new vertical spinner center sized
	/// like the first center's tile is created, and old centers are hidden. Every other placed tile
	/// is dropped again unrotated, forwards for LEFT and backwards otherwise, re-reading gc as the
	/// newest list entry after each drop. It then refits and passes the turn when the human just
	/// moved, in two-player games, or after the fourth seat.
	/// </summary>
	public IEnumerator rearrange_routine(GameCenter.Direction direct, Draggable d) {
		while (DOTween.TotalPlayingTweens() != 0) {
			yield return null;
		}
		isLocked = true;
		isRearrange = true;
		GameObject go = d.gameObject;
		go.GetComponent<Draggable>().transform.position = zoom.transform.parent.position;
		go.GetComponent<RectTransform>().eulerAngles = new Vector3(0f, 0f, 0f);
		numbers[0] = go.GetComponent<Domino>().top;
		numbers[1] = go.GetComponent<Domino>().top;
		numbers[2] = go.GetComponent<Domino>().top;
		numbers[3] = go.GetComponent<Domino>().top;
		number_of_domino[0] = 0;
		number_of_domino[1] = 0;
		number_of_domino[2] = 0;
		number_of_domino[3] = 0;
		numbers_isDouble[0] = false;
		numbers_isDouble[1] = false;
		numbers_isDouble[2] = false;
		numbers_isDouble[3] = false;

		//CHANGE ALL ANGLES TO 0
		//CREATE NEW CENTER
		//SET DIRECTION
		//SHOW ONLY ONE AREA IN THAT DIRECTION
		//DROP ALL OTHER DOM TO THAT CENTER
		GameObject game_center = Instantiate(gameCenterPrefab);
		GameCenter gc = game_center.GetComponent<GameCenter>();
		gc.zoom = zoom.gameObject;
		gc.direct = GameCenter.Direction.CENTER;
		gc.set_availability();
		gc.isVertical = true;
		gc.isDouble_center = true;
		gc.isSpinner = true;
		game_center.transform.SetPositionAndRotation(zoom.transform.parent.position, Quaternion.identity);
		game_center.transform.SetParent(zoom.transform);
		game_center.GetComponent<RectTransform>().localScale = gameCenter_list[0].temp_d.GetComponent<RectTransform>().localScale;
		game_center.GetComponent<RectTransform>().sizeDelta = gameCenter_list[0].temp_d.GetComponent<RectTransform>().sizeDelta;
		gc.temp_d = d;
		selected_direct = 0;
		for (int i = 0; i < gameCenter_list.Count; i++) {
			gameCenter_list[i].temp_d = d;
			gameCenter_list[i].gameObject.SetActive(false);
		}
		gameCenter_list.Add(gc);
		//every domino is dropped to new game_center
		int count = dominoes.Count;
		if (direct == GameCenter.Direction.LEFT) {
			for (int i = 0; i < count; i++) {
				if (dominoes[i].GetComponent<Draggable>().GetInstanceID() == d.GetInstanceID()) {
					continue;
				}
				dominoes[i].transform.GetComponent<RectTransform>().eulerAngles = new Vector3(0f, 0f, 0f);
				gc.OnDrop(dominoes[i].GetComponent<Draggable>(), false);
				gc = gameCenter_list[gameCenter_list.Count - 1];
			}
		}
		else {
			for (int i = count - 1; i >= 0; i--) {
				if (dominoes[i].GetComponent<Draggable>().GetInstanceID() == d.GetInstanceID()) {
					continue;
				}
				dominoes[i].transform.GetComponent<RectTransform>().eulerAngles = new Vector3(0f, 0f, 0f);
				gc.OnDrop(dominoes[i].GetComponent<Draggable>(), false);
				gc = gameCenter_list[gameCenter_list.Count - 1];
			}
		}
		while (DOTween.TotalPlayingTweens() != 0) {
			yield return null;
		}
		isRearrange = false;
		isLocked = false;
		reposition();
		// which_bot resets to 0 before the flip, and change_turn(true) then scores the new board
		// with isReverse set, crediting the side that just moved.
		if (isTurn || (!isTurn && number_of_player == 2) || (!isTurn && number_of_player == 4 && bot.which_bot == 3))
		{
			bot.which_bot = 0;
			isTurn = !isTurn;
			change_hand_alpha(isTurn, 0);
			change_turn(true);
		}
	}
}

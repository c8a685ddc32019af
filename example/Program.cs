// The host example: does Unity's part for the Game scene. It loads the scene, turns typed commands into taps
// and drags on the stand-in touch screen, runs frames and prints the screen as text.
//   dotnet run --project example -- [seed=N] [lang=English|Portuguese|Turkish] [key=value ...]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs the Game scene from the console. Settings given on the command line are stored as
/// PlayerPrefs before the scene is built. Each typed command becomes a tap, a drag or a run of
/// frames on the touch screen. After each command the frames play out and the screen is printed as
/// text, until quit, end of input or a change of scene.
/// </summary>
static class Program
{
    /// <summary>
    /// Names of the pass texts seen active after any frame since the last print. A pass message can
    /// appear and vanish within the frames that one command runs, so watch_passes collects it frame
    /// by frame and print_screen clears the set.
    /// </summary>
    static readonly HashSet<string> passes = new HashSet<string>();

    static void Main(string[] args)
    {
        foreach (string arg in args)
        {
            // Splitting with a count of 2 keeps any later '=' in the value, so "name=a=b" stores
            // "a=b".
            string[] pair = arg.Split('=', 2);
            if (pair.Length < 2)
            {
                Console.WriteLine("? " + arg + ": a setting is key=value");
                continue;
            }
            // The order of the tests decides the stored type. seed and lang are special keys.
            // Otherwise an integer is stored as an int, a value containing a dot that parses as a
            // float is stored as a float, and anything else as a string. For example, "bet=250" is
            // an int, "speed=1.5" a float, "1e3" a string and "game_name=Muggins" a string.
            if (pair[0] == "seed")
                UnityEngine.Random.InitState(int.Parse(pair[1]));
            else if (pair[0] == "lang")
                Application.systemLanguage = Enum.Parse<SystemLanguage>(pair[1]);
            else if (int.TryParse(pair[1], out int i))
                PlayerPrefs.SetInt(pair[0], i);
            else if (pair[1].Contains('.') && float.TryParse(pair[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
                PlayerPrefs.SetFloat(pair[0], f);
            else
                PlayerPrefs.SetString(pair[0], pair[1]);
        }
        // LoadScene only records the name; the scene is built in the first Engine.Frame, which the
        // first pass of the loop below runs.
        GameScene.register();
        SceneManager.LoadScene("Game");
        // Starting with "show" makes the first pass run frames until the scene has loaded and
        // settled, and print it before any input is read.
        string line = "show";
        do
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // In a do-while, continue jumps to the condition, so a blank line simply reads the
            // next one.
            if (words.Length == 0)
                continue;
            if (words[0] == "quit")
                return;
            Console.WriteLine("> " + line);
            // Only these exception types count as a bad command: the message is printed and no
            // frames run. This covers a missing word (IndexOutOfRangeException), a bad number
            // (FormatException), a bad list index (ArgumentOutOfRangeException, an
            // ArgumentException) and a name that First finds nowhere (InvalidOperationException).
            try
            {
                run(words);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is InvalidOperationException)
            {
                Console.WriteLine("? " + e.Message);
                continue;
            }
            // Runs up to 60 s of game time, stopping once the engine has been idle for three
            // frames in a row; watch_passes runs after every frame.
            Engine.Run(60, watch_passes);
            if (SceneManager.GetActiveScene().name != "Game")
            {
                Console.WriteLine("The " + SceneManager.GetActiveScene().name + " scene is loaded: the game is over.");
                return;
            }
            print_screen();
        } while ((line = Console.ReadLine()) != null);
    }

    /// <summary>
    /// Looked up anew on each use, because a scene load replaces every object. The tag search only
    /// finds an object that is active in the hierarchy.
    /// </summary>
    static Game game => GameObject.FindGameObjectWithTag("game").GetComponent<Game>();

    static void run(string[] w)
    {
        // A drag reads words 1–2 as its source and words 4–5 as its target, as in "drag hand 0 to
        // area X". A shorter command fails on w[3] and is reported as a bad command.
        if (w[0] == "tap")
            TouchInput.Tap(target(w, 1));
        else if (w[0] == "drag" && w[3] == "to")
        {
            Vector2 from = target(w, 1);
            TouchInput.Drag(from, drag_target(w, from));
        }
        else if (w[0] == "wait")
            for (float end = Engine.time + float.Parse(w[1], CultureInfo.InvariantCulture); Engine.time < end;)
            {
                Engine.Frame();
                watch_passes();
            }
        else if (w[0] != "show")
            throw new ArgumentException("commands: tap TARGET | drag hand N to TARGET | wait SECONDS | show | quit");
    }

    // hand N | area NAME | board | boneyard | menu | X Y
    static Vector2 target(string[] w, int i)
    {
        // Reads two words from position i: a keyword and its argument, or X and Y as
        // invariant-culture floats. For example, "tap 540 960" taps that point and "tap hand 2"
        // taps the third hand tile's world position.
        switch (w[i])
        {
            case "hand": return hand_tiles()[int.Parse(w[i + 1])].transform.position;
            case "area": return places().First(p => p.name == w[i + 1]).transform.position;
            case "board": return game.transform.position;
            case "boneyard": return game.take_domino_button.transform.position;
            case "menu": return GameObject.Find("menu_button").transform.position;
            default: return new Vector2(float.Parse(w[i], CultureInfo.InvariantCulture), float.Parse(w[i + 1], CultureInfo.InvariantCulture));
        }
    }

    // A drag's target, read before the finger goes down. hand M: the tile shown there, which the finger follows as the hand
    // moves under it; area NAME: the place shows only once the tile is lifted; where it does not, the finger comes back.
    static Func<Vector2> drag_target(string[] w, Vector2 from)
    {
        if (w[4] == "area")
        {
            string name = w[5];
            // The place lookup runs when the drag asks for its end point, after the tile is lifted
            // and its places are active. If no place by that name is showing then, the finger
            // returns to where it started.
            return () => places().Any(p => p.name == name) ? target(w, 4) : from;
        }
        // Coordinates and the other keywords are resolved once, when the command is read.
        if (w[4] != "hand")
        {
            Vector2 point = target(w, 4);
            return () => point;
        }
        Transform tile = hand_tiles()[int.Parse(w[5])].transform;
        return () => tile.position;
    }

    static List<Domino> hand_tiles() => tiles(game.hand.transform);

    static List<Domino> tiles(Transform parent) =>
        Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).GetComponent<Domino>()).Where(d => d).ToList();

    static IEnumerable<GameObject> places() =>
        game.gameCenter_list.Where(gc => gc.gameObject.activeSelf).SelectMany(gc => gc.center_list).Where(p => p.activeSelf);

    static void watch_passes()
    {
        // Checks the scene first: once another scene is loaded, the game lookup has no tagged
        // object to find.
        if (SceneManager.GetActiveScene().name == "Game")
            foreach (TMPro.TextMeshProUGUI pass in new[] { game.player_pass_text, game.opponent_pass_text })
                if (pass.gameObject.activeSelf)
                    passes.Add(pass.name);
    }

    static string tile(Domino d) => d.top + "|" + d.bottom;

    static void print_screen()
    {
        Game g = game;
        Console.WriteLine($"scene {SceneManager.GetActiveScene().name}   turn: {(g.isTurn ? "you" : "bot " + g.bot.which_bot)}   title: {g.game_type_text.text}   bet: {g.bet_text.text}"
            + (g.board_number_text.gameObject.activeSelf ? "   board number: " + g.board_number_text.text : ""));
        Console.WriteLine($"scores: you {g.my_score_text.text}{g.my_score_limit_text.text}   bot {g.bot_score_text.text}{g.bot_score_limit_text.text}"
            + (g.number_of_player == 4 ? $"   bot2 {g.bot2_score_text.text}{g.bot2_score_limit_text.text}   bot3 {g.bot3_score_text.text}{g.bot3_score_limit_text.text}" : ""));
        List<Domino> hand = hand_tiles();
        // Alpha is printed with at most one decimal, e.g. "a=0.5" for a tile dimmed by hints and
        // "a=1" otherwise.
        Console.WriteLine("hand: " + string.Join("  ", hand.Select((d, i) => $"{i}:{tile(d)} a={d.GetComponent<UnityEngine.UI.Image>().alpha:0.#}")));
        if (g.isHoldDomino && g.holded_domino_object)
            Console.WriteLine("lifted: " + tile(g.holded_domino_object.GetComponent<Domino>()));
        // Take(number_of_player - 1) lists only the bots in play: one for two players, three for
        // four.
        Console.WriteLine("bots' tiles: " + string.Join(", ", new[] { g.bot_hand, g.bot_hand2, g.bot_hand3 }.Take(g.number_of_player - 1).Select(h => tiles(h.transform).Count)));
        Console.WriteLine("board: " + string.Join("  ", g.dominoes.Select(o => $"{tile(o.GetComponent<Domino>())}@{o.transform.position} r{o.transform.eulerAngles.z}")));
        Console.WriteLine("open ends: " + string.Join(" ", g.numbers) + "   places: " + string.Join("  ", places().Select(p => p.name + "@" + p.transform.position)));
        // The boneyard button is shown as hidden when inactive, lit when interactable and dim
        // otherwise.
        Console.WriteLine($"boneyard: {g.dominoesCreator.remaining_count}" + (g.take_domino_button.gameObject.activeSelf ? (g.take_domino_button.interactable ? " (lit)" : " (dim)") : " (hidden)")
            + "   zoom: " + g.zoom.transform.localScale.x.ToString("0.##", CultureInfo.InvariantCulture));
        if (passes.Count != 0)
            Console.WriteLine("pass: " + string.Join(", ", passes));
        if (g.audio_source.played.Count != 0)
            Console.WriteLine("sounds: " + string.Join(", ", g.audio_source.played.Select(c => c.name)));
        foreach (string l in GoogleAnalyticsV3.instance.lines)
            Console.WriteLine("analytics: " + l);
        foreach (string e in Debug.errors)
            Console.WriteLine("logged error: " + e);
        // Clears the passes, sounds, analytics lines and logged errors, so each print shows only
        // what happened since the previous one.
        passes.Clear();
        g.audio_source.played.Clear();
        GoogleAnalyticsV3.instance.lines.Clear();
        Debug.errors.Clear();
    }
}

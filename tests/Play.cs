using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the Game scene as the example does: settings as PlayerPrefs, taps and drags, frames.
static class Play
{
    /// <summary>
    /// The Game scene is registered once, before any test can load it.
    /// </summary>
    static Play()
    {
        GameScene.register();
    }

    // Settings as key, value pairs: int -> SetInt, float -> SetFloat, string -> SetString; a SystemLanguage is the system's.
    public static Game start(int seed, params object[] settings)
    {
        // PlayerPrefs, the analytics lines and the error list are shared statics. They are wiped
        // here, and tests run one at a time, so no state leaks between tests.
        PlayerPrefs.DeleteAll();
        Application.systemLanguage = SystemLanguage.English;
        GoogleAnalyticsV3.instance.lines.Clear();
        Debug.errors.Clear();
        // Settings come in pairs. An odd count throws at settings[i + 1], and a value that is not
        // an int, float, SystemLanguage or string throws at the string cast.
        for (int i = 0; i < settings.Length; i += 2)
        {
            string key = (string)settings[i];
            // For a language pair, the key is ignored.
            if (settings[i + 1] is SystemLanguage language)
                Application.systemLanguage = language;
            else if (settings[i + 1] is int n)
                PlayerPrefs.SetInt(key, n);
            else if (settings[i + 1] is float f)
                PlayerPrefs.SetFloat(key, f);
            else
                PlayerPrefs.SetString(key, (string)settings[i + 1]);
        }
        // Seeding before the load makes the deal repeat for the same seed.
        UnityEngine.Random.InitState(seed);
        SceneManager.LoadScene("Game");
        Engine.Run(60);
        return game;
    }

    /// <summary>
    /// Null when no object is tagged "game", as after the scene moves to the Menu.
    /// </summary>
    public static Game game => GameObject.FindGameObjectWithTag("game")?.GetComponent<Game>();

    public static List<Domino> tiles(GameObject parent) =>
        Enumerable.Range(0, parent.transform.childCount).Select(i => parent.transform.GetChild(i).GetComponent<Domino>()).Where(d => d).ToList();

    public static List<GameObject> places(Game g) =>
        g.gameCenter_list.Where(gc => gc.gameObject.activeSelf).SelectMany(gc => gc.center_list).Where(p => p.activeSelf).ToList();

    /// <summary>
    /// Either half matching any open end counts as fitting.
    /// </summary>
    public static bool fits(Game g, Domino d) => g.numbers.Contains(d.top) || g.numbers.Contains(d.bottom);

    /// <summary>
    /// With settle false, the caller steps the frames itself, for example to change tiles before a
    /// bot moves.
    /// </summary>
    public static void tap(GameObject target, bool settle = true)
    {
        TouchInput.Tap(target.transform.position);
        if (settle)
            Engine.Run(60);
    }

    public static void drag(GameObject tile, Vector2 to, bool settle = true)
    {
        TouchInput.Drag(tile.transform.position, to);
        if (settle)
            Engine.Run(60);
    }

    // Gives the unused tiles new values, the numbers list kept as Game reads it (top and bottom of tile i at 2i, 2i+1).
    public static void set_tiles(List<Domino> dominoes, List<int> numbers, params int[] values)
    {
        for (int i = 0; i < dominoes.Count; i++)
        {
            if (dominoes[i].isUsed)
                continue;
            // Values cycle. With 3, 0 every tile becomes 3|0, while 14 values give each of 7 tiles
            // its own pair. numbers needs at least 2 * Count entries.
            dominoes[i].top = numbers[2 * i] = values[2 * i % values.Length];
            dominoes[i].bottom = numbers[2 * i + 1] = values[(2 * i + 1) % values.Length];
            dominoes[i].isDouble = dominoes[i].top == dominoes[i].bottom;
        }
    }

    // Your turns, played as a person would: the first tile that shows a place, else the boneyard, else wait.
    public static void play_turns(int turns)
    {
        Game g = game;
        // Stops once the scene reloads or leaves, since game then differs from g.
        for (int turn = 0; turn < turns && game == g; turn++)
        {
            // A waited frame uses up a turn, so turns also bounds the frames spent.
            if (!g.isTurn)
                Engine.Run(1);
            else if (g.cards_on_table_number == 0)
                drag(tiles(g.hand)[0].gameObject, g.transform.position);
            else if (!tiles(g.hand).Where(d => fits(g, d)).Any(d => place(g, d)))
            {
                // Draws only while the button is both shown and enabled; otherwise it waits a
                // frame.
                if (g.take_domino_button.interactable && g.take_domino_button.gameObject.activeSelf)
                    tap(g.take_domino_button.gameObject);
                else
                    Engine.Run(1);
            }
        }
    }

    static bool place(Game g, Domino d)
    {
        tap(d.gameObject);
        // Places show only after the tapped tile is selected and frames have run.
        if (places(g).Count == 0)
            return false;
        tap(places(g)[0]);
        return true;
    }
}

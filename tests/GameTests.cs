/*
 * Drives the game through text commands passed to Game.Execute, such as click, hover, slide, key,
 * wait, load and show, and checks the text the game writes to one shared writer. xUnit builds a
 * fresh instance for each test, so the constructor seeds the random generator with 7 and calls
 * Game.Start before the test's first command. Run clears the writer before each batch, so its
 * result holds only that batch's output, which the tests search with plain text and regular
 * expressions. OpenBox, TakeAll, QuietTurn and EndScreen build on Run to play whole turns or reach
 * the end scene, and what they lead to depends on the seed in force.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in keeps its state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the game through the host program's scenes and commands, as a player would.</summary>
public class GameTests
{
    /// <summary>
    /// Handed to Game.Start in the constructor; Run clears it and reads it back for each batch of
    /// commands.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // Seed 7 fixes which foods each box holds, and expected results such as 39 points for five
        // full boxes rely on it.
        Random.InitState(7);
        Game.Start(output);
    }

    string Run(params string[] lines)
    {
        // Clearing first keeps earlier batches out of the returned text, so a DoesNotContain check
        // sees only these commands.
        output.GetStringBuilder().Clear();
        foreach (string line in lines) Game.Execute(line);
        return output.ToString();
    }

    /// <summary>
    /// A load requested through the stub only takes effect at the end of a frame, so this can still
    /// name the old scene right after a click.
    /// </summary>
    static string Scene => SceneManager.GetActiveScene().name;

    // Clicks the first box on screen, waits until it has opened, and gives its foods left to right.
    string[] OpenBox()
    {
        // The 2.5 second wait covers the box moving forward and opening before its foods are
        // listed.
        string screen = Run("click Lunch Box(Clone)", "wait 2.5", "show");
        // Each match is an indented line such as "  Carrot(Clone) at ...", giving "Carrot(Clone)";
        // unindented lines like the box itself, and children without "(Clone)" such as Lid, are
        // not matched.
        return Regex.Matches(screen, @"^  (\w+\(Clone\)) at", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
    }

    // Opens the next box and takes all its foods, left to right; gives what show prints after the last.
    string TakeAll()
    {
        // The 0.2 second wait after each click lets that food be taken before the next one is
        // clicked.
        foreach (string food in OpenBox()) Run("click " + food, "wait 0.2");
        return Run("show");
    }

    // Takes one food that is not a chili from the next box and closes it with the lid.
    void QuietTurn()
    {
        // First throws if every food in the box is a chili, so this only works with seeds whose
        // boxes each hold another food.
        Run("click " + OpenBox().First(food => food != "Chili(Clone)"), "wait 0.2", "click Lid", "wait 0.5");
    }

    // Lets the game run until the end scene has loaded, then gives its first screen.
    string EndScreen()
    {
        // Steps of 0.02 seconds, at most 1000 of them or 20 seconds of game time; if the end scene
        // never loads, show prints another scene and the caller's StartsWith check fails.
        for (int steps = 0; steps < 1000 && Scene != "slut"; steps++) Run("wait 0.02");
        return Run("wait 0.1", "show");
    }

    /// <summary>
    /// One Music object exists at start, playing the menu music at volume 0.4.
    /// </summary>
    [Fact]
    public void StartShowsTheStartSceneWithOnePersistentMenuMusic()
    {
        string screen = Run("show");
        Assert.StartsWith("scene start", screen);
        Assert.Single(Regex.Matches(screen, "^Music at", RegexOptions.Multiline));
        Assert.Contains("Music at (0, 0, 0) scale (1, 1, 1)\n  plays menu music volume 0.4", screen);
    }

    /// <summary>
    /// Play's load happens between 0.2 and 0.4 seconds after the click; Assert.Same shows the very
    /// same Music object survives into Main and switches to level music.
    /// </summary>
    [Fact]
    public void PlayAndHelpButtonsLoadTheirScenesKeepingTheMusicObject()
    {
        GameObject music = GameObject.Find("Music");
        Run("click Help", "wait 0.4");
        Assert.Equal("Help", Scene);
        Run("click Play", "wait 0.2");
        Assert.Equal("Help", Scene);
        string screen = Run("wait 0.2", "show");
        Assert.Equal("Main", Scene);
        Assert.Same(music, GameObject.Find("Music"));
        Assert.Contains("plays level music volume 0.4", screen);
    }

    /// <summary>
    /// The five boxes appear at fixed places; the second sits forward at z -2.
    /// </summary>
    [Fact]
    public void GameStartsWithFiveBoxesAnIntroLineAndTheLevelMusic()
    {
        string screen = Run("click Play", "wait 0.4", "show");
        foreach (string place in new[] { "(-16, 7, 0)", "(0, 12, -2)", "(15, 8, 0)", "(-8, -6, 0)", "(11, -7, 0)" })
            Assert.Contains("Lunch Box(Clone) at " + place + " scale (1, 1, 1)\n", screen);
        Assert.Equal(5, GameObject.FindGameObjectsWithTag("Lunch Box").Length);
        Assert.Matches("Game Manager at .*\n  plays intro", screen);
        Assert.Contains("Music at (0, 0, 0) scale (1, 1, 1)\n  plays level music", screen);
    }

    /// <summary>
    /// The number after a name picks among objects of that name, here the second box at (0, 12,
    /// -2); with the menu open a click does not choose it, hovering only adds a glow, and once
    /// chosen the others fade to alpha 0.8 and go, while the chosen box ends scaled 3 at the origin
    /// with its three foods in a row at y -7.05.
    /// </summary>
    [Fact]
    public void ChosenBoxComesForwardWithFoodAndOpensWhileTheOthersFadeAway()
    {
        Run("click Play", "wait 0.4", "click Menu Button", "click Lunch Box(Clone) 2", "wait 1");
        Assert.Contains("Lunch Box(Clone) at (0, 12, -2) scale (1, 1, 1)\n  Lid", Run("show"));
        Assert.DoesNotContain("(Clone) at", Run("click Menu Button", "hover Lunch Box(Clone) 3", "show").Replace("Lunch Box(Clone) at", ""));
        Assert.Contains("Lunch Box(Clone) at (15, 8, 0) scale (1, 1, 1)\n  Lid at (15, 9, -0.5) scale (1, 1, 1)\n  Glow", Run("show"));
        Assert.Contains("alpha 0.8", Run("click Lunch Box(Clone) 2", "wait 0.05", "show"));
        string screen = Run("wait 2.5", "show");
        Assert.Single(GameObject.FindGameObjectsWithTag("Lunch Box"));
        Assert.Contains("Lunch Box(Clone) at (0, 0, 0) scale (3, 3, 3)\n  Lid at (0, 3, 8.5)", screen);
        Assert.Matches("Glow at .* rotation \\(0, 0, -\\d+", screen);
        Assert.Matches("Rays at .* rotation \\(0, 0, -\\d+", screen);
        Assert.Equal(3, Regex.Matches(screen, @"^  \w+\(Clone\) at \(-?\d, -7.05, -3\) scale \(3, 3, 3\)", RegexOptions.Multiline).Count);
    }

    /// <summary>
    /// With seed 7 the first box holds a burger: opening ducks the music to 0.05 until its jingle
    /// plays; the points count up to 8 and heat becomes 10, shown as fill 0.1. A carrot with its
    /// click sounds emptied is still taken, costing 2 points and 10 heat, so 8 and 10 become 6 and
    /// 0.
    /// </summary>
    [Fact]
    public void TakenFoodCountsPointsAndHeatWhileABurgerDucksTheMusic()
    {
        Run("click Play", "wait 0.4", "click Lunch Box(Clone)", "wait 0.5");
        Assert.Contains("plays level music volume 0.05", Run("show"));
        string screen = Run("wait 0.5", "show");
        Assert.Contains("plays level music volume 0.4", screen);
        Assert.Contains("plays burger jingle", screen);
        Assert.Matches("Point: [1-7]\n", Run("wait 1.5", "click Burger(Clone)", "wait 0.3", "show"));
        screen = Run("wait 1", "show");
        Assert.Contains("Point: 8\n", screen);
        Assert.Contains("Heat Bar Fluid at (0, 0, 0) scale (1, 1, 1) fill 0.1\n", screen);
        Assert.Single(Regex.Matches(screen, "Burger\\(Clone\\) at"));
        Assert.Equal((8, 10), (PlayerPrefs.GetInt("score"), PlayerPrefs.GetInt("heat")));
        GameObject.Find("Carrot(Clone)").GetComponent<FoodController>().clickSounds = new AudioClip[0];
        Assert.Contains("Point: 7\n", Run("click Carrot(Clone)", "wait 0.05", "show"));
        screen = Run("wait 1", "show");
        Assert.Contains("Point: 6\n", screen);
        Assert.Contains("fill 0\n", screen);
        Assert.DoesNotContain("Carrot", screen);
        Assert.Equal((6, 0), (PlayerPrefs.GetInt("score"), PlayerPrefs.GetInt("heat")));
    }

    /// <summary>
    /// A carrot first gives -2 points and would give -10 heat, but the burger then brings heat to
    /// 10, not 0, so heat was held at 0 rather than going negative.
    /// </summary>
    [Fact]
    public void HeatBelowZeroCountsAsZero()
    {
        Run("click Play", "wait 0.4", "click Lunch Box(Clone)", "wait 2.5", "click Carrot(Clone)", "wait 1");
        Assert.Contains("Point: -2\nHeat Bar Fluid at (0, 0, 0) scale (1, 1, 1) fill 0\n", Run("show"));
        Assert.Contains("fill 0.1\n", Run("click Burger(Clone)", "wait 1.5", "show"));
        Assert.Equal(10, PlayerPrefs.GetInt("heat"));
    }

    /// <summary>
    /// The lid does nothing before a food is taken; after one food it closes the box and the four
    /// other boxes return without fading, and a third food closes the box by itself.
    /// </summary>
    [Fact]
    public void LidAfterAFoodOrTheThirdFoodClosesTheBoxAndTheUnchosenBoxesComeBack()
    {
        Run("click Play", "wait 0.4", "click Lunch Box(Clone)", "wait 2.5", "click Lid", "wait 0.5");
        Assert.Single(GameObject.FindGameObjectsWithTag("Lunch Box"));
        Run("click Carrot(Clone)", "wait 0.2", "click Lid", "wait 0.5");
        Assert.Equal(4, GameObject.FindGameObjectsWithTag("Lunch Box").Length);
        Assert.DoesNotContain("alpha", Run("show"));
        Assert.DoesNotContain("(0, 0, 0) scale (3, 3, 3)", TakeAll());
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("Lunch Box").Length);
    }

    /// <summary>
    /// Seed 4 busts on the second food of the second box: all boxes go, the busted sound plays, and
    /// the end scene loads only after more than one second.
    /// </summary>
    [Fact]
    public void HeatPastTheMaximumBustsTheGameAndTheEndSceneLoadsOnceTheCountersAreDone()
    {
        Random.InitState(4);
        Run("click Play", "wait 0.4");
        TakeAll();
        string[] foods = OpenBox();
        string screen = Run("click " + foods[0], "wait 0.2", "click " + foods[1], "show");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Lunch Box"));
        Assert.Matches("Game Manager at .*\n(  plays .*\n)*  plays busted", screen);
        Assert.Contains("Music at (0, 0, 0) scale (1, 1, 1)\nLoader", screen);
        Run("wait 1");
        Assert.Equal("Main", Scene);
        Assert.StartsWith("scene slut", EndScreen());

        // Main started with no Music object; the third chili of the first box busts the game.
        Object.Destroy(GameObject.Find("Music"));
        Random.InitState(28);
        Run("load Main");
        TakeAll();
        Assert.Empty(GameObject.FindGameObjectsWithTag("Lunch Box"));
        Assert.StartsWith("scene slut", EndScreen());
    }

    /// <summary>
    /// Five full boxes with seed 7 give 39 points and heat 20, shown as fill 0.2; the new entry is
    /// drawn bold and italic. The second game's score is placed second, below 39, and saved as
    /// high1.
    /// </summary>
    [Fact]
    public void FinisherEndsTheFifthBoxAndTheEndScreenRanksEachGamesScore()
    {
        Run("click Play", "wait 0.4");
        for (int turn = 1; turn < 5; turn++) TakeAll();
        string screen = TakeAll();
        Assert.Contains("  plays win fanfare volume 0.5\n", screen);
        Assert.Contains("Music at (0, 0, 0) scale (1, 1, 1)\nLoader", screen);
        screen = EndScreen();
        Assert.Contains("Points at (0, 0, 0) scale (1, 1, 1)\n  | 39 Points\n", screen);
        Assert.Contains("fill 0.2\n", screen);
        Assert.Contains("  | Highscores\n  | <b><i>1. 39</i></b>\n  | 2. 0\n", screen);
        Assert.Contains("plays new high score", screen);
        Assert.Equal(39, PlayerPrefs.GetInt("high0"));

        Run("click Play", "wait 0.4");
        for (int turn = 0; turn < 5; turn++) QuietTurn();
        screen = EndScreen();
        int score = PlayerPrefs.GetInt("score");
        Assert.Contains("  | 1. 39\n  | <b><i>2. " + score + "</i></b>\n  | 3. 0\n", screen);
        Assert.Equal((39, score), (PlayerPrefs.GetInt("high0"), PlayerPrefs.GetInt("high1")));
    }

    /// <summary>
    /// A new 30 goes above the old 30 at rank three and the old 10 falls out of the five kept
    /// scores.
    /// </summary>
    [Fact]
    public void HighScoreTableTakesATieAboveTheOldScoreAndDropsTheSixth()
    {
        int[] table = { 50, 40, 30, 20, 10 };
        for (int i = 0; i < 5; i++) PlayerPrefs.SetInt("high" + i, table[i]);
        PlayerPrefs.SetInt("score", 30);
        string screen = Run("load slut", "show");
        Assert.Contains("| 1. 50\n  | 2. 40\n  | <b><i>3. 30</i></b>\n  | 4. 30\n  | 5. 20\n", screen);
        Assert.Contains("plays new high score", screen);
        Assert.Contains("Heat Bar Fluid at (0, 0, 0) scale (1, 1, 1) fill 1\n", screen);
        Assert.Equal(new[] { 50, 40, 30, 30, 20 }, Enumerable.Range(0, 5).Select(i => PlayerPrefs.GetInt("high" + i)));

        // Back from Credits shows the same score again without entering it twice.
        screen = Run("click Credits", "wait 0.5", "click Back", "wait 0.4", "show");
        Assert.Contains("| 1. 50\n  | 2. 40\n  | 3. 30\n  | 4. 30\n  | 5. 20\n", screen);
        Assert.DoesNotContain("plays new high score", screen);

        // With scoreEntered set back to 0 the score is entered again, but 5 is below all five kept
        // scores, so the table stays and no sound plays.
        PlayerPrefs.SetInt("score", 5);
        PlayerPrefs.SetInt("scoreEntered", 0);
        screen = Run("load slut", "show");
        Assert.Contains("| 1. 50\n  | 2. 40\n  | 3. 30\n  | 4. 30\n  | 5. 20\n", screen);
        Assert.DoesNotContain("plays new high score", screen);
    }

    /// <summary>
    /// The volume slider's -20 reaches the mixer as -20, while the music slider's -40 reaches it as
    /// -80; after Back the menu is still shown until 0.2 seconds pass. Closing with Menu Button
    /// instead leaves the mixer at -30 only for now: loading Help applies -20 and -80 again.
    /// </summary>
    [Fact]
    public void VolumeMenuSetsTheMixersAndKeepsTheValuesThroughBack()
    {
        Run("click Play", "wait 0.4", "click Menu Button");
        Assert.Equal(1, PlayerPrefs.GetInt("IsMenuOpen"));
        string screen = Run("slide Volume Slider -20", "slide Music Slider -40", "click Back", "show");
        Assert.Contains("mixer fxParam = -20\nmixer musicParam = -80\n", screen);
        Assert.Contains("\nMenu at", screen);
        Assert.DoesNotContain("\nMenu at", Run("wait 0.2", "show"));
        Assert.Equal(0, PlayerPrefs.GetInt("IsMenuOpen"));
        screen = Run("click Menu Button", "show");
        Assert.Contains("Volume Slider at (0, 0, 0) scale (1, 1, 1) value -20\n", screen);
        Assert.Contains("Music Slider at (0, 0, 0) scale (1, 1, 1) value -40\n", screen);
        Assert.Contains("mixer fxParam = -30", Run("slide Volume Slider -30", "click Menu Button", "show"));
        Assert.Equal(0, PlayerPrefs.GetInt("IsMenuOpen"));
        Assert.Contains("mixer fxParam = -20\nmixer musicParam = -80\n", Run("load Help", "show"));
    }

    /// <summary>
    /// Opening Credits from the in-game menu stores Main as the scene that Credits' Back returns
    /// to.
    /// </summary>
    [Fact]
    public void MenuCreditsRemembersTheSceneThatCreditsBackReturnsTo()
    {
        Run("click Play", "wait 0.4", "click Menu Button", "click Credits", "wait 0.3");
        Assert.Equal("Credits", Scene);
        Assert.Equal("Main", PlayerPrefs.GetString("PlayerPrefsLastScene"));
        Run("click Back", "wait 0.4");
        Assert.Equal("Main", Scene);
    }

    /// <summary>
    /// Each button acts between 0.2 and 0.5 seconds after its click; with no stored scene, Back
    /// leads to the end scene, where escape quits after the same delay.
    /// </summary>
    [Fact]
    public void CreditsButtonWaitsForItsClickAndCreditsBackFallsBackToTheEndScene()
    {
        Run("click Credits", "wait 0.2");
        Assert.Equal("start", Scene);
        Run("wait 0.3");
        Assert.Equal("Credits", Scene);
        Run("click Back", "wait 0.4");
        Assert.Equal("slut", Scene);
        Assert.DoesNotContain("quit", Run("key escape", "wait 0.2"));
        Assert.Contains("quit", Run("wait 0.3"));
    }

    /// <summary>
    /// The menu's Exit quits within 0.3 seconds and turns full screen off.
    /// </summary>
    [Fact]
    public void ExitQuitsOnceItsClickEndsAndTheMenuExitLeavesFullScreen()
    {
        Assert.DoesNotContain("quit", Run("click Exit", "wait 0.2"));
        Assert.Contains("quit", Run("wait 0.3"));
        Game.Start(output);
        Assert.Contains("quit", Run("click Play", "wait 0.4", "click Menu Button", "click Exit", "wait 0.3"));
        Assert.False(Screen.fullScreen);
    }

    /// <summary>
    /// After loading start, IsMenuOpen set to 0 is the only saved key left; the three set here are
    /// gone.
    /// </summary>
    [Fact]
    public void LoadingTheStartSceneClearsEverySavedKey()
    {
        PlayerPrefs.SetInt("high0", 39);
        PlayerPrefs.SetFloat("PlayerPrefsFxVolume", -20);
        PlayerPrefs.SetString("PlayerPrefsLastScene", "Main");
        string screen = Run("load start", "show");
        Assert.Equal(new[] { "pref IsMenuOpen = 0" }, screen.Split('\n').Where(line => line.StartsWith("pref ")));
    }
}

// Host program: does the engine player's part in place of Unity's scenes, which are not in this repo.
// It makes the assets, builds the five scenes in build order with the components, names, tags and
// field values the scripts look up (wired as the editor's inspector would), loads scene 0, then
// turns typed commands into clicks, keys and waits and prints what the screen and speakers hold.
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game
{
    /// <summary>
    /// Set by Start; every later print goes here, so Execute and Show need Start to have run first.
    /// </summary>
    static TextWriter output;
    /// <summary>
    /// Created by MakeAssets on each Start and shared by the scene builders, so every scene's
    /// Load_prefs gets these same two mixers and Show prints their parameters.
    /// </summary>
    static AudioMixer fxMixer, musicMixer;
    static AudioMixerGroup fxGroup;
    static AudioClip click;
    /// <summary>
    /// Prefabs: MakeAssets runs right after PlayerLoop.Reset has left no scene active, so the
    /// GameObject constructor keeps these out of the scene roots; they are never shown or updated
    /// themselves, only copied.
    /// </summary>
    static GameObject musicPrefab, lunchBoxPrefab, finisherPrefab;
    static GameObject[] foodPrefabs;

    /// <summary>
    /// Reads commands until standard input ends or Execute reports that a script has quit.
    /// </summary>
    static void Main()
    {
        Start(System.Console.Out);
        string line;
        while ((line = System.Console.ReadLine()) != null && Execute(line)) { }
    }

    /// <summary>
    /// Scenes are registered in build order, so start is index 0, Main 1, slut 2, Help 3 and
    /// Credits 4; scene 0 is then loaded and one frame runs, so its Start methods have run before
    /// the first command.
    /// </summary>
    public static void Start(TextWriter writer)
    {
        output = writer;
        // Must come before MakeAssets: Reset clears the objects, scenes and prefs of an earlier
        // Start and leaves no scene active, which keeps the assets out of any scene.
        PlayerLoop.Reset();
        MakeAssets();
        PlayerLoop.AddScene("start", BuildStart);
        PlayerLoop.AddScene("Main", BuildMain);
        PlayerLoop.AddScene("slut", BuildSlut);
        // Help holds only the shared loader and a Play button that goes to Main.
        PlayerLoop.AddScene("Help", () => { Common(); PlayButton("Play", false); });
        PlayerLoop.AddScene("Credits", BuildCredits);
        PlayerLoop.Load(0);
        PlayerLoop.Frame();
    }

    /// <summary>Runs one typed command; false once a script has quit the program.</summary>
    public static bool Execute(string line)
    {
        // Empty entries are dropped, so extra spaces do no harm and a blank line gives no first
        // word, the null case below.
        string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        // The object name or argument, rejoined with single spaces so names such as Menu Button
        // work.
        string rest = string.Join(" ", words.Skip(1));
        try
        {
            switch (words.FirstOrDefault())
            {
                case null: break;
                // A button's onClick runs at once; the frame that follows runs Start, Update, due
                // Invokes and coroutines, and any scene load the click asked for.
                case "click": PlayerLoop.Click(Target(rest)); PlayerLoop.Frame(); break;
                case "hover": PlayerLoop.Hover(Target(rest)); PlayerLoop.Frame(); break;
                case "slide":
                    // slide NAME [N] VALUE: the last word is the value and the words between name
                    // the target, so slide Volume Slider -20 sets that slider to -20; the slider
                    // clamps it and fires onValueChanged only if it changed.
                    Slider slider = Target(string.Join(" ", words[1..^1])).GetComponent<Slider>();
                    slider.value = float.Parse(words[^1], CultureInfo.InvariantCulture);
                    PlayerLoop.Frame();
                    break;
                // HoldKey runs its own frame with the key held, so no extra Frame follows.
                case "key": PlayerLoop.HoldKey(rest); break;
                // Seconds become rounded frames at 60 per second: wait 0.5 runs 30 frames, so
                // clips, Invokes and coroutines move on in game time.
                case "wait": PlayerLoop.Run(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                // The scene is built at once from PlayerLoop.pending as LoadScene left it, not at
                // the end of a later frame, and one frame then runs its Start methods.
                case "load":
                    SceneManager.LoadScene(rest);
                    PlayerLoop.Load(PlayerLoop.pending);
                    PlayerLoop.Frame();
                    break;
                case "show": Show(); break;
                default: throw new System.ArgumentException("unknown command " + words[0]);
            }
        }
        catch (System.Exception e)
        {
            // Any failure, such as an unknown name or a number that does not parse, is printed and
            // the loop goes on.
            output.WriteLine("error: " + e.Message);
        }
        // Checked after every command, errors included, so Main stops right after a script quits.
        if (Application.quitting) output.WriteLine("quit");
        return !Application.quitting;
    }

    // "NAME [N]": the Nth active object of that name, the first by default.
    static GameObject Target(string words)
    {
        // Worked case: Menu Button 2 splits into three parts and the last is a number, so the name
        // is Menu Button and the second match is taken; a single word is never read as a number,
        // so an object named 5 can still be found.
        string[] parts = words.Split(' ');
        bool numbered = parts.Length > 1 && int.TryParse(parts[^1], out _);
        string name = numbered ? string.Join(" ", parts[..^1]) : words;
        int n = numbered ? int.Parse(parts[^1]) : 1;
        // Matches are counted in PlayerLoop.Objects order, root by root and depth first, over
        // active objects only; an N of 0 or past the last match gives null and so the error.
        return PlayerLoop.Objects().Where(o => o.name == name).ElementAtOrDefault(n - 1)
            ?? throw new System.ArgumentException("no active object " + words);
    }

    /// <summary>
    /// Prints the scene name, the active object tree, every saved pref, then the mixer parameters,
    /// the fx mixer's first, each mixer's sorted by name.
    /// </summary>
    static void Show()
    {
        output.WriteLine("scene " + SceneManager.GetActiveScene().name);
        // A copy of the roots list, so the printing walks a fixed list.
        foreach (GameObject root in PlayerLoop.roots.ToList()) Show(root, "");
        // Float prefs go through Number so they print like every other number; other values print
        // as they are.
        foreach (var pref in PlayerPrefs.values)
            output.WriteLine("pref " + pref.Key + " = " + (pref.Value is float f ? Number(f) : pref.Value));
        foreach (var parameter in fxMixer.parameters.Concat(musicMixer.parameters))
            output.WriteLine("mixer " + parameter.Key + " = " + Number(parameter.Value));
    }

    static void Show(GameObject o, string indent)
    {
        // An inactive object is skipped with all its descendants, matching the active-only lookups
        // of Target.
        if (!o.activeSelf) return;
        Transform t = o.transform;
        // Position and scale are world values, built up through the parent chain.
        string line = indent + o.name + " at " + Vector(t.position) + " scale " + Vector(t.worldScale);
        if (o.GetComponent<Image>() is Image image) line += " fill " + Number(image.fillAmount);
        if (o.GetComponent<Slider>() is Slider slider) line += " value " + Number(slider.value);
        // Alpha is printed only for a see-through sprite, so opaque sprites keep short lines.
        if (o.GetComponent<SpriteRenderer>() is SpriteRenderer sprite && sprite.color.a < 1) line += " alpha " + Number(sprite.color.a);
        if (t.eulerAngles.magnitude > 0) line += " rotation " + Vector(t.eulerAngles);
        output.WriteLine(line);
        // Each line of a Text gets its own output line under the object, trailing spaces trimmed;
        // an object without Text prints none.
        foreach (string text in o.GetComponent<Text>()?.text.Split('\n') ?? new string[0])
            output.WriteLine(indent + "  | " + text.TrimEnd());
        // Only what is audible now: the main clip while it plays or loops and each unfinished
        // one-shot, whose volume is the source volume times the shot's scale, so 0.8 times 0.5
        // prints 0.4.
        foreach (var sound in o.components.OfType<AudioSource>().SelectMany(s => s.Sounds()))
            output.WriteLine(indent + "  plays " + sound.clip.name + " volume " + Number(sound.volume));
        // Children print two spaces deeper than their parent.
        foreach (Transform child in t.children) Show(child.gameObject, indent + "  ");
    }

    /// <summary>
    /// Up to three decimals, trailing zeros dropped, with a dot in any culture: 0.4f prints 0.4,
    /// one third prints 0.333, -40 prints -40.
    /// </summary>
    static string Number(float value) => value.ToString("0.###", CultureInfo.InvariantCulture);
    static string Vector(Vector3 v) => "(" + Number(v.x) + ", " + Number(v.y) + ", " + Number(v.z) + ")";

    /// <summary>
    /// Mono at 44100 Hz: 0.3 s becomes 13230 samples, and the clip's length comes back as samples
    /// over frequency, 0.3 s again.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    static GameObject Make(string name, Transform parent = null)
    {
        GameObject o = new GameObject(name);
        // With a scene active the new object starts as a root; SetParent takes it out of the roots
        // and puts it under parent.
        if (parent != null) o.transform.SetParent(parent);
        return o;
    }

    static Button MakeButton(string name, Transform parent = null) => Make(name, parent).AddComponent<Button>();

    static void PlayButton(string name, bool help)
    {
        Button button = MakeButton(name);
        Play_button play = button.gameObject.AddComponent<Play_button>();
        // The help flag picks GoHelp over GoMain as the click listener.
        button.onClick.AddListener(help ? play.GoHelp : play.GoMain);
    }

    // A button whose script adds its own listener and waits for the click sound.
    static void SoundButton<T>(string name) where T : Component, new()
    {
        Button button = MakeButton(name);
        button.gameObject.AddComponent<AudioSource>().clip = click;
        button.gameObject.AddComponent<T>();
    }

    static SpriteRenderer Sprite(string name, Transform parent, Vector3 position)
    {
        GameObject o = Make(name, parent);
        o.transform.localPosition = position;
        return o.AddComponent<SpriteRenderer>();
    }

    /// <summary>
    /// A food prefab at the origin with its points and heat, two click sounds named after it and
    /// the given lines; Carrot, for one, gives -2 points and -10 heat.
    /// </summary>
    static GameObject Food(string name, int points, int heat, AudioClip[] replikker)
    {
        FoodController food = Sprite(name, null, new Vector3(0, 0, 0)).gameObject.AddComponent<FoodController>();
        food.points = points;
        food.heat = heat;
        food.clickSounds = new[] { Clip(name + " crunch", 0.2f), Clip(name + " bite", 0.3f) };
        food.replikker = replikker;
        return food.gameObject;
    }

    static void MakeAssets()
    {
        // Two separate mixers, so effect and music volumes are set apart; each group ties sources
        // to its mixer.
        fxMixer = new AudioMixer { name = "fx" };
        musicMixer = new AudioMixer { name = "music" };
        fxGroup = new AudioMixerGroup { name = "fx", audioMixer = fxMixer };
        AudioMixerGroup musicGroup = new AudioMixerGroup { name = "music", audioMixer = musicMixer };
        click = Clip("button click", 0.3f);

        // The music object loops at volume 0.4 through the music group and carries both the level
        // and the menu clip for Music_control.
        musicPrefab = Make("Music");
        AudioSource musicSource = musicPrefab.AddComponent<AudioSource>();
        musicSource.loop = true;
        musicSource.volume = 0.4f;
        musicSource.outputAudioMixerGroup = musicGroup;
        Music_control music = musicPrefab.AddComponent<Music_control>();
        music.levelMusic = Clip("level music", 1.5f);
        music.menuMusic = Clip("menu music", 1.5f);

        // The lunch box prefab, tagged Lunch Box, has a lid one unit up and half a unit nearer,
        // and two effect children that start inactive.
        lunchBoxPrefab = Sprite("Lunch Box", null, new Vector3(0, 0, 0)).gameObject;
        lunchBoxPrefab.tag = "Lunch Box";
        lunchBoxPrefab.AddComponent<LunchBoxController>();
        SpriteRenderer lid = Sprite("Lid", lunchBoxPrefab.transform, new Vector3(0, 1, -0.5f));
        lid.gameObject.tag = "lid";
        // Triggering doOpen on the lid's Animator calls OnStateEnter on this layerBehind; each
        // copied lid gets its own copy of it.
        lid.gameObject.AddComponent<Animator>().states["doOpen"] = new layerBehind();
        lid.gameObject.AddComponent<LidScript>();
        SpriteRenderer glow = Sprite("Glow", lunchBoxPrefab.transform, new Vector3(0, 0, 1));
        // Glow's RayScript has isSpinning off, unlike the one on Rays.
        glow.gameObject.AddComponent<RayScript>().isSpinning = false;
        glow.gameObject.SetActive(false);
        SpriteRenderer rays = Sprite("Rays", lunchBoxPrefab.transform, new Vector3(0, 0, 2));
        rays.gameObject.AddComponent<RayScript>();
        // Both effect children are inactive, so a copied lunch box wakes neither until a script
        // activates it.
        rays.gameObject.SetActive(false);

        GameObject burger = Food("Burger", 8, 10, new[] { Clip("yum", 0.8f) });
        // Only the burger stops the music; its jingle plays through the fx group whenever a copy
        // is woken, as playOnAwake is set.
        burger.GetComponent<FoodController>().stopMusic = true;
        AudioSource jingle = burger.AddComponent<AudioSource>();
        jingle.clip = Clip("burger jingle", 1.5f);
        jingle.playOnAwake = true;
        jingle.outputAudioMixerGroup = fxGroup;
        // The three variants in this order; the cake is kept apart as the finisher, with winObject
        // set.
        foodPrefabs = new[]
        {
            Food("Carrot", -2, -10, new[] { Clip("crunchy", 0.6f) }),
            Food("Chili", 5, 40, new[] { Clip("hot hot", 0.7f), Clip("water please", 0.9f) }),
            burger,
        };
        finisherPrefab = Food("Cake", 10, 0, new[] { Clip("party", 0.8f) });
        finisherPrefab.GetComponent<FoodController>().winObject = true;
    }

    // Every scene has the music loader and the saved volumes.
    static void Common()
    {
        GameObject loader = Make("Loader");
        // Every scene's loader points at the same music prefab and the same two mixers.
        loader.AddComponent<Loader>().musicPrefab = musicPrefab;
        Load_prefs prefs = loader.AddComponent<Load_prefs>();
        prefs.fxMixer = fxMixer;
        prefs.musicMixer = musicMixer;
    }

    static void BuildStart()
    {
        // Made before Common, so in Load's wake pass its Awake and OnEnable run before those of
        // Loader and Load_prefs.
        Make("Wipe").AddComponent<wipeplayerpreffs>();
        Common();
        PlayButton("Play", false);
        PlayButton("Help", true);
        SoundButton<Credits>("Credits");
        SoundButton<exitScript>("Exit");
    }

    static void BuildMain()
    {
        Common();
        // Starts at Point: 0 with an empty heat bar.
        Make("Points Text").AddComponent<Text>().text = "Point: 0";
        Make("Heat Bar Fluid").AddComponent<Image>().fillAmount = 0;

        // One lunch box variant, the three foods, the cake finisher, the sounds with their
        // volumes, and the fx group for its sources.
        GameManager manager = Make("Game Manager").AddComponent<GameManager>();
        manager.lunchBoxVariants = new[] { lunchBoxPrefab };
        manager.foodVariants = foodPrefabs;
        manager.foodFinisher = finisherPrefab;
        manager.pointCounterSound = Clip("point up", 0.2f);
        manager.pointDecreaseSound = Clip("point down", 0.2f);
        manager.pointVolume = 0.5f;
        manager.clickBoxSound = Clip("box click", 0.3f);
        manager.boxWoosh = Clip("woosh", 0.4f);
        manager.clickFoodSound = Clip("food click", 0.2f);
        manager.winSound = Clip("win fanfare", 1.2f);
        manager.clickVolume = 0.8f;
        manager.replikIntroSounds = new[] { Clip("intro hello", 1.2f), Clip("intro hungry", 1f) };
        manager.replikWhatsInsideSounds = new[] { Clip("whats inside", 0.9f), Clip("open it", 0.7f) };
        manager.replikBustedSound = Clip("busted", 1.2f);
        manager.replikWinSound = Clip("you win", 1.1f);
        manager.replikVolume = 1;
        manager.fxMixer = fxGroup;

        Button menuButton = MakeButton("Menu Button");
        Menu_button toggle = menuButton.gameObject.AddComponent<Menu_button>();
        toggle.auSource = menuButton.gameObject.AddComponent<AudioSource>();
        toggle.openSound = Clip("menu open", 0.2f);
        toggle.closeSound = Clip("menu close", 0.2f);
        // The menu button toggles the Menu object; its open and close sounds are shared with Menu
        // below.
        menuButton.onClick.AddListener(toggle.ActivateMenu);

        toggle.Menu = Make("Menu");
        Transform panel = toggle.Menu.transform;
        Menu menu = toggle.Menu.AddComponent<Menu>();
        menu.auSource = toggle.Menu.AddComponent<AudioSource>();
        menu.fxMixer = fxMixer;
        menu.musicMixer = musicMixer;
        menu.openClip = toggle.openSound;
        menu.closeClip = toggle.closeSound;
        menu.exitClip = Clip("menu exit", 0.3f);
        menu.testClip = Clip("test beep", 0.2f);
        menu.volumeSlider = VolumeSlider("Volume Slider", panel, menu.fxChanged);
        menu.musicSlider = VolumeSlider("Music Slider", panel, menu.musicChanged);
        menu.backButton = MakeButton("Back", panel);
        // Listeners run in the order added: GoBack first, then WritePrefs.
        menu.backButton.onClick.AddListener(menu.GoBack);
        menu.backButton.onClick.AddListener(menu.WritePrefs);
        menu.creditsButton = MakeButton("Credits", panel);
        menu.creditsButton.onClick.AddListener(menu.GoCredits);
        menu.exitButton = MakeButton("Exit", panel);
        menu.exitButton.onClick.AddListener(menu.GoExit);
        // Deactivated before Load's wake pass, so the menu's scripts get no Awake, OnEnable or
        // Start until the toggle activates it.
        toggle.Menu.SetActive(false);
    }

    static Slider VolumeSlider(string name, Transform parent, UnityAction changed)
    {
        // Range -40 to 0; the slider starts at 0, the top, and setting minValue and maxValue fires
        // nothing.
        Slider slider = Make(name, parent).AddComponent<Slider>();
        slider.minValue = -40;
        slider.maxValue = 0;
        // The new value is dropped, as changed takes no argument.
        slider.onValueChanged.AddListener(value => changed());
        return slider;
    }

    static void BuildSlut()
    {
        Common();
        // The two texts below get the tags pointText and highScoreText; scoreLoader is given no
        // field for either.
        scoreLoader scores = Make("Score Loader").AddComponent<scoreLoader>();
        scores.nyHighScoreSounds = new[] { Clip("new high score", 1f) };
        scores.fxMixer = fxGroup;
        GameObject points = Make("Points");
        points.tag = "pointText";
        points.AddComponent<Text>();
        GameObject highScores = Make("High Scores");
        highScores.tag = "highScoreText";
        highScores.AddComponent<Text>();
        // This Heat Bar Fluid keeps the Image default fill of 1.
        Make("Heat Bar Fluid").AddComponent<Image>();
        PlayButton("Play", false);
        SoundButton<Credits>("Credits");
        SoundButton<exitScript>("Exit");
    }

    static void BuildCredits()
    {
        Common();
        Button back = MakeButton("Back");
        // The Back component is added and its GoBack wired in one step.
        back.onClick.AddListener(back.gameObject.AddComponent<Back>().GoBack);
    }
}

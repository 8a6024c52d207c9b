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
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        Random.InitState(7);
        Game.Start(output);
    }

    string Run(params string[] lines)
    {
        output.GetStringBuilder().Clear();
        foreach (string line in lines) Game.Execute(line);
        return output.ToString();
    }

    static string Scene => SceneManager.GetActiveScene().name;

    // Clicks the first box on screen, waits until it has opened, and gives its foods left to right.
    string[] OpenBox()
    {
        string screen = Run("click Lunch Box(Clone)", "wait 2.5", "show");
        return Regex.Matches(screen, @"^  (\w+\(Clone\)) at", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
    }

    // Takes one food that is not a chili from the next box and closes it with the lid.
    void QuietTurn()
    {
        Run("click " + OpenBox().First(food => food != "Chili(Clone)"), "wait 0.2", "click Lid", "wait 0.5");
    }

    [Fact]
    public void StartShowsTheStartSceneWithOnePersistentMenuMusic()
    {
        string screen = Run("show");
        Assert.StartsWith("scene start", screen);
        Assert.Single(Regex.Matches(screen, "^Music at", RegexOptions.Multiline));
        Assert.Contains("Music at (0, 0, 0) scale (1, 1, 1)\n  plays menu music volume 0.4", screen);
    }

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
}

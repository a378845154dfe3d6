using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays a new install of the game: its own HOME, the example's scenes, a repeatable curve.
public abstract class Play : IDisposable
{
    protected readonly StringWriter Log = new StringWriter();
    readonly TextWriter _out = Console.Out;

    protected Play()
    {
        // Each test gets a fresh HOME directory, so nothing one test writes under it is seen by
        // another.
        string home = Path.Combine(Path.GetTempPath(), "tm-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(home);
        Environment.SetEnvironmentVariable("HOME", home);
        // Console output is captured so tests can assert on what the game logged. Dispose puts the
        // original writer back.
        Console.SetOut(Log);
        Application.systemLanguage = SystemLanguage.English;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        UnityEngine.Random.InitState(7);
    }

    protected static GameManager Manager => GameManager.Instance;

    // Starts the game and waits for the menu; by default as a player who has done the tutorial.
    protected void StartGame(bool tutorialDone = true, float money = 0)
    {
        if (tutorialDone)
        {
            // With false the key is left unset rather than written as 0, as on a first install.
            PlayerPrefs.SetInt("TutorialComplete", 1);
        }
        // Money is always written, so a test that passes nothing starts at 0.
        PlayerPrefs.SetFloat("Money", money);
        Game.Start();
        // Eight seconds covers the splash, loading video and fade that StartTests times out.
        Game.Wait(8);
    }

    protected static void Restart()
    {
        // PlayerPrefs under this test's HOME outlive the quit, so a restart shows what was saved.
        Game.Quit();
        Game.Start();
        Game.Wait(8);
    }

    public void Dispose()
    {
        Game.Quit();
        Console.SetOut(_out);
    }
}

/*
 * Checks the startup path from the splash scene through the loading video and the fade to the main
 * menu, sampling the scene at set wait times. It also checks that the skip button goes straight to
 * the menu, and that the persistent managers exist afterwards.
 */
using MibeVo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class StartTests : Play
{
    [Fact]
    public void SplashLeadsThroughTheLoadingVideoAndFadeToTheMenuKeepingTheManagers()
    {
        // Calls Game.Start directly rather than StartGame, so no money or tutorial flag is saved
        // and the menu shows $0.
        Game.Start();
        Game.Wait(0.5f);
        Assert.NotNull(Object.FindObjectOfType<AutomaticLoadScene>());
        Assert.Null(Object.FindObjectOfType<LoadingScreen>());

        Game.Wait(1.5f);
        Assert.Null(Object.FindObjectOfType<AutomaticLoadScene>());
        Assert.True(Object.FindObjectOfType<VideoPlayer>().isPlaying);
        Game.Wait(2.5f);
        // The fade panel is fully opaque, to two decimals, while the menu loads behind it.
        Assert.Equal(1, Object.FindObjectOfType<LoadingScreen>().fadePanel.color.a, 2);
        Assert.NotNull(Object.FindObjectOfType<MainMenu>());

        Game.Wait(4);
        Assert.Null(Object.FindObjectOfType<LoadingScreen>());
        Assert.NotNull(Object.FindObjectOfType<MainMenu>());
        Assert.Equal("DontDestroyOnLoad", GameManager.Instance.gameObject.scene.name);
        Assert.NotNull(LocalizationManager.Singleton);
        Assert.NotNull(InputManager.Instance);
        Assert.Contains("Money: $0", Game.Screen());
    }

    [Fact]
    public void SkipGoesStraightToTheMenu()
    {
        // Marks the tutorial as done before skipping.
        PlayerPrefs.SetInt("TutorialComplete", 1);
        Game.Start();
        Game.Wait(1.5f);
        Assert.True(Game.Tap("Skip"));
        Assert.Null(Object.FindObjectOfType<LoadingScreen>());
        Assert.NotNull(Object.FindObjectOfType<MainMenu>());
        Assert.NotNull(GameManager.Instance);
        Assert.NotNull(SoundsManager.Instance);
    }
}

/*
 * Drives the main menu, level selector, settings screen and in-level escape menu through a Player
 * that issues text commands such as click, set, hover and key. Each test then checks scene
 * objects, PlayerPrefs values, audio and display settings. Tests that depend on saved values clear
 * PlayerPrefs first and build a new Player so the menu reads only what they stored; the others
 * begin with Game.Start. Values written through PlayerPrefs must survive a new Player and appear
 * in a JSON file beside the program. Waits after commands let fades and panel animations finish
 * before the assertions run.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void StartShowsTheMenuWithSavedSettingsMusicAndFadeIn()
    {
        // Clearing every key first means only the two values set next can shape what the menu
        // loads on start.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetFloat("MusicVolume", 0.3f);
        PlayerPrefs.SetInt("Quality", 1);
        // A new Player starts the menu, so the volume and quality asserted below must come from
        // the keys just stored.
        Player player = new Player();
        player.Wait(1);

        Assert.True(Game.Shown("StartButton"));
        // Alpha compared to two decimals; 0 after the wait means the fade-in has finished.
        Assert.Equal(0, GameObject.Find("Fader").GetComponent<CanvasGroup>().alpha, 2);
        AudioSource music = GameObject.Find("BackgroundMusic").GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.Equal(0.3f, music.volume);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
    }

    [Fact]
    public void LevelSelectorShowsStarsAndLocksLevelsUntilThePreviousIsPassed()
    {
        PlayerPrefs.DeleteAll();
        // A stored value under "Level 1" marks level 1 as passed, which should unlock level 2;
        // with no key for level 2, level 3 stays locked.
        PlayerPrefs.SetFloat("Level 1", 20);
        PlayerPrefs.SetInt("Level1Stars", 2);
        Player player = new Player();
        player.Run("click StartButton");
        player.Wait(1);

        Transform levels = GameObject.Find("Levels").transform;
        Assert.Equal(10, levels.childCount);
        // Stars are counted as child Images named "Filled" under the first entry, 2 here from
        // Level1Stars.
        Assert.Equal(2, levels.GetChild(0).GetComponentsInChildren<Image>().Count(i => i.name == "Filled"));
        Assert.True(levels.GetChild(1).GetComponentInChildren<ClickableUI>().Interactable);
        Assert.False(levels.GetChild(2).GetComponentInChildren<ClickableUI>().Interactable);
        // Clicking the locked third level must not start a load; after the wait the active build
        // index is still the menu's 0.
        player.Run("click \"3\"");
        player.Wait(2);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);

        player.Run("click BackButton");
        player.Wait(0.5f);
        Assert.False(Game.Shown("LevelSelector"));
    }

    [Fact]
    public void ChoosingALevelFadesOutAndLoadsItWithItsMusic()
    {
        Player player = Game.Start();
        player.Run("click StartButton");
        player.Wait(1);
        player.Run("click \"1\"");
        // Half a wait into the choice the fader is partly opaque while the menu scene is still
        // active, so the load only follows the fade.
        player.Wait(0.5f);
        Assert.True(GameObject.Find("Fader").GetComponent<CanvasGroup>().alpha > 0);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);

        player.Wait(2);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.True(Game.Shown("ControlBoard"));
        // Level 1 sits at build index 1 and plays Song2, the same mapping PlaySong is checked for
        // in SceneryTests.
        Assert.Equal("Song2", GameObject.Find("BackgroundMusic").GetComponent<AudioSource>().clip.name);
    }

    [Fact]
    public void SettingsAreSavedAppliedAndBackWhenReopenedAndAtTheNextStart()
    {
        Player player = Game.Start();
        player.Run("hover SettingsButton");
        player.Wait(0.5f);
        Transform settingsButton = GameObject.Find("SettingsButton").transform;
        // Hovering animates the button to 90 degrees about z and to scale 1.25, so half a wait is
        // given before reading them.
        Assert.Equal(90, settingsButton.localRotation.eulerAngles.z, 1);
        Assert.Equal(1.25f, settingsButton.localScale.x, 2);
        player.Run("click SettingsButton");
        // No wait follows these set commands, so each control has to apply its setting at once.
        player.Run("set MusicSlider 0.4");
        player.Run("set FXSlider 0.3");
        player.Run("set QualityDropdown High");
        player.Run("set ResolutionDropdown \"1024 x 768\"");
        player.Run("set FullscreenToggle false");

        Assert.Equal(0.4f, GameObject.Find("BackgroundMusic").GetComponent<AudioSource>().volume);
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("FXVolume"));
        // "High" in the quality dropdown corresponds to quality level 2, and the resolution entry
        // "1024 x 768" gives a screen width of 1024.
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.Equal(1024, Screen.width);
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        player.Run("click BackButton");
        player.Wait(0.5f);
        Assert.False(Game.Shown("SettingsScreen"));

        // Reopening the screen must fill the controls back from the saved values, not from
        // defaults.
        player.Run("click SettingsButton");
        Assert.Equal(0.4f, GameObject.Find("MusicSlider").GetComponent<Slider>().value);
        Assert.Equal(2, GameObject.Find("QualityDropdown").GetComponent<TMP_Dropdown>().value);
        Assert.False(GameObject.Find("FullscreenToggle").GetComponent<Toggle>().isOn);

        // Quality is forced to 0 before the next start, so reading 2 afterwards can only come from
        // the saved preference.
        QualitySettings.SetQualityLevel(0);
        player = new Player();
        player.Wait(1);
        Assert.Equal(0.4f, GameObject.Find("BackgroundMusic").GetComponent<AudioSource>().volume);
        Assert.Equal(2, QualitySettings.GetQualityLevel());
    }

    [Fact]
    public void SettingsAndProgressAreKeptInAFileBesideTheProgramForTheNextStart()
    {
        Player player = Game.Start();
        player.Run("click SettingsButton");
        player.Run("set MusicSlider 0.4");
        PlayerPrefs.SetInt("Level1Stars", 2);
        // The JSON file in AppContext.BaseDirectory must already hold the new volume right after
        // the slider moves, with no explicit save step.
        Assert.Contains("\"MusicVolume\":0.4", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json")));

        player = new Player();
        player.Wait(1);
        Assert.Equal(0.4f, GameObject.Find("BackgroundMusic").GetComponent<AudioSource>().volume);
        Assert.Equal(2, PlayerPrefs.GetInt("Level1Stars"));
        // DeleteButton wipes the stored values, so the next start falls back to volume 1 and the
        // star key is gone.
        player.Run("click DeleteButton");
        player = new Player();
        player.Wait(1);
        Assert.Equal(1, GameObject.Find("BackgroundMusic").GetComponent<AudioSource>().volume);
        Assert.False(PlayerPrefs.HasKey("Level1Stars"));
    }

    [Fact]
    public void DeleteErasesProgressAndSettingsAndExitQuits()
    {
        Player player = Game.Start();
        PlayerPrefs.SetFloat("Level 1", 20);
        PlayerPrefs.SetFloat("MusicVolume", 0.5f);
        player.Run("click DeleteButton");
        Assert.False(PlayerPrefs.HasKey("Level 1"));
        Assert.False(PlayerPrefs.HasKey("MusicVolume"));

        player.Run("click ExitButton");
        // Exit is observed through the Player's Quit flag.
        Assert.True(player.Quit);
    }

    [Fact]
    public void EscapeOpensAndClosesTheMenuThatRestartsOpensSettingsAndLeavesEvenWhileAnErrorPausesTheGame()
    {
        Player player = Game.Level(1);
        // On level 1 placing with empty hands raises a runtime error that pauses time, so the
        // escape menu is exercised while paused.
        player.Program("Action Platform");
        player.Play(4);
        player.Run("key Escape");
        player.Wait(0.5f);
        Assert.True(Game.Shown("ESCMenu"));
        // Panel scale back at one means its opening animation has ended.
        Assert.Equal(Vector3.one, GameObject.Find("ESCMenu(Clone)/Panel").transform.localScale);
        player.Run("key Escape");
        player.Wait(0.5f);
        Assert.False(Game.Shown("ESCMenu"));

        player.Run("key Escape");
        player.Run("click SettingsButton");
        player.Wait(0.5f);
        Assert.True(Game.Shown("SettingsScreen"));
        Assert.Equal(1.8f, GameObject.Find("SettingsScreen(Clone)/Panel").transform.localScale.x, 2);
        // The id is kept so the restart can be shown to build a new ControlBoard instead of
        // keeping the old one.
        int board = GameObject.Find("ControlBoard").GetInstanceID();
        player.Run("click RestartLevelButton");
        player.Wait(1);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.NotEqual(board, GameObject.Find("ControlBoard").GetInstanceID());
        player.Run("click Close");
        player.Run("click OpenControlboardButton");
        player.Program("Action Crate");
        player.Play(4);
        Assert.Equal("Crate", Game.Holds(0));

        // Pausing before leaving checks that returning to the main menu sets timeScale back to 1.
        player.Run("click PauseButton");
        player.Run("key Escape");
        player.Run("click MainMenuButton");
        player.Wait(2);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(1, Time.timeScale);
    }
}

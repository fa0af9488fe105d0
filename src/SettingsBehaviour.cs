/*
 * Runs the settings panel. On Start it finds the quality and resolution dropdowns, the music and
 * FX sliders and the fullscreen toggle by scene name, and fills the resolution dropdown from the
 * static list. It then attaches change handlers and loads saved values from PlayerPrefs. Because
 * the handlers are attached first, a restored dropdown or slider value that differs from the
 * current one fires its handler, which applies the value again. Fullscreen is restored without
 * notifying. The back button scales the panel out and destroys it, and the static methods apply
 * resolution and screen mode without needing an instance.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsBehaviour : MonoBehaviour
{
    /// <summary>
    /// Each entry must read "width x height", because SetResolution splits on "x" and parses both
    /// sides. The dropdown index is used as an index into this array.
    /// </summary>
    public static string[] resolutions = { "1920 x 1080", "1024 x 768" };

    private TMP_Dropdown qualityDropdown;
    private TMP_Dropdown resolutionDropdown;

    private Slider musicSlider;
    private Slider fxSlider;

    private Toggle fullScreenToggle;

    // Start is called before the first frame update
    private void Start()
    {
        qualityDropdown = GameObject.Find("QualityDropdown").GetComponent<TMP_Dropdown>();
        resolutionDropdown = GameObject.Find("ResolutionDropdown").GetComponent<TMP_Dropdown>();

        var options = resolutions.Select(x => new TMP_Dropdown.OptionData(x));
        // These options are appended after any options already on the dropdown.
        resolutionDropdown.options.AddRange(options);

        musicSlider = GameObject.Find("MusicSlider").GetComponent<Slider>();
        fxSlider = GameObject.Find("FXSlider").GetComponent<Slider>();

        fullScreenToggle = GameObject.Find("FullscreenToggle").GetComponent<Toggle>();

        transform.Find("Panel/BackButton").GetComponent<ClickableUI>()
            .SetButtonActions(DestroyThis, null, null);

        SetTriggers();
        // The order matters: triggers are set first, so the values loaded here reach the handlers.
        SetInitialValues();

        transform.Find("Panel").localScale = Vector3.zero;
        // The panel grows from zero to 1.8 scale over 0.25 seconds.
        transform.Find("Panel").DOScale(new Vector3(1.8f, 1.8f, 1.8f), 0.25f).SetEase(Ease.InCirc);
    }

    private void DestroyThis(Transform t)
    {
        // Destroying waits until the scale-out tween finishes, through OnComplete.
        transform.Find("Panel").DOScale(Vector3.zero, 0.25f).SetEase(Ease.OutCirc).OnComplete(() => Destroy(gameObject));
    }

    #region Triggers & Values

    private void SetTriggers()
    {
        fullScreenToggle.onValueChanged.AddListener(FullScreenToggled);
        qualityDropdown.onValueChanged.AddListener(QualityDropdownChanged);
        resolutionDropdown.onValueChanged.AddListener(ResolutionDropDownChanged);
        musicSlider.onValueChanged.AddListener(SetMusicVolume);
        fxSlider.onValueChanged.AddListener(SetFXVolume);
    }

    private void SetInitialValues()
    {
        if (PlayerPrefs.HasKey("Quality"))
        {
            var quality = PlayerPrefs.GetInt("Quality");
            qualityDropdown.value = quality;
        }

        if (PlayerPrefs.HasKey("Resolution"))
        {
            var resolution = PlayerPrefs.GetInt("Resolution");
            resolutionDropdown.value = resolution;
        }

        if (PlayerPrefs.HasKey("MusicVolume"))
        {
            var musicVolume = PlayerPrefs.GetFloat("MusicVolume");
            musicSlider.value = musicVolume;
        }

        if (PlayerPrefs.HasKey("FXVolume"))
        {
            var fxVolume = PlayerPrefs.GetFloat("FXVolume");
            fxSlider.value = fxVolume;
        }

        if (PlayerPrefs.HasKey("FullScreen"))
        {
            var fullScreen = PlayerPrefs.GetInt("FullScreen");
            // This only updates the toggle. SetFullScreen is not called here.
            fullScreenToggle.SetIsOnWithoutNotify(fullScreen == 1);
        }
    }

    #endregion


    private void QualityDropdownChanged(int value)
    {
        QualitySettings.SetQualityLevel(value);
        PlayerPrefs.SetInt("Quality", value);
    }

    private void ResolutionDropDownChanged(int value)
    {
        SetResolution(value);
        PlayerPrefs.SetInt("Resolution", value);
    }

    private void SetMusicVolume(float sliderValue)
    {
        // The volume is passed to GameHandler and is not written to PlayerPrefs here.
        GameHandler._instance.MusicValue = sliderValue;
    }

    private void SetFXVolume(float sliderValue)
    {
        GameHandler._instance.FXValue = sliderValue;
    }

    private void FullScreenToggled(bool value)
    {
        SetFullScreen(value);
        PlayerPrefs.SetInt("FullScreen", value ? 1 : 0);
    }

    #region Static methods

    public static void SetFullScreen(bool value)
    {
        // This keeps the current width, height and refresh rate and changes only the window mode.
        Screen.SetResolution(Screen.width, Screen.height,
            value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed,
            Screen.currentResolution.refreshRate);
    }

    public static void SetResolution(int value)
    {
        // A value outside the array throws an IndexOutOfRangeException.
        var currentResolution = resolutions[value];
        // For example, "1920 x 1080" splits into "1920 " and " 1080". int.Parse accepts
        // surrounding whitespace by default, so the result is 1920 and 1080.
        var splittedString = currentResolution.Split(new[] { "x" }, System.StringSplitOptions.RemoveEmptyEntries);
        var width = int.Parse(splittedString[0]);
        var height = int.Parse(splittedString[1]);

        Screen.SetResolution(width, height, Screen.fullScreenMode,
            Screen.currentResolution.refreshRate);
    }

    #endregion
}

/*
 * Drives the main menu. Start, exit, settings and delete buttons all share one click dispatcher
 * keyed on the clicked object's name. Saved settings are restored from PlayerPrefs one frame after
 * Start. The level selector shows one button for each build scene after index 0, lights up earned
 * stars, and scrolls towards the last level that has a saved star count.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class MainMenu : MonoBehaviour
{
    ClickableUI settingsButton;
    StandardButton startButton;
    StandardButton exitButton;

    GameObject levelSelector;

    void Start()
    {
        startButton = GameObject.Find("StartButton").GetComponent<StandardButton>();
        exitButton = GameObject.Find("ExitButton").GetComponent<StandardButton>();
        settingsButton = GameObject.Find("SettingsButton").GetComponent<ClickableUI>();

        GameObject.Find("DeleteButton").GetComponent<StandardButton>().SetButtonActions(OnPointerClicked, null, null);

        settingsButton.SetButtonActions(OnPointerClicked, OnPointerEnter, OnPointerExit);
        startButton.SetButtonActions(OnPointerClicked, null, null);
        exitButton.SetButtonActions(OnPointerClicked, null, null);

        // Saved settings are applied one frame later through Utility.WaitFrames, not during Start.
        Utility.WaitFrames(1, () =>
        {
            SetInitialSettings();
        });
    }

    void SetInitialSettings()
    {
        // Each setting is applied only if its key exists, so a missing key leaves the current
        // value in place.
        if (PlayerPrefs.HasKey("Quality"))
            QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("Quality"));

        if (PlayerPrefs.HasKey("Resolution"))
            SettingsBehaviour.SetResolution(PlayerPrefs.GetInt("Resolution"));

        if (PlayerPrefs.HasKey("MusicVolume"))
        {
            float value = PlayerPrefs.GetFloat("MusicVolume");
            GameHandler._instance.MusicValue = value;
        }

        if (PlayerPrefs.HasKey("FXVolume"))
        {
            float value = PlayerPrefs.GetFloat("FXVolume");
            GameHandler._instance.FXValue = value;
        }

        if (PlayerPrefs.HasKey("FullScreen"))
            SettingsBehaviour.SetFullScreen(PlayerPrefs.GetInt("FullScreen") == 1);
    }

    void OnPointerEnter(Transform transform)
    {
        transform.DORotate(new Vector3(0, 0, 90), 0.25f);
        transform.DOScale(new Vector3(1.25f, 1.25f, 1.25f), 0.25f);
    }

    void OnPointerExit(Transform transform)
    {
        transform.DORotate(Vector3.zero, 0.25f);
        transform.DOScale(Vector3.one, 0.25f);
    }

    void OnPointerClicked(Transform transform)
    {
        // "SettingsButton" matches no case, so its clicks take the default branch: a
        // squash-and-restore tween, a rotation back to zero, and a new settings screen.
        switch (transform.name)
        {
            case "StartButton":
                StartLevelSelector();
                break;

            case "ExitButton":
                Application.Quit();
                break;

            case "BackButton":

                // The back button shrinks the panel first and destroys the whole selector only
                // when the tween completes.
                levelSelector.transform.Find("Panel")
                .DOScale(Vector3.zero, 0.25f).SetEase(Ease.OutCirc).OnComplete(() =>
                {
                    Destroy(levelSelector);
                });

                break;

            case "DeleteButton":
                // Clears every saved key, which removes star counts and saved settings alike.
                PlayerPrefs.DeleteAll();
                break;

            default:

                transform.DOScale(new Vector3(0.75f, 0.75f, 0.75f), .1f).OnComplete(() =>
                {
                    transform.DOScale(Vector3.one, 0.1f);
                });

                transform.DORotate(Vector3.zero, .1f);

                Instantiate(Resources.Load("SettingsScreen"));
                break;

        }
    }

    void StartLevelSelector()
    {
        levelSelector = (Instantiate(Resources.Load("LevelSelector/LevelSelector")) as GameObject);

        Utility.FindClickable(levelSelector.transform, "BackButton").SetButtonActions(OnPointerClicked, null, null);

        // The panel starts at zero scale and grows to 1.8 on the next frame.
        levelSelector.transform.Find("Panel").localScale = Vector3.zero;

        Utility.WaitFrames(1, () =>
        {
            levelSelector.transform.Find("Panel").DOScale(new Vector3(1.8f, 1.8f, 1.8f), .25f).SetEase(Ease.InCirc);
        });

        int levels = SceneManager.sceneCountInBuildSettings;
        float lastInteractable = 0f;
        // Starts at 1, so scene index 0 gets no button; with five build scenes, buttons 1 to 4 are
        // created.
        for (int i = 1; i < levels; i++)
        {

            GameObject button = Instantiate(Resources.Load("LevelSelector/LevelButton")) as GameObject;
            button.transform.SetParent(Utility.FindChild(levelSelector.transform, "Levels"), false);

            // A per-iteration copy, so each button's closure loads its own index and not the
            // loop's final value.
            int currentIndex = i;

            button.transform.Find("Panel").GetComponent<ClickableUI>().SetButtonActions((Transform t) =>
            {
                GameHandler._instance.LoadLevel(currentIndex);
            }, null, null);

            button.transform.Find("Panel/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("LevelSelector/LevelIcons/" + i.ToString());

            Utility.FindText(button.transform, "Text").text = i.ToString();

            if (PlayerPrefs.HasKey("Level" + i.ToString() + "Stars"))
            {
                int stars = PlayerPrefs.GetInt("Level" + i.ToString() + "Stars");

                // Turns on one star child for each saved star, so the Stars object needs at least
                // that many children.
                for (int j = 0; j < stars; j++)
                {
                    button.transform.Find("Panel/Stars").GetChild(j).GetChild(0).gameObject.SetActive(true);
                }
                
                // Records the highest level that has a star key, which sets the scroll position
                // below.
                lastInteractable = i;
            }

            if (i != 1)
            {
                // Level 1 keeps its default interactability; level i depends on the key for level
                // i-1 with a space, e.g. level 3 checks "Level 2".
                button.transform.Find("Panel").GetComponent<ClickableUI>().Interactable = PlayerPrefs.HasKey("Level " + (i - 1).ToString());
            } 

        }

        Utility.WaitFrames(10, () =>
        {

            // Runs ten frames later. With 5 scenes and level 2 as the last starred level, the
            // scrollbar is set to 2/5 = 0.4.
            levelSelector.transform.Find("Panel/LevelsScrollView").GetComponent<ScrollRect>().horizontalScrollbar.value = (lastInteractable/ levels);
        });

    }
}

/*
 * Keeps one game controller alive across scene loads to run level loading, the escape menu, win
 * detection, best times and star ratings. Awake keeps the first instance, destroys later
 * duplicates and reads per-level star thresholds from a JSON resource. After that, every scene
 * load starts a fade-in and the song for that build index. Level changes go through a fade-out
 * whose callback loads the scene, and the build index doubles as the level number. CheckIfWon,
 * called from outside, checks workers and remaining pickups, stores the best time and the star
 * count in PlayerPrefs, and shows a completion panel. That panel's buttons and the escape menu's
 * buttons all route into OnClickedButton.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameHandler : MonoBehaviour
{
    /// <summary>
    /// NextLevel stops once currentLevel reaches this value, so 10 is the highest index it will
    /// load.
    /// </summary>
    private int maxLevels = 10;
    public static GameHandler _instance;
    /// <summary>
    /// Used as the scene build index, as the PlayerPrefs key suffix and as the levelStars lookup
    /// key; 0 is the main menu scene.
    /// </summary>
    public int currentLevel = 0;
    
    /// <summary>
    /// Makes CheckIfWon save and show the panel once per attempt; LoadLevel and PlayAgain clear it.
    /// </summary>
    private bool won = false;
    /// <summary>
    /// CheckIfWon measures the run as Time.time minus this value.
    /// </summary>
    public float timeStartedPlayLevel;

    /// <summary>
    /// A non-null value means the escape menu is open, and Update toggles on that.
    /// </summary>
    private GameObject escMenu;

    private LevelStar[] levelStars;
    /// <summary>
    /// SetStars assigns this and SpawnStars reads it, so SetStars has to run first.
    /// </summary>
    private LevelStar currentLevelStar;

    public Action<float> MusicValueChanged;
    public Action<float> FXValueChanged;

    public Action<FXAudioBehaviour.Sounds> PlaySound;



    private float musicValue;
    /// <summary>
    /// The setter stores the value, notifies listeners and writes it under "MusicVolume"; the
    /// getter only returns the field.
    /// </summary>
    public float MusicValue
    {
        get { return musicValue; }
        set
        {
            musicValue = value;
            MusicValueChanged?.Invoke(value);
            PlayerPrefs.SetFloat("MusicVolume", value);
        }
    }

    private float fxValue;
    /// <summary>
    /// Works like MusicValue but under the "FXVolume" key.
    /// </summary>
    public float FXValue
    {
        get { return fxValue; }
        set
        {
            fxValue = value;
            FXValueChanged?.Invoke(value);
            PlayerPrefs.SetFloat("FXVolume", value);
        }
    }

    /// <summary>
    /// DisplayCode converts these to text; starting with an empty array rather than null keeps that
    /// call away from null.
    /// </summary>
    public Control[] CurrentControls { get; set; } = new Control[0];


    private void Awake()
    {
        // A second GameHandler that arrives with a new scene destroys itself and returns before
        // subscribing, so the sceneLoaded handler is registered once.
        if(_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
        LoadJSON();
        SceneManager.sceneLoaded += OnSceneChanged;
        
    }

    private void LoadJSON()
    {
        // Resources.Load returns null when "levelstars" is missing, and reading .text on null
        // throws here.
        var wrapper = JsonUtility.FromJson<LevelStarsWrapper>(Resources.Load<TextAsset>("levelstars").text);
        levelStars = wrapper.levelStars;
    }

    public void LoadLevel(int index)
    {
        currentLevel = index;

        // The scene load waits for the 1-second fade-out to finish, while won and timeScale are
        // reset immediately.
        FaderBehaviour._instance.StartFadeOut(() => { SceneManager.LoadScene(index); }, 1f);
        won = false;
        Time.timeScale = 1f;
    }



    private void OnSceneChanged(Scene scene, LoadSceneMode mode)
    {
        // Each loaded scene fades in over 0.5 seconds and picks its song by build index.
        FaderBehaviour._instance.StartFadeIn(.5f);
        BackgroundAudioBehaviour._instance.PlaySong(scene.buildIndex);
    }

    public void NextLevel()
    {
        // For example, from level 9 this loads 10, and from 10 or above it does nothing.
        if (currentLevel >= maxLevels)
        {
            return;
        }
        LoadLevel(currentLevel + 1);
    }

    /// <summary>
    /// true reloads the current scene after a 0.25-second fade; false only shrinks and destroys the
    /// completion panel, so levelCompletedObject must exist. Both reset won so a win can register
    /// again.
    /// </summary>
    private void PlayAgain(bool eraseScene = true)
    {
        if (eraseScene)
        {
            FaderBehaviour._instance.StartFadeOut(() => { SceneManager.LoadScene(currentLevel); }, .25f);
            Time.timeScale = 1f;
        }
        else
        {
            levelCompletedObject.transform.Find("Panel").DOScale(Vector3.zero, .25f).OnComplete(() =>
            {
                Destroy(levelCompletedObject);
            });
        }

        won = false;
    }

    private void Update()
    {
        // Escape is ignored in scene 0.
        if(SceneManager.GetActiveScene().buildIndex != 0 && Input.GetKeyDown(KeyCode.Escape))
        {
            
            // Closing shrinks the panel over 0.2 seconds and clears the reference only when the
            // shrink completes.
            if(escMenu != null)
            {
                escMenu.transform.Find("Panel").DOScale(Vector3.zero, .2f).SetEase(Ease.OutCirc).OnComplete(() =>
                {
                    Destroy(escMenu);
                    escMenu = null;
                });
                return;
            }
            else
            {
                // The panel starts at zero scale and grows to full size, and its three buttons
                // report back through OnClickedButton.
                escMenu = Instantiate(Resources.Load("ESCMenu")) as GameObject;
                escMenu.transform.Find("Panel").localScale = Vector3.zero;
                escMenu.transform.Find("Panel").DOScale(Vector3.one, .2f).SetEase(Ease.InCirc);
                Utility.FindClickable(escMenu, "MainMenuButton").SetButtonActions(OnClickedButton);
                Utility.FindClickable(escMenu, "RestartLevelButton").SetButtonActions(OnClickedButton);
                Utility.FindClickable(escMenu, "SettingsButton").SetButtonActions(OnClickedButton);
                
            }
            
        }

        // Pressing C opens a new code view on every press, in any scene.
        if (Input.GetKeyDown(KeyCode.C)) DisplayCode();
        
    }

    private void OnClickedButton(Transform t)
    {
        // Dispatches on the clicked transform's name; names not listed here do nothing.
        switch (t.name)
        {
            case "MainMenuButton":
                GoToMainMenu();
                break;

            case "RestartLevelButton":
                PlayAgain();
                break;

            case "PlayAgainButton":
                PlayAgain(false);
                break;

            case "SettingsButton":
                Instantiate(Resources.Load("SettingsScreen"));
                break;

            case "NextLevelButton":
                NextLevel();
                break;

            case "CCodeButton":
                DisplayCode();
                break;
        }
    }

    private void GoToMainMenu()
    {
        currentLevel = 0;
        FaderBehaviour._instance.StartFadeOut(() => { SceneManager.LoadScene(0); }, 1f);
        Time.timeScale = 1f;
    }

    GameObject levelCompletedObject;

    /// <summary>
    /// Levels 1 and 2 skip the worker check; elsewhere, any Worker whose mpiFinalized is false
    /// blocks the win.
    /// </summary>
    public void CheckIfWon()
    {
        if (won)
        {
            return;
        }

        if(currentLevel != 1 && currentLevel != 2)
        {
            if (FindObjectsOfType<Worker>().Any(x => !x.mpiFinalized))
            {
                return;
            }
        }
        InteractablePickup[] items = FindObjectsOfType<InteractablePickup>();
        
        float previousHighscore = 0f;
        // Rounds to hundredths, for example 12.346 becomes 1234.6, then 1235, then 12.35.
        float seconds = (float)Math.Round(((Time.time - timeStartedPlayLevel) * 100f)) / 100f;
        // The level counts as won only when no InteractablePickup remains; otherwise nothing
        // changes and won stays false.
        if (items.Length == 0)
        {
            // The best time lives under "Level N". A first clear stores it, and a later clear
            // replaces it only if faster, so previousHighscore ends as the best time including
            // this run.
            if (!PlayerPrefs.HasKey("Level " + currentLevel.ToString()))
            {
                PlayerPrefs.SetFloat("Level " + currentLevel.ToString(), seconds);
                PlayerPrefs.Save();
                previousHighscore = seconds;
            }
            else
            {
                previousHighscore = PlayerPrefs.GetFloat("Level " + currentLevel.ToString());
                if (seconds < previousHighscore) 
                {
                    PlayerPrefs.SetFloat("Level " + currentLevel.ToString(), seconds);
                    previousHighscore = seconds;
                    PlayerPrefs.Save();
                }
                
            }
            int stars = SetStars(seconds);
            won = true;
            levelCompletedObject = Instantiate(Resources.Load("LevelCompleted")) as GameObject;
            levelCompletedObject.transform.Find("Panel").localScale = Vector3.zero;
            levelCompletedObject.transform.Find("Panel").DOScale(new Vector3(.8f, .8f, .8f), .25f);
            Utility.FindClickable(levelCompletedObject, "NextLevelButton").SetButtonActions(OnClickedButton);
            Utility.FindClickable(levelCompletedObject, "PlayAgainButton").SetButtonActions(OnClickedButton);
            Utility.FindClickable(levelCompletedObject, "CCodeButton").SetButtonActions(OnClickedButton);

            // F1 shows one decimal, for example 12.34 displays as 12.3.
            Utility.FindText(levelCompletedObject, "RunTime").text = "Your program completed the level in: " + seconds.ToString("F1") + " seconds!";
            Utility.FindText(levelCompletedObject, "Highscore").text = "Level high score: " + previousHighscore.ToString("F1") + " seconds";
            StartCoroutine(SpawnStars(stars));

        }
    }


    /// <summary>
    /// Each threshold the time does not exceed adds a star: with thresholds 30, 20 and 10 and a
    /// time of 15, the result is 2. The count under "LevelNStars" (no space) is only ever raised.
    /// </summary>
    private int SetStars(float seconds)
    {
        int amount = 0;
        currentLevelStar = levelStars.FirstOrDefault(x => x.level == currentLevel);
        if(currentLevelStar.star1 >= seconds)
        {
            amount++;
        }
        if (currentLevelStar.star2 >= seconds)
        {
            amount++;
        }
        if (currentLevelStar.star3 >= seconds)
        {
            amount++;
        }

        if (PlayerPrefs.HasKey("Level" + currentLevel.ToString() + "Stars"))
        {
            if (PlayerPrefs.GetInt("Level" + currentLevel.ToString() + "Stars") < amount)
            {
                PlayerPrefs.SetInt("Level" + currentLevel.ToString() + "Stars", amount);
            }
        }
        else
        {
            PlayerPrefs.SetInt("Level" + currentLevel.ToString() + "Stars", amount);
        }

        return amount;
    }

    private IEnumerator SpawnStars(int amount)
    {
        // Uses the object named "Stars", which needs at least three children; SetStars returns at
        // most 3, so the loop stays in range.
        Transform starsParent = GameObject.Find("Stars").transform;
        starsParent.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = string.Format("{0}", currentLevelStar.star1);
        starsParent.GetChild(1).GetComponentInChildren<TextMeshProUGUI>().text = string.Format("{0}", currentLevelStar.star2);
        starsParent.GetChild(2).GetComponentInChildren<TextMeshProUGUI>().text = string.Format("{0}", currentLevelStar.star3);

        for (int i = 0; i < amount; i++)
        {
            // Each filled star appears 0.5 seconds after the previous one and plays its sound.
            yield return new WaitForSeconds(.5f);
            Instantiate(Resources.Load("Icons/FilledStar"), starsParent.GetChild(i));
            PlaySound?.Invoke(FXAudioBehaviour.Sounds.StarSound);
        }
    }

    private void DisplayCode()
    {
        // The first child's scale animates from zero to one, and the close button reverses that
        // before destroying the whole instance.
        GameObject mpiCode = Instantiate(Resources.Load("MPICode")) as GameObject;
        mpiCode.transform.GetChild(0).localScale = Vector3.zero;
        mpiCode.transform.GetChild(0).DOScale(Vector3.one, .25f);
        Utility.FindClickable(mpiCode, "CloseButton").SetButtonActions((t)=> { mpiCode.transform.GetChild(0).DOScale(Vector3.zero, .25f).OnComplete(() =>
        {
            Destroy(mpiCode);
        }); });
        Utility.FindText(mpiCode, "CodeText").text = ConvertToCode.StartConvert(CurrentControls);

    }

}

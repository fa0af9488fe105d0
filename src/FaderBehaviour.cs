/*
 * Single persistent screen fader: StartFadeOut raises the CanvasGroup alpha to 1 and then runs the
 * callback, and StartFadeIn lowers it back to 0, both with the InCirc ease. Later copies destroy
 * themselves in Awake.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FaderBehaviour : MonoBehaviour
{
    CanvasGroup canvasGroup;
    public static FaderBehaviour _instance;

    void Awake()
    {
        if(_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);

        _instance = this;

        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void StartFadeOut(System.Action onFinished, float fadeTime = 1f)
    {
        canvasGroup.DOFade(1, fadeTime).SetEase(Ease.InCirc).OnComplete(() =>
        {
            onFinished?.Invoke();
        });

    }

    public void StartFadeIn(float fadeTime = 1f)
    {
        canvasGroup.DOFade(0, fadeTime).SetEase(Ease.InCirc);
    }
}

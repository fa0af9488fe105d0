/*
 * Plays background music as one instance that survives scene loads, and follows the music volume
 * set through GameHandler. PlaySong starts a clip and a coroutine that waits for the clip's length
 * and then calls PlaySong again, so the music loops. Index 0 plays clip 0; every other index is
 * mapped into clips 1 to 3.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BackgroundAudioBehaviour : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] audioClips;

    private AudioSource audioSource;
    private int songIndex = 0;
    private int[] levelBackgroundMusicIndex = new int[] { 1, 2, 3};

    public static BackgroundAudioBehaviour _instance;
    private int mainMenuBackgroundMusicIndex = 0;

    private Coroutine loop;

    private void Awake()
    {
        // The first instance keeps itself across scene loads and subscribes to volume changes; any
        // later copy, for example one in a reloaded scene, destroys itself so only one player
        // exists.
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
            audioSource = GetComponent<AudioSource>();
            GameHandler._instance.MusicValueChanged += SetVolume;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void SetVolume(float volume)
    {
        audioSource.volume = volume;
    }

    public void PlaySong(int index)
    {
        // Stopping the previous wait first means only one loop timer runs at a time, so an old
        // timer cannot restart music over the new song.
        if (loop != null)
        {
            StopCoroutine(loop);
        }
        songIndex = index;
        
        // Non-zero indices wrap into 1..3: index 1 becomes 2, index 2 becomes 3, and index 3
        // becomes 1.
        if(index != mainMenuBackgroundMusicIndex)
        {
            index = index % 3 + 1;
        }
        audioSource.clip = audioClips[index];
        audioSource.Play();
        // The clip length is cut to whole seconds, so a 125.7 s clip is restarted after 125 s.
        loop = StartCoroutine(LoopSong((int) audioSource.clip.length));
    }

    private IEnumerator LoopSong(int songLength)
    {
        yield return new WaitForSeconds(songLength);

        // After the wait, the same song restarts: songIndex keeps the index PlaySong was given.
        PlaySong(songIndex);
    }
}

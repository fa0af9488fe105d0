/*
 * Plays one-shot sound effects for GameHandler's PlaySound event at the volume last sent through
 * FXValueChanged. The first instance persists across scenes, and later instances destroy
 * themselves.
 */
using System;
using UnityEngine;

public class FXAudioBehaviour : MonoBehaviour
{
	public static FXAudioBehaviour _instance;

	float volume = 1;

	public enum Sounds { PlacedControl, DraggedControl, StarSound }

	void Start()
	{
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}

		_instance = this;

		DontDestroyOnLoad(gameObject);

		GameHandler._instance.FXValueChanged += SetVolume;

		GameHandler._instance.PlaySound += PlaySound;
	}

	void PlaySound(Sounds obj)
	{
		GameObject soundObject = new GameObject("Sound Object");
		AudioSource source = soundObject.AddComponent<AudioSource>();

		// The clip path is the enum name, so Sounds.StarSound loads Sounds/StarSound. The
		// temporary object is destroyed after 10 seconds.
		source.clip = Resources.Load("Sounds/" + obj.ToString()) as AudioClip;
		source.volume = volume;

		source.Play();

		Destroy(soundObject, 10);
	}

	void SetVolume(float volume)
	{
		this.volume = volume;
	}




}

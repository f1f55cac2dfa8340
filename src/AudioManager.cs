/*
 * Persistent audio hub: the first instance becomes the global Current, survives scene loads and
 * wraps each child AudioSource in a Player keyed by the child's name, while later instances
 * destroy themselves. Channels "Music" and "FX" are created if absent, so the Music and FX
 * properties resolve once Awake has run. Players run their fades as coroutines on the manager, so
 * a fade needs Current to exist.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{
	private static AudioManager singleInstance;
	
	private Dictionary<string,Player> players;
	
	public static AudioManager Current { get { return singleInstance; } }
	
	public virtual void  Awake()
	{
		// A duplicate returns before Initialize, so its players stay null and Current keeps
		// pointing at the first instance.
		if (singleInstance != null) {
			Destroy(gameObject);
			return;
		}
		
		singleInstance = this;
		
		DontDestroyOnLoad(gameObject);
		
		Initialize();
	}
	
	public Player Music { get { return players["Music"]; } }
	
	public Player FX { get { return players["FX"]; } }
	
	public Dictionary<string,Player> Players { get { return players; } }

	public class Player
	{
		private bool fading;
		
		private AudioSource audio;
		
		public Player(AudioSource audio) {
			this.audio = audio;
		}
		
		public float Volume {
			get { return audio.volume; }
			set { audio.volume = value; }
		}
		
		public AudioClip Clip { get { return audio.clip; } }
		
		public bool IsPlaying { get { return audio.isPlaying; } }
		
		public void Stop()
		{
			audio.Stop();
		}
		
		/// <summary>
		/// Plays the clip once; PlayLoop repeats it.
		/// </summary>
		public void Play(AudioClip clip)
		{
			Stop();
			fading = false;
			
			audio.clip = clip;
			audio.loop = false;
			audio.Play();
		}
		
		public void PlayLoop(AudioClip clip)
		{
			Stop();
			fading = false;

			audio.clip = clip;
			audio.loop = true;
			audio.Play();
		}
		
		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1);
		}
		
		public void PlayOneShot(AudioClip clip, float volume)
		{
			audio.PlayOneShot(clip, volume);
		}
		
		public void FadeOut()
		{
			FadeOut(()=>{});
		}
		
		public void FadeOut(Action callback)
		{
			// A FadeOut call made while a fade is running is ignored, and its callback never runs.
			if (fading)
				return;
			
			AudioManager.Current.StartCoroutine(FadeOutStep(callback));
		}
		
		private IEnumerator FadeOutStep(Action callback)
		{
		    var volume = Volume;
			fading = true;

			// Each pass lowers the volume by 0.01 and waits at least a frame, so a fade from 1
			// takes about 100 steps. If Play or PlayLoop clears fading, the loop ends without
			// stopping their clip.
			while (fading && Volume > 0)
			{
				Volume -= 0.01f;
				yield return new WaitForSeconds(0.001f);
			}
			
			if (fading) {
		    	Stop();
		    	fading = false;
			}

			// The starting volume is restored either way, so the next clip plays at the old level.
			Volume = volume;

			callback();
		}
	}
	
	private void Initialize()
	{
		players = new Dictionary<string,Player>();
		// Children without an AudioSource are skipped, and two children with the same name make
		// Dictionary.Add throw.
		for (int i = 0; i < transform.childCount; i++)
		{
			var child = transform.GetChild(i).gameObject;
			var audioSource = child.GetComponent<AudioSource>();
			
			if (audioSource != null)
			{
				players.Add(child.name, new AudioManager.Player(audioSource));
			}
		}
		
		VerifyPlayer("Music");
		VerifyPlayer("FX");
	}

	private void VerifyPlayer(string name)
	{
		if (!players.ContainsKey(name))
		{
			var go = new GameObject();
			go.name = name;
			go.transform.SetParent(transform);
			
			var audioSource = go.AddComponent<AudioSource>();
			players.Add(name, new AudioManager.Player(audioSource));
		}
	}
}

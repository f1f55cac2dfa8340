/*
 * Test hooks that play, stop and fade two music clips and fire two effect clips through the shared
 * AudioManager's Music and FX players.
 */
using UnityEngine;
using System.Collections;

public class TestingAudioManager : MonoBehaviour {

	public AudioClip music1;
	public AudioClip music2;
	public AudioClip fx1;
	public AudioClip fx2;

	private AudioManager.Player musicPlayer;
	private AudioManager.Player fxPlayer;

	IEnumerator Start () {
		// The players are fetched only after the first frame ends, so they are null until then and
		// the play methods need that frame to have passed.
		yield return new WaitForEndOfFrame ();
		musicPlayer = AudioManager.Current.Music;
		fxPlayer = AudioManager.Current.FX;
	}

	public void PlayMusic1() {
		musicPlayer.Play (music1);
	}

	public void PlayMusic2() {
		musicPlayer.Play (music2);
	}

	public void StopMusic() {
		musicPlayer.Stop ();
	}

	public void FadeOutMusic() {
		musicPlayer.FadeOut ();
	}

	public void PlayFX1() {
		fxPlayer.PlayOneShot (fx1);
	}

	public void PlayFX2() {
		fxPlayer.PlayOneShot (fx2);
	}
}

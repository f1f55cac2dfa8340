/*
 * Loops the intro music and, once the scene has run for over a second, any key opens the next
 * scene in build order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TitleScreenScene : MonoBehaviour
{
    public AudioClip introSong;
    
    public static void Load()
	{
		SceneManager.LoadScene("TitleScreenScene");
	}

	void Start()
	{
		AudioManager.Current.Music.PlayLoop(introSong);
	}

	void Update()
	{
		if (Time.timeSinceLevelLoad > 1 && Input.anyKey)
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
	}
}

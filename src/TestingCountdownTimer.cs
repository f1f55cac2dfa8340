/*
 * Test hooks for a countdown: the end handler picks a random hue for the camera background, and
 * the others pause, resume or scale game time.
 */
using UnityEngine;
using ColorExtensions;

public class TestingCountdownTimer : MonoBehaviour {

	public CountdownText countdown;

	public void CountdownEnd ()
	{
		Color color = Camera.main.backgroundColor;
		// Random.Range with int arguments excludes the upper bound, so the value here is 0 to 254.
		Camera.main.backgroundColor = color.WithHSV (Random.Range (0, 255), 1f, 1f);
	}

	public void PauseTime ()
	{
		Time.timeScale = 0;
	}

	public void ResumeTime ()
	{
		Time.timeScale = 1;
	}

	public void SlowdownTime (float value)
	{
		Time.timeScale = value;
	}

}

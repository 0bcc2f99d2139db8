/*
 * Plays the app's sound effects: the tick of a trim step (PlayTurn), the click of a trim at its
 * middle or end (PlayMiddle) and the camera shutter (PlayerShutter). It lives on its own object
 * that survives scene loads.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	private static AudioManager instance;

	public AudioSource turnSource;
	public AudioSource middleSource;
	public AudioSource shutterSource;

	public static AudioManager Instance {
		get {
			if (instance == null) {
				GameObject obj = new GameObject ("AudioManager");
				instance = obj.AddComponent<AudioManager> ();
				instance.turnSource = obj.AddComponent<AudioSource> ();
				instance.middleSource = obj.AddComponent<AudioSource> ();
				instance.shutterSource = obj.AddComponent<AudioSource> ();
				DontDestroyOnLoad (obj);
			}
			return instance;
		}
	}

	public void PlayTurn ()
	{
		turnSource.Play ();
	}

	public void PlayMiddle ()
	{
		middleSource.Play ();
	}

	public void PlayerShutter ()
	{
		shutterSource.Play ();
	}
}

/*
 * The video player panel of a media browser: SetVideoPath opens it and plays the file through its
 * IjkPlayer; Back (or its back button) stops the video and closes it. Callers wire deleteButton
 * for the video that is open.
 */
using UnityEngine;
using UnityEngine.UI;

public class VideoPlayerController : MonoBehaviour
{
	public IjkPlayer ijkPlayer;
	public Button deleteButton;
	public Button backButton;

	void Start ()
	{
		backButton.onClick.AddListener (Back);
	}

	public void SetVideoPath (string path)
	{
		gameObject.SetActive (true);
		ijkPlayer.videoPath = path;
		ijkPlayer.autoPlay = true;
		ijkPlayer.VideoLoad ();
	}

	public void Back ()
	{
		ijkPlayer.VideoStop ();
		gameObject.SetActive (false);
	}
}

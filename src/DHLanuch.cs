/*
 * Plays the intro movie named by videoName full screen when the scene starts, then loads
 * DHUFOMainScene; a tap cancels the movie.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class DHLanuch : MonoBehaviour
{
		public string videoName;
        // Start is called before the first frame update
        void Start()
        { 
				PlayVideo (videoName);
        }

        // Update is called once per frame
        void Update()
        {
		}

		void PlayVideo(string videoPath) {
				StartCoroutine (PlayVideoCoroutine (videoPath));
		}

		/// <summary>
		/// The scene load happens only after the movie call returns and the current frame has
		/// ended.
		/// </summary>
		IEnumerator PlayVideoCoroutine(string videoPath) {
				// Start video player
				Handheld.PlayFullScreenMovie(videoPath, Color.black, FullScreenMovieControlMode.CancelOnInput);

				// Wait for video to finish
				yield return new WaitForEndOfFrame();

				// Video ended
				Debug.Log("Video playback completed.");
				Application.LoadLevel ("DHUFOMainScene");

		}

}

/*
 * The loading overlay on LoadManager's loadingPrefab: once it has been shown for a frame, it loads
 * the next scene asynchronously.
 */
using System.Collections;
using UnityEngine;

public class Loading : MonoBehaviour
{
	public void LoadScene (string name)
	{
		StartCoroutine (LoadSceneAsync (name));
	}

	IEnumerator LoadSceneAsync (string name)
	{
		yield return null;
		Application.LoadLevelAsync (name);
	}
}

/*
 * A short message over the screen. On toastPrefab the caller sets the child Text and calls Show;
 * ShowToast makes a toast for a text by itself. Either way it sits on the Canvas for the given
 * seconds and then goes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Toast : MonoBehaviour
{
	public float defaultDuration = 2f;

	public void Show ()
	{
		Show (defaultDuration);
	}

	public void Show (float duration)
	{
		GameObject canvas = GameObject.Find ("Canvas");
		if (canvas != null) {
			transform.SetParent (canvas.transform);
		}
		gameObject.SetActive (true);
		StartCoroutine (HideAfter (duration));
	}

	IEnumerator HideAfter (float duration)
	{
		yield return new WaitForSeconds (duration);
		Destroy (gameObject);
	}

	public static void ShowToast (string text)
	{
		ShowToast (text, 2f);
	}

	public static void ShowToast (string text, float duration)
	{
		GameObject toast = new GameObject ("Toast");
		GameObject label = new GameObject ("Text");
		label.transform.SetParent (toast.transform);
		label.AddComponent<Text> ().text = text;
		toast.AddComponent<Toast> ().Show (duration);
	}
}

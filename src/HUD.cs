/*
 * A status box over the screen, on hudPrefab and hudWithActionPrefab: a message, a look by type
 * (success or error), Show, and Hide now or after some seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HUD : MonoBehaviour
{
	public enum Type
	{
		None,
		Success,
		Error
	}

	public Text messageText;
	public Image icon;
	public Sprite successSprite;
	public Sprite errorSprite;

	public string message {
		set { messageText.text = value; }
	}

	public Type type {
		set { icon.sprite = value == Type.Success ? successSprite : value == Type.Error ? errorSprite : null; }
	}

	public void Show ()
	{
		GameObject canvas = GameObject.Find ("Canvas");
		if (canvas != null) {
			transform.SetParent (canvas.transform);
		}
		gameObject.SetActive (true);
	}

	public void Hide ()
	{
		Destroy (gameObject);
	}

	public void Hide (float delay)
	{
		StartCoroutine (HideLater (delay));
	}

	IEnumerator HideLater (float delay)
	{
		yield return new WaitForSeconds (delay);
		Hide ();
	}
}

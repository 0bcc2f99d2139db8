/*
 * Shows one photo full screen, from imagePreviewPrefab. Its delete and export buttons raise
 * onDelete and onExport; back closes it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ImagePreview : MonoBehaviour
{
	public RawImage image;
	public Button delButton;
	public Button exportButton;
	public Button backButton;
	public UnityEvent onDelete;
	public UnityEvent onExport;

	public Texture texture {
		set { image.texture = value; }
	}

	void Start ()
	{
		delButton.onClick.AddListener (onDelete.Invoke);
		exportButton.onClick.AddListener (onExport.Invoke);
		backButton.onClick.AddListener (Hide);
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
}

/*
 * Tracks whether the pointer is held on this UI object and raises inspector-assigned events on
 * press and on release, without any logging.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TouchHelper : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	[System.Serializable] public class TouchedUpEvent : UnityEvent{}
	[System.Serializable] public class TouchedDownEvent : UnityEvent{}

	public TouchedUpEvent onTouchedUp;
	public TouchedDownEvent onTouchedDown;
	/// <summary>
	/// True between a press and its release on this object, and reset to false at Start.
	/// </summary>
	public bool pointerDown;
	// Use this for initialization
	void Start () {
		pointerDown = false;
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		pointerDown = true;
		onTouchedDown.Invoke();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		pointerDown = false;
		onTouchedUp.Invoke ();
	}
}

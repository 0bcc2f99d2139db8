/*
 * The area on which a finger draws the path of the little drone in drawing mode. rightAreaDraw
 * says which half of the screen takes the drawing; when the finger lifts, the drawn points go to
 * moveOnPath, which flies the little drone along them. Reset clears the line.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UILineRenderer : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
	public bool rightAreaDraw = true;
	public MoveOnPath moveOnPath;

	private List<Vector2> points = new List<Vector2> ();
	private bool drawing = false;

	public void OnPointerDown (PointerEventData eventData)
	{
		bool rightHalf = eventData.position.x >= Screen.width / 2;
		drawing = rightHalf == rightAreaDraw;
		if (drawing) {
			Reset ();
			AddPoint (eventData);
		}
	}

	public void OnDrag (PointerEventData eventData)
	{
		if (drawing) {
			AddPoint (eventData);
		}
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		if (drawing && points.Count > 1) {
			moveOnPath.Move (points);
		}
		drawing = false;
	}

	void AddPoint (PointerEventData eventData)
	{
		Vector2 point;
		RectTransformUtility.ScreenPointToLocalPointInRectangle (GetComponent<RectTransform> (), eventData.position, eventData.pressEventCamera, out point);
		points.Add (point);
	}

	public void Reset ()
	{
		points.Clear ();
	}
}

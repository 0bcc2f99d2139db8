/*
 * Moves the little drone along the drawn path and tells each step: onMoveStarted, onMoveUpdate
 * with the point reached, onMoveEnded. Hide stops it and hides it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MoveOnPath : MonoBehaviour
{
	[Serializable]
	public class MoveUpdateEvent : UnityEvent<Vector2>
	{
	}

	public UnityEvent onMoveStarted;
	public MoveUpdateEvent onMoveUpdate;
	public UnityEvent onMoveEnded;

	public float speed = 300f;

	private Coroutine moving;

	public void Move (List<Vector2> points)
	{
		if (moving != null) {
			StopCoroutine (moving);
		}
		gameObject.SetActive (true);
		// The move works on a copy, so the caller can clear or refill its own list, as
		// UILineRenderer.Reset does on the next touch, without disturbing a move in progress.
		moving = StartCoroutine (MoveAlong (new List<Vector2> (points)));
	}

	IEnumerator MoveAlong (List<Vector2> points)
	{
		RectTransform rect = GetComponent<RectTransform> ();
		// An empty list throws here. A single point only places the drone and then raises
		// onMoveStarted and onMoveEnded.
		rect.anchoredPosition = points [0];
		onMoveStarted.Invoke ();
		for (int i = 1; i < points.Count; i++) {
			Vector2 from = rect.anchoredPosition;
			Vector2 to = points [i];
			float length = (to - from).magnitude;
			float moved = 0;
			while (moved < length) {
				moved += speed * Time.deltaTime;
				// Mathf.Lerp clamps t to 1, so the last step lands exactly on the target even when
				// moved overshoots. At speed 300 a 30-unit segment takes about 0.1 s.
				rect.anchoredPosition = from + (to - from) * Mathf.Lerp (0, 1, moved / length);
				onMoveUpdate.Invoke (rect.anchoredPosition);
				yield return null;
			}
		}
		moving = null;
		onMoveEnded.Invoke ();
	}

	public void Hide ()
	{
		if (moving != null) {
			StopCoroutine (moving);
			moving = null;
		}
		gameObject.SetActive (false);
	}
}

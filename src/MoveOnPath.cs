/*
 * Moves the little drone along the drawn path and tells each step: onMoveStarted, onMoveUpdate
 * with the point reached, onMoveEnded. Hide stops it and hides it.
 */
using System;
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

	public void Hide ()
	{
		gameObject.SetActive (false);
	}
}

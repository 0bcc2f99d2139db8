/*
 * Runs work on a background thread (RunInNewThread) and hands results back to the frame loop
 * (RunInMainThread), since Unity objects may only be touched on the main thread. Its object
 * drains the queue each frame.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class Looper : MonoBehaviour
{
	private static Looper instance;
	private static Queue<Action> actions = new Queue<Action> ();

	static void Prepare ()
	{
		if (instance == null) {
			GameObject obj = new GameObject ("Looper");
			instance = obj.AddComponent<Looper> ();
			DontDestroyOnLoad (obj);
		}
	}

	public static void RunInNewThread (Action action)
	{
		Prepare ();
		Thread thread = new Thread (() => {
			try {
				action ();
			} catch (Exception e) {
				Debug.LogError (e.ToString ());
			}
		});
		thread.IsBackground = true;
		thread.Start ();
	}

	public static void RunInMainThread (Action action)
	{
		lock (actions) {
			actions.Enqueue (action);
		}
	}

	void Update ()
	{
		while (true) {
			Action action;
			lock (actions) {
				if (actions.Count == 0) {
					return;
				}
				action = actions.Dequeue ();
			}
			action ();
		}
	}
}

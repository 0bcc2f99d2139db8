/*
 * Passes named messages between screens and devices: one observer per name, which Post calls with
 * the name and the data. "Message" feeds the debug console and "RtMessage" raises a toast.
 */
using System.Collections.Generic;

public class NotificationCenter
{
	public delegate void Observer (string name, object data);

	private static NotificationCenter instance;

	private Dictionary<string, Observer> observers = new Dictionary<string, Observer> ();

	public static NotificationCenter Instance {
		get {
			if (instance == null) {
				instance = new NotificationCenter ();
			}
			return instance;
		}
	}

	public void AddObserver (string name, Observer observer)
	{
		observers [name] = observer;
	}

	public void RemoveObserver (string name)
	{
		observers.Remove (name);
	}

	public void Post (string name, object data)
	{
		Observer observer;
		if (observers.TryGetValue (name, out observer)) {
			observer (name, data);
		}
	}
}

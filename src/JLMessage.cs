/*
 * Holds one JSON message parsed by JsonUtility: its name, type and string arguments.
 */
using UnityEngine;

[System.Serializable]
public class JLMessage {
	public string name;
	public string type;
	public string[] args;

	public string ToString() {
		string str = "name: " + name + " type: " + type;
		str = str + " args: ";
		foreach(string arg in args) str += arg + " ";
		return str;
	}


}
